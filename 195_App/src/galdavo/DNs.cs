/*
 * Turns back-end records into JSON response text and builds service documents, either as XML
 * (Atom/app namespaces) or as JSON. Ign writes the response in three stages: xv writes the opening
 * wrapper, xn writes one object per record (including inline relationship data and navigation
 * links), and yt writes the closing wrapper with the next link and count. The shape of every stage
 * branches on how cmv compares with IgF.e, IgF.u, IgF.C and IgF.cmo. Iga reuses Ign for a
 * collection result and sets the status code; Igy and IgO emit a service document header once
 * through N, one entry per vi call, then the closing text in ym.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace galdavo
{
    /// <summary>
    /// JSON（JavaScript Object Notation）format
    /// </summary>
    internal class Ign : Igx
    {
        /// <summary>
        /// Runs after base.yx, so B, i, q and cmz are read as that call leaves them; both derived
        /// strings are fixed here and not recomputed if i changes later.
        /// </summary>
        public override void yx(dJJ p0)
        {
            base.yx(p0);

            _metadata_uri = ((IgF)this).q + "." + cmz;

            _service_url = base.B + base.i;
        }

        /// <summary>
        /// Unconditionally reports true.
        /// </summary>
        protected internal override bool sl()
        {
            bool r = true;

            return r;
        }

        /// <summary>
        /// Setting _bad_request makes yt return at once, so no closing brackets, callback close or
        /// yG call follow for this response.
        /// </summary>
        protected internal override void xF(dJJ p0, Fm p1)
        {
            base.xF(p0, p1);

            _bad_request = true;
        }

        /// <summary>
        /// Writes the opening of the response: the optional JSONP "name(" prefix, then either an
        /// object holding a context URL, an optional count and "value":[, or (below IgF.C) a brace
        /// with an optional "results" key before "[".
        /// </summary>
        protected internal override void xv(dJJ p0, IVq p1)
        {
            string gt_callback = callbackName();
            string count_text, return_count, inline_count;

            bool has = !IhI.A(gt_callback);
            if (has)
            {
                _response.sF(gt_callback).sF("(");
            }

            // At or above IgF.cmo the key is "@odata.context", between IgF.C and IgF.cmo it is
            // "odata.metadata"; both point at B + "$metadata#" + xZ(i).
            has = cmv >= IgF.C;
            if (has)
            {
                has = cmv >= IgF.cmo;
                if (has)
                {
                    // "@odata.context" for OData v4.0
                    _response.sF("{\"@odata.context\":\"");
                }
                else
                {
                    // "odata.metadata" for OData v2.0 and v3.0
                    _response.sF("{\"odata.metadata\":\"");
                }
                _response.sF(base.B).sF("$metadata#").sF(galdavo.xF.xZ(base.i)).sF("\",");

                // count_text stays empty unless a count was asked for; a missing return_count is
                // written as 0, e.g. "\"@odata.count\":0,".
                count_text = "";
                return_count = cnb.xD("odata:return_count", true);

                // Below IgF.cmo the count is only written when odata:inlinecount matches
                // "allpages" through Nm; from IgF.cmo on it is written when odata:count passes NV
                // or odata:return_count is not empty per xu.
                has = cmv < IgF.cmo;
                if (has)
                {
                    inline_count = cnb.xD("odata:inlinecount", true);
                    has = galdavo.xF.Nm(inline_count, "allpages");
                    if (has)
                    {
                        count_text = "\"odata.count\":" + (return_count == null ? "0" : return_count) + ",";
                    }
                }
                else
                {
                    has = galdavo.xF.NV(cnb.xD("odata:count", true), false) || !galdavo.xF.xu(cnb.xD("odata:return_count", false));
                    if (has)
                    {
                        count_text = "\"@odata.count\":" + (return_count == null ? "0" : return_count) + ",";
                    }
                }

                has = !galdavo.xF.xu(count_text);
                if (has)
                {
                    _response.sF(count_text);
                }
                _response.sF("\"value\":[");
            }
            else
            {
                // When cmv equals IgF.e the array sits directly inside the brace; other versions
                // below IgF.C put it under a "results" key.
                has = cmv == IgF.e;
                if (has)
                {
                    _response.sF("{\r\n");
                    _response.sF("");
                }
                else
                {
                    _response.sF("{\r\n");
                    _response.sF("");
                    _response.sF("\"results\": ");
                }
                _response.sF("[");
            }
        }

        /// <summary>
        /// Writes one record as a JSON object; t and _item_number count records, and the order of
        /// separator, context, __metadata, relationships and links below is the order they appear
        /// in the object.
        /// </summary>
        protected internal override void xn(dJJ p0, IVq p1)
        {
            t++;
            w(p1);

            string gt_callback;
            // When P is set, the callback prefix and the single-entity context are written per
            // record here rather than only in xv.
            bool has = P;
            if (has)
            {
                gt_callback = callbackName();
                has = !IhI.A(gt_callback);
                if (has)
                {
                    _response.sF(gt_callback).sF("(");
                }
            }

            // A ", " separator precedes every record after the first, driven by _item_number,
            // which is incremented only at the end of this method.
            has = _item_number > 0;
            if (has)
            {
                _response.sF(", ");
            }
            _response.sF("{");

            has = P;
            if (has)
            {
                has = cmv >= IgF.C;
                if (has)
                {
                    has = cmv >= IgF.cmo;
                    if (has)
                    {
                        // The context suffix depends on version: "/$entity" from IgF.cmo on,
                        // "/@Element" between IgF.C and IgF.cmo.
                        _response.sF("\"@odata.context\":\"").sF(base.B).sF("$metadata#").sF(galdavo.xF.xZ(base.i)).sF("/$entity\"");
                    }
                    else
                    {
                        _response.sF("\"odata.metadata\":\"").sF(base.B).sF("$metadata#").sF(galdavo.xF.xZ(base.i)).sF("/@Element\"");
                    }

                    f();
                }
                else
                {
                    _response.sF("");
                }
            }

            // Below IgF.C each record gets a "__metadata" object built from the values fixed in
            // yx.
            has = cmv < IgF.C;
            if (has)
            {
                writeMetadata(_service_url, _metadata_uri, "");
            }

            IVq rel = p0.k();

            // Relationship names are read with a 1-based index up to p1.j("relationship:name").
            for (int i = 1; i <= p1.j("relationship:name"); i++)
            {
                string sn = p1.u("relationship:name", i);
                string rel_name = galdavo.xF.xC(sn);
                string rel_table = p1.u("relationship:table", i);
                string rel_type = p1.u("relationship:type", i);

                dIF rel_tmp = rel.H(rel_name + ":*");

                // Relationships whose columns match nothing in rel are skipped entirely, so no key
                // for them is written.
                has = rel_tmp.P() > 0;
                if (!has)
                {
                    continue;
                }

                // A null column list from u.Q means every matching column of the relationship is
                // included.
                dIP<string> rel_columns = (dIP<string>)u.Q(rel_name);
                int rel_records_count = galdavo.xF.NG(p1.e(rel_name + "_count"), 0);

                // When xa(rel_type) is 1 exactly one related record is written, whatever the
                // "_count" value says.
                has = galdavo.xF.xa(rel_type) == 1;
                if (has)
                {
                    rel_records_count = 1;
                }

                has = cmv < IgF.C;
                if (has)
                {
                    f();
                }

                _response.sF("\"").sF(sn).sF("\": ");

                // nulled stays true until some related value is non-empty; it later decides
                // between writing the collected records and writing [] or null.
                bool nulled = true;
                ddI rel_record = new ddI();
                // The arrays are sized to all matched columns; slots for filtered-out or
                // unprefixed columns stay null and are skipped in the value loop.
                string[] rel_pk = new string[rel_tmp.P()];
                string[] rel_pk_val = new string[rel_tmp.P()];
                string[] rel_pk_type = new string[rel_tmp.P()];

                for (int j = 0; j < rel_tmp.P(); j++)
                {
                    string pkk = rel_tmp.c(j).ToString();

                    has = rel_columns == null || rel_columns.Contains(pkk);
                    if (!has)
                    {
                        continue;
                    }

                    has = pkk.StartsWith(rel_name + ":");
                    if (has)
                    {
                        rel_pk[j] = pkk;
                        rel_pk_val[j] = rel.xD(pkk, true);
                        // The type key is rel_name, "_", the result of dIV.g on the column name
                        // from position rel_name.Length + 1, and "_type".
                        rel_pk_type[j] = rel.e(rel_name + "_" + dIV.g(pkk, rel_name.Length + 1) + "_type");
                    }
                }

                // Record index _k is 0-based for the "<column>_<k>" value keys but keys and key
                // types are read at _k + 1.
                for (int _k = 0; _k < rel_records_count; _k++)
                {
                    rel_record.sF("{");

                    has = cmv < IgF.C;
                    if (has)
                    {
                        string keys = p1.u(rel_name + "_key", _k + 1);

                        has = !galdavo.xF.xu(keys);
                        if (has)
                        {
                            // A key whose type matches "string" per No is quoted, so a key 5
                            // becomes "('5')" and otherwise "(5)".
                            has = galdavo.xF.No(p1.u(rel_name + "_key_type", _k + 1), "string");
                            if (has)
                            {
                                keys = "'" + keys + "'";
                            }

                            keys = "(" + keys + ")";
                        }

                        // The related record's __metadata uses B + rel_table plus the key as its
                        // uri and q + "." + rel_table as its type, followed by a separator before
                        // the column values.
                        writeMetadata(base.B + rel_table, ((IgF)this).q + "." + rel_table, keys, rel_record);
                        S(rel_record);
                    }

                    bool _added = false;

                    for (int i_col = 0; i_col < rel_tmp.P(); i_col++)
                    {
                        if (null == rel_pk[i_col])
                        {
                            continue;
                        }

                        string _value = p1.e(rel_pk[i_col] + "_" + _k);

                        has = nulled && !galdavo.xF.xu(_value);
                        if (has)
                        {
                            nulled = false;
                        }

                        // _added puts a separator before every written column except the first of
                        // each record.
                        has = _added;
                        if (has)
                        {
                            S(rel_record);
                        }

                        X(rel_pk_val[i_col], rel_pk_type[i_col], _value, rel_record);

                        _added = true;
                    }

                    rel_record.sF("}");

                    // Records are separated, with no separator after the last one.
                    has = _k < rel_records_count - 1;
                    if (has)
                    {
                        S(rel_record);
                    }
                }

                // With no non-empty value, a relationship where xa(rel_type) is 0 becomes [] and
                // any other becomes null; otherwise the former is wrapped in brackets and the
                // latter written as a bare object.
                has = nulled;
                if (has)
                {
                    has = galdavo.xF.xa(rel_type) == 0;
                    if (has)
                    {
                        _response.sF("[]");
                    }
                    else
                    {
                        _response.sF("null");
                    }
                }
                else
                {
                    has = galdavo.xF.xa(rel_type) == 0;
                    if (has)
                    {
                        _response.sF("[").sF(rel_record).sF("]");
                    }
                    else
                    {
                        _response.sF(rel_record);
                    }
                }

                has = cmv > IgF.u;
                if (has)
                {
                    f();
                }
            }

            bool nextLink = false;
            dIa y_more;

            // cnh chooses the source of link keys: the record's own xU(null, false) entries, or
            // the cnd table.
            has = cnh;
            if (has)
            {
                y_more = p1.xU(null, false).u();
            }
            else
            {
                y_more = cnd.L();
            }

            while (y_more.bO())
            {
                // only deal with the navigation link for the OData services
                string link_key = (string)y_more.bt();
                Igx.NT link_navDef = R(link_key);
                string link_table = galdavo.xF.xC(link_navDef.D);

                // A link is written only when q is empty, contains "*" or contains the link's
                // table name.
                has = q.H() <= 0 || q.ContainsKey("*") || q.ContainsKey(link_table);
                if (!has)
                {
                    continue;
                }

                // The link value is looked up by link key first and by table name when that finds
                // nothing.
                dIF _more_links = p1.xC(link_key, true);

                has = null == _more_links;
                if (has)
                {
                    _more_links = p1.xC(link_table, true);
                }

                // f() comes before every link below IgF.C, and otherwise before every link after
                // the first.
                has = cmv < IgF.C || nextLink;
                if (has)
                {
                    f();
                }

                string ddd = link_navDef.S;

                has = cnh;
                if (!has)
                {
                    link_key = link_navDef.D;
                }

                // Only the first value of the lookup is passed to A, or null when neither lookup
                // found one.
                A(link_key, ddd, (_more_links == null ? null : (string)_more_links.d(0)));

                nextLink = true;
            }

            // last comma and whitespace are useless and will break the js
            has = nextLink;
            // The trailing ", " is only trimmed when no link was written.
            if (!has)
            {
                trimTrailingComma(_response);
            }

            // The extra brace closes the object opened by the single-entity context for versions
            // up to IgF.u.
            has = P && cmv <= IgF.u;
            if (has)
            {
                _response.sF("}");
            }

            _response.sF("}"); // "}" as Json Object terminator

            // Every 151st record triggers yG and resets cne, so the response is handed on in
            // batches instead of only at the end.
            cne++;

            has = cne > 150;
            if (has)
            {
                yG(p0);
                cne = 0;
            }

            _item_number++;
        }

        /// <summary>
        /// Writes the end of the response and hands it to yG; with _bad_request set nothing is
        /// written at all.
        /// </summary>
        protected internal override void yt(dJJ p0)
        {
            bool has = _bad_request;
            if (has)
            {
                return;
            }

            // The closing array and links are only written when P is false; the single-entity case
            // was already closed in xn.
            has = P;
            if (!has)
            {
                has = cmv >= IgF.C;
                if (has)
                {
                    // An empty Y(p0) result closes with "]}"; otherwise the array is closed and
                    // the next link added under a version-dependent key before the final brace.
                    string more_links = Y(p0);

                    has = IhI.A(more_links);
                    if (has)
                    {
                        _response.sF("]}");
                    }
                    else
                    {
                        _response.sF("],\r\n");

                        // OData2.0 and 3.0  will use "odata.nextLink" and OData4.0 will use "@odata.nextLink"
                        has = cmv >= IgF.cmo;
                        if (has)
                        {
                            _response.sF("\"@odata.nextLink\":\"");
                        }
                        else
                        {
                            _response.sF("\"odata.nextLink\":\"");
                        }

                        _response.sF(more_links).sF("\"\r\n}");
                    }
                }
                else
                {
                    // Below IgF.C: IgF.e closes with one brace; other versions add "__next"
                    // (odata:nexturl, falling back to Y(p0)) and "__count" (odata:count, falling
                    // back to odata:return_count) only when non-empty, then two braces.
                    _response.sF("\r\n]");

                    has = cmv == IgF.e;
                    if (has)
                    {
                        _response.sF("}");
                    }
                    else
                    {
                        // try to get the encoded url
                        string purl = p0.k().e("odata:nexturl");
                        has = IhI.A(purl);
                        if (has)
                        {
                            purl = Y(p0);
                        }

                        // generate the __next
                        has = !IhI.A(purl);
                        if (has)
                        {
                            _response.sF(",\r\n\"__next\": \"").sF(purl).sF("\"");
                        }

                        // generate the __count
                        string gt_count_up = cnb.xD("odata:count", true);

                        has = IhI.A(gt_count_up);
                        if (has)
                        {
                            gt_count_up = cnb.xD("odata:return_count", true);
                        }

                        has = !IhI.A(gt_count_up);
                        if (has)
                        {
                            _response.sF(",\r\n\"__count\": \"").sF(gt_count_up).sF("\"");
                        }

                        _response.sF("\r\n}\r\n");

                        _response.sF("}");
                    }
                }
            }

            // Generate $callback presence
            string gt_callback_end = callbackName();

            has = !IhI.A(gt_callback_end);
            if (has)
            {
                _response.sF(");");
            }

            yG(p0);
        }

        // writes the base info to the response
        private void writeMetadata(string p, string x, string y)
        {
            writeMetadata(p, x, y, _response);
        }

        // writes the base info to <em>output</em>
        private void writeMetadata(string p, string x, string y, ddI output)
        {
            output.sF("\r\n\"").sF(c).sF("\": {\r\n");
            bool has = p != null;
            if (has)
            {
                has = galdavo.xF.xu(y);
                if (has)
                {
                    y = N.ToString();
                }

                output.sF("\"").sF(X).sF("\": \"").sF(p).sF(y).sF("\""); // uri
            }

            has = x != null;
            if (has)
            {
                has = p != null;
                if (has)
                {
                    S(output);
                }

                output.sF("\"").sF(g).sF("\": \"").sF(x).sF("\"\r\n"); // type
            }

            output.sF("}");
        }

        // returns the requested JSONP callback when it is a JavaScript identifier path, otherwise null
        private string callbackName()
        {
            string name = cnb.xD("odata:callback", true);
            bool valid = name != null && Regex.IsMatch(name, @"^[A-Za-z_$][A-Za-z0-9_$]*(?:\.[A-Za-z_$][A-Za-z0-9_$]*)*\z");
            return valid ? name : null;
        }

        /// <summary>
        /// Compares the final ", ".Length characters, located from p.Q(), with ", " through Nm and,
        /// on a match, passes that span to p.Y.
        /// </summary>
        private void trimTrailingComma(ddI p)
        {
            bool has = galdavo.xF.Nm(", ", dIV.X(p, p.Q() - ", ".Length));
            if (has)
            {
                p.Y(p.Q() - ", ".Length, p.Q());
            }
        }


        #region data structure
        /// <summary>
        /// The response text is the w member seen through IgF, shared with every write in this
        /// class.
        /// </summary>
        private ddI _response
        {
            get { return ((IgF)this).w; }
        }
        /// <summary>
        /// Counts records written so far; it is never reset here, so it controls separators across
        /// the whole response.
        /// </summary>
        private int _item_number = 0;
        private String _metadata_uri = null; // metadata requestUri
        private String _service_url = null; // service base url
        private bool _bad_request = false;
        /// <summary>
        /// These names are public static fields, so changing them alters the keys of every
        /// "__metadata" object written afterwards.
        /// </summary>
        public static string c = "__metadata";
        public static string X = "uri";
        public static string g = "type";
        #endregion

    }
    /// <summary>
    /// Json style format which contain the all rows of one entity set.
    /// </summary>
    internal sealed class Iga : Ign
    {
        /// <summary>
        /// Clears P so records are written as a collection, then replaces i with "Collection(" + q
        /// + "." + cmz + "Output)"; _service_url was already built by base.yx from the earlier i.
        /// </summary>
        public override void yx(dJJ p0)
        {
            base.yx(p0);
            P = false;

            // generate the function import's return type
            i = "Collection(" + ((IgF)this).q + "." + cmz + "Output)";

            bool gt_definition = cna == null;

            // When cna is set, cnd is rebuilt from cna.E: each key is lowercased and mapped to its
            // o value (or s when o is empty) with its w value as service URI.
            if (!gt_definition)
            {
                cnd.Clear();
                for (int x = 0; x < cna.E.P(); x++)
                {
                    IWh y = (IWh)cna.E.c(x);
                    string y_key = y.s;
                    string y_nav = y.o;

                    bool mactch_them = galdavo.xF.xu(y_nav);
                    if (mactch_them)
                    {
                        y_nav = y.s;
                    }

                    string service_uri = y.w;
                    cnd.H(y_key.ToLower(), (new Igx.NT(y_nav, service_uri)));
                }
            }
        }

        /// <summary>
        /// When cng is false, cna is set but its E list is null or empty, and no record was counted
        /// in t, the status becomes 204 and base.ym is skipped.
        /// </summary>
        public override void ym(dJJ p0)
        {
            bool has_cnb = cng || cna == null;
            bool has_cna = cna != null && cna.E != null && cna.E.P() != 0;
            bool has_records = t > 0;

            if (!(has_cnb || has_cna || has_records))
            {
                IVq err_req = p0.T("_response");

                if (!(err_req == null))
                {
                    err_req.xZ("statuscode", "204");
                }
            }
            else base.ym(p0);
        }

        /// <summary>
        /// Sets the status to 400 when x is true and to 200 otherwise, and only when
        /// p0.T("_response") is not null.
        /// </summary>
        protected internal override void xa(dJJ p0, bool x)
        {
            IVq err_req = p0.T("_response");
            if (!(err_req == null))
            {
                if (x)
                {
                    err_req.xZ("statuscode", "400");
                }
                else
                {
                    err_req.xZ("statuscode", "200");
                }
            }
        }

    }
    /// <summary>
    /// Override the <em>Metadata</em> to generate the <em>Service Document</em>.
    /// </summary>
    internal class Igy : IgF
    {
        internal static char[] q;
        /// <summary>
        /// Writes the closing part of the <em>Service Document</em> and sends it.
        /// </summary>
        /// <param name="i"></param>
        public override void ym(dJJ i)
        {
            // The header is written here only when vi never ran, so an empty service document
            // still gets its opening tags before sG closes them.
            bool no_header = cmx;
            if (!no_header)
            {
                N(i);
            }
            sG();
            yG(i);
        }

        /// <summary>
        /// Save the result-set into <em>service document</em> from the back-end
        /// </summary>
        /// <param name="i">the current service infomation</param>
        /// <param name="o">result-set to save</param>
        public override void vi(dJJ i, IVq o)
        {
            bool no_header = cmx;
            if (!no_header)
            {
                N(i);
            }

            // The kind must be non-empty and equal "entityset" ignoring case; such entries become
            // a collection element.
            bool not_entitySet = o == null || galdavo.xF.xu(o.e("odata:kind")) || galdavo.xF.xu(o.e("odata:name")) || !o.e("odata:kind").ToLower().Equals("entityset");

            if (!not_entitySet)
            {
                Q(o.e("odata:name"));
            }
            else
            {
                // A singleton element is only written from IgF.cmo on; any other kind writes
                // nothing but still reaches yG.
                bool not_singleton = o == null || galdavo.xF.xu(o.e("odata:kind")) || galdavo.xF.xu(o.e("odata:name")) || !o.e("odata:kind").ToLower().Equals("singleton") || !(cmv >= IgF.cmo);
                if (!not_singleton)
                {
                    P("metadata:singleton", o.e("odata:name"));
                }
            }

            yG(i);

        }

        /// <summary>
        /// Generate the Header of Service Document
        /// </summary>
        /// <param name="i">the service name used as the workspace title</param>
        protected internal virtual void yO(string i)
        {
            _response.sF("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
            _response.sF("<service xml:base=\"");

            // A null workspace title falls back to "Default".
            bool service_root = !(i == null);
            if (!service_root)
            {
                i = "Default";
            }

            // _service_base is written into xml:base without escaping, unlike the collection
            // values, which go through IhI.M.
            _response.sF(_service_base);

            _response.sF("\" ");

            _response.sF("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
            _response.sF("xmlns:app=\"http://www.w3.org/2007/app\" ");

            // From IgF.cmo on the root also declares the metadata namespace and a $metadata
            // context.
            bool odata_v4 = cmv >= IgF.cmo;
            if (odata_v4)
            {
                _response.sF("xmlns:metadata=\"").sF("http://docs.oasis-open.org/odata/ns/metadata").sF("\" ");
                _response.sF("metadata:context=\"$metadata\" ");
            }

            _response.sF("xmlns=\"http://www.w3.org/2007/app\">\r\n");

            _response.sF(IgF.cms + "<workspace>\r\n");
            _response.sF(IgF.j + "<atom:title>" + i + "</atom:title>\r\n");
        }

        protected internal virtual void Q(string i)
        {
            P("collection", i);
        }

        /// <summary>
        /// Writes an element named i whose href and atom:title both hold o escaped through IhI.M.
        /// </summary>
        protected internal virtual void P(string i, string o)
        {
            _response.sF(IgF.j + "<" + i + " href=\"");
            _response.sF(IhI.M(o));
            _response.sF("\">\r\n");
            _response.sF(IgF.cmt + "<atom:title>");
            _response.sF(IhI.M(o));
            _response.sF("</atom:title>\r\n");
            _response.sF(IgF.j + "</" + i + ">\r\n");
        }

        protected internal virtual void sG()
        {
            _response.sF(IgF.cms + "</workspace>\r\n</service>\r\n");
        }

        /// <summary>
        /// Sets cmx first so later ym and vi calls never write the header twice.
        /// </summary>
        protected internal void N(dJJ i)
        {
            cmx = true;
            IVq ck = i.k();
            // The base starts as "rss:link" and is replaced by "odata:link" when that is present,
            // with a null value turned into an empty string.
            _service_base = ck.e("rss:link");

            bool output_format = ck == null || ck.e("odata:link") == null;
            if (!output_format)
            {
                _service_base = ck.e("odata:link");

                bool has_url = !(_service_base == null);
                if (!has_url)
                {
                    _service_base = "";
                }

                // verify if there is an extension at then end of the URL
                int pos = _service_base.IndexOf(".rsc");
                bool no_ext = pos <= -1;
                if (!no_ext)
                {
                    // it has one so strip it off
                    _service_base = dIV.Q(_service_base, 0, pos + 4) + "/";
                }

                // A non-empty value from dbn.H(dIb.B()) is appended as "@" + value + "/".
                string usr = dbn.H(dIb.B());

                bool has_usr = !galdavo.xF.xu(usr);
                if (has_usr)
                {
                    _service_base = _service_base + "@" + usr + "/";
                }
            }

            yO(cmz);

            yG(i);
        }

        /// <summary>
        /// An explicit odata:format wins; otherwise the Accept header decides, using case-sensitive
        /// IndexOf.
        /// </summary>
        protected internal override string yl(dJJ i)
        {
            IVq ck = i.k();
            string format = ck.e("odata:format");

            string fm;

            bool has_format = !IhI.A(format);
            if (!has_format)
            {
                string ac_hdr = i.T("").e("Accept");
                bool has_accept = !IhI.A(ac_hdr);
                if (has_accept)
                {
                    bool is_XML = ac_hdr.IndexOf("application/xml") > -1 || ac_hdr.IndexOf("application/atom+xml") > -1;
                    if (is_XML)
                    {
                        fm = "application/xml;charset=utf-8";
                    }
                    else
                    {
                        fm = "application/atomsvc+xml;charset=utf-8";
                    }
                }
                else
                {
                    fm = "application/atomsvc+xml;charset=utf-8";
                }
            }
            else
            {
                bool is_XML = dIV.S(format, "xml") || dIV.S(format, "application/atom+xml");
                if (is_XML)
                {
                    fm = "application/xml;charset=utf-8";
                }
                else
                {
                    fm = "application/atomsvc+xml;charset=utf-8";
                }
            }

            return fm;
        }

        #region data structure
        protected ddI _response
        {
            get { return w; }
        }
        protected internal string _service_base = "";
        #endregion
    }
    /// <summary>
    /// Json format of Service Document
    /// </summary>
    internal sealed class IgO : Igy
    {
        /// <summary>
        /// Writes one JSON entry per entity; null entries, entries without a name and
        /// FunctionImport kinds per IhI.Y are skipped and do not advance _entity_count.
        /// </summary>
        public override void vi(dJJ i, IVq o)
        {
            bool no_header = cmx;
            if (!no_header)
            {
                N(i);
            }

            bool skip_entry = o == null
                || galdavo.xF.xu(o.e("odata:name"))
                || IhI.Y(o.e("odata:kind"), "FunctionImport");

            if (!skip_entry)
            {
                // A comma precedes every written entry after the first.
                bool _check_comma = _entity_count > 0;
                if (_check_comma)
                {
                    _response.sF(",");
                }

                // Above IgF.C an entry holds name, kind and url; above IgF.u name and url;
                // otherwise only the xZ-converted name as a bare string, all passed through IgE.c.
                bool yc_format = cmv > IgF.C;
                if (yc_format)
                {
                    _response.sF("{\"name\":\"" + IgE.c(o.e("odata:name"))
                            + "\",\"kind\":\"" + IgE.c(o.e("odata:kind"))
                            + "\",\"url\":\"" + IgE.c(galdavo.xF.xZ(o.e("odata:name"))) + "\"}");
                }
                else
                {
                    bool yb_format = cmv > IgF.u;
                    if (yb_format)
                    {
                        _response.sF("{\"name\":\"" + IgE.c(o.e("odata:name"))
                                + "\",\"url\":\"" + IgE.c(galdavo.xF.xZ(o.e("odata:name"))) + "\"}");
                    }
                    else
                    {
                        _response.sF("\"").sF(IgE.c(galdavo.xF.xZ(o.e("odata:name")))).sF("\"");
                    }
                }

                _entity_count++;
            }

            yG(i);
        }

        /// <summary>
        /// Unconditionally reports true.
        /// </summary>
        protected internal override bool sl()
        {
            bool r = true;

            return r;
        }

        /// <summary>
        /// The feedback messages format of the JSON service document.
        /// </summary>
        /// <param name="i">the service information</param>
        /// <returns>application/json;charset=utf-8</returns>
        protected internal override string yl(dJJ i)
        {
            string fm = "application/json;charset=utf-8";

            return fm;
        }

        protected internal override void yO(string i)
        {
            bool odata_v4 = cmv >= IgF.cmo;
            if (odata_v4)
            {
                _response.sF("{\"@odata.context\":\"" + _service_base + "$metadata\",\"value\":[");
            }
            else
            {
                bool odata_v3 = cmv > IgF.u;
                if (odata_v3)
                {
                    _response.sF("{\"odata.metadata\":\"" + _service_base + "$metadata\",\"value\":[");
                }
                else
                {
                    _response.sF("{\r\n");
                    _response.sF("");
                    _response.sF("\"EntitySets\" : [\r\n");
                }
            }
        }

        /// <summary>
        /// Versions above IgF.u close array and object with "]}"; older ones write the closing
        /// bracket followed by two closing braces.
        /// </summary>
        protected internal override void sG()
        {
            bool odata_v3 = cmv > IgF.u;
            if (odata_v3)
            {
                _response.sF("]}");
            }
            else
            {
                _response.sF("\r\n]");
                _response.sF("\r\n}");
                _response.sF("\r\n}");
            }
        }

        /// <summary>
        /// Counts written entries, used only for comma placement.
        /// </summary>
        private int _entity_count = 0;
    }
}
