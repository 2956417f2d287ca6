/*
 * An incremental BSON reader. A state machine kept in bxj walks the bytes and reports each element
 * to an aGN handler: L at the element's start with name and type, m with its value as text, and o
 * at its end. r can be called again and again with consecutive chunks of a stream. When an element
 * is not yet complete, ReadNext rewinds and returns false, and KeepRemainder copies the unread
 * bytes into f so the next call reads them first. Open documents and arrays sit on ElementStack,
 * so a zero type byte closes the right one.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace mivavik170g
{
    /// <summary>
    /// The parser for BSON.
    /// </summary>
    class aGu
    {
        #region all allowed BSON element type

        /// <summary>
        /// The document type code. It is used for the root and as K's fallback.
        /// </summary>
        private const int BSON_DOCUMENT = 3;

        /// <summary>
        /// The element-type states are FSM_TYPE_BASE plus the BSON type byte. For example, string
        /// 0x02 gives 4098, max key 0x7F gives 4223, and min key 0xFF gives 4351.
        /// </summary>
        private const int FSM_START = 1;
        private const int FSM_TO_START = 2;
        private const int FSM_READ_ELEMENT_TYPE = 3;
        private const int FSM_READ_FIELDNAME = 4;
        private const int FSM_TYPE_BASE = 4096;
        private const int FSM_TYPE_DOUBLE = 4097;
        private const int FSM_TYPE_STRING = 4098;
        private const int FSM_TYPE_DOCUMENT = 4099;
        private const int FSM_TYPE_ARRAY = 4100;
        private const int FSM_TYPE_BINARY = 4101;
        private const int FSM_TYPE_UNDEFINED = 4102;
        private const int FSM_TYPE_OBJECTID = 4103;
        private const int FSM_TYPE_BOOL = 4104;
        private const int FSM_TYPE_DATETIME = 4105;
        private const int FSM_TYPE_NULL = 4106;
        private const int FSM_TYPE_REGEX = 4107;
        private const int FSM_TYPE_DBPOINTER = 4108;
        private const int FSM_TYPE_JAVASCRIPT = 4109;
        private const int FSM_TYPE_SYMBOL = 4110;
        private const int FSM_TYPE_JAVASCRIPTWITHSCOPE = 4111;
        private const int FSM_TYPE_INT32 = 4112;
        private const int FSM_TYPE_TIMESTAMP = 4113;
        private const int FSM_TYPE_INT64 = 4114;
        private const int FSM_TYPE_DECIMAL128 = 4115;
        private const int FSM_TYPE_MAXKEY = 4223;
        private const int FSM_TYPE_MINKEY = 4351;
        private const int FSM_TYPE_SCOPE = 69631;

        internal static byte[] bxm;
        #endregion all
		/// <summary>
		/// The caller's current buffer. u is its start offset, N is the index of its last valid
		/// byte, and bxi is the next unread index.
		/// </summary>
		protected internal byte[] G;
        protected internal int u;
        protected internal int N;
        protected internal int bxi;

		/// <summary>
		/// Bytes carried over from earlier calls, with H as the next unread index in them. bxj is
		/// the current state, which starts at FSM_START.
		/// </summary>
		protected internal byte[] f;
        protected internal int H;
        protected internal int bxj;

		private aGN handler;
        private ElementStack elementStack;
        private ElementInfo currentElement;

		/// <summary>
		/// Keeps the pattern of a regex until its options string has also been read, which can
		/// happen in a later ReadNext call.
		/// </summary>
		private string[] regexParts = new string[2];

		/// <summary>
		/// Parser class for parse a bson buffer.
		/// </summary>
		/// <param name="pEventBson">The handler of the parsed elements.</param>

		public aGu(aGN pEventBson)
		{
			this.handler = pEventBson;
			this.f = new byte[0]; //the data left over from the previous buffer
            this.H = 0;
            this.bxj = 1;
            this.elementStack = new ElementStack();

            this.currentElement = new ElementInfo();
		}



        #region Parse BSON
		/// <summary>
		/// Call r with consecutive chunks. Suppose the first chunk holds only 3 bytes of a
		/// document: FSM_START reports the document and moves on, the 4-byte size is then missing,
		/// and the 3 bytes are carried in f. The next call resumes at the size, reading 3 bytes
		/// from f and 1 from the new buffer, without reporting the start twice.
		/// </summary>
		public void r(byte[] buffer, int offset, int count)
		{
			this.G = buffer;
			this.u = offset;
			this.N = offset + count - 1; //Ending position is in buffer here

			this.bxi = offset; //Pointer inside net buffer
			while(this.ReadNext())
			{

			}
            // The remainder is copied on every call because the next call replaces G.
            this.KeepRemainder();
		}
		#endregion
        
        /// <summary>
        /// Only binary elements set SubType. The next element on the same ElementInfo does not
        /// clear it.
        /// </summary>
        public int g() //The sub type of the binary element
        {

            if (this.currentElement != null)
            {
                return this.currentElement.SubType; 
            }

            return -1;

        }

        public int K()
        {
            if (this.currentElement != null)
            {

                return this.currentElement.Type;


            }

            return BSON_DOCUMENT;

        }
 
        #region The method of which to create a element from a byte stream
		/// <summary>
		/// These virtual hooks forward to the handler, and with no handler the events are dropped.
		/// </summary>
		protected internal virtual void m(System.String value)
		{
			if (null != this.handler)
			{
                this.handler.Rl(value); //Fill in the element at upper level
			}
        }

        protected internal virtual void o(string name)
        {
            if (null != this.handler)
            {
                this.handler.Rj(name); //End of element at upper level
            }
        }

		protected internal virtual void r(int nType, System.String szData)
		{
			if (null != this.handler)
			{
                this.handler.VI(nType, szData);
			}
        }

        protected internal virtual void L(string name, int type)
        {
            if (null != this.handler)
            {
                this.handler.VM(name, type); //The start of an element
            }
        }

        /// <summary>
        /// Each call makes at most one step of the state machine. It returns false when the next
        /// step needs bytes not yet received, which ends the loop in r.
        /// </summary>
        private bool ReadNext()
        {
            bool bHaveLeftData = true;
            int nLength;
            int nStartIndex;
            int nCurrentH;
            byte b;
            System.String k;

            switch ( this.bxj )
            {
                //The start of a document
                case aGu.FSM_START:
                    if (!this.HasBytes(1))
                    {
                        bHaveLeftData = false;
                        break;
                    }
                    // The root's start is reported with a null name before its size is read.
                    this.currentElement.Type = BSON_DOCUMENT;
                    this.L((string)null, BSON_DOCUMENT);
                    this.bxj = aGu.FSM_TYPE_DOCUMENT;
                    goto case aGu.FSM_TYPE_DOCUMENT;

                //The length of a document or an array
                case aGu.FSM_TYPE_DOCUMENT:
                case aGu.FSM_TYPE_ARRAY:
                    if (!this.HasBytes(4))
                    {
                        bHaveLeftData = false;
                        break;
                    }
                    // The size is stored but not checked against the bytes that follow. A document
                    // ends at its zero type byte.
                    this.currentElement.Size = this.ReadInt32();
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    break;

                //The processing of element type
                case aGu.FSM_READ_ELEMENT_TYPE:
                    if (!this.HasBytes(1))
                    {
                        bHaveLeftData = false;
						break;
					}
					b = this.ReadByte();
                    // A nonzero byte starts an element. Name and size are reset, but SubType is
                    // kept.
                    if (b > 0x0)
                    {
                        this.currentElement.Name = null;
                        this.currentElement.Size = -1;
                        this.currentElement.Type = b;

                        this.bxj = aGu.FSM_READ_FIELDNAME;
                        break;
                    }

                    //A zero type is the end of a document or an array
                    this.currentElement = this.elementStack.Pop();

                    //The root ends the whole document
                    if (this.currentElement == this.elementStack.Root)
                    {
                        this.bxj = aGu.FSM_TO_START;
                        goto case aGu.FSM_TO_START;
                    }
                    // The end of a nested document or array is reported under its own name.
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
					break;

                case aGu.FSM_TO_START:
                    // o(null) reports the end of the root. The stack is then refilled with the
                    // same Root, so the next document in the stream starts fresh.
                    this.o(null);
                    this.currentElement = new ElementInfo();
                    this.elementStack.Push(this.elementStack.Root);
                    this.bxj = aGu.FSM_START;
                    break;

                //The processing of key name				
                case aGu.FSM_READ_FIELDNAME:
                    //Save position before starting read fieldname
                    nStartIndex = this.bxi;
                    nCurrentH = this.H;
                    // The length includes the terminating zero, so "ab" followed by 0 gives 3. It
                    // is -1 if no zero has arrived yet.
                    nLength = this.GetCStringLength();
                    if (-1 == nLength || !this.HasBytes(nLength))
                    {
                        //Restore the position
                        this.bxi = nStartIndex;
                        this.H = nCurrentH;
                        bHaveLeftData = false;
                        break;
                    }

                    this.currentElement.Name = this.ReadString(nLength);
                    this.L(this.currentElement.Name, this.currentElement.Type);
                    // The type byte picks the next state, for example 0x10 gives 4112 for int32.
                    // An unknown type ends in the default case.
                    this.bxj = aGu.FSM_TYPE_BASE + this.currentElement.Type;

                    // A copy is pushed because currentElement is reused for the next element. The
                    // next step then reads the 4-byte size through FSM_TYPE_DOCUMENT or
                    // FSM_TYPE_ARRAY.
                    if ( this.bxj == aGu.FSM_TYPE_DOCUMENT || this.bxj == aGu.FSM_TYPE_ARRAY )
                    {
						ElementInfo citemp = new ElementInfo();

						citemp.Name = this.currentElement.Name;
                        citemp.Type = this.currentElement.Type;
                        this.elementStack.Push(citemp);
                    }
                    break;


                case aGu.FSM_TYPE_OBJECTID:
					if (!this.HasBytes(12))
					{
                        bHaveLeftData = false;
                        break;
					}
					// The 12 bytes go through XE.n, and the result is decoded as ASCII text.
					k = this.ReadObjectId();
					this.m(k);
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    break;

                //The processing of a string
                case aGu.FSM_TYPE_STRING:
                case aGu.FSM_TYPE_JAVASCRIPT:
                case aGu.FSM_TYPE_SYMBOL:
					// A string is an int32 length that includes the terminating zero, followed by
					// the bytes. "hi" is stored as 3, 'h', 'i', 0. CheckLength throws HP for
					// lengths below 1.
					if (!this.HasBytes(4))
					{
                        bHaveLeftData = false;
                        break;
					}
                    //Save the original position
					nStartIndex = this.bxi;
					nCurrentH = this.H;
					nLength = this.ReadInt32();
                    CheckLength(nLength, 1);
                    //Back boundary, restore the position and exit
                    if (-1 == nLength || !this.HasBytes(nLength))
					{
						//Resume the position
						this.bxi = nStartIndex;
						this.H = nCurrentH;
						bHaveLeftData = false;
						break;
					}
					k = this.ReadString(nLength);
					this.m(k);
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    break;

                case aGu.FSM_TYPE_SCOPE:
                    nLength = this.GetCStringLength();
                    if (-1 == nLength || !this.HasBytes(nLength))
                    {
                        bHaveLeftData = false;
                        break;
                    }

                    //String can be read out
                    k = this.ReadString(nLength);

                    this.m(k);
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    break;

                case aGu.FSM_TYPE_BINARY:
                    // The int32 length does not count the subtype byte that follows it, so 5 bytes
                    // are needed first. A length of 0 is accepted.
                    if (!this.HasBytes(5))
                    {
						bHaveLeftData = false;
						break;
                    }
					nStartIndex = this.bxi;
					nCurrentH = this.H;
					nLength = this.ReadInt32();
                    byte subType = this.ReadByte();
                    CheckLength(nLength, 0);
					if (-1 == nLength || !this.HasBytes(nLength))
					{
						//Resume the position
						this.bxi = nStartIndex;
						this.H = nCurrentH;
						bHaveLeftData = false;
						break;
					}
                    // Subtype 4, which BSON assigns to UUIDs, goes through XE.QV. Every other
                    // subtype is turned into text with XE.mn and ISO-8859-1.
                    if (subType == 4)
                    {
                        k = XE.QV(this.ReadBytes(nLength));
                    }
                    else
                    {
                        k = XE.mn(this.ReadBytes(nLength), "ISO-8859-1");
                    }
                    this.currentElement.SubType = subType;
					this.m(k);
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    break;

                case aGu.FSM_TYPE_BOOL:
                    //Minimum length
					if (!this.HasBytes(0x1))
					{
						bHaveLeftData = false;
						break;
					}
                    b = this.ReadByte();
                    // Any nonzero byte counts as true.
                    if (0x0 == b)
                    {
                        k = aGI.B;
                    }
                    else
                    {
                        k = aGI.G;
                    }

					this.m(k);
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    break;

                case aGu.FSM_TYPE_UNDEFINED:
                    // Undefined, null, max key and min key have no payload and report a null
                    // value.
                    this.m(null);
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    break;

                case aGu.FSM_TYPE_INT32:
                    if (!this.HasBytes(4))
                    {
						bHaveLeftData = false;
						break;
                    }
                    k = "" + this.ReadInt32();
                    this.m(k);
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    break;

                case aGu.FSM_TYPE_INT64:
                    if (!this.HasBytes(8))
                    {
						bHaveLeftData = false;
						break;
                    }
                    long iLongValue = this.ReadInt64();
                    k = "" + iLongValue;
                    this.m(k);
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    break;

				case aGu.FSM_TYPE_DECIMAL128:
                    if (!this.HasBytes(16))
                    {
						bHaveLeftData = false;
						break;
                    }
                    byte[] decimalBytes = this.ReadBytes(16);
                    // The first eight bytes are passed as low and the next eight as high. akI.Y
                    // combines them, and its ToString is the value reported.
                    long low = akI.n(decimalBytes, 0);
                    long high = akI.n(decimalBytes, 8);
                    object decimalValue = akI.Y(low, high);
					this.m(decimalValue.ToString());
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
					break;

                case aGu.FSM_TYPE_DOUBLE:
                    if (!this.HasBytes(8))
					{
						bHaveLeftData = false;
						break;
					}
                    // String concatenation formats the double with the current culture, so the
                    // decimal separator follows that culture.
                    k = "" + this.ReadDouble();
                    this.m(k);
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    break;

                case aGu.FSM_TYPE_TIMESTAMP:
                    if (!this.HasBytes(8))
                    {
						bHaveLeftData = false;
						break;
                    }
                    // The increment comes first and the time second; only the time is scaled by
                    // 1000, e.g. increment 10 and time 2 give 2000.
                    long increment = this.ReadInt32();
                    long timeStamp = this.ReadInt32();
                    
                    k = "" + (timeStamp * 1000);
                    this.m(k);
                    this.o(this.currentElement.Name);
                    
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    break;

                case aGu.FSM_TYPE_DATETIME:
                    if (!this.HasBytes(0x8))
                    {
						bHaveLeftData = false;
						break;
                    }

                    // The value is milliseconds since 1970 UTC as signed text, which aGL.n or
                    // aGL.J can turn back into a date.
                    long dateValue = this.ReadInt64();
                    k = "" + dateValue;
                    this.m(k);
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    break;

                case aGu.FSM_TYPE_NULL:
                    this.m(null);
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    break;

                case aGu.FSM_TYPE_MAXKEY:
                case aGu.FSM_TYPE_MINKEY:
                    this.m(null);
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    break;

                case aGu.FSM_TYPE_DBPOINTER:
                    // A DB pointer is a string length, the string, and a 12-byte id. The whole
                    // payload is skipped and the value is reported as null.
                    if (!this.HasBytes(4))
                    {
						bHaveLeftData = false;
						break;
                    }
					nStartIndex = this.bxi;
					nCurrentH = this.H;
					nLength = this.ReadInt32();
					if (-1 == nLength || !this.HasBytes(nLength + 12))
					{
						//Resume the position
						this.bxi = nStartIndex;
						this.H = nCurrentH;
						bHaveLeftData = false;
						break;
					}
                    this.ReadBytes(nLength + 12);
					this.m(null);
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    break;

				case aGu.FSM_TYPE_JAVASCRIPTWITHSCOPE:
					if (!this.HasBytes(4))
					{
						bHaveLeftData = false;
						break;
					}
					//The length includes its own 4 bytes
                    nStartIndex = this.bxi;
					nCurrentH = this.H;
					nLength = this.ReadInt32();
					// The length of code-with-scope counts its own 4 bytes, so it must be at least
					// 4. The rest is skipped and the value is reported as null.
					CheckLength(nLength, 4);
					if (-1 == nLength || !this.HasBytes(nLength - 4))
					{
						//Resume the position
						this.bxi = nStartIndex;
						this.H = nCurrentH;
						bHaveLeftData = false;
						break;
					}
					this.ReadBytes(nLength - 4);
					this.m(null);
                    this.o(this.currentElement.Name);
                    this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
					break;

                //The pattern and the options of a regular expression
				case aGu.FSM_TYPE_REGEX:
                    nLength = this.GetCStringLength();
                    if (-1 == nLength || !this.HasBytes(nLength))
                    {
                        bHaveLeftData = false;
                        break;
                    }

                    //String can be read out
                    k = this.ReadString(nLength);

                    // The pattern and the options are two C strings read in two passes of this
                    // same state, since the state only changes once both are set. For /ab/i the
                    // value is "ab,i". Empty options give "" rather than null, so they still
                    // complete the pair.
                    if (this.regexParts[0] == null)
					{
						this.regexParts[0] = k;
					}
					else
					{
						this.regexParts[1] = k;
					}
					if (this.regexParts[0] != null && this.regexParts[1] != null)
					{
						this.m(this.regexParts[0] + "," + this.regexParts[1]);
						this.o(this.currentElement.Name);
						this.regexParts[0] = null;
						this.regexParts[1] = null;
						this.bxj = aGu.FSM_READ_ELEMENT_TYPE;
                    }
                    break;

                default:
                    // An unknown type byte cannot be skipped, since its length is unknown.
                    throw new System.Exception("BSONp: Unexpected BSON type " + this.currentElement.Type);
			}
            return bHaveLeftData;
        }
        #endregion

        #region Help method
        /// <summary>
        /// Counts the bytes left in f plus the unread part of G. With f of 3 bytes and H at 1, plus
        /// bxi 5 and N 9, that is 2 + 5 = 7.
        /// </summary>
        private bool HasBytes(int count)
        {
			//Count the data left from the previous buffer and the data in the current buffer
            int nLengthOfLeftDataInBuffer2 = this.f.Length - this.H;
			bool result = count <= nLengthOfLeftDataInBuffer2 + (this.N - this.bxi + 1);
			return result;
        }

        private static void CheckLength(int length, int minimum)
        {
            if (length < minimum)
            {
                throw new HP("The BSON message is invalid.");
            }
        }

        /// <summary>
        /// Builds a new f from the unread tail of f followed by the unread tail of G, and resets H
        /// to 0. The copy keeps those bytes after the caller reuses its buffer.
        /// </summary>
        private void KeepRemainder()
        {
            int nLengthOfDataLeftInNetwork = this.N - this.bxi + 1;
            int nLengthOfLeftDataInBuffer = this.f.Length - this.H; //Note: f here pertains to byte array
            var bTempNew = new byte[nLengthOfDataLeftInNetwork + nLengthOfLeftDataInBuffer];
            //Build a brand new array attached to this
            var bRememberPositionOfBuffer = 0;
            if (nLengthOfLeftDataInBuffer > 0x0)
            {
                //Copy to the original part, can only be read again later
                int nNewStartPosPartJustLeft = this.f.Length - nLengthOfLeftDataInBuffer;
                CSH.U(this.f, nNewStartPosPartJustLeft, bTempNew, 0, nLengthOfLeftDataInBuffer);
                bRememberPositionOfBuffer = bRememberPositionOfBuffer + nLengthOfLeftDataInBuffer;
            }
            //Copy part left in network to this byte stream
            CSH.U(this.G, this.bxi, bTempNew, bRememberPositionOfBuffer, nLengthOfDataLeftInNetwork);
            this.f = bTempNew;
            this.H = 0x0;
        }


        /// <summary>
        /// Read helpers drain f before reading from G, which keeps the byte order across chunk
        /// boundaries.
        /// </summary>
        private byte ReadByte()
        {
            //Judge the byte stream length
            int nLengthOfLeftDataInBuffer3 = this.f.Length - this.H;
            byte r;
            if (nLengthOfLeftDataInBuffer3 > 0x0)
            {
                r = this.f[this.H];
                this.H++;
            }
            else
            {
                //Read a byte from network buffer
                r = this.G[this.bxi];
				this.bxi++;
			}
            return r;
        }

		private int ReadInt32()
		{
			//Check whether data is left from the previous buffer
			int nLengthOfLeftDataInBuffer3 = this.f.Length - this.H;
			int nLengthOfLeftData;
			// ReadBytes is used when f still has bytes, because the value may span f and G.
			if (nLengthOfLeftDataInBuffer3 > 0x0)
			{
				byte[] x = this.ReadBytes(4);
				nLengthOfLeftData = akI.r(x, 0);
			}
			else
			{
				int nLengthOfInt = akI.r(this.G, this.bxi);
				this.bxi = this.bxi + 4;
				nLengthOfLeftData = nLengthOfInt;
			}
			return nLengthOfLeftData;
		}

		private long ReadInt64()
		{
            int nLengthOfLeftDataInBuffer4 = this.f.Length - this.H;
            long r;
            if (nLengthOfLeftDataInBuffer4 > 0x0)
            {
                byte[] x = this.ReadBytes(8);
                r = akI.L(x, 0);
            }
            else
            {
				long k = akI.L(this.G, this.bxi);
                this.bxi = this.bxi + 8;
                r = k;
            }
            return r;
        }

        private  double ReadDouble()
        {
            byte[] x = this.ReadBytes(8);
			double k = akI.d(x);
			return k;
        }

        //Read from memory. If there are bytes left in buffer, first read them out, then continue in the network buffer

        private byte[] ReadBytes(int count)
        {
            int nLengthOfLeftDataInBuffer5 = this.f.Length - this.H;
            byte[] r = new byte[count];
            if (nLengthOfLeftDataInBuffer5 > 0x0)
            {
                int nTempValue;
                nTempValue = count;
                if (nTempValue > nLengthOfLeftDataInBuffer5)
                {
                    nTempValue = nLengthOfLeftDataInBuffer5;
                }
                CSH.U(this.f, this.H, r, 0x0, nTempValue);
                this.H = this.H + nTempValue;
                int nPosition = nTempValue;
                nTempValue = (count) - nTempValue;
                if (nTempValue > 0x0)
                {
                    CSH.U(this.G, this.bxi, r, nPosition, nTempValue);
                    this.bxi = this.bxi + nTempValue;
                }
            }
            else
            {
                CSH.U(this.G, this.bxi, r, 0x0, count);
                this.bxi = this.bxi + count;
            }
			byte[] y = r;
			return y;
        }


        //Read a string of the given length, the last byte is the terminating 0x0
        private System.String ReadString(int length)
        {
            int nLengthOfLeftDataInBuffer6 = this.f.Length - this.H;

            if (nLengthOfLeftDataInBuffer6 > 0x0)
            {
                byte[] x = this.ReadBytes(length);
				System.String k = akI.i(x, 0, length - 1, aGL.b);
				return k;
            }
            else
            {
				System.String k = akI.i(this.G, this.bxi, length - 1, aGL.b);
                this.bxi = this.bxi + length;
				return k;
			}
        }

        //Get the length of String which can be read out next
        private int GetCStringLength()
        {
            int length = 0x1;
            int position = this.H;
            //Start output from position of H, as much as f
            while (position < this.f.Length)
            {
                //Seek it byte by byte till find 0x0
                if (this.f[position] == 0x0)
                {
                    //Find the size of string separated by \0
                    return length;
                }
                position += 0x1;
                length += 0x1;
            }

            //Continue to seek in the network buffer
            position = this.bxi;
            while (position <= this.N)
            {
                if (this.G[position] == 0x0)
                {
                    //Find the size of string separated by \0
                    return length;
                }
                position += 0x1;
                length += 0x1;
            }

            return -1;
        }

        private System.String ReadObjectId()
        {
            int nLengthOfLeftDataInBuffer10 = this.f.Length - this.H;
            System.String s;
            byte[] x;
            if (nLengthOfLeftDataInBuffer10 > 0x0)
            {
				x = this.ReadBytes(0xC);
                x = XE.n(x, 0, x.Length, false);
            }
            else
            {
                x = XE.n( this.G, this.bxi, 0xC, false);
                this.bxi += 0xC;
            }
			System.String k = System.Text.Encoding.ASCII.GetString (x);
			s = k;
			return s;
        }

        #endregion

        #region Inner class and struct
        /// <summary>
        /// The stack of the open documents and arrays.
        /// </summary>
        private sealed class ElementStack
        {
			public ElementInfo Root;
            private System.Collections.Generic.LinkedList<ElementInfo> items;

			public ElementStack()
			{
				this.Root = new ElementInfo ();
				this.Root.Type = BSON_DOCUMENT;
                this.items = new System.Collections.Generic.LinkedList<ElementInfo>();
                this.items.AddLast(this.Root);
			}

			public ElementInfo Pop()
			{
				ElementInfo tmp = this.items.Last.Value;
				this.items.RemoveLast();
				ElementInfo r = tmp;
				return r;
			}

            public void Push(ElementInfo a)
            {
                this.items.AddLast(a);
            }
        }

        /// <summary>
        /// Size is -1 while an element's size is not known.
        /// </summary>
        private sealed class ElementInfo
        {
            public string Name;
            public int Type;
            public int SubType;
            public int Size;
        }
        #endregion
    }
}
