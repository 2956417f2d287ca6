/*
 * Implements the two ends of an AS4 exchange on top of EbmsMessageBase. As4Client2 builds a user
 * message, posts it to the configured URL or writes it to a file, and then reads, parses and
 * checks the reply. As4Server reads a request from a file or a stream that was already supplied,
 * acknowledges it or builds a reply, and writes that reply to a file or keeps it in string fields.
 * Each class takes its owner as an observer when the owner implements the matching observer
 * interface, and passes log lines and events on to it. ProcessingState controls the order of
 * calls: it says which read and parse steps have already run.
 */
using System;
using System.Text;

namespace Archiving {
		/// <summary>
		/// Client side of the exchange. Send, GetPullConversationId and SendReceipt each post one
		/// message through PostMessage and then read the reply through the shared RequestStream and
		/// the request text.
		/// </summary>
		sealed internal class As4Client2 : EbmsMessageBase {
				/// <summary>
				/// Set only when the owner passed to the constructor is a ClientObserver; every
				/// notify override checks it for null first.
				/// </summary>
				private ClientObserver observer = null;
				/// <summary>
				/// When this is non-empty, requests are written to this path instead of being sent,
				/// and no reply is read.
				/// </summary>
				private string postToFile = null;
				private bool includeHeaders = true;
				/// <summary>
				/// Headers built by the last PostMessage; they can be read back through the
				/// MessageHeaders option.
				/// </summary>
				private string messageHeaders = null;
				private string responseFile = null;
				private string responseHeaders = null;

				public As4Client2 ( object owner, object context) :
				base ( "AS4Client", owner, context)
				{
						// The owner is cast only after the type test, so an owner that is not an
						// observer leaves observer null.
						bool flag = !(owner is ClientObserver);
						if (!flag) {
							observer = (ClientObserver)owner;
						}
				}

				protected internal
				override LabeledValue CreateReceiptData ( FeedParser parser, FeedNode node, int first, int second) {
						// Keeps the base result as NonRepudiationReceipt, so that SendReceipt and
						// GetPullConversationId can later send its text and label.
						NonRepudiationReceipt = base.CreateReceiptData ( parser, node, first, second);
						LabeledValue receipt = NonRepudiationReceipt;
						return receipt;
				}

			public void Send (  ) {
					PrepareLogState (  );
					WsseSoapMessage message;
					// The URL is checked before any state is reset, so a missing URL leaves the
					// previous receipt and message id untouched.
					bool flag = !ByteConverter.IsNullOrEmpty( this.GetUrl (  ));
					if (!flag) {
						this.Log ( 0, "URL is required.");
						throw new EdiException ( 1211, "URL is required.");
					}

					// Clears the id and the receipt from any earlier exchange, so that the values
					// read from this reply are not mixed with old ones.
					this.OriginalMessageId = "";
					NonRepudiationReceipt.Reset (  );
					this.ProcessingState = 0;

					// Build the user message.
					message = this.BuildUserMessage ( RefToMessageId, "", "", false, true);
					try {
						// A failure inside PostMessage comes out as error 1212. Only a failure
						// while storing the root SOAP text is reported as 1206.
						PostMessage ( message);
						try {
							this.SetOriginalSoapMessage ( message.GetRootSoapText (  ));
							// Falls back to MessageId when storing the SOAP text did not fill
							// OriginalMessageId.
							flag = !ByteConverter.IsNullOrEmpty( this.OriginalMessageId);
							if (!flag) {
								this.OriginalMessageId = MessageId;
							}
						}
						catch (System.Exception) {
							this.Log ( 0, "Could not build user message.");
							throw new EdiException ( 1206, "Could not build user message.");
						}
					}
					finally {
						flag = message == null;
						if (!flag) {
							// The message is reset in finally, so a failed post still releases its
							// state.
							message.ResetState (  );
						}
					}

					// In post-to-file mode there is no HTTP reply, so the method stops here.
					flag = !IsPostToFile (  );
					if (!flag) {
						return;
					}
					// The reply body becomes RequestStream and the reply headers become the
					// request text, so the base class reads the reply as if it were an incoming
					// request.
					RequestStream = new ByteStream ( GetResponseBody (  ));

					SetRequestText ( GetResponseHeaders (  ));
					ReadMessage (  );
					// Parsing runs only when ReadMessage left ProcessingState at 1.
					flag = !(ProcessingState == 1);
					if (!flag) {
						ParseMessage (  );
					}

					// Errors from the reply are matched against the original message id; the
					// receipt is checked only after that.
					ThrowReceiveErrors ( GetOriginalMessageId (  ));
					ValidateReceipt ( ReceiptDataStore);
				}

