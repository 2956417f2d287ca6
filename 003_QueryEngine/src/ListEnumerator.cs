/*
 * Enumerates an ExpressionList<T> by position. MoveNext advances index from -1 and, while the
 * index stays below list.r(), reads the element by index and caches it for Current. Reset returns
 * to -1 without clearing the cached element, and Dispose does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
	internal class ListEnumerator<T> : IEnumerator<T>, IDisposable, IEnumerator
	{

		private ExpressionList<T> list;
		private int index;
		private T current;

		public ListEnumerator(ExpressionList<T> items)
		{
			list = items;
			index = -1;
			current = default(T);
		}

		public bool MoveNext()
		{
			bool moved;
			int next;
			index = next = index + 1;
			bool hasNext = next < list.r();
			if (!hasNext)
			{
				moved = false;
			}
			else
			{
				current = list[index];
				moved = true;
			}
			return moved;
		}

		public void Reset()
		{
			index = -1;
		}

		void IDisposable.Dispose()
		{

		}

		public T Current
		{
			get
			{
				T value = current;
				return value;
			}
		}

		object IEnumerator.Current
		{
			get
			{
				object value = Current;
				return value;
			}
		}
	}
}
