using System;

namespace fpp240k
{
    /// <summary>
    /// ErrorResponse (B): A simple data structure for error or notice messages.
    /// </summary>
    internal sealed class HKB : HKy
    {
        private string error;
        private bool serverWantToKillUs;

        /// <summary>
        /// True only for SQL state 57014; a null state never matches.
        /// </summary>
        private static bool m(string str)
        {
            return str != null && str.Equals("57014");
        }

        public override MessageType Qj()
        {
            return BackendMessageType.T;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {

            LpZ<string[]> parts = new LpZ<string[]>();

            // Walk through the message data one character at a time.
            // Each character indicates the type of field, followed by a zero-terminated string.
            // Grab those two pieces of data and store them in a String array for later processing.
            int start = 0;

            // The last byte is the terminator that ends the field list, so the loop stops one byte
            // short of it.
            while (start < (data.Length - 1))
            {
                string id = A(data, start, 1);
                start += 1;
                int end = T(data, start);
                // The length excludes the zero terminator, since T returns the position just past
                // it.
                string value = A(data, start, end - start - 1);
                start = end;
                parts.Add(new string[] { id, value });
            }

            bool serverWantsToKillUs = false;
            NpD errorMessage = new NpD("Server error");
            NpD sb = new NpD("Wire error message:\n");
            // Stays empty unless a C field arrives, so m then returns false.
            string sqlState = ""; // 57014 may occur on PostgreSQL side when we send a CANCEL REQUEST

            // Now cycle through the data and format into an error message.
            NfB<string[]> enumerator = parts.u();
            try
            {
                while (enumerator.MoveNext())
                {
                    string[] args = enumerator.Current;

                    string sid = args[0];

                    if (Npe.O(sid, "C"))
                    { // SQL state
                        errorMessage.bY(" [SQL state: ").bY(args[1]).bY("]");
                        sqlState = args[1];
                    }
                    else if (Npe.O(sid, "M"))
                    { // Primary message

                        errorMessage.bY(": ").bY(args[1]);
                    }
                    else if (Npe.O(sid, "P"))
                    { // Character number

                        errorMessage.bY(" (Character ").bY(args[1]).bY(")");
                    }
                    else if (Npe.O(sid, "D"))
                    { // Detailed message

                        errorMessage.bY(" Details: ").bY(args[1]);
                    }
                    else if (Npe.O(sid, "H"))
                    { // Hint provided by the server for the error

                        errorMessage.bY(". Server's hint: ").bY(args[1]);
                    }
                    else if (Npe.O(sid, "W"))
                    { // Context (ex. about the stored procedure that was executing at that moment)

                        errorMessage.bY("\n\n").bY(args[1]);
                    }
                    else if (Npe.O(sid, "R"))
                    { // Routine

                        // Only the routine field decides whether the server is ending the session;
                        // the last R field seen wins.
                        serverWantsToKillUs = Npe.O(args[1], "ProcessInterrupts");
                        serverWantToKillUs = serverWantsToKillUs;
                    }

                    // Indicator and string value

                    sb.bY(sid).bY(" : ").bY(args[1]).bY("\n");
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            error = errorMessage.ToString();
            Heu.O(4, connection.T(), sb.ToString());

            // The error is reported on the connection unless the server is interrupting the
            // process while Qw holds and the state is not 57014, which is the state a cancel
            // request produces.
            if (!(serverWantsToKillUs && connection.Qw() && !m(sqlState)))
            {

                connection.K(error);
            }

            // The raw bytes are returned unchanged so the caller can keep them.
            return data;
        }

        /// <summary>
        /// Returns PostgreSQL server message
        /// </summary>
        public string H()
        {
            return error;
        }

        /// <summary>
        /// Returns true if the server returned "ProcessInterrupts" in the error message.
        /// </summary>
        public bool f()
        {
            return serverWantToKillUs;
        }
    }
}
