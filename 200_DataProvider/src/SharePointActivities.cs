/*
 * Activities that take a RequestContext, build a client or command object, pass it to
 * RequestDispatcher.B, run one list, field, group, user, view or document operation, and write
 * result values into the context. Most of them report a CodedException through both
 * RequestDispatcher.F overloads and carry on, but report and rethrow a DetailedException;
 * UpdateViewFieldsActivity and UploadDocumentActivity catch every Exception inside their try
 * blocks instead. ResponseParser is a state machine driven by JSON reader callbacks: element
 * starts push states, element ends fill ResponseNode trees, and finished items go to an
 * IStreamReader sink. SharePointSession validates connection inputs, builds HTTP requests from the
 * context, and streams response bytes into a ResponseParser, keeping any parse error for when the
 * request fails.
 */
using System;
using System.IO;

namespace DataProvider {
	/// <summary>
	/// Sends list item updates through a ListsSoapClient in one of two modes. In single-row mode
	/// the itemcount input is absent and one row is built from itemid plus name/value pairs. In
	/// multi-row mode there are itemcount rows of fieldname columns. WriteResult chooses its output
	/// layout from the itemCount field that Accept sets, so Accept must run before WriteResult on
	/// the same instance.
	/// </summary>
	internal class UpdateListItemsActivity : IIdentified, IOutputSink {
		public void Accept(RequestContext a) {
			ListsSoapClient c = new ListsSoapClient(this);
			string d = a.OV().Lf("operationname");
			// f marks the move and rename operations, compared through StringUtil.tA. For these,
			// itemid is not passed to RequestDispatcher.o, and the request is finished through
			// EnsureOnlineCookies and HandleSoapFault instead of ReloadCredentials.
			bool f = StringUtil.tA(d, "spsMoveAttachmentOrDocument") || StringUtil.tA(d, "spsRenameAttachmentOrDocument");
			RequestDispatcher.B(a, c);
			// When StringUtil.g() is true, the UsePlatformHTTPClient option goes to the client
			// after StringUtil.rA runs; the other activities repeat this same step.
			if (StringUtil.g()) {
				StringUtil.rA(a, null);
				c.ReadOption("UsePlatformHTTPClient=true");
			}
			RequestDispatcher.o("list", a);
			if (!f) {
				RequestDispatcher.o("itemid", a);
			}
			// A CodedException from sending is reported and processing continues to row building,
			// while a DetailedException is reported and rethrown.
			try {
				c.SendSoapRequest(a.La("list"));
				if (!StringUtil.vO(a.La("continueonerror"))) {
					c.ReadOption("continueonerror=" + a.La("continueonerror"));
				}
			} catch (CodedException g) {
				RequestDispatcher.F(a, c, g);
				RequestDispatcher.F(a, g);
			} catch (DetailedException i) {
				RequestDispatcher.F(a, c, i);
				throw;
			}
			int l = a.LX("name");
			int n = a.LX("value");
			// The check runs before any row is built. For example, three name entries with two
			// value entries throw here and leave the client untouched.
			if (l != n) {
				throw SharePointMessages.CreateException("SharePoint Exception", "Your parameter names and values must contain the same number of entries.", new object[0]);
			}
			try {
				// Single-row mode targets the last row index, GetMethodTotal() - 1, and gives it n
				// + 1 cells. Cell 0 is "ID" with the itemid input, and cells 1 to n hold the
				// name/value pairs. For n = 2, cells are ID, name[0], name[1], each value
				// converted through RequestDispatcher.v with the format entry at the same index.
				if (StringUtil.vO(a.La("itemcount"))) {
					c.EnsureFormCookies();
					int o = c.GetMethodTotal() - 1;
					c.AddMethodRow(o, n + 1);
					c.SetMethodCursor(o, 0);
					c.SetMethodId(o, "ID");
					c.SetMethodValue(o, a.La("itemid"));
					for (int u = 0; u < n; u++) {
						string v = RequestDispatcher.v(a.hf("value", u), StringUtil.tQ(a.hf("format", u), "String"));
						c.SetMethodCursor(o, u + 1);
						c.SetMethodId(o, a.hf("name", u));
						c.SetMethodValue(o, v);
					}
				} else {
					// The parsed count is stored in the field as well as used here, because
					// WriteResult reads it later. A count of zero or below adds no rows.
					itemCount = StringUtil.tk(a.La("itemcount"), -1);
					for (int i = 0; i < itemCount; i++) {
						c.EnsureFormCookies();
						// Each row gets one cell per fieldname entry, and the inner loop bound
						// comes back from GetMethodFieldCount for that row.
						c.AddMethodRow(i, a.LX("fieldname"));
						for (int b = 0; b < c.GetMethodFieldCount(i); b++) {
							c.SetMethodCursor(i, b);
							string q = a.hf("fieldname", b);
							c.SetMethodId(i, q);
							// When the configuration lookup for "attr_" plus the field name
							// returns a non-empty string, the value is read from that prefixed
							// input. In both cases the value comes from entry i of the input, that
							// is, from the current row.
							if (a.OR().LZ("attr_" + q).Length > 0) {
								q = "attr_" + q;
							}
							string s = a.hf(q, i);
							s = (!StringUtil.vO(s)) ? StringUtil.vt(s) : "";
							string t = StringUtil.tQ(a.hf("format", b), "String");
							// Format names are lowercased before comparison. A non-empty datetime
							// value is passed through RequestDispatcher.p, boolean values become
							// "1" or "0" through StringUtil.tX with false, and every other format
							// keeps the value as read.
							if (!StringUtil.vO(t)) {
								t = t.ToLower();
								if (t.Equals("datetime") && !StringUtil.vO(s)) {
									s = RequestDispatcher.p(s);
								} else if (t.Equals("boolean")) {
									s = (StringUtil.tX(s, false)) ? "1" : "0";
								}
							}
							c.SetMethodValue(i, s);
						}
					}
				}
				c.SetParentClient(this);
				if (f) {
					c.EnsureOnlineCookies();
					c.HandleSoapFault(new DetailedException("500", "SuccessWithError"));
				} else {
					c.ReloadCredentials();
				}
			} catch (CodedException g) {
				RequestDispatcher.F(a, c, g);
				// In multi-row mode, error code 909 is reported only through the client overload
				// and otherwise ignored. Other codes, or any code in single-row mode, are also
				// reported against the context, and Success is set to "false" when the parsed
				// "query" statement reports IsFatal.
				if (StringUtil.vO(a.La("itemcount")) || g.GetErrorCode() != 909) {
					RequestDispatcher.F(a, g);
					if (((ParsedStatement)a.Lk("query")).IsFatal()) {
						a.hS("Success", "false");
					}
				}
			} catch (DetailedException i) {
				// A DetailedException whose StringUtil.xB text matches "[0x00000000]" through
				// StringUtil.tC is dropped, so RequestDispatcher.r still runs; any other is
				// reported and rethrown.
				if (!StringUtil.tC(StringUtil.xB(i), "[0x00000000]", true)) {
					RequestDispatcher.F(a, c, i);
					throw;
				}
			}
			RequestDispatcher.r(a, c);
		}

