namespace EvdeFen.ODBCm.OracleSalesCloud
{
    /// <summary>
    /// Represents a NOT operator
    /// </summary>

    sealed class NotExpr:Cor
	{
		/// <summary>
		/// Expression to append NOT on
		/// </summary>
		private readonly Cov expr;
		
		/// <summary>
		/// Constructs a NOT operation
		/// </summary>
		/// <param name="expr">Expression to append NOT on</param>
		public NotExpr(Cov expr)
		{
			this.expr = expr;
		}

        /// <returns> always true </returns>
        public override bool ET() { return true;}
		
		/// <summary>
		/// Passes the call on to the inner expression
		/// </summary>
        public override void EQ() { 
		    Cor internalCOR;
		    // Only a Cor inner expression receives the call; other expressions are skipped.
		    if ((this.expr as Cor) != null)
	    	{
			    internalCOR = (Cor) this.expr;
		    	internalCOR.EQ();
		    }
	    }
		
		/// <returns> the result of the not expression </returns>
		public override bool pr()
		{
			return expr.pr();
		}
		
		/// <summary>
		/// Returns the negated boolean value of the inner expression.
		/// </summary>
		public override CmA pB()
		{
            // A non-evaluable or non-boolean inner value yields the default from CmA.D(), so NOT
            // never turns an unknown value into TRUE or FALSE.
            if (expr.pr())
            {
                CmA exprObject = expr.pB();
                if (Cmd.BOOLEAN == exprObject.O())
                {
                    if (exprObject.e(false))
                    {
                        return new CmA(Cmd.BOOLEAN, "FALSE");
                    }
                    else
                    {
                        return new CmA(Cmd.BOOLEAN, "TRUE");
                    }
                }
            }
            return CmA.D();
		}
		
		/// <summary>
		/// Accepts the visitor
		/// </summary>
		public override void pX(WZ visitor) { visitor.@is(this);}

        /// <returns>The expression to append NOT on</returns>
        public Cov GetExpression()
		{
			return this.expr;
		}

        public override object pG()
		{
			Cov copy = GetExpression();
            if (copy is Cor)
			{
                // Only Cor inner expressions are copied deeply; any other expression is shared
                // with the copy.
                copy = (Cov)((Cor)copy).pG();
			}
			return new NotExpr(copy);
		}
	}
}
