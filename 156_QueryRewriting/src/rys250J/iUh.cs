/*
 * Runs a function through the context and turns its results into output rows in one of two modes.
 * When query.G() is true, parameter metadata decides output tables, output parameters and type
 * conversions; inputs come from the query or the context, and results are read in pages from an
 * iterator kept in the state store, so a later call carrying rows@next resumes after the last
 * page. Otherwise inputs come from context values named by prefix, CI buffers the rows during wS,
 * and G emits them afterwards, throwing when a RETURN row has TYPE E. Both modes convert values
 * through ConvertValue using columnTypes.
 */
using System;
using System.Collections;
using System.Threading;

namespace rys250J
{
  internal class iUh : iSU, AY, QiX
  {
    /// <summary>
    /// pendingRows holds rows CI receives while streamRows is false, for G to emit after wS
    /// returns; inputValues records context.tm(name, 0) for each matched input name.
    /// </summary>
    private iVB pendingRows = new iVB();
    private iVd inputValues = new iVd();
    /// <summary>
    /// columnTypes maps result column names, as the parameters give them, to type codes for CI and
    /// V; paramTypes is keyed by lower-cased names to match the name.ToLower() lookup in AddInput;
    /// structTypes maps a lower-cased parameter name to the column-to-type map from LoadStructInfo.
    /// </summary>
    private rkB<string, int> columnTypes = new rkB<string, int>();
    private rkB<string, int> paramTypes = new rkB<string, int>();
    private rkB<string, rkB<string, int>> structTypes = new rkB<string, rkB<string, int>>();
    /// <summary>
    /// streamRows is set to false only on the path that buffers rows for G; ignoreInvalidDates is
    /// read in aY before any conversion runs.
    /// </summary>
    private bool streamRows = true;
    private bool ignoreInvalidDates = false;
    override public string xn()
    {
      string result = "";

      return result;
    }

