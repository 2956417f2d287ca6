/*
 * Reads rows from a remote table through a read-table function call, and also lists saved queries,
 * runs commit and rollback transactions, tests a connection, translates messages and registers
 * operation types. Heo builds the request in SetupRequest from the Cols, Query and flag inputs,
 * then makes the call. Outside "Event" push mode it gathers field layout and rows after the call
 * returns. In "Event" mode the EA callback receives them while the call runs. AddRow and SplitRow
 * turn each raw line into a row, using either field offsets and lengths or a delimiter. Hed keeps
 * a Heg transaction in the connection context under a per-connection key, and HeN and Heg each
 * close their wrapped client in xd.
 */
using System;

namespace rys220G
{
	/// <summary>
	/// Runs a table read, with xy as the entry point; the fields below carry state between xy,
	/// SetupRequest, EA, AddRow and SplitRow for a single read.
	/// </summary>
	internal class Heo : Hgu, sv
	{
		/// <summary>
		/// Filled once by InitFields from offsetList; index i lines up with rfmNames[i] and
		/// fieldLengths[i].
		/// </summary>
		private int[] fieldOffsets;
		/// <summary>
		/// Set by xy so SetupRequest and AddRow can reach the caller's inputs and result object
		/// without passing them along.
		/// </summary>
		private Pyl tableParams;
		public string dt()
		{
			string sql = "";
			return sql;
		}
		/// <summary>
		/// A client stored in the context under "sapclient" is reused if present: its collections
		/// are cleared and it is opened only if ow() is false. Otherwise C(sw) is called.
		/// SetupRequest later stores dmw under that key, so the next call on the same context takes
		/// the reuse branch.
		/// </summary>
		public void xy(Pyl sw)
		{
			Hgy.p(sw, "Table");
			bool noData = false;
			ve connection = (ve)sw.Rl("connection");
			Fgl context = (Fgl)connection.gy();
			HeN client = (HeN)context.dR("sapclient");

			tableParams = sw;
			dmz = (ve)sw.Rl("connection");
			bool aax;
			try
			{
				aax = As.Uz(sw.sz("PushType"));
				if (!aax)
				{
					pushType = sw.sz("PushType");
				}
				aax = (client != null);
				if (aax)
				{
					q(sw);
					dmw = client.O;
					dmw.C(this);
					dmw.oU().Clear();
					dmw.U().Clear();
					((HRv)dmw).w().Clear();
					aax = dmw.ow();
					if (!aax)
					{
						dmw.Wm();
					}
				}
				else
				{
					C(sw);
				}
				// nonUnicode becomes true only when As.UB on NonUnicodeMode (default true) is true
				// and dmw.D().V() is not 3; it switches SplitRow to byte offsets.
				aax = !As.UB(dmw.K("NonUnicodeMode"), true) || dmw.D().V() == 3;
				if (!aax)
				{
					nonUnicode = true;
				}
				// RFC_READ_TABLE is used unless ReadTableFunction gives another name.
				string function = "RFC_READ_TABLE";
				aax = As.Uz(sw.sz("ReadTableFunction"));
				if (!aax)
				{
					function = sw.sz("ReadTableFunction");
				}
				dmw.X(function);
				dmx = false;
				dmw.V();
				dmx = false;
				// SetupRequest runs after dmw.V() and returns the NoData flag, which decides later
				// whether rows are read.
				noData = SetupRequest(noData, context);
				// In Event mode a first call with ROWCOUNT 1 and ROWSKIPS 0 runs while
				// fetchingFields is true, so EA collects the fieldname, length and offset entries.
				// resultSet is bound to the results beforehand, and SetupRequest runs again before
				// the main call.
				aax = !pushType.Equals("Event");
				if (!aax)
				{
					dmw.K("ParseTables=false");
					PuP results = sw.QE();
					results.RQ(true);
					results.RW(resultSet);
					Hgy.e(dmw, "ROWCOUNT", "1");
					Hgy.e(dmw, "ROWSKIPS", "0");
					aax = !useTabDlm5;
					if (!aax)
					{
						Hgy.e(dmw, "USE_ET_DATA_4_RETURN", "X");
					}
					this.fetchingFields = true;
					dmw.K();
					this.fetchingFields = false;
					noData = SetupRequest(noData, context);
				}
				// An empty RowCount or RowIndex sets null, which also replaces the 1 and 0 left by
				// the Event-mode field fetch.
				string rowCount = sw.sz("RowCount");
				string rowIndex = sw.sz("RowIndex");
				aax = As.Uz(rowCount);
				if (!aax)
				{
					Hgy.e(dmw, "ROWCOUNT", rowCount);
				}
				else
				{
					Hgy.e(dmw, "ROWCOUNT", (string)null);
				}
				aax = As.Uz(rowIndex);
				if (!aax)
				{
					Hgy.e(dmw, "ROWSKIPS", rowIndex);
				}
				else
				{
					Hgy.e(dmw, "ROWSKIPS", (string)null);
				}
				aax = !useTabDlm5;
				if (!aax)
				{
					Hgy.e(dmw, "USE_ET_DATA_4_RETURN", "X");
				}
				dmx = false;
				dmw.K("IncludeColumnStr=True");
				dmw.K("IncludeTableRowData=False");
				// received is true only around the main call, so EA treats callbacks during it as
				// data rows rather than field info.
				received = true;
				dmw.K();
				received = false;
				// ex holds a Ny caught by EA during the callbacks; throwing it here sends it
				// through the catch below like any call error.
				aax = ex == null;
				if (!aax)
				{
					throw ex;
				}
				dmx = false;
			}
			catch (System.Exception exp)
			{
				string message = exp.Message;
				// When the message contains DATA_BUFFER_EXCEEDED, a hint to select fewer columns
				// is appended.
				aax = (message.IndexOf("DATA_BUFFER_EXCEEDED") == -1);
				if (!aax)
				{
					message += " You may only select limited columns at a time to avoid exceeding the SAP row buffer. Please select fewer columns and try again.";
				}
				// dmx is left true only if writing an over-long condition in SetupRequest threw;
				// then, when RFCUrl is not empty, the error uses the code dmy and text H set
				// there.
				aax = (!dmx || As.Uz(sw.sz("RFCUrl")));
				if (!aax)
				{
					throw HeA.N("GetTable", "ERROR: {0}. Message: {1}", dmy, this.H);
				}
				// Details are logged at level 5 only when s is non-empty and E is at least 5.
				aax = base.s == null || base.s.Length <= 0 || this.E < 5;
				if (!aax)
				{
					Nq.S(base.s).V(5, "Encountered an error during CallFunction: " + As.iA(exp));
					Nq.S(base.s).V(5, As.iM(exp));
				}
				throw new AP(message);
			}
			finally
			{
				// Runs on success and failure alike: IncludeColumnStr is turned off, and the
				// client is closed with Wu unless this.e(dmz) is true.
				aax = dmw == null;
				if (!aax)
				{
					dmw.K("IncludeColumnStr=False");
					aax = this.e(dmz);
					if (!aax)
					{
						dmw.Wu();
					}
				}
			}
			// This phase runs only outside Event mode, where field layout and rows are read from
			// the returned tables after the call.
			try
			{
				aax = pushType.Equals("Event");
				if (!aax)
				{
					for (int i = 0; i < dmw.r(); i++)
					{
						dmw.f(i);
						aax = !dmw.oD().ToLower().Equals("fields");
						if (!aax)
						{
							// Offset and length lists are recreated, sized by the FIELDS row
							// count, only when no delimiter is used; with a delimiter SplitRow
							// does not read them.
							aax = this.useTabDlm;
							if (!aax)
							{
								offsetList = new PbN<int>(dmw.oo());
								lengthList = new PbN<int>(dmw.oo());
							}
							Pbo fields = dmw.oU();
							for (int j = 0; j < dmw.oo(); j++)
							{
								dmw.X(j);
								for (int k = 0; k < fields.G(); k++)
								{
									Hdl field = (Hdl)fields.N(k);
									AddFieldInfo(field.Y(), field.V());
								}
							}
						}
					}
					PuP results = sw.QE();
					Pbi rows = new Pbi();
					results.RQ(true);
					results.RW(rows);
					// With NoData set, an empty row set is attached and no rows are read.
					aax = !noData;
					if (!aax)
					{
						return;
					}
					// Rows come from the "et_data" table when USE_ET_DATA_4_RETURN is on;
					// otherwise they come from "data" or any table whose name starts with "data_".
					for (int irx = 0; irx < dmw.r(); irx++)
					{
						dmw.f(irx);
						string rtype = dmw.oD().ToLower();
						aax = !useTabDlm5;
						if (!aax)
						{
							aax = !As.UM(rtype, "et_data");
							if (!aax)
							{
								for (int jrx = 0; jrx < dmw.oo(); jrx++)
								{
									dmw.X(jrx);
                                    String columnStr = dmw.K("ColumnStr[0]");
                                    this.AddRow(columnStr);
									firstRow = false;
								}
							}
						}
						else
						{
							aax = !rtype.Equals("data") && !rtype.StartsWith("data_");
							if (!aax)
							{
								for (int jrx = 0; jrx < dmw.oo(); jrx++)
								{
									dmw.X(jrx);
                                    String columnStr = dmw.K("ColumnStr[0]");
                                    this.AddRow(columnStr);
									firstRow = false;
								}
							}
						}
					}
				}
			}
			catch (System.Exception excp)
			{
				aax = base.s == null || base.s.Length <= 0 || this.E < 5;
				if (!aax)
				{
					Nq.S(base.s).Info(5, "Encountered an error during CallFunction: " + As.iA(excp));
					Nq.S(base.s).V(5, As.iM(excp));
				}
				throw new AP(excp);
			}
		}
		/// <summary>
		/// Every table's row count is first reset to 0 with dmw.a(0). FIELDS is then given one row
		/// per requested column with its fieldname set, and OPTIONS one row per condition parsed
		/// from Query. For example, Cols "A, B" yields two FIELDS rows, A and B. Cols "*" alone
		/// leaves FIELDS empty. It also writes the scalar parameters and returns NoData.
		/// </summary>
		private bool SetupRequest(bool noData, Fgl context)
		{
			string[] columns = r(tableParams, "Cols");
			// A single "*" means all columns, so columns becomes null and FIELDS stays at zero
			// rows.
			bool aax = (columns == null || columns.Length != 1 || !columns[0].Equals("*"));
			if (!aax)
			{
				columns = null;
			}
			string query = tableParams.sz("Query");
			for (int irx = 0; irx < dmw.r(); irx++)
			{
				dmw.f(irx);
				dmw.a(0);
				aax = !dmw.oD().ToLower().Equals("fields");
				if (!aax)
				{
					aax = columns == null || !(columns.Length > 0);
					if (!aax)
					{
						dmw.a(columns.Length);
						for (int jrx = 0; jrx < columns.Length; jrx++)
						{
							dmw.X(jrx);
							Pbo fields = dmw.oU();
							for (int k = 0; k < fields.G(); k++)
							{
								Hdl field = (Hdl)fields.N(k);
								aax = !field.Y().ToLower().Equals("fieldname");
								if (!aax)
								{
									field.L(columns[jrx]);
								}
							}
						}
					}
				}
				else
				{
					aax = !dmw.oD().ToLower().Equals("options");
					if (!aax)
					{
						aax = query == null || !(query.Length > 0);
						if (!aax)
						{
							Pbo conditions = Hgy.e(query);
							dmw.a(conditions.G());
							for (int j = 0; j < conditions.G(); j++)
							{
								dmw.X(j);
								Pbo fields = dmw.oU();
								for (int k = 0; k < fields.G(); k++)
								{
									Hdl field = (Hdl)fields.N(k);
									aax = !As.UM(field.Y(), "text");
									if (!aax)
									{
										// dmx, H and dmy are set before field.L, so if L throws,
										// xy's catch reports the allowed and entered lengths; on
										// success dmx goes back to false.
										dmx = true;
										this.H = "Failed on condition \"" + (string)conditions.p(j)
											+ "\". The entered condition exceeds the maximum length allowed by SAP. Please enter a shorter condition. The allowed length is: "
											+ field.w() + ", the entered length is: " + As.iT(query).Length + ".";
										dmy = 500;
										field.L((string)conditions.p(j));
										dmx = false;
									}
								}
							}
						}
					}
				}
			}
			dmw.K("IncludeColumnStr=True");
			// The table name is always sent upper-cased.
			Hgy.e(dmw, "QUERY_TABLE", tableParams.sz("Table").ToUpper());
			aax = !As.UB(tableParams.sz("GET_SORTED"), false);
			if (!aax)
			{
				Hgy.e(dmw, "GET_SORTED", "X");
			}
			noData = As.UB(tableParams.sz("NoData"), false);
			aax = !noData;
			if (!aax)
			{
				// The raw NoData text is passed on, not a normalized flag.
				Hgy.e(dmw, "NO_DATA", tableParams.sz("NoData"));
			}
			useTabDlm = As.UB(tableParams.sz("UseDelimiter"), false);
			useTabDlm5 = As.UB(tableParams.sz("USE_ET_DATA_4_RETURN"), false);
			// USE_ET_DATA_4_RETURN implies delimiter mode; its delimiter is "~", otherwise "\0".
			useTabDlm = useTabDlm || useTabDlm5;
			aax = !useTabDlm;
			if (!aax)
			{
				delim = this.useTabDlm5 ? "~" : "\0";
				Hgy.e(dmw, "DELIMITER", delim);
			}
			// The client is stored in the context only when none is there, which lets a later xy
			// on the same context reuse it.
			HeN client = (HeN)context.dR("sapclient");
			aax = !(client == null);
			if (!aax)
			{
				client = new HeN(dmw);
				context.nP("sapclient", client);
			}
			bool result = noData;
			return result;
		}
		/// <summary>
		/// Splits a comma-separated input into trimmed parts. A null or empty value gives an empty
		/// array; for example, "a, b" gives ["a", "b"].
		/// </summary>
		protected internal string[] r(Pyl sw, string name)
		{
			string value = sw.sz(name);
			string[] result;
			bool aax = !(value == null);
			if (!aax)
			{
				result = new string[0];
			}
			else
			{
				aax = !"".Equals(value);
				if (!aax)
				{
					result = new string[0];
				}
				else
				{
					string[] parts = As.Pd(value, ",");
					result = new string[parts.Length];
					for (int irx = 0; irx < parts.Length; irx++)
					{
						result[irx] = parts[irx].Trim();
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Runs its copy only once, guarded by rfmNames being null. The loop is bounded by the
		/// names count, so offsetList and lengthList must hold at least as many entries.
		/// </summary>
		private void InitFields()
		{
			bool aax = !(this.rfmNames == null);
			if (!aax)
			{
				this.rfmNames = new string[this.names.p()];
				fieldOffsets = new int[offsetList.p()];
				fieldLengths = new int[lengthList.p()];
				for (int irx = 0; irx < this.names.p(); irx++)
				{
					this.rfmNames[irx] = this.names.h(irx);
					fieldOffsets[irx] = offsetList.h(irx);
					fieldLengths[irx] = lengthList.h(irx);
				}
			}
		}
		/// <summary>
		/// Sorts one field entry by name: "fieldname" goes to names, and "length" and "offset" are
		/// parsed as integers into their lists. Other names are ignored. The bytes are decoded with
		/// encoding T when it is set, otherwise with As.Pg. Int32.Parse throws on non-numeric text.
		/// </summary>
		private void AddFieldInfo(string name, byte[] value)
		{
			bool aax = !As.UM(name, "fieldname");
			if (!aax)
			{
				aax = As.Uz(this.T);
				if (!aax)
				{
					this.names.Add(As.Pz(value, this.T).Trim());
				}
				else
				{
					this.names.Add(As.Pg(value).Trim());
				}
			}
			else
			{
				aax = !As.UM(name, "length");
				if (!aax)
				{
					aax = As.Uz(this.T);
					if (!aax)
					{
						lengthList.Add(Int32.Parse(As.Pz(value, this.T).Trim()));
					}
					else
					{
						lengthList.Add(Int32.Parse(As.Pg(value).Trim()));
					}
				}
				else
				{
					aax = !As.UM(name, "offset");
					if (!aax)
					{
						aax = As.Uz(this.T);
						if (!aax)
						{
							offsetList.Add(Int32.Parse(As.Pz(value, this.T).Trim()));
						}
						else
						{
							offsetList.Add(Int32.Parse(As.Pg(value).Trim()));
						}
					}
				}
			}
		}
		/// <summary>
		/// SplitRow runs first because, on the first row, it fills resultSet's name-to-index map;
		/// only then is resultSet attached to the results. After that the row is added and emitted
		/// with Qd.
		/// </summary>
		private void AddRow(string columnStr)
		{
			Pbo row = SplitRow(columnStr);
			bool aax = !firstRow;
			if (!aax)
			{
				tableParams.QE().RW(this.resultSet);
			}
			tableParams.QE().Rg(row);
			tableParams.Qd();
		}
		/// <summary>
		/// In delimiter mode, a missing trailing part becomes "". In fixed-width mode each field is
		/// cut at its offset and length, and a short row is cut off at its end. For example, with
		/// offset 3 and length 4, a row of 10 gives chars 3 to 7, a row of 5 gives chars 3 to 5,
		/// and a row of 3 gives "".
		/// </summary>
		private Pbo SplitRow(string columnStr)
		{
			InitFields();
			Pbo row = new Pbo(rfmNames.Length);
			string[] parts = this.useTabDlm ? As.j(columnStr, false, delim, false) : null;
			for (int index = 0; index < rfmNames.Length; index++)
			{
				string value = "";
				bool aax = !this.useTabDlm;
				if (!aax)
				{
					value = index < parts.Length ? parts[index] : "";
				}
				else
				{
					aax = !nonUnicode;
					if (!aax)
					{
						// Non-Unicode rows are measured in UTF-8 bytes, so offsets count bytes
						// rather than characters.
						byte[] bytes = As.Pe(columnStr, "utf-8");
						int offset = fieldOffsets[index];
						int length = fieldLengths[index];
						// The bounds test compares the byte length of the row with the byte
						// offsets.
						aax = bytes.Length <= offset + length;
						if (!aax)
						{
							value = As.Uh(bytes, offset, length);
						}
						else
						{
							aax = bytes.Length <= offset;
							if (!aax)
							{
								value = As.Uh(bytes, offset, bytes.Length - offset);
							}
						}
					}
					else
					{
						int offset = fieldOffsets[index];
						int length = fieldLengths[index];
						aax = columnStr.Length <= offset + length;
						if (!aax)
						{
							value = PbT.j(columnStr, offset, offset + length);
						}
						else
						{
							aax = columnStr.Length <= offset;
							if (!aax)
							{
								value = PbT.j(columnStr, offset, columnStr.Length);
							}
						}
					}
				}
				aax = !firstRow;
				if (!aax)
				{
					// The first row records each lower-cased field name against its column index
					// in resultSet.
					this.resultSet.h(this.rfmNames[index].ToLower(), index);
				}
				row.Add(value);
			}
			Pbo result = row;
			return result;
		}
		/// <summary>
		/// Called for each element received during a call, and only in Event mode with no error
		/// stored yet. While fields are being fetched, "fields" entries go to AddFieldInfo. During
		/// the main call, data elements become rows: for /SAPDS/RFC_READ_TABLE2 the element named
		/// by the first entry of the client's w() list is used, otherwise et_data or data and
		/// data_*. A Ny is stored in ex, for xy to rethrow, rather than thrown here.
		/// </summary>
		protected internal override void EA(string element, string name, byte[] value)
		{
			bool aax = ex != null || !pushType.Equals("Event");
			if (!aax)
			{
                    try
                    {
                        aax = !fetchingFields;
                        if (!aax)
                        {
                            aax = !As.UM(element, "fields");
                            if (!aax)
                            {
                                AddFieldInfo(name, value);
                            }
                        }
                        else
                        {
                            aax = !received;
                            if (!aax)
                            {
                                String queryStr = dmw.w();
                                aax = !As.UM("/SAPDS/RFC_READ_TABLE2", queryStr);
                                if (!aax)
                                {
                                    String fname = ((HdZ)((HRv)dmw).w().N(0)).h();
                                    aax = !As.UM(element, fname);
                                    if (!aax)
                                    {
                                        String columnStr = dmw.K("ColumnStr[0]");
                                        this.AddRow(columnStr);
                                        firstRow = false;
                                    }
                                }
                                else
                                {
                                    aax = !useTabDlm5;
                                    if (!aax)
                                    {
                                        aax = !As.UM(element, "et_data");
                                        if (!aax)
                                        {
                                            String columnStr = dmw.K("ColumnStr[0]");
                                            this.AddRow(columnStr);
                                            firstRow = false;
                                        }
                                    }
                                    else
                                    {
                                        aax = !As.UM(element, "data") && !element.ToLower().StartsWith("data_");
                                        if (!aax)
                                        {
                                            String columnStr = dmw.K("ColumnStr[0]");
                                            this.AddRow(columnStr);
                                            firstRow = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Ny error)
                    {
                        ex = error;
                    }
                }
		}
		/// <summary>
		/// Set by EA and checked by xy after the main call.
		/// </summary>
		private Ny ex = null;
		private Pbi resultSet = new Pbi();
		private PbN<string> names = new PbN<string>();
		private PbN<int> offsetList = new PbN<int>();
		private PbN<int> lengthList = new PbN<int>();
		private string[] rfmNames = null;
		private int[] fieldLengths = null;
		/// <summary>
		/// Defaults to Event mode unless PushType is given.
		/// </summary>
		private string pushType = "Event";
		private bool useTabDlm = false;
		private bool useTabDlm5 = false;
		private string delim = "\0";
		/// <summary>
		/// True until the first row is added; AddRow and SplitRow use it to bind resultSet and fill
		/// its name map once.
		/// </summary>
		private bool firstRow = true;
		private bool received = false;
		private bool fetchingFields = false;
		private bool nonUnicode = false;
		public Heo()
		{
		}
	}
	/// <summary>
	/// Wraps a client so it can be kept in the context; xd closes it with Wu only when ow() reports
	/// it open.
	/// </summary>
	internal sealed class HeN : lJ
	{
		public HRl O = null;
		public HeN(HRl client)
		{
			O = client;
		}
		public void xd()
		{
			bool fa = O == null || !O.ow();
			if (!fa)
			{
				O.Wu();
			}
		}
	}
	/// <summary>
	/// Lists queries filtered by UserGroup and Query, both defaulting to "*", and emits one row per
	/// query with QueryName, UserGroup and Variant. The client m is closed in finally, whether or
	/// not listing worked.
	/// </summary>
	internal class HeW : Hgs, sv
	{
		public string dt()
		{
			string sql = "";
			return sql;
		}
		public void xy(Pyl dwa)
		{
			bool ica;
			try
			{
				Y(dwa);
				string userGroup = "*";
				string query = "*";
				ica = As.Uz(dwa.sz("UserGroup"));
				if (!ica)
				{
					userGroup = dwa.sz("UserGroup");
				}
				ica = As.Uz(dwa.sz("Query"));
				if (!ica)
				{
					query = dwa.sz("Query");
				}
				ica = !As.Uz(dwa.sz("Workspace"));
				if (!ica)
				{
					// An empty Workspace selects Hgm.s.
					this.m.T(Hgm.s);
				}
				else
				{
					// "global" selects Hgm.s and "local" selects Hgm.W. Any other workspace value
					// leaves the workspace as it was.
					ica = !dwa.sz("workspace").ToLower().Equals("global");
					if (!ica)
					{
						this.m.T(Hgm.s);
					}
					else
					{
						ica = !dwa.sz("workspace").ToLower().Equals("local");
						if (!ica)
						{
							this.m.T(Hgm.W);
						}
					}
				}
				this.m.D(userGroup);
				this.m.I(query);
				this.m.AI();
				Pbo queries = this.m.h();
				for (int index = 0; index < queries.G(); index++)
				{
					Hdd item = (Hdd)queries.N(index);
					dwa.dH("QueryName", item.p());
					dwa.dH("UserGroup", item.K());
					dwa.dH("Variant", item.h());
					dwa.Qd();
				}
			}
			catch (System.Exception error)
			{
				string message = error.Message;
				// The formatted error with dmr and dms is thrown only when H is true and RFCUrl is
				// not empty; otherwise the plain message is rethrown.
				ica = !this.H || As.Uz(dwa.sz("RFCUrl"));
				if (!ica)
				{
					throw HeA.N("ListQueries", "ERROR: {0}. Message: {1}", dmr, dms);
				}
				throw new AP(message);
			}
			finally
			{
				this.m.Wu();
			}
		}
		public HeW()
		{
		}
	}
	/// <summary>
	/// Maps English message formats to Japanese text; the shared instance G serves j and N.
	/// </summary>
	internal class HeA : m
	{
		private Pdb<string, string> translations = null;
		protected internal HeA()
		{
			translations = new Pdb<string, string>();
			translations.L("Only single characters are supported as a column separator at this time.", "現時点では、一文字の列区切りだけがサポートされています。");
			translations.L("ERROR: {0}. Message: {1}", "エラー: {0}. メッセージ: {1}");
			translations.L("An error occurred while reading the selection criteria.", "選択基準の読み取り中にエラーが発生しました。");
			translations.L("The specified parameter {0} is not recognized as a valid selection criteria.", "指定されたパラメーター{0}は、有効な選択基準として認識されません。");
			translations.L("An equal number of input values for the table names, table columns, table values, and table rows must be specified.", "テーブル名、テーブル列、テーブル値、およびテーブル行には、同じ数の入力値を指定する必要があります。");
			translations.L("The row count could not be determined. Make sure the custom RFC_READ_TABLE has been added.", "行数を特定できませんでした。カスタムRFC_READ_TABLEが追加されていることを確認してください。");
			translations.L("The connection type {0} is invalid. Valid values are Netweaver, Classic, Classic_Unicode, Soap, or Jco", "接続タイプ{0}は無効です。有効な値は、Netweaver、Classic、Classic_Unicode、Soap、またはJcoです");
			translations.L("The Host, MessageServer, or RFCURL must be specified.", "Host、MessageServer、またはRFCURLを指定する必要があります。");
			translations.L("The Location connection property must be specified. The Location is the folder where schema files are created.", "Location接続プロパティを指定する必要があります。Locationは、スキーマファイルが作成されるフォルダーです。");
			translations.L("The query cannot contain a '*' when creating a schema for the query.", "クエリーのスキーマを作成する場合、クエリーに'*'を含めることはできません。");
			translations.L("A variant cannot not be specified for this query. There are no variants available for the query.", "このクエリーにバリアントは指定できません。このクエリーで使用できるバリアントはありません。");
			translations.L("The specified variant is not available for this query. The available variants are the following: {0}.", "指定されたバリアントは、このクエリーで使用できません。使用できるバリアントは次のとおりです: {0}。");
			translations.L("Error returned from SAP when retrieving data from {0}. {1} = {2}", "{0}からデータを取得するときにSAPからエラーが返されました。{1} = {2}");
			translations.L("You have selected to return {0} bytes worth of data per row. However, SAP only allows 512 bytes to be returned. Select fewer columns to avoid this error. If you need to select more than 512 bytes of data, you can install the Z_CUSTOM_READ_TABLE function to SAP and update the connection to refer to it.", "1行あたり{0}バイトのデータを返すように選択されていますが、SAPは512バイトまでしか返すことができません。このエラーを避けるには、選択する列の数を減らしてください。512バイトを超えるデータを選択する必要がある場合は、Z_CUSTOM_READ_TABLE関数をSAPにインストールし、それを参照するように接続を更新します。");
			translations.L("{0} SAP row buffer exceeded. Fewer columns must be selected.", "{0} SAP行バッファを超えました。選択する列の数を減らしてください。");
		}
		/// <summary>
		/// Translates only when language equals Am.w. Text with no translation, or an empty one, is
		/// returned unchanged.
		/// </summary>
		public string y(string language, string text)
		{
			string result = text;
			bool aax = !language.Equals(Am.w);
			if (!aax)
			{
				string translated = translations.f(text);
				aax = As.Uz(translated);
				if (!aax)
				{
					result = translated;
				}
			}
			string qba = result;
			return qba;
		}
		public static string j(string format, params object[] args)
		{
			string message = Am.r(G, format, args);
			return message;
		}
		public static Ny N(string operation, string format, params object[] args)
		{
			Ny error = Am.h(G, operation, format, args);
			return error;
		}
		public static HeA G = new HeA();
	}
	internal class HeR
	{
		/// <summary>
		/// The private constructor prevents instances from being created.
		/// </summary>
		private HeR()
		{
		}
	}
	/// <summary>
	/// Handles transaction verbs. The Heg under key h(connection) in the context is the open
	/// transaction, so autocommit means no Heg is stored. COMMIT and ROLLBACK start a new
	/// transaction right after, which keeps the connection in manual mode. Unknown verbs are logged
	/// at level 3. All errors, including the ones thrown here, are rewrapped as Ny
	/// "SAPTransaction".
	/// </summary>
	internal class Hed : Hgu, sv
	{
		public string dt()
		{
			string sql = "";
			return sql;
		}
		public void xy(Pyl sw)
		{
			string verb = sw.sz("Verb");
			ve connection = (ve)sw.Rl("connection");
			string key = h(connection);
			Heg transaction = null;
			FFb context = connection.gy();
			bool ica;
			uN log;
			ica = (context != null);
			if (ica)
			{
				transaction = (Heg)context.dR(key);
			}
			try
			{
				bool autoCommit, requested;
				autoCommit = (transaction == null);
				ica = !As.UM(verb, "GETAUTOCOMMIT");
				if (!ica)
				{
					// The flag is appended to "", so the output is "True" or "False".
					sw.dH("autocommit", autoCommit + "");
					sw.Qd();
					return;
				}
				else
				{
					ica = !As.UM(verb, "SETAUTOCOMMIT");
					if (!ica)
					{
						requested = As.UB(sw.sz("AutoCommit"), true);
						// Setting autocommit to its current value does nothing. Turning it on
						// commits and closes the open transaction, and turning it off starts a new
						// one.
						ica = !(autoCommit == requested);
						if (!ica)
						{
							return;
						}
						ica = !requested;
						if (!ica)
						{
							Commit(sw, transaction, context, key);
							Close(transaction, context, key);
						}
						else
						{
							Begin(sw, new Heg(), context, key);
						}
					}
					else
					{
						ica = !As.UM(verb, "BEGIN");
						if (!ica)
						{
							// BEGIN does nothing when a transaction is already open.
							ica = autoCommit;
							if (!ica)
							{
								return;
							}
							Begin(sw, new Heg(), context, key);
						}
						else
						{
							ica = !As.UM(verb, "COMMIT");
							if (!ica)
							{
								ica = !(transaction == null);
								if (!ica)
								{
									throw new Ny("SAPTransaction", "Transaction Commit failed. The transaction does not begin.");
								}
								Commit(sw, transaction, context, key);
								Begin(sw, new Heg(), context, key);
							}
							else
							{
								ica = !As.UM(verb, "ROLLBACK");
								if (!ica)
								{
									ica = !(transaction == null);
									if (!ica)
									{
										throw new Ny("SAPTransaction", "Transaction RollBack failed. The transaction does not begin.");
									}
									RollBack(sw, transaction, context, key);
									Begin(sw, new Heg(), context, key);
								}
								else
								{
									log = connection.EO();
									ica = log == null;
									if (!ica)
									{
										log.Jx(3, "SAPTransaction", As.Pl("The operation '{0}' is not implement", verb));
									}
								}
							}
						}
					}
				}
			}
			catch (System.Exception error)
			{
				throw new Ny("SAPTransaction", As.iA(error), error);
			}
		}
		/// <summary>
		/// The transaction id is put into the request context before C(sw) creates the client; then
		/// the client is kept in the transaction and the transaction is stored under key.
		/// </summary>
		private void Begin(Pyl sw, Heg transaction, FFb context, string key)
		{
			SetTransactionId(sw, transaction.e());
			HRl client = C(sw);
			transaction.e(client);
			context.nP(key, transaction);
		}
		/// <summary>
		/// Calls BAPI_TRANSACTION_COMMIT with WAIT "X" in the order used elsewhere: name with X,
		/// V(), parameters, then K() to execute. Then it closes the transaction and removes it from
		/// the context.
		/// </summary>
		private void Commit(Pyl sw, Heg transaction, FFb context, string key)
		{
			SetTransactionId(sw, transaction.e());
			HRl client = C(sw);
			client.X("BAPI_TRANSACTION_COMMIT");
			client.V();
			Hgy.e(client, "WAIT", "X");
			client.K();
			Close(transaction, context, key);
		}
		private void RollBack(Pyl sw, Heg transaction, FFb context, string key)
		{
			SetTransactionId(sw, transaction.e());
			HRl client = C(sw);
			client.X("BAPI_TRANSACTION_ROLLBACK");
			client.V();
			client.K();
			Close(transaction, context, key);
		}
		/// <summary>
		/// Either argument may be null. The client is closed and the id cleared through xd, and the
		/// context entry for key is removed.
		/// </summary>
		private void Close(Heg transaction, FFb context, string key)
		{
			bool aax = transaction == null;
			if (!aax)
			{
				transaction.xd();
			}
			aax = context == null;
			if (!aax)
			{
				context.dv(key);
			}
		}
		private void SetTransactionId(Pyl sw, string transactionId)
		{
			Psc context = ((PuH)sw.Qn()).D();
			context.Ot("transaction_id", transactionId);
		}
		public Hed()
		{
		}
		public static readonly string g = "SAPTransaction";
	}
	/// <summary>
	/// Holds one transaction's client and id; the id comes from As.T() at construction and is
	/// cleared by xd.
	/// </summary>
	internal class Heg : lJ
	{
		private HRl rfcClient = null;
		private string transactionId = null;
		public Heg()
		{
			transactionId = As.T();
		}
		public void xd()
		{
			bool aax = this.rfcClient == null || !this.rfcClient.ow();
			if (!aax)
			{
				this.rfcClient.Wu();
			}
			transactionId = null;
		}
		public void e(HRl client)
		{
			this.rfcClient = client;
		}
		public HRl w()
		{
			HRl client = this.rfcClient;
			return client;
		}
		public string e()
		{
			string id = transactionId;
			return id;
		}
	}
	/// <summary>
	/// Tests a connection by creating the client and opening it if ow() is false. A Ny becomes the
	/// formatted error only when dmx is set and RFCUrl is not empty. The client is closed in
	/// finally unless this.e(dmz) is true.
	/// </summary>
	internal class Hee : Hgu, sv
	{
		public string dt()
		{
			string sql = "";
			return sql;
		}
		public void xy(Pyl sw)
		{
			bool ssx;
			try
			{
				C(sw);
				ssx = dmw.ow();
				if (!ssx)
				{
					dmw.Wm();
				}
			}
			catch (Ny error)
			{
				ssx = (!dmx || As.Uz(sw.sz("RFCUrl")));
				if (!ssx)
				{
					throw HeA.N("Test Connection", "ERROR: {0}. Message: {1}", dmy, this.H);
				}
				else
				{
					throw error;
				}
			}
			finally
			{
				ssx = this.e(dmz);
				if (!ssx)
				{
					dmw.Wu();
				}
			}
		}
		public Hee()
		{
		}
	}
	internal class Hei
	{
		public static Pdb<string, System.Type> C;
		public static Pdb<string, System.Type> E;
		public static FuP b;
		/// <summary>
		/// Builds a layer chain with FdK innermost and Fds around it, then FmP outermost. Pey is
		/// inserted under FmP only when mode is the same reference as FTZ.B.
		/// </summary>
		public static RA q(ic source, FTZ mode)
		{
			RA result;
			bool aax = !object.ReferenceEquals(mode, FTZ.B);
			if (!aax)
			{
				RA dataLayer = new FdK(source, null);
				RA reuseLayer = new Fds(source, dataLayer);
				RA methodLayer = new Pey(source, reuseLayer);
				RA dataSet = new FmP(source, methodLayer);
				result = dataSet;
			}
			else
			{
				RA dataLayer = new FdK(source, null);
				RA reuseLayer = new Fds(source, dataLayer);
				RA dataSet = new FmP(source, reuseLayer);
				result = dataSet;
			}
			return result;
		}
		/// <summary>
		/// Fills the shared settings b with FuH keys, such as the date format "yyyy-MM-dd" and host
		/// property names. It also maps operation names to the types that implement them in C, and
		/// leaves E null.
		/// </summary>
		static Hei()
		{
			C = new Pdb<string, System.Type>();
			E = null;
			b = new FuP();
			b.G(FuH.G, Fil.bvz);
			b.G(FuH.F, new string[] { "yyyy-MM-dd" });
			b.G(FuH.H, false);
			b.G(FuH.ag, new string[] { "COUNT" });
			b.G(FuH.ax, typeof(HiJ));
			b.G(FuH.AB, new string[] { "Host", "GatewayHost" });
			b.G(FuH.ACK, new string[] { "ReplicateDateTimeColumn" });
			b.G(FuH.ADO, new string[] { "ReplicateDateTimeColumn" });
			b.G(FuH.AFZ, true);
			b.G(FuH.AD, true);
			b.G(FuH.AGW, Fms.A);
			b.G(FuH.V, new string[] { "SAPParameterType=ParameterType" });
			b.G(FuH.AHX, true);
			b.G(FuH.N, "HEXTEXT");
			C.L("MELMETRO.SAPADOOPS.CREATEFUNCTIONSCHEMA", typeof(Hev));
			C.L("MELMETRO.SAPADOOPS.CREATEQUERYSCHEMA", typeof(Hel));
			C.L("MELMETRO.SAPADOOPS.CREATESCHEMA", typeof(HeJ));
			C.L("MELMETRO.SAPADOOPS.EXECUTEFUNCTION", typeof(Hey));
			C.L("MELMETRO.SAPADOOPS.EXECUTEOPERATION", typeof(Hes));
			C.L("MELMETRO.SAPADOOPS.EXECUTEQUERY", typeof(HeT));
			C.L("MELMETRO.SAPADOOPS.RFCGETTABLE", typeof(HeK));
			C.L("MELMETRO.SAPADOOPS.LISTVIEWS", typeof(HiR));
			C.L("MELMETRO.SAPADOOPS.LISTCOLUMNS", typeof(Him));
			C.L("MELMETRO.SAPADOOPS.RETRIEVEDATA", typeof(Hii));
			C.L("MELMETRO.SAPADOOPS.LISTPROCEDURES", typeof(HiP));
			C.L("MELMETRO.SAPADOOPS.LISTPROCEDUREPARAMETERS", typeof(HiF));
			C.L("MELMETRO.SAPADOOPS.GETDELETED", typeof(HeZ));
			C.L("COREOPS.CREATESCHEMA", typeof(ue));
			C.L("MELMETRO.SAPADOOPS.TRANSACTION", typeof(Hiy));
		}
		public Hei()
		{
		}
	}
}
