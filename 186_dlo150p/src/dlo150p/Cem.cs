using System;

namespace dlo150p
{
	/// <summary>
	/// This command removes a variable or an attribute
	/// </summary>
	internal sealed class Cem : Cot
	{
		// <rsb:unset item="item name"/>
		// <rsb:unset attr="item.attribute"/>						
		// <rsb:unset ns="rsbns:prefix"/>

		/// <summary>
		/// The name of the attribute to be removed
		/// </summary>
		private CJa attrExpr = null;

		/// <summary>
		/// Current item to be removed
		/// </summary>
		internal Cat l = null;
		/// <summary>
		/// Name of the attribute to be removed
		/// </summary>
		internal string T = null;
		/// <summary>
		/// Item string, ojbect(name)
		/// </summary>
		private CJa itemExpr = null;
		/// <summary>
		/// The tag of this command
		/// </summary>
		private Cxe node;
		/// <summary>
		/// namespace command object
		/// </summary>
		private CJa nsExpr = null;

		/// <summary>
		/// Default constructor for the class
		/// </summary>
		/// <param name="pp">Tag where the next item object, also a command</param>
		public Cem(Cxe pp)
		{
			this.node = pp;
			int i = 0; 
			// Unlike rsb:set, names are compared through Cuo.S.
			ListEnumerator iterator = this.node.cpf.L();
			for (; iterator.jW(); i++)
			{
				Cxh attr = (Cxh)iterator.ji();
				string attrName = attr.r();
				string attrValue = attr.X();
						
				if (Cuo.S(attrName, "item"))
				{
					this.itemExpr = new CJa(attrValue, this.node);
				}				
				else if (Cuo.S(attrName, "attr"))
				{
					this.attrExpr = new CJa(attrValue, this.node);
				} 
				else if (Cuo.S(attrName, "ns"))
				{
					this.nsExpr = new CJa(attrValue, this.node);
				} 
				else 
				{
					throw new Cad("rsb:unset", "Unknown attribute \"" + attrName + "\".", this.node);
				}
			} 
		}

		public void jO(ChJ cxt)
		{
			cxt.D();

			// Fromconfig tag
			cxt.@is(this.node.B);

			int indx;

			// get the (root) item name
			// get an object reference, use default item if unspecified			
			if (this.itemExpr != null)
			{
				// strItem
				this.l = cxt.Vg(this.itemExpr.J(cxt));
			}
			else
			{
				// If strItem is not specified, get the default context.
				this.l = cxt.VD();	// current XML item
			}

			// get the attribute name
			if (this.attrExpr != null)
			{
				T = this.attrExpr.J(cxt);
				indx  = 0;	// used for automatic dependency removal

				// item is part of the attribute reference?
				if ((indx = T.IndexOf('.')) != -1)
				{
					// root item has been specified?
					// get the item by replacing the default
					this.l = cxt.Vg(Cuo.t(T, 0, indx));

					// get the actual attribute name
					T = Cuo.c(T, indx + 1);
				}
			}

			// get the namespace name
			if (this.nsExpr != null)
			{
				//Removes the namespace

				Cfo nsdef = new Cfo(this.nsExpr.J(cxt));

				// Always true for a new object, so the else branch does not run.
				if (nsdef != null)
				{
					if (this.l != null)
					{
						this.l.OE(nsdef.S, nsdef.t);	// remove the namespace on the current item object
					}
				}
				else
				{
					throw new Cad("rsb:unset", "Invalid namespace declaration: " + this.nsExpr.J(cxt), this.node);
				}
			}

			if (this.l != null)
			{
				// removed attribute
				if (T != null)
				{
					this.l.jT(T);	// from the current item
				}
					// remove the whole item
				else if (this.itemExpr != null)
				{
					//Determines whether the current item name starts with "_" , which means that the current item is system item
					if (this.itemExpr.J(cxt).StartsWith("_"))
					{
						throw new Cad("rsb:unset", "You cannot delete an item whose name start with _ :" + this.itemExpr.J(cxt), this.node);
					}
					cxt.D(this.itemExpr.J(cxt));
				}
			}
		}//End of the execute method

	}//End of rsb:unset command class
}//End of the namespace
