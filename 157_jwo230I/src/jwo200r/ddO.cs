/*
 * Builds one SOAP request for a table query, sends it, and sets up a reader for the reply. gx
 * checks the schema and looks up the table and its columns. It finds the request operation and
 * output type from the table's messages and derives row XPaths from the first column's XPath. It
 * then builds the envelope from criteria XML, a filter element with page and count, and a
 * response-group element. That group is either fixed text from responseGroupDefaults or flags
 * worked out by BuildResponseGroupFlags from the schema and the names gathered by
 * CollectReferencedNames. Reply data comes back through the callbacks V and C, which use fields
 * assigned only in gx, so gx must run first.
 */
namespace jwo200r {
   using System;
   using System.Collections;
   internal class ddO: ddP , Pb , kQ , km , nZ
   {
      /// <summary>
      /// Keyed by table name, each value is a comma-separated list of Include_/Exclude_ option
      /// names. BuildDefaultResponseGroup turns a listed table's value into fixed flag elements, so
      /// a listed table skips the schema-driven flag logic entirely.
      /// </summary>
      private static kkn<string, string> responseGroupDefaults = new kkn<string, string>() ;

      public string gk()
      {
         string result = "";
         return result;
      }

      /// <summary>
      /// Fills responseGroupDefaults once, before the class is first used. Several tables share a
      /// value, such as the many Payees_ entries that use Include_Payee_Personal_Information, and
      /// the option spellings are written into the request as they stand here.
      /// </summary>
      static ddO()
      {
         responseGroupDefaults .d("JobProfiles_Certification_Qualification_Replacement_Data" ,"Include_Reference,Include_Certification_Qualifications") ;
         responseGroupDefaults .d("JobProfiles_Competency_Qualification_Replacement_Data" ,"Include_Reference,Include_Competency_Qualifications") ;
         responseGroupDefaults .d("JobProfiles_Education_Qualification_Replacement_Data" ,"Include_Reference,Include_Education_Qualifications") ;
         responseGroupDefaults .d("JobProfiles_Language_Qualification_Replacement_Data" ,"Include_Reference,Include_Language_Qualifications") ;
         responseGroupDefaults .d("JobProfiles_Responsibility_Qualification_Replacement_Data" ,"Include_Reference,Include_Responsibility_Qualifications") ;
         responseGroupDefaults .d("JobProfiles_Skill_Qualification_Replacement_Data" ,"Include_Reference,Include_Skill_Qualifications") ;
         responseGroupDefaults .d("JobProfiles_Training_Qualification_Replacement_Data" ,"Include_Reference,Include_Training_Qualifications") ;
         responseGroupDefaults .d("JobProfiles_Work_Experience_Qualification_Replacement_Data" ,"Include_Reference,Include_Work_Experience_Qualifications") ;
         responseGroupDefaults .d("JobProfiles_Workers_Compensation_Code_Replacement_Data" ,"Include_Reference,Include_Workers_Compensation_Data") ;
         responseGroupDefaults .d("Payees" ,"Include_Reference,Include_Payee_Personal_Information") ;
         responseGroupDefaults .d("Payees_Additional_Name_Data" ,"Include_Reference,Include_Payee_Personal_Information") ;
         responseGroupDefaults .d("Payees_Address_Data" ,"Include_Reference,Include_Payee_Personal_Information") ;
         responseGroupDefaults .d("Payees_Disability_Status_Data" ,"Include_Reference,Include_Payee_Personal_Information") ;
         responseGroupDefaults .d("Payees_Email_Address_Data" ,"Include_Reference,Include_Payee_Personal_Information") ;
         responseGroupDefaults .d("Payees_Employee_Contract_Data" ,"Include_Reference,Include_Payee_Contract_Data") ;
         responseGroupDefaults .d("Payees_Extended_Employee_Contract_Data" ,"Include_Reference,Include_Extended_Employee_Contract_Details") ;
         responseGroupDefaults .d("Payees_Instant_Messenger_Data" ,"Include_Reference,Include_Payee_Personal_Information") ;
         responseGroupDefaults .d("Payees_Leave_Requests_Corrected_Data" ,"Include_Reference,Include_Payee_Status_Data") ;
         responseGroupDefaults .d("Payees_Leave_Status_Data" ,"Include_Reference,Include_Payee_Status_Data") ;
         responseGroupDefaults .d("Payees_Education" ,"Include_Reference,Include_Payee_Qualfication_Information") ;
         responseGroupDefaults .d("Payees_Job_History" ,"Include_Reference,Include_Payee_Qualfication_Information") ;
         responseGroupDefaults .d("Payees_Military_Service_Data" ,"Include_Reference,Include_Payee_Personal_Information") ;
         responseGroupDefaults .d("Payees_Payee_Costing_Allocation_Data" ,"Include_Reference,Include_Costing_Allocation_Data") ;
         responseGroupDefaults .d("Payees_Payee_Earnings_and_Deductions_Summary_Data" ,"Include_Reference,Include_Payee_Earnings_and_Deductions_Summary_Data") ;
         responseGroupDefaults .d("Payees_Payee_Job_Data" ,"Include_Reference,Include_Payee_Employment_Information,Include_Payee_Compensation_Information,Exclude_Payee_Detailed_Compensation_Information,Include_Payee_Compensation_Prorated_Amount,Include_Payee_Compensation_One_Time_Payment_Rescind_and_Corrects,Include_Payee_Organizations_Information,Include_Management_Chain_Data,Include_Multiple_Managers_in_Management_Chain_Data") ;
         responseGroupDefaults .d("Payees_Payee_Pay_Group_Earnings_and_Deductions_Data" ,"Include_Reference,Include_Pay_Component_Compensation_Data,Include_Pay_Component_Benefit_Plan_Data,Include_Pay_Component_Benefit_Group_Coverage_Data,Include_Pay_Component_Time_Off_Data,Include_Pay_Component_Time_Off_Adjustment_Data,Include_Pay_Component_Payroll_Input_Data") ;
         responseGroupDefaults .d("Payees_Payee_Payment_Election_Data" ,"Include_Reference,Include_Payment_Election_Data") ;
         responseGroupDefaults .d("Payees_Payee_Tax_Withholding_Data" ,"Include_Reference,Include_Payee_Tax_Withholding_Data") ;
         responseGroupDefaults .d("Payees_Payee_Transaction_Log_Corrected_And_Rescinded_Data" ,"Include_Reference,Include_Transaction_Log_Data") ;
         responseGroupDefaults .d("Payees_Payee_Transaction_Log_Entry_Data" ,"Include_Reference,Include_Transaction_Log_Data") ;
         responseGroupDefaults .d("Payees_Phone_Data" ,"Include_Reference,Include_Payee_Personal_Information") ;
         responseGroupDefaults .d("Payees_Related_Person" ,"Include_Reference,Include_Payee_Related_Persons") ;
         responseGroupDefaults .d("Payees_Relative_Name_Data" ,"Include_Reference,Include_Payee_Personal_Information") ;
         responseGroupDefaults .d("Payees_Secondary_Termination_Reasons_Data" ,"Include_Reference,Include_Payee_Status_Data") ;
         responseGroupDefaults .d("Payees_Web_Address_Data" ,"Include_Reference,Include_Payee_Personal_Information") ;
         responseGroupDefaults .d("Payees_Work_Experience" ,"Include_Reference,Include_Payee_Qualfication_Information") ;
         responseGroupDefaults .d("Positions_Certification_Qualification_Replacement_Data" ,"Include_Reference,Include_Qualifications") ;
         responseGroupDefaults .d("Positions_Competency_Qualification_Replacement_Data" ,"Include_Reference,Include_Qualifications") ;
         responseGroupDefaults .d("Positions_Education_Qualification_Replacement_Data" ,"Include_Reference,Include_Qualifications") ;
         responseGroupDefaults .d("Positions_Language_Qualification_Replacement_Data" ,"Include_Reference,Include_Qualifications") ;
         responseGroupDefaults .d("Positions_Skill_Data" ,"Include_Reference,Include_Qualifications") ;
         responseGroupDefaults .d("Positions_Training_Data" ,"Include_Reference,Include_Qualifications") ;
         responseGroupDefaults .d("Positions_Work_Experience_Qualification_Replacement_Data" ,"Include_Reference,Include_Qualifications") ;
         responseGroupDefaults .d("ProspectiveStudents" ,"Include_Reference,Include_Person_Data,Include_Personal_Portfolio_Data,Include_Personal_Information_Data,Include_School_Data,Include_Recruitment_Data,Include_Application_Data,Include_Education_Test_Data,Include_Transcript_Data,Include_Proxy_Data") ;
         responseGroupDefaults .d("Workers" ,"Include_Reference,Include_Personal_Information") ;
         responseGroupDefaults .d("Workers_Employee_Contracts_Data" ,"Include_Reference,Include_Employee_Contract_Data") ;
         responseGroupDefaults .d("Workers_Extended_Employee_Contracts_Data" ,"Include_Reference,Include_Extended_Employee_Contract_Details") ;
         responseGroupDefaults .d("Workers_Contingent_Worker_Tax_Authority_Form_Type_Data" ,"Include_Reference,Include_Contingent_Worker_Tax_Authority_Form_Information") ;
         responseGroupDefaults .d("Workers_Goal" ,"Include_Reference,Include_Goals") ;
         responseGroupDefaults .d("Workers_Transaction_Log_Corrected_And_Rescinded_Data" ,"Include_Reference,Include_Subevents_for_Corrected_Transaction,Include_Subevents_for_Rescinded_Transaction") ;
         responseGroupDefaults .d("Workers_Transaction_Log_Entry" ,"Include_Reference,Include_Transaction_Log_Data") ;
         responseGroupDefaults .d("Workers_Transaction_Log_Entry_Data" ,"Include_Reference,Include_Transaction_Log_Data") ;
         responseGroupDefaults .d("Workers_Worker_Goal_Data" ,"Include_Reference,Include_Goals") ;
      }

