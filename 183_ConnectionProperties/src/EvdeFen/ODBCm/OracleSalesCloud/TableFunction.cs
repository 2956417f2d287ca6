namespace EvdeFen.ODBCm.OracleSalesCloud
{
    using System;
    
    /// <summary>
    /// Represents a table function call
    /// </summary>
    sealed class TableFunction:Con, CIl
	{
		/// <summary>
		/// List of expressions comprising the table function
		/// </summary>
		private readonly Cod<Cov> arguments;
        
	    /// <summary>
	    /// True if the target name was given explicitly
	    /// </summary>
		private readonly bool explicitName;
		
		/// <summary>
		/// Constructs a function call whose target name is built from its arguments
		/// </summary>
		/// <param name="val">function name</param>
		/// <param name="expressions">arguments</param>
		public TableFunction(String val, Cod<Cov> expressions):this(val, TableFunction.BuildName(val, expressions), expressions, false){}
		
        /// <summary>
        /// Uses the given target name and marks it as explicit.
        /// </summary>
        public TableFunction(String val, String source, Cod<Cov> expressions):this(val, source, expressions, true){}
		
		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="source">source path</param>
		/// <param name="target">target path</param>
		private TableFunction(String source, String target, Cod<Cov> expressions, bool explicitName):base(source, target)
		{
			this.arguments = expressions;
			this.explicitName = explicitName;
		}

        /// <returns> true if the given name matches this function's name</returns>
		public override bool Equals(String val)
		{
            return (WI.pm(val)) ? false : ECB.U(val, D());
		}

        /// <returns>The arguments to the function call</returns>
        public Cod<Cov> GetArguments()
        {
            return arguments;
        }

        public override bool pr()
        {
            bool valid = true;
            // An argument that is null or not evaluable makes the whole call not evaluable; an
            // empty argument list counts as evaluable.
            CoQ<Cov> i = GetArguments().b();
            try
            {
                while (i.MoveNext())
                {
                    Cov expr = i.Current;
                    if (expr == null || !expr.pr())
                    {
                        valid = false;
                        break;
                    }
                }
            }
            finally
            {
                if (i != null)
                {
                    ((System.IDisposable)i).Dispose();
                }
            }

            return valid;            
        }

        public override CmA pB()
         {
            CoT query = U();
            
            // Evaluates to the text of the query's select statement, or the default value when
            // there is none.
            if (query != null && query.H != null)
            {
                Sp selectStmt = query.H;

                return new CmA(Cmd.STRING, selectStmt.@if(null) + "");

            }

            return CmA.D();
        }
		
		public override object pG()
		{
			// The copy shares the argument list and keeps the explicit-name flag.
			TableFunction n = new TableFunction(this.D(), this.t(), this.GetArguments(), this.EC());
			n.pz(this);
			return n;
        }
	
        /// <summary>
        /// True if the target name was given explicitly
        /// </summary>
        public override bool EC()
        {
            return explicitName;
        }

        /// <summary>
        /// Builds a name from the function name and the names of its arguments.
        /// </summary>
        /// <param name="val">function name</param>
        /// <param name="expressions">arguments</param>
        /// <returns>the built name</returns>
        private static String BuildName(String val, Cod<Cov> expressions)
        {
            ECv result = new ECv();

            // A null function name gives an empty built name, and the arguments are then ignored.
            if (val != null)
            {
                result.da(val);

                CoQ<Cov> i = expressions.b();
                try
                {
                    while (i.MoveNext())
                    {
                        Cov curr = i.Current;

                        // Nested functions add their own built names recursively, so f(a, g(b))
                        // gives f_a_g_b before sanitizing.
                        if (curr is TableFunction)
                        {
                            result.da("_" + BuildName(((TableFunction)curr).D(), ((TableFunction)curr).GetArguments()));
                        }
                        else if (curr is Con)
                        {
                            // Arguments that are neither functions nor Con add nothing to the
                            // name.
                            result.da("_" + Sanitize(((Con)curr).D()));
                        }
                    }
                }
                finally
                {
                    if (i != null)
                    {
                        ((System.IDisposable)i).Dispose();
                    }
                }
            }
            
            return result.ToString();
        }

        /// <summary>
        /// Converts the characters of an argument name for use in a built name.
        /// </summary>
        private static String Sanitize(String str)
        {
            String newStr = "";
            for (int i = 0; i < str.Length; i++)
            {
                // A character is converted when WI.pS accepts it or while WI.Aq holds for the text
                // built so far.
                if (WI.pS(str[i]) || WI.Aq(newStr))
                {
                    newStr += WI.py(str[i]);
                }
                else
                {
                    newStr += str[i];
                }
            }

            return newStr;
        }
    }
}
