/*
 * Appends the resourcepath value and dmz.e() to the Microsoft Graph v1.0 reports URL, sets itself
 * as the AHJ's source, then calls dmx.L with READ_CSV.
 */
namespace belmelia
{
    internal class AHF : Qxp
    {
        public AHF()
        {
        }

        private readonly string baseUrl = "https://graph.microsoft.com/v1.0/reports/";

        public override void lI()
        {
            this.Y = baseUrl + this.U.BI("resourcepath") + dmz.e();
            dmx.VG(this.Y);

            ((AHJ)(m)).A(this);
            dmx.L(Qcz.READ_CSV);
        }
    }
}
