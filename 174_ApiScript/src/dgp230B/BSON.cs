/*
 * Generates schema script files for tables through a script runner, and parses BSON byte streams
 * one chunk at a time into a tree of nodes. vsI reads connection settings to decide whether to
 * generate files for one table on use (L) or for whole schemas on start (uN), and runs
 * CreateSchema.rsb once per table through RunScript. vsO is a push parser: each chunk given to m
 * is consumed state by state until it runs short, and the unread tail is carried into the next
 * call. It reports start, value and end events to a vsX listener. vsG is such a listener: it
 * builds vsD nodes, so bytes fed to vsG.X can be read back from L. vsM converts between date text,
 * milliseconds since the Unix epoch and packed 64-bit timestamps.
 */
#pragma warning disable 109

using System;

using System.Text;

namespace dgp230B
{
	#region Element: DbMetaCollection

	/// <summary>
	/// Base for metadata collections whose listing members are supplied by subclasses. L and uN
	/// both read settings from connection, so a cc must have been passed to the constructor or to k
	/// before either runs.
	/// </summary>
	abstract class vsI : Dc {
		/// <summary>
		/// Created by GenerateSchema on first use and then reused; RunScript relies on it already
		/// being set.
		/// </summary>
		private ZG generator;
		private cc connection;

		public abstract jWP[] uu();
		public abstract jWj[] s(string p0, string p1, string p2, string p3);
		public abstract jPj[] uF(string catalog);
		public abstract jPX[] A(string catalog, string schema, string table, string[] tableTypes);
		public abstract jPk[] KH(string p0, string p1, string p2);
		public abstract jPI[] KC(string p0, string p1, string p2);
		public abstract Hk uP(jPb p0);
		public abstract jWa uO(Hk p0);
		public abstract eD KM(Hk p0, jPW p1, int p2);
		public abstract void uw();
		public abstract void uH();
		public abstract Dc KZ();

		/// <summary>
		/// Reentry guard: a call to L or uN made while a generation pass is running, including from
		/// inside that pass, does nothing.
		/// </summary>
		private bool generating = false;

		/// <summary>
		/// Only a cc is kept; any other MH leaves connection null.
		/// </summary>
		public vsI(MH settings) {
			if (settings is cc) {
				connection = (cc)settings;
			}
		}

		/// <summary>
		/// A settings object that is not a cc leaves the previous connection in place.
		/// </summary>
		public virtual void k(MH settings) {
			if (settings is cc) {
				connection = (cc)settings;
			}
		}

		/// <summary>
		/// Generates one table's schema file when the "GenerateSchemaFiles" value passes Ga.uB's
		/// "OnUse" test and "_ignore_generateschemafiles" (default false) is not set.
		/// </summary>
		protected internal void L(string catalog, string schema, string table, string reserved, string tableType) {
			bool locked;
			string mode;
			bool ignore;
			
			if (!generating) {
				locked = false;
				try {
					generating = true;
					mode = connection.NN("GenerateSchemaFiles");
					ignore = connection.uQ("_ignore_generateschemafiles", false);
					if (Ga.uB("OnUse", mode) && ( ! ignore)) {
						// When ZF.q.h() is non-null, ZF.q.D() is called and locked records that,
						// so the finally block calls ZF.q.o() once, even if generation throws.
						if (ZF.q.h() != null) {
							ZF.q.D();
							locked = true;
						}
						this.GenerateSchema(catalog, schema, table, tableType);
					}
				} finally {
					if (locked) {
						ZF.q.o();
					}
					// Reset in finally so that a later call can run after an exception.
					generating = false;
				}
			}
		}

		/// <summary>
		/// Returns null, not an empty array; callers must handle null here and in d.
		/// </summary>
		public virtual jWF[] Kw(string catalog, string schema, string table) {
			jWF[] result = null;
			return result;
		}

		public virtual jWD[] d(string catalog, string schema, string table, int kind) {
			jWD[] result = null;
			return result;
		}

		/// <summary>
		/// Returns an empty array rather than null.
		/// </summary>
		public virtual jWs[] KN(string catalog, string schema, string table) {
			jWs[] result = new jWs[0];
			return result;
		}

		/// <summary>
		/// Start-time pass. Unlike L, it reads the ignore flag as text and converts it with Ga.uF,
		/// defaulting to false.
		/// </summary>
		public virtual void uN() {
			bool locked;
			string mode, ignoreValue;
			bool ignore;
			jPj[] schemas;

			if (!generating) {
				locked = false;
				try {
					generating = true;
					mode = connection.NN("GenerateSchemaFiles");
					ignoreValue = connection.NN("_ignore_generateschemafiles");
					ignore = Ga.uF(ignoreValue, false);
					if (Ga.uB("OnStart", mode) && ( ! ignore)) {
						if (ZF.q.h() != null) {
							ZF.q.D();
							locked = true;
						}
						// When the flag test is true, every schema that uF returns for the catalog
						// from connection.NI() is processed. Otherwise only the single
						// catalog/schema pair from NI() and Nr() is processed.
						if (connection.we((jWG)155, false)) {
							schemas = this.uF(connection.NI());
							foreach(jPj schemaInfo in schemas) {
								this.GenerateSchemas(schemaInfo.k(), schemaInfo.a());
							}
						} else {
							this.GenerateSchemas(connection.NI(), connection.Nr());
						}
					}
				} finally {
					if (locked) {
						ZF.q.o();
					}
					generating = false;
				}
			}
		}

