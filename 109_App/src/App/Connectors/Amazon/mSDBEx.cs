/*
 * Turns connector requests into domain and item operations. OperationRegistry maps upper-case
 * operation names to handler types. Each handler first calls OperationBase2.Initialize, which
 * builds Request from the context inputs and the connection settings that ConnectionSettingsMapper
 * copies in. It then adds its own attributes, such as domain, itemname, nexttoken and attrs:, and
 * passes Request and itself to cfg.wI. Each Finish ends with Context.Af; ExecuteInsert and
 * ExecuteUpdate first write the item ID back, and ExecuteSelect calls Af only for rows within its
 * limit. MessageCatalog holds Japanese text for English messages and builds the exceptions the
 * handlers throw.
 */
using System;
 

namespace App.Connectors.Amazon {
	internal class MessageCatalog:Lz {

		/// <summary>
		/// Shared instance that CreateError passes to oEz.G, so every error built here uses this
		/// one catalog.
		/// </summary>
		public static MessageCatalog Instance = new MessageCatalog();
		private ojt<string, string> messages = null;

		/// <summary>
		/// Each call passes an English message as the first argument and its Japanese text as the
		/// second; the English text is the key LocalizeMessage looks up, so it must match the
		/// caller's message exactly, including the {0} placeholders.
		/// </summary>
		protected internal MessageCatalog() {
			messages = new ojt<string, string>();
			messages.O(@"SELECT statement was not specified.", @"SELECTステートメントが指定されていません。");
			messages.O(@"No items found.", @"項目が見つかりませんでした。");
			messages.O(@"You must input an equal number of AttributeDefinitions_AttributeName and AttributeDefinitions_AttributeType.", @"attributedefinitions_attributenameとattributedefinitions_attributetypeの同数を入力する必要があります。");
			messages.O(@"An equal number of inputs for each of the GlobalSecondaryIndexes must be specified.", @"各GlobalSecondaryIndexesに対して同数の入力を指定する必要があります。");
			messages.O(@"At least one primary key must be specified and no more than two can be specified. If more keys are needed, insert them as GlobalSecondaryIndexes or LocalSecondaryIndexes.", @"1個以上のプライマリキーを指定する必要がありますが、2個以上のプライマリキーを指定できません。2個以上のキーが必要な場合は、GlobalSecondaryIndexesまたはLocalSecondaryIndexesとしてご入力ください。");
			messages.O(@"An equal number of primary attribute names and key types must be specified.", @"プライマリ属性名とキー型の同数を指定する必要があります。");
			messages.O(@"An equal number of inputs for each of the LocalSecondaryIndexes must be specified.", @"各LocalSecondaryIndexesに対して同数の入力を指定する必要があります。");
			messages.O(@"The input value type of {0} is invalid. Only the value types of B, BS, S, SS, N, and NS are available.", @"入力した{0}の値型は無効です。B、BS、S、SS、N、NSの値型だけが利用可能です。");
			messages.O(@"At least one attribute must be specified. A value and value type must be specified for each input attribute.", @"1つ以上の属性を指定する必要があります。入力した各属性に対する値と値型を指定する必要があります。");
			messages.O(@"A value and value type must be specified for each input ExclusiveStartKey.", @"入力した各exclusivestartkeyに対する値と値型を指定する必要があります。");
			messages.O(@"Both ReadCapacityUnits and WriteCapacityUnits must be specified in order to update Provisioned Throughput for the table.", @"テーブル用のProvisioned Throughputを更新するには、ReadCapacityUnitsとWriteCapacityUnitsの両方を指定する必要があります。");
			messages.O(@"This operation is not supported for the GAE platform.", @"この動作はGAEプラットフォームでサポートされていません。");
			messages.O(@"Invalid sort option",@"無効なソートオプション。");
			messages.O(@"Sort option cannot be inverted",@"ソートオプションを反転できません。");
			messages.O(@"The number of input parameter names (param_name) must match the number of parameter values (param_value)",@"パラメーター名（param_name）のエントリ数はパラメーター値（param_value）のエントリ数と同じでなければなりません。");
			messages.O(@"Unable to determine the name of the temporary table used to perform the batch operation.",@"バッチ操作の実行に使用する一時テーブルの名前を特定できません。");
			messages.O(@"An Access Key must be specified to connect to DynamoDB.",@"DynamoDBに接続するには、アクセスキーを指定する必要があります。");
			messages.O(@"A Secret Key must be specified to connect to DynamoDB.",@"DynamoDBに接続するには、シークレットキーを指定する必要があります。");
			messages.O(@"Invalid JSON input for the column {0}. Input the array in JSON format with no child elements.",@"列{0}のJSON入力が無効です。子要素を持たないJSON形式の配列を入力してください。");
			messages.O(@"Multiple values returned for a single-value column.",@"単一値の列に対して複数の値が返されました。");
			messages.O(@"OR is not available: DynamoDB supports combining conditions with only the AND operator.",@"OR演算子は使用できません。DynamoDBは、AND演算子を使用した条件の組み合わせだけをサポートします。");
			messages.O(@"An array column must be filtered by the CONTAINS or BETWEEN keyword.",@"配列列は、CONTAINSまたはBETWEENキーワードによってフィルター処理する必要があります。");
			messages.O(@"No tables found. Please check your connection settings.",@"テーブルがありません。接続設定を確認してください。");
			messages.O(@"The conditions for an update must use the = or IS operator. More advanced conditions are not supported by DynamoDB.",@"更新の条件には、=またはIS演算子を使用する必要があります。DynamoDBは、これより高度な条件をサポートしていません。");
		}

