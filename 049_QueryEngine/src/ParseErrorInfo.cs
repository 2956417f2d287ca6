/*
 * Carries the position and context of a parse error (index, length, text, source, operator and
 * suffix) alongside the SinkException code and message.
 */
namespace QueryEngine
{
    using System;

    [Serializable]
    internal class ParseErrorInfo : SinkException
    {
        private string text;
        private string source;
        private string operatorName;
        private string suffix;
        private int index;
        private int length;

        /// <summary>
        /// Both constructors set the same defaults: empty strings, an operator name of EQUALS, and
        /// -1 for index and length.
        /// </summary>
        public ParseErrorInfo(string message) : base("", message)
        {
            this.text = "";
            this.source = "";
            this.operatorName = "EQUALS";
            this.suffix = "";
            this.index = -1;
            this.length = -1;
        }

        public ParseErrorInfo(string code, string message) : base(code, message)
        {
            this.text = "";
            this.source = "";
            this.operatorName = "EQUALS";
            this.suffix = "";
            this.index = -1;
            this.length = -1;
        }

        public void SetIndex(int value)
        {
            this.index = value;
        }

        /// <summary>
        /// Returns the stored index; CopyFrom uses it to read another error's index.
        /// </summary>
        public int GetFullMessage() => 
            this.index;

        public void SetLength(int value)
        {
            this.length = value;
        }

        public int GetLength() => 
            this.length;

        public void SetText(string value)
        {
            this.text = value;
        }

        public string GetText() => 
            this.text;

        public void SetSource(string value)
        {
            this.source = value;
        }

        public string GetSource() => 
            this.source;

        public void SetOperator(string value)
        {
            this.operatorName = value;
        }

        public string GetOperator() => 
            this.operatorName;

        public string GetSuffix() => 
            this.suffix;

        /// <summary>
        /// Copies every location and context field from another error, while this error's code and
        /// message stay as they are; suffix has no setter, so after construction only this copy
        /// changes it.
        /// </summary>
        public void CopyFrom(ParseErrorInfo other)
        {
            this.index = other.GetFullMessage();
            this.length = other.GetLength();
            this.text = other.GetText();
            this.source = other.GetSource();
            this.operatorName = other.GetOperator();
            this.suffix = other.GetSuffix();
        }
    }
}
