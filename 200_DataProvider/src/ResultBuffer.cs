/*
 * ResultBuffer holds a growable int array with counters and the latest error, and merges other
 * buffers into it. Append grows the array first, then copies or fills the incoming entries after
 * the existing Count+Offset.
 */
using System;

namespace DataProvider {
	internal class ResultBuffer {
		public int Count;
		public int Offset;
		/** The first exception that was recorded **/
		public Exception Error;
		public int[] Items;
		
		/** Create a new object **/
		public ResultBuffer() {
			Count = 0;
			Offset = 0;
		}
		
		/** Merge another object **/
		public void Append(ResultBuffer t) {
			int i;
			
			EnsureCapacity(t.Count+t.Offset);
			// Entries are written starting at Count+Offset, so existing data is never overwritten.
			if(t.Items!=null) Clock.U(t.Items, 0, Items, Count+Offset, t.Count+t.Offset);
			else for(i=0;i<t.Count;i++) Items[Count+Offset+i] = 1;
			this.Count += t.Count;
			this.Offset += t.Offset;
			if(t.Error!=null) this.Error = t.Error;
		}
		
		/** Check the length **/
		private void EnsureCapacity(int t) 
		{
	         bool fillOwn = Items==null;
	         if (fillOwn) {
	            Items = new int[1024];
	         }
	         
	         // Growth doubles until large enough, e.g. length 1024, Count 1000, appending 100
	         // needs 1100, giving 2048.
	         while (Items.Length < t+this.Count+this.Offset) {
	            if(Items.Length == int.MaxValue) break;
	            int newcap = Items.Length<<1;
	            // Doubling past int.MaxValue overflows negative, so capacity is capped there.
	            if(newcap<0) newcap = int.MaxValue;
	            int[] newbuf = new int[newcap]; 
	            Clock.U(Items, 0, newbuf, 0, Math.Min(Items.Length, this.Count+this.Offset));
	            Items = newbuf;
	         }
	         // A buffer without items stores its counted entries as 1.
	         if (fillOwn) for(int i=0;i<this.Count && i<Items.Length;i++) Items[i] = 1;
	      }
	}
}
