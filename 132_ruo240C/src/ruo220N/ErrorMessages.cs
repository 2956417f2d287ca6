/*
 * Holds fixed English message texts as static string fields, plus static builders that splice
 * values into messages by string concatenation. Most fields are public, complete sentences. Some
 * carry composite-format placeholders such as {0} and must be formatted before use. The private
 * readonly dump templates and the flag-name table can be reached only from inside the class.
 */
namespace ruo220N {
using System;

using System.Data.Common;




using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography;

using System.Security.Cryptography.X509Certificates;


using System.Xml.Serialization;


internal class ErrorMessages {
    public static string b = "Unknown command.";

    public static string M = "The connection is not opened.";
    public static string ddl = "The database name cannot be empty.";
    public static string F = "The user name cannot be empty.";
    public static string D = "The password of user cannot be empty.";
    /// <summary>
    /// Ends with an opening quote and no closing one, so this is a prefix that needs the user name
    /// and a closing quote appended.
    /// </summary>
    public static string s = "Login failed for user '";

    public static string V = "The connection string cannot be empty.";

    public static string k = "The provider prefix cannot be empty.";

    public static string W = "The connection cannot be null.";
    public static string N = "The property bag cannot be null.";
    public static string O = "The SQL text cannot be null.";
    public static string E = "The procedure name cannot be null.";
    public static string P = "The function name cannot be null.";
    public static string T = "The parameters cannot be null.";
    public static string c = "The schema database cannot be null.";
    public static string G = "No database selected.";

    public static string a = "Database Changed.";
    /// <summary>
    /// Carries a {0} placeholder; concatenating the text instead of formatting it would leave the
    /// braces visible.
    /// </summary>
    public static string J = "Handle {0} does not exist.";
    /// <summary>
    /// Embeds \r\n pairs, so the example prints over several lines.
    /// </summary>
    public static string q = "Parameters to a stored procedure must be explicitly named, please set the variables and pass the variable name as parameters to the stored procedure. \r\nFor example, \r\nset @param1=123 \r\ncall myproc(@param1)";
    public static string i = "The number of parameters specified is not valid.";
    /// <summary>
    /// Same text as i, so the message alone does not tell these two cases apart.
    /// </summary>
    public static string x = "The number of parameters specified is not valid.";

    public static string H = "Handshake is necessary for communication.";
    public static string ddm = "The column index is not supported from non-query result.";
    public static string ddn = "The statement is not prepared.";
    public static string L = "No current row.";
    public static string Z = "Invalid row packet.";
    public static string Mb = "Invalid column count.";
    public static string MM = "Invalid data result type.";
    public static string MR = "Invalid packet header.";
    public static string MF = "Invalid continuous packet header.";
    public static string MD = "Invalid packet size.";
    public static string Ms = "Invalid handshake application data.";
    public static string MV = "The protocol version must greater than 4.1.";
    public static string Mk = "Support the protocol version 10 only.";
    public static string MW = "Invalid authentication switch request packet";
    public static string MN = "Expect an EOF packet.";
    public static string MO = "Invalid response packet from server.";
    public static string ME = "No expected response packet from server.";
    public static string MP = "Error creating handshake initialization packet.";
    public static string MT = "Error creating EOF packet.";
    public static string Mc = "Error creating field packet.";
    public static string MG = "Error creating data packet.";
    public static string Ma = "Error creating result set header packet.";

    public static string MJ = "Cannot list fields for table";

    public static string Mq = "The operation timed out.";
    public static string Mi = "Empty statement.";
    public static string Mx = "Syntax error.";
    public static string MH = "The primary key must be the only criteria of SQL statement.";
    public static string MU = "LIKE or WHERE clause is missing.";
    public static string MY = "FROM clause is missing.";
    public static string ML = "The input parameter counts do not match.";
    public static string MZ = "No 'PROCEDURE' or 'FUNCTION' defines.";

    public static string Rb = "The data packet cannot be null.";
    public static string RM = "Cannot read bytes from the stream.";
    public static string RR = "Cannot write bytes to the stream.";
    public static string RF = "No parser or statement.";
    public static string RD = "The type is not supported.";
    public static string Rs = "The setting {0} is not found or supported.";
    public static string RV = "The transaction action {0} is not supported.";
    public static string Rk = "No more SMP ACK, sid {0}.";
    /// <summary>
    /// RW and RN take the same six format arguments in the same order; RO also takes six, and any
    /// missing argument makes composite formatting throw.
    /// </summary>
    static readonly String RW = "SMP Request Header Dumping: SMID {0}, Flags {1}, SID {2}, Length {3}, SeqNum {4}, WndW {5}";
    static readonly String RN = "SMP Response Header Dumping: SMID {0}, Flags {1}, SID {2}, Length {3}, SeqNum {4}, WndW {5}";
    static readonly String RO = "SMP Status Dumping: SID {0}, SeqNumForSend {1}, HighWaterForSend {2}, SeqNumForRecv {3}, HighWaterForRecv {4}, LastHighWaterForRecv {5}.";
    /// <summary>
    /// Sixteen entries covering indexes 0–15; only positions 1, 2, 4 and 8 carry names, and every
    /// other index reads UNKNOWN.
    /// </summary>
    static readonly String[] m = {"UNKNOWN", "SYN", "ACK", "UNKNOWN", "FIN", "UNKNOWN", "UNKNOWN", "UNKNOWN", "DATA", "UNKNOWN", "UNKNOWN", "UNKNOWN", "UNKNOWN", "UNKNOWN", "UNKNOWN", "UNKNOWN"};

	/// <summary>
	/// Calls ToString on value, so a null value throws NullReferenceException instead of producing
	/// a message. j(42, "DateTime") gives "The Object '42' can't be converted to 'DateTime'."
	/// </summary>
	public static string j(object value, string desiredType)
    {
        return "The Object '" + value.ToString() + "' can't be converted to '" + desiredType + "'.";
    }

    /// <summary>
    /// Tracing R(5, "INT") gives "The length '5' is invalid for type 'INT'."
    /// </summary>
    public static string R(int length, string type) {
        return "The length '" + length + "' is invalid for type '" + type + "'.";
    }

    public static string w(string n) {
        return "Invalid '" + n + "' packet.";
    }

    /// <summary>
    /// Same wording as j(string); this overload takes a numeric type code and the other takes a
    /// type name.
    /// </summary>
    public static string Y(int m) {
        return "The data type '" + m + "' is not supported.";
    }

    public static string j(string t) {
        return "The data type '" + t + "' is not supported.";
    }

    /// <summary>
    /// Despite sharing the name R with the two-argument overload above, this one reports null
    /// values, not lengths.
    /// </summary>
    public static string R(string t) {
        return "The null value is not supported for type '" + t + "'.";
    }

    /// <summary>
    /// U(3, 7) yields "...VARIANT_BASETYPE: '3', VARIANT_PROPBYTES: '7'."
    /// </summary>
    public static string U(int t, int len) {
        return "The SSVARIANT type is invalid. VARIANT_BASETYPE: '" + t + "', VARIANT_PROPBYTES: '" + len + "'.";
    }

    /// <summary>
    /// A null sql becomes the empty string, so t(null) ends with "for SQL ''." and never throws.
    /// </summary>
    public static String t(String sql) {
        return "There is an error in the SQL syntax; check the manual that corresponds to your server for the right syntax for SQL '" + (sql==null ? "" : sql) + "'.";
    }
}
}
