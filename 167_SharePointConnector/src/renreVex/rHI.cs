/*
 * Deletes through rHU's h after G and rom.r, with url set to B plus "_api".
 */
namespace renreVex
{
    class rHI : rHU, ob
    {
        public new void Ln(pQU p)
        {
            G(p);
            rom.r(X, p, this.p);
            this.p.SF("url", B + "_api");
            h(p);
        }
    }
}
