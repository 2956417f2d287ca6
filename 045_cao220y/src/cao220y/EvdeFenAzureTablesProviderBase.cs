using System;
using cao220y;
using System.Collections.Generic;
using System.Globalization;

namespace cao220y
{
	#region Tools Classes

	//class to provide utility methods for table entities
	internal class AzureTablesUtil 
	{
		//method to validate that an input is not null
		public static void ValidateInput(sQO createFunction, string inputName) {
			// Blank or missing inputs fail here, before any URL or request is built.
			if (tEv.Un(createFunction.UK(inputName))) {
				throw AzureTablesMessages.CreateError("Missing Input", "A value must be specified for [{0}].", new object[] {inputName});
			}
		}

		//method to get the url for the request to the Azure service
		public static string GetUrl(sns execData) {

			//get connection properties
			var url = execData.UV("url");
			// customurlparams is appended as given. When the URL already holds "?", no separator
			// is added, so a leading "&" must come from the value itself.
			var querystring = execData.UV("customurlparams");
			//return url if query string is blank
			if (tEv.Un(querystring)) {
				return url;
			}

			//append query string to url
			if (url.Contains("?")) {
				url += querystring;
			} else {
				url = url + "?" + querystring;
			}

			//return url
			return url;
		}
    
  }

  #endregion

	#region Azure Tables Processors
	#region AzureTablesMessages - messages returned from the server that are localizable

	//Messages that can be returned back to the caller
	// These messages are put into an errors file so they can be localized
	internal class AzureTablesMessages : tsj {
		private sxa<string, string> messages = null;

		protected internal AzureTablesMessages() {
			this.messages = new sxa<string, string>();

			//data type errors
			this.messages.W("String data type {0} is invalid.", "String data type {0} is invalid.");
			this.messages.W("Int data type {0} is invalid.", "Int data type {0} is invalid.");

			//other generic errors
			this.messages.W("The table name must be specified.", "The table name must be specified.");
			this.messages.W("AccessKey and Account must be specified.", "AccessKey and Account must be specified.");
			this.messages.W("The partition key must be specified.", "The partition key must be specified.");
			this.messages.W("The row key must be specified.", "The row key must be specified.");
			this.messages.W("The property count doesn't match.", "The property count doesn't match.");
			this.messages.W("The date type and value are required when adding this property.", "The date type and value are required when adding this property.");
			this.messages.W("Schema is null", "Schema is null.");

			this.messages.W("The function {0} has too many inputs. A maximum of {1} inputs can be entered.", "The function {0} has too many inputs. A maximum of {1} inputs can be entered.");
			this.messages.W("The function {0} is not a recognized OData function.", "The function {0} is not a recognized OData function.");

			this.messages.W("The date value could not be parsed for parameter {0}", "The date value could not be parsed for parameter {0}");

			//connection dialog
			this.messages.W("The Account connection property must be set to the storage account name from Azure.", "The Account connection property must be set to the storage account name from Azure.");

			//update / delete errors
			this.messages.W("Both a PartitionKey and RowKey must be set to insert a new record into the table.", "Both a PartitionKey and RowKey must be set to insert a new record into the table.");
			this.messages.W("Both a PartitionKey and RowKey must be set to update a new record into the table.", "Both a PartitionKey and RowKey must be set to update a new record into the table.");
			this.messages.W("Both a PartitionKey and RowKey must be set to delete a new record into the table.", "Both a PartitionKey and RowKey must be set to delete a new record into the table.");
			this.messages.W("Unsupported operation: {0}.", "Unsupported operation: {0}.");

			//other
			this.messages.W("Property name, type, and value counts do not match.", "Property name, type, and value counts do not match.");
			this.messages.W("Failed parsing inputs.", "Failed parsing inputs.");
			this.messages.W("RowScanDepth must be greater than 0", "RowScanDepth must be greater than 0");
			this.messages.W("Connection failed: {0}", "Connection failed: {0}");
		}

		//Get the localized version of a string that is stored in the resource file
		public string VG(string category, string message) {
			var tmp = message;

			// Only this category is looked up. Any other category, or a message with no entry,
			// returns the text unchanged.
			if (category.Equals(tfz.l)) {
				var key = messages.v(message);
				if (!tEv.Un(key)) {
					tmp = key;
				}
			}
			return tmp;
		}

