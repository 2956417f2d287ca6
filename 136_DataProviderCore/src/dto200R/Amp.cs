using System;

namespace dto200R
{
    internal sealed class Amp : Amw
    {
        #region 方法

        protected internal override void cI()
        {
            AfT into = ayb.d();
            targetTable = into.K();
            targetName = into.E();
            string target = targetName;
            AfI table = targetTable;
            // The target is the first non-blank of into.E(), the table's M(), q() and H().
            if (Bn.yM(target))
            {
                target = table.M();
            }

            if (Bn.yM(target))
            {
                target = table.q();
            }

            if (Bn.yM(target))
            {
                target = table.H();
            }

            String[] parts = SplitUrl(target);
            if (parts != null && parts.Length == 2)
            {
                exportScheme = parts[0];
                exportConnection = parts[1];
            }

            // The statement is regenerated from into.C(). The dialect at axy.UT((ASv)41) picks the
            // builder: null gives "Sqlite", an ff object is used directly, and anything else is
            // cast to a string name.
            if (!Bn.yM(exportScheme))
            {
                Object dialect = axy.UT((ASv)41);
                if (null == dialect)
                {
                    ayb = AfA.o(AOD.V("Sqlite").Qg(into.C()));
                }
                else if (dialect is ff)
                {
                    ayb = AfA.b(AOD.y((ff)dialect).Qg(into.C()), (ff)dialect);
                }
                else
                {
                    ayb = AfA.o(AOD.V((string)dialect).Qg(into.C()));
                }
            }

            base.cI();
        }

