/*
 * Models one AMQP 1.0 typed value as a type code, raw payload bytes, optional child items and an
 * optional descriptor, and converts it between three forms: typed Get and Create methods, the
 * binary wire encoding, and a JSON text form. Decode reads a constructor, preceded by a descriptor
 * when the leading byte is zero, then dispatches on the code's category to primitive, list or
 * array readers that recurse into child elements. Encode mirrors this by writing the constructor
 * and then the value. ToJson and ParseJson walk the same tree through an IFK writer or reader, and
 * CopyFrom and Clone copy it. Payloads stay as raw bytes and are converted only when a Get method
 * reads them.
 */
using System;
using System.Text;
using System.Collections;
using System.Globalization;

namespace fi240Q
{
    /// <summary>
    /// An element with a descriptor is a described type: the descriptor is itself a full element
    /// and is written before this element's constructor. Container codes (list, map and array) keep
    /// their children in items, and all other codes keep their payload in data.
    /// </summary>
    internal class AmqpElement
    {

        //---Private class member
        private AmqpElement descriptor;
        /// <summary>
        /// Holds a one-byte AMQP constructor code, or for an extended code the first byte shifted
        /// left eight bits plus the second byte, so a value above 0xFF means a two-byte code. -1
        /// marks an element left unset by the default constructor or Reset.
        /// </summary>
        private int typeCode;
        /// <summary>
        /// Raw payload bytes without any width or length prefix; null for codes that carry no
        /// payload, such as null, true, false and the zero forms of uint and ulong.
        /// </summary>
        private byte[] data;
        /// <summary>
        /// Child elements for list, map and array codes, in wire order; a map stores key and value
        /// alternately. Stays null until SetItem or a decode creates it, and may hold null entries.
        /// </summary>
        private CLQ items;

        //---constructor

        public AmqpElement()
            : this(-1, null)
        {
        }

        /// <summary>
        /// Stores code and value as given, without checking that the payload length fits the code;
        /// the Create methods pick a matching pair.
        /// </summary>
        public AmqpElement(int code, byte[] value)
        {
            this.descriptor = null;
            this.typeCode = code;
            this.data = value;
            this.items = null;
        }

        //---Class method
        public int GetCategory()
        {
            // Gives the high nibble of the constructor, which selects the payload width. A
            // one-byte code keeps bits 0xF0, e.g. 0xA1 gives 0xA0. For an extended code the same
            // nibble of the first byte is recovered from bits 0xF000, e.g. 0xAF01 gives 0xA0.
            var result = this.typeCode > 0xFF ? (((this.typeCode & 0xF000) >> 8) & 0xFF) : ((this.typeCode & 0xF0));
            return result;
        }

        public bool IsArray()
        {
            // Both array codes are recognised by category: 0xE0 with a one-byte size and count,
            // 0xF0 with four-byte ones.
            var result = this.GetCategory() == (0xE0) || this.GetCategory() == (0xF0);
            return result;
        }

        public bool IsList()
        {
            // Tested by category, so the map codes 0xC1 and 0xD1 also count as lists, which
            // GetSymbolMap relies on. The empty-list code 0x45 falls in category 0x40 and does not
            // count.
            var result = this.GetCategory() == (0xC0) || this.GetCategory() == (0xD0);
            return result;
        }

        public bool IsMap()
        {
            // Unlike IsList this compares the exact code, so only 0xC1 and 0xD1 pass.
            var result = this.typeCode == ((0xC1 & 0xFF)) || this.typeCode == ((0xD1 & 0xFF));
            return result;
        }

        public int ItemCount()
        {
            // Zero when no item has been set or decoded.
            var result = this.items == null ? 0 : this.items.Count;
            return result;
        }

        public int GetTypeCode()
        {
            var result = this.typeCode;
            return result;
        }

        public byte[] GetData()
        {
            var result = this.data;
            return result;
        }

        public AmqpElement GetDescriptor()
        {
            var result = this.descriptor;
            return result;
        }

        public AmqpElement GetItem(int index)
        {
            AmqpElement result;
            // Returns null instead of throwing when the index is at or past the end or there are
            // no items. An entry that was set to null also comes back as null.
            bool exists = this.items != null && index < this.items.Count;

            if (!exists)
            {
                result = null;
            }
            else
            {
                result = (AmqpElement)this.items[index];
            }
            return result;
        }

        public bool HasItem(int index)
        {
            // True only when the slot holds an element whose code is not the AMQP null 0x40, so a
            // field that is present but null counts as absent.
            var result = this.GetItem(index) != null && !this.GetItem(index).IsNull();
            return result;
        }

        public long GetEncodedLength()
        {
            // Encodes the whole element, descriptor and children included, only to measure it, so
            // the cost grows with the size of the tree.
            var result = this.Encode().Length;
            return result;
        }

        public virtual void Reset()
        {
            // Clears all four fields back to the default constructor's values. The method is
            // virtual, so a subclass can override it to clear its own state as well.
            this.descriptor = null;
            this.typeCode = -1;
            this.data = null;
            this.items = null;
        }

        public void SetItem(AmqpElement item, int index)
        {
            // The item list is created on first use.
            if (null == this.items)
            {
                this.items = new CLQ();
            }
            // Pads with null entries until index exists, so setting index 3 on an empty element
            // leaves items 0 to 2 null. j then places item at index.
            while (this.items.Count <= index)
            {
                this.items.Add(null);
            }
            this.items.j(item, index);
        }

        public void SetDescriptor(AmqpElement value)
        {
            // The element is kept by reference, which lets DecodeArray give one descriptor object
            // to all its items.
            this.descriptor = value;
        }

        public void SetTypeCode(int code)
        {
            this.typeCode = code;
        }

        public void SetData(byte[] value)
        {
            this.data = value;
        }

        public bool IsNull()
        {
            // Only the AMQP null code counts here; a C# null entry in items is checked separately
            // by callers such as HasItem.
            var result = this.typeCode == ((0x40 & 0xFF));
            return result;
        }

        public bool IsBoolean()
        {
            // Covers the payload-free true (0x41) and false (0x42) codes and the one-byte boolean
            // form 0x56.
            var result = this.typeCode == ((0x41 & 0xFF)) || this.typeCode == ((0x42 & 0xFF)) || this.typeCode == ((0x56 & 0xFF));
            return result;
        }

        public bool GetBoolean()
        {
            if (this.typeCode == ((0x41 & 0xFF)))
            {
                return true;
            }
            else if (this.typeCode == ((0x42 & 0xFF)))
            {
                return false;
            }
            else if (this.typeCode == ((0x56 & 0xFF)))
            {
                // The one-byte form is true only for byte value 1; any other byte, 2 included,
                // reads as false.
                return this.data[0] == 1;
            }
            else
            {
                // Every Get conversion called on the wrong code throws IUF with 604.
                throw new IUF(604, "Cannot convert to boolean.");
            }
        }

        public bool IsUByte()
        {
            var result = this.typeCode == ((0x50 & 0xFF));
            return result;
        }

        public int GetUByte()
        {
            if (this.typeCode == ((0x50 & 0xFF)))
            {
                // The mask gives the byte as 0 to 255.
                return this.data[0] & 0xFF;
            }
            else
            {
                throw new IUF(604, "Cannot convert to ubyte.");
            }
        }

        public bool IsUShort()
        {
            var result = this.typeCode == 0x60;
            return result;
        }

        public int GetUShort()
        {
            if (this.typeCode == 0x60)
            {
                // KWe.j reads two bytes from offset 0. The 0xFFFF mask keeps the result in 0 to
                // 65535, whatever sign KWe.j returns it with.
                return KWe.j(this.data, 0, 2) & 0xFFFF;
            }
            else
            {
                throw new IUF(604, "Cannot convert to ushort.");
            }
        }

