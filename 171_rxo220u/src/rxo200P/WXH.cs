/*
 * Part source whose vO only passes entryName to the connection's g and returns false; vi does
 * nothing.
 */
namespace rxo200P
{
    internal sealed class WXH : WXe
    {
        public WXH(iUR source) : base(source)
        {
        }

        public override bool vO()
        {
            this.connection.g(this.entryName);
            bool result = false;
            return result;
        }

        public override void vi()
        {
        }
    }
}
