/*
 * Runs an EdiComponent registered as "AS4Server" that keeps server response options as settings:
 * print writer use, response file, response string, headers and body, request file and two flags.
 * When its owner is a ServerEventListener, it passes log lines, certificate store settings, entry
 * and parsed-part events to it. Unknown keys fall through to base.HandleSetting, and
 * ResetReceiveState also clears the pull message id and timestamp.
 */
namespace DataProvider
{
	/// <summary>
	/// AS4 server component that passes its events on to a server listener.
	/// </summary>
	internal sealed class As4ServerConfiguration : EdiComponent
	{
		/// <summary>
		/// Boolean settings read back as "True" or "False", the text of C# bool.ToString, because
		/// each bare read concatenates the value to an empty string.
		/// </summary>
		private bool usePrintWriter = true;
		private string responseToFile = "";
		private bool responseToString = false;
		private string responseHeaders = "";
		private string responseBody = "";
		private string requestFile = "";
		private bool updateOriginalSoapMessage = false;
		private bool useResponseEnd = false;
		private ServerEventListener listener = null;


		public As4ServerConfiguration(object owner, object context) : base("AS4Server", owner, context)
		{
			if (owner is ServerEventListener)
				listener = (ServerEventListener) owner;
		}

		protected internal override string HandleSetting(ConfigEntry entry)
		{
			string s = "";

			if (entry.KeyIs("UsePrintWriter"))
			{
				if (entry.IsBareKey())
					s = "" + usePrintWriter;
				else
					usePrintWriter = entry.GetBoolean();
			}
			else if (entry.KeyIs("responseToFile"))
			{
				if (entry.IsBareKey())
					s = responseToFile != null ? responseToFile : "";
				else
					responseToFile = entry.GetRawValue();
			}
			else if (entry.KeyIs("responseToString"))
			{
				if (entry.IsBareKey())
				{
					s = "" + responseToString;
				}
				else
				{
					responseToString = entry.GetBoolean();
					// Turning responseToString on also calls SetContentTransferEncoding(2);
					// turning it off leaves the encoding as it was.
					if (responseToString)
						SetContentTransferEncoding(2);
				}
			}
			else if (entry.KeyIs("responseHeaders"))
			{
				if (entry.IsBareKey())
					s = responseHeaders != null ? responseHeaders : "";
				else
					responseHeaders = entry.GetRawValue();
			}
			else if (entry.KeyIs("responseBody"))
			{
				if (entry.IsBareKey())
					s = responseBody != null ? responseBody : "";
				else
					responseBody = entry.GetRawValue();
			}
			else if (entry.KeyIs("RequestFile"))
			{
				if (entry.IsBareKey())
				{
					s = requestFile != null ? requestFile : "";
				}
				else
				{
					requestFile = entry.GetRawValue();
				}
			}
			else if (entry.KeyIs("updateOriginalSoapMessage"))
			{
				if (entry.IsBareKey())
				{
					s = "" + updateOriginalSoapMessage;
				}
				else
				{
					updateOriginalSoapMessage = entry.GetBoolean();
				}
			}
			else if (entry.KeyIs("UseResponseEnd"))
			{
				if (entry.IsBareKey())
				{
					s = "" + useResponseEnd;
				}
				else
				{
					useResponseEnd = entry.GetBoolean();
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
			// Base state is reset first, then the pull message id and timestamp are set to empty
			// strings, a step the client component does not take.
			base.ResetReceiveState();

			PullMessageId = "";
			PullTimestamp = "";
		}

		public override void WriteLogLine(string n, string v)
		{
			base.WriteLogLine(n, v);
			// Base logging runs before the listener; the certificate store overrides call the
			// listener before the base.
			if (listener != null)
				listener.kD(n, v);
		}

		public override void ApplyEncryptionCertStores(string n, string v, string c, string p)
		{
			if (listener != null)
				listener.VO(n, v, c, p);
			base.ApplyEncryptionCertStores(n, v, c, p);
		}

		public override void ApplySigningCertStore(string n, string v, string c, byte[] p4)
		{
			if (listener != null)
				listener.VN(n, v, c, p4);
			base.ApplySigningCertStore(n, v, c, p4);
		}

		public override void NotifyEntry(int i, string r)
		{
			// No base call, so without a listener this entry event goes nowhere.
			if (listener != null)
				listener.kR(i, r);
		}

		public override void OnPartsParsed(string n, string[] v, string c,
				bool[] type)
		{
			if (listener != null)
				listener.Vi(n, v, c, type);
		}

		//=========================================================
		// Methods
		//=========================================================

		public void WriteOutput(string s)
		{
			// The output text is passed straight to SetExtraOptions, the same call the client uses
			// for response headers.
			SetExtraOptions(s);
		}
	}
}
