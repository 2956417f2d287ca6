/*
 * Builds and signs storage requests on top of ContentHandlerAdapter, and checks their responses.
 * SetHeader stores the eleven standard headers in their own buffers and all other names in two
 * parallel list pairs, while AddCustomHeader fills queryPairs, which feed the URL query string.
 * When headers are written, WriteAuthorizationHeader first builds a string to sign in one of four
 * layouts, chosen by AuthScheme and IsCurrentApiVersion. It signs that string with the account
 * key, and the other headers follow. Initialize and ClearHeaders reset this state, and
 * GetSourceContent reads or writes named settings.
 */
using System;
namespace Azure.Storage
{
	internal class StorageRequest : ContentHandlerAdapter
	{
		/// <summary>
		/// A value of 0 selects the full canonical layout in WriteAuthorizationHeader, and any
		/// other value selects the lite layout. The constructor sets 0, and Initialize does not
		/// change it.
		/// </summary>
		protected internal int AuthScheme;
		/// <summary>
		/// When above 0, ApplyTimeout adds a timeout query pair. Initialize resets this to 0, and
		/// the AzureTimeout setting writes it.
		/// </summary>
		protected internal int TimeoutSeconds;
		/// <summary>
		/// Set by Abort and cleared by ClearHeaders. ValidateResponse throws error 301 while it is
		/// set.
		/// </summary>
		private bool interrupted;
		private bool alternateScheme;
		protected internal bool DebugTrace;
		/// <summary>
		/// Each names list is kept index-aligned with its values list by SetHeader. Both pairs are
		/// written out, but only the ms pair is read when the canonicalized headers are built.
		/// </summary>
		private StringList msHeaderNames = new StringList();
		private StringList msHeaderValues = new StringList();
		private StringList otherHeaderNames = new StringList();
		private StringList otherHeaderValues = new StringList();
		private TextBuffer contentEncoding = new TextBuffer();
		private TextBuffer contentLanguage = new TextBuffer();
		private TextBuffer contentLength = new TextBuffer();
		private TextBuffer contentMd5 = new TextBuffer();
		private TextBuffer date = new TextBuffer();
		private TextBuffer ifModifiedSince = new TextBuffer();
		private TextBuffer ifNoneMatch = new TextBuffer();
		private TextBuffer ifUnmodifiedSince = new TextBuffer();
		private TextBuffer range = new TextBuffer();
		private TextBuffer accountName = new TextBuffer();
		private TextBuffer accountKey = new TextBuffer();
		/// <summary>
		/// Pattern that SignRequest hands to dateFormatter. It is set through the DateFormat
		/// setting.
		/// </summary>
		private TextBuffer dateFormat = new TextBuffer();
		private DateFormatter dateFormatter = new DateFormatter();
		protected internal TextBuffer RequestUrl = new TextBuffer();
		protected internal TextBuffer ETag = new TextBuffer();
		protected internal TextBuffer ContentType = new TextBuffer();
		protected internal TextBuffer IfMatch = new TextBuffer();
		protected internal TextBuffer UnreservedChars = new TextBuffer();
		protected internal TextBuffer PendingBody = new TextBuffer();
		protected internal TextBuffer ApiVersion = new TextBuffer();
		protected internal TextBuffer DataServiceVersion = new TextBuffer();
		protected internal TextBuffer MaxDataServiceVersion = new TextBuffer();
		protected internal TextBuffer ResponseHeaders = new TextBuffer();
		protected internal TextBuffer LastModified = new TextBuffer();
		protected internal TextBuffer Host = new TextBuffer();
		/// <summary>
		/// ValidateResponse throws unless s() finds the response code in this text.
		/// </summary>
		protected internal TextBuffer ValidErrorCodes = new TextBuffer();
		protected internal ObjectList QueryParameters = new ObjectList();
		/// <summary>
		/// Holds HeaderPair entries in insertion order. A name may repeat; its values are joined
		/// when the URL and the canonical resource are built.
		/// </summary>
		private ObjectList queryPairs = new ObjectList();
		/// <summary>
		/// Set only when the parent passed to the constructor is a RequestOwner; otherwise it stays
		/// null.
		/// </summary>
		private RequestOwner owner = null;

		public StorageRequest(object parent, object state) : base(parent, state)
		{
			// Set before Initialize runs, and Initialize leaves it alone, so a new request starts
			// with the full layout.
			this.SetAuthScheme(0);
			this.dateFormatter.F();
			bool notOwner = !(parent is RequestOwner);
			if (!notOwner)
			{
				this.owner = (RequestOwner)parent;
			}
			try
			{
				// Initialize is virtual, so a subclass override runs here, before the subclass
				// constructor body.
				this.Initialize();
			}
			catch (StorageException)
			{
			}
		}

		public string GetAccountName()
		{
			string result = this.accountName.d();
			return result;
		}

		public string GetAccountKey()
		{
			string result = this.accountKey.d();
			return result;
		}

		public int GetAuthScheme()
		{
			int result = this.AuthScheme;
			return result;
		}

		public string GetRawHeaders()
		{
			string result = this.ResponseHeaders.d();
			return result;
		}

		public int SetAccountKey(string value)
		{
			this.accountKey.J(value);
			this.accountKey.J();
			int result = 0;
			return result;
		}

