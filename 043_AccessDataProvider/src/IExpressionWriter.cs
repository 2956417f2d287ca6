/*
 * Formats a ResultInfo with or without arguments and supplies prefix and suffix strings.
 */
namespace AccessDataProvider {
    internal interface IExpressionWriter {
        string Format(ResultInfo info, string[] arguments);
        string Format(ResultInfo info);
        string GetPrefix();
        string GetSuffix();
    }
}
