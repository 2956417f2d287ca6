/*
 * Checks a connection: it needs an OAuthAccessToken setting, sets PerformConnectionTest to true
 * and then runs the Tce.q project lookup.
 */
using bot666e0a;
using bot4d2f67;
using bot7c8e93;
namespace dbo200c
{
    internal class Tqe : Tce
    {
        protected internal override void YZ(fvP settings)
        {
            if (DZ.Kn(settings.Kf("OAuthAccessToken")))
            {
                throw new Bu("GoogleBigQueryTestConnection", "You must specify the OAuthAccessToken to connect to Google Big Query.");
            }
            settings.OY("PerformConnectionTest", "true");
            Tce.q(v, settings);
        }
    }
}
