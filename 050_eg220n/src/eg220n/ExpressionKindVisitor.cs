/*
 * Records three flags during a traversal: whether it met an EIm expression, whether it met an EIV
 * expression, and whether it met an ERR statement whose O() is true. Rules read the flags through
 * the Has methods. Flags only go from false to true, so each check needs a fresh visitor.
 */
using System;

namespace eg220n
{
	internal sealed class ExpressionKindVisitor : Enw
	{
		private bool hasFirstKind;

		private bool hasSecondKind;

		private bool hasFlaggedStatement;

		public void vu(ERZ source)
		{
			Eoo link;
			if (source == null)
			{
				return;
			}
			if (source.a())
			{
				try
				{
					source.t().vn(this);
				}
				catch (Exception exception)
				{
					// A failure while visiting the source's t() is rethrown wrapped in cXD, with
					// the original exception as the third argument.
					throw new cXD(null, null, exception);
				}
			}
			if (source.Z())
			{
				this.vu(source.j());
			}
			while (source.VG())
			{
				link = source.L();
				this.vu(link.R());
				source = link.R();
			}
		}

		public void vu(EnZ statement)
		{
			if (statement is ERR && ((ERR)statement).O())
			{
				this.hasFlaggedStatement = true;
			}
		}

		public void vu(EIJ column)
		{
		}

		public void vu(EIq expression)
		{
			if (expression is EIm)
			{
				this.hasFirstKind = true;
			}
			if (expression is EIV)
			{
				this.hasSecondKind = true;
			}
		}

		public bool HasFirstKind()
		{
			return this.hasFirstKind;
		}

		public bool HasSecondKind()
		{
			return this.hasSecondKind;
		}

		public bool HasFlaggedStatement()
		{
			return this.hasFlaggedStatement;
		}
	}
}
