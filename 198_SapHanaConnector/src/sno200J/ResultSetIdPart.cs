/*
 * Carries an id both ways: the VVc constructor leaves id null until ls sets it from I.IV(8), and
 * the VVs constructor takes it for lY, which needs it non-null and adds its length to f.
 */
using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class ResultSetIdPart : VVB
    {
        public ResultSetIdPart(VVc packet) : base(13, packet)
        {
        }

        public ResultSetIdPart(VVs packet, byte[] id) : base(13, packet)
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
        }

        public byte[] GetId()
        {
            return this.id;
        }

        private byte[] id;
    }
}