      /// <summary>
      /// Request flow: check the schema, fetch tables and columns, resolve the operation and output
      /// type, build criteria, filter and group XML, wrap them in the envelope, configure
      /// responseReader, then POST. Each failure is raised as nY with a short tag naming the stage.
      /// </summary>
      public void gx(kaw request)
      {
         A(request) ;
         CQZ query = (CQZ)request.CJ("query");
         // The schema name must be among the names returned by ddi.X, as checked by GZ.ww.
         // Otherwise nY is thrown before any tables are fetched.
         string schemaName = ddP .r(query .j().iW().d(), u);
         string[] schemas = ddi .X(u);
         if (!GZ .ww(schemas, schemaName, true))
         {
            throw new nY("ListViews", "Invalid schema specified.");
         } 
         CUY[] tables = null;
         try
         {
            tables = u .qP(u .uP(), schemaName, query .j().c());
         } 
         catch (Exception e)
         {
            // The original exception is kept as the inner exception, and the tag GetTables tells
            // the caller which stage failed.
            throw new nY("GetTables", GZ.Od(e), e);
         } 
         ddP .r(request, u, dde, schemaName);
         CPv[] columns = null;
         try
         {
            columns = u .qS(u .uP(), schemaName, query .j().c());
         } 
         catch (Exception e2)
         {
            throw new nY("Columns", GZ.Od(e2), e2);
         } 
         // columnLookup is later handed to BuildResponseGroupFlags so that option names can be
         // checked against the query's own columns.
         PR columnLookup = new PR(columns);
         string version = ddP .p(u);
         kkn<string, dfd> elements = dds .U(ddP .b(u, schemaName));
         string operationName = null;
         dff outputType = null;
         kws<dfG> messages = null;
         // The operation and output type are resolved only when exactly one table matches. With
         // zero or several tables, operationName and outputType stay null and the check after this
         // block throws.
         if (tables.Length == 1)
         {
            schemaName = tables[0] .d();
            // The two attributes name the table's input and output messages. The loop below
            // compares each message's P against them and uses only messages that have exactly one
            // part.
            string inputMessage = tables[0] .SF("other:tableinputmsg");
            string outputMessage = tables[0] .SF("other:tableoutputmsg");
            messages = dds .I(ddP .b(u, schemaName));
            IEnumerator enumerator = messages .GetEnumerator() ;
            try
            {
               while (enumerator .MoveNext())
               {
                  dfG message = (dfG)enumerator .Current;
                  if (message .P .Equals(inputMessage) && message .u .r() == 1)
                  {
                     // The input message's single part gives the operation name through its
                     // element attribute. A leading "wd:" is dropped; the 3 is that prefix's
                     // length. After that, continue moves to the next message.
                     operationName = message .u .w(0) .ddy .U("element");
                     if (operationName .StartsWith("wd:"))
                     {
                        operationName = kPH .s(operationName, 3);
                     } 
                     continue;
                  } 
                  if (!message .P .Equals(outputMessage) || message .u .r() != 1)
                  {
                     continue;
                  } 
                  string outputElement = message .u .w(0) .ddy .U("element");
                  // An output part without an element attribute stops the search at once, so
                  // outputType stays null and the request fails with the Tables error.
                  if (outputElement == null)
                  {
                     break;
                  } 
                  // The "wd:" prefix is swapped for the full namespace, because the keys in
                  // elements use that form.
                  outputElement = outputElement .Replace("wd:", "urn:com.workday/bsvc:");
                  dfd outputDeclaration = elements .U(outputElement);
                  if (outputDeclaration == null)
                  {
                     continue;
                  } 
                  // The declaration found by element name is looked up a second time, by its T
                  // value with the namespace prefix. ddP.O then resolves the result, which is cast
                  // to dff. A later matching output message overwrites outputType.
                  outputDeclaration = elements .U("urn:com.workday/bsvc:" + outputDeclaration .T);
                  dfd resolved = ddP .O(elements, outputDeclaration);
                  outputType = (dff)resolved;
               } 
            }
            finally
            {
               IDisposable disposable = enumerator as IDisposable;
               if (disposable != null)
               {
                  disposable .Dispose();
               } 
            }
         } 
         if (operationName == null || outputType == null)
         {
            throw new nY("Tables", "Unable to find appropriate request for table that matches [" + query .j() .c() + "].");
         } 
         // page holds the rows@next value from the request. It becomes the Page element in the
         // filter, and when a count is asked for it also decides whether the request is sent at
         // all.
         string page = request .Cy("rows@next");
         string rowXPath = "/Envelope/Body/";
         string parentXPath = null;
         // Without childxpath, the row path is derived from the first column's XPath. With it,
         // childxpath becomes the row path, the derived path becomes parentXPath, and fullXPath is
         // built from the column's full XPath.
         string childXPath = tables[0] .SF("other:childxpath");
         string fullXPath = null;
         if (childXPath == null)
         {
            string columnXPath = columns[0] .SF("other:xpath");
            // The > 0 test skips column paths where the marker is missing (-1) or sits at the very
            // start. Then rowXPath stays "/Envelope/Body/".
            if (columnXPath .IndexOf("/Response_Data/") > 0)
            {
               // The offset 15 is the length of "/Response_Data/", so the split falls just past
               // that marker. The first slash in rest then ends the segment that follows, and the
               // row path stops at that segment.
               string prefix = kPH .j(columnXPath, 0, columnXPath .IndexOf("/Response_Data/") + 15);
               string rest = kPH .s(columnXPath, columnXPath .IndexOf("/Response_Data/") + 15);
               prefix = prefix + kPH .j(rest, 0, rest .IndexOf("/"));
               rowXPath = rowXPath + prefix;
            } 
         } 
         else
         {
            // fullXPath is set only in this branch. It is passed to responseReader.b later and is
            // null when the table has no childxpath.
            fullXPath = rowXPath + columns[0] .SF("other:xpath");
            rowXPath = rowXPath + childXPath;
            string columnXPath = columns[0] .SF("other:xpath");
            if (columnXPath .IndexOf("/Response_Data/") > 0)
            {
               string prefix = kPH .j(columnXPath, 0, columnXPath .IndexOf("/Response_Data/") + 15);
               string rest = kPH .s(columnXPath, columnXPath .IndexOf("/Response_Data/") + 15);
               prefix = prefix + kPH .j(rest, 0, rest .IndexOf("/"));
               parentXPath = "/Envelope/Body/" + prefix;
            } 
         } 
         dfd requestCriteria = null;
         dfd responseFilter = null;
         dfd responseGroup = null;
         dfd operation = elements .U("urn:com.workday/bsvc:" + operationName);
         // The operation's children are sorted by role. Response_FilterType is matched on D, while
         // Response_Group and names starting with Request_Criteria are matched on C. Nothing
         // breaks the loop, so a later match of the same kind overwrites an earlier one.
         if (operation .u is dff)
         {
            IEnumerator enumerator = ((dff)operation .u) .X .GetEnumerator() ;
            try
            {
               while (enumerator .MoveNext())
               {
                  dfd child = (dfd)enumerator .Current;
                  if (child .D .Equals("Response_FilterType"))
                  {
                     responseFilter = child;
                     continue;
                  } 
                  if (child .C .Equals("Response_Group"))
                  {
                     responseGroup = child;
                     continue;
                  } 
                  if (!child .C .StartsWith("Request_Criteria"))
                  {
                     continue;
                  } 
                  requestCriteria = child;
               } 
            }
            finally
            {
               IDisposable disposable = enumerator as IDisposable;
               if (disposable != null)
               {
                  disposable .Dispose();
               } 
            }
         } 
         kkn<string, string> columnMap = ddP .Q(tables[0], columns);
         CfL<string> criteria = ddZ .r(query .j(), tables[0], columnMap);
         string criteriaXml = ddZ .Q(tables[0], elements, messages, criteria, columnMap);
         // countValue is non-null only when the selection holds a count item (see FindCountValue).
         // It switches the filter, the reader and the row paths to count mode.
         string countValue = FindCountValue(query .j() .iJ());
         kPU filterXml = new kPU();
         // The filter element is written only if the operation declares one. It holds a Page
         // element when a page value came with the request, and a Count of 1 in count mode.
         if (responseFilter != null)
         {
            filterXml .yW("").yW(responseFilter .C) .yW(">\r\n");
            if (!GZ .dT(page))
            {
               filterXml .yW("        <bsvc:Page>") .yW(page) .yW("</bsvc:Page>\r\n");
            } 
            if (!GZ .dT(countValue))
            {
               filterXml .yW("        <bsvc:Count>1</bsvc:Count>\r\n");
            } 
            filterXml .yW("") .yW(responseFilter .C) .yW(">\r\n");
         } 
         kkn<string, string> referencedNames = new kkn<string, string>() ;
         // Lower-cased names of the selected columns, and of the XPath segments that hold them,
         // become keys in referencedNames. WriteGroupFlags uses them to turn matching options on.
         CollectReferencedNames(columns, new PR(columns), referencedNames, query .j() .iJ());
         kPU groupXml = new kPU();
         string defaultGroup = BuildDefaultResponseGroup(tables[0] .Y(), "      ");
         // If the table has an entry in responseGroupDefaults, that fixed text is written.
         // Otherwise the Response_Group options are computed from the schema. Only when the
         // operation has no Response_Group are flags placed inside Request_Criteria.
         if (responseGroup != null)
         {
            groupXml .yW("").yW(responseGroup .C) .yW(">\r\n");
            if (GZ .dT(defaultGroup))
            {
               // For Response_Group, restrict is true when GZ.dT holds for childXPath or when the
               // query's table name contains an underscore.
               groupXml .yW(BuildResponseGroupFlags("      ", responseGroup, childXPath, rowXPath, outputType, referencedNames, columnLookup, GZ .dT(childXPath) || query .j() .c() .IndexOf('_') > -1));
            } 
            else
            {
               groupXml .yW(defaultGroup);
            } 
            groupXml .yW("") .yW(responseGroup .C) .yW(">\r\n");
         } 
         else if (requestCriteria != null)
         {
            groupXml .yW("").yW(requestCriteria .C) .yW(">\r\n");
            bool written = false;
            // In computed mode, only the first criterion whose complex type has a child starting
            // with Include or Exclude is written, with its flags, and the loop stops there.
            // Criteria without such children are skipped.
            if (GZ .dT(defaultGroup))
            {
               bool hasFlags = false;
               for (int i = 0;i < ((dff)requestCriteria .u) .X .r(); i++)
               {
                  dfd criterion = ((dff)requestCriteria .u) .X .w(i);
                  if (criterion .u is dff)
                  {
                     for (int j = 0;j < ((dff)criterion .u) .X .r(); j++)
                     {
                        if (((dff)criterion .u) .X .w(j) .C .StartsWith("Include") || ((dff)criterion .u) .X .w(j) .C .StartsWith("Exclude"))
                        {
                           hasFlags = true;
                           written = true;
                           break;
                        } 
                     }
                  } 
                  if (!hasFlags)
                  {
                     continue;
                  } 
                  groupXml .yW("").yW(criterion .C) .yW(">\r\n");
                  // Unlike the Response_Group branch, restrict here is true when the query's table
                  // name has no underscore (or when GZ.dT holds for childXPath).
                  groupXml .yW(BuildResponseGroupFlags("        ", criterion, childXPath, rowXPath, outputType, referencedNames, columnLookup, GZ .dT(childXPath) || query .j() .c() .IndexOf('_') == -1));
                  groupXml .yW("") .yW(criterion .C) .yW(">\r\n");
                  break;
               } 
            } 
            else
            {
               groupXml .yW(defaultGroup);
               written = true;
            } 
            // When no criterion was written and GZ.wJ matches the criteria's ddt against "0",
            // groupXml.O(0) is called. In every other case the Request_Criteria tag is written
            // after the content.
            if (!written && GZ .wJ(requestCriteria .ddt, "0"))
            {
               groupXml .O(0);
            } 
            else
            {
               groupXml .yW("").yW(requestCriteria .C) .yW(">\r\n");
            } 
         } 
         kPU envelope = new kPU();
         // The envelope declares the wsse, soapenv and bsvc prefixes that the header, body and
         // option elements use. The header itself comes from dfT.G with the connection's user and
         // password properties.
         envelope .yW("<soapenv:Envelope xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:bsvc=\"urn:com.workday/bsvc\">\r\n");
         envelope .yW(dfT.G(u .ux("user"), u .ux("password")));
         envelope .yW("  <soapenv:Body>\r\n");
         // The operation element carries the version from ddP.p. Inside it, the children go in
         // this order: criteria (if any), then filter, then group.
         envelope .yW("") .yW(operationName) .yW(" bsvc:version=\"") .yW(version) .yW("\">\r\n");
         if (!GZ .dT(criteriaXml))
         {
            envelope .yW(criteriaXml);
         } 
         envelope .yW(filterXml);
         envelope .yW(groupXml);
         envelope .yW("") .yW(operationName) .yW(">\r\n");
         envelope .yW("  </soapenv:Body>\r\n");
         envelope .yW("</soapenv:Envelope>\r\n");
         // V and C use responseStream and responseReader, and both fields start out null. They
         // must therefore be assigned before the sender below runs.
         responseStream = new Gs(4096, "utf-8", null, this) ;
         if (!GZ .dT(countValue))
         {
            // The flag passed to dfk follows count mode: true when a count item was selected,
            // false otherwise.
            this .responseReader = new dfk(request, true) ;
         } 
         else
         {
            this .responseReader = new dfk(request, false) ;
         } 
         CfL<string> rowPaths = new CfL<string>() ;
         kPd columnPaths = new kPd() ;
         kPd aggregatePaths = new kPd() ;
         if (!GZ .dT(countValue))
         {
            // In count mode with a page value, the method returns here. The reader is left only
            // partly configured and no request is sent.
            if (!GZ .dT(page))
            {
               return;
            } 
            string columnXPath = columns[0] .SF("other:xpath");
            // Count mode reads a single value. The path to Response_Results/Total_Results, built
            // under the first segment of the first column's XPath, is mapped to countValue, and
            // Response_Results is the only row path.
            columnPaths .r("/Envelope/Body/" + kPH .j(columnXPath, 0, columnXPath .IndexOf('/') + 1) + "Response_Results/Total_Results", countValue) ;
            rowPaths .Add("/Envelope/Body/" + kPH .j(columnXPath, 0, columnXPath .IndexOf('/') + 1) + "Response_Results");
            this .responseReader .qR(rowPaths);
         } 
         else
         {
            // In row mode, rowXPath is always a row path and parentXPath is added when childxpath
            // produced one. Each column's full path is mapped to its lower-cased name.
            rowPaths .Add(rowXPath);
            if (parentXPath != null)
            {
               rowPaths .Add(parentXPath);
            } 
            this .responseReader .qR(rowPaths);
            foreach (CPv column in columns)
            {
               string columnXPath = column .SF("other:xpath");
               string aggregateType = column .SF("other:aggregatetype");
               columnPaths .r("/Envelope/Body/" + columnXPath, column .c() .ToLower()) ;
               // Columns with an aggregatetype are also entered in aggregatePaths. Only the value
               // "primitiveaggregate" additionally sends the column's path to responseReader.v.
               if (!GZ .dT(aggregateType))
               {
                  aggregatePaths .r("/Envelope/Body/" + columnXPath, column .c() .ToLower()) ;
                  if (aggregateType .Equals("primitiveaggregate"))
                  {
                     this .responseReader .v("/Envelope/Body/" + columnXPath);
                  } 
               } 
            }
            this .responseReader .b(fullXPath) ;
         } 
         this .responseReader .A(false) ;
         this .responseReader .qB(columnPaths) ;
         this .responseReader .qC(aggregatePaths) ;
         // wsse:Password is registered under sensitiveurlparams on dde before the connection is
         // built from it.
         dde .Ph("sensitiveurlparams", "wsse:Password");
         dC connection = new dC(dde);
         connection.NA("text/xml") ;
         connection.Nd(true) ;
         // The endpoint URL comes from ddP.I for the resolved schema name. In the single-table
         // case that name is the table's own d() value, not the name given in the query.
         string url = ddP .I(u, schemaName);
         connection.Qs(url) ;
         kw sender = new kw(connection) ;
         sender.I(envelope.ToString());
         // This instance is handed to the sender, so the V and C callbacks on this class receive
         // the reply.
         sender.E(this);
         sender.U("POST");
         // An exception caught in V while writing reply data is stored in transferError and
         // surfaces here as nY tagged TransferData, with the original as the inner exception.
         if (transferError != null)
         {
            throw new nY("TransferData", GZ.Od(transferError), transferError);
         } 
      } 