		public string GetIdentifier() {
			string a = "";
			return a;
		}

		public void WriteResult(RequestContext a) {
			AttributeCollection2 c = a.OV();
			a.hS("id", c.Lf("ows_id"));
			string d = c.Lf("errorcode");
			string f = c.Lf("errortext");
			if (itemCount > -1) {
				WriteErrorResult(a, d, f);
			} else {
				WriteRowResult(a, c, f);
			}
		}

		private void WriteErrorResult(RequestContext a, string c, string d) {
			// When StringUtil.vO reports true for the error text, only Success "true" is written;
			// otherwise the code and text go out alongside Success "false".
			if (StringUtil.vO(d)) {
				a.hS("Success", "true");
			} else {
				a.hS("Success", "false");
				a.hS("ErrorStatusCode", c);
				a.hS("ErrorMessage", d);
			}
			a.Oh();
		}

		private void WriteRowResult(RequestContext a, AttributeCollection2 c, string d) {
			a.hS("title", c.Lf("ows_title"));
			if (StringUtil.vO(d)) {
				a.hS("@affectedrows", "0");
				a.hS("Success", "false");
			} else {
				a.hS("@affectedrows", "1");
				a.hS("Success", "true");
			}
			a.Oh();
		}

		/// <summary>
		/// Starts at -1 and changes only in Accept's multi-row branch. The field is not reset
		/// between calls, so a later single-row Accept on the same instance keeps the earlier
		/// count.
		/// </summary>
		private int itemCount = -1;
	}

	/// <summary>
	/// Resolves the list named by the List input to its other:listID value through
	/// ConnectionHelper.ListTablesForSource, then calls ListManager.UpdateListProperties with that
	/// id and the context configuration. Success is true only if that call returns without an
	/// exception.
	/// </summary>
	internal class DeleteListActivity : IIdentified {
		public void Accept(RequestContext a) {
			ListManager c = new ListManager(this);
			RequestDispatcher.B(a, c);
			if (StringUtil.g()) {
				StringUtil.rA(a, null);
				c.HandleRequest("UsePlatformHTTPClient=true");
			}
			ColumnKey d = ConnectionHelper.ListTablesForSource(a, a.La("List"), true);
			string f = d.ResolveName("other:listID");
			// g stays false when a CodedException is reported. A DetailedException is rethrown
			// before any Success value is written.
			bool g = false;
			try {
				c.UpdateListProperties(f, a.OR());
				g = true;
			} catch (CodedException i) {
				RequestDispatcher.F(a, c, i);
				RequestDispatcher.F(a, i);
			} catch (DetailedException j) {
				RequestDispatcher.F(a, c, j);
				throw;
			}
			AttributeCollection2 l = a.OV();
			l.XP("Success", StringUtil.vI(g));
			a.Oh();
		}

		public string GetIdentifier() {
			string a = "";
			return a;
		}
	}

