/*
 * Maps an action to one of two nested key holders, each of which can serialize itself as an ASN.1
 * byte structure. A NumericEditor becomes a SignatureCalculator and a DialogHelper becomes a
 * MacCalculator; any other action throws. Each holder keeps one single value plus a RefTriple of
 * three values. ComputeChecksum encodes the triple as three INTEGERs under an algorithm OID, then
 * adds the single value in a different outer layout. Equals compares the triple position by
 * position and then the single value, so the order in the triple matters.
 */
using System;
using System.Windows.Forms;

namespace Codec {

  internal sealed class EntryFactory : ClientBase {

    internal EntryFactory () : base (null) { }

    internal EntryFactory (string source) : base (source) { }

    /// <summary>
    /// A null action fails the `is` test too, so it also throws instead of returning null.
    /// </summary>
    public override IDecoder CreateReader (ActionBase action) {

      if (action is NumericEditor) {
        return new SignatureCalculator ((NumericEditor) action);
      } else {
        throw new System.Exception (ConstantLookup.GetString (8, 824803917, 16));
      }
    }

    /// <summary>
    /// Same rule as CreateReader: only a DialogHelper is accepted, and null or any other type
    /// throws.
    /// </summary>
    public override IMacCalculator CreateWriter (ActionBase action) {

      if (action is DialogHelper) {
        return new MacCalculator ((DialogHelper) action);
      } else {
        throw new System.Exception (ConstantLookup.GetString (5, 824803904, 22));
      }
    }

    /// <summary>
    /// Setting DialogResult to anything but None closes a form shown modally with ShowDialog.
    /// </summary>
    internal static void SetDialogResult<T> (T form, DialogResult result, int check1, int check2) where T : Form {

      form.DialogResult = result;
    }

    internal static ToolStripItemCollection GetToolStripItems<T> (T strip, int check1, int check2) where T : ToolStrip {

      return strip.Items;
    }

    internal static bool IsWhitespaceChar (char value, int check1, char check2) {

      return char.IsWhiteSpace (value);
    }

    /// <summary>
    /// Keeps three values in fixed positions, read back by ListRemote, FindRemote and GetRemote in
    /// constructor order. ComputeChecksum encodes them in that order and Equals compares them in
    /// that order.
    /// </summary>
    private sealed class RefTriple : IRemoteCatalog {

      private BitReader first;

      private Block40.StateHolder rest;

      internal RefTriple (BitReader first, BitReader second, BitReader third) {

        rest = new Block40.StateHolder ();
        this.first = first;
        rest.Second = second;
        rest.Third = third;
      }

      public BitReader ListRemote () {

        return first;
      }

      public BitReader FindRemote () {

        return rest.Second;
      }

      public BitReader GetRemote () {

        return rest.Third;
      }

    }

    private sealed class SignatureCalculator : IArchiveWriter, IEntryReader, IDecoder, IChecksum {

      private IRemoteCatalog catalog;

      private BlockDecryptor.ChainState state;

      /// <summary>
      /// GetLeft becomes the single value. GetRight, GetFirstSetting and GetSecondSetting fill the
      /// triple in that order.
      /// </summary>
      internal SignatureCalculator (NumericEditor editor) {

        state = new BlockDecryptor.ChainState ();
        state.Value = editor.GetLeft ();
        catalog = new RefTriple (editor.GetRight (), editor.GetFirstSetting (), editor.GetSecondSetting ());
      }

      public BitReader OpenWriter () {

        return state.Value;
      }

      public IRemoteCatalog ReadEntry () {

        return catalog;
      }

      /// <summary>
      /// Tag numbers follow ASN.1: 2 is INTEGER, 48 is a constructed SEQUENCE, 3 is BIT STRING. The
      /// result is SEQUENCE { SEQUENCE { OID, SEQUENCE { three INTEGERs } }, BIT STRING { INTEGER
      /// single value } }.
      /// </summary>
      public byte [] ComputeChecksum () {

        BerCodec codec;
        codec = new BerCodec ();
        codec.WriteElement (catalog.ListRemote ().ToByteArray (), 2);
        codec.WriteElement (catalog.FindRemote ().ToByteArray (), 2);
        codec.WriteElement (catalog.GetRemote ().ToByteArray (), 2);
        byte [] parameters = codec.EncodeToBytes ();

        byte [] algorithm;
        byte [] key;
        byte [] bitString;
        codec = new BerCodec ();
        codec.WriteOid (AssemblyLoader.DecodeSecondary ('C', 695925993, 7, 5));
        codec.WriteElement (parameters, 48);
        algorithm = codec.EncodeToBytes ();

        codec = new BerCodec ();
        codec.WriteElement (state.Value.ToByteArray (), 2);
        key = codec.EncodeToBytes ();
        // A BIT STRING's first content byte counts the unused trailing bits. The encoded key is
        // copied in from offset 1 and that byte is set to 0, because the content is whole bytes.
        bitString = new byte [key.Length + 1];
        Array.Copy (key, 0, bitString, 1, key.Length);
        bitString [0] = 0;

        codec = new BerCodec ();
        codec.WriteElement (algorithm, 48);
        codec.WriteElement (bitString, 3);
        codec.WrapSequence ();
        return codec.EncodeToBytes ();

      }

