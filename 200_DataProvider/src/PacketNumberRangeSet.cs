/*
 * Keeps a set of packet numbers as a doubly linked list of disjoint ranges in ascending order,
 * with the head lowest and the tail highest. AddPacket searches from the tail, then extends,
 * merges or inserts a range. RemoveRanges carves given pairs out by trimming, splitting or
 * unlinking ranges. Unlink and InsertBefore keep head and tail consistent.
 */
namespace DataProvider
{
	using System.Data.Common;
	using System.Data.Odbc;

	/// <summary>
	/// 双向链表
	/// </summary>
	internal sealed class PacketNumberRangeSet
	{
		private PacketNumberRange head = null;
		private PacketNumberRange tail = null;

		public bool IsEmpty()
		{
			return this.head == null;
		}
		public PacketNumberRange Tail()
		{
			return this.IsEmpty() ? null : this.tail;
		}
		public ItemList ToList()
		{
			ItemList u = new ItemList();
			for (PacketNumberRange f = this.head; f != null; f = f.Next)
			{
				u.Add(f);
			}
			return u;
		}
		/// <summary>
		/// Returns true only when the number was absent. Example with [1,3],[5,5],[7,9] and a=4:
		/// [7,9] is skipped, [5,5] grows down to [4,5] and merges with [1,3] into [1,5]. A number
		/// touching no range gets a new single range after the first lower range.
		/// </summary>
		public bool AddPacket(long a)
		{
			bool d;
			if (this.tail == null)
			{
				this.tail = new PacketNumberRange(a);
				this.head = this.tail;
				d = true;
			}
			else
			{
				PacketNumberRange r = null;
				PacketNumberRange C = null;
				for (PacketNumberRange f = this.tail; f != null; f = f.Previous)
				{
					if (a < f.Start - 1L)
					{
						continue;
					}
					if (a == f.Start - 1L)
					{
						f.Start--;
						this.MergeWithPrevious(f);
						return true;
					}
					if (a >= f.Start && a <= f.End)
					{
						return false;
					}
					if (a == f.End + 1L)
					{
						f.End++;
						this.MergeWithNext(f);
						return true;
					}
					r = new PacketNumberRange(a);
					C = f.Next;
					r.Previous = f;
					r.Next = C;
					f.Next = r;
					if (C != null)
					{
						C.Previous = r;
					}
					else
					{
						this.tail = r;
					}
					return true;
				}
				// The number is below every range, so it becomes the new head.
				r = new PacketNumberRange(a);
				C = this.head;
				r.Next = C;
				C.Previous = r;
				this.head = r;
				d = true;
			}
			return d;
		}
		/// <summary>
		/// u must hold ascending start/end pairs of even length. Pairs and ranges advance together
		/// like a merge; a pair spanning several ranges keeps its index while whole ranges are
		/// unlinked. Example: [1,10] with pair [4,6] becomes [1,3],[7,10] and returns 4,6.
		/// </summary>
		public ItemList RemoveRanges(long[] u)
		{
			ItemList c = new ItemList();
			PacketNumberRange d = this.head;
			int f;
			for (f = 0; d != null && f < u.Length; )
			{
				long C = u[f];
				long r = u[f + 1];
				if (C >= d.Start)
				{
					if (C > d.End)
					{
						d = d.Next;
						continue;
					}
					if (r < d.End)
					{
						if (C == d.Start)
						{
							c.Add(d.Start);
							c.Add(r);
							d.Start = r + 1L;
							f += 2;
						}
						else
						{
							c.Add(C);
							c.Add(r);
							PacketNumberRange P = new PacketNumberRange(d.Start, C - 1L);
							d.Start = r + 1L;
							this.InsertBefore(d, P);
							f += 2;
						}
						continue;
					}
					if (C == d.Start)
					{
						c.Add(d.Start);
						c.Add(d.End);
						PacketNumberRange t = d;
						d = d.Next;
						this.Unlink(t);
						continue;
					}
					c.Add(C);
					c.Add(d.End);
					d.End = C - 1L;
					d = d.Next;
					continue;
				}
				if (r >= d.Start)
				{
					if (r >= d.End)
					{
						c.Add(d.Start);
						c.Add(d.End);
						PacketNumberRange t = d;
						d = d.Next;
						this.Unlink(t);
						continue;
					}
					c.Add(d.Start);
					c.Add(r);
					d.Start = r + 1L;
					f += 2;
					continue;
				}
				f += 2;
			}
			return c;
		}
		private void Unlink(PacketNumberRange u)
		{
			if (this.head == u)
			{
				this.head = u.Next;
			}
			if (this.tail == u)
			{
				this.tail = u.Previous;
			}
			if (u.Previous != null)
			{
				u.Previous.Next = u.Next;
			}
			if (u.Next != null)
			{
				u.Next.Previous = u.Previous;
			}
			u.Previous = null;
			u.Next = null;
		}
		/// <summary>
		/// tail is left alone because the new node always goes before an existing one.
		/// </summary>
		private void InsertBefore(PacketNumberRange d, PacketNumberRange u)
		{
			if (this.head == d)
			{
				this.head = u;
			}
			u.Previous = d.Previous;
			u.Next = d;
			if (d.Previous != null)
			{
				d.Previous.Next = u;
			}
			d.Previous = u;
		}
		/// <summary>
		/// Called after u.Start was lowered; when u now touches the previous range, the previous
		/// range absorbs u and u is unlinked.
		/// </summary>
		private void MergeWithPrevious(PacketNumberRange u)
		{
			if (u.Previous != null && u.Previous.End + 1L == u.Start)
			{
				u.Previous.End = u.End;
				this.Unlink(u);
			}
		}
		private void MergeWithNext(PacketNumberRange u)
		{
			if (u.Next != null && u.End + 1L == u.Next.Start)
			{
				u.Next.Start = u.Start;
				this.Unlink(u);
			}
		}
	}
}
