/*
 * Empties the grouping list of each SELECT it reaches, descending through ERV nodes. This happens
 * only when the list holds exactly one entry and that entry is an Eof whose H() is empty.
 */
using System;
using System.Collections.Generic;
namespace eg220n
{
	internal sealed class ElZ : ElE
	{
		public ElZ(ElE parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors)
		{
		}
		public override void ly(EnZ statement, cyb context)
		{
			if (statement is ERR)
			{
				if (statement is ERV)
				{
					this.ly(((ERV)statement).L(), context);
					this.ly(((ERV)statement).w(), context);
				}
				else
				{
					ERm select = (ERm)statement;
					Emb visitor = new Emb(this, this.q, context);
					select.vn(visitor);
					if (!(select.Ph() == null || select.Ph().M() != 1 || !(select.Ph().w(0) is Eof) || ((Eof)select.Ph().w(0)).H().Length != 0))
					{
						// The list is cleared in place, so the select keeps the same list
						// instance.
						EIT<EID> groupings = select.Ph();
						groupings.Clear();
					}
				}
			}
		}
	}
}
