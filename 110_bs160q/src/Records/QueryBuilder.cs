/*
 * Translates a query on one table into a REST path with a query string. BuildSelect, reached
 * through ResolveSelect for the extra select column, resets the by-id flag and subResource.
 * BuildRequest then fills QueryParams from the page size and ANDed equality filters, rejects more
 * than one key filter, adds table-specific parameters and picks subResource. BuildUrl plugs
 * parameters into the first template from GetPathTemplates that resolves fully. The result is
 * packed as url|true or false|subResource for SelectCommand to split, and because all three are
 * instance fields these steps must run in that order on one instance.
 */
using System;
using System.Collections.Generic;

namespace Records
{
  internal class QueryBuilder : QueryBuilderBase

  {
    /// <summary>
    /// Rebuilt by each BuildRequest. BuildUrl removes the parameters it plugs into a path, so only
    /// those left over become the query string.
    /// </summary>
    public ValueList<QueryParam> QueryParams = null;

    public override ValueList<string> GetSelectColumns()
    {
      ValueList<string> columns = base.GetSelectColumns();
      // This added column is the one BuildSelect answers; every other column falls through to the
      // base resolver.
      columns.Add("SMARTSHEET_SELECT");
      ValueList<string> result = columns;
      return result;
    }
    public override string ResolveSelect(string column, ConnectionContext connectionContext)
    {
      string value = BuildSelect(column, connectionContext);
      // An empty result from BuildSelect means the column was not the select column, so the base
      // class resolves it instead.
      if ((value == null) || (value.Length <= 0))
      {
        value = base.ResolveSelect(column, connectionContext);
      }

      string result = value;
      return result;
    }

    /**
     * Rewrites the SMARTSHEET_SELECT into URL request parameters, for instance "rows" into "sheets/{sheetid}". 
     *
     * Parameters to be appended to URL request will be added to queryParams. 
     *
     * @param column the name to be matched against SMARTSHEET_SELECT.
     * @param connectionContext the context that will allow us to retrieve the given column value.
     * @return a URL request.
     */
    private string BuildSelect(string column, ConnectionContext connectionContext)
    {
      string select = "";
      // The first non-null of O, p, d and Q on connectionContext.a supplies the options, so the
      // order of these calls decides which one wins.
      QueryOptions options = connectionContext.a.O();
      if (options == null)
      {
        options = connectionContext.a.p();
        if (options == null)
        {
          options = connectionContext.a.d();
          if (options == null)
          {
            options = connectionContext.a.Q();
          }
        }
      }

      if (StringHelper.Y(column, "SMARTSHEET_SELECT"))
      {
        // Both fields are reset before each build because BuildUrl only sets isById when a
        // template resolves, and the table branches only set subResource on a match.
        this.isById = false;
        subResource = "";
        select = BuildRequest(options, connectionContext);

        if (this.isById)
        {
          select = select + "|true";
        }
        else
        {
          select = select + "|false";
        }

        // Example: a rows query resolved to sheets/5 yields sheets/5?pageSize=100|false| with an
        // empty third part.
        select = select + "|" + subResource;
      }

      string result = select;
      return result;
    }

