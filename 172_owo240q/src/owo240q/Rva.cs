/*
 * Reads column values out of buffers: each class wraps one field, takes its buffers through Hx,
 * and answers per-row lookups through eB and typed accessors. Most classes keep the first buffer
 * in efw and return null from eB when eZ flags the row. Fixed-width classes read a value buffer q
 * by row index, variable-width ones slice a data buffer q using an offsets buffer w, and nested
 * ones (lists, maps, unions, fixed-size lists) build child readers in ep and turn one row into one
 * or more child rows. Nested classes need ep before eB because ep creates the children, and every
 * class needs Hx before any read because Hx binds the buffers. yW calls q() on the bound buffers
 * and yW on any children.
 */
namespace owo240q
{
    /// <summary>
    /// Base for readers whose values sit at a fixed stride: Hx insists on exactly two buffers, the
    /// first kept in efw and the second in q, and eB returns null for rows eZ flags, otherwise
    /// deferring to the subclass's OM. Subclasses pick the read width from constructor arguments,
    /// so OM can throw for widths they do not handle.
    /// </summary>
    internal abstract class Rva : RvJ
    {
        /// <summary>
        /// Value buffer bound by Hx; it is null until then, so any OM call before Hx fails.
        /// </summary>
        public RDc q;

        public Rva(RTm field) : base(field) { }

        /// <summary>
        /// Fixed-width values have no nested fields, so any non-empty child list is rejected, and
        /// yl reports no children by returning null rather than an empty list.
        /// </summary>
        public override void ep(epX<RTm> children)
        {
            if (children.HF() > 0)
                throw new System.ArgumentException("primitive type vector can not have children");
        }

        public override epX<RvJ> yl()
        {
            return null;
        }

        /// <summary>
        /// base.Hx runs first so the base class sees the batch and buffers before the count check;
        /// a wrong count therefore throws after that call.
        /// </summary>
        public override void Hx(RTR batch, epX<RDc> buffers)
        {
            base.Hx(batch, buffers);
            if (buffers.HF() != 2)
                throw new System.ArgumentException("Illegal buffer count, expected 2, got: " + buffers.HF());
            efw = buffers.tC(0);
            q = buffers.tC(1);
        }

        /// <summary>
        /// Null rows never reach OM, so subclass OM code can read the buffer without its own null
        /// check.
        /// </summary>
        public override object eB(int index)
        {
            if (eZ(index))
                return null;
            return OM(index);
        }

        /// <summary>
        /// Calls the base release first, then q() on the value buffer bound in Hx.
        /// </summary>
        public override void yW()
        {
            base.yW();
            q.q();
        }

        public abstract object OM(int index);
    }

    /// <summary>
    /// Signed integers of 8, 16, 32 or 64 bits. The typed accessors only widen: each accepts the
    /// widths that fit its result type and delegates down to the narrowest accessor, so ee on a
    /// 64-bit column throws instead of truncating. Unlike eB, these accessors do not consult eZ.
    /// </summary>
    internal sealed class RvX : Rva
    {
        private int bitWidth;

        public RvX(RTm field, int bitWidth) : base(field)
        {
            this.bitWidth = bitWidth;
        }

        /// <summary>
        /// The boxed type follows the width: sbyte for 8 bits, otherwise whatever b, D or E
        /// returns; any width outside 8, 16, 32 and 64 throws.
        /// </summary>
        public override object OM(int index)
        {
            switch (bitWidth)
            {
                case 8:
                    return (sbyte)base.q.P(index);
                case 16:
                    return base.q.b(index);
                case 32:
                    return base.q.D(index);
                case 64:
                    return base.q.E(index);
                default:
                    throw new System.ArgumentException("Unsupported INT bit width: " + bitWidth);
            }
        }

        /// <summary>
        /// Only an 8-bit column can be read as sbyte; the raw value is reinterpreted, so a stored
        /// 0xFF comes back as -1.
        /// </summary>
        public override sbyte ej(int index)
        {
            if (bitWidth == 8)
                return (sbyte)base.q.P(index);
            throw new System.ArgumentException("Unsupported conversion with bit width: " + bitWidth);
        }

        public override short ex(int index)
        {
            if (bitWidth == 8)
                return ej(index);
            if (bitWidth == 16)
                return base.q.b(index);
            throw new System.ArgumentException("Unsupported conversion with bit width: " + bitWidth);
        }

