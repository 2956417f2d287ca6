/*
 * Supplies the fixed and formatted text for error messages about connections, login, packets,
 * handshakes, SQL statements, parameters and data types. Fixed messages are public static string
 * fields that callers read when they need them. Parameterised messages are static methods that
 * place their arguments between quoted literal pieces by string concatenation. The class holds no
 * instance state, and the only member that uses another is LoginFailed, which starts from the
 * LoginFailedPrefix field.
 */
using System;

namespace Remoting
{
	/// <summary>
	/// Internal, so only code in the same assembly can reach these messages.
	/// </summary>
	internal sealed class ErrorMessages
	{
		/// <summary>
		/// These fields are not readonly, so any code in the assembly can assign new text, and
		/// every later read, including the one inside LoginFailed, sees the new value.
		/// </summary>
		public static string UnknownCommand = "Unknown command.";

		public static string ConnectionNotOpened = "The connection is not opened.";

		public static string DatabaseNameEmpty = "The database name cannot be empty.";

		public static string UserNameEmpty = "The user name cannot be empty.";

		public static string PasswordEmpty = "The password of user cannot be empty.";

		/// <summary>
		/// Ends with an opening quote and no closing one; LoginFailed appends the user name and the
		/// closing "'." to complete the sentence.
		/// </summary>
		public static string LoginFailedPrefix = "Login failed for user '";

		public static string ConnectionStringEmpty = "The connection string cannot be empty.";

		public static string ProviderPrefixEmpty = "The provider prefix cannot be empty.";

		public static string ConnectionNull = "The connection cannot be null.";

		public static string PropertyBagNull = "The property bag cannot be null.";

		public static string SqlTextNull = "The SQL text cannot be null.";

		public static string ProcedureNameNull = "The procedure name cannot be null.";

		public static string FunctionNameNull = "The function name cannot be null.";

		public static string ParametersNull = "The parameters cannot be null.";

		public static string SchemaDatabaseNull = "The schema database cannot be null.";

		public static string NoDatabaseSelected = "No database selected.";

		public static string DatabaseChanged = "Database Changed.";

		public static string NoPreparedStatement = "No prepared SQL statement.";

		/// <summary>
		/// Embedded CRLF pairs make this message print over several lines, ending with a two-line
		/// example of setting a variable and passing it to a procedure call.
		/// </summary>
		public static string ProcedureParametersMustBeNamed = "Parameters to a stored procedure must be explicitly named, please set the variables and pass the variable name as parameters to the stored procedure. \r\nFor example, \r\nset @param1=123 \r\ncall myproc(@param1)";

		public static string InvalidParameterCount = "The number of parameters specified is not valid.";

		public static string InvalidParameterNumber = "The number of parameters specified is not valid.";

		public static string HandshakeRequired = "Handshake is necessary for communication.";

		public static string ColumnIndexNotSupported = "The column index is not supported from non-query result.";

		public static string StatementNotPrepared = "The statement is not prepared.";

		public static string NoCurrentRow = "No current row.";

		public static string InvalidRowPacket = "Invalid row packet.";

		public static string InvalidColumnCount = "Invalid column count.";

		public static string InvalidDataResultType = "Invalid data result type.";

		public static string InvalidPacketHeader = "Invalid packet header.";

		public static string InvalidContinuousPacketHeader = "Invalid continuous packet header.";

		public static string InvalidPacketSize = "Invalid packet size.";

		public static string InvalidHandshakeData = "Invalid handshake application data.";

		public static string ProtocolVersionTooLow = "The protocol version must greater than 4.1.";

		public static string ProtocolVersion10Only = "Support the protocol version 10 only.";

		public static string InvalidAuthSwitchPacket = "Invalid authentication switch request packet";

		public static string ExpectEofPacket = "Expect an EOF packet.";

		public static string InvalidResponsePacket = "Invalid response packet from server.";

