/*
 * Supplies overridable character and string-list settings; the Default instance is a subclass that
 * overrides nothing, so it returns the base values.
 */
using dds240O;

namespace dds240O
{
/// <summary>
///  Formatting for nstring literals
/// </summary>
public abstract class SyntaxOptions
{
    public virtual char F()
    {
        return '\\';
    }

    /// <summary>
    /// Builds a new array on every call, so a caller that edits the result does not change later
    /// results.
    /// </summary>
    public virtual string[] a()
    {
        string[] result;
        string[] tempVar;

        tempVar = new string[3];
        tempVar[0] = "_latin1";
        tempVar[1] = "_utf8";
        tempVar[2] = "N";

        result = tempVar;
        return result;
    }

    public virtual string[] n()
    {
        string[] result;
        string[] tempVar;

        tempVar = new string[2];
        tempVar[0] = "?";
        tempVar[1] = "@";

        result = tempVar;
        return result;
    }

    protected SyntaxOptions()
    {
    }

    // Default singleton instance
    public static SyntaxOptions Default = new DefaultOptions();

    private sealed class DefaultOptions : SyntaxOptions
    {
    }
}
}