		/// <summary>
		/// Always false; ug ignores its argument, so nothing can change this result.
		/// </summary>
		public bool uK() {
			bool result = false;
			return result;
		}

		public void ug(bool value) {
			return;
		}

		public void uM() {
			return;
		}

		public void uj() {
			return;
		}

		public void ux() {
			return;
		}

		/// <summary>
		/// Always 0; uY discards its argument.
		/// </summary>
		public int ue() {
			int result = 0;
			return result;
		}

		public void uY(int value) {
			return;
		}

		public void uC() {
			return;
		}

		public void ul(Hk value) {
			return;
		}


		/// <summary>
		/// The file name is table plus ".rsd", so table "Orders" gives "Orders.rsd" and a null
		/// table gives ".rsd".
		/// </summary>
		private void GenerateSchema(string catalog, string schema, string table, string tableType) {
			string fileName;
			PXO status;
			System.Exception error;
			vvT inputs;
			string key;
			
			if ( generator == null ) {
				generator = new ZG( connection, this );
			}
			
			fileName = table + ".rsd";
			try {
				// If PXu.wM returns status 2 for this table, nothing is generated. An exception
				// from this check is logged through connection.KC under "META", and generation
				// continues.
				status = PXu.wM( connection.iR(), generator.b(), table);
				if (status == (PXO)2) {
					return;
				}
			} catch( System.Exception ex ) {
				error = ex;
				connection.KC(Ga.Ld(error), 0, "META", "Cache " );
			}
			// FileName is always set, from Ga.uu applied to connection.iR() and the file name. The
			// other inputs are added only when non-null.
			inputs = new vvT();
			key = "FileName";
			inputs.c(key, Ga.uu(connection.iR(), fileName));
			if (catalog != null) {
				inputs.c("CatalogName", catalog);
			}
			if (schema != null) {
				inputs.c("SchemaName", schema);
			}
			if (table != null) {
				inputs.c("TableName", table);
			}
			if (tableType != null) {
				inputs.c("TableType", tableType);
			}
			// Script failures are logged and not rethrown, so GenerateSchemas goes on to the next
			// table.
			try {
				RunScript(CreateSchemaScript + ".rsb", inputs);
			} catch( System.Exception ex ) {
				error = ex;
				connection.KC(Ga.Ld(error), 0, "META", "Cache " );
			}
		} // GenerateSchema

		private void GenerateSchemas(string catalog, string schema) {
			jPX[] tables = null;
			try {
				// A failure while listing tables is logged and leaves tables null, so no file is
				// generated for this schema.
				tables = A(catalog, schema, null, null);
			} catch( System.Exception ex ) {
				connection.KC(Ga.Ld(ex), 0, "META", "Cache " );
			}
			if (tables != null) {
				foreach(jPX tableInfo in tables) {
					// The table's "NativeTableType" value is passed on as the tableType input.
					this.GenerateSchema(tableInfo.b(), tableInfo.U(), tableInfo.E(), tableInfo.TQ("NativeTableType"));
				}
			}
		}

		/// <summary>
		/// Every input value must be a string, since each one is cast to string when copied into a
		/// jWZ parameter.
		/// </summary>
		private Psk<vPy> RunScript(string scriptName, vvT inputs) {
			jPW parameters = new jPW();
			vvO keys = inputs.L();
			while(keys.gC()) {
				string key = (string)keys.gH();
				string value = (string)inputs.L((object)key);
				parameters.Add(new jWZ(key, (object)value));
			}
			Zu command = new Zu(null, null, parameters, 0, scriptName, 1, 0, inputs);
			PPb output = new PPb();
			jFQ script = generator.k(command, output);
			string location, resolvedName, tableName, resolvedPath, objectName, schemaName;
			vPj context;
			vWD runner;

			try {
				location = Ga.Nl( connection.iR(), false);
				resolvedName = Ga.KV(script, scriptName);
				tableName = Ga.uN(script, scriptName);

				resolvedPath = generator.b().X(resolvedName);
				// When Ga.UG(resolvedPath) is true, nothing runs. An "Invalid object name" message
				// is logged at level 2, with the table name prefixed by a non-empty
				// connection.ig() (schema "sales", table "T" gives "sales.T"), and an empty list
				// is returned.
				if (Ga.UG(resolvedPath)) {
					objectName = tableName;
					schemaName = connection.ig();
					if (schemaName != null && (schemaName.Length > 0)) {
						objectName = schemaName + "." + objectName;
					}
					connection.KC( ZL.m("Invalid object name '{0}'", new object[1] { objectName }), 2, "META", "Cache " );
					return new Psk<vPy>();
				}
				context = ((jFa)script).b();
				runner = new vWD( null );
				// The context flags are set before runner.X and runner.Pw, so the run sees them.
				context.qr().l = true;
				context.qr().s = connection.ij();
				runner.X(location, resolvedName, resolvedPath, null, null);
				runner.Pw(context);
			} catch( yR ) {
			}
			return output.L();
		}

		/// <summary>
		/// Combined with ".rsb" to give the script name "CreateSchema.rsb".
		/// </summary>
		private static readonly string CreateSchemaScript = "CreateSchema";
	}

