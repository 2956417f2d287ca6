/*
 * Visitor that records three flags during a walk: whether any hOC reports k(), whether an hXf
 * condition appears, and whether an hXD condition appears. huO and huX read c() and g() in their
 * QA methods. The flags only go from false to true, so each check needs a fresh instance.
 */
using System;

namespace ck200r
{
	internal sealed class huM : hVb
	{
		/// <summary>
		/// For a table source, visits its q() statement when r() holds and wraps any failure in fD.
		/// It then recurses into h() and follows each cp() join through d().h().
		/// </summary>
		public void AA(hOX v)
		{
			bool flag = v == null;
			if (!flag)
			{
				if (v.r())
				{
					try
					{
						v.q().AS(this);
					}
					catch (Exception innerException)
					{
						throw new fD((string)null, (string)null, innerException);
					}
				}
				if (v.a())
				{
					this.AA(v.h());
				}
				while (v.cp())
				{
					hMC binary = v.d();
					this.AA(binary.h());
					v = binary.h();
				}
			}
		}

		public void AA(hDO st)
		{
			bool flag = st is hOC && ((hOC)st).k();
			if (flag)
			{
				this.hasMarkedStatement = true;
			}
		}

		public void AA(hDy cF)
		{
		}

		public void AA(hXp gV)
		{
			bool flag = gV is hXf;
			if (flag)
			{
				this.hasFirstConditionKind = true;
			}
			flag = (gV is hXD);
			if (flag)
			{
				this.hasSecondConditionKind = true;
			}
		}

		public bool c()
		{
			bool result = this.hasFirstConditionKind;
			return result;
		}

		public bool g()
		{
			bool result = this.hasSecondConditionKind;
			return result;
		}

		public bool x()
		{
			bool result = this.hasMarkedStatement;
			return result;
		}

		private bool hasFirstConditionKind = false;

		private bool hasSecondConditionKind = false;

		private bool hasMarkedStatement = false;
	}
}
