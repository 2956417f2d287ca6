/*
 * Collects error details from a path-tagged walk and turns them into a tW. MR marks where capture
 * starts, and MS feeds values until the walk reports that starting path again. CollectValue sorts
 * each value into error codes, ignored codes and messages by matching its path against exact-path
 * and pattern lists, and can also record a direct match from the afe/B tables. n assembles the
 * result afterwards.
 */
using System;
namespace fi240Q
{
    internal class CY : CN
    {
        protected internal static readonly string v = "500";
        private static readonly string JsonFormat = "json";
        private Gj matchedError;
        private bool capturing;
        private bool normalizeValues;
        private string rootPath;
        private string capturePath;
        private readonly htN<string> errorCodes;
        private readonly htN<string> ignoredCodes;
        private readonly htN<string> errorMessages;
        protected internal htN<string> l;
        protected internal htN<string> T;
        protected internal htN<string> W;
        protected internal htN<string> i;
        protected internal htN<string> N;
        protected internal htN<string> r;
        protected internal htN<string> afe;
        protected internal htN<Gj> B;
        /// <summary>
        /// A direct match from CollectValue always wins. Otherwise the code defaults to v and
        /// becomes the first collected code when any exist, and codes pair with messages by index
        /// up to the shorter list. For example, codes 404 and 1 with messages Missing and Bad. give
        /// "[404] Missing. [1] Bad. ". If the chosen code equals any ignored code under on(), null
        /// is returned; with no messages the result is also null.
        /// </summary>
        public virtual tW n()
        {
            tW error;
            if (this.matchedError != null)
            {
                return this.matchedError;
            }
            error = null;
            if (this.errorMessages.A() > 0)
            {
                string code = v;
                hdR message = new hdR();
                if (this.errorCodes.A() > 0)
                {
                    code = this.errorCodes.r(0);
                    int count = Math.Min(this.errorMessages.A(), this.errorCodes.A());
                    for (int index = 0; index < count; index++)
                    {
                        string itemCode = this.errorCodes.r(index);
                        string itemMessage = this.errorMessages.r(index);
                        message.GM("[").GM(itemCode).GM("] ").GM(itemMessage).GM(itemMessage.EndsWith(".") ? " " : ". ");
                    }
                }
                else
                {
                    foreach (string itemMessage in this.errorMessages)
                    {
                        message.GM(itemMessage).GM(itemMessage.EndsWith(".") ? " " : ". ");
                    }
                }
                foreach (string ignoredCode in this.ignoredCodes)
                {
                    if (code.on(ignoredCode))
                    {
                        return null;
                    }
                }
                error = new tW(code, message.ToString());
            }
            return error;
        }
        /// <summary>
        /// Only the first path under rootPath starts capture, or any path when rootPath is null;
        /// further starts are ignored while capturing.
        /// </summary>
        public void MR(hdR pathBuilder)
        {
            string path = pathBuilder.ToString();
            if (this.capturing || (this.rootPath != null && !path.StartsWith(this.rootPath))) return;
            this.capturing = true;
            this.capturePath = path;
        }
        /// <summary>
        /// Capture ends when MS reports the same path that started it, so values for the paths
        /// reported in between are all collected.
        /// </summary>
        public void MS(hdR pathBuilder, string value)
        {
            if (!this.capturing) return;
            string path = pathBuilder.ToString();
            if (value != null)
            {
                this.CollectValue(path, value);
            }
            if (path.Equals(this.capturePath))
            {
                this.capturing = false;
            }
        }
        /// <summary>
        /// afe and B are parallel lists, and every index where afe holds this path is tried in
        /// turn. The first candidate whose s() text is contained in the value (when j() is
        /// CONTAINS) or equals it (otherwise) becomes matchedError. Empty values stop after this
        /// step, and one value can land in several lists if its path matches more than one.
        /// </summary>
        private void CollectValue(string path, string value)
        {
            int position = 0;
            Gj candidate = default(Gj);
            if (this.afe != null && this.afe.Contains(path))
            {
                position = this.afe.IndexOf(path);
                while (position < this.afe.A() && position != -1)
                {
                    candidate = this.B.r(position);
                    if (candidate.j().on("CONTAINS"))
                    {
                        if (value.Contains(candidate.s()))
                        {
                            this.matchedError = new Gj("", value);
                            this.matchedError.e(candidate);
                            break;
                        }
                    }
                    else if (value.Equals(candidate.s()))
                    {
                        this.matchedError = new Gj("", value);
                        this.matchedError.e(candidate);
                        break;
                    }
                    position = this.afe.IndexOf(path, position + 1);
                }
            }
            if (value.Length <= 0) return;
            if (!FindMatchingPath(path, this.T, this.N).oI())
            {
                if (this.normalizeValues)
                {
                    this.errorCodes.Add(value.oW());
                }
                else
                {
                    this.errorCodes.Add(value.oL());
                }
            }
            if (!FindMatchingPath(path, this.l, this.i).oI())
            {
                if (this.normalizeValues)
                {
                    this.ignoredCodes.Add(value.oW());
                }
                else
                {
                    this.ignoredCodes.Add(value.oL());
                }
            }
            if (!FindMatchingPath(path, this.W, this.r).oI())
            {
                if (this.normalizeValues)
                {
                    this.errorMessages.Add(value.oW());
                }
                else
                {
                    this.errorMessages.Add(value.oL());
                }
            }
        }
        /// <summary>
        /// Exact paths are checked before patterns. The first hit is returned, or null when nothing
        /// matches, and callers test the result with oI().
        /// </summary>
        private static string FindMatchingPath(string path, htN<string> exactPaths, htN<string> patterns)
        {
            foreach (string exactPath in exactPaths)
            {
                if (exactPath.on(path))
                {
                    return exactPath;
                }
            }
            foreach (string pattern in patterns)
            {
                if (pattern.dW(path))
                {
                    return pattern;
                }
            }
            return null;
        }
    }
}
