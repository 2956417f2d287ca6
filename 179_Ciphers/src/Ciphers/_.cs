/*
 * Builds the shared HTTP text and byte constants once, in the HttpConstants static constructor,
 * alongside a small helper class. Both static constructors call
 * ResourceProvider.RegisterResourceResolver first, so it runs before any other static member of
 * either class is touched. Text values come from decoding helpers in other classes, while the byte
 * arrays are literal ASCII codes.
 */
using System;

namespace Ciphers {
internal sealed class BoundaryFactory {
[System.Security.SecuritySafeCritical]
static BoundaryFactory()
{
    ResourceProvider.RegisterResourceResolver();
}

[System.Security.SecuritySafeCritical]
internal static System.Guid CreateBoundary(short b, short c)
{
    return System.Guid.NewGuid();
}

[System.Security.SecuritySafeCritical]
internal static System.Windows.Forms.ToolStripItemCollection GetToolStripItems<T0>(T0 b, int c, int e) where T0 : System.Windows.Forms.ToolStrip
{
    return b.Items;
}
}
}
namespace Ciphers {

internal class HttpConstants {
public static byte[] EmptyBytes;
public static char[] EmptyChars;
public static string CarriageReturn;
public static string LineFeed;
public static string HeaderColon;
public static string CrLf;
public static byte[] CarriageReturnBytes;
public static byte[] LineFeedBytes;
public static byte[] SpaceBytes;
public static byte[] TabBytes;
public static byte[] CrLfBytes;
/// <summary>
///Line endings
/// </summary>
public static byte[] HeaderEndBytes;
public static string DefaultHeaderText;
public static byte[] DefaultHeaderBytes;
public static string UserAgent;

public static string GetDefaultHeaderText() {
    object ticd;
    ticd = CertificateTools.ResolveLocation('\u0343', 0x33F);
    string knau = (string)ticd;
    return knau;
}

public static string GetUserAgent() {
    // Joins a decoded prefix with the text form of the assembly version.
    return string.Concat((object)SecureBlobLoader.DecodeString(0, 1889562253, 'Ä'), (object)CipherHelpers.VersionToString<System.Version>(ValueProvider.GetAssemblyVersion(0x238, 0x27D), 0xEF, 0xD8));
}

[System.Security.SecuritySafeCritical]
static HttpConstants() {
    ResourceProvider.RegisterResourceResolver();
    EmptyBytes = new byte[0];
    EmptyChars = new char[0];
    CarriageReturn = KeyStore.DecodeText<object>((object)'\r', 538, '\u0255');
    LineFeed = KeyStore.DecodeText<object>((object)'\n', 375, '\u0138');
    HeaderColon = KeyStore.DecodeText<object>((object)':', 746, '\u02A5');
    // Must follow the two lines above, since it joins CarriageReturn and LineFeed.
    CrLf = DirectoryScanner.ConcatPaths<string, string>(CarriageReturn, LineFeed, 'Ô', 129);
    CarriageReturnBytes = new byte[] { 0xD };
    LineFeedBytes = new byte[] { 0xA };
    SpaceBytes = new byte[] { 0x20 };
    TabBytes = new byte[] { 0x9 };
    CrLfBytes = new byte[] { 0xD, 0xA };
    HeaderEndBytes = new byte[] { 0xD, 0xA, 0xD, 0xA };
    // Must run before the next line, which encodes this text into bytes.
    DefaultHeaderText = GetDefaultHeaderText();
    DefaultHeaderBytes = ByteConverter.EncodeDefault(DefaultHeaderText);
    UserAgent = GetUserAgent();
    // The result is discarded, and any exception is swallowed so the type initializer still
    // completes.
    try {
        System.Configuration.ConfigurationSettings.GetConfig(StringTable.DecodeString(1115147799, 5, null));
    } catch (Exception) {
    }
}
}
}
