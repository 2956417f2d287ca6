/*
 * Sends a request as a run of packets, each an 8-byte header plus at most packetLimit minus 8
 * payload bytes, with the last-packet status bit set on the final chunk. PB and Ri reset the KdU
 * stream with E.r() before sending. PB returns a KdN reader over the response, while Ri gathers
 * every response payload into one array. Td sends an empty type-6 packet and reads until a
 * matching token arrives.
 */
using System;

namespace ruo240C
{
    internal sealed class KdP : KdE
    {
        public KdP(KsH socket, KdU stream, short spid, int size) : base(socket, stream, spid)
        {
            packetLimit = size;
            packetBuffer = new byte[size];
        }

        internal override void Ts(int size)
        {
            if (size != packetLimit)
            {
                packetLimit = size;
                packetBuffer = new byte[size];
            }
        }

        internal override Kdl PB(byte[] data, int offset, int count, short packetType)
        {
            E.r();
            this.SendPackets(data, offset, count, packetType);
            Kdl result = new KdN(E);
            return result;
        }

        private void SendPackets(byte[] data, int offset, int count, short packetType)
        {
            // The do-while sends at least one packet, so empty data still goes out as a
            // header-only packet. Example: packetLimit 4096 and count 10000 give payloads of 4088,
            // 4088 and 1824 with status 0, 0, 1.
            var num = count;
            do
            {
                int num2;
                if (8 + num > packetLimit)
                {
                    num2 = packetLimit - 8;
                }
                else
                {
                    num2 = num;
                }
                num -= num2;
                short status;
                if (num == 0)
                {
                    status = 1;
                }
                else
                {
                    status = 0;
                }
                WriteHeader(packetBuffer, packetType, status, V, this.H(), data, offset, num2);
                var num3 = 8 + num2;
                if (Q != null)
                {
                    Q.wR(packetBuffer, 0, num3);
                }
                else
                {
                    S.v(packetBuffer, 0, num3);
                }
                offset += num2;
            }
            while (num > 0);
        }

        internal override byte[] Ri(byte[] data, short packetType)
        {
            E.r();
            this.SendPackets(data, 0, data.Length, packetType);
            var flag = false;
            var collected = new KOa();
            byte[] result;
            do
            {
                var packet = E.x();
                var array = packet.H();
                // KYY.C at offset 2 supplies the packet length, matching the layout WriteHeader
                // produces; only the bytes after the 8-byte header are collected, and status bit 1
                // ends the loop.
                var num = KYY.C(array, 2);
                var num2 = array[1];
                collected.x(array, 8, num - 8);
                flag = ((num2 & 1) > 0);
                packet.y();
            }
            while (!flag);
            result = collected.O();
            return result;
        }

        internal override void Td(long id)
        {
            // E.S() replaces only the queue and keeps the assembler's partial-packet state, unlike
            // the E.r() used by PB and Ri.
            E.S();
            this.SendPackets(new byte[0], 0, 0, 6);
            var flag = false;
            while (!flag)
            {
                var packet = E.x();
                // Only packets carrying the last-packet bit are parsed; a KzO token with bit 32 of
                // V ends the loop, and an exception while parsing is swallowed so that reading
                // goes on.
                if ((packet.H()[1] & 1) != 0)
                {
                    var reader = new KqW(KqF.q(packet.H()).dlt);
                    var tokens = new vaG<KsJ>();
                    try
                    {
                        KqF.r(reader, tokens, id);
                        using (var kts = tokens.v())
                        {
                            while (kts.MoveNext())
                            {
                                var token = kts.Current;
                                if (token is KzO)
                                {
                                    var kzO = (KzO)token;
                                    if ((kzO.V & 32) != 0)
                                    {
                                        flag = true;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                packet.y();
            }
        }

        private static void WriteHeader(byte[] target, short packetType, short status, short spid, short sequence, byte[] data, int offset, int count)
        {
            // Header layout: type, status, total length (payload plus 8) high byte first, spid
            // high byte first, the low byte of the sequence, then a zero; the payload follows at
            // offset 8.
            var num = 8 + count;
            target[0] = (byte)(255 & packetType);
            target[1] = (byte)(255 & status);
            target[2] = (byte)((255 & num >> 8));
            target[3] = (byte)(255 & num);
            target[4] = (byte)(255 & spid >> 8);
            target[5] = (byte)(255 & spid);
            target[6] = (byte)(255 & sequence);
            target[7] = 0;
            KtU.I(data, offset, target, 8, count);
        }

        private int packetLimit;

        private byte[] packetBuffer;
    }
}
