/*
 * Supports schema-driven EDI validation. Component checks relation rules over the elements present
 * in a container. EdiSchema2 loads schema readers from files or streams and looks one up by
 * version and transaction code. SchemaPosition walks a schema node's children to place incoming
 * loops, testing each candidate child by validating the loop against it with an ErrorCounter,
 * which only counts reports. EdiSchema2 keeps schemaKeys and schemas as parallel lists, so a key
 * found at one position selects the schema at that same position.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;

namespace DataProvider
{
	/// <summary>
	/// Holds one relation rule: a rule code plus the ordered element names it covers. For the
	/// conditional rules, the first name is the trigger and the rest are the dependants.
	/// </summary>
	internal sealed class Component : BaseComponent {
		/// <summary>
		/// Defaults to 2, which selects ValidatePaired. Codes 1 to 7 each pick one Validate method.
		/// </summary>
		private int ruleType;
		private ItemList elements = new ItemList();

		public Component() {
			ruleType = 2;
		}

		public int GetRuleType() {
			int a = ruleType;
			return a;
		}

		public void SetRuleType(int a) {
			ruleType = a;
		}

		/// <summary>
		/// The conditional rules read this as their trigger, so it assumes at least one element has
		/// been added.
		/// </summary>
		public string GetFirstElement() {
			string a = (string) elements[0];
			return a;
		}

		/// <summary>
		/// Empty names are never stored, so each entry is a real name that IsPresent can look up.
		/// </summary>
		public void AddElement(string a) {
			bool c = EdiHelpers.IsEmpty(a);
			if(!c) {
				elements.Add(a);
			}
		}

		/// <summary>
		/// Nothing is checked when the sink is null, and a rule code outside 1 to 7 matches no case
		/// and does nothing. The remaining int and string arguments only pass through to
		/// ReportError.
		/// </summary>
		public void Validate(NullEdiFilter a, int c, string d, int j, int n, int p, ErrorSink t) {
			if(t == null) {
				return;
			}
			switch(ruleType) {
			case 2:
				ValidatePaired(a, c, d, j, n, p, t);
				break;
			case 3:
				ValidateRequired(a, c, d, j, n, p, t);
				break;
			case 1:
				ValidateExclusion(a, c, d, j, n, p, t);
				break;
			case 5:
				ValidateConditional(a, c, d, j, n, p, t);
				break;
			case 6:
				ValidateListConditional(a, c, d, j, n, p, t);
				break;
			case 4:
				ValidateOneOrNone(a, c, d, j, n, p, t);
				break;
			case 7:
				ValidateFirstThenNone(a, c, d, j, n, p, t);
				break;
			}
		}

		/// <summary>
		/// Serialises the rule as a relVal node whose subjects are the names joined by commas with
		/// no trailing comma. For example, elements A, B and C give "A,B,C".
		/// </summary>
		public ElementDefinition GetIsDirectory() {
			ItemList a = new ItemList();
			a.Add(NodeFactory.CreateIntAttribute("valType", GetRuleType()));
			string c = "";
			for(int d = 0; d < elements.Count; d++) {
				c = c + elements[d];
				if(d < elements.Count - 1) {
					c = c + ",";
				}
			}
			a.Add(NodeFactory.CreateAttribute("subjects", c));
			ElementDefinition j = NodeFactory.CreateNode("relVal", a, "");
			return j;
		}

		/// <summary>
		/// Collects every present element and reports only when two or more are found. The message
		/// lists all of the present ones, so zero or one present passes.
		/// </summary>
		private void ValidateOneOrNone(NullEdiFilter a, int c, string d, int j, int n, int p, ErrorSink t) {
			ItemList w = new ItemList();
			for(int z = 0; z < elements.Count; z++) {
				string aa = (string) elements[z];
				if(IsPresent(a, aa)) {
					w.Add(aa);
				}
			}
			if(w.Count > 1) {
				string ab = "One or None validation failed. Only one of the elements can be present or none should be present, but the following elements are present: ";
				for(int z = 0; z < w.Count; z++) {
					if(z > 0) {
						ab = ab + ", ";
					}
					ab = ab + (string) w[z];
				}
				t.ReportError(46, ab, c, d, "000", "8", "I12", j, n, p);
			}
		}

		/// <summary>
		/// Does nothing unless the first element is present. The error lists the other elements
		/// found, so for A, B, C with A and C present it names C.
		/// </summary>
		private void ValidateFirstThenNone(NullEdiFilter a, int c, string d, int j, int n, int p, ErrorSink t) {
			bool w = IsPresent(a, GetFirstElement());
			if(!w) {
				return;
			}
			string z = "";
			for(int aa = 1; aa < elements.Count; aa++) {
				string ab = (string) elements[aa];
				if(IsPresent(a, ab)) {
					if(z.Length > 0) {
						z = z + ", ";
					}
					z = z + ab;
				}
			}
			if(z.Length > 0) {
				string ac = "First, then None validation failed. Since element " + GetFirstElement() + " is present, none of these elements can be present: " + z;
				t.ReportError(45, ac, c, d, "000", "8", "I12", j, n, p);
			}
		}

		/// <summary>
		/// Fails only when some but not all elements are present. With A, B, C and only A present,
		/// the message lists B and C. None present or all present passes.
		/// </summary>
		private void ValidatePaired(NullEdiFilter a, int c, string d, int j, int n, int p, ErrorSink t) {
			bool w = true;
			bool z = false;
			string aa = "";
			for(int ab = 0; ab < elements.Count; ab++) {
				string ac = (string) elements[ab];
				if(IsPresent(a, ac)) {
					z = true;
				}
				else {
					w = false;
					aa = aa + ac;
					if(ab < elements.Count - 1) {
						aa = aa + ", ";
					}
				}
			}
			if(z && !w) {
				string ae = "Paired rule validation failed. The following elements are missing from this container: " + aa;
				t.ReportError(40, ae, c, d, "000", "8", "1", j, n, p);
			}
		}

		/// <summary>
		/// Stops at the first present element. An error can only follow a full pass, so its list
		/// then holds every name.
		/// </summary>
		private void ValidateRequired(NullEdiFilter a, int c, string d, int j, int n, int p, ErrorSink t) {
			bool w = false;
			string z = "";
			for(int aa = 0; aa < elements.Count; aa++) {
				string ab = (string) elements[aa];
				z = z + ab;
				if(aa < elements.Count - 1) {
					z = z + ", ";
				}
				if(IsPresent(a, ab)) {
					w = true;
					break;
				}
			}
			if(!w) {
				string ac = "Required rule validation failed. At least one of the following elements must be present in this container: " + z;
				t.ReportError(41, ac, c, d, "000", "8", "I9", j, n, p);
			}
		}

		/// <summary>
		/// Fails as soon as a second present element is seen. The loop breaks there, so the message
		/// lists the names up to that point.
		/// </summary>
		private void ValidateExclusion(NullEdiFilter a, int c, string d, int j, int n, int p, ErrorSink t) {
			bool w = false;
			bool z = false;
			string aa = "";
			for(int ab = 0; ab < elements.Count; ab++) {
				string ac = (string) elements[ab];
				aa = aa + ac;
				if(ab < elements.Count - 1) {
					aa = aa + ", ";
				}
				if(IsPresent(a, ac)) {
					if(w) {
						z = true;
						break;
					}
					w = true;
				}
			}
			if(z) {
				string ae = "Exclusion rule validation failed. Only one of the of the following elements can be present in this container: " + aa;
				t.ReportError(42, ae, c, d, "000", "8", "I12", j, n, p);
			}
		}

		/// <summary>
		/// Does nothing unless the first element is present. After that, every later element must
		/// also be present, and any that are absent are listed.
		/// </summary>
		private void ValidateConditional(NullEdiFilter a, int c, string d, int j, int n, int p, ErrorSink t) {
			bool w = IsPresent(a, GetFirstElement());
			if(!w) {
				return;
			}
			string z = "";
			for(int aa = 1; aa < elements.Count; aa++) {
				string ab = (string) elements[aa];
				if(!IsPresent(a, ab)) {
					z = z + ab;
					if(aa < elements.Count - 1) {
						z = z + ", ";
					}
				}
			}
			if(z.Length > 0) {
				string ac = "Conditional rule validation failed. " + GetFirstElement();
				ac = ac + " is present, but the following elements are missing from this container: " + z;
				t.ReportError(43, ac, c, d, "000", "8", "I12", j, n, p);
			}
		}

		/// <summary>
		/// Needs the first element plus at least one of the others. For A, B, C with only A
		/// present, z stays 0 and B and C are listed.
		/// </summary>
		private void ValidateListConditional(NullEdiFilter a, int c, string d, int j, int n, int p, ErrorSink t) {
			bool w = IsPresent(a, GetFirstElement());
			if(!w) {
				return;
			}
			int z = 0;
			string aa = "";
			for(int ab = 1; ab < elements.Count; ab++) {
				string ac = (string) elements[ab];
				if(IsPresent(a, ac)) {
					z = z + 1;
				}
				else {
					aa = aa + ac;
					if(ab < elements.Count - 1) {
						aa = aa + ", ";
					}
				}
			}
			if(z < 1) {
				string ae = "List Conditional rule validation failed. " + GetFirstElement();
				ae = ae + " is present, but none of the following elements could be found in this container: " + aa;
				t.ReportError(44, ae, c, d, "000", "8", "I12", j, n, p);
			}
		}

		/// <summary>
		/// Presence is judged only by the filter's IsKnownOption answer for the element name.
		/// </summary>
		private bool IsPresent(NullEdiFilter a, string c) {
			bool d = a.IsKnownOption(c);
			return d;
		}
	} // internal sealed class Component
}
namespace DataProvider
{
	/// <summary>
	/// Holds the loaded schema readers and the settings used while loading them.
	/// </summary>
	internal sealed class EdiSchema2 : BaseComponent {
		/// <summary>
		/// Index-aligned with schemas: each load adds one key per reader, and FindSchema returns
		/// schemas at the index of a matching key.
		/// </summary>
		private ItemList schemaKeys = new ItemList();
		/// <summary>
		/// Receives one normalised name per successful LoadFile call. It is searched only by the
		/// syntax version 4 fallback in FindSchema.
		/// </summary>
		private ItemList fileNames = new ItemList();
		private ItemList schemas = new ItemList();
		private String loopKeyword = "";
		private String rootElementName = "";
		private String defaultVersion = "";
		private String defaultTransaction = "";
		private String builderOptions = "";

		/// <summary>
		/// The loop keyword and root element name are passed only to the XSD builder, so they must
		/// be set before an XSD load.
		/// </summary>
		public EdiSchema2() {
			loopKeyword = "Loop";
		}

		public void SetLoopKeyword(String a) {
			loopKeyword = a;
		}

		public void SetRootElementName(String a) {
			rootElementName = a;
		}

		public void SetDefaultVersion(String a) {
			defaultVersion = a;
		}

		public void SetDefaultTransaction(String a) {
			defaultTransaction = a;
		}

		public void SetBuilderOptions(String a) {
			builderOptions = a;
		}

		public ItemList GetSchemas() {
			ItemList a = schemas;
			return a;
		}

		/// <summary>
		/// Format 0 detects the type in a fixed order: binary header first, then the .xsd, .py,
		/// .config and .json extensions, and otherwise a schema set. Codes 1 to 6 force one loader,
		/// and any other code throws. The file name is recorded only after the load returns.
		/// IOException is rewrapped as ArchiveException.
		/// </summary>
		public void LoadFile(String a, int c) {
			try {
				if(c == 0) {
					if(IsBinarySchema(a)) {
						LoadBinarySchema(a);
					}
					else if(IsXsdFile(a)) {
						LoadXsdSchema(a);
					}
					else if(IsPythonFile(a)) {
						LoadPythonSchema(a);
					}
					else if(IsConfigFile(a)) {
						LoadConfigSchema(a);
					}
					else if(IsJsonFile(a)) {
						LoadJsonSchema(a, null, builderOptions);
					}
					else {
						LoadSchemaSet(a);
					}
				}
				else if(c == 1) {
					LoadBinarySchema(a);
				}
				else if(c == 2) {
					LoadXsdSchema(a);
				}
				else if(c == 3) {
					LoadSchemaSet(a);
				}
				else if(c == 4) {
					LoadPythonSchema(a);
				}
				else if(c == 5) {
					LoadConfigSchema(a);
				}
				else if(c == 6) {
					LoadJsonSchema(a, null, builderOptions);
				}
				else {
					throw new ArchiveException(1044, "Invalid schema format.");
				}
				AddFileName(a);
			} catch(IOException f) {
				throw new ArchiveException(f);
			}
		}

		/// <summary>
		/// First tries an exact key built from the version code and transaction c. For a version
		/// longer than 5 characters, the full "VERSION-C" is also accepted, and the short key uses
		/// only its first 5 characters.
		/// </summary>
		public EdiReader FindSchema(SyntaxBase a, String c) {
			String f = a.GetVersionCode();
			String w = null;
			if(f.Length > 5) {
				w = (f + '-' + c).ToUpper(CultureInfo.InvariantCulture);
				f = StringHelper.Substring(f, 0, 5);
			}
			// A leading zero is added only when the node, or its nested schema, is an
			// EdiInterchangeNode and the code is longer than 2 characters, starts with '0' and has
			// a second character other than '0'. For example, "04010" becomes "004010" and is cut
			// back to "00401".
			bool ah = !(a is EdiInterchangeNode) && (a.CreateNestedSchema() == null || !(a.CreateNestedSchema() is EdiInterchangeNode)) || (f == null || f.Length <= 2 || f[0] != '0') || f[1] == '0';
			if(!ah) {
				f = "0" + f;
				if(f.Length > 5) {
					f = StringHelper.Substring(f, 0, 5);
				}
			}
			f = f + '-' + c;
			f = f.ToUpper(CultureInfo.InvariantCulture);
			for(int ab = 0; ab < schemaKeys.Count; ab++) {
				if(w != null && w.Equals(schemaKeys[ab]) || f.Equals(schemaKeys[ab])) {
					return (EdiReader) schemas[ab];
				}
			}
			// If no key matches, the nested schema's syntax version takes precedence. Version 1
			// with CONTRL returns the first key ending in CONTRL. Version 4 returns the first file
			// name containing the composed key. Otherwise null is returned.
			int ac = a.GetSyntaxVersion();
			SyntaxBase ae = a.CreateNestedSchema();
			if(ae != null) {
				ac = ae.GetSyntaxVersion();
			}
			if(ac == 1 && EdiHelpers.AreEqual(c, "CONTRL")) {
				for(int ab = 0; ab < schemaKeys.Count; ab++) {
					f = (String) schemaKeys[ab];
					if(f.EndsWith("CONTRL", StringComparison.Ordinal)) {
						return (EdiReader) schemas[ab];
					}
				}
			}
			if(ac == 4) {
				for(int ab = 0; ab < fileNames.Count; ab++) {
					String af = (String) fileNames[ab];
					if(af.IndexOf(f, StringComparison.Ordinal) >= 0) {
						return (EdiReader) schemas[ab];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Each string-based loader adds the reader first and then registers its key, keeping the
		/// two lists the same length.
		/// </summary>
		public void LoadBinarySchema(String a) {
			DocumentBuilder c = new DocumentBuilder();
			EdiReader f = c.FromString(a);
			schemas.Add(f);
			RegisterSchemaKey(f);
		}

		public void LoadXsdSchema(String a) {
			XsdTransactionBuilder c = new XsdTransactionBuilder();
			c.SetLoopKeyword(loopKeyword);
			c.SetRootElementName(rootElementName);
			EdiReader f = c.LoadFromString(a);
			schemas.Add(f);
			RegisterSchemaKey(f);
		}

		public void LoadPythonSchema(String a) {
			DocumentConverter c = new DocumentConverter();
			EdiReader f = c.LoadDocument(a);
			schemas.Add(f);
			RegisterSchemaKey(f);
		}

		public void LoadConfigSchema(String a) {
			EdiConverter c = new EdiConverter();
			EdiReader f = c.Convert(a);
			schemas.Add(f);
			RegisterSchemaKey(f);
		}

		/// <summary>
		/// A set file can yield several readers, and each one gets its own key.
		/// </summary>
		public void LoadSchemaSet(String a) {
			SchemaSetLoader c = new SchemaSetLoader();
			EdiReader[] f = c.LoadFromFile(a);
			for(int w = 0; w < f.Length; w++) {
				schemas.Add(f[w]);
				RegisterSchemaKey(f[w]);
			}
		}

		/// <summary>
		/// Either the path a or the stream c is given; the other is null. f is the builder options
		/// string.
		/// </summary>
		public void LoadJsonSchema(String a, StreamWrapper c, String f) {
			SchemaBuilder2 w = new SchemaBuilder2();
			EdiReader aa = w.Build(a, c, f);
			schemas.Add(aa);
			RegisterSchemaKey(aa);
		}

		/// <summary>
		/// Only formats with a stream loader are accepted. Auto-detection and the formats at codes
		/// 4 and 5 need a file path and are rejected.
		/// </summary>
		public void LoadStream(StreamWrapper a, int c) {
			if(c == 0) {
				throw new ArchiveException(1044, "Schema format (automatic) cannot be used with input stream.");
			}
			if(c == 1) {
				LoadBinarySchema(a);
			}
			else if(c == 2) {
				LoadXsdSchema(a);
			}
			else if(c == 3) {
				LoadSchemaSet(a);
			}
			else if(c == 4) {
				throw new ArchiveException(1044, "Schema format (BOTS) cannot be used with input stream.");
			}
			else if(c == 6) {
				LoadJsonSchema(null, a, builderOptions);
			}
			else if(c == 5) {
				throw new ArchiveException(1044, "Schema format (Altova) cannot be used with input stream.");
			}
			else {
				throw new ArchiveException(1044, "Invalid schema format.");
			}
		}

		/// <summary>
		/// The stream loaders register the key before adding the reader, the reverse of the path
		/// loaders.
		/// </summary>
		public void LoadBinarySchema(StreamWrapper a) {
			DocumentBuilder c = new DocumentBuilder();
			EdiReader f = c.FromStream(a);
			RegisterSchemaKey(f);
			schemas.Add(f);
		}

		public void LoadXsdSchema(StreamWrapper a) {
			XsdTransactionBuilder c = new XsdTransactionBuilder();
			c.SetLoopKeyword(loopKeyword);
			c.SetRootElementName(rootElementName);
			EdiReader f = c.LoadFromStream(a);
			RegisterSchemaKey(f);
			schemas.Add(f);
		}

		public void LoadSchemaSet(StreamWrapper a) {
			SchemaSetLoader c = new SchemaSetLoader();
			EdiReader[] f = c.LoadFromStream(a);
			for(int w = 0; w < f.Length; w++) {
				RegisterSchemaKey(f[w]);
				schemas.Add(f[w]);
			}
		}

		/// <summary>
		/// Keeps only the part after the last slash, with backslashes treated as slashes,
		/// underscores turned into hyphens, and the result upper-cased. For example,
		/// "dir\sub\my_set.json" becomes "MY-SET.JSON".
		/// </summary>
		public void AddFileName(String a) {
			String c = a.Replace("\\", "/");
			c = StringHelper.SubstringFrom(c, c.LastIndexOf('/') + 1).Replace("_", "-").ToUpper(CultureInfo.InvariantCulture);
			fileNames.Add(c);
		}

		/// <summary>
		/// Copies the settings, keys and schema references from a. The same reader objects are
		/// added, not duplicates.
		/// </summary>
		public void CopyFrom(EdiSchema2 a) {
			base.CopyFrom(a);
			loopKeyword = a.loopKeyword;
			rootElementName = a.rootElementName;
			defaultVersion = a.defaultVersion;
			defaultTransaction = a.defaultTransaction;
			builderOptions = a.builderOptions;
			schemaKeys.Clear();
			int c = a.schemaKeys.Count;
			for(int f = 0; f < c; f++) {
				schemaKeys.Add(a.schemaKeys[f]);
			}
			schemas.Clear();
			for(int f = 0; f < a.schemas.Count; f++) {
				schemas.Add(a.schemas[f]);
			}
		}

		/// <summary>
		/// The reader's own key is used unless it is empty or "-". In that case, when both defaults
		/// are set, the key becomes the first 5 characters of defaultVersion, a hyphen and
		/// defaultTransaction. For example, "ABCDEFG" and "x" give "ABCDE-X" after upper-casing.
		/// </summary>
		private void RegisterSchemaKey(EdiReader a) {
			string c = a.GetSchemaKey();
			bool f = c.Length > 0 && !c.Equals("-") || defaultVersion.Length <= 0 || !(defaultTransaction.Length > 0);
			if(!f) {
				c = defaultVersion;
				if(c.Length > 5) {
					c = StringHelper.Substring(c, 0, 5);
				}
				c = c + '-' + defaultTransaction;
			}
			c = c.ToUpper(CultureInfo.InvariantCulture);
			schemaKeys.Add(c);
		}

		private bool IsXsdFile(String a) {
			bool c = EdiHelpers.ToLowerInvariant(a).EndsWith(".xsd", StringComparison.Ordinal);
			return c;
		}

		private bool IsPythonFile(String a) {
			bool c = EdiHelpers.ToLowerInvariant(a).EndsWith(".py", StringComparison.Ordinal);
			return c;
		}

		private bool IsConfigFile(String a) {
			bool c = EdiHelpers.ToLowerInvariant(a).EndsWith(".config", StringComparison.Ordinal);
			return c;
		}

		private bool IsJsonFile(String a) {
			bool c = EdiHelpers.ToLowerInvariant(a).EndsWith(".json", StringComparison.Ordinal);
			return c;
		}

		/// <summary>
		/// Reads the first two bytes of the file. One header value marks a loadable binary schema,
		/// and a second value with the same first byte throws instead of falling through to the
		/// other formats. The stream is closed in finally on every path.
		/// </summary>
		private bool IsBinarySchema(String a) {
			StreamWrapper c = null;
			try {
				c = new FileReadStream(a);
				byte[] f = new byte[2];
				c.ReadInto(f, 0, f.Length);
				if(f[0] == 7 && f[1] == 2) {
					return true;
				}
				if(f[0] == 7 && f[1] == 1) {
					throw new ArchiveException(1044, "Invalid binary schema format. This binary schema is not compatible with this edition. Please recompile the schema.");
				}
				return false;
			} finally {
				if(c != null) {
					c.CloseStream();
				}
			}
		}
	} // internal sealed class EdiSchema2
}
namespace DataProvider
{
	/// <summary>
	/// Used as a probe sink: it counts ReportError calls and ignores every argument.
	/// </summary>
	internal sealed class ErrorCounter : ErrorSink {
		private int errorCount;

		public ErrorCounter() {
			errorCount = 0;
		}

		public void ReportError(int a, String c, int d, String f, String g, String i, String j, int l, int n, int o) {
			errorCount++;
		}

		public int GetErrorCount() {
			int a = errorCount;
			return a;
		}
	} // internal sealed class ErrorCounter
}
namespace DataProvider
{
	/// <summary>
	/// A cursor over one schema node's children. index selects the current child, count tracks how
	/// often that child has matched, and parent links to the enclosing cursor.
	/// </summary>
	internal sealed class SchemaPosition : BaseComponent {
		private SchemaNode2 node;
		private SchemaPosition parent;
		private int index;
		private int count;

		public SchemaPosition() {
			parent = null;
			node = null;
			index = 0;
			count = 0;
		}

		public SchemaPosition(SchemaPosition a, SchemaNode2 c, int f) {
			parent = a;
			node = c;
			index = f;
			count = 0;
		}

		/// <summary>
		/// Moving on resets the occurrence count. The result says whether the new index is still
		/// inside the node's children.
		/// </summary>
		public bool MoveNext() {
			index++;
			count = 0;
			bool a = index < node.GetChildCount();
			return a;
		}

		public bool IsLoopNode() {
			bool a = node.GetNodeKind() == 2;
			return a;
		}

		public bool IsGroupNode() {
			bool a = node.GetNodeKind() == 3;
			return a;
		}

		public String CurrentTag() {
			String a;
			// Each accessor below returns a neutral value ("", 0, -1, false or null) when index is
			// outside 0 to child count - 1, instead of indexing the node.
			if(!(index < 0 || !(index < node.GetChildCount()))) {
				a = node.GetChild(index).DisplayTag();
			}
			else {
				a = "";
			}
			return a;
		}

		public int GetText() {
			int a;
			if(!(index < 0 || !(index < node.GetChildCount()))) {
				a = node.GetChild(index).GetMaxOccurs();
			}
			else {
				a = 0;
			}
			return a;
		}

		public int CurrentIndex() {
			int a;
			if(!(index < 0 || !(index < node.GetChildCount()))) {
				a = node.GetChild(index).GetIndex();
			}
			else {
				a = -1;
			}
			return a;
		}

		public bool MatchesTag(String a) {
			bool c = CurrentTag().Equals(a);
			return c;
		}

		public String IsEnabled() {
			String a;
			if(!(index < 0 || !(index < node.GetChildCount()))) {
				a = node.GetElement(index).GetName();
			}
			else {
				a = "";
			}
			return a;
		}

		public String CurrentGroupName() {
			String a;
			if(!(index < 0 || !(index < node.GetChildCount()))) {
				a = node.GetGroup(index).GetName();
			}
			else {
				a = "";
			}
			return a;
		}

		public bool IsCurrentLoop() {
			bool a;
			if(!(index < 0 || !(index < node.GetChildCount()))) {
				a = node.IsLoopAt(index);
			}
			else {
				a = false;
			}
			return a;
		}

		public bool IsCurrentGroup() {
			bool a;
			if(!(index < 0 || !(index < node.GetChildCount()))) {
				a = node.IsGroupAt(index);
			}
			else {
				a = false;
			}
			return a;
		}

		public EdiNodeValue CurrentSegment() {
			EdiNodeValue a;
			if(!(index < 0 || !(index < node.GetChildCount()))) {
				a = node.GetSegment(index);
			}
			else {
				a = null;
			}
			return a;
		}

		/// <summary>
		/// Called once per occurrence matched at the current child. ReportOccurrence and
		/// ReportMissing read the running count.
		/// </summary>
		public void IncrementCount() {
			count = count + 1;
		}

		public int GetCount() {
			int a = count;
			return a;
		}

		public void ReportOccurrence(ErrorSink a, int c, String f, int n, int q) {
			if(!(index < 0 || !(index < node.GetChildCount()))) {
				node.GetChild(index).ReportOccurrenceError(a, count, c, f, n, q);
			}
		}

		/// <summary>
		/// Reports only when the current child is not optional and has had no occurrence. The
		/// loop's display name, start line and offset are used when a loop is given, and null or 0
		/// otherwise.
		/// </summary>
		public void ReportMissing(ErrorSink a, int c, EdiLoop f) {
			SchemaNode2 n;
			if(!(index < 0 || !(index < node.GetChildCount()))) {
				n = node.GetChild(index);
				if(!n.IsOptional() && count <= 0) {
					n.ReportMissingSegment(a, c, f != null ? f.GetDisplayName() : null, f != null ? f.GetStartLine(0) : 0, f != null ? f.GetStartOffset(0) : 0);
				}
			}
		}

		/// <summary>
		/// Starts a child cursor at index 0 whose parent is this cursor, so TryMatch can search
		/// back up the chain.
		/// </summary>
		public SchemaPosition Enter() {
			SchemaPosition a;
			if(!(index < 0 || !(index < node.GetChildCount()))) {
				a = new SchemaPosition(this, node.GetChild(index), 0);
			}
			else {
				a = null;
			}
			return a;
		}

		public SchemaPosition GetParent() {
			SchemaPosition a = parent;
			return a;
		}

		/// <summary>
		/// Inside a node of kind 3, a child that has matched blocks any move. Otherwise, the cursor
		/// skips marked children and stops at the first child whose GetIndex is greater than the
		/// current one's, or at any unmarked child when the current GetIndex is -1. For example,
		/// with indexes 1, 1, 2 and the cursor at the first child, it lands on the third.
		/// </summary>
		public bool Advance() {
			SchemaNode2 a;
			int c;
			if(count > 0 && node.GetNodeKind() == 3) {
				return false;
			}
			// The count is cleared before the bounds check, so a failed advance also resets it.
			count = 0;
			if(index < 0 || !(index < node.GetChildCount())) {
				return false;
			}
			a = node.GetChild(index);
			c = a.GetIndex();
			for(int f = index + 1; f < node.GetChildCount(); f++) {
				a = node.GetChild(f);
				if(a.IsMarked()) {
					continue;
				}
				if(c == -1 || a.GetIndex() > c) {
					index = f;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Accepts loop a at this level only if the current tag matches and the occurrence limit
		/// allows it.
		/// </summary>
		public bool TryMatch(EdiLoop a) {
			int c, f;
			if(index < 0 || !(index < node.GetChildCount())) {
				return false;
			}
			if(count > 0 && node.GetNodeKind() == 3) {
				return false;
			}
			if(!MatchesTag(a.GetName())) {
				return false;
			}
			// Rejects when the current child has a positive max occurs already reached, but only
			// at the first child of a kind 2 node or when the current child is a group.
			if(!((node.GetNodeKind() != 2 || index != 0) && !IsCurrentGroup() || GetText() <= 0 || GetCount() < GetText())) {
				return false;
			}
			c = CurrentIndex();
			if(c == -1) {
				return true;
			}
			// Prefers a sibling that validates with no errors. If none does and an ancestor cursor
			// has a clean match, it returns false so the outer level takes the loop. Otherwise the
			// tag test, already passed with index unchanged, accepts the loop here.
			f = FindMatch(this, c, a);
			if(f >= 0) {
				index = f;
				return true;
			}
			for(SchemaPosition n = parent; n != null; n = n.parent) {
				if(FindMatch(n, c, a) >= 0) {
					return false;
				}
			}
			return MatchesTag(a.GetName());
		}

		/// <summary>
		/// Looks only among children that share the current child's GetIndex, skipping marked ones.
		/// It checks the current child first, then searches forward and then backward, stopping
		/// each direction at the first different GetIndex. Only a matching tag with zero errors
		/// qualifies.
		/// </summary>
		private static int FindMatch(SchemaPosition a, int c, EdiLoop f) {
			int n;
			SchemaNode2 w;
			if(a.index < 0 || !(a.index < a.node.GetChildCount())) {
				return -1;
			}
			if(!a.MatchesTag(f.GetName())) {
				return -1;
			}
			if(a.CountErrors(a.index, f) == 0) {
				return a.index;
			}
			n = a.CurrentIndex();
			for(int q = a.index + 1; q < a.node.GetChildCount(); q++) {
				w = a.node.GetChild(q);
				if(w.IsMarked()) {
					continue;
				}
				if(w.GetIndex() != n) {
					break;
				}
				if(w.DisplayTag().Equals(f.GetName()) && a.CountErrors(q, f) == 0) {
					return q;
				}
			}
			for(int q = a.index - 1; q >= 0; q--) {
				w = a.node.GetChild(q);
				if(w.IsMarked()) {
					continue;
				}
				if(w.GetIndex() != n) {
					break;
				}
				if(w.DisplayTag().Equals(f.GetName()) && a.CountErrors(q, f) == 0) {
					return q;
				}
			}
			return -1;
		}

		/// <summary>
		/// Validates the loop against the candidate's first segment: segment 0 for a kind 2 child,
		/// or the child itself for kind 1. Other kinds score 10000, so they never count as an
		/// error-free match.
		/// </summary>
		private int CountErrors(int a, EdiLoop c) {
			SchemaNode2 f = node.GetChild(a);
			ErrorCounter n = new ErrorCounter();
			EdiNodeValue q = null;
			LoopElement w;
			int aa;
			if(f.GetNodeKind() == 2) {
				w = (LoopElement) f;
				q = w.GetSegment(0);
			}
			else {
				if(f.GetNodeKind() == 1) {
					q = (EdiNodeValue) f;
				}
			}
			if(q != null) {
				c.ValidateAgainstSchema(q, n);
				aa = n.GetErrorCount();
			}
			else {
				aa = 10000;
			}
			return aa;
		}
	} // internal sealed class SchemaPosition
}
namespace DataProvider
{
	/// <summary>
	/// Describes a simple element: its data type, length bounds and optional code list with
	/// per-value descriptions.
	/// </summary>
	internal sealed class SimpleNode : SchemaNode3 {
		private int dataType = 0;
		private int minLength = 0;
		/// <summary>
		/// -1 is the starting value. CountLeafNodes returns this field, and BuildXmlElement writes
		/// it as maxLen.
		/// </summary>
		private int maxLength = -1;
		private ItemList enumValues;
		private Hashtable enumDescriptions;

		public SimpleNode() {}

		public override int GetKind() {
			int a = 1;
			return a;
		}

		public override int CountLeafNodes() {
			int a = maxLength;
			return a;
		}

		public void SetMaxOccurs(int a) {
			maxLength = a;
		}

		public int GetMinLength() {
			int a = minLength;
			return a;
		}

		public void SetMinLength(int a) {
			minLength = a;
		}

		public int GetDataType() {
			int a = dataType;
			return a;
		}

		public void SetDataType(int a) {
			dataType = a;
		}

		public void SetEnumValues(ItemList a) {
			enumValues = a;
		}

		public void SetEnumDescriptions(Hashtable a) {
			enumDescriptions = a;
		}

		/// <summary>
		/// Appends a , creating the list on first use. Duplicates are kept.
		/// </summary>
		public void SetDescription(String a) {
			if(enumValues == null) {
				enumValues = new ItemList();
			}
			enumValues.Add(a);
		}

		/// <summary>
		/// The value is always added to the list, but a description is stored only when it is
		/// non-empty.
		/// </summary>
		public void AddEnumValue(String a, String c) {
			if(enumDescriptions == null) {
				enumDescriptions = new Hashtable();
			}
			SetDescription(a);
			if(c != null && c.Length > 0) {
				SystemUtils.SyncSet(enumDescriptions, a, c);
			}
		}

		public String GetEnumDescription(String a) {
			String c;
			if(enumDescriptions != null && SystemUtils.GetCount(enumDescriptions) > 0) {
				c = (String) SystemUtils.SyncGet(enumDescriptions, a);
			}
			else {
				c = "";
			}
			return c;
		}

		/// <summary>
		/// Adds the separator after every value, including the last, so A and B with ',' give
		/// "A,B,". With no list the result is "".
		/// </summary>
		public String JoinEnumValues(char a) {
			TextBuilder2 c;
			String p;
			if(enumValues != null) {
				c = new TextBuilder2();
				for(int f = 0; f < enumValues.Count; f++) {
					c.Append((string) enumValues[f]).Append(a);
				}
				p = c.GetResult();
			}
			else {
				p = "";
			}
			return p;
		}

		public bool HasEnumValues() {
			bool a = enumValues != null && enumValues.Count > 0;
			return a;
		}

		/// <summary>
		/// An empty value passes outright when GetPath() is true. Otherwise it must appear in the
		/// code list if one exists, and any value passes when there is none.
		/// </summary>
		public bool SetValue(String a) {
			bool c;
			if(GetPath() && EdiHelpers.IsEmpty(a)) {
				return true;
			}
			if(HasEnumValues()) {
				c = enumValues.IndexOf(a) >= 0;
			}
			else {
				c = true;
			}
			return c;
		}

		/// <summary>
		/// Splits on '\0', the separator BuildXmlElement uses for the enum attribute, and appends
		/// each part.
		/// </summary>
		public void ParseEnumValues(String a) {
			if(EdiHelpers.IsEmpty(a)) {
				return;
			}
			String[] c = EdiHelpers.SplitOn(a, '\0');
			int f = c.Length;
			for(int p = 0; p < f; p++) {
				SetDescription(c[p]);
			}
		}

		public override bool EqualsNode(SchemaNode3 a) {
			SimpleNode c;
			ItemList f, p;
			if(a.GetKind() != 1) {
				return false;
			}
			if(!base.EqualsNode(a)) {
				return false;
			}
			c = (SimpleNode) a;
			f = enumValues;
			p = c.enumValues;
			// Code lists are compared by size, then value by value.
			if(!(dataType == c.dataType && minLength == c.minLength && maxLength == c.maxLength && (f != null ? f.Count : 0) == (p != null ? p.Count : 0))) {
				return false;
			}
			// Order matters: lists A,B and B,A differ at index 0 even though their sizes match.
			for(int i = 0; f != null && i < f.Count; i++) {
				if(!object.Equals(f[i], p[i])) {
					return false;
				}
			}
			return true;
		}

		public override ElementDefinition BuildXmlElement() {
			ItemList a = new ItemList();
			a.Add(NodeFactory.CreateAttribute("name", GetName()));
			a.Add(NodeFactory.CreateIntAttribute("type", GetDataType()));
			a.Add(NodeFactory.CreateIntAttribute("minLen", GetMinLength()));
			a.Add(NodeFactory.CreateIntAttribute("maxLen", CountLeafNodes()));
			a.Add(NodeFactory.CreateIntAttribute("minOccurs", GetMinOccurs()));
			a.Add(NodeFactory.CreateIntAttribute("maxOccurs", GetMaxOccurs()));
			a.Add(NodeFactory.CreateAttribute("enum", JoinEnumValues('\0')));
			ElementDefinition c = NodeFactory.CreateNode("sde", a, "");
			return c;
		}
	} // internal sealed class SimpleNode
}
namespace DataProvider
{
	/// <summary>
	/// Holds a named list of raw values, plus a cache of their expanded form and attached
	/// resolution contexts.
	/// </summary>
	internal sealed class SefRecordSet : BaseComponent {
		private String name;
		private ItemList values = new ItemList();
		/// <summary>
		/// Null means stale. AddValue clears it and GetIsDirectory rebuilds it on demand.
		/// </summary>
		private ItemList expandedValues = null;
		private ItemList contexts = new ItemList();

		public SefRecordSet(String a) {
			name = a;
		}

		public String GetName() {
			String a = name;
			return a;
		}

		public void AddValue(String a) {
			values.Add(a);
			expandedValues = null;
		}

		/// <summary>
		/// Expandable entries are expanded by ValueRules into several values, and other entries are
		/// copied as they are. The cached list is then returned until the next AddValue.
		/// </summary>
		public ItemList GetIsDirectory() {
			String c;
			ItemList d;
			if(expandedValues == null) {
				expandedValues = new ItemList();
				for(int a = 0; a < values.Count; a++) {
					c = (String) values[a];
					if(ValueRules.IsExpandable(c)) {
						ValueRules.ExpandInto(c, expandedValues);
					}
					else {
						expandedValues.Add(c);
					}
				}
			}
			d = expandedValues;
			return d;
		}

		/// <summary>
		/// Null is ignored. Each stored context has its source set to this record set.
		/// </summary>
		public void AddContext(ResolutionContext a) {
			if(a != null) {
				a.SetSource(this);
				contexts.Add(a);
			}
		}

		public ItemList GetContexts() {
			ItemList a = contexts;
			return a;
		}

		/// <summary>
		/// Returns the first context added with the given level, or null if there is none.
		/// </summary>
		public ResolutionContext FindByLevel(int a) {
			for(int c = 0; c < contexts.Count; c++) {
				ResolutionContext d = (ResolutionContext) contexts[c];
				if(d.GetLevel() == a) {
					return d;
				}
			}
			return null;
		}
	} // internal sealed class SefRecordSet
}
namespace DataProvider
{
	/// <summary>
	/// A plain holder of public fields with defaults of "" and 0, filled in by its users.
	/// </summary>
	internal sealed class SefLookupEntry : BaseComponent {
		public String Key = "";
		public int Position = 0;
		public int Level = 0;
		public int MinUse = 0;
		public int MaxUse = 0;
		public String Requirement = "";

		public SefLookupEntry() {}
	} // internal sealed class SefLookupEntry
}
