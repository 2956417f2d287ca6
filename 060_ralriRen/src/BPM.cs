/*
 * Builds SOAP create and campaign-item requests for a CRM web service and turns response element
 * paths into a success output. BPM and BPw target the 2011 organization service: they fill a body
 * template and pass it to J with a header from the base class. BPH targets the 2007 CrmService
 * through BPl, whose v, w and q supply the header, attribute elements and endpoint URL. Each
 * operation stores its input in request before sending; its p override then runs a path check that
 * writes success, and for creates the new id, into that input. A per-instance flag stops a later
 * InputNames.WQ path from overwriting a success.
 */
using System;

namespace ralriRen {
  /// <summary>
  /// Create operation for the 2011 organization service; the request field keeps the caller's input
  /// so the response check can write outputs into the same object.
  /// </summary>
  internal class BPM : BPk, wT {
    private BuM request;

    /// <summary>
    /// Assembles the rsb:info description in a fixed order, with BPd.ciy placed right after the
    /// opening tag. The numbered propertyname#, propertyvalue# and propertytype# inputs are matched
    /// by their shared index.
    /// </summary>
    public string NV() {
      BEA info = new BEA();
      info.tD("<rsb:info                     desc='Adds a given entity.'>");
      info.tD(BPd.ciy);
      info.tD("<input name='entityset'       desc='The entity set to add to.' required='true' />");
      info.tD("<input name='newid'           desc='The new key id of record.' />");
      info.tD("<input name='propertyname#'   desc='The name of a property to insert.' />");
      info.tD("<input name='propertyvalue#'  desc='The value of the property to insert. Use the index# to match the name and data.' />");
      info.tD("<input name='propertytype#'   desc='The type of property you are inserting. For example, Edm.String.' />");
      info.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
      info.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");

      info.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
      info.tD("");
      info.tD("<output name='success'  desc='Whether or not the entity was deleted.' />");
      info.tD("<output name='id'       desc='Id of the new entity.' />");
      info.tD("</rsb:info>");
      string str = info.ToString();
      return str;
    }

    /// <summary>
    /// request must be assigned before SendCreate, because the response check L writes through it.
    /// Without that, the first matching path would dereference a null request.
    /// </summary>
    public void Qh(BuM input) {
      this.request = input;
      base.x(input);
      SendCreate(input);
    }

    private void SendCreate(BuM input)
    {
        string text = ((BPd)this).f + "/XRMServices/2011/Organization.svc";
        // createTemplate slots: {0} gets BPd.y applied to the InputNames.c input, {1} the
        // attribute XML from BPk.g, and {2} the value from BPk.x with an empty second argument.
        // The template holds only the body and the closing envelope tag, so a header part must
        // come before it.
        string data = String.Format(createTemplate, BPd.y(input.bQ(InputNames.c)), BPk.g(input), BPk.x(input, ""));
        // R picks how the header is joined. One branch passes the header action from
        // BPk.U("Create", false) and the body to BPk.x. The other concatenates the header from w,
        // built with the InputNames.Q input as caller, in front of the body and passes that to
        // BPd.U. Either result goes to J.
        if (((BPd)this).R) {
      J(BPk.x(((BPd)this).I, text, BPk.U("Create", false), data));
    } else {
            J(BPd.U(((BPd)this).I, null, text, w(input.bQ(InputNames.Q), "Create", text, false) + data));
    }
    }

    /// <summary>
    /// L runs before base.p on the current path h, text cjg and content cjf, so the outputs are set
    /// whatever the base does next. Exceptions from either call are caught here and become a cjd
    /// message guarded by BYn.kj; they do not leave p.
    /// </summary>
    public override void p(string element, string text, string content, bool isEnd)
    {
      try
      {
        this.L(this.h.ToString(), this.cjg, this.cjf.ToString());
        base.p(element, text, content, isEnd);
      } catch (Exception exception)
      {
        if (BYn.kj(this.cjd))
        {
          this.cjd = BYn.SJ("The XML could not be parsed: {0}", new string[] { BYn.On(exception) });
        }
      }
    }

