using evdefen.core;

namespace rxo220u
{
    /// <summary>
    /// Helpers for building JSON that is safe to place in a header.
    /// </summary>
    class Sht
    {
        public static string K(string s)
        {
            var sb = new ckS();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c >= ' ' && c <= '~' && c != '"' && c != '\\')
                {
                    sb.Mg(c);
                }
                else
                {
                    sb.Mg("\\u");
                    sb.Mg(string.Format("{0:x4}", (int)c));     
                }
            }
            return sb.ToString();
        }

        private static object syncLock = new object();
    }
}
