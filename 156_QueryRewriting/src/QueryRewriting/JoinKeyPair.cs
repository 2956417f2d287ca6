namespace QueryRewriting {
	/// <summary>
	/// Holds the two join operands taken from an exception payload by JoinInversionRule.
	/// </summary>
	sealed class JoinKeyPair {
		#region Constructor
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="d">First operand defintion.</param>
		/// <param name="f">Second operand defintion.</param>
		public JoinKeyPair(SelectQuery d,SelectQuery f) {
			leftKey = d;
			rightKey = f;
			}
		#endregion
		#region Shared support
		/// <summary>
		/// Get 1st column.
		/// </summary>
		/// <returns>Column object.</returns>
		public SelectQuery GetLeftKey() {
			return leftKey;
			}

		/// <summary>
		/// Get 2nd column.
		/// </summary>
		/// <returns>Column object.</returns>
		public SelectQuery GetRightKey() {
			return rightKey;
			}
		#endregion
		#region Data members
		// Join operands.
		private SelectQuery leftKey;
		private SelectQuery rightKey;
		#endregion
		}
	}
