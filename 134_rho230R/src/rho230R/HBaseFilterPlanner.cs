/*
 * Plans a query in two stages. First it runs a base LDt planner on the same connection and copies
 * that plan's status, values, column values and properties into an HBaseFilterResult. Then it
 * hands the connection and that result to a WAA builder, which may add to it for the table and
 * columns. Ei must be called before Yt, since every step reads the stored connection. When
 * UseSQLFiltering is on, the status is finally forced to CompleteServerSide.
 */
using System;


namespace rho230R
{
    internal class HBaseFilterPlanner : LDC
    {
        private ef connection;

        public LDW Yt(tCO query)
        {
            LDt basePlanner = new LDt();
            basePlanner.Ei(this.connection);
            // The base plan is cast to LDD, so a planner that returns any other LDW type makes
            // this throw InvalidCastException.
            LDD basePlan = (LDD) basePlanner.Yt(query);
            HBaseFilterResult result = new HBaseFilterResult();

            // The status goes through SetStatus, so the order rules in HBaseFilterResult already
            // apply to this first copy.
            result.SetStatus(basePlan.UY());
            result.SetValues(basePlan.UX());
            result.SetColumnValues(basePlan.UW());
            result.SetProperties(basePlan.Ua());

            LGK table = query.L().w();
            Er schema = null;
            WAA filterBuilder = new WAA();
            filterBuilder.Q(this.connection);
            filterBuilder.K(result);
            WWL context = new WWL();


            // schema starts as null, so the table schema is fetched here when this branch runs,
            // and is fetched again in the column branch below.
            if (query.L().u() == LUK.attributes)
            {
                if (schema == null)
                {
                    schema = GetTableSchema(table);
                }

                filterBuilder.o(table, null, schema, context);
            }

            if (query.L().K().Wd())
            {
                if (schema == null)
                {
                    schema = GetTableSchema(table);
                }

                LOj<LHr> columns = query.L().w().aX();
                for (int i = 0; i < columns.x(); i++)
                {
                    filterBuilder.V(columns.L(0).P(), false, null, schema, context, null, false);
                }
            }

            // Applied last, so CompleteServerSide replaces whatever status the base plan or the
            // filter builder left. SetStatus never refuses this value.
            if (this.connection.ti("UseSQLFiltering", false))
            {
                result.SetStatus(tCF.CompleteServerSide);
            }

            return result;
        }

        /// <summary>
        /// Looks up the schema map from the connection by the lowercased result of table.H(). Any
        /// failure is rethrown as rE, with WDK.y(ex) appended to the message.
        /// </summary>
        private Er GetTableSchema(LGK table)
        {
            try
            {
                tAG<string, Er> schemas = this.connection.bv(table);
                return schemas.o(table.H().ToLower());
            }
            catch (Exception ex)
            {
                throw new rE("Get table schema failed, " + WDK.y(ex));
            }
        }

        /// <summary>
        /// Returns a fresh result whose status is CompleteServerSide, without looking at the query.
        /// </summary>
        public LDW Yp(tCO query)
        {
            HBaseFilterResult result = new HBaseFilterResult();
            result.SetStatus(tCF.CompleteServerSide);
            return result;
        }

        public ir Yt()
        {
            ir result = this.connection;
            return result;
        }

        /// <summary>
        /// The cast to ef throws if the given connection is any other ir type.
        /// </summary>
        public void Ei(ir connection)
        {
            this.connection = (ef)connection;
        }
    }
}
