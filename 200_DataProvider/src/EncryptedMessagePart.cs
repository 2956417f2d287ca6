/*
 * Exposes a session whose cryptographic options live in a SmimeProcessor2 built from the same
 * owner and context. Option lookups for the listed crypto keys go to that processor, and every
 * other key goes to the base session.
 */
using DataProvider;

namespace DataProvider
{
	internal sealed class EncryptedMessagePart : ImapSession
	{
		internal SmimeProcessor2 Options;

		public EncryptedMessagePart(object owner,object context):base(owner,context)
		{
			Options=new SmimeProcessor2(owner,context);
			}

		public void SetMessageBuffer(string value)
		{
			Options.SetHashAlgorithm(value);
			}

		protected internal override string GetSessionOption(ConfigEntry entry)
		{
			string result;
			// A non-bare UseCryptoAPI or UseInternalSecurityAPI entry reaches both the processor
			// and the base session, and only the base result is returned.
			if (!entry.IsBareKey() && (entry.KeyIs("UseCryptoAPI") || entry.KeyIs("UseInternalSecurityAPI")))
			{
				Options.GetSettingValue(entry);
				result=base.GetSessionOption(entry);
			}
			else if (entry.KeyIs("UseCryptoAPI")||entry.KeyIs("UseInternalSecurityAPI")||entry.KeyIs("UsePSS")||entry.KeyIs("UseOAEP")||entry.KeyIs("RequirePSS")||entry.KeyIs("RequireOAEP")||entry.KeyIs("OAEPRSAHashAlgorithm")||entry.KeyIs("OAEPMGF1HashAlgorithm")||entry.KeyIs("OAEPParams")||entry.KeyIs("NormalizeMIC"))
			{
				result=Options.GetSettingValue(entry);
			}
			else
			{
				result=base.GetSessionOption(entry);
			}
			return result;
			}
		}
	}