		// error handling
		public static tmi CreateError(string category, string mesg, params Object[] args) {
			// Messages go through the singleton so lookups share one table, which is filled once
			// in the constructor.
			var mi = tfz.v(Instance, category, mesg, args);
			return mi;
		}

		//singleton instance of this class.
		public static AzureTablesMessages Instance = new AzureTablesMessages();
	}

	#endregion

	//Create Table
	internal class AzureTablesCreateTable : tGa {

		//errors are localized in this method
		public string bz() {
			var resourcename = "";
			return resourcename;
		}

		//Execute call
		public void bG(sns execData) {
			//check for null values in inputs
			AzureTablesUtil.ValidateInput(execData.ma(), "account");
			AzureTablesUtil.ValidateInput(execData.ma(), "tablename");
			var url = AzureTablesUtil.GetUrl(execData);

			//get table name
			var tableName = execData.UV("tablename");
			if (tEv.Un(tableName)) {
				throw AzureTablesMessages.CreateError("Create Table", "The table name must be specified.");
			}

			//build payload
			var sb = new Clx();
			sb.mp("{");
			sb.mp("\"TableName\":");
			// The table name is placed between quotes as given, with no escaping.
			sb.mp("\"" + tableName + "\"");
			sb.mp("}");

			//build request
			var props2 = new tpD(execData.ma());
			props2.Dc(url);
			props2.bW("application/json");
			props2.g("application/json");

			//Azure Access Signature
			var request = new tCR(props2);
			request.W(sb.ToString());

			try {
				// The success flag is written only when the request returns without throwing; the
				// request is released either way.
				request.o();
				execData.sV("success", true + "");
				execData.af();
			} finally {
				request.P();
			}

		}

	}

	//Drop Table
	internal class AzureTablesDropTable : tGa {

		//errors are localized in this method
		public string bz() {
			var resourcename = "";
			return resourcename;
		}

		//Execute call
		public void bG(sns execData) {
			//check for null values in inputs
			AzureTablesUtil.ValidateInput(execData.ma(), "account");
			AzureTablesUtil.ValidateInput(execData.ma(), "tablename");
			var url = AzureTablesUtil.GetUrl(execData);

			//get table name
			var tableName = execData.UV("tablename");
			if (tEv.Un(tableName)) {
				throw AzureTablesMessages.CreateError("Drop Table", "The table name must be specified.");
			}

			//build request
			var props2 = new tpD(execData.ma());
			props2.Dc(url);
			props2.g("application/json");

			//Azure Access Signature
			var request = new tCR(props2);

			try {
				// This call sends no body, unlike the create path.
				request.g();
				execData.sV("success", true + "");
				execData.af();
			} finally {
				request.P();
			}

		}

	}

	//Select Table
	internal class AzureTablesSelect : tGa, tzy, tpu, tpE {

		//readers for json and xml results
		private tpk jsonReader;
		private thx xmlReader;

		//continuation values returned by the previous call
		private string nextPartitionKey = "";
		private string nextRowKey = "";

		//errors are localized in this method
		public string bz() {
			string resourcename = null;
			return resourcename;
		}

