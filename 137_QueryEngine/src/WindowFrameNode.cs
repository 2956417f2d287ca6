namespace QueryEngine {
	/// <summary>
	/// A running window provider.
	/// </summary>
	abstract class WindowFrameNode : IntegerConstant, uhu, IValueNode {

		/// <summary>
		/// Constructor.
		/// </summary>
		public WindowFrameNode() : base(instanceCounter++, 11, false) {
		}

		// Some ID
		static int instanceCounter = 0;

		// Set to true it the last sliding window has been calculated.
		private bool finished = false;

		/// <summary>
		/// Returns the running window of the particular depth or null if there's no window.
		/// </summary>
		/// <param name="a">The window depth.</param>
		/// <returns>the running window of the particular depth or null if there's no window.</returns>
		public virtual uhu GetRange(int a) {
			// A plain frame has one level only, so any depth above zero gives null.
			uhu b = a > 0 ? null : this;
			return b;
		}

		/// <summary>
		/// Returns the running window depth.
		/// </summary>
		/// <returns>the running window depth.</returns>
		public virtual int GetMinimum() {
			int a = 1;
			return a;
		}

		/// <summary>
		/// Returns true if the running window has been finished.
		/// </summary>
		/// <returns>true if the running window has been finished.</returns>
		public bool IsBounded() {
			bool a = finished;
			return a;
		}

		/// <summary>
		/// Sets the running window to the end status.
		/// </summary>
		public virtual void MarkFinished() {
			finished = true;
		}

	}
}
