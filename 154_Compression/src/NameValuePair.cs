/*
 * Holds one mutable name and value, both empty by default. Clone is a memberwise copy, and because
 * strings are immutable the copy changes independently.
 */
using System.Runtime.CompilerServices;

namespace Compression
{
    internal sealed class NameValuePair : AmqpEndpoint
    {
        internal string Name;
        internal string Value;

        public NameValuePair()
            : this("", "")
        {
        }

        public NameValuePair(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
