/*
 * Five handlers each take a request in aY, read named inputs from it through RC, RB and tm, make a
 * sequence of calls on a member object (H in iSr, eay in the others), and write results back with
 * tH, calling oC or tg after each group of values. iSr works with the query named by Queryname and
 * its selection criteria. iSi calls the function named by Function with parameters and input
 * tables, then pushes results in one of three PushType modes. iSe lists a function's parameters
 * and table columns, iSh calls RFC_FUNCTION_SEARCH, and iSX calls DDIF_FIELDINFO_GET once per
 * listed table. Each finally calls Sw under its own condition.
 */
using System;

namespace rys250J
{
	internal class iSr : iSQ, AY
	{
		public string xn()
		{
			string empty = string.Empty;
			return empty;
		}

		/// <summary>
		/// Checks for UserGroup and Queryname with iAc.aB before any call on H, applies Workspace,
		/// Limit, the criteria lists and Variant, then writes one output row per result with each
		/// value keyed by its column's QueryFieldsOriginalName.
		/// </summary>
		public void aY(iej request)
		{
			try
			{
				iAc.aB(request, "UserGroup");
				iAc.aB(request, "Queryname");
				this.X(request);
				string userGroup = request.RC("UserGroup");
				// An empty Workspace is handled like "global". Any value other than global or
				// local (compared case-insensitively) leaves H.h uncalled.
				if (tQ.nd(request.RC("Workspace")))
				{
					H.h(iAh.Y);
				}
				else
				{
					if (request.RC("Workspace").ToLower().Equals("global"))
					{
						H.h(iAh.Y);
					}
					else
					{
						if (request.RC("Workspace").ToLower().Equals("local"))
						{
							H.h(iAh.dzn);
						}
					}
				}
				H.s(request.RC("Queryname"));
				H.l(userGroup);
				// ebc is cleared before and after H.uz, and again around H.ue. The catch block
				// throws the formatted ERROR message only when ebc is true.
				this.ebc = false;
				H.uz();
				this.ebc = false;
				// Limit is parsed with tQ.Hg only when it is non-empty, so an absent Limit leaves
				// H.T uncalled.
				if (!(tQ.nd(request.RC("Limit"))))
				{
					H.T(tQ.Hg(request.RC("Limit")));
				}
				// The five criteria lists are parallel and must report the same RB count, for
				// example 2, 2, 2, 2, 2. Any mismatch throws before any criterion is added.
				if (!((request.RB("ParamIndex") == request.RB("ParamUpperLimit") && request.RB("ParamUpperLimit") == request.RB("ParamLowerLimit")) && request.RB("ParamLowerLimit") == request.RB("ParamRangeOption") && request.RB("ParamLowerLimit") == request.RB("ParamName")))
				{
					throw iSW.j("An error occurred while reading the selection criteria.", new object[0])
					;
				}
				int paramNumber = 0;
				for (;;)
				{
					if (paramNumber >= request.RB("ParamIndex"))
					{
						break;
					}
					int paramIndex = tQ.Hg(request.tm("ParamIndex", paramNumber));
					string upperLimit = request.tm("ParamUpperLimit", paramNumber);
					string lowerLimit = request.tm("ParamLowerLimit", paramNumber);
					string rangeOption = request.tm("ParamRangeOption", paramNumber);
					int option = 0;
					// paramIndex must lie in 0..H.uT() inclusive; an index outside that range
					// throws.
					if (paramIndex < 0 || paramIndex > H.uT())
					{
						throw iSW.j("The specified parameter {0} is not recognized as a valid selection criteria.", new object[]
						{
							request.RC("ParamName")
						});
					}
					// Range codes map to option numbers EQ=0, NE=1, GT=2, LT=3, GE=4, LE=5, BT=6,
					// NB=7, CP=8 and NP=9. The comparison is case-sensitive, and an unknown code
					// keeps option 0, the same as EQ.
					if (rangeOption.Equals("EQ"))
					{
						option = 0;
					}
					else
					{
						if (rangeOption.Equals("NE"))
						{
							option = 1;
						}
						else
						{
							if (rangeOption.Equals("GT"))
							{
								option = 2;
							}
							else
							{
								if (rangeOption.Equals("LT"))
								{
									option = 3;
								}
								else
								{
									if (rangeOption.Equals("GE"))
									{
										option = 4;
									}
									else
									{
										if (rangeOption.Equals("LE"))
										{
											option = 5;
										}
										else
										{
											if (rangeOption.Equals("BT"))
											{
												option = 6;
											}
											else
											{
												if (rangeOption.Equals("NB"))
												{
													option = 7;
												}
												else
												{
													if (rangeOption.Equals("CP"))
													{
														option = 8;
													}
													else
													{
														if (rangeOption.Equals("NP"))
														{
															option = 9;
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					// Each criterion is appended after H.G(paramIndex). For example, "BT" with
					// upper "20" and lower "10" adds iLW("20", "10", 6, 0).
					H.G(paramIndex);
					H.e().Add(new iLW(upperLimit, lowerLimit, option, 0));
					paramNumber++;
				}
				// Variant is optional and is converted with tQ.YH before it is passed to H.b.
				string variant = request.RC("Variant");
				if (!tQ.nd(variant))
				{
					H.b(tQ.YH(variant));
				}
				this.ebc = false;
				H.ue();
				this.ebc = false;
				// Logging needs both a non-null h and Q of at least 3. The message reports the
				// H.z() count.
				if (!(this.h == null || this.Q < 3))
				{
					this.h.nn(3, VF.TI, string.Concat(new object[]
					{
						"Executed query ",
						request.RC("Queryname"),
						", found ",
						H.z(),
						" results."
					}), new object[0]
					);
				}
				// For each of the H.z() rows, every field of H.M() is written under the trimmed
				// QueryFieldsOriginalName[column] passed through tQ.nM. oC follows each row, so 3
				// rows of 4 fields give 12 tH calls and 3 oC calls.
				for (int row = 0; row < H.z(); row++)
				{
					H.e(row);
					iVB fields = H.M();
					for (int column = 0; column < fields.T(); column++)
					{
						string value = "";
						iLS field = (iLS)fields.d(column);
						// When D is non-empty, values are converted by tQ.Qg using D; otherwise
						// tQ.Pd is used.
						if (!(tQ.nd(this.D)))
						{
							value = tQ.Qg(field.b(), this.D);
							request.tH(tQ.nM(H.W("QueryFieldsOriginalName[" + column + "]").Trim()), value);
						}
						else
						{
							value = tQ.Pd(field.b());
							request.tH(tQ.nM(H.W("QueryFieldsOriginalName[" + column + "]").Trim()), value);
						}
						// Per-value logging covers only row 0, so the log holds one line per
						// column rather than one per cell.
						if (row == 0 && this.h != null && this.Q >= 3)
						{
							this.h.nn(3, VF.TI, string.Concat(new string[]
							{
								"Found result value \"",
								value,
								"\", for SAP Query column [",
								H.W("QueryFieldsOriginalName[" + column + "]").Trim(),
								"]."
							}), new object[0]
							);
						}
					}
					request.oC();
				}
			}
			catch (System.Exception ex)
			{
				string message = ex.Message;
				// A message containing NO_DATA_SELECTED is swallowed, so the call ends normally
				// without further rows. Other failures become the formatted ERROR when ebc is true
				// and RFCUrl is given; otherwise they become an Fe carrying the original message.
				if (message.IndexOf("NO_DATA_SELECTED") == -1)
				{
					if (this.ebc && !(tQ.nd(request.RC("RFCUrl"))))
					{
						throw iSW.j("ERROR: {0}. Message: {1}", new object[]
						{
							this.B,
							this.f
						});
					}
					throw new Fe(message)
					;
				}
			}
			finally
			{
				// Runs on success and on failure, whenever H is not null.
				if (H != null)
				{
					H.Sw();
				}
			}
		}
	}

	/// <summary>
	/// Calls a function and returns its results as View, FunctionModule or Iterate output. In
	/// Iterate mode, um, EC and aa collect values into currentRow and tableRows while eay.N() runs,
	/// and PushRows writes them out afterwards.
	/// </summary>
	internal class iSi : iAZ, AY
	{
		/// <summary>
		/// Kept so that PushRows, which takes no arguments, can write to the request's output.
		/// </summary>
		private iej activeRequest;

		/// <summary>
		/// When false, dataType 4 values are converted with tQ.YA, like dataType 30; when true,
		/// they go through iAc.e instead.
		/// </summary>
		private bool mapRawToVarchar;

		/// <summary>
		/// Holds the first de caught in um or EC. Once it is set, later callbacks do nothing, and
		/// aY throws it in Iterate mode before pushing rows.
		/// </summary>
		private de error = null;

		/// <summary>
		/// Lower-cased names from OutputParams; when empty, every export parameter passes the
		/// filter.
		/// </summary>
		private iVQ<string> outputParams = new iVQ<string>();

		/// <summary>
		/// Table names from OutputTables; when empty, every table passes the filter.
		/// </summary>
		private QiL<string> outputTables = new QiL<string>();

		/// <summary>
		/// Set to false only by OutputParams "PushNone".
		/// </summary>
		private bool pushOutputParams = true;

		/// <summary>
		/// True only around the no-argument eay.N() call, so the callbacks ignore values that
		/// arrive outside it.
		/// </summary>
		private bool executing = false;

		private string pushType = "View";

		/// <summary>
		/// Maps output names to positions: OutputParams names first, then OutputHashKeys, numbered
		/// consecutively from 0. For example, two params and one hash key get 0, 1 and 2.
		/// </summary>
		private rkB<string, int> columnIndexes = new rkB<string, int>();

		/// <summary>
		/// A single row that collects parameter values and cells that arrive outside a table row.
		/// </summary>
		private iVQ<string> currentRow = new iVQ<string>();

		private iVQ<string> tableRow = null;

		private bool inTableRow = false;

		/// <summary>
		/// One row per aa call that matched; um fills the latest one while inTableRow is true.
		/// </summary>
		private QiL<iVQ<string>> tableRows = new QiL<iVQ<string>>();

		public string xn()
		{
			string empty = string.Empty;
			return empty;
		}

		/// <summary>
		/// The order of steps matters. pushType, outputTables and columnIndexes must be set before
		/// eay.N(), because the callbacks read them during that call.
		/// </summary>
		public void aY(iej request)
		{
			try
			{
				this.activeRequest = request;
				iAc.aB(request, "Function");
				this.y(request);
				this.mapRawToVarchar = eaz.uD("MapRAWToVarchar", false);
				eay.N(request.RC("Function"));
				eay.G();
				eay.W("Charset=" + this.Q);
				// Each key matching param:* supplies a value. The name after "param:" is compared
				// with lower-cased parameter names, so only a lower-case suffix such as
				// param:limit can match. It is tried against both e() and A() parameter lists.
				string[] paramKeys = request.ot().pD("param:*");
				if (!(paramKeys == null || paramKeys.Length <= 0))
				{
					for (int keyIndex = 0; keyIndex < paramKeys.Length; keyIndex++)
					{
						string paramName = paramKeys[keyIndex].Substring("param".Length + 1);
						string paramValue = request.RC(paramKeys[keyIndex]);
						iVB importParams = ((inL)this.eay).e();
						for (int paramIndex = 0; paramIndex < importParams.T(); paramIndex++)
						{
							iAe parameter = (iAe)importParams.d(paramIndex);
							if (parameter.s().ToLower().Equals(paramName))
							{
								byte[] bytes;
								// When Q is empty, the value is encoded with the platform default
								// encoding; otherwise tQ.QW uses Q as the charset name.
								if (tQ.nd(this.Q))
								{
									bytes = System.Text.Encoding.Default.GetBytes(paramValue);
								}
								else
								{
									bytes = tQ.QW(paramValue, this.Q);
								}
								parameter.e(bytes, bytes.Length, this.Q);
							}
						}
						iVB otherParams = this.eay.A();
						for (int paramIndex = 0; paramIndex < otherParams.T(); paramIndex++)
						{
							iAe parameter = (iAe)otherParams.d(paramIndex);
							if (parameter.s().ToLower().Equals(paramName))
							{
								byte[] bytes;
								if (tQ.nd(this.Q))
								{
									bytes = System.Text.Encoding.Default.GetBytes(paramValue);
								}
								else
								{
									bytes = tQ.QW(paramValue, this.Q);
								}
								parameter.e(bytes, bytes.Length, this.Q);
							}
						}
					}
				}
				int columnIndex = 0;
				if (request.RB("InputTableName") > 0)
				{
					// Every InputTableName entry needs an InputTableRow entry at the same
					// position.
					if (request.RB("InputTableName") != request.RB("InputTableRow"))
					{
						throw iSW.j("An equal number of input values for the table names, table columns, table values, and table rows must be specified.", new object[0]);
					}
					for (int inputIndex = 0; inputIndex < request.RB("InputTableName"); inputIndex++)
					{
						string tableName = request.tm("InputTableName", inputIndex);
						int rowNumber = tQ.Hg(request.tm("InputTableRow", inputIndex));
						int targetRow = rowNumber;
						// Only the first table matched by tQ.Eo is filled. For each of its
						// columns, the value key is built by iAc.aC from table, column and row
						// number, and only keys present in the request are written.
						for (int tableIndex = 0; tableIndex < ((inL)eay).X(); tableIndex++)
						{
							eay.i(tableIndex);
							if (tQ.Eo(tableName, eay.y()))
							{
								iVB columns = eay.TT();
								for (int column = 0; column < columns.T(); column++)
								{
									string columnName = ((iLS)columns.d(column)).V();
									string valueKey = iAc.aC(new string[]
									{
										tableName,
										columnName,
										string.Concat(rowNumber)
									}, this.ebb);
									if (request.RB(valueKey) > 0)
									{
										// When the requested row is at or beyond eay.TI(), F
										// receives TI()+1 and targetRow becomes TI()-1 as read
										// after that call. For example, with TI() at 2 and row 5,
										// F receives 3. targetRow stays for the remaining columns
										// of the same entry.
										if (targetRow >= eay.TI())
										{
											eay.F(eay.TI() + 1);
											targetRow = eay.TI() - 1;
										}
										eay.U(targetRow);
										iLS field = (iLS)eay.TT().d(column);
										field.h(request.RC(valueKey));
									}
								}
								break;
							}
						}
					}
				}
				this.outputParams = new iVQ<string>();
				string[] outputParamNames = new string[0];
				this.pushOutputParams = true;
				// An empty OutputParams selects no names but keeps pushOutputParams true, so the
				// FunctionModule filter then passes every export parameter.
				if (!tQ.nd(request.RC("OutputParams")) && !tQ.Eo(request.RC("OutputParams"), "PushNone"))
				{
					outputParamNames = tQ.ba(request.RC("OutputParams"), true);
				}
				else
				{
					if (tQ.Eo(request.RC("OutputParams"), "PushNone"))
					{
						this.pushOutputParams = false;
					}
				}
				if (this.pushOutputParams)
				{
					string[] names = outputParamNames;
					for (int nameIndex = 0; nameIndex < names.Length; nameIndex++)
					{
						string outputParamName = names[nameIndex];
						this.outputParams.Add(outputParamName.ToLower());
						// The name is stored lower-cased in outputParams but unchanged in
						// columnIndexes; EC relies on both forms.
						this.columnIndexes.e(outputParamName, columnIndex++);
					}
				}
				if (!(tQ.nd(request.RC("OutputTables"))))
				{
					string[] outputTableNames = tQ.ba(request.RC("OutputTables"), true);
					string[] names = outputTableNames;
					for (int nameIndex = 0; nameIndex < names.Length; nameIndex++)
					{
						string outputTableName = names[nameIndex];
						this.outputTables.Add(outputTableName);
					}
				}
				if (!(tQ.nd(request.RC("OutputHashKeys"))))
				{
					string[] hashKeys = tQ.ba(request.RC("OutputHashKeys"), true);
					for (int keyIndex = 0; keyIndex < hashKeys.Length; keyIndex++)
					{
						this.columnIndexes.e(hashKeys[keyIndex], columnIndex++);
					}
				}
				this.pushType = "View";
				if (!(tQ.nd(request.RC("PushType"))))
				{
					this.pushType = request.RC("PushType");
				}
				// Iterate mode sets ParseTables=false and hands columnIndexes to the request
				// output before the call, so the callbacks can fill rows.
				if (this.pushType.Equals("Iterate"))
				{
					eay.W("ParseTables=false");
					iXU output = request.ov();
					output.pE(true);
					output.pK(this.columnIndexes);
				}
				this.executing = true;
				eay.N();
				this.executing = false;
				// When d(eaz) is false and tQ.eL matches eay.T() against "BAPI_", a
				// BAPI_TRANSACTION_COMMIT call follows with WAIT set to "X".
				if (!this.d(eaz) && tQ.eL(eay.T(), "BAPI_", true))
				{
					eay.N("BAPI_TRANSACTION_COMMIT");
					eay.G();
					iAc.i(eay, "WAIT", "X");
					eay.N();
				}
			}
			catch (de)
			{
				// When S is true and RFCUrl is given, the error is re-raised as the formatted
				// ERROR with f and B; otherwise throw; keeps the original exception.
				if (this.S && !(tQ.nd(request.RC("RFCUrl"))))
				{
					throw iSW.j("ERROR: {0}. Message: {1}", new object[]
					{
						base.f,
						base.B
					});
				}
				throw;
			}
			finally
			{
				if (!this.d(eaz))
				{
					eay.Sw();
				}
			}
			// In View mode, each row of each selected table becomes one output row with Table, Row
			// and repeated Column#/Name#/Value# entries. Every export parameter's name and value
			// is appended to every such row.
			if (iVm.X(this.pushType, "View"))
			{
				for (int tableIndex = 0; tableIndex < ((inL)eay).X(); tableIndex++)
				{
					eay.i(tableIndex);
					if (this.outputTables.to() == 0 || this.outputTables.Contains(eay.y()))
					{
						for (int row = 0; row < eay.TI(); row++)
						{
							eay.U(row);
							request.tH("Table", eay.y());
							request.tH("Row", string.Concat(row));
							iVB fields = eay.TT();
							for (int column = 0; column < fields.T(); column++)
							{
								iLS field = (iLS)fields.d(column);
								request.tH("Column#", string.Concat(column));
								request.tH("Name#", field.V());
								request.tH("Value#", iAc.e(field.b(), this.Q, false));
							}
							iVB exportParams = eay.s();
							for (int paramIndex = 0; paramIndex < exportParams.T(); paramIndex++)
							{
								iAe parameter = (iAe)exportParams.d(paramIndex);
								request.tH("Name#", parameter.s());
								request.tH("Value#", parameter.k());
							}
							request.oC();
						}
					}
				}
			}
			else
			{
				// In FunctionModule mode, the selected export parameters form one row, which is
				// emitted only when at least one passes the filter. Each table row then follows,
				// with keys built by iAc.aC from table and column name.
				if (iVm.X(this.pushType, "FunctionModule"))
				{
					if (this.pushOutputParams)
					{
						iVB exportParams = this.eay.s();
						if (exportParams.T() > 0)
						{
							int pushedCount = 0;
							for (int paramIndex = 0; paramIndex < exportParams.T(); paramIndex++)
							{
								iAe parameter = (iAe)exportParams.d(paramIndex);
								if (this.outputParams.T() == 0 || this.outputParams.Contains(parameter.s().ToLower()))
								{
									request.tH("Name#", parameter.s());
									request.tH("Value#", parameter.k());
									pushedCount++;
								}
							}
							if (pushedCount > 0)
							{
								request.oC();
							}
						}
					}
					for (int tableIndex = 0; tableIndex < ((inL)eay).X(); tableIndex++)
					{
						eay.i(tableIndex);
						if (this.outputTables.to() == 0 || this.outputTables.Contains(eay.y()))
						{
							for (int row = 0; row < eay.TI(); row++)
							{
								eay.U(row);
								iVB fields = eay.TT();
								for (int column = 0; column < fields.T(); column++)
								{
									iLS field = (iLS)fields.d(column);
									string[] keyParts = new string[]
									{
										eay.y(),
										field.V()
									};
									request.tH(iAc.aC(keyParts, this.ebb), iAc.e(field.b(), this.Q, base.H));
								}
								request.oC();
							}
						}
					}
				}
				else
				{
					// Any other PushType value writes nothing. A stored callback error is thrown
					// here, before any row is pushed.
					if (iVm.X(this.pushType, "Iterate"))
					{
						if (this.error != null)
						{
							throw this.error;
						}
						this.PushRows();
					}
				}
			}
		}

		/// <summary>
		/// Acts only in Iterate mode, during eay.N() and before any error. A cell is kept only when
		/// its table is selected and the key built from table and column is in columnIndexes. It
		/// goes into tableRow while aa has opened one, otherwise into currentRow.
		/// </summary>
		protected internal override void um(string tableName, string columnName, int dataType, byte[] value)
		{
			if (this.error == null && this.pushType.Equals("Iterate") && this.executing)
			{
				try
				{
					string key = iAc.aC(new string[]
					{
						tableName,
						columnName
					}, this.ebb);
					if ((this.outputTables.to() == 0 || this.outputTables.Contains(tableName)) && this.columnIndexes.ContainsKey(key))
					{
						int index = this.columnIndexes.l(key);
						if (this.inTableRow)
						{
							this.tableRow.i(iAc.e(value, this.Q, base.H), index);
						}
						else
						{
							if (this.currentRow.N())
							{
								this.currentRow.r(this.columnIndexes.P());
							}
							// dataType 30 always uses tQ.YA, and dataType 4 uses it unless
							// mapRawToVarchar is set. Every other type goes through iAc.e with Q
							// and H.
							if ((dataType == 4 && !this.mapRawToVarchar) || dataType == 30)
							{
								this.currentRow.i(tQ.YA(value), index);
							}
							else
							{
								this.currentRow.i(iAc.e(value, this.Q, base.H), index);
							}
						}
					}
				}
				catch (de ex)
				{
					this.error = ex;
				}
			}
		}

		/// <summary>
		/// Handles parameter values only when output params are pushed. The filter compares the
		/// lower-cased name, while the index lookup uses paramName as given.
		/// </summary>
		protected internal override void EC(string paramName, int dataType, byte[] value)
		{
			if (this.error == null && this.pushType.Equals("Iterate") && this.pushOutputParams && this.executing)
			{
				try
				{
					if ((this.outputParams.T() == 0 || this.outputParams.Contains(paramName.ToLower())) && this.columnIndexes.ContainsKey(paramName))
					{
						if (this.currentRow.N())
						{
							this.currentRow.r(this.columnIndexes.P());
						}
						if ((dataType == 4 && !this.mapRawToVarchar) || dataType == 30)
						{
							this.currentRow.i(tQ.YA(value), this.columnIndexes.l(paramName));
						}
						else
						{
							this.currentRow.i(iAc.e(value, this.Q, base.H), this.columnIndexes.l(paramName));
						}
					}
				}
				catch (de ex)
				{
					this.error = ex;
				}
			}
		}

		/// <summary>
		/// A table row is opened only when RESULT_TABLE is among the columnIndexes keys and the
		/// table is selected. The row is added to tableRows at once, and um fills it by reference.
		/// Otherwise inTableRow turns false, so later cells go to currentRow.
		/// </summary>
		protected internal override void aa(string tableName, byte[] value)
		{
			if (this.executing)
			{
				if (this.columnIndexes.ContainsKey("RESULT_TABLE") && (this.outputTables.to() == 0 || this.outputTables.Contains(tableName)))
				{
					this.inTableRow = true;
					this.tableRow = new iVQ<string>(this.columnIndexes.P());
					this.tableRow.r(this.columnIndexes.P());
					this.tableRow.i(tableName, this.columnIndexes.l("RESULT_TABLE"));
					this.tableRows.Add(this.tableRow);
				}
				else
				{
					this.inTableRow = false;
				}
			}
		}

		/// <summary>
		/// Writes currentRow first, when currentRow.T() is above 0, then each entry of tableRows in
		/// order. Each row is written with pK(columnIndexes), px and oC.
		/// </summary>
		private void PushRows()
		{
			this.activeRequest.ov().pE(true);
			if (this.currentRow.T() > 0)
			{
				this.activeRequest.ov().pK(this.columnIndexes);
				this.activeRequest.ov().px(this.currentRow);
				this.activeRequest.oC();
			}
			iVF<iVQ<string>> rows = this.tableRows.k();
			try
			{
				while (rows.MoveNext())
				{
					iVQ<string> current = rows.Current;
					this.activeRequest.ov().pK(this.columnIndexes);
					this.activeRequest.ov().px(current);
					this.activeRequest.oC();
				}
			}
			finally
			{
				if (rows != null)
				{
					((System.IDisposable)rows).Dispose();
				}
			}
		}
	}

	internal class iSe : iAZ, AY
	{
		public string xn()
		{
			string empty = string.Empty;
			return empty;
		}

		/// <summary>
		/// Unless usesapclient is true (tQ.ES defaults it to false), describes each import
		/// parameter, export parameter and table column of the named function.
		/// </summary>
		public void aY(iej request)
		{
			try
			{
				this.y(request);
				this.eay.N(request.RC("Function"));
				this.eay.G();
			}
			catch (de)
			{
				if (this.S && !(tQ.nd(request.RC("RFCUrl"))))
				{
					throw iSW.j("ERROR: {0}. Message: {1}", new object[]
					{
						this.f,
						this.B
					});
				}
				throw;
			}
			finally
			{
				if (!this.d(this.eaz))
				{
					this.eay.Sw();
				}
			}
			if (!(tQ.ES(request.RC("usesapclient"), false)))
			{
				iVB requestTables = new iVB();
				iVB importParams = ((inL)this.eay).e();
				for (int paramIndex = 0; paramIndex < importParams.T(); paramIndex++)
				{
					iAe parameter = (iAe)importParams.d(paramIndex);
					string paramName = parameter.s();
					request.tH("ParamType", "REQUEST");
					request.tH("ParamName", paramName);
					request.tH("ParamDataType", string.Concat(parameter.c()));
					request.tH("ColLength", string.Concat(parameter.P()));
					request.tH("IsOptional", tQ.Hz(parameter.ee()));
					string typeName = iAc.V(parameter.c());
					// Import parameters whose type name is Table or Structure are remembered, so
					// their columns are tagged REQUESTCOLUMN rather than RESPONSECOLUMN.
					if (typeName.Equals("Table") || typeName.Equals("Structure"))
					{
						requestTables.Add(paramName);
					}
					// Parameters are closed with tg under their own name, while table columns
					// below use oC once per column.
					request.tg(paramName, null);
				}
				iVB exportParams = this.eay.s();
				for (int paramIndex = 0; paramIndex < exportParams.T(); paramIndex++)
				{
					iAe parameter = (iAe)exportParams.d(paramIndex);
					string paramName = parameter.s();
					request.tH("ParamType", "RESPONSE");
					request.tH("ParamName", paramName);
					request.tH("ParamDataType", string.Concat(parameter.c()));
					request.tH("ColLength", string.Concat(parameter.P()));
					request.tg(paramName, null);
				}
				for (int tableIndex = 0; tableIndex < ((inL)this.eay).X(); tableIndex++)
				{
					this.eay.i(tableIndex);
					string tableName = this.eay.y();
					iVB columns = this.eay.TT();
					iAP tableParam = this.eay.y(tableIndex);
					for (int column = 0; column < columns.T(); column++)
					{
						iLS field = (iLS)columns.d(column);
						string columnName = field.V();
						int dataType = field.F();
						int length = field.s();
						request.tH("TableName", tableName);
						request.tH("ParamType", requestTables.Contains(tableName) ? "REQUESTCOLUMN" : "RESPONSECOLUMN");
						request.tH("ParamName", columnName);
						request.tH("ParamDataType", string.Concat(dataType));
						request.tH("ColType", iAc.V(dataType));
						request.tH("ColLength", string.Concat(length));
						request.tH("IsOptional", tQ.Hz(tableParam.P()));
						request.oC();
					}
				}
			}
		}

		public inA P()
		{
			return this.eay;
		}
	}

	internal class iSh : iAZ, AY
	{
		public string xn()
		{
			string empty = string.Empty;
			return empty;
		}

		public void aY(iej request)
		{
			try
			{
				this.y(request);
				this.eay.N("RFC_FUNCTION_SEARCH");
				this.eay.G();
				// FunctionName defaults to "RFC*" and LanguageCode defaults to "E" through tQ.Ec.
				iAc.V(this.eay, "FUNCNAME", tQ.Ec(request.RC("FunctionName"), "RFC*"), this.Q);
				iAc.V(this.eay, "LANGUAGE", tQ.Ec(request.RC("LanguageCode"), "E"), this.Q);
				this.eay.N();
			}
			catch (de)
			{
				if (this.S && !(tQ.nd(request.RC("RFCUrl"))))
				{
					throw iSW.j("ERROR: {0}. Message: {1}", new object[]
					{
						this.f,
						this.B
					});
				}
				throw;
			}
			finally
			{
				if (!this.d(this.eaz))
				{
					this.eay.Sw();
				}
			}
			// Only the table at index 0 is read after the call.
			this.eay.i(0);
			string functionName = "";
			for (int row = 0; row < this.eay.TI(); row++)
			{
				this.eay.U(row);
				iVB fields = this.eay.TT();
				for (int column = 0; column < fields.T(); column++)
				{
					iLS field = (iLS)fields.d(column);
					string fieldName = field.V().Trim();
					string value = "";
					// Values are decoded with tQ.Yk when Q is empty, otherwise with tQ.Qg using Q,
					// and are trimmed.
					if (tQ.nd(this.Q))
					{
						value = tQ.Yk(field.b()).Trim();
					}
					else
					{
						value = tQ.Qg(field.b(), this.Q).Trim();
					}
					// FUNCNAME, GROUPNAME and STEXT are renamed to Name, Group and Desc; other
					// fields keep their trimmed names.
					if (fieldName.Equals("FUNCNAME"))
					{
						functionName = value;
						request.tH("Name", value);
					}
					else
					{
						if (fieldName.Equals("GROUPNAME"))
						{
							request.tH("Group", value);
						}
						else
						{
							if (fieldName.Equals("STEXT"))
							{
								request.tH("Desc", value);
							}
							else
							{
								request.tH(fieldName, value);
							}
						}
					}
				}
				// Each row is closed under its FUNCNAME value. A row without FUNCNAME reuses the
				// previous row's name, or "" for the first row.
				request.tg(functionName, null);
			}
		}
	}

	internal class iSX : iAZ, AY
	{
		public string xn()
		{
			string empty = string.Empty;
			return empty;
		}

		public void aY(iej request)
		{
			string tableName = "";
			try
			{
				this.y(request);
				this.eay.N("DDIF_FIELDINFO_GET");
				this.eay.G();
				// Parameter positions are found by exact name. TABNAME is required, while
				// ALL_TYPES is set to "T" only when it exists.
				int allTypesIndex = -1;
				int tabNameIndex = -1;
				iVB importParams = ((inL)this.eay).e();
				for (int paramIndex = 0; paramIndex < importParams.T(); paramIndex++)
				{
					iAe parameter = (iAe)importParams.d(paramIndex);
					if ("ALL_TYPES".Equals(parameter.s()))
					{
						allTypesIndex = paramIndex;
					}
					else
					{
						if ("TABNAME".Equals(parameter.s()))
						{
							tabNameIndex = paramIndex;
						}
					}
				}
				if (tabNameIndex == -1)
				{
					throw iSW.j("Unable to find the parameter {0} on function module {1}.", new object[]
					{
						"TABNAME",
						"DDIF_FIELDINFO_GET"
					});
				}
				// Empty entries in Tables are skipped. Each remaining table name triggers its own
				// eay.N() call, and only DFIES_TAB rows are written, each tagged with the table
				// name under Tables.
				for (int requestIndex = 0; requestIndex < request.RB("Tables"); requestIndex++)
				{
					tableName = request.tm("Tables", requestIndex);
					if (!(tQ.nd(tableName)))
					{
						if (allTypesIndex != -1)
						{
							((iAe)importParams.d(allTypesIndex)).V("T");
						}
						((iAe)importParams.d(tabNameIndex)).V(tableName);
						this.eay.N();
						for (int tableIndex = 0; tableIndex < ((inL)this.eay).X(); tableIndex++)
						{
							this.eay.i(tableIndex);
							if ("DFIES_TAB".Equals(this.eay.y()))
							{
								for (int row = 0; row < this.eay.TI(); row++)
								{
									this.eay.U(row);
									request.tH("Row", string.Concat(row));
									iVB fields = this.eay.TT();
									for (int column = 0; column < fields.T(); column++)
									{
										iLS field = (iLS)fields.d(column);
										request.tH("Column#", string.Concat(column));
										request.tH("Name#", field.V());
										// Values are decoded with tQ.Yk when Q is empty, otherwise
										// with tQ.Qg using Q; unlike iSh, they are not trimmed.
										if (tQ.nd(this.Q))
										{
											request.tH("Value#", tQ.Yk(field.b()));
										}
										else
										{
											request.tH("Value#", tQ.Qg(field.b(), this.Q));
										}
									}
									request.tH("Tables", tableName);
									request.oC();
								}
							}
						}
					}
				}
			}
			catch (de)
			{
				if (this.S && !(tQ.nd(request.RC("RFCUrl"))))
				{
					throw iSW.j("ERROR: {0}. Message: {1}", new object[]
					{
						this.f,
						this.B
					});
				}
				throw;
			}
			finally
			{
				if (!this.d(this.eaz))
				{
					this.eay.Sw();
				}
			}
		}
	}
}
