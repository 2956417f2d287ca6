/*
 * Turns Avro schema JSON into a tree of ESZ schema objects, and separately keeps an optional audit
 * table of started BigQuery jobs. JsonTreeBuilder builds a small node tree (JsonObject, JsonArray,
 * JsonValue) from the calls made by its reader, and AvroSchemaParser walks that tree recursively.
 * Records, fixed types and enums are registered by full name once parsed, so later string
 * references can resolve to the same instance. AuditJobLog reads its modes once in the
 * constructor, then each RecordJob call trims the table before it adds a row.
 */
namespace dbo230h {
	using System;

	internal sealed class AvroSchemaParser {
		/// <summary>
		/// The builder and the named-schema map are fields, so names registered by an earlier Parse
		/// call remain resolvable in later calls on the same parser.
		/// </summary>
		public ESZ Parse(string json) {
			jsonBuilder.Load(json);
			ESZ schema = ParseSchema(jsonBuilder.GetRoot(), null);
			return schema;
		}
		/// <summary>
		/// A dotted name is already full; otherwise the namespace is prefixed, e.g. name "C" with
		/// ns "x.y" gives "x.y.C", unless aa.SZ(ns) holds.
		/// </summary>
		private string GetFullName(string name, string ns) {
			if (name.Contains(".")) {
				return name;
			}
			if (aa.SZ(ns)) {
				return name;
			}
			return ns + "." + name;
		}
		/// <summary>
		/// Precedence is the namespace taken from a dotted name (KKa.I over the name up to its last
		/// dot), then an explicit namespace, then the enclosing one passed as parentNs.
		/// </summary>
		private string GetNamespace(string name, string ns, string parentNs) {
			if (name.Contains(".")) {
				int lastDot = name.LastIndexOf(".");
				return KKa.I(name, 0, lastDot);
			}
			if (aa.SZ(ns)) {
				return parentNs;
			}
			return ns;
		}
		private ESZ ParseSchema(JsonNode node, string ns) {
			if (node.GetNodeType() == EhR.Object) {
				JsonObject obj = (JsonObject)node;
				string type = obj.Get("type").GetText();
				// Named types are put in namedSchemas only after their whole body has been parsed.
				if (ESZ.w.Equals(type)) {
					Ehi record = (Ehi)ParseRecord(obj, ns);
					namedSchemas.k(GetFullName(record.B, record.t), record);
					return record;
				}
				if (ESZ.l.Equals(type)) {
					return ParseMap(obj, ns);
				}
				if (ESZ.V.Equals(type)) {
					return ParseArray(obj, ns);
				}
				if (ESZ.T.Equals(type)) {
					EhY fixedSchema = (EhY)ParseFixed(obj, ns);
					namedSchemas.k(GetFullName(fixedSchema.r, fixedSchema.w), fixedSchema);
					return fixedSchema;
				}
				if (ESZ.E.Equals(type)) {
					Ehv enumSchema = (Ehv)ParseEnum(obj, ns);
					namedSchemas.k(GetFullName(enumSchema.f, enumSchema.b), enumSchema);
					return enumSchema;
				}
				// An object whose type matches none of the complex kinds is handed to ESZ.m with
				// EhR.Null as the node kind.
				return ESZ.m(type, EhR.Null);
			}
			if (node.GetNodeType() == EhR.Array) {
				JsonArray items = (JsonArray)node;
				// Every union member is parsed with the same enclosing namespace; member order
				// follows the JSON array.
				UnionSchema union = new UnionSchema();
				for (int i = 0; i < items.Count(); i++) {
					union.Schemas.Add(ParseSchema(items.GetItem(i), ns));
				}
				return union;
			}
			if (node.GetNodeType() == EhR.String) {
				// A bare string is first tried as a reference to a named type in the current
				// namespace and only falls back to a primitive when no such name is registered.
				string fullName = GetFullName(node.GetText(), ns);
				if (namedSchemas.ContainsKey(fullName)) {
					return namedSchemas.k(fullName);
				}
			}
			return ParsePrimitive(node);
		}
		private ESZ ParseFixed(JsonObject obj, string ns) {
			JsonNode name = obj.Get("name");
			JsonNode size = obj.Get("size");
			// A missing name or size makes Get return null and this line throws; non-numeric size
			// text makes int.Parse throw.
			EhY fixedSchema = new EhY(name.GetText(), int.Parse(size.GetText()));
			JsonNode nsNode = obj.Get("namespace");
			if (nsNode != null) {
				fixedSchema.w = nsNode.GetText();
			}
			fixedSchema.w = GetNamespace(name.GetText(), fixedSchema.w, ns);
			JsonNode aliasesNode = obj.Get("aliases");
			if (aliasesNode != null) {
				JsonArray aliases = (JsonArray)aliasesNode;
				for (int i = 0; i < aliases.Count(); i++) {
					fixedSchema.P.Add(aliases.GetItem(i).GetText());
				}
			}
			return fixedSchema;
		}
		private ESZ ParseEnum(JsonObject obj, string ns) {
			JsonNode name = obj.Get("name");
			Ehv enumSchema = new Ehv(name.GetText());
			JsonNode nsNode = obj.Get("namespace");
			if (nsNode != null) {
				enumSchema.b = nsNode.GetText();
			}
			enumSchema.b = GetNamespace(name.GetText(), enumSchema.b, ns);
			JsonNode aliasesNode = obj.Get("aliases");
			if (aliasesNode != null) {
				JsonArray aliases = (JsonArray)aliasesNode;
				for (int i = 0; i < aliases.Count(); i++) {
					enumSchema.x.Add(aliases.GetItem(i).GetText());
				}
			}
			JsonNode doc = obj.Get("doc");
			if (doc != null) {
				enumSchema.S = doc.GetText();
			}
			// Symbols are required here: without them the cast yields null and Count throws.
			JsonArray symbols = (JsonArray)obj.Get("symbols");
			for (int i = 0; i < symbols.Count(); i++) {
				enumSchema.w.Add(symbols.GetItem(i).GetText());
			}
			JsonNode defaultNode = obj.Get("default");
			if (defaultNode != null) {
				enumSchema.Q = defaultNode.GetText();
			}
			return enumSchema;
		}
		private ESZ ParseMap(JsonObject obj, string ns) {
			JsonNode values = obj.Get("values");
			ESZ map = new Ehq(ParseSchema(values, ns));
			return map;
		}
		private ESZ ParseRecord(JsonObject obj, string ns) {
			JsonNode name = obj.Get("name");
			Ehi record = new Ehi(name.GetText());
			JsonNode nsNode = obj.Get("namespace");
			if (nsNode != null) {
				record.t = nsNode.GetText();
			}
			record.t = GetNamespace(name.GetText(), record.t, ns);
			JsonNode doc = obj.Get("doc");
			if (doc != null) {
				record.E = doc.GetText();
			}
			JsonNode aliasesNode = obj.Get("aliases");
			if (aliasesNode != null) {
				JsonArray aliases = (JsonArray)aliasesNode;
				for (int i = 0; i < aliases.Count(); i++) {
					record.A.Add(aliases.GetItem(i).GetText());
				}
			}
			JsonArray fields = (JsonArray)obj.Get("fields");
			for (int i = 0; i < fields.Count(); i++) {
				// Fields get the record's resolved namespace, so named types nested in them
				// inherit it.
				record.w.Add(ParseField(fields.GetItem(i), record.t));
			}
			return record;
		}
		private ESZ ParseArray(JsonObject obj, string ns) {
			JsonNode items = obj.Get("items");
			ESZ array = new EhS(ParseSchema(items, ns));
			return array;
		}
		private void ApplyLogicalType(EhK field, JsonNode typeNode) {
			// Plain type names such as "int" are strings, so they carry no logical type and are
			// skipped.
			if (typeNode.GetNodeType() != EhR.Object) {
				return;
			}
			JsonObject obj = (JsonObject)typeNode;
			JsonNode logicalTypeNode = obj.Get("logicalType");
			if (logicalTypeNode == null) {
				return;
			}
			string logicalType = logicalTypeNode.GetText();
			// A logical type that matches none of these constants leaves field.L unchanged.
			if (ESZ.c.Equals(logicalType)) {
				field.L = EhE.Decimal;
				// Decimal needs precision; if it is missing, Get returns null and this line throws.
				// A missing scale gives 0.
				field.i = int.Parse(obj.Get("precision").GetText());
				JsonNode scale = obj.Get("scale");
				field.Y = scale != null ? int.Parse(scale.GetText()) : 0;
			} else if (ESZ.M.Equals(logicalType)) {
				field.L = EhE.Uuid;
			} else if (ESZ.D.Equals(logicalType)) {
				field.L = EhE.Date;
			} else if (ESZ.F.Equals(logicalType)) {
				field.L = EhE.TimeMillis;
			} else if (ESZ.H.Equals(logicalType)) {
				field.L = EhE.TimeMicros;
			} else if (ESZ.egd.Equals(logicalType)) {
				field.L = EhE.TimestampMillis;
			} else if (ESZ.K.Equals(logicalType)) {
				field.L = EhE.TimestampMicros;
			} else if (ESZ.Q.Equals(logicalType)) {
				field.L = EhE.LocalTimestampMicros;
			} else if (ESZ.U.Equals(logicalType)) {
				field.L = EhE.LocalTimestampMillis;
			} else if (ESZ.n.Equals(logicalType)) {
				field.L = EhE.Duration;
			}
		}
		private EhK ParseField(JsonNode node, string ns) {
			JsonObject obj = (JsonObject)node;
			JsonNode name = obj.Get("name");
			EhK field = new EhK(name.GetText());
			JsonNode doc = obj.Get("doc");
			if (doc != null) {
				field.S = doc.GetText();
			}
			JsonNode typeNode = obj.Get("type");
			field.egk = ParseSchema(typeNode, ns);
			// A logical type is read only from a two-member union whose first member is "null",
			// e.g. ["null", {"type":"bytes","logicalType":"decimal",...}]; ["int","null"] or a
			// three-member union is skipped, and an object first member gives "{...}", not "null".
			if (typeNode.GetNodeType() == EhR.Array) {
				JsonArray union = (JsonArray)typeNode;
				if (union.Count() == 2 && "null".Equals(union.GetItem(0).GetText())) {
					ApplyLogicalType(field, union.GetItem(1));
				}
			} else {
				ApplyLogicalType(field, typeNode);
			}
			JsonNode defaultNode = obj.Get("default");
			if (defaultNode != null) {
				// The default is kept as node text, so an object or array default is stored as
				// "{...}" or "[...]".
				field.r = defaultNode.GetText();
			}
			JsonNode order = obj.Get("order");
			if (order != null) {
				field.h = order.GetText();
			}
			JsonNode aliasesNode = obj.Get("aliases");
			if (aliasesNode != null) {
				JsonArray aliases = (JsonArray)aliasesNode;
				for (int i = 0; i < aliases.Count(); i++) {
					field.k.Add(aliases.GetItem(i).GetText());
				}
			}
			return field;
		}
		private ESZ ParsePrimitive(JsonNode node) {
			ESZ schema = ESZ.m(node.GetText(), node.GetNodeType());
			return schema;
		}
		
