namespace dwo240f
{
    /// <summary>
    /// Parser variant that always uses a WZ writer and passes only dif on completion.
    /// </summary>
    internal class JYf : JYT
    {
        public JYf(MelmeTro.RSBContext bm) : base(bm)
        {
        }

        public override void Tg(MelmeTro.RSBContext bm)
        {
            this.X = new dwo240f.WZ(bm);
            base.Tg(bm);
        }

        public override void fu()
        {
            this.X.DD(this.dif);
        }
    }
}
