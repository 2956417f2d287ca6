/*
 * Builds a SOAP request envelope for one table query against the bsvc web service, then feeds the
 * XML reply to a Wzi parser that yields rows. Ug drives everything. It resolves the table and its
 * columns through the WBe connection and reads request, response and xpath hints from the table
 * metadata. It then turns the query's clauses into Wzs filters with a WzB builder and assembles
 * the criteria, filter and response-group fragments before sending the envelope with "POST".
 * BuildIncludes and WriteIncludes choose the include flags, using the names gathered by
 * CollectReferencedColumns. The fields Ug sets (parser, buffer, filterNames, filterValues,
 * enumColumns, idExpander) are read by the callbacks y, vN and vX, so Ug must run before them.
 */
using System;

namespace alviNor
{
    /// <summary>
    /// Implements six interfaces, but only Ug, y, vN(char[], int, int) and vX have bodies that act;
    /// the rest are empty or constant.
    /// </summary>
    internal class WzD : WiA, LP, xH, xg, AQ, FY
    {
        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public String Uy()
        {
          String result = "";

          return result;
        }

        /// <summary>
        /// Runs one query. context must hold a "query" entry that casts to Rzs, and XW(context)
        /// runs before anything else. Lookup failures are rethrown through WiL.V. A failed request
        /// whose message contains "is not a valid ID value for type" is raised as RWv instead.
        /// </summary>
        public void Ug(WWY context)
        {
          XW(context);
          Rzs query = (Rzs)context.dH("query");
          Rzk tableRef = query.B().cp();
          String tableName = tableRef.k();
          xWP[] tables = null;
          try
          {
            // The lookup can match several tables, but only the first match is used; an empty
            // result is reported with the name from tableRef.f().
            tables = ((WBe)this).o.gK(((WBe)this).o.yz(), tableName, query.B().T());
          }
          catch (Exception ex)
          {
            throw WiL.V(ex);
          }
          if (tables.Length == 0)
          {
            throw WiL.n("Could not find table: {0}", new String[] { tableRef.f() });
          }
          xWP table = tables[0];
          string resolvedTableName = table.n();
          this.j(resolvedTableName);
          // Page size comes from the table's Q() value; it is compared with 100 when the filter
          // block is written.
          int pageSize = this.e(table.Q());
          xxY[] columns = null;
          try
          {
            columns = ((WBe)this).o.gc(table.f(), table.n(), table.Q());
          }
          catch (Exception ex)
          {
            throw WiL.V(ex);
          }
          iF columnIndex = new iF(columns);
          String version = this.w();
          // The schema elements of the resolved table supply both the request element and the
          // response type that drives include generation.
          xjF<string, ARt> schemaElements = WzL.k(this.o(resolvedTableName));
          ARt requestElement = null;
          ARM responseType = null;
          // The request type is looked up by its bare name, while the response type is looked up
          // with the bsvc namespace prefix; both must be found or the query fails.
          String requestType = table.KO("other:requesttype");
          String responseTypeName = table.KO("other:responsetype");
          requestElement = (ARt)schemaElements.Y(requestType);
          responseType = (ARM)(object)schemaElements.Y("urn:com.workday/bsvc:" + responseTypeName);
          if (requestElement == null || responseType == null)
          {
            throw WiL.n("Unable to find appropriate request for table: [{0}]", new String[] { tableRef.f() });
          }
          // A non-empty rows@next token selects the page to request; only the first item sR.mL
          // yields for the "|" separator is used as the page value.
          String nextPage = context.dd("rows@next");
          if (!sR.TV(nextPage))
          {
            nextPage = sR.mL(nextPage, "|")[0];
          }
          // Row paths are rooted at /Envelope/Body. When a childxpath hint exists, the table's
          // xpath becomes the parent root and the child path becomes the row root.
          string resultXPath = "/Envelope/Body/" + table.KO("other:xpath");
          string parentXPath = null;
          String childXPath = table.KO("other:childxpath");
          // isresponseroot is read with true as its fallback, so tables without the hint are
          // treated as response roots.
          bool isResponseRoot = sR.RY(table.KO("other:isresponseroot"), true);
          // Index of the first column that carries an xpath hint; count mode takes its path from
          // that column. It stays -1 when no column has one.
          int firstXPathColumn = -1;

	        for (int index = 0; index < columns.Length; index++)
	        {
	          if (!sR.TV(columns[index].KO("other:xpath")))
	          {
	            firstXPathColumn = index;
	            break;
	          }
	        }
          if (childXPath != null)
          {
            parentXPath = resultXPath;
            resultXPath = "/Envelope/Body/" + childXPath;
          }
          // Passed to BuildIncludes as dropIfUnused, so include output may be discarded only for
          // tables with no childxpath.
          bool noChildXPath = sR.TV(childXPath);
          ARt criteriaElement = null;
          ARt filterElement = null;
          ARt groupElement = null;
          // Scans the request type's child elements by name. If several children start with
          // Request_Criteria, the last one found wins.
          if (requestElement.M is ARM)
          {
            foreach (ARt child in ((ARM)requestElement.M).k)
            {
              if (child.W.Equals("Response_Filter"))
              {
                filterElement = child;
              }
              else
              {
                if (child.W.Equals("Response_Group"))
                {
                  groupElement = child;
                }
                else
                {
                  if (child.W.StartsWith("Request_Criteria"))
                  {
                    criteriaElement = child;
                  }
                }
              }
            }
          }
          xjF<string, xxY> columnMap = WiA.x(columns);
          string dateFormats = ((WBe)this).o.JJ("PreferredDateFormats");
          bool convertToGmt = sR.RY(((WBe)this).o.JJ("ConvertDateTimeToGMT"), false);
          WzB builder = new WzB(columnMap, dateFormats, convertToGmt);
          RCR<Wzs> filters = builder.G(query.B());
          string requestReferences = builder.R(table, schemaElements, filters);
          // A count select item switches the whole call to count mode: Count is set to 1, no row
          // paths are mapped and ID expansion is skipped.
          string countValue = GetCountValue(query.B().ct());
          bool isCountQuery = !sR.TV(countValue);
          Wee filterXml = new Wee();
          // entryDateTime is computed once and given to both the filter block and the parser, so
          // the request and its rows share the same entry time.
          string entryDateTime = this.m(context, filters);
          // The filter block is written only when the request type declares Response_Filter. Count
          // is forced to 1 in count mode. Otherwise Count is written only for a page size other
          // than 100: a page size of 500 writes Count 500, while 100 writes no Count.
          if (filterElement != null)
          {
            filterXml.WF("").WF(filterElement.W).WF(">\r\n");
            string effectiveDate = this.R(filters);
            if (!sR.TV(effectiveDate))
            {
              filterXml.WF("        <bsvc:As_Of_Effective_Date>").WF(effectiveDate).WF("</bsvc:As_Of_Effective_Date>\r\n");
            }
            filterXml.WF("        <bsvc:As_Of_Entry_DateTime>").WF(entryDateTime).WF("</bsvc:As_Of_Entry_DateTime>\r\n");
            if (!sR.TV(nextPage))
            {
              filterXml.WF("        <bsvc:Page>").WF(nextPage).WF("</bsvc:Page>\r\n");
            }
            if (isCountQuery)
            {
              filterXml.WF("        <bsvc:Count>1</bsvc:Count>\r\n");
            }
            else
            {
              if (pageSize != 100)
              {
                filterXml.WF("        <bsvc:Count>").WF(pageSize).WF("</bsvc:Count>\r\n");
              }
            }
            filterXml.WF("").WF(filterElement.W).WF(">\r\n");
          }
          // Gathers lower-cased names of the selected columns plus xpath segments under
          // Response_Data; WriteIncludes tests flag names against this map.
          xjF<string, string> referencedColumns = new xjF<string, string>();
          this.CollectReferencedColumns(columns, new iF(columns), referencedColumns, query.B().ct());
          Wee groupXml = new Wee();
          Wee criteriaXml = new Wee();
          // Explicit ResponseGroup text from the query takes the place of any hardcoded or
          // generated include flags.
          string responseGroup = Hk.II(query.B().ci(), "ResponseGroup");
          string defaultIncludes = ((WBe)this).o.JJ("UseDefaultIncludes");
          bool useDefaultIncludes = false;
          string hardcodedIncludes = GetHardcodedIncludes(table.Q(), "      ");
          // Rebuilt on each call. Filters of kind cQ.o are skipped, and only the first value for
          // each filter name is kept. vX copies these pairs into every row.
          this.filterNames = new RCR<string>();
          this.filterValues = new RCR<string>();
          if (filters != null)
          {
            using (WMi<Wzs> iterator = filters.T())
            {
              while (iterator.MoveNext())
              {
                Wzs filter = iterator.Current;
                if (filter.M == Wzs.cQ.o)
                {
                  continue;
                }
                if (this.filterNames.Contains(filter.dtk))
                {
                  continue;
                }
                this.filterNames.Add(filter.dtk);
                this.filterValues.Add(filter.e);
              }
            }
          }
          // Applies only without an explicit ResponseGroup. UseDefaultIncludes of "*", or a list
          // naming this table (matched by sR.Rj), disables include generation, but only for
          // response-root tables. Otherwise IgnoreHardcodedIncludes of "*", or a list naming the
          // table, drops the hardcoded flags so that generated ones are used.
          if (sR.TV(responseGroup))
          {
            if (isResponseRoot)
            {
              if ("*".Equals(defaultIncludes))
              {
                useDefaultIncludes = true;
              }
              else
              {
                if (!sR.TV(defaultIncludes))
                {
                  foreach (string name in sR.mO(defaultIncludes, true))
                  {
                    if (sR.Rj(name, table.Q()))
                    {
                      useDefaultIncludes = true;
                      break;
                    }
                  }
                }
              }
            }
            if (!useDefaultIncludes)
            {
              String ignoreIncludes = ((WBe)this).o.JJ("IgnoreHardcodedIncludes");
              if ("*".Equals(ignoreIncludes))
              {
                hardcodedIncludes = "";
              }
              else
              {
                if (!sR.TV(ignoreIncludes))
                {
                  foreach (string name in sR.mO(ignoreIncludes, true))
                  {
                    if (sR.Rj(name, table.Q()))
                    {
                      hardcodedIncludes = "";
                      break;
                    }
                  }
                }
              }
            }
          }
          // Criteria content from the builder is written only if at least one filter is of kind
          // cQ.i and the request has a criteria element.
          bool hasCriteriaFilters = builder.o(filters, Wzs.cQ.i);
          if (criteriaElement != null && hasCriteriaFilters)
          {
            criteriaXml.WF("").WF(criteriaElement.W).WF(">\r\n");
            criteriaXml.WF(builder.x(table, schemaElements, filters));
          }
          if (!useDefaultIncludes)
          {
            // With a Response_Group element, its content is chosen in this order: explicit
            // ResponseGroup text, then hardcoded flags, then flags generated by BuildIncludes.
            if (groupElement != null)
            {
              groupXml.WF("").WF(groupElement.W).WF(">\r\n");
              if (!sR.TV(responseGroup))
              {
                groupXml.WF(responseGroup);
              }
              else
              {
                if (sR.TV(hardcodedIncludes))
                {
                  groupXml.WF(this.BuildIncludes("      ", groupElement, isResponseRoot, resultXPath, responseType, referencedColumns, columnIndex, noChildXPath));
                }
                else
                {
                  groupXml.WF(hardcodedIncludes);
                }
              }
              groupXml.WF("").WF(groupElement.W).WF(">\r\n");
            }
            else
            {
              // Without Response_Group, include flags go into the first criteria child whose own
              // children start with Include or Exclude. The criteria opening is written here only
              // if the filter branch above did not already write it.
              if (criteriaElement != null)
              {
                if (!hasCriteriaFilters)
                {
                  criteriaXml.WF("").WF(criteriaElement.W).WF(">\r\n");
                }
                bool includesWritten = false;
                if (sR.TV(hardcodedIncludes))
                {
                  for (int childIndex = 0; childIndex < ((ARM)criteriaElement.M).k.Q(); childIndex++)
                  {
                    ARt criteriaChild = ((ARM)criteriaElement.M).k.T(childIndex);
                    if (criteriaChild.M is ARM)
                    {
                      bool hasIncludeFlags = false;
                      for (int flagIndex = 0; flagIndex < ((ARM)criteriaChild.M).k.Q(); flagIndex++)
                      {
                        if (((ARM)criteriaChild.M).k.T(flagIndex).W.StartsWith("Include") || ((ARM)criteriaChild.M).k.T(flagIndex).W.StartsWith("Exclude"))
                        {
                          hasIncludeFlags = true;
                          includesWritten = true;
                          break;
                        }
                      }
                      if (hasIncludeFlags)
                      {
                        criteriaXml.WF("").WF(criteriaChild.W).WF(">\r\n");
                        criteriaXml.WF(this.BuildIncludes("        ", criteriaChild, isResponseRoot, resultXPath, responseType, referencedColumns, columnIndex, noChildXPath));
                        criteriaXml.WF("").WF(criteriaChild.W).WF(">\r\n");
                        break;
                      }
                    }
                  }
                }
                else
                {
                  criteriaXml.WF(hardcodedIncludes);
                  includesWritten = true;
                }
                // Applies only when the criteria carries neither filters nor include flags, and
                // sR.Rd matches the criteria element's h value against "0".
                if (!hasCriteriaFilters && !includesWritten && sR.Rd(criteriaElement.h, "0"))
                {
                  criteriaXml.L(0);
                }
              }
            }
          }
          // The criteria closing is added only when criteriaXml.Y() is positive.
          if (criteriaXml.Y() > 0)
          {
            criteriaXml.WF("").WF(criteriaElement.W).WF(">\r\n");
          }
          // A "basic" scheme puts the WiA.e header, built from user, password and Tenant, inside
          // the envelope. Any other scheme sends a Bearer header with oauthaccesstoken on the HTTP
          // request instead.
          String authScheme = WiR.T(((WBe)this).o);
          Wee envelope = new Wee();
          envelope.WF("<soapenv:Envelope xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:bsvc=\"urn:com.workday/bsvc\">\r\n");
          if (sR.Rj(authScheme, "basic"))
          {
            envelope.WF(WiA.e(((WBe)this).o.JJ("user"), ((WBe)this).o.JJ("password"), ((WBe)this).o.JJ("Tenant")));
          }
          envelope.WF("  <soapenv:Body>\r\n");
          // The request element carries the version attribute from w(). The body then holds
          // request references, criteria, filter and group content, in that order.
          envelope.WF("").WF(requestElement.W).WF(" bsvc:version=\"").WF(version).WF("\">\r\n");
          if (!sR.TV(requestReferences))
          {
            envelope.WF(requestReferences);
          }
          envelope.WF(criteriaXml);
          envelope.WF(filterXml);
          envelope.WF(groupXml);
          envelope.WF("").WF(requestElement.W).WF(">\r\n");
          envelope.WF("  </soapenv:Body>\r\n");
          envelope.WF("</soapenv:Envelope>\r\n");
          // buffer and parser must exist before the request runs, because the callbacks y and vN
          // use them while the reply streams in.
          this.buffer = new CL(4096, "utf-8", null, this);
          this.parser = new Wzi(context, entryDateTime, !isCountQuery);
          // ID expansion is set up only for row queries when WiR.L allows it. The RowID column is
          // used as the ID column when present, otherwise null is passed.
          if (!isCountQuery && WiR.L(((WBe)this).o))
          {
            string idColumn = null;
            if (columnIndex.w("RowID"))
            {
              idColumn = "RowID";
            }
            idExpander = new Wij(idColumn, "IDIndex", WiR.I(((WBe)this).o));
          }
          RCR<string> rootPaths = new RCR<string>();
          WMN valuePaths = new WMN();
          WMN aggregatePaths = new WMN();
          this.enumColumns = new RCR<string>();
          if (isCountQuery)
          {
            // In count mode a non-empty next-page token ends the call without sending a request,
            // so only the first page issues a count request.
            if (!sR.TV(nextPage))
            {
              return;
            }
            string xpath = columns[firstXPathColumn].KO("other:xpath");
            // The count root and its Total_Results path are taken from the first xpath column's
            // hint and end in Response_Results. The count select's value is the name Total_Results
            // is mapped to.
            valuePaths.k("/Envelope/Body/" + WeA.Y(xpath, 0, xpath.IndexOf('/') + 1) + "Response_Results/Total_Results", countValue);
            rootPaths.Add("/Envelope/Body/" + WeA.Y(xpath, 0, xpath.IndexOf('/') + 1) + "Response_Results");
          }
          else
          {
            rootPaths.Add(resultXPath);
            if (parentXPath != null)
            {
              rootPaths.Add(parentXPath);
            }
          }
          this.parser.gU(rootPaths);
          // Only columns without an iscriteria hint are mapped, each keyed by its lower-cased
          // name. Columns without an aggregatetype go to valuePaths and the rest go to
          // aggregatePaths.
          if (!isCountQuery)
          {
            foreach (xxY column in columns)
            {
              if (!sR.TV(column.KO("other:iscriteria")))
              {
                continue;
              }
              string columnXPath = column.KO("other:xpath");
              string aggregateType = column.KO("other:aggregatetype");
              String path = "/Envelope/Body/" + columnXPath;
              if (sR.TV(aggregateType))
              {
                valuePaths.k(path, column.C().ToLower());
              }
              else
              {
                aggregatePaths.k(path, column.C().ToLower());
              }
              // Columns flagged enumattrparent are recorded so that vX can handle them for each
              // row. Columns with an expandgroup are registered with idExpander when it exists.
              if (sR.RY(column.KO("other:enumattrparent"), false))
              {
                this.enumColumns.Add(column.C().ToLower());
              }
              string expandGroup = column.KO("other:expandgroup");
              if (idExpander != null && !sR.TV(expandGroup))
              {
                idExpander.L(column.C(), expandGroup);
              }
            }
          }
          this.parser.x(false);
          this.parser.gp(valuePaths);
          this.parser.gi(aggregatePaths);
          this.parser.I("root");
          this.parser.P(true);
          this.parser.V(this);
          dmz.tH("sensitiveurlparams", "wsse:Password");
          WL http = new WL(dmz, Hk.kx(context));
          http.kI("text/xml");
          http.kv(true);
          if (!sR.Rj(authScheme, "basic"))
          {
            http.B("Bearer " + ((WBe)this).o.JJ("oauthaccesstoken"));
          }
          // The endpoint depends on the resolved table name, not on the name written in the query.
          string endpoint = this.B(resolvedTableName);
          http.yO(endpoint);
          WF request = new WF(http);
          request.w(envelope.ToString());
          request.k(this);
          // s() runs in the finally block, whether the POST succeeds or fails.
          try
          {
            request.T("POST");
          }
          catch (Exception ex)
          {
            string message = sR.lY(ex);
            if (message.Contains("is not a valid ID value for type"))
            {
              throw new RWv(message);
            }
            throw WiL.V(ex);
          }
          finally
          {
            request.s();
          }
          // An exception that y caught while the reply streamed in is rethrown here, after the
          // request has finished.
          if (this.writeError != null)
          {
            throw WiL.V(this.writeError);
          }
        }

