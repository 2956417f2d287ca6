/*
 * Handles an IN filter fed by a one-column reader that yields at most one row, and turns that
 * row's first value into the filter value.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Web;
using Microsoft.Win32;
namespace lanmeTia 
{
    /* 
    * IN (Col) -- single value filter.
    */
    internal class Mar : MYl
    {
        private Mkw column;

        internal Mar
        (
            kHX owner,
            string name,
            MrV target,
            bool flag,
            MYJ source,
            MIk context
        ) : base(owner, name, target, flag, true, source, context)
        {
        }

        protected override MpZ h(kHX owner, string name, MrV target, bool flag, MYJ source, MIk context)
        {
            var copy = new Mar(owner, name, target, flag, source, context);
            return copy;
        }

        protected override bool rh(JpZ reader)
        {
            bool supported = reader.nn() == 1 && reader.nQ() <= 1;
            return supported;
        }

        /// <summary>
        /// Only the first row is read, and with no row the value is MpM.y. The column returned by
        /// q(0, dataType) is kept for VT.
        /// </summary>
        protected override MrF rX(JpZ reader)
        {
            int dataType = reader.ng()[0].S();
            column = q(0, dataType);
            var value = reader.nV() ? new MrY(reader.kT(0, dataType), dataType, D().ii()) : MpM.y;
            return value;
        }

        public override void JP(MIk context)
        {
            K();
        }


        /// <summary>
        /// Before rX has run, and in copies made by h, column is null, so the base result is used.
        /// </summary>
        public override Mkw VT(int index, int dataType)
        {
            var result = column != null ? column : base.VT(index, dataType);
            return result;
        }
    }
}
