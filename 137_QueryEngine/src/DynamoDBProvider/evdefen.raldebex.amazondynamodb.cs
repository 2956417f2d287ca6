/*
 * Defines a sealed subclass that hands its two strings, in order, to the JDI base constructor.
 */
using System.Runtime.Serialization.Json;
using System.Web;
using System.IO.Compression;

namespace DynamoDBProvider {
    internal sealed class TwoValueItem : JDI {
        public TwoValueItem(string first, string second) : base(first, second) {
        }
    }
}
