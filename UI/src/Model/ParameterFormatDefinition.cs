/*
 * Pairs one parameter format with its default value text; only the default value is readonly.
 */
namespace Model
{

    public class ParameterFormatDefinition
    {
        public ParameterFormat SupportedFormat;
        public readonly string DefualtValue;

        public ParameterFormatDefinition(ParameterFormat format, string defaultValue)
        {
            SupportedFormat = format;
            DefualtValue = defaultValue;
        }
    }
}
