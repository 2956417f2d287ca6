/*
 * Holds one multi-factor phrase: LoadFrom fills the id and the optional label from a reader, the
 * getters return them, and Reset calls M on all four buffers and always returns 0.
 */
namespace App.Pairs
{
    /// <summary>
    /// Represents a multi-factor authentication phrase.
    /// </summary>
    internal sealed class MfaPhraseOptions : OfxElement
    {
        private TextBuffer source = new TextBuffer();
        private TextBuffer phraseId = new TextBuffer();
        private TextBuffer phraseLabel = new TextBuffer();
        private TextBuffer phraseText = new TextBuffer();
        /// <summary>
        /// Static, so all instances share one array, and each constructor call writes the same four
        /// answer-type strings into it again.
        /// </summary>
        private static string[] answerTypes = new string[4];

        public MfaPhraseOptions()
        {
            int index = 0;
            answerTypes[index++] = "ALPHAONLY";
            answerTypes[index++] = "NUMERICONLY";
            answerTypes[index++] = "ALPHAORNUMERIC";
            answerTypes[index++] = "ALPHAANDNUMERIC";
            source.M();
            phraseId.M();
            phraseLabel.M();
            phraseText.M();
        }

        /// <summary>
        /// Only source, phraseId and phraseLabel are filled here; phraseText keeps whatever the
        /// constructor or Reset left in it.
        /// </summary>
        public void LoadFrom(OfxReader reader)
        {
            source.i(reader.R());
            WriteElement(reader, "MFAPHRASEID", phraseId);
            WriteOptionalElement(reader, "MFAPHRASELABEL", phraseLabel, false);
        }

        public int Reset()
        {
            source.M();
            phraseId.M();
            phraseLabel.M();
            phraseText.M();
            int result = 0;
            return result;
        }

        public string GetPhraseId()
        {
            string result;
            result = phraseId.R();
            return result;
        }

        public string GetPhraseLabel()
        {
            string result;
            result = phraseLabel.R();
            return result;
        }
    }
}
