/*
 * Opens row sources keyed by a string and keeps them in one static dictionary, so every instance
 * shares the same sources. A later Open with a key already present returns the stored source and
 * ignores the settings. The "file" setting picks the kind of source: a Stream is wrapped directly,
 * and any other value is read through Lu.
 */
using System.IO;

namespace rxo200P
{
    internal sealed class XlsxSourceCache
    {
        private static readonly iii<string, WXq> sources =
            new iii<string, WXq>();

        public WXq Open(string key, iVj settings)
        {
            if (sources.ContainsKey((object)key))
            {
                return sources.F(key);
            }
            WXq source;
            object file = settings.bf("file");
            if (file is Stream)
            {
                source = new WXX((iyZ)(Stream)file);
            }
            else
            {
                source = new WXg(settings.Lu("file"));
            }
            sources.d(key, source);
            return source;
        }

        /// <summary>
        /// Does nothing when the key is absent.
        /// </summary>
        public void Close(string key)
        {
            if (sources.ContainsKey((object)key))
            {
                WXq source = sources.k(key);
                source.W();
            }
        }
    }
}
