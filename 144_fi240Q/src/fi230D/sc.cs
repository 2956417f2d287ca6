/*
 * Encodes and decodes a compact binary wire format (VAz) that uses varints, zigzag integers,
 * field-id deltas and packed type nibbles. It also prefixes outgoing call names (VME), reads
 * result rows from Arrow batches or downloaded result links (Vfz), and runs a family of bucket/key
 * storage clients (CXX, CCB/CCP, CCM/CCD, CCy). In VAz, dlm holds the last field id of the struct
 * being processed; xh/ee push it on dll and em/ei pop it, so begin and end calls must pair. A
 * boolean field header is held back in c (writing) or its value captured in X (reading) until the
 * matching value call. The storage clients each own three CDH collections that their base class
 * reaches through Zu/Zt/Zx, forward callbacks to a typed owner when one was given, and turn remote
 * paths into bucket and key before calling base operations. The sealed CV* classes add no members
 * and differ only in the interfaces they declare.
 */
namespace fi230D
{
    using System;
    using System.Data;
    using System.Text;

    internal partial class VAz : VAq
    {
        /// <summary>
        /// Every single-byte write goes through the one-element scratch array dln, so no array is
        /// allocated per byte.
        /// </summary>
        private void C(byte value)
        {
            this.dln[0] = value;
            this.dli.S(this.dln);
        }

        /// <summary>
        /// The cast keeps only the low 8 bits; callers use this for header bytes built from two
        /// shifted nibbles.
        /// </summary>
        private void R(int value)
        {
            this.C((byte) value);
        }

        /// <summary>
        /// Base-128 varint: 7 bits per byte, lowest group first, with the high bit set on every
        /// byte except the last. Example: 300 (0x12C) is written as 0xAC, 0x02. A uint needs at
        /// most 5 bytes, so dlo must hold at least 5.
        /// </summary>
        private void V(uint value)
        {
            int pos = 0;
            while (true)
            {
                // Once nothing is left above the low 7 bits, this is the final byte and it is
                // written without the continuation bit.
                if ((value & ~0x7fU) == 0)
                {
                    this.dlo[pos++] = (byte) value;
                    break;
                }
                this.dlo[pos++] = (byte) ((value & 0x7f) | 0x80);
                value = value >> 7;
            }
            this.dli.cZ(this.dlo, 0, pos);
        }

        /// <summary>
        /// The message header is the protocol id byte 130 (0x82), then one byte with version 1 in
        /// the low 5 bits and the message type in the top 3, then the sequence id as a plain varint
        /// and the name as a length-prefixed UTF-8 string. et reads back this same layout.
        /// </summary>
        public override void xK(VMC message)
        {
            this.C(130);
            // Example: message type 2 gives 1 | (2 << 5) = 0x41. The 0xe0 mask keeps only 3 bits
            // of the type, so types above 7 lose their high bits.
            this.C((byte) (1 | (((int) message.J() << 5) & 0xe0)));
            this.V((uint) message.k());
            this.ev(message.I());
        }

        /// <summary>
        /// Field ids are written as deltas within one struct. Entering a nested struct therefore
        /// saves the outer struct's last id and restarts from 0, and em restores it.
        /// </summary>
        public override void xh(VMB structure)
        {
            this.dll.Push(this.dlm);
            this.dlm = 0;
        }

        public override void em()
        {
            this.dlm = this.dll.Pop();
        }

        /// <summary>
        /// A boolean field's header is not written yet, because its value goes into the header's
        /// type nibble; xi writes the header once the value is known.
        /// </summary>
        public override void xu(VML field)
        {
            if (field.I() == VMP.BOOL)
            {
                this.c = new VML?(field);
            }
            else
            {
                this.G(field, 0xff);
            }
        }

        /// <summary>
        /// typeOverride 0xff means the type nibble comes from the field's own type; any other value
        /// is 1 or 2 from xi. When the id is 1 to 15 above the last one, a single byte carries the
        /// delta in the high nibble and the type in the low nibble. Example: last id 3, id 5,
        /// string type 8 gives 0x28. Otherwise the type byte is written alone, followed by the id
        /// as a zigzag varint through xq.
        /// </summary>
        private void G(VML field, byte typeOverride)
        {
            byte type = (typeOverride == 0xff) ? this.U(field.I()) : typeOverride;
            // Ids that are not above the last id, or are more than 15 above it, cannot be stored
            // as a positive delta in one nibble.
            if ((field.l() <= this.dlm) || ((field.l() - this.dlm) > 15))
            {
                this.C(type);
                this.xq(field.l());
            }
            else
            {
                this.R(((field.l() - this.dlm) << 4) | type);
            }
            // Both branches update the last id, so the next field's delta is measured from this
            // one.
            this.dlm = field.l();
        }

        /// <summary>
        /// A zero byte ends a struct's fields; on reading, ey returns the shared stop field dlk
        /// when it sees it.
        /// </summary>
        public override void eB()
        {
            this.C(0);
        }

        /// <summary>
        /// An empty map is a single 0 byte with no type byte, and eP skips the type byte for size 0
        /// to match. A non-empty map writes its size as a varint, then one byte with the key type
        /// in the high nibble and the value type in the low nibble.
        /// </summary>
        public override void xt(VMV map)
        {
            if (map.J() == 0)
            {
                this.R(0);
            }
            else
            {
                this.V((uint) map.J());
                this.R(this.U(map.b()) << 4 | this.U(map.a()));
            }
        }

        public override void xx(VMX list)
        {
            this.V(list.X(), list.C());
        }

        public override void xe(VMj set)
        {
            this.V(set.a(), set.Q());
        }

        /// <summary>
        /// If a boolean field header is pending, the value becomes that header's type nibble (1
        /// true, 2 false) and no separate value byte follows. Outside a pending field, for example
        /// as a list element, the value is written as a standalone byte 1 or 2.
        /// </summary>
        public override void xi(bool value)
        {
            if (this.c != null)
            {
                this.G(this.c.Value, value ? ((byte) 1) : ((byte) 2));
                this.c = null;
            }
            else
            {
                this.C(value ? ((byte) 1) : ((byte) 2));
            }
        }

