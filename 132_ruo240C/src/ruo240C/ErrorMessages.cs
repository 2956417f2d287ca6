/*
 * Supplies the message texts used when reporting errors: fixed sentences held in public static
 * string fields, and small methods that splice a value, type name or packet name into a sentence.
 * Each field is static but not readonly, so any code can replace a text at run time, and every
 * later reader then sees the new value. Texts containing {0} are templates for string.Format. The
 * methods build their text by concatenation instead, and return a new string on each call.
 */
using System;

namespace ruo240C;

internal class ErrorMessages
{
    public static string I = "Unknown command.";

    public static string u = "The connection is not opened.";

    public static string dlm = "The database name cannot be empty.";

    public static string o = "The user name cannot be empty.";

    public static string p = "The password of user cannot be empty.";

    /// <summary>
    /// Ends with an opening quote and no closing one, so the sentence is complete only once a user
    /// name and a closing quote are appended after it.
    /// </summary>
    public static string N = "Login failed for user '";

    public static string T = "The connection string cannot be empty.";

    public static string Y = "The provider prefix cannot be empty.";

    public static string M = "The connection cannot be null.";

    public static string S = "The property bag cannot be null.";

    public static string G = "The SQL text cannot be null.";

    public static string d = "The procedure name cannot be null.";

    public static string A = "The function name cannot be null.";

    public static string q = "The parameters cannot be null.";

    public static string b = "The schema database cannot be null.";

    public static string E = "No database selected.";

    public static string dln = "Database Changed.";

    /// <summary>
    /// Template for string.Format, where {0} takes the handle: formatting it with 7 gives "Handle 7
    /// does not exist."
    /// </summary>
    public static string dlo = "Handle {0} does not exist.";

    /// <summary>
    /// Spans several lines through embedded \r\n pairs, and ends with a two-line example that sets
    /// a variable and then passes it to a call.
    /// </summary>
    public static string f = "Parameters to a stored procedure must be explicitly named, please set the variables and pass the variable name as parameters to the stored procedure. \r\nFor example, \r\nset @param1=123 \r\ncall myproc(@param1)";

    public static string l = "The number of parameters specified is not valid.";

    /// <summary>
    /// Same text as l, so a caller gets the same sentence from either field.
    /// </summary>
    public static string c = "The number of parameters specified is not valid.";

    public static string W = "Handshake is necessary for communication.";

    public static string h = "The column index is not supported from non-query result.";

    public static string dlp = "The statement is not prepared.";

    public static string J = "No current row.";

    public static string Z = "Invalid row packet.";

    public static string uI = "Invalid column count.";

    public static string uu = "Invalid data result type.";

    public static string ux = "Invalid packet header.";

    public static string uo = "Invalid continuous packet header.";

    public static string up = "Invalid packet size.";

    public static string uN = "Invalid handshake application data.";

    public static string uT = "The protocol version must greater than 4.1.";

    public static string uY = "Support the protocol version 10 only.";

    public static string uM = "Invalid authentication switch request packet";

    public static string uS = "Expect an EOF packet.";

    public static string uG = "Invalid response packet from server.";

    public static string ud = "No expected response packet from server.";

    public static string uA = "Error creating handshake initialization packet.";

    public static string uq = "Error creating EOF packet.";

    public static string ub = "Error creating field packet.";

    public static string uE = "Error creating data packet.";

    public static string uk = "Error creating result set header packet.";

    public static string ur = "Cannot list fields for table";

    public static string uf = "The operation timed out.";

    public static string ul = "Empty statement.";

    public static string uc = "Syntax error.";

    public static string uW = "The primary key must be the only criteria of SQL statement.";

    public static string uh = "LIKE or WHERE clause is missing.";

    public static string uv = "FROM clause is missing.";

    public static string uJ = "The input parameter counts do not match.";

    public static string uZ = "No 'PROCEDURE' or 'FUNCTION' defines.";

    public static string xI = "The data packet cannot be null.";

    public static string xu = "Cannot read bytes from the stream.";

    public static string xx = "Cannot write bytes to the stream.";

    public static string xo = "No parser or statement.";

    public static string xp = "The type is not supported.";

    /// <summary>
    /// Like xT and xY, takes its single value through {0} when passed to string.Format.
    /// </summary>
    public static string xN = "The setting {0} is not found or supported.";

    public static string xT = "The transaction action {0} is not supported.";

    public static string xY = "No more SMP ACK, sid {0}.";

    /// <summary>
    /// Calls ToString on value, so a null value raises NullReferenceException before any text is
    /// built; m(42, "Int16") gives "The Object '42' can't be converted to 'Int16'."
    /// </summary>
    public static string m(object value, string typeName)
    {
        return "The Object '" + value.ToString() + "' can't be converted to '" + typeName + "'.";
    }

    public static string U(int length, string typeName)
    {
        return "The length '" + length + "' is invalid for type '" + typeName + "'.";
    }

    public static string O(string packetName)
    {
        return "Invalid '" + packetName + "' packet.";
    }

    /// <summary>
    /// Gives the same sentence as r, but from a numeric code: k(99) yields "The data type '99' is
    /// not supported."
    /// </summary>
    public static string k(int dataType)
    {
        return "The data type '" + dataType + "' is not supported.";
    }

    public static string r(string dataType)
    {
        return "The data type '" + dataType + "' is not supported.";
    }

    public static string v(string typeName)
    {
        return "The null value is not supported for type '" + typeName + "'.";
    }

    /// <summary>
    /// Reports both numbers unchanged in one sentence, so D(1, 2) yields text ending in
    /// "VARIANT_BASETYPE: '1', VARIANT_PROPBYTES: '2'."
    /// </summary>
    public static string D(int baseType, int propBytes)
    {
        return "The SSVARIANT type is invalid. VARIANT_BASETYPE: '" + baseType + "', VARIANT_PROPBYTES: '" + propBytes + "'.";
    }

    /// <summary>
    /// Turns a null sql into an empty string, so the message then ends with "for SQL ''." instead
    /// of failing.
    /// </summary>
    public static string x(string sql)
    {
        return "There is an error in the SQL syntax; check the manual that corresponds to your server for the right syntax for SQL '" + ((sql == null) ? "" : sql) + "'.";
    }
}
