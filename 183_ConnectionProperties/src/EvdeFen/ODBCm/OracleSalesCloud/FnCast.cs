/*
 * Filter models a comparison of a left and a right expression under a CIG operation, with optional
 * operator text for custom operators and an optional escape expression for LIKE. SubqueryFilter
 * reuses it with a CJS subselect wrapped as the right side. pr decides whether pB can evaluate the
 * comparison; pB then folds it into a boolean CmA of TRUE or FALSE, or returns CmA.D() when pr is
 * false. GetOperatorText maps an operation back to SQL text, while ParseOperation maps operator
 * text to an operation. Both pG copies build new filters that share the same child expression
 * objects.
 */
namespace EvdeFen.ODBCm.OracleSalesCloud
{
	using System;


	/// <summary>
	/// Represents a comparison between a left and a right expression
	/// </summary>
    class Filter : Cor
	{
		/// <summary>
		/// The comparison operation
		/// </summary>
		private readonly CIG operation;

		/// <summary>
		/// The left side of the comparison
		/// </summary>
		private readonly Cov left;

        /// <summary>
        /// The right side of the comparison; when it is null, only an EXISTS operation passes pr.
        /// </summary>
        private readonly Cov right;

        /// <summary>
        /// Operator text, set by the string-operator constructor for CUSTOM; it is null for the
        /// built-in constructors unless passed explicitly.
        /// </summary>
        private readonly string operatorText;

        /// <summary>
        /// Escape expression, set only by the three-expression constructor, which forces LIKE;
        /// every other constructor passes null.
        /// </summary>
        private readonly Cov escape;
		
		/// <summary>
		/// Constructs a comparison
		/// </summary>
		/// <param name="left">The left side of the comparison</param>
		/// <param name="operation">The comparison operation</param>
		/// <param name="source">Operator text of a custom operation</param>
		/// <param name="right">The right side of the comparison</param>
		/// <param name="escape">Escape expression of a LIKE comparison</param>
        public Filter(Cov left, CIG operation, string source, Cov right, Cov escape)
        {
            this.left = left;
            this.operation = operation;
            this.operatorText = source;
            this.right = right;
            this.escape = escape;
        }

        public Filter(Cov left, CIG operation, Cov right)
            : this(left, operation, null, right)
        {
        }

        /// <summary>
        /// A string operator always becomes CIG.CUSTOM: Filter(a, "~", b) stores operation CUSTOM
        /// and operatorText "~", without running ParseOperation.
        /// </summary>
        public Filter(Cov left, string operation, Cov right)
            : this(left, CIG.CUSTOM, operation, right)
        {
        }

        public Filter(Cov left, CIG operation, string source, Cov right)
            : this(left, operation, source, right, null)
        {
        }

        public Filter(Cov left, Cov right, Cov escape)
            : this(left, CIG.LIKE, null, right, escape)
        {
        }

		/// <returns> always true </returns>
        public override bool ET() { return true;}

		/// <summary>
		/// Does nothing
		/// </summary>
		public override void EQ(){ }
		
		/// <returns> true if both sides can be evaluated, or an EXISTS without both sides</returns>
		public override bool pr()
		{
			// A missing side blocks evaluation except for EXISTS, so Filter(x, EXISTS, null)
			// reports true here.
			if (left == null || this.right == null)
			{
				if (CIG.EXISTS == this.operation)
					return true;

				return false;
			}

            // Both sides must themselves report pr true before pB will compute anything.
            if (left.pr() && this.right.pr())
				return true;
			else
				return false;
		}
		