        public override void xy(sbyte value)
        {
            this.C((byte) value);
        }

        /// <summary>
        /// A short is widened to int and shares the 32-bit zigzag varint encoding, so ig on the
        /// reading side narrows it back.
        /// </summary>
        public override void xq(short value)
        {
            this.V(this.H((int) value));
        }

        public override void xP(int value)
        {
            this.V(this.H(value));
        }

        /// <summary>
        /// Longs use the 64-bit zigzag and the ulong varint, which can take up to 10 bytes in t.
        /// </summary>
        public override void xZ(long value)
        {
            this.b(this.T(value));
        }

        /// <summary>
        /// The raw IEEE bits are written as 8 bytes, least significant first; ij reverses this.
        /// </summary>
        public override void eo(double value)
        {
            byte[] buf = new byte[8];
            this.N(BitConverter.DoubleToInt64Bits(value), buf, 0);
            this.dli.S(buf);
        }

        public override void ev(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            this.a(bytes, 0, bytes.Length);
        }

        public override void es(byte[] value)
        {
            this.a(value, 0, value.Length);
        }

        /// <summary>
        /// Strings and binary both use this layout: a varint length, then the raw bytes.
        /// </summary>
        private void a(byte[] buffer, int offset, int length)
        {
            this.V((uint) length);
            this.dli.cZ(buffer, offset, length);
        }

        /// <summary>
        /// These end calls write nothing; stop markers and sizes are written by other calls.
        /// </summary>
        public override void eF()
        {
        }

        public override void eK()
        {
        }

        public override void eh()
        {
        }

        public override void eu()
        {
        }

        public override void ed()
        {
        }

        /// <summary>
        /// Collection header: a size of 0 to 14 shares one byte with the element type, size in the
        /// high nibble. Larger sizes put 0xF in the high nibble and follow with a varint. Example:
        /// 3 strings gives 0x38; 20 ints gives 0xF5 then 0x14. io treats a nibble of 15 as this
        /// escape.
        /// </summary>
        protected void V(VMP elementType, int size)
        {
            if (size > 14)
            {
                this.R(0xf0 | this.U(elementType));
                this.V((uint) size);
            }
            else
            {
                this.R((size << 4) | this.U(elementType));
            }
        }

        /// <summary>
        /// This is the same varint loop as V(uint) but for 64 bits.
        /// </summary>
        private void b(ulong value)
        {
            int pos = 0;
            while (true)
            {
                if ((value & ~0x7fUL) == 0UL)
                {
                    this.t[pos++] = (byte) value;
                    break;
                }
                this.t[pos++] = (byte) ((value & 0x7fUL) | 0x80UL);
                value = value >> 7;
            }
            this.dli.cZ(this.t, 0, pos);
        }

        /// <summary>
        /// Zigzag encoding makes small magnitudes short: 0→0, -1→1, 1→2, -2→3. The arithmetic shift
        /// by 63 gives all ones for negative values and zero otherwise.
        /// </summary>
        private ulong T(long value)
        {
            return (ulong) ((value << 1) ^ (value >> 0x3f));
        }

        /// <summary>
        /// The 32-bit zigzag. Example: -3 gives (-6) ^ (-1) = 5.
        /// </summary>
        private uint H(int value)
        {
            return (uint) ((value << 1) ^ (value >> 0x1f));
        }

        /// <summary>
        /// Stores the 8 bytes of value little-endian, starting at offset.
        /// </summary>
        private void N(long value, byte[] buffer, int offset)
        {
            buffer[offset] = (byte) (value & 0xffL);
            buffer[offset + 1] = (byte) ((value >> 8) & 0xffL);
            buffer[offset + 2] = (byte) ((value >> 0x10) & 0xffL);
            buffer[offset + 3] = (byte) ((value >> 0x18) & 0xffL);
            buffer[offset + 4] = (byte) ((value >> 0x20) & 0xffL);
            buffer[offset + 5] = (byte) ((value >> 40) & 0xffL);
            buffer[offset + 6] = (byte) ((value >> 0x30) & 0xffL);
            buffer[offset + 7] = (byte) ((value >> 0x38) & 0xffL);
        }

        /// <summary>
        /// Checks the header that xK writes. A wrong protocol id throws VMw showing both ids in
        /// hex; a wrong version throws VMw showing both numbers.
        /// </summary>
        public override VMC et()
        {
            byte version = (byte) this.iA();
            if (version != 130)
            {
                throw new VMw("Expected protocol id " + 130.ToString("X") + " but got " + version.ToString("X"));
            }
            byte versionAndType = (byte) this.iA();
            byte ver = (byte) (versionAndType & 0x1f);
            if (ver != 1)
            {
                throw new VMw("Expected version " + 1 + " but got " + ver);
            }
            // The top 3 bits are cast to VMs without checking that the value is defined.
            byte type = (byte) ((versionAndType >> 5) & 7);
            int seqid = (int) this.f();
            string messageName = this.iL();
            return new VMC(messageName, (VMs) type, seqid);
        }

        /// <summary>
        /// Mirrors xh by saving the outer struct's last id. It returns the shared empty VMB because
        /// struct names are not on the wire.
        /// </summary>
        public override VMB ee()
        {
            this.dll.Push(this.dlm);
            this.dlm = 0;
            return v;
        }

        public override void ei()
        {
            this.dlm = this.dll.Pop();
        }

        /// <summary>
        /// A header byte of 0 is the stop marker. A zero high nibble means the id follows as a
        /// zigzag varint read by ig; otherwise the nibble is a delta added to the last id. Example:
        /// last id 3 and header 0x28 give id 5, type STRING. For type nibbles 1 and 2, the boolean
        /// value is kept in X so that the next ic reads no byte.
        /// </summary>
        public override VML ey()
        {
            short modifier;
            byte header = (byte) this.iA();
            if (header == 0)
            {
                return dlk;
            }
            if (((byte) ((header & 240) >> 4)) == 0)
            {
                modifier = this.ig();
            }
            else
            {
                modifier = (short) (this.dlm + (((byte) (header & 240)) >> 4));
            }
            VMP type = this.E((byte) (header & 15));
            // The field name is empty because names are not encoded.
            VML tField = new VML("", type, modifier);
            if (this.p(header))
            {
                this.X = new bool?(((byte) (header & 15)) == 1);
            }
            this.dlm = tField.l();
            return tField;
        }

