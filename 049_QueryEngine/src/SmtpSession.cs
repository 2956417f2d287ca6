/*
 * Implements an SMTP client that can send a message live, capture it as text, queue it to a file,
 * or replay queued files. Public entry points such as SendMessage, Close and SendQueuedFiles go
 * through RunAction, which refuses to start while another action is active and restores the idle
 * state afterwards. A send builds the header block, opens a connection if needed, performs the
 * optional STARTTLS and authentication steps, then writes the envelope, headers and body. SendLine
 * writes every command, either to the server or to a queue or capture output. Events go to an
 * ISmtpEvents owner when one was supplied.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;

namespace QueryEngine
{
	internal class SmtpSession : MailTransport
	{
		/// <summary>
		/// Events are forwarded only when the owner implements ISmtpEvents; otherwise events stays
		/// null and every On* hook below does nothing.
		/// </summary>
		public SmtpSession(object owner, object context) : base(owner, context)
		{
			bool flag = !(owner is ISmtpEvents);
			if (!flag)
			{
				this.events = (ISmtpEvents)owner;
			}
			this.Initialize();
		}

		/// <summary>
		/// Reset restores every field through the same routine the constructor uses, so settings,
		/// recipients and message content are all lost.
		/// </summary>
		public override void Reset()
		{
			this.Initialize();
		}

		/// <summary>
		/// Keep these defaults in step with the field initialisers at the end of the class. The
		/// date and messageId value "*" tells BuildHeaders to generate that header rather than use
		/// a literal value.
		/// </summary>
		private void Initialize()
		{
			this.currentAction = 0;
			this.maxHeaderLength = 72;
			this.useEhlo = true;
			this.stopOnToErrors = true;
			this.stopOnCcErrors = true;
			this.stopOnBccErrors = false;
			this.from = "";
			this.replyTo = "";
			this.subject = "";
			this.otherHeaders = "";
			this.messageText = "";
			this.hostName = "";
			this.command = "";
			this.user = "";
			this.password = "";
			this.returnPath = "";
			this.output = null;
			this.keepQueue = false;
			this.messageBytes = ByteConstants.M;
			this.returnReceiptTo = "";
			this.dispositionNotificationTo = "";
			this.priority = 0;
			this.importance = 0;
			this.sensitivity = 0;
			this.date = "*";
			this.generatedDate = "";
			this.messageId = "*";
			this.generatedMessageId = "";
			this.allowEmptyTo = false;
			this.recipients = new LinkCollection();
			this.parsedHeaders = new LinkCollection();
			this.headers = "";
			this.foldHeaders = true;
			this.sendReset = true;
			this.authorizationIdentity = "";
			this.messageIdAlgorithm = "SHA1";
			this.cM(ByteConstants.f);
			// VU is the same call SetPort makes, here with 25. A CodecException from either setup
			// call is ignored, so construction never fails at this step.
			try
			{
				this.cn(4096);
				this.VU(25);
			}
			catch (CodecException)
			{
			}
			// ClearMessage runs after the recipient list has been created, because it clears that
			// list.
			this.ClearMessage();
			this.bag = 25;
		}

		public override void OnStateChanged(int newState)
		{
			bool flag = newState == 6;
			if (flag)
			{
				this.avj = true;
			}
			base.OnStateChanged(newState);
		}

		/// <summary>
		/// Resolves named options by testing query.u against each name in turn. When query.g() is
		/// true, the current value is returned as text. Otherwise the new value is taken from the
		/// query and an empty string is returned. MessageHeadersString and TransferText can only be
		/// read, and any other name goes to the base class.
		/// </summary>
		protected internal override string GetSetting(OptionQuery query)
		{
			bool flag = query.u("KeepQueue");
			string result;
			if (flag)
			{
				flag = query.g();
				if (flag)
				{
					result = string.Concat(this.keepQueue);
				}
				else
				{
					this.keepQueue = query.B();
					result = "";
				}
			}
			else
			{
				// MaxHeaderLength is backed by GetTimeout and SetTimeout, which read and write
				// maxHeaderLength, the width used to fold headers.
				flag = query.u("MaxHeaderLength");
				if (flag)
				{
					flag = query.g();
					if (flag)
					{
						result = string.Concat(this.GetTimeout());
					}
					else
					{
						this.SetTimeout(query.d());
						result = "";
					}
				}
				else
				{
					flag = query.u("AllowEmptyTo");
					if (flag)
					{
						flag = query.g();
						if (flag)
						{
							result = string.Concat(this.GetAllowEmptyTo());
						}
						else
						{
							this.SetAllowEmptyTo(query.B());
							result = "";
						}
					}
					else
					{
						flag = query.u("Hello");
						if (flag)
						{
							flag = query.g();
							if (flag)
							{
								result = (this.GetHost() ?? "");
							}
							else
							{
								this.SetHostName(query.k());
								result = "";
							}
						}
						else
						{
							flag = query.u("StopOnBccErrors");
							if (flag)
							{
								flag = query.g();
								if (flag)
								{
									result = string.Concat(this.stopOnBccErrors);
								}
								else
								{
									this.stopOnBccErrors = query.B();
									result = "";
								}
							}
							else
							{
								flag = query.u("StopOnToErrors");
								if (flag)
								{
									flag = query.g();
									if (flag)
									{
										result = string.Concat(this.stopOnToErrors);
									}
									else
									{
										this.stopOnToErrors = query.B();
										result = "";
									}
								}
								else
								{
									flag = query.u("StopOnCcErrors");
									if (flag)
									{
										flag = query.g();
										if (flag)
										{
											result = string.Concat(this.stopOnCcErrors);
										}
										else
										{
											this.stopOnCcErrors = query.B();
											result = "";
										}
									}
									else
									{
										flag = query.u("OtherHeaders");
										if (flag)
										{
											flag = query.g();
											if (flag)
											{
												result = this.GetBody();
											}
											else
											{
												this.SetBody(query.u());
												result = "";
											}
										}
										else
										{
											flag = query.u("ReturnPath");
											if (flag)
											{
												flag = query.g();
												if (flag)
												{
													result = this.GetReturnPath();
												}
												else
												{
													this.SetReturnPath(query.u());
													result = "";
												}
											}
											else
											{
												flag = query.u("FoldHeaders");
												if (flag)
												{
													flag = query.g();
													if (flag)
													{
														result = string.Concat(this.foldHeaders);
													}
													else
													{
														this.foldHeaders = query.B();
														result = "";
													}
												}
												else
												{
													flag = query.u("AuthorizationIdentity");
													if (flag)
													{
														flag = query.g();
														if (flag)
														{
															result = (this.authorizationIdentity ?? "");
														}
														else
														{
															this.authorizationIdentity = query.k();
															result = "";
														}
													}
													else
													{
														flag = query.u("MessageIdAlgorithm");
														if (flag)
														{
															flag = query.g();
															if (flag)
															{
																result = this.messageIdAlgorithm;
															}
															else
															{
																this.messageIdAlgorithm = query.k();
																result = "";
															}
														}
														else
														{
															flag = query.u("SendRSET");
															if (flag)
															{
																flag = query.g();
																if (flag)
																{
																	result = string.Concat(this.sendReset);
																}
																else
																{
																	this.sendReset = query.B();
																	result = "";
																}
															}
															else
															{
																// GetHeaders rebuilds the headers with generate set
																// to false, so reading this option never creates a
																// new Date or Message-Id.
																flag = (query.u("MessageHeadersString") && query.g());
																if (flag)
																{
																	result = this.GetHeaders();
																}
																else
																{
																	flag = (query.u("TransferText") && query.g());
																	if (flag)
																	{
																		// transferBytes holds whatever the most recent
																		// OnData call received.
																		result = AsciiBytes.uR(this.transferBytes);
																	}
																	else
																	{
																		result = base.GetSetting(query);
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
			}
			return result;
		}

		/// <summary>
		/// Disconnecting goes through RunAction, so Close throws code 166 if another action is
		/// still running.
		/// </summary>
		public override void Close()
		{
			this.RunAction(2);
		}

		/// <summary>
		/// One connection serves the whole directory. An empty directory returns without
		/// connecting, and a missing directory throws code 202. The finally block disconnects even
		/// when a file fails partway through, so any remaining files are not sent.
		/// </summary>
		public void SendQueuedFiles(string queueDir)
		{
			FileHandle directory = new FileHandle(queueDir);
			queueDir = directory.GetPath();
			bool flag = !directory.Exists();
			if (flag)
			{
				string message = "Could not find QueueDir \"" + queueDir + "\".";
				throw new CodecException(202, message);
			}
			string[] array = directory.ListEntries(new DefaultSplitter());
			flag = (array.Length == 0);
			if (!flag)
			{
				try
				{
					this.Connect();
					for (int i = 0; i < array.Length; i++)
					{
						this.SendQueuedFile(queueDir, array[i]);
					}
				}
				finally
				{
					this.Disconnect();
					((ByteConstants)this).k();
				}
			}
		}

		/// <summary>
		/// Each queued file moves through renames that record its state. For example, "q1.queued"
		/// becomes "q1.sending". When the send finishes it becomes "q1.sent" if keepQueue is set or
		/// is deleted if not, and on failure it becomes "q1.failed". basePath is everything before
		/// the last dot of the full path.
		/// </summary>
		private void SendQueuedFile(string directory, string fileName)
		{
			this.BeginAction();
			FileHandle file = null;
			FileReader reader = null;
			bool flag = directory.EndsWith(FileHandle.DirectorySeparatorString(), StringComparison.Ordinal);
			if (!flag)
			{
				directory += FileHandle.DirectorySeparatorString();
			}
			string text = directory + fileName;
			string basePath = AsciiBytes.rN(text, 0, text.LastIndexOf(".", StringComparison.Ordinal));
			bool sent = false;
			try
			{
				file = new FileHandle(text);
				// Renaming to .sending before reading the file marks it as in progress, so a
				// failure part way through still leaves a renamed file.
				flag = !file.MoveTo2(new FileHandle(basePath + ".sending"));
				if (flag)
				{
					throw new CodecException(306, "Could not create file \"" + basePath + ".sending\".");
				}
				file = new FileHandle(basePath + ".sending");
				reader = new FileReader(file.GetPath(), "r");
				flag = this.sendReset;
				if (flag)
				{
					this.SendCommand("RSET");
				}
				string line;
				// Leading lines are replayed as commands until an empty line is read or the DATA
				// command itself has been sent. Everything after that point is the raw message
				// data.
				while ((line = reader.O()).Length > 0)
				{
					this.SendCommand(line);
					flag = line.Equals("DATA");
					if (flag)
					{
						break;
					}
				}
				// The chunk size comes from Rl(), with 65536 used when it returns 0.
				byte[] buffer = new byte[(this.Rl() == 0) ? 65536 : this.Rl()];
				this.OnBeginData(0);
				int count;
				while ((count = reader.g(buffer, 0, buffer.Length)) > 0)
				{
					this.h(buffer, 0, count, 2);
				}
				this.OnEndData(0);
				// With a null line no status event is raised, but the server reply to the data,
				// which is already terminated inside the file, is still read and checked.
				this.SendCommand(null);
				sent = true;
			}
			catch (IOException)
			{
				// Only IOException is converted here, to code 305. A CodecException from the
				// server passes through unchanged, and in both cases the finally block renames the
				// file to .failed.
				throw new CodecException(305, "Could not read file.");
			}
			finally
			{
				try
				{
					flag = (reader != null);
					if (flag)
					{
						reader.X();
					}
				}
				catch (IOException)
				{
				}
				flag = sent;
				if (flag)
				{
					flag = this.keepQueue;
					if (flag)
					{
						flag = !file.MoveTo2(new FileHandle(basePath + ".sent"));
						if (flag)
						{
							throw new CodecException(306, "Could not create file \"" + basePath + ".sent\".");
						}
					}
					else
					{
						flag = !file.Delete();
						if (flag)
						{
							throw new CodecException(304, "Could not delete file \"" + basePath + ".sending\".");
						}
					}
				}
				else
				{
					flag = !file.MoveTo2(new FileHandle(basePath + ".failed"));
					if (flag)
					{
						throw new CodecException(306, "Could not create file \"" + basePath + ".failed\".");
					}
				}
			}
		}

		/// <summary>
		/// A queueDir that begins with "*" selects capture mode. The message is written into memory
		/// and returned as text decoded with the configured charset, and no file is made. Otherwise
		/// the message goes to a temporary file in queueDir, which is then renamed with a .queued
		/// extension.
		/// </summary>
		public string QueueMessage(string queueDir)
		{
			this.captureOnly = (queueDir != null && queueDir.StartsWith("*", StringComparison.Ordinal));
			bool flag = this.captureOnly;
			string result;
			if (flag)
			{
				MemoryBuffer buffer = new MemoryBuffer();
				byte[] bytes;
				try
				{
					object obj = this.asy;
					// Swapping the output under the asy lock keeps the change in step with
					// CloseOutput and OpenQueueFile, which take the same lock.
					lock (obj)
					{
						this.CloseOutput();
						this.output = buffer;
					}
					// Because output is non-null, RunAction does not connect and SendEnvelope
					// skips RSET, so the commands are written only to the output.
					this.SendMessage();
					bytes = buffer.M();
				}
				finally
				{
					this.CloseOutput();
				}
				result = AsciiBytes.ev(bytes, CharsetSettings.C());
			}
			else
			{
				FileHandle file = FileHandle.CreateTemp(queueDir);
				string text = file.GetPath();
				try
				{
					this.OpenQueueFile(text);
					this.SendMessage();
				}
				finally
				{
					this.CloseOutput();
				}
				string target = AsciiBytes.rN(text, 0, text.LastIndexOf(".", StringComparison.Ordinal));
				int num = 0;
				// If the rename fails, a numbered suffix is tried, such as "name_0", then
				// "name_1", for up to 10000 attempts. The loop ends quietly when the limit is
				// reached.
				while (!file.MoveTo2(new FileHandle(target + ".queued")) && num < 10000)
				{
					target = AsciiBytes.rN(text, 0, text.LastIndexOf(".", StringComparison.Ordinal)) + "_" + num++;
				}
				result = file.GetPath();
			}
			return result;
		}

		public virtual void SendMessage()
		{
			this.RunAction(3);
		}

		/// <summary>
		/// Writes a raw line and reports the current reply without checking the reply code.
		/// </summary>
		private void SendRaw(string line)
		{
			this.OnStatus(0, line);
			this.Q(line, "\r\n");
			this.OnStatus(1, this.azy);
		}

		internal void SendCommand(string line)
		{
			this.SendLine(line, null);
		}

		/// <summary>
		/// A null target means the live server: the line is written and the reply is checked. A
		/// non-null target receives the line followed by CRLF and no reply is read, except in
		/// capture mode, where nothing is written to it. A null line sends no status event.
		/// </summary>
		internal void SendLine(string line, ContentType target)
		{
			bool flag = line != null;
			if (flag)
			{
				this.OnStatus(0, line);
			}
			flag = (target != null);
			if (flag)
			{
				flag = this.captureOnly;
				if (flag)
				{
					return;
				}
				try
				{
					target.TV(AsciiBytes.uW(line + "\r\n"));
				}
				catch (IOException ex)
				{
					throw new CodecException(304, ex.Message);
				}
			}
			else
			{
				this.Q(line, "\r\n");
				// Reply handling: a first digit of '3' returns at once. A '2' returns when the
				// reply is three characters or fewer, or when the fourth character is not '-'. So
				// "250-SIZE" keeps reading and "250 OK" stops. A '1' keeps reading, and any other
				// digit, or an empty reply, throws code 161.
				for (;;)
				{
					this.OnStatus(1, this.azy);
					int length = this.azy.Length;
					bool failed = false;
					flag = (length > 0);
					if (flag)
					{
						char c = this.azy[0];
						if (c == '3')
						{
							return;
						}
						if (c == '2')
						{
							flag = (length <= 3);
							if (flag)
							{
								return;
							}
							// During action 5 (EXPN) the text after the code and separator is
							// passed to OnServerReply for each positive reply line.
							flag = (this.currentAction == 5);
							if (flag)
							{
								this.OnServerReply(AsciiBytes.eq(this.azy, 4));
							}
							flag = (this.azy[3] != '-');
							if (flag)
							{
								return;
							}
						}
						else if (c != '1')
						{
							failed = true;
						}
					}
					else
					{
						failed = true;
					}
					flag = failed;
					if (flag)
					{
						throw new CodecException(161, "SMTP protocol error. " + this.azy + ".");
					}
					this.TI();
				}
			}
		}

		/// <summary>
		/// Any exception from EHLO, not only a refusal by the server, leads to a HELO retry on the
		/// same connection.
		/// </summary>
		private void SendHello(string host)
		{
			bool flag = this.useEhlo;
			if (flag)
			{
				try
				{
					this.SendCommand("EHLO " + host);
				}
				catch (Exception)
				{
					this.SendCommand("HELO " + host);
				}
			}
			else
			{
				this.SendCommand("HELO " + host);
			}
		}

		private string ExtractAddress(string address)
		{
			int num = address.IndexOf('<') + 1;
			int num2 = address.IndexOf('>');
			bool flag = num2 == -1;
			if (flag)
			{
				num2 = address.Length;
			}
			flag = (num2 - num > 256);
			if (flag)
			{
				num2 = num + 256;
			}
			return AsciiBytes.rN(address, num, num2);
		}

		private LinkCollection ParseHeaders(string text)
		{
			LinkCollection list = new LinkCollection();
			HeaderParser.M(list, text);
			return list;
		}

		public string GetHeaders()
		{
			this.BuildHeaders(false);
			string text = this.headers;
			return text;
		}

		/// <summary>
		/// Address headers and other headers are folded by different CharsetSettings routines.
		/// Turning foldHeaders off widens the limit to int.MaxValue.
		/// </summary>
		private string FormatHeader(string name, string value, bool isAddress)
		{
			int num = this.foldHeaders ? this.maxHeaderLength : int.MaxValue;
			bool flag = !isAddress;
			string result;
			if (flag)
			{
				result = CharsetSettings.h(name + value, num);
			}
			else
			{
				result = CharsetSettings.n(name, value, num);
			}
			return result;
		}

		/// <summary>
		/// Algorithm code 7 is the default. When ey matches messageIdAlgorithm against "md5" or
		/// "sha256", code 6 or 15 is used instead. The result is wrapped in angle brackets.
		/// </summary>
		private string CreateMessageId()
		{
			int algorithm = 7;
			bool flag = AsciiBytes.ey("md5", this.messageIdAlgorithm);
			if (flag)
			{
				algorithm = 6;
			}
			else
			{
				flag = AsciiBytes.ey("sha256", this.messageIdAlgorithm);
				if (flag)
				{
					algorithm = 15;
				}
			}
			string result = "<" + HashUtil.Q(HashUtil.R(this, algorithm), this.from) + ">";
			return result;
		}

		/// <summary>
		/// When generate is true, a fresh Date and Message-Id are created for headers set to "*"
		/// and stored. When it is false, the values from the previous generation are reused, or
		/// left out if none exist yet. The result is stored in headers and parsedHeaders.
		/// </summary>
		public void BuildHeaders(bool generate)
		{
			// If otherHeaders begins with CRLF, everything after those two characters becomes the
			// entire header block, and no To, From or other headers are generated.
			bool flag = this.GetBody().StartsWith("\r\n", StringComparison.Ordinal);
			if (flag)
			{
				this.headers = AsciiBytes.eq(this.GetBody(), 2);
				this.parsedHeaders = this.ParseHeaders(this.headers);
			}
			else
			{
				StringAccumulator builder = new StringAccumulator();
				string text = this.GetTo();
				flag = (text.Length > 0);
				if (flag)
				{
					builder.ly(this.FormatHeader("To: ", text, true) + "\r\n");
				}
				flag = (this.from.Length > 0);
				if (flag)
				{
					builder.ly(this.FormatHeader("From: ", this.from, true) + "\r\n");
				}
				flag = (CharsetSettings.C().Length > 0);
				if (flag)
				{
					// A Content-Type header is added unless otherHeaders already has
					// "content-type:", in any case, at its very start or just after a CRLF. For
					// example, "X-A: 1\r\nContent-Type: x" suppresses it, while "X-Note:
					// content-type: x" does not.
					int num = this.GetBody().ToLower(CultureInfo.InvariantCulture).IndexOf("content-type:", StringComparison.Ordinal);
					flag = (num == -1 || (num > 0 && this.GetBody().LastIndexOf("\r\n", num, StringComparison.Ordinal) + 2 != num));
					if (flag)
					{
						builder.ly(this.FormatHeader("Content-Type: ", "text/plain; charset=" + CharsetSettings.C(), false) + "\r\n");
					}
				}
				flag = (this.subject.Length > 0);
				if (flag)
				{
					builder.ly(this.FormatHeader("Subject: ", this.subject, true) + "\r\n");
				}
				flag = (this.replyTo.Length > 0);
				if (flag)
				{
					builder.ly(this.FormatHeader("Reply-To: ", this.replyTo, true) + "\r\n");
				}
				string text2 = "";
				flag = this.date.Equals("*");
				if (flag)
				{
					flag = generate;
					if (flag)
					{
						this.generatedDate = DateFormatter.L();
					}
					flag = (this.generatedDate.Length > 0);
					if (flag)
					{
						text2 = this.generatedDate;
					}
				}
				else
				{
					text2 = this.date;
				}
				flag = (text2.Length > 0);
				if (flag)
				{
					builder.ly(this.FormatHeader("Date: ", text2, false) + "\r\n");
				}
				string text3 = "";
				flag = this.messageId.Equals("*");
				if (flag)
				{
					flag = generate;
					if (flag)
					{
						this.generatedMessageId = this.CreateMessageId();
					}
					flag = (this.generatedMessageId.Length > 0);
					if (flag)
					{
						text3 = this.generatedMessageId;
					}
				}
				else
				{
					text3 = this.messageId;
				}
				flag = (text3.Length > 0);
				if (flag)
				{
					builder.ly(this.FormatHeader("Message-Id: ", text3, false) + "\r\n");
				}
				string text4 = this.GetCc();
				flag = (text4.Length > 0);
				if (flag)
				{
					builder.ly(this.FormatHeader("Cc: ", text4, true) + "\r\n");
				}
				flag = (this.returnReceiptTo.Length > 0);
				if (flag)
				{
					builder.ly("Return-Receipt-To: " + this.returnReceiptTo + "\r\n");
				}
				flag = (this.dispositionNotificationTo.Length > 0);
				if (flag)
				{
					builder.ly("Disposition-Notification-To: " + this.dispositionNotificationTo + "\r\n");
				}
				// Priority 1, 2 and 3 map to Normal, Urgent and Non-Urgent. Any other value,
				// including the default 0, writes no header.
				int num2 = this.priority;
				if (num2 != 1)
				{
					if (num2 != 2)
					{
						if (num2 == 3)
						{
							builder.ly("Priority: Non-Urgent\r\n");
						}
					}
					else
					{
						builder.ly("Priority: Urgent\r\n");
					}
				}
				else
				{
					builder.ly("Priority: Normal\r\n");
				}
				// The importance order is reversed from priority: 1 gives High, 2 Normal and 3
				// Low.
				num2 = this.importance;
				if (num2 != 1)
				{
					if (num2 != 2)
					{
						if (num2 == 3)
						{
							builder.ly("Importance: Low\r\n");
						}
					}
					else
					{
						builder.ly("Importance: Normal\r\n");
					}
				}
				else
				{
					builder.ly("Importance: High\r\n");
				}
				// Sensitivity 1 gives Personal, 2 Private and 3 Company-Confidential, and other
				// values write nothing.
				num2 = this.sensitivity;
				if (num2 != 1)
				{
					if (num2 != 2)
					{
						if (num2 == 3)
						{
							builder.ly("Sensitivity: Company-Confidential\r\n");
						}
					}
					else
					{
						builder.ly("Sensitivity: Private\r\n");
					}
				}
				else
				{
					builder.ly("Sensitivity: Personal\r\n");
				}
				// otherHeaders goes after all generated headers, so its lines appear at the end of
				// the header block.
				flag = (this.GetBody().Length > 0);
				if (flag)
				{
					builder.ly(this.GetBody());
				}
				this.headers = builder.h();
				this.parsedHeaders = this.ParseHeaders(this.headers);
			}
		}

		/// <summary>
		/// A sender is always required. At least one recipient whose u() is 0, the value SetTo
		/// stores, is also required unless allowEmptyTo is set. Otherwise this throws code 164 or
		/// 165 before anything is sent.
		/// </summary>
		private void SendEnvelope(string verb)
		{
			bool flag = this.from.Length != 0;
			if (!flag)
			{
				throw new CodecException(164, "Please specify a sender (From).");
			}
			bool hasTo = false;
			for (int i = 0; i < this.recipients.u(); i++)
			{
				flag = (this.GetRecipient(i).u() == 0);
				if (flag)
				{
					hasTo = true;
					break;
				}
			}
			flag = (hasTo || this.allowEmptyTo);
			if (!flag)
			{
				throw new CodecException(165, "Please specify a recepient (To).");
			}
			// RSET is only sent on a live connection, since queue and capture outputs have no
			// server state to reset.
			flag = (this.output == null);
			if (flag)
			{
				flag = this.sendReset;
				if (flag)
				{
					this.SendCommand("RSET");
				}
			}
			// The MAIL FROM address comes from returnPath when that is set, otherwise from from,
			// reduced to the bracketed address by ExtractAddress.
			this.SendLine(verb + " FROM:<" + this.ExtractAddress((this.returnPath.Length > 0) ? this.returnPath : this.from) + ">", this.output);
			for (int j = 0; j < this.recipients.u(); j++)
			{
				LinkEntry recipient = this.GetRecipient(j);
				// Entries with an empty Y() are skipped and never produce a RCPT command.
				flag = (recipient.Y().Length == 0);
				if (flag)
				{
					continue;
				}
				try
				{
					string text = (recipient.p().Length > 0) ? (" " + recipient.p()) : "";
					this.SendLine(string.Concat(new string[]
					{
						"RCPT TO:<",
						recipient.Y(),
						">",
						text
					}), this.output);
				}
				catch (CodecException ex)
				{
					// A rejected recipient stops the send unless the stop flag for its u() value
					// (0, 1 or 2) is false. For example, with the defaults a rejected entry with
					// u() of 2 is reported through Aj and the loop continues, while a rejected
					// entry with u() of 0 rethrows.
					bool stop = (recipient.u() != 0 || this.stopOnToErrors) && (recipient.u() != 1 || this.stopOnCcErrors) && (recipient.u() != 2 || this.stopOnBccErrors);
					flag = !stop;
					if (flag)
					{
						this.Aj(ex);
						continue;
					}
					throw ex;
				}
			}
			this.SendLine("DATA", this.output);
			// The header block is followed by an empty line, which separates it from the body.
			this.S(this.GetHeaders() + "\r\n", this.output);
			byte[] array = this.GetBodyBytes();
			long num = base.J();
			long num2 = num + (long)array.Length;
			// The body is written when its byte total is non-zero, or when J() is 0 but a readable
			// stream is attached. Errors while copying that stream are swallowed.
			bool hasStream = num == 0L && this.baa != null && this.baa.bfa != null && this.baa.bfa.CanRead;
			flag = (num2 != 0L || hasStream);
			if (flag)
			{
				this.baf[0].e = num2;
				this.bae = 0L;
				this.OnBeginData(0);
				ByteBuilder bodyBuilder = new ByteBuilder().O(array);
				this.a(Base64Encoder.Z(bodyBuilder).C(), 2, this.output);
				flag = (num != 0L);
				if (flag)
				{
					this.q(this.bab, 2, 1, false, this.output);
				}
				bool flag5 = hasStream;
				if (flag5)
				{
					try
					{
						this.N(this.baa, 2, 1, false, this.output);
					}
					catch (Exception)
					{
					}
				}
				this.OnEndData(0);
			}
			// The CRLF followed by a lone "." ends the DATA section, and the server reply to it is
			// checked like any other command.
			this.S("\r\n", this.output);
			this.SendLine(".", this.output);
		}

		/// <summary>
		/// The headers are built with generate set to true, so each send creates new Date and
		/// Message-Id values where those are "*". Action codes other than 3, 7, 8 and 9 build
		/// headers but send nothing.
		/// </summary>
		private void SendMail(int action)
		{
			this.BuildHeaders(true);
			switch (action)
			{
			case 3:
				this.SendEnvelope("MAIL");
				break;
			case 7:
				this.SendEnvelope("SAML");
				break;
			case 8:
				this.SendEnvelope("SOML");
				break;
			case 9:
				this.SendEnvelope("SEND");
				break;
			}
		}

		private void Expand()
		{
			this.SendCommand(CharsetSettings.n("EXPN ", this.GetTo(), this.maxHeaderLength));
		}

		/// <summary>
		/// After VRFY the recipient list is replaced with a single entry built from the server
		/// reply, so earlier To, Cc and Bcc entries are lost.
		/// </summary>
		private void Verify()
		{
			this.SendCommand(CharsetSettings.n("VRFY ", this.GetTo(), this.maxHeaderLength));
			this.recipients.Clear();
			this.recipients.Add(new LinkEntry("", this.azy, "", 0));
		}

		/// <summary>
		/// Clears only message content and recipients. Connection, login, folding and queue
		/// settings are kept.
		/// </summary>
		protected internal virtual void ClearMessage()
		{
			this.from = (this.replyTo = (this.subject = (this.otherHeaders = (this.messageText = (this.bab = (this.dispositionNotificationTo = (this.returnReceiptTo = (this.returnPath = (this.generatedDate = (this.generatedMessageId = ""))))))))));
			this.date = (this.messageId = "*");
			this.sensitivity = (this.importance = (this.priority = 0));
			this.recipients.Clear();
		}

		internal override void SetState()
		{
			this.ayo = 3;
		}

		/// <summary>
		/// Does nothing when RE() is already true. An empty hostName is replaced in the HELO
		/// greeting by StreamUtil.E(). Any CodecException during setup disconnects before
		/// rethrowing.
		/// </summary>
		private void Connect()
		{
			bool flag = !this.RE();
			if (flag)
			{
				string host = this.hostName;
				flag = (this.hostName.Length == 0);
				if (flag)
				{
					host = StreamUtil.E();
				}
				this.OnStatus(2, "Connecting to mail server.");
				((MailTransport)this).u();
				bool greeted = false;
				try
				{
					int security = this.Fg();
					// When Fg() returns 2, or returns 0 while RQ() is 25 or 587, the greeting is
					// read and EHLO and STARTTLS are sent before FN(). Otherwise FN() runs first
					// for the values 0 and 1. In both paths a second hello follows, because the
					// first one was sent before FN().
					flag = (security == 2 || (security == 0 && (this.RQ() == 25 || this.RQ() == 587)));
					if (flag)
					{
						this.SendCommand(null);
						greeted = true;
						this.SendHello(host);
						this.SendCommand("STARTTLS");
						this.FN();
					}
					else if (security == 0 || security == 1)
					{
						this.FN();
					}
					flag = greeted;
					if (!flag)
					{
						this.SendCommand(null);
					}
					this.SendHello(host);
					NtlmClient encoder = new NtlmClient(null, this.asy);
					encoder.h(1);
					encoder.KK(false);
					switch (this.F)
					{
					case 0:
						// AUTH LOGIN is only tried when both user and password are non-empty. Each
						// is sent as a separate encoded line in reply to the server prompts.
						flag = (this.user.Length > 0 && this.password.Length > 0);
						if (flag)
						{
							this.SendCommand("AUTH LOGIN");
							encoder.t(AsciiBytes.uW(this.user));
							encoder.a(2);
							this.SendCommand(AsciiBytes.uR(encoder.R()));
							encoder.t(AsciiBytes.uW(this.password));
							encoder.a(2);
							this.SendCommand(AsciiBytes.uR(encoder.R()));
						}
						break;
					case 1:
					{
						this.SendCommand("AUTH CRAM-MD5");
						// The challenge is the reply text after its first space, as in "334
						// <challenge>".
						string challenge = AsciiBytes.eq(this.azy, this.azy.IndexOf(" ", StringComparison.Ordinal) + 1);
						string response = AsciiBytes.uR(this.h(AsciiBytes.uW(challenge), this.user, this.password));
						this.SendCommand(response);
						break;
					}
					case 2:
						this.SendCommand("AUTH NTLM " + this.v("NTLM", this.user, this.password, this.RR(), ""));
						// Unlike the CRAM-MD5 and GSSAPI cases, the text passed on here starts at
						// the space itself rather than after it.
						this.SendCommand(this.v("NTLM", this.user, this.password, this.RR(), AsciiBytes.eq(this.azy, this.azy.IndexOf(" ", StringComparison.Ordinal))));
						break;
					case 6:
					{
						string servicePrincipal = this.Fw();
						flag = (servicePrincipal == null || servicePrincipal.Length == 0);
						if (flag)
						{
							// Without a configured principal, one is formed as "SMTP/" followed by
							// RR().
							servicePrincipal = "SMTP/" + this.RR();
						}
						this.SendCommand("AUTH GSSAPI " + this.v("Kerberos", this.user, this.password, servicePrincipal, ""));
						this.SendCommand(this.O(AsciiBytes.eq(this.azy, this.azy.IndexOf(" ", StringComparison.Ordinal) + 1), this.user));
						break;
					}
					case 7:
					{
						XOAuth2Client oauth = new XOAuth2Client();
						oauth.L(1);
						this.SendCommand("AUTH XOAUTH2 " + oauth.D(this.user, this.password, this.authorizationIdentity));
						// A "334 " reply here carries an encoded error instead of success. An
						// empty line is sent to end the exchange, then code 161 is thrown with the
						// decoded text.
						flag = this.azy.StartsWith("334 ", StringComparison.Ordinal);
						if (flag)
						{
							string error = AsciiBytes.eq(this.azy, 4);
							error = error.Trim();
							error = AsciiBytes.uR(AsciiBytes.n(error));
							this.SendRaw("\r\n");
							throw new CodecException(161, "SMTP protocol error.  Invalid SASL XOAUTH2 credentials. " + error + ".");
						}
						break;
					}
					case 4:
					{
						PlainAuthClient plain = new PlainAuthClient();
						plain.L(1);
						this.SendCommand("AUTH PLAIN " + plain.D(this.user, this.password, this.authorizationIdentity));
						break;
					}
					}
				}
				catch (CodecException ex)
				{
					this.Disconnect();
					throw ex;
				}
			}
		}

		/// <summary>
		/// Errors from QUIT and from closing are ignored, so Disconnect never throws. It does
		/// nothing when RE() is false.
		/// </summary>
		private void Disconnect()
		{
			bool flag = this.RE();
			if (flag)
			{
				try
				{
					this.OnStatus(2, "Forcing disconnection from SMTP server.");
					this.SendCommand("QUIT");
				}
				catch (Exception)
				{
				}
				try
				{
					this.As(false);
				}
				catch (Exception)
				{
				}
			}
		}

		internal override void BeginAction()
		{
			base.BeginAction();
		}

		public virtual bool IsIdle()
		{
			bool result = this.currentAction == 0;
			return result;
		}

		/// <summary>
		/// Action 0 calls As() without taking the busy guard. Any other action throws code 166 if
		/// one is already active. A connection opened only for this action is closed afterwards,
		/// while action 1 and already-open connections are left open. currentAction always returns
		/// to 0, even when an error is rethrown.
		/// </summary>
		protected internal void RunAction(int action)
		{
			bool flag = action == 0;
			if (flag)
			{
				this.As();
			}
			else
			{
				object obj = this.asy;
				lock (obj)
				{
					flag = (this.currentAction != 0);
					if (flag)
					{
						throw new CodecException(166, "Busy performing current action.");
					}
					this.BeginAction();
					this.currentAction = action;
				}
				// This is computed before the action runs, so a connection that the action itself
				// opens does not count as already connected.
				bool wasConnected = this.RE() || action == 1;
				try
				{
					switch (action)
					{
					case 1:
						this.Connect();
						break;
					case 2:
						this.Disconnect();
						break;
					case 3:
					case 7:
					case 8:
					case 9:
						flag = (this.output == null);
						if (flag)
						{
							this.Connect();
						}
						this.SendMail(action);
						break;
					case 4:
						this.ClearMessage();
						break;
					case 5:
						this.Connect();
						this.Expand();
						break;
					case 6:
						this.Connect();
						this.Verify();
						break;
					case 10:
						this.Connect();
						flag = (this.command.Length > 0);
						if (flag)
						{
							this.SendCommand(this.command);
						}
						break;
					}
				}
				finally
				{
					// Errors recorded in S are rethrown after cleanup. Code 201 also triggers
					// As(false) first.
					CodecException error = ((ByteConstants)this).S;
					flag = !wasConnected;
					if (flag)
					{
						this.Disconnect();
					}
					object lockObject = this.asy;
					lock (lockObject)
					{
						try
						{
							flag = (error != null);
							if (flag)
							{
								flag = (error.R() == 201);
								if (flag)
								{
									this.As(false);
								}
								throw error;
							}
						}
						finally
						{
							this.currentAction = 0;
						}
					}
					((ByteConstants)this).k();
				}
			}
		}

		public virtual int GetState()
		{
			int result = this.currentAction;
			return result;
		}

		public LinkEntry GetRecipient(int index)
		{
			this.EnsureRecipient(index);
			LinkEntry result = (LinkEntry)this.recipients.R(index);
			return result;
		}

		/// <summary>
		/// Throws code 202 when the index is outside the list, and fills an empty slot with a blank
		/// entry so callers never receive null.
		/// </summary>
		internal void EnsureRecipient(int index)
		{
			bool flag = index >= 0 && index < this.recipients.u();
			if (!flag)
			{
				throw new CodecException(202, "Invalid MessageRecipientIndex");
			}
			flag = (this.recipients.R(index) == null);
			if (flag)
			{
				this.recipients.O(new LinkEntry(), index);
			}
		}

		public void SetUsername(string value)
		{
			this.user = ((value != null) ? value : "");
		}

		public void SetPassword(string value)
		{
			this.password = ((value != null) ? value : "");
		}

		public void SetServerName(string value)
		{
			this.VS(value);
		}

		public void SetPort(int value)
		{
			this.VU(value);
		}

		public void SetFrom(string value)
		{
			this.from = ((value != null) ? value : "");
		}

		/// <summary>
		/// SetTo, SetCc and SetBcc call ReplaceLinks with the values 0, 1 and 2 on one shared list.
		/// That list is what SendEnvelope scans and what GetTo and GetCc read back.
		/// </summary>
		public void SetTo(string value)
		{
			LinkHeaderParser.ReplaceLinks(this.recipients, (value != null) ? value : "", 0);
		}

		public string GetTo()
		{
			string text = LinkHeaderParser.JoinLinkValues(this.recipients, 0);
			return text;
		}

		public void SetCc(string value)
		{
			LinkHeaderParser.ReplaceLinks(this.recipients, (value != null) ? value : "", 1);
		}

		public string GetCc()
		{
			string text = LinkHeaderParser.JoinLinkValues(this.recipients, 1);
			return text;
		}

		public void SetBcc(string value)
		{
			LinkHeaderParser.ReplaceLinks(this.recipients, (value != null) ? value : "", 2);
		}

		public string GetReturnPath()
		{
			string text = this.returnPath;
			return text;
		}

		public void SetReturnPath(string value)
		{
			this.returnPath = AsciiBytes.B(value);
		}

		public void SetReplyTo(string value)
		{
			this.replyTo = ((value != null) ? value : "");
		}

		public void SetSubject(string value)
		{
			this.subject = ((value != null) ? value : "");
		}

		/// <summary>
		/// GetBody and SetBody work on otherHeaders, the extra header text that BuildHeaders
		/// appends. The message text itself is handled by GetBodyString and SetBodyString.
		/// </summary>
		public virtual string GetBody()
		{
			string text = this.otherHeaders;
			return text;
		}

		public void SetBody(string value)
		{
			this.SetBodyText(value);
		}

		protected internal string GetBodyText()
		{
			string text = this.otherHeaders;
			return text;
		}

		protected internal void SetBodyText(string value)
		{
			this.otherHeaders = MailTransport.X(value);
		}

		/// <summary>
		/// The bytes for messageText are encoded on first use and cached. An encoding failure
		/// caches the empty constant instead, so the body is sent empty rather than failing.
		/// </summary>
		public byte[] GetBodyBytes()
		{
			bool flag = this.messageBytes == null;
			if (flag)
			{
				try
				{
					this.messageBytes = CharsetSettings.k(this.messageText);
				}
				catch (CodecException)
				{
					this.messageBytes = ByteConstants.M;
				}
			}
			return this.messageBytes;
		}

		/// <summary>
		/// Decodes the cached bytes with the configured charset and falls back to AsciiBytes.uR if
		/// that throws. Before the first encoding, messageText is returned as it is.
		/// </summary>
		public virtual string GetBodyString()
		{
			string result;
			bool flag = this.messageBytes != null;
			if (flag)
			{
				try
				{
					result = AsciiBytes.ev(this.messageBytes, CharsetSettings.C());
				}
				catch (CodecException)
				{
					result = AsciiBytes.uR(this.messageBytes);
				}
			}
			else
			{
				result = this.messageText;
			}
			return result;
		}

		/// <summary>
		/// Clearing messageBytes makes the next GetBodyBytes call encode the new text.
		/// </summary>
		public virtual void SetBodyString(string value)
		{
			this.messageText = ((value != null) ? value : "");
			this.messageBytes = null;
		}

		public string GetHost()
		{
			string text = this.hostName;
			return text;
		}

		public void SetHostName(string value)
		{
			this.hostName = ((value != null) ? value : "");
		}

		public bool GetAllowEmptyTo()
		{
			bool result = this.allowEmptyTo;
			return result;
		}

		public void SetAllowEmptyTo(bool value)
		{
			this.allowEmptyTo = value;
		}

		public int GetTimeout()
		{
			int result = this.maxHeaderLength;
			return result;
		}

		/// <summary>
		/// Negative values are stored as 0.
		/// </summary>
		public void SetTimeout(int value)
		{
			this.maxHeaderLength = ((value > 0) ? value : 0);
		}

		/// <summary>
		/// Any previous output is closed before the file output replaces it. An IOException becomes
		/// code 303.
		/// </summary>
		private void OpenQueueFile(string path)
		{
			try
			{
				object obj = this.asy;
				lock (obj)
				{
					this.CloseOutput();
					this.output = new CountingStream(new FileStreamSink(path));
				}
			}
			catch (IOException ex)
			{
				throw new CodecException(303, ex.Message);
			}
		}

		/// <summary>
		/// Close errors are ignored, and output is always reset to null, which puts later sends
		/// back in live server mode.
		/// </summary>
		private void CloseOutput()
		{
			object obj = this.asy;
			lock (obj)
			{
				bool flag = this.output != null;
				if (flag)
				{
					try
					{
						this.output.Tm();
					}
					catch (IOException)
					{
					}
					finally
					{
						this.output = null;
					}
				}
			}
		}

		public void SetPriority(int value)
		{
			this.priority = value;
		}

		public void SetSensitivity(int value)
		{
			this.sensitivity = value;
		}

		public void SetReturnReceiptTo(string value)
		{
			this.returnReceiptTo = AsciiBytes.B(value);
		}

		public void SetImportance(int value)
		{
			this.importance = value;
		}

		/// <summary>
		/// The generated id is returned only when messageId is "*" and an id has been generated.
		/// Otherwise messageId is returned, which may be "*".
		/// </summary>
		public string GetMessageId()
		{
			bool flag = !this.messageId.Equals("*") || this.generatedMessageId.Length <= 0;
			string result;
			if (flag)
			{
				result = this.messageId;
			}
			else
			{
				result = this.generatedMessageId;
			}
			return result;
		}

		public void SetDispositionNotificationTo(string value)
		{
			this.dispositionNotificationTo = AsciiBytes.B(value);
		}

		public override void OnDebugOutput(string source, int level, string message, string extra)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.Ao(source, level, message);
			}
		}

		/// <summary>
		/// A non-zero code is reported through Aj with code 162 and does not throw from here.
		/// </summary>
		public override void OnConnected(int code, string description)
		{
			bool flag = code == 0;
			if (flag)
			{
				this.OnStatus(2, "Connected.");
			}
			else
			{
				this.Aj(new CodecException(162, "Error communicating with server."));
			}
		}

		public override void OnDisconnected(int code, string description)
		{
			bool flag = code == 0;
			if (flag)
			{
				this.OnStatus(2, "Disconnected.");
			}
			else
			{
				this.Aj(new CodecException(162, "Error communicating with server."));
			}
		}

		public override void OnBeginData(int direction)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.Vm(direction);
			}
		}

		/// <summary>
		/// The raw bytes are kept for the TransferText option before the event is raised.
		/// </summary>
		public override void OnData(int channel, long bytesTransferred, byte[] text)
		{
			this.transferBytes = text;
			bool flag = this.events != null;
			if (flag)
			{
				this.events.Am(channel, bytesTransferred, this.baf[channel].t(bytesTransferred));
			}
		}

		public override void OnEndData(int direction)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.Vs(direction);
			}
		}

		public override void OnResponse(int code, string message)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.Aw(code, message);
			}
		}

		public override void OnStatus(int direction, string message)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.Ab(direction, message);
			}
		}

		public virtual void OnServerReply(string reply)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.Vo(reply);
			}
		}

		/// <summary>
		/// currentAction is 0 when idle and otherwise holds the running RunAction code. It is read
		/// and set under the asy lock.
		/// </summary>
		private int currentAction = 0;

		private int maxHeaderLength = 72;

		private bool useEhlo = true;

		private bool stopOnToErrors = true;

		private bool stopOnCcErrors = true;

		private bool stopOnBccErrors = false;

		private string from = "";

		private string replyTo = "";

		private string subject = "";

		private string otherHeaders = "";

		private string messageText = "";

		private string hostName = "";

		private string command = "";

		private string user = "";

		private string password = "";

		private string returnPath = "";

		/// <summary>
		/// output is null for live sending. When it is non-null, it receives every command and the
		/// message data, as in queue and capture modes.
		/// </summary>
		private ContentType output = null;

		private bool keepQueue = false;

		/// <summary>
		/// captureOnly is set by each QueueMessage call. While it is true, SendLine writes nothing
		/// to a non-null target.
		/// </summary>
		private bool captureOnly = false;

		/// <summary>
		/// messageBytes is null when the cached bytes must be rebuilt from messageText.
		/// </summary>
		private byte[] messageBytes = ByteConstants.M;

		private string returnReceiptTo = "";

		private string dispositionNotificationTo = "";

		private int priority = 0;

		private int importance = 0;

		private int sensitivity = 0;

		private ISmtpEvents events = null;

		/// <summary>
		/// date is "*" to generate a Date header when sending. Any other non-empty value is used as
		/// written, and an empty value leaves the header out.
		/// </summary>
		private string date = "*";

		private string generatedDate = "";

		private string messageId = "*";

		private string generatedMessageId = "";

		private bool allowEmptyTo = false;

		private LinkCollection recipients = new LinkCollection();

		private LinkCollection parsedHeaders = new LinkCollection();

		private string headers = "";

		private bool foldHeaders = true;

		private bool sendReset = true;

		private string authorizationIdentity = "";

		private string messageIdAlgorithm = "SHA1";

		protected internal byte[] transferBytes = ByteConstants.M;

		protected internal static byte[] ServiceReadyBytes = AsciiBytes.up("220");

		protected internal static byte[] OkBytes = AsciiBytes.up("250");

		protected internal static byte[] EmptyBytes = AsciiBytes.up("");
	}
}
