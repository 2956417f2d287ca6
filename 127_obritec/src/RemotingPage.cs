/*
 * Wraps one MySQLControl behind the ndL members, forwarding save, model and message calls to it
 * and returning it as the page's control.
 */
namespace obritec {
    internal class RemotingPage : ndL {
        private MySQLControl control;

        public RemotingPage() {
            this.control = new MySQLControl();
        }
        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string hk() {
            string result = "";
            return result;
        }
        public bool hq(ndX context) {
            bool result = this.control.SaveConfig(context);
            return result;
        }
        public System.Windows.Forms.Control hD() {
            System.Windows.Forms.Control result = this.control;
            return result;
        }
        public string hh() {
            // Same text as MySQLControl.GetName.
            string result = "Remoting";
            return result;
        }
        public void hV(ndS visualService) {
            this.control.SetModel(visualService);
        }
        public void hO(string msg) {
            this.control.SetMsg(msg);
        }
    }
}
