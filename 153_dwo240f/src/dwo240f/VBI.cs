/*
 * Runs a JSON query as a MelmeTro operation. Exec picks one of two setup paths, and each path
 * writes reader settings into the dta attribute set. It then hands dta and this object to a nested
 * call, which reports rows back through FireItem. Both paths key a paging state in the context's
 * "statestore" by an iterator id, and a stored iterator with paging off resumes from that state
 * instead of starting a new read. The affectedRowsHandled flag links setup and FireItem so that
 * modifying statements yield an @affectedrows row.
 */
using System;
using System.Drawing.Imaging;
using System.Xml.Xsl;
using System.Xml.XPath;
using HANDLE = System.IntPtr;

using dwo240f;

namespace dwo240f {
    internal class VLM : VLq, MelmeTro.RSBOperation, MelmeTro.RSBCallback {
  private  bool affectedRowsHandled = true;
  public string Info() {
			string s = "";
			return s;
		}
		
		/// <summary>
		/// Q(context) runs before anything else reads dta or base.n.
		/// </summary>
		public void Exec(MelmeTro.RSBContext context) {
			Q(context);
			// With BackwardsCompatibilityMode true, currentMode is false and j runs; when the
			// attribute is false or absent (default false), n runs.
			bool currentMode = !LA.LS(dta.GetAttr("BackwardsCompatibilityMode"), false);
			if (!currentMode) {
				j(context);
			} else {
				n(context);
		}
    }

public void j(MelmeTro.RSBContext context) {
			// The iterator id names this read's entry in the state store and is also written back
			// to dta as iteratorid.
			string iteratorId = "JSON-" + IO.aR(context, dta);
			dta.SetAttr("iteratorid", iteratorId);
			// Paging defaults on only for a parsed statement that is neither INSERT nor DELETE and
			// for which K() is false; an explicit enablepaging attribute overrides this. Example:
			// a plain UPDATE gets D true, an INSERT gets D false.
			bool pagingDefault = base.n != null && base.n.U() != Dsf.INSERT && base.n.U() != Dsf.DELETE && !base.n.K();
			D = LA.LS(dta.GetAttr("enablepaging"), pagingDefault);

			gEL stateStore = (gEL) context.GetObject("statestore");

			gqk state = (gqk) stateStore.qY(iteratorId);

			// A new read starts when there is no stored state or iterator, or whenever paging is
			// on; only a non-paged read with a stored iterator resumes in the else branch.
			if (state == null || state.j == null || D) {

				dta.SetAttr("usevectoritems", "TRUE");

				dta.SetAttr("getallrepeatelementtags", LA.LU(dta.GetAttr("getallrepeatelementtags"), "FALSE"));

				// pushrowsnext is always the opposite of D.
				if (D) {
					dta.SetAttr("pushrowsnext", "FALSE");
				} else {
					dta.SetAttr("pushrowsnext", "TRUE");
					}
				if (LA.LS(dta.GetAttr("indexxpathnodes"), true)) {
					dta.SetAttr("indexparentnodes", "TRUE");
				} else {
					dta.SetAttr("indexparentnodes", "FALSE");
					}

				// Values with a ';' after the first character are split by LA.oj, and if any was
				// split the whole repeatelement list is cleared and rewritten in order. Example:
				// if "a;b" yields "a" and "b", then ["a;b", "c"] becomes "a", "b", "c" at indexes
				// 0 to 2. A ';' at index 0 does not trigger a split.
				if (dta.GetAttrCount("repeatelement") > 0) {
					gEA<string> elements = new gEA<string>();
					int count = dta.GetAttrCount("repeatelement");
					bool split = false;
					for (int i = 0; i < count; i++) {
						if (LA.LU(dta.GetAttr("repeatelement", i), "").IndexOf(';') > 0) {
							string[] parts = LA.oj(dta.GetAttr("repeatelement", i), true, ";");
							foreach (var part in parts)
								elements.Add(part);
							split = true;
						} else {
							elements.Add(dta.GetAttr("repeatelement", i));
							}
						}
					if (split) {
						dta.ClearAttrs("repeatelement");
						for (int i = 0; i < elements.Lq(); i++)
							dta.SetAttr("repeatelement", elements.EN(i), i);
						}
					elements.Clear();
				} else {
					// Without repeatelement attributes, each ';'-separated jsonpath piece from
					// LA.oj becomes repeatelement 0, 1, 2 and so on.
					if (!LA.Gh(dta.GetAttr("jsonpath"))) {
						int index = 0;
						string[] paths = LA.oj(dta.GetAttr("jsonpath"), true, ";");
						foreach (var path in paths) {
							dta.SetAttr("repeatelement", path, index);
							index++;
							}
						}
					}

				// No statement means VBu does the read; a statement with K() true reads with
				// stored procedure result columns; any other statement reads with its table's
				// columns.
				if (base.n == null) {
					A.Call(new VBu(), dta, this);
				} else if (base.n.K()) {
					t(A, GetProcedureColumns(), dta, this);
				} else {
					gYX statement = base.n.b();

					DsJ table = statement.uM();
					string tableName = table.e();

					// A uri is filled in from the table name only when VVI.y accepts the current
					// one, and only if LA.Gh does not hold for VVI.c's result.
					if (VVI.y(dta.GetAttr("uri"))) {
						string uri = VVI.c(A, tableName);
						if (!LA.Gh(uri)) {
							dta.SetAttr("uri", uri);
							}
						}

					dta.SetAttr("query:table", table.e());

					// UPDATE, UPSERT, INSERTACTION and HTTPACTION clear affectedRowsHandled so
					// that an @affectedrows row is produced.
					bool modifies = base.n.U() == Dsf.UPDATE || base.n.U() == Dsf.UPSERT || base.n.U() == Dsf.INSERTACTION || base.n.U() == Dsf.HTTPACTION;
					affectedRowsHandled = !modifies;

					DDW[] tableColumns = IO.t(d, table.S(), table.l(), table.e());

					t(A, new VLB(tableColumns), dta, this);

					// Still false means FireItem saw no item during t(...), so a single
					// @affectedrows = 1 row is pushed here instead.
					if (!affectedRowsHandled) {
						A.SetOutput("@affectedrows", "1");
						A.PushItem();
						}
					}
				}
			else {
				// Resuming: the stored iterator becomes Y, and if it has rows left, S continues
				// with pagesize, which defaults to 1000.
				Y = state.j;
				if (Y.HasNext()) {
					S(dta, LA.LQ(dta.GetAttr("pagesize"), 1000));
					}
				}
			}
		
