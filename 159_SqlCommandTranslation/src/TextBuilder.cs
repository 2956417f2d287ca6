/*
 * A chainable wrapper over StringBuilder in which every Append, Insert and Remove returns the same
 * instance. Byte arrays are decoded, and ToBytes encodes, with the encoding that EncodingHelper
 * reports as active, so a round trip keeps only the characters that encoding can represent.
 */
using System.Text;
using System.Reflection;
namespace SqlCommandTranslation {
    [System.Reflection.DefaultMember("Item")]
    internal class TextBuilder {
        private StringBuilder builder;
        public TextBuilder() {
            builder = new StringBuilder();
        }
        public virtual TextBuilder Append(byte b) {
            // A single byte is appended as its decimal digits, so 65 adds "65", not "A".
            builder.Append(b);
            TextBuilder _ =  this;
            return _;
        }
        public virtual TextBuilder Append(object b) {
            // A null argument throws NullReferenceException from the ToString call.
            TextBuilder _ =  Append(b.ToString());
            return _;
        }
        public virtual TextBuilder Append(TextBuilder b) {
            TextBuilder _ =  Append(b.ToString());
            return _;
        }
        public virtual TextBuilder Append(byte[] b) {
            TextBuilder _ =  Append(b, 0, b.Length);
            return _;
        }
        public virtual TextBuilder Append(byte[] b, int c, int d) {
            builder.Append(EncodingHelper.GetActiveEncoding().GetChars(b, c, d));
            TextBuilder _ =  this;
            return _;
        }
        public virtual TextBuilder Append(string b) {
            builder.Append(b);
            TextBuilder _ =  this;
            return _;
        }
        public virtual TextBuilder Append(char b) {
            builder.Append(b);
            TextBuilder _ =  this;
            return _;
        }
        public virtual TextBuilder Insert(int b, string c) {
            builder.Insert(b, c);
            TextBuilder _ =  this;
            return _;
        }
        public virtual TextBuilder Remove(int b, int c) {
            // The second argument is an end index, not a length: Remove(2, 5) deletes the three
            // characters at indexes 2, 3 and 4.
            builder.Remove(b, c - b);
            TextBuilder _ =  this;
            return _;
        }
        public virtual TextBuilder Append(char[] b, int c, int d) {
            // Here d is the number of chars to take, starting at index c.
            builder.Append(b, c, d);
            TextBuilder _ =  this;
            return _;
        }
        public virtual byte[] ToBytes() {
            byte[] _ =  EncodingHelper.GetDefaultBytes(this.ToString());
            return _;
        }
        public override string ToString() {
            string _ =  builder.ToString();
            return _;
        }
    }
}
