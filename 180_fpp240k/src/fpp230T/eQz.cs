/*
 * Reads one packet from the eQi receiver and turns it into a typed response. A one-byte packet
 * becomes an eiG status. Longer packets have their type byte mapped to a subclass by CreatePacket
 * and their body handed to that subclass's s for parsing. The packet buffer is released in every
 * case. m is a helper for subclasses that walks zero-terminated fields in a body.
 */
using System;
namespace fpp230T
{
    internal abstract class eQz : eWD
    {
        public static eQz k(eAy command, eQi reader, string label)
        {
            eQz result;
            bool parsed;
            eQz response;
            byte[] data;
            byte[] payload;
            int length;
            byte type;
            // E blocks until a packet is queued or throws on failure or timeout.
            eKF packet = reader.E();
            if (packet == null)
            {
                throw new Exception("Failed to read server response");
            }
            try
            {
                data = packet.k();
                if (packet.L() == 0x01)
                {
                    result = new eiG(data[0x00]);
                }
                else
                {
                    length = eWD.E(data, 0x01);
                    // The length field counts its own 4 bytes plus the body, and it must fit after
                    // the type byte. For example, length 10 needs at least 11 bytes and yields a
                    // 6-byte body at offset 5.
                    if (length < 0x04 || length > data.Length - 0x01)
                    {
                        throw new Exception("Broken server packet");
                    }
                    payload = new byte[length - 0x04];
                    eGv.d(data, 0x05, payload, 0x00, payload.Length);
                    type = data[0x00];
                    response = eQz.CreatePacket(type);
                    // Tuner statistics in the receiver are reset when the response is of type
                    // ehz.M and updated with this length otherwise.
                    reader.N(length, response.ae().k(ehz.M));
                    parsed = false;
                    try
                    {
                        if (response != null)
                        {
                            response.s(payload, command);
                            parsed = true;
                        }
                    }
                    finally
                    {
                        // Logged only in verbose mode; W-type responses are logged only when eAi.u
                        // is also set.
                        if (eAi.l && (eAi.u || !response.ae().k(ehz.W)))
                        {
                            eAi.L(6, command.m(), "Server (" + (parsed ? "Ok) :" : "Failed) :") + " {0}", new object[] {
                                "connection(" + command.m().N() + ") [" + label + "]" + response
                            });
                        }
                    }
                    result = response;
                }
            }
            finally
            {
                // Releases the pooled packet even when parsing throws.
                packet.F();
            }
            return result;
        }

        private static eQz CreatePacket(byte type)
        {
            eQz packet;
            eQz result;
            packet = null;
            // The type byte is tested against each known kind in turn, and the first match
            // decides; an unknown byte throws.
            if (ehz.k.R(type) || ehz.V.R(type))
            {
                packet = new eip();
            }
            else if (ehz.J.R(type))
            {
                packet = new eie();
            }
            else if (ehz.d.R(type))
            {
                packet = new eiX();
            }
            else if (ehz.p.R(type))
            {
                packet = new ein();
            }
            else if (ehz.t.R(type))
            {
                packet = new eim();
            }
            else if (ehz.W.R(type))
            {
                packet = new eiT();
            }
            else if (ehz.B.R(type))
            {
                packet = new eis();
            }
            else if (ehz.l.R(type))
            {
                packet = new eio();
            }
            else if (ehz.o.R(type))
            {
                packet = new eic();
            }
            else if (ehz.M.R(type))
            {
                packet = new eiR();
            }
            else if (ehz.n.R(type))
            {
                packet = new eiK();
            }
            else if (ehz.U.R(type))
            {
                packet = new eiD();
            }
            else if (ehz.y.R(type))
            {
                packet = new eiv();
            }
            else if (ehz.s.R(type))
            {
                packet = new eiu();
            }
            else if (ehz.A.R(type))
            {
                packet = new eiW();
            }
            else if (ehz.c.R(type))
            {
                packet = new eiy();
            }
            else if (ehz.X.R(type))
            {
                packet = new eiF(true);
            }
            if (packet == null)
            {
                throw new Exception(string.Format("Unknown packet {0}", type));
            }
            result = packet;
            return result;
        }

        protected internal override string Sz(eAy command)
        {
            string result;
            result = command.G();
            return result;
        }

        /// <summary>
        /// Returns the index just past the first zero byte after offset. The scan starts at offset
        /// + 1, so the byte at offset is never tested. For bytes a, b, 0, c with offset 0, position
        /// stops at 2 and 3 is returned.
        /// </summary>
        protected internal int m(byte[] data, int offset)
        {
            int position;
            int result;
            position = offset;
            do
            {
                position++;
            }
            while (data[position] != 0x00 && position < data.Length);
            if (position >= data.Length)
            {
                throw new Exception("Broken server packet");
            }
            offset = position + 0x01;
            result = offset;
            return result;
        }
    }
}