		//Returns all the results from the server for the http call
		int rowCount = 0;
		public void bG(sns execData) {
		  //get base url
			var url = AzureTablesUtil.GetUrl(execData);

			//get inputs to support multiple http calls
			var version = execData.UV("version");
			var backend = execData.UV("backend");

			//request properties
			var props2 = new tpD(execData.ma());
			// The first four characters of the version string are read as a year. For example,
			// "2019-02-02" gives 2019, and unparsable text gives 0.
			var versionYear = tEv.AA(Clm.R(version, 0, 4), 0);

			//create schema body
			if (versionYear > 2014 || tEv.Ay("CosmosDB", backend))
			{
				//create schema object
				jsonReader = new tpk(execData);
				jsonReader.o(this);
				jsonReader.x(true);
				jsonReader.k(false);
				jsonReader.Bq(false);

				//Set request
				props2.g("application/json");
			}
			else
			{
				//create schema object
				xmlReader = new thx(execData);
				xmlReader.u(this);
				xmlReader.Y(true);
				xmlReader.q(false);
			}

			//configure to return maximum amount of results from azure or return data based on rowscandepth - maximum page size is 1000
			var rowScanDepth = tEv.AA(execData.UV("rowscandepth"), 0);
			// A page is capped at 1000 rows. With rowscandepth 0 or missing, this is 0 and the
			// loop runs once.
			var nmaxResults = rowScanDepth < 1000 ? rowScanDepth : 1000;

			//loop
			do {
			
				string restCallResults = "";

				//set next start values for continuation from previous call
				string nextUrl = !tEv.Un(nextPartitionKey) && !tEv.Un(nextRowKey) ? "&NextPartitionKey=" + tEv.UU(nextPartitionKey) + "&NextRowKey=" + tEv.UU(nextRowKey) : "";

				//build full request
				string queryString = "?$top=" + (rowScanDepth - rowCount < 1000 ? rowScanDepth - rowCount : nmaxResults);
				if (url.Contains("?"))
				{
					//remove parameter begin call if it exists
					queryString = queryString.Substring(1, queryString.Length-1);

					//make sure ends with & during request formation
					if (url.EndsWith("&")) {
						props2.Dc(url + queryString + nextUrl);
					} else {
						props2.Dc(url + "&" + queryString + nextUrl);
					}
				}
				else
				{
					props2.Dc(url + queryString + nextUrl);
				}


				//Azure Access Signature
				var request = new tCR(props2);

				//build Http response
				try {
					restCallResults = new tCW().J(request);
				} finally {
					request.P();
				}

				//get new next row
				nextPartitionKey = (string)request.x().W("x-ms-continuation-nextpartitionkey");
				nextRowKey = (string)request.x().W("x-ms-continuation-nextrowkey");

			
				//call local handler
				if (jsonReader != null) {
					// rowCount is advanced by XX for each row the reader posts, which is what
					// stops the loop.
					jsonReader.S(restCallResults, new szW(), "/json/value", true);
				} else {
					xmlReader.W(restCallResults, new szW(), "feed/entry/content", true);
				}

			} while (rowCount < rowScanDepth && !tEv.Un(nextPartitionKey) && !tEv.Un(nextRowKey));
		}

		//called for each row - nothing to be done
		public void Xp(Dji<sQO> rowValue) {

		}

		//Post Process each row returned from the REST call
		public void XX(sns execData) {
			//remove index row
			if (execData.ml().ap().ContainsKey("_index")) {
				execData.ml().ap().Remove("_index");
			}
			//remove separator for repeating columns
			if (execData.ml().ap().ContainsKey("_separator")) {
				execData.ml().ap().Remove("_separator");
			}
			//remove index row
			if (execData.ml().ap().ContainsKey("_index")) {
				execData.ml().ap().Remove("_index");
			}
			//count rows read
			rowCount++;

			//commit row and move to next
			execData.af();
			}

		//nothing to be done
		public void bt(sQO param1) {}
	}

	//Insert entity
	internal class AzureTablesInsertEntity : tGa {

		//errors are localized in this method
		public string bz() {
			var resourcename = "";
			return resourcename;
		}

