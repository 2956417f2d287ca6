/*
 * Provides a Gmail-aware IMAP fetch command, a response parser built on a JsonReader, and two
 * small cloneable holders of search text. GmailFetchCommand requests Gmail extension items when
 * fetching, lets its base class handle each parsed event first and then relays the same event to
 * its owner when the owner implements IFetchForwarder. It also folds the filters held in a
 * GmailSearchFilters into a search string. XmlResponseParser decodes incoming response data, feeds
 * it to the reader, and passes reader callbacks on to an IParseListener owner. Options on both
 * classes are read or written by name through a PropertyBag, and a query returns the current value
 * as text.
 */
using System;

namespace CalendarEvents
{
	/// <summary>
	/// Adds no behavior of its own; it only passes owner and context through to ImapSession.
	/// </summary>
	internal class FetchCommandBase : ImapSession
	{
		public FetchCommandBase(object owner, object context) : base(owner, context)
		{
		}
	}

	/// <summary>
	/// Every event override below calls the base handler first and the forwarder second, so the
	/// owner sees each event only after this session has processed it.
	/// </summary>
	internal sealed class GmailFetchCommand : FetchCommandBase, IFetchForwarder, IDriveOperations
	{
		public GmailFetchCommand(object owner, object context) : base(owner, context)
		{
			// The owner becomes the forwarder only when it implements IFetchForwarder; otherwise
			// forwarder stays null and every relay in this class is skipped.
			bool notForwarder = !(owner is IFetchForwarder);
			if (!notForwarder)
			{
				this.forwarder = (IFetchForwarder)owner;
			}
			// Besides the standard IMAP items, each fetched message asks for the Gmail message id,
			// thread id and labels.
			SetFetchOption("(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)");
			// Extension checking starts on and can be read or changed later through the
			// "CheckGmailExtensions" option in GetOption.
			this.checkGmailExtensions = true;
		}

		public void ForwardSegment(string text, int index, string value)
		{
			// The base handler gets a null fourth argument, which the relay call does not carry.
			base.OnMessageLine(text, index, value, null);
			bool noForwarder = this.forwarder == null;
			if (!noForwarder)
			{
				this.forwarder.ForwardSegment(text, index, value);
			}
		}

		public void ForwardLiteralData(int id, long length, int flags, string data)
		{
			// The base takes the length as an int, while the forwarder receives the original long
			// together with the flags, which the base call does not take.
			base.OnBodyData(id, (int)length, data);
			bool noForwarder = this.forwarder == null;
			if (!noForwarder)
			{
				this.forwarder.ForwardLiteralData(id, length, flags, data);
			}
		}

		public override void OnHeader(string name, string value)
		{
			base.OnHeader(name, value);
			bool noForwarder = this.forwarder == null;
			if (!noForwarder)
			{
				this.forwarder.OnHeader(name, value);
			}
		}

		public void ForwardResponseText(string messageId, string labels, string text)
		{
			// The label change is recorded on this instance through OnLabelsChanged before the
			// owner is told.
			this.OnLabelsChanged(messageId, labels, text);
			bool noForwarder = this.forwarder == null;
			if (!noForwarder)
			{
				this.forwarder.ForwardResponseText(messageId, labels, text);
			}
		}

		public override void OnMailboxAdded(string mailbox, string separator, string flags)
		{
			base.OnMailboxAdded(mailbox, separator, flags);
			bool noForwarder = this.forwarder == null;
			if (!noForwarder)
			{
				this.forwarder.OnMailboxAdded(mailbox, separator, flags);
			}
		}

		public override void OnMessagePart(string messageId, long size, string partId, string contentType, string encoding, string fileName, string disposition, string description, string parameters)
		{
			base.OnMessagePart(messageId, size, partId, contentType, encoding, fileName, disposition, description, parameters);
			bool noForwarder = this.forwarder == null;
			if (!noForwarder)
			{
				this.forwarder.OnMessagePart(messageId, size, partId, contentType, encoding, fileName, disposition, description, parameters);
			}
		}

