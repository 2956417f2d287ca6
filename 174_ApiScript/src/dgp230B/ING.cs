/*
 * Converts between element objects (Ice and its subclasses) and a byte format in which each
 * element starts with a one-byte header. J turns that header into a new element and is used by
 * both readers. L parses a byte array that is already in memory, and h pulls one element from a
 * reader in bounded pieces. q and v write elements back in the same header layout. Every call
 * builds its own buffers, so calls share no state.
 */
using System;

namespace dgp230B
{
    internal sealed class ING
    {
        // Create a new instance of the correct Ice from a header byte.
        public static Ice J(byte header)
        {
            // flagged is IRc.U(header, 6) and is passed to f on the new element. The writer in v
            // sets 0x40 in the header exactly when ice.S() is true.
            bool flagged = IRc.U(header, 6);
            int typeCode = IRc.o(header);

            // Codes outside 1..19 yield null, which both readers turn into error 107.
            if (typeCode <= 0 || typeCode >= 20)
            {
                return null;
            }

            Ice instance = null;
            switch (typeCode)
            {
                case 1:
                    instance = new INu();
                    break;
                case 11:
                    instance = new INP();
                    break;
                case 8:
                    instance = new Ics();
                    break;
                case 3:
                    instance = new IRL();
                    break;
                case 4:
                    instance = new INj();
                    break;
                case 9:
                    instance = new IRH();
                    break;
                case 18:
                    instance = new IRT();
                    break;
                case 5:
                    instance = new INs();
                    break;
                case 7:
                    instance = new INM();
                    break;
                case 14:
                    instance = new INO();
                    break;
                case 6:
                    instance = new INe();
                    break;
                case 2:
                    instance = new INH();
                    break;
                case 17:
                    instance = new INy();
                    break;
                case 12:
                    instance = new INb();
                    break;
                case 10:
                    instance = new INI();
                    break;
                case 19:
                    instance = new INX();
                    break;
                case 13:
                    instance = new INk();
                    break;
                // In 1..19 only codes 15 and 16 reach this branch; they get a plain Ice that is
                // given its code through b.
                default:
                    instance = new Ice();
                    instance.b(typeCode);
                    break;
            }

            instance.f(flagged);

            return instance;
        }



        public static bool f(Ice ice)
        {
            // True when ice.R() is zero or negative; a null ice throws a NullReferenceException.
            bool result = ice.R() <= 0;

            return result;
        }



        // Deserialize a serialized collection of Ices into a collection.
        public static void v(kMT collection, byte[] data, int length)
        {
            // Same as L with offset 0, so length counts from the start of data.
            L(collection, data, 0, length);
        }



        // Deserialize a serialized collection of Ices into a collection.
        public static void L(kMT collection, byte[] data, int offset, int length)
        {
            // end is exclusive; every byte read below is bounded by it rather than by the array's
            // size.
            int end = offset + length;

            // A null array, or one where IRc.U(data) falls below end, leaves the collection
            // untouched instead of throwing.
            if (data == null || IRc.U(data) < end)
            {
                return;
            }

            IPv buffer    = new IPv();
            // Holds one length descriptor, its first byte plus up to four extra bytes, which is
            // why extraCount must stay below 5.
            byte[] lengthBytes = new byte[5];

            while (offset < end)
            {
                buffer.m();

                byte header = data[offset++];

                // Headers written by v always carry 0x80; one failing IRc.U(header, 7) is error
                // 105.
                if (!IRc.U(header, 7))
                {
                    throw new Ibk(105, IRc.Gk(105));
                }

                Ice ice = J(header);
                if (ice == null)
                {
                    throw new Ibk(107, IRc.Gk(107));
                }

                // Non-S elements take one pass, using the header itself as the descriptor. S()
                // elements read a fresh descriptor byte per chunk and continue while Ice.c on that
                // byte is true.
                do
                {
                    if (ice.S() && offset >= end)
                    {
                        throw new Ibk(105, IRc.Gk(105));
                    }

                    lengthBytes[0] = ice.S() ? data[offset++] : header;

                    int extraCount = Ice.J(lengthBytes, ice.S(), true);
                    // The extra bytes must fit both the 5-byte descriptor and the data left before
                    // end.
                    if (extraCount < 0 || extraCount >= lengthBytes.Length || extraCount > end - offset)
                    {
                        throw new Ibk(105, IRc.Gk(105));
                    }

                    for (int index = 0; index < extraCount; index++)
                    {
                        lengthBytes[index + 1] = data[offset++];
                    }

                    int chunkLength = Ice.J(lengthBytes, ice.S(), false);

                    // A negative length on a non-S element claims everything up to end, which also
                    // ends the outer loop.
                    if (!ice.S() && chunkLength < 0)
                    {
                        buffer.X(bIR.J(data, offset, end - offset));
                        offset = end;
                    }
                    else
                    {
                        // For S() elements a negative length is an error, as is any length
                        // reaching past end.
                        if (chunkLength < 0 || chunkLength > end - offset)
                        {
                            throw new Ibk(105, IRc.Gk(105));
                        }

                        buffer.X(bIR.J(data, offset, chunkLength));
                        offset += chunkLength;
                    }
                }
                
                while (ice.S() && Ice.c(lengthBytes[0]));

                // The element gets its content and joins the collection only after all its chunks
                // are gathered.
                ice.R(buffer.L(), buffer.S());
                collection.Add(ice);
            }
        }



