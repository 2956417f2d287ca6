/*
 * Google Talk operations that list an account's contacts or send one instant message. Each Execute
 * builds a TalkClient with the operation itself as its listener and passes it to the shared
 * ConfigureConnection. It then hands the account email and password to the client's r() and calls
 * c() on the client as its last step. ConfigureConnection must come before the credentials call
 * because it is where the server and port constants and the timeout, domain, firewall and
 * recordtofile inputs reach the client. None of the listener callbacks do anything; contact data
 * is read back from the client by index once V() has run.
 */
using System;
using System.Collections.Generic;
namespace GmailConnector {
internal class TalkConnectionBase : DocsConstants {
  /// <summary>
  /// Public static and not read-only, so any assignment here changes the host that every later
  /// ConfigureConnection passes to the client.
  /// </summary>
  public static string TalkServer = "talk.google.com";
  public static int TalkPort = 5222;
  /// <summary>
  /// Reads every connection input from the request context, so the same inputs behave the same way
  /// in both Talk operations.
  /// </summary>
  internal static void ConfigureConnection(IRequestContext v1, TalkClient d) {
    d.Z(TalkServer);
    d.T(TalkPort);

    d.ul(0);
    // The raw timeout input goes to OperationHelper.i together with 60, which the description
    // markup also documents as the timeout default.
    d.uQ(OperationHelper.i(v1.tE("timeout"),  60));

    if (!OperationHelper.Bh(v1.tE("domain"))) d.o(v1.tE("domain"));

    // Nothing about the firewall reaches the client unless this check on firewall_server passes,
    // so a firewall port, user or type given without a server is not used.
    if (!OperationHelper.Bh(v1.tE("firewall_server"))) {
      d.K();
      d.K(v1.tE("firewall_server"));
      // Matching is done on the lower-cased input, so "Socks5" becomes "socks5" and picks
      // tw.SOCKS5. A value outside the four names, such as "http", matches no branch and no
      // firewall type is passed.
      if (v1.tE("firewall_type").ToLower().Equals("none")) d.a(tw.NONE);
      else if (v1.tE("firewall_type").ToLower().Equals("tunnel")) d.a(tw.TUNNEL);
      else if (v1.tE("firewall_type").ToLower().Equals("socks4")) d.a(tw.SOCKS4);
      else if (v1.tE("firewall_type").ToLower().Equals("socks5")) d.a(tw.SOCKS5);
      // The port text is converted by IntParser.y and cast to int before it is handed to the
      // client.
      if (!OperationHelper.Bh(v1.tE("firewall_port"))) d.d((int)IntParser.y(v1.tE("firewall_port")));
      if (!OperationHelper.Bh(v1.tE("firewall_user"))) d.i(v1.tE("firewall_user"));
      if (!OperationHelper.Bh(v1.tE("firewall_password"))) d.j(v1.tE("firewall_password"));
    }

    string rtf = v1.tE("recordtofile");
    // The value is wrapped in double quotes inside a key=value text. For example, "talk.log"
    // becomes RecordToFile="talk.log".
    if (!OperationHelper.Bh(rtf)) d.ux("RecordToFile=\"" + rtf + "\"");
  }
}
/// <summary>
/// Runs on the client after the connection and credentials are set up, then pushes one group, id,
/// name, nickname and subscription record for each contact index.
/// </summary>
internal class TalkContactsOperation : TalkConnectionBase, IOperation, ITalkListener {
  public void Execute(IRequestContext e) {
    // The operation refuses to run at all when OperationHelper.S() is true, and it throws before
    // any client is created.
    if (OperationHelper.S()) throw new OperationException("Oops! This operation doesn't work in GAE platform.");
    // Stores the context in the inherited field w before any client work starts.
    w = e;
    TalkClient d = new TalkClient(this);
    string email = e.tE("email");
    if (email.IndexOf('@') == -1) email += "@gmail.com";

    TalkConnectionBase.ConfigureConnection(e, d);
    d.r(email, e.tE("password"));

    // V() runs before the loop, so the count from g() and the per-index getters are read only
    // after it.
    d.V();
    // Indexes run from 0 up to one below the count from g(). A count of zero pushes no contact
    // records.
    for (int i = 0; i < d.g(); i++) {
      e.ps("group", d.h(i));
      e.ps("id", d.g(i));
      e.ps("name", d.b(i));
      e.ps("nickname", d.S(i));
      // The numeric subscription is turned into text by string concatenation. The description maps
      // 0 to none, 1 to, 2 from, 3 both and 4 remove.
      e.ps("subscription", d.W(i) + "");
      // U() is called once per contact, after that contact's five values have been pushed.
      U();
    }

    d.c();
  }

