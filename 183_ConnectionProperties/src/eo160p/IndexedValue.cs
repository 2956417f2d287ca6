/*
 * Holds a fixed triple of an integer index, a BOE kind and an object value, which the constructor
 * sets once and the getters only read.
 */
using global::System;
using global::System.Runtime.CompilerServices;

namespace eo160p
{
	internal sealed class IndexedValue
	{
		public IndexedValue(int index, BOE kind, object value)
		{
			this.index = index;
			this.kind = kind;
			this.value = value;
		}

		[SpecialName]
		public int GetIndex()
		{
			return this.index;
		}

		[SpecialName]
		public BOE GetKind()
		{
			return this.kind;
		}

		[SpecialName]
		public object GetValue()
		{
			return this.value;
		}

		private int index;

		private BOE kind;

		private object value;
	}
}
