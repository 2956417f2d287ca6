using System;

namespace dlo150p
{
	/// <summary>
	/// This command sets the value of a variable
	/// </summary>
	internal class Cei : Cot
	{
		// <rsb:set attr="attribute name" value="attribute value" />
		// <rsb:set item="item name" value="item value" />
		// <rsb:set attr="item.attribute" value="attribute value" />
		// <rsb:set item="item name" value="#[value expression]" />
		// <rsb:set item="item" ns="rsbns:prefix=url" />
		// <rsb:set ns="rsbns:prefix=url" />
		// <rsb:set item="item" copyfrom="item2" />

		/// <summary>
		/// The name of the attribute to set
		/// </summary>
		private CJa attrExpr = null;
		/// <summary>
		/// The item the value must be copied from
		/// </summary>
		private CJa copyFromExpr = null;
		/// <summary>
		/// The name of the item to set
		/// </summary>
		private CJa itemExpr = null;
		/// <summary>
		/// The namespace to set
		/// </summary>
		private CJa nsExpr = null;
		/// <summary>
		/// The tag of this command
		/// </summary>
		protected internal Cxe r;
		/// <summary>
		/// indicates the value
		/// </summary>
		protected internal CJa v = null;

		/// <summary>
		/// Default constructor for the class
		/// </summary>
		/// <param name="pp">Tag where the next item object (alse a command)</param>
		public Cei(Cxe pp)
		{
			// Keeps the tag so errors raised while parsing and running can point at it; the manual
			// constructor leaves it null.
			this.r = pp;
			string oValue = null;
			string aValue = null;
			string vValue = null;
			string nsValue = null;
			string cpValue = null;
			int i = 0; 
			ListEnumerator iterator = this.r.cpf.L();
			// Attribute names are matched case-sensitively and exactly; a repeated attribute
			// overwrites the earlier value, so the last one wins.
			for (; iterator.jW(); i++)
			{
				Cxh attr = (Cxh)iterator.ji();
				string attrName = attr.r();
				string attrValue = attr.X();
						
				if (attrName.Equals("item"))
				{
					oValue = attrValue;
				}
				else if (attrName.Equals("attr"))
				{
					aValue = attrValue;
				}
				else if (attrName.Equals("value"))
				{
					vValue = attrValue;
				}
				else if (attrName.Equals("ns"))
				{
					nsValue = attrValue;
				} else if (attrName.Equals("copyfrom"))
				{
					cpValue = attrValue;
				} else 
				{
					// Any attribute outside item, attr, value, ns and copyfrom fails when the tag
					// is built, not when it runs.
					throw new Cad(this.jU(), "Unknown attribute \"" + attrName + "\".", this.r);
				}
			} 

			// All five values go through one path so tag-built and hand-built commands keep the
			// same rules.
			this.SetParameters(oValue, aValue, vValue, nsValue, cpValue);
		}

		/// <summary>
		/// Constructor for the class that is created mannually
		/// </summary>
		/// <param name="oValue">The name of the item</param>
		/// <param name="aValue">The name of the attribute</param>
		/// <param name="vValue">The value of the attribute</param>
		/// <param name="nsValue">The namespace to declare</param>
		public Cei(string oValue, string aValue, string vValue, string nsValue, string cpValue)
		{
			// Used by rsb:setm to run one set per line; with no tag, errors and Mb have no node to
			// use.
			this.SetParameters(oValue, aValue, vValue, nsValue, cpValue);
		}