    /// <summary>
    /// Only the incoming path is lower-cased, so both path constants must be lower-case to match.
    /// For example, "/Envelope/Body/CreateResponse/CreateResult" matches the first branch, which
    /// sets success to true, stores value under InputNames.xi and calls YG. The InputNames.WQ
    /// branch reports false only while created is unset, so the order in which paths arrive decides
    /// the result.
    /// </summary>
    protected internal void L(string path, string text, string value) {
      if (path.ToLower().Equals("/envelope/body/createresponse/createresult")) {
        this.created = true;
        this.request.mu("success", "true");
        this.request.mu(InputNames.xi, value);
        this.request.YG();
      } else if (path.ToLower().Equals(InputNames.WQ) && !this.created) {
        this.request.mu("success", "false");
        this.request.YG();
      }
    }
    /// <summary>
    /// Set once and never cleared in this class, so each instance handles a single create response.
    /// </summary>
    private bool created = false;

    /// <summary>
    /// Body-only template: {0} logical name, {1} attribute elements, {2} id. It closes
    /// soap:Envelope, so the header must already hold the opening tag.
    /// </summary>
    static string createTemplate = "\n  <soap:Body>\n      <Create xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n         <entity xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n            <b:Attributes xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n{1}\n            </b:Attributes>\n            <b:EntityState i:nil=\"true\"/>\n            <b:FormattedValues xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n            <b:Id>{2}</b:Id>\n            <b:LogicalName>{0}</b:LogicalName>\n            <b:RelatedEntities xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n         </entity>\n      </Create>\n   </soap:Body>\n</soap:Envelope>";
  }
    /// <summary>
    /// Shared base for the 2007 CrmService operations. It builds the authentication header, entity
    /// attribute XML, fetch bodies and parameter elements, picks the service URL, and parses
    /// describe-entity responses into a result.
    /// </summary>
    internal class BPl : BPd
    {
        /// <summary>
        /// Builds a CRM SOAP AuthenticationHeader with the given callerId value.
        /// </summary>
        protected internal string v(string callerId)
        {
            // A caller id that BYn.kj accepts is replaced by a fixed GUID string, so the CallerId
            // element is not left blank.
            if (BYn.kj(callerId))
            {
                callerId = "00000000-0000-0000-0000-000000000000";
            }
            // The ticket comes from the InputNames.WB setting of I. The organization name is Bxn.k
            // applied to the InputNames.m and InputNames.h settings.
            string ticket = base.I.tY(InputNames.WB);
            string organization = Bxn.k(base.I.tY(InputNames.m), base.I.tY(InputNames.h));
            string header;
            // The presence of a ticket chooses the header form. With a ticket, W gets
            // authentication type 2 and a CrmTicket element from template I; for example, ticket
            // "abc" gives "<CrmTicket ...>abc</CrmTicket>" in slot {2}. Without one, the type is 0
            // and slot {2} is empty.
            if (!BYn.kj(ticket))
            {
                header = String.Format(W, new object[]
				{
					organization, 2, string.Format(I, ticket),
					callerId
				});
            }
            else
            {
                header = String.Format(W, new object[]
				{
					organization, 0, "",
					callerId
				});
            }
            return header;
        }

        /// <summary>
        /// Builds supported CRM SOAP parameters to be inserted into a CRM object entity
        /// </summary>
        protected internal static string w(BuM input)
        {
            // The property name, type and value inputs come from the InputNames keys. The result is a
            // string of attribute elements, ready to place in an entity body.
            string text = BPl.BuildAttributes(input, InputNames.xE, InputNames.xO, InputNames.xu);
            return text;
        }

