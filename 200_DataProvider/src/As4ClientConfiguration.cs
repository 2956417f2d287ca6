/*
 * Runs an EdiComponent registered as "AS4Client" and, when its owner is a ClientEventListener,
 * passes log lines, certificate store settings and status, code, id, entry, pair, detail, count,
 * chunk and parsed-part events on to that owner. HandleSetting adds client keys on top of the base
 * settings. Setting ResponseFile loads a stored response: it reads header lines if none are set,
 * hands the headers to SetExtraOptions and makes the file the ResponseStream. It then reads,
 * parses and checks that response for receive errors, and unknown keys go to base.HandleSetting.
 */
using System;
using System.IO;

namespace DataProvider
{
	/// <summary>
	/// AS4 client component that passes its events on to a client listener.
	/// </summary>
	internal sealed class As4ClientConfiguration : EdiComponent
	{
		/// <summary>
		/// Set only by the constructor; it stays null when the owner is not a ClientEventListener,
		/// and then every override below does only its base work, if it has any.
		/// </summary>
		private ClientEventListener listener = null;

		/// <summary>
		/// File to which HTTP post data is to be sent.
		/// </summary>
		private string postToFile = null;

		/// <summary>
		/// Include HTTP headers or not.
		/// </summary>
		private bool includeHeaders = true;

		/// <summary>
		/// HTTP message headers.
		/// </summary>
		private string messageHeaders = null;

		/// <summary>
		/// File from which the response is read.
		/// </summary>
		private string responseFile = null;

		/// <summary>
		/// HTTP response headers.
		/// </summary>
		private string responseHeaders = null;


		public As4ClientConfiguration(object owner, object context) : base("AS4Client", owner, context)
		{
			if (owner is ClientEventListener)
				listener = (ClientEventListener) owner;
		}


		/// <summary>
		/// Creates the receipt signal and keeps it as the receipt XML.
		/// </summary>
		protected internal override StringPair CreateReceiptSignal(MarkupParser parser, ElementDefinition element, int start, int end)
		{
			// The base result is both stored in ReceiptXml and returned, so the two hold the same
			// pair.
			ReceiptXml = base.CreateReceiptSignal(parser, element, start, end);
			return ReceiptXml;
		}

		/// <summary>
		/// ResponseStream must be set first, as HandleSetting does just before calling this; the
		/// message is read, then parsed, and only then are receive errors for the pull message id
		/// raised.
		/// </summary>
		private void readResponseMessage()
		{
			this.ReadMessage();
			this.ParseMessage();
			ThrowReceiveErrors(this.GetPullMessageId());
		}


		//=========================================================
		// Settings
		//=========================================================