		private JsonTreeBuilder jsonBuilder = new JsonTreeBuilder();
		
		private hlD<string, ESZ> namedSchemas = new hlD<string, ESZ>();
	}
	
	internal abstract class JsonNode {
		public abstract EhR GetNodeType();
		public abstract string GetText();
		protected JsonNode() {
		}
	}
	
	internal class JsonObject : JsonNode {
		public int Count() {
			int count = Properties.xV();
			return count;
		}
		public void Insert(JsonProperty property) {
			Properties.fZ(0, property);
		}
		/// <summary>
		/// Linear scan where the first match wins; null on a missing key is why callers check
		/// before use.
		/// </summary>
		public JsonNode Get(string name) {
			for (int i = 0; i < Properties.xV(); i++) {
				JsonProperty property = Properties.nj(i);
				if (property.Name.Equals(name)) {
					return property.Value;
				}
			}
			return null;
		}
		public override EhR GetNodeType() {
			return EhR.Object;
		}
		public override string GetText() {
			// Containers have no scalar text; these placeholders are what GetText returns for
			// them.
			return "{...}";
		}
		
		protected internal SlR<JsonProperty> Properties = new SlR<JsonProperty>();
	}
	
	internal sealed class JsonValue : JsonNode {
		public JsonValue(string text) {
			this.text = text;
		}
		public void SetNodeType(EhR type) {
			nodeType = type;
		}
		public override string GetText() {
			return text;
		}
		public override EhR GetNodeType() {
			return nodeType;
		}
		