        /// <summary>
        /// All three indexed inputs must have the same nonzero count. For example, 3 names, 3 types
        /// and 2 values throws, and so do 0 names. The output puts non-lookup attributes first, in
        /// input order, followed by the deferred lookup-style ones.
        /// </summary>
        private static string BuildAttributes(BuM input, string nameKey, string typeKey, string valueKey)
        {
            int num = input.bN(nameKey);
            if (num == 0 || num != input.bN(typeKey) || num != input.bN(valueKey))
        {
                throw Bni.i("CoreException", "The number of PropertyName, PropertyType, and PropertyValue attributes are not equal or not specified.", new object[0]);
        }
            string text = "";
            string text2 = "";
            string text3 = "";
            string value = "";
            BVw lookupNames = new BVw();
            BVw lookupIndexes = new BVw();
            for (int i = 0; i < num; i++)
        {
                text3 = input.mr(nameKey, i);
                // The type is lower-cased so the type tests below ignore case; the property name
                // keeps its case.
                text2 = input.mr(typeKey, i).ToLower();
                // An input named "null:" plus the property name, read with BYn.Sr and default
                // false, forces a null value. For example, null:description = true ignores
                // propertyvalue, and BuildAttribute then writes xsi:nil.
                bool flag = BYn.Sr(input.bQ("null:" + text3), false);
                if (flag)
        {
                    value = null;
        }
                else
        {
                    value = input.mr(valueKey, i);
        }
                if (BYn.kj(text3) || BYn.kj(text2))
        {
                    throw Bni.i("CoreException", "The PropertyName or PropertyType is null or empty", new object[0]);
        }
                // owner, customer, lookup, partylist and calendarrules values need a logical name
                // as well, so they are deferred to the second pass instead of being written now.
                if (text2.Equals("owner") || text2.Equals("customer") || text2.Equals("lookup") || text2.Equals("partylist") || text2.Equals("calendarrules"))
        {
                    // lookupNames and lookupIndexes are parallel lists. The index records the
                    // property's original position so its type and value can be read again in the
                    // second pass.
                    lookupNames.Add(text3);
                    lookupIndexes.Add(i);
        }
        else
        {
                    text += BPl.BuildAttribute(text3, text2, value, null);
        }
        }
            string text4 = "";
            string text5 = "";
            string text6 = "";
            string[] array = null;
            for (int i = 0; i < lookupNames.g(); i++)
        {
                text4 = (string)lookupNames.n(i);
                if (BYn.kj(text4))
        {
            continue;
        }
                text5 = "";
                // The type is read again from the original position because only names and indexes
                // were stored.
                text6 = input.mr(typeKey, (int)lookupIndexes.n(i)).ToLower();
                // The attribute name is derived with BPd.d from the first InputNames suffix the property
                // name ends with. If no suffix matches, the name stays empty.
                if (text4.EndsWith(InputNames.Wh))
        {
                    text5 = BPd.d(text4, InputNames.Wh);
                }
                else if (text4.EndsWith(InputNames.WO))
        {
                    text5 = BPd.d(text4, InputNames.WO);
                }
                else if (text4.EndsWith(InputNames.Wf))
        {
                    text5 = BPd.d(text4, InputNames.Wf);
                }
                else if (text4.EndsWith(InputNames.Wi))
        {
                    text5 = BPd.d(text4, InputNames.Wi);
                }
                else if (text4.EndsWith(InputNames.WY))
        {
                    text5 = BPd.d(text4, InputNames.WY);
                }
                else if (text4.EndsWith(InputNames.Wj))
        {
                    text5 = BPd.d(text4, InputNames.Wj);
                }
                // BPd.T(input) chooses between BPd.M, which also receives valueKey, and BPd.K.
                // Either one must return at least two entries: the value in [0] and the logical
                // name in [1], which are passed to BuildAttribute.
                if (BPd.T(input))
        {
                    array = BPd.M(input, text5, lookupNames, lookupIndexes, text6, valueKey);
        }
        else
        {
                    array = BPd.K(input, text5, lookupNames, lookupIndexes, text6);
        }
                text += BPl.BuildAttribute(text5, text6, array[0], array[1]);
        }
            string result = text;
            return result;
        }