		/// <summary>
		/// Evaluates the comparison
		/// </summary>
		public override CmA pB()
		{
			if (pr())
			{
                int lval = 0;
                int rval = 0;

                // ZERO holds TRUE and ONE holds FALSE; every branch below returns one of them, and
                // a satisfied comparison yields ZERO.
                CmA ZERO = new CmA(Cmd.BOOLEAN, "TRUE");
                CmA ONE = new CmA(Cmd.BOOLEAN, "FALSE");

                // EXISTS always evaluates to FALSE here, even when pr is true.
                if (CIG.EXISTS == this.operation)
                {
                    return ONE;
                }

                if (CIG.IS_NULL == operation || CIG.NOT_NULL == operation)
				{

					try
					{

                        // For IS NULL and IS NOT NULL, the type of the right side's value picks
                        // the test: a NULL right side compares left.pB().Y() against null, a
                        // BOOLEAN right side uses left.pB().e(false), and any other type or any
                        // exception gives FALSE.
                        CmA value = right.pB();

						switch (value.O())
						{
							case Cmd.NULL:                            
								object dataVal = left.pB().Y();
								if (CIG.NOT_NULL == operation)
								{
									return dataVal != null ? ZERO : ONE;
								}
								else
								{                                    
									return dataVal == null ? ZERO : ONE;
								}

							case Cmd.BOOLEAN:                               
								// With a boolean right side, IS_NULL yields TRUE when e(false) on
								// the left is true, and NOT_NULL yields TRUE when it is false.
								bool val = left.pB().e(false);
								if (CIG.NOT_NULL == operation)
								{
									return !val ? ZERO : ONE;
								}
								else
								{
									return val ? ZERO : ONE;
								}
						}

						return ONE;
					}
					catch (Exception)
					{
						return ONE;
					}
				}
				else
				{
					try
					{
						// Both sides go through D(0) into ints; an exception from either gives
						// FALSE before any comparison is made.
						lval = left.pB().D(0);
						rval = right.pB().D(0);
					}
					catch (Exception)
					{
						return ONE;
					}

					// Example: lval 3, rval 5 gives TRUE for LESS_THAN, LESS_EQUAL and NOT_EQUAL,
					// and FALSE for EQUAL, GREATER_THAN and GREATER_EQUAL.
					if (this.operation == CIG.EQUAL)
					{
						return (lval == rval) ? ZERO : ONE;
					}
					else if (this.operation == CIG.GREATER_EQUAL)
					{
						return (lval >= rval) ? ZERO : ONE;
					}
					else if (this.operation == CIG.GREATER_THAN)
					{
						return (lval > rval) ? ZERO : ONE;
					}
					else if(this.operation == CIG.LESS_EQUAL)
					{
						return (lval <= rval) ? ZERO : ONE;
					}
					else if (this.operation == CIG.LESS_THAN)
					{
						return (lval < rval) ? ZERO : ONE;
					}
					else if (this.operation == CIG.NOT_EQUAL)
					{
						return (lval != rval) ? ZERO : ONE;
					}
					else
					{
						// Any other operation, such as LIKE, IN or CUSTOM, evaluates to FALSE
						// here.
						return ONE;
					}
				}
			}
			else
				return CmA.D();
		}
		
		/// <summary>
		/// Accepts the visitor
		/// </summary>
		public override void pX(WZ visitor) { visitor.@is(this);}

		/// <returns>The left side of the comparison</returns>
        public Cov GetLeft()
		{
			return this.left;
		}

        public Cov GetRight()
		{
			return this.right;
		}
		
		public bool IsLeftLiteral(){
			return CmG.A(left);
		}
		
		public bool IsRightLiteral(){
			return CmG.A(right);
		}

        /// <summary>
        /// A Con is checked first and gives its D(); otherwise, if CmG.A accepts the left side, it
        /// is cast to Cmp for its D(); in every other case the result is null.
        /// </summary>
        public string GetLeftName()
        {
            if (left is Con)
            {
                return ((Con)left).D();
            }
            else if (CmG.A(left))
            {
                return ((Cmp)left).D();
            }

            return null;
        }

	    public CIG GetOperation() 		{			return this.operation;		}		

        public string GetCustomOperator()
        {
            return operatorText;
        }
        
        public Cov GetEscape() {
            return escape;
        }

