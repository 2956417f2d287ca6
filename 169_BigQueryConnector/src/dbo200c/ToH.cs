/*
 * Walks binary Avro data against a ToB schema tree and reports every decoded value to a Tog
 * callback, without building objects of its own. u sets the root schema, and Gh then decodes one
 * root object after another from a byte range until the range is used up. Skip dispatches on the
 * schema kind. Scalars are decoded by the Read helpers and passed to Tog.As with the field name
 * and logical type. Records, arrays and maps are bracketed by the Ys/CA, YY/CB and YC/CD callbacks
 * and recurse into their children. All helpers share the cursor _pos and advance it by exactly the
 * bytes they consume.
 */
using System;
using System.IO;
using dbo6;
using System.Runtime.CompilerServices;

namespace dbo200c
{
    // Reads binary-encoded Avro data and reports each value to a Tog
    internal class ToH
    {

        /// <summary>
        /// Receives every value and structure event produced while decoding.
        /// </summary>
        private readonly Tog _reader;
        private byte[] _buffer = null;
        /// <summary>
        /// _pos is the next unread byte of _buffer and _end the exclusive end of the range given to
        /// Gh. The string and bytes readers check their lengths against _end - _pos.
        /// </summary>
        private int _pos = 0;
        private int _end = 0;
        private int _blockLeft = 0;
        private int _blockCount = 0;
        private ToB _root = null;

        private byte[] _sync = new byte[16];
        static private readonly Tov MAGIC = new Tov("magic", 4);
        static private readonly Tov SYNC = new Tov("sync", 16);

        // Creates an Avro reader that uses the Tog.
        public ToH(Tog _reader)
        {
            this._reader = _reader;
            this._pos = 0;
            this._blockCount = 0;
            this._end = 0;
            this._blockLeft = 0;
        }

        // Sets the root schema for this reader
        public void u(ToB s)
        {
            // u must be given a schema before Gh runs, because Skip reads s.eez on the root
            // without a null check.
            _root = s;
            if (_root != null)
                _blockCount = 4;
        }

        // Reads every object in the given range of the buffer.
        public void Gh(byte[] buffer, int pos, int end)
        {
            _buffer = buffer;
            _pos = pos;
            _end = end;

            // Each pass decodes exactly one root object, so the range must hold whole objects.
            while ((_end - _pos) > 0)
            {
                Skip(_root, null);
            }
        }

        // Reads a byte[] from the Avro input
        private void ReadBuffer(byte[] buffer)
        {
            // The length of the destination decides how many bytes are taken, and the cursor moves
            // on by that many.
            fwB.y(_buffer, _pos, buffer, 0, buffer.Length);
            _pos += buffer.Length;
        }

        // Reads fixed elements from input
        private byte[] ReadFixed(Tov fixedType)
        {
            // The size comes from the schema's g, because Avro fixed values carry no length
            // prefix.
            var ret = new byte[fixedType.g];
            ReadBuffer(ret);
            var b = ret;
            return b;
        }

