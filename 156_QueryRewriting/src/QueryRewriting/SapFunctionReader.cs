/*
 * Calls an SAP function module for a query and turns its results into output rows, in one of two
 * ways. When g.J() holds, parameter metadata decides which output parameters and tables are
 * returned. Inputs then come from the statement or from request values. Rows are pulled a page at
 * a time through a handle kept in the state store under "iterator", so a later request carrying
 * rows@next resumes it. Otherwise inputs come from the WHERE clause and from prefixed request
 * values, and the call runs to completion. Visit buffers its rows and BuildReturnTable writes
 * them. The type-code dictionaries steer date, time and sort conversions on the way out.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.CompilerServices;

using EvdeFen.Util;
using EvdeFen.Sql;

using QueryRewriting;

namespace QueryRewriting
{
  internal class SapFunctionReader : SapMetadataBase, IKeyProvider2, IReportVisitor
  {
    /// <summary>
    /// Rows buffered by Visit while streamRows is false. BuildReturnTable writes them after the
    /// call, so the list must be cleared before each call.
    /// </summary>
    private RowValues pendingRows = new RowValues();
    private FPS inputTableRows = new FPS();
    /// <summary>
    /// Column name to type code, filled from kind 3 parameters whose code is not 16. Visit and
    /// CopyRowValues convert only the columns listed here.
    /// </summary>
    private PropertyDictionary<string, int> columnTypes = new PropertyDictionary<string, int>();
    /// <summary>
    /// Lower-cased parameter name to type code. SetInputParameter looks names up lower-cased, so
    /// both sides must stay lower case.
    /// </summary>
    private PropertyDictionary<string, int> parameterTypes = new PropertyDictionary<string, int>();
    /// <summary>
    /// Lower-cased parameter name to a map of that structure's column names and type codes, built
    /// by ParseStructInfo from StructInfo JSON.
    /// </summary>
    private PropertyDictionary<string, PropertyDictionary<string, int>> structureTypes = new PropertyDictionary<string, PropertyDictionary<string, int>>();
    /// <summary>
    /// Starts true. ApplyKey sets it false before the buffered call, which switches Visit from
    /// writing rows at once to collecting them.
    /// </summary>
    private bool streamRows = true;
    /// <summary>
    /// When true, ConvertValue turns type 5 or 17 values it cannot convert into null instead of
    /// passing them through.
    /// </summary>
    private bool ignoreInvalidDates = false;
    public string GetKeyText()
    {
      string str = "";
      return str;
    }

    /// <summary>
    /// Builds the call's inputs and output lists, then either resumes a stored iterator or starts a
    /// new call. Rows reach the output through ReadPage, or through Visit and BuildReturnTable.
    /// </summary>
    public void ApplyKey(RequestContext e)
    {
      this.Initialize(e);
      ICommandText g = (ICommandText) e.Bn("query");
      this.ignoreInvalidDates = Connection.Po("IgnoreInvalidDates", false);
      ProcedureParameterInfo[] h = (ProcedureParameterInfo[]) null;
      // Only this branch reads procedure metadata. When g.J() is false, inputs come from the WHERE
      // clause through CollectParameters instead, and h stays null.
      if (g.J())
      {
        try
        {
          // Each operation fetches the parameter list of the named procedure in the same way. Any
          // failure is rethrown wrapped in EncodingException.
          SelectQuery j = g.m();
          if (g.Y() == ChangeOperation.Execute)
            h = Connection.Y((string) null, (string) null, j.GetName());
          else if (g.Y() == ChangeOperation.Call)
            h = Connection.Y((string) null, (string) null, j.GetName());
          else
            h = Connection.Y((string) null, (string) null, j.GetName());
        }
        catch (Exception ex)
        {
          throw new EncodingException(ex);
        }
        // qfx1 collects table-bound parameter names, qfx2 their table names and qfx3 scalar output
        // parameters. qfx4 holds the upper-cased table names requested in ReturnTables. The first
        // three are kept free of duplicates.
        ResultList<string> qfx1 = new ResultList<string>();
        ResultList<string> qfx2 = new ResultList<string>();
        ResultList<string> qfx3 = new ResultList<string>();
        ResultList<string> qfx4 = new ResultList<string>();
        string[] strArray1 = (string[]) null;
        // With ReturnTables empty, qfx4 stays empty, which lets every table through the filter
        // below.
        if (!StringUtil2.CZ(e.aa("ReturnTables")))
        {
          strArray1 = StringUtil2.kP(e.aa("ReturnTables"), true);
          for (int index = 0; index < strArray1.Length; ++index)
            qfx4.Add(strArray1[index].ToUpper());
        }
        foreach (ProcedureParameterInfo parameter in h)
        {
          // Kind 1 only records the type and any structure layout, which are used to convert input
          // values later.
          if (parameter.W() == 1)
          {
            string lower = parameter.X().ToLower();
            this.parameterTypes.W(lower, parameter.E());
            string structInfo = parameter.ResolveText("StructInfo");
            if (!StringUtil2.CZ(structInfo))
              this.ParseStructInfo(lower, structInfo);
          }
          else if (parameter.W() == 2)
          {
            // Kind 2 is recorded for input conversion as well, and is listed as a scalar output
            // when it has no StructInfo.
            string lower = parameter.X().ToLower();
            string structInfo = parameter.ResolveText("StructInfo");
            if (StringUtil2.CZ(structInfo) && !qfx3.Contains(parameter.X()))
              qfx3.Add(parameter.X());
            this.parameterTypes.W(lower, parameter.E());
            if (!StringUtil2.CZ(structInfo))
              this.ParseStructInfo(lower, structInfo);
          }
          else if (parameter.W() == 3)
          {
            // Kind 3 with a table name is returned only if no tables were requested, "*" was
            // requested, or its table name is listed. Kind 3 without a table name counts as a
            // scalar output.
            string str1 = parameter.ResolveText("other:tablename");
            if (!StringUtil2.CZ(str1))
            {
              // For example, ReturnTables "A,*" puts A and * in qfx4, so every table passes. With
              // "A" alone, only a parameter whose table name equals A passes.
              if (qfx4.ra() == 0 || qfx4.Contains("*") || qfx4.Contains(str1))
              {
                if (!qfx1.Contains(parameter.X()))
                  qfx1.Add(parameter.X());
                if (!qfx2.Contains(str1))
                  qfx2.Add(str1);
              }
            }
            else if (!qfx3.Contains(parameter.X()))
              qfx3.Add(parameter.X());
            // Code 16, which is also the fallback in ParseStructInfo, is left out, so such columns
            // are written without conversion.
            if (parameter.E() != 16)
            {
              this.columnTypes.W(parameter.X(), parameter.E());
            }
          }
        }
        // An empty list writes nothing. OutputParams instead falls back to PushNone when there are
        // no scalar outputs.
        SapFunctionReader.WriteList(this.RequestContext, qfx1, "OutputHashKeys");
        SapFunctionReader.WriteList(this.RequestContext, qfx2, "OutputTables");
        if (qfx3.ra() > 0)
          SapFunctionReader.WriteList(this.RequestContext, qfx3, "OutputParams");
        else
          this.RequestContext.sf("OutputParams", "PushNone");
      }
      else
        this.CollectParameters(g.c().Tf());
      // A non-empty rows@next together with a stored iterator marks a follow-up request for the
      // next page of an earlier call. Its value is the offset where that page starts.
      string key = e.aa("rows@next");
      StateStore qfi = (StateStore) e.Bn("statestore");
      HandleReleaser qsi = (HandleReleaser) qfi.LC("iterator");
      if (qsi != null && !StringUtil2.CZ(key))
      {
        // Passing the offset lets ReadPage stamp rows@next values counted from the first row of
        // the whole result.
        this.ReadPage(qsi.Handle, StringUtil2.CG(key), Connection.Py("PageSize", 50000), e, this.columnTypes);
      }
      else
      {
        if (!g.J())
        {
          // Rows of this call are buffered by Visit rather than written as they arrive.
          this.streamRows = false;
          // Each real column that carries both a field name and a table name is mapped under its
          // column name, with the table as Label and the field as SourceType. Pseudo columns that
          // have a request value are passed as plain parameters instead.
          ColumnInfo2[] wFnArray = SapMetadataBase.GetTableFields(e, g.c().Tv().GetName());
          FPS fpsx = new FPS();
          for (int index = 0; index < wFnArray.Length; ++index)
          {
            string sQLObject = wFnArray[index].J();
            string j = wFnArray[index].ResolveText("other:fieldname");
            string str = wFnArray[index].ResolveText("other:tablename");
            bool si = wFnArray[index].Si();
            if (!StringUtil2.CZ(j) && !StringUtil2.CZ(str) && !si)
            {
              SapMetadataBase.ColumnMetadata objB = new SapMetadataBase.ColumnMetadata(this.TypeMapping);
              objB.SourceType = j;
              objB.Label = str;
              fpsx.b(sQLObject, (object) objB);
            }
            else if (StringUtil2.uD(wFnArray[index].ResolveText("IsPseudoColumn"), false) && !StringUtil2.CZ(e.aa(sQLObject)))
              this.RequestContext.sf("param:" + sQLObject, e.aa(sQLObject));
          }
          // input_tables is a comma-separated list of name prefixes, INPUT_ when empty.
          string str1 = e.aa("input_tables");
          if (StringUtil2.CZ(str1))
            str1 = "INPUT_";
          string[] strArray1 = StringUtil2.kX(str1, ',');
          foreach (string str2 in strArray1)
          {
            // Every request value whose name starts with the prefix is an input candidate. Its
            // full name, upper-cased, is then checked against the mapped columns.
            string[] strArray2 = e.eh().BK(str2 + "*");
            for (int index = 0; index < strArray2.Length; ++index)
            {
              this.inputTableRows.b(strArray2[index], e.rx(strArray2[index], 0));
              // A matched name that is not a mapped column becomes a scalar parameter.
              if (!fpsx.ContainsKey(strArray2[index].ToUpper()))
              {
                // The matched prefix, such as "INPUT_", is removed, which leaves the parameter name.
                this.RequestContext.sf("param:" + strArray2[index].Substring(str2.Length), e.aa(strArray2[index]));
              }
              else
              {
                SapMetadataBase.ColumnMetadata objB = (SapMetadataBase.ColumnMetadata) fpsx.S(strArray2[index].ToUpper());
                for (int index1 = 0; index1 < e.aw(strArray2[index]); ++index1)
                {
                  // For each row index, the table name and row number are written, then the value
                  // under a key joined from table, field and row. For example, table T, field F
                  // and row 2 are joined as T, F, 2 with NameSeparator between them.
                  this.RequestContext.sf("InputTableName#", objB.Label);
                  this.RequestContext.sf("InputTableRow#", string.Concat((object) index1));
                  ResultRow row = this.RequestContext;
                  string[] strArray3 = new string[3];
                  strArray3[0] = objB.Label;
                  strArray3[1] = objB.SourceType;
                  strArray3[2] = string.Concat((object) index1);
                  string key1 = ParameterUtils.JoinWithSeparator(strArray3, this.NameSeparator);
                  row.sf(key1, e.rx(strArray2[index], index1));
                }
              }
            }
          }
          // The call runs to completion with this object as visitor, so every result row sits in
          // pendingRows before BuildReturnTable writes them.
          this.RequestContext.sf("Function", e.aa("function"));
          string str4 = e.aa("returntables");
          this.RequestContext.sf("OutputTables", str4);
          this.pendingRows.Clear();
          ((IExecutionHost) e).oM((IKeyProvider2) new RfcFunctionCaller(), this.RequestContext, (IReportVisitor) this);
          this.BuildReturnTable();
        }
        else
        {
          if (g.Y() == ChangeOperation.Execute)
          {
            // For an Execute statement, each argument expression is evaluated to a string and set
            // under its own name. Evaluation failures are wrapped in EncodingException.
            ExpressionList<Expression2> qhw = g.ST().Th();
            for (int index = 0; index < qhw.l(); ++index)
            {
              Expression2 qji = qhw.t(index);
              string str = "";
              try
              {
                str = qji.TM().Ta().c("");
              }
              catch (Exception ex)
              {
                throw new EncodingException(ex);
              }
              this.SetInputParameter(qji.F(), str);
            }
          }
          else
          {
            // Otherwise each kind 1 or kind 2 parameter that has a non-empty request value of the
            // same name becomes an input.
            foreach (ProcedureParameterInfo parameter in h)
            {
              if ((parameter.W() == 2 || parameter.W() == 1) && !StringUtil2.CZ(e.aa(parameter.X())))
                this.SetInputParameter(parameter.X(), e.aa(parameter.X()));
            }
          }
          // The function name comes from the request, with the upper-cased procedure name as
          // fallback.
          string str5 = e.aa("function");
          if (StringUtil2.CZ(str5))
          {
            try
            {
              SelectQuery j = g.m();
              if (j != null)
                str5 = j.GetName().ToUpper();
            }
            catch (Exception ex)
            {
              throw new EncodingException(ex);
            }
          }
          this.RequestContext.sf("Function", str5);
          this.RequestContext.sf("PushType", "FunctionModule");
          this.pendingRows.Clear();
          this.RequestContext.sf("PushType", "Iterate");
          // The call starts as an open handle instead of running to completion. Timeout defaults
          // to 60 and PageSize to 50000.
          ResourceHandle a = e.sd((IKeyProvider2) new RfcFunctionCaller(), this.RequestContext);
          a.BB(Connection.Py("Timeout", 60));
          int count = Connection.Py("PageSize", 50000);
          a.Bw(count * 5);
          a.Ba(1);
          // The handle is stored under "iterator", so the rows@next branch above can continue it
          // on a later request.
          qsi = new HandleReleaser(a);
          qfi.oz("iterator", (object) qsi);
          // The first page starts at offset 0.
          this.ReadPage(a, 0, count, e, this.columnTypes);
        }
      }
    }

    /// <summary>
    /// Joins the list with commas into column h; for example, A and B give "A,B". An empty list
    /// returns early and leaves h as it was.
    /// </summary>
    private static void WriteList(ResultRow e, ResultList<string> g, string h)
    {
      if (g.ra() <= 0)
        return;
      TextBuilder fod = new TextBuilder();
      using (RowEnumerator<string> enumerator = g.c())
      {
        while (enumerator.MoveNext())
        {
          string str = enumerator.Current;
          fod.Md(((fod.D() > 0 ? "," : "") + str));
        }
      }
      e.sf(h, fod.ToString());
    }

    /// <summary>
    /// Copies at most h rows from the handle, converting typed columns through CopyRowValues and
    /// passing each row to e.Be. Only a page that fills up marks its last row with rows@next set to
    /// g plus h. For example, with g 50000 and h 50000, the page's 50000th row gets 100000. A short
    /// page sets no marker, which ends paging.
    /// </summary>
    private void ReadPage(ResourceHandle e, int g, int h, RequestContext j, PropertyDictionary<string, int> o)
    {
      int index = 0;
      while (e.xo() && index < h)
      {
        ++index;
        ResultRow a = e.xu();
        this.CopyRowValues(a, j);
        if (index == h)
          a.sf("rows@next", string.Concat((object) (index + g)));
        e.Be(j);
      }
    }

    /// <summary>
    /// Sets one input under its name with any leading '@' removed, and does nothing for an empty
    /// value. A value ending in #TEMP (any case), or starting with '&lt;', '[' or '{', is loaded as
    /// a set of rows and written as table rows. Anything else becomes a param: entry.
    /// </summary>
    private void SetInputParameter(string e, string g)
    {
      if (e.IndexOf('@') == 0)
        e = StringHelper.N(e, 1);
      if (StringUtil2.CZ(g))
        return;
      if (g.ToUpper().Contains("#TEMP") && g.ToUpper().IndexOf("#TEMP") == g.Length - 5 || g.IndexOf('<') == 0 || g.IndexOf('[') == 0 || g.IndexOf('{') == 0)
      {
        BulkRowsManager tmp = Connection.yw();
        ResultRow[] flmArray = new ResultRow[0];
        try
        {
          flmArray = RowsetLoader.LoadRows(tmp, g, e, "", true, true);
        }
        catch (Exception ex)
        {
          throw new EncodingException(ex);
        }
        PropertyDictionary<string, int> wse = new PropertyDictionary<string, int>();
        // Columns are converted only when ParseStructInfo recorded a layout for this parameter.
        // Otherwise the empty map leaves every value unchanged.
        if (this.structureTypes.ContainsKey(e.ToLower()))
          wse = this.structureTypes.Y(e.ToLower());
        for (int index1 = 0; index1 < flmArray.Length; ++index1)
        {
          // Each loaded row is written like an input table row: name and row number first, then
          // one name, column and row key per column.
          this.RequestContext.sf("InputTableName#", e);
          this.RequestContext.sf("InputTableRow#", string.Concat((object) index1));
          string[] strArray = flmArray[index1].xj();
          for (int index2 = 0; index2 < strArray.Length; ++index2)
          {
            string str1 = strArray[index2];
            string str3 = wse.Y() != 0 ? this.ConvertStructValue(wse, str1, flmArray[index1].Br(str1)) : flmArray[index1].Br(str1);
            ResultRow row = this.RequestContext;
            string[] strArray1 = new string[3];
            strArray1[0] = e;
            strArray1[1] = str1;
            strArray1[2] = string.Concat((object) index1);
            string key1 = ParameterUtils.JoinWithSeparator(strArray1, this.NameSeparator);
            row.sf(key1, str3);
          }
        }
      }
      else
      {
        // A scalar with a known type goes through ConvertSapDateValue. A failed conversion is
        // ignored and the raw value is kept.
        if (this.parameterTypes.ContainsKey(e.ToLower()))
        {
          int count = this.parameterTypes.Y(e.ToLower());
          try
          {
            g = this.ConvertSapDateValue(g, count);
          }
          catch (Exception)
          {
          }
        }
        this.RequestContext.sf("param:" + e, g);
      }
    }

    /// <summary>
    /// Writes each buffered row as an output row with a running id from 1. Its values are written
    /// under the Table plus separator plus Name key and again under the bare Name.
    /// </summary>
    public void BuildReturnTable()
    {
      int num1 = 1;
      for (int index1 = 0; index1 < this.pendingRows.p(); ++index1)
      {
        ResultRow fx = (ResultRow) this.pendingRows.U(index1);
        this.Command.rw("id", string.Concat((object) num1++));
        for (int index2 = 0; index2 < fx.Bs("Name"); ++index2)
        {
          // A name without a Value at the same index gets no table-qualified key.
          if (fx.Bs("Value") > index2)
          {
            RequestContext command = this.Command;
            string[] s = new string[2];
            s[0] = fx.Br("Table");
            s[1] = fx.sh("Name", index2);
            string key1 = ParameterUtils.JoinWithSeparator(s, this.NameSeparator);
            string s1 = fx.sh("Value", index2);
            command.rw(key1, s1);
          }
        }
        for (int index2 = 0; index2 < fx.Bs("Name"); ++index2)
        {
          string key = fx.sh("Name", index2);
          string s2 = fx.sh("Value", index2);
          this.Command.rw(key, s2);
        }
        this.Command.ew();
        // The check runs after ew, so a RETURN row is already written when its error is raised. A
        // TYPE of E raises EncodingException. The first non-empty MESSAGE field supplies the text,
        // together with the function name.
        if ("RETURN".Equals(fx.Br("Table")))
        {
          bool flag = false;
          string str1 = "";
          for (int index2 = 0; index2 < fx.Bs("Name"); ++index2)
          {
            if (fx.Bs("Value") > index2)
            {
              if (fx.sh("Name", index2).Equals("TYPE") && fx.sh("Value", index2).Equals("E"))
                flag = true;
              else if (fx.sh("Name", index2).StartsWith("MESSAGE") && !StringUtil2.CZ(fx.sh("Value", index2)))
              {
                if (str1.Length > 0)
                {
                  str1 += " | ";
                }
                else
                {
                  string format = "Error returned from SAP when retrieving data from {0}. {1} = {2}";
                  object[] objArray = new object[3];
                  objArray[0] = this.Command.aa("function");
                  objArray[1] = fx.sh("Name", index2);
                  objArray[2] = fx.sh("Value", index2);
                  str1 = SapMessages.Format(format, objArray);
                }
              }
            }
          }
          // Without TYPE E nothing is thrown, even when messages exist. With TYPE E but no
          // message, the exception text is empty.
          if (flag)
            throw new EncodingException(str1);
        }
      }
    }

    /// <summary>
    /// While buffering, the row is only stored. Otherwise its Name/Value pairs become columns,
    /// typed ones converted, and the Name and Value columns are dropped. Typed columns present
    /// directly on the row are also converted and written before the row is emitted.
    /// </summary>
    public void Visit(ResultRow e)
    {
      if (!this.streamRows)
      {
        this.pendingRows.Add((object) e);
      }
      else
      {
        int num = e.Bs("Name");
        for (int index = 0; index < num; ++index)
        {
          string key1 = e.sh("Name", index);
          string s = e.sh("Value", index);
          if (this.columnTypes.ContainsKey(key1))
          {
            int keytype = this.columnTypes.Y(key1);
            s = this.ConvertValue(s, keytype);
          }
          this.Command.rw(key1, s);
        }
        this.Command.aB("Name");
        this.Command.aB("Value");
        Cursor fpe = this.columnTypes.G();
        while (fpe.xi())
        {
          string key1 = (string) fpe.xC();
          string key2 = e.Br(key1);
          if (!StringUtil2.CZ(key2))
          {
            string str = this.ConvertValue(key2, this.columnTypes.Y(key1));
            this.Command.rw(key1, str);
          }
        }
        this.Command.ew();
      }
    }

    /// <summary>
    /// Copies the row into g the same way Visit's streaming path does, without emitting it. It also
    /// rewrites typed columns in place on e, found through the index map from e.xn(). Columns
    /// missing from that map, or empty, stay as they are.
    /// </summary>
    public void CopyRowValues(ResultRow e, RequestContext g)
    {
      int num = e.Bs("Name");
      for (int index = 0; index < num; ++index)
      {
        string key1 = e.sh("Name", index);
        string s = e.sh("Value", index);
        if (this.columnTypes.ContainsKey(key1))
        {
          int keytype = this.columnTypes.Y(key1);
          s = this.ConvertValue(s, keytype);
        }
        g.rw(key1, s);
      }
      g.aB("Name");
      g.aB("Value");
      Hashtable hashtable = e.xn();
      Cursor fpe = this.columnTypes.G();
      while (fpe.xi())
      {
        string key1 = (string) fpe.xC();
        string s = e.Br(key1);
        if (!StringUtil2.CZ(s) && hashtable.ContainsKey((object) key1))
        {
          s = this.ConvertValue(s, this.columnTypes.Y(key1));
          e.sf((int) hashtable[(object) key1], s);
        }
      }
    }

    /// <summary>
    /// Codes 8, 11 and 7 go through NormalizeSortOrder. Code 5 with at least eight digits goes
    /// through ConvertSapDate, and code 17 with at least six digits through ConvertSapTime. Other
    /// type 5 or 17 values become null when ignoreInvalidDates is set, and are otherwise kept. For
    /// example, a type 5 value "1234567" has only seven digits, so it becomes null or stays
    /// unchanged. All other codes pass through.
    /// </summary>
    private string ConvertValue(string e, int g)
    {
      if (g != 8 && g != 11 && g != 7)
      {
        if (!SapMetadataBase.IsAllDigits(e))
        {
          if ((g == 5 || g == 17) && this.ignoreInvalidDates)
            e = (string) null;
        }
        else if (g != 5 || e.Length < 8)
        {
          if (g == 17 && e.Length >= 6)
            e = SapMetadataBase.ConvertSapTime(e);
          else if ((g == 5 || g == 17) && this.ignoreInvalidDates)
            e = (string) null;
        }
        else
          e = this.ConvertSapDate(e, 0, 0);
      }
      else
        e = SapMetadataBase.NormalizeSortOrder(e);
      return e;
    }

    /// <summary>
    /// Walks the WHERE predicate. Each column-equals-variable comparison becomes an input named
    /// after the column, and other comparisons and node kinds are skipped. Only AND may join
    /// conditions; any other logical operator throws NotSupported with code 393220. For example, A
    /// = v AND B = w, with variables on the right, sets A and B, while an OR throws.
    /// </summary>
    private void CollectParameters(PredicateNode e)
    {
      if (e is BinaryExpression)
      {
        BinaryExpression qhe = (BinaryExpression) e;
        if (qhe.G() == ConditionOperator.Equal && qhe.U() is ColumnReference && qhe.N() is VariableExpression)
        {
          ColumnReference column = (ColumnReference) qhe.U();
          string value = ((VariableExpression) qhe.N()).GetScope().c("");
          this.SetInputParameter(column.F(), value);
        }
      }
      else
      {
        if (!(e is LogicalCondition))
          return;
        LogicalCondition qhb = (LogicalCondition) e;
        if (qhb.GetKind() != LogicalOperator.And)
          throw ExceptionConverter.WrapRecord(new ErrorRecord.ErrorRecordBuilder().WithSource(ErrorCode.NotSupported).WithCode(393220).WithMessageFormat("The operator '{0}' is not supported.", new object[1]
          {
            (object) qhb.GetKind().ToString()
          }).Complete());
        if (qhb.GetLeft() is PredicateNode)
          this.CollectParameters((PredicateNode) qhb.GetLeft());
        if (!(qhb.GetRight() is PredicateNode))
          return;
        this.CollectParameters((PredicateNode) qhb.GetRight());
      }
    }

    /// <summary>
    /// An empty value becomes "". Otherwise the column is looked up upper-cased in the structure's
    /// map and converted by its type code. Conversion errors propagate here, unlike on the scalar
    /// path of SetInputParameter.
    /// </summary>
    private string ConvertStructValue(PropertyDictionary<string, int> e, string g, string h)
    {
      if (StringUtil2.CZ(h))
      {
        return "";
      }
      else
      {
        if (e.ContainsKey(g.ToUpper()))
        {
          int b = e.Y(g.ToUpper());
          h = this.ConvertSapDateValue(h, b);
        }

        return h;
      }
    }

    /// <summary>
    /// Reads the JSON array at /json/ plus the lower-cased parameter name, and maps each element's
    /// ColumnName to its DataType, with 16 as the fallback passed to the parse. Elements are
    /// addressed from 1, so the loop runs from 1 to the count.
    /// </summary>
    private void ParseStructInfo(string e, string g)
    {
      JsonNavigator wGVar = new JsonNavigator();
      wGVar.bT("StringProcessingOptions=1");
      wGVar.c(g);
      wGVar.bW("/json/" + e);
      int index2 = wGVar.w();
      PropertyDictionary<string, int> wseKeyTypes = new PropertyDictionary<string, int>();
      for (int index1 = 1; index1 < index2 + 1; ++index1)
      {
        wGVar.bW("/json/" + e + "/[" + (object) index1 + "]/DataType");
        int key = StringUtil2.uB(wGVar.B(), 16);
        wGVar.bW("/json/" + e + "/[" + (object) index1 + "]/ColumnName");
        string index3 = wGVar.B();
        wseKeyTypes.W(index3, key);
      }
      this.structureTypes.W(e, wseKeyTypes);
    }
  }
}