        /// <summary>
        /// Example: for a 16-bit column ee goes through ex, which reads b(index) and widens it to
        /// int; a 64-bit column falls through to the exception.
        /// </summary>
        public override int ee(int index)
        {
            if (bitWidth == 8)
                return ej(index);
            if (bitWidth == 16)
                return ex(index);
            if (bitWidth == 32)
                return base.q.D(index);
            throw new System.ArgumentException("Unsupported conversion with bit width: " + bitWidth);
        }

        public override long eO(int index)
        {
            if (bitWidth == 8)
                return ej(index);
            if (bitWidth == 16)
                return ex(index);
            if (bitWidth == 32)
                return ee(index);
            if (bitWidth == 64)
                return base.q.E(index);
            throw new System.ArgumentException("Unsupported conversion with bit width: " + bitWidth);
        }

        /// <summary>
        /// Returns the same boxed value as OM, skipping the null check that eB applies.
        /// </summary>
        public override object es(int index)
        {
            return OM(index);
        }
    }

    /// <summary>
    /// Unsigned integers: each width is returned in a wider type so the full unsigned range fits, 8
    /// bits as short, 32 bits as long, and 64 bits as an RJB built with RJB.q from the E read.
    /// </summary>
    internal sealed class RvQ : Rva
    {
        /// <summary>
        /// Built once from 16 hex digits and shared by all instances; OM combines each 64-bit value
        /// with it through R.
        /// </summary>
        private static RJB UInt64Mask = new RJB("ffffffffffffffff", 16);

        private int bitWidth;

        public RvQ(RTm field, int bitWidth) : base(field)
        {
            this.bitWidth = bitWidth;
        }

        public override object OM(int index)
        {
            switch (bitWidth)
            {
                // Masking with 0xFF drops sign extension: a stored 0xFF gives 255 rather than -1.
                case 8:
                    return (short)(0xFF & base.q.P(index));
                case 16:
                    return base.q.N(index);
                case 32:
                    // Example: a stored 32-bit -1 widens to long -1, and the mask leaves
                    // 4294967295.
                    long value = base.q.D(index);
                    return 0xFFFFFFFFL & value;
                case 64:
                    RJB bigValue = RJB.q(base.q.E(index));
                    return UInt64Mask.R(bigValue);
                default:
                    throw new System.NotImplementedException("Unsupported INT bit width: " + bitWidth);
            }
        }

        /// <summary>
        /// Only 8-bit columns can be read as short after masking; wider columns throw.
        /// </summary>
        public override short ex(int index)
        {
            if (bitWidth == 8)
                return (short)(0xFF & base.q.P(index));
            throw new System.ArgumentException("Unsupported conversion with bit width: " + bitWidth);
        }

        public override int ee(int index)
        {
            if (bitWidth == 8)
                return ex(index);
            if (bitWidth == 16)
                return base.q.N(index);
            throw new System.ArgumentException("Unsupported conversion with bit width: " + bitWidth);
        }

        /// <summary>
        /// There is no 64-bit case, because the unsigned 64-bit range does not fit in long; 64-bit
        /// columns are readable only through OM or es.
        /// </summary>
        public override long eO(int index)
        {
            if (bitWidth == 8)
                return ex(index);
            if (bitWidth == 16)
                return base.q.N(index);
            if (bitWidth == 32)
            {
                long value = base.q.D(index);
                return 0xFFFFFFFFL & value;
            }
            throw new System.ArgumentException("Unsupported conversion with bit width: " + bitWidth);
        }

        public override object es(int index)
        {
            return OM(index);
        }
    }

    /// <summary>
    /// Floating-point values selected by a precision code: 1 is read with v and served by ey, 2 is
    /// read with f and served by eU. Each typed accessor throws for the other code, and OM throws
    /// for any other code.
    /// </summary>
    internal sealed class RvW : Rva
    {
        private short precision;

        public RvW(RTm field, short precision) : base(field)
        {
            this.precision = precision;
        }

        public override object OM(int index)
        {
            switch (precision)
            {
                case 1:
                    return base.q.v(index);
                case 2:
                    return base.q.f(index);
                default:
                    throw new System.NotImplementedException("Unsupported FLOAT precision width: " + precision);
            }
        }

        public override float ey(int index)
        {
            if (precision == 1)
                return base.q.v(index);
            throw new System.NotImplementedException("Unsupported FLOAT precision width: " + precision);
        }

        public override double eU(int index)
        {
            if (precision == 2)
                return base.q.f(index);
            throw new System.NotImplementedException("Unsupported FLOAT precision width: " + precision);
        }

