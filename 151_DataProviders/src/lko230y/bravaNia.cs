/*
 * Declares delegate types nested in the partial class bravaNia, plus one value type, Wii; none has
 * a body here, so these only fix the signatures that callbacks elsewhere must match. Many share a
 * shape of a WFZ handle and a string name returning an int, and several pass arguments by ref so
 * the target can hand a new value or array back to the caller.
 */
using System;
using System.Data.Common;
using System.Text;

namespace lko230y
{
    partial class bravaNia
    {
        /// <summary>
        /// WhA and WhG have identical signatures yet are distinct delegate types, so an instance of
        /// one can't be assigned to the other without wrapping it; the same holds for WhJ, WhL and
        /// Why.
        /// </summary>
        public delegate bool WhA(bravaNia.WWv entry);

        public delegate void WhB(object state);

        public delegate int WhC(int value);

        public delegate bravaNia.WWv WhE(int index);

        public delegate byte[] WhF(int length);

        public delegate bool WhG(bravaNia.WWv entry);

        public delegate void WhJ(bravaNia.WWv entry);

        /// <summary>
        /// Because the array is passed by ref, the target may swap in a different array, and the
        /// caller's variable then refers to it.
        /// </summary>
        public delegate void WhK(ref byte[] buffer);

        public delegate void WhL(bravaNia.WWv entry);
        
        public delegate bravaNia.WFC WhM(int index, bool create);
        
        public delegate int WhO(object state);

        public delegate bravaNia.WKy WhP(bravaNia.WKy item);

        public delegate void WhW(object state);

        public delegate void WhZ(bravaNia.WFC item, int value);

        public delegate int Whd(bravaNia.WKu source, ref bravaNia.WPx result);

        public delegate int Whh(object state);
        
        public delegate int[] Whi(int count);

        public delegate int Whn(byte[] data);

        public delegate int Whq(bravaNia.WWv entry);

        public delegate void Whr(ref int[] values);

        public delegate int Whs();

        public delegate void Wht(ref bravaNia.WKy item);

        public delegate int Whu();

        public delegate int Whv(bravaNia.WKu source, bravaNia.WPM target);

        public delegate byte[] Whx(byte[] data, int offset);

        public delegate void Why(bravaNia.WWv entry);

        /// <summary>
        /// Wii is a struct, so ZB receives a copy and field changes made there don't reach the
        /// caller.
        /// </summary>
        public struct Wii
        {
            public bravaNia.WiW O;
            public int ndq;
            public string U;
        }

        public delegate void ZA(bravaNia.Wix item);

        public delegate int ZB(bravaNia.Wii info, int count, bravaNia.WKy[] items, long offset);

        public delegate int ZC(bravaNia.WFZ handle, ref double value);
        
        /// <summary>
        /// ZE, ZJ and ZL share this exact signature.
        /// </summary>
        public delegate int ZE(bravaNia.WFZ handle, string name, long value);

        public delegate int ZF(bravaNia.WFZ handle, string name, int size, ref int result);
          
        public delegate byte[] ZG(bravaNia.ea context, byte[] data, uint length, int flags);
        
        public delegate int ZJ(bravaNia.WFZ handle, string name, long value);

        public delegate int ZK(bravaNia.WFZ handle, int index, string name);

        public delegate int ZL(bravaNia.WFZ handle, string name, long value);

        public delegate int ZM(bravaNia.WiE source, ref string text, bravaNia.WWE options);

        public delegate int ZO(object state, bravaNia.WFJ item);

        /// <summary>
        /// nint is native-sized, so the returned value is 32 bits in a 32-bit process and 64 bits
        /// in a 64-bit one.
        /// </summary>
        public delegate nint ZP(bravaNia.WFZ handle, string name);

        public delegate int ZW(bravaNia.WFZ handle, string name, int value);

        public delegate void ZZ();

        public delegate void Zd(bravaNia.ea context, int index, short value);

        public delegate int Zh(bravaNia.WFZ handle, string name, bravaNia.WWd data, int size, ref int result);
                               
        /// <summary>
        /// Unlike Zs, which returns text through a ref string, Zi passes a StringBuilder the target
        /// can write into, with an int size beside it.
        /// </summary>
        public delegate int Zi(bravaNia.WFZ handle, string name, int size, System.Text.StringBuilder buffer);

        public delegate int Zn(bravaNia.WFZ handle, int index);
        
        public delegate int Zq(object state);

        public delegate nint Zr(bravaNia.WFZ handle, nint pointer, string name);

        public delegate int Zs(bravaNia.WFZ handle, int index, ref string value);
        
        public delegate int Zt(bravaNia.WFZ handle, nint pointer);

        public delegate int Zu(bravaNia.WFZ handle, ref long value);

        public delegate void Zv(ref bravaNia.ea context);

        public delegate int Zx(bravaNia.WFZ handle, int index, ref byte[] buffer);
        
        public delegate void Zy(bravaNia.WFJ item);
    }
}
