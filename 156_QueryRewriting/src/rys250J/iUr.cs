/*
 * Generates a schema script file for a database function from its name, description and parameter
 * metadata. aY checks the Location property and the function name, then runs up to two metadata
 * queries through S.wS and passes this object as the row handler. The stage field tells CI whether
 * an incoming row carries the description or a parameter, so stage must be set before each query
 * starts. CI sorts parameter rows into input, result-column or procedure lists according to
 * schemaType and the optional ReturnTables filter. aY then builds either a view script (.rsd) or a
 * procedure script (.rsb), requires the target path to resolve inside Location, and hands the text
 * to QAF.e.
 */
using System;
using System.Xml.Schema;
using EvdeFen.Api;
using EvdeFen.ApiScript;
using EvdeFen.Security;
using EvdeFen.Classic;
using EvdeFen.Collections;
using EvdeFen.Dts;
using EvdeFen.Ssis;
using EvdeFen.Jsse;
using EvdeFen.Web;

namespace rys250J {
    /// <summary>
    /// Serves both as the command entry point (aY) and as the receiver (CI) of the metadata queries
    /// it starts itself, with fields carrying state between them. The lists are never cleared, so a
    /// second aY call on one instance appends to the rows from the first.
    /// </summary>
    internal class iUr : iSU, AY, QiX {
        /// <summary>
        /// Filled by CI only when schemaType is not "StoredProcedure": rows with direction IN,
        /// later written as input elements of a view script.
        /// </summary>
        private QiL<FunctionParameter> inputParameters = new QiL<FunctionParameter>();
        /// <summary>
        /// RESULT_COLUMN rows for non-procedure schema types, filtered by returnTables unless
        /// allTables is true; they become attr elements.
        /// </summary>
        private QiL<FunctionParameter> resultColumns = new QiL<FunctionParameter>();
        /// <summary>
        /// Rows collected when schemaType is "StoredProcedure"; written as output elements in the
        /// .rsb script.
        /// </summary>
        private QiL<FunctionParameter> procedureParameters = new QiL<FunctionParameter>();
        /// <summary>
        /// Stays true unless LoadParameters gets a ReturnTables value that is neither empty nor
        /// "*"; while it is true, returnTables is null and CI never reads it.
        /// </summary>
        private bool allTables = true;
        private string schemaType = "StoredProcedure";
        /// <summary>
        /// Routing key for CI. The initial "" makes CI ignore every row, "FunctionDesc" captures
        /// the description, and "FunctionParameters" collects parameters.
        /// </summary>
        private string stage = "";
        /// <summary>
        /// Written by CI during the description query and read back by GetFunctionDescription.
        /// </summary>
        private string functionDescription = "";
        /// <summary>
        /// Table or parameter names from the ReturnTables input, used to keep only matching result
        /// columns and table-typed outputs.
        /// </summary>
        private string[] returnTables;

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string xn() {
            string result = "";
            return result;
        }