		private EhR nodeType;
		private readonly string text;
	}
	
	internal sealed class JsonProperty {
		public JsonProperty(string name) {
			Name = name;
		}
		public readonly string Name;
		public JsonNode Value;
	}
	
	/// <summary>
	/// Array elements are stored as properties, and GetItem reads them by position, ignoring their
	/// names.
	/// </summary>
	internal sealed class JsonArray : JsonObject {
		public override EhR GetNodeType() {
			return EhR.Array;
		}
		public override string GetText() {
			return "[...]";
		}
		public JsonNode GetItem(int index) {
			JsonNode item = Properties.nj(index).Value;
			return item;
		}
	}
	
	internal sealed class JsonTreeBuilder : hR {
		public JsonTreeBuilder() {
			// The reader is given this builder, so its calls come back to wS, wK and wf, which
			// assemble the tree on the stack.
			this.reader = new hP(this);
			this.reader.N("StringProcessingOptions=3");
		}
		public void Load(string json) {
			this.reader.a(json);
			this.reader.L();
		}
		public void wK(string c) {
			// A scalar with no pending property is the document root, so a property named "Root"
			// is created to hold it.
			if (this.stack.c() == 0) {
				this.stack.E(new JsonProperty("Root"));
			}
			JsonProperty top = this.stack.v();
			top.Value = new JsonValue(c);
		}
		public void L() {
		}
		public void wf(string c) {
			JsonProperty top = this.stack.v();
			JsonObject container = null;
			// Kinds 0 and 1 build a container; 2 to 5 mark the scalar just stored by wK, and any
			// other kind changes nothing.
			switch (this.reader.Q()) {
				case 0:
					container = new JsonObject();
					break;
				case 1:
					container = new JsonArray();
					break;
				case 2:
					((JsonValue)top.Value).SetNodeType(EhR.String);
					break;
				case 3:
					((JsonValue)top.Value).SetNodeType(EhR.Number);
					break;
				case 5:
					((JsonValue)top.Value).SetNodeType(EhR.Null);
					break;
				case 4:
					((JsonValue)top.Value).SetNodeType(EhR.Boolean);
					break;
			}
			if (container != null) {
				// Properties with a value are moved into the container until one with no value is
				// met; that one owns the container. Because Insert puts each at index 0,
				// properties taken as c, b, a end as a, b, c.
				while (true) {
					top = this.stack.v();
					if (top.Value == null) {
						break;
					}
					container.Insert(top);
					this.stack.X();
				}
				top.Value = container;
			}
		}
		public void wy(int c, string d) {
		}
		public void wq(string c) {
		}
		public void wr(string c) {
		}
		public void M() {
		}
		public void wS(string c) {
			JsonProperty property = new JsonProperty(c);
			this.stack.E(property);
		}
		public JsonNode GetRoot() {
			JsonProperty root = this.stack.v();
			if (root == null) {
				return null;
			}
			return root.Value;
		}
		
