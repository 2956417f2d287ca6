/*
 * Builds request XML for the 2007 CRM SOAP services and turns a metadata response into an Ahn.
 * Requests are made by joining two pieces in order. First comes the header from k, which opens the
 * envelope and header. Then comes a body, such as the one U builds from FetchTemplate, which
 * carries the closing envelope tag. j picks the endpoint, e(Amj) writes entity properties as web:
 * elements, and o writes extra parameters. The static e(Amj, string) first stores the precision
 * attribute in AeV.L, then calls v, which parses the response and hands each field to AeV.O.
 */
using System;


namespace valritec
{
    /// <summary>
    /// Microsoft Dynamics CRM implementation.  Contains the code for doing query, DescribeEntity, and ListEntities.
    /// </summary>
    internal class AeF : AeV
    {

        /// <summary>
        /// Builds the legacy SOAP envelope header for the given caller id.
        /// </summary>
        /// <param name="callerId">The caller id.</param>
        /// <returns>The envelope header XML.</returns>
        protected internal string k(string callerId)
        {
            // When the Rx check on callerId holds, the fixed GUID below is used instead, so the
            // CallerId element in template i is never left to the raw argument.
            if (Any.Rx(callerId))
                callerId = "00000000-0000-0000-0000-000000000000";

            // Both values are read from cgq attributes; the organization name combines two
            // attributes through AWB.l.
            string ticket = cgq.GetAttr(AFi.Yf);
            string organization = AWB.l(cgq.GetAttr(AFi.r), cgq.GetAttr(AFi.O));
            // With a ticket, slot {1} gets 2 and slot {2} gets the CrmTicket element from cgt.
            // Without one, slot {1} gets 0 and slot {2} is empty, so the header carries no ticket
            // element.
            if (!Any.Rx(ticket))
                return string.Format(i, organization, 2, string.Format(cgt, ticket), callerId);
            else
                return string.Format(i, organization, 0, "", callerId);
        }

        /// <summary>
        /// Generates the properties collection.
        /// </summary>
        /// <param name="entity">The message.</param>
        /// <returns>The properties.</returns>
        protected internal static string e(Amj entity)
        {
            // Reads the PropertyName, PropertyType and PropertyValue lists named by these AFi
            // attributes; BuildProperties keeps them aligned by index.
            return BuildProperties(entity, AFi.qd, AFi.qi, AFi.qx);
        }

