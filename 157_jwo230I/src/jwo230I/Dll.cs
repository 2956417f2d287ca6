/*
 * Runs a query by turning table metadata and the query's predicates into a SOAP envelope, posting
 * it, and feeding the response to a row parser. xw resolves the table and its columns and picks
 * the filter, group and criteria children of the request class. It then builds those sections,
 * configures the DjI parser and sends the request. Response bytes arrive through
 * A(int,long,int,byte[]), which hands them to writer and stores any failure in ex so that xw can
 * rethrow it after the post returns. Characters go to the parser through um(char[],int,int), and
 * uT later reads the predicate and enum-parent lists that xw filled, so xw must run first.
 */
using System;
using EvdeFen.ODBCm;
using zCA12O;

namespace jwo230I {
  /// <summary>
  /// The Dll class runs SQL queries as Workday SOAP requests.
  /// </summary>
  class Dll : DUS, bP, fR, fo, YT, Yj {
    /// <summary>
    /// Receives the raw response bytes.
    /// </summary>
    private HD writer;

    /// <summary>
    /// Parses the SOAP response into rows.
    /// </summary>
    private DjI SaxHandler;

    /// <summary>
    /// Contains the exception encountered during the web call.
    /// </summary>
    private Exception ex;

    /// <summary>
    /// Distinct predicate columns and the values paired with them.
    /// </summary>
    private Egx<string> predicateColumnNames, predicateColumnValues;

    /// <summary>
    /// Handles the row index column when paging.
    /// </summary>
    private DUK _idIndexColumnHandle;

    /// <summary>
    /// Columns flagged with other:enumattrparent.
    /// </summary>
    private Egx<string> enumParentColumns;

    /// <summary>
    /// Returns an empty string and reads no state.
    /// </summary>
    public string PB( )
    {
      string groovyHackyString = "";
      return groovyHackyString;
    }