        /// <summary>
        /// Non-empty value and logical name are passed through BYn.kt before formatting. When the
        /// value counts as empty under BYn.kj, the content is dropped and xsi:nil="true" takes the
        /// extra-attribute slot, so any type attribute is lost. For example, "description" with a
        /// null value gives &lt;web:description xsi:nil="true"&gt;&lt;/web:description&gt;.
        /// </summary>
        private static string BuildAttribute(string name, string type, string value, string logicalName)
        {
            string text = value;
            string text2 = logicalName;
            if (!BYn.kj(value))
            {
                text = BYn.kt(value);
            }
            if (!BYn.kj(logicalName))
            {
                text2 = BYn.kt(logicalName);
            }
            string[] array = BPl.FormatValue(name, type, text, text2);
            string result;
            if (BYn.kj(text))
            {
                result = string.Format(attributeTemplate, new object[]
				{
					array[0],
					"",
					"xsi:nil=\"true\""
				});
            }
            else
            {
                result = string.Format(attributeTemplate, new object[]
				{
					array[0],
					array[1],
					array[2]
				});
            }
            return result;
        }

        /// <summary>
        /// Returns three strings: the element name, the element content and any extra attribute
        /// text, matching attributeTemplate slots {0}, {1} and {2}.
        /// </summary>
        private static string[] FormatValue(string name, string type, string value, string logicalName)
        {
            string text = type.ToLower();
            string text2 = value;
            string text3 = name;
            string text4 = "";
            // A datetime is parsed with BYH.H, written with format BPd.u and given a "Z" suffix. A
            // parse failure becomes a CoreException that names the rejected text.
            if (text.Equals("datetime") && !BYn.kj(text2))
            {
                try
                {
                    BYH parsed = BYH.H(text2, false, true);
                    text2 = parsed.B(BPd.u, true) + "Z";
                }
                catch (Exception)
                {
                    throw Bni.i("CoreException", "{0} could not be parsed to a datetime.", new object[]
					{
						text2
					});
                }
            }
            else if (text.Equals("partylist"))
            {
                // A party list splits ids and logical names on the InputNames.W separator. An empty id
                // list gives empty content, so the element becomes nil.
                string[] array = BEM.q(value, InputNames.W);
                text2 = "";
                if (array.Length != 0)
                {
                    string[] array2 = BEM.q(logicalName, InputNames.W);
                    // Ids and logical names are paired by position. For example, two ids with one
                    // logical name throws, and so do ids with no logical names at all.
                    if (array2.Length == 0 || array.Length != array2.Length)
                    {
                        throw Bni.i("CoreException", "The same number of attributes for '{0}_ids' and '{0}_logicalnames' must be specified.", new object[]
						{
							name
						});
                    }
                    // Each id becomes an activityparty element whose partyid type is the logical
                    // name at the same position, concatenated in input order.
                    for (int i = 0; i < array.Length; i++)
                    {
                        text2 = string.Concat(new string[]
						{
							text2,
							"<q1:activityparty xmlns:q1=\"http://schemas.microsoft.com/crm/2007/WebServices\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"q1:activityparty\"><q1:partyid type=\"",
							array2[i],
							"\">",
							array[i],
							"</q1:partyid></q1:activityparty>"
						});
                    }
                }
            }
            else if (text.Equals("owner") || text.Equals("customer") || text.Equals("lookup"))
            {
                // For owner, customer and lookup, the logical name becomes a type attribute and
                // the content stays the plain value. calendarrules matches no branch, so its value
                // passes through with no extra attribute.
                if (!BYn.kj(logicalName))
                {
                    text4 = "type=\"" + logicalName + "\" ";
                }
            }
            string[] array3 = new string[]
			{
				text3,
				text2,
				text4
			};
            return array3;
        }

        /// <summary>
        /// Puts fetchXml into the Fetch body exactly as given. The result closes the envelope, so a
        /// header from v must be placed in front of it.
        /// </summary>
        protected internal string x(string fetchXml)
        {
            string result = String.Format(fetchTemplate, fetchXml);
            return result;
        }

