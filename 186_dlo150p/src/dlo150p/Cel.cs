namespace dlo150p
{

	/// <summary>
	/// This command validates a variable's presence and content
	/// </summary>
	internal sealed class Cel : Cot
	{
		// <rsb:validate item="MyItem" attr="MyAttr" />
		// <rsb:validate item="MyItem" attr="MyAttr" code="err_code" title="err_title" message="err_message" />
		// <rsb:validate item="MyItem" attr="MyAttr" value="MyValidValue" />

		/// <summary>
		/// The tag of this command
		/// </summary>
		protected internal Cxe I;
		/// <summary>
		/// Item to validate
		/// </summary>
		protected internal CJa P = null;
		/// <summary>
		/// Name of attribute to validate
		/// </summary>
		protected internal CJa V = null;
		/// <summary>
		/// code error (opional)
		/// </summary>
		protected internal CJa G = null;
		/// <summary>
		/// Message error (optional)
		/// </summary>
		protected internal CJa y = null;

		/// <summary>
		/// Constructor for the class
		/// </summary>
		/// <param name="pp">Tag where the next item object (also a command)</param>
		public Cel(Cxe pp)
		{
			this.I = pp;

			ListEnumerator iterator = this.I.cpf.L();
			for (; iterator.jW(); )
			{
				Cxh attr = (Cxh)iterator.ji();
				string attrName = attr.r();
				string attrValue = attr.X();

				// Names are lowercased first, so matching here ignores case.
				attrName = attrName.ToLower();

				if (attrName.Equals("item"))
				{
					this.P = new CJa(attrValue, this.I);
				}
				else if (attrName.StartsWith("attr"))
				{
					this.V = new CJa(attrValue, this.I);
				}
				else if (attrName.Equals("code"))
				{
					this.G = new CJa(attrValue, this.I);
				}
				else if (attrName.StartsWith("desc") || attrName.StartsWith("mes"))
				{
					this.y = new CJa(attrValue, this.I);
				}
				else
				{
					throw new Cad("rsb:validate", "Unknown attribute " + attrName + ".", this.I);
				}

			} //End of for loop

			if (this.V == null && this.P == null)
			{
				throw new Cad("rsb:validate", "Attribute 'item' or 'attr' must be specified for rsb:validate.", this.I);
			}

		}//End of the constructor

		/// <summary>
		/// Executes the command
		/// </summary>
		/// <param name="cxt">The context where the command is going to be executed</param>
		public void jO(ChJ cxt)
		{
			cxt.D();

			// Fromconfig tag
			cxt.@is(this.I.B);

			bool pass = true;
			string attr = "";
			string item = "";

			Cat cItem = null;
			int _indx;

			if (this.P != null)
			{
				item = this.P.J(cxt);
				cItem = cxt.Vg(item);
			}

			// Get attr name, and item if it was not specified yet
			if (this.V != null)
			{
				attr = this.V.J(cxt);

				// a child item may have been specified in attr
				_indx = attr.IndexOf('.');
				// A dot in attr names the item, replacing any item parameter: "a.b" checks b on a.
				if (_indx >= 0)
				{
					item = Cuo.t(attr, 0, _indx);
					cItem = cxt.Vg(item);

					// remove the item from attr if it was specified there as well
					attr = Cuo.c(attr, _indx + 1);

				}
				else
				{
					if (this.P == null)		// do not get the item twice
					{
						// With neither item nor a dotted attr, the current item is checked.
						cItem = cxt.Vg();
					}
				}
			}

			// the item must exist
			if (pass && cItem == null)
			{
				pass = false;
			}

			// validate the attribute if one was specified
			if (pass && !Cff.r(attr))
			{
				// The attribute must exist (J above zero) and have a non-empty value.
				if (pass && cItem.J(attr) <= 0)
				{
					pass = false;
				}

				// attribute must have a value
				if (pass)
				{
					pass = !Cff.r(cItem.m(attr));
				}
			}

			if (pass == false)
			{
				string excCode = "rsb:validate";

				if (this.G != null)
				{
					excCode = this.G.J(cxt);
				}

				// build an error message
				string excMsg = "The ";

				// was a child item specified in attr instead?
				if (Cff.r(attr))
				{
					excMsg += item;
				}
				else
				{
					excMsg += attr;
				}
				excMsg += " setting is required.";

				if (this.y != null)
				{
					excMsg = this.y.J(cxt);
				}

				throw new Cad(excCode, excMsg, this.I);
			}

		}//End of the execute method

	}//End of rsb:validate command class
}//End of the namespace