    /// <summary>
    /// Executes an SOAP command.
    /// </summary>
    /// <param name="command">The command object representing the query to execute.</param>
    public void xw( fbM command )
    {
      this.jw(command);
      // The command's "query" entry must be an EUj; any other type fails this cast with
      // InvalidCastException before anything is sent.
      EUj queryStructure = (EUj)(command.dZ("query"));
      ENq objectName = queryStructure.f().cj();
      string tableName = objectName.C();

      fIq[] tableArray = null;

      try
      {
        // Any exception from the table lookup is replaced by whatever DND.D builds from it, so
        // callers do not see the raw lookup exception.
        tableArray = base.A.iL(base.A.Ao(), tableName, queryStructure.f().M());
      }
      catch (Exception ex)
      {
        throw DND.D(ex);
      }

      // An empty lookup result stops execution with an error naming the query's object. When
      // several tables match, only the first one is used.
      if (tableArray.Length == 0)
      {
        throw DND.H("Could not find table: {0}", new string[1]{objectName.X()});
      }
      else
      { //Found the table.
        fIq table = tableArray[0];

        // tableName is replaced by the matched table's own k() value, and later calls use that
        // value to load classes and to pick the endpoint.
        tableName = table.k();

        this.t(tableName);

        // top only affects the filter's Count element, which is written just when top is neither
        // 100 nor overridden by a count predicate.
        int top = l(table.n());
        Ezf[] columns = null;
        try
        {
          columns = base.A.ic(table.t(), table.k(), table.n());
        }
        catch (Exception ex)
        {
          throw DND.D(ex);
        }
        KI columnDescriptors = new KI(columns);
        string apiVersion = this.H();

        fgH<string, DMI> loadedClassesLookup = Dlz.V(this.f(tableName));
        DMI requestClassDescription = null;
        DME responseClassDescription = null;
        DfS<DMD> availableEnums = null;

        string requestStructureName = table.Lr("other:requesttype");
        string responseStructureName = table.Lr("other:responsetype");

        // The request class is looked up by the stored request type name. The response name gets
        // the service namespace URN as a prefix. A response entry that is not a DME fails the
        // cast, while a missing entry yields null and is caught by the next check.
        requestClassDescription = loadedClassesLookup.t(requestStructureName);
        responseClassDescription = (DME)(object)(loadedClassesLookup.t("urn:com.workday/bsvc:"+responseStructureName));

        // Both descriptions are needed to build the envelope and to collect the response paths, so
        // either one missing ends execution with an error naming the object.
        bool BStraversal = requestClassDescription != null && responseClassDescription != null;
        if (!BStraversal)
        {
          throw DND.H("Unable to find appropriate request for table: [{0}]", new string[1]{objectName.X()});
        }

        // pageNumber comes from the command's "rows@next" value. When it is set, it fills the Page
        // element, and in point-in-time mode it ends xw before anything is posted.
        string pageNumber = command.dT("rows@next");
        string xpath = "/Envelope/Body/"+table.Lr("other:xpath");
        string filteredGroupName = null;
        string targetedFields = table.Lr("other:childxpath");
        bool hasResponseRoot = Hw.Hs(table.Lr("other:isresponseroot"), true);

        // idIndex becomes the first column for which Hw.Fe of its other:xpath is false, and it
        // stays -1 when no column qualifies. It is read only in the point-in-time branch, which
        // therefore needs such a column.
        int idIndex = -1;
        int i = 0;
        while (i < columns.Length)
        {
          if (!Hw.Fe(columns[i].Lr("other:xpath")))
          {
            idIndex = i;
            break;
          }
          i++;
        }

        // With a child xpath, the table xpath moves to filteredGroupName and the child path
        // becomes the row path. For example, xpath "R/D" and child "R/D/C" give rows at
        // "/Envelope/Body/R/D/C" and a group at "/Envelope/Body/R/D", and both are registered as
        // row paths later.
        if (targetedFields != null) { filteredGroupName = xpath; xpath = "/Envelope/Body/" + targetedFields; }

        // This flag goes to BuildIncludes and WriteIncludeFlags, where together with a false
        // result it causes Q(0) to be called on the built text.
        bool respReqTypeProvided = Hw.Fe(targetedFields);

        DMI responseFilterClassInstance = null;
        DMI responseGroupClassInstance = null;
        DMI requestCriteriaClassInstance = null;

        // Read the elements of the request structure.
        if (requestClassDescription.N is DME)
        {
          // The filter and group children are matched by exact name, the criteria child by the
          // prefix "Request_Criteria". When several children match one role the last wins, and if
          // N is not a DME all three stay null.
          foreach (DMI T in ((DME)requestClassDescription.N).D)
          {
            if (T.d.Equals("Response_Filter"))
            {
              responseFilterClassInstance = T;
            }
            else if (T.d.Equals("Response_Group"))
            {
              responseGroupClassInstance = T;
            } else if (T.d.StartsWith("Request_Criteria"))
            {
              requestCriteriaClassInstance = T;
            }
          }
        }

        // Get the Workday object's structure information.
        fgH<string, Ezf> odbcAttributeLookup = DUS.S(table, columns);
        fgH<string, Ezf> odbcTargetEnumeratedValue = DUS.C(table, columns);
        // The same Dlj instance derives the predicate ranges, the criteria elements text, the
        // satisfied flag and the criteria body. Note that availableEnums is still null when it is
        // passed in.
        Dlj sharedHouseCleaningCrew = new Dlj(columnDescriptors, odbcAttributeLookup,  odbcTargetEnumeratedValue);

        Egx<Dlx> gqlPredicateRanges = sharedHouseCleaningCrew.t(queryStructure.f());

        string criteriaElements = sharedHouseCleaningCrew.H(table, loadedClassesLookup, availableEnums, gqlPredicateRanges);

        // Despite its name, this holds the value of a "count" predicate. A non-empty value
        // switches on point-in-time mode, which means Count 1, no paging handle and a
        // Total_Results mapping instead of column mappings.
        string asOfEntryDateTimeString = GetCountValue(queryStructure.f().cT());

        bool hasPointInTime = !Hw.Fe(asOfEntryDateTimeString);

        // Create the API request.
        DDv requestBuilder = new DDv();

        // If the request is based on a response_filter, add the filter components.
        if (responseFilterClassInstance != null)
        {
          // The filter section exists only when the request class has a Response_Filter child, and
          // its opening and closing pieces are both built from that child's name.
          requestBuilder.Kh("").Kh(responseFilterClassInstance.d).Kh(">\r\n");

          ww yyMMddHHssZZ = ww.M();

          // ww.e("") replaces ww.M() unless Hw.Fe holds for both the HTTPTestFile and the
          // GenerateHTTPTestFile settings.
          if (!(Hw.Fe(base.A.AP("HTTPTestFile")) && Hw.Fe(base.A.AP("GenerateHTTPTestFile"))))
          {
            yyMMddHHssZZ = ww.e("");
          }

          yyMMddHHssZZ.M(2);

          // Each field call gets the negation of that field's current reading, plus one for the
          // first two. A field reading 17 therefore gets -16 or -17.
          yyMMddHHssZZ.n(-yyMMddHHssZZ.IA() + 1);
          yyMMddHHssZZ.f(-yyMMddHHssZZ.Ix() + 1);
          yyMMddHHssZZ.Q(-yyMMddHHssZZ.Iu());
          yyMMddHHssZZ.X(-yyMMddHHssZZ.IF());
          yyMMddHHssZZ.k(-yyMMddHHssZZ.Iw());
          yyMMddHHssZZ.H(-yyMMddHHssZZ.IM());

          // The same adjusted value feeds both date elements, once with the "yyyy-MM-dd" pattern
          // and once with the empty pattern.
          requestBuilder.Kh("        <bsvc:As_Of_Effective_Date>").Kh(yyMMddHHssZZ.@is("yyyy-MM-dd")).Kh("</bsvc:As_Of_Effective_Date>\r\n");

          requestBuilder.Kh("        <bsvc:As_Of_Entry_DateTime>").Kh(yyMMddHHssZZ.@is("")).Kh("</bsvc:As_Of_Entry_DateTime>\r\n");

          if (!Hw.Fe(pageNumber))
          {
            requestBuilder.Kh("        <bsvc:Page>").Kh(pageNumber).Kh("</bsvc:Page>\r\n");
          }

          // Point-in-time mode always asks for Count 1. Otherwise top 50 yields Count 50, while
          // top 100 writes no Count element at all.
          if (hasPointInTime)
          {
            requestBuilder.Kh("        <bsvc:Count>1</bsvc:Count>\r\n");
          }
          else
          {
            if (top != 100)
            {
              requestBuilder.Kh("        <bsvc:Count>").Kh(top).Kh("</bsvc:Count>\r\n");
            }
          }
          requestBuilder.Kh("").Kh(responseFilterClassInstance.d).Kh(">\r\n");
        }

        // willReport gathers lower-cased column names and xpath segments the query touches. Only
        // its keys are read, by WriteIncludeFlags, so it must be filled before BuildIncludes runs.
        fgH<string, string> willReport = new fgH<string, string>();
        this.CollectReferencedColumns(columns, new KI(columns), willReport, queryStructure.f().cT());

        // If the request is based on a response_group, add the group components.
        DDv responseReqType = new DDv();

        DDv otherReq = new DDv();

        // A "ResponseGroup" value taken from the query's cw() list is written as it stands into
        // the group section, and the settings checks below are skipped.
        string responseGroupProvidedIncludes = lP.tj(queryStructure.f().cw(), "ResponseGroup");
        string decision = base.A.AP("UseDefaultIncludes");
        bool ignoreDefaultIncludes = false;
        // includes starts as the table's hard-coded Include/Exclude text. When that is empty, the
        // flags are generated from the response schema instead.
        string includes = GetHardcodedIncludes(table.n(), "      ");

        // Collect the distinct predicate columns and their values.
        this.predicateColumnNames = new Egx<string>();
        this.predicateColumnValues = new Egx<string>();
      // The distinct predicate columns are gathered here: ranges with A set are skipped and only
      // the first value per column is kept. Ranges (X=1),(X=2),(Y=3) give names [X,Y] and values
      // [1,3], two parallel lists that uT reads index by index.
      if (gqlPredicateRanges != null)
      {
        Dfl<Dlx> R = gqlPredicateRanges.I();
        try
        {
          while (R.MoveNext())
          {
            Dlx K = R.Current;
            if (K.A) continue;
            if (this.predicateColumnNames.Contains(K.V)) continue;
            this.predicateColumnNames.Add(K.V);
            this.predicateColumnValues.Add(K.B);
          }
        }
        finally {
        if(R != null)
            ((IDisposable)R).Dispose();
        }
      }
        // The settings checks run only without a query-supplied group. When hasResponseRoot holds,
        // a UseDefaultIncludes of "*", or a list where Hw.HY matches the table, drops every
        // include section. Otherwise an IgnoreHardcodedIncludes of "*", or a list naming the
        // table, empties includes so that generated flags are used.
        if (Hw.Fe(responseGroupProvidedIncludes))
        {
          if (hasResponseRoot)
          {
            if ("*".Equals(decision))
            {
              ignoreDefaultIncludes = true;
            }
            else if (!Hw.Fe(decision))
            {
              string[] includes1 = Hw.Ic(decision, true);
              foreach (string I in includes1) {
                if (Hw.HY(I, table.n()))
                {
                  ignoreDefaultIncludes = true;
                  break;
                }
              }
            }
          }
          if (!ignoreDefaultIncludes)
          {
            string overrideIncludes = base.A.AP("IgnoreHardcodedIncludes");
            if ("*".Equals(overrideIncludes))
            {
              includes = "";
            }
            else if (!Hw.Fe(overrideIncludes))
            {
              string[] includes2 = Hw.Ic(overrideIncludes, true);
              foreach (string II in includes2) {
                if (Hw.HY(II, table.n()))
                {
                  includes = "";
                  break;
                }
              }
            }
          }
        }

        bool otherReqSatisfied = false;
        // When Dlj reports the criteria satisfied and a criteria child exists, the criteria
        // section is opened here and filled using the PreferredDateFormats and
        // ConvertDateTimeToGMT settings.
        otherReqSatisfied = sharedHouseCleaningCrew.R(gqlPredicateRanges);
        if (requestCriteriaClassInstance != null)
        {
          if ((otherReqSatisfied))
          {
            otherReq.Kh("").Kh(requestCriteriaClassInstance.d).Kh(">\r\n");

            string preferredDateFormats = base.A.AP("PreferredDateFormats");
            bool convertDateTimeToGMT = Hw.Hs(base.A.AP("ConvertDateTimeToGMT"), false);
            otherReq.Kh(sharedHouseCleaningCrew.t(gqlPredicateRanges, preferredDateFormats, convertDateTimeToGMT));
          }
        }
        // The Response_Group child takes precedence. The criteria child carries includes only when
        // the request has no group child.
        if (!ignoreDefaultIncludes)
        {
          if (responseGroupClassInstance != null)
          {
            responseReqType.Kh("").Kh(responseGroupClassInstance.d).Kh(">\r\n");
            if (!Hw.Fe(responseGroupProvidedIncludes))
            {
              responseReqType.Kh(responseGroupProvidedIncludes);
            }
            else if(Hw.Fe(includes))
            {
              responseReqType.Kh (BuildIncludes("      ", responseGroupClassInstance, hasResponseRoot, xpath, responseClassDescription, willReport, columnDescriptors, respReqTypeProvided));
            } else
            {
              responseReqType.Kh(includes);
            }
            responseReqType.Kh("").Kh(responseGroupClassInstance.d).Kh(">\r\n");
          }
          else if (requestCriteriaClassInstance != null)
          {
            // The criteria section is opened here only if the satisfied branch above did not
            // already open it.
            if(!(otherReqSatisfied))
            {
              otherReq.Kh("").Kh(requestCriteriaClassInstance.d).Kh(">\r\n");
            }
            bool includeDone = false;
            if (Hw.Fe(includes))
            {
              // The search takes the first child of the criteria type whose own children have a
              // name starting with Include or Exclude. Flags are then built inside that child with
              // deeper padding, and the search stops there.
              bool foundNestedIncludes = false;
              DME criteriaClass = (DME)requestCriteriaClassInstance.N;
              for (int di = 0; di < criteriaClass.D.H(); ++di)
              {
                DMI currentClass = criteriaClass.D.S(di);
                if (!(currentClass.N is DME))
                    continue;
                for (int j = 0; j < ((DME)currentClass.N).D.H(); ++j)
                {
                  if ( ( ((DME)currentClass.N).D.S(j).d.StartsWith("Include") )
                    || ( ((DME)currentClass.N).D.S(j).d.StartsWith("Exclude") )
                  )
                  {
                    foundNestedIncludes = true;
                    includeDone = true;
                    break;

                  }
                }
                if (foundNestedIncludes)
                {
                  otherReq.Kh("").Kh(currentClass.d).Kh(">\r\n");
                  otherReq.Kh(BuildIncludes("        ", currentClass, hasResponseRoot, xpath, responseClassDescription, willReport, columnDescriptors, respReqTypeProvided));
                  otherReq.Kh("").Kh(currentClass.d).Kh(">\r\n");
                  break;
                }
              }
            } else
            {
              otherReq.Kh(includes);
              includeDone = true;
            }
            // otherReq.Q(0) is called only when no criteria body was added, no includes were
            // written, and Hw.Hf(requestCriteriaClassInstance.Q, "0") holds.
            if (!(otherReqSatisfied || includeDone || !Hw.Hf(requestCriteriaClassInstance.Q, "0")))
              otherReq.Q(0);

          }
        }
        // Only the criteria branches add to otherReq, so requestCriteriaClassInstance is non-null
        // whenever this closing piece is written.
        if (otherReq.b() > 0) // we actually found some
        {
          otherReq.Kh("").Kh(requestCriteriaClassInstance.d).Kh(">\r\n");
        }

        // The scheme decides how credentials travel. With "basic", DUS.U adds user, password and
        // tenant to the envelope; any other scheme sends a bearer token header instead.
        string securityScheme = DUq.U((oI)base.A);
        // credentials check
        DDv drivingGoodForSafety = new DDv();
        drivingGoodForSafety.Kh("<soapenv:Envelope xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"" + " xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:bsvc=\"urn:com.workday/bsvc\">\r\n");
        if (Hw.HY(securityScheme, "basic" ) ) {
          drivingGoodForSafety.Kh(DUS.U(base.A.AP("user"), base.A.AP("password"), base.A.AP("Tenant")));
        }

        drivingGoodForSafety.Kh("  <soapenv:Body>\r\n");
        // The sections follow a fixed order inside the request element: criteria elements, the
        // criteria section, the filter, the group, and then the closing piece built from the
        // request name.
        drivingGoodForSafety.Kh("").Kh(requestClassDescription.d).Kh(" bsvc:version=\"").Kh(apiVersion).Kh("\">\r\n");

        if (!Hw.Fe(criteriaElements))
        {
          drivingGoodForSafety.Kh(criteriaElements);
        }

        drivingGoodForSafety.Kh(otherReq);

        drivingGoodForSafety.Kh(requestBuilder);

        drivingGoodForSafety.Kh(responseReqType);

        drivingGoodForSafety.Kh("").Kh(requestClassDescription.d).Kh(">\r\n");

        drivingGoodForSafety.Kh("  </soapenv:Body>\r\n");
        drivingGoodForSafety.Kh("</soapenv:Envelope>\r\n");

        // Prepare to retrieve the data.
        this.writer = new HD(4096, "utf-8", null, (YT)this);
        // The parser's second argument is true only outside point-in-time mode.
        this.SaxHandler = new DjI(command, hasPointInTime == false);

        // The paging handle is built only outside point-in-time mode and when DUq.e allows it,
        // keyed on "RowID" if the table has that column and on null otherwise. Once it exists, uT
        // leaves row completion to it.
        if ((!hasPointInTime) && (DUq.e((oI)base.A)))
        {
          string gqlExp_idTop = null;
          if (((Mo<Ezf>)columnDescriptors).f("RowID"))
          {
            gqlExp_idTop = "RowID";
          }
          this._idIndexColumnHandle = new DUK(gqlExp_idTop, "IDIndex", DUq.t(base.A));
        }

        Egx<string> rowXPaths = new Egx<string>();
        DfU stringsSkippedOnWrite = new DfU();

        DfU aggregateFieldsParserMap = new DfU();

        this.enumParentColumns = new Egx<string>();

        if (hasPointInTime)
        {
          if (!Hw.Fe(pageNumber))
          {
            // A point-in-time query with a page number returns here without posting, after writer
            // and SaxHandler have already been replaced.
            return;
          }
          // Read the total count from the Response_Results element.
          string guessXPath = columns[idIndex].Lr("other:xpath");
          // The Total_Results path is built from the first xpath column's text spanning index 0 to
          // just past its first slash. If there is no slash, IndexOf gives -1 and the end index is
          // 0.
          stringsSkippedOnWrite.g("/Envelope/Body/" + DDE.M(guessXPath, 0, guessXPath.IndexOf('/') + 1) + "Response_Results/Total_Results", asOfEntryDateTimeString);
          rowXPaths.Add("/Envelope/Body/" + DDE.M(guessXPath, 0, guessXPath.IndexOf('/') + 1) + "Response_Results");
          this.SaxHandler.iP(rowXPaths);
        }
        else
        {
          rowXPaths.Add(xpath);

          if (filteredGroupName != null)
          {
            rowXPaths.Add(filteredGroupName);
          }

          this.SaxHandler.iP(rowXPaths);
          // Criteria columns are not parsed from the response. Every other column maps its full
          // path to its lower-cased name, going into the aggregate map when other:aggregatetype is
          // set and into the plain map otherwise.
          foreach (Ezf K in columns)
          {
            if (Hw.Hs(K.Lr("other:iscriteria"), false))
            {
              continue;
            }
            string tP = K.Lr("other:xpath");
            string helpOutIfXsdDecimalAggregate = K.Lr("other:aggregatetype");
            string xPath = "/Envelope/Body/" + tP;
            if (!Hw.Fe(helpOutIfXsdDecimalAggregate))
            {
              aggregateFieldsParserMap.g(xPath, K.e().ToLower());
            }
            else
            {
              stringsSkippedOnWrite.g(xPath, K.e().ToLower());
            }

            if (Hw.Hs(K.Lr("other:enumattrparent"), false)){
              this.enumParentColumns.Add(K.e().ToLower());
            }

            string myExpandGroup = K.Lr("other:expandgroup");
            if (_idIndexColumnHandle != null && !Hw.Fe(myExpandGroup))
            {
              this._idIndexColumnHandle.g(K.e(), myExpandGroup);
            }
          }
        }
        // The parser is configured before the post because the response callbacks feed it while
        // the post is in progress.
        this.SaxHandler.V(false);
        this.SaxHandler.iF(stringsSkippedOnWrite);
        this.SaxHandler.iL(aggregateFieldsParserMap);
        this.SaxHandler.k("root");
        this.SaxHandler.W(true);

        // Report continuation points.
        this.SaxHandler.U((Yj)this);

        // "wsse:Password" is listed under "sensitiveurlparams" on Y, because basic credentials are
        // carried inside the envelope.
        this.Y.vL("sensitiveurlparams", "wsse:Password");

        Dc requestInfo = new Dc(this.Y, lP.OD( command ));
        requestInfo.Fs("text/xml");
        requestInfo.Fq(true);
        if (!(Hw.HY(securityScheme, "basic")))
        {
          // take the token in oauthaccesstoken
          requestInfo.V ("Bearer " + base.A.AP("oauthaccesstoken"));
        }
        string thatWhichPatiently = J(tableName);
        requestInfo.tR(thatWhichPatiently);
        // Post the SOAP envelope.
        DE httpWebReq = new DE(requestInfo);
        httpWebReq.I(drivingGoodForSafety.ToString());
        // Registering this object as the fR callback routes the response to A(int,long,int,byte[])
        // and um(char[],int,int).
        httpWebReq.C((fR)this);

        try
        {
          httpWebReq.O("POST");
        }
        catch (Exception ex)
        {
          // Only errors whose text contains "is not a valid ID value for type" become EvT; every
          // other failure goes through DND.D. X() is called on both paths.
          string errMessage = Hw.ta(ex);
          if (errMessage.Contains("is not a valid ID value for type")) {
            throw new EvT(errMessage);
          }
          throw DND.D(ex);
        }
        finally
        {
          httpWebReq.X();
        }

        // Check for exceptions in handling the response.
        if (this.ex != null)
        {
          throw DND.D(this.ex);
        }
      }
    }