		public override void OnRawResponse(int code, string response)
		{
			// Responses are collected only while captureRawResponses is true, each followed by
			// CRLF; nothing in this class clears the buffer, so it grows across responses.
			bool skip = !this.captureRawResponses;
			if (!skip)
			{
				this.rawResponses.Append(response);
				this.rawResponses.Append("\r\n");
			}
			base.OnRawResponse(code, response);
			skip = (this.forwarder == null);
			if (!skip)
			{
				this.forwarder.OnRawResponse(code, response);
			}
		}

		public override void OnBeginLiteral(int length)
		{
			base.OnBeginLiteral(length);
			bool noForwarder = this.forwarder == null;
			if (!noForwarder)
			{
				this.forwarder.OnBeginLiteral(length);
			}
		}

		public override void OnEndLiteral(int length)
		{
			base.OnEndLiteral(length);
			bool noForwarder = this.forwarder == null;
			if (!noForwarder)
			{
				this.forwarder.OnEndLiteral(length);
			}
		}

		public override void ForwardNamedValue(int index, string value)
		{
			base.ForwardNamedValue(index, value);
			bool noForwarder = this.forwarder == null;
			if (!noForwarder)
			{
				this.forwarder.ForwardNamedValue(index, value);
			}
		}

		/// <summary>
		/// Appends the Gmail filters in a fixed order: X-GM-RAW, X-GM-MSGID, X-GM-THRID, then
		/// X-GM-LABELS. Before each one a single space is added, unless criteria is empty or
		/// already ends in a space. When all four filters are empty, the criteria come back
		/// unchanged.
		/// </summary>
		protected internal override string FormatSearchCriteria(string criteria)
		{
			string labels;
			// The label filter is tested before its parentheses are stripped, so a filter of "()"
			// passes this check but still adds nothing further down.
			bool noFilters = this.searchFilters.GetRawSearch().Length <= 0 && this.searchFilters.GetMsgIdFilter().Length <= 0 && this.searchFilters.GetThreadIdFilter().Length <= 0 && !(this.searchFilters.GetLabelFilter().Length > 0);
			if (!noFilters)
			{
				bool skip = this.searchFilters.GetRawSearch().Length <= 0;
				if (!skip)
				{
					skip = (criteria.Length <= 0 || criteria.EndsWith(" "));
					if (!skip)
					{
						criteria += " ";
					}
					// Backslashes are doubled before quotes are escaped, because the reverse order
					// would double the backslash added for each quote. Example: a"b\c becomes
					// X-GM-RAW "a\"b\\c".
					criteria = criteria + "X-GM-RAW \"" + this.searchFilters.GetRawSearch().Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
				}
				skip = (this.searchFilters.GetMsgIdFilter().Length <= 0);
				if (!skip)
				{
					skip = (criteria.Length <= 0 || criteria.EndsWith(" "));
					if (!skip)
					{
						criteria += " ";
					}
					// Message and thread ids are appended as stored, with no quoting.
					criteria = criteria + "X-GM-MSGID " + this.searchFilters.GetMsgIdFilter();
				}
				skip = (this.searchFilters.GetThreadIdFilter().Length <= 0);
				if (!skip)
				{
					skip = (criteria.Length <= 0 || criteria.EndsWith(" "));
					if (!skip)
					{
						criteria += " ";
					}
					criteria = criteria + "X-GM-THRID " + this.searchFilters.GetThreadIdFilter();
				}
				// One leading "(" and one trailing ")" are removed independently. "(work inbox)"
				// yields X-GM-LABELS work inbox, while "()" shrinks to empty and adds nothing.
				labels = this.searchFilters.GetLabelFilter();
				skip = !labels.StartsWith("(");
				if (!skip)
				{
					labels = labels.Substring(1);
				}
				skip = !labels.EndsWith(")");
				if (!skip)
				{
					labels = labels.Substring(0, labels.Length - 1);
				}
				skip = (labels.Length <= 0);
				if (!skip)
				{
					skip = (criteria.Length <= 0 || criteria.EndsWith(" "));
					if (!skip)
					{
						criteria += " ";
					}
					criteria = criteria + "X-GM-LABELS " + labels;
				}
			}
			string result = criteria;
			return result;
		}