	#endregion Element: DbMetaCollection
	#region Element: BSONObject

	/// <summary>
	/// Listener that turns parser events into a vsD tree, and passes each event unchanged to an
	/// optional next listener (null allowed).
	/// </summary>
	sealed class vsG : vsX {
		private vsO parser;
		/// <summary>
		/// Cursor node that receives the next value. It starts as a nameless synthetic root, and
		/// each top-level document becomes a child of that root.
		/// </summary>
		private vsD node;
		private vsX next;

		public vsG(vsX inner) {
			parser = new vsO(this);
			node = new vsD();
			this.next = inner;
			return;
		}

		public vsG():this(null) {
		}

		public void X(byte[] data, int offset, int count) {
			parser.m(data, offset, count);
			return;
		}

		/// <summary>
		/// After one whole document, the final end event has moved node back to the synthetic root,
		/// and its children list holds one vsD for that document. In the middle of a document, node
		/// is one level below the root, so ParentOrSelf still reaches the root. For a node two or
		/// more levels deep, ParentOrSelf returns only that node's direct parent.
		/// </summary>
		public Psk<vsD> L() {
			if (node == null) {
				return new Psk<vsD>();
			}
			vsD root = ParentOrSelf(node);
			return root.m();
		}

		public void Og(string value) {
			node.dpn = value;
			// The binary subtype is recorded only when the parser's current type is 5. vsO sets
			// SubType before it emits the value, so the subtype is already available here.
			if (parser.n() == 5) {
				node.c = (byte)parser.a();
			}
			if (next != null) {
				next.Og(value);
			}
			return;
		}

		public void OY(string name) {
			// An end event moves the cursor to the parent, so start and end pairs mirror the
			// nesting.
			node = node.k;
			if (next != null) {
				next.OY(name);
			}
			return;
		}

		public void xl(int type, string name) {
			if (next != null) {
				next.xl(type, name);
			}
			return;
		}

		public void xQ(string name, int type) {
			// Each start event creates a node, attaches it under the cursor and makes it the new
			// cursor.
			vsD child = new vsD();
			child.dpm = name;
			child.dpo = (byte)type;
			if (node != null) {
				AddChild(node, child);
			}
			node = child;
			if (next != null) {
				next.xQ(name, type);
			}
			return;
		}

		public void Ol(long value) {
			node.dpn = value;
			if (next != null) {
				next.Ol(value);
			}
			return;
		}

		public void OQ(int value) {
			node.dpn = value;
			if (next != null) {
				next.OQ(value);
			}
			return;
		}

		public void OV(System.Nullable<decimal> value) {
			// A null decimal, which the parser sends for infinity and NaN patterns, leaves dpn
			// unset; the event is still forwarded.
			if (value.HasValue) {
				node.dpn = value;
			}
			if (next != null) {
				next.OV(value);
			}
			return;
		}

		public void OB(System.Nullable<double> value) {
			// A null double, sent for NaN, likewise leaves dpn unset.
			if (value.HasValue) {
				node.dpn = value;
			}
			if (next != null) {
				next.OB(value);
			}
			return;
		}

		public void OZ(bool value) {
			node.dpn = value;
			if (next != null) {
				next.OZ(value);
			}
			return;
		}

		private static vsD ParentOrSelf(vsD item) {
			if (item.k != null) {
				return item.k;
			}
			return item;
		}

		/// <summary>
		/// Sets both directions of the link, so that OY can climb back through k.
		/// </summary>
		private static void AddChild(vsD parent, vsD child) {
			parent.L(child);
			child.k = parent;
			return;
		}
	}

	/// <summary>
	/// Tree node: k is the parent, dpm the element name, dpn the value, dpo the BSON type code and
	/// c the binary subtype.
	/// </summary>
	sealed class vsD {
		public vsD k;
		/// <summary>
		/// Created only when the first child is added, so m() returns null for a leaf.
		/// </summary>
		private Psk<vsD> children;
		public string dpm;
		public object dpn;
		public byte dpo;
		public byte c;

		public int v() {
			return ( children == null ) ? 0 : children.Ar();
		}

		public void L(vsD child) {
			if (children == null) {
				children = new Psk<vsD>();
			}
			children.Add(child);
		}

		public void E() {
			if (children != null) {
				children.Clear();
			}
		}

		public vsD v(int index) {
			if (children == null) {
				return null;
			}
			return children.xg(index);
		}

		public Psk<vsD> m() {
			return children;
		}

		/// <summary>
		/// Returns the first child whose name matches by ordinal Equals. name must be non-null,
		/// since Equals is called on it.
		/// </summary>
		public vsD J(string name) {
			if (children == null) {
				return null;
			}
			for (int index = 0; index < children.Ar(); index++) {
				vsD child = children.xg(index);
				if (name.Equals(child.dpm)) {
					return child;
				}
			}
			return null;
		}

		/// <summary>
		/// Throws through vTO.G, with the input text in the message, when reader.y() reports
		/// failure.
		/// </summary>
		public static vsD y(string text) {
			vsu reader = new vsu(0);
			reader.c(text);
			if ( ! reader.y()) {
				throw vTO.G(null, "Failed to parse BSON content '{0}'.", new object[1] {
					text
				});
			}
			vsD result = reader.a();
			return result;
		}