		/// <summary>
		/// Default setup path. Unlike j, it neither splits repeatelement values nor sets
		/// usevectoritems. For tables it resolves the JSONROWS layout or flattening paths before
		/// the read.
		/// </summary>
		public void n(MelmeTro.RSBContext context) {
			string iteratorId = "JSON-" + IO.aR(context, dta);
			dta.SetAttr("iteratorid", iteratorId);
			bool pagingDefault = base.n != null && base.n.U() != Dsf.INSERT && base.n.U() != Dsf.DELETE && !base.n.K();
			D = LA.LS(dta.GetAttr("enablepaging"), pagingDefault);

			gEL stateStore = (gEL) context.GetObject("statestore");
            gqk state = (gqk) stateStore.qY(iteratorId);
			if (state == null || state.j == null || D) {
				if (D) {
					dta.SetAttr("pushrowsnext", "FALSE");
				} else {
					dta.SetAttr("pushrowsnext", "TRUE");
					// Only non-paged reads ask p whether errors go into the result set.
					bool pushErrors = p(A, dta);
					if (pushErrors)
                        dta.SetAttr("pusherrorsinresultset", "TRUE");
					}

				if (base.n == null) {
					// No statement: a fresh VBI, given dtb through G, does the read.
					VBI operation = new VBI();
					operation.G(dtb);
					A.Call(operation, dta, this);
				} else if (base.n.K()) {
					// Procedure reads take jsonpath as repeatelements only when none are set
					// already.
					if (dta.GetAttrCount("repeatelement") == 0 && !LA.Gh(dta.GetAttr("jsonpath"))) {
						int index = 0;
						string[] paths = LA.oj(dta.GetAttr("jsonpath"), true, ";");
						foreach (var path in paths) {
							dta.SetAttr("repeatelement", path, index);
							index++;
							}
						}
					l(A, GetProcedureColumns(), dta, this);
				} else {
					gYX statement = base.n.b();
					DsJ table = statement.uM();
					dta.SetAttr("query:table", table.e());
					DJf definition = null;
					// The definition lookup may fail. For JSONROWS the failure is rethrown as EM,
					// so definition is non-null in the JSONROWS branch below; other formats carry
					// on with null.
					try {
						definition = IO.S(context, table.e(), true);
					} catch (Exception ex) {
						if (LA.LU(dta.GetAttr("jsonformat"), "JSON").ToUpper().Equals("JSONROWS"))
							throw new EM(ex);
						definition = null;
						}

					string dataModel;

					bool relational;
					// A datamodel attribute wins over the connection's DataModel setting; either
					// defaults to DOCUMENT, and only RELATIONAL in any case selects the relational
					// branch.
					if (!LA.Gh(dta.GetAttr("datamodel"))) {
						dataModel = LA.LU(dta.GetAttr("datamodel"), "DOCUMENT");
						relational = dataModel.ToUpper().Equals("RELATIONAL");
					} else {
						dataModel = LA.LU(d.Wu("DataModel"), "DOCUMENT");
						relational = dataModel.ToUpper().Equals("RELATIONAL");
						}
					string excludePaths = VLq.o(dta, null);

					if (LA.LU(dta.GetAttr("jsonformat"), "JSON").ToUpper().Equals("JSONROWS")) {
						dta.SetAttr("columnspath", definition.ML("columnspath"));
						dta.SetAttr("columnnamepath", definition.ML("columnnamepath"));
						dta.SetAttr("rowspath", definition.ML("rowspath"));
						dta.SetAttr("rowvaluepath", definition.ML("rowvaluepath"));

						// When the definition gives no columnspath, jsonpath pieces are sorted by
						// prefix, and the number passed to JqD.H equals the prefix length (7, 11,
						// 4, 9). Unprefixed pieces become rowspath, and a later piece overwrites
						// an earlier one with the same role.
						if (LA.Gh(dta.GetAttr("columnspath"))) {

							string[] paths = LA.oj(dta.GetAttr("jsonpath"), true, ";");

							if (paths != null) {
								foreach (var path in paths) {
									if (path.StartsWith("column:")) {
										dta.SetAttr("columnspath", JqD.H(path, 7));
									} else if (path.StartsWith("columnname:")) {
										dta.SetAttr("columnnamepath", JqD.H(path, 11));
									} else if (path.StartsWith("row:")) {
										dta.SetAttr("rowspath", JqD.H(path, 4));
									} else if (path.StartsWith("rowvalue:")) {
										dta.SetAttr("rowvaluepath", JqD.H(path, 9));
									} else {
										dta.SetAttr("rowspath", path);
										}
									}
								}
							}
					} else if (relational) {

						string parentName = "";
						string childName = "";
						string childPath = "";
						string middlePath = "";

						// The table name is cut at its first and last dot. Example: "a.b.c" gives
						// parentName "a", childName "c", childPath "b.c" and middlePath "b"; "a.b"
						// gives the same split with an empty middlePath. With no dot after the
						// first character, all four stay empty.
						int lastDot = table.e().LastIndexOf('.');
						if (lastDot > 0) {
							childName = table.e().Substring(lastDot + 1);
							int firstDot = table.e().IndexOf('.');
							parentName = table.e().Substring(0, firstDot);
							childPath = table.e().Substring(firstDot + 1);
							if (firstDot < lastDot)
								middlePath = table.e().Substring(firstDot + 1, lastDot - firstDot - 1);
							}

						string jsonPath = null;
						string parentTableName = null;
						string parentTablePath = null;
						// Any failure here is swallowed and leaves the remaining values null. If
						// the child's jsonpath ends with its own name, the parent parts are
						// cleared so the table stands alone.
						try {
							if (!LA.Gh(childName))
								definition = IO.S(context, childName, false);

							jsonPath = definition.ML("jsonpath");

							parentTableName = definition.ML("parenttablename");

							parentTablePath = definition.ML("parenttablepath");

							if (jsonPath != null && !LA.Gh(childName) && jsonPath.EndsWith(childName)) {
								parentName = "";
								childPath = "";
								}
							} catch (Exception) {
							}

						// With a parent but no child jsonpath, the parent's definition and then
						// the jsonpath attribute supply the path, and having neither is an error.
						// For "a.b.c" the parent path gets ".b" appended.
						if (!LA.Gh(parentName) && LA.Gh(jsonPath)) {

							try {
								definition = IO.S(context, parentName, false);
								jsonPath = definition.ML("jsonpath");
							} catch (Exception) {}
							
							if (LA.Gh(jsonPath))
								jsonPath = dta.GetAttr("jsonpath");


							if (LA.Gh(jsonPath))
								throw new MelmeTro.RSBException("JSONGet", "Vertically flattening tables defined in RSD files is not permitted.  A JSONPath must be specified to vertically flatten this table.");
						
							string parentPath = VLq.c(dta, jsonPath, excludePaths, parentName, childPath, dataModel);
							if (LA.Gh(middlePath)) {
								dta.SetAttr("parenttablepath", parentPath);
							} else {
								dta.SetAttr("parenttablepath", parentPath + "." + middlePath);
							}
						} else {
							// Otherwise the child's own parent settings, when present, are copied
							// into dta, and the path VLq.c returns is not used.
							if (LA.Gh(jsonPath))
								jsonPath = dta.GetAttr("jsonpath");

							if (!LA.Gh(parentTableName))
								dta.SetAttr("parenttablename", parentTableName);

							if (!LA.Gh(parentTablePath))
								dta.SetAttr("parenttablepath", parentTablePath);

							VLq.c(dta, jsonPath, excludePaths, parentName, childPath, dataModel);
						}
					} else {
						string verticalName = "";
						string childPath = "";
						// The document model splits only at the first dot: "a.b.c" gives
						// verticalName "a" and childPath "b.c".
						int dot = table.e().IndexOf('.');
						if (dot > 0) {
							verticalName = table.e().Substring(0, dot);
							childPath = table.e().Substring(dot + 1);
							}

						bool found = false;

						string jsonPath = null;
						try {
							if (!LA.Gh(verticalName))
								definition = IO.S(context, verticalName, false);
							jsonPath = definition.ML("jsonpath");
							found = true;
							} catch (Exception) {}

						if (LA.Gh(jsonPath))
							jsonPath = dta.GetAttr("jsonpath");

						// Both errors apply only when a vertical name exists; found stays false
						// when the lookup threw before reaching it.
						if (!LA.Gh(verticalName)) {
							if (!found && LA.Gh(jsonPath))
								throw new MelmeTro.RSBException("JSONGet", "Invalid vertical table specified for the provided JSONPaths.  The vertical table must start with the last element in the JSONPath.");

							if (LA.Gh(jsonPath))
								throw new MelmeTro.RSBException("JSONGet", "Vertically flattening tables defined in RSD files is not permitted.  A JSONPath must be specified to vertically flatten this table.");
							}
						VLq.c(dta, jsonPath, excludePaths, verticalName, childPath, dataModel);
						}

					// For INSERT, only target columns with a dot after the first character are
					// collected and passed to w.
					JAM<string> insertColumns = new JAM<string>();
					if (base.n.U() == Dsf.INSERT) {
						gZh insert = (gZh) base.n.x();
						gXL<gXg> columnList = insert.uu();
						using (gXu<gXg> columnIterator = columnList.Q()) {
							while (columnIterator.MoveNext()) {
								gXg column = columnIterator.Current;
								if (column.R().IndexOf('.') > 0) {
									insertColumns.Add(column.R());
									}
								}
							}
						}

					bool modifies = base.n.U() == Dsf.UPDATE || base.n.U() == Dsf.UPSERT || base.n.U() == Dsf.INSERTACTION || base.n.U() == Dsf.HTTPACTION;
					affectedRowsHandled = !modifies;

					DDW[] tableColumns = IO.t(d, table.S(), table.l(), table.e());

					w(A, insertColumns, new VLB(tableColumns), dta, this);

					if (!affectedRowsHandled) {
						A.SetOutput("@affectedrows", "1");
						A.PushItem();
						}
					}
				}
			else {
				// When a resumed iterator has no rows left, the VBI held by the "getop" VLu, if
				// any, is passed to a.
				Y = state.j;
				if (Y.HasNext()) {
					S(dta, LA.LQ(dta.GetAttr("pagesize"), 1000));
				} else {
					VLu getOperation = (VLu) stateStore.qY("getop");
					if (getOperation != null) {
						if (getOperation.K != null)
							a(getOperation.K);
						}
					}
				}
			}
		