    override public void aY(iej context)
    {

      i(context);
      QZU query = ((QZU)(context.Ro("query")));
      ignoreInvalidDates = R.uD("IgnoreInvalidDates", false);

      reW[] parameters = null;
      rBj procedure;
      if (query.G())
      {
        // Any exception while reading the procedure or its parameters is rethrown wrapped in Fe.
        try
        {
          procedure = query.P();
          if (query.s().Equals((rQe)18))
          {
            parameters = R.T("", "", procedure.l());
          }
          else if (query.s().Equals((rQe)19))
          {
            parameters = R.T("", "", procedure.l());
          }
          else
          {
            parameters = R.T("", "", procedure.l());
          }
        }
        catch (Exception ex)
        {
          throw new Fe(ex);
        }

        QiL<string> hashKeys = new QiL<string>();
        QiL<string> outputTables = new QiL<string>();
        QiL<string> outputParams = new QiL<string>();
        QiL<string> returnTables = new QiL<string>();

        string[] returnTableNames = null;
        // ReturnTables is split and upper-cased; when it is empty or contains "*", every
        // table-bound parameter passes the filter in the kind 3 branch.
        if (tQ.nd(context.RC("ReturnTables")) == false)
        {
          returnTableNames = tQ.ba(context.RC("ReturnTables"), true);
          for (int i1 = 0; i1 < returnTableNames.Length; i1++)
          {
            returnTables.Add(returnTableNames[i1].ToUpper());
          }
        }

        string paramName;

        // param.h() sorts each parameter: kind 1 records a type, kind 2 records a type and becomes
        // an output parameter unless it has StructInfo, and kind 3 becomes an output table or,
        // without other:tablename, an output parameter.
        for (int i2 = 0; i2 < parameters.Length; i2++)
        {
          reW param = (reW)parameters[i2];

          if (param.h() == 1)
          {
            paramName = param.U().ToLower();
            paramTypes.e(paramName, param.V());
            string structInfo = param.gE("StructInfo");
            if (tQ.nd(structInfo) == false)
              LoadStructInfo(paramName, structInfo);
          }
          else if (param.h() == 2)
          {
            paramName = param.U().ToLower();
            string structInfo = param.gE("StructInfo");
            if (tQ.nd(structInfo) && outputParams.Contains(param.U()) == false)
              outputParams.Add(param.U());

            paramTypes.e(paramName, param.V());
            if (tQ.nd(structInfo) == false)
              LoadStructInfo(paramName, structInfo);
          }
          else if (param.h() == 3)
          {

            string tableName = param.gE("other:tablename");
            if (tQ.nd(tableName) == false)
            {
              // A table is kept when no ReturnTables filter was given, the filter holds "*", or it
              // names the table; the Contains checks keep hashKeys and outputTables free of
              // duplicates.
              if (returnTables.to() == 0 || returnTables.Contains("*") || returnTables.Contains(tableName))
              {
                if (hashKeys.Contains(param.U()) == false)
                  hashKeys.Add(param.U());
                if (outputTables.Contains(tableName) == false)
                  outputTables.Add(tableName);
              }
            }
            else
            {
              if (outputParams.Contains(param.U()) == false)
                outputParams.Add(param.U());
            }

            // Type code 16 is not recorded here, so such a column reaches CI and V without
            // conversion.
            if (param.V() != 16)
            {
              this.columnTypes.e(param.U(), param.V());
            }
          }
        }

        JoinList(ebm, hashKeys, "OutputHashKeys");
        JoinList(ebm, outputTables, "OutputTables");

        // OutputParams is always sent, either as the joined names or as PushNone, whereas JoinList
        // writes nothing for the two lists above when they are empty.
        if (outputParams.to() > 0)
        {
          JoinList(ebm, outputParams, "OutputParams");
        }
        else
        {
          ebm.vB("OutputParams", "PushNone");
        }
      }
      else
      {
        // Without procedure metadata, inputs come from the query's filter tree through
        // ExtractFilters, which calls AddInput for each qualifying comparison.
        ExtractFilters(query.r().BH());
      }

      string nextRow = context.RC("rows@next");
      QiU stateStore = (QiU)(context.Ro("statestore"));
      Qkg iteratorState = (Qkg)(stateStore.Cv("iterator"));

      // A stored iterator together with a rows@next value means an earlier call already ran the
      // function, so the next page is read from that offset without running it again, with
      // PageSize defaulting to 50000.
      if (iteratorState != null && tQ.nd(nextRow) == false)
      {

        ReadPage(iteratorState.D, tQ.Hg(nextRow), Convert.ToInt32(R.uu("PageSize", 50000)), context, columnTypes);
      }

      else if (query.G() == false)
      {
        // From here rows are buffered: with streamRows false, CI appends to pendingRows and G
        // emits them once wS returns.
        streamRows = false;

        riB[] columns = iSU.k(context, query.r().BC().l());

        iVd tableColumns = new iVd();
        for (int i = 0; i < columns.Length; i++)
        {
          string columnName;
          string fieldName;

          columnName = columns[i].A();

          fieldName = columns[i].gE("other:fieldname");
          string tableName = columns[i].gE("other:tablename");
          bool isPseudo = columns[i].TT();

          // Only columns with both other:fieldname and other:tablename and no TT() flag become
          // input table fields; other columns marked IsPseudoColumn forward their context value as
          // a param: entry.
          if (tQ.nd(fieldName) == false && tQ.nd(tableName) == false && isPseudo == false)
          {
            eYD field = new eYD(ebo);
            field.K = fieldName;
            field.b = tableName;
            tableColumns.c(columnName, field);
          }
          else
          {
            if (tQ.ES(columns[i].gE("IsPseudoColumn"), false) == true)
            {
              if (tQ.nd(context.RC(columnName)) == false)
              {
                ebm.vB("param:" + columnName, context.RC(columnName));
              }
            }
          }
        }
        // input_tables holds comma-separated name prefixes and defaults to INPUT_; every context
        // name matching prefix* counts as an input.
        string inputTables = context.RC("input_tables");
        if (tQ.nd(inputTables))
          inputTables = "INPUT_";
        string[] prefixes = tQ.bS(inputTables, ',');
        foreach (string prefix in prefixes)
        {
          string[] inputNames = context.ot().pD(prefix + "*");
          for (int i = 0; i < inputNames.Length; i++)
          {
            inputValues.c(inputNames[i], context.tm(inputNames[i], 0));
            // The lookup uses the upper-cased input name; an input that matches no table column is
            // sent as a scalar parameter instead of table rows.
            if (tableColumns.ContainsKey(inputNames[i].ToUpper()) == false)
            {
              // The matched prefix, such as "INPUT_", is removed from the name.
              ebm.vB("param:" + inputNames[i].Substring(prefix.Length), context.RC(inputNames[i]));
            }
            else
            {
              eYD field = (eYD)(tableColumns.e(inputNames[i].ToUpper()));
              // A matched input sends one group per value, tagged with the table name and row
              // index, under a key built from table, field and row number.
              for (int row = 0; row < context.RB(inputNames[i]); ++row)
              {
                ebm.vB("InputTableName#", field.b);
                ebm.vB("InputTableRow#", row + "");

                ebm.vB(iAc.aC(new string[] { field.b, field.K, row + "" }, ebn), context.tm(inputNames[i], row));
              }
            }
          }
        }
        ebm.vB("Function", context.RC("function"));
        string returnTableList = context.RC("returntables");
        ebm.vB("OutputTables", returnTableList);

        // pendingRows is cleared before wS so G emits only the rows of this call.
        pendingRows.Clear();
        ((ieg)context).wS(new iSi(), ebm, this);
        G();
      }
      else
      {
        // This branch runs only when query.G() is true, so parameters was filled above; type 18
        // queries take inputs from the literals in query.Vc().Bm(), others from context values of
        // kind 1 or 2 parameters.
        if (query.s().Equals(((rQe)18)))
        {
          QUk<QUV> inputs = query.Vc().Bm();
          for (int j = 0; j < inputs.s(); j++)
          {
            QUV input = inputs.V(j);
            string inputValue = "";
            try
            {
              inputValue = input.BS().Bo().P("");
            }
            catch (Exception ex)
            {
              throw new Fe(ex);
            }
            AddInput(input.r(), inputValue);
          }
        }
        else
        {
          reW[] paramList = parameters;
          for (int i3 = 0; i3 < paramList.Length; i3++)
          {
            reW param = (reW)paramList[i3];
            if ((param.h() == 2 || param.h() == 1) && tQ.nd(context.RC(param.U())) == false)
            {
              AddInput(param.U(), context.RC(param.U()));
            }
          }
        }

        // An empty function value falls back to the procedure name, upper-cased.
        string function = context.RC("function");
        if (tQ.nd(function))
        {
          try
          {
            procedure = query.P();
            if (procedure != null)
            {
              function = procedure.l().ToUpper();
            }
          }
          catch (Exception ex)
          {
            throw new Fe(ex);
          }
        }
        ebm.vB("Function", function);
        ebm.vB("PushType", "FunctionModule");

        pendingRows.Clear();
        ebm.vB("PushType", "Iterate");

        iXZ iterator = context.tS(new iSi(), ebm);
        iterator.pm(Convert.ToInt32(R.uu("Timeout", 60)));
        // With the default PageSize of 50000, pB receives 250000; Timeout defaults to 60.
        int pageSize = Convert.ToInt32(R.uu("PageSize", 50000));
        iterator.pB(pageSize * 5);
        iterator.pC(1);
        iteratorState = new Qkg(iterator);

        // The iterator is stored under "iterator" so a later call carrying rows@next can continue
        // it through the first branch above.
        stateStore.wp("iterator", iteratorState);
        ReadPage(iterator, 0, pageSize, context, columnTypes);

      }
      
    }
    /// <summary>
    /// Joins the values in enumeration order with commas, so A and B give "A,B"; an empty list
    /// writes no key at all.
    /// </summary>
    private static void JoinList(iXU target, QiL<string> values, string key)
    {
      if (values.to() > 0)
      {
        iVA builder = new iVA();
        using (iVF<string> enumerator = values.k())
        {
          while (enumerator.MoveNext())
          {
            string current = enumerator.get_Current();
            builder.pI(builder.l() > 0 ? ("," + current) : current);
          }
        }
        target.vB(key, builder.ToString());
      }
    }

