/*
 * Writes all properties, or one named property, into a string buffer.
 */
using System.Security.Cryptography;

namespace DataProviderSettings {
    internal interface IPropertySink {
        void WriteProperties(StringBuffer buffer);
        void WriteProperty(StringBuffer buffer, string name);
    }
}
