/*
 * Writes and reads nested length-prefixed structures through BerStream and FrameReader.
 * ArrayWriter and ListWriter serialize each child into an inner stream, set its length against
 * Channel and append it to the target as one segment. NodeWriter reads its fields in a fixed order
 * across successive chunks, keeping its progress between calls. Each static helper runs its
 * wrapped call only when the XOR of its two key arguments equals a fixed constant; otherwise it
 * returns a fallback value or does nothing.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Security;
using System.Resources;
using System.Collections.Concurrent;



using MelmeTro;

namespace Ciphers
{
  /// <summary>
  /// Serialize accepts only PacketReader children, and CreateChild makes that type, so children
  /// created while reading pass the type check.
  /// </summary>
  internal sealed class ArrayWriter : ChildContainer
  {
    public ArrayWriter()
    {
      Channel = 48;
    }

    /// <summary>
    /// Each of the three types registers the resource resolver in its static constructor, so
    /// registration runs before any member of that type is used.
    /// </summary>
    [SecuritySafeCritical]
    static ArrayWriter()
    {
      ResourceProvider.RegisterResourceResolver();
    }

    public override void Serialize(BerStream target)
    {
      BerStream content = new BerStream();

      // Children go into a separate stream in index order so the full content is known before it
      // is wrapped; a child of the wrong type throws before anything reaches target.
      for (int i=0; i<items.Size(); i++)
      {
        if (!(items.Get(i) is PacketReader))
          throw new TextCodecException(222, SecureBlobLoader.DecodeString(5, 1889565627, '\u0088'));
        ((PacketReader)items.Get(i)).Serialize(content);
      }
      // The length is set only after every child is written, then the content is appended to
      // target as a single segment.
      content.SetStateLength(Channel);
      target.WriteSegment(content.EncodeToSegment());
    }

    protected internal override FrameReader CreateChild()
    {
      return new PacketReader();
    }

    [SecuritySafeCritical]
    internal static int GetWidth(ref Size size, short key1, short key2)
    {
      // With key1 100 and key2 27, 100 ^ 27 = 127, so the real width is returned; any other pair
      // gives 14.
      if ((key1 ^ key2) != 127)
        return 14;
      return size.Width;
    }

    [SecuritySafeCritical]
    internal static TabPage GetSelectedTab<T0>(T0 tabControl, char key1, char key2) where T0 : TabControl
    {
      // Callers receive null when the key check fails, not the selected tab.
      if ((key1 ^ key2) != 127)
        return null;
      return tabControl.SelectedTab;
    }
  }
  /// <summary>
  /// Follows the same pattern as ArrayWriter, but its children must be NodeWriter.
  /// </summary>
  internal sealed class ListWriter : ChildContainer
  {
    public ListWriter()
    {
      Channel = 48;
    }

    [SecuritySafeCritical]
    static ListWriter()
    {
      ResourceProvider.RegisterResourceResolver();
    }

    public override void Serialize(BerStream target)
    {
      BerStream content = new BerStream();

      for (int i=0; i<items.Size(); i++)
      {
        if (!(items.Get(i) is NodeWriter))
          throw new TextCodecException(222, SecureBlobLoader.DecodeString(4, 1889565626, '\u00C8'));
        ((NodeWriter)items.Get(i)).Serialize(content);
      }
      content.SetStateLength(Channel);
      target.WriteSegment(content.EncodeToSegment());
    }

    protected internal override FrameReader CreateChild()
    {
      return new NodeWriter();
    }

    [SecuritySafeCritical]
    internal static Type ResolveType<T0>(T0 typeName, short key1, int key2) where T0 : class
    {
      if ((key2 ^ key1) != 40)
        return typeof(ServiceSetup);
      // typeName must actually be a string, or the cast throws.
      return Type.GetType((string)(object)typeName);
    }

    [SecuritySafeCritical]
    internal static double ToMilliseconds(ref TimeSpan span, short key1, int key2)
    {
      if ((key1 ^ key2) != 89)
        return 0.19828546858122;
      return span.TotalMilliseconds;
    }

    [SecuritySafeCritical]
    internal static bool DeleteCertificate(IntPtr certContext, int key1, short key2)
    {
      if ((key1 ^ key2) != 68)
        return false;
      // Gives false both when the key check fails and when the store call reports failure.
      return nsoftware.Sys.Internal.Public.WinSSL.CertDeleteCertificateFromStore(certContext);
    }

    [SecuritySafeCritical]
    internal static void ExportPublicKey(int provider, IntPtr keySpec, int encodingType, ref nsoftware.Sys.Internal.Public.CERT_PUBLIC_KEY_INFO info, int key1, char key2)
    {
      if ((key1 ^ key2) != 97)
        return;
      nsoftware.Sys.Internal.Public.CertMgrLib.CryptExportPublicKeyInfo(provider, keySpec, encodingType, ref info);
    }
  }
  internal sealed class NodeWriter : FrameReader
  {
    /// <summary>
    /// The three fields are written and read in this order; only Secondary may be absent.
    /// </summary>
    internal Buffer  Primary = new Buffer();
    internal FrameReader  Secondary = new FrameReader();
    internal BlockWriter  Nested = new BlockWriter();
    /// <summary>
    /// Set once per node and not reset here, so one instance reads one node.
    /// </summary>
    private bool optionalChecked = false;

    public NodeWriter()
    {
      Channel = 48;
      // Channel 1 on Secondary matches the tag value that ReadOptionalFlag looks for.
      Secondary.SetChannel(1);
    }

    [SecuritySafeCritical]
    static NodeWriter()
    {
      ResourceProvider.RegisterResourceResolver();
    }

    public override void Serialize(BerStream target)
    {
      BerStream content = new BerStream();
      Primary.Serialize(content);

      // An inactive Secondary writes nothing, so an absent optional field is left out of the
      // output.
      if (Secondary.IsActive())
        Secondary.Serialize(content);
      this.Nested.Serialize(content);
      content.SetStateLength(Channel);
      target.WriteSegment(content.EncodeToSegment());
    }

    protected internal override int ReadChunk(byte[] data, int offset)
    {
      // Each ReadFrame call returns the offset it reached, so a node split across chunks resumes
      // where it stopped.
      offset = Primary.ReadFrame(data, offset);
      // Reading stops here until the primary field is complete, because the optional BOOLEAN
      // field follows it.
      if (!Primary.Completed)
        return offset;

      // The optional field's tag is peeked once per node; without this guard a resumed read
      // would take later bytes for that tag.
      if (!optionalChecked)
      {
        // At the end of the buffer, the tag is left unpeeked so that the next chunk supplies it.
        if (offset >= data.Length)
          return offset;
        ReadOptionalFlag(data, offset);
      }

      if (Secondary.IsActive())
        offset = Secondary.ReadFrame(data, offset);

      offset = this.Nested.ReadFrame(data, offset);
      if (this.Nested.Completed)
        offset = SkipBytes(data, offset);
      return offset;
    }

    private void ReadOptionalFlag(byte[] data, int offset)
    {
      // Peeks at the next tag without consuming it: only the BOOLEAN tag 1 marks the optional
      // secondary field as present, and Secondary.ReadFrame then reads that tag itself.
      if (ReadByte(data, offset) == 1)
        Secondary.SetActive(true);
      else
        Secondary.SetActive(false);
      optionalChecked = true;
    }

    [SecuritySafeCritical]
    internal static Encoding GetTextEncoding(short key1, char key2)
    {
      if ((key1 ^ key2) != 103)
        return null;
      // A failed key check yields null rather than a default encoding.
      return Encoding.UTF8;
    }

    [SecuritySafeCritical]
    internal static void WriteName<T0, T1>(T1 blob, T0 name, char key1, short key2) where T0 : class where T1 : nsoftware.Sys.Internal.Public.CAPIBlob
    {
      if ((key2 ^ key1) != 4)
        return;
      // name must actually be a string, or the cast throws.
      blob.EncodeName((string)(object)name);
    }

    [SecuritySafeCritical]
    internal static void AssignTag<T0, T1>(T0 item, T1 tag, char key1, char key2) where T0 : ListViewItem
    {
      if ((key1 ^ key2) != 16)
        return;
      // tag is stored boxed as the item's Tag only when the keys XOR to 16.
      item.Tag = (object)tag;
    }
  }
}
