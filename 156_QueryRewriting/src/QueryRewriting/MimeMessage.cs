using System;
using System.Text;
using System.Net.Sockets;
using System.Globalization;

namespace QueryRewriting
{
#region ClassMimeMessage

  /// <summary>
  ///   Represents an AS2 message.
  /// </summary>
  internal sealed class MimeMessage : Asn1Base
  {
    /// <summary>
    /// Filled only when a message/disposition-notification part is found; otherwise stays empty, so
    /// the header lookups below see no headers.
    /// </summary>
    string mdnText = "";
    string textBody = "";
    string receivedMic = "";
    string originalMessageId = "";
    string rawMessage = "";
    byte[] rawBytes = Argon2Constants.E;
    string tag = "";
    bool isSigned = false;
    string protocol = "";
    ObjectList2 headers = new ObjectList2();
    int partIndex = 0;

    #region Constructors

    /// <summary>
    ///   Constructor; does not initialize any properties.
    /// </summary>
    public MimeMessage()
    {
    }

    /// <summary>
    ///   Constructor; initializes properties.
    /// </summary>
    ///
    /// <param name="text">
    ///
    ///   MIME Header and Body of AS2 message, as text.
    ///
    /// </param>
    ///
    /// <param name="data">
    ///
    ///   MIME Header and Body of AS2 message, as a byte array.
    ///
    /// </param>
    public MimeMessage(string text, byte[] data) : this(text, data, true) {}

    /// <summary>
    ///   Constructor; initializes properties.
    /// </summary>
    ///
    /// <param name="text">
    ///
    ///   MIME Header and Body of AS2 message, as text.
    ///
    /// </param>
    ///
    /// <param name="data">
    ///
    ///   MIME Header and Body of AS2 message, as a byte array.
    ///
    /// </param>
    ///
    /// <param name="decode">
    ///
    ///   Whether the content encoding of the package body still has to be
    ///   decoded; false if that has already been done.
    ///
    /// </param>
    internal MimeMessage(string text, byte[] data, bool decode)
    {
      // If the content encoding hasn't been decoded already...
      if (decode && !StringHelper2.Ha(text))
      {
        ObjectList2 headerList;
        HeaderEntry entry;

        headerList = new ObjectList2();
        HeaderParser.p(headerList, text);

        entry = HeaderParser.b(headerList, "Content-Encoding");

        // Try to decode the body; if we get a new body, set the new
        // package body from the new body.
        if (entry != null)
        {
          CmsAttributeSet decoded = new CmsAttributeSet();

          // Only when decoding succeeds are the body, Content-Encoding and Content-Length
          // replaced; on failure the original text and bytes are kept unchanged.
          if (ContentDecoder.p(data, entry.p(), decoded))
          {
            data = decoded.N();

            // The Content-Encoding header is removed after decoding so the rebuilt text no longer
            // claims an encoding the body no longer has.
            headerList.dPw(entry);

            entry = HeaderParser.b(headerList, "Content-Length");

            // Content-Length is rewritten to the decoded size, e.g. 1200 compressed bytes decoding
            // to 4800 gives "4800"; it is left absent if it was absent.
            if (entry != null)
              entry.p("" + data.Length);

            text = HeaderParser.k(headerList);
          }
        }
      }

      rawMessage = text;
      rawBytes = data;

      MultipartBody multipart = new MultipartBody(null, new object());

      multipart.Ge(rawMessage);
      multipart.GH(rawBytes);
      multipart.Y();

      // From here on rawMessage holds the header text as rebuilt by the multipart parser, not the
      // text passed in.
      rawMessage = multipart.Bc();
      headers.Clear();
      headers.AddRange(multipart.Bk());

      // Lower-cased with the invariant culture so the match does not depend on the current
      // locale's case rules.
      isSigned = (rawMessage.ToLower(CultureInfo.InvariantCulture).IndexOf(
        "multipart/signed", StringComparison.Ordinal) != -1);

      if (isSigned)
      {
        // This message is actually MULTIPART/SIGNED.  Get the
        // body "protocol" from the message's Content-Type.

        protocol = "";

        ObjectList2 headerList = new ObjectList2();
        HeaderParser.p(headerList, rawMessage);

        string contentType = CmsSigner.E(headerList, "Content-Type");
        // Keeps only what follows the first ';', the parameter list; with no ';' IndexOf gives -1,
        // so the start is 0 and the whole value is kept.
        contentType = StringHelper2.Gb(
          contentType, contentType.IndexOf(";", StringComparison.Ordinal) + 1);

        ObjectList2 parameters = SoapNode.t(contentType);

        for (int i = 0; i < parameters.Count; i++)
        {
          SoapNode parameter = (SoapNode)parameters[i];

          // When several "protocol" parameters are present, the last one wins.
          if (parameter.D("protocol"))
            protocol = parameter.I();
        }

        // Get the content of the main message.

        multipart.W(0);

        // The first part of a signed message is the signed content; the multipart is re-parsed on
        // that part so the loops below see its parts, not the signature.
        MultipartPart firstPart = multipart.GD(0);
        multipart.Ge(firstPart.W());
        multipart.GH(firstPart.Z());
        multipart.Y();
      }

      // Get the first text body part of the multipart explicit message
      // (if it's a multipart explicit message).

      for (int i = 0; i < multipart.BE().Count; i++)
        multipart.W(i);

      // Only the first part whose content type starts with "text/" is taken; later text parts are
      // ignored.
      for (int i = 0; i < multipart.BE().Count; i++)
        if (multipart.GD(i).N().ToLower(CultureInfo.InvariantCulture).
          StartsWith("text/", StringComparison.Ordinal))
        {
          textBody = StringHelper2.Uz(multipart.GD(i).Z());
          break;
        }

      for (int i = 0; i < multipart.BE().Count; i++)
        if (
          multipart.GD(i).N().ToLower(CultureInfo.InvariantCulture).Equals(
            "message/disposition-notification"))
        {
          mdnText = StringHelper2.Uz(multipart.GD(i).Z());
          break;
        }

      // Get the MIC being reported on.

      ObjectList2 mdnHeaders = new ObjectList2();
      HeaderParser.p(mdnHeaders, mdnText);

      this.receivedMic = CmsSigner.E(mdnHeaders, "Received-Content-MIC");

      string messageId = CmsSigner.E(mdnHeaders, "Original-Message-ID");

      // Strips surrounding angle brackets, so "<abc@host>" becomes "abc@host".
      int start = 0;
      int end = messageId.Length;

      if (messageId.StartsWith("<", StringComparison.Ordinal))
        start++;

      // The end is trimmed only when the id starts with '<'; the trailing character is not
      // checked, so it is dropped whatever it is.
      if (messageId.StartsWith("<", StringComparison.Ordinal))
        end--;

      originalMessageId = StringHelper2.Cg(messageId, start, end);
    }

