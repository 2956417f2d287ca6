using System;
using System.Collections.Generic;

namespace ehp200V
{
	/**
	 * Element node of the document tree.
	 */
	class Slx
	{
		// List of child Nodes
		public gYp<Slx> O = new gYp<Slx>();

		// List of attributes
		public gYp<ElementAttribute> R = new gYp<ElementAttribute>();

		// Name of node
		public String U = "";

		//value
		public String b = "";

		// XPath to locate the element
		public String X = "";

		/// <summary>
		/// Copied over on a value merge together with the node type.
		/// </summary>
		public string ctu = "";

		// Node type from the streaming event api
		public int ctv = -1;

		public bool r = false;

		// Marks the element as a key
		public bool I = false;

		// Marks the element to be repeated instead of merged
		public bool C = false;

		public Slx()
		{

		}

		public Slx(String n, String v)
		{
			this.U = n;
			this.b = v;
		}

		/// <summary>
		/// Deep copy of children and attributes; X and ctu are not copied.
		/// </summary>
		public Slx B()
		{
			Slx ret = new Slx(U, b);
			ret.C = this.C;
			ret.I = this.I;
			ret.ctv = this.ctv;
			ret.r = this.r;
			// Copy the children
			for (int i = 0; i < O.L(); i++)
			{
				ret.O.Add(O.I(i).B());
			}
			for (int i = 0; i < R.L(); i++)
			{
				ret.R.Add(R.I(i).I());
			}
			return ret;
		}
	}
}