        public override VMV eP()
        {
            // The cast to int turns a varint above int.MaxValue into a negative number, which the
            // next check rejects.
            int size = (int) this.f();
            if (size < 0)
            {
                throw new VMw("Negative length: " + size);
            }
            // For size 0 no type byte is read, matching xt, and both the key and value types then
            // decode from 0 as STOP.
            byte keyAndValueType = (size == 0) ? ((byte) 0) : ((byte) this.iA());
            VMV map = new VMV(this.E((byte) (keyAndValueType >> 4)), this.E((byte) (keyAndValueType & 15)), size);
            return map;
        }

        /// <summary>
        /// The high nibble is the size, with 15 meaning the real size follows as a varint. E masks
        /// the byte so that only the low nibble, the element type, is used.
        /// </summary>
        public override VMX io()
        {
            byte sizeAndType = (byte) this.iA();
            int size = (sizeAndType >> 4) & 15;
            if (size == 15)
            {
                size = (int) this.f();
                if (size < 0)
                {
                    throw new VMw("Negative length: " + size);
                }
            }
            VMP type = this.E(sizeAndType);
            VMX list = new VMX(type, size);
            return list;
        }

        /// <summary>
        /// A set is read with the same header format as a list.
        /// </summary>
        public override VMj @is()
        {
            VMj set = new VMj(this.io());
            return set;
        }

        /// <summary>
        /// Uses the value captured from a boolean field header if there is one, clearing it so it
        /// is used only once. Otherwise it reads a byte, where 1 means true and any other value
        /// false.
        /// </summary>
        public override bool ic()
        {
            bool booleanValue;
            if (this.X != null)
            {
                booleanValue = this.X.Value;
                this.X = null;
            }
            else
            {
                booleanValue = this.iA() == 1;
            }
            return booleanValue;
        }

        /// <summary>
        /// Reads exactly one byte into the scratch array dlp through dli.O.
        /// </summary>
        public override sbyte iA()
        {
            this.dli.O(this.dlp, 0, 1);
            return (sbyte) this.dlp[0];
        }

        /// <summary>
        /// The zigzag varint is decoded as an int and then cast to short, which drops any high
        /// bits.
        /// </summary>
        public override short ig()
        {
            return (short) this.I(this.f());
        }

        public override int @in()
        {
            return this.I(this.f());
        }

        public override long ir()
        {
            return this.Y(this.G());
        }

        public override double ij()
        {
            byte[] buf = new byte[8];
            this.dli.O(buf, 0, 8);
            return BitConverter.Int64BitsToDouble(this.l(buf));
        }

        /// <summary>
        /// An empty string returns without reading from the stream.
        /// </summary>
        public override string iL()
        {
            int size = (int) this.f();
            if (size == 0)
            {
                return "";
            }
            return Encoding.UTF8.GetString(this.D(size));
        }

        public override byte[] iF()
        {
            int size = (int) this.f();
            if (size == 0)
            {
                return new byte[0];
            }
            return this.D(size);
        }

        /// <summary>
        /// Returns exactly length bytes. A negative length throws VMw and zero returns an empty
        /// array.
        /// </summary>
        private byte[] D(int length)
        {
            if (length < 0)
            {
                throw new VMw("Negative length: " + length);
            }
            if (length == 0)
            {
                return new byte[0];
            }
            // Grow the buffer as data arrives instead of allocating the declared size up front.
            byte[] buf = new byte[Math.Min(length, 0x10000)];
            this.dli.O(buf, 0, buf.Length);
            // Each pass doubles the buffer, capped at length, and fills only the new part.
            // Example: length 200000 grows through 65536, 131072 and then 200000.
            while (buf.Length < length)
            {
                int filled = buf.Length;
                // Casting to long before doubling keeps filled * 2 from overflowing int before
                // Math.Min caps it.
                Array.Resize(ref buf, (int) Math.Min((long) length, (long) filled * 2));
                this.dli.O(buf, filled, buf.Length - filled);
            }
            return buf;
        }

        public override void ex()
        {
        }

        public override void eq()
        {
        }

        public override void eZ()
        {
        }

        public override void iv()
        {
        }

        public override void iW()
        {
        }

        /// <summary>
        /// Collects the low 7 bits of each byte, each group 7 bits higher than the last, until a
        /// byte without the high bit. Example: 0xAC, 0x02 gives 0x2C | (2 &lt;&lt; 7) = 300.
        /// </summary>
        private uint f()
        {
            byte current;
            uint result = 0;
            int shift = 0;
            while (((byte) ((current = (byte) this.iA()) & 0x80)) == 0x80)
            {
                result |= (uint) ((current & 0x7f) << shift);
                shift += 7;
            }
            return (result | (uint) ((current & 0x7f) << shift));
        }

        /// <summary>
        /// The 64-bit version of the varint read; casting each group to ulong before the shift
        /// keeps bits above 31.
        /// </summary>
        private ulong G()
        {
            byte current;
            int shift = 0;
            ulong result = 0UL;
            while (((byte) ((current = (byte) this.iA()) & 0x80)) == 0x80)
            {
                result |= (ulong) (current & 0x7f) << shift;
                shift += 7;
            }
            return result | ((ulong) (current & 0x7f) << shift);
        }

        /// <summary>
        /// Undoes zigzag by shifting out the sign bit and XORing with all ones when the low bit is
        /// set. Example: 5 gives 2 ^ -1 = -3.
        /// </summary>
        private int I(uint value)
        {
            return (int) ((value >> 1) ^ -((int) (value & 1)));
        }

        private long Y(ulong value)
        {
            return (long) (value >> 1) ^ -((long) (value & 1UL));
        }

