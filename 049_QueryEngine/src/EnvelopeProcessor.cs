/*
 * Wraps a CmsProcessor as Core and splits option queries between it and the base class.
 */
namespace QueryEngine
{
	internal sealed class EnvelopeProcessor : LengthDecoder
	{
		public EnvelopeProcessor(object listener, object owner) : base(listener, owner)
		{
			Core = new CmsProcessor(listener, owner);
		}

        public void SetDigestAlgorithm(string value)
        {
            Core.SetDigestAlgorithm(value);
        }

        protected internal override string GetHeaderValue(OptionQuery query)
        {
            string result;
            // Writes of UseCryptoAPI or UseInternalSecurityAPI go to both Core and the base class,
            // returning the base result; reads of those two and the other security options listed
            // below go to Core alone, and everything else goes only to the base class.
            bool flag = query.g() || (!query.u("UseCryptoAPI") && !query.u("UseInternalSecurityAPI"));
            if (!flag)
            {
                this.Core.ProcessOption(query);
                result = base.GetHeaderValue(query);
            }
            else
            {
                flag = !query.u("UseCryptoAPI") && !query.u("UseInternalSecurityAPI") && !query.u("UsePSS") && !query.u("UseOAEP") && !query.u("RequirePSS") && !query.u("RequireOAEP") && !query.u("OAEPRSAHashAlgorithm") && !query.u("OAEPMGF1HashAlgorithm") && !query.u("OAEPParams") && !query.u("NormalizeMIC");
                if (!flag)
                {
                    result = this.Core.ProcessOption(query);
                }
                else
                {
                    result = base.GetHeaderValue(query);
                }
            }
            return result;
        }

        internal CmsProcessor Core;
	}
}
