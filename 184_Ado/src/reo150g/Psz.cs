/*
 * Builds a condition handler from an element's attributes and, when a 'value' expression is given,
 * runs the test itself instead of through the base class. The constructor reads 'attr', 'item',
 * 'action' and 'value' and rejects any other name. It requires at least one of 'value' and 'attr',
 * and does not allow both.
 */
using System;

namespace reo150g
{
	internal sealed class Psz:PsW
	{
		private Pst valueExpression=null;

		public Psz(Poo element)
		{
			this.y=element;
			this.b=null;

			PtY attributes=this.y.n.s();
			while(attributes.Ic())
			{
				PoD attribute=(PoD)attributes.Iy();
				String name=attribute.A();
				String value=attribute.C();
				
				if(Prv.G(name,"attr"))
				{
					this.m=new Pst(value,this.y);
				}
				else if(Prv.G(name,"item"))
				{
					this.bpu=new Pst(value,this.y);
				}
				else if(Prv.G(name,"action"))
				{
					this.bpt=value;
				}
				else if (Prv.G(name, "value"))
				{
					this.valueExpression = new Pst(value, this.y);
				}
				else
				{
					throw new PFq("rsb:check","Unknown attribute "+name+".",this.y);
				}
			}
			this.bpv="hasvalue";

			if(this.m==null&&this.valueExpression==null)
			{
				throw new PFq("rsb:check","Attribute 'attr' or 'value' must be specified for rsb:check.",this.y);
			}
			if ((this.valueExpression != null) && (this.m != null || this.a != null))
			{
				throw new PFq("rsb:check", "If 'value' is specified 'attr' may not be specfied in rsb:check.", this.y);
			}
		}

		public override void IE(Pxr context)
		{
			if(this.valueExpression==null)
			{
				base.IE(context);
			}
			else
			{
				// Any result other than empty or 'false' counts as true, so a result such as '0'
				// or 'no' still runs the children.
				String result=this.valueExpression.o(context);
				if ((!result.Equals("")) && !Prv.G(result, "false"))
				{
					Ptl children = this.y.w();
					PtY iterator = children.s();
					while (iterator.Ic())
					{
						Poo child = (Poo)iterator.Iy();
						// A child without a handler is skipped.
						PNa handler=(PNa)child.I;
						if(handler!=null)
						{
							handler.IE(context);
						}
					}
				}
				else if (this.b != null)
				{
					this.b.IE(context);
				}
			}
		}
	}
}