	/// <summary>
	/// Describes a single field at index 0 of a ListManager from the request inputs. It then calls
	/// ApplyPassword with the list name and finishes through HandleSoapFault, accepting only
	/// responses under the UpdateFields results path.
	/// </summary>
	internal class AddListFieldActivity : IIdentified {
		public void Accept(RequestContext a) {
			ListManager c = new ListManager(this);
			RequestDispatcher.B(a, c);
			string d = a.La("List");
			string f = a.La("ColumnName");
			c.AddField();
			// The column type comes from the ColumnType input when given, and otherwise from the
			// existing column's metadata in the list.
			string g = ResolveColumnType(a, d, a.La("ColumnType"), f);
			c.SetFieldReadOnly(0, g);
			string i = RequestDispatcher.g(a, d, f);
			c.SetFieldName(0, i);
			c.SetFieldDisplayName(0, a.La("DisplayName"));
			string j = a.La("DefaultValue");
			c.SetFieldType(0, j);
			int l = StringUtil.tk(a.La("MaxLength"), 0);
			c.SetFieldMaxLength(0, l);
			string n = a.La("PrimaryKey");
			c.SetFieldRequired(0, n);
			string o = a.La("ReadOnly");
			c.SetFieldPrimaryKey(0, o);
			string p = a.La("Required");
			c.SetFieldDefaultValue(0, p);
			c.SetFieldHidden(0, 2);
			c.SetDeferred(true);
			c.AddAllowedPath("/Envelope/Body/UpdateListResponse/UpdateListResult/Results/UpdateFields");
			bool r = false;
			try {
				c.ApplyPassword(d);
				c.HandleSoapFault(new DetailedException("500", "SuccessWithError"));
			} catch (CodedException s) {
				RequestDispatcher.F(a, c, s);
				RequestDispatcher.F(a, s);
			} catch (DetailedException t) {
				if (!StringUtil.tC(StringUtil.xB(t), "0x00000000", true)) {
					RequestDispatcher.F(a, c, t);
					throw;
				}
				// r is set only here, after a DetailedException whose StringUtil.xB text matches
				// "0x00000000" through StringUtil.tC. A run that raises no exception leaves
				// Success false, and other DetailedExceptions are rethrown.
				r = true;
			}
			AttributeCollection2 u = a.OV();
			u.XP("Success", StringUtil.vI(r));
			a.Oh();
		}

		/// <summary>
		/// A non-empty ColumnType input, as judged by StringUtil.vO, is mapped through
		/// RequestDispatcher.C. Otherwise the list's table is fetched and the named column's
		/// other:dataSourceDataType value is returned, so this branch needs the list and column to
		/// exist.
		/// </summary>
		private static string ResolveColumnType(RequestContext a, string c, string d, string f) {
			string g;
			if (!StringUtil.vO(d)) {
				g = RequestDispatcher.C(d);
			} else {
				ColumnInfoCollection i = ConnectionHelper.GetTable(a, c);
				ConnectionSettings5 j = ConnectionHelper.ResolveColumn(c, f, i);
				g = j.ResolveName("other:dataSourceDataType");
			}
			string l = g;
			return l;
		}

		/// <summary>
		/// Returns null, whereas the other activities return an empty string.
		/// </summary>
		public string GetIdentifier() {
			string a = null;
			return a;
		}
	}

	/// <summary>
	/// Writes only the group inputs that StringUtil.vO does not report as empty into slot 0 of a
	/// new ClientConnection, calls client.T(), then reads name, description and permissions back
	/// from slot 0 into a second output row.
	/// </summary>
	internal class UpdateGroupActivity : IIdentified {
		private ClientConnection client;

		public void Accept(RequestContext a) {
			client = new ClientConnection();
			RequestDispatcher.B(a, client);
			if (StringUtil.g()) {
				StringUtil.rA(a, null);
				client.HandleRequest("UsePlatformHTTPClient=true");
			}
			try {
				client.FetchFormCookies();
				// Inputs that are absent leave the corresponding client value as it was, so the
				// read-back after client.T() can show values that were not supplied.
				if (!StringUtil.vO(a.La("name"))) {
					client.yk(0, a.La("name"));
				}
				if (!StringUtil.vO(a.La("description"))) {
					client.yN(0, a.La("description"));
				}
				if (!StringUtil.vO(a.La("permissions"))) {
					client.yO(0, StringUtil.Sw(a.La("permissions")));
				}
				if (!StringUtil.vO(a.La("newname"))) {
					client.yL(0, a.La("newname"));
				}
				client.T();
				// @affectedrows is 1 after a completed call and 0 after a reported CodedException.
				// The read-back values are written in either case, and a.Oh is called after each
				// of the two groups of values.
				a.hS("@affectedrows", "1");
			} catch (CodedException c) {
				RequestDispatcher.F(a, client, c);
				RequestDispatcher.F(a, c);
				a.hS("@affectedrows", "0");
			} catch (DetailedException d) {
				RequestDispatcher.F(a, client, d);
				throw;
			}
			a.Oh();
			a.hS("name", client.g(0));
			a.hS("description", client.F(0));
			a.hS("permissions", string.Concat(client.o(0)));
			a.Oh();
			RequestDispatcher.r(a, client);
		}

		public string GetIdentifier() {
			string a = "";
			return a;
		}
	}

	/// <summary>
	/// Sends a new user's inputs through a ClientConnection, calls client.rQ(), and writes the
	/// user's values back as one row. The IMetaLog callbacks are accepted and ignored.
	/// </summary>
	internal class CreateUserActivity : IIdentified, IMetaLog {
		private ClientConnection client;
		private RequestContext context;

