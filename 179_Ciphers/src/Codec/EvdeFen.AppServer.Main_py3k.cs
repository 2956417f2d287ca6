/*
 * Holds a name and a value that can be compared with a plain string, turned into text and copied.
 * Equality against a string matches either the name alone or, when the string has a colon at a
 * position above zero, a combined form built from the value, a decoded piece and the text. The
 * static constructor registers a resource resolver before first use of the type.
 */
using System;
using MelmeTro;
using MelmeTro.core.j2cs;
namespace Codec
{
    internal sealed class NameValuePair : AbstractRecord
    {
        private string name;
        private string value;
        /// <summary>
        /// Takes both fields from decoded resource strings.
        /// </summary>
        public NameValuePair()
            : this(StringResolver.Decode(3, typeof(WinFormsServiceAdapter), 2007796683, null), StringResolver.Decode(1, typeof(ScaleFactor), 2007796681, null))
        {
        }
        public NameValuePair(string name, string value)
            : base()
        {
            this.name = name;
            this.value = value;
        }
        public string GetName()
        {
            return name;
        }
        public string GetValue()
        {
            return value;
        }
        public override bool Equals(object obj)
        {
            if (!(obj is string))
            {
                return base.Equals(obj);
            }
            string text = (string)obj;
            // For example, "a:b" gives position 1 and takes the combined comparison, while "ab" is
            // compared with name directly.
            if (ExtendedMainForm.IndexOfChar<string>(text, ':', 881, 850) <= 0)
            {
                return text.Equals(name);
            }
            // Both sides begin with value and a decoded piece; the left ends with the given text,
            // the right with name.
            return EqualityChecker.AreEqual<string, string>(
                CodecProcessor.ConcatText<string, string, string>(value, ErrorFormatter.DecodeText(9, 1143085560, null, 1), text, 91, 101),
                CodecProcessor.ConcatText<string, string, string>(value, ErrorFormatter.DecodeText(10, 1143085563, null, 2), name, 484, 474),
                552, 592);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override string ToString()
        {
            MelmeTro.core.j2cs.ByteBuffer buffer = new MelmeTro.core.j2cs.ByteBuffer();
            buffer.Append(AssemblyLoader.DecodeString(127056422, 8, null));
            // The value part is written only when value differs from the decoded comparison
            // string.
            if (!EqualityChecker.AreEqual<string, string>(value, AssemblyLoader.DecodeString(127056430, 0, null), 154, 226))
            {
                buffer.Append(StreamWriter.JoinStrings<string, string>(ErrorFormatter.DecodeText(15, 1143085566, null, 7), value, 339, 305));
            }
            buffer.Append(CodecProcessor.ConcatText<string, string, string>(NumberHelper.DecodeText(3, 2, 1108398018), name, MelmeTro.core.ConfigSetting.Ⴅ(6, 233230693, typeof(IChecksum)), 846, 880));
            return buffer.ToString();
        }
        public override object Clone()
        {
            // A shallow copy, so the copy shares the same string references.
            return MemberwiseClone();
        }
        static NameValuePair()
        {
            PacketCodec.RegisterResourceResolver();
        }
        internal static long ParseLong<T0>(T0 text, System.Globalization.NumberStyles styles, int e, short h) where T0 : class
        {
            // Casts text to string, so a non-string argument throws InvalidCastException; bad or
            // overflowing numbers throw from long.Parse.
            return long.Parse((string)(object)text, styles);
        }
    }
}
