/*
 * Builds the execution step for a statement kind. When flag checks on the query flags pass, or
 * when describe-only is combined with a portal-capable connection, it builds an extended step that
 * carries the statement info and the statement and portal names. Otherwise it builds a simple step
 * with empty text.
 */
using System.Data.Common;
using System.Data.Odbc;
#region Disable warnings
#pragma warning disable 219, 414
#endregion

namespace fpp230T
{
	internal class eLW : eLu
	{
        private static int l = 0;

        public eLW(string sql, Goy statementInfo, int queryFlags, euT connection, eho context) : base(sql, statementInfo, queryFlags, connection, context)
        {
        }

        protected internal override eAy Ib(eAz mode, bool describeOnly, bool untracked)
        {
            bool extended = Jp.m(this.H()) || Jp.N(this.H());
            // A portal is requested only for describe-only runs on connections whose QW() is true;
            // the same flag is passed to A, so the portal name is created only in that case.
            bool usePortal = describeOnly && this.N().QW();
            if (extended || usePortal)
            {
                return new eAu((eAz)4, describeOnly, untracked, this.w(), this.N(), this, this.J(), this.H(), null, this.O(true), this.A(usePortal));
            }
            return new eAv((eAz)5, describeOnly, untracked, this.w(), this.N(), this, "");
        }

        protected internal override void KY(bool release)
        {
            // The caller's flag is ignored, so the base always hands the statement name back to
            // the connection and clears it.
            base.KY(true);
        }
	}
}