		public void Accept(RequestContext a) {
			context = a;
			client = new ClientConnection(this);
			RequestDispatcher.B(a, client);
			if (StringUtil.g()) {
				StringUtil.rA(a, null);
				client.HandleRequest("UsePlatformHTTPClient=true");
			}
			try {
				client.EnsureFormCookies();
				if (!StringUtil.vO(a.La("name"))) {
					client.yi(0, a.La("name"));
				}
				if (!StringUtil.vO(a.La("loginname"))) {
					client.yP(0, a.La("loginname"));
				}
				if (!StringUtil.vO(a.La("email"))) {
					client.yc(0, a.La("email"));
				}
				if (!StringUtil.vO(a.La("notes"))) {
					client.yf(0, a.La("notes"));
				}
				client.rQ();
			} catch (CodedException c) {
				RequestDispatcher.F(a, client, c);
				// Only a CodedException whose text matches "SoapServerException" suppresses the
				// output row. Other coded errors are reported but still produce a row with
				// @affectedrows "1".
				if (StringUtil.tC(StringUtil.xB(c), "SoapServerException", true)) {
					this.succeeded = false;
				}
				RequestDispatcher.F(a, c);
			} catch (DetailedException d) {
				RequestDispatcher.F(a, client, d);
				throw;
			}
			if (this.succeeded) {
				a.hS("@affectedrows", "1");
				a.hS("name", client.W(0));
				a.hS("loginname", client.H(0));
				// Email, notes and groupname may be null, so they fall back to empty strings.
				a.hS("email", client.T(0) ?? "");
				a.hS("notes", client.B(0) ?? "");
				a.hS("groupname", a.La("groupname") ?? "");
				a.Oh();
			}
			RequestDispatcher.r(a, client);
		}

		public string GetIdentifier() {
			string a = "";
			return a;
		}

		public void AddTextValue(int a, string c) {
		}

		public void AddRecordValues(string a, string c, string d, string f, string g) {
		}

		public void AddTypedValue(string a, bool c, string d, string f, long g, string i) {
		}

		public void AddFieldDefinition(string a, string c, bool d, bool f, string g, string i, string j, string l) {
		}

		/// <summary>
		/// Set to false only in Accept's catch and never set back to true, so after one such
		/// failure a later Accept on the same instance writes no row.
		/// </summary>
		private bool succeeded = true;
	}

	internal class UpdateViewFieldsActivity : IIdentified {
		private SharePointViewCommand command;

		public void Accept(RequestContext a) {
			command = new SharePointViewCommand(this);
			RequestDispatcher.B(a, command);
			if (StringUtil.g()) {
				StringUtil.rA(a, null);
				command.HandleRequest("UsePlatformHTTPClient=true");
			}
			// RequestDispatcher.o runs outside the try, so anything it throws is not turned into
			// an @affectedrows 0 result.
			RequestDispatcher.o("viewid", a);
			try {
				ApplyViewInputs(a);
				command.PrepareUpdateView();
				RequestDispatcher.r(a, command);
				a.hS("@affectedrows", "1");
			} catch (Exception c) {
				RequestDispatcher.F(a, command, c);
				RequestDispatcher.F(a, c);
				a.hS("@affectedrows", "0");
			}
			a.Oh();
		}

		private void ApplyViewInputs(RequestContext a) {
			command.SetListName(a.La("list"));
			command.SetViewId(a.La("viewid"));
			command.SetViewFields(a.La("fields"));
		}

		public string GetIdentifier() {
			string a = "";
			return a;
		}
	}

	/// <summary>
	/// Uploads one document either in a single call or in chunks, then copies the stored document's
	/// properties into the output row. Failures in the property step are only logged, but upload
	/// failures prevent any Success row.
	/// </summary>
	internal class UploadDocumentActivity : IIdentified {
		public void Accept(RequestContext a) {
			MultipartFileUploader c = new MultipartFileUploader(this);
			RequestDispatcher.B(a, c);
			if (StringUtil.g()) {
				StringUtil.rA(a, null);
				c.HandleRequest("UsePlatformHTTPClient=true");
			}
			string d = a.La("file");
			string f = a.La("name");
			string g = a.La("filecontent");
			object i = a.Lk("FileUploadStream");
			string j = a.La("ChunkSize");
			// A missing name is tolerated only when a file path is supplied, because the file path
			// can supply the document name.
			if (StringUtil.vO(d) && StringUtil.vO(f)) {
				throw SharePointMessages.CreateException("SharePointException", "The input 'Name' is required when using 'FileContent' or 'Content' with the 'UploadDocument' stored procedure.", new object[0]);
			}
			// The site URL, library and name are split into a triple. When its third part is
			// empty, the name is derived from the file input, and an IOException from that step is
			// rethrown wrapped in a ParseException.
			StringTriple2 l = RequestDispatcher.W(a.La("siteurl"), a.La("library"), f);
			if (StringUtil.vO(l.ThirdPart)) {
				DocumentSource n = StringUtil.xE(a);
				try {
					l.ThirdPart = n.kt(d);
				} catch (IOException o) {
					throw new ParseException(o);
				}
			}
			string p = a.La("edition");
			try {
				c.SetSiteUrl(l.FirstPart);
				c.SetLibrary(l.SecondPart);
				c.SetDeferred(true);
				// The body source follows a fixed order: a FileUploadStream object that is a
				// DataStream, then filecontent bytes from StringUtil.Iq, then the file opened
				// through SecureFile.OpenForRead. With none of these the upload fails.
				if (i is DataStream) {
					c.SetRequestBody((DataStream)i);
				} else if (!StringUtil.vO(g)) {
					byte[] q = StringUtil.Iq(g);
					c.SetRequestBody(new BinaryValue(q));
				} else if (!StringUtil.vO(d)) {
					c.SetRequestBody(SecureFile.OpenForRead(a, d, 2));
				} else {
					throw new DetailedException("500", "One of File, FileContent or Content must be specified.");
				}
				// A ChunkSize input selects the chunked path. Values above 250 are capped, so 500
				// becomes 250 and 100 stays 100, while zero or negative values throw.
				if (!StringUtil.vO(j)) {
					int r = StringUtil.tk(j, 0);
					if (r > 250) {
						r = 250;
					} else if (r <= 0) {
						throw new DetailedException("500", "ChunkSize input value must be positive and less than or equal to 250.");
					}
					c.SetFilePath(l.ThirdPart);
					c.GetVersionCreatedDate(r);
					c.Initialize(a);
				} else {
					c.UploadFile(l.ThirdPart);
				}
				RequestDispatcher.r(a, c);
				try {
					// Properties are looked up under the name input if present, else the derived
					// name, and under libraryDisplayValue rather than library. ClearAllowedPaths
					// runs first so the upload's path settings do not apply to this response.
					string s = StringUtil.vO(a.La("name")) ? l.ThirdPart : a.La("name");
					StringTriple2 t = RequestDispatcher.W(a.La("siteurl"), a.La("libraryDisplayValue"), s);
					c.SetDefaultLibrary(t.SecondPart);
					c.ClearAllowedPaths();
					ConnectionProperties<string, string> u = c.GetDocumentProperties(t.ThirdPart);
					ConnectionStringEnumerator v = u.Y();
					while (v.ie()) {
						string w = (string)v.ib();
						a.hS(w, u.j(w));
					}
				} catch (Exception z) {
					RequestDispatcher.F(a, c, z);
				}
				RequestDispatcher.r(a, c);
				a.hS("Success", "true");
				a.Oh();
			} catch (Exception aa) {
				RequestDispatcher.F(a, c, aa);
				RequestDispatcher.F(a, aa);
			}
		}