      /// <summary>
      /// Returns Ri() of the first Cmb item whose RS() passes GZ.wN against "count", or null if
      /// there is none. The enumerator is disposed even when the loop exits early.
      /// </summary>
      private static string FindCountValue(CvO<CmC> selection)
      {
         string text = null;
         CvR<CmC> items = selection .K() ;
         try
         {
            while (items .MoveNext())
            {
               CmC item = items .Current;
               if (!(item is Cmb) || !GZ .wN(item .RS(), "count"))
               {
                  continue;
               } 
               text = item .Ri();
               break;
            }
         }
         finally
         {
            if (items != null)
            {
               items .Dispose() ;
            } 
         }
         return text;
      }

      /// <summary>
      /// Writes one flag element per option in the table's entry: true for names starting with
      /// Include, false for every other name. For Payees_Payee_Job_Data,
      /// Exclude_Payee_Detailed_Compensation_Information gets false and the other eight options get
      /// true. A table without an entry gets no options.
      /// </summary>
      private static string BuildDefaultResponseGroup(string tableName, string indent)
      {
         kPU builder = new kPU();
         if (responseGroupDefaults .ContainsKey(tableName))
         {
            string[] options = GZ .UV(responseGroupDefaults .U(tableName), true);
            foreach (string option in options)
            {
               builder .yW(indent) .yW("") .yW(option) .yW(">");
               if (option .StartsWith("Include"))
               {
                  builder .yW("true");
               } 
               else
               {
                  builder .yW("false");
               } 
               builder .yW("") .yW(option) .yW(">\r\n");
            }
         } 
         return builder .ToString();
      }