        public bool IsUInt()
        {
            var result = this.typeCode == ((0x43 & 0xFF)) || this.typeCode == ((0x52 & 0xFF)) || this.typeCode == ((0x70 & 0xFF));
            return result;
        }

        public long GetUInt()
        {
            // Three encodings share one value here: 0x43 is zero with no payload, 0x52 is one
            // unsigned byte and 0x70 is four bytes.
            if (this.typeCode == ((0x43 & 0xFF)))
            {
                return 0;
            }
            else if (this.typeCode == ((0x52 & 0xFF)))
            {
                return this.data[0] & 0xFF;
            }
            else if (this.typeCode == ((0x70 & 0xFF)))
            {
                // The mask keeps the low 32 bits as a non-negative long, so a four-byte payload
                // that KWe.j reads as the int -1 comes back as 4294967295.
                return KWe.j(this.data, 0, 4) & 0xFFFFFFFF;
            }
            else
            {
                throw new IUF(604, "Cannot convert to uint.");
            }
        }

        public bool IsULong()
        {
            var result = this.typeCode == ((0x44 & 0xFF)) || this.typeCode == ((0x53 & 0xFF)) || this.typeCode == ((0x80 & 0xFF));
            return result;
        }

        public long GetULong()
        {
            // Same three-way layout as GetUInt: 0x44 is zero with no payload, 0x53 is one byte and
            // 0x80 is eight bytes read through KWe.Q.
            if (this.typeCode == ((0x44 & 0xFF)))
            {
                return 0;
            }
            else if (this.typeCode == ((0x53 & 0xFF)))
            {
                return this.data[0] & 0xFF;
            }
            else if (this.typeCode == ((0x80 & 0xFF)))
            {
                return KWe.Q(this.data, 0, 8);
            }
            else
            {
                throw new IUF(604, "Cannot convert to ulong.");
            }
        }

        public bool IsByte()
        {
            var result = this.typeCode == ((0x51 & 0xFF));
            return result;
        }

        public byte GetByte()
        {
            if (this.typeCode == ((0x51 & 0xFF)))
            {
                // The return type is the unsigned C# byte, so the signed AMQP value -1 comes back
                // as 255.
                return this.data[0];
            }
            else
            {
                throw new IUF(604, "Cannot convert to byte.");
            }
        }

        public bool IsShort()
        {
            var result = this.typeCode == ((0x61 & 0xFF));
            return result;
        }

        public short GetShort()
        {
            if (this.typeCode == ((0x61 & 0xFF)))
            {
                // The cast keeps the low 16 bits, so a read result of 0xFFFF becomes -1.
                return (short)KWe.j(this.data, 0, 2);
            }
            else
            {
                throw new IUF(604, "Cannot convert to short.");
            }
        }

        public bool IsInt()
        {
            var result = this.typeCode == ((0x54 & 0xFF)) || this.typeCode == ((0x71 & 0xFF));
            return result;
        }

        public int GetInt()
        {
            if (this.typeCode == ((0x54 & 0xFF)))
            {
                // The small int form holds a signed byte, so byte 0xFF gives -1. The same holds
                // for the small long form below.
                return (sbyte)this.data[0];
            }
            else if (this.typeCode == ((0x71 & 0xFF)))
            {
                // The wide int form reads four bytes through KWe.j.
                return KWe.j(this.data, 0, 4);
            }
            else
            {
                throw new IUF(604, "Cannot convert to int.");
            }
        }

        public bool IsLong()
        {
            var result = this.typeCode == ((0x55 & 0xFF)) || this.typeCode == ((0x81 & 0xFF));
            return result;
        }

        public long GetLong()
        {
            if (this.typeCode == ((0x55 & 0xFF)))
            {
                return (sbyte)this.data[0];
            }
            else if (this.typeCode == ((0x81 & 0xFF)))
            {
                // The wide long form reads eight bytes through KWe.Q.
                return KWe.Q(this.data, 0, 8);
            }
            else
            {
                throw new IUF(604, "Cannot convert to long.");
            }
        }

        public float GetFloat()
        {
            if (this.typeCode == (0x72 & 0xFF))
            {
                // BytesToFloat rejects any payload that is not exactly four bytes.
                return BytesToFloat(this.data);
            }
            else
            {
                throw new IUF(604, "Cannot convert to float.");
            }
        }

        public double GetDouble()
        {
            if (this.typeCode == (0x82 & 0xFF))
            {
                return BytesToDouble(this.data);
            }
            else
            {
                throw new IUF(604, "Cannot convert to double.");
            }
        }

        public byte[] GetDecimal()
        {
            // The payload length is checked before the code. A decimal passes only with 4, 8 or 16
            // bytes under code 0x74, 0x84 or 0x94, and its bytes are returned as they are, with no
            // numeric conversion.
            if (this.data.Length != 0x04 && this.data.Length != 0x08 && this.data.Length != 0x10)
            {
                throw new IUF(604, "Cannot convert to decimal.");
            }
            if (this.typeCode != (0x74 & 0xFF) && this.typeCode != (0x84 & 0xFF) && this.typeCode != (0x94 & 0xFF))
                throw new IUF(604, "Cannot convert to decimal.");
            return this.data;
        }

        public char GetChar()
        {
            if (this.typeCode == (0x73 & 0xFF))
            {
                // BytesToChar decodes the payload as big-endian UTF-32 and keeps only the first
                // char.
                return BytesToChar(this.data);
            }
            else
            {
                throw new IUF(604, "Cannot convert to char.");
            }
        }

        public string GetUuid()
        {
            if (this.typeCode == (0x98 & 0xFF))
            {
                // KWe.FF turns the payload into text; FormatValue uses the same routine for binary
                // and decimal values.
                return KWe.FF(this.data);
            }
            else
            {
                throw new IUF(604, "Cannot convert to UUID.");
            }
        }

        public byte[] GetBinary()
        {
            if (this.typeCode == (0xA0 & 0xFF) || this.typeCode == (0xB0 & 0xFF))
            {
                // Returns the payload array itself, without a length prefix. 0xA0 and 0xB0 differ
                // only in the width of that prefix on the wire.
                return this.data;
            }
            else
            {
                throw new IUF(604, "Cannot convert to binary.");
            }
        }

        public bool IsString()
        {
            var result = this.typeCode == (0xA1 & 0xFF) || this.typeCode == (0xB1 & 0xFF);
            return result;
        }

        public string GetString()
        {
            if (this.typeCode == (0xA1 & 0xFF) || this.typeCode == (0xB1 & 0xFF))
            {
                // String and symbol payloads are both turned into text by KWe.Fd, but they are
                // built by different routines: KWe.FV for strings and KWe.Fj for symbols.
                return KWe.Fd(this.data);
            }
            else
            {
                throw new IUF(604, "Cannot convert to string.");
            }
        }

        public bool IsSymbol()
        {
            var result = this.typeCode == (0xA3 & 0xFF) || this.typeCode == (0xB3 & 0xFF);
            return result;
        }

        public string GetSymbol()
        {
            if (this.typeCode == (0xA3 & 0xFF) || this.typeCode == (0xB3 & 0xFF))
            {
                return KWe.Fd(this.data);
            }
            else
            {
                throw new IUF(604, "Cannot convert to symbol.");
            }
        }

        public string[] GetSymbolArray()
        {
            // Three shapes are accepted. AMQP null gives null, a single symbol is wrapped in a
            // one-element array, and an array gives one entry per item, e.g. an array of the
            // symbols a and b gives {"a", "b"}. Any item that is not a symbol makes GetSymbol
            // throw.
            if (this.IsNull())
            {
                return null;
            }
            else if (!this.IsArray())
            {
                String[] values = {this.GetSymbol()};
                return values;
            }
            else
            {
                String[] values;
                values = new string[this.ItemCount()];
                for (int index = 0; index < this.ItemCount(); ++index)
                {
                    values[index] = this.GetItem(index).GetSymbol();
                }
                return values;
            }
        }