			public void GetPullConversationId (  ) {
					PrepareLogState (  );
					WsseSoapMessage message;
					// When the receipt is the same as ReceiptDataStore, it is cleared before its
					// text and label are used.
					bool flag = !(NonRepudiationReceipt == ReceiptDataStore);
					if (!flag) {
						NonRepudiationReceipt.Reset (  );
					}

					// Build the user message.
					message = this.BuildUserMessage ( "", NonRepudiationReceipt.GetText (  ), NonRepudiationReceipt.GetLabel (  ), true, false);
					try {
						PostMessage ( message);
					}
					finally {
						flag = message == null;
						if (!flag) {
							message.ResetState (  );
						}
					}
					// State is reset after posting but before the reply is read.
					this.ProcessingState = 0;

					flag = !IsPostToFile (  );
					if (!flag) {
						return;
					}
					RequestStream = new ByteStream ( GetResponseBody (  ));

					SetRequestText ( GetResponseHeaders (  ));

					// Get the response message.
					ProcessResponse (  );
				}

			/// <summary>
			/// Shared by GetPullConversationId and the ResponseFile option: reads and parses
			/// whatever RequestStream holds, then raises errors tied to the pull message id.
			/// </summary>
			private void ProcessResponse (  ) {
					ReadMessage (  );
					ParseMessage (  );
					ThrowReceiveErrors ( GetPullMessageId (  ));
				}

			public void SendReceipt (  ) {
					PrepareLogState (  );
					WsseSoapMessage message;
					// A null receipt is rejected with 705 before anything is built.
					bool flag = !(NonRepudiationReceipt == null);
					if (!flag) {
						throw new EdiException ( 705, "There is no receipt to send.");
					}

					// Build the user message.
					message = this.BuildUserMessage ( "", NonRepudiationReceipt.GetText (  ), NonRepudiationReceipt.GetLabel (  ), false, false);
					try {
						PostMessage ( message);
					}
					finally {
						flag = message == null;
						if (!flag) {
							message.ResetState (  );
						}
					}
					this.ProcessingState = 0;

					flag = !IsPostToFile (  );
					if (!flag) {
						return;
					}
					RequestStream = new ByteStream ( GetResponseBody (  ));

					SetRequestText ( GetResponseHeaders (  ));
					ReadMessage (  );

					flag = !(ProcessingState == 1);
					if (!flag) {
						ParseMessage (  );
					}

					// Reply errors are matched against ReceiptMessageId here, not against the
					// original message id.
					ThrowReceiveErrors ( ReceiptMessageId);
				}

			private bool IsPostToFile (  ) {
					bool result = !ByteConverter.IsNullOrEmpty( postToFile);
					return result;
				}