		public void ForwardRawCommand(string command)
		{
			this.SetAuthorizationIdentity(command);
		}

		public void SetSearchCriteria(string value)
		{
			this.searchCriteria.Add(value);
		}

		public void AddThreadId(string threadId)
		{
			this.threadIds.Add(threadId);
		}

		public void AddLabel(string label)
		{
			this.labels.Add(label);
		}

		/// <summary>
		/// Before base handling and the relay, the thread id, the label list and the Gmail message
		/// id are stored in this instance's buffers.
		/// </summary>
		public override void OnMessageInfo(string messageId, string subject, string from, string date, string flags, long size, string threadId, string labelList, string gmailMessageId)
		{
			this.AddThreadId(threadId);
			this.AddLabel(labelList);
			this.SetSearchCriteria(gmailMessageId);
			base.OnMessageInfo(messageId, subject, from, date, flags, size, threadId, labelList, gmailMessageId);
			bool noForwarder = this.forwarder == null;
			if (!noForwarder)
			{
				this.forwarder.OnMessageInfo(messageId, subject, from, date, flags, size, threadId, labelList, gmailMessageId);
			}
		}

		/// <summary>
		/// For "CheckGmailExtensions", a query returns the flag as text and a set stores the bool
		/// value and returns "". For "Idle", a query returns IsReady() as text, and a set stores
		/// nothing and returns "". Any other name goes to the base.
		/// </summary>
		protected internal override string GetOption(PropertyBag option)
		{
			string result;
			bool otherOption = !option.NameEquals("CheckGmailExtensions");
			if (!otherOption)
			{
				bool isSet = !option.IsQuery();
				if (!isSet)
				{
					result = this.checkGmailExtensions.ToString();
					return result;
				}
				this.checkGmailExtensions = option.GetBoolValue();
			}
			else
			{
				bool notIdle = !option.NameEquals("Idle");
				if (!notIdle)
				{
					bool isSet = !option.IsQuery();
					if (!isSet)
					{
						result = this.IsReady().ToString();
						return result;
					}
					result = "";
					return result;
				}
				else
				{
					result = base.GetOption(option);
					return result;
				}
			}
			result = "";
			return result;
		}

		private bool checkGmailExtensions;

		private bool captureRawResponses;

		private GmailSearchFilters searchFilters = new GmailSearchFilters();

		private TextBuffer searchCriteria = new TextBuffer();

		private TextBuffer threadIds = new TextBuffer();

		private TextBuffer labels = new TextBuffer();

		private TextBuffer rawResponses = new TextBuffer();

		private IFetchForwarder forwarder = null;
	}

	/// <summary>
	/// The owner becomes the listener only when it implements IParseListener; with no listener,
	/// every Forward method below does nothing.
	/// </summary>
	internal class XmlResponseParser : ResponseHandlerBase, IResponseParser
	{
		public XmlResponseParser(object owner, object context) : base(owner, context)
		{
			bool notListener = !(owner is IParseListener);
			if (!notListener)
			{
				this.listener = (IParseListener)owner;
			}
			// The reader has to exist before ResetParser runs, because ResetParser calls
			// reader.Reset.
			this.reader = new JsonReader(this, this.parserContext);
			// A DriveException from this first reset is swallowed, so construction still
			// completes.
			try
			{
				this.ResetParser();
			}
			catch (DriveException)
			{
			}
		}

		/// <summary>
		/// The reader is disposed before the base releases its own resources.
		/// </summary>
		public override void ReleaseResources(bool disposing)
		{
			bool noReader = this.reader == null;
			if (!noReader)
			{
				this.reader.Dispose();
			}
			base.ReleaseResources(disposing);
		}

		public bool GetRequireJsonContent()
		{
			bool result = this.requireJsonContent;
			return result;
		}

		public void SetRequireJsonContent(bool value)
		{
			this.requireJsonContent = value;
		}

