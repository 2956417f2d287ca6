/*
 * Provides a result that carries only an update count and at most one value, along with encoders
 * and a decoder for SPNEGO negotiation tokens in ASN.1 BER. VhL yields its single value once
 * through Cb and reports its update count. Vhg holds the shared length encoding r, length decoding
 * B and OCTET STRING wrapping N. Vhj nests mechanism types and an optional token into a
 * NegTokenInit framed with Vhg.F, and VhY encodes and parses a negResult and responseToken.
 */
using EvdeFen.ODBCm.MySQL;
using EvdeFen.ODBCm;
namespace dmp200O
{
    // Internal classes are not documented.
    
    /// <summary>
    /// Summary text for MySqlResultLess.
    /// </summary>    
    /// 
 
    ///<exclude/>
    internal class VhL : At
    {
        private OPV[] columns;
        /// <summary>
        /// Form with an update count only: there are no columns and no value, so Cb never yields a
        /// row.
        /// </summary>
        public VhL(int updateCount)
            : this(updateCount, null, null) { }

        /// <exclude/>
        public VhL(int updateCount, PU fields, string str)
        {
            this.updateCount = updateCount;

            // Only fields for which fields.Xh(i) holds become columns; a null fields gives an
            // empty column array.
            Ohs<OPV> list = new Ohs<OPV>();
            if (fields != null)
            {
                for (int i = 0; i < fields.O(); i++)
                {
                    if (fields.Xh(i))
                    {
                        list.Add(fields.I(i));
                    }
                }
            }

            columns = list.j(typeof(OPV));
            value = str;
            // position starts at -1 so that Cb yields exactly one row.
            position = -1;
        }

        /// <exclude/>
        public override bool CC()
        {
            return false;
        }

        /// <exclude/>
        public override bool Cb()
        {
            // Post-increment: the first call sees -1 and returns true, which leaves position at 0,
            // and later calls see 0 or more and return false. A null value never yields a row.
            return (value != null && position++ < 0);
        }

        /// <exclude/>
        public override bool Vf(int i)
        {
            return false;
        }

        /// <exclude/>
        public override void Ci() { }

        /// <exclude/>
        public override OPV[] CS()
        {
            return columns;
        }

        /// <exclude/>
        public override object Vo(int i)
        {
            // Ignores the index: every column returns NU.Z of the value with 0 as the fallback, or
            // null when there is no value.
            if (value != null)
            {
                return NU.Z(value, 0);
            }
            else
            {
                return null;
            }
        }

        /// <exclude/>
        public override object YC(int i, int j)
        {
            // Every column is returned as an integer, whatever type is asked for.
            return this.Vo(i); // Integer.
        }

        /// <exclude/>
        public override int Cd()
        {
            return columns.Length;
        }

        /// <exclude/>
        public override int Ce()
        {
            return updateCount;
        }

        /// <exclude/>
        public override void Vk(Be p0) { }

        private int updateCount;
        /// <summary>
        /// The single value Vo returns; null means no row.
        /// </summary>
        private string value;
        private int position;
    }

    /// <summary>
    /// Summary text for ClientCredential.
    /// </summary>
    ///<exclude/>
    internal abstract class Vhg
    {
        public abstract byte[] Lx();

        public abstract void ku(byte[] bytes);

        /// <summary>
        /// Writes a definite length through buffer.kz and buffer.Li. For example, 100 becomes the
        /// byte 100, 200 becomes 0x81 then 200, and 300 becomes 0x82 with 300 passed to Li. Lengths
        /// above 65535 throw.
        /// </summary>
        protected internal void r(VCM buffer, int length)
        {
            /*
             * When L is in the range 0-127, the short definite form must be used.
             * X.690 8.1.3.3 For more details.
             */
            if (length <= 0x7F)
            {
                buffer.kz(length);
            }
            else if (length <= 0xFF)
            {
                /*
                 * When L is in the range 128-255, the single-byte long definite form must be used.
                 * X.690 8.1.3.4 For more details.
                 */
                buffer.kz((0x1 & 0x7F) | 0x80);
                // The byte 0x81 written just before this, from (0x1 & 0x7F) | 0x80, announces one
                // length octet.
                buffer.kz(length);
            }
            else if (length <= 0xFFFF)
            {
                /*
                 * When L is in the range 256-65535, the double-byte long definite form must be used.
                 * X.690 8.1.3.5 For more details.
                 */
                buffer.kz((0x2 & 0x7F) | 0x80);
                buffer.Li(length);
            }
            else
            {
                throw new Cg("SPNEGO", "Data length to large.");
            }
        }