        public System.Collections.Hashtable GetSymbolMap()
        {
            // Needs a list-category element with an even item count. Maps qualify because IsList
            // tests the category. Items are read as alternating key and value symbols, e.g. four
            // items k1, v1, k2, v2 give two entries. A key or value that is not a symbol throws.
            if (this.IsNull())
            {
                return null;
            }
            else if (!(this.IsList() && this.ItemCount() % 2 == 0))
            {
                throw new IUF(604, "Parse Map Failed.");
            }
            else
            {
                System.Collections.Hashtable table;
                table = new System.Collections.Hashtable();
                for (int index = 0; index < this.ItemCount(); index += 2)
                {
                    KWN.v(table, this.GetItem(index).GetSymbol(), this.GetItem(index + 1).GetSymbol());
                }
                return table;
            }
        }

        public bool IsTimestamp()
        {
            var result = this.typeCode == (0x83 & 0xFF);
            return result;
        }

        public long GetTimestamp()
        {
            // The eight bytes are read through KWe.Q and returned as a long, with no conversion to
            // a date type.
            if (this.typeCode == (0x83 & 0xFF))
            {
                return KWe.Q(this.data, 0, 8);
            }
            else
            {
                throw new IUF(604, "Cannot convert to timestamp.");
            }
        }

        public long GetDescriptorCode()
        {
            // Treats the descriptor as a numeric ulong code, with zero meaning no descriptor. A
            // descriptor in any other form, such as a symbol, throws from GetULong.
            if (null != this.descriptor)
            {
                return this.descriptor.GetULong();
            }
            else
            {
                return 0;
            }
        }

        public static AmqpElement CreateBoolean(bool value)
        {
            // Uses the payload-free true and false codes, never the one-byte 0x56 form.
            var result = new AmqpElement(value ? (0x41 & 0xFF) : (0x42 & 0xFF), null);
            return result;
        }

        public static AmqpElement CreateUByte(int value)
        {
            // Only the low eight bits of value are kept, so 256 becomes 0 and 300 becomes 44.
            var result = new AmqpElement((0x50 & 0xFF), new byte[] {

                unchecked((byte)(value & 0xFF))

            }
            );
            return result;
        }

        public static AmqpElement CreateUShort(int value)
        {
            // Masks to 16 bits and writes two bytes through ToBytes, e.g. 70000 is stored as 4464.
            var result = new AmqpElement(0x60, AmqpElement.ToBytes((int)(value & 0xFFFF), 2));
            return result;
        }

        public static AmqpElement CreateUInt(long value)
        {
            AmqpElement result;
            // Picks the smallest form. 0 takes 0x43 with no payload, 1 to 255 take 0x52 with one
            // byte, and anything else takes 0x70 with four bytes, e.g. 300 gives 0x70. A negative
            // value also goes to the four-byte form and keeps only its low 32 bits.
            if (value == 0)
            {
                result = new AmqpElement((0x43 & 0xFF), null);
            }
            else if (value <= 0xFF && value > 0)
            {
                result = new AmqpElement((0x52 & 0xFF), new byte[] {

                    unchecked((byte)(value & 0xFF))

                }
                );
            }
            else
            {
                result = new AmqpElement((0x70 & 0xFF), AmqpElement.ToBytes(value & 0xFFFFFFFF, 4));
            }
            return result;
        }

        public static AmqpElement CreateULong(long value)
        {
            AmqpElement result;
            // Makes the same choice as CreateUInt with the ulong codes 0x44, 0x53 and 0x80. The
            // eight-byte form takes value whole, so a negative long keeps all 64 bits.
            if (value == 0)
            {
                result = new AmqpElement((0x44 & 0xFF), null);
            }
            else if (value <= 0xFF && value > 0)
            {
                result = new AmqpElement((0x53 & 0xFF), new byte[] { unchecked((byte)(value & 0xFF)) });
            }
            else
            {
                result = new AmqpElement((0x80 & 0xFF), AmqpElement.ToBytes(value, 8));
            }
            return result;
        }

        public static AmqpElement CreateInt(int value)
        {
            AmqpElement result;
            // Values from -126 to 127 use the one-byte form 0x54, e.g. -5 is stored as byte 0xFB
            // and GetInt reads it back as -5. -127, -128 and anything wider use the four-byte form
            // 0x71.
            if (-0x7F < value && value < 0x80)
            {
                result = new AmqpElement((0x54 & 0xFF), new byte[] { unchecked((byte)(value & 0xFF)) });
            }
            else
            {
                result = new AmqpElement((0x71 & 0xFF), AmqpElement.ToBytes((long)(value), 4));
            }
            return result;
        }

        public static AmqpElement CreateLong(long value)
        {
            AmqpElement result;
            // Uses the same bounds as CreateInt: -126 to 127 take the one-byte form 0x55, and
            // everything else takes eight bytes under 0x81.
            if (-0x7F < value && value < 0x80)
            {
                result = new AmqpElement((0x55 & 0xFF), new byte[] { unchecked((byte)(value & 0xFF)) });
            }
            else
            {
                result = new AmqpElement((0x81 & 0xFF), AmqpElement.ToBytes(value, 8));
            }
            return result;
        }

        public static AmqpElement CreateBinary(byte[] value)
        {
            AmqpElement result;
            // Payloads shorter than 255 bytes take 0xA0 with a one-byte length prefix, and 255
            // bytes or more take 0xB0 with a four-byte prefix. The array reference is stored as
            // given.
            if (value.Length < 255)
            {
                result = new AmqpElement((0xA0 & 0xFF), value);
            }
            else
            {
                result = new AmqpElement((0xB0 & 0xFF), value);
            }
            return result;
        }

        public static AmqpElement CreateString(string value)
        {
            // The choice is made on the byte count that KWe.FV produces, not on the character
            // count.
            byte[] bytes = KWe.FV(value);
            AmqpElement result;
            if (bytes.Length < 255)
            {
                result = new AmqpElement((0xA1 & 0xFF), bytes);
            }
            else
            {
                result = new AmqpElement((0xB1 & 0xFF), bytes);
            }
            return result;
        }

        public static AmqpElement CreateSymbol(string value)
        {
            AmqpElement result;
            // Here the choice is made on value.Length, the character count of the string, before
            // KWe.Fj builds the bytes.
            if (value.Length < 255)
            {
                result = new AmqpElement((0xA3 & 0xFF), KWe.Fj(value));
            }
            else
            {
                result = new AmqpElement((0xB3 & 0xFF), KWe.Fj(value));
            }
            return result;
        }

        //---public method
        public string GetStringOrDefault(AmqpElement element, string defaultValue)
        {
            // A missing element and an AMQP null both give defaultValue. Any other code is read
            // with GetString, which throws if it is not a string. The other OrDefault methods
            // below follow the same rule, and none of them uses the state of this instance.
            var result = null == element || element.GetTypeCode() == (0x40 & 0xFF) ? defaultValue : element.GetString();
            return result;
        }

        public long GetUIntOrDefault(AmqpElement element, long defaultValue)
        {
            var result = null == element || element.GetTypeCode() == (0x40 & 0xFF) ? defaultValue : element.GetUInt();
            return result;
        }

        public int GetUShortOrDefault(AmqpElement element, int defaultValue)
        {
            var result = null == element || element.GetTypeCode() == (0x40 & 0xFF) ? defaultValue : element.GetUShort();
            return result;
        }

        public string[] GetSymbolArrayOrDefault(AmqpElement element)
        {
            var result = null == element || element.GetTypeCode() == (0x40 & 0xFF) ? null : element.GetSymbolArray();
            return result;
        }

        public System.Collections.Hashtable GetSymbolMapOrDefault(AmqpElement element)
        {
            var result = null == element || element.GetTypeCode() == (0x40 & 0xFF) ? null : element.GetSymbolMap();
            return result;
        }