		/// <summary>
		/// Each named option either returns its current value as text when queried or is set from
		/// the bag and yields "". Most flags live on the reader. Names not listed here are passed
		/// to the base.
		/// </summary>
		protected internal override string ProcessParserOption(PropertyBag option)
		{
			string result;
			bool other = !option.NameEquals("CacheContent");
			if (!other)
			{
				bool isSet = !option.IsQuery();
				if (!isSet)
				{
					result = this.reader.GetCacheContent().ToString();
					return result;
				}
				this.reader.SetCacheContent(option.GetBoolValue());
			}
			else
			{
				bool notRequireJson = !option.NameEquals("RequireJSONContentType");
				if (!notRequireJson)
				{
					bool isSet = !option.IsQuery();
					if (!isSet)
					{
						result = this.GetRequireJsonContent().ToString();
						return result;
					}
					this.SetRequireJsonContent(option.GetBoolValue());
				}
				else
				{
					bool notRawString = !option.NameEquals("ReturnRawString");
					if (!notRawString)
					{
						bool isSet = !option.IsQuery();
						if (!isSet)
						{
							// ReturnRawString is stored inverted as the reader's BuildDom flag:
							// setting it true turns DOM building off, and a query reports the
							// inverse of BuildDom.
							result = (!this.reader.GetBuildDom()).ToString();
							return result;
						}
						this.reader.SetBuildDom(!option.GetBoolValue());
					}
					else
					{
						bool notAttachedFile = !option.NameEquals("AttachedFile");
						if (!notAttachedFile)
						{
							bool isSet = !option.IsQuery();
							if (!isSet)
							{
								result = this.GetAttachedFile();
								return result;
							}
							this.SetAttachedFile(option.GetStringValue());
						}
						else
						{
							bool notIgnoreExtra = !option.NameEquals("IgnoreExtraChars");
							if (!notIgnoreExtra)
							{
								bool isSet = !option.IsQuery();
								if (!isSet)
								{
									result = this.reader.GetIgnoreExtraChars().ToString();
									return result;
								}
								this.reader.SetIgnoreExtraChars(option.GetBoolValue());
							}
							else
							{
								bool notStreaming = !option.NameEquals("SupportStreamingInput");
								if (!notStreaming)
								{
									bool isSet = !option.IsQuery();
									if (!isSet)
									{
										result = this.supportStreamingInput.ToString();
										return result;
									}
									// This flag is held here rather than on the reader, because
									// ParseContent reads it to decide whether to reset the reader.
									this.supportStreamingInput = option.GetBoolValue();
								}
								else
								{
									bool notBrackets = !option.NameEquals("FireEventsOnBrackets");
									if (!notBrackets)
									{
										bool isSet = !option.IsQuery();
										if (!isSet)
										{
											result = this.reader.GetFireEventsOnBrackets().ToString();
											return result;
										}
										this.reader.SetFireEventsOnBrackets(option.GetBoolValue());
									}
									else
									{
										bool notXText = !option.NameEquals("FireCharactersByXText");
										if (!notXText)
										{
											bool isSet = !option.IsQuery();
											if (!isSet)
											{
												result = this.reader.GetFireCharactersByXText().ToString();
												return result;
											}
											this.reader.SetFireCharactersByXText(option.GetBoolValue());
										}
										else
										{
											bool notZeroBased = !option.NameEquals("XPathZeroBased");
											if (!notZeroBased)
											{
												bool isSet = !option.IsQuery();
												if (!isSet)
												{
													result = this.reader.GetXPathZeroBased().ToString();
													return result;
												}
												this.reader.SetXPathZeroBased(option.GetBoolValue());
											}
											else
											{
												result = base.ProcessParserOption(option);
												return result;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			result = "";
			return result;
		}

		/// <summary>
		/// Sets content length to -1, clears the marker and error code, sets parse state 4, sets
		/// the content type to "text/xml" and resets the reader. With RequireJSONContentType on,
		/// ProcessResponse then throws unless the content type is changed to one containing "json"
		/// before data arrives.
		/// </summary>
		public void ResetParser()
		{
			this.SetContentLength(-1L);
			this.contentMarker = "";
			this.SetErrorCode(ErrorCodes.None);
			this.SetParseState(4);
			this.SetContentType("text/xml");
			this.reader.Reset();
		}

		/// <summary>
		/// When streaming input is off, the reader is reset before each call, so every call parses
		/// on its own. When it is on, successive calls continue in the same reader state.
		/// </summary>
		public void ParseContent(string content)
		{
			this.LoadContent(content, !this.supportStreamingInput);
		}

		/// <summary>
		/// Open tags, close tags and data blocks map to parse states 1, 2 and 5, and all of them go
		/// through ProcessResponse.
		/// </summary>
		public override void ParseOpenTag(string data)
		{
			this.ProcessResponse(1, data);
		}

		public override void ParseCloseTag(string data)
		{
			this.ProcessResponse(2, data);
		}

		public override void ParseDataBlock(string data)
		{
			this.ProcessResponse(5, data);
		}

		/// <summary>
		/// The data and state are stored before the content-type check, so they remain recorded
		/// even when the check throws.
		/// </summary>
		private void ProcessResponse(int state, string data)
		{
			this.SetResponseData(data);
			this.SetParseState(state);
			bool jsonOptional = !this.GetRequireJsonContent();
			if (!jsonOptional)
			{
				// The check is a case-sensitive substring match, so "application/json" passes
				// while "Application/JSON" fails.
				bool isJson = this.GetContentType().IndexOf("json") >= 0;
				if (!isJson)
				{
					string text = "Server returned unexpected content type \"" + this.GetContentType() + "\".";
					throw new DriveException(10232, text);
				}
			}
			// The data is decoded and then loaded with reset set to true, so each chunk that comes
			// through here starts a fresh parse.
			this.LoadContent(ContentDecoder.Decode(this.GetResponseData()), true);
		}

		/// <summary>
		/// Parses the content, then checks the marker path if one is set. When the parsed result
		/// contains that path, the reader is moved there and a DriveException with code 0 and the
		/// reader's error text is thrown, leaving the reader positioned at the marker.
		/// </summary>
		private void LoadContent(string content, bool reset)
		{
			bool keep = !reset;
			if (!keep)
			{
				this.reader.Reset();
			}
			this.reader.Parse(content);
			keep = (this.contentMarker.Length <= 0);
			if (!keep)
			{
				bool markerFound = this.reader.HasPath(this.contentMarker);
				if (markerFound)
				{
					this.reader.SetPath(this.contentMarker);
					throw new DriveException(0, this.reader.GetErrorText());
				}
			}
		}

		public void SetStreamingMode(bool value)
		{
			this.reader.SetStreaming(value);
		}

		public ObjectList GetParsedResult()
		{
			ObjectList result = this.reader.GetObjects();
			return result;
		}

		public string GetRawText()
		{
			string result = this.reader.GetRawText();
			return result;
		}

		public string GetContentValue()
		{
			string result = this.reader.GetValue();
			return result;
		}

		public void SetCurrentText(string path)
		{
			this.reader.SetPath(path);
		}

		public string GetErrorMessage()
		{
			string result = this.reader.GetErrorText();
			return result;
		}

		/// <summary>
		/// An empty marker turns the error-path check in LoadContent off; ResetParser sets it back
		/// to empty.
		/// </summary>
		public void SetContentMarker(string marker)
		{
			this.contentMarker = marker;
		}

		public override void ForwardTagText(int index, string text)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.OnTagText(index, text);
			}
		}

		/// <summary>
		/// The fourth argument is dropped; the listener receives only name, index and value.
		/// </summary>
		public override void ForwardAttributes(string name, int index, string value, string extra)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.OnAttributes(name, index, value);
			}
		}

		public override void ForwardElementStart(int index, string name)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.OnElementStart(index, name);
			}
		}

		public override void ForwardElementEnd(int index, string name)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.OnElementEnd(index, name);
			}
		}

		/// <summary>
		/// Name/value events reach the listener only while pendingRequest is null.
		/// </summary>
		public override void ForwardNameValue(string name, string value)
		{
			bool hasListener = this.listener != null;
			if (hasListener)
			{
				bool noRequest = this.pendingRequest == null;
				if (noRequest)
				{
					this.listener.OnNameValue(name, value);
				}
			}
		}

		public override void ForwardFlagArray(string name, bool[] flags)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.OnFlagArray(name, flags);
			}
		}

