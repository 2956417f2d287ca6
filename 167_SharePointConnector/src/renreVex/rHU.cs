/*
 * Deletes rows through h, which takes one of two routes. When J() exists and its v() is null, it
 * resolves a single entity id with I, calls Ij with an rUU, reports one affected row and returns.
 * Otherwise it writes a multipart batch with one DELETE changeset part per row read from the
 * query, stores it in the property bag and sends it through p.Ko with an rUV. Column metadata from
 * lV.X fills keycolmap and internalServerColumns, which feed the per-row entity URL and key
 * values, and the responses go to rHC.s.
 */
using System;
using System.Text;
using System.Net;


namespace renreVex
{
    class rHU : rHC, ob
    {
        /// <summary>
        /// When non-empty, used as the id on the single-row path instead of the one computed by I.
        /// </summary>
        protected internal string J = "";

        public string tV()
        {
            string text = "";
            return text;
        }

        /// <summary>
        /// G runs before h; rHI's Ln adds rom.r and the url property between the two calls.
        /// </summary>
        public void Ln(pQU p)
        {
            G(p);
            h(p);
        }

        public void h(pQU p)
        {
            this.p.SF("useidurl", "" + Y);
            nQJ query = (nQJ)p.@in("query");
            nHG dataTableMetadata = lV.C(p, query.a().D(), true);
            string empty = "";
            if (query.J() != null && query.J().v() == null)
            {
                query.J().Yj();
                empty = I(query.J().Yi(), dataTableMetadata, a());
                base.p.SF("id", (!bw.QV(J)) ? J : empty);
                D(this.p);
                I(this.p, dataTableMetadata);
                try
                {
                    Ij(new rUU(), null);
                }
                catch (Ym ex)
                {
                    // Errors whose text contains one of these four messages are rethrown as IK
                    // with that text; any other Ym is rethrown unchanged.
                    if (!bw.Im(ex).Contains("Resource not found for the segment") && !bw.Im(ex).Contains("The specified entity does not exist.") && !bw.Im(ex).Contains("Resource could not be discovered.") && !bw.Im(ex).Contains("Id is malformed."))
                    {
                        throw ex;
                    }
                    throw new IK(bw.Im(ex));
                }
                // Once Ij returns, the single-row path always reports exactly one affected row and
                // skips the batch code.
                p.Kc("@affectedrows", "1");
                p.Fz();
                return;
            }
            // As in the insert path, HTTPTestFile makes both boundaries the literal "guid" instead
            // of fresh GUIDs.
            bool flag = !bw.QV(X.uM("HTTPTestFile"));
            string value = (flag) ? "guid" : Guid.NewGuid().ToString();
            pmV batch = new pmV();
            batch.Fo("--batch_" + value + "\r\n");
            string value2 = (flag) ? "guid" : Guid.NewGuid().ToString();
            batch.Fo("Content-Type: multipart/mixed; boundary=changeset_" + value2 + "\r\n\r\n");
            string tablename = dataTableMetadata.a();
            string tableUri = dataTableMetadata.Yd("other:TableHref");
            string segment = query.J().v().YE()
                .X();
            string item = pmC.U(tableUri, tableUri.IndexOf("://") + 3);
            if (item.IndexOf("/") > -1)
            {
                item = pmC.s(item, 0, item.IndexOf("/"));
            }
            pwl<string, rCV> keycolmap = new pwl<string, rCV>();
            pwl<string, string> internalServerColumns = new pwl<string, string>();
            nmt[] array = lV.X(p, dataTableMetadata.U(), dataTableMetadata.h(), tablename);
            // keycolmap is keyed by the lower-cased column name, and internalServerColumns maps
            // internal name to name for columns where Or() is true.
            for (int i = 0; i < array.Length; i++)
            {
                rCV column = new rCV();
                column.N = array[i].h();
                column.J = array[i].Yd("other:internalcolumnname");
                // Columns whose internal name starts with "EvdeFen." are left out of both maps.
                if (column.J.StartsWith("EvdeFen."))
                {
                    continue;
                }
                column.l = array[i].s();
                column.h = array[i].Yd("other:internaldatatype");
                column.R = array[i].Yd("other:schemanamespace");
                column.egi = array[i].Or();
                if (column.egi)
                {
                    internalServerColumns.T(column.J, column.N);
                }
                keycolmap.T(column.N.ToLower(), column);
            }
            mJ mapping = X.Lj();
            mQ schema = null;
            mb model = null;
            try
            {
                schema = mapping.a(new nQG(segment));
                model = new mb(schema, query.J().v().Yj(), query.J().v().Yj(), query.J().YE(), (sl)(object)X);
            }
            catch (Exception ex)
            {
                throw new Km(pts.h(ex));
            }
            pmn keys = new pmn();
            int num2 = -1;
            if (schema.tt() > 0)
            {
                int j = 0;
                while (schema.tu())
                {
                    pJw entity = rHC.D(dzk, schema, model);
                    empty = I(keycolmap, dataTableMetadata, a(), false, entity, "");
                    // The etag column index is looked up on the first row only; if that row lacks
                    // the column, no row gets an etag.
                    if (j == 0 && schema.Li("etag") > -1)
                    {
                        num2 = schema.Li("etag");
                    }
                    string value3 = "";
                    if (num2 > -1)
                    {
                        value3 = schema.Lw(num2);
                    }
                    // The raw etag, which may be empty, passes through Ij before it is used.
                    value3 = Ij(value3);
                    batch.Fo("--changeset_" + value2 + "\r\n");
                    batch.Fo("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
                    pmV batchPart = batch;
                    // DELETE parts have no Content-Type and no body, and Content-ID counts rows
                    // from 1.
                    string[] obj = new string[8] { "DELETE ", empty, this.U(), " HTTP/1.1\r\nHost: ", item, "\r\nAccept-Encoding: gzip, deflate\r\nContent-ID: ", null, null };
                    int num3 = j + 1;
                    obj[6] = num3.ToString();
                    obj[7] = "\r\n";
                    batchPart.Fo(string.Concat(obj));
                    if (u)
                    {
                        batch.Fo("Cookie: " + X.uM("_sapcookie") + "\r\n");
                        batch.Fo("X-CSRF-Token: " + X.uM("") + "\r\n");
                    }
                    // When dzm is set, If-Match carries the row's etag, or "*" when it is empty,
                    // which matches any current version.
                    if (dzm)
                    {
                        batch.Fo((!bw.QV(value3) ? ("If-Match: " + value3) : "If-Match: *") + "\r\n");
                    }
                    // With Y set, the key is the computed id under "Id"; otherwise each internal
                    // server column's name maps to the row value found by its lower-cased name, or
                    // to null when the row has no such column.
                    if (Y)
                    {
                        pmD keyValues = new pmD();
                        keyValues.e("Id", empty);
                        keys.Add(keyValues);
                    }
                    else
                    {
                        pmD keyValues = new pmD();
                        pmY enumerator = internalServerColumns.l();
                        while (enumerator.wA())
                        {
                            string current = (string)enumerator.wp();
                            string v = internalServerColumns.v(current);
                            if (schema.Li(v.ToLower()) > -1)
                            {
                                keyValues.e(v, schema.Lw(schema.Li(v.ToLower())));
                            }
                            else
                            {
                                keyValues.e(v, null);
                            }
                        }
                        keys.Add(keyValues);
                    }
                    batch.Fo("\r\n\r\n");
                    j++;
                }
            }
            // Closing boundaries follow even when no row was read.
            batch.Fo("--changeset_" + value2 + "--\r\n\r\n");
            batch.Fo("--batch_" + value + "--\r\n");
            base.p.SF("batchid", value);
            base.p.SF("postdata", batch.ToString());
            base.p.SF("continueonerror", X.uM("ContinueOnError"));
            D(base.p);
            base.p.SF("parentType", "Singleton");
            // The responses from p.Ko go to rHC.s together with the mapping and the internal
            // columns.
            pJw[] array2 = p.Ko(new rUV(), base.p);
            rHC.s(p, mapping, internalServerColumns, array2, Y);
        }
    }
}
