/*
 * Builds an .rsd schema script for a table from the field rows returned by the DDIF_FIELDINFO_GET
 * function. ApplyKey sets param:tabname and Function, then runs RfcFunctionCaller with this object
 * as visitor. Visit reads only DFIES_TAB rows and fills one ColumnMetadata per row number through
 * GetColumn. ApplyKey then walks the columns, picks a width based on whether ReadTableFunction is
 * RFC_READ_TABLE, derives an initial value per type, and emits one attr per column. It then writes
 * the file and reports the column count.
 */
using System;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class TableSchemaWriter : SapMetadataBase, IKeyProvider2, IReportVisitor
    {
        /// <summary>
        /// Indexed by the Row number of the field rows, which GetColumn relies on.
        /// </summary>
        private RowValues columns;
        /// <summary>
        /// The row number Visit is filling now. It persists across Visit calls so that one row's
        /// entries can span several calls.
        /// </summary>
        private int currentRow;

        public TableSchemaWriter()
        {
            this.columns = new RowValues();
            this.currentRow = 0;
        }

        public string GetKeyText()
        {
            return "";
        }

        public void ApplyKey(RequestContext context)
        {
            base.Initialize(context);
            this.Connection.k(TraceFlags.CreateSchemaName, "CreateSchema");
            string text = context.aa("table");
            this.RequestContext.sf("param:tabname", text);
            this.RequestContext.sf("Function", "DDIF_FIELDINFO_GET");
            // Columns are cleared before the read so that only this call's rows are counted.
            this.columns = new RowValues();
            string text2 = this.Connection.rx("Location");
            if (StringUtil2.CZ(text2))
            {
                throw SapMessages.CreateErrorWithCode(ErrorCode.InvalidArgument, "The Location connection property must be specified. The Location is the folder where schema files are created.", new object[0]);
            }
            ((IExecutionHost)context).oM(new RfcFunctionCaller(), this.RequestContext, (IReportVisitor) this);
            string text3 = context.aa("TableDescription");
            if ((text3 == null) || text3.Equals(""))
            {
                text3 = "The SAP table " + text;
            }
            if (!text2.EndsWith(ConfigPath.J()))
            {
                text2 += ConfigPath.J();
            }
            string text4 = StringUtil2.vv(text);
            if (text4.StartsWith("_"))
            {
                text4 = StringHelper.N(text4, 1);
            }
            string text5 = text4 + ".rsd";
            text2 += text5;
            // flag is true whenever ReadTableFunction is anything other than RFC_READ_TABLE.
            bool flag = !StringUtil2.uQ("RFC_READ_TABLE", this.RequestContext.Br("ReadTableFunction"));
            TextBuilder builder = new TextBuilder();
            builder.Md("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\n\n");
            builder.Md("  <api:info title=\"").Md(text4).Md("\"");
            builder.Md(" other:version=\"").Md("20").Md("\"");
            builder.Md(" other:saptabletype=\"").Md("SAPTable").Md("\"");
            builder.Md(" other:isStandardTable=\"").Md(base.IsSapStandardName(text4)).Md("\"");
            builder.Md(" description=\"").Md(StringUtil2.vK(text3)).Md(".\">\n\n");
            var str2 = "";
            var flag2 = false;
            int index = 0;
            while (index < this.columns.p())
            {
                string str3 = "";
                SapMetadataBase.ColumnMetadata column = (SapMetadataBase.ColumnMetadata)this.columns.F(index);
                string t = column.GetDataTypeName();
                // The width starts at DisplayWidth from INTLEN. When flag is set, types other than
                // s and b take MaxWidth from OUTPUTLEN. Otherwise C and N types take Precision
                // from LENG, so LENG 10 with INTLEN 20 gives 10.
                int e = column.DisplayWidth;
                if (flag && ((!column.AbapType.Equals("s") && !column.AbapType.Equals("b"))))
                {
                    e = column.MaxWidth;
                }
                else
                {
                    if ((column.AbapType.Equals("C") || column.AbapType.Equals("N")))
                    {
                        e = column.Precision;
                    }
                }
                int[] numArray = TypeMapper.i(this.Connection, TypeMapper.W(t), null, null, null, false);
                // string uses the width alone. int, double and decimal use width+2 as size, the
                // width as precision, and the scale, so width 13 and scale 2 give 15, 13 and 2.
                // Other types keep the TypeMapper values.
                if (t.Equals("string"))
                {
                    str2 = ColumnMapRewriter.W(TypeMapper.W(t), e, numArray[1], numArray[2]);
                }
                else
                {
                    if (("int".Equals(column.GetDataTypeName()) || "double".Equals(column.GetDataTypeName())) || "decimal".Equals(column.GetDataTypeName()))
                    {
                        str2 = ColumnMapRewriter.W(TypeMapper.W(t), e + 2, e, column.GetScale());
                    }
                    else
                    {
                        str2 = ColumnMapRewriter.W(TypeMapper.W(t), numArray[0], numArray[1], numArray[2]);
                    }
                }
                // The editable-columns note is emitted once, before the first non-key column.
                if (column.IsKey)
                {
                    str3 = " key=\"true\"";
                }
                else
                {
                    if (!flag2)
                    {
                        builder.Md("    <!--You may add to or remove from the columns below.-->\n");
                        flag2 = true;
                    }
                }
                string str4 = "";
                // Key columns get no initial value.
                if (!column.IsKey)
                {
                    // Decimal domains start at "0" and add "." and one zero per scale digit. Scale
                    // 3 traces 0, 0.0, 0.00, 0.000. Scale 0 stays "0".
                    if (((((column.DomainName.Equals("QUAN") || column.DomainName.Equals("DEC")) || (column.DomainName.Equals("D34D") || column.DomainName.Equals("D34R"))) || ((column.DomainName.Equals("D34S") || column.DomainName.Equals("D16D")) || column.DomainName.Equals("D16R"))) || column.DomainName.Equals("D16S")))
                    {
                        str4 = "0";
                        int num4 = 0;
                        while (num4 < column.GetScale())
                        {
                            if (num4 == 0)
                            {
                                str4 = str4 + ".";
                            }
                            str4 = str4 + "0";
                            num4++;
                        }
                    }
                    else
                    {
                        if (column.GetDataTypeName().Equals("int"))
                        {
                            str4 = str4 + "0";
                        }
                        else
                        {
                            if (column.DomainName.Equals("TIMS"))
                            {
                                str4 = "000000";
                            }
                            else
                            {
                                if (column.DomainName.Equals("DATS"))
                                {
                                    str4 = "00000000";
                                }
                                else
                                {
                                    // These types repeat "0" Precision times, or MaxWidth times
                                    // when flag is set, so Precision 4 gives "0000". C types
                                    // repeat spaces instead. Any type not listed keeps an empty
                                    // initial value.
                                    if(((((column.AbapType.Equals("N") || column.AbapType.Equals("P")) || (column.AbapType.Equals("N") || column.AbapType.Equals("X"))) || column.AbapType.Equals("D")) || column.AbapType.Equals("T")))
                                    {
                                        int num5 = column.Precision;
                                        if (flag)
                                        {
                                            num5 = column.MaxWidth;
                                        }
                                        int num6 = 0;
                                        while (num6 < num5)
                                        {
                                            str4 = str4 + "0";
                                            num6++;
                                        }
                                    }
                                    else
                                    {
                                        if (column.AbapType.Equals("C"))
                                        {
                                            int num7 = column.Precision;
                                            if (flag)
                                            {
                                                num7 = column.MaxWidth;
                                            }
                                            int num8 = 0;
                                            while (num8 < num7)
                                            {
                                                str4 = str4 + " ";
                                                num8++;
                                            }
                                        }
                                        else
                                        {
                                            if (column.AbapType.Equals("F"))
                                            {
                                                str4 = "0.000000000E+00";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Attributes shared by both forms. IsStandardColumn comes from IsIncluded, which
                // Visit sets from PRECFIELD.
                string str5 = (((((((("\" other:datatype=\"" + column.DomainName) + "\" other:abaptype=\"") + column.AbapType) + "\" other:leng=\"") + column.Precision) + "\" other:outputlen=\"") + column.MaxWidth) + "\" other:initialvalue=\"") + str4 + "\" " + "IsStandardColumn=\"" + column.IsIncluded;
                // SourceType is null when the field name was already clean, so internalname
                // repeats Alias. Otherwise internalname keeps the original FIELDNAME text while
                // name uses the stripped Alias.
                if (column.SourceType == null)
                {
                    builder.Md(((((("    <attr name=\"" + StringUtil2.Ux(column.Alias, false, true)) + "\" xs:type=\"" + column.GetDataTypeName()) + "\" ") + str2 + str3) + " description=\"" + (column.ShortType.Equals("") ? column.Alias : StringUtil2.vK(column.ShortType))) + "\" other:internalname=\"" + column.Alias + "\" readonly=\"true" + str5 + "\"/>\n");
                }
                else
                {
                    builder.Md(((((("    <attr name=\"" + StringUtil2.Ux(column.Alias, false, true)) + "\" xs:type=\"" + column.GetDataTypeName()) + "\" ") + str2 + str3) + " description=\"" + (column.ShortType.Equals("") ? column.Alias : StringUtil2.vK(column.ShortType))) + "\" other:internalname=\"" + column.SourceType + "\" readonly=\"true" + str5 + "\"/>\n");
                }
                index++;
            }
            builder.Md("  </api:info>\n\n\n\n");
            // The table name is written uppercased.
            builder.Md("<api:script method=\"GET\">\n  <api:set attr=\"table\" value=\"" + text.ToUpper() + "\"/>\n");
            builder.Md("  <api:call op=\"sapadoRFCGetTable\">\n");
            builder.Md("    <api:push/>\n");
            builder.Md("  </api:call>\n");
            builder.Md("\n</api:script>\n\n\n");
            builder.Md("</api:script>");
            this.Connection.k(TraceFlags.DiskIoName, "CreateSchema");
            ProtectedFile.WriteUtf8File(context, builder.ToString(), text5, 2, false);
            context.rw("result", "success");
            context.rw("schemafile", text2);
            // Reports how many columns the read produced.
            context.rw("columns", "" + this.columns.p());
            context.ra("Schema: " + text + ".rsd", "The schema " + text2 + " was created.");
        }

        /// <summary>
        /// Rows whose Table value is empty or not DFIES_TAB are skipped. Each remaining entry i is
        /// a Name/Value pair, and the Name picks which ColumnMetadata property receives the Value.
        /// </summary>
        public void Visit(ResultRow row)
        {
            if (StringUtil2.CZ(row.Br("Table")) || !"DFIES_TAB".Equals(row.Br("Table")))
            {
                return;
            }
            else
            {
                for (int i = 0; i < row.Bs("Name"); i++)
                {
                    // When the Row value, read through StringUtil2.CG, differs from currentRow,
                    // currentRow takes it and i is decremented. The same entry is then examined
                    // again against the new row, so each entry is applied exactly once.
                    if (StringUtil2.CG(row.Br("Row"))  == this.currentRow)
                    {
                        if ("FIELDNAME".Equals(row.sh("Name", i)))
                        {
                            SapMetadataBase.ColumnMetadata column = this.GetColumn(this.currentRow);
                            string text = row.sh("Value", i);
                            // Stripping is applied to the name, and SourceType keeps the original
                            // text only when stripping changed it; otherwise it is null.
                            string text2 = SapMetadataBase.StripNonIdentifierChars(text);
                            string text3 = null;
                            if (!text.Equals(text2))
                            {
                                text3 = text;
                            }
                            column.Alias = text2;
                            column.SourceType = text3;
                        }
                        if ("INTLEN".Equals(row.sh("Name", i)))
                        {
                            SapMetadataBase.ColumnMetadata column = this.GetColumn(this.currentRow);
                            column.DisplayWidth = StringUtil2.CG(row.sh("Value", i));
                        }
                        if ("LENG".Equals(row.sh("Name", i)))
                        {
                            SapMetadataBase.ColumnMetadata column = this.GetColumn(this.currentRow);
                            column.Precision = StringUtil2.CG(row.sh("Value", i));
                        }
                        if ("OUTPUTLEN".Equals(row.sh("Name", i)))
                        {
                            SapMetadataBase.ColumnMetadata column = this.GetColumn(this.currentRow);
                            column.MaxWidth = StringUtil2.CG(row.sh("Value", i));
                        }
                        if ("INTTYPE".Equals(row.sh("Name", i)))
                        {
                            SapMetadataBase.ColumnMetadata column = this.GetColumn(this.currentRow);
                            column.AbapType = row.sh("Value", i);
                        }
                        if ("DATATYPE".Equals(row.sh("Name", i)))
                        {
                            SapMetadataBase.ColumnMetadata column = this.GetColumn(this.currentRow);
                            column.DomainName = row.sh("Value", i);
                        }
                        if ("FIELDTEXT".Equals(row.sh("Name", i)))
                        {
                            SapMetadataBase.ColumnMetadata column = this.GetColumn(this.currentRow);
                            column.ShortType = row.sh("Value", i);
                        }
                        if ("DECIMALS".Equals(row.sh("Name", i)))
                        {
                            SapMetadataBase.ColumnMetadata column = this.GetColumn(this.currentRow);
                            // The DECIMALS value is stored in LengthText.
                            column.LengthText = row.sh("Value", i);
                        }
                        if ("KEYFLAG".Equals(row.sh("Name", i)))
                        {
                            SapMetadataBase.ColumnMetadata column = this.GetColumn(this.currentRow);
                            // Only "X" marks a key. Any other value clears the flag.
                            if (row.sh("Value", i).Equals("X")) {
                            column.IsKey = true;
                            } else {
                                column.IsKey = false;
                            }
                        }
                        if ("PRECFIELD".Equals(row.sh("Name", i)))
                        {
                            SapMetadataBase.ColumnMetadata column = this.GetColumn(this.currentRow);
                            column.IsIncluded = this.IsSapSystemName(row.sh("Value", i));
                        }
                    }
                    else
                    {
                        this.currentRow = StringUtil2.CG(row.Br("Row"));
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// When index is at or beyond the current count, exactly one new column is appended and
        /// returned. Row numbers must therefore arrive in order from 0 for positions to match: with
        /// 3 columns, index 3 adds the fourth.
        /// </summary>
        private SapMetadataBase.ColumnMetadata GetColumn(int index)
        {
            SapMetadataBase.ColumnMetadata column;
            if (this.columns.p() <= index)
            {
                column = new SapMetadataBase.ColumnMetadata(this.TypeMapping);
                this.columns.Add(column);
                return column;
            }
            return (SapMetadataBase.ColumnMetadata)this.columns.F(index);
        }
    }
}
