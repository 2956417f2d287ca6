/*
 * Holds four BigNumber values given at construction and returns them through getters. It also has
 * two helpers that act only when their two key arguments combine to a fixed value.
 */
namespace Ciphers
{
    internal sealed class BindingSet : CryptoBase
    {
        private BigNumber outerScope;

        private BigNumber innerScope;

        private Rc4Generator.BindingSlots slots;

        public BindingSet(BigNumber keySlot, BigNumber outer, BigNumber inner, BigNumber valueSlot)
        {
            // Every slot is cleared to null before the arguments are stored, so the end state is
            // just the four arguments, nulls included.
            object i = null;
            slots.Ⴈ = i as BigNumber;
            outerScope = null;
            innerScope = null;
            object p = null;
            slots.ha = p as BigNumber;
            object s = keySlot;
            slots.Ⴈ = s as BigNumber;
            outerScope = outer;
            innerScope = inner;
            object x = valueSlot;
            slots.ha = x as BigNumber;
        }

        public BigNumber GetKeySlot()
        {
            return slots.Ⴈ;
        }

        public BigNumber GetOuterScope()
        {
            return outerScope;
        }

        public BigNumber GetInnerScope()
        {
            return innerScope;
        }

        public BigNumber GetValueSlot()
        {
            return slots.ha;
        }

        [System.Security.SecuritySafeCritical]
        static BindingSet()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        [System.Security.SecuritySafeCritical]
        internal static int ParseNumber<T0>(T0 text, System.Globalization.NumberStyles styles, int key1, short key2) where T0 : class
        {
            // Unless key2 XOR key1 equals 15, the text is ignored and 4 is returned. Example: key1
            // 10 and key2 5 give 15, so Int32.Parse runs and throws on text that does not fit
            // styles.
            if (((key2 ^ key1) - 15) != 0)
            {
                return 4;
            }
            return System.Int32.Parse(text as string, styles);
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetControlName<T0, T1>(T1 control, T0 name, int key1, char key2) where T0 : class where T1 : System.Windows.Forms.Control
        {
            // The name is assigned only when key1 XOR key2 is 122; any other pair leaves the
            // control unchanged.
            if (((key1 ^ key2) - 122) == 0)
            {
                control.Name = name as string;
            }
        }
    }
}