        /// <summary>
        /// A non-empty parser.c() result is raised as an exception. That exception, like any other
        /// failure in the try block, is rethrown as a DescribeEntityException carrying the BYn.On
        /// text.
        /// </summary>
        protected internal static void o(BEB result, BuM input, string xml)
        {
            try
            {
                Bxf parser = new BxA();
                parser.d(xml);
                string text = parser.c();
                if (!BYn.kj(text))
                {
                    throw new Exception(text);
                }
                BEB names = parser.g();
                BEB attributes = parser.q();
                // First pass: for each names key ending in "name", cjl is copied from the names
                // entry to the attribute keyed by its h plus "_name". Attributes that match the
                // userquery/savedquery and returnedtypecode test are skipped.
                BVn keys = names.g();
                while (keys.tQ())
                {
                    string key = (string)keys.tN();
                    if (key.EndsWith("name"))
                    {
                        ColumnInfo nameEntry = (ColumnInfo)names.U(key);
                        if (attributes.ContainsKey((object)(nameEntry.h + "_name")))
                        {
                            ColumnInfo attribute = (ColumnInfo)attributes.U(nameEntry.h + "_name");
                            if ((attribute.v.ToLower().Equals("userquery") || attribute.v.Equals("savedquery")) && attribute.r.ToLower().Equals("returnedtypecode"))
                            {
                                continue;
                            }
                            attribute.cjl = nameEntry.cjl;
                        }
                    }
                }
                // Second pass: every attribute, including those updated above, is handed field by
                // field to BPd.H, which adds it to result.
                keys = attributes.g();
                while (keys.tQ())
                {
                    ColumnInfo attribute = (ColumnInfo)attributes.U((string)keys.tN());
                    BPd.H(result, input, attribute.v, attribute.x, attribute.W, attribute.m, attribute.A, attribute.N, attribute.B, attribute.r, attribute.c, attribute.j, attribute.cjl, attribute.Q);
                }
            }
            catch (Exception arg)
            {
                throw Bni.i("DescribeEntityException", "An error ocurred during response XML parsing: {0}", new object[]
				{
					BYn.On(arg)
				});
            }
        }

        /// <summary>
        /// The InputNames.O precision input is required. Its BYn.kF value is stored in the static
        /// BPd.b before parsing, so it is shared by every instance and later calls.
        /// </summary>
        protected internal static BEB s(BuM input, string xml)
        {
            BEB bEB = new BEB();
            string precision = input.bQ(InputNames.O);
            if (BYn.kj(precision))
            {
                throw Bni.i("DescribeEntityException", "The PricingDecimalPrecision attribute is null or empty.", new object[0]);
            }
            BPd.b = BYn.kF(precision);
            BPl.o(bEB, input, xml);
            BEB result = bEB;
            return result;
        }

        protected internal string q(string url, string action)
        {
            string result;
            if (action.Equals("DescribeEntity") || action.Equals("ListEntities"))
            {
                result = url + "/mscrmservices/2007/MetadataService.asmx";
            }
            else
            {
                result = url + "/mscrmservices/2007/CrmService.asmx";
            }
            return result;
        }

