/*
 * Lists the contacts of a chat account. Execute completes the email address and configures a
 * TalkRequest through ConfigureConnection. It then hands the request the email and password with
 * b, calls x, and writes one group of outputs per index before finishing with O. The class passes
 * itself to TalkRequest as the callback target, and each callback it implements has an empty body,
 * so events the request raises through them are dropped.
 */
namespace App.Messaging {

internal class TalkContactsOperation : TalkConnectionBase,IOperation,ITalkCallbacks {

    public void Execute(OperationContext context) {
        if (FormatHelpers.Y()) {
            // This check fails with an exception, where the task operations instead hand the
            // context to FormatHelpers.li and carry on.
            throw new ConnectorException("Oops! This operation doesn't work in GAE platform.");
        }

        base.cfh = context;

        TalkRequest talk = new TalkRequest(this as ITalkCallbacks);

        string email = context.we("email");
        if (email.IndexOf('@') == -1) {
            email += "@gmail.com";
        }

        // Connection settings are placed on the request before b is called with the credentials
        // and before x.
        TalkConnectionBase.ConfigureConnection(context, talk);

        talk.b(email, context.we("password"));
        talk.x();

        // talk.n() is re-read on each pass. Each index writes group, id, name, nickname and
        // subscription in that order, and base.i() runs once per index after them.
        for(int i = 0; i < talk.n(); i++) {
            context.vL("group", talk.Q(i));
            context.vL("id", talk.r(i));
            context.vL("name", talk.T(i));
            context.vL("nickname", talk.V(i));
            // string.Concat turns the value from D(i) into text, for example 3 into "3", matching
            // the numeric codes listed in GetDescription.
            context.vL("subscription", string.Concat(talk.D(i)));
            base.i();
        }

        // O is reached only when b, x and the loop all return without throwing.
        talk.O();
    }

    public string GetDescription() {
        XmlBuilder sb = new XmlBuilder();
        sb.wN("<rsb:info desc='Get a list of Google Talk contacts.'>");
        sb.wN(ConnectorBase.P);
        sb.wN("<input name=email           source=google_email desc='Your Google Talk email address (ie, myaccount@gmail.com).'  required=true />");
        sb.wN("<input name=password        source=google_password desc='Your account password.'  required=true />");
        sb.wN("<input name=domain          desc='The domain under which the user will be authenticated. When using a Google Apps account specify the account&apos;s domain.' />");
        sb.wN("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
        sb.wN("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
        sb.wN("<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>");
        sb.wN("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
        sb.wN("<output name=group          desc='The group your contact belongs to.' />");
        sb.wN("<output name=id             desc='Username of your contact.' />");
        sb.wN("<output name=name           desc='The real name of the buddy.' />");
        sb.wN("<output name=nickname       desc='The nickname of the buddy, if one exists.' />");
        sb.wN("<output name=subscription   desc='The subscription status of your contact (0=none, 1=to, 2=from, 3=both, 4=remove).' />");
        sb.wN("<output name=error#              desc='List of any non-fatal errors encountered during the operation.'/>");
        sb.wN("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />");
        sb.wN("</rsb:info>");
        return sb.ToString();
    }


    // Special logger methods
    public void OnStatusCode(int code) {
    }
    public void OnStatusText(int code, string text) {
    }
    public void OnWarningText(int code, string text) {
    }
    public void OnResultFlag(int code, string id, string text, bool flag) {
    }
    public void OnRecordArray(string name, string id, string text, string extra, bool[] flags) {
    }
    public void OnRecordText(string name, string id, string text, string extra, int code, string value1, string value2, string value3, string value4, string value5) {
    }
    public void OnRecordNumber(string name, string id, string text, int code, string value) {
    }
    public void OnComplete() {
    }
    public void OnRowValues(int code, string name, string id, string text, string extra, string[] values, string value, long size, bool[] flags) {
    }
    public void OnFlagArray(string name, string id, bool[] flags) {
    }
    public void OnClose() {
    }
    public void OnRecordBinary(int code, string name, string id, long size, int length, byte[] data, bool[] flags) {
    }

}

}
