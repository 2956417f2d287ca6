/*
 * Holds in-memory forms of wire packets, most of them deriving from PacketHeader: command, status,
 * error, OK, EOF, column and field records. It also holds the helpers that read and decode those
 * packets. PacketReader pulls little-endian integers and terminated strings from a byte array,
 * uses CharsetInfo to choose the text encoding, and hands the bytes to TextCodec. Errors surface
 * either as IOException from PacketReader or as reports built through MessageTranslator, whose
 * shared Instance keeps the English message keys that CharsetInfo and PacketReader pass in. Most
 * packet classes only store values given to a constructor or Initialize and return them through
 * getters. The int-returning Initialize methods and SetFlags always return 0.
 */
using System;
using System.Text;

namespace Archiving
{
   //-----------
   internal class CommandPacket : PacketHeader
   {
      //*************************************************************************
      //** CommandPacket.CommandPacket
      //*************************************************************************
      private CommandPacket()
      {
         // The constructor is private, so only code inside CommandPacket can create an instance.
         // It starts with command -1, a value FormatCommand does not map, so until the fields are
         // filled GetCommandName returns an empty string and ToString falls to its default branch.
         command = -1;
         argument = null;
         extra = null;
         flags = (byte) 0;
         parameterCount = 0;
         statementId = 0;
         iterationCount = 0;
         payload = null;
      }

      //*************************************************************************
      //** CommandPacket.GetCommandName
      //*************************************************************************
      public string GetCommandName()
      {
         String a;

         // Delegates to the static table so the name lookup lives in one place; a command outside
         // 0 to 28 yields an empty string, never null.
         a = FormatCommand(command);

         return a;
      }

      //*************************************************************************
      //** CommandPacket.FormatCommand
      //*************************************************************************
      public static string FormatCommand(int a)
      {
         String c;
         int ln;

         ln = a;

         // Maps the numeric command code to its protocol name, one case for each value from 0
         // through 28; for example 3 gives "COM_QUERY" and 22 gives "COM_STMT_PREPARE".
         switch (ln)
         {
            case 0:
            {
               c = "COM_SLEEP";
            }
               break;

            case 1:
            {
               c = "COM_QUIT";
            }
               break;

            case 2:
            {
               c = "COM_INIT_DB";
            }
               break;

            case 3:
            {
               c = "COM_QUERY";
            }
               break;

            case 4:
            {
               c = "COM_FIELD_LIST";
            }
               break;

            case 5:
            {
               c = "COM_CREATE_DB";
            }
               break;

            case 6:
            {
               c = "COM_DROP_DB";
            }
               break;

            case 7:
            {
               c = "COM_REFRESH";
            }
               break;

            case 8:
            {
               c = "COM_SHUTDOWN";
            }
               break;

            case 9:
            {
               c = "COM_STATISTICS";
            }
               break;

            case 10:
            {
               c = "COM_PROCESS_INFO";
            }
               break;

            case 11:
            {
               c = "COM_CONNECT";
            }
               break;

            case 12:
            {
               c = "COM_PROCESS_KILL";
            }
               break;

            case 13:
            {
               c = "COM_DEBUG";
            }
               break;

            case 14:
            {
               c = "COM_PING";
            }
               break;

            case 15:
            {
               c = "COM_TIME";
            }
               break;

            case 16:
            {
               c = "COM_DELAYED_INSERT";
            }
               break;

            case 17:
            {
               c = "COM_CHANGE_USER";
            }
               break;

            case 18:
            {
               c = "COM_BINLOG_DUMP";
            }
               break;

            case 19:
            {
               c = "COM_TABLE_DUMP";
            }
               break;

            case 20:
            {
               c = "COM_CONNECT_OUT";
            }
               break;

            case 21:
            {
               c = "COM_REGISTER_SLAVE";
            }
               break;

            case 22:
            {
               c = "COM_STMT_PREPARE";
            }
               break;

            case 23:
            {
               c = "COM_STMT_EXECUTE";
            }
               break;

            case 24:
            {
               c = "COM_STMT_SEND_LONG_DATA";
            }
               break;

            case 25:
            {
               c = "COM_STMT_CLOSE";
            }
               break;

            case 26:
            {
               c = "COM_STMT_RESET";
            }
               break;

            case 27:
            {
               c = "COM_SET_OPTION";
            }
               break;

            case 28:
            {
               c = "COM_STMT_FETCH";
            }
               break;

            default:
            {
               // Any code outside 0 to 28, including negatives such as the -1 the constructor
               // sets, returns an empty string, so callers can test for an empty name instead of
               // null.
               c = "";
            }
               break;
         }

         return c;
      }

      //*************************************************************************
      //** CommandPacket.ToString
      //*************************************************************************
      public override string ToString()
      {
         String a;

         // Chooses a label from the command code: codes 3 and 22 print argument as SQL text, codes
         // 2, 5 and 6 as a database name, and code 4 as a table name. Every other code prints only
         // its command name.
         switch (command)
         {
            case 3:
            case 22:
            {
               // A null argument prints as an empty string after the prefix; with command 3 and
               // argument "SELECT 1" the result is "SQL: SELECT 1".
               a = "SQL: " + ((argument == null) ? "" : argument);
            }
               break;

            case 2:
            {
               a = "Database: " + ((argument == null) ? "" : argument);
            }
               break;

            case 5:
            case 6:
            {
               a = "Database: " + ((argument == null) ? "" : argument);
            }
               break;

            case 4:
            {
               a = "Table: " + ((argument == null) ? "" : argument);
            }
               break;

            default:
            {
               // Codes without an argument-bearing case print the bare command name, and an
               // unmapped code such as the initial -1 gives an empty string.
               a = GetCommandName();
            }
               break;
         }

         return a;
      }

      /// <summary>
      /// Raw command code; both FormatCommand (through GetCommandName) and ToString switch on this
      /// value.
      /// </summary>
      private int command;
      private string argument;
      private string extra;
      private byte flags;
      private short parameterCount;
      private long statementId;
      private long iterationCount;
      private byte[] payload;
   };

   //-----------
   internal class ProductInfo
   {
      //*************************************************************************
      //** ProductInfo.ProductInfo
      //*************************************************************************
      public ProductInfo()
      {
      }

      /// <summary>
      /// These are public static fields, not constants or readonly, so an assignment anywhere
      /// changes the value every later reader sees.
      /// </summary>
      public static string ProductName = "EvdeFen MySQL Remoting";
      public static string ServerVersion = "5.0.0";
      public static string DefaultCharset = "utf8";

   };

   //-----------
   internal class SessionStart
   {
      //*************************************************************************
      //** SessionStart.SessionStart
      //*************************************************************************
      public SessionStart()
      {
         // Captures the local clock time (DateTime.Now, not UTC) at the moment the object is
         // created.
         startTime = DateTime.Now;
      }

      private DateTime startTime;
   };

