/*
 * Runs the same checks as its siblings, requiring non-empty URL, user and password settings, and
 * stores the URL from HNo.L in K and the second timestamp in G. Unlike them, it makes no network
 * request and writes Q, W, G, o and r into settings unchanged before calling Fa.
 */
namespace dratenix {
    internal class HNf : HNo, JC {

        public void Mq(HMb settings)
        {
            this.u(settings);
            string url = settings.NM(HSf.k);
            string user;
            string password;
            string[] timestamps;

            if (HWT.SK(url))
            {
                throw HNW.R("CoreException", "The URL attribute is null or empty.", new object[0]);
            }
            this.K = HNo.L(null, url);
            user = settings.NM(HSf.T);
            password = settings.NM(HSf.f);
            if (HWT.SK(user))
            {
                throw HNW.R("CoreException", "The user attribute is null or empty", new object[0]);
            }
            if (HWT.SK(password))
            {
                throw HNW.R("CoreException", "The password attribute is null or empty", new object[0]);
            }
            // G is the only value changed here, and it is taken from the second element of the
            // array from HKC.x; the user and password are checked but not otherwise used.
            timestamps = HKC.x();
            G = timestamps[1];
            settings.hO(HSf.Yx, Q);
            settings.hO(HSf.YT, this.W);
            settings.hO(HSf.YP, G);
            settings.hO(HSf.Yk, this.o);
            settings.hO(HSf.Yf, r);
            settings.Fa();
        }
    }
}
