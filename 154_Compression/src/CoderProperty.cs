/*
 * Holds an index together with an offset and a size that default to 0.
 */
namespace Compression {
  using System;

  internal sealed class CoderProperty {
    internal int Index;

    internal long Offset = 0;

    internal long Size = 0;

    public CoderProperty() {
    }
  }
}