      /// <summary>
      /// Gathers the paths of repeating (maxOccurs unbounded, per k) children of type, each as path
      /// plus "/" plus the child name. If this level has none, it descends into complex children
      /// named *_Data. If it has some, it also follows non-repeating *_Data children, but only down
      /// single-child chains, through CollectSingleChildPaths.
      /// </summary>
      private void CollectRepeatingPaths(dff type, kPU path, CfL<string> paths)
      {
         // length is the builder's length on entry. It is passed back to path.O after each child
         // so that every sibling starts from the same prefix.
         int length = path .X();
         bool found = false;
         IEnumerator enumerator = type .X .GetEnumerator() ;
         try
         {
            while (enumerator .MoveNext())
            {
               dfd element = (dfd)enumerator .Current;
               if (!element .k .Equals("unbounded"))
               {
                  continue;
               } 
               path .yW("/") .yW(element .C) ;
               paths .Add(path .ToString()) ;
               path .O(length) ;
               found = true;
            }
         }
         finally
         {
            IDisposable disposable = enumerator as IDisposable;
            if (disposable != null)
            {
               disposable .Dispose() ;
            } 
         }
         if (!found)
         {
            enumerator = type .X .GetEnumerator() ;
            try
            {
               while (enumerator .MoveNext())
               {
                  dfd element = (dfd)enumerator .Current;
                  if (!element .C .EndsWith("_Data") || !(element .u is dff))
                  {
                     continue;
                  } 
                  path .yW("/") .yW(element .C) ;
                  this .CollectRepeatingPaths((dff)element .u, path, paths) ;
                  path .O(length) ;
               }
            }
            finally
            {
               IDisposable disposable = enumerator as IDisposable;
               if (disposable != null)
               {
                  disposable .Dispose() ;
               } 
            }
         } 
         else
         {
            enumerator = type .X .GetEnumerator() ;
            try
            {
               while (enumerator .MoveNext())
               {
                  dfd element = (dfd)enumerator .Current;
                  if (!element .C .EndsWith("_Data") || !(element .u is dff) || element .k .Equals("unbounded"))
                  {
                     continue;
                  } 
                  path .yW("/") .yW(element .C) ;
                  this .CollectSingleChildPaths((dff)element .u, path, paths) ;
                  path .O(length) ;
               }
            }
            finally
            {
               IDisposable disposable = enumerator as IDisposable;
               if (disposable != null)
               {
                  disposable .Dispose() ;
               } 
            }
         } 
      } 

