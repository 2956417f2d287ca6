/*
 * Base for the batch readers: subclasses keep the current reader in C and the last cursor in u,
 * which R returns, and call h on compressed payloads before wrapping them in a reader.
 */
namespace esp230y
{
    internal abstract class LGq
    {
        protected internal WG d;
        protected internal LIh C;
        protected internal LGJ u;

        public LGq(WG settings)
        {
            this.d = settings;
        }

        public LGJ R()
        {
            LGJ current = this.u;
            return current;
        }

        protected internal byte[] h(byte[] data)
        {
            Lsc input = new Lsc(data);
            // The output starts at eight times the input length; both streams get their xJ calls
            // in finally, even when LZW.s throws.
            LsE output = new LsE(data.Length << 3);
            try
            {
                LZW.s(input, output);
            }
            finally
            {
                input.xJ();
                output.xJ();
            }

            byte[] bytes = output.T();
            byte[] result = bytes;
            return result;
        }

        public abstract LGJ ug();
        public abstract void ub();
    }
}
