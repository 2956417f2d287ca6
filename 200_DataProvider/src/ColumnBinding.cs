using System;
using System.Data.Common;

namespace DataProvider {
	/// <summary>
	/// The util class to contain the general settings.
	/// </summary>
	sealed class ColumnBinding {
		#region Properties of ColumnBinding.

		/// <summary>
		/// Gets or sets the settings of the source column.
		/// </summary>
		public ConnectionSettings5 Source;

		/// <summary>
		/// Gets or sets the settings of the destination column if it has.
		/// </summary>
		public ConnectionSettings5 Target;

		/// <summary>
		/// Gets or sets the value indicate the settings of this instance.
		/// </summary>
		/// <value>The int value denotes the settings.</value>
		public int Flags;
		#endregion

		#region Constructor of ColumnBinding.

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnBinding"/> class.
		/// </summary>
		/// <param name="source">The settings of the source column.</param>
		/// <param name="target">The settings of the destination column if it has.</param>
		/// <param name="flags">The settings of this instance.</param>
		public ColumnBinding(ConnectionSettings5 source, ConnectionSettings5 target, int flags) {
			Source = source;
			Target = target;
			Flags = flags;
		}
		#endregion

		#region Methods of ColumnBinding.

		/// <summary>
		/// Determines whether this instance contains setting(s) specified by the parameter.
		/// </summary>
		/// <param name="flags">The settings to find in this instance.</param>
		/// <returns>
		/// True if contains; otherwise false.
		/// </returns>
		/// <remarks>
		/// This is an assistant method.
		/// <para>AND logic operator is adopted while processing the settings.</para>
		/// </remarks>
		public bool HasFlag(int flags) {
			// Any shared bit counts, so a mask of several flags is true when at least one is set.
			// Flags is an int, so a mask holding the sign bit gives a negative AND result and
			// reads as false.
			bool result = (Flags & flags) > 0;
			return result;
		}
		#endregion
	}
}
