/*
 * Fills the key parts from nested encoded data whose final number sits behind a leading byte.
 * After an optional step into an inner structure, three numbers fill DataBlock, IndexBlock and
 * KeyBlock, and the last fills TrailerBlock. HeaderBlock is never set here, so Initialize creates
 * only the reader. Each static helper acts only when key XOR seed equals its own fixed value and
 * otherwise returns a default or does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Codec {
  /// <summary>
  /// Key read from nested tagged structures, with the trailer part taken from a bit string.
  /// </summary>
  sealed class ResourceLoader : ResourceSection {
    internal ResourceLoader(byte[] data, string product) {
      try {
        object reader = new BerCodec(data);
        BerCodec sequence = (reader as BerCodec);
        object bytes = null;
        // No leading integer is skipped here; the first element after Compact is taken directly.
        try {
          (reader as BerCodec).Compact();
          bytes = (reader as BerCodec).ReadAllBytes();
        }
        catch (Exception) {
          throw new DecodeException(280, CollectionVisitor.DecodeString(1539194023, 2, 4, 'Ú') as string);
        }

        if (((reader as BerCodec).ReadCurrentByte() & 16) == 16) {
          object inner = new BerCodec((byte[])bytes);
          IEnumerable<char> oid = (inner as BerCodec).ReadOid();

          sequence = new BerCodec((inner as BerCodec).ReadAllBytes());
          bytes = (sequence as BerCodec).ReadAllBytes();
        }

        if ((((BerCodec)sequence).ReadCurrentByte() & 2) != 2) {
          throw new DecodeException(280, AssemblyLoader.DecodeSecondary('é', 695925970, 0, 10) as string);
        }

        base.DataBlock = new BigNumber(1, (byte[])bytes);
        IndexBlock = new BigNumber(1, (sequence as BerCodec).ReadAllBytes());

        this.KeyBlock = new BigNumber(1, ((BerCodec)sequence).ReadAllBytes());

        bytes = (reader as BerCodec).ReadAllBytes();
        // When both bits of mask 3 are set, byte 0 is dropped and bytes 1 to Length-1 are parsed
        // as a new reader. For a 5-byte value, 4 bytes are parsed. An empty value throws and ends
        // up in the outer catch.
        if (((reader as BerCodec).ReadCurrentByte() & 3) == 3) {
          byte unusedBits = ((byte[])bytes)[0];

          reader = new BerCodec(DataConverter.ReadRange((byte[])bytes, 1, ((byte[])bytes).Length - 1));
          bytes = (reader as BerCodec).ReadAllBytes();
        }

        if ((((BerCodec)reader).ReadCurrentByte() & 2) != 2) {
          throw new DecodeException(280, AssemblyLoader.DecodeSecondary('?', 695925969, 3, 14) as string);
        }

        // TrailerBlock is always assigned here, so Initialize never has to derive it with ModPow
        // for this type.
        TrailerBlock = new BigNumber(1, (byte[])bytes);
      }
      catch (Exception) {
        throw new DecodeException(280, CollectionVisitor.DecodeString(1539194020, 7, 7, 'r') as string);
      }

      Initialize(product);
    }

    static ResourceLoader() {
      PacketCodec.RegisterResourceResolver();
    }

    /// <summary>
    /// Clones through ICloneable only when key XOR seed is 72. A value that does not implement
    /// ICloneable throws InvalidCastException.
    /// </summary>
    internal static object CloneValue<T0>(T0 value, char key, int seed) {
      if ((key ^ seed) - 72 != 0) {
        return null;
      }
      return ((ICloneable)value).Clone();
    }

    /// <summary>
    /// Returns default(DateTime) unless key XOR seed is 103.
    /// </summary>
    internal static DateTime GetFileTimestamp<T0>(T0 path, int key, short seed) where T0 : class {
      if ((key ^ seed) - 103 != 0) {
        return default(DateTime);
      }
      return File.GetLastWriteTime(path as string);
    }

    /// <summary>
    /// Nothing is passed on unless key XOR seed is 50.
    /// </summary>
    internal static void LogMessage<T0>(T0 message, int key, short seed) where T0 : class {
      if ((key ^ seed) - 50 == 0) {
        kwo170F.Qog.K(message as string);
      }
    }

    /// <summary>
    /// Copies length bytes from source, starting at startIndex, to destination only when key XOR
    /// seed is 81.
    /// </summary>
    internal static void CopyToUnmanaged(byte[] source, int startIndex, IntPtr destination, int length, char key, int seed) {
      if ((key ^ seed) - 81 == 0) {
        Marshal.Copy(source, startIndex, destination, length);
      }
    }
  }
}