    private string BuildRequest(QueryOptions options, ConnectionContext connectionContext)
    {
      QueryParams = new ValueList<QueryParam>();

      // A page size of -1 asks for everything through includeAll=true; any other value is sent as
      // pageSize.
      int pageSize = options.bda;
      if (pageSize == -1)
      {
        QueryParams.Add(new QueryParam("includeAll", "true"));
      }
      else
      {
        QueryParams.Add(new QueryParam("pageSize", pageSize.ToString()));
      }

      // Filters are flattened into QueryParams before any table rule runs, so HasParam below can
      // see the WHERE columns.
      if (options.r != null)
      {
        AddFilter(options.r, connectionContext.l);
      }

      ValueList<IDataNode> keyColumns = connectionContext.E;
      string keyColumn = "";
      if (keyColumns.U() > 0)
      {
        keyColumn = keyColumns.h(0).GetAttr("key");
      }

      int keyCount = 0;
      foreach (QueryParam param in QueryParams)
      {
        if (AttributeUtil.Ao(param.Name, keyColumn))
        {
          keyCount++;
        }
      }

      // With key attribute Id, a WHERE clause of Id = 1 AND Id = 2 adds two parameters named Id.
      // When Ao tests both names equal to the key, the query is refused here.
      if (keyCount > 1)
      {
        throw ErrorFactory.CreateError("500", "Cannot filter by multiple Ids");
      }

      // Per-table rules follow. Some tables get fixed include or loadAll parameters, and some set
      // subResource when a parent id is in the WHERE clause. For example, users with groupid gives
      // members, which SelectCommand then uses as its jsonPath.
      if (AttributeUtil.Ao(options.m, "columns"))
      {
        QueryParams.Add(new QueryParam("include", "filters"));
      }
      else if (AttributeUtil.Ao(options.m, "discussions"))
      {
        QueryParams.Add(new QueryParam("include", "comments,attachments"));
      }
      else if (AttributeUtil.Ao(options.m, "home"))
      {
        QueryParams.Add(new QueryParam("include", "ownerInfo,source"));
      }
      else if (AttributeUtil.Ao(options.m, "workspaces"))
      {
        QueryParams.Add(new QueryParam("loadAll", "true"));
        QueryParams.Add(new QueryParam("include", "ownerInfo,source"));
      }
      else if (AttributeUtil.Ao(options.m, "comments"))
      {
        if (HasParam("discussionid"))
        {
          subResource = "comments";
        }
      }
      else if (AttributeUtil.Ao(options.m, "users"))
      {
        if (HasParam("groupid"))
        {
          subResource = "members";
        }
      }
      else if (AttributeUtil.Ao(options.m, "templates"))
      {
        if ((HasParam("workspaceid") || HasParam("folderid")))
        {
          subResource = "templates";
        }
      }
      else if (AttributeUtil.Ao(options.m, "folders"))
      {
        if (HasParam("workspaceid"))
        {
          subResource = "folders";
        }
      }
      else if (AttributeUtil.Ao(options.m, "sheets"))
      {
        // For sheets under a folder or workspace, the result path is sheets. The include list is
        // added whether or not a parent id is present.
        if ((HasParam("folderid") || HasParam("workspaceid")))
        {
          subResource = "sheets";
        }

        QueryParams.Add(new QueryParam("include", "discussions,attachments,format,filters,ownerInfo,source"));
      }
      else if (AttributeUtil.Ao(options.m, "attachments"))
      {
        if (HasParam("commentid"))
        {
          subResource = "attachments";
        }
      }

      string url = this.BuildUrl(options.m);

      return url;
    }

    /// <summary>
    /// True when any current parameter's name tests equal to name through Ao. It is called only
    /// before BuildUrl removes the parameters it plugs into a path.
    /// </summary>
    private bool HasParam(string name)
    {
      foreach (QueryParam param in QueryParams)
      {
        if (AttributeUtil.Ao(param.Name, name))
        {
          return true;
        }
      }

      return false;
    }
    /// <summary>
    /// Recurses into composite.r, then throws unless composite.E is FilterOperator.And, then
    /// recurses into composite.W, so an AND chain of equalities becomes QueryParams in r-then-W
    /// order. Each comparison adds one parameter named by its column, and any operator other than =
    /// throws.
    /// </summary>
    private void AddFilter(FilterExpression filter, ValueList<NamedValue> parameters)
    {
      if (filter is CompositeFilter)
      {
        CompositeFilter composite = (CompositeFilter)filter;
        AddFilter(composite.r, parameters);

        if (composite.E != FilterOperator.And)
        {
          throw ErrorFactory.CreateError("500", "Operator {0} not supported", composite.E);
        }
        AddFilter(composite.W, parameters);
      }
      else
      {
        ComparisonFilter comparison = (ComparisonFilter)filter;
        string column = comparison.E.V;
        string op = comparison.bdi;
        string value = GetFilterValue(comparison, parameters);

        if (op.Equals("="))
        {
          QueryParams.Add(new QueryParam(column, value));
        }
        else
        {
          throw ErrorFactory.CreateError("500", "Operator {0} not supported", op);
        }
      }
    }
    /// <summary>
    /// When comparison.J.p() holds and parameters is non-null, the value comes from the parameter
    /// found by ColumnLookup.S under J.V; a missing parameter or a null value leaves it empty.
    /// Otherwise J.V itself is used. Either way the result passes through AttributeUtil.St.
    /// </summary>
    private static string GetFilterValue(ComparisonFilter comparison, ValueList<NamedValue> parameters)
    {
      string value = "";
      if ((comparison.J.p()) && (parameters != null))
      {
        NamedValue parameter = ColumnLookup.S(parameters, comparison.J.V);
        if ((parameter != null) && (parameter.Value != null))
        {
          value = string.Concat(parameter.Value);
        }
      }
      else
      {
        value = comparison.J.V;
      }

      string result = AttributeUtil.St(value);
      return result;
    }
    /// <summary>
    /// Example: pageSize=100 and include=filters give ?pageSize=100&amp;include=filters. With no
    /// parameters the result is an empty string, so nothing is appended to the path.
    /// </summary>
    private string BuildQueryString()
    {
      string queryString = "";
      int count = QueryParams.U();

      if (count > 0)
      {
        queryString = queryString + "?";
      }

      for (int i = 0; i < count; i++)
      {
        string pair = QueryParams.h(i).Name + "=" + QueryParams.h(i).Value;
        if (i == count - 1)
        {
          queryString = queryString + pair;
        }
        else
        {
          queryString = queryString + pair + "&";
        }
      }

      string result = queryString;
      return result;
    }
    /// <summary>
    /// Set only by BuildUrl when a template resolves fully, and true when that template ended in
    /// {id}. BuildSelect writes it as the second part.
    /// </summary>
    private bool isById = false;
    /**
     * To be appended to URL request. 
     */

