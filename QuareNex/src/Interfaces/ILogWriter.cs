/*
 * Defines a sink that receives log messages tagged with a severity level.
 */
using QuareNex.Generic;

namespace QuareNex.Interfaces
{
	public interface ILogWriter
	{
		void WriteMessage(string message, LoggerLevel level);

	}
}
