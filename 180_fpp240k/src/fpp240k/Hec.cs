using System;

namespace fpp240k
{
    internal sealed class Hec : Exception
    {
        private bool flag;

        private string detail;

        public Hec(bool flag)
        {
            this.flag = flag;
        }

        public Hec(bool flag, string detail)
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