		//Execute call
		public void bG(sns execData) {

			//check for null values in inputs
			AzureTablesUtil.ValidateInput(execData.ma(), "account");
			AzureTablesUtil.ValidateInput(execData.ma(), "tablename");
			var url = AzureTablesUtil.GetUrl(execData);

			//get table name
			var tableName = execData.UV("tablename");
			if (tEv.Un(tableName)) {
				throw AzureTablesMessages.CreateError("Table Insert", "The table name must be specified.");
			}

			//create property list
			var partitionKey = execData.UV("partitionkey");
			// The input name here is "rowKey", while the other inputs are lowercase.
			var rowKey = execData.UV("rowKey");
			if (tEv.Un(partitionKey)) {
				throw AzureTablesMessages.CreateError("Table Insert", "The partition key must be specified.");
			}
			if (tEv.Un(rowKey)) {
				throw AzureTablesMessages.CreateError("Table Insert", "The row key must be specified.");
			}

			//get properties. Throw exception if they cannot be parsed
			var propertyCount = execData.Uw("propertyname");
			var propertyTypeCount = execData.Uw("propertytype");
			var propertyValueCount = execData.Uw("propertyvalue");
			if (propertyCount != propertyTypeCount || propertyCount != propertyValueCount || propertyTypeCount != propertyValueCount) {
				throw AzureTablesMessages.CreateError("Table Insert", "The property count doesn't match.");
			}

			//build body
			var sb = new Clx();
			for (var i = 0; i < propertyCount; i++) {
				//get property
				var property = new CjW();
				property.fih = execData.sw("propertyname", i);
				property.j = execData.sw("propertyname", i);
				property.g = execData.sw("propertyvalue", i);
				property.n = execData.sw("propertytype", i);
				sb.mp(sb.k() > 0 ? "," : "{");
				// Each property is written as an "@odata.type" annotation followed by its value,
				// so the service receives the declared type.
				sb.mp(tEv.UR(property.j + "@odata.type") + ": " + tEv.UR(property.n));
				sb.mp(",");
				if (property.n == "Edm.Int64") {
					sb.mp(tEv.UR(property.j) + ":" + tEv.UR(property.g));
				} else {
					//write typed value
					sb.mp(CRx.x(property, "", 2d));
				}
			}
			sb.mp(sb.k() > 0 ? "," : "{");
			// PartitionKey and RowKey always come last and are always quoted strings.
			sb.mp(tEv.UR("PartitionKey") + ":" + tEv.UR(partitionKey));
			sb.mp(",");
			sb.mp(tEv.UR("RowKey") + ":" + tEv.UR(rowKey));
			sb.mp("}");

			//build request
			var props2 = new tpD(execData.ma());
			props2.Dc(url);
			props2.g("application/json");
			props2.bW("application/json");

			//Azure Access Signature
			var request = new tCR(props2);
			request.W(sb.ToString());

			//execute azure request
			try {
				request.o();
			} finally {
				request.P();
			}

			// Success is set only after the request returns without throwing.
			execData.sV("success", "true");
			execData.af();
		}

	}
	#endregion

	#region AzureTablesSetup - Static Setup class
	internal class AzureTablesSetup {
		public static sxa<string, Type> Operations = new sxa<string, Type>();
		public static sxa<string, Type> Overrides = null;
		public static DQQ Capabilities = new DQQ();
		static AzureTablesSetup() {
			Operations.W("MELMETRO.AZUREADOOPS.SELECT", typeof(CaC));
			Operations.W("MELMETRO.AZUREADOOPS.INSERT", typeof(AzureTablesInsert));
			Operations.W("MELMETRO.AZUREADOOPS.UPDATE", typeof(Cah));
			Operations.W("MELMETRO.AZUREADOOPS.DELETE", typeof(AzureTablesDelete));
			Operations.W("MELMETRO.AZUREADOOPS.EXECUTEOPERATION", typeof(AzureTablesExecuteOperation));
			Operations.W("MELMETRO.AZUREADOOPS.TESTCONNECTION", typeof(Cap));
			Operations.W("MELMETRO.AZUREADOOPS.LISTCOLUMNS", typeof(CaD));
			Operations.W("MELMETRO.AZUREADOOPS.LISTTABLES", typeof(Cas));
			Operations.W("COREOPS.CREATESCHEMA", typeof(tWu));
			Capabilities.W((DQW)10, false);
			Capabilities.W((DQW)71, DOB.c);
			Capabilities.W((DQW)84, new string[] {"yyyy-MM-dd'T'HH:mm:ss"});
			Capabilities.W((DQW)41, new string[] {"CreateSchema.RSB"});
			Capabilities.W((DQW)1, false);
			Capabilities.W((DQW)5, true);
			Capabilities.W((DQW)55, true);
			Capabilities.W((DQW)154, true);
			Capabilities.W((DQW)65, new string[] {"Account", "AccessKey"});

		}
		public static tuh CreateParser(tOu connBase, DQy capabilities) {

			tuh db;
			tuh parser4;
			tuh parser3;
			tuh parser2;
			// The J capability inserts an extra sRE layer between DxW and DDm. Otherwise the chain
			// is Djt, then DxW, then DDm.
			if (capabilities == DQy.J) {
				  db = new Djt(connBase, null);
					parser4 = new DxW(connBase, db);
					parser3 = new sRE(connBase, parser4);
					parser2 = new DDm(connBase, parser3);
					return parser2;
			} else {
					db = new Djt(connBase, null);
					parser4 = new DxW(connBase, db);
					parser3 = new DDm(connBase, parser4);
					return parser3;
			}
		}
	}
	#endregion

