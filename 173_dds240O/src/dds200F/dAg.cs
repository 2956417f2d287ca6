/*
 * Creates a table from list-valued inputs on the row and then stores the TableDescription from the
 * reply back into that row. ab first checks the lengths of each input list. It then assembles the
 * JSON body in a fixed order: AttributeDefinitions, optional GlobalSecondaryIndexes, KeySchema,
 * optional LocalSecondaryIndexes, ProvisionedThroughput and TableName. Every validation throw
 * happens before the request is built. After jb.A returns and the reply passes the JSON check, a
 * parser given this instance is run, and F, d and N share currentPath, hasValues and crl to fill
 * and finish the row.
 */
using System;

namespace dds200F
{
    class dAg : dAU, pt , jo, jq
    {
        private string tableDescriptionPath = "/json/TableDescription";
        private string tableDescriptionElement = "TableDescription";
        private jpd currentPath = new jpd();
        /// <summary>
        /// Set by N after a value reaches row and cleared by F after VQ. ab calls VQ once more if
        /// it is still set when parsing ends.
        /// </summary>
        private bool hasValues = false;
        /// <summary>
        /// First failure from N or VQ. Unlike an input-check failure, it is raised only after the
        /// reply has been parsed.
        /// </summary>
        internal System.Exception crl = null;
        private joK row;

        public string aP()
        {
            string result = "";
            return result;
        }

