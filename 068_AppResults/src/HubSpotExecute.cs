/*
 * Implements HubSpot connector commands that turn a table request into an HTTP call description
 * and map the results back into rows. HubSpotInsertOperation picks a URL, body and HTTP verb for
 * each table. It records which result fields feed which columns, then hands the prepared
 * parameters and itself to an HttpRequestCommand. HubSpotColumnLister emits fixed column rows for
 * Contacts, ContactsInList, Companies and Deals, issues a property-list request, then emits the
 * columns in its columns list, which AddColumnDefinition fills with uniquely named entries kept in
 * alphabetical order. HubSpotTableLister names those same four tables, HubSpotRegistry maps
 * operation names to command classes and holds static settings, and HubSpotRefreshTokenOperation
 * builds a refresh-token POST whose tokens SaveTokens writes as one row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelmeTro;

namespace App.Results
{
	/// <summary>
	/// Execute prepares the request and stores result-field mappings in outputColumns, and
	/// SetColumnValues reads those mappings, so Execute must have run on the same instance before
	/// SetColumnValues has any columns to fill.
	/// </summary>
	internal class HubSpotInsertOperation:ConnectorCommandBase,IConnectorCommand,IRowProcessor{
		public void Execute(ExecutionRequest request){
			m(request);
			// Both records come from the language service: query supplies the target table name,
			// and connection supplies the OAuth token and the connection object passed on below.
			LanguageService languageService=(LanguageService)request.eP("language.service");
			ConnectionRecord query=languageService.ee("_query");
			ConnectionRecord connection=languageService.ee("_connection");

			//OAuth Authentication
			bool noToken = StringUtil.QJ (connection.qC("OAuthAccessToken"));
			// An empty token throws a HubSpotException before any URL or body is built. Otherwise
			// the token is appended as an access_token name and value, in matching positions of
			// the paramnames# and paramvalues# entries of I.
			if (!noToken) {
				I.AL("paramnames#", "access_token");
				I.AL("paramvalues#", connection.qC("OAuthAccessToken"));
			} else
				throw new HubSpotException ("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot.");
			
			//Get the table name for this query
			string tableName=query.qC("table");
			
			//get the request url
			string url="";
			//Create a variable for the request type and initialize it to the default
			HubSpotUrls.RequestKind[] requestKinds=new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.Default};
			// postData stays empty for Settings, which sends its name and value in the query
			// string, and for any table name that matches none of the branches below.
			string postData="";
			//By default, use the POST command, but change it later.
			string method="POST";
			
			//Set table specific variables
			if(NameMatcher.V(tableName,"Contacts")){
				requestKinds=new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.Contacts};
				// Contacts passes "property" as the second argument to V, while the Companies and
				// Deals branch passes "name"; most other tables build their body with the base
				// class X instead.
				postData=V(tableName,"property","value");
				url=HubSpotUrls.g(requestKinds[0]);
			}else if(NameMatcher.V(tableName,"Companies") || NameMatcher.V(tableName,"Deals")){
				if (NameMatcher.V (tableName, "Companies")) {
					requestKinds = new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.Companies};
				} else {
					requestKinds = new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.Deals};
				}
				postData=V(tableName,"name","value");
				url=HubSpotUrls.g(requestKinds[0]);
			}else if(NameMatcher.V(tableName,"ContactsInList")){
				Y ("VID");
				Y ("ListId");
				requestKinds=new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.ContactsInList};
				postData=p();
				// string.Format places the listid input at a {0} placeholder in the URL returned
				// for ContactsInList; if the template has no placeholder, the list id does not
				// appear in the URL.
				url=string.Format(HubSpotUrls.g(requestKinds[0]),request.eW("listid"));
			}else if(NameMatcher.V(tableName,"ContactLists")){
				requestKinds = new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.ContactLists};
				postData = base.X (tableName);
				url = HubSpotUrls.g (requestKinds [0]);
			} else if (NameMatcher.V (tableName, "CompanyProperties")) 
			{
				Y ("Name");
				// The raw name input is validated before the body or URL is built, so an invalid
				// name throws before any request is issued.
				ValidatePropertyName (request.eW("name"));
				requestKinds = new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.CompanyProperties};
				postData = base.X (tableName);
				url = HubSpotUrls.g (requestKinds [0]);
			}else if (NameMatcher.V (tableName, "CompanyPropertyGroups")) {
				Y ("Name");
				requestKinds = new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.CompanyPropertyGroups};
				postData = base.X (tableName);
				url = HubSpotUrls.g (requestKinds [0]);
			}else if (NameMatcher.V (tableName, "ContactProperties")) {
				Y ("Name");
				ValidatePropertyName (request.eW("name"));
				requestKinds = new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.ContactProperties};
				postData = base.X (tableName);
				// ContactProperties and ContactPropertyGroups switch to PUT and address the item
				// by appending its name, passed through StringUtil.QP, as a path segment after the
				// kind's base URL.
				method = "PUT";
				url = HubSpotUrls.g (requestKinds [0]) + "/" + StringUtil.QP(request.eW("name"));
			}else if(NameMatcher.V(tableName,"ContactPropertyGroups")){
				Y ("Name");
				ValidatePropertyName (request.eW("name"));
				requestKinds = new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.ContactPropertyGroups};
				postData = base.X (tableName);
				method = "PUT";
				url = HubSpotUrls.g (requestKinds [0]) + "/" + StringUtil.QP(request.eW("name"));
			}else if (NameMatcher.V (tableName, "DealProperties")) {
				Y ("Name");
				ValidatePropertyName (request.eW("name"));
				requestKinds = new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.DealProperties};
				postData = base.X (tableName);
				url = HubSpotUrls.g (requestKinds [0]);
			}else if (NameMatcher.V (tableName, "DealPropertyGroups")) {
				Y ("Name");
				ValidatePropertyName (request.eW("name"));
				requestKinds = new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.DealPropertyGroups};
				postData = base.X (tableName);
				url = HubSpotUrls.g (requestKinds [0]);
			}else if (NameMatcher.V (tableName, "Forms")) {
				requestKinds = new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.Forms};
				postData = base.X (tableName);
				url = HubSpotUrls.g (requestKinds [0]);
			}else if (NameMatcher.V (tableName, "Settings")) {
				requestKinds = new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.Settings};
				// Settings requires a name, and an empty one throws here. The value is optional:
				// with name n and value v the URL becomes base?name=n&value=v&, and with no value
				// it becomes base?name=n&, each part passed through StringUtil.QP.
				if (StringUtil.QJ (request.eW("name"))) {
					throw new HubSpotException ("A Name must be specified in order to insert a new Setting.");
				}
				url = HubSpotUrls.g (requestKinds [0]) + "?name=" + StringUtil.QP (request.eW("name")) + "&";
				string value = request.eW("value");
				if (!StringUtil.QJ (value)) {
					url = url + "value=" + StringUtil.QP (value) + "&";
				}
			}else if (NameMatcher.V (tableName, "SocialMediaMessages")) {
				Y ("ContentBody");
				Y ("ChannelGuid");
				requestKinds = new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.SocialMediaMessages};
				postData = base.X (tableName);
				url = HubSpotUrls.g (requestKinds [0]);
			}else if (NameMatcher.V (tableName, "Workflows")) {
				requestKinds = new HubSpotUrls.RequestKind[]{HubSpotUrls.RequestKind.Workflows};
				postData = base.X (tableName);
				url = HubSpotUrls.g (requestKinds [0]);
			}
			
			// The repeat element comes from the chosen request kind. It serves both as the
			// repeatelement parameter and as the prefix of every aggregate XPath built in the loop
			// below.
			string repeatElement=HubSpotUrls.f(requestKinds[0]);
			
			//Create a data row to pass to the request executor
			ConnectionRecord queryRow=request.ee();
			// The table name, sysresults set to TRUE and the connection object form the row handed
			// to Lx, which returns the schema rows iterated next.
			queryRow.AL("query:table",tableName);
			queryRow.AL("sysresults","TRUE");
			queryRow.AL("connectionobject",connection.qC("connectionobject"));
			
			//Assume the schema .rsb file row defines inputs/outputs
			ConnectionRecord[] outputRows=request.Lx(new QueryRequest(),queryRow);
			//Create our global table for storing output variables
			for(int index = 0;index < outputRows.Length;index++){
				outputColumns.a(outputRows[index].qC("other:outputname"),outputRows[index]);
				//Take the aggregates and add them to the aggregate lists in the request executor
				if(StringUtil.UU(outputRows[index].qC("other:isaggregate"),false)){
					I.AL("aggregatexpaths#",repeatElement+outputRows[index].qC("other:relativexpath"));
					I.AL("aggregatenames#",outputRows[index].qC("other:outputname"));
				}
			}

			//This is the text that's posted
			I.AL("postdata",postData);
			//The url for the request
			I.AL("url",url);
			//The type of http request (GET, POST, PUT, DELETE)
			I.AL("requesttype",method);
			//The xpath that gets iterated on to process the xml
			I.AL("repeatelement",repeatElement);
			request.RI(new HttpRequestCommand(),I,this);
		}
		/// <summary>
		/// Returns a fixed rsb:info block with wildcard inputs and outputs; it reads no request
		/// state.
		/// </summary>
		public string GetDescription(){
			DescriptionBuilder builder=new DescriptionBuilder();
			builder.xe("<rsb:info                     desc='Executes a request against Hubspot.'>");
			builder.xe("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			builder.xe("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			builder.xe("</rsb:info>");
			string description=builder.ToString();
			return description;
		}
		/// <summary>
		/// Accepts names whose first character is a lowercase ASCII letter and whose other
		/// characters are lowercase letters or digits. "score2" passes, "2score" fails at index 0
		/// and "myScore" fails at index 2. An empty name passes because the loop never runs.
		/// </summary>
		private void ValidatePropertyName(string name){
			for (int index=0; index<name.Length; index++) {
				char c=name[index];
				bool isLower = c >= 'a' && c <= 'z';
				bool isDigit = c >= '0' && c <= '9';
				if((index!=0 || isLower)==false || (isLower || isDigit)==false){
					throw new HubSpotException("The property Name must begin with a lowercase character and can only contain lowercase characters and digits in the name.");
				}
			}
		}
		/// <summary>
		/// For each stored output name, reads that field from record and writes it under the schema
		/// row's columnname, so output names translate response fields into table columns.
		/// Non-empty values of columns whose systemdatatype is exactly the lowercase "datetime" are
		/// replaced by the result of p first. Empty values and other types are copied unchanged,
		/// and eq is called once, after the loop.
		/// </summary>
		public void SetColumnValues(ConnectionRecord record){
			this.q.eA().qB("*");
			//Iterate through the global table and insert the values into the data object that get passed back to the table driver
			KeyEnumerator keys=outputColumns.c();
			while (keys.qP()) {
				string key=(string)keys.qu();
				ConnectionRecord column=(ConnectionRecord)outputColumns.X(key);
				string value=record.qC(key);
				if (!StringUtil.QJ (record.qC (key))) {
					string dataType = column.qC("systemdatatype");
					if (dataType.Equals ("datetime")) {
						value = p(record.qC(key));
					}
				}
				this.q.LK(column.qC("columnname"),value);
			}
			this.q.eq();
		}
		/// <summary>
		/// Maps each output name to its schema row; Execute fills it and SetColumnValues reads it.
		/// </summary>
		private ParameterMap outputColumns=new ParameterMap();
	}
	/// <summary>
	/// Fixed columns are written through request and dynamic ones through this.q. Every emitted
	/// name is recorded lowercased in usedNames, so dynamic names never clash with fixed ones.
	/// </summary>
	internal class HubSpotColumnLister:ConnectorCommandBase,IConnectorCommand,IRowProcessor{
		public void Execute(ExecutionRequest request){
			m(request);
			LanguageService languageService=(LanguageService)request.eP("language.service");
			ConnectionRecord connection=languageService.ee("_connection");

			//OAuth Authentication
            bool noToken = StringUtil.QJ (connection.qC("OAuthAccessToken"));
            // The token check runs before any column row is written, so an unauthenticated call
            // emits no columns at all.
            if (!noToken) {
                I.AL("paramnames#", "access_token");
                I.AL("paramvalues#", connection.qC("OAuthAccessToken")); 
            } else
                throw new HubSpotException ("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot.");
			
			// Contacts and ContactsInList share the contact arrays. They differ only in ListId
			// being a key and the dynamic columns being read-only for ContactsInList. Table names
			// matching none of the three branches produce no rows.
			if (NameMatcher.V (request.eW("tablename"), "Contacts") || NameMatcher.V (request.eW("tablename"), "ContactsInList")) {
				//Output the columns of the _xxxTable table
				for (int index = 0; index < contactColumns.Length; index++) {
					request.LK("columnname", contactColumns [index]);
					request.LK("systemdatatype", contactTypes [index]);
					request.LK("DataType", contactTypes [index]);
					bool isKey = false;
					// VID is always a key. ListId is a key only for ContactsInList, so for
					// Contacts it is emitted as a non-key column with an empty output name.
					if (contactColumns [index].Equals ("VID")) {
						isKey = true;
					} else if (NameMatcher.V (request.eW("tablename"), "ContactsInList") && contactColumns [index].Equals ("ListId")) {
						isKey = true;
					}
					request.LK("iskey", isKey + "");
					//outputname is the global variable/element that the _xxxTable table gets inserted into
					//A new element that transform the schema portion of the xml into a table array/group of data rows
					//gets added to the global element
					this.q.LK("other:selectname","");
					request.LK("other:outputname",contactOutputNames[index]);
					request.LK("other:relativexpath",contactXPaths[index]);
					//Columns with a relative XPATH are aggregates.
					if(!StringUtil.QJ(contactXPaths[index])){
						request.LK("other:isaggregate","true");
					} else {
						request.LK("other:isaggregate","false");
					}
					request.LK ("isreadonly", "true");
					//Save this to keep column names unique
					usedNames.Add (contactColumns [index].ToLower());
					request.eq();
				}

				// The property-list request runs only after every fixed column is emitted and
				// registered. The columns list read next is filled only by AddColumnDefinition.
				string url = HubSpotUrls.g(HubSpotUrls.RequestKind.ContactPropertyList);
				string repeatElement = HubSpotUrls.f(HubSpotUrls.RequestKind.ContactPropertyList);

				I.AL("url", url);
				I.AL("repeatelement", repeatElement);
				request.RI (new HttpRequestCommand (), I, this);
				
				// Dynamic columns come out in the order columns holds them, which InsertSorted
				// keeps alphabetical. Each is a non-key, non-aggregate column selected by its raw
				// property name.
				for (int i = 0; i < columns.p (); i++) {
					ColumnInfo column = (ColumnInfo)this.columns.O (i);
					if (NameMatcher.V (request.eW("tablename"), "Contacts")) {
						this.q.LK ("isreadonly", "false");
					} else {
						this.q.LK ("isreadonly", "true");
					}
					this.q.LK ("iskey", "false");
					this.q.LK ("columnname", column.Name);
					this.q.LK ("systemdatatype", column.DataType);
					this.q.LK ("DataType", column.DataType);
					this.q.LK("other:selectname",column.SelectName);
					this.q.LK("other:outputname",column.OutputName);
					this.q.LK("other:isaggregate","false");
					this.q.LK("other:relativexpath","");
					this.q.LK ("description",column.Description);
					this.q.eq ();
				}
			
				// ExtraUrlParameters is always the last column emitted in each of the three
				// branches.
				AddExtraUrlParametersColumn(this.q);
			} else if (NameMatcher.V (request.eW("tablename"), "Companies")) {
				//Output the columns of the _xxxTable table
				for (int index = 0; index < companyColumns.Length; index++) {
					request.LK("columnname", companyColumns [index]);
					request.LK("systemdatatype", companyTypes [index]);
					request.LK("DataType", companyTypes [index]);
					bool isKey = false;
					// Only the first company column, CompanyId, is a key. Both fixed company
					// columns are read-only and neither is an aggregate, unlike the dynamic
					// company columns, which are writable.
					if (index == 0) {
						isKey = true;
					}
					request.LK("iskey",isKey + "");
					//outputname is the global variable/element that the _xxxTable table gets inserted into
					//A new element that transform the schema portion of the xml into a table array/group of data rows
					//gets added to the global element
					request.LK("other:selectname","");
					request.LK("other:outputname",companyOutputNames[index]);
					request.LK("other:relativexpath","");
					request.LK("other:isaggregate","false");
					request.LK ("isreadonly", "true");
					//Save this to keep column names unique
					usedNames.Add (companyColumns [index].ToLower());
					request.eq();
				}
				
				string url = HubSpotUrls.g(HubSpotUrls.RequestKind.CompanyPropertyList);
				string repeatElement = HubSpotUrls.f(HubSpotUrls.RequestKind.CompanyPropertyList);

				I.AL("url", url);
				I.AL("repeatelement", repeatElement);
				request.RI (new HttpRequestCommand (), I, this);

				for (int i = 0; i < columns.p (); i++) {
					ColumnInfo column = (ColumnInfo)this.columns.O (i);
					this.q.LK ("columnname", column.Name);
					this.q.LK ("systemdatatype", column.DataType);
					this.q.LK ("DataType", column.DataType);
					this.q.LK ("isreadonly", "false");
					this.q.LK ("iskey", "false");
					this.q.LK("other:selectname",column.SelectName);
					this.q.LK("other:outputname",column.OutputName);
					this.q.LK("other:isaggregate","false");
					this.q.LK("other:relativexpath","");
					this.q.LK ("description",column.Description);
					this.q.eq ();
				}
				
				AddExtraUrlParametersColumn(this.q);
			}else if(NameMatcher.V(request.eW("tablename"),"Deals")){
				//Output the columns of the _xxxTable table
				for (int index = 0; index < dealColumns.Length; index++) {
					request.LK("columnname", dealColumns [index]);
					request.LK("systemdatatype", dealTypes [index]);
					request.LK("DataType", dealTypes [index]);
					bool isKey = false;
					// DealId is the only key and the only read-only fixed deal column. IsDeleted
					// and the three association columns stay writable, and the association columns
					// are aggregates because their XPaths are non-empty.
					if (index == 0) {
						isKey = true;
					}
					request.LK("iskey",isKey + "");
					//outputname is the global variable/element that the _xxxTable table gets inserted into
					//A new element that transform the schema portion of the xml into a table array/group of data rows
					//gets added to the global element
					this.q.LK("other:selectname","");
					request.LK("other:outputname",dealOutputNames[index]);
					request.LK("other:relativexpath",dealXPaths[index]);
					//Columns with a relative XPATH are aggregates.
					if(!StringUtil.QJ(dealXPaths[index])){
						request.LK("other:isaggregate","true");
					} else {
						request.LK("other:isaggregate","false");
					}
					request.LK ("isreadonly", isKey ? "true" : "false");
					//Save this to keep column names unique
					usedNames.Add (dealColumns [index].ToLower());
					request.eq();
				}
				
				string url = HubSpotUrls.g(HubSpotUrls.RequestKind.DealPropertyList);
				string repeatElement = HubSpotUrls.f(HubSpotUrls.RequestKind.DealPropertyList);

				I.AL("url", url);
				I.AL("repeatelement", repeatElement);
				request.RI (new HttpRequestCommand (), I, this);

				for (int i = 0; i < columns.p (); i++) {
					ColumnInfo column = (ColumnInfo)this.columns.O (i);
					this.q.LK ("columnname", column.Name);
					this.q.LK ("systemdatatype", column.DataType);
					this.q.LK ("DataType", column.DataType);
					this.q.LK ("isreadonly", "false");
					this.q.LK ("iskey", "false");
					this.q.LK("other:selectname",column.SelectName);
					this.q.LK("other:outputname",column.OutputName);
					this.q.LK("other:isaggregate","false");
					this.q.LK("other:relativexpath","");
					this.q.LK ("description",column.Description);
					this.q.eq ();
				}

				AddExtraUrlParametersColumn(this.q);

			}
		}
		/// <summary>
		/// Appends a read-only, non-key string column with empty select and output names, so it is
		/// tied to no response field. Its description states the comma-separated name=value format.
		/// </summary>
		private void AddExtraUrlParametersColumn(ExecutionRequest output){
			output.LK("isreadonly","true");
			output.LK("iskey","false");
			output.LK("columnname","ExtraUrlParameters");
			output.LK("systemdatatype","string");
			output.LK("DataType","string");
			output.LK("other:selectname","");
			output.LK("other:outputname","");
			output.LK("other:isaggregate","false");
			output.LK("other:relativexpath","");
			output.LK ("description", "An input only property for specifying additional parameters when selecting data from HubSpot. Specify the parameters as name=value pairs in a comma separated list. For instance, 'param1=value1,param2=value2,param3=value3'.");
			output.eq();
		}
		public string GetDescription(){
			DescriptionBuilder builder=new DescriptionBuilder();
			builder.xe("<rsb:info                     desc='Lists columns for sys tables.'>");
			builder.xe("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			builder.xe("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			builder.xe("</rsb:info>");
			string description=builder.ToString();
			return description;
		}
		/// <summary>
		/// Tries the name as is, then with 2, 3 and so on appended, comparing lowercased: with
		/// "email" and "email2" already used, "Email" becomes "Email3". The suffix always goes on
		/// the original name, never on an earlier attempt. The result is not recorded here;
		/// AddColumnDefinition adds it to usedNames.
		/// </summary>
		private string MakeUniqueName(string name){
			string uniqueName=name;
			for (int suffix=2; usedNames.Contains((object)uniqueName.ToLower()); suffix++) {
				uniqueName=name + suffix;
			}
			return uniqueName;
		}
		/// <summary>
		/// Lowercased names of every column emitted or collected so far, fixed and dynamic, checked
		/// by MakeUniqueName.
		/// </summary>
		private oxZ usedNames=new oxZ();
		/// <summary>
		/// Keeps columns ordered by lowercased Name. The index of the first existing column that
		/// compares greater is passed to D, and if none does, the column goes to Add. With Age and
		/// Zip present, a column named name gets index 1, and one equal to an existing name goes
		/// after it. string.CompareTo is culture-sensitive, so the order follows the current
		/// culture.
		/// </summary>
		private void InsertSorted(ColumnInfo column){
			bool inserted=false;
			for (int index=0; index < columns.p (); index++) {
				ColumnInfo existing=(ColumnInfo)this.columns.O (index);
				if (existing.Name.ToLower().CompareTo(column.Name.ToLower()) > 0) {
					this.columns.D (column, index);
					inserted=true;
					break;
				}
			}
			if (!inserted) {
				this.columns.Add (column);
			}
		}
		/// <summary>
		/// Parallel arrays: index i in contactColumns, contactTypes, contactOutputNames and
		/// contactXPaths describes one column, so all four must keep the same length, ten, and
		/// order. The company set (two entries) and the deal set (five) follow the same rule.
		/// </summary>
		private static string[] contactColumns={"VID","ListId","SearchTerms","CanonicalVid","ProfileToken","ProfileUrl","IdentityProfilesAggregate","FormSubmissionsAggregate","MergeAuditsAggregate","MergedVidsAggregate"};
		private static string[] contactTypes={"integer","long","string","long","string","string","string","string","string","string"};
		private static string[] contactOutputNames={"vid","","searchterms","canonical-vid","profile-token","profile-url","identity-profiles","form-submissions","merge-audits","merged-vids"};
		private static string[] contactXPaths={"","","","","","","/identity-profiles","/form-submissions","/merge-audits","/merged-vids"};
		private static string[] companyColumns={"CompanyId","IsDeleted"};
		private static string[] companyTypes={"integer","boolean"};
		private static string[] companyOutputNames={"companyId","isDeleted"}; 
		private static string[] dealColumns={"DealId","IsDeleted","AssociatedCompanyIds","AssociatedDealIds","AssociatedVids"};
		private static string[] dealTypes={"long","boolean","string","string","string"};
		private static string[] dealOutputNames={"dealId","isDeleted","associations_associatedCompanyIds","associations_associatedDealIds","associations_associatedVids"}; 
		private static string[] dealXPaths={"","","/associations/associatedCompanyIds","/associations/associatedDealIds","/associations/associatedVids"};
		/// <summary>
		/// The label, or the property name when the label is empty, goes through r and
		/// MakeUniqueName to become the column name. The type is lowercased, then number maps to
		/// double and bool to boolean, string, datetime and date are kept, and anything else
		/// becomes string, so "enumeration" becomes string. A property named email gets SelectName
		/// email and OutputName properties_email_value. The name is registered before insertion, so
		/// later properties cannot reuse it.
		/// </summary>
		public void AddColumnDefinition(ConnectionRecord property){
			string label=property.qC("label");
			if(StringUtil.QJ(label)){
				label=property.qC("name");
			}
			string name=r(label);
			name=this.MakeUniqueName(name);
			ColumnInfo column=new ColumnInfo();
			column.Name=name;
			string dataType=property.qC("type").ToLower();
			if(dataType.Equals("number")){
				dataType="double";
			}else if(dataType.Equals("bool")){
				dataType="boolean";
			}else if(dataType.Equals("string") || dataType.Equals("datetime") || dataType.Equals("date")){
			}else{
				dataType="string";
			}
			column.DataType=dataType;
			column.SelectName=property.qC("name");
			column.OutputName="properties_"+property.qC("name")+"_value";
			column.Description=property.qC("description");
			usedNames.Add (name.ToLower());
			this.InsertSorted(column);
		}
		/// <summary>
		/// Dynamic columns in sorted order; AddColumnDefinition fills it and Execute emits it after
		/// the property-list request.
		/// </summary>
		private oxZ columns=new oxZ();
	}
	/// <summary>
	/// Holds one dynamic column; every field defaults to an empty string, so an unset Description
	/// is emitted as empty rather than null.
	/// </summary>
	internal sealed class ColumnInfo{
		public string Name="";
		public string OutputName="";
		public string DataType="";
		public string SelectName="";
		public string Description="";
	}
	internal class HubSpotTableLister:ConnectorCommandBase,IConnectorCommand{
		/// <summary>
		/// Emits one row per name in tableNames, each carrying only a tablename value; no inputs
		/// are read and no token is checked.
		/// </summary>
		public void Execute(ExecutionRequest request){
			for (int index=0; index < tableNames.Length; index++) {
				request.LK("tablename",tableNames[index]);
				request.eq();
			}
		}
		public string GetDescription(){
			DescriptionBuilder builder=new DescriptionBuilder();
			builder.xe("<rsb:info                     desc='Lists tables that we need to perform extra requests to get the columns for.'>");
			builder.xe("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			builder.xe("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			builder.xe("</rsb:info>");
			string description=builder.ToString();
			return description;
		}
		//Lists all tables that need extra requests to get their columns.
		private static string[] tableNames={"Contacts","ContactsInList","Companies","Deals" };
	}
	/// <summary>
	/// The static constructor runs once, before the first use of any member, and sets the schema
	/// file list, the connection settings and the operation map together.
	/// </summary>
	internal class HubSpotRegistry{
		static HubSpotRegistry(){
			disableCache=false;
			enableCache=true;
			schemaOverrides=null;
			//List of schema files.
			schemaFiles=new string[]{"CreateInsightSchema.RSB"};
			//Keep track of the class methods
			operationTypes=new ValueMap<string, System.Type>();
			fallbackOperationTypes=null;
			connectionSettings = new tY();
			rK.i(new ResultProvider());
			connectionSettings.Ke ("UseOAuth=*");
			connectionSettings.Ke ("UseOAuthForSchemaQuery=true"); //true by default for HubSpot driver.
			connectionSettings.Ke ("HasEmbeddedOAuthToken=True");
			connectionSettings.Ke ("ReplicationTimeCheckColumn=TimeModified");
			//Maps each operation name to its class
			operationTypes.X("MELMETRO.HUBSPOTADOOPS.SELECT",typeof(HubSpotSelectCommand));
			// The insert, column-list and table-list names point at the classes defined above, and
			// the refresh-token name at HubSpotRefreshTokenOperation below.
			operationTypes.X("MELMETRO.HUBSPOTADOOPS.INSERT",typeof(HubSpotInsertOperation));
			operationTypes.X("MELMETRO.HUBSPOTADOOPS.UPDATE",typeof(HubSpotWriteCommand));
			operationTypes.X("MELMETRO.HUBSPOTADOOPS.DELETE",typeof(DeleteOperation));
			operationTypes.X("MELMETRO.HUBSPOTADOOPS.GETOAUTHACCESSTOKEN", typeof(GetOAuthAccessTokenOperation));
			operationTypes.X("MELMETRO.HUBSPOTADOOPS.GETOAUTHAUTHORIZATIONURL", typeof(GetOAuthAuthorizationUrlOperation));
			operationTypes.X("MELMETRO.HUBSPOTADOOPS.REFRESHOAUTHACCESSTOKEN", typeof(HubSpotRefreshTokenOperation));
			operationTypes.X("MELMETRO.HUBSPOTADOOPS.TESTCONNECTION",typeof(TestConnectionCommand));
			operationTypes.X("MELMETRO.HUBSPOTADOOPS.LISTCOLUMNS",typeof(HubSpotColumnLister));
			operationTypes.X("MELMETRO.HUBSPOTADOOPS.LISTTABLES",typeof(HubSpotTableLister));
		}
		public static bool disableCache;
		public static bool enableCache;
		public static string[] schemaOverrides;
		public static string[] schemaFiles;
		public static ValueMap<string,System.Type> operationTypes;
		public static ValueMap<string,System.Type> fallbackOperationTypes;
		public static tY connectionSettings;    
	}
	internal class HubSpotRefreshTokenOperation:ConnectorCommandBase,IConnectorCommand,IRowProcessor{
		public void Execute(ExecutionRequest request){
			m(request);
			string url=HubSpotUrls.g(HubSpotUrls.RequestKind.RefreshToken);
			url = url + "?client_id=" + I.qC("oauth_client_id");
			url = url + "&refresh_token=" + request.eW("OAuthRefreshToken");
            url += "&grant_type=refresh_token";

			I.AL("requesttype","POST");
    		I.AL("contenttype", "application/x-www-form-urlencoded");

			I.AL("url",url);
			I.AL("repeatelement",HubSpotUrls.f(HubSpotUrls.RequestKind.RefreshToken));
			// Unlike the insert and column-list commands, no token check precedes this request and
			// no access_token parameter is added, and the request is marked as not requiring
			// authentication.
			I.AL("requiresauthentication", "false");

			request.RI(new HttpRequestCommand(),I,this);
		}
		public string GetDescription(){
			DescriptionBuilder builder=new DescriptionBuilder();
			builder.xe("<rsb:info                     desc='Executes a request against Hubspot.'>");
			builder.xe("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			builder.xe("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			builder.xe("</rsb:info>");
			string description=builder.ToString();
			return description;
		}
		/// <summary>
		/// Copies access_token, refresh_token, expires_in and portal_id from the token response
		/// into a single output row under OAuthAccessToken, OAuthRefreshToken, ExpiresIn and
		/// PortalId.
		/// </summary>
		public void SaveTokens(ConnectionRecord tokenRecord){
			this.q.LK ("OAuthAccessToken", tokenRecord.qC ("access_token"));
			this.q.LK("OAuthRefreshToken",tokenRecord.qC("refresh_token"));
			this.q.LK("ExpiresIn",tokenRecord.qC("expires_in"));
            this.q.LK("PortalId",tokenRecord.qC("portal_id"));
			this.q.eq();
		}
	}
}