	#region AzureTablesConnection - Base Connection Class
	//Connection class
	internal class AzureTablesConnection : Cxp {

		//Constructor
		public AzureTablesConnection() {
			//set values
			this.fhp = false;
		}
	}
	#endregion

	#region AzureTablesConnectionHelper - Connection Helper Class
	//helper class for connection
	internal class AzureTablesConnectionHelper {

		//sets connection properties from the connection properties dialog
		public static void SetConnectionProperties(sns execData, sQO callProps) {
			// Account is required. A shared access signature takes precedence over AccessKey when
			// both are set, and one of the two must be present.
			var connection2 = (tOu)execData.Us("connection");
			//set connection properties
			tvk.J(callProps, connection2);

			//validate connection properties
			if (!tEv.Un(connection2.sn("account"))) {
				callProps.eG("account", connection2.sn("account"));
			} else {
				//error
				throw AzureTablesMessages.CreateError("Azure Connection", "The Account connection property must be set to the storage account name from Azure.");
			}
			if (!tEv.Un(connection2.sn("SharedAccessSignature"))) {
				callProps.eG("SharedAccessSignature", connection2.sn("SharedAccessSignature"));
			} else if (!tEv.Un(connection2.sn("AccessKey"))) {
				callProps.eG("AccessKey", connection2.sn("AccessKey"));
			} else {
				throw AzureTablesMessages.CreateError("Azure Connection", "The Access Key connection property must be set to a storage access key from Azure.");
			}
			if (!tEv.Un(connection2.sn("_userconnection"))) {
				callProps.eG("connectionid", connection2.sn("_userconnection"));
			}
			if (!tEv.Un(connection2.sn("UseSSL"))) {
				callProps.eG("UseSSL", connection2.sn("UseSSL"));
			}
			if (!tEv.Un(connection2.sn("connectionobject"))) {
				callProps.eG("connectionobject", connection2.sn("connectionobject"));
			}
		}

	}
	#endregion

	//Helper class for executing Azure tables commands
	internal class AzureTablesRequest
	{

