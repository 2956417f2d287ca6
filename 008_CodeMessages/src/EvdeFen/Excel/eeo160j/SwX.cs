/*
 * Immutable item that pairs an SOV expression with an SGZ mode and two flags, all read back
 * through plain getters. A derives a name: an SOY expression gives its H(), and an SQm gives its
 * value's k(""). Any other expression, and a null one, gives null. yU makes a new item over the
 * same expression object.
 */
using EvdeFen.Excel.eh2vyj1c_yaf;
using EvdeFen.Excel.rdymg18b_kuo;
using EvdeFen.Excel.ob9ix76k_sEC;
namespace EvdeFen.Excel.eeo160j
{
    internal class SwX : SGD
    {
        private readonly SOV expression;

        private readonly SGZ mode;

        /// <summary>
        /// Both flags are stored as given and only exposed through m and C; nothing in this class
        /// combines them with the mode.
        /// </summary>
        private readonly bool primaryFlag;

        private readonly bool secondaryFlag;

        public SwX(SOV expression, SGZ mode, bool primaryFlag, bool secondaryFlag)
        {
            this.expression = expression;
            this.mode = mode;
            this.primaryFlag = primaryFlag;
            this.secondaryFlag = secondaryFlag;
        }

        public string A()
        {
            // The is checks are false for null, so a missing expression reaches the final return
            // null.
            if (expression is SOY)
            {
                return ((SOY)(object)expression).H();
            }
            if (expression is SQm)
            {
                return ((SQm)(object)expression).yz().k("");
            }
            return null;
        }

        public SGZ w()
        {
            SGZ result = mode;
            return result;
        }

        public SOV l()
        {
            SOV result = expression;
            return result;
        }

        public bool m()
        {
            bool result = primaryFlag;
            return result;
        }

        public bool C()
        {
            bool result = secondaryFlag;
            return result;
        }

        public object yU()
        {
            object result = new SwX(expression, mode, primaryFlag, secondaryFlag);
            return result;
        }
    }
}