        /// <summary>
        /// Created in Ug for each call; vN passes reply characters to it.
        /// </summary>
        private Wzi parser;

        /// <summary>
        /// Created in Ug with a 4096 size and "utf-8"; y passes reply bytes of kind 1 to it.
        /// </summary>
        private CL buffer;

        /// <summary>
        /// Filter names paired by index with filterValues; both lists always have the same length.
        /// </summary>
        private RCR<string> filterNames;

        private RCR<string> filterValues;

        /// <summary>
        /// Lower-cased names of columns flagged enumattrparent; vX handles them only when there is
        /// no idExpander.
        /// </summary>
        private RCR<string> enumColumns;

        /// <summary>
        /// Stays null for count queries or when WiR.L does not allow expansion; vX then handles
        /// enum columns itself.
        /// </summary>
        private Wij idExpander;

        /// <summary>
        /// First exception thrown while y writes to buffer; once set, y ignores all later data.
        /// </summary>
        private Exception writeError;

        /// <summary>
        /// Finds the first function select item whose T() matches "count" by sR.Rj and returns its
        /// I() value. Returns null when there is no such item.
        /// </summary>
        private static string GetCountValue(RiF<RLL> selectItems)
        {
          String countValue = null;
          using (RiM<RLL> iterator = selectItems.a())
          {
            while (iterator.MoveNext())
            {
              RLL item = iterator.Current;
              if ((item is RLi) && sR.Rj(item.T(), "count"))
              {
                countValue = item.I();
                break;
              }
            }
          }
          String result = countValue;
          return result;
        }

