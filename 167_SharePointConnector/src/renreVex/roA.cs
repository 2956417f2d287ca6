/*
 * X builds an rGA from b's T() and AE() data and runs its h; the s and ehs values from b are
 * copied in unless OAuthGrantType matches "CLIENT" by bw.Yu, and they are also copied when the
 * grant type is empty.
 */
namespace renreVex
{
    class roA : ob
    {
        public void X(pQU a, rol b)
        {
            pJw requestData = b.AE(a);
            rGA authRequest = new rGA(b.T(), requestData);
            sl connection = (sl)(object)a.@in("connection");
            if (bw.QV(connection.uM("OAuthGrantType")) || !bw.Yu(connection.uM("OAuthGrantType"), "CLIENT"))
            {
                authRequest.s = b.Vp();
                authRequest.ehs = b.VA();
            }
            authRequest.h(a, requestData);
        }

        public virtual void Ln(pQU a)
        {
        }

        public string tV()
        {
            string empty = "";
            return empty;
        }
    }
}
