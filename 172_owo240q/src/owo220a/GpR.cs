/*
 * Builds parameter rows for each procedure that matches the requested catalog, schema and name.
 * For each match from cyq.YO, it stores the signature text in V and runs GjN. PA keeps the
 * "signature" and "returns" rows from that run in argumentList and returnType. The method then
 * writes one RESULT_COLUMN row for the return type and one IN row per argument. Each domain text
 * is turned into a type name, size and scale by SplitDomain and ParseDomain.
 */
using System;
namespace owo220a
{
    /** GpR is an action handler for the ODBC function SQLProcedureColumns. */
    internal class GpR : GpY, mI, CB
    {
        /// <summary>
        /// Read right after GjN returns. If no "returns" row has ever arrived, it is null and the
        /// Contains call throws. On later matches it keeps the previous value unless PA replaces
        /// it.
        /// </summary>
        private string returnType; // Holds the return type from the procedure description.
        /// <summary>
        /// Split on commas below; each part is expected to hold a name and a type separated by a
        /// space.
        /// </summary>
        private string argumentList; // Holds the comma-separated argument list from the procedure description.

        public string PB()
        {
            string a = null;
            return a;
        }

        public void cS(VTd a)
        {
            base.D(a); // Check mandatory properties

            try
            {
                ListProcedureColumns(a);
            }
            catch (Ad e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new Ad("CoreException", IF.nW(e), e);
            }
        }

        public void PA(VWX a)
        {
            // Only rows whose "property" is "signature" or "returns" are used and others are
            // ignored. PA writes no output row itself.
            string property = a.HH("property");
            if (IF.Uj(property, "signature"))
            { // Signature: 'NAME(<arg> <type>, ...)'.
                string value = a.HH("value");
                // The start is one past the first "(" and the end is the first ")". A value
                // without "(" gives a start of 0, because IndexOf returns -1.
                this.argumentList = VCm.t(value, value.IndexOf('(') + 1, value.IndexOf(')'));
            }
            else if (IF.Uj(property, "returns"))
            { // Returns: In general '(...)'.
                this.returnType = a.HH("value").ToLower();
            }
        }

