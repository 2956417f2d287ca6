/*
 * Reuses NowFormatter unchanged; only the class name shown by GetDefinition differs.
 */
namespace CodeMessages
{
    internal class CurrentTimeFormatter : NowFormatter
    {
    }
}
