/*
 * Decodes one recipient entry by dispatching on its tag to one of five holder types and re-encodes
 * it from whichever holder is set. Tag 48 maps to RecipientIdentifierInfo, 161 to
 * KeyAgreementInfo, 162 to PbeEnvelope, 163 to RecipientInfo and 164 to TaggedAlgorithmIdentifier,
 * each read and written under the same tag.
 */
namespace QueryRewriting
{
    internal sealed class RecipientInfoChoice
    {
        public RecipientIdentifierInfo KeyTransInfo = null;    
        public KeyAgreementInfo KeyAgreementInfo = null;    
        public PbeEnvelope PasswordInfo = null;    
        public RecipientInfo KeyEncryptedInfo = null;    
        public TaggedAlgorithmIdentifier PreSharedInfo = null;    
    
        public void ReadRecipientInfoChoice(AsnParser d)
        {
            // With no child left, nothing is read and every holder stays null.
            if (!d.HasMoreChildren())
                return;

            int tag = d.PeekTag();

            if (tag == 48)
            {
                KeyTransInfo = new RecipientIdentifierInfo();
                KeyTransInfo.ReadRecipientIdentifierInfo(d);
            }
            else if (tag == 161)
            {
                KeyAgreementInfo = new KeyAgreementInfo();
                KeyAgreementInfo.ReadKeyAgreementInfo(d, 161);
            }
            else if (tag == 162)
            {
                PasswordInfo = new PbeEnvelope();
                PasswordInfo.ReadPbeEnvelope(d, 162);
            }
            else if (tag == 163)
            {
                KeyEncryptedInfo = new RecipientInfo();
                KeyEncryptedInfo.ReadRecipientInfo(d, 163);
            }
            else if (tag == 164)
            {
                PreSharedInfo = new TaggedAlgorithmIdentifier();
                PreSharedInfo.ReadTaggedAlgorithmIdentifier(d, 164);
            }
        }
        
        /// <summary>
        /// Holders are checked in tag order and only the first non-null one is written; if all are
        /// null, nothing is emitted.
        /// </summary>
        public void WriteRecipientInfoChoice(AsnBuilder e)
        {
            if (KeyTransInfo != null)
                KeyTransInfo.WriteRecipientIdentifierInfo(e);
            else if (KeyAgreementInfo != null)
                KeyAgreementInfo.WriteKeyAgreementInfo(e, 161);
            else if (PasswordInfo != null)
                PasswordInfo.WritePbeEnvelope(e, 162);
            else if (KeyEncryptedInfo != null)
                KeyEncryptedInfo.WriteRecipientInfo(e, 163);
            else if (PreSharedInfo != null)
                PreSharedInfo.WriteTaggedAlgorithmIdentifier(e, 164);
        }        
    }
}