		/// <summary>
		/// Only kind 1 with a vkb value produces a node; any other combination returns null.
		/// </summary>
		public static vsD X(int kind, object value) {
			vsD result = null;
			if (kind == 1) {
				if (value is vkb) {
					result = FromBuffer((vkb)value);
				}
			}
			return result;
		}

		/// <summary>
		/// Builds buffer(type 3) → $binary(type 5) → base64 and subType strings (type 2). base64
		/// holds Ga.Na of the buffer's bytes, the same conversion the parser applies to binary
		/// payloads. subType is fixed at "00".
		/// </summary>
		private static vsD FromBuffer(vkb buffer) {
			vsD root = new vsD();
			root.dpm = "buffer";
			root.dpo = 3;
			vsD binary = new vsD();
			binary.dpm = "$binary";
			binary.dpo = 5;
			root.L(binary);
			vsD data = new vsD();
			data.dpm = "base64";
			data.dpn = Ga.Na(Ga.v(buffer));
			data.dpo = 2;
			binary.L(data);
			vsD subType = new vsD();
			subType.dpm = "subType";
			subType.dpn = "00";
			subType.dpo = 2;
			binary.L(subType);
			return root;
		}
	}

	/// <summary>
	/// Incremental BSON reader. dqd holds the current state, and ReadNext handles one state per
	/// call. A state that lacks bytes returns false and is retried on the next chunk, so a document
	/// may be split across any number of m calls.
	/// </summary>
	class vsO {

		private const int READ_START = 0x1;
		private const int BEGIN_ARRAY = 0x2;
		private const int BEGIN_DOCUMENT = 0x3;
		private const int FIRST_TYPE = 0x4;
		private const int NEXT_TYPE = 0x5;
		private const int END_DOCUMENT = 0x6;
		private const int FIRST_NAME = 0x7;
		private const int NEXT_NAME = 0x8;
		private const int READ_OBJECT_ID = 0x9;
		private const int READ_JAVASCRIPT = 0xa;
		private const int READ_SYMBOL = 0xb;
		private const int READ_STRING = 0xc;
		private const int READ_CSTRING = 0xd;
		private const int READ_BINARY = 0xe;
		private const int READ_BOOLEAN = 0xf;
		private const int READ_UNDEFINED = 0x10;
		private const int READ_INTEGER = 0x11;
		private const int READ_LONG = 0x12;
		private const int READ_DECIMAL = 0x13;
		private const int READ_DOUBLE = 0x14;
		private const int READ_TIMESTAMP = 0x15;
		private const int READ_DATE = 0x16;
		private const int READ_NULL = 0x17;
		private const int READ_MINKEY = 0x18;
		private const int READ_MAXKEY = 0x19;
		private const int READ_DB_POINTER = 0x1a;
		private const int READ_CODE_WITH_SCOPE = 0x1b;
		private const int READ_REGEX = 0x1c;
		
		/// <summary>
		/// Current chunk; E is the index of its last byte (inclusive) and j the next unread index.
		/// </summary>
		protected internal byte[] k;
		protected internal int dqb;
		protected internal int E;
		protected internal int j;
		/// <summary>
		/// Unread bytes carried over from earlier chunks; g is the next unread index in them. Every
		/// read takes bytes from here before it takes from k.
		/// </summary>
		protected internal byte[] dqc;
		protected internal int g;
		protected internal int dqd;
		private vsX listener;
		private vsO.ElementStack stack;
		private vsO.Element current;
		private vsc nameDecoder;
		/// <summary>
		/// Holds the regex pattern until its options string has been read as well.
		/// </summary>
		private string[] regexParts = new string[2] {
			null, null
		};
		/// <summary>
		/// Scratch buffer reused by every numeric and object-id read. Each value is decoded before
		/// the next read overwrites it.
		/// </summary>
		private byte[] numberBuffer = new byte[12];
		private byte[] hexBuffer = new byte[24];
		private vsO.ElementPool pool = new vsO.ElementPool();
		public vsO(vsX handler, vsc decoder) {
			listener = handler;
			dqc = new byte[0];
			g = 0;
			dqd = READ_START;
			stack = new vsO.ElementStack();
			current = stack.Root;
			this.nameDecoder = decoder;
			return;
		}

		public vsO(vsX handler) : this(handler, new vsc()) {
		}

		/// <summary>
		/// Offset 10 and count 5 give E = 14 and j = 10. ReadNext loops until it returns false, and
		/// then KeepRemainder saves whatever was not consumed.
		/// </summary>
		public void m(byte[] data, int offset, int count) {
			k = data;
			dqb = offset;
			E = (offset + count) - 1;
			j = offset;
			bool more;
			do {
				more = ReadNext();
			}
			while(more);
			KeepRemainder();
		}

		public bool b() {
			if (current != null) {
				return current.IsFirst;
			}
			return false;
		}

		/// <summary>
		/// True when the enclosing container on the stack is an array (type 4).
		/// </summary>
		public bool f() {
			vsO.Element parent = null;
			if ( ! stack.IsEmpty()) {
				parent = stack.Peek();
			}
			return parent != null && parent.Type == 4;
		}

		public bool S() {
			vsO.Element parent = stack.Peek();
			return parent != null && parent.Type == 3;
		}