        /// <summary>
        /// For tables listed in Wzg.M, each name sR.mO yields becomes one flag element: names
        /// starting with Include get true and all others get false, so Include_Photo gets true and
        /// Exclude_Photo gets false. Tables not listed yield an empty string.
        /// </summary>
        private static string GetHardcodedIncludes(string tableName, string indent)
        {
          Wee output = new Wee();
          if (Wzg.M.ContainsKey(tableName))
          {
            var flags = sR.mO(Wzg.M.Y(tableName), true);
            foreach (String flag in flags)
            {
              output.WF(indent).WF("").WF(flag).WF(">");
              if (flag.StartsWith("Include"))
              {
                output.WF("true");
              }
              else
              {
                output.WF("false");
              }
              output.WF("").WF(flag).WF(">\r\n");
            }
          }
          String result = output.ToString();
          return result;
        }

        /// <summary>
        /// Collects reply paths of repeating elements, meaning those whose a value is "unbounded",
        /// under the given complex type. If the level has none, the search recurses into complex
        /// children whose names end in _Data. If it has some, the remaining non-repeating _Data
        /// children are followed only through single-child chains by CollectSingleChildPath.
        /// </summary>
        private void CollectUnboundedPaths(ARM type, Wee path, RCR<string> paths)
        {
          int length = path.Y();
          bool foundUnbounded = false;
          foreach (ARt element in type.k)
          {
            if (element.a.Equals("unbounded"))
            {
              path.WF("/").WF(element.W);
              paths.Add(path.ToString());
              path.L(length);
              foundUnbounded = true;
            }
          }
          if (!foundUnbounded)
          {
            foreach (ARt element in type.k)
            {
              if (element.W.EndsWith("_Data") && (element.M is ARM))
              {
                path.WF("/").WF(element.W);
                this.CollectUnboundedPaths((ARM)element.M, path, paths);
                path.L(length);
              }
            }
          }
          else
          {
            foreach (ARt element in type.k)
            {
              if (element.W.EndsWith("_Data") && (element.M is ARM) && !element.a.Equals("unbounded"))
              {
                path.WF("/").WF(element.W);
                this.CollectSingleChildPath((ARM)element.M, path, paths);
                path.L(length);
              }
            }
          }
        }