        /// <summary> Advance the reader past a single object specified by
        /// the schema IS. </summary>
        private void Skip(ToB s, Tox parentField)
        {
            // parentField supplies the reported name, the default and the logical type. It is null
            // for root values and array items, which are then reported with a null name and
            // Tok.None.
            switch (s.eez)
            {
                case ToJ.Null:
                    {
                        _reader.As(parentField != null ? parentField.r : null, ToJ.Enumeration, Tok.None, null);
                        break;
                    }
                case ToJ.Boolean:
                    {
                        object value = ReadBoolean();
                        // When the read yields null and a field is known, the field's efg default
                        // is reported in its place. The same rule is repeated for every scalar
                        // below.
                        value = value == null && parentField != null ? parentField.efg : value;
                        _reader.As(parentField != null ? parentField.r : null, ToJ.Boolean, Tok.None, value);
                        break;
                    }
                case ToJ.Int:
                    {
                        object value = ReadLong();
                        value = value == null && parentField != null ? parentField.efg : value;
                        // Int, Long, Bytes, String and Fixed pass the field's efh logical type
                        // through so the consumer can interpret the raw value. Float, Double,
                        // Boolean and Enumeration always report Tok.None.
                        _reader.As(parentField != null ? parentField.r : null, ToJ.Int, parentField != null ? parentField.efh : Tok.None, value);
                        break;
                    }
                case ToJ.Long:
                    {
                        object value = ReadLong();
                        value = value == null && parentField != null ? parentField.efg : value;
                        _reader.As(parentField != null ? parentField.r : null, ToJ.Long, parentField != null ? parentField.efh : Tok.None, value);
                        break;
                    }
                case ToJ.Float:
                    {
                        object value = ReadFloat();
                        value = value == null && parentField != null ? parentField.efg : value;
                        _reader.As(parentField != null ? parentField.r : null, ToJ.Float, Tok.None, value);
                        break;
                    }
                case ToJ.Double:
                    {
                        object value = ReadDouble();
                        value = value == null && parentField != null ? parentField.efg : value;
                        _reader.As(parentField != null ? parentField.r : null, ToJ.Double, Tok.None, value);
                        break;
                    }
                case ToJ.Bytes:
                    {
                        object value = ReadBytes();
                        value = value == null && parentField != null ? parentField.efg : value;
                        _reader.As(parentField != null ? parentField.r : null, ToJ.Bytes, parentField != null ? parentField.efh : Tok.None, value);
                        break;
                    }
                case ToJ.String:
                    {
                        object value = ReadString();
                        value = value == null && parentField != null ? parentField.efg : value;
                        _reader.As(parentField != null ? parentField.r : null, ToJ.String, parentField != null ? parentField.efh : Tok.None, value);
                        break;
                    }
                case ToJ.Record:
                    {
                        if (parentField != null)
                        {
                            // A record under a field gets an outer Ys/CA pair named after the
                            // field, around the inner pair that ReadRecord emits with the record's
                            // own name.
                            _reader.Ys(parentField.r);
                        }
                        ReadRecord((ToP)s);
                        if (parentField != null)
                        {
                            _reader.CA();
                        }
                        break;
                    }
                case ToJ.Enumeration:
                    {
                        object value = ReadEnum((Tou)s);
                        value = value == null && parentField != null ? parentField.efg : value;
                        _reader.As(parentField != null ? parentField.r : null, ToJ.Enumeration, Tok.None, value);
                        break;
                    }
                case ToJ.Array:
                    {
                        if (parentField != null)
                        {
                            // Array items are decoded without a field, so only this YY/CB pair
                            // carries the field name.
                            _reader.YY(parentField.r);
                        }
                        ReadArray((ToI)s);
                        if (parentField != null)
                        {
                            _reader.CB();
                        }
                        break;
                    }
                case ToJ.Map:
                    {
                        if (parentField != null)
                        {
                            _reader.YC(parentField.r);
                        }
                        ReadMap((ToS)s);
                        if (parentField != null)
                        {
                            _reader.CD();
                        }
                        break;
                    }
                case ToJ.Fixed:
                    {
                        object value = ReadFixed((Tov)s);
                        value = value == null && parentField != null ? parentField.efg : value;
                        _reader.As(parentField != null ? parentField.r : null, ToJ.Enumeration, parentField != null ? parentField.efh : Tok.None, value);
                        break;
                    }
                case ToJ.Union:
					// A union value starts with its branch index as a zigzag long. The value is
					// then decoded with that branch and the same parentField, so the union itself
					// leaves no trace in the callbacks. Example: for a null/string union, a
					// leading byte 0x02 decodes to 1 and selects the string branch.
					int branch = (int)ReadLong();
                    var unionSchema = (ToA)s;
                    Skip(unionSchema.G.th(branch), parentField);
                    break;
            }
        }

        private void ReadRecord(ToP schema)
        {
            if (_reader != null)
            {
                _reader.Ys(schema.r);
            }
            // Fields are decoded in schema order, because Avro records carry no per-field tags or
            // lengths.
            for (int i = 0; i < schema.eff.UK(); i++)
            {
                ReadField(schema.eff.th(i));
            }
            if (_reader != null)
            {
                _reader.CA();
            }
        }

        /// <summary> Read an array as defined by schema AS. An array is encoded as
        /// a series of blocks.  Each block consists of a long *COUNT* followed
        /// by COUNT array items.  A block with COUNT == 0 indicates the
        /// end of the array. </summary>
        private void ReadArray(ToI schema)
        {
            while (true)
            {
                // Each block starts with an item count, and a count of 0 ends the array. A
                // negative count means abs(count) items preceded by a byte-size long, which is
                // read and dropped because items are decoded one by one anyway.
                long i = ReadLong();
                long l = 0;
                int p;
                if (i == 0x00)
                    break;
                if (i < 0x00)
                {
                    i = Math.Abs(i);
                    ReadLong();
                }
                p = 0x00;
                // The block's item count drives this loop. Since l starts at 0 and p is never
                // negative, the second clause never extends it.
                while (i-- > 0x00 || (l -= p) > 0x00)
                {
                    int wh = _pos;
                    Skip(schema.r, null);
                    p = _pos - wh;

                }
            }
        }

        private void ReadMap(ToS schema)
        {
            while (true)
            {
                // Map blocks open with the same count framing as arrays, and each entry is a
                // string key followed by one value.
                long mcoE = this.ReadLong();
                long num = 0L;
                int num2;
                string FQW;
                Tox CSF;
                if (mcoE == 0L)
                {
                    break;
                }
                if (mcoE < 0L)
                {
                    num = Math.Abs(mcoE);
                }
                num2 = 0;
                if (mcoE == 0L)
                {
                    break;
                }
                while (mcoE-- > 0L || (num -= (long)num2) > 0L)
                {
                    int _pos2 = this._pos;
                    FQW = ReadString();
                    // Each entry is reported through a temporary Tox named after its key, with
                    // schema.r as its schema, so Tog sees the key as the field name.
                    CSF = new Tox(FQW);
                    CSF.v = schema.r;
                    Skip(schema.r, CSF);
                    num2 = this._pos - _pos2;
                }

            }
        }

