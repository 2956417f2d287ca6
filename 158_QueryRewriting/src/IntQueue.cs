/*
 * A fixed-capacity FIFO of ints stored in an array. Enqueue returns 1 instead of growing when
 * full. Remove takes out the head only when it equals the given value, shifting every other item
 * left one slot. Peek returns -1 for an empty queue.
 */
using System;
namespace QueryRewriting {
	internal sealed class IntQueue {
		public SessionHost Owner;
		private int capacity=128;
		private int[] items=null;
		private int count=0;
		private int tag=0;
		public As4Exception LastError=null;
		internal IntQueue() {
			this.items=new int[capacity];
		}
		public int Enqueue(int a) {
			int b;
			bool d=count >= capacity;
			if(!d) {
				this.items[count]=a;
				count++;
				b=0;
			} else {
				b=1;
			}
			return b;
		}
		public int Remove(int a) {
			int b, d;
			bool k=count <= 0 || !(this.items[0] == a);
			if(!k) {
				for(b=1; b < count; b++) {
					this.items[b - 1]=this.items[b];
				}
				count--;
				d=0;
			} else {
				d=1;
			}
			return d;
		}
		internal int Peek() {
			int a=count > 0 ? this.items[0]:-1;
			return a;
		}
		internal bool IsFull() {
			bool a=count == capacity;
			return a;
		}
		internal int GetCount() {
			int a=count;
			return a;
		}
		internal int GetTag() {
			int a=this.tag;
			return a;
		}
		internal int SetTag(int a) {
			this.tag=a;
			int b=0;
			return b;
		}
		/// <summary>
		/// Grows the array when needed but never shrinks it, so existing items are kept.
		/// </summary>
		internal int SetCapacity(int a) {
			capacity=a;
			if(a > this.items.Length) {
				Array.Resize(ref this.items, a);
			}
			int b=0;
			return b;
		}
	}
}
