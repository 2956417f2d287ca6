/*
 * Holds an element count and a ten-slot array of long values; creating a stack and calling
 * Initialize both reset the count to zero and allocate a fresh array.
 */
namespace ConnectionProperties
{
	internal sealed class LongStack
	{
		//*****************************************************************************
		//	constructor
		//*****************************************************************************

		/// <summary> construct </summary>
		public LongStack()
		{
			Initialize();
		}

		/// <summary>
		/// Allocating a new array, rather than clearing the old one, means any values held before
		/// this call are dropped.
		/// </summary>
		public void Initialize()
		{
			// records
			m_size = 0;
			m_timeStamp = new long[10];
		}

		// ************************************************************************************* //
		//	attribute
		// ************************************************************************************* //

		private int m_size = 0;
		private long[] m_timeStamp = null;
	}
}