        public bool GetBooleanOrDefault(AmqpElement element, bool defaultValue)
        {
            var result = null == element || element.GetTypeCode() == (0x40 & 0xFF) ? defaultValue : element.GetBoolean();
            return result;
        }

        public int GetUByteOrDefault(AmqpElement element)
        {
            // The default is fixed at 0 here instead of being passed in.
            var result = null == element || element.GetTypeCode() == (0x40 & 0xFF) ? 0 : element.GetUByte();
            return result;
        }

        public long GetULongOrDefault(AmqpElement element, long defaultValue)
        {
            var result = null == element || element.GetTypeCode() == (0x40 & 0xFF) ? defaultValue : element.GetULong();
            return result;
        }

        public string GetSymbolOrDefault(AmqpElement element, string defaultValue)
        {
            var result = null == element || element.GetTypeCode() == (0x40 & 0xFF) ? defaultValue : element.GetSymbol();
            return result;
        }

        public static System.Collections.Hashtable ToPropertyTable(AmqpElement element)
        {
            // Returns an empty table, never null, for a missing element, an AMQP null, or anything
            // that is not one of the exact map codes.
            if (null == element || element.IsNull() || !(element.IsMap()))
            {
                return new System.Collections.Hashtable();
            }
            System.Collections.Hashtable table;
            table = new System.Collections.Hashtable();
            // Walks the key/value pairs two items at a time. Pairs whose key is neither a string
            // nor a symbol are skipped.
            for (int index = 0; index < element.ItemCount(); index += 2)
            {
                AmqpElement keyElement = element.GetItem(index);
                AmqpElement valueElement = element.GetItem(index + 1);
                string key;
                string value;
                if (keyElement.IsString())
                {
                    key = keyElement.GetString();
                }
                else if (keyElement.IsSymbol())
                {
                    key = keyElement.GetSymbol();
                }
                else
                {
                    continue;
                }
                // Each value is flattened to text. AMQP null becomes "(null)", numbers use C#
                // string concatenation, and booleans come out as True or False from bool.ToString.
                // A byte value is printed from GetByte, so it falls in the 0 to 255 range.
                if (valueElement.IsNull())
                {
                    value = "(null)";
                }
                else if (valueElement.IsBoolean())
                {
                    value = "" + valueElement.GetBoolean();
                }
                else if (valueElement.IsUByte())
                {
                    value = "" + valueElement.GetUByte();
                }
                else if (valueElement.IsUShort())
                {
                    value = "" + valueElement.GetUShort();
                }
                else if (valueElement.IsUInt())
                {
                    value = "" + valueElement.GetUInt();
                }
                else if (valueElement.IsULong())
                {
                    value = "" + valueElement.GetULong();
                }
                else if (valueElement.IsByte())
                {
                    value = "" + valueElement.GetByte();
                }
                else if (valueElement.IsShort())
                {
                    value = "" + valueElement.GetShort();
                }
                else if (valueElement.IsInt())
                {
                    value = "" + valueElement.GetInt();
                }
                else if (valueElement.IsLong())
                {
                    value = "" + valueElement.GetLong();
                }
                else if (valueElement.IsTimestamp())
                {
                    value = "" + valueElement.GetTimestamp();
                }
                else if (valueElement.IsSymbol())
                {
                    value = valueElement.GetSymbol();
                }
                else if (valueElement.IsString())
                {
                    value = valueElement.GetString();
                }
                else
                {
                    // Types with no branch above, such as float, double, uuid, binary and nested
                    // lists, become a marker that holds the decimal type code, e.g. a double gives
                    // "unsupported type(130)".
                    value = "" + "unsupported type(" + valueElement.GetTypeCode() + ")";
                }
                KWN.v(table, key, value);
            }
            return table;
        }

        public void CopyFrom(AmqpElement source)
        {
            // The data reference is copied, so source and copy share one payload array. The
            // descriptor and each child are copied element by element through recursive CopyFrom
            // calls, and null children stay null.
            this.SetData(source.GetData());
            this.SetTypeCode(source.GetTypeCode());
            // A source without a descriptor leaves this element's existing descriptor in place,
            // and items past the source's count are not removed. The copy is exact only on an
            // element that has neither, such as the fresh one Clone creates.
            if (null != source.GetDescriptor())
            {
                this.SetDescriptor(new AmqpElement());
                this.GetDescriptor().CopyFrom(source.GetDescriptor());
            }
            for (int index = 0; index < source.ItemCount(); ++index)
            {
                AmqpElement copy = new AmqpElement();
                

                if (null == source.GetItem(index))
                {
                    copy = null;

                }
                else
                {
                    copy.CopyFrom(source.GetItem(index));
                }
                this.SetItem(copy, index);
            }
        }

        //\\-----About endec
        public virtual byte[] Encode()
        {
            // The wire form is the constructor bytes, descriptor included, followed by the value
            // bytes. EncodeValue gives null for codes with no payload, and then only the
            // constructor is written, e.g. CreateBoolean(true) encodes as the single byte 0x41,
            // while CreateUInt(7) gives 0x52 then 0x07.
            CxL buffer = new CxL();

            buffer.I(this.EncodeConstructor());
            byte[] body = this.EncodeValue();
            if (null != body)
            {
                buffer.I(body);
            }

            byte[] result = buffer.u();
            return result;
        }

        private String GetTypeName(bool compact)
        {
            String name;
            // In compact mode null, the booleans and strings get an empty name, since
            // ParseJsonValue can read those back from an untyped value. Codes that match no case
            // below also get an empty name.
            if (compact &&
                (this.typeCode == (0x40 & 0xFF) ||
                this.typeCode == (0x56 & 0xFF) ||
                this.typeCode == (0x42 & 0xFF) ||
                this.typeCode == (0x41 & 0xFF) ||
                this.typeCode == (0xB1 & 0xFF) ||
                this.typeCode == (0xA1 & 0xFF)))
            {
                name = "";
            }
            else
            {
                switch (this.typeCode)
                {
                    case 0x40:
                        name = "null"; //0x40 & 0xFF
                        break;
                    case 0x41:
                    case 0x42:
                    case 0x56:
                        name = "boolean";
                        break;
                    case 0x43:
                    case 0x52:
                    case 0x70:
                        name = "uint";
                        break;
                    case 0x44:
                    case 0x53:
                    case 0x80:
                        name = "ulong";
                        break;
                    case 0x50:
                        name = "ubyte";
                        break;
                    case 0x60:
                        name = "ushort";
                        break;
                    case 0x51:
                        name = "byte";
                        break;
                    case 0x61:
                        name = "short";
                        break;
                    case 0x72:
                        name = "float";
                        break;
                    case 0x82:
                        name = "double";
                        break;
                    case 0x74:
                    case 0x84:
                    case 0x94:
                        name = "decimal";
                        break;
                    case 0x73:
                        name = "char";
                        break;
                    case 0x83:
                        name = "timestamp";
                        break;
                    case 0x54:
                    case 0x71:
                        name = "int";
                        break;
                    case 0x55:
                    case 0x81:
                        name = "long";
                        break;
                    case 0x98:
                        name = "uuid";
                        break;
                    case 0xA0:
                    case 0xB0:
                        name = "binary";
                        break;
                    case 0xA1:
                    case 0xB1:
                        name = "string";
                        break;
                    case 0xA3:
                    case 0xB3:
                        name = "symbol";
                        break;
                    // 0x45 is the empty-list code and gets the same name as the other list codes.
                    case 0x45:
                    case 0xC0:
                    case 0xD0:
                        name = "list";
                        break;
                    case 0xC1:
                    case 0xD1:
                        name = "map";
                        break;
                    case 0xE0:
                    case 0xF0:
                        name = "array";
                        break;
                    default:
                        name = "";
                        break;
                }
            }
            return name;
        }

