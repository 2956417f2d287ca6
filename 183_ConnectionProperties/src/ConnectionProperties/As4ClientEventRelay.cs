/*
 * Relays client-side AS4 engine events to an As4ClientSink and adds client-only configuration keys
 * on top of EbmsComponent. The constructor keeps the sink only when it is an As4ClientSink. Every
 * forwarding override checks that field for null, so with any other sink object these events are
 * dropped here, while the base class still receives the object. processConfigOption reads or
 * writes the keys it knows and passes all others to the base. Setting ResponseFile goes further:
 * it loads a saved response, feeds its headers through SetStringSettings, then reads, parses and
 * error-checks the message through ProcessResponseFile.
 */
using System;
using System.IO;

namespace ConnectionProperties
{
	internal sealed class As4ClientEventRelay : EbmsComponent
	{
		public As4ClientEventRelay(Object sink, Object context) : base("AS4Client", sink, context)
		{
			// The base constructor receives the sink whatever its type; only an As4ClientSink is
			// kept in the field used by the Fire calls below.
			bool flag = !(sink is As4ClientSink);
			if (!flag) {
				this.sink = (As4ClientSink) sink;
			}
		}

		protected internal override As4MessageResult BuildReceiptSignal(SoapDocument document, XmlElement element, int offset, int length)
		{
			// The base result is stored in ReceiptSignal as well as returned, so the receipt stays
			// available after this call.
			ReceiptSignal = base.BuildReceiptSignal(document, element, offset, length);
			As4MessageResult result = ReceiptSignal;
			return result;
		}

		private void ProcessResponseFile()
		{
			// ReadMessage consumes inputStream, which processConfigOption assigns just before
			// calling this method; parsing and the error check against the pull message id follow
			// in that order.
			this.ReadMessage();
			ParseReceivedMessage();
			this.CheckReceiveErrors(GetPullMessageId());
		}

		/// <summary>
		/// Each key follows one pattern: an entry with only a name reads the current value, and an
		/// entry with a value sets it, after which the method returns an empty string.
		/// </summary>
		protected internal override string processConfigOption(SettingEntry entry)
		{
			BodyStream source;
			string line;
			bool flag = !entry.MatchesKey("AuthScheme");
			if (!flag) {
				flag = !entry.IsNameOnly();
				if (!flag) {
					return Convert.ToString(getAuthScheme());
				}

				setAuthScheme(entry.GetInteger());
			} else {
				flag = !entry.MatchesKey("User");
				if (!flag) {
					flag = !entry.IsNameOnly();
					if (!flag) {
						// An unset user or password reads back as an empty string rather than
						// null.
						return getUser() ?? "";
					}

					setUser(entry.GetValueAsString());
				} else {
					flag = !entry.MatchesKey("Password");
					if (!flag) {
						flag = !entry.IsNameOnly();
						if (!flag) {
							return getPassword() ?? "";
						}

						setPassword(entry.GetValueAsString());
					} else {
						flag = !entry.MatchesKey("PostToFile");
						if (!flag) {
							flag = !entry.IsNameOnly();
							if (!flag) {
								// Unlike User and Password, PostToFile reads back as null while it
								// is unset.
								return postToFile;
							}

							postToFile = entry.GetValueAsString();
						} else {
							flag = !entry.MatchesKey("IncludeHeaders");
							if (!flag) {
								flag = !entry.IsNameOnly();
								if (!flag) {
									// The flag reads back as the literal text True or False and
									// starts out true.
									return includeHeaders ? "True" : "False";
								}

								includeHeaders = entry.GetBool();
							} else {
								// MessageHeaders is only readable here. An entry that carries a
								// value fails this test and continues down the chain; since no
								// later key matches it, it reaches the base class.
								flag = !entry.MatchesKey("MessageHeaders") || !entry.IsNameOnly();
								if (!flag) {
									return messageHeaders;
								}

								flag = !entry.MatchesKey("ResponseHeaders");
								if (!flag) {
									flag = !entry.IsNameOnly();
									if (!flag) {
										return responseHeaders;
									}

									responseHeaders = entry.GetValueAsString();
								} else {
									flag = !entry.MatchesKey("ResponseFile");
									if (!flag) {
										flag = !entry.IsNameOnly();
										if (!flag) {
											return this.responseFile;
										}

										// Setting ResponseFile loads the saved response
										// immediately, and the file name stays stored even if
										// loading then fails.
										source = null;
										this.responseFile = entry.GetValueAsString();
										try {
											try {
												source = new FileByteSource(this.responseFile);
												// Headers set earlier through ResponseHeaders are
												// used as they are, and the whole file is treated as
												// message data. Header lines are taken from the file
												// only when none are set.
												flag = !StringUtil.IsNullOrEmpty(responseHeaders);
												if (!flag) {
													// Read received HTTP headers/// This must be done before reading received data
													responseHeaders = "";
													// Each non-empty line is appended followed by CRLF.
													// Reading stops at the first empty line, which ends
													// the header block, or when no bytes remain.
													do {
														line = EbmsComponent.ReadLine(source);
														flag = line.Length > 0;
														if (!flag)
															break;
													
														responseHeaders += line;
														responseHeaders += "\r\n";
														flag = source.Available() > 0;
													} while (flag);
												}

												// The collected headers go to SetStringSettings
												// before the stream is handed to inputStream and
												// processed.
												this.SetStringSettings(responseHeaders);
												inputStream = source;
												this.ProcessResponseFile();
											}
											catch (Exception ex) {
												// Any failure while opening, reading or processing
												// the file surfaces as a PgpException wrapping the
												// original exception.
												throw new PgpException(ex);
											}
										}
										finally {
											// The file source is closed on every path. An
											// IOException raised on close is swallowed, so it
											// cannot replace an exception already in flight.
											flag = source == null;
											if (!flag) {
												try {
													source.Close();
												}
												catch (IOException) {
												}
											}
										}
									} else {
										return base.processConfigOption(entry);
									}
								}
							}
						}
					}
				}
			}

			return "";
		}