		public int a() {
			if (current != null) {
				return current.SubType;
			}
			return -1;
		}

		/// <summary>
		/// Returns 3, a document, when there is no current element.
		/// </summary>
		public int n() {
			if (current != null) {
				return current.Type;
			}
			return 3;
		}

		protected internal virtual void b(string value) {
			if (listener != null) {
				listener.Og(value);
			}
			return;
		}

		protected internal virtual void o(long value) {
			if (listener != null) {
				listener.Ol(value);
			}
			return;
		}

		protected internal virtual void m(int value) {
			if (listener != null) {
				listener.OQ(value);
			}
			return;
		}

		protected internal virtual void f(bool value) {
			if (listener != null) {
				listener.OZ(value);
			}
			return;
		}

		protected internal virtual void v(System.Nullable<decimal> value) {
			if (listener != null) {
				listener.OV(value);
			}
			return;
		}

		protected internal virtual void D(System.Nullable<double> value) {
			if (listener != null) {
				listener.OB(value);
			}
			return;
		}

		protected internal virtual void a(string name) {
			if (listener != null) {
				listener.OY(name);
			}
			return;
		}

		protected internal virtual void q(int type, string name) {
			if (listener != null) {
				listener.xl(type, name);
			}
			return;
		}

		protected internal virtual void R(string name, int type) {
			if (listener != null) {
				listener.xQ(name, type);
			}
			return;
		}

