/*
 * Token from WXM: an integer v and text u. J holds 4 with empty text.
 */
namespace rxo200P
{
    internal sealed class WXT
    {
        public int v;
        public string u = "";

        public WXT(int kind, string value)
        {
            this.v = kind;
            this.u = value;
        }

        public static WXT J = new WXT(4, "");
    }
}