    /// <summary>
    /// Reads at most pageSize rows, passing each through V and calling iterator.pv afterwards; the
    /// row that fills the page gets rows@next = offset + count, so offset 50000 with page size
    /// 50000 tags the 50000th row with 100000, and a short final page gets no marker.
    /// </summary>
    private void ReadPage(iXZ iterator, int offset, int pageSize, iej context, rkB<string, int> types)
    {

      int count = 0;
      while (iterator.oR() && count < pageSize)
      {
        count++;
        iXU row = iterator.oJ();
        V(row, context);

        if (count == pageSize)
          row.vB("rows@next", ""+(offset + count));
        
        iterator.pv(context);
      }
    }
    private void AddInput(string name, string value)
    {
      if (name.IndexOf('@') == 0)
        name = iVm.W(name, 1);
      // When tQ.nd(value) is true, nothing is written for this input.
      if (!tQ.nd(value))
      {
        // A value is read as a table when it ends in #TEMP in any letter case or starts with <, [
        // or {; for example orders#temp upper-cases to ORDERS#TEMP, whose #TEMP index 6 equals 11
        // - 5.
        if ((value.ToUpper().Contains("#TEMP") && value.ToUpper().IndexOf("#TEMP") == value.Length - "#TEMP".Length) || value.IndexOf('<') == 0 ||
          value.IndexOf('[') == 0 || value.IndexOf('{') == 0)
        {
          QhY source = R.EI();
          iXU[] rows = new iXU[0] ;
          try
          {
            rows = QAY.h(source, value, name, "", true, true);
          }
          catch (Exception ex)
          {
            throw new Fe(ex);
          }
          rkB<string, int> fieldTypes = new rkB<string, int>();
          // Field types come from the struct map of the lower-cased parameter name; without one,
          // field values are sent exactly as read.
          if (this.structTypes.ContainsKey(name.ToLower()))
          {
            fieldTypes = this.structTypes.l(name.ToLower());
          }
          for (int i = 0; i < rows.Length; i++)
          {
            ebm.vB("InputTableName#", name);
            ebm.vB("InputTableRow#", i+"");
            string[] fieldNames = rows[i].oI();
            for(int k=0;k<fieldNames.Length;k++){
              string fieldName = fieldNames[k];
              string fieldValue = "";
              if (fieldTypes.P() == 0)
              {
                fieldValue = rows[i].pf(fieldName);
              }
              else
              {
                fieldValue = ConvertField(fieldTypes, fieldName, rows[i].pf(fieldName));
              }
              ebm.vB(iAc.aC(new string[] { name, fieldName, i + "" }, ebn), fieldValue);
            }
          }
        }
        else
        {
          // A scalar with a known type is passed through O, and if O throws, the original text is
          // sent unchanged.
          if (paramTypes.ContainsKey(name.ToLower()))
          {
            int dataType;
            dataType = paramTypes.l(name.ToLower());
            try
            {
              value = O(value, dataType);
            }
            catch (Exception)
            {

            }
          }
          ebm.vB("param:" + name, value);
        }
      }
    }
    /// <summary>
    /// Emits buffered rows in arrival order with an id starting at 1; each Name is written once
    /// qualified by the row's Table through iAc.aC and once plain, and the qualified form is
    /// skipped when the row has no Value at that index.
    /// </summary>
    public void G()
    {

      int id = 1;
      for (int i = 0; i < pendingRows.T(); i++) 
      {
        iXU row = (iXU)pendingRows.d(i);
        S.tH("id",""+ (id++));
        for (int c = 0; c < row.pn("Name"); c++)
        {
          if ((row.pn("Value") <= c) == false)
          {
            S.tH(iAc.aC(new string[] { row.pf("Table"), row.va("Name", c) }, ebn), row.va("Value", c));
          }
        }
        for (int c = 0; c < row.pn("Name"); c++)
        {
          string name = row.va("Name", c);
          S.tH(name, row.va("Value", c));
        }
        S.oC();

        // A RETURN row is checked only after it has been emitted; TYPE E throws Fe with a message
        // seeded from the function name and the first non-empty MESSAGE field, which stops the
        // loop before later rows are emitted.
        if ("RETURN".Equals(row.pf("Table")))
        {
          bool hasError = false;
          string msg = "";
          for (int c = 0; c < row.pn("Name"); c++)
          {
            if ((row.pn("Value") <= c) == false)
            {
              if (row.va("Name", c).Equals("TYPE") && row.va("Value", c).Equals("E"))
              {
                hasError = true;
              }
              else if ((row.va("Name", c).StartsWith("MESSAGE")) && (tQ.nd(row.va("Value", c)) == false))
              {
                if (msg.Length > 0)
                {
                  msg += " | ";
                }
                else
                {
                  msg = iSW.T("Error returned from SAP when retrieving data from {0}. {1} = {2}", S.RC("function"), row.va("Name", c), row.va("Value", c));
                }
              }

            }
          }
          if (hasError)
          {
            throw new Fe(msg);
          }
        }

      }
    }
    /// <summary>
    /// With streamRows false the row is only buffered for G; otherwise each Name/Value pair becomes
    /// a column converted by its type, Name and Value are passed to S.Rm, and typed columns the row
    /// carries directly are converted and written before S.oC.
    /// </summary>
    public void CI(iXU row)
    {
      if (streamRows != true)
      {
        pendingRows.Add(row);
        return;
      }
      for (int i = 0; i < row.pn("Name"); i++) 
      {
        string name = row.va("Name", i);
        string value = row.va("Value", i);

        if (this.columnTypes.ContainsKey(name))
        {
          value = ConvertValue(value, this.columnTypes.l(name));
        }

        S.tH(name, value);
      }
      S.Rm("Name");
      S.Rm("Value");

      iVe keys = this.columnTypes.M();
      while (keys.Yx())
      {
        string key = (string)keys.YK();
        string value = row.pf(key);
        if (tQ.nd(value) == false)
        {
          value = ConvertValue(value, this.columnTypes.l(key));
          S.tH(key, value);
        }
      }
      S.oC();
    }

