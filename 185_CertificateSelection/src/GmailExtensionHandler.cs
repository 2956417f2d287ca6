/*
 * Adds Gmail-specific IMAP handling on top of GmailSessionBase. Each event it overrides is handled
 * by the base class first and then relayed unchanged to the owner, when the owner implements
 * IGmailEventSink. It keeps the Gmail message id, thread id and labels from the latest full fetch,
 * and it adds Gmail search keys built from a GmailFilterState to search text. Label operations
 * pass X-GM-LABELS and the stored labels to inherited calls for the duration of the call.
 * CheckGmailCapability collects literal data during a CAPABILITY exchange and aborts when
 * X-GM-EXT-1 is absent.
 */
using System;

namespace CertificateSelection
{
    internal sealed class GmailExtensionHandler : GmailSessionBase, IGmailEventSink, IImapExtensionHandler
    {
	  /// <summary>
	  /// Starts true and is read or set through the CheckGmailExtensions option; when false,
	  /// CheckGmailCapability skips the capability test.
	  /// </summary>
	  private bool checkGmailExtensions;
	  /// <summary>
	  /// True only around the CAPABILITY call, so AppendLiteralData copies data into capabilityText
	  /// only in that window.
	  /// </summary>
	  private bool capturingCapability;
	  /// <summary>
	  /// Supplies the raw, message id, thread id and label terms that BuildGmailSearchArgs appends.
	  /// </summary>
	  private GmailFilterState filter = new GmailFilterState();
	  /// <summary>
	  /// Written by ForwardFullFetch, SetLabels and StoreLabels, and read by ApplyLabelOperation,
	  /// so label operations act on whichever of these wrote last.
	  /// </summary>
	  private TextAccumulator labels = new TextAccumulator();
	  private TextAccumulator messageId = new TextAccumulator();
	  private TextAccumulator threadId = new TextAccumulator();
	  private TextAccumulator capabilityText = new TextAccumulator();
	  /// <summary>
	  /// Stays null when the owner does not implement IGmailEventSink, and then every Forward
	  /// method stops after the base handling.
	  /// </summary>
	  private IGmailEventSink gmailSink = null;

