/*
 * Wraps another hYe transport with a SASL handshake followed by length-prefixed framing. aV opens
 * the inner transport if needed and then exchanges handshake messages, each a 5-byte header of
 * status byte and 4-byte big-endian length followed by the payload. The first message goes out
 * with status 1 without reading a reply; each later one goes out with status 2 and is followed by
 * reading the peer's reply through F, until the SASL client reports completion. After that, aR
 * sends each buffered write as a 4-byte length plus payload, and dE refills readBuffer one frame
 * at a time. When wrapping is on, payloads pass through the client's dV on sending and dS on
 * receiving.
 */
using System;
using System.Text;

namespace fi240Q
{
    internal class ChN : hYe
    {
        private hYe transport;
        private CFZ saslClient;
        private bool isOpen = false;
        private bool shouldWrap = false;
        private Che readBuffer = new Che();
        private readonly GrowableBuffer writeBuffer = new GrowableBuffer(1024);
        private readonly byte[] messageHeader = new byte[5];

        public ChN(hYe trans, CFZ client)
        {
            saslClient = client;
            transport = trans;
        }

        /// <summary>
        /// Any qop that jF.on does not match to "auth" turns wrapping on for both directions.
        /// </summary>
        public void D(string qop)
        {
            if (!jF.on(qop, "auth"))
            {
                shouldWrap = true;
            }
            else
            {
                shouldWrap = false;
            }
        }

        public override bool aY()
        {
            bool result = isOpen;
            return result;
        }

        public void B()
        {
            aS();
        }

        protected override void Kc(bool disposing)
        {
            B();
        }