		/// <summary>
		/// Builds the column set for a procedure read from base.n.i(); non-RSB errors are wrapped
		/// and a null result is an error. The loop advances i only when columns.b(i) is 6;
		/// otherwise it applies columns.b(columns.n(i)) and checks the same index again.
		/// </summary>
		private VLB GetProcedureColumns() {
			DsJ result;
			try {
				result = base.n.i();
				} catch (MelmeTro.RSBException) { throw;
			} catch (Exception ex) { throw new MelmeTro.RSBException("JSON", LA.hx(ex), ex); }

			if (result == null)
				throw new MelmeTro.RSBException("JSON", "Could not determine result columns for stored procedure");

			gEg columns = d.t(result.S(), result.l(), result.e());

			int i = 0;
			while (i < columns.c()) {
				if (columns.b(i) != 6) {
					columns.b(columns.n(i));
				} else {
					++i;
					}
				}

			VLB procedureColumns = new VLB(columns);
			return procedureColumns;
			}
		
		/// <summary>
		/// Called per row by the nested read. When paging is on and B exists, each item for which
		/// B.a returns true is also given to B.p.
		/// </summary>
		public void FireItem(MelmeTro.RSBItem item) {
			if (D) {
				if (B != null) {
					if (B.a(item))
						B.p(item);
					}
				}
		
			// On the first item of a modifying read that carries @affectedrows, the item is
			// copied, an @affectedrows = 1 row is pushed, and the copy is placed into the new
			// output item, which the final PushItem sends. The flag becomes true after the first
			// item whether or not that item had the attribute.
			if (!affectedRowsHandled) {
				string affectedRows = item.GetAttr("@affectedrows");
				if (!LA.Gh(affectedRows)) {
					MelmeTro.RSBItem copy = A.CreateItem();
					if (item.IsVectorItem()) {
						copy.UseVectorItem(true);
						}
					LA.bP(item, copy, false);
					A.SetOutput("@affectedrows", "1");
					A.PushItem();
					LA.bP(copy, A.GetOutputItem(), false);
					}
				affectedRowsHandled = true;
				}

			A.PushItem();
		}
}

/// <summary>
/// Holds a VBI in K until Ag clears it; n reads this object from the state store under "getop".
/// </summary>
internal sealed class VLu : IA {
		internal VBI K = null;
		
		public VLu(VBI operation) { this.K = operation; }
		
		public void Ag() {
			K = null;
			}
	}
}
