/*
 * Drives remote function calls over two native back ends chosen from the connection type. The
 * classic path marshals parameters and tables into the fixed-size ImportDescs, ExportDescs and
 * TableDescs arrays; the NetWeaver path works through a function-description handle and a per-call
 * function handle. ApplyConnectionType sets legacyLibraryFlag and unicodeFlag, and those flags
 * steer every later step, including byte layouts. The expected order is Connect, then
 * GetFunctionInfo to fill the parameter lists and Tables, then setting values and InvokeFunction.
 * Results are then read through SelectedTable and SelectedRow or the OnTableData, OnColumnData and
 * OnParameterData hooks. GetConfigValue exposes many settings as named attributes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace QueryRewriting
{
	/// <summary>
	/// Holds one connection's handle and settings, the parameter lists and tables of the current
	/// function, the table and row selection, and the unmanaged descriptor arrays. Every classic
	/// call and every metadata lookup reuses those arrays, so calls on one instance cannot overlap.
	/// </summary>
	internal class RfcConnection : RfcClient
	{
		/// <summary>
		/// ResetState(false) clears the collections and frees descriptor memory without
		/// disconnecting, since no handle exists yet. TransactionMode and NonUnicodeMode are set
		/// here because ResetState leaves them alone.
		/// </summary>
		public RfcConnection(object h, object j) : base(h, j)
		{
			this.ResetState(false);
			this.TransactionMode = 0;
			this.NonUnicodeMode = false;
			this.ConnectionHandle = IntPtr.Zero;
			// Clears the name and handle of the first 256 table slots, the range FreeTableDescs
			// scans; the 257th slot keeps its default.
			for (int z = 0; z < 256; z++)
			{
				this.TableDescs[z].D = IntPtr.Zero;
				this.TableDescs[z].M = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Releases unmanaged state when the object is collected. On the classic path
		/// (legacyLibraryFlag false) table handles and descriptor memory are freed before the
		/// connection handle goes to tm. On the NetWeaver path only the connection handle is passed
		/// to the same InvokeFunction(IntPtr, ref ErrorInfo) overload that Disconnect uses.
		/// </summary>
		~RfcConnection()
		{
			if (!this.legacyLibraryFlag)
			{
				// Both release steps only touch entries whose pointers are nonzero, so they are
				// harmless when nothing was built.
				this.FreeTableDescs();
				this.FreeDescriptors(ref this.ExportDescs);
				this.FreeDescriptors(ref this.ImportDescs);
				bool flag = this.ConnectionHandle != IntPtr.Zero;
				if (flag)
				{
					this.tm(this.ConnectionHandle);
				}
				this.ConnectionHandle = IntPtr.Zero;
			}
			else
			{
				// A fresh ErrorInfo is passed and not inspected afterwards, so a failed release
				// goes unreported here.
				RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
				bool flag2 = this.ConnectionHandle != IntPtr.Zero;
				if (flag2)
				{
					this.InvokeFunction(this.ConnectionHandle, ref errorInfo);
				}
				this.ConnectionHandle = IntPtr.Zero;
			}
		}

		public RfcConnectionParameters GetConnectionSettings()
		{
			return this.ConnectionSettings;
		}

		public SystemAttributes GetSystemInfo()
		{
			return this.SystemInfo;
		}

		/// <summary>
		/// These return the lists that LoadFunctionInterface or ParseFunctionInterface filled.
		/// Their RfcTableField entries are what the invoke methods marshal and later update through
		/// each field's Content.
		/// </summary>
		public RowValues GetImportParameters()
		{
			return this.ImportParameters;
		}

		public RowValues GetExportParameters()
		{
			return this.ExportParameters;
		}

		public RowValues GetChangingParameters()
		{
			return this.ChangingParameters;
		}

		/// <summary>
		/// Replaces the settings object. ResetState calls Reset on whatever object is held here,
		/// and the next Connect reads its connection type through ApplyConnectionType.
		/// </summary>
		public void SetConnectionSettings(RfcConnectionParameters h)
		{
			this.ConnectionSettings = h;
		}

		public void SetTimeout(int h, bool j)
		{
			bool flag = !this.legacyLibraryFlag;
			if (flag)
			{
				// Equivalent to j || IsConnected(). j lets ConnectClassic and FetchSsoTicket push
				// the timeout before any handle exists; a plain call only reaches the native side
				// when a live classic connection answers.
				bool flag2 = j || (!j && this.IsConnected());
				if (flag2)
				{
					base.GetCurrentRowCount();
					// h is in seconds and goes to tH in milliseconds, so 60 becomes 60000. A
					// nonzero result throws 802 with classic error details, and the stored timeout
					// is then left unchanged.
					RfcClient.RfcResult result = this.tH(h * 1000);
					bool flag3 = result != 0;
					if (flag3)
					{
						throw this.CreateClassicError(802, "Failed to set the timeout on the RFC system.");
					}
				}
			}
			// Stored on both paths. On the NetWeaver path this is the only effect, and
			// ConnectClassic later pushes the stored value again.
			this.timeout = h;
		}

		public int GetTimeout()
		{
			return this.timeout;
		}

		/// <summary>
		/// Accepts only 0 or 1 and returns 0; anything else throws 804 without changing the mode.
		/// With 1, InvokeClassicFunction makes indirect calls with a 25-character transaction id
		/// unless the caller forces a direct call, and InvokeNetWeaverFunction runs its transaction
		/// sequence.
		/// </summary>
		public int SetTransactionMode(int h)
		{
			bool flag = h == 0 || h == 1;
			int num;
			if (flag)
			{
				this.TransactionMode = h;
				num = 0;
			}
			else
			{
				throw new DataException(804, "Invalid TransactionMode.");
			}
			return num;
		}

		public int GetTransactionMode()
		{
			return this.TransactionMode;
		}

		public void SetDestination(string h)
		{
			this.Destination = h;
		}

		/// <summary>
		/// Returns IncludeColumnStrings, the same flag that SetIncludeColumnStrings and the
		/// IncludeColumnStr attribute set. UnmarshalParameter passes it to WriteXPath when a type 5
		/// result is parsed.
		/// </summary>
		public bool IsProcessLogged()
		{
			return this.IncludeColumnStrings;
		}

		public void SetIncludeColumnStrings(bool h)
		{
			this.IncludeColumnStrings = h;
		}

		/// <summary>
		/// True by default. When it is false, ReadTableResults calls EnsureRowCount(0) after each
		/// received row's hooks have fired; GetFunctionInfo forces it on while an interface loads.
		/// </summary>
		public bool GetParseTables()
		{
			return this.parseTables;
		}

		/// <summary>
		/// Defaults to true after ResetState; within this class only the IncludeTableRowData
		/// attribute changes it otherwise.
		/// </summary>
		public bool GetIncludeTableRows()
		{
			return this.IncludeTableRows;
		}

		/// <summary>
		/// Casts the selected entry without a bounds check, so callers pair it with
		/// CheckCurrentTable. SelectedTable is -1 whenever no table is selected.
		/// </summary>
		protected internal TableParameterBuilder GetCurrentTable()
		{
			return (TableParameterBuilder)this.Tables.U(this.SelectedTable);
		}

		/// <summary>
		/// Checks SelectedTable, so callers that pass false get exception 432 when no table is
		/// selected.
		/// </summary>
		protected internal bool CheckCurrentTable(bool h)
		{
			return this.CheckTableIndex(this.SelectedTable, h);
		}

		/// <summary>
		/// Valid indices run from 0 up to Tables.p() minus one. With j false an out-of-range index
		/// throws 432; with j true it only returns false, which the read-only getters use to fall
		/// back to empty results. Example: with Tables.p() equal to 2, indices 2 and -1 fail and
		/// index 1 passes.
		/// </summary>
		protected internal bool CheckTableIndex(int h, bool j)
		{
			bool flag = h < 0 || h >= this.Tables.p();
			bool result;
			if (flag)
			{
				bool flag2 = !j;
				if (flag2)
				{
					throw new DataException(432, "Invalid Table Index (out of bounds).");
				}
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		public int GetTableCount()
		{
			return this.Tables.p();
		}

		/// <summary>
		/// Returns an empty string instead of throwing when no valid table is selected.
		/// </summary>
		public string GetCurrentTableName()
		{
			bool flag = this.CheckCurrentTable(true);
			string result;
			if (flag)
			{
				result = this.GetCurrentTable().GetTableName();
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Throws 432 unless h is below GetTableCount. The marshal, unmarshal, fill and read
		/// methods use it to reach the table linked to a field through its Index.
		/// </summary>
		public TableParameterBuilder GetTable(int h)
		{
			bool flag = h < this.GetTableCount();
			TableParameterBuilder result;
			if (flag)
			{
				result = (TableParameterBuilder)this.Tables.F(h);
			}
			else
			{
				throw new DataException(432, "Invalid Table Index (out of bounds).");
			}
			return result;
		}

		/// <summary>
		/// Sizes the Tables collection itself, not the rows of any table. LoadFunctionInterface
		/// calls it with 0 after the interface call, so Tables.R(0) runs before the interface's own
		/// tables are added.
		/// </summary>
		public void SetTableRowCount(int h)
		{
			this.AddTableRows(h, false);
		}

		/// <summary>
		/// When h is not above Tables.p(), the work is left to Tables.R(h); otherwise new builders
		/// are added until the count reaches h.
		/// </summary>
		protected internal void AddTableRows(int h, bool j)
		{
			bool flag = h > this.Tables.p();
			if (!flag)
			{
				this.Tables.R(h);
			}
			else
			{
				// Adds h minus Tables.p() builders, so growing from 2 to 5 adds three. Each copies
				// unicodeFlag and IntType so its byte layout matches the connection, and j decides
				// whether it uses a row cache.
				for (int z = h - this.Tables.p(); z > 0; z--)
				{
					TableParameterBuilder table = new TableParameterBuilder();
					table.SetPadWithZeros(this.unicodeFlag);
					table.SetDecimalScale(this.IntType);
					table.SetUseRowCache(j);
					this.Tables.p(table);
				}
			}
		}

		/// <summary>
		/// Validates h with the throwing check, then selects it. SelectedRow becomes 0 when the
		/// table has rows and -1 when it is empty, so GetColumns afterwards returns either the
		/// first row or the column layout.
		/// </summary>
		public void SelectTable(int h)
		{
			this.CheckTableIndex(h, false);
			this.SelectedTable = h;
			this.SelectedRow = ((this.GetCurrentRowCount() > 0) ? 0 : -1);
		}

		public void SetCharset(string h)
		{
			this.charset = h;
		}

		public string GetCharset()
		{
			return this.charset;
		}

		/// <summary>
		/// Throws 432 when no table is selected and otherwise lets the table's ValidateRowIndex
		/// judge h. Nothing is stored here; SelectRow records the index and GetColumns uses it.
		/// </summary>
		public void SetRowIndex(int h)
		{
			this.CheckCurrentTable(false);
			this.GetCurrentTable().ValidateRowIndex(h);
		}

		/// <summary>
		/// Passes h to the selected table's EnsureRowCount after the same selection check.
		/// </summary>
		public void SetTableMode(int h)
		{
			this.CheckCurrentTable(false);
			this.GetCurrentTable().EnsureRowCount(h);
		}

		/// <summary>
		/// -1 skips validation and means no row is selected, which switches GetColumns to returning
		/// the column layout. Any other value is stored only after SetRowIndex accepts it.
		/// </summary>
		public void SelectRow(int h)
		{
			bool flag = h != -1;
			if (flag)
			{
				this.SetRowIndex(h);
			}
			this.SelectedRow = h;
		}

		/// <summary>
		/// Returns 0 rather than throwing when no table is selected, so SelectTable and the read
		/// methods can call it right after changing SelectedTable.
		/// </summary>
		public int GetCurrentRowCount()
		{
			bool flag = this.CheckCurrentTable(true);
			int result;
			if (flag)
			{
				result = this.GetCurrentTable().GetRowCount();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Works in two modes chosen by SelectedRow. With -1 it builds a fresh list with one
		/// RfcParameter per column of the selected table, empty when none is selected. Otherwise it
		/// returns the selected row's values after validating the index again.
		/// </summary>
		public RowValues GetColumns()
		{
			bool flag = this.SelectedRow == -1;
			RowValues result;
			if (flag)
			{
				RowValues columns = new RowValues();
				bool flag2 = this.CheckCurrentTable(true);
				if (flag2)
				{
					TableParameterBuilder table = this.GetCurrentTable();
					for (int i = 0; i < table.GetColumnCount(); i++)
					{
						// Each entry takes its name, length, scale, flags and type from the table,
						// and IntType and unicodeFlag from the connection, so it carries the same
						// layout settings as the table.
						columns.Add(new RfcParameter(table.GetColumnName(i), table.GetColumnLength(i), table.GetColumnScale(i), this.IntType, table.GetColumnFlags(i), table.GetColumnType(i), this.unicodeFlag));
					}
				}
				result = columns;
			}
			else
			{
				// The stored index is validated again on every read, because ReadTableResults and
				// UnmarshalParameter can refill a table after SelectRow stored the index.
				this.SetRowIndex(this.SelectedRow);
				result = this.GetCurrentTable().GetRow(this.SelectedRow).GetRows();
			}
			return result;
		}

		/// <summary>
		/// Forwards one received table row to OnTableData.
		/// </summary>
		private void RaiseTableData(string h, byte[] j, int z)
		{
			this.OnTableData(h, j);
		}

		/// <summary>
		/// Override points with empty bodies. OnTableData receives each raw table row, OnColumnData
		/// each column of a received row, and OnParameterData parameters as they are read back.
		/// </summary>
		public virtual void OnTableData(string h, byte[] j)
		{
		}

		/// <summary>
		/// Called once per column of each row that ReadTableResults or UnmarshalParameter puts into
		/// a table; the two callers fill the arguments from different row and column accessors.
		/// </summary>
		public virtual void OnColumnData(string h, string j, int z, int ae, byte[] af)
		{
		}

		/// <summary>
		/// Receives the field's name, its GetSize and GetLevel values and its bytes.
		/// ReadAllParameters raises it for export and changing fields but not for import ones.
		/// </summary>
		public virtual void OnParameterData(string h, int j, int z, byte[] ae)
		{
		}

		public bool IsConnected()
		{
			bool flag = this.legacyLibraryFlag;
			bool result;
			if (!flag)
			{
				bool flag2 = this.ConnectionHandle == IntPtr.Zero;
				if (flag2)
				{
					result = false;
				}
				else
				{
					// On the classic path a nonzero handle is not enough. The handle and an empty
					// RecordHeader go to InvokeNativeCall, and only a 0 result counts as
					// connected.
					RfcNative.RecordHeader header = default(RfcNative.RecordHeader);
					header.emj = null;
					header.M = null;
					header.D = 0;
					result = (this.InvokeNativeCall(this.ConnectionHandle, ref header) == 0);
				}
			}
			else
			{
				// On the NetWeaver path a nonzero handle alone counts as connected.
				bool flag3 = this.ConnectionHandle == IntPtr.Zero;
				if (flag3)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		public virtual void Connect()
		{
			// Must run first: it derives legacyLibraryFlag and unicodeFlag from the current
			// settings, and the branch below and every later marshalling step read those flags.
			this.ApplyConnectionType();
			int num = this.ConnectionSettings.GetConnectionType();
			bool flag = num == 4;
			if (flag)
			{
				// Connection type 4 is rejected before any native call is made.
				throw new DataException(-1, "Invalid connection type. Java Connector is not supported in this edition.");
			}
			bool flag2 = this.legacyLibraryFlag;
			if (flag2)
			{
				this.ConnectNetWeaver();
			}
			else
			{
				this.ConnectClassic();
			}
		}

		/// <summary>
		/// Accepts only types 1 and 2, the two classic types in ApplyConnectionType; other types
		/// throw -1. FetchSsoTicket then opens and closes a connection of its own, so this must be
		/// called while no connection is open.
		/// </summary>
		public void RequestSsoTicket()
		{
			this.ApplyConnectionType();
			int num = this.ConnectionSettings.GetConnectionType();
			bool flag = num != 1 && num != 2;
			if (flag)
			{
				throw new DataException(-1, "GetSSOTicket function is only available for Classic RFC SDK.");
			}
			this.FetchSsoTicket();
		}

		/// <summary>
		/// Returns at once when no handle is held, so calling it twice or before Connect is
		/// harmless. Otherwise the handle is released through the path's own call and zeroed, so
		/// IsConnected and the invoke methods see the closed state.
		/// </summary>
		public virtual void Disconnect()
		{
			bool flag = this.ConnectionHandle == IntPtr.Zero;
			if (!flag)
			{
				base.GetCurrentRowCount();
				bool flag2 = this.legacyLibraryFlag;
				if (flag2)
				{
					this.FindSegmentPath("Start disconnecting from server using NetWeaver SDK.");
					RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
					this.InvokeFunction(this.ConnectionHandle, ref errorInfo);
					this.ConnectionHandle = IntPtr.Zero;
					this.FindSegmentPath("Server disconnected using NetWeaver SDK.");
				}
				else
				{
					this.FindSegmentPath("Start disconnecting from server using Classic RFC SDK.");
					this.tm(this.ConnectionHandle);
					this.ConnectionHandle = IntPtr.Zero;
					this.FindSegmentPath("Server disconnected using Classic RFC SDK.");
				}
			}
		}

		/// <summary>
		/// Works on the classic path only: the handle and the caller's text h go to XB, and the
		/// handle is cleared. On the NetWeaver path nothing is released, and message 815 is
		/// reported through OnLogMessage instead of an exception.
		/// </summary>
		public virtual void Abort(string h)
		{
			bool flag = !this.legacyLibraryFlag;
			if (flag)
			{
				bool flag2 = this.ConnectionHandle == IntPtr.Zero;
				if (!flag2)
				{
					this.FindSegmentPath("Start aborting from server using Classic RFC SDK.");
					this.XB(this.ConnectionHandle, h);
					this.ConnectionHandle = IntPtr.Zero;
					this.FindSegmentPath("Server aborted using Classic RFC SDK.");
				}
			}
			else
			{
				this.OnLogMessage(815, "This function can only be used with the Classic RFC SDK.");
			}
		}

		/// <summary>
		/// Both variants reset SystemInfo before filling it, but they surface errors at different
		/// times. The classic one copies the record before checking the result; the NetWeaver one
		/// checks first.
		/// </summary>
		public virtual int GetAttributes()
		{
			bool flag = this.legacyLibraryFlag;
			int result;
			if (flag)
			{
				result = this.GetNetWeaverAttributes();
			}
			else
			{
				result = this.GetClassicAttributes();
			}
			return result;
		}

		/// <summary>
		/// Disconnects before clearing, whereas Reset(h) leaves that choice to the caller; both
		/// return ResetState's 0.
		/// </summary>
		public virtual int ResetAndDisconnect()
		{
			int result = this.ResetState(true);
			return result;
		}

		public virtual int Reset(bool h)
		{
			int result = this.ResetState(h);
			return result;
		}

		private int ResetState(bool h)
		{
			// With h true the connection is released first. With h false, as in the constructor,
			// an open handle survives the reset.
			if (h)
			{
				this.Disconnect();
			}
			// Settings, system attributes, tables, parameter lists, selection and transaction id
			// are cleared, and descriptor memory is freed. TransactionMode, charset, IntType,
			// NonUnicodeMode, IncludeColumnStrings and the connection handle stay as they were.
			this.ConnectionSettings.Reset();
			this.SystemInfo.N();
			this.Tables.Clear();
			this.ExportParameters.Clear();
			this.ImportParameters.Clear();
			this.ChangingParameters.Clear();
			this.SelectedTable = -1;
			this.SelectedRow = -1;
			this.TransactionIdBuffer.W();
			this.FreeDescriptors(ref this.ImportDescs);
			this.FreeDescriptors(ref this.ExportDescs);
			this.FreeTableDescs();
			// Restores the defaults: table parsing on, a 60-second timeout, no declared table
			// parameters, table row data included and destination count not limited.
			this.parseTables = true;
			this.timeout = 60;
			this.TableCount = 0;
			this.IncludeTableRows = true;
			this.LimitDestinationCount = false;
			int num = 0;
			return num;
		}

		public virtual void OnConnectionReset()
		{
		}

		/// <summary>
		/// Adds a three-argument field made of a name, a string such as the function name, and a
		/// number. LoadFunctionInterface uses it for the FUNCNAME and NONE_UNICODE_LENGTH inputs of
		/// RFC_GET_FUNCTION_INTERFACE.
		/// </summary>
		protected internal void AddImportHeader(string h, string j, int z)
		{
			this.ImportParameters.p(new RfcTableField(h, j, z));
		}

		/// <summary>
		/// LoadFunctionInterface fills the arguments in this order: name, an empty string, the
		/// referenced type name, type code, decimals, internal length, description text and the
		/// OPTIONAL flag. The export and changing variants take the same order.
		/// </summary>
		protected internal void AddImportParameter(string h, string j, string z, int ae, int af, int ag, string ah, bool ak)
		{
			this.ImportParameters.p(new RfcTableField(h, j, z, ae, af, ag, ah, ak));
		}

		protected internal void AddExportParameter(string h, string j, string z, int ae, int af, int ag, string ah, bool ak)
		{
			this.ExportParameters.p(new RfcTableField(h, j, z, ae, af, ag, ah, ak));
		}

		protected internal void AddChangingParameter(string h, string j, string z, int ae, int af, int ag, string ah, bool ak)
		{
			this.ChangingParameters.p(new RfcTableField(h, j, z, ae, af, ag, ah, ak));
		}

		/// <summary>
		/// Maps 0 to NetWeaver, 1 to Classic, 2 to Classic Unicode and 3 to SOAP; any other value
		/// gives Unknown. In this class the result only feeds log lines.
		/// </summary>
		protected internal string GetConnectionTypeName()
		{
			int num = this.ConnectionSettings.GetConnectionType();
			bool flag = num == 3;
			string result;
			if (flag)
			{
				result = "SOAP";
			}
			else
			{
				bool flag2 = num == 0;
				if (flag2)
				{
					result = "NetWeaver";
				}
				else
				{
					bool flag3 = num == 1;
					if (flag3)
					{
						result = "Classic";
					}
					else
					{
						bool flag4 = num == 2;
						if (flag4)
						{
							result = "Classic Unicode";
						}
						else
						{
							result = "Unknown";
						}
					}
				}
			}
			return result;
		}

		public void GetFunctionInfo(string h, bool j)
		{
			// The caller's parseTables value is saved here and restored in finally, so it comes
			// back even if the load throws. During the load it is forced on, so ReadTableResults
			// keeps the PARAMS rows that LoadFunctionInterface then parses.
			bool flag = this.parseTables;
			try
			{
				this.parseTables = true;
				string text = this.GetConnectionTypeName();
				this.FindSegmentPath("Start get function info using " + text + ".");
				int num = this.ConnectionSettings.GetConnectionType();
				// Branches on the settings' connection type: 0 uses the NetWeaver description
				// handle, and every other type uses the classic PARAMS query. After Connect this
				// agrees with legacyLibraryFlag, which ApplyConnectionType sets to true only for
				// type 0.
				bool flag2 = num == 0;
				if (flag2)
				{
					this.LoadNetWeaverFunctionInterface(h);
				}
				else
				{
					this.LoadFunctionInterface(h, true, j);
				}
				this.FindSegmentPath("Get function info done using " + text + ".");
			}
			finally
			{
				this.parseTables = flag;
			}
		}

		/// <summary>
		/// legacyLibraryFlag picks the NetWeaver path, which ignores j and z. On the classic path j
		/// forces a direct call that skips transaction handling, and z asks for a disconnect and
		/// reconnect when the call fails.
		/// </summary>
		public virtual int InvokeFunction(string h, bool j, bool z)
		{
			bool flag = this.legacyLibraryFlag;
			int result;
			if (flag)
			{
				result = this.InvokeNetWeaverFunction(h);
			}
			else
			{
				result = this.InvokeClassicFunction(h, j, z);
			}
			return result;
		}

		/// <summary>
		/// Each recognised name acts as a getter when IsBare() is true, returning the current value
		/// as text. Otherwise it acts as a setter, after which control falls through to return an
		/// empty string. Names not listed go to base.GetConfigValue.
		/// </summary>
		protected internal override string GetConfigValue(AttributeExpression h)
		{
			if (h.NameEquals("ParseTables"))
			{
				if (h.IsBare())
				{
					return this.parseTables ? "True" : "False";
				}
				this.parseTables = h.GetBool();
			}
			else if (h.NameEquals("IntType"))
			{
				if (h.IsBare())
				{
					return this.IntType.ToString();
				}
				// IntType accepts only 0 or 1 and throws 816 otherwise. ConnectClassic looks the
				// value up from the server whenever it is anything else, as with the initial -1.
				int num = h.GetInt();
				bool flag = num != 0 && num != 1;
				if (flag)
				{
					throw new DataException(816, "Invalid int type value.");
				}
				this.IntType = num;
			}
			else if (h.NameEquals("MessageServer"))
			{
				if (h.IsBare())
				{
					return this.ConnectionSettings.GetMsHost();
				}
				this.ConnectionSettings.SetMsHost(h.GetValue());
			}
			else if (h.NameEquals("MessageServerService"))
			{
				if (h.IsBare())
				{
					return this.ConnectionSettings.GetMsServ();
				}
				this.ConnectionSettings.SetMsServ(h.GetValue());
			}
			else if (h.NameEquals("SystemID"))
			{
				if (h.IsBare())
				{
					return this.ConnectionSettings.GetSystemName();
				}
				this.ConnectionSettings.SetSystemName(h.GetValue());
			}
			else if (h.NameEquals("Group"))
			{
				if (h.IsBare())
				{
					return this.ConnectionSettings.GetGroup();
				}
				this.ConnectionSettings.SetGroup(h.GetValue());
			}
			else if (h.NameEquals("SncName"))
			{
				if (h.IsBare())
				{
					return this.ConnectionSettings.GetSncMyName();
				}
				this.ConnectionSettings.SetSncMyName(h.GetValue());
			}
			else if (h.NameEquals("SncQop"))
			{
				if (h.IsBare())
				{
					return this.ConnectionSettings.GetSncQop().ToString();
				}
				this.ConnectionSettings.SetSncQop(h.GetInt());
			}
			else if (h.NameEquals("SncMode"))
			{
				if (h.IsBare())
				{
					return this.ConnectionSettings.IsSncEnabled().ToString();
				}
				this.ConnectionSettings.SetSncEnabled(h.GetBool());
			}
			else if (h.NameEquals("SncPartnerName"))
			{
				if (h.IsBare())
				{
					return this.ConnectionSettings.GetSncPartnerName() ?? "";
				}
				this.ConnectionSettings.SetSncPartnerName(h.GetValue());
			}
			else if (h.NameEquals("SncLibPath"))
			{
				if (h.IsBare())
				{
					return this.ConnectionSettings.GetSncLib();
				}
				this.ConnectionSettings.SetSncLib(h.GetValue());
			}
			else if (h.NameEquals("SncSSO"))
			{
				if (h.IsBare())
				{
					return this.ConnectionSettings.GetSncSso().ToString();
				}
				this.ConnectionSettings.SetSncSso(h.GetInt());
			}
			else if (h.NameEquals("SSOTicket"))
			{
				if (h.IsBare())
				{
					return this.ConnectionSettings.GetMySapSso2Ticket();
				}
				this.ConnectionSettings.SetMySapSso2Ticket(h.GetValue());
			}
			else if (h.NameEquals("GetSSOTicket"))
			{
				// A bare GetSSOTicket runs RequestSsoTicket, which stores the ticket in the
				// settings, and returns an empty string; the non-bare form does nothing.
				if (h.IsBare())
				{
					this.RequestSsoTicket();
				}
			}
			else if (h.NameEquals("RequestParamText"))
			{
				// The three parameter-text names are read-only. A bare form returns the comment of
				// the field at the given index, or an empty string when the index exceeds the
				// list's p() value; a non-bare form is ignored.
				int num2 = h.GetIndex();
				if (h.IsBare())
				{
					bool flag2 = num2 > this.ImportParameters.p();
					if (flag2)
					{
						return "";
					}
					RfcTableField field = (RfcTableField)this.ImportParameters.U(num2);
					return field.GetComment();
				}
			}
			else if (h.NameEquals("ResponseParamText"))
			{
				int num3 = h.GetIndex();
				if (h.IsBare())
				{
					bool flag3 = num3 > this.ExportParameters.p();
					if (flag3)
					{
						return "";
					}
					RfcTableField field2 = (RfcTableField)this.ExportParameters.U(num3);
					return field2.GetComment();
				}
			}
			else if (h.NameEquals("ChangingParamText"))
			{
				int num4 = h.GetIndex();
				if (h.IsBare())
				{
					bool flag4 = num4 > this.ChangingParameters.p();
					if (flag4)
					{
						return "";
					}
					RfcTableField field3 = (RfcTableField)this.ChangingParameters.U(num4);
					return field3.GetComment();
				}
			}
			else if (h.NameEquals("NonUnicodeMode"))
			{
				if (h.IsBare())
				{
					return this.NonUnicodeMode ? "True" : "False";
				}
				this.NonUnicodeMode = h.GetBool();
			}
			else if (h.NameEquals("IncludeColumnStr"))
			{
				if (h.IsBare())
				{
					return this.IsProcessLogged().ToString();
				}
				this.SetIncludeColumnStrings(h.GetBool());
			}
			else if (h.NameEquals("ColumnStr"))
			{
				// ColumnStr reads from GetColumns, so it returns column-layout text when
				// SelectedRow is -1 and row values otherwise. Indices outside that list give an
				// empty string, bare or not.
				int num5 = h.GetIndex();
				bool flag5 = num5 < 0 || num5 >= this.GetColumns().p();
				if (flag5)
				{
					return "";
				}
				RfcParameter column = (RfcParameter)this.GetColumns().U(num5);
				if (h.IsBare())
				{
					return column.GetText();
				}
			}
			else if (h.NameEquals("IncludeTableRowData"))
			{
				if (h.IsBare())
				{
					return this.IncludeTableRows ? "True" : "False";
				}
				this.IncludeTableRows = h.GetBool();
			}
			else if (h.NameEquals("X509Cert"))
			{
				if (h.IsBare())
				{
					return this.ConnectionSettings.GetCertificate();
				}
				this.ConnectionSettings.SetCertificate(h.GetValueAsText());
			}
			else if (h.NameEquals("JcoType"))
			{
				if (h.IsBare())
				{
					return this.ConnectionSettings.GetOptions();
				}
				this.ConnectionSettings.SetOptions(h.GetValueAsText());
			}
			else if (h.NameEquals("LimitDestinationCount"))
			{
				if (h.IsBare())
				{
					return this.LimitDestinationCount ? "True" : "False";
				}
				this.LimitDestinationCount = h.GetBool();
			}
			else if (h.NameEquals("Charset"))
			{
				if (h.IsBare())
				{
					return this.charset;
				}
				this.charset = h.GetValueAsText();
			}
			else if (h.NameEquals("SAPEdition"))
			{
				// SAPEdition maps to the settings' code page and JcoType to its options string;
				// both setters use GetValueAsText.
				if (h.IsBare())
				{
					return this.ConnectionSettings.GetCodepage();
				}
				this.ConnectionSettings.SetCodepage(h.GetValueAsText());
			}
			else if (h.NameEquals("CloudServerPort"))
			{
				// CloudServerPort reads and writes the settings object's timeout, not the timeout
				// field that SetTimeout uses.
				if (h.IsBare())
				{
					return this.ConnectionSettings.GetTimeout().ToString();
				}
				this.ConnectionSettings.SetTimeout(h.GetInt());
			}
			else
			{
				return base.GetConfigValue(h);
			}
			return "";
		}

		/// <summary>
		/// Type 1 selects the classic path without Unicode, type 2 the classic path with Unicode,
		/// and type 0 the NetWeaver path with unicodeFlag false. Other types leave both flags as an
		/// earlier call set them.
		/// </summary>
		protected internal void ApplyConnectionType()
		{
			int num = this.ConnectionSettings.GetConnectionType();
			bool flag = num == 1;
			if (flag)
			{
				this.legacyLibraryFlag = false;
				this.unicodeFlag = false;
			}
			else
			{
				bool flag2 = num == 2;
				if (flag2)
				{
					this.legacyLibraryFlag = false;
					this.unicodeFlag = true;
				}
				else
				{
					bool flag3 = num == 0;
					if (flag3)
					{
						this.legacyLibraryFlag = true;
						this.unicodeFlag = false;
					}
				}
			}
		}

		protected internal int CreateTransactionId()
		{
			// Throws 807 when no connection is open, before any buffer is prepared.
			bool flag = this.ConnectionHandle == IntPtr.Zero;
			if (flag)
			{
				throw new DataException(807, "Not connected to SAP system.");
			}
			// The buffer holds 25 characters, the length that the invoke methods' 812 message
			// requires of a stored id.
			char[] array = new char[25];
			bool flag2 = !this.legacyLibraryFlag;
			if (flag2)
			{
				this.FindSegmentPath("Start create transaction id using Classic RFC SDK.");
				// Classic path: Xt fills the buffer, and any nonzero result becomes 802 with
				// classic error details.
				RfcClient.RfcResult result = this.Xt(this.ConnectionHandle, ref array);
				bool flag3 = result != 0;
				if (flag3)
				{
					throw this.CreateClassicError(802, "Error in creating transaction id.");
				}
				this.FindSegmentPath("Transaction id created using Classic RFC SDK.");
			}
			else
			{
				this.FindSegmentPath("Start create transaction id using NetWeaver SDK.");
				RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
				// NetWeaver path: failure is either a nonzero return code or a nonzero
				// errorInfo.i, the same double test used after most NetWeaver calls in this class.
				RfcClient.RfcReturnCode returnCode = this.InvokeWithChars(this.ConnectionHandle, array, ref errorInfo);
				bool flag4 = returnCode != 0 || errorInfo.i != 0;
				if (flag4)
				{
					throw this.CreateNetWeaverException(802, "Error in creating transaction id.", ref errorInfo);
				}
				this.FindSegmentPath("Transaction id created using NetWeaver SDK.");
			}
			// The new id is handed to TransactionIdBuffer.N with length 25; ResetState calls W()
			// on the same buffer.
			this.TransactionIdBuffer.N(new string(array), 25);
			return 0;
		}

		internal int GetTypeCode(char h)
		{
			return TableParameterBuilder.CharToTypeCode(h);
		}

		protected internal void LoadFunctionInterface(string h, bool j, bool z)
		{
			this.ExportParameters.Clear();
			this.ImportParameters.Clear();
			this.Tables.Clear();
			// FUNCNAME carries the requested function name, and NONE_UNICODE_LENGTH is sent as X.
			this.AddImportHeader("FUNCNAME", h, 0);
			this.AddImportHeader("NONE_UNICODE_LENGTH", "X", 0);
			// PARAMS is the only table of the request and receives one row per interface entry.
			// Its row cache is off, and its padding and decimal settings come from the connection.
			TableParameterBuilder paramsTable = new TableParameterBuilder();
			paramsTable.SetUseRowCache(false);
			paramsTable.SetPadWithZeros(this.unicodeFlag);
			paramsTable.SetDecimalScale(this.IntType);
			paramsTable.SetTableName("PARAMS");
			bool flag = this.unicodeFlag;
			if (flag)
			{
				paramsTable.SetLineLength(404);
				paramsTable.AddTypedColumn("PARAMCLASS", 0, 2, 'C');
				paramsTable.AddTypedColumn("PARAMETER", 2, 60, 'C');
				paramsTable.AddTypedColumn("TABNAME", 62, 60, 'C');
				paramsTable.AddTypedColumn("FIELDNAME", 122, 60, 'C');
				paramsTable.AddTypedColumn("EXID", 182, 2, 'C');
				paramsTable.AddTypedColumn("POSITION", 184, 4, 'I');
				paramsTable.AddTypedColumn("OFFSET", 188, 4, 'I');
				paramsTable.AddTypedColumn("INTLENGTH", 192, 4, 'I');
				paramsTable.AddTypedColumn("DECIMALS", 196, 4, 'I');
				paramsTable.AddTypedColumn("DEFAULT", 200, 42, 'C');
				paramsTable.AddTypedColumn("PARAMTEXT", 242, 158, 'C');
				paramsTable.AddTypedColumn("OPTIONAL", 400, 2, 'C');
			}
			else
			{
				paramsTable.SetLineLength(212);
				paramsTable.AddTypedColumn("PARAMCLASS", 0, 1, 'C');
				paramsTable.AddTypedColumn("PARAMETER", 1, 30, 'C');
				paramsTable.AddTypedColumn("TABNAME", 31, 30, 'C');
				paramsTable.AddTypedColumn("FIELDNAME", 61, 30, 'C');
				paramsTable.AddTypedColumn("EXID", 91, 1, 'C');
				paramsTable.AddTypedColumn("POSITION", 92, 4, 'I');
				paramsTable.AddTypedColumn("OFFSET", 96, 4, 'I');
				paramsTable.AddTypedColumn("INTLENGTH", 100, 4, 'I');
				paramsTable.AddTypedColumn("DECIMALS", 104, 4, 'I');
				paramsTable.AddTypedColumn("DEFAULT", 108, 21, 'C');
				paramsTable.AddTypedColumn("PARAMTEXT", 129, 79, 'C');
				paramsTable.AddTypedColumn("OPTIONAL", 208, 1, 'C');
			}
			// TableCount 1 makes BuildTableDescs send exactly this table.
			this.TableCount = 1;
			this.Tables.p(paramsTable);
			this.SelectTable(0);
			try
			{
				// Called with j true so the lookup is a direct call even when TransactionMode is
				// 1, and z passes through as the reconnect flag. A DataException is rethrown with
				// its S() code kept and with the function name and c() text put into the message.
				this.InvokeFunction("RFC_GET_FUNCTION_INTERFACE", true, z);
			}
			catch (DataException ex)
			{
				throw new DataException(ex.S(), string.Concat(new string[]
				{
					"Error retrieving function interface: ",
					h,
					". (",
					ex.c(),
					")."
				}));
			}
			// ReadTableResults wrote the results back into Tables index 0; a null entry there is
			// reported as 508.
			TableParameterBuilder resultTable = (TableParameterBuilder)this.Tables.F(0);
			bool flag2 = resultTable == null;
			if (flag2)
			{
				throw new DataException(508, "Error retrieving function interface.");
			}
			// Drops the request's FUNCNAME and NONE_UNICODE_LENGTH inputs so only the parameters
			// parsed from the result remain.
			this.ExportParameters.Clear();
			this.ImportParameters.Clear();
			// tableNames, tableTypes and tableOptional are parallel lists for T rows.
			// importIndexes and exportIndexes record which new fields have type code 17 or 5, so
			// tables can be built for them after the loop.
			RowValues tableNames = new RowValues();
			RowValues tableTypes = new RowValues();
			RowValues tableOptional = new RowValues();
			ObjectList importIndexes = new ObjectList();
			ObjectList exportIndexes = new ObjectList();
			for (int i = 0; i < resultTable.GetRowCount(); i++)
			{
				RowSet row = resultTable.GetRow(i);
				bool flag3 = row == null;
				if (flag3)
				{
					throw new DataException(508, "Error extracting rows from table.");
				}
				// A PARAMCLASS of X ends parsing; rows after it are ignored.
				char c = row.GetTextByName("PARAMCLASS")[0];
				bool flag4 = c == 'X';
				if (flag4)
				{
					break;
				}
				string exid = row.GetTextByName("EXID");
				// Rows whose EXID fails the G check are skipped; the first EXID character gives
				// the type code through GetTypeCode.
				bool flag5 = this.G(exid) != 0;
				if (flag5)
				{
					int num = this.GetTypeCode(exid[0]);
					string text = row.GetTextByName("PARAMETER").Trim();
					string text2 = row.GetTextByName("TABNAME").Trim();
					// DECIMALS and INTLENGTH are text columns converted through RfcClient.V;
					// OPTIONAL is compared with X by StringUtil2.uQ after trimming.
					int num2 = RfcClient.V(row.GetTextByName("DECIMALS"));
					int num3 = RfcClient.V(row.GetTextByName("INTLENGTH"));
					string text3 = row.GetTextByName("PARAMTEXT").Trim();
					bool flag6 = StringUtil2.uQ(row.GetTextByName("OPTIONAL").Trim(), "X");
					switch (c)
					{
					case 'E':
					{
						bool flag7 = j;
						if (flag7)
						{
							this.AddExportParameter(text, "", text2, num, num2, num3, text3, flag6);
							bool flag8 = num == 17 || num == 5;
							if (flag8)
							{
								exportIndexes.AddInt(this.ExportParameters.p() - 1);
							}
						}
						else
						{
							this.AddImportParameter(text, "", text2, num, num2, num3, text3, flag6);
							bool flag9 = num == 17 || num == 5;
							if (flag9)
							{
								importIndexes.AddInt(this.ImportParameters.p() - 1);
							}
						}
						break;
					}
					case 'I':
					{
						bool flag10 = j;
						if (flag10)
						{
							this.AddImportParameter(text, "", text2, num, num2, num3, text3, flag6);
							bool flag11 = num == 17 || num == 5;
							if (flag11)
							{
								importIndexes.AddInt(this.ImportParameters.p() - 1);
							}
						}
						else
						{
							this.AddExportParameter(text, "", text2, num, num2, num3, text3, flag6);
							bool flag12 = num == 17 || num == 5;
							if (flag12)
							{
								exportIndexes.AddInt(this.ExportParameters.p() - 1);
							}
						}
						break;
					}
					// T rows are only collected here; their tables are built after the loop, once
					// the parameter lists are complete.
					case 'T':
						tableNames.p(text);
						tableTypes.p(text2);
						tableOptional.p(flag6);
						break;
					}
				}
			}
			// Removes the PARAMS result table before the interface's own tables are added, so the
			// T tables take the lowest indices.
			this.SetTableRowCount(0);
			for (int j2 = 0; j2 < tableNames.p(); j2++)
			{
				// Each T table goes through AddParameterTable with ae -1, which runs the metadata
				// lookup and adds the table; together they occupy indices 0 up to the tableNames
				// count minus one.
				this.AddParameterTable((string)tableNames.F(j2), (string)tableTypes.F(j2), (bool)tableOptional.F(j2), -1);
			}
			// Export fields of type 17 or 5, then import ones, get their own tables after the T
			// tables. Example: two T rows and one export structure give three tables, TableCount 2
			// and field Index 2. BuildTableDescs stops at TableCount, so such tables travel inside
			// the parameter value instead.
			for (int k = 0; k < exportIndexes.Count(); k++)
			{
				RfcTableField field = (RfcTableField)this.ExportParameters.F(exportIndexes.GetInt(k));
				// The check uses GetSize, which the marshal and unmarshal switches also compare
				// against the type codes 17 and 5.
				bool flag13 = field.GetSize() == 17 || field.GetSize() == 5;
				if (flag13)
				{
					this.AddParameterTable(field.GetName(), field.GetDescription(), field.IsEnabled(), -1);
					int num4 = this.Tables.p() - 1;
					TableParameterBuilder table = (TableParameterBuilder)this.Tables.F(num4);
					// Only type 17 tables get EnsureRowCount(1).
					bool flag14 = field.GetSize() == 17;
					if (flag14)
					{
						table.EnsureRowCount(1);
					}
					// Index links the field to its table; MarshalParameter and UnmarshalParameter
					// follow that link through GetTable.
					field.Index = num4;
				}
			}
			for (int l = 0; l < importIndexes.Count(); l++)
			{
				RfcTableField field2 = (RfcTableField)this.ImportParameters.F(importIndexes.GetInt(l));
				bool flag15 = field2.GetSize() == 17 || field2.GetSize() == 5;
				if (flag15)
				{
					this.AddParameterTable(field2.GetName(), field2.GetDescription(), field2.IsEnabled(), -1);
					int num5 = this.Tables.p() - 1;
					TableParameterBuilder table2 = (TableParameterBuilder)this.Tables.F(num5);
					bool flag16 = field2.GetSize() == 17;
					if (flag16)
					{
						table2.EnsureRowCount(1);
					}
					field2.Index = num5;
				}
			}
			// TableCount counts only T tables, so every loop bounded by TableCount leaves out the
			// parameter-backed tables.
			this.TableCount = tableNames.p();
			// Selects the first table when any exist, without touching SelectedRow.
			bool flag17 = this.GetTableCount() == 0;
			if (flag17)
			{
				this.SelectedTable = -1;
			}
			else
			{
				this.SelectedTable = 0;
			}
		}

		protected internal virtual void AddParameterTable(string h, string j, bool z, int ae)
		{
			// With ae other than -1, the existing table at index ae is reconfigured in place,
			// after a throwing check of the current selection. With -1 a new builder is created
			// and added at the end.
			bool flag = ae != -1;
			if (flag)
			{
				this.CheckCurrentTable(false);
			}
			TableParameterBuilder table = null;
			bool flag2 = ae == -1;
			if (flag2)
			{
				table = new TableParameterBuilder();
			}
			else
			{
				table = (TableParameterBuilder)this.Tables.F(ae);
			}
			table.SetUseRowCache(false);
			table.SetPadWithZeros(this.unicodeFlag);
			table.SetDecimalScale(this.IntType);
			table.SetTableName(h);
			table.SetDataTypeName(j);
			table.SetKeepNulls(z);
			// lineType starts out holding the type name j. CheckTableStructureIsLineType may write
			// a line-type name into it, and the lookups below then use that name instead of j.
			Segment lineType = new Segment();
			lineType.J(j);
			bool useNametab = false;
			// A DataException with code 802 from the line-type probe sends the lookup straight to
			// the nametab query; any other code propagates.
			try
			{
				this.CheckTableStructureIsLineType(j, lineType, table);
			}
			catch (DataException ex)
			{
				bool flag4 = ex.S() == 802;
				if (flag4)
				{
					useNametab = true;
				}
				else
				{
					throw;
				}
			}
			// text is lineType.R() when lineType.F() is above 0, and j otherwise.
			string text = (lineType.F() > 0) ? lineType.R() : j;
			bool flag5 = useNametab;
			if (flag5)
			{
				this.RetrieveTableStructureNametab(text, table);
			}
			else
			{
				// In NonUnicodeMode, unless the probe failed with 802, nothing more is fetched,
				// because the probe itself filled the columns. Otherwise the lookups fall back in
				// order: RFC_GET_UNICODE_STRUCTURE, then DDIF_FIELDINFO_GET, then RFC_GET_NAMETAB,
				// each next step taken only on code 802.
				bool flag6 = !this.NonUnicodeMode;
				if (flag6)
				{
					try
					{
						this.RetrieveTableStructure(text, table);
					}
					catch (DataException ex2)
					{
						bool flag7 = ex2.S() == 802;
						if (flag7)
						{
							try
							{
								this.RetrieveTableStructureEx(text, table);
							}
							catch (DataException ex3)
							{
								bool flag8 = ex3.S() == 802;
								if (flag8)
								{
									this.RetrieveTableStructureNametab(text, table);
								}
								else
								{
									throw;
								}
							}
						}
					}
				}
			}
			// Only a new builder is added, because a reconfigured one is already in Tables.
			bool flag9 = ae == -1;
			if (flag9)
			{
				this.Tables.p(table);
			}
		}

		/// <summary>
		/// Walks the whole array, not just up to the first empty name. For each entry it frees the
		/// name block D, the value block eml and the separate data block emm that pointer-style
		/// values keep, then zeros every field. Zeroing matters: the read and trace loops stop at
		/// the first zero D, and a second call frees nothing twice.
		/// </summary>
		protected internal void FreeDescriptors(ref RfcNative.EntryHeader[] h)
		{
			for (int i = 0; i < h.Length; i++)
			{
				bool flag = h[i].D != IntPtr.Zero;
				if (flag)
				{
					RfcConnection.FreeMemory(h[i].D);
				}
				bool flag2 = h[i].eml != IntPtr.Zero;
				if (flag2)
				{
					RfcConnection.FreeMemory(h[i].eml);
				}
				bool flag3 = h[i].emm != IntPtr.Zero;
				if (flag3)
				{
					RfcConnection.FreeMemory(h[i].emm);
				}
				h[i].D = IntPtr.Zero;
				h[i].emk = 0u;
				h[i].eml = IntPtr.Zero;
				h[i].emm = IntPtr.Zero;
				h[i].I = 0u;
				h[i].M = 0u;
			}
		}

		protected internal void BuildImportParams()
		{
			// 256 or more fields throw 804. At most 255 slots of the 257-entry array are then
			// filled, so a zero-name entry always follows the last one for the readers to stop on.
			bool flag = this.ImportParameters.p() >= 256;
			if (flag)
			{
				throw new DataException(804, "Maximum number of allowable parameters exceeded.");
			}
			this.FreeDescriptors(ref this.ImportDescs);
			int num = 0;
			for (int i = 0; i < this.ImportParameters.p(); i++)
			{
				RfcTableField field = (RfcTableField)this.ImportParameters.F(i);
				// Fields with an empty name get no descriptor, so the descriptor index num can lag
				// behind the field index i.
				bool flag2 = field.GetName().Length == 0;
				if (!flag2)
				{
					// false means send, so the field's value is copied into unmanaged memory.
					// BuildExportParams passes true, which allocates receive buffers instead.
					this.MarshalParameter(field, ref this.ImportDescs[num++], false, this.unicodeFlag);
				}
			}
		}

		protected internal void BuildExportParams()
		{
			bool flag = this.ExportParameters.p() >= 256;
			if (flag)
			{
				throw new DataException(804, "Maximum number of allowable parameters exceeded.");
			}
			this.FreeDescriptors(ref this.ExportDescs);
			int num = 0;
			for (int i = 0; i < this.ExportParameters.p(); i++)
			{
				RfcTableField field = (RfcTableField)this.ExportParameters.F(i);
				bool flag2 = field.GetName().Length == 0;
				if (!flag2)
				{
					this.MarshalParameter(field, ref this.ExportDescs[num++], true, this.unicodeFlag);
				}
			}
		}

		protected internal void BuildTableDescs()
		{
			bool flag = this.Tables.p() >= 256;
			if (flag)
			{
				throw new DataException(804, string.Concat(new object[]
				{
					"Maximum number of tables exceeded (",
					256,
					")."
				}));
			}
			this.FreeTableDescs();
			uint num = 0u;
			// Only the first TableCount tables are sent; tables added for structure or table-typed
			// parameters sit after them. Null or unnamed tables are skipped without using a slot,
			// which is why num is kept apart from i.
			for (int i = 0; i < this.TableCount; i++)
			{
				TableParameterBuilder table = (TableParameterBuilder)this.Tables.F(i);
				bool flag2 = table == null;
				if (!flag2)
				{
					bool flag3 = table.GetTableName().Length == 0;
					if (!flag3)
					{
						int num2 = table.GetLineLength();
						// Qn receives the name, line length and row count; a zero handle throws
						// 809.
						IntPtr handle = this.Qn(table.GetTableName(), (uint)num2, (uint)table.GetRowCount());
						bool flag4 = handle == IntPtr.Zero;
						if (flag4)
						{
							throw this.CreateClassicError(809, "Unable to create internal table");
						}
						for (int j = 0; j < table.GetRowCount(); j++)
						{
							int ae = 0;
							// Each row is rendered by GetRowData. A length that differs from the
							// metadata line length is logged with the row's bytes but still sent;
							// for example, a 212-byte layout yielding 210 bytes logs both numbers.
							byte[] array = table.GetRowData(j, this);
							bool flag5 = array.Length != num2;
							if (flag5)
							{
								Segment warning = new Segment();
								warning.I("Warning: table name is ");
								warning.I(table.GetTableName());
								warning.I(", row index is ");
								warning.O(j);
								warning.I(", the metadata length is ");
								warning.O(num2);
								warning.I(", the row data length is ");
								warning.O(array.Length);
								warning.I(", the row data is ");
								for (int k = 0; k < array.Length; k++)
								{
									warning.Y((int)array[k]);
									warning.c(' ');
								}
								this.WriteLog(warning.R());
							}
							// The bytes are copied into a temporary unmanaged block, handed to QX
							// with the 1-based row number j + 1 after tr(handle), and freed at
							// once. A nonzero QX result throws 809.
							IntPtr intPtr = Marshal.AllocCoTaskMem(array.Length);
							Marshal.Copy(array, 0, intPtr, array.Length);
							this.tr(handle);
							ae = this.QX(handle, (uint)(j + 1), intPtr);
							Marshal.FreeCoTaskMem(intPtr);
							intPtr = IntPtr.Zero;
							bool flag6 = ae != 0;
							if (flag6)
							{
								throw this.CreateClassicError(809, "Unable to add lines to internal table");
							}
						}
						// The slot records the unmanaged name, its character count, the line
						// length and the handle. The next slot's D is zeroed as a terminator so
						// FreeTableDescs and ReadTableResults stop after it.
						this.TableDescs[num].D = ByteConverter.StringToUnmanaged(table.GetTableName(), this.unicodeFlag);
						this.TableDescs[num].d = (uint)table.GetTableName().Length;
						this.TableDescs[num].B = 0u;
						this.TableDescs[num].R = (uint)num2;
						this.TableDescs[num].M = handle;
						this.TableDescs[num].emn = 0;
						this.TableDescs[num].I = 0;
						this.TableDescs[num + 1u].D = IntPtr.Zero;
						num += 1u;
					}
				}
			}
		}

		protected internal void FreeTableDescs()
		{
			for (int i = 0; i < 256; i++)
			{
				// Stops at the first slot with no name; BuildTableDescs and the lookups leave such
				// a terminator after the slots they fill.
				bool flag = this.TableDescs[i].D == IntPtr.Zero;
				if (flag)
				{
					break;
				}
				// A DataException from tI becomes an 809 error passed to X instead of ending the
				// loop. The finally block clears the slot in every case, so later slots are still
				// released.
				try
				{
					this.tI(this.TableDescs[i].M);
				}
				catch (DataException)
				{
					this.X(this.CreateClassicError(809, "Error deleting internal table handle at index " + i));
				}
				finally
				{
					this.TableDescs[i].M = IntPtr.Zero;
					bool flag2 = this.TableDescs[i].D != IntPtr.Zero;
					if (flag2)
					{
						RfcConnection.FreeMemory(this.TableDescs[i].D);
					}
					this.TableDescs[i].D = IntPtr.Zero;
					this.TableDescs[i].d = 0u;
					this.TableDescs[i].R = 0u;
					this.TableDescs[i].B = 0u;
					this.TableDescs[i].I = 0;
					this.TableDescs[i].emn = 0;
					this.TableDescs[i].R = 0u;
				}
			}
		}

		protected internal void ReadTableResults()
		{
			this.SelectIndex(1);
			int num = 0;
			// Slot num is paired with Tables index num, and the two must carry the same name or
			// 508 is thrown. The loop ends at TableCount, at a slot with no name, or at a null
			// table.
			while (num < this.TableCount && this.TableDescs[num].D != IntPtr.Zero)
			{
				TableParameterBuilder table = (TableParameterBuilder)this.Tables.F(num);
				bool flag = table == null;
				if (flag)
				{
					break;
				}
				string text = ByteConverter.PtrToStringFixed(this.TableDescs[num].D, (int)this.TableDescs[num].d, this.unicodeFlag);
				int num2 = (int)this.TableDescs[num].R;
				bool flag2 = !table.GetTableName().Equals(text);
				if (flag2)
				{
					throw new DataException(508, "Internal table mapping error.");
				}
				// EnsureRowCount(0) is called and the table is selected before its rows arrive, so
				// hooks that call GetCurrentTableName or GetColumns see this table.
				table.EnsureRowCount(0);
				this.SelectedTable = num;
				// Rows are fetched 1-based from XU until it returns a zero pointer. Each row is
				// copied into a single buffer of the slot's line length that is reused for every
				// row.
				uint num3 = 1u;
				byte[] array = new byte[num2];
				while (true)
				{
					IntPtr intPtr = this.XU(this.TableDescs[num].M, num3);
					bool flag3 = intPtr == IntPtr.Zero;
					if (flag3)
					{
						break;
					}
					Marshal.Copy(intPtr, array, 0, array.Length);
					table.SetLastRowData(array, this);
					// SelectedRow points at the row just added before the hooks fire, so
					// OnTableData and OnColumnData overrides can read it through GetColumns.
					this.SelectedRow = table.GetRowCount() - 1;
					this.RaiseTableData(text, array, num2);
					RowSet row = table.GetRow(this.SelectedRow);
					for (int i = 0; i < row.RowCount(); i++)
					{
						RfcParameter column = (RfcParameter)row.GetRows().U(i);
						this.OnColumnData(this.GetCurrentTableName(), column.GetName(), column.GetTypeCode(), column.GetMaxLength(), column.GetData());
					}
					// With parseTables off, EnsureRowCount(0) runs after each row's hooks, so
					// overrides receive every row before that call.
					bool flag4 = !this.parseTables;
					if (flag4)
					{
						table.EnsureRowCount(0);
					}
					num3 += 1u;
				}
				num++;
			}
			// Afterwards the first table and its first row are selected, or -1 when there are
			// none. The table handles are released here, which InvokeClassicFunction relies on for
			// successful calls.
			bool flag5 = this.GetTableCount() == 0;
			if (flag5)
			{
				this.SelectedTable = -1;
				this.SelectedRow = -1;
			}
			else
			{
				this.SelectedTable = 0;
				this.SelectedRow = ((this.GetCurrentRowCount() > 0) ? 0 : -1);
			}
			this.FreeTableDescs();
		}

		/// <summary>
		/// Fills a RecordHeader with the last classic error through tn and formats it with
		/// CreateRfcException. Callers create the exception before they free descriptors or
		/// reconnect.
		/// </summary>
		protected internal DataException CreateClassicError(int h, string j)
		{
			RfcNative.RecordHeader header = default(RfcNative.RecordHeader);
			header.D = 0;
			header.emj = null;
			header.M = null;
			this.tn(ref header);
			return this.CreateRfcException(h, j, ref header);
		}

		/// <summary>
		/// Walks fields and descriptors side by side, stopping at the end of the list or at the
		/// first descriptor with no name. UnmarshalParameter copies each returned value into its
		/// field and frees that descriptor's name and value blocks, then OnParameterData receives
		/// the field.
		/// </summary>
		protected internal void ReadExportParameters()
		{
			int num = 0;
			int num2 = 0;
			while (num2 < this.ExportParameters.p() && this.ExportDescs[num].D != IntPtr.Zero)
			{
				RfcTableField field = (RfcTableField)this.ExportParameters.F(num2);
				this.UnmarshalParameter(field, ref this.ExportDescs[num++], this.unicodeFlag);
				this.OnParameterData(field.GetName(), field.GetSize(), field.GetLevel(), field.GetBytes());
				num2++;
			}
		}

		/// <summary>
		/// Walks ImportParameters and ImportDescs the same way, so import fields are refreshed from
		/// their descriptors as well.
		/// </summary>
		protected internal void ReadImportParameters()
		{
			int num = 0;
			int num2 = 0;
			while (num2 < this.ImportParameters.p() && this.ImportDescs[num].D != IntPtr.Zero)
			{
				RfcTableField field = (RfcTableField)this.ImportParameters.F(num2);
				this.UnmarshalParameter(field, ref this.ImportDescs[num++], this.unicodeFlag);
				this.OnParameterData(field.GetName(), field.GetSize(), field.GetLevel(), field.GetBytes());
				num2++;
			}
		}

		/// <summary>
		/// Raw-data tracing runs only when logRawData is set. Callers pass z 0 before the native
		/// call, logged as Send, and z 1 after it, logged as Receive.
		/// </summary>
		protected internal void TraceCallStart(string h, string j, int z)
		{
			bool flag = !this.logRawData;
			if (!flag)
			{
				this.TraceImportDescs(h, j, z);
				this.TraceExportDescs(h, j, z);
				this.TraceTableDescs(h, j, z);
			}
		}

		/// <summary>
		/// Stops at the first descriptor with no name and labels entries as import (0); the export
		/// variant below labels them 1.
		/// </summary>
		protected internal void TraceImportDescs(string h, string j, int z)
		{
			for (int num = 0; num < this.ImportDescs.Length; num++)
			{
				RfcNative.EntryHeader entry = this.ImportDescs[num];
				bool flag = entry.D == IntPtr.Zero;
				if (flag)
				{
					break;
				}
				this.TraceDescriptor(h, j, z, 0, ref entry);
			}
		}

		protected internal void TraceExportDescs(string h, string j, int z)
		{
			for (int num = 0; num < this.ExportDescs.Length; num++)
			{
				RfcNative.EntryHeader entry = this.ExportDescs[num];
				bool flag = entry.D == IntPtr.Zero;
				if (flag)
				{
					break;
				}
				this.TraceDescriptor(h, j, z, 1, ref entry);
			}
		}

		/// <summary>
		/// For each filled slot it logs the column layout of the Tables entry at the same index, if
		/// there is one. It then dumps rows from the native handle, starting at row 1, until
		/// TraceTableRow reports none left.
		/// </summary>
		protected internal void TraceTableDescs(string h, string j, int z)
		{
			for (int num = 0; num < this.TableDescs.Length; num++)
			{
				RfcNative.BlockHeader block = this.TableDescs[num];
				bool flag = block.D == IntPtr.Zero;
				if (flag)
				{
					break;
				}
				string tableName = ByteConverter.PtrToStringFixed(block.D, (int)block.d, this.unicodeFlag);
				int lineLength = (int)block.R;
				TableParameterBuilder table = (num < this.Tables.p()) ? ((TableParameterBuilder)this.Tables.F(num)) : null;
				bool flag2 = table != null;
				if (flag2)
				{
					int num2 = table.GetColumnCount();
					for (int i = 0; i < num2; i++)
					{
						Segment line = new Segment();
						line.I(h);
						bool flag3 = z == 0;
						if (flag3)
						{
							line.I("\tSend\t");
						}
						else
						{
							line.I("\tReceive\t");
						}
						line.I(j);
						line.I("\tTable Parameter\t");
						line.I(tableName);
						line.I("\tField\t");
						line.I("name : " + table.GetColumnName(i) + "\t");
						line.I("len  : " + table.GetColumnLength(i) + "\t");
						line.I("type : " + table.GetColumnScale(i) + "\t");
						line.I("off  : " + table.GetColumnType(i));
						this.WriteLog(line.R());
					}
				}
				int row = 1;
				while (this.TraceTableRow(h, j, z, ref block, tableName, lineLength, row))
				{
					row++;
				}
			}
		}

		/// <summary>
		/// Logs the managed parameter lists and tables rather than descriptors;
		/// LoadNetWeaverFunctionInterface calls it once the interface is parsed.
		/// </summary>
		protected internal void TraceCallEnd(string h, string j, int z)
		{
			bool flag = !this.logRawData;
			if (!flag)
			{
				this.TraceExportValues(h, j, z);
				this.TraceImportValues(h, j, z);
				this.TraceChangingValues(h, j, z);
				this.TraceTableValues(h, j, z);
			}
		}

		/// <summary>
		/// Stops at the first field with an empty or null name rather than skipping it.
		/// </summary>
		protected internal void TraceImportValues(string h, string j, int z)
		{
			for (int num = 0; num < this.ImportParameters.p(); num++)
			{
				RfcTableField field = (RfcTableField)this.ImportParameters.U(num);
				bool flag = field.GetName() == "" || field.GetName() == null;
				if (flag)
				{
					break;
				}
				this.TraceParameter(h, j, z, 0, field);
			}
		}

		protected internal void TraceExportValues(string h, string j, int z)
		{
			for (int num = 0; num < this.ExportParameters.p(); num++)
			{
				RfcTableField field = (RfcTableField)this.ExportParameters.U(num);
				bool flag = field.GetName() == "" || field.GetName() == null;
				if (flag)
				{
					break;
				}
				this.TraceParameter(h, j, z, 1, field);
			}
		}

		protected internal void TraceChangingValues(string h, string j, int z)
		{
			for (int num = 0; num < this.ChangingParameters.p(); num++)
			{
				RfcTableField field = (RfcTableField)this.ChangingParameters.U(num);
				bool flag = field.GetName() == "" || field.GetName() == null;
				if (flag)
				{
					break;
				}
				this.TraceParameter(h, j, z, 2, field);
			}
		}

		/// <summary>
		/// Unlike the descriptor trace, this walks every entry in Tables, including tables linked
		/// to structure parameters.
		/// </summary>
		protected internal void TraceTableValues(string h, string j, int z)
		{
			for (int num = 0; num < this.Tables.p(); num++)
			{
				TableParameterBuilder table = (TableParameterBuilder)this.Tables.U(num);
				this.TraceTableFields(h, j, z, table);
			}
		}

		/// <summary>
		/// Builds one tab-separated line: h, Send or Receive from z, the function name j, the
		/// parameter kind from ae (1 export, 2 changing, anything else import) and the field's
		/// details. {0,10} right-aligns the name in ten characters, so ABC becomes seven spaces
		/// followed by ABC.
		/// </summary>
		private void TraceParameter(string h, string j, int z, int ae, RfcTableField af)
		{
			Segment line = new Segment();
			line.I(h);
			bool flag = z == 0;
			if (flag)
			{
				line.I("\tSend\t");
			}
			else
			{
				line.I("\tReceive\t");
			}
			line.I(j);
			bool flag2 = ae == 1;
			if (flag2)
			{
				line.I("\tExport Parameter\t");
			}
			else
			{
				bool flag3 = ae == 2;
				if (flag3)
				{
					line.I("\tChanging Parameter\t");
				}
				else
				{
					line.I("\tImport Parameter\t");
				}
			}
			line.I("name : " + string.Format("{0,10}", af.GetName()) + " ");
			line.I("len  : " + af.GetLevel() + "\t");
			line.I("type : " + af.GetSize() + "\t");
			line.I("vlen : " + af.GetContentLength() + "\t");
			line.I("des  : " + af.GetKind() + "\t");
			line.I("val  : " + af.GetText());
			this.WriteLog(line.R());
		}

		/// <summary>
		/// Writes one line per column of the table, in the same format as TraceParameter.
		/// </summary>
		private void TraceTableFields(string h, string j, int z, TableParameterBuilder ae)
		{
			int num = ae.GetColumnCount();
			for (int i = 0; i < num; i++)
			{
				Segment line = new Segment();
				line.I(h);
				bool flag = z == 0;
				if (flag)
				{
					line.I("\tSend\t");
				}
				else
				{
					line.I("\tReceive\t");
				}
				line.I(j);
				line.I("\tTable Parameter\t");
				line.I(ae.GetTableName());
				line.I("\t");
				line.I("name : " + string.Format("{0,10}", ae.GetColumnName(i)) + " ");
				line.I("len  : " + ae.GetColumnLength(i) + "\t");
				line.I("type : " + ae.GetColumnScale(i) + "\t");
				line.I("des  : " + ae.GetColumnFlags(i) + "\t");
				line.I("off  : " + ae.GetColumnType(i));
				this.WriteLog(line.R());
			}
		}

		private int InvokeClassicFunction(string h, bool j, bool z)
		{
			int result = 0;
			// Requires an open handle and throws 807 otherwise.
			bool flag = this.ConnectionHandle == RfcConnection.NullHandle;
			if (flag)
			{
				throw new DataException(807, "Not connected to SAP system.");
			}
			this.FindSegmentPath("Start call function using Classic RFC SDK.");
			// A transaction id is needed only for indirect calls, that is j false with
			// TransactionMode 1. When the id buffer's F() is 0 a new id is created; when it is
			// neither 0 nor 25 the call throws 812.
			bool flag2 = !j && this.TransactionIdBuffer.F() != 25 && this.TransactionMode == 1;
			if (flag2)
			{
				bool flag3 = this.TransactionIdBuffer.F() == 0;
				if (flag3)
				{
					this.CreateTransactionId();
				}
				else
				{
					Segment message = new Segment();
					message.I("Invalid transaction id, the length of transaction id must be ");
					message.O(25);
					message.I(".");
					throw new DataException(812, message.R());
				}
			}
			// Descriptors are rebuilt from the managed lists on every call: imports with their
			// values, exports as receive buffers and tables with their rows.
			this.BuildImportParams();
			this.BuildExportParams();
			this.BuildTableDescs();
			string text = null;
			RfcClient.RfcResult callResult = 0;
			// A direct call is made when j forces it or TransactionMode is 0. b receives imports,
			// exports and tables, and may set text to exception text from the remote side.
			bool flag4 = j || this.TransactionMode == 0;
			if (flag4)
			{
				this.TraceCallStart("CallFunction", h, 0);
				long num = 0L;
				// Timing is measured only when GetSelectedRow() is true: the difference between
				// two RfcClient.S() readings goes to U together with the function name.
				bool flag5 = this.GetSelectedRow();
				if (flag5)
				{
					num = RfcClient.S();
				}
				callResult = this.b(this.ConnectionHandle, h, ref this.ImportDescs, ref this.ExportDescs, ref this.TableDescs, ref text);
				bool flag6 = this.GetSelectedRow();
				if (flag6)
				{
					num = RfcClient.S() - num;
					this.U("Classic RFC Invoke Function ", h, num);
				}
				this.TraceCallStart("CallFunction", h, 1);
				this.FindSegmentPath("RfcCallReceive is done using Classic RFC SDK.");
			}
			else
			{
				// Indirect call: UD gets the imports, the tables and the transaction id but no
				// export descriptors. XG runs with the same id only when UD returned 0.
				char[] array = this.TransactionIdBuffer.R().ToCharArray();
				this.TraceCallStart("IndirectCallFunction", h, 0);
				long num2 = 0L;
				bool flag7 = this.GetSelectedRow();
				if (flag7)
				{
					num2 = RfcClient.S();
				}
				callResult = this.UD(this.ConnectionHandle, h, ref this.ImportDescs, ref this.TableDescs, ref array);
				bool flag8 = callResult == 0;
				if (flag8)
				{
					callResult = this.XG(this.ConnectionHandle, ref array);
				}
				bool flag9 = this.GetSelectedRow();
				if (flag9)
				{
					num2 = RfcClient.S() - num2;
					this.U("Classic RFC Invoke Function ", h, num2);
				}
				this.FindSegmentPath("RfcIndirectCallFunction is done using Classic RFC SDK.");
			}
			// On failure the exception is built first, and then every descriptor and table handle
			// is freed before the throw.
			bool flag10 = callResult != 0;
			if (flag10)
			{
				Segment message2 = new Segment();
				message2.J("Error calling function '");
				message2.I(h);
				message2.I("'");
				bool flag11 = text != null;
				if (flag11)
				{
					message2.I(" (SAP exception: ");
					message2.I(text);
					message2.I(")");
				}
				DataException exception = this.CreateClassicError(802, message2.R());
				this.FreeDescriptors(ref this.ImportDescs);
				this.FreeDescriptors(ref this.ExportDescs);
				this.FreeTableDescs();
				this.FindSegmentPath("Rfc function invoking failed.");
				// With z set and a connection type other than 3, the connection is closed and
				// reopened before the exception is thrown.
				bool flag12 = this.ConnectionSettings.GetConnectionType() != 3 && z;
				if (flag12)
				{
					this.FindSegmentPath("Rfc function invoking failed, reconnect: close connection.");
					this.Disconnect();
					this.FindSegmentPath("Rfc function invoking failed, reconnect: open connection.");
					this.Connect();
				}
				throw exception;
			}
			// On success, export, import and table results are read back in that order, and
			// ReadTableResults releases the table handles. The two FreeDescriptors calls then
			// release the emm blocks UnmarshalParameter leaves behind and any entries the readers
			// did not reach.
			this.ReadExportParameters();
			this.ReadImportParameters();
			this.ReadTableResults();
			this.FreeDescriptors(ref this.ImportDescs);
			this.FreeDescriptors(ref this.ExportDescs);
			this.FindSegmentPath("Call function done using Classic RFC SDK.");
			return result;
		}

		protected internal int InvokeNetWeaverFunction(string h)
		{
			RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
			RfcClient.RfcReturnCode returnCode = 0;
			bool flag = this.ConnectionHandle == IntPtr.Zero;
			if (flag)
			{
				throw this.CreateNetWeaverException(807, "Not connected to SAP system.", ref errorInfo);
			}
			// FunctionDescHandle comes from LoadNetWeaverFunctionInterface, reached through
			// GetFunctionInfo; without it the call fails with 808.
			bool flag2 = this.FunctionDescHandle == IntPtr.Zero;
			if (flag2)
			{
				throw this.CreateNetWeaverException(808, "Null function description handler, please invoke GetFunctionInfo first.", ref errorInfo);
			}
			this.FindSegmentPath("Start call function using NetWeaver SDK.");
			// A new function handle is created for each call from the description handle. It is
			// destroyed before the method returns or throws, except when creating it failed.
			this.FunctionHandle = this.CreateFunctionCall(this.FunctionDescHandle, ref errorInfo);
			bool flag3 = errorInfo.i != 0 || this.FunctionHandle == IntPtr.Zero;
			if (flag3)
			{
				throw this.CreateNetWeaverException(808, "Error creating function.", ref errorInfo);
			}
			// true makes FillParameterValue clear export contents instead of sending them;
			// imports, changing parameters and tables are set on the handle.
			this.FillAllParameters(h, this.FunctionHandle, true);
			// Transactional mode: the id is created or checked as on the classic path, a
			// transaction handle is obtained, and invoke, submit, confirm and destroy run in that
			// order. Each failing step destroys the function handle and throws the exception built
			// from that step's error.
			bool flag4 = this.TransactionMode == 1;
			if (flag4)
			{
				bool flag5 = this.TransactionIdBuffer.F() == 0;
				if (flag5)
				{
					this.CreateTransactionId();
				}
				else
				{
					bool flag6 = this.TransactionIdBuffer.F() != 25;
					if (flag6)
					{
						Segment message = new Segment();
						message.I("Invalid transaction id, the length of transaction id must be ");
						message.O(25);
						message.I(".");
						throw new DataException(812, message.R());
					}
				}
				string text = null;
				long num = 0L;
				bool flag7 = this.GetSelectedRow();
				if (flag7)
				{
					num = RfcClient.S();
				}
				IntPtr transaction = this.GetTransactionHandle(this.ConnectionHandle, this.TransactionIdBuffer.R().ToCharArray(), ref text, ref errorInfo);
				bool flag8 = errorInfo.i != 0 || transaction == IntPtr.Zero;
				if (flag8)
				{
					DataException result = this.CreateNetWeaverException(808, "Error creating transaction handler.", ref errorInfo);
					this.DestroyFunctionCall(this.FunctionHandle, ref errorInfo);
					throw result;
				}
				returnCode = this.InvokeTransaction(transaction, this.FunctionHandle, ref errorInfo);
				bool flag9 = returnCode != 0 || errorInfo.i != 0;
				if (flag9)
				{
					DataException result2 = this.CreateNetWeaverException(802, "Error invoking transaction function.", ref errorInfo);
					this.DestroyFunctionCall(this.FunctionHandle, ref errorInfo);
					throw result2;
				}
				returnCode = this.SubmitTransactionCall(transaction, ref errorInfo);
				bool flag10 = returnCode != 0 || errorInfo.i != 0;
				if (flag10)
				{
					DataException result3 = this.CreateNetWeaverException(802, "Error submitting transaction function.", ref errorInfo);
					this.DestroyFunctionCall(this.FunctionHandle, ref errorInfo);
					throw result3;
				}
				returnCode = this.ConfirmTransactionCall(transaction, ref errorInfo);
				bool flag11 = returnCode != 0 || errorInfo.i != 0;
				if (flag11)
				{
					DataException result4 = this.CreateNetWeaverException(802, "Error confirming transaction.", ref errorInfo);
					this.DestroyFunctionCall(this.FunctionHandle, ref errorInfo);
					throw result4;
				}
				returnCode = this.DestroyTransactionCall(transaction, ref errorInfo);
				bool flag12 = returnCode != 0 || errorInfo.i != 0;
				if (flag12)
				{
					DataException result5 = this.CreateNetWeaverException(802, "Destroying transaction handle failed.", ref errorInfo);
					this.DestroyFunctionCall(this.FunctionHandle, ref errorInfo);
					throw result5;
				}
				bool flag13 = this.GetSelectedRow();
				if (flag13)
				{
					num = RfcClient.S() - num;
					this.U("NetWeaver RFC Invoke Function ", h, num);
				}
			}
			else
			{
				// Non-transactional mode makes a single InvokeBySession call on the connection.
				long num2 = 0L;
				bool flag14 = this.GetSelectedRow();
				if (flag14)
				{
					num2 = RfcClient.S();
				}
				returnCode = this.InvokeBySession(this.ConnectionHandle, this.FunctionHandle, ref errorInfo);
				bool flag15 = this.GetSelectedRow();
				if (flag15)
				{
					num2 = RfcClient.S() - num2;
					this.U("NetWeaver RFC Invoke Function ", h, num2);
				}
			}
			// Any failure reported here destroys the function handle, disconnects and reconnects
			// before 802 is thrown; on this path the reconnect does not depend on a flag.
			bool flag16 = returnCode != 0 || errorInfo.i != 0;
			if (flag16)
			{
				this.FindSegmentPath("Call function failed using NetWeaver SDK.");
				DataException result6 = this.CreateNetWeaverException(802, "Error calling function " + h + ".", ref errorInfo);
				this.DestroyFunctionCall(this.FunctionHandle, ref errorInfo);
				this.Disconnect();
				this.Connect();
				throw result6;
			}
			// Results are copied into the managed lists and tables before the handle is destroyed,
			// so a failed destroy throws 802 after the results are already in place.
			this.ReadAllParameters(h, this.FunctionHandle);
			returnCode = this.DestroyFunctionCall(this.FunctionHandle, ref errorInfo);
			bool flag17 = returnCode != 0 || errorInfo.i != 0;
			if (flag17)
			{
				throw this.CreateNetWeaverException(802, "Error destroying function " + h + ".", ref errorInfo);
			}
			this.FindSegmentPath("Call function done using NetWeaver SDK.");
			return 0;
		}

		private static void FreeMemory(IntPtr h)
		{
			Marshal.FreeCoTaskMem(h);
		}

		public DataException CreateRfcException(int h, string j, ref RfcNative.RecordHeader z)
		{
			string text = j;
			// Detail is appended when either char buffer starts with a nonzero char, with trailing
			// NULs trimmed from both. Example: base text X with D 3, M bad and emj key gives "X:
			// [3] bad (key).". Without detail the message only gets a final period when it lacks
			// one.
			bool flag = z.emj[0] != 0 || z.M[0] != 0;
			if (flag)
			{
				object text2 = text;
				text = string.Concat(new object[]
				{
					text2,
					": [",
					z.D,
					"] ",
					new string(z.M).TrimEnd(new char[1]),
					" (",
					new string(z.emj).TrimEnd(new char[1]),
					")."
				});
			}
			else
			{
				bool flag2 = !text.EndsWith(".");
				if (flag2)
				{
					text += ".";
				}
			}
			return new DataException(h, text);
		}

		public DataException CreateNetWeaverException(int h, string j, ref RfcNative.ErrorInfo z)
		{
			IntPtr ptr = IntPtr.Zero;
			RfcNative.RfcErrorStruct error;
			try
			{
				// The ErrorInfo is written into a temporary unmanaged block sized for
				// RfcErrorStruct and read back as RfcErrorStruct, so the same bytes are viewed
				// through the second layout. The block is freed in finally even if marshalling
				// throws.
				int cb = Marshal.SizeOf(typeof(RfcNative.RfcErrorStruct));
				ptr = Marshal.AllocHGlobal(cb);
				Marshal.StructureToPtr<RfcNative.ErrorInfo>(z, ptr, true);
				error = (RfcNative.RfcErrorStruct)Marshal.PtrToStructure(ptr, typeof(RfcNative.RfcErrorStruct));
			}
			finally
			{
				bool flag = ptr != IntPtr.Zero;
				if (flag)
				{
					Marshal.FreeHGlobal(ptr);
				}
			}
			string text = j;
			// Formats like CreateRfcException, with d as the bracketed number and u and t as the
			// two texts.
			bool flag2 = error.t[0] != 0 || error.u[0] != 0;
			if (flag2)
			{
				object text2 = text;
				text = string.Concat(new object[]
				{
					text2,
					": [",
					error.d,
					"] ",
					new string(error.u).TrimEnd(new char[1]),
					" (",
					new string(error.t).TrimEnd(new char[1]),
					")."
				});
			}
			else
			{
				bool flag3 = !text.EndsWith(".");
				if (flag3)
				{
					text += ".";
				}
			}
			return new DataException(h, text);
		}

		/// <summary>
		/// Nulls every array field of the record before XP fills it; GetClassicAttributes turns the
		/// arrays into strings afterwards.
		/// </summary>
		protected void ClearSystemInfo(ref RfcNative.DataRecord h)
		{
			h.b = null;
			h.D = null;
			h.M = null;
			h.I = null;
			h.A = null;
			h.g = null;
			h.U = null;
			h.F = null;
			h.s = null;
		}

		private bool TraceTableRow(string h, string j, int z, ref RfcNative.BlockHeader ae, string af, int ag, int ah)
		{
			// Row numbers are 1-based. A zero pointer from XU returns false, which ends the loop
			// in TraceTableDescs.
			IntPtr p = this.XU(ae.M, (uint)ah);
			bool result;
			if (p == IntPtr.Zero)
			{
				result = false;
			}
			else
			{
				// Copies exactly ag bytes, the slot's line length, from the row.
				byte[] array = new byte[ag];
				Marshal.Copy(p, array, 0, array.Length);
				Segment line = new Segment();
				line.I(h);
				bool flag = z == 0;
				if (flag)
				{
					line.I("\tSend\t");
				}
				else
				{
					line.I("\tReceive\t");
				}
				line.I(j);
				line.I("\tTable Parameter\t");
				line.I(af);
				line.I("\tRow " + ah + "\t");
				// When StringUtil2.CZ(charset) is false, the bytes go through DecodeText with that
				// charset; otherwise ByteConverter decodes them according to unicodeFlag.
				bool flag2 = !StringUtil2.CZ(this.charset);
				if (flag2)
				{
					line.I(this.DecodeText(array, this.charset));
				}
				else
				{
					line.I(ByteConverter.BytesToString(array, 0, array.Length, this.unicodeFlag));
				}
				this.WriteLog(line.R());
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Decodes through StringUtil2.gD and cuts at the first NUL, so AB followed by two NULs
		/// becomes AB; text without a NUL is returned whole.
		/// </summary>
		private string DecodeText(byte[] h, string j)
		{
			string text = StringUtil2.gD(h, j);
			int num = text.IndexOf('\0');
			bool flag = num >= 0;
			if (flag)
			{
				text = text.Substring(0, num);
			}
			return text;
		}

		private void TraceDescriptor(string h, string j, int z, int ae, ref RfcNative.EntryHeader af)
		{
			Segment line = new Segment();
			line.I(h);
			bool flag = z == 0;
			if (flag)
			{
				line.I("\tSend\t");
			}
			else
			{
				line.I("\tReceive\t");
			}
			line.I(j);
			bool flag2 = ae == 1;
			if (flag2)
			{
				line.I("\tExport Parameter\t");
			}
			else
			{
				bool flag3 = ae == 2;
				if (flag3)
				{
					line.I("\tChanging Parameter\t");
				}
				else
				{
					line.I("\tImport Parameter\t");
				}
			}
			string text = ByteConverter.PtrToStringFixed(af.D, (int)af.emk, this.unicodeFlag);
			line.I("name : " + text + "\t");
			line.I("nlen : " + af.emk + "\t");
			line.I("type : " + af.M + "\t");
			line.I("leng : " + af.I + "\t");
			line.I("addr : ");
			this.AppendDescriptorValue(line, ref af);
			this.WriteLog(line.R());
		}

		private void AppendDescriptorValue(Segment h, ref RfcNative.EntryHeader j)
		{
			byte[] array;
			// Switches on the descriptor type code and reads values in the shapes MarshalParameter
			// writes: 8 as a 4-byte int, 9 as a 2-byte short, 10 as one byte and 7 as a double.
			switch (j.M)
			{
			case 8u:
			{
				int value = Marshal.ReadInt32(j.eml);
				h.O(value);
				break;
			}
			case 9u:
			{
				short value2 = Marshal.ReadInt16(j.eml);
				h.O((int)value2);
				break;
			}
			case 10u:
			{
				int value3 = (int)Marshal.ReadByte(j.eml);
				h.O(value3);
				break;
			}
			case 7u:
			{
				double[] array2 = new double[1];
				Marshal.Copy(j.eml, array2, 0, 1);
				h.I(array2[0].ToString());
				break;
			}
			// Type 4 is dumped byte by byte, each byte passed to Y and followed by a space;
			// MarshalParameter gives fields of type 17 this code.
			case 4u:
				array = new byte[j.I];
				if (j.I != 0u)
				{
					Marshal.Copy(j.eml, array, 0, (int)j.I);
					for (int k = 0; k < array.Length; k++)
					{
						h.Y((int)array[k]);
						h.c(' ');
					}
				}
				break;
			// Types 28 and 29 keep a pointer cell in eml that points at the data, so the data is
			// reached through Marshal.ReadIntPtr. Nothing is printed when the length, eml or the
			// stored pointer is zero.
			case 28u:
			case 29u:
			{
				bool flag = j.I <= 0u || j.eml == IntPtr.Zero;
				if (!flag)
				{
					IntPtr intPtr = Marshal.ReadIntPtr(j.eml);
					if (intPtr != IntPtr.Zero)
					{
						array = new byte[j.I];
						Marshal.Copy(intPtr, array, 0, (int)j.I);
						if (!StringUtil2.CZ(this.charset))
						{
							h.I(this.DecodeText(array, this.charset));
						}
						else if (this.unicodeFlag)
						{
							h.I(ByteConverter.BytesToTrimmedString(array, 0, (int)j.I, true));
						}
						else
						{
							h.I(ByteConverter.BytesToString(array, 0, (int)j.I, false));
						}
					}
				}
				break;
			}
			// Type 30 stores an RfcLargeBuffer structure at eml; its d bytes at emo are printed
			// only when both are set.
			case 30u:
				if (j.eml != IntPtr.Zero)
				{
					RfcNative.RfcLargeBuffer buffer = (RfcNative.RfcLargeBuffer)Marshal.PtrToStructure(j.eml, typeof(RfcNative.RfcLargeBuffer));
					bool flag2 = buffer.d > 0 && buffer.emo != IntPtr.Zero;
					if (flag2)
					{
						array = new byte[buffer.d];
						Marshal.Copy(buffer.emo, array, 0, buffer.d);
						if (!StringUtil2.CZ(this.charset))
						{
							h.I(this.DecodeText(array, this.charset));
						}
						else if (this.unicodeFlag)
						{
							h.I(ByteConverter.BytesToTrimmedString(array, 0, buffer.d, true));
						}
						else
						{
							h.I(ByteConverter.BytesToString(array, 0, buffer.d, false));
						}
					}
				}
				break;
			default:
				array = new byte[j.I];
				if (j.I != 0u)
				{
					Marshal.Copy(j.eml, array, 0, (int)j.I);
					if (!StringUtil2.CZ(this.charset))
					{
						h.I(this.DecodeText(array, this.charset));
					}
					else
					{
						h.I(ByteConverter.BytesToString(array, 0, (int)j.I, this.unicodeFlag));
					}
				}
				break;
			}
		}

		private bool CheckTableStructureIsLineType(string h, Segment j, TableParameterBuilder z)
		{
			bool result = false;
			try
			{
				// Slots 0 and 1 of the import array, slot 0 of the export array and table slot 0
				// are filled by hand, each followed by a zero-name terminator. Whatever a call had
				// in those slots is overwritten, so this must run while no other call's
				// descriptors are in use.
				this.ImportDescs[0].D = ByteConverter.StringToUnmanaged("TABNAME", this.unicodeFlag);
				this.ImportDescs[0].emk = (uint)"TABNAME".Length;
				this.ImportDescs[0].M = 0U;
				this.ImportDescs[0].eml = ByteConverter.StringToUnmanaged(h, this.unicodeFlag);
				this.ImportDescs[0].I = (uint)ByteConverter.GetByteLength(h, this.unicodeFlag);
				this.ImportDescs[1].D = ByteConverter.StringToUnmanaged("UCLEN", this.unicodeFlag);
				this.ImportDescs[1].emk = (uint)"UCLEN".Length;
				this.ImportDescs[1].M = 8U;
				this.ImportDescs[1].eml = Marshal.AllocCoTaskMem(4);
				// UCLEN is sent as an int holding m(1), and TABLENGTH is given a 4-byte receive
				// block.
				Marshal.WriteInt32(this.ImportDescs[1].eml, this.m(1));
				this.ImportDescs[1].I = 4U;
				this.ImportDescs[2].D = IntPtr.Zero;
				this.ExportDescs[0].D = ByteConverter.StringToUnmanaged("TABLENGTH", this.unicodeFlag);
				this.ExportDescs[0].emk = (uint)"TABLENGTH".Length;
				this.ExportDescs[0].M = 8U;
				this.ExportDescs[0].eml = Marshal.AllocCoTaskMem(4);
				this.ExportDescs[0].I = 4U;
				this.ExportDescs[1].D = IntPtr.Zero;
				// FIELDS is created with no rows and a line length of m(80).
				IntPtr handle = this.Qn("FIELDS", (uint)this.m(80), 0U);
				bool flag = handle == IntPtr.Zero;
				if (flag)
				{
					throw this.CreateClassicError(809, "Unable to create internal table");
				}
				this.TableDescs[0].D = ByteConverter.StringToUnmanaged("FIELDS", this.unicodeFlag);
				this.TableDescs[0].d = (uint)"FIELDS".Length;
				this.TableDescs[0].B = 0U;
				this.TableDescs[0].R = (uint)this.m(80);
				this.TableDescs[0].M = handle;
				this.TableDescs[0].emn = 0;
				this.TableDescs[0].I = 0;
				this.TableDescs[1].D = IntPtr.Zero;
				string text = null;
				this.TraceCallStart("CheckTableStructureIsLineType", "RFC_GET_STRUCTURE_DEFINITION", 0);
				long num = 0L;
				bool flag2 = this.GetSelectedRow();
				if (flag2)
				{
					num = RfcClient.S();
				}
				// A failed RFC_GET_STRUCTURE_DEFINITION call throws 802 carrying text, and
				// AddParameterTable takes that code as the signal to use the nametab query.
				RfcClient.RfcResult callResult = this.b(this.ConnectionHandle, "RFC_GET_STRUCTURE_DEFINITION", ref this.ImportDescs, ref this.ExportDescs, ref this.TableDescs, ref text);
				bool flag3 = this.GetSelectedRow();
				if (flag3)
				{
					num = RfcClient.S() - num;
					this.U("Classic RFC Invoke Function ", "RFC_GET_STRUCTURE_DEFINITION", num);
				}
				this.TraceCallStart("CheckTableStructureIsLineType", "RFC_GET_STRUCTURE_DEFINITION", 1);
				bool flag4 = callResult != 0;
				if (flag4)
				{
					Segment message = new Segment();
					message.J("Error retrieving table structure: ");
					message.I(text);
					throw this.CreateClassicError(802, message.R());
				}
				// Outside NonUnicodeMode only the first FIELDS row is examined. If its type
				// character, at offset 76 or 136 depending on unicodeFlag, is L, then m(30) bytes
				// starting at offset m(30) become the line-type name written into j and the result
				// is true; otherwise it is false. No columns are added on this branch.
				bool flag5 = !this.NonUnicodeMode;
				if (flag5)
				{
					IntPtr row = this.XU(this.TableDescs[0].M, 1u);
					bool flag6 = row == IntPtr.Zero;
					if (flag6)
					{
						return false;
					}
					char c;
					if (!this.unicodeFlag)
					{
						c = ByteConverter.ReadCharFromPointer(row, 76, false);
					}
					else
					{
						c = ByteConverter.ReadCharFromPointer(row, 136, false);
					}
					bool flag7 = c != 'L';
					if (flag7)
					{
						return false;
					}
					int num2 = this.m(30);
					int num3 = this.m(30);
					byte[] array = new byte[num3];
					for (int i = 0; i < num3; i++)
					{
						array[i] = Marshal.ReadByte(row, i + num2);
					}
					j.J(ByteConverter.BytesToString(array, 0, array.Length, this.unicodeFlag));
					j.U();
					result = true;
				}
				else
				{
					// In NonUnicodeMode the TABLENGTH value becomes the line length, and every
					// FIELDS row not typed L becomes a column, read at offsets that shift with
					// unicodeFlag. The result stays false, so no line-type name is used.
					int num6 = Marshal.ReadInt32(this.ExportDescs[0].eml);
					z.SetLineLength(num6);
					uint num7 = 1u;
					while (true)
					{
						IntPtr row2 = this.XU(this.TableDescs[0].M, num7++);
						bool flag8 = row2 == IntPtr.Zero;
						if (flag8)
						{
							break;
						}
						Segment fieldName = new Segment();
						fieldName.J(ByteConverter.ReadStringFromPointer(row2, this.m(30), this.m(30), this.unicodeFlag));
						fieldName.U();
						int num8 = ByteConverter.ReadIntFromPointer(row2, this.unicodeFlag ? 124 : 64, this.IntType, this.unicodeFlag);
						int num9 = ByteConverter.ReadIntFromPointer(row2, this.unicodeFlag ? 128 : 68, this.IntType, this.unicodeFlag);
						int num10 = ByteConverter.ReadIntFromPointer(row2, this.unicodeFlag ? 132 : 72, this.IntType, this.unicodeFlag);
						char ntype = ByteConverter.ReadCharFromPointer(row2, this.unicodeFlag ? 136 : 76, this.unicodeFlag);
						bool flag9 = ntype == 'L';
						if (flag9)
						{
							continue;
						}
						this.LogStructureParse(h, fieldName.R(), num8, num9, num10, ntype);
						z.AddColumnDefinition(fieldName.R(), num8, num9, num10, ntype, "");
					}
				}
			}
			finally
			{
				// Frees only the blocks this method allocated, then deletes the FIELDS handle
				// through tI and frees its name; the early returns inside try pass through here
				// too.
				bool flag13 = this.ImportDescs[0].eml != IntPtr.Zero;
				if (flag13)
				{
					Marshal.FreeCoTaskMem(this.ImportDescs[0].eml);
				}
				bool flag14 = this.ImportDescs[0].D != IntPtr.Zero;
				if (flag14)
				{
					Marshal.FreeCoTaskMem(this.ImportDescs[0].D);
				}
				bool flag15 = this.ImportDescs[1].eml != IntPtr.Zero;
				if (flag15)
				{
					Marshal.FreeCoTaskMem(this.ImportDescs[1].eml);
				}
				bool flag16 = this.ImportDescs[1].D != IntPtr.Zero;
				if (flag16)
				{
					Marshal.FreeCoTaskMem(this.ImportDescs[1].D);
				}
				bool flag17 = this.ExportDescs[0].eml != IntPtr.Zero;
				if (flag17)
				{
					Marshal.FreeCoTaskMem(this.ExportDescs[0].eml);
				}
				bool flag18 = this.ExportDescs[0].D != IntPtr.Zero;
				if (flag18)
				{
					Marshal.FreeCoTaskMem(this.ExportDescs[0].D);
				}
				this.ExportDescs[0].eml = IntPtr.Zero;
				this.ExportDescs[0].D = IntPtr.Zero;
				this.ImportDescs[0].eml = IntPtr.Zero;
				this.ImportDescs[0].D = IntPtr.Zero;
				this.ImportDescs[1].eml = IntPtr.Zero;
				this.ImportDescs[1].D = IntPtr.Zero;
				this.tI(this.TableDescs[0].M);
				this.TableDescs[0].M = IntPtr.Zero;
				Marshal.FreeCoTaskMem(this.TableDescs[0].D);
				this.TableDescs[0].D = IntPtr.Zero;
			}
			return result;
		}

		private void ConnectClassic()
		{
			Segment connectionString = new Segment();
			base.GetConnectionSettings();
			base.GetCurrentRowCount();
			// Pushes the stored timeout with j true, before any handle exists.
			this.SetTimeout(this.timeout, true);
			// Returns without doing anything more when a handle is already open.
			bool flag = this.ConnectionHandle != IntPtr.Zero;
			if (!flag)
			{
				this.FindSegmentPath("Start connecting to server using Classic RFC SDK.");
				this.ConnectionSettings.BuildDefaultConnectionString(connectionString);
				RfcNative.RecordHeader header = default(RfcNative.RecordHeader);
				header.emj = null;
				header.M = null;
				header.D = 0;
				// XF opens the connection from the built string; a zero handle throws 805 with the
				// native error detail.
				this.ConnectionHandle = this.XF(connectionString.R(), ref header);
				bool flag2 = this.ConnectionHandle == IntPtr.Zero;
				if (flag2)
				{
					throw this.CreateRfcException(805, "Unable to connect to SAP system", ref header);
				}
				this.FindSegmentPath("RfcOpenEx is done.");
				// Saves the current TransactionMode so the probes below can run as direct calls
				// and the mode can be restored afterwards.
				int num = this.GetTransactionMode();
				// The Unicode check runs only with unicodeFlag: SLDAG_CHECK_FOR_UNICODE is loaded
				// and called. The first export field's level is set to 1, and MarshalParameter
				// reads the level when sizing receive buffers. Any failure disconnects before the
				// exception is rethrown.
				bool flag3 = this.unicodeFlag;
				if (flag3)
				{
					this.FindSegmentPath("Start checking if server is unicode.");
					bool flag4 = false;
					try
					{
						this.GetFunctionInfo("SLDAG_CHECK_FOR_UNICODE", false);
						bool flag5 = this.ExportParameters.p() > 0;
						if (flag5)
						{
							RfcTableField field = (RfcTableField)this.ExportParameters.F(0);
							field.SetLevel(1);
						}
						this.SetTransactionMode(0);
						this.InvokeFunction("SLDAG_CHECK_FOR_UNICODE", false, false);
						this.FindSegmentPath("Invoking SLDAG_CHECK_FOR_UNICODE function done.");
					}
					catch (Exception ex)
					{
						Exception e = ex;
						this.Disconnect();
						throw e;
					}
					this.SetTransactionMode(num);
					// Only an export value of exactly 1 counts as Unicode. The probe's lists and
					// tables are cleared either way, and any other answer closes the connection
					// and throws 813.
					bool flag6 = this.ExportParameters.p() > 0;
					if (flag6)
					{
						RfcTableField field2 = (RfcTableField)this.ExportParameters.F(0);
						bool flag7 = field2.Content.wf().Equals("1");
						if (flag7)
						{
							flag4 = true;
						}
						else
						{
							flag4 = false;
						}
						this.ExportParameters.Clear();
						this.ImportParameters.Clear();
						this.Tables.Clear();
						bool flag8 = !flag4 && this.unicodeFlag;
						if (flag8)
						{
							this.Disconnect();
							throw new DataException(813, "The target server does not support Unicode, please use a non-Unicode library instead.");
						}
						this.FindSegmentPath("Checking if server is unicode done.");
					}
				}
				// IntType 0 or 1 counts as already configured. Any other value, including the
				// initial -1, triggers RetrieveServerIntType, and a failure there disconnects and
				// throws 816, asking for manual configuration.
				bool flag9 = this.IntType == 0 || this.IntType == 1;
				if (!flag9)
				{
					this.FindSegmentPath("Start getting server endian type.");
					try
					{
						this.RetrieveServerIntType();
					}
					catch (Exception)
					{
						this.Disconnect();
						throw new DataException(816, "Can't get the target server int type, please set the IntType config manually.");
					}
					this.SetTransactionMode(num);
					this.FindSegmentPath("Get server endian type done.");
					this.ExportParameters.Clear();
					this.ImportParameters.Clear();
					this.Tables.Clear();
				}
			}
		}

		private void FetchSsoTicket()
		{
			Segment connectionString = new Segment();
			base.GetConnectionSettings();
			base.GetCurrentRowCount();
			this.SetTimeout(this.timeout, true);
			// Throws 806 when a handle is already open, because this method opens and closes a
			// handle of its own.
			bool flag = this.ConnectionHandle != IntPtr.Zero;
			if (flag)
			{
				throw new DataException(806, "Already connected.");
			}
			// BuildConnectionString receives true here, unlike the default string ConnectClassic
			// builds.
			this.ConnectionSettings.BuildConnectionString(connectionString, true);
			RfcNative.RecordHeader header = default(RfcNative.RecordHeader);
			header.emj = null;
			header.M = null;
			header.D = 0;
			this.ConnectionHandle = this.XF(connectionString.R(), ref header);
			bool flag2 = this.ConnectionHandle == IntPtr.Zero;
			if (flag2)
			{
				throw this.CreateRfcException(805, "Unable to connect to SAP system", ref header);
			}
			DataException ex = null;
			// XV writes into a StringBuilder with capacity 2048; on a 0 result its text becomes
			// the settings' ticket.
			StringBuilder stringBuilder = new StringBuilder(2048);
			RfcClient.RfcResult callResult = this.XV(this.ConnectionHandle, stringBuilder);
			bool flag3 = callResult == 0;
			if (flag3)
			{
				this.ConnectionSettings.SetMySapSso2Ticket(stringBuilder.ToString());
			}
			else
			{
				// The error is built before tm releases the handle and thrown only afterwards, so
				// the handle is released on both outcomes.
				ex = this.CreateClassicError(802, "Error retrieving attributes");
			}
			this.tm(this.ConnectionHandle);
			this.ConnectionHandle = IntPtr.Zero;
			bool flag4 = ex != null;
			if (flag4)
			{
				throw ex;
			}
		}

		private int GetClassicAttributes()
		{
			bool flag = this.ConnectionHandle == IntPtr.Zero;
			if (flag)
			{
				throw new DataException(807, "Not connected to SAP system.");
			}
			this.FindSegmentPath("Start getting attributes using Classic RFC SDK.");
			this.SystemInfo.N();
			RfcNative.DataRecord record = default(RfcNative.DataRecord);
			this.ClearSystemInfo(ref record);
			// XP's result is kept in num and checked only after every field has been copied into
			// SystemInfo. A failed call therefore still overwrites the attributes with the
			// record's contents before 802 is thrown.
			int num = this.XP(this.ConnectionHandle, ref record);
			char[] array = new char[1];
			// Each char array becomes a string with trailing NULs trimmed; two fields go through
			// RfcClient.V, and the flag passed to W is true for X or 1.
			this.SystemInfo.t(new string(record.b).TrimEnd(array));
			this.SystemInfo.k(new string(record.D).TrimEnd(array));
			this.SystemInfo.c(new string(record.M).TrimEnd(array));
			this.SystemInfo.l(new string(record.I).TrimEnd(array));
			this.SystemInfo.N(new string(record.A).TrimEnd(array));
			this.SystemInfo.D(RfcClient.V(new string(record.g).TrimEnd(array)));
			this.SystemInfo.X(new string(record.U).TrimEnd(array));
			this.SystemInfo.W(record.X == 'X' || record.X == '1');
			this.SystemInfo.ul(new string(record.s).TrimEnd(array));
			this.SystemInfo.uN(new string(record.Q).TrimEnd(array));
			this.SystemInfo.uD(new string(record.K).TrimEnd(array));
			this.SystemInfo.uX(new string(record.Y).TrimEnd(array));
			this.SystemInfo.uW(new string(record.N).TrimEnd(array));
			this.SystemInfo.uE(new string(record.v).TrimEnd(array));
			this.SystemInfo.um(new string(record.J).TrimEnd(array));
			this.SystemInfo.kt(new string(record.l).TrimEnd(array));
			this.SystemInfo.ku(new string(record.emi).TrimEnd(array));
			this.SystemInfo.ut(RfcClient.V(new string(record.e).TrimEnd(array)));
			this.SystemInfo.kk(new string(record.O).TrimEnd(array));
			this.SystemInfo.kg(new string(record.H).TrimEnd(array));
			this.SystemInfo.ka(new string(record.F).TrimEnd(array));
			// Single characters map to small numbers. C and S give 1 and 2 and anything else 0;
			// the next two fields map 2, 3, E, R and F to 1 through 5; the last maps O, M and N to
			// 1 through 3.
			switch (record.C)
			{
			case 'C':
				this.SystemInfo.E(1);
				break;
			case 'S':
				this.SystemInfo.E(2);
				break;
			default:
				this.SystemInfo.E(0);
				break;
			}
			switch (record.t)
			{
			case '2':
				this.SystemInfo.uk(1);
				break;
			case '3':
				this.SystemInfo.uk(2);
				break;
			case 'E':
				this.SystemInfo.uk(3);
				break;
			case 'R':
				this.SystemInfo.uk(4);
				break;
			case 'F':
				this.SystemInfo.uk(5);
				break;
			default:
				this.SystemInfo.uk(0);
				break;
			}
			switch (record.E)
			{
			case '2':
				this.SystemInfo.uc(1);
				break;
			case '3':
				this.SystemInfo.uc(2);
				break;
			case 'E':
				this.SystemInfo.uc(3);
				break;
			case 'R':
				this.SystemInfo.uc(4);
				break;
			case 'F':
				this.SystemInfo.uc(5);
				break;
			default:
				this.SystemInfo.uc(0);
				break;
			}
			switch (record.m)
			{
			case 'O':
				this.SystemInfo.m(1);
				break;
			case 'M':
				this.SystemInfo.m(2);
				break;
			case 'N':
				this.SystemInfo.m(3);
				break;
			default:
				this.SystemInfo.m(0);
				break;
			}
			bool flag2 = num != 0;
			if (flag2)
			{
				throw this.CreateClassicError(802, "Error retrieving attributes");
			}
			this.FindSegmentPath("Getting attributes done using Classic RFC SDK.");
			int result = 0;
			return result;
		}

		protected void FillAllParameters(string h, IntPtr j, bool z)
		{
			// z applies only to export fields. Import and changing fields are always passed false,
			// so their values are sent.
			for (int i = 0; i < this.ExportParameters.p(); i++)
			{
				RfcTableField field = (RfcTableField)this.ExportParameters.F(i);
				this.FillParameterValue(field, h, "Export", j, z);
			}
			for (int i = 0; i < this.ImportParameters.p(); i++)
			{
				RfcTableField field = (RfcTableField)this.ImportParameters.F(i);
				this.FillParameterValue(field, h, "Import", j, false);
			}
			for (int i = 0; i < this.ChangingParameters.p(); i++)
			{
				RfcTableField field = (RfcTableField)this.ChangingParameters.F(i);
				this.FillParameterValue(field, h, "Changing", j, false);
			}
			// Only the first TableCount tables are bound as table parameters; tables linked to
			// structure or table-typed fields are bound by FillParameterValue through each field's
			// Index.
			for (int i = 0; i < this.TableCount; i++)
			{
				TableParameterBuilder table = (TableParameterBuilder)this.Tables.F(i);
				table.BindTableParameter(h, "Table", this, j, false, null, true);
			}
		}

		protected void ReadAllParameters(string h, IntPtr j)
		{
			// Every list is read back, but OnParameterData fires for export and changing fields
			// only.
			for (int i = 0; i < this.ExportParameters.p(); i++)
			{
				RfcTableField field = (RfcTableField)this.ExportParameters.F(i);
				this.GetParameterValue(field, h, "Export", j, true);
				this.OnParameterData(field.GetName(), field.GetSize(), field.GetLevel(), field.GetBytes());
			}
			for (int i = 0; i < this.ImportParameters.p(); i++)
			{
				RfcTableField field = (RfcTableField)this.ImportParameters.F(i);
				this.GetParameterValue(field, h, "Import", j, false);
			}
			for (int i = 0; i < this.ChangingParameters.p(); i++)
			{
				RfcTableField field = (RfcTableField)this.ChangingParameters.F(i);
				this.GetParameterValue(field, h, "Changing", j, false);
				this.OnParameterData(field.GetName(), field.GetSize(), field.GetLevel(), field.GetBytes());
			}
			// Table contents are fetched for the first TableCount tables. Each of those holding a
			// native handle then has it set to IntPtr.Zero before InvokeNetWeaverFunction destroys
			// the function handle.
			for (int i = 0; i < this.TableCount; i++)
			{
				TableParameterBuilder table = (TableParameterBuilder)this.Tables.F(i);
				table.FetchTableParameter(h, "Table", this, j, false, true);
			}
			for (int i = 0; i < this.TableCount; i++)
			{
				TableParameterBuilder table = (TableParameterBuilder)this.Tables.F(i);
				bool flag = table.GetNativeHandle() != IntPtr.Zero;
				if (flag)
				{
					table.SetNativeHandle(IntPtr.Zero);
				}
			}
			// Finally the first table and its first row are selected, or -1 when there are none.
			bool flag2 = this.GetTableCount() > 0;
			if (flag2)
			{
				this.SelectedTable = 0;
				this.SelectedRow = ((this.GetCurrentRowCount() > 0) ? 0 : -1);
			}
			else
			{
				this.SelectedTable = -1;
				this.SelectedRow = -1;
			}
		}

		private void ConnectNetWeaver()
		{
			base.GetConnectionSettings();
			base.GetCurrentRowCount();
			this.FindSegmentPath("Start connecting to server using NetWeaver SDK.");
			// The entry count is fixed before the array is filled. 15 covers twelve fixed keys
			// plus mysapsso2, user and passwd; a certificate replaces those three with x509cert
			// for 13; SNC adds five keys, and a QOP other than -1 adds one more. Example:
			// certificate, SNC and QOP 3 give 19 entries, with snc_qop at index 18.
			int num = 15;
			bool flag = this.ConnectionSettings.GetCertificate().Length > 0;
			if (flag)
			{
				num = 13;
			}
			bool flag2 = this.ConnectionSettings.IsSncEnabled();
			if (flag2)
			{
				num += 5;
				bool flag3 = this.ConnectionSettings.GetSncQop() != -1;
				if (flag3)
				{
					num++;
				}
			}
			// Each entry pairs a key in T with its value in w; indices 0 to 11 are the same in
			// every case.
			RfcNative.RfcConnectionParam[] array = new RfcNative.RfcConnectionParam[num];
			array[0].T = "type";
			array[0].w = "3";
			array[1].T = "client";
			array[1].w = this.ConnectionSettings.GetClient();
			array[2].T = "lang";
			array[2].w = this.ConnectionSettings.GetLanguage();
			array[3].T = "dest";
			array[3].w = this.ConnectionSettings.GetDestination();
			array[4].T = "gwhost";
			array[4].w = this.ConnectionSettings.GetGwHost();
			array[5].T = "gwserv";
			array[5].w = this.ConnectionSettings.GetGwService();
			array[6].T = "ashost";
			array[6].w = this.ConnectionSettings.GetAsHost();
			array[7].T = "sysnr";
			array[7].w = this.ConnectionSettings.GetSysNr();
			array[8].T = "mshost";
			array[8].w = this.ConnectionSettings.GetMsHost().ToString();
			array[9].T = "msserv";
			array[9].w = this.ConnectionSettings.GetMsServ().ToString();
			array[10].T = "r3name";
			array[10].w = this.ConnectionSettings.GetSystemName().ToString();
			array[11].T = "group";
			array[11].w = this.ConnectionSettings.GetGroup().ToString();
			int num2 = 12;
			bool flag4 = this.ConnectionSettings.GetCertificate().Length == 0;
			if (flag4)
			{
				array[num2].T = "mysapsso2";
				array[num2].w = this.ConnectionSettings.GetMySapSso2Ticket().ToString();
				num2++;
				array[num2].T = "user";
				array[num2].w = this.ConnectionSettings.GetUser();
				num2++;
				array[num2].T = "passwd";
				array[num2].w = this.ConnectionSettings.GetPassword();
				num2++;
			}
			else
			{
				array[num2].T = "x509cert";
				array[num2].w = this.ConnectionSettings.GetCertificateBody();
				num2++;
			}
			bool flag5 = this.ConnectionSettings.IsSncEnabled();
			if (flag5)
			{
				array[num2].T = "snc_mode";
				array[num2].w = "1";
				num2++;
				array[num2].T = "snc_myname";
				array[num2].w = this.ConnectionSettings.GetSncMyName().ToString();
				num2++;
				array[num2].T = "snc_partnername";
				array[num2].w = this.ConnectionSettings.GetSncPartnerName().ToString();
				num2++;
				array[num2].T = "snc_lib";
				array[num2].w = this.ConnectionSettings.GetSncLib().ToString();
				num2++;
				array[num2].T = "snc_sso";
				array[num2].w = this.ConnectionSettings.GetSncSso().ToString();
				num2++;
				bool flag6 = this.ConnectionSettings.GetSncQop() != -1;
				if (flag6)
				{
					array[num2].T = "snc_qop";
					array[num2].w = this.ConnectionSettings.GetSncQop().ToString();
				}
			}
			// The array is built even when a handle already exists, but the native open runs only
			// when ConnectionHandle is zero. Only errorInfo.i is checked, and a nonzero value
			// throws 805.
			bool flag7 = this.ConnectionHandle != RfcConnection.NullHandle;
			if (!flag7)
			{
				RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
				this.ConnectionHandle = this.GetFunctionHandle(ref array, (uint)num, ref errorInfo);
				bool flag8 = errorInfo.i != 0;
				if (flag8)
				{
					throw this.CreateNetWeaverException(805, "Unable to connect to SAP system", ref errorInfo);
				}
				this.FindSegmentPath("Connected to server using NetWeaver SDK.");
			}
		}

		private void LoadNetWeaverFunctionInterface(string h)
		{
			// Throws 807 when no connection is open.
			bool flag = this.ConnectionHandle == RfcConnection.NullHandle;
			if (flag)
			{
				throw new DataException(807, "Not connected to SAP system.");
			}
			RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
			long num = 0L;
			bool flag2 = this.GetSelectedRow();
			if (flag2)
			{
				num = RfcClient.S();
			}
			// The description handle is kept in FunctionDescHandle for every later
			// InvokeNetWeaverFunction; timing is logged as on the classic path.
			this.FunctionDescHandle = this.GetFunctionDescCall(this.ConnectionHandle, h, ref errorInfo);
			bool flag3 = this.GetSelectedRow();
			if (flag3)
			{
				num = RfcClient.S() - num;
				this.U("NetWeaver RFC Get Function Info ", h, num);
			}
			bool flag4 = errorInfo.i != 0;
			if (flag4)
			{
				throw this.CreateNetWeaverException(802, "Error retrieving function interface.", ref errorInfo);
			}
			// Parsing replaces all parameter lists and tables, and TraceCallEnd then logs what was
			// parsed.
			this.ParseFunctionInterface(this.FunctionDescHandle);
			this.TraceCallEnd("GetFunctionInfo", h, 0);
		}

		protected void ParseFunctionInterface(IntPtr h)
		{
			// Every list, every table and TableCount are cleared, so nothing from an earlier
			// interface survives.
			this.ImportParameters.Clear();
			this.ExportParameters.Clear();
			this.ChangingParameters.Clear();
			this.Tables.Clear();
			this.TableCount = 0;
			uint num = 0u;
			RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
			RfcClient.RfcReturnCode returnCode = this.GetParameterCountCall(h, ref num, ref errorInfo);
			bool flag = returnCode != 0 || errorInfo.i != 0;
			if (flag)
			{
				throw this.CreateNetWeaverException(802, "Error retrieving function interface.", ref errorInfo);
			}
			Dictionary<int, uint> exportTables = new Dictionary<int, uint>();
			Dictionary<int, uint> importTables = new Dictionary<int, uint>();
			Dictionary<int, uint> changingTables = new Dictionary<int, uint>();
			Dictionary<int, uint> exportStructures = new Dictionary<int, uint>();
			Dictionary<int, uint> importStructures = new Dictionary<int, uint>();
			Dictionary<int, uint> changingStructures = new Dictionary<int, uint>();
			// Each descriptor is fetched by index. TABLES parameters become tables at once and
			// raise TableCount. Import, export and changing parameters go into their lists, and
			// those of structure or table type are also recorded as list position mapped to
			// descriptor index.
			for (uint num2 = 0u; num2 < num; num2 += 1u)
			{
				RfcNative.RfcFieldDesc desc = default(RfcNative.RfcFieldDesc);
				returnCode = this.GetParameterDescByIndexCall(h, num2, ref desc, ref errorInfo);
				bool flag2 = returnCode != 0 || errorInfo.i != 0;
				if (flag2)
				{
					throw this.CreateNetWeaverException(802, "Error retrieving function interface.", ref errorInfo);
				}
				// Names and type texts are fixed char arrays, trimmed of NULs at both ends.
				string text = new string(desc.t).Trim(new char[1]);
				string text2 = new string(desc.k).Trim(new char[1]);
				uint d = desc.D;
				uint w = desc.w;
				int typeCode = (int)desc.V;
				bool flag3 = desc.x == RfcNative.RfcFieldKind.SAPRFC_TABLES;
				if (flag3)
				{
					this.AddTableFromDesc(desc, true);
					this.TableCount++;
				}
				else
				{
					bool flag4 = desc.x == RfcNative.RfcFieldKind.SAPRFC_IMPORT;
					if (flag4)
					{
						this.AddImportParameter(text, "", "", typeCode, (int)d, (int)w, text2, StringUtil2.uD(desc.a.ToString(), true));
					}
					else
					{
						bool flag5 = desc.x == RfcNative.RfcFieldKind.SAPRFC_EXPORT;
						if (flag5)
						{
							this.AddExportParameter(text, "", "", typeCode, (int)d, (int)w, text2, StringUtil2.uD(desc.a.ToString(), true));
						}
						else
						{
							bool flag6 = desc.x == RfcNative.RfcFieldKind.SAPRFC_CHANGING;
							if (!flag6)
							{
								// Any kind other than the four handled ones throws -1.
								throw new DataException(-1, "Got a non-table type parameter in the table parameter.");
							}
							this.AddChangingParameter(text, "", "", typeCode, (int)d, (int)w, text2, StringUtil2.uD(desc.a.ToString(), true));
						}
					}
					bool flag7 = desc.V == RfcNative.RfcDataType.RFCTYPE_STRUCTURE;
					if (flag7)
					{
						bool flag8 = desc.x == RfcNative.RfcFieldKind.SAPRFC_IMPORT;
						if (flag8)
						{
							importStructures.Add(this.ImportParameters.p() - 1, num2);
						}
						else
						{
							bool flag9 = desc.x == RfcNative.RfcFieldKind.SAPRFC_EXPORT;
							if (flag9)
							{
								exportStructures.Add(this.ExportParameters.p() - 1, num2);
							}
							else
							{
								bool flag10 = desc.x == RfcNative.RfcFieldKind.SAPRFC_CHANGING;
								if (!flag10)
								{
									throw new DataException(-1, "Got a structure type parameter in the table parameter.");
								}
								changingStructures.Add(this.ChangingParameters.p() - 1, num2);
							}
						}
					}
					bool flag11 = desc.V == RfcNative.RfcDataType.RFCTYPE_TABLE;
					if (flag11)
					{
						bool flag12 = desc.x == RfcNative.RfcFieldKind.SAPRFC_IMPORT;
						if (flag12)
						{
							importTables.Add(this.ImportParameters.p() - 1, num2);
						}
						else
						{
							bool flag13 = desc.x == RfcNative.RfcFieldKind.SAPRFC_EXPORT;
							if (flag13)
							{
								exportTables.Add(this.ExportParameters.p() - 1, num2);
							}
							else
							{
								bool flag14 = desc.x == RfcNative.RfcFieldKind.SAPRFC_CHANGING;
								if (!flag14)
								{
									throw new DataException(-1, "Table type parameter parsing error.");
								}
								changingTables.Add(this.ChangingParameters.p() - 1, num2);
							}
						}
					}
				}
			}
			// Backing tables are added after the loop, so all TABLES parameters occupy the first
			// TableCount slots; structures come before table types, and export before import
			// before changing. Example: a TABLES parameter T1 and an import structure S at
			// descriptor 1 give T1 at index 0, TableCount 1, and S's table at index 1, linked from
			// import field 0.
			this.AddNestedTables(h, exportStructures, this.ExportParameters, false);
			this.AddNestedTables(h, importStructures, this.ImportParameters, false);
			this.AddNestedTables(h, changingStructures, this.ChangingParameters, false);
			this.AddNestedTables(h, exportTables, this.ExportParameters, true);
			this.AddNestedTables(h, importTables, this.ImportParameters, true);
			this.AddNestedTables(h, changingTables, this.ChangingParameters, true);
		}

		/// <summary>
		/// For each recorded entry the descriptor is fetched again by its index and a table is
		/// created from it, with ae deciding whether it is a table or a structure. The field at the
		/// recorded list position is then linked to the new table through SetIndex, and
		/// SetDescription receives the table's data type name.
		/// </summary>
		private void AddNestedTables(IntPtr h, Dictionary<int, uint> j, RowValues z, bool ae)
		{
			RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
			foreach (KeyValuePair<int, uint> keyValuePair in j)
			{
				int key = keyValuePair.Key;
				uint value = keyValuePair.Value;
				RfcNative.RfcFieldDesc desc = default(RfcNative.RfcFieldDesc);
				RfcClient.RfcReturnCode returnCode = this.GetParameterDescByIndexCall(h, value, ref desc, ref errorInfo);
				bool flag = returnCode != 0 || errorInfo.i != 0;
				if (flag)
				{
					throw this.CreateNetWeaverException(802, "Error retrieving function interface.", ref errorInfo);
				}
				this.AddTableFromDesc(desc, ae);
				int num = this.Tables.p() - 1;
				RfcTableField field = (RfcTableField)z.F(key);
				TableParameterBuilder table = (TableParameterBuilder)this.Tables.F(num);
				field.SetIndex(num);
				field.SetDescription(table.GetDataTypeName());
			}
		}

		/// <summary>
		/// Takes the name, length, type handle and type name from the descriptor. binaryAsString
		/// comes from StringUtil2.uD applied to the text of field a, with default true, and
		/// CreateTable passes it to SetKeepNulls.
		/// </summary>
		private void AddTableFromDesc(RfcNative.RfcFieldDesc h, bool j)
		{
			string tableName = new string(h.t).Trim(new char[1]);
			uint length = h.w;
			IntPtr typeHandle = h.i;
			bool flag = j;
			bool binaryAsString = StringUtil2.uD(h.a.ToString(), true);
			string typeName = new string(h.k).Trim(new char[1]);
			this.CreateTable(tableName, (int)length, typeHandle, flag, binaryAsString, typeName);
		}

		/// <summary>
		/// Public shortcut with keep-nulls off and an empty parameter name.
		/// </summary>
		public void AddTable(string h, int j, IntPtr z, bool ae)
		{
			this.CreateTable(h, j, z, ae, false, "");
		}

		public void CreateTable(string h, int j, IntPtr z, bool ae, bool af, string ag)
		{
			TableParameterBuilder table = new TableParameterBuilder();
			table.SetBinaryAsString(true);
			table.SetUseRowCache(false);
			table.SetTableName(h);
			table.SetParameterName(ag);
			table.SetLineLength(j);
			table.SetKeepNulls(af);
			// value is a string of 31 NUL characters handed to GetTypeNameCall; after a successful
			// call the NUL-trimmed value becomes the data type name.
			string value = new string(new char[31]);
			RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
			RfcClient.RfcReturnCode returnCode = this.GetTypeNameCall(z, value, ref errorInfo);
			bool flag = returnCode != 0 || errorInfo.i != 0;
			if (flag)
			{
				throw this.CreateNetWeaverException(802, "Error retrieving table type name.", ref errorInfo);
			}
			table.SetDataTypeName(value.Trim(new char[1]));
			// Columns come from the type handle z. When ae is false, which AddNestedTables uses
			// for structures, the table gets EnsureRowCount(1) before it is added.
			this.AddTableColumns(table, z);
			bool flag2 = !ae;
			if (flag2)
			{
				table.EnsureRowCount(1);
			}
			this.Tables.p(table);
		}

		private void AddTableColumns(TableParameterBuilder h, IntPtr j)
		{
			RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
			uint num = 0u;
			RfcClient.RfcReturnCode returnCode = this.GetFieldCountCall(j, ref num, ref errorInfo);
			bool flag = returnCode != 0 || errorInfo.i != 0;
			if (flag)
			{
				throw this.CreateNetWeaverException(802, "Error retrieving table field count.", ref errorInfo);
			}
			// Fields are read by index from 0 up to the count minus one, and each becomes a column
			// through AddColumnDetails with its type code, position, offset and length.
			for (uint num2 = 0u; num2 < num; num2 += 1u)
			{
				RfcNative.RfcFieldInfo fieldInfo = default(RfcNative.RfcFieldInfo);
				returnCode = this.GetFieldDescByIndexCall(j, num2, ref fieldInfo, ref errorInfo);
				bool flag2 = returnCode != 0 || errorInfo.i != 0;
				if (flag2)
				{
					throw this.CreateNetWeaverException(802, "Error retrieving function interface.", ref errorInfo);
				}
				string name = new string(fieldInfo.t).Trim(new char[1]);
				int length = (int)fieldInfo.U;
				int position = (int)fieldInfo.emp;
				int offset = (int)fieldInfo.N;
				int num3 = (int)fieldInfo.C;
				h.AddColumnDetails(name, num3, position, offset, length, "", "");
			}
		}

		private int GetNetWeaverAttributes()
		{
			bool flag = this.ConnectionHandle == RfcConnection.NullHandle;
			if (flag)
			{
				throw new DataException(807, "Not connected to SAP system.");
			}
			this.FindSegmentPath("Start get attributes using NetWeaver SDK.");
			this.SystemInfo.N();
			RfcNative.RfcAttributesStruct attributes = default(RfcNative.RfcAttributesStruct);
			RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
			RfcClient.RfcReturnCode returnCode = 0;
			// Here the result is checked before SystemInfo is filled, so a failure leaves
			// SystemInfo as N() left it.
			returnCode = this.InvokeConnectionCall(this.ConnectionHandle, ref attributes, ref errorInfo);
			bool flag2 = returnCode != 0 || errorInfo.i != 0;
			if (flag2)
			{
				throw this.CreateNetWeaverException(802, "Error retrieving attributes.", ref errorInfo);
			}
			char[] array = new char[1];
			this.SystemInfo.t(new string(attributes.a).TrimEnd(array));
			this.SystemInfo.k(new string(attributes.i).TrimEnd(array));
			this.SystemInfo.c(new string(attributes.S).TrimEnd(array));
			this.SystemInfo.l(new string(attributes.c).TrimEnd(array));
			this.SystemInfo.N(new string(attributes.Y).TrimEnd(array));
			this.SystemInfo.D(RfcClient.V(new string(attributes.k).TrimEnd(array)));
			this.SystemInfo.X(new string(attributes.J).TrimEnd(array));
			// The flag is true unless the first char of w is 0. The code mappings match
			// GetClassicAttributes, except that the last one is always 0.
			this.SystemInfo.W(attributes.w[0] != '0');
			this.SystemInfo.ul(new string(attributes.f).TrimEnd(array));
			this.SystemInfo.uN(new string(attributes.n).TrimEnd(array));
			this.SystemInfo.uD(new string(attributes.m).TrimEnd(array));
			this.SystemInfo.uX(new string(attributes.T).TrimEnd(array));
			this.SystemInfo.uW(new string(attributes.Q).TrimEnd(array));
			this.SystemInfo.uE(new string(attributes.H).TrimEnd(array));
			this.SystemInfo.um(new string(attributes.U).TrimEnd(array));
			this.SystemInfo.kt(new string(attributes.D).TrimEnd(array));
			this.SystemInfo.kg(new string(attributes.R).TrimEnd(array));
			this.SystemInfo.ka(new string(attributes.B).TrimEnd(array));
			switch (attributes.X[0])
			{
			case 'C':
				this.SystemInfo.E(1);
				break;
			case 'S':
				this.SystemInfo.E(2);
				break;
			default:
				this.SystemInfo.E(0);
				break;
			}
			switch (attributes.l[0])
			{
			case '2':
				this.SystemInfo.uk(1);
				break;
			case '3':
				this.SystemInfo.uk(2);
				break;
			case 'E':
				this.SystemInfo.uk(3);
				break;
			case 'R':
				this.SystemInfo.uk(4);
				break;
			case 'F':
				this.SystemInfo.uk(5);
				break;
			default:
				this.SystemInfo.uk(0);
				break;
			}
			switch (attributes.P[0])
			{
			case '2':
				this.SystemInfo.uc(1);
				break;
			case '3':
				this.SystemInfo.uc(2);
				break;
			case 'E':
				this.SystemInfo.uc(3);
				break;
			case 'R':
				this.SystemInfo.uc(4);
				break;
			case 'F':
				this.SystemInfo.uc(5);
				break;
			default:
				this.SystemInfo.uc(0);
				break;
			}
			this.SystemInfo.m(0);
			this.FindSegmentPath("Get attributes is done using NetWeaver SDK.");
			int result = 0;
			return result;
		}

		public void MarshalParameter(RfcTableField h, ref RfcNative.EntryHeader j, bool z, bool ae)
		{
			// Any name or value block the entry still holds is freed first, so the entry can be
			// refilled.
			bool flag = j.D != IntPtr.Zero;
			if (flag)
			{
				Marshal.FreeCoTaskMem(j.D);
			}
			bool flag2 = j.eml != IntPtr.Zero;
			if (flag2)
			{
				Marshal.FreeCoTaskMem(j.eml);
			}
			j.D = ByteConverter.StringToUnmanaged(h.Name, ae);
			j.emk = (uint)h.Name.Length;
			// The type code comes from the field's Size, except that 17 is sent as 4.
			bool flag3 = h.Size == 17;
			if (flag3)
			{
				j.M = 4u;
			}
			else
			{
				j.M = (uint)h.Size;
			}
			// z true prepares a receive buffer and clears the field's content first; z false
			// copies the field's value out.
			bool flag4 = z;
			if (flag4)
			{
				h.Content.wx();
				// num, the allocation size, defaults to 1024 bytes, while I, the declared length,
				// depends on the type. Example: type 8 declares 4 bytes inside a 1024-byte block.
				int num = 1024;
				switch (h.Size)
				{
				case 1:
					j.I = 8u;
					break;
				case 3:
					j.I = 6u;
					break;
				case 8:
					j.I = 4u;
					break;
				case 9:
					j.I = 2u;
					break;
				case 10:
					j.I = 1u;
					break;
				case 7:
					j.I = 8u;
					break;
				case 2:
					j.I = (uint)h.Level;
					break;
				// Types 0, 6 and 17 use the field's level, doubled when ae is set. Level 10 gives
				// 20 bytes with Unicode and 10 without, and the block has the same size.
				case 0:
				case 6:
				case 17:
				{
					int num2 = ae ? (h.Level * 2) : h.Level;
					j.I = (uint)num2;
					num = num2;
					break;
				}
				case 5:
				case 28:
				case 29:
				{
					bool flag5 = h.Size == 5;
					if (flag5)
					{
						j.M = 28u;
					}
					j.I = 0u;
					j.emm = IntPtr.Zero;
					j.eml = Marshal.AllocCoTaskMem(IntPtr.Size);
					Marshal.WriteIntPtr(j.eml, j.emm);
					break;
				}
				// Type 30 gets an empty RfcLargeBuffer, passed through XM with 0 and then copied
				// into a block of its own size.
				case 30:
				{
					RfcNative.RfcLargeBuffer buffer = default(RfcNative.RfcLargeBuffer);
					buffer.d = 0;
					buffer.emo = IntPtr.Zero;
					this.XM(ref buffer, 0);
					j.emm = IntPtr.Zero;
					j.I = (uint)Marshal.SizeOf(typeof(RfcNative.RfcLargeBuffer));
					j.eml = Marshal.AllocCoTaskMem((int)j.I);
					Marshal.StructureToPtr<RfcNative.RfcLargeBuffer>(buffer, j.eml, true);
					break;
				}
				default:
				{
					bool flag6 = h.Level > 1024;
					if (flag6)
					{
						j.I = (uint)h.Level;
						num = h.Level;
					}
					else
					{
						j.I = 1024u;
					}
					break;
				}
				}
				// The generic block of num bytes is allocated only for types that did not set up
				// eml above.
				bool flag7 = h.Size != 29 && h.Size != 28 && h.Size != 5 && h.Size != 30;
				if (flag7)
				{
					j.eml = Marshal.AllocCoTaskMem(num);
				}
			}
			else
			{
				// Send side: for type 1, content whose ww() exceeds 8 goes through D(8), and for
				// type 3 the limit is 6, before encoding.
				bool flag8 = h.Size == 1 && h.Content.ww() > 8;
				if (flag8)
				{
					h.Content.D(8);
				}
				bool flag9 = h.Size == 3 && h.Content.ww() > 6;
				if (flag9)
				{
					h.Content.D(6);
				}
				// Integer types are written in the widths the receive side reads: 2 bytes for 9, 1
				// for 10 and 4 for 8, all taken from Content.wB().
				switch (h.Size)
				{
				case 9:
					j.eml = Marshal.AllocCoTaskMem(2);
					Marshal.WriteInt16(j.eml, (short)h.Content.wB());
					j.I = 2u;
					break;
				case 10:
					j.eml = Marshal.AllocCoTaskMem(1);
					Marshal.WriteByte(j.eml, (byte)h.Content.wB());
					j.I = 1u;
					break;
				case 8:
					j.eml = Marshal.AllocCoTaskMem(4);
					Marshal.WriteInt32(j.eml, h.Content.wB());
					j.I = 4u;
					break;
				// Type 7 parses the content as a double; text that does not parse sends 0.0
				// instead of failing.
				case 7:
				{
					j.eml = Marshal.AllocCoTaskMem(8);
					double[] array6 = new double[1];
					try
					{
						array6[0] = double.Parse(h.Content.wf());
					}
					catch (Exception)
					{
						array6[0] = 0.0;
					}
					Marshal.Copy(array6, 0, j.eml, 1);
					j.I = 8u;
					break;
				}
				// Type 2 applies k("0") when ww() is 0 and D(level) when ww() exceeds the level.
				// UN then converts the encoded text into exactly level bytes using the field's
				// Kind.
				case 2:
				{
					bool flag13 = h.Content.ww() == 0;
					if (flag13)
					{
						h.Content.k("0");
					}
					else
					{
						bool flag14 = h.Content.ww() > h.Level;
						if (flag14)
						{
							h.Content.D(h.Level);
						}
					}
					byte[] array2 = new byte[h.Level];
					byte[] array3 = ByteConverter.StringToBytes(h.Content.wf(), ae);
					this.UN(array3, array3.Length, ref h.Kind, array2, h.Level);
					j.eml = Marshal.AllocCoTaskMem(h.Level);
					j.I = (uint)h.Level;
					Marshal.Copy(array2, 0, j.eml, h.Level);
					break;
				}
				// Types 0, 28 and 29 send the encoded text. For 28 and 29 the data moves to emm
				// and eml becomes a pointer cell holding emm, the shape AppendDescriptorValue and
				// UnmarshalParameter read.
				case 0:
				case 28:
				case 29:
				{
					string s = EncodingHelper.E(h.Content.we());
					byte[] array = ByteConverter.StringToBytes(s, ae);
					j.eml = Marshal.AllocCoTaskMem(array.Length);
					Marshal.Copy(array, 0, j.eml, array.Length);
					j.I = (uint)array.Length;
					bool flag10 = h.Size == 29 || h.Size == 28;
					if (flag10)
					{
						j.emm = j.eml;
						j.eml = Marshal.AllocCoTaskMem(IntPtr.Size);
						Marshal.WriteIntPtr(j.eml, j.emm);
					}
					break;
				}
				// Type 6 is fitted to exactly the level: shorter text gets leading zeros, and
				// longer text keeps its last level characters. With level 5, 42 becomes 00042 and
				// 1234567 becomes 34567.
				case 6:
				{
					string text = EncodingHelper.E(h.Content.we());
					int num2 = h.Level - text.Length;
					bool flag15 = num2 < 0;
					if (flag15)
					{
						text = text.Substring(text.Length - h.Level);
					}
					else
					{
						while (num2-- > 0)
						{
							text = "0" + text;
						}
					}
					byte[] array5 = ByteConverter.StringToBytes(text, ae);
					j.eml = Marshal.AllocCoTaskMem(array5.Length);
					Marshal.Copy(array5, 0, j.eml, array5.Length);
					j.I = (uint)array5.Length;
					break;
				}
				// Type 17 without a linked table sends the raw content; with one, row 0 of that
				// table is rendered by WriteRowText and sent.
				case 17:
				{
					bool flag16 = h.Index == -1;
					if (flag16)
					{
						byte[] raw = h.Content.we();
						j.eml = Marshal.AllocCoTaskMem(raw.Length);
						Marshal.Copy(raw, 0, j.eml, raw.Length);
						j.I = (uint)raw.Length;
					}
					else
					{
						TableParameterBuilder table = this.GetTable(h.Index);
						Segment rowText = new Segment();
						table.WriteRowText(0, rowText, this);
						byte[] array7 = rowText.p();
						j.eml = Marshal.AllocCoTaskMem(array7.Length);
						Marshal.Copy(array7, 0, j.eml, array7.Length);
						j.I = (uint)array7.Length;
					}
					break;
				}
				// Type 5 serialises the linked table with WriteXml and sends it as type 28 behind
				// a pointer cell.
				case 5:
				{
					j.M = 28u;
					TableParameterBuilder table2 = this.GetTable(h.GetIndex());
					Segment xml = new Segment();
					table2.WriteXml(xml, this);
					byte[] array4 = ByteConverter.GetBytesFromBuffer(xml);
					j.emm = Marshal.AllocCoTaskMem(array4.Length);
					Marshal.Copy(array4, 0, j.emm, array4.Length);
					j.I = (uint)array4.Length;
					j.eml = Marshal.AllocCoTaskMem(IntPtr.Size);
					Marshal.WriteIntPtr(j.eml, j.emm);
					break;
				}
				// Type 30 puts the encoded text in emm, or zero for empty text. An RfcLargeBuffer
				// describing it, passed through XM with the length, is copied into eml.
				case 30:
				{
					string s3 = EncodingHelper.E(h.Content.we());
					byte[] array9 = ByteConverter.StringToBytes(s3, ae);
					bool flag17 = array9.Length == 0;
					if (flag17)
					{
						j.emm = IntPtr.Zero;
					}
					else
					{
						j.emm = Marshal.AllocCoTaskMem(array9.Length);
						Marshal.Copy(array9, 0, j.emm, array9.Length);
					}
					RfcNative.RfcLargeBuffer buffer2 = default(RfcNative.RfcLargeBuffer);
					buffer2.emo = j.emm;
					buffer2.d = array9.Length;
					this.XM(ref buffer2, array9.Length);
					j.I = (uint)Marshal.SizeOf(typeof(RfcNative.RfcLargeBuffer));
					j.eml = Marshal.AllocCoTaskMem((int)j.I);
					Marshal.StructureToPtr<RfcNative.RfcLargeBuffer>(buffer2, j.eml, true);
					break;
				}
				// Types 1 and 3 send the encoded text of the content adjusted above.
				case 1:
				case 3:
				{
					string s2 = EncodingHelper.E(h.Content.we());
					byte[] array8 = ByteConverter.StringToBytes(s2, ae);
					j.eml = Marshal.AllocCoTaskMem(array8.Length);
					Marshal.Copy(array8, 0, j.eml, array8.Length);
					j.I = (uint)array8.Length;
					break;
				}
				// Any other type sends the raw content bytes.
				default:
				{
					byte[] array10 = h.Content.we();
					j.eml = Marshal.AllocCoTaskMem(array10.Length);
					Marshal.Copy(array10, 0, j.eml, array10.Length);
					j.I = (uint)array10.Length;
					break;
				}
				}
			}
		}

		public void UnmarshalParameter(RfcTableField h, ref RfcNative.EntryHeader j, bool z)
		{
			// An entry with no name is skipped, and a named entry without a value block throws -1.
			bool flag = j.D == IntPtr.Zero;
			if (!flag)
			{
				bool flag2 = j.eml == IntPtr.Zero;
				if (flag2)
				{
					throw new DataException(-1, "Parameter update error. Null value returned from DLL call.");
				}
				// The field's content is cleared and refilled according to type. Afterwards the
				// name and value blocks are freed and zeroed, while emm is left for
				// FreeDescriptors.
				h.Content.wx();
				switch (h.Size)
				{
				case 8:
				{
					int num = Marshal.ReadInt32(j.eml);
					h.Content.c(num);
					break;
				}
				case 9:
				{
					short value = Marshal.ReadInt16(j.eml);
					h.Content.c(value);
					break;
				}
				case 10:
				{
					int value2 = (int)Marshal.ReadByte(j.eml);
					h.Content.c(value2);
					break;
				}
				case 7:
				{
					double[] array2 = new double[1];
					Marshal.Copy(j.eml, array2, 0, 1);
					h.Content.k(array2[0].ToString());
					break;
				}
				case 0:
				case 1:
				case 3:
				{
					byte[] array = new byte[j.I];
					Marshal.Copy(j.eml, array, 0, (int)j.I);
					string s = ByteConverter.BytesToString(array, 0, (int)j.I, z);
					h.Content.Y(EncodingHelper.W(s.TrimEnd(new char[0])));
					break;
				}
				// Type 2 is converted by UV into a 128-byte text buffer using Kind, then decoded
				// and followed by wa().
				case 2:
				{
					byte[] array = new byte[j.I];
					Marshal.Copy(j.eml, array, 0, (int)j.I);
					byte[] array3 = new byte[128];
					this.UV(array, array.Length, h.Kind, array3, 128);
					h.Content.Y(EncodingHelper.W(ByteConverter.BytesToString(array3, 0, 128, z)));
					h.Content.wa();
					break;
				}
				// Type 6 reads as 0 when the length is zero. Otherwise leading zeros are dropped
				// while more than one char remains, so 00042 becomes 42 and 000 becomes 0.
				case 6:
				{
					bool flag3 = j.I == 0U;
					if (flag3)
					{
						h.Content.k("0");
					}
					else
					{
						byte[] array = new byte[j.I];
						Marshal.Copy(j.eml, array, 0, (int)j.I);
						string text = ByteConverter.BytesToString(array, 0, (int)j.I, z);
						while (text.StartsWith("0") && text.Length > 1)
						{
							text = text.Substring(1);
						}
						h.Content.Y(EncodingHelper.W(text));
					}
					break;
				}
				// Type 17 with a linked table: EnsureRowCount(0) is called, the returned bytes are
				// loaded through SetLastRowData, and OnColumnData fires for each column of that
				// row. Without a link the raw bytes are stored in the field.
				case 17:
				{
					bool flag4 = h.Index != -1;
					if (flag4)
					{
						TableParameterBuilder table = this.GetTable(h.Index);
						byte[] array = new byte[j.I];
						Marshal.Copy(j.eml, array, 0, (int)j.I);
						table.EnsureRowCount(0);
						table.SetLastRowData(array, this);
						RowSet row = table.GetRow(table.GetRowCount() - 1);
						for (int i = 0; i < row.RowCount(); i++)
						{
							this.OnColumnData(table.GetTableName(), row.GetText(i), row.GetInt(i), row.GetColumnType(i), row.GetBlob(i));
						}
					}
					else
					{
						byte[] array = new byte[j.I];
						Marshal.Copy(j.eml, array, 0, (int)j.I);
						h.Content.Y(array);
					}
					break;
				}
				// Types 28 and 29 reach the data through the pointer cell. With z the text is
				// decoded and trimmed of white space; otherwise trailing space bytes are removed.
				case 28:
				case 29:
				{
					byte[] array = new byte[j.I];
					IntPtr source = Marshal.ReadIntPtr(j.eml);
					Marshal.Copy(source, array, 0, (int)j.I);
					bool flag5 = z;
					if (flag5)
					{
						string text2 = ByteConverter.BytesToTrimmedString(array, 0, (int)j.I, z);
						h.Content.Y(EncodingHelper.W(text2.TrimEnd(new char[0])));
					}
					else
					{
						h.Content.Y(ByteConverter.TrimTrailingSpaceBytes(array));
					}
					break;
				}
				// Type 5 decodes the returned text up to its NUL and passes it to the linked
				// table's WriteXPath with IncludeColumnStrings, then raises OnColumnData for every
				// column of every row.
				case 5:
				{
					byte[] array = new byte[j.I];
					IntPtr source2 = Marshal.ReadIntPtr(j.eml);
					Marshal.Copy(source2, array, 0, (int)j.I);
					Segment xml = new Segment();
					xml.J(ByteConverter.BytesToStringTrimNull(array));
					TableParameterBuilder table2 = this.GetTable(h.GetIndex());
					table2.WriteXPath(xml, this.IncludeColumnStrings);
					for (int i = 0; i < table2.GetRowCount(); i++)
					{
						RowSet row2 = table2.GetRow(i);
						for (int k = 0; k < row2.RowCount(); k++)
						{
							this.OnColumnData(table2.GetTableName(), row2.GetText(k), row2.GetInt(k), row2.GetColumnType(k), row2.GetBlob(k));
						}
					}
					break;
				}
				// Type 30 reads an RfcLargeBuffer from eml and takes d bytes from emo, trimmed the
				// same way as 28 and 29.
				case 30:
				{
					RfcNative.RfcLargeBuffer buffer = default(RfcNative.RfcLargeBuffer);
					buffer = (RfcNative.RfcLargeBuffer)Marshal.PtrToStructure(j.eml, typeof(RfcNative.RfcLargeBuffer));
					byte[] array = new byte[buffer.d];
					Marshal.Copy(buffer.emo, array, 0, buffer.d);
					bool flag6 = z;
					if (flag6)
					{
						string text3 = ByteConverter.BytesToTrimmedString(array, 0, buffer.d, z);
						h.Content.Y(EncodingHelper.W(text3.TrimEnd(new char[0])));
					}
					else
					{
						h.Content.Y(ByteConverter.TrimTrailingSpaceBytes(array));
					}
					break;
				}
				default:
				{
					byte[] array = new byte[j.I];
					Marshal.Copy(j.eml, array, 0, (int)j.I);
					h.Content.Y(array);
					break;
				}
				}
				Marshal.FreeCoTaskMem(j.D);
				Marshal.FreeCoTaskMem(j.eml);
				j.D = IntPtr.Zero;
				j.eml = IntPtr.Zero;
			}
		}

		public void FillParameterValue(RfcTableField h, string j, string z, IntPtr ae, bool af)
		{
			// af true only clears the content, which InvokeNetWeaverFunction uses for export
			// fields. Otherwise the value is set on handle ae under the field's name by a setter
			// chosen by type code, and every setter failure throws 802 naming the parameter.
			bool flag = af;
			if (flag)
			{
				h.Content.wx();
			}
			else
			{
				RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
				RfcClient.RfcReturnCode returnCode = 0;
				switch (h.Size)
				{
				case 9:
					returnCode = this.SetInt2Call(j, z, ae, h.Name, (short)h.Content.wB(), ref errorInfo);
					if (returnCode != 0 || errorInfo.i != 0)
					{
						throw this.CreateNetWeaverException(802, "Fill type ptInt2 parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
					}
					break;
				case 10:
					returnCode = this.r(j, z, ae, h.Name, (byte)h.Content.wB(), ref errorInfo);
					if (returnCode != 0 || errorInfo.i != 0)
					{
						throw this.CreateNetWeaverException(802, "Fill type ptInt1 parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
					}
					break;
				case 8:
					returnCode = this.SetIntCall(j, z, ae, h.Name, h.Content.wB(), ref errorInfo);
					if (returnCode != 0 || errorInfo.i != 0)
					{
						throw this.CreateNetWeaverException(802, "Fill type ptInt parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
					}
					break;
				// Types 2 and 7 are both sent as doubles, and unparseable text sends 0.0.
				case 2:
				case 7:
				{
					double number = 0.0;
					try
					{
						number = double.Parse(h.Content.wf());
					}
					catch (Exception)
					{
						number = 0.0;
					}
					returnCode = this.H(j, z, ae, h.Name, number, ref errorInfo);
					if (returnCode != 0 || errorInfo.i != 0)
					{
						throw this.CreateNetWeaverException(802, "Fill parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
					}
					break;
				}
				case 23:
					returnCode = this.t(j, z, ae, h.Name, h.Content.we(), ref errorInfo);
					if (returnCode != 0 || errorInfo.i != 0)
					{
						throw this.CreateNetWeaverException(802, "Fill type ptDecF16 parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
					}
					break;
				case 24:
					returnCode = this.Z(j, z, ae, h.Name, h.Content.we(), ref errorInfo);
					if (returnCode != 0 || errorInfo.i != 0)
					{
						throw this.CreateNetWeaverException(802, "Fill type ptDecF34 parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
					}
					break;
				// Types 5 and 17 bind the linked table instead of a value, passing true as the
				// last argument of BindTableParameter for 5 and false for 17; a field without a
				// link sends nothing.
				case 5:
					if (h.Index != -1)
					{
						TableParameterBuilder table = this.GetTable(h.Index);
						table.BindTableParameter(j, z, this, ae, false, null, true);
					}
					break;
				case 17:
					if (h.Index != -1)
					{
						TableParameterBuilder table2 = this.GetTable(h.Index);
						table2.BindTableParameter(j, z, this, ae, false, null, false);
					}
					break;
				// Type 14 is skipped.
				case 14:
					break;
				// Types 0, 6, 29 and 30 are sent as chars converted with the configured charset.
				// Types 1 and 3 use GetChars, and empty content is sent as eight zeros.
				case 0:
				case 6:
				case 29:
				case 30:
				{
					char[] value = h.GetCharsAs(this.charset);
					returnCode = this.k(j, z, ae, h.Name, value, (uint)value.Length, ref errorInfo);
					if (returnCode != 0 || errorInfo.i != 0)
					{
						throw this.CreateNetWeaverException(802, "Fill parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
					}
					break;
				}
				case 1:
				case 3:
				{
					char[] chars = h.GetChars();
					if (chars.Length == 0)
					{
						chars = "00000000".ToCharArray();
					}
					returnCode = this.k(j, z, ae, h.Name, chars, (uint)chars.Length, ref errorInfo);
					if (returnCode != 0 || errorInfo.i != 0)
					{
						throw this.CreateNetWeaverException(802, "Fill parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
					}
					break;
				}
				// Any other type is sent as raw bytes, with Content.ww() as the length.
				default:
					returnCode = this.g(j, z, ae, h.Name, h.Content.we(), (uint)h.Content.ww(), ref errorInfo);
					if (returnCode != 0 || errorInfo.i != 0)
					{
						throw this.CreateNetWeaverException(802, "Fill parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
					}
					break;
				}
			}
		}

		public void GetParameterValue(RfcTableField h, string j, string z, IntPtr ae, bool af)
		{
			RfcNative.ErrorInfo errorInfo = default(RfcNative.ErrorInfo);
			RfcClient.RfcReturnCode returnCode = 0;
			// Content is cleared first, so a throw below leaves the field without its previous
			// value.
			h.Content.wx();
			switch (h.Size)
			{
			case 8:
			{
				int num3 = 0;
				returnCode = this.V(j, z, ae, h.Name, ref num3, ref errorInfo);
				if (returnCode != 0 || errorInfo.i != 0)
				{
					throw this.CreateNetWeaverException(802, "Get type ptInt parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
				}
				h.Content.c(num3);
				break;
			}
			case 9:
			{
				short value2 = 0;
				returnCode = this.X(j, z, ae, h.Name, ref value2, ref errorInfo);
				if (returnCode != 0 || errorInfo.i != 0)
				{
					throw this.CreateNetWeaverException(802, "Get type ptInt2 parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
				}
				h.Content.c((int)value2);
				break;
			}
			case 10:
			{
				byte value3 = 0;
				returnCode = this.GetInt1Call(j, z, ae, h.Name, ref value3, ref errorInfo);
				if (returnCode != 0 || errorInfo.i != 0)
				{
					throw this.CreateNetWeaverException(802, "Get type ptInt1 parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
				}
				h.Content.c((int)value3);
				break;
			}
			case 2:
			case 7:
			{
				double num2 = 0.0;
				returnCode = this.m(j, z, ae, h.Name, ref num2, ref errorInfo);
				if (returnCode != 0 || errorInfo.i != 0)
				{
					throw this.CreateNetWeaverException(802, "Get parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
				}
				h.Content.k(num2.ToString());
				break;
			}
			// Types 23 and 24 come back as fixed raw buffers of 8 and 16 bytes.
			case 23:
			{
				byte[] array2 = new byte[8];
				returnCode = this.A(j, z, ae, h.Name, array2, ref errorInfo);
				if (returnCode != 0 || errorInfo.i != 0)
				{
					throw this.CreateNetWeaverException(802, "Get parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
				}
				h.Content.Y(array2);
				break;
			}
			case 24:
			{
				byte[] array3 = new byte[16];
				returnCode = this.g(j, z, ae, h.Name, array3, ref errorInfo);
				if (returnCode != 0 || errorInfo.i != 0)
				{
					throw this.CreateNetWeaverException(802, "Get parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
				}
				h.Content.Y(array3);
				break;
			}
			case 5:
				if (h.Index != -1)
				{
					TableParameterBuilder table = this.GetTable(h.Index);
					table.FetchTableParameter(j, z, this, ae, false, true);
				}
				break;
			case 17:
				if (h.Index != -1)
				{
					TableParameterBuilder table2 = this.GetTable(h.Index);
					table2.FetchTableParameter(j, z, this, ae, false, false);
				}
				break;
			case 14:
				break;
			// Type 29 asks for the length first and reads into a buffer one char longer. The chars
			// become bytes through Encoding.Default when StringUtil2.CZ(charset) is true, or
			// through gl with the charset otherwise, and are loaded with LoadBytesWithCodePage.
			case 29:
			{
				uint num4 = 0u;
				returnCode = this.GetStringLengthCall(ae, h.Name, ref num4, ref errorInfo);
				if (returnCode != 0 || errorInfo.i != 0)
				{
					throw this.CreateNetWeaverException(802, "Get parameter length error, parameter name: " + h.Name + ".", ref errorInfo);
				}
				char[] value4 = new char[num4 + 1u];
				returnCode = this.p(j, z, ae, h.Name, value4, (uint)value4.Length, ref num4, ref errorInfo);
				if (returnCode != 0 || errorInfo.i != 0)
				{
					throw this.CreateNetWeaverException(802, "Get parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
				}
				bool flag14 = StringUtil2.CZ(this.charset);
				byte[] array;
				if (flag14)
				{
					array = Encoding.Default.GetBytes(value4, 0, (int)num4);
				}
				else
				{
					array = StringUtil2.gl(new string(value4, 0, (int)num4), this.charset);
				}
				h.LoadBytesWithCodePage(array, array.Length, this.charset);
				break;
			}
			// Fixed-length text types use a buffer of level plus one chars, and num receives the
			// count. Type 6 keeps the digits as text and drops leading zeros while more than one
			// remains; the others convert to bytes as type 29 does.
			case 0:
			case 1:
			case 3:
			case 6:
			case 30:
			{
				uint num = 0u;
				char[] value = new char[h.Level + 1];
				returnCode = this.p(j, z, ae, h.Name, value, (uint)value.Length, ref num, ref errorInfo);
				if (returnCode != 0 || errorInfo.i != 0)
				{
					throw this.CreateNetWeaverException(802, "Get parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
				}
				bool flag2 = h.Size == 6;
				if (flag2)
				{
					h.Content.U(new string(value, 0, (int)num), (int)num);
					while (h.Content.U(0) == '0' && h.Content.ww() > 1)
					{
						h.Content.m(1);
					}
				}
				else
				{
					bool flag3 = StringUtil2.CZ(this.charset);
					byte[] array;
					if (flag3)
					{
						array = Encoding.Default.GetBytes(value, 0, (int)num);
					}
					else
					{
						array = StringUtil2.gl(new string(value, 0, (int)num), this.charset);
					}
					h.LoadBytesWithCodePage(array, array.Length, this.charset);
				}
				break;
			}
			// Other types read at most level bytes, and only the num5 bytes reported back are
			// stored.
			default:
			{
				byte[] array4 = new byte[h.Level];
				uint num5 = 0u;
				returnCode = this.U(j, z, ae, h.Name, array4, (uint)h.Level, ref num5, ref errorInfo);
				if (returnCode != 0 || errorInfo.i != 0)
				{
					throw this.CreateNetWeaverException(802, "Get parameter value error, parameter name: " + h.Name + ".", ref errorInfo);
				}
				h.Content.H(array4, (int)num5);
				break;
			}
			}
		}

		private void RetrieveTableStructure(string h, TableParameterBuilder j)
		{
			try
			{
				// Inputs are TABNAME and SKIP_UCS_4_INFO set to X; outputs are two int lengths;
				// FIELDS is created empty with line length m(96). All descriptors and table
				// handles are freed in finally, even after a throw.
				this.ImportDescs[0].D = ByteConverter.StringToUnmanaged("TABNAME", this.unicodeFlag);
				this.ImportDescs[0].emk = (uint)"TABNAME".Length;
				this.ImportDescs[0].M = 0U;
				this.ImportDescs[0].eml = ByteConverter.StringToUnmanaged(h, this.unicodeFlag);
				this.ImportDescs[0].I = (uint)ByteConverter.GetByteLength(h, this.unicodeFlag);
				this.ImportDescs[1].D = ByteConverter.StringToUnmanaged("SKIP_UCS_4_INFO", this.unicodeFlag);
				this.ImportDescs[1].emk = (uint)"SKIP_UCS_4_INFO".Length;
				this.ImportDescs[1].M = 0U;
				this.ImportDescs[1].eml = ByteConverter.StringToUnmanaged("X", this.unicodeFlag);
				this.ImportDescs[1].I = (uint)ByteConverter.GetByteLength("X", this.unicodeFlag);
				this.ImportDescs[2].D = IntPtr.Zero;
				this.ExportDescs[0].D = ByteConverter.StringToUnmanaged("B1_TABLENGTH", this.unicodeFlag);
				this.ExportDescs[0].emk = (uint)"B1_TABLENGTH".Length;
				this.ExportDescs[0].M = 8U;
				this.ExportDescs[0].eml = Marshal.AllocCoTaskMem(4);
				this.ExportDescs[0].I = 4U;
				this.ExportDescs[1].D = ByteConverter.StringToUnmanaged("B2_TABLENGTH", this.unicodeFlag);
				this.ExportDescs[1].emk = (uint)"B2_TABLENGTH".Length;
				this.ExportDescs[1].M = 8U;
				this.ExportDescs[1].eml = Marshal.AllocCoTaskMem(4);
				this.ExportDescs[1].I = 4U;
				this.ExportDescs[2].D = IntPtr.Zero;
				IntPtr handle = this.Qn("FIELDS", (uint)this.m(96), 0U);
				bool flag = handle == IntPtr.Zero;
				if (flag)
				{
					throw this.CreateClassicError(809, "Unable to create internal table");
				}
				this.TableDescs[0].D = ByteConverter.StringToUnmanaged("FIELDS", this.unicodeFlag);
				this.TableDescs[0].d = (uint)"FIELDS".Length;
				this.TableDescs[0].B = 0U;
				this.TableDescs[0].R = (uint)this.m(96);
				this.TableDescs[0].M = handle;
				this.TableDescs[0].emn = 0;
				this.TableDescs[0].I = 0;
				this.TableDescs[1].D = IntPtr.Zero;
				string text = null;
				this.TraceCallStart("RetrieveTableStructure", "RFC_GET_UNICODE_STRUCTURE", 0);
				long num = 0L;
				bool flag2 = this.GetSelectedRow();
				if (flag2)
				{
					num = RfcClient.S();
				}
				// A failed call throws 802, which makes AddParameterTable move on to
				// RetrieveTableStructureEx.
				RfcClient.RfcResult callResult = this.b(this.ConnectionHandle, "RFC_GET_UNICODE_STRUCTURE", ref this.ImportDescs, ref this.ExportDescs, ref this.TableDescs, ref text);
				bool flag3 = this.GetSelectedRow();
				if (flag3)
				{
					num = RfcClient.S() - num;
					this.U("Classic RFC Invoke Function ", "RFC_GET_UNICODE_STRUCTURE", num);
				}
				this.TraceCallStart("RetrieveTableStructure", "RFC_GET_UNICODE_STRUCTURE", 1);
				bool flag4 = callResult != 0;
				if (flag4)
				{
					Segment message = new Segment();
					message.J("Error retrieving table structure: ");
					message.I(text);
					throw this.CreateClassicError(802, message.R());
				}
				// B1_TABLENGTH gives the line length, replaced by B2_TABLENGTH when unicodeFlag is
				// set.
				int num2 = Marshal.ReadInt32(this.ExportDescs[0].eml);
				bool flag5 = this.unicodeFlag;
				if (flag5)
				{
					num2 = Marshal.ReadInt32(this.ExportDescs[1].eml);
				}
				j.SetLineLength(num2);
				// Each FIELDS row from 1 onward becomes a column, with no type filtered out. The
				// three ints and the type char are read at offsets that shift with unicodeFlag:
				// 72, 76, 68 and 64 without it, and 140, 144, 128 and 124 with it.
				uint num3 = 1u;
				while (true)
				{
					IntPtr row = this.XU(this.TableDescs[0].M, num3++);
					bool flag6 = row == IntPtr.Zero;
					if (flag6)
					{
						break;
					}
					Segment fieldName = new Segment();
					fieldName.J(ByteConverter.ReadStringFromPointer(row, this.m(30), this.m(30), this.unicodeFlag));
					fieldName.U();
					int num4;
					int num5;
					int num6;
					char ntype;
					if (!this.unicodeFlag)
					{
						num4 = ByteConverter.ReadIntFromPointer(row, 72, this.IntType, false);
						num5 = ByteConverter.ReadIntFromPointer(row, 76, this.IntType, false);
						num6 = ByteConverter.ReadIntFromPointer(row, 68, this.IntType, false);
						ntype = ByteConverter.ReadCharFromPointer(row, 64, false);
					}
					else
					{
						num4 = ByteConverter.ReadIntFromPointer(row, 140, this.IntType, true);
						num5 = ByteConverter.ReadIntFromPointer(row, 144, this.IntType, true);
						num6 = ByteConverter.ReadIntFromPointer(row, 128, this.IntType, true);
						ntype = ByteConverter.ReadCharFromPointer(row, 124, true);
					}
					this.LogStructureParse(h, fieldName.R(), num4, num5, num6, ntype);
					j.AddColumnDefinition(fieldName.R(), num4, num5, num6, ntype, "");
				}
			}
			finally
			{
				this.FreeDescriptors(ref this.ExportDescs);
				this.FreeDescriptors(ref this.ImportDescs);
				this.FreeTableDescs();
			}
		}

		private void RetrieveTableStructureEx(string h, TableParameterBuilder j)
		{
			try
			{
				// Inputs are TABNAME, ALL_TYPES set to X, and a one-byte UCLEN of 2 with
				// unicodeFlag or 1 without. Outputs are three work areas sized through m and
				// LINES_DESCR as a type 28 pointer cell. Tables DFIES_TAB and FIXED_VALUES are
				// created empty.
				this.ImportDescs[0].D = ByteConverter.StringToUnmanaged("TABNAME", this.unicodeFlag);
				this.ImportDescs[0].emk = (uint)"TABNAME".Length;
				this.ImportDescs[0].M = 0U;
				this.ImportDescs[0].eml = ByteConverter.StringToUnmanaged(h, this.unicodeFlag);
				this.ImportDescs[0].I = (uint)ByteConverter.GetByteLength(h, this.unicodeFlag);
				this.ImportDescs[1].D = ByteConverter.StringToUnmanaged("ALL_TYPES", this.unicodeFlag);
				this.ImportDescs[1].emk = (uint)"ALL_TYPES".Length;
				this.ImportDescs[1].M = 0U;
				this.ImportDescs[1].eml = ByteConverter.StringToUnmanaged("X", this.unicodeFlag);
				this.ImportDescs[1].I = (uint)ByteConverter.GetByteLength("X", this.unicodeFlag);
				this.ImportDescs[2].D = ByteConverter.StringToUnmanaged("UCLEN", this.unicodeFlag);
				this.ImportDescs[2].emk = (uint)"UCLEN".Length;
				this.ImportDescs[2].M = 4U;
				this.ImportDescs[2].eml = ByteConverter.StringToUnmanaged(this.unicodeFlag ? "\u0002" : "\u0001", false);
				this.ImportDescs[2].I = 1U;
				this.ImportDescs[3].D = IntPtr.Zero;
				this.ExportDescs[0].D = ByteConverter.StringToUnmanaged("X030L_WA", this.unicodeFlag);
				this.ExportDescs[0].emk = (uint)"X030L_WA".Length;
				this.ExportDescs[0].M = 4U;
				this.ExportDescs[0].eml = Marshal.AllocCoTaskMem(this.m(147));
				this.ExportDescs[0].I = (uint)this.m(147);
				this.ExportDescs[1].D = ByteConverter.StringToUnmanaged("DDOBJTYPE", this.unicodeFlag);
				this.ExportDescs[1].emk = (uint)"DDOBJTYPE".Length;
				this.ExportDescs[1].M = 4U;
				this.ExportDescs[1].eml = Marshal.AllocCoTaskMem(this.m(31));
				this.ExportDescs[1].I = (uint)this.m(31);
				this.ExportDescs[2].D = ByteConverter.StringToUnmanaged("DFIES_WA", this.unicodeFlag);
				this.ExportDescs[2].emk = (uint)"DFIES_WA".Length;
				this.ExportDescs[2].M = 4U;
				this.ExportDescs[2].eml = Marshal.AllocCoTaskMem(this.m(675));
				this.ExportDescs[2].I = (uint)this.m(675);
				this.ExportDescs[3].D = ByteConverter.StringToUnmanaged("LINES_DESCR", this.unicodeFlag);
				this.ExportDescs[3].emk = (uint)"LINES_DESCR".Length;
				this.ExportDescs[3].M = 28U;
				IntPtr z = IntPtr.Zero;
				this.ExportDescs[3].eml = Marshal.AllocCoTaskMem(IntPtr.Size);
				Marshal.WriteIntPtr(this.ExportDescs[3].eml, z);
				this.ExportDescs[3].I = 0U;
				this.ExportDescs[4].D = IntPtr.Zero;
				IntPtr handle = this.Qn("DFIES_TAB", (uint)this.m(675), 0U);
				bool flag = handle == IntPtr.Zero;
				if (flag)
				{
					throw this.CreateClassicError(809, "Unable to create internal table");
				}
				this.TableDescs[0].D = ByteConverter.StringToUnmanaged("DFIES_TAB", this.unicodeFlag);
				this.TableDescs[0].d = (uint)"DFIES_TAB".Length;
				this.TableDescs[0].B = 0U;
				this.TableDescs[0].R = (uint)this.m(675);
				this.TableDescs[0].M = handle;
				this.TableDescs[0].emn = 0;
				this.TableDescs[0].I = 0;
				IntPtr handle2 = this.Qn("FIXED_VALUES", (uint)this.m(83), 0U);
				bool flag2 = handle2 == IntPtr.Zero;
				if (flag2)
				{
					throw this.CreateClassicError(809, "Unable to create internal table");
				}
				this.TableDescs[1].D = ByteConverter.StringToUnmanaged("FIXED_VALUES", this.unicodeFlag);
				this.TableDescs[1].d = (uint)"FIXED_VALUES".Length;
				this.TableDescs[1].B = 0U;
				this.TableDescs[1].R = (uint)this.m(83);
				this.TableDescs[1].M = handle2;
				this.TableDescs[1].emn = 0;
				this.TableDescs[1].I = 0;
				this.TableDescs[2].D = IntPtr.Zero;
				string text = null;
				this.TraceCallStart("RetrieveTableStructureEx", "DDIF_FIELDINFO_GET", 0);
				long num = 0L;
				bool flag3 = this.GetSelectedRow();
				if (flag3)
				{
					num = RfcClient.S();
				}
				// A failed call throws 802, which leads AddParameterTable on to the nametab query.
				RfcClient.RfcResult callResult = this.b(this.ConnectionHandle, "DDIF_FIELDINFO_GET", ref this.ImportDescs, ref this.ExportDescs, ref this.TableDescs, ref text);
				bool flag4 = this.GetSelectedRow();
				if (flag4)
				{
					num = RfcClient.S() - num;
					this.U("Classic RFC Invoke Function ", "DDIF_FIELDINFO_GET", num);
				}
				this.TraceCallStart("RetrieveTableStructureEx", "DDIF_FIELDINFO_GET", 1);
				bool flag5 = callResult != 0;
				if (flag5)
				{
					Segment message = new Segment();
					message.J("Error retrieving table structure: ");
					message.I(text);
					throw this.CreateClassicError(802, message.R());
				}
				List<IntPtr> rows = new List<IntPtr>();
				List<IntPtr> nestedRows = new List<IntPtr>();
				int nestStartIndex = 0;
				int nestCount = 0;
				// The line length is read from the X030L_WA work area at offset 164 or 91.
				int num2 = ByteConverter.ReadIntFromPointer(this.ExportDescs[0].eml, this.unicodeFlag ? 164 : 91, 1, false);
				j.SetLineLength(num2);
				uint num3 = 1u;
				// Row pointers are gathered first; they stay usable because the table handles are
				// freed only in finally, after ParseFieldInfo has run. When DFIES_TAB returns no
				// rows, the DFIES_WA work area stands in as the single row.
				while (true)
				{
					IntPtr row = this.XU(this.TableDescs[0].M, num3++);
					bool flag7 = row == IntPtr.Zero;
					if (flag7)
					{
						break;
					}
					rows.Add(row);
				}
				bool flag8 = rows.Count <= 0;
				if (flag8)
				{
					rows.Add(this.ExportDescs[2].eml);
				}
				this.ParseFieldInfo(rows, nestStartIndex, nestedRows, nestCount, j, null, 0, 1);
			}
			finally
			{
				this.FreeDescriptors(ref this.ExportDescs);
				this.FreeDescriptors(ref this.ImportDescs);
				this.FreeTableDescs();
			}
		}

		private void RetrieveTableStructureNametab(string h, TableParameterBuilder j)
		{
			try
			{
				// Only TABNAME goes in and only HEADER comes out; NAMETAB lines are 449 or 239
				// bytes depending on unicodeFlag.
				this.ImportDescs[0].D = ByteConverter.StringToUnmanaged("TABNAME", this.unicodeFlag);
				this.ImportDescs[0].emk = (uint)"TABNAME".Length;
				this.ImportDescs[0].M = 0U;
				this.ImportDescs[0].eml = ByteConverter.StringToUnmanaged(h, this.unicodeFlag);
				this.ImportDescs[0].I = (uint)ByteConverter.GetByteLength(h, this.unicodeFlag);
				this.ImportDescs[1].D = IntPtr.Zero;
				this.ExportDescs[0].D = ByteConverter.StringToUnmanaged("HEADER", this.unicodeFlag);
				this.ExportDescs[0].emk = (uint)"HEADER".Length;
				this.ExportDescs[0].M = 4U;
				this.ExportDescs[0].eml = Marshal.AllocCoTaskMem(this.m(147));
				this.ExportDescs[0].I = (uint)this.m(147);
				this.ExportDescs[1].D = IntPtr.Zero;
				int num = this.unicodeFlag ? 449 : 239;
				IntPtr handle = this.Qn("NAMETAB", (uint)num, 0U);
				bool flag = handle == IntPtr.Zero;
				if (flag)
				{
					throw this.CreateClassicError(809, "Unable to create internal table");
				}
				this.TableDescs[0].D = ByteConverter.StringToUnmanaged("NAMETAB", this.unicodeFlag);
				this.TableDescs[0].d = (uint)"NAMETAB".Length;
				this.TableDescs[0].B = 0U;
				this.TableDescs[0].R = (uint)num;
				this.TableDescs[0].M = handle;
				this.TableDescs[0].emn = 0;
				this.TableDescs[0].I = 0;
				this.TableDescs[1].D = IntPtr.Zero;
				string text = null;
				this.TraceCallStart("RetrieveTableStructureNametab", "RFC_GET_NAMETAB", 0);
				long num2 = 0L;
				bool flag2 = this.GetSelectedRow();
				if (flag2)
				{
					num2 = RfcClient.S();
				}
				RfcClient.RfcResult callResult = this.b(this.ConnectionHandle, "RFC_GET_NAMETAB", ref this.ImportDescs, ref this.ExportDescs, ref this.TableDescs, ref text);
				bool flag3 = this.GetSelectedRow();
				if (flag3)
				{
					num2 = RfcClient.S() - num2;
					this.U("Classic RFC Invoke Function ", "RFC_GET_NAMETAB", num2);
				}
				this.TraceCallStart("RetrieveTableStructureNametab", "RFC_GET_NAMETAB", 1);
				bool flag4 = callResult != 0;
				if (flag4)
				{
					Segment message = new Segment();
					message.J("Error retrieving table structure: ");
					message.I(text);
					throw this.CreateClassicError(802, message.R());
				}
				// The line length is read from HEADER at the same offsets RetrieveTableStructureEx
				// uses on X030L_WA.
				int num3 = ByteConverter.ReadIntFromPointer(this.ExportDescs[0].eml, this.unicodeFlag ? 164 : 91, 1, false);
				j.SetLineLength(num3);
				// Per-row offsets for the name, two ints, a one-byte value and the type char, each
				// with one value for Unicode and one for non-Unicode.
				int num4 = this.unicodeFlag ? 84 : 54;
				int num5 = this.unicodeFlag ? 60 : 30;
				int num6 = this.unicodeFlag ? 69 : 39;
				int num7 = this.unicodeFlag ? 75 : 45;
				int num8 = this.unicodeFlag ? 81 : 51;
				int num9 = this.unicodeFlag ? 213 : 119;
				uint num10 = 1u;
				while (true)
				{
					IntPtr row = this.XU(this.TableDescs[0].M, num10++);
					bool flag5 = row == IntPtr.Zero;
					if (flag5)
					{
						break;
					}
					Segment fieldName = new Segment();
					fieldName.J(ByteConverter.ReadStringFromPointer(row, num4, num5, this.unicodeFlag));
					fieldName.U();
					int num11 = ByteConverter.ReadIntFromPointer(row, num6, 1, false);
					int num12 = ByteConverter.ReadIntFromPointer(row, num7, 1, false);
					int num13 = (int)Marshal.ReadByte(row, num8);
					char ntype = ByteConverter.ReadCharFromPointer(row, num9, false);
					// Rows whose type char is NUL or L add no column.
					bool flag6 = ntype == '\0';
					if (!flag6)
					{
						bool flag7 = ntype == 'L';
						if (!flag7)
						{
							this.LogStructureParse(h, fieldName.R(), num11, num12, num13, ntype);
							j.AddColumnDefinition(fieldName.R(), num11, num12, num13, ntype, "");
						}
					}
				}
			}
			finally
			{
				this.FreeDescriptors(ref this.ExportDescs);
				this.FreeDescriptors(ref this.ImportDescs);
				this.FreeTableDescs();
			}
		}

		private void ParseFieldInfo(List<IntPtr> h, int j, List<IntPtr> z, int ae, TableParameterBuilder af, string ag, int ah, int ak)
		{
			// Does nothing for an empty list or a start index j at or past its end; otherwise it
			// processes rows from j onward.
			bool flag = h.Count <= 0 || j >= h.Count;
			if (!flag)
			{
				Segment prefix = new Segment();
				int structEnd = 0;
				for (; j < h.Count; j++)
				{
					IntPtr intPtr = h[j];
					Segment fieldName = new Segment();
					fieldName.J(ByteConverter.ReadStringFromPointer(intPtr, this.unicodeFlag ? 60 : 30, this.m(30), this.unicodeFlag));
					fieldName.U();
					// c and c2 are single chars at offsets that double with unicodeFlag, and c2
					// maps to a type code through GetTypeCode.
					char c = ByteConverter.ReadCharFromPointer(intPtr, this.unicodeFlag ? 1072 : 536, false);
					char c2 = ByteConverter.ReadCharFromPointer(intPtr, this.unicodeFlag ? 378 : 189, false);
					int num2 = this.GetTypeCode(c2);
					// When c2 has no code, a four-char data type decides: STRU becomes u with code
					// 17, TTYP becomes h with code 5, and anything else keeps -1.
					bool flag2 = num2 == -1;
					if (flag2)
					{
						Segment dataType = new Segment();
						dataType.J(ByteConverter.ReadStringFromPointer(intPtr, this.unicodeFlag ? 370 : 185, this.m(4), this.unicodeFlag));
						dataType.U();
						bool flag3 = dataType.t("STRU");
						if (flag3)
						{
							c2 = 'u';
							num2 = 17;
						}
						else
						{
							bool flag4 = dataType.t("TTYP");
							if (flag4)
							{
								c2 = 'h';
								num2 = 5;
							}
						}
					}
					// Four numbers are parsed through EncodingHelper.N from six-char text fields
					// into num3, num4, num5 and num6.
					Segment number = new Segment();
					number.J(ByteConverter.ReadStringFromPointer(intPtr, this.unicodeFlag ? 130 : 65, this.m(6), this.unicodeFlag));
					number.U();
					int num3 = (int)EncodingHelper.N(number.R());
					number.J(ByteConverter.ReadStringFromPointer(intPtr, this.unicodeFlag ? 322 : 161, this.m(6), this.unicodeFlag));
					number.U();
					int num4 = (int)EncodingHelper.N(number.R());
					number.J(ByteConverter.ReadStringFromPointer(intPtr, this.unicodeFlag ? 334 : 167, this.m(6), this.unicodeFlag));
					number.U();
					int num5 = (int)EncodingHelper.N(number.R());
					number.J(ByteConverter.ReadStringFromPointer(intPtr, this.unicodeFlag ? 358 : 179, this.m(6), this.unicodeFlag));
					number.U();
					int num6 = (int)EncodingHelper.N(number.R());
					// A type 17 row whose c is S adds no column: its name goes to prefix.Z, and
					// structEnd becomes num3 + num5. With unicodeFlag, rows of any type other than
					// 17 and 5 take num5 as num4.
					bool flag5 = num2 == 17;
					if (flag5)
					{
						bool flag6 = c == 'S';
						if (flag6)
						{
							prefix.Z(fieldName);
							structEnd = num3 + num5;
							continue;
						}
					}
					else
					{
						bool flag8 = num2 != 5 && this.unicodeFlag;
						if (flag8)
						{
							num4 = num5;
						}
					}
					// Once a field's num3 reaches structEnd, prefix.W() runs before the column is
					// added. Example: a structure row with num3 10 and num5 20 sets structEnd to
					// 30, so a field at 12 keeps the prefix and a field at 30 does not.
					bool flag9 = num3 >= structEnd;
					if (flag9)
					{
						prefix.W();
					}
					// The prefix text goes in as the last argument of AddColumnDefinition.
					af.AddColumnDefinition(fieldName.R(), num3, num4, num6, c2, prefix.R());
				}
			}
		}

		private void RetrieveServerIntType()
		{
			try
			{
				// DESTINATION is sent with no value, RFCSI_EXPORT gets an m(245) receive block,
				// and TableDescs[0].D is zeroed so no table goes along.
				this.ImportDescs[0].D = ByteConverter.StringToUnmanaged("DESTINATION", this.unicodeFlag);
				this.ImportDescs[0].emk = (uint)"DESTINATION".Length;
				this.ImportDescs[0].M = 0U;
				this.ImportDescs[0].eml = IntPtr.Zero;
				this.ImportDescs[0].I = 0U;
				this.ImportDescs[1].D = IntPtr.Zero;
				this.ExportDescs[0].D = ByteConverter.StringToUnmanaged("RFCSI_EXPORT", this.unicodeFlag);
				this.ExportDescs[0].emk = (uint)"RFCSI_EXPORT".Length;
				this.ExportDescs[0].M = 4U;
				this.ExportDescs[0].eml = Marshal.AllocCoTaskMem(this.m(245));
				this.ExportDescs[0].I = (uint)this.m(245);
				this.ExportDescs[1].D = IntPtr.Zero;
				this.TableDescs[0].D = IntPtr.Zero;
				string text = null;
				this.TraceCallStart("RetrieveServerIntType", "RFC_GET_SYSTEM_INFO", 0);
				long num = 0L;
				bool flag = this.GetSelectedRow();
				if (flag)
				{
					num = RfcClient.S();
				}
				RfcClient.RfcResult callResult = this.b(this.ConnectionHandle, "RFC_GET_SYSTEM_INFO", ref this.ImportDescs, ref this.ExportDescs, ref this.TableDescs, ref text);
				bool flag2 = this.GetSelectedRow();
				if (flag2)
				{
					num = RfcClient.S() - num;
					this.U("Classic RFC Invoke Function ", "RFC_GET_SYSTEM_INFO", num);
				}
				this.TraceCallStart("RetrieveServerIntType", "RFC_GET_SYSTEM_INFO", 1);
				bool flag3 = callResult != 0;
				if (flag3)
				{
					Segment message = new Segment();
					message.J("Error retrieving server int type: ");
					message.I(text);
					throw this.CreateClassicError(802, message.R());
				}
				// Reads three chars, six bytes with unicodeFlag, at offset 7 or 14. Exactly LIT
				// sets IntType to 0 and any other text sets 1; layout reads later pass IntType to
				// ReadIntFromPointer and to each table's SetDecimalScale.
				string text2 = ByteConverter.ReadStringFromPointer(this.ExportDescs[0].eml, this.unicodeFlag ? 14 : 7, this.unicodeFlag ? 6 : 3, this.unicodeFlag);
				bool flag4 = text2.Equals("LIT");
				if (flag4)
				{
					this.IntType = 0;
				}
				else
				{
					this.IntType = 1;
				}
			}
			finally
			{
				this.FreeDescriptors(ref this.ExportDescs);
				this.FreeDescriptors(ref this.ImportDescs);
				this.FreeTableDescs();
			}
		}

		/// <summary>
		/// -1 means no row is selected and switches GetColumns to the column layout; otherwise it
		/// is an index into the selected table's rows.
		/// </summary>
		protected internal int SelectedRow;

		protected internal bool IncludeTableRows;

		protected internal bool LimitDestinationCount;

		/// <summary>
		/// Decides whether ReadTableResults keeps received rows; GetFunctionInfo forces it on while
		/// loading.
		/// </summary>
		private bool parseTables = true;

		/// <summary>
		/// An index into Tables, or -1; the getters treat -1 as empty.
		/// </summary>
		protected internal int SelectedTable = -1;

		/// <summary>
		/// Seconds; SetTimeout passes the value on multiplied by 1000.
		/// </summary>
		private int timeout = 60;

		/// <summary>
		/// Null or a charset name; StringUtil2.CZ(charset) decides whether the trace and read paths
		/// decode with it or use ByteConverter and Encoding.Default.
		/// </summary>
		private string charset = null;

		protected internal RfcConnectionParameters ConnectionSettings = new RfcConnectionParameters();

		protected internal SystemAttributes SystemInfo = new SystemAttributes();

		/// <summary>
		/// The first TableCount entries are table parameters; entries after them back structure and
		/// table-typed parameters through each field's Index.
		/// </summary>
		protected internal RowValues Tables = new RowValues();

		protected internal RowValues ImportParameters = new RowValues();

		protected internal RowValues ExportParameters = new RowValues();

		protected internal RowValues ChangingParameters = new RowValues();

		/// <summary>
		/// 0 for direct calls and 1 for transactional ones; SetTransactionMode accepts nothing
		/// else.
		/// </summary>
		protected internal int TransactionMode = 0;

		/// <summary>
		/// Holds the transaction id for transactional calls; ResetState calls W() on it.
		/// </summary>
		protected internal Segment TransactionIdBuffer = new Segment();

		protected internal string Destination = null;

		/// <summary>
		/// -1 until it is configured or looked up during ConnectClassic, then 0 or 1.
		/// </summary>
		protected internal int IntType = -1;

		/// <summary>
		/// Set through the NonUnicodeMode attribute; it changes how AddParameterTable obtains
		/// column metadata.
		/// </summary>
		protected internal bool NonUnicodeMode = false;

		protected internal bool IncludeColumnStrings = false;

		/// <summary>
		/// Number of leading Tables entries that are table parameters; BuildTableDescs,
		/// ReadTableResults, FillAllParameters and ReadAllParameters stop there.
		/// </summary>
		protected internal int TableCount = 0;

		/// <summary>
		/// IntPtr.Zero means not connected on either path, and every release in this class sets it
		/// back to zero.
		/// </summary>
		public IntPtr ConnectionHandle = RfcConnection.NullHandle;

		/// <summary>
		/// 257 entries: the build methods fill at most 255, so a zero-name terminator always
		/// follows the last one. The same array is shared by calls and metadata lookups.
		/// </summary>
		protected RfcNative.EntryHeader[] ImportDescs = new RfcNative.EntryHeader[257];

		protected RfcNative.EntryHeader[] ExportDescs = new RfcNative.EntryHeader[257];

		/// <summary>
		/// Follows the same size rule for tables; each filled slot holds a native table handle that
		/// FreeTableDescs releases.
		/// </summary>
		protected RfcNative.BlockHeader[] TableDescs = new RfcNative.BlockHeader[257];

		/// <summary>
		/// Set by LoadNetWeaverFunctionInterface and required by InvokeNetWeaverFunction, which
		/// creates FunctionHandle afresh for each call.
		/// </summary>
		protected IntPtr FunctionDescHandle = IntPtr.Zero;

		protected IntPtr FunctionHandle = IntPtr.Zero;

		public static byte[] EmptyBytes = new byte[0];

		/// <summary>
		/// Compared interchangeably with IntPtr.Zero throughout this class.
		/// </summary>
		protected internal static IntPtr NullHandle = IntPtr.Zero;
	}
}
