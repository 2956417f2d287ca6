/*
 * Abstract base for select-like statement nodes. It adds two optional SOV expressions, bmx and
 * bmy, a third protected expression i, and a bool bmz, with setter and getter pairs for all but i.
 * C and A pass -1 to o on the value of bmx or bmy and return -1 when the expression is null or
 * when any exception is thrown, since every exception is caught. Virtual members return neutral
 * defaults (false, or a new empty list) for subclasses to override, and yz and Sy over SwX items
 * are abstract. yE copies all three expressions through their yU.
 */
using System;
using EvdeFen.Excel.eh2vyj1c_yaf;
using EvdeFen.Excel.rdymg18b_kuo;
using EvdeFen.Excel.ob9ix76k_sEC;
namespace EvdeFen.Excel.eeo160j
{
    internal abstract class Swe : SOS
    {
        protected SOV bmx;

        protected SOV bmy;

        /// <summary>
        /// Has no accessor in this class; here only yE touches it.
        /// </summary>
        protected SOV i;

        protected bool bmz = false;

        protected Swe(SSw statements) : base(statements)
        {
        }

        public virtual bool SS()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// The base ignores the value, so SS stays false unless a subclass overrides both members.
        /// </summary>
        public virtual void SR(bool value)
        {
        }

        public abstract void yz(SOR<SwX> items);

        public abstract SOR<SwX> Sy();

        public virtual SOR<SwR> SG()
        {
            // A new empty list is created on every call, so adding to the result does not change
            // the statement.
            SOR<SwR> result = new SOR<SwR>();
            return result;
        }

        public virtual SOR<SOV> Sf()
        {
            SOR<SOV> result = new SOR<SOV>();
            return result;
        }

        public virtual bool SL()
        {
            bool result = false;
            return result;
        }

        public void w(bool value)
        {
            bmz = value;
        }

        public bool l()
        {
            bool result = bmz;
            return result;
        }

        public void e(SOV value)
        {
            bmy = value;
        }

        public SOV n()
        {
            SOV result = bmy;
            return result;
        }

        public void u(SOV value)
        {
            bmx = value;
        }

        public SOV g()
        {
            SOV result = bmx;
            return result;
        }

        public int A()
        {
            int defaultValue = -1;
            try
            {
                // A null bmy returns -1 without calling o; an exception from yz or o also ends in
                // -1.
                if (bmy != null)
                {
                    return bmy.yz().o(defaultValue);
                }
            }
            catch (System.Exception)
            {
            }
            return defaultValue;
        }

        public int C()
        {
            int defaultValue = -1;
            try
            {
                // Same pattern as A, but for bmx.
                if (bmx != null)
                {
                    return bmx.yz().o(defaultValue);
                }
            }
            catch (System.Exception)
            {
            }
            return defaultValue;
        }

        public bool w()
        {
            bool result = SQl.n(yI());
            return result;
        }

        protected override void yE(SOS source)
        {
            base.yE(source);
            Swe swe = (Swe)(object)source;
            bmx = ((swe.bmx == null) ? null : ((SOV)swe.bmx.yU()));
            bmy = ((swe.bmy == null) ? null : ((SOV)swe.bmy.yU()));
            i = ((swe.i == null) ? null : ((SOV)swe.i.yU()));
            bmz = swe.bmz;
        }
    }
}