        /// <summary>
        /// Follows a chain of complex types that each have exactly one child, recording the path
        /// when that child repeats. A level with zero or several children records nothing.
        /// </summary>
        private void CollectSingleChildPath(ARM type, Wee path, RCR<string> paths)
        {
          int length = path.Y();
          if (type.k.Q() == 1)
          {
            ARt element = type.k.T(0);
            if (element.a.Equals("unbounded"))
            {
              path.WF("/").WF(element.W);
              paths.Add(path.ToString());
              path.L(length);
            }
            else
            {
              if (element.M is ARM)
              {
                path.WF("/").WF(element.W);
                this.CollectSingleChildPath((ARM)element.M, path, paths);
                path.L(length);
              }
            }
          }
        }

        /// <summary>
        /// Builds include flags for a group element from section names found after the
        /// Response_Data segment of a path: the first _Data segment is kept whole, and later ones
        /// are cut at "_Data". Non-root tables take the sections from their own xpath.
        /// Response-root tables take them from every repeating path under the response type,
        /// without duplicates.
        /// </summary>
        private string BuildIncludes(string indent, ARt group, bool isResponseRoot, string xpath, ARM responseType, xjF<string, string> referencedColumns, iF columnIndex, bool dropIfUnused)
        {
          RCR<string> paths = new RCR<string>();
          Wee output = new Wee();
          bool written = false;
          RCR<string> sections = new RCR<string>();
          if (!isResponseRoot)
          {
            string[] parts = sR.wa(xpath, true, "/");
            bool inResponseData = false;
            foreach (string part in parts)
            {
              if (inResponseData && part.EndsWith("_Data"))
              {
                if (sections.iU() == 0)
                {
                  sections.Add(part);
                }
                else
                {
                  sections.Add(WeA.Y(part, 0, part.IndexOf("_Data")));
                }
              }
              if (part.Equals("Response_Data"))
              {
                inResponseData = true;
              }
            }
            // The first pass uses defaultValue true. If it writes nothing and dropIfUnused is set,
            // output goes to L(0) and the second pass below runs with defaultValue false.
            written = this.WriteIncludes(group, output, sections, indent, true, referencedColumns, columnIndex, dropIfUnused);
            if (!written && dropIfUnused)
            {
              output.L(0);
            }
          }
          else
          {
            Wee path = new Wee();
            path.WF(xpath);
            this.CollectUnboundedPaths(responseType, path, paths);
            using (WMi<string> iterator = paths.T())
            {
              while (iterator.MoveNext())
              {
                string unboundedPath = iterator.Current;
                string[] parts = sR.wa(unboundedPath, true, "/");
                bool inResponseData = false;
                int dataCount = 0;
                foreach (string part in parts)
                {
                  if (inResponseData && part.EndsWith("_Data"))
                  {
                    if (dataCount == 0)
                    {
                      if (!sections.Contains(part))
                      {
                        sections.Add(part);
                      }
                    }
                    else
                    {
                      string section = WeA.Y(part, 0, part.IndexOf("_Data"));
                      if (!sections.Contains(section))
                      {
                        sections.Add(section);
                      }
                    }
                    ++dataCount;
                  }
                  if (part.Equals("Response_Data"))
                  {
                    inResponseData = true;
                  }
                }
              }
            }
          }
          // The pass with defaultValue false runs only when nothing has been written yet and
          // dropIfUnused is set.
          if (!written && dropIfUnused)
          {
            this.WriteIncludes(group, output, sections, indent, false, referencedColumns, columnIndex, dropIfUnused);
          }
          string result = output.ToString();
          return result;
        }