        public override object es(int index)
        {
            return OM(index);
        }
    }

    /// <summary>
    /// Fixed-width decimal values: each row is a byteWidth-sized slice starting at index *
    /// byteWidth, converted by RDN together with scale and precision.
    /// </summary>
    internal sealed class Rvi : Rva
    {
        private int scale;
        private int precision;
        private int byteWidth;

        public Rvi(RTm field, int precision, int scale, int bitWidth) : base(field)
        {
            this.scale = scale;
            this.precision = precision;
            // The width arrives in bits. Example: 128 bits gives 16 bytes per row, so row 3 starts
            // at byte 48. A bit width not divisible by 8 is rounded down by integer division.
            byteWidth = bitWidth / 8;
        }

        public override object OM(int index)
        {
            // The slice is reversed in place before conversion unless T().L() is 2, so the byte
            // order handed to RDN depends on that value.
            byte[] bytes = base.q.u(index * byteWidth, byteWidth);
            if (T().L() != 2)
                ReverseBytes(bytes);
            return RDN.v(bytes, scale, precision);
        }

        /// <summary>
        /// Uses the same slicing and byte ordering as OM, but converts with RDN.T instead of RDN.v.
        /// </summary>
        public override object es(int index)
        {
            byte[] bytes = base.q.u(index * byteWidth, byteWidth);
            if (T().L() != 2)
                ReverseBytes(bytes);
            return RDN.T(bytes, scale, precision);
        }

