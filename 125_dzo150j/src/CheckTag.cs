/*
 * Builds a check tag from a node's attributes, rejecting unknown ones and requiring 'attr' or
 * 'value'. Without 'value', execution goes to the base class. With 'value', the expression is
 * evaluated, and then either the handlers of the child nodes or the s member run.
 */
using System;

namespace dzo150j
{
	/// <summary>
	/// Summary description for Check.
	/// </summary>
	internal sealed class CheckTag: Glh
	{
		/// <summary>
		/// Holds the 'value' expression; when it is set, KY takes its own branch instead of the
		/// base one.
		/// </summary>
		private GlV equals = null;
		public CheckTag(GuX node)
		{
			this.y=node;
			this.s=null;
						
			//set attributes
			GaS e = y.cgh.N();
			for ( ; e.dg(); )
			{
				// get attribute element
				Guu attribute=(Guu)e.Oz();
				
				// get attribute name and value as string
				string att_name=((Guu)attribute).V();
				string att_value=((Guu)attribute).s();
					
				if (Gja.r(att_name, "attr"))
				{
					this.boo = new GlV (att_value,y);
				}
				else if (Gja.r(att_name, "item"))
				{
					this.Y = new GlV (att_value,y);
				}
				else if (Gja.r(att_name, "action"))
				{
					this.C = att_value;
				}
				else if (Gja.r(att_name, "value"))
				{
					this.equals = new GlV (att_value,y);
				}	
				else 
				{
					throw new GpO("rsb:check","Unknown attribute "+att_name+".",y);
				}
			}
			this.N = "hasvalue";
			
			// do check
			if (boo == null && equals == null)
			{
				throw new GpO("rsb:check","Attribute 'attr' or 'value' must be specified for rsb:check.",y);
			}
			
			// 'value' excludes 'attr' and also c, though the message names only 'attr'.
			if (equals != null && (boo != null || c != null))
			{
				throw new GpO("rsb:check","If 'value' is specified 'attr' may not be specfied in rsb:check.",y);
			}

		}
		public override void KY(GKa g)
		{
			if (equals==null)
			{
				base.KY(g);
			}
			else
			{
				string extracted = equals.j(g);
				// Any result other than an empty string or one that Gja.r matches with "false"
				// counts as true, so for example "yes" runs each child node's GRE handler.
				if (!extracted.Equals("") && !Gja.r(extracted, "false"))
				{
					GaS e = y.o().N();
					for ( ; e.dg(); )
					{
						GuX node = (GuX)e.Oz();
						GRE r= (GRE) node.cgk;
						if (r!=null)
						{
							r.KY(g);
						}
					}
				}
				else
				{
					if (this.s!=null)
					{
						this.s.KY(g);
					}
				}
			}

		}
	}
}
