/*
 * Supplies shared byte and string constants for line endings, separators and empty buffers, all
 * set once in the static constructor. The constructor registers the resource resolver first. It
 * then builds each string by concatenating decoded resource text with a literal character and
 * derives CrLf from those strings. Last it computes CloneText, DigestBytes and VersionInfo;
 * DigestBytes must come after CloneText because it is computed from it.
 */
using System;
using System.Configuration;

namespace Codec
{
  internal class LineEndings
  {
    public static byte[] EmptyBytes;
    public static char[] EmptyChars;
    public static string CarriageReturn;
    public static string LineFeed;
    public static string Colon;
    public static string CrLf;
    public static byte[] CarriageReturnBytes;
    public static byte[] LineFeedBytes;
    public static byte[] SpaceBytes;
    public static byte[] TabBytes;
    public static byte[] CrLfBytes;
    public static byte[] DoubleCrLfBytes;
    public static string CloneText;
    public static byte[] DigestBytes;
    public static string VersionInfo;

    public static string CreateCloneString() => ControlHelper.ႥႷ(534, 'ș') as string;

    public static string BuildVersionString() => string.Concat((object) ExceptionFactory.Ⴈ(10, 1143085113U, (object[]) null, 5), (object) PathResolver.Ⴈ<Version>(ButtonHandler.Ⴜ(476, 452), 'ʱ', 757));

    static LineEndings()
    {
      PacketCodec.RegisterResourceResolver();
      EmptyBytes = new byte[0];
      EmptyChars = new char[0];
      CarriageReturn = TextResourceEntry.ConcatenateValues<object, object>(StringResolver.Decode(5, typeof(Block18), 2007796685, null), (object) '\r', 521, 520);
      LineFeed = TextResourceEntry.ConcatenateValues<object, object>(StringResolver.Decode(6, typeof(ႨႭႭ), 2007796686, null), (object) '\n', 934, 935);
      Colon = TextResourceEntry.ConcatenateValues<object, object>(StringResolver.Decode(5, typeof(ChunkEncoder), 2007796685, null), (object) ':', 310, 311);
      // This must follow CarriageReturn and LineFeed, since it joins those two fields.
      CrLf = StreamWriter.JoinStrings<string, string>(CarriageReturn, LineFeed, 89, 59);
      CarriageReturnBytes = new byte[] { 13 };
      LineFeedBytes = new byte[] { 10 };
      SpaceBytes = new byte[] { 32 };
      TabBytes = new byte[] { 9 };
      CrLfBytes = new byte[] { 13, 10 };
      DoubleCrLfBytes = new byte[] { 13, 10, 13, 10 };
      CloneText = CreateCloneString();
      DigestBytes = DataConverter.ႷႰ(CloneText);
      VersionInfo = BuildVersionString();
      // Any exception from reading this configuration section is caught and ignored, so a failure
      // here does not stop the type from initializing.
      try
      {
        ConfigurationSettings.GetConfig(StringResolver.Decode(6, typeof(Block640), 2007796686, null));
      }
      catch (Exception)
      {
      }
    }
  }
}
