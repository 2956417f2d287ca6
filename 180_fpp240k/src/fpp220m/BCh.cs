/*
 * Parses a server error packet into readable text and passes it to the connection. The body is a
 * run of fields, each a one-character code followed by a zero-terminated value. gm collects these
 * fields and builds a short message from the known codes plus a dump of every field for the log.
 * It also records whether the R field names ProcessInterrupts.
 */
using System;

namespace fpp220m
{
    internal sealed class BCh : BCK
	{
        private string errorMessage;
        private bool processInterrupted;
        public string Q()
        {
            string result = errorMessage;
            return result;
        }
        public bool Y()
        {
            bool result = processInterrupted;
            return result;
        }
        public override BwF SZ()
        {
            BwF result = Bwg.O;
            return result;
        }
        protected internal override byte[] gm(byte[] data, Bum network)
        {
            JhP<string[]> fields = new JhP<string[]>();
            int i = 0;
            // The last byte is never read as a code. For example, the body 'M','a','b',0,0 yields
            // one field, M, with the value ab.
            while (i < data.Length - 1)
            {
                string code = W(data, i, 1);
                i++;
                // end is the index just past the value's zero byte, which is why the length
                // subtracts one more.
                int end = v(data, i);
                string value = W(data, i, end - i - 1);
                i = end;
                fields.Add(new string[]
				{
					code,
					value
				});
            }
            bool interrupted = false;
            Xrd message = new Xrd("Server error");
            Xrd details = new Xrd("Wire error message:\n");
            XrJ<string[]> iterator = fields.G();
            try
            {
                while (iterator.MoveNext())
                {
                    string[] current = iterator.Current;
                    string field = current[0];
                    // Known codes add to the short message in the order they arrive; any other
                    // code appears only in the details dump.
                    if (Xrg.v(field, "C"))
                    {
                        message.Nx(" [SQL state: ").Nx(current[1]).Nx("]");
                    }
                    else if (Xrg.v(field, "M"))
                    {
                        message.Nx(": ").Nx(current[1]);
                    }
                    else if (Xrg.v(field, "P"))
                    {
                        message.Nx(" (Character ").Nx(current[1]).Nx(")");
                    }
                    else if (Xrg.v(field, "D"))
                    {
                        message.Nx(" Details: ").Nx(current[1]);
                    }
                    else if (Xrg.v(field, "H"))
                    {
                        message.Nx(". Server's hint: ").Nx(current[1]);
                    }
                    else if (Xrg.v(field, "W"))
                    {
                        message.Nx("\n\n").Nx(current[1]);
                    }
                    else if (Xrg.v(field, "R"))
                    {
                        string routine = current[1];
                        // A later R field overwrites the flag set by an earlier one.
                        interrupted = Xrg.v(routine, "ProcessInterrupts");
                        processInterrupted = interrupted;
                    }

                    details.Nx(field).Nx(" : ").Nx(current[1]).Nx("\n");
                }
            }
            finally
            {
                if (iterator != null)
                {
                    ((IDisposable)iterator).Dispose();
                }
            }
            errorMessage = message.ToString();
            // The full field dump is passed to the log at level 4 on every call, whether or not
            // the error is raised.
            Bil.U(4, network.C(), details.ToString());
            // The message reaches network.s unless the routine was ProcessInterrupts and
            // network.hN() is true; in that case it is only logged.
            if (!interrupted || !network.hN())
            {
                network.s(errorMessage);
            }
            byte[] result = data;
            return result;
        }
    }
}
