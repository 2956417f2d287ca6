/*
 * Base for query statements that carry WHERE, HAVING and LIMIT expressions plus a distinct flag.
 * Subclasses must supply the result column list. The virtual members default to no distinct or
 * ORDER BY support and to empty join and group-by lists, so subclasses override them to report
 * real clauses. EvaluateWhere and EvaluateHaving reduce the stored expressions to an int, and
 * CopyFrom deep-clones all three expressions for use by Clone.
 */
using System;
namespace QueryEngine
{
    internal abstract class IQueryTarget : ISqlExpression
    {
        protected SqlExpression havingExpression;

        protected SqlExpression whereExpression;

        // The optional limit clause.
        protected SqlExpression limitExpression;

        public abstract void SetResultColumns(ExpressionList<IOrderItem> columns);

        public abstract ExpressionList<IOrderItem> GetResultColumns();

        protected IQueryTarget(IQueryTranslator b)
            : base(b)
        {
        }

        public virtual bool SupportsDistinct()
        {
            bool b = false;
            return b;
        }

        public virtual void ApplyDistinct(bool b)
        {
        }

        /// <summary>
        /// A new empty list is returned on each call, so adding to it does not change this object.
        /// </summary>
        public virtual ExpressionList<AliasRef> GetJoins()
        {
            var bintLists = new ExpressionList<AliasRef>();
            return bintLists;
        }

        public virtual ExpressionList<SqlExpression> GetGroupBy()
        {
            var bintLists = new ExpressionList<SqlExpression>();
            return bintLists;
        }

        public virtual bool SupportsOrderBy()
        {
            bool b = false;
            return b;
        }

        protected bool distinctFlag = false;
        public void SetDistinctFlag(bool b)
        {
            this.distinctFlag = b;
        }

        /// <summary>
        /// Returns the distinct flag set by SetDistinctFlag or copied by CopyFrom.
        /// </summary>
        public bool GetNames()
        {
            bool b = this.distinctFlag;
            return b;
        }

        public void SetWhereExpression(SqlExpression b)
        {
            this.whereExpression = b;
        }

        public SqlExpression GetWhereExpression()
        {
            SqlExpression b = this.whereExpression;
            return b;
        }

        public void SetHavingExpression(SqlExpression b)
        {
            this.havingExpression = b;
        }

        public SqlExpression GetHavingExpression()
        {
            SqlExpression b = this.havingExpression;
            return b;
        }

        // Returns the number represented by the where expression.
        public int EvaluateWhere()
        {
            // Returns -1 when no WHERE expression is set or when evaluation throws; -1 is also the
            // argument passed to GetInt.
            int a = -1;
            int b = a;
            try
            {
                if (GetWhereExpression() != null)
                {
                    b = GetWhereExpression().Evaluate().GetInt(a);
                }
            }
            catch (Exception)
            {
            }
            return b;
        }

        // Returns the number represented by the having expression.
        public int EvaluateHaving()
        {
            int a = -1;
            int b = a;
            try
            {
                // Same scheme as EvaluateWhere, but it reads the field directly instead of going
                // through a getter.
                if (this.havingExpression != null)
                {
                    b = this.havingExpression.Evaluate().GetInt(a);
                }
            }
            catch (Exception)
            {
            }
            return b;
        }

        public bool HasTableSource()
        {
            bool b = ParameterKind.l(GetColumns());
            return b;
        }

        protected override void CopyFrom(ISqlExpression b)
        {
            base.CopyFrom(b);
            IQueryTarget c = (IQueryTarget)b;
            // Each expression is cloned when present, so the copy and the source share none of
            // these three objects; the distinct flag is copied as a plain value.
            this.havingExpression = ((c.havingExpression == null) ? (null) : ((SqlExpression)c.havingExpression.Clone()));
            this.whereExpression = ((c.whereExpression == null) ? (null) : ((SqlExpression)c.whereExpression.Clone()));
            this.limitExpression = ((c.limitExpression == null) ? (null) : ((SqlExpression)c.limitExpression.Clone()));
            this.distinctFlag = c.distinctFlag;
        }
    }
}
