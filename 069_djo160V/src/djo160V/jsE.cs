/*
 * Decodes one client command packet into a command code and the fields that code carries, and
 * names the code for display. F builds an empty instance and lets the inherited t read from the
 * reader first. It then reads the command code with reader.x() and reads only the payload fields
 * the switch assigns to that code; codes with no case, and several listed ones, read nothing more.
 * The getters expose the parsed fields, each keeping its constructor default when the command did
 * not carry it.
 */
using System.IO;

namespace djo160V
{
	internal sealed class jsE : jUM
	{
		/// <summary>
		/// -1 until F reads a code.
		/// </summary>
		private int commandType;

		private string text;

		private string fieldWildcard;

		private byte subCommand;

		private short option;

		private long statementId;

		/// <summary>
		/// Filled only by codes 24 (read with reader.e()) and 28 (read with reader.N()); zero
		/// otherwise.
		/// </summary>
		private long parameterOrRowCount;

		/// <summary>
		/// The bytes read by reader.l() for codes 23 and 24; null otherwise.
		/// </summary>
		private byte[] data;

		protected internal jsE()
		{
			int num = -1;
			this.commandType = num;
			int a = 0;
			this.text = null;
			this.fieldWildcard = null;
			this.subCommand = (byte)a;
			this.option = (short)a;
			long num1 = 0L;
			this.statementId = num1;
			this.parameterOrRowCount = num1;
			this.data = null;
		}

		public static jsE F(byte[] packet, int characterSet)
		{
			jZO reader = new jZO(packet);
			jsE result;
			try
			{
				jsE command = new jsE();
				// t reads from the same reader before the code does, so the code is taken from the
				// position t leaves.
				command.t(reader);
				command.commandType = reader.x();
				int i = command.commandType;
				// Case labels follow the names in m: for example 3 (COM_QUERY) stores the text,
				// and 23 (COM_STMT_EXECUTE) stores the statement id and then the bytes from
				// reader.l() as data.
				switch (i)
				{
					case 0:
					case 1:
					case 9:
					case 10:
					case 13:
					case 14:
					{
						break;
					}
					case 2:
					case 3:
					case 5:
					case 6:
					case 22:
					{
						command.text = reader.t(characterSet);
						break;
					}
					case 4:
					{
						// COM_FIELD_LIST reads the table with reader.x(characterSet), and reads a
						// wildcard only when reader.y() returns true.
						command.text = reader.x(characterSet);
						if (reader.y())
						{
							command.fieldWildcard = reader.t(characterSet);
						}
						break;
					}
					case 7:
					case 8:
					{
						command.subCommand = (byte)reader.x();
						break;
					}
					case 12:
					case 25:
					case 26:
					{
						command.statementId = reader.V();
						break;
					}
					case 17:
					case 18:
					case 21:
					{
						break;
					}
					case 23:
					{
						command.statementId = reader.V();
						command.data = reader.l();
						break;
					}
					case 24:
					{
						command.statementId = reader.V();
						command.parameterOrRowCount = reader.e();
						command.data = reader.l();
						break;
					}
					case 27:
					{
						// The option value is narrowed to short.
						command.option = (short)reader.e();
						break;
					}
					case 28:
					{
						command.statementId = reader.V();
						command.parameterOrRowCount = reader.N();
						break;
					}
				}
				result = command;
			}
			catch (IOException)
			{
				// Any IOException while reading becomes jZR with code 1; other exceptions pass
				// through unchanged.
				throw new jZR(1, "Cannot read the command packet.");
			}
			return result;
		}

		public int y()
		{
			return this.commandType;
		}

		public string s()
		{
			string str = jsE.m(this.commandType);
			return str;
		}

		/// <summary>
		/// Maps a code from 0 to 28 to its name; any other value returns an empty string.
		/// </summary>
		public static string m(int type)
		{
			string str;
			int num = type;
			switch (num)
			{
				case 0:
				{
					str = "COM_SLEEP";
					break;
				}
				case 1:
				{
					str = "COM_QUIT";
					break;
				}
				case 2:
				{
					str = "COM_INIT_DB";
					break;
				}
				case 3:
				{
					str = "COM_QUERY";
					break;
				}
				case 4:
				{
					str = "COM_FIELD_LIST";
					break;
				}
				case 5:
				{
					str = "COM_CREATE_DB";
					break;
				}
				case 6:
				{
					str = "COM_DROP_DB";
					break;
				}
				case 7:
				{
					str = "COM_REFRESH";
					break;
				}
				case 8:
				{
					str = "COM_SHUTDOWN";
					break;
				}
				case 9:
				{
					str = "COM_STATISTICS";
					break;
				}
				case 10:
				{
					str = "COM_PROCESS_INFO";
					break;
				}
				case 11:
				{
					str = "COM_CONNECT";
					break;
				}
				case 12:
				{
					str = "COM_PROCESS_KILL";
					break;
				}
				case 13:
				{
					str = "COM_DEBUG";
					break;
				}
				case 14:
				{
					str = "COM_PING";
					break;
				}
				case 15:
				{
					str = "COM_TIME";
					break;
				}
				case 16:
				{
					str = "COM_DELAYED_INSERT";
					break;
				}
				case 17:
				{
					str = "COM_CHANGE_USER";
					break;
				}
				case 18:
				{
					str = "COM_BINLOG_DUMP";
					break;
				}
				case 19:
				{
					str = "COM_TABLE_DUMP";
					break;
				}
				case 20:
				{
					str = "COM_CONNECT_OUT";
					break;
				}
				case 21:
				{
					str = "COM_REGISTER_SLAVE";
					break;
				}
				case 22:
				{
					str = "COM_STMT_PREPARE";
					break;
				}
				case 23:
				{
					str = "COM_STMT_EXECUTE";
					break;
				}
				case 24:
				{
					str = "COM_STMT_SEND_LONG_DATA";
					break;
				}
				case 25:
				{
					str = "COM_STMT_CLOSE";
					break;
				}
				case 26:
				{
					str = "COM_STMT_RESET";
					break;
				}
				case 27:
				{
					str = "COM_SET_OPTION";
					break;
				}
				case 28:
				{
					str = "COM_STMT_FETCH";
					break;
				}
				default:
				{
					str = "";
					break;
				}
			}
			return str;
		}

		public string F()
		{
			return this.text;
		}

		public string R()
		{
			return this.fieldWildcard;
		}

		public byte[] a()
		{
			return this.data;
		}

		public long P()
		{
			return this.statementId;
		}

		public long d()
		{
			return this.parameterOrRowCount;
		}

		public short x()
		{
			return this.option;
		}

		/// <summary>
		/// Shows the text with a label for database, SQL and table commands, printing an empty
		/// string for null text; every other code prints its name via s(), so an unknown code
		/// prints an empty string.
		/// </summary>
		public override string ToString()
		{
			string str;
			switch (this.commandType) {
				case 2:
				case 5:
				case 6:
				{
					str = (string.Concat("Database: ", (this.text == null ? "" : this.text)));
					return str;
				}
				case 3:
				case 22:
				{
					str = (string.Concat("SQL: ", (this.text == null ? "" : this.text)));
					return str;
				}
				case 4:
				{
					str = (string.Concat("Table: ", (this.text == null ? "" : this.text)));
					return str;
				}
			}
			str = this.s();
			return str;
		}
	}
}