        private void ListProcedureColumns(VTd a)
        {
            string database = a.HY("CatalogName");
            if (IF.Uq(database))
            {
                database = this.V.HH("database");
                if (IF.Uq(database))
                    database = this.V.HH("_persist_sessiondatabase");
            }
            string schema = a.HY("SchemaName");
            if (IF.Uq(schema))
            {
                schema = this.V.HH("schema");
                if (IF.Uq(schema))
                    schema = this.V.HH("_persist_sessionschema");
            }
            string procedure = a.HY("ProcedureName");
            XsI[] info = null;
            try
            {
                // Its exceptions are wrapped as Ad here, and cS rethrows Ad unchanged, so the
                // caller sees a single wrapper.
                info = cyq.YO(database, schema, procedure); // May return multiple matches.
            }
            catch (Exception e)
            {
                throw new Ad("CoreException", IF.nW(e), e);
            }
            for (int i = 0; i < info.Length; i++)
            {
                string mySignature = info[i].JB("arguments"); // Concatenation of argument names and domains.
                // If " RETURN" is absent, ret is -1 and is still passed on as the end position.
                int ret = mySignature.IndexOf(" RETURN"); // Skip past return domain.
                string signature = VCm.t(mySignature, 0, ret); // Strip off from end.
                // V is passed to GjN, and these settings are rewritten on each pass so every run
                // gets the current match's values.
                V.nT("procsignature", signature);
                V.nT("objecttype", "procedurecolumns");
                if (!IF.Uq(schema))
                    this.V.nT("SchemaName", schema);
                if (!IF.Uq(database))
                    this.V.nT("CatalogName", database);
                // argumentList and returnType are read right after this call. They hold whatever
                // PA stored during it, or earlier values if no matching row arrived.
                a.fY(new GjN(), V, this);
                VWX context = J.Em();
                context.nT("BaseCatalogName", database);
                context.nT("BaseSchemaName", schema);
                context.nT("ProcedureName", procedure);
                context.nT("ProcedureType", "PROCEDURE");
                // The result-column row uses the procedure name as its parameter name.
                context.nT("ParameterName", procedure);
                context.nT("Direction", "RESULT_COLUMN");
                if (this.returnType.Contains("not null"))
                { // Return value holds NOT NULL attribute.
                    // The trimmed text is written back to the field, so it also stays in place for
                    // later matches.
                    this.returnType = VCm.t(this.returnType, 0, this.returnType.IndexOf("not null")); // Snip off the end.
                }
                // With scale 0, a precision of 10 maps to "int" and 11 to "bigint". The three
                // entries set as DataTypeName, ColumnSize and NumericScale may be null, for
                // example the scale of a VARCHAR.
                string[] rTypePrec = ParseDomain(this.returnType); // Separate out the domain name (as type) and precision.
                if (rTypePrec != null)
                { // Returns: In general '(...)'.
                    context.nT("DataTypeName", rTypePrec[0]);
                    context.nT("ColumnSize", rTypePrec[1]);
                    context.nT("NumericScale", rTypePrec[2]);
                }
                context.nT("IsRequired", "True");
                J.Ef();
                // A part whose split on spaces does not give exactly two pieces gets no row.
                // Skipped arguments raise no error.
                string[] args = IF.Uc(this.argumentList, true, ","); // All arguments (each may contain internal blanks).
                for (int j = 0; j < args.Length; j++)
                {
                    string myarg = args[j]; // A single arg = argName argType.
                    string[] myargsplit = IF.sU(myarg, " ");
                    if (myargsplit.Length != 2)
                    {
                        continue;
                    }
                    string argName = myargsplit[0]; // Name of column.
                    string argDomain = myargsplit[1]; // Domain of column.
                    // Each IN row takes a new outer row from J and repeats catalog, schema,
                    // procedure and procedure type.
                    context = J.Em();
                    context.nT("BaseCatalogName", database);
                    context.nT("BaseSchemaName", schema);
                    context.nT("ProcedureName", procedure);
                    context.nT("ProcedureType", "PROCEDURE");
                    context.nT("Direction", "IN");
                    context.nT("ParameterName", argName);
                    context.nT("IsRequired", "True");
                    rTypePrec = ParseDomain(argDomain); // Separate out the domain name (as type) and precision.
                    if (rTypePrec != null)
                    { // Returns: In general '(...)'.
                        context.nT("DataTypeName", rTypePrec[0]);
                        context.nT("ColumnSize", rTypePrec[1]);
                        context.nT("NumericScale", rTypePrec[2]);
                    }
                    J.Ef();
                }
            }
        }