        /// <summary>
        /// Swaps bytes from both ends toward the middle; with an odd length the centre byte stays
        /// put. Example: 5 bytes swap positions 0 with 4 and 1 with 3.
        /// </summary>
        private void ReverseBytes(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length / 2; i++)
            {
                byte temp = bytes[bytes.Length - i - 1];
                bytes[bytes.Length - i - 1] = bytes[i];
                bytes[i] = temp;
            }
        }
    }

    /// <summary>
    /// Boolean values packed one per bit, least significant bit first within each byte.
    /// </summary>
    internal sealed class Rvs : Rva
    {
        public Rvs(RTm field) : base(field) { }

        /// <summary>
        /// Returns false rather than null for a null row. eB already returns null before reaching
        /// here, so this shows only when OM or es is called directly.
        /// </summary>
        public override object OM(int index)
        {
            if (eZ(index))
                return false;
            return GetBit(index) != 0;
        }

        public override object es(int index)
        {
            return OM(index);
        }

        /// <summary>
        /// Example: index 10 reads byte 10 &gt;&gt; 3 = 1 and shifts it right by 10 &amp; 7 = 2,
        /// keeping the lowest bit. Shift binds tighter than &amp;, so the expression is (value
        /// &gt;&gt; 2) &amp; 1.
        /// </summary>
        private int GetBit(int index)
        {
            byte value = q.P(index >> 3);
            return value >> (index & 7) & 1;
        }
    }

    /// <summary>
    /// Date values whose storage depends on unit: unit 0 is read with D and exposed through ee,
    /// unit 1 with E through eO. The other accessor, and any other unit, throws.
    /// </summary>
    internal sealed class RvD : Rva
    {
        private short unit;

        public RvD(RTm field, short unit) : base(field)
        {
            this.unit = unit;
        }

        public override object OM(int index)
        {
            if (unit == 0)
                return base.q.D(index);
            if (unit == 1)
                return base.q.E(index);
            throw new System.NotImplementedException("Unsupported DATE unit: " + unit);
        }

        public override int ee(int index)
        {
            if (unit == 0)
                return base.q.D(index);
            throw new System.NotImplementedException("Unsupported Integer value with unit: " + unit);
        }

        public override long eO(int index)
        {
            if (unit == 1)
                return base.q.E(index);
            throw new System.NotImplementedException("Unsupported Long value with unit: " + unit);
        }
    }

    /// <summary>
    /// Time values: units 0 and 1 are read with D and are available through ee, units 2 and 3 with
    /// E through eO; any other unit throws.
    /// </summary>
    internal sealed class RvT : Rva
    {
        private int bitWidth;
        private short unit;

        public RvT(RTm field, short unit, int bitWidth) : base(field)
        {
            this.unit = unit;
            this.bitWidth = bitWidth;
        }

        public override object OM(int index)
        {
            switch (unit)
            {
                case 0:
                case 1:
                    return base.q.D(index);
                case 2:
                case 3:
                    return base.q.E(index);
                default:
                    throw new System.NotImplementedException("Unsupported TIME unit: " + unit);
            }
        }

        public override int ee(int index)
        {
            if (unit == 0 || unit == 1)
                return base.q.D(index);
            throw new System.NotImplementedException("Unsupported Integer value with unit: " + unit);
        }

        public override long eO(int index)
        {
            if (unit == 3 || unit == 2)
                return base.q.E(index);
            throw new System.NotImplementedException("Unsupported Long value unit: " + unit);
        }
    }

    /// <summary>
    /// Every row is read with E whatever the field settings, both boxed through OM and as long
    /// through eO.
    /// </summary>
    internal sealed class Rvv : Rva
    {
        public Rvv(RTm field) : base(field) { }

        public override object OM(int index)
        {
            return q.E(index);
        }

        public override long eO(int index)
        {
            return q.E(index);
        }
    }

    /// <summary>
    /// Reads timestamp or interval values, choosing the layout from T().L() and unit; several units
    /// return an object[] of parts instead of a single number.
    /// </summary>
    internal sealed class Rvh : Rva
    {
        private short unit;

        public Rvh(RTm field, short unit) : base(field)
        {
            this.unit = unit;
        }

        public override object OM(int index)
        {
            // When T().L() is 1, unit 0 reads one D value at index * 2, and unit 1 returns the two
            // D values at index * 2 and index * 2 + 1.
            if (T().L() == 1)
            {
                if (unit == 0)
                    return base.q.D(index * 2);
                if (unit == 1)
                {
                    int first = base.q.D(index * 2);
                    int second = base.q.D(index * 2 + 1);
                    return new object[] { first, second };
                }
                throw new System.NotImplementedException("Unsupported TIMESTAMP unit: " + unit);
            }

            if (unit == 0)
                return base.q.D(index);
            if (unit == 1)
            {
                int first = base.q.D(index * 2);
                int second = base.q.D(index * 2 + 1);
                return new object[] { first, second };
            }
            // Unit 2 spans four D positions per row: months at index * 4, days at index * 4 + 1,
            // then an E read at (index * 4 + 2) / 2, which equals index * 2 + 1. Example: row 3
            // reads D positions 12 and 13 and E position 7. Months and days are widened to long so
            // all three parts share one type.
            if (unit == 2)
            {
                int months = base.q.D(index * 4);
                int days = base.q.D(index * 4 + 1);
                long nanos = base.q.E((index * 4 + 2) / 2);
                return new object[] { (long)months, (long)days, nanos };
            }
            throw new System.NotImplementedException("Unsupported INTERVAL unit: " + unit);
        }
    }

    /// <summary>
    /// Fixed-size binary values: each row is a byteWidth-byte slice starting at index * byteWidth.
    /// </summary>
    internal sealed class Rvc : Rva
    {
        /// <summary>
        /// -1 marks the width as not yet looked up; OM fills it in from the field's type on first
        /// use and reuses it afterwards.
        /// </summary>
        private int byteWidth = -1;

        public Rvc(RTm field) : base(field) { }

        public override object OM(int index)
        {
            // The cast to RTD throws InvalidCastException if the type built from base.w is of
            // another class.
            if (byteWidth < 0)
                byteWidth = ((RTD)RTp.J(base.w)).u();
            return q.u(index * byteWidth, byteWidth);
        }
    }

    internal sealed class RvY : Rva
    {
        public RvY(RTm field) : base(field) { }

        public override object OM(int index)
        {
            return q.E(index);
        }

        public override long eO(int index)
        {
            return q.E(index);
        }
    }

    /// <summary>
    /// Variable-length binary with 32-bit offsets: Hx expects three buffers (efw, offsets w, data
    /// q). Row i spans offsets i to i + 1, so n rows need n + 1 offsets.
    /// </summary>
    internal class RvL : RvJ
    {
        protected internal RDc q;
        protected internal RDc w;

        public RvL(RTm field) : base(field) { }

        public override void ep(epX<RTm> children)
        {
            if (children.HF() > 0)
                throw new System.ArgumentException("primitive type vector can not have children");
        }

        public override epX<RvJ> yl()
        {
            return null;
        }

        public override void Hx(RTR batch, epX<RDc> buffers)
        {
            base.Hx(batch, buffers);
            if (buffers.HF() != 3)
                throw new System.ArgumentException("Illegal buffer count, expected 3, got: " + buffers.HF());
            efw = buffers.tC(0);
            w = buffers.tC(1);
            q = buffers.tC(2);
        }

        /// <summary>
        /// Returns null for a null row or when w.J() is 0. Example: offsets 0, 3, 7 make row 1
        /// start at 3 with length 4.
        /// </summary>
        public override object eB(int index)
        {
            if (eZ(index) || w.J() == 0L)
                return null;
            int start = w.D(index);
            int length = w.D(index + 1) - start;
            return q.u(start, length);
        }

        /// <summary>
        /// Releases the base first, then the data and offset buffers.
        /// </summary>
        public override void yW()
        {
            base.yW();
            q.q();
            w.q();
        }
    }

    /// <summary>
    /// Uses the same three-buffer layout as RvL (efw, offsets w, data q) but leaves eB to
    /// subclasses, which read the offsets with E.
    /// </summary>
    internal abstract class Rvz : RvJ
    {
        protected internal RDc q;
        protected internal RDc w;

        public Rvz(RTm field) : base(field) { }

        public override void ep(epX<RTm> children)
        {
            if (children.HF() > 0)
                throw new System.ArgumentException("primitive type vector can not have children");
        }

        public override epX<RvJ> yl()
        {
            return null;
        }

        public override void Hx(RTR batch, epX<RDc> buffers)
        {
            base.Hx(batch, buffers);
            if (buffers.HF() != 3)
                throw new System.ArgumentException("Illegal buffer count, expected 3, got: " + buffers.HF());
            efw = buffers.tC(0);
            w = buffers.tC(1);
            q = buffers.tC(2);
        }
    }

    /// <summary>
    /// Text with 32-bit offsets: eB decodes the slice with JQ.y using JQ.auo, and Z exposes the
    /// same span without building a string.
    /// </summary>
    internal sealed class RhB : RvL
    {
        public RhB(RTm field) : base(field) { }

        public override object eB(int index)
        {
            if (eZ(index))
                return null;
            int start = w.D(index);
            int length = w.D(index + 1) - start;
            // The slice start is shifted by q.u(), so the position in q.a is start plus that
            // value; unlike RvL.eB, this method has no w.J() check.
            return JQ.y(q.a, start + q.u(), length, JQ.auo);
        }

        public override bool yd()
        {
            return true;
        }

        /// <summary>
        /// Never throws. A null row yields true with null data and zero offset and length, and any
        /// exception during the lookup yields false with the same empty outputs, so callers must
        /// check both the return value and data.
        /// </summary>
        public override bool Z(int index, out byte[] data, out int offset, out int length, out System.Text.Encoding encoding)
        {
            try
            {
                if (eZ(index))
                {
                    data = null;
                    offset = 0;
                    length = 0;
                    encoding = null;
                    return true;
                }
                int start = w.D(index);
                data = q.a;
                offset = q.u() + start;
                length = w.D(index + 1) - start;
                encoding = JQ.auo;
                return true;
            }
            catch (System.Exception)
            {
                data = null;
                offset = 0;
                length = 0;
                encoding = null;
                return false;
            }
        }
    }

    /// <summary>
    /// Text with 64-bit offsets; it follows the same decoding and the same Z contract as RhB.
    /// </summary>
    internal sealed class Rhe : Rvz
    {
        public Rhe(RTm field) : base(field) { }

        public override object eB(int index)
        {
            if (eZ(index))
                return null;
            long start = w.E(index);
            // Offsets are read as long but cast to int for the length and position; under C#'s
            // default unchecked arithmetic, a value beyond int range keeps only its low 32 bits.
            int length = (int)(w.E(index + 1) - start);
            return JQ.y(q.a, (int)(start + q.u()), length, JQ.auo);
        }

        public override bool yd()
        {
            return true;
        }

        public override bool Z(int index, out byte[] data, out int offset, out int length, out System.Text.Encoding encoding)
        {
            try
            {
                if (eZ(index))
                {
                    data = null;
                    offset = 0;
                    length = 0;
                    encoding = null;
                    return true;
                }
                long start = w.E(index);
                data = q.a;
                offset = (int)(q.u() + start);
                length = (int)(w.E(index + 1) - start);
                encoding = JQ.auo;
                return true;
            }
            catch (System.Exception)
            {
                data = null;
                offset = 0;
                length = 0;
                encoding = null;
                return false;
            }
        }
    }

    /// <summary>
    /// Binary with 64-bit offsets. Like RvL.eB it returns null when w.J() is 0, and it casts the
    /// long start and length to int before slicing q.
    /// </summary>
    internal sealed class Rhm : Rvz
    {
        public Rhm(RTm field) : base(field) { }

        public override object eB(int index)
        {
            if (eZ(index) || w.J() == 0L)
                return null;
            long start = w.E(index);
            int length = (int)(w.E(index + 1) - start);
            return q.u((int)start, length);
        }
    }

    /// <summary>
    /// Variable-length list: Hx binds efw and the offsets buffer q, ep builds the single child
    /// reader ega, and row i maps to child rows q.D(i) up to, but not including, q.D(i + 1).
    /// </summary>
    internal class RhR : RvJ
    {
        protected internal RDc q;
        protected internal RvJ ega;

        public RhR(RTm field) : base(field) { }

        public override void ep(epX<RTm> children)
        {
            if (children.HF() != 1)
                throw new System.ArgumentException("RepeatedVector have only one child. Found: " + children);
            RTm child = children.tC(0);
            // The child reader comes from the child field's type, so ega exists only after ep; eB
            // and yW fail on a null ega before that.
            ega = RTp.J(child).a();
        }

        /// <summary>
        /// Builds a new one-element list on each call.
        /// </summary>
        public override epX<RvJ> yl()
        {
            epX<RvJ> children = new epX<RvJ>();
            children.Add(ega);
            return children;
        }

        public override void Hx(RTR batch, epX<RDc> buffers)
        {
            base.Hx(batch, buffers);
            if (buffers.HF() != 2)
                throw new System.ArgumentException("Illegal buffer count, expected 2, got: " + buffers.HF());
            efw = buffers.tC(0);
            q = buffers.tC(1);
        }

        /// <summary>
        /// Example: offsets 0, 2, 5 make row 1 collect child rows 2, 3 and 4 into a new
        /// epX&lt;object&gt;; equal offsets yield an empty list rather than null.
        /// </summary>
        public override object eB(int index)
        {
            if (eZ(index) || q.J() == 0L)
                return null;
            int start = q.D(index);
            int end = q.D(index + 1);
            epX<object> values = new epX<object>();
            for (int i = start; i < end; i++)
                values.Add(ega.eB(i));
            return values;
        }

        /// <summary>
        /// Calls q() on the offsets buffer, then yW on the child reader.
        /// </summary>
        public override void yW()
        {
            q.q();
            ega.yW();
        }
    }

    /// <summary>
    /// A map stored as a list of two-field entries: ep checks the entry struct and its key, RhR's
    /// list logic maps rows to entry rows, and the named accessors forward to the entry reader.
    /// </summary>
    internal sealed class RhN : RhR
    {
        /// <summary>
        /// Compared against entries.G() in ep.
        /// </summary>
        private const int StructTypeId = 13;

        public RhN(RTm field) : base(field) { }

        public override void ep(epX<RTm> children)
        {
            if (children.HF() != 1)
                throw new System.ArgumentException("RepeatedVector have only one child. Found: " + children);
            RTm entries = children.tC(0);
            if (entries.G() != StructTypeId && entries.h())
                throw new System.ArgumentException("Map data should be a non-nullable struct type.");
            // Exactly two children are required, key first, and the key (child 0) must report h()
            // as false.
            if (entries.f() != 2)
                throw new System.ArgumentException("Map data should be a struct with 2 children. Found: " + entries.f());
            RTm key = entries.E(0);
            if (key.h())
                throw new System.ArgumentException("Map data key type should be a non-nullable");
            // The reader is built from the entries struct itself, so ega handles both key and
            // value.
            ega = RTp.J(entries).a();
        }

        public override epX<RvJ> yl()
        {
            epX<RvJ> children = new epX<RvJ>();
            children.Add(ega);
            return children;
        }

        /// <summary>
        /// The row index is passed through unchanged rather than translated through the offsets
        /// buffer, so these accessors address entry rows directly.
        /// </summary>
        public override object Hn(int index, string name)
        {
            return ega.Hn(index, name);
        }

        public override sbyte Hk(int index, string name)
        {
            return ega.Hk(index, name);
        }

        public override short Hg(int index, string name)
        {
            return ega.Hg(index, name);
        }

        public override int HC(int index, string name)
        {
            return ega.HC(index, name);
        }

        public override long HV(int index, string name)
        {
            return ega.HV(index, name);
        }

        public override float HB(int index, string name)
        {
            return ega.HB(index, name);
        }

        public override double Hj(int index, string name)
        {
            return ega.Hj(index, name);
        }
    }

    /// <summary>
    /// Lists with 64-bit offsets: the same as RhR.eB, but offsets are read with E and each child
    /// row index is cast to int before the child lookup.
    /// </summary>
    internal sealed class RhG : RhR
    {
        public RhG(RTm field) : base(field) { }

        public override object eB(int index)
        {
            if (eZ(index) || q.J() == 0L)
                return null;
            long start = q.E(index);
            long end = q.E(index + 1);
            epX<object> values = new epX<object>();
            for (long i = start; i < end; i++)
                values.Add(ega.eB((int)i));
            return values;
        }
    }

    /// <summary>
    /// Union whose layout comes from field.L(): mode 4 binds type ids and offsets, mode 3 adds efw
    /// in front of them, and mode 2 binds only type ids and reads each child at the parent's own
    /// row. Any other mode binds no buffers, and eB returns null.
    /// </summary>
    internal sealed class RhO : RvJ
    {
        private const int DenseMode = 4;
        private const int NullableDenseMode = 3;
        private const int SparseMode = 2;

        private int mode;
        private RDc typeBuffer;
        private RDc offsetBuffer;
        private epX<RvJ> children = new epX<RvJ>();
        /// <summary>
        /// Filled only in mode 2; it maps the id from childType.eV(mode) to the child's position in
        /// children.
        /// </summary>
        private msi<int, int> typeIdToChild = new msi<int, int>();

        public RhO(RTm field) : base(field)
        {
            mode = field.L();
        }

        public override void Hx(RTR batch, epX<RDc> buffers)
        {
            base.Hx(batch, buffers);
            if (mode == DenseMode)
            {
                if (buffers.HF() != 2)
                    throw new System.ArgumentException("Illegal buffer count, expected 2, got: " + buffers.HF());
                typeBuffer = buffers.tC(0);
                offsetBuffer = buffers.tC(1);
            }
            else if (mode == NullableDenseMode)
            {
                if (buffers.HF() != 3)
                    throw new System.ArgumentException("Illegal buffer count, expected 3, got: " + buffers.HF());
                efw = buffers.tC(0);
                typeBuffer = buffers.tC(1);
                offsetBuffer = buffers.tC(2);
            }
            else if (mode == SparseMode)
            {
                if (buffers.HF() != 1)
                    throw new System.ArgumentException("Illegal buffer count, expected 1, got: " + buffers.HF());
                typeBuffer = buffers.tC(0);
            }
        }

        /// <summary>
        /// Children are appended rather than replaced, so calling ep twice doubles the list and
        /// shifts later positions.
        /// </summary>
        public override void ep(epX<RTm> fields)
        {
            for (int i = 0; i < fields.HF(); i++)
            {
                RTm childField = fields.tC(i);
                RTp childType = RTp.J(childField);
                RvJ child = childType.a();
                int childIndex = children.HF();
                children.Add(child);
                if (mode == SparseMode)
                    typeIdToChild.P(childType.eV(mode), childIndex);
            }
        }

        public override epX<RvJ> yl()
        {
            return children;
        }

        public override object eB(int index)
        {
            // In mode 4 a negative type id marks null; otherwise the id is the child's position
            // and the offsets buffer gives its row. Example: type id 1 with offset 5 reads row 5
            // of the second child.
            if (mode == DenseMode)
            {
                sbyte typeId = (sbyte)typeBuffer.P(index);
                if (typeId < 0)
                    return null;
                int offset = offsetBuffer.D(index);
                return children.tC(typeId).eB(offset);
            }
            if (mode == NullableDenseMode)
            {
                if (eZ(index))
                    return null;
                int typeId = typeBuffer.P(index);
                int offset = offsetBuffer.D(index);
                return children.tC(typeId).eB(offset);
            }
            // Mode 2 treats type id 0 as null and looks other ids up in typeIdToChild; the child
            // is read at the parent's index rather than through an offsets buffer.
            if (mode == SparseMode)
            {
                int typeId = typeBuffer.P(index);
                if (typeId == 0)
                    return null;
                int childIndex = typeIdToChild.i(typeId);
                return children.tC(childIndex).eB(index);
            }
            return null;
        }

        /// <summary>
        /// Mode 2 has no efw buffer, so nullness comes from type id 0; the other modes use the base
        /// check.
        /// </summary>
        public override bool eZ(int index)
        {
            if (mode == SparseMode)
                return typeBuffer.P(index) == 0;
            return base.eZ(index);
        }

        /// <summary>
        /// offsetBuffer is null in mode 2, hence the null check. The children are released and the
        /// list is cleared, so yl returns an empty list afterwards.
        /// </summary>
        public override void yW()
        {
            base.yW();
            typeBuffer.q();
            if (offsetBuffer != null)
                offsetBuffer.q();
            for (int i = 0; i < children.HF(); i++)
                children.tC(i).yW();
            children.Clear();
        }
    }

    /// <summary>
    /// Union with one type-id buffer q: ep maps each child's id from childType.eV(childField.L())
    /// to its position, and each row is read from the child its id selects, at the same row index.
    /// </summary>
    internal sealed class Rhf : RvJ
    {
        protected internal RDc q;
        private epX<RvJ> children;
        private msi<int, int> typeIdToChild;

        public Rhf(RTm field) : base(field) { }

        /// <summary>
        /// Rebuilds both collections on every call, so a second ep replaces the earlier children.
        /// </summary>
        public override void ep(epX<RTm> fields)
        {
            children = new epX<RvJ>();
            typeIdToChild = new msi<int, int>();
            for (int i = 0; i < fields.HF(); i++)
            {
                RTm childField = fields.tC(i);
                RTp childType = RTp.J(childField);
                RvJ child = childType.a();
                children.Add(child);
                typeIdToChild.P(childType.eV(childField.L()), i);
            }
        }

        public override epX<RvJ> yl()
        {
            return children;
        }

        public override void Hx(RTR batch, epX<RDc> buffers)
        {
            base.Hx(batch, buffers);
            if (buffers.HF() != 1)
                throw new System.ArgumentException("Illegal buffer count, expected 1, got: " + buffers.HF());
            q = buffers.tC(0);
        }

        public override object eB(int index)
        {
            if (eZ(index))
                return null;
            RvJ child = GetChild(index);
            if (child == null)
                throw new System.Exception();
            return child.eB(index);
        }

        /// <summary>
        /// A row counts as null when its id has no child or when the selected child reports that
        /// row as null.
        /// </summary>
        public override bool eZ(int index)
        {
            RvJ child = GetChild(index);
            if (child == null)
                return true;
            return child.eZ(index);
        }

        public override void yW()
        {
            base.yW();
            q.q();
            for (int i = 0; i < children.HF(); i++)
                children.tC(i).yW();
            children.Clear();
        }

        /// <summary>
        /// Returns null for an id missing from the map or mapped outside children, and eZ treats
        /// that as a null row.
        /// </summary>
        private RvJ GetChild(int index)
        {
            int typeId = q.P(index);
            if (!typeIdToChild.ContainsKey(typeId))
                return null;
            int childIndex = typeIdToChild.i(typeId);
            if (childIndex < 0 || childIndex >= children.HF())
                return null;
            return children.tC(childIndex);
        }
    }

    /// <summary>
    /// Fixed-size list: every row owns listSize consecutive child rows, so only the efw buffer is
    /// bound here.
    /// </summary>
    internal sealed class Rhu : RvJ
    {
        private RvJ child;
        /// <summary>
        /// -1 means not yet read; eB reads the size from the type of w once and reuses it
        /// afterwards.
        /// </summary>
        private int listSize = -1;

        public Rhu(RTm field) : base(field) { }

        public override void ep(epX<RTm> children)
        {
            if (children.HF() != 1)
                throw new System.ArgumentException("Lists have only one child. Found: " + children);
            RTm childField = children.tC(0);
            child = RTp.J(childField).a();
        }

        public override epX<RvJ> yl()
        {
            epX<RvJ> children = new epX<RvJ>();
            children.Add(child);
            return children;
        }

        public override void Hx(RTR batch, epX<RDc> buffers)
        {
            base.Hx(batch, buffers);
            if (buffers.HF() != 1)
                throw new System.ArgumentException("Illegal buffer count, expected 1, got: " + buffers.HF());
            efw = buffers.tC(0);
        }

        /// <summary>
        /// Example: listSize 3 makes row 2 collect child rows 6, 7 and 8. A listSize of 0 yields an
        /// empty list for every non-null row.
        /// </summary>
        public override object eB(int index)
        {
            if (eZ(index))
                return null;
            if (listSize < 0)
                listSize = ((RTT)RTp.J(w)).v();
            epX<object> values = new epX<object>();
            for (int i = 0; i < listSize; i++)
                values.Add(child.eB(index * listSize + i));
            return values;
        }

        /// <summary>
        /// Releases the base first, then the child reader.
        /// </summary>
        public override void yW()
        {
            base.yW();
            child.yW();
        }
    }
}
