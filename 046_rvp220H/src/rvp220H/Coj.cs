/*
 * Writes an OData EDMX metadata document item by item. The header is written on first use, and
 * each entity type or action body goes straight into fni. EntitySet, Singleton and function
 * entries build up in containerXml, associations in associationsXml, and association sets in
 * associationSetsXml. RG then writes the buffered parts and closes the document, so it must come
 * after every kN. The version is chosen by comparing fng with fmz and j: at or above fmz the 4.0
 * form is used, when it equals j the 3.0 form, and otherwise the 2.0 form.
 */
using System;
namespace rvp220H{
	internal sealed class Coj:Col{
		private bool started = false;
		public CoY G = null;
		private CZM headerItem = null;
		private string containerXml = "";
		private string associationsXml = "";
		private string associationSetsXml = "";
		public Coj(){}
		/// <summary>
		/// Associations are written before the EntityContainer. The container gets the
		/// IsDefaultEntityContainer flag only below fmz, and its association sets only when fng
		/// equals j.
		/// </summary>
		public override void RG(IlQ f){
			if(!started)WriteHeader(f);
			if(!ShP.wL(associationsXml))fni.sw(Col.Q + associationsXml);
			fni.sw(Col.Q + "<EntityContainer Name=\""+l+"\"");
			if(fng < fmz)fni.sw(" m:IsDefaultEntityContainer=\"true\"");
			fni.sw(">\r\n");
			fni.sw(containerXml);
			if(j == fng)fni.sw(associationSetsXml);
			fni.sw(Col.Q + "</EntityContainer>\r\n");
			fni.sw(fnc + "</Schema>\r\n");
			fni.sw(M + "</edmx:DataServices>\r\n</edmx:Edmx>\r\n");
			RE(f);
		}
		/// <summary>
		/// Items typed as singleton become Singletons only when fng is above j; otherwise they are
		/// written as ordinary entity sets.
		/// </summary>
		public override void kN(IlQ f, CZM g){
			if(!started) WriteHeader(f);
			string t = g.I("odata:type");
			if(null != t && t.Equals("action")) WriteAction(f,g);
			else if(null != t && t.Equals("singleton") && fng > j) WriteEntity(f,g,true);
			else WriteEntity(f,g,false);
		}
		protected internal override void NN(IlQ f, SFC g){
			IlP k = Ier.o();
			k.R().T();
		}
		private void WriteHeader(IlQ f){
			// started is set before the write, so a failed header is reported once through Na and
			// not retried on the next item.
			started = true;
			try{
				if(null == headerItem)headerItem = f.b();
				if(null != f.V(""))f.V("").ck("Content-Type","application/xml;charset=utf-8");
				// When l is null or empty, the schema namespace falls back to a fixed default;
				// every later type reference is prefixed with l.
				if(null == this.l || this.l.Length <= 0) this.l = "MelmeTroDB";
				if(fng >= fmz)fni.sw("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<edmx:Edmx Version=\"4.0\" xmlns:edmx=\"http://docs.oasis-open.org/odata/ns/edmx\">\r\n  <edmx:DataServices>\r\n    <Schema Namespace=\""+this.l+"\" xmlns=\"http://docs.oasis-open.org/odata/ns/edm\">\r\n");
				else if(fng == j)fni.sw("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<edmx:Edmx Version=\"1.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2007/06/edmx\">\r\n  <edmx:DataServices m:DataServiceVersion=\"3.0\" m:MaxDataServiceVersion=\"3.0\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n    <Schema Namespace=\""+this.l+"\" xmlns=\"http://schemas.microsoft.com/ado/2009/11/edm\">\r\n");
				else fni.sw("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n<edmx:Edmx Version=\"1.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2007/06/edmx\">\r\n    <edmx:DataServices xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" m:DataServiceVersion=\"2.0\">\r\n        <Schema Namespace=\""+this.l+"\" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" xmlns=\"http://schemas.microsoft.com/ado/2007/05/edm\">\r\n");
			}
			catch(SFC e){
				Na(f,e);
			}
		}
		/// <summary>
		/// Maps a column type to an Edm type by matching the trimmed, lower-cased name. A key
		/// column forces Nullable false whatever isnullable says. When Ctt.D(size) holds, MaxLength
		/// becomes Max.
		/// </summary>
		private string PropertyXml(string name, string type, string size, string iskey, string isnullable){
			string ssize = Ctt.D(size) ? "Max" : size;
			string nullable = isnullable.ToLower();
			if(iskey.ToLower().Equals("true"))nullable = "false";
			string buffer = "\t<Property Name=\"" + name + "\" Type=\"";
			string statetype = type.ToLower().Trim();
			// Order matters here. At fmz or above, exactly "date" gives Edm.Date and any other
			// date-prefixed type such as "datetime" gives Edm.DateTimeOffset. Below fmz, every
			// date-prefixed type gives Edm.DateTime.
			if(fng >= fmz && statetype.Equals("date"))buffer = buffer+"Edm.Date" + "\" Nullable=\"" + nullable + "\"";
			else if(statetype.StartsWith("date") || statetype.StartsWith("datetime")){
				buffer += "Edm.DateTime";
				if(fng >= fmz)buffer += "Offset";
				buffer = buffer+"\" Nullable=\"" + nullable + "\"";
			}
			else if(statetype.Equals("time")){
				buffer += "Edm.Time";
				if(fng >= fmz)buffer += "OfDay";
				buffer = buffer+"\" Nullable=\"" + nullable + "\"";
			}
			else if(statetype.StartsWith("int64") || statetype.StartsWith("long"))buffer = buffer+"Edm.Int64" + "\" Nullable=\"" + nullable + "\"";
			else if(statetype.StartsWith("int") || statetype.StartsWith("integer"))buffer = buffer+"Edm.Int32" + "\" Nullable=\"" + nullable + "\"";
			else if(statetype.StartsWith("double"))buffer = buffer+"Edm.Double" + "\" Nullable=\"" + nullable + "\"";
			else if(statetype.StartsWith("bool") || statetype.StartsWith("boolean"))buffer = buffer+"Edm.Boolean" + "\" Nullable=\"" + nullable + "\"";
			else if(statetype.StartsWith("decimal"))buffer = buffer+"Edm.Decimal" + "\" Nullable=\"" + nullable + "\"";
			else if(statetype.EndsWith("binary")){
				buffer = buffer+"Edm.Binary" + "\" Nullable=\"" + nullable + "\" MaxLength=\"" + ssize + "\" ";
				if(fng < fmz)buffer += "FixedLength=\"false\" ";
			}
			else if(statetype.EndsWith("guid"))buffer = buffer+"Edm.Guid" + "\" Nullable=\"" + nullable + "\"";
			else {
				buffer = buffer+"Edm.String" + "\" Nullable=\"" + nullable + "\" MaxLength=\"" + ssize + "\" ";
				if(fng < fmz)buffer += "FixedLength=\"false\" ";
			}
			buffer += "/>\r\n";
			string xmlstring = buffer;
			return xmlstring;
		}
		private void WriteEntity(IlQ f, CZM g, bool singleton){
			// Column metadata lives in parallel lists: entry i of iskey, isnullable, cdatatype,
			// csize and relationships describes column i. With no cname list, the item writes
			// nothing.
			ICl columns = g.cU("odata:cname",false);
			string table = g.I("odata:table");
			string entity = "";
			string keys = "";
			string properties = "";
			string navigations = "";
			ICS<Ctd> relationships = null;
			if(null == columns)	return;
			this.containerXml += Col.G +"<" + (singleton ? "Singleton" : "EntitySet") + " Name=\"" + table + "\" " + (singleton ? "Type" : "EntityType") + "=\""+this.l+"."+table+"\" />\r\n";
			for(int i = 0; i < columns.l(); i++){
				string column = Ctt.OH((string)columns.I(i));
				string pkey = (string)g.cU("odata:iskey",false).q(i);
				string isnullable = (string)g.cU("odata:isnullable",false).q(i);
				string datatype = (string)g.cU("odata:cdatatype",false).q(i);
				string size = (string)g.cU("odata:csize",false).q(i);
				string relations = (string)g.cU("odata:relationships",false).q(i);
				if(pkey.ToLower().Equals("true"))keys += fnd + "<PropertyRef Name=\"" + column + "\" />\r\n";
				properties += PropertyXml(column, datatype, size, pkey, isnullable);
				if(!ShP.wL(relations)){
					relationships = Ctd.l(relations);
					if(null != relationships){
						// The index j feeds the trailing j+1 in names, so the first relationship
						// of table Orders named Customer gets the suffix _Orders_Customer_1 in
						// both the navigation property and the association.
						for(int j = 0; j < relationships.u(); j++)navigations += NavigationPropertyXml(relationships.q(j),table,j);
					}
				}
			}
			if(null != relationships && fng < fmz){
				for(int i = 0; i < relationships.u(); i++)associationsXml += AssociationXml(relationships.q(i),table,i);
			}
			entity = Col.Q + "<EntityType Name=\"" + table + "\">\r\n";
			entity = entity + Col.G + "<Key>\r\n";
			entity += keys;
			entity = entity + Col.G + "</Key>\r\n";
			entity += properties;
			entity += navigations;
			entity = entity + Col.Q + "</EntityType>\r\n";
			fni.sw(entity);
			RE(f);
		}
		private string AssociationXml(Ctd d,string tblname, int j){
			// Builds the association name with the same formula as NavigationPropertyXml, so its
			// Relationship attribute and role names match. Its AssociationSet is also added to
			// associationSetsXml for RG.
			string nvp = this.l + "_" + tblname + "_" + d.F + "_" + (j+1);
			string multiplicity = "0..1";
			string othermultiplicity = "*";
			// An flu of 0 puts "*" on the related end and "0..1" on this table's end; any other
			// value reverses them.
			if(null != d && 0 == d.flu){
				multiplicity = "*";
				othermultiplicity = "0..1";
			}
			ICu xmlstring = new ICu("<Association Name=\"").sw(nvp).sw("\">");
			xmlstring.sw("<End Type=\"").sw(this.l + "." + d.J).sw("\" Role=\"").sw(d.J + "_" + tblname).sw("\" Multiplicity=\"").sw(multiplicity).sw("\" />");
			xmlstring.sw("<End Type=\"").sw(this.l + "." + tblname).sw("\" Role=\"").sw(tblname + "_" + d.J).sw("\" Multiplicity=\"").sw(othermultiplicity).sw("\" />");
			xmlstring.sw("</Association>");
			string name = tblname + "_" + d.F + "_" + d.J + "_" + (j+1);
			ICu asstring = new ICu(Col.G).sw("<AssociationSet Name=\"").sw(name).sw("\" Association=\"").sw(this.l + "." + nvp).sw("\">\r\n");
			asstring.sw(fnd).sw("<End Role=\"").sw(d.J + "_" + tblname).sw("\" EntitySet=\"").sw(d.J).sw("\" />\r\n");
			asstring.sw(fnd).sw("<End Role=\"").sw(tblname + "_" + d.J).sw("\" EntitySet=\"").sw(tblname).sw("\" />\r\n");
			asstring.sw(Col.G).sw("</AssociationSet>\r\n");
			this.associationSetsXml += asstring.ToString(); 
			string npv = xmlstring.ToString();
			return npv;
		}
		private string NavigationPropertyXml(Ctd d,string tblname, int j){
			ICu xmlstring = new ICu("<NavigationProperty Name=\"").sw(d.F).sw("\" ");
			if(fng >= fmz){
				string type = this.l + "." + d.J;
				// In the fmz form, an flu of 0 makes the navigation type a Collection, matching
				// the "*" multiplicity of the older association form.
				if(0 == d.flu)type = "Collection(" + type + ")";
				xmlstring.sw("Type=\"").sw(type).sw("\"/>");
			}
			else {
				string nvp = this.l + "_" + tblname + "_" + d.F + "_" + (j+1);
				xmlstring.sw("Relationship=\"").sw(this.l + "." + nvp).sw("\" ");
				xmlstring.sw("ToRole=\"").sw(d.J + "_" + tblname).sw("\" ");
				xmlstring.sw("FromRole=\"").sw(tblname + "_" + d.J).sw("\"/>");
			}
			string s = xmlstring.ToString();
			return s;
		}
		/// <summary>
		/// Parameters with an input mode become Edm.String Parameter elements. Parameters with an
		/// output mode become string properties of a ComplexType named after the action plus
		/// Output. Any other mode is ignored.
		/// </summary>
		private void WriteAction(IlQ f,CZM g){
			ICl names = g.cU("odata:pname",false);
			string name = g.I("odata:action");
			if(null == names)return;
			ICl outputs = new ICl();
			ICu input = new ICu();
			for(int i = 0;i<names.l();++i){
				string var = (string)names.I(i);
				string req = (string)g.cU("odata:prequired",false).q(i);
				string mode = (string)g.cU("odata:pmode",false).q(i);
				if(ICY.b(mode,"input")){
					input.sw(fnd+"<Parameter Name=\"" + var + "\" Type=\"Edm.String\" ");
					if(fng < 4)input.sw("Mode=\"In\" ");
					if(null != req && ICY.b(req,"true"))input.sw("Nullable=\"false\" ");
					input.sw("/>\r\n");
				}
				else if(ICY.b(mode,"output")){
					outputs.Add(var);
				}
			}
			if(outputs.l() > 0){
				ICu output = new ICu(Col.G + "<ComplexType Name=\"" + name + "Output\">\r\n");
				for(int i = 0;i<outputs.l();++i)
					output.sw(fnd+"<Property Name=\"" + (string)outputs.I(i) + "\" Type=\"Edm.String\"/>\r\n");
				output.sw(Col.G + "</ComplexType>\r\n");
				fni.sw(output.ToString());
			}
			// Below 4, the parameters and return type sit inside the container entry named by e().
			// From 4 up, the container entry only references a separate unbound Action written to
			// fni.
			if(fng < 4){
				this.containerXml += Col.G+"<" + this.e() + " Name=\"" + name + "\" ";
				if(outputs.l() > 0)this.containerXml += "ReturnType=\"Collection(" + this.l + "." + name + "Output)\"";
				this.containerXml += ">\r\n";
				this.containerXml += fnd+input.ToString();
				this.containerXml += Col.G+"</" + this.e() + ">\r\n";
			}
			else {
				this.containerXml += Col.G+"<" + this.e() + " Name=\"" + name + "\" Action=\"" + this.l+"."+name + "\" />\r\n";
				ICu xml = new ICu();
				xml.sw(Col.G+"<Action Name=\"" + name + "\" IsBound=\"false\">\r\n");
				xml.sw(input.ToString());
				if(outputs.l() > 0)xml.sw(fnd+"<ReturnType Type=\"Collection(" + this.l + "." + name + "Output)\" />\r\n");
				xml.sw(Col.G+"</Action>\r\n");
				fni.sw(xml.ToString());
			}
		}
	}
}
