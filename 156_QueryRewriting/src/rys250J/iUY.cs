/*
 * Describes the parameters of one function module as metadata rows after fetching its definition
 * by name. Imports are written as IN, exports as OUT, changing parameters as INOUT, and each
 * structure no parameter uses as an INOUT table, plus ReturnTables and RESULT_TABLE entries.
 * Structured exports, changing parameters and tables also get one RESULT_COLUMN row per field, and
 * structured parameters carry a JSON StructInfo. Types come from F, GetColumnSize and
 * GetNumericScale using the numeric type code, length and decimals.
 */
using System;

namespace rys250J
{
  internal class iUY : iSU, AY
  {
    public string xn()
    {
      string result = "";
      return result;
    }

    public void aY(iej context)
    {
      try
      {
        A(context);
      }
      catch (Exception ex)
      {
        // By default the failure is logged through R.nL and swallowed; only when
        // ReportMetadataExceptions is true is the original exception rethrown.
        bool ignore = !this.R.uD("ReportMetadataExceptions", false);
        if (!ignore)
        {
          throw;
        }
        this.R.nL(1, VF.uN, tQ.QQ("Unable to get the parameters on function module {0}, error: {1}.", new string[] { context.RC("procedurename"), iFo.W(ex) }), new object[0]);
      }
    }

    public void A(iej context)
    {
      this.i(context);

      this.catalogName = this.R.wo();
      this.schemaName = this.R.wY();

      string procedureName = context.RC("procedurename").ToUpper();
      this.ebm.vB("Function", procedureName);
      this.ebm.vB("usesapclient", "true");
      iSe request = new iSe();
      ((ieg)(object)context).tL(request, this.ebm);
      // Keep track of the structures that were already output
      rkB<int, int> seenStructures = new rkB<int, int>();

      inA function = request.P();
      // The import parameters
      iVB parameters = function.e();
      string structInfo = null;
      foreach (Object item in parameters)
      {
        iAe parameter = (iAe)item;
        // Values above -1 are used as the structure index for function.y.
        if (parameter.F() > -1)
        {
          seenStructures.e(parameter.F(), parameter.F()); // use this as a set

          structInfo = this.BuildStructInfo(function.y(parameter.F()), "Import");
        }
        else
        {
          structInfo = null;
        }
        WriteParameter(context, procedureName, parameter.s(), parameter.c(), "" + parameter.P(), "" + parameter.q(), this.ebo, parameter.eY(), "IN", "", this.catalogName, this.schemaName, "Import", structInfo, this.IsRequiredText(parameter.ee()));
      }
      // A fixed input entry written on every call, regardless of the module's definition.
      WriteRow(context, procedureName, "ReturnTables", "string", "", "", "", "A comma separated list that specifies which tables in the Function Module should be output. If not specified, all returned tables will be output.", "IN", "", this.catalogName, this.schemaName, "", null, "false");
      // Export result constructs for tables and struct results

      parameters = function.s();
      foreach (Object item in parameters)
      {
        iAe parameter = (iAe)item;
        iAP structure;
        if (parameter.F() > -1)
        {
          seenStructures.e(parameter.F(), parameter.F()); // use this as a set
          structure = function.y(parameter.F());

          structInfo = this.BuildStructInfo(structure, "Export");
          WriteStructColumns(context, structure, procedureName, parameter.s(), "Export");
        }
        else
        {
          structInfo = null;
          // Because this is an export being it's own result type, we need to output the RESULT_COLUMN direction
          WriteParameter(context, procedureName, parameter.s(), parameter.c(), "" + parameter.P(), "" + parameter.q(), this.ebo, parameter.eY(), "RESULT_COLUMN", "", this.catalogName, this.schemaName, "Export", null, "false");

        }
        // The OUT row is written for scalar and structured exports alike; only structured ones
        // carry StructInfo.
        WriteParameter(context, procedureName, parameter.s(), parameter.c(), "" + parameter.P(), "" + parameter.q(), this.ebo, parameter.eY(), "OUT", "", this.catalogName, this.schemaName, "Export", structInfo, "false");

      }
      parameters = function.A();
      foreach (Object item in parameters)
      {
        iAe parameter = (iAe)item;
        iAP structure;
        if (parameter.F() > -1)
        {
          seenStructures.e(parameter.F(), parameter.F()); // use this as a set
          structure = function.y(parameter.F());

          structInfo = this.BuildStructInfo(structure, "Changing");
          WriteStructColumns(context, structure, procedureName, parameter.s(), "Changing");
        }
        else
        {
          structInfo = null;
          // Because this is an export being it's own result type, we need to output the RESULT_COLUMN direction
          WriteParameter(context, procedureName, parameter.s(), parameter.c(), "" + parameter.P(), "" + parameter.q(), this.ebo, parameter.eY(), "RESULT_COLUMN", "", this.catalogName, this.schemaName, "Changing", null, "false");

        }
        WriteParameter(context, procedureName, parameter.s(), parameter.c(), "" + parameter.P(), "" + parameter.q(), this.ebo, parameter.eY(), "INOUT", "", this.catalogName, this.schemaName, "Changing", structInfo, "false");
      }
      // Each index below function.X() not recorded above is written as a table parameter with type
      // code 5, which GetColumnSize maps to an empty size, followed by its field rows.
      for (int i = 0; i < function.X(); i++)
      {
        if (!seenStructures.ContainsKey(i))
        {
          function.i(i);
          var structure = function.y(i);

          structInfo = this.BuildStructInfo(structure, "Table");
          WriteParameter(context, procedureName, structure.e(), 5, "", "", this.ebo, structure.h(), "INOUT", "", this.catalogName, this.schemaName, "Table", structInfo, this.IsRequiredText(structure.P()));
          WriteStructColumns(context, structure, procedureName, function.y(), "Table");
        }
      }
      WriteRow(context, procedureName, "RESULT_TABLE", "string", "", "", "", "Indicates which rows belong to which output table", "RESULT_COLUMN", "", this.catalogName, this.schemaName, "", null, "false");
    }