			/// <summary>
			/// Writes the content type, builds the POST headers, renders the body, and then either
			/// posts it and fetches the reply or writes it to postToFile. Any failure is logged
			/// together with the reply headers and body and raised again as 1212.
			/// </summary>
			private void PostMessage ( WsseSoapMessage message) {
					TextBuffer contentType = new TextBuffer (  );
					SpillBuffer buffer = null;
					NativeStream output;
					string errorText;
					byte[] responseBody;
					bool flag;
					try {
						message.WriteContentType ( contentType);
						SetRequestContentType ( contentType.GetContent (  ));
						this.messageHeaders = BuildRequestHeaders ( "POST");
						// The built headers are passed to the message before its body is written.
						message.ParseMimeMessage ( this.messageHeaders);
						output = null;
						flag = !this.UseDirectOutput (  );
						if (!flag) {
							output = message.OpenOutputStream (  );
						}
						else {
							// Without direct output, the multipart body is written to a spill
							// buffer in TempPath. The buffer is rewound so that the reader starts
							// at the first byte.
							buffer = new SpillBuffer ( TempPath, "");
							message.SetOutputStream ( buffer.OpenWriter (  ));
							message.WriteMultipartBody (  );
							buffer.Rewind (  );
							output = buffer.OpenReader (  );
						}
						flag = IsPostToFile (  );
						if (!flag) {
							PostRequest ( output);
						}
						else {
							EdiUtility.WritePostToFile ( BuildRequestLine ( "POST"), includeHeaders, output, GetHeaderList (  ), postToFile);
						}
						// The root SOAP text is saved only when ExchangeState is 1.
						flag = !(ExchangeState == 1);
						if (!flag) {
							this.SaveOriginalMessage ( message.GetRootSoapText (  ));
						}
						flag = IsPostToFile (  );
						if (!flag) {
							this.FetchResponse ( GetUrl (  ));
						}
					}
					catch (System.Exception ex) {
						errorText = "Unable to post request: " + EdiException.GetMessage ( ex);
						this.Log ( 0, errorText);
						this.Log ( 0, GetResponseHeaders (  ));
						responseBody = GetResponseBody (  );
						this.Log ( 0, ByteConverter.BytesToText ( responseBody));
						throw new EdiException ( 1212, errorText);
					}
					finally {
						flag = buffer == null;
						if (!flag) {
							// The spill buffer is closed on every path, including failures.
							buffer.Close (  );
						}
					}
				}
			/// <summary>
			/// Handles the options in a fixed order. A get returns the current value; a set stores
			/// it and returns an empty string. MessageHeaders can only be read: a set of it falls
			/// through to the later checks and ends in base.SetOption.
			/// </summary>
			protected internal
			override string SetOption ( ConfigItem option) {
					NativeStream reader;
					string line;
					bool flag = !option.IsNamed ( "AuthScheme");
					if (!flag) {
						flag = !option.IsGet (  );
						if (!flag) {
							// The numeric auth scheme is turned into its decimal text.
							return string.Concat ( GetAuthScheme (  ));
						}
						SetAuthScheme ( option.GetIntValue (  ));
					}
					else {
						flag = !option.IsNamed ( "User");
						if (!flag) {
							flag = !option.IsGet (  );
							if (!flag) {
								return GetUser (  ) ?? "";
							}
							SetUser ( option.GetStringValue (  ));
						}
						else {
							flag = !option.IsNamed ( "Password");
							if (!flag) {
								flag = !option.IsGet (  );
								if (!flag) {
									return GetPassword (  ) ?? "";
								}
								SetPassword ( option.GetStringValue (  ));
							}
							else {
								flag = !option.IsNamed ( "PostToFile");
								if (!flag) {
									flag = !option.IsGet (  );
									if (!flag) {
										return postToFile;
									}
									postToFile = option.GetStringValue (  );
								}
								else {
									flag = !option.IsNamed ( "IncludeHeaders");
									if (!flag) {
										flag = !option.IsGet (  );
										if (!flag) {
											// Returned as "True" or "False" instead of the
											// framework text of the bool.
											return includeHeaders ? "True" : "False";
										}
										includeHeaders = option.GetBoolValue (  );
									}
									else {
										flag = !option.IsNamed ( "MessageHeaders") || !option.IsGet (  );
										if (!flag) {
											return this.messageHeaders;
										}
										flag = !option.IsNamed ( "ResponseHeaders");
										if (!flag) {
											flag = !option.IsGet (  );
											if (!flag) {
												return responseHeaders;
											}
											responseHeaders = option.GetStringValue (  );
										}
										else {
											flag = !option.IsNamed ( "ResponseFile");
											if (!flag) {
												flag = !option.IsGet (  );
												if (!flag) {
													return responseFile;
												}
												// Setting ResponseFile loads a stored reply at once
												// and processes it through ProcessResponse.
												reader = null;
												responseFile = option.GetStringValue (  );
												try {
													reader = new ContentReader ( responseFile);
													// Headers are scanned from the file only when
													// ResponseHeaders is still empty. If ResponseHeaders
													// was set earlier, the whole file is treated as the
													// body stream.
													flag = !ByteConverter.IsNullOrEmpty( responseHeaders);
													if (!flag) {
														responseHeaders = "";
														do {
															// A zero-length line ends the scan. For example,
															// lines "A: 1", "B: 2" and then "" give "A: 1\r\nB:
															// 2\r\n", and the stream is left at the body.
															line = EbmsMessageBase.ReadLine ( reader);
															flag = line.Length > 0;
															if(flag) {
																responseHeaders = responseHeaders + line;
																responseHeaders = responseHeaders + "\r\n";
															}
															else {
																break;
															}
															flag = reader.Available (  ) > 0;
														}
														while (flag);
													}
													SetRequestText ( responseHeaders);
													RequestStream = reader;
													ProcessResponse (  );
												}
												catch (System.Exception ex) {
													throw new EdiException ( ex);
												}
												finally {
													flag = reader == null;
													if (!flag) {
														try {
															// An IOException while closing is ignored, so that
															// it does not hide the outcome of processing.
															reader.Close (  );
														}
														catch (System.IO.IOException) {
														}
													}
												}
											}
											else {
												return base.SetOption ( option);
											}
										}
									}
								}
							}
						}
					}
					return "";
				}
			protected internal
			override void ClearReceiveState (  ) {
					base.ClearReceiveState (  );
				}
			protected internal
			override void ResetState (  ) {
					base.ResetState (  );
				}
			/// <summary>
			/// Logs through the base class first, then copies the line to the observer.
			/// </summary>
			public override void WriteLog ( string kind, string text) {
					base.WriteLog ( kind, text);
					bool flag = observer == null;
					if (!flag) {
						observer.OnLog ( kind, text);
					}
				}
			/// <summary>
			/// The observer sees the values before the base class acts on them.
			/// </summary>
			public override void OnSendPrepare ( string first, string second, string third, string fourth) {
					bool flag = observer == null;
					if (!flag) {
						observer.OnSendPrepare ( first, second, third, fourth);
					}
					base.OnSendPrepare ( first, second, third, fourth);
				}
			public override void OnEncryptionPrepare ( string first, string second, string third, byte[] data) {
					bool flag = observer == null;
					if (!flag) {
						observer.OnEncryptionPrepare ( first, second, third, data);
					}
					base.OnEncryptionPrepare ( first, second, third, data);
				}
			public override void NotifyStatus ( int code, string text) {
					bool flag = observer == null;
					if (!flag) {
						observer.OnStatus ( code, text);
					}
				}
			public override void NotifyWarning ( int code, string text) {
					bool flag = observer == null;
					if (!flag) {
						observer.OnWarning ( code, text);
					}
				}
			public override void NotifyCode ( int code) {
					bool flag = observer == null;
					if (!flag) {
						observer.OnCode ( code);
					}
				}
			public override void NotifyFault ( int code, string text) {
					bool flag = observer == null;
					if (!flag) {
						observer.OnFault ( code, text);
					}
				}
			public override void NotifyPair ( string name, string value) {
					bool flag = observer == null;
					if (!flag) {
						observer.OnPair ( name, value);
					}
				}
			public override void NotifyFullMessage ( string first, string second, string third, string fourth, string fifth, bool option) {
					bool flag = observer == null;
					if (!flag) {
						observer.OnFullMessage ( first, second, third, fourth, fifth, option);
					}
				}
			public override void NotifyProgress ( int percent) {
					bool flag = observer == null;
					if (!flag) {
						observer.OnProgress ( percent);
					}
				}
			public override void NotifyChunk ( int index, long offset, int length, byte[] data) {
					bool flag = observer == null;
					if (!flag) {
						observer.OnChunk ( index, offset, length, data);
					}
				}
			public override void OnReceiveHeaders ( string name, string[] values, string text, bool[] flags) {
					bool flag = observer == null;
					if (!flag) {
						observer.OnReceiveHeaders ( name, values, text, flags);
					}
				}
		}

