/*
 * Narrows the base class's answers about expressions and columns. Bare EcU expressions are
 * accepted, and so, in restricted cases, is a one-argument COUNT over one. The five ERU, ERz and
 * EUU checks all return false, and the column answers depend on the other:iscriteria,
 * other:ismultivalue and other:requestref properties.
 */
using System;
using evdefen.util;
namespace jwo230I
{
	class DlK : DNY
	{
		public DlK() : base(null)
		{
		}
		protected internal override bool FL(ERN expression)
		{
			EcR function;
			bool result;
			if (expression is EcU)
			{
				result = true;
			}
			else
			{
				// The COUNT case applies only when dwb.cw() is null, dwb.cN() is false and N.W()
				// has no underscore; otherwise the base decides.
				if (this.dwb.cw() == null && !this.dwb.cN() && this.N.W().IndexOf('_') == -1 && expression is EcR)
				{
					function = (EcR)expression;
					result = (Hw.HY(function.X(), "COUNT") && function.R().f() == 1 && function.R().l(0) is EcU);
				}
				else
				{
					result = base.FL(expression);
				}
			}
			return result;
		}
		protected internal override bool FB(ERU expression)
		{
			return false;
		}
		protected internal override bool Fd(ERU expression)
		{
			return false;
		}
		protected internal override bool Fo(ERU expression)
		{
			return false;
		}
		protected internal override bool Fs(ERz expression)
		{
			return false;
		}
		protected internal override bool FE(EUU expression)
		{
			return false;
		}
		protected internal override int TK(Ezf column)
		{
			int result;
			if (!Hw.Hs(column.Lr("other:iscriteria"), false))
			{
				result = -1;
			}
			else
			{
				if (Hw.Hs(column.Lr("other:ismultivalue"), false))
				{
					result = -1;
				}
				else
				{
					// Returns 1 only for a criteria column that is not multivalue, and only while
					// g is set; every other case gives -1.
					if (this.g)
					{
						result = 1;
					}
					else
					{
						result = -1;
					}
				}
			}
			return result;
		}
		protected internal override bool Tj(Ezf column)
		{
			return Hw.Hs(column.Lr("other:iscriteria"), false) || !Hw.Fe(column.Lr("other:requestref"));
		}
	}
}
