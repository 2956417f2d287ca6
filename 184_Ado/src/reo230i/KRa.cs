/*
 * Turns one statement against a mail message table into a request, then shapes the rows that come
 * back. ba reads the table name, action and criteria, resolves the IncludeMessage,
 * DownloadAttachments and IsHTML options, and writes paging and view options into the shared row
 * j. PrepareImap or PreparePop, chosen by base.Q, then checks the input, picks the operation name
 * kept in R and can swap the executor edt. Part columns such as Attachments are split into
 * per-item values by g before the request goes to f.Oe with this object. mi later decorates each
 * result row, joins those values back with w and ends with f.fq(), reading the flags that ba set
 * (Y, r, eeg, eeh, edv, Q).
 */
using System;

namespace reo230i
{
      internal class KRa : KRo, Ip, bDc
      {
              /// <summary>
              /// Per-item keys, index-aligned with a: eed[i] and a[i] name the same data, so g
              /// splits column a[i] into values under eed[i] and w joins them back into a[i].
              /// </summary>
              protected internal static string[] eed;
              protected internal static string[] a;
              /// <summary>
              /// Table name of the statement, set in ba; it becomes the Mailbox option, the name J
              /// resolves and the Mailbox column of each result row.
              /// </summary>
              protected internal string eee = "";
              protected internal string eef = "";
              /// <summary>
              /// Column name from y.s(); when eeh is set, mi writes the message count into this
              /// column instead of building a message row.
              /// </summary>
              protected internal string Q = "";
              /// <summary>
              /// Action of the statement (Select, Insert, Update or Delete), read once in ba and
              /// used by every prepare step.
              /// </summary>
              protected internal bun P;
              /// <summary>
              /// Set when message content was asked for, through IncludeMessage or a single Id in
              /// PrepareImapSelect or PreparePop; while it is false, mi writes placeholder text for
              /// missing body and headers.
              /// </summary>
              protected internal bool Y = false;
              /// <summary>
              /// Set when the DownloadAttachments option value compares equal to "true" in ba's
              /// option loop; mi writes the AttachmentData placeholder unless both this and Y are
              /// set.
              /// </summary>
              protected internal bool r = false;
              protected internal KRp y = null;
              /// <summary>
              /// True for every action except Select; mi then calls ReportAffectedRow for each
              /// returned row.
              /// </summary>
              protected internal bool eeg = false;
              /// <summary>
              /// True when y.M() gave a value that hE.nu does not match; it sends PrepareImapSelect
              /// to the mailbox count path and mi to its count branch.
              /// </summary>
              protected internal bool eeh = false;
              public string mK()
              {
                      string result = null;
                      return result;
              }
              /// <summary>
              /// Builds and submits the request for statement d. The order matters: y must exist
              /// before the option loop and SetOptions use it, the loop must fill j before
              /// SetPaging reads IncludeMessage and DownloadAttachments, and the prepare step must
              /// set R before it is stored as "operation".
              /// </summary>
              public void ba(yQy d)
              {
                      this.k(d);
                      this.eee = this.p.N().r();
                      this.P = this.p.I();
                      this.eeg = !(this.P == bun.Select);
                      string emailService = hE.Rx(this.l.Om("EmailService"), "Gmail");
                      bool flag = hE.RT(emailService, "Gmail");
                      // KRp is built from the EmailService comparison and then given the column
                      // set N and the statement p; its results (s, M, d, L, t, y, w) drive most
                      // choices below.
                      this.y = new KRp(flag);
                      // Unless p.w() holds, N is replaced by the columns uo.y gives for the table
                      // name; otherwise the existing N is kept.
                      if (!this.p.w())
                      {
                              this.N = uo.y(this.f, this.eee);
                      }
                      this.y.Q(this.N);
                      this.y.w(this.p);
                      // Y starts true only for a Select whose IncludeMessage in j reads as true
                      // through hE.RW; the option loop below can also switch it on for any action.
                      this.Y = (this.P == bun.Select && hE.RW(this.j.nZ("IncludeMessage"), false));
                      // An Update or Delete first runs "SELECT Id" with the same criteria through
                      // QueryIds and KRW.k; when no row matches, ba returns here before any option
                      // is written or any request is sent.
                      if (this.P == bun.Update || this.P == bun.Delete)
                      {
                              KDR[] kDR = KRW.k(this.QueryIds(this.p.N()), this.l);
                              if (kDR.Length == 0)
                              {
                                      return;
                              }
                      }
                      // IsHTML gets the default text "true" and the other two options get "false"
                      // in the loop below.
                      string[] array = new string[]
		{
			"IncludeMessage",
			"DownloadAttachments",
			"IsHTML"
		};
                      bsj bTM = this.p.N().li();
                      string[] array2 = array;
                      // For each option the j value is taken first; on a Select with a criteria, a
                      // value read from the criteria by uo.I replaces it unless hE.nu matches it.
                      // The result is written back to j, or the default text when hE.nu matches
                      // it. Example: a Select with IsHTML in neither place stores "true".
                      for (int i = 0; i < array2.Length; i++)
                      {
                              string name = array2[i];
                              string str = this.j.nZ(name);
                              string text = "false";
                              if (hE.RT(name, "IsHTML"))
                              {
                                      text = "true";
                              }
                              if (this.P == bun.Select && bTM != null)
                              {
                                      string text2 = uo.I(bTM, name);
                                      if (!hE.nu(text2))
                                      {
                                              str = text2;
                                      }
                              }
                              this.j.ql(name, hE.nu(str) ? text : str);
                              // Y and r follow the looked-up value str, not the stored default, so
                              // an option that was only defaulted never switches them on.
                              if (hE.RT(str, "true"))
                              {
                                      if (hE.RT(name, "IncludeMessage"))
                                      {
                                              this.Y = true;
                                      }
                                      else
                                      {
                                              if (hE.RT(name, "DownloadAttachments"))
                                              {
                                                      this.r = true;
                                              }
                                      }
                              }
                      }
                      this.Q = this.y.s();
                      this.eef = this.y.M();
                      this.eeh = !hE.nu(this.eef);
                      // Downloading attachments while the criteria names an AttachmentFolder is
                      // refused when y.d().F() is above zero.
                      bool flag2 = this.r && !hE.nu(uo.I(this.p.N().li(), "AttachmentFolder"));
                      if (flag2 && this.y.d().F() > 0)
                      {
                              throw KRt.N("MailMessages", "Filters that can't be supported server-side should not be included in the criteria when downloading attachments.", new object[0]);
                      }
                      // SetPaging, SetOptions and J all write into j, and SetOptions overwrites
                      // ShowLabels and ShowThreadId, so these run before the prepare step that
                      // reads j.
                      this.SetPaging();
                      this.SetOptions();
                      this.J();
                      // base.Q chooses the IMAP preparation (imap... operation names); otherwise
                      // the POP preparation (pop... names) runs.
                      if (base.Q)
                      {
                              this.PrepareImap(this.j);
                      }
                      else
                      {
                              this.PreparePop(this.j);
                      }
                      // Runs after the prepare step, so attachment columns that PrepareMessage
                      // wrote to j are already present when the part columns are split.
                      this.g(this.j, KRa.eed, KRa.a);
                      this.iZ();
                      this.j.ql("operation", this.R);
                      // edv is true only for the "popGetPart" operation; mi then also calls o on
                      // each row.
                      this.edv = hE.RT(this.R, "popGetPart");
                      // Send defaults are filled only when the executor is a KRQ.
                      if (this.edt is KRQ)
                      {
                              this.SetSendDefaults();
                      }
                      this.f.Oe(this.edt, this.j, this);
              }
              /// <summary>
              /// Runs after the prepare step; when the executor is still a KRu and base.Q is set,
              /// it is replaced by base.B(new KRL()). Subclasses can override this.
              /// </summary>
              protected internal virtual void iZ()
              {
                      if (this.edt is KRu && base.Q)
                      {
                              this.edt = base.B(new KRL());
                      }
              }
              /// <summary>
              /// Each send option is passed through SetDefault with the listed value as its second
              /// argument, so later steps read these keys from j.
              /// </summary>
              private void SetSendDefaults()
              {
                      this.SetDefault("importance", "UNSPECIFIED");
                      this.SetDefault("priority", "UNSPECIFIED");
                      this.SetDefault("sensitivity", "UNSPECIFIED");
                      this.SetDefault("useipv6", "false");
                      this.SetDefault("charset", "UTF-8");
              }
              /// <summary>
              /// Writes back to j the result of hE.Rx on the current j value of d and the value e.
              /// </summary>
              private void SetDefault(string d, string e)
              {
                      this.j.ql(d, hE.Rx(this.j.nZ(d), e));
              }
              /// <summary>
              /// ItemsPerPage is looked up in j, then in the criteria with "1000" as hE.Rx's second
              /// argument, and is forced to "25" when IncludeMessage or DownloadAttachments in j
              /// reads as true through hE.RW. The option loop in ba has written both before this
              /// runs.
              /// </summary>
              private void SetPaging()
              {
                      string text = hE.Rx(this.j.nZ("ItemsPerPage"), null);
                      if (hE.nu(text))
                      {
                              text = hE.Rx(uo.I(this.p.N().li(), "ItemsPerPage"), "1000");
                      }
                      if (hE.RW(this.j.nZ("IncludeMessage"), false) || hE.RW(this.j.nZ("DownloadAttachments"), false))
                      {
                              text = "25";
                      }
                      this.j.ql("ItemsPerPage", text);
                      // rows@next has the form mi writes, nextpageindex;messagestolist: the text
                      // before the first ';' becomes startpageindex and the rest becomes
                      // messagestolist. Without a ';' the whole value is used as startpageindex.
                      string text2 = this.j.nZ("rows@next");
                      if (!hE.nu(text2))
                      {
                              if (text2.Contains(";"))
                              {
                                      this.j.ql("startpageindex", KKn.I(text2, 0, text2.IndexOf(";")));
                                      this.j.ql("messagestolist", KKn.r(text2, text2.IndexOf(";") + 1));
                              }
                              else
                              {
                                      this.j.ql("startpageindex", text2);
                              }
                      }
              }
              /// <summary>
              /// The EmailService value in j sets a gmail or outlook marker; outlook turns off
              /// labels and thread ids, and any other service also turns off message ids. Every
              /// flag is then stored again as text.
              /// </summary>
              private void SetOptions()
              {
                      string a = this.j.nZ("EmailService");
                      if (hE.RT(a, "gmail"))
                      {
                              this.j.ql("isgmailspecial", "true");
                      }
                      else
                      {
                              if (hE.RT(a, "outlook"))
                              {
                                      this.j.ql("isoutlookspecial", "true");
                                      this.j.ql("ShowLabels", "FALSE");
                                      this.j.ql("ShowThreadId", "FALSE");
                              }
                              else
                              {
                                      this.j.ql("ShowLabels", "FALSE");
                                      this.j.ql("ShowThreadId", "FALSE");
                                      this.j.ql("ShowMsgID", "FALSE");
                              }
                      }
                      this.j.ql("Mailbox", this.eee);
                      // Concatenating a bool with "" gives "True" or "False", so each flag leaves
                      // here as one of those two texts, with the second hE.RW argument deciding a
                      // value that cannot be read.
                      this.j.ql("uidmode", "" + hE.RW(this.j.nZ("uidmode"), false));
                      this.j.ql("IsHTML", "" + hE.RW(this.j.nZ("IsHTML"), true));
                      this.j.ql("ShowLabels", "" + hE.RW(this.j.nZ("ShowLabels"), true));
                      this.j.ql("ShowThreadId", "" + hE.RW(this.j.nZ("ShowThreadId"), true));
                      this.j.ql("ShowMsgId", "" + hE.RW(this.j.nZ("ShowMsgId"), true));
                      this.j.ql("Overwrite", "" + hE.RW(this.j.nZ("Overwrite"), false));
                      // maxitems is written only when y.L() is above zero; otherwise j keeps
                      // whatever it held.
                      if (this.y.L() > 0)
                      {
                              this.j.ql("maxitems", hE.nq(this.y.L()));
                      }
                      // Sort and search criteria from y go into j only on the IMAP path.
                      if (base.Q)
                      {
                              this.j.ql("sortcriteria", this.y.y());
                              this.j.ql("searchcriteria", this.y.w());
                      }
                      string value = uo.I(this.p.N().li(), "id");
                      this.j.ql("id", value);
              }
              /// <summary>
              /// Shapes one result row d. With eeh set, only the count column Q is filled; for a
              /// p.w() statement, only the messageid is passed on through f; otherwise the message
              /// row is decorated. Every case ends with f.fq().
              /// </summary>
              public void mi(KDR d)
              {
                      if (this.eeh)
                      {
                              // Column Q receives messagecount, combined through hE.Rx with
                              // unreadmessagecount.
                              d.ql(this.Q, hE.Rx(d.nZ("messagecount"), d.nZ("unreadmessagecount")));
                      }
                      else
                      {
                              if (this.p.w())
                              {
                                      string text = d.nZ("messageid");
                                      this.f.fb().xS(null);
                                      this.f.Gv("messageid", text);
                              }
                              else
                              {
                                      d.ql("Mailbox", this.eee);
                                      // An empty body with Y unset gets placeholder text in
                                      // MessageBody; in every other case the body value is copied
                                      // there.
                                      if (hE.nu(d.nZ("body")) && !this.Y)
                                      {
                                              d.ql("MessageBody", "Available when specifying only a single message Id or setting IncludeMessage connection property to true.");
                                      }
                                      else
                                      {
                                              d.ql("MessageBody", d.nZ("body"));
                                      }
                                      // Headers get placeholder text only; a non-empty headers
                                      // value is left as it is.
                                      if (hE.nu(d.nZ("headers")) && !this.Y)
                                      {
                                              d.ql("Headers", "Available when specifying only a single message Id or setting IncludeMessage connection property to true.");
                                      }
                                      // AttachmentData gets placeholder text when it has no values
                                      // and at least one of r and Y is unset.
                                      if (d.xR("AttachmentData") == 0 && (!this.r || !this.Y))
                                      {
                                              d.ql("AttachmentData", "Available when specifying only a single message Id and DownloadAttachments=true.");
                                      }
                                      // rows@next is built in the "index;list" form that SetPaging
                                      // splits when the next page is asked for; example:
                                      // nextpageindex "2" and messagestolist "7,9" give "2;7,9".
                                      if (!hE.nu(d.nZ("nextpageindex")))
                                      {
                                              if (!hE.nu(d.nZ("messagestolist")))
                                              {
                                                      d.ql("rows@next", d.nZ("nextpageindex") + ";" + d.nZ("messagestolist"));
                                              }
                                              else
                                              {
                                                      d.ql("rows@next", d.nZ("nextpageindex"));
                                              }
                                      }
                                      // Joins the split part values back into the column names in
                                      // a, undoing the g call made in ba.
                                      this.w(d, KRa.eed, KRa.a);
                                      if (this.edv)
                                      {
                                              this.o(d);
                                      }
                                      if (this.eeg)
                                      {
                                              this.ReportAffectedRow(d);
                                      }
                                      // The date column is rewritten with runs of spaces reduced
                                      // to one space.
                                      if (!hE.nu(d.nZ("date")))
                                      {
                                              string value = this.CollapseSpaces(d.nZ("date"));
                                              d.ql("date", value);
                                      }
                              }
                      }
                      this.f.fq();
              }
              /// <summary>
              /// Appends each character to a KKX unless it is a space and the last appended
              /// character, read at kKX.k() - 1, is also a space, so "a   b" becomes "a b".
              /// </summary>
              private string CollapseSpaces(string d)
              {
                      char[] array = d.ToCharArray();
                      KKX kKX = new KKX();
                      for (int i = 0; i < array.Length; i++)
                      {
                              if (array[i] != ' ' || kKX.t(kKX.k() - 1) != ' ')
                              {
                                      kKX.xx(array[i]);
                              }
                      }
                      return kKX.ToString();
              }
              private void ReportAffectedRow(KDR d)
              {
                      KDR kDR = this.f.fG();
                      if (!d.fK())
                      {
                              kDR.xO(true);
                      }
                      hE.qO(this.f.fb(), kDR, false);
                      this.f.fb().xS("*");
                      this.f.Gv("@affectedrows", "1");
                      this.f.fq();
                      hE.qO(kDR, this.f.fb(), false);
              }
              private string QueryIds(btm d)
              {
                      // Closing brackets in the table name are doubled so the name stays inside
                      // the bracketed identifier: "a]b" becomes "[a]]b]"; a null name gives "[]".
                      string text = "SELECT Id FROM [" + (d.r() ?? "").Replace("]", "]]") + "]";
                      bVb statement = bVb.Wm(text);
                      // The original criteria from d.li() are copied onto the parsed statement so
                      // the Id query matches the same messages.
                      statement.N().WS(d.li());
                      try
                      {
                              bto query = bto.F();
                              query.s().w(true);
                              return query.io(statement.N());
                      }
                      catch (System.Exception e)
                      {
                              // Any exception from running the Id query is rethrown as an FX with
                              // "500" and the text hE.gx gives for it.
                              throw new FX("500", hE.gx(e));
                      }
              }
              /// <summary>
              /// Chooses the IMAP operation from the action. Insert and p.w() are checked before
              /// Update, so any non-Select p.w() statement goes to PrepareMessage. A Delete needs
              /// an Id in the criteria, and an unmatched action leaves R unchanged.
              /// </summary>
              private void PrepareImap(KDR d)
              {
                      if (this.P == bun.Select)
                      {
                              this.PrepareImapSelect(d);
                      }
                      else
                      {
                              if (this.P == bun.Insert || this.p.w())
                              {
                                      this.PrepareMessage(d);
                              }
                              else
                              {
                                      if (this.P == bun.Update)
                                      {
                                              this.PrepareUpdate(d);
                                      }
                                      else
                                      {
                                              if (this.P == bun.Delete)
                                              {
                                                      if (hE.nu(uo.I(this.p.N().li(), "Id")))
                                                      {
                                                              throw KRt.N("MailMessages", "You must specify the Id of the mail item to delete.", new object[0]);
                                                      }
                                                      this.R = "imapDelete";
                                              }
                                      }
                              }
                      }
              }
              /// <summary>
              /// Accepts exactly one of Labels, Flags or Mailbox in the set list: any two of them
              /// together throw. Labels work only when SetOptions marked the service as gmail;
              /// Flags replace the flags as given; Mailbox moves messages.
              /// </summary>
              private void PrepareUpdate(KDR d)
              {
                      string labels = uo.KN(this.p.N().lf(), "Labels");
                      string text = uo.KN(this.p.N().lf(), "Flags");
                      if (!hE.nu(labels) && !hE.nu(text) || !hE.nu(uo.KN(this.p.N().lf(), "Mailbox")) && !hE.nu(labels) || !hE.nu(uo.KN(this.p.N().lf(), "Mailbox")) && !hE.nu(text))
                      {
                              throw KRt.N("MailMessages", "You cannot update multiple Labels, Flags, or Mailboxes at the same time.", new object[0]);
                      }
                      if (!hE.nu(labels))
                      {
                              if (!hE.RW(d.nZ("isgmailspecial"), false))
                              {
                                      throw KRt.N("MailMessages", "This feature is limited to use with Google only.", new object[0]);
                              }
                              d.ql("operationType", "replace");
                              KKX kKX = new KKX();
                              // Each piece from hE.iV on "," is appended with a space before every
                              // piece except the first, giving the labels as one space-separated
                              // string.
                              string text2 = uo.KN(this.p.N().lf(), "labels");
                              string[] array = hE.iV(text2, ",");
                              for (int i = 0; i < array.Length; i++)
                              {
                                      kKX.xx(((kKX.k() == 0) ? "" : " ") + array[i]);
                              }
                              d.ql("labels", kKX.ToString());
                              this.R = "imapSetLabels";
                      }
                      else
                      {
                              if (!hE.nu(text))
                              {
                                      d.ql("operationType", "replace");
                                      d.ql("flags", text);
                                      this.R = "imapSetFlags";
                              }
                              else
                              {
                                      if (!hE.nu(uo.KN(this.p.N().lf(), "Mailbox")))
                                      {
                                              // A move takes its destination from the new Mailbox
                                              // value and its source from the Table value in j;
                                              // both names are then replaced by the FullTableName
                                              // that uo.o resolves.
                                              this.R = "imapMoveEmails";
                                              d.ql("destination", uo.KN(this.p.N().lf(), "Mailbox"));
                                              d.ql("Mailbox", d.nZ("Table"));
                                              if (hE.nu(d.nZ("Mailbox")) || hE.nu(d.nZ("Id")))
                                              {
                                                      throw KRt.N("MailMessages", "You must specify both the the Message Id of the message you want to move.", new object[0]);
                                              }
                                              d.ql("destination", uo.o(this.f, d.nZ("destination"), true).Wn("other:FullTableName"));
                                              d.ql("Mailbox", uo.o(this.f, d.nZ("Mailbox"), true).Wn("other:FullTableName"));
                                      }
                                      else
                                      {
                                              // When none of the three columns is set, every path
                                              // throws: a set column missing from N is named in
                                              // the error, otherwise the update is refused as a
                                              // whole.
                                              using (bta<btz> columns = this.p.N().lf().J())
                                              {
                                                      while (columns.MoveNext())
                                                      {
                                                              btz current = columns.Current;
                                                              if (this.N.N(current.F(), current.F()) == -1)
                                                              {
                                                                      throw KRt.N("MailMessages", "The column [{0}] does not exist.", new object[]
													{
														current.F()
													});
                                                              }
                                                      }
                                              }
                                              throw KRt.N("MailMessages", "You cannot update this column.", new object[0]);
                                      }
                              }
                      }
              }
              /// <summary>
              /// Reads the named column from the statement's set list, combined through hE.Rx with
              /// the same name's value in j.
              /// </summary>
              private string GetValue(string d)
              {
                      return hE.Rx(uo.KN(this.p.N().lf(), d), this.j.nZ(d));
              }
              /// <summary>
              /// Checks and copies the fields of a message to send or store. At least one of To, cc
              /// or bcc is needed even when storing, plus a Subject or a Mailbox, plus a
              /// MessageBody. From falls back to the connection User.
              /// </summary>
              private void PrepareMessage(KDR d)
              {
                      string text = this.GetValue("From");
                      string text2 = this.GetValue("To");
                      string a = this.GetValue("cc");
                      string a2 = this.GetValue("bcc");
                      string text3 = this.GetValue("Subject");
                      string text4 = this.GetValue("Mailbox");
                      string text5 = this.GetValue("MessageBody");
                      d.ql("Attachment", hE.Rx(this.GetValue("Attachments"), d.nZ("Attachment")));
                      d.ql("AttachmentData", hE.Rx(this.GetValue("AttachmentData"), d.nZ("AttachmentData")));
                      bool flag = hE.RW(this.GetValue("IsHTML"), false);
                      bool hasRecipient = !hE.nu(text2) || !hE.nu(a) || !hE.nu(a2);
                      if (!hasRecipient || (hE.nu(text3) && hE.nu(text4)))
                      {
                              throw KRt.N("MailMessages", "To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.", new object[0]);
                      }
                      if (hE.nu(text5))
                      {
                              throw KRt.N("MailMessages", "You must specify a MessageBody.", new object[0]);
                      }
                      if (hE.nu(text))
                      {
                              d.ql("From", this.l.Om("User"));
                      }
                      else
                      {
                              d.ql("From", text);
                      }
                      d.ql("To", hE.yn(text2, ";", ","));
                      d.ql("cc", hE.yn(a, ";", ","));
                      d.ql("bcc", hE.yn(a2, ";", ","));
                      // The body goes under "html" or "text" depending on how the IsHTML value
                      // reads through hE.RW.
                      string name = flag ? "html" : "text";
                      d.ql(name, text5);
                      // A recipient with a Subject, or any POP request, uses the KRz executor; on
                      // IMAP, a Mailbox without a Subject becomes "imapPut". Example: IMAP insert
                      // with To and Mailbox but no Subject gives imapPut.
                      if ((hasRecipient && !hE.nu(text3)) || !base.Q)
                      {
                              this.edt = new KRz();
                      }
                      else
                      {
                              if (!hE.nu(text4))
                              {
                                      this.R = "imapPut";
                              }
                      }
                      d.ql("subject", text3);
                      this.g(d, new string[]
		{
			"attachment"
		}, new string[]
		{
			"Attachment"
		});
                      this.g(d, new string[]
		{
			"attachmentData"
		}, new string[]
		{
			"AttachmentData"
		});
                      // When AttachmentData has values, it must have as many as Attachment: two
                      // attachments with one data item throw, two attachments with no data pass.
                      if (d.xR("Attachment") != d.xR("AttachmentData") && d.xR("AttachmentData") > 0)
                      {
                              throw KRt.N("MailMessages", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.", new object[0]);
                      }
              }
              /// <summary>
              /// With eeh set, the statement is turned into a mailbox query: Id is the table name,
              /// base.Q is cleared and the KRc executor is used. Otherwise a search runs when y.t()
              /// or SearchCriteria is given, and a full listing runs when neither is.
              /// </summary>
              private void PrepareImapSelect(KDR d)
              {
                      if (!this.eeh)
                      {
                              if (!hE.nu(this.y.t()) || !hE.nu(d.nZ("SearchCriteria")))
                              {
                                      string text = this.y.t();
                                      // A y.t() value where hE.nu does not match and hE.yP(text,
                                      // ",", false) is false switches Y on, the case that mi's
                                      // placeholder texts refer to.
                                      if (!this.Y)
                                      {
                                              this.Y = (!hE.nu(text) && !hE.yP(text, ",", false));
                                      }
                                      if (this.Y)
                                      {
                                              d.ql("IncludeMessage", "TRUE");
                                      }
                                      d.ql("messagestolist", text);
                                      this.R = "imapSearch";
                              }
                              else
                              {
                                      this.R = "imapListMessages";
                              }
                      }
                      else
                      {
                              d.ql("Id", this.eee);
                              this.R = "emailadoMailboxes";
                              base.Q = false;
                              this.edt = new KRc();
                      }
              }
              /// <summary>
              /// Select lists messages, and the single-Id case limits the listing to one item
              /// starting at that Id with its content. Delete needs an Id, Insert and p.w() go to
              /// PrepareMessage, and Update throws. Delete is checked before p.w() here, unlike on
              /// the IMAP path.
              /// </summary>
              private void PreparePop(KDR d)
              {
                      if (this.P == bun.Select)
                      {
                              string text = this.y.t();
                              if (!hE.nu(text) && !hE.yP(text, ",", false))
                              {
                                      d.ql("startid", text);
                                      d.ql("maxitems", "1");
                                      d.ql("IncludeMessage", "TRUE");
                                      this.Y = true;
                              }
                              this.R = "popListMessages";
                      }
                      else
                      {
                              if (this.P == bun.Delete)
                              {
                                      string text2 = uo.I(this.p.N().li(), "Id");
                                      if (hE.nu(text2))
                                      {
                                              throw KoL.F("MailMessages", "You must specify the Id of the mail item to delete.", new object[0]);
                                      }
                                      this.R = "popDelete";
                              }
                              else
                              {
                                      if (this.P == bun.Insert || this.p.w())
                                      {
                                              this.PrepareMessage(d);
                                      }
                                      else
                                      {
                                              throw KoL.F("MailMessages", "Action not supported. You must execute SELECT, INSERT, or DELETE.", new object[0]);
                                      }
                              }
                      }
              }
              /// <summary>
              /// Splits each column n[i]: every value is split on ';', each piece is trimmed and
              /// written under e[i] at a running index shared by all values. Example: values
              /// "a.txt; b.txt" and "c.txt" give indices 0, 1 and 2. PartFilenames pieces lose
              /// their double quotes.
              /// </summary>
              protected internal void g(KDR d, string[] e, string[] n)
              {
                      for (int i = 0; i < e.Length; i++)
                      {
                              int num = d.xR(n[i]);
                              int num2 = 0;
                              for (int j = 0; j < num; j++)
                              {
                                      string[] array = d.qW(n[i], j).Split(new char[]
				{
					';'
				});
                                      for (int k = 0; k < array.Length; k++)
                                      {
                                              string text = array[k].Trim();
                                              if (n[i].Equals("PartFilenames"))
                                              {
                                                      d.Of(e[i], hE.yn(text, "\"", ""), num2);
                                              }
                                              else
                                              {
                                                      d.Of(e[i], text, num2);
                                              }
                                              num2++;
                                      }
                              }
                      }
              }
              /// <summary>
              /// Inverse of g: the values of key e[i] are joined with "; " into column n[i], and
              /// PartFilenames values are wrapped in quotes; ["a","b"] gives "\"a\"; \"b\"". Keys
              /// with no values leave n[i] untouched.
              /// </summary>
              protected internal void w(KDR d, string[] e, string[] n)
              {
                      for (int i = 0; i < e.Length; i++)
                      {
                              int num = d.xR(e[i]);
                              string text = "";
                              if (num > 0)
                              {
                                      for (int j = 0; j < num; j++)
                                      {
                                              if (text.Length > 0)
                                              {
                                                      text += "; ";
                                              }
                                              if (n[i].Equals("PartFilenames"))
                                              {
                                                      text += "\"" + d.qW(e[i], j) + "\"";
                                              }
                                              else
                                              {
                                                      text += d.qW(e[i], j);
                                              }
                                      }
                                      d.ql(n[i], text);
                              }
                      }
              }
		/// <summary>
		/// Outside p.w() statements, the table name and any destination in j are replaced by the
		/// FullTableName that uo.o resolves for them.
		/// </summary>
		protected internal void J()
		{
			if (this.p.w())
			{
				return;
			}
			yDo yDo = uo.o(this.f, this.eee, true);
			string value = yDo.Wn("other:FullTableName");
			this.j.ql("mailbox", value);
			string text = this.j.nZ("destination");
			if (!hE.nu(text))
			{
				yDo yDo2 = uo.o(this.f, text, true);
				string value2 = yDo2.Wn("other:FullTableName");
				this.j.ql("destination", value2);
			}
		}

        /// <summary>
        /// Fills the two aligned arrays; both hold eight names and must keep the same order, since
        /// g and w pair them by index.
        /// </summary>
        static KRa()
	{
		KRa.eed = new string[]
		{
			"attachment",
			"AttachmentData",
			"InlineImage",
			"InlineImageData",
			"part:contenttype",
			"part:filename",
			"part:id",
			"part:size"
		};
		KRa.a = new string[]
		{
			"Attachments",
			"AttachmentData",
			"InlineImage",
			"InlineImageData",
			"PartContentTypes",
			"PartFilenames",
			"PartIds",
			"PartSizes"
		};
	}
      }
}
