/*
 * Implements rsb:select. It evaluates exactly one of a value or attr attribute to a string at run
 * time, then runs the body of every rsb:case child whose test accepts that string, in document
 * order. When no case ran, the rsb:default child recorded through jU runs instead. Construction
 * rejects unknown attributes and requires exactly one of value and attr.
 */
using System;

namespace dlo150p
{
	sealed class CeG: Cot, CaP
	{
		private Cer defaultCase = null;
		private Cxe element;
		private CJa valueExpr = null;
		private CJa attrExpr = null;

		public CeG(Cxe node)
		{
			element = node;
			ListEnumerator attrs = element.cpf.L();
			while ( attrs.jW() )
			{
				Cxh attr = (Cxh) attrs.ji();
				String name = attr.r();
				String value = attr.X();
				if ( Cuo.S(name, "value") )
				{
					this.valueExpr = new CJa(value, element);
				}
				else
				{
					if ( Cuo.S(name, "attr") )
					{
						attrExpr = new CJa(value, element);
					}
					else
					{
						throw new Cad("rsb:select", "Unknown attribute " + name + ".", element);
					}
				}
			}
			if ( this.valueExpr == null && attrExpr == null )
			{
				throw new Cad("rsb:select", "The parameter value OR attr must be specified for rsb:select.", element);
			}
			if ( this.valueExpr != null && attrExpr != null )
			{
				throw new Cad("rsb:select", "Both value OR attr cannot be specified for rsb:select.", element);
			}
		}

		public void jO(ChJ context)
		{
			Boolean caseRan = false;
			context.D();
			context.@is(element.B);
			String selected = null;
			if ( this.valueExpr != null )
			{
				selected = this.valueExpr.J(context);
			}
			else
			{
				// With attr, a name containing a dot is split at the first dot: the text before it
				// is passed to context.n to pick an item, and the rest names the attribute read
				// from that item. Without a dot, the attribute is read from context.Vg().
				String attrName = attrExpr.J(context);
				int dot = attrName.IndexOf('.');
				if ( dot != -1 )
				{
					Cat item = context.n(Cuo.t(attrName, 0, dot));
					selected = item.m(Cuo.c(attrName, dot + 1));
				}
				else
				{
					Cat current = context.Vg();
					selected = current.m(Cuo.c(attrName, dot + 1));
				}
			}
			// A Cax thrown during case matching or any body ends the whole select, including the
			// default, and is not passed on.
			try
			{
				// A null selection skips every case, so only the default can run.
				if ( selected != null )
				{
					ObjectList children = element.w();
					ListEnumerator items = children.L();
					// The loop does not stop at the first match, so each matching case runs.
					while ( items.jW() )
					{
						Cxe child = (Cxe) items.ji();
						if ( child.N is Cex )
						{
							Cex caseOp = (Cex) child.N;
							if ( caseOp.w(selected, context) == true )
							{
								// A Car thrown from a case body is absorbed. The finally block
								// still marks a case as run, so the default is skipped.
								try
								{
									caseOp.jO(context);
								}
								catch (Car)
								{
								}
								finally
								{
									caseRan = true;
								}
							}
						}
					}
				}
				if ( caseRan == false )
				{
					if ( this.defaultCase != null )
					{
						this.defaultCase.jO(context);
					}
				}
			}
			catch (Cax)
			{
			}
		}

		public void jU(Cxe node)
		{
			// Only Cer children are kept as the default, and a later one replaces an earlier one.
			if ( node.N is Cer )
			{
				element.L(node);
				this.defaultCase = (Cer) node.N;
			}
		}
	}
}
