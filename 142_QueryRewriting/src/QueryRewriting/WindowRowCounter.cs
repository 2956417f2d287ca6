using QueryRewriting;

namespace QueryRewriting
{
	/// <summary>
	/// Value numbered by a static counter which also serves as a window frame iterator
	/// </summary>
	internal abstract class WindowRowCounter : hVu, hcV, hVN
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public WindowRowCounter() : base(counter++, 11, false) { } // --- WindowRowCounter()

		/// <summary>
		/// Returns the frame at the given nesting level
		/// </summary>
		/// <param name="depth">desired nesting level of iterator; 0 means itself</param>
		/// <returns>iterator instance</returns>
		public virtual hcV GetFrame(int depth)
		{
			// A plain counter is a single frame; only depth 0 (or less) returns itself.
			return depth <= 0 ? this : null;
		} //--- GetFrame

		/// <summary>
		/// Returns nesting level of the instance
		/// </summary>
		public virtual int GetDepth()
		{
			return 1;
		} //--- GetDepth

		/// <summary>
		/// If iterator has already been finished
		/// </summary>
		public bool IsFinished()
		{
			return finished;
		} //--- IsFinished

		/// <summary>
		/// Marks the iterator as finished
		/// </summary>
		public virtual void MarkFinished()
		{
			finished = true;
		} //--- MarkFinished

		private bool finished = false;
		private static int counter = 0;
	} //--- WindowRowCounter
}
