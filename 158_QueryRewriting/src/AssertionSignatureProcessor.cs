/*
 * Adjusts how XML signature references are matched for assertions and can supply the verifying
 * certificate from an attached assertion client. It hooks the SignatureInfo step of the base
 * verification: after a signature is parsed, it rewrites each reference's XPath and, when
 * possible, replaces the signer certificate before digests and the signature value are checked.
 */
using System;
using System.Linq;

namespace QueryRewriting
{
    internal sealed class AssertionSignatureProcessor : QueryRewriting.SignatureProcessor
    {
        public AssertionSignatureProcessor(object owner, object settings, int mode) : base(owner, settings)
        {
            referenceMode = mode;
        }
        public void SetAssertionSource(QueryRewriting.SamlAssertionClient source)
        {
            assertionSource = source;
        }
        public override void RaiseSignatureInfo(string signatureId, bool hasKey)
        {
            int index = 0;
            while (index < GetInputFile().Count)
            {
                QueryRewriting.SignatureReference reference = (QueryRewriting.SignatureReference)GetInputFile()[index];
                bool skip = !(referenceMode == 0);
                if (!skip)
                {
                    reference.SetXPath("@AssertionID=" + QueryRewriting.StringHelper.Mid(reference.GetId(), 1));
                }
                else
                {
                    skip = !(referenceMode == 1);
                    if (!skip)
                    {
                        reference.SetXPath("@ID=" + QueryRewriting.StringHelper.Mid(reference.GetId(), 1));
                    }
                }
                index++;
            }
            bool hasResult = assertionSource != null && assertionSource.GetSignedXmlResult() != null;
            if (hasResult)
            {
                SetSignerCert(assertionSource.GetSignedXmlResult());
            }
        }
        internal int referenceMode;
        internal QueryRewriting.SamlAssertionClient assertionSource;
    }
}
