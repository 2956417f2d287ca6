/*
 * Describes one function module's parameters as procedure metadata rows, one row per parameter or
 * structure column. ExportProcedureMetadata loads the signature through FunctionSignatureReader,
 * then walks the import, export and changing parameters and the function's tables. It writes each
 * row through WriteParameter, which derives type name, size and scale, and WriteParameterRow,
 * which sets the columns and ends the row with context.ew(). Parameters that point at a table
 * record its index, so the closing table pass does not describe that table twice. BuildStructInfo
 * supplies a JSON description of a table's columns for StructInfo.
 */
namespace QueryRewriting {
using System;
using System.Data;
using System.Data.Common;

internal class ProcedureMetadataExporter
    : SapMetadataBase, IKeyProvider2 {
    #region Public string method
    public System.String GetKeyText() {
        System.String keyText = "";
        return keyText;
    }
    #endregion
    #region Public void statement methods
    public void ApplyKey(RequestContext context) {
        this.Initialize(context);
        try {
            this.ExportProcedureMetadata(context);
        } catch (System.Exception ex) {
            throw SapMessages.ToDriverException(ex);
        }
    }
    #endregion
    #region Public void ExportProcedureMetadata method
    /// <summary>
    /// Rows come out in a fixed order: imports, a ReturnTables input, exports, changing parameters,
    /// the remaining tables, and a final RESULT_TABLE column. The procedure name is upper-cased
    /// before it is sent as the Function value.
    /// </summary>
    public void ExportProcedureMetadata(RequestContext context) {
        this.catalog = Connection.GetDefaultCatalog();
        this.schema = Connection.GetDefaultSchema();
        System.String procedureName = context.aa("procedurename").ToUpper();
        RequestContext.sf("Function", procedureName);
        RequestContext.sf("usesapclient", "true");
        FunctionSignatureReader signatureReader = new FunctionSignatureReader();
        ((IExecutionHost) context).rB(signatureReader, RequestContext);
        // Serves as a set of table indexes already described through a parameter; only its keys
        // are checked.
        PropertyDictionary<System.Int32, System.Int32> structuredIndexes = new PropertyDictionary<System.Int32, System.Int32>();
        RfcSoapConnection function = signatureReader.GetFunction();
        RowValues importParameters = function.GetImportParameters();
        System.String structInfo = null;
        foreach (RfcTableField field in importParameters) {
            // An index above -1 ties the parameter to a table, whose column layout goes into
            // StructInfo. Otherwise StructInfo is reset to null so that no earlier value carries
            // over.
            if (field.GetIndex() > -1) {
                structuredIndexes.W(field.GetIndex(), field.GetIndex());
                structInfo = this.BuildStructInfo(function.GetTable(field.GetIndex()), "Import");
            } else {
                structInfo = null;
            }

            // IsRequired comes from ToRequiredText, so a field whose IsEnabled is true is written
            // as not required.
            WriteParameter(context, procedureName, field.GetName(), field.GetSize(), field.GetLevel().ToString(), field.GetKind().ToString(), TypeMapping, field.GetComment(), "IN", "", this.catalog, this.schema, "Import", structInfo, ToRequiredText(field.IsEnabled()));
        }

        // ReturnTables is an extra optional input not taken from the signature. Its "string" type
        // is written directly, bypassing the type mapping.
        WriteParameterRow(context, procedureName, "ReturnTables", "string", "", "", "", "A comma separated list that specifies which tables in the Function Module should be output. If not specified, all returned tables will be output.", "IN", "", this.catalog, this.schema, "", (System.String) null, "false");
        RowValues exportParameters = ((RfcConnection) function).GetExportParameters();
        foreach (RfcTableField field in exportParameters) {
            // A structured export gets no row of its own; each of its columns becomes a
            // RESULT_COLUMN named after the parameter and the column.
            if (field.GetIndex() > -1) {
                structuredIndexes.W(field.GetIndex(), field.GetIndex());
                TableParameterBuilder table = function.GetTable(field.GetIndex());
                WriteStructureColumns(context, table, procedureName, field.GetName(), "Export");
            } else {
                WriteParameter(context, procedureName, field.GetName(), field.GetSize(), field.GetLevel().ToString(), field.GetKind().ToString(), TypeMapping, field.GetComment(), "RESULT_COLUMN", "", this.catalog, this.schema, "Export", (System.String) null, "false");
            }
        }

        RowValues changingParameters = ((RfcConnection) function).GetChangingParameters();
        // Each changing parameter appears twice, first as a RESULT_COLUMN and then as an INOUT
        // input. A structured one also gets its column rows between those two.
        foreach (RfcTableField field in changingParameters) {
            if (field.GetIndex() > -1) {
                structuredIndexes.W(field.GetIndex(), field.GetIndex());
                TableParameterBuilder table = function.GetTable(field.GetIndex());
                structInfo = this.BuildStructInfo(table, "Changing");
                WriteParameter(context, procedureName, field.GetName(), field.GetSize(), field.GetLevel().ToString(), field.GetKind().ToString(), TypeMapping, field.GetComment(), "RESULT_COLUMN", "", this.catalog, this.schema, "Changing", structInfo, "false");
                WriteStructureColumns(context, table, procedureName, field.GetName(), "Changing");
            } else {
                structInfo = null;
                WriteParameter(context, procedureName, field.GetName(), field.GetSize(), field.GetLevel().ToString(), field.GetKind().ToString(), TypeMapping, field.GetComment(), "RESULT_COLUMN", "", this.catalog, this.schema, "Changing", (System.String) null, "false");
            }

            WriteParameter(context, procedureName, field.GetName(), field.GetSize(), field.GetLevel().ToString(), field.GetKind().ToString(), TypeMapping, field.GetComment(), "INOUT", "", this.catalog, this.schema, "Changing", structInfo, "false");
        }

        // Tables not already tied to a parameter are described here as a RESULT_COLUMN, their
        // columns, and an INOUT row. Type code 5 is passed, so GetColumnSize gives an empty size
        // and ToDataTypeName gives "string".
        for (System.Int32 tableIndex = 0; tableIndex < ((RfcConnection) function).GetTableCount(); tableIndex = tableIndex + 1) {
            if (!structuredIndexes.ContainsKey(tableIndex)) {
                // SelectTable runs first, and GetCurrentTableName is then used as the prefix for
                // this table's column rows.
                function.SelectTable(tableIndex);
                TableParameterBuilder table = function.GetTable(tableIndex);
                structInfo = this.BuildStructInfo(table, "Table");
                WriteParameter(context, procedureName, table.GetTableName(), 5, "", "", TypeMapping, table.GetParameterName(), "RESULT_COLUMN", "", this.catalog, this.schema, "Table", structInfo, "false");
                WriteStructureColumns(context, table, procedureName, function.GetCurrentTableName(), "Table");
                // The table is required when its GetKeepNulls is false, through the inversion in
                // ToRequiredText.
                WriteParameter(context, procedureName, table.GetTableName(), 5, "", "", TypeMapping, table.GetParameterName(), "INOUT", "", this.catalog, this.schema, "Table", structInfo, ToRequiredText(table.GetKeepNulls()));
            }
        }

        WriteParameterRow(context, procedureName, "RESULT_TABLE", "string", "", "", "", "Indicates which rows belong to which output table", "RESULT_COLUMN", "", this.catalog, this.schema, "", (System.String) null, "false");
    }
    #endregion
    #region Private helper methods
    /// <summary>
    /// Writes one RESULT_COLUMN per table column. Each is named tableName joined to the column name
    /// by NameSeparator, and takes its type code, length and decimals from GetColumnScale,
    /// GetColumnLength and GetColumnFlags.
    /// </summary>
    private void WriteStructureColumns(RequestContext context, TableParameterBuilder table, System.String procedureName, System.String tableName, System.String parameterType) {
        for (System.Int32 column = 0; column < table.GetColumnCount(); column = column + 1) {
            WriteParameter(context, procedureName, ParameterUtils.JoinWithSeparator(new System.String[] { tableName, table.GetColumnName(column) }, this.NameSeparator), table.GetColumnScale(column), table.GetColumnLength(column).ToString(), table.GetColumnFlags(column).ToString(), TypeMapping, table.GetColumnTag(column), "RESULT_COLUMN", tableName, this.catalog, this.schema, parameterType, (System.String) null, "false");
        }
    }

    /// <summary>
    /// Derives the type columns from the type code: a mapped type name, the native name from
    /// ParameterUtils, a size and a scale, then writes the row. Length and decimals are parsed with
    /// StringUtil2.uB for the type name but passed as text to the size and scale helpers.
    /// </summary>
    private static void WriteParameter(RequestContext context, System.String procedureName, System.String parameterName, System.Int32 typeCode, System.String length, System.String decimals, ToggleState typeMapping, System.String description, System.String direction, System.String tableName, System.String catalog, System.String schema, System.String parameterType, System.String structInfo, System.String isRequired) {
        System.String dataTypeName = ToDataTypeName(typeCode, StringUtil2.uB(length, 0), StringUtil2.uB(decimals, 0), typeMapping);
        System.String nativeType = ParameterUtils.GetDataTypeName(typeCode);
        System.String columnSize = GetColumnSize(typeCode, length);
        System.String numericScale = GetNumericScale(typeCode, decimals);
        WriteParameterRow(context, procedureName, parameterName, dataTypeName, nativeType, columnSize, numericScale, description, direction, tableName, catalog, schema, parameterType, structInfo, isRequired);
    }

    /// <summary>
    /// Each of the fourteen values goes through SetValue, which skips values for which
    /// StringUtil2.CZ holds. context.ew() follows the last one.
    /// </summary>
    private static void WriteParameterRow(RequestContext context, System.String procedureName, System.String parameterName, System.String dataTypeName, System.String nativeType, System.String columnSize, System.String numericScale, System.String description, System.String direction, System.String tableName, System.String catalog, System.String schema, System.String parameterType, System.String structInfo, System.String isRequired) {
        SetValue(context, "ProcedureName", procedureName);
        SetValue(context, "ParameterName", parameterName);
        SetValue(context, "DataTypeName", dataTypeName);
        SetValue(context, "ColumnSize", columnSize);
        SetValue(context, "NumericScale", numericScale);
        SetValue(context, "Description", description);
        SetValue(context, "Direction", direction);
        SetValue(context, "other:tablename", tableName);
        SetValue(context, "BaseCatalogName", catalog);
        SetValue(context, "BaseSchemaName", schema);
        SetValue(context, "ParameterType", parameterType);
        SetValue(context, "StructInfo", structInfo);
        SetValue(context, "NativeType", nativeType);
        SetValue(context, "IsRequired", isRequired);
        context.ew();
    }

    private static void SetValue(RequestContext context, System.String name, System.String value) {
        if (!StringUtil2.CZ(value)) {
            context.rw(name, value);
        }

    }

    /// <summary>
    /// Maps a type code to a generic type name, and unlisted codes give "string". For code 2 the
    /// digit count is length*2-1: length 5 gives 9 digits and "int", length 8 gives 15 and
    /// "bigint", and length 10 gives 19 and "decimal". Any decimals force "decimal".
    /// </summary>
    public static System.String ToDataTypeName(System.Int32 typeCode, System.Int32 length, System.Int32 decimals, ToggleState typeMapping) {
        System.String dataTypeName = "string";
        if (typeCode == 1) {
            dataTypeName = "date";
        } else {
            if (typeCode == 3) {
                dataTypeName = "time";
            } else {
                if (typeCode == 2) {
                    System.Int32 digits = length * 2 - 1;
                    dataTypeName = decimals > 0 || digits > 18 ? "decimal" : digits >= 10 ? "bigint" : "int";
                } else {
                    // Code 6 depends on the typeMapping toggle. When GetActive is true it stays
                    // "string"; otherwise length alone picks int, bigint or decimal with the same
                    // 10 and 18 limits.
                    if (typeCode == 6) {
                        if (typeMapping.GetActive()) {
                            dataTypeName = "string";
                        } else {
                            dataTypeName = length > 18 ? "decimal" : length >= 10 ? "bigint" : "int";
                        }
                    } else {
                        if (typeCode == 23 || typeCode == 24) {
                            dataTypeName = "decimal";
                        } else {
                            if (typeCode == 7) {
                                dataTypeName = "double";
                            } else {
                                if (typeCode == 8 || typeCode == 9 || typeCode == 10) {
                                    dataTypeName = "int";
                                } else {
                                    if (typeCode == 40) {
                                        dataTypeName = "bigint";
                                    } else {
                                        if (typeCode == 51) {
                                            dataTypeName = "timestamp";
                                        } else {
                                            if (typeCode == 4) {
                                                // Code 4 becomes "string" when
                                                // typeMapping.GetVisible is true and "binary"
                                                // otherwise.
                                                if (typeMapping.GetVisible()) {
                                                    dataTypeName = "string";
                                                } else {
                                                    dataTypeName = "binary";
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
        return dataTypeName;
    }

    /// <summary>
    /// Codes 5, 17, 29 and 30 get an empty size. Code 2 reports its digit count, so length "8"
    /// becomes "15". Other codes pass the length text through.
    /// </summary>
    private static System.String GetColumnSize(System.Int32 typeCode, System.String length) {
        System.String columnSize;
        switch (typeCode) {
        case 5:
        case 17:
        case 29:
        case 30:
            columnSize = "";
            break;

        case 2:
            columnSize = StringUtil2.CS(StringUtil2.uB(length, 0) * 2 - 1);
            break;

        default:
            columnSize = length;
            break;
        }

        return columnSize;
    }

    /// <summary>
    /// Codes 23 and 24 get fixed scale strings instead of the decimals value; every other code
    /// returns decimals unchanged.
    /// </summary>
    private static System.String GetNumericScale(System.Int32 typeCode, System.String decimals) {
        System.String numericScale;
        if (typeCode == 23) {
            numericScale = "-369";
        } else {
            if (typeCode == 24) {
                numericScale = "-6111";
            } else {
                numericScale = decimals;
            }
        }

        return numericScale;
    }

    /// <summary>
    /// Builds a JSON object keyed by the table name, holding an array with one object per column:
    /// data type, size limits, description, ordinal and the given parameterType. A null table
    /// yields an empty string. Type names go through ToDataTypeName and TypeMapper.W, and
    /// SizeLimits.G supplies length, precision and scale as elements 0, 1 and 2.
    /// </summary>
    private System.String BuildStructInfo(TableParameterBuilder table, System.String parameterType) {
        TextBuilder json = new TextBuilder();
        if (table != null) {
            json.Md("{\"").Md(table.GetTableName()).Md("\" : [");
            for (System.Int32 column = 0; column < table.GetColumnCount(); column = column + 1) {
                System.Int32 typeCode = table.GetColumnScale(column);
                System.Int32 length = table.GetColumnLength(column);
                System.Int32 decimals = table.GetColumnFlags(column);
                System.Int32 dataType = TypeMapper.W(ToDataTypeName(typeCode, length, decimals, TypeMapping));
                System.Int32[] sizes = SizeLimits.G(dataType, GetColumnSize(typeCode, length.ToString()), GetNumericScale(typeCode, decimals.ToString()));
                json.Md("{");
                // Column names, like descriptions, pass through StringUtil2.ks before being
                // quoted.
                json.Md("\"ColumnName\"").Md(": ").Md("\"").Md(StringUtil2.ks(table.GetColumnName(column), false)).Md("\"").Md(",");
                json.Md("\"Direction\": 6,");
                json.Md("\"DataType\"").Md(": ").Md(dataType).Md(",");
                json.Md("\"DataTypeName\"").Md(": ").Md("\"").Md(SizeLimits.p(dataType)).Md("\"").Md(",");
                json.Md("\"NumericPrecision\"").Md(": ").Md(sizes[1]).Md(",");
                json.Md("\"Length\"").Md(": ").Md(sizes[0]).Md(",");
                json.Md("\"NumericScale\"").Md(": ").Md(sizes[2]).Md(",");
                json.Md("\"IsNullable\": true,");
                json.Md("\"IsRequired\": false,");
                json.Md("\"IsArray\": false,");
                json.Md("\"Description\": ").Md("\"").Md(StringUtil2.ks(table.GetColumnTag(column), false)).Md("\"").Md(",");
                json.Md("\"Ordinal\": ").Md(column).Md(",");
                json.Md("\"Default\": null, ");
                json.Md("\"SAPParameterType\"").Md(": ").Md("\"").Md(parameterType).Md("\"").Md(",");
                json.Md("\"SAPDataType\"").Md(": ").Md("\"").Md(ParameterUtils.GetDataTypeName(typeCode)).Md("\"").Md(",");
                json.Md("\"SAPParameterStructInfo\": null");
                // Only the last column's object omits the trailing comma, and a table with no
                // columns gives an empty array.
                if (column == table.GetColumnCount() - 1) {
                    json.Md("}");
                } else {
                    json.Md("},");
                }

            }

            json.Md("]}");
        }

        System.String result = json.ToString();
        return result;
    }

    /// <summary>
    /// The result is inverted: true gives "false" (not required) and false gives "true".
    /// </summary>
    private System.String ToRequiredText(System.Boolean optional) {
        System.String isRequired;
        if (optional) {
            isRequired = "false";
        } else {
            isRequired = "true";
        }

        return isRequired;
    }
    #endregion

    /// <summary>
    /// Catalog and schema are read at the start of ExportProcedureMetadata and repeated in every
    /// row.
    /// </summary>
    private System.String catalog = null;
    private System.String schema = null;
}
}