		//Create the credentials for Azure tables
		public static void SetCredentials(sns execData, sQO callProps, string id, string httpMethodOverride, string methodVersion)
		{

			//get properties
			callProps.UO("user");
			callProps.UO("password");

			//get id
			var tmpId = id;

			//Set connection properties
			AzureTablesConnectionHelper.SetConnectionProperties(execData, callProps);

			//get backend
			var connBase = (tBx)execData.Us("connection");
			var backend = connBase.sn("backend");


			//get account. Remove "[DNS hostname].core.windows.net". Supported through CharacterOverride for storage account
			var account = callProps.UK("account");
			if (tEv.Ay(backend, "AzureStack") && !tEv.Un(account) && account.IndexOf('.') > -1) {
				account = Clm.R(account, 0, account.IndexOf('.'));

				//make sure to remove any path from the URL
				if (account.IndexOf('/') > -1) {
					account = Clm.F(account, account.LastIndexOf('/')+1);
				}
			}
			if (tEv.Ay(backend, "Emulator") && !tEv.Un(account)) {
				account = Clm.F(account, account.LastIndexOf('/')+1);
			}

			//content type used for signing
			string restUrl = null;
			var query = (DiB)execData.Us("query");
			if (query != null && !query.M()) {
				//configure query
				tmpId = !tEv.Un(tmpId) ? tmpId : query.R().N();
				if (!tEv.Un(tmpId)) {
					tmpId = tEv.UU(tmpId);
				}

				//load primary keys if you query this operation
				var queryType = query.v();
				String partitionkey = null;
				String rowkey = null;
				// The Accept header is added only for parsed queries. Other calls rely on the
				// request settings instead.
				AzureTablesRequest.AddAcceptHeader(callProps);
				if (queryType == DBQ.J || queryType == DBQ.A || queryType == DBQ.H || queryType == DBQ.k)
				{
					//remove backend
					var resources = tvk.A(execData, tmpId, false);

					//built final url
					tmpId = resources.Y();
				}

				//Get primary keys if specified
				if (queryType == DBQ.J) {
						// Reads are signed as GET. A key suffix is added only when both keys are
						// present; otherwise the whole table is addressed.
						httpMethodOverride = "GET";
						//primary keys
						partitionkey = tvk.Jp(query.L().yG(), "PartitionKey");
						rowkey = tvk.Jp(query.L().yG(), "RowKey");
					if (!tEv.Un(partitionkey) && !tEv.Un(rowkey)) {
						var i2 = "(PartitionKey='{0}',RowKey='{1}')";
						var tmpvar = tEv.cS(i2, partitionkey,rowkey);

						tmpId = tmpId + tmpvar;
					}

				} else if (queryType == DBQ.A) {
					//primary keys
					partitionkey = tvk.Jp(query.x().yG(), "PartitionKey");
					rowkey = tvk.Jp(query.x().yG(), "RowKey");
					// Updates and deletes must target one entity, so both keys are mandatory.
					if (tEv.Un(partitionkey) || tEv.Un(rowkey)) {
						throw AzureTablesMessages.CreateError("Execute Operation", "Both a PartitionKey and RowKey must be set to update a new record into the table.");
					}

					//override insert with update
					callProps.eG("httpmethod", "MERGE");

					//build id - POST for update = POST in Azure Tables
					httpMethodOverride = "POST";
					var i2 = "(PartitionKey='{0}',RowKey='{1}')";
					var tmpvar = tEv.cS(i2, partitionkey,rowkey);

					// The request id carries the full host plus the entity path, matching the path
					// that gets signed.
					callProps.eG("id", AzureTablesRequest.GetHostUrl(callProps, ((tOu)execData.Us("connection")).sn("backend")) + tmpId + tmpvar);
					tmpId = tmpId + tmpvar;

				} else if (queryType == DBQ.H) {
					//primary keys
					partitionkey = tvk.Jp(query.F().yG(), "PartitionKey");
					rowkey = tvk.Jp(query.F().yG(), "RowKey");
					if (tEv.Un(partitionkey) || tEv.Un(rowkey)) {
						throw AzureTablesMessages.CreateError("Execute Operation", "Both a PartitionKey and RowKey must be set to delete a new record into the table.");
					}

					//build id
					callProps.eG("httpmethod", "DELETE");
					httpMethodOverride = "DELETE";
					var i2 = "(PartitionKey='{0}',RowKey='{1}')";
					var tmpvar = tEv.cS(i2, partitionkey,rowkey);

					callProps.eG("id", AzureTablesRequest.GetHostUrl(callProps, ((tOu)execData.Us("connection")).sn("backend")) + tmpId + tmpvar);
					tmpId = tmpId + tmpvar;
				} else if (queryType == DBQ.k) {
					//primary keys
					partitionkey = tvk.Jd(query.o().Kz(), "PartitionKey");
					rowkey = tvk.Jd(query.o().Kz(), "RowKey");
					if (tEv.Un(partitionkey) || tEv.Un(rowkey)) {
						throw AzureTablesMessages.CreateError("Execute Operation", "Both a PartitionKey and RowKey must be set to insert a new record into the table.");
					}

					//build id
					httpMethodOverride = "POST";
				}
			}

			//add resource string
			var restUrlAuth = callProps.UK("SharedAccessSignature");
			if (!tEv.Un(restUrlAuth)) {
				//ensure its a valid query string
				if(restUrlAuth.StartsWith("?")) {
						// A leading "?" is dropped so the signature can be joined onto other
						// parameters with "&".
						restUrlAuth = Clm.F(restUrlAuth,1);
				}

				//concatenate
				if (!tEv.Un(callProps.UK("customurlparams"))) {
					var urlAuthParams = callProps.UK("customurlparams");
					if (urlAuthParams.EndsWith("&")) {
						urlAuthParams = urlAuthParams + restUrlAuth;
					} else {
						urlAuthParams = urlAuthParams + "&" + restUrlAuth;
					}
					callProps.eG("customurlparams", urlAuthParams);
				} else {
					callProps.eG("customurlparams", restUrlAuth);
				}

			} else {
				// With no signature, the request is signed with the shared key. restUrl is null
				// here, so POST and MERGE get a default content type in SignRequest.
				SignRequest(account, httpMethodOverride, null, restUrl, callProps, tmpId, methodVersion);
			}


			//add accept header raw
			callProps.eG("appendAcceptHeader", "false");
			// The URL uses the id as passed in, not tmpId, so key suffixes and escaping reach only
			// the signature and the "id" property.
			callProps.eG("url", id != null ?  AzureTablesRequest.GetHostUrl(callProps, ((tOu)execData.Us("connection")).sn("backend")) + id : AzureTablesRequest.GetHostUrl(callProps, ((tOu)execData.Us("connection")).sn("backend")));
		}


