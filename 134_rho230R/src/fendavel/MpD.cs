/*
 * Builds segments while a keyed document is read, with one node per open key. k creates the child
 * for a new key and picks its state from the parent's state and the key, matched against the owner
 * MpB's key names. T closes a node, moves its value, element or segment into the parent, and pools
 * it. Finished segments wait in V for MpB.e, and parsed delimiters wait in g for MpB.VF.
 */
using System;

namespace fendavel
{

	internal sealed class MpD
	{

		/// <summary>
		/// Makes this node a root: it refers to itself and owns the pool that every descendant
		/// reaches through root.
		/// </summary>
		public void G(MpD b, MpB d)
		{
			root = b;
			pool = new Ecf();
			owner = d;
		}

		/// <summary>
		/// Clears per-key data before pooling. parent, root and owner stay set, and k overwrites
		/// them on reuse.
		/// </summary>
		private MpD Reset()
		{
			state = 0;
			segment = null;
			element = null;
			component = null;
			ioj = "";
			this.a = "";
			V = null;
			g = null;
			return this;
		}

		private MpD TakeFromPool()
		{
			// Takes the most recently pooled node, or returns null when the pool is empty so that
			// k builds a new one.
			if (root.pool.Count <= 0)
			{
				return null;
			}
			int last = root.pool.Count - 1;
			MpD node = (MpD)root.pool[last];
			root.pool.RemoveAt(last);
			return node;
		}

		private void ReturnToPool(MpD node)
		{
			root.pool.Add(node.Reset());
		}

		public MpD k(string b)
		{
			MpD child = TakeFromPool();
			if (child == null)
			{
				child = new MpD();
			}
			child.ioj = b;
			child.root = root;
			child.parent = this;
			child.owner = owner;

			// A key not matched in the parent's state leaves the child at state 0, so T ignores it
			// on close. Under the top object (1), "meta" starts an interchange header (2). Under a
			// group entry (7) it starts a group header (8), and under a set entry (12) a set
			// header (13).
			switch (state)
			{
				case 0:
					child.state = 1;
					break;

				case 1:
					if (b.Equals(owner.x))
					{
						child.state = 2;
						child.segment = new Msi();
					}
					else if (b.Equals(owner.R))
					{
						child.state = 6;
					}
					else if (b.Equals(owner.V))
					{
						child.state = 11;
					}
					else if (b.Equals(owner.h))
					{
						child.state = 16;
					}
					else if (owner.uXJ() != null && owner.uXJ().U(b))
					{
						// An inner trailer name starts a segment already named as the matching
						// closing marker.
						child.state = 28;
						child.segment = new Msi();
						child.segment.e("/Interchange");
					}
					break;

				case 2:
					if (b.Equals(owner.iny))
					{
						child.state = 3;
					}
					else if (b.Equals(owner.iob))
					{
						child.state = 4;
					}
					else
					{
						child.state = 5;
						child.element = new Mao();
						child.element.f(b);
					}
					break;

				case 5:
				case 10:
				case 15:
				case 20:
					if (b.Equals(owner.iny))
					{
						child.state = 24;
					}
					else if (b.Equals(owner.inz))
					{
						child.state = 23;
					}
					else if (!b.Equals(owner.d) && b.Equals(""))
					{
						child.state = 29;
					}
					break;

				case 29:
					if (b.Equals(owner.iny))
					{
						child.state = 31;
					}
					else if (b.Equals(owner.inz))
					{
						child.state = 30;
					}
					break;

				case 6:
					if (b.Length == 0)
					{
						child.state = 7;
					}
					break;

				case 7:
					if (b.Equals(owner.x))
					{
						child.state = 8;
						child.segment = new Msi();
					}
					else if (b.Equals(owner.V))
					{
						child.state = 11;
					}
					else if (owner.uXJ() != null && owner.uXJ().l(b))
					{
						child.state = 28;
						child.segment = new Msi();
						child.segment.e("/FunctionalGroup");
					}
					break;

				case 8:
					if (b.Equals(owner.iny))
					{
						child.state = 9;
					}
					else
					{
						child.state = 10;
						child.element = new Mao();
						child.element.f(b);
					}
					break;

				case 11:
					if (b.Length == 0)
					{
						child.state = 12;
					}
					break;

				case 12:
					if (b.Equals(owner.x))
					{
						child.state = 13;
						child.segment = new Msi();
					}
					else if (b.Equals(owner.h))
					{
						child.state = 16;
					}
					else if (owner.uXJ() != null && owner.uXJ().Y(b))
					{
						child.state = 28;
						child.segment = new Msi();
						child.segment.e("/TransactionSet");
					}
					break;

				case 13:
					if (b.Equals(owner.iny))
					{
						child.state = 14;
					}
					else
					{
						child.state = 15;
						child.element = new Mao();
						child.element.f(b);
					}
					break;

				case 16:
				case 22:
					if (b.Length == 0)
					{
						child.state = 17;
						child.segment = new Msi();
					}
					break;

				case 17:
				case 28:
					// desc keys are skipped, name sets the segment name, and type may turn the
					// segment into a loop. Any other key starts an element.
					if (b.Equals(owner.iny))
					{
						child.state = 18;
					}
					else if (!b.Equals(owner.d))
					{
						if (b.Equals(owner.ioa))
						{
							child.state = 19;
						}
						else
						{
							child.state = 20;
							child.element = new Mao();
							child.element.f(b);
						}
					}
					break;

				case 21:
					// Inside a loop (21), the next key opens its list, whose empty-keyed entries
					// become segments again (22 to 17).
					child.state = 22;
					break;

				case 25:
					// After a type key, an element takes components (25), one per non-desc key.
					if (!b.Equals(owner.d))
					{
						child.component = new Maq();
						child.component.f(b);
						child.state = 26;
					}
					break;

				case 26:
					if (b.Equals(owner.inz))
					{
						child.state = 27;
					}
					break;

				default:
					break;
			}
			return child;
		}

