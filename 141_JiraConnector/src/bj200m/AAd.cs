/*
 * Sets up and drives requests to a remote REST API for one table. dz builds the base address from
 * the connection settings: it uses a gateway address under OAuth 2.0, resolves the user's
 * timezone, then appends the table's REST path and records it as BaseApiUrl. sK then copies
 * table-level repeat and XPath settings into the connection settings and configures the Afm
 * component. b and l turn column values into JSON bodies for one row and for bulk issue creation.
 * F picks the XPath that results are read from, and q maps paging and column XPaths for reading.
 */
using System;
using System.Net.Sockets;
using System.Data;
using bj200m;
using geo200m;
using EvdeFen.ODBCm;
namespace bj200m
{
  internal partial class AAd : AAc
  {
    public bool cut;
    protected internal gVW B;
    protected internal bool cuu;
    public override void dz(Ucf context)
    {
      string operationName;
      bool isOAuthOperation;
      AAc.b = new string[]
      {
        "/json/message",
        "/json/errorMessages/*",
        "/json/errors/*",
        "/json/errors/elementErrors/*/errors/*"
      };
      AAc.S = new string[] { "/json/errors" };
      base.dz(context);
      // If both user and password are set, api_key gets tX.EQ of "user:password". If either is
      // empty, the setting is left as it is.
      bool skip = tX.oP(base.F.iU("user")) || tX.oP(base.F.iU("password"));
      if (!skip)
      {
        base.F.rC("api_key", tX.EQ(base.F.iU("user") + ":" + base.F.iU("password")));
      }
      // cuu records whether OAuth 2.0 is configured, and sK reads it again to decide whether to
      // rebuild the address.
      cuu = tX.Dm(base.F.iU("OAuthVersion"), "2.0");
      operationName = context.NX("operationName");
      // These three token operations are excluded so that they still use the configured url under
      // OAuth 2.0.
      isOAuthOperation = tX.Dm(operationName, "GetOAuthAccessToken") || tX.Dm(operationName, "GetOAuthAuthorizationURL") || tX.Dm(operationName, "RefreshOAuthAccessToken");
      // Under OAuth 2.0, for any other operation, cuq becomes the gateway prefix followed by
      // ASm.M's result for the token. Otherwise cuq is the url setting.
      cuq = cuu && !isOAuthOperation ? "https://api.atlassian.com/ex/jira/" + ASm.M(context, base.F, base.F.iU("token")) : base.F.iU("url");
      // The timezone is resolved against cuq before the REST path is appended, because
      // ResolveTimezone adds its own /rest/api/2/myself path.
      skip = cuo == null || cuo.A() || I == null;
      if (!skip)
      {
        ((Afm) I).Hj(AAd.ResolveTimezone(cun, base.F, cuq));
      }
      // For example, table Sprints appends /rest/agile/1.0/ and table Issues appends /rest/api/2/.
      cuq += GetRestPath(base.D);
      base.F.rC("TableName", base.D);
      base.F.rC("BaseApiUrl", cuq);
      cut = tX.DG(base.F.iU("IsCloudInstance"), false);
    }
    public override void sT()
    {
      // Creates the AfX, AWK and Afm instances that the other methods cast and use. sL registers
      // custom types on the AfX instance, and sK configures the Afm instance.
      E = new AfX();
      base.o = new AWK();
      I = new Afm();
    }
    public override void sK()
    {
      base.sK();
      this.B = yf.b(cun, base.D, true);
      // Each of these five settings is filled from the table metadata only when the connection
      // setting is empty and the table value is not, so an explicit connection setting wins.
      bool skip = !tX.oP(base.F.iU("RepeatElement")) || tX.oP(this.B.fr("RepeatElement"));
      if (!skip)
      {
        base.F.rC("RepeatElement", this.B.fr("RepeatElement"));
      }
      skip = !tX.oP(base.F.iU("SubRepeatElement")) || tX.oP(this.B.fr("SubRepeatElement"));
      if (!skip)
      {
        base.F.rC("SubRepeatElement", this.B.fr("SubRepeatElement"));
      }
      skip = !tX.oP(base.F.iU("IsSearch")) || tX.oP(this.B.fr("IsSearch"));
      if (!skip)
      {
        base.F.rC("IsSearch", this.B.fr("IsSearch"));
      }
      skip = !tX.oP(base.F.iU("CloudXPath")) || tX.oP(this.B.fr("CloudXPath"));
      if (!skip)
      {
        base.F.rC("CloudXPath", this.B.fr("CloudXPath"));
      }
      skip = !tX.oP(base.F.iU("XPath")) || tX.oP(this.B.fr("XPath"));
      if (!skip)
      {
        base.F.rC("XPath", this.B.fr("XPath"));
      }
      skip = I == null;
      if (!skip)
      {
        // This rebuilds the address from "url" only without OAuth 2.0, so the gateway address that
        // dz set is kept.
        cuq = cuu ? cuq : base.F.iU("url") + GetRestPath(base.D);
        cut = tX.DG(base.F.iU("IsCloudInstance"), false);
        ((Afm) I).y = cut;
        ((Afm) I).HA(tX.DG(base.F.iU("notifyUsers"), true));
        ((Afm) I).Hq(tX.DG(base.F.iU("UseDefaultOrderBy"), true));
      }
    }
    protected internal override void sL()
    {
      base.sL();
      bool skip = E == null;
      if (!skip)
      {
        // Only these three tables register their own type with AeL.Hy.Custom; other tables
        // register nothing here.
        skip = !tX.Dm(base.D, "ProjectRoles");
        if (!skip)
        {
          E.x(typeof(Afp), AeL.Hy.Custom);
        }
        else
        {
          skip = !tX.Dm(base.D, "Issues");
          if (!skip)
          {
            E.x(typeof(AWZ), AeL.Hy.Custom);
          }
          else
          {
            skip = !tX.Dm(base.D, "IssueCustomFields");
            if (!skip)
            {
              E.x(typeof(AfA), AeL.Hy.Custom);
            }
          }
        }
      }
    }
    /// <summary>
    /// Builds the JSON body for one row from its columns. Each column's value is written at a path
    /// chosen by its custom field kind, and some kinds split a comma or arrow list into array
    /// items. An empty value usually writes null so that the field is cleared. Custom kinds not
    /// handled below (Project, UserPicker, GroupPicker, DateTime) reach the generic write at the
    /// end with the path unchanged.
    /// </summary>
    public static string b(geB<Afm.HZ> columns, string tableName, bool ignoreSubTask)
    {
      ej json = new ej();
      for (int index = 0; index < columns.fN(); index++)
      {
        Afm.HZ column = columns.BQ(index);
        string xpath, path;
        int dataType;
        string customFieldType;
        AAd.Hl fieldKind;
        string[] values;
        string itemPath;
        string insertField;
        bool isSubTask;
        int valueType;
        object[] args;
        // A readonly column aborts the whole body with an error naming that column.
        bool skip = !tX.DG(column.x.fr("other:readonly"), false);
        if (!skip)
        {
          string code = "";
          string message = "Column {0} is readonly.";
          args = new object[1];
          args[0] = column.x.M();
          throw AfZ.l(code, message, args);
        }
        // The path comes from other:insertXPath, else other:relativexpath, else tX.os of the
        // column name, and always sits under /JSON/.
        xpath = tX.oP(column.x.fr("other:insertXPath")) ? column.x.fr("other:relativexpath") : column.x.fr("other:insertXPath");
        skip = !tX.oP(xpath);
        if (!skip)
        {
          xpath = tX.os(column.x.M());
        }
        path = "/JSON/" + xpath;
        dataType = column.x.n();
        customFieldType = column.x.fr("other:customFieldType");
        fieldKind = n(customFieldType);
        skip = fieldKind == AAd.Hl.None;
        if (!skip)
        {
          skip = fieldKind != AAd.Hl.MultiGroupPicker && !(fieldKind == AAd.Hl.MultiUserPicker);
          if (!skip)
          {
            // For the multi pickers, an empty value writes null at the path. Otherwise the value
            // goes to the first element's name, such as path[0]/name, through the generic write.
            skip = !tX.oP(column.c);
            if (!skip)
            {
              json.o(path, null, AV<AR>.F);
              continue;
            }
            path += "[0]/name";
          }
          else
          {
            skip = !(fieldKind == AAd.Hl.Sprint);
            if (!skip)
            {
              // Sprint columns are written with type code 11 through the generic write at the end.
              dataType = 11;
            }
            else
            {
              skip = fieldKind != AAd.Hl.MultiSelect && !(fieldKind == AAd.Hl.MultiCheckboxes);
              if (!skip)
              {
                skip = tX.oP(column.c);
                if (!skip)
                {
                  // For example, "A,B" gives path[0]/value = A and path[1]/value = B. An empty
                  // value writes null at the path.
                  values = tX.XT(column.c, true, ",");
                  for (int valueIndex = 0; valueIndex < values.Length; valueIndex++)
                  {
                    itemPath = path + "[" + valueIndex + "]/value";
                    json.o(itemPath, values[valueIndex], yf.BI(dataType, AV<AR>.F));
                  }
                }
                else
                {
                  json.o(path, null, AV<AR>.F);
                }
                continue;
              }
              skip = !(fieldKind == AAd.Hl.CascadingSelect);
              if (!skip)
              {
                skip = tX.oP(column.c);
                if (!skip)
                {
                  // For example, "Parent->Child" gives path/value = Parent and path/child/value =
                  // Child. An empty parent part throws, and an empty child part is left out.
                  values = tX.XT(column.c, false, "->");
                  skip = values.Length <= 0;
                  if (!skip)
                  {
                    skip = !tX.oP(values[0]);
                    if (!skip)
                    {
                      string code = "";
                      string message = "No parent option selected for column '{0}'";
                      args = new object[1];
                      args[0] = column.x.M();
                      throw AfZ.l(code, message, args);
                    }
                  }
                  json.o(path + "/value", values[0], yf.BI(dataType, AV<AR>.F));
                  skip = values.Length <= 1;
                  if (!skip)
                  {
                    skip = tX.oP(values[1]);
                    if (!skip)
                    {
                      json.o(path + "/child/value", values[1], yf.BI(dataType, AV<AR>.F));
                    }
                  }
                }
                else
                {
                  json.o(path, null, AV<AR>.F);
                }
                continue;
              }
              skip = !(fieldKind == AAd.Hl.Labels);
              if (!skip)
              {
                skip = tX.oP(column.c);
                if (!skip)
                {
                  values = tX.XT(column.c, true, ",");
                  for (int valueIndex = 0; valueIndex < values.Length; valueIndex++)
                  {
                    itemPath = path + "[" + valueIndex + "]";
                    json.o(itemPath, values[valueIndex], yf.BI(dataType, AV<AR>.F));
                  }
                }
                else
                {
                  // Empty labels write one empty string at path[0] instead of null.
                  json.o(path + "[0]", "", AV<AR>.F);
                }
                continue;
              }
              skip = fieldKind != AAd.Hl.RadioButtons && !(fieldKind == AAd.Hl.Select);
              if (!skip)
              {
                // For RadioButtons and Select, an empty value writes null. Otherwise the value
                // goes to path/value through the generic write.
                skip = !tX.oP(column.c);
                if (!skip)
                {
                  json.o(path, null, AV<AR>.F);
                  continue;
                }
                path += "/value";
              }
            }
          }
        }
        else
        {
          // On the issues table, a column with other:insertField goes to /JSON/update/<field>[0]
          // with the aggregate type instead of its own path.
          skip = tX.oP(column.x.fr("other:insertField")) || !tX.Dm("issues", tableName);
          if (!skip)
          {
            path = "/JSON/update/";
            insertField = column.x.fr("other:insertField");
            path = path + insertField + "[0]";
            json.o(path, column.c, yf.BY("aggregate", AV<AR>.F));
            continue;
          }
          skip = !tX.Dm("Issues", tableName) || !tX.Dm(column.x.M(), "Labels");
          if (!skip)
          {
            values = tX.XT(column.c, true, ",");
            // A plain Labels column on Issues is split on commas into path[0], path[1] and so on.
            // A null split writes nothing.
            skip = values == null;
            if (!skip)
            {
              for (int valueIndex = 0; valueIndex < values.Length; valueIndex++)
              {
                itemPath = path + "[" + valueIndex + "]";
                json.o(itemPath, values[valueIndex], yf.BI(dataType, AV<AR>.F));
              }
            }
            continue;
          }
          skip = !tX.Dm("IssueTypes", tableName) || !tX.Dm(column.x.M(), "SubTask");
          if (!skip)
          {
            // SubTask on IssueTypes is dropped when ignoreSubTask is set. Otherwise a true value
            // writes "subtask" at the path and a false value writes nothing.
            skip = !ignoreSubTask;
            if (!skip)
            {
              continue;
            }
            isSubTask = tX.DG(column.c, false);
            skip = !isSubTask;
            if (!skip)
            {
              column.c = "subtask";
              json.o(path, column.c, AV<AR>.F);
            }
            continue;
          }
        }
        // A column marked other:aggregate is written with AV<AR>.k. Any other column uses the type
        // that yf.BI picks for its data type.
        valueType = !tX.oP(column.x.fr("other:aggregate")) ? AV<AR>.k : yf.BI(dataType, AV<AR>.F);
        json.o(path, column.c, valueType);
      }
      string result = json.ToString();
      return result;
    }
    /// <summary>
    /// Returns the timezone from the context cache or the Timezone setting, as combined by tX.Dp.
    /// Only when that is empty does it call /rest/api/2/myself on baseUrl with a copy of the
    /// settings and read Timezone from the response.
    /// </summary>
    private static string ResolveTimezone(Ucf context, UOy settings, string baseUrl)
    {
      string timezone = tX.Dp((string) AeB.By(context, "Timezone"), settings.iU("Timezone"));
      UOy requestSettings;
      AmU request;
      UOy[] rows;
      string result;
      bool skip = !tX.oP(timezone);
      if (!skip)
      {
        requestSettings = context.dE();
        tX.fa(settings, requestSettings, false);
        request = new AmU();
        request.Fg(baseUrl + "/rest/api/2/myself");
        request.I("get");
        request.l("/json");
        context.ra("OpSettings", request);
        rows = context.Ez((Ve) new AfX(), requestSettings);
        // Any response other than exactly one row falls back to America/New_York.
        skip = !(rows.Length == 1);
        if (!skip)
        {
          timezone = rows[0].iU("Timezone");
        }
        else
        {
          timezone = "America/New_York";
        }
        // Storing the value through AeB.pm lets the next dz read it with AeB.By and skip the
        // request.
        AeB.pm(context, "Timezone", timezone);
      }
      result = timezone;
      return result;
    }
    private string GetRestPath(string tableName)
    {
      string path = "/rest/";
      string result;
      // These six agile tables use /rest/agile/1.0/, and every other table uses /rest/api/2/.
      bool skip = !tX.Dm(tableName, "Boards") && !tX.Dm(tableName, "Sprints") && !tX.Dm(tableName, "SprintIssues") && !tX.Dm(tableName, "BoardIssues") && !tX.Dm(tableName, "BoardSprints") && !tX.Dm(tableName, "Epics");
      if (!skip)
      {
        path += "agile/1.0/";
      }
      else
      {
        path += "api/2/";
      }
      result = path;
      return result;
    }
    /// <summary>
    /// Builds a bulk body from every reader row, with one issueUpdates element per row and row
    /// numbers starting at 0. Column metadata comes from the yh mapping, in the same order as its
    /// column names.
    /// </summary>
    protected internal string l(yR reader)
    {
      ej json = new ej();
      yh mapping = new yh(reader, cuo.vv().k().fT(), cuo.vv().fT(), cuo.vv().fG(), m);
      string[] columnNames = mapping.K;
      gLA[] columns = mapping.azm;
      int row = 0;
      bool skip;
      while (reader.QQ())
      {
        // Each row first gets an empty entry, so a row whose columns are all null still takes its
        // index.
        json.o("/JSON/issueUpdates[" + row + "]", "", AV<AR>.y);
        for (int col = 0; col < columnNames.Length; col++)
        {
          Afm.HZ field = new Afm.HZ();
          string relativeXPath;
          string[] labels;
          // Columns missing from the reader or holding null are left out.
          skip = !reader.pG(reader.pC(columnNames[col])) || reader.pT(reader.pC(columnNames[col])) == null;
          if (!skip)
          {
            field.c = reader.pT(reader.pC(columnNames[col]));
            field.x = columns[col];
            relativeXPath = field.x.fr("other:relativexpath");
            // Description and Environment are written as a small document tree. For example, "Hi"
            // becomes type doc, version 1, a paragraph, and .../content[0]/content[0]/text = "Hi".
            skip = !tX.Dm(field.x.M(), "Description");
            if (!skip)
            {
              json.o("/JSON/issueUpdates[" + row + "]/fields/description/type", "doc", AV<AR>.F);
              json.o("/JSON/issueUpdates[" + row + "]/fields/description/version", "1", AV<AR>.s);
              json.o("/JSON/issueUpdates[" + row + "]/fields/description/content[0]/type", "paragraph", AV<AR>.F);
              json.o("/JSON/issueUpdates[" + row + "]/fields/description/content[0]/content[0]/type", "text", AV<AR>.F);
              json.o("/JSON/issueUpdates[" + row + "]/fields/description/content[0]/content[0]/text", field.c, AV<AR>.F);
            }
            else
            {
              skip = !tX.Dm(field.x.M(), "Environment");
              if (!skip)
              {
                json.o("/JSON/issueUpdates[" + row + "]/fields/environment/type", "doc", AV<AR>.F);
                json.o("/JSON/issueUpdates[" + row + "]/fields/environment/version", "1", AV<AR>.s);
                json.o("/JSON/issueUpdates[" + row + "]/fields/environment/content[0]/type", "paragraph", AV<AR>.F);
                json.o("/JSON/issueUpdates[" + row + "]/fields/environment/content[0]/content[0]/type", "text", AV<AR>.F);
                json.o("/JSON/issueUpdates[" + row + "]/fields/environment/content[0]/content[0]/text", field.c, AV<AR>.F);
              }
              else
              {
                skip = !tX.Dm(field.x.M(), "Labels");
                if (!skip)
                {
                  labels = tX.XT(field.c, true, ",");
                  skip = labels == null;
                  if (!skip)
                  {
                    for (int labelIndex = 0; labelIndex < labels.Length; labelIndex++)
                    {
                      json.o("/JSON/issueUpdates[" + row + "]/fields/labels[" + labelIndex + "]", labels[labelIndex], yf.BY("string", AV<AR>.F));
                    }
                  }
                }
                else
                {
                  // Other columns go under the row at other:relativexpath, with the type that
                  // yf.BI picks.
                  json.o("/JSON/issueUpdates[" + row + "]/" + relativeXPath, field.c, yf.BI(field.x.n(), AV<AR>.F));
                }
              }
            }
          }
        }
        row++;
      }
      string result = json.ToString();
      return result;
    }
    /// <summary>
    /// Takes the Name setting if it is set, else a name that tX.o derives from FilePath. If both
    /// are empty, this throws with code 500.
    /// </summary>
    protected internal string o()
    {
      string filePath, result;
      bool skip = tX.oP(base.F.iU("Name"));
      if (!skip)
      {
        result = base.F.iU("name");
      }
      else
      {
        filePath = base.F.iU("FilePath");
        skip = !tX.oP(filePath);
        if (!skip)
        {
          string code = "500";
          string message = "Column '{0}' or '{1}' is required.";
          object[] args = new object[2];
          args[0] = "FilePath";
          args[1] = "Name";
          throw AfZ.l(code, message, args);
        }
        try
        {
          result = tX.o(filePath);
        }
        catch (Exception)
        {
          result = filePath;
        }
      }
      return result;
    }
    /// <summary>
    /// Picks the result XPath in this order: a non-empty xpath argument; /json/issues when Afm.n()
    /// is true or isSearch is set; /json when returnsRoot is set; CloudXPath on a cloud instance
    /// when it is set; then XPath; and finally /json.
    /// </summary>
    protected internal string F(bool returnsRoot, bool isSearch, string xpath)
    {
      string result;
      bool skip = tX.oP(xpath);
      if (!skip)
      {
        result = xpath;
      }
      else
      {
        skip = !((Afm) I).n() && !isSearch;
        if (!skip)
        {
          result = "/json/issues";
        }
        else
        {
          skip = !returnsRoot;
          if (!skip)
          {
            result = "/json";
          }
          else
          {
            skip = !cut || tX.oP(base.F.iU("CloudXPath"));
            if (!skip)
            {
              result = base.F.iU("CloudXPath");
            }
            else
            {
              skip = tX.oP(base.F.iU("XPath"));
              if (!skip)
              {
                result = base.F.iU("XPath");
              }
              else
              {
                result = "/json";
              }
            }
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Maps paging values and each column to a response XPath in the settings. Columns with a
    /// custom field type go into customFields instead, to be decoded by kind.
    /// </summary>
    protected internal void q(UgZ<string, AAd.Ht> customFields, string repeatXPath)
    {
      AAc.e(base.F, "__total", "/json/total");
      AAc.e(base.F, "__isLast", "/json/isLast");
      string tablePath;
      gLA column;
      string customFieldType, key;
      AAd.Ht customField;
      string relativeXPath;
      bool skip = !tX.Dm(base.D, "Audit");
      // Audit pages with offset and limit; every other table pages with startAt and maxResults.
      if (!skip)
      {
        AAc.e(base.F, "__startat", "/json/offset");
        AAc.e(base.F, "__maxresults", "/json/limit");
      }
      else
      {
        AAc.e(base.F, "__startat", "/json/startAt");
        AAc.e(base.F, "__maxresults", "/json/maxResults");
      }
      tablePath = null;
      // These four nested tables also map their own total and maxResults under the issue path, as
      // tableTotal and tableMax.
      skip = !tX.Dm(base.D, "comments");
      if (!skip)
      {
        tablePath = "/json/issues/fields/comment/";
      }
      else
      {
        skip = !tX.Dm(base.D, "issuechangelogs");
        if (!skip)
        {
          tablePath = "/json/issues/changelog/";
        }
        else
        {
          skip = !tX.Dm(base.D, "worklogs");
          if (!skip)
          {
            tablePath = "/json/issues/fields/worklog/";
          }
          else
          {
            skip = !tX.Dm(base.D, "attachments");
            if (!skip)
            {
              tablePath = "/json/issues/fields/attachment/";
            }
          }
        }
      }
      skip = tablePath == null;
      if (!skip)
      {
        AAc.e(base.F, "tableTotal", tablePath + "total");
        AAc.e(base.F, "tableMax", tablePath + "maxResults");
      }
      gLA[] columns = cup.k();
      for (int index = 0; index < columns.Length; index++)
      {
        column = columns[index];
        customFieldType = column.fr("other:customFieldType");
        // A custom-type column is keyed by other:relativexpath passed through tX.Xm with "/" and
        // "_". A column with other:aggregate is mapped directly even when it has a custom type.
        skip = tX.oP(customFieldType) || column.fr("other:aggregate") != null;
        if (!skip)
        {
          key = tX.Xm(column.fr("other:relativexpath"), "/", "_");
          customField = new AAd.Ht(column.M(), customFieldType, key);
          customFields.R(key, customField);
        }
        else
        {
          relativeXPath = column.fr("other:relativexpath");
          // The column is mapped under repeatXPath when other:relativexpath is set, else to
          // other:absolutexpath. With neither set, the column gets no mapping.
          skip = tX.oP(relativeXPath);
          if (!skip)
          {
            AAc.e(base.F, column.M(), repeatXPath + "/" + relativeXPath);
          }
          else
          {
            skip = tX.oP(column.fr("other:absolutexpath"));
            if (!skip)
            {
              AAc.e(base.F, column.M(), column.fr("other:absolutexpath"));
            }
          }
        }
      }
    }
    /// <summary>
    /// Matches the type name after lower-casing, so "MultiSelect" gives Hl.MultiSelect. Null or any
    /// unlisted name gives Hl.None.
    /// </summary>
    public static Hl n(string fieldType)
    {
      Hl kind;
      bool notFound = !(fieldType == null);
      if (!notFound)
      {
        kind = Hl.None;
      }
      else
      {
        fieldType = fieldType.ToLower();
        notFound = !fieldType.Equals("labels");
        if (!notFound)
        {
          kind = Hl.Labels;
        }
        else
        {
          notFound = !fieldType.Equals("gh-sprint");
          if (!notFound)
          {
            kind = Hl.Sprint;
          }
          else
          {
            notFound = !fieldType.Equals("project");
            if (!notFound)
            {
              kind = Hl.Project;
            }
            else
            {
              notFound = !fieldType.Equals("multigrouppicker");
              if (!notFound)
              {
                kind = Hl.MultiGroupPicker;
              }
              else
              {
                notFound = !fieldType.Equals("multiuserpicker");
                if (!notFound)
                {
                  kind = Hl.MultiUserPicker;
                }
                else
                {
                  notFound = !fieldType.Equals("userpicker");
                  if (!notFound)
                  {
                    kind = Hl.UserPicker;
                  }
                  else
                  {
                    notFound = !fieldType.Equals("grouppicker");
                    if (!notFound)
                    {
                      kind = Hl.GroupPicker;
                    }
                    else
                    {
                      notFound = !fieldType.Equals("select");
                      if (!notFound)
                      {
                        kind = Hl.Select;
                      }
                      else
                      {
                        notFound = !fieldType.Equals("multiselect");
                        if (!notFound)
                        {
                          kind = Hl.MultiSelect;
                        }
                        else
                        {
                          notFound = !fieldType.Equals("multicheckboxes");
                          if (!notFound)
                          {
                            kind = Hl.MultiCheckboxes;
                          }
                          else
                          {
                            notFound = !fieldType.Equals("cascadingselect");
                            if (!notFound)
                            {
                              kind = Hl.CascadingSelect;
                            }
                            else
                            {
                              notFound = !fieldType.Equals("radiobuttons");
                              if (!notFound)
                              {
                                kind = Hl.RadioButtons;
                              }
                              else
                              {
                                notFound = !fieldType.Equals("datetime");
                                if (!notFound)
                                {
                                  kind = Hl.DateTime;
                                }
                                else
                                {
                                  kind = Hl.None;
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return kind;
    }
    public AAd()
    {
    }
    /// <summary>
    /// Describes one custom-field column built by q: its kind from n, the key made from its
    /// relative XPath, and the column name.
    /// </summary>
    public sealed class Ht
    {
      public AAd.Hl x;
      public string o;
      public string B;
      public Ht(string name, string fieldType, string key)
      {
        x = AAd.n(fieldType);
        o = key;
        this.B = name;
      }
    }
  }
}