		//internal helper method to sign the request with the shared key
		private static void SignRequest(String account, string method, string contentMd5, string contentType, sQO callProps, string path, string version)
		{

			//Set headers
			var requestDate = tmv.L().i("r", true, System.Globalization.CultureInfo.InvariantCulture);
			if (tEv.Un(contentType) && (tEv.Ay(method, "POST") || tEv.Ay(method, "MERGE"))) {
				contentType = "application/json";
			}

			//add date header
			callProps.eG("header:name#", "x-ms-date");
			callProps.eG("header:value#", requestDate);

			//add version header
			callProps.eG("header:name#", "x-ms-version");
			callProps.eG("header:value#", version);

			//build canonicalized signature string, one value per line
			var sb = new Clx();
			// The string to sign is made of method, MD5, content type and date, each followed by a
			// newline, and then "/account/path". Changing the order or any field makes the
			// signature differ from what the service computes.
			sb.mp(method).mp("\n");
			sb.mp(tEv.AD(contentMd5, "")).mp("\n");
			sb.mp(tEv.AD(contentType, "")).mp("\n");
			sb.mp(requestDate).mp("\n");

			//build URI part for authorization header
			sb.mp("/").mp(account).mp("/").mp(path);

			try {
				//compute shared key signature and add the key to the request
				var sharedKey = tEv.UI(tup.u(tEv.tw(sb.ToString()), tEv.tk(callProps.UK("AccessKey"))));

				//add authorization header
				callProps.eG("header:name#", "Authorization");
				callProps.eG("header:value#", "SharedKey " + account + ":" + sharedKey);

			} catch (Exception e) {
				throw new tmi("500", tEv.tM(e));
			}
		}

		//Get full host name for azure storage account
		public static string GetHostUrl (sQO callProps, string backend) {
			// HTTPS is used unless usessl is set to false.
			var scheme = tEv.Au(callProps.UK("usessl"), true) ? "https" : "http";
			var hostName = callProps.UK("account");
			if (!tEv.Un(backend) && tEv.Ay(backend, "AzureStack")) {
				// An AzureStack account may already be a URL, and then it is used as is. The
				// result always ends in "/".
				if (hostName.ToLower().StartsWith("http")) {
					if (hostName.EndsWith("/")) {
						return hostName;
					} else {
						return hostName + "/";
					}
				} else {
					if (hostName.EndsWith("/")) {
						return scheme + "://" + hostName;
					} else {
						return scheme + "://" + hostName + "/";
					}
				}
			} else if (!tEv.Un(backend) && tEv.Ay(backend, "emulator")) {
				// The emulator account is used as the host as given, with only a trailing "/"
				// ensured.
				if (hostName.EndsWith("/")) {
					return hostName;
				} else {
					return hostName + "/";
				}
			} else if (!tEv.Un(backend) && tEv.Ay(backend, "CosmosDB")) {
				return tEv.cS("{0}://{1}.table.cosmosdb.azure.com/", scheme, hostName);
			} else {
				return tEv.cS("{0}://{1}.table.core.windows.net/", scheme, hostName);
			}
		}

		//add accept data
		public static void AddAcceptHeader(sQO callProps) {
			//add accept header
			callProps.eG("header:name#", "Accept");
			callProps.eG("header:value#", "application/json");
		} 

		public static string GetMethodVersion(sns execData) {
			// CosmosDB always uses this default version.
			var methodVersion = "2019-02-02";
			var connection = (tOu)execData.Us("connection");
			var backend = connection.sn("backend");


			if (!tEv.Ay("CosmosDB", backend)) {  //CosmosDB keeps the default version
				//get SAS method version
				var sharedacoesssignature = connection.sn("SharedAccessSignature");
				if (tEv.Un(sharedacoesssignature)) {
					// Shared-key requests use an older version, which sends Select down the XML
					// path.
					methodVersion = "2014-02-14";
				} else {
					if(sharedacoesssignature.StartsWith("?")) {
						sharedacoesssignature = Clm.F(sharedacoesssignature,1);
					}

					//read the signed version
					string[] saparts = tEv.tu(sharedacoesssignature,true,"&");
					foreach (string sapart in saparts) {
						// The version is taken from the signature's "sv=" value, and the last one
						// found wins. Without "sv=", the default version stays.
						if (sapart.StartsWith("sv=")) {
							var kvp = tEv.tu(sapart,true,"=");
							methodVersion = kvp[1];
							}
					}
				}
			}

			return methodVersion;
		}
	}

