/*
 * Builds an .rsd schema script for one SAP table from its field metadata. aY sets the table name
 * and the DDIF_FIELDINFO_GET function on ebm, clears the field list and runs the request through
 * wS, passing this object as the row receiver, which is how CI fills the list. CI reads the
 * DFIES_TAB rows and, through GetField, keeps one eYD entry per row number. When the request
 * returns, aY walks the gathered fields in order and writes one attr element per field, with size
 * restrictions, a key flag and an initial value taken from the SAP data type and ABAP type. It
 * then saves the script and reports the file path and the number of columns.
 */
using System;
using System.Xml.Schema;
using System.Runtime.InteropServices;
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
    internal class iUe : iSU, AY, QiX {
        /// <summary>
        /// Field list in SAP row order, where index n holds the metadata of DFIES_TAB row n; aY
        /// replaces it before each request and CI fills it.
        /// </summary>
        private iVB fields = new iVB();
        /// <summary>
        /// Row number that CI is currently filling; it moves whenever an incoming row carries a
        /// different Row value.
        /// </summary>
        private int currentRow = 0;

        public string xn() {
            string result = "";
            return result;
        }

        public void aY(iej context) {
            i(context);
            R.j(AS.S, "CreateSchema");
            string table = context.RC("table");
            ebm.vB("param:tabname", table);
            ebm.vB("Function", "DDIF_FIELDINFO_GET");
            // Cleared before the request so fields from an earlier call are not written again,
            // since CI only appends or updates entries.
            fields = new iVB();
			// Location is checked before the request runs, so a missing folder fails without
			// running it.
			string location = R.tL("Location");
			bool ok = !tQ.nd(location);
			if (!ok) {
			    throw iSW.V(rio.SqlStateErrorProtectionType, "The Location connection property must be specified. The Location is the folder where schema files are created.");
			}
			((ieg)context).wS(new iSi(), ebm, this);
            string description = context.RC("TableDescription");
            // A null or empty TableDescription falls back to a generated text built from the table
            // name.
            ok = description != null && !description.Equals("");
            if (!ok) {
                description = "The SAP table " + table;
            }
            // The idZ.b() suffix is added only when it is missing, so a folder given with or
            // without it gives the same path before the file name is appended.
            ok = location.EndsWith(idZ.b());
            if (!ok) {
                location += idZ.b();
            }
            // A schema name starting with '_' is rewritten by iVm.W(schemaName, 1), and the result
            // is used both as the title and as the file name.
            string schemaName = tQ.nM(table);
            ok = !schemaName.StartsWith("_");
            if (!ok) {
                schemaName = iVm.W(schemaName, 1);
            }
            string fileName = schemaName + ".rsd";
            location += fileName;
            // True when the ReadTableFunction setting names something other than RFC_READ_TABLE;
            // it switches the column lengths below from INTLEN and LENG to OUTPUTLEN.
            bool customReadFunction = !tQ.Eo("RFC_READ_TABLE", ebm.pf("ReadTableFunction"));
            iVA script = new iVA();
            script.pI("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\n\n");
            script.pI("  <api:info title=\"").pI(schemaName).pI("\"");
            script.pI(" other:version=\"").pI("20").pI("\"");
            script.pI(" other:saptabletype=\"").pI("SAPTable").pI("\"");
            script.pI(" description=\"").pI(tQ.YF(description)).pI(".\">\n\n");
            string restrictions = "";
            bool commentWritten = false;
            for (int index = 0; index < fields.T(); index++) {
                string keyAttribute = "";
                eYD field = (eYD)fields.s(index);
                string type = field.k();
                // Length choice starts from INTLEN (e). With a custom read function, every ABAP
                // type except s and b uses OUTPUTLEN (ebq). Otherwise C and N use LENG (v) and all
                // other types keep INTLEN.
                int length = field.e;
                ok = !customReadFunction || field.P.Equals("s") || field.P.Equals("b");
                if (!ok) {
                    length = field.ebq;
                } else {
                    ok = !field.P.Equals("C") && !field.P.Equals("N");
                    if (!ok) {
                        length = field.v;
                    }
                }
                // Default size, precision and scale for the mapped type, read as defaults[0],
                // defaults[1] and defaults[2].
                int[] defaults = QQm.Y(R, QQm.s(type), null, null, null, false);
                ok = !type.Equals("string");
                if (!ok) {
                    restrictions = LX.W(QQm.s(type), length, defaults[1], defaults[2]);
                } else {
                    ok = !"int".Equals(field.k()) && !"double".Equals(field.k()) && !"decimal".Equals(field.k());
                    if (!ok) {
                        // Numeric columns take precision from the chosen length and scale from
                        // field.c(), plus two characters of column size: a length of 13 with c()
                        // of 3 gives size 15, precision 13 and scale 3.
                        restrictions = LX.W(QQm.s(type), length + 2, length, field.c());
                    } else {
                        // All other types ignore the SAP lengths and keep the defaults.
                        restrictions = LX.W(QQm.s(type), defaults[0], defaults[1], defaults[2]);
                    }
                }
                // Key fields get key="true". The editing hint is written only once, just before
                // the first non-key field, so when key fields come first it separates them from
                // the rest.
                ok = !field.N;
                if (!ok) {
                    keyAttribute = " key=\"true\"";
                } else {
                    ok = commentWritten;
                    if (!ok) {
                        script.pI("    <!--You may add to or remove from the columns below.-->\n");
                        commentWritten = true;
                    }
                }
                string initialValue = "";
                // Key fields get no initial value. For the rest, the SAP data type is checked
                // first and the ABAP type second, and the value stays empty when nothing matches.
                ok = field.N;
                if (!ok) {
                    ok = !field.i.Equals("QUAN") && !field.i.Equals("DEC") && !field.i.Equals("D34D") && !field.i.Equals("D34R") && !field.i.Equals("D34S") && !field.i.Equals("D16D") && !field.i.Equals("D16R") && !field.i.Equals("D16S");
                    if (!ok) {
                        initialValue = "0";
                        // Builds "0" followed by c() zeros, with a point after the first "0": c()
                        // of 2 gives "0.00", and c() of 0 leaves "0".
                        for (int digit = 0; digit < field.c(); digit++) {
                            ok = !(digit == 0);
                            if (!ok) {
                                initialValue += ".";
                            }
                            initialValue += "0";
                        }
                    } else {
                        ok = !field.k().Equals("int");
                        if (!ok) {
                            initialValue += "0";
                        } else {
                            ok = !field.i.Equals("TIMS");
                            if (!ok) {
                                // TIMS and DATS fields get fixed strings of six and eight zeros.
                                initialValue = "000000";
                            } else {
                                ok = !field.i.Equals("DATS");
                                if (!ok) {
                                    initialValue = "00000000";
                                } else {
                                    ok = !field.P.Equals("N") && !field.P.Equals("P") && !field.P.Equals("N") && !field.P.Equals("X") && !field.P.Equals("D") && !field.P.Equals("T");
                                    if (!ok) {
                                        // These ABAP types are zero-padded to LENG, or to
                                        // OUTPUTLEN when a custom read function is set; for
                                        // example, LENG 4 gives "0000".
                                        int padLength = field.v;
                                        ok = !customReadFunction;
                                        if (!ok) {
                                            padLength = field.ebq;
                                        }
                                        for (int pad = 0; pad < padLength; pad++) {
                                            initialValue += "0";
                                        }
                                    } else {
                                        ok = !field.P.Equals("C");
                                        if (!ok) {
                                            // C fields are padded with spaces to the same width,
                                            // chosen the same way.
                                            int padLength = field.v;
                                            ok = !customReadFunction;
                                            if (!ok) {
                                                padLength = field.ebq;
                                            }
                                            for (int pad = 0; pad < padLength; pad++) {
                                                initialValue += " ";
                                            }
                                        } else {
                                            ok = !field.P.Equals("F");
                                            if (!ok) {
                                                initialValue = "0.000000000E+00";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Starts with a closing quote because it follows readonly="true directly, and it
                // ends inside the initialvalue attribute, which the trailing "\"/>" closes.
                string otherAttributes = "\" other:datatype=\"" + field.i + "\" other:abaptype=\"" + field.P + "\" other:leng=\"" + field.v + "\" other:outputlen=\"" + field.ebq + "\" other:initialvalue=\"" + initialValue;
                // When CI stored no separate internal name (K is null), J is written as
                // other:internalname. In both branches an empty FIELDTEXT falls back to J as the
                // description.
                ok = !(field.K == null);
                if (!ok) {
                    script.pI("    <attr name=\"" + tQ.eJ(field.J, false, true) + "\" xs:type=\"" + field.k() + "\" " + restrictions + keyAttribute + " description=\"" + (field.d.Equals("") ? field.J : tQ.YF(field.d)) + "\" other:internalname=\"" + field.J + "\" readonly=\"true" + otherAttributes + "\"/>\n");
                } else {
                    script.pI("    <attr name=\"" + tQ.eJ(field.J, false, true) + "\" xs:type=\"" + field.k() + "\" " + restrictions + keyAttribute + " description=\"" + (field.d.Equals("") ? field.J : tQ.YF(field.d)) + "\" other:internalname=\"" + field.K + "\" readonly=\"true" + otherAttributes + "\"/>\n");
                }
            }
            script.pI("  </api:info>\n\n\n\n");
            // The GET body sets the table name in upper case and calls sapadoRFCGetTable.
            script.pI("<api:script method=\"GET\">\n  <api:set attr=\"table\" value=\"" + table.ToUpper() + "\"/>\n");
            script.pI("  <api:call op=\"sapadoRFCGetTable\">\n");
            script.pI("    <api:push/>\n");
            script.pI("  </api:call>\n");
            script.pI("\n</api:script>\n\n\n");
            script.pI("</api:script>");
            R.j(AS.D, "CreateSchema");
            // The script is written under fileName, while schemafile reports the full location
            // path and columns reports the number of fields gathered.
            QAF.e(context, script.ToString(), fileName, 2, false);
            context.tH("result", "success");
            context.tH("schemafile", location);
            context.tH("columns", "" + fields.T());
            context.tg("Schema: " + table + ".rsd", "The schema " + location + " was created.");
        }

        public void CI(iXU row) {
            // Only rows whose Table value is DFIES_TAB are read; rows with no Table value or from
            // other tables are ignored. Each row carries parallel Name and Value lists, with one
            // pair per metadata column.
            bool ok = tQ.nd(row.pf("Table")) || !"DFIES_TAB".Equals(row.pf("Table"));
            if (!ok) {
                for (int index = 0; index < row.pn("Name"); index++) {
                    // When the Row number differs from currentRow, currentRow moves there and the
                    // same index is retried, so no pair is skipped. Row is the same for the whole
                    // call, so this happens at most once per row.
                    ok = !(tQ.Hg(row.pf("Row")) == currentRow);
                    if (!ok) {
                        ok = !"FIELDNAME".Equals(row.va("Name", index));
                        if (!ok) {
                            eYD field = GetField(currentRow);
                            string value = row.va("Value", index);
                            // If iSU.r changes the raw FIELDNAME, J keeps the converted name and K
                            // keeps the raw one. If it does not, K stays null and J is later used
                            // as the internal name.
                            string name = iSU.r(value);
                            string internalName = null;
							ok = value.Equals(name);
							if (!ok) {
							    internalName = value;
							}
                            field.J = name;
                            field.K = internalName;
                        }
                        ok = !"INTLEN".Equals(row.va("Name", index));
                        if (!ok) {
                            eYD field = GetField(currentRow);
                            field.e = tQ.Hg(row.va("Value", index));
                        }
                        ok = !"LENG".Equals(row.va("Name", index));
                        if (!ok) {
                            eYD field = GetField(currentRow);
                            field.v = tQ.Hg(row.va("Value", index));
                        }
                        ok = !"OUTPUTLEN".Equals(row.va("Name", index));
                        if (!ok) {
                            eYD field = GetField(currentRow);
                            field.ebq = tQ.Hg(row.va("Value", index));
                        }
                        ok = !"INTTYPE".Equals(row.va("Name", index));
                        if (!ok) {
                            eYD field = GetField(currentRow);
                            field.P = row.va("Value", index);
                        }
                        ok = !"DATATYPE".Equals(row.va("Name", index));
                        if (!ok) {
                            eYD field = GetField(currentRow);
                            field.i = row.va("Value", index);
                        }
                        ok = !"FIELDTEXT".Equals(row.va("Name", index));
                        if (!ok) {
                            eYD field = GetField(currentRow);
                            field.d = row.va("Value", index);
                        }
                        ok = !"DECIMALS".Equals(row.va("Name", index));
                        if (!ok) {
                            eYD field = GetField(currentRow);
                            field.x = row.va("Value", index);
                        }
                        ok = !"KEYFLAG".Equals(row.va("Name", index));
                        if (!ok) {
                            eYD field = GetField(currentRow);
                            // Only the exact value "X" marks a key; any other value clears the
                            // flag.
                            ok = !row.va("Value", index).Equals("X");
                            if (!ok) {
                                field.N = true;
                            } else {
                                field.N = false;
                            }
                        }
                    } else {
                        currentRow = tQ.Hg(row.pf("Row"));
                        index--;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the entry at index, or appends one new eYD when index is at or past the end.
        /// Only one entry is ever added, so rows must arrive in order from 0: with three fields,
        /// index 3 gives a new fourth entry, and index 5 would give that same position.
        /// </summary>
        private eYD GetField(int index) {
            bool ok = fields.T() <= index;
            if (!ok) {
                eYD existing = (eYD)fields.s(index);
                return existing;
            } else {
                eYD created = new eYD(ebo);
                fields.Add(created);
                return created;
            }
        }
    }
}