    /// <summary>
    /// Pulls out the value of the count predicate.
    /// </summary>
    /// <param name="filter">The query elements to search.</param>
    private static string GetCountValue(ERx<ERN> filter)
    {
      // Only top-level items are scanned. The first EcR whose X() matches "count" under Hw.HY
      // supplies R(), and null is returned when there is none.
      string countValue = null;
      ERR<ERN> items = filter.J();
      try
      {
        while (items.MoveNext())
        {
          ERN E = items.Current;
          if ((E is EcR) && Hw.HY(E.X(), "count"))
          {
            countValue = E.R();
            break;
          }
        }
      }
      finally
      {
        if (items != null)
          ((IDisposable)items).Dispose();
      }
      return countValue;
    }
    /// <summary>
    /// Builds the hardcoded Include and Exclude elements for a table.
    /// </summary>
    /// <param name="sjfd">The table name.</param>
    /// <param name="pad">The indentation of each element.</param>
    private static string GetHardcodedIncludes(string sjfd, string pad)
    {
      // Tables missing from DlM.H give an empty string. Otherwise each entry that Hw.Ic returns is
      // marked true when it starts with "Include" and false otherwise.
      DDv mango = new DDv();
      if (DlM.H.ContainsKey(sjfd))
      {
        string[] boo = Hw.Ic(DlM.H.t(sjfd), true);
        foreach (string Q in boo)
        {
          mango.Kh(pad).Kh("").Kh(Q).Kh(">");
          if (Q.StartsWith("Include")) {
            mango.Kh("true");
          }
          else
          {
            mango.Kh("false");
          }
          mango.Kh("").Kh(Q).Kh(">\r\n");
        }
      }
      return mango.ToString();
    }