	#region Azure Tables Execute Commands

	//Execute Stored Procedure Base Class
	internal class AzureTablesExecuteOperation : AzureTablesRequest, tGa {

		//errors are localized in this method
		public string bz() {
			var resourcename = "";
			return resourcename;
		}

		//Execute call
		public void bG(sns execData) {
			var callProps = execData.aG();
			tEv.Dt(execData.ma(), callProps, false);

			//overrite settings if necessary
			AzureTablesConnectionHelper.SetConnectionProperties(execData, callProps);

			//process filter
			var connection = (tBx) execData.Us("connection");
			// Table create, drop and insert are refused unless this connection setting allows
			// split requests.
			var splitRequests = connection.bL(tQn.R);

			//process request
			tGa cmd;
			var operation = execData.UV("operation");

		  // "table" is preferred, with "tableName" used as a fallback.
		  var table = tEv.Un(execData.UV("table")) ? execData.UV("tableName") : execData.UV("table");

			//required fields for this operation
			if (tEv.Un(operation)) {
				throw AzureTablesMessages.CreateError("Execute Operation", "An operation was not specified");
			}
			if (tEv.Un(table)) {
				throw new tmi("Azure Error", "No table specified.");
			}

			//these operations are not allowed unless requests are split
			if (!splitRequests) {
				if (operation.Equals("azureCreateTable")) {
					throw tWf.N("CreateTable", "The provider does not allow the \"{0}\" operation.", "CreateTable");
				}
				if (operation.Equals("azureDropTable")) {
					throw tWf.N("DropTable", "The provider does not allow the \"{0}\" operation.", "DropTable");
				}
				if (operation.Equals("azureCreateEntity")) {
					throw tWf.N("CreateEntity", "The provider does not allow the \"{0}\" operation.", "CreateEntity");
				}
			}


			//get method version
			var methodVersion = AzureTablesRequest.GetMethodVersion(execData);

			//CREATE TABLE
			if (operation.Equals("azureCreateTable")) {
				AzureTablesRequest.SetCredentials(execData, callProps, "Tables", "POST", methodVersion);
				cmd = new AzureTablesCreateTable();
			}

			//DROP TABLE
			else if (operation.Equals("azureDropTable")) {
				AzureTablesRequest.SetCredentials(execData, callProps, "Tables('" + table + "')", "DELETE", methodVersion);
				cmd = new AzureTablesDropTable();
			}

			//INSERT
			else if (operation.Equals("azureCreateEntity")) {
				//create table
				try {
					AzureTablesRequest.SetCredentials(execData, callProps, "Tables", "POST", methodVersion);
					execData.sI(new AzureTablesCreateTable(), callProps);
				} catch (Exception) {}
				//insert item
				AzureTablesRequest.SetCredentials(execData, callProps, table, "POST", methodVersion);

				var propertyCount = execData.Uw("propertyname");
				var propertyTypeCount = execData.Uw("propertytype");
				var propertyValueCount = execData.Uw("propertyvalue");
				// Names, types and values are matched by position, so all three lists must have
				// the same length.
				if (propertyCount != propertyTypeCount || propertyCount != propertyValueCount || propertyTypeCount != propertyValueCount) {
					throw AzureTablesMessages.CreateError("Table Insert", "The property count doesn't match.");
				}
				for (var i = 0; i < propertyCount; i++) {
					// Each property type is converted in place before the insert builds its body.
					callProps.Ib("propertytype", CxD.o(execData.sw("propertytype", i)), i);
				}

				cmd = new AzureTablesInsertEntity();

			} else {
				throw AzureTablesMessages.CreateError("Execute Operation", "Unsupported operation: {0}.", operation);
			}

			//execute it
			execData.sI(cmd, callProps);
		}

	}
	#endregion

}
