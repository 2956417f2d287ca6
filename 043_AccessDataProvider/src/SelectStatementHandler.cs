/*
 * Checks that a parsed statement is one this provider handles, then extracts its select list and
 * source. ValidateStatement and BuildSelectColumns both read the statement from the CursorRequest
 * given to the constructor, so the parameterless constructor leaves them without a query. The
 * IQueryInfo members return fixed values: iO gives the handler itself, rM gives 1, and rl, rJ, rQ
 * and rn give null.
 */
using System;
using System.Collections.Generic;

namespace AccessDataProvider
{
    internal class SelectStatementHandler : mrl, IQueryInfo
    {
        private CursorRequest mQuery;

        public SelectStatementHandler()
        {
        }

        protected internal override IQueryInfo iO(IStatementSource oEscaper)
        {
            IQueryInfo ret_ = this;
            return ret_;
        }

        public mWv rM()
        {
            mWv r_ = (mWv) 1;
            return r_;
        }

        public CursorRequest rl()
        {
            CursorRequest r_ = null;
            return r_;
        }

        public SelectStatementHandler(CursorRequest query)
        {
            mQuery = query;
        }

        public void ValidateStatement()
        {
            var statement_ = mQuery.V().e();
            // Besides SELECT, the INSERT, UPDATE, DELETE, CREATE TABLE and DROP TABLE statement
            // types are accepted; anything else throws before the join and JM() checks run.
            if (!(statement_ is SelectStatement || statement_ is InsertStatement || statement_ is UpdateStatement ||
                  statement_ is DeleteStatement || statement_ is CreateTableStatement || statement_ is DropTableStatement))
                throw new Exception("Only SELECT and simple UPDATE, INSERT, DELETE statements are supported");

            if (statement_.JD())
                throw new Exception("Joins are not supported");

            // A SELECT whose JM() list has any entries is rejected.
            if ((statement_ is SelectStatement) && ((SelectStatement) statement_).JM() != null &&
                ((SelectStatement) statement_).JM().Y() > 0)
                throw new Exception("Not supported SELECT statement");
        }

        /// <summary>
        /// For each select item, in select-list order, this appends an [A(), N()] pair to columns
        /// and the JC() expression to dataTypes. It then returns the statement's Y() text.
        /// </summary>
        public string BuildSelectColumns(ResultList<string[]> columns, ResultList<IExpression> dataTypes)
        {
            var statement_ = mQuery.V().e();

            IList<IValueRow> selectList_ = statement_.lZ();

            // A new list is created only when the caller passes none, so the data types added below
            // reach the caller's list along with the columns.
            if (dataTypes == null)
                dataTypes = new ResultList<IExpression>();

            foreach (var selectItem_ in selectList_)
            {
                columns.Add(new[] {selectItem_.A(), selectItem_.N()});
                dataTypes.Add(selectItem_.JC());
            }

            var fromClause_ = statement_.Y();

            return fromClause_;
        }

        public ResultList<object> rJ()
        {
            ResultList<object> r_ = null;
            return r_;
        }

        public CodeMap<mWN, ResultList<object>> rQ()
        {
            CodeMap<mWN, ResultList<object>> r_ = null;
            return r_;
        }

        public CodeMap<object, object> rn()
        {
            CodeMap<object, object> r_ = null;
            return r_;
        }
    }
}