      /// <summary>
      /// Follows a type only while it has exactly one child. The path is recorded when that child
      /// is unbounded, and the walk goes deeper when the child is complex. Types with zero or
      /// several children add nothing.
      /// </summary>
      private void CollectSingleChildPaths(dff type, kPU path, CfL<string> paths)
      {
         int length = path .X();
         if (type .X .r() == 1)
         {
            dfd element = type .X .w(0);
            if (element .k .Equals("unbounded"))
            {
               path .yW("/") .yW(element .C) ;
               paths .Add(path .ToString()) ;
               path .O(length) ;
            } 
            else if (element .u is dff)
            {
               path .yW("/") .yW(element .C) ;
               this .CollectSingleChildPaths((dff)element .u, path, paths) ;
               path .O(length) ;
            } 
         } 
      } 

      /// <summary>
      /// Works out section names from XPath segments that end in _Data and come after
      /// Response_Data. The first such segment is kept whole; later ones are cut before "_Data".
      /// With segments Worker_Data and Personal_Data, the sections are Worker_Data and Personal.
      /// These sections then drive WriteGroupFlags.
      /// </summary>
      private string BuildResponseGroupFlags(string indent, dfd group, string childXPath, string rowXPath, dff outputType, kkn<string, string> referencedNames, PR columnLookup, bool restrict)
      {
         CfL<string> repeatingPaths = new CfL<string>() ;
         kPU flags = new kPU();
         bool written = false;
         CfL<string> sections = new CfL<string>() ;
         // With a childXPath, sections come from rowXPath and WriteGroupFlags runs first with
         // includeMatches true. The run with includeMatches false follows only when nothing was
         // written and restrict is set.
         if (!GZ .dT(childXPath))
         {
            string[] parts = GZ .wV(rowXPath, true, "/");
            bool inResponse = false;
            foreach (string part in parts)
            {
               if (inResponse && part .EndsWith("_Data"))
               {
                  if (sections .iC() == 0)
                  {
                     sections .Add(part) ;
                  } 
                  else
                  {
                     sections .Add(kPH .j(part, 0, part .IndexOf("_Data"))) ;
                  } 
               } 
               if (part .Equals("Response_Data"))
               {
                  inResponse = true;
               } 
            }
            written = this .WriteGroupFlags(group, flags, sections, indent, true, referencedNames, columnLookup, restrict);
            if (!written && restrict)
            {
               flags .O(0);
            } 
         } 
         else
         {
            kPU path = new kPU();
            path .yW(rowXPath);
            // Without a childXPath, sections come from the repeating paths under the first
            // unbounded complex child of outputType, with duplicates skipped. Because written
            // stays false in this branch, flags are produced only when restrict is true.
            IEnumerator enumerator = outputType .X .GetEnumerator() ;
            try
            {
               while (enumerator .MoveNext())
               {
                  dfd element = (dfd)enumerator .Current;
                  if (element .u is dff && element .k .Equals("unbounded"))
                  {
                     this .CollectRepeatingPaths((dff)element .u, path, repeatingPaths) ;
                     break;
                  } 
               }
            }
            finally
            {
               IDisposable disposable = enumerator as IDisposable;
               if (disposable != null)
               {
                  disposable .Dispose() ;
               } 
            }
            kPn<string> paths = repeatingPaths .j() ;
            try
            {
               while (paths .MoveNext())
               {
                  string repeatingPath = paths .Current;
                  string[] parts = GZ .wV(repeatingPath, true, "/");
                  bool inResponse = false;
                  int count = 0;
                  foreach (string part in parts)
                  {
                     if (inResponse && part .EndsWith("_Data"))
                     {
                        if (count == 0)
                        {
                           if (!sections .Contains(part))
                           {
                              sections .Add(part) ;
                           } 
                        } 
                        else
                        {
                           string section = kPH .j(part, 0, part .IndexOf("_Data"));
                           if (!sections .Contains(section))
                           {
                              sections .Add(section) ;
                           } 
                        } 
                        count++;
                     } 
                     if (part .Equals("Response_Data"))
                     {
                        inResponse = true;
                     } 
                  }
               }
            }
            finally
            {
               IDisposable disposable2 = paths as IDisposable;
               if (disposable2 != null)
               {
                  disposable2 .Dispose() ;
               } 
            }
         } 
         if (!written && restrict)
         {
            this .WriteGroupFlags(group, flags, sections, indent, false, referencedNames, columnLookup, restrict);
         } 
         string result = flags .ToString();
         return result;
      }