		public int SetAccountName(string value)
		{
			this.accountName.J(value);
			this.accountName.J();
			int result = 0;
			return result;
		}

		public int SetAuthScheme(int value)
		{
			this.AuthScheme = value;
			int result = 0;
			return result;
		}

		/// <summary>
		/// The Authorization header is computed first from the current header and query state, so
		/// every SetHeader and AddCustomHeader call must come before this. Changes made after this
		/// call are not reflected in the signature.
		/// </summary>
		protected internal override void WriteRequestHeaders(HeaderWriter writer)
		{
			this.WriteAuthorizationHeader(writer);
			int index;
			// Standard headers go out in a fixed order, each only when F("") on its buffer returns
			// false. The other-name list follows, then the ms-name list.
			bool isEmpty = this.contentEncoding.F("");
			if (!isEmpty)
			{
				writer.hQ("Content-Encoding: ");
				writer.hQ(this.contentEncoding.d());
				writer.hQ("\r\n");
			}
			isEmpty = this.contentLanguage.F("");
			if (!isEmpty)
			{
				writer.hQ("Content-Language: ");
				writer.hQ(this.contentLanguage.d());
				writer.hQ("\r\n");
			}
			isEmpty = this.contentMd5.F("");
			if (!isEmpty)
			{
				writer.hQ("Content-MD5: ");
				writer.hQ(this.contentMd5.d());
				writer.hQ("\r\n");
			}
			isEmpty = this.contentLength.F("");
			if (!isEmpty)
			{
				writer.hQ("Content-Length: ");
				writer.hQ(this.contentLength.d());
				writer.hQ("\r\n");
			}
			isEmpty = this.ContentType.F("");
			if (!isEmpty)
			{
				writer.hQ("Content-Type: ");
				writer.hQ(this.ContentType.d());
				writer.hQ("\r\n");
			}
			isEmpty = this.date.F("");
			if (!isEmpty)
			{
				writer.hQ("Date: ");
				writer.hQ(this.date.d());
				writer.hQ("\r\n");
			}
			isEmpty = this.ifModifiedSince.F("");
			if (!isEmpty)
			{
				writer.hQ("If-Modified-Since: ");
				writer.hQ(this.ifModifiedSince.d());
				writer.hQ("\r\n");
			}
			isEmpty = this.IfMatch.F("");
			if (!isEmpty)
			{
				writer.hQ("If-Match: ");
				writer.hQ(this.IfMatch.d());
				writer.hQ("\r\n");
			}
			isEmpty = this.ifNoneMatch.F("");
			if (!isEmpty)
			{
				writer.hQ("If-None-Match: ");
				writer.hQ(this.ifNoneMatch.d());
				writer.hQ("\r\n");
			}
			isEmpty = this.ifUnmodifiedSince.F("");
			if (!isEmpty)
			{
				writer.hQ("If-Unmodified-Since: ");
				writer.hQ(this.ifUnmodifiedSince.d());
				writer.hQ("\r\n");
			}
			isEmpty = this.range.F("");
			if (!isEmpty)
			{
				writer.hQ("Range: ");
				writer.hQ(this.range.d());
				writer.hQ("\r\n");
			}
			index = 0;
			// Repeated names are written as separate lines, one per stored value, in the order
			// they were added.
			while (index < this.otherHeaderNames.W())
			{
				writer.hQ(this.otherHeaderNames.q(index));
				writer.hQ(": ");
				writer.hQ(this.otherHeaderValues.q(index));
				writer.hQ("\r\n");
				index++;
			}
			index = 0;
			while (index < this.msHeaderNames.W())
			{
				writer.hQ(this.msHeaderNames.q(index));
				writer.hQ(": ");
				writer.hQ(this.msHeaderValues.q(index));
				writer.hQ("\r\n");
				index++;
			}
		}

		private void WriteAuthorizationHeader(HeaderWriter writer)
		{
			TextBuffer data = new TextBuffer();
			TextBuffer signature = new TextBuffer();
			// AuthScheme 0 takes the full layout and any other value the lite one. For example,
			// account acct with signature S gives the line Authorization: SharedKey acct:S
			// followed by CRLF.
			bool lite = !(this.GetAuthScheme() == 0);
			if (!lite)
			{
				this.BuildCanonicalHeaders(data);
			}
			else
			{
				this.BuildCanonicalHeadersLite(data);
			}
			this.ComputeSignature(data, signature);
			writer.hQ("Authorization: SharedKey ");
			writer.hQ(this.GetAccountName());
			writer.hQ(":");
			writer.hQ(signature.d());
			writer.hQ("\r\n");
		}

		protected internal void BuildCanonicalHeaders(TextBuffer data)
		{
			// Current API versions use the eleven-field layout of BuildSharedKeyString; older ones
			// use the shorter legacy layout.
			bool legacy = !this.IsCurrentApiVersion();
			if (!legacy)
			{
				this.BuildSharedKeyString(data);
			}
			else
			{
				this.BuildLegacySharedKeyString(data);
			}
		}

		protected internal void BuildCanonicalHeadersLite(TextBuffer data)
		{
			// The same version test as the full path, choosing between the current and the legacy
			// lite layout.
			bool legacy = !this.IsCurrentApiVersion();
			if (!legacy)
			{
				this.BuildSharedKeyLiteString(data);
			}
			else
			{
				this.BuildLegacySharedKeyLiteString(data);
			}
		}

