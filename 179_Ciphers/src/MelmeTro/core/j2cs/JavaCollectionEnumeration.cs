/*
 * Wraps a collection's enumerator as a Java-style enumeration by reading one element ahead. The
 * constructor and each NextElement call advance the enumerator, and HasMoreElements only reports
 * the result of the latest MoveNext.
 */
using System.Collections;

namespace MelmeTro.core.j2cs
{
	/// <summary>Adapts a C# collection enumerator and makes it a Java enumeration</summary>
	public class JavaCollectionEnumeration : JavaEnumeration
	{
		private System.Collections.IEnumerator collectionIterator;

		private bool hasMoreElements;

		public JavaCollectionEnumeration(ICollection col)
		{
			collectionIterator = col.GetEnumerator();
			// Prefetching here lets an empty collection report no elements before any NextElement
			// call.
			hasMoreElements = collectionIterator.MoveNext();
		}

		public object NextElement()
		{
			object o = null;
			if (!hasMoreElements)
				throw new Ciphers.EnumerationException();
			else
			{
				o = this.collectionIterator.Current;
				// Advance after reading Current so the next HasMoreElements call is already
				// answered.
				hasMoreElements = this.collectionIterator.MoveNext();
			}
			return o;
		}

		public bool HasMoreElements()
		{
			bool b = hasMoreElements;
			return b;
		}
	}
}