        /// <summary>
        /// Works in two passes. Plain types are written at once in input order; owner, customer,
        /// lookup, partylist and calendarrules are held back and written after all the rest. For
        /// input [subject:string, ownerid:owner, count:int], the output holds subject, then count,
        /// then the element built for ownerid.
        /// </summary>
        private static string BuildProperties(Amj entity, string nameAttr, string typeAttr, string valueAttr)
        {
            int count = entity.Vw(nameAttr);
            // All three lists must have the same non-zero length, or a CoreException is thrown
            // before any XML is built.
            if (count == 0 || count != entity.Vw(typeAttr) || count != entity.Vw(valueAttr))
                throw AWp.a("CoreException", "The number of PropertyName, PropertyType, and PropertyValue attributes are not " +
                    "equal or not specified.");

            string xml = "";
            string type = "";
            string name = "";
            string value = "";
            AhD lookupNames = new AhD();
            AhD lookupIndexes = new AhD();

            for (int index = 0; index < count; index++)
            {
                name = entity.Mr(nameAttr, index);
                // The type is lowercased here, so each later comparison against lowercase literals
                // ignores the case of the input.
                type = entity.Mr(typeAttr, index).ToLower();

                // A separate "null:" + name attribute, when kg over it holds, replaces the indexed
                // value with null for that property.
                if (Any.kg(entity.Vf("null:" + name), false))
                    value = null;
                else
                    value = entity.Mr(valueAttr, index);

                if (Any.Rx(name) || Any.Rx(type))
                    throw AWp.a("CoreException", "The PropertyName or PropertyType is null or empty");

                // Deferred entries keep their original index, so the second pass can read the type
                // again from the same position.
                if (type.Equals("owner") || type.Equals("customer") || type.Equals("lookup") || type.Equals("partylist") || type.Equals("calendarrules"))
                {
                    lookupNames.Add(name);
                    lookupIndexes.Add(index);
                }
                else
                    xml += BuildProperty(name, type, value, null);
            }

            string lookupName = "";
            string attribute = "";
            string lookupType = "";
            string[] parts = null;
            // Second pass over the deferred lookup-like properties. lookupNames and lookupIndexes
            // are also handed to the AeV helpers below, not only read here.
            for (int index = 0; index < lookupNames.Y(); index++)
            {
                lookupName = (string)lookupNames.c(index);
                // An entry whose name passes the Rx check is skipped without writing any element.
                if (Any.Rx(lookupName))
                    continue;

                attribute = "";
                lookupType = entity.Mr(typeAttr, (int)lookupIndexes.c(index)).ToLower();

                // The first matching suffix, tested in this order, decides which suffix AeV.c is
                // given. If none matches, attribute stays empty.
                if (lookupName.EndsWith(AFi.YO))
                    attribute = AeV.c(lookupName, AFi.YO);
                else if (lookupName.EndsWith(AFi.Yi))
                    attribute = AeV.c(lookupName, AFi.Yi);
                else if (lookupName.EndsWith(AFi.YP))
                    attribute = AeV.c(lookupName, AFi.YP);
                else if (lookupName.EndsWith(AFi.Yb))
                    attribute = AeV.c(lookupName, AFi.Yb);
                else if (lookupName.EndsWith(AFi.YW))
                    attribute = AeV.c(lookupName, AFi.YW);
                else if (lookupName.EndsWith(AFi.YM))
                    attribute = AeV.c(lookupName, AFi.YM);

                // AeV.Q picks the helper, and only y receives valueAttr. Either result supplies
                // the value in parts[0] and the logical name in parts[1].
                if (AeV.Q(entity))
                    parts = AeV.y(entity, attribute, lookupNames, lookupIndexes, lookupType, valueAttr);
                else
                    parts = AeV.j(entity, attribute, lookupNames, lookupIndexes, lookupType);

                // parts[1] becomes the logical name, which BuildValueParts uses for the type
                // attribute or the partylist party types.
                xml += BuildProperty(attribute, lookupType, parts[0], parts[1]);
            }

            return xml;
        }

        /// <summary>
        /// Ru is applied to the value and the logical name before BuildValueParts, so datetime
        /// parsing and partylist splitting see the Ru result rather than the raw input. When the
        /// value passes the Rx check, the element gets no text and only xsi:nil="true", and any
        /// type attribute is dropped. For name subject, type string and value Hi, the parts are
        /// {subject, Hi, ""}, and PropertyTemplate yields &lt;web:subject
        /// &gt;Hi&lt;/web:subject&gt;.
        /// </summary>
        private static string BuildProperty(string name, string type, string value, string logicalName)
        {
            string escapedValue = value;
            string escapedLogicalName = logicalName;

            if (!Any.Rx(value))
                escapedValue = Any.Ru(value);
            if (!Any.Rx(logicalName))
                escapedLogicalName = Any.Ru(logicalName);

            string[] parts = BuildValueParts(name, type, escapedValue, escapedLogicalName);

            string result;
            if (Any.Rx(escapedValue))
                result = string.Format(PropertyTemplate, parts[0], "", "xsi:nil=\"true\"");
            else
                result = string.Format(PropertyTemplate, parts[0], parts[1], parts[2]);

            return result;
        }