        /// <summary>
        /// Writes one value for each child flag of the group and reports whether any value counted
        /// as written. Include_Reference is always true. A flag naming a section is set to the
        /// defaultValue, or true if its name is referenced, with Exclude_ flags inverted. Example:
        /// with defaultValue true and no matching section, Exclude_Photo for a referenced column
        /// "photo" writes true.
        /// </summary>
        private bool WriteIncludes(ARt group, Wee output, RCR<string> sections, string indent, bool defaultValue, xjF<string, string> referencedColumns, iF columnIndex, bool dropIfUnused)
        {
          bool written = false;
          foreach (ARt flag in ((ARM)group.M).k)
          {
            output.WF(indent).WF("").WF(flag.W).WF(">");
            string flagName = flag.W;
            // The text after the first '_' of the flag name is looked up, lower-cased, in
            // referencedColumns and, as it stands, in columnIndex.
            flagName = WeA.k(flagName, flagName.IndexOf('_') + 1);
            if (flag.W.Equals("Include_Reference"))
            {
              output.WF("true");
              written = true;
            }
            else
            {
              bool matched = false;
              bool isReferenced = referencedColumns.ContainsKey(flagName.ToLower());
              bool isColumn = columnIndex.w(flagName);
              using (WMi<string> iterator = sections.T())
              {
                while (iterator.MoveNext())
                {
                  string section = iterator.Current;
                  if (flag.W.StartsWith("Include_" + section))
                  {
                    if (defaultValue || isReferenced)
                    {
                      output.WF("true");
                      written = true;
                    }
                    else
                    {
                      output.WF("false");
                    }
                    matched = true;
                    break;
                  }
                  else
                  {
                    if (flag.W.StartsWith("Exclude_" + section))
                    {
                      if (defaultValue || isReferenced)
                      {
                        output.WF("false");
                        written = true;
                      }
                      else
                      {
                        output.WF("true");
                      }
                      matched = true;
                      break;
                    }
                  }
                }
              }
              // An unmatched Include_ flag is true for a referenced column. Otherwise it is false
              // under defaultValue and true without it. Example: with defaultValue false, an
              // unreferenced Include_Photo writes true and counts as written.
              if (!matched && flag.W.StartsWith("Include_"))
              {
                if (isReferenced && isColumn)
                {
                  output.WF("true");
                  written = true;
                }
                else
                {
                  if (defaultValue)
                  {
                    output.WF("false");
                  }
                  else
                  {
                    output.WF("true");
                    written = true;
                  }
                }
              }
              else
              {
                // An unmatched flag of any other kind is false for a column that is not
                // referenced. Otherwise it follows defaultValue, and only a false value counts as
                // written.
                if (!matched)
                {
                  if (!isReferenced && isColumn)
                  {
                    output.WF("false");
                    written = true;
                  }
                  else
                  {
                    if (defaultValue)
                    {
                      output.WF("true");
                    }
                    else
                    {
                      output.WF("false");
                      written = true;
                    }
                  }
                }
              }
            }
            output.WF("").WF(flag.W).WF(">\r\n");
          }
          if (!written && dropIfUnused)
          {
            output.L(0);
          }
          bool result = written;
          return result;
        }

