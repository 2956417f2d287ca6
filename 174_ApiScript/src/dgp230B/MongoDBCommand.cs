/*
 * Builds the byte payloads for several document-database commands (findAndModify, update, drop,
 * insert and find), one class per command, each overriding Yu. Every Yu starts a fresh vsH and
 * writes named fields in a fixed order, opening each with c and closing it with v. It then calls
 * vMW.U and S and returns the bytes from J. The fields come from state held by the vMW base: dqy
 * for the target, dqz for the columns, e for the filter and S for settings. vMN's ge must run
 * before its Yu so that sort, limit and skip are copied from the statement, and vMR rebuilds that
 * state around an array key.
 */
using System;
using System.Data.Common;

namespace dgp230B
{
    #region MongoDBFindAndModifyConstruct

    /// <summary>
    /// Writes a single findAndModify command. The query comes from e, the update from the dqz
    /// columns and the upsert flag from S.X. The block handed to k is written only when S.u is
    /// true, after upsert and before vMW.U.
    /// </summary>
    internal sealed class vMH : vMW
    {
        public vMH(MH context, vTL settings) : base(context, settings, new vkk()) { }

        protected internal override byte[] Yu()
        {
            var writer = new vsH(null);
            writer.L();
            writer.c("findAndModify", 2);
            writer.W(this.dqy.D());
            writer.v();
            writer.c("query", 3);
            vMG.f(writer, this.e);
            writer.v();
            writer.c("update", 3);
            vMW.b(writer, this.dqz);
            writer.v();
            writer.c("upsert", 8);
            writer.W(this.S.X);
            writer.v();
            if (this.S.u)
            {
                this.k(writer, this.S.dtp, this.S.dtq, this.S.dtr);
            }

            vMW.U(writer);
            writer.S();
            var bf = writer.J();
            return bf;
        }
    }
    #endregion MongoDBFindAndModifyConstruct

    #region MongoDBUpdateCommandConstruct_UseIntefratedBulk

    /// <summary>
    /// Writes one "update" command whose "updates" list holds one $addToSet upsert entry per input
    /// row, each matched on "_id". The command target is arrayInfo.dvi, not dqy.D().
    /// </summary>
    internal sealed class vMT : vMW
    {
        /// <summary>
        /// Type code stored in dpo to mark a vsD node as a document.
        /// </summary>
        private const int BsonDocument = 3;

        /// <summary>
        /// Each row yields one update entry. An empty array yields a single entry whose parameters
        /// keep their initial unset values.
        /// </summary>
        private readonly vPy[] rows;

        public vMT(MH context, vTL settings, vPy[] rows) : base(context, settings, new vkk())
        {
            this.rows = rows;
        }