        /// <summary>
        /// The paramname count drives the loop, and paramtype and paramvalue are read at the same
        /// index. paramlogicalname is optional; a non-empty entry adds a type attribute to the
        /// opening web: tag.
        /// </summary>
        protected internal string M(BuM input, string indent)
        {
            string text = "";
            for (int i = 0; i < input.bN("paramname"); i++)
        {
                string text2 = input.mr("paramname", i);
                string text3 = input.mr("paramtype", i);
                string text4 = input.mr("paramvalue", i);
                string text5 = "";
                if (input.bN("paramlogicalname") > 0)
        {
                    text5 = input.mr("paramlogicalname", i);
        }
                if (!BYn.kj(text5))
        {
                    text = string.Concat(new string[]
					{
						text,
						indent,
						"  <web:",
						BYn.kt(text2),
						" type=\"",
						BYn.kt(text5),
						"\">"
					});
        }
        else
        {
                    text = string.Concat(new string[]
					{
						text,
						indent,
						"  <web:",
						BYn.kt(text2),
						">"
					});
        }
                // Values of any type other than rawxml go through BYn.kt and close on the same
                // line. rawxml is inserted unchanged: a leading space gets a line break before it,
                // and a missing trailing newline is added. For example, name x with "<a/>" gives
                // "<web:x><a/>\r\n" followed by indent and "  </web:x>\r\n".
                if (!text3.ToLower().Equals("rawxml"))
        {
                    text4 = BYn.kt(text4);
                    text = string.Concat(new string[]
					{
						text,
						text4,
						"</web:",
						BYn.kt(text2),
						">\r\n"
					});
        }
        else
        {
                    if (text4.StartsWith(" "))
        {
                        text4 = "\r\n" + text4;
        }
                    if (!text4.EndsWith("\n"))
        {
                        text4 += "\r\n";
        }
                    text = string.Concat(new string[]
					{
						text,
						text4,
						indent,
						"  </web:",
						BYn.kt(text2),
						">\r\n"
					});
        }
            }
            string result = text;
            return result;
        }
        /// <summary>
        /// {0} element name, {1} content, {2} extra attribute text such as a type or xsi:nil.
        /// </summary>
        static string attributeTemplate = "\n            <web:{0} {2}>{1}</web:{0}>";
        /// <summary>
        /// Envelope opening and header. The slots are {0} organization, {1} authentication type,
        /// {2} ticket element and {3} caller id. The envelope is left open for a body template to
        /// close.
        /// </summary>
        protected internal static string W = "\n<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" \n  xmlns:web=\"http://schemas.microsoft.com/crm/2007/WebServices\" \n  xmlns:cor=\"http://schemas.microsoft.com/crm/2007/CoreTypes\">\n  <soap:Header>\n    <CrmAuthenticationToken xmlns=\"http://schemas.microsoft.com/crm/2007/WebServices\">\n      <AuthenticationType xmlns=\"http://schemas.microsoft.com/crm/2007/CoreTypes\">{1}</AuthenticationType>{2}\n      <OrganizationName xmlns=\"http://schemas.microsoft.com/crm/2007/CoreTypes\">{0}</OrganizationName>\n      <cor:CallerId>{3}</cor:CallerId>\n    </CrmAuthenticationToken>\n  </soap:Header>";
        /// <summary>
        /// CrmTicket element filled by v when a ticket is configured.
        /// </summary>
        protected internal static string I = "\n      <CrmTicket xmlns=\"http://schemas.microsoft.com/crm/2007/CoreTypes\">{0}</CrmTicket>";
        /// <summary>
        /// Fetch body that closes the envelope; {0} is the fetch XML.
        /// </summary>
        static string fetchTemplate = "\n   <soap:Body>\n      <web:Fetch>\n         <web:fetchXml>{0}\n         </web:fetchXml>\n      </web:Fetch>\n   </soap:Body>\n</soap:Envelope>";
    }
    /// <summary>
    /// Create operation for the 2007 CrmService, built on BPl's header, attribute and URL helpers.
    /// </summary>
    internal class BPH : BPl, wT
  {
        private BuM request;

        public string NV() {
      BEA info = new BEA();
            info.tD("<rsb:info                     desc='Adds a given entity.'>");
            info.tD(BPd.ciy);
            info.tD("<input name='entityset'       desc='The entity set to add to.' required='true' />");
            info.tD("<input name='newid'           desc='The new key id of record.' />");
            info.tD("<input name='propertyname#'   desc='The name of a property to insert.' />");
            info.tD("<input name='propertyvalue#'  desc='The value of the property to insert. Use the index# to match the name and data.' />");
            info.tD("<input name='propertytype#'   desc='The type of property you are inserting. For example, Edm.String.' />");
            info.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            info.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");

            info.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            info.tD("");
            info.tD("<output name='success'  desc='Whether or not the entity was deleted.' />");
            info.tD("<output name='id'       desc='Id of the new entity.' />");
            info.tD("</rsb:info>");
            string str = info.ToString();
      return str;
    }