    /// <summary>
    /// Converts the same way as CI but writes to target without S.oC, and also rewrites typed
    /// columns in the row itself at the index oY maps each name to, so the row and target agree.
    /// </summary>
    public void V(iXU row, iej target)
    {
      for (int i = 0; i < row.pn("Name"); i++)
      {
        string name = row.va("Name", i);
        string value = row.va("Value", i);

        if (this.columnTypes.ContainsKey(name))
        {
          value = ConvertValue(value, this.columnTypes.l(name));
        }

        target.tH(name, value);
      }
      target.Rm("Name");
      target.Rm("Value");

      Hashtable fields = row.oY();
      iVe keys = this.columnTypes.M();
      while (keys.Yx())
      {
        string key = (string)keys.YK();
        string value = row.pf(key);
        if (tQ.nd(value) == false && fields.ContainsKey(key))
        {
          value = ConvertValue(value, this.columnTypes.l(key));
          int columnIndex = (int)fields[key];
          row.vB(columnIndex, value);
        }
      }
    }

    /// <summary>
    /// Types 8, 11 and 7 always go through iSU.h; types 5 and 17 are converted only when
    /// iSU.X(value) holds and the value has at least 8 or 6 characters, and any other type 5 or 17
    /// value, such as a 4-character one, becomes null with ignoreInvalidDates on and stays as it is
    /// otherwise.
    /// </summary>
    private string ConvertValue(string value, int dataType)
    {
      if (dataType == 8 || dataType == 11 || dataType == 7)
      {
        value = iSU.h(value);
      }
      else if (iSU.X(value))
      {
        if (dataType == 5 && value.Length >= 8)
        {
          value = k(value, 0, 0);
        }
        else if (dataType == 17 && value.Length >= 6)
        {
          value = iSU.T(value);
        }
        else if (((dataType == 5 || dataType == 17) && ignoreInvalidDates == true))
        {//If Date Convert it to a null for a blank or invalid date
          value = null;
        }
      }else if (((dataType == 5 || dataType == 17) && ignoreInvalidDates == true))
      {//If Date Convert it to a null for a blank or invalid date
        value = null;
      }
      return value;
    }
    /// <summary>
    /// A Qce whose c() is 1 with a column on one side and a literal on the other adds the literal's
    /// text as input for that column, while other comparisons add nothing; a Qcr whose P() is 1
    /// recurses into both sides, and any other logical operator throws error 393220 naming it.
    /// </summary>
    private void ExtractFilters(QcQ filter)
    {

      if (filter is Qce)
      {
        Qce comparison = (Qce)filter;
        if (comparison.c() == (QSP)1)
        {
          if ((comparison.V() is Qcn) && (comparison.r() is rQB))
          {
            Qcn column = (Qcn)comparison.V();
            rQB literal = (rQB)comparison.r();
            string text = literal.Bo().P("");
            this.AddInput(((QUV)(column)).r(), text);
          }
        }
      }else if(filter is Qcr){
        Qcr logical = (Qcr)filter;
        if (logical.P() == (QZh)1)
        {
          if (logical.U() is QcQ)
          {
            ExtractFilters((QcQ)(logical.U()));
          }
          if (logical.T() is QcQ)
          {
            ExtractFilters((QcQ)logical.T());
          }
        }
        else
        {
          throw eo.A(new riW.Hs().q((rio)3)
                .U(393220)
                .l("The operator '{0}' is not supported.",
                     new object[] { (logical.P()).ToString() })
                     .h());
        }
      }
    }
    /// <summary>
    /// Types are looked up by the upper-cased field name, and unlike the scalar branch of AddInput,
    /// an exception from O is not caught here.
    /// </summary>
    private string ConvertField(rkB<string, int> types, string name, string value)
    {

      if (tQ.nd(value))
        return "";
      if (types.ContainsKey(name.ToUpper()))
      {
        int dt = types.l(name.ToUpper());
        value = O(value, dt);
      }
      return value;
    }

    /// <summary>
    /// Selects /json/&lt;paramName&gt; in structInfo, takes the count from parser.b(), and maps
    /// each element's ColumnName to its DataType with a fallback of 16; the indexes are one-based,
    /// so two elements give the paths [1] and [2].
    /// </summary>
    private void LoadStructInfo(string paramName, string structInfo)
    {

      rY parser = new rY();
      parser.j("StringProcessingOptions=1");
      parser.d(structInfo);
      parser.l("/json/" + paramName);
      int count = parser.b();
      rkB<string, int> types = new rkB<string, int>();
      for (int i = 1; i < count + 1; i++)
      {
        parser.l("/json/" + paramName + "/[" + i + "]/DataType");
        int dataType = tQ.Ev(parser.j(), 16);

        parser.l("/json/" + paramName + "/[" + i + "]/ColumnName");
        string columnName = parser.j();
        types.e(columnName, dataType);
      }
      structTypes.e(paramName, types);
    }
  }
}