    /// <summary>
    /// Determines the Xpath of the Reference elements.
    /// </summary>
    /// <param name="classDesc">The DME object that describes a Reference complexType.</param>
    /// <param name="descXpath">The Xpath of the DME object in the SOAP response.</param>
    /// <param name="fxpaths">The set of Xpath arrays.</param>
    private void CollectClassXPaths(DME classDesc, DDv descXpath, Egx<string> fxpaths)
    {
      // Children whose K is "unbounded" add their path to fxpaths. If any did, only non-unbounded
      // _Data children are followed, through the single-element variant; if none did, every _Data
      // child of DME type is followed by full recursion. Q is passed the value b() gave on entry
      // after each child.
      int len = descXpath.b();
      bool isList = false;
      foreach (DMI l in classDesc.D)
      {
        if (l.K.Equals("unbounded"))
        {
          descXpath.Kh("/").Kh(l.d);
          fxpaths.Add(descXpath.ToString());
          descXpath.Q(len);
          isList = true;
        }
      }
      if (!isList)
      {
        foreach (DMI l in classDesc.D)
        {
          if (l.d.EndsWith("_Data") && (l.N is DME))
          {
            descXpath.Kh("/").Kh(l.d);
            this.CollectClassXPaths((DME)(l.N), descXpath, fxpaths);
            descXpath.Q(len);
          }
        }
      }
      else
      {
        foreach (DMI l in classDesc.D)
        {
          if (l.d.EndsWith("_Data") && (l.N is DME) && (!l.K.Equals("unbounded")) )
          {
            descXpath.Kh("/").Kh(l.d);
            this.CollectSingleElementXPaths((DME)(l.N), descXpath, fxpaths);
            descXpath.Q(len);
          }
        }
      }
    }

