/*
 * Each CreateMessenger call returns a new MonoUDPMessenger typed as IUDPMessenger.
 */
namespace Messaging
{
	public class UDPMessengerFactory
	{
		public IUDPMessenger CreateMessenger()
		{
			IUDPMessenger returnValue = new MonoUDPMessenger();
			return returnValue;
		}
	}
}
