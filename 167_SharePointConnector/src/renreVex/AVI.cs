/*
 * Keeps AVU records in a position-indexed list that grows on demand, padding gaps with nulls, and
 * tracks the highest index touched, which is -1 while empty. s fetches or creates a record, G
 * clears one and recomputes the highest index, and Clone copies every record through AVU.Clone
 * while sharing the same AVY owner.
 */
namespace renreVex {
	using System;
	using System.Collections;
	using System.Runtime.CompilerServices;

	internal sealed class AVI : IEnumerable, ICloneable {
		private ArrayList records;
		private Int32 highestIndex;
		private AVY descriptor;

		public AVI( AVY owner ) {
			this.Reset();
			descriptor = owner;
		}

		public AVU s( System.Int32 index, System.Boolean create ) {
			AVU avu;
			// An index past the end pads with nulls: with 2 slots, index 5 adds 4, giving 6. A
			// negative index throws from the ArrayList indexer.
			if ( index >= this.records.Count ) {
				this.records.AddRange( new System.Object[ index + 1 - this.records.Count ] );
			}
			avu = ( this.records[ index ] as AVU );
			if ( avu == null && create ) {
				this.records[ index ] = ( avu = new AVU( descriptor, index ) );
			}
			// This runs even when no record was created, so a plain lookup also raises the highest
			// index.
			if ( index > this.highestIndex ) {
				this.highestIndex = index;
			}
			return avu;
		}

		public void G( System.Int32 index ) {
			// Slot 0 is never cleared here. The scan below finds the last non-null slot, so [a, b,
			// null, c] with index 3 leaves a highest index of 1; the list is not shrunk.
			if ( index > 0 && index < this.records.Count ) {
				this.records[ index ] = null;
				Int32 num = this.records.Count - 1;
				while ( num > 0 && this.records[ num ] == null ) {
					num--;
				}
				this.highestIndex = num;
				if ( this.highestIndex < 1 ) {
					this.highestIndex = 0;
				}
			}
		}

		[SpecialName]
		public Int32 h() {
			return this.highestIndex;
		}

		/// <summary>
		/// Sets highestIndex to count and nulls every slot from count-1 upward, without shrinking
		/// the list. A count of 0 starts at slot 0.
		/// </summary>
		[SpecialName]
		public void I( Int32 count ) {
			this.highestIndex = count;
			Int32 i = Math.Max( count - 1, 0 );
			while ( i < this.records.Count ) {
				this.records[ i ] = null;
				i++;
			}
		}

		public void m() {
			this.Reset();
		}

		public Object Clone() {
			AVI avi = new AVI( descriptor );
			avi.highestIndex = highestIndex;
			avi.records = new System.Collections.ArrayList();
			for ( System.Int32 i = 0; i < records.Count; i++ ) {
				Object item = records[ i ];
				if ( item is AVU ) {
					avi.records.Add( ( ( AVU )item ).Clone() as AVU );
				} else {
					avi.records.Add( item );
				}
			}
			return avi;
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return this.records.GetEnumerator();
		}

		private void Reset() {
			if ( this.records == null ) {
				this.records = new System.Collections.ArrayList();
			}
			this.records.Clear();
			this.highestIndex = -1;
		}
	}
}