      /// <summary>
      /// Writes one element per option of the group's complex type and returns whether any value
      /// was decided positively. Include_Reference is always true. Otherwise the first section that
      /// the option name starts with (after Include_ or Exclude_) decides the value; failing that,
      /// whether the name is referenced and is a column decides it.
      /// </summary>
      private bool WriteGroupFlags(dfd group, kPU flags, CfL<string> sections, string indent, bool includeMatches, kkn<string, string> referencedNames, PR columnLookup, bool restrict)
      {
         bool result = false;
         IEnumerator enumerator = ((dff)group .u) .X .GetEnumerator() ;
         try
         {
            while (enumerator .MoveNext())
            {
               dfd option = (dfd)enumerator .Current;
               flags .yW(indent) .yW("") .yW(option .C) .yW(">");
               string name = option .C;
               // name is the option name after its first underscore, so
               // Include_Personal_Information gives Personal_Information. It is looked up
               // lower-cased in referencedNames but unchanged in columnLookup.
               name = kPH .s(name, name .IndexOf('_') + 1);
               if (option .C .Equals("Include_Reference"))
               {
                  flags .yW("true");
               } 
               else
               {
                  bool matched = false;
                  bool referenced = referencedNames .ContainsKey(name .ToLower());
                  bool isColumn = columnLookup .j(name);
                  kPn<string> sectionNames = sections .j() ;
                  try
                  {
                     while (sectionNames .MoveNext())
                     {
                        string section = sectionNames .Current;
                        // On a section match, includeMatches or a reference sets Include_ options
                        // to true and Exclude_ options to false. Without either, the values are
                        // the reverse and result is not set.
                        if (option .C .StartsWith("Include_" + section))
                        {
                           if (includeMatches || referenced)
                           {
                              flags .yW("true");
                              result = true;
                           } 
                           else
                           {
                              flags .yW("false");
                           } 
                           matched = true;
                           break;
                        } 
                        if (!option .C .StartsWith("Exclude_" + section))
                        {
                           continue;
                        } 
                        if (includeMatches || referenced)
                        {
                           flags .yW("false");
                           result = true;
                        } 
                        else
                        {
                           flags .yW("true");
                        } 
                        matched = true;
                        break;
                     }
                  }
                  finally
                  {
                     IDisposable disposable2 = sectionNames as IDisposable;
                     if (disposable2 != null)
                     {
                        disposable2 .Dispose() ;
                     } 
                  }
                  // With no section match, an Include_ option is true only if it is both
                  // referenced and a column. If not, it is false in include-matches mode and true
                  // otherwise. Options not starting with Include_ get the mirror of this rule.
                  if (!matched && option .C .StartsWith("Include_"))
                  {
                     if (referenced && isColumn)
                     {
                        flags .yW("true");
                        result = true;
                     } 
                     else if (includeMatches)
                     {
                        flags .yW("false");
                     } 
                     else
                     {
                        flags .yW("true");
                        result = true;
                     } 
                  } 
                  else if (!matched)
                  {
                     if (!referenced && isColumn)
                     {
                        flags .yW("false");
                        result = true;
                     } 
                     else if (includeMatches)
                     {
                        flags .yW("true");
                     } 
                     else
                     {
                        flags .yW("false");
                        result = true;
                     } 
                  } 
               } 
               flags .yW("") .yW(option .C) .yW(">\r\n");
            }
         }
         finally
         {
            IDisposable disposable = enumerator as IDisposable;
            if (disposable != null)
            {
               disposable .Dispose() ;
            } 
         }
         // If no value was decided positively and restrict is set, flags.O(0) is called before
         // false is returned, and BuildResponseGroupFlags may then run a second pass.
         if (!result && restrict)
         {
            flags .O(0);
         } 
         return result;
      }

