/*
 * Builds a MIME message from a plaintext part, an HTML part, embedded images, linked files and
 * attachments, writing it either to a temporary file or to memory. HTML source comes from a
 * string, a stream or a file and passes through ParseSource. ParseSource either copies the
 * characters straight into the HTML buffer or feeds them to a MarkupParser. The tag, text and
 * entity handlers below then fill the plaintext and HTML buffers side by side, register local
 * images and links, and rewrite their references to cid: URLs. StartSend calls RunAction(1), which
 * re-parses pending source, lays out the parts in CloseOutputs, calls rt(3), then deletes the
 * temporary file and returns to the idle state. Options are read and written as key/value entries
 * through GetPaddingMode, and status callbacks are forwarded to an IChunkWriter taken from the
 * owner or from the event sink.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.IO;
using System.Web;
using System.Globalization;
using System.ComponentModel.Design;
using System.Security.Cryptography;

namespace DataProvider {
    /// <summary>
    /// The MarkupParser is constructed with this instance, and the Write methods here are the
    /// members that turn tags, text and entities into the two output buffers.
    /// </summary>
    internal class MimeMessageBuilder : MailComponentBase, IRssWriter {

        /// <summary>
        /// Holds 0 when idle and 1 while a send is running. RunAction reads and writes it only
        /// while holding the lock on P, and refuses to start a send while it is non-zero.
        /// </summary>
        private int currentAction = 0;                                       // next action to be performed
        private bool useTempFile = true;                                     // true if we'll use a temporary file to store the MIME message so it doesn't have to be held entirely in memory.
        private bool overrideFilename = false;                               // true to override the file names of the attachments.
        private bool parseMarkup = false;                                    // true if the source text is passed to the markup parser.
        private bool inPre = false;                                          // true if we're parsing data between a <PRE></PRE> pair.
        private bool inStyle = false;                                        // true if we're parsing data between a <STYLE></STYLE> pair.
        /// <summary>
        /// CloseOutputs sets this, and the finally block in RunAction clears it, so every send lays
        /// out the message again unless CloseOutputs was called just before.
        /// </summary>
        private bool formatted = false;                                      // true if we've already formatted the MIME message.
        private bool skipEmptyPlaintext = false;                             // true to exclude a text part if it will be empty (not including the boundary and markup)
        private string baseHref = "";                                        // stores the base href for links.
        private bool convertImgDataToCid = false;                            // true if we'd like to convert <IMG src="data:..."> to <IMG src="cid:...">.
        private bool removeStyleContent = false;                             // true to remove style content during TAG processing.
        /// <summary>
        /// Filled from the comma-separated ExcludeTags option. An opening tag that matches an entry
        /// starts a skip that lasts until that tag's close tag.
        /// </summary>
        private string[] excludeTags = new string[0];                        // the list of HTML tags whose content is to be skipped during HTML processing.
        /// <summary>
        /// While this is non-empty, WriteText drops all text. WriteTagOpen still writes tags and
        /// attributes to the HTML buffer during a skip.
        /// </summary>
        private string skipUntilTag = "";                                    // contains the name of the HTML tag whose close tag we are waiting for before resuming processing normally.
        private ItemList images = new ItemList();                            // collection of images for the message.
        private ItemList links = new ItemList();                             // collection of links for the message.
        private ItemList attachments = new ItemList();                       // collection of attachments for the message.
        protected internal FileHandle tempFile = null;                       // temp file to hold the mime message.
        private TextBuilder2 plainText = null; // plaintext message part.
        private TextBuilder2 htmlText = null; // HTML message part.
        private string boundary = "";                                        // name of boundary for specific message.
        private string currentDirectory = "";                                // directory in which HTML message is stored.
        private string sourceFile = "";                                      // the file containing the HTML code to use to generate the HTML message for (before being converted to MIME)
        private string sourceText = "";                                      // contains the plain text/HTML text to convert to MIME
        private string tempFilePath = "";                                    // the name of the file in which to store the message as a MIME message (only relevant when useTempFile==true)
        /// <summary>
        /// Passed to SetPartLength for every text part, and read or written through the
        /// MessageTextEncoding option. The default is 1.
        /// </summary>
        private int textEncoding = 1;                                        // encoding to apply to message parts.
        /// <summary>
        /// Set by SetSourceText and cleared at the end of a successful ParseSource. While it is
        /// still true, PrepareSource parses the source again before a send.
        /// </summary>
        private bool sourcePending = false;                                  // true if code text/file code to convert to MIME is available.
        /// <summary>
        /// Set when AppendPlainText replaces the plaintext buffer. PrepareSource then keeps that
        /// text instead of the text the parser derives, and ParseSource clears the flag.
        /// </summary>
        private bool plainTextOverridden = false;                            // true if the plaintext part was set directly.
        private string outerContentType = "";                                // value of MIME header "Content-Type" to use for the outer MIME element.
        private StreamWrapper sourceStream = null;                           // stream for content to convert to MIME
        private MarkupParser parser = null;                                  // parser for HTML
        private IChunkWriter chunkWriter = null;   // event sink that receives the notifications.



        /// <summary>
        /// Uses the owner as the event sink when it implements IChunkWriter. Otherwise events are
        /// dropped until SetEventSink supplies one.
        /// </summary>
        public MimeMessageBuilder(object owner, object context)
            : base(owner, context) {
            if (owner is IChunkWriter) {
                chunkWriter = (IChunkWriter)owner;
            }
            InitializeBuilder();
        }

        /// <summary>
        /// Returns the fields to their defaults. It makes new image, link and attachment lists, new
        /// text buffers and a new parser that is given HTMLComments=true and
        /// ValidateLessThanSign=false. convertImgDataToCid is not among the fields reset here.
        /// </summary>
        private void InitializeBuilder() {
            currentAction = 0;
            useTempFile = true;
            overrideFilename = false;
            parseMarkup = false;
            inPre = false;
            inStyle = false;
            formatted = false;
            skipEmptyPlaintext = false;
            baseHref = "";
            images = new ItemList();
            links = new ItemList();
            attachments = new ItemList();
            tempFile = null;
            plainText = null;
            htmlText = null;
            boundary = "";
            currentDirectory = "";
            sourceFile = "";
            sourceText = "";
            tempFilePath = "";
            textEncoding = 1;
            removeStyleContent = false;
            excludeTags = new string[0];
            skipUntilTag = "";
            outerContentType = "";
            sourceStream = null;
            parser = null;
            sourcePending = false;
            plainTextOverridden = false;
            plainText = new TextBuilder2();
            htmlText = new TextBuilder2();
            // The parser gets this instance, and the P object that RunAction also locks on.
            parser = new MarkupParser(this, ((ByteConstants)this).P);
            parser.cJ("HTMLComments=true");
            parser.cJ("ValidateLessThanSign=false");
        }
        /// <summary>
        /// Discards the source, the text buffers, the resources and the attachments by rebuilding
        /// the builder state from scratch.
        /// </summary>
        public override void Reset() {
            InitializeBuilder();
        }
        /// <summary>
        /// Disposes the current parser before the base class releases its own resources.
        /// </summary>
        public override void Dispose(bool disposing) {
            if (parser != null) {
                parser.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// A sink that does not implement IChunkWriter leaves the previous chunkWriter in place,
        /// but it is still handed to the base class.
        /// </summary>
        public override void SetEventSink(object sink) {
            if (sink is IChunkWriter) {
                chunkWriter = (IChunkWriter)sink;
            }
            base.SetEventSink(sink);
       }



        /// <summary>
        /// Every step of RunAction(1), including formatting and the call to rt(3), runs inside this
        /// call.
        /// </summary>
        public override void StartSend() {                                  // begin async create
            RunAction(1);
        }

        /// <summary>
        /// RunAction(0) only calls fX(). It does not change currentAction, and it does not remove
        /// the temporary file.
        /// </summary>
        public override void Cancel() {                                     // cancel
            RunAction(0);
        }

        public override int GetState() {                                    // get current action
            int state = currentAction;
            return state;
        }


        /// <summary>
        /// The boundary stays empty until CloseOutputs writes a multipart document, and
        /// ClearAttachments empties it again.
        /// </summary>
        public override string GetEncodedMessage() {                        // get boundary
            string message = base.GetEncodedMessage() + boundary;
            return message;
        }






        public string GetSourceFilePath() {                                 // get temp file path
            string path = tempFilePath;
            return path;
        }

        public void SetSourceFilePath(string path) {                        // set temp file path
            // The path is stored after passing through StringHelper.C. CloseOutputs opens this
            // path only when CanSend() is true.
            tempFilePath = StringHelper.C(path);
        }

        public string GetOuterContentType() {                               // get outer MIME element "Content-Type" value
            string contentType = outerContentType;
            return contentType;
        }

        public void SetOuterContentType(string contentType) {               // set outer MIME element "Content-Type" value
            outerContentType = contentType;
        }



        /// <summary>
        /// Despite the name, this reports the UseTempFile option, and SetSendable writes that same
        /// option.
        /// </summary>
        public bool IsSendable() {                                          // get temp file option
            bool value = useTempFile;
            return value;
        }

        public void SetSendable(bool value) {                               // set temp file option
            useTempFile = value;
        }





        // return true if we're using a temp file.
        protected internal virtual bool CanSend() {
            // CloseOutputs and RunAction both ask this whether to use the temporary file, so an
            // override changes where the message is written.
            bool value = useTempFile;
            return value;
        }


        // format the MIME message.
        protected internal void CloseOutputs() {
            StreamWrapper output = null;
            MimeDocument alternative, outer;

            int partCount, i;
            string charset;
            int partIndex;
            string location;
            byte[] contents;
            string contentId;
            int attachmentIndex;
            ItemList parts;
            MimeAttachment attachment;
            int linkIndex;
            string link, extension;

            // Output goes to a ProgressStream2 over the temporary file when CanSend() is true, and
            // to a MemoryOutputStream otherwise. The memory bytes are added to the base plain text
            // near the end, and the finally block closes either stream while ignoring an
            // IOException.
            try {
                if (CanSend()) {
                    tempFile = FileHandle.d(tempFilePath);
                    try {
                        // A failure to open the temporary file is reported as ArchiveException
                        // 306.
                        output = new ProgressStream2(new FileWriteStream(tempFile));
                    } catch (IOException) {
                        throw new ArchiveException(306, "Error creating temporary file.");
                    }
                } else {
                    output = new MemoryOutputStream();
                }

                alternative = null;
                outer = new MimeDocument(null, ((ByteConstants)this).P);
                // One part for the body, plus one for each image, attachment and link. For
                // example, 2 images, 1 attachment and no links give 4.
                partCount = 1 + images.Count + attachments.Count + links.Count;

                // No extra parts and no HTML: the plaintext becomes the body as it is, with no
                // MIME structure.
                if (partCount == 1 && htmlText.I() == 0) {
                    // only one plaintext part.
                    base.AppendPlainText(plainText.d());
                    rq(GetEncodedMessage());
                } else if (skipEmptyPlaintext && partCount == 1 && htmlText.I() > 0 &&
                      plainText.I() == 0) {
                    // no plaintext part.
                    base.AppendPlainText(htmlText.d());
                    // Reached only with SkipEmptyPlaintextPart on, no extra parts, some HTML and
                    // empty plaintext. The HTML text is then handed over as the body without a
                    // multipart/alternative wrapper.
                    rq(GetEncodedMessage());
                } else {
                    outer.cJ("MaxParts=" + partCount + 3);
                    outer.GetPartList().Clear();

                    // Creates one empty slot per part so that the later index-based SetPart calls
                    // and SetAt have a target. Slot 0 is the body.
                    for (i = 0; i < partCount; i++) {                           // reserve room in outer part.
                        outer.GetPartList().Add(new MimePart());
                    }

                    // When there is HTML, a multipart/alternative document is built with slot 0
                    // for the plaintext and slot 1 for the HTML.
                    if (htmlText.I() > 0) {
                        alternative = new MimeDocument(null, ((ByteConstants)this).P);
                        alternative.GetPartList().Add(new MimePart());        // reserve room for outer part.
                        alternative.GetPartList().Add(new MimePart());        // reserve room for plaintext part.
                        alternative.cG(((ByteConstants)this).B());

                        alternative.SetContentType("multipart/alternative");  // set outer nesting type

                        // fill plaintext part.
                        alternative.SetPartBytes(0, J.v(plainText.d()));
                        alternative.SetPartEncoding(0, "text/plain");
                        alternative.SetPartLength(0, textEncoding);

                        // fill HTML part.
                        alternative.SetPartBytes(1, J.v(htmlText.d()));
                        alternative.SetPartLength(1, textEncoding);
                        alternative.SetPartEncoding(1, "text/html");
                        charset = J.U();                         // set character encoding.

                        // A non-empty J.U() result is added as a charset="..." value to both
                        // alternative parts. An empty result adds nothing.
                        if (charset.Length > 0) {
                            alternative.SetPartDisposition(0, "charset=\"" + charset + "\"");
                            alternative.SetPartDisposition(1, "charset=\"" + charset + "\"");
                        }

                        // With extra parts, the alternative document becomes slot 0 of the outer
                        // document. Without them it is written straight to the output as the whole
                        // message.
                        if (partCount > 1) {
                            if (skipEmptyPlaintext && plainText.I() == 0 &&
                                  htmlText.I() > 0) {
                                // encapsulate HTML in outer part
                                if (J.U().Length > 0) {
                                    outer.SetPartDisposition(0, "charset=\"" + J.U() + "\"");
                                }

                                // With SkipEmptyPlaintextPart on and empty plaintext, the HTML
                                // alone fills slot 0 and the alternative document built above is
                                // not used.
                                outer.SetPartBytes(0, htmlText == null ? ByteConstants.DefaultKey : J.v(htmlText.d()));
                                outer.SetPartEncoding(0, "text/html");
                                outer.SetPartLength(0, textEncoding);
                            } else {
                                // encapsulate plaintext and HTML parts in MIME outer part.
                                alternative.SaveToMemory();
                                // The alternative document is serialized first, so that its bytes
                                // and its root name can be stored in slot 0 of the outer document.
                                outer.SetPartBytes(0, alternative.GetContentBytes());
                                outer.SetPartLength(0, 4);
                                outer.SetPartPath(0, alternative.GetRootName());
                            }
                        } else {
                            // only one part: dump this right out and don't
                            // bother with boundaries.
                            alternative.ProcessStream(output);
                            // The root name of the alternative document becomes the boundary that
                            // GetEncodedMessage appends. The body is replaced by the short MIME
                            // preamble.
                            boundary = alternative.GetRootName();
                            base.AppendPlainText("\r\nThis is a message encoded in MIME format.\r\n\r\n");

                            if (CanSend()) {
                                ((TransferSession3)this).SetLocalFilePath(tempFile.rP());
                            }
                        }
                    } else {
                        // No HTML but other parts: the plaintext alone fills slot 0, with the
                        // charset taken from J.U() when that is non-empty.
                        if (partCount > 1) {
                            // all-plaintext message; just use it as the outer part.
                            if (J.U().Length > 0) {
                                outer.SetPartDisposition(0, "charset=\"" + J.U() + "\"");
                            }

                            outer.SetPartBytes(0, plainText == null ? ByteConstants.DefaultKey : J.v(plainText.d()));
                            outer.SetPartEncoding(0, "text/plain");
                            outer.SetPartLength(0, textEncoding);
                        } else {
                            // all-plaintext, one part.  just throw this out.
                            base.AppendPlainText(plainText.d());
                        }
                    }

                    // A custom OuterMimeContentType always wins. Otherwise any image makes the
                    // type multipart/related, and the rest get multipart/mixed. For example, one
                    // attachment and no images gives multipart/mixed.
                    if (partCount > 1) {
                        if (outerContentType.Length > 0) {
                            outer.SetContentType(outerContentType);       // custom
                        } else {
                            if (images.Count > 0) {
                                outer.SetContentType("multipart/related");    // outer part
                            } else {
                                outer.SetContentType("multipart/mixed");    // outer part
                            }
                        }

                        // add images with part Content-IDs.
                        partIndex = 1;                 // MIME parts use one-based indexing.

                        // Images that hold bytes, such as those built by AddDataImage, are
                        // embedded from memory. The others are read from their location, resolved
                        // against currentDirectory, and must exist or error 303 is raised.
                        for (i = 0; i < images.Count; i++) {
                            location = GetImage(i).d();     // Content-Location
                            location = GetAbsolutePath(location);
                            contents = GetImage(i).W();     // file contents
                            if (contents != null && contents.Length > 0) {
                                outer.SetPartBytes(partIndex, ((EmbeddedImage)images[i]).W());
                                outer.SetPartEncoding(partIndex, GetImage(i).IsEnabled());
                            } else {
                                EnsureFileExists(location);
                                outer.SetPartFileName(partIndex, location);
                            }

                            contentId = GetImage(i).GetPath(); // Content-ID
                            // The Content-ID is wrapped in angle brackets, and the HTML refers to
                            // the same id through its cid: URL.
                            outer.SetPartContentId(partIndex, "<" + contentId + ">");
                            outer.SetPartCharset(partIndex, "inline"); // Content-Disposition
                            partIndex++;
                        }

                        // add attachments
                        for (attachmentIndex = 0; attachmentIndex < GetAttachmentCount(); attachmentIndex++) {
                            parts = outer.GetPartList();
                            attachment = (MimeAttachment)attachments[attachmentIndex];

                            if (overrideFilename) {
                                attachment.buu(attachment.B());
                            }

                            parts.SetAt(attachment, partIndex);
                            partIndex++;
                        }

                        // add links.
                        for (linkIndex = 0; linkIndex < links.Count; linkIndex++) {
                            // The link index is in range, so AddLink returns the id already stored
                            // for that link instead of searching by name again.
                            link = GetLinkName(linkIndex);
                            contentId = AddLink(linkIndex, link);  // Content-ID
                            link = GetAbsolutePath(link);           // Content-Location

                            // load the linked file.
                            EnsureFileExists(link);
                            outer.SetPartFileName(partIndex, link);
                            outer.SetPartContentId(partIndex, "<" + contentId + ">");
                            outer.SetPartLength(partIndex, 2);

                            // set type.
                            extension = "";
                            // The extension is taken from the last dot. For "style/main.css" it is
                            // ".css", and the part becomes text/css. The Equals check is ordinal
                            // and case-sensitive, so "MAIN.CSS" is not matched and keeps the
                            // link's own type.
                            if (link.LastIndexOf(".",
                                StringComparison.Ordinal) >= 0) {
                                extension = StringHelper.ss(link, link.LastIndexOf(".",
                                      StringComparison.Ordinal));
                            }

                            if (extension.Equals(".css")) {
                                outer.SetPartLength(partIndex, 1);
                                outer.SetPartEncoding(partIndex, "text/css");
                            } else {
                                outer.SetPartLength(partIndex, 2);
                                outer.SetPartEncoding(partIndex, GetLinkType(linkIndex));
                            }

                            partIndex++;
                        }

                        // The outer document is written to the output, and its root name becomes
                        // the boundary used after the preamble.
                        outer.ProcessStream(output);
                        boundary = outer.GetRootName();
                        base.AppendPlainText("\r\nThis is a message encoded in MIME " +
                             "format.\r\n\r\n");

                        if (CanSend()) {
                            ((TransferSession3)this).SetLocalFilePath(tempFile.rP());
                        }
                    }
                }

                // Without a temporary file, the serialized bytes are appended to the base plain
                // text after the preamble, so the full message ends up there.
                if (!CanSend()) {
                    base.AppendPlainText(base.GetPlainText() + StringHelper.rf(((MemoryOutputStream)(object)output).x()));
                }

                // RunAction skips CloseOutputs while this is set, so a message laid out just
                // before StartSend is not rebuilt.
                formatted = true;
            } finally {
                if (output != null) {
                    try {
                        output.CloseStream();
                    } catch (IOException) {
                    }
                }
            }
        }

        // re-parse pending source text, keeping a plaintext part that was set directly.
        protected internal void PrepareSource() {
            // Parses the source again without clearing images and links, so the AddResource name
            // lookups find the existing entries and their content ids.
            string savedText;
            bool keepText;

            if (sourcePending) {
                savedText = "";
                keepText = plainTextOverridden;

                // A plaintext part set through AppendPlainText is saved here, because ParseSource
                // rewrites the plaintext buffer.
                if (keepText) {
                    savedText = plainText.d();
                }

                ParseSource(false);   // re-parse the HTML, copying into the plaintext buffer.

                if (keepText) {
                    // Replaces the text the parser produced with the saved plaintext.
                    plainText.o(0);
                    plainText.byu(savedText);
                }
            }
        }

        /// <summary>
        /// Action 0 only calls fX(), action 1 performs a full send, and any other value does
        /// nothing.
        /// </summary>
        private void RunAction(int action) {
            if (action == 0) {
                fX();
            } else if (action == 1) {
                // PrepareSource runs before the busy check, so it runs even when the check then
                // throws.
                PrepareSource();

                lock (((ByteConstants)this).P) {
                    if (currentAction != 0) {     // ensure no operation is running
                        // A second StartSend made while one is running fails with error 166.
                        throw new ArchiveException(166, "Busy performing current action.");
                    }

                    ResetState();
                    currentAction = action;          // record the current action.
                }

                try {
                    if (!formatted) {                                         // do lazy work.
                        CloseOutputs();
                    }

                    // Reached only when formatting succeeded. On any exception the finally block
                    // still performs the cleanup.
                    rt(3);
                } finally {
                    formatted = false;

                    // The temporary file is deleted after every send. A failed deletion is passed
                    // to cM as error 304 rather than thrown.
                    if (tempFile != null) {                                   // delete temporary file.
                        try {
                            tempFile.j();
                        } catch (Exception) {
                            cM(new ArchiveException(304, "Could not delete " +
                                     "temporary file \"" +
                                     tempFile.U() + "\"."));
                        }

                        tempFile = null;
                    }

                    // Idle state is restored under the same lock used by the busy check, so a new
                    // send can start afterward.
                    lock (((ByteConstants)this).P) {
                        currentAction = 0;
                        fV();
                        H();
                    }
                }
            }
        }


        /// <summary>
        /// Also clears the boundary, because a boundary from an earlier layout no longer matches
        /// the parts.
        /// </summary>
        protected internal override void ClearAttachments() {
            if (attachments != null) {
                attachments.Clear();
            }

            base.ClearAttachments();
            boundary = "";
        }



        /// <summary>
        /// Each known key behaves as a property: a bare key returns the current value as text, and
        /// a key with a value stores it and returns "". Unknown keys go to the base class. For
        /// example, a bare "UseTempFile" returns "True" by default.
        /// </summary>
        protected internal override string GetPaddingMode(ConfigEntry entry) {
            int index;

            if (entry.KeyIs("CurrentDirectory")) {
                if (entry.IsBareKey()) {
                    return TryFillBuffer();
                }

                // Through ExtractHeader, an empty directory is stored as ".".
                ExtractHeader(entry.GetValue());
            } else if (entry.KeyIs("TempFilePath")) {
                if (entry.IsBareKey()) {
                    return GetSourceFilePath();
                }

                SetSourceFilePath(entry.GetValue());
            } else if (entry.KeyIs("OuterMimeContentType")) {
                if (entry.IsBareKey()) {
                    return GetOuterContentType();
                }

                SetOuterContentType(entry.GetValue());
            } else if (entry.KeyIs("OverrideFilename")) {
                // OverrideFilename reads and writes the overrideFilename field through
                // GetAttachmentsInline and SetAttachmentsInline.
                if (entry.IsBareKey()) {
                    return string.Concat(GetAttachmentsInline());
                }

                SetAttachmentsInline(entry.GetBoolean());
            } else if (entry.KeyIs("AttachmentType")) {
                // The attachment index comes from the entry itself, and that index is applied
                // directly to the attachment list.
                index = entry.ParseIndex();

                if (entry.IsBareKey()) {
                    return ((MimeAttachment)attachments[index]).s();
                }

                ((MimeAttachment)attachments[index]).F(entry.GetValue());
            } else if (entry.KeyIs("MessageTextEncoding")) {
                if (entry.IsBareKey()) {
                    return string.Concat(textEncoding);
                }

                textEncoding = entry.GetInt();
            } else if (entry.KeyIs("HTMLComments")) {
                // HTMLComments is handed to the parser for both reading and writing, so the value
                // reflects the parser's own setting.
                return parser.GetFeature(entry);
            } else if (entry.KeyIs("UseTempFile")) {
                if (entry.IsBareKey()) {
                    return string.Concat(IsSendable());
                }

                SetSendable(entry.GetBoolean());
            } else if (entry.KeyIs("AttachmentEncoding")) {
                index = entry.ParseIndex();
                if (entry.IsBareKey()) {
                    return string.Concat(((MimeAttachment)attachments[index]).p());
                }

                ((MimeAttachment)attachments[index]).z(entry.GetInt());
            } else if (entry.KeyIs("ConvertImgData2CID")) {
                if (entry.IsBareKey()) {
                    return string.Concat(convertImgDataToCid);
                }

                convertImgDataToCid = entry.GetBoolean();
            } else if (entry.KeyIs("RemoveStyleContent")) {
                if (entry.IsBareKey()) {
                    return string.Concat(removeStyleContent);
                }

                removeStyleContent = entry.GetBoolean();
            } else if (entry.KeyIs("ExcludeTags")) {
                if (entry.IsBareKey()) {
                    // Reading joins the tags with commas. Writing splits the value on commas, so
                    // "SCRIPT,TITLE" excludes both tags.
                    return StringHelper.sm(excludeTags, ",");
                }

                excludeTags = StringHelper.U(entry.GetValue(), ",", true, false);
            } else if (entry.KeyIs("SkipEmptyPlaintextPart")) {
                if (entry.IsBareKey()) {
                    return string.Concat(skipEmptyPlaintext);
                }

                skipEmptyPlaintext = entry.GetBoolean();
            } else {
                return base.GetPaddingMode(entry);
            }

            return "";
        }



        /// <summary>
        /// Raises ArchiveException 303 when the path does not name an existing file.
        /// </summary>
        private void EnsureFileExists(string path) {                        // test if file exists
            if (!new FileHandle(path).H()) {
                throw new ArchiveException(303, "File '" +
                     path + "' does not exist.");
            }
        }



        public int GetAttachmentCount() {                                   // # of attachments
            int count = attachments.Count;
            return count;
        }

        public bool GetAttachmentsInline() {                                // get override-filename option
            bool value = overrideFilename;
            return value;
        }

        public void SetAttachmentsInline(bool value) {                      // set override-filename option
            overrideFilename = value;
        }



        // clear link and image data.
        private void ClearResources() {
            // Leaves attachments untouched. Only parsed resources are cleared.
            images.Clear();
            links.Clear();
        }




        // iterate through the HTML document, separating the plaintext and HTML.
        private void ParseSource(bool clear) {
            // Rebuilds both buffers from the source. sourceText is read in place of sourceStream
            // when it is non-empty, and sourceFile is read afterward as well, in blocks of 4096
            // characters. Without parseMarkup the characters go to the HTML buffer verbatim and
            // the plaintext stays empty.
            TextReader reader;
            int count;
            char[] buffer;
            StreamWrapper fileStream;

            if (clear) {
                ClearResources();
            }

            // Parse state is reset, so a previous parse leaves no open PRE, STYLE or excluded-tag
            // skip and no stale base href.
            plainText.o(0);
            htmlText.o(0);
            inPre = false;
            inStyle = false;
            baseHref = "";
            skipUntilTag = "";
            parser.ResetState();
            parser.n(fD());   // set callback
            buffer = new char[4096];

            try {
                if (sourceText.Length > 0 || sourceStream != null) {
                    if (sourceText.Length > 0) {
                        reader = new StringReader(sourceText);
                    } else {
                        reader = SystemUtils.OpenReader(sourceStream, J.U());
                    }

                    while ((count = reader.Read(buffer, 0, buffer.Length)) > 0) {
                        if (parseMarkup) {
                            // pass the text to the markup parser.
                            parser.AppendChars(buffer, 0, count);
                        } else {
                            // copy the text into the HTML part.
                            htmlText.yV(buffer, 0, count);
                        }
                    }
                }

                if (sourceFile.Length > 0) {
                    fileStream = null;

                    try {
                        // The file stream is closed in the finally block, and errors raised while
                        // closing it are ignored.
                        fileStream = new ProgressWriteStream(new FileReadStream(sourceFile));
                        reader = SystemUtils.OpenReader(fileStream, J.U());

                        while ((count = reader.Read(buffer, 0, buffer.Length)) > 0) {
                            if (parseMarkup) {
                                // pass the text to the markup parser.
                                parser.AppendChars(buffer, 0, count);
                            } else {
                                // copy the text into the HTML part.
                                htmlText.yV(buffer, 0, count);
                            }
                        }
                    } finally {
                        try {
                            if (fileStream != null) {
                                fileStream.CloseStream();
                            }
                        } catch (Exception) {
                        }
                    }
                }
            } catch (IOException) {
                // Any IOException raised while reading the string, the stream or the file becomes
                // ArchiveException 305.
                throw new ArchiveException(305, "Cannot read file.");
            }


            // Called after all input is read, so the parser can deliver whatever it still holds
            // before the pending flags are cleared.
            parser.FinishDocument(false);
            sourcePending = false;
            plainTextOverridden = false;
        }

        // return the `index'th image.
        public EmbeddedImage GetImage(int index) {
            // An index outside 0 to Count-1 raises error 202. A null slot is filled with a new
            // EmbeddedImage before it is returned.
            EnsureImage(index);
            EmbeddedImage image = (EmbeddedImage)images[index];
            return image;
        }

        // create image `index';
        internal void EnsureImage(int index) {
            if (!(index >= 0 && index < images.Count)) {
                throw new ArchiveException(202, "Inavlid ImageIndex.");
            }

            if (images[index] == null) {
                images.SetAt(new EmbeddedImage(), index);
            }
        }





        // set the text to convert to MIME.
        public void SetSourceText(string text) {
            // Parses at once with clear=true, so images and links from a previous source are
            // discarded.
            sourceText = text;
            sourcePending = true;
            plainTextOverridden = false;
            ParseSource(true);
        }

        // return directory in which HTML message is to be loaded from.
        public string TryFillBuffer() {
            string directory = currentDirectory;
            return directory;
        }

        // set directory in which HTML message is to be loaded from.
        public void ExtractHeader(string directory) {
            // An empty directory becomes ".", so relative paths resolve against the current
            // working directory.
            if (directory.Equals("")) {
                directory = ".";
            }

            currentDirectory = directory;
        }

        // return absolute version of `path'.
        private string GetAbsolutePath(string path) {
            string result;
            // The path is trimmed. A rooted path is returned unchanged, and anything else is
            // combined with currentDirectory through FileHandle.
            path = path.Trim();

            if (Path.IsPathRooted(path)) {
                result = path;
            } else {
                result = new FileHandle(currentDirectory, path).rP();
            }

            return result;
        }

        // replace characters that are not letters or digits with their codes.
        private string ToIdentifier(string text) {
            // Letters and digits are kept, and every other character becomes its decimal code. For
            // example, "a/b.png" becomes "a47b46png".
            TextBuilder2 builder = new TextBuilder2();
            int i = 0;

            while (i < text.Length) {
                char ch = text[i];

                if (char.IsLetterOrDigit(ch)) {
                    builder.byu(ch);
                } else {
                    builder.byu((object)(int)ch);
                }

                i++;
            }

            string result = builder.d();
            return result;
        }

        // return the index of the item named `name' in `list'.
        private int IndexOfName(string name, ItemList list) {
            int i = 0;

            // A linear search for an exact, ordinal name match. It returns -1 when nothing
            // matches, including on an empty list.
            while (i < list.Count) {
                if (((FileRecord)list[i]).GetName().Equals(name)) {
                    return i;
                }

                i++;
            }

            return -1;
        }

        // if `index' is equal to -1, try to find another item with the string
        // value `path' and return the value. otherwise append it.
        private string AddResource(int index, ItemList list, string path) {
            // The path is passed through StringHelper.j(3, ...) first, so lookups and stored names
            // both use that form.
            path = StringHelper.j(3, path);

            string extension;
            string contentId;
            string result;

            // An index of -1 or an index past the end means searching by name, so repeated
            // references to one file share one part.
            if (index == -1 || index >= list.Count) {
                index = IndexOfName(path, list);
            }

            // New entries get a MIME type from the extension, which starts at the first dot. If
            // the normalized path is "logo.png", the type is image/png and the id is "logo46png".
            if (index == -1) {
                extension = path.IndexOf(".",
                     StringComparison.Ordinal) >= 0 ?
                     StringHelper.ss(path, path.IndexOf(".",
                      StringComparison.Ordinal)) : "";

                if (StringHelper.sj(extension, ".GIF")) {
                    list.Add(new EmbeddedImage(path, ToIdentifier(path), "image/gif"));
                } else if (StringHelper.sj(extension, ".JPG") || StringHelper.sj(extension, ".JPEG")) {
                    list.Add(new EmbeddedImage(path, ToIdentifier(path), "image/jpeg"));
                } else if (StringHelper.sj(extension, ".PNG")) {
                    list.Add(new EmbeddedImage(path, ToIdentifier(path), "image/png"));
                } else if (StringHelper.sj(extension, ".BMP")) {
                    list.Add(new EmbeddedImage(path, ToIdentifier(path), "image/bmp"));
                } else {
                    list.Add(new EmbeddedImage(path, ToIdentifier(path), "application/binary"));
                }

                index = list.Count - 1;
            }

            contentId = ((EmbeddedImage)list[index]).GetPath();

            // An existing entry without a content id receives one built from the path.
            if (contentId == null) {
                ((EmbeddedImage)list[index]).SetPath(contentId = ToIdentifier(path));
            }

            result = contentId;
            return result;
        }

        // store the image of a base64 "data:" URI and return its content id,
        // or an empty string if the URI cannot be used.
        private string AddDataImage(string uri) {
            int separator;
            string mediaType, encoding;
            byte[] data;
            string name;
            int existing;

            // Accepts only "data:<type>;<encoding>,<payload>". A missing ';' or ',' or an encoding
            // other than base64 returns "", and WriteTagOpen reports that through OnMessage.
            if (!uri.StartsWith("data:",
                 StringComparison.Ordinal)) {
                return "";
            }

            uri = StringHelper.ss(uri, "data:".Length);
            separator = uri.IndexOf(";",
                 StringComparison.Ordinal);

            if (separator < 0) {
                return "";
            }

            mediaType = StringHelper.yN(uri, 0, separator);
            uri = StringHelper.ss(uri, separator + 1).Trim();
            separator = uri.IndexOf(",",
                 StringComparison.Ordinal);

            if (separator < 0) {
                return "";
            }

            encoding = StringHelper.yN(uri, 0, separator).Trim();
            uri = StringHelper.ss(uri, separator + 1).Trim();

            if (!StringHelper.sj(encoding, "base64")) {
                return "";
            }

            data = StringHelper.A(uri);
            // The name combines the media type with a digest of the decoded bytes, so the same
            // picture embedded twice shares one part. For example, "image/png" contributes
            // "image47png".
            name = "data-" + ToIdentifier(mediaType) + "-sha1-" + StringHelper.rP(Digest.q(data));
            existing = IndexOfName(name, images);

            // A duplicate returns the content id stored on the existing image.
            if (existing >= 0) {
                return ((EmbeddedImage)images[existing]).GetPath();
            }

            images.Add(new EmbeddedImage(data, name, mediaType));
            return name;
        }

        // if `index' is equal to -1, try to find another image with the value `path'
        // and return the value.  otherwise append it.
        private string AddImage(int index, string path) {
            // Passing -1 means searching by name before adding. WriteTagOpen always passes -1.
            string contentId = AddResource(index, images, path);
            return contentId;
        }

        // if `index' is equal to -1, try to find another link with the value `path'
        // and return the value. otherwise append it.
        private string AddLink(int index, string path) {
            string contentId = AddResource(index, links, path);
            return contentId;
        }

        // return the `index'th link.
        private string GetLinkName(int index) {
            // The FileRecord name is the path that was stored by AddResource.
            string name = ((FileRecord)links[index]).GetName();
            return name;
        }

        // return the type of the `index'th link.
        private string GetLinkType(int index) {
            string type = ((FileRecord)links[index]).IsEnabled();
            return type;
        }

        public override string GetPlainText() {                             // get plaintext

            // Returns this class's buffer, which is separate from the base plain text that
            // CloseOutputs writes through base.AppendPlainText.
            string text = plainText.d();
            return text;
        }

        /// <summary>
        /// Replaces the buffer instead of extending it, and null leaves it empty. The flag it sets
        /// makes PrepareSource keep this text through a re-parse.
        /// </summary>
        public override void AppendPlainText(string text) {                 // set plaintext

            plainText.o(0);

            if (text != null) {
                plainText.byu(text);
            }

            plainTextOverridden = true;
        }


        public void SetWriteToText(bool value) {                            // set whether the source is parsed as markup
            // When false, ParseSource copies the source into the HTML part without parsing, and no
            // plaintext or resources are derived from it.
            parseMarkup = value;
        }



        // combine two paths.
        private static string CombinePath(string basePath, string path) {
            // For example, a path "a.gif" with a base "site/pages" gives "site/pages/a.gif". A
            // path "/img/a.gif" with a base "site/pages/" cuts the base after its first slash and
            // gives "site/img/a.gif". A path with a drive letter, such as "C:\x.gif", is returned
            // as it is.
            int slash;

            // When StringHelper.yC holds for either argument, the other argument is returned
            // unchanged.
            if (StringHelper.yC(basePath)) {
                return path;
            }

            if (StringHelper.yC(path)) {
                return basePath;
            }

            if (path.Length > 1 && path[1] == ':') {
                return path;
            }

            if (path.StartsWith("/",
            StringComparison.Ordinal) ||
            path.StartsWith("\\",
            StringComparison.Ordinal)) {
                slash = basePath.IndexOf("/",
                     StringComparison.Ordinal);

                if (slash < 0) {
                    slash = basePath.IndexOf("\\",
                     StringComparison.Ordinal);
                }

                if (slash >= 0) {
                    basePath = StringHelper.yN(basePath, 0, slash + 1);
                }

                path = StringHelper.ss(path, 1);
            }

            if (!basePath.EndsWith("/",
              StringComparison.Ordinal) &&
              !basePath.EndsWith("\\",
              StringComparison.Ordinal)) {
                // A separator is added so the two pieces never run together.
                basePath += "/";
            }

            return basePath + path;
        }

        public override void NotifyTagStart(string name, int code, string text, string extra) {
            // Each event handler forwards to chunkWriter when one is set and drops the event
            // otherwise.
            if (chunkWriter != null) {
                chunkWriter.u(name, code, text);
            }
        }

        public override void OnStatus(int code, string text) {
            if (chunkWriter != null) {
                chunkWriter.V(code, text);
            }
        }

        public override void OnCode(int code) {
            if (chunkWriter != null) {
                chunkWriter.h(code);
            }
        }

        public override void OnBlockData(int index, long offset, byte[] data) {
            // The block is stored in base.R before forwarding, together with the value
            // ChunkBuffers[index] gives for the offset.
            base.R = data;

            if (chunkWriter != null) {
                chunkWriter.u(index, offset, ChunkBuffers[index].x(offset), data);
            }
        }

        public override void OnEnd(int code) {
            if (chunkWriter != null) {
                chunkWriter.X(code);
            }
        }

        public override void OnMessage(int code, string text) {
            if (chunkWriter != null) {
                chunkWriter.R(code, text);
            }
        }


        public void WriteText(string text) {                                // characters
            // Collapses whitespace for the plaintext part but writes it unchanged to the HTML
            // part. For example, with the plaintext ending in "Hello", the input "  world\n" adds
            // " world " outside PRE.
            bool lastWasSpace = false;
            char last;
            string chars;
            int i;
            char ch;

            // A trailing space or newline already in the plaintext counts as whitespace, so no
            // second space is added. A tab or carriage return does not count.
            if (plainText.I() > 0) {
                last = StringHelper.sI(plainText, plainText.I() - 1);

                if (last == ' ' || last == '\n') {
                    lastWasSpace = true;
                }
            }

            // ignore style data and segments of excluded tags.
            if (!(removeStyleContent && inStyle) && skipUntilTag.Length == 0) {
                chars = text;

                for (i = 0; i < chars.Length; i++) {
                    ch = chars[i];

                    switch (ch) {
                        case '\t':
                        case '\n':
                        case '\r':
                        case ' ':
                            htmlText.byu(ch);              // append
                            if (inPre) {
                                plainText.byu(ch);
                            } else if (!lastWasSpace) {
                                plainText.byu(' ');         // skip
                            }

                            lastWasSpace = true;
                            break;
                        // These control characters come from DecodeEntity. They become the literal
                        // character in the plaintext and are written to the HTML again as
                        // entities, so escaped markup stays escaped.
                        case '\x0001':
                            plainText.byu('<');
                            lastWasSpace = false;
                            htmlText.byu("&lt;");
                            break;
                        case '\x0002':
                            plainText.byu('>');
                            lastWasSpace = false;
                            htmlText.byu("&gt;");
                            break;
                        case '\x0003':
                            plainText.byu('&');
                            lastWasSpace = false;
                            htmlText.byu("&amp;");
                            break;
                        // A decoded nbsp becomes a space in the plaintext, and nothing is added to
                        // the HTML buffer.
                        case '\x0004':
                            plainText.byu(' ');
                            lastWasSpace = true;
                            htmlText.byu("");
                            break;
                        case '\x0005':
                            plainText.byu('"');
                            lastWasSpace = false;
                            htmlText.byu("&quot;");
                            break;
                        default:
                            plainText.byu(ch);
                            lastWasSpace = false;
                            htmlText.byu(ch);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Script text is dropped, so it reaches neither part.
        /// </summary>
        public void OnScriptText(string name, string text) {
        }

        /// <summary>
        /// Ignored: the text passed here is dropped.
        /// </summary>
        public void OnEvdeFen(string text) {
        }

        /// <summary>
        /// Only separates the plaintext with a space when one is missing. The text itself goes into
        /// the HTML part alone.
        /// </summary>
        public void WritePlainText(string text) {                           // text segment
            char last;

            if (plainText.I() > 0) {
                last = StringHelper.sI(plainText, plainText.I() - 1);

                if (last != ' ' && last != '\n') {
                    plainText.byu(' ');
                }
            }

            htmlText.byu(text);
        }

        /// <summary>
        /// Maps lt, gt, amp, nbsp and quot to the control characters 1 to 5 so that WriteText can
        /// tell decoded characters apart from literal ones. Any other entity leaves result[0] as it
        /// was.
        /// </summary>
        public void DecodeEntity(string entity, string[] result) {          // entity
            if (StringHelper.sj(entity, "lt")) {
                result[0] = '\x0001' + "";
            } else if (StringHelper.sj(entity, "gt")) {
                result[0] = '\x0002' + "";
            } else if (StringHelper.sj(entity, "amp")) {
                result[0] = '\x0003' + "";
            } else if (StringHelper.sj(entity, "nbsp")) {
                result[0] = '\x0004' + "";
            } else if (StringHelper.sj(entity, "quot")) {
                result[0] = '\x0005' + "";
            }
        }

        /// <summary>
        /// Writes the tag into the HTML again, attribute by attribute, replacing local image and
        /// link references with cid: URLs, and then adds line breaks or indentation to the
        /// plaintext for block tags.
        /// </summary>
        public void WriteTagOpen(string namespaceUri, string localName, string tagName, bool isEmpty) {   // start tag
            htmlText.byu("<").byu(tagName);
            bool isImg = StringHelper.sj(tagName, "IMG");
            bool isLink = StringHelper.sj(tagName, "LINK");
            bool isBody = StringHelper.sj(tagName, "BODY");
            bool isBase = StringHelper.sj(tagName, "BASE");
            int i;
            XmlAttribute attribute;
            string attributeName, value;
            bool isRemote;
            char quote;
            string contentId;
            char[] chars;
            int j;

            if (StringHelper.sj(tagName, "PRE")) {
                inPre = true;
            }

            if (StringHelper.sj(tagName, "Style")) {
                inStyle = true;
            }

            // Only the first matching entry counts, and no new match is checked while a skip is
            // already running.
            if (excludeTags.Length > 0 && skipUntilTag.Length == 0) {
                for (i = 0; i < excludeTags.Length; i++) {
                    if (StringHelper.sj(tagName, excludeTags[i])) {
                        skipUntilTag = excludeTags[i];
                        break;
                    }
                }
            }

            for (i = 0; i < parser.attributes.Count; i++) {
                attribute = (XmlAttribute)parser.attributes[i];
                attributeName = attribute.GetLocalName();
                value = attribute.GetValue();

                if (value.ToLower(CultureInfo.InvariantCulture).StartsWith("file:///",
                 StringComparison.Ordinal)) {
                    value = StringHelper.ss(value, 8);
                }

                // An attribute with an empty value is written as a bare name without "=".
                htmlText.byu(" " + attributeName);

                if (value.Length > 0) {
                    isRemote = value.IndexOf("://",
                     StringComparison.Ordinal) >= 0;

                    if (!isRemote && !StringHelper.yC(baseHref) &&
                         !value.StartsWith("data:",
                          StringComparison.Ordinal)) {
                        isRemote = baseHref.IndexOf("://",
                     StringComparison.Ordinal) >= 0;
                    }

                    // Single quotes are chosen when the value contains a double quote after its
                    // first character.
                    if (value.IndexOf("\"",
                    StringComparison.Ordinal) > 0) {
                        quote = '\'';
                    } else {
                        quote = '"';
                    }

                    htmlText.byu("=" + quote);

                    if (isImg && !isRemote && StringHelper.sj(attributeName, "SRC")) {
                        if (value.StartsWith("data:",
                         StringComparison.Ordinal)) {
                            // When the conversion fails, OnMessage reports it and nothing is
                            // written between the quotes.
                            if (convertImgDataToCid) {
                                contentId = AddDataImage(value);

                                if (StringHelper.yC(contentId)) {
                                    OnMessage(0, "Failed to convert IMG data to CID: " + value);
                                } else {
                                    htmlText.byu("cid:" + contentId);
                                }
                            } else {
                                htmlText.byu(value);
                            }
                        } else {
                            // The local source is resolved against the base href and registered,
                            // or found again, as an image part.
                            htmlText.byu("cid:" + AddImage(-1,
                                     CombinePath(baseHref, value)));
                        }
                    } else if (isLink && !isRemote && StringHelper.sj(attributeName, "HREF") && value[0] != '/') {
                        htmlText.byu("cid:" + AddLink(-1,
                                 CombinePath(baseHref, value)));
                    } else if (isBody && !isRemote && StringHelper.sj(attributeName,
                             "BACKGROUND")) {
                        // A background with an image extension becomes an image part, and any
                        // other file becomes a link part.
                        if (IsImageFile(value)) {
                            htmlText.byu("cid:" + AddImage(-1,
                                     CombinePath(baseHref, value)));
                        } else {
                            htmlText.byu("cid:" + AddLink(-1,
                                     CombinePath(baseHref, value)));
                        }
                    } else if (isBase && StringHelper.sj(attributeName, "HREF")) {
                        // Only attributes processed after this BASE tag use the new base.
                        baseHref = value;
                        htmlText.byu(value);
                    } else {
                        // Other attribute values get the control characters from DecodeEntity
                        // written back as entities, except nbsp, which is removed.
                        chars = value.ToCharArray();

                        for (j = 0; j < chars.Length; j++) {
                            switch (chars[j]) {
                                case '\x0001':
                                    htmlText.byu("&lt;");
                                    break;
                                case '\x0002':
                                    htmlText.byu("&gt;");
                                    break;
                                case '\x0003':
                                    htmlText.byu("&amp;");
                                    break;
                                case '\x0004':
                                    htmlText.byu("");
                                    break;
                                case '\x0005':
                                    htmlText.byu("&quot;");
                                    break;
                                default:
                                    htmlText.byu(chars[j]);
                                    break;
                            }
                        }
                    }

                    htmlText.byu(quote);
                }
            }

            htmlText.byu(">");

            // P adds a blank line and the listed block tags add a line break. Cell and list tags
            // add two spaces, so LI, DT and DD get both a line break and the indent.
            if (StringHelper.sj(tagName, "P")) {
                plainText.byu("\r\n\r\n");
            } else if (StringHelper.sj(tagName, "BR") || StringHelper.sj(tagName, "LI") ||
                 StringHelper.sj(tagName, "DT") || StringHelper.sj(tagName, "DD") ||
                 StringHelper.sj(tagName, "UL") || StringHelper.sj(tagName, "H1") ||
                 StringHelper.sj(tagName, "H2") || StringHelper.sj(tagName, "H3") ||
                 StringHelper.sj(tagName, "H4") || StringHelper.sj(tagName, "H5") ||
                 StringHelper.sj(tagName, "H6") || StringHelper.sj(tagName, "H7") ||
                 StringHelper.sj(tagName, "H8") || StringHelper.sj(tagName, "H9") ||
                 StringHelper.sj(tagName, "DIV") || StringHelper.sj(tagName, "OL") ||
                 StringHelper.sj(tagName, "TR")) {
                plainText.byu("\r\n");
            }

            if (StringHelper.sj(tagName, "TD") || StringHelper.sj(tagName, "TH") ||
                 StringHelper.sj(tagName, "LI") || StringHelper.sj(tagName, "DT") ||
                 StringHelper.sj(tagName, "DD")) {
                plainText.byu("  ");
            }
        }

        public void WriteTagClose(string namespaceUri, string localName, string tagName, bool isEmpty) {  // end tag
            // Leaving PRE or STYLE ends whitespace preservation or style removal. Closing the
            // excluded tag's name ends the skip, including when a nested tag with the same name
            // closes.
            if (StringHelper.sj(tagName, "PRE")) {
                inPre = false;
            }

            if (StringHelper.sj(tagName, "Style")) {
                inStyle = false;
            }

            if (StringHelper.sj(tagName, skipUntilTag)) {
                skipUntilTag = "";
            }

            // Empty elements had their whole form written at the opening, so no close tag is
            // added.
            if (!isEmpty) {
                htmlText.byu("</" + tagName + ">");
            }
        }

        public void WriteProcessingInstruction(string text) {               // processing instruction
            // Processing instructions, comments and declarations are copied into the HTML part
            // only.
            htmlText.byu("<?" + text + ">");
        }

        public void WriteComment(string text) {                             // comment
            htmlText.byu("<!--" + text + "-->");
        }

        public void WriteConditionalComment(string condition, string content) {   // IE conditional processing instruction
            // "if..." and "endif" conditions are written as "<![condition]>". Any other condition
            // is written with its content, for example "<![ CDATA [x]]>".
            if (condition.ToLower(CultureInfo.InvariantCulture).StartsWith("if",
                 StringComparison.Ordinal) ||
                 StringHelper.sj(condition, "endif")) {
                htmlText.byu("<![" + condition + "]>");
            } else {
                htmlText.byu("<![ " + condition + " [" + content + "]]>");
            }
        }

        public void WriteDeclaration(string text) {                         // DTD
            htmlText.byu("<!" + text + ">");
        }



        private bool IsImageFile(string path) {
            // The path is lowercased and trimmed, so " Photo.JPG " counts as an image, while other
            // extensions do not.
            path = path.ToLower(CultureInfo.InvariantCulture).Trim();
            bool result;

            if (path.EndsWith(".jpg",
                StringComparison.Ordinal) ||
                path.EndsWith(".bmp", StringComparison.Ordinal) ||
                path.EndsWith(".png", StringComparison.Ordinal) ||
                path.EndsWith(".gif", StringComparison.Ordinal) ||
                path.EndsWith(".jpeg",
                StringComparison.Ordinal)) {
                result = true;
            } else {
                result = false;
            }

            return result;
        }
    }
}
