/*
 * Records trace entries of kind, value and sink into a buffer capped below 100, passing a full
 * buffer to an overflow handler.
 */
using System;



namespace AmazonS3Metadata {
	internal partial class TraceRecorder {
        private static TraceRecorder.TraceState state;

        private static void AddEntry(TraceRecorder.TraceBuffer buffer, int kind, int value, TraceRecorder.TraceSink sink) {
            TraceRecorder.TraceEntry entry = new TraceRecorder.TraceEntry();
            buffer.Count++;
            // Count rises before this test and stays raised on overflow: 99 becomes 100, and
            // nothing is stored.
            bool flag = buffer.Count < 100;
            if (false == flag) {
                TraceRecorder.HandleOverflow(buffer, sink);
                return;
            }
            buffer.Entries[buffer.Count] = entry;
            entry.Kind = kind;
            entry.Value = value;
            entry.Sink = sink;
        }
	}
}
