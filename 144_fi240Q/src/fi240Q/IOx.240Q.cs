/*
 * Keeps an ordered list of table rules and rewrites each command that passes through WE before
 * handing it to the base processing. MapTable and AcceptTable only append rules; nothing is
 * removed. For each command, getType turns it into an integer kind, and FilterRules picks the
 * rules whose CheckTable accepts that kind, the command's table parts and its connection. The
 * chosen rules then rewrite the command one after another.
 */
using System;

namespace fi240Q {
    /// <summary>
    /// Applies table rules to commands before they are processed.
    /// </summary>
    internal sealed class HiveRestrictionScriptor : PO {

        /// <summary>
        /// Insertion order matters: FilterRules keeps it, and WE applies rules in it, so each rule
        /// sees the previous rule's output.
        /// </summary>
        private OGI<HiveScriptRule> rules;

        /// <summary>
        /// Creates a new HiveRestrictionScriptor.
        /// </summary>
        public HiveRestrictionScriptor() : base() {
            this.rules = new OGI<HiveScriptRule>();
        }

        #region Methods

        /// <summary>
        /// Redirects commands on a specified table to a target.
        /// </summary>
        /// <param name="catalog">Optionally specifies the catalog/datasource of the table.</param>
        /// <param name="schema">Optionally specifies the schema of the table.</param>
        /// <param name="table">Optionally specifies the name of the table.</param>
        /// <param name="connection">The name of the connection where the query is being executed.</param>
        /// <param name="target">The target the command is redirected to.</param>
        public void MapTable(string catalog, string schema, string table, string connection, string target) {
            HiveScriptRule rule = new MapTableRule(catalog, schema, table, connection, target);
            this.rules.Add(rule);
        }

        /// <summary>
        /// Permits queries on a specified table.
        /// </summary>
        /// <param name="catalog">Optionally specifies the catalog/datasource of the queryable table.</param>
        /// <param name="schema">Optionally specifies the schema the queryable table.</param>
        /// <param name="table">The name of the queryable table.</param>
        /// <param name="connection">The name of the connection where the query is being executed.</param>
        public void AcceptTable(string catalog, string schema, string table, string connection) {
            HiveScriptRule rule = new AcceptTableRule(catalog, schema, table, connection);
            this.rules.Add(rule);
        }
        #endregion

        /// <returns>the transformed command.</returns>
        protected override OYZ WE(OYZ command) {
            int com = getType(command);
            HiveScriptRule[] filtrop = this.FilterRules(com, command);
            // The rules were chosen once, against the original command, so all of them run even
            // after an earlier one rewrites it. If two MapTable rules match, each builds a new
            // OxG, and the last one's target is the one that remains.
            foreach (HiveScriptRule rule in filtrop) {
                command = rule.Process(command);
            }
            OYZ retval = base.WE(command);
            return retval;
        }

        private HiveScriptRule[] FilterRules(int type, OYZ command) {
            OGI<HiveScriptRule> filter = new OGI<HiveScriptRule>();
            int size = this.rules.fU();

            // When the command has no bR(), every rule is checked with null catalog, schema and
            // table, so only the connection and the kind can decide the match.
            FBO table = ayd.Xq(command.bR() == null ? null : command.bR().u());
            for (int i = 0; i < size; i++) {
                HiveScriptRule rule = this.rules.US(i);
                if ((table == null && rule.CheckTable(type, null, null, null, command.C()))
                     || (table != null && rule.CheckTable(type, table.e(), table.j(), table.u(), command.C()))) {
                    filter.Add(rule);
                }
            }
            // An empty filter yields an empty array, and WE then passes the command through
            // unchanged.
            return filter.h(typeof(HiveScriptRule));
        }

        /// <summary>
        /// Membership in ayd.bX() is tested first and wins over the ayc checks. Any ayc value not
        /// listed gives 0, which no AcceptTableRule accepts.
        /// </summary>
        private int getType(OYZ command) {
            int type = 0;
            if (ayd.bX().IndexOf(command) > -1) {
                type = 1;
            } else if (ayc == ONL.RPC) {
                type = 3;
            } else if (ayc == ONL.CallableStatement) {
                type = 6;
            } else if (ayc == ONL.Metadata) {
                type = 5;
            } else if (ayc == ONL.NativeMetadata) {
                type = 4;
            }
            return type;
        }

        #region internal classes
        internal sealed class AcceptTableRule : HiveScriptRule {
            private string catalog;
            private string schema;
            private string table;
            private string connection;

            public AcceptTableRule(string catalog, string schema, string table, string connection) {
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.connection = connection;
            }

            protected internal override OYZ Process(OYZ command) {
                // Only OxG commands that are not FBR and whose k() is false are rebuilt; every
                // other command is returned as it came.
                if (command is OxG && !(command is FBR) && !command.k()) {
                    command = new OxG(command.bR(), command.C(), command.C(), command.bO());
                }
                return command;
            }

            protected internal override bool CheckTable(int type, string catalog, string schema, string table, string connection) {
                // A null field acts as a wildcard. For example, a rule with catalog "c" and
                // everything else null accepts any kind-1 command whose catalog jF.on matches "c".
                // Any kind other than 1 rejects the rule whatever the names.
                bool notvalid = type != 1
                    || this.catalog != null && !jF.on(catalog, this.catalog)
                    || this.schema != null && !jF.on(schema, this.schema)
                    || this.table != null && !jF.on(table, this.table)
                    || this.connection != null && !jF.on(connection, this.connection);
                return !notvalid;
            }
        }

        internal sealed class MapTableRule : HiveScriptRule {
            private string catalog;
            private string schema;
            private string table;
            private string connection;
            private string target;

            public MapTableRule(string catalog, string schema, string table, string connection, string target) {
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.connection = connection;
                this.target = target;
            }

            protected internal override bool CheckTable(int type, string catalog, string schema, string table, string connection) {
                // Unlike AcceptTableRule, the kind is ignored here. The connection is always
                // compared, even when this.connection is null, so it has no wildcard role.
                bool notvalid = (this.catalog != null && !jF.on(catalog, this.catalog))
                    || (this.schema != null && !jF.on(schema, this.schema))
                    || (this.table != null && !jF.on(table, this.table))
                    || !jF.on(connection, this.connection);
                return !notvalid;
            }

            protected internal override OYZ Process(OYZ command) {
                // k() decides which OxG constructor is used: when it is true, the command's L() is
                // carried into the rebuilt command along with the new target.
                if (command is OxG && !(command is FBR)) {
                    if (command.k()) {
                        command = new OxG(command.bR(), this.target, command.L(), command.bO());
                    } else {
                        command = new OxG(command.bR(), this.target, command.bO());
                    }
                }

                return command;
            }
        }
        #endregion
    }

    /// <summary>
    /// Base for table rules. CheckTable decides whether a rule applies to a command's kind, table
    /// parts and connection, and Process returns the command to pass to the next rule, either a new
    /// one or the same instance.
    /// </summary>
    internal abstract class HiveScriptRule {
        protected HiveScriptRule() {
        }

        protected internal abstract OYZ Process(OYZ command);

        protected internal abstract bool CheckTable(int type, string catalog, string schema, string table, string connection);
    }
}
