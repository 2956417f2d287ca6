/*
 * Base type for normalization rules. Each rule holds its hDC code and the shared context, and QQ
 * calls QS only when QA accepts the statement.
 */
namespace ck200r
{
	internal abstract class hIu
	{
		protected internal hIu(hDC rule, htJ ctx)
		{
			this.K = rule;
			this.f = ctx;
		}

		public void QQ(hDO st)
		{
			bool flag = !this.QA(st);
			if (!flag)
			{
				this.QS(st);
			}
		}

		/// <summary>
		/// Shared applicability test. It returns true only for an hOC whose Qm() list is non-empty
		/// and whose QN() is not null; any other statement type yields false.
		/// </summary>
		protected internal static bool Qv(hDO st)
		{
			bool result;
			bool flag = !(st is hOC);
			if (flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = true;
				bool flag3 = st.Qm().e() == 0;
				if (flag3)
				{
					flag2 = false;
				}
				bool flag4 = st.QN() == null;
				if (flag4)
				{
					flag2 = false;
				}
				result = flag2;
			}
			return result;
		}

		public hDC O()
		{
			hDC r = this.K;
			return r;
		}

		protected internal abstract void QS(hDO st);

		protected internal abstract bool QA(hDO st);

		protected internal readonly hDC K;

		protected internal readonly htJ f;
	}
}
