/*
 * Turns HTML into a MIME mail message. The class passes itself to an HtmlParser and exposes
 * handler methods (WriteOpenTag, WritePlainText, DecodeEntity and others). These fill two
 * accumulators side by side: one holds the rewritten HTML, the other a plain-text rendering of the
 * same content. While tags are written, local images, style sheets and base64 data URIs are
 * collected into link collections, and their references are rewritten to cid: links. GetTo later
 * builds the MIME parts into a temp file or a memory buffer and keeps the resulting MIME text.
 * SendMessage goes through PerformAction, which guards state under the asy lock, builds the
 * message if needed, runs the action, and finally deletes the temp file and returns to idle.
 */
using System;
using System.Globalization;
using System.IO;

namespace QueryEngine
{
    internal class HtmlMailBuilder : SmtpSession, IMailBuilder
    {
        /// <summary>
        /// Action in progress: 0 when idle. PerformAction sets it to 1 while a send runs, and it is
        /// reset to 0 in the finally block.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// Chooses where GetTo writes the MIME output: a temporary file when true, an in-memory
        /// MemoryBuffer when false.
        /// </summary>
        private bool useTempFile = true;
        /// <summary>
        /// When true, GetTo calls attachment.M(attachment.C()) on each attachment before placing it
        /// in the message.
        /// </summary>
        private bool overrideFilename = false;
        /// <summary>
        /// When true, input chunks are fed to the parser. When false, they are copied into htmlText
        /// unchanged and no plain text is produced. SetRawText writes this flag.
        /// </summary>
        private bool parseInput = false;
        /// <summary>
        /// Set between PRE open and close tags; inside them WritePlainText keeps whitespace as is
        /// instead of collapsing it.
        /// </summary>
        private bool inPre = false;
        /// <summary>
        /// Set between Style open and close tags. Together with removeStyleContent, it makes
        /// WritePlainText drop text.
        /// </summary>
        private bool inStyle = false;
        /// <summary>
        /// Lets PerformAction skip GetTo when the message was already built. It is cleared after
        /// every send attempt.
        /// </summary>
        private bool messageBuilt = false;
        /// <summary>
        /// Value of the last BASE HREF seen. Relative IMG, LINK and BODY references are joined to
        /// it by CombineUrl.
        /// </summary>
        private string baseHref = "";
        /// <summary>
        /// When true, base64 data: URIs in IMG SRC are moved into the images collection and
        /// replaced by cid: references.
        /// </summary>
        private bool convertImgDataToCid = false;
        private bool removeStyleContent = false;
        /// <summary>
        /// Inline image resources, in the order their content ids were first assigned. GetTo places
        /// them right after the body part.
        /// </summary>
        private LinkCollection images = new LinkCollection();
        private LinkCollection styleSheets = new LinkCollection();
        private LinkCollection attachments = new LinkCollection();
        protected internal FileHandle tempFile = null;
        private StringAccumulator plainText = null;
        private StringAccumulator htmlText = null;
        /// <summary>
        /// MIME text produced by GetTo. GetBody appends it to the base body.
        /// </summary>
        private string mimeBody = "";
        /// <summary>
        /// Base directory that ResolvePath joins to relative resource paths at build time.
        /// SetCurrentDirectory stores "." in place of "".
        /// </summary>
        private string currentDirectory = "";
        private string htmlFile = "";
        private string htmlSource = "";
        /// <summary>
        /// Passed to FileHandle.CreateTemp when a temp file is needed.
        /// </summary>
        private string tempFilePath = "";
        /// <summary>
        /// Transfer encoding number applied to the text/plain and text/html parts. It is read and
        /// written through the MessageTextEncoding setting.
        /// </summary>
        private int textEncoding = 1;
        /// <summary>
        /// When non-empty, replaces the multipart/related or multipart/mixed type that GetTo would
        /// otherwise choose for the outer message.
        /// </summary>
        private string outerContentType = "";
        /// <summary>
        /// Alternative HTML input. ParseHtml reads it only when htmlSource is empty.
        /// </summary>
        private ContentType htmlStream = null;
        private HtmlParser parser = null;
        /// <summary>
        /// Receives forwarded session events. Set only when the owner passed to the constructor or
        /// to SetListener implements IBuildListener.
        /// </summary>
        private IBuildListener listener = null;

        public HtmlMailBuilder(object owner, object context) : base(owner, context)
        {
            if (owner is IBuildListener)
            {
                listener = (IBuildListener)owner;
            }
            Initialize();
        }

        /// <summary>
        /// Restores every field to its starting value and builds a fresh parser with this object as
        /// its handler. convertImgDataToCid is the one flag this method does not reset, so it keeps
        /// its value across Reset. Collections and accumulators are replaced with new instances,
        /// not cleared, so references handed out earlier by GetImages or GetAttachments no longer
        /// track this builder.
        /// </summary>
        private void Initialize()
        {
            state = 0;
            useTempFile = true;
            overrideFilename = false;
            parseInput = false;
            inPre = false;
            inStyle = false;
            messageBuilt = false;
            baseHref = "";
            images = new LinkCollection();
            styleSheets = new LinkCollection();
            attachments = new LinkCollection();
            tempFile = null;
            plainText = null;
            htmlText = null;
            mimeBody = "";
            currentDirectory = "";
            htmlFile = "";
            htmlSource = "";
            tempFilePath = "";
            textEncoding = 1;
            removeStyleContent = false;
            outerContentType = "";
            htmlStream = null;
            parser = null;
            plainText = new StringAccumulator();
            htmlText = new StringAccumulator();
            // The parser receives this object and the shared asy object, the same one
            // PerformAction locks on.
            parser = new HtmlParser(this, asy);
            parser.B("HTMLComments=true");
            parser.B("ValidateLessThanSign=false");
        }

