/*
 * Adds the sys_tables (DSq) and sys_procedures (DSv) metadata tables. Each fixes its columns in
 * Hr, appends custom columns configured under its own key, and in uq reads filter values from the
 * select, asks the LX behind the DSP for matching objects and turns each into a row. Errors from
 * the source call are rethrown as BL with an empty state, and a null result gives an empty row
 * list.
 */
using System;
namespace dxo220r
{
    internal sealed class DSq : DSW
    {
        public DSq() : base("sys_tables")
        {
        }

        /// <summary>
        /// Six fixed columns at 0 to 5, IsUpdateable built by DP rather than U; custom columns from
        /// (DAu)32 start at 6.
        /// </summary>
        public override void Hr()
        {
            this.bht = 6;
            this.bhu = this.SI((DAu)32);
            base.x = new DAO[this.bht + this.bhu.Length];
            base.x[DSq.x] = this.U(DSq.x, "CatalogName", 255);
            base.x[DSq.f] = this.U(DSq.f, "SchemaName", 255);
            base.x[DSq.u] = this.U(DSq.u, "TableName", 512);
            base.x[DSq.P] = this.U(DSq.P, "TableType", 512);
            base.x[DSq.D] = this.U(DSq.D, "Description", 512);
            base.x[DSq.l] = base.DP(DSq.l, "IsUpdateable");
            base.Hr();
        }

        /// <summary>
        /// Catalog, schema and table name are single exact-match values while TableType may list
        /// several; all go to source.F with options whose h comes from the connection's (DAu)52
        /// setting and S from STS.S.i((DAu)117), both defaulting to true.
        /// </summary>
        public override DCO<XAX> uq(iO connection, DPY select, DqS parameters)
        {
            LX source = (LX)((DSP)connection).SS();
            string catalog = base.o(select, "CatalogName", parameters);
            string schema = base.o(select, "SchemaName", parameters);
            string tableName = base.o(select, "TableName", parameters);
            string[] tableTypes = base.i(select, "TableType", parameters);
            fW options = new fW();
            options.h = source.ul((DAu)52, true);
            options.X = false;
            options.O = true;
            options.D = true;
            options.S = STS.S.i((DAu)117, true);
            DqY[] tables;
            try
            {
                tables = source.F(catalog, schema, tableName, tableTypes, options);
            }
            catch (Exception ex)
            {
                throw new BL("", nG.BE(ex), ex);
            }
            bool flag = tables == null;
            DCO<XAX> result;
            if (flag)
            {
                result = new DCO<XAX>();
            }
            else
            {
                DCO<XAX> rows = new DCO<XAX>();
                for (int i = 0; i < tables.Length; i++)
                {
                    DqY table = tables[i];
                    XvO row = new XvO(base.x.Length);
                    row.nZ(base.x.Length);
                    row.Gm(DSq.x, table.F());
                    row.Gm(DSq.f, table.y());
                    row.Gm(DSq.u, table.a());
                    row.Gm(DSq.P, table.J());
                    row.Gm(DSq.D, table.v());
                    // IsUpdateable is stored as the string "true" or "false".
                    row.Gm(DSq.l, DSq.GetUpdateable(table, table.J()));
                    this.PZ(row, table);
                    XAX record = new XAS(new XfM("", new XAh(false, this.bhv, row, null)), true);
                    rows.Add(record);
                }
                result = rows;
            }
            return result;
        }

        /// <summary>
        /// A type that nG.FI matches with VIEW defaults to not updateable and any other type to
        /// updateable; the table's own IsUpdateable property, read through nG.Fd, overrides that
        /// default. A tableType that nG.FR flags is replaced by table.J().
        /// </summary>
        private static string GetUpdateable(DqY table, string tableType)
        {
            bool flag = nG.FR(tableType);
            if (flag)
            {
                tableType = table.J();
            }
            bool updateableByDefault = !nG.FI("VIEW", tableType);
            bool updateable = nG.Fd(table.Hn("IsUpdateable"), updateableByDefault);
            return (updateable ? "true" : "false");
        }

        public static readonly int x = 0;

        public static readonly int f = 1;

        public static readonly int u = 2;

        public static readonly int P = 3;

        public static readonly int D = 4;

        public static readonly int l = 5;
    }

    internal sealed class DSv : DSW
    {
        public DSv() : base("sys_procedures")
        {
        }

        /// <summary>
        /// Five fixed columns at 0 to 4; custom columns from (DAu)34 start at 5.
        /// </summary>
        public override void Hr()
        {
            this.bht = 5;
            this.bhu = this.SI((DAu)34);
            base.x = new DAO[this.bht + this.bhu.Length];
            base.x[DSv.x] = this.U(DSv.x, "CatalogName", 255);
            base.x[DSv.f] = this.U(DSv.f, "SchemaName", 255);
            base.x[DSv.u] = this.U(DSv.u, "ProcedureName", 255);
            base.x[DSv.P] = this.U(DSv.P, "Description", 512);
            base.x[DSv.D] = this.U(DSv.D, "ProcedureType", 512);
            base.Hr();
        }

        /// <summary>
        /// ProcedureType is not sent to source.d; it filters the returned procedures in the loop
        /// below instead.
        /// </summary>
        public override DCO<XAX> uq(iO connection, DPY select, DqS parameters)
        {
            LX source = (LX)((DSP)connection).SS();
            string catalog = base.o(select, "CatalogName", parameters);
            string schema = base.o(select, "SchemaName", parameters);
            string procedureName = base.o(select, "ProcedureName", parameters);
            string procedureType = base.o(select, "ProcedureType", parameters);
            fA options = new fA();
            options.h = false;
            options.D = false;
            options.S = true;
            options.X = STS.S.i((DAu)116, true);
            Dqn[] procedures;
            try
            {
                procedures = source.d(catalog, schema, procedureName, options);
            }
            catch (Exception ex)
            {
                throw new BL("", nG.BE(ex), ex);
            }
            bool flag = procedures == null;
            DCO<XAX> result;
            if (flag)
            {
                result = new DCO<XAX>();
            }
            else
            {
                DCO<XAX> rows = new DCO<XAX>();
                for (int i = 0; i < procedures.Length; i++)
                {
                    Dqn procedure = procedures[i];
                    XvO row = new XvO(base.x.Length);
                    row.nZ(base.x.Length);
                    // A procedure is dropped when a ProcedureType value was given and nG.FI does
                    // not match it with procedure.tI(); with no such value every procedure is
                    // kept.
                    bool skip = procedureType != null && !nG.FI(procedureType, procedure.tI());
                    if (!skip)
                    {
                        row.Gm(DSv.x, procedure.tB());
                        row.Gm(DSv.f, procedure.tj());
                        row.Gm(DSv.u, procedure.tq());
                        row.Gm(DSv.P, procedure.ex());
                        row.Gm(DSv.D, procedure.tI());
                        this.PZ(row, procedure);
                        XAX record = new XAS(new XfM("", new XAh(false, this.bhv, row, null)), true);
                        rows.Add(record);
                    }
                }
                result = rows;
            }
            return result;
        }

        public static readonly int x = 0;

        public static readonly int f = 1;

        public static readonly int u = 2;

        public static readonly int P = 3;

        public static readonly int D = 4;
    }
}
