/*
 * Decides which parts of a query can be sent to the SData server. It builds a fresh
 * SDataQueryBuilder for the statement's table and command and tries the translation; any exception
 * means that part is not handled here.
 */
using System;


namespace DataProviderSettings {
    class SDataFilterProvider : QueryHandlerBase {
        /// <summary>
        /// Static per thread, so provider instances on one thread share the last built validator.
        /// </summary>
        [ThreadStatic]
        private static SDataQueryBuilder validator;

        /// <summary>
        /// A where clause containing OR clears ServerFilterable and is refused without being
        /// marked. A translation error marks the node unsupported for WHERE. Otherwise the base
        /// class decides. Building a new validator on each call keeps one check's state out of the
        /// next.
        /// </summary>
        protected internal override bool CanHandleRequest(EntityLink a) {
            try {
                this.ctorValidator();
                validator.AppendFilter(a, new StringBuffer(), false);
            } catch (Exception) {
                this.MarkUnsupported(a, ErrorCode.WHERE);
                return false;
            }
            if (!validator.ServerFilterable) {
                return false;
            }
            return base.CanHandleRequest(a);
        }

        /// <summary>
        /// The sort item argument is not inspected. The command's whole order by is translated, and
        /// any failure, such as a nested xPath, returns false.
        /// </summary>
        protected internal override bool TryBuildOrderBy(SortItem a) {
            bool ret = true;
            try {
                this.ctorValidator();
                validator.BuildOrderBy(this.Statement.GetCommandInfo().GetCommand());
            } catch (Exception) {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Column metadata is looked up by the command's table name, with null passed for the first
        /// two arguments.
        /// </summary>
        private void ctorValidator() {
            SageConnection conn = (SageConnection)this.Connection;
            ColumnSet odbcAppObject = conn.GetReferenceColumns(null, null, this.Statement.GetCommandInfo().GetCommand().GetTableName());
            SDataFilterProvider.validator = new SDataQueryBuilder(odbcAppObject, this.Statement.GetCommandInfo().GetCommand(), this.Statement.GetCommandInfo().GetActionType());
        }


    }
}