    private string subResource = "";
    /**
     * Replaces dynamic values in the URL request template with the specific tokens specified in WHERE clause 
     * and appends request parameters to the URL.
     * 
     * @param table the table whose URL request templates are tried
     * @return the URL with the query tokens plugged in. 
     */
    private string BuildUrl(string table)
    {
      string url = "";
      string[] templates = GetPathTemplates(table);

      /* Foreach url given by request */
      for (int i = 0; i < templates.Length; i++)
      {
        url = templates[i];
        bool endsWithId = false;
        if ((StringHelper.K(url, url.Length - 4, url.Length) == "{id}"))
        {
          endsWithId = true;
        }
        ValueList<QueryParam> used = new ValueList<QueryParam>();
        for (int j = 0; j < QueryParams.U(); )
        {
          QueryParam param = QueryParams.h(j);
          // Lowercasing the name lets a WHERE column such as SheetId fill {sheetid}, since every
          // template marker is lowercase.
          string marker = string.Concat("{", param.Name.ToLower(), "}");
          if (url.IndexOf(marker) != -1)
          {
            url = url.Replace(marker, param.Value);
            used.Add(param);
            QueryParams.Remove(param);
          }
          else
          {
            j++;
          }
        }
        // A path counts as resolved only when no brace of either kind is left, and the first such
        // template ends the search.
        if ((url.IndexOf('{') == -1) && (url.IndexOf('}') == -1))
        {
          this.isById = endsWithId;
          break;
        }

        foreach (QueryParam param in used)
        {
          QueryParams.Add(param);
        }
      }

      // If no template resolved, url holds the last template tried, partly substituted, and the
      // query fails. A table with no templates leaves url empty, raises no error and returns only
      // the query string.
      if ((url.IndexOf('{') != -1) && (url.IndexOf('}') != -1))
      {
        throw ErrorFactory.CreateError("500", "Not enough parameters in the condition");
      }
      string result = string.Concat(url, BuildQueryString());
      return result;
    }