        /// <summary>
        /// Reverses r. A first octet below 0x80 is the length itself, 0x81 takes the length from
        /// JY, and 0x82 takes it from Je, so 0x81 0xC8 decodes to 200. Any other long form throws,
        /// including 0x80.
        /// </summary>
        protected internal int B(VCk bfIn)
        {
            /*
             * If the first byte is less then 0x80, it means BER is short form.
             */
            int octet = bfIn.JY();
            int ret;
            if ((octet & 0x80) == 0)
            {
                ret = octet;
            }
            else
            {
                int length = octet & 0x7F;
                if (length == 1)
                {
                    ret = bfIn.JY();
                }
                else if (length == 2)
                {
                    ret = bfIn.Je();
                }
                else
                {
                    throw new Cg("SPNEGO", "Data length to large.");
                }
            }

            return ret;
        }

        /// <summary>
        /// Prefixes data with tag 0x04 and its length, so 5 bytes of data become 0x04, 0x05 and
        /// those bytes, 7 in total.
        /// </summary>
        protected internal byte[] N(byte[] data)
        {
            /*
             * MechToken ::= InitialContextToken
             * InitialContextToken ::= [APPLICATION 0] IMPLICIT SEQUENCE {
             *   thisMech MechType &lt;--- OID
             *   innerContextToken SpnegoToken(NegTokenInit) ANY DEFINED BY thisMechType
             * }
             * [tag]: 04
             * [length]: 
             * [bytes]: <data>
             */
            VCr buffer = new VCF();
            buffer.kz(0x04);
            r(buffer, data.Length);
            buffer.LR(data);

            byte[] expected = buffer.Jw();
            return expected;
        }

        protected Vhg()
        {
        }

        protected internal static byte[] F = new byte[]{0x06, 0x06, 0x2b, 0x06, 0x01, 0x05,
            0x05, 0x02};
        public static byte[] q = new byte[]{0x06, 0x0a, 0x2b, 0x06, 0x01, 0x04, 0x01,
            (byte)0x82, 0x37, 0x02, 0x02, 0x0a};
        public static byte[] e = new byte[]{0x06, 0x09, 0x2a, (byte)0x86, 0x48, (byte)0x82, (byte)0xf7, 0x12, 0x01,
            0x02, 0x02};
        public static byte[] o = new byte[]{0x06, 0x09, 0x2a, (byte)0x86, 0x48, (byte)0x86, (byte)0xf7, 0x12, 0x01,
            0x02, 0x02};
    }

    /// <summary>
    /// Summary text for ClientCredential.
    /// 
    /// </summary>
    ///<exclude/>
    internal class Vhj : Vhg
    {

        private byte[] token;
        private byte[][] mechTypeList;

        public Vhj()
        {
        }

        public Vhj(byte[][] mechTypes, byte[] data)
        {
            mechTypeList = mechTypes;
            token = data;
        }

        /// <summary>
        /// Builds from the inside out because each header needs the length of the bytes it wraps:
        /// SEQUENCE 0x30 around mechTypes and the optional mechToken, then [0] 0xa0, then the outer
        /// 0x60 holding Vhg.F and the rest.
        /// </summary>
        public override byte[] Lx()
        {

            /*
             * NegTokenInit ::= SEQUENCE {
             *   mechTypes [0] MechTypeList OPTIONAL,
             *   reqFlags [1] ContextFlags OPTIONAL,
             *   mechToken [2] OCTET STRING OPTIONAL,
             *   mechListMIC [3] OCTET STRING OPTIONAL
             * }
             * MechType ::= OBJECT IDENTIFIER
             * MechTypeList ::= SEQUENCE OF MechType
             *
             */

            VCr mechToken = new VCF();

            byte[] mechTypesB = mechTypes();
            byte[] dataB = data();

            // NegTokenInit
            mechToken.kz(0x30); // TAG Universal SEQUENCE
            if (dataB != null)
            {
                r(mechToken, mechTypesB.Length + dataB.Length);
            }
            else
            {
                r(mechToken, mechTypesB.Length);
            }
            mechToken.LR(mechTypesB);
            if (dataB != null)
            {
                mechToken.LR(dataB);
            }

            byte[] bytes = mechToken.Jw();

            //NegotiationToken
            VCr bufferTmp = new VCF();
            bufferTmp.kz(0xa0); // TAG Application [0] IMPLICIT
            r(bufferTmp, bytes.Length);
            bufferTmp.LR(bytes);

            bytes = bufferTmp.Jw();

            // GSSAPI
            VCr buffer = new VCF();

            buffer.kz(0x60);
            r(buffer, Vhg.F.Length + bytes.Length);
            buffer.LR(Vhg.F); // MechType:spnego
            buffer.LR(bytes);

            byte[] expected = buffer.Jw();

            return expected;
        }

