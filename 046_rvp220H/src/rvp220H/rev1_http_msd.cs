/*
 * Client-side support for a list web service that exchanges XML requests and soap:Envelope
 * responses. ListEntryInfo and ServiceResult hold values through setter/getter pairs.
 * ListItemChange queues per-item field edits. ListsClient keeps request settings that persist
 * between calls until ivj resets them. Each of its operations calls I(), passes a method name to
 * C, adds named parameters, and hands a response pattern to q, yC or D. Settings can also be read
 * or written by name through Config and ivw.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Web;
using System.Runtime.CompilerServices;
using rvp220H;
namespace rvp220H {
	/// <summary>
	/// Holds one entry's name, title, url, description and identifier in PSt fields, plus an
	/// integer kind that starts at 0. Each getter returns its field's S() and each setter passes
	/// the value to that field's H().
	/// </summary>
	internal class ListEntryInfo
	{
		public ListEntryInfo()
		{
			this.kind = 0;
		}

		public string GetName()
		{
			string result;
			result = this.name.S();
			return result;
		}

		public string GetTitle()
		{
			string result;
			result = this.title.S();
			return result;
		}

		public string GetUrl()
		{
			string result;
			result = this.url.S();
			return result;
		}

		public string GetDescription()
		{
			string result;
			result = this.description.S();
			return result;
		}

		public string GetIdentifier()
		{
			string result;
			result = this.identifier.S();
			return result;
		}

		public int GetKind()
		{
			int result;
			result = this.kind;
			return result;
		}

		public void SetName(string value)
		{
			this.name.H(value);
		}

		public void SetTitle(string value)
		{
			this.title.H(value);
		}

		public void SetUrl(string value)
		{
			this.url.H(value);
		}

		public void SetDescription(string value)
		{
			this.description.H(value);
		}

		public void SetIdentifier(string value)
		{
			this.identifier.H(value);
		}

		public void SetKind(int value)
		{
			this.kind = value;
		}

		private int kind;

		private PSt name = new PSt();

		private PSt title = new PSt();

		private PSt url = new PSt();

		private PSt description = new PSt();

		private PSt identifier = new PSt();
	}

	/// <summary>
	/// Holds three parallel PSo collections (names, values, raw entries) addressed by one shared
	/// cursor, fieldIndex. Every per-field getter and setter uses the current cursor instead of
	/// taking an index, so call SetFieldIndex before reading or writing a field.
	/// </summary>
	internal class ListItemChange : ICloneable
	{
		public ListItemChange()
		{
			this.fieldIndex = 0;
		}

		public int GetFieldCount()
		{
			return this.fieldNames.o();
		}

		public string GetFieldName()
		{
			return this.fieldNames.q(this.fieldIndex);
		}

		public string GetFieldValue()
		{
			return this.fieldValues.q(this.fieldIndex);
		}

		public string GetRawEntry()
		{
			return this.rawEntries.q(this.fieldIndex);
		}

		/// <summary>
		/// The same count goes to all three collections so that one fieldIndex addresses matching
		/// slots in each.
		/// </summary>
		public void SetFieldCount(int count)
		{
			this.fieldNames.H(count);
			this.fieldValues.H(count);
			this.rawEntries.H(count);
		}

		public void SetFieldIndex(int index)
		{
			this.fieldIndex = index;
		}

		public void SetFieldName(string value)
		{
			this.fieldNames.P(this.fieldIndex, value);
		}

		public void SetFieldValue(string value)
		{
			this.fieldValues.P(this.fieldIndex, value);
		}

		/// <summary>
		/// MemberwiseClone is shallow, so the clone shares the original's three PSo collections and
		/// only fieldIndex is copied separately. A field set on either copy is visible in both.
		/// </summary>
		public object Clone()
		{
			object result;
			result = base.MemberwiseClone();
			return result;
		}

		private int fieldIndex;

		private PSo fieldNames = new PSo();

		private PSo fieldValues = new PSo();

		private PSo rawEntries = new PSo();
	}

	internal class ListsClient : Pel
	{
		public ListsClient(object A) : this(A, null)
		{
		}

		/// <summary>
		/// A is kept as owner only when it implements IZI; any other object, including null, leaves
		/// owner null without error. B goes to the base constructor, and ivj then writes every
		/// setting's default.
		/// </summary>
		public ListsClient(object A, object B) : base(B)
		{
			bool flag = A is IZI;
			if (flag)
			{
				this.owner = (IZI)A;
			}
			this.ivj();
		}

		public string GetLocalFile()
		{
			return this.localFile.S();
		}

		public void SetLocalFile(string P)
		{
			this.localFile.H(P);
		}

		public void SetAttachmentStream(CoY P)
		{
			this.attachmentStream = P;
		}

		/// <summary>
		/// base.ivj runs first so the values below are the last ones written. String settings get
		/// "", queued items are cleared and any attachment stream is dropped. Only returnItems,
		/// includeUnspecifiedFields, continueOnError and useRawTagNames default to true.
		/// </summary>
		public override void ivj()
		{
			base.ivj();
			this.localFile.H("");
			this.listName.H("");
			this.query.H("");
			this.pagingPosition.H("");
			this.scope.H("");
			this.rawEntry.H("");
			this.rowLimit.H("");
			this.subfolder.H("");
			this.queryOptions.H("");
			this.items.Clear();
			this.viewId.H("");
			this.returnItems = true;
			this.moderate = false;
			this.expandRecurrence = false;
			this.includeUnspecifiedFields = true;
			this.includeFieldsWithViewId = false;
			this.continueOnError = true;
			this.escapeXml = false;
			this.useRawTagNames = true;
			this.allowLocalFile = false;
			this.dateInUtc = false;
			this.attachmentStream = null;
		}

		public void AddAttachment(string P, string B)
		{
			this.UploadAttachment(P, B);
		}

		/// <summary>
		/// The content source is chosen in priority order: first a stream given to
		/// SetAttachmentStream, then localFile when AllowLocalFile is on and localFile.q() is above
		/// 0, otherwise the path B itself. Whichever branch runs fills psr, whose values become the
		/// attachment parameter.
		/// </summary>
		public void UploadAttachment(string P, string B)
		{
			PSt path = new PSt();
			PSt fileName = new PSt();
			PSr psr = new PSr();
			this.I();
			this.CheckListName();
			bool flag = this.attachmentStream != null;
			if (flag)
			{
				this.T(this.attachmentStream, psr);
			}
			else
			{
				flag = this.allowLocalFile && this.localFile.q() > 0;
				if (flag)
				{
					this.H(this.localFile.S(), psr);
				}
				else
				{
					this.H(B, psr);
				}
			}
			fileName.H(B);
			// A B without '/' reaches the fileName parameter unchanged; one containing '/' is
			// passed through fileName.b first, at the index Gx reports plus one.
			flag = fileName.Gx('/') >= 0;
			if (flag)
			{
				fileName.b(fileName.Gx('/') + 1);
			}
			this.C("AddAttachment", path);
			base.n("listName", this.listName.S());
			base.n("listItemID", P);
			base.n("fileName", fileName.S());
			this.C("attachment", psr.T(), psr.W());
			psr = null;
			this.D(this.gkb.S(), true);
		}

		public void AddItem()
		{
			this.items.Add(new ListItemChange());
		}

		/// <summary>
		/// Each item helper takes the item's position P in items and forwards EC to that
		/// ListItemChange. The item must already exist through AddItem, and name and value calls
		/// act on whichever field index was last set for that item.
		/// </summary>
		public void SetItemFieldCount(int P, int EC)
		{
			((ListItemChange)this.items.q(P)).SetFieldCount(EC);
		}

		public void SetItemFieldIndex(int P, int EC)
		{
			((ListItemChange)this.items.q(P)).SetFieldIndex(EC);
		}

		public void SetItemFieldName(int P, string EC)
		{
			((ListItemChange)this.items.q(P)).SetFieldName(EC);
		}

		public void SetItemFieldValue(int P, string EC)
		{
			((ListItemChange)this.items.q(P)).SetFieldValue(EC);
		}

		public int GetItemFieldCount(int P)
		{
			return ((ListItemChange)this.items.q(P)).GetFieldCount();
		}

		public string GetItemFieldName(int P)
		{
			return ((ListItemChange)this.items.q(P)).GetFieldName();
		}

		public string GetItemFieldValue(int P)
		{
			return ((ListItemChange)this.items.q(P)).GetFieldValue();
		}

		public int GetItemCount()
		{
			return this.items.l();
		}

		public void AddItems()
		{
			this.InsertItems();
		}

		/// <summary>
		/// Sends every queued item as a New method in one UpdateListItems batch. If listName.q() is
		/// 0, CheckListName throws error 903 before any XML is built.
		/// </summary>
		public void InsertItems()
		{
			this.I();
			this.CheckListName();
			this.SendBatch("New");
		}

		public void DeleteAttachment(string P, string B)
		{
			this.RemoveAttachment(P, B);
		}

		public void RemoveAttachment(string P, string B)
		{
			PSt path = new PSt();
			this.I();
			this.CheckListName();
			this.C("DeleteAttachment", path);
			base.n("listName", this.listName.S());
			base.n("listItemID", P);
			base.n("url", B);
			this.yC(this.gkb.S());
		}

		/// <summary>
		/// Follows the same path as InsertItems but uses Delete as each Method's command.
		/// </summary>
		public void DeleteItems()
		{
			this.I();
			this.CheckListName();
			this.SendBatch("Delete");
		}

		public void GetAttachments(string P)
		{
			PSt path = new PSt();
			this.I();
			this.CheckListName();
			this.C("GetAttachmentCollection", path);
			base.n("listName", this.listName.S());
			base.n("listItemID", P);
			this.q(this.gkb.S(), path.S() + "/Attachments/*/");
		}

		/// <summary>
		/// Unlike the other list operations this skips CheckListName: the list is named by P as
		/// strlistID, while B and g become the item ID and field name parameters.
		/// </summary>
		public void GetVersions(string P, string B, string g)
		{
			PSt path = new PSt();
			this.I();
			this.C("GetVersionCollection", path);
			base.n("strlistID", P);
			base.n("strlistItemID", B);
			base.n("strFieldName", g);
			this.q(this.gkb.S(), path.S() + "/Versions/Version/*/");
		}

		public void GetListItems()
		{
			PSt path = new PSt();
			PSt viewFields = new PSt();
			PSt options;
			this.I();
			this.CheckListName();
			this.C("GetListItems", path);
			base.n("listName", this.listName.S());
			base.n("viewName", this.viewId.S());
			this.b("query", this.query.S());
			// items also holds the changes queued for batch operations, so a call made while
			// pagingPosition.q() is 0 discards any edits added through AddItem.
			bool flag = this.pagingPosition.q() == 0;
			if (flag)
			{
				this.items.Clear();
			}
			this.A(viewFields, this.useRawTagNames);
			// viewFields is always built. When a ViewId is set and IncludeFieldsWithViewId is off,
			// "" is sent instead. For example, ViewId "X" with the flag false sends ""; the flag
			// true, or no ViewId, sends the built fields.
			this.b("viewFields", this.includeFieldsWithViewId ? viewFields.S() : (this.viewId.q() > 0 ? "" : viewFields.S()));
			base.n("rowLimit", this.rowLimit.S());
			options = new PSt();
			options.H("<QueryOptions>");
			// A non-empty QueryOptions setting replaces the whole generated body, leaving only the
			// QueryOptions wrapper around it. Folder, ExpandRecurrence, Paging, Scope and
			// DateInUtc are then all omitted, even when those settings are set.
			flag = this.queryOptions.q() > 0;
			if (flag)
			{
				options.F(this.queryOptions.S());
			}
			else
			{
				flag = this.subfolder.q() > 0;
				if (flag)
				{
					options.F("<Folder>");
					options.F(this.subfolder.S());
					options.F("</Folder>");
				}
				flag = this.expandRecurrence;
				if (flag)
				{
					options.F("<ExpandRecurrence>TRUE</ExpandRecurrence>");
				}
				flag = this.pagingPosition.q() > 0;
				if (flag)
				{
					options.F("<Paging ListItemCollectionPositionNext=\"");
					options.GV(this.pagingPosition.S());
					options.F("\" />");
					// pagingPosition.P() runs right after its value is written into the options,
					// so each stored paging value feeds only this request.
					this.pagingPosition.P();
				}
				flag = this.scope.q() > 0;
				if (flag)
				{
					options.F("<ViewAttributes Scope=\"");
					options.F(this.scope.S());
					options.F("\" />");
				}
				options.F("<DateInUtc>");
				options.F(this.dateInUtc ? "TRUE" : "FALSE");
				options.F("</DateInUtc>");
			}
			options.F("</QueryOptions>");
			this.b("queryOptions", options.S());
			base.n("webID", "");
			this.q(this.gkb.S(), path.S() + "/listitems/rs:data/*/");
		}

		public void UpdateItems()
		{
			this.I();
			this.CheckListName();
			this.SendBatch("Update");
		}

		/// <summary>
		/// An empty P throws error 908 before any state changes; a null P throws
		/// NullReferenceException from P.Length instead. When pm() is non-null it goes to yK;
		/// otherwise the GetLocalFile() path goes to yC.
		/// </summary>
		public void DownloadAttachment(string P)
		{
			bool flag = P.Length == 0;
			if (flag)
			{
				throw new PSY(908, "The remote filename you provided is invalid.");
			}
			this.z();
			this.yv(1);
			this.o(this.S());
			base.q(base.J());
			base.T();
			base.r();
			flag = this.pm() != null;
			if (flag)
			{
				this.yK(this.pm());
			}
			else
			{
				this.yC(this.GetLocalFile());
			}
			base.P(P);
			this.yQ(1);
		}

		private void CheckListName()
		{
			bool flag = this.listName.q() == 0;
			if (flag)
			{
				throw new PSY(903, "No ListName has been specified.");
			}
		}

		/// <summary>
		/// Builds one Batch element holding a Method per queued item, with ID taken from the item's
		/// position. OnError is Continue when ContinueOnError is set and Return otherwise.
		/// RootFolder comes from the Subfolder setting and DateInUtc from its flag.
		/// </summary>
		private void SendBatch(string P)
		{
			PSt batch = new PSt();
			PSt fieldName = new PSt();
			PSt tagName = new PSt();
			PSt path = new PSt();
			bool flag = this.continueOnError;
			if (flag)
			{
				batch.H("<Batch OnError=\"Continue\"");
			}
			else
			{
				batch.H("<Batch OnError=\"Return\"");
			}
			flag = this.subfolder.q() > 0;
			if (flag)
			{
				batch.F(" RootFolder=\"");
				batch.F(this.subfolder.S());
				batch.F("\"");
			}
			flag = this.dateInUtc;
			if (flag)
			{
				batch.F(" DateInUtc=\"True\"");
			}
			batch.F(">");
			for (int num = 0; num < this.items.l(); num++)
			{
				batch.F("<Method ID=\"");
				batch.P(num);
				batch.F("");
				// When Moderate is on it replaces the command for every item, so insert, update
				// and delete then all send Moderate methods.
				flag = this.moderate;
				if (flag)
				{
					batch.F("Moderate");
				}
				else
				{
					batch.F(P);
				}
				batch.F("\">");
				ListItemChange change = (ListItemChange)this.items.I(num);
				// Walking the fields moves each item's shared cursor, so afterwards fieldIndex
				// rests on the last field (count-1) and later GetItemFieldName or
				// GetItemFieldValue calls return that field.
				for (int field = 0; field < change.GetFieldCount(); field++)
				{
					change.SetFieldIndex(field);
					// A field for which W returns 0 on its raw entry becomes a Field element,
					// named by passing fieldName through e. Any other field contributes its raw
					// entry text as is, in place of a Field element.
					flag = this.W(change.GetRawEntry()) == 0;
					if (flag)
					{
						fieldName.H(change.GetFieldName());
						this.e(fieldName, tagName);
						batch.F("<Field Name=\"");
						batch.F(tagName.S());
						batch.F("\">");
						// EscapeXML decides whether the value is appended through GV or through F.
						flag = this.escapeXml;
						if (flag)
						{
							batch.GV(change.GetFieldValue());
						}
						else
						{
							batch.F(change.GetFieldValue());
						}
						batch.F("</Field>");
					}
					else
					{
						batch.F(change.GetRawEntry());
					}
				}
				batch.F("</Method>");
			}
			batch.F("</Batch>");
			this.C("UpdateListItems", path);
			base.n("listName", this.listName.S());
			this.b("updates", batch.S());
			// The argument holds two response patterns separated by ';': one over z:row results
			// and one over the full envelope's Results element.
			this.q(this.gkb.S(), path.S() + "/Results/*/z:row/;/soap:Envelope/soap:Body/UpdateListItems/Response/UpdateListItems/Result/Results/");
		}

		public void SetListName(string P)
		{
			this.listName.H(P);
		}

		public void SetPagingPosition(string P)
		{
			this.pagingPosition.H(P);
		}

		public void SetQuery(string P)
		{
			this.query.H(P);
		}

		/// <summary>
		/// Wraps the setting text in PSK and dispatches it through ivw. A read returns the current
		/// value, with flags as "True" or "False". A write assigns from A.C() for strings or A.V()
		/// for flags and returns "". Names not matched here fall through to base.ivw, whose result
		/// is returned.
		/// </summary>
		public string Config(string P)
		{
			return this.ivw(new PSK(P));
		}

		protected internal override string ivw(PSK A)
		{
			if (A.P("RowLimit"))
			{
				if (A.b())
				{
					return this.rowLimit.S();
				}
				this.rowLimit.H(A.C());
			}
			else if (A.P("RawEntry"))
			{
				if (A.b())
				{
					return this.rawEntry.S();
				}
				this.rawEntry.H(A.C());
			}
			else if (A.P("Subfolder"))
			{
				if (A.b())
				{
					return this.subfolder.S();
				}
				this.subfolder.H(A.C());
			}
			else if (A.P("ExpandRecurrence"))
			{
				if (A.b())
				{
					return this.expandRecurrence.ToString();
				}
				this.expandRecurrence = A.V();
			}
			else if (A.P("IncludeUnspecifiedFields"))
			{
				if (A.b())
				{
					return this.includeUnspecifiedFields.ToString();
				}
				this.includeUnspecifiedFields = A.V();
			}
			else if (A.P("Scope"))
			{
				if (A.b())
				{
					return this.scope.S();
				}
				this.scope.H(A.C());
			}
			else if (A.P("QueryOptions"))
			{
				if (A.b())
				{
					return this.queryOptions.S();
				}
				this.queryOptions.H(A.C());
			}
			else if (A.P("ViewId"))
			{
				if (A.b())
				{
					return this.viewId.S();
				}
				this.viewId.H(A.C());
			}
			else if (A.P("ReturnItems"))
			{
				if (A.b())
				{
					return this.returnItems.ToString();
				}
				this.returnItems = A.V();
			}
			else if (A.P("Moderate"))
			{
				if (A.b())
				{
					return this.moderate.ToString();
				}
				this.moderate = A.V();
			}
			else if (A.P("IncludeFieldsWithViewId"))
			{
				if (A.b())
				{
					return this.includeFieldsWithViewId.ToString();
				}
				this.includeFieldsWithViewId = A.V();
			}
			else if (A.P("ContinueOnError"))
			{
				if (A.b())
				{
					return this.continueOnError.ToString();
				}
				this.continueOnError = A.V();
			}
			else if (A.P("EscapeXML"))
			{
				if (A.b())
				{
					return this.escapeXml.ToString();
				}
				this.escapeXml = A.V();
			}
			else if (A.P("UseRawTagNames"))
			{
				if (A.b())
				{
					return this.useRawTagNames.ToString();
				}
				this.useRawTagNames = A.V();
			}
			else if (A.P("AllowLocalFile"))
			{
				if (A.b())
				{
					return this.allowLocalFile.ToString();
				}
				this.allowLocalFile = A.V();
			}
			else if (A.P("DateInUtc"))
			{
				if (A.b())
				{
					return this.dateInUtc.ToString();
				}
				this.dateInUtc = A.V();
			}
			else
			{
				return base.ivw(A);
			}
			return "";
		}

		/// <summary>
		/// Filled by AddItem, read by SendBatch and cleared both by ivj and by GetListItems when
		/// pagingPosition.q() is 0.
		/// </summary>
		private ICl items = new ICl();

		private IZI owner = null;

		private PSt listName = new PSt();

		private PSt query = new PSt();

		private PSt pagingPosition = new PSt();

		private PSt scope = new PSt();

		private PSt rawEntry = new PSt();

		private PSt rowLimit = new PSt();

		private PSt subfolder = new PSt();

		private PSt queryOptions = new PSt();

		private PSt localFile = new PSt();

		private PSt viewId = new PSt();

		/// <summary>
		/// Takes precedence over localFile and over UploadAttachment's path argument; ivj sets it
		/// back to null.
		/// </summary>
		private CoY attachmentStream = null;

		private bool returnItems;

		private bool moderate;

		private bool expandRecurrence;

		private bool includeUnspecifiedFields;

		private bool includeFieldsWithViewId;

		private bool continueOnError;

		private bool escapeXml;

		private bool useRawTagNames;

		private bool allowLocalFile;

		private bool dateInUtc;
	}

	/// <summary>
	/// Offers a single operation, GetPermissionCollection, which unlike ListsClient uses u with
	/// "directory/" and gkg. The constructor keeps A as owner only when it is a PSZ. The class has
	/// no settings of its own, so ivw simply defers to the base.
	/// </summary>
	internal class PermissionsClient : Pel
	{
		public PermissionsClient(object A) : this(A, null)
		{
		}

		public PermissionsClient(object A, object B) : base(B)
		{
			bool flag = A is PSZ;
			if (flag)
			{
				this.owner = (PSZ)A;
			}
			base.ivj();
		}

		public void GetPermissions(string P, string B)
		{
			PSt path = new PSt();
			this.I();
			this.u("GetPermissionCollection", "directory/", path);
			this.n("objectName", P);
			this.n("objectType", B);
			this.q(this.gkg.S(), path.S() + "/GetPermissionCollection/Permissions/*/");
		}

		protected internal override string ivw(PSK A)
		{
			return base.ivw(A);
		}

		private PSZ owner = null;
	}

	/// <summary>
	/// Holds a method's XML, error string and error detail as PSt fields, plus a total row count
	/// that starts at 0.
	/// </summary>
	internal class ServiceResult
	{
		public ServiceResult()
		{
			this.totalRowCount = 0L;
		}

		public string GetMethodXML()
		{
			string result;
			result = this.methodXml.S();
			return result;
		}

		public string GetErrorString()
		{
			string result;
			result = this.errorString.S();
			return result;
		}

		public string GetErrorDetail()
		{
			string result;
			result = this.errorDetail.S();
			return result;
		}

		public long GetTotalRowCount()
		{
			return this.totalRowCount;
		}

		public void SetMethodXML(string value)
		{
			this.methodXml.H(value);
		}

		public void SetErrorString(string value)
		{
			this.errorString.H(value);
		}

		public void SetErrorDetail(string value)
		{
			this.errorDetail.H(value);
		}

		public void SetTotalRowCount(long value)
		{
			this.totalRowCount = value;
		}

		private long totalRowCount;

		private PSt methodXml = new PSt();

		private PSt errorString = new PSt();

		private PSt errorDetail = new PSt();
	}
}
