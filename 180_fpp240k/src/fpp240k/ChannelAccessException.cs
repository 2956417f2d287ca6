/*
 * Exception that carries a boolean flag and an optional detail string, both fixed at construction
 * and read back by S and L; when the one-argument constructor is used, L returns null.
 */
using System;

namespace fpp240k
{
    internal sealed class ChannelAccessException : Exception
    {
        private bool flag;

        private string detail;

        public ChannelAccessException(bool flag)
        {
            this.flag = flag;
        }

        public ChannelAccessException(bool flag, string detail)
        {
            this.flag = flag;
            this.detail = detail;
        }

        public bool S()
        {
            return flag;
        }

        public string L()
        {
            return detail;
        }
    }
}