        /// <summary>
        /// Returns three strings: the element name (always name, unchanged), the inner text, and an
        /// attribute string that is either empty or ends in a space.
        /// </summary>
        private static string[] BuildValueParts(string name, string type, string value, string logicalName)
        {
            string lowerType = type.ToLower();
            string text = value;
            string element = name;
            string typeAttribute = "";

            // A datetime value is parsed with AnB.a and formatted again with AeV.X, and "Z" is
            // appended to the formatted text.
            if (lowerType.Equals("datetime") && !Any.Rx(text))
            {
                try
                {
                    AnB date = AnB.a(text, false, true);
                    text = date.v(AeV.X, true) + "Z";
                }
                catch (Exception)
                {
                    // Any exception from parsing or formatting is replaced by a CoreException that
                    // quotes the text.
                    throw AWp.a("CoreException", "{0} could not be parsed to a datetime.", text);
                }
            }
            else if (lowerType.Equals("partylist"))
            {
                // For partylist, value and logicalName are both split on AFi.Y. If the split gives
                // no ids, text stays empty.
                string[] ids = AUB.I(value, AFi.Y);

                text = "";
                if (ids.Length > 0)
                {
                    string[] logicalNames = AUB.I(logicalName, AFi.Y);
                    // Each id needs a logical name at the same position. Two ids with two logical
                    // names pass; two ids with one logical name throw.
                    if (logicalNames.Length == 0 || ids.Length != logicalNames.Length)
                        throw AWp.a("CoreException", "The same number of attributes for '{0}_ids' and '{0}_logicalnames' must be" +
                            " specified.", name);

                    // Each pair becomes one activityparty element, concatenated in split order,
                    // with the logical name as the partyid type.
                    for (int index = 0; index < ids.Length; index++)
                        text += "<q1:activityparty xmlns:q1=\"http://schemas.microsoft.com/crm/2007/WebServices\" xmlns:xsi=\"http://www.w3" +
                            ".org/2001/XMLSchema-instance\" xsi:type=\"q1:activityparty\"><q1:partyid type=\"" + logicalNames[index] + "\">" + ids[index] + "</q1:" +
                            "partyid></q1:activityparty>";
                }
            }
            else if (lowerType.Equals("owner") || lowerType.Equals("customer") || lowerType.Equals("lookup"))
            {
                // Only these three types get a type attribute, and only when a logical name is
                // present. Calendarrules falls through with its text unchanged and no attribute.
                if (!Any.Rx(logicalName))
                    typeAttribute = "type=\"" + logicalName + "\" ";
            }

            string[] result = { element, text, typeAttribute };
            return result;
        }

        /// <summary>
        /// The XML for legacy web services.
        /// </summary>
        protected internal static string i = @"
<soap:Envelope xmlns:soap=""http://www.w3.org/2003/05/soap-envelope"" 
  xmlns:web=""http://schemas.microsoft.com/crm/2007/WebServices"" 
  xmlns:cor=""http://schemas.microsoft.com/crm/2007/CoreTypes"">
  <soap:Header>
    <CrmAuthenticationToken xmlns=""http://schemas.microsoft.com/crm/2007/WebServices"">
      <AuthenticationType xmlns=""http://schemas.microsoft.com/crm/2007/CoreTypes"">{1}</AuthenticationType>{2}
      <OrganizationName xmlns=""http://schemas.microsoft.com/crm/2007/CoreTypes"">{0}</OrganizationName>
      <cor:CallerId>{3}</cor:CallerId>
    </CrmAuthenticationToken>
  </soap:Header>";

        /// <summary>
        /// The same CrmTicket XML is used by CrmService and MetadataService
        /// </summary>
        protected internal static string cgt = @"
      <CrmTicket xmlns=""http://schemas.microsoft.com/crm/2007/CoreTypes"">{0}</CrmTicket>";

        /// <summary>
        /// {0} is the element name, {1} the inner text and {2} the attribute text, which goes
        /// inside the opening tag.
        /// </summary>
        private static string PropertyTemplate = @"
            <web:{0} {2}>{1}</web:{0}>";

        /// <summary>
        /// Holds the closing envelope tag that matches the opening in template i.
        /// </summary>
        private static string FetchTemplate = @"
   <soap:Body>
      <web:Fetch>
         <web:fetchXml>{0}
         </web:fetchXml>
      </web:Fetch>
   </soap:Body>
</soap:Envelope>";

        /// <summary>
        /// Inserts fetchXml into the template with no change. The caller must put the header from k
        /// in front of the result.
        /// </summary>
        protected internal string U(string fetchXml)
        {
            return string.Format(FetchTemplate, fetchXml);
        }


