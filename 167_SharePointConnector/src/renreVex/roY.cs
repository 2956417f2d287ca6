/*
 * Runs roA's X with an rom built from "AdminAuthURL".
 */
namespace renreVex
{
    class roY : roA, ob
    {
        public new void Ln(pQU a)
        {
            X(a, new rom("AdminAuthURL"));
        }
    }
}