    /// <summary>
    /// Names each field row by joining the table name and the field name with iAc.aC and the ebn
    /// setting.
    /// </summary>
    private void WriteStructColumns(iej context, iAP structure, string procedureName, string tableName, string parameterType)
    {
      for (int index = 0; index < structure.V(); index++)
        WriteParameter(context, procedureName, iAc.aC(new string[] { tableName, structure.e(index) }, this.ebn), structure.i(index), "" + structure.A(index), "" + structure.X(index), this.ebo, structure.ss(index), "RESULT_COLUMN", tableName, this.catalogName, this.schemaName, parameterType, null, "false");
    }

    private static void WriteParameter(iej context, string procedureName, string parameterName, int sapType, string length, string decimals, ici settings, string description, string direction, string tableName, string catalog, string schema, string parameterType, string structInfo, string required)
    {
      string dataTypeName = iUY.F(sapType, tQ.Ev(length, 0), tQ.Ev(decimals, 0), settings);
      string nativeType = iAc.V(sapType);
      string columnSize = iUY.GetColumnSize(sapType, length);
      string numericScale = iUY.GetNumericScale(sapType, decimals);
      iUY.WriteRow(context, procedureName, parameterName, dataTypeName, nativeType, columnSize, numericScale, description, direction, tableName, catalog, schema, parameterType, structInfo, required);
    }

    /// <summary>
    /// Sets only values that tQ.nd does not flag, so ColumnSize stays unset when GetColumnSize
    /// returns "".
    /// </summary>
    private static void WriteRow(iej context, string procedureName, string parameterName, string dataTypeName, string nativeType, string columnSize, string numericScale, string description, string direction, string tableName, string catalog, string schema, string parameterType, string structInfo, string required)
    {
      iUY.SetIfNotEmpty(context, "ProcedureName", procedureName);
      iUY.SetIfNotEmpty(context, "ParameterName", parameterName);
      iUY.SetIfNotEmpty(context, "DataTypeName", dataTypeName);
      iUY.SetIfNotEmpty(context, "ColumnSize", columnSize);
      iUY.SetIfNotEmpty(context, "NumericScale", numericScale);
      iUY.SetIfNotEmpty(context, "Description", description);
      iUY.SetIfNotEmpty(context, "Direction", direction);
      iUY.SetIfNotEmpty(context, "other:tablename", tableName);
      iUY.SetIfNotEmpty(context, "BaseCatalogName", catalog);
      iUY.SetIfNotEmpty(context, "BaseSchemaName", schema);
      iUY.SetIfNotEmpty(context, "ParameterType", parameterType);
      iUY.SetIfNotEmpty(context, "StructInfo", structInfo);
      iUY.SetIfNotEmpty(context, "NativeType", nativeType);
      iUY.SetIfNotEmpty(context, "IsRequired", required);
      context.oC();
    }

    private static void SetIfNotEmpty(iej context, string name, string value)
    {
      if (!tQ.nd(value))
      {
        context.tH(name, value);
      }
    }