		/// <summary>
		/// Builds the request URL: a base part, the encoded path, then one query entry per distinct
		/// name in queryPairs, in first-seen order. Values that share a name are joined with %2c,
		/// each passed through ua. For example, pairs comp=list, include=a and include=b give
		/// ?comp=list&amp;include=a%2cb. Always returns 0.
		/// </summary>
		protected internal int BuildCanonicalResource(TextBuffer url)
		{
			url.i();
			// With a RequestUrl whose V() is 0 or less, the base becomes the account name and Host
			// joined by a dot. Otherwise RequestUrl is the base.
			bool flag = this.RequestUrl.V() <= 0;
			if (!flag)
			{
				flag = !url.i("/");
				if (!flag)
				{
					url.H(0, url.V() - 1);
				}
				url.d(this.RequestUrl.d());
			}
			else
			{
				flag = !this.alternateScheme;
				if (!flag)
				{
					url.d("");
				}
				else
				{
					url.d("");
				}
				url.d(this.GetAccountName());
				url.d(".");
				url.d(this.Host.d());
			}
			TextBuffer path = new TextBuffer();
			this.AppendEncodedPath(path);
			url.d(path.d());
			TextBuffer separator = new TextBuffer();
			// The separator starts as ? and becomes & after the first name, so only the first
			// entry carries ?.
			separator.J("?");
			StringList names = new StringList();
			StringList values = new StringList();
			this.CollectQueryNames(names);
			int i = 0;
			while (i < names.W())
			{
				string name = names.q(i);
				TextBuffer joined = new TextBuffer();
				TextBuffer delimiter = new TextBuffer();
				this.GetQueryValues(name, values);
				int j = 0;
				while (j < values.W())
				{
					joined.d(delimiter.d());
					joined.ua(values.q(j));
					// The delimiter is empty before the first value and %2c after it, so the
					// joined text never starts with a separator.
					delimiter.J("%2c");
					j++;
				}
				url.d(separator.d());
				url.ua(name);
				url.d("=");
				url.d(joined.d());
				separator.J("&");
				i++;
			}
			int result = 0;
			return result;
		}

		/// <summary>
		/// The R format string gives the RFC 1123 pattern and is applied after converting local
		/// time to UTC. The method returns whatever target.J returns.
		/// </summary>
		protected internal int SetRfc1123Date(TextBuffer target)
		{
			target.i();
			return target.J(DateTime.Now.ToUniversalTime().ToString("R"));
		}

		/// <summary>
		/// Uses UTC time with five fractional-second digits; T and Z appear as literal characters.
		/// </summary>
		protected internal void SetIsoDate(TextBuffer target)
		{
			DateTime utcNow = DateTime.UtcNow;
			target.J(utcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffffZ"));
		}

		/// <summary>
		/// Resets the account data, URL, response and query state, and DebugTrace, and restores the
		/// default version strings. It then runs ClearHeaders and finally base.Initialize.
		/// </summary>
		public override void Initialize()
		{
			this.DebugTrace = false;
			this.alternateScheme = false;
			this.TimeoutSeconds = 0;
			this.queryPairs.Clear();
			this.QueryParameters.Clear();
			this.accountName.J("");
			this.UnreservedChars.J("");
			this.RequestUrl.J("");
			this.accountKey.J("");
			this.ETag.J("");
			this.ResponseHeaders.J("");
			this.LastModified.J("");
			this.ApiVersion.J("2014-02-14");
			this.DataServiceVersion.J("1.0;NetFx");
			this.MaxDataServiceVersion.J("1.0;NetFx");
			// ResponseHeaders has just been given an empty string. ParseResponseHeaders inside
			// ClearHeaders returns 0 without parsing when ResponseHeaders.V() is 0.
			this.ClearHeaders();
			base.Initialize();
		}

		public override void Abort()
		{
			// The flag is raised before base.Abort, so a later ValidateResponse reports 301
			// Interrupted.
			this.interrupted = true;
			base.Abort();
		}

		/// <summary>
		/// Empties every request header store, queryPairs and the interrupted flag. It then replays
		/// any stored ResponseHeaders through ParseResponseHeaders, which feeds them back into
		/// SetHeader.
		/// </summary>
		protected internal virtual void ClearHeaders()
		{
			this.PendingBody.i();
			this.msHeaderNames.p();
			this.msHeaderValues.p();
			this.otherHeaderNames.p();
			this.otherHeaderValues.p();
			this.contentEncoding.i();
			this.contentLanguage.i();
			this.contentLength.i();
			this.contentMd5.i();
			this.ContentType.i();
			this.date.i();
			this.ifModifiedSince.i();
			this.IfMatch.i();
			this.ifNoneMatch.i();
			this.ifUnmodifiedSince.i();
			this.range.i();
			this.interrupted = false;
			this.queryPairs.Clear();
			this.bM("");
			this.ParseResponseHeaders();
		}

		/// <summary>
		/// Signs data with the keyed hash from CryptoFactory.B("hmacsha256"), keyed with the bytes
		/// that ValueConverter.G makes from the account key. The hash passes through
		/// ValueConverter.F and is stored into signature with G. With DebugTrace on, the input text
		/// is first reported through NotifyTriple. Always returns 0.
		/// </summary>
		protected internal int ComputeSignature(TextBuffer data, TextBuffer signature)
		{
			int num = 0;
			bool debugTrace = this.DebugTrace;
			if (debugTrace)
			{
				TextBuffer message = new TextBuffer();
				message.J("Data to sign: ");
				message.d(data.d());
				this.NotifyTriple("", -1, message.d());
			}
			byte[] array = data.q();
			byte[] key = ValueConverter.G(this.GetAccountKey());
			try
			{
				System.Security.Cryptography.KeyedHashAlgorithm hmac = CryptoFactory.B("hmacsha256");
				hmac.Key = key;
				signature.G(ValueConverter.F(hmac.ComputeHash(array)));
			}
			catch (Exception)
			{
			}
			int result = num;
			return result;
		}

		/// <summary>
		/// The pair is stored in queryPairs, not in the header lists, so it ends up in the URL
		/// query and the canonical resource. Nothing is stored when i(name) is 0 or i(value) is not
		/// above 0, and the result is 0 in every case.
		/// </summary>
		protected internal int AddCustomHeader(string name, string value)
		{
			bool flag = this.i(name) == 0;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				int num = 0;
				flag = (this.i(value) > 0);
				if (flag)
				{
					HeaderPair pair = new HeaderPair();
					pair.SetName(name);
					pair.SetValue(value);
					this.queryPairs.Add(pair);
				}
				result = num;
			}
			return result;
		}

