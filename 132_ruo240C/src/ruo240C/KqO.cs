/*
 * Provides one shared message table, reached through I, that maps each message template to its own
 * text, plus static helpers that pass this table to al to format a message or build a tE. Because
 * every key equals its value, a lookup returns the same template it was given. Templates that are
 * not in the table pass through d unchanged.
 */
namespace ruo240C;

internal class KqO : H
{
    private GYl<string, string> messages = null;

    /// <summary>
    /// Created once when the type loads; the protected constructor leaves subclasses as the only
    /// other way to make an instance.
    /// </summary>
    public static KqO I = new KqO();

    protected KqO()
    {
        messages = new GYl<string, string>();
        messages.f("The TDS Remoting feature is only available with the Enterprise server license of the {0}.", "The TDS Remoting feature is only available with the Enterprise server license of the {0}.");
        messages.f("The token type {0} is not supported.", "The token type {0} is not supported.");
        messages.f("The ENVCHANGE type '{0}' is not supported.", "The ENVCHANGE type '{0}' is not supported.");
        messages.f("The token '{0}' unexpected.", "The token '{0}' unexpected.");
        messages.f("Failed to parse token {0}, {1}.", "Failed to parse token {0}, {1}.");
        messages.f("Failed to login '{0}', {1}", "Failed to login '{0}', {1}");
        messages.f("The data type '{0}' is not supported.", "The data type '{0}' is not supported.");
        messages.f("The connection fails.", "The connection fails.");
        messages.f("The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.", "The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.");
        messages.f("Failed to write the column '{0}', type is {1}, data is '{2}'. Message: {3}", "Failed to write the column '{0}', type is {1}, data is '{2}'. Message: {3}");
        messages.f("The server is not capable of encryption.", "The server is not capable of encryption.");
        messages.f("The ENVCHANGE Token, EnvType is {0}, Old value is {1}, New value is {2}.", "The ENVCHANGE Token, EnvType is {0}, Old value is {1}, New value is {2}.");
        messages.f("The Token Type is {0}", "The Token Type is {0}");
        messages.f("The query was canceled.", "The query was canceled.");
        messages.f("Column '{0}' can not be converted to LocalDateTime type, it's only supported for datetime or datetime2 type.", "Column '{0}' can not be converted to LocalDateTime type, it's only supported for datetime or datetime2 type.");
        messages.f("Executing concurrent queries is not supported.", "Executing concurrent queries is not supported.");
        messages.f("Datatype '{0}' is not supported for BCP batch mode.", "Datatype '{0}' is not supported for BCP batch mode.");
        messages.f("The Username is missing.", "The Username is missing.");
        messages.f("The OAuth access token is required.", "The OAuth access token is required.");
    }

    /// <summary>
    /// Consults the table only when language equals al.att, and keeps the original message when
    /// UK.Eq holds for the lookup result. A null language raises NullReferenceException, since
    /// Equals is called on it.
    /// </summary>
    public string d(string language, string message)
    {
        string text = message;
        if (language.Equals(al.att))
        {
            string translated = messages.E(message);
            if (!UK.Eq(translated))
            {
                text = translated;
            }
        }
        return text;
    }

    public static string S(string message, params object[] args)
    {
        string result = al.E(I, message, args);
        return result;
    }

    /// <summary>
    /// Like S, but passes code, template and arguments to al.f and returns the resulting tE rather
    /// than throwing it.
    /// </summary>
    public static tE D(string code, string message, params object[] args)
    {
        tE result = al.f(I, code, message, args);
        return result;
    }
}
