/*
 * Rewrites the select-list of each SELECT it reaches and descends through ERV nodes into both of
 * their sides. The Emb visitor pass runs on the select first. If EVJ.c then holds, the select is
 * stripped down to empty parts. Otherwise each function-call column is checked: SUM, COUNT and
 * COUNT_BIG stay as they are, and any other call accepted by EqT.K is replaced by an EIG over its
 * single EqJ argument.
 */
using System;
using System.Collections.Generic;
namespace eg220n
{
	internal sealed class ElG : ElE
	{
		public ElG(ElE parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors)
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
					// When EVJ.c holds, every clause setter gets null or an empty list, so nothing
					// of the old query body is left.
					if (EVJ.c(select))
					{
						select.vC(null);
						select.a(new EIT<ERZ>());
						select.V(null);
						select.w(null);
						select.f(null);
						select.c(new EIT<EID>(), false);
						select.vF(new EIT<ERw>());
					}
					else
					{
						EIT<EIJ> columns = select.Xz();
						for (int index = 0; index < columns.M(); index++)
						{
							EIJ column = columns.w(index);
							if (!(column is EoX))
							{
								continue;
							}
							EoX call = (EoX)column;
							string name = ((EIJ)call).K();
							bool keep = false;
							if (cwn.@is("SUM", cwn.sP(name)))
							{
								keep = true;
							}
							// COUNT(DISTINCT col) is replaced by an EIG over the integer literal
							// 1. Any other COUNT or COUNT_BIG is kept unchanged.
							if (cwn.@is("COUNT", cwn.sP(name)) || cwn.@is("COUNT_BIG", cwn.sP(name)))
							{
								EID argument = call.Y().w(0);
								if (argument is EoX)
								{
									EoX inner = (EoX)argument;
									if (cwn.@is("DISTINCT", ((EIJ)inner).K()) && inner.Y().w(0) is EqJ)
									{
										EqD one = new EqD(Eqn.Integer, "1");
										// Replacing a column in place keeps the column count the
										// same, so the index-based loop stays valid.
										columns.K(index, new EIG(call.V(), new EqJ(one)));
										continue;
									}
								}
								keep = true;
							}
							if (keep)
							{
								continue;
							}
							if (!EqT.K(name))
							{
								continue;
							}
							if (!(call.Y().w(0) is EqJ))
							{
								continue;
							}
							columns.K(index, new EIG(call.V(), (EqJ)call.Y().w(0)));
						}
					}
				}
			}
		}
	}
}
