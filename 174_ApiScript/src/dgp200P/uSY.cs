/*
 * Builds a delete command on the collection l.v(). With rows, each row becomes one entry whose
 * filter is its _id text read through wr. Without rows, a single entry uses the filter I. In both
 * cases, limit is 1 when cxt.czi is set and 0 otherwise.
 */
using System;
using System.Data.Common;

namespace dgp200P
{
    internal sealed class uSY : uua
    {
        private readonly YQB[] rows;
        protected internal uSY(IE context, uNQ command, YQB[] rows) : base(context, command, new YaP())
        {
            this.rows = rows;
        }
        protected internal override byte[] AV()
        {
            uuh writer = new uuh(null);
            writer.M();
            writer.D("delete", 2);
            writer.H(this.l.v());
            writer.a();
            writer.D("deletes", 4);
            // A null or empty rows array falls back to the single entry that uses I.
            bool flag = this.rows != null && this.rows.Length > 0;
            if (flag)
            {
                int index = 0;
                while (index < this.rows.Length)
                {
                    string id = "";
                    // A failure to read _id is swallowed, so that row's filter compares _id with
                    // an empty string.
                    try
                    {
                        id = this.rows[index].wr("_id");
                    }
                    catch (System.Exception)
                    {
                    }

                    writer.D(string.Concat(index), 3);
                    writer.D("q", 3);
                    // The id is always written as an lET.cHc literal, whatever type the stored _id
                    // has.
                    lTo filter = new lTo(new lrh("_id"), lhz.cFA, new lEN(new lEh(lET.cHc, id)));
                    this.i(writer, filter);
                    writer.a();
                    writer.D("limit", 1);
                    flag = this.cxt.czi;
                    if (flag)
                    {
                        writer.H("1");
                    }
                    else
                    {
                        writer.H("0");
                    }
                    writer.a();
                    writer.a();
                    index++;
                }
            }
            else
            {
                writer.D("0", 3);
                writer.D("q", 3);
                this.i(writer, this.I);
                writer.a();
                writer.D("limit", 1);
                flag = this.cxt.czi;
                if (flag)
                {
                    writer.H("1");
                }
                else
                {
                    writer.H("0");
                }
                writer.a();
                writer.a();
            }
            writer.a();
            writer.x();
            byte[] result = writer.p();
            return result;
        }
    }
}
