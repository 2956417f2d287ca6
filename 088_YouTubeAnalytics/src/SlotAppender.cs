/*
 * Adds a pair of values and a sink to a batch buffer as an entry, passing the buffer to Flush once
 * its count reaches 100.
 */
using System;
using Win = System.Windows;

namespace YouTubeAnalytics {
    internal partial class SlotAppender {
        private static SlotAppender.SharedState state;

        private static void Append (SlotAppender.BatchBuffer buffer, int firstValue, int secondValue, SlotAppender.EntrySink sink) {
            SlotAppender.BatchEntry entry = new SlotAppender.BatchEntry ();
            buffer.Count++;
            // Count is raised before this test, so when it goes from 99 to 100 the call flushes
            // instead of storing its values.
            bool hasRoom = buffer.Count < 100;
            if (!(hasRoom)) {
                Flush (buffer, sink);
            } else {
                buffer.Entries [buffer.Count] = entry;
                entry.FirstValue = firstValue;
                entry.SecondValue = secondValue;
                entry.Sink = sink;
            }
        }
    }
}