        /// <summary>
        /// IS_NULL and NOT_NULL give only "IS" and "IS NOT", without a NULL keyword; EXISTS gives
        /// "FALSE"; CUSTOM gives the stored operatorText; any unmatched operation gives null.
        /// </summary>
        public string GetOperatorText()
        {
            if (CIG.EQUAL == operation)
            {
                return "=";
            }
            else if (CIG.GREATER_EQUAL == operation)
            {
                return ">=";
            }
            else if (CIG.GREATER_THAN == operation)
            {
                return ">";
            }
            else if (CIG.LESS_EQUAL == operation)
            {
                return "<=";
            }
            else if (CIG.LESS_THAN == operation)
            {
                return "<";
            }
            else if (CIG.NOT_EQUAL == operation)
            {
                return "!=";
            }
            else if (CIG.LIKE == operation)
            {
                return "LIKE";
            }
            else if (CIG.NOT_NULL == operation)
            {
                return "IS NOT";
            }
            else if (CIG.IS_NULL == operation)
            {
                return "IS";
            }
            else if (CIG.EXISTS == operation)
            {
                return "FALSE";
            }
            else if (CIG.IN == operation)
            {
                return "IN";
            }
            else if (CIG.NOT_IN == operation)
            {
                return "NOT IN";
            }
            else if (CIG.CUSTOM == operation)
            {
                return this.operatorText;
            }
            else if (CIG.CONTAINS == operation)
            {
                return "CONTAINS";
            }

            return null;
        }

        /// <summary>
        /// The copy shares the same left, right and escape objects with the original rather than
        /// cloning them.
        /// </summary>
        public override object pG()
        {
            Filter filterCopy = new Filter(left, operation, this.operatorText, right, escape);
            return filterCopy;
        }

        /// <summary>
        /// "!=" and "&lt;&gt;" both map to NOT_EQUAL, and "&lt;=&gt;" maps to EQUAL; CONTAINS is
        /// tested through WI.FC; every other text, including "LIKE", gives NONE.
        /// </summary>
        public static CIG ParseOperation(string operation)
        {
            if ("=".Equals(operation))
            {
                return CIG.EQUAL;
            }
            else if (">".Equals(operation))
            {
                return CIG.GREATER_THAN;
            }
            else if (">=".Equals(operation))
            {
                return CIG.GREATER_EQUAL;
            }
            else if ("<".Equals(operation))
            {
                return CIG.LESS_THAN;
            }
            else if ("<=".Equals(operation))
            {
                return CIG.LESS_EQUAL;
            }
            else if ("=".Equals(operation))
            {
                return CIG.EQUAL;
            }
            else if ("!=".Equals(operation))
            {
                return CIG.NOT_EQUAL;
            }
            else if ("<>".Equals(operation))
            {
                return CIG.NOT_EQUAL;
            }
            else if ("<=>".Equals(operation))
            {
                return CIG.EQUAL;
            }
            else if (WI.FC("CONTAINS", operation))
            {
                return CIG.CONTAINS;
            }

            return CIG.NONE;
        }

    }


    /// <summary>
    /// A comparison between left side and a subquery on the right (IN, NOT IN, &lt;, &gt; ...)
    /// </summary>
    sealed class SubqueryFilter : Filter
    {
		private readonly bool part;
		private readonly CJS subSelect;

		/// <summary>
		/// The subselect is stored as is and also wrapped in a CmU as the right side, so GetRight
		/// returns the wrapper while GetSubSelect returns the CJS. Because pr is false, the
		/// inherited pB always returns CmA.D().
		/// </summary>
		public SubqueryFilter(Cov left, CJS subSelect, bool part,  CIG operation):base(left, operation, new CmU(subSelect))
		{
			this.subSelect = subSelect;
			this.part = part;
		}

		/// <returns> always false. Subquery shouldn't be scanned for tableNames</returns>
		public override bool pr() { return false;}
        public override bool ET() { return true;}

		/// <summary>
		/// Does nothing
		/// </summary>
        public override void EQ() { }

		/// <summary>
		/// Accepts the visitor
		/// </summary>
		public override void pX(WZ visitor) { visitor.@is(this);}
		
		/// <returns> The subselect inside the comparison operator</returns>
        public CJS GetSubSelect()
		{
			return this.subSelect;
		}

        public bool IsPart()
        {
            return this.part;
        }

        public override object pG()
        {
            // The copy reuses the same subselect object, and through the base constructor chain
            // its escape is null again.
            SubqueryFilter filterCopy = new SubqueryFilter(GetLeft(), GetSubSelect(), IsPart(), GetOperation());
            return filterCopy;
        }

    }
}
