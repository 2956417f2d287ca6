/*
 * Reads one server packet from a TormeNex connection and turns it into a typed response object. U
 * handles a one-byte reply as a BCd. For anything else it checks the 4-byte length after the type
 * byte, copies the body out and picks a subclass from the type byte via v(byte). It then reports
 * the length to the connection and lets the subclass parse the body through I. Subclasses name
 * their packet kind through SZ and use the protected v(data, offset) helper to step over
 * zero-terminated strings.
 */
using System;

namespace fpp220m
{
    internal abstract class BCK : BTr
    {
        protected BCK()
        {
        }
        public static BCK U(Bum network, TormeNex connection, String description)
        {
            // A null packet is treated as a read failure.
            Bgh packet = connection.U();
            if (packet == null)
            {
                throw new Exception("Failed to read server response");
            }
            try
            {
                byte[] data = packet.D();
                if (packet.O() == 1)
                {
                    return new BCd(data[0]);
                }
                // The length field counts itself but not the type byte, so it must be at least 4
                // and at most the packet size minus one. For example, a 10-byte packet allows
                // lengths 4 to 9, and a length of 9 gives a 5-byte body starting at index 5.
                int length = BTr.v(data, 1);
                if (length < 4 || length > packet.O() - 1)
                {
                    throw new Exception("Broken server packet");
                }
                byte[] body = new byte[length - 4];
                Xno.G(data, 5, body, 0, body.Length);
                byte type = data[0];
                BCK response = v(type);
                // Passes the length on to the connection for buffer tuning. The flag is true for a
                // Bwg.S packet, which TormeNex.Y treats as a reset.
                connection.Y(length, response.SZ().R(Bwg.S));
                bool handled = false;
                try
                {
                    if (response != null)
                    {
                        response.I(body, network);
                        handled = true;
                    }
                }
                finally
                {
                    if (Bil.dmj)
                    {
                        // Logs at level 6 only when Bil.dmj is on, and skips Bwg.v packets unless
                        // Bil.F is also set. Because this sits in a finally block, a failed parse
                        // is logged too, marked Failed.
                        if (Bil.F || !response.SZ().R(Bwg.v))
                        {
                            int level = 6;
                            Bdn logConnection = network.C();
                            String format = "Server (" + (handled ? "Ok) :" : "Failed) :") + " {0}";
                            Object[] array = new Object[]
							{
								"connection(" + network.C().I() + ") [" + description + "]" + response
							};
                            Bil.v(level, logConnection, format, array);
                        }
                    }
                }
                return response;
            }
            finally
            {
                // Calls A on the packet on every exit path, including a thrown exception.
                packet.A();
            }
        }
        /// <summary>
        /// Maps a type byte to a new, unfilled response object by testing each Bwg kind in turn;
        /// the first match wins. An unmatched byte throws, so this never returns null.
        /// </summary>
        private static BCK v(byte type)
        {
            BCK result;
            BCK response = null;
			if (Bwg.q.C(type))
            {
                response = new BCT();
            }
            else if (Bwg.L.C(type))
            {
                response = new BCo();
            }
            else if (Bwg.b.C(type))
            {
                response = new BCw();
            }
            else if (Bwg.I.C(type))
            {
                response = new BCi();
            }
            else if (Bwg.P.C(type))
            {
                response = new BCy();
            }
            else if (Bwg.v.C(type))
            {
                response = new BCa();
            }
            else if (Bwg.m.C(type))
            {
                response = new BCP();
            }
            else if (Bwg.O.C(type))
            {
                response = new BCh();
            }
            else if (Bwg.r.C(type))
            {
                response = new BCu();
            }
            else if (Bwg.S.C(type))
            {
                response = new BCC();
            }
            else if (Bwg.H.C(type))
            {
                response = new BCn();
            }
            else if (Bwg.D.C(type))
            {
                response = new BCr();
            }
            else if (Bwg.c.C(type))
            {
                response = new BCz();
            }
            else if (Bwg.U.C(type))
            {
                response = new Buq();
            }
            else if (Bwg.Y.C(type))
            {
                response = new BuJ();
            }
            else if (Bwg.J.C(type))
            {
                response = new BCm();
            }
            else if (Bwg.a.C(type))
            {
                response = new BCe(true);
            }
            if (response == null) 
            {
               throw new Exception(string.Format("Unknown packet {0}", type));
            }
            result = response;
            return result;
        }
        protected internal override string lJ(Bum network)
        {
            string result = network.M();
            return result;
        }
        /// <summary>
        /// Returns the index just past the zero byte that ends the string at offset. The scan
        /// starts at offset + 1, so the byte at offset is never taken as the terminator. For
        /// example, data {65,66,0,67} with offset 0 returns 3. A missing terminator throws.
        /// </summary>
        protected internal int v(byte[] data, int offset)
        {
            int position = offset;
            do
            {
                position++;
            }
            while (position < data.Length && data[position] != 0);
            
			if (position >= data.Length)
            {
                throw new Exception("Broken server packet");
            }
            offset = position + 1;
            int result = offset;
            return result;
        }
    }
}
