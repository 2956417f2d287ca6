/*
 * Builds a request that moves a message. KN forms m from the url option, then a users segment
 * holding rH.Lp of UserId (or ebs when UserId fails rH.Le), the message id and "/move"; it puts
 * DestinationId in a JSON body y. KS passes Q and the "/json/" path to dd.
 */
namespace belmelia {
    internal class AHN : AUe {
        private string outputPath;

        public override void KN() {
            outputPath = ("/json/");
            string columnInfo = this.N.BI("url");
            string columnsAdd = this.N.BI("DestinationId");
            string columnC = this.N.BI("MessageId");
            string atablewithalias = this.N.BI("UserId");
            if (!rH.Le(atablewithalias)) {
                m = (columnInfo + "users/" + rH.Lp(atablewithalias) + "/messages/" + columnC + "/move");
            } else {
                m = (columnInfo + ebs + "messages/" + columnC + "/move");
            }
            y = ("{\"DestinationId\":\"" + columnsAdd + "\"}");
        }

        public override void KS() {
            dd w = new dd(dsn);
            w.Hr(false);
            w.h(Q, this.outputPath);
        }
    }
}
