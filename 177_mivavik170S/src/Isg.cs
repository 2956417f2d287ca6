/*
 * Decodes BSON from a series of byte chunks and keeps its place between calls, so a document may
 * be split at any byte. Each call to u(bytes, offset, count) runs the state machine in Step until
 * a value needs bytes that have not arrived. addBytes then saves the unread remainder in a
 * carry-over array, and later reads drain that array before the new chunk. Each element is
 * reported to the IsE handler as a start with its name and type, a value as text, and an end.
 * Nested documents and arrays are tracked on a section stack whose root stands for the outermost
 * document.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace mivavik170S
{
    /*********************************************************************************
     * Incremental BSON decoder that reports element names and values to an IsE handler.
     ***************************************************************************************/
    internal class Isg
    {
        /// <summary>
        /// Parser states held in B. A value state is StateValue plus the element's type byte, so a
        /// 32-bit integer (0x10) is decoded in state 0x1010 and Step can dispatch on one number.
        /// </summary>
        private const int StateDocumentStart = 1;
        private const int StateDocumentEnd = 2;
        private const int StateElementType = 3;
        private const int StateElementName = 4;
        private const int StateValue = 0x1000;

        /// <summary>
        /// Type bytes for an embedded document and an array, the only two types that open a new
        /// section.
        /// </summary>
        private const int DocumentType = 3;
        private const int ArrayType = 4;

        /// <summary>
        /// Stack of open documents and arrays. Root stays at the bottom, so popping it means the
        /// outermost document has ended.
        /// </summary>
        private sealed class SectionStack
        {
            public Section Root;
            private LinkedList<Section> items;
            public SectionStack()
            {
                Root = new Section();
                Root.Type = DocumentType;
                items = new LinkedList<Section>();
                items.AddLast(Root);
            }
            /// <summary>
            /// On an empty list Last is null and this throws. EndDocument pushes Root back after
            /// every document so the next document's end still finds it.
            /// </summary>
            public Isg.Section Pop()
            {
                Section tSection = items.Last.Value;
                items.RemoveLast();
                return tSection;
            }
            public void Push(Section aSection)
            {
                items.AddLast(aSection);
            }
        }
        /// <summary>
        /// For a pushed section, Name and Type are those of the enclosing document or array, and
        /// the name is reported again when it closes.
        /// </summary>
        private sealed class Section
        {
            public string Name;
            public int Type;
            public int SubType;
            public int Length;
        }

        private SectionStack sections;
        /// <summary>
        /// Holds the name and type of the element being decoded. After a nested document closes, it
        /// becomes the popped section and is reused for the elements that follow.
        /// </summary>
        private Section current;

        /// <summary>
        /// The chunk passed to u. Only the bytes from bns through Y are still unread.
        /// </summary>
        protected internal byte[] s;

        protected internal int x;

        /// <summary>
        /// Index of the chunk's last byte, inclusive, so the unread count in the chunk is Y - bns +
        /// 1.
        /// </summary>
        protected internal int Y;

        /// <summary>
        /// Next unread index in s.
        /// </summary>
        protected internal int bns;

        /// <summary>
        /// Bytes left unread by earlier chunks. Every read takes from here before touching s.
        /// </summary>
        protected internal byte[] A;

        /// <summary>
        /// Next unread index in A, so A.Length - bnt carry-over bytes are still unread.
        /// </summary>
        protected internal int bnt;

        /// <summary>
        /// Current parser state: one of the State constants, or StateValue plus a type byte.
        /// </summary>
        protected internal int B;

        private IsE handler;

        /// <summary>
        /// Holds a regular expression's pattern between the two Step calls that read its pattern
        /// and its options.
        /// </summary>
        private string[] regexParts = new string[2];
        /// <summary>
        /// Starts with an empty carry-over in StateDocumentStart, so the first byte fed is taken as
        /// the start of a document's length prefix.
        /// </summary>
        public Isg(IsE aHandler)
        {
            handler = aHandler;
            A = new byte[0];
            bnt = 0;
            B = StateDocumentStart;
            sections = new SectionStack();
            current = new Section();
        }

        /// <summary>
        /// Step repeats until it reports that more bytes are needed, and only then are the unread
        /// bytes saved. The next call resumes in the same state with those bytes in front. For
        /// example, a 4-byte length prefix split 2 and 2 across two calls is read whole on the
        /// second call.
        /// </summary>
        public void u(byte[] aBytes, int aOffset, int aCount)
        {
            s = aBytes;
            x = aOffset;
            Y = aOffset + aCount - 1;
            bns = aOffset;
            bool rMore = true;
            while (rMore)
            {
                rMore = Step();
            }
            addBytes();
        }

        /// <summary>
        /// Gives the current section's subtype, which only the binary case sets, or -1 when there
        /// is no current section.
        /// </summary>
        public int u()
        {
            int rResult = 0;
            if (current != null)
            {
                rResult = current.SubType;
            }
            else
            {
                rResult = -1;
            }
            return rResult;
        }

        /// <summary>
        /// Gives the current section's type, or DocumentType when there is none.
        /// </summary>
        public int L()
        {
            int rResult = 0;
            if (current != null)
            {
                rResult = current.Type;
            }
            else
            {
                rResult = DocumentType;
            }
            return rResult;
        }

        /// <summary>
        /// Forwards a decoded value, as text or null, to the handler. This callback and the ones
        /// below do nothing when the handler is null.
        /// </summary>
        protected internal virtual void u(string aVal)
        {
            if (handler != null)
            {
                handler.gd(aVal);
            }
        }

        /// <summary>
        /// Reports the end of the element or section with this name. A null name marks the end of a
        /// whole document.
        /// </summary>
        protected internal virtual void L(string section)
        {
            if (handler != null)
            {
                handler.gk(section);
            }
        }

        protected internal virtual void a(int aPosition, string aVal)
        {
            if (handler != null)
            {
                handler.me(aPosition, aVal);
            }
        }

        /// <summary>
        /// Reports the start of an element with its name and type byte. A null name marks the start
        /// of a document.
        /// </summary>
        protected internal virtual void i(string aName, int aPosition)
        {
            if (handler != null)
            {
                handler.mP(aName, aPosition);
            }
        }

        /******************************************************
		 * @return false when more bytes are needed
		 ******************************************************/
        private bool Step()
        {
            // A case that returns false before reading anything leaves B unchanged, so it runs
            // again on the next chunk. A case that reads a length prefix first rewinds bns and bnt
            // before returning false, so the prefix is read again together with the bytes it
            // announces.
            switch (B)
            {
                case StateDocumentStart:
                    {
                        bool bMore = HasBytes(1);
                        if (!bMore)
                        {
                            return false;
                        }
                        current.Type = DocumentType;
                        i(null, DocumentType);
                        // The state moves on before the length prefix is read, so the document
                        // start is reported only once even when the prefix is split across chunks.
                        B = StateValue + DocumentType;
                        return ReadDocumentLength();
                    }
                case StateValue + DocumentType:
                case StateValue + ArrayType:
                    return ReadDocumentLength();
                case StateElementType:
                    {
                        bool bMore = HasBytes(1);
                        if (!bMore)
                        {
                            return false;
                        }
                        byte tType = ReadByte();
                        // A zero type byte closes the innermost open document or array. Any other
                        // byte starts a new element whose name follows.
                        if (tType > 0)
                        {
                            current.Name = null;
                            current.Length = -1;
                            current.Type = tType;
                            B = StateElementName;
                        }
                        else
                        {
                            // Popping Root means the outermost document has ended. Any other
                            // popped section is a nested document or array, and its end is
                            // reported by its name.
                            current = sections.Pop();
                            if (current == sections.Root)
                            {
                                B = StateDocumentEnd;
                                EndDocument();
                            }
                            else
                            {
                                L(current.Name);
                                B = StateElementType;
                            }
                        }
                        break;
                    }
                case StateDocumentEnd:
                    EndDocument();
                    break;
                case StateElementName:
                    {
                        int tStart = bns;
                        int tIndex = bnt;
                        int bNameLength = FindTerminator(); //获取Key名称的长度，将以0x00结尾

                        // FindTerminator counts the name and its zero byte without consuming them.
                        // A name cut off at the chunk end returns false and is searched again once
                        // more bytes arrive.
                        if ((bNameLength == -1) || !HasBytes(bNameLength))
                        {
                            bns = tStart;
                            bnt = tIndex;
                            return false;
                        }
                        current.Name = ReadString(bNameLength);
                        i(current.Name, current.Type);
                        B = StateValue + current.Type;
                        // Only documents and arrays push a section. It carries their name so it
                        // can be reported when their zero byte pops it, and their length prefix is
                        // read next in the StateValue + DocumentType case.
                        if (B == StateValue + DocumentType ||
                            B == StateValue + ArrayType)
                        {
                            Section newSection = new Section();
                            newSection.Name = current.Name;
                            newSection.Type = current.Type;
                            sections.Push(newSection);
                        }
                        break;
                    }
                case StateValue + 0x07:
                    {
                        //ObjectId
                        bool bMore = HasBytes(12);
                        if (!bMore)
                        {
                            return false;
                        }
                        // The 12 ObjectId bytes have no length prefix, so HasBytes(12) alone
                        // decides whether they are all here.
                        String tValue = ReadObjectId();
                        u(tValue);
                        L(current.Name);
                        B = StateElementType;
                        break;
                    }
                case StateValue + 0x02:
                case StateValue + 0x0D:
                case StateValue + 0x0E:
                    {
                        //string, javascript code, symbol
                        bool bMore = HasBytes(4);
                        if (!bMore)
                        {
                            return false;
                        }
                        int tStart = bns;
                        int tIndex = bnt;
                        // The length counts the string's bytes plus its zero terminator. For
                        // example, "hi" is stored as 3 followed by 'h', 'i', 0, and ReadString
                        // leaves the last byte out of the text.
                        int tLength = ReadInt32();
                        // If the body has not fully arrived, both read positions go back to before
                        // the prefix, so the next chunk reads it again.
                        if (tLength == -1 || !HasBytes(tLength))
                        {
                            bns = tStart;
                            bnt = tIndex;
                            return false;
                        }
                        String tValue = ReadString(tLength);
                        u(tValue);
                        L(current.Name);
                        B = StateElementType;
                        break;
                    }
                case StateValue + 0xFFFF:
                    {
                        int bNameLength = FindTerminator();
                        if (bNameLength == -1 || !HasBytes(bNameLength))
                        {
                            return false;
                        }
                        String tValue = ReadString(bNameLength);
                        u(tValue);
                        L(current.Name);
                        B = StateElementType;
                        break;
                    }
                case StateValue + 0x05:
                    {
                        //二进制数据
                        bool bMore = HasBytes(5);
                        if (!bMore)
                        {
                            return false;
                        }
                        int tStart = bns;
                        int tIndex = bnt;
                        // The length counts only the data after the subtype byte, which is why 5
                        // bytes are checked before the data length is known.
                        int tLength = ReadInt32();//length<int>
                        byte tSubType = ReadByte();

                        if (tLength == -1 || !HasBytes(tLength))
                        {
                            bns = tStart;
                            bnt = tIndex;
                            return false;
                        }
                        String tValue;
                        // Subtype 4 data goes to Rz.XU. Any other subtype is turned into text by
                        // Rz.ms with the ISO-8859-1 encoding name.
                        if (tSubType == 4)
                        {
                            tValue = Rz.XU(ReadBytes(tLength));
                        }
                        else
                        {
                            tValue = Rz.ms(ReadBytes(tLength), "ISO-8859-1");
                        }
                        // Stored so the handler can ask for it through u() once the value has been
                        // reported.
                        current.SubType = tSubType;

                        u(tValue);
                        L(current.Name);
                        B = StateElementType;
                        break;
                    }
                case StateValue + 0x08:
                    {
                        //BOOLEAN
                        bool bMore = HasBytes(1);
                        if (!bMore)
                        {
                            return false;
                        }
                        byte tStatus = ReadByte();
                        String tValue;
                        // Any nonzero byte is reported as "true".
                        if (tStatus == 0)
                        {
                            tValue = "false";
                        }
                        else
                        {
                            tValue = "true";
                        }
                        u(tValue);
                        L(current.Name);
                        B = StateElementType;
                        break;
                    }
                case StateValue + 0x06:
                    //undefined
                    u(null);
                    L(current.Name);
                    B = StateElementType;
                    break;
                case StateValue + 0x10:
                    {
                        //32-bit integer
                        bool bMore = HasBytes(4);
                        if (!bMore)
                        {
                            return false;
                        }
                        String tValue = "" + ReadInt32();
                        u(tValue);
                        L(current.Name);
                        B = StateElementType;
                        break;
                    }
                case StateValue + 0x12:
                    {
                        //64-bit integer
                        bool bMore = HasBytes(8);
                        if (!bMore)
                        {
                            return false;
                        }
                        String tValue = "" + ReadInt64();
                        u(tValue);
                        L(current.Name);
                        B = StateElementType;
                        break;
                    }
                case StateValue + 0x13:
                    {
                        //128-bit decimal
                        bool bMore = HasBytes(16);
                        if (!bMore)
                        {
                            return false;
                        }
                        // The 16 bytes are read as two 8-byte halves at offsets 0 and 8, and IOk.p
                        // combines them into the reported value.
                        byte[] dataValue = ReadBytes(16);
                        long vLow = IOk.D(dataValue, 0);
                        long vHigh = IOk.D(dataValue, 8);
                        object result = IOk.p(vLow, vHigh);
                        u(result.ToString());
                        L(current.Name);
                        B = StateElementType;
                        break;
                    }
                case StateValue + 0x01:
                    //64-bit floating point
                    {
                        bool bMore = HasBytes(8);
                        if (!bMore)
                        {
                            return false;
                        }
                        String tValue = "" + ReadDouble();
                        u(tValue);
                        L(current.Name);
                        B = StateElementType;
                        break;
                    }
                case StateValue + 0x11:
                    {
                        //timestamp
                        bool bMore = HasBytes(8);
                        if (!bMore)
                        {
                            return false;
                        }
                        // The low word is the increment; only the high word, the seconds, is
                        // reported times 1000, e.g. words 5 and 7 give "7000".
                        long tDate = ReadInt32();
                        long tTime = ReadInt32();
                        u("" + (tTime * 1000));
                        L(current.Name);
                        B = StateElementType;
                        break;
                    }
                case StateValue + 0x09:
                    {
                        //milliseconds since the epoch(UTC)
                        bool bMore = HasBytes(8);
                        if (!bMore)
                        {
                            return false;
                        }
                        long xValue = ReadInt64();
                        u("" + xValue);
                        L(current.Name);
                        B = StateElementType;
                        break;
                    }
                case StateValue + 0x0A:
                    //null
                    u(null);
                    L(current.Name);
                    B = StateElementType;
                    break;
                case StateValue + 0x7F:
                case StateValue + 0xFF:
                    //max key, min key
                    u(null);
                    L(current.Name);
                    B = StateElementType;
                    break;
                case StateValue + 0x0C:
                    {
                        //length-prefixed string and 12 bytes, skipped
                        bool bMore = HasBytes(4);
                        if (!bMore)
                        {
                            return false;
                        }
                        int tStart = bns;
                        int tIndex = bnt;
                        int iLength = ReadInt32();
                        // The string length includes its zero terminator and is followed by 12
                        // more bytes, so iLength + 12 bytes are needed. For example, a length of 5
                        // skips 17 bytes.
                        if (iLength == -1 || !HasBytes(iLength + 12))
                        {
                            bns = tStart;
                            bnt = tIndex;
                            return false;
                        }
                        ReadBytes(iLength + 12);
                        u(null);
                        L(current.Name);
                        B = StateElementType;
                        break;
                    }
                case StateValue + 0x0F:
                    {
                        //javascript code with scope, skipped
                        bool bMore = HasBytes(4);
                        if (!bMore)
                        {
                            return false;
                        }
                        int tStart = bns;
                        int tIndex = bnt;
                        int iLength = ReadInt32();
                        // This length counts the whole value including its own 4 bytes, so iLength
                        // - 4 bytes remain after it. For example, 30 leaves 26 bytes to skip.
                        if (iLength == -1 || !HasBytes(iLength - 4))
                        {
                            bns = tStart;
                            bnt = tIndex;
                            return false;
                        }

                        ReadBytes(iLength - 4);
                        u(null);
                        L(current.Name);
                        B = StateElementType;
                        break;
                    }
                case StateValue + 0x0B:
                    {
                        //regular expression: pattern and options
                        int tBLength = FindTerminator();
                        if (tBLength == -1 || !HasBytes(tBLength))
                        {
                            return false;
                        }

                        String tValue = ReadString(tBLength);
                        // The first call stores the pattern and returns true with B unchanged, so
                        // the next Step reads the options. Both are then reported as one text
                        // joined by a comma; for example, pattern ^a with options i gives "^a,i".
                        if (regexParts[0] != null)
                        {
                            regexParts[1] = tValue;
                        }
                        else
                        {
                            regexParts[0] = tValue;
                        }
                        if (regexParts[0] != null && regexParts[1] != null)
                        {
                            u(regexParts[0] + "," + regexParts[1]);
                            L(current.Name);
                            // Cleared so the next regular expression starts again with its
                            // pattern.
                            regexParts[0] = null;
                            regexParts[1] = null;
                            B = StateElementType;
                        }
                        break;
                    }
                default:
                    // An unknown type byte cannot be skipped, since its length is unknown.
                    throw new Exception("BSONp: Unexpected BSON type " + current.Type);
            }
            return true;
        }

        /// <summary>
        /// Reads the 4-byte length that opens a document or array into current.Length, then moves
        /// to the first element's type byte. With fewer than 4 bytes the state is kept and the read
        /// is retried on the next chunk.
        /// </summary>
        private bool ReadDocumentLength()
        {
            bool bMore = HasBytes(4);
            if (!bMore)
            {
                return false;
            }
            current.Length = ReadInt32();
            B = StateElementType;
            return true;
        }

        /// <summary>
        /// Reports the end with a null name, starts a fresh current section and pushes Root back,
        /// so the next document's closing byte pops Root again.
        /// </summary>
        private void EndDocument()
        {
            //document has end.
            L(null);
            current = new Section();
            sections.Push(sections.Root);
            B = StateDocumentStart;
        }

        /// <summary>
        /// Counts unread bytes in both places. For example, 3 unread carry-over bytes plus a chunk
        /// with bns 10 and Y 14 give 3 + 5 = 8 available.
        /// </summary>
        private bool HasBytes(int len)
        {
            int availableBytes = A.Length - bnt; //剩余可用
            if (len <= availableBytes + (Y - bns + 1))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a new carry-over array from the unread carry-over bytes followed by the chunk's
        /// unread bytes, which keeps their stream order. Everything in the new array is unread, so
        /// bnt returns to 0.
        /// </summary>
        private void addBytes()
        {
            int leftCount = Y - bns + 1;
            int rLength = A.Length - bnt;
            byte[] arr = new byte[leftCount + rLength];
            int bIndex = 0;
            if (rLength > 0)
            {
                int copyBegin = A.Length - rLength;
                AWq.k(A, copyBegin, arr, 0, rLength);
                bIndex += rLength;
            }
            AWq.k(s, bns, arr, bIndex, leftCount);

            A = arr;
            bnt = 0;
        }

        /// <summary>
        /// Reads from the carry-over while any of it is unread and from the chunk only after that.
        /// No bounds are checked here, so callers check HasBytes first.
        /// </summary>
        private byte ReadByte()
        {
            int rLength = A.Length - bnt;
            if (rLength > 0)
            {
                byte b = A[bnt];
                bnt++;
                return b;
            }
            else
            {
                byte b = s[bns];
                bns++;
                return b;
            }
        }

        private int ReadInt32()
        {
            int tLength = A.Length - bnt;
            if (tLength > 0)
            {
                // While carry-over bytes are unread, the four bytes may be split between A and s,
                // so ReadBytes gathers them before they are decoded.
                byte[] bytes = ReadBytes(4); //int32==4
                int result = IOk.c(bytes, 0);
                return result;
            }
            else
            {
                int result = IOk.c(s, bns);
                bns += 4;
                return result;
            }

        }

        private long ReadInt64()
        {
            int rLength = A.Length - bnt;
            if (rLength > 0)
            {
                byte[] bytes = ReadBytes(8);
                long bValue = IOk.M(bytes, 0);
                return bValue;
            }
            else
            {
                long bResult = IOk.M(s, bns);
                bns += 8;
                return bResult;
            }
        }

        private double ReadDouble()
        {
            byte[] bytes = ReadBytes(8);
            double tValue = IOk.W(bytes);
            return tValue;
        }

        /// <summary>
        /// Takes as many bytes as remain in the carry-over, up to tLen, and the rest from the
        /// chunk. For example, tLen 8 with 3 unread carry-over bytes takes 3 from A and 5 from s.
        /// </summary>
        private byte[] ReadBytes(int tLen)
        {
            int tLength = A.Length - bnt;
            byte[] bytes = new byte[tLen];
            if (tLength > 0)
            {
                int c = tLen;
                if (c > tLength)
                {
                    c = tLength;
                }
                AWq.k(A, bnt, bytes, 0, c); //0 + tCount
                bnt += c;
                int bCount = c;
                c = tLen - c;
                if (c > 0)
                {
                    AWq.k(s, bns, bytes, bCount, c); //tCount + toCount
                    bns += c;
                }

            }
            else
            {
                AWq.k(s, bns, bytes, 0, tLen);
                bns += tLen;
            }
            return bytes;
        }

        /// <summary>
        /// len includes the zero terminator, so len - 1 bytes are decoded with Ism.j (UTF-8) while
        /// len bytes are consumed.
        /// </summary>
        private string ReadString(int len)
        {
            int tLength = A.Length - bnt;
            if (tLength > 0)
            {
                byte[] by = ReadBytes(len);
                String tValue = IOk.W(by, 0, len - 1, Ism.j);
                return tValue;
            }
            else
            {
                String tValue = IOk.W(s, bns, len - 1, Ism.j);
                bns += len;
                return tValue;
            }
        }

        /// <summary>
        /// Returns how many bytes lead up to and include the next zero byte, or -1 if none has
        /// arrived yet. It scans the unread carry-over and then the chunk without consuming
        /// anything; for example, unread bytes 'a', 'b', 0 give 3.
        /// </summary>
        private int FindTerminator()
        {
            int tCount = 1;//计数，包括tIndex
            int tIndex = bnt;
            while (tIndex < A.Length)
            {
                if (A[tIndex] == 0)
                {
                    return tCount;
                }
                tIndex++;
                tCount++;
            }
            tIndex = bns;
            while (tIndex <= Y)
            {
                if (s[tIndex] == 0)
                {
                    return tCount;
                }
                tIndex++;
                tCount++;
            }
            return -1;
        }
        /// <summary>
        /// Takes the 12 bytes from both buffers when carry-over remains, passes them through Rz.u
        /// and decodes the result as ASCII.
        /// </summary>
        private string ReadObjectId()
        {
            int rLength = A.Length - bnt;
            byte[] bytes;
            if (rLength > 0)
            {
                bytes = ReadBytes(12);
                bytes = Rz.u(bytes, 0, bytes.Length, false);
            }
            else
            {
                bytes = Rz.u(s, bns, 12, false);
                bns += 12;
            }
            string tResult = Encoding.ASCII.GetString(bytes);
            return tResult;
        }
    }
}