		public string GetIdentifier() {
			string a = "";
			return a;
		}
	}

	/// <summary>
	/// Turns verbose OData JSON into ResponseNode objects. ResponseCallbacks receive element starts
	/// in LogInfo, text in LogDebug and element ends in LogWarning. Each start maps the parent
	/// state and name to a child state, and each end hands the collected text to SetNodeValue under
	/// the state being closed. Items go to the sink when their state closes, and an error payload
	/// is kept in errorCode and errorMessage.
	/// </summary>
	internal class ResponseParser {
		private StateStack states;
		private JsonResponseReader reader;
		private string currentName;
		private SqlBuilder text;
		private IStreamReader sink;
		private ResponseNode current = null;
		private ResponseNode child = null;
		private ResponseNode results = null;
		/// <summary>
		/// When true, the single object under the root is treated as the item and is emitted when
		/// the root closes. Otherwise each entry under d/results is emitted as it closes.
		/// </summary>
		private bool singleEntity = false;
		private string errorCode = null;
		private string errorMessage = null;

		public ResponseParser(IStreamReader c, bool f) {
			this.singleEntity = f;
			sink = c;
			CreateReader();
			ResetState();
		}

		/// <summary>
		/// After a parse error has been recorded, every later chunk throws that message at once
		/// instead of being fed to the reader.
		/// </summary>
		public void WriteAndFlush(string c) {
			if (!StringUtil.vO(errorMessage)) {
				throw new DetailedException("", errorMessage);
			}
			reader.m(c);
			reader.H();
		}

		/// <summary>
		/// Returns an exception if either an error code or an error message was read, and null
		/// otherwise.
		/// </summary>
		public DetailedException GetFault() {
			DetailedException c;
			if (!StringUtil.vO(errorCode) || !StringUtil.vO(errorMessage)) {
				c = SharePointMessages.CreateException(errorCode, errorMessage, new object[0]);
			} else {
				c = null;
			}
			return c;
		}

		/// <summary>
		/// Unmatched names yield 255, and because no case handles 255, every descendant of an
		/// unmatched element also stays at 255 and is ignored. For example, json, d, results, an
		/// entry and then Title produce 1, 17, 33, 49 and 66, and closing Title in state 66 adds
		/// the pair to the current node.
		/// </summary>
		protected internal int MapElementState(int c, string f) {
			int g = 255;
			int j = c;
			if (j <= 34) {
				switch (j) {
				case 0:
					if (StringUtil.tA(f, "json")) {
						g = 1;
					}
					break;
				case 1:
					if (StringUtil.tA(f, "error")) {
						g = 18;
					} else {
						if (StringUtil.tA(f, "d")) {
							g = 17;
						}
						// In single-entity mode this overrides the d mapping, so the first
						// non-error object under the root becomes the current item directly.
						if (this.singleEntity) {
							g = 49;
							current = new ResponseNode();
						}
					}
					break;
				case 17:
					if (StringUtil.tA(f, "results")) {
						g = 33;
					}
					break;
				case 18:
					if (StringUtil.tA(f, "message")) {
						g = 34;
					} else if (StringUtil.tA(f, "code")) {
						g = 35;
					}
					break;
				// Any name under results starts a new current item.
				case 33:
					current = new ResponseNode();
					g = 49;
					break;
				case 34:
					current = new ResponseNode();
					g = 50;
					break;
				}
			} else if (j <= 66) {
				switch (j) {
				case 49:
					if (StringUtil.tA(f, "__metadata")) {
						g = 65;
					} else {
						g = 66;
					}
					break;
				case 65:
					g = 81;
					break;
				// Nested __metadata, __deferred and results objects share one lazily created child
				// node. That child is attached to the parent property when the property closes.
				case 66:
					if (StringUtil.tA(f, "__metadata")) {
						g = 82;
						if (child == null) {
							child = new ResponseNode();
						}
					} else if (StringUtil.tA(f, "__deferred")) {
						g = 84;
						if (child == null) {
							child = new ResponseNode();
						}
					} else if (StringUtil.tA(f, "results")) {
						if (child == null) {
							child = new ResponseNode();
						}
						child.HasResults = true;
						g = 85;
					} else {
						g = 83;
					}
					break;
				}
			} else {
				switch (j) {
				case 82:
					g = 97;
					break;
				case 84:
					g = 98;
					break;
				case 83:
					g = 99;
					break;
				case 85:
					g = 100;
					break;
				// All entries under one nested results property collect into a single results
				// node, which is created by the first entry.
				case 100:
					if (results == null) {
						results = new ResponseNode();
					}
					g = 113;
					break;
				}
			}
			int i = g;
			return i;
		}