		/// <summary>
		/// Filles in the private att
		/// </summary>
		/// <param name="oValue">custom item</param>
		/// <param name="aValue">custom attribute</param>
		/// <param name="vValue">custom value</param>
		/// <param name="nsValue">custom namespace</param>
		private void SetParameters(string oValue, string aValue, string vValue, string nsValue, string cpValue)
		{
			if (oValue != null)
			{
				this.itemExpr = new CJa(oValue, this.r);
			}

			if (aValue != null)
			{
				this.attrExpr = new CJa(aValue, this.r);
			}

			if (vValue != null)
			{
				this.v = new CJa(vValue, this.r);
			}

			if (nsValue != null)
			{
				this.nsExpr = new CJa(nsValue, this.r);
			}

			if (cpValue != null)
			{
				this.copyFromExpr = new CJa(cpValue, this.r);
			}

			// Either item or attr must be given; a tag with only ns or only value is rejected.
			if (this.attrExpr == null && this.itemExpr == null)
			{
				throw new Cad(this.jU(), "The 'attr' or the 'item' parameter  must be specified.", this.r);
			}

			// copyfrom with attr is rejected because an item cannot be copied into a single
			// attribute.
			if (this.copyFromExpr != null && this.attrExpr != null)
			{
				throw new Cad(this.jU(), "You cannot copy an item into an attribute.", this.r);
			}
		}

		/// <summary>
		/// Executes the command
		/// </summary>
		/// <param name="cxt">The context where the command is going to be executed</param>
		public void jO(ChJ cxt)
		{
			// Runs before the tag's config reference is applied and the value is set.
			cxt.D();

			// Fromconfig tag
			cxt.@is(this.r.B);
			Cei.S(this, cxt);
		}

		/// <summary>
		/// Sets the value of a variable in a context
		/// </summary>
		/// <param name="cmt">the current command</param>
		/// <param name="cxt">The context where the variable will be set</param>
		public static void S(Cei cmt, ChJ cxt)
		{
			// Get the current item
			Cat cItem = null;
			if (cmt.itemExpr != null)
			{
				// With no item given, the current item from the context is used instead.
				cItem = cxt.n(cmt.itemExpr.J(cxt));
			}
			else
			{
				cItem = cxt.VD();
			}

			// Dynamic attr name
			string attrName = null;
			if (cmt.attrExpr != null)
			{
				attrName = cmt.attrExpr.J(cxt);
			}

			// Set the item attribute if attr is not null
			if (attrName != null)
			{
				// Value
				string itmAttrValue = cmt.Mb(cxt);

				// If attribute name contains a dot, it will instanciate the dependency item
				int indx = attrName.IndexOf('.');
				// The item may be named by the item parameter or by a dot in attr, not both;
				// item="a" with attr="b.c" fails.
				if (cmt.itemExpr != null && indx != -1)
				{
					string message = cmt.jU();
					throw new Cad(message, "You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is " + cmt.itemExpr.J(cxt) + " and attr parameter specified is " + attrName + ".", cmt.r);					
				}
				else
				if (indx != -1)
				{
					// Get the dependecy item
					Cat depItem = cxt.n(Cuo.t(attrName, 0, indx));
					// Splits at the first dot, so "a.b.c" sets attribute "b.c" on item "a".
					depItem.Ob(Cuo.c(attrName, indx + 1), itmAttrValue);														
				}
				else
				{
					cItem.Ob(attrName, itmAttrValue);
				}
			}

			// Alter the namespace registry if it has been specified
			if (cmt.nsExpr != null)
			{
				Cfo nsdef = new Cfo(cmt.nsExpr.J(cxt));

				// A new object is never null, so the else branch below cannot run.
				if (nsdef != null)
				{
					// Declares the namespace on the chosen item, whether or not an attribute was
					// also set.
					cItem.OM(nsdef.S, nsdef.t);	// declare the namespace on the current item object
				}
				else
				{
					throw new Cad(cmt.jU(), "Invalid namespace: " + cmt.nsExpr.J(cxt), cmt.r);
				}
			}

			if (cmt.copyFromExpr != null)
			{
				Cat cpitem = cxt.K(cmt.copyFromExpr.J(cxt));

				// A missing source item is an error rather than an empty copy.
				if (cpitem == null)
				{
					throw new Cad(cmt.jU(), "The item " + cmt.copyFromExpr.J(cxt) + " does not exist.", cmt.r);
				}

				// Copies the node into the current item's node
				cItem.Rz(cpitem, true);
			}
		}