		/// <summary>
		/// Returns false when more input is needed and true when a state completed, so m keeps
		/// looping.
		/// </summary>
		private bool ReadNext() {
			int typeCode, savedPosition, savedBufferPosition, length;
			string value;
			byte subType, flag;
			byte[] bytes;
			long low, high, infinity, negativeInfinity, nan, negativeNan;
			double number;
			long first, second;

			switch(dqd) {
				case READ_START:
					if ( ! HasBytes(1)) {
						return false;
					}
					// The root start event is emitted and the state advanced before the length
					// check, so a chunk that ends here resumes at BEGIN_DOCUMENT without a second
					// start event.
					this.R(null, 3);
					dqd = BEGIN_DOCUMENT;
					if ( ! HasBytes(4)) {
						return false;
					}
					ReadInt32();
					dqd = FIRST_TYPE;
					break;
				case BEGIN_ARRAY:
				case BEGIN_DOCUMENT:
					if ( ! HasBytes(4)) {
						return false;
					}
					// The container length is read and discarded; the end is found from the zero
					// type byte instead.
					ReadInt32();
					dqd = FIRST_TYPE;
					break;
				case FIRST_TYPE:
				case NEXT_TYPE:
					if ( ! HasBytes(1)) {
						return false;
					}
					typeCode = ReadByte() & 255;
					// A zero type byte ends the current document or array.
					if (typeCode > 0) {
						current.Name = null;
						current.Type = (short)typeCode;
						if (dqd == FIRST_TYPE) {
							dqd = FIRST_NAME;
						} else {
							dqd = NEXT_NAME;
						}
					} else if (stack.IsEmpty()) {
						this.a(null);
						current = stack.Root;
						dqd = READ_START;
					} else {
						// Ending a nested container recycles its element, restores the parent from
						// the stack, and emits the end event under the parent's name.
						pool.Return(current);
						current = stack.Pop();
						this.a(current.Name);
						dqd = NEXT_TYPE;
					}
					break;
				case END_DOCUMENT:
					this.a(null);
					current = stack.Root;
					dqd = READ_START;
					break;
				case FIRST_NAME:
				case NEXT_NAME:
					savedPosition = j;
					savedBufferPosition = g;
					// CStringLength does not move j or g, and the count includes the terminating
					// zero byte.
					length = CStringLength();
					if (length == -1 || ! HasBytes(length)) {
						j = savedPosition;
						g = savedBufferPosition;
						return false;
					}
					// Names inside an array are decoded with UTF-8; all other names go through
					// nameDecoder.
					if (f()) {
						current.Name = this.ReadCString(length);
					} else {
						current.Name = ReadName(length);
					}
					if (dqd == FIRST_NAME) {
						current.IsFirst = true;
					} else {
						current.IsFirst = false;
					}
					this.R(current.Name, current.Type);
					dqd = StateForType(current.Type);
					// Before a nested document or array begins, its element is pushed, and a fresh
					// element from the pool becomes current for the children.
					if (dqd == BEGIN_DOCUMENT || dqd == BEGIN_ARRAY) {
						stack.Push(current);
						current = pool.Take();
					}
					break;
				case READ_OBJECT_ID:
					if ( ! HasBytes(12)) {
						return false;
					}
					value = ReadObjectId();
					b(value);
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_JAVASCRIPT:
				case READ_SYMBOL:
				case READ_STRING:
					// String-like values have an int32 length that includes the trailing zero, so
					// "hi" has length 3.
					if ( ! HasBytes(4)) {
						return false;
					}
					savedPosition = j;
					savedBufferPosition = g;
					length = this.ReadInt32();
					// A length below 1 throws. A length of -1 is treated like too few bytes: j and
					// g are rewound, so the prefix is read again with the next chunk.
					if (length != -1 && length < 1) {
						throw new System.Exception("BSONp: Invalid BSON length " + length);
					}
					if (length == -1 || ! HasBytes(length)) {
						j = savedPosition;
						g = savedBufferPosition;
						return false;
					}
					value = this.ReadCString(length);
					b(value);
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_CSTRING:
					length = CStringLength();
					if (length == -1 || ! HasBytes(length)) {
						return false;
					}
					value = this.ReadCString(length);
					b(value);
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_BINARY:
					// Five bytes make up the int32 length and the subtype byte. The payload length
					// excludes both.
					if ( ! HasBytes(5)) {
						return false;
					}
					savedPosition = j;
					savedBufferPosition = g;
					length = this.ReadInt32();
					subType = ReadByte();
					if (length != -1 && length < 0) {
						throw new System.Exception("BSONp: Invalid BSON length " + length);
					}
					if (length == -1 || ! HasBytes(length)) {
						j = savedPosition;
						g = savedBufferPosition;
						return false;
					}
					value = Ga.Na(ReadBytes(length));
					// SubType is set before the value event, so that vsG can read it through the
					// parser's a().
					current.SubType = subType;
					b(value);
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_BOOLEAN:
					if ( ! HasBytes(1)) {
						return false;
					}
					flag = ReadByte();
					// Any nonzero byte reads as true.
					if (flag == 0) {
						this.f(false);
					} else {
						this.f(true);
					}
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_UNDEFINED:
					// Undefined, null, MinKey and MaxKey take no payload bytes and are all
					// reported as a null string value.
					b(null);
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_INTEGER:
					if ( ! HasBytes(4)) {
						return false;
					}
					m(ReadInt32());
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_LONG:
					if ( ! HasBytes(8)) {
						return false;
					}
					o(ReadInt64());
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_DECIMAL:
					if ( ! HasBytes(16)) {
						return false;
					}
					bytes = ReadBytes(16);
					// The 16 bytes are split into two 8-byte words. The high word is tested
					// against the four masks held in the variables named for infinity and NaN, and
					// a match emits a null decimal.
					low = vOH.U(bytes, 0);
					high = vOH.U(bytes, 8);
					infinity = 8646911284551352320L;
					negativeInfinity = -576460752303423488L;
					nan = 8935141660703064064L;
					negativeNan = -288230376151711744L;
					if (((high & infinity) == infinity || (high & negativeInfinity) == negativeInfinity || (high & nan) == nan || (high & negativeNan) == negativeNan)) {
						this.v(default(System.Nullable<decimal>));
					} else {
						this.v(new System.Nullable<decimal>(vOH.m(low, high)));
					}
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_DOUBLE:
					if ( ! HasBytes(8)) {
						return false;
					}
					number = this.ReadDouble();
					// NaN is emitted as a null double.
					if (double.IsNaN(number)) {
						this.D(default(System.Nullable<double>));
					} else {
						this.D(new System.Nullable<double>(number));
					}
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_TIMESTAMP:
					if ( ! HasBytes(8)) {
						return false;
					}
					// The first 32-bit half is the increment and the second the seconds; only the
					// seconds are scaled by 1000. For halves 5 and 10 the result is 10000.
					first = ReadInt32();
					second = ReadInt32();
					o(second * 1000L);
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_DATE:
					if ( ! HasBytes(8)) {
						return false;
					}
					o(ReadInt64());
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_NULL:
					b(null);
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_MINKEY:
				case READ_MAXKEY:
					b(null);
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_DB_POINTER:
					if ( ! HasBytes(4)) {
						return false;
					}
					savedPosition = j;
					savedBufferPosition = g;
					length = this.ReadInt32();
					// The int32 string length is followed by that many bytes plus 12 more. A
					// length of 5 skips 17 bytes after the prefix, and only null is reported.
					if (length == -1 || ! HasBytes(length + 12)) {
						j = savedPosition;
						g = savedBufferPosition;
						return false;
					}
					ReadBytes(length + 12);
					b(null);
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_CODE_WITH_SCOPE:
					if ( ! HasBytes(4)) {
						return false;
					}
					savedPosition = j;
					savedBufferPosition = g;
					length = this.ReadInt32();
					if (length != -1 && length < 4) {
						throw new System.Exception("BSONp: Invalid BSON length " + length);
					}
					if (length == -1 || ! HasBytes(length - 4)) { // The length prefix counts itself.
						j = savedPosition;
						g = savedBufferPosition;
						return false;
					}
					// A length of 20 means 16 more bytes follow the 4-byte prefix that has already
					// been read.
					ReadBytes(length - 4);
					b(null);
					this.a(current.Name);
					dqd = NEXT_TYPE;
					break;
				case READ_REGEX: // Pattern followed by options.
					length = CStringLength();
					if (length == -1 || ! HasBytes(length)) {
						return false;
					}
					value = this.ReadCString(length);
					// The state stays READ_REGEX across the two reads. Pattern "ab" then options
					// "i" emits "/ab/i", and both slots are cleared for the next regex.
					if (regexParts[0] == null) {
						regexParts[0] = value;
					} else {
						regexParts[1] = value;
					}
					if (regexParts[0] != null && regexParts[1] != null) {
						b("/" + regexParts[0] + "/" + regexParts[1]);
						this.a(current.Name);
						regexParts[0] = null;
						regexParts[1] = null;
						dqd = NEXT_TYPE;
					}
					break;
				default:
					break;
			}
			return true;
		}