		/// <summary>
		/// Server side of the exchange. A request is read from requestFile or a stream that was set
		/// earlier, then acknowledged with 200 OK or answered with a built message. The output goes
		/// to responseToFile or to the response fields.
		/// </summary>
		sealed internal class As4Server : EbmsMessageBase {
				private bool usePrintWriter = true;
				private string responseToFile = "";
				private bool responseToString = false;
				private string responseHeaders = "";
				private string responseBody = "";
				/// <summary>
				/// When set, ReadRequest opens this file as the request stream and reads headers
				/// from it.
				/// </summary>
				private string requestFile = "";
				/// <summary>
				/// When true, the root SOAP text of each sent reply is stored as the original SOAP
				/// message.
				/// </summary>
				private bool updateOriginalSoapMessage = false;
				private bool useResponseEnd = false;
				private ServerObserver observer = null;

				public As4Server ( object owner, object context) :
				base ( "AS4Server", owner, context)
				{
						// The observer is taken from the owner only if the owner implements
						// ServerObserver.
						bool flag = !(owner is ServerObserver);
						if (!flag) {
							observer = (ServerObserver)owner;
						}
				}

			public void ReadRequest (  ) {
					System.Text.StringBuilder text;
					string line;
					// Runs only while ProcessingState is below 1, so calling it again after a read
					// does nothing.
					bool flag = this.ProcessingState < 1;
					if (!flag) {
						return;
					}
					PrepareLogState (  );

					this.Log ( 1, "Reading request.");
					InputStreamOpen = false;
					// A request file takes priority over a stream supplied through
					// SetRequestStream.
					flag = ByteConverter.IsNullOrEmpty( requestFile);
					if (!flag) {
						try {
							RequestStream = new ContentReader ( requestFile);
							InputStreamOpen = true;
						}
						catch (System.IO.IOException ex) {
							throw new EdiException ( 751, EdiException.GetMessage ( ex));
						}
					}

					flag = !(RequestStream == null);
					if (!flag) {
						this.Log ( 2, "Getting request stream from HTTP context.");
						throw new EdiException ( 704, "There is not a current HTTP Context.");
					}
					// Headers are read from the stream only if no request text was set and the
					// stream came from requestFile. A stream that was supplied without request
					// text is rejected with 704.
					flag = RequestText.Count > 0;
					if (!flag) {
						flag = !InputStreamOpen;
						if (!flag) {
							text = new System.Text.StringBuilder (  );
							try {
								do {
									// Reads header lines up to the first empty line, or until the
									// stream has nothing left, and joins them with CRLF.
									line = EbmsMessageBase.ReadLine ( RequestStream);
									flag = line.Length > 0;
									if (!flag) {
										break;
									}
									text.Append ( line);
									text.Append ( "\r\n");
									flag = RequestStream.Available (  ) > 0;
								}
								while (flag);
							}
							catch (System.Exception ex) {
								throw new EdiException ( ex);
							}
							SetRequestText2 ( text.ToString (  ));
						}
						else {
							throw new EdiException ( 704, "There is not a current HTTP Context.");
						}
					}
					ReadMessage (  );
					this.Log ( 1, "Finished reading request.");
				}
			public void AcknowledgeRequest (  ) {
					// States of 4 or more mean the request was already acknowledged.
					bool flag = this.ProcessingState < 4;
					if (!flag) {
						this.Log ( 2, "Request was already acknowledged, no Ack will be sent.");
						return;
					}

					// When ExchangeState is 0, the method returns without sending anything and
					// leaves ProcessingState unchanged.
					flag = !(ExchangeState == 0);
					if (!flag) {
						return;
					}

					flag = !(ExchangeState == 2);
					if (!flag) {
						this.Log ( 1, "200 OK returned to client (no receipt requested).");
					}
					else {
						flag = !(ExchangeState == 1);
						if (!flag) {
							this.Log ( 1, "200 OK returned to client.\r\nAsynchronous receipt to sender requested.");
						}
					}

					try {
						SendOkResponse (  );
					}
					finally {
						// The request is marked as acknowledged and the log is flushed even if
						// sending 200 OK throws.
						this.ProcessingState = 4;
						FileLogger.Flush (  );
					}
				}
			public void CompleteRequest (  ) {
					// Reads and parses the request first only if that has not reached state 2; the
					// receipt is always checked.
					bool flag = this.ProcessingState >= 2;
					if (!flag) {
						PrepareRequest (  );
					}
					ValidateReceipt ( ReceiptDataStore);
				}
		public void SetRequestStream ( NativeStream stream) {
				RequestStream = stream;
			}
		public ObjectList GetContextState (  ) {
				// Returns the RequestText list itself, so changes made by the caller affect this
				// instance.
				ObjectList state = RequestText;
				return state;
			}
			/// <summary>
			/// Same get/set pattern as the client. Several option names here start with a lowercase
			/// letter and must be matched as written.
			/// </summary>
			protected internal
			override string SetOption ( ConfigItem option) {
					bool flag = !option.IsNamed ( "UsePrintWriter");
					if (!flag) {
						flag = !option.IsGet (  );
						if (!flag) {
							return string.Concat ( usePrintWriter);
						}
						usePrintWriter = option.GetBoolValue (  );
					}
					else {
						flag = !option.IsNamed ( "responseToFile");
						if (!flag) {
							flag = !option.IsGet (  );
							if (!flag) {
								return responseToFile ?? "";
							}
							responseToFile = option.GetStringValue (  );
						}
						else {
							flag = !option.IsNamed ( "responseToString");
							if (!flag) {
								flag = !option.IsGet (  );
								if (!flag) {
									return string.Concat ( responseToString);
								}
								responseToString = option.GetBoolValue (  );
								// Turning responseToString on also sets content transfer encoding
								// 2. Turning it off leaves the encoding as it was.
								flag = !responseToString;
								if (!flag) {
									SetContentTransferEncoding ( 2);
								}
							}
							else {
								flag = !option.IsNamed ( "responseHeaders");
								if (!flag) {
									flag = !option.IsGet (  );
									if (!flag) {
										return responseHeaders ?? "";
									}
									responseHeaders = option.GetStringValue (  );
								}
								else {
									flag = !option.IsNamed ( "responseBody");
									if (!flag) {
										flag = !option.IsGet (  );
										if (!flag) {
											return responseBody ?? "";
										}
										responseBody = option.GetStringValue (  );
									}
									else {
										flag = !option.IsNamed ( "RequestFile");
										if (!flag) {
											flag = !option.IsGet (  );
											if (!flag) {
												return requestFile ?? "";
											}
											requestFile = option.GetStringValue (  );
										}
										else {
											flag = !option.IsNamed ( "updateOriginalSoapMessage");
											if (!flag) {
												flag = !option.IsGet (  );
												if (!flag) {
													return string.Concat ( updateOriginalSoapMessage);
												}
												updateOriginalSoapMessage = option.GetBoolValue (  );
											}
											else {
												flag = !option.IsNamed ( "UseResponseEnd");
												if (!flag) {
													flag = !option.IsGet (  );
													if (!flag) {
														return string.Concat ( useResponseEnd);
													}
													useResponseEnd = option.GetBoolValue (  );
												}
												else {
													return base.SetOption ( option);
												}
											}
										}
									}
								}
							}
						}
					}
					return "";
				}
			/// <summary>
			/// Builds the reply to a received message, writes it to a spill buffer and passes it to
			/// WriteResponse. Failures are raised as 1206, and the message and buffer are always
			/// released.
			/// </summary>
			private void BuildAndSendResponse (  ) {
					this.OriginalMessageId = "";

					// Whether the request was parsed is recorded before the state is reset to 0.
					bool processed = this.ProcessingState == 2;

					this.ProcessingState = 0;

					bool hasModifiedPart = false;
					int index;
					MimePayload part;
					bool flag = PayloadParts == null;
					if (!flag) {
						// Stops at the first modified payload part; that part decides
						// hasModifiedPart.
						for (index = 0; index < PayloadParts.Count; index++) {
								part = (MimePayload)PayloadParts[index];
								flag = !part.IsModified (  );
								if (!flag) {
									hasModifiedPart = true;
									break;
								}
						}
					}

					// An empty-partition error is added only when the request was parsed, no part
					// was modified, and bit 1 of the message flags is set. For example, flags 3
					// give 3&1 = 1, so the error is added; flags 2 give 0, so it is not.
					flag = !processed || hasModifiedPart || !(1 == (1 & GetMessageFlags (  )));
					if (!flag) {
						// Assemble an empty message partition channel error.
						DeliveryError error = new DeliveryError ( "EBMS:0006", 0, "The MPC " + Mpc + " is empty!", "EmptyMessagePartitionChannel");
						error.SetReference ( GetPullMessageId (  ));
						ErrorList.Add ( error);
					}

					// Build the user message.
					string receiptText = "", receiptLabel = "";
					// Receipt text and label go into the reply only when ExchangeState is 0 and a
					// non-empty receipt exists.
					flag = ExchangeState != 0 || NonRepudiationReceipt == null || NonRepudiationReceipt.IsEmpty (  );
					if (!flag) {
						receiptText = NonRepudiationReceipt.GetText (  );
						receiptLabel = NonRepudiationReceipt.GetLabel (  );
					}

					WsseSoapMessage message = this.BuildUserMessage ( ReceivedMessageId, receiptText, receiptLabel, false, hasModifiedPart);
					SpillBuffer buffer = null;
					string errorText;
					try {
						TextBuffer contentType = new TextBuffer (  );
						message.WriteContentType ( contentType);
						buffer = new SpillBuffer ( TempPath, "");
						message.SetOutputStream ( buffer.OpenWriter (  ));
						message.WriteMultipartBody (  );
						buffer.Rewind (  );

						// When ExchangeState is 1, the outgoing SOAP is saved before the reply is
						// written.
						flag = !(ExchangeState == 1);
						if (!flag) {
							this.SaveOriginalMessage ( message.GetRootSoapText (  ));
						}

						// Send it.
						WriteResponse ( contentType.ToString (  ), buffer);

						flag = !updateOriginalSoapMessage;
						if (!flag) {
							this.SetOriginalSoapMessage ( message.GetRootSoapText (  ));
						}
					}
					catch (System.Exception ex) {
						errorText = "Could not send response: " + EdiException.GetMessage ( ex);
						this.Log ( 0, errorText);
						throw new EdiException ( 1206, errorText);
					}
					finally {
						flag = message == null;
						if (!flag) {
							message.ResetState (  );
						}
						flag = buffer == null;
						if (!flag) {
							buffer.Close (  );
						}
					}
				}
			protected internal
			override void ClearReceiveState (  ) {
					base.ClearReceiveState (  );
					// Also clears the pull id and timestamp, which the base class does not reset
					// here.
					this.PullMessageId = "";
					PullTimestamp = "";
				}
			public override void WriteLog ( string kind, string text) {
					base.WriteLog ( kind, text);
					bool flag = observer == null;
					if (!flag) {
						observer.OnLog ( kind, text);
					}
				}
			public override void OnSendPrepare ( string first, string second, string third, string fourth) {
					bool flag = observer == null;
					if (!flag) {
						observer.OnSendPrepare ( first, second, third, fourth);
					}
					base.OnSendPrepare ( first, second, third, fourth);
				}
			public override void OnEncryptionPrepare ( string first, string second, string third, byte[] data) {
					bool flag = observer == null;
					if (!flag) {
						observer.OnEncryptionPrepare ( first, second, third, data);
					}
					base.OnEncryptionPrepare ( first, second, third, data);
				}
			public override void NotifyFault ( int code, string text) {
					bool flag = observer == null;
					if (!flag) {
						observer.OnFault ( code, text);
					}
				}
			public override void OnReceiveHeaders ( string name, string[] values, string text, bool[] flags) {
					bool flag = observer == null;
					if (!flag) {
						observer.OnReceiveHeaders ( name, values, text, flags);
					}
				}
			/// <summary>
			/// Returns the text held through SetRequestText, the same store the client uses for
			/// reply headers.
			/// </summary>
			public string GetResponseText (  ) {
					string text = GetRequestText (  );
					return text;
				}
			public void SetRequestText2 ( string text) {
					SetRequestText ( text);
				}
			public void SendResponseAndRelease (  ) {
					try {
						BuildAndSendResponse (  );
					}
					finally {
						// The log is flushed whether or not the response was built and sent.
						FileLogger.Flush (  );
					}
				}
			/// <summary>
			/// Sends the reply either to responseToFile, copying the buffer to a byte array, or,
			/// with responseToString, into responseHeaders and responseBody. With neither option
			/// set, it fails with 721.
			/// </summary>
			protected internal void WriteResponse ( string headers, SpillBuffer body) {
					// Answer the HTTP Request.
					bool hasFile = !ByteConverter.IsNullOrEmpty( responseToFile);
					ArrayComparer fileBytes, textBytes;
					bool flag = !hasFile;
					if (!flag) {
						fileBytes = new ArrayComparer (  );
						try {
							body.CopyTo ( fileBytes);
							EdiUtility.WriteResponseFile ( headers, fileBytes.ToArray (  ), responseToFile);
						}
						catch (System.Exception ex) {
							throw new EdiException ( ex);
						}
					}
					else {
						flag = !responseToString;
						if (!flag) {
							this.responseHeaders = headers;
							textBytes = new ArrayComparer (  );
							try {
								body.CopyTo ( textBytes);
								this.responseBody = ByteConverter.BytesToString ( textBytes.ToArray (  ));
							}
							catch (System.Exception ex) {
								throw new EdiException ( ex);
							}
						}
						else {
							throw new EdiException ( 721, "There is no HTTP environment in which to send a response.");
						}
					}
				}
		protected internal void SendOkResponse (  ) {
				// Uses the same targets as WriteResponse. A file gets the status bytes with empty
				// headers; string mode stores headers "Content-Length: 6", because "200 OK" has 6
				// characters.
				bool hasFile = !ByteConverter.IsNullOrEmpty( responseToFile);
				string status = "200 OK";
				byte[] bytes;
				bool flag = !hasFile;
				if (!flag) {
					bytes = ByteConverter.StringToBytes ( status);
					EdiUtility.WriteResponseFile ( "", bytes, responseToFile);
				}
				else {
					flag = !responseToString;
					if (!flag) {
						this.responseHeaders = string.Concat ( "Content-Length: ", status.Length);
						this.responseBody = status;
					}
					else {
						throw new EdiException ( 721, "There is no HTTP environment in which to send a response.");
					}
				}
				}
			/// <summary>
			/// ParseMessage runs even when ReadRequest returned early because the request had
			/// already been read.
			/// </summary>
			public void PrepareRequest (  ) {
					ReadRequest (  );
					ParseMessage (  );
				}
		}
}
