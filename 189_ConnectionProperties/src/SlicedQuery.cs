using System;
using System.Linq;

namespace ConnectionProperties
{
	// H-slice cell iterator
	internal sealed class SlicedQuery : QueryResult, IFlagSet {

		// constructor
		public SlicedQuery( IDocumentSession session, ResultMetadata[] slices, FilterBuilder filter, bool scanOption, ITokenReader tokenReader, IContextFactory contextFactory, int fetchSize, bool directExecution ) 
		{
			this.session = session;
			this.scanOption = scanOption;
			this.filter = filter;
			this.tokenReader = tokenReader;
			this.contextFactory = contextFactory;
			this.fetchSize = fetchSize;
			this.directExecution = directExecution;

			rowSet = new RowSet( session.df() );			

			// Tries pending slice sets until one composes with columns; a null slice set ends the
			// loop with no result.
			while ( slices != null && !Compose( slices, true ) )
				slices = NextSlices();

			columns = ( result == null ) ? null : result.GetColumns();
		}

		private bool Compose( ResultMetadata[] slices, bool initializeMetadata ) {
			Uwt commands = new UwF();

			IErrorSink sink = ApplyArguments.X( session.df().UW() );
			sink.LO( "Executing h-sliced query! Composing united result set with slices", (UzH)1 );

			for ( int index = 0;  index < slices.Length;  index++ ) {
				ResultMetadata slice = slices[index];
				commands.y( slice.l() );

				sink.LO( index, slice.N().ToString() );
			}

			SlicedResultSet sliced = new SlicedResultSet( commands.G(), tokenReader, contextFactory, fetchSize, session, directExecution, rowSet, initializeMetadata );
			// When metadata is required, a set with no columns counts as failed so the constructor
			// moves on to the next set.
			result = ( initializeMetadata && sliced.GetColumns() == null ) ? null : sliced;
			return ( result != null );
		}

		// retrieves next set of execution steps
		private ResultMetadata[] NextSlices() {
			IErrorSink sink = ApplyArguments.X( session.df().UW() );
			
			// Pn tells whether slices are still pending for this filter; otherwise the iteration
			// ends.
			if ( !session.df().Pn( filter.D() ) ) {
				sink.LO( "There are no pending slices", (UzH)0 );
				return null;
			}

			sink.LO( "Continue with pending slices", (UzH)0 );

			IScanResult scan = session.xh( this.scanOption, true, filter );

			ResultMetadata[] slices = scan.dd();
			return ( slices == null || slices.Length == 0 ) ? null : slices;
		}


		public bool IsBuffered() {
			bool buffered = false;
			return buffered;
		}


		// scroll to the next row, or fetch next sliced data set automatically if necessary
		public bool AdvanceWithRefill() {

			while ( result != null ) {

				if ( result.AdvanceWithinSlices() )
					return true;
				
				result.CloseAll();
				result = null;

				System.Exception error = null;
				bool found;

				IErrorSink sink = ApplyArguments.X( session.df().UW() );
				try {
					sink.dR( "Look for pending slices." );

					ResultMetadata[] slices = NextSlices();
					// Later sets skip metadata initialization and reuse the columns read by the
					// constructor.
					found = slices != null && Compose(slices, false) && result != null;
				}
				catch ( System.Exception ex ) {
					error = ex;
					throw; 
				}
				finally {
					sink.IZ( error, null );
				}

				if ( found ) {
					// A freshly composed set must be given the writer before it is positioned,
					// which runs its first slice.
					result.BindParameters(writer);
					result.TryFetch( -1 );
				}
			}

			return false;
		}


		// scroll to the specified absolute position (if possible)
		public bool TryFetch( int position ) {
			if ( position == -1 ) {
				if ( result != null && result.TryFetch( position ) ) {
					return true;
				}

				return AdvanceWithRefill() && result != null && result.TryFetch( -2 );
			}

			return false;
		}


		// release iterator resources
		public void CloseAll() { 
			rowSet.Clear();

			if ( result != null ) {
				result.CloseAll();
				result = null;
			}

			// Releases the pending-slice state tied to this filter even when no result is open.
			session.df().PE( filter.D() );
		}


		// retrieve name/alias/size of the columns in output
		public ColumnInfo[] GetColumns() { 
			ColumnInfo[] value = columns; 
			return value; 
		}


		// fetch data from the column value
		public object GetValue( int index ) { 
			object value = result != null ? result.GetValue( index ) : null;  
			return value; 
		}


		// fetch data from the column value
		public object GetValueAt( int index, int option ) { 
			object value = result != null ? result.GetValueAt( index, option ) : null;  
			return value; 
		}


		// number of columns in result iterator
		public int GetColumnCount() { 
			int count = columns != null ? columns.Length : 0;  
			return count; 
		}


		// return number of rows in result iterator (if possible)
		public int GetRowCount() { 
			int count = result != null ? result.GetRowCount() : 0;  
			return count; 
		}


		// bind the output writer to the result set
		public void BindParameters( IPathWriter writer ) { 
			this.writer = writer;

			if ( result != null )
				result.BindParameters( writer ); 
		}


		public bool HasFlag( int flag ) {
			// Only flag value -1 is reported as set.
			bool value = ( flag == -1 );
			return value;
		}


		// result set size (if applicable)
		public int GetFlagCount() { 
			int count = ( result == null ) ? 0 : result.GetRowCount(); 
			return count;
		}

		public void SetFlagCount( int count ) {}

		public int GetFlagIndex() {
			int index = 1;
			return index;
		}


		public bool IsFlagSet() {
			bool value = ( result != null );
			return value;
		}

		public bool IsFlagCleared() {
			bool value = ( result != null );
			return value;
		}

		public bool IsFlagPending() {
			bool value = true;
			return value;
		}

		private QueryResult result;
		private IDocumentSession session;
		private bool scanOption;
		private FilterBuilder filter;
		private ITokenReader tokenReader;
		private IContextFactory contextFactory;
		private int fetchSize;
		private bool directExecution;
		private ColumnInfo[] columns;
		private IPathWriter writer;

		private RowSet rowSet;
	}
}