        /// <summary>
        /// An xYO item adds every column and ends the scan. Function items add the columns in their
        /// arguments, and plain column references are added directly.
        /// </summary>
        private void CollectReferencedColumns(xxY[] columns, iF columnIndex, xjF<string, string> referencedColumns, RiF<RLL> selectItems)
        {
          using (RiM<RLL> iterator = selectItems.a())
          {
            while (iterator.MoveNext())
            {
              RLL item = iterator.Current;
              if (item is xYO)
              {
                foreach (xxY column in columns)
                {
                  Rkt columnRef = new Rkt(column.C());
                  this.AddReferencedColumn(columnRef, referencedColumns, columnIndex);
                }
                break;
              }
              if (item is RLi)
              {
                this.CollectFunctionColumns((RLi)item, referencedColumns, columnIndex);
                continue;
              }
              else
              {
                if (item is Rkt)
                {
                  this.AddReferencedColumn((Rkt)item, referencedColumns, columnIndex);
                }
              }
            }
          }
        }

        /// <summary>
        /// Recurses through nested function arguments. Column arguments are added unless they are
        /// xYO items.
        /// </summary>
        private void CollectFunctionColumns(RLi function, xjF<string, string> referencedColumns, iF columnIndex)
        {
          using (RiM<RLN> iterator = function.Q().a())
          {
            while (iterator.MoveNext())
            {
              RLN argument = iterator.Current;
              if (argument is RLi)
              {
                this.CollectFunctionColumns((RLi)argument, referencedColumns, columnIndex);
                continue;
              }
              else
              {
                if ((argument is Rkt) && !(argument is xYO))
                {
                  this.AddReferencedColumn((Rkt)argument, referencedColumns, columnIndex);
                }
              }
            }
          }
        }