  public string GetDescription() {
    DescriptionBuilder e = new DescriptionBuilder();
    // Builds the input and output descriptor markup as one concatenated string. The closing tag is
    // appended separately before the builder is turned into text.
    e.Dt(
      "<rsb:info desc='Get a list of Google Talk contacts.'>" +
      DocsConstants.g +
      "<input name=email           source=google_email desc='Your Google Talk email address (ie, myaccount@gmail.com).'  required=true />" +
      "<input name=password        source=google_password desc='Your account password.'  required=true />" +
      "<input name=domain          desc='The domain under which the user will be authenticated. When using a Google Apps account specify the account&apos;s domain.' />" +

      "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +

      "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
      "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
      "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
      "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
      "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +

      "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
      "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +

      "<output name=group          desc='The group your contact belongs to.' />" +
      "<output name=id             desc='Username of your contact.' />" +
      "<output name=name           desc='The real name of the buddy.' />" +
      "<output name=nickname       desc='The nickname of the buddy, if one exists.' />" +
      "<output name=subscription   desc='The subscription status of your contact (0=none, 1=to, 2=from, 3=both, 4=remove).' />" +
      "<output name=error#              desc='List of any non-fatal errors encountered during the operation.'/>" +

      "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />" +
      "<output name=ssl:subject         desc='The subject of the SSL certificate.' />" +
      "<output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/>" +
      "<output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/>" +
      "<output name=ssl:issuer           desc='The issuer of the SSL certificate.' />" +
      "<output name=ssl:publickey        desc='The public key of the certificate.'/>" +
      "<output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/>" +
      "<output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/>" +
      "<output name=ssl:subject          desc='The subject of the SSL certificate.' />"
    );

    e.Dt("</rsb:info>");
    string s = e.ToString();
    return s;
  }

  
  /// <summary>
  /// These listener callbacks are all empty. The client still needs a listener object, but the
  /// operations read results from the client itself.
  /// </summary>
  public void OnIntValue(int type) { }

  public void OnIntString(int type, string s) { }

  public void OnIntStringAlt(int code, string reason) { }

  public void OnContactFlags(int type, string name, string id, bool online) { }

  public void OnContactFlagList(string sender, string name, string id, string group, bool[] online) { }

  public void OnContactDetails(string sender, string name, string id, string group, int type, string subject, string thread, string parent, string locale, string msg) { }

  public void OnContactSummary(string name, string id, string group, int subscription, string msg) { }

  public void OnContactsEnd() { }

  public void OnContactExtended(int type, string name, string id, string group, string nickname, string[] groups, string group_action, long subscription, bool[] online) { }

  public void OnContactStatus(string name, string id, bool[] online) { }

  public void OnContactsDone() { }

