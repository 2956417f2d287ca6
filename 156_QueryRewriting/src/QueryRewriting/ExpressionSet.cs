/*
 * Sorted map used as a set: each key is an expression holder, and every value is the shared
 * Marker. Ordering comes from ExpressionComparer, which places empty holders first and compares
 * the rest through CompareHeldObject. When kind is 16, a non-empty candidate is rewritten through
 * the cursor and wrapped in ValueNode2 before lookup or insertion. The set also acts as a holder
 * itself and counts as empty while it has no entries.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
	internal class ExpressionSet : ComparerSortedMap<IObjectHolder2, object>, IObjectHolder2
	{
		private int kind;

		private IWriterCursor cursor;

		private static object Marker = new object();

		public ExpressionSet(int kind, IWriterCursor cursor)
			: base((IComparer<IObjectHolder2>)new ExpressionComparer(cursor))
		{
			this.kind = kind;
			this.cursor = cursor;
		}

		public virtual bool ContainsCandidate(IObjectHolder2 candidate)
		{
			if (kind == 16 && !candidate.IsHeldObjectEmpty())
			{
				candidate = new ValueNode2((object)cursor.Push(false).Tu(candidate.GetHeldObject()));
			}
			return ContainsKey(candidate);
		}

		public bool TryAdd(IObjectHolder2 candidate)
		{
			if (ContainsCandidate(candidate))
			{
				return false;
			}
			// The rewrite is repeated here because ContainsCandidate rewrote only its own copy of
			// the parameter, not this caller's candidate.
			if (kind == 16 && !candidate.IsHeldObjectEmpty())
			{
				candidate = new ValueNode2((object)cursor.Push(false).Tu(candidate.GetHeldObject()));
			}
			this.Replace22(candidate, Marker);
			return true;
		}

		public object GetHeldObject()
		{
			return null;
		}

		public void SetHeldObject(object value)
		{
		}

		public void ClearHeldObject(object value)
		{
		}

		public bool IsHeldObjectEmpty()
		{
			return GetCount() == 0;
		}

		public int CompareHeldObject(IObjectHolder2 other, IWriterCursor writerCursor)
		{
			return 0;
		}

		public int GetHeldIndex()
		{
			return NodeBase.OA.i.l();
		}

		public int GetHeldCount()
		{
			return -99;
		}

		public sealed class ExpressionComparer : IComparer<IObjectHolder2>
		{
			private IWriterCursor cursor;

			public ExpressionComparer(IWriterCursor cursor)
			{
				this.cursor = cursor;
			}

			/// <summary>
			/// Two empty holders compare equal, and an empty holder sorts before any non-empty one.
			/// Only when both are non-empty does the left holder compare itself to the right using
			/// the cursor.
			/// </summary>
			public int Compare(IObjectHolder2 left, IObjectHolder2 right)
			{
				if (left.IsHeldObjectEmpty())
				{
					return right.IsHeldObjectEmpty() ? 0 : -int.MaxValue;
				}
				return right.IsHeldObjectEmpty() ? int.MaxValue : left.CompareHeldObject(right, cursor);
			}
		}
	}
}
