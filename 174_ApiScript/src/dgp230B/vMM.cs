/*
 * Builds an update command with one entry per input row. Each entry matches "_id" to that row's
 * _id value and sets the remaining dqz columns from the row. With no rows it writes a single entry
 * straight from dqz and e. The parameters are shared across rows: each row writes its values into
 * the same PNe objects just before its entry is written.
 */
using System;
using System.Data.Common;

namespace dgp230B
{
    internal sealed class vMM : vMW
    {
        private readonly vPy[] rows;
        /// <summary>
        /// Written as each entry's upsert flag.
        /// </summary>
        private bool upsert;

        public vMM(MH context, vTL settings, vPy[] rows, bool upsert)
            : base(context, settings, new vkk())
        {
            this.rows = rows;
            this.upsert = upsert;
        }

        protected internal override byte[] Yu()
        {
            var writer = new vsH(null);
            writer.L();
            writer.c("update", 2);
            writer.W(this.dqy.D());
            writer.v();
            writer.c("updates", 4);
            // A null or empty rows array falls back to one entry built from dqz and e.
            if (this.rows != null && this.rows.Length > 0)
            {
                string tableName = vNW.c(dqy, S);
                FH binder = RW.b(C, (string)null, tableName, dqy.D());

                PNe primaryKey = null;
                PTk<PTG> values = new PTk<PTG>();

                // Every column gets a fresh unset parameter. An "_id" column's parameter becomes
                // primaryKey and is kept out of the set values, and if several columns match, the
                // last one wins.
                for (int i = 0; i < dqz.m(); i++)
                {
                    PTG columnValueOperation = dqz.f(i);
                    PNe parameter = new PNe(PNu.W());
                    if (Ga.uQ("_id", columnValueOperation.U()))
                    {
                        primaryKey = parameter;
                    }
                    else
                    {
                        PTG column = new PLX(columnValueOperation.U(), parameter);
                        column.G(new PTu(binder.G(columnValueOperation.U())));
                        values.Add(column);
                    }
                }
                // check if primary key exist
                vNW.o(primaryKey, "_id");
                // The filter's _id column gets the binder for "_id", like the set columns get
                // theirs.
                var filter = new PTL(new PLX("_id"), PMa.EqualTo, primaryKey);
                ((PTG)filter.G()).G(new PTu(binder.G("_id")));

                for (int i = 0; i < this.rows.Length; i++)
                {
                    PTb<PTG> enumerator = values.o();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            PTG column = enumerator.Current;
                            // Values are read by the raw column name, and an empty value resets
                            // the parameter to PNu.W().
                            string value = this.rows[i].PH(column.U());
                            PNe parameter = (PNe)column.sN();
                            if (vRs.y(value))
                            {
                                parameter.TF(PNu.W());
                            }
                            else
                            {
                                parameter.TF(new PNu(PNO.OTHER, value));
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }

                    // The _id value is filled after the other columns and before the entry is
                    // written.
                    string idValue = this.rows[i].PH("_id");
                    if (vRs.y(idValue))
                    {
                        primaryKey.TF(PNu.W());
                    }
                    else
                    {
                        primaryKey.TF(new PNu(PNO.OTHER, idValue));
                    }
                    this.WriteUpdateEntry(writer, i, values, filter, upsert);
                }
            }
            else
            {
                this.WriteUpdateEntry(writer, 0, this.dqz, this.e, upsert);
            }
            writer.v();
            if (this.S.u)
            {
                this.k(writer, this.S.dtp, this.S.dtq, this.S.dtr);
            }
            vMW.U(writer);
            writer.S();
            var buffer = writer.J();
            return buffer;
        }

        private void WriteUpdateEntry(vsH writer, int index, PTk<PTG> values, PTX filter, bool upsert)
        {
            writer.c(index + "", 3);
            writer.c("q", 3);
            vMG.f(writer, filter);
            writer.v();
            writer.c("u", 3);
            vMW.b(writer, values);
            writer.v();
            writer.c("multi", 8);
            writer.W(this.S.dsy + "");
            writer.v();
            writer.c("upsert", 8);
            // Appending a bool to "" gives "True" or "False".
            writer.W(upsert + "");
            writer.v();
            writer.v();
        }
    }
}
