/*
 * Builds Marketo SOAP requests that read MObjects (GetMObjects) or write them (SyncMObjects),
 * posts them, and turns the returned XML into output rows. Execute checks its inputs and builds
 * ColumnNameMap. Unless a ResponseXML input was given, it builds the params block with
 * BuildWhereClause or BuildMObjectList, wraps it with BuildEnvelope and posts it. It then stores
 * the paging state in HasMore and NextStreamPosition and passes this instance and the response to
 * a ResponseProcessor. ProcessResponse reads ColumnNameMap, ObjectType, HasMore and
 * NextStreamPosition, which only Execute assigns, so Execute has to run first.
 */
using System;

namespace CertificateHelpers
{
    internal class MObjectsOperation : SoapRequestBuilder, ConnectorBase, IRequestContext
    {
        /// <summary>
        /// Looked up in ProcessResponse with attribute names taken from the response; a hit
        /// replaces the name before spaces are removed and it is lower-cased.
        /// </summary>
        protected internal StringMap<string, string> ColumnNameMap;

        /// <summary>
        /// Returns the rsb:info XML block naming each input and output of the operation, with the
        /// inherited NamespaceDeclaration right after the opening tag.
        /// </summary>
        public string BuildDescription()
        {
            TextBuilder i = new TextBuilder();

            i.mN("<rsb:info                                desc='Performs a SELECT or MERGE on Marketo MObjects.' >");
            i.mN(NamespaceDeclaration);
            i.mN("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
            i.mN("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
            i.mN("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
            i.mN("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");
            i.mN("<input name='ObjectType'                 desc='The type of Marketo MObject to perform the operation on.' />");
            i.mN("<input name='colAPIName#'                desc='Collection of column API name mappings, each name must have a colName matching it.' />");
            i.mN("<input name='colName#'                   desc='Collection of column names that have an API name mapping, each value must have an colAPIName matching it.' />");
            i.mN("<input name='XMLRequestAttrName#'        desc='Collection of request attribute names, each name must have a XMLRequestAttrValue matching it.' />");
            i.mN("<input name='XMLRequestAttrValue#'       desc='Collection of request attribute values, each value must have an XMLRequestAttrName matching it.' />");
            i.mN("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
            i.mN("<output name='*'                         desc='Entities may be returned with many values.' />");
            i.mN("</rsb:info>");

            return i.ToString();
        }
        
        public void Execute(RequestContext pP)
        {
            Context = pP;

            // Starts as the ResponseXML input. When Text2.xD holds for it, a live request is built
            // below and its result replaces this value; otherwise the given XML is parsed without
            // any HTTP call.
            string response = Text2.G(pP.pJ("ResponseXML"), "");

            // Both operation branches below assign this same path, so the default also covers the
            // ResponseXML case.
            string rowResponsePath = "/Envelope/Body/successGetMObjects/result/mObjectList/mObject";

            // Column mappings are paired, so the two pP.pv results for colAPIName and colName must
            // be equal. The check runs before BuildColumnMap and before any request is built.
            if (pP.pv("colAPIName") != pP.pv("colName"))
            {
                throw new MarketoException2("MarketoOpsMObjects", "You must specify a colName for each colAPIName, and vice versa.");
            }
            ColumnNameMap = this.BuildColumnMap(pP);

            if (Text2.xD(response))
            {
                UserId = Text2.G(pP.pJ("UserID"), "");
                EncryptionKey = Text2.G(pP.pJ("EncryptionKey"), "");
                // Only "GetMObjects" and "SyncMObjects" produce a params block below; any other
                // value leaves the buffer empty, and the envelope is sent with no params.
                string soapOperation = pP.pJ("SOAPOperation");

                string endpoint = Text2.G(pP.pJ("SOAPEndpoint"), "");
                ObjectType = Text2.G(pP.pJ("ObjectType"), "");
                // ObjectType is written into the <type> element by both builders, so an empty
                // value is rejected before any XML is produced.
                if (ObjectType.Length == 0)
                {
                    throw new MarketoException2("MarketoOpsMObjects", "ObjectType must be specified.");
                }

                // Read for every request but sent only inside the SyncMObjects <operation>
                // element.
                string operation = Text2.G(pP.pJ("Operation"), "");

                // Create Web request
                this.Handler = new HttpConnection(pP.pS());
                this.Handler.SetUrl(endpoint);
                this.Handler.SetRawHeader("application/xml");
                this.Handler.SetCharset("UTF-8");

                TextBuilder buffer = new TextBuilder();
                // Stays empty for SyncMObjects, so the sequence reset below runs on every sync
                // call.
                string offset = "";

                // Add first request params
                if (soapOperation.Equals("GetMObjects"))
                {
                    // The element name is formed by concatenation; for GetMObjects this opens
                    // <ns1:paramsGetMObjects>.
                    buffer.mN("<ns1:params").mN(soapOperation).mN(">");
                    buffer.mN(BuildWhereClause(Text2.G(pP.pJ("SOAPWhere"), "")));

                    // A non-empty Offset continues a paged read and is sent as streamPosition;
                    // ProcessResponse exposes the next value as "nextpage".
                    offset = Text2.G(pP.pJ("Offset"), "");
                    if (offset.Length > 0)
                    {
                        buffer.mN("<streamPosition>");
                        buffer.mN(offset);
                        buffer.mN("</streamPosition>");
                    }

                    buffer.mN("</ns1:params").mN(soapOperation).mN(">");

                    rowResponsePath = "/Envelope/Body/successGetMObjects/result/mObjectList/mObject";
                }
                else if (soapOperation.Equals("SyncMObjects"))
                {
                    buffer.mN("<ns1:params").mN(soapOperation).mN(">");
                    buffer.mN(BuildMObjectList(ObjectType, pP.pS()));

                    buffer.mN("<operation>").mN(operation).mN("</operation>");

                    buffer.mN("</ns1:params").mN(soapOperation).mN(">");

                    rowResponsePath = "/Envelope/Body/successGetMObjects/result/mObjectList/mObject";
                }

                // HttpConnection.ResetSequence runs only when no stream position is sent: on the
                // first page of a read and on every sync.
                if (offset.Length == 0)
                {
                    HttpConnection.ResetSequence();
                }

                // BuildEnvelope receives only the params block; the SOAP wrapper is added there.
                string reqXML = BuildEnvelope(buffer.ToString());

                this.Handler.SetPostData(reqXML);

                // Perform request, and get response
                try
                {
                    response = this.Handler.Post();

                    // Make sure the operation succeeded
                    string error = this.ReadXmlValue(response, "/Envelope/Body/success" + soapOperation + "/result/mObjStatusList/mObjStatus/error");
                    if (error.Length > 0)
                    {
                        throw new MarketoException2("MarketoOpsMObjects", error);
                    }

                }
                catch (MarketoException2 eror)
                {
                    // Both a failed Post and a status error reach ThrowFault together with the raw
                    // response text from the handler.
                    ThrowFault(this, eror, Handler.ResponseText(), "MarketoOpsMObjects");
                }
            }

            // Paging values are always read from the successGetMObjects result path, whichever
            // operation ran, and also when ResponseXML was supplied.
            NextStreamPosition = this.ReadXmlValue(response, "/Envelope/Body/successGetMObjects/result/newStreamPosition");
            HasMore = Text2.e(this.ReadXmlValue(response, "/Envelope/Body/successGetMObjects/result/hasMore"), false);

            ResponseProcessor p = new ResponseProcessor(pP);
            p.O(this);
            p.H(true);
            p.j(false);

            // Rows are taken from the mObject elements at rowResponsePath using an empty
            // ColumnMap.
            p.O(response, new ColumnMap(), rowResponsePath, true);
        }

        /// <summary>
        /// Builds the GetMObjects body: &lt;type&gt;, an optional &lt;includeDetails&gt;, then one
        /// mObjCriteria per comparison found in the SOAPWhere text. SplitNestedValues splits
        /// wherePos into two maps keyed by column. For each column, opers supplies each criterion's
        /// attrValue, and vals supplies its comparison. Any column or type outside the allowed set
        /// throws, and so does a repeated value where only one is allowed.
        /// </summary>
        public string BuildWhereClause(string wherePos)
        {
            TextBuilder result = new TextBuilder();

            result.mN("<type>").mN(ObjectType).mN("</type>");

            if (ObjectType.Equals("Program"))
            {
                // Returns more details about program, note that tag nesting is off for programs.
                result.mN("<includeDetails>true</includeDetails>");
            }

            // With no SOAPWhere text, only the Opportunity types receive a default filter; every
            // other type sends just <type>, plus includeDetails for programs.
            if (wherePos.Length > 0)
            {
                StringMap<string, string> val = new StringMap<string, string>();
                StringMap<string, string> oper = new StringMap<string, string>();
                this.SplitNestedValues(wherePos, oper, val);

                result.mN("<mObjCriteriaList>");

                KeyEnumerator columns = oper.A();
                // Goes through the columns that SplitNestedValues placed in oper. Each column's
                // opers and vals arrays come from the "|"-separated entries of that column.
                while (columns.pg())
                {
                    string colStr = columns.pU() as string;
                    string[] opers = Text2.Fd(oper.G(colStr), "|");
                    string[] vals = Text2.Fd(val.G(colStr), "|");

                    for (int i = 0; i < opers.Length; i++)
                    {
                        // The comparison is taken at the same position in vals, or from its last
                        // element when vals is shorter. For example, a Program Id with values
                        // "5|9" and comparisons "GE" gives two criteria, both using GE.
                        string oprStr = i < vals.Length ? vals[i] : vals[vals.Length - 1];

                        // The test uses ToUpper, so "like" is rejected too, for every ObjectType.
                        if (oprStr.ToUpper().Equals("LIKE"))
                        {
                            throw new MarketoException2("MarketoOpsMObjects", "The LIKE operator is not supported when filtering a(n) " + ObjectType + ".");
                        }

                        result.mN("<mObjCriteria>");

                        // CreatedAt and UpdatedAt are accepted for every ObjectType, including
                        // ones with no other filter support, and may carry several values.
                        if (colStr.Equals("CreatedAt"))
                        {
                            result.mN("<attrName>Created At</attrName>");
                        }
                        else if (colStr.Equals("UpdatedAt"))
                        {
                            result.mN("<attrName>Updated At</attrName>");
                        }
                        else if (ObjectType.Equals("Program"))
                        {
                            // For programs, Id and Name are the only columns that may hold several
                            // values.
                            if (colStr.Equals("Id") || colStr.Equals("Name"))
                            {
                                result.mN("<attrName>").mN(colStr).mN("</attrName>");
                            }
                            else if (colStr.Equals("CRMId"))
                            {
                                // The single-value rule rejects a list of more than one value, and
                                // also an attrName already written earlier in this criteria list,
                                // found by searching the XML built so far.
                                if (opers.Length > 1 || result.ToString().Contains(">CRM Id<"))
                                {
                                    throw new MarketoException2("MarketoOpsMObjects", "CRMId can only have one value specified.");
                                }
                                result.mN("<attrName>CRM Id</attrName>");
                            }
                            else if (colStr.Equals("TagType"))
                            {
                                if (opers.Length > 1 || result.ToString().Contains(">Tag Type<"))
                                {
                                    throw new MarketoException2("MarketoOpsMObjects", "TagType can only have one value specified.");
                                }
                                result.mN("<attrName>Tag Type</attrName>");
                            }
                            else if (colStr.Equals("TagValue"))
                            {
                                if (opers.Length > 1 || result.ToString().Contains(">Tag Value<"))
                                {
                                    throw new MarketoException2("MarketoOpsMObjects", "TagValue can only have one value specified.");
                                }
                                result.mN("<attrName>Tag Value</attrName>");
                            }
                            else if (colStr.Equals("WorkspaceName"))
                            {
                                if (opers.Length > 1 || result.ToString().Contains(">Workspace Name<"))
                                {
                                    throw new MarketoException2("MarketoOpsMObjects", "WorkspaceName can only have one value specified.");
                                }
                                result.mN("<attrName>Workspace Name</attrName>");
                            }
                            else if (colStr.Equals("WorkspaceId"))
                            {
                                if (opers.Length > 1 || result.ToString().Contains(">Workspace Id<"))
                                {
                                    throw new MarketoException2("MarketoOpsMObjects", "WorkspaceId can only have one value specified.");
                                }
                                result.mN("<attrName>Workspace Id</attrName>");
                            }
                            else if (colStr.Equals("IncludeArchive"))
                            {
                                // IncludeArchive accepts only EQ, and this is checked before the
                                // single-value rule.
                                if (!oprStr.ToUpper().Equals("EQ")) // Doesn't support >, >=, <, <=
                                {
                                    throw new MarketoException2("MarketoOpsMObjects", "Invalid operator. IncludeArchive must be specified using the '=' operator.");
                                }
                                if (opers.Length > 1 || result.ToString().Contains(">Include Archive<"))
                                {
                                    throw new MarketoException2("MarketoOpsMObjects", "IncludeArchive can only have one value specified.");
                                }
                                result.mN("<attrName>Include Archive</attrName>");
                            }
                            else
                            {
                                throw new MarketoException2("MarketoOpsMObjects", "Invalid filter column specified: " + colStr);
                            }
                        }
                        else if (ObjectType.Equals("Opportunity"))
                        {
                            // Opportunity filters allow only these four columns, and each may hold
                            // a single value; the duplicate search uses the column name as
                            // written.
                            if (colStr.Equals("Id") || colStr.Equals("Name") || colStr.Equals("Type") || colStr.Equals("Stage"))
                            {
                                if (opers.Length > 1 || result.ToString().Contains(">" + colStr + "<"))
                                {
                                    throw new MarketoException2("MarketoOpsMObjects", colStr + " can only have one value specified.");
                                }
                                result.mN("<attrName>").mN(colStr).mN("</attrName>");
                            }
                            else
                            {
                                throw new MarketoException2("MarketoOpsMObjects", "Invalid filter column specified: " + colStr);
                            }
                        }
                        else if (ObjectType.Equals("OpportunityPersonRole"))
                        {
                            // OpportunityPersonRole filters allow Id, Role and OpportunityId, each
                            // with a single value.
                            if (colStr.Equals("Id") || colStr.Equals("Role") || colStr.Equals("OpportunityId"))
                            {
                                if (opers.Length > 1 || result.ToString().Contains(">" + colStr + "<"))
                                {
                                    throw new MarketoException2("MarketoOpsMObjects", colStr + " can only have one value specified.");
                                }
                                result.mN("<attrName>").mN(colStr).mN("</attrName>");
                            }
                            else
                            {
                                throw new MarketoException2("MarketoOpsMObjects", "Invalid filter column specified: " + colStr);
                            }
                        }
                        else
                        {
                            // For other object types, only CreatedAt and UpdatedAt, handled above,
                            // avoid this error.
                            throw new MarketoException2("MarketoOpsMObjects", "Invalid filter column specified: " + colStr);
                        }

                        result.mN("<comparison>").mN(oprStr).mN("</comparison>");
                        // The value comes from opers at index i, while the comparison above may be
                        // a reused last entry of vals.
                        result.mN("<attrValue>").mN(opers[i]).mN("</attrValue>");

                        result.mN("</mObjCriteria>");
                    }

                    val.I(colStr);
                    oper.I(colStr);
                }

                result.mN("</mObjCriteriaList>");
            }
            else if (ObjectType.Equals("Opportunity") || ObjectType.Equals("OpportunityPersonRole"))
            {
                // Build a filter to pull all data, could otherwise fail in certain tenants.
                result.mN("<mObjCriteriaList>");
                result.mN("<mObjCriteria>");
                result.mN("<attrName>Id</attrName>");
                result.mN("<comparison>GE</comparison>");
                result.mN("<attrValue>0</attrValue>");
                result.mN("</mObjCriteria>");
                result.mN("</mObjCriteriaList>");
            }

            return result.ToString();
        }

        /// <summary>
        /// Builds the single mObject for SyncMObjects of type pD from the XMLRequestAttrName and
        /// XMLRequestAttrValue pairs, matched by index. The order is &lt;type&gt;, any &lt;id&gt;,
        /// then typeAttribList. An "Id" pair is written straight into result during the loop, while
        /// tag and cost attributes are collected separately and added after it.
        /// </summary>
        public static string BuildMObjectList(string pD, AttributeBag s)
        {
            TextBuilder result = new TextBuilder();

            result.mN("<mObjectList>");
            result.mN("<mObject>");

            result.mN("<type>").mN(pD).mN("</type>");

            TextBuilder attribListStr = new TextBuilder();
            attribListStr.mN("<typeAttribList>");
            attribListStr.mN("<typeAttrib>");
            attribListStr.mN("<attrType>Tag</attrType>");
            attribListStr.mN("<attrList>");

            TextBuilder costStr = new TextBuilder();

            // Custom mappings for program costs
            for (int i = 0; i < s.GetAttrCount("XMLRequestAttrName"); i++)
            {
                string attrName = s.GetAttr("XMLRequestAttrName", i);
                string attrValue = s.GetAttr("XMLRequestAttrValue", i);

                if (attrName.Equals("Id"))
                {
                    result.mN("<id>").mN(attrValue).mN("</id>");
                }
                else if (pD.Equals("Program") && (attrName.Equals("CostMonth") || attrName.Equals("CostAmount") || attrName.Equals("CostId") || attrName.Equals("CostNote")))
                {
                    // The Cost typeAttrib header is written once, before the first cost attribute;
                    // its closing tags are added after the loop, and only if it was opened.
                    if (costStr.w() == 0)
                    {
                        costStr.mN("<typeAttrib>");
                        costStr.mN("<attrType>Cost</attrType>");
                        costStr.mN("<attrList>");
                    }

                    if (attrName.Equals("CostMonth"))
                    {
                        DateParser dt = null;
                        try
                        {
                            // The month is parsed and written back as yyyy-MM; a parse failure is
                            // rethrown with the rejected text in the message.
                            dt = DateParser.c(attrValue);
                        }
                        catch (MarketoException2)
                        {
                            throw new MarketoException2("MarketoMObjects", "Invalid Datetime format specified for CostMonth: " + attrValue);
                        }

                        attrValue = dt.tt("yyyy-MM");
                    }

                    costStr.mN("<attrib>");
                    // Substring(4) removes the "Cost" prefix, so CostAmount is sent as name
                    // "Amount" and CostId as "Id".
                    costStr.mN("<name>").mN(attrName.Substring(4)).mN("</name>");
                    costStr.mN("<value>").mN(attrValue).mN("</value>");
                    costStr.mN("</attrib>");
                }
                else
                {
                    // Removing a "Tag" prefix turns TagType into "Type". A name without the prefix
                    // is sent unchanged as a tag attribute.
                    if (attrName.StartsWith("Tag"))
                    {
                        attrName = attrName.Substring(3);
                    }

                    // Build Tags
                    attribListStr.mN("<attrib>");
                    attribListStr.mN("<name>").mN(attrName).mN("</name>");
                    attribListStr.mN("<value>").mN(attrValue).mN("</value>");
                    attribListStr.mN("</attrib>");
                }
            }

            attribListStr.mN("</attrList>");
            attribListStr.mN("</typeAttrib>");

            // For programs, the Tag typeAttrib is kept only if it holds at least one <attrib>.
            // IndexOf is never 0 here, because the list's opening tags come first. Otherwise the
            // list is rebuilt to hold only the cost block, or nothing at all. For example, Id=10
            // and CostAmount=500 give <id>10</id> and a typeAttribList holding only a Cost
            // typeAttrib with Amount=500.
            if (pD.Equals("Program"))
            {
                if (attribListStr.ToString().IndexOf("<attrib>") > 0)
                {
                    if (costStr.w() > 0)
                    {
                        costStr.mN("</attrList>");
                        costStr.mN("</typeAttrib>");
                    }
                    attribListStr.mN(costStr.ToString());
                }
                else
                {
                    // Don't send empty attrib list
                    if (costStr.w() > 0)
                    {
                        costStr.mN("</attrList>");
                        costStr.mN("</typeAttrib>");
                    }

                    attribListStr = new TextBuilder();
                    attribListStr.mN("<typeAttribList>");
                    attribListStr.mN(costStr.ToString());
                }
            }

            // For non-program types, the Tag typeAttrib is always sent, even with an empty
            // attrList.
            attribListStr.mN("</typeAttribList>");
            result.mN(attribListStr.ToString());

            result.mN("</mObject>");
            result.mN("</mObjectList>");

            return result.ToString();
        }

        /// <summary>
        /// Called with each parsed row's context. After a fault, the row's attributes go to
        /// FaultAttributes and nothing else happens. Otherwise, attriblist name/value pairs become
        /// row attributes, typeAttrib pairs are added or folded into program tag and cost columns,
        /// and the paging token is attached.
        /// </summary>
        public void ProcessResponse(RequestContext pQ)
        {
            if (this.FaultOccurred)
            {
                FaultAttributes = pQ.pd();
                return;
            }

            AttributeBag s = pQ.pd();

            // A value of -1 means not looked up yet. Each index is resolved on the first row and
            // reused for all later rows, so every row is expected to share the same attribute
            // layout.
            if (AttrNameIndex < 0)
            {
                AttrNameIndex = s.GetAttrIndex("attriblist_attrib_name");
            }

            if (AttrValueIndex < 0)
            {
                AttrValueIndex = s.GetAttrIndex("attriblist_attrib_value");
            }

            for (int o = 0; o < s.GetAttrCount(AttrNameIndex); o++)
            {
                string attrName = s.GetAttr(AttrNameIndex, o);
                if (ColumnNameMap.ContainsKey(attrName))
                {
                    // Custom Mapping
                    attrName = ColumnNameMap.G(attrName);
                }
                // Names are mapped first, then stripped of spaces and lower-cased. An unmapped
                // "Created At" becomes "createdat"; a mapped name goes through the same two steps.
                attrName = attrName.Replace(" ", "");
                s.SetAttr(attrName.ToLower(), s.GetAttr(AttrValueIndex, o));
            }

            TextBuilder tagType = new TextBuilder();
            TextBuilder tagValue = new TextBuilder();
            // costCount counts "month" entries only, and it drives the padding of the id and note
            // lists so their positions line up with the months.
            int costCount = 0;
            int costIdCount = 0;
            int costNoteCount = 0;
            TextBuilder costMonth = new TextBuilder();
            TextBuilder costAmount = new TextBuilder();
            TextBuilder costId = new TextBuilder();
            TextBuilder costNote = new TextBuilder();

            if (TypeAttrNameIndex < 0)
            {
                TypeAttrNameIndex = s.GetAttrIndex("typeattriblist_typeattrib_attrlist_attrib_name");
            }

            if (TypeAttrValueIndex < 0)
            {
                TypeAttrValueIndex = s.GetAttrIndex("typeattriblist_typeattrib_attrlist_attrib_value");
            }

            for (int o = 0; o < s.GetAttrCount(TypeAttrNameIndex); o++)
            {
                string name = s.GetAttr(TypeAttrNameIndex, o).ToLower();

                // For programs, tag and cost parts are merged into comma-separated columns, while
                // any other typeAttrib name becomes its own lower-cased attribute.
                if (ObjectType.Equals("Program"))
                {
                    if (name.Equals("type"))
                    {
                        if (tagType.w() > 0)
                        {
                            tagType.mN(",");
                        }

                        // Just aggregate the tag values into a comma separated string
                        tagType.mN(s.GetAttr(TypeAttrValueIndex, o));
                    }
                    else if (name.Equals("value"))
                    {
                        if (tagValue.w() > 0)
                        {
                            tagValue.mN(",");
                        }

                        // Just aggregate the tag values into a comma separated string
                        tagValue.mN(s.GetAttr(TypeAttrValueIndex, o));
                    }
                    else if (name.Equals("month"))
                    {
                        if (costMonth.w() > 0)
                        {
                            costMonth.mN(",");
                        }
                        costMonth.mN(s.GetAttr(TypeAttrValueIndex, o));
                        costCount++;
                    }
                    else if (name.Equals("amount"))
                    {
                        if (costAmount.w() > 0)
                        {
                            costAmount.mN(",");
                        }

                        costAmount.mN(s.GetAttr(TypeAttrValueIndex, o));
                    }
                    else if (name.Equals("id"))
                    {
                        // Before an id is added, commas are appended while the Text2.Fd count
                        // stays below costCount - 1. This places the id in the slot of the latest
                        // month and relies on each cost's month arriving before its id.
                        costIdCount = Text2.Fd(costId.ToString(), ",").Length;
                        while (costIdCount < costCount - 1)
                        {
                            costId.mN(",");
                            costIdCount++;
                        }

                        if (costId.w() > 0)
                        {
                            costId.mN(",");
                        }

                        costId.mN(s.GetAttr(TypeAttrValueIndex, o));
                    }
                    else if (name.Equals("note"))
                    {
                        // Note entries are padded the same way as ids, so a cost with no note
                        // keeps an empty slot.
                        costNoteCount = Text2.Fd(costNote.ToString(), ",").Length;
                        while (costNoteCount < costCount - 1)
                        {
                            costNote.mN(",");
                            costNoteCount++;
                        }

                        if (costNote.w() > 0)
                        {
                            costNote.mN(",");
                        }

                        costNote.mN(s.GetAttr(TypeAttrValueIndex, o));
                    }
                    else
                    {
                        s.SetAttr(name, s.GetAttr(TypeAttrValueIndex, o));
                    }
                }
                else
                {
                    s.SetAttr(name, s.GetAttr(TypeAttrValueIndex, o));
                }
            }

            // After the loop, the id and note lists are padded up to costCount, so trailing costs
            // with no id or note still get a slot.
            if (ObjectType.Equals("Program"))
            {
                // Make sure we make the right # of costs
                costIdCount = Text2.Fd(costId.ToString(), ",").Length;
                while (costIdCount < costCount)
                {
                    costId.mN(",");
                    costIdCount++;
                }

                costNoteCount = Text2.Fd(costNote.ToString(), ",").Length;
                while (costNoteCount < costCount)
                {
                    costNote.mN(",");
                    costNoteCount++;
                }

                // These six columns are set on every program row, even when empty.
                s.SetAttr("tagtype", tagType.ToString());
                s.SetAttr("tagvalue", tagValue.ToString());

                s.SetAttr("costmonth", costMonth.ToString());
                s.SetAttr("costamount", costAmount.ToString());
                s.SetAttr("costid", costId.ToString());
                s.SetAttr("costnote", costNote.ToString());
            }

            // nextpage is added only while the response reported more data, and it carries the
            // stream position read in Execute.
            if (HasMore)
            {
                pQ.Sm("nextpage", NextStreamPosition);
            }

            pQ.pm();
        }
        
        /// <summary>
        /// Set only when a live request is built; with ResponseXML it stays empty, so
        /// BuildWhereClause is not used and ProcessResponse takes the non-program path.
        /// </summary>
        public string ObjectType = "";

        protected internal bool HasMore = false;
        protected internal string NextStreamPosition = "";

        /// <summary>
        /// Row attribute indexes cached by ProcessResponse, with -1 meaning not yet resolved.
        /// </summary>
        protected internal int AttrNameIndex = -1;
        protected internal int AttrValueIndex = -1;
        protected internal int TypeAttrNameIndex = -1;
        protected internal int TypeAttrValueIndex = -1;
    }
}