        /// <summary>
        /// Each lower-cased name is added only once. A known column with an xpath and no iscriteria
        /// hint also adds its first two path segments after "/Response_Data/", whose length of 15
        /// sets the cut. These segment names can then match the flag names that WriteIncludes looks
        /// up.
        /// </summary>
        private void AddReferencedColumn(Rkt columnRef, xjF<string, string> referencedColumns, iF columnIndex)
        {
          if (!referencedColumns.ContainsKey(columnRef.T().ToLower()))
          {
            referencedColumns.j(columnRef.T().ToLower(), "");
            xxY column = columnIndex.Y(columnRef.T());
            if (column != null)
            {
              string xpath = column.KO("other:xpath");
              if (sR.TV(xpath))
              {
                return;
              }
              bool isCriteria = !sR.TV(column.KO("other:iscriteria"));
              if (isCriteria)
              {
                return;
              }
              xpath = WeA.k(xpath, xpath.IndexOf("/Response_Data/") + 15);
              string[] parts = sR.mq(xpath, '/');
              if (parts.Length > 0 && !referencedColumns.ContainsKey(parts[0]))
              {
                referencedColumns.j(parts[0].ToLower(), "");
              }
              if (parts.Length > 1 && !referencedColumns.ContainsKey(parts[1]))
              {
                referencedColumns.j(parts[1].ToLower(), "");
              }
            }
          }
        }