  public void OnContactBinary(int type, string name, string id, long size, int duration, byte[] bytes, bool[] ctrl) { }
}
/// <summary>
/// Sends one instant message to buddyid and reports the sender, the recipient and success = true
/// once the send call returns.
/// </summary>
internal class TalkSendMessageOperation : TalkConnectionBase, IOperation, ITalkListener {
  public void Execute(IRequestContext e) {
    if (OperationHelper.S()) throw new OperationException("Oops! This operation doesn't work in GAE platform.");
    w = e;
    string buddyid = e.tE("buddyid");
    string email = e.tE("email");
    if (email.IndexOf("@") == -1) email += "@gmail.com";


    TalkClient d = new TalkClient(this);
    TalkConnectionBase.ConfigureConnection(e, d);
    d.uu(1);
    // ParseHTML=true is passed as a configuration string before the message body is handed over.
    d.ux("ParseHTML=true");
    // The message input is wrapped in an HTML body, so "hi <b>there</b>" becomes "<html><body>hi
    // <b>there</b></body></html>".
    d.uo("<html><body>" + e.tE("message") + "</body></html>");

    e.ps("sender", email);
    e.ps("recipient", buddyid);

    if (!OperationHelper.Bh(e.tE("domain"))) d.o(e.tE("domain"));
    
    // The credentials call comes after all configuration and before uh(buddyid), which receives
    // the recipient.
    d.r(email, e.tE("password"));
    d.uh(buddyid);
    
    e.ps("recipient", buddyid);
    e.ps("sender", email);
    // Reached only when the calls above return without throwing, so a failed send never reports
    // success.
    e.ps("success", "true");
    base.a("Google Talk message sent to " + buddyid, null);
    d.c();
  }

  public string GetDescription() {
    DescriptionBuilder e = new DescriptionBuilder();
    e.Dt(
      "<rsb:info desc='Send an instant message using Google Talk.'>" +
      DocsConstants.g +
      "<input name=email       source=google_email desc='Your Google Talk email address (i.e. myaccount@gmail.com).'  required=true />" +
      "<input name=password    source=google_password desc='Your account password.'  required=true />" +
      "<input name=domain      desc='The domain under which the user will be authenticated. When using a Google Apps account specify the account&apos;s domain.' />" +
      "<input name=buddyid     desc='Username of your buddy to send to, including the domain (ie, mybuddy@gmail.com).' required=true />" +
      "<input name=message     desc='The message to send.' required=true />" +

      "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +

      "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
      "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
      "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
      "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
      "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +

      "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
      "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +

      "<output name=recipient  desc='The recipient of the instant message.' />" +
      "<output name=sender     desc='The sender of the instant message.' />" +
      "<output name=success    desc='A boolean value indicating if the message was sent successfully.' />" +
      "<output name=error#              desc='List of any non-fatal errors encountered during the operation.'/>" +

      "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />" +
      "<output name=ssl:subject         desc='The subject of the SSL certificate.' />" +
      "<output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/>" +
      "<output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/>" +
      "<output name=ssl:issuer           desc='The issuer of the SSL certificate.' />" +
      "<output name=ssl:publickey        desc='The public key of the certificate.'/>" +
      "<output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/>" +
      "<output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/>" +
      "<output name=ssl:subject          desc='The subject of the SSL certificate.' />"
    );

    e.Dt("</rsb:info>");
    string s = e.ToString();
    return s;
  }

  public void OnIntValue(int type) { }

  public void OnIntString(int type, string s) { }

  public void OnIntStringAlt(int code, string reason) { }

  public void OnMessageFlags(int type, string name, string id, bool online) { }

  public void OnMessageFlagList(string sender, string name, string id, string group, bool[] online) { }

  public void OnMessageDetails(string sender, string name, string id, string group, int type, string subject, string thread, string parent, string locale, string msg) { }

  public void OnMessageSummary(string name, string id, string group, int subscription, string msg) { }

  public void OnMessageEnd() { }

  public void OnMessageExtended(int type, string name, string id, string group, string nickname, string[] groups, string group_action, long subscription, bool[] online) { }

  public void OnMessageStatus(string name, string id, bool[] online) { }

  public void OnMessageDone() { }

  public void OnMessageBinary(int type, string name, string id, long size, int duration, byte[] bytes, bool[] ctrl) { }
}
}
