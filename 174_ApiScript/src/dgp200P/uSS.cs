/*
 * Builds an update command in which each row filters on its P_id value and adds every other
 * column's value through $addToSet, with upsert written as true. The target comes from uIK.o(l):
 * target.v names the collection and target.a() the key under $addToSet. For each row, the columns
 * in cxp are read from the row by name. The P_id column becomes an _id equality filter, typed from
 * the source schema when that lookup succeeds, and the other columns become lrh fields. Entries
 * are keyed by row index, and multi follows cxt.P.
 */
using System;
using System.Data.Common;

namespace dgp200P
{
    internal sealed class uSS : uua
    {
        private readonly YQB[] rows;
        protected internal uSS(IE context, uNQ command, YQB[] rows) : base(context, command, new YaP())
        {
            this.rows = rows;
        }
        protected internal override byte[] AV()
        {
            uIK target = uIK.o(this.l);
            uuh writer = new uuh(null);
            writer.M();
            writer.D("update", 2);
            writer.H(target.v);
            writer.a();
            writer.D("updates", 4);
            int i = 0;
            while (i < this.rows.Length)
            {
                lTh<lTE> fields = new lTh<lTE>();
                lTo filter = null;
                using (lTT<lTE> enumerator = this.cxp.u())
                {
                    while (enumerator.MoveNext())
                    {
                        lTE current = enumerator.Current;
                        // The row is read with the NJ.iZ form of the column name, while the P_id
                        // test and the field names use current.s() unchanged.
                        string name = NJ.iZ(current.s());
                        string value = "";
                        try
                        {
                            value = this.rows[i].wr(name);
                        }
                        catch (System.Exception)
                        {
                            throw;
                        }
                        bool flag = NJ.wP("P_id", current.s());
                        if (flag)
                        {
                            // If the schema lookup throws, the exception is swallowed and the
                            // value keeps type 16 with a null idType; the row is still written.
                            int num = 16;
                            lTQ idType = null;
                            try
                            {
                                string sourceName = uru.k(this.l, this.cxt);
                                Xd schema = WN.x(this.g, null, sourceName, this.l.v());
                                laK idMetadata = schema.t("P_id");
                                num = idMetadata.o();
                                idType = new lTQ(idMetadata);
                            }
                            catch (System.Exception)
                            {
                            }
                            lEh rvalue = new lEh(num, value, lEh.V);
                            lrh idField = new lrh("_id");
                            idField.u(idType);
                            // When several columns match P_id, the last one wins; when none
                            // matches, filter stays null and is passed to i unchanged.
                            filter = new lTo(idField, lhz.cFA, new lEN(rvalue));
                        }
                        else
                        {
                            lrh field = new lrh(current.s(), new lEN(new lEh(lET.cHc, value)));
                            fields.Add(field);
                        }
                    }
                }
                // Entry keys are the row index as text, so three rows give 0, 1 and 2.
                writer.D(string.Concat(i), 3);
                writer.D("q", 3);
                this.i(writer, filter);
                writer.a();
                writer.D("u", 3);
                this.WriteAddToSet(writer, fields, target);
                writer.a();
                writer.D("multi", 8);
                writer.H(string.Concat(this.cxt.P));
                writer.a();
                writer.D("upsert", 8);
                // Unlike multi, upsert is written as true for every row, whatever cxt holds.
                writer.H("true");
                writer.a();
                writer.a();
                i++;
            }
            writer.a();
            writer.x();
            byte[] result = writer.p();
            return result;
        }
        /// <summary>
        /// Writes one equality expression per field inside the target.a() key under $addToSet. The
        /// two trailing writer.a() calls pair with those two keys.
        /// </summary>
        private void WriteAddToSet(uuh writer, lTh<lTE> fields, uIK target)
        {
            writer.D("$addToSet", 3);
            writer.D(target.a(), 3);
            using (lTT<lTE> enumerator = fields.u())
            {
                while (enumerator.MoveNext())
                {
                    lTE current = enumerator.Current;
                    lTo expression = new lTo(new lrh(current.s()), lhz.cFA, current.YJ());
                    this.i(writer, expression);
                }
            }
            writer.a();
            writer.a();
        }
    }
}
