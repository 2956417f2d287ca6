/*
 * Runs a workspace query and writes its rows back with values converted by field type.
 * RunWorkspaceQuery gathers workspace, query name and user group, and turns the query's filters
 * into range parameters through QueryBuilder. BuildParamInfo reads the table's fields into
 * ParameterMeta entries before the run. QueryExecutor then runs with this object as visitor, and
 * Visit buffers the rows. ApplyParamValues uses those entries afterwards to convert and write each
 * buffered row.
 */
using EvdeFen.Util;
using EvdeFen.Sql;

namespace QueryRewriting
{
  internal class SapWorkspaceQuery : SapMetadataBase, IKeyProvider2, IReportVisitor
  {
    /// <summary>
    /// One entry per table field, rebuilt by BuildParamInfo on each run.
    /// </summary>
    private ParameterMeta[] parameters = new ParameterMeta[0];
    private ColumnList<ResultRow> rows = new ColumnList<ResultRow>();
    public string GetKeyText()
    {
      string str = "";
      return str;
    }

    public void ApplyKey(RequestContext e)
    {
      this.RunWorkspaceQuery(e);
    }

    public void RunWorkspaceQuery(RequestContext e)
    {
      this.Initialize(e);
      TableInfo tableMetaData = this.BuildQueryTable(e);
      string str1 = e.aa("workspace");
      string str2 = e.aa("queryname");
      string str3 = e.aa("usergroup");
      // Table metadata that names a workspace overrides all three request values.
      if (!StringUtil2.CZ(tableMetaData.ResolveText("other:workspace")))
      {
        str1 = tableMetaData.ResolveText("other:workspace");
        str2 = tableMetaData.ResolveText("other:internaltablename");
        str3 = tableMetaData.ResolveText("other:usergroup");
      }
      ICommandText Q1 = (ICommandText) e.Bn("query");
      QueryBuilder queryBuilder = new QueryBuilder();
      queryBuilder.SetFields(SapMetadataBase.GetTableMetadata(e, tableMetaData.E()));
      // Initial values are treated as null only when InitialValueMode matches Null. OR conditions
      // are accepted only when SupportOrsInQuery is set, which defaults to false.
      queryBuilder.SetNullInitialValues(StringUtil2.uQ(Connection.rx("InitialValueMode"), "Null"));
      queryBuilder.BuildFilters(Q1.l(), StringUtil2.uD(Connection.rx("SupportOrsInQuery"), false));
      ResultList<TableRecord> querycolumns = queryBuilder.GetFilterRanges();
      this.RequestContext.sf("Workspace", str1);
      this.RequestContext.sf("Queryname", str2);
      this.RequestContext.sf("UserGroup", str3);
      if (Q1.l().A() > 0)
        this.RequestContext.sf("Limit", string.Concat((object) Q1.l().A()));
      // A VARIANT or WORKSPACE filter sets that value directly, the latter replacing the workspace
      // chosen above. Every other filter becomes one indexed range parameter: RowCount as index,
      // Language as upper limit, TableClass as lower limit, Description as option, and its name.
      for (int index = 0; index < querycolumns.ra(); ++index)
      {
        TableRecord ParamCont = querycolumns.LB(index);
        if (StringUtil2.uQ("VARIANT", ParamCont.Name))
        {
          this.RequestContext.sf("Variant", ParamCont.Language);
        }
        else if (StringUtil2.uQ("WORKSPACE", ParamCont.Name))
        {
          this.RequestContext.sf("Workspace", ParamCont.Language);
        }
        else
        {
          this.RequestContext.sf("ParamIndex#", string.Concat((object) ParamCont.RowCount));
          this.RequestContext.sf("ParamUpperLimit#", ParamCont.Language);
          this.RequestContext.sf("ParamLowerLimit#", ParamCont.TableClass);
          this.RequestContext.sf("ParamRangeOption#", ParamCont.Description);
          this.RequestContext.sf("ParamName#", ParamCont.Name);
        }
      }
      if (Q1.l().A() > 0)
        this.RequestContext.sf("limit", string.Concat((object) Q1.l().A()));
      this.BuildParamInfo();
      // Cleared before the run because Visit only appends.
      this.rows.Clear();
      ((IExecutionHost) e).Pg((IKeyProvider2) new QueryExecutor(), this.RequestContext, (IReportVisitor) this, e.ex());
      this.ApplyParamValues();
    }

    /// <summary>
    /// Builds one ParameterMeta per field of the queried table: its name, m() kept as the type code
    /// in Length, and reflectvalue with false as default.
    /// </summary>
    public void BuildParamInfo()
    {
      ICommandText wUlVar = (ICommandText) this.Command.Bn("query");
      ColumnInfo2[] wFnArray = SapMetadataBase.GetTableFields(this.Command, wUlVar.c().Tv().GetName());
      this.parameters = new ParameterMeta[wFnArray.Length];
      for (int index = 0; index < wFnArray.Length; ++index)
      {
        ParameterMeta fhv = new ParameterMeta();
        fhv.FieldName = wFnArray[index].J();
        fhv.Length = wFnArray[index].m();
        fhv.ReflectValue = StringUtil2.uD(wFnArray[index].ResolveText("other:reflectvalue"), false);
        this.parameters[index] = fhv;
      }
    }

    /// <summary>
    /// For each buffered row, every field is written. Reflected fields copy the request's own value
    /// of that name instead of the result. Codes 8, 11 and 7 go through NormalizeSortOrder, 5 with
    /// at least 8 characters through ConvertSapDate, and 17 with at least 6 through ConvertSapTime.
    /// Anything else, null or short values included, is written unchanged, since no
    /// ignoreInvalidDates rule applies here.
    /// </summary>
    public void ApplyParamValues()
    {
      for (int index1 = 0; index1 < this.rows.U(); ++index1)
      {
        ResultRow flm = this.rows.k(index1);
        for (int index2 = 0; index2 < this.parameters.Length; ++index2)
        {
          string s = flm.Br(this.parameters[index2].FieldName);
          if (this.parameters[index2].ReflectValue)
            this.Command.rw(this.parameters[index2].FieldName, this.Command.aa(this.parameters[index2].FieldName));
          else if (this.parameters[index2].Length == 8 || this.parameters[index2].Length == 11 || this.parameters[index2].Length == 7)
          {
            s = SapMetadataBase.NormalizeSortOrder(s);
            this.Command.rw(this.parameters[index2].FieldName, s);
          }
          else if (this.parameters[index2].Length == 5 && s != null && s.Length >= 8)
          {
            s = this.ConvertSapDate(s, 0, 0);
            this.Command.rw(this.parameters[index2].FieldName, s);
          }
          else if (this.parameters[index2].Length == 17 && s != null && s.Length >= 6)
          {
            s = SapMetadataBase.ConvertSapTime(s);
            this.Command.rw(this.parameters[index2].FieldName, s);
          }
          else
            this.Command.rw(this.parameters[index2].FieldName, s);
        }
        this.Command.ew();
      }
    }

    public void Visit(ResultRow e)
    {
      this.rows.Add((object) e);
    }
  }
}
