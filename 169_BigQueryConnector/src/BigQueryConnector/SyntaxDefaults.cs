/*
 * Supplies default SQL syntax settings through the shared Instance, whose DefaultSyntaxImpl
 * overrides nothing, so it returns the base escape character, identifier prefixes and parameter
 * markers.
 */
namespace BigQueryConnector
{
    public abstract class SyntaxDefaults
    {
        public static SyntaxDefaults Instance =
        new DefaultSyntaxImpl();

        public virtual char EscapeChar()
        {
            return '\\';
        }

        public virtual string[] IdentifierPrefixes()
        {
            string[] result;
            // A new array is built on every call, so a caller changing it never alters later
            // results.
            string[] prefixes = new string[3];
            prefixes[0] = "_latin1";
            prefixes[1] = "_utf8";
            prefixes[2] = "N";
            result = prefixes;
            return result;
        }

        public virtual string[] ParameterMarkers()
        {
            string[] result;
            string[] markers = new string[2];
            markers[0] = "?";
            markers[1] = "@";
            result = markers;
            return result;
        }
        sealed class DefaultSyntaxImpl : SyntaxDefaults
        {
        }
    }
}
