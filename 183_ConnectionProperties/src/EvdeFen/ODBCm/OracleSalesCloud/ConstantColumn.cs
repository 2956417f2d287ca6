using System;



namespace EvdeFen.ODBCm.OracleSalesCloud
{
	/// <summary>
	/// Represents constant text in an SQL Expression
	/// </summary>
	sealed class ConstantColumn :Con, CIl
	{
		/// <summary>
		/// Expression
		/// </summary>
		private readonly Cmp expr;


		/// <summary>
		/// Constructs a constanct
		/// </summary>
		public ConstantColumn(Cmp expr):base(null, null)
		{
			// An unnamed constant passes null as both source and target name to the base.
			this.expr = expr;            
		}

        /// <summary>
		/// Constructs a named constant
		/// </summary>
		/// <param name="source">the name of the constant</param>
		/// <param name="expr">the constant expression</param>
		public ConstantColumn(String source, Cmp expr):base(source, source)
		{
			this.expr = expr;
		}

		public override Cov EL()
		{
			return expr;
		}

		public override object pG()
		{
			// The copy shares the constant expression and takes its base state from pz.
			ConstantColumn n = new ConstantColumn(t(), this.expr);
			n.pz(this);
			return n;
		}

		/// <summary>
		/// A constant never matches a name lookup.
		/// </summary>
		public override bool Equals(String val)
		{
			return false;
		}

        public override bool pr()
        {
            return expr != null;
        }


        public override CmA pB()
        {
            if (expr != null)
                return expr.pB();
            else
            {
                return CmA.D();
            }
            
        }

        public override bool EC()
        {
            // A constant counts as explicitly named only when built with a name.
            if (this.t() != null)
                return true;
            
            return false;
        }
        
    }
}
