/*
 * Token produced by WYV, where k is the kind code and G the text; the shared X (kind 4, empty)
 * means no token.
 */
namespace rxo220u
{
    internal sealed class WYX
    {
        public WYX(int a, string b)
        {
            this.k = a;
            this.G = b;
        }
        public int k;
        public string G = "";
        public static WYX X = new WYX(4, "");
    }
}