		protected internal void SetNodeValue(int c, string f, string g) {
			// A literal "null" value becomes a real null; anything else is passed through
			// StringUtil.UE with true.
			if (!StringUtil.tA("null", g)) {
				g = StringUtil.UE(g, true);
			} else {
				g = null;
			}
			int j = c;
			if (j <= 50) {
				switch (j) {
				case 1:
					if (this.singleEntity) {
						EmitNode(current);
						current = null;
						child = null;
					}
					break;
				case 35:
					if (StringUtil.tA("code", f)) {
						errorCode = g;
					}
					break;
				case 49:
					if (!this.singleEntity) {
						EmitNode(current);
						current = null;
						child = null;
						results = null;
					}
					break;
				case 50:
					if (StringUtil.tA("value", f)) {
						errorMessage = g;
					}
					break;
				}
			} else {
				switch (j) {
				case 81:
					if (StringUtil.tA("id", f)) {
						current.Id = g;
					} else if (StringUtil.tA("uri", f)) {
						current.Uri = g;
					} else if (StringUtil.tA("type", f)) {
						current.Type = g;
					}
					break;
				// A property whose nested child was built stores that child as its value, and the
				// child is cleared. Otherwise the text is stored, so Names and Values stay aligned
				// index by index.
				case 66:
					if (!f.StartsWith("_metadata")) {
						current.Names.Add(f);
						if (child != null) {
							current.Values.Add(child);
							child = null;
						} else {
							current.Values.Add(g);
						}
					}
					break;
				case 83:
					if (!f.StartsWith("_metadata")) {
						child.Names.Add(f);
						child.Values.Add(g);
					}
					break;
				case 97:
					if (StringUtil.tA("id", f)) {
						child.Id = g;
					} else if (StringUtil.tA("uri", f)) {
						child.Href = g;
					} else if (StringUtil.tA("type", f)) {
						child.Type = g;
					}
					break;
				case 98:
					if (StringUtil.tA("uri", f)) {
						child.Href = g;
					}
					break;
				// When a nested results property closes, its collected node is added to the child
				// under an empty name.
				case 100:
					if (results != null) {
						child.Names.Add("");
						child.Values.Add(results);
						results = null;
					}
					break;
				case 113:
					results.Names.Add(f);
					results.Values.Add(g);
					break;
				}
			}
		}

		protected internal void OnNodeName(int c, string f) {
		}

		/// <summary>
		/// Items are dropped when no sink was given.
		/// </summary>
		protected internal void EmitNode(ResponseNode c) {
			if (sink != null) {
				sink.ProcessFieldProperties(c);
			}
		}

		private void CreateReader() {
			reader = new JsonResponseReader(new ResponseCallbacks(this));
		}

		private void ResetState() {
			states = new StateStack();
			text = new SqlBuilder();
			currentName = "";
			errorMessage = "";
		}

		/// <summary>
		/// Errors raised while handling a start or end are kept as the first errorMessage only,
		/// which WriteAndFlush then throws on the next chunk.
		/// </summary>
		private sealed class ResponseCallbacks : ParserHandlerBase, IErrorSink2 {
			private ResponseParser parser;
			public ResponseCallbacks(ResponseParser parser) {
				this.parser = parser;
			}

			public void LogDebug(string c) {
				parser.text.NM(c);
			}

			public void LogWarning(string c) {
				try {
					parser.SetNodeValue((int)parser.states.d(), c, parser.text.ToString());
					parser.states.r();
				} catch (DetailedException f) {
					if (StringUtil.vO(parser.errorMessage)) {
						parser.errorMessage = StringUtil.rb("The XML could not be parsed: {0}", new string[] { StringUtil.xB(f) });
					}
				}
				// The text buffer is cleared after every element end, even after a failure, so
				// text never carries over to the next element.
				parser.text.U(0);
			}

			public void LogCoded(int c, string f) {
			}

			public void LogError(string c) {
			}

			public void LogTrace(string c) {
			}

			public void Commit() {
			}

			public void Reset() {
			}

			public void LogInfo(string c) {
				try {
					parser.currentName = c;
					// When states.x() returns 0 the parent state is taken as 0, which is the only
					// state that accepts the json root.
					int f = parser.MapElementState((parser.states.x() != 0) ? (int)parser.states.d() : 0, parser.currentName);
					parser.OnNodeName(f, parser.currentName);
					parser.states.U(f);
				} catch (DetailedException g) {
					if (StringUtil.vO(parser.errorMessage)) {
						parser.errorMessage = StringUtil.rb("The XML could not be parsed: {0}", new string[] { StringUtil.xB(g) });
					}
				}
			}
		}
	}

	/// <summary>
	/// Names and Values are parallel lists. Each value is a string, null, or a nested ResponseNode.
	/// Items use Uri, while nested nodes store the uri from their metadata in Href.
	/// </summary>
	internal class ResponseNode {
		public string Id;
		public string Type;
		public string Uri;
		public string Href;
		public bool HasResults;
		public TypeMappingList Names = new TypeMappingList();
		public TypeMappingList Values = new TypeMappingList();
	}