		public static string NoResponsePacket = "No expected response packet from server.";

		public static string HandshakePacketError = "Error creating handshake initialization packet.";

		public static string EofPacketError = "Error creating EOF packet.";

		public static string FieldPacketError = "Error creating field packet.";

		public static string DataPacketError = "Error creating data packet.";

		public static string ResultSetHeaderPacketError = "Error creating result set header packet.";

		public static string CannotListFields = "Cannot list fields for table";

		public static string OperationTimeout = "The operation is timeout.";

		public static string EmptyStatement = "Empty statement.";

		public static string SyntaxError = "Syntax error.";

		public static string PrimaryKeyOnlyCriteria = "The primary key must be the only criteria of SQL statement.";

		public static string LikeOrWhereMissing = "LIKE or WHERE clause is missing.";

		public static string FromMissing = "FROM clause is missing.";

		public static string InputParameterCountMismatch = "The input parameters count are not matched.";

		public static string NoProcedureOrFunction = "No 'PROCEDURE' or 'FUNCTION' defines.";

		public static string DataPacketNull = "The data packet cannot be null.";

		public static string CannotReadStream = "Cannot read bytes from the stream.";

		public static string CannotWriteStream = "Cannot write bytes to the stream.";

		public static string NoParserOrStatement = "No parser or statement.";

		public static string TypeNotSupported = "The type is not supported.";

		public static string SettingNotFound = "The setting is not found or supported.";

		public static string TransactionActionNotSupported = "The transaction action is not supported.";

		/// <summary>
		/// The byte is formatted as a decimal number, so a token of 7 gives "Unknown
		/// PL_OPTION_TOKEN '7'".
		/// </summary>
		public static string UnknownOptionToken(byte token)
		{
			return "Unknown PL_OPTION_TOKEN '" + token + "'";
		}

		/// <summary>
		/// Parameters come as expected then actual, but the text names actual first: expected 4 and
		/// actual 1 give "Unexpected TDS Packet Type '1'. It expects a '4' packet."
		/// </summary>
		public static string UnexpectedPacketType(short expected, short actual)
		{
			return "Unexpected TDS Packet Type '" + actual + "'. It expects a '" + expected + "' packet.";
		}

		/// <summary>
		/// string.Concat over the five-element array treats any null element as empty, so a null
		/// feature or version yields empty quotes.
		/// </summary>
		public static string FeatureNotSupported(string feature, string version)
		{
			string text = string.Concat(new string[]
			{
				"The feature '",
				feature,
				"' is not supported in version(",
				version,
				")"
			});
			return text;
		}

		/// <summary>
		/// value must not be null, because ToString is called on it directly and a null throws
		/// NullReferenceException before any text is built; a null typeName just becomes empty.
		/// </summary>
		public static string CannotConvert(object value, string typeName)
		{
			string text = string.Concat(new string[]
			{
				"The Object '",
				value.ToString(),
				"' can't be converted to '",
				typeName,
				"'."
			});
			return text;
		}

		/// <summary>
		/// The int is formatted in decimal, e.g. length 300 with "varchar" gives "The length '300'
		/// is invalid for type 'varchar'."
		/// </summary>
		public static string InvalidLength(int length, string typeName)
		{
			return "The length '" + length + "' is invalid for type '" + typeName + "'.";
		}

		public static string UnknownPacketType(short packetType)
		{
			return "Unknown TDS Packet Type '" + packetType + "'";
		}

		public static string InvalidPacket(string packetName)
		{
			return "Invalid '" + packetName + "' packet.";
		}

		/// <summary>
		/// The explicit null check maps null to empty, giving "The database '' already exists.";
		/// since C# string concatenation already treats null as empty, this gives the same text as
		/// the unguarded methods below.
		/// </summary>
		public static string DatabaseExists(string database)
		{
			return "The database '" + ((database == null) ? "" : database) + "' already exists.";
		}

