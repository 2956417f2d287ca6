namespace rno150J
{
/// <summary>
/// <p>Represents a command packet, sent by client to MySQL server.</p>
/// </summary>
internal sealed class XZC : XSJ
{// Code is a byte in command packet, command code for the packet.
	private int	commandCode;

	// Represents the packet fields
	// 1, the SQL statement, database name or table name, depending on the command code.
	//    The second one is the field wildcard of COM_FIELD_LIST.
	private string	argument, fieldWildcard;

	// 2, refresh and shutdown flags, and the option of COM_SET_OPTION.
	private byte	commandFlags;
	private short	setOption;
	
	// 3, the statement id used by COM_PROCESS_KILL, COM_STMT_CLOSE, COM_STMT_RESET,
	//    COM_STMT_EXECUTE, COM_STMT_SEND_LONG_DATA and COM_STMT_FETCH
	private long	statementId;
	// 4, the data of COM_STMT_EXECUTE and COM_STMT_SEND_LONG_DATA
	private byte[]	data;
	// 5, the parameter number of COM_STMT_SEND_LONG_DATA, the row numbers of COM_STMT_FETCH
	private long parameterNumber;

	/// <summary>
	/// Constructs the instance of this class. Default constructor is unacceptable.
	/// </summary>
	protected internal XZC()
	{
		commandCode	= -1;
		argument 		= null; fieldWildcard 		= null;
		commandFlags		= 0;
		setOption		= 0;
		statementId		= 0;
		parameterNumber		= 0;
		data 	= null;
	}

	/// <summary>
	/// Returns an instance of SQLCommandPacket associated to this read packet.
	/// </summary>
	/// <param name="packet">the bytes of the packet</param>
	/// <param name="encoding">the encoding used to read the strings of the packet</param>
	/// <returns>an instance of XZC.</returns>
	public static XZC H(byte[] packet, int encoding)
	{
		// Parses one command packet. Fields that do not belong to the command code keep the
		// defaults set in the constructor.
		pWW	reader = new pWW(packet);
		try
		{
			XZC	command 		= new XZC();
			// The base packet header is read first, so the reader is at the command byte when it
			// is read below.
			command.o(reader);
			//
			command.commandCode	= (int)reader.T();
			int code = (int)command.commandCode;

			switch (code) 
			{
				//COM_SLEEP
				case 0:
				//COM_QUIT
				case 1:
				//COM_STATISTICS
				case 9:
				//COM_PROCESS_INFO
				case 10:
				//COM_DEBUG
				case 13:
				//COM_PING
				case 14:
					// These commands carry no payload after the code.
					break;
				// COM_INIT_DB
				case 2:
				// COM_QUERY
				case 3:
				// COM_CREATE_DB
				case 5:
				// COM_DROP_DB
				case 6:
				// COM_STMT_PREPARE
				case 22:
					// The rest of the packet is read as a single string in the given encoding.
					command.argument 	= reader.y(encoding);
					break;
				// COM_FIELD_LIST
				case 4:
					// The table name is read by a different reader call than the one used above,
					// so that an optional wildcard can follow it.
					command.argument 	= reader.S(encoding);
					if ( reader.j() ) 
					{
						command.fieldWildcard 	= reader.y(encoding);
					}
					break;
				// refresh and shutdown flags
				case 7:
				case 8:
					command.commandFlags		= (byte)reader.T();
					break;	
				// COM_PROCESS_KILL, COM_STMT_CLOSE and COM_STMT_RESET carry only a statement id.
				case 12:
				case 25:
				case 26:
					command.statementId 	= reader.Q();
					break;
				// COM_CHANGE_USER
				case 17:
				// COM_BINLOG_DUMP
				case 18:
				// COM_REGISTER_SLAVE
				case 21:
					// The payload of these commands is not read; only the code is kept.
					break;
				// COM_STMT_EXECUTE
				case 23:
					command.statementId 	= reader.Q();
					command.data	= reader.H();
					break;	
				// COM_STMT_SEND_LONG_DATA
				case 24:
					command.statementId 	= reader.Q();
					// The parameter number is read before the data; the order must match the
					// packet layout.
					command.parameterNumber 	= reader.K();
					command.data 	= reader.H();
					break;	
				// COM_SET_OPTION
				case 27:
					command.setOption 	= (short)reader.K();
					break;
				// COM_STMT_FETCH
				case 28:
					command.statementId 	= reader.Q();
					// The row count shares the parameterNumber field with the parameter number of
					// COM_STMT_SEND_LONG_DATA.
					command.parameterNumber 	= reader.m();
					break;
			}
			// Codes not listed above return a packet that holds only its code.
			return command;
		}	catch (System.IO.IOException)	{
			// Read errors become a command packet error, so callers never see the IOException.
			throw new XZS(1, "Cannot read the command packet.");
		}
	}

	/// <summary>
    /// Returns the command code.
    /// </summary>
	/// <returns>The command code which is the first control byte indicates the command and thus the structure of the packet in the MySQL network protocol.</returns>
	public int j() { return this.commandCode; }

	/// <summary>
    /// Returns the command name of this command packet.
    /// </summary>
	/// <returns>The name of the command indicated by the command code.</returns>
	public string N() { return m(this.commandCode); }

	/// <summary>
    /// Returns the command name.
    /// </summary>
	/// <param name="code">Indicates the code of the specified command</param>
	/// <returns>The command name of the specified command code.</returns>
	public static string m(int code)
	{
		// Unknown codes map to an empty string, not to an error.
		int value = code; string name;
		switch (value) 
		{
			// ComSleep
			case 0:
				name = "COM_SLEEP"; 
				break;
			// COM_QUIT
			case 1:
				name = "COM_QUIT"; 
				break;
			// COM_INIT_DB
			case 2:
				name = "COM_INIT_DB"; 
				break;
			// SQL COM_QUERY
			case 3:
				name = "COM_QUERY"; 
				break;
			// COM_FIELD_LIST
			case 4:
				name = "COM_FIELD_LIST"; 
				break;
			// COM_CREATE_DB
			case 5:
				name = "COM_CREATE_DB"; 
				break;
			// COM_DROP_DB
			case 6:
				name =  "COM_DROP_DB"; 
				break;
			// COM_REFRESH
			case 7:
				name =  "COM_REFRESH"; 
				break;
			// COM_SHUTDOWN
			case 8:
				name =  "COM_SHUTDOWN"; 
				break;
			// COM_STATISTICS
			case 9:
				name = "COM_STATISTICS"; 
				break;
			// COM_PROCESS_INFO
			case 10:
				name =  "COM_PROCESS_INFO"; 
				break;
			// COM_CONNECT
			case 11:
				name =  "COM_CONNECT"; 
				break;
			// COM_PROCESS_KILL
			case 12:
				name =  "COM_PROCESS_KILL"; 
				break;
			// COM_DEBUG
			case 13:
				name =  "COM_DEBUG"; 
				break;
			// COM_PING
			case 14:
				name =  "COM_PING"; 
				break;
			// COM_TIME
			case 15:
				name = "COM_TIME"; 
				break;
			// COM_DELAYED_INSERT
			case 16:
				name =  "COM_DELAYED_INSERT"; 
				break;
			// COM_CHANGE_USER
			case 17:
				name =  "COM_CHANGE_USER"; 
				break;
			// COM_BINLOG_DUMP
			case 18:
				name =  "COM_BINLOG_DUMP"; 
				break;
			// COM_TABLE_DUMP
			case 19:
				name =  "COM_TABLE_DUMP"; 
				break;
			// COM_CONNECT_OUT
			case 20:
				name =  "COM_CONNECT_OUT"; 
				break;
			// COM_REGISTER_SLAVE
			case 21:
				name =  "COM_REGISTER_SLAVE"; 
				break;
			// COM_STMT_PREPARE
			case 22:
				name =  "COM_STMT_PREPARE"; 
				break;
			// COM_STMT_EXECUTE
			case 23:
				name =  "COM_STMT_EXECUTE"; 
				break;
			// COM_STMT_SEND_LONG_DATA
			case 24:
				name =  "COM_STMT_SEND_LONG_DATA"; 
				break;
			// COM_STMT_CLOSE
			case 25:
				name =  "COM_STMT_CLOSE"; 
				break;
			// COM_STMT_RESET
			case 26:
				name =  "COM_STMT_RESET"; 
				break;
			// COM_SET_OPTION
			case 27:
				name =  "COM_SET_OPTION"; 
				break;
			// COM_STMT_FETCH
			case 28:
				name =  "COM_STMT_FETCH"; 
				break;
			default:
				name =  "";
				break;
		}
		return name;
	}

	/// <summary>
	/// Returns the SQL, database name or table name of the command packet.
	/// </summary>
	/// <returns>The SQL, database name or table name of the command packet.</returns>
	public string H() { return argument; }

	/// <summary>
	/// Returns the field wildcard of the COM_FIELD_LIST command packet.
	/// </summary>
	/// <returns>The field wildcard of the COM_FIELD_LIST command packet.</returns>
	public string b() { return fieldWildcard; }

	/// <summary>
	/// Returns the data of the COM_STMT_SEND_LONG_DATA(DATA) command packet.
	/// </summary>
	/// <returns>The data of the COM_STMT_SEND_LONG_DATA(DATA) command packet.</returns>
	public byte[] v() { return data; }

	/// <summary>
    /// Returns the statement id of the specified command packet(COM_STMT_CLOSE(STMT_ID or COM_STMT_EXECUTE(STMT_ID))).
    /// </summary>
	/// <returns>The statement id of COM_STMT_CLOSE(STMT_ID or COM_STMT_EXECUTE(STMT_ID))</returns>
	public long y() { return statementId; }

	/// <summary>
    /// Returns the parameter number of COM_STMT_SEND_LONG_DATA(STMT_ID, PARAMETER_NUMBER, DATA),
    /// or the row numbers of COM_STMT_FETCH(STMT_ID, NUM_ROWS).
    /// </summary>
	/// <returns>The parameter number or the row numbers of the command packet.</returns>
	public long K() { return (long)parameterNumber; }

	/// <summary>
    /// Returns the option of the COM_SET_OPTION command packet.
    /// </summary>
	/// <returns>The option of the COM_SET_OPTION command packet.</returns>
	public short S() { return setOption; }

	/// <summary>
	/// Returns the string representation of this command packet.
	/// </summary>
	/// <returns>The string representation of this command packet.</returns>
	public override string ToString()
	{
		// Only commands with a string argument show it; a null argument prints as empty. Every
		// other command prints its command name.
		switch (commandCode) 
		{
			//SQL COM_QUERY
			case 3:
			//COM_STMT_PREPARE
			case 22:
				return "SQL: " 
					+ (( argument == null ) ? "" : argument);
			// COM_INIT_DB
			case 2:
				return "Database: " 
					+ (( argument == null ) ? "" : argument);
			// COM_CREATE_DB
			case 5:
			// COM_DROP_DB
			case 6:
				return "Database: " 
					+ (( argument == null ) ? "" : argument);
			// COM_FIELD_LIST
			case 4:
				return "Table: " 
					+ (( argument == null ) ? "" : argument);
			default:
				return this.N();
		}
	}
}
}
