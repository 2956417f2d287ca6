/*
 * Formats a ResultInfo with arguments and supplies a separator string.
 */
namespace AccessDataProvider {
    internal interface IFormatWriter {
        string Format(ResultInfo info, string[] arguments);
        string GetSeparator();
    }
}