        public override void Reset()
        {
            Initialize();
        }

        /// <summary>
        /// Disposes the parser before the base session is disposed.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (parser != null)
            {
                parser.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Keeps the local listener in step with the base session's owner. A non-IBuildListener
        /// owner leaves the previous listener in place.
        /// </summary>
        public override void SetListener(object owner)
        {
            if (owner is IBuildListener)
            {
                listener = (IBuildListener)owner;
            }
            base.SetListener(owner);
        }

        public override void SendMessage()
        {
            PerformAction(1);
        }

        public override void Cancel()
        {
            PerformAction(0);
        }

        public override int GetState()
        {
            return state;
        }

        /// <summary>
        /// Base body (after a build, the MIME preamble text) followed by the MIME body generated by
        /// GetTo. mimeBody is "" until a multipart build has run.
        /// </summary>
        public override string GetBody()
        {
            return base.GetBody() + mimeBody;
        }

        public string GetAllowEmptyTo()
        {
            return tempFilePath;
        }

        public void SetTempFilePath(string path)
        {
            tempFilePath = AsciiBytes.B(path);
        }

        public string GetHost()
        {
            return outerContentType;
        }

        public void SetOuterContentType(string contentType)
        {
            outerContentType = contentType;
        }

        public bool GetUseTempFile()
        {
            return useTempFile;
        }

        public void SetUseTempFile(bool value)
        {
            useTempFile = value;
        }

        /// <summary>
        /// Virtual so derived classes can override the temp-file decision. GetTo and PerformAction
        /// both consult it rather than the field.
        /// </summary>
        protected internal virtual bool IsUsingTempFile()
        {
            return useTempFile;
        }

        /// <summary>
        /// Builds the outgoing message from the current plainText, htmlText and resource
        /// collections. Part slot 0 is the body; images, attachments and style sheets follow in
        /// that order. The output stream is always closed in the finally block, whether the build
        /// succeeds or throws.
        /// </summary>
        protected internal void GetTo()
        {
            ContentType output = null;
            try
            {
                if (IsUsingTempFile())
                {
                    // A failure while opening the stream on the new temp file is rethrown as
                    // CodecException 306.
                    tempFile = FileHandle.CreateTemp(tempFilePath);
                    try
                    {
                        output = new CountingStream(new FileStreamSink(tempFile));
                    }
                    catch (IOException)
                    {
                        throw new CodecException(306, "Error creating temporary file.");
                    }
                }
                else
                {
                    output = new MemoryBuffer();
                }
                CmsEngine alternative = null;
                CmsEngine message = new CmsEngine(null, asy);
                // One slot for the body plus one per resource. Example: 2 images, 1 attachment and
                // no style sheets give 4 slots: 0 body, 1 and 2 images, 3 attachment.
                int partCount = 1 + images.u() + attachments.u() + styleSheets.u();
                // With no resources and no HTML, the message is plain text only: no MIME structure
                // is built and the plain text becomes the body.
                if (partCount == 1 && htmlText.g() == 0)
                {
                    base.SetBodyString(plainText.h());
                    SetBodyText(GetBody());
                }
                else
                {
                    message.B("MaxParts=" + partCount + 3);
                    // The part list is emptied and refilled with one empty subpart per slot, so
                    // the indexed setters below always have a slot to write into.
                    message.tc().Clear();
                    for (int i = 0; i < partCount; i++)
                    {
                        message.tc().Add(new MimeSubpart());
                    }
                    // With HTML present, a multipart/alternative block carries the plain text in
                    // subpart 0 and the HTML in subpart 1. A non-empty charset from
                    // CharsetSettings.C() is added to both.
                    if (htmlText.g() > 0)
                    {
                        alternative = new CmsEngine(null, asy);
                        alternative.tc().Add(new MimeSubpart());
                        alternative.tc().Add(new MimeSubpart());
                        alternative.U(((ByteConstants)this).i());
                        alternative.g("multipart/alternative");
                        alternative.n(0, CharsetSettings.k(plainText.h()));
                        alternative.h(0, "text/plain");
                        alternative.i(0, textEncoding);
                        alternative.n(1, CharsetSettings.k(htmlText.h()));
                        alternative.i(1, textEncoding);
                        alternative.h(1, "text/html");
                        string charset = CharsetSettings.C();
                        if (charset.Length > 0)
                        {
                            alternative.t(0, "charset=\"" + charset + "\"");
                            alternative.t(1, "charset=\"" + charset + "\"");
                        }
                        // With resources, the alternative block is finalised with v() and becomes
                        // slot 0 of the outer message. Its Z() result is the content, encoding 4
                        // is set, and its tj() text is passed to u for that slot.
                        if (partCount > 1)
                        {
                            alternative.v();
                            message.n(0, alternative.Z());
                            message.i(0, 4);
                            message.u(0, alternative.tj());
                        }
                        else
                        {
                            // Without resources, the alternative block is itself the whole
                            // message: it is written to output, and its tj() text becomes
                            // mimeBody. The base body is reduced to the standard MIME preamble.
                            alternative.O(output);
                            mimeBody = alternative.tj();
                            base.SetBodyString("\r\nThis is a message encoded in MIME format.\r\n\r\n");
                            if (IsUsingTempFile())
                            {
                                p(tempFile.GetPath());
                            }
                        }
                    }
                    else
                    {
                        // No HTML but resources present: slot 0 becomes a text/plain part with the
                        // plain text, the configured charset and textEncoding.
                        if (partCount > 1)
                        {
                            if (CharsetSettings.C().Length != 0)
                            {
                                message.t(0, "charset=\"" + CharsetSettings.C() + "\"");
                            }
                            message.n(0, plainText == null ? ByteConstants.M : CharsetSettings.k(plainText.h()));
                            message.h(0, "text/plain");
                            message.i(0, textEncoding);
                        }
                        else
                        {
                            base.SetBodyString(plainText.h());
                        }
                    }
                    if (partCount > 1)
                    {
                        // Outer type priority: an explicit OuterMimeContentType first, then
                        // multipart/related when any image exists, otherwise multipart/mixed.
                        if (outerContentType.Length > 0)
                        {
                            message.g(outerContentType);
                        }
                        else if (images.u() > 0)
                        {
                            message.g("multipart/related");
                        }
                        else
                        {
                            message.g("multipart/mixed");
                        }
                        // Slot 0 is taken by the body, so resources start at 1. The three loops
                        // must together fill exactly the partCount - 1 slots created above.
                        int part = 1;
                        for (int i = 0; i < images.u(); i++)
                        {
                            string imagePath = GetImage(i).v();
                            imagePath = ResolvePath(imagePath);
                            byte[] imageData = GetImage(i).R();
                            // Images that carry in-memory bytes (from data URIs) are set directly
                            // from those bytes. Path-based images must exist on disk, or
                            // CodecException 303 is thrown, and are attached by path.
                            if (imageData != null && imageData.Length > 0)
                            {
                                message.n(part, ((ImageResource)images.R(i)).R());
                                message.h(part, "image/bmp");
                            }
                            else
                            {
                                CheckFileExists(imagePath);
                                message.S(part, imagePath);
                            }
                            string contentId = GetImage(i).q();
                            // The Content-ID is wrapped in angle brackets so it matches the cid:
                            // value written into the HTML. Images are marked inline.
                            message.O(part, "<" + contentId + ">");
                            message.Y(part, "inline");
                            part++;
                        }
                        for (int i = 0; i < GetAttachmentCount(); i++)
                        {
                            LinkCollection parts = message.tc();
                            Attachment attachment = (Attachment)attachments.M(i);
                            if (overrideFilename)
                            {
                                attachment.M(attachment.C());
                            }
                            // The attachment object itself is placed into its slot, replacing the
                            // empty subpart created earlier.
                            parts.O(attachment, part);
                            part++;
                        }
                        for (int i = 0; i < styleSheets.u(); i++)
                        {
                            string sheetPath = GetStyleSheetPath(i);
                            // The stored content id is looked up again through the sheet's own
                            // index, so the id matches the one already written into the HTML.
                            string contentId = GetStyleSheetContentId(i, sheetPath);
                            sheetPath = ResolvePath(sheetPath);
                            CheckFileExists(sheetPath);
                            message.S(part, sheetPath);
                            message.O(part, "<" + contentId + ">");
                            message.i(part, 2);
                            string extension = "";
                            // The extension starts at the last dot. The test against ".css" uses
                            // String.Equals, so it is case-sensitive: "site.CSS" takes the else
                            // branch with encoding 2 and the stored content type.
                            if (sheetPath.LastIndexOf(".", StringComparison.Ordinal) >= 0)
                            {
                                extension = AsciiBytes.eq(sheetPath, sheetPath.LastIndexOf(".", StringComparison.Ordinal));
                            }
                            if (extension.Equals(".css"))
                            {
                                message.i(part, 1);
                                message.h(part, "text/css");
                            }
                            else
                            {
                                message.i(part, 2);
                                message.h(part, GetStyleSheetContentType(i));
                            }
                            part++;
                        }
                        message.O(output);
                        mimeBody = message.tj();
                        base.SetBodyString("\r\nThis is a message encoded in MIME format.\r\n\r\n");
                        if (IsUsingTempFile())
                        {
                            p(tempFile.GetPath());
                        }
                    }
                }
                // With the memory buffer, the generated MIME bytes are converted by AsciiBytes.ue
                // and appended to the base body string, so the body carries the whole message.
                if (!IsUsingTempFile())
                {
                    base.SetBodyString(base.GetBodyString() + AsciiBytes.ue(((MemoryBuffer)output).M()));
                }
                // Prevents PerformAction from rebuilding the message before this send completes.
                messageBuilt = true;
            }
            finally
            {
                if (output != null)
                {
                    try
                    {
                        // Errors on close are ignored so they cannot hide an exception from the
                        // build itself.
                        output.Tm();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Action 0 cancels through As(). Action 1 sends, and any other value does nothing. A send
        /// is refused with CodecException 166 while state is non-zero. The state check and update
        /// happen under the asy lock, which makes the busy check atomic with BeginAction.
        /// </summary>
        private void PerformAction(int action)
        {
            if (action == 0)
            {
                As();
            }
            else if (action == 1)
            {
                lock (asy)
                {
                    if (state != 0)
                    {
                        throw new CodecException(166, "Busy performing current action.");
                    }
                    BeginAction();
                    state = action;
                }
                try
                {
                    // A message built beforehand, for example by a direct GetTo call, is reused
                    // once instead of being rebuilt.
                    if (!messageBuilt)
                    {
                        GetTo();
                    }
                    RunAction(3);
                }
                finally
                {
                    // Cleanup runs even when the build or RunAction throws: the next send
                    // rebuilds, the temp file is removed, and state returns to 0.
                    messageBuilt = false;
                    if (tempFile != null)
                    {
                        try
                        {
                            tempFile.Delete();
                        }
                        catch (Exception)
                        {
                            // A failed delete is reported through Aj as error 304 rather than
                            // thrown, so it cannot replace an exception already in flight.
                            Aj(new CodecException(304, "Could not delete temporary file \"" + tempFile.GetName() + "\"."));
                        }
                        tempFile = null;
                    }
                    lock (asy)
                    {
                        state = 0;
                        AK();
                        ((ByteConstants)this).k();
                    }
                }
            }
        }

        /// <summary>
        /// Attachments and the generated MIME body are dropped along with the base message. Parsed
        /// images and style sheets are left as they are.
        /// </summary>
        protected internal override void ClearMessage()
        {
            if (attachments != null)
            {
                attachments.Clear();
            }
            base.ClearMessage();
            mimeBody = "";
        }

        /// <summary>
        /// Name-based option access. For each recognised name, g() selects a read, which returns
        /// the current value as a string. Otherwise the value from the query is stored: k() as
        /// text, B() as bool, d() as int, and O() as the attachment index. After a write the method
        /// returns "". Names not listed are passed to the base session; HTMLComments is answered by
        /// the parser.
        /// </summary>
        protected internal override string GetSetting(OptionQuery query)
        {
            int index;
            if (query.u("CurrentDirectory"))
            {
                if (query.g())
                {
                    return GetCurrentDirectory();
                }
                SetCurrentDirectory(query.k());
            }
            else if (query.u("TempFilePath"))
            {
                if (query.g())
                {
                    return GetAllowEmptyTo();
                }
                SetTempFilePath(query.k());
            }
            else if (query.u("OuterMimeContentType"))
            {
                if (query.g())
                {
                    return GetHost();
                }
                SetOuterContentType(query.k());
            }
            else if (query.u("OverrideFilename"))
            {
                if (query.g())
                {
                    // GetBodyBytes returns the overrideFilename flag, so this reads back what
                    // SetOverrideFilename stored.
                    return GetBodyBytes().ToString();
                }
                SetOverrideFilename(query.B());
            }
            else if (query.u("AttachmentType"))
            {
                // The attachment index comes from the query. Reads and writes then go to that
                // attachment's type.
                index = query.O();
                if (query.g())
                {
                    return ((Attachment)attachments.M(index)).t();
                }
                ((Attachment)attachments.M(index)).v(query.k());
            }
            else if (query.u("MessageTextEncoding"))
            {
                if (query.g())
                {
                    return textEncoding.ToString();
                }
                textEncoding = query.d();
            }
            else if (query.u("HTMLComments"))
            {
                return parser.z(query);
            }
            else if (query.u("UseTempFile"))
            {
                if (query.g())
                {
                    return GetUseTempFile().ToString();
                }
                SetUseTempFile(query.B());
            }
            else if (query.u("AttachmentEncoding"))
            {
                index = query.O();
                if (query.g())
                {
                    return ((Attachment)attachments.M(index)).q().ToString();
                }
                ((Attachment)attachments.M(index)).k(query.d());
            }
            else if (query.u("ConvertImgData2CID"))
            {
                if (query.g())
                {
                    return convertImgDataToCid.ToString();
                }
                convertImgDataToCid = query.B();
            }
            else if (query.u("RemoveStyleContent"))
            {
                if (query.g())
                {
                    return removeStyleContent.ToString();
                }
                removeStyleContent = query.B();
            }
            else
            {
                return base.GetSetting(query);
            }
            return "";
        }

        /// <summary>
        /// Turns a missing resource file into CodecException 303, naming the path, before the path
        /// is handed to the message.
        /// </summary>
        private void CheckFileExists(string path)
        {
            if (!new FileHandle(path).Exists())
            {
                throw new CodecException(303, "File '" + path + "' does not exist.");
            }
        }

        public LinkCollection GetAttachments()
        {
            return attachments;
        }

        public int GetAttachmentCount()
        {
            return attachments.u();
        }

        public bool GetBodyBytes()
        {
            return overrideFilename;
        }

        public void SetOverrideFilename(bool value)
        {
            overrideFilename = value;
        }

        /// <summary>
        /// Only parsed resources are cleared here. Attachments survive a re-parse because they do
        /// not come from the HTML.
        /// </summary>
        private void ClearResources()
        {
            images.Clear();
            styleSheets.Clear();
        }

        /// <summary>
        /// Rebuilds plainText, htmlText and the resource lists from scratch. htmlSource is used if
        /// non-empty, otherwise htmlStream. htmlFile is read afterwards as well, so its content
        /// follows the other input. Input is read in chunks of 4096 chars, and any IOException
        /// becomes CodecException 305. TC(false) is called after all input has been supplied.
        /// </summary>
        private void ParseHtml()
        {
            ClearResources();
            // Both accumulators are truncated with u(0) before the new parse writes into them.
            plainText.u(0);
            htmlText.u(0);
            inPre = false;
            inStyle = false;
            // baseHref is cleared so a BASE tag from an earlier document cannot affect this one.
            baseHref = "";
            parser.yz();
            parser.p(((ByteConstants)this).L());
            TextReader reader;
            int read;
            char[] buffer = new char[4096];
            try
            {
                if (htmlSource.Length > 0 || htmlStream != null)
                {
                    if (htmlSource.Length > 0)
                    {
                        reader = new StringReader(htmlSource);
                    }
                    else
                    {
                        reader = StreamUtil.n(htmlStream, CharsetSettings.C());
                    }
                    while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (parseInput)
                        {
                            parser.n(buffer, 0, read);
                        }
                        else
                        {
                            htmlText.AU(buffer, 0, read);
                        }
                    }
                }
                if (htmlFile.Length > 0)
                {
                    ContentType input = null;
                    try
                    {
                        input = new DecodingStream(new FileInputSource(htmlFile));
                        reader = StreamUtil.n(input, CharsetSettings.C());
                        while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (parseInput)
                            {
                                parser.n(buffer, 0, read);
                            }
                            else
                            {
                                htmlText.AU(buffer, 0, read);
                            }
                        }
                    }
                    finally
                    {
                        // The file input is closed whether or not reading failed. Errors on close
                        // are ignored.
                        try
                        {
                            if (input != null)
                            {
                                input.Tm();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (IOException)
            {
                throw new CodecException(305, "Cannot read file.");
            }
            parser.TC(false);
        }

        /// <summary>
        /// Validates the index and, if the slot is empty, fills it with a blank ImageResource, so
        /// the result is never null for a valid index.
        /// </summary>
        public ImageResource GetImage(int index)
        {
            EnsureImage(index);
            return (ImageResource)images.R(index);
        }

        internal void EnsureImage(int index)
        {
            // Accepted range is 0 to images.u() - 1. Anything else throws CodecException 202.
            if (index < 0 || index >= images.u())
            {
                throw new CodecException(202, "Inavlid ImageIndex.");
            }
            if (images.R(index) == null)
            {
                images.O(new ImageResource(), index);
            }
        }

        public LinkCollection GetImages()
        {
            return images;
        }

        /// <summary>
        /// Parsing happens immediately. SetRawText, ConvertImgData2CID and RemoveStyleContent must
        /// therefore be set before this call to affect the result. CurrentDirectory is used only
        /// later, in GetTo.
        /// </summary>
        public void SetHtmlText(string html)
        {
            htmlSource = html;
            ParseHtml();
        }

        public string GetCurrentDirectory()
        {
            return currentDirectory;
        }

        public void SetCurrentDirectory(string directory)
        {
            if (directory.Equals(""))
            {
                directory = ".";
            }
            currentDirectory = directory;
        }

        /// <summary>
        /// Leading and trailing spaces are trimmed. A rooted path is returned unchanged; a relative
        /// one is combined with currentDirectory through FileHandle.
        /// </summary>
        private string ResolvePath(string path)
        {
            path = path.Trim();
            if (Path.IsPathRooted(path))
            {
                return path;
            }
            return new FileHandle(currentDirectory, path).GetPath();
        }

        /// <summary>
        /// Letters and digits are copied as they are. Every other character is passed to ly as its
        /// integer code (46 for '.'), so punctuation and spaces never appear in the id as
        /// themselves.
        /// </summary>
        private string MakeContentId(string name)
        {
            StringAccumulator id = new StringAccumulator();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (char.IsLetterOrDigit(c))
                {
                    id.ly(c);
                }
                else
                {
                    id.ly((object)(int)c);
                }
            }
            return id.h();
        }

        /// <summary>
        /// Linear search returning the first entry whose R() value equals name, or -1. Entries are
        /// cast to StyleSheetResource for both the image and style sheet collections. GetContentId
        /// passes a path here; ConvertDataUri passes a content id.
        /// </summary>
        private int FindResource(string name, LinkCollection resources)
        {
            for (int i = 0; i < resources.u(); i++)
            {
                if (((StyleSheetResource)resources.R(i)).R().Equals(name))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the content id for a resource, adding the resource if it is not yet known. Index
        /// -1, as WriteOpenTag passes, or an index past the end means "look up by path". An unknown
        /// path is appended with a MIME type chosen from its extension. Example: "photo.JPEG" gives
        /// ".JPEG", which maps to image/jpeg. A missing id on an existing entry is created on
        /// demand from the path.
        /// </summary>
        private string GetContentId(int index, LinkCollection resources, string path)
        {
            path = AsciiBytes.i(3, path);
            if (index == -1 || index >= resources.u())
            {
                index = FindResource(path, resources);
            }
            if (index == -1)
            {
                // The extension is taken from the first dot in the path, not the last.
                string extension = path.IndexOf(".", StringComparison.Ordinal) >= 0 ? AsciiBytes.eq(path, path.IndexOf(".", StringComparison.Ordinal)) : "";
                if (AsciiBytes.ey(extension, ".GIF"))
                {
                    resources.Add(new ImageResource(path, MakeContentId(path), "image/gif"));
                }
                else if (AsciiBytes.ey(extension, ".JPG") || AsciiBytes.ey(extension, ".JPEG"))
                {
                    resources.Add(new ImageResource(path, MakeContentId(path), "image/jpeg"));
                }
                else if (AsciiBytes.ey(extension, ".PNG"))
                {
                    resources.Add(new ImageResource(path, MakeContentId(path), "image/png"));
                }
                else if (AsciiBytes.ey(extension, ".BMP"))
                {
                    resources.Add(new ImageResource(path, MakeContentId(path), "image/bmp"));
                }
                else
                {
                    // Extensions other than the four image types, including style sheet files, are
                    // added with type application/binary.
                    resources.Add(new ImageResource(path, MakeContentId(path), "application/binary"));
                }
                index = resources.u() - 1;
            }
            string contentId = ((ImageResource)resources.R(index)).q();
            if (contentId == null)
            {
                ((ImageResource)resources.R(index)).S(contentId = MakeContentId(path));
            }
            return contentId;
        }

        /// <summary>
        /// Parses "data:&lt;type&gt;;&lt;encoding&gt;,&lt;payload&gt;" and returns "" whenever the
        /// shape does not fit. Examples: "data:image/png,abc" has no ';' and fails. In
        /// "data:image/png;charset=x;base64,..." the encoding token is "charset=x;base64", which is
        /// not base64. On success the decoded bytes are stored as an image whose id combines the
        /// media type and a digest of the data.
        /// </summary>
        private string ConvertDataUri(string uri)
        {
            if (!uri.StartsWith("data:", StringComparison.Ordinal))
            {
                return "";
            }
            uri = AsciiBytes.eq(uri, "data:".Length);
            int separator = uri.IndexOf(";", StringComparison.Ordinal);
            if (separator < 0)
            {
                return "";
            }
            string mediaType = AsciiBytes.rN(uri, 0, separator);
            uri = AsciiBytes.eq(uri, separator + 1).Trim();
            separator = uri.IndexOf(",", StringComparison.Ordinal);
            if (separator < 0)
            {
                return "";
            }
            string encoding = AsciiBytes.rN(uri, 0, separator).Trim();
            uri = AsciiBytes.eq(uri, separator + 1).Trim();
            if (!AsciiBytes.ey(encoding, "base64"))
            {
                return "";
            }
            byte[] data = AsciiBytes.n(uri);
            string contentId = "data-" + MakeContentId(mediaType) + "-sha1-" + AsciiBytes.uj(DigestCalculator.M(data));
            // Identical payloads give the same id, so a repeated data URI reuses the existing
            // image instead of adding another part.
            int existing = FindResource(contentId, images);
            if (existing >= 0)
            {
                return ((ImageResource)images.M(existing)).q();
            }
            images.Add(new ImageResource(data, contentId, mediaType));
            return contentId;
        }

        private string GetImageContentId(int index, string path)
        {
            return GetContentId(index, images, path);
        }

        private string GetStyleSheetContentId(int index, string path)
        {
            return GetContentId(index, styleSheets, path);
        }

        private string GetStyleSheetPath(int index)
        {
            return ((StyleSheetResource)styleSheets.R(index)).R();
        }

        private string GetStyleSheetContentType(int index)
        {
            return ((StyleSheetResource)styleSheets.R(index)).v();
        }

        /// <summary>
        /// Plain text and body string are the same storage here. GetTo writes the base body through
        /// base.SetBodyString, which is separate from this accumulator.
        /// </summary>
        public override string GetBodyString()
        {
            return plainText.h();
        }

        /// <summary>
        /// Replaces the plain text completely. Null leaves it empty.
        /// </summary>
        public override void SetBodyString(string text)
        {
            plainText.u(0);
            if (text != null)
            {
                plainText.ly(text);
            }
        }

        public void SetRawText(bool value)
        {
            parseInput = value;
        }

        /// <summary>
        /// Joins a relative reference to the BASE HREF. If AsciiBytes.uT holds for either argument,
        /// the other is returned unchanged. A url with ':' at index 1, a drive letter, is returned
        /// as is. A url starting with a slash keeps only the base up to its first separator.
        /// Example: base "C:\site\pages" with url "\img.png": there is no '/', so the first '\' at
        /// index 2 is used, the base becomes "C:\", and the result is "C:\img.png". Otherwise a
        /// separator is inserted when needed, so "C:\site" + "a.png" gives "C:\site/a.png".
        /// </summary>
        private static string CombineUrl(string baseUrl, string url)
        {
            if (AsciiBytes.uT(baseUrl))
            {
                return url;
            }
            if (AsciiBytes.uT(url))
            {
                return baseUrl;
            }
            if (url.Length > 1 && url[1] == ':')
            {
                return url;
            }
            if (url.StartsWith("/", StringComparison.Ordinal) || url.StartsWith("\\", StringComparison.Ordinal))
            {
                int slash = baseUrl.IndexOf("/", StringComparison.Ordinal);
                if (slash < 0)
                {
                    slash = baseUrl.IndexOf("\\", StringComparison.Ordinal);
                }
                if (slash >= 0)
                {
                    baseUrl = AsciiBytes.rN(baseUrl, 0, slash + 1);
                }
                url = AsciiBytes.eq(url, 1);
            }
            if (!baseUrl.EndsWith("/", StringComparison.Ordinal) && !baseUrl.EndsWith("\\", StringComparison.Ordinal))
            {
                baseUrl += "/";
            }
            return baseUrl + url;
        }

        /// <summary>
        /// The session callbacks below pass their events on to the listener, if one is set, and do
        /// nothing otherwise.
        /// </summary>
        public override void OnDebugOutput(string source, int level, string message, string data)
        {
            if (listener != null)
            {
                listener.AV(source, level, message);
            }
        }

        public override void OnStatus(int code, string message)
        {
            if (listener != null)
            {
                listener.Al(code, message);
            }
        }

        public override void OnBeginData(int channel)
        {
            if (listener != null)
            {
                listener.Vj(channel);
            }
        }

        public override void OnData(int channel, long position, byte[] data)
        {
            // The raw bytes are stored in transferBytes before the listener is called. The
            // listener receives Channels[channel].t(position), not the data array.
            transferBytes = data;
            if (listener != null)
            {
                listener.AG(channel, position, Channels[channel].t(position));
            }
        }

        public override void OnEndData(int channel)
        {
            if (listener != null)
            {
                listener.VA(channel);
            }
        }

        public override void OnResponse(int code, string message)
        {
            if (listener != null)
            {
                listener.AI(code, message);
            }
        }

        /// <summary>
        /// Appends a run of document text to both outputs. htmlText receives the whitespace as it
        /// is. plainText collapses each whitespace run to one space outside PRE and keeps it inside
        /// PRE. The run is seeded from the last plain-text character, so text following a space or
        /// newline adds no extra space. Example: "a  \n b" outside PRE gives plain text "a b".
        /// Nothing is written to either output when removeStyleContent is set and the text lies
        /// inside a Style element.
        /// </summary>
        public void WritePlainText(string text)
        {
            bool lastWasSpace = false;
            if (plainText.g() > 0)
            {
                char last = AsciiBytes.er(plainText, plainText.g() - 1);
                if (last == ' ' || last == '\n')
                {
                    lastWasSpace = true;
                }
            }
            if (!removeStyleContent || !inStyle)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    char c = text[i];
                    switch (c)
                    {
                        case '\t':
                        case '\n':
                        case '\r':
                        case ' ':
                            htmlText.ly(c);
                            if (inPre)
                            {
                                plainText.ly(c);
                            }
                            else
                            {
                                if (lastWasSpace)
                                {
                                    break;
                                }
                                plainText.ly(' ');
                            }
                            lastWasSpace = true;
                            break;
                        case '\u0001':
                            plainText.ly('<');
                            lastWasSpace = false;
                            htmlText.ly("&lt;");
                            break;
                        case '\u0002':
                            plainText.ly('>');
                            lastWasSpace = false;
                            htmlText.ly("&gt;");
                            break;
                        case '\u0003':
                            plainText.ly('&');
                            lastWasSpace = false;
                            htmlText.ly("&amp;");
                            break;
                        case '\u0004':
                            plainText.ly(' ');
                            lastWasSpace = true;
                            htmlText.ly("");
                            break;
                        case '\u0005':
                            plainText.ly('"');
                            lastWasSpace = false;
                            htmlText.ly("&quot;");
                            break;
                        default:
                            plainText.ly(c);
                            lastWasSpace = false;
                            htmlText.ly(c);
                            break;
                    }
                }
            }
        }

        public void HandleError(string code, string message)
        {
        }

        public void HandleWarning(string message)
        {
        }

        /// <summary>
        /// Adds markup text to the HTML only. It first makes sure plain text ends with a space or
        /// newline, so words on either side of the markup do not run together.
        /// </summary>
        public void AppendHtmlText(string text)
        {
            if (plainText.g() > 0)
            {
                char last = AsciiBytes.er(plainText, plainText.g() - 1);
                if (last != ' ' && last != '\n')
                {
                    plainText.ly(' ');
                }
            }
            htmlText.ly(text);
        }

        /// <summary>
        /// Maps five entity names to single marker characters in result[0]. Other names leave
        /// result[0] untouched.
        /// </summary>
        public void DecodeEntity(string name, string[] result)
        {
            if (AsciiBytes.ey(name, "lt"))
            {
                result[0] = "\u0001";
            }
            else if (AsciiBytes.ey(name, "gt"))
            {
                result[0] = "\u0002";
            }
            else if (AsciiBytes.ey(name, "amp"))
            {
                result[0] = "\u0003";
            }
            else if (AsciiBytes.ey(name, "nbsp"))
            {
                result[0] = "\u0004";
            }
            else if (AsciiBytes.ey(name, "quot"))
            {
                result[0] = "\u0005";
            }
        }

        /// <summary>
        /// Writes an opening tag with its attributes, taken from parser.cdx, rewriting local
        /// resource references to cid: links. It also sets the PRE and Style flags and adds the
        /// line breaks or indentation the tag implies to the plain text.
        /// </summary>
        public void WriteOpenTag(string namespaceUri, string prefix, string tag, bool isEmpty)
        {
            htmlText.ly("<").ly(tag);
            bool isImg = AsciiBytes.ey(tag, "IMG");
            bool isLink = AsciiBytes.ey(tag, "LINK");
            bool isBody = AsciiBytes.ey(tag, "BODY");
            bool isBase = AsciiBytes.ey(tag, "BASE");
            if (AsciiBytes.ey(tag, "PRE"))
            {
                inPre = true;
            }
            if (AsciiBytes.ey(tag, "Style"))
            {
                inStyle = true;
            }
            for (int i = 0; i < parser.cdx.u(); i++)
            {
                HtmlAttribute attribute = (HtmlAttribute)parser.cdx.R(i);
                string name = attribute.d();
                string value = attribute.u();
                if (value.ToLower(CultureInfo.InvariantCulture).StartsWith("file:///", StringComparison.Ordinal))
                {
                    value = AsciiBytes.eq(value, 8);
                }
                htmlText.ly(" " + name);
                // An attribute with an empty value is written as a bare name, without quotes.
                if (value.Length > 0)
                {
                    bool isRemote = value.IndexOf("://", StringComparison.Ordinal) >= 0;
                    if (!isRemote && !AsciiBytes.uT(baseHref) && !value.StartsWith("data:", StringComparison.Ordinal))
                    {
                        isRemote = baseHref.IndexOf("://", StringComparison.Ordinal) >= 0;
                    }
                    // Single quotes are used when the value contains a double quote after its
                    // first character.
                    char quote = value.IndexOf("\"", StringComparison.Ordinal) > 0 ? '\'' : '"';
                    htmlText.ly("=" + quote);
                    if (isImg && !isRemote && AsciiBytes.ey(name, "SRC"))
                    {
                        if (value.StartsWith("data:", StringComparison.Ordinal))
                        {
                            if (convertImgDataToCid)
                            {
                                string contentId = ConvertDataUri(value);
                                if (AsciiBytes.uT(contentId))
                                {
                                    // The failed conversion is reported through OnResponse with
                                    // code 0, and nothing is written between the quotes.
                                    OnResponse(0, "Failed to convert IMG data to CID: " + value);
                                }
                                else
                                {
                                    htmlText.ly("cid:" + contentId);
                                }
                            }
                            else
                            {
                                htmlText.ly(value);
                            }
                        }
                        else
                        {
                            htmlText.ly("cid:" + GetImageContentId(-1, CombineUrl(baseHref, value)));
                        }
                    }
                    else if (isLink && !isRemote && AsciiBytes.ey(name, "HREF") && value[0] != '/')
                    {
                        htmlText.ly("cid:" + GetStyleSheetContentId(-1, CombineUrl(baseHref, value)));
                    }
                    else if (isBody && !isRemote && AsciiBytes.ey(name, "BACKGROUND"))
                    {
                        // A BODY background goes to the images collection when it has an image
                        // extension, otherwise to the style sheets collection.
                        if (IsImageFile(value))
                        {
                            htmlText.ly("cid:" + GetImageContentId(-1, CombineUrl(baseHref, value)));
                        }
                        else
                        {
                            htmlText.ly("cid:" + GetStyleSheetContentId(-1, CombineUrl(baseHref, value)));
                        }
                    }
                    else if (isBase && AsciiBytes.ey(name, "HREF"))
                    {
                        // Only attributes processed after this point see the new base, so a BASE
                        // tag affects references that follow it in the document.
                        baseHref = value;
                        htmlText.ly(value);
                    }
                    else
                    {
                        // Generic attribute values are copied with the entity markers turned back
                        // into HTML entities.
                        char[] chars = value.ToCharArray();
                        for (int j = 0; j < chars.Length; j++)
                        {
                            switch (chars[j])
                            {
                                case '\u0001':
                                    htmlText.ly("&lt;");
                                    break;
                                case '\u0002':
                                    htmlText.ly("&gt;");
                                    break;
                                case '\u0003':
                                    htmlText.ly("&amp;");
                                    break;
                                case '\u0004':
                                    htmlText.ly("");
                                    break;
                                case '\u0005':
                                    htmlText.ly("&quot;");
                                    break;
                                default:
                                    htmlText.ly(chars[j]);
                                    break;
                            }
                        }
                    }
                    htmlText.ly(quote);
                }
            }
            htmlText.ly(">");
            // Plain-text layout: P starts a blank line. Line-level tags (BR, list items, headings,
            // DIV, lists and TR) start a new line. Table cells and list entries are indented by
            // two spaces.
            if (AsciiBytes.ey(tag, "P"))
            {
                plainText.ly("\r\n\r\n");
            }
            else if (AsciiBytes.ey(tag, "BR") || AsciiBytes.ey(tag, "LI") || AsciiBytes.ey(tag, "DT") || AsciiBytes.ey(tag, "DD") || AsciiBytes.ey(tag, "UL") || AsciiBytes.ey(tag, "H1") || AsciiBytes.ey(tag, "H2") || AsciiBytes.ey(tag, "H3") || AsciiBytes.ey(tag, "H4") || AsciiBytes.ey(tag, "H5") || AsciiBytes.ey(tag, "H6") || AsciiBytes.ey(tag, "H7") || AsciiBytes.ey(tag, "H8") || AsciiBytes.ey(tag, "H9") || AsciiBytes.ey(tag, "DIV") || AsciiBytes.ey(tag, "OL") || AsciiBytes.ey(tag, "TR"))
            {
                plainText.ly("\r\n");
            }
            if (AsciiBytes.ey(tag, "TD") || AsciiBytes.ey(tag, "TH") || AsciiBytes.ey(tag, "LI") || AsciiBytes.ey(tag, "DT") || AsciiBytes.ey(tag, "DD"))
            {
                plainText.ly("  ");
            }
        }

        /// <summary>
        /// Leaves the PRE and Style modes. Closing tags that the parser reports as implicit are not
        /// written to the HTML.
        /// </summary>
        public void WriteCloseTag(string namespaceUri, string prefix, string tag, bool isImplicit)
        {
            if (AsciiBytes.ey(tag, "PRE"))
            {
                inPre = false;
            }
            if (AsciiBytes.ey(tag, "Style"))
            {
                inStyle = false;
            }
            if (!isImplicit)
            {
                htmlText.ly("</" + tag + ">");
            }
        }

        public void WriteProcessingInstruction(string text)
        {
            htmlText.ly("<?" + text + ">");
        }

        public void WriteComment(string text)
        {
            htmlText.ly("<!--" + text + "-->");
        }

        /// <summary>
        /// Conditions starting with "if", and "endif", are written as "&lt;![condition]&gt;". Any
        /// other condition wraps its content as "&lt;![ condition [content]]&gt;".
        /// </summary>
        public void WriteConditionalComment(string condition, string content)
        {
            if (condition.ToLower(CultureInfo.InvariantCulture).StartsWith("if", StringComparison.Ordinal) || AsciiBytes.ey(condition, "endif"))
            {
                htmlText.ly("<![" + condition + "]>");
            }
            else
            {
                htmlText.ly("<![ " + condition + " [" + content + "]]>");
            }
        }

        public void WriteDeclaration(string text)
        {
            htmlText.ly("<!" + text + ">");
        }

        /// <summary>
        /// Case-insensitive check of the trimmed path for the five image extensions. WriteOpenTag
        /// uses it to sort BODY backgrounds.
        /// </summary>
        private bool IsImageFile(string path)
        {
            path = path.ToLower(CultureInfo.InvariantCulture).Trim();
            return path.EndsWith(".jpg", StringComparison.Ordinal) || path.EndsWith(".bmp", StringComparison.Ordinal) || path.EndsWith(".png", StringComparison.Ordinal) || path.EndsWith(".gif", StringComparison.Ordinal) || path.EndsWith(".jpeg", StringComparison.Ordinal);
        }
    }
}
