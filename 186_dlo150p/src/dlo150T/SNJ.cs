/*
 * Sends an email by filling a pN object from request values and then making the argumentless y()
 * call. oC first rejects the call when SKh.m() returns true and stores item in C. Everything after
 * that runs in a try whose finally calls smtp.B only when smtp exists and smtp.l() returns true,
 * on success and on every exception alike. Connection settings, firewall, header flags, addresses,
 * body and attachments are applied in that order. After y(), P() is written back as messageid and
 * a success message naming the recipients and subject goes to O. uQ separately builds the rsb:info
 * markup.
 */
using System;
using System.IO;

using dlo150T;

namespace dlo150T
{
    internal class SNJ : SLU, yU
    {
        public void oC(SaO item)
        {
            if (SKh.m())
            {
                throw SLp.l("MailSend", "This operation is not supported on the GAE platform.");
            }
            this.C = item;
            // Starts as null so the finally block can tell whether an exception came before or
            // after the pN constructor.
            pN smtp = null;
            try
            {
                smtp = new pN();
                // These three SLU values are applied first and always; every later setting depends
                // on a request value.
                smtp.uZ(SLU.m);
                smtp.ut(SLU.o);
                smtp.ug(SLU.I);
                // This optional value and those below are applied only when SKh.KO returns false
                // for them; otherwise the matching pN call is simply not made.
                string localHost = item.ph("localhost");
                bool flag = !SKh.KO(localHost);
                if (flag)
                {
                    smtp.ui(localHost);
                }
                string timeout = item.ph("timeout");
                flag = !SKh.KO(timeout);
                if (flag)
                {
                    // int.Parse throws on text like '30s' or on values above Int32.MaxValue;
                    // nothing here catches it, so it leaves oC once the finally block has run.
                    smtp.Au(int.Parse(timeout));
                }
                string recordToFile = item.ph("recordtofile");
                flag = !SKh.KO(recordToFile);
                if (flag)
                {
                    // The value is wrapped in double quotes inside a key=value string, so
                    // recordtofile set to out/log.txt becomes RecordToFile="out/log.txt".
                    smtp.Ab(string.Concat(new string[]
                    {
                        "RecordToFile=\"",
                        recordToFile,
                        "\""
                    }));
                }
                flag = !SKh.KO(item.ph("firewall_server"));
                if (flag)
                {
                    // This whole block runs only when firewall_server passes the check, and q() is
                    // called before the server, port, user and type are applied.
                    smtp.q();
                    smtp.D(item.ph("firewall_server"));
                    string firewallPort = item.ph("firewall_port");
                    flag = !SKh.KO(firewallPort);
                    if (flag)
                    {
                        smtp.l(int.Parse(firewallPort));
                    }
                    flag = !SKh.KO(item.ph("firewall_user"));
                    if (flag)
                    {
                        smtp.m(item.ph("firewall_user"));
                        // The firewall password is read only inside the user branch, so a password
                        // given without a user is ignored.
                        string password = item.ph("firewall_password");
                        flag = !SKh.KO(password);
                        if (flag)
                        {
                            smtp.H(password);
                        }
                    }
                    // Lower-casing makes the match case-insensitive. 'none' gives 0, 'tunnel' 1,
                    // 'socks4' 2 and 'SOCKS5' 3, while any other text leaves w uncalled.
                    string firewallType = item.ph("firewall_type").ToLower();
                    flag = !firewallType.Equals("none");
                    if (flag)
                    {
                        flag = !firewallType.Equals("tunnel");
                        if (!flag)
                        {
                            smtp.w(1);
                        }
                        else
                        {
                            flag = !firewallType.Equals("socks4");
                            if (!flag)
                            {
                                smtp.w(2);
                            }
                            else
                            {
                                flag = !firewallType.Equals("socks5");
                                if (!flag)
                                {
                                    smtp.w(3);
                                }
                            }
                        }
                    }
                    else
                    {
                        smtp.w(0);
                    }
                }
                // Added on every call, even when useipv6 is absent; the text form of GBa.U's
                // result is appended, so a true result yields UseIPv6=True.
                smtp.Ab("UseIPv6=" + GBa.U(item.ph("useipv6")));
                // Importance, priority and sensitivity share one pattern: 'unspecified' maps to 0,
                // three named values map to 1 to 3, and unrecognised text sets nothing. For
                // importance, 'High' gives 1, 'Normal' 2 and 'Low' 3.
                flag = !item.ph("importance").ToLower().Equals("unspecified");
                if (flag)
                {
                    flag = !item.ph("importance").ToLower().Equals("high");
                    if (!flag)
                    {
                        smtp.Z(1);
                    }
                    else
                    {
                        flag = !item.ph("importance").ToLower().Equals("normal");
                        if (!flag)
                        {
                            smtp.Z(2);
                        }
                        else
                        {
                            flag = !item.ph("importance").ToLower().Equals("low");
                            if (!flag)
                            {
                                smtp.Z(3);
                            }
                        }
                    }
                }
                else
                {
                    smtp.Z(0);
                }
                flag = !item.ph("priority").ToLower().Equals("unspecified");
                if (flag)
                {
                    // Priority runs normal 1, urgent 2, nonurgent 3. Equals compares whole
                    // strings, so 'nonurgent' never matches the 'urgent' test.
                    flag = !item.ph("priority").ToLower().Equals("normal");
                    if (!flag)
                    {
                        smtp.uH(1);
                    }
                    else
                    {
                        flag = !item.ph("priority").ToLower().Equals("urgent");
                        if (!flag)
                        {
                            smtp.uH(2);
                        }
                        else
                        {
                            flag = !item.ph("priority").ToLower().Equals("nonurgent");
                            if (!flag)
                            {
                                smtp.uH(3);
                            }
                        }
                    }
                }
                else
                {
                    smtp.uH(0);
                }
                flag = !item.ph("sensitivity").ToLower().Equals("unspecified");
                if (flag)
                {
                    // Sensitivity runs personal 1, private 2, companyconfidential 3.
                    flag = !item.ph("sensitivity").ToLower().Equals("personal");
                    if (!flag)
                    {
                        smtp.uy(1);
                    }
                    else
                    {
                        flag = !item.ph("sensitivity").ToLower().Equals("private");
                        if (!flag)
                        {
                            smtp.uy(2);
                        }
                        else
                        {
                            flag = !item.ph("sensitivity").ToLower().Equals("companyconfidential");
                            if (!flag)
                            {
                                smtp.uy(3);
                            }
                        }
                    }
                }
                else
                {
                    smtp.uy(0);
                }
                string deliveryNotification = item.ph("deliverynotification");
                flag = !SKh.KO(deliveryNotification);
                if (flag)
                {
                    smtp.c(deliveryNotification);
                }
                // Unlike the values around it, whatever ph returns for readreceipt goes to ul with
                // no KO check.
                smtp.ul(item.ph("readreceipt"));
                flag = !SKh.KO(item.ph("email"));
                if (flag)
                {
                    smtp.AA(item.ph("email"));
                    // The account password is read only when email passes the check; email also
                    // serves as the fallback sender below.
                    string password = item.ph("password");
                    flag = !SKh.KO(password);
                    if (flag)
                    {
                        smtp.uD(password);
                    }
                }
                string cc = item.ph("cc");
                flag = !SKh.KO(cc);
                if (flag)
                {
                    smtp.t(cc);
                }
                string bcc = item.ph("bcc");
                flag = !SKh.KO(bcc);
                if (flag)
                {
                    smtp.g(bcc);
                }
                // When from fails the check, the sender comes from email instead, so a request
                // that sets only email still gets a sender.
                flag = !SKh.KO(item.ph("from"));
                if (!flag)
                {
                    smtp.y(item.ph("email"));
                }
                else
                {
                    smtp.y(item.ph("from"));
                }
                string to = item.ph("to");
                flag = !SKh.KO(to);
                if (flag)
                {
                    smtp.um(to);
                }
                string subject = item.ph("subject");
                flag = !SKh.KO(subject);
                if (flag)
                {
                    smtp.Ap(subject);
                }
                string charset = item.ph("charset");
                flag = !SKh.KO(charset);
                if (flag)
                {
                    // Added only when given, so a charset of UTF-8 produces Charset=UTF-8.
                    smtp.Ab("Charset=" + charset);
                }
                string plainText = item.ph("text");
                string html = item.ph("html");
                // HTML wins: when html passes the check, text is ignored even if it is set. Only
                // when both fail is an error thrown, and that happens inside the try, so the
                // finally still runs.
                flag = !SKh.KO(html);
                if (flag)
                {
                    smtp.uc(html);
                }
                else
                {
                    flag = !SKh.KO(plainText);
                    if (!flag)
                    {
                        throw SLp.l("MailSend", "Either HTML or text must be specified.");
                    }
                    smtp.uw(plainText);
                }
                // The loop count comes from the attachment input, while attachmentdata and
                // attachment are read at the same index i.
                for (int i = 0; i < item.pW("attachment"); i++)
                {
                    Stream stream = null;
                    // Each index chooses its own source: fromFile stays true unless attachmentdata
                    // at the same index passes the check.
                    bool fromFile = true;
                    string attachmentData = "";
                    string fileName = "";
                    flag = !SKh.KO(item.EI("attachmentdata", i));
                    if (flag)
                    {
                        attachmentData = item.EI("attachmentdata", i);
                        fromFile = false;
                    }
                    flag = !SKh.KO(item.EI("attachment", i));
                    if (flag)
                    {
                        // fileName is read in both cases, but the file branch reads the attachment
                        // value again rather than using fileName.
                        fileName = item.EI("attachment", i);
                    }
                    try
                    {
                        flag = !fromFile;
                        if (!flag)
                        {
                            // The attachment value passes through item.pJ before it reaches
                            // smtp.i.
                            smtp.i(item.pJ(item.EI("attachment", i)));
                        }
                        else
                        {
                            // The base64 data is decoded and attached under the name from
                            // attachment at the same index, which may be empty.
                            stream = new SIh(SKh.xC(attachmentData));
                            smtp.a(fileName, stream);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in either branch is rethrown through SLp.l with ex.ToString(),
                        // which ends the loop at the first failing index; attachments from earlier
                        // indexes have already been given to smtp.
                        throw SLp.l("MailSend", "Error loading attachment", new object[]
                        {
                            ex.ToString()
                        });
                    }
                }
                // Reached only after every setting and attachment above has been applied; any
                // exception above skips it.
                smtp.y();
                // A null P() result is stored as an empty string, so messageid is always set once
                // this line runs.
                item.EA("messageid", smtp.P() ?? "");
                this.O(string.Concat(new string[]
                {
                    "Email to ",
                    item.ph("to"),
                    " with subject '",
                    item.ph("subject"),
                    "' sent successfully."
                }), null);
            }
            finally
            {
                bool flag = smtp != null && smtp.l();
                if (flag)
                {
                    smtp.B();
                }
            }
        }

        public string uQ()
        {
            SID sid = new SID();
            sid.Xp("<rsb:info desc='Sends an email message.'>");
            sid.Xp(SLU.l);
            sid.Xp(SLU.A);
            sid.Xp(SLU.B);
            sid.Xp("<input name=from            desc='The email address of the sender.' />");
            // oC does not enforce the required flags on to and subject; it only skips them when
            // they fail the check.
            sid.Xp("<input name=to              desc='A comma separated list of addresses for destinations.' required=true/>");
            sid.Xp("<input name=subject         desc='The subject of the mail message.' required=true/>");
            sid.Xp("<input name=text            desc='The text body of the message to be sent (automatically set if html input is specified).' default=''/>");
            sid.Xp("<input name=html            desc='The HTML body of the message to be sent.' default=''/>");
            sid.Xp("<input name=attachment#     desc='File(s) to attach to the message.' default=''/>");
            // attachment# and attachmentData# pair up by index: when inline data is given, the
            // attachment entry at that index supplies the file name.
            sid.Xp("<input name=attachmentData# desc='Base64 encoded file data to attach to the message. (Must specify filename in attachment.)' default=''/>");
            sid.Xp("<input name=cc              desc='A comma separated list of addresses for the cc field.' />");
            sid.Xp("<input name=bcc             desc='A comma separated list of addresses for the bcc field.' />");
            sid.Xp("<input name=importance      desc='Importance of the mail message.' values='UNSPECIFIED,LOW,NORMAL,HIGH' default='UNSPECIFIED' />");
            sid.Xp("<input name=priority        desc='Priority of the mail message.' values='UNSPECIFIED,NONURGENT,NORMAL,URGENT' default='UNSPECIFIED' />");
            sid.Xp("<input name=sensitivity     desc='Sensitivity of the mail message.' values='UNSPECIFIED,PERSONAL,PRIVATE,COMPANYCONFIDENTIAL' default='UNSPECIFIED' />");
            sid.Xp("<input name=deliverynotification    desc='Email address to send a delivery notification to.' />");
            sid.Xp("<input name=readreceipt             desc='Email address to send a read receipt to.' />");
            sid.Xp("<input name=localhost       desc='The name of the local host or user-assigned IP interface through which connections are initiated or accepted. Potentially useful on servers with multiple network interfaces.' />");
            sid.Xp("<input name=useipv6         desc='Whether or not to use IPv6.' values='FALSE,TRUE' default='FALSE' />");
            sid.Xp("<input name=charset         desc='The charset of this message to send.' default='UTF-8' />");
            sid.Xp("<output name=messageid      desc='The ID for the message as returned from the server.' />");
            sid.Xp("</rsb:info>");
            string text = sid.ToString();
            return text;
        }
    }
}
