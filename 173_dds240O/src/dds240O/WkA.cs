/*
 * Describes one record of a structure tree: a tag name, the minimum and maximum number of times it
 * may occur, and an optional ordered list of child records. Wke.B fills it in from an ID / MIN /
 * MAX / LEVEL block, and Wkn reads it back to build segments and loops.
 */
using System;

namespace dds240O {
	/// <summary>
	/// Contains the definition of a record.
	/// </summary>
	internal sealed class WkA : dOt {

		/// <summary>
		/// The tag name.
		/// </summary>
		private String tagName;

		/// <summary>
		/// The minimum bound on the number of times this segment can appear in its parent.
		/// </summary>
		private int minimumCount;

		/// <summary>
		/// The maximum bound on the number of times this segment can appear in its parent.
		/// </summary>
		private int maximumCount;

		/// <summary>
		/// The set of this RecordDef's children.
		/// </summary>
		private dRs children;

		/// <summary>
		/// Returns the Tag name.
		/// </summary>
		public String g() {
			return this.tagName;
		}

		/// <summary>
		/// Sets the tag name.
		/// </summary>
		/// <param name="tagName">New name for this RecordDef's tag.</param>
		public void F(String tagName) {
			this.tagName= tagName;
		}

		/// <summary>
		/// Returns the minimum bound as an int.
		/// </summary>
		public int a() {
			return this.minimumCount;
		}

		/// <summary>
		/// Sets the minimum bound.
		/// </summary>
		/// <param name="minBound">Value to set the minimum bound to.</param>
		public void v(int minBound) {
			this.minimumCount= minBound;
		}

		/// <summary>
		/// Returns the maximum bound as an int.
		/// </summary>
		public int T() {
			return this.maximumCount;
		}

		/// <summary>
		/// Sets the maximum bound.
		/// </summary>
		/// <param name="maxBound">Value to set the maximumn bound to.</param>
		public void J(int maxBound) {
			this.maximumCount= maxBound;
		}

		/// <summary>
		/// Returns the set of children records for this RecordDef.
		/// </summary>
		public dRs m() {
			return this.children;
		}

		/// <summary>
		/// Adds a child to the set of children.
		/// </summary>
		/// <param name="child">The child record definition.</param>
		public void o(WkA child) {
			// The child list is created only when the first child is added, so a leaf record keeps
			// a null list and m() returns null for it.
			if (this.children == null) {
				this.children= new dRs();
			}
			this.children.Add(child);
		}

		/// <summary>
		/// Returns true if there are children in this RecordDef.
		/// </summary>
		public bool d() {
			// This test covers both the null list of a leaf and an empty list, so callers should
			// check d() before walking m().
			if (this.children != null && this.children.Count > 0) {
				return true;
			}
			return false;
		}
	}
}
