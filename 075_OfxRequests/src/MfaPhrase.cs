/*
 * Holds one MFA phrase from a response. ReadPhrase records the element tag, MFAPHRASEID through
 * ReadRequiredField and MFAPHRASELABEL through ReadField, the getters return stored values, and
 * ResetPhrase clears the four buffers.
 */
namespace OfxRequests
{
    /// <summary>
    /// Multi-factor authentication phrase read from a response.
    /// </summary>
    internal sealed class MfaPhrase : OfxElementBase
    {
        /// <summary>
        /// Static, so all instances share one array, and each constructor writes the same four
        /// phrase type names into it again.
        /// </summary>
        private static string[] phraseTypes = new string[4];

        private TextBuffer elementTag = new TextBuffer();
        private TextBuffer phraseId = new TextBuffer();
        private TextBuffer phraseLabel = new TextBuffer();
        private TextBuffer phraseValue = new TextBuffer();

        /// <summary>
        /// Constructor for the MfaPhrase class
        /// </summary>
        public MfaPhrase()
            : base()
        {
            int index = 0;
            phraseTypes[index++] = "ALPHAONLY";
            phraseTypes[index++] = "NUMERICONLY";
            phraseTypes[index++] = "ALPHAORNUMERIC";
            phraseTypes[index++] = "ALPHAANDNUMERIC";
            {
                // Leaves the four buffers in the same state that ResetPhrase produces.
                elementTag.o();
                phraseId.o();
                phraseLabel.o();
                phraseValue.o();
            }// Initialize
        }// constructor MfaPhrase

        public void ReadPhrase(OfxReader reader)
        {
            elementTag.N(reader.o());
            ReadRequiredField(reader, "MFAPHRASEID", phraseId);
            // The label is read with the flag false, unlike the ID, which must be present.
            ReadField(reader, "MFAPHRASELABEL", phraseLabel, false);
        }// Parse

        /// <summary>
        /// Always returns 0.
        /// </summary>
        public int ResetPhrase()
        {
            elementTag.o();
            phraseId.o();
            phraseLabel.o();
            phraseValue.o();
            int result = 0;
            return result;
        }// CleanupLocalStorage

        public string GetPhraseId()
        {
            string result = phraseId.v();
            return result;
        }// GetPhraseId

        public string GetPhraseValue()
        {
            string result = phraseValue.v();
            return result;
        }// GetPhraseValue
    }// class MfaPhrase
}
