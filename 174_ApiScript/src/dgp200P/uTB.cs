/*
 * Builds a result whose request targets uNN.O instead of the statement's table, and uses the
 * server version to choose between a cursor reply and a result reply. The statement's columns are
 * rewritten into a new lIX whose projection feeds the row readers, while the writer still receives
 * the original statement. The result is urW when a() is 0, a single-row uII in one special case,
 * and otherwise ura or urQ.
 */
using System;

namespace dgp200P
{
    internal sealed class uTB : uNM
    {
        private static urI[] StatusColumns = urI.G("ok, code, errmsg, cursor.id", "ok, code, errmsg, cursor.id");
        private static urI FirstBatch = urI.j("cursor.firstBatch", "cursor.firstBatch");
        private static urI NextBatch = urI.j("cursor.nextBatch", "cursor.nextBatch");


        public uTB(IE e, uha f, lNM g, lXQ h) : base(e, f, g, h)
        {
        }

        protected internal override Io ES()
        {
            YaP errors = new YaP();
            QueryWriter = new uuz(Connection, Settings, errors);
            Request = new urv(DatabaseName, uNN.O, Settings.slaveok);

            Request.U = -1;

            uIK mapping;
            bool useCursor = false;
            // Version 3.5 and above, or any major above 3, takes the cursor path; the settings
            // default of 3.0.0 gives Major 3, Minor 0 and the result path.
            if ((Settings.serverVersion.Major == 3 && Settings.serverVersion.Minor >= 5) || Settings.serverVersion.Major > 3 )
            {
                mapping = uIK.o(new lId(uNN.O + ".cursor.firstBatch"));
                useCursor = true;
            }
            else
            {
                mapping = uIK.o(new lId(uNN.O + ".result"));
            }

            lIX query = new lIX((ET) null);

            lTh<lTE> columns = new lTh<lTE>();
            
            lTT<lTE> columnEnum = Statement.UK().u();
            
            while (columnEnum.MoveNext())
            {
                lTE column = columnEnum.Current;
                lTE mapped;
                // Columns with YU() keep their a() name. The others go through urI.s with ',' and
                // the first character of periodsseparator, and urI.o with '_' yields the new name.
                if (column.YU())
                {
                    mapped = new lrh(column.a());
                }
                else
                {
                    urI path = urI.s(column.a(), column.s(), ",", Settings.periodsseparator[0]);
                    mapped = new lrh(urI.o(path, "_"));
                }
                columns.Add(mapped);
            }
            
            query.cw(columns);
            
            query.cQ(Statement.UV());

            uIG projection = uIG.i(query);
            RowReader = new urz(Settings, mapping.dbb, projection.e, projection.v);

            // The writer receives the original Statement; the rebuilt query only drives the
            // projection.
            QueryWriter.Ah(Statement);

            Request.W = QueryWriter.AV();
            Request.e = QueryWriter.AK();

            if (errors.B() > 0)
            {
                throw uNS.u(null, "Failed to write bson, {0}", errors.ToString());
            }

            laK[] fields = new uTl(Client, Connection, DatabaseName).cJ(DatabaseName, Statement);

            Io resultset;
            if (0 == ((lIQ)Statement).a())
            {
                resultset = new urW(fields);
            }
            else
            {
                // In cursor mode each projection column is moved past the status columns before
                // the readers below are built. With N status columns, column i gets index N + i,
                // so with 4 the columns become 4, 5, 6 and so on.
                for (int i = 0; useCursor && i < projection.e.Length; i++)
                {
                    projection.e[i].dar = i + StatusColumns.Length;
                }

                urM firstReader = new urz(Settings, FirstBatch, projection.e, StatusColumns);
                urM nextReader = new urz(Settings, NextBatch, projection.e, StatusColumns);

                uSG cursor = null;
                if (useCursor)
                {
                    cursor = new uSP(Client, Request, Statement.UV().v(), firstReader, nextReader, StatusColumns.Length - 1);
                }
                else
                {
                    cursor = new uro(Client, Request, RowReader);
                }

                // When Az() is 0, uru.B matches the statement against uru.u and YP().G() is 0, the
                // result is one row holding lud.M() instead of the cursor.
                if (cursor.Az() == 0 && uru.B((lIQ)Statement, uru.u) && ((lIQ)Statement).YP().G() == 0 )
                {
                    uIE rows = new uIE(fields);
                    rows.n.Add(lud.M());
                    resultset = new uII(rows);
                } 
                else
                {
                    if (useCursor)
                    {
                        resultset = new ura(fields, (uSP)cursor, StatusColumns.Length, Converter, this.Settings);
                    }
                    else
                    {
                        resultset = new urQ(fields, cursor, Converter, this.Settings);
                    }
                }
            }

            return resultset;
        }
    }
}