    /// <summary>
    /// A variant of CollectClassXPaths that works on complexTypes with one element.
    /// </summary>
    /// <param name="classDesc">The DME object that describes a Reference complexType.</param>
    /// <param name="descXpath">The Xpath of the DME object in the SOAP response.</param>
    /// <param name="fxpaths">The set of Xpath arrays.</param>
    private void CollectSingleElementXPaths(DME classDesc, DDv descXpath, Egx<string> fxpaths)
    {
      // Types with more than one child, or none, end the descent without adding a path.
      int len = descXpath.b();
      if (classDesc.D.H() == 1)
      {
        DMI l = classDesc.D.S(0);
        if (l.K.Equals("unbounded"))
        {
          descXpath.Kh("/").Kh(l.d);
          fxpaths.Add(descXpath.ToString());
          descXpath.Q(len);
        }
        else if (l.N is DME)
        {
          descXpath.Kh("/").Kh(l.d);
          this.CollectSingleElementXPaths((DME)(l.N), descXpath, fxpaths);
          descXpath.Q(len);
        }
      }
    }

    /// <summary>
    /// Builds the Include and Exclude elements of a request element.
    /// </summary>
    /// <param name="pad">The indentation of each element.</param>
    /// <param name="responseFilter">The request element holding the flags.</param>
    /// <param name="hasResponseRoot">Whether the table's xpath starts at the response root.</param>
    /// <param name="xpath">The Xpath of the rows.</param>
    /// <param name="classDesc">The DME object that describes the response.</param>
    /// <param name="glean">The columns referenced by the query.</param>
    /// <param name="columnDescriptors">Describes the columns.</param>
    /// <param name="respReqTypeProvided">Whether the table has no child xpath.</param>
    private string BuildIncludes(string pad, DMI responseFilter, bool hasResponseRoot, string xpath, DME classDesc, fgH<string, string> glean, KI columnDescriptors, bool respReqTypeProvided)
    {
      // Two modes fill xpathTerms. Without a response root, the terms come from the row xpath
      // alone and are written greedily. With a root, they come from every list path under
      // classDesc and are written non-greedily. In both modes only segments ending in _Data after
      // Response_Data count, the first kept whole and later ones cut at "_Data".
      Egx<string> fxpaths = new Egx<string>();
      DDv birdsIdentification = new DDv();

      bool completed = false;
      Egx<string> xpathTerms = new Egx<string>();
      if (!hasResponseRoot)
      {
        string[] segments = Hw.gA(xpath, true, "/");
        bool skip = false;
        foreach (String segment in segments) {
          if (skip && segment.EndsWith("_Data"))
          {
            if (xpathTerms.cE() == 0)
              xpathTerms.Add(segment);
            else
              xpathTerms.Add(DDE.M(segment, 0, segment.IndexOf("_Data")));
          }
          if (segment.Equals("Response_Data"))
            skip = true;
        }
        // A greedy pass that selects nothing, when respReqTypeProvided is set, triggers Q(0) and
        // then a non-greedy pass at the end.
        completed = WriteIncludeFlags(responseFilter, birdsIdentification, xpathTerms, pad, true, glean, columnDescriptors, respReqTypeProvided);
        if ((!completed) && (respReqTypeProvided))
          birdsIdentification.Q(0);
      }
      else
      {
        // build the xpaths
        DDv squirreledAway = new DDv();
        squirreledAway.Kh(xpath);
        this.CollectClassXPaths(classDesc, squirreledAway, fxpaths);

        Dfl<string> paths = fxpaths.I();
        try
        {
          while (paths.MoveNext())
          {
            string path = paths.Current;
            string[] segments = Hw.gA(path, true, "/");
            {
              bool skip = false;
              int ctr = 0;
              foreach (String segment in segments) {
                if (skip && segment.EndsWith("_Data"))
                {
                  if (ctr == 0)
                  {
                    if (!xpathTerms.Contains(segment))
                      xpathTerms.Add(segment);
                  }
                  else
                  {
                    string strLookaheadResult = DDE.M(segment, 0, segment.IndexOf("_Data"));
                    if (!xpathTerms.Contains(strLookaheadResult))
                      xpathTerms.Add(strLookaheadResult);
                  }
                  ++ctr;
                }
                if (segment.Equals("Response_Data"))
                  skip = true;
              }
            }
          }
        }
        finally {
        if(paths != null)
            ((IDisposable)paths).Dispose();
        }
      }

      // In the response-root mode completed stays false, so flags are written only when
      // respReqTypeProvided is set, and otherwise the result comes back empty.
      if ((!completed) && (respReqTypeProvided))
        WriteIncludeFlags(responseFilter, birdsIdentification, xpathTerms, pad, false, glean, columnDescriptors, respReqTypeProvided);

      string retVal = birdsIdentification.ToString();
      return retVal;
    }