        public void ab(joK input)
        {
            row = input;
            T(input);
            string tableName = n(row, "tablename");
            // Both capacities are read as text and later written unquoted into
            // ProvisionedThroughput, so they must already be JSON numbers.
            string readCapacity = n(row, "provisionedthroughput_readcapacityunits");
            string writeCapacity = n(row,"provisionedthroughput_writecapacityunits");
            jpd body = new jpd();
            body.SF("{\r\n");
            body.SF("  \"AttributeDefinitions\": [\r\n");
            // At least one attribute definition is required, and names and types must pair one to
            // one. For example, 2 names with 1 type throws here.
            bool attributesValid = input.CX("attributedefinitions_attributename") != 0 && input.CX("attributedefinitions_attributename") == input.CX("attributedefinitions_attributetype");
            if (!attributesValid)
            {
                throw dAZ.U("CreateTableException", "You must input an equal number of AttributeDefinitions_AttributeName and AttributeDefinitions_AttributeType.");
            }
            else
            {
                int attributeIndex;
                for (attributeIndex = 0; attributeIndex < input.CX("attributedefinitions_attributename"); attributeIndex++)
                {
                    I(input, "attributedefinitions_attributetype", attributeIndex, "", "S,N,B");
                    // Only the first entry opens without a comma. Later entries start with ",{" so
                    // the array stays comma-separated.
                    if (attributeIndex == 0)
                    {
                        body.SF("    {\r\n");
                    }
                    else
                    {
                        body.SF(",{\r\n");
                    }
                    body.SF("      \"AttributeName\": " + nb.xp(input.wN("attributedefinitions_attributename", attributeIndex)) + ",\r\n");
                    body.SF("      \"AttributeType\": " + nb.xp(input.wN("attributedefinitions_attributetype", attributeIndex)) + "\r\n");
                    body.SF("    }");
                }
            }
            body.SF("\r\n  ],\r\n");
            // The index name, key schema, projection and both capacity lists must all have the
            // same length. Zero of each passes and leaves the GlobalSecondaryIndexes key out of
            // the body.
            bool globalIndexesValid = input.CX("globalsecondaryindexes_indexname") >= 0 && input.CX("globalsecondaryindexes_indexname") == input.CX("globalsecondaryindexes_keyschema") && input.CX("globalsecondaryindexes_indexname") == input.CX("globalsecondaryindexes_projection") && input.CX("globalsecondaryindexes_indexname") == input.CX("globalsecondaryindexes_provisionedthroughput_readcapacityunits") && input.CX("globalsecondaryindexes_indexname") == input.CX("globalsecondaryindexes_provisionedthroughput_writecapacityunits");
            if (!globalIndexesValid)
            {
                throw dAZ.U("CreateTableException", "An equal number of inputs for each of the GlobalSecondaryIndexes must be specified.");
            }
            else
            {
                int globalIndex;
                for (globalIndex = 0; globalIndex < input.CX("globalsecondaryindexes_indexname"); globalIndex++)
                {
                    // The array header is written with the first index, and the closing bracket
                    // below is written only when the count is above 0, so an empty list emits
                    // neither.
                    if (globalIndex == 0)
                    {
                        body.SF("  \"GlobalSecondaryIndexes\": [\r\n");
                        body.SF("    {\r\n");

                    }
                    else
                    {
                        body.SF(",{");
                    }
                    body.SF("      \"IndexName\": " + nb.xp(input.wN("globalsecondaryindexes_indexname", globalIndex)) + ",\r\n");
                    // Key schema and projection go in without nb.xp, so each must already be a
                    // complete JSON member such as "KeySchema": [...]. The capacity values below
                    // are likewise inserted unquoted.
                    body.SF(input.wN("globalsecondaryindexes_keyschema", globalIndex) + ",\r\n");
                    body.SF(input.wN("globalsecondaryindexes_projection", globalIndex) + ",\r\n");
                    body.SF("      \"ProvisionedThroughput\": {\r\n");
                    body.SF("        \"ReadCapacityUnits\": " + input.wN("globalsecondaryindexes_provisionedthroughput_readcapacityunits", globalIndex) + ",\r\n");
                    body.SF("        \"WriteCapacityUnits\": " + input.wN("globalsecondaryindexes_provisionedthroughput_writecapacityunits", globalIndex) + "\r\n");
                    body.SF("      }\r\n");
                    body.SF("    }");
                }
            }
            if (input.CX("globalsecondaryindexes_indexname") > 0)
            {
                body.SF("\r\n  ],\r\n");
            }
            // 1 or 2 key names pass and 0 or 3 throw. After that, the counts of names and key
            // types must match.
            bool keysValid = (input.CX("keyschema_attributename") != 0 && input.CX("keyschema_attributename") <= 2);
            if (!keysValid)
            {
                throw dAZ.U("CreateTableException", "At least one primary key must be specified and no more than two can be specified. If more keys are needed, insert them as GlobalSecondaryIndexes or LocalSecondaryIndexes.");
            }
            keysValid = input.CX("keyschema_attributename") == input.CX("keyschema_keytype");
            if (!keysValid)
            {
                throw dAZ.U("CreateTableException", "An equal number of primary attribute names and key types must be specified.");
            }
            body.SF("  \"KeySchema\": [\r\n");
            int keyIndex;
            for (keyIndex = 0; keyIndex < input.CX("keyschema_attributename"); keyIndex++)
            {
                I(input, "keyschema_keytype", keyIndex, "", "HASH,RANGE");
                if (keyIndex == 0)
                {
                    body.SF("    {\r\n");
                }
                else
                {
                    body.SF(",{");
                }
                body.SF("      \"AttributeName\": " + nb.xp(input.wN("keyschema_attributename", keyIndex)) + ",\r\n");
                body.SF("      \"KeyType\": " + nb.xp(input.wN("keyschema_keytype", keyIndex)) + "\r\n");
                body.SF("    }");
            }
            body.SF("\r\n  ],\r\n");
            // There is no non-zero test here. With no local index inputs the loop is skipped and
            // the LocalSecondaryIndexes key never appears.
            bool localIndexesValid = input.CX("localsecondaryindexes_indexname") == input.CX("localsecondaryindexes_keyschema") && input.CX("localsecondaryindexes_indexname") == input.CX("localsecondaryindexes_projection");
            if (!localIndexesValid)
            {
                throw dAZ.U("CreateTableException", "An equal number of inputs for each of the LocalSecondaryIndexes must be specified.");

            }
            else
            {
                int localIndex;
                for (localIndex = 0; localIndex < input.CX("localsecondaryindexes_indexname"); localIndex++)
                {
                    if (localIndex == 0)
                    {
                        body.SF("  \"LocalSecondaryIndexes\": [\r\n");
                        body.SF("    {\r\n");
                    }
                    else
                    {
                        body.SF(",{");
                    }
                    body.SF("      \"IndexName\": " + nb.xp(input.wN("localsecondaryindexes_indexname", localIndex)) + ",\r\n");
                    body.SF(input.wN("localsecondaryindexes_keyschema", localIndex) + ",\r\n");
                    // Local indexes carry no ProvisionedThroughput, so the projection is the last
                    // member and has no trailing comma.
                    body.SF(input.wN("localsecondaryindexes_projection", localIndex) + "\r\n");
                    body.SF("    }");
                }
            }
            if (input.CX("localsecondaryindexes_indexname") > 0)
            {
                body.SF("\r\n  ],\r\n");
            }
            body.SF("  \"ProvisionedThroughput\": {\r\n");
            body.SF("    \"ReadCapacityUnits\": " + readCapacity + ",\r\n");
            body.SF("    \"WriteCapacityUnits\": " + writeCapacity + "\r\n");
            body.SF("  },\r\n");
            body.SF("  \"TableName\": " + nb.xp(tableName) + "\r\n");
            body.SF("}");
            // g gets the finished body and the operation name CreateTable. The jr request is built
            // from cri only after this call.
            g(body, "CreateTable", input);
            jr request = new jr(cri);
            request.T(nb.pY(body.ToString(), "utf-8"));
            String response = null;
            try
            {
                response = (new jb()).A(request);
            }
            finally
            {
                // g runs on the request even when jb.A throws.
                request.g();
            }
            bool isJson = nb.bb(request.d(), "json", true);
            if (!isJson)
            {
                throw Aj.o("500", "Invalid JSON markup. Expected json, but instead found [{0}].", request.d());
            }
            else
            {
                jd parser = new jd(this);
                parser.v(this);
                parser.e(false);
                parser.o(response);
            }
            // Values still pending when parsing ends are finished here. A failure from this VQ
            // lands in crl and is caught by the check below.
            if (crl == null && hasValues)
            {
                try
                {
                    row.VQ();
                }
                catch (xq ex)
                {
                    crl = ex;
                }
            }
            // Any stored error, whether from parsing or from the final VQ, is raised as nq
            // carrying nb.pL's text.
            if (crl != null)
            {
                throw new nq(nb.pL(crl));
            }
        }