    public void Qh(BuM input) {
      this.request = input;
      base.x(input);
      SendCreate(input);
    }

    /// <summary>
    /// q with action "Create" selects CrmService.asmx. The body uses the entity type from BPd.y and
    /// the attributes from BPl.w, and the header from v, with the InputNames.Q input as caller, is
    /// concatenated in front before passing to BPd.U and J.
    /// </summary>
    private void SendCreate(BuM input) {
      string uO = this.q(this.f, "Create");
      string data = String.Format(createTemplate, BPd.y(input.bQ(InputNames.c)), BPl.w(input));
      this.J(BPd.U(((BPd)this).I, null, uO, this.v(input.bQ(InputNames.Q)) + data));
    }

    /// <summary>
    /// Same structure as the organization-service variant: R sets outputs before base.p, and any
    /// exception becomes a cjd message instead of propagating.
    /// </summary>
    public override void p(string element, string text, string content, bool isEnd)
    {
      try {
        this.R(this.h.ToString(), this.cjg, this.cjf.ToString());
        base.p(element, text, content, isEnd);
      } catch (Exception exception) {
        if (BYn.kj(this.cjd)) {
          this.cjd = BYn.SJ("The XML could not be parsed: {0}", new string[] { BYn.On(exception) });
        }
      }
    }

    /// <summary>
    /// This uses the same success logic as the organization-service variant. A CreateResult sets
    /// success and the id, and the InputNames.WQ path reports failure only if no CreateResult was seen.
    /// </summary>
    protected internal void R(string path, string text, string value) {
      if (path.ToLower().Equals("/envelope/body/createresponse/createresult")) {
        this.created = true;
        this.request.mu("success", "true");
        this.request.mu(InputNames.xi, value);
        this.request.YG();
      } else if (path.ToLower().Equals(InputNames.WQ) && !this.created) {
        this.request.mu("success", "false");
        this.request.YG();
      }
    }
    private bool created = false;

    /// <summary>
    /// The entity type goes into xsi:type. This template has no id slot, so the newid input does
    /// not reach this request.
    /// </summary>
    static string createTemplate = "\n   <soap:Body>\n      <web:Create>\n         <web:entity xsi:type=\"web:{0}\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}\n         </web:entity>\n      </web:Create>\n   </soap:Body>\n</soap:Envelope>";
  }
    /// <summary>
    /// AddItemCampaign request through the organization service Execute call, reporting only
    /// success and no id.
    /// </summary>
    internal class BPw : BPk, wT
    {
        private BuM request;

        public string NV()
        {
            BEA info = new BEA();
            info.tD("<rsb:info                    desc='Add campaignitem in list.'>");
            info.tD(BPd.ciy);
            info.tD("<input name='campaignid'         desc='campaignid' />");
            info.tD("<input name='entityid'       desc='entityid' />");
            info.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            info.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");

            info.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            info.tD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            info.tD("");
            info.tD("</rsb:info>");
            string str = info.ToString();
            return str;
        }

        /// <summary>
        /// propertyname entries are matched case-insensitively, and propertyvalue is read at the
        /// same index. campaignid_id or campaignid gives the campaign, entityid the entity, and
        /// entitytype the type. A repeated name overwrites the earlier value. The campaign and
        /// entity ids are required; the type may be left empty.
        /// </summary>
        public void Qh(BuM input)
        {
            this.request = input;
            base.x(input);
            int num = input.bN("propertyname");
            string campaignId = "";
            string text = "";
            string text2 = "";
            for (int i = 0; i < num; i++)
        {
                if (input.mr("propertyname", i).ToLower().Equals("campaignid_id")
                    || input.mr("propertyname", i).ToLower().Equals("campaignid"))
        {
                    campaignId = input.mr("propertyvalue", i);
        }
                else if (input.mr("propertyname", i).ToLower().Equals("entityid"))
        {
                    text = input.mr("propertyvalue", i);
        }
                else if (input.mr("propertyname", i).ToLower().Equals("entitytype"))
        {
                    text2 = input.mr("propertyvalue", i);
        }
            }
            if (BYn.kj(campaignId))
        {
                throw Bni.i("AddCampaignItem", "The CampaignId_Id is null or empty.", new object[0]);
        }
            if (BYn.kj(text))
        {
                throw Bni.i("AddCampaignItem", "The EntityId is null or empty.", new object[0]);
        }
            this.d(input, campaignId, text, text2);
        }

