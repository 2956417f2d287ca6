/*
 * One segment definition: its tag and its ordered element list, filled by Wke.d and read by
 * Wkn.ForElements.
 */
using System;

namespace dds240O {
	/// <summary>
	/// Represents a segment with elements.
	/// </summary>
	internal sealed class Wks : dOt {

		/// <summary>
		/// The segment / composite tag.
		/// </summary>
		private String segmentTag;

		/// <summary>
		/// The  set of Element instances that comprise the
		/// elements of this segment.
		/// </summary>
		private dRs elements= new dRs();

		/// <summary>
		/// Constructs a Segment with the given name.
		/// </summary>
		/// <param name="segmentTag">The segment tag.</param>
		public Wks(String segmentTag) {
			this.segmentTag= segmentTag;
		}

		/// <summary>
		/// Returns the segment tag.
		/// </summary>
		public String n() {
			return this.segmentTag;
		}

		/// <summary>
		/// Returns the set of elements for this segment.
		/// </summary>
		public dRs B() {
			return this.elements;
		}

		/// <summary>
		/// Adds the given element definition to the set of elements for
		/// this segment.
		/// </summary>
		/// <param name="newElement">The new Element instance to add to the element set.</param>
		public void F(WkU newElement) {
			// Elements stay in the order they were parsed, and that order becomes the field order
			// in the schema.
			this.elements.Add(newElement);
		}
	}
}
