/*
 * Holds a mutable record: an integer index, an assertion list and two text buffers, each created
 * per instance.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Timers;

using QueryRewriting;

namespace QueryRewriting {
  internal sealed class Snapshot : AsnCodecBase {
    public int Index;
    public AssertionList States = new AssertionList();
    public TextBuffer Primary = new TextBuffer();
    public TextBuffer Fallback = new TextBuffer();
    public Snapshot() {
      // Redundant with the default int value; Index starts at zero either way.
      Index = 0;
    }
  }
}