        /// <summary>
        /// The URL comes from BPk.k. Each value goes through BYn.kt only when BYn.kj does not
        /// accept it, so a value it accepts is inserted unchanged. Header selection through R
        /// mirrors BPM, with action "Execute".
        /// </summary>
        protected internal void d(BuM input, string campaignId, string entityId, string entityType)
        {
            string fs = BPk.k(((BPd)this).f);
            string data = String.Format(campaignTemplate,
                BYn.kj(campaignId) ? campaignId : BYn.kt(campaignId),
                BYn.kj(entityId) ? entityId : BYn.kt(entityId),
                BYn.kj(entityType) ? entityType : BYn.kt(entityType));
            if (((BPd)this).R) {
            J(BPk.x(((BPd)this).I, fs, BPk.U("Execute", false), data));
            } else {
            J(BPd.U(((BPd)this).I, null, fs, this.w(input.bQ(InputNames.Q), "Execute", fs, false) + data));
            }
        }

        public override void p(string element, string text, string content, bool isEnd)
        {
            try
            {
                this.R(this.h.ToString(), this.cjg, this.cjf.ToString());
                base.p(element, text, content, isEnd);
            }
            catch (Exception exception)
            {
                if (BYn.kj(this.cjd))
                {
                    this.cjd = BYn.SJ("The XML could not be parsed: {0}", new string[]
					{
						BYn.On(exception)
					});
                }
            }
        }

        /// <summary>
        /// Success is signalled by the ExecuteResponse element itself, not by a result value. As in
        /// the create checks, the InputNames.WQ path reports false only while added is unset.
        /// </summary>
        protected internal void R(string path, string text, string value)
        {
            if (path.ToLower().Equals("/envelope/body/executeresponse"))
            {
                this.added = true;
                this.request.mu("success", "true");
                this.request.YG();
            }
            else if (path.ToLower().Equals(InputNames.WQ) && !this.added)
        {
                this.request.mu("success", "false");
                this.request.YG();
        }
        }
        /// <summary>
        /// Set once on ExecuteResponse and never cleared, so each instance handles one response.
        /// </summary>
        private bool added = false;

        /// <summary>
        /// {0} campaign id and {1} entity id are sent as guid-typed values and {2} the entity name
        /// as a string; the template closes the envelope.
        /// </summary>
        static string campaignTemplate = "\n  <soap:Body>\n    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <request i:type=\"b:AddItemCampaignRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:b=\"http://schemas.microsoft.com/crm/2011/Contracts\">\n        <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n          <a:KeyValuePairOfstringanyType>\n            <c:key>CampaignId</c:key>\n            <c:value i:type=\"d:guid\" xmlns:d=\"http://schemas.microsoft.com/2003/10/Serialization/\">{0}</c:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <c:key>EntityId</c:key>\n            <c:value i:type=\"d:guid\" xmlns:d=\"http://schemas.microsoft.com/2003/10/Serialization/\">{1}</c:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <c:key>EntityName</c:key>\n            <c:value i:type=\"d:string\" xmlns:d=\"http://www.w3.org/2001/XMLSchema\">{2}</c:value>\n          </a:KeyValuePairOfstringanyType>\n        </a:Parameters>\n        <a:RequestId i:nil=\"true\" />\n        <a:RequestName>AddItemCampaign</a:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>";
    }
}