		/// <summary>
		/// Each of the eleven standard names goes to its own buffer through J, matched by s(name,
		/// literal) == 0. Any other name is appended to the ms pair or the other pair, chosen by
		/// headerName.b(""), so repeated custom names keep all their values.
		/// </summary>
		protected internal void SetHeader(string name, string value)
		{
			TextBuffer headerName = new TextBuffer();
			headerName.J(name);
			bool flag = this.s(name, "Content-Encoding") == 0;
			if (flag)
			{
				this.contentEncoding.J(value);
			}
			else
			{
				flag = (this.s(name, "Content-Language") == 0);
				if (flag)
				{
					this.contentLanguage.J(value);
				}
				else
				{
					flag = (this.s(name, "Content-Length") == 0);
					if (flag)
					{
						this.contentLength.J(value);
					}
					else
					{
						flag = (this.s(name, "Content-MD5") == 0);
						if (flag)
						{
							this.contentMd5.J(value);
						}
						else
						{
							flag = (this.s(name, "Content-Type") == 0);
							if (flag)
							{
								this.ContentType.J(value);
							}
							else
							{
								flag = (this.s(name, "Date") == 0);
								if (flag)
								{
									this.date.J(value);
								}
								else
								{
									flag = (this.s(name, "If-Modified-Since") == 0);
									if (flag)
									{
										this.ifModifiedSince.J(value);
									}
									else
									{
										flag = (this.s(name, "If-Match") == 0);
										if (flag)
										{
											this.IfMatch.J(value);
										}
										else
										{
											flag = (this.s(name, "If-None-Match") == 0);
											if (flag)
											{
												this.ifNoneMatch.J(value);
											}
											else
											{
												flag = (this.s(name, "If-Unmodified-Since") == 0);
												if (flag)
												{
													this.ifUnmodifiedSince.J(value);
												}
												else
												{
													flag = (this.s(name, "Range") == 0);
													if (flag)
													{
														this.range.J(value);
													}
													else
													{
														flag = !headerName.b("");
														if (flag)
														{
															this.msHeaderNames.x(name);
															this.msHeaderValues.x(value);
														}
														else
														{
															this.otherHeaderNames.x(name);
															this.otherHeaderValues.x(value);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds x-ms-date with the current UTC time in RFC 1123 form. The lite layouts take the
		/// first x-ms-date value found by GetHeaderValues, which searches only the ms list.
		/// </summary>
		protected internal void SetDateHeader()
		{
			TextBuffer now = new TextBuffer();
			this.SetRfc1123Date(now);
			this.SetHeader("x-ms-date", now.d());
		}

		protected internal void SetVersionHeader()
		{
			// Only current API versions get x-ms-version. IsCurrentApiVersion treats ApiVersion
			// with V() of 0 as current, so that case reaches the refill with the default string.
			bool flag = this.IsCurrentApiVersion();
			if (!flag)
			{
				return;
			}
			flag = (this.ApiVersion.V() == 0);
			if (flag)
			{
				this.ApiVersion.J("2014-02-14");
			}
			this.SetHeader("x-ms-version", this.ApiVersion.d());
		}

		protected internal void SetDataServiceVersionHeaders()
		{
			this.SetHeader("DataServiceVersion", this.DataServiceVersion.d());
			this.SetHeader("MaxDataServiceVersion", this.MaxDataServiceVersion.d());
		}

		/// <summary>
		/// Reads RZ() into body. When body.V() is not 0, a ServiceRequest pulls /Error/Code and
		/// /Error/Message, and the two are joined into message with a colon. Exceptions from this
		/// parsing are caught.
		/// </summary>
		protected internal void ParseErrorResponse(TextBuffer target)
		{
			TextBuffer body = new TextBuffer();
			TextBuffer message = new TextBuffer();
			body.G(this.RZ());
			bool flag = body.V() != 0;
			if (flag)
			{
				try
				{
					ServiceRequest request = new ServiceRequest(null, this);
					request.F(true);
					request.Y(body.d());
					request.Wp("/Error/Code");
					message.J(request.yG());
					message.r(':');
					request.Wp("/Error/Message");
					message.d(request.yG());
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// After the interrupted check, LineReader splits Rm() on spaces; the first k() result is
		/// discarded and the second becomes code. If parsing throws, code stays empty and still
		/// goes through the ValidErrorCodes test. A code that s() does not find there raises 601
		/// with the code in the message; otherwise the result is 0.
		/// </summary>
		protected internal virtual int ValidateResponse()
		{
			int num = 0;
			bool flag = this.interrupted;
			if (flag)
			{
				throw new StorageException(301, "Interrupted.");
			}
			string code = "";
			try
			{
				LineReader reader = new LineReader();
				reader.s(this.Rm(), " ");
				reader.k();
				code = reader.k();
			}
			catch (Exception)
			{
			}
			flag = (this.ValidErrorCodes.s(code) < 0);
			if (flag)
			{
				TextBuffer message = new TextBuffer();
				message.J("The operation failed with error code[");
				message.d(code);
				message.d("].");
				throw new StorageException(601, message.d());
			}
			int result = num;
			return result;
		}

		/// <summary>
		/// Throws 601 when accountName and then accountKey has V() of 0, checking the name first.
		/// </summary>
		protected internal int ValidateCredentials()
		{
			int num = 0;
			bool flag = this.accountName.V() == 0;
			if (flag)
			{
				throw new StorageException(601, "The account you provided is invalid.");
			}
			flag = (this.accountKey.V() == 0);
			if (flag)
			{
				throw new StorageException(601, "The AccessKey you provided is invalid.");
			}
			int result = num;
			return result;
		}

		protected internal int ApplyTimeout()
		{
			// Only a positive TimeoutSeconds adds the pair, through AddCustomHeader, so it travels
			// as a query entry. A value of 0 or less adds nothing.
			bool flag = this.TimeoutSeconds > 0;
			if (flag)
			{
				TextBuffer timeout = new TextBuffer();
				timeout.p(this.TimeoutSeconds);
				this.AddCustomHeader("timeout", timeout.d());
			}
			int result = 0;
			return result;
		}

		/// <summary>
		/// Clears target, then writes into it the value as formatted by dateFormatter with the
		/// pattern held in dateFormat. The flag is passed through to dateFormatter.O.
		/// </summary>
		protected internal int SignRequest(TextBuffer target, string value, bool flag)
		{
			target.i();
			this.dateFormatter.O(value, flag);
			this.dateFormatter.F(target, this.dateFormat.d());
			int result = 0;
			return result;
		}

		public override void WriteChunk(string data)
		{
			this.bH(data);
			this.bs(1);
		}

		/// <summary>
		/// Splits the raw response headers on CRLF. For each line, the text before the uE(':')
		/// position is the name, and the text after it, handled by up and J, is the value. A line
		/// with no colon goes into values through k, after a space. The name/value pairs, matched
		/// by index, are then passed to SetHeader, so response values land in the request header
		/// stores.
		/// </summary>
		private int ParseResponseHeaders()
		{
			bool flag = this.ResponseHeaders.V() == 0;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				int num = 0;
				LineReader reader = new LineReader();
				TextBuffer line = new TextBuffer();
				StringList names = new StringList();
				StringList values = new StringList();
				reader.s(this.GetRawHeaders(), "\r\n");
				reader.q(true);
				while (reader.p())
				{
					line.J(reader.J());
					int colon = line.uE(':');
					flag = (colon == -1);
					if (flag)
					{
						values.k(" ");
						values.k(line.d());
					}
					else
					{
						names.x(line.d(), colon);
						line.up(colon + 1);
						line.J();
						values.x(line.d());
					}
				}
				int i = 0;
				while (i < names.W())
				{
					this.SetHeader(names.q(i), values.q(i));
					i++;
				}
				result = num;
			}
			return result;
		}

		/// <summary>
		/// Collects distinct ms header names in first-seen order; the W(name) &lt; 0 check drops
		/// duplicates. names is emptied first.
		/// </summary>
		private int CollectHeaderNames(StringList names)
		{
			names.p();
			int i = 0;
			while (i < this.msHeaderNames.W())
			{
				bool flag = names.W(this.msHeaderNames.q(i)) < 0;
				if (flag)
				{
					names.x(this.msHeaderNames.q(i));
				}
				i++;
			}
			int result = 0;
			return result;
		}

		/// <summary>
		/// Collects distinct query names from queryPairs in first-seen order, dropping duplicates
		/// the same way.
		/// </summary>
		private int CollectQueryNames(StringList names)
		{
			names.p();
			int i = 0;
			while (i < this.queryPairs.q())
			{
				HeaderPair pair = (HeaderPair)this.queryPairs.o(i);
				bool flag = names.W(pair.GetName()) < 0;
				if (flag)
				{
					names.x(pair.GetName());
				}
				i++;
			}
			int result = 0;
			return result;
		}

		/// <summary>
		/// Gathers every ms value whose name matches by s(...) == 0, in stored order, after
		/// emptying values.
		/// </summary>
		private int GetHeaderValues(string name, StringList values)
		{
			int num = 0;
			values.p();
			int i = 0;
			while (i < this.msHeaderNames.W())
			{
				bool flag = this.s(name, this.msHeaderNames.q(i)) == 0;
				if (flag)
				{
					values.x(this.msHeaderValues.q(i));
				}
				i++;
			}
			int result = num;
			return result;
		}

		/// <summary>
		/// Gathers every queryPairs value whose name matches by s(...) == 0, in insertion order.
		/// </summary>
		private int GetQueryValues(string name, StringList values)
		{
			int num = 0;
			values.p();
			int i = 0;
			while (i < this.queryPairs.q())
			{
				HeaderPair pair = (HeaderPair)this.queryPairs.o(i);
				bool flag = this.s(name, pair.GetName()) == 0;
				if (flag)
				{
					values.x(pair.GetValue());
				}
				i++;
			}
			int result = num;
			return result;
		}

		/// <summary>
		/// Layout: RG(), then the eleven standard header values each on its own line, then the
		/// canonicalized ms headers and the canonical resource. AppendLine adds the newline even
		/// for an empty value, so an unset header still takes its line and the field positions stay
		/// fixed.
		/// </summary>
		private void BuildSharedKeyString(TextBuffer data)
		{
			data.d(this.RG());
			this.AppendLine(data, this.contentEncoding.d());
			this.AppendLine(data, this.contentLanguage.d());
			this.AppendLine(data, this.contentLength.d());
			this.AppendLine(data, this.contentMd5.d());
			this.AppendLine(data, this.ContentType.d());
			this.AppendLine(data, this.date.d());
			this.AppendLine(data, this.ifModifiedSince.d());
			this.AppendLine(data, this.IfMatch.d());
			this.AppendLine(data, this.ifNoneMatch.d());
			this.AppendLine(data, this.ifUnmodifiedSince.d());
			this.AppendLine(data, this.range.d());
			this.AppendCanonicalizedHeaders(data);
			this.AppendCanonicalizedResource(data);
		}

		/// <summary>
		/// Keeps only Content-MD5, Content-Type and Date from the standard set, and uses the legacy
		/// resource, which carries at most one comp value.
		/// </summary>
		private void BuildLegacySharedKeyString(TextBuffer data)
		{
			data.d(this.RG());
			this.AppendLine(data, this.contentMd5.d());
			this.AppendLine(data, this.ContentType.d());
			this.AppendLine(data, this.date.d());
			this.AppendCanonicalizedHeaders(data);
			this.AppendLegacyCanonicalizedResource(data);
		}

		/// <summary>
		/// Takes the date from the first x-ms-date value in the ms list, not from the Date buffer.
		/// This layout has no canonicalized headers section.
		/// </summary>
		private void BuildSharedKeyLiteString(TextBuffer data)
		{
			data.d(this.RG());
			this.AppendLine(data, this.contentMd5.d());
			this.AppendLine(data, this.ContentType.d());
			StringList dates = new StringList();
			this.GetHeaderValues("x-ms-date", dates);
			this.AppendLine(data, dates.q(0));
			this.AppendLegacyCanonicalizedResource(data);
		}

		/// <summary>
		/// Starts with the first x-ms-date value, with no RG() prefix, followed by the legacy
		/// resource.
		/// </summary>
		private void BuildLegacySharedKeyLiteString(TextBuffer data)
		{
			StringList dates = new StringList();
			this.GetHeaderValues("x-ms-date", dates);
			data.d(dates.q(0));
			this.AppendLegacyCanonicalizedResource(data);
		}

		/// <summary>
		/// Each distinct ms name, sorted by SortNames and passed through A(), becomes a line with
		/// the name, a colon and its values joined by commas. Each value loses its leading spaces,
		/// and CRLF, CR and LF each become one space. CRLF is replaced first so it turns into one
		/// space, not two. For example, values " a" and "b" give name:a,b.
		/// </summary>
		private void AppendCanonicalizedHeaders(TextBuffer data)
		{
			StringList names = new StringList();
			StringList values = new StringList();
			TextBuffer item = new TextBuffer();
			TextBuffer separator = new TextBuffer();
			this.CollectHeaderNames(names);
			this.SortNames(names);
			int i = 0;
			while (i < names.W())
			{
				data.d("\n");
				item.J(names.q(i));
				item.A();
				data.d(item.d());
				this.GetHeaderValues(names.q(i), values);
				separator.J(":");
				int j = 0;
				while (j < values.W())
				{
					item.J(values.q(j));
					this.TrimLeadingSpaces(item);
					this.ReplaceAll(item, "\r\n", " ");
					this.ReplaceAll(item, "\r", " ");
					this.ReplaceAll(item, "\n", " ");
					data.d(separator.d());
					data.d(item.d());
					separator.J(",");
					j++;
				}
				i++;
			}
		}

		/// <summary>
		/// Starts with a newline, a slash, the account name and the encoded path. Then comes one
		/// line per sorted query name, with its values after a colon joined by commas. Unlike the
		/// header values, these values are not trimmed.
		/// </summary>
		private void AppendCanonicalizedResource(TextBuffer data)
		{
			StringList names = new StringList();
			StringList values = new StringList();
			TextBuffer separator = new TextBuffer();
			TextBuffer item = new TextBuffer();
			data.d("\n");
			data.d("/");
			data.d(this.accountName.d());
			TextBuffer path = new TextBuffer();
			this.AppendEncodedPath(path);
			data.d(path.d());
			this.CollectQueryNames(names);
			this.SortNames(names);
			int i = 0;
			while (i < names.W())
			{
				data.d("\n");
				item.J(names.q(i));
				item.A();
				data.d(item.d());
				separator.J(":");
				this.GetQueryValues(names.q(i), values);
				int j = 0;
				while (j < values.W())
				{
					data.d(separator.d());
					item.J(values.q(j));
					data.d(item.d());
					separator.J(",");
					j++;
				}
				i++;
			}
		}

		private void AppendLegacyCanonicalizedResource(TextBuffer data)
		{
			data.d("\n");
			data.d("/");
			data.d(this.accountName.d());
			TextBuffer path = new TextBuffer();
			this.AppendEncodedPath(path);
			data.d(path.d());
			StringList values = new StringList();
			// Only the first comp value is kept; for example, comp pairs list and x give
			// ?comp=list. Other query names are left out.
			this.GetQueryValues("comp", values);
			bool flag = values.W() > 0;
			if (flag)
			{
				data.d("?comp=");
				data.d(values.q(0));
			}
		}

		/// <summary>
		/// The newline goes before the value, so each field starts a new line after RG() and no
		/// trailing newline is added.
		/// </summary>
		private void AppendLine(TextBuffer data, string value)
		{
			data.d("\n");
			data.d(value);
		}

		/// <summary>
		/// Walks text once, copying characters into output and emitting the replacement wherever
		/// search matches. For example, the text a, CR, LF, b with search CR LF and replacement
		/// space becomes a, space, b. Replaced text is not scanned again.
		/// </summary>
		private void ReplaceAll(TextBuffer text, string search, string replacement)
		{
			TextBuffer output = new TextBuffer();
			TextBuffer pattern = new TextBuffer();
			pattern.J(search);
			for (int i = 0; i < text.V(); i++)
			{
				int j;
				for (j = 0; j < pattern.V(); j++)
				{
					bool differs = text.uk(i + j) != pattern.uk(j);
					if (differs)
					{
						break;
					}
				}
				bool matched = j == pattern.V();
				if (matched)
				{
					output.d(replacement);
					// Advances by the pattern length minus one, because the for loop adds the last
					// step.
					i += pattern.V() - 1;
				}
				else
				{
					output.r(text.uk(i));
				}
			}
			text.J(output.d());
		}

		/// <summary>
		/// An insertion sort ordered by s(). Shifting stops once s() is not above 0, so equal names
		/// keep their order. For example, if s(names[0], names[1]) &gt; 0, the old names[0] moves
		/// to index 1 and the old names[1] goes to index 0.
		/// </summary>
		private int SortNames(StringList names)
		{
			TextBuffer current = new TextBuffer();
			for (int i = 1; i < names.W(); i++)
			{
				current.J(names.q(i));
				int j = i - 1;
				while (j >= 0 && this.s(names.q(j), current.d()) > 0)
				{
					names.d(j + 1, names.q(j));
					j--;
				}
				names.d(j + 1, current.d());
			}
			int result = 0;
			return result;
		}

		/// <summary>
		/// Skips only space characters at the start, then copies the rest back into text. Always
		/// returns 0.
		/// </summary>
		private int TrimLeadingSpaces(TextBuffer text)
		{
			TextBuffer output = new TextBuffer();
			int i = 0;
			while (text.uk(i) == ' ')
			{
				i++;
			}
			while (i < text.V())
			{
				output.r(text.uk(i));
				i++;
			}
			text.J(output.d());
			int result = 0;
			return result;
		}

		/// <summary>
		/// An ApiVersion with V() of 0 counts as current. Otherwise year, month and day come from
		/// character ranges 0-4, 5-7 and 8-10, each read only when V() is at least 4, 7 or 10, else
		/// left at 0. They are combined as year*365 + month*12 + day, and the version is current
		/// when that sum is at least 733412. A year part of 2010 alone gives 733650, which is
		/// current; 2000 gives at most 730000+144+31 = 730175, which is legacy.
		/// </summary>
		private bool IsCurrentApiVersion()
		{
			bool flag = this.ApiVersion.V() == 0;
			bool result;
			if (flag)
			{
				result = true;
			}
			else
			{
				int year = 0;
				int month = 0;
				int day = 0;
				TextBuffer part = new TextBuffer();
				flag = (this.ApiVersion.V() >= 4);
				if (flag)
				{
					part.J(this.ApiVersion.d());
					part.H(0, 4);
					year = part.Y();
				}
				flag = (this.ApiVersion.V() >= 7);
				if (flag)
				{
					part.J(this.ApiVersion.d());
					part.H(5, 7);
					month = part.Y();
				}
				flag = (this.ApiVersion.V() >= 10);
				if (flag)
				{
					part.J(this.ApiVersion.d());
					part.H(8, 10);
					day = part.Y();
				}
				int version = year * 365 + month * 12 + day;
				int threshold = 733412;
				flag = (version < threshold);
				if (flag)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		protected internal int AppendEncodedPath(TextBuffer target)
		{
			// Encodes the UnreservedChars text through EncodeInto. Both the URL and the canonical
			// resources take their path from here, so the path is the same in each.
			int result = this.EncodeInto(target, this.UnreservedChars.d());
			return result;
		}

		/// <summary>
		/// Passes value and a fixed per-character bool table to target.W. Always returns 0.
		/// </summary>
		protected internal int EncodeInto(TextBuffer target, string value)
		{
			bool[] array = new bool[]
			{
				false,
				false,
				false,
				false,
				false,
				false,
				false,
				true,
				true,
				true,
				false,
				false,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				false,
				false,
				false,
				true,
				false,
				false,
				false,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				false,
				false,
				false,
				false,
				true,
				false,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				true,
				false,
				false,
				false,
				true,
				false
			};
			target.W(value, array);
			int result = 0;
			return result;
		}

		protected internal override string GetSourceContent(ConfigurationReader setting)
		{
			// Dispatches on the setting name tested with setting.b. For most names, the x() branch
			// returns the current value and the other branch stores the given value and returns an
			// empty string. For TransferredData, TransferredHeaders and LastModified, the other
			// branch stores nothing. Unknown names go to the base class.
			bool flag = setting.b("TransferredData");
			string result;
			if (flag)
			{
				flag = setting.x();
				if (flag)
				{
					result = ValueConverter.Xd(this.RZ());
				}
				else
				{
					result = "";
				}
			}
			else
			{
				flag = setting.b("TransferredHeaders");
				if (flag)
				{
					flag = setting.x();
					if (flag)
					{
						result = this.ih();
					}
					else
					{
						result = "";
					}
				}
				else
				{
					flag = setting.b("SentHeaders");
					if (flag)
					{
						// SentHeaders and FullRequest throw 601 when RA() is false, before x() is
						// checked.
						flag = !this.RA();
						if (flag)
						{
							throw new StorageException(601, "You must set TransferredRequest to On first.");
						}
						flag = setting.x();
						if (flag)
						{
							result = ValueConverter.Xd(this.aia);
						}
						else
						{
							result = "";
						}
					}
					else
					{
						flag = setting.b("FullRequest");
						if (flag)
						{
							flag = !this.RA();
							if (flag)
							{
								throw new StorageException(601, "You must set TransferredRequest to On first.");
							}
							flag = setting.x();
							if (flag)
							{
								result = ValueConverter.XI(this.aia) + ValueConverter.XI(this.aib.M());
							}
							else
							{
								result = "";
							}
						}
						else
						{
							flag = setting.b("FullResponse");
							if (flag)
							{
								flag = setting.x();
								if (flag)
								{
									result = this.Rm() + "\r\n" + this.ih() + "\r\n" + ValueConverter.XI(this.RZ());
								}
								else
								{
									result = "";
								}
							}
							else
							{
								flag = setting.b("URL");
								if (flag)
								{
									flag = setting.x();
									if (flag)
									{
										result = (this.RequestUrl.d() ?? "");
									}
									else
									{
										// Stores RequestUrl, which BuildCanonicalResource then
										// uses as the base in place of the account name and Host.
										this.RequestUrl.J(setting.q());
										result = "";
									}
								}
								else
								{
									flag = setting.b("DebugTrace");
									if (flag)
									{
										flag = setting.x();
										if (flag)
										{
											result = (this.DebugTrace ? "True" : "False");
										}
										else
										{
											this.DebugTrace = setting.G();
											result = "";
										}
									}
									else
									{
										flag = setting.b("ETag");
										if (flag)
										{
											flag = setting.x();
											if (flag)
											{
												result = this.ETag.d();
											}
											else
											{
												this.ETag.J(setting.q());
												result = "";
											}
										}
										else
										{
											flag = setting.b("LastModified");
											if (flag)
											{
												flag = setting.x();
												if (flag)
												{
													result = this.LastModified.d();
												}
												else
												{
													result = "";
												}
											}
											else
											{
												flag = setting.b("AzureTimeout");
												if (flag)
												{
													flag = setting.x();
													if (flag)
													{
														result = this.TimeoutSeconds.ToString();
													}
													else
													{
														// Stores setting.o() into TimeoutSeconds, which
														// ApplyTimeout reads later.
														this.TimeoutSeconds = setting.o();
														result = "";
													}
												}
												else
												{
													flag = setting.b("DateFormat");
													if (flag)
													{
														flag = setting.x();
														if (flag)
														{
															result = this.dateFormat.d();
														}
														else
														{
															this.dateFormat.J(setting.q());
															result = "";
														}
													}
													else
													{
														flag = setting.b("APIVersion");
														if (flag)
														{
															flag = setting.x();
															if (flag)
															{
																result = this.ApiVersion.d();
															}
															else
															{
																// The version settings are stored through
																// setting.W(), while URL, ETag and DateFormat use
																// setting.q().
																this.ApiVersion.J(setting.W());
																result = "";
															}
														}
														else
														{
															flag = setting.b("DataServiceVersion");
															if (flag)
															{
																flag = setting.x();
																if (flag)
																{
																	result = this.DataServiceVersion.d();
																}
																else
																{
																	this.DataServiceVersion.J(setting.W());
																	result = "";
																}
															}
															else
															{
																flag = setting.b("MaxDataServiceVersion");
																if (flag)
																{
																	flag = setting.x();
																	if (flag)
																	{
																		result = this.MaxDataServiceVersion.d();
																	}
																	else
																	{
																		this.MaxDataServiceVersion.J(setting.W());
																		result = "";
																	}
																}
																else
																{
																	result = base.GetSourceContent(setting);
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
	}
}
