/*
 * Builds request text and result values for a key-based get and a criteria-based list, and also
 * supports metadata loading and table listing. GetByKeyRequest and GetListRequest take their
 * settings in rE, format a request body from fixed templates in hE, and collect response values
 * through their kC, PM and kP overrides. MetadataService supplies the address, folder, connection
 * objects and logging that MetadataHandler.Load calls back for. TableLister runs that load, sorts
 * operation definitions by name into list, get-by-key, create, delete and update maps, and writes
 * a table for each listable type plus a view for each repeated member.
 */
using System;

namespace dpp220Y {
	/// <summary>
	/// Holds format strings only, and the private constructor keeps it from being created.
	/// ContextTemplate wraps {0}, the concatenated inner lines, in the context element.
	/// </summary>
	internal class RequestContextBuilder {
		private RequestContextBuilder() {
		}
		public static string ContextTemplate="  <context xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:s=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Security\">\n{0}  </context>";
		public static string CultureNameTemplate="    <a:CultureName>{0}</a:CultureName>\r\n";
		public static string CurrencyTypeTemplate="    <a:CurrencyType>{0}</a:CurrencyType>\r\n";
		public static string OrganizationKeyTemplate="    <a:OrganizationKey i:type=\"a:CompanyKey\">\r\n      <a:Id>{0}</a:Id>\r\n    </a:OrganizationKey>\r\n";
		public static string RoleKeyTemplate="    <a:RoleKey i:type=\"s:RoleKey\">\r\n      <s:Id>{0}</s:Id>\r\n    </a:RoleKey>\r\n";
		public static string AlternateCurrencyTypeTemplate="    <a:CurrencyType>{0}</a:CurrencyType>\r\n";
		}
	internal class GetByKeyRequest:vdg, RT {
		private string id;
		private string subKey;
		private string subId;
		private string context;
		private bool isItemKey;
		public string Qy(){
			string doNotWrite=null;
			return doNotWrite;
		}
		/// <summary>
		/// Context and id are required and are checked before p and v run, so a missing value
		/// throws UM before any further setup. ResponseOnly and isItemkey fall back to false.
		/// subrepeatpath reaches build.a only when nonempty, and build.w then receives n and
		/// repeatpath.
		/// </summary>
		public void rE(lJZ properties){
			id = properties.dh("id");
			subKey = properties.dh("subkey");
			subId = properties.dh("subid");
			cuz = bT.la(properties.dh("ResponseOnly"),false);
			isItemKey = bT.la(properties.dh("isItemkey"),false);
			this.context = properties.dh("context");
			if(bT.EV(this.context)){
				throw new UM("Context is null or empty.");
			}
			if(bT.EV(id)){
				throw new UM("Id is null or empty");
			}
			p(properties);
			this.v();
			Od build =new Od(properties);
			build.D(true);
			if(!bT.EV(properties.dh("subrepeatpath"))){
				build.a(properties.dh("subrepeatpath"));
			}
			build.w(n,properties.dh("repeatpath"));
		}
		/// <summary>
		/// Writes one of three templates into c, with placeholders {0}=T, {1}=id, {2}=context and,
		/// in the two key templates, {3}=internalUrl. internalUrl stays empty unless both subKey
		/// and subId are set. SimpleTemplate has no {3}, so a sub key is dropped when neither the
		/// item-key nor the VendorKey case applies.
		/// </summary>
		protected internal override void hE() {
			string internalUrl="";
			if (!bT.EV(subKey)&&!bT.EV(subId)) {
				internalUrl=string.Format(vdg.A,subKey,subId);
			}
			// The item-key case is tested first, so it takes precedence over the VendorKey check.
			if (isItemKey) {
				this.c=bT.Vy(ItemKeyTemplate, new string[] { T,id,context,internalUrl });
			}else if(subKey!=null && lIv.B(subKey,"VendorKey")){
				c=string.Format(KeyTemplate,T,id,context,internalUrl);
			} else {
				this.c=string.Format(SimpleTemplate, T, id,context);
			}
		}
		/// <summary>
		/// Writes each child of parentNode.f(0) through WriteElement. Then, for each flag that is
		/// set, it stores the raw text of n between one opening and closing tag as a single value,
		/// and finally calls O.Pu().
		/// </summary>
		protected internal override void hM() {
			vds currContainer = parentNode.f(0);
			int count=currContainer.Y().v();
			for(int currContainerIndex=0;currContainerIndex<count;currContainerIndex++){
				WriteElement("",currContainer.f(currContainerIndex),currContainer.e(currContainerIndex));
			}
			if(N){
				// Adding 9, the length of <a:Lines>, puts startIndex just past the opening tag.
				// The blocks below do the same with 17 for <a:Distributions> and 14 for
				// <a:Quantities>.
				int startIndex=n.IndexOf("<a:Lines>")+9;
				int endIndex=n.IndexOf("</a:Lines>");
				if(!(startIndex==-1||endIndex==-1) && endIndex>startIndex){
					// The key is T plus LineAggregate; for example, T "SalesInvoice" gives
					// "SalesInvoiceLineAggregate".
					this.O.bb(this.T+"LineAggregate", lIv.f(n,startIndex,endIndex));
				}
			}
			if(cux){
				int startIndex=n.IndexOf("<a:Distributions>")+17;
				int endIndex=n.IndexOf("</a:Distributions>");
				if(!(startIndex==-1||endIndex==-1) && endIndex>startIndex){
					this.O.bb(T+"Distributions",lIv.f(n,startIndex,endIndex));
				}
			}
			if(C){
				int startIndex=n.IndexOf("<a:Quantities>")+14;
				int endIndex=n.IndexOf("</a:Quantities>");
				if(!(startIndex==-1||endIndex==-1) && endIndex>startIndex){
					this.O.bb(this.T+"Quantities",lIv.f(n,startIndex,endIndex));
				}
			}
			this.O.Pu();
		}
		/// <summary>
		/// Flattens a node into '_'-joined column names, where the node part is O plus its index
		/// when nonzero; for example, O "Line" at index 2 gives "Line2". Each I() entry is written
		/// as colName_entry with the matching R() value cut after its first ':', so "a:CompanyKey"
		/// gives "CompanyKey". A node without children writes cvb, and children recurse with the
		/// name and '_' as prefix, giving keys like "Key_Id".
		/// </summary>
		private void WriteElement(string output, vds currContainer, int index) {
			string colName=currContainer.O + (index==0?"":index.ToString());
			lMs properties=currContainer.I();
			lMs names=currContainer.R();
			int propertyIndex=0;
			while(propertyIndex<properties.v()){
				string prop=(string)properties.g(propertyIndex);
				string name=(string)names.g(propertyIndex);
				int colonIndex=name.IndexOf(":");
				if(colonIndex!=-1){
					name=lIv.K(name,colonIndex + 1);
				}
				this.O.bb(output+colName + "_" + prop,name);
				propertyIndex++;
			}
			int childrenCount=currContainer.Y().v();
			if(childrenCount==0){
				this.O.bb(output+colName,currContainer.cvb);
			}
			for(int childIndex=0;childIndex<childrenCount;childIndex++){
				WriteElement(output+colName+"_",currContainer.f(childIndex),currContainer.e(childIndex));
			}
		}
		protected internal override void PM(string value) {
			currContainer.m(value);
		}
		/// <summary>
		/// Each non-self element gets a new node holding every pair from cuy. The node is attached
		/// under parentNode when there is one and then becomes parentNode, so nesting in the
		/// response becomes nesting of nodes.
		/// </summary>
		protected internal  override void kC(string name,bool self) {
			if (self) {
				return;
			}
			currContainer=new vds(name);
			int count=cuy.p();
			for(int containerIndex=0;containerIndex<count;containerIndex++){
				string key=cuy.U(containerIndex);
				string value=cuy.p(containerIndex);
				currContainer.p(key,value);
			}
			if(parentNode!=null){
				parentNode.s(currContainer);
				currContainer.x(parentNode);
			}
			parentNode=currContainer;
		}
		/// <summary>
		/// Moves both references back to currContainer.U(). When that is null they stay put,
		/// leaving the outermost node in parentNode for hM.
		/// </summary>
		protected internal override void kP(string name,bool self) {
			if (self) {
				return;
			}
			if(currContainer.U()!=null){
				parentNode=currContainer.U();
				currContainer=parentNode;
			}
		}
		protected internal vds parentNode=null;
		private vds currContainer=null;
		public GetByKeyRequest() {
		}
		private static string SimpleTemplate="<Get{0}ByKey xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\r\n{1}{2}</Get{0}ByKey>";
		private static string KeyTemplate="<Get{0}ByKey xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\r\n  <key xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n    <a:Id>{1}</a:Id>\r\n{3}  </key>\r\n{2}</Get{0}ByKey>";
		private static string ItemKeyTemplate="<Get{0}ByKey xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\r\n  <key xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n    <a:ItemKey>\r\n      <a:Id>{1}</a:Id>\r\n    </a:ItemKey>\r\n    {3}  </key>\r\n  {2}\r\n</Get{0}ByKey>";
		}
	internal class GetListRequest:vdg, RT {
		private string criteria;
		private string context;
		public string Qy(){
			string doNotWrite=null;
			return doNotWrite;
		}
		/// <summary>
		/// Criteria and context are both required, checked in that order before p and Y run.
		/// </summary>
		public void rE(lJZ properties){
			this.criteria = properties.dh("criteria");
			if(bT.EV(this.criteria)){
				throw new UM("Criteria is null or empty.");
			}
			this.context = properties.dh("context");
			if(bT.EV(this.context)){
				throw new UM("Context is null or empty.");
			}
			p(properties);
			Y();
			Od build = new Od(properties);
			build.D(true);
			build.w(n,properties.dh("repeatpath"));
		}
		/// <summary>
		/// T names the Get{0}List element, and criteria and context are placed back to back inside
		/// it.
		/// </summary>
		protected internal override void hE() {
			base.c=string.Format(ListTemplate,base.T,this.criteria,this.context);
		}
		/// <summary>
		/// depth counts open non-self elements. Names ending in ListResult or ListResponse never
		/// join the path, and any other element at depth 3 resets the path to empty. Deeper
		/// elements extend the path with '_', so Key and then Id give "Key_Id".
		/// </summary>
		protected internal override void kC(string name,bool self) {
			if (self) {
				return;
			}
			depth++;
			if (!name.EndsWith("ListResult") && !name.EndsWith("ListResponse")) {
				if (depth==3) {
					currentPath="";
				}
				else if(this.currentPath.Equals("")){
					currentPath=name;
				} else {
					currentPath=currentPath + "_"+name;
				}
			}
		}
		/// <summary>
		/// Closing an element at depth 3 calls O.Pu(). Closing a deeper one removes its name from
		/// the path, so closing Id turns "Key_Id" into "Key", and a path equal to the name becomes
		/// empty.
		/// </summary>
		protected internal  override void kP(string name,bool self) {
			if (self) {
				return;
			}
			if(depth==3){
				this.O.Pu();
			} else {
				if(this.currentPath.Equals(name)){
					currentPath="";
				}else{
					currentPath=this.currentPath.Replace("_"+name, "");
				}
			}
			depth--;
		}
		/// <summary>
		/// Each text value goes to O.bb under the path built by kC.
		/// </summary>
		protected internal override void PM(string value) {
			this.O.bb(this.currentPath,value);
		}
		private string currentPath="";
		private int depth=0;
		public GetListRequest() {
		}
		private static string ListTemplate="<Get{0}List xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">{1}{2}</Get{0}List>";
	}
	internal class MetadataService:vdg, vdv {
		public void Initialize(lJZ context, lFy properties) {
			try {
				this.properties = properties;
				this.context = context;
				this.url = properties.Cr("url");
				this.folder = properties.Cr("_metadatafolder");
				this.writeFilesToDisk=bT.la(properties.Cr("_writefilestodisk"),writeFilesToDisk);
				if (!bT.EV(url) && !this.url.EndsWith("/")) {
					this.url += "/";
				}
				MetadataHandler handler= new MetadataHandler();
				handler.Load(context, this, true);
			}catch (System.Exception exception) {
				this.PE(exception);
				throw new HE("500",bT.cO(exception));
			}
		}
		/// <summary>
		/// Each call returns a new vw built from the stored properties, with u("NONE") applied.
		/// </summary>
		public vw hh() {
			vw httpBuilder=new vw(this.properties);
			httpBuilder.u("NONE");
			vw httpConnection=httpBuilder;
			return httpConnection;
		}
		/// <summary>
		/// Cuts an import address at the index just past the last '/', then again past the last
		/// lMg.K() if that text occurs after the first character. Load uses the result both to look
		/// for an existing copy and to name a new one.
		/// </summary>
		public string PX(string fileName) {
			fileName=lIv.K(fileName,fileName.LastIndexOf('/') + 1);
			string url;
			if (fileName.IndexOf(lMg.K()) > 0) {
				fileName=lIv.K(fileName, fileName.LastIndexOf(lMg.K()) + 1);
			}
			url=fileName;
			return url;
		}
		public string hP() {
			string folder=this.folder;
			return folder;
		}
		/// <summary>
		/// A value cached on the connection under __MetaDataUrl is returned first. Otherwise the
		/// fixed service page under url is fetched, the pattern is applied, and a nonempty
		/// matcher.U(1) is cached and returned. Any exception is swallowed, and the fixed wsdl path
		/// under url is returned instead.
		/// </summary>
		public string hG() {
			try{
				if (bT.EV(context.dh("")) && bT.EV(context.dh(""))) {
					cg connection =(cg)context.du("connection");
					if (!bT.EV(connection.Jd("__MetaDataUrl"))) {
						return connection.Jd("__MetaDataUrl");
					}
					la helper=new la();
					vw builder=new vw(context.PE());
					builder.lg(this.url+"Dynamics/GPService");
					lg response=new lg(builder);
					string page=helper.c(response);
					bw pattern=new bw("svcutil.exe <A HREF=\"(.*?)\"",4);
					Ua matcher=pattern.c(page);
					string baseUrl=matcher.U(1);
					if (!bT.EV(baseUrl)) {
						connection.Ly("__MetaDataUrl",baseUrl);
						return baseUrl;
					}
				}
			}catch (System.Exception) {
			}
			return this.url+"Metadata/WCF/Full/schemas.microsoft.com.dynamics.gp.2010.01.wsdl";
		}
		/// <summary>
		/// GetTypeMap and GetDefinitions use this same literal, so they read what Load cached under
		/// hC().
		/// </summary>
		public string hC() {
			string file="schemas.microsoft.com.dynamics.gp.2010.01.wsdl";
			return file;
		}
		public bool hX() {
			bool doNotWrite=writeFilesToDisk;
			return doNotWrite;
		}
		public static lPs<string,vdX> GetTypeMap() {
			lPs<string,vdX> schemaToTypeMap=vdU.Cw("schemas.microsoft.com.dynamics.gp.2010.01.wsdl");
			return schemaToTypeMap;
		}
		public static lMK<vdH> GetDefinitions() {
			lMK<vdH> schemaHandler=MetadataHandler.GetDefinitions("schemas.microsoft.com.dynamics.gp.2010.01.wsdl");
			return schemaHandler;
		}
		/// <summary>
		/// This is always 0, which makes Load accept any nonzero number of local .xsd files.
		/// </summary>
		public int hd() {
			int count=0;
			return count;
		}
		/// <summary>
		/// Writes only when logfile is set and verbosity, with 1 as the fallback, is at least 5.
		/// Errors while logging are swallowed, so callers go on to throw their own exception.
		/// </summary>
		public void PE(System.Exception exception) {
			try {
				string logFile=properties.Cr("logfile");
				int verbosity=bT.lh(properties.Cr("verbosity"),1);
				if (!bT.EV(logFile) && verbosity >= 5) {
					Hd.e(logFile).t(verbosity,bT.cq(exception));
				}
			} catch (System.Exception) {
			}
		}
		private lJZ context=null;
		private lFy properties = null;
		private string url="";
		private string folder="";
		private bool writeFilesToDisk=false;
		public MetadataService() {
		}
		}
	internal class TableLister:RT {
		private string schemaName;
		private string catalogName;
		/// <summary>
		/// Reads table types, requires url and loads metadata. It then makes two passes: over
		/// definitions to fill the operation maps, then over complex types to write tables. The
		/// first pass must finish first because GetTableType and WriteTable read those maps.
		/// </summary>
		public void rE(lJZ d) {
			string url =d.dh("url");
			this.ReadTableTypes(d.PE());
			if (bT.EV(url)){
				throw new UM("You must provide a url to list tables.");
			}
			cg hconnection=(cg) d.du("CONNECTION");
			schemaName = hconnection.iN();
			catalogName = hconnection.iL();
			MetadataService metadataService =new MetadataService();
			metadataService.Initialize(d, d.PE());
			lPs<string,vdX> complexTypes = MetadataService.GetTypeMap();
			lMK<vdH> definitions = MetadataService.GetDefinitions();
			foreach (vdH definition in definitions) {
				string elementContent=definition.x;
				// The offsets 17 and 13 equal the lengths of the Create, Delete and Update
				// prefixes tested here and of the _InputMessage suffix. A name made of a prefix,
				// Customer and that suffix therefore yields the key Customer.
				if (elementContent.StartsWith("DynamicsGP_Get") && elementContent.EndsWith("List_OutputMessage")) {
					AddOperationPath(definition,complexTypes,listOperations);
				}else if (elementContent.StartsWith("DynamicsGP_Get") && elementContent.EndsWith("ByKey_OutputMessage")) {
					AddOperationPath(definition,complexTypes,getByKeyOperations);
				} else if (elementContent.StartsWith("DynamicsGP_Create") && elementContent.EndsWith("_InputMessage")) {
					insertable.g(lIv.f(elementContent, 17, elementContent.Length - 13), "");
				}else if (elementContent.StartsWith("DynamicsGP_Delete") && elementContent.EndsWith("_InputMessage")) {
					deletable.g(lIv.f(elementContent, 17, elementContent.Length - 13), "");
				}else if(elementContent.StartsWith("DynamicsGP_Update") && elementContent.EndsWith("_InputMessage")){
					updatable.g(lIv.f(elementContent, 17, elementContent.Length - 13),"");
				}
			}
			lMc schemaNames = complexTypes.q();
			while (schemaNames.Gh()) {
				string schemaKey = (string)schemaNames.GG();
				vdX element = complexTypes.w(schemaKey);
				// Only types with a Get{name}List operation become tables.
				if(listOperations.ContainsKey("Get"+element.g+"List")) {
					// summaryList needs both a Get{name}ByKey operation and a {name}Summary type,
					// and only then is the get-by-key path passed on.
					bool summaryList = getByKeyOperations.ContainsKey("Get"+element.g+"ByKey") && complexTypes.ContainsKey("http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP:" + element.g + "Summary");
					string tableType = GetTableType(element.g);
					AddTable(d, new TableInfo(element.g, element.O, "", "", listOperations.w("Get"+element.g+"List") , summaryList?getByKeyOperations.w("Get"+element.g+"ByKey"):"",summaryList,""),complexTypes,schemaName,catalogName,tableType);
					if(element is vdl) {
						vdl complexType = (vdl) element;
						foreach (vdX innerElement in complexType.d) {
							// Each repeated member becomes a child VIEW named parent plus member,
							// for example SalesInvoice plus Lines giving SalesInvoiceLines, and it
							// shares the parent's list and get-by-key paths.
							if (IsRepeated(innerElement)) {
								// Takes the member's type, then the type of that type's first
								// member, whose name g forms the second part of itemPath.
								vdl realInnerElement=(vdl)((vdl)innerElement.x).d.B(0).x;
								AddTable(d, new TableInfo(element.g+innerElement.g, innerElement.O, element.g, element.O , listOperations.w("Get"+element.g+"List"), summaryList?getByKeyOperations.w("Get"+element.g+"ByKey"):"",summaryList,innerElement.g+"/"+realInnerElement.g),complexTypes,schemaName,catalogName,"VIEW");
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// A tabletype of 0 includes both kinds. Otherwise entries tabletype#N down to tabletype#1
		/// are read, and each one matching TABLE or VIEW switches that kind on; other values change
		/// nothing.
		/// </summary>
		public void ReadTableTypes(lFy d) {
			int tableType=d.CQ("tabletype");
			if (tableType==0) {
				includeTables=true;
				includeViews = true;
			} else {
				for(int tableIndex=tableType;tableIndex>=1;tableIndex--){
					string tableTypeValue=d.Cr("tabletype#"+tableIndex);
					if(bT.lS("TABLE",tableTypeValue)){
						includeTables=true;
					}else if(bT.lS("VIEW",tableTypeValue)){
						includeViews=true;
					}
				}
			}
		}
		/// <summary>
		/// A name counts as TABLE when any create, delete or update operation exists for it, and as
		/// VIEW otherwise.
		/// </summary>
		private string GetTableType(string name) {
			string tableType;
			if(insertable.ContainsKey(name) || deletable.ContainsKey(name) || updatable.ContainsKey(name)){
				tableType = "TABLE";
			} else {
				tableType="VIEW";
			}
			return tableType;
		}
		/// <summary>
		/// Looks up the message's element type after dropping the first four characters of its
		/// element value. It stores the path /type/response, adding /item only when the response
		/// type is a vdl named ArrayOf.... The offsets 11 and 14 are the lengths of the text before
		/// Get and of _OutputMessage, so the key looks like GetCustomerList and matches the
		/// Get{name}List lookups in rE.
		/// </summary>
		private void AddOperationPath(vdH definition, lPs<string,vdX> complexTypes, lPs<string,string> operations) {
			string elementContent=definition.x;
			vdl currType = (vdl) complexTypes.w("http://schemas.microsoft.com/dynamics/gp/2010/01:"+ definition.D.B(0).T.w("element").Substring(4));
			vdX responseElement= currType.d.B(0);
			vdX subrespElement= (vdl) responseElement.x;
			if(subrespElement is vdl && subrespElement.g.StartsWith("ArrayOf")){
				subrespElement=((vdl)subrespElement).d.B(0);
			}
			else{
				subrespElement=null;
			}
			operations.g(lIv.f(elementContent,11,elementContent.Length -14) ,"/"+currType.g+"/"+ responseElement .g+(subrespElement==null?"":"/"+subrespElement.g));
		}
		/// <summary>
		/// Writes only kinds enabled by ReadTableTypes, and TableType is set before WriteTable
		/// runs.
		/// </summary>
		private void AddTable(lJZ d, TableInfo info,lPs<string,vdX> complexTypes, string baseSchemaName, string baseCatalogName,string tableType) {
			if (includeTables&&bT.lS(tableType,"TABLE")) {
				d.bb("TableType","TABLE");
				WriteTable(d, info,complexTypes,baseSchemaName,baseCatalogName );
			}else if(includeViews&&bT.lS(tableType,"VIEW")) {
				d.bb("TableType","VIEW");
				WriteTable(d, info,complexTypes,baseSchemaName,baseCatalogName );
			}
		}
		/// <summary>
		/// Skips names ending in Workflows, three fixed names, and any child table whose parent has
		/// no Get{parent}ByKey type. Top-level tables pass because their parent is empty, and each
		/// written table is followed by d.Pu().
		/// </summary>
		private void WriteTable(lJZ d, TableInfo info,lPs<string,vdX> complexTypes, string baseSchemaName, string baseCatalogName) {
			if (!info.name.EndsWith("Workflows")&& !info.name.Equals("LoggedExceptionData") && !info.name.Equals("Batch") && !info.name.Equals("BusinessObjectSummary")) {
				if (bT.EV(info.parent)||complexTypes.ContainsKey("http://schemas.microsoft.com/dynamics/gp/2010/01:Get"+info.parent+"ByKey")) {
					// For each supported operation, the object path is the name of the first
					// member of the matching Create, Delete or Update type.
					if (insertable.ContainsKey(info.name)) {
						d.bb("OTHER:SUPPORTSINSERT", "true");
						vdX insertNode = complexTypes.w("http://schemas.microsoft.com/dynamics/gp/2010/01:Create" + info.name);
						d.bb("OTHER:CREATEOBJECTPATH", ((vdl) insertNode).d.B(0).g);
					}
					if (deletable.ContainsKey(info.name)) {
						d.bb("OTHER:SUPPORTSDELETE", "true");
						vdX deleteNode = complexTypes.w("http://schemas.microsoft.com/dynamics/gp/2010/01:Delete" + info.name);
						d.bb("OTHER:DELETEOBJECTPATH", ((vdl) deleteNode).d.B(0).g);
					}
					if (updatable.ContainsKey(info.name)) {
						d.bb("OTHER:SUPPORTSUPDATE", "true");
						vdX updateNode = complexTypes.w("http://schemas.microsoft.com/dynamics/gp/2010/01:Update" + info.name);
						d.bb("OTHER:UPDATEOBJECTPATH", ((vdl) updateNode).d.B(0).g);
					}
					d.bb("tablename", info.name);
					d.bb("description", "Return a list of: " + info.name);
					d.bb("other:parent", info.parent);
					d.bb("other:parentnamespace", info.parentNamespace);
					d.bb("other:namespace", info.nameSpace);
					d.bb("other:listissummary", info.isSummary + "");
					d.bb("other:listxpath",info.listXPath);
					d.bb("other:getbykeyxpath",info.getByKeyXPath);
					d.bb("other:itempath",info.itemPath);
					d.bb("BaseSchemaName", baseSchemaName);
					d.bb("BaseCatalogName",baseCatalogName);
					d.Pu();
				}
			}
		}
		/// <summary>
		/// Returns true when cuc is "unbounded", when the chain of x links reaches such an element,
		/// or, for a vdl, when any member's type passes HasRepeatedType.
		/// </summary>
		private static bool IsRepeated(vdX element) {
			bool isComplex=element.cuc.Equals("unbounded");
			if(!isComplex && element.x!=null && IsRepeated(element.x)){
				isComplex=true;
			}
			if(!isComplex && element is vdl){
				vdl sequence=(vdl) element;
				foreach (vdX innerElement in sequence.d) {
					if(element.cuc.Equals("unbounded") || (innerElement.x!=null && HasRepeatedType(innerElement))){
						isComplex=true;
						break;
					}
				}
			}
			return isComplex;
		}
		/// <summary>
		/// Follows only the x links and never looks into the members of a vdl.
		/// </summary>
		private static bool HasRepeatedType(vdX element) {
			bool isComplex=element.cuc.Equals("unbounded");
			if(!isComplex && element.x!=null && HasRepeatedType(element.x)){
				isComplex=true;
			}
			return isComplex;
		}
		public string Qy() {
			string doNotWrite=null;
			return doNotWrite;
		}
		public bool includeViews =false;
		public bool includeTables =false;
		private lPs<string, string> listOperations=new lPs<string, string>();
		private lPs<string, string> getByKeyOperations=new lPs<string,string> ();
		private lPs<string, string> insertable=new lPs<string, string>();
		private lPs<string, string> deletable=new lPs<string, string>();
		private lPs<string, string> updatable=new lPs<string, string>();
		public TableLister() {
		}
		/// <summary>
		/// Carries one table's values for WriteTable; parent and parentNamespace are empty for
		/// top-level tables.
		/// </summary>
		internal sealed class TableInfo {
			public string name = "";
			public string parent = "";
			public string parentNamespace = "";
			public string nameSpace = "";
			public string listXPath = "";
			public string getByKeyXPath = "";
			public string itemPath = "";
			public bool isSummary = false;
			public TableInfo(string name, string nameSpace, string parent, string parentNamespace, string listXPath, string getByKeyXPath, bool isSummary, string itemPath) {
				this.name = name;
				this.parent = parent;
				this.parentNamespace = parentNamespace;
				this.nameSpace = nameSpace;
				this.listXPath = listXPath;
				this.getByKeyXPath = getByKeyXPath;
				this.isSummary = isSummary;
				this.itemPath = itemPath;
			}
		}
		}
}
