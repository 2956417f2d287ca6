/*
 * Value built with D(0x10) and 0xc0. Its setters pass the container id, session name, handle,
 * flags and window size with indexes 0 to 4, while its getters use indexes 2, 3, 4 and 9.
 */
namespace QueryRewriting
{
    using System.Collections;

    internal sealed class FrameHeader : EncodedValue
    {
        /// <summary>
        /// Defaults are 0xffffffff for index 2, 0xffff for index 3 and 0 for index 4.
        /// </summary>
        public long SequenceNumber()
        {
            return W(k(2), 0xffffffffL);
        }

        public int ChannelNumber()
        {
            return m(k(3), 0xffff);
        }

        public long ExpiryTime()
        {
            return W(k(4), 0L);
        }

        public Hashtable Properties()
        {
            return EncodedValue.kX(k(9));
        }

        public void SetContainerId(string g)
        {
            c(EncodedValue.kc(g), 0);
        }

        public void SetSessionName(string e)
        {
            c(EncodedValue.kc(e), 1);
        }

        public void SetHandle(long g)
        {
            c(EncodedValue.S(g), 2);
        }

        public void SetFlags(int flags)
        {
            c(EncodedValue.X(flags), 3);
        }

        public void SetWindowSize(long g)
        {
            c(EncodedValue.S(g), 4);
        }

        public FrameHeader()
        {
            W(EncodedValue.D(0x10L));
            c(0xc0);
        }
    }
}