        private string FormatValue(bool compact, int[] kind)
        {
            string text;
            // Returns the value as text and reports through kind[0] how the writer should treat
            // it: 5 for null, 4 for booleans, 3 for numbers and timestamps, 2 for text-like values
            // and 1 for containers. ParseJsonValue reads the same 5, 4 and 2 codes back from an
            // untyped value.
            switch (this.typeCode)
            {
                case 0x40:
                    kind[0] = 5;
                    text = "null"; //0x40 & 0xFF
                    break;
                case 0x41:
                case 0x42:
                case 0x56:
                    kind[0] = 4;
                    text = "" + this.GetBoolean();
                    break;
                case 0x43:
                case 0x52:
                case 0x70:
                    kind[0] = 3;
                    text = "" + this.GetUInt();
                    break;
                case 0x44:
                case 0x53:
                case 0x80:
                    kind[0] = 3;
                    text = "" + this.GetULong();
                    break;
                case 0x50:
                    kind[0] = 3;
                    text = "" + this.GetUByte();
                    break;
                case 0x60:
                    kind[0] = 3;
                    text = "" + this.GetUShort();
                    break;
                case 0x51:
                    kind[0] = 3;
                    text = "" + this.GetByte();
                    break;
                case 0x61:
                    kind[0] = 3;
                    text = "" + this.GetShort();
                    break;
                case 0x72:
                    kind[0] = 3;
                    text = this.GetFloat().ToString(CultureInfo.InvariantCulture);
                    break;
                case 0x82:
                    kind[0] = 3;
                    text = "" + this.GetDouble();
                    break;
                case 0x74:
                case 0x84:
                case 0x94:
                    kind[0] = 2;
                    text = KWe.FF(this.GetDecimal());
                    break;
                case 0x73:
                    kind[0] = 2;
                    text = "" + this.GetChar();
                    break;
                case 0x83:
                    kind[0] = 3;
                    text = "" + this.GetTimestamp();
                    break;
                case 0x54:
                case 0x71:
                    kind[0] = 3;
                    text = "" + this.GetInt();
                    break;
                case 0x55:
                case 0x81:
                    kind[0] = 3;
                    text = "" + this.GetLong();
                    break;
                case 0x98:
                    kind[0] = 2;
                    text = this.GetUuid();
                    break;
                case 0xA0:
                case 0xB0:
                    kind[0] = 2;
                    text = KWe.FF(this.GetBinary());
                    break;
                case 0xA1:
                case 0xB1:
                    kind[0] = 2;
                    text = this.GetString();
                    break;
                case 0xA3:
                case 0xB3:
                    kind[0] = 2;
                    text = this.GetSymbol();
                    break;
                case 0x45:
                case 0xC0:
                case 0xC1:
                case 0xD0:
                case 0xD1:
                case 0xE0:
                case 0xF0:
                    kind[0] = 1;
                    // Containers are rendered as a nested JSON sequence. Each child is turned into
                    // its own JSON by ToJson and appended with ew, and a null entry is written as
                    // a null value with kind 5. Maps are written like lists, with keys and values
                    // alternating.
                    IFK writer = new IFK(null, new Object());
                    writer.Oj();
                    for (int index = 0; index < this.ItemCount(); ++index)
                    {
                        if (null == this.GetItem(index))
                        {
                            writer.tq(null, 5);
                        }
                        else
                        {
                            writer.ew(this.GetItem(index).ToJson(compact));
                        }
                    }
                    writer.OQ();
                    text = writer.F();
                    break;
                default:
                    text = "";
                    break;
            }
            return text;
        }


        private void WriteValue(IFK writer, bool compact)
        {
            // Writes either a bare value or a type and value pair. A bare value is written when
            // KWe.Fe holds for the name, which is the case for the empty compact names. With a
            // descriptor the value still goes under a "value" key, inside the object that ToJson
            // has opened.
            String name = this.GetTypeName(compact);
            int[] kind = new int[1];
            String text = this.FormatValue(compact, kind);

            // The pair gets its own OC/OI bracket only when there is no descriptor. A described
            // element writes into the object that ToJson already opened.
            if (!(this.descriptor != null || KWe.Fe(name)))
                writer.OC();

            if (KWe.Fe(name))
            {
                if (null == this.descriptor)
                {
                    writer.tq(text, kind[0]);

                }
                else
                {
                    writer.F("value", text, kind[0]);
                }

            }
            else
            {
                // The type name is written with kind 2, the same kind as text values.
                writer.F("type", name, 2);
                writer.F("value", text, kind[0]);
            }

            if (!(this.descriptor != null || KWe.Fe(name)))
                writer.OI();
        }

        public string ToJson(bool compact)
        {
            IFK writer = new IFK(null, new Object());
            // An undescribed element is written as its value alone. A described one becomes one
            // object holding a "descriptor" key, whose nested JSON is inserted with kind 6,
            // followed by the keys from WriteValue. ParseJson looks for that same descriptor key.
            if (null == this.descriptor)
            {
                this.WriteValue(writer, compact);
            }
            if (null != this.descriptor)
            {
                writer.OC();

                writer.T("descriptor");
                writer.tq(this.descriptor.ToJson(compact), 6);

                this.WriteValue(writer, compact);
                writer.OI();
            }
            string json = writer.F();
            return json;
        }

        public void ParseJson(string json)
        {
            IFK reader = new IFK(null, new Object());
            // The reader is configured before e loads the text. Every query that follows addresses
            // a node under /json.
            reader.NP("ShowXTextForComplexElement=true");
            reader.w(true);
            reader.e(json);
            reader.Oh();

            // Both tests query the same path, so exactly one branch runs.
            if (!this.HasDescriptor(reader))
            {
                this.ParseJsonValue(reader);
            }
            if (this.HasDescriptor(reader))
            {
                this.descriptor = new AmqpElement();

                // The descriptor's node text is parsed recursively as a complete element.
                // ParseJsonValue then reads this element's own type and value with absolute paths,
                // so the reader move made by ReadNode does not affect it.
                this.descriptor.ParseJson(this.ReadNode(reader, "/json/descriptor"));
                this.ParseJsonValue(reader);
            }
        }