      /// <summary>
      /// Gathers lower-cased names into names, where only the keys are ever read. A CaZ item adds
      /// every column plus the first two XPath segments after Response_Data, then stops the scan.
      /// Cmb groups are searched recursively, and other CmO items add their own column.
      /// </summary>
      private void CollectReferencedNames(CPv[] columns, PR columnLookup, kkn<string, string> names, CvO<CmC> selection)
      {
         CvR<CmC> items = selection .K() ;
         try
         {
            while (items .MoveNext())
            {
               CmC item = items .Current;
               if (item is CaZ)
               {
                  foreach (CPv column in columns)
                  {
                     names .d(column .c() .ToLower(), "") ;
                     string xpath = column .SF("other:xpath");
                     // The offset 15 is the length of "/Response_Data/", so the split starts just
                     // past that marker. For .../Response_Data/Worker/Worker_Data/Name, the names
                     // added are worker and worker_data.
                     xpath = kPH .s(xpath, xpath .IndexOf("/Response_Data/") + 15);
                     string[] parts = GZ .Uk(xpath, '/');
                     if (parts .Length > 0 && !names .ContainsKey(parts[0]))
                     {
                        names .d(parts[0] .ToLower(), "") ;
                     } 
                     if (parts .Length > 1 && !names .ContainsKey(parts[1]))
                     {
                        names .d(parts[1] .ToLower(), "") ;
                     } 
                  }
                  break;
               } 
               if (item is Cmb)
               {
                  this .CollectGroupNames((Cmb)item, names, columnLookup) ;
                  continue;
               } 
               if (item is CmO && !(item is CaZ))
               {
                  this .AddColumnName((CmO)item, names, columnLookup) ;
               } 
            }
         }
         finally
         {
            if (items != null)
            {
               items .Dispose() ;
            } 
         }
      } 

