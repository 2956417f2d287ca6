namespace EvdeFen.ODBCm.OracleSalesCloud
{
	/// <summary>
	/// Represents a join plus its dependant clauses
	/// </summary>
    sealed class Join : CIT
	{
		private readonly CIH joinType;
		private readonly CmI table;
		private readonly Cor condition;
		private readonly bool isUsing;
		private readonly bool outer;
	
		/// <summary>
		/// Construct a join clause, used in the from statement.
		/// </summary>
		/// <param name="type">Kind of join</param>
		/// <param name="right">The table being joined</param>
		/// <param name="on">Contains the filter for the join</param>
		/// <param name="use">True if the join condition is a USING clause</param>
		/// <param name="outer">'Outer join'</param>
		public Join(CIH type, CmI right, Cor on, bool use, bool outer)
		{
			this.joinType = type;
			this.table = right;
			this.condition = on;
			this.isUsing = use;
            // The outer flag only affects the rendered text of LEFT, RIGHT and FULL joins.
            this.outer = outer;
		}

        /// <summary>
		/// Construct a join clause, used in the from statement.
		/// </summary>
		/// <param name="type">Kind of join</param>
		/// <param name="right">The table being joined</param>
		/// <param name="on">Contains the filter for the join</param>
        public Join(CIH type, CmI right, Cor on)
            : this(type, right, on, false, false)
        {
        }

        public CIH GetJoinType() { return this.joinType; }
        /// <summary>
        /// LEFT, RIGHT and FULL add OUTER when the outer flag is set; a comma join renders as ","
        /// and an unknown type as an empty string.
        /// </summary>
        public string GetJoinText() { return joinType == CIH.LEFT ? (this.outer ? "LEFT OUTER JOIN" : "LEFT JOIN") : (joinType == CIH.RIGHT ? (this.outer ? "RIGHT OUTER JOIN" : "RIGHT JOIN") : (joinType == CIH.FULL ? (this.outer ? "FULL OUTER JOIN" : "FULL JOIN") : (joinType == CIH.INNER ? "INNER JOIN" : (joinType == CIH.CROSS ? "CROSS JOIN" : (joinType == CIH.NATURAL ? "NATURAL JOIN" : (joinType == CIH.COMMA ? "," : "")))))); }
        public CmI GetTable() { return this.table; }
        public Cor GetCondition() { return this.condition; }
        public bool IsUsing() { return this.isUsing; }
        public bool IsOuter() { return this.outer; }

        public object pG()
        {
            // The copy shares the table and the join condition.
            object n = new Join(this.joinType, this.table, this.condition, this.isUsing, this.outer);
            return n;
        }
    }
}