		public static string PacketNotSupported(string packetName)
		{
			return "The packet '" + ((packetName == null) ? "" : packetName) + "' is not supported.";
		}

		public static string StatementNotSupported(string sql)
		{
			return "The SQL statement '" + ((sql == null) ? "" : sql) + "' is not supported.";
		}

		/// <summary>
		/// The request type is formatted as a plain decimal number inside the quotes.
		/// </summary>
		public static string RequestTypeNotSupported(int requestType)
		{
			return "The Request Type '" + requestType + "' is not supported.";
		}

		/// <summary>
		/// This overload takes a numeric type code and the one below a type name; overload
		/// resolution picks by the argument's static type, and both produce the same sentence.
		/// </summary>
		public static string DataTypeNotSupported(int dataType)
		{
			return "The data type '" + dataType + "' is not supported.";
		}

		public static string DataTypeNotSupported(string dataType)
		{
			return "The data type '" + dataType + "' is not supported.";
		}

		/// <summary>
		/// typeName is concatenated without a check; a null gives "type ''".
		/// </summary>
		public static string NullNotSupported(string typeName)
		{
			return "The null value is not supported for type '" + typeName + "'.";
		}

		/// <summary>
		/// A null variable name is shown as empty quotes.
		/// </summary>
		public static string VariableNotFound(string variable)
		{
			return "The variable '" + ((variable == null) ? "" : variable) + "' cannot be found.";
		}

		public static string TableNotFound(string table)
		{
			return "The table '" + ((table == null) ? "" : table) + "' cannot be found.";
		}

		public static string ProcedureNotFound(string procedure)
		{
			return "The stored procedure '" + ((procedure == null) ? "" : procedure) + "' cannot be found.";
		}

		public static string VariableAlreadyDeclared(string variable)
		{
			// The name is placed inside the quotes and followed by a fixed sentence on uniqueness
			// within a batch or procedure.
			return "The variable name '" + ((variable == null) ? "" : variable) + "' has already been declared. Variable names must be unique within a query batch or stored procedure.";
		}

		public static string ColumnNotFound(string column)
		{
			return "The column ' " + ((column == null) ? "" : column) + "' cannot be found in result.";
		}

		public static string SqlSyntaxError(string sql)
		{
			// The whole SQL text is embedded, so the message grows with the length of the
			// statement.
			return "There is an error in the SQL syntax; check the manual that corresponds to your server for the right syntax for SQL '" + ((sql == null) ? "" : sql) + "'.";
		}

		/// <summary>
		/// Arguments go procedure first, then parameter; swapping them swaps their places in the
		/// sentence.
		/// </summary>
		public static string MissingParameter(string procedure, string parameter)
		{
			string text = string.Concat(new string[]
			{
				"Procedure or function '",
				procedure,
				"' expects parameter '",
				parameter,
				"', which was not supplied."
			});
			return text;
		}

		public static string LoginFailed(string user)
		{
			// Reads LoginFailedPrefix at call time, so LoginFailed("guest") gives "Login failed
			// for user 'guest'." and a null user gives empty quotes.
			return ErrorMessages.LoginFailedPrefix + user + "'.";
		}

		/// <summary>
		/// Takes no arguments and returns the same literal text on every call.
		/// </summary>
		public static string TransactionAlreadyStarted()
		{
			return "Invalid transaction begin operation, there is a started transaction for current connection.";
		}

		/// <summary>
		/// The long descriptor is formatted in decimal, e.g. 42 gives "The descriptor '42' is
		/// invalid."
		/// </summary>
		public static string InvalidDescriptor(long descriptor)
		{
			return "The descriptor '" + descriptor + "' is invalid.";
		}

		/// <summary>
		/// function is concatenated unchecked; a null shows as empty quotes.
		/// </summary>
		public static string FunctionNotSupported(string function)
		{
			return "The function '" + function + "' is not supported.";
		}
	}
}
