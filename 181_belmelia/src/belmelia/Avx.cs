/*
 * Updates one Exchange item through an Exchange Web Services UpdateItem SOAP call. Wf fills a SOAP
 * template with the server version, UpdateItem attributes, escaped item id and change key, the
 * update XML and an impersonation part, then posts it. A failure is raised as an ExchangeError
 * built from the reply; on success xml reads the updated Id and ChangeKey. The update XML comes
 * either from attendee rows, which rewrite a whole attendee list, or from BuildUpdateFields.
 * BuildUpdateFields turns each fieldname row into a SetItemField or DeleteItemField and uses tA
 * placeholders to merge rows that target a shared parent element.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Net.Sockets;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace belmelia {
	internal class Avx : Avv, Yl
	{
		public void Wf(QQU  query)
		{
			// base.c must be set first, because GetMessageDisposition and BuildUpdateFields read
			// their inputs from it.
			base.c = query;
			IH xml = new IH(query);
			xml.A("ews");

			QOF xmlGetSetting = new QOF();
			X();

			if (rH.o())
			{
				rH.pX(query, null);
				this.S.qp("UsePlatformHTTPClient=true");
			}

			string folder = base.c.OO("foldername");
			string itemid = base.c.OO("itemid");
			string itemchangekey = base.c.OO("itemchangekey");
			string RequestServerVersion = e();
			string impersonationUser = b(base.c.OO("ImpersonationUser"), base.c.OO("ImpersonationType"));


			// The placeholders are {0} server version, {1} UpdateItem attributes, {2} item Id, {3}
			// change key, {4} update elements and {5} the impersonation part. The fill before
			// sending supplies them in that order.
			string soapRequest = @"<?xml version=""1.0"" encoding=""utf-8""?>
<soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""
               xmlns:xsd=""http://www.w3.org/2001/XMLSchema""
               xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/""
               xmlns:t=""http://schemas.microsoft.com/exchange/services/2006/types""
               xmlns:m=""http://schemas.microsoft.com/exchange/services/2006/messages"">
  <soap:Header>
    <t:RequestServerVersion Version=""{0}"" />
{5}  </soap:Header>
  <soap:Body>
    <m:UpdateItem {1}>
      <m:ItemChanges>
        <t:ItemChange>
          <t:ItemId Id=""{2}"" ChangeKey=""{3}""/>
          <t:Updates>
{4}          </t:Updates>
        </t:ItemChange>
      </m:ItemChanges>
    </m:UpdateItem>
  </soap:Body>
</soap:Envelope>
";

			if (rH.Dm(folder, "Calendar") || rH.Dm(folder, "Tasks"))
			{
				A(base.c, folder);
			}

			string setItemFields;
			// For an attendee table the rows are name and emailaddress pairs counted by
			// totalattendees, and int.Parse throws if that value is not a number. A tablename
			// containing iona selects OptionalAttendees; any other selects RequiredAttendees.
			if (rH.DF(base.c.OO("isAttendeesTable"), false))
			{
				int totalAttendees = int.Parse(base.c.OO("totalattendees"));
				string passedColName = base.c.OO("tablename").Contains("iona") ? "OptionalAttendees" : "RequiredAttendees";
				setItemFields = "            <t:SetItemField>\r\n              <t:FieldURI FieldURI=\"calendar:" + passedColName + "\" />\r\n              <t:CalendarItem>\r\n                <t:" + passedColName + ">\r\n";
				for (int i = 0; i < totalAttendees; i++)
				{
					// Names and addresses are escaped with SecurityElement.Escape because they are
					// spliced into the XML as raw text.
					setItemFields += "                  <t:Attendee>\r\n                    <t:Mailbox>\r\n                      <t:Name>" + System.Security.SecurityElement.Escape(base.c.Nz("name", i)) + "</t:Name>\r\n                      <t:EmailAddress>" + System.Security.SecurityElement.Escape(base.c.Nz("emailaddress", i)) + "</t:EmailAddress>\r\n                    </t:Mailbox>\r\n                  </t:Attendee>\r\n";
				}
				setItemFields += "                </t:" + passedColName + ">\r\n              </t:CalendarItem>\r\n            </t:SetItemField>\r\n";

				// This copy of the template replaces the ChangeKey attribute with a bare {3}, and
				// itemchangekey is cleared below. So for attendee updates the ItemId carries only
				// Id.
				soapRequest = (@"<?xml version=""1.0"" encoding=""utf-8""?>
<soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""
               xmlns:xsd=""http://www.w3.org/2001/XMLSchema""
               xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/""
               xmlns:t=""http://schemas.microsoft.com/exchange/services/2006/types""
               xmlns:m=""http://schemas.microsoft.com/exchange/services/2006/messages"">
  <soap:Header>
    <t:RequestServerVersion Version=""{0}"" />
{5}  </soap:Header>
  <soap:Body>
    <m:UpdateItem {1}>
      <m:ItemChanges>
        <t:ItemChange>
          <t:ItemId Id=""{2}"" ChangeKey=""{3}""/>
          <t:Updates>
{4}          </t:Updates>
        </t:ItemChange>
      </m:ItemChanges>
    </m:UpdateItem>
  </soap:Body>
</soap:Envelope>
").Replace("ChangeKey=\"{3}\"", "{3}");

				itemchangekey = "";
			}
			else
			{
				setItemFields = BuildUpdateFields(folder);
			}

			string messageDisposition = GetMessageDisposition(folder);

			var httpRequest = new QI(this.S);
			httpRequest.r(rH.py(soapRequest, new string[] { RequestServerVersion, messageDisposition, System.Security.SecurityElement.Escape(itemid), System.Security.SecurityElement.Escape(itemchangekey), setItemFields, impersonationUser }));
			string httpResponse = "";
			try
			{
				httpResponse = new Qx().A(httpRequest);
				String httpResponseText = httpRequest.D();

				// A reply whose text never mentions xml is rejected with an error, which the catch
				// below wraps like any other failure.
				if (httpResponseText.ToLower().Contains("xml"))
					xml.o(httpResponseText);
				else
					throw dY.k("500", "Invalid XML markup. Expected xml, but instead found [{0}].", httpResponseText);

				#region Error Handling
				// A reply with no NoError anywhere counts as failure. ResponseCode and MessageText
				// are read from UpdateItemResponseMessage and thrown as "ExchangeError [code]"
				// with that text.
				if (httpResponse.IndexOf("NoError") < 0)
				{
					xmlGetSetting.F("/Envelope/Body/UpdateItemResponse/ResponseMessages/UpdateItemResponseMessage/ResponseCode", "ResponseCode");
					xmlGetSetting.F("/Envelope/Body/UpdateItemResponse/ResponseMessages/UpdateItemResponseMessage/MessageText", "MessageText");

					xml.A("");
					xml.D(xmlGetSetting, "/Envelope/Body/UpdateItemResponse/ResponseMessages/UpdateItemResponseMessage", false);
					xml.X(httpResponse);

					HBv<QdM> records = xml.u();

					throw new OW("ExchangeError [" + records.gm(0).BI("ResponseCode") + "]", records.gm(0).BI("MessageText"));
				}
				#endregion
				// b(folder) names the item element under Items, so the ItemId path depends on the
				// folder. Its Id and ChangeKey attributes become the ItemId and ChangeKey values.
				string path = rH.py("/Envelope/Body/UpdateItemResponse/ResponseMessages/UpdateItemResponseMessage/Items/{0}/ItemId", new string[] { b(folder) });

				xmlGetSetting.F(path + "@Id", "ItemId");
				xmlGetSetting.F(path + "@ChangeKey", "ChangeKey");

				xml.D(xmlGetSetting, path, false);
				xml.X(httpResponse);
				xml.q(); // Persist Results

			}
			catch (Exception updateError)
			{
				// Every failure lands here, including the ExchangeError thrown above. If the reply
				// holds <s:Fault>, the error is replaced by one built from faultcode and
				// faultstring, and the result is wrapped in Bd. If the send itself failed,
				// httpResponse has no text and the original error is wrapped.
				if (!rH.Le(httpResponse))
				{
					if (httpResponse.IndexOf("<s:Fault>") > -1)
					{
						xmlGetSetting.F("/Envelope/Body/Fault/faultcode", "ResponseCode");
						xmlGetSetting.F("/Envelope/Body/Fault/faultstring", "MessageText");

						xml.A("");
						xml.D(xmlGetSetting, "/Envelope/Body/Fault", false);
						xml.X(httpResponse);

						HBv<QdM> records = xml.u();

						updateError = new OW("ExchangeError [" + records.gm(0).BI("ResponseCode") + "]", records.gm(0).BI("MessageText"));
					}
				}

				throw new Bd(updateError);
			}
			finally
			{
				// The client is released whether the update succeeded or failed.
				httpRequest.K();
			}

		}

		/// <summary>
		/// Each row i reads fieldname, fieldvalue, fieldotheruri, fieldotherindex and
		/// fieldotherxpath. Paths and values are kept in myProperties, and each path is appended to
		/// listOfProcessedKeys, whose order decides the order of the written XML.
		/// </summary>
		private string BuildUpdateFields(String folder)
		{
			IQ xml = new IQ();
			HBv<string> listOfProcessedKeys = new HBv<string>();

			vJd<string, string> myProperties = new vJd<string, string>();

			xml.D(false);

			String type = b(folder);

			HBv<tA> placeholders = new HBv<tA>();

			for (int i = 0; i < base.c.OQ("fieldname"); i++)
			{
				bool hasBeenProcessed = false;

				string olderElement = "";
				string processedElement = "";

				string fieldpath = base.c.Nz("fieldotherindex", i);
				string fieldOtherxpath = base.c.Nz("fieldotherxpath", i);
				string fieldOtherUri = base.c.Nz("fieldotheruri", i);
				string fieldvalue = base.c.Nz("fieldvalue", i);
				string fieldname = base.c.Nz("fieldname", i);

                var setItemFieldParent = "t:SetItemField[" + i + "]";
                bool makeMeaningless = false;

                // When rH.Le holds for the value, the row becomes a DeleteItemField, which
                // receives only its field URI and no value element.
                if (rH.Le(fieldvalue))
                {
                    setItemFieldParent = "t:DeleteItemField[" + i + "]";
                    makeMeaningless = true;
                }

                // This is a substring test on the combined text. So Recurrence_Type,
                // Recurrence_Duration and any fieldname that is part of that text, such as
                // Recurrence, add nothing at all.
                if (!"Recurrence_Type,Recurrence_Duration".Contains(fieldname))
                {
                    // Without an index the field is addressed by FieldURI. With one,
                    // IndexedFieldURI carries the URI plus the index as FieldIndex.
                    if (rH.Le(fieldpath))
                    {
                        olderElement = setItemFieldParent + "/t:FieldURI@FieldURI";
                        myProperties.k(olderElement, fieldOtherUri);
                        listOfProcessedKeys.Add(olderElement);
                    }
                    else
                    {
                        olderElement = setItemFieldParent + "/t:IndexedFieldURI@FieldURI";
                        myProperties.k(olderElement, fieldOtherUri);
                        listOfProcessedKeys.Add(olderElement);
                        olderElement = setItemFieldParent + "/t:IndexedFieldURI@FieldIndex";
                        myProperties.k(olderElement, fieldpath);
                        listOfProcessedKeys.Add(olderElement);
                    }

                    if (!makeMeaningless)
                    {
                        // The value path starts as <parent>/<item type>, e.g.
                        // t:SetItemField[2]/Message. An _Aggregate field name appends its own
                        // element, and a fieldotherxpath replaces the tail with what t builds from
                        // the type, xpath and index.
                        olderElement = setItemFieldParent + "/" + type;

                        if (fieldname.IndexOf("_Aggregate") > -1) // name of the element
                            olderElement += "/" + fieldname;
                        if (!rH.Le(fieldOtherxpath))
                            olderElement = setItemFieldParent + "/" + t(type, fieldOtherxpath, fieldpath);

                        // A trailing slash is cut so the path never ends with an empty segment.
                        if (olderElement.Substring(olderElement.Length - 1).Equals("/"))
                            olderElement = olderElement.Substring(0, olderElement.Length - 1);

                        // {key} marks an indexed entry: the part before it is kept in
                        // processedElement for an @Key attribute, and the marker is removed.
                        // {rec_type} and {rec_dur} are filled from s() and L(). Only the first
                        // marker kind found is handled.
                        if (olderElement.IndexOf("{key}") > -1)
                        {
                            processedElement = olderElement.Substring(0, olderElement.IndexOf("{key}"));
                            olderElement = olderElement.Replace("{key}", "");
                        }
                        else if (olderElement.IndexOf("{rec_type}") > -1)
                        {
                            olderElement = olderElement.Replace("{rec_type}", s());
                        }
                        else if (olderElement.IndexOf("{rec_dur}") > -1)
                        {
                            olderElement = olderElement.Replace("{rec_dur}", L());
                        }

                        QOp<tA> placeholderIterator = placeholders.r();
                        try
                        {
                            while (placeholderIterator.MoveNext())
                            {
                                tA placeholderDetails = placeholderIterator.Current;

                                HBv<string> commonValues = placeholderDetails.s(olderElement);

                                // If we have an existing parent, but not put in an index, used that
                                if (commonValues.SW() > 0 && rH.Le(fieldpath) && rH.Dm(placeholderDetails.w(), fieldOtherUri))
                                {
                                    // This row is folded into the earlier placeholder's element
                                    // when three things hold: it has no index, it shares path
                                    // elements with that placeholder, and both have the same field
                                    // URI. Its own FieldURI entry is taken out, each shared
                                    // element is pinned to [0], and ItemField[i] is renumbered.
                                    // For example, with i=3 and placeholder index 1,
                                    // t:SetItemField[3]/Contact/Address/City sharing Contact and
                                    // Address becomes t:SetItemField[1]/Contact[0]/Address[0]/City
                                    // before the t: prefixes are added.
                                    myProperties.j(setItemFieldParent + "/t:FieldURI@FieldURI");
                                    QOp<string> piece = commonValues.r();
                                    try
                                    {
                                        while (piece.MoveNext())
                                        {
                                            string key = piece.Current;
                                            olderElement = rH.CK(olderElement, "/" + key, "/" + key + "[0]");
                                        }
                                    }
                                    finally
                                    {
                                        if (piece != null)
                                            ((System.IDisposable)piece).Dispose();
                                    }
                                    olderElement = rH.CK(olderElement, "ItemField[" + i + "]", "ItemField[" + placeholderDetails.X() + "]");
                                    olderElement = AddNamespacePrefix("t", type, olderElement);
                                    myProperties.k(olderElement, fieldvalue);
                                    listOfProcessedKeys.Add(olderElement);

                                    hasBeenProcessed = true;
                                }
                            }
                        }
                        finally
                        {
                            if (placeholderIterator != null)
                                ((System.IDisposable)placeholderIterator).Dispose();
                        }

                        // A folded row adds no placeholder or value of its own.
                        if (hasBeenProcessed)
                            continue;

                        // Otherwise this row becomes a placeholder that later rows can fold into,
                        // and its value is stored under the t:-prefixed path.
                        tA element = new tA(olderElement, fieldOtherUri, i);
                        placeholders.Add(element);

                        olderElement = AddNamespacePrefix("t", type, olderElement);

                        myProperties.k(olderElement, fieldvalue);
                        listOfProcessedKeys.Add(olderElement);

                        // For an indexed field with a {key} prefix, the index becomes that prefix
                        // element's Key attribute. Without the marker, the index is stored against
                        // the value path itself.
                        if (!rH.Le(fieldpath))
                        {
                            if (!rH.Le(processedElement))
                            {
                                myProperties.k(AddNamespacePrefix("t", type, processedElement) + "@Key", fieldpath);
                                listOfProcessedKeys.Add(AddNamespacePrefix("t", type, processedElement) + "@Key");
                            }
                            else
                            {
                                myProperties.k(olderElement, fieldpath);
                                listOfProcessedKeys.Add(olderElement);
                            }
                        }
                    }
                }
            }

            QOp<string> enumerator2 = listOfProcessedKeys.r();
            try
            {
                // Keys are written in the order they were added, and only if still in
                // myProperties, so an entry taken out while folding a row produces no XML.
                while (enumerator2.MoveNext())
                {
                    string key = enumerator2.Current;
                    if (myProperties.ContainsKey(key))
                        xml.t(key, myProperties.b(key));
                }
            }
            finally
            {
                if (enumerator2 != null)
                    ((System.IDisposable)enumerator2).Dispose();
            }

            String retval = xml.ToString();

            retval = rH.CK(retval, "<t:SetItemField></t:SetItemField>", ""); // remove leftovers generated from artificial pipelining.

            return retval;
        }

        /// <summary>
        /// Prefixes each segment after a slash: t:SetItemField[0]/Message/Subject becomes
        /// t:SetItemField[0]/t:Message/t:Subject, while the first segment keeps its own prefix.
        /// </summary>
        private string AddNamespacePrefix(string prefix, string type, string path)
        {
            string retval = path.Replace("/", "/" + prefix + ":");
            return retval;
        }

        /// <summary>
        /// ConflictResolution=AlwaysOverwrite is always present. Folder calendar (exact case) or
        /// any name containing attendees adds SendMeetingInvitationsOrCancellations from the input,
        /// defaulting to SendToNone. contacts and tasks add nothing more, and any other folder,
        /// e.g. Inbox, adds MessageDisposition SaveOnly.
        /// </summary>
        private string GetMessageDisposition(string folder)
        {
            string disposition = "ConflictResolution=\"AlwaysOverwrite\"";
            string saveOnly = " MessageDisposition=\"SaveOnly\"";
            string invitations = rH.Le(base.c.OO("sendmeetinginvitations")) ? " SendMeetingInvitationsOrCancellations=\"SendToNone\"" : " SendMeetingInvitationsOrCancellations=\"" + base.c.OO("sendmeetinginvitations") + "\"";

            if (folder.Equals("calendar") || folder.ToLower().Contains("attendees"))
            {
                disposition += invitations;
            }
            else if (!(folder.Equals("contacts") || folder.Equals("tasks")))
            {
                disposition += saveOnly;
            }
            return disposition;
        }

        /// <summary>
        /// Returns an empty string, whereas Avc.WI returns null.
        /// </summary>
        public string WI()
        {
            string retval = "";
            return retval;
        }

        /// <summary>
        /// Records a placed value path, its field URI and its row index so later rows can be
        /// matched and renumbered against it.
        /// </summary>
        internal sealed class tA
        {
            public tA(string path, string fielduri, int index)
            {
                // Backslashes become slashes so paths compare with the same separator.
                normalizedPath = rH.CK(path, "\\", "/");
                this.parentElement = GetParentName();
                fieldUri = fielduri;
                fieldIndex = index;
            }

            public string w()
            {
                String retval = fieldUri;
                return retval;
            }
            public int X()
            {
                int retval = fieldIndex;
                return retval;
            }
            private string GetParentName()
            {
                String[] ele = QTA.A(normalizedPath, "/");
                String retval = ele[ele.Length - 2]; // Assume last value is contained within a parent! e.g. item/source --> source.
                return retval;
            }
            /// <summary>
            /// Collects each token of the stored path that rH.Dm matches to a token of the other
            /// path, once per matching pair. A count above zero is what lets a later row fold into
            /// this placeholder.
            /// </summary>
            public HBv<string> s(String otherUri)
            {
                HBv<string> retval = new HBv<string>();

                otherUri = rH.CK(otherUri, "\\", "/");
                otherUri = QTA.M(otherUri, otherUri.IndexOf("/") + 1);

                String[] tokensHere = QTA.A(normalizedPath, "/");
                String[] tokensOther = QTA.A(otherUri, "/");

                foreach (String tokenHere in tokensHere)
                {
                    foreach (String tokenOther in tokensOther)
                    {
                        if (rH.Dm(tokenHere, tokenOther))
                            retval.Add(tokenHere);
                    }
                }

                return retval;
            }

            private String normalizedPath;
            private string parentElement;
            private string fieldUri;
            private int fieldIndex;
        }
	}
}
