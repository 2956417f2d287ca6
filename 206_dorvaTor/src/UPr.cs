/*
 * Captures the text of elements whose path hits a watched path. P extends the path p and compares
 * it with each watched path through UlQ.N. Rw and aT append text to L while capture is on. m
 * stores L under the path when the captured element ends and trims p again, so P and m must be
 * called in matching pairs.
 */
using System;

namespace dorvaTor
{
    internal class UPr : Fl
    {
        public virtual void P(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            localName = this.A(localName);
            p.SU("/").SU(localName);
            string currentPath = p.ToString();
            string watchedPath;
            System.Collections.IEnumerator enumerator = watchedPaths.GetEnumerator();
            bool matched;
            try
            {
                while (enumerator.MoveNext())
                {
                    watchedPath = (string)enumerator.Current;
                    // The first watched path for which UlQ.N returns true turns capture on.
                    // matchedPath is set only when none is held, so a match inside an element
                    // already being captured does not move the capture target.
                    matched = !UlQ.N(watchedPath, currentPath);
                    if (!matched)
                    {
                        E = true;
                        if (matchedPath == null)
                        {
                            matchedPath = currentPath;
                        }
                        break;
                    }
                }
            }
            finally
            {
                System.IDisposable disposable = enumerator as System.IDisposable;
                matched = disposable == null;
                if (!matched)
                {
                    disposable.Dispose();
                }
            }
        }
        /// <summary>
        /// Stores text only when the ending element is the one that started capture. Descendants'
        /// text was added to L in the meantime, so it lands in that same entry, and a repeated
        /// element adds one list entry per closing.
        /// </summary>
        public virtual void m(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            localName = this.A(localName);
            string currentPath;
            UBQ<string> list;
            int length;
            bool skip = !(E && p.ToString() == matchedPath);
            if (!skip)
            {
                try
                {
                    currentPath = p.ToString();
                    skip = !values.ContainsKey((object)currentPath);
                    if (!skip)
                    {
                        values.I(currentPath).Add((object)L.ToString());
                    }
                    else
                    {
                        list = new UBQ<string>();
                        list.Add((object)L.ToString());
                        values.I(currentPath, list);
                    }
                }
                finally
                {
                    // Reset in finally so capture stops even if storing fails.
                    E = false;
                    L = new Ull();
                    matchedPath = null;
                }
            }
            // localName went through A in P as well, so subtracting its length plus one for the
            // '/' matches the segment P appended.
            length = p.j() - (localName.Length + 1);
            p.E(length);
        }
        /// <summary>
        /// Bytes are decoded with encoding through Uni.xQ and passed through Uni.MZ. A UnQ is
        /// recorded as text in e instead of stopping the handler.
        /// </summary>
        public void Rw(byte[] data)
        {
            bool skip = !E;
            if (!skip)
            {
                try
                {
                    L.SU(Uni.MZ(Uni.xQ(data, encoding)));
                }
                catch (UnQ ex)
                {
                    e.SU(Uni.lP(ex));
                }
            }
        }
        public void Ri(string text)
        {
        }
        public void Rn(string text)
        {
        }
        public void aK(int code, string text)
        {
        }
        public void aB(string name, string[] values)
        {
        }
        public void RZ(string text)
        {
        }
        public void YX(string text)
        {
        }
        public void Ya(string text)
        {
        }
        /// <summary>
        /// While capturing, the value is added to L as given.
        /// </summary>
        public void aT(string name, string value)
        {
            bool skip = !E;
            if (!skip)
            {
                L.SU(value);
            }
        }
        public void aL(string name, string value)
        {
        }
        /// <summary>
        /// Returns UlQ.y from one past the first colon, or name itself when there is no colon.
        /// Unlike the check in UPd.B, a colon at position 0 also takes this branch.
        /// </summary>
        protected internal string A(string name)
        {
            int colon = name.IndexOf(':');
            string result;
            bool skip = colon <= -1;
            if (!skip)
            {
                result = UlQ.y(name, colon + 1);
            }
            else
            {
                result = name;
            }
            return result;
        }
        /// <summary>
        /// Current element path, built by P and trimmed by m.
        /// </summary>
        protected internal Ull p = new Ull();
        /// <summary>
        /// L is the text captured for the current match, E marks a capture in progress, and e
        /// collects error text from Rw.
        /// </summary>
        protected internal Ull L = new Ull();
        protected internal bool E = false;
        protected internal Ull e = new Ull();
        private UBQ<string> watchedPaths = new UBQ<string>();
        /// <summary>
        /// Captured texts for each matched path, with one list entry for each time that element
        /// closed while captured.
        /// </summary>
        private UBS<string, UBQ<string>> values = new UBS<string, UBQ<string>>();
        private string encoding = "utf-8";
        private string matchedPath;
        public UPr()
        {
        }
    }
}
