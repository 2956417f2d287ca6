/*
 * Overrides checks of Wii. An Rkt passes pK at once. An RLi named COUNT whose Q() has h() of 1 and
 * an Rkt at Y(0) passes only when S.ci() is null, S.cK() is false and T.G() has no underscore.
 * Five other checks always return false.
 */
using System;

namespace EvdeFen.ODBC.Workday
{
	class PostJoinValidationPass : Wii
	{
		public PostJoinValidationPass()
			: base(null)
		{
		}

		protected internal override bool pK(RLL c)
		{
			if (c is Rkt)
			{
				return true;
			}

			if (S.ci() == null &&
				!S.cK() &&
				T.G().IndexOf('_') == -1 &&
				c is RLi)
			{
				var fCall = (RLi)c;
				return sR.Rj(((RLL)fCall).T(), "COUNT") && fCall.Q().h() == 1 && fCall.Q().Y(0) is Rkt;
			}
			else
			{
				return base.pK(c);
			}
		}

		protected internal override bool pW(RLN c)
		{
			bool ret = false;
			return ret;
		}

		protected internal override bool pX(RLN c)
		{
			bool ret = false;
			return ret;
		}

		protected internal override bool pd(RLN c)
		{
			bool ret = false;
			return ret;
		}

		protected internal override bool pE(Riv c)
		{
			bool ret = false;
			return ret;
		}

		protected internal override bool pl(RzM c)
		{
			bool ret = false;
			return ret;
		}

		/// <summary>
		/// Returns -1 when sR.TV holds for iscriteria or when ismultivalue is true; otherwise
		/// returns 1 only if J is set.
		/// </summary>
		protected internal override int Ml(xxY c)
		{
			if (sR.TV(c.KO("other:iscriteria")))
			{
				return -1;
			}

			if (sR.RY(c.KO("other:ismultivalue"), false))
			{
				return -1;
			}

			if (J)
			{
				return 1;
			}

			return -1;
		}

		protected internal override bool Md(xxY c)
		{
			// Returns false only when sR.TV holds for both iscriteria and requestref.
			return !sR.TV(c.KO("other:iscriteria")) ||
				!sR.TV(c.KO("other:requestref"));
		}
	}
}