		/// <summary>
		/// Returns s unchanged unless sLang equals oEz.d and the lookup in messages gives a
		/// non-null result; a message missing from the catalog therefore falls back to its English
		/// text.
		/// </summary>
		public string LocalizeMessage(string sLang, string s) {
			string sRet = s;
			if (sLang.Equals(oEz.d)) {
				string tmp = messages.M(s);
				if (tmp!=null) {
					sRet = tmp;
				}
			}
			return sRet;
		}

		/// <summary>
		/// Returns the exception rather than throwing it, so callers write "throw
		/// MessageCatalog.CreateError(...)"; args fill placeholders such as {0} in s.
		/// </summary>
		public static ResultStateException CreateError(string @base, string s, params object[] args) {
			ResultStateException ex = oEz.G(MessageCatalog.Instance, @base, s, args);
			return ex;
		}



	}





	/// <summary>
	/// Copies settings from the language service's "_connection" record onto a request record.
	/// </summary>
	internal class ConnectionSettingsMapper {

		/// <summary>
		/// Each setting is copied only when ConnectorUtil.XE reports false for it, so an absent
		/// setting leaves input untouched. Several keys are renamed on the way, e.g. FirewallServer
		/// becomes firewall_server and ProxyPort becomes proxy_port, and the request side must use
		/// those names.
		/// </summary>
		public static void CopyConnectionSettings(ConnectorContext cfg, oFs input) {
			ogL lang = (ogL)cfg.Ld("language.service");
			oFs conn = lang.AS("_connection");
			if (!ConnectorUtil.XE(conn.GetAttr("accesskey"))) {
				input.SetAttr("accesskey", conn.GetAttr("accesskey"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("secretkey"))) {
				input.SetAttr("secretkey", conn.GetAttr("secretkey"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("table"))) {
				input.SetAttr("table", conn.GetAttr("table"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("cacheconnection"))) {
				input.SetAttr("cacheconnection", conn.GetAttr("cacheconnection"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("cachelocation"))) {
				input.SetAttr("cachelocation", conn.GetAttr("cachelocation"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("cachemetadata"))) {
				input.SetAttr("cachemetadata", conn.GetAttr("cachemetadata"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("cacheprovider"))) {
				input.SetAttr("cacheprovider", conn.GetAttr("cacheprovider"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("offline"))) {
				input.SetAttr("offline", conn.GetAttr("offline"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("region"))) {
				input.SetAttr("region", conn.GetAttr("region"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("readonly"))) {
				input.SetAttr("readonly", conn.GetAttr("readonly"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("tables"))) {
				input.SetAttr("tables", conn.GetAttr("tables"));
			}
			// Verbosity is always written, even with no setting: it defaults to 1, and a
			// "verbosity" setting is passed through ConnectorUtil.XG.
			int verbosity = 1;
			if (!ConnectorUtil.XE(conn.GetAttr("verbosity"))) {
				verbosity = ConnectorUtil.XG(conn.GetAttr("verbosity"));
			}
			input.SetAttr("Verbosity", "" + verbosity);
			// Logfile is copied only when verbosity is above 1, so with the default of 1 a
			// configured logfile is ignored.
			if (!ConnectorUtil.XE(conn.GetAttr("logfile"))&&verbosity > 1) {
				input.SetAttr("Logfile", conn.GetAttr("logfile"));
			}
			// The source key is "Timeout" but the request key is lower-case "timeout".
			if (!ConnectorUtil.XE(conn.GetAttr("Timeout"))) {
				input.SetAttr("timeout", conn.GetAttr("Timeout"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("recordtofile"))) {
				input.SetAttr("recordtofile", conn.GetAttr("recordtofile"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("FirewallServer"))) {
				input.SetAttr("firewall_server", conn.GetAttr("FirewallServer"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("FirewallType"))) {
				input.SetAttr("firewall_type", conn.GetAttr("FirewallType"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("FirewallUser"))) {
				input.SetAttr("firewall_user", conn.GetAttr("FirewallUser"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("FirewallPassword"))) {
				input.SetAttr("firewall_password", conn.GetAttr("FirewallPassword"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("FirewallPort"))) {
				input.SetAttr("firewall_port", conn.GetAttr("FirewallPort"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("ProxyAutoDetect"))) {
				// ProxyAutoDetect is the only value changed on copy: it is upper-cased, e.g.
				// "true" becomes "TRUE".
				input.SetAttr("proxy_auto", conn.GetAttr("ProxyAutoDetect").ToUpper());
			}
			if (!ConnectorUtil.XE(conn.GetAttr("ProxyServer"))) {
				input.SetAttr("proxy_server", conn.GetAttr("ProxyServer"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("ProxyUser"))) {
				input.SetAttr("proxy_user", conn.GetAttr("ProxyUser"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("ProxyPassword"))) {
				input.SetAttr("proxy_password", conn.GetAttr("ProxyPassword"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("ProxyPort"))) {
				input.SetAttr("proxy_port", conn.GetAttr("ProxyPort"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("ProxyAuthScheme"))) {
				input.SetAttr("proxy_authscheme", conn.GetAttr("ProxyAuthScheme"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("ProxySSLType"))) {
				input.SetAttr("proxy_ssltype", conn.GetAttr("ProxySSLType"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("SSLCert"))) {
				input.SetAttr("sslCert", conn.GetAttr("SSLCert"));
			}
			if (!ConnectorUtil.XE(conn.GetAttr("UseManagedSecurityAPI"))) {
				input.SetAttr("usemanagedsecurityapi", conn.GetAttr("UseManagedSecurityAPI"));
			}
		}

	}



	/// <summary>
	/// Common state for the operation handlers. Context, Request and Connection stay null until
	/// set: Initialize sets the first two, and only the insert and update handlers set Connection.
	/// </summary>
	internal class OperationBase2 {

		protected internal ojg Buffer = new ojg();
		protected internal ConnectorContext Context = null;
		protected internal oFs Request = null;
		protected internal oFs Connection = null;

		/// <summary>
		/// Must run before any other use of Request or Context; each Finish calls Context.Af and
		/// would fail on the null Context otherwise.
		/// </summary>
		protected internal void Initialize(ConnectorContext cfg) {
			Context = cfg;
			Request = cfg.Ad();
			// The context's inputs from cfg.vZ() go into Request first; the connection settings
			// are applied after them.
			ConnectorUtil.wi(cfg.vZ(), Request, false);
			ConnectionSettingsMapper.CopyConnectionSettings(cfg, Request);
		}
	}





	/// <summary>
	/// Static lookup from operation names to the handler types that serve them, filled once in the
	/// static constructor.
	/// </summary>
	internal class OperationRegistry {

		public static ojt<string, System.Type> OperationTypes;
		public static ojt<string, System.Type> TypeCache;
		public static bool IsLoaded;
		public static bool IsInitialized;
		public static string[] Keywords;
		public static string[] Aliases;


		/// <summary>
		/// Runs once, before the first use of the class; Ij.y receives a new QueryFactory before
		/// the eight operation names are mapped.
		/// </summary>
		static OperationRegistry() {
			IsLoaded = false;
			IsInitialized = false;
			Keywords = null;
			Aliases = null;
			OperationTypes = new ojt<string, System.Type>();
			TypeCache = null;
			Ij.y(new QueryFactory());

			// Keys are upper-case and fully qualified; a caller must use the same spelling to find
			// a handler.
			OperationTypes.O("MELMETRO.SIMPLEDBADOOPS.SYSTABLES", typeof(ListDomainsHandler));
			OperationTypes.O("MELMETRO.SIMPLEDBADOOPS.SYSTABLECOLUMNS", typeof(TableSchemaHandler));
			OperationTypes.O("MELMETRO.SIMPLEDBADOOPS.CREATETABLE", typeof(CreateTable));
			OperationTypes.O("MELMETRO.SIMPLEDBADOOPS.DELETETABLE", typeof(DropTable));
			OperationTypes.O("MELMETRO.SIMPLEDBADOOPS.EXECUTESELECT", typeof(ExecuteSelect));
			OperationTypes.O("MELMETRO.SIMPLEDBADOOPS.EXECUTEINSERT", typeof(ExecuteInsert));
			OperationTypes.O("MELMETRO.SIMPLEDBADOOPS.EXECUTEDELETE", typeof(ExecuteDelete));
			OperationTypes.O("MELMETRO.SIMPLEDBADOOPS.EXECUTEUPDATE", typeof(ExecuteUpdate));

		}


		public static LI Log = new LI();
	}


    /// <summary>
    /// Creates a domain named by the request's "table" setting.
    /// </summary>
    internal class CreateTable : OperationBase2, IRequestHandler, IDescribedHandler
	{

		public void Execute(ConnectorContext cfg)
		{
			Initialize(cfg);
			ogL lang = (ogL)(cfg.Ld(@"language.service"));
			oFs query = lang.AS(@"_query");
			// The table name is copied to "domain", which the operation reads; with no table, no
			// domain is set.
			if (!ConnectorUtil.XE((string)(Request.GetAttr(@"table")))) {
				Request.SetAttr(@"domain", Request.GetAttr(@"table"));
			}

			// Buffer is shared per handler instance, so it is cleared before each operation.
			Buffer.Clear();
			// Hands Request to CreateDomainOperation and passes this handler as the third
			// argument.
			cfg.wI(new CreateDomainOperation(), Request, this);
		}

		public string GetInfo()
		{
			oRk sb = new oRk();
			sb.Lo(@"<rsb:info                     desc='Executes a stored procedure.'>");
			sb.Lo(@"<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.Lo(@"<output name='result'         desc='Whether or not teh table was deleted.' />");
			sb.Lo(@"</rsb:info>");
			string retval = sb.ToString();
			return retval;
		}

		/// <summary>
		/// Ignores its argument and only signals Context.
		/// </summary>
		public void Finish(oFs iNPUTS)
		{
			Context.Af();
		}
	}


    /// <summary>
    /// Same flow as CreateTable, except it deletes the domain named by "table".
    /// </summary>
    internal class DropTable : OperationBase2, IRequestHandler, IDescribedHandler
	{

		public void Execute(ConnectorContext cfg)
		{
			Initialize(cfg);
			ogL lang = (ogL)(cfg.Ld(@"language.service"));
			oFs query = lang.AS(@"_query");
			if (!ConnectorUtil.XE((string)(Request.GetAttr(@"table")))) {
				Request.SetAttr(@"domain", Request.GetAttr(@"table"));
			}

			Buffer.Clear();
			cfg.wI(new DeleteDomainOperation(), Request, this);
		}

		public string GetInfo()
		{
			oRk sb = new oRk();
			sb.Lo(@"<rsb:info                     desc='Executes a stored procedure.'>");
			sb.Lo(@"<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.Lo(@"<output name='result'         desc='Whether or not teh table was deleted.' />");
			sb.Lo(@"</rsb:info>");
			string retval = sb.ToString();
			return retval;
		}

		public void Finish(oFs iNPUTS)
		{
			Context.Af();
		}

	}


    /// <summary>
    /// Deletes one item, chosen by the "ID" input, from the table named in the query.
    /// </summary>
    internal class ExecuteDelete : OperationBase2, IRequestHandler, IDescribedHandler
	{

		public void Execute(ConnectorContext cfg)
		{
			Initialize(cfg);
			ogL lang = (ogL)(cfg.Ld(@"language.service"));
			oFs query = lang.AS(@"_query");
			// A paging token from a previous call ("rows@next") is passed on as "nexttoken".
			if (!ConnectorUtil.XE((string)(cfg.AZ(@"rows@next")))) {
				Request.SetAttr(@"nexttoken", cfg.AZ(@"rows@next"));
			}
			// An ID is required; without one the handler throws before anything is sent.
			if (!ConnectorUtil.XE((string)(cfg.AZ(@"ID")))) {
				Request.SetAttr(@"itemname", cfg.AZ(@"ID"));
			} else {

				throw MessageCatalog.CreateError("SimpleDB Exception", "The ID must be specified to delete a row in Amazon Simple DB.");

			}
			// Here the domain comes from the query's "table", not from the connection's table
			// setting.
			Request.SetAttr(@"domain", query.GetAttr(@"table"));

			Buffer.Clear();
			cfg.wI(new DeleteItemOperation(), Request, this);
		}

		public string GetInfo()
		{
			oRk sb = new oRk();
			sb.Lo(@"<rsb:info                     desc='Executes a stored procedure.'>");
			sb.Lo(@"<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.Lo(@"<output name='result'         desc='Whether or not teh table was deleted.' />");
			sb.Lo(@"</rsb:info>");
			string retval = sb.ToString();
			return retval;
		}

		public void Finish(oFs iNPUTS)
		{
			Context.Af();
		}

	}


    /// <summary>
    /// Writes one item: the query table becomes the domain, the "ID" input the item name, and every
    /// other input an attribute.
    /// </summary>
    internal class ExecuteInsert : OperationBase2, IRequestHandler, IDescribedHandler
	{

		public void Execute(ConnectorContext cfg)
		{
			string col = (string)(""), colIn = (string)("");
			string tbl = (string)("");
			Initialize(cfg);

			ogL lang = (ogL)(cfg.Ld(@"language.service"));
			Connection = lang.AS(@"_connection");
			oFs query = lang.AS(@"_query");

			if (!ConnectorUtil.XE(cfg.AZ("rows@next"))) {
				Request.SetAttr("nexttoken", cfg.AZ("rows@next"));
			}
			// A table is required; without one the handler throws before the column lookup.
			if (ConnectorUtil.XE(query.GetAttr("table"))) {

				throw MessageCatalog.CreateError("SimpleDB Exception", "The Domain must be specified to update a row in Amazon Simple DB.");
			}
			tbl = query.GetAttr("table");

			// Looks up the table's columns with a separate request built on the same connection
			// object, and turns each row into a "map:<ColumnName>" entry holding its InternalName;
			// rows without an InternalName are skipped.
			oFs execmd = cfg.Ad();
			execmd.SetAttr("query:table", tbl);
			execmd.SetAttr("connectionobject", Connection.GetAttr("connectionobject"));
			oFs[] cmdList = cfg.fe(new cd(), execmd);
			int cntr = 0;
			while (cntr < cmdList.Length) {
				col = "map:" + cmdList[cntr].GetAttr("ColumnName");
				colIn = cmdList[cntr].GetAttr("InternalName");
				if (!ConnectorUtil.XE(col) && !ConnectorUtil.XE(colIn)) {
					Request.SetAttr(col, colIn);
				}
				cntr++;
			}
			// The ID is kept in the Id field so that Finish can return it through Context.
			if (!ConnectorUtil.XE(cfg.AZ("ID"))) {
				Id = cfg.AZ("ID");
			} else {

				throw MessageCatalog.CreateError("SimpleDB Exception", "The ID must be specified to update a row in Amazon Simple DB.");

			}
			// Every input except "table" and "@x-http-method" becomes "attrs:<name>". For example,
			// inputs table=T, Name=Bob, ID=5 give attrs:Name=Bob and attrs:ID=5; the ID is copied
			// too.
			String[] atts = cfg.vZ().ListAttrs();

			cntr = 0;
			while (cntr < atts.Length) {
				String att =(string)(atts[cntr]);
				if (!att.Equals("table") && !att.Equals("@x-http-method")) {
					Request.SetAttr("attrs:" + att, cfg.AZ(att));
				}
				cntr++;
			}

			// Domain and item name are set after the attribute loop.
			Request.SetAttr("domain", tbl);
			Request.SetAttr("itemname", Id);
			Buffer.Clear();
			cfg.wI(new SimpleDbPutAttributes(), Request, this);

		}

		public string GetInfo()
		{
			oRk sb = new oRk();
			sb.Lo("<rsb:info                     desc='Executes a stored procedure.'>");
			sb.Lo("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.Lo("<output name='result'         desc='Whether or not the row was inserted.' />");
			sb.Lo("</rsb:info>");
			string retval = sb.ToString();
			return retval;
		}

		/// <summary>
		/// Writes the stored ID back under "ID" before signalling Context.
		/// </summary>
		public void Finish(oFs iNPUTS)
		{
			Context.fN("ID", Id);
			Context.Af();
		}

		private string Id = "";

	}


    /// <summary>
    /// Reads items, either one item by "id" or a whole query, and caps the rows passed on at the
    /// query's "limit".
    /// </summary>
    internal class ExecuteSelect : OperationBase2, IRequestHandler, IDescribedHandler
	{

		/// <summary>
		/// These counters are static, so they are shared by every ExecuteSelect and every query;
		/// rowCount is reset only when a call carries no paging token.
		/// </summary>
		private static int rowCount;
		/// <summary>
		/// Set from the query's "limit"; 0 or less means no cap.
		/// </summary>
		private static int rowLimit = 0;

		public void Execute(ConnectorContext cfg)
		{
			Initialize(cfg);

			// A call with no paging token starts a new result, so the shared row count restarts at
			// zero; later pages keep counting.
			if (ConnectorUtil.XE((string)(cfg.AZ(@"rows@next")))) {
				rowCount = 0;
			}
			ogL lang = (ogL)(cfg.Ld(@"language.service"));
			if (!ConnectorUtil.XE((string)(cfg.AZ(@"rows@next")))) {
				Request.SetAttr(@"nexttoken", cfg.AZ(@"rows@next"));
			}
			oFs query = lang.AS(@"_query");
			Buffer.Clear();
			// With an "id" input, a single item is fetched by name and the limit checks are
			// skipped.
			if (!ConnectorUtil.XE((string)(cfg.AZ("id")))) {
				Request.SetAttr("itemname", cfg.AZ("id"));
				Request.SetAttr("domain", query.GetAttr("table"));
				cfg.wI(new SimpleDbGetItem(), Request, this);
			} else {
				// Returns without querying once the count has reached the limit; this check uses
				// rowLimit as left by earlier calls, and the new "limit" is read only after it.
				if (rowLimit > 0 && rowCount >= rowLimit) {
					return;
				}
				if (!ConnectorUtil.XE((string)(query.GetAttr("limit")))) {
					rowLimit = ConnectorUtil.XG(query.GetAttr("limit"));
				}

				// The query text comes from the query's "amazonquery" attribute.
				Request.SetAttr("query", query.GetAttr("amazonquery"));

				cfg.wI(new SimpleDbQuery(), Request, this);

			}
		}

		public string GetInfo()
		{
			oRk sb = new oRk();
			sb.Lo(@"<rsb:info                     desc='Executes a stored procedure.'>");
			sb.Lo(@"<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.Lo(@"<output name='result'         desc='Whether or not the table was deleted.' />");
			sb.Lo(@"</rsb:info>");
			string retval = sb.ToString();
			return retval;
		}

		/// <summary>
		/// Handles one row. Rows past the limit are skipped whole and do not reach Context.Af.
		/// </summary>
		public void Finish(oFs iNPUTS)
		{
			if (rowLimit <= 0 || rowCount < rowLimit) {
				rowCount++;

				// Each multi-valued attribute except "id" is joined into one comma-separated
				// value; e.g. color with values red and blue becomes "red,blue".
				foreach (string att in iNPUTS.ListAttrs()) {
					if(!att.Equals("id")) {
						if(iNPUTS.GetAttrCount(att) > 1) {
							string allAtt = "";
							for(int i = 0; i < iNPUTS.GetAttrCount(att); i++) {
								allAtt += iNPUTS.GetAttr(att, i);
								if(i < iNPUTS.GetAttrCount(att) - 1) {
									allAtt += ",";
								}
							}
							iNPUTS.SetAttr(att, allAtt);
						}
					}
				}
				// A next-page token from the response is exposed as "rows@next", the value a later
				// Execute reads to continue paging.
				if (!ConnectorUtil.XE((string)(iNPUTS.GetAttr("meta:nexttoken")))) {
					iNPUTS.SetAttr("rows@next", iNPUTS.GetAttr("meta:nexttoken"));
				}

				Context.Af();
			}
		}

	}


    /// <summary>
    /// Same flow as ExecuteInsert, but every copied attribute is also named under "replace#".
    /// </summary>
    internal class ExecuteUpdate : OperationBase2, IRequestHandler, IDescribedHandler
	{

		public void Execute(ConnectorContext cfg)
		{
			string col = (string)(""), colIn = (string)("");
			string tbl = (string)("");
			Initialize(cfg);

			ogL lang = (ogL)(cfg.Ld(@"language.service"));
			Connection = lang.AS(@"_connection");
			oFs query = lang.AS(@"_query");

			if (!ConnectorUtil.XE(cfg.AZ("rows@next"))) {
				Request.SetAttr("nexttoken", cfg.AZ("rows@next"));
			}
			if (ConnectorUtil.XE(query.GetAttr("table"))) {

				throw MessageCatalog.CreateError("SimpleDB Exception", "The Domain must be specified to update a row in Amazon Simple DB.");
			}
			tbl = query.GetAttr("table");

			oFs execmd = cfg.Ad();
			execmd.SetAttr("query:table", tbl);
			execmd.SetAttr("connectionobject", Connection.GetAttr("connectionobject"));
			oFs[] cmdList = cfg.fe(new cd(), execmd);
			int cntr = 0;
			while (cntr < cmdList.Length) {
				col = "map:" + cmdList[cntr].GetAttr("ColumnName");
				colIn = cmdList[cntr].GetAttr("InternalName");
				if (!ConnectorUtil.XE(col) && !ConnectorUtil.XE(colIn)) {
					Request.SetAttr(col, colIn);
				}
				cntr++;
			}
			// The ID is kept in itemId so that Finish can return it through Context.
			if (!ConnectorUtil.XE(cfg.AZ("ID"))) {
				itemId = cfg.AZ("ID");
			} else {

				throw MessageCatalog.CreateError("SimpleDB Exception", "The ID must be specified to update a row in Amazon Simple DB.");

			}
			String[] atts = cfg.vZ().ListAttrs();

			cntr = 0;
			while (cntr < atts.Length) {
				String att =(string)(atts[cntr]);
				if (!att.Equals("table") && !att.Equals("@x-http-method")) {
					Request.SetAttr("attrs:" + att, cfg.AZ(att));
					// Each copied input name is also set under "replace#", next to its "attrs:"
					// value.
					Request.SetAttr("replace#", att);
				}
				cntr++;
			}

			Request.SetAttr("domain", tbl);
			Request.SetAttr("itemname", itemId);
			Buffer.Clear();
			cfg.wI(new SimpleDbPutAttributes(), Request, this);


		}

		public string GetInfo()
		{
			oRk sb = new oRk();
			sb.Lo(@"<rsb:info                     desc='Executes a stored procedure.'>");
			sb.Lo(@"<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.Lo(@"<output name='result'         desc='Whether or not teh table was deleted.' />");
			sb.Lo(@"</rsb:info>");
			string retval = sb.ToString();
			return retval;
		}

		/// <summary>
		/// Writes the stored ID back under "ID" before signalling Context.
		/// </summary>
		public void Finish(oFs iNPUTS)
		{
			Context.fN("ID", itemId);
			Context.Af();
		}

		private string itemId = "";

	}

}