		/// <summary>
		/// Gets or sets a configuration setting.
		/// </summary>
		protected internal override string HandleSetting(ConfigEntry entry)
		{
			// Returned as is for every write; a bare PostToFile, ResponseHeaders or ResponseFile
			// read returns the field, which is null until it is set.
			string s = "";
			FileReadStream fr;
			string line;

			if (entry.KeyIs("AuthScheme"))
			{
				if (entry.IsBareKey())
					s = "" + mO();
				else
					pe(entry.GetInt());
			}
			else if (entry.KeyIs("User"))
			{
				if (entry.IsBareKey())
					s = SO() != null ? SO() : "";
				else
					Su(entry.GetRawValue());
			}
			else if (entry.KeyIs("Password"))
			{
				if (entry.IsBareKey())
					s = Si() != null ? Si() : "";
				else
					Sb(entry.GetRawValue());
			}
			else if (entry.KeyIs("PostToFile"))
			{
				if (entry.IsBareKey())
					s = postToFile;
				else
					postToFile = entry.GetRawValue();
			}
			else if (entry.KeyIs("IncludeHeaders"))
			{
				if (entry.IsBareKey())
					s = includeHeaders ? "True" : "False";
				else
					includeHeaders = entry.GetBoolean();
			}
			else if (entry.KeyIs("MessageHeaders") && entry.IsBareKey())
			{
				s = messageHeaders;
			}
			else if (entry.KeyIs("ResponseHeaders"))
			{
				if (entry.IsBareKey())
					s = responseHeaders;
				else
					responseHeaders = entry.GetRawValue();
			}
			else if (entry.KeyIs("ResponseFile"))
			{
				if (entry.IsBareKey())
				{
					s = responseFile;
				}
				else
				{
					fr = null;
					responseFile = entry.GetRawValue();

					try
					{
						fr = new FileReadStream(responseFile);

						// Without response headers, read them from the start of the file
						if (StringHelper.yC(responseHeaders))
						{
							responseHeaders = "";
							// ReadLine runs at least once before RemainingLength is checked, and
							// the loop stops at the first empty line; for ReadLine results "A: 1",
							// "B: 2", "" the headers become "A: 1\r\nB: 2\r\n".
							do
							{
								line = ReadLine(fr);
								if (line.Length > 0)
								{
									responseHeaders += line;
									responseHeaders += "\r\n";
								}
								else
								{
									break;
								}
							}
							while (fr.RemainingLength() > 0);
						}

						// The headers are applied and the stream assigned before
						// readResponseMessage reads from ResponseStream while fr is still open;
						// any failure in these steps is wrapped in ArchiveException.
						SetExtraOptions(responseHeaders);
						ResponseStream = fr;
						readResponseMessage();
					}
					catch (Exception e)
					{
						throw new ArchiveException(e);
					}
					finally
					{
						// The file is closed whether processing succeeded or not; an IOException
						// while closing is ignored so it cannot replace the error already being
						// thrown.
						if (fr != null)
						{
							try
							{
								fr.CloseStream();
							}
							catch (IOException)
							{
							}
						}
					}
				}
			}
			else
			{
				s = base.HandleSetting(entry);
			}

			return s;
		}


		protected internal override void ResetReceiveState()
		{
			base.ResetReceiveState();
		}


		protected internal override void CloseResources()
		{
			base.CloseResources();
		}

		/// <summary>
		/// Base logging runs before the listener, whereas the two certificate store overrides call
		/// the listener first and the base afterwards.
		/// </summary>
		public override void WriteLogLine(string n, string v)
		{
			base.WriteLogLine(n, v);
			if (listener != null)
				listener.MS(n, v);
		}

		public override void ApplyEncryptionCertStores(string n, string v, string c, string p)
		{
			if (listener != null)
				listener.VM(n, v, c, p);
			base.ApplyEncryptionCertStores(n, v, c, p);
		}

		public override void ApplySigningCertStore(string n, string v, string c, byte[] p4)
		{
			if (listener != null)
				listener.VJ(n, v, c, p4);
			base.ApplySigningCertStore(n, v, c, p4);
		}

		/// <summary>
		/// This and the following notification overrides call no base method, so without a listener
		/// the event goes nowhere.
		/// </summary>
		public override void NotifyStatus(int m, string u)
		{
			if (listener != null)
				listener.MZ(m, u);
		}

		public override void NotifyCode(int i, string r)
		{
			if (listener != null)
				listener.ku(i, r);
		}

		public override void NotifyId(int i)
		{
			if (listener != null)
				listener.bQD(i);
		}

		public override void NotifyEntry(int v, string s)
		{
			if (listener != null)
				listener.kb(v, s);
		}

		public override void NotifyPair(string e, string a)
		{
			if (listener != null)
				listener.ke(e, a);
		}

		public override void NotifyDetail(string t, string t2, string t3,
				string c, string m, bool b)
		{
			if (listener != null)
				listener.by(t, t2, t3, c, m, b);
		}

		public override void NotifyCount(int s)
		{
			if (listener != null)
				listener.bQR(s);
		}

		public override void NotifyChunk(int i, long l, int j, byte[] b)
		{
			if (listener != null)
				listener.Vj(i, l, j, b);
		}

		public override void OnPartsParsed(string n, string[] v, string c,
				bool[] type)
		{
			if (listener != null)
				listener.VL(n, v, c, type);
		}
	}
}
