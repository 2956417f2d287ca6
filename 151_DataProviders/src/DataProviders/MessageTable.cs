/*
 * Accessors for one Message table, used by MessageReader. The version sits in slot 4, the header
 * type in slot 6, the header table in slot 8 and the body length in slot 10. Each one falls back
 * to zero or null when its slot is absent.
 */
using System;

namespace DataProviders
{
    internal class MessageTable : FlatTable
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        public MessageTable(int a, byte[] b) : base(a, b)
        {
        }

        /// <summary>
        /// Gets the metadata schema version - Short.
        /// </summary>
        /// <returns></returns>
        public short GetVersionNumber()
        {
            int a = this.ReadVtableField(4);
            // An absent version reads as 0, which ReadMessage rejects as incompatible.
            short num = a != 0 ? (short) LittleEndianReader.N(this.data, a + this.rootOffset) : (short) 0;
            return num;
        }

        /// <summary>
        /// Gets the metadata header type - Byte. Constants specified by MessageHeader Flatbuffer class.
        /// </summary>
        /// <returns></returns>
        public byte GetHeaderType()
        {
            int a = this.ReadVtableField(6);
            byte thisb = a != 0 ? this.data[a + this.rootOffset] : (byte) 0;
            return thisb;
        }

        /// <summary>
        /// Gets the metadata body length - Long.
        /// </summary>
        /// <returns></returns>
        public long GetBodyLength()
        {
            int a = this.ReadVtableField(10);
            // An absent slot gives 0, so ReadMessage records no body and skips nothing for it.
            long num = a != 0 ? LittleEndianReader.D(this.data, a + this.rootOffset) : 0L;
            return num;
        }

        /// <summary>
        /// Gets the metadata message.
        /// </summary>
        /// <returns></returns>
        public FlatTable GetHeader()
        {
            int a = this.ReadVtableField(8);
            // ReadTable follows the stored relative offset to a table that shares this message's
            // byte array. The result is null when no header exists.
            FlatTable hGo = a != 0 ? this.ReadTable(a) : null;
            return hGo;
        }
    }
}