	internal class FieldTypeMapper {
		public static string DecodeListName(string a) {
			// XmlConvert.DecodeName turns _xHHHH_ escapes back into characters, so "My_x0020_List"
			// becomes "My List".
			string c = System.Xml.XmlConvert.DecodeName(a);
			return c;
		}

		/// <summary>
		/// Maps field kind codes 0 to 33 to type names. Codes 0 and 2 and any code outside that
		/// range, including negatives, give "text", while 8 gives "boolean".
		/// </summary>
		public static string GetFieldTypeName(int a) {
			string c;
			switch (a) {
			case 0:
				c = "text";
				break;
			case 1:
				c = "integer";
				break;
			case 2:
				c = "text";
				break;
			case 3:
				c = "note";
				break;
			case 4:
				c = "datetime";
				break;
			case 5:
				c = "counter";
				break;
			case 6:
				c = "choice";
				break;
			case 7:
				c = "lookup";
				break;
			case 8:
				c = "boolean";
				break;
			case 9:
				c = "number";
				break;
			case 10:
				c = "currency";
				break;
			case 11:
				c = "url";
				break;
			case 12:
				c = "computed";
				break;
			case 13:
				c = "threading";
				break;
			case 14:
				c = "guid";
				break;
			case 15:
				c = "multichoice";
				break;
			case 16:
				c = "gridchoice";
				break;
			case 17:
				c = "calculated";
				break;
			case 18:
				c = "file";
				break;
			case 19:
				c = "attachments";
				break;
			case 20:
				c = "user";
				break;
			case 21:
				c = "recurrence";
				break;
			case 22:
				c = "crossprojectlink";
				break;
			case 23:
				c = "modstat";
				break;
			case 24:
				c = "error";
				break;
			case 25:
				c = "contenttypeid";
				break;
			case 26:
				c = "pageseparator";
				break;
			case 27:
				c = "threadindex";
				break;
			case 28:
				c = "workflowstatus";
				break;
			case 29:
				c = "alldayevent";
				break;
			case 30:
				c = "workfloweventtype";
				break;
			case 31:
				c = "geolocation";
				break;
			case 32:
				c = "outcomechoice";
				break;
			case 33:
				c = "maxitems";
				break;
			default:
				c = "text";
				break;
			}
			return c;
		}
	}

	/// <summary>
	/// Holds connection settings read from the context. SendRequest builds a request with this
	/// object as handler, and OnData feeds response bytes to the parser, keeping a parse error in
	/// pendingError for SendRequest to raise when the server answers 400.
	/// </summary>
	internal class SharePointSession : IResponseListener, IEventWriter {
		protected internal RequestContext context;
		protected internal ResponseParser parser;
		private string siteUrl;
		private string userName;
		private string password;
		private string ssoDomain;
		private bool online;
		private bool useSso;
		private DetailedException pendingError;
		private ByteBuilder buffer = new ByteBuilder();

		public SharePointSession(RequestContext a, ResponseParser c) {
			parser = c;
			context = a;
		}

		/// <summary>
		/// SiteURL, user and password are each required and fail with the same message. Edition
		/// must equal "sharepointonline" or "online" exactly, with case counted, to set online
		/// mode.
		/// </summary>
		public void ApplyConnectionSettings() {
			string a = context.La("SiteURL");
			if (StringUtil.vO(a)) {
				throw SharePointMessages.CreateException("SharePointBase", "The user, password, or site URL cannot be empty.", new object[0]);
			}
			this.SetSiteUrl(a);
			string c = context.La("user");
			if (StringUtil.vO(c)) {
				throw SharePointMessages.CreateException("SharePointBase", "The user, password, or site URL cannot be empty.", new object[0]);
			}
			SetUserName(c);
			string d = context.La("password");
			if (StringUtil.vO(d)) {
				throw SharePointMessages.CreateException("SharePointBase", "The user, password, or site URL cannot be empty.", new object[0]);
			}
			SetPassword(d);
			string f = context.La("SSODomain");
			if (!StringUtil.vO(f)) {
				SetSsoDomain(f);
			}
			string i = context.La("edition");
			SetOnline(!StringUtil.vO(i) && (i.Equals("sharepointonline") || i.Equals("online")));
			SetUseSso(StringUtil.tX(context.La("UseSSO"), false));
		}

		public void SetSiteUrl(string a) {
			// Only one trailing slash is trimmed, so ".../sites/team/" is stored as
			// ".../sites/team".
			if (!StringUtil.vO(a) && a.EndsWith("/")) {
				siteUrl = StringSlicer.g(a, 0, a.Length - 1);
			} else {
				siteUrl = a;
			}
		}

		public void SetUserName(string a) {
			userName = a;
		}

		public void SetPassword(string a) {
			password = a;
		}

		public void SetSsoDomain(string a) {
			ssoDomain = a;
		}

		public void SetOnline(bool a) {
			online = a;
		}

		public void SetUseSso(bool a) {
			useSso = a;
		}

		/// <summary>
		/// For ".../sites/team" the result is ".../sites/team/_api/web". The first branch is
		/// reached only when siteUrl still ends in a slash after trimming.
		/// </summary>
		public string GetApiBaseUrl() {
			string a;
			if (siteUrl.EndsWith("/")) {
				a = siteUrl + "_api/web";
			} else {
				a = siteUrl + "/_api/web";
			}
			return a;
		}