		/// <summary>
		/// Maps a BSON type code to the state that reads its payload; any unlisted code throws.
		/// </summary>
		private int StateForType(int typeCode) {
			int state;
			int code = typeCode;
			switch(code) {
				case 1:
					state = READ_DOUBLE;
					break;
				case 2:
					state = READ_STRING;
					break;
				case 3:
					state = BEGIN_DOCUMENT;
					break;
				case 4:
					state = BEGIN_ARRAY;
					break;
				case 5:
					state = READ_BINARY;
					break;
				case 6:
					state = READ_UNDEFINED;
					break;
				case 7:
					state = READ_OBJECT_ID;
					break;
				case 8:
					state = READ_BOOLEAN;
					break;
				case 9:
					state = READ_DATE;
					break;
				case 10:
					state = READ_NULL;
					break;
				case 11:
					state = READ_REGEX;
					break;
				case 12:
					state = READ_DB_POINTER;
					break;
				case 13:
					state = READ_JAVASCRIPT;
					break;
				case 14:
					state = READ_SYMBOL;
					break;
				case 15:
					state = READ_CODE_WITH_SCOPE;
					break;
				case 16:
					state = READ_INTEGER;
					break;
				case 17:
					state = READ_TIMESTAMP;
					break;
				case 18:
					state = READ_LONG;
					break;
				case 19:
					state = READ_DECIMAL;
					break;
				case 255:
					state = READ_MINKEY;
					break;
				case 127:
					state = READ_MAXKEY;
					break;
				case 65535:
					state = READ_CSTRING;
					break;
				default:
					throw new System.Exception("BSONp: Unexpected BSON type " + typeCode);
			}
			return state;
		}

		private bool HasBytes(int count) {
			int buffered = (dqc.Length - g);
			// For example, dqc.Length 3 with g 1, plus E 14 with j 12, gives 2 + 3 = 5 available
			// bytes.
			return count <= buffered + (E - j + 1);
		}

		/// <summary>
		/// Merges the unread carried bytes and the unread chunk tail into a new dqc and resets g to
		/// 0. With 2 carried bytes and 3 left in the chunk, dqc becomes 5 bytes long.
		/// </summary>
		private void KeepRemainder() {
			int remaining = E - j + 1;
			int buffered = dqc.Length - this.g;
			byte[] merged = new byte[remaining + buffered];
			int offset = 0;
			int start;
			if (buffered > 0) {
				start = dqc.Length - buffered;
				vvb.q(dqc, start, merged, 0, buffered);
				offset += buffered;
			}
			vvb.q(k, j, merged, offset, remaining);
			dqc = merged;
			g = 0;
		}

		/// <summary>
		/// Takes the byte from the carried bytes while any remain, and otherwise from the chunk.
		/// </summary>
		private byte ReadByte() {
			int buffered = dqc.Length - g;
			byte value, result;
			if (buffered > 0) {
				value = dqc[g];
				g++;
				result = value;
			} else {
				value = k[j];
				j++;
				result = value;
			}
			return result;
		}

		private int ReadInt32() {
			ReadBytes(4, numberBuffer);
			int value = vOH.L(numberBuffer, 0);
			return value;
		}

		private long ReadInt64() {
			ReadBytes(8, numberBuffer);
			long value = vOH.b(numberBuffer, 0);
			return value;
		}

		private double ReadDouble() {
			ReadBytes(8, numberBuffer);
			double value = vOH.k(numberBuffer);
			return value;
		}

		/// <summary>
		/// Fills target from the carried bytes first, then from the chunk. With 2 carried bytes and
		/// count 4, two come from dqc at g and two from k at j.
		/// </summary>
		private void ReadBytes(int count, byte[] target) {
			int buffered = dqc.Length - g;
			int taken;
			if (buffered > 0) {
				taken = count;
				if (taken > buffered) {
					taken = buffered;
				}
				vvb.q(dqc, g, target, 0, taken);
				g = g + taken;
				int copied = taken;
				taken = count - taken;
				if (taken > 0) {
					vvb.q(k, j, target, copied, taken);
					j = j + taken;
				}
			} else {
				vvb.q(k, j, target, 0, count);
				j = j + count;
			}
		}

		private byte[] ReadBytes(int count) {
			byte[] target = new byte[count];
			ReadBytes(count, target);
			byte[] result = target;
			return result;
		}

		/// <summary>
		/// length includes the zero terminator, and only length - 1 bytes are decoded as UTF-8.
		/// When carried bytes exist, the string may span dqc and k, so it is first copied into a
		/// single array.
		/// </summary>
		private string ReadCString(int length) {
			int buffered = dqc.Length - g;
			byte[] bytes;
			string text, result;
			if (buffered > 0) {
				bytes = ReadBytes(length);
				result = vOH.k( bytes, 0, length -1, vsM.q);
			} else {
				text = vOH.k( k, j, length -1, vsM.q);
				j = j + length;
				result = text;
			}
			return result;
		}

		/// <summary>
		/// Same split as ReadCString, but the text is decoded by nameDecoder.
		/// </summary>
		private string ReadName(int length) {
			int buffered = dqc.Length - g;
			byte[] bytes;
			string text, result;
			if (buffered > 0) {
				bytes = ReadBytes(length);
				result = this.nameDecoder.f(bytes, 0, bytes.Length - 1);
			} else {
				text = this.nameDecoder.f(k, j, length - 1);
				j = j + length;
				result = text;
			}
			return result;
		}