        /// <summary>
        /// Builds the long from 8 bytes, least significant first, the inverse of N.
        /// </summary>
        private long l(byte[] buffer)
        {
            long b0 = buffer[0] & 0xffL;
            long b1 = buffer[1] & 0xffL;
            long b2 = buffer[2] & 0xffL;
            long b3 = buffer[3] & 0xffL;
            long b4 = buffer[4] & 0xffL;
            long b5 = buffer[5] & 0xffL;
            long b6 = buffer[6] & 0xffL;
            long b7 = buffer[7] & 0xffL;
            return (b7 << 0x38) | (b6 << 0x30) | (b5 << 40) | (b4 << 0x20) | (b3 << 0x18) | (b2 << 0x10) | (b1 << 8) | b0;
        }

        /// <summary>
        /// True for type nibbles 1 and 2, the two header types that carry a boolean value.
        /// </summary>
        private bool p(byte header)
        {
            int lowBits = header & 15;
            return ((lowBits == 1) || (lowBits == 2));
        }

        /// <summary>
        /// Only the low 4 bits are used. Nibbles 1 and 2 both decode as BOOL, and 13 to 15 throw
        /// VMw.
        /// </summary>
        private VMP E(byte type)
        {
            switch (type & 15)
            {
                case 0:
                    return VMP.STOP;

                case 1:
                case 2:
                    return VMP.BOOL;

                case 3:
                    return VMP.BYTE;

                case 4:
                    return VMP.I16;

                case 5:
                    return VMP.I32;

                case 6:
                    return VMP.I64;

                case 7:
                    return VMP.DOUBLE;

                case 8:
                    return VMP.STRING;

                case 9:
                    return VMP.LIST;

                case 10:
                    return VMP.SET;

                case 11:
                    return VMP.MAP;

                case 12:
                    return VMP.STRUCT;
            }
            throw new VMw("don't know what type: " + ((byte) (type & 15)));
        }

        /// <summary>
        /// Looks the type up in j by the enum's numeric value, so it depends on the table filled in
        /// the static constructor.
        /// </summary>
        private byte U(VMP type)
        {
            return VAz.j[(int) type];
        }

        /// <summary>
        /// Creates the shared instances: v is the empty struct returned by ee, dlk is the stop
        /// field returned by ey, and j maps each VMP to its wire nibble.
        /// </summary>
        static VAz()
        {
            v = new VMB("");
            dlk = new VML("", VMP.STOP, 0);
            j = new byte[0x10];
            j[(int) VMP.STOP] = 0;
            j[(int) VMP.BOOL] = 1;
            j[(int) VMP.BYTE] = 3;
            j[(int) VMP.I16] = 4;
            j[(int) VMP.I32] = 5;
            j[(int) VMP.I64] = 6;
            j[(int) VMP.DOUBLE] = 7;
            j[(int) VMP.STRING] = 8;
            j[(int) VMP.LIST] = 9;
            j[(int) VMP.SET] = 10;
            j[(int) VMP.MAP] = 11;
            j[(int) VMP.STRUCT] = 12;
        }
    }

    internal partial class VME : VMo
    {
        static VME()
        {
            // Every instance uses ":" as the separator between the prefix L and the message name.
            a = ":";
        }

        /// <summary>
        /// Only CALL and ONEWAY messages are renamed; all other types pass through unchanged.
        /// Example: with L "svc", a call named "get" is sent as "svc:get".
        /// </summary>
        public override void xK(VMC message)
        {
            switch (message.J())
            {
                case VMs.CALL:
                case VMs.ONEWAY:
                    base.xK(new VMC(L + a + message.I(), message.J(), message.k()));
                    break;

                default:
                    base.xK(message);
                    break;
            }
        }
    }

    internal partial class Vfz : VfG
    {
        /// <summary>
        /// Builds a batch source from the row set returned by this.b.k(v). Inline Arrow batches are
        /// used first; if there are none, result links are used, read through a client with a retry
        /// policy. It returns null when nothing was fetched or both lists are empty.
        /// </summary>
        private VGL Y()
        {
            TRowSet tRowSet = this.b.k(v);
            if (tRowSet == null)
            {
                return null;
            }
            else if (tRowSet.p() != null && tRowSet.p().Count > 0)
            {
                iBu<TSparkArrowBatch> batches = (iBu<TSparkArrowBatch>)tRowSet.p();
                // Inline batches are decoded with a schema converted from dvw.
                VBG tableSchema = this.Y(this.dvw);
                return new VGi(this.F, batches, tableSchema, this.g);
            }
            else if (tRowSet.M() != null && tRowSet.M().Count > 0)
            {
                // Each link reader gets a new client, set up from F by RB.k and wrapped in a Vu
                // retry policy built with F.cx().
                VLD client = iBH.H();
                RB.k(client, (tC)this.F);
                Vu retryPolicy = new Vu(client, this.F.cx());
                iBu<TSparkArrowResultLink> links = (iBu<TSparkArrowResultLink>)tRowSet.M();
                return new VGX(this.F, links, retryPolicy, this.g);
            }
            return null;
        }

        /// <summary>
        /// Builds a batch source on first use. It then takes the current result if its D() is
        /// false, or else pulls results through yh until one has D() false, and calls w() on that
        /// result. When the source runs out, it is closed with yu and cleared, and the method calls
        /// itself to fetch the next source; it returns false once Y yields null.
        /// </summary>
        public override bool cL()
        {
            if (W == null)
            {
                W = this.Y();
                if (W == null)
                {
                    return false;
                }
            }

            VGC result = W.D();
            if (result != null && result.D() == false)
            {
                result.w();
                return true;
            }

            while ((result = W.yh()) != null)
            {
                if (result.D() == false)
                {
                    result.w();
                    return true;
                }
            }

            W.yu();
            W = null;
            return this.cL();
        }

        /// <summary>
        /// Closes any open batch source before the base cleanup.
        /// </summary>
        public override void cF()
        {
            if (W != null)
            {
                W.yu();
            }

            base.cF();
        }

        /// <summary>
        /// Builds the column names and Arrow field types in column order. Only the first type entry
        /// of each column is used.
        /// </summary>
        private VBG Y(TTableSchema schema)
        {
            iBu<TColumnDesc> columns = (iBu<TColumnDesc>)schema.f();
            string[] names = new string[columns.FK()];
            VPE[] hiveArrowFields = new VPE[columns.FK()];
            for (int i = 0; i < columns.FK(); i++)
            {
                TColumnDesc column = columns.jt(i);
                TTypeEntry typeEntry = column.N().a()[0];
                names[i] = column.E();
                hiveArrowFields[i] = this.X(typeEntry);
            }

            return new VBG(names, hiveArrowFields);
        }