   //-----------
   internal class CharsetInfo
   {
      //*************************************************************************
      //** CharsetInfo.GetEncoding
      //*************************************************************************
      public Encoding GetEncoding()
      {
         CharsetInfo2 a;
         Encoding c;

         bool d;

         // The Encoding is resolved on the first call and cached in the field, so the charset
         // lookup runs only until it first succeeds. Initialize must have set charsetName before
         // this is called.
         d = encoding == null;

         if (d)
         {
            // Resolves the stored name through CharsetInfo2; a null result means the name is not
            // known there.
            a = CharsetInfo2.FindByCharsetName(charsetName);

            if (a == null)
            {
               // An unknown name raises an error built from the registered key "The Charset {0} is
               // not supported" with charsetName as its argument. Nothing is cached on this path,
               // so a later call repeats the lookup and throws again.
               throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("The Charset {0} is not supported", charsetName).Build());
            }

            // Stored so later calls skip the lookup; Initialize does not clear this field, so a
            // charset name changed afterwards keeps returning the encoding resolved here.
            encoding = a.GetEncoding();
         }

         c = encoding;

         return c;
      }

      //*************************************************************************
      //** CharsetInfo.Initialize
      //*************************************************************************
      public void Initialize(string a,
         string c,
         int d,
         int e)
      {
         // Stores the four values as given with no checks; the name is resolved only later, when
         // GetEncoding or GetServerCharsetName runs.
         charsetName = a;
         collationName = c;
         id = d;
         maxCharLength = e;
      }

      //*************************************************************************
      //** CharsetInfo.MatchesCharset
      //*************************************************************************
      public bool MatchesCharset(string a)
      {
         bool c;

         // A null argument returns false without calling the comparison; otherwise the result is
         // whatever StringHelper.w returns for the argument and the stored name.
         c = (a != null) && StringHelper.w(a,
            charsetName);

         return c;
      }

      //*************************************************************************
      //** CharsetInfo.GetServerCharsetName
      //*************************************************************************
      public string GetServerCharsetName()
      {
         CharsetInfo2 a;
         string c;

         // Unlike GetEncoding, this looks the name up on every call and caches nothing, so an
         // unknown name throws each time it is asked.
         a = CharsetInfo2.FindByCharsetName(charsetName);

         if (a == null)
         {
            throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("The Charset {0} is not supported", charsetName).Build());
         }

         // PacketReader hands this name straight to TextCodec, both to encode the terminator and
         // to decode the collected bytes, so it must be a name Encoding.GetEncoding accepts.
         c = a.GetEncodingName();