        /// <summary>
        /// Order matters here: the description query runs while stage is "FunctionDesc", and
        /// schemaType is settled before LoadParameters because CI branches on it as each parameter
        /// row arrives.
        /// </summary>
        public void aY(iej context) {
            i(context);
            R.j(AS.S, "CreateFunctionSchema");
            string location = R.tL("Location");
            bool ok = !tQ.nd(location);
            if (!ok) {
                throw iSW.V(rio.SqlStateErrorProtectionType, "The Location connection property must be specified. The Location is the folder where schema files are created.");
            }
            string functionName = context.RC("function");
            ok = !tQ.nd(functionName);
            if (!ok) {
                throw eo.A(new riW(rio.SqlStateErrorProtectionType, "The necessary parameter \"Function\" is not specified."));
            }
            // Must be set before GetFunctionDescription so CI stores the returned row as the
            // description.
            stage = "FunctionDesc";
            string description = context.RC("FunctionDescription");
            ok = !tQ.nd(description);
            if (!ok) {
                // Metadata is queried only when the caller supplied no FunctionDescription.
                description = GetFunctionDescription(functionName);
            }
            stage = "FunctionParameters";
            string schemaTypeValue = context.RC("SchemaType");
            if (!tQ.nd(schemaTypeValue)) {
                schemaType = schemaTypeValue;
            }
            // The raw text is kept to embed unchanged in the view script, while LoadParameters
            // parses its own read of the same input.
            string returnTablesValue = context.RC("ReturnTables");
            LoadParameters(functionName, context.RC("ReturnTables"));
            // Location gains the idZ.b() suffix if it lacks it. That suffixed form is what the
            // containment check compares against and what the schemafile output reports.
            ok = location.EndsWith(idZ.b());
            if (!ok) {
                location += idZ.b();
            }
            // Taken from tQ.nM of the function name; a leading underscore leads to
            // iVm.W(schemaName, 1).
            string schemaName = tQ.nM(functionName);
            ok = !schemaName.StartsWith("_");
            if (!ok) {
                schemaName = iVm.W(schemaName, 1);
            }
            string schemaFile = location + schemaName;
            // Only a "View" match by tQ.Eo selects the .rsd script built from inputs and result
            // columns. Every other value writes a .rsb script from procedureParameters.
            ok = !tQ.Eo("View", schemaType);
            string script;
            if (!ok) {
                schemaFile += ".rsd";
                script = BuildViewScript(functionName, description, inputParameters, resultColumns, returnTablesValue);
            } else {
                schemaFile += ".rsb";
                script = BuildProcedureScript(functionName, description, procedureParameters);
            }
            // Both paths are made absolute, and the file must begin with the folder, ignoring
            // case. For example, Location "C:\s\" with a file resolving to "C:\other\f.rsb" fails
            // the prefix test and throws before anything is handed to QAF.e.
            string fullLocation = System.IO.Path.GetFullPath(location);
            string fullSchemaFile = System.IO.Path.GetFullPath(schemaFile);
            ok = fullSchemaFile.StartsWith(fullLocation, StringComparison.OrdinalIgnoreCase);
            if (!ok) {
                throw iSW.V(rio.SqlStateErrorProtectionType, "The schema file must be created inside the folder specified by the Location connection property.");
            }
            R.j(AS.D, "CreateFunctionSchema");
            QAF.e(context, script, schemaFile, 2, false);
            context.tH("result", "success");
            // Reports the folder, not the file; the full file path appears only in the message on
            // the next call.
            context.tH("schemafile", location);
            context.tH("Columns", "");
            context.tg("Schema: " + functionName, "The schema file " + schemaFile + " was created.");
        }