        // Deserialize a serialized Ice into an Ice.
        public static void h(ILc reader, kMT collection)
        {
            Ice ice    = null;
            int value = 0;

            // A value of 0 or less means no element, and the method returns without changing the
            // collection.
            value = reader.KCH();

            if (value > 0)
            {
                byte header = (byte)(value & 0xFF);
                if (!IRc.U(header, 7))
                {
                    throw new Ibk(105, IRc.Gk(105));
                }

                ice = J(header);
                if (ice == null)
                {
                    throw new Ibk(107, IRc.Gk(107));
                }

                // The element joins the collection before its content is read; ice.R at the end
                // supplies that content.
                collection.Add(ice);

                byte[]  lengthBytes = new byte[5];

                // Every read goes through this 131072-byte array, so no PM call asks for more than
                // that.
                byte[]     chunk   = new byte[131072];
                // Only the INP path below sets needMore, forcing another chunk even when the
                // descriptor would end the loop.
                bool       needMore   = false;
                IPv buffer = new IPv();
                do
                {
                    if (ice.S())
                    {
                        value = reader.KCH();

                        if (value < 0)
                        {
                            throw new Ibk(105, IRc.Gk(105));
                        }

                        lengthBytes[0] = (byte)value;
                    }
                    else
                    {
                        lengthBytes[0] = header;
                    }

                    int extraCount = Ice.J(lengthBytes, ice.S(), true);
                    if (extraCount < 0 || extraCount >= lengthBytes.Length)
                    {
                        throw new Ibk(105, IRc.Gk(105));
                    }
                    for (int index = 0; index < extraCount; index++)
                    {
                        value = reader.KCH();

                        if (value < 0)
                        {
                            throw new Ibk(105, IRc.Gk(105));
                        }

                        lengthBytes[index + 1] = (byte)value;
                    }

                    int remaining = Ice.J(lengthBytes, ice.S(), false);

                    // A KCg element is read as IcO: structured.L reads from reader first. The
                    // chunk length is then split between bytes appended to buffer and a count
                    // handed to structured.m.
                    if (ice.KCg())
                    {
                        IcO structured = (IcO)ice;

                        bool hasMore = false;

                        structured.L(reader);
                        if (ice.S())
                        {
                            hasMore = Ice.c(lengthBytes[0]);
                            structured.J(hasMore);
                        }

                        // ice.i() equal to 11 selects the INP path, matching the class J creates
                        // for code 11.
                        if (ice.i() == 11)
                        {
                            INP sequence = (INP)ice;

                            // Example: KCl() is 4, remaining is 10 and buffer.S() is 0. Four bytes
                            // are read, so remaining becomes 6. If h returns 20, expected is 24
                            // and excess is 4+6-24 = -14, so needMore stays true and all 6 bytes
                            // are read. In a later pass with buffer.S() at 10 and remaining 20,
                            // excess is 6, so only 14 bytes are read and m gets 6.
                            if (hasMore)
                            {
                                int buffered = buffer.S();
                                if (buffered == 0)
                                {
                                    // Only the first chunk of a sequence reads the KCl() leading
                                    // bytes; later chunks reuse what buffer already holds, so
                                    // value is 0.
                                    value = reader.PM(chunk, structured.KCl());
                                    if (value != structured.KCl())
                                    {
                                        throw new Ibk(105, IRc.Gk(105));
                                    }

                                    buffer.o(chunk, structured.KCl());
                                    buffered = value;
                                }
                                else
                                {
                                    value = 0;
                                }

                                remaining -= value;

                                int innerLength = sequence.h(buffer.L());

                                int expected = structured.KCl() + innerLength;

                                int excess = buffered + remaining - expected;

                                if (excess >= 0)
                                {
                                    needMore = false;
                                    remaining = expected - buffered;
                                    structured.m(excess);
                                }
                                else
                                {
                                    needMore = true;
                                }
                            }
                            else
                            {
                                // Example: a chunk length of 100 with KCl() of 4 reads 4 bytes. If
                                // h on them returns 50, m gets 46 and 50 more bytes are read.
                                value = reader.PM(chunk, structured.KCl());
                                if (value < structured.KCl())
                                {
                                    throw new Ibk(105, IRc.Gk(105));
                                }

                                structured.m(remaining - structured.KCl() - sequence.h(chunk));
                                remaining = sequence.h(chunk);

                                buffer.o(chunk, structured.KCl());
                            }
                        }
                        else
                        {
                            // Other IcO elements keep only KCl() bytes; a chunk length of 40 with
                            // KCl() of 8 reads 8 and passes 32 to m.
                            structured.m(remaining - structured.KCl());
                            remaining = structured.KCl();
                        }

                        // Reads until the count is met; a PM result of 0 or less before then is
                        // error 105.
                        while (remaining > 0)
                        {
                            value = reader.PM(chunk, (remaining == -1) || (remaining >= 131072) ? 131072 : remaining);
                            if (value > 0)
                            {
                                buffer.o(chunk, value);
                                remaining -= value;
                            }
                            else
                            {
                                throw new Ibk(105, IRc.Gk(105));
                            }
                        }
                    }
                    else
                    {
                        // A length of -1 is open-ended: reading stops at the first PM result of 0
                        // or less, with no error.
                        while ((remaining > 0) || (remaining == -1))
                        {
                            value = reader.PM(chunk, (remaining == -1) || (remaining >= 131072) ? 131072 : remaining);
                            if (value > 0)
                            {
                                buffer.o(chunk, value);
                                if (remaining != -1)
                                {
                                    remaining -= value;
                                }
                            }
                            else if (remaining != -1)
                            {
                                throw new Ibk(105, IRc.Gk(105));
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                while (needMore || (!ice.KCg() && ice.S() && Ice.c(lengthBytes[0])));

                ice.R(buffer.L(), buffer.S());
            }
        }

        public static void q(kMT collection, IPv output)
        {
            // A null collection writes nothing; otherwise every element is written.
            if (collection == null)
            {
                return;
            }

            v(collection, 0, collection.Count, output);
        }

        // Serialize a collection into a specified buffer.
        public static void v(kMT collection, int start, int end, IPv output)
        {
            // One payload object is reused for every element in the range.
            IPv   payload = new IPv();
            for (int index = start; (collection!= null) && (index < end); index++)
            {
                Ice   ice = (Ice)collection[index];
                // Bit 0x80 is always set, which is what both readers require.
                int header = 0x80;

                payload.D(ice.q(), ice.R());

                if (ice.S())
                {
                    // S() form: 0x40 plus a six-bit type. For example, i() of 11 gives
                    // 0x80|0x40|0x0B = 0xCB, followed by the length from Ice.D.
                    header |= 0x40;
                    header |= ice.i() & 0x3F;

                    output.J((byte)(header & 0xFF));
                    Ice.D(output, payload.S(), false);
                }
                else
                {
                    int lengthLength = 0;

                    // Non-S form: four type bits in bits 2-5 and the length width in the low two
                    // bits. For example, i() of 5 with 300 bytes gives 0x80|0x14|0x01 = 0x95 and a
                    // 2-byte length.
                    header |= (ice.i() & 0x0F) << 2;

                    // Lengths over 65535 use 4 bytes, over 255 use 2, otherwise 1.
                    if (payload.S() > 65535)
                    {
                        header |= 0x02;
                        lengthLength = 4;
                    }
                    else if (payload.S() > 255)
                    {
                        header |= 0x01;
                        lengthLength = 2;
                    }
                    else
                    {
                        lengthLength = 1;
                    }

                    output.J((byte)(header & 0xFF));
                    IRc.a(output, payload.S(), lengthLength);
                }

                // The element's bytes follow its header and length.
                output.o(payload.L(), payload.S());
            }
        }
    }
}