        /// <summary>
        /// Maps a column's primitive type to an Arrow field. The integer types become VPR.U(true,
        /// bits). String, timestamp, complex, decimal, varchar and char types all become VtH. Any
        /// value not listed throws.
        /// </summary>
        private VPE X(TTypeEntry typeEntry)
        {
            TPrimitiveTypeEntry primitiveEntry = typeEntry.k();
            Vfo tp = primitiveEntry.w();
            switch (tp)
            {
                case Vfo.NULL_TYPE:
                    return new Vti(null);
                case Vfo.BOOLEAN_TYPE:
                    return new VPw(null);
                case Vfo.TINYINT_TYPE:
                    return VPR.U(true, 8);
                case Vfo.SMALLINT_TYPE:
                    return VPR.U(true, 16);
                case Vfo.INT_TYPE:
                    return VPR.U(true, 32);
                case Vfo.BIGINT_TYPE:
                    return VPR.U(true, 64);
                case Vfo.FLOAT_TYPE:
                    return new VPy();
                case Vfo.DOUBLE_TYPE:
                    return new VPt();
                case Vfo.DATE_TYPE:
                    return new VPj(null);
                case Vfo.BINARY_TYPE:
                    return new VPK(null);
                case Vfo.STRING_TYPE:
                case Vfo.TIMESTAMP_TYPE:
                case Vfo.ARRAY_TYPE:
                case Vfo.MAP_TYPE:
                case Vfo.STRUCT_TYPE:
                case Vfo.UNION_TYPE:
                case Vfo.USER_DEFINED_TYPE:
                case Vfo.DECIMAL_TYPE:
                case Vfo.VARCHAR_TYPE:
                case Vfo.CHAR_TYPE:
                    return new VtH(null);
            }

            throw new System.Exception("Unsupported arrow type: " + tp.ToString());
        }

        /// <summary>
        /// Returns null when there is no current result or the cell is null. Type code 5 is passed
        /// through VGs.a as an int. Codes 2, 8 and 15 return the raw object when the target type
        /// matches, or its string when the target is 16. All other cases convert the cell's string
        /// form through j.C with the mapped target type and the column's N().
        /// </summary>
        public override object sh(int column, int targetType)
        {
            if (W.D() == null)
            {
                return null;
            }

            object obj = W.D().E(column);
            if (obj == null)
            {
                return null;
            }

            switch (e[column].R())
            {
                case 5:
                    obj = VGs.a((int)obj);
                    break;
                case 2:
                case 8:
                case 15:
                    if (targetType == e[column].R())
                    {
                        return obj;
                    }
                    if (targetType == 16)
                    {
                        return obj.ToString();
                    }
                    break;
            }

            return j.C(obj.ToString(), f(targetType, column), e[column].N());
        }
    }

    internal sealed partial class CXX : CiG<siH, siE, siK>
    {
        /// <summary>
        /// Passes mode 0 to the base and creates the three collections that Zu, Zt and Zx return.
        /// The owner is kept only if it is a CVo, so callbacks can be forwarded to it.
        /// </summary>
        public CXX(object owner, object settings) : base(owner, settings, 0)
        {
            this.W = new CDH();
            this.d = new CDH();
            this.S = new CDH();
            this.O = null;

            if (owner is CVo)
            {
                this.O = (CVo)owner;
            }
        }

        protected internal override siH ZB()
        {
            return new siH();
        }

        protected internal override siE ZK()
        {
            return new siE();
        }

        protected internal override siK Zh()
        {
            return new siK();
        }

        protected internal override CDH Zu()
        {
            return this.W;
        }

        protected internal override CDH Zt()
        {
            return this.d;
        }

        protected internal override CDH Zx()
        {
            return this.S;
        }

        /// <summary>
        /// When the owner was not a CVo, the callback is dropped.
        /// </summary>
        public override void cq(int code, int index, bool[] flags)
        {
            if (this.O != null)
            {
                this.O.cq(code, index, flags);
            }
        }
        /// <summary>
        /// Forwards all arguments to the owner's c, and does nothing without a CVo owner.
        /// </summary>
        public override void g(int code, string first, string second, long value, string third, string fourth, string fifth)
        {
            if (this.O != null)
            {
                this.O.c(code, first, second, value, third, fourth, fifth);
            }
        }
    }

    /// <summary>
    /// The sealed CV* classes only pass context to CVV. They differ in the interfaces they declare;
    /// for example CVE is a CVo, which CXX checks its owner for.
    /// </summary>
    internal sealed class CVE : CVV<siH, siE, siK>, CVo, VBt, VBP, VBB, iq
    {
        public CVE(CCG context) : base(context)
        {
        }
    }

    internal sealed class CVP : CVV<siH, siE, siK>, CVB, VBt, VBP, VBB, iq
    {
        public CVP(CCG context) : base(context)
        {
        }
    }

    /// <summary>
    /// Unlike the other CV* classes, CVR does not declare VBt.
    /// </summary>
    internal sealed class CVR : CVV<siH, siE, siK>, CVy, VBP, VBB, iq
    {
        public CVR(CCG context) : base(context)
        {
        }
    }

    internal sealed class CVG : CVV<siH, siE, siK>, CVf, VBt, VBP, VBB, iq
    {
        public CVG(CCG context) : base(context)
        {
        }
    }

    internal sealed class CCL : CVV<siH, siE, siK>, CVz, VBt, VBP, VBB, iq
    {
        public CCL(CCG context) : base(context)
        {
        }
    }

    internal sealed class CCC : CVV<siH, siE, siK>, CCV, VBt, VBP, VBB, iq
    {
        public CCC(CCG context) : base(context)
        {
        }
    }

