/*
 * Keeps a table of message templates and builds exceptions bound to the single static Instance,
 * which CreateException hands to hUt.w together with the code, message and arguments.
 */
namespace Configuration
{
internal class YouTubeErrorCatalog : Cz
{
    public static YouTubeErrorCatalog Instance = new YouTubeErrorCatalog();
    // Dictionary stores the exception message for each of the error keys
    private LookupTable<string, string> messages = null;
    protected internal YouTubeErrorCatalog()
    {
        messages = new LookupTable<string, string>();
        messages.w("Column {0} is required", "");
        messages.w("Operator {0} not supported", "");
    }
    public string GetMessage(string key, string arg)
    {
        string error = arg;
        // The lookup runs only for the hUt.N key; any other key, or an arg with no table entry,
        // returns arg unchanged.
        if (key.Equals(hUt.N))
        {
            string message = messages.w(arg);
            if (message != null)
            {
                error = message;
            }
        }
        return error;
    }

    public static htW CreateException(string code, string message, params object[] args)
    {
        htW exception = hUt.w(Instance, code, message, args);
        return exception;
    }
}
}
