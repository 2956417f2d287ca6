/*
 * Keeps one shared instance k and an nHt<string,string> filled once in the protected constructor.
 * The static helpers Y and f pass that instance, along with their own arguments, on to QD. l picks
 * the text to return: msg by default, or the string r.E gives back for msg when the where tag
 * equals QD.J.
 */
namespace ruo220N {
using System;
using System.Data.Common;


internal class UYk : j {
    public static string Y(string format, params object[] aObjs) {
        string rp = QD.N(k, format, aObjs);
        return rp;
    }

	public static tg f(string m, string d, params object[] args)
	{
		return QD.e(k, m, d, args);
	}

    /// <summary>
    /// Created during static initialization of UYk, so Y and f can use it from their first call.
    /// The protected constructor stops code outside UYk and its subclasses from making further
    /// instances.
    /// </summary>
    public static UYk k = new UYk();

    private nHt<string, string> r = null;

	protected UYk() {
        // Replaces the null from the field initializer, which runs before this constructor body.
        r = new nHt<string, string>();

        // Every call here passes the identical string as both arguments, placeholders such as {0}
        // included.
        r.E("The TDS Remoting feature is only available with the Enterprise server license of the {0}.", "The TDS Remoting feature is only available with the Enterprise server license of the {0}.");

        r.E("The token type {0} is not supported.", "The token type {0} is not supported.");
        r.E("The ENVCHANGE type '{0}' is not supported.", "The ENVCHANGE type '{0}' is not supported.");

        r.E("The token '{0}' unexpected.", "The token '{0}' unexpected.");
        r.E("Failed to parse token {0}, {1}.", "Failed to parse token {0}, {1}.");

        r.E("Failed to login '{0}', {1}", "Failed to login '{0}', {1}");

        r.E("The data type '{0}' is not supported.", "The data type '{0}' is not supported.");
        r.E("The connection fails.", "The connection fails.");
        r.E("The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.", "The SQL Error Number is {0}, State is {1}, Severity is {2}, Error is '{3}', Server name is {4}, Line number is {5}.");
        r.E("Failed to write the column '{0}', type is {1}, data is '{2}'. Message: {3}", "Failed to write the column '{0}', type is {1}, data is '{2}'. Message: {3}");
        r.E("The server is not capable of encryption.", "The server is not capable of encryption.");
        r.E("The ENVCHANGE Token, Old value is {0}, New value is {1}.", "The ENVCHANGE Token, Old value is {0}, New value is {1}.");
        r.E("The Token Type is {0}", "The Token Type is {0}");
        r.E("The query was canceled.", "The query was canceled.");
    }

    /// <summary>
    /// where must be non-null because Equals is called on it. msg comes back unchanged unless where
    /// equals QD.J and the string from r.E(msg) does not satisfy Sc.Cu.
    /// </summary>
    public string l(string where, string msg) {
        string rp = msg;

        if(where.Equals(QD.J)) {
            string lmsg = r.E(msg);

            if(!Sc.Cu(lmsg)) {
                rp = lmsg;
            }
        }
        return rp;
    }
}
}