        protected internal override void cS()
        {
            base.cS();
            // After the base checks, the statement is refused when aye is set and axy.i(vQ.W) is
            // false.
            if (aye && !axy.i(vQ.W))
            {
                throw xl.W("SelectIntoStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "SELECT INTO" });
            }
        }

        protected internal override Tp cx()
        {
            Tp source = base.cx();
            // No scheme means a plain base execution whose result goes back unchanged.
            if (Bn.yM(this.exportScheme))
            {
                return source;
            }

            // The finally block closes source with YY whether the export finishes or throws.
            try
            {
                vU property = null;
                vg properties = new vg();
                // The connection string is parsed into vg and gets "OutputBom" from axy (default
                // true) before being rebuilt, so the provider always receives that key.
                for (vT parser = new vT(this.exportConnection); (property = parser.s()) != null;)
                {
                    properties.L(property.C, property.p);
                }

                properties.L("OutputBom", Bn.yd(axy.AR("OutputBom", true)));
                this.exportConnection = properties.W();
                // Order matters: the provider opens with AT() and the CREATE TABLE runs first. The
                // insert is then prepared and registered with AJ before any row is sent.
                Oh provider = CreateExportProvider(this.exportScheme, this.exportConnection);
                provider.AT();
                AST[] columns = source.Yc();
                AfA createStatement = AfA.o(BuildCreateTable(this.targetTable, columns));
                // axz keeps the CREATE command as the statement's current prepared command.
                this.axz = provider.AR(new Avh(createStatement, 1, (string)null, (string)null));
                Tp createResult = provider.AU(this.axz, null, 0);
                createResult.YY();
                AfA insertStatement = AfA.o(BuildInsert(this.targetTable, columns));
                Avh insertCommand = new Avh(insertStatement, 1, (string)null, (string)null);
                vk preparedInsert = provider.AR(insertCommand);
                provider.AJ(preparedInsert);
                Avc parameters = CreateParameters(columns);
                int rowsAffected = 0;
                // For each source row, parameter i gets the value of column i, and each insert's
                // YO() is added up; three rows inserting one row each give 3.
                while (source.YU())
                {
                    for (int index = 0; index < parameters.G(); index++)
                    {
                        parameters.F(index).N(source.US(index));
                    }

                    Tp insertResult = provider.AU(preparedInsert, parameters, 0);
                    rowsAffected += insertResult.YO();
                    insertResult.YY();
                }

                // Af() runs once after the last row, and the result carries only the count.
                provider.Af();
                Tp result = new AUD(this.axy, null).u(rowsAffected).L();
                return result;
            }
            finally
            {
                source.YY();
            }
        }

        /// <summary>
        /// One definition per result column: the name from fQ(), Y and T from i() and r() as
        /// strings, the type from ToSqlTypeName and x from Pw().
        /// </summary>
        private static String BuildCreateTable(AfI table, AST[] columns)
        {
            AOD builder = AOD.s();
            builder.d(new AgS(null));
            builder.N(table);
            AOn<AgY> definitions = new AOn<AgY>();
            for (int index = 0; index < columns.Length; index++)
            {
                AST column = columns[index];
                AgY definition = new AgY();
                definition.I = column.fQ();
                definition.Y = column.i() + "";
                definition.T = column.r() + "";
                definition.blc = ToSqlTypeName(column.H());
                definition.x = column.Pw();
                definitions.Add(definition);
            }

            builder.P(definitions);
            string sql = builder.X();
            return sql;
        }

        /// <summary>
        /// Codes not listed here fall back to VARCHAR, the same as code 16.
        /// </summary>
        private static String ToSqlTypeName(int dataType)
        {
            string typeName;
            switch (dataType)
            {
                case 16:
                    typeName = "VARCHAR";
                    break;
                case 11:
                    typeName = "INT";
                    break;
                case 12:
                    typeName = "BIGINT";
                    break;
                case 10:
                    typeName = "SMALLINT";
                    break;
                case 3:
                    typeName = "BIT";
                    break;
                case 15:
                    typeName = "FLOAT";
                    break;
                case 8:
                    typeName = "DOUBLE";
                    break;
                case 7:
                    typeName = "DECIMAL";
                    break;
                case 6:
                    typeName = "TIMESTAMP";
                    break;
                case 5:
                    typeName = "DATE";
                    break;
                case 17:
                    typeName = "TIME";
                    break;
                case 1:
                    typeName = "BINARY";
                    break;
                default:
                    typeName = "VARCHAR";
                    break;
            }

            return typeName;
        }

        /// <summary>
        /// Each column gets a "?" placeholder, and the same list goes to both L and b. The
        /// placeholders follow column order, which is the order CreateParameters uses.
        /// </summary>
        private static String BuildInsert(AfI table, AST[] columns)
        {
            AOD builder = AOD.s();
            builder.j(new ATA(null));
            builder.N(table);
            AOn<AgU> values = new AOn<AgU>();
            for (int index = 0; index < columns.Length; index++)
            {
                AST column = columns[index];
                values.Add(new Agn(column.fQ(), new Afz("?")));
            }

            builder.L(values);
            builder.b(values);
            string sql = builder.X();
            return sql;
        }

        /// <summary>
        /// Parameters are named by fQ() and typed by H(), in the same order as the insert
        /// placeholders.
        /// </summary>
        private static Avc CreateParameters(AST[] columns)
        {
            Avc parameters = new Avc();
            for (int index = 0; index < columns.Length; index++)
            {
                AST column = columns[index];
                parameters.Add(new AvY(column.fQ(), column.H(), null));
            }

            Avc result = parameters;
            return result;
        }

        /// <summary>
        /// The full string is stored as "_connection". Parsing stops at the first null property or
        /// the first exception, keeping what was read.
        /// </summary>
        private static Oh CreateExportProvider(string scheme, string connectionString)
        {
            QY properties = new Qg("Data Export Provider");
            properties.Ae("_connection", connectionString);

            for (vT parser = new vT(connectionString); true;)
            {
                try
                {
                    vU property = parser.s();
                    if (property == null)
                    {
                        break;
                    }

                    properties.Ae(property.j, property.p);
                }
                catch (Exception)
                {
                    break;
                }
            }

            // Only the "csv" scheme is accepted, as compared by mSQ.K; any other scheme throws ch
            // with "Invalid database URL".
            if (mSQ.K(scheme, "csv"))
            {
                xn provider = new xn(properties, null);
                return provider;
            }
            else
            {
                throw new ch("", xl.L("Invalid database URL: '{0}'", new object[] { scheme }));
            }
        }

        private static String[] SplitUrl(string url)
        {
            string lowered;
            string[] result;
            if (url != null)
            {
                lowered = url.ToLower();
                int separator = lowered.IndexOf("://");
                if (separator > -1)
                {
                    String[] parts = new String[2];
                    parts[0] = mSQ.F(url, 0, separator);
                    parts[1] = mSQ.F(url, separator + 3, url.Length);
                    result = parts;
                }
                else
                {
                    result = null;
                }
            }
            else
            {
                result = null;
            }

            return result;
        }

        #endregion

        #region 类变量

        /// <summary>
        /// Set in cI. The export fields stay null unless the target contains "://", which cx treats
        /// as "no export".
        /// </summary>
        private AfI targetTable = null;
        private String targetName = null;
        private String exportScheme = null;
        private String exportConnection = null;

        #endregion
    }
}
