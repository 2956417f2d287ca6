/*
 * Sends a profile update as a PUT request built from the action's context, then records the
 * boolean result of the response as the Success value.
 */
namespace ProviderMetadata {
    internal class ProfileUpdater : ActionBase, ISchemaHandler {
        private ActionContext context;
        public void SendProfileUpdate(ActionContext a) {
            mapper.C(a, ProfileOperations.iX.UpdateProfile);
            string[] c, d;
            HttpRequest e;
            SubmitRequest f;
            string[] g = new string[2];
            g[0] = "Destination";
            g[1] = "user.name";
            // The names in c pair with the values in d by index, so "Destination" goes with the
            // first value and "user.name" with the second.
            c = g;
            g = new string[2];
            g[0] = mapper.M();
            g[1] = mapper.LQ();
            d = g;
            mapper.U(c, d);
            // OnResponse reads this field, so it must be set before the request is handed off with
            // this object below.
            this.context = a;
            e = a.gv();
            StringUtil.Tn(a.gs(), e, true);
            f = new SubmitRequest(a, true);
            e.OL("url", mapper.e());
            e.OL("requesttype", "put");
            this.context.sY(f, e, this);
        }
        public string GetEmptyString() {
            string a = "";
            return a;
        }
        public void OnResponse(HttpRequest a) {
            bool c = StringUtil.fG(a.uu("boolean"), false);
            this.context.gN().gk(new NameValueMap());
            // Boolean ToString gives "True" or "False", which is the text stored under Success.
            this.context.HF("Success", c.ToString());
            this.context.gH();
        }
        private MappingHelper mapper = new MappingHelper();
        public ProfileUpdater() {
        }
    }
}
