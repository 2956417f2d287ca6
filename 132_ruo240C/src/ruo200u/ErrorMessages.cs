/*
 * English error texts for the driver, kept as public static string fields, plus small builder
 * methods that put a caller's value into a fixed sentence. Callers read a field or call a builder
 * when they raise an error. None of the fields are readonly, so code that assigns one changes the
 * text for every later reader. The texts cover connection setup, packet parsing, SQL parsing and
 * type conversion.
 */
using System;

namespace ruo200u
{
    internal class ErrorMessages
    {
        public static string S = "Unknown command.";

	    public static string l = "The connection is not opened.";

	    public static string p = "The database name cannot be empty.";

	    public static string K = "The user name cannot be empty.";

	    public static string y = "The password of user cannot be empty.";

	    /// <summary>
	    /// F ends with an opening quote and nothing after it, so the code that uses it has to
	    /// append the user name and the closing quote.
	    /// </summary>
	    public static string F = "Login failed for user '";

	    public static string A = "The connection string cannot be empty.";

	    public static string t = "The provider prefix cannot be empty.";

	    public static string dlw = "The connection cannot be null.";

	    public static string C = "The property bag cannot be null.";

        public static string M = "The SQL text cannot be null.";

	    public static string e = "The procedure name cannot be null.";

	    public static string dlx = "The function name cannot be null.";

	    public static string G = "The parameters cannot be null.";

	    public static string V = "The schema database cannot be null.";

	    public static string dly = "No database selected.";

	    public static string h = "Database Changed.";

	    /// <summary>
	    /// dlz carries a {0} placeholder and needs string.Format with the handle value; if it is
	    /// used as-is, the braces stay in the message.
	    /// </summary>
	    public static string dlz = "Handle {0} does not exist.";

	    /// <summary>
	    /// J contains \r\n breaks, so the example statements print on separate lines.
	    /// </summary>
	    public static string J = "Parameters to a stored procedure must be explicitly named, please set the variables and pass the variable name as parameters to the stored procedure. \r\nFor example, \r\nset @param1=123 \r\ncall myproc(@param1)";

	    public static string R = "The number of parameters specified is not valid.";

	    public static string B = "The number of parameters specified is not valid.";

	    public static string W = "Handshake is necessary for communication.";

	    public static string Q = "The column index is not supported from non-query result.";

	    public static string O = "The statement is not prepared.";

	    public static string U = "No current row.";

	    public static string z = "Invalid row packet.";

	    public static string lS = "Invalid column count.";

	    public static string ll = "Invalid data result type.";

	    public static string lp = "Invalid packet header.";

	    public static string lK = "Invalid continuous packet header.";

	    public static string ly = "Invalid packet size.";

	    public static string lF = "Invalid handshake application data.";

	    public static string lA = "The protocol version must greater than 4.1.";

	    public static string lt = "Support the protocol version 10 only.";

	    public static string lN = "Invalid authentication switch request packet";

	    public static string lC = "Expect an EOF packet.";

	    public static string lM = "Invalid response packet from server.";

	    public static string le = "No expected response packet from server.";

	    public static string li = "Error creating handshake initialization packet.";

	    public static string lG = "Error creating EOF packet.";

	    public static string lV = "Error creating field packet.";

	    public static string lD = "Error creating data packet.";

	    public static string lh = "Error creating result set header packet.";

	    public static string lx = "Cannot list fields for table";

	    public static string lJ = "The operation timed out.";

	    public static string lR = "Empty statement.";

	    public static string lB = "Syntax error.";

	    public static string lW = "The primary key must be the only criteria of SQL statement.";

	    public static string lQ = "LIKE or WHERE clause is missing.";

	    public static string lO = "FROM clause is missing.";

	    public static string lU = "The input parameter counts do not match.";

	    public static string lz = "No 'PROCEDURE' or 'FUNCTION' defines.";