        public void d(String name)
        {
            if(!name.Equals(""))
            {
                // Example: if B() reports 32 for "/json/TableDescription/TableName", name
                // "TableName" gives 32 - 10 = 22 for J. An empty name changes nothing.
                int length = currentPath.B() - (name.Length + 1);
                currentPath.J(length);
            }
        }

        public void F(String name)
        {
            if (!name.Equals(""))
            {
                currentPath.SF("/" + name);
            }
            // The row is finished only when all three hold: the path text from jHZ.D equals
            // /json/TableDescription, the element name is TableDescription, and a value has been
            // collected.
            if (jHZ.D(currentPath,0).Equals(tableDescriptionPath) && name.Equals(tableDescriptionElement) && hasValues)
            {
                try
                {
                    row.VQ();
                }
                catch (xq ex)
                {
                    crl = ex;
                }
                hasValues = false;
            }
        }

        public void N(String value)
        {
            if (crl == null)
            {
                try
                {
                    // Only values below /json/TableDescription reach the row, and once crl is set
                    // all further writes stop.
                    if (currentPath.D(tableDescriptionPath) > -1 && currentPath.B() > tableDescriptionPath.Length)
                    {
                       String text = value;
                       String columnName = ColumnName();
                       row.wd(columnName + "#",nb.pd(text, true));
                       hasValues = true;
                    }
                }
                catch(System.Exception ex)
                {
                    crl = ex;
                }
            }
        }

        public void F(int number, String text)
        {}

        public void o(String text)
        { }

        public void P(String text)
        { }

        public void S()
        { }

        public void C()
        { }

        /// <summary>
        /// Builds the column from the path after "/json/TableDescription/". For example,
        /// "ProvisionedThroughput/WriteCapacityUnits" becomes
        /// "ProvisionedThroughput_WriteCapacityUnits", and N then adds "#".
        /// </summary>
        private String ColumnName()
        {
            String name = "";
            if(currentPath.B() > tableDescriptionPath.Length)
            {
                name = jHZ.D(currentPath, tableDescriptionPath.Length + 1);
                if (name.IndexOf('/') != -1)
                {
                    String[] parts = jHZ.K(name, "/");
                    name = parts[0];
                    for (int partIndex = 1; partIndex < parts.Length; partIndex++)
                    {
                        name = name + "_" + parts[partIndex];
                    }

                }
            }
            return name;
        }
    }
}