		/// <summary>
		/// Like ForwardNameValue, entries are held back while pendingRequest is non-null.
		/// </summary>
		public override void ForwardEntry(string name, string value, string type, string path, string parent, bool isArray)
		{
			bool hasListener = this.listener != null;
			if (hasListener)
			{
				bool noRequest = this.pendingRequest == null;
				if (noRequest)
				{
					this.listener.OnEntry(name, value, type, path, parent, isArray);
				}
			}
		}

		public override void ForwardTextSpan(string text, int index, string value)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.OnTextSpan(text, index, value);
			}
		}

		public void ForwardBinaryData(byte[] data)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.OnBinaryData(data);
			}
		}

		public void ForwardEncodedText(string text)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.OnEncodedText(text);
			}
		}

		public void ForwardRawText(string text)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.OnRawText(text);
			}
		}

		public void ForwardHeader(string header)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.OnHeader(header);
			}
		}

		private bool requireJsonContent = false;

		private bool supportStreamingInput = false;

		private static byte[] utf8Preamble = new byte[]
		{
			239,
			187,
			191
		};

		private JsonReader reader;

		private IParseListener listener;

		private string contentMarker;
	}

	/// <summary>
	/// Adds no behavior beyond the XmlResponseParser constructor.
	/// </summary>
	internal sealed class DefaultXmlResponseParser : XmlResponseParser
	{
		public DefaultXmlResponseParser(object owner, object context) : base(owner, context)
		{
		}
	}

	internal sealed class ImapFetchCriteria : ICloneable
	{
		public ImapFetchCriteria()
		{
		}

		public string GetCriteria()
		{
			string result = this.criteria.GetText();
			return result;
		}

		public void AddCriterion(string criterion)
		{
			this.criteria.Add(criterion);
		}

		public string GetOptions()
		{
			string result = this.options.GetText();
			return result;
		}

		public void AddOption(string option)
		{
			this.options.Add(option);
		}

		public void SetOptionCount(int count)
		{
			this.options.SetLength(count);
		}

		/// <summary>
		/// MemberwiseClone copies only references, so a clone shares the same criteria and options
		/// buffers, and adding to one is visible through the other.
		/// </summary>
		public object Clone()
		{
			object result = base.MemberwiseClone();
			return result;
		}

		private TextBuffer criteria = new TextBuffer();

		private TextBuffer options = new TextBuffer();
	}

	internal sealed class GmailSearchFilters : ICloneable
	{
		public GmailSearchFilters()
		{
			// The constructor starts all four filters cleared, so FormatSearchCriteria adds
			// nothing until text is placed in them.
			this.ClearFilters();
		}

		public void ClearFilters()
		{
			this.msgIdFilter.Clear();
			this.rawSearch.Clear();
			this.threadIdFilter.Clear();
			this.labelFilter.Clear();
		}

		public string GetMsgIdFilter()
		{
			string result = this.msgIdFilter.GetText();
			return result;
		}

		public string GetRawSearch()
		{
			string result = this.rawSearch.GetText();
			return result;
		}

		public string GetThreadIdFilter()
		{
			string result = this.threadIdFilter.GetText();
			return result;
		}

		public string GetLabelFilter()
		{
			string result = this.labelFilter.GetText();
			return result;
		}

		/// <summary>
		/// This is a shallow copy, so a clone shares all four filter buffers with the original, and
		/// ClearFilters on either one clears both.
		/// </summary>
		public object Clone()
		{
			object result = base.MemberwiseClone();
			return result;
		}

		private TextBuffer msgIdFilter = new TextBuffer();

		private TextBuffer rawSearch = new TextBuffer();

		private TextBuffer threadIdFilter = new TextBuffer();

		private TextBuffer labelFilter = new TextBuffer();
	}
}
