/*
 * A message builder that keeps signing-related options in a SmimeProcessor2. Its setters forward
 * to that processor, GetPaddingMode routes configuration entries to the processor, a local flag or
 * the base builder, and CanSend reports the UseTempFile flag.
 */
using DataProvider;

namespace DataProvider
{
	internal sealed class SignedMessagePart : MimeMessageBuilder
	{
		internal SmimeProcessor2 Options;
		private string encodedText="";
		private bool useTempFile=false;

		public SignedMessagePart(object owner,object context):base(owner,context)
		{
			Options=new SmimeProcessor2(owner,context);
			}

		protected internal override bool CanSend()
		{
			bool result=useTempFile;
			return result;
			}

		/// <summary>
		/// Each setter calls a processor setter whose name differs from its own, and that processor
		/// call decides which option changes.
		/// </summary>
		public void SetEnabled(bool value)
		{
			Options.SetIncludeCertificates(value);
			}

		public void SetText(string value)
		{
			Options.SetCipherAlgorithm(value);
			}

		public void SetIdentifier(string value)
		{
			Options.SetHashAlgorithm(value);
			}

		public void SetInclusion(bool value)
		{
			Options.SetUseBase64(value);
			}

		public override string GetEncodedMessage()
		{
			string result=encodedText.Length>0?this.bq()+encodedText:base.GetEncodedMessage();
			return result;
			}

		protected internal override string GetPaddingMode(ConfigEntry entry)
		{
			string result;
			// For a non-bare UseCryptoAPI or UseInternalSecurityAPI entry, both the processor and
			// the base builder see it, and the base result is returned.
			if (!entry.IsBareKey() && (entry.KeyIs("UseCryptoAPI") || entry.KeyIs("UseInternalSecurityAPI")))
			{
				Options.GetSettingValue(entry);
				result=base.GetPaddingMode(entry);
			}
			else if (entry.KeyIs("UseCryptoAPI")||entry.KeyIs("UseInternalSecurityAPI")||entry.KeyIs("UsePSS")||entry.KeyIs("UseOAEP")||entry.KeyIs("RequirePSS")||entry.KeyIs("RequireOAEP")||entry.KeyIs("SMIMECapabilities")||entry.KeyIs("OAEPRSAHashAlgorithm")||entry.KeyIs("OAEPMGF1HashAlgorithm")||entry.KeyIs("OAEPParams"))
			{
				result=Options.GetSettingValue(entry);
			}
			else if (entry.KeyIs("UseTempFile"))
			{
				// With a value, the flag is stored and an empty string is returned; a bare key
				// reads the flag back as "True" or "False".
				if (!entry.IsBareKey())
				{
					useTempFile=entry.GetBoolean();
					result="";
				}
				else
				{
					result=string.Concat(useTempFile);
				}
			}
			else
			{
				result=base.GetPaddingMode(entry);
			}
			return result;
			}
		}
	}