        /// <summary>
        /// Parses responseXml with AFx, using the two maps the parser returns. Keys ending in
        /// "name" in the first map copy cgy onto the entry in the second map keyed by the source's
        /// P plus "_name". Every entry of the second map is then passed to AeV.O in the order Ahn
        /// enumerates its keys.
        /// </summary>
        protected internal static void v(Ahn metadata, Amj entity, string responseXml)
        {
            try
            {
                AFy parser = new AFx();
                parser.U(responseXml);

                string error = parser.d();
                // A non-empty parser error is thrown here, so it reaches the catch below and comes
                // back out as a DescribeEntityException.
                if (!Any.Rx(error))
                    throw new Exception(error);

                Ahn sourceFields = parser.x();
                Ahn fields = parser.U();

                AhU keys = sourceFields.j();
                while (keys.VE())
                {
                    string key = (string)keys.Nz();

                    if (key.EndsWith("name"))
                    {
                        AFm source = (AFm)sourceFields.t(key);
                        if (fields.ContainsKey(source.P + "_name"))
                        {
                            AFm target = (AFm)fields.t(source.P + "_name");
                            // cgy is not copied when the target's a is userquery (compared after
                            // lowercasing) or savedquery and its h is returnedtypecode.
                            if ((target.a.ToLower().Equals("userquery") || target.a.Equals("savedquery")) && target.h.ToLower().Equals("returnedtypecode"))
                                continue;

                            target.cgy = source.cgy;
                        }
                    }
                }

                keys = fields.j();
                while (keys.VE())
                {
                    string key = (string)keys.Nz();
                    AFm field = (AFm)fields.t(key);
                    AeV.O(metadata, entity, field.a, field.n, field.G, field.v, field.w, field.i, field.Y, field.h, field.s, field.X, field.cgy, field.c);
                }
            }
            catch (Exception ex)
            {
                // Every exception from parsing or from AeV.O is rethrown as a
                // DescribeEntityException built around the text from Any.Qa.
                throw AWp.a("DescribeEntityException", "An error ocurred during response XML parsing: {0}", Any.Qa(ex));
            }
        }

        /// <summary>
        /// Transforms metadata XML into metadata class
        /// </summary>
        protected internal static Ahn e(Amj entity, string responseXml)
        {
            // The precision attribute is required. AeV.L is static, so the value set here is also
            // seen outside this call and stays in place after it returns.
            Ahn metadata = new Ahn();
            string precision = entity.Vf(AFi.i);
            if (Any.Rx(precision))
                throw AWp.a("DescribeEntityException", "The PricingDecimalPrecision attribute is null or empty.");

            AeV.L = Any.RE(precision);
            // v runs only after AeV.L is set.
            v(metadata, entity, responseXml);

            return metadata;
        }


        /// <summary>
        /// Only the exact, case-sensitive names DescribeEntity and ListEntities go to
        /// MetadataService; every other operation goes to CrmService. For baseUrl B and operation
        /// Create, the result is B/mscrmservices/2007/CrmService.asmx.
        /// </summary>
        protected internal string j(string baseUrl, string operation)
        {
            String url;
            if (operation.Equals("DescribeEntity") || operation.Equals("ListEntities"))
                url = baseUrl + "/mscrmservices/2007/MetadataService.asmx";
            else
                url = baseUrl + "/mscrmservices/2007/CrmService.asmx";
            return url;
        }

        /// <summary>
        /// Builds the additional parameters using the SOAP/XML Engine "web" prefix
        /// </summary>
        protected internal string o(Amj entity, string indent)
        {
            // Writes one web: element per paramname entry, reading paramtype and paramvalue at the
            // same index. Each element starts with indent plus two spaces.
            string xml = "";
            for (int index = 0; index < entity.Vw("paramname"); index++)
            {
                string paramName = entity.Mr("paramname", index);
                string paramType = entity.Mr("paramtype", index);
                string paramValue = entity.Mr("paramvalue", index);
                string logicalName = "";
                // paramlogicalname is read only when its Vw result is above zero; a non-empty
                // logical name adds a type attribute.
                if (entity.Vw("paramlogicalname") > 0)
                    logicalName = entity.Mr("paramlogicalname", index);

                if (!Any.Rx(logicalName))
                    xml += indent + "  <web:" + Any.Ru(paramName) + " type=\"" + Any.Ru(logicalName) + "\">";
                else
                    xml += indent + "  <web:" + Any.Ru(paramName) + ">";

                // A non-rawxml value goes through Ru, and its closing tag goes on the same line.
                if (!paramType.ToLower().Equals("rawxml"))
                {
                    paramValue = Any.Ru(paramValue);
                    xml += paramValue + "</web:" + Any.Ru(paramName) + ">\r\n";
                }
                else
                {
                    // A rawxml value is inserted without Ru. It gets a leading CRLF when it starts
                    // with a space and a trailing CRLF when it lacks a final newline, so the
                    // closing tag starts on its own indented line.
                    if (paramValue.StartsWith(" "))
                        paramValue = "\r\n" + paramValue;
                    if (!paramValue.EndsWith("\n"))
                        paramValue += "\r\n";
                    xml += paramValue + indent + "  </web:" + Any.Ru(paramName) + ">\r\n";
                }
            }

            return xml;
        }
    }
}
