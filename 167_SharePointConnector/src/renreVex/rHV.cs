/*
 * Inserts through rHG's W with Y, dzm and the trailing-slash flag cleared, using B plus "_api".
 */
namespace renreVex
{
    class rHV : rHG, ob
    {
        public new void Ln(pQU p)
        {
            G(p);
            Y = false;
            dzm = false;
            this.p = false;
            rom.r(X, p, ((rHC)this).p);
            ((rHC)this).p.SF("url", B + "_api");
            W(p);
        }
    }
}
