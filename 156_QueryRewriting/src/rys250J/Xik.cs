using System;

namespace rys250J
{
	sealed class Xik
	{
		// Head of the queue, holds no segment.
		private Xim head = new Xim();
		// Last segment in queue.
		private Xim tail = null;

		private int bytes_in_reassembly_queue = 0;

		private Object mutex;

		public Xik() {
			mutex = new Object();
		}

		/**
		 * Return the number of segments in queue.
		 * @return
		 */
		public int r() {
			int rs = this.bytes_in_reassembly_queue;
			return rs;
		}

		/**
		 * <summary>Peek first segment without remove it.</summary>
		 * @returns Xim|null
		 */
		public Xim i() {
			Xim r = this.head.lbl;
			return r;
		}

		/**
		 * <summary>Remove the first segment from queue and return it.</summary>
		 * @returns Xim|null
		 */
		public Xim e() {
			lock (mutex)
			{
				Xim rs = this.i();
				if (rs != null)
				{
					nam(rs);
					rs.lbl = null;
				}

				return rs;
			}
		}

		/**
		 * <summary>Add a segment at a correct position.</summary>
		 * <param name="qu">Xim</param>
		 * @returns void
		 */
		public void naC(Xim qu) {
			lock(mutex){
				if (tail == null) {
					this.head.lbl = qu;
					qu.lbk = this.head;
					qu.lbl = null;
					tail = qu;
					this.bytes_in_reassembly_queue++;
					return;
				}

				// Segments are kept in ascending sequence order, search from the tail.
				Xim c = tail;
				while(c != null){
					if (c.W() == qu.W()) {
						// Drop a duplicate of a queued segment.
						bool duplicate = false;
						for (Xim f = c; f != null; f = f.lbk) {
							if (f.W() != qu.W()) {
								break;
							}
							if (f.N() > 0 && f.N() == qu.N() && !qu.z()) {
								duplicate = true;
								break;
							}
						}
						if (duplicate) {
							c = null;
						}
						break;
					}
					if (c.W() < qu.W()) {
						break;
					}
					c = c.lbk;
				}

				if (c != null) {
					// Add the segment after c.
					this.bytes_in_reassembly_queue++;
					if (c == tail) {
						c.lbl = qu;
						qu.lbk = c;
						qu.lbl = null;
						tail = qu;
						return;
					}
					qu.lbl = c.lbl;
					qu.lbl.lbk = qu;
					c.lbl = qu;
					qu.lbk = c;
				}
			}
		}

		/**
		 * <summary>Remove a segment.</summary>
		 * <param name="seg">Xim</param>
		 * @returns void
		 */
		public void nam(Xim seg){
			lock(mutex){
				if (seg == this.tail) {
					tail = seg.lbk;
					if (tail == this.head) {
						tail = null;
					}
				}
				seg.lbk.lbl = seg.lbl;
				if (seg.lbl != null) {
					seg.lbl.lbk = seg.lbk;
				}
				bytes_in_reassembly_queue--;
			}
		}

		/**
		 * <summary>Search a segment and remove it.</summary>
		 * <param name="seg">Xim The first segment in loop.</param>
		 * <param name="tsn">long</param>
		 * <returns>Xim|null</returns>
		 */
		public Xim G(Xim seg, long tsn) {
			lock(mutex){
				Xim q = seg;
				while(q != null){
					if(q.W() == tsn){
						this.nam(q);
						break;
					}
					q = q.lbl;
				}

				Xim rs = q;
				return rs;
			}
		}

		/**
		 * <summary>Reset.</summary>
		 * @returns void
		 */
		public void h() {
			this.head = new Xim();
			tail = null;
			bytes_in_reassembly_queue = 0;
		}
	}
}
