namespace rvp220H
{
    internal class SgC : SKC
    {
        protected internal override eYj Nw()
        {
            eYj k = base.Nw();
            k.y("?");
            k.J(false);
            k.A(false);
            k.I("`{0}`");
            eYj p = k;
            return p;
        }
    }
}
