/*
 * Holds five numeric key parts that subclasses fill from different encodings. Initialize, which
 * subclasses call last, validates the parts and builds a reader from TrailerBlock and a writer
 * from HeaderBlock, each bundled with the other three parts. GetCount reports DataBlock's bit
 * length.
 */
using System;

using MelmeTro.core;

namespace Codec {
  /// <summary>
  /// Numeric key parts read from encoded data, and the reader and writer built from them.
  /// </summary>
  abstract class ResourceSection : StoreBase {
    protected internal BigNumber HeaderBlock = null;

    protected internal BigNumber DataBlock = null;

    protected internal BigNumber IndexBlock = null;

    protected internal BigNumber KeyBlock = null;

    protected internal BigNumber TrailerBlock = null;

    protected internal ResourceSection() {
      base.Counter = 2;
    }

    /// <summary>
    /// Checks the key parts, derives the trailer part when missing and creates the reader and writer
    /// through the provider resolved for the product.
    /// </summary>
    /// <param name="product"></param>
    protected internal void Initialize(string product) {
      // DataBlock, IndexBlock and KeyBlock are required. TrailerBlock or HeaderBlock may be
      // missing, but not both.
      if (DataBlock == null || IndexBlock == null || this.KeyBlock == null) {
        throw new DecodeException(280, (string)AssemblyLoader.DecodeSecondary('Ã', 695925766, 6, 13));
      }
      if (TrailerBlock == null) {
        if (HeaderBlock == null) {
          throw new DecodeException(280, (string)AssemblyLoader.DecodeString(127051312, 2, null));
        }
        // The missing TrailerBlock is KeyBlock raised to HeaderBlock modulo DataBlock. For
        // example, 4, 3 and 7 give 64 mod 7 = 1.
        TrailerBlock = this.KeyBlock.ModPow(HeaderBlock, DataBlock);
      }

      try {
        object provider = StoreBase.ResolveEntry(StringResolver.Decode(4, typeof(ResourceKind), 2007794781, product), product);
        // TrailerBlock is non-null after the step above, so the reader is always created. The
        // writer is created only when HeaderBlock was read.
        if (TrailerBlock != null) {
          base.ExceptionMessage = (provider as ClientBase).CreateReader(new NumericEditor(TrailerBlock, DataBlock, IndexBlock, this.KeyBlock));
        }
        if (HeaderBlock != null) {
          base.Primary = ((ClientBase)provider).CreateWriter(new DialogHelper(HeaderBlock, DataBlock, IndexBlock, this.KeyBlock));
        }
      } catch (Exception) {
        // A failure in resolving the provider or creating either object surfaces with code 280.
        throw new DecodeException(280, MelmeTro.core.ConfigSetting.Ⴅ(5, 233234090, typeof(AssemblyResourceReader)) as string);
      }
    }

    public override int GetCount() {
      // Returns 0 when DataBlock was never set.
      return DataBlock == null ? 0 : DataBlock.BitLength();
    }

    internal static bool TextEquals<T0, T1>(T1 left, T0 right, short key, int seed) where T0 : class where T1 : class {
      // A value of 0 tests equality and 1 tests inequality; anything else returns false.
      // Non-strings become null, so two non-strings are equal in case 0.
      switch ((seed ^ key) - 14) {
        case 0:
          return (left as string) == (right as string);
        case 1:
          return (left as string) != (right as string);
        default:
          return false;
      }
    }

    internal static int GetErrorCode(char key, int seed) {
      // Returns the last system error only when seed XOR key is 36, otherwise the fixed value 11.
      if ((seed ^ key) - 36 == 0) {
        return nsoftware.Sys.Internal.Public.NSSystem.GetLastError();
      }
      return 11;
    }
  }
}