        public override void ku(byte[] bytes)
        {
            throw new Cg("SPNEGO", "unMarshal init message is not supported.");
        }

        /// <summary>
        /// Concatenates the encoded OIDs, wraps them in SEQUENCE 0x30 and then in context tag [0]
        /// 0xa0.
        /// </summary>
        private byte[] mechTypes()
        {
            VCr bfWriterMechTypeList = new VCF();
            foreach (byte[] mt in mechTypeList)
            {
                bfWriterMechTypeList.LR(mt);
            }

            byte[] mechTypesB = bfWriterMechTypeList.Jw();

            VCr buffer = new VCF();

            buffer.kz(0x30);
            r(buffer, mechTypesB.Length);
            buffer.LR(mechTypesB);
            byte[] mechTypes = buffer.Jw();

            VCr bfWriterFinal = new VCF();

            bfWriterFinal.kz(0xa0); // TAG Context [0] OPTIONAL
            r(bfWriterFinal, mechTypes.Length);
            bfWriterFinal.LR(mechTypes);
            byte[] bytes = bfWriterFinal.Jw();

            return bytes;
        }

        /// <summary>
        /// Builds context tag [2] 0xa2 around N(token); with no token there is no element, and Lx
        /// leaves it out.
        /// </summary>
        private byte[] data()
        {
            if (token != null)
            {
                VCr buffer = new VCF();

                buffer.kz(0xa2);

                byte[] mechToken = N(token);

                r(buffer, mechToken.Length);
                buffer.LR(mechToken);

                byte[] bytes = buffer.Jw();
                return bytes;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Summary text for ServerNegotiationToken 
    /// </summary>
    ///<exclude/>
    internal class VhY : Vhg
    {
        private int negResult;
        private byte[] responseToken;

        public VhY()
        {
        }

        public VhY(int negTokenType, byte[] negMech)
        {
            negResult = negTokenType;
            responseToken = negMech;
        }

        public override byte[] Lx()
        {
            byte[] negTypes = EncodeNegResult();
            byte[] msg = EncodeResponseToken();

            VCr tmpBuffer = new VCF();

            tmpBuffer.kz(0x30);
            r(tmpBuffer, negTypes.Length + msg.Length);
            tmpBuffer.LR(negTypes);
            tmpBuffer.LR(msg);

            VCr buffer = new VCF();

            byte[] bytes = tmpBuffer.Jw();
            buffer.kz(0xa1);
            r(buffer, bytes.Length);
            buffer.LR(bytes);

            byte[] expected = buffer.Jw();

            return expected;
        }

        /// <summary>
        /// Parses the layout Lx produces. The first two tag and length headers are read and
        /// discarded, then each element is handled by its tag while buffer.Ja() holds.
        /// </summary>
        public override void ku(byte[] bytes)
        {
            VCt buffer = new VCs(bytes);

            buffer.JY();
            B(buffer);
            buffer.JY();
            B(buffer);

            while (buffer.Ja())
            {
                int type = buffer.JY();
                int len = B(buffer);
                if (type == 0xa0)
                {
                    // Matches EncodeNegResult: after 0xa0 and its length come two bytes for the
                    // ENUMERATED tag and length, given to kp, and then the value byte.
                    buffer.kp(2);
                    negResult = buffer.JY();
                }
                else if (type == 0xa2)
                {
                    // Inside [2] is the OCTET STRING written by N. Its tag byte is dropped, and
                    // its decoded length gives the size of responseToken.
                    buffer.JY();
                    int length = B(buffer);
                    responseToken = buffer.kx(length);
                }
                else
                {
                    // Elements with other tags are passed over by their decoded length.
                    buffer.kp(len);
                }
            }
        }

        public int s()
        {
            return negResult;
        }

        public byte[] D()
        {
            return responseToken;
        }

        /// <summary>
        /// Fixed five-byte layout: 0xa0, length 3, ENUMERATED tag 0x0a, length 1, then the value.
        /// negResult 1 gives a0 03 0a 01 01, and only the low 8 bits of negResult are kept.
        /// </summary>
        private byte[] EncodeNegResult()
        {
            byte[] negResultBytes = { (byte)0xa0, (byte)0x03, 0x0a, 0x01, 0x00 };
            negResultBytes[4] = (byte)negResult;
            return negResultBytes;
        }

        private byte[] EncodeResponseToken()
        {
            VCr buffer = new VCF();
            byte[] mechToken = N(responseToken);
            buffer.kz(0xa2);
            r(buffer, mechToken.Length);
            buffer.LR(mechToken);
            byte[] expected = buffer.Jw();
            return expected;
        }
    }
}
