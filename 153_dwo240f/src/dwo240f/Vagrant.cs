/*
 * Implements several remote operations on one pattern: each Exec creates a request object, passes
 * it with the context to VqM.y, and, when LA.R() is true, switches it to the platform HTTP client.
 * It then copies context inputs into the request and sends it. VqD failures are recorded with
 * VqM.y and handed to VqM.m instead of being rethrown; other RSBException failures are recorded
 * and rethrown, so result rows are pushed only on the first path. Operations with a gY method
 * build result rows there from the request or the current output item. VAB holds a static message
 * table whose single instance backs the VAB.U and VAB.y error helpers.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace dwo240f
{
	/// <summary>
	/// Adds one entry per login from the LoginName input to a single request, sends it with the
	/// Role input, and pushes exactly one row holding Success.
	/// </summary>
	internal class VAM: MelmeTro.RSBOperation
	{
		private readonly bool useAlternateCall = false;

		public void Exec(MelmeTro.RSBContext context)
		{
			VqN request =  new VqN(this);

			VqM.y(context,  request);

			// When LA.R() is true, LA.TL runs on the context and the request gets the option
			// string UsePlatformHTTPClient=true before any other input is set.
			bool g = LA.R();
			if (g) 
			{	
				LA.TL(context, null);
				request.ji("UsePlatformHTTPClient=true");
			}

			string userNames = context.GetInput("LoginName");
			// The LoginName input is split with "," as separator, so an input of two
			// comma-separated logins gives two loop passes, with n = 0 and n = 1.
			string[] users = LA.M(userNames, true, ",", true);

			for (int n = 0; n < users.Length; n++) 
			{
				// l() runs once per login ahead of w(n, ...), so the entry for index n is added
				// before its login is written into it.
				request.l();
				request.w(n, users[n]);
			}

			string roleName = context.GetInput("Role");

			bool success = false;
			try
			{
				if (useAlternateCall)
					request.b(roleName);
				else
					request.G(roleName);
				success = true;
			}
			catch (VqD ex)
			{
				// A VqD is recorded and reported through VqM.m but not rethrown, so execution
				// continues to the Success output.
				VqM.y(context, (VJh)request, ex);
				VqM.m(context, ex);
			}
			catch  (MelmeTro.RSBException ex) 
			{
				// Any other RSBException is rethrown after recording, so no Success row is pushed.
				VqM.y(context, (VJh)request, ex);
				throw;
			}

			context.SetOutput("Success", LA.Gi(success));
			context.PushItem();
		}

		public string Info()
		{
			string strinfo="";
			return strinfo;
		}
	}

	/// <summary>
	/// Refreshes an OAuth token: reads the host id and realm for siteURL, posts client_id, resource
	/// and the refresh token, and stores the result through VON.t.
	/// </summary>
	internal class VAu: MelmeTro.RSBOperation, WW //Refresh
	{
		public void Exec(MelmeTro.RSBContext context)
		{
			// Must run before the try block; the catch handler reads connection.Xj() from the same
			// object.
			JfC connection = VON.U(context); //Execute first to update connection properties
			try
			{
				connection.JQ("refresh");
				string tenantId = VON.c(context.GetInput("siteURL"));
				string realm = VON.l(context, context.GetInput("siteURL"));

				// An empty tenant id or realm stops the refresh before any token request is built.
				if (LA.Gh(tenantId))
					throw new MelmeTro.RSBException("SharePoint Exception", "Retrieving SharePoint host name failed.");

				if (LA.Gh(realm))
					throw new MelmeTro.RSBException("SharePoint Exception", "Retrieving SharePoint realm failed.");
				
				// The token endpoint comes from formatting VON.y with the realm.
				connection.U(LA.EV(VON.y, realm));
				JAC jac = new JAC();
				// With client_id "abc" and realm "r1" the value sent is "abc@r1"; the resource is
				// built the same way, e.g. VON.I + "/t@r1" for tenant "t".
				jac.j("client_id", context.GetInput("client_id")+"@"+realm);
				jac.j("resource", VON.I+"/"+tenantId+"@"+realm);
				connection.JR(jac);
				connection.kd(context.GetInput("oauthrefreshtoken"));
				
				JfB.d(connection, context, true, 0);
				
				VON.t(context, connection);
			}
			catch (MelmeTro.RSBException ex)
			{
				// On failure, the final URL reached by the connection is handed to a Wu helper
				// instead of surfacing the error. The original exception is thrown again only if
				// that handling itself fails.
				try
				{
					string finalUrl = connection.Xj();

					Wu m = new Wu(context);
					m.ux(this);

					m.c(finalUrl);
				}
				catch (Exception)
				{
					throw ex;
				}
			}
		}

		/// <summary>
		/// Each row delivered here is turned into an exception built from its message attribute,
		/// using "500" as the resource key.
		/// </summary>
		public void gY(MelmeTro.RSBContext context)
		{
			string strMessage = context.GetOutputItem().GetAttr("message");
			throw VAB.y("500", strMessage);
		}

		public void gX(gEA<MelmeTro.RSBItem> rows)
		{
			
		}

		public string Info()
		{
			string strinfo="";
			return strinfo;
		}
	}
	//AbstractResources_ja 
	internal class VAB: W
	{
		/// <summary>
		/// Single instance, created in the static constructor; it holds the message table and backs
		/// the static U and y helpers.
		/// </summary>
		public static VAB M;
		/// <summary>
		/// Column type error text, formatted once in the static constructor with the entries of
		/// VqM.T joined by commas.
		/// </summary>
		public static readonly string i;

		/// <summary>
		/// Maps English message text to alternate text; the English text itself is the lookup key.
		/// </summary>
		private DPL<string, string> u = null;

		protected internal VAB()
			: base()
		{
			u = new DPL<string, string>();

			u.e("URL is null or empty.", "URL が null または空です。");
			u.e("The new attachment URL could not be retrieved: {0}", "新しい添付ファイルのURLが取得できませんでした: {0}");
			u.e("The local filename is invalid.", "指定されたローカルファイル名が無効です。");
			u.e("Your parameter names and values must contain the same number of entries.", "パラメータ名のエントリ数はパラメータ値のエントリ数と同じでなければなりません。");
			u.e("This operation is not supported in the GAE platform.", "この操作はGAEプラットフォームでサポートされていません。");
			u.e("Invalid URL: {0}", "無効なURL: {0}");
			u.e("The remote file must be specified.", "リモートファイルを指定する必要があります!");
			u.e("The user, password, or site URL cannot be empty.", "ユーザー、パスワード、またはWebサイトのURLを空にすることはできません。");
			u.e("The site URL cannot be empty.", "WebサイトのURLを空にすることはできません。");
			u.e("Each MetadataName must have a corresponding MetadataValue.", "各MetadataNameに対応するMetadataValueを指定する必要があります。");
			u.e("To perform Single Sign On, you must use the NTLM or NEGOTIATE Auth Scheme.", "NTLMとNEGOTIATE認証方式でシングルなサインオンのみを使用することができます。");
			u.e("You must either set a password, provide an auth cookie, or enable SSO to connect to SharePoint.", "SharePointに接続するには、パスワードの設定、認証クッキーの設定、SSOの有効化のいずれかを行う必要があります。");
			u.e("You must either set an auth cookie or specify a username and password to connect to SharePoint Online.", "SharePointオンラインに接続するには、認証クッキーを設定するか、またはユーザー名とパスワードを指定する必要があります。");
			u.e("You must specify the Location connection string property or specify the Schema Directory where the schema file will be written.", "Location接続文字列プロパティを指定するか、またはスキーマファイルが書き込まれるSchemaDirectoryを指定する必要があります。");
			u.e("The list must be specified.", "リストを指定する必要があります。");
			u.e("Specify the {0} to delete data from {1}.", "{1}からデータを削除するためには、{0}を指定します。");
			u.e("The list in which the item is to be inserted must be specified.", "項目が挿入されるリストを指定する必要があります。");
			u.e("Specify the {0} column  to update data in the {1} table.", "{1}テーブルにデータを更新するためには、{0}列を指定します。");
			u.e("Invalid Id.", "無効なID。");
			u.e("A taxonomy field with the name {0} could not be located.", "{0}という分類法フィールドが見つかりませんでした。");
			u.e("Unsupported operator in filter criteria: [{0}]", "フィルタ基準にサポートされていない演算子があります: [{0}]");
			u.e("There may be additional results to return that were missed by the query. Specify a higher page size to get all results.", "クエリによって返さない結果があるかもしれません。すべての結果を取得するためには、より大きなページサイズを指定してください。");
			u.e("The request to SharePoint Online could not be authenticated. {0}", "The request to SharePoint Online could not be authenticated. {0}");
			u.e("The authentication cookie could not be retrieved from SharePoint Online.", "The authentication cookie could not be retrieved from SharePoint Online. {0}");

			u.e("The table name is required", "The table name is required");
			u.e("The File connection property is required", "The File connection property is required");

			u.e("The connection Id does not exist.", "The connection Id does not exist.");
			u.e("The URL is required", "The URL is required");
			
			u.e("Connection set property error, Property: {0} , Value: {1}", "Connection set property error, Property: {0} , Value: {1}");
			u.e("Connection set property failed.", "Connection set property failed.");
			
			u.e("The XML could not be parsed: {0}", "The XML could not be parsed: {0}");
			u.e("Retrieving SharePoint host name failed.", "Retrieving SharePoint host name is failed.");
			u.e("Retrieving SharePoint realm failed.", "Retrieving SharePoint realm is failed.");
			
			u.e("The {0} column is not found.", "The {0} column is not found.");
			u.e("The {0} query is invalid. Error: {1}", "The {0} query is invalid. Error: {1}");
			u.e("The value in set clause could not be evaluated.", "The value in set clause could not be evaluated.");
			u.e("The column in set clause MUST be the general column.", "The column in set clause MUST be the general column.");
			u.e("The statement is not an UPDATE statement.", "The statement is not the update statement.");
			
			u.e("The '{0}' table is not supported in REST API.", "The '{0}' table is not supported in REST API.");
			u.e("The batch operation is not supported for the '{0}' table.", "The batch operation does not support for the '{0}' table.");
			u.e("Both a List and an ItemId must be specified to return Attachments.", "添付ファイルを返すには、ListとItemIdの両方を指定する必要があります。");
			u.e("Both a List and an ColumnName must be specified to return GetValidTerms.", "Both a List and an ItemId must be specified to return GetValidTerms.");
			u.e("The List must be specified to return Views.", "クエリで要求するビューの基になるリストを指定してください。");
		}

		/// <summary>
		/// Returns the table entry only when resourceKey equals EE.s and the lookup gives a
		/// non-empty string; any other key, or a key missing from the table, yields defaultString
		/// unchanged.
		/// </summary>
		public string s(string resourceKey, string defaultString)
		{
			string result = defaultString;
			if (resourceKey.Equals(EE.s))
			{
				string text = u.S(defaultString);
				if (!LA.Gh(text))
				{
					result = text;
				}
			}
			return result;
		}
		
		/// <summary>
		/// M is assigned before i is built, and both exist before any static helper runs.
		/// </summary>
		static VAB()
		{
			VAB.M = new VAB();

			string vString = LA.NZ(",", VqM.T);
			VAB.i = LA.EY("Invalid value specified for the column type. Must use one of the following values: '{0}'.", vString);
		}

		public static string U(string resourceKey, params object[] args)
		{
			string result = EE.v(VAB.M, resourceKey, args);
			return result;
		}

		/// <summary>
		/// Returns the exception rather than throwing it, so callers write throw VAB.y(...).
		/// </summary>
		public static MelmeTro.RSBException y(string resourceKey, string defaultValue, params object[] args)
		{
			MelmeTro.RSBException result = EE.M(VAB.M, resourceKey, defaultValue, args);
			return result;
		}
	}

	/// <summary>
	/// Keeps the request in a field because gY reads request.Q(0) after Exec has sent it.
	/// </summary>
	internal class VAN: MelmeTro.RSBOperation, WA
	{
		VqN request;

		public void Exec(MelmeTro.RSBContext context)
		{
			request = new VqN();
			VqM.y(context, (VJh)request);
			bool b = LA.R();
			if (b) 
			{
				LA.TL(context, null);
				request.ji("UsePlatformHTTPClient=true");
			}
			
			try {
				// Only non-empty inputs are copied into entry 0; empty ones leave that entry's
				// property unset.
				request.i();
				if (!LA.Gh(context.GetInput("name"))) 
				{
					request.U(0, context.GetInput("name", 0));
				}
				if (!LA.Gh(context.GetInput("newname"))) 
				{
					request.i(0, context.GetInput("newname", 0));
				}
				if (!LA.Gh(context.GetInput("description"))) 
				{
					request.v(0, context.GetInput("description", 0));
				}
				if (!LA.Gh(context.GetInput("ownerlogin"))) 
				{
					request.j(0, context.GetInput("ownerlogin", 0));
				}
				if (!LA.Gh(context.GetInput("defaultlogin"))) 
				{
					request.H(0, context.GetInput("defaultlogin", 0));
				}
				if (!LA.Gh(context.GetInput("ownertype"))) 
				{
					// The comparison is made after ToLower, so "User" also maps to 0; any other
					// non-empty owner type maps to 1.
					if (context.GetInput("ownertype", 0).ToLower().Equals("user")) 
					{
						request.d(0, 0);
					}
					else
					{
						request.d(0, 1);
					}
				}
				// The operation is passed to the request before v() sends it.
				request.nX(this);
				request.v();
			}
			catch (VqD ex) 
			{
				VqM.y(context, (VJh)request, ex);
				VqM.m(context, ex);
			}
			catch  (MelmeTro.RSBException ex) 
			{
				VqM.y(context, (VJh)request, ex);
				throw;
			}
			// Reached after success and after a handled VqD; a rethrown RSBException skips it.
			VqM.w(context, (VJh)request);
		}

		public string Info()
		{
			string strinfo="";
			return strinfo;
		}

		/// <summary>
		/// Writes the name read back from the request, or "" when it is null. The row counts as one
		/// affected row only when the output item has no fault.faultstring attribute.
		/// </summary>
		public void gY(MelmeTro.RSBContext context)
		{
			
			context.SetOutput("name", request.Q(0) ?? "");
			if(LA.Gh(context.GetOutputItem().GetAttr("fault.faultstring")))
				context.SetOutput("@affectedrows", "1");
			context.PushItem();
		}
	}
	
	/// <summary>
	/// Updates list items either as a batch, when itemcount is given, or as a single item
	/// identified by itemid.
	/// </summary>
	internal class VAr: MelmeTro.RSBOperation, WA
	{
		/// <summary>
		/// Stays -1 unless itemcount is given. gY uses it to choose between batch rows and
		/// single-item rows.
		/// </summary>
		int intColIndex = -1;

		public void Exec(MelmeTro.RSBContext context)
		{
			VqT request = new VqT((object)this);
			string operationname = context.GetOutputItem().GetAttr("operationname");
			// Move and rename operations skip the itemid input, which is passed to VqM.s only for
			// other operations.
			bool isMoveOrRename = LA.NL(operationname, "spsMoveAttachmentOrDocument") || LA.NL(operationname, "spsRenameAttachmentOrDocument");
			VqM.y(context, (VJh)request);

			if (LA.R())
			{
				LA.TL(context, null);
				request.ss("UsePlatformHTTPClient=true");
			}

			VqM.S("list", context);
			if(!isMoveOrRename)
				VqM.S("itemid", context);

			try
			{
				request.p(context.GetInput("list"));
				if (!LA.Gh(context.GetInput("continueonerror")))
				{
					request.ss("continueonerror=" + context.GetInput("continueonerror"));
				}
			}
			catch (VqD ex)
			{
				VqM.y(context, (VJh)request, ex);
				VqM.m(context, ex);
			}
			catch (MelmeTro.RSBException ex)
			{
				VqM.y(context, (VJh)request, ex);
				throw;
			}
			
			int inputCountName = context.GetInputCount("name"),
				inputCountValue = context.GetInputCount("value");
			
			// For example, two name inputs with one value input throw here, before any row is
			// added to the request.
			if(inputCountName != inputCountValue)
				throw VAB.y("SharePoint Exception", "Your parameter names and values must contain the same number of entries.");
			
			try 
			{
				if (!LA.Gh(context.GetInput("itemcount"))) 
				{
					// An unparsable itemcount gives -1, and 0 or -1 runs no row loop.
					intColIndex = LA.LQ(context.GetInput("itemcount"), -1);
					for (int intRow = 0; intRow < intColIndex; intRow++) 
					{
						request.U();
						// Each row gets one column per fieldname input, and the inner loop is
						// bounded by the count the request reports back for that row.
						request.F(intRow, context.GetInputCount("fieldname"));
						for (int intCol = 0; intCol < request.R(intRow); intCol++) 
						{
							request.U(intRow, intCol);
							string columnName = context.GetInput("fieldname", intCol);
							request.G(intRow, columnName);
							// If the input item carries attributes named attr_ plus the column,
							// the value is read from that prefixed input instead.
							if (context.GetInputItem().ListAttrs("attr_" + columnName).Length > 0)
							{
								columnName = "attr_" + columnName;
							}

							// Values are indexed by row. With itemcount 2 and a single fieldname
							// Title, rows 0 and 1 take the first and second Title input.
							string value = context.GetInput(columnName, intRow);
							value = !LA.Gh(value) ? LA.Gv(value) : "";
							
							// Format is looked up per column, defaulting to String. DateTime
							// values are converted only when non-empty; Boolean values become "1"
							// or "0", and an unparsable one counts as false.
							string type = LA.LU(context.GetInput("format", intCol), "String");
							if (!LA.Gh(type))
							{
								type = type.ToLower();
								if (type.Equals("datetime") && !LA.Gh(value))
								{
									value = VqM.w(value);
								}
								else if (type.Equals("boolean"))
								{
									value = LA.LS(value, false) ? "1" : "0";
								}
							}
							
							request.p(intRow, value);
						}
					}
				} else 
				{
					request.U();
					// Targets the row just added by U(): the index is one less than the count d()
					// returns.
					int intRow = request.d() - 1;
					// One column more than there are values, because column 0 holds ID. With two
					// name/value pairs, the pairs land in columns 1 and 2.
					request.F(intRow, inputCountValue+1);
					request.U(intRow, 0);
					request.G(intRow, "ID");
					request.p(intRow, context.GetInput("itemid"));
				
					for (int intColumn = 0; intColumn < inputCountValue; intColumn++)
					{
						string text = VqM.l(context.GetInput("value", intColumn), LA.LU(context.GetInput("format", intColumn), "String"));
						request.U(intRow, intColumn+1);
						request.G(intRow, context.GetInput("name", intColumn));
						request.p(intRow, text);
					}
				}
			   
				request.nX(this);
				// Move and rename send through G(); the request is then given a SuccessWithError
				// exception via EH, while other updates go through e().
				if (isMoveOrRename)
				{
					request.G();
					request.EH(new MelmeTro.RSBException("500", "SuccessWithError"));
				}
				else
				{
					request.e();
				}
			}
			catch (VqD ex2)
			{
				VqM.y(context, (VJh)request, ex2);
				// In batch mode a VqD with code 909 is recorded but not reported; every other VqD
				// is reported, and Success is set to false when the query object's K() is true.
				if (LA.Gh(context.GetInput("itemcount")) || ex2.i() != 909)
				{
					VqM.m(context, ex2);
					if (((gZr)context.GetObject("query")).K())
					{
						context.SetOutput("Success", "false");
					}
				}
			}
			catch (MelmeTro.RSBException ex3)
			{
				// An RSBException whose text contains [0x00000000] is ignored and execution
				// continues to VqM.w; any other is recorded and rethrown.
				if (!LA.ob(LA.hx(ex3), "[0x00000000]", true))
				{
					VqM.y(context, (VJh)request, ex3);
					throw;
				}
			}

			VqM.w(context, (VJh)request);
		}

		public string Info()
		{
			string strinfo="";
			return strinfo;
		}

		/// <summary>
		/// Pushes one row per batch result: Success true when errorText is empty, otherwise Success
		/// false plus the error code and message.
		/// </summary>
		private void PushBatchResult(MelmeTro.RSBContext context, string errorCode, string errorText)
		{
			if (LA.Gh(errorText))
			{
				context.SetOutput("Success", "true");
			}
			else
			{
				context.SetOutput("Success", "false");
				context.SetOutput("ErrorStatusCode", errorCode);
				context.SetOutput("ErrorMessage", errorText);
			}
			context.PushItem();
		}

		/// <summary>
		/// Pushes the item title with affected rows 1 and Success true when errorText is empty,
		/// otherwise 0 and false.
		/// </summary>
		private void PushSingleResult(MelmeTro.RSBContext context, MelmeTro.RSBItem item, string errorText)
		{
			context.SetOutput("title", item.GetAttr("ows_title"));
			
			if (!LA.Gh(errorText))
			{
				context.SetOutput("@affectedrows", "0");
				context.SetOutput("Success", "false");
			}
			else
			{
				context.SetOutput("@affectedrows", "1");
				context.SetOutput("Success", "true");
			}
			context.PushItem();
		}

		public void gY(MelmeTro.RSBContext context)
		{
			MelmeTro.RSBItem item = context.GetOutputItem();
			// The id is set before either branch, so both row formats carry it.
			context.SetOutput("id", item.GetAttr("ows_id"));
			string errorCode = item.GetAttr("errorcode");
			string errorText = item.GetAttr("errortext");
			if (intColIndex > -1)
			{
				PushBatchResult(context, errorCode, errorText);
			}
			else
			{
				PushSingleResult(context, item, errorText);
			}
		}
	}
	
	internal class VAk: MelmeTro.RSBOperation
	{
		public void Exec(MelmeTro.RSBContext context)
		{
			VqY request = new VqY(this);

			VqM.y(context, (VJh)request);

			bool b = LA.R();
			if (b) 
			{
				LA.TL(context, null);
				request.ji("UsePlatformHTTPClient=true");
			}
			// Resolves the List input to its properties and sends the listID found there together
			// with the whole input item.
			DJf listproperties = IO.S(context, context.GetInput("List"), true);
			string listID = listproperties.ML("other:listID");
			
			bool success = false;
			try
			{
				request.Ms(listID, context.GetInputItem());
				success = true;
			}
			catch (VqD ex)
			{
				VqM.y(context, (VJh)request, ex);
				VqM.m(context, ex);
			}
			catch (MelmeTro.RSBException ex)
			{
				VqM.y(context, (VJh)request, ex);
				throw;
			}
			
			MelmeTro.RSBItem item = context.GetOutputItem();
			item.SetAttr("Success", LA.Gi(success));
			context.PushItem();
		}

		public string Info()
		{
			string strinfo="";
			return strinfo;
		}
	}
	
	internal class VAP: MelmeTro.RSBOperation //AddListColumn
	{
		public void Exec(MelmeTro.RSBContext context)
		{
			// Builds one field definition at index 0 and sends it as a list update; the reply is
			// read at the UpdateFields path set below.
			VqY request = new VqY(this);

			VqM.y(context, (VJh)request);

			string list = context.GetInput("List");
			string columnName = context.GetInput("ColumnName");
			request.G();
			string columnType = ResolveColumnType(context, list, context.GetInput("ColumnType"), columnName);
			request.Lf(0, columnType);
			// The value from VqM.m for this list and column goes into the same index 0 entry.
			string webId = VqM.m(context, list, columnName);
			request.LP(0, webId);
			request.LC(0, context.GetInput("DisplayName"));
			string defValue = context.GetInput("DefaultValue");
			request.LT(0, defValue);
			// An unparsable or empty MaxLength becomes 0.
			int maxLength = LA.LQ(context.GetInput("MaxLength"), 0);
			request.LI(0, maxLength);
			string primaryKey = context.GetInput("PrimaryKey");
			request.LY(0, primaryKey);
			string readOnly = context.GetInput("ReadOnly");
			request.LX(0, readOnly);
			string required = context.GetInput("Required");
			request.Lh(0, required);
			request.LZ(0, 2);
			request.np(true);
			request.nw("/Envelope/Body/UpdateListResponse/UpdateListResult/Results/UpdateFields");

			bool success = false;
			try
			{
				request.S(list);
				request.EH(new MelmeTro.RSBException("500", "SuccessWithError"));
			}
			catch (VqD ex)
			{
				VqM.y(context, (VJh)request, ex);
				VqM.m(context, ex);
			}
			catch (MelmeTro.RSBException ex)
			{
				// An RSBException whose text contains 0x00000000 counts as success, and Success is
				// set to true. Without that marker the exception is rethrown after recording.
				if (LA.ob(LA.hx(ex), "0x00000000", true))
				{
					success = true;
				}
				else
				{
					VqM.y(context, (VJh)request, ex);
					throw;
				}
			}
			
			MelmeTro.RSBItem item = context.GetOutputItem();
			item.SetAttr("Success", LA.Gi(success));
			context.PushItem();
		}

		/// <summary>
		/// An explicit ColumnType is mapped through VqM.S; when it is empty, the type is read from
		/// the column's other:dataSourceDataType property in the list metadata.
		/// </summary>
		private static string ResolveColumnType(MelmeTro.RSBContext context, string list, string columnType, string columnName)
		{
			string result;
			if (!LA.Gh(columnType))
			{
				result = VqM.S(columnType);
			}
			else
			{
				XM managedmetadata = IO.G(context, list);
				DDW property = IO.F(list, columnName, managedmetadata);
				result = property.ML("other:dataSourceDataType");
			}
			return result;
		}

		public string Info()
		{
			// Returns null, where the other operations return an empty string.
			string strinfo=null;
			return strinfo;
		}
	}
	
	internal class VAC: MelmeTro.RSBOperation //UpdateRole
	{
		VqN request = null;

		public void Exec(MelmeTro.RSBContext context)
		{
			// Held in a field; after the try block, the name, description and permissions are read
			// back from entry 0 of the same request.
			request = new VqN();
			VqM.y(context, (VJh)request);
			bool b = LA.R();
			if (b) 
			{
				LA.TL(context, null);
				request.ji("UsePlatformHTTPClient=true");
			}
			
			try {
				request.G();
				if (!LA.Gh(context.GetInput("name"))) 
				{
					request.R(0, context.GetInput("name"));
				}
				if (!LA.Gh(context.GetInput("description"))) 
				{
					request.S(0, context.GetInput("description"));
				}
				if (!LA.Gh(context.GetInput("permissions")))
				{
					// The permissions input is converted by LA.ja before being stored in entry 0.
					request.t(0, LA.ja(context.GetInput("permissions")));
				}
				if (!LA.Gh(context.GetInput("newname"))) 
				{
					request.a(0, context.GetInput("newname"));
				}
				request.d();
				context.SetOutput("@affectedrows", "1");
			}
			catch (VqD ex) 
			{
				VqM.y(context, (VJh)request, ex);
				VqM.m(context, ex);
				// A handled VqD reports 0 affected rows, but the row is still pushed with the
				// values read back below.
				context.SetOutput("@affectedrows", "0");
			}
			catch  (MelmeTro.RSBException ex) 
			{
				VqM.y(context, (VJh)request, ex);
				throw;
			}			
			context.SetOutput("name", request.K(0));
			context.SetOutput("description", request.y(0));
			// The permission values from entry 0 are concatenated with no separator between them.
			context.SetOutput("permissions", string.Concat(request.j(0)));
			context.PushItem();
			VqM.w(context, (VJh)request);
		}

		public string Info()
		{
			string strinfo="";
			return strinfo;
		}
	}
	
	internal class VAT: MelmeTro.RSBOperation, VWh //CreateUser
	{
		VqN request;
		MelmeTro.RSBContext context;
		/// <summary>
		/// Cleared only when a VqD's text contains SoapServerException; in that case no result row
		/// is pushed.
		/// </summary>
		bool returnToCreateUsersResult = true;

		public void Exec(MelmeTro.RSBContext context)
		{
			this.context = context;
			this.request = new VqN(this);

			VqM.y(context, (VJh)request);

			bool b = LA.R();
			if (b) 
			{
				LA.TL(context, null);
				request.ji("UsePlatformHTTPClient=true");
			}

			try 
			{
				request.l();
				if (!LA.Gh(context.GetInput("name"))) 
				{
					request.y(0, context.GetInput("name"));
				}
				if (!LA.Gh(context.GetInput("loginname"))) 
				{
					request.w(0, context.GetInput("loginname"));
				}
				if (!LA.Gh(context.GetInput("email"))) 
				{
					request.K(0, context.GetInput("email"));
				}
				if (!LA.Gh(context.GetInput("notes"))) 
				{
					request.Q(0, context.GetInput("notes"));
				}
				request.a();
			}
			catch (VqD ex) 
			{
				VqM.y(context, (VJh)request, ex);
				if (LA.ob(LA.hx(ex), "SoapServerException", true))
				{
					returnToCreateUsersResult = false;
				}
				VqM.m(context, ex);
			}
			catch  (MelmeTro.RSBException ex) 
			{
				VqM.y(context, (VJh)request, ex);
				throw;
			}
			
			if (returnToCreateUsersResult) 
			{
				// Outputs are read back from entry 0 of the request; a null email or notes becomes
				// "", and groupname is copied from the input unchanged.
				context.SetOutput("@affectedrows", "1");
				context.SetOutput("name", request.S(0));
				context.SetOutput("loginname", request.x(0));
				context.SetOutput("email", request.w(0) ?? "");
				context.SetOutput("notes", request.m(0) ?? "");
				context.SetOutput("groupname", context.GetInput("groupname") ?? "");
				context.PushItem();
			}
			VqM.w(context, (VJh)request);
		}

		public string Info()
		{
			string strinfo="";
			return strinfo;
		}

		/// <summary>
		/// The VWh members are implemented with empty bodies.
		/// </summary>
		public void LB(int userIndex, string password)
		{
		}
		
		public void gO(string fullname, string login, string email, string notes, string groupname)
		{
		}
		
		public void k(string userToImitate, bool hasReadonlyProperties, string fullname, string login, long userFlags, string email)
		{
		}
		
		public void g(string xmlDialect, string userToImitate, bool isphoto, bool hasReadonlyProperties, string userProperties, string fullname, string login, string email)
		{
		}
	}
	
	internal class VAf: MelmeTro.RSBOperation //GetViewResults
	{
		VEs request;

		public void Exec(MelmeTro.RSBContext context)
		{
			// Stored in a field so SetRequestInputs can fill it.
			request = new VEs(this);

			VqM.y(context, (VJh)request);

			bool b = LA.R();
			if (b) 
			{
				LA.TL(context, null);
				request.ji("UsePlatformHTTPClient=true");
			}

			VqM.S("viewid", context);
			
			try
			{
				SetRequestInputs(context);
				request.oN();
				VqM.w(context, (VJh)request);
				context.SetOutput("@affectedrows", "1");
			}
			catch (Exception ex)
			{
				VqM.y(context, (VJh)request, ex);
				VqM.m(context, ex);
				context.SetOutput("@affectedrows", "0");
			}
			
			context.PushItem();
		}

		/// <summary>
		/// Copies list, viewid and fields into the request; oN() must run after this.
		/// </summary>
		private void SetRequestInputs(MelmeTro.RSBContext context)
		{
			request.Q(context.GetInput("list"));
			request.p(context.GetInput("viewid"));
			request.e(context.GetInput("fields"));
		}

		public string Info()
		{
			string strinfo="";
			return strinfo;
		}
	}
	
	internal class VAI: MelmeTro.RSBOperation //UploadDocument
	{
		public void Exec(MelmeTro.RSBContext context)
		{
			VqE request = new VqE(this);

			VqM.y(context, (VJh)request);

			bool b = LA.R();
			if (b) 
			{
				LA.TL(context, null);
				request.ji("UsePlatformHTTPClient=true");
			}

			string file = context.GetInput("file");
			string name = context.GetInput("name");
			string content = context.GetInput("filecontent");
			object fileuploadstream = context.GetObject("FileUploadStream");
			string chunkSize = context.GetInput("ChunkSize");
			// Throws when file and name are both empty; a name alone suffices for content or a
			// stream.
			if (LA.Gh(file) && LA.Gh(name))
				throw VAB.y("SharePointException", "The input 'Name' is required when using 'FileContent' or 'Content' with the 'UploadDocument' stored procedure.");
			
			VqO siteFolder = VqM.w(context.GetInput("siteurl"), context.GetInput("library"), name);
			// When no target file name was resolved, it is taken from the local file path; an
			// IOException there is wrapped in EM.
			if (LA.Gh(siteFolder.W)) 
			{
				MelmeTro.RSBFileService FILE = LA.hR(context);
				try {
					siteFolder.W = FILE.GetFileName(file);
				}
				catch (System.IO.IOException ex)
				{
					throw new EM(ex);
				}
			}
			
			string strEdition = context.GetInput("edition");
			try 
			{
				request.l(siteFolder.M);
				request.BR(siteFolder.B);
				request.np(true);
				
				// Source priority: a JDW stream object first, then filecontent decoded to bytes by
				// LA.sT, then the local file opened through gsA.c.
				if (fileuploadstream is JDW) 
				{
					request.ES((JDW)fileuploadstream);
				} 
				else if (!LA.Gh(content)) 
				{
					byte[] buf = LA.sT(content);
					request.ES(new Jqq(buf));
				} 
				else if (!LA.Gh(file))
				{
					request.ES((JDW)gsA.c(context, file, 2));
				} 
				else
				{
					// This throw and the ChunkSize throw are caught by the outer handler at the
					// end of Exec and reported through VqM.m rather than propagated.
					throw new MelmeTro.RSBException("500", "One of File, FileContent or Content must be specified.");
				}
				
				if (!LA.Gh(chunkSize)) 
				{
					int chunkSizeResult;
					// ChunkSize above 250 is clamped to 250, and 0 or less throws. For example,
					// "500" becomes 250, "100" stays 100, and "abc" parses to 0 and throws.
					if ((chunkSizeResult = LA.LQ(chunkSize, 0)) > 250) 
					{
						chunkSizeResult = 250;
					}
					else if (chunkSizeResult <= 0)
					{
						throw new MelmeTro.RSBException("500", "ChunkSize input value must be positive and less than or equal to 250.");
					}
					request.e(siteFolder.W);
					request.K(chunkSizeResult);
					request.i(context);
				}
				else
				{
					request.z(siteFolder.W);
				}
				
				VqM.w(context, (VJh)request);
				
				try
				{
					// The stored file's properties are fetched from the libraryDisplayValue
					// location, using the name input or, when it is empty, the resolved file name.
					string filename = LA.Gh(context.GetInput("name")) ? siteFolder.W : context.GetInput("name");
					VqO serverfile = VqM.w(context.GetInput("siteurl"), context.GetInput("libraryDisplayValue"), filename);
					request.Bv(serverfile.B);
					request.kb();
					DPL<string, string> fileProps = request.Bt(serverfile.W);

					// Each property key returned becomes an output column carrying its value.
					JAN items = fileProps.w();
					while (items.Tq())
					{
						string temp = (string)items.TA();
						context.SetOutput(temp, fileProps.S(temp));
					}
				}
				catch (Exception ex)
				{
					VqM.y(context, (VJh)request, ex);
				}

				VqM.w(context, (VJh)request);
				context.SetOutput("Success", "true");
				context.PushItem();
			} 
			catch (Exception ex) 
			{
				VqM.y(context, (VJh)request, ex);
				VqM.m(context, ex);
			}
		}

		public string Info()
		{
			string strinfo="";
			return strinfo;
		}
	}
}