        private void ParseJsonValue(IFK reader)
        {
            // Two JSON shapes are accepted: a typed object with "type" and "value" keys, and an
            // untyped value that must be null, a boolean or a string.
            if (reader.ee("/json/type"))
            {
                reader.x("/json/type");
                string typeName = this.UnquoteJson(reader.L());

                reader.x("/json/value");
                if (typeName.Equals("list") || typeName.Equals("map") || typeName.Equals("array"))
                {
                    // Children are addressed by one-based position, so the first child is
                    // /json/value/[1]. Each child's node text is parsed as a full element, which
                    // may be typed, untyped or described.
                    CLQ children = reader.h();
                    for (int index = 0; index < children.Count; ++index)
                    {
                        AmqpElement child = new AmqpElement();
                        child.ParseJson(this.ReadNode(reader, "/json/value/[" + (index + 1) + "]"));
                        this.SetItem(child, index);
                    }

                    // The compact code is set first so that GetEncodedLength can measure the
                    // element. With fewer than 255 items and an encoding under 255 bytes the
                    // compact code stays; otherwise the wide code 0xD0, 0xD1 or 0xF0 is used. For
                    // example, a list of three small ints keeps 0xC0.
                    this.typeCode = typeName.Equals("list") ? (0xC0 & 0xFF) : (typeName.Equals("map") ? (0xC1 & 0xFF) : (0xE0 & 0xFF));
                    bool isSmall = this.ItemCount() < 255 && this.GetEncodedLength() < 255;
                    if (typeName.Equals("list"))
                    {
                        this.typeCode = isSmall ? (0xC0 & 0xFF) : (0xD0 & 0xFF);

                    }
                    if (typeName.Equals("map"))
                    {
                        this.typeCode = isSmall ? (0xC1 & 0xFF) : (0xD1 & 0xFF);

                    }
                    if (typeName.Equals("array"))
                    {
                        this.typeCode = isSmall ? (0xE0 & 0xFF) : (0xF0 & 0xFF);

                    }
                }
                else
                {
                    // Scalar text is unquoted before parsing, so for numeric types a JSON string
                    // "5" and a bare 5 give the same result.
                    string text = this.UnquoteJson(reader.L());
                    if ("ubyte".Equals(typeName))
                    {
                        this.typeCode = (0x50 & 0xFF);
                        // The number from KWe.OC keeps only its low eight bits, so 256 becomes 0.
                        this.data = new byte[] { unchecked((byte)(KWe.OC(text) & 0xFF)) }
                        ;
                    }
                    else if ("byte".Equals(typeName))
                    {
                        this.typeCode = (0x51 & 0xFF);
                        // The low eight bits are kept, so negative byte values wrap, e.g. -1 is
                        // stored as 0xFF. The short case masks to 0xFFFF in the same way.
                        this.data = new byte[] { unchecked((byte)(KWe.OC(text) & 0xFF)) }
                        ;
                    }
                    else if ("ushort".Equals(typeName))
                    {
                        this.typeCode = (0x60);
                        // Both short types store the low 16 bits in two bytes. For example, -1 as
                        // a short is stored as 0xFFFF, and GetShort gives -1 back.
                        this.data = AmqpElement.ToBytes(KWe.OC(text) & 0xFFFF, 2);
                    }
                    else if ("short".Equals(typeName))
                    {
                        this.typeCode = (0x61);
                        this.data = AmqpElement.ToBytes(KWe.OC(text) & 0xFFFF, 2);
                    }
                    else if ("uint".Equals(typeName))
                    {
                        // The integer types go through the Create methods so the smallest encoding
                        // is picked, e.g. uint 0 becomes 0x43 with no payload and uint 200 becomes
                        // 0x52 with one byte. CopyFrom then moves the code and data into this
                        // element. long.Parse throws on text that is not an integer.
                        long number = long.Parse(text);
                        this.CopyFrom(AmqpElement.CreateUInt(number));
                    }
                    else if ("int".Equals(typeName))
                    {
                        long number = long.Parse(text);
                        this.CopyFrom(AmqpElement.CreateInt((int)number));
                    }
                    else if ("ulong".Equals(typeName))
                    {
                        long number = long.Parse(text);
                        this.CopyFrom(AmqpElement.CreateULong(number));
                    }
                    else if ("long".Equals(typeName))
                    {
                        long number = long.Parse(text);
                        this.CopyFrom(AmqpElement.CreateLong(number));
                    }
                    else if ("timestamp".Equals(typeName))
                    {
                        long number = long.Parse(text);
                        this.typeCode = (0x83 & 0xFF);

                        // Timestamps are always written in the eight-byte form 0x83.
                        this.data = AmqpElement.ToBytes(number, 8);
                    }
                    else if ("binary".Equals(typeName))
                    {
                        // KWe.FC turns the text back into bytes. Their length then picks the
                        // one-byte or four-byte length code, with 255 the first length that uses
                        // the wide code.
                        this.data = KWe.FC(text);
                        this.typeCode = this.data.Length < 255 ? (0xA0 & 0xFF) : (0xB0 & 0xFF);
                    }
                    else if ("symbol".Equals(typeName))
                    {
                        this.data = KWe.Fj(text);
                        this.typeCode = this.data.Length < 255 ? (0xA3 & 0xFF) : (0xB3 & 0xFF);
                    }
                    else if ("null".Equals(typeName))
                    {
                        this.data = null;
                        this.typeCode = (0x40 & 0xFF);
                    }
                    else if ("boolean".Equals(typeName))
                    {
                        this.data = null;
                        // Any text other than exactly true, True included, gives false.
                        this.typeCode = text.Equals("true") ? (0x41 & 0xFF) : (0x42 & 0xFF);
                    }
                    else if ("string".Equals(typeName))
                    {
                        this.data = KWe.FV(text);
                        this.typeCode = this.data.Length < 255 ? (0xA1 & 0xFF) : (0xB1 & 0xFF);
                    }
                    else if ("float".Equals(typeName))
                    {
                        float number = float.Parse(text);
                        // FloatToBytes stores the parsed value as four bytes in big-endian order.
                        this.data = AmqpElement.FloatToBytes(number);
                        this.typeCode = 0x72;
                    }
                    else if ("double".Equals(typeName))
                    {
                        double number = double.Parse(text);
                        this.data = AmqpElement.DoubleToBytes(number);
                        this.typeCode = 0x82;
                    }
                    else if ("decimal".Equals(typeName))
                    {
                        this.data = KWe.FC(text);

                        // The payload length picks the decimal width: 4 bytes give 0x74, 8 give
                        // 0x84 and 16 give 0x94.
                        if (this.data.Length == 4)
                        {
                            this.typeCode = 0x74;
                        }
                        else if (this.data.Length == 8)
                        {
                            this.typeCode = 0x84;
                        }
                        else if (this.data.Length == 16)
                        {
                            this.typeCode = 0x94;
                        }
                    }
                    else if ("char".Equals(typeName))
                    {
                        // Only the first character of the unquoted text is used, and empty text
                        // makes the index throw.
                        this.data = AmqpElement.CharToBytes(text[0]);
                        this.typeCode = 0x73;
                    }
                    else if ("uuid".Equals(typeName))
                    {
                        this.data = KWe.FC(text);
                        this.typeCode = 0x98;
                    }
                    else
                    {
                        // An unknown type name throws IUF with 202, the same code used for an
                        // untyped value that cannot be read.
                        throw new IUF(202, "Unsupported json type.");
                    }

                }
            }
            else
            {
                // An untyped value is read from /json/value when present, otherwise from the root,
                // so a bare JSON value such as true parses directly.
                if (reader.ee("/json/value"))
                {
                    reader.x("/json/value");

                }
                else
                {
                    reader.x("/");

                }
                // The reader's kind code picks the type. 5 sets AMQP null, 4 sets true only when
                // the text is true, and 2 stores the unquoted text as a string. Numbers and
                // containers without a type key throw.
                switch (reader.Q())
                {
                    case (5):
                        this.typeCode = (0x40 & 0xFF);
                        break;
                    case (4):
                        this.typeCode = reader.L().Equals("true") ? (0x41 & 0xFF) : (0x42 & 0xFF);
                        break;
                    case (2):
                        this.data = KWe.FV(this.UnquoteJson(reader.L()));
                        this.typeCode = this.data.Length < 255 ? (0xA1 & 0xFF) : (0xB1 & 0xFF);

                        break;
                    default:
                        throw new IUF(202, "Unsupported json type.");
                }
            }

        }

        private bool HasDescriptor(IFK reader)
        {
            var result = reader.ee("/json/descriptor");
            return result;
        }

        private string ReadNode(IFK reader, string path)
        {
            // Moves the reader to path and returns that node's text, which the caller parses again
            // as its own JSON.
            reader.x(path);
            var result = reader.L();
            return result;
        }