		public MpD T()
		{
			// Commits the node's result to its parent or grandparent, depending on state, then
			// pools this node and returns the parent as the new current node.
			switch (state)
			{
				case 3:
				case 9:
				case 14:
				case 19:
					parent.segment.e(this.a);
					break;

				case 4:
				{
					// The text is parsed by Mpo.x behind "UNA". Fewer than five stored characters
					// leave the delimiters unchanged.
					string text = "UNA" + this.a;
					if (text.Length >= 8)
					{
						Mpq delimiters = new Mpq();
						Mpo.x(text, delimiters);
						parent.g = delimiters;
					}
					break;
				}

				case 18:
					// A type of "Loop" discards the parent's segment and turns the parent into a
					// loop container (21).
					if (this.a.Equals("Loop"))
					{
						parent.segment = null;
						parent.state = 21;
					}
					break;

				case 5:
				case 10:
				case 15:
				case 20:
				case 25:
					// When the element has more than one repetition, jY is called before the
					// element is added to the segment.
					if (element.v() > 1)
					{
						element.jY();
					}
					parent.segment.KH(element);
					break;

				case 23:
					parent.element.B(this.a);
					break;

				case 27:
					parent.component.O(this.a);
					break;

				case 26:
					parent.element.p(component);
					break;

				case 24:
					// A type key under an element switches the element to component mode, whatever
					// the type value.
					parent.state = 25;
					break;

				case 31:
					// In a repeated-element entry, a type key marks the element node as 32, so it
					// is still added on close. Values go to the element, and each entry ends with
					// z().
					parent.parent.state = 32;
					break;

				case 30:
					parent.parent.element.B(this.a);
					break;

				case 32:
					parent.segment.KH(element);
					break;

				case 29:
					parent.element.z();
					break;

				case 2:
				case 8:
				case 13:
				case 17:
					// A header or segment is complete and left on the parent for MpB.e to return.
					parent.V = segment;
					break;

				case 28:
					parent.parent.V = segment;
					break;

				case 12:
					// A closed set, group or interchange entry yields a closing marker, unless a
					// segment such as a trailer is already waiting.
					if (parent.V == null)
					{
						parent.V = CreateTransactionSetEnd();
					}
					break;

				case 7:
					if (parent.V == null)
					{
						parent.V = CreateFunctionalGroupEnd();
					}
					break;

				case 1:
					if (parent.V == null)
					{
						parent.V = CreateInterchangeEnd();
					}
					break;

				default:
					break;
			}
			// The node is pooled before the parent is returned, so it must not be used after this
			// call.
			ReturnToPool(this);
			return parent;
		}

		private Msi CreateTransactionSetEnd()
		{
			Msi end = new Msi();
			end.e("/TransactionSet");
			return end;
		}

		private Msi CreateFunctionalGroupEnd()
		{
			Msi end = new Msi();
			end.e("/FunctionalGroup");
			return end;
		}

		private Msi CreateInterchangeEnd()
		{
			Msi end = new Msi();
			end.e("/Interchange");
			return end;
		}

		private int state = 0;

		private MpD parent = null;

		private MpD root = null;

		private Msi segment = null;

		private Mao element = null;

		private Maq component = null;

		private Ecf pool = null;

		private MpB owner = null;

		/// <summary>
		/// Key name this node was opened for.
		/// </summary>
		public string ioj = "";

		/// <summary>
		/// Scalar value for this key, set by MpB.Vg.
		/// </summary>
		public string a = "";

		public Msi V = null;

		public Mpq g = null;

		public MpD()
		{
		}
	}
}
