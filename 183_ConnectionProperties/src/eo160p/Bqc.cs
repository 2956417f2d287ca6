/*
 * Describes one numbered column or parameter that belongs to an owner BOW. It combines descriptive
 * fields with two native buffers: ddk holds the data, and lengthPointer holds the per-row length
 * indicators. R reads a row's length indicator, using a stride chosen from the owner's settings. W
 * and P combine that length with type n to read a value out of ddk through BTh. Type attributes
 * come from ddz unless an override has been set. o and b keep n, ddz and D consistent with each
 * other, and j accumulates byte chunks into dde.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using bx.s;
using melmetro;
namespace eo160p
{
     internal sealed class Bqc : ICloneable
    {
        private bool flag = false;
        private int columnNumber = 0;
        /// <summary>
        /// Stays null until j receives a chunk or a zero length, and later chunks append to it.
        /// </summary>
        internal System.Collections.Generic.List<byte> dde = null;
        internal static char[] U;
        public Bqc(bx.s.BOW ownerStatement, int number)
        {
            // Reset must run before columnNumber is assigned, because Reset sets it to 0.
            Reset();
            owner = ownerStatement;
            columnNumber = number;
        }
        public int ddf = 0;
        public string ddg = string.Empty;
        public string ddh = string.Empty;
        public int q = 1;
        public string ddi = string.Empty;
        public short n = 0;
        public int? ddj = null;
        public IntPtr ddk = IntPtr.Zero;
        public short D = 0;
        public int C = 0;
        public short ddm = 0;
        public string ddn = string.Empty;
        public int p = 0;
        public string i = string.Empty;
        public string ddo = string.Empty;
        public string ddp = string.Empty;
        public string ddq = string.Empty;
        public short ddr = 1;
        public int S = 0;
        public IntPtr ddt = IntPtr.Zero;
        public short ddu = 0;
        public short ddw = 0;
        public short x = 0;
        public string ddx = string.Empty;
        public short ddy = 2;
        public string d = string.Empty;
        public short ddz = 0;
        public string dea = string.Empty;
        public short deb = 1;
        public short A = 1;
        /// <summary>
        /// When owner.o() &gt; 1, the stride is owner.P(), or IntPtr.Size if P() is 0; with P() =
        /// 16, row 3 reads at byte 48. Otherwise every row reads offset 0, and a null length
        /// pointer gives 0.
        /// </summary>
        public int R(int row)
        {
            int offset = 0;
            if (owner != null && owner.o() > 1)
            {
                if (owner.P() == 0)
                {
                    int size = IntPtr.Size;
                    offset = row * size;
                }
                else
                {
                    offset = row * owner.P();
                }
            }
            int length;
            if (V() == IntPtr.Zero)
            {
                length = 0;
            }
            else
            {
                int value;
                BqM.K<int>(V(), offset, out value, 0);
                length = value;
            }
            return length;
        }
        public bool t(int row)
        {
            int length = R(row);
            // Only the indicator values -2 and anything at or below -100 count.
            return length == -2 || length <= -100;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public short g()
        {
            // An explicit value set through j(short) wins. Otherwise the result is 2 when ddz is
            // 10, and 0 in every other case.
            short result;
            if (gOverride != null) result = gOverride.Value;
            else if (ddz == 10) result = 2;
            else result = 0;
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void j(short value)
        {
            gOverride = value;
        }
        short? gOverride = null;
        [System.Runtime.CompilerServices.SpecialName]
        public short l()
        {
            short result;
            // An explicit value set through Q wins. Otherwise the result comes from the static
            // mapping s(ddz).
            if (lOverride != null) result = lOverride.Value;
            else result = s(ddz);
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Q(short value)
        {
            lOverride = value;
        }
        short? lOverride = null;
        [System.Runtime.CompilerServices.SpecialName]
        public int X()
        {
            int result;
            // Reset calls Y(0), so dds is 0 after construction and this returns 0 until dds is set
            // back to null; only then does the ddz switch apply.
            if (dds != null) result = dds.Value;
            else
            {
                int radix = 0;
                switch (ddz)
                {
                    case -28:
                    case -27:
                    case -26:
                    case -25:
                    case -18:
                    case -17:
                    case -16:
                    case -15:
                    case -6:
                    case 4:
                    case 5:
                        radix = 10;
                        break;
                    case 7:
                    case 8:
                        radix = 2;
                        break;
                    default:
                        radix = 0;
                        break;
                }
                result = radix;
            }
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Y(int value)
        {
            dds = value;
        }
        public int? dds = null;
        [System.Runtime.CompilerServices.SpecialName]
        public IntPtr V()
        {
            IntPtr result = this.lengthPointer;
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void V(IntPtr value)
        {
            this.lengthPointer = value;
        }
        IntPtr lengthPointer = IntPtr.Zero;
        [System.Runtime.CompilerServices.SpecialName]
        public short j()
        {
            short result;
            // Returns 1 only for the four ddz codes listed, and 0 for everything else.
            switch (ddz)
            {
                case -26:
                case -25:
                case -16:
                case -15:
                    result = 1;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public int m()
        {
            // Gives the zero-based position, so column 1 maps to 0.
            int result = columnNumber - 1;
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public int e()
        {
            int result = columnNumber;
            return result;
        }
        public void o(short type)
        {
            this.n = type;
            int mappedType = 0;
            int subType = 0;
            // The BTc mapping is tried first, and the BTS mapping only when that lookup finds
            // nothing.
            BTO<BTc> cMapping = BTJ.D((BTc)type);
            if (cMapping != null)
            {
                mappedType = cMapping.A();
                subType = cMapping.F();
            }
            else
            {
                BTO<BTS> sqlMapping = BTJ.H((BTS)type);
                if (sqlMapping != null)
                {
                    mappedType = sqlMapping.A();
                    subType = sqlMapping.F();
                }
            }
            // Only mapped codes 9 and 10 replace ddz and D. Any other code, or no mapping at all,
            // sets ddz to the raw type and clears D; with no mapping, type 4 gives ddz 4 and D 0.
            if (mappedType == 9 || mappedType == 10)
            {
                ddz = (short)mappedType;
                D = (short)subType;
            }
            else
            {
                ddz = this.n;
                D = 0;
            }
        }
        public void b(short conciseType, short type, short subType)
        {
            // Sets all three codes directly, with no lookup or consistency check.
            ddz = conciseType;
            this.n = type;
            D = subType;
        }
        public void j(IntPtr data, int length)
        {
            // Length -1 with a length buffer replaces dde with an empty list and passes -1 to
            // BqM.V. Length -3 or a positive length appends the copied bytes. Length 0 only makes
            // sure the list exists, and any other length changes nothing.
            if (length == -1 && V() != IntPtr.Zero)
            {
                dde = new List<byte>();
                BqM.V(-1, V());
            }
            else if (length == -3 || length > 0)
            {
                byte[] bytes;
                BqM.w(data, length, out bytes, 0);
                if (bytes != null)
                {
                    if (dde == null) dde = new List<byte>();
                    dde.AddRange(bytes);
                }
            }
            else if (length == 0)
            {
                if (dde == null) dde = new List<byte>();
            }
        }
        public object Clone()
        {
            Bqc copy = new Bqc(owner, columnNumber);
            copy.flag = this.flag;
            copy.columnNumber = this.columnNumber;
            // The dde list and both native pointers are shared rather than duplicated, so chunks
            // appended through either object show up in both.
            copy.dde = this.dde;
            copy.owner = this.owner;
            copy.ddf = this.ddf;
            copy.ddg = this.ddg;
            copy.ddh = this.ddh;
            copy.q = this.q;
            copy.ddi = this.ddi;
            copy.n = this.n;
            copy.ddj = this.ddj;
            copy.ddk = this.ddk;
            copy.D = this.D;
            copy.gOverride = this.gOverride;
            copy.C = this.C;
            copy.ddm = this.ddm;
            copy.lengthPointer = this.lengthPointer;
            copy.ddn = this.ddn;
            copy.p = this.p;
            copy.i = this.i;
            copy.ddo = this.ddo;
            copy.ddp = this.ddp;
            copy.ddq = this.ddq;
            copy.ddr = this.ddr;
            copy.dds = this.dds;
            copy.S = this.S;
            copy.ddt = this.ddt;
            copy.ddu = this.ddu;
            copy.lOverride = this.lOverride;
            copy.ddw = this.ddw;
            copy.x = this.x;
            copy.ddx = this.ddx;
            copy.ddy = this.ddy;
            copy.d = this.d;
            copy.ddz = this.ddz;
            copy.dea = this.dea;
            copy.deb = this.deb;
            copy.A = this.A;
            object result = copy;
            return result;
        }
        public static short s(int type)
        {
            short result;
            // Type 10 maps to 6 and type 2 to 10; every other type, including -8 and 1, gives 0.
            if (type == -8 || type == 1)
            {
                result = 0;
            }
            else if (type == 10)
            {
                result = 6;
            }
            else if (type == 2)
            {
                result = 10;
            }
            else
            {
                result = 0;
            }
            return result;
        }
        public static int X(int type)
        {
            int result;
            // Codes -5, 4 and 5 give 10; codes 3, 7 and 8 give 2; all others give 0.
            switch (type)
            {
                case -5:
                case 4:
                case 5:
                    result = 10;
                    break;
                case 3:
                case 7:
                case 8:
                    result = 2;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }
        public bx.s.BOz W(int elementSize, int row, int baseOffset, out object value, int charMode)
        {
            value = null;
            bx.s.BOz converted = null;
            // -3 stands for "no length buffer", and that value is passed to the converter
            // unchanged.
            int length = V() == IntPtr.Zero ? -3 : R(row);
            int offset = baseOffset;
            if (elementSize == 0)
            {
                // With elementSize 0, the row stride is the size of type n, or S when that size is
                // 0. For example, S = 20, row 2 and base 0 give offset 40.
                int typeSize = BTJ.t((bx.s.BTc)n);
                if (typeSize == 0)
                {
                    typeSize = S;
                }
                offset += row * typeSize;
            }
            else
            {
                offset += row * elementSize;
            }
            if (length > 0)
            {
                if (charMode == -1)
                {
                    // Positive byte lengths become character counts: 10 bytes become 5 with mode
                    // -1 and 2 with mode -2, since the division truncates.
                    length = length / 2;
                }
                else if (charMode == -2)
                {
                    length = length / 4;
                }
            }
            converted = new bx.s.BTh().V((bx.s.BTc)n, ddk, offset, length, out value, charMode);
            bx.s.BOz result = converted;
            return result;
        }
        public bx.s.BOz P(int row, int offset, out object value, int charMode)
        {
            value = null;
            int position = offset;
            int length = 0;
            bx.s.BOz converted = null;
            if (V() == IntPtr.Zero)
            {
                length = -3;
            }
            else
            {

                // The length is read at the same offset the data is read from, with no row
                // scaling. The result of this read is then replaced by the conversion result
                // below.
                converted = BqM.K<int>(V(), position, out length, 0);
            }
            if (length > 0)
            {
                if (charMode == -1)
                {
                    length = length / 2;
                }
                else if (charMode == -2)
                {
                    length = length / 4;
                }
            }
            converted = new bx.s.BTh().V((bx.s.BTc)n, ddk, position, length, out value, charMode);
            if (value is bx.s.BTM)
            {
                bx.s.BTM timestamp = (bx.s.BTM)value;
                // Timestamp, date and time results are rebuilt as an. Time-only values take
                // today's date from DateTime.Now.
                value = new an((int)timestamp.g, (int)timestamp.K, (int)timestamp.a, (int)timestamp.o, (int)timestamp.P, (int)timestamp.S);
            }
            else if (value is bx.s.BTB)
            {
                bx.s.BTB date = (bx.s.BTB)value;
                value = new an((int)date.P, (int)date.a, (int)date.C);
            }
            else if (value is bx.s.BTr)
            {
                bx.s.BTr time = (bx.s.BTr)value;
                value = new an(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, (int)time.L, (int)time.M, (int)time.a);
            }
            else if (value is bx.s.BTx)
            {
                // BTx values are converted by BELVILOR.SS using the field x.
                value = bx.s.BELVILOR.SS((bx.s.BTx)value, x);
            }
            return converted;
        }
        bx.s.BOW owner = null;
        private void Reset()
        {
            // Restores every field to its starting value. Through Y(0), dds ends up as 0 rather
            // than null.
            flag = false;
            columnNumber = 0;
            dde = null;
            ddf = 0;
            ddg = string.Empty;
            ddh = string.Empty;
            q = 1;
            ddi = string.Empty;
            n = 0;
            ddj = null;
            ddk = IntPtr.Zero;
            D = 0;
            gOverride = null;
            C = 0;
            ddm = 0;
            lengthPointer = IntPtr.Zero;
            ddn = string.Empty;
            p = 0;
            i = string.Empty;
            ddo = string.Empty;
            ddp = string.Empty;
            ddq = string.Empty;
            ddr = 1;
            Y(0);
            S = 0;
            ddt = IntPtr.Zero;
            ddu = 0;
            lOverride = null;
            ddw = 0;
            x = 0;
            ddx = string.Empty;
            ddy = 2;
            d = string.Empty;
            ddz = 0;
            dea = string.Empty;
            deb = 1;
            A = 1;
        }
    }
}
