/*
 * Stores a pair of values with its context in a fixed-size buffer, and hands off to an overflow
 * handler once the buffer is full.
 */
using System;
namespace App.Records
{
    internal partial class EntryRecorder
    {
        /// <summary>
        /// Count rises before the check, so stored entries occupy slots 1 to 99, and the call that
        /// brings Count to 100 goes to HandleOverflow instead.
        /// </summary>
        private static void AddEntry(EntryRecorder.ItemBuffer buffer, int firstValue, int secondValue, EntryRecorder.RecordContext context){EntryRecorder.Entry entry=new EntryRecorder.Entry();buffer.Count+=1;bool hasRoom=buffer.Count<100;if(!hasRoom){HandleOverflow(buffer,context);}else{buffer.Entries[buffer.Count]=entry;entry.FirstValue=firstValue;entry.SecondValue=secondValue;entry.Context=context;};}
    }
}