        private string UnquoteJson(string text)
        {
            int start = 0;
            int end = text.Length;
            // Text not wrapped in double quotes is returned unchanged. A lone quote character also
            // passes this test: start moves to 1 and end to 0, so it returns empty.
            if (start < end && text[start] == '"' && text[end - 1] == '"')
            {
                start++;
                end--;

            }
            else
            {
                return text;
            }

            //just "" or ""x, return empty.
            if (end - start < 1)
            {
                return "";
            }
            // With no backslash the inner text is returned directly and no builder is made.
            int escape = text.IndexOf('\\', start);
            if (escape < 0)
            {
                return KWe.OO(text, start, end);
            }
            else
            {
                KUs builder = new KUs();
                while (escape >= 0)
                {
                    if (start < escape)
                    {
                        builder.MbN(KWe.OO(text, start, escape));
                    }

                    escape++;
                    start = escape + 1;
                    // A backslash just before the closing quote has nothing to escape and is kept
                    // as a literal backslash.
                    if (escape >= end)
                    {
                        builder.MbN('\\');

                        break;
                    }
                    char escaped = text[escape];
                    switch (escaped)
                    {
                        case ('"'):
                        case ('/'):
                        case ('\\'):
                            builder.MbN(escaped);
                            break;
                        case ('b'):
                            builder.MbN('\b');
                            break;
                        case ('f'):
                            builder.MbN('\f');
                            break;
                        case ('n'):
                            builder.MbN('\n');
                            break;
                        case ('r'):
                            builder.MbN('\r');
                            break;
                        case ('t'):
                            builder.MbN('\t');
                            break;
                        case ('u'):
                            if (escape + 4 < end)
                            {
                                byte[] hex = {

                                    unchecked ((byte)(int.Parse(KWe.OO(text, escape + 1, escape + 3), System.Globalization.NumberStyles.HexNumber) & 0xFF)),

                                    unchecked ((byte)(int.Parse(KWe.OO(text, escape + 3, escape + 5), System.Globalization.NumberStyles.HexNumber) & 0xFF))
                                };
                                builder.MbN((char)((hex[0] & 0xFF) << 8 | (hex[1] & 0xFF)));
                                start += 4;
                            }
                            else
                            {
                                builder.MbN('\\');
                                builder.MbN(escaped);
                            }
                            break;
                        default:
                            // Unknown escapes are kept with their backslash, so \q stays as the
                            // two characters \ and q.
                            builder.MbN('\\');
                            builder.MbN(escaped);
                            break;
                    }
                    escape = text.IndexOf('\\', start);
                }
                // Copies whatever follows the last escape, up to the closing quote.
                if (start < end)
                {
                    builder.MbN(KWe.OO(text, start, end));
                }
                return builder.j();
            }
        }

        public void Decode(CxL reader)
        {
            // Reads one complete element from the reader's current position, constructor first and
            // then value, and leaves the reader just after it for the next element.
            this.DecodeConstructor(reader);
            this.DecodeValue(reader);
        }

        private void DecodeConstructor(CxL reader)
        {
            // A leading zero byte marks a described type. The descriptor is decoded as a whole
            // element, and then the real constructor byte follows.
            int code = reader.h() & 0xFF;
            if (code == 0)
            {
                this.descriptor = new AmqpElement();
                this.descriptor.Decode(reader);
                code = reader.h() & 0xFF;
            }
            // A low nibble of 0x0F marks a two-byte extended code, built as the first byte shifted
            // left eight bits plus the second, e.g. 0xAF then 0x01 give 0xAF01, whose category is
            // 0xA0. Any other byte is used alone.
            this.typeCode = (code & 0x0F) == 0x0F ? ((code << 8) + (reader.h() & 0xFF)) : code;
        }

        private void DecodeValue(CxL reader)
        {
            // Categories 0x40 to 0xB0 are primitives, 0xC0 and 0xD0 are lists and maps, and 0xE0
            // and 0xF0 are arrays. Any other category throws.
            int category = this.GetCategory();
            if (category >= (0x40 & 0xFF) && category <= (0xB0 & 0xFF))
            {
                this.DecodePrimitive(reader);
            }
            else if (category == (0xC0 & 0xFF) || category == (0xD0 & 0xFF))
            {
                this.DecodeList(reader);
            }
            else if (category == (0xE0 & 0xFF) || category == (0xF0 & 0xFF))
            {
                this.DecodeArray(reader);
            }
            else
            {
                throw new IUF(604, "Malformed data");
            }
        }

        private void DecodeList(CxL reader)
        {
            int category = this.GetCategory();
            int size = 0;
            int count = 0;
            // Replaces any items the element already had.
            this.items = new CLQ();

            // The compact form gives a one-byte size and count, and the wide form gives ones read
            // through o. The size includes the count field, so its width is subtracted to leave
            // the byte length of the items alone. For example, a compact list with size 4 and
            // count 2 must have items totalling 3 bytes.
            if (category == (0xC0 & 0xFF))
            {
                size = reader.h() & 0xFF;
                count = reader.h() & 0xFF;
                size--;

            }
            else if (category == (0xD0 & 0xFF))
            {
                size = reader.o();
                count = reader.o();
                size -= 4;

            }
            else
            {
                throw new IUF(604, "Malformed data.");
            }
            // The position after the header, compared below with the position after the items.
            int start = reader.y();

            for (int index = 0; index < count; ++index)
            {
                AmqpElement item = new AmqpElement();
                item.Decode(reader);
                this.items.Add(item);
            }

            // The bytes used while decoding the items must equal the declared size, or the list is
            // rejected.
            if ((reader.y() - start) != size)
            {
                throw new IUF(604, "Malformed data.");
            }
        }

        private void DecodePrimitive(CxL reader)
        {
            int category = this.GetCategory();

            // The category fixes the payload. 0x40 has none, 0x50 to 0x90 have 1, 2, 4, 8 or 16
            // bytes, and 0xA0 and 0xB0 have a one-byte length or one read through o, followed by
            // that many bytes. For example, 0xA1 then 0x03 stores the next three bytes as a string
            // payload.
            int width = category;
            switch (width)
            {
                case (0x40 & 0xFF):
                    this.data = null;
                    break;

                case (0x50 & 0xFF):
                    this.data = reader.tg(0x01);
                    break;

                case (0x60):
                    this.data = reader.tg(0x02);
                    break;

                case (0x70 & 0xFF):
                    this.data = reader.tg(0x04);
                    break;

                case (0x80 & 0xFF):
                    this.data = reader.tg(0x08);
                    break;

                case (0x90 & 0xFF):
                    this.data = reader.tg(0x10);
                    break;

                case (0xA0 & 0xFF):
                    this.data = reader.tg(reader.h() & 0xFF);
                    break;

                case (0xB0 & 0xFF):
                    this.data = reader.tg(reader.o());
                    break;
                default:
                    throw new IUF(604, "Malformed data.");
            }
        }

        private void DecodeArray(CxL reader)
        {
            int category = this.GetCategory();
            int size = 0;
            int count = 0;
            this.items = new CLQ();
            if (category == (0xE0 & 0xFF))
            {
                size = reader.h() & 0xFF;
                count = reader.h() & 0xFF;
                size--;

            }
            else if (category == (0xF0 & 0xFF))
            {
                size = reader.o();
                count = reader.o();
                size -= 4;

            }
            else
            {
                throw new IUF(604, "Malformed data.");
            }
            // Taken before the shared constructor is read, so the declared size must cover the
            // constructor bytes as well as the item values.
            int start = reader.y();

            // The element constructor is read once and shared. Every item gets its code and the
            // same descriptor object, and only values are read per item, so items of a
            // payload-free code such as 0x40 read no bytes.
            AmqpElement constructor = new AmqpElement();
            constructor.DecodeConstructor(reader);
            for (int index = 0; index < count; ++index)
            {
                AmqpElement item = new AmqpElement();
                item.SetTypeCode(constructor.GetTypeCode());
                item.SetDescriptor(constructor.GetDescriptor());
                item.DecodeValue(reader);
                this.items.Add(item);
            }

            if ((reader.y() - start) != size)
            {
                throw new IUF(604, "Malformed data.");
            }
        }

