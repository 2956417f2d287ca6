/*
 * Wf prepares the context, calls AUc.q on N, and sends one JSON request with a bearer token from
 * the oauthaccesstoken value. The request goes to the Graph v1.0 me endpoint, or to users with
 * $top=1 when QpH.s(dsu) passes. client.K() sits in finally, so it runs even when client.F()
 * throws. WI always returns null.
 */
using System;

namespace belmelia
{
    internal class AHz : QpO, Yl
    {
        public AHz()
        {
        }

        public void Wf(QQU context)
        {
            this.D(context);
            dsv = "4.0";

            AUc.q(this.N);
            string url = "https://graph.microsoft.com/v1.0/me";
            if (QpH.s(dsu))
            {
                url = "https://graph.microsoft.com/v1.0/users?$top=1";
            }
            QY request = new QY(this.N, ez.XM(context));
            QI client = new QI(request);

            request.h("application/json");
            request.G("Bearer " + this.N.BI("oauthaccesstoken"));
            request.qy("application/json");
            request.VG(url);

            try
            {
                client.F();
            }
            finally
            {
                client.K();
            }
        }

        public String WI()
        {
            String result = null;

            return result;
        }
    }
}
