/*
 * Follows the same layout as ResultSetIdPart: the VVc constructor leaves id null until ls takes it
 * from I.IV(8) and calls R(), and the VVs constructor supplies the id that lY passes to dg and
 * adds to f.
 */
using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class StatementIdPart : VVB
    {
        public StatementIdPart(VVc packet) : base(10, packet)
        {
        }

        public StatementIdPart(VVs packet, byte[] id) : base(10, packet)
        {
            this.id = id;
        }

        public override void lY()
        {
            this.w = 1;
            this.F.dg(this.id);
            this.f += this.id.Length;
        }

        public override void ls()
        {
            this.id = I.IV(8);
            R();
        }

        public byte[] GetId()
        {
            return this.id;
        }

        private byte[] id;
    }
}
