/*
 * Fills the key parts from nested encoded data. It reads past a leading integer, steps into an
 * inner structure when bit 16 of the current byte is set, and assigns numbers in read order to
 * DataBlock, IndexBlock, KeyBlock, an optional TrailerBlock and HeaderBlock. Because every read
 * advances a cursor, reordering the reads changes which number lands in which part. Initialize
 * then builds the reader and writer.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Codec {
  /// <summary>
  /// Key read from nested tagged structures, including the trailer part when present.
  /// </summary>
  sealed class AssemblyResourceReader : ResourceSection {
    internal AssemblyResourceReader(byte[] data, string product) {
      try {
        object reader = new BerCodec(data);
        BerCodec sequence = (reader as BerCodec);

        // Compact and ReadInt run only to advance past the leading element, and their results are
        // discarded.
        try {
          (reader as BerCodec).Compact();
          (reader as BerCodec).ReadInt();
        } catch (Exception) {
          throw new DecodeException(280, CollectionVisitor.DecodeString(1539194019, 11, 0, '~') as string);
        }

        byte[] bytes = (reader as BerCodec).ReadAllBytes();
        // When bit 16 is set, the bytes just read are parsed again: one identifier is skipped and
        // the next element becomes the sequence that supplies the numbers.
        if (((reader as BerCodec).ReadCurrentByte() & 16) == 16) {
          object inner = new BerCodec(bytes);
          IEnumerable<char> oid = (inner as BerCodec).ReadOid();

          sequence = new BerCodec((inner as BerCodec).ReadAllBytes());
          bytes = (sequence as BerCodec).ReadAllBytes();
        }

        if ((((BerCodec)sequence).ReadCurrentByte() & 2) != 2) {
          throw new DecodeException(280, AssemblyLoader.DecodeSecondary('ç', 695925968, 2, 8) as string);
        }
        // The bytes already in hand become DataBlock, and the next two reads from sequence become
        // IndexBlock and KeyBlock.
        DataBlock = new BigNumber(1, (byte[])bytes);
        IndexBlock = new BigNumber(1, ((BerCodec)sequence).ReadAllBytes());
        this.KeyBlock = new BigNumber(1, ((BerCodec)sequence).ReadAllBytes());

        // In the non-nested case sequence and reader are the same object, so reading continues
        // after KeyBlock.
        bytes = (reader as BerCodec).ReadAllBytes();
        if (((reader as BerCodec).ReadCurrentByte() & 4) == 4) {
          reader = new BerCodec(bytes);
          bytes = (reader as BerCodec).ReadAllBytes();
        }
        if (((reader as BerCodec).ReadCurrentByte() & 2) != 2) {
          throw new DecodeException(280, AssemblyLoader.DecodeSecondary('}', 695925971, 1, 7) as string);
        }
        // If TryParse succeeds, the current value is TrailerBlock and one more read gives
        // HeaderBlock. Otherwise TrailerBlock stays null and Initialize derives it.
        if (((BerCodec)reader).TryParse())
        {
          TrailerBlock = new BigNumber(1, (byte[])bytes);
          bytes = (reader as BerCodec).ReadAllBytes();
          if (((reader as BerCodec).ReadCurrentByte() & 2) != 2)
            throw new DecodeException(280, (string)AssemblyLoader.DecodeSecondary('Ý', 695925974, 4, 14));
        }
        HeaderBlock = (new BigNumber(1, (byte[])bytes));
      }
      catch (Exception)
      {
        // Any failure above, including the specific DecodeExceptions, is replaced by this one.
        throw new DecodeException(280, (string)CollectionVisitor.DecodeString(1539194019, 1, 0, '_'));
      }

      Initialize(product);
    }

    static AssemblyResourceReader() {
      PacketCodec.RegisterResourceResolver();
    }

    /// <summary>
    /// Returns null unless seed XOR key is 43; for example, key 40 and seed 3 pass.
    /// </summary>
    internal static string[] GetResourceNames<T0>(T0 assembly, short key, short seed) where T0 : Assembly {
      if ((seed ^ key) - 43 != 0) {
        return null;
      }
      return assembly.GetManifestResourceNames();
    }
  }
}
