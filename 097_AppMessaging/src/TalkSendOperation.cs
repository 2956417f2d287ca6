/*
 * Sends one chat message to a buddy. Execute completes the sender address and configures a
 * TalkRequest, sets kM(1), turns on HTML parsing and wraps the message in an HTML body. It then
 * passes the credentials with b and the recipient with kJ, and ends with O. The sender, recipient
 * and success outputs are written before the closing log line from base.j. Like the contacts
 * operation, the class is its own callback target and ignores every callback.
 */
namespace App.Messaging {

internal class TalkSendOperation : TalkConnectionBase,IOperation,ITalkCallbacks {

    public void Execute(OperationContext context) {
        if (FormatHelpers.Y()) {
            throw new ConnectorException("Oops! This operation doesn't work in GAE platform.");
        }

        base.cfh = context;

        // buddyid is used exactly as given and gets no @gmail.com completion, which is why the
        // description asks for the full address.
        string buddyid = context.we("buddyid");
        string email = context.we("email");

        if (email.IndexOf("@") == -1) {
            email += "@gmail.com";
        }

        TalkRequest talk = new TalkRequest(this as ITalkCallbacks);
        TalkConnectionBase.ConfigureConnection(context, talk);

        talk.kM(1);
        // ParseHTML=true goes with the wrapping on the next line, so the message Hello is passed
        // as <html><body>Hello</body></html>.
        talk.kr("ParseHTML=true");
        talk.kB("<html><body>" + context.we("message") + "</body></html>");
        // sender and recipient are written here, before any credentials are used, and written
        // again with the same values after kJ returns.
        context.vL("sender", email);
        context.vL("recipient", buddyid);
        // The domain input reaches k here as well as inside ConfigureConnection, with the same
        // value both times.
        if (!FormatHelpers.jY(context.we("domain"))) {
            talk.k(context.we("domain"));
        }
        // b receives the completed address, not the raw email input.
        talk.b(email, context.we("password"));

        talk.kJ(buddyid);
        context.vL("recipient", buddyid);
        context.vL("sender", email);
        // success is set to true only after b and kJ return; an exception from either leaves it
        // unwritten.
        context.vL("success", "true");

        // Logging goes through base.j here rather than context.vI, which the task operations use.
        base.j("Google Talk message sent to " + buddyid, null as ITalkCallbacks);

        // O is called only when every step above returned normally.
        talk.O();
    }

    public string GetDescription() {
        XmlBuilder sb = new XmlBuilder();

        sb.wN("<rsb:info desc='Send an instant message using Google Talk.'>");
        sb.wN(ConnectorBase.P);
        sb.wN("<input name=email       source=google_email desc='Your Google Talk email address (i.e. myaccount@gmail.com).'  required=true />");
        sb.wN("<input name=password    source=google_password desc='Your account password.'  required=true />");
        sb.wN("<input name=domain      desc='The domain under which the user will be authenticated. When using a Google Apps account specify the account&apos;s domain.' />");
        sb.wN("<input name=buddyid     desc='Username of your buddy to send to, including the domain (ie, mybuddy@gmail.com).' required=true />");
        sb.wN("<input name=message     desc='The message to send.' required=true />");
        sb.wN("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
        sb.wN("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
        sb.wN("<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>");
        sb.wN("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
        sb.wN("<output name=recipient  desc='The recipient of the instant message.' />");
        sb.wN("<output name=sender     desc='The sender of the instant message.' />");
        sb.wN("<output name=success    desc='A boolean value indicating if the message was sent successfully.' />");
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
