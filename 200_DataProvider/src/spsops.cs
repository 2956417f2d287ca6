/*
 * Request handlers that each turn one operation's parameters from a RequestContext into calls on a
 * list, site, user or document client, then hand the outcome back to the context through hS
 * followed by Oh. Every Accept builds a client, passes it with the context to RequestDispatcher.B,
 * and most then call StringUtil.rA and set UsePlatformHTTPClient=true on the client when
 * StringUtil.g() is true. Most handlers split errors by type: a CodedException goes to
 * RequestDispatcher.F and becomes a false Success or a zero @affectedrows, while a
 * DetailedException goes to F and is rethrown. ListCreator chains ColumnAdder and ListDeleter by
 * setting internalProcedureCall, which makes those two record Success without calling Oh so the
 * caller can read the value and write its own row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel.Design;
using System.CodeDom.Compiler;
using System.Data.SqlTypes;
using System.Management;
using System.Transactions;
using System.Web.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Security;
namespace DataProvider {	
	/// <summary>
	/// Adds list items in one of two modes and, as an IOutputSink, shapes each returned record in
	/// WriteResponse according to the mode Accept chose.
	/// </summary>
	internal class ListItemBatchWriter: IIdentified, IOutputSink
	{
		/// <summary>
		/// Stays -1 unless an itemcount parameter is present; WriteResponse treats any value of -1
		/// or less as single-item mode, so this field links Accept to the output layout.
		/// </summary>
		private int itemCount = -1;
		
		public void Accept(RequestContext a) {
			ListsSoapClient client = new ListsSoapClient(this);
			RequestDispatcher.B(a, client);

			int rowCount, colCount;
			string fieldName, fieldVal;
			int i;
			
			if(StringUtil.g())
			{
				StringUtil.rA(a, null);
				client.ReadOption("UsePlatformHTTPClient=true");
			}

			RequestDispatcher.o("list", a);
			// Any failure while sending the list request or setting continueonerror is passed to F
			// and rethrown as ParseException, so no item rows are built after it.
			try {
				client.SendSoapRequest(a.La("list"));

				if (!StringUtil.vO(a.La("continueonerror")))
				{
					client.ReadOption("continueonerror=" + a.La("continueonerror"));
				}
			} catch (Exception ex) {
				RequestDispatcher.F(a, client, ex);
                throw new ParseException(ex);
            }

			// Counts the name and value entries for single-item mode; they must match before any
			// row is built, even when itemcount selects batch mode.
			int p1 = a.LX("name");
			int p2 = a.LX("value");
			if (p1 != p2)
			{
				throw SharePointMessages.CreateException("SharePoint Exception", "Your parameter names and values must contain the same number of entries.", new object[0]);
			}

			try {
				//Params: Subfolder
				if (!StringUtil.vO(a.La("subfolder"))) {
					client.ReadOption("Subfolder=" + a.La("subfolder"));
				}
				// With itemcount present, one row is built per item from the fieldname list;
				// without it, one row is built from paired name and value entries.
				if (!StringUtil.vO(a.La("itemcount"))) {
					// The value from tk, with -1 as its fallback argument, also drives the loop: 0
					// or less adds no rows, and -1 keeps WriteResponse in single-item layout.
					itemCount = StringUtil.tk(a.La("itemcount"), -1);
					for (rowCount = 0; rowCount < itemCount; rowCount++) {
						client.EnsureFormCookies();
						// Each row is created with as many fields as there are fieldname entries,
						// and the inner loop then runs to GetMethodFieldCount for that row.
						client.AddMethodRow(rowCount, a.LX("fieldname"));
						for (colCount = 0; colCount < client.GetMethodFieldCount(rowCount); colCount++) {
							client.SetMethodCursor(rowCount, colCount);
							// Field names and formats are looked up with hf at the column index,
							// but the value at the row index: with fieldname Title,Qty and
							// itemcount 2, row 1 column 0 reads Title at index 1.
							fieldName = a.hf("fieldname", colCount);
							client.SetMethodId(rowCount, fieldName);
							// If an attr_ prefixed parameter exists for this field, the value is
							// taken from it instead; the field id set just above keeps the plain
							// name.
							if (a.OR().LZ("attr_" + fieldName).Length > 0) {
								fieldName = "attr_" + fieldName;
							}
							// The value goes through RequestDispatcher.v with this column's format
							// entry, "String" being the tQ fallback argument.
							fieldVal = RequestDispatcher.v(a.hf(fieldName, rowCount), StringUtil.tQ(a.hf("format", colCount), "String"));
							client.SetMethodValue(rowCount, fieldVal);
						}
					}
				} else {
					client.EnsureFormCookies();
					// Single-item mode uses GetMethodTotal() - 1 as the row index and writes the
					// name/value pairs to cursors 0 through p1 - 1, each value converted with its
					// own format entry.
					i = client.GetMethodTotal() - 1;
					client.AddMethodRow(i, p1);
					for (int j = 0; j < p1; j++) {
						fieldVal = RequestDispatcher.v(a.hf("value", j), a.hf("format", j));
						client.SetMethodCursor(i, j);
						client.SetMethodId(i, a.hf("name", j));
						client.SetMethodValue(i, fieldVal);
					}
				}

				// The options and this handler as parent client are set before BeginNew, so the
				// response records can reach WriteResponse through this IOutputSink.
				client.ReadOption("ReturnItems=True");
				client.SetParentClient(this);
				client.BeginNew();
			} catch (CodedException jv) {
				RequestDispatcher.F(a, client, jv);
				// In batch mode a CodedException with error code 909 is not passed to the
				// two-argument F; every other coded error, and any error in single-item mode, is.
				if (StringUtil.vO(a.La("itemcount")) || (jv.GetErrorCode() != 909)) {
					RequestDispatcher.F(a, jv);
				}
			} catch (DetailedException cs) {
				RequestDispatcher.F(a, client, cs);
				throw;
			}

			// Reached after success or a handled CodedException; a DetailedException rethrows and
			// skips this call.
			RequestDispatcher.r(a, client);
		}

		public string GetIdentifier() {
			string aaa = "";
			return aaa;
		}
		
		/// <summary>
		/// Reads the ows_id, errorcode and errortext attributes of the current record and picks the
		/// single or per-item layout from itemCount.
		/// </summary>
		public void WriteResponse(RequestContext context) {
			AttributeCollection2 record = context.OV();
			string id = record.Lf("ows_id");
			string errorCode = record.Lf("errorcode");
			string errorText = record.Lf("errortext");
			if (itemCount <= -1) {
				WriteSingleResult(context, id, record);
			} else {
				WriteItemResult(context, id, errorCode, errorText);
			}
		}

		/// <summary>
		/// An empty errortext, as vO judges it, gives a success row with the item id; otherwise id
		/// is set to null and the error code and text are written alongside Success false.
		/// </summary>
		private void WriteItemResult(RequestContext context, string id, string errorCode, string errorText) {
			if (StringUtil.vO(errorText)) {
				context.hS("Success", "true");
				context.hS("id", id);
			} else {
				context.hS("id", null);
				context.hS("Success", "false");
				context.hS("ErrorStatusCode", errorCode);
				context.hS("ErrorMessage", errorText);
			}
			context.Oh();
		}

		private void WriteSingleResult(RequestContext context, string id, AttributeCollection2 record) {
			context.hS("@affectedrows", "1");
			context.Oh();

			context.hS("id", id);
			context.hS("title", record.Lf("ows_title"));
			context.hS("result", "true");
			context.Oh();
		}
	}
	/// <summary>
	/// Creates a list, optionally adds columns through ColumnAdder, and deletes the list again
	/// through ListDeleter if adding them fails.
	/// </summary>
	internal class ListCreator: IIdentified
	{
		/// <summary>
		/// Filled at the start of Accept and reused by deleteMtable, so deleteMtable must only run
		/// after Accept has set it.
		/// </summary>
		private AttributeCollection2 parameters;
		
		public void Accept(RequestContext a) {
			parameters = a.OQ();
			StringUtil.Uk(a.OR(), parameters, false);
			ListManager sps = new ListManager(this);
			RequestDispatcher.B(a, sps);

			string listName;
			bool created = false;

			if(StringUtil.g())
			{
				StringUtil.rA(a, null);
				sps.HandleRequest("UsePlatformHTTPClient=true");
			}   

			listName = a.La("list");

			try {
				// The template parameter falls back to GenericList and is converted to an int via
				// RequestDispatcher.o and IntParser.n before CreateList.
				sps.CreateList(listName, a.La("description"), (int)IntParser.n(RequestDispatcher.o(RequestDispatcher.Y("template", a, "GenericList"))));
				created = true;

				// Without columns the handler writes Success true and returns, skipping the column
				// block below.
				if (StringUtil.vO(a.La("columns"))) {
					spsUpdateList(a, true);
					return;
				}
			}
			catch (Exception ex) 
			{
				// The list is removed only if CreateList itself returned, so a failed create never
				// triggers a delete.
				if (created) {
					this.deleteMtable(a);
				}
				RequestDispatcher.F(a, sps, ex);
				RequestDispatcher.F(a, ex);
				spsUpdateList(a, false);
				return;
			}
			
			try {
				if (!StringUtil.vO(a.La("columns"))) {
					// The columns parameter is expanded by bpo.P into one attribute collection per
					// column, using the session info of the connection object.
					AttributeCollection2[] columns = bpo.P(((ConnectionContext) a.Lk("connection")).GetSessionInfo(), a.La("columns"), "Columns", "", true, true);
					
					for (int j = 0; j < columns.Length; j++) {
						// Each column's attributes are copied into parameters at index j under the
						// names ColumnAdder reads; ColumnSize is stored as MaxLength, and tQ
						// supplies an empty string fallback.
						parameters.Ve("ColumnName", StringUtil.tQ(columns[j].Lf("ColumnName"), ""), j);
						parameters.Ve("DisplayName", StringUtil.tQ(columns[j].Lf("DisplayName"), ""), j);
						parameters.Ve("DefaultValue", StringUtil.tQ(columns[j].Lf("DefaultValue"), ""), j);
						parameters.Ve("ColumnType", StringUtil.tQ(columns[j].Lf("ColumnType"), ""), j);
						parameters.Ve("MaxLength", StringUtil.tQ(columns[j].Lf("ColumnSize"), ""), j);
						parameters.Ve("PrimaryKey", StringUtil.tQ(columns[j].Lf("PrimaryKey"), ""), j);
						parameters.Ve("ReadOnly", StringUtil.tQ(columns[j].Lf("ReadOnly"), ""), j);
						parameters.Ve("Required", StringUtil.tQ(columns[j].Lf("Required"), ""), j);
					}
					
					// The same flag is later seen by ListDeleter in deleteMtable, since both share
					// this parameters collection.
					parameters.XP("internalProcedureCall", "true");
					a.Xu(new ColumnAdder(), parameters);
					
					// Success is read from the context record that ColumnAdder's WriteResult
					// filled; a false or missing value deletes the new list and reports failure.
					if (StringUtil.tX(a.OV().Lf("Success"), false)) {
						spsUpdateList(a, true);
					} else {
						this.deleteMtable(a);
						spsUpdateList(a, false);
					}
				}
			} catch (Exception ex) {
				// Any exception while adding columns also removes the new list and writes Success
				// false before the error is passed to F.
				this.deleteMtable(a);
				spsUpdateList(a, false);
				RequestDispatcher.F(a, sps, ex);
				RequestDispatcher.F(a, ex);
            }
		}

		/// <summary>
		/// Runs ListDeleter with the shared parameters; internalProcedureCall is set first so
		/// ListDeleter records Success without calling Oh.
		/// </summary>
		private void deleteMtable(RequestContext context)
		{
			parameters.XP("internalProcedureCall", "true");
			context.Xu(new ListDeleter(), parameters);

		}

		/// <summary>
		/// Writes the overall Success of the create and closes the row with Oh.
		/// </summary>
		private void spsUpdateList(RequestContext context, bool val)
        {
			context.hS("Success", val ? "true" : "false");
			context.Oh();
		}

		public string GetIdentifier() {
			string aaa = "";
			return aaa;
		}
	}
	//SPS Update List Columns
	internal class ColumnAdder: IIdentified
	{
		/// <summary>
		/// Adds one field to the list for each ColumnName entry, reading the other column settings
		/// at the same index.
		/// </summary>
		public void Accept(RequestContext a) {
			ListManager listManager = new ListManager(this);
			RequestDispatcher.B(a, listManager);

			string listName = a.La("list");

			
			int k = a.LX("ColumnName");

			for (int i = 0; k > i; i++)
			{
				string fieldName = a.hf("ColumnName", i);
				listManager.AddField();
				// AddField comes first, so FieldCount() - 1 targets the field just added.
				int j = listManager.FieldCount() - 1;
				listManager.SetFieldName(j, fieldName);
				// An empty DisplayName falls back to the column name itself.
				listManager.SetFieldDisplayName(j, StringUtil.vO(a.hf("DisplayName", i)) ? fieldName : a.hf("DisplayName", i));

				string val = a.hf("DefaultValue", i);
				listManager.SetFieldType(j, val);

				string columnType = StringUtil.tQ(a.hf("ColumnType", i), "Text");

				listManager.SetFieldReadOnly(j, RequestDispatcher.C(columnType));

				// MaxLength is only set when given, with 2000 as the tk fallback argument.
				if (!StringUtil.vO(a.hf("MaxLength", i))) {
					int maxLength = StringUtil.tk(a.hf("MaxLength", i), 2000);
					listManager.SetFieldMaxLength(j, maxLength);
				}

				string primaryKey = a.hf("PrimaryKey", i);
				listManager.SetFieldRequired(j, primaryKey);

				string readOnly = a.hf("ReadOnly", i);
				listManager.SetFieldPrimaryKey(j, readOnly);

				string required = a.hf("Required", i);
				listManager.SetFieldDefaultValue(j, required);

				listManager.SetFieldHidden(j, 0);
			}

			bool exists = false;
			
			try {
				// exists becomes true only in the DetailedException branch whose xB text passes tC
				// against "0x00000000"; a normal return from both calls leaves it false.
				listManager.ApplyPassword(listName);
				listManager.HandleSoapFault(new DetailedException("500", "SuccessWithError"));				
			} catch (CodedException jv) {
				RequestDispatcher.F(a, listManager, jv);
				RequestDispatcher.F(a, jv);
			} catch (DetailedException cs) {
				if (StringUtil.tC(StringUtil.xB(cs), "0x00000000", true)) {
					exists = true;
				} else {
					RequestDispatcher.F(a, listManager, cs);
					throw;
				}
			}
			
			WriteResult(a, exists);
		}

		/// <summary>
		/// When internalProcedureCall is set, Success is recorded without Oh so ListCreator can
		/// read it and write its own row.
		/// </summary>
		private void WriteResult(RequestContext a, bool ex)
        {
			a.hS("Success", ex ? "true" : "false");

			if (!StringUtil.tX(a.La("internalProcedureCall"), false)) {
				a.Oh();
			}
		}

		public string GetIdentifier() {
			string xx = null;
			return xx;
		}
	}
	/// <summary>
	/// Creates groups from the name, description and permissions lists in one request.
	/// </summary>
	internal class GroupCreator: IIdentified
	{
		private ClientConnection client;
		private RequestContext context;

		public void Accept(RequestContext a) {
			context = a;
			client = new ClientConnection();
			RequestDispatcher.B(a, client);

			int j;

			if(StringUtil.g())
			{
				StringUtil.rA(a, null);
				client.HandleRequest("UsePlatformHTTPClient=true");
			}

			RequestDispatcher.s("name", a);

			try {
				client.FetchFormCookies();

				// The loop runs once per name; description and permissions are only applied for
				// indexes their own lists reach.
				for (j = 0; j < a.LX("name"); j++) {
					if (a.LX("name") > j) {
						client.yk(j, a.hf("name", j));
					}
					if (a.LX("description") > j) {
						client.yN(j, a.hf("description", j));
					}
					if (a.LX("permissions") > j) {
						client.yO(j, StringUtil.Sw(a.hf("permissions", j)));
					}
				}

				// @affectedrows is 1 after U() returns and 0 after a CodedException; Oh runs in
				// both cases.
				client.U();
				a.hS("@affectedrows", "1");
			} catch (CodedException jv) {
				RequestDispatcher.F(a, client, jv);
				RequestDispatcher.F(a, jv);
				a.hS("@affectedrows", "0");
			} catch (DetailedException cs) {
				RequestDispatcher.F(a, client, cs);
				throw;
			}

			RequestDispatcher.r(a, client);
			a.Oh();
		}

		public string GetIdentifier() {
			string xx = "";
			return xx;
		}
	}
	//SPS Create User
	internal class UserCreator: IIdentified
	{
		private ClientConnection client;

		/// <summary>
		/// Creates users from loginname entries and adds them to the group given by the group
		/// parameter.
		/// </summary>
		public void Accept(RequestContext a) {
			client = new ClientConnection(this);
			RequestDispatcher.B(a, client);

			int j;

			if(StringUtil.g())
			{
				StringUtil.rA(a, null);
				client.HandleRequest("UsePlatformHTTPClient=true");
			}

			try {
				// The loop count comes from loginname; name, email and notes are applied only
				// where their lists are long enough.
				for (j = 0; j < a.LX("loginname"); j++) {
					client.EnsureFormCookies();

					if (a.LX("name") > j) {
						client.yi(j, a.hf("name", j));
					}
					if (a.LX("loginname") > j) {
						client.yP(j, a.hf("loginname", j));
					}
					if (a.LX("email") > j) {
						client.yc(j, a.hf("email", j));
					}
					if (a.LX("notes") > j) {
						client.yf(j, a.hf("notes", j));
					}
				}

				// The group is applied once, after every user has been set.
				client.ApplyEndpoint(a.La("group"));

				spsUpdateUser(a, true);
			} catch (CodedException jv) {
				RequestDispatcher.F(a, client, jv);
				RequestDispatcher.F(a, jv);
				spsUpdateUser(a, false);
			} catch (DetailedException cs) {
				RequestDispatcher.F(a, client, cs);
				throw;
			}

			RequestDispatcher.r(a, client);
		}

		private void spsUpdateUser(RequestContext a, bool ex)
        {
			if (((ParsedStatement) a.Lk("query")).IsFatal()) {
				a.hS("Success", ex ? "true" : "false");
			} else {
				a.hS("@affectedrows", ex ? "1" : "0");
			}

			a.Oh();
		}

		public string GetIdentifier() {
			string xx = "";
			return xx;
		}
	}
	/// <summary>
	/// Creates a list view and, as an IOutputSink, reports the new view's identifier in
	/// WriteResponse.
	/// </summary>
	internal class ViewCreator: IIdentified, IOutputSink
	{
		private SharePointViewCommand client;

		public void Accept(RequestContext a) {
			client = new SharePointViewCommand(this);
			RequestDispatcher.B(a, client);

			if(StringUtil.g())
			{
				StringUtil.rA(a, null);
				client.HandleRequest("UsePlatformHTTPClient=true");
			}

			RequestDispatcher.o("name", a);
			RequestDispatcher.o("list", a);

			// Any exception from the settings or the request is passed to F and reported as a
			// single row with @affectedrows 0.
			try {
				client.SetParentClient(this);
				ApplyViewSettings(a);
				client.GetLastMessage();
				RequestDispatcher.r(a, client);
			} catch (Exception ex) {
				RequestDispatcher.F(a, client, ex);
				RequestDispatcher.F(a, ex);
				a.hS("@affectedrows", "0");
				a.Oh();
			}
		}

		/// <summary>
		/// Copies list, view name, fields, default flag, query and type onto the client before
		/// GetLastMessage runs.
		/// </summary>
		private void ApplyViewSettings(RequestContext a)
        {
			client.SetListName(a.La("list"));
			client.SetViewName(a.La("name"));
			client.SetViewFields(a.La("fields"));
			client.SetDefaultView(StringUtil.tX(a.La("isdefault"), false));
			client.GetFirstCharCode(a.La("query"));
			client.ApplyPassword(a.La("type"));
		}

		public string GetIdentifier() {
			string text = "";
			return text;
		}

		public void WriteResponse(RequestContext a) {
			AttributeCollection2 record = a.OV();
			string text = record.Lf("name");
			record.OM().Clear();
			a.hS("@affectedrows", "1");
			a.Oh();
			a.hS("id", a.La("list") + "|" + text);
			a.Oh();
		}
	}
	//SPS Moderate List Item
	internal class ItemModerator: IIdentified, IDiagnosticLog
	{
		private RequestContext context;

		/// <summary>
		/// Sets an item's moderation status and comments through one three-field update row.
		/// </summary>
		public void Accept(RequestContext a) {
			context = a;
			ListsSoapClient client = new ListsSoapClient(this);
			RequestDispatcher.B(a, client);

			if(StringUtil.g())
			{
				StringUtil.rA(a, null);
				client.ReadOption("UsePlatformHTTPClient=true");
			}

			RequestDispatcher.o("list", a);
			RequestDispatcher.o("itemid", a);
			RequestDispatcher.o("status", a);

			// These two calls sit outside the try, so their exceptions bypass the F calls below.
			client.SendSoapRequest(a.La("list"));
			client.ReadOption("Moderate=True");


			try {
				client.EnsureFormCookies();
				// The row index is GetMethodTotal() - 1, with ID, _ModerationStatus and
				// _ModerationComments at cursors 0, 1 and 2.
				int i = client.GetMethodTotal() - 1;
				
				client.AddMethodRow(i, 3);
				client.SetMethodCursor(i, 0);
				client.SetMethodId(i, "ID");
				client.SetMethodValue(i, a.La("itemid"));
				// The status is lowercased, so Approved and APPROVED both map to 0, rejected to 1
				// and pending to 2; any other status sets no value for this field.
				string o = a.La("status").ToLower();

				client.SetMethodCursor(i, 1);
				client.SetMethodId(i, "_ModerationStatus");

				if (o.Equals("approved")) {
					client.SetMethodValue(i, "0");
				} else if (o.Equals("rejected")) {
					client.SetMethodValue(i, "1");
				} else if (o.Equals("pending")) {
					client.SetMethodValue(i, "2");
				}

				string pq = StringUtil.vt(StringUtil.tQ(a.La("comments"), ""));

				client.SetMethodCursor(i, 2);
				client.SetMethodId(i, "_ModerationComments");
				client.SetMethodValue(i, pq);

				client.ReloadCredentials();
			} catch (CodedException jv) {
				RequestDispatcher.F(a, client, jv);
				RequestDispatcher.F(a, jv);
				RequestDispatcher.r(a, client);
				return;
			} catch (DetailedException cs) {
				RequestDispatcher.F(a, client, cs);
				throw;
			}

			RequestDispatcher.r(a, client);
			// result is set to true only when no coded error was recorded above.
			a.hS("result", "true");
			a.hZ("Successfully performing approval item on " + a.La("list"), null);
		}

		public string GetIdentifier() {
			string text = "";
			return text;
		}

		/// <summary>
		/// Empty body; calls to it have no effect.
		/// </summary>
		public void SetModerationComments(string str) {
        }

        public void SetModerationStatus(int i, string str) {
        }

        public void SetModerationResult(int i, string str, string str2, string str3) {
        }
	}
	//SPS Upload File
	internal class FileUploader: IIdentified, ILineWriter
	{
		private RequestContext context;

		/// <summary>
		/// Checks a local file into a document library, reporting Success true or false.
		/// </summary>
		public void Accept(RequestContext a) {
			context = a;
			SharePointListClient spsApi = new SharePointListClient(this);
			RequestDispatcher.B(a, spsApi);

			string text;
			string tc;
			string site;
			string axz;
			string text2;
			StringTriple2 oj;


			if(StringUtil.g())
			{
				StringUtil.rA(a, null);
				spsApi.HandleRequest("UsePlatformHTTPClient=true");
			}

			text = RequestDispatcher.Y("comment", a, "");
			tc = a.La("localFile");
			site = a.La("siteURL");
			axz = a.La("library");
			text2 = a.La("remotefile");

			if (text2.ToLower().StartsWith("http://") || text2.ToLower().StartsWith("https://")) {
				RequestDispatcher.E(site, axz, text2);
			}

			// The three parts of the triple W returns become the site URL, library and document
			// path below.
			oj = RequestDispatcher.W(site, axz, text2);

			try {
				// localFile is loaded into the client only when given.
				if (!StringUtil.vO(tc)) {
					spsApi.LoadSetting(tc);
				}
				spsApi.SetSiteUrl(oj.FirstPart);
				spsApi.SetLibrary(oj.SecondPart);
				spsApi.CheckInDocument(oj.ThirdPart, text);
				WriteResult(a, true);
			} catch (Exception ex) {
				RequestDispatcher.F(a, ex);
				WriteResult(a, false);
			}
		}

		private void WriteResult(RequestContext a, bool val)
        {
			a.hS("Success", val ? "true" : "false");
			a.Oh();
		}

		public string GetIdentifier() {
			string text = "";
			return text;
		}

		public void OnDocumentBegin(string str, string str2, string str3, string str4, string str5, string str6, string str7, bool flag) {
		}

		public void OnDocumentProgress(string str, string str2, string str3, long num, string str4, string str5) {
		}

		public void WriteTriple(int i, string str, string str2) {
		}

		/// <summary>
		/// flagArray[0] is replaced by CertificateValidator's result; if that call throws, the flag
		/// keeps its incoming value. It needs context, which Accept assigns before creating the
		/// client.
		/// </summary>
		public void HandleSslData(byte[] buffer, string bufferBase64, string str, string str2, bool[] flagArray) {
			try {
				flagArray[0] = CertificateValidator.ValidateFromConnection(context, buffer, flagArray[0]);
			} catch (Exception) {
			}
		}
	}
	//SPS Download File
	internal class FileDownloader: IIdentified, ILineWriter
	{
		private RequestContext context;

		/// <summary>
		/// Checks out a document, resolving site, library and path the same way FileUploader does.
		/// </summary>
		public void Accept(RequestContext a) {
			context = a;
			SharePointListClient spsApi = new SharePointListClient(this);
			RequestDispatcher.B(a, spsApi);

			string swe, axz, text;
			StringTriple2 oj;


			if(StringUtil.g())
			{
				StringUtil.rA(a, null);
				spsApi.HandleRequest("UsePlatformHTTPClient=true");
			}

			swe = a.La("siteURL");
			axz = a.La("library");
			text = a.La("remotefile");

			if (text.ToLower().StartsWith("http://") || text.ToLower().StartsWith("https://")) {
				RequestDispatcher.E(swe, axz, text);
			}

			oj = RequestDispatcher.W(swe, axz, text);

			try {
				spsApi.SetSiteUrl(oj.FirstPart);
				spsApi.SetLibrary(oj.SecondPart);
				spsApi.CheckOutDocument(oj.ThirdPart);
				WriteResult(a, true);
			} catch (Exception ex) {
				RequestDispatcher.F(a, ex);
				WriteResult(a, false);
			}
		}

		private void WriteResult(RequestContext a, bool val) {
			a.hS("Success", val ? "true" : "false");
			a.Oh();
		}

		public string GetIdentifier() {
			string text = "";
			return text;
		}

		public void OnDocumentBegin(string str, string str2, string str3, string str4, string str5, string str6, string str7, bool flag) {
		}

		public void OnDocumentProgress(string str, string str2, string str3, long num, string str4, string str5) {
		}

		public void WriteTriple(int i, string str, string str2) {
		}

		/// <summary>
		/// Same certificate handling as FileUploader: the incoming flag survives if validation
		/// throws.
		/// </summary>
		public void HandleSslData(byte[] buffer, string bufferBase64, string str, string str2, bool[] flagArray) {
			try {
				flagArray[0] = CertificateValidator.ValidateFromConnection(context, buffer, flagArray[0]);
			} catch (Exception) {
			}
		}
	}
	//SPS Copy File
	internal class DocumentCopier: IIdentified
	{
		/// <summary>
		/// Copies a document within a site or, when the sites differ, by downloading to a temp file
		/// and uploading.
		/// </summary>
		public void Accept(RequestContext a) {
			SharePointListClient spsApi = new SharePointListClient(this);
			RequestDispatcher.B(a, spsApi);

			// When StringUtil.g() is true this handler throws instead of switching the client
			// option like the others.
			if(StringUtil.g())
			{
				throw SharePointMessages.CreateException("SharePointException", "This operation is not supported in the GAE platform.", new object[0]);
			}

			try {
				// source
				string siteUrl = a.La("SiteUrl");
				// A / is appended to siteUrl unless tr reports one for it.
				siteUrl = (StringUtil.tr(siteUrl, "/", true) ? siteUrl : (siteUrl + "/"));
				string documentLibrary = a.La("DocumentLibrary");
				string documentName = GetDocumentName(a.La("DocumentName"));

				// destination
				string newDocumentLibrary = a.La("NewDocumentLibrary");
				string newDocumentName = GetDocumentName(a.La("NewDocumentName"));

				// At least one destination part must be given; a missing name or library defaults
				// to the source's.
				if (StringUtil.vO(newDocumentName) && StringUtil.vO(newDocumentLibrary)) {
					throw SharePointMessages.CreateException("", "Either NewDocumentName or NewDocumentLibrary must be specified. Both parameters can't be empty at the same time.", new object[0]);
				}
				// A destination name that tC matches against http also requires
				// NewDocumentLibrary.
				if (StringUtil.tC(newDocumentName, "http", true) && StringUtil.vO(newDocumentLibrary)) {
					throw SharePointMessages.CreateException("", "The NewDocumentLibrary parameter must be specified when copying the file to a different site.", new object[0]);
				}

				string destDocLibrary = StringUtil.vO(newDocumentLibrary) ? documentLibrary : newDocumentLibrary;
				string destDocName = StringUtil.vO(newDocumentName) ? documentName : newDocumentName;

				StringTriple2 pj = RequestDispatcher.W(siteUrl, documentLibrary, documentName);
				StringTriple2 pj2 = RequestDispatcher.W(siteUrl, destDocLibrary, destDocName);

				// If the last UX segment of the destination path is empty per vO, it is replaced
				// by the source's last segment and the parts are rejoined with UD.
				string p2 = pj2.ThirdPart;
				string[] p2segs = StringUtil.UX(p2, "/");
				string p2lastpart = p2segs[p2segs.Length - 1];
				if (StringUtil.vO(p2lastpart)) {
					string p1 = pj.ThirdPart;
					string[] p1segs = StringUtil.UX(p1, "/");
					p2segs[p2segs.Length - 1] = p1segs[p1segs.Length - 1];
					p2 = StringUtil.UD("/", p2segs);
					pj2.ThirdPart = p2;
				}

				spsApi.SetSiteUrl(pj.FirstPart);
				spsApi.SetLibrary(pj.SecondPart);
				// When tA reports the two site parts differ, the file goes through a temp file;
				// otherwise CopyDocument runs within the source site.
				if (!StringUtil.tA(pj.FirstPart, pj2.FirstPart)) {
					string tempFile = StringUtil.F(StringUtil.U(), "EvdeFen.Temp-" + Guid.NewGuid() + ".bak");
					try {
						spsApi.LoadSetting(tempFile);
						spsApi.DownloadFile(pj.ThirdPart);
						spsApi.SetSiteUrl(pj2.FirstPart);
						spsApi.SetLibrary(pj2.SecondPart);
						spsApi.UploadFile(pj2.ThirdPart);
					} catch (Exception ex) {
						RequestDispatcher.F(a, spsApi, ex);
						throw new ParseException(ex);
					} finally {
						// The temp path is passed to StringUtil.SH whether or not the transfer
						// failed.
						StringUtil.SH(tempFile);
					}
				} else {
					spsApi.CopyDocument(pj.ThirdPart, pj2.SecondPart, pj2.ThirdPart);
				}

				RequestDispatcher.r(a, spsApi);
				// Reading the copied document's properties is best effort: a failure goes only to
				// F, and Success true is still written below.
				try {
					StringTriple2 pj3 = RequestDispatcher.W(pj2.FirstPart, pj2.SecondPart, pj2.ThirdPart);
					spsApi.SetDefaultLibrary(pj3.SecondPart);
					spsApi.ClearAllowedPaths();
					ConnectionProperties<string, string> tabi = spsApi.GetDocumentProperties(pj3.ThirdPart);
					ConnectionStringEnumerator aa = tabi.Y();
					while (aa.ie()) {
						string wd = (string) aa.ib();
						// Each property key returned by the enumerator is written as its own
						// column on the result row.
						a.hS(wd, tabi.j(wd));
					}
				} catch (Exception ex) {
					RequestDispatcher.F(a, spsApi, ex);
				}

				RequestDispatcher.r(a, spsApi);
				a.hS("Success", "true");
				a.Oh();
			} catch (Exception ex) {
				RequestDispatcher.F(a, spsApi, ex);
				RequestDispatcher.F(a, ex);
			}
		}

		/// <summary>
		/// Drops the first character when val is not empty and tU matches it against /; otherwise
		/// val is returned unchanged.
		/// </summary>
		private static string GetDocumentName(string val) {
			string texxt;
			if (!StringUtil.vO(val)) {
				val = (StringUtil.tU(val, "/", true) ? val.Substring(1) : val);
			}
			texxt = val;
			return texxt;
		}

		public string GetIdentifier() {
			string text = "";
			return text;
		}
	}
	internal class ListUrlResolver: IIdentified
	{
		/// <summary>
		/// Resolves a list and an item key from a URL and checks the URL against them.
		/// </summary>
		public void Accept(RequestContext a) {
			ListsSoapClient client = new ListsSoapClient(this);
			RequestDispatcher.B(a, client);

			if(StringUtil.g())
			{
				StringUtil.rA(a, null);
				client.ReadOption("UsePlatformHTTPClient=true");
			}

			// The current HttpCookies option is read and, if not empty, written back as an
			// assignment.
			string hcCookies = client.ReadOption("HttpCookies");
			
			if(!StringUtil.vO(hcCookies))
			{
				client.ReadOption("HttpCookies="+hcCookies);
			}

			string url = a.La("url");
			string list = StringUtil.tQ(a.La("list"), "");
			string nf = "";

			if (!StringUtil.vO(url)) {
				// The URL must split into at least 4 parts: with 5 parts e0 to e4, an empty list
				// falls back to e1 and nf is e3.
				string[] array = StringUtil.ti(url, true, "/");
				if (array.Length < 4) {
					throw SharePointMessages.CreateException("SharePointException", "Invalid URL: {0}", new object[1] {
						url
					});
				}
				if (StringUtil.tA(list, "")) {
					list = array[array.Length - 4];
				}
				nf = array[array.Length - 2];
			} else {
				throw SharePointMessages.CreateException("SharePointException", "URL is null or empty.", new object[0]);
			}

			try {
				client.SendSoapRequest(list);
				client.CompareIgnoreCase(nf, url);
				WriteResult(a, true);
			} catch (CodedException jv) {
				RequestDispatcher.F(a, client, jv);
				RequestDispatcher.F(a, jv);
				WriteResult(a, false);
			} catch (DetailedException cs) {
				RequestDispatcher.F(a, client, cs);
				throw;
			}
		}

		private void WriteResult(RequestContext a, bool ex)
        {
			// Same IsFatal choice between Success and @affectedrows as UserCreator.
			if (((ParsedStatement) a.Lk("query")).IsFatal()) {
				a.hS("Success", ex ? "true" : "false");
			} else {
				a.hS("@affectedrows", ex ? "1" : "0");
			}

			a.Oh();
		}

		public string GetIdentifier() {
			string text = GetBasePrefix();
			return text;
		}
		
		/// <summary>
		/// Subclasses can override this to change what GetIdentifier returns.
		/// </summary>
		protected internal virtual string GetBasePrefix()
		{
			string text = "";
			return text;
		}
	}
	internal class FileDeleter: IIdentified, ILineWriter
	{
		private RequestContext context;

		/// <summary>
		/// Deletes one document; a CodedException is reported as Success false, a DetailedException
		/// is rethrown.
		/// </summary>
		public void Accept(RequestContext a) {
			context = a;
			SharePointListClient spsApi = new SharePointListClient(this);
			RequestDispatcher.B(a, spsApi);

			if(StringUtil.g())
			{
				StringUtil.rA(a, null);
				spsApi.HandleRequest("UsePlatformHTTPClient=true");
			}

			StringTriple2 oj = RequestDispatcher.W(a.La("siteurl"), a.La("library"), a.La("path"));

			try {
				spsApi.SetSiteUrl(oj.FirstPart);
				spsApi.SetLibrary(oj.SecondPart);
				spsApi.DeleteDocument(oj.ThirdPart);
				WriteResult(a, true);
			} catch (CodedException jv) {
				RequestDispatcher.F(a, spsApi, jv);
				RequestDispatcher.F(a, jv);
				WriteResult(a, false);
			} catch (DetailedException cs) {
				RequestDispatcher.F(a, spsApi, cs);
				throw;
			}

			RequestDispatcher.r(a, spsApi);
		}

		private void WriteResult(RequestContext a, bool val)
        {
			a.hS("Success", val ? "true" : "false");
			a.Oh();
		}

		public string GetIdentifier() {
			string text = "";
			return text;
		}

		public void OnDocumentBegin(string str, string str2, string str3, string str4, string str5, string str6, string str7, bool flag) {
		}

		public void OnDocumentProgress(string str, string str2, string str3, long num, string str4, string str5) {
		}

		public void WriteTriple(int i, string str, string str2) {
		}

		public void HandleSslData(byte[] buffer, string bufferBase64, string str, string str2, bool[] flagArray) {
			try {
				flagArray[0] = CertificateValidator.ValidateFromConnection(context,buffer, flagArray[0]);
			} catch (Exception) {
			}
		}
	}
	internal class GroupDeleter: IIdentified
	{
		private ClientConnection client;

		public void Accept(RequestContext a) {
			client = new ClientConnection();
			RequestDispatcher.B(a, client);

			if(StringUtil.g())
			{
				StringUtil.rA(a, null);
				client.HandleRequest("UsePlatformHTTPClient=true");
			}

			RequestDispatcher.o("name", a);

			try {
				client.SendSoapRequest(a.La("name"));
				a.hS("@affectedrows", "1");
			} catch (CodedException jv) {
				RequestDispatcher.F(a, client, jv);
				RequestDispatcher.F(a, jv);
				a.hS("@affectedrows", "0");
			} catch (DetailedException cs) {
				RequestDispatcher.F(a, client, cs);
				throw;
			}
			
			RequestDispatcher.r(a, client);
			a.Oh();
		}

		public string GetIdentifier() {
			string text = "";
			return text;
		}
	}
	internal class ItemUpdater: IIdentified, IOutputSink
	{
		private int itemCount = -1;
		private RequestContext context;

		/// <summary>
		/// Updates list items in batch or single mode and reports each returned record through
		/// WriteResponse.
		/// </summary>
		public void Accept(RequestContext a) {
			context = a;
			ListsSoapClient client = new ListsSoapClient(this);
			RequestDispatcher.B(a, client);

			if(StringUtil.g())
			{
				StringUtil.rA(a, null);
				client.ReadOption("UsePlatformHTTPClient=true");
			}

			RequestDispatcher.o("list", a);
			RequestDispatcher.o("itemid", a);

			try {
				client.SendSoapRequest(a.La("list"));
				if (!StringUtil.vO(a.La("continueonerror"))) {
					client.ReadOption("continueonerror=" + a.La("continueonerror"));
				}
				if (!StringUtil.vO(a.La("itemcount"))) {
					// Unlike ListItemBatchWriter, the count comes from Sw and values are passed
					// without format conversion.
					itemCount = StringUtil.Sw(a.La("itemcount"));
					for (int i = 0; i < itemCount; i++) {
						client.EnsureFormCookies();
						client.AddMethodRow(i, a.LX("fieldname"));
						for (int j = 0; j < client.GetMethodFieldCount(i); j++) {
							client.SetMethodCursor(i, j);
							// Field names are read at the column index and values at the row
							// index, with the same attr_ override as in ListItemBatchWriter.
							string text = a.hf("fieldname", j);
							client.SetMethodId(i, text);
							if (a.OR().LZ("attr_" + text).Length > 0) {
								text = "attr_" + text;
							}
							string val = a.hf(text, i);
							client.SetMethodValue(i, val);
						}
					}
				} else {
					client.EnsureFormCookies();
					// Single mode writes ID at cursor 0 of row GetMethodTotal() - 1.
					int i = client.GetMethodTotal() - 1;
					client.AddMethodRow(i, 1);
					client.SetMethodCursor(i, 0);
					client.SetMethodId(i, "ID");
					client.SetMethodValue(i, a.La("itemid"));
					// When fileref is given, the same row index is added again with 2 fields and
					// FileRef goes to cursor 1.
					if (!StringUtil.vO(a.La("fileref"))) {
						client.AddMethodRow(i, 2);
						client.SetMethodCursor(i, 1);
						client.SetMethodId(i, "FileRef");
						client.SetMethodValue(i, a.La("fileref"));
					}
				}

				client.SetParentClient(this);
				client.GetLastMessage();
			} catch (CodedException jv) {
				RequestDispatcher.F(a, client, jv);
				// Same 909 rule as ListItemBatchWriter: in batch mode that code skips the
				// two-argument F.
				if (StringUtil.vO(a.La("itemcount")) || (jv.GetErrorCode() != 909)) {
					RequestDispatcher.F(a, jv);
				}
			} catch (DetailedException cs) {
				RequestDispatcher.F(a, client, cs);
				throw;
			}

			RequestDispatcher.r(a, client);
		}

		public string GetIdentifier() {
			string text = "";
			return text;
		}

		public void WriteResponse(RequestContext a) {
			AttributeCollection2 record = a.OV();
			string text = record.Lf("errorcode");
			string text2 = record.Lf("errortext");

			if (itemCount <= -1) {
				a.hS("@affectedrows", StringUtil.vO(text2) ? "1" : "0");
			} else {
				a.hS("Success", (!StringUtil.vO(text2)) ? "false" : "true");
				if (!StringUtil.vO(text2)) {
					a.hS("ErrorStatusCode", text);
					a.hS("ErrorMessage", text2);
				}
			}

			a.hS("id", a.La("itemid"));
			a.Oh();
		}
	}
	//SPS Delete List
	internal class ListDeleter: IIdentified
	{
		/// <summary>
		/// Removes a list; when run from ListCreator, internalProcedureCall makes WriteResult skip
		/// Oh.
		/// </summary>
		public void Accept(RequestContext a) {
			ListManager listManager = new ListManager(this);
			RequestDispatcher.B(a, listManager);

			if(StringUtil.g())
			{
				StringUtil.rA(a, null);
				listManager.HandleRequest("UsePlatformHTTPClient=true");
			}

			try {
				listManager.RemoveList(a.La("list"));
				WriteResult(a, true);
			} catch (CodedException jv) {
				RequestDispatcher.F(a, listManager, jv);
				RequestDispatcher.F(a, jv);
				WriteResult(a, false);
			} catch (DetailedException cs) {
				RequestDispatcher.F(a, listManager, cs);
				throw;
			}

			RequestDispatcher.r(a, listManager);
		}

		private void WriteResult(RequestContext a, bool val)
        {
			a.hS("Success", (val) ? "true" : "false");

			if (!StringUtil.tX(a.La("internalProcedureCall"), false)) {
				a.Oh();
			}
		}

		public string GetIdentifier() {
			string text = "";
			return text;
		}
	}
	//SPS Delete List Columns
	internal class ColumnDeleter: IIdentified
	{
		/// <summary>
		/// Removes one column from a list, building a single field entry at index 0.
		/// </summary>
		public void Accept(RequestContext a) {
			ListManager listManager = new ListManager(this);
			RequestDispatcher.B(a, listManager);

			string list = a.La("list");
			listManager.AddField();
			// The field name comes from RequestDispatcher.g using the list and ColumnName.
			listManager.SetFieldName(0, RequestDispatcher.g(a, list, a.La("ColumnName")));
			listManager.SetFieldHidden(0, 1);
			listManager.AddAllowedPath("/Envelope/Body/UpdateListResponse/UpdateListResult/Results/DeleteFields");
			listManager.SetDeferred(true);

			// exists follows the same rule as in ColumnAdder: only a DetailedException whose xB
			// text tC matches against "0x00000000" sets it.
			bool exists = false;
			try {
				listManager.ApplyPassword(list);
				listManager.HandleSoapFault(new DetailedException("500", "SuccessWithError"));
			} catch (CodedException jv) {
				RequestDispatcher.F(a, listManager, jv);
				RequestDispatcher.F(a, jv);
			} catch (DetailedException cs) {
				if (StringUtil.tC(StringUtil.xB(cs), "0x00000000", true)) {
					exists = true;
				} else {
					RequestDispatcher.F(a, listManager, cs);
					throw;
				}
			}

			// Success goes straight into the current record via XP, and Oh runs whether or not
			// internalProcedureCall is set.
			AttributeCollection2 record = a.OV();
			record.XP("Success", StringUtil.vI(exists));
			a.Oh();
		}

		public string GetIdentifier() {
			string xx=null;
			return xx;
		}
	}
	internal class UserDeleter: IIdentified
	{
		private ClientConnection client;

		public void Accept(RequestContext a) {
			client = new ClientConnection();
			RequestDispatcher.B(a, client);

			if(StringUtil.g())
			{
				StringUtil.rA(a, null);
				client.HandleRequest("UsePlatformHTTPClient=true");
			}

			RequestDispatcher.o("name", a);
			
			try {
				client.SetUsername(a.La("name"));
				a.hS("@affectedrows", "1");
			} catch (CodedException jv) {
				RequestDispatcher.F(a, client, jv);
				RequestDispatcher.F(a, jv);
				a.hS("@affectedrows", "0");
			} catch (DetailedException cs) {
				RequestDispatcher.F(a, client, cs);
				throw;
			}

			RequestDispatcher.r(a, client);
			a.Oh();
		}

		public string GetIdentifier() {
			string text = "";
			return text;
		}
	}
	internal class UserEnsurer: IIdentified, IMetaLog
	{
		private ClientConnection client;
		private RequestContext context;

		/// <summary>
		/// Calls gK for the given login name and echoes that name back in the result.
		/// </summary>
		public void Accept(RequestContext a)
        {
			context = a;
			client = new ClientConnection(this);
			RequestDispatcher.B(a, client);

			if(StringUtil.g())
			{
				StringUtil.rA(a, null);
				client.HandleRequest("UsePlatformHTTPClient=true");
			}

			RequestDispatcher.o("loginname", a);

			try {
				client.gK(a.La("loginname"));
			} catch (CodedException jv) {
				RequestDispatcher.F(a, client, jv);
				RequestDispatcher.F(a, jv);
			} catch (DetailedException cs) {
				RequestDispatcher.F(a, client, cs);
				throw;
			}
			// These lines also run after a handled CodedException, so @affectedrows is 1 in both
			// cases; Oh comes before r here.
			a.hS("@affectedrows", "1");
			a.hS("loginname", a.La("loginname"));
			a.Oh();
			
			RequestDispatcher.r(a, client);
		}

		public string GetIdentifier() {
			string text = "";
			return text;
		}

		/// <summary>
		/// The four IMetaLog methods have empty bodies, so calls to them have no effect.
		/// </summary>
		public void AddTextValue(int a, string c) {

		}

		public void AddRecordValues(string a, string c, string d, string f, string g) {

		}

		public void AddTypedValue(string a, bool c, string d, string f, long g, string i) {

		}

		public void AddFieldDefinition(string a, string c, bool d, bool f, string g, string i, string j, string l) {

		}
	}
}
