/*
 * Declares IMAP operations as classes that each pair two methods: Lh builds an rsb:info schema
 * string by appending fragments to a Pro buffer, and nx runs the operation by wrapping the call
 * context in a new PaP and calling one PaP method. Pau supplies the shared fragments: the protocol
 * name K passed to PlP.t, the connection, firewall, logging and SSL fields in w, and the uidmode
 * input in j. Inputs stay inside the context that nx hands to PaP, and only the connect and
 * disconnect classes write a Status output themselves before calling context.Ir. PKc holds message
 * texts and builds the errors thrown by input checks, such as the startid check in PKN.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Threading;
using System.Xml.Serialization;
using System.IO;


namespace reo150g
{
    #region Pau

    #region Schema

    /// <summary>
    /// Base of every operation class here. It has no instance state, only static schema fragments
    /// that the Lh methods append, so editing one of these strings changes the schema of every
    /// operation that includes it.
    /// </summary>
    internal class Pau
    {
        /// <summary>
        /// Protocol name. Each Lh passes it to PlP.t and appends whatever that returns, so every
        /// schema in this file carries that fragment.
        /// </summary>
        protected internal static string K = "imap";

        /// <summary>
        /// Connection fragment appended by all of the Lh methods here. It declares the server,
        /// port, account and password inputs, keepalive and timeout, the firewall host, port, user,
        /// password and type, the internalconfig input, the showlog flag with its log output, and
        /// the SSL mode, certificate, status flag and certificate outputs.
        /// </summary>
        protected internal static string w = "<input name=server source=imap_server desc='The host name or IP address of the IMAP server to connect to.' required=true/><input name=port source=imap_port desc='The port number that the server is listening on.' default='143'/><input name=email source=imap_user desc='The user&apos;s email account.' required='true'/><input name=password source=imap_password desc='The user&apos;s email password.' required='true'/><input name=keepalive desc='Indicates whether the underlying IMAP connection should be reused.' values='FALSE,TRUE' def='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/><output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/><input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />";

        /// <summary>
        /// The uidmode input, default FALSE. It is appended only by PaY, Pag, PaW, PKP, PKN, PKF,
        /// PKx, PKv and PKr. PKN also reads it in nx to reject startid.
        /// </summary>
        protected internal static string j = "<input name=uidmode             desc='If true, permanent message id-s are used instead of the default temporary ids.' default='FALSE' />";
        
    }

    #region AddFlagsSchema
    /// <summary>
    /// Add-flags operation. nx does no checks of its own and passes the whole context to PaP.A, so
    /// the mailbox, id and flags inputs declared in Lh reach PaP only through that context.
    /// </summary>
    internal class PaY : Pau, Jz
    {
        private static string operation = "addflags";

        public void nx(PFr context)
        {
            // A new PaP is built on each call around the given context. The class holds no
            // instance fields, so nothing is carried over from one call to the next.
            reo150g.PaP imap = new reo150g.PaP(context);
            imap.A();
        }

        public string Lh()
        {
            // Pro collects the fragments in the order they are appended, and ToString returns the
            // combined text.
            reo150g.Pro info = new reo150g.Pro();
            // Opens the rsb:info element. The matching closing tag is appended last, and because
            // the schema is built by plain appends, any new qD line must go between the two.
            info.qD("<rsb:info desc='Add the specified flags to the messages specified by message set.'>");
            info.qD(Pau.w);
            info.qD(Pau.j);
            info.qD(PlP.t(Pau.K));
            // Declares the ssl prefix that the ssl: output names in Pau.w use.
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            // mailbox is marked required but also defaults to Inbox, so the schema never leaves it
            // without a value.
            info.qD("<input name=mailbox         desc='The IMAP mailbox where the message is located.' default='Inbox' required=true />");
            info.qD("<input name=id              desc='The message ID to operate on.' required=true />");
            // The C# literal "\\Seen" holds one backslash, so the schema text shows the default as
            // \Seen.
            info.qD("<input name=flags           desc='Add the specified flags to the message specified by message set. (e.g., \\Seen, \\Deleted, \\Draft)' required=true default='\\Seen' />");
            info.qD("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");            
            info.qD("</rsb:info>");
            string schema = info.ToString();
            return schema;
        }
    }
    #endregion

    #region ConnectionsSchema

    /// <summary>
    /// Connect operation. Its schema adds nothing to Pau.w except a status output, and nx writes a
    /// fixed Status text once PaP.w returns.
    /// </summary>
    internal class PaJ : Pau, Jz
    {
        public string Lh()
        {
            reo150g.Pro info = new reo150g.Pro();
            info.qD("<rsb:info desc='Connects to the IMAP server.'>");
            // PaJ and Pab append the protocol fragment before Pau.w, while most of the other
            // classes append Pau.w first. The order of these appends is the order of the resulting
            // string.
            info.qD(PlP.t(Pau.K));
            info.qD(Pau.w);
            info.qD("<output name=status     desc='String list of each connection that was connected.'/>");
            info.qD("</rsb:info>");

            return info.ToString();
        }

        public void nx(reo150g.PFr context)
        {

            reo150g.PaP imap = new reo150g.PaP(context);
            // Status is set only if PaP.w returns normally. An exception from it skips both the
            // output and the call to Ir.
            imap.w();
            context.hk("Status", "Successfully connected.");
            // Ir is called after hk, so the Status value is already on the context when Ir runs.
            context.Ir();
        }
    }

    /// <summary>
    /// Disconnect operation. Unlike PaJ, the Status text comes from PaP.t and is not fixed here.
    /// </summary>
    internal class Pab : Pau, Jz
    {
        public string Lh()
        {
            reo150g.Pro info = new reo150g.Pro();
            info.qD("<rsb:info desc='Disconnects all idle connections.'>");
            info.qD(PlP.t(Pau.K));
            info.qD(Pau.w);
            info.qD("<output name=status     desc='String list of each connection that was disconnected.'/>");
            info.qD("</rsb:info>");

            return info.ToString();
        }

        public void nx(reo150g.PFr context)
        {

            reo150g.PaP imap = new reo150g.PaP(context);
            // The string returned by PaP.t goes straight to the Status output, and a null or empty
            // result is passed on as it is.
            string status = imap.t();
            context.hk("Status", status);
            context.Ir();
        }

    }

    #endregion

    #region CreateMailbox
    /// <summary>
    /// Create-mailbox operation. Here mailbox is required and has no default, unlike the message
    /// operations, which default it to Inbox.
    /// </summary>
    internal class PaE : Pau, Jz
    {
        private static string operation = "createmailbox";
        public void nx(PFr context)
        {
            PaP imap = new PaP(context);
            // nx writes no output itself and leaves any result to PaP.R.
            imap.R();
        }

        public string Lh()
        {
            Pro info = new Pro();
            info.qD("<rsb:info desc='Create the mailbox specified on the server.'>");
            info.qD(Pau.w);
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD("<input name=mailbox     desc='The IMAP mailbox to be created.' required=true />");
            info.qD("<output name=success    desc='Boolean response indicating whether or not the operation was successful.'/>");
            info.qD("</rsb:info>");
            string schema = info.ToString();
            return schema;
        }
    }
    #endregion

    #region DeleteSchema
    /// <summary>
    /// Delete-message operation. It includes Pau.j, so uidmode is offered next to the id and purge
    /// inputs, and purge defaults to FALSE.
    /// </summary>
    internal class Pag : Pau, Jz
    {
        private static string operation = "delete";
        public void nx(PFr context)
        {
            PaP imap = new PaP(context);
            imap.N();
        }

        public string Lh()
        {
            Pro info = new Pro();
            info.qD("<rsb:info desc='Deletes the message specified by id from the IMAP server.'>");
            info.qD(Pau.w);
            info.qD(Pau.j);
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD("<input name=mailbox           desc='The IMAP mailbox where the message is located.' default='Inbox' required=true />");
            info.qD("<input name=id                desc='The ID of the message to delete from the IMAP mailbox.' required=true />");
            // purge is declared with the values FALSE and TRUE, and its default is FALSE.
            info.qD("<input name=purge             desc='Whether or not to purge immediately following the delete.' default='FALSE' values='FALSE,TRUE' />");
            info.qD("<output name=success          desc='Whether or not the delete was successful.' />");
            info.qD("</rsb:info>");
            string schema = info.ToString();
            return schema;
        }
    }

    /// <summary>
    /// Delete-mailbox operation. Like PaE it leaves out Pau.j, since none of its inputs is a
    /// message id.
    /// </summary>
    internal class Paa : Pau, Jz
    {
        private static string operation = "deletemailbox";
        public void nx(PFr context)
        {
            PaP imap = new PaP(context);
            imap.d();
        }

        public string Lh()
        {
            Pro info = new Pro();
            info.qD("<rsb:info desc='Delete a mailbox on the server.'>");
            info.qD(Pau.w);
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD("<input name=mailbox     desc='The IMAP mailbox to be deleted.' required=true />");
            info.qD("<output name=success    desc='Boolean response indicating whether or not the operation was successful.'/>");

            info.qD("</rsb:info>");
            string schema = info.ToString();
            return schema;
        }
    }
    #endregion

    #region DeleteMailBoxAcls
    /// <summary>
    /// Removes one user's rights on a mailbox through PaP.B. The mailbox and user inputs are both
    /// declared required.
    /// </summary>
    internal class PaK : Pau, Jz
    {
        private static string operation = "deletemailboxacl";
        public void nx(PFr context)
        {
            PaP imap = new PaP(context);
            imap.B();
        }

        public string Lh()
        {
            Pro info = new Pro();
            info.qD("<rsb:info desc='Deletes mailbox access control rights for a specific user.'>");
            info.qD(Pau.w);
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD("<input name=mailbox     desc='The IMAP mailbox to be modified.' required=true />");
            info.qD("<input name=user        desc='The user whose permissions you would like to remove.' required=true default=''/>");
            info.qD("<output name=success    desc='Boolean response indicating whether or not the operation was successful.'/>");

            info.qD("</rsb:info>");
            string schema = info.ToString();
            return schema;
        }
    }
    #endregion

    #region GetSchema
    /// <summary>
    /// Get-message operation, with an optional switch for special server commands that is set on
    /// PaP before the fetch.
    /// </summary>
    internal class PaW : Pau, Jz
    {
        private static string operation = "get";

        public void nx(PFr context)
        {
            PaP imap = new PaP(context);
            // PlH.K is given false as its fallback value, and u is called only when PlH.K yields
            // true. Otherwise PaP keeps whatever mode it starts in.
            if (PlH.K(context.an("isgmailspecial"), false))
            {
                imap.u(true);
            }
            // gt receives the whole context. The mailbox and id inputs declared below are not
            // passed as arguments.
            imap.gt();
        }

        public string Lh()
        {
            reo150g.Pro info = new reo150g.Pro();
            info.qD("<rsb:info desc='Gets the message specified by messageID from the IMAP server.'>");
            info.qD(Pau.w);
            info.qD(Pau.j);            
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD("<input name=mailbox             desc='The IMAP mailbox where the message is located.' default='Inbox' required=true />");
            // id defaults to 1, so a request without an id targets message 1.
            info.qD("<input name=id                  desc='The ID of the message to retrieve from the IMAP mailbox.' required=true default='1'/>");
            info.qD("<input name=isGmailSpecial      desc='Whether to accept special IMAP commands for the google server' default='FALSE' />");
            info.qD("<output name=headers            desc='The headers of the message.'/>");
            info.qD("<output name=body               desc='The body of the message.'/>");
            info.qD("<output name=fromemail          desc='The email the message was sent from.'/>");
            info.qD("<output name=fromname           desc='The name of the person who sent the message.'/>");
            info.qD("<output name=size               desc='The size of the message.' />");
            info.qD("<output name=date               desc='The date of the message.' />");
            info.qD("<output name=subject            desc='The subject of the message.' />");
            info.qD("<output name=toemail            desc='Who the message was sent to.'/>");
            info.qD("<output name=toname             desc='The name for who the message was sent to.'/>");
            info.qD("<output name=ccemail            desc='Who the message was ccd to.' />");
            info.qD("<output name=ccname             desc='The names for who the message was ccd to.' />");
            info.qD("<output name=flags              desc='The flags of the message.' />");
            info.qD("<output name=attachments        desc='The number of attachments present in the message.' />");
            info.qD("<output name=part:contenttype#  desc='The content type of the message part.' />");
            info.qD("<output name=part:filename#     desc='The filename of the message part.' />");
            info.qD("<output name=part:id#           desc='The ID of the message part.' />");
            info.qD("<output name=part:size#         desc='The size of the message part.' />");
  
            info.qD("</rsb:info>");
            return info.ToString();
        }
        
    }
    #endregion

    #region GetMailBoxACLs
    /// <summary>
    /// ACL read operation. Its outputs pair each user with that user's rights on the mailbox.
    /// </summary>
    internal class Paz : Pau, Jz
    {
        private static string operation = "getmailboxacl";
        public void nx(PFr context)
        {
            PaP imap = new PaP(context);
            // The mailbox input, which defaults to Inbox, reaches gp only through the context.
            imap.gp();
        }

        public string Lh()
        {
            Pro info = new Pro();
            info.qD("<rsb:info desc='Gets mailbox access control rights.'>");
            info.qD(Pau.w);
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD("<input name=mailbox     desc='The IMAP mailbox to get the ACL for.' default='Inbox' required=true />");
            info.qD("<output name=user       desc='The user whose control rights are being listed.'/>");
            info.qD("<output name=rights     desc='The rights of the user in the current mailbox.'/>");
            info.qD("</rsb:info>");
            string schema = info.ToString();
            return schema;
        }
    }
    #endregion

    #region GetMailBoxInfo
    /// <summary>
    /// Mailbox information operation. It returns the name, message count and flags of one mailbox,
    /// read through PaP.gw.
    /// </summary>
    internal class PKI : Pau, Jz
    {
        private static string operation = "getmailboxinfo";
        public void nx(PFr context)
        {
            PaP imap = new PaP(context);
            imap.gw();
        }

        public string Lh()
        {
            Pro info = new Pro();
            info.qD("<rsb:info desc='Retrieves information about a particular mailbox: flags and message count.'>");
            info.qD(Pau.w);
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD("<input name=mailbox         desc='The IMAP mailbox to get information about.' default='Inbox' required=true/>");
            info.qD("<output name=mailbox        desc='The name of the mailbox.'/>");
            info.qD("<output name=messagecount   desc='Number of messages in the mailbox.'/>");
            info.qD("<output name=mailboxflags   desc='The flags associated with the mailbox.'/>");
            info.qD("</rsb:info>");
            return info.ToString();
        }
    }
    #endregion

    #region GetPartSchema
    /// <summary>
    /// Part download operation. The schema says either partid or partfilename must be given, but nx
    /// does not test that rule itself and passes the context unchanged to PaP.gY.
    /// </summary>
    internal class PKP : Pau, Jz
    {
        private static string operation = "getpart";

        public void nx(PFr context)
        {
            PaP imap = new PaP(context);
            imap.gY();
        }

        public string Lh()
        {
            reo150g.Pro info = new reo150g.Pro();
            info.qD("<rsb:info desc='Gets the message part specified by messageID and PartID from the IMAP server.'>");
            info.qD(Pau.w);
            info.qD(Pau.j);
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD("<input name=mailbox         desc='The IMAP mailbox where the message is located.' default='Inbox' required=true />");
            info.qD("<input name=id              desc='The ID of the message to containing the attachment.' required=true default='1'/>");
            info.qD("<input name=partid          desc='The part ID of the part to retrieve. Either the partid or the partfilename input must be specified.' />");
            info.qD("<input name=partfilename    desc='The part filename of the part to retrieve. Either the partid or the partfilename input must be specified.' />");
            // localfile is optional. When it is omitted, the content output is declared to carry
            // the part data instead.
            info.qD("<input name=localfile       desc='The localfile where the part data is to be stored.' />");
            info.qD("<output name=content        desc='The binary content of the message part.' />");
            info.qD("<output name=size           desc='The size of the message part.' />");
            info.qD("<output name=filename       desc='The filename of the message part.' />");
            info.qD("</rsb:info>");
            return info.ToString();
        }
    }
    #endregion

    #region ListMailboxes
    /// <summary>
    /// Mailbox listing operation. searchcriteria defaults to *, and the outputMailboxOnly input is
    /// described as dropping message counts and flags from the result.
    /// </summary>
    internal class PKM : Pau, Jz
    {
        private static string operation = "listmailboxes";
        public void nx(PFr context)
        {
            PaP imap = new PaP(context);
            imap.gH();
        }

        public string Lh()
        {
            Pro info = new Pro();
            info.qD("<rsb:info desc='Lists all mailboxes matching the search criteria.'>");
            info.qD(Pau.w);
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD("<input name=searchcriteria      desc='The search criteria for the mailboxes to list (ex: *, Inbox.*, Inbox).' default='*' required=true />");
            // subscribedonly and outputMailboxOnly use lowercase true and false for their values,
            // while the other switches in this file use upper case.
            info.qD("<input name=subscribedonly      desc='Whether or not to only list subscribed mailboxes.' default='false' values='true,false'/>");
            info.qD("<input name=outputMailboxOnly   desc='Whether or not to only return the mailbox name, this will not return message count, recent message count, or flags. But is significantly faster.' default='false' values='true,false' />");
            info.qD("<output name=flags              desc='The mailbox flags in the current listing that matches the search criteria.'/>");
            info.qD("<output name=mailbox            desc='The mailbox name in the current listing that matches the search criteria.'/>");
            info.qD("<output name=messages           desc='The number of messages in the mailbox.'/>");
            info.qD("<output name=recent             desc='The number of recent messages in the mailbox.'/>");
            info.qD("</rsb:info>");
            return info.ToString();
        }

    }

    #endregion

    #region ListMessagesSchema
    /// <summary>
    /// List-messages operation. It is the only class here that checks its inputs before creating
    /// PaP.
    /// </summary>
    internal class PKN : Pau, Jz
    {
        private static string operation = "listmessages";

        public void nx(PFr context)
        {
            // uidmode is parsed with PWM.t, which is separate from the PlH.K parse used for
            // isgmailspecial further down.
            bool uidMode = PWM.t(context.an("uidmode"));

            if (uidMode)
            {
                // hasStartId is the negation of PlH.PH applied to startid. The check is nested
                // under uidMode, so startid is rejected only when uidmode is true. A rejected
                // request never reaches PaP.
                bool hasStartId = !PlH.PH(context.an("startid"));
                if (hasStartId)
                {
                    // The message text is a key registered in the PKc constructor, so PKc can look
                    // up its stored text. PKc.p returns a PFH that is thrown here, which ends nx
                    // before imap is created.
                    throw PKc.p("List Messages", "'startid' is only valid when 'uidmode' is FALSE.");
                }
            }
            // PaP is built only after the startid check has passed.
            PaP imap = new PaP(context);
            if (PlH.K(context.an("isgmailspecial"), false))
            {
                imap.u(true);
            }
            // gA receives the paging, sorting and attachment inputs declared in Lh only through
            // the context.
            imap.gA();
        }

        public string Lh()
        {
            Pro info = new Pro();
            info.qD("<rsb:info desc='Lists all messages in the specified mailbox.'>");
            info.qD(Pau.w);
            info.qD(Pau.j);            
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD("<input name=mailbox         desc='The IMAP mailbox where the message is located.' required=true default='Inbox'/>");
            info.qD("<input name=startid         desc='The message id number to start with. The default starts with the most recent message. Note that this is only valid if &apos;uidmode&apos; is FALSE.' />");
            info.qD("<input name=maxitems        desc='The maximum number of messages to list. The default lists all messages in the mailbox.' />");
            // sortcriteria carries a uidmode rule in its description, and PKc has a message for
            // it, but nx itself checks only the startid rule.
            info.qD("<input name=sortcriteria    desc='List of sort field criteria for the results (i.e.. ARRIVAL, DATE, CC, FROM, SUBJECT, TO, SIZE). The sort order is ascending unless you use the &apos;REVERSE&apos; keyword, as in &apos;REVERSE DATE&apos;. Note that this is only valid when &apos;uidmode&apos; is TRUE.' />");

            info.qD("<input name=showlabels           desc='Whether to return the Gmail labels.' default='FALSE'/>");
            info.qD("<input name=showthreadid         desc='Whether to return the Gmail thread ID.' default='FALSE'/>");

            info.qD("<input name=itemsperpage         desc='The maximum number of items to be returned per page.' />");
            // startpageindex is zero-based, so 0 asks for the first page. The nextpageindex output
            // gives the index to pass on the next call.
            info.qD("<input name=startpageindex       desc='The page index to begin listing items at. (Zero-based index)' />");
            info.qD("<input name=pagewisePush         desc='Determines what order to push items returned by the fetch.  This necessary so page orders arent flipped when the msgSet=4,3,2,1 and the fetch response msgset=1,2,3,4.  If false, we assume response msgset to be ascending, ignoring the msgSet order input.' default='FALSE' />");

            info.qD("<input name=IncludeMessage       desc='Determines whether to include message body and message headers in the listing.  This will greatly decrease performance.' default='FALSE'/>");

            info.qD("<input name=downloadattachments  desc='Whether to return attachment data in the mail msesage. This will be Base64 Encoded.' default='FALSE' />");
            // Per its description, setting attachmentfolder sends attachment data to files rather
            // than to the attachmentdata output.
            info.qD("<input name=attachmentfolder     desc='Folder to download attachments to.  If this is set, AttachmentData will not contain data, data will be written to files.' />");
            info.qD("<input name=isGmailSpecial       desc='Whether to accept special IMAP commands for the google server' default='FALSE' />");
            info.qD("<output name=id                desc='The id of the current message.'/>");
            info.qD("<output name=size              desc='The size, in bytes, of the current message.'/>");
            info.qD("<output name=subject           desc='The subject of the current message.'/>");
            info.qD("<output name=date              desc='The date sent of the current message.'/>");
            info.qD("<output name=fromname          desc='The sender name of the current message.' />");
            info.qD("<output name=fromemail         desc='The sender email address of the current message.' />");
            info.qD("<output name=flags             desc='The flags set on the current message.'/>");
            info.qD("<output name=toname            desc='The To names of the message.'/>");
            info.qD("<output name=toemail           desc='The To email addresses of the current message.'/>");
            info.qD("<output name=ccname            desc='The CC names of the message.'/>");
            info.qD("<output name=ccemail           desc='The CC email addresses of the message.'/>");

            info.qD("<output name=from              desc='The name and email address of the sender.' />");
            info.qD("<output name=to                desc='The semicolon separated list of names and email addresses of the recipients.' />");
            info.qD("<output name=cc                desc='The semicolon separated list of names and email addresses of the CCed recipients.' />");
            info.qD("<output name=bcc               desc='The semicolon separated list of names and email addresses of the BCCed recipients.' />");

            info.qD("<output name=attachments       desc='The attachment file names included in the message.'/>");
            info.qD("<output name=attachmentdata    desc='The base64 encoded attachment data included with the message.' />");
 
            info.qD("<output name=labels            desc='The labels of the message. They are separate by space. Gmail treats labels as mailboxs.'/>");
            info.qD("<output name=threadid          desc='The thread id of the message. Gmail provides a thread ID to associate groups of messages in the same manner as in the Gmail web interface.'/>");
            info.qD("<output name=part:contenttype# desc='The content type of the message part.' />");
            info.qD("<output name=part:filename#    desc='The filename of the message part.' />");
            info.qD("<output name=part:id#          desc='The ID of the message part.' />");
            info.qD("<output name=part:size#        desc='The size of the message part.' />");

            info.qD("<output name=nextpageindex     desc='The next page index to be listed.' />");

            info.qD("</rsb:info>");
            string schema = info.ToString();
            return schema;
        }
    }
    #endregion

    #region MoveSchema
    /// <summary>
    /// Move operation. It takes a source mailbox, an id and a destination, with both mailboxes
    /// defaulting to Inbox, and hands all of them to PaP.gs through the context.
    /// </summary>
    internal class PKF : Pau, Jz
    {
        private static string operation = "move";
        public void nx(PFr context)
        {
            PaP imap = new PaP(context);
            imap.gs();
        }

        public string Lh()
        {
            Pro info = new Pro();
            info.qD("<rsb:info desc='Move the message from mailbox to destination.'>");
            info.qD(Pau.w);
            info.qD(Pau.j);
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD("<input name=mailbox         desc='The IMAP mailbox where the message is currently located.' default='Inbox' required=true />");
            info.qD("<input name=id              desc='The message ID to be moved.' required=true default='1'/>");
            info.qD("<input name=destination     desc='The IMAP mailbox where the message will be moved.' default='Inbox' required=true />");
            info.qD("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");

            info.qD("</rsb:info>");
            string schema = info.ToString();
            return schema;
        }
    }
    #endregion

    #region PurgeSchema
    /// <summary>
    /// Purge operation for one mailbox. No message id is involved, so Pau.j is left out.
    /// </summary>
    internal class PKs : Pau, Jz
    {
        private static string operation = "purge";

        public void nx(PFr context)
        {
            PaP imap = new PaP(context);
            imap.gX();
        }

        public string Lh()
        {
            Pro info = new Pro();
            info.qD("<rsb:info desc='Purges (Expunges) the specified mailbox of all messages that are marked as deleted.'>");
            info.qD(Pau.w);
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD("<input name=mailbox             desc='The IMAP mailbox to purge.' default='Inbox' required=true />");
            info.qD("<output name=success            desc='Whether or not the purge was successful.' />");
            info.qD("</rsb:info>");
            string schema = info.ToString();
            return schema;
        }
    }
    #endregion

    #region PutSchema
    /// <summary>
    /// Put operation. Per its description, a non-empty data input takes the place of the composing
    /// inputs. Every input reaches PaP.gR through the context.
    /// </summary>
    internal class PKx : Pau, Jz
    {
        private static string operation = "put";

        public void nx(PFr context)
        {
            PaP imap = new PaP(context);
            imap.gR();
        }

        public string Lh()
        {
            Pro info = new Pro();
            info.qD("<rsb:info desc='Puts an IMAP message on the server.'>");
            // This schema appends the protocol fragment and the ssl namespace before Pau.w, which
            // differs from the order used by most classes here.
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD(Pau.w);
            info.qD(Pau.j);
            info.qD("<input name=mailbox         desc='The IMAP mailbox to put the data into.' default='Inbox' required=true />");
            // The style attribute marks data, text and html as multi-line inputs in the schema.
            info.qD("<input name=data            desc='The IMAP message data to put to the server. If this input is specifed, other email inputs will be ignored.' style='multi-line' />");
            info.qD("<input name=from            desc='The email address of the sender.' />");
            info.qD("<input name=to              desc='A comma separated list of addresses for destinations.' source='smtp_to' />");
            info.qD("<input name=subject         desc='The subject of the mail message.' />");
            info.qD("<input name=text            desc='The text part of the message to be sent (automatically set if html input is specified).' style='multi-line'/>");
            info.qD("<input name=html            desc='The html part of the message to be sent.' style='multi-line'/>");
            info.qD("<input name=attachment#     desc='File(s) to attach to the message.'/>");
            info.qD("<input name=cc              desc='A comma separated list of addresses for the cc field.' />");
            info.qD("<input name=bcc             desc='A comma separated list of addresses for the bcc field.' />");
            info.qD("<input name=importance      desc='Importance of the mail message.' values='UNSPECICIFIED,LOW,NORMAL,HIGH' default='UNSPECIFIED' />");
            info.qD("<input name=priority        desc='Priority of the mail message.' values='UNSPECICIFIED,NONURGENT,NORMAL,URGENT' default='UNSPECIFIED' />");
            info.qD("<input name=sensitivity     desc='Sensitivity of the mail message.' values='UNSPECICIFIED,PERSONAL,PRIVATE,COMPANYCONFIDENTIAL' default='UNSPECIFIED' />");
            info.qD("<output name=success        desc='Boolean response indicating whether or not the operation was successful.' />");
            info.qD("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
            info.qD("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");
            info.qD("</rsb:info>");
            string schema = info.ToString();
            return schema;
        }
    }
    #endregion

    #region RemoveFlagsSchema
    /// <summary>
    /// Remove-flags counterpart of PaY, calling PaP.gN. Here mailbox is not marked required, and
    /// flags has no default.
    /// </summary>
    internal class PKv : Pau, Jz
    {
        private static string operation = "removeflags";
        public void nx(PFr context)
        {
            PaP imap = new PaP(context);
            imap.gN();
        }

        public string Lh()
        {
            Pro info = new Pro();
            info.qD("<rsb:info desc='Remove the specified flags from the messages specified by message set.'>");
            info.qD(Pau.w);
            info.qD(Pau.j);
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD("<input name=mailbox         desc='The IMAP mailbox where the message is located.' default='Inbox'/>");
            info.qD("<input name=id              desc='The message ID to operate on.' required=true />");
            info.qD("<input name=flags           desc='Remove the specified flags from the message specified by message set. (e.g., \\Seen, \\Deleted, \\Draft)' required=true />");
            info.qD("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
            info.qD("</rsb:info>");
            string schema = info.ToString();
            return schema;
        }
    }
    #endregion

    #region RenameMailboxSchema
    /// <summary>
    /// Rename-mailbox operation. Both the current name and newname are required, and PKc holds a
    /// message for a missing new mailbox name.
    /// </summary>
    internal class PKt : Pau, Jz
    {
        private static string operation = "renamemailbox";
        public void nx(PFr context)
        {
            PaP imap = new PaP(context);
            imap.gd();
        }

        public string Lh()
        {
            Pro info = new Pro();
            info.qD("<rsb:info desc='Rename a mailbox on the server.'>");
            info.qD(Pau.w);
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD("<input name=mailbox         desc='The IMAP mailbox to be renamed.' required=true />");
            info.qD("<input name=newname         desc='The new name for the mailbox.' required=true />");
            info.qD("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
            info.qD("</rsb:info>");
            string schema = info.ToString();
            return schema;
        }
    }
    #endregion

    #region Search
    /// <summary>
    /// Search operation. It shares the isgmailspecial switch with PaW and PKN and calls gB after
    /// that switch is applied.
    /// </summary>
    internal class PKr : Pau, Jz
    {
        private static string operation = "search";

        public void nx(PFr context)
        {
            PaP imap = new PaP(context);
            if (PlH.K(context.an("isgmailspecial"), false))
            {
                imap.u(true);
            }
            imap.gB();
        }

        public string Lh()
        {
            Pro info = new Pro();
            info.qD("<rsb:info desc='Search the messages in the selected mailbox.'>");
            info.qD(Pau.w);
            info.qD(Pau.j);
            info.qD(PlP.t(Pau.K));
            info.qD("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
            info.qD("<input name=mailbox             desc='The IMAP mailbox where the message is located.' default='Inbox' required=true />");
            info.qD("<input name=maxitems            desc='The maximum number of messages to list. The default lists all messages matching the search.' />");
            // searchcriteria defaults to ALL. Its description shows the dd-MMM-yyyy date form used
            // after SENTSINCE.
            info.qD("<input name=searchcriteria      desc='The search criteria to use for the search operation (ie, SENTSINCE dd-MMM-yyyy).' required='true' default='ALL'/>");
            info.qD("<input name=sortcriteria        desc='List of sort field criteria for the results (i.e.. ARRIVAL, DATE, CC, FROM, SUBJECT, TO, SIZE). The sort order is ascending unless you use the &apos;REVERSE&apos; keyword, as in &apos;REVERSE DATE&apos;.' />");
            info.qD("<input name=isGmailSpecial      desc='Whether to accept special IMAP commands for the google server' default='FALSE' />");
            info.qD("<output name=id                 desc='The id of the current message that matches the search criteria.'/>");
            info.qD("<output name=size               desc='The size of the current message that matches the search criteria.'/>");
            info.qD("<output name=subject            desc='The subject of the current message that matches the search criteria.'/>");
            info.qD("<output name=date               desc='The date of the current message that matches the search criteria.'/>");
            // location names the mailbox each match was found in, which only search outputs.
            info.qD("<output name=location           desc='The mailbox where the message is located.'/>");
            info.qD("<output name=fromname           desc='The from name of the current message that matches the search criteria.'/>");
            info.qD("<output name=fromemail          desc='The from email of the current message that matches the search criteria.' />");
            info.qD("</rsb:info>");
            return info.ToString();
        }
    }
    #endregion

    #endregion

    /// <summary>
    /// Message table and error factory, reached through the single static instance T.
    /// </summary>
    internal class PKc : at
    {
        /// <summary>
        /// Created once when the type is initialised. p passes this instance to Plt.e, so every
        /// error built through p sees this table.
        /// </summary>
        public static PKc T = new PKc();

        /// <summary>
        /// Maps a message key to its text. Each key is the full English message, so a caller passes
        /// the same text it expects to see.
        /// </summary>
        private Pta<string, string> messages = null;

        /// <summary>
        /// Fills the table. Placeholders such as {0} and {1} stay inside the stored texts, and p
        /// passes its args along with them.
        /// </summary>
        protected internal PKc()
        {
            messages = new Pta<string, string>();
            // This key is the exact string that PKN passes for the startid check, and its stored
            // text is the same string.
            messages.G("'startid' is only valid when 'uidmode' is FALSE.", "'startid' is only valid when 'uidmode' is FALSE.");
            messages.G("'sortcriteria' is only valid when 'uidmode' is TRUE.", "'sortcriteria' is only valid when 'uidmode' is TRUE.");
            messages.G("The operation {0} has not been mapped.", "The operation {0} has not been mapped.");
            messages.G("You must specify the protocol to be used, either IMAP or POP.", "You must specify the protocol to be used, either IMAP or POP.");
            messages.G("Invalid flag {0} included in the search criteria.", "Invalid flag {0} included in the search criteria.");
            messages.G("The operator {0} is not supported for the column {1}", "'{0} is not supported for the column {1}");
            messages.G("Only COUNT(*) and COUNT(Id) are supported. Filtering with WHERE clauses is not supported.", "Only COUNT(*) and COUNT(Id) are supported. Filtering with WHERE clauses is not supported.");
            messages.G("You must specify a new mailbox name.", "You must specify a new mailbox name.");
            messages.G("Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.");
            messages.G("To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.", "To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.");
            messages.G("You must specify a MessageBody.", "You must specify a MessageBody.");
            messages.G("Attachments and AttachmentData must contain the same number of items when specifying attachment data.", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
            messages.G("You cannot update multiple Labels, Flags, or Mailboxes at the same time.", "You cannot update multiple Labels, Flags, or Mailboxes at the same time.");
            messages.G("This feature is limited to use with Google only.", "This feature is limited to use with Google only.");
            messages.G("You must specify both the the Message Id of the message you want to move.", "You must specify both the the Message Id of the message you want to move.");
            messages.G("You cannot update this column.", "You cannot update this column.");
            messages.G("You must specify the Id of the mail item to delete.", "You must specify the Id of the mail item to delete.");
            messages.G("To send an email, you must specify the ToEmail and Subject.", "To send an email, you must specify the ToEmail and Subject.");
            messages.G("Gmail does not support ordering results.", "Gmail does not support ordering results.");
            messages.G("You cannot ORDER BY the {0} column with IMAP. Only Date, To, From, CC, Subject, and Size are available for ORDER BY.", "You can not ORDER BY the {0} column with IMAP. Only Date, To, From, CC, Subject, and Size are available for ORDER BY.");
            messages.G("ORDER BY is not supported for the {0} table", "ORDER BY is not supported for the {0} table");
        }
        /// <summary>
        /// Translates a message for a given language. A null language throws, since Equals is
        /// called on it.
        /// </summary>
        public string fJ(string language, string message)
        {
            string result = message;
            // Only the language equal to Plt.t uses the table, and any other language returns
            // message unchanged.
            if (language.Equals(Plt.t))
            {
                // A lookup that gives null keeps the original message. For example, an unknown key
                // comes back as it was given, while "You must specify a MessageBody." returns its
                // stored text.
                string translated = messages.o(message);
                if (translated != null)
                {
                    result = translated;
                }
            }
            return result;
        }
        /// <summary>
        /// Builds the error object that callers throw, for example throw PKc.p("List Messages",
        /// ...) in PKN.
        /// </summary>
        public static PFH p(string operation, string message, params object[] args)
        {
            // operation, message and args are handed on with T, so the message can be looked up in
            // this class's table.
            return Plt.e(T, operation, message, args);
        }
    }
    #endregion
}
