/*
 * Sealed mov subclass whose fyR override builds a new SlC tied to this instance on each call.
 */
using System.Data.SqlTypes;
using System.Data.Common;
using System.Data.Odbc;
using System.Security;
using System.Reflection.Emit;

namespace ljo230d
{
    sealed class SFF : mov
    {
        /// <summary>
        /// Callers supply only the state; the base always gets null first.
        /// </summary>
        public SFF(object state) : base(null, state) { }
        protected internal override mEW fyR()
        {
            mEW result = new SlC(false, this);
            return result;
        }
    }
}