    private bool WriteIncludeFlags(DMI respFilter, DDv agencyLikeInterpretation, Egx<string> xPaths, string pad, bool greedysort, fgH<string, string> glean, KI columnDescriptors, bool respReqTypeProvided)
    {
      // nested records whether any flag was counted as selecting data. The greedy defaults and the
      // non-greedy unselected cases leave it unchanged.
      bool nested = false;
      // Write the Reference Include objects.
      foreach (DMI T in ((DME)respFilter.N).D)
      {
        agencyLikeInterpretation.Kh(pad).Kh("").Kh(T.d).Kh(">");
        string columnToHandleBuck = T.d;
        // The column name starts at IndexOf('_')+1. For "Include_Personal_Data" that is 8, past
        // "Include_".
        columnToHandleBuck = DDE.vj(columnToHandleBuck, columnToHandleBuck.IndexOf('_') + 1);
        if (T.d.Equals("Include_Reference"))
        {
          agencyLikeInterpretation.Kh("true");
          nested = true;
        }
        else
        {
          bool takenCareOf = false;
          bool knownColumn = glean.ContainsKey(columnToHandleBuck.ToLower());
          bool hasAny = ((Mo<Ezf>)columnDescriptors).f(columnToHandleBuck);
          Dfl<string> terms = xPaths.I();
          try
          {
            while (terms.MoveNext())
            {
              string xp_fx_term = terms.Current;
              // The first matching term decides the value. Include_ is true, and Exclude_ false,
              // when greedysort is set or willReport knows the column, and the values are reversed
              // otherwise.
              if (T.d.StartsWith("Include_"+xp_fx_term))
              {
                if (greedysort || knownColumn)
                {
                  agencyLikeInterpretation.Kh("true");
                  nested = true;
                }
                else
                {
                  agencyLikeInterpretation.Kh("false");
                }
                takenCareOf = true;
                break;
              }
              if (T.d.StartsWith("Exclude_"+xp_fx_term)) {
                if (greedysort || knownColumn)
                {
                  agencyLikeInterpretation.Kh("false");
                  nested = true;
                }
                else
                {
                  agencyLikeInterpretation.Kh("true");
                }
                takenCareOf = true;
                break;
              }
            }
          }
          finally
          {
            if (terms != null)
              ((IDisposable)terms).Dispose();
          }
          // An unmatched Include_ is true when the column is both referenced and described.
          // Otherwise it is false in greedy mode and true in non-greedy mode.
          if ((!takenCareOf) && (T.d.StartsWith("Include_")))
          {
            if ((knownColumn) && (hasAny))
            {
              agencyLikeInterpretation.Kh("true");
              nested = true;
            }
            else
            {
              if (greedysort)
              {
                agencyLikeInterpretation.Kh("false");
              }
              else
              {
                agencyLikeInterpretation.Kh("true");
                nested = true;
              }
            }
          }
          else
          {
            if (!(takenCareOf))
            {
              // An unmatched Exclude or other element is false when the column is described but
              // not referenced. Otherwise it is true in greedy mode and false in non-greedy mode.
              if ((!knownColumn) && (hasAny))
              {
                agencyLikeInterpretation.Kh("false");
                nested = true;
              }
              else
              {
                if (greedysort)
                {
                  agencyLikeInterpretation.Kh("true");
                }
                else
                {
                  agencyLikeInterpretation.Kh("false");
                  nested = true;
                }
              }
            }
          }
        }
        agencyLikeInterpretation.Kh("").Kh(T.d).Kh(">\r\n");
      }

      // Q(0) is called when no flag selected anything and respReqTypeProvided is set.
      if (!nested && respReqTypeProvided)
        agencyLikeInterpretation.Q(0);

      return nested;
    }