	  public GmailExtensionHandler(object owner, object context) : base(owner, context)
	  {
		// The owner becomes the relay target only when it implements IGmailEventSink.
		bool check = !(owner is IGmailEventSink);
            if (!check)
            {
                this.gmailSink = (IGmailEventSink)owner;
            }
		Bg("(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)");
		checkGmailExtensions = true;
	  }
	  /// <summary>
	  /// The base gets the three values plus a null fourth argument, and then the sink gets the
	  /// original three. Every Forward method here keeps the same order: base first, then sink.
	  /// </summary>
	  public void ForwardFetchAttributes(string item, int number, string value)
	  {
		base.b(item, number, value, null);
            bool check = this.gmailSink != null;
            if (check)
            {
                this.gmailSink.ForwardFetchAttributes(item, number, value);
            }
	  }
	  public void ForwardSizedFetch(int sequence, long size, int part, string data)
	  {
		// The base receives the size cast to int and no part number, while the sink gets the full
		// long size and the part.
		base.O(sequence, (int) size, data);
            bool check = this.gmailSink != null;
            if (check)
            {
                this.gmailSink.ForwardSizedFetch(sequence, size, part, data);
            }
	  }
	  public override void ForwardTextResponse(string code, string text)
	  {
		base.ForwardTextResponse(code, text);
            bool check = this.gmailSink != null;
            if (check)
            {
                this.gmailSink.ForwardTextResponse(code, text);
            }
	  }
	  public void ForwardStoreResponse(string item, string name, string value)
	  {
		V(item, name, value);
            bool check = this.gmailSink != null;
            if (check)
            {
                this.gmailSink.ForwardStoreResponse(item, name, value);
            }
	  }
	  public override void ForwardFlagsResponse(string item, string name, string value)
	  {
		base.ForwardFlagsResponse(item, name, value);
            bool check = this.gmailSink != null;
            if (check)
            {
                this.gmailSink.ForwardFlagsResponse(item, name, value);
            }
	  }
	  public override void ForwardEnvelope(string id, long size, string date, string subject, string sender, string recipients, string copies, string replyTo, string inReplyTo)
	  {
		base.ForwardEnvelope(id, size, date, subject, sender, recipients, copies, replyTo, inReplyTo);
            bool check = this.gmailSink != null;
            if (check)
            {
                this.gmailSink.ForwardEnvelope(id, size, date, subject, sender, recipients, copies, replyTo, inReplyTo);
            }
	  }
	  public override void AppendLiteralData(int length, string data)
	  {
		// During a capability check each chunk is stored followed by CRLF, so separate chunks stay
		// on separate lines for the X-GM-EXT-1 search; the data still reaches the base and the
		// sink.
		bool check = !capturingCapability;
            if (!check)
            {
                capabilityText.G(data);
                capabilityText.G("\r\n");
            }
		base.AppendLiteralData(length, data);
            check = this.gmailSink != null;
            if (check)
            {
                this.gmailSink.AppendLiteralData(length, data);
            }
	  }
	  public override void ForwardExpunge(int number)
	  {
		base.ForwardExpunge(number);
            bool check = this.gmailSink != null;
            if (check)
            {
                this.gmailSink.ForwardExpunge(number);
            }
	  }
	  public override void ForwardRecent(int count)
	  {
		base.ForwardRecent(count);
            bool check = this.gmailSink != null;
            if (check)
            {
                this.gmailSink.ForwardRecent(count);
            }
	  }
	  public override void ForwardStatusResponse(int code, string text)
	  {
		base.ForwardStatusResponse(code, text);
            bool check = this.gmailSink != null;
            if (check)
            {
                this.gmailSink.ForwardStatusResponse(code, text);
            }
	  }
	  /// <summary>
	  /// Returns the search text unchanged when all four filters are empty. Otherwise it appends
	  /// each non-empty term in the order raw, message id, thread id, labels, adding one space only
	  /// when the text is non-empty and does not already end in a space. For example, "UNSEEN" with
	  /// message id filter "123" and thread id filter "456" gives "UNSEEN X-GM-MSGID 123 X-GM-THRID
	  /// 456", and an empty search with only message id "123" gives "X-GM-MSGID 123".
	  /// </summary>
	  protected internal override string BuildGmailSearchArgs(string search)
	  {
		string labelList, result;
            bool skip = filter.GetRawFilter().Length <= 0 && (filter.GetMsgIdFilter().Length <= 0 && (filter.GetThreadIdFilter().Length <= 0 && (!(filter.GetLabelsFilter().Length > 0))));
		if (!skip)
		{
			// For example, the raw filter has:attachment "q" becomes X-GM-RAW "has:attachment
			// \"q\"".
			skip = filter.GetRawFilter().Length <= 0;
                if (!skip)
                {
                    skip = search.Length <= 0 || search.EndsWith(" ");
				if (!skip)
				{
					search += " ";
				}
				// The raw filter is wrapped in quotes; backslashes and quotes within it are escaped
				// and line breaks become spaces.
				search += "X-GM-RAW \"" + filter.GetRawFilter().Replace("\\", "\\\\").Replace("\"", "\\\"")
					.Replace("\r", " ").Replace("\n", " ") + "\"";
                }
			skip = filter.GetMsgIdFilter().Length <= 0;
			if (!skip)
			{
				skip = search.Length <= 0 || search.EndsWith(" ");
				if (!skip)
				{
					search += " ";
				}
				search += "X-GM-MSGID " + filter.GetMsgIdFilter();
			}
			skip = filter.GetThreadIdFilter().Length <= 0;
			if (!skip)
			{
				skip = search.Length <= 0 || search.EndsWith(" ");
				if (!skip)
				{
					search += " ";
				}
				search += "X-GM-THRID " + filter.GetThreadIdFilter();
			}
			// A leading "(" and a trailing ")" on the label filter each trigger a StringHelper
			// call before the length test. The text that results decides whether an X-GM-LABELS
			// term is added, and it is appended without quoting or escaping.
			labelList = filter.GetLabelsFilter();
			skip = !labelList.StartsWith("(");
			if (!skip)
			{
				labelList = StringHelper.hu(labelList, 1);
			}
			skip = !labelList.EndsWith(")");
			if (!skip)
			{
				labelList = StringHelper.e(labelList, 0, labelList.Length - 1);
			}
			skip = labelList.Length <= 0;
			if (!skip)
			{
				skip = search.Length <= 0 || search.EndsWith(" ");
				if (!skip)
				{
					search += " ";
				}
				search += "X-GM-LABELS " + labelList;
			}
            }
            result = search;
		return result;
	  }
	  public void SendRawCommand(string command)
	  {
		k(command);
	  }
	  public string GetLabels()
	  {
		string value = this.labels.G();
		return value;
	  }
	  public void SetLabels(string value)
	  {
		this.labels.t(value);
	  }
	  public string GetMessageId()
	  {
		string value = messageId.G();
		return value;
	  }
	  public void SetMessageId(string value)
	  {
		messageId.t(value);
	  }
	  public string GetThreadId()
	  {
		string value = threadId.G();
		return value;
	  }
	  public void SetThreadId(string value)
	  {
		threadId.t(value);
	  }
	  /// <summary>
	  /// The Gmail values are stored before base handling and relaying, so GetMessageId,
	  /// GetThreadId and GetLabels already return this fetch's values when the base and the sink
	  /// run.
	  /// </summary>
	  public override void ForwardFullFetch(string id, string flags, string internalDate, string envelope, string structure, long size, string gmailMessageId, string gmailThreadId, string gmailLabels)
	  {
		SetMessageId(gmailMessageId);
		SetThreadId(gmailThreadId);
		SetLabels(gmailLabels);
		base.ForwardFullFetch(id, flags, internalDate, envelope, structure, size, gmailMessageId, gmailThreadId, gmailLabels);
            bool check = this.gmailSink != null;
            if (check)
            {
                this.gmailSink.ForwardFullFetch(id, flags, internalDate, envelope, structure, size, gmailMessageId, gmailThreadId, gmailLabels);
            }
	  }
	  /// <summary>
	  /// Throws ImapException 630 when the inherited check on the text returns zero. Otherwise the
	  /// text replaces the stored labels and operation 1 runs with it.
	  /// </summary>
	  public void StoreLabels(string labelsText)
	  {
		bool check = !(((ImapSessionCore)this).R(labelsText) == 0);
            if (!check)
            {
                throw new ImapException(630, "Labels should not be empty.");
            }
		this.labels.t(labelsText);
		this.ApplyLabelOperation(1);
	  }
	  /// <summary>
	  /// Runs operation 0 with whatever labels are currently stored; unlike StoreLabels, it makes
	  /// no check on them.
	  /// </summary>
	  public void ClearLabelFlags()
	  {
		this.ApplyLabelOperation(0);
	  }
	  /// <summary>
	  /// Runs operation 2; like ClearLabelFlags, it makes no check on the stored labels.
	  /// </summary>
	  public void AddLabelFlags()
	  {
		this.ApplyLabelOperation(2);
	  }
	  /// <summary>
	  /// When checkGmailExtensions is false, only the first inherited call runs. Otherwise the
	  /// capture flag is held across the CAPABILITY call, and if X-GM-EXT-1 is missing from the
	  /// collected text an inherited call runs before ImapException 635 is thrown.
	  /// </summary>
	  public void CheckGmailCapability()
	  {
		q();
            bool check = !checkGmailExtensions;
            if (!check)
            {
                capturingCapability = true;
                capabilityText.M();
                base.S("CAPABILITY");
                capturingCapability = false;
                check = HasGmailExtension(capabilityText.G());
                if (!check)
                {
                    base.y();
                    throw new ImapException(635, "Gmail extensions are not supported: Connection aborted.");
                }
            }
	  }
	  /// <summary>
	  /// For CheckGmailExtensions, the option's p() result picks between returning the flag as
	  /// "True" or "False" and assigning it from H(). For Idle, one branch returns cX() as text and
	  /// the other returns an empty string without setting anything. Any other name falls through
	  /// to the base.
	  /// </summary>
	  protected internal override string ReadGmailOption(ImapOptionContext option)
	  {
		string value = "";
		bool check = !option.o("CheckGmailExtensions");
		if (!check)
		{
			check = !option.p();
                if (!check)
                {
                    value = Convert.ToString(checkGmailExtensions);
                }
                else
                {
                    checkGmailExtensions = option.H();
                }
		}
		else
		{
			check = !option.o("Idle");
                if (!check)
                {
                    check = !option.p();
                    if (!check)
                    {
                        value = Convert.ToString(this.cX());
                    }
                    else
                    {
                        value = "";
                    }
                }
                else
                {
                    value = base.ReadGmailOption(option);
                }
            }
		return value;
	  }
	  /// <summary>
	  /// Operations 0, 1 and 2 each map to a different inherited call, and any other value does
	  /// nothing. The X-GM-LABELS name and a copy of the stored labels go to two inherited calls
	  /// first. The finally block passes empty strings to the same two calls whether or not the
	  /// operation throws.
	  /// </summary>
	  private void ApplyLabelOperation(int operation)
	  {
		TextAccumulator buffer = new TextAccumulator();
		base.l("X-GM-LABELS");
		buffer.G(this.labels.G());
		q(buffer.G());
		try
		{
			bool check = !(operation == 0);
                if (!check)
                {
                    qc();
                }
                else
                {
                    check = !(operation == 1);
                    if (!check)
                    {
                        u(qs());
                    }
                    else
                    {
                        check = !(operation == 2);
                        if (!check)
                        {
                            qG();
                        }
                    }
                }
		}
		finally
		{
			base.l("");
			q("");
		}
	  }
	  /// <summary>
	  /// String.Contains is an ordinal, case-sensitive substring test, so the token counts wherever
	  /// it appears in the captured text.
	  /// </summary>
	  private bool HasGmailExtension(string capabilities)
	  {
		bool result = capabilities.Contains("X-GM-EXT-1");
		return result;
	  }
    }
}