    internal partial class CCB : CiG<siH, siE, siK>
    {
        /// <summary>
        /// Passes mode 2 to the base. v holds the value set through Pq so that Zn can read it back,
        /// and M is given the OAuth authorization and token endpoints and the cloud-platform scope.
        /// </summary>
        public CCB(object owner, object settings) : base(owner, settings, 2)
        {
            this.H = new CDH();
            this.a = new CDH();
            this.E = new CDH();
            this.v = new sVR();
            this.M = new Csi(null, settings, this);
            this.M.Y("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/cloud-platform");
        }

        protected internal override siH ZB()
        {
            return new siH();
        }

        protected internal override siE ZK()
        {
            return new siE();
        }

        protected internal override siK Zh()
        {
            return new siK();
        }

        protected internal override CDH Zu()
        {
            return this.H;
        }

        protected internal override CDH Zt()
        {
            return this.a;
        }

        protected internal override CDH Zx()
        {
            return this.E;
        }

        /// <summary>
        /// The value is stored in v before the base call, so Zn returns it even though the base
        /// keeps its own copy.
        /// </summary>
        public override void Pq(string value)
        {
            this.v.J(value);
            base.Pq(value);
        }

        public override string Zn()
        {
            return this.v.T();
        }

        /// <summary>
        /// After the base reset, v is cleared and M gets the same endpoints and scope as in the
        /// constructor.
        /// </summary>
        public override void Pv()
        {
            base.Pv();

            this.v.H();
            this.M.Y("https://accounts.google.com/o/oauth2/auth",
                    "https://accounts.google.com/o/oauth2/token",
                    "https://www.googleapis.com/auth/cloud-platform");
        }

        /// <summary>
        /// When G() is true the current value is returned; otherwise the value from l() is stored
        /// and "" returned. AccessKey and SecretKey are handled here. The listed properties are
        /// rejected with error 202. Properties that M recognizes are handled by M. For LogLevel, a
        /// set goes to both M and the base. M is asked before LogLevel is checked, so if M claims
        /// LogLevel the LogLevel branch does not run.
        /// </summary>
        protected internal override string qj(HEj property)
        {
            if (property.k("AccessKey"))
            {
                if (property.G())
                {
                    return this.X();
                }
                this.k(property.l());
                return "";
            }
            else if (property.k("SecretKey"))
            {
                if (property.G())
                {
                    return this.YC();
                }
                this.WC(property.l());
                return "";
            }
            else if (property.k("CopyPartRange") ||
                property.k("EnableTransferAcceleration") ||
                property.k("IncludePartMD5") ||
                property.k("MaxParts") ||
                property.k("PartNumberMarker") ||
                property.k("ProductToken") ||
                property.k("ResponseCacheControl") ||
                property.k("ResponseContentDisposition") ||
                property.k("ResponseContentEncoding") ||
                property.k("ResponseContentLanguage") ||
                property.k("ResponseContentType") ||
                property.k("ResponseExpires") ||
                property.k("SessionToken") ||
                property.k("SimpleUploadLimit") ||
                property.k("UserToken") ||
                property.k("UseServerSideEncryption") ||
                property.k("UseTransferAcceleration"))
            {
                // Throw not supported if a property is set in GoogleCloudStorage.
                throw new sEu(202, "Unknown config property name \"" + property.D() + "\".");
            }
            else if (this.M != null && this.M.a(property))
            {
                return this.M.p(property);
            }
            else if (property.k("LogLevel"))
            {
                if (property.G())
                {
                    return base.qj(property);
                }
                this.M.p(property);
                return base.qj(property);
            }
            return base.qj(property);
        }

        /// <summary>
        /// Before each request, if M.T() is true and v is empty, M.G(false) is called when M.k() is
        /// true, then M.N() is passed to base.Pq. Because this calls the base method directly, v
        /// stays empty and the check runs again on every request.
        /// </summary>
        protected internal override void vW(string request, int mode, byte[] data, int count, bool flag)
        {
            if (this.M.T() && (this.v.D() == 0))
            {
                if (this.M.k())
                {
                    this.M.G(false);
                }
                base.Pq(this.M.N());
            }
            base.vW(request, mode, data, count, flag);
        }
        /// <summary>
        /// This override is empty, so these callbacks are dropped for this client.
        /// </summary>
        public override void g(int code, string first, string second, long value, string third, string fourth, string fifth)
        {
        }
    }
    internal sealed partial class CCP : CCB
    {
        /// <summary>
        /// Keeps context in w; the rest of the setup comes from CCB.
        /// </summary>
        public CCP(object owner, object settings, CCG context) : base(owner, settings)
        {
            this.w = context;
        }

        /// <summary>
        /// Tests whether an item exists: true if WU succeeds, false if it throws sEu. Other
        /// exceptions propagate.
        /// </summary>
        private bool C(string path)
        {
            try
            {
                WU(path);
                return true;
            }
            catch (sEu)
            {
                return false;
            }
        }

        /// <summary>
        /// An empty bucket throws error 604; otherwise the bucket is made current through Q for the
        /// calls that follow.
        /// </summary>
        private void R(sVR bucketName)
        {
            if (bucketName.D() == 0)
            {
                throw new sEu(604, "RemotePath must be specified.");
            }

            this.Q(bucketName.T());
        }

        /// <summary>
        /// Ciq.k splits the remote path into bucket and key; the key is then passed to WO.
        /// </summary>
        public void V(string remotePath)
        {
            sVR bucket = new sVR();
            sVR key = new sVR();
            Ciq.k(remotePath, bucket, key, true);
            this.R(bucket);
            this.WO(key.T());
        }

        public void b(string remotePath)
        {
            sVR syncFolderName = new sVR();
            sVR syncKeyName = new sVR();
            Ciq.k(remotePath, syncFolderName, syncKeyName, true);
            this.R(syncFolderName);
            this.WY(syncKeyName.T());
        }