      /// <summary>
      /// Recurses through nested Cmb groups to any depth and adds each non-CaZ CmO it finds through
      /// AddColumnName. Other item kinds are ignored.
      /// </summary>
      private void CollectGroupNames(Cmb group, kkn<string, string> names, PR columnLookup)
      {
         CvR<CmT> items = group .b() .K() ;
         try
         {
            while (items .MoveNext())
            {
               CmT item = items .Current;
               if (item is Cmb)
               {
                  this .CollectGroupNames((Cmb)item, names, columnLookup) ;
               } 
               else if (item is CmO && !(item is CaZ))
               {
                  this .AddColumnName((CmO)item, names, columnLookup) ;
               } 
            }
         }
         finally
         {
            if (items != null)
            {
               items .Dispose() ;
            } 
         }
      } 

      /// <summary>
      /// A name already present is skipped along with its path segments. A name that columnLookup.G
      /// cannot find adds only itself, without segments.
      /// </summary>
      private void AddColumnName(CmO column, kkn<string, string> names, PR columnLookup)
      {
         if (!names .ContainsKey(column .RS() .ToLower()))
         {
            names .d(column .RS() .ToLower(), "") ;
            CPv definition = columnLookup .G(column .RS());
            if (definition != null)
            {
               string xpath = definition .SF("other:xpath");
               xpath = kPH .s(xpath, xpath .IndexOf("/Response_Data/") + 15);
               string[] parts = GZ .Uk(xpath, '/');
               if (parts .Length > 0 && !names .ContainsKey(parts[0]))
               {
                  names .d(parts[0] .ToLower(), "") ;
               } 
               if (parts .Length > 1 && !names .ContainsKey(parts[1]))
               {
                  names .d(parts[1] .ToLower(), "") ;
               } 
            } 
         } 
      } 

      /// <summary>
      /// This and the following callbacks up to V(int, long, int, byte[]) have empty bodies, so
      /// calls to them have no effect.
      /// </summary>
      public void M(int code, string message)
      {
      } 

      public void g(string name, int code, string value)
      {
      } 

      public void C(int code, string message)
      {
      } 

      public void C(int code)
      {
      } 

      public void y(int code, string message)
      {
      } 

      public void h(string name, string value)
      {
      } 

      public void T(int code, string name, string value)
      {
      } 

      public void N(string text, bool[] flags)
      {
      } 

      public void V(byte[] data, string first, string second, string third, bool[] flags)
      {
      } 

      public void y(string text)
      {
      } 

      public void V(string first, string second, string third, string fourth, string fifth, bool flag)
      {
      } 

      public void h(int code)
      {
      } 

      public void P(string name, int code, string value)
      {
      } 

      /// <summary>
      /// Only chunks with kind 1 are written to responseStream, and only until the first failure.
      /// That exception is kept in transferError, and every later chunk is dropped.
      /// </summary>
      public void V(int kind, long position, int length, byte[] data)
      {
         if (transferError == null && kind == 1)
         {
            try
            {
               responseStream .D(data, 0, data .Length) ;
            } 
            catch (Exception ex)
            {
               transferError = ex;
            } 
         } 
      } 

      /// <summary>
      /// Forwards character data to the reader set up in gx. This call requires gx to have assigned
      /// responseReader first.
      /// </summary>
      public void C(char[] buffer, int offset, int length)
      {
         this .responseReader .R(buffer, offset, length) ;
      } 

      /// <summary>
      /// These fields are assigned in gx and used by the callbacks V and C. transferError carries a
      /// write failure from V back to the end of gx.
      /// </summary>
      private dfk responseReader = null;
      private Gs responseStream = null;
      private Exception transferError = null;
   }

}
