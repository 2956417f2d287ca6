/*
 * Runs one BigQuery statement. VX takes the connection, query, parameters and behavior from the
 * statement, builds its operation properties through U, and maps the Operation property to a
 * handler object stored in X. It then runs X through the statement's QB, passing itself as the oH
 * callback, so returned rows reach um. Static helpers page through project, dataset, table and
 * routine listings by following List_NextPageToken. A second group of members keeps a storage read
 * iterator and a row buffer in the statement's statestore, under the key held in iteratorid and
 * under "rowbuffer".
 */
using System;
namespace dbo220V {
	internal class aZj: dl, oH {
		/// <summary>
		/// Allowed table-type names. N uppercases each AllowedTableTypes entry and throws unless it
		/// appears in this list.
		/// </summary>
		public static string[] u = new string[] {
			"TABLE",
			"EXTERNAL",
			"SNAPSHOT",
			"VIEW",
			"MATERIALIZED_VIEW"
		};
		protected internal aZM m = new aZM();
		protected internal vw v=null;
		protected internal bool efk=false;
		/// <summary>
		/// When true, um records the job reference and the affected-row count from returned rows.
		/// </summary>
		protected internal bool V=false;
		/// <summary>
		/// When true, an execution error in VX is held back and reported as a failed batch row
		/// through k, instead of being thrown.
		/// </summary>
		protected internal bool efl=false;