         return c;
      }

      //*************************************************************************
      //** CharsetInfo.GetMaxCharLength
      //*************************************************************************
      public int GetMaxCharLength()
      {
         int a;

         // Returns the value given to Initialize unchanged; it is 0 until Initialize runs.
         a = maxCharLength;

         return a;
      }

      private string charsetName;
      private string collationName;
      private int id;
      private int maxCharLength;
      /// <summary>
      /// Filled lazily by GetEncoding; null means the encoding has not been resolved yet.
      /// </summary>
      private Encoding encoding;
   }

   //-----------
   internal class StatusPacket : PacketHeader
   {
      //*************************************************************************
      //** StatusPacket.SetFlags
      //*************************************************************************
      public int SetFlags(short a,
         short c)
      {
         // Stores the warning count and the status bits as given; the return value is always 0 and
         // carries no result.
         warningCount = a;
         statusFlags = c;

         int d;

         d = 0;
         return d;
      }

      //*************************************************************************
      //** StatusPacket.GetFlags
      //*************************************************************************
      public short GetFlags()
      {
         short a;

         // Returns the raw bits stored by SetFlags, 0 until SetFlags has run.
         a = statusFlags;

         return a;
      }

      //*************************************************************************
      //** StatusPacket.HasFlag
      //*************************************************************************
      public bool HasFlag(short a)
      {
         bool c;

         // True when any bit of the mask is also set in the stored flags. For statusFlags 0x0003
         // and mask 0x0002 the AND is 2, so the result is true; mask 0x0004 gives 0 and false.
         c = (statusFlags & a) > 0;
         return c;
      }

      //*************************************************************************
      //** StatusPacket.StatusPacket
      //*************************************************************************
      public StatusPacket()
      {
      }

      public static int EofMarker = 254;

      private short warningCount;
      private short statusFlags;
   };

   //-----------
   internal class ErrorDefinition
   {
      //*************************************************************************
      //** ErrorDefinition.ErrorDefinition
      //*************************************************************************
      public ErrorDefinition(int a,
         string d,
         string e)
      {
         // Stores the numeric code, the five-character state text and a message; every predefined
         // instance below passes an empty message.
         code = a;
         sqlState = d;
         message = e;
      }

      //*************************************************************************
      //** ErrorDefinition.GetMessage
      //*************************************************************************
      public static string GetMessage(Exception a)
      {
         string d;

         // Returns the exception's Message; there is no null check, so a null argument raises
         // NullReferenceException.
         d = a.Message;
         return d;
      }

      /// <summary>
      /// Shared predefined definitions created when the class's statics are initialized. The fields
      /// are not readonly, so reassigning one changes it for every caller. Several share the same
      /// state text, so the numeric code is what tells them apart.
      /// </summary>
      public static ErrorDefinition GeneralError = new ErrorDefinition(1003, "HY000", "");
      public static ErrorDefinition OutOfMemory = new ErrorDefinition(1037, "HY001", "");
      public static ErrorDefinition BadHandshake = new ErrorDefinition(1043, "08S01", "");
      public static ErrorDefinition SyntaxError = new ErrorDefinition(1064, "42000", "");
      public static ErrorDefinition CommandNotAllowed = new ErrorDefinition(1148, "42000", "");
      public static ErrorDefinition UnknownCommand = new ErrorDefinition(1047, "08S01", "");
      public static ErrorDefinition ReturnSetNotAllowed = new ErrorDefinition(1314, "0A000", "");
      public static ErrorDefinition AccessDenied = new ErrorDefinition(1045, "28000", "");
      public static ErrorDefinition SocketCreateError = new ErrorDefinition(2001, "42000", "");
      public static ErrorDefinition NetPacketTooLarge = new ErrorDefinition(1149, "42000", "");

      private int code;
      private string sqlState;
      private string message;
   }

   //-----------
   internal sealed class ErrorMessages2
   {
      /// <summary>
      /// English message texts kept as public mutable statics. Almost all of them equal a key
      /// registered in MessageTranslator's constructor. InvalidHandshakePacket differs from its
      /// nearest key by the trailing ", {0}", and ExpectEofPacket matches that entry's text rather
      /// than its key.
      /// </summary>
      public static string VariableNameEmpty = "The variable name cannot be empty.";
      public static string UnknownCommand = "Unknown command.";
      public static string ConnectionNotOpen = "The connection is not open.";
      public static string DatabaseNameEmpty = "The database name cannot be empty.";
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
      /// Embeds CR LF pairs so the example statements print on separate lines.
      /// </summary>
      public static string ProcedureParametersNotNamed = "Parameters to a stored procedure must be explicitly named. Pass the variable name and value as a parameter to the stored procedure. \r\nFor example, \r\nset @param1=123 \r\ncall myproc(@param1)";
      public static string InvalidParameterType = "The type of the parameters specified is not valid.";
      public static string InvalidParameterCount = "The number of parameters specified is not valid.";
      public static string HandshakeRequired = "Handshake is necessary for communication.";
      public static string ColumnIndexNotSupported = "The column index is not supported from nonquery result.";
      public static string StatementNotPrepared = "The statement is not prepared.";
      public static string NoCurrentRow = "No current row.";
      public static string InvalidRowPacket = "Invalid row packet.";
      public static string InvalidColumnCount = "Invalid column count.";
      public static string InvalidPacketHeader = "Invalid packet header.";
      public static string InvalidPacketSize = "Invalid packet size.";
      public static string InvalidHandshakePacket = "Invalid handshake authentication packet.";
      public static string ProtocolVersionTooLow = "The protocol version must greater than 4.1.";
      public static string UnsupportedProtocolVersion = "The driver supports only version 10 of the protocol.";
      public static string InvalidAuthSwitchPacket = "Invalid authentication switch request packet";
      public static string ExpectEofPacket = "Expect an EOF packet.";
      public static string InvalidServerResponse = "Invalid response packet from server.";
      public static string NoExpectedResponse = "No expected response packet from server.";
      public static string HandshakeCreateError = "Error creating handshake initialization packet.";
      public static string EofPacketCreateError = "Error creating EOF packet.";
      public static string FieldPacketCreateError = "Error creating field packet.";
      public static string DataPacketCreateError = "Error creating data packet.";
      public static string ResultSetHeaderCreateError = "Error creating result set header packet.";
      public static string CannotListFields = "Cannot list fields for table";
      public static string OperationTimedOut = "The operation timed out.";
      public static string EmptyStatement = "Empty statement.";
      public static string SyntaxErrorMessage = "Syntax error.";
      public static string PrimaryKeyCriteria = "The primary key must be the only criteria of SQL statement.";
      public static string LikeOrWhereMissing = "LIKE or WHERE clause is missing.";
      public static string FromClauseMissing = "FROM clause is missing.";
      public static string ParameterCountMismatch = "The input parameter counts do not match.";
      public static string ProcedureOrFunctionMissing = "No 'PROCEDURE' or 'FUNCTION' defines.";
      public static string DataPacketNull = "The data packet cannot be null.";
      public static string ReadBytesError = "Cannot read bytes from the stream.";
      public static string WriteBytesError = "Cannot write bytes to the stream.";
      public static string NoParserOrStatement = "No parser or statement.";
      public static string StreamModeExpected = "The stream mode is expected.";

      /// <summary>
      /// Builds the text by plain concatenation, not through MessageTranslator; for 7 the result is
      /// "The data type '7' is not supported.".
      /// </summary>
      public static string FormatDataTypeError(int c)
      {
         string e = "The data type '" + c + "' is not supported.";

         return e;
      }

   };

   //-----------
   internal class ErrorPacket : PacketHeader
   {
      //*************************************************************************
      //** ErrorPacket.Initialize
      //*************************************************************************
      public int Initialize(short a,
         string e,
         string g,
         string h)
      {
         // Stores the four values as given; the marker is kept as a string here, and the return
         // value is always 0.
         errorCode = a;
         marker = e;
         sqlState = g;
         message = h;

         int o;

         o = 0;
         return o;
      }

      //*************************************************************************
      //** ErrorPacket.ThrowIfFailed
      //*************************************************************************
      public void ThrowIfFailed()
      {
         // Only the code held in ServerShutdownError throws. Every other error code, including 0
         // before Initialize, returns without action. The short code is widened to int for the
         // comparison.
         if (errorCode == ServerShutdownError)
         {
            // The thrown object is the result of iUa.hT, given an ErrorReport made from 65538 and
            // the stored message plus a null second argument.
            throw iUa.hT(new ErrorReport(65538,
               message),
               null);
         }
      }

      //*************************************************************************
      //** ErrorPacket.GetErrorCode
      //*************************************************************************
      public short GetErrorCode()
      {
         short a;

         a = errorCode;

         return a;
      }

      //*************************************************************************
      //** ErrorPacket.GetSqlState
      //*************************************************************************
      public string GetSqlState()
      {
         string a;

         a = sqlState;

         return a;
      }

      //*************************************************************************
      //** ErrorPacket.GetErrorMessage
      //*************************************************************************
      public string GetErrorMessage()
      {
         string a;

         a = message;

         return a;
      }

      //*************************************************************************
      //** ErrorPacket.ToDisplayString
      //*************************************************************************
      public string ToDisplayString()
      {
         HtmlWriter a;
         string e;

         // Assembles the display text from optional parts. For state "42000", message "Syntax
         // error." and code 1064, the pieces handed to pF in order are "[", "42000", "] ", "Syntax
         // error.", " (", 1064 and ")".
         a = new HtmlWriter();

         // A null state leaves out the whole bracketed prefix.
         if (GetSqlState() != null)
            a.pF("[").pF(GetSqlState()).pF("] ");

         // The code is written only together with the message, so a packet whose message is null
         // shows no code at all.
         if (GetErrorMessage() != null)
            a.pF(GetErrorMessage()).pF(" (").pF(GetErrorCode()).pF(")");

         e = a.ToString();

         return e;
      }

      /// <summary>
      /// Public mutable statics; ThrowIfFailed reads ServerShutdownError on every call, so changing
      /// it changes which code throws.
      /// </summary>
      public static int ErrorMarker = 0xFF;
      public static int ServerShutdownError = 1053;
      private short errorCode;
      private string marker;
      private string sqlState;
      private string message;
   };

   //-----------
   internal class MessageTranslator : ErrorMessageBase
   {

      //*************************************************************************
      //** MessageTranslator.MessageTranslator
      //*************************************************************************
      protected MessageTranslator()
      {
         // Builds the lookup table once for each instance; each messages.e call pairs an English
         // key with the text GetLocalizedMessage may return. The keys are the exact strings other
         // code passes in, such as "The Charset {0} is not supported" from CharsetInfo and "Cannot
         // read bytes from the stream." from PacketReader.
         messages = new KeyedStore<string, string>();

         messages.e("The remoting daemon can not be started.",
            "The remoting daemon can not be started.");

         messages.e("The MySQL Remoting feature is only available with a server license of the {0}.",
            "The MySQL Remoting feature is only available with the a server license of the {0}.");

         messages.e("The TDS Remoting feature is only available with an Enterprise server license of the {0}.",
            "The TDS Remoting feature is only available with an Enterprise server license of the {0}.");

         messages.e("The variable name cannot be empty.",
            "The variable name cannot be empty.");

         messages.e("Unknown command.",
            "Unknown command.");

         messages.e("The connection is not open.",
            "The connection is not open.");

         messages.e("The database name cannot be empty.",
            "The database name cannot be empty.");

         messages.e("The connection string cannot be empty.",
            "The connection string cannot be empty.");

         messages.e("The provider prefix cannot be empty.",
            "The provider prefix cannot be empty.");

         messages.e("The connection cannot be null.",
            "The connection cannot be null.");

         messages.e("The property bag cannot be null.",
            "The property bag cannot be null.");

         messages.e("The SQL text cannot be null.",
            "The SQL text cannot be null.");

         messages.e("The procedure name cannot be null.",
            "The procedure name cannot be null.");

         messages.e("The function name cannot be null.",
            "The function name cannot be null.");

         messages.e("The parameters cannot be null.",
            "The parameters cannot be null.");

         messages.e("The schema database cannot be null.",
            "The schema database cannot be null.");

         messages.e("No database selected.",
            "No database selected.");

         messages.e("Database Changed.",
            "Database Changed.");

         messages.e("No prepared SQL statement.",
            "No prepared SQL statement.");

         messages.e("Parameters to a stored procedure must be explicitly named. Pass the variable name and value as a parameter to the stored procedure. \r\nFor example, \r\nset @param1=123 \r\ncall myproc(@param1)",
            "Parameters to a stored procedure must be explicitly named. Pass the variable name and value as a parameter to the stored procedure. \r\nFor example, \r\nset @param1,123 \r\ncall myproc(@param1)");

         messages.e("The type of the parameters specified is not valid.",
            "The type of the parameters specified is not valid.");

         messages.e("The number of parameters specified is not valid.",
            "The number of parameters specified is not valid.");

         messages.e("The parameter '{0}' could not be found.",
            "The parameter '{0}' could not be found.");

         messages.e("Handshake is necessary for communication.",
            "Handshake is necessary for communication.");

         messages.e("The column index is not supported from nonquery result.",
            "The column index is not supported from nonquery result.");

         messages.e("The statement is not prepared.",
            "The statement is not prepared.");

         messages.e("No current row.",
            "No current row.");

         messages.e("Invalid row packet.",
            "Invalid row packet.");

         messages.e("Invalid column count.",
            "Invalid column count.");

         messages.e("Invalid packet header.",
            "Invalid packet header.");

         messages.e("Invalid packet size.",
            "Invalid packet size.");

         messages.e("Invalid handshake authentication packet, {0}.",
            "Invalid handshake authentication packet, {0}.");

         messages.e("The protocol version must greater than 4.1.",
            "The protocol version must greater than 4.1.");

         messages.e("The driver supports only version 10 of the protocol.",
            "The driver supports only version 10 of the protocol.");

         messages.e("Invalid authentication switch request packet",
            "Invalid authentication switch request packet");

         messages.e("Too many authentication plugin negotiations.",
            "Too many authentication plugin negotiations.");

         // Here the key and its text differ: a lookup must use "EOF packet expected.", while the
         // text stored for it is the string ErrorMessages2.ExpectEofPacket holds.
         messages.e("EOF packet expected.",
            "Expect an EOF packet.");

         messages.e("Invalid response packet from server.",
            "Invalid response packet from server.");

         messages.e("No expected response packet from server.",
            "No expected response packet from server.");

         messages.e("Error creating handshake initialization packet.",
            "Error creating handshake initialization packet.");

         messages.e("Error creating EOF packet.",
            "Error creating EOF packet.");

         messages.e("Error creating field packet.",
            "Error creating field packet.");

         messages.e("Error creating data packet.",
            "Error creating data packet.");

         messages.e("Error creating result set header packet.",
            "Error creating result set header packet.");

         messages.e("Cannot list fields for table",
            "Cannot list fields for table");

         messages.e("The operation timed out.",
            "The operation timed out.");

         messages.e("Empty statement.",
            "Empty statement.");

         messages.e("Syntax error.",
            "Syntax error.");

         messages.e("The primary key must be the only criteria of SQL statement.",
            "The primary key must be the only criteria of SQL statement.");

         messages.e("LIKE or WHERE clause is missing.",
            "LIKE or WHERE clause is missing.");

         messages.e("FROM clause is missing.",
            "FROM clause is missing.");

         messages.e("The input parameter counts do not match.",
            "The input parameter counts do not match.");

         messages.e("No 'PROCEDURE' or 'FUNCTION' defines.",
            "No 'PROCEDURE' or 'FUNCTION' defines.");

         messages.e("The data packet cannot be null.",
            "The data packet cannot be null.");

         messages.e("Cannot read bytes from the stream.",
            "Cannot read bytes from the stream.");

         messages.e("Cannot write bytes to the stream.",
            "Cannot write bytes to the stream.");

         messages.e("No parser or statement.",
            "No parser or statement.");

         messages.e("The stream mode is expected.",
            "The stream mode is expected.");

         messages.e("Error creating auth switch request packet.",
            "Error creating auth switch request packet.");

         messages.e("The LIMIT clause for UPDATE is not supported.",
            "The LIMIT clause for UPDATE is not supported.");

         messages.e("The user {0} does not have the permission for {1}",
            "The user {0} does not have the permission for {1}");

         messages.e("Failure closing statement. Statement id: {0}, error: {1}",
            "Failure closing statement. Statement id: {0}, error: {1}");

         messages.e("Display this help and exit.",
            "Display this help and exit.");

         messages.e("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.",
            "The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.");

         messages.e("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.",
            "The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.");

         messages.e("The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.",
            "The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.");

         messages.e("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.",
            "The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.");

         messages.e("The port number to use to listen for TCP/IP connections. The default is 3306.",
            "The port number to use to listen for TCP/IP connections. The default is 3306.");

         messages.e("The maximum number of allowed TCP/IP connections. The default value is 25 connections.",
            "The maximum number of allowed TCP/IP connections. The default value is 25 connections.");

         messages.e("The session timeout time in seconds. The default is 20.",
            "The session timeout time in seconds. The default is 20.");

         messages.e("The path of configuration file for the daemon.",
            "The path of configuration file for the daemon.");

         messages.e("The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.",
            "The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.");

         messages.e("The path of the logfile.",
            "The path of the logfile.");

         messages.e("The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.",
            "The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.");

         messages.e("The database to test the connection with. If this property is not specified, the default database is used.",
            "The database to test the connection with. If this property is not specified, the default database is used.");

         messages.e("Displays the NodeId of this machine.",
            "Displays the NodeId of this machine.");

         messages.e("Displays the version of the driver.",
            "Displays the version of the driver.");

         messages.e("Installs the license on this machine. This option will prompt you for the type of license and other details.",
            "Installs the license on this machine. This option will prompt you for the type of license and other details.");

         messages.e("Install remoting service.",
            "Install remoting service.");

         messages.e("Uninstall remoting service.",
            "Uninstall remoting service.");

         messages.e("Whether the log is recorded daily (0), weekly (1), or monthly (2). The default is daily",
            "Whether the log is recorded daily (0), weekly (1), or monthly (2). The default is daily");

         messages.e("{0} remoting server starts.",
            "remoting server starts.");

         messages.e("Local port: {0}.",
            "Local port: {0}.");

         messages.e("Test connection successful.",
            "Test connection successful.");

         messages.e("The connection string must be specified.",
            "The connection string must be specified.");

         messages.e("The connection string is {0}.",
            "The connection string is {0}.");

         messages.e("Incoming connection request from: {0}:{1}.",
            "Incoming connection request from: {0}:{1}.");

         messages.e("The {0} was successful: {1} results ({2} ms).",
            "The {0} was successful: {1} results ({2} ms).");

         messages.e("The query failed: '{0}'.",
            "The query failed: '{0}'.");

         messages.e("User {0} connected from {1}:{2}.",
            "User {0} connected from {1}:{2}.");

         messages.e("The client max packet size is {0}.",
            "The client max packet size is {0}.");

         messages.e("The DSN '{0}' does not exist.",
            "The DSN '{0}' does not exist.");

         messages.e("{0} remoting server is starting.",
            "{0} remoting server is starting.");

         messages.e("The remoting server can't write to the log file at '{0}'. Error: {1}.",
            "The remoting server can't write to the log file at '{0}'. Error: {1}.");

         messages.e("The data format of the value '{0}' is invalid for type '{1}'.",
            "The data format of the value '{0}' is invalid for type '{1}'.");

         messages.e("The table '{0}' doesn't exists.",
            "The table '{0}' doesn't exists.");

         // From this entry on, several stored texts are in another language. GetLocalizedMessage
         // returns them only on its matching path. They keep the key's numbered placeholders, and
         // the column-in-table entry places {1} before {0}.
         messages.e("The database '{0}' already exists.",
            "データベース'{0}'は既に存在しています。");

         messages.e("A privilege for the database '{0}' already exists.",
            "データベース'{0}'用の特権が既に存在しています。");

         messages.e("Unknown database '{0}'.",
            "不明なデータベース'{0}'。");

         messages.e("Unknown store procedure '{0}'.",
            "不明なストアドプロシージャ '{0}'。");

         messages.e("The packet '{0}' is not supported.",
            "パケット'{0}'はサポートされていません。");

         messages.e("The authentication plugin '{0}' is not supported.",
            "The authentication plugin '{0}' is not supported.");

         messages.e("The command '{0}' is not supported.",
            "コマンド'{0}'はサポートされていません。");

         messages.e("The function '{0}' is not supported.",
            "関数'{0}'はサポートされていません。");

         messages.e("The SQL statement '{0}' is not supported.",
            "SQLステートメント'{0}'はサポートされていません。");

         messages.e("The option '{0}' is not supported.",
            "The option '{0}' is not supported.");

         messages.e("Unrecognized keyword: '{0}'.",
            "未知のキーワード：'{0}'");

         messages.e("The variable '{0}' cannot be set.",
            "変数'{0}'が見つかりませんでした。");

         messages.e("The table '{0}' cannot be found.",
            "テーブル'{0}'が見つかりませんでした。");

         messages.e("The column '{0}' cannot be found in table '{1}'.",
            "テーブル'{1}'に列'{0}'が見つかりませんでした。");

         messages.e("The column '{0}' cannot be found in result.",
            "結果に列'{0}'が見つかりませんでした。");

         messages.e("There is an error in the SQL syntax; check the manual that corresponds to your '{0}' for the right syntax for SQL '{1}'",
            "SQL構文のエラーです。SQL '{1}'の正しい構文について、'{0}'の製品マニュアルをご参照ください。");

         messages.e("The index '{0}' is out of range.",
            "インデックス'{0}'は範囲外です。");

         messages.e("The operation '{0}' is denied by server.",
            "操作'{0}'はサーバーから却下されました。");

         messages.e("Access denied for user '{0}'@'{1}'. {2}",
            "ユーザー'{0}'@'{1}'.{2}に対して、アクセスが却下されました。");

         messages.e("Failure executing the SQL statement '{0}', {1}.",
            "SQLステートメント '{0}' の実行に失敗しました、{1}。");

         messages.e("Invalid username or password.",
            "Invalid username or password.");

         // CharsetInfo uses this key when CharsetInfo2 has no match for the stored charset name;
         // {0} receives that name.
         messages.e("The Charset {0} is not supported",
            "The Charset {0} is not supported");

         messages.e("Session for user '{0}' has timed out.",
            "Session for user '{0}' has timed out.");

         messages.e("Idle Tcp connection for '{0}' has timed out.",
            "Idle Tcp connection for '{0}' has timed out.");

         messages.e("Packet larger than {0} bytes are not supported.",
            "Packet larger than {0} bytes are not supported.");

         messages.e("The property 'ConnectionAttributes' must be formatted as a comma-separated list of key-value pairs, for example: Attr1:Value1,Attr2:Value2",
            "The property 'ConnectionAttributes' must be formatted as a comma-separated list of key-value pairs, for example: Attr1:Value1,Attr2:Value2");

         messages.e("The connection has been closed.",
            "The connection has been closed.");

         messages.e("The query timed out. Please specify a larger value for QueryTimeout and try again.",
            "The query timed out. Please specify a larger value for QueryTimeout and try again.");
      }

      //*************************************************************************
      //** MessageTranslator.GetLocalizedMessage
      //*************************************************************************
      public string GetLocalizedMessage(string a,
         string c)
      {
         string d;

         // The key itself is the default, so an unmatched selector or a failed lookup returns c
         // unchanged.
         d = c;

         // The table is consulted only when the first argument equals HttpConstants.t; a null
         // first argument throws NullReferenceException from the Equals call.
         if (a.Equals(HttpConstants.t))
         {
            string f;

            f = messages.e(c);

            // The fetched value replaces the default only when StringUtil.lS returns false for it;
            // otherwise the key is returned.
            if (!StringUtil.lS(f))
            {
               d = f;
            }
         }

         string g;

         g = d;
         return g;
      }

      //*************************************************************************
      //** MessageTranslator.Format
      //*************************************************************************
      public static string Format(string a,
         params object[] c)
      {
         string d;

         // Formatting goes through HttpConstants.c with the shared Instance, the key and the
         // arguments; PacketReader uses this with a key that has no placeholders.
         d = HttpConstants.c(Instance,
            a,
            c);

         return d;
      }

      //*************************************************************************
      //** MessageTranslator.CreateException
      //*************************************************************************
      public static ErrorReport.ErrorReportBuilder CreateException(string a,
         params object[] c)
      {
         ErrorReport.ErrorReportBuilder d;

         // Returns a builder that has not been built yet and is tied to the shared Instance, so
         // callers can add details before Build. CharsetInfo calls Build and passes the report to
         // ExceptionFactory.CreateDefaultError.
         d = new ErrorReport.ErrorReportBuilder().SetResourceMessage(Instance,
            a,
            c);

         return d;
      }

      /// <summary>
      /// Created when the class's statics initialize; the constructor is protected, so outside
      /// subclasses this is the one instance, and both Format and CreateException use it.
      /// </summary>
      public static MessageTranslator Instance = new MessageTranslator();

      /// <summary>
      /// The null initializer runs first and is then replaced in the constructor body, so every
      /// constructed instance has a filled store.
      /// </summary>
      private KeyedStore<string, string> messages = null;
   };

   //-----------
   internal class ColumnDefinition2 : PacketHeader
   {
      //*************************************************************************
      //** ColumnDefinition2.ColumnDefinition2
      //*************************************************************************
      public ColumnDefinition2(int d,
         int g,
         string h,
         string j,
         string p,
         string t,
         string u,
         string v,
         short ac,
         int ae,
         int ag,
         short aj,
         byte am,
         string an)
      {
         // Copies names and type metadata into readonly fields that cannot change after
         // construction; the charset object is not among them and stays null until the Charset
         // setter runs.
         ColumnName = h;
         OriginalColumnName = j;
         TableName = p;
         OriginalTableName = t;
         CatalogName = u;
         DatabaseName = v;
         CharacterSet = ac;
         ColumnLength = ae;
         ColumnType = ag;
         Flags = aj;
         Decimals = am;
         DefaultValue = an;
      }

      //*************************************************************************
      //** ColumnDefinition2.Charset
      //*************************************************************************
      public CharsetInfo Charset()
      {
         CharsetInfo d;

         // Getter overload of Charset; returns null until Charset(CharsetInfo) has been called.
         d = charset;

         return d;
      }

      //*************************************************************************
      //** ColumnDefinition2.Charset
      //*************************************************************************
      public void Charset(CharsetInfo d)
      {
         // Setter overload of Charset; it may be called again to replace the object, and null is
         // accepted.
         charset = d;
      }

      //*************************************************************************
      //** ColumnDefinition2.GetMappedType
      //*************************************************************************
      public int GetMappedType()
      {
         int d;

         // Order matters: the unsigned test runs first. An unsigned column of type 1, 2, 3, 8 or 9
         // therefore maps to 500 plus its type even when IsBinary would also hold; type 3, for
         // example, becomes 503.
         if (IsUnsigned() && (ColumnType == 1 || ColumnType == 2 || ColumnType == 3 || ColumnType == 8 || ColumnType == 9))
         {
            d = 500 + ColumnType;
         }
         else if (IsBinary())
         {
            // Binary columns remap only types 254 (to 600) and 253 (to 601); any other binary
            // type, including 252, keeps its raw value.
            switch (ColumnType)
            {
               case 254:
               {
                  d = 600;
               }
                  break;

               case 253:
               {
                  d = 601;
               }
                  break;

               default:
               {
                  d = ColumnType;
               }
                  break;
            }
         }
         else if (ColumnType == 252)
         {
            // Reached only for columns that are not binary, so type 252 becomes 752 here, while a
            // binary 252 stays 252 in the branch above.
            d = 500 + ColumnType;
         }
         else
         {
            // Every remaining type passes through unchanged, so the result equals ColumnType.
            d = ColumnType;
         }

         return d;
      }

      //*************************************************************************
      //** ColumnDefinition2.IsNotNull
      //*************************************************************************
      public bool IsNotNull()
      {
         bool d;

         // Tests bit 1 of Flags; ANDing with a small positive mask never gives a negative value,
         // so > 0 reads as "bit set".
         d = (Flags & 1) > 0;

         return d;
      }

      //*************************************************************************
      //** ColumnDefinition2.IsUnsigned
      //*************************************************************************
      public bool IsUnsigned()
      {
         bool d;

         // Tests bit 32 of Flags; GetMappedType relies on it to pick the 500-range codes.
         d = (Flags & 32) > 0;

         return d;
      }

      //*************************************************************************
      //** ColumnDefinition2.IsPrimaryKey
      //*************************************************************************
      public bool IsPrimaryKey()
      {
         bool d;

         // Tests bit 2 of Flags, independently of all the other bits.
         d = (Flags & 2) > 0;

         return d;
      }

      //*************************************************************************
      //** ColumnDefinition2.HasNoDefault
      //*************************************************************************
      public bool HasNoDefault()
      {
         bool d;

         // Bit 512 of the column flags is AUTO_INCREMENT; ResultSetCursor2 uses this as the
         // auto-increment attribute despite the method name.
         d = (Flags & 512) > 0;

         return d;
      }

      //*************************************************************************
      //** ColumnDefinition2.IsBinary
      //*************************************************************************
      public bool IsBinary()
      {
         bool d;

         // Both conditions must hold: character set id 63 and flag bit 128. Either one alone gives
         // false, and GetMappedType then skips its binary remapping.
         d = CharacterSet == 63 && (Flags & 128) > 0;
         return d;
      }

      //*************************************************************************
      //** ColumnDefinition2.IsBlob
      //*************************************************************************
      public bool IsBlob()
      {
         bool d;

         // Tests bit 16 of Flags only; unlike IsBinary, no character set check is involved.
         d = (Flags & 16) > 0;
         return d;
      }

      /// <summary>
      /// Public readonly fields set only in the constructor; CharacterSet and Flags feed IsBinary,
      /// IsUnsigned and the other flag tests.
      /// </summary>
      public readonly string ColumnName;
      public readonly string OriginalColumnName;
      public readonly string TableName;
      public readonly string OriginalTableName;
      public readonly string CatalogName;
      public readonly string DatabaseName;
      public readonly short CharacterSet;
      public readonly int ColumnLength;
      public readonly int ColumnType;
      public readonly short Flags;
      public readonly byte Decimals;
      public readonly string DefaultValue;

      /// <summary>
      /// Mutable, unlike the fields above; it is reached only through the two Charset overloads.
      /// </summary>
      private CharsetInfo charset;
   };

   //-----------
   internal class FieldPacket : PacketHeader
   {
      //*************************************************************************
      //** FieldPacket.Initialize
      //*************************************************************************
      public int Initialize(byte a,
         string c,
         int d,
         byte[] g,
         int h,
         int j,
         int p,
         int r,
         string t)
      {
         // Parameter order differs from field order: c is the name, d the length, g the byte array
         // and h the offset. The method always returns 0.
         sequence = a;
         length = d;
         flags = j;
         columnType = p;
         decimals = r;
         dataOffset = h;
         data = g;
         name = c;
         defaultValue = t;

         int u;

         u = 0;
         return u;
      }

      //*************************************************************************
      //** FieldPacket.GetName
      //*************************************************************************
      public string GetName()
      {
         string a;

         a = name;

         return a;
      }

      //*************************************************************************
      //** FieldPacket.GetLength
      //*************************************************************************
      public int GetLength()
      {
         int a;

         a = length;
         return a;
      }

      //*************************************************************************
      //** FieldPacket.GetData
      //*************************************************************************
      public byte[] GetData()
      {
         byte[] a;

         // Returns the same array reference Initialize stored, not a copy, so changes a caller
         // makes to it are seen by this packet.
         a = data;
         return a;
      }

      //*************************************************************************
      //** FieldPacket.GetFlags
      //*************************************************************************
      public int GetFlags()
      {
         int a;

         a = flags;

         return a;
      }

      //*************************************************************************
      //** FieldPacket.GetColumnType
      //*************************************************************************
      public int GetColumnType()
      {
         int a;

         a = columnType;
         return a;
      }

      //*************************************************************************
      //** FieldPacket.GetDefaultValue
      //*************************************************************************
      public string GetDefaultValue()
      {
         string a;

         a = defaultValue;
         return a;
      }

      private byte sequence;
      private string name;
      private int length;
      private byte[] data;
      private int dataOffset;
      private int flags;
      private int columnType;
      private int decimals;
      private string defaultValue;
   };

   //-----------
   internal class OkPacket : PacketHeader
   {
      //*************************************************************************
      //** OkPacket.Initialize
      //*************************************************************************
      public int Initialize(int a,
         long c,
         short d,
         short f,
         string g)
      {
         // Stores the values as given; the return value is always 0.
         fieldCount = a;
         affectedRows = c;
         statusFlags = d;
         warningCount = f;
         message = g;

         int h;

         h = 0;
         return h;
      }

      //*************************************************************************
      //** OkPacket.GetFieldCount
      //*************************************************************************
      public int GetFieldCount()
      {
         int a;

         a = fieldCount;

         return a;
      }

      //*************************************************************************
      //** OkPacket.GetAffectedRows
      //*************************************************************************
      public long GetAffectedRows()
      {
         long a;

         a = affectedRows;
         return a;
      }

      //*************************************************************************
      //** OkPacket.HasStatusFlag
      //*************************************************************************
      public bool HasStatusFlag(short a)
      {
         bool c;

         // True when any bit of the mask is set in the stored status; with statusFlags 0x0002,
         // mask 0x0002 gives true and mask 0x0001 gives false.
         c = (statusFlags & a) > 0;
         return c;
      }

      public static int Unset = 0;

      private int fieldCount;
      private long affectedRows;
      private short statusFlags;
      private short warningCount;
      private string message;
   };

   //-----------
   internal class EofPacket : PacketHeader
   {
      //*************************************************************************
      //** EofPacket.EofPacket
      //*************************************************************************
      public EofPacket(short a,
         int d,
         short e,
         short f,
         short g)
      {
         // Keeps statusFlags and serverStatus as two separate values, each with its own getter;
         // the constructor takes them in that order, after the marker and the packet length.
         marker = a;
         packetLength = d;
         statusFlags = e;
         serverStatus = f;
         warningCount = g;
      }

      //*************************************************************************
      //** EofPacket.GetPacketLength
      //*************************************************************************
      public int GetPacketLength()
      {
         int a;

         a = packetLength; return a;
      }

      //*************************************************************************
      //** EofPacket.GetServerStatus
      //*************************************************************************
      public short GetServerStatus()
      {
         short a;

         a = serverStatus;
         return a;
      }

      //*************************************************************************
      //** EofPacket.GetStatusFlags
      //*************************************************************************
      public short GetStatusFlags()
      {
         short a;

         a = statusFlags;
         return a;
      }

      private short marker;
      private int packetLength;
      private short statusFlags;
      private short serverStatus;
      private short warningCount;
   };

   //-----------
   internal class ProtocolException : System.Exception
   {
      //*************************************************************************
      //** ProtocolException.ProtocolException
      //*************************************************************************
      public ProtocolException(int a, string c) : this(a, 
         c, (System.Exception) null)
      {
      }

      //*************************************************************************
      //** ProtocolException.ProtocolException
      //*************************************************************************
      public ProtocolException(int a, 
         string c, 
         System.Exception d)
         : base(c, d)
      {
         // The message and inner exception go to System.Exception; only the numeric code is kept
         // here. The two-argument overload passes a null inner exception.
         errorCode = a;
      }

      private int errorCode;
   };


   //-----------
   internal class PacketReader
   {
      //*************************************************************************
      //** PacketReader.PacketReader
      //*************************************************************************
      public PacketReader(byte[] a)
      {
         // Every reader method below works through this single stream object, so each read
         // continues from where the previous one stopped and the call order must follow the
         // packet's field order.
         stream = new ByteArrayStream(a);
      }

      //*************************************************************************
      //** PacketReader.HasRemaining
      //*************************************************************************
      public bool HasRemaining()
      {
         bool a;

         // True when stream.b() is positive; ReadRemainingBytes uses that same value as its
         // length.
         a = stream.b() > 0;
         return a;
      }

      //*************************************************************************
      //** PacketReader.ReadString
      //*************************************************************************
      public string ReadString(CharsetInfo a)
      {
         string c;

         // Passes true, so the string must end with a terminator; if the bytes run out first,
         // ReadByte throws an IOException.
         c = ReadNullTerminatedString(a,
            true);

         return c;
      }

      //*************************************************************************
      //** PacketReader.ReadNullTerminatedString
      //*************************************************************************
      public string ReadNullTerminatedString(CharsetInfo a, 
         bool c)
      {
         ByteBuffer2 d;
         string e;

         d = new ByteBuffer2();
         e = null;

         int g;

         // g is the terminator width in bytes. It starts at 1 and is replaced by the encoded
         // length of "\0", so an encoding that writes it as two bytes gives g = 2.
         g = 1;

         System.Exception h;

         try
         {
            // A null CharsetInfo falls back to "iso-8859-1"; otherwise the name comes from
            // GetServerCharsetName, which throws for a charset CharsetInfo2 does not know.
            e = a == null ? "iso-8859-1" : a.GetServerCharsetName();
            g = TextCodec.GetBytes2("\0",
               e).Length;
         }
            catch (System.Exception y)
            {
               h = y;
               // Turns any lookup or encoding failure into an IOException carrying the original
               // message; ThrowReadError always throws, so execution never leaves this catch
               // normally.
               ThrowReadError(h);
            }
         
         
         for (; ; )
         {
            // With c false, the loop also stops when no bytes remain and returns the text read so
            // far without needing a terminator; with c true, only a terminator ends it.
            if (! c && ! HasRemaining())
               break;

            int m;
            m = ReadByte();

            // A zero byte may start the terminator; with g = 1 it ends the string at once, and the
            // zero itself is never added to the buffer.
            if (m == 0)
            {
               bool n;
               n = true;

               int o;
               // Reads the remaining bytes of a possible multi-byte terminator. If one of them is
               // nonzero, the zero bytes read so far are appended and scanning resumes with that byte.
               for (o = 1; o < g; o++)
               {
                  int p;
                  p = ReadByte();

                  if (p != 0)
                  {
                     n = false;
                     for (int q = 0; q < o; q++)
                        d.oS(0);
                     // Example with g = 2: bytes 00 05 append one 00 in the loop above and then 05
                     // at the bottom of the outer loop, and scanning continues after them.
                     m = p;
                     break;
                  }
               }

               if (n)
                  break;
            }

            // Every byte that does not complete a terminator is appended here, including a nonzero
            // byte found inside a partial terminator.
            d.oS(m);
         }
            
         string r;

         try
         {
            // Decodes all collected bytes with the same encoding name used to size the terminator;
            // the terminator bytes themselves are not included.
            r = TextCodec.GetString2(d.e(), 
               e);
         }
            catch (System.Exception w)
            {
               h = w;
               ThrowReadError(h);
               // Never reached at run time because ThrowReadError always throws; the assignment
               // only satisfies C#'s definite-assignment rule for r.
               r = "";
            }
         

         string s;

         s = r;
         return s;
      }

      //*************************************************************************
      //** PacketReader.ReadByte
      //*************************************************************************
      public int ReadByte()
      {
         int a;

         // A result of -1 is treated as the end of the data and turned into an IOException, so
         // callers get either a byte value or an exception, never -1.
         a = stream.U();
         bool c = a == -1;
         if (c)
         {
            ThrowEndOfStream();
         }

         int d = a;
         return d;
      }

      //*************************************************************************
      //** PacketReader.ReadInt16
      //*************************************************************************
      public int ReadInt16()
      {
         int a;
         int c;

         a = ReadByte();
         c = ReadByte();

         int d;

         // Little-endian: the first byte is the low part, so bytes 34 12 give 0x1234, which is
         // 4660.
         d = c << 8 | a;
         return d;
      }

      //*************************************************************************
      //** PacketReader.ReadInt24
      //*************************************************************************
      public int ReadInt24()
      {
         int a;
         int c;
         int d;

         a = ReadByte();
         c = ReadByte();
         d = ReadByte();

         int e;

         // Little-endian over three bytes, ranging from 0 to 16,777,215; bytes 05 00 00 give 5.
         e = d << 16 | c << 8 | a;
         return e;
      }

      //*************************************************************************
      //** PacketReader.ReadInt32
      //*************************************************************************
      public int ReadInt32()
      {
         int a;
         int c;
         int d;
         int e;

         a = ReadByte();
         c = ReadByte();
         d = ReadByte();
         e = ReadByte();

         int g;

         // Little-endian; a fourth byte of 0x80 or more sets the sign bit, so bytes FF FF FF FF
         // give -1 rather than 4,294,967,295.
         g = e << 24 | d << 16 | c << 8 | a;
         return g;
      }

      //*************************************************************************
      //** PacketReader.ReadBytes
      //*************************************************************************
      public byte[] ReadBytes(int a)
      {
         byte[] c;

         // Allocates exactly a bytes; a negative count makes the array creation throw
         // OverflowException, and a = 0 returns an empty array.
         c = new byte[a];
         stream.V(c, 
            0, 
            a);

         byte[] d;

         d = c;

         return d;
      }

      //*************************************************************************
      //** PacketReader.ReadRemainingBytes
      //*************************************************************************
      public byte[] ReadRemainingBytes()
      {
         byte[] a;

         // The count is stream.b(), the same value HasRemaining tests.
         a = ReadBytes(stream.b());

         return a;
      }

      //*************************************************************************
      //** PacketReader.ThrowEndOfStream
      //*************************************************************************
      private void ThrowEndOfStream()
      {
         // Passing null makes ThrowReadError use the translated "Cannot read bytes from the
         // stream." text instead of another exception's message.
         ThrowReadError((System.Exception) null);
      }

      //*************************************************************************
      //** PacketReader.ThrowReadError
      //*************************************************************************
      private void ThrowReadError(System.Exception a)
      {
         // With an exception present, only its Message text is kept; the original exception is not
         // attached as InnerException.
         if (a != null)
         {
            string c;
            c = "";

            c = a.Message;
            throw new System.IO.IOException(c);
         }

         // Uses a registered key, so MessageTranslator.Format produces the message from the shared
         // table.
         throw new System.IO.IOException(MessageTranslator.Format("Cannot read bytes from the stream.")); 
      }

      private ByteArrayStream stream;
   };

   //-----------
   internal class ColumnBuffer
   {
      //*************************************************************************
      //** ColumnBuffer.Allocate
      //*************************************************************************
      public void Allocate(int a)
      {
         // Replaces any earlier array and fills every slot with a new ColumnInfo2, so no element
         // is null; a = 0 gives an empty array, which IsEmpty still reports as not empty.
         Columns = new ColumnInfo2[a];

         int c;
         for (c = 0; c < a; c++)
         {
            Columns[c] = new ColumnInfo2();
         }
      }

      //*************************************************************************
      //** ColumnBuffer.Release
      //*************************************************************************
      public void Release()
      {
         // Drops only the column array; Data is left untouched.
         Columns = null;
      }

      //*************************************************************************
      //** ColumnBuffer.IsEmpty
      //*************************************************************************
      public bool IsEmpty()
      {
         bool a;

         // Tests for null, not for length: after Allocate(0) this returns false, and after Release
         // it returns true.
         a = Columns == null;
         return a;
      }

      /// <summary>
      /// Allocate, Release and IsEmpty never touch this field.
      /// </summary>
      public byte[] Data;
      public ColumnInfo2[] Columns;
   };

   //-----------
   internal class TextCodec
   {
      //*************************************************************************
      //** TextCodec.GetBytes2
      //*************************************************************************
      public static byte[] GetBytes2(string a,
         string c)
      {
         byte[] f;

         // Null text maps to null rather than to an empty array.
         if (a == null)
         {
            f = null;
         }
         else
         {
            try
            {
               // Encoding.GetEncoding resolves the name, such as the "iso-8859-1" PacketReader may
               // pass; an unknown name or an encoding failure is rethrown through
               // ExceptionFactory.WrapException.
               f = System.Text.Encoding.GetEncoding(c).GetBytes(a);
            }
               catch (System.Exception d)
               {
                  throw ExceptionFactory.WrapException(d);
               }
         }

         return f;
      }

      //*************************************************************************
      //** TextCodec.GetString2
      //*************************************************************************
      public static string GetString2(byte[] a,
         string c)
      {
         string d;

         if (a == null)
         {
            d = null;
         }
         else
         {
            // Decodes the whole array by delegating with offset 0 and the full length.
            d = GetStringSegment(a,
               0,
               a.Length,
               c);
         }

         return d;
      }

      //*************************************************************************
      //** TextCodec.GetStringSegment
      //*************************************************************************
      public static string GetStringSegment(byte[] a, 
         int c, 
         int d,
         string f)
      {
         string j;

         if (a == null)
         {
            j = null;
         }
         else
         {
            try
            {
               // Decodes d bytes starting at offset c; a range outside the array makes GetString
               // throw, and that exception is wrapped like any other.
               j = System.Text.Encoding.GetEncoding(f).GetString(a,
                  c,
                  d);
            }
               catch (System.Exception h)
               {
                  throw ExceptionFactory.WrapException(h);
               }
         }

         return j;
      }

      //*************************************************************************
      //** TextCodec.XorBytes
      //*************************************************************************
      public static byte[] XorBytes(byte[] a,
         byte[] c)
      {
         byte[] d;
         int f;
         int h;
         byte[] j;

         // A null or empty input on either side gives a new empty array, never null.
         if ((a == null) || (a.Length == 0))
         {
            j = new byte[0];
         }
         else if ((c == null) || (c.Length == 0))
         {
            j = new byte[0];
         }
         else
         {
            d = new byte[a.Length];

            for (f = 0, h = a.Length; f < h; f++)
            {
               // The key repeats cyclically over the data: a = {01, 02, 03} with c = {FF, 01}
               // gives {FE, 03, FC}, and the output length always equals a's length.
               d[f] = (byte) (a[f] ^ c[f % c.Length]);
            }

            j = d;
         }

         return j;
      }

      private static ConnectionSettings settings = null;
   };
}
