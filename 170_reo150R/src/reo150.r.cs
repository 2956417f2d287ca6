/*
 * Defines the IMAP operation classes. Each derives from WbD to share its static input fragments,
 * and each except Wbz implements se through two members. DF passes markup fragments to a WIt in a
 * fixed order and returns the result of its ToString, which describes the operation's inputs and
 * outputs inside an rsb:info element. Cv builds a new Wka around the WYz request and calls the Wka
 * member for that operation. The get, list and search operations first test the isgmailspecial
 * input and may call c.b(true) before that member. The message listing also checks uidmode against
 * startid and throws a Wot built through Wbz.d, whose shared instance holds a table of message
 * texts.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace reo150R {
  /// <summary>
  /// Base type for every class in this namespace, Wbz included. Its static fragments are inherited,
  /// so most derived DF methods name E and W without qualification. The classes hold no instance
  /// state, so each Cv call starts from nothing but its request object.
  /// </summary>
  class WbD {
    /// <summary>
    /// Describes the single uidmode input, defaulting to FALSE. It is appended by the message-level
    /// operations (add and remove flags, delete, get, get part, list, move, put and search), but
    /// not by the mailbox-level ones such as create, rename or purge.
    /// </summary>
    protected internal static string W = "<input name=uidmode             desc='If true, permanent message id-s are used instead of the default temporary ids.' default='FALSE' />";
    /// <summary>
    /// Every se class here appends this shared block. It declares server, port (default 143), email
    /// and password with source attributes, then keepalive, timeout (60 seconds, 0 meaning none),
    /// five firewall inputs, internalconfig, the logging switch and log output, and the SSL mode,
    /// certificate, status switch and ssl: outputs. Changing it alters the description of all
    /// operations at once.
    /// </summary>
    protected internal static string E = "<input name=server source=imap_server desc='The host name or IP address of the IMAP server to connect to.' required=true/><input name=port source=imap_port desc='The port number that the server is listening on.' default='143'/><input name=email source=imap_user desc='The user&apos;s email account.' required='true'/><input name=password source=imap_password desc='The user&apos;s email password.' required='true'/><input name=keepalive desc='Indicates whether the underlying IMAP connection should be reused.' values='FALSE,TRUE' def='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/><output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/><input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />";


    protected internal static string l = "imap";
  }
  /// <summary>
  /// Add-flags operation. Cv makes a parameterless c.b() call, unlike the c.b(true) call that the
  /// get, list and search operations make conditionally. DF adds mailbox, id and flags inputs and a
  /// success output to the shared blocks.
  /// </summary>
  class WbR : WbD,se {
    /// <summary>
    /// A fresh Wka is built from the request a on every call. The class keeps no field that carries
    /// data between calls.
    /// </summary>
    public void Cv(WYz a) {
      Wka c = new Wka(a);
      c.b();
    }
    /// <summary>
    /// Fragment order is the opening rsb:info tag, the shared block E, the uidmode block, the WDp.L
    /// fragment for imap, the ssl namespace declaration, the operation's own inputs and output, and
    /// finally the closing tag. ToString is taken only after the closing tag has been passed in.
    /// </summary>
    public string DF() {
      WIt sb = new WIt();

      sb.MX("<rsb:info desc='Add the specified flags to the messages specified by message set.'>");
      sb.MX(E);
      // Qualified as WbD.W because this class declares its own static W holding addflags, which
      // hides the inherited field. An unqualified W here would append that literal instead of the
      // uidmode input.
      sb.MX(WbD.W);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
      sb.MX("<input name=mailbox         desc='The IMAP mailbox where the message is located.' default='Inbox' required=true />");
      sb.MX("<input name=id              desc='The message ID to operate on.' required=true />");
      // The doubled backslash in the C# literal becomes a single backslash in the markup. The
      // default therefore reads \Seen, and the examples read \Seen, \Deleted and \Draft.
      sb.MX("<input name=flags           desc='Add the specified flags to the message specified by message set. (e.g., \\Seen, \\Deleted, \\Draft)' required=true default='\\Seen' />");
      sb.MX("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
      sb.MX("</rsb:info>");

      return sb.ToString();
    }

    static string W = "addflags";
  }
  
  /// <summary>
  /// Connect operation. It is the only class that reports a fixed Status text from its own Cv after
  /// the Wka call returns.
  /// </summary>
  class WbQ : WbD, se {
    /// <summary>
    /// Unlike most operations here, WDp.L goes before E. The description adds no ssl namespace
    /// fragment and no inputs of its own, only a status output.
    /// </summary>
    public string DF() {
      WIt sb = new WIt();

      sb.MX("<rsb:info desc='Connects to the IMAP server.'>");
      sb.MX(WDp.L("imap"));
      sb.MX(E);
      sb.MX("<output name=status     desc='String list of each connection that was connected.'/>");
      sb.MX("</rsb:info>");
      return sb.ToString();
    }

    public void Cv(WYz a) {
      Wka c = new Wka(a);
      // If c.L() throws, control leaves Cv at once and neither the Status value nor a.uQ is
      // reached.
      c.L();
      // Status is a constant text, not derived from anything returned by c. It is passed to a.Fa
      // before a.uQ, the same order the disconnect operation uses.
      a.Fa("Status", "Successfully connected.");
      a.uQ();
    }


  }
  /// <summary>
  /// Create-mailbox operation. Its description asks only for the mailbox name and reports success.
  /// </summary>
  class Wbe : WbD,se {
    public void Cv(WYz a) {
      // Cv reads no inputs itself. The only thing it hands on is the request object a, which was
      // passed to the Wka constructor.
      Wka c = new Wka(a);
      c.T();
    }
    public string DF() {
      WIt sb = new WIt();
      sb.MX("<rsb:info desc='Create the mailbox specified on the server.'>");
      sb.MX(E);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
      sb.MX("<input name=mailbox     desc='The IMAP mailbox to be created.' required=true />");
      sb.MX("<output name=success    desc='Boolean response indicating whether or not the operation was successful.'/>");
      sb.MX("</rsb:info>");
      return sb.ToString();
    }
    static string S = "createmailbox";
  }
  /// <summary>
  /// Delete-message operation. Its description takes the mailbox, message id and an optional purge
  /// switch.
  /// </summary>
  class WbN  : WbD,se {
    public void Cv(WYz a) {
      Wka c = new Wka(a);
      c.N();
    }
    public string DF() {
      WIt sb = new WIt();
      sb.MX("<rsb:info desc='Deletes the message specified by id from the IMAP server.'>");
      sb.MX(E);
      // An unqualified W resolves to WbD.W here, because this class's own static field is named L.
      // Nothing hides the uidmode block in this class.
      sb.MX(W);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
      sb.MX("<input name=mailbox           desc='The IMAP mailbox where the message is located.' default='Inbox' required=true />");
      sb.MX("<input name=id                desc='The ID of the message to delete from the IMAP mailbox.' required=true />");
      // purge is optional, defaults to FALSE and lists FALSE and TRUE as its only values. Cv does
      // not read it directly, so any use of it goes through the request held by the Wka.
      sb.MX("<input name=purge             desc='Whether or not to purge immediately following the delete.' default='FALSE' values='FALSE,TRUE' />");
      sb.MX("<output name=success          desc='Whether or not the delete was successful.' />");
      sb.MX("</rsb:info>");

      return sb.ToString();
    }
    static string L = "delete";
  }
  /// <summary>
  /// Delete-mailbox operation. It mirrors create-mailbox in shape, calling c.H() instead of c.T()
  /// and declaring the same mailbox input and success output.
  /// </summary>
  class Wbv  : WbD,se {
    public void Cv(WYz a) {
      Wka c = new Wka(a);
      c.H();
    }
    public string DF() {
      WIt sb = new WIt();
      sb.MX("<rsb:info desc='Delete a mailbox on the server.'>");
      sb.MX(E);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
      sb.MX("<input name=mailbox     desc='The IMAP mailbox to be deleted.' required=true />");
      sb.MX("<output name=success    desc='Boolean response indicating whether or not the operation was successful.'/>");
      sb.MX("</rsb:info>");
      return sb.ToString();
    }
    static string Y = "deletemailbox";
  }
  /// <summary>
  /// Removes a user's access rights on a mailbox. Cv calls c.Me(), and the description declares
  /// mailbox and user inputs with a success output.
  /// </summary>
  class Wbs : WbD,se {
    public void Cv(WYz a) {
      Wka c = new Wka(a);
      c.Me();
    }
    public string DF() {
      WIt sb = new WIt();
      sb.MX("<rsb:info desc='Deletes mailbox access control rights for a specific user.'>");
      sb.MX(E);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
      sb.MX("<input name=mailbox     desc='The IMAP mailbox to be modified.' required=true />");

      sb.MX("<input name=user        desc='The user whose permissions you would like to remove.' required=true default=''/>");
      sb.MX("<output name=success    desc='Boolean response indicating whether or not the operation was successful.'/>");
      sb.MX("</rsb:info>");
      return sb.ToString();
    }
    static string q = "deletemailboxacl";
  }
  /// <summary>
  /// Disconnect operation. It shares the fragment order of the connect operation, with WDp.L before
  /// E and no ssl namespace fragment.
  /// </summary>
  class Wbp : WbD,se {
    public string DF() {
      WIt sb = new WIt();

      sb.MX("<rsb:info desc='Disconnects all idle connections.'>");
      sb.MX(WDp.L("imap"));
      sb.MX(E);
      sb.MX("<output name=status     desc='String list of each connection that was disconnected.'/>");
      sb.MX("</rsb:info>");
      return sb.ToString();
    }

    public void Cv(WYz a) {
      Wka c = new Wka(a);
      // Whatever string c.O() returns is stored unchanged as Status. This matches the status
      // output that DF declares, and a.uQ follows, as in the connect operation.
      string rb = c.O();
      a.Fa("Status", rb);
      a.uQ();
    }
  }
  /// <summary>
  /// Get-message operation. Cv may call c.b(true) before c.MD(), and DF declares the header,
  /// address, flag, attachment and part outputs.
  /// </summary>
  class Wbk : WbD,se {
    public void Cv(WYz a) {
      Wka c = new Wka(a);
      // The negation here is undone by the if below. So c.b(true) runs exactly when WRo.b returns
      // true for the isgmailspecial input, given false as its second argument. Otherwise no b call
      // is made at all.
      bool b = !WRo.b(a.pC("isgmailspecial"), false);
      if (!b)
      {
        c.b(true);
      }
      // c.MD() is called on both paths, always after the optional c.b(true). Reordering these two
      // calls would put the b call after the operation call.
      c.MD();
    }

    public string DF() {
      WIt sb = new WIt();

      sb.MX("<rsb:info desc='Gets the message specified by messageID from the IMAP server.'>");
      sb.MX(E);
      sb.MX(W);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
      sb.MX("<input name=mailbox             desc='The IMAP mailbox where the message is located.' default='Inbox' required=true />");
      // id is marked required yet also carries a default of 1. The same pairing appears in the
      // get-part and move descriptions.
      sb.MX("<input name=id                  desc='The ID of the message to retrieve from the IMAP mailbox.' required=true default='1'/>");
      sb.MX("<input name=isGmailSpecial      desc='Whether to accept special IMAP commands for the google server' default='FALSE' />");

      sb.MX("<output name=headers            desc='The headers of the message.'/>");
      sb.MX("<output name=body               desc='The body of the message.'/>");
      sb.MX("<output name=fromemail          desc='The email the message was sent from.'/>");
      sb.MX("<output name=fromname           desc='The name of the person who sent the message.'/>");
      sb.MX("<output name=size               desc='The size of the message.' />");
      sb.MX("<output name=date               desc='The date of the message.' />");
      sb.MX("<output name=subject            desc='The subject of the message.' />");
      sb.MX("<output name=toemail            desc='Who the message was sent to.'/>");
      sb.MX("<output name=toname             desc='The name for who the message was sent to.'/>");
      sb.MX("<output name=ccemail            desc='Who the message was ccd to.' />");
      sb.MX("<output name=ccname             desc='The names for who the message was ccd to.' />");
      sb.MX("<output name=flags              desc='The flags of the message.' />");
      sb.MX("<output name=attachments        desc='The number of attachments present in the message.' />");
      sb.MX("<output name=part:contenttype#  desc='The content type of the message part.' />");
      sb.MX("<output name=part:filename#     desc='The filename of the message part.' />");
      sb.MX("<output name=part:id#           desc='The ID of the message part.' />");
      sb.MX("<output name=part:size#         desc='The size of the message part.' />");
      sb.MX("</rsb:info>");

      return sb.ToString();
    }

    static string x = "get";
  }
  /// <summary>
  /// Reads a mailbox's access rights. Cv calls c.MM(), and the description returns user and rights
  /// outputs for the mailbox given, defaulting to Inbox.
  /// </summary>
  class Wbb : WbD,se {
    public void Cv(WYz a) {
      Wka c = new Wka(a);
      c.MM();
    }
    public string DF() {
      WIt sb = new WIt();
      sb.MX("<rsb:info desc='Gets mailbox access control rights.'>");
      sb.MX(E);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");

      sb.MX("<input name=mailbox     desc='The IMAP mailbox to get the ACL for.' default='Inbox' required=true />");
      // user is declared here as an output, whereas the delete-ACL operation declares a user
      // input.
      sb.MX("<output name=user       desc='The user whose control rights are being listed.'/>");

      sb.MX("<output name=rights     desc='The rights of the user in the current mailbox.'/>");
      sb.MX("</rsb:info>");

      return sb.ToString();
    }
    static string f = "getmailboxacl";
  }
  /// <summary>
  /// Mailbox information operation. Cv calls c.Ma(), and DF describes the name, message count and
  /// flags outputs for one mailbox.
  /// </summary>
  class WbM : WbD,se {
    public void Cv(WYz a) {
      Wka c = new Wka(a);
      c.Ma();
    }
    public string DF() {
      WIt sb = new WIt();

      sb.MX("<rsb:info desc='Retrieves information about a particular mailbox: flags and message count.'>");
      sb.MX(E);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");

      sb.MX("<input name=mailbox         desc='The IMAP mailbox to get information about.' default='Inbox' required=true/>");

      // mailbox appears both as the input at the line above and as an output here. Renaming one in
      // this description does not rename the other.
      sb.MX("<output name=mailbox        desc='The name of the mailbox.'/>");
      sb.MX("<output name=messagecount   desc='Number of messages in the mailbox.'/>");
      sb.MX("<output name=mailboxflags   desc='The flags associated with the mailbox.'/>");
      sb.MX("</rsb:info>");

      return sb.ToString();
    }
    static string H = "getmailboxinfo";
  }
  /// <summary>
  /// Get-part operation. Cv calls c.MX() on the Wka, which is a different object from the WIt whose
  /// MX member the DF methods call.
  /// </summary>
  class Wba : WbD,se {
    public void Cv(WYz a) {
      Wka c = new Wka(a);
      c.MX();
    }
    public string DF() {
      WIt sb = new WIt();

      sb.MX("<rsb:info desc='Gets the message part specified by messageID and PartID from the IMAP server.'>");
      sb.MX(E);
      sb.MX(W);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");

      sb.MX("<input name=mailbox         desc='The IMAP mailbox where the message is located.' default='Inbox' required=true />");
      sb.MX("<input name=id              desc='The ID of the message to containing the attachment.' required=true default='1'/>");
      // Neither partid nor partfilename is marked required. The either-or rule is stated only in
      // the desc text, and this Cv does not test it before calling c.MX().
      sb.MX("<input name=partid          desc='The part ID of the part to retrieve. Either the partid or the partfilename input must be specified.' />");
      sb.MX("<input name=partfilename    desc='The part filename of the part to retrieve. Either the partid or the partfilename input must be specified.' />");
      // localfile is optional and has no default. The content, size and filename outputs are
      // declared regardless of whether it is given.
      sb.MX("<input name=localfile       desc='The localfile where the part data is to be stored.' />");
      sb.MX("<output name=content        desc='The binary content of the message part.' />");
      sb.MX("<output name=size           desc='The size of the message part.' />");
      sb.MX("<output name=filename       desc='The filename of the message part.' />");
      sb.MX("</rsb:info>");

      return sb.ToString();
    }
    static string F = "getpart";
  }
  /// <summary>
  /// Keeps a table of message texts in cls and a single shared instance a. The static d helper
  /// passes that instance to WRG.t together with its own arguments.
  /// </summary>
  class Wbz : ka {

    /// <summary>
    /// Assigned a new table in the constructor, so it is non-null for any fully constructed
    /// instance. Only so reads it.
    /// </summary>
    Wcl<string, string> cls = null;
    protected internal Wbz()
    {
      // Each cls.H call receives a key text followed by a second text. In most calls the two
      // strings are identical, so a lookup that succeeds returns the same wording.
      cls = new Wcl<string, string>();
        cls.H("'startid' is only valid when 'uidmode' is FALSE.", "'startid' is only valid when 'uidmode' is FALSE.");
        cls.H("'sortcriteria' is only valid when 'uidmode' is TRUE.", "'sortcriteria' is only valid when 'uidmode' is TRUE.");
        cls.H("The operation {0} has not been mapped.", "The operation {0} has not been mapped.");
        cls.H("You must specify the protocol to be used, either IMAP or POP.", "You must specify the protocol to be used, either IMAP or POP.");
        cls.H("Invalid flag {0} included in the search criteria.", "Invalid flag {0} included in the search criteria.");
        cls.H("The operator {0} is not supported for the column {1}", "'{0} is not supported for the column {1}");
        cls.H("Only COUNT(*) and COUNT(Id) are supported. Filtering with WHERE clauses is not supported.", "Only COUNT(*) and COUNT(Id) are supported. Filtering with WHERE clauses is not supported.");
        cls.H("You must specify a new mailbox name.", "You must specify a new mailbox name.");
        cls.H("Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.");
        cls.H("To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.", "To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.");
        cls.H("You must specify a MessageBody.", "You must specify a MessageBody.");
        cls.H("Attachments and AttachmentData must contain the same number of items when specifying attachment data.", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
        cls.H("You cannot update multiple Labels, Flags, or Mailboxes at the same time.", "You cannot update multiple Labels, Flags, or Mailboxes at the same time.");
        cls.H("This feature is limited to use with Google only.", "This feature is limited to use with Google only.");
        cls.H("You must specify both the the Message Id of the message you want to move.", "You must specify both the the Message Id of the message you want to move.");
        cls.H("You cannot update this column.", "You cannot update this column.");
        cls.H("You must specify the Id of the mail item to delete.", "You must specify the Id of the mail item to delete.");
        cls.H("To send an email, you must specify the ToEmail and Subject.", "To send an email, you must specify the ToEmail and Subject.");
        cls.H("Gmail does not support ordering results.", "Gmail does not support ordering results.");
        cls.H("You cannot ORDER BY the {0} column with IMAP. Only Date, To, From, CC, Subject, and Size are available for ORDER BY.", "You can not ORDER BY the {0} column with IMAP. Only Date, To, From, CC, Subject, and Size are available for ORDER BY.");
        cls.H("ORDER BY is not supported for the {0} table", "ORDER BY is not supported for the {0} table");
    }
    /// <summary>
    /// Returns c unchanged unless b equals WRG.F and cls.G(c) yields a non-null string, in which
    /// case that string is returned. For example, with b different from WRG.F, so(b, "You must
    /// specify a MessageBody.") returns that same text without consulting cls. b must not be null,
    /// because b.Equals is called on it directly and a null b would throw NullReferenceException
    /// before any lookup.
    /// </summary>
    public string so(string b, string c) {
      string f = c;
      if (b.Equals(WRG.F)) {
        string rb;
        rb = cls.G(c);
        if (rb!=null){
          f=rb;
        }
      }
      return f;
    }

    /// <summary>
    /// Forwards b, c and the format arguments f to WRG.t together with the shared instance a, and
    /// returns the resulting Wot. WMW throws this result, so Wot must be an exception type. The
    /// params array lets callers pass the values for placeholders such as {0} and {1} in the
    /// message texts.
    /// </summary>
    public static Wot d(string b, string c, params object[] f) { return WRG.t(a, b, c, f); }
    /// <summary>
    /// Created during type initialization, which runs the constructor and fills cls before any code
    /// outside this class can reach d.
    /// </summary>
    public static Wbz a = new Wbz();
  }
  /// <summary>
  /// Mailbox listing operation. Cv calls c.MQ(), and DF declares search criteria and two switches
  /// with per-mailbox outputs.
  /// </summary>
  class WMF : WbD,se {
    public void Cv(WYz a) {
      Wka c = new Wka(a);
      c.MQ();
    }

    public string DF() {
      WIt sb = new WIt();

      sb.MX("<rsb:info desc='Lists all mailboxes matching the search criteria.'>");
      sb.MX(E);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");

      // searchcriteria defaults to * and is required. The desc gives Inbox.* and Inbox as narrower
      // patterns.
      sb.MX("<input name=searchcriteria      desc='The search criteria for the mailboxes to list (ex: *, Inbox.*, Inbox).' default='*' required=true />");
      sb.MX("<input name=subscribedonly      desc='Whether or not to only list subscribed mailboxes.' default='false' values='true,false'/>");
      // outputMailboxOnly defaults to false. According to its desc, setting it to true leaves out
      // the message count, recent count and flags outputs.
      sb.MX("<input name=outputMailboxOnly   desc='Whether or not to only return the mailbox name, this will not return message count, recent message count, or flags. But is significantly faster.' default='false' values='true,false' />");

      sb.MX("<output name=flags              desc='The mailbox flags in the current listing that matches the search criteria.'/>");
      sb.MX("<output name=mailbox            desc='The mailbox name in the current listing that matches the search criteria.'/>");
      sb.MX("<output name=messages           desc='The number of messages in the mailbox.'/>");
      sb.MX("<output name=recent             desc='The number of recent messages in the mailbox.'/>");
      sb.MX("</rsb:info>");

      return sb.ToString();
    }
    static string v = "listmailboxes";
  }
  
  /// <summary>
  /// Message listing operation. It is the only Cv here that validates an input itself before
  /// building the Wka.
  /// </summary>
  class WMW : WbD,se {
    public void Cv(WYz a) {
      // When WzF.A returns true for uidmode, startid is passed to WRo.lY. A false result throws
      // before any Wka is built, so that path never reaches c.b or c.Mg.
      bool b = WzF.A(a.pC("uidmode"));
      if (b) {
        b = WRo.lY(a.pC("startid"));
        if (!b) {
          // The operation label List Messages and the message key go through Wbz.d to WRG.t. The
          // key text is identical to one of the entries stored in Wbz's table.
          throw Wbz.d("List Messages","'startid' is only valid when 'uidmode' is FALSE.");
        }
      }
      Wka c = new Wka(a);
      // b is reused for the isgmailspecial test, overwriting the uidmode result, which is no
      // longer needed. As in the get operation, c.b(true) runs only when WRo.b returns true.
      b = !WRo.b(a.pC("isgmailspecial"), false);
      if (!b)
      {
        c.b(true);
      }
      // c.Mg() is reached only after the startid check has passed and any c.b(true) call has been
      // made.
      c.Mg();
    }

    public string DF() {
      WIt sb = new WIt();

      sb.MX("<rsb:info desc='Lists all messages in the specified mailbox.'>");
      sb.MX(E);
      sb.MX(W);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
      sb.MX("<input name=mailbox         desc='The IMAP mailbox where the message is located.' required=true default='Inbox'/>");
      sb.MX("<input name=startid         desc='The message id number to start with. The default starts with the most recent message. Note that this is only valid if &apos;uidmode&apos; is FALSE.' />");
      sb.MX("<input name=maxitems        desc='The maximum number of messages to list. The default lists all messages in the mailbox.' />");
      // The desc restricts sortcriteria to uidmode TRUE, but this Cv compares only startid with
      // uidmode. No sortcriteria check happens before c.Mg().
      sb.MX("<input name=sortcriteria    desc='List of sort field criteria for the results (i.e.. ARRIVAL, DATE, CC, FROM, SUBJECT, TO, SIZE). The sort order is ascending unless you use the &apos;REVERSE&apos; keyword, as in &apos;REVERSE DATE&apos;. Note that this is only valid when &apos;uidmode&apos; is TRUE.' />");
      sb.MX("<input name=showlabels           desc='Whether to return the Gmail labels.' default='FALSE'/>");
      sb.MX("<input name=showthreadid         desc='Whether to return the Gmail thread ID.' default='FALSE'/>");
      sb.MX("<input name=itemsperpage         desc='The maximum number of items to be returned per page.' />");
      // startpageindex is zero-based, per its desc, and works together with itemsperpage.
      // nextpageindex among the outputs reports the next index to request.
      sb.MX("<input name=startpageindex       desc='The page index to begin listing items at. (Zero-based index)' />");
      sb.MX("<input name=pagewisePush         desc='Determines what order to push items returned by the fetch.  This necessary so page orders arent flipped when the msgSet=4,3,2,1 and the fetch response msgset=1,2,3,4.  If false, we assume response msgset to be ascending, ignoring the msgSet order input.' default='FALSE' />");
      // IncludeMessage, downloadattachments and attachmentfolder all default to off or empty.
      // According to its desc, setting attachmentfolder sends attachment data to files rather than
      // to the attachmentdata output.
      sb.MX("<input name=IncludeMessage       desc='Determines whether to include message body and message headers in the listing.  This will greatly decrease performance.' default='FALSE'/>");
      sb.MX("<input name=downloadattachments  desc='Whether to return attachment data in the mail msesage. This will be Base64 Encoded.' default='FALSE' />");
      sb.MX("<input name=attachmentfolder     desc='Folder to download attachments to.  If this is set, AttachmentData will not contain data, data will be written to files.' />");
      sb.MX("<input name=isGmailSpecial       desc='Whether to accept special IMAP commands for the google server' default='FALSE' />");



      sb.MX("<output name=id                desc='The id of the current message.'/>");
      sb.MX("<output name=size              desc='The size, in bytes, of the current message.'/>");
      sb.MX("<output name=subject           desc='The subject of the current message.'/>");
      sb.MX("<output name=date              desc='The date sent of the current message.'/>");
      sb.MX("<output name=fromname          desc='The sender name of the current message.' />");
      sb.MX("<output name=fromemail         desc='The sender email address of the current message.' />");
      sb.MX("<output name=flags             desc='The flags set on the current message.'/>");
      sb.MX("<output name=toname            desc='The To names of the message.'/>");
      sb.MX("<output name=toemail           desc='The To email addresses of the current message.'/>");
      sb.MX("<output name=ccname            desc='The CC names of the message.'/>");
      sb.MX("<output name=ccemail           desc='The CC email addresses of the message.'/>");
      sb.MX("<output name=from              desc='The name and email address of the sender.' />");
      sb.MX("<output name=to                desc='The semicolon separated list of names and email addresses of the recipients.' />");
      sb.MX("<output name=cc                desc='The semicolon separated list of names and email addresses of the CCed recipients.' />");
      sb.MX("<output name=bcc               desc='The semicolon separated list of names and email addresses of the BCCed recipients.' />");
      sb.MX("<output name=attachments       desc='The attachment file names included in the message.'/>");
      sb.MX("<output name=attachmentdata    desc='The base64 encoded attachment data included with the message.' />");
      sb.MX("<output name=labels            desc='The labels of the message. They are separate by space. Gmail treats labels as mailboxs.'/>");
      sb.MX("<output name=threadid          desc='The thread id of the message. Gmail provides a thread ID to associate groups of messages in the same manner as in the Gmail web interface.'/>");
      sb.MX("<output name=part:contenttype# desc='The content type of the message part.' />");
      sb.MX("<output name=part:filename#    desc='The filename of the message part.' />");
      sb.MX("<output name=part:id#          desc='The ID of the message part.' />");
      sb.MX("<output name=part:size#        desc='The size of the message part.' />");
      sb.MX("<output name=nextpageindex     desc='The next page index to be listed.' />");
      sb.MX("</rsb:info>");

      return sb.ToString();
    }

    static string i = "listmessages";
  }
  /// <summary>
  /// Move operation. Cv calls c.ML(), and DF declares source mailbox, message id and destination.
  /// </summary>
  class WMG : WbD,se {
    public void Cv(WYz a) {
      Wka c = new Wka(a);
      c.ML();
    }
    public string DF() {
      WIt sb = new WIt();

      sb.MX("<rsb:info desc='Move the message from mailbox to destination.'>");
      sb.MX(E);
      sb.MX(W);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
      sb.MX("<input name=mailbox         desc='The IMAP mailbox where the message is currently located.' default='Inbox' required=true />");
      sb.MX("<input name=id              desc='The message ID to be moved.' required=true default='1'/>");
      // Both mailbox and destination default to Inbox. With both defaults taken, the source and
      // destination name the same mailbox.
      sb.MX("<input name=destination     desc='The IMAP mailbox where the message will be moved.' default='Inbox' required=true />");
      sb.MX("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
      sb.MX("</rsb:info>");

      return sb.ToString();
    }
    static string a = "move";
  }
  /// <summary>
  /// Purge (expunge) operation. It takes only the mailbox to purge and reports success.
  /// </summary>
  class WMt : WbD,se {
    /// <summary>
    /// The names are swapped relative to the other classes: b is the request and a is the Wka. The
    /// parameter b also shadows this class's static field b, so inside Cv b always means the
    /// request.
    /// </summary>
    public void Cv(WYz b) {
      Wka a = new Wka(b);
      a.MO();
    }

    public string DF() {
      WIt sb = new WIt();

      sb.MX("<rsb:info desc='Purges (Expunges) the specified mailbox of all messages that are marked as deleted.'>");
      sb.MX(E);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
      sb.MX("<input name=mailbox             desc='The IMAP mailbox to purge.' default='Inbox' required=true />");

      sb.MX("<output name=success            desc='Whether or not the purge was successful.' />");
      sb.MX("</rsb:info>");

      return sb.ToString();
    }

    static string b = "purge";
  }
  /// <summary>
  /// Put-message operation. Cv calls c.Mw(), and DF declares either raw message data or the parts
  /// from which a message is built.
  /// </summary>
  class WMj : WbD,se {
    public void Cv(WYz a) {
      Wka c = new Wka(a);
      c.Mw();
    }


    /// <summary>
    /// WDp.L and the ssl namespace fragment come before E here, the reverse of the other message
    /// operations. The uidmode block still follows E.
    /// </summary>
    public string DF() {
      WIt sb = new WIt();

      sb.MX("<rsb:info desc='Puts an IMAP message on the server.'>");
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
      sb.MX(E);
      sb.MX(W);
      sb.MX("<input name=mailbox         desc='The IMAP mailbox to put the data into.' default='Inbox' required=true />");
      // data is multi-line. According to its desc, when data is given the from, to, subject, body
      // and attachment inputs are ignored.
      sb.MX("<input name=data            desc='The IMAP message data to put to the server. If this input is specifed, other email inputs will be ignored.' style='multi-line' />");
      sb.MX("<input name=from            desc='The email address of the sender.' />");
      sb.MX("<input name=to              desc='A comma separated list of addresses for destinations.' source='smtp_to' />");
      sb.MX("<input name=subject         desc='The subject of the mail message.' />");
      sb.MX("<input name=text            desc='The text part of the message to be sent (automatically set if html input is specified).' style='multi-line'/>");
      sb.MX("<input name=html            desc='The html part of the message to be sent.' style='multi-line'/>");
      // attachment# is the only input of this operation with the # suffix. The cc and bcc inputs
      // that follow take comma separated addresses, like to.
      sb.MX("<input name=attachment#     desc='File(s) to attach to the message.'/>");
      sb.MX("<input name=cc              desc='A comma separated list of addresses for the cc field.' />");
      sb.MX("<input name=bcc             desc='A comma separated list of addresses for the bcc field.' />");
      sb.MX("<input name=importance      desc='Importance of the mail message.' values='UNSPECICIFIED,LOW,NORMAL,HIGH' default='UNSPECIFIED' />");
      sb.MX("<input name=priority        desc='Priority of the mail message.' values='UNSPECICIFIED,NONURGENT,NORMAL,URGENT' default='UNSPECIFIED' />");
      sb.MX("<input name=sensitivity     desc='Sensitivity of the mail message.' values='UNSPECICIFIED,PERSONAL,PRIVATE,COMPANYCONFIDENTIAL' default='UNSPECIFIED' />");
      sb.MX("<output name=success        desc='Boolean response indicating whether or not the operation was successful.' />");
      sb.MX("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
      sb.MX("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");
      sb.MX("</rsb:info>");

      return sb.ToString();
    }

    static string Q = "put";
  }
  /// <summary>
  /// Remove-flags operation, the counterpart of add flags. Cv calls c.MS() instead of c.b().
  /// </summary>
  class WMY : WbD,se {
    public void Cv(WYz a) {
      Wka c = new Wka(a);
      c.MS();
    }


    public string DF() {
      WIt sb = new WIt();

      sb.MX("<rsb:info desc='Remove the specified flags from the messages specified by message set.'>");
      sb.MX(E);
      sb.MX(W);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
      // mailbox carries the Inbox default but, unlike the add-flags description, no required
      // attribute. The flags input below also has no default here.
      sb.MX("<input name=mailbox         desc='The IMAP mailbox where the message is located.' default='Inbox'/>");
      sb.MX("<input name=id              desc='The message ID to operate on.' required=true />");
      sb.MX("<input name=flags           desc='Remove the specified flags from the message specified by message set. (e.g., \\Seen, \\Deleted, \\Draft)' required=true />");
      sb.MX("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
      sb.MX("</rsb:info>");

      return sb.ToString();
    }
    static string R = "removeflags";
  }
  /// <summary>
  /// Rename-mailbox operation. Both the current mailbox name and newname are required, and success
  /// is the only output.
  /// </summary>
  class WMo : WbD,se {
    public void Cv(WYz a) {
      Wka c = new Wka(a);
      c.MR();
    }
    public string DF() {
      WIt sb = new WIt();

      sb.MX("<rsb:info desc='Rename a mailbox on the server.'>");
      sb.MX(E);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
      sb.MX("<input name=mailbox         desc='The IMAP mailbox to be renamed.' required=true />");
      sb.MX("<input name=newname         desc='The new name for the mailbox.' required=true />");
      sb.MX("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
      sb.MX("</rsb:info>");

      return sb.ToString();
    }
    static string m = "renamemailbox";
  }
  /// <summary>
  /// Search operation. Like get and list, Cv may call c.b(true) before the operation call, here
  /// c.Mp().
  /// </summary>
  class WMx : WbD,se {
    public void Cv(WYz a) {
      Wka c = new Wka(a);
      // Same double negation as in the get operation: c.b(true) runs exactly when WRo.b returns
      // true for isgmailspecial.
      bool b = !WRo.b(a.pC("isgmailspecial"), false);
      if (!b)
      {
        c.b(true);
      }
      // c.Mp() runs on both paths, after the optional c.b(true).
      c.Mp();
    }


    public string DF() {
      WIt sb = new WIt();

      sb.MX("<rsb:info desc='Search the messages in the selected mailbox.'>");
      sb.MX(E);
      sb.MX(W);
      sb.MX(WDp.L("imap"));
      sb.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
      sb.MX("<input name=mailbox             desc='The IMAP mailbox where the message is located.' default='Inbox' required=true />");
      sb.MX("<input name=maxitems            desc='The maximum number of messages to list. The default lists all messages matching the search.' />");
      // searchcriteria is required and defaults to ALL. The desc shows the SENTSINCE form, with a
      // date written as dd-MMM-yyyy.
      sb.MX("<input name=searchcriteria      desc='The search criteria to use for the search operation (ie, SENTSINCE dd-MMM-yyyy).' required='true' default='ALL'/>");
      sb.MX("<input name=sortcriteria        desc='List of sort field criteria for the results (i.e.. ARRIVAL, DATE, CC, FROM, SUBJECT, TO, SIZE). The sort order is ascending unless you use the &apos;REVERSE&apos; keyword, as in &apos;REVERSE DATE&apos;.' />");
      sb.MX("<input name=isGmailSpecial      desc='Whether to accept special IMAP commands for the google server' default='FALSE' />");


      sb.MX("<output name=id                 desc='The id of the current message that matches the search criteria.'/>");
      sb.MX("<output name=size               desc='The size of the current message that matches the search criteria.'/>");
      sb.MX("<output name=subject            desc='The subject of the current message that matches the search criteria.'/>");
      sb.MX("<output name=date               desc='The date of the current message that matches the search criteria.'/>");
      // location reports the mailbox where each matching message was found. The other outputs
      // describe the current message, one match at a time.
      sb.MX("<output name=location           desc='The mailbox where the message is located.'/>");
      sb.MX("<output name=fromname           desc='The from name of the current message that matches the search criteria.'/>");
      sb.MX("<output name=fromemail          desc='The from email of the current message that matches the search criteria.' />");

      sb.MX("</rsb:info>");

      return sb.ToString();
    }

    static string w = "search";
  }
}
