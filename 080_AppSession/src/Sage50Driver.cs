/*
 * Concrete driver whose Initialize runs a license step before the shared engine start.
 */
namespace App.Session
{
    internal sealed class Sage50Driver : RemotingDriverBase
    {
        public Sage50Driver()
        {
        }

        public override void Initialize()
        {
            int num = 0;
            LicenseChecker.Q(16, this.GetType(), null, ref num);
            string asKey = LicenseChecker.G();
            string edition = LicenseDecoder.Z(asKey);
            // A positive num from LicenseChecker.Q sets isRestricted and skips the edition check;
            // base.Initialize runs in both cases.
            if (num > 0)
            {
                this.isRestricted = true;
            }
            else
            {
                this.CheckLicense(edition, "EvdeFen ODBC Driver For Sage 50 UK 2015");
            }
            base.Initialize();
        }
    }
}