        /* The return value comes as a string holding varying amounts of the domain
         * and precision properties. We extract them into an array. */
        private string[] ParseDomain(string a)
        {
            // SplitDomain gives type, size and scale, and the last two may be null. This method
            // rewrites entry 0 as the reported type name and fills entry 1 with a default size
            // where a branch has one.
            string[] strArray = SplitDomain(a); // Original string parsed into type and precision.
            string dType = strArray[0].ToUpper() != null ? strArray[0].ToUpper() : strArray[0]; // Type only.
            if (IF.Uj(dType, "NUMBER"))
            { // Precision and scale are both required.
                // A NUMBER missing either its size or its scale ends in an Ad rather than a
                // default.
                if (strArray[1] == null || strArray[2] == null)
                    throw new Ad("CoreException", "Invalid numeric type.");
                dType = null;
                int precision = IF.z(strArray[1], 0);
                int scale = IF.z(strArray[2], 1);
                // With scale 0, a precision of 3 or less gives "tinyint", 4 to 5 "smallint", 6 to
                // 10 "int", 11 to 19 "bigint", and 20 or more "decimal". For example, 5 gives
                // "smallint" and 38 gives "decimal".
                if (scale == 0)
                {
                    if (precision <= 3)
                    {
                        dType = "tinyint";
                    }
                    else if (precision <= 5)
                    {
                        dType = "smallint";
                    }
                    else if (precision <= 10)
                    {
                        dType = "int";
                    }
                    else if (precision <= 19)
                    {
                        dType = "bigint";
                    }
                    else if (precision > 19)
                    {
                        dType = "decimal";
                    }
                }
                else
                {
                    dType = "decimal"; //If scale > 0. 
                }
                strArray[0] = dType;
            }
            else if (IF.Uj(dType, "DATE") || IF.Uj(dType, "BOOLEAN") || IF.Uj(dType, "TIME"))
            {
                // These keep the upper-cased name, and size and scale stay as SplitDomain found
                // them.
                strArray[0] = "" + dType;
            }
            else if (IF.Uj(dType, "VARCHAR"))
            {
                // A VARCHAR whose size converts to 1 is reported as "char" and any other size as
                // "string". With no size it becomes "string" of size 16777216, that is 16 × 1024 ×
                // 1024.
                if (strArray[1] != null)
                {
                    int precision = IF.z(strArray[1], 0);
                    if (precision == 1)
                        strArray[0] = "char";
                    else
                        strArray[0] = "string";
                }
                else
                {
                    strArray[0] = "string";
                    strArray[1] = "" + (16 * 1024 * 1024);
                }
            }
            else if (IF.Uj(dType, "DOUBLE") || IF.Uj(dType, "FLOAT"))
            {
                // Size is fixed at "8" whatever was given, and any scale from SplitDomain is kept.
                strArray[0] = dType;
                strArray[1] = "8";
            }
            else if (dType.StartsWith("TIMESTAMP"))
            { //timestamp_ntz, timestamp_tz, timestamp_ltz.
                strArray[0] = "TIMESTAMP"; //Always treated as TIMESTAMP.
                if (strArray[1] == null)
                {
                    strArray[1] = "9"; //Default precision.
                }
            }
            else if (IF.Uj(dType, "binary"))
            {
                strArray[0] = "BINARY";
                if (strArray[1] == null)
                {
                    // A binary type with no size is given 8388608, that is 8 × 1024 × 1024.
                    strArray[1] = "" + (8 * 1024 * 1024);
                }
            }
            else
            {
                strArray[0] = "string"; //VARIANT, ARRAY, OBJECT.
                if (strArray[1] == null)
                {
                    // Same default size as a VARCHAR given without a size.
                    strArray[1] = "" + (16 * 1024 * 1024);
                }
            }
            return strArray;
        }

        /* Breaks incoming string into type and precision. */
        private string[] SplitDomain(string a)
        {
            // Entry 0 is overwritten on every path. Entries 1 and 2 stay null unless the
            // parentheses hold one or two values.
            string[] sArray = new string[] { "", null, null };
            int p = a.IndexOf("(");
            int pp = a.IndexOf(")");
            // Without a "(" or a ")", the whole trimmed text becomes the type and size and scale
            // stay null. For example, "FLOAT" gives ["FLOAT", null, null].
            if (p < 0 || pp < 0)
            {
                sArray[0] = a.Trim();
                return sArray;
            }
            sArray[0] = VCm.t(a, 0, p); // Type
            string sp = VCm.t(a, p + 1, pp); // Precision
            string[] vals = IF.Uc(sp, true, ","); // Multiple precision properties.
            // With three or more values, only the type is returned and size and scale stay null.
            if (vals.Length > 2)
                return sArray;
            // One value sets only the size; two set the size and then the scale.
            for (p = 0; p < vals.Length; p++)
                sArray[p + 1] = vals[p];
            return sArray;
        }
    }
} /* End of action handler. */