    /// <summary>
    /// <para>Maps a table to a URL request template. This is mantained in an array, as a table name 
    /// (in smartsheet's case 'rows') might map to multiple requests (in smartsheet, rows maps to 
    /// sheets/{sheetid}/rows/{id} and sheets/{sheetid}).
    /// These line items will be tried in order until an operation completes.
    /// The purpose of the {} braces is to allow replacement of those values
    /// dynamically up on execution.
    /// </para>
    /// The dynamic markers are replaced with
    /// query parameter values specified in the WHERE clause.
    /// </summary>
    public static string[] GetPathTemplates(string table)
    {
      // Example: for sheets with no WHERE parameters, sheets/{id}, folders/{folderid},
      // workspaces/{workspaceid} and reports/{reportid} all keep markers, so the bare sheets path
      // is chosen. An unrecognised table returns an empty array, which BuildUrl turns into a bare
      // query string.
      string[] templates;
      if (AttributeUtil.Ao(table, "cellhistory"))
      {
        string[] cellHistory = new string[1];
        cellHistory[0] = "sheets/{sheetid}/rows/{rowid}/columns/{columnid}/history";
        templates = cellHistory;
      }

      // Get discussion comments 
      else if (AttributeUtil.Ao(table, "comments"))
      {
        string[] comments = new string[2];
        comments[0] = "sheets/{sheetid}/comments/{id}";
        comments[1] = "sheets/{sheetid}/discussions/{discussionid}";
        templates = comments;
      }
      // Get attachments in discussion, row, or sheet.
      else if (AttributeUtil.Ao(table, "attachments"))
      {
        string[] attachments = new string[5];
        attachments[0] = "sheets/{sheetid}/attachments/{id}";
        attachments[1] = "sheets/{sheetid}/discussions/{discussionid}/attachments";
        attachments[2] = "sheets/{sheetid}/rows/{rowid}/attachments";
        attachments[3] = "sheets/{sheetid}/comments/{commentid}";
        attachments[4] = "sheets/{sheetid}/attachments";
        templates = attachments;
      }
      // GET cells in a sheet
      else if (AttributeUtil.Ao(table, "cells"))
      {
        string[] cells = new string[1];
        cells[0] = "sheets/{sheetid}/rows/{rowid}";
        templates = cells;
      }
      // GET columns in a sheet
      else if (AttributeUtil.Ao(table, "columns"))
      {
        string[] columns = new string[2];
        columns[0] = "sheets/{sheetid}/columns/{id}";
        columns[1] = "sheets/{sheetid}/columns";
        templates = columns;
      }
      // GET discussions in sheet or row.
      else if (AttributeUtil.Ao(table, "discussions"))
      {
        string[] discussions = new string[3];
        discussions[0] = "sheets/{sheetid}/discussions/{id}";
        discussions[1] = "sheets/{sheetid}/rows/{rowid}/discussions";
        discussions[2] = "sheets/{sheetid}/discussions";
        templates = discussions;
      }
      // GET rows in sheets
      else if (AttributeUtil.Ao(table, "rows"))
      {
        string[] rows = new string[2];
        rows[0] = "sheets/{sheetid}/rows/{id}";
        // A rows query without an id requests the whole sheet. BuildRequest sets no subResource
        // for rows, so SelectCommand falls back to relativexpath.
        rows[1] = "sheets/{sheetid}";
        templates = rows;
      }
      // GET sheets
      else if (AttributeUtil.Ao(table, "sheets"))
      {
        string[] sheets = new string[5];
        sheets[0] = "sheets/{id}";
        sheets[1] = "folders/{folderid}";
        sheets[2] = "workspaces/{workspaceid}";
        sheets[3] = "reports/{reportid}";
        sheets[4] = "sheets";
        templates = sheets;
      }
      // GET contacts.
      else if (AttributeUtil.Ao(table, "contacts"))
      {
        string[] contacts = new string[2];
        contacts[0] = "contacts/{id}";
        contacts[1] = "contacts";
        templates = contacts;
      }
      // GET favorites.
      else if (AttributeUtil.Ao(table, "favorites"))
      {
        string[] favorites = new string[1];
        favorites[0] = "favorites";
        templates = favorites;
      }
      // GET users or groups.
      else if (AttributeUtil.Ao(table, "users"))
      {
        string[] users = new string[3];
        users[0] = "users/{id}";
        users[1] = "groups/{groupid}";
        users[2] = "users";
        templates = users;
      }
      // GET folders.
      else if (AttributeUtil.Ao(table, "folders"))
      {
        string[] folders = new string[3];
        folders[0] = "folders/{id}";
        folders[1] = "workspaces/{workspaceid}";
        folders[2] = "home/folders";
        templates = folders;
      }
      // GET groups.
      else if (AttributeUtil.Ao(table, "groups"))
      {
        string[] groups = new string[2];
        groups[0] = "groups/{id}";
        groups[1] = "groups";
        templates = groups;
      }
      // GET reports.
      else if (AttributeUtil.Ao(table, "reports"))
      {
        string[] reports = new string[4];
        reports[0] = "reports/{id}";
        reports[1] = "workspaces/{workspaceid}";
        reports[2] = "folders/{folderid}";
        reports[3] = "reports";
        templates = reports;
      }
      // GET workspaces.
      else if (AttributeUtil.Ao(table, "workspaces"))
      {
        string[] workspaces = new string[2];
        workspaces[0] = "workspaces/{id}";
        workspaces[1] = "workspaces";
        templates = workspaces;
      }
      // GET sheet templates.
      else if (AttributeUtil.Ao(table, "templates"))
      {
        string[] sheetTemplates = new string[4];
        sheetTemplates[0] = "workspaces/{workspaceid}";
        sheetTemplates[1] = "folders/{folderid}";
        sheetTemplates[2] = "templates/{templatetype}";
        sheetTemplates[3] = "templates";
        templates = sheetTemplates;
      }
      // GET Server information.
      else if (AttributeUtil.Ao(table, "serverinformation"))
      {
        string[] serverInfo = new string[1];
        serverInfo[0] = "serverinfo";
        templates = serverInfo;
      }
      // GET User's Home
      else if (AttributeUtil.Ao(table, "home"))
      {
        string[] home = new string[1];
        home[0] = "home";
        templates = home;
      }
      // GET Shares for sheet or workspace.
      else if (AttributeUtil.Ao(table, "shares"))
      {
        string[] shares = new string[4];
        shares[0] = "sheets/{sheetid}/shares/{shareid}";
        shares[1] = "workspaces/{workspaceid}/shares/{shareid}";
        shares[2] = "sheets/{sheetid}/shares";
        shares[3] = "workspaces/{workspaceid}/shares";
        templates = shares;
      }
      else
      {
        templates = new string[0];
      }

      return templates;
    }
    /// <summary>
    /// One name and value pair, coming from the page size, a WHERE equality or a table rule. Name,
    /// lowercased, is also the marker key in BuildUrl.
    /// </summary>
    public sealed class QueryParam
    {
      public string Name;
      public string Value;
      public QueryParam(string name, string value)
      {
        Name = name;
        Value = value;
      }
    }
  }
}