        /// <summary>
        /// An empty bucket lists through YK. Otherwise the bucket is set, a non-recursive listing
        /// sets "/" through X, and a non-empty prefix is set through D with Wa(true). YU is then
        /// called repeatedly while G(YY()) is greater than zero.
        /// </summary>
        public void E(string remotePath, bool recursive)
        {
            sVR syncBucketName = new sVR();
            sVR syncPrefixName = new sVR();
            Ciq.k(remotePath, syncBucketName, syncPrefixName, true);
            if (syncBucketName.D() == 0)
            {
                this.YK();
                return;
            }
            this.Q(syncBucketName.T());
            if (!recursive)
            {
                this.X("/");
            }
            if (syncPrefixName.D() > 0)
            {
                // The prefix is made to end with "/"; for example "logs" becomes "logs/".
                if (!syncPrefixName.M("/"))
                {
                    syncPrefixName.k("/");
                }

                this.D(syncPrefixName.T());
                this.Wa(true);
            }
            try
            {
                do
                {
                    this.YU();
                } while (((CiM)this).G(YY()) > 0);
            }
            finally
            {
                // Restore state
                this.X("");
                this.D("");
                base.b("");
                this.Wa(false);
            }
        }

        /// <summary>
        /// With no directory part, Yv is called. Otherwise the directory is given a trailing "/"
        /// and passed to WJ.
        /// </summary>
        public void T(string remotePath)
        {
            sVR bucket = new sVR();
            sVR directory = new sVR();
            Ciq.k(remotePath, bucket, directory, true);
            R(bucket);
            if (directory.D() == 0)
            {
                Yv();
                return;
            }

            if (!directory.M("/"))
            {
                directory.k("/");
            }
            WJ(directory.T());
            return;

        }

        /// <summary>
        /// With no directory part, the bucket is listed page by page, WO is called on the O() of
        /// each entry in Zt(), and YP runs last. Otherwise WO is called on the directory with a
        /// trailing "/".
        /// </summary>
        public void H(string remotePath)
        {
            sVR bucket = new sVR();
            sVR directory = new sVR();
            Ciq.k(remotePath, bucket, directory, true);
            R(bucket);

            if (directory.D() == 0)
            {
                do
                {
                    this.YU();
                    for (int i = 0; i < this.Zt().Count; i++)
                    {
                        this.WO(((siE)this.Zt()[i]).O());
                    }
                } while (((CiM)this).G(YY()) > 0);
                this.YP();
                return;
            }

            if (!directory.M("/"))
            {
                directory.k("/");
            }
            this.WO(directory.T());
            return;
        }

        /// <summary>
        /// This operation always throws error 601.
        /// </summary>
        public void N(string source, string target)
        {
            throw new sEu(601, "RenameFile is not supported for GoogleStorage.");
        }

        /// <summary>
        /// Unless overwrite is true, C is used to probe for the item and error 608 is thrown if it
        /// exists. The prefix is then passed to WJ without adding a trailing "/".
        /// </summary>
        public void p(string remotePath, bool overwrite)
        {
            sVR newBucket = new sVR();
            sVR newPrefix = new sVR();
            Ciq.k(remotePath, newBucket, newPrefix, true);

            this.R(newBucket);

            if (!overwrite && this.C(newPrefix.T()))
            {
                throw new sEu(608, "Item with the same name already exists.");
            }
            this.WJ(newPrefix.T());
        }

        /// <summary>
        /// Both buckets are validated, destination first. The source bucket is made current last,
        /// so the three-argument R runs with it selected.
        /// </summary>
        public void X(string source, string target)
        {
            sVR srcBucket = new sVR();
            sVR srcPrefix = new sVR();

            sVR dstBucket = new sVR();
            sVR dstPrefix = new sVR();

            Ciq.k(source, srcBucket, srcPrefix, true);
            Ciq.k(target, dstBucket, dstPrefix, true);
            R(dstBucket);
            R(srcBucket);
            this.R(srcPrefix.T(), dstBucket.T(), dstPrefix.T());
        }
    }

    internal partial class CCM : CiG<siH, siE, siK>
    {
        /// <summary>
        /// Passes mode 7 to the base and creates the three collections; the owner is kept only if
        /// it is a CVf.
        /// </summary>
        public CCM(object owner, object settings) : base(owner, settings, 7)
        {
            this.Y = new CDH();
            this.etn = new CDH();
            this.u = new CDH();
            this.c = null;

            if (owner is CVf)
            {
                this.c = (CVf)owner;
            }
        }

        protected internal override siH ZB()
        {
            return new siH();
        }

        protected internal override siE ZK()
        {
            return new siE();
        }

        protected internal override siK Zh()
        {
            return new siK();
        }

        protected internal override CDH Zu()
        {
            return this.Y;
        }

        protected internal override CDH Zt()
        {
            return this.etn;
        }

        protected internal override CDH Zx()
        {
            return this.u;
        }

        /// <summary>
        /// These five properties are rejected with error 202; all others go to the base.
        /// </summary>
        protected internal override string qj(HEj property)
        {
            if (property.k("EnableTransferAcceleration") ||
                property.k("UseTransferAcceleration") ||
                property.k("ProductToken") ||
                property.k("UserToken") ||
                property.k("UseServerSideEncryption"))
            {
                throw new sEu(202, "Unknown config property name \"" + property.D() + "\".");
            }
            return base.qj(property);
        }
        public override void cq(int code, int index, bool[] flags)
        {
            if (this.c != null)
            {
                this.c.cq(code, index, flags);
            }
        }
        /// <summary>
        /// Forwards to the owner's c only when the owner is a CVf.
        /// </summary>
        public override void g(int code, string first, string second, long value, string third, string fourth, string fifth)
        {
            if (this.c != null)
            {
                this.c.c(code, first, second, value, third, fourth, fifth);
            }
        }
    }
    internal sealed partial class CCD : CCM
    {
        /// <summary>
        /// Keeps context in x; the rest of the setup comes from CCM.
        /// </summary>
        public CCD(object owner, object settings, CCG context) : base(owner, settings)
        {
            this.x = context;
        }

        /// <summary>
        /// Same existence probe as CCP.C: WU succeeding means the item exists, and sEu means it
        /// does not.
        /// </summary>
        private bool S(string path)
        {
            try
            {
                WU(path);
                return true;
            }
            catch (sEu)
            {
                return false;
            }
        }

        /// <summary>
        /// Rejects an empty bucket with error 604, then selects it through base.Q; the name Q here
        /// refers to this class's own path methods.
        /// </summary>
        private void k(sVR bucketName)
        {
            if (bucketName.D() == 0)
            {
                throw new sEu(604, "RemotePath must be specified.");
            }

            base.Q(bucketName.T());
        }