        private object ReadEnum(Tou schema)
        {
            // The symbol is looked up by its position in schema.Y. Example: a byte 0x04 decodes to
            // 2 and selects the third symbol.
            int index = (int)ReadLong();
            object symbol = schema.Y.th(index);
            return symbol;
        }

        // helper fxn
        private void ReadField(Tox f)
        {
            Skip(f.v, f);
        }

        private bool ReadBoolean()
        {
            // Only a byte equal to 1 counts as true. The cursor always advances exactly one byte.
            var ret = _buffer[_pos++] == 1;
            return ret;
        }

        private float ReadFloat()
        {
            // TgH.T decodes the 4 bytes at the cursor, and ReadDouble does the same with 8 bytes
            // through TgH.J.
            var ret = TgH.T(_buffer, _pos);
            _pos += 4;
            var f = ret;
            return f;
        }

        private double ReadDouble()
        {
            var ret = TgH.J(_buffer, _pos);
            _pos += 8;
            var d = ret;
            return d;
        }

        private byte[] ReadBytes()
        {
            long len = ReadLong();
            // A negative length or one longer than the bytes left in the range throws before any
            // array is allocated.
            if (len < 0L || len > (long)(_end - _pos))
            {
                throw new IOException("Invalid bytes length " + len);
            }
            var ret = new byte[(int)len];
            ReadBuffer(ret);
            var d = ret;
            return d;
        }

        /// <summary>
        /// A long is written using n bytes where the top bit of each
        /// byte is set iff there is another byte and the other seven bits
        /// hold the zigzag-encoded value.
        /// </summary>
        private long ReadLong()
        {
            long n;
            // Up to four bytes (28 bits) are assembled inline, and a fourth byte with its high bit
            // set hands the rest to ReadLongTail. Example: bytes 0x96 0x01 give n = 0x16 ^ (0x01
            // << 7) = 150, which the zigzag step turns into 75. A single byte 0x03 gives -2.
            int b = _buffer[_pos++] & 0xFF;
            n = (b & 0x7F);
            if (b > 0x7F)
            {
                b = _buffer[_pos++] & 0xFF;
                n ^= (b & 0x7F) << 7;
                if (b > 0x7F)
                {
                    b = _buffer[_pos++] & 0xFF;
                    n ^= (b & 0x7F) << 14;
                    if (b > 0x7F)
                    {
                        b = _buffer[_pos++] & 0xFF;
                        n ^= (b & 0x7F) << 21;
                        if (b > 0x7F)
                        {
                            n = ReadLongTail(n);
                        }
                    }
                }
            }
            return (((long)((ulong)n >> 1)) ^ -(n & 1)); // back to two's-complement
        }

        private long ReadLongTail(long n)
        {
            // i starts at 1 because the byte at _pos is read without advancing. _pos then skips
            // all tail bytes at once at the end.
            int i = 1;
            int b = _buffer[_pos] & 0xFF;
            n ^= (b & 0x7FL) << 28;
            if (b > 0x7F)
            {
                b = _buffer[_pos + i++] & 0xFF;
                n ^= (b & 0x7FL) << 35;
                if (b > 0x7F)
                {
                    b = _buffer[_pos + i++] & 0xFF;
                    n ^= (b & 0x7FL) << 42;
                    if (b > 0x7F)
                    {
                        b = _buffer[_pos + i++] & 0xFF;
                        n ^= (b & 0x7FL) << 49;
                        if (b > 0x7F)
                        {
                            b = _buffer[_pos + i++] & 0xFF;
                            n ^= (b & 0x7FL) << 56;
                            if (b > 0x7F)
                            {
                                b = _buffer[_pos + i++] & 0xFF;
                                // The tenth byte contributes only its low bit at position 63. A
                                // continuation bit on it would mean more than ten bytes, which is
                                // rejected.
                                n ^= (b & 0x7FL) << 63;
                                if (b > 0x7F)
                                {
                                    throw new IOException("Invalid long encoding");
                                }
                            }
                        }
                    }
                }
            }
            _pos += i;
            return n;
        }

        private string ReadString()
        {
            long length = ReadLong();
            // The length must be non-negative, fit within the bytes left, and stay at most
            // int.MaxValue - 8 so the cast to int is exact.
            if (length > int.MaxValue - 8L || length < 0L || length > (long)(_end - _pos))
            {
                throw new IOException("Invalid String length " + length);
            }

            try
            {
                // The bytes are decoded as UTF-8 by DZ.Q. A Du failure is rethrown as IOException
                // with the cause kept.
                var s = DZ.Q(_buffer, _pos, (int)length, "utf-8");
                _pos += (int)length;
                return s;
            }
            catch (Du ex)
            {
                throw new IOException("Could not read raw Avro string", ex);
            }
        }

    }
}
