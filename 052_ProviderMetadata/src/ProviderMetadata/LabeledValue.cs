using System.Data.Common;
using System.Drawing.Design;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Net.Security;

namespace ProviderMetadata {
/// <summary>
/// Sealed subtype of ConnectorException that adds no fields or behavior of its own.
/// </summary>
internal sealed class LabeledValue : ConnectorException {
    /// <summary>
    /// Passes code and message unchanged to the base constructor, with no checks here.
    /// </summary>
    public LabeledValue(string code, string message) : base(code, message) {
    }
}
}