        /// <summary>
        /// These callbacks have empty bodies, so the events they receive are ignored.
        /// </summary>
        public void vN(int code, string value)
        {
        }

        public void E(string name, int code, string value)
        {
        }

        public void vv(int code, string value)
        {
        }

        public void S(int code)
        {
        }

        public void vg(int code, string value)
        {
        }

        public void vA(string name, string value)
        {
        }

        public void l(int code, string value, string detail)
        {
        }

        public void vy(string name, bool[] flags)
        {
        }

        public void y(byte[] data, string name, string value, string detail, bool[] flags)
        {
        }

        public void z(string name)
        {
        }

        public void g(string name, string prefix, string uri, string value, string detail, bool flag)
        {
        }

        public void vN(int code)
        {
        }

        public void d(string name, int code, string value)
        {
        }

        /// <summary>
        /// Only data of kind 1 reaches buffer, and the whole array is passed without using offset
        /// or count. The first exception is stored instead of thrown, so the rest of the stream is
        /// skipped and Ug rethrows the error after the request.
        /// </summary>
        public void y(int kind, long offset, int count, byte[] data)
        {
          if (writeError == null)
          {
            if (kind == 1)
            {
              try
              {
                buffer.T(data, 0, data.Length);
              }
              catch (Exception ex)
              {
                writeError = ex;
              }
            }
          }
        }

        /// <summary>
        /// Passes the reply characters unchanged to the parser built in Ug.
        /// </summary>
        public void vN(char[] chars, int start, int length)
        {
          parser.vg(chars, start, length);
        }

        /// <summary>
        /// Copies each filter name and value pair into the row context. If idExpander is set, the
        /// row is handed to it. Otherwise, each enum column for which row.WJ gives more than 1 is
        /// set with tH to its tF value at index 0, and then XU is called.
        /// </summary>
        public void vX(WWY context)
        {
          WFQ row = context.Xy();
          for (int index = 0; index < filterNames.iU(); index++)
          {
            context.tN(filterNames.tX(index), filterValues.tX(index));
          }
          if (idExpander != null)
          {
            idExpander.Y(context, null);
          }
          else
          {
            for (int index = 0; index < enumColumns.iU(); index++)
            {
              string columnName = enumColumns.tX(index);
              if (row.WJ(columnName) > 1)
              {
                row.tH(columnName, row.tF(columnName, 0));
              }
            }
            context.XU();
          }
        }
    }
}