        /// <summary>
        /// S.wS calls this for each metadata row. Because ok holds the negated test, each "if
        /// (!ok)" branch runs when the named condition matches. Rows arriving in any stage other
        /// than the two named ones are ignored.
        /// </summary>
        public void CI(iXU row) {
            bool ok = !tQ.Eo(stage, "FunctionDesc");
            if (!ok) {
                functionDescription = row.pf("Desc");
            } else {
                ok = !tQ.Eo(stage, "FunctionParameters");
                if (!ok) {
                    string direction = row.pf("Direction");
                    ok = !tQ.Eo(schemaType, "StoredProcedure");
                    if (!ok) {
                        // Without a ReturnTables filter, every procedure row is kept whatever its
                        // direction.
                        ok = !allTables;
                        if (!ok) {
                            procedureParameters.Add(new FunctionParameter(row));
                        } else {
                            // A filtered RESULT_COLUMN row is kept when its table name is empty or
                            // tQ.En finds it in returnTables.
                            ok = !tQ.Eo(direction, "RESULT_COLUMN");
                            if (!ok) {
                                string tableName = row.pf("other:tablename");
                                ok = !tQ.nd(tableName) && !tQ.En(returnTables, tableName);
                                if (!ok) {
                                    procedureParameters.Add(new FunctionParameter(row));
                                }
                            } else {
                                // An OUT or INOUT row is dropped only when its NativeType is
                                // "Table" and its name is not listed. Rows with any other
                                // direction are always kept.
                                ok = !tQ.Eo(direction, "OUT") && !tQ.Eo(direction, "INOUT");
                                if (!ok) {
                                    string nativeType = row.pf("NativeType");
                                    string parameterName = row.pf("ParameterName");
                                    ok = tQ.Eo(nativeType, "Table") && !tQ.En(returnTables, parameterName);
                                    if (!ok) {
                                        procedureParameters.Add(new FunctionParameter(row));
                                    }
                                } else {
                                    procedureParameters.Add(new FunctionParameter(row));
                                }
                            }
                        }
                    } else {
                        // For non-procedure types, only IN and RESULT_COLUMN rows are kept; other
                        // directions are dropped in both branches.
                        ok = !allTables;
                        if (!ok) {
                            ok = !tQ.Eo(direction, "IN");
                            if (!ok) {
                                inputParameters.Add(new FunctionParameter(row));
                            } else {
                                ok = !tQ.Eo(direction, "RESULT_COLUMN");
                                if (!ok) {
                                    resultColumns.Add(new FunctionParameter(row));
                                }
                            }
                        } else {
                            ok = !tQ.Eo(direction, "IN");
                            if (!ok) {
                                inputParameters.Add(new FunctionParameter(row));
                            } else {
                                ok = !tQ.Eo(direction, "RESULT_COLUMN");
                                if (!ok) {
                                    string tableName = row.pf("other:tablename");
                                    // Same rule as for procedures: an empty table name or a listed
                                    // one keeps the column.
                                    ok = !tQ.nd(tableName) && !tQ.En(returnTables, tableName);
                                    if (!ok) {
                                        resultColumns.Add(new FunctionParameter(row));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the iSh query with this object as handler and returns whatever CI stored. If no row
        /// arrives, the previous functionDescription is returned, which is "" on a fresh instance.
        /// </summary>
        private string GetFunctionDescription(string functionName) {
            ebm.vB("FunctionName", functionName);
            ebm.vB("LanguageCode", Sv());
            S.wS(new iSh(), ebm, this);
            string result = functionDescription;
            return result;
        }

        /// <summary>
        /// Must run after stage is "FunctionParameters" and schemaType is final, since CI sorts
        /// every parameter row it receives using both.
        /// </summary>
        private void LoadParameters(string functionName, string returnTablesValue) {
            // An empty value or "*" leaves allTables true. Anything else goes to tQ.bS with ',' as
            // separator and switches on filtering.
            bool ok = tQ.nd(returnTablesValue) || tQ.Eo(returnTablesValue, "*");
            if (!ok) {
                returnTables = tQ.bS(returnTablesValue, ',');
                allTables = false;
            }
            ebm.vB("procedurename", functionName);
            S.wS(new iUY(), ebm, this);
        }

        /// <summary>
        /// Builds the .rsb text: an info block with one output element per parameter, then a call
        /// to sapadoExecuteFunction with the function attribute set. Descriptions pass through
        /// SecurityElement.Escape so quotes or ampersands in them do not break the single-quoted
        /// attributes.
        /// </summary>
        private string BuildProcedureScript(string functionName, string description, QiL<FunctionParameter> parameters) {
            iVA script = new iVA();
            script.pI("<api:script xmlns:api='http://apiscript.com/ns?v1'>\r\n");
            script.pI("  <api:info title='").pI(functionName).pI("' description='").pI(System.Security.SecurityElement.Escape(description)).pI("'>\r\n");
            // The enumerator is disposed in finally so it is released even if appending throws.
            iVF<FunctionParameter> enumerator = parameters.k();
            try {
                while (enumerator.MoveNext()) {
                    FunctionParameter parameter = enumerator.Current;
                    // Every FunctionParameter field is written as one attribute; Direction goes to
                    // other:paramType and ParameterType goes to other:ParameterType.
                    script.pI("    <output name='").pI(parameter.q).pI("'").pI(" type='").pI(parameter.M).pI("'").pI(" description='").pI(System.Security.SecurityElement.Escape(parameter.d)).pI("'").pI(" columnsize='").pI(parameter.U).pI("'").pI(" required='").pI(parameter.L).pI("'").pI(" other:paramType='").pI(parameter.b).pI("'").pI(" other:tablename='").pI(parameter.P).pI("'").pI(" other:ParameterType='").pI(parameter.f).pI("'").pI(" other:NativeType='").pI(parameter.t).pI("'").pI(" other:StructInfo='").pI(parameter.O).pI("'").pI(" />\r\n");
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            script.pI("  </api:info>\r\n");
            script.pI("  <api:set attr='function' value='").pI(functionName).pI("'/>\r\n");
            script.pI("  <api:call op='sapadoExecuteFunction'>\r\n");
            script.pI("    <api:push/>\r\n");
            script.pI("  </api:call>\r\n");
            script.pI("</api:script>\r\n");
            return script.ToString();
        }

        /// <summary>
        /// Builds the .rsd text. Inputs become input elements, columns become attr elements, and a
        /// nested GET script passes the function name and the raw ReturnTables value to
        /// sapadoExecuteFunction.
        /// </summary>
        private string BuildViewScript(string functionName, string description, QiL<FunctionParameter> inputs, QiL<FunctionParameter> columns, string returnTablesValue) {
            iVA script = new iVA();
            script.pI("<api:script xmlns:api='http://apiscript.com/ns?v1'>\r\n");
            script.pI("  <api:info title='").pI(functionName).pI("' description='").pI(System.Security.SecurityElement.Escape(description)).pI("' other:version='20'").pI(">\r\n");
            iVF<FunctionParameter> enumerator = inputs.k();
            try {
                while (enumerator.MoveNext()) {
                    FunctionParameter parameter = enumerator.Current;
                    script.pI("    <input name='").pI(parameter.q).pI("'").pI(" type='").pI(parameter.M).pI("'").pI(" description='").pI(System.Security.SecurityElement.Escape(parameter.d)).pI("'").pI(" columnsize='").pI(parameter.U).pI("'").pI(" precision='").pI(parameter.U).pI("'").pI(" scale='").pI(parameter.w).pI("'").pI(" required='").pI(parameter.L).pI("'").pI(" other:tablename='").pI(parameter.P).pI("'").pI(" other:NativeType='").pI(parameter.t).pI("'").pI(" other:StructInfo='").pI(parameter.O).pI("'").pI(" />\r\n");
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            // The same variable is reused for the second loop, after the first enumerator has been
            // disposed.
            enumerator = columns.k();
            try {
                while (enumerator.MoveNext()) {
                    FunctionParameter parameter = enumerator.Current;
                    script.pI("    <attr name='").pI(parameter.q).pI("'").pI(" type='").pI(parameter.M).pI("'").pI(" description='").pI(System.Security.SecurityElement.Escape(parameter.d)).pI("'").pI(" columnsize='").pI(parameter.U).pI("'").pI(" precision='").pI(parameter.U).pI("'").pI(" scale='").pI(parameter.w).pI("'").pI(" required='").pI(parameter.L).pI("'").pI(" other:tablename='").pI(parameter.P).pI("'").pI(" other:NativeType='").pI(parameter.t).pI("'").pI(" />\r\n");
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            script.pI("  </api:info>\r\n");
            script.pI("  <api:script method=\"GET\">\r\n");
            script.pI("    <api:set attr='function' value='").pI(functionName).pI("'/>\r\n");
            // The unparsed ReturnTables input is embedded here, so "*" or an empty value reaches
            // the script unchanged.
            script.pI("    <api:set attr='returntables' value='").pI(returnTablesValue).pI("'/>\r\n");
            script.pI("    <api:call op='sapadoExecuteFunction'>\r\n");
            script.pI("      <api:push/>\r\n");
            script.pI("    </api:call>\r\n");
            script.pI("  </api:script>\r\n");
            script.pI("</api:script>\r\n");
            return script.ToString();
        }

        /// <summary>
        /// Snapshot of one metadata row. Each field copies one named column through tQ.Ec with ""
        /// as the second argument: q ParameterName, M DataTypeName, U ColumnSize, w NumericScale, d
        /// Description, b Direction, P table name, L IsRequired, f ParameterType, t NativeType, O
        /// StructInfo.
        /// </summary>
        internal sealed class FunctionParameter {
            public string q;
            public string M;
            public string U;
            public string w;
            public string d;
            public string b;
            public string P;
            public string L;
            public string f;
            public string t;
            public string O;

            public FunctionParameter(iXU row) {
                q = tQ.Ec(row.pf("ParameterName"), "");
                M = tQ.Ec(row.pf("DataTypeName"), "");
                U = tQ.Ec(row.pf("ColumnSize"), "");
                w = tQ.Ec(row.pf("NumericScale"), "");
                d = tQ.Ec(row.pf("Description"), "");
                b = tQ.Ec(row.pf("Direction"), "");
                P = tQ.Ec(row.pf("other:tablename"), "");
                L = tQ.Ec(row.pf("IsRequired"), "");
                f = tQ.Ec(row.pf("ParameterType"), "");
                t = tQ.Ec(row.pf("NativeType"), "");
                O = tQ.Ec(row.pf("StructInfo"), "");
            }
        }
    }
}