      public override int GetHashCode () {

        return base.GetHashCode ();
      }

      /// <summary>
      /// Accepts any IArchiveWriter, not only this class, and reads the other object only through
      /// the interface. The three triple members are checked first, then OpenWriter against the
      /// single value.
      /// </summary>
      public override bool Equals (object obj) {

        bool result;

        if (!(obj is IArchiveWriter)) {
          result = false;
        } else {
          IArchiveWriter other
            = (IArchiveWriter) obj;

          if (!(other.ReadEntry ().ListRemote ().Equals (catalog.ListRemote ()))) {
            result = false;
          } else
          if (!(other.ReadEntry ().FindRemote ().Equals (catalog.FindRemote ()))) {
            result = false;
          } else
          if (!(other.ReadEntry ().GetRemote ().Equals (catalog.GetRemote ()))) {
            result = false;
          } else
          if (!(other.OpenWriter ().Equals (state.Value))) {
            result = false;
          } else {
            result = true;
          }
        }

        return result;
      }

    }

    private sealed class MacCalculator : IFullArchive, IEntryReader, IMacCalculator, IChecksum {

      private StageChain.RouteTarget route;

      /// <summary>
      /// GetPrimary becomes the single value. GetSource, GetSecondary and GetTertiary fill the
      /// triple in that order.
      /// </summary>
      internal MacCalculator (DialogHelper helper) {

        route = new StageChain.RouteTarget ();
        route.Owner = helper.GetPrimary ();
        route.Target = new RefTriple (helper.GetSource (), helper.GetSecondary (), helper.GetTertiary ());
      }

      public BitReader OpenEntries () {

        return route.Owner;
      }

      public IRemoteCatalog ReadEntry () {

        return route.Target;
      }

      /// <summary>
      /// Builds SEQUENCE { INTEGER 0, SEQUENCE { OID, SEQUENCE { three INTEGERs } }, OCTET STRING {
      /// INTEGER single value } }. The triple and algorithm parts are built the same way as in
      /// SignatureCalculator, though a different OID is decoded.
      /// </summary>
      public byte [] ComputeChecksum () {

        BerCodec codec;

        codec = new BerCodec ();
        codec.WriteElement (route.Target.ListRemote ().ToByteArray (), 2);
        codec.WriteElement (route.Target.FindRemote ().ToByteArray (), 2);
        codec.WriteElement (route.Target.GetRemote ().ToByteArray (), 2);
        byte [] parameters = codec.EncodeToBytes ();

        byte [] algorithm;
        byte [] key;
        codec = new BerCodec ();
        codec.WriteOid (AssemblyLoader.DecodeSecondary ('-', 695925999, 1, 15));
        codec.WriteElement (parameters, 48);
        algorithm = codec.EncodeToBytes ();

        codec = new BerCodec ();
        codec.WriteElement (route.Owner.ToByteArray (), 2);
        key = codec.EncodeToBytes ();

        codec = new BerCodec ();
        // A leading INTEGER 0 comes first, before the algorithm part.
        codec.WriteInteger (0);
        codec.WriteElement (algorithm, 48);
        // Tag 4 is OCTET STRING, which has no unused-bits byte. So the encoded key goes in as it
        // is, unlike the BIT STRING in SignatureCalculator.
        codec.WriteElement (key, 4);
        codec.WrapSequence ();
        return codec.EncodeToBytes ();

      }

      public override int GetHashCode () {

        return base.GetHashCode ();
      }

      /// <summary>
      /// Same order of checks as SignatureCalculator.Equals, but it accepts any IFullArchive and
      /// compares OpenEntries against the single value.
      /// </summary>
      public override bool Equals (object obj) {

        bool result;

        if (!(obj is IFullArchive)) {
          result = false;
        } else {
          IFullArchive other
            = (IFullArchive) obj;

          if (!(other.ReadEntry ().ListRemote ().Equals (route.Target.ListRemote ()))) {
            result = false;
          } else
          if (!(other.ReadEntry ().FindRemote ().Equals (route.Target.FindRemote ()))) {
            result = false;
          } else
          if (!(other.ReadEntry ().GetRemote ().Equals (route.Target.GetRemote ()))) {
            result = false;
          } else
          if (!(other.OpenEntries ().Equals (route.Owner))) {
            result = false;
          } else {
            result = true;
          }
        }

        return result;
      }

    }

  }

}