    /// <summary>
    /// Takes already-split parts; only the header list is parsed, so isSigned, protocol and
    /// originalMessageId keep their defaults.
    /// </summary>
    public MimeMessage(string text, byte[] data, string mdn, string actualText, string mic)
    {
      rawMessage = text;
      rawBytes = data;
      mdnText = mdn;
      textBody = actualText;
      this.receivedMic = mic;

      ParseHeaders();
    }

    #endregion

    #region Public Methods

    /// <summary>
    ///   RawMessageAsString.
    /// </summary>
    public string GetContentType() { return rawMessage; }

    /// <summary>
    ///   RawMessageAsString.
    /// </summary>
    public void SetContentType(string value) { rawMessage = value; }

    /// <summary>
    ///   RawMessageAsByteArray.
    /// </summary>
    public byte[] GetContent() { return rawBytes; }

    /// <summary>
    ///   RawMessageAsByteArray.
    /// </summary>
    public void SetContent(byte[] value) { rawBytes = value; }

    /// <summary>
    ///   MDNAsString.
    /// </summary>
    public string GetDispositionBody() { return mdnText; }

    /// <summary>
    ///   ActualMessageTextAsString.
    /// </summary>
    public string GetTextBody() { return textBody; }

    /// <summary>
    ///   OriginalMessageID.
    /// </summary>
    public string GetOriginalMessageId() { return originalMessageId; }

    /// <summary>
    ///   MIC.
    /// </summary>
    public string GetReceivedMic() { return receivedMic; }

    /// <summary>
    ///   IsMultipartSigned.
    /// </summary>
    public bool IsSigned() { return isSigned; }

    /// <summary>
    ///   Protocol.
    /// </summary>
    public string GetSignatureProtocol() { return protocol; }

    /// <summary>
    ///   SenderAS2ID.
    /// </summary>
    public void SetTag(string value) { tag = value; }

    /// <summary>
    ///   SenderAS2ID.
    /// </summary>
    public string GetTag() { return tag; }

    /// <summary>
    ///   Count.
    /// </summary>
    public int GetPartCount() { return headers.Count; }

    /// <summary>
    ///   Index.
    /// </summary>
    public int GetCurrentPartIndex() { return partIndex; }

    /// <summary>
    ///   Index.
    /// </summary>
    public void SetCurrentPartIndex(int value) { partIndex = value; }

    /// <summary>
    ///   ContentType.
    /// </summary>
    public string GetCurrentPartContent()
    {
      // An index outside 0..Count-1 gives an empty string rather than an exception.
      return partIndex < 0 || partIndex >= headers.Count ?
        "" : ((HeaderEntry)headers[partIndex]).R();
    }

    /// <summary>
    ///   Filename.
    /// </summary>
    public string GetCurrentPartBody()
    {
      return partIndex < 0 || partIndex >= headers.Count ?
        "" : ((HeaderEntry)headers[partIndex]).p();
    }

    #endregion

    #region Private (Helper) Methods

    void ParseHeaders()
    {
      headers.Clear();

      // An empty message leaves the header list empty instead of parsing it.
      if (StringHelper2.Ha(rawMessage))
        return;

      HeaderParser.p(headers, rawMessage);
    }

    #endregion
  }

#endregion
}
