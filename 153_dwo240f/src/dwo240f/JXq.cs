/*
 * Installs an OY writer before JXA's setup can create an OT, and fu forwards only dif, skipping X.
 */
namespace dwo240f
{
    internal class JXq : JXA
    {
        public JXq()
        {
        }

        public override void Tg(MelmeTro.RSBContext bm)
        {
            if (this.y == null)
            {
                this.y = new dwo240f.OY(bm);
            }
            base.Tg(bm);
        }

        public override void fu()
        {
            this.y.Du(this.dif);
        }
    }
}