        public void l(string remotePath)
        {
            sVR bucket = new sVR();
            sVR key = new sVR();
            Ciq.k(remotePath, bucket, key, true);
            this.k(bucket);
            this.WO(key.T());
        }

        public void b(string remotePath)
        {
            sVR syncFolderName = new sVR();
            sVR syncKeyName = new sVR();
            Ciq.k(remotePath, syncFolderName, syncKeyName, true);
            k(syncFolderName);
            WY(syncKeyName.T());
        }

        /// <summary>
        /// Same listing flow as CCP.E, including restoring X, D, base.b and Wa in the finally
        /// block.
        /// </summary>
        public void S(string remotePath, bool recursive)
        {
            sVR syncBucketName = new sVR();
            sVR syncPrefixName = new sVR();
            Ciq.k(remotePath, syncBucketName, syncPrefixName, true);
            if (syncBucketName.D() == 0)
            {
                YK();
                return;
            }
            base.Q(syncBucketName.T());
            if (!recursive)
            {
                base.X("/");
            }
            if (syncPrefixName.D() > 0)
            {
                if (!syncPrefixName.M("/"))
                {
                    syncPrefixName.k("/");
                }

                this.D(syncPrefixName.T());
                Wa(true);
            }
            try
            {
                do
                {
                    YU();
                } while (((CiM)this).G(YY()) > 0);
            }
            finally
            {
                // Restore state
                base.X("");
                this.D("");
                base.b("");
                Wa(false);
            }
        }

        /// <summary>
        /// Empty directory calls Yv; otherwise the directory with a trailing "/" goes to WJ.
        /// </summary>
        public void Q(string remotePath)
        {
            sVR bucket = new sVR();
            sVR directory = new sVR();
            Ciq.k(remotePath, bucket, directory, true);
            k(bucket);
            if (directory.D() == 0)
            {
                Yv();
                return;
            }

            if (!directory.M("/"))
            {
                directory.k("/");
            }
            WJ(directory.T());
            return;
        }

        /// <summary>
        /// Same as CCP.H: with no directory part, every listed entry is passed to WO page by page
        /// before YP; otherwise WO is called on the directory with a trailing "/".
        /// </summary>
        public void X(string remotePath)
        {
            sVR bucket = new sVR();
            sVR directory = new sVR();
            Ciq.k(remotePath, bucket, directory, true);
            k(bucket);

            if (directory.D() == 0)
            {
                do
                {
                    YU();
                    for (int i = 0; i < Zt().Count; i++)
                    {
                        WO(((siE)Zt()[i]).O());
                    }
                } while (((CiM)this).G(YY()) > 0);
                YP();
                return;
            }

            if (!directory.M("/"))
            {
                directory.k("/");
            }
            WO(directory.T());
            return;
        }

        /// <summary>
        /// This operation always throws error 601.
        /// </summary>
        public void Q(string source, string target)
        {
            throw new sEu(601, "RenameFile is not supported for IBMStorage.");
        }

        /// <summary>
        /// Without overwrite, an existing item found by S causes error 608 before WJ is called.
        /// </summary>
        public void E(string remotePath, bool overwrite)
        {
            sVR newBucket = new sVR();
            sVR newPrefix = new sVR();
            Ciq.k(remotePath, newBucket, newPrefix, true);
            this.k(newBucket);
            if (!overwrite && this.S(newPrefix.T()))
            {
                throw new sEu(608, "Item with the same name already exists.");
            }
            WJ(newPrefix.T());
        }

        /// <summary>
        /// The destination bucket is checked first and the source bucket last, leaving the source
        /// as the current bucket for R.
        /// </summary>
        public void U(string source, string target)
        {
            sVR srcBucket = new sVR();
            sVR srcPrefix = new sVR();
            sVR dstBucket = new sVR();
            sVR dstPrefix = new sVR();
            Ciq.k(source, srcBucket, srcPrefix, true);
            Ciq.k(target, dstBucket, dstPrefix, true);
            this.k(dstBucket);
            this.k(srcBucket);
            this.R(srcPrefix.T(), dstBucket.T(), dstPrefix.T());
        }
    }

    internal partial class CCy : CiG<siH, siE, siK>
    {
        /// <summary>
        /// Passes mode 9 to the base and creates the three collections; callbacks are forwarded
        /// only when the owner is a CVz.
        /// </summary>
        public CCy(object owner, object settings) : base(owner, settings, 9)
        {
            this.y = new CDH();
            this.W = new CDH();
            this.S = new CDH();
            this.Y = null;

            if (owner is CVz)
            {
                this.Y = (CVz)owner;
            }
        }

        protected internal override siH ZB()
        {
            return new siH();
        }

        protected internal override siE ZK()
        {
            return new siE();
        }

        protected internal override siK Zh()
        {
            return new siK();
        }

        protected internal override CDH Zu()
        {
            return this.y;
        }

        protected internal override CDH Zt()
        {
            return this.W;
        }

        protected internal override CDH Zx()
        {
            return this.S;
        }

        /// <summary>
        /// Rejects the same five properties as CCM with error 202 before deferring to the base.
        /// </summary>
        protected internal override string qj(HEj property)
        {
            if (property.k("EnableTransferAcceleration") ||
                property.k("UseTransferAcceleration") ||
                property.k("ProductToken") ||
                property.k("UserToken") ||
                property.k("UseServerSideEncryption"))
            {
                throw new sEu(202, "Unknown config property name \"" + property.D() + "\".");
            }
            return base.qj(property);
        }
        public override void cq(int code, int index, bool[] flags)
        {
            if (this.Y != null)
            {
                this.Y.cq(code, index, flags);
            }
        }
        /// <summary>
        /// Forwards to the owner's c only when the owner is a CVz.
        /// </summary>
        public override void g(int code, string first, string second, long value, string third, string fourth, string fifth)
        {
            if (this.Y != null)
            {
                this.Y.c(code, first, second, value, third, fourth, fifth);
            }
        }
    }
}