		public string uT() {
			string text = "";
			return text;
		}
		/// <summary>
		/// Registers an audit object under "bigqueryaudit" on the statement. It is built from the
		/// connection's QX, AuditMode and AuditLimit, with 1000 passed to Ct as the default limit.
		/// </summary>
		public static void o(vw aw, kqR kqr, kdZ idZ, wjl location) {
			int num = Uv.Ct(idZ.nB("AuditLimit"), 1000);
			aol aol = new aol(aw.QX(), idZ.nB("AuditMode"), num);
			// A null query location is recorded as "QUERY UNKNOWN", so E is never called on null.
			bool flag = location == null;
			if (flag) {
				aol.k("QUERY UNKNOWN");
			}
			else {
				aol.k(location.E());
			}
			kqr.WO("bigqueryaudit", aol);
		}
		/// <summary>
		/// Reads the connection from efg, so efg must already be set, as VX does first. Note that r
		/// receives scope before the operation name.
		/// </summary>
		private void SetOperation(string operationName, string scope) {
			vw vw = (vw)this.efg.ea("connection");
			vw.r(scope, operationName);
		}
		public kqR efg;
		public dl X;
		public string R;
		protected internal kdZ efh;
		protected internal kxw Q;
		protected internal anC n;
		protected internal wjl efi;
		protected internal wpw efj;
		protected internal int a;
		protected internal string efm;
		protected internal string B;
		protected internal string i;
		private string lastErrorRegion;
		private string lastErrorJobId;
		private static string[] errorMessagePaths;
		private static string[] errorCodePaths;
		/// <summary>
		/// Order matters here: efg must be stored before SetOperation or the list helpers run,
		/// because both read from it.
		/// </summary>
		public void VX(kqR statement) {
			this.efg = statement;
			this.v = (vw)statement.ea("connection");
			this.m.U((wMk)new wMa(this.v));
			this.efi = (wjl)statement.ea("query");
			this.efj = (wpw)statement.ea("parameters");
			this.a = (int)statement.ea("behavior");
			// Passing true merges the statement's gL properties in, and also registers the audit
			// object.
			this.efh = aZj.U(statement, true);
			bool flag = MF.o(this.efg);
			string text = Uv.Cs(this.efh.nB("Operation"), "");
			// Each recognised Operation chooses a handler for X. Most of them also call p, which
			// fills in missing project and dataset ids before anything runs.
			bool flag2 = koq.r(text, "googleauthGetOAuthAccessToken");
			if (flag2) {
				aZj.p(this.efh, null, null);
				this.X = new ayj();
				this.efk = true;
			}
			else {
				flag2 = koq.r(text, "googleauthGetUserAuthorizationURL");
				if (flag2) {
					aZj.p(this.efh, null, null);
					this.X = new ayM();
					this.efk = true;
				}
				else {
					flag2 = (!flag && koq.r(text, "googlebigqueryDatasetsList"));
					if (flag2) {
						aZj.p(this.efh, null, null);
						this.X = new aoC();
						// If no DataProjectId is given, every project from r is listed. The aoC
						// handler runs once per project with All=true, and the early return skips
						// the shared tail below.
						flag2 = Uv.QK(this.efh.nB("DataProjectId"));
						if (flag2) {
							kog<aZv> enumerator = aZj.r(this.efg, this.efh).v();
							try {
								while (enumerator.MoveNext()) {
									aZv aZv = enumerator.get_Current();
									this.efh.RV("DataProjectId", aZv.x);
									this.efh.RV("All", "true");
									this.efg.QB(this.X, this.efh, (oH)this);
								}
							}
							finally {
								flag2 = (enumerator == null);
								if (!flag2) {
									((System.IDisposable)enumerator).Dispose();
								}
							}
							return;
						}
					}
					else {
						flag2 = (!flag && koq.r(text, "googlebigqueryProjectsList"));
						if (flag2) {
							aZj.p(this.efh, null, null);
							this.X = new anF();
						}
						else {
							flag2 = koq.r(text, "googlebigqueryTablesList");
							if (flag2) {
								aZj.p(this.efh, null, null);
								this.X = new anx();
							}
							else {
								// The two partition operations do not call p, so their project and
								// dataset ids stay exactly as supplied.
								flag2 = (!flag && koq.r(text, "googlebigqueryPartitionsList"));
								if (flag2) {
									this.X = new aZn();
								}
								else {
									flag2 = (!flag && koq.r(text, "googlebigqueryPartitionsValues"));
									if (flag2) {
										this.X = new aZZ();
									}
									else {
										flag2 = koq.r(text, "googlebigqueryTablesDelete");
										if (flag2) {
											aZj.p(this.efh, null, null);
											this.SetOperation("DeleteTable", xH.bqu);
											this.X = new anq();
											this.efk = true;
										}
										else {
											flag2 = koq.r(text, "googlebigqueryJobsInsert");
											if (flag2) {
												aZj.p(this.efh, null, null);
												this.SetOperation("InsertJob", xH.bqv);
												this.X = new anw();
												this.efk = true;
											}
											else {
												flag2 = koq.r(text, "googlebigqueryJobsInsertLoad");
												if (flag2) {
													aZj.p(this.efh, null, null);
													this.SetOperation("InsertLoadJob", xH.bqv);
													this.X = new ank();
													this.efk = true;
												}
												else {
													flag2 = koq.r(text, "googlebigqueryJobsCancel");
													if (flag2) {
														aZj.p(this.efh, null, null);
														this.SetOperation("CancelJob", xH.u);
														this.X = new aoo();
														this.efk = true;
													}
													else {
														flag2 = koq.r(text, "googlebigqueryJobsGet");
														if (flag2) {
															aZj.p(this.efh, null, null);
															this.X = new aoZ();
															this.efk = true;
														}
														else {
															// With the MF.o flag set, an unrecognised operation
															// clears Operation and is handed to esF through Wh.
															// X stays null, so the QB call below is skipped.
															flag2 = (flag && !text.Equals(""));
															if (flag2) {
																this.efh.RV("Operation", "");
																this.efg.Wh((dl)new esF(), this.efh);
															}
															else {
																// Without that flag, an unrecognised non-empty
																// operation throws. An empty Operation falls through
																// with X null, and X runs below only if JR sets it.
																flag2 = !text.Equals("");
																if (flag2) {
																	string source = "GoogleBigQueryAdoCore";
																	string message_format = "The operation {0} has not been mapped.";
																	object[] args = new object[] {
																		text
																	};
																	throw aog.D(source, message_format, args);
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
						}
					}
				}
			}
			this.R = Uv.Cs(this.efh.nB("Action"), "");
			// The connection's dataset, from QB, is used only when the properties carry no
			// DatasetId.
			flag2 = (Uv.QK(this.efh.nB("DatasetId")) && !Uv.QK(this.v.QB()));
			if (flag2) {
				this.efh.RV("DatasetId", this.v.QB());
			}
			// JR is an override hook. It sees the final properties before execution.
			this.JR(this.efh);
			flag2 = (this.X != null);
			if (flag2) {
				bool flag3 = false;
				string text2 = null;
				try {
					this.efg.QB(this.X, this.efh, (oH)this);
				}
				catch (System.Exception ex) {
					// These two server messages trigger one retry through esF with
					// NeedsLargeResultSet set. The first must match the whole text, while the
					// second only needs to be contained in it.
					flag2 = (Uv.Rx(ex).Equals("403:Response too large to return. Consider setting allowLargeResults to true in your job configuration. For more information, see https://cloud.google.com/bigquery/troubleshooting-errors") || Uv.Rx(ex).Contains("Query did not complete synchronously because it took too long to execute, please set Destination Table and rerun the query."));
					if (flag2) {
						// Region and JobId are copied only if um saw an error row that carried a
						// region.
						flag2 = Uv.QK(this.lastErrorRegion);
						if (!flag2) {
							this.efh.RV("Region", this.lastErrorRegion);
							this.efh.RV("JobId", this.lastErrorJobId);
						}
						this.efh.RV("NeedsLargeResultSet", "True");
						this.efg.Wh((dl)new esF(), this.efh);
					} else {
						// With efl set, the message is kept for k and execution continues.
						// Otherwise an existing lj is rethrown unchanged and any other error is
						// wrapped in one.
						flag2 = this.efl;
						if (flag2) {
							flag3 = true;
							text2 = Uv.Rx(ex);
						}
						else {
							flag2 = (ex is lj);
							if (flag2) {
								throw;
							}
							throw new lj("GoogleBigQuery", "Could not execute query: " + Uv.Rx(ex), ex);
						}
					}
				}
				// This step runs after a normal run, after the large-result retry, and after a
				// deferred failure, but not when an exception propagates.
				aZC.H(this.efg);
				flag2 = this.efl;
				if (flag2) {
					this.k(flag3, text2);
				}
			}
		}
		/// <summary>
		/// Builds the property set from gY. It optionally merges gL, registers the JSON paths that
		/// hold error messages and codes, then applies aZi.j and the audit setup.
		/// </summary>
		public static kdZ U(kqR stmt, bool touchOpProps) {
			kdZ kdZ = stmt.gY();
			bool flag = touchOpProps;
			if (flag) {
				kdZ.nu(stmt.gL());
			}
			Uv.sL(kdZ, aZj.errorMessagePaths, aZj.errorCodePaths);
			aZi.j(stmt, kdZ);
			aZj.o((vw)stmt.ea("connection"), stmt, kdZ, (wjl)stmt.ea("query"));
			return kdZ;
		}
		/// <summary>
		/// Returns null when AllowedTableTypes is empty; b and x treat null as "every type
		/// allowed". For example, "table,VIEW" gives the keys TABLE and VIEW, and "index" throws.
		/// </summary>
		public static kCw<string, string> N(kdZ opProps) {
			string text = opProps.nB("AllowedTableTypes");
			bool flag = Uv.QK(text);
			kCw<string, string> result;
			if (flag) {
				result = null;
			}
			else {
				kCw<string, string> kCw = new kCw<string, string>();
				string[] array = Uv.Nu(text, ",");
				int num = 0;
				while (true) {
					flag = (num >= array.Length);
					if (flag) {
						break;
					}
					string text2 = array[num];
					string text3 = text2.ToUpper();
					flag = (Uv.Co(aZj.u, text3) == -1);
					if (flag) {
						throw new lj("GoogleBigQuery", "Table type " + text3 + " is invalid or not supported.");
					}
					kCw.w(text3, text3);
					num++;
				}
				result = kCw;
			}
			return result;
		}
		/// <summary>
		/// Same as D with allProjectsMode off.
		/// </summary>
		public static void p(kdZ idZ, string desiredDataProjectId, string desiredDatasetId) {
			aZj.D(idZ, desiredDataProjectId, desiredDatasetId, false);
		}
		/// <summary>
		/// Fills DataProjectId, BillingProjectId and DatasetId from each other and from the desired
		/// values. Example with desired values null: Data "", Billing "b1" and Dataset "" become
		/// Data "b1", Billing "b1" and Dataset "". Data "d1" with Billing "" sets Billing to "d1".
		/// </summary>
		public static void D(kdZ idZ, string desiredDataProjectId, string desiredDatasetId, bool allProjectsMode) {
			string text = idZ.nB("DataProjectId");
			string text2 = idZ.nB("BillingProjectId");
			string text3 = idZ.nB("DatasetId");
			bool flag = Uv.QK(text2);
			bool flag2 = Uv.QK(text);
			bool flag3 = allProjectsMode;
			// In all-projects mode the desired values take precedence, with the existing ones as
			// the fallback.
			if (flag3) {
				text = Uv.Cs(desiredDataProjectId, text);
				text3 = Uv.Cs(desiredDatasetId, text3);
			}
			else {
				flag3 = flag2;
				if (flag3) {
					// A missing data project takes the billing project, or the desired id when
					// billing is also empty.
					text = (flag ? desiredDataProjectId : text2);
				}
				flag3 = (Uv.QK(text3) && !Uv.QK(desiredDatasetId));
				if (flag3) {
					text3 = desiredDatasetId;
				}
			}
			// flag2 still reflects the original DataProjectId. So billing takes the desired id
			// only if both ids were missing, and otherwise takes the resolved data project.
			flag3 = flag;
			if (flag3) {
				text2 = (flag2 ? desiredDataProjectId : text);
			}
			idZ.RV("DataProjectId", text);
			idZ.RV("BillingProjectId", text2);
			idZ.RV("DatasetId", text3);
		}
		/// <summary>
		/// Row callback. Error rows only record Region and JobId for the retry in VX. Rows rejected
		/// by JW get nV(null) and are not passed on with gQ.
		/// </summary>
		public void um(kdZ rowData) {
			bool flag = Uv.Cj(rowData.nB("@iserror"), false);
			if (flag) {
				this.lastErrorRegion = rowData.nB("Region");
				this.lastErrorJobId = rowData.nB("JobId");
			}
			else {
				flag = !this.JW(rowData);
				if (flag) {
					rowData.nV(null);
				}
				else {
					flag = this.V;
					if (flag) {
						string text = rowData.nB("jobReference_jobId");
						string text2 = rowData.nB("jobReference_location");
						// The job id and location are replaced together, and only when a job id is
						// present.
						flag = Uv.QK(text);
						if (!flag) {
							this.B = text;
							this.i = text2;
						}
						string text3 = rowData.nB("AffectedRows");
						flag = Uv.QK(text3);
						// A row without AffectedRows returns here, so gQ is not called for it.
						if (flag) {
							return;
						}
						this.efm = text3;
						this.efg.WR("@affectedrows", text3);
					}
					this.efg.gQ();
				}
			}
		}
		/// <summary>
		/// Default filter that accepts every row. Subclasses may reject rows.
		/// </summary>
		protected internal virtual bool JW(kdZ rowData) {
			bool result = true;
			return result;
		}
		protected internal virtual void JR(kdZ opProps) {
		}
		/// <summary>
		/// Waits in 50 ms slices on targetSync until the kpn.x clock passes the deadline. Because
		/// the loop checks only the time, a wakeup does not end it early. A timeout of zero returns
		/// without waiting.
		/// </summary>
		public static void t(object targetSync, int millisecondsTimeout) {
			long val = kpn.x() + (long)millisecondsTimeout;
			while (kpn.x() < val) {
				int millisecondsTimeout2 = 50;
				Uv.y(targetSync, millisecondsTimeout2, true);
			}
		}
		/// <summary>
		/// Sends one batch result row to the connection's Mo, after calling its k. Any error from
		/// either call is rethrown as lj under "BulkRowsManager".
		/// </summary>
		public void k(bool asFail, string failedReason) {
			Mo mo = this.v.QX();
			try {
				mo.k();
			} catch (System.Exception ex) {
				throw new lj( "BulkRowsManager", Uv.Rx(ex), ex);
			}
			// A success row is True, 0, Success, CREATED and the affected-row count. A failure row
			// is False, 400, the message, the reason and "0".
			kow kow = asFail ? aZj.w("Batch DML insert failed", failedReason) : aZj.l("CREATED", this.efm);
			// An unset InsertStrategy is treated as non-streaming.
			bool flag = "streaming".Equals(this.efh.nB("InsertStrategy"));
			// Streaming inserts add only an empty field. Other strategies add the job id and
			// location that um captured, which gives seven fields instead of six.
			if (flag) {
				kow.Add((object)"");
			}
			else {
				kow.Add((object)this.B);
				kow.Add((object)this.i);
			}
			try {
				mo.r(Mo.u, kow);
			} catch (System.Exception ex) {
				throw new lj("BulkRowsManager", Uv.Rx(ex), ex);
			}
		}
		/// <summary>
		/// Parses GoogleBigQueryOptions as comma-separated key=value pairs. "gbqoA=1" gives {gbqoA:
		/// 1}, while "a=1" or "gbqoA=1=2" throws. An empty or missing option string gives an empty
		/// map.
		/// </summary>
		public static kCw<string, string> U(vw conn) {
			kCw<string, string> kCw = new kCw<string, string>();
			string[] array = Uv.Nu(conn.Yg("GoogleBigQueryOptions"), ",");
			bool flag = array==null;
			if (flag) {
				return kCw;
			}
			flag = Uv.QK(array[0]);
			if (flag) {
				return kCw;
			}
			foreach (string text in array) {
				string[] array3 = Uv.Nu(text, "=");
				flag = (array3.Length != 2 || !array3[0].StartsWith("gbqo"));
				if (flag) {
					throw new lj("GoogleBigQueryConnection", "Invalid Option specified: " + text);
				}
				kCw.w(array3[0], array3[1]);
			}
			return kCw;
		}
		/// <summary>
		/// Success result row used by k.
		/// </summary>
		public static kow l(string jobStatus, string numRows) {
			return new kow {
				"True",
				"0",
				"Success",
				jobStatus,
				numRows
			};
		}
		/// <summary>
		/// Failure result row used by k. The failure reason takes the fourth position.
		/// </summary>
		public static kow w(string batchError, string rowValues) {
			return new kow {
				"False",
				"400",
				batchError,
				rowValues,
				"0"
			};
		}
		/// <summary>
		/// Collects projects listed by anF, named by ProjectReference_ProjectId. Later pages are
		/// requested only when PerformConnectionTest is empty, so a connection test reads one page.
		/// </summary>
		internal static wia<aZv> r(kqR statement, kdZ idZ) {
			string text = null;
			wia<aZv> wia = new wia<aZv>();
			string text2 = idZ.nB("PerformConnectionTest");
			kdZ[] array;
			bool flag;
			do {
				idZ.RV("PageToken", text);
				idZ.RV("all", "false");
				array = statement.Wi((dl)new anF(), idZ);
				// The loop stops when a page is empty or carries no next-page token. The token is
				// read from the first row of each page.
				flag = (array.Length > 0 && Uv.QK(text2));
				if (flag) {
					text = array[0].nB("List_NextPageToken");
				}
				else {
					text = null;
				}
				kdZ[] array2 = array;
				for (int i = 0; i < array2.Length; i++) {
					kdZ value = array2[i];
					wia.Add(new aZv(value.nB("ProjectReference_ProjectId"), value));
				}
			}
			while (!Uv.QK(text));
			return wia;
		}
		/// <summary>
		/// Collects all datasets of one project, page by page, named by datasetReference_datasetId.
		/// </summary>
		internal static wia<aZv> j(kqR st, kdZ idZ, string requestedDataProjectId) {
			string text = null;
			wia<aZv> wia = new wia<aZv>();
			kdZ[] array;
			bool flag;
			do {
				idZ.RV("PageToken", text);
				idZ.RV("all", "false");
				idZ.RV("DataProjectId", requestedDataProjectId);
				array = st.Wi((dl)new aoC(), idZ);
				flag = (array.Length > 0);
				if (flag) {
					text = array[0].nB("List_NextPageToken");
				}
				else {
					text = null;
				}
				kdZ[] array2 = array;
				for (int i = 0; i < array2.Length; i++) {
					kdZ value = array2[i];
					wia.Add(new aZv(value.nB("datasetReference_datasetId"), value));
				}
			}
			while (!Uv.QK(text));
			return wia;
		}
		/// <summary>
		/// Collects the tables and views of one dataset that pass the AllowedTableTypes filter from
		/// N and the include flags.
		/// </summary>
		internal static wia<aZv> y(kqR st, kdZ idZ, string requestedDataProjectId, string requestedDatasetId, bool includeTables, bool includeViews) {
			kCw<string, string> oh = aZj.N(idZ);
			string text = null;
			wia<aZv> wia = new wia<aZv>();
			bool flag = Uv.Cj(idZ.nB("UseLegacySQL"), false);
			do {
				idZ.RV("DataProjectID", requestedDataProjectId);
				idZ.RV("DatasetId", requestedDatasetId);
				idZ.RV("PageToken", text);
				kdZ[] array = st.Wi((dl)new anx(), idZ);
				bool flag2 = array.Length > 0;
				if (flag2) {
					text = array[0].nB("List_NextPageToken");
				}
				else {
					text = null;
				}
				kdZ[] array2 = array;
				for (int i = 0; i < array2.Length; i++) {
					kdZ kdZ = array2[i];
					string text2 = kdZ.nB("type");
					bool isView = aZj.x(text2, oh);
					// A row is kept if it is a table and tables are included, or a view and views
					// are included.
					bool flag3 = includeTables && aZj.b(text2, oh) || (includeViews ? isView : false);
					// Views must also match the SQL dialect. A VIEW is kept when its
					// view_useLegacySql, defaulting to true, equals UseLegacySQL, defaulting to
					// false. A MATERIALIZED_VIEW is kept only when UseLegacySQL is false. So with
					// both settings unset, a VIEW is dropped.
					flag2 = (flag3 && isView);
					if (flag2) {
						flag2 = "VIEW".Equals(text2);
						if (flag2) {
							flag3 = (flag == Uv.Cj(kdZ.nB("view_useLegacySql"), true));
						}
						else {
							flag3 = !flag;
						}
					}
					flag2 = flag3;
					if (flag2) {
						wia.Add(new aZv(kdZ.nB("tableReference_tableId"), kdZ));
					}
				}
			}
			while (!Uv.QK(text));
			return wia;
		}
		/// <summary>
		/// Collects the stored procedures of one dataset. Filter restricts the anH listing to
		/// routineType:PROCEDURE, and rows are named by routineReference_routineId.
		/// </summary>
		internal static wia<aZv> r(kqR statement, kdZ procData, string requestedDataProjectId, string requestedDatasetId) {
			string text = null;
			wia<aZv> wia = new wia<aZv>();
			kdZ[] array;
			bool flag;
			do {
				procData.RV("DataProjectID", requestedDataProjectId);
				procData.RV("DatasetId", requestedDatasetId);
				procData.RV("PageToken", text);
				procData.RV("Filter", "routineType:PROCEDURE");
				array = statement.Wi((dl)new anH(), procData);
				flag = (array.Length > 0);
				if (flag) {
					text = array[0].nB("List_NextPageToken");
				}
				else {
					text = null;
				}
				kdZ[] array2 = array;
				for (int i = 0; i < array2.Length; i++) {
					kdZ value = array2[i];
					wia.Add(new aZv(value.nB("routineReference_routineId"), value));
				}
			}
			while (!Uv.QK(text));
			return wia;
		}
		/// <summary>
		/// Builds a wks from the project and dataset ids plus PrimaryKeyIdentifiers.
		/// </summary>
		public static wks t(kdZ idZ) {
			wks result = new wks(idZ.nB("DataProjectId"), idZ.nB("DatasetId"));
			result.p(idZ.nB("PrimaryKeyIdentifiers"));
			return result;
		}
		/// <summary>
		/// True for TABLE, EXTERNAL or SNAPSHOT when the type is allowed. A null list allows all
		/// types.
		/// </summary>
		public static bool b(string tableType, kCw<string, string> allowedTypesList) {
			bool result = (tableType.Equals("TABLE") || tableType.Equals("EXTERNAL") || tableType.Equals("SNAPSHOT")) && (allowedTypesList == null || allowedTypesList.ContainsKey(tableType));
			return result;
		}
		/// <summary>
		/// True for VIEW or MATERIALIZED_VIEW when the type is allowed. A null list allows all
		/// types.
		/// </summary>
		public static bool x(string tableType, kCw<string, string> allowedTypesList) {
			bool result = (tableType.Equals("VIEW") || tableType.Equals("MATERIALIZED_VIEW")) && (allowedTypesList == null || allowedTypesList.ContainsKey(tableType));
			return result;
		}
		/// <summary>
		/// Ignores any allowed list. Every type except VIEW, MATERIALIZED_VIEW and EXTERNAL returns
		/// true, including types it does not recognise.
		/// </summary>
		public static bool k(string tableType) {
			bool result = !tableType.Equals("VIEW") && !tableType.Equals("MATERIALIZED_VIEW") && !tableType.Equals("EXTERNAL");
			return result;
		}
		/// <summary>
		/// Stores the iterator key in iteratorid, which l later uses, and restores Q from the
		/// statestore when an iterator is saved there. Otherwise Q is left unchanged.
		/// </summary>
		protected internal void M() {
			wiF wiF = (wiF)this.efg.ea("statestore");
			string key = MF.o(this.efg, this.efh);
			this.efh.RV("iteratorid", key);
			wCg wCg = (wCg)(object)wiF.Wg(key);
			bool flag = wCg != null;
			if (flag) {
				this.Q = wCg.Y;
			}
		}
		/// <summary>
		/// Opens a new iterator for stmt and saves it under iteratorid. It also replaces
		/// "rowbuffer" with a buffer sized by StoragePageSize (default 10000), using the same
		/// Timeout (default 60) given to the iterator.
		/// </summary>
		protected internal void l(dl stmt) {
			this.Q = this.efg.Ws(stmt, this.efh);
			this.Q.ne(1);
			int val = Uv.Ct(this.efh.nB("Timeout"), 60);
			this.Q.nn(val);
			this.Q.ns(2);
			wiF wiF = (wiF)this.efg.ea("statestore");
			wCg wCg = new wCg();
			wCg.Y = this.Q;
			wiF.YJ(this.efh.nB("iteratorid"), wCg);
			int val2 = Uv.Ct(this.efh.nB("StoragePageSize"), 10000);
			this.n = new anC(val2, val);
			wiF.YJ("rowbuffer", (object)this.n);
		}
		/// <summary>
		/// Reads the buffer from the statestore, so l must have stored it first. On a Uk error the
		/// stored state is removed before rethrowing.
		/// </summary>
		protected internal void f(string streamName, long startIndex) {
			wiF wiF = (wiF)this.efg.ea("statestore");
			anC anC = (anC)(object)wiF.Wg("rowbuffer");
			kdd obj = ((kqj)(object)this.efg).y();
			bool flag = this.Q.gO();
			if (flag) {
				try {
					this.Q.gs();
				}
				catch (Uk) {
					this.x();
					throw;
				}
				koC p = anC.A;
				wia<kow> wia = anC.r();
				// Each buffered row is passed to the statement's kdd and advances startIndex.
				// Example: startIndex 100 and 3 rows give the token "storage|s|103".
				for (int i = 0; i < wia.hm(); i++) {
					startIndex += 1L;
					kdo v = new kdo(false, p, wia.Re(i), null);
					kyg iu = new kyg(null, v);
					obj.HK(iu);
				}
				anC.M();
				// This token is the format w parses to resume reading.
				string str = "storage|" + streamName + "|" + startIndex;
				wwi wwi = (wwi)this.efg.ea("PAGEPROVIDER");
				wwi.Fa(str);
			}
		}
		protected internal void y() {
			this.Q.gn();
		}
		/// <summary>
		/// Closes the stored iterator and ignores any close error, so both statestore entries are
		/// always removed.
		/// </summary>
		protected internal void x() {
			wiF wiF = (wiF)this.efg.ea("statestore");
			string key = MF.o(this.efg, this.efh);
			this.efh.RV("iteratorid", key);
			wCg wCg = (wCg)(object)wiF.Wg(key);
			bool flag = wCg != null;
			if (flag) {
				try {
					wCg.Y.gn();
				} catch (System.Exception) {
				}
			}
			wiF.Wm(key);
			wiF.Wm("rowbuffer");
		}
		/// <summary>
		/// Resumes from a token of the form "storage|stream|index". It needs exactly three parts
		/// and does not check the first one. The index is read with Cu, default 0. It then opens an
		/// ant iterator and pulls rows from it through f.
		/// </summary>
		protected internal void w(string pageToken) {
			string[] array = Uv.NK(pageToken, '|');
			bool flag = array.Length != 3;
			if (flag) {
				throw new lj("GoogleBigQuery", "Invalid Storage API page token: " + pageToken);
			}
			long val = Uv.Cu(array[2], 0L);
			this.efh.RV("StorageStreamName", array[1]);
			this.efh.RV("StartingRow", string.Concat((object)val));
			this.l((dl)new ant());
			this.f(array[1], val);
		}
		/// <summary>
		/// Rebuilds the column schema lists from sf when it is not null, and otherwise from sd.
		/// Partition pseudo-columns are renamed unless keepPartitionColumnNames is set.
		/// </summary>
		protected internal void f(wxa[] sf, kdZ[] sd, bool keepPartitionColumnNames) {
			this.efh.nV("FieldSchemaMeta");
			this.efh.nV("TypeSchemaMeta");
			this.efh.nV("ModeSchemaMeta");
			this.efh.nV("ArraySchemaMeta");
			bool flag = sf != null;
			int num = (flag ? sf.Length : sd.Length);
			for (int i = 0; i < num; i++) {
				wxa wxa = flag ? sf[i] : null;
				kdZ kdZ = flag ? null : sd[i];
				string text = flag ? wxa.x() : kdZ.nB("ColumnName");
				if (!keepPartitionColumnNames) {
					if (Uv.CF("_PARTITIONTIME", text)) {
						text = "_evdefen_PartitionTime";
					}
					else if (Uv.CF("_PARTITIONDATE", text)) {
						text = "_evdefen_PartitionDate";
					}
				}
				this.efh.Ru("FieldSchemaMeta", text);
				string text2 = flag ? wxa.hh("other:dataType") : kdZ.nB("other:dataType");
				this.efh.Ru("TypeSchemaMeta", text2);
				string text3 = flag ? wxa.hh("other:mode") : kdZ.nB("other:mode");
				// A missing mode is written as an empty string.
				this.efh.Ru("ModeSchemaMeta", Uv.Cs(text3, ""));
				string text4 = flag ? wxa.hh("other:arrayAncestors") : kdZ.nB("other:arrayAncestors");
				bool flag2 = Uv.QK(text4);
				if (!flag2) {
					// Each semicolon-separated array ancestor is written to ArraySchemaMeta#.
					string[] array = Uv.Nu(text4, ";");
					string[] array2 = array;
					for (int j = 0; j < array2.Length; j++) {
						string value = array2[j];
						this.efh.RV("ArraySchemaMeta#", value);
					}
				}
			}
		}
		public aZj() {
		}
		/// <summary>
		/// These JSON paths are passed to Uv.sL in U, where error messages and codes are read from
		/// responses.
		/// </summary>
		static aZj() {
			aZj.errorMessagePaths = new string[] {
				"/json/error/message"
			};
			aZj.errorCodePaths = new string[] {
				"/json/error/code"
			};
		}
	}
	/// <summary>
	/// Pairs a listed item's name with its full row. VX uses x as the DataProjectId when it lists
	/// datasets across projects.
	/// </summary>
	internal sealed class aZv {
		public readonly string x;
		public readonly kdZ n;
		public aZv(string name, kdZ row) {
			this.x = name;
			this.n = row;
		}
	}
}
