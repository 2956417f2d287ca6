/*
 * Turns data items into text responses. Nog builds an OData metadata document, writing one header
 * and then an entity type or action per item, and closes the container in FF. Ngt streams items as
 * an Atom feed and flushes after each write. NgV and Ngu are script keywords that run against a
 * context and can emit code for themselves; Nga and NgN carry the script location of a failure.
 * Ngc replays rows saved in a memory or disk cache into the context, and Noo escapes strings with
 * backslashes.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace sx220t {
	internal sealed class Noo {
		/// <summary>
		/// Returns null for null input; otherwise sizes the builder to the input length, since most
		/// characters pass through unchanged.
		/// </summary>
		public static string v(string text) {
			uuI builder;
			if (text == null) 
				return text; 
			builder = new uuI(text.Length); 
			v(text, builder); 
			return builder.ToString();
		}
		/// <summary>
		/// Does nothing when either argument is null. Each quote, control character, slash or
		/// backslash is replaced by a two-character escape and other characters pass through as
		/// they are, so a"b then a newline becomes a\"b\n.
		/// </summary>
		public static void v(string text, uuI builder) {
			if (text != null && null != builder) {
				for(int i = 0; i < text.Length; i++) {
					char ch = text[i]; 
					if ('"' == ch) 
						builder.Jg("\\\""); 
					else if ('\n' == ch) 
						builder.Jg("\\n"); 
					else if ('\r' == ch) 
						builder.Jg("\\r"); 
					else if ('\t' == ch) 
						builder.Jg("\\t"); 
					else if ('\b' == ch) 
						builder.Jg("\\b"); 
					else if ('\f' == ch) 
						builder.Jg("\\f");
					else if ('/' == ch) 
						builder.Jg("\\/"); 
					else if ('\\' == ch) 
						builder.Jg("\\\\"); 
					else
						builder.Jg(ch);
				}
			}
		}
	}
	internal sealed class Nog:Nom {
		/// <summary>
		/// Completes the document after the last item. Associations gathered by WriteEntity go
		/// before the EntityContainer because they belong to the Schema level, and association sets
		/// go inside the container only when fxl equals w. If no item arrived, the header is still
		/// written first.
		/// </summary>
		public override void FF(utw context) {
			if (!started) 
				WriteHeader(context); 
			if (!tQr.ai(associations)) 
				fxm.Jg(fxh + associations); 
			fxm.Jg(fxh + "<EntityContainer Name=\"" + V + "\"");
			// The default-container marker is written only for the branches that use older
			// formats, the same fxl < h test that BuildProperty uses.
			if (fxl < h) 
				fxm.Jg(" m:IsDefaultEntityContainer=\"true\"");
			fxm.Jg(">\r\n");
			fxm.Jg(containerBody); 
			if (w == fxl) 
				fxm.Jg(associationSets); 
			fxm.Jg(fxh + "</EntityContainer>\r\n");
			fxm.Jg(fxg + "</Schema>\r\n"); 
			fxm.Jg(c + "</edmx:DataServices>\r\n</edmx:Edmx>\r\n"); 
			FZ(context);
		}
		/// <summary>
		/// Called once per item. The first call writes the header. The item's odata:type then picks
		/// the writer: action goes to WriteAction, singleton becomes a Singleton only when fxl &gt;
		/// w, and anything else (including a missing type) becomes an EntitySet.
		/// </summary>
		public override void mV(utw context, NZZ item) {
			string type;
			if (!started) 
				WriteHeader(context); 
			type = item.Y("odata:type"); 
			if (type != null && type.Equals("action")) 
				WriteAction(context, item); 
			else if (type != null && type.Equals("singleton") && fxl > w) 
				WriteEntity(context, item, true); 
			else
				WriteEntity(context, item, false);
		}
		protected internal override void UV(utw context, thD error) {
			uVr request = uNy.W();
			request.m().G();
		}
		/// <summary>
		/// Sets started before any output so that a later FF or mV never repeats the header. A thD
		/// thrown here goes to UU rather than out of the method.
		/// </summary>
		private void WriteHeader(utw context) {
			started = true;
			try {
				if (inputItem == null) 
					inputItem = context.b(); 
				if (context.o("") != null) 
					context.o("").VT("Content-Type", "application/xml;charset=utf-8");
				// A null or empty V falls back to a fixed schema name, which also prefixes every
				// qualified type name written later.
				if ((V == null || V.Length <= 0)) 
					V = "MelmeTroDB";
				// Three header variants are possible: an edmx 4.0 document when fxl >= h, a
				// DataServiceVersion 3.0 one when fxl == w, and a DataServiceVersion 2.0 one
				// otherwise.
				if (fxl >= h) 
					fxm.Jg("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<edmx:Edmx Version=\"4.0\" xmlns:edmx=\"http://docs.oasis-open.org/odata/ns/edmx\">\r\n" + "  <edmx:DataServices>\r\n" + "    <Schema Namespace=\"" + V + "\" xmlns=\"http://docs.oasis-open.org/odata/ns/edm\">\r\n"); 
				else if (fxl == w) 
					fxm.Jg("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<edmx:Edmx Version=\"1.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2007/06/edmx\">\r\n" + "  <edmx:DataServices m:DataServiceVersion=\"3.0\" m:MaxDataServiceVersion=\"3.0\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n" + "    <Schema Namespace=\"" + V + "\" xmlns=\"http://schemas.microsoft.com/ado/2009/11/edm\">\r\n"); 
				else
					fxm.Jg("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n<edmx:Edmx Version=\"1.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2007/06/edmx\">\r\n" + "    <edmx:DataServices xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" m:DataServiceVersion=\"2.0\">\r\n" + "        <Schema Namespace=\"" + V + "\" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" xmlns=\"http://schemas.microsoft.com/ado/2007/05/edm\">\r\n");
			} catch (thD error) {
				UU(context, error);
			}
		}
		/// <summary>
		/// Maps a column's declared type to an EDM Property element. The type is lower-cased and
		/// trimmed, and prefixes are tested in order. For example, "DateTime2" becomes
		/// Edm.DateTime, with Offset added when fxl &gt;= h, and "integer" becomes Edm.Int32.
		/// </summary>
		private string BuildProperty(string name, string dataType, string size, string isKey, string isNullable) {
			// maxLength becomes "Max" when NJI.i(size) holds, otherwise the size text itself.
			string maxLength = NJI.i( size) ?  "Max" : size, nullable = isNullable.ToLower(), result, type;
			// Key columns are forced to Nullable="false" whatever the nullable flag says, compared
			// case-insensitively.
			if (isKey.ToLower().Equals("true")) 
				nullable = "false";
			result = "\t<Property Name=\"" + name + "\" Type=\""; type = dataType.ToLower().Trim();
			// When fxl >= h, an exact "date" must be tested before the "date" prefix below, or it
			// would become DateTimeOffset instead of Edm.Date.
			if (fxl >= h && type.Equals("date")) { 
				result = result + "Edm.Date\" Nullable=\"" + nullable + "\"";
			} else if (type.StartsWith("date") || type.StartsWith("datetime")) { 
				result += "Edm.DateTime";
				if (fxl >= h) 
					result += "Offset";
				result = result + "\" Nullable=\"" + nullable + "\"";
			} else if ( type.Equals("time")) { 
				result += "Edm.Time";
				if (fxl >= h) 
					result += "OfDay";
				result = result + "\" Nullable=\"" + nullable + "\"";
			} else if (type.StartsWith("int64") || type.StartsWith("long")) {
				result = result + "Edm.Int64\" Nullable=\"" + nullable + "\"";
			} else if ( type.StartsWith("int") || type.StartsWith("integer")) {
				result = result + "Edm.Int32\" Nullable=\"" + nullable + "\"";
			} else if (type.StartsWith("double")) {
				result = result + "Edm.Double\" Nullable=\"" + nullable + "\"";
			} else if (type.StartsWith("bool") || type.StartsWith("boolean")) {
				result = result + "Edm.Boolean\" Nullable=\"" + nullable + "\"";
			} else if (type.StartsWith("decimal")) {
				result = result + "Edm.Decimal\" Nullable=\"" + nullable + "\"";
			} else if (type.EndsWith("binary")) {
				result = result + "Edm.Binary\" Nullable=\"" + nullable + "\" MaxLength=\"" + maxLength + "\" ";
				if (fxl < h) 
					result += "FixedLength=\"false\" ";
			} else if (type.EndsWith("guid")) {
				result = result + "Edm.Guid\" Nullable=\"" + nullable + "\"";
			} else {
				result = result + "Edm.String\" Nullable=\"" + nullable + "\" MaxLength=\"" + maxLength + "\" ";
				if (fxl < h) 
					result += "FixedLength=\"false\" ";
			}
			result += "/>\r\n";
			return result;
		}
		/// <summary>
		/// Reads the item's per-column lists by the same index, so every odata:* list must be at
		/// least as long as odata:cname. Keys, properties and navigation properties are built in
		/// separate strings so that the Key block comes first in the EntityType. The container
		/// entry and associations go into fields that FF writes later.
		/// </summary>
		private void WriteEntity(utw context, NZZ item, bool singleton) {
			uNm columns = item.VX("odata:cname", false); 
			string table = item.Y("odata:table"), entityType = "", keys = "", properties = "", navigation = "";
			uNP<NJu> relationships = null;
			// An item without column names produces no output at all, not even an entity set.
			if (columns == null) 
				return;
			this.containerBody += Nom.K + "<" + (singleton ? "Singleton" : "EntitySet") + " Name=\"" + table + "\" " + (singleton ? "Type" : "EntityType") + "=\"" + V + "." + table + "\" />\r\n";
			for(int index = 0; index < columns.i(); index++) {
				string column = NJI.cJ(( string) columns.D(index)), key = ( string) item.VX("odata:iskey", false).i(index), nullableFlag = ( string) item.VX("odata:isnullable", false).i(index), dataType = ( string) item.VX("odata:cdatatype", false).i(index), size = ( string) item.VX("odata:csize", false).i(index), relationshipText = ( string) item.VX("odata:relationships", false).i(index);
				if (key.ToLower().Equals("true")) 
					keys = keys + Nom.fxi + "<PropertyRef Name=\"" + column + "\" />\r\n";
				properties += BuildProperty(column, dataType, size, key, nullableFlag);
				// Relationship text is parsed per column, and each relationship adds one
				// navigation property whose numbering restarts at 1 for that column.
				if (!tQr.ai(relationshipText)) {
					relationships = NJu.R(relationshipText);
					if (relationships != null) 
						for(int r = 0; r < relationships.W(); r++) 
							navigation += BuildNavigationProperty(relationships.l(r), table, r);
				}
			}
			// Association elements exist only in the older formats; when fxl >= h, navigation
			// properties carry their type directly.
			if ( relationships != null && fxl < h) 
				for(int r = 0; r < relationships.W(); r++) 
					associations += BuildAssociation(relationships.l(r), table, r); 
			entityType = fxh + "<EntityType Name=\"" + table + "\">\r\n";
			entityType = entityType + Nom.K + "<Key>\r\n";
			entityType += keys;
			entityType = entityType + Nom.K + "</Key>\r\n";
			entityType += properties;
			entityType += navigation;
			entityType = entityType + fxh + "</EntityType>\r\n";
			fxm.Jg(entityType);
			FZ(context);
		}
		/// <summary>
		/// Builds the Association element and, as a side effect, adds the matching AssociationSet
		/// to associationSets. With V "Db", table "Orders", relation.n "Cust" and index 0, the name
		/// is Db_Orders_Cust_1, the same name BuildNavigationProperty refers to.
		/// </summary>
		private string BuildAssociation(NJu relation, string table, int index) {
			string associationName = V + "_" + table + "_" + relation.n + "_" + (index + 1);
			string fromMultiplicity = "0..1";
			string toMultiplicity = "*";
			if (relation != null && relation.I == 0) {
				fromMultiplicity = "*";
				toMultiplicity = "0..1";
			}
			uuI association = new uuI("<Association Name=\"").Jg(associationName).Jg("\">").Jg("<End Type=\"").Jg(V + "." + relation.fwe).Jg("\" Role=\"").Jg(relation.fwe + "_" + table).Jg("\" Multiplicity=\"").Jg(fromMultiplicity).Jg("\" />").Jg("<End Type=\"").Jg(V + "." + table).Jg("\" Role=\"").Jg(table + "_" + relation.fwe).Jg("\" Multiplicity=\"").Jg(toMultiplicity).Jg("\" />").Jg("</Association>");
			string setName = table + "_" + relation.n + "_" + relation.fwe + "_" + (index + 1);
			uuI associationSet = new uuI(Nom.K).Jg("<AssociationSet Name=\"").Jg(setName).Jg("\" Association=\"").Jg(V + "." + associationName).Jg("\">\r\n").Jg(Nom.fxi).Jg("<End Role=\"").Jg(relation.fwe + "_" + table).Jg("\" EntitySet=\"").Jg(relation.fwe).Jg("\" />\r\n").Jg(Nom.fxi).Jg("<End Role=\"").Jg(table + "_" + relation.fwe).Jg("\" EntitySet=\"").Jg(table).Jg("\" />\r\n").Jg(Nom.K).Jg("</AssociationSet>\r\n");
			associationSets += associationSet.ToString();
			string result = association.ToString();
			return result;
		}
		/// <summary>
		/// When fxl &gt;= h, writes a typed navigation property, wrapped in Collection(...) when
		/// relation.I is 0. Otherwise it points at the association built with the same name formula
		/// and the same role names as BuildAssociation, so the two must change together.
		/// </summary>
		private string BuildNavigationProperty(NJu relation, string table, int index) {
			uuI builder = new uuI("<NavigationProperty Name=\"").Jg(relation.n).Jg("\" ");
			if (fxl >= h) {
				string type = V + "." + relation.fwe;
				if (relation.I == 0) 
					type = "Collection(" + type + ")";
				builder.Jg("Type=\"").Jg(type).Jg("\"/>");
			} else {
				string associationName = V + "_" + table + "_" + relation.n + "_" + (index + 1);
				builder.Jg("Relationship=\"").Jg(V + "." + associationName).Jg("\" ");
				builder.Jg("ToRole=\"").Jg(relation.fwe + "_" + table).Jg("\" ");
				builder.Jg("FromRole=\"").Jg(table + "_" + relation.fwe).Jg("\"/>");
			}
			string result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Reads the parameter lists by the same index. Input parameters become string-typed
		/// Parameter elements. Output parameters are gathered into a ComplexType named after the
		/// action plus "Output", written straight to fxm, and the return type refers to that
		/// ComplexType as a collection.
		/// </summary>
		private void WriteAction(utw context, NZZ item) {
			uNm parameters = item.VX("odata:pname", false);
			string action = item.Y("odata:action");
			if (parameters == null) 
				return;
			uNm outputs = new uNm(); 
			uuI inputs = new uuI(); 
			for(int index = 0; index < parameters.i(); index++) {
				string parameter = ( string) parameters.D(index), required = ( string) item.VX("odata:prequired", false).i(index), mode = ( string) item.VX("odata:pmode", false).i(index);
				// A parameter whose mode is neither input nor output is silently left out.
				if (uuc.t(mode, "input")) {
					inputs.Jg(Nom.fxi + "<Parameter Name=\"" + parameter + "\" Type=\"Edm.String\" ");
					if (fxl < 4d) 
						inputs.Jg("Mode=\"In\" "); 
					if (required != null && uuc.t(required, "true")) 
						inputs.Jg("Nullable=\"false\" "); 
					inputs.Jg("/>\r\n"); }
				else if (uuc.t(mode, "output")) {
					outputs.Add((object) parameter);
				}
			}
			if (outputs.i() > 0) { 
				uuI complexType = new uuI(Nom.K + "<ComplexType Name=\"" + action + "Output\">\r\n");
				for(int index = 0; index < outputs.i(); index++) 
					complexType.Jg(Nom.fxi + "<Property Name=\"" + ( string) outputs.D(index) + "\" Type=\"Edm.String\"/>\r\n");
				complexType.Jg(Nom.K + "</ComplexType>\r\n");
				fxm.Jg(complexType.ToString());
			}
			// When fxl is below 4, the parameters are nested inside the container element itself.
			// Otherwise the container holds only a reference, and a separate unbound Action
			// element carries the parameters and return type.
			if (fxl < 4d) {
				this.containerBody += Nom.K + "<" + this.t() + " Name=\"" + action + "\" ";
				if (outputs.i() > 0) 
					this.containerBody += "ReturnType=\"Collection(" + V + "." + action + "Output)\"";
				containerBody += ">\r\n";
				containerBody = containerBody + Nom.fxi + inputs.ToString();
				this.containerBody += Nom.K + "</" + this.t() + ">\r\n";
			} else { 
				this.containerBody += Nom.K + "<" + this.t() + " Name=\"" + action + "\" Action=\"" + V + "." + action + "\" />\r\n"; 
				uuI actionElement = new uuI(); 
				actionElement.Jg(Nom.K + "<Action Name=\"" + action + "\" IsBound=\"false\">\r\n"); 
				actionElement.Jg(inputs.ToString()); 
				if (outputs.i() > 0) 
					actionElement.Jg(Nom.fxi + "<ReturnType Type=\"Collection(" + V + "." + action + "Output)\" />\r\n"); 
				actionElement.Jg(Nom.K + "</Action>\r\n"); 
				fxm.Jg(actionElement.ToString());
			}
		}
		/// <summary>
		/// started guards the one-time header. containerBody, associations and associationSets
		/// collect text across items until FF writes them.
		/// </summary>
		private bool started = false; public NgK X = null; private NZZ inputItem = null; private string containerBody = ""; private string associations = ""; private string associationSets = "";
	}
    internal sealed class NgV : NoZ {
		/// <summary>
		/// Stores each attribute of the node in V as an unevaluated uVw, keyed by attribute name. A
		/// thD raised while reading attributes is rethrown as Nga so that it carries the node's
		/// file and line.
		/// </summary>
		public NgV(NZs node) { 
			element = node; 
			keywordName = Q.W(node); 
			fye = ( string) uty.R().v(element.v()); 
			try { 
				uNF attributes = node.t.v(); 
				while(attributes.Zw()) {
					NZB attribute = ( NZB) attributes.JZ(); 
					string attrName = attribute.G();
					string attrValue = attribute.v(); 
					V.sw(attrName, new uVw(attrValue, element));
				}
			} 
			catch( thD error) { 
				throw new Nga(keywordName, "Unable to parse keyword: " + error.R(), element);
			}
		}
		/// <summary>
		/// The finally block pairs context.t with the earlier context.p(this) whether UP succeeds
		/// or throws. On failure, context.W is given the error before it is rethrown unchanged.
		/// </summary>
		public void CK(utw context) {
			context.Ho(element.gdd); 
			context.p(this); 
			try { 
				UP(this, context); 
			} 
			catch( thD error) { 
				context.W((NoZ)this, error); 
				throw; 
			} 
			finally { 
				context.t((NoZ)this); 
			}
		}
		/// <summary>
		/// Evaluates each stored attribute against the context and sets the result on the output
		/// item under the attribute's name. It then calls output.CQ(input) and passes the output to
		/// context.q together with fye.
		/// </summary>
		public static void UP(NgV alias, utw context) {
			NZZ input = context.l(), output = context.j(); 
			uNF keys = tQr.Gk< string, uVw>(alias.V); 
			while(keys.Zw()) {
				string key = ( string) keys.JZ(); 
				uVw value = alias.V.k(key); 
				output.VT(key, value.n(context));
			}
			output.CQ(input); 
			context.q(alias.fye, output, (axt)null, (NZZ)null, (NZZ)null);
		}
		public void CN(NJE writer) {
			if (writer is NJc) 
				WriteCode((NJc)(object)(writer)); 
			else 
				writer.G(CZ());
		}
		protected internal Nmm<string, uVw> V = new Nmm<string, uVw>(); protected internal string fye = ""; private NZs element; private string keywordName = null; public string CZ() {
			string result = keywordName; 
			return result;
		}
		/// <summary>
		/// Lays out args as keyword name, fye, then key/value pairs in V's order. The array needs
		/// room for two slots per key plus the two leading entries, or the loop overruns it.
		/// </summary>
		private void WriteCode(NJc writer) {
			object[] args = new object[V.R() * 2 + 2]; 
			int index = 0; 
			args[index++] = keywordName; 
			args[index++] = fye; 
			uNF keys = tQr.Gk< string, uVw>(V); 
			while(keys.Zw()) {
				string key = ( string) keys.JZ(); 
				string value = V.k(key).ToString();
				args[index++] = key; 
				args[index++] = value;
			}
			writer.R("RSBAliasKeyWord.Exec(");
			NJc target = writer; 
			string typeName = "RSBAliasKeyWord"; 
			object[] ctorArgs = new object[2]; 
			ctorArgs[0] = CZ(); 
			ctorArgs[1] = args; 
			target.n(typeName, ctorArgs).R(", "); 
			writer.D().R(")").S();
		}
		internal static utr Q = new utr("alias", null, null, null, new string[0] {});
	}
	internal sealed class Ngt:NoB, axt {
        /// <summary>
        /// Writes the opening of the feed element. The namespaces map records each prefix already
        /// declared, so that no prefix is declared twice across feedInfo and the first item.
        /// Prefixes declared on feedInfo come first, then the prefixes used in element names. The
        /// start tag is closed only after all of them.
        /// </summary>
        private void WriteFeedHeader(utw context, NZZ item) {
			started = true; 
			buffer.Jg("<?xml version=\"1.0\" encoding=\"UTF-8\"?>"); 
			buffer.Jg("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
			buffer.Jg(""); 
			buffer.Jg("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" "); 
			namespaces.R("rsb", "xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\"");
			buffer.Jg("xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\" "); 
			namespaces.R("x", "xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
			namespaces.R("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");
			if (context != null && feedInfo == null) 
				feedInfo = context.b(); 
			if (feedInfo != null) { 
				feedInfo.Vm("rss:generator", NJI.M("MelmeTro - http://www.melmetro.com"));
				uNo declaredNamespaces = feedInfo.JU(); 
				uNF keys = NJI.cy( declaredNamespaces); 
				while(keys.Zw()) {
					string prefix = ( string) keys.JZ(); 
					string uri = ( string) declaredNamespaces.v(prefix); 
					this.namespaceInfo.i(prefix, uri); 
					if (namespaces.v(prefix) == null) { 
						namespaces.R(prefix, this.namespaceInfo.M); 
						buffer.Jg(" " + this.namespaceInfo.M); 
					}
				}
				WriteNamespaces(feedInfo);
			}
			if (item != null) 
				WriteNamespaces(item);
			buffer.Jg(">");
			if (operationInfo != null) 
				buffer.Jg(operationInfo.j());
			// With feed information available, its fields are written as feed-level elements;
			// otherwise a fixed generator element stands in.
			if (feedInfo != null) { 
				uNc writer= new uNc(namespaces, true, feedInfo); 
				writer.gju = true; 
				writer.L = false; 
				buffer.Jg(writer.x());
			} 
			else 
				buffer.Jg("<generator uri=\"http://www.melmetro.com\" version=\"v2\">" + NJI.M("MelmeTro - http://www.melmetro.com") + "</generator>");
		}
		/// <summary>
		/// For each element name with a prefix, declares that prefix once, skipping rss, using the
		/// URI the item gives for it or a fixed fallback namespace when it gives none. Names
		/// without a colon make sure the x prefix is declared.
		/// </summary>
		private void WriteNamespaces(NZZ item) {
			uNm names = item.Vd(null, false);
			for(int index = 0; index < names.i(); index++) {
				string name = ( string) names.i(index);
				int colon = 0; 
				if ((colon = name.IndexOf(':')) != -1) {
					string prefix = uuc.D(name, 0, colon); 
					if (!prefix.Equals("rss") && namespaces.v(prefix) == null) { 
						string uri = item.CF(prefix); 
						if (uri != null) { 
							this.namespaceInfo.i(prefix, uri); 
							namespaces.R(prefix, this.namespaceInfo.M); 
							buffer.Jg(" " + this.namespaceInfo.M); 
						} 
						else { 
							namespaces.R(prefix, "xmlns:" + prefix + "=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\""); 
							buffer.Jg(" xmlns:" + prefix + "=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
						}
					} 
				} 
				else if (namespaces.v("x") == null) { 
					namespaces.R("x", "xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\""); 
					buffer.Jg(" xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
				}
			}
		}
		/// <summary>
		/// The first item also writes the feed header and contributes its own prefixes to it. Each
		/// item is flushed immediately, so output streams item by item.
		/// </summary>
		public void mV(utw context, NZZ item) {
			if (!started) { 
				WriteFeedHeader(context, item); 
				started = true; 
			} 
			uNc writer= new uNc(namespaces, false, item); 
			writer.gju = true; 
			buffer.Jg(writer.x()); 
			Flush(context);
		}
		/// <summary>
		/// Closing an empty feed still writes a header first, so the output remains a complete feed
		/// element.
		/// </summary>
		public void FF(utw context) {
			if (!started) { 
				WriteFeedHeader(context, null); 
				started = true; 
			}
			buffer.Jg("</feed>\n"); 
			Flush(context);
		}
		/// <summary>
		/// Sends the buffer to T, or to context.gfx when T is null; with neither, the text is
		/// dropped. The buffer is replaced only after a successful write. Any exception is wrapped
		/// in a thD carrying the original message.
		/// </summary>
		private void Flush(utw context) {
			try {
				byte[] data = null; 
				NgK output = T; 
				data = NZJ.c(buffer.ToString());
				if (output == null && context.gfx != null) 
					output = context.gfx; 
				if (output != null) { 
					output.Cm(data); 
					output.Jy(); 
				} 
				buffer = new uuI();
			}
			catch( System.Exception ex) { 
				throw new thD("rsb:atom_repsonse", "Unable to write an ATOM feed to the response stream.The write failed because of the following error." + NZh.W(ex));
			}
		}
		/// <summary>
		/// If nothing has been written yet, the error code is first placed into the feed's title
		/// and description so that it shows in the header. The error code and message are then
		/// added as rsb elements and flushed.
		/// </summary>
		public void UU(utw context, thD error) {
			string message = ""; 
			message += error.R();
			if (!started) { 
				if (context != null && feedInfo == null) 
					feedInfo = context.b();
				if (feedInfo != null) { 
					feedInfo.VT("rss:title", "Error code: " + error.R()); 
					feedInfo.VT("rss:description", "Error : " + error.R());
				}
				WriteFeedHeader(context, null); 
				started = true;
			} 
			buffer.Jg("<rsb:ecode>" + NJI.M(error.Y()) + "</rsb:ecode>"); 
			buffer.Jg("<rsb:emessage>" + NJI.M(message) + "</rsb:emessage>"); 
			Flush(context);
		}
		/// <summary>
		/// Picks the operation information that WriteFeedHeader prints. When context.h.fwp.u() is
		/// not positive it is looked up by the item's _opname value; otherwise it comes from
		/// context.h.fwp.o(). For the information to appear, this must run before the first write.
		/// </summary>
		public void FC(utw context) {
			uaF operation;
			if (feedInfo == null) 
				feedInfo = context.b();
			if (context.h.fwp.u() <= 0) {
				string opName = feedInfo.VN("_opname", false); 
				if (opName != null) 
					operationInfo = ( utE) context.h.V.v(opName); 
			} 
			else { 
				operation = ( uaF) context.h.fwp.o(); 
				if (operation != null) 
					operationInfo = operation.p();
			} 
		}
		private uuI buffer = new uuI(); 
		private bool started = false; 
		private NZZ feedInfo = null; 
		public NgK T = null; 
		public bool d = true; 
		private NJh namespaceInfo = new NJh(); 
		private uNo namespaces = new uNo(); 
		private utE operationInfo = null;
	}
    internal class Nga:thD {
		internal NZs k; 
		private static string FormatLocation(NZs node) { 
			string location = ""; 
			string result;
			if (node != null && node.q != null && node.q.gcv != null) { 
				object[] parts = new object[4]{ "\n File: ", NJI.W(node.q.gcv), "\n Line: ", node.gdd - node.q.gct}; 
				location = string.Concat(parts); 
			} 
			result = location; 
			return result; 
		}
		internal string I = ""; 
		internal int X = 0; 
		internal Nga(string code, string message, NZs node) : base(code, message, FormatLocation(node)) { 
			if (node != null && node.q != null) { 
				this.I = NJI.W(node.q.gcv); 
				X = node.gdd - node.q.gct;
			} 
			k = node;
		}
	}
    internal sealed class NgN:Nga {
		public NgN(NZs node) : base("rsb:break", "rsb:break can only be used within a loop or call.", node) {
		}
	}
	internal sealed class Ngu : NoZ {
		/// <summary>
		/// Rejects any attribute at construction time, so a misused break fails when the script is
		/// loaded rather than when it runs.
		/// </summary>
		public Ngu(NZs node) {
			element = node; 
			keywordName = k.W(node);
			if (node.t != null && node.t.i() > 0) 
				throw new Nga(CZ(), CZ() + " should not have any attributes.", element);
		}
		/// <summary>
		/// Always throws NgN, with the pairing call to context.t in the finally block.
		/// </summary>
		public void CK(utw context) {
			context.Ho(element.gdd); 
			context.p(this);
			try { 
				throw new NgN(element); 
			} 
			finally { 
				context.t((NoZ)this); 
			}
		}
		public string CZ() {
			string result = keywordName; 
			return result;
		}
		public void CN(NJE writer) {
			if (writer is NJc) 
				WriteCode((NJc)(object)(writer)); 
			else 
				writer.G(CZ());
		}
		/// <summary>
		/// Writes the element's location when one is known, then a throw statement.
		/// </summary>
		private void WriteCode(NJc writer) {
			if (element != null) 
				writer.Y(element).j();
			writer.R("throw new RSBBreakException(null)").S();
		}
		private NZs element; private string keywordName = null; internal static utr k = new utr("break", "rsb:break", "api:break", "arc:break", new string[0]);
	}
    internal sealed class Ngc : NgE {
		public Ngc(string baseUrl) {
			prefix = baseUrl;
		}
		/// <summary>
		/// The suffix is joined to the base URL only when UP runs, so it can change between calls.
		/// </summary>
		public void CX(string value) {
			suffix = value;
		}
		/// <summary>
		/// Memory-cache URLs are looked up in context.gfq by the full URL. Disk-cache URLs open a
		/// uVQ at the path that follows the disk prefix. Any other URL, or a lookup that returns
		/// null, raises thD.
		/// </summary>
		public void UP(utw context, bool flag) {
			url = prefix + suffix; 
			uVQ cache = null; 
			uNm rows = null; 
			string path = ""; 
			int mode = 0; 
			if (url.IndexOf("rsbcache://local/mem/") != -1) {
				rows = ( uNm) context.gfq.v(url);
			} else if ( url.IndexOf("rsbcache://local/disk/") != -1) { 
				path = uuc.c(url, "rsbcache://local/disk/".Length); 
				mode = uVQ.E; 
				cache = new uVQ(( string) context.gga.o(), NJI.cW(path)); 
				cache.G = NJI.cW(path); 
				cache.gef = mode; 
				cache.C = uVQ.X; 
				cache.o(context); 
				rows = cache.k();
			} else 
				throw new thD("rsb:saved_feed", "The URL specified '" + url + "', is not a valid MelmeTro saved feed URL."); 
			if (rows != null) {
				// The first row is copied into context.M(). Each later row is copied into
				// context.aj() after next.CB("*") and handed to context.Hp. An empty list leaves
				// the context unchanged.
				if (rows.i() > 0) { 
					NZZ first = context.M();
					NZZ next = context.aj();
					first.Vw(( NZZ) rows.D(0), true);
					for(int index = 1; index < rows.i(); index++) { 
						NZZ row = ( NZZ) rows.D(index);
						next.CB("*");
						next.Vw(row, true);
						context.Hp(next);
					}
				}
			} else
				throw new thD("rsb:saved_feed", "The feed '" + url + "' is not one of the saved feeds.");
		}
		/// <summary>
		/// Cached calls carry no operation information, so this always throws.
		/// </summary>
		public utE Cd(utw context) {
			throw new thD("info_not_available", "Info is not available for cached calls.");
		}
		private string url; private string suffix = ""; private string prefix = "";
	}
}