		/// <summary>
		/// This method is going to make it easier to reuse codes from this class
		/// </summary>
		/// <returns>The current command name with "rsb:" defult namespace prefix</returns>
		protected internal virtual string jU()
		{
			// Subclasses override this so error messages show their own tag name.
			string cmdName = "rsb:set";
			return cmdName;
		}

		/// <summary>
		/// This method returns the value to set: the value attribute or the output of the tag's content
		/// </summary>
		/// <param name="cxt">Context where the content is going to be executed</param>
		/// <returns></returns>
		protected internal virtual string Mb(ChJ cxt)
		{
			string val = "";

			// With no value attribute, the tag's child commands run and their output becomes the
			// value.
			if (this.v == null && this.r != null)
			{
				// Execute the tag content and capture its output
				Col oldrwc = null;
				try
				{
					Cuy rwc = new Cuy();
					// The old output context is kept so finally can restore it even when a child
					// command throws.
					oldrwc = cxt.Vr();     // switch to char-data accepting context
					cxt.ig(rwc);         // send output to local (sb) output context
					ObjectList codeTree = this.r.w();	//Gets the nodes inside the tag
					ListEnumerator codeItr = codeTree.L();	//Iterator to acces each item inside the tag


					//This for iterates in each tag inside the tag
					for (; codeItr.jW(); )
					{

						// Executes the instruction (tag)
						Cxe codeNode = (Cxe)codeItr.ji();
						// Children with no command object, such as plain text nodes, are skipped.
						Cot CommandObj = (Cot)codeNode.N;

						if (CommandObj != null)
						{
							CommandObj.jO(cxt);
						}

					}

					val = CxS.o(rwc.g());      // transfer output to sb

				}
				finally
				{
					cxt.ig(oldrwc);        // restore char-data context
				}
			}
			else
			{
				// A hand-built command with no value and no tag yields an empty string.
				if (this.v != null)
				{
					val = this.v.J(cxt);
				}
			}

			return val;
		}

	}//End of rsb:set command class

	/// <summary>
	/// This command sets the value of a variable (as a simple string value only)
	/// </summary>
	internal sealed class CeB : Cei
	{
		// <rsb:setc attr="attribute name" value="attribute value" />
		// <rsb:setc item="item name" value="item value" />
		// <rsb:setc attr="item.attribute" value="attribute value" />
		// <rsb:setc item="item name" value="[value expression]" />
		// <rsb:setc item="item" ns="rsbns:prefix=url" />
		// <rsb:setc ns="rsbns:prefix=url" />
		// <rsb:setc item="item" copyfrom="item2" />		

		/// <summary>
		/// Constructor for the class
		/// </summary>
		/// <param name="pp">Tag where the next item object (also a command)</param>
		public CeB(Cxe pp) : base(pp)
		{
		}

		/// <summary>
		/// This method is going to make it easier to reuse codes from this class
		/// </summary>
		/// <returns>The current command name with "rsb:" defult namespace prefix</returns>
		protected internal override string jU()
		{
			string cmdName = "rsb:setc";
			return cmdName;
		}

		/// <summary>
		/// This method returns the text of the tag: rsb:setc
		/// </summary>
		/// <param name="cxt">Context where the acction is going to be executed</param>
		/// <returns></returns>
		protected internal override string Mb(ChJ cxt)
		{
			string val = "";

			if (this.v == null && this.r != null)
			{
				// rsb:setc takes the tag's raw text and does not run child commands.
				val = this.r.J();
			}
			else
			{
				if (this.v != null)
				{
					// Uses the expression's string form rather than evaluating it, so the value is
					// set as written.
					val = this.v.ToString();
				}
			}

			return val;
		}
	}// End of rsb:setc command class


}//End of the namespace
