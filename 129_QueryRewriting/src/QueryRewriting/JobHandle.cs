using System;
namespace QueryRewriting
{
    ///<summary>Generic SQL statement</summary>
    public abstract class JobHandle : TableStatement
    {
        ///<summary>First LIMIT expression (row count)</summary>
        protected Expression first;
        ///<summary>Second LIMIT expression (offset)</summary>
        protected Expression second;
        /// <summary>
        /// Unlike the LIMIT expressions, this one is cloned in CopyFrom, so a copy never shares it
        /// with its source.
        /// </summary>
        protected Expression joinTarget;
        ///<summary>LIMIT clause</summary>
        protected LimitClause limit;
        ///<summary>WHERE expression</summary>
        protected Expression where;
        ///<summary>Table alias</summary>
        protected Alias tableAlias;
        ///<summary>Distinct flag</summary>
        protected bool isDistinct = false;

        /// <summary>
        /// Aliased-column accessors that each concrete statement supplies.
        /// </summary>
        public abstract void SetColumns2(ItemList<AliasedExpression> columns);

        public abstract ItemList<AliasedExpression> GetColumns2();

        protected JobHandle(ConnectionOwner owner)
          : base(owner)
        {
        }

        ///<summary>Gets the value of the aggregate flag (default - false).</summary>
        public virtual bool IsAggregate()
        {
            return false;
        }

        ///<summary>Sets the value of the aggregate flag.</summary>
        public virtual void SetAggregate(bool aggregate)
        {
        }

        ///<summary>Gets the table references.</summary>
        public virtual ItemList<SqlJoin> GetTableRefs()
        {
            // These base defaults build a new empty list on every call, so items added to it are
            // lost. Subclasses that keep state override them.
            return new ItemList<SqlJoin>();
        }

        ///<summary>Gets the GROUP BY items.</summary>
        public virtual ItemList<Expression> GetGroupByItems()
        {
            return new ItemList<Expression>();
        }

        ///<summary>Get parser flag.</summary>
        public virtual bool IsTopLevel()
        {
            return false;
        }

        ///<summary>Sets the distinct flag</summary>
        public void SetDistinct(bool distinct)
        {
            isDistinct = distinct;
        }

        ///<summary>Gets the distinct flag</summary>
        public bool GetTableName()
        {
            return isDistinct;
        }

        ///<summary>Sets the second LIMIT expression</summary>
        public void SetSecond(Expression expression)
        {
            this.second = expression;
        }

        ///<summary>Gets the second LIMIT expression</summary>
        public Expression GetSecond()
        {
            return second;
        }

        ///<summary>Sets the first LIMIT expression</summary>
        public void SetFirst(Expression expression)
        {
            first = expression;
        }

        ///<summary>Gets the first LIMIT expression</summary>
        public Expression GetFirst()
        {
            return first;
        }

        ///<summary>Sets the WHERE expression</summary>
        public void SetWhere(Expression expression)
        {
            where = expression;
        }

        ///<summary>Gets the WHERE expression</summary>
        public Expression GetWhere()
        {
            return where;
        }

        ///<summary>
        /// Get LIMIT offset value
        /// 
        /// LIMIT [offset,] count
        /// </summary>
        public int GetSecondOrdinal()
        {
            // -1 is returned when no offset is set or when V() throws. Callers must treat -1 as
            // absent.
            int ordinal = -1;
            if (this.second != null)
            {
                try
                {
                    return this.second.GetDataType().V(ordinal);
                }
                catch (Exception)
                {
                    // not a numeric constant
                }
            }
            return ordinal;
        }

        ///<summary>Get LIMIT rows count value</summary>
        public int GetFirstOrdinal()
        {
            // Same -1 convention as GetSecondOrdinal, applied to the row count.
            int ordinal = -1;
            if (first != null)
            {
                try
                {
                    return first.GetDataType().V(ordinal);
                }
                catch (Exception)
                {
                    // no numeric constant for a count
                }
            }
            return ordinal;
        }

        ///<summary>Gets the LIMIT clause</summary>
        public LimitClause GetLimit()
        {
            return limit;
        }

        ///<summary>Sets the LIMIT clause</summary>
        public void SetLimit(LimitClause limitClause)
        {
            limit = limitClause;
        }

        ///<summary>Checks the column list of the statement</summary>
        public bool IsEmpty()
        {
            // Tests the list from GetColumns, not the aliased columns2 list.
            bool empty = Types.m(GetColumns());
            return empty;
        }

        /// <summary>
        /// Sets the table alias
        /// </summary>
        public void SetAlias(Alias alias)
        {
            tableAlias = alias;
        }

        /// <summary>
        /// Gets the table alias
        /// </summary>
        public Alias GetAlias()
        {
            return tableAlias;
        }

        ///<summary>copy fields</summary>
        protected override void CopyFrom(TableStatement source)
        {
            base.CopyFrom(source);
            JobHandle other = (JobHandle)source;
            // first, second and limit are assigned by reference, so the copy and the source share
            // those objects.
            first = other.first;
            this.second = other.second;
            this.joinTarget = (other.joinTarget == null) ? null : (Expression)other.joinTarget.Clone();
            isDistinct = other.isDistinct;
            limit = other.limit;
            where = other.where;
            tableAlias = other.tableAlias;
        }
    }
}
