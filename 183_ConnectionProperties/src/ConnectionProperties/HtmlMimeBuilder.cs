/*
 * Turns an HTML body, an optional plain text body, inline images, related files and attachments
 * into one MIME message, which RunBuild then hands to the base class through RunAction. The HTML
 * comes from a string, a stream or a file; ParseBody reads it in chunks and, when parsing is
 * enabled, feeds the SoapDocument parser. The parser calls back WriteOpenTag, AppendText and the
 * other writer methods, which rebuild the HTML, derive a plain text version and collect local
 * image and style references as content-id resources. BuildMimeMessage then lays out the parts
 * into a temporary file or a memory buffer. Text buffers, resource lists and parser state are
 * shared by these methods and reset by InitializeFields, and the busy flag currentAction is
 * guarded by the SyncRoot monitor.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;

namespace ConnectionProperties
{
	/// <summary>
	/// Encapsulates the construction of a MIME message from an HTML body.
	/// </summary>
	internal class HtmlMimeBuilder : SmtpSender, IDocumentWriter
	{
		/// <summary>
		/// Build mode of the running action, 0 when idle; RunBuild only reads and writes it while
		/// holding SyncRoot, and a non-zero value makes a second build fail as busy.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// When true, BuildMimeMessage writes the encoded message to a temporary file; when false,
		/// it collects the bytes in memory and appends them to the body text.
		/// </summary>
		private bool useTempFile = true;
		private bool overrideFilename = false;
		/// <summary>
		/// When false, ParseBody copies the HTML verbatim into htmlText, so no plain text is
		/// derived and no image or related-file references are collected.
		/// </summary>
		private bool parseHtml = false;
		/// <summary>
		/// Set between PRE open and close tags so that AppendText keeps whitespace in the plain
		/// text instead of collapsing it.
		/// </summary>
		private bool inPre = false;
		/// <summary>
		/// Set between STYLE tags; AppendText drops text inside them when removeStyleContent is on.
		/// </summary>
		private bool inStyle = false;
		/// <summary>
		/// Set at the end of BuildMimeMessage and cleared in RunBuild's finally block, so each send
		/// builds the message at most once.
		/// </summary>
		private bool messageBuilt = false;
		/// <summary>
		/// When on, an HTML-only body with no plain text is sent as text/html instead of inside a
		/// multipart/alternative part.
		/// </summary>
		private bool skipEmptyPlaintextPart = false;
		/// <summary>
		/// Value of the last BASE HREF seen by WriteOpenTag; relative references are combined with
		/// it, and a base containing "://" makes local references count as remote.
		/// </summary>
		private String baseHref = "";
		private bool convertImgDataToCid = false;
		private bool removeStyleContent = false;
		/// <summary>
		/// Tag names from the ExcludeTags setting; text inside the first matching open tag is left
		/// out of both bodies.
		/// </summary>
		private String[] excludeTags = new String[0];
		/// <summary>
		/// Name of the excluded tag that is currently open, empty when none; WriteCloseTag clears
		/// it on the first close tag of that name.
		/// </summary>
		private String excludedTag = "";
		/// <summary>
		/// Inline image resources, each given a content id; they become the parts right after the
		/// text part.
		/// </summary>
		private ObjectList images = new ObjectList();
		/// <summary>
		/// Non-image files referenced by LINK HREF or BODY BACKGROUND, added after the images and
		/// attachments.
		/// </summary>
		private ObjectList relatedFiles = new ObjectList();
		private ObjectList attachments = new ObjectList();
		protected internal FilePath tempFile = null;
		/// <summary>
		/// Plain text version built by AppendText and WriteOpenTag, or set directly through
		/// SetBodyText.
		/// </summary>
		private TextBuilder plainText = null;
		/// <summary>
		/// Rebuilt HTML with local references replaced by cid: links, or the raw HTML when parsing
		/// is off.
		/// </summary>
		private TextBuilder htmlText = null;
		/// <summary>
		/// Headers of the outermost MIME entity taken from the built message; GetOtherHeaders
		/// appends them to the base headers.
		/// </summary>
		private String mimeHeaders = "";
		private String currentDirectory = "";
		private String htmlFilePath = "";
		private String htmlBody = "";
		private String tempFilePath = "";
		/// <summary>
		/// Value given to the text parts through SetPartOffsetAt; it defaults to 1 and is read and
		/// written through the MessageTextEncoding setting.
		/// </summary>
		private int messageTextEncoding = 1;
		/// <summary>
		/// Set when a new HTML body is supplied; ReparseKeepingText parses again only while it is
		/// set, and ParseBody clears it.
		/// </summary>
		private bool bodyChanged = false;
		/// <summary>
		/// Marks that the caller set the plain text directly, so a reparse must not overwrite it
		/// with text derived from the HTML.
		/// </summary>
		private bool bodyTextSet = false;
		private String outerMimeContentType = "";
		/// <summary>
		/// HTML source read by ParseBody only when htmlBody is empty.
		/// </summary>
		private BodyStream htmlStream = null;
		/// <summary>
		/// Parser that drives the writer callbacks of this class; it is created in InitializeFields
		/// with this object as its callback target.
		/// </summary>
		private SoapDocument parser = null;
		private IMimeEventListener listener = null;
		///
		/// <summary>
		/// Creates the builder. Events are forwarded to the owner when it is an event listener.
		/// </summary>
		/// <param name="owner">owner of the builder</param>
		/// <param name="handler">handler passed to the base class</param>
		///
		public HtmlMimeBuilder(object owner, object handler)
						: base(owner, handler)
		{
			// Only an owner that implements IMimeEventListener receives the forwarded events; any
			// other owner leaves listener null and the On* methods do nothing.
			if (owner is IMimeEventListener)
			{
				this.listener = (IMimeEventListener)owner;
			}

			// Runs after the base constructor so the buffers and parser exist before any setting
			// or body is applied.
			this.InitializeFields();
		}

		///
		/// <summary>
		/// Sets the object variable of the class  to its initial values
		/// </summary>
		///
		private void InitializeFields()
		{
			currentAction = 0;
			useTempFile = true;
			overrideFilename = false;
			parseHtml = false;
			inPre = false;
			inStyle = false;
			messageBuilt = false;
			skipEmptyPlaintextPart = false;
			baseHref = "";
			// Fresh lists are created rather than cleared, so lists handed out earlier are not
			// emptied by a reset.
			images = new ObjectList();
			relatedFiles = new ObjectList();
			attachments = new ObjectList();
			tempFile = null;
			plainText = null;
			htmlText = null;
			mimeHeaders = "";
			currentDirectory = "";
			htmlFilePath = "";
			htmlBody = "";
			tempFilePath = "";
			messageTextEncoding = 1;
			removeStyleContent = false;
			excludeTags = new String[0];
			excludedTag = "";
			outerMimeContentType = "";
			htmlStream = null;
			parser = null;
			bodyChanged = false;
			bodyTextSet = false;
			// The buffers and parser are created last, after their fields were set to null, so
			// every reset starts with empty text and a new parser bound to SyncRoot.
			plainText = new TextBuilder();
			htmlText = new TextBuilder();
			parser = new SoapDocument(this, SyncRoot);
			// The parser is set to report HTML comments and to accept a bare less-than sign, so
			// loose HTML can still be passed through.
			parser.ApplyConfigText("HTMLComments=true");
			parser.ApplyConfigText("ValidateLessThanSign=false");

			return;
		}

		///
		/// <summary>
		/// Initializes the object to its default values.
		/// </summary>
		///
		public override void ResetOnInit()
		{
			// Brings every setting, resource list and buffer back to its initial value through the
			// same code the constructor uses.
			InitializeFields();

			return;
		}

		///
		/// <summary>
		/// Performs cleanup for the object.
		/// </summary>
		///
		public override void DisposeManaged(bool disposing)
		{
			// Null check on the parser before it is disposed, followed by the base cleanup.
			if (parser is Object)
			{
				parser.Dispose();
			}

			base.DisposeManaged(disposing);

			return;
		}

		///
		/// <summary>
		/// Sets the event listener of the builder when the given object is one.
		/// </summary>
		/// <param name="owner">the object to attach</param>
		///
		public override void AttachListener(object owner)
		{
			// Replaces the listener only when the new object implements IMimeEventListener;
			// otherwise the earlier listener stays attached.
			if (owner is IMimeEventListener)
			{
				this.listener = (IMimeEventListener)owner;
			}
			base.AttachListener(owner);

			return;
		}

		///
		/// <summary>
		/// Builds the MIME message synchronously
		/// </summary>
		///
		public override void SendMail()
		{
			// Mode 1 builds and sends synchronously; RunBuild treats every mode other than 0 and 1
			// as a no-op.
			RunBuild(1);

			return;
		}

		///
		/// <summary>
		/// Interrupts the current build.
		/// </summary>
		///
		public override void CancelGeneration()
		{
			// Mode 0 interrupts the running action without touching the build state.
			RunBuild(0);

			return;
		}

		///
		/// <summary>
		/// Returns the status of the current action
		/// </summary>
		/// <returns>the current action, 0 when idle</returns>
		///
		public override int GetCurrentAction()
		{
			int result;

			result = currentAction;

			return result;
		}

		///
		/// <summary>
		/// Returns the other headers followed by the MIME headers of the built message
		/// </summary>
		/// <returns>the headers</returns>
		///
		public override String GetOtherHeaders()
		{
			String result;

			// Base headers come first and the MIME headers of the built message follow;
			// BuildMimeMessage sets raw headers from this value in its single-part cases.
			result = base.GetOtherHeaders() + mimeHeaders;

			return result;
		}

		///
		/// <summary>
		/// Gets the value of the TempFilePath configuration setting.
		/// </summary>
		/// <returns>the temporary file path</returns>
		///
		public String GetHeaders()
		{
			String result;

			// Returns the TempFilePath setting, which is never null because SetTempFilePath turns
			// null into an empty string.
			result = tempFilePath;

			return result;
		}

		///
		/// <summary>
		/// Sets the value of the TempFilePath configuration setting.
		/// </summary>
		/// <param name="path">the temporary file path</param>
		///
		public void SetTempFilePath(String path)
		{
			// The stored path is handed to FilePath.CreateTempFile at build time; null becomes an
			// empty string.
			tempFilePath = StringUtil.NullToEmpty(path);

			return;
		}

		///
		/// <summary>
		/// Gets the value of the OuterMimeContentType configuration setting.
		/// </summary>
		/// <returns>the outer MIME type</returns>
		///
		public String GetOuterMimeContentType()
		{
			String result;

			result = outerMimeContentType;

			return result;
		}

		///
		/// <summary>
		/// Sets the value of the OuterMimeContentType configuration setting.
		/// </summary>
		/// <param name="contentType">the outer MIME type</param>
		///
		public void SetOuterMimeContentType(String contentType)
		{
			// A non-empty value overrides the multipart/related or multipart/mixed type that
			// BuildMimeMessage would otherwise choose.
			outerMimeContentType = contentType;

			return;
		}

		///
		/// <summary>
		/// Gets the value of the UseTempFile configuration setting.
		/// </summary>
		/// <returns>true or false</returns>
		///
		public bool IsTempFileEnabled()
		{
			bool result;

			result = useTempFile;

			return result;
		}

		///
		/// <summary>
		/// Sets the value of the UseTempFile configuration setting.
		/// </summary>
		/// <param name="enabled">true or false</param>
		///
		public void SetTempFileEnabled(bool enabled)
		{
			useTempFile = enabled;

			return;
		}

		///
		/// <summary>
		/// Indicates whether or not the class is using a temporary file (i.e. UseTempFile=true).
		/// </summary>
		/// <returns>true or false</returns>
		///
		protected internal virtual bool ShouldWriteToTempFile()
		{
			bool result;

			// Virtual so that a derived class can decide where the message goes; BuildMimeMessage
			// asks this method rather than reading the field.
			result = useTempFile;

			return result;
		}

		///
		/// <summary>
		/// Builds the overall MIME message
		/// </summary>
		///
		protected internal void BuildMimeMessage()
		{
			// Sink for the encoded message: a temporary file stream or an in-memory
			// ByteAccumulator; it is closed in the finally block.
			BodyStream output = null;
			MimeMessage alternative = null;
			MimeMessage message = null;
			int partCount;
			int index;
			String charset;
			int partIndex;
			String fileName;
			byte[] data;
			String contentId;
			ObjectList parts;
			AttachmentItem attachment;
			String extension;

			try
			{
				if (ShouldWriteToTempFile())
				{
					// A new temporary file is created per build; RunBuild deletes it after the
					// send action and sets the field back to null.
					tempFile = FilePath.CreateTempFile(tempFilePath);
					try
					{
						output = (BodyStream)(Stream)new global::StreamWrapper(new FileOutputSink(tempFile));
					}
					catch (IOException)
					{
						// Failure to open the file becomes a PgpException with code 306; the file
						// itself was already created by CreateTempFile.
						throw new PgpException(306, "Error creating temporary file.");
					}
				}
				else
				{
					output = new ByteAccumulator();
				}

				alternative = null;
				message = new MimeMessage(null, SyncRoot);
				// One slot for the text part plus one per image, attachment and related file; for
				// example two images and one attachment give 4 parts, laid out as text, image,
				// image, attachment.
				partCount = 1 + images.Count + attachments.Count + relatedFiles.Count;
				// Plain text only with nothing attached: the plain text becomes the body directly
				// and no MIME structure is built.
				if (partCount == 1 && htmlText.GetLength() == 0)
				{
					base.SetBodyText(plainText.GetText());
					SetRawHeaders(GetOtherHeaders());
				}
				else if (skipEmptyPlaintextPart && partCount == 1 && htmlText.GetLength() > 0 && plainText.GetLength() == 0)
				{
					base.SetBodyText(htmlText.GetText());
					SetRawHeaders(GetOtherHeaders());
				}
				else
				{
					// Creates partCount placeholder parts up front so the loops below can fill
					// them by index.
					message.ApplyConfigText(String.Concat("MaxParts=", partCount, 3));
					message.GetParts().Clear();
					for (index = 0; index < partCount; index++)
					{
						message.GetParts().Add(new Handler());
					}

					// HTML present: the plain and HTML versions are encoded with the configured
					// charset into a two-part multipart/alternative entity.
					if (htmlText.GetLength() > 0)
					{
						alternative = new MimeMessage(null, SyncRoot);
						alternative.GetParts().Add(new Handler());
						alternative.GetParts().Add(new Handler());
						alternative.SetCharsetMode(((ConfigurableBase)this).GetCharsetMode());
						alternative.SetContentType("multipart/alternative");
						alternative.SetPartBytes(0, base.Config.Encode(plainText.GetText()));
						alternative.SetPartValue(0, "text/plain");
						alternative.SetPartOffsetAt(0, messageTextEncoding);
						alternative.SetPartBytes(1, base.Config.Encode(htmlText.GetText()));
						alternative.SetPartOffsetAt(1, messageTextEncoding);
						alternative.SetPartValue(1, "text/html");
						charset = base.Config.GetCharsetName();
						// A charset parameter is added to both text parts only when a charset name
						// is configured.
						if (charset.Length > 0)
						{
							alternative.SetPartTextAt(0, "charset=\"" + charset + "\"");
							alternative.SetPartTextAt(1, "charset=\"" + charset + "\"");
						}
						if (partCount > 1)
						{
							// With attachments and an empty plain text under skipping, part 0
							// carries the HTML alone instead of the alternative entity.
							if (skipEmptyPlaintextPart && plainText.GetLength() == 0 && htmlText.GetLength() > 0)
							{
								if (base.Config.GetCharsetName().Length != 0)
								{
									message.SetPartTextAt(0, "charset=\"" + base.Config.GetCharsetName() + "\"");
								}
								message.SetPartBytes(0, htmlText == null ? ConfigurableBase.EmptyBytes : base.Config.Encode(htmlText.GetText()));
								message.SetPartValue(0, "text/html");
								message.SetPartOffsetAt(0, messageTextEncoding);
							}
							else
							{
								alternative.GetUiCulture();
								// Otherwise the whole alternative entity, headers included, is
								// embedded as the bytes of part 0.
								message.SetPartBytes(0, alternative.GetMessageBytes());
								message.SetPartOffsetAt(0, 4);
								message.SetPartContentAt(0, alternative.GetPartCharset());
							}
						}
						else
						{
							// Nothing attached: the alternative entity is itself the message, so
							// it goes straight to the output and its headers become the top-level
							// MIME headers.
							alternative.WriteToStream(output);
							mimeHeaders = alternative.GetPartCharset();
							// Only a short preamble goes into the body text; the encoded entity
							// follows from the temp file or, when in memory, is appended after the
							// try block.
							base.SetBodyText("\r\nThis is a message encoded in MIME format.\r\n\r\n");
							if (ShouldWriteToTempFile())
							{
								SetBodyFile(tempFile.GetAbsolutePath());
							}
						}
					}
					else
					{
						// No HTML: with attachments the plain text fills part 0 as text/plain,
						// otherwise it becomes the body directly.
						if (partCount > 1)
						{
							if (base.Config.GetCharsetName().Length != 0)
							{
								message.SetPartTextAt(0, "charset=\"" + base.Config.GetCharsetName() + "\"");
							}
							message.SetPartBytes(0, plainText == null ? ConfigurableBase.EmptyBytes : base.Config.Encode(plainText.GetText()));
							message.SetPartValue(0, "text/plain");
							message.SetPartOffsetAt(0, messageTextEncoding);
						}
						else
						{
							base.SetBodyText(plainText.GetText());
						}
					}

					if (partCount > 1)
					{
						// Outer type choice: the explicit setting wins, then multipart/related
						// when inline images exist, else multipart/mixed.
						if (outerMimeContentType.Length > 0)
						{
							message.SetContentType(outerMimeContentType);
						}
						else if (images.Count > 0)
						{
							message.SetContentType("multipart/related");
						}
						else
						{
							message.SetContentType("multipart/mixed");
						}

						// Part 0 is the text part, so resources start at index 1 and keep the
						// order images, attachments, related files.
						partIndex = 1;
						for (index = 0; index < images.Count; index++)
						{
							fileName = this.GetImageResource(index).GetText();
							fileName = this.ResolvePath(fileName);
							data = this.GetImageResource(index).GetBytes();
							// An image that already holds bytes, such as a converted data URI, is
							// embedded from memory; otherwise it is read from its resolved file,
							// which must exist or the build fails with code 303.
							if (data != null && data.Length > 0)
							{
								message.SetPartBytes(partIndex, ((MessageBody)images[index]).GetBytes());
								message.SetPartValue(partIndex,
									((MailMessageBase)this.GetImageResource(index)).GetContentType());
							}
							else
							{
								this.EnsureFileExists(fileName);
								message.SetPartFilePath(partIndex, fileName);
							}
							contentId = ((MailMessageBase)this.GetImageResource(index)).GetContentId();
							// The content id is wrapped in angle brackets to form the part's
							// header name, matching the cid: references written into the HTML.
							message.SetPartHeaderName(partIndex, "<" + contentId + ">");
							message.SetPartNameAt(partIndex, "inline");
							partIndex++;
						}

						for (index = 0; index < GetAttachmentCount(); index++)
						{
							parts = message.GetParts();
							attachment = (AttachmentItem)attachments[index];
							// With OverrideFilename on, each attachment's file name is applied
							// again before the attachment object replaces the placeholder part.
							if (overrideFilename)
							{
								attachment.ApplyFileName(attachment.GetFileName());
							}
							// The attachment object itself replaces the placeholder part at this
							// position.
							parts.SetAt(attachment, partIndex);
							partIndex++;
						}

						for (index = 0; index < relatedFiles.Count; index++)
						{
							fileName = this.GetRelatedFileName(index);
							// Passing the current index makes FindOrAddResource return the stored
							// content id of this entry instead of searching by name.
							contentId = AddRelatedFile(index, fileName);
							fileName = this.ResolvePath(fileName);
							this.EnsureFileExists(fileName);
							message.SetPartFilePath(partIndex, fileName);
							message.SetPartHeaderName(partIndex, "<" + contentId + ">");
							message.SetPartOffsetAt(partIndex, 2);
							extension = "";
							// Extension is the text from the last dot on, so "site.min.css" yields
							// ".css"; the comparison with ".css" is case-sensitive.
							if (fileName.LastIndexOf(".", System.StringComparison.Ordinal) >= 0)
							{
								extension = StringUtil.Substring(fileName, fileName.LastIndexOf(".", System.StringComparison.Ordinal));
							}
							if (extension.Equals(".css"))
							{
								message.SetPartOffsetAt(partIndex, 1);
								message.SetPartValue(partIndex, "text/css");
							}
							else
							{
								message.SetPartOffsetAt(partIndex, 2);
								message.SetPartValue(partIndex, this.GetRelatedContentType(index));
							}
							partIndex++;
						}

						// Writes the complete multipart message to the sink and records its outer
						// headers for GetOtherHeaders.
						message.WriteToStream(output);
						mimeHeaders = message.GetPartCharset();
						base.SetBodyText("\r\nThis is a message encoded in MIME format.\r\n\r\n");
						if (ShouldWriteToTempFile())
						{
							SetBodyFile(tempFile.GetAbsolutePath());
						}
					}
				}

				// In memory mode the accumulated bytes are appended after the preamble, so the
				// body text holds the whole encoded message.
				if (!ShouldWriteToTempFile())
				{
					base.SetBodyText(base.GetBodyText() + StringUtil.BytesToString(((ByteAccumulator)output).ToArray()));
				}
				// Marks the message as built so RunBuild does not build it again before the send
				// action.
				messageBuilt = true;
			}
			finally
			{
				if (output != null)
				{
					try
					{
						// Close errors are swallowed so they do not mask an exception already
						// thrown from the try block.
						output.Close();
					}
					catch (IOException)
					{ }
				}
			}


			return;
		}

		///
		/// <summary>
		/// Parses the HTML body again when it has changed, keeping a plain text body that was set directly
		/// </summary>
		///
		protected internal void ReparseKeepingText()
		{
			String text;
			bool keepText;

			// Does nothing unless a new HTML body arrived since the last parse.
			if (bodyChanged)
			{
				text = "";
				keepText = bodyTextSet;
				// ParseBody clears plainText and bodyTextSet, so a directly set plain text is
				// saved first and restored afterwards, while the HTML and resources come from the
				// new parse.
				if (keepText)
				{
					text = plainText.GetText();
				}
				ParseBody(false);
				if (keepText)
				{
					plainText.SetLength(0);
					plainText.Append(text);
				}
			}
			return;
		}

		///
		/// <summary>
		/// Builds the overall MIME message
		/// </summary>
		/// <param name="mode">0 to interrupt the current build or 1 to build the
		///                     MIME message synchronously</param>
		///
		private void RunBuild(int mode)
		{
			object syncRoot = null;
			bool locked;

			// Mode 0 only interrupts; it takes no lock and leaves currentAction unchanged.
			if (mode == 0)
			{
				InterruptInternal();
				return;
			}
			if (mode != 1)
			{
				return;
			}

			// Reparsing happens before the lock is taken, so the body and resources are current
			// when the message is built.
			ReparseKeepingText();
			locked = false;
			try
			{
				System.Threading.Monitor.Enter(syncRoot = SyncRoot, ref locked);
				// The busy check and the claim of currentAction happen under one lock, so two
				// concurrent builds cannot both pass; the second one throws code 166.
				if (currentAction != 0)
				{
					throw new PgpException(166, "Busy performing current action.");
				}
				OnClose();
				currentAction = mode;
			}
			finally
			{
				if (locked) System.Threading.Monitor.Exit(syncRoot);
			}
			try
			{
				// The build is skipped when messageBuilt is still set, and the send action runs
				// either way.
				if (!messageBuilt)
				{
					this.BuildMimeMessage();
				}
				RunAction(3);
			}
			finally
			{
				// Cleanup runs even when the build or the send fails: the built flag is cleared
				// and the temp file is deleted.
				messageBuilt = false;
				if (tempFile != null)
				{
					try
					{
						tempFile.Delete();
					}
					catch (Exception)
					{
						// A failed delete is reported through ReportError instead of being thrown,
						// so the rest of the cleanup still runs.
						ReportError(new PgpException(304, "Could not delete temporary file \"" + tempFile.GetPath() + "\"."));
					}
					tempFile = null;
				}
				locked = false;
				try
				{
					System.Threading.Monitor.Enter(syncRoot = SyncRoot, ref locked);
					// Idle state is restored under the lock before pending errors are rethrown, so
					// a throw from ThrowPendingErrors still leaves the builder free for the next
					// call.
					currentAction = 0;
					RestoreMasterThread();
					((ConfigurableBase)this).ThrowPendingErrors();
				}
				finally
				{
					if (locked) System.Threading.Monitor.Exit(syncRoot);
				}
			}
			return;
		}

		///
		/// <summary>
		/// Clears the attachments and the MIME headers of the built message.
		/// </summary>
		///
		protected internal override void ResetSession()
		{
			// Attachments belong to one session and are cleared after each reset; images and
			// related files stay because they come from the parsed body.
			bool noAttachments = attachments == null;

			if (!noAttachments)
			{
				attachments.Clear();
			}

			base.ResetSession();
			// Clears the outer MIME headers so GetOtherHeaders returns only the base headers until
			// the next build.
			mimeHeaders = "";

			return;
		}

		///
		/// <summary>
		/// Gets or sets a configuration setting.
		/// </summary>
		/// <param name="entry">the setting to read or write</param>
		/// <returns>the value of the setting when read, otherwise an empty string</returns>
		///
		protected internal override String GetOrSetOption(SettingEntry entry)
		{
			int index;

			// Each branch reads the setting when the entry has only a name and writes it
			// otherwise; writes fall through to return an empty string.
			if (entry.MatchesKey("CurrentDirectory"))
			{
				if (entry.IsNameOnly())
				{
					// Returns the stored CurrentDirectory value.
					return GetCcAddresses();
				}
				SetBaseDirectory(entry.GetValue());
			}
			else if (entry.MatchesKey("TempFilePath"))
			{
				if (entry.IsNameOnly())
				{
					return GetHeaders();
				}
				SetTempFilePath(entry.GetValue());
			}
			else if (entry.MatchesKey("OuterMimeContentType"))
			{
				if (entry.IsNameOnly())
				{
					return GetOuterMimeContentType();
				}
				SetOuterMimeContentType(entry.GetValue());
			}
			else if (entry.MatchesKey("OverrideFilename"))
			{
				if (entry.IsNameOnly())
				{
					// Reports the OverrideFilename flag, which IsIdle returns.
					return String.Concat(IsIdle());
				}
				SetAttachmentEncodingForced(entry.GetBool());
			}
			else if (entry.MatchesKey("AttachmentType"))
			{
				// The entry index selects the attachment directly, so it must fall within the
				// attachment list.
				index = entry.GetIndex();
				if (entry.IsNameOnly())
				{
					return ((AttachmentItem)attachments[index]).GetContentType();
				}
				((AttachmentItem)attachments[index]).SetContentType(entry.GetValue());
			}
			else if (entry.MatchesKey("MessageTextEncoding"))
			{
				if (entry.IsNameOnly())
				{
					return String.Concat(messageTextEncoding);
				}
				messageTextEncoding = entry.GetInteger();
			}
			else if (entry.MatchesKey("HTMLComments"))
			{
				// HTMLComments is handled entirely by the parser, which returns the result for
				// reads and writes alike.
				return parser.ApplyConfig(entry);
			}
			else if (entry.MatchesKey("UseTempFile"))
			{
				if (entry.IsNameOnly())
				{
					return String.Concat(IsTempFileEnabled());
				}
				SetTempFileEnabled(entry.GetBool());
			}
			else if (entry.MatchesKey("AttachmentEncoding"))
			{
				index = entry.GetIndex();
				if (entry.IsNameOnly())
				{
					return String.Concat(((AttachmentItem)attachments[index]).GetEncoding());
				}
				((AttachmentItem)attachments[index]).SetEncoding(entry.GetInteger());
			}
			else if (entry.MatchesKey("ConvertImgData2CID"))
			{
				if (entry.IsNameOnly())
				{
					return String.Concat(convertImgDataToCid);
				}
				convertImgDataToCid = entry.GetBool();
			}
			else if (entry.MatchesKey("RemoveStyleContent"))
			{
				if (entry.IsNameOnly())
				{
					return String.Concat(removeStyleContent);
				}
				removeStyleContent = entry.GetBool();
			}
			else if (entry.MatchesKey("ExcludeTags"))
			{
				if (entry.IsNameOnly())
				{
					return StringUtil.Join(excludeTags, ",");
				}
				// Splits the comma-separated list into tag names; the flags passed to Split
				// control trimming and empty entries.
				excludeTags = StringUtil.Split(entry.GetValue(), ",", true, false);
			}
			else if (entry.MatchesKey("SkipEmptyPlaintextPart"))
			{
				if (entry.IsNameOnly())
				{
					return String.Concat(skipEmptyPlaintextPart);
				}
				skipEmptyPlaintextPart = entry.GetBool();
			}
			else
			{
				// Keys not handled here go to the base class.
				return base.GetOrSetOption(entry);
			}
			return "";
		}

		///
		/// <summary>
		/// Determines if the file exists or throws an exception.
		/// </summary>
		/// <param name="path">the absolute path to the file</param>
		///
		private void EnsureFileExists(String path)
		{
			// Used for images without in-memory bytes and for related files, so a missing file
			// stops the build with code 303.
			bool exists = (new FilePath(path)).Exists();

			if (!exists)
			{
				throw new PgpException(303, "File '" + path + "' does not exist.");
			}

			return;
		}

		///
		/// <summary>
		/// Gets the number of attachments
		/// </summary>
		/// <returns>the number of attachments</returns>
		///
		public int GetAttachmentCount()
		{
			int result;

			// Counts only explicit attachments, not images or related files.
			result = attachments.Count;

			return result;
		}

		///
		/// <summary>
		/// Gets the value of the OverrideFilename configuration setting.
		/// </summary>
		/// <returns>true or false</returns>
		///
		public bool IsIdle()
		{
			bool result;

			// Returns the OverrideFilename flag used by the attachment loop in BuildMimeMessage.
			result = overrideFilename;

			return result;
		}

		///
		/// <summary>
		/// Sets the value of the OverrideFilename configuration setting.
		/// </summary>
		/// <param name="enabled">true or false</param>
		///
		public void SetAttachmentEncodingForced(bool enabled)
		{
			// Sets the OverrideFilename flag.
			overrideFilename = enabled;

			return;
		}

		///
		/// <summary>
		/// Removes all of the image attachments and related files.
		/// </summary>
		///
		private void ClearImages()
		{
			// Run only when a new body is set, so that resources from the old HTML are not carried
			// into the new message.
			images.Clear();
			relatedFiles.Clear();

			return;
		}

		///
		/// <summary>
		/// Parses the HTML message body
		/// </summary>
		/// <param name="clearResources">true to remove the images and related files first</param>
		///
		private void ParseBody(bool clearResources)
		{
			TextReader reader;
			int count;
			char[] buffer;
			BodyStream fileStream = null;

			if (clearResources)
			{
				ClearImages();
			}
			// Both text buffers and all tag-tracking state are reset, so each parse starts from an
			// empty document.
			plainText.SetLength(0);
			htmlText.SetLength(0);
			inPre = false;
			inStyle = false;
			baseHref = "";
			excludedTag = "";
			parser.Reset();
			parser.SetCharset(GetCharset());
			// Input is read in chunks of up to 4096 characters and each chunk is passed on as soon
			// as it is read.
			buffer = new char[4096];
			try
			{
				// A non-empty string body takes priority over the stream; at most one of the two
				// is read.
				if (htmlBody.Length > 0 || htmlStream != null)
				{
					if (htmlBody.Length > 0)
					{
						reader = new StringReader(htmlBody);
					}
					else
					{
						reader = SystemUtil.OpenReader(htmlStream, base.Config.GetCharsetName());
					}
					while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
					{
						// With parsing on, the parser rebuilds htmlText and plainText through the
						// writer callbacks; with parsing off, the raw text is copied into htmlText
						// and plainText stays empty.
						if (parseHtml)
						{
							parser.Input(buffer, 0, count);
						}
						else
						{
							htmlText.AppendChars(buffer, 0, count);
						}
					}
				}
				// A file body is read after any string or stream body, so when both are set their
				// content ends up concatenated.
				if (htmlFilePath.Length > 0)
				{
					fileStream = null;
					try
					{
						fileStream = (BodyStream)(Stream)new StreamWrapper(new FileByteSource(htmlFilePath));
						reader = SystemUtil.OpenReader(fileStream, base.Config.GetCharsetName());
						while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
						{
							if (parseHtml)
							{
								parser.Input(buffer, 0, count);
							}
							else
							{
								htmlText.AppendChars(buffer, 0, count);
							}
						}
					}
					finally
					{
						try
						{
							// Closing errors are ignored so they cannot hide a read failure from
							// the try block.
							if (fileStream != null) fileStream.Close();
						}
						catch (Exception)
						{ }
					}
				}
			}
			catch (IOException)
			{
				// Any IOException while reading the string, stream or file becomes a PgpException
				// with code 305.
				throw new PgpException(305, "Cannot read file.");
			}
			parser.SetRealtimeTokens(false);
			// Clearing both flags marks the parse as current and the plain text as derived rather
			// than set directly.
			bodyChanged = false;
			bodyTextSet = false;

			return;
		}

		///
		/// <summary>
		/// Gets the indexed image attachment.
		/// </summary>
		/// <param name="index">index of the desired image attachment</param>
		/// <returns>the indexed image attachment</returns>
		///
		public MessageBody GetImageResource(int index)
		{
			MessageBody result;

			// Validates the index and replaces a null slot, so the returned image is never null.
			EnsureImageExists(index);
			result = (MessageBody)images[index];

			return result;
		}

		///
		/// <summary>
		/// Verifies the image attachments array has the index.
		/// </summary>
		/// <param name="index">index</param>
		///
		internal void EnsureImageExists(int index)
		{
			// Valid indexes run from 0 to images.Count - 1; anything else throws code 202.
			if (index < 0 || index >= images.Count)
			{
				throw new PgpException(202, "Inavlid ImageIndex.");
			}
			if (images[index] == null)
			{
				images.SetAt(new MessageBody(), index);
			}
			return;
		}

		///
		/// <summary>
		/// Sets the HTML body.
		/// </summary>
		/// <param name="html">HTML body</param>
		///
		public void SetReturnPath(String html)
		{
			// Stores the HTML as the string body and parses it at once, clearing the old images
			// and related files; a plain text set earlier is replaced by the derived one.
			htmlBody = html;
			bodyChanged = true;
			bodyTextSet = false;
			ParseBody(true);

			return;
		}

		///
		/// <summary>
		/// Gets the value of the CurrentDirectory configuration setting.
		/// </summary>
		/// <returns>the folder, containing described files, relative to which references
		///          (absolute or relative)'ll be resolved</returns>
		///
		public String GetCcAddresses()
		{
			String result;

			// Returns the CurrentDirectory setting.
			result = currentDirectory;

			return result;
		}

		///
		/// <summary>
		/// Sets the value of the CurrentDirectory configuration setting.
		/// </summary>
		/// <param name="directory">the folder, containing described files, relative to which
		///                     references (absolute or relative)'ll be resolved</param>
		///
		public void SetBaseDirectory(String directory)
		{
			// An empty directory is stored as ".", so relative references resolve against the
			// working directory.
			if (directory.Equals(""))
			{
				directory = ".";
			}
			currentDirectory = directory;

			return;
		}

		///
		/// <summary>
		/// Resolves a file reference against the current directory.
		/// </summary>
		/// <param name="fileName">file reference</param>
		///
		private String ResolvePath(String fileName)
		{
			// The reference is trimmed first; a rooted path is kept as it is and any other path is
			// combined with currentDirectory and made absolute.
			fileName = fileName.Trim();
			String result;
			if (System.IO.Path.IsPathRooted(fileName))
			{
				result = fileName;
			}
			else
			{
				result = (new FilePath(currentDirectory, fileName)).GetAbsolutePath();
			}
			return result;
		}

		///
		/// <summary>
		/// Converts any string into an identifier.
		/// </summary>
		/// <param name="text">any kind of string</param>
		///
		private String ToIdentifier(String text)
		{
			TextBuilder builder = new TextBuilder();
			for (int index = 0; index < text.Length; index++)
			{
				char c = text[index];
				// Letters and digits are kept and every other character becomes its integer code,
				// so "a.gif" gives "a46gif" and "image/png" gives "image47png".
				if (char.IsLetterOrDigit(c))
				{
					builder.Append(c);
				}
				else
				{
					builder.Append((object)(int)c);
				}
			}
			String result = builder.GetText();
			return result;
		}

		///
		/// <summary>
		/// Finds the resource with the given file name.
		/// </summary>
		/// <param name="fileName">the file name to find</param>
		/// <param name="list">the resources to search</param>
		/// <returns>the index of the resource, or -1</returns>
		///
		private int FindByName(String fileName, ObjectList list)
		{
			for (int index = 0; index < list.Count; index++)
			{
				// Compares file names exactly and case-sensitively and returns the first match.
				if (((MailMessageBase)list[index]).GetFileName().Equals(fileName))
				{
					return index;
				}
			}
			return -1;
		}

		///
		/// <summary>
		/// Finds the attachment with the file or creates a new attachment entry in
		/// the list and returns the identification.
		/// </summary>
		/// <param name="index">index of the entry to use, or -1 to search by file</param>
		/// <param name="list">what array to use to search and then to add the new attachment</param>
		/// <param name="fileName">the file to find or add</param>
		///
		private String FindOrAddResource(int index, ObjectList list, String fileName)
		{
			// The reference is unescaped before it is searched or stored, so escaped and plain
			// spellings of the same file share one entry.
			fileName = StringUtil.Unescape(3, fileName);
			String result;
			// A missing or out-of-range index falls back to a search by name.
			if (index == -1 || index >= list.Count)
			{
				index = FindByName(fileName, list);
			}

			if (index == -1)
			{
				// Content type comes from the extension, compared case-insensitively: GIF,
				// JPG/JPEG, PNG and BMP map to image types and anything else to
				// application/binary.
				String extension = fileName.LastIndexOf(".", System.StringComparison.Ordinal) >= 0 ? StringUtil.Substring(fileName, fileName.LastIndexOf(".", System.StringComparison.Ordinal)) : "";
				if (StringUtil.EqualsIgnoreCase(extension, ".GIF"))
				{
					list.Add(new MessageBody(fileName, ToIdentifier(fileName), "image/gif"));
				}
				else if (StringUtil.EqualsIgnoreCase(extension, ".JPG") || StringUtil.EqualsIgnoreCase(extension, ".JPEG"))
				{
					list.Add(new MessageBody(fileName, ToIdentifier(fileName), "image/jpeg"));
				}
				else if (StringUtil.EqualsIgnoreCase(extension, ".PNG"))
				{
					list.Add(new MessageBody(fileName, ToIdentifier(fileName), "image/png"));
				}
				else if (StringUtil.EqualsIgnoreCase(extension, ".BMP"))
				{
					list.Add(new MessageBody(fileName, ToIdentifier(fileName), "image/bmp"));
				}
				else
				{
					list.Add(new MessageBody(fileName, ToIdentifier(fileName), "application/binary"));
				}
				index = list.Count - 1;
			}
			String contentId = ((MailMessageBase)list[index]).GetContentId();
			// An entry without a content id gets one derived from the file name by ToIdentifier,
			// and it is stored so later calls return the same id.
			if (contentId == null)
			{
				((MessageBody)list[index]).SetContentId(contentId = ToIdentifier(fileName));
			}
			result = contentId;

			return result;
		}

		///
		/// <summary>
		/// Adds an image given as a base64 data URI
		/// </summary>
		/// <param name="uri">the data URI</param>
		/// <returns>the content id of the image, or an empty string</returns>
		///
		private String AddDataUriImage(String uri)
		{
			int separator;
			String mediaType, encoding;
			byte[] data;
			String contentId;
			int existing;

			// Accepts only the form data:<type>;<encoding>,<payload> with base64 encoding; any
			// other shape returns an empty string, which the caller reports as a failed
			// conversion.
			if (!uri.StartsWith("data:", System.StringComparison.Ordinal))
			{
				return "";
			}
			uri = StringUtil.Substring(uri, "data:".Length);
			separator = uri.IndexOf(";", System.StringComparison.Ordinal);
			if (separator < 0)
			{
				return "";
			}
			mediaType = StringUtil.Substring(uri, 0, separator);
			uri = StringUtil.Substring(uri, separator + 1).Trim();
			separator = uri.IndexOf(",", System.StringComparison.Ordinal);
			if (separator < 0)
			{
				return "";
			}
			encoding = StringUtil.Substring(uri, 0, separator).Trim();
			uri = StringUtil.Substring(uri, separator + 1).Trim();
			if (!StringUtil.EqualsIgnoreCase(encoding, "base64"))
			{
				return "";
			}
			data = StringUtil.DecodeBase64(uri);
			// The id combines the media type and a SHA-1 hash of the decoded bytes; for image/png
			// it starts with "data-image47png-sha1-", so identical data gets the same id.
			contentId = "data-" + ToIdentifier(mediaType) + "-sha1-" + StringUtil.ToHex(DigestEngine.Sha1(data));
			// Searches the image list by that id, and when an entry matches its stored content id
			// is returned instead of adding the data again.
			existing = FindByName(contentId, images);
			if (existing >= 0)
			{
				return ((MailMessageBase)images[existing]).GetContentId();
			}
			// The decoded bytes are stored with the image, so BuildMimeMessage embeds them from
			// memory instead of reading a file.
			images.Add(new MessageBody(data, contentId, mediaType));
			return contentId;
		}

		///
		/// <summary>
		/// Identifies the image attachment
		/// </summary>
		/// <param name="index">index of the image, or -1</param>
		/// <param name="fileName">the original file</param>
		/// <returns>the content id</returns>
		///
		private String AddImage(int index, String fileName)
		{
			// Passing -1 from WriteOpenTag makes FindOrAddResource search by name, so a file
			// referenced twice yields one part and one content id.
			String result = this.FindOrAddResource(index, images, fileName);
			return result;
		}

		///
		/// <summary>
		/// Identifies the related file
		/// </summary>
		/// <param name="index">index of the related file, or -1</param>
		/// <param name="fileName">the original file</param>
		/// <returns>the content id</returns>
		///
		private String AddRelatedFile(int index, String fileName)
		{
			// Index -1 searches by name; BuildMimeMessage passes the real index to read back the
			// stored id.
			String result = this.FindOrAddResource(index, relatedFiles, fileName);
			return result;
		}

		///
		/// <summary>
		/// Gets the file name of the indexed related file.
		/// </summary>
		/// <param name="index">index of the related file</param>
		///
		private String GetRelatedFileName(int index)
		{
			String result;
			result = ((MailMessageBase)relatedFiles[index]).GetFileName();
			return result;
		}

		///
		/// <summary>
		/// Gets the content type of the indexed related file.
		/// </summary>
		/// <param name="index">index of the related file</param>
		///
		private String GetRelatedContentType(int index)
		{
			String result;
			result = ((MailMessageBase)relatedFiles[index]).GetContentType();
			return result;
		}

		///
		/// <summary>
		/// Gets the plain text body.
		/// </summary>
		/// <returns>plain text body</returns>
		///
		public override String GetBodyText()
		{
			String result;

			// Returns the builder's own plain text buffer, not the base body text that
			// BuildMimeMessage sets through base.SetBodyText.
			result = plainText.GetText();

			return result;
		}

		///
		/// <summary>
		/// Sets the plain text body.
		/// </summary>
		/// <param name="text">plain text body</param>
		///
		public override void SetBodyText(String text)
		{
			// Replaces the buffer contents; null leaves it empty. bodyTextSet makes
			// ReparseKeepingText keep this text across a reparse.
			plainText.SetLength(0);

			if (text != null)
			{
				plainText.Append(text);
			}
			bodyTextSet = true;

			return;
		}

		///
		/// <summary>
		/// Sets whether the HTML body is passed through the parser.
		/// </summary>
		/// <param name="enabled">true or false</param>
		///
		public void SetEmitRawText(bool enabled)
		{
			// True routes the HTML through the parser, so plain text is derived and local
			// references become cid: links.
			parseHtml = enabled;

			return;
		}

		///
		/// <summary>
		/// Resolves a reference against a base.
		/// </summary>
		/// <param name="basePath">the base</param>
		/// <param name="reference">the reference</param>
		///
		private static String CombineUrl(String basePath, String reference)
		{
			int index;
			String result;
			// An empty base returns the reference and an empty reference returns the base; a
			// second character of ':' marks a drive path, which is returned unchanged.
			if (StringUtil.IsNullOrEmpty(basePath))
			{
				result = reference;
			}
			else if (StringUtil.IsNullOrEmpty(reference))
			{
				result = basePath;
			}
			else if (reference.Length > 1 && reference[1] == ':')
			{
				result = reference;
			}
			else
			{
				// A reference starting with a slash keeps the base only up to and including its
				// first separator; for example base "dir\sub" and "/x.png" give "dir\x.png".
				if (reference.StartsWith("/", System.StringComparison.Ordinal) || reference.StartsWith("\\", System.StringComparison.Ordinal))
				{
					index = basePath.IndexOf("/", System.StringComparison.Ordinal);
					if (index < 0)
					{
						index = basePath.IndexOf("\\", System.StringComparison.Ordinal);
					}
					if (index >= 0)
					{
						basePath = StringUtil.Substring(basePath, 0, index + 1);
					}
					reference = StringUtil.Substring(reference, 1);
				}
				// Otherwise a forward slash joins the two when the base lacks a trailing
				// separator, so "images" and "a.png" give "images/a.png".
				if (!basePath.EndsWith("/", System.StringComparison.Ordinal) && !basePath.EndsWith("\\", System.StringComparison.Ordinal))
				{
					basePath = basePath + "/";
				}
				result = basePath + reference;
			}
			return result;
		}

		///
		/// <summary>
		/// Forwards a message event to the listener.
		/// </summary>
		///
		public override void OnMessage(String text, int code, String detail, String extra)
		{
			if (listener != null)
			{
				// The extra argument is not passed to the listener.
				listener.OnMessage(text, code, detail);
			}
			return;
		}

		///
		/// <summary>
		/// Forwards a log event to the listener.
		/// </summary>
		///
		public override void OnLog(int level, String message)
		{
			if (listener != null)
			{
				listener.OnLog(level, message);
			}
			return;
		}

		///
		/// <summary>
		/// Forwards a progress start event to the listener.
		/// </summary>
		///
		public override void OnProgressStart(int index)
		{
			if (listener != null)
			{
				listener.OnProgressStart(index);
			}
			return;
		}

		///
		/// <summary>
		/// Keeps the transferred data and forwards it to the listener.
		/// </summary>
		///
		public override void OnDataReceived(int index, long position, byte[] data)
		{
			// The latest data block is stored before forwarding, whether or not a listener is
			// attached.
			transferBytes = data;
			if (listener != null)
			{
				// The percentage passed to the listener comes from the transfer entry at the same
				// index.
				listener.OnDataReceived(index, position, transfers[index].GetPercent(position), data);
			}
			return;
		}

		///
		/// <summary>
		/// Forwards a finished event to the listener.
		/// </summary>
		///
		public override void OnFinished(int index)
		{
			if (listener != null)
			{
				listener.OnFinished(index);
			}
			return;
		}

		///
		/// <summary>
		/// Forwards a status event to the listener.
		/// </summary>
		///
		public override void OnStatus(int code, String text)
		{
			if (listener != null)
			{
				listener.OnStatus(code, text);
			}
			return;
		}

		///
		/// <summary>
		/// Appends text of the document to the plain text and HTML bodies.
		/// </summary>
		///
		public void AppendText(String text)
		{
			bool lastWasSpace = false;
			char last;

			// Whitespace collapsing continues across calls: a plain text buffer ending in a space
			// or newline counts as if the last character had been whitespace.
			if (plainText.GetLength() > 0)
			{
				last = StringUtil.CharAt(plainText, plainText.GetLength() - 1);
				if (last == ' ' || last == '\n')
				{
					lastWasSpace = true;
				}
			}
			// Text inside STYLE with RemoveStyleContent on, or inside an excluded tag, goes to
			// neither body.
			if (removeStyleContent && inStyle)
			{
				return;
			}
			if (excludedTag.Length > 0)
			{
				return;
			}
			for (int index = 0; index < text.Length; index++)
			{
				char c = text[index];
				switch (c)
				{
				case '\t':
				case '\n':
				case '\r':
				case ' ':
					htmlText.Append(c);
					// HTML keeps every whitespace character; plain text keeps them only inside PRE
					// and otherwise folds each run into one space, so "a \n\t b" gives "a b".
					if (inPre)
					{
						plainText.Append(c);
					}
					else if (!lastWasSpace)
					{
						plainText.Append(' ');
					}
					lastWasSpace = true;
					break;
				// The marker characters set by DecodeEntity become the literal character in plain
				// text and are written back as the entity in HTML, so decoded text cannot add
				// markup.
				case '\u0001':
					plainText.Append('<');
					lastWasSpace = false;
					htmlText.Append("&lt;");
					break;
				case '\u0002':
					plainText.Append('>');
					lastWasSpace = false;
					htmlText.Append("&gt;");
					break;
				case '\u0003':
					plainText.Append('&');
					lastWasSpace = false;
					htmlText.Append("&amp;");
					break;
				// The non-breaking space counts as whitespace, so a following run of spaces adds
				// nothing more to the plain text.
				case '\u0004':
					plainText.Append(' ');
					lastWasSpace = true;
					htmlText.Append("&nbsp;");
					break;
				case '\u0005':
					plainText.Append('"');
					lastWasSpace = false;
					htmlText.Append("&quot;");
					break;
				default:
					plainText.Append(c);
					lastWasSpace = false;
					htmlText.Append(c);
					break;
				}
			}
			return;
		}

		///
		/// <summary>
		/// Ignores a declaration.
		/// </summary>
		///
		public void OnDeclaration(String name, String value)
		{
			return;
		}

		///
		/// <summary>
		/// Ignores a close tag notification.
		/// </summary>
		///
		public void OnCloseTag(String name)
		{
			return;
		}

		///
		/// <summary>
		/// Appends text to the HTML body, separating the plain text by a space.
		/// </summary>
		///
		public void AppendSpacedText(String text)
		{
			char last;
			if (plainText.GetLength() > 0)
			{
				last = StringUtil.CharAt(plainText, plainText.GetLength() - 1);
				// The text goes only into the HTML; the plain text just gets one separating space
				// unless it already ends in a space or newline.
				if (last != ' ' && last != '\n')
				{
					plainText.Append(' ');
				}
			}
			htmlText.Append(text);

			return;
		}

		///
		/// <summary>
		/// Replaces the known entities by marker characters.
		/// </summary>
		///
		public void DecodeEntity(String name, String[] result)
		{
			// Only lt, gt, amp, nbsp and quot are replaced, case-insensitively, by the markers
			// AppendText and WriteOpenTag turn back; for any other name result is left as it is.
			if (StringUtil.EqualsIgnoreCase(name, "lt"))
			{
				result[0] = "\u0001";
			}
			else if (StringUtil.EqualsIgnoreCase(name, "gt"))
			{
				result[0] = "\u0002";
			}
			else if (StringUtil.EqualsIgnoreCase(name, "amp"))
			{
				result[0] = "\u0003";
			}
			else if (StringUtil.EqualsIgnoreCase(name, "nbsp"))
			{
				result[0] = "\u0004";
			}
			else if (StringUtil.EqualsIgnoreCase(name, "quot"))
			{
				result[0] = "\u0005";
			}
			return;
		}

		///
		/// <summary>
		/// Writes an open tag, replacing local image and style references by content ids.
		/// </summary>
		///
		public void WriteOpenTag(String namespaceUri, String prefix, String name, bool isEmpty)
		{
			htmlText.Append("<").Append(name);
			bool isImg = StringUtil.EqualsIgnoreCase(name, "IMG");
			bool isLink = StringUtil.EqualsIgnoreCase(name, "LINK");
			bool isBody = StringUtil.EqualsIgnoreCase(name, "BODY");
			bool isBase = StringUtil.EqualsIgnoreCase(name, "BASE");
			int index;
			XmlAttribute2 attribute;
			String attributeName;
			String value;
			bool isRemote;
			char quote;
			String contentId;
			char[] chars;

			// PRE and STYLE state is set here and cleared in WriteCloseTag; the same tag nested
			// twice is cleared by the first close.
			if (StringUtil.EqualsIgnoreCase(name, "PRE"))
			{
				inPre = true;
			}
			if (StringUtil.EqualsIgnoreCase(name, "Style"))
			{
				inStyle = true;
			}
			// The first listed tag that matches is recorded, and no new match is checked while one
			// is open.
			if (excludeTags.Length > 0 && excludedTag.Length == 0)
			{
				for (index = 0; index < excludeTags.Length; index++)
				{
					if (StringUtil.EqualsIgnoreCase(name, excludeTags[index]))
					{
						excludedTag = excludeTags[index];
						break;
					}
				}
			}
			for (index = 0; index < parser.Attributes.Count; index++)
			{
				attribute = (XmlAttribute2)parser.Attributes[index];
				attributeName = attribute.GetLocalName();
				value = attribute.GetValue();
				if ((value.ToLower(CultureInfo.InvariantCulture)).StartsWith("file:///", System.StringComparison.Ordinal))
				{
					value = StringUtil.Substring(value, 8);
				}
				htmlText.Append(" " + attributeName);
				// An attribute with an empty value is written by name only, without "=" or quotes.
				if (value.Length <= 0)
				{
					continue;
				}
				// A value containing "://" is remote and stays unchanged; a local value also
				// counts as remote when the current base is remote, unless it is a data URI.
				isRemote = value.IndexOf("://", System.StringComparison.Ordinal) >= 0;
				if (!isRemote && !StringUtil.IsNullOrEmpty(baseHref) && !value.StartsWith("data:", System.StringComparison.Ordinal))
				{
					isRemote = baseHref.IndexOf("://", System.StringComparison.Ordinal) >= 0;
				}
				// Single quotes are used when the value contains a double quote after its first
				// character; otherwise double quotes are used.
				quote = value.IndexOf("\"", System.StringComparison.Ordinal) > 0 ? '\'' : '"';
				htmlText.Append("=" + quote);
				if (isImg && !isRemote && StringUtil.EqualsIgnoreCase(attributeName, "SRC"))
				{
					if (value.StartsWith("data:", System.StringComparison.Ordinal))
					{
						if (convertImgDataToCid)
						{
							contentId = this.AddDataUriImage(value);
							// A failed conversion raises a status event and writes an empty value,
							// leaving the image reference empty in the HTML.
							if (StringUtil.IsNullOrEmpty(contentId))
							{
								OnStatus(0, "Failed to convert IMG data to CID: " + value);
							}
							else
							{
								htmlText.Append("cid:" + contentId);
							}
						}
						else
						{
							htmlText.Append(value);
						}
					}
					else
					{
						// A local image source is resolved against the base and replaced by the
						// cid: of its image entry.
						htmlText.Append("cid:" + AddImage(-1, CombineUrl(baseHref, value)));
					}
				}
				else if (isLink && !isRemote && StringUtil.EqualsIgnoreCase(attributeName, "HREF") && value[0] != '/')
				{
					htmlText.Append("cid:" + AddRelatedFile(-1, CombineUrl(baseHref, value)));
				}
				else if (isBody && !isRemote && StringUtil.EqualsIgnoreCase(attributeName, "BACKGROUND"))
				{
					// BACKGROUND with an image extension becomes an image part; any other file
					// becomes a related file.
					if (IsImageFile(value))
					{
						htmlText.Append("cid:" + AddImage(-1, CombineUrl(baseHref, value)));
					}
					else
					{
						htmlText.Append("cid:" + AddRelatedFile(-1, CombineUrl(baseHref, value)));
					}
				}
				else if (isBase && StringUtil.EqualsIgnoreCase(attributeName, "HREF"))
				{
					// The BASE value is written unchanged and applies only to tags that come after
					// it.
					baseHref = value;
					htmlText.Append(value);
				}
				else
				{
					// Ordinary values get the entity markers turned back into entities so the
					// rebuilt HTML stays escaped.
					chars = value.ToCharArray();
					for (int position = 0; position < chars.Length; position++)
					{
						switch (chars[position])
						{
						case '\u0001':
							htmlText.Append("&lt;");
							break;
						case '\u0002':
							htmlText.Append("&gt;");
							break;
						case '\u0003':
							htmlText.Append("&amp;");
							break;
						case '\u0004':
							htmlText.Append("&nbsp;");
							break;
						case '\u0005':
							htmlText.Append("&quot;");
							break;
						default:
							htmlText.Append(chars[position]);
							break;
						}
					}
				}
				htmlText.Append(quote);
			}
			htmlText.Append(">");
			// P adds a blank line to the plain text, other block and list tags add a line break,
			// and table cells and list items are indented by two spaces.
			if (StringUtil.EqualsIgnoreCase(name, "P"))
			{
				plainText.Append("\r\n\r\n");
			}
			else if (StringUtil.EqualsIgnoreCase(name, "BR") || StringUtil.EqualsIgnoreCase(name, "LI") || StringUtil.EqualsIgnoreCase(name, "DT") || StringUtil.EqualsIgnoreCase(name, "DD") || StringUtil.EqualsIgnoreCase(name, "UL") || StringUtil.EqualsIgnoreCase(name, "H1") || StringUtil.EqualsIgnoreCase(name, "H2") || StringUtil.EqualsIgnoreCase(name, "H3") || StringUtil.EqualsIgnoreCase(name, "H4") || StringUtil.EqualsIgnoreCase(name, "H5") || StringUtil.EqualsIgnoreCase(name, "H6") || StringUtil.EqualsIgnoreCase(name, "H7") || StringUtil.EqualsIgnoreCase(name, "H8") || StringUtil.EqualsIgnoreCase(name, "H9") || StringUtil.EqualsIgnoreCase(name, "DIV") || StringUtil.EqualsIgnoreCase(name, "OL") || StringUtil.EqualsIgnoreCase(name, "TR"))
			{
				plainText.Append("\r\n");
			}
			if (StringUtil.EqualsIgnoreCase(name, "TD") || StringUtil.EqualsIgnoreCase(name, "TH") || StringUtil.EqualsIgnoreCase(name, "LI") || StringUtil.EqualsIgnoreCase(name, "DT") || StringUtil.EqualsIgnoreCase(name, "DD"))
			{
				plainText.Append("  ");
			}

			return;
		}

		///
		/// <summary>
		/// Writes a close tag.
		/// </summary>
		///
		public void WriteCloseTag(String namespaceUri, String prefix, String name, bool isEmpty)
		{
			if (StringUtil.EqualsIgnoreCase(name, "PRE"))
			{
				inPre = false;
			}
			if (StringUtil.EqualsIgnoreCase(name, "Style"))
			{
				inStyle = false;
			}
			// The exclusion ends at the first close tag of that name, case-insensitively, so
			// nested tags of the same name end it early.
			if (StringUtil.EqualsIgnoreCase(name, excludedTag))
			{
				excludedTag = "";
			}
			// Self-closing tags get no separate closing tag, so the rebuilt HTML does not
			// duplicate them.
			if (!isEmpty)
			{
				htmlText.Append("</" + name + ">");
			}

			return;
		}

		///
		/// <summary>
		/// Writes a processing instruction.
		/// </summary>
		///
		public void WriteProcessingInstruction(String text)
		{
			htmlText.Append("<?" + text + ">");

			return;
		}

		///
		/// <summary>
		/// Writes a comment.
		/// </summary>
		///
		public void WriteComment(String text)
		{
			htmlText.Append("<!--" + text + "-->");

			return;
		}

		///
		/// <summary>
		/// Writes a conditional comment or a marked section.
		/// </summary>
		///
		public void WriteConditionalComment(String condition, String content)
		{
			// Conditions starting with "if", or equal to "endif", are written in the short form;
			// anything else is written as a marked section with its content.
			if ((condition.ToLower(CultureInfo.InvariantCulture)).StartsWith("if", System.StringComparison.Ordinal) || StringUtil.EqualsIgnoreCase(condition, "endif"))
			{
				htmlText.Append("<![" + condition + "]>");
			}
			else
			{
				htmlText.Append("<![ " + condition + " [" + content + "]]>");
			}

			return;
		}

		///
		/// <summary>
		/// Writes a declaration.
		/// </summary>
		///
		public void WriteDeclaration(String text)
		{
			htmlText.Append("<!" + text + ">");

			return;
		}

		///
		/// <summary>
		/// Checks the file type
		/// </summary>
		/// <param name="fileName">the file</param>
		/// <returns>true if the file name has an image extension</returns>
		///
		private bool IsImageFile(String fileName)
		{
			// Matches case-insensitively after trimming against .jpg, .jpeg, .png, .gif and .bmp;
			// it chooses between an image part and a related file for BODY BACKGROUND.
			fileName = (fileName.ToLower(CultureInfo.InvariantCulture)).Trim();
			bool result;
			if (fileName.EndsWith(".jpg", System.StringComparison.Ordinal) || fileName.EndsWith(".bmp", System.StringComparison.Ordinal) || fileName.EndsWith(".png", System.StringComparison.Ordinal) || fileName.EndsWith(".gif", System.StringComparison.Ordinal) || fileName.EndsWith(".jpeg", System.StringComparison.Ordinal))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

	}
}