		private readonly hP reader;
		
		private KKx<JsonProperty> stack = new KKx<JsonProperty>();
	}
	
	internal sealed class UnionSchema : ESZ {
		public UnionSchema() : base(EhW.Union) {
		}
		
		public SlR<ESZ> Schemas = new SlR<ESZ>();
	}
	
	internal class AuditJobLog {
		public AuditJobLog(ba store, string auditModes, int maxRows) {
			this.store = store;
			this.maxRows = maxRows;
			this.Initialize(auditModes);
		}
		private void Initialize(string auditModes) {
			// When aa.SZ holds, auditStartJobs keeps its default of false and no table is touched.
			if (aa.SZ(auditModes)) {
				return;
			}
			string[] modes = aa.BR(auditModes, ",");
			this.auditStartJobs = false;
			if (modes.Length == 0) {
				return;
			}
			// "none" is accepted only on its own; in a list such as "start-jobs,none" it reaches
			// the loop and throws.
			if (modes.Length == 1 && aa.PV(modes[0], "none")) {
				return;
			}
			foreach (string mode in modes) {
				if (aa.PV(mode, "start-jobs")) {
					this.auditStartJobs = true;
				} else {
					throw new PP("BigQuery", mode + " not a valid audit mode.");
				}
			}
			try {
				// The table gets five text-typed columns in the same order RecordJob adds values;
				// store errors are rethrown as PP with the message from aa.KD.
				if (this.auditStartJobs && !store.N(AuditTable)) {
					SZu[] columns = new SZu[5];
					columns[0] = new SZu("Timestamp", 16, 2000);
					columns[1] = new SZu("Query", 16, 2000);
					columns[2] = new SZu("ProjectId", 16, 2000);
					columns[3] = new SZu("Location", 16, 2000);
					columns[4] = new SZu("JobID", 16, 2000);
					store.U(AuditTable, columns);
				}
			} catch (System.Exception ex) {
				throw new PP("BigQuery", aa.KD(ex), ex);
			}
		}
		private void TrimTable(SOi table, int columnCount) {
			bW rows = store.U(AuditTable);
			// maxRows of -1 turns trimming off; otherwise nothing happens while ri reports fewer
			// rows than maxRows.
			if (maxRows == -1 || rows.ri() < maxRows) {
				return;
			}
			// With maxRows 3 and ri at 3, keptRows has room for 2; the rM call before the loop
			// copies nothing, so one row is not kept.
			KhD[] keptRows = new KhD[rows.ri() - 1];
			rows.rM();
			int count = 0;
			while (rows.rM()) {
				KhD row = new KhD();
				for (int i = 0; i < columnCount; i++) {
					row.Add(rows.rt(i));
				}
				keptRows[count++] = row;
			}
			// The table argument goes to store.l, while reads and writes use AuditTable; RecordJob
			// passes AuditTable, so both name the same table.
			store.l(table);
			for (int i = 0; i < keptRows.Length; i++) {
				store.X(AuditTable, keptRows[i]);
			}
		}
		/// <summary>
		/// The stored query goes into every later row, so this must be called before RecordJob or
		/// the Query column gets null.
		/// </summary>
		public void SetQuery(string query) {
			this.query = query;
		}
		public void RecordJob(string projectId, string jobId, string location) {
			if (!this.auditStartJobs) {
				return;
			}
			try {
				// Trimming before each insert keeps the table at or below maxRows once the new row
				// is added.
				TrimTable(AuditTable, 5);
			} catch (System.Exception ex) {
				throw new PP("BigQuery", "Could not truncate audit table: " + aa.KD(ex), ex);
			}
			KhD row = new KhD();
			row.Add(new Pa().yj("u"));
			row.Add(query);
			row.Add(projectId);
			row.Add(location);
			row.Add(jobId);
			try {
				store.X(AuditTable, row);
			} catch (System.Exception ex) {
				throw new PP("BigQuery", "Could not record job in audit table: " + aa.KD(ex), ex);
			}
		}
		
		/// <summary>
		/// Static, so every AuditJobLog instance writes to the same table.
		/// </summary>
		private static SOi AuditTable = new SOi("AuditJobs#TEMP");
		
		private ba store;
		private string query;
		private int maxRows;
		private bool auditStartJobs;
	}
}