    /// <summary>
    /// Collects the columns referenced by the query.
    /// </summary>
    /// <param name="columns">The table columns.</param>
    /// <param name="columnDescriptors">The table column descriptors.</param>
    /// <param name="willReport">the Hashtable that will hash the column to the Xpath.</param>
    /// <param name="gqlInternalQueryCatPath">The query elements.</param>
    private void CollectReferencedColumns(Ezf[] columns, KI columnDescriptors, fgH<string, string> willReport, ERx<ERN> gqlInternalQueryCatPath)
    {
      // Check the select-list.
      ERR<ERN> items = gqlInternalQueryCatPath.J();
      try
      {
        while (items.MoveNext())
        {
          ERN E = items.Current;
          // An ENK item adds every table column and ends the scan, so items after it are ignored.
          // EcR items are searched recursively, and EcU items add a single column.
          if (E is ENK)
          {
            foreach (Ezf C in columns)
            {
              EcU column = new EcU(C.e());
              AddReferencedColumn(column, willReport, columnDescriptors);
            }
            break;
          }
          else if (E is EcR)
          {
            this.CollectPredicateColumns((EcR)(E), willReport, columnDescriptors);
          }
          else if (E is EcU)
          {
            AddReferencedColumn((EcU)(E), willReport, columnDescriptors);
          }
        }
      }
      finally
      {
        if (items != null)
          ((IDisposable)items).Dispose();
      }
    }