		public void SendRequest(RequestContext a, string c, string d, string f) {
			HttpRequest2 i = BuildRequest(a, c);
			HttpRequest j = new HttpRequest(i);
			j.SetHandler(this);
			try {
				if (StringUtil.tA("GET", d)) {
					j.Execute(d);
				} else if (StringUtil.tA("POST", d)) {
					j.SetBody(f);
					j.Execute("POST");
				} else {
					SharePointMessages.CreateException("SharePoint Exception", "The " + d + " method is not supported.", new object[0]);
				}
			} catch (DetailedException l) {
				// For a 400 response with an empty message, a parse error captured in OnData is
				// thrown instead of the HTTP error. Every other failure is rethrown unchanged, and
				// the finally block resets the request in all cases.
				if (j.GetStatusCode() == 400) {
					if (StringUtil.vO(l.GetMessage()) && pendingError != null) {
						throw pendingError;
					}
					throw;
				}
				throw;
			} finally {
				if (j != null) {
					j.Reset();
				}
			}
		}

		/// <summary>
		/// Rewrites the array in place and returns that same array, passing each element through
		/// StringUtil.vH and then StringUtil.ty with "+" and "%20". A null array is returned as is.
		/// </summary>
		public string[] EncodeUrlParts(string[] a) {
			string[] c;
			if (a == null) {
				c = a;
			} else {
				for (int d = 0; d < a.Length; d++) {
					a[d] = StringUtil.ty(StringUtil.vH(a[d]), "+", "%20");
				}
				c = a;
			}
			return c;
		}

		private HttpRequest2 BuildRequest(RequestContext a, string c) {
			HttpRequest2 d = new HttpRequest2(a.OR(), ConnectionHelper.GetConnectionLogger(a));
			d.AddInternalConfigLine("SSLIncludeCertChain=True");
			// The authentication scheme value is lowercased before comparison, so any casing of
			// "negotiate" or "forms" matches. Any other value adds no scheme lines.
			string f = (!StringUtil.vO(a.La("")) ? a.La("") : "None").ToLower();
			if (f.Equals("negotiate")) {
				d.AddInternalConfigLine("AllowNTLMFallback=True");
				d.AddInternalConfigLine("PreAuthenticate=True");
				d.AddInternalConfigLine("RetryErrorCodes=415");
			} else if (f.Equals("forms")) {
				d.AddInternalConfigLine("FormBasedAuth=True");
			}
			if (!StringUtil.vO(a.La("accesstoken"))) {
				d.AddInternalConfigLine("Authorization=" + a.La("accesstoken"));
			}
			if (!StringUtil.vO(a.La("kerberostoken"))) {
				d.AddInternalConfigLine("KerberosToken=" + a.La("kerberostoken"));
			}
			string i = a.La("kerberosspn");
			if (!StringUtil.vO(i)) {
				d.AddInternalConfigLine("KerberosSPN=\"" + i + "\"");
			}
			string j = a.La("edition");
			// FollowRedirects is added only for the online edition with usesso true.
			if (!StringUtil.vO(j) && (j.Equals("sharepointonline") || j.Equals("online")) && StringUtil.tX(a.La("usesso"), false)) {
				d.AddInternalConfigLine("FollowRedirects=1");
			}
			string p = a.La("cookies");
			// A cookies value of "*" is replaced by the result of GetCookies for the site URL. The
			// value is then parsed as one cookie, whose name and value are added through
			// AddResponseHeader.
			if (!StringUtil.vO(p)) {
				if (p.Equals("*")) {
					p = GetCookies(a.La("siteurl"));
				}
				Cookie s = Cookie.Parse(p);
				d.AddResponseHeader(s.GetName(), s.GetValue());
			}
			// The verbose JSON format requested here is the shape whose d and results elements
			// ResponseParser's states expect.
			d.SetHeader("Accept", "application/json; odata=verbose");
			d.SetUrl(c);
			HttpRequest2 t = d;
			return t;
		}

		private static string GetCookies(string a) {
			string c;
			if (StringUtil.vO(a)) {
				c = "";
			} else {
				c = UrlHelper.U(a);
			}
			return c;
		}

		/// <summary>
		/// The remaining listener and writer callbacks ignore their input; only OnData does work.
		/// </summary>
		public void WriteNumbered(int a, string c) {
		}

		public void WriteText(string a, int c, string d) {
		}

		public void SendHeader(int a, string c) {
		}

		public void OnStep(int a) {
		}

		public void RecordMessage(int a, string c) {
		}

		public void OnStatusUpdate(string a, string c) {
		}

		public void WriteTriple(int a, string c, string d) {
		}

		public void SetFlags(string a, bool[] c) {
		}

		public void HandleSslData(byte[] a, string c, string d, string f, bool[] i) {
		}

		public void LogConnectionMessage(string a) {
		}

		public void WriteHeader(string a, string c, string d, string f, string i, bool j) {
		}

		public void OnProgress(int a) {
		}

		public void WriteEncoded(string a, int c, string d) {
		}

		public void OnData(int a, long c, int d, byte[] f) {
			// Only data events with kind 1 are handled. Bytes accumulate in the buffer, the parser
			// receives the text that buffer.TakeCompleteUtf8Tail returns, and a parse error
			// replaces any earlier pendingError.
			if (a == 1) {
				try {
					buffer.Append(f);
					if (parser != null) {
						parser.WriteAndFlush(buffer.TakeCompleteUtf8Tail());
					}
				} catch (DetailedException i) {
					pendingError = i;
				}
			}
		}
	}
}