		/// <summary>
		/// Counts bytes up to and including the first zero, scanning dqc from g and then k from j.
		/// The bytes 'a', 'b', 0 give 3. Returns -1 when no zero byte is available yet.
		/// </summary>
		private int CStringLength() {
			int length = 1;
			int index = g;
			while(index < dqc.Length) {
				if (dqc[index] == 0) {
					return length;
				}
				index++;
				length++;
			}
			index = j;
			while(index <= E) {
				if (k[index] == 0) {
					return length;
				}
				index++;
				length++;
			}
			return -1;
		}

		private string ReadObjectId() {
			ReadBytes(12, numberBuffer);
			// Ga.i writes the 12 id bytes into the 24-byte hexBuffer, which is then read as ASCII
			// text.
			Ga.i(numberBuffer, 0, hexBuffer, 0, 12, false);
			string text = Encoding.ASCII.GetString( hexBuffer );
			return text;
		}


		/// <summary>
		/// Root is a type-3 element that is never pushed; it serves as the current element whenever
		/// a top-level document starts.
		/// </summary>
		private sealed class ElementStack {
			public vsO.Element Root;
			private vvQ<vsO.Element> items;
			public ElementStack() {
				this.Root = new vsO.Element();
				this.Root.Type = 3;
				items = new vvQ<vsO.Element>();
			}
			public vsO.Element Pop() {
				vsO.Element item = items.k();
				return item;
			}
			public vsO.Element Peek() {
				vsO.Element item = items.D();
				return item;
			}
			public void Push(vsO.Element item) {
				items.k(item);
			}
			public bool IsEmpty() {
				bool empty = items.h();
				return empty;
			}
		}

		private sealed class Element {
			public bool IsFirst;
			public string Name;
			public short Type;
			public byte SubType;

			public Element() {
			}
		}

		private sealed class ElementPool {
			private readonly vvQ<vsO.Element> items = new vvQ<vsO.Element>();
			public ElementPool() {
			}

			/// <summary>
			/// A reused element has its fields reset before it is returned. Elements come back
			/// through Return when a nested container ends.
			/// </summary>
			public vsO.Element Take() {
				vsO.Element item;
				if ( ! items.h()) {
					item = items.k();
					item.Name = null;
					item.Type = -1;
					item.SubType = 0;
					item.IsFirst = false;
				} else {
					item = new vsO.Element();
				}
				return item;
			}

			public void Return(vsO.Element item) {
				items.k(item);
			}
		}
	}

	/// <summary>
	/// UTF-8 (q) is the encoding used for BSON strings. The static methods convert between date
	/// text, milliseconds since 1970-01-01 UTC, and 64-bit timestamps split into two 32-bit halves.
	/// </summary>
	class vsM {
		public static System.Text.Encoding q = System.Text.Encoding.UTF8;

		public static long ge(string text) {
			// Text is parsed with the invariant culture and adjusted to UTC, and the tick
			// difference from the epoch is divided by 10000. "1970-01-01T00:00:01Z" gives
			// 10,000,000 ticks, that is 1000 ms.
			long millis = (System.DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal).Ticks - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).Ticks) / 10000L;
			return millis;
		}

		public static long gK(string text) {
			// Exactly two parts separated by "," are required, otherwise GI is thrown. The first
			// part fills the high 32 bits, so "1,2" gives 4294967298.
			string[] parts = vkW.L(text, ",");
			if (parts.Length != 2) {
				throw new GI("The parameter of timestamp is not valid");
			}
			long high = Ga.UF(parts[0]);
			long low = Ga.UF(parts[1]);
			long result = (high << 32) + low;
			return result;
		}

		public static long gu(ya value) {
			// Milliseconds are truncated to seconds and stored in the high half. 5000 ms gives 5
			// << 32 = 21474836480. Beyond int.MaxValue, the high half is capped and the excess
			// goes into the low half: 2147483650 s gives high 2147483647 and low 3.
			long seconds = value.mE() / 1000L;
			int low = 0;
			int high = 0;
			if (seconds > 2147483647L) {
				high = 2147483647;
				low = (int)(seconds - 2147483647L);
			} else {
				high = (int)seconds;
			}
			long result = ((long)high << 32) + low;
			return result;
		}

		public static string m(long millis, jbX formatter) {
			ya value = null;
			System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			// The milliseconds are added to the UTC epoch and kept in UTC. value.bT(0) is applied,
			// and the result is formatted by formatter.HA with a null format provider.
			System.DateTime date = epoch.AddMilliseconds(millis);
			value = new ya(date);
			value.bT(0);
			string text = formatter.HA(value, (IFormatProvider)null);
			return text;
		}

		public static ya gw(long millis) {
			System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			System.DateTime date = epoch.AddMilliseconds(millis);
			// Unlike m, the result is converted to local time, so 0 ms gives the local-time
			// equivalent of midnight on 1970-01-01 UTC.
			System.DateTime local = date.ToLocalTime();
			ya result = new ya(local);
			return result;
		}
	}

	#endregion Element: BSONObject
}
