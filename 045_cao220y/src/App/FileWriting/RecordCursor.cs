/*
 * Keeps a long value either in a private field, when G is null, or through G.S and G.C at offset Q
 * plus 8, so both paths must use that same offset. Advance moves Q in steps of 12.
 */
using System.Data.Common;
using System.Data.SqlTypes;

namespace App.FileWriting
{
	internal sealed class RecordCursor : PositionedRecord
	{
		private long localValue;
		public RecordCursor( RecordSource source, int position ) : base( source, position )
		{
		}
		public RecordCursor() : base()
		{
		}
		public long GetValue()
		{
			long result;
			// With no G, the value lives only in localValue.
			bool hasSource = !( G == null );
			if ( !hasSource )
			{
				result = localValue;
			}
			else
			{
				result = G.S( this.Q + 8 );
			}
			return result;
		}
		public void SetValue( long value )
		{
			bool hasSource = !( G == null );
			if ( !hasSource )
			{
				this.localValue = value;
			}
			else
			{
				G.C( this.Q + 8, value );
			}
		}
		public static RecordSnapshot CreateSnapshot( RecordCursor cursor )
		{
			RecordSnapshot snapshot = new RecordSnapshot( cursor.G, cursor.Q );
			return snapshot;
		}
		public int Advance( int count )
		{
			// For example, Q of 0 with Advance(2) becomes 24, and 24 is returned.
			this.Q = this.Q + count * 12;
			int position = this.Q;
			return position;
		}
	}
}