	    public static string pS = "The data packet cannot be null.";

	    public static string pl = "Cannot read bytes from the stream.";

	    public static string pp = "Cannot write bytes to the stream.";

	    public static string pK = "No parser or statement.";

	    public static string py = "The type is not supported.";

	    /// <summary>
	    /// pF and pA each take one argument through string.Format at {0}.
	    /// </summary>
	    public static string pF = "The setting {0} is not found or supported.";

	    public static string pA = "The transaction action {0} is not supported.";

	    /// <summary>
	    /// q calls a.ToString() directly, so a null a raises NullReferenceException before any text
	    /// is built, while a null c simply concatenates as nothing.
	    /// </summary>
	    public static string q(object a, string c)
	    {
		    return "The Object '" + a.ToString() + "' can't be converted to '" + c + "'.";
	    }

	    /// <summary>
	    /// N has two overloads that differ by arity. For example, N(300, "varchar") yields "The
	    /// length '300' is invalid for type 'varchar'."
	    /// </summary>
	    public static string N(int a, string c)
	    {
		    return "The length '" + a + "' is invalid for type '" + c + "'.";
	    }

	    public static string x(string a)
	    {
		    return "Invalid '" + a + "' packet.";
	    }

	    /// <summary>
	    /// This N(int) gives the same sentence as v(string) below, but for a numeric type code
	    /// instead of a type name.
	    /// </summary>
	    public static string N(int a)
	    {
		    return "The data type '" + a + "' is not supported.";
	    }
        
	    public static string v(string a)
	    {
		    return "The data type '" + a + "' is not supported.";
	    }

	    public static string L(string a)
	    {
		    return "The null value is not supported for type '" + a + "'.";
	    }


	    /// <summary>
	    /// D puts both numbers into the text. For example, D(36, 2) ends with "VARIANT_BASETYPE:
	    /// '36', VARIANT_PROPBYTES: '2'."
	    /// </summary>
	    public static string D(int a, int c)
	    {
		    return "The SSVARIANT type is invalid. VARIANT_BASETYPE: '" + a + "', VARIANT_PROPBYTES: '" + c + "'.";
	    }

	    public static string i(string a)
	    {
		    // A null SQL text becomes an empty pair of quotes at the end of the message.
		    return "There is an error in the SQL syntax; check the manual that corresponds to your server for the right syntax for SQL '" + (a == null ? "" : a) + "'.";
	    }

	    /// <summary>
	    /// The two header formats take six arguments each, and they must be passed in the order the
	    /// placeholders list them.
	    /// </summary>
	    private static readonly string requestHeaderDumpFormat = "SMP Request Header Dumping: SMID {0}, Flags {1}, SID {2}, Length {3}, SeqNum {4}, WndW {5}";

	    private static readonly string responseHeaderDumpFormat = "SMP Response Header Dumping: SMID {0}, Flags {1}, SID {2}, Length {3}, SeqNum {4}, WndW {5}";

	    /// <summary>
	    /// The status format also takes six values; the last three describe the receive side.
	    /// </summary>
	    private static readonly string statusDumpFormat = "SMP Status Dumping: SID {0}, SeqNumForSend {1}, HighWaterForSend {2}, SeqNumForRecv {3}, HighWaterForRecv {4}, LastHighWaterForRecv {5}.";

	    /// <summary>
	    /// The table has sixteen entries, so an index must be 0 to 15. Only indices 1, 2, 4 and 8
	    /// hold a name other than "UNKNOWN".
	    /// </summary>
	    private static readonly string[] smpFlagNames = new string[]{"UNKNOWN", "SYN", "ACK", "UNKNOWN", "FIN", "UNKNOWN", "UNKNOWN", "UNKNOWN", "DATA", "UNKNOWN", "UNKNOWN", "UNKNOWN", "UNKNOWN", "UNKNOWN", "UNKNOWN", "UNKNOWN"};

    } 
}