    /// <summary>
    /// Maps a numeric type code to a type name, defaulting to "string". For code 2 the digit count
    /// is length * 2 - 1: length 5 gives 9 digits and "int", 8 gives 15 and "bigint", and 10 gives
    /// 19 and "decimal", as do positive decimals. Code 6 uses the same thresholds on the length
    /// itself unless settings.e() is true. Code 4 becomes "string" or "binary" by settings.V().
    /// </summary>
    public static string F(int sapType, int length, int decimals, ici settings)
    {
      string typeName = "string";
      if (sapType == 1)
      {
        typeName = "date";
      }
      else if (sapType == 3)
      {
        typeName = "time";
      }
      else if (sapType == 2)
      {
        int digits = length * 2 - 1;
        typeName = (decimals > 0 || digits > 18) ? "decimal" : ((digits >= 10) ? "bigint" : "int");
      }
      else if (sapType == 6)
      {
        if (settings.e())
        {
          typeName = "string";
        }
        else
        {
          typeName = (length > 18) ? "decimal" : ((length >= 10) ? "bigint" : "int");
        }
      }
      else if (sapType == 23 || sapType == 24)
      {
        typeName = "decimal";
      }
      else if (sapType == 7)
      {
        typeName = "double";
      }
      else if (sapType == 8 || sapType == 9 || sapType == 10)
      {
        typeName = "int";
      }
      else if (sapType == 40)
      {
        typeName = "bigint";
      }
      else if (sapType == 51)
      {
        typeName = "timestamp";
      }
      else if (sapType == 4)
      {
        typeName = (settings.V() ? "string" : "binary");
      }
      string result = typeName;
      return result;
    }

    /// <summary>
    /// Code 2 reports the digit count, so length "8" gives "15". Codes 5, 17, 29 and 30 report "",
    /// so WriteRow leaves ColumnSize out; other codes pass the length through.
    /// </summary>
    private static string GetColumnSize(int sapType, string length)
    {
      string result;
      switch (sapType)
      {
        case 2:
          result = tQ.nF(tQ.Ev(length, 0) * 2 - 1);
          break;
        case 5:
        case 17:
        case 29:
        case 30:
          result = "";
          break;
        default:
          result = length;
          break;
      }
      return result;
    }

    /// <summary>
    /// Codes 23 and 24 get fixed scale strings whatever the decimals; other codes pass decimals
    /// through.
    /// </summary>
    private static string GetNumericScale(int sapType, string decimals)
    {
      string result;
      if (sapType == 23)
      {
        result = "-369";
      }
      else if (sapType == 24)
      {
        result = "-6111";
      }
      else
      {
        result = decimals;
      }
      return result;
    }

    /// <summary>
    /// Builds {"NAME" : [ ... ]} with one object per field in field order, leaving the comma off
    /// after the last object so the text stays valid JSON. Length, NumericPrecision and
    /// NumericScale come from kZ.e at indexes 0, 1 and 2. A null structure yields "", which
    /// WriteRow then omits.
    /// </summary>
    private string BuildStructInfo(iAP structure, string parameterType)
    {
      iVA json = new iVA();
      if (structure != null)
      {

        json.pI("{\"").pI(structure.e()).pI("\" : [");
        for (int index = 0; index < structure.V(); index++)
        {
          int sapType = structure.i(index);
          int length = structure.A(index);
          int decimals = structure.X(index);
          int dataType = QQm.s(iUY.F(sapType, length, decimals, this.ebo));
          int[] sizes = kZ.e(dataType, iUY.GetColumnSize(sapType, "" + length), iUY.GetNumericScale(sapType, "" + decimals));
          json.pI("{");
          json.pI("\"ColumnName\"").pI(": ").pI("\"").pI(tQ.bW(structure.e(index), false)).pI("\"").pI(",");
          json.pI("\"Direction\": 6,");
          json.pI("\"DataType\"").pI(": ").pI(dataType).pI(",");
          json.pI("\"DataTypeName\"").pI(": ").pI("\"").pI(kZ.c(dataType)).pI("\"").pI(",");
          json.pI("\"NumericPrecision\"").pI(": ").pI(sizes[1]).pI(",");
          json.pI("\"Length\"").pI(": ").pI(sizes[0]).pI(",");
          json.pI("\"NumericScale\"").pI(": ").pI(sizes[2]).pI(",");
          json.pI("\"IsNullable\": true,");
          json.pI("\"IsRequired\": false,");
          json.pI("\"IsArray\": false,");
          json.pI("\"Description\": ").pI("\"").pI(tQ.bW(structure.ss(index), false)).pI("\"").pI(",");
          json.pI("\"Ordinal\": ").pI(index).pI(",");
          json.pI("\"Default\": null, ");

          // SAPSpecific
          json.pI("\"SAPParameterType\"").pI(": ").pI("\"").pI(parameterType).pI("\"").pI(",");
          json.pI("\"SAPDataType\"").pI(": ").pI("\"").pI(iAc.V(sapType)).pI("\"").pI(",");
          json.pI("\"SAPParameterStructInfo\": null");
          if (index == structure.V() - 1)
            json.pI("}");
          else
            json.pI("},");
        }
        json.pI("]}");
      }
      string result = json.ToString();
      return result;
    }

    /// <summary>
    /// Inverts the optional flag into the IsRequired text.
    /// </summary>
    private string IsRequiredText(bool optional)
    {
      string result;
      if (optional)
      {
        result = "false";
      }
      else
      {
        result = "true";
      }
      return result;
    }

    private string catalogName = null;

    private string schemaName = null;
  }
}
