/*
 * Groups rows by evaluated key values and renders the groups as a literal IN-style condition
 * string, optionally passing string literals through a resolved case function. A statement cursor
 * executes a plan and walks the result set block by block. Subquery sources drain such cursors,
 * page by page, into sorted value or tuple sets, and render them as IN lists or literal rows. XNg
 * fills through o(), selects a group with P() and then reads with k(). The subquery sources keep
 * an unfinished cursor between fetches until it is drained, restarted or closed.
 */
using System;
using System.Collections.Generic;
namespace ks230A {
	/// <summary>
	/// Without a non-empty key map, rows live in the inherited list and k() replays them in
	/// insertion order. With one, they go to KeyedRowIndex and k() reads only the group chosen by
	/// the last P() call.
	/// </summary>
	internal class XNg : PjN<XMM> {
		private int readIndex = 0;
		/// <summary>
		/// o() reports false once the row count reaches this value. Example: with capacity 3, the
		/// third o() returns 3 &lt; 3, which is false. d() ignores sizes of zero or below.
		/// </summary>
		private int capacity = 1;
		private XNz groups = null;
		public XNg(XQj keyMap, Pzi[] keyColumns, Pzi[] boundaryColumns) {
			if (keyMap != null && keyMap.W() > 0) {
				groups = new KeyedRowIndex(keyMap, keyColumns, boundaryColumns);
			}
		}
		public string U(int limit, string functionName, bX session) {
			return groups != null ? ((KeyedRowIndex)groups).g(new Xdl(limit, functionName, session)) : null;
		}
		/// <summary>
		/// In list mode this only rewinds readIndex, so k() starts again at the first stored row.
		/// </summary>
		public void P(XMM row) {
			if (groups != null) {
				groups.eY(row);
			}
			readIndex = 0;
		}
		public XMM k() {
			if (groups != null) {
				return groups.ff();
			}
			// With AT() = 2, readIndex 0 and 1 return rows, and at 2 the check 3 > 2 returns null
			// without advancing.
			if (readIndex + 1 > AT()) {
				return null;
			}
			return Jw(readIndex++);
		}
		/// <summary>
		/// A null row is not stored and returns false, so the caller stops filling even when
		/// capacity remains.
		/// </summary>
		public bool o(XMM row) {
			if (row == null) {
				return false;
			}
			if (groups != null) {
				groups.eN(row);
				return groups.fY() < capacity;
			}
			Add(row);
			return AT() < capacity;
		}
		public void d(int size) {
			if (size > 0) {
				capacity = size;
			}
		}
		public int g() {
			return groups != null ? groups.fY() : AT();
		}
		public override void Clear() {
			if (groups != null) {
				groups.fN();
			}
			base.Clear();
		}
		/// <summary>
		/// Serves both as the tuple of key values that is hashed and compared, and as the bucket of
		/// rows sharing those values, with position as the read cursor over that bucket.
		/// </summary>
		private sealed class KeyRow : XMj, Xod, XMM, System.Collections.Generic.IList<XMP>, System.Collections.Generic.ICollection<XMP>, System.Collections.Generic.IEnumerable<XMP>, System.Collections.IEnumerable {
			private int position;
			private PjN<XMM> rows = new PjN<XMM>();
			public KeyRow(int size) : base(size) {
			}
			/// <summary>
			/// Minus one makes the next Df() return the bucket's first row.
			/// </summary>
			public void DD() {
				position = -1;
			}
			public XMM Df() {
				position++;
				if (position >= rows.AT()) {
					return null;
				}
				return rows.Jw(position);
			}
			public void ec(XMM row) {
				rows.Add(row);
			}
			public void X(XMP value) {
				AQ(value);
			}
			public override int GetHashCode() {
				return base.GetHashCode();
			}
		}
		/// <summary>
		/// Maps a probed hash to the group whose key tuple produced it; keys keeps the key map's
		/// key order, which fixes every value position.
		/// </summary>
		private sealed class KeyedRowIndex : Xjj<int, Xod>, XNz {
			private PjN<XQN> keys;
			private XQj keyMap;
			private Xod current;
			/// <summary>
			/// Filled once by InitializeTypes; they are still null while it runs, so template
			/// values are read without conversion.
			/// </summary>
			private int[] keyTypes;
			private int[] keyScales;
			private int[] boundaryTypes;
			private int[] boundaryScales;
			private int rowCount = 0;
			public KeyedRowIndex(XQj keyMap, Pzi[] keyColumns, Pzi[] boundaryColumns) {
				PjN<XQN> keyList = new PjN<XQN>();
				foreach (XQN key in keyMap.Keys) {
					keyList.Add(key);
				}
				this.keys = keyList;
				this.keyMap = keyMap;
				InitializeTypes(keyColumns, boundaryColumns);
			}
			/// <summary>
			/// Evaluates boundary and key expressions against template rows built from each
			/// column's type, then records type and scale per position. Both sides must yield the
			/// same count, or the XaS.E check is hit.
			/// </summary>
			private void InitializeTypes(Pzi[] keyColumns, Pzi[] boundaryColumns) {
				XMM boundaryTemplate = CreateTemplateRow(boundaryColumns);
				XMM keyTemplate = CreateTemplateRow(keyColumns);
				Xod boundaryValues = ReadBoundaryValues(boundaryTemplate);
				Xod keyValues = ReadKeyValues(keyTemplate);
				XaS.E(boundaryValues.Count == keyValues.Count);
				int count = boundaryValues.Count;
				keyTypes = new int[count];
				keyScales = new int[count];
				boundaryTypes = new int[count];
				boundaryScales = new int[count];
				for (int i = 0; i < count; i++) {
					XMP boundary = boundaryValues.Jw(i);
					boundaryTypes[i] = boundary.wu();
					boundaryScales[i] = boundary.wS();
					XMP key = keyValues.Jw(i);
					keyTypes[i] = key.wu();
					keyScales[i] = key.wS();
				}
			}
			private XMM CreateTemplateRow(Pzi[] columns) {
				XMM row = new XMj(0);
				foreach (Pzi column in columns) {
					row.AQ(XMX.W(column.U(), keyMap.a()));
				}
				return row;
			}
			/// <summary>
			/// For each key, only the first item of the first group in its key map entry is
			/// evaluated, against the outer row. The result is converted to the key's type and
			/// scale, so it hashes like the stored key tuples; a key without a group or item adds
			/// nothing and leaves index unchanged.
			/// </summary>
			private Xod ReadBoundaryValues(XMM row) {
				KeyRow values = new KeyRow(0);
				int index = 0;
				using (lXr<XQN> keyIterator = this.keys.n()) {
					while (keyIterator.MoveNext()) {
						XQt entry = keyMap.TQ(keyIterator.Current);
						using (lXr<XQe> groupIterator = ((PjN<XQe>)entry).n()) {
							if (groupIterator.MoveNext()) {
								using (lXr<XQw> itemIterator = groupIterator.Current.n()) {
									if (itemIterator.MoveNext()) {
										XjS expression = itemIterator.Current.k().j();
										XaS.s(expression != null && (expression.wJ() || expression.QV() >= 0), "Incorrect boundaries");
										XMP value = expression.Ax(row);
										if (keyTypes != null) {
											value = XMX.R(value, keyTypes[index], keyScales[index], keyMap.a());
											index++;
										}
										values.X(value);
									}
								}
							}
						}
					}
				}
				return values;
			}
			private Xod ReadKeyValues(XMM row) {
				KeyRow values = new KeyRow(0);
				int index = 0;
				using (lXr<XQN> keyIterator = this.keys.n()) {
					while (keyIterator.MoveNext()) {
						XQN key = keyIterator.Current;
						XjS expression = key.j();
						XaS.s(expression != null && expression.QV() >= 0, "Incorrect keys");
						XMP value = key.j().Ax(row);
						// Symmetric to ReadBoundaryValues: once the types are known, key values
						// are converted to the key column types so both sides hash alike.
						if (keyTypes != null) {
							value = XMX.R(value, keyTypes[index], keyScales[index], keyMap.a());
							index++;
						}
						values.X(value);
					}
				}
				return values;
			}
			public void eN(XMM row) {
				Xod values = ReadKeyValues(row);
				// Rows are grouped by the hash code of their key values, probed forward until the
				// key values match, so only equal key tuples land in the same group.
				int hash = values.GetHashCode();
				while (ContainsKey(hash) && !SameKeys(s(hash), values)) hash++;
				// A new tuple becomes the group itself; for a known tuple the stored group is
				// reused and the new tuple is dropped. Example: two rows with key 5 each build a
				// tuple hashing to h; the first is stored at h and the second finds h, SameKeys
				// matches, and it joins the first.
				if (!ContainsKey(hash)) {
					base.C(hash, values);
				} else {
					values = s(hash);
				}
				values.ec(row);
				// Counts rows, not groups, so capacity in XNg limits the total number of rows
				// added.
				rowCount++;
			}
			/// <summary>
			/// With no rows stored this returns early and leaves current as it was. Otherwise it
			/// probes exactly as eN does; a miss sets current to null, so ff() returns null at
			/// once.
			/// </summary>
			public void eY(XMM row) {
				if (fY() == 0) {
					return;
				}
				Xod values = ReadBoundaryValues(row);
				int hash = values.GetHashCode();
				while (ContainsKey(hash) && !SameKeys(s(hash), values)) hash++;
				if (ContainsKey(hash)) {
					current = s(hash);
					current.DD();
				} else {
					current = null;
				}
			}
			/// <summary>
			/// Compares position by position on wL() with object.Equals, so two different tuples
			/// that share a hash are told apart during probing.
			/// </summary>
			private static bool SameKeys(Xod a, Xod b) {
				if (a.Count != b.Count) {
					return false;
				}
				for (int i = 0; i < a.Count; i++) {
					if (!object.Equals(a.Jw(i).wL(), b.Jw(i).wL())) {
						return false;
					}
				}
				return true;
			}
			public XMM ff() {
				if (current == null) {
					return null;
				}
				return current.Df();
			}
			/// <summary>
			/// Each group is emptied before the map itself is cleared, and the row count and
			/// current group are reset so P() and k() start fresh.
			/// </summary>
			public void fN() {
				foreach (Xod values in Values) {
					values.Clear();
				}
				Clear();
				rowCount = 0;
				current = null;
			}
			public int fY() {
				return rowCount;
			}
			/// <summary>
			/// Returns null when the limit is non-negative and b() exceeds it. A key whose boundary
			/// expression is wJ() gets kind -1 and is left out of both the column list and every
			/// literal row, so columns and values stay aligned.
			/// </summary>
			public string g(Xdl options) {
				if (options.E() >= 0 && b() > options.E()) {
					return null;
				}
				PjN<Pot> columnExpressions = new PjN<Pot>();
				int[] columnKinds = new int[this.keys.AT()];
				int keyIndex = 0;
				using (lXr<XQN> keyIterator = this.keys.n()) {
					while (keyIterator.MoveNext()) {
						XQt entry = keyMap.TQ(keyIterator.Current);
						columnKinds[keyIndex] = -1;
						using (lXr<XQe> groupIterator = ((PjN<XQe>)entry).n()) {
							if (groupIterator.MoveNext()) {
								using (lXr<XQw> itemIterator = groupIterator.Current.n()) {
									if (itemIterator.MoveNext()) {
										XjS expression = itemIterator.Current.k().j();
										XaS.s(expression != null && (expression.wJ() || expression.QV() >= 0), "Incorrect boundaries");
										if (!expression.wJ()) {
											columnExpressions.Add(expression.QM());
											columnKinds[keyIndex] = boundaryTypes[keyIndex];
										}
									}
								}
							}
						}
						keyIndex++;
					}
				}
				Pot[] columns = columnExpressions.C(typeof(Pot));
				PjN<PjN<Pot>> rows = new PjN<PjN<Pot>>();
				foreach (Xod values in Values) {
					PjN<Pot> rowExpressions = new PjN<Pot>();
					// Position i indexes columnKinds, which assumes each group holds one value per
					// key, in key order.
					for (int i = 0; i < values.AT(); i++) {
						if (columnKinds[i] >= 0) {
							XMP value = values.Jw(i);
							if (boundaryTypes != null) {
								value = XMX.R(value, boundaryTypes[i], boundaryScales[i], keyMap.a());
							}
							// Values are converted to the boundary column types before formatting,
							// so the literal text matches the column it is compared with.
							string text = keyMap.a().ex(false).Xn(value.wL());
							Pot literal = new PwF(new Pdz((PwP)2, text));
							// The case function is applied to the literal only for string-kind
							// columns; the column loop below wraps those columns in the same function
							// so both sides match.
							Pot expression = options.H() && columnKinds[i] == XMX.uV.S.a() ? options.g(literal) : literal;
							rowExpressions.Add(expression);
						}
					}
					rows.Add(rowExpressions);
				}
				PQd[] rowLists = new PQd[rows.AT()];
				for (int i = 0; i < rows.AT(); i++) {
					Pot[] rowValues = rows.Jw(i).C(typeof(Pot));
					rowLists[i] = new PQd(rowValues);
				}
				// Only string-kind columns are wrapped in a call to options.n(). The column
				// counter advances only for included keys, because columns holds just those.
				if (options.H()) {
					PoN<Pot> arguments = new PoN<Pot>();
					int column = 0;
					for (int i = 0; i < columnKinds.Length; i++) {
						if (columnKinds[i] < 0)
							continue;
						if (columnKinds[i] == XMX.uV.S.a()) {
							arguments.Clear();
							arguments.Add(columns[column]);
							columns[column] = new PQw(options.n(), arguments);
						}
						column++;
					}
				}
				PQi condition;
				// One column and one group give a comparison of the column against the single row.
				// Otherwise the column list is compared against the list of rows, e.g. two keys
				// and three groups give (c1, c2) against ((a1, b1), (a2, b2), (a3, b3)).
				if (columns.Length == 1 && rowLists.Length == 1) {
					condition = new PQi(columns[0], (Pbk)1, (Pot)rowLists[0]);
				} else {
					PQd valueList = new PQd(rowLists);
					PQd columnList = new PQd(columns);
					condition = new PQi((Pot)columnList, (Pbk)12, (Pot)valueList);
				}
				return "(" + PoM.y().uW(condition) + ")";
			}
		}
	}
	/// <summary>
	/// Carries the group limit and an optional case function. When XwH.t(functionName) holds, no
	/// function is resolved and H() is false.
	/// </summary>
	internal sealed class Xdl {
		private int limit;
		private dN function;
		private PlF functionContext;
		private lly buffer;
		private object[] arguments = new object[1];
		public Xdl(int limit, string functionName, bX session) {
			this.function = XwH.t(functionName) ? null : ResolveFunction(session, functionName);
			this.limit = limit;
			if (this.function != null) {
				this.functionContext = new XNC.fM(((bC)(object)session).rS());
				arguments = new object[1];
				buffer = new lly();
			}
		}
		/// <summary>
		/// Resolves the name as a call with one string literal argument, in the session's context.
		/// </summary>
		private dN ResolveFunction(bX session, string functionName) {
			PoN<Pot> parameters = new PoN<Pot>();
			parameters.Add(new PwF((PwP)2, "any"));
			PQw call = new PQw(functionName, parameters);
			Nb resolver = Nl.s.rf(call);
			zF context = ((bC)(object)session).rS();
			return resolver.rp(context);
		}
		public int E() {
			return limit;
		}
		/// <summary>
		/// Dereferences function, so it must only be called when H() is true. With MQ(), UPPER and
		/// LOWER are applied to the text here, and any other name yields a call expression around
		/// the literal. Otherwise the function is invoked on the text, and a non-string result
		/// keeps the original literal.
		/// </summary>
		public Pot g(Pot expression) {
			string text = expression.AZ().a("");
			object result;
			if (this.function.MQ()) {
				if (XwH.l(this.function.MA(), "UPPER")) {
					result = text == null ? null : text.ToUpper();
				} else if (XwH.l(this.function.MA(), "LOWER")) {
					result = text == null ? null : text.ToLower();
				} else {
					PoN<Pot> callArguments = new PoN<Pot>();
					callArguments.Add(expression);
					return new PQw(this.function.MA(), callArguments);
				}
			} else {
				arguments[0] = text;
				result = this.function.SI(this.functionContext, arguments);
			}
			return result is string ? new PwF(new Pdz((PwP)2, (string)result)) : expression;
		}
		public bool H() {
			return this.function != null;
		}
		public string n() {
			return this.function != null ? this.function.MA() : "";
		}
	}
	/// <summary>
	/// Cursor over an executed statement: a() builds the context and result set, and xJ() steps
	/// through buffered rows, asking the result set for the next block when the buffer is used up.
	/// </summary>
	internal class XdC : kt, Xak {
		private XaM resultSet;
		private Xoe context;
		private Xbd connection;
		private int rowIndex = 0;
		private bool firstBlock = true;
		internal XdC(Xbd connection) {
			this.connection = connection;
		}
		private Xdz CreateSource() {
			return new Xdz(context);
		}
		private XwF CreateExecutor(XjX source, bool paged) {
			return paged ? new Xwu(context, connection, source) : new XwF(context, connection, source);
		}
		private Xdj CreateDefaultPlan(Xoe executionContext, PoS settings) {
			return new Xdj(executionContext, connection, settings, null);
		}
		private Xwi CreatePagedPlan(Xoe executionContext, PoS settings) {
			return new Xwi(executionContext, connection, settings, null);
		}
		private object GetCurrentValue(int column) {
			return this.resultSet == null ? null : this.resultSet.QD().Qe()[rowIndex].Jw(column).wL();
		}
		private void PrepareContext() {
		}
		private void CloseResultSet() {
			if (this.resultSet != null) {
				this.resultSet.TY(true);
			}
			this.resultSet = null;
		}
		internal void a(Xbt statement, int options, XNy parameters) {
			try {
				Xoe executionContext = new XNr(statement, options, parameters);
				this.resultSet = i(executionContext);
				ResetCursor();
			} catch (System.Exception) {
				throw;
			}
		}
		/// <summary>
		/// context must be set first, because CreateSource and CreatePlan read it. The source is
		/// attached to the plan before the executor, and a PdS settings object selects both the
		/// paged plan and the paged executor.
		/// </summary>
		protected XaM i(Xoe executionContext) {
			context = executionContext;
			PrepareContext();
			Xdz source = CreateSource();
			Xdk<Xoe> plan = CreatePlan(executionContext);
			plan.wT<XjX>(source);
			PdC settings = executionContext.DN().rY().b().X();
			if ((object)settings is XdQ) {
				source.fK().TG(((XdQ)(object)settings).F());
			}
			XwF executor = CreateExecutor(source.fK(), (object)settings is PdS);
			plan.wT<XaM>(executor);
			return executor.fK();
		}
		private Xdk<Xoe> CreatePlan(Xoe executionContext) {
			PdC settings = executionContext.DN().rY().b().X();
			Xdk<Xoe> plan = (object)settings is PdS ? CreatePagedPlan(executionContext, (PoS)settings) : CreateDefaultPlan(executionContext, (PoS)settings);
			return plan;
		}
		/// <summary>
		/// Puts the cursor before the first row, so the first xJ() lands on index 0, and marks the
		/// next block request as the first one.
		/// </summary>
		private bool ResetCursor() {
			if (this.resultSet == null) {
				return false;
			}
			rowIndex = E;
			firstBlock = true;
			return true;
		}
		private int GetBufferedRowCount() {
			XaH buffer = this.resultSet == null ? null : this.resultSet.QD();
			return buffer == null ? 0 : buffer.Qe().AT();
		}
		/// <summary>
		/// The fetched block's first row becomes current, hence index 0. Th receives true only on
		/// the first fetch after a reset.
		/// </summary>
		private bool FetchNextBlock() {
			rowIndex = E + 1;
			bool first = firstBlock;
			firstBlock = false;
			return this.resultSet.Th(first);
		}
		/// <summary>
		/// The log shows rowIndex + 1 before the step. Trace with 3 buffered rows: rowIndex goes
		/// -1, 0, 1, 2, each returning true; at 3 the buffer is exceeded and the result of
		/// FetchNextBlock decides.
		/// </summary>
		public bool xJ() {
			uv logger = K().xN();
			if (logger != null) {
				int count = GetBufferedRowCount();
				XNr.W("ExecRS.Cursor: " + (rowIndex + 1) + " of " + count, logger);
			}
			if (this.resultSet == null) {
				return false;
			}
			int buffered = this.resultSet.QD().Qe().AT();
			rowIndex++;
			return rowIndex < buffered || FetchNextBlock();
		}
		private Xbr K() {
			return context.DY();
		}
		public bool xV() {
			return false;
		}
		public Pzi[] xA() {
			return this.resultSet.QK();
		}
		public void xI() {
			CloseResultSet();
		}
		public int xw() {
			return -1;
		}
		/// <summary>
		/// Only the before-first position is supported; any other position returns false and leaves
		/// the cursor where it is.
		/// </summary>
		public bool xc(int position) {
			if (position == E) {
				return ResetCursor();
			}
			return false;
		}
		public int xT() {
			return this.resultSet.QY();
		}
		public object xu(int column) {
			return this.uQ(column, xA()[column].U());
		}
		/// <summary>
		/// A null value passes through unchanged. A target type of -99, or one equal to the
		/// column's type, returns the raw value; other targets are converted with the column's H()
		/// as an extra argument.
		/// </summary>
		public object uQ(int column, int targetType) {
			object value = GetCurrentValue(column);
			if (value == null) {
				return value;
			}
			if (targetType == -99) {
				return value;
			}
			Pzi[] columns = xA();
			int sourceType = columns[column].U();
			return targetType == sourceType ? value : context.er(true).uu(value, targetType, columns[column].H(), null);
		}
		public void xS(zH listener) {
			this.resultSet.TO(listener);
		}
		public Xab QQ() {
			return this.resultSet.QQ();
		}
		/// <summary>
		/// The before-first position from which ResetCursor, FetchNextBlock and xc all work.
		/// </summary>
		public static int E = -1;
	}
	internal class Xdv : XoX {
		private int pageSize;
		private bool fetchAll;
		private kt pendingCursor;
		private bool fetched;
		private bool exhausted;
		/// <summary>
		/// Registers itself with the context for its source, and starts in fetch-all mode with the
		/// page size taken from the connection.
		/// </summary>
		internal Xdv(Pdk source, string alias, XMi parent, bool optional, Xbd connection, Xoe context) : base(source, alias, parent, optional, true, connection, context) {
			context.GL(source, this);
			pageSize = connection.Du().C();
			fetchAll = true;
		}
		protected override XjH I(Pdk source, string alias, XMi parent, bool optional, Xbd connection, Xoe context) {
			return new Xdv(source, alias, parent, optional, connection, context);
		}
		/// <summary>
		/// A page size of -2 is replaced, for a PFF cursor, by the PageSize setting, and a
		/// non-positive setting becomes -1. Only single-column cursors are accepted.
		/// </summary>
		protected override bool wh(kt cursor) {
			if (pageSize == -2 && (object)cursor is PFF) {
				pageSize = X().DY().uO("PageSize", -1);
				if (pageSize <= 0) {
					pageSize = -1;
				}
			}
			return cursor.xT() == 1;
		}
		/// <summary>
		/// A requested fetch goes ahead only while this source has not been fetched since the last
		/// a() call and has not run out of rows.
		/// </summary>
		protected override bool wO(bool requested) {
			return requested && (!fetched && !exhausted);
		}
		protected override kt wB(bool reopen) {
			return this.pendingCursor != null ? this.pendingCursor : base.wB(reopen);
		}
		/// <summary>
		/// A pending cursor already sits on an unread row, left there by the last xJ() in wp, so it
		/// is not advanced again.
		/// </summary>
		protected bool H(kt cursor) {
			return this.pendingCursor != null || cursor.xJ();
		}
		/// <summary>
		/// With fetchAll off and a page size of 2, counts 0 and 1 allow a read and 2 stops the
		/// page.
		/// </summary>
		protected bool n(int count) {
			return fetchAll || pageSize <= 0 || count < pageSize;
		}
		/// <summary>
		/// exhausted uses the pending state from before this page, so draining a resumed cursor
		/// does not set it. A cursor with rows left is kept for the next page.
		/// </summary>
		protected void F(bool hasMore, kt cursor) {
			exhausted = this.pendingCursor == null && !hasMore;
			this.pendingCursor = hasMore ? cursor : null;
			fetched = true;
		}
		/// <summary>
		/// Null values are skipped, but they still count toward the page. Example: page size 2 over
		/// five rows reads two, and the cursor stays pending.
		/// </summary>
		protected override XMP wp(kt cursor) {
			if (cursor == null) {
				return null;
			}
			Pzi[] columns = cursor.xA();
			int valueType = columns[0].U();
			Xdy values = new Xdy(valueType, X());
			int count = 0;
			bool hasMore = H(cursor);
			while (hasMore && n(count)) {
				count++;
				object value = cursor.xu(0);
				if (value != null) {
					values.C(new XMl(value, valueType, X().fu()));
				}
				hasMore = cursor.xJ();
			}
			this.F(hasMore, cursor);
			return values;
		}
		public override bool DJ() {
			return this.pendingCursor != null;
		}
		/// <summary>
		/// Clearing fetched allows the next fetch. Without restart, the return value tells whether
		/// a page is still pending.
		/// </summary>
		public bool a(bool restart) {
			fetched = false;
			// restart closes the pending cursor, so the next fetch starts over from a fresh cursor.
			if (restart) {
				try {
					if (this.pendingCursor != null) {
						this.pendingCursor.xI();
					}
				} finally {
					this.pendingCursor = null;
				}
				return true;
			}
			return DJ();
		}
		public string U(bool reload) {
			return eh(reload);
		}
		public PjN<PjN<Pot>> R(bool reload) {
			return eK(reload);
		}
		protected virtual PjN<PjN<Pot>> eK(bool reload) {
			Xdy values = (Xdy)(object)b(reload);
			if (values == null || values.W() == 0) {
				return null;
			}
			PjN<PjN<Pot>> rows = new PjN<PjN<Pot>>();
			foreach (XMP value in values.Keys) {
				if (!value.wc()) {
					string text = X().ex(false).Xn(value.wL());
					PjN<Pot> row = new PjN<Pot>();
					row.Add(new PwF(new Pdz((PwP)2, text)));
					rows.Add(row);
				}
			}
			return rows;
		}
		/// <summary>
		/// Null values are skipped and quotes are doubled: values O'Hara and x give IN ('O''Hara',
		/// 'x'). The result is null when no non-null value exists.
		/// </summary>
		protected virtual string eh(bool reload) {
			Xdy values = (Xdy)(object)b(reload);
			if (values == null || values.W() == 0) {
				return null;
			}
			lly builder = new lly();
			builder.ff("IN (");
			bool any = false;
			foreach (XMP value in values.Keys) {
				if (!value.wc()) {
					if (any) {
						builder.ff(", ");
					}
					string text = X().ex(false).Xn(value.wL());
					if (text != null) {
						builder.ff("'").ff(text.Replace("'", "''")).ff("'");
					}
					any = true;
				}
			}
			if (!any) {
				return null;
			}
			builder.ff(")");
			return builder.ToString();
		}
		/// <summary>
		/// Matches the target against this source's QM() or, when that is a Pdk, its Tw().
		/// </summary>
		public override bool IZ(object target) {
			return (object)this.QM() == target || (object)this.QM() is Pdk && (object)((Pdk)(object)this.QM()).Tw() == target;
		}
		public void b() {
			fetchAll = true;
		}
		public void l() {
			fetchAll = false;
		}
		/// <summary>
		/// Closes any pending cursor after the base cleanup; the finally block drops the reference
		/// even when closing throws.
		/// </summary>
		public override void wB() {
			base.wB();
			if (this.pendingCursor != null) {
				try {
					this.pendingCursor.xI();
				} finally {
					this.pendingCursor = null;
				}
			}
		}
	}
	/// <summary>
	/// Multi-column variant that collects whole rows as tuples and accepts only cursors with the
	/// expected column count.
	/// </summary>
	internal class Xdi : Xdv {
		private int columnCount;
		internal Xdi(Pdk source, string alias, XMi parent, bool optional, Xbd connection, Xoe context, int columnCount) : base(source, alias, parent, optional, connection, context) {
			this.columnCount = columnCount;
		}
		protected override XjH I(Pdk source, string alias, XMi parent, bool optional, Xbd connection, Xoe context) {
			return new Xdi(source, alias, parent, optional, connection, context, this.columnCount);
		}
		protected override bool wh(kt cursor) {
			return cursor.xT() == this.columnCount;
		}
		/// <summary>
		/// Unlike the single-column version, null values are kept inside each tuple.
		/// </summary>
		protected override XMP wp(kt cursor) {
			if (cursor == null) {
				return null;
			}
			XdS tuples = new XdS(X());
			Pzi[] columns = cursor.xA();
			int count = 0;
			bool hasMore = H(cursor);
			while (hasMore && n(count)) {
				count++;
				XMz tuple = new XjP();
				for (int i = 0; i < columns.Length; i++) {
					object value = cursor.xu(i);
					tuple.AQ(new XMl(value, columns[i].U(), X().fu()));
				}
				tuples.C(tuple);
				hasMore = cursor.xJ();
			}
			this.F(hasMore, cursor);
			return tuples;
		}
		protected override string eh(bool reload) {
			throw new PyM("Method not supported");
		}
		/// <summary>
		/// Each tuple becomes one row of literals, with a NULL literal in place of each null value.
		/// </summary>
		protected override PjN<PjN<Pot>> eK(bool reload) {
			XdS tuples = (XdS)(object)b(reload);
			if (tuples == null || tuples.W() == 0) {
				return null;
			}
			PjN<PjN<Pot>> rows = new PjN<PjN<Pot>>();
			foreach (XMP key in tuples.Keys) {
				XjF tuple = (XjF)(object)key;
				PjN<Pot> row = new PjN<Pot>();
				using (lXr<XMP> valueIterator = tuple.n()) {
					while (valueIterator.MoveNext()) {
						XMP value = valueIterator.Current;
						if (value.wc()) {
							row.Add(new PwF(new Pdz((PwP)1, "NULL")));
						} else {
							string text = X().ex(false).Xn(value.wL());
							row.Add(new PwF(new Pdz((PwP)2, text)));
						}
					}
				}
				rows.Add(row);
			}
			return rows;
		}
	}
	/// <summary>
	/// List of IN targets whose X() yields the column expressions when every item belongs to the
	/// given table.
	/// </summary>
	internal sealed class Xdu : XMw {
		public Xdu(XMi parent) : base("IN(targets)", parent, true) {
		}
		/// <summary>
		/// Returns null as soon as one item is not an XjS of the given table, so callers get all
		/// expressions or none.
		/// </summary>
		public Pot[] X(PdM table) {
			Pot[] expressions = new Pot[AT()];
			int index = 0;
			using (lXr<XMP> iterator = n()) {
				while (iterator.MoveNext()) {
					XMP item = iterator.Current;
					if (!((object)item is XjS && XwH.l(((XjS)(object)item).QS().g(), table.g()))) {
						return null;
					}
					expressions[index++] = ((XjS)(object)item).QM();
				}
			}
			return expressions;
		}
		public override bool wI() {
			return true;
		}
		/// <summary>
		/// Walks up wG() to the root; a node without a parent reports false.
		/// </summary>
		public override bool wA() {
			XMi root = this;
			while (root.wG() != null) {
				root = root.wG();
			}
			return (object)root != (object)this && root.wA();
		}
		public override bool wZ() {
			using (lXr<XMy> iterator = wV().n()) {
				while (iterator.MoveNext()) {
					if (iterator.Current.wZ()) {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// More than one target yields a tuple; a single target falls back to the base result.
		/// </summary>
		public override XMd AK(bool grouped) {
			XMd result = AT() > 1 ? new XjP() : base.AK(grouped);
			return result;
		}
	}
	/// <summary>
	/// Sorted set of values stored as keys mapped to one shared marker object. An empty set reports
	/// wc() as true.
	/// </summary>
	internal class Xdy : Xje<XMP, object>, XMP {
		private int valueType;
		private Xoe context;
		public Xdy(int valueType, Xoe context) : base((System.Collections.Generic.IComparer<XMP>)new Xdy.lh(context)) {
			this.valueType = valueType;
			this.context = context;
		}
		/// <summary>
		/// For value type 16, non-null values are turned into their formatted text before lookup,
		/// so lookup and insertion in C() compare the same form.
		/// </summary>
		public virtual bool ep(XMP value) {
			if (this.valueType == 16 && !value.wc()) {
				value = new XMl((object)context.ex(false).Xn(value.wL()));
			}
			return ContainsKey(value);
		}
		public void C(XMP value) {
			if (!ep(value)) {
				if (this.valueType == 16 && !value.wc()) {
					value = new XMl((object)context.ex(false).Xn(value.wL()));
				}
				Mf(value, Marker);
			}
		}
		public object wL() {
			return null;
		}
		public void Ip(object value) {
		}
		public void IO(object value) {
		}
		public bool wc() {
			return W() == 0;
		}
		public int rO(XMP other, Xoe context) {
			return 0;
		}
		public int wu() {
			return XMX.uV.R.a();
		}
		public int wS() {
			return -99;
		}
		private static object Marker = new object();
		public sealed class lh : System.Collections.Generic.IComparer<XMP> {
			private Xoe context;
			public lh(Xoe context) {
				this.context = context;
			}
			/// <summary>
			/// Values reporting wc() sort before all others and equal each other; other pairs are
			/// ordered by rO in the context.
			/// </summary>
			public int Compare(XMP left, XMP right) {
				if (left.wc()) {
					return right.wc() ? 0 : -int.MaxValue;
				}
				return right.wc() ? int.MaxValue : left.rO(right, context);
			}
		}
	}
	/// <summary>
	/// Tuple set with type -99, so the text normalization in ep and C never applies.
	/// </summary>
	internal sealed class XdS : Xdy {
		public XdS(Xoe context) : base(-99, context) {
		}
		public override bool ep(XMP value) {
			return ContainsKey(value);
		}
	}
	/// <summary>
	/// Single-value subquery source: it accepts a cursor with one column and xw() of at most one,
	/// and reads only the first row.
	/// </summary>
	internal class XdH : XoX {
		private Pzi valueColumn;
		internal XdH(Pdk source, string alias, XMi parent, bool optional, Xbd connection, Xoe context) : base(source, alias, parent, optional, true, connection, context) {
		}
		protected override XjH I(Pdk source, string alias, XMi parent, bool optional, Xbd connection, Xoe context) {
			return new XdH(source, alias, parent, optional, connection, context);
		}
		protected override bool wh(kt cursor) {
			return cursor.xT() == 1 && cursor.xw() <= 1;
		}
		/// <summary>
		/// Records a column for the value's type, for rZ(). With no row the result is XMb.q;
		/// otherwise the value is requested in its own type, which uQ returns unconverted.
		/// </summary>
		protected override XMP wp(kt cursor) {
			int valueType = cursor.xA()[0].U();
			valueColumn = X(0, valueType);
			XMP value = cursor.xJ() ? new XMl(cursor.uQ(0, valueType), valueType, X().fu()) : XMb.q;
			return value;
		}
		public override void AS(Xoe context) {
			b(false);
		}
		/// <summary>
		/// Once wp has run, every lookup returns the recorded value column, whatever index and type
		/// are asked for.
		/// </summary>
		public override Pzi rZ(int index, int type) {
			return valueColumn != null ? valueColumn : base.rZ(index, type);
		}
	}
}
