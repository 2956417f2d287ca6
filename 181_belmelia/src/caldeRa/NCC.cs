/*
 * Runs J and then Y, which uses an NGO operation only when operationname equals "odataSearch",
 * sets "id" from a non-empty sourcetable, and passes it to w.gk.
 */
using System;

namespace caldeRa
{
	internal class NCC : NCR, dE, Fb
	{
		public string nB()
		{
			string name = "";
			return name;
		}

		public void at(RjO w)
		{
			this.J(w);
			this.Y(w);
		}

		public void Y(RjO w)
		{
			dE operation = null;
			if (coa.Cv("operationname").Equals("odataSearch"))
			{
				operation = new NGO();
			}
			string sourceTable = coa.Cv("sourcetable");
			if (!MF.OO(sourceTable))
			{
				v.Pn("id", l(null, sourceTable, X(), false, v, ""));
			}
			w.gk(operation, v, this);
		}

		public void nC(RUG row)
		{
			coa.Ez();
		}
	}
}