        /// <summary>
        /// Any failure during the handshake becomes hLC NotOpen, and isOpen is set only after the
        /// loop completes.
        /// </summary>
        public override void aV()
        {
            if (isOpen)
            {
                throw new hLC(hLC.Tu.AlreadyOpen);
            }
            if (!transport.aY())
            {
                transport.aV();
            }
            bool first = true;
            try
            {
                while (true)
                {
                    byte[] challenge = new byte[0];
                    byte[] rb = saslClient.ib();
                    if (first)
                    {
                        first = false;
                        XH(1, rb);
                        saslClient.aS(challenge);
                    }
                    else
                    {
                        XH(2, rb);
                        challenge = F();
                        saslClient.aS(challenge);
                    }
                    if (saslClient.iX())
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new hLC(hLC.Tu.NotOpen, "Failed to open SASL Transport: " + ex.Message);
            }
            isOpen = true;
        }

        /// <summary>
        /// Closes and drops the inner transport; a second call does nothing.
        /// </summary>
        public override void aS()
        {
            if (transport != null)
            {
                transport.aS();
                isOpen = false;
                transport = null;
            }
        }

        /// <summary>
        /// The byte count is read before writeBuffer.j. With wrapping, the header carries the
        /// wrapped length, e.g. 10 plain bytes wrapped to 26 are sent with length 26. The frame is
        /// then written to the inner transport and flushed.
        /// </summary>
        public override void aR()
        {
            byte[] payload = writeBuffer.v();
            int payloadBytes = writeBuffer.s();
            writeBuffer.j();
            if (shouldWrap)
            {
                try
                {
                    payload = saslClient.dV(payload, 0, payloadBytes);
                }
                catch (Exception ex)
                {
                    throw new hLC(jF.na(ex), ex);
                }
                payloadBytes = payload.Length;
            }
            I(payloadBytes);
            transport.dl(payload, 0, payloadBytes);
            transport.aR();
        }

        /// <summary>
        /// Bytes left from the current frame are served first. Only when none remain is one more
        /// frame read through C, so a call can return fewer than len bytes.
        /// </summary>
        public override int dE(byte[] buf, int off, int len)
        {
            if (!aY())
            {
                throw new hLC(hLC.Tu.Unknown, "SASL authentication not complete");
            }
            int bytesRead = readBuffer.dE(buf, off, len);
            if (bytesRead > 0)
            {
                return bytesRead;
            }
            try
            {
                C();
            }
            catch (hLC)
            {
                throw;
            }
            int result = readBuffer.dE(buf, off, len);
            return result;
        }

        public override void dl(byte[] buf, int off, int len)
        {
            if (!aY())
            {
                throw new hLC(hLC.Tu.NotOpen, "SASL authentication not complete");
            }
            writeBuffer.e(buf, off, len);
        }

        /// <summary>
        /// A null payload is sent as empty. The shared messageHeader is overwritten each call, e.g.
        /// status 2 with 300 bytes gives 02 00 00 01 2C, and the message is flushed at once.
        /// </summary>
        protected internal void XH(byte status, byte[] payload)
        {
            if (payload == null)
            {
                payload = new byte[0];
            }
            messageHeader[0] = status;
            GC.I(payload.Length, messageHeader, 1);
            transport.n(messageHeader);
            transport.n(payload);
            transport.aR();
        }

        /// <summary>
        /// The reply header is read into the same messageHeader. Its status must be 3 or 4, and its
        /// length must be between 0 and 100 MiB (104857600). A bad length is reported to the peer
        /// with status 4 before throwing; if that send fails, its error is appended to the thrown
        /// message.
        /// </summary>
        protected internal byte[] F()
        {
            transport.I(messageHeader, 0, messageHeader.Length);
            if (messageHeader[0] != 4 && messageHeader[0] != 3)
            {
                throw new hLC("Unexpected Sasl response status {" + messageHeader[0] + "}.");
            }
            int payloadLength = GC.B(messageHeader, 1);
            if ((payloadLength < 0) || (payloadLength > (100 * 1024 * 1024)))
            {
                String message = "Invalid payload header length: " + payloadLength;
                try
                {
                    XH(4, System.Text.Encoding.UTF8.GetBytes(message));
                }
                catch (Exception ex)
                {
                    message = message + "\nAlso, could not send response: " + ex.ToString();
                }
                throw new hLC(hLC.Tu.Unknown, message);
            }
            byte[] response = new byte[payloadLength];
            transport.I(response, 0, response.Length);
            byte[] result = response;
            return result;
        }

        protected internal int h()
        {
            byte[] buf = new byte[4];
            transport.I(buf, 0, buf.Length);
            int result = GC.D(buf);
            return result;
        }

        protected internal void I(int arg)
        {
            byte[] buf = new byte[4];
            GC.n(arg, buf);
            transport.n(buf);
        }

        /// <summary>
        /// The frame length has the same 0 to 100 MiB bounds as handshake payloads. The unwrapped
        /// bytes replace readBuffer's contents.
        /// </summary>
        private void C()
        {
            int size = h();
            if (size < 0)
            {
                throw new hLC(hLC.Tu.Unknown, "Read a negative frame size (" + size + ")!");
            }
            if (size > (100 * 1024 * 1024))
            {
                throw new hLC(hLC.Tu.Unknown, "Invalid frame size (" + size + ")!");
            }
            byte[] buff = new byte[size];
            transport.I(buff, 0, size);
            if (shouldWrap)
            {
                try
                {
                    buff = saslClient.dS(buff, 0, size);
                }
                catch (Exception ex)
                {
                    throw new hLC(jF.na(ex), ex);
                }
            }
            readBuffer.e(buff);
        }


        /// <summary>
        /// Big-endian int helpers, most significant byte first, e.g. 258 is written as 00 00 01 02.
        /// B rebuilds the value in reverse, so FF FF FF FF reads back as -1, which is what the
        /// negative-size checks catch.
        /// </summary>
        public static class GC
        {
            public static int D(byte[] buf)
            {
                int result = B(buf, 0);
                return result;
            }

            public static void n(int value, byte[] buf)
            {
                I(value, buf, 0);
            }

            public static void I(int value, byte[] buf, int offset)
            {
                buf[offset] = (byte)((255 & (value >> 24)));
                buf[offset + 1] = (byte)((255 & (value >> 16)));
                buf[offset + 2] = (byte)((255 & (value >> 8)));
                buf[offset + 3] = (byte)(255 & value);
            }


            public static int B(byte[] buf, int offset)
            {
                int value = (((((((buf[offset + 0] & 255) << 24) | ((buf[offset + 1] & 255) << 16)) | ((buf[offset + 2] & 255) << 8)) | buf[offset + 3] & 255)));
                int result = value;
                return result;
            }
        }
    }
}
