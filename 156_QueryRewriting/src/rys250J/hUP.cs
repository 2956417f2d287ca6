using System;

namespace rys250J
{
    /// <summary>
    /// The DigestCalculator class, used to calculate the digest of the XML data passed through the pipe.
    /// </summary>
    internal sealed class hUP : hUX
    {
        private hSX hasher;

        private long digestedLength;

        private hXc digestMethod = new hXc();

        private hXc lastOutput = new hXc();

        /// <summary>
        /// The constructor.
        /// </summary>
        public hUP()
        {
            hasher = new hSX(null, new object());
            hasher.c(false);
            digestedLength = 0L;
        }

        /// <summary>
        /// Set the hash algorithm. 
        /// Can be only SHA1, SHA256 or SHA512.
        /// </summary>
        /// <param name="algorithm">The algorithm name.</param>
        public void e(string algorithm)
        {
            digestMethod.c(algorithm);
            hXc message;
            bool notMatched = !digestMethod.LG("SHA1");
            if (!notMatched)
            {
                hasher.s(0);
            }
            else
            {
                notMatched = !digestMethod.LG("SHA256");
                if (!notMatched)
                {
                    hasher.s(2);
                }
                else
                {
                    notMatched = !digestMethod.LG("SHA512");
                    if (!notMatched)
                    {
                        hasher.s(4);
                    }
                    else
                    {
                        message = new hXc();
                        message.c("The hash algorithm '{0}' is not supported.");
                        message.ff("{0}", algorithm);
                        throw new htc(602, message.V());
                    }
                }
            }
        }

        /// <summary>
        /// Set the length of the input stream that should be equal to digested by other side.
        /// </summary>
        /// <param name="length">The input stream length.</param>
        public void V(long length)
        {
            digestedLength = length;
        }

        /// <summary>
        /// Get the length of the input stream that is actually digested.
        /// </summary>
        /// <returns>The input stream length.</returns>
        public long e()
        {
            long length = digestedLength;
            return length;
        }

        /// <summary>
        /// Digest the data that reaches the last processor of the chain;
        /// any other data is passed on.
        /// </summary>
        /// <param name="position">The position of this event in the processor chain.</param>
        /// <param name="data">The XML data.</param>
        public override void Lw(int position, string data)
        {
            byte[] bytes;
            bool notLast = !(position == T() - 1);
            if (!notLast)
            {
                AppendOutput(data);
                bytes = XYn.nHC(data);
                digestedLength += bytes.Length;
                hasher.T(bytes, false);
            }
            else
            {
                base.Lw(position, data);
            }
        }

        /// <summary>
        /// Finish the digest when the last processor of the chain is done.
        /// </summary>
        /// <param name="position">The position of this event in the processor chain.</param>
        public override void nvK(int position)
        {
            bool notLast = !(position == T() - 1);
            if (!notLast)
            {
                hasher.T(new byte[0], true);
                kjw.c(XYn.nHt(XYn.nmv(hasher.l())));
            }
            else
            {
                base.nvK(position);
            }
        }

        /// <summary>
        /// Override to display all input/output data of the pipe.
        /// </summary>
        ///<remarks>
        /// Internal use only.
        ///</remarks>
        protected internal override void nwm()
        {
            int index;
            hjm processor;
            bool hasLogger = !(W() == null);
            if (!hasLogger)
            {
                return;
            }

            ((hjW)this).e(WD("The digest method of the pipe is {0}.", digestMethod.V()));
            ((hjW)this).e(WK("There are {0} XML processors.", base.Y.Count));
            for (index = 0; index < base.Y.Count; index++)
            {
                processor = (hjm)base.Y[index];
                ((hjW)this).e(WK("Input for processor {0}:", index));
                ((hjW)this).e(processor.l());
                processor.h("");
            }

            z("Output for the last processor:");
            z(lastOutput.V());
            ((hjW)this).e("The digest value of the pipe:");
            ((hjW)this).e(kjw.V());
            lastOutput.c();
        }

        private void AppendOutput(string data)
        {
            bool verbose = W() != null && W().nDB() == 3;
            if (!verbose)
            {
                return;
            }

            lastOutput.G(data);
        }
    }
}
