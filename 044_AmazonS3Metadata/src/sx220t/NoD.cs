/*
 * Produces OData JSON output for entity queries. Ua writes the document opening, which can carry a
 * JSONP callback prefix, a context or metadata URL, an optional count and the opening of the value
 * or results array. UE writes one object per row: optional __metadata, then each relationship
 * buffered in its own builder, then the selected columns. Cw closes what Ua opened and adds any
 * next link, the __count and the JSONP suffix, unless UV has set suppressEnd first. rowCount, fxv
 * and fxu are updated on every UE call and drive the row separators, the later 204 decision in
 * NoF.FF and the FZ call made every 151 rows.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Design;
using System.Web;

using System.Security;
using System.Security.Cryptography;

namespace sx220t
{
    using RelationshipKind = TosOk;

    /// <summary>
    /// RestODATAServerOutSchema implements the server object that handles ODATA JSON document output.
    /// All server-specific ODATA document syntax handling for output is
    /// implemented here
    /// </summary>
    internal class NoD : Nos
    {
        public NoD()
        {
        }

        /// <summary>
        /// After the base setup, builds entityType as V, a dot and g, and entityId as fxq followed
        /// by fxr. UE passes both to WriteMetadata for every row when fxl is below Nom.w. For
        /// example, V "NS" and g "Orders" give "NS.Orders".
        /// </summary>
        override public void FC(utw what)
        {
            base.FC(what);
            this.entityType = this.V + "." + this.g;
            this.entityId = this.fxq + this.fxr;
        }

        /// <summary>
        /// Always returns true, whatever the request.
        /// </summary>
        protected internal override bool CC()
        {
            bool need_json_engineblock = true;
            return need_json_engineblock;
        }

        /// <summary>
        /// Once suppressEnd is set, Cw returns at once, so it writes no closing brackets, next link
        /// or JSONP suffix and makes no FZ call.
        /// </summary>
        protected internal override void UV(utw what, thD tableimp)
        {
            base.UV(what, tableimp);
            this.suppressEnd = true;
        }
        
        protected internal override void Ua(utw what, NZZ cfg)
        {
            // Uses the same callback check as UE and Cw, so the "cb(" written here is matched by
            // the ");" that Cw writes.
            string cb = JsonpCallback();

            if (!NJI.i(cb))
            {
                fxm.Jg(cb).Jg("(");
            }
            // There are three opening shapes. fxl at or above Nom.w gets an object with a context
            // URL, an optional count and "value":[. fxl equal to Nom.e gets "{", fxg and a bare
            // "[". Any other fxl gets "{", fxh and "results": [.
            if (fxl >= Nom.w)
            {
                if (fxl >= Nom.h)
                {
                    fxm.Jg("{\"@odata.context\":\"");
                }
                else
                {
                    fxm.Jg("{\"odata.metadata\":\"");
                }
                // The context URL is fxq, then "$metadata#", then fxr after passing through
                // tQr.aB.
                fxm.Jg(this.fxq).Jg("$metadata#").Jg(tQr.aB(fxr)).Jg("\",");
                string cntstr = "";
                // Both count forms read this same return count, and a null value is written as 0.
                // For example, the result can be "\"@odata.count\":0,".
                string rcntstr = this.fxp.VN("odata:return_count", true);
                // Below Nom.h the property is odata.count and is written only when
                // odata:inlinecount equals allpages. From Nom.h upward it is @odata.count and
                // depends on odata:count or odata:return_count.
                if (fxl < Nom.h)
                {
                    string istr = fxp.VN("odata:inlinecount", true);
                    if (tQr.Ef(istr, "allpages"))
                    {
                        cntstr = "\"odata.count\":" + ((rcntstr == null) ? "0" : rcntstr) + ",";
                    }
                }
                else if (tQr.EC(fxp.VN("odata:count", true), false) || !tQr.ai(fxp.VN("odata:return_count", false)))
                {
                    cntstr = "\"@odata.count\":" + ((rcntstr == null) ? "0" : rcntstr) + ",";
                }
                // The count text carries its own trailing comma, so "value" can follow it
                // directly.
                if (!tQr.ai(cntstr)) fxm.Jg(cntstr);
                fxm.Jg("\"value\":[");
            }
            else
            {
                if (fxl == Nom.e)
                {
                    fxm.Jg("{\r\n");
                    fxm.Jg(fxg);
                }
                else
                {
                    fxm.Jg("{\r\n");
                    fxm.Jg(fxh);
                    fxm.Jg("\"results\": ");
                }
                fxm.Jg("[");
            }
        }


        protected internal override void UE(utw what, NZZ rowcfg)
        {
            // fxv counts the rows handed to UE, and NoF.FF treats fxv <= 0 as a result with no
            // rows.
            fxv++;
            c(rowcfg);
            string cb = JsonpCallback();
            // When base.v is set, each row opens as its own document with a callback prefix and a
            // context URL ending in /$entity or /@Element. NoF clears base.v, so its rows never
            // take this path.
            if (base.v)
            {
                if (!NJI.i(cb))
                {
                    fxm.Jg(cb).Jg("(");
                }
            }

            // Rows after the first are preceded by ", ". rowCount is incremented only at the end
            // of UE, so here it still holds the number of earlier rows.
            if (rowCount > 0) fxm.Jg(", ");
            fxm.Jg("{");
            if (base.v)
            {
                if (fxl >= Nom.w)
                {
                    if (fxl >= Nom.h)
                    {
                        fxm.Jg("\"@odata.context\":\"").Jg(fxq).Jg("$metadata#").Jg(tQr.aB(fxr)).Jg("/$entity\"");
                    }
                    else
                    {
                        fxm.Jg("\"odata.metadata\":\"").Jg(fxq).Jg("$metadata#").Jg(tQr.aB(fxr)).Jg("/@Element\"");
                    }
                    f();
                }
                else
                {
                    fxm.Jg(fxh);
                }
            }

            // Below Nom.w every row starts with a __metadata object built from the uri and type
            // that FC prepared.
            if (fxl < Nom.w) {
                WriteMetadata(entityId, entityType, "");
            }
            // Relationship values are read with 1-based indexes, up to the number of
            // relationship:name entries in rowcfg.
            NZZ retcfg = what.b();
            int idx = 1;
            while (idx <= rowcfg.o("relationship:name"))
            {
                string rname = rowcfg.q("relationship:name", idx);
                string rxname = tQr.av(rname);
                string rtbl = rowcfg.q("relationship:table", idx);
                string rtype = rowcfg.q("relationship:type", idx);
                
                // Create a collection of all columns returned for the current output relationship
                uNm retcols = retcfg.NS(rxname + ":*");
                // Skip relationship if no columns are returned
                if (retcols.i() <= 0)
                {
                    idx++;
                    continue;
                }
                // When rlimexcl is null, every column of the relationship is kept. Otherwise only
                // the column names it contains are kept.
                uNP<string> rlimexcl = (uNP<string>) d.v(rxname);
                // The entry count comes from "<rxname>_count" and defaults to 0. A type that maps
                // to RelationshipKind.R always gives exactly one entry.
                int rcnt = tQr.EW(rowcfg.Y(rxname + "_count"), 0);
                if (tQr.aE(rtype) == RelationshipKind.R)
                {
                    rcnt = 1;
                }
                if (fxl < Nom.w)
                {
                    f();
                }
                // The property name written is the raw rname, while every lookup uses rxname, the
                // value returned by tQr.av.
                fxm.Jg("\"").Jg(rname).Jg("\": ");
                // rowsnotset stays true until some column value passes the tQr.ai check. After the
                // loop it decides whether a placeholder is written instead of the buffer.
                bool rowsnotset = true;
                
                // The entries go into sbs rather than fxm, so that after the loop the code can
                // still choose between "null", "[]" or the buffered text.
                uuI sbs = new uuI();
                // These are parallel arrays indexed by column position. A slot stays null when its
                // column is filtered out or lacks the "<rxname>:" prefix, and null slots are
                // skipped when values are written.
                String[] rcols = new String[retcols.i()];
                String[] jcols = new String[retcols.i()];
                String[] tcols = new String[retcols.i()];

                for (int rc = 0; rc < retcols.i(); rc++)
                {
                    String colname = retcols.D(rc).ToString();
                    if (null == rlimexcl || rlimexcl.Contains(colname))
                    {
                        if (colname.StartsWith(rxname + ":"))
                        {
                            rcols[rc] = colname;
                            jcols[rc] = retcfg.VN(colname, true);
                            // The type key is rxname, "_", the column name cut by uuc.c at
                            // rxname.Length + 1, and "_type".
                            tcols[rc] = retcfg.Y(rxname + "_" + uuc.c(colname, rxname.Length + 1) + "_type");
                        }
                    }
                }

                // Column values use the 0-based rownum in "<col>_<rownum>", but the key lookups
                // pass rownum + 1 as the index.
                int rownum = 0;
                while (rownum < rcnt)
                {
                    sbs.Jg("{");

                    if (fxl < Nom.w)
                    {
                        // A key becomes the entry's URI suffix, e.g. 42 becomes "(42)" and a
                        // string key ABC becomes "('ABC')". AppendMetadata then joins it to fxq +
                        // rtbl.
                        string pstr = rowcfg.q(rxname + "_key", rownum + 1);
                        if (!tQr.ai(pstr))
                        {
                            if (tQr.EG(rowcfg.q(rxname + "_key_type", rownum + 1), "string"))
                            {
                                pstr = "'" + pstr + "'";
                            }
                            pstr = "(" + pstr + ")";
                        }
                        AppendMetadata(fxq + rtbl, V + "." + rtbl, pstr, sbs);
                        q(sbs);
                    }
                    // leadentry makes q(sbs) run between columns but never before the first
                    // column.
                    bool leadentry = false;
                    for (int rc = 0; rc < retcols.i(); rc++)
                    {
                        if (null != rcols[rc])
                        {
                            string jval = rowcfg.Y(rcols[rc] + "_" + rownum);
                            if (rowsnotset && !tQr.ai(jval)) rowsnotset = false;
                            if (leadentry)
                            {
                                q(sbs);
                            }
                            R(jcols[rc], tcols[rc], jval, sbs);
                            leadentry = true;
                        }
                    }

                    sbs.Jg("}");
                    // q(sbs) runs between entries but not after the last one. For example, with
                    // rcnt 3 it runs after entries 0 and 1.
                    if (rownum < rcnt -1)
                    {
                        q(sbs);
                    }
                    rownum++;
                }

                // When no value was found, RelationshipKind.O writes "[]" and other kinds write
                // "null". Otherwise O wraps the buffer in brackets and other kinds write it bare.
                if (rowsnotset)
                {
                    if (tQr.aE(rtype) == RelationshipKind.O)
                    {
                        fxm.Jg("[]");
                    }
                    else
                    {
                        fxm.Jg("null");
                    }
                }
                else
                {
                    if (tQr.aE(rtype) == RelationshipKind.O)
                    {
                        fxm.Jg("[").Jg(sbs).Jg("]");
                    }
                    else
                    {
                        fxm.Jg(sbs);
                    }
                }
                
                // Above Nom.U, f() runs after every relationship, including the last one.
                if (fxl > Nom.U)
                {
                    f();
                }
                idx++;
            }

            bool notfirst = false;

            uNF it;
            
            // When O is set, column names come from rowcfg.Vd. Otherwise they come from a.x(), and
            // the mapped q name then replaces rowname.
            if (O)
            {
                it = rowcfg.Vd(null, false).v();
            }
            else
            {
                it = a.x();
            }
            while (it.Zw())
            {
                String rowname = (String)it.JZ();
                Nos.Tn mapping = q(rowname);
                String realname = tQr.av(mapping.q);
                // A non-empty fxs that does not contain "*" acts as a selection list, and columns
                // whose mapped real name is not in it are skipped.
                if (fxs.p() > 0 && !fxs.ContainsKey("*") && !fxs.ContainsKey(realname))
                    continue;
                NZZ meta = rowcfg.VX(rowname, true);
                // The metadata lookup tries the row name first and falls back to the mapped real
                // name.
                if (null == meta) meta = rowcfg.VX(realname, true);
                
                // Below Nom.w, f() runs before every column because __metadata always comes first.
                // Otherwise it runs only between columns.
                if (fxl < Nom.w || notfirst)
                {
                    f();
                }

                String odataname = mapping.d;
                if (!O) rowname = mapping.q;
                
                A(rowname, odataname, (meta == null) ? null : (String)meta.i(0));

                notfirst = true;
            }
            // When no column was written, a trailing ", " left over from earlier output is
            // removed.
            if (!notfirst) TrimTrailingSeparator(fxm);

            // base.v rows at or below Nom.U get one extra closing brace before the row's own
            // brace.
            if (base.v)
            {
                if (fxl <= Nom.U)
                {
                    fxm.Jg("}");
                }
            }
            fxm.Jg("}");

            // fxu counts rows since the last FZ call. The 151st row triggers FZ and resets the
            // counter.
            fxu++;
            if (fxu > 150)
            {
                this.FZ(what);
                fxu = 0;
            }
            
            rowCount++;
        }
        
        protected internal override void Cw(utw what)
        {
            if (this.suppressEnd) return;
            // base.v rows have already closed themselves, so only collection output is closed
            // here.
            if (!base.v) {
                if (fxl >= Nom.w)
                {
                    string nl;

                    // When NJI.i accepts the value from i(what), only "]}" is written. Otherwise
                    // the array is followed by a nextLink property whose name depends on whether
                    // fxl reaches Nom.h.
                    nl = i(what);
                    if (NJI.i(nl)) {
                        fxm.Jg("]}");
                    }
                    else
                    {
                        fxm.Jg("],\r\n");
                        if (fxl >= Nom.h)
                        {
                            fxm.Jg("\"@odata.nextLink\":\"");
                        }
                        else
                        {
                            fxm.Jg("\"odata.nextLink\":\"");
                        }
                        fxm.Jg(nl).Jg("\"\r\n}");
                    }
                }
                else
                {
                    // The Nom.e shape closes only the outer object. The results shape adds __next,
                    // taken from odata:nexturl with i(what) as a fallback, and __count, taken from
                    // odata:count and then odata:return_count, both written as quoted strings.
                    fxm.Jg("\r\n]");
                    if (fxl == Nom.e)
                    {
                        fxm.Jg("}");
                    }
                    else
                    {
                        String nl = what.b().Y("odata:nexturl");
                        if (NJI.i(nl)) {
                            nl = i(what);
                        }
                        if (!NJI.i(nl)) {
                            fxm.Jg(",\r\n\"__next\": \"").Jg(nl).Jg("\"");
                        }
                        String ct = fxp.VN("odata:count", true);
                        if (NJI.i(ct)) ct = fxp.VN("odata:return_count", true);
                        if (!NJI.i(ct)) {
                            fxm.Jg(",\r\n\"__count\": \"").Jg(ct).Jg("\"");
                        }
                        fxm.Jg("\r\n}\r\n");
                        fxm.Jg("}");
                    }
                }
            }
            // Calls the same check that Ua and UE use, so the suffix appears exactly when a prefix
            // was written.
            String cb2 = JsonpCallback();
            if (!NJI.i(cb2)) {
                fxm.Jg(");");
            }
            this.FZ(what);
        }

        /// <summary>
        /// Reads odata:callback and returns it unchanged when NJI.i accepts it. Otherwise it
        /// returns null if any character is not a letter, digit, '_', '$' or '.'. For example,
        /// "app.cb" is kept, while "alert(1)" yields null and no wrapper is written.
        /// </summary>
        private string JsonpCallback()
        {
            string cb = fxp.VN("odata:callback", true);
            if (NJI.i(cb)) return cb;
            foreach (char ch in cb)
            {
                if (!(char.IsLetterOrDigit(ch) || ch == '_' || ch == '$' || ch == '.')) return null;
            }
            return cb;
        }

        private void WriteMetadata(String id, String idType, String etag)
        {
            AppendMetadata(id, idType, etag, fxm);
        }

        /// <summary>
        /// Writes "__metadata": { "uri": id followed by etag, "type": idType }. Each property is
        /// written only when its value is non-null, and q(sb) separates them only when both are
        /// present. When tQr.ai(etag) holds, B.ToString() takes the place of etag.
        /// </summary>
        private void AppendMetadata(String id, String idType, String etag, uuI sb)
        {
            sb.Jg("\r\n\"").Jg(NoD.W).Jg("\": {\r\n");
            if (id != null) {
                if (tQr.ai(etag)) etag = B.ToString();
                sb.Jg("\"").Jg(NoD.E).Jg("\": \"").Jg(id).Jg(etag).Jg("\"");
            }
            if (idType != null)
            {
                if (id != null)
                {
                    q(sb);
                }
                sb.Jg("\"").Jg(NoD.b).Jg("\": \"").Jg(idType).Jg("\"\r\n");
            }
            sb.Jg("}");
        }

        /// <summary>
        /// Compares the text starting ", ".Length characters before the end with ", ", and removes
        /// that range when they match.
        /// </summary>
        private void TrimTrailingSeparator(uuI sb)
        {
            if (tQr.Ef(", ", uuc.H(sb, sb.e() - ", ".Length)))
            {
                sb.G(sb.e() - ", ".Length, sb.e());
            }
        }

        private int rowCount = 0;
        private String entityType = null;
        private String entityId = null;
        private bool suppressEnd = false;

        /// <summary>
        /// These are the property names that AppendMetadata writes into each metadata object.
        /// </summary>
        public static string W = "__metadata";
        public static string E = "uri";
        public static string b = "type";
    }
}