        protected internal override byte[] Yu()
        {
            // arrayInfo supplies both the name written after "update" (dvi) and the field name
            // used under $addToSet (L()).
            var arrayInfo = vRT.U(this.dqy, this.C);

            var writer = new vsH(null);
            writer.L();
            writer.c("update", 2);
            writer.W(arrayInfo.dvi);

            writer.v();
            writer.c("updates", 4);

            string tableName = vNW.c(dqy, S);
            FH fh = RW.b(C, (string)null, tableName, dqy.D());

            var set = new PTk<PTG>();
            PTL filter = null;

            // Maps a column name to the parameter that row values are written into. The same PNe
            // objects sit inside filter and set, so filling them for one row changes what the next
            // WriteUpdateEntry writes.
            var mapping = new jsG<string, PNe>();
            PTb<PTG> enumerator = this.dqz.o();
            try
            {
                while (enumerator.MoveNext())
                {
                    PTG column = enumerator.Current;
                    jWj binder = null;
                    try
                    {
                        binder = fh.G(column.U());
                    }
                    catch (Exception) { }

                    // The "P_id" column becomes the equality filter on "_id" rather than a set
                    // value. If several columns match, the last one replaces filter. If none
                    // match, filter stays null and is passed to vMG.f as is.
                    if (Ga.uQ("P_id", column.U()))
                    {
                        // must named "_id".
                        PNe parameter = null;
                        PLX idColumn = new PLX("_id");

                        if (column.sN() != null)
                        {
                            parameter = (PNe)column.sN();
                        }
                        else
                        {
                            parameter = new PNe(PNu.W());
                        }

                        if (binder != null)
                        {
                            idColumn.G(new PTu(binder));
                        }

                        filter = new PTL(idColumn, PMa.EqualTo, parameter);
                        mapping.J(column.U(), parameter);
                    }
                    else
                    {
                        // A column that already has a value expression (sN non-null) is added as
                        // is. Any other column is rebuilt as a PLX carrying a fresh parameter, and
                        // that parameter is registered in mapping.
                        PTG setColumn;
                        if (column.sN() != null)
                        {
                            setColumn = column;
                        }
                        else
                        {
                            PNe parameter = new PNe(PNu.W());

                            setColumn = new PLX(column.U(), parameter);

                            if (binder != null)
                            {
                                setColumn.G(new PTu(fh.G(column.U())));
                            }

                            mapping.J(column.U(), parameter);
                        }

                        set.Add(setColumn);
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

            // With no rows, exactly one entry at index 0 is written using the freshly created
            // parameters.
            if (rows.Length == 0)
            {
                WriteUpdateEntry(writer, 0, filter, set, arrayInfo);
            }
            else
            {
                for (int i = 0; i < rows.Length; i++)
                {
                    // dqz is walked again for every row because the mapping lookups are keyed by
                    // the column names it yields.
                    enumerator = dqz.o();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            PTG column = enumerator.Current;
                            // A column that kept its own expression has no mapping entry and
                            // takes no row value.
                            PNe target = mapping.X(column.U());
                            if (target == null)
                            {
                                continue;
                            }

                            // Row values are read by Ga.UX of the column name, not by the raw
                            // name.
                            var name = Ga.UX(column.U());

                            var value = rows[i].PH(name);
                            PNu parameterValue = null;
                            // An empty row value resets the parameter to PNu.W(). Otherwise the
                            // value is typed from column.W() when present, else tagged PNO.OTHER.
                            if (vRs.y(value))
                            {
                                parameterValue = PNu.W();
                            }
                            else if (column.W() != null)
                            {
                                parameterValue = new PNu(column.W().J().R(), (object)value, PNu.ciq);
                            }
                            else
                            {
                                parameterValue = new PNu(PNO.OTHER, value);
                            }

                            // Every column that reaches this point has a mapping entry.
                            target.TF(parameterValue);
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }

                    // Written straight after this row's values are set, because the next row
                    // overwrites the same shared parameters.
                    WriteUpdateEntry(writer, i, filter, set, arrayInfo);
                }
            }

            // Closes the "updates" field opened before the rows were written.
            writer.v();

            if (this.S.u)
            {
                this.k(writer, this.S.dtp, this.S.dtq, this.S.dtr);
            }

            vMW.U(writer);
            writer.S();

            var bf = writer.J();
            return bf;
        }

        /// <summary>
        /// Each entry is keyed by its index as text ("0", "1", ...). multi comes from S.dsy, and
        /// upsert is always the literal "true".
        /// </summary>
        private void WriteUpdateEntry(vsH writer, int index, PTL filter, PTk<PTG> set, vRT arrayInfo)
        {
            writer.c(index + "", 3);
            writer.c("q", 3);
            vMG.f(writer, filter);
            writer.v();
            writer.c("u", 3);

            this.WriteAddToSet(writer, set, arrayInfo);

            writer.v();
            writer.c("multi", 8);
            writer.W(this.S.dsy + "");
            writer.v();
            writer.c("upsert", 8);
            writer.W("true");
            writer.v();
            writer.v();
        }

        /// <summary>
        /// Builds a vsD tree: an outer "$addToSet" node holding one element named by arrayInfo.L().
        /// Each set column is added to that element through D when its expression is a PLI (passing
        /// S()), otherwise through c (passing su()). The finished tree is handed to vRs.b with the
        /// writer.
        /// </summary>
        private void WriteAddToSet(vsH writer, PTk<PTG> set, vRT arrayInfo)
        {
            var addToSet = new vsD();
            addToSet.dpo = BsonDocument;
            addToSet.dpm = "$addToSet";

            var element = new vsD();
            element.dpm = arrayInfo.L();
            element.dpo = BsonDocument;
            addToSet.L(element);

            PTb<PTG> enumerator = set.o();
            try
            {
                while (enumerator.MoveNext())
                {
                    PTG column = enumerator.Current;
                    if (column.sN() is PLI)
                    {
                        this.D(element, column, ((PLI)column.sN()).S());
                    }
                    else
                    {
                        this.c(element, column, column.sN().su());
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

            vRs.b(addToSet, writer);
        }
    }
    #endregion MongoDBUpdateCommandConstruct_UseIntefratedBulk

    #region MongoDBDropCommandConstruct

    /// <summary>
    /// Writes a drop command that carries only the collection name from dqy.
    /// </summary>
    internal sealed class vML : vMW
    {
        protected internal vML(MH context, vTL settings) : base(context, settings, new vkk()) { }

        protected internal override byte[] Yu()
        {
            var writer = new vsH(null);
            writer.L();
            writer.c("drop", 2);
            writer.W(this.dqy.D());
            writer.v();
            vMW.U(writer);
            writer.S();
            var bf = writer.J();
            return bf;
        }
    }
    #endregion MongoDBDropCommandConstruct

    #region MongoDBInsertCommandConstruct

    /// <summary>
    /// Writes an insert command from the statement's arguments: argument 0 gives the collection
    /// name and argument 1 the document.
    /// </summary>
    internal sealed class vMc : vMW
    {
        private const int BsonDocument = 3;
        private const int BsonArray = 4;

        protected internal vMc(MH context, vTL settings) : base(context, settings, new vkk()) { }

        protected internal override byte[] Yu()
        {
            var writer = new vsH(null);
            writer.L();
            writer.c("insert", 2);

            var collectionParameter = this.G.h().f(0);
            writer.W(collectionParameter.su().a(""));
            writer.v();

            var documentParameter = this.G.h().f(1);
            vsD bsonDocument = null;
            // When i() is 1 the document is built by vsD.X from o(); otherwise the argument's text
            // is parsed by vsD.y. A null result raises an error quoting the argument's D().
            if (documentParameter.i() == 1)
            {
                bsonDocument = vsD.X(documentParameter.i(), documentParameter.o());
            }
            else
            {
                bsonDocument = vsD.y(documentParameter.su().a(""));
            }

            if (bsonDocument == null)
            {
                var reason = "Failed to parse BSON content '{0}'.";
                var args = new object[] { documentParameter.D() };
                throw vTO.G(null, reason, args);
            }

            // A lone document is wrapped as element "0" of a new array, so {a:1} is sent as a
            // one-item list. Values that are neither a document nor an array pass through
            // unchanged.
            if (bsonDocument.dpo == BsonDocument)
            {
                bsonDocument.dpm = "0";

                var bsonArray = new vsD();
                bsonArray.dpo = BsonArray;
                bsonArray.L(bsonDocument);
                bsonDocument = bsonArray;
            }

            bsonDocument.dpm = "documents";

            // The tree goes through vHs on the same writer, so it lands inside this command before
            // vMW.U runs.
            var documentWriter = new vHs(writer);
            documentWriter.gx(bsonDocument);

            vMW.U(writer);
            writer.S();
            var bf = writer.J();
            return bf;
        }
    }
    #endregion MongoDBInsertCommandConstruct

    #region MongoDBSelectCommandConstruct

    /// <summary>
    /// Writes a find command. filter is written only when e is set and sort only when there are
    /// sort columns. projection is always written. skip and limit are written only when above zero,
    /// and the k block only when S.K is not empty by Ga.UG.
    /// </summary>
    internal class vMN : vMW
    {
        /// <summary>
        /// Starts empty so Yu works even before ge runs. ge may replace it with null, which the
        /// check in Yu allows for.
        /// </summary>
        private PTk<PcX> sortColumns = new PTk<PcX>();

        public vMN(MH context, vTL settings) : base(context, settings, new vkk()) { }

        /// <summary>
        /// base.ge must run first because it sets G. G must then be a Pcc or the cast fails.
        /// </summary>
        protected internal override void ge(PHR statement)
        {
            base.ge(statement);

            Pcc query = (Pcc)this.G;
            this.SetSortColumns(query.sA());
            this.T = query.p();
            this.dra = query.R();
        }

        protected internal override byte[] Yu()
        {
            var writer = new vsH(null);
            writer.L();
            writer.c("find", 2);
            writer.W(this.dqy.D());
            writer.v();

            if (this.e != null)
            {
                writer.c("filter", 3);
                vMG.f(writer, this.e);
                writer.v();
            }

            // Sort appear before projection
            if (this.sortColumns != null && this.sortColumns.m() > 0)
            {
                writer.c("sort", 3);
                PTb<PcX> enumerator = this.sortColumns.o();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        PcX sortColumn = enumerator.Current;
                        writer.c(sortColumn.a(), 16);

                        // An ascending sort (PHc.X) writes 1 and any other direction writes -1.
                        // For example, name ASC, age DESC gives name:1, age:-1.
                        if (sortColumn.q() == PHc.X)
                        {
                            writer.W("1");
                        }
                        else
                        {
                            writer.W("-1");
                        }
                        writer.v();
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                writer.v();
            }

            writer.c("projection", 3);
            vRs.f(writer, gK(this.dqz));
            writer.v();

            // dra holds query.R() and T holds query.p(). A value of 0 omits the field.
            if (this.dra > 0)
            {
                writer.c("skip", 16);
                writer.W(this.dra + "");
                writer.v();
            }

            if (this.T > 0)
            {
                writer.c("limit", 16);
                writer.W(this.T + "");
                writer.v();
            }

            if (!Ga.UG(S.K))
            {
                vMW.k(writer, S.K, S.C);
            }

            vMW.U(writer);
            writer.S();
            var bf = writer.J();
            return bf;
        }

        private void SetSortColumns(PTk<PcX> columns)
        {
            this.sortColumns = columns;
        }
    }

    /// <summary>
    /// Finds within an array: the projected columns are the array key column plus qualifying
    /// statement columns, and the target is built from the table and arrayInfo.dvi.
    /// </summary>
    internal sealed class vMR : vMN
    {
        private readonly vRT arrayInfo;

        public vMR(MH context, vTL settings, vRT arrayInfo) : base(context, settings)
        {
            this.arrayInfo = arrayInfo;
        }

        /// <summary>
        /// base.ge is not called, so sortColumns keeps its initial empty list and Yu writes no sort
        /// field.
        /// </summary>
        protected internal override void ge(PHR statement)
        {

            PTk<PTG> columns = new PTk<PTG>();
            var keyColumn = new PLX(this.arrayInfo.b());
            columns.Add(keyColumn);

            var table = statement.AY();
            if (table.co())
            {
                for (int i = 0; i < statement.Al().m(); i++)
                {
                    var column = statement.Al().f(i);
                    bool flag = false;
                    // Only when table.co() holds are statement columns added, and only those with
                    // a non-null sw() whose o() differs from the table's o().
                    if (column.sw() != null && !Ga.uQ(table.o(), column.o()))
                    {
                        flag = true;
                    }

                    if (flag)
                    {
                        columns.Add(column);
                    }
                }
            }

            this.dqy = new PcF((string)null, table.c(), this.arrayInfo.dvi);
            this.dqz = columns;
            this.e = statement.AQ();

            this.G = statement;

            Pcc query = (Pcc)statement;
            this.T = query.p();
            this.dra = query.R();
        }

        /// <summary>
        /// Filter writing is handed to a vMG that knows arrayInfo. It is given the same statement G
        /// before xZ is called.
        /// </summary>
        protected internal override void xZ(vsH writer, PTL filter)
        {
            var selectBuilder = new vMG(C, S, this.arrayInfo);
            selectBuilder.ge(G);
            selectBuilder.xZ(writer, filter);
        }
    }
    #endregion MongoDBSelectCommandConstruct
}