        private byte[] EncodeConstructor()
        {
            CxL buffer = new CxL();

            // A descriptor is written as a zero byte followed by its full encoding, mirroring
            // DecodeConstructor. Extended codes above 0xFF go through tu, and others are written
            // as one byte.
            if (this.descriptor != null)
            {
                buffer.e(0);
                buffer.I(this.descriptor.Encode());
            }
            if (this.typeCode > 0xFF)
            {
                buffer.tu(this.typeCode);
            }
            else
            {
                buffer.e(this.typeCode & 0xFF);
            }

            byte[] result = buffer.u();
            return result;
        }

        protected internal byte[] EncodeValue()
        {
            // Uses the same category ranges as DecodeValue, so each code's value is written in the
            // form it is read. Any other category throws.
            int category = this.GetCategory();
            byte[] result;
            if (category >= (0x40 & 0xFF) && category <= (0xB0 & 0xFF))
            {
                result = this.EncodePrimitive();
            }
            else if (category == (0xC0 & 0xFF) || category == (0xD0 & 0xFF))
            {
                result = this.EncodeList();
            }
            else if (category == (0xE0 & 0xFF) || category == (0xF0 & 0xFF))
            {
                result = this.EncodeArray();
            }
            else
            {
                throw new IUF(604, "Malformed data");
            }

            return result;
        }

        private byte[] EncodePrimitive()
        {
            int category = this.GetCategory();
            byte[] result;
            // Category 0x40 has no payload and returns null. Fixed-width categories return data as
            // stored, so its length must already match the code. 0xA0 and 0xB0 prepend the byte
            // length in one or four bytes, e.g. a 3-byte string becomes 0x03 followed by those
            // bytes.
            if (category == (0x40 & 0xFF))
            {
                result = null;
            }
            else if (category > (0x40 & 0xFF) && category <= (0x90 & 0xFF))
            {
                result = this.data;
            }
            else if (category == (0xA0 & 0xFF) || category == (0xB0 & 0xFF))
            {
                CxL buffer = new CxL();
                buffer.I(AmqpElement.ToBytes(this.data.Length, category == (0xA0 & 0xFF) ? 1 : 4));
                buffer.I(this.data);
                result = buffer.u();
            }
            else
            {
                throw new IUF(604, "Malformed data");
            }

            return result;
        }

        private byte[] EncodeList()
        {
            if (this.IsList())
            {
                CxL buffer = new CxL();
                CxL body = new CxL();
                // Each child is encoded in full, constructor included, and a null entry is written
                // as the single AMQP null byte 0x40.
                for (int index = 0; index < ItemCount(); ++index)
                {
                    AmqpElement item = (AmqpElement)this.items[index];
                    if (null == item)
                    {
                        body.e(0x40 & 0xFF);
                    }
                    else
                    {
                        body.I(item.Encode());
                    }
                }
                // The compact header is used when the body is under 255 bytes and there are at
                // most 255 items, with size equal to the body length plus 1 for the count byte;
                // otherwise the wide header adds 4. For example, items 0x52 0x05 and 0x41 make a
                // 3-byte body, so the header gives size 4 and count 2.
                if (body.s() < 0xFF && ItemCount() <= 0xFF)
                {
                    buffer.e(body.s() + 1);
                    buffer.e(ItemCount());
                    buffer.I(body.u());
                }
                else
                {
                    buffer.tk(body.s() + 4);
                    buffer.tk(ItemCount());
                    buffer.I(body.u());
                }
                return buffer.u();
            }
            else
            {
                throw new IUF(604, "Malformed data");
            }
        }

        /// <summary>
        /// The element constructor is taken from the first item and written once. Every item must
        /// share that type, and an empty array is written with the null constructor.
        /// </summary>
        private byte[] EncodeArray()
        {
            if (this.IsArray())
            {
                CxL buffer = new CxL();
                CxL body = new CxL();
                // An array with no items writes the null constructor.
                AmqpElement first = this.ItemCount() > 0 ? (AmqpElement)this.items[0] : new AmqpElement(0x40, null);
                // Only the first item's constructor is written, descriptor included, and each
                // item's EncodeValue then adds its payload alone.
                body.I(first.EncodeConstructor());
                for (int index = 0; index < this.ItemCount(); ++index)
                {
                    byte[] encoded = ((AmqpElement)this.items[index]).EncodeValue();
                    // Items with no payload, such as null or true, add nothing, since the array
                    // reader reads no value for them.
                    if (null != encoded)
                    {
                        body.I(encoded);
                    }
                }
                // Same compact or wide header rule as EncodeList, with the shared constructor
                // bytes counted as part of the body.
                if (body.s() < 0xFF && this.ItemCount() <= 0xFF)
                {
                    buffer.e(body.s() + 1);
                    buffer.e(this.ItemCount());
                    buffer.I(body.u());
                }
                else
                {
                    buffer.tk(body.s() + 4);
                    buffer.tk(this.ItemCount());
                    buffer.I(body.u());
                }
                return buffer.u();
            }
            else
            {
                throw new IUF(604, "Malformed data");
            }
        }

        private static byte[] ToBytes(long value, int length)
        {
            // Integer payloads of two or more bytes and the length prefixes of binary and string
            // values are all produced here by KWe.FR.
            byte[] result = KWe.FR(value, length);
            return result;
        }

        private static byte[] FloatToBytes(float value)
        {
            // BitConverter returns bytes in the machine's order, so on little-endian machines they
            // are reversed into the big-endian order of the AMQP wire format.
            byte[] bytes = System.BitConverter.GetBytes(value);
            if (System.BitConverter.IsLittleEndian)
            {
                System.Array.Reverse(bytes);

            }
            var result = bytes;
            return result;
        }

        private static byte[] DoubleToBytes(double value)
        {
            byte[] bytes = System.BitConverter.GetBytes(value);
            if (System.BitConverter.IsLittleEndian)
            {
                System.Array.Reverse(bytes);

            }
            var result = bytes;
            return result;
        }

        private static float BytesToFloat(byte[] value)
        {
            // Exactly four bytes are required. The reversal undoes FloatToBytes on little-endian
            // machines and works on the array that KWe.C returns.
            if (value == null || value.Length != 0x04)
            {
                throw new IUF(202, "The byte array cannot be converted to float.");
            }
            byte[] bytes = KWe.C(value);

            if (System.BitConverter.IsLittleEndian)
            {
                System.Array.Reverse(bytes);

            }

            float result = System.BitConverter.ToSingle(bytes, 0);
            return result;
        }

        private static double BytesToDouble(byte[] value)
        {
            // Same steps as BytesToFloat, for eight-byte doubles.
            if (value == null || value.Length != 0x08)
            {
                throw new IUF(202, "The byte array cannot be converted to float.");
            }
            byte[] bytes = KWe.C(value);
            if (System.BitConverter.IsLittleEndian)
            {
                System.Array.Reverse(bytes);

            }
            double result = System.BitConverter.ToDouble(bytes, 0);
            return result;
        }

        private static byte[] CharToBytes(char value)
        {
            try
            {
                // AMQP char is a four-byte UTF-32 value, written here in big-endian order.
                var result = new System.Text.UTF32Encoding(true, false).GetBytes((new char[] { value }));
                return result;
            }
            catch (System.Exception ex)
            {

                // Any exception from the encoder is rethrown wrapped in IUF.
                throw new IUF(ex);
            }
        }

        private static char BytesToChar(byte[] value)
        {
            try
            {
                // Decodes the payload as big-endian UTF-32 without a byte order mark and returns
                // the first char. A code point above U+FFFF decodes to a surrogate pair, of which
                // only the high surrogate is returned.
                var result = new System.Text.UTF32Encoding(true, false).GetString(value)[0];
                return result;

            }
            catch (System.Exception ex)
            {

                throw new IUF(ex);
            }
        }


        public AmqpElement Clone()
        {
            // Copying into a new element means CopyFrom starts with no items and no descriptor;
            // payload arrays stay shared with this element.
            AmqpElement copy = new AmqpElement();

            copy.CopyFrom(this);
            var result = copy;

            return result;
        }

    }
}
