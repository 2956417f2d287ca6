namespace dwo240f
{
    /// <summary>
    /// Parser variant that always uses a WX writer and passes only dif on completion.
    /// </summary>
    internal class JYI : JYT
    {
        public JYI(MelmeTro.RSBContext bm) : base(bm)
        {
        }

        public override void Tg(MelmeTro.RSBContext bm)
        {
            this.X = new dwo240f.WX(bm);
            base.Tg(bm);
        }

        public override void fu()
        {
            this.X.DD(this.dif);
        }
    }
}
