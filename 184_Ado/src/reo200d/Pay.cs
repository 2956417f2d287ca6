using System;
using System.Windows.Forms;

namespace reo200d
{
    sealed class Pay
    {
        public string folder;
        public string conn;
        public string regex;
        public string filt;

        public Pay()
        {
            folder = "";
            conn = "";
            regex = "";
            filt = "";
        }

        /// <summary>
        /// The single argument serves as both folder and filt.
        /// </summary>
        public Pay(string filt)
        {
            folder = filt;
            conn = "";
            regex = "";
            this.filt = filt;
        }

        public Pay(string conn, string folder, string regex, string filt)
        {
            this.folder = folder;
            this.conn = conn;
            this.regex = regex;
            this.filt = filt;
        }

        public string toOld()
        {
            string s = folder;
            // A separator is added only when regex is non-empty and lacks a trailing slash, so "a"
            // + "b" gives "a/b", "a/" + "b" gives "a/b", and "" + "b" gives "b".
            if (regex.Length > 0 && !regex.EndsWith("/"))
            {
                s = "/" + s;
            }
            s = regex + s;
            return s;
        }

        public bool contains(string path)
        {
            // Matches on any of the three checks; the last passes path first and the joined path
            // second.
            bool bRet = PQv.r(filt, path)
                || PQv.r(folder, path)
                || PQv.r(path, toOld());
            return bRet;
        }
    }
}
