/*
 * Implements rsb:case inside rsb:select. The value attribute holds the comparison expression, and
 * match picks exact (0), glob (1) or regex (2) comparison, kept in matchMode. The parent select
 * calls w to test its selected string, then jO to run this case's children in order.
 */
using System;
using System.Text.RegularExpressions;

namespace dlo150p
{
	sealed class Cex: Cot
	{
		private Regex pattern;
		private CJa valueExpr;

		private int matchMode;
		private Cxe element;

		public Cex(Cxe node)
		{
			element = node;
			this.matchMode = 0;
			ChG.S(element.t());
			if ( !element.t().S().Equals("rsb:select") )
			{
				throw new Cad("rsb:case", "rsb:case cannot be within " + element.t().S() + ".", element);
			}
			ListEnumerator attrs = element.cpf.L();
			while ( attrs.jW() )
			{
				Cxh attr = (Cxh) attrs.ji();
				String name = attr.r();
				String value = attr.X();
				// Attribute names are compared exactly here, so 'Value' is rejected as unknown.
				if ( name.Equals("value") )
				{
					this.valueExpr = new CJa(value, element);
				}
				else
				{
					if ( name.Equals("match") )
					{
						if ( value.Equals("exact") )
						{
							this.matchMode = 0;
						}
						else
						{
							if ( value.Equals("glob") )
							{
								this.matchMode = 1;
							}
							else
							{
								if ( value.Equals("regex") )
								{
									this.matchMode = 2;
								}
								else
								{
									throw new Cad("rsb:case", "The attribute match can only take the values exact, glob and regex.", element);
								}
							}
						}
					}
					else
					{
						throw new Cad("rsb:case", "Unknown attribute " + name + ".", element);
					}
				}
			}
			if ( this.valueExpr == null )
			{
				throw new Cad("rsb:case", "Attribute value must be specified.", element);
			}
			// When valueExpr.S() is false, the pattern is compiled once here from J(null).
			// Otherwise w builds it from the context on each call.
			if ( this.matchMode == 2 && !(this.valueExpr.S()) )
			{
				try
				{
					this.pattern = new Regex(this.valueExpr.J(null));
				}
				catch (CodedException ex)
				{
					throw new Cad("rsb:case", ex.m(), element);
				}
			}
		}

		public void jO(ChJ context)
		{
			context.D();
			context.@is(element.B);
			ObjectList children = element.w();
			ListEnumerator items = children.L();
			while ( items.jW() )
			{
				Cxe child = (Cxe) items.ji();
				Cot op = (Cot) child.N;
				if ( op != null )
				{
					op.jO(context);
				}
			}
		}

		/// <summary>
		/// Exact mode uses case-sensitive String.Equals, so 'A' does not match 'a'. Glob delegates
		/// to Cre.c. Regex uses an unanchored Match, so the pattern 'ab' accepts 'xaby'.
		/// </summary>
		public bool w(string value, ChJ context)
		{
			Match match = null;
			bool matched = false;
			int mode = this.matchMode;
			if ( mode != 0 )
			{
				if ( mode != 1 )
				{
					if ( mode != 2 )
					{
						matched = false;
					}
					else
					{
						if ( this.valueExpr.S() || this.pattern == null )
						{
							this.pattern = new Regex(this.valueExpr.J(context));
						}
						match = this.pattern.Match(value);
						matched = match.Success;
					}
				}
				else
				{
					matched = Cre.c(value, this.valueExpr.J(context));
				}
			}
			else
			{
				if ( value.Equals(this.valueExpr.J(context)) )
				{
					matched = true;
				}
				else
				{
					matched = false;
				}
			}
			return matched;
		}
	}
}
