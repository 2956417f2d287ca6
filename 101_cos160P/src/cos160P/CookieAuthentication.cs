using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace cos160P {
    class CookieAuthentication : OdataCommandBase, ICommandHandler, IInfoProvider {
        public void Execute(RequestContext context) {
            this.c(context);
            this.Authenticate(context);
        }

        public void Authenticate(RequestContext context) {
            // The url check runs first, so a request lacking every value reports only the missing
            // URL.
            if (StringUtil.eI(this.cjq.GetAttr("url"))) {
                throw new MelmeTroException("MSProject", "Please specify the URL to connect to.");
            }
            // A failing check on either user or password alone is enough to throw.
            if (StringUtil.eI(this.cjq.GetAttr("user")) || StringUtil.eI(this.cjq.GetAttr("password"))) {
                throw new MelmeTroException("MSProject", "Please specify either the user and password or the authcookie to authenticate to MSProject.");
            }
            string cookie = AuthClient.h(this.cjq.GetAttr("user"), this.cjq.GetAttr("password"), this.cjq.GetAttr("url"), this.cjq);
            this.p.TB("cookie", cookie);
            this.p.OL();
        }

        public string GetDescription() {
            TextBuilder builder = new TextBuilder();
            builder.UC("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            builder.UC("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.UC("<output name='id'             desc='Id of the returned entity.' />");
            builder.UC("<output name='*'              desc='Entities may be returned with many values.' />");
            builder.UC("</rsb:info>");
            string info = builder.ToString();
            return info;
        }

        public void BuildResult(HOT row) {
            // The cast throws InvalidCastException when row is not a ColumnProxy.
            ColumnCopier column = ((ColumnProxy)row).u();
            this.I.Add(column);
        }
    }
}