    /// <summary>
    /// Test the predicates for attributes.
    /// </summary>
    /// <param name="expr">The predicate expression.</param>
    /// <param name="willReport">the Hashtable that will hash the column to the Xpath.</param>
    /// <param name="columnDescriptors">The table column descriptors.</param>
    private void CollectPredicateColumns(EcR expr, fgH<string, string> willReport, KI columnDescriptors)
    {
      ERR<ERU> items = expr.R().J();
      try
      {
        while (items.MoveNext())
        {
          ERU E = items.Current;
          // Nested predicates are searched at any depth, while EcU items that are also ENK are
          // skipped.
          if (E is EcR)
          {
            this.CollectPredicateColumns((EcR)(E), willReport, columnDescriptors);
          }
          else if ((E is EcU) && (!(E is ENK)))
          {
            AddReferencedColumn((EcU)(E), willReport, columnDescriptors);
          }
        }
      }
      finally
      {
        if (items != null)
          ((IDisposable)items).Dispose();
      }
    }

    /// <summary>
    /// Test the predicates for attributes.
    /// </summary>
    /// <param name="column">The predicate expression.</param>
    /// <param name="willReport">the Hashtable that will hash the column to the Xpath.</param>
    /// <param name="columnDescriptors">The table column descriptors.</param>
    private void AddReferencedColumn(EcU column, fgH<string, string> willReport, KI columnDescriptors)
    {
      // Keys are lower-cased, and each column is handled only once.
      if (!willReport.ContainsKey(column.X().ToLower()))
      {
        willReport.xK(column.X().ToLower(), "");

        Ezf myDescriptor = columnDescriptors.k(column.X());

        if (myDescriptor != null) {
          string myXpath = myDescriptor.Lr("other:xpath");
          // Columns without an xpath, and criteria columns, add only their own name.
          if (Hw.Fe(myXpath)) return;
          bool iscriteria = Hw.Hs(myDescriptor.Lr("other:iscriteria"), false);
          if (iscriteria) return;
          // 15 is the length of "/Response_Data/", so the start lands just past it. Without that
          // text, IndexOf gives -1 and the start becomes 14.
          myXpath = DDE.vj(myXpath, myXpath.IndexOf("/Response_Data/") + 15); // strip parents from inside test
          string[] threadNeedle = Hw.Io(myXpath, '/');
          // The first two segments of the stripped path are added so that their Include flags can
          // match them as referenced columns.
          if ((threadNeedle.Length > 0) && (!willReport.ContainsKey(threadNeedle[0].ToLower()))) {
            willReport.xK(threadNeedle[0].ToLower(), "");
          }
          if ((threadNeedle.Length > 1) && (!willReport.ContainsKey(threadNeedle[1].ToLower()))) {
            willReport.xK(threadNeedle[1].ToLower(), "");
          }
        }
      }
    }


    /// <summary>
    /// These interface members have empty bodies and do nothing when called.
    /// </summary>
    public void um(int n, string s)
    {
    }

    public void B(string s1, int n, string s2)
    {
    }

    public void uu(int n, string s)
    {
    }

    public void h(int n)
    {
    }

    public void ui(int n, string s)
    {
    }

    public void uq(string s1, string s2)
    {
    }

    public void d(int n, string s1, string s2)
    {
    }

    public void uA(string s, bool[] flags)
    {
    }

    public void A(byte[] data, string s1, string s2, string s3, bool[] flags)
    {
    }

    public void Z(string s)
    {
    }

    public void i(string s1, string s2, string s3, string s4, string s5, bool flag)
    {
    }

    public void um(int n)
    {
    }

    public void K(string s1, int n, string s2)
    {
    }

    /// <summary>
    /// Passes the response bytes to the writer.
    /// </summary>
    /// <param name="n">The kind of data; only 1 is written.</param>
    /// <param name="l">The position of the data.</param>
    /// <param name="offset">The starting point to write from.</param>
    /// <param name="buf">The bytes to write.</param>
    public void A(int n, long l, int offset, byte[] buf)
    {
      // After the first failure, later chunks are not written, and xw rethrows the stored
      // exception once the post returns.
      if ( (this.ex == null) && (n == 1) ) {
        try
        {
          this.writer.b(buf, 0, buf.Length);
        }
        catch(Exception ex)
        {
          this.ex = ex;
        }
      }
    }

    /// <summary>
    /// Sends a char array to the SAX handler.
    /// </summary>
    /// <param name="buf">The characters.</param>
    /// <param name="offset">The starting index.</param>
    /// <param name="len">The number of characters.</param>
    public void um(char[] buf, int offset, int len)
    {
      // SaxHandler is created in xw, so this callback only works during or after a call to xw.
      this.SaxHandler.ui(buf, offset, len);
    }

    /// <summary>
    /// The request is complete, add the predicate values and finish the rows.
    /// </summary>
    /// <param name="command">The command being executed.</param>
    public void uT(fbM command)
    {
      DIw cmd = command.jP();
      int ctr;
      // Each stored predicate value is pushed back into the command at the same index as its
      // column name.
      for (ctr = 0; ctr < predicateColumnNames.cE(); ctr++)
      {
        command.FE(predicateColumnNames.vw(ctr), predicateColumnValues.vw(ctr));
      }

      // With a paging handle, completion is passed to it, and both the enum-parent step and
      // command.jL() are skipped.
      if (_idIndexColumnHandle != null)
        _idIndexColumnHandle.M(command, null);
      else
      {
        for (ctr = 0; ctr < enumParentColumns.cE(); ctr++)
        {
          string vanishingPoint = enumParentColumns.vw(ctr);
          // An enum-parent column with more than one value gets vL with its first value, vv(name,
          // 0), before the rows are finished.
          if (cmd.KP(vanishingPoint) > 1)
          {
            cmd.vL(vanishingPoint, cmd.vv(vanishingPoint,0));
          }
        }

        command.jL();
      }
    }

    public Dll() {
    }
  }      //End of Dll
} //End of namespace
