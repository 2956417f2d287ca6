/*
 * Sends an Exchange Web Services UpdateFolder request that changes fields of one folder, which is
 * identified by its id and change key, and then checks the reply. Wf builds the SOAP envelope from
 * context values, using BuildUpdates for the list of SetFolderField entries and
 * GetConflictResolution for the operation attribute. A reply without NoError, or one carrying a
 * SOAP fault, becomes an ExchangeError exception wrapped in Bd, with its code and text taken from
 * the response. The helpers read their inputs through c, so Wf must set it before calling them.
 */
using System;

namespace belmelia
{
using System;

	internal class AvJ : Avv, Yl
	{	
		public void Wf(QQU context)
		{
			// Assigned first, because BuildUpdates and the other helpers read their inputs through
			// c.
			c = context;
			IH parser = new IH(context);
			parser.A("ews");
			QOF mappings = new QOF();
			this.X();
			if (rH.o())
			{
				rH.pX(context, null);
				this.S.qp("UsePlatformHTTPClient=true");
			}
			string folderName = c.OO("foldername");
			string parentFolderName = c.OO("parentfoldername");
			// Id and change key are placed inside XML attributes, so SecurityElement.Escape turns
			// characters such as & and quotes into entities; for example, a&b becomes a&amp;b.
			string folderId = System.Security.SecurityElement.Escape(c.OO("folderid"));
			string folderChangeKey = System.Security.SecurityElement.Escape(c.OO("folderchangekey"));
			string serverVersion = this.e();
			string impersonationHeader = b(c.OO("ImpersonationUser"), c.OO("ImpersonationType"));
			string updates = this.BuildUpdates(folderName);
			string conflictResolution = this.GetConflictResolution(folderName);
			QI request = new QI(this.S);
			// The template's numbered placeholders match this array by position: {0} version, {1}
			// conflict attribute, {2} folder id, {3} change key, {4} updates, {5} impersonation
			// header.
			request.r(rH.py("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"\r\n               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{5}  </soap:Header>\r\n  <soap:Body>\r\n    <m:UpdateFolder {1}>\r\n      <m:FolderChanges>\r\n        <t:FolderChange>\r\n          <t:FolderId Id=\"{2}\" ChangeKey=\"{3}\"/>\r\n          <t:Updates>\r\n{4}          </t:Updates>\r\n        </t:FolderChange>\r\n      </m:FolderChanges>\r\n    </m:UpdateFolder>\r\n  </soap:Body>\r\n</soap:Envelope>\r\n", new string[] { serverVersion, conflictResolution, folderId, folderChangeKey, updates, impersonationHeader }));
			// Starts empty so the catch block can tell whether a reply arrived; if sending throws,
			// it stays empty and the fault check is skipped.
			string responseText = "";
			try
			{
				try
				{
					responseText = (new Qx()).A(request);
					string markup = request.D();
					if (!markup.ToLower().Contains("xml"))
					{
						throw dY.k("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] { markup });
					}
					parser.o(markup);
					// Any reply without the text NoError is treated as a failure, with code and
					// text read from the first UpdateFolderResponseMessage. The exception thrown
					// here is caught just below and wrapped in Bd.
					if (responseText.IndexOf("NoError") < 0)
					{
						mappings.F("/Envelope/Body/UpdateFolderResponse/ResponseMessages/UpdateFolderResponseMessage/ResponseCode", "ResponseCode");
						mappings.F("/Envelope/Body/UpdateFolderResponse/ResponseMessages/UpdateFolderResponseMessage/MessageText", "MessageText");
						parser.A("");
						parser.D(mappings, "/Envelope/Body/UpdateFolderResponse/ResponseMessages/UpdateFolderResponseMessage", false);
						parser.X(responseText);
						HBv<QdM> rows = parser.u();
						throw new OW(string.Concat("ExchangeError [", rows.gm(0).BI("ResponseCode"), "]"), rows.gm(0).BI("MessageText"));
					}
					// With Folder as the element name, this path points at the updated folder's
					// FolderId, whose new Id and ChangeKey attributes are mapped next.
					string folderIdPath = rH.py("/Envelope/Body/UpdateFolderResponse/ResponseMessages/UpdateFolderResponseMessage/Folders/{0}/FolderId", new string[] { "Folder" });
					mappings.F(string.Concat(folderIdPath, "@Id"), "FolderId");
					mappings.F(string.Concat(folderIdPath, "@ChangeKey"), "ChangeKey");
					parser.D(mappings, folderIdPath, false);
					parser.X(responseText);
					parser.q();
				}
				catch (Exception caught)
				{
					Exception exception = caught;
					// A SOAP fault in the reply replaces the caught exception with one built from
					// faultcode and faultstring. Either way the result is rethrown wrapped in Bd.
					if (!rH.Le(responseText) && responseText.IndexOf("<s:Fault>") > -1)
					{
						mappings.F("/Envelope/Body/Fault/faultcode", "ResponseCode");
						mappings.F("/Envelope/Body/Fault/faultstring", "MessageText");
						parser.A("");
						parser.D(mappings, "/Envelope/Body/Fault", false);
						parser.X(responseText);
						HBv<QdM> rows = parser.u();
						exception = new OW(string.Concat("ExchangeError [", rows.gm(0).BI("ResponseCode"), "]"), rows.gm(0).BI("MessageText"));
					}
					throw new Bd(exception);
				}
			}
			finally
			{
				// Runs on success and failure alike, so affected rows is reported as 1 either way.
				c.gC("@affectedrows", "1");
				c.mW();
				request.K();
			}
			return;
		}
		
		private string BuildUpdates(string folderName)
		{
			IQ writer = new IQ();
			writer.D(false);
			string folderElement = this.b(folderName);
			// Each fieldname entry i yields an element t:SetFolderField[i], counting from 0, and
			// the other field lists are read at the same index.
			for (int i = 0; i < c.OQ("fieldname"); i++)
			{
				string fieldPath = string.Concat("t:SetFolderField[", i, "]");
				string path = "";
				string keyPath = "";
				string otherIndex = c.Nz("fieldotherindex", i);
				string otherXPath = c.Nz("fieldotherxpath", i);
				string otherUri = c.Nz("fieldotheruri", i);
				string fieldValue = c.Nz("fieldvalue", i);
				string fieldName = c.Nz("fieldname", i);
				// Names found inside this literal produce no SetFolderField entry, but i still
				// advances, so the next field keeps its own position number.
				if ("Recurrence_Type,Recurrence_Duration".IndexOf(fieldName) >= 0)
				{
					continue;
				}
				// Without an index the field is named by FieldURI; with one, IndexedFieldURI
				// carries both the URI and FieldIndex=otherIndex.
				if (rH.Le(otherIndex))
				{
					path = string.Concat(fieldPath, "/t:FieldURI@FieldURI");
					writer.t(path, otherUri);
				}
				else
				{
					path = string.Concat(fieldPath, "/t:IndexedFieldURI@FieldURI");
					writer.t(path, otherUri);
					path = string.Concat(fieldPath, "/t:IndexedFieldURI@FieldIndex");
					writer.t(path, otherIndex);
				}
				path = string.Concat(fieldPath, "/", folderElement);
				if (fieldName.IndexOf("_Aggregate") > -1)
				{
					path = string.Concat(path, "/", fieldName);
				}
				// A custom XPath replaces the element path built above entirely, including any
				// _Aggregate suffix.
				if (!rH.Le(otherXPath))
				{
					path = string.Concat(fieldPath, "/", this.t(folderElement, otherXPath, otherIndex));
				}
				if (QTA.M(path, path.Length - 1).Equals("/"))
				{
					path = QTA.X(path, 0, path.Length - 1);
				}
				// Applied once the path is complete, so both the folder element and any custom
				// XPath segments get the prefix; the FieldURI paths written earlier do not pass
				// through here.
				path = this.AddPrefix("t", folderElement, path);
				// Only one placeholder is handled per field, checked in the order {key},
				// {rec_type}, {rec_dur}. For {key}, the text before it is kept as keyPath and the
				// placeholder itself is removed.
				if (path.IndexOf("{key}") <= -1)
				{
					if (path.IndexOf("{rec_type}") <= -1)
					{
						if (path.IndexOf("{rec_dur}") > -1)
						{
							path = path.Replace("{rec_dur}", this.L());
						}
					}
					else
					{
						path = path.Replace("{rec_type}", this.s());
					}
				}
				else
				{
					keyPath = QTA.X(path, 0, path.IndexOf("{key}"));
					path = path.Replace("{key}", "");
				}
				writer.t(path, fieldValue);
				// Indexed fields also get a Key attribute equal to the index. It is placed on the
				// element that ended at {key} when one was found, and otherwise on the final path.
				if (!rH.Le(otherIndex))
				{
					if (!rH.Le(keyPath))
					{
						writer.t(string.Concat(keyPath, "@Key"), otherIndex);
					}
					else
					{
						writer.t(string.Concat(path, "@Key"), otherIndex);
					}
				}
			}
			return writer.ToString();
		}
		
		/// <summary>
		/// Inserts the prefix after every slash: a/b/c becomes a/t:b/t:c. A leading segment without
		/// a slash is left unchanged.
		/// </summary>
		private string AddPrefix(string prefix, string element, string path)
		{
			string prefixed = path.Replace("/", string.Concat("/", prefix, ":"));
			return prefixed;
		}
		
		/// <summary>
		/// Gives the same attribute for every folder name; AlwaysOverwrite makes Exchange apply the
		/// update even if the folder changed after the change key was read.
		/// </summary>
		private string GetConflictResolution(string folderName)
		{
			return "ConflictResolution=\"AlwaysOverwrite\"";
		}
		
		public string WI()
		{
			return "";
		}
		
		public AvJ()
		{
		}
	}
}