		protected internal override void ResetReceiveState()
		{
			base.ResetReceiveState();
		}

		protected internal override void reinitialize()
		{
			// nothing to do
			base.reinitialize();
		}

		public override void WriteLog(string category, string message)
		{
			base.WriteLog(category, message);
			// Every forwarding override below uses this null check, so without an As4ClientSink
			// they do nothing beyond any base call they make.
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireLog(category, message);
			}
		}

		public override void PrepareSigning(string certStore, string certSubject, string algorithm, string description)
		{
			// Here the sink hears of the operation before the base class carries it out; WriteLog
			// instead logs in the base first.
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireSigning(certStore, certSubject, algorithm, description);
			}

			base.PrepareSigning(certStore, certSubject, algorithm, description);
		}

		public override void PrepareEncryption(string certStore, string certSubject, string algorithm, byte[] data)
		{
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireEncryption(certStore, certSubject, algorithm, data);
			}

			base.PrepareEncryption(certStore, certSubject, algorithm, data);
		}

		public override void raiseStatusEvent(int code, string text)
		{
			// Status, error, transfer, failure, header, cookie and signature-part events go only
			// to the sink; their base versions are not called.
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireStatus(code, text);
			}
		}

		public override void raiseErrorEvent(int code, string description)
		{
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireError(code, description);
			}
		}

		public override void raiseEndTransfer(int direction)
		{
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireEndTransfer(direction);
			}
		}

		public override void raiseFailure(int code, string description)
		{
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireFailure(code, description);
			}
		}

		public override void raiseHeaderLog(string field, string value)
		{
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireHeader(field, value);
			}
		}

		public override void raiseCookieEvent(string name, string value, string expires, string domain, string path, bool secure)
		{
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireSetCookie(name, value, expires, domain, path, secure);
			}
		}

		public override void raiseStartTransfer(int direction)
		{
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireStartTransfer(direction);
			}
		}

		public override void raiseTransferDataRange(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
		}

		public override void PrepareSignatureParts(string reference, string[] parts, string algorithm, bool[] flags)
		{
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireSignatureParts(reference, parts, algorithm, flags);
			}
		}

		/// <summary>
		/// Stays null unless the constructor received an As4ClientSink.
		/// </summary>
		private As4ClientSink sink = null;

		private string postToFile = null;

		private bool includeHeaders = true;

		private string messageHeaders = null;

		/// <summary>
		/// Null or empty means that setting ResponseFile reads the header lines from the file
		/// itself.
		/// </summary>
		private string responseHeaders = null;

		private string responseFile = null;
	}
}
