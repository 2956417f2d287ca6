/*
 * Holds what Wke reads from one definition file: the document type and version taken from the file
 * name, the standard, the root WkA record of the structure, and the Hashtable of Wks segment
 * definitions. Wkn reads all of these, resolving record tags through g(String).
 */
using System;
using System.Collections;

namespace dds240O {
	/// <summary>
	/// Holds the parsed contents of a "dd" definition file: the
	/// document type, version, standard, structure and segments.
	/// </summary>
	internal sealed class Wkq : dOt {

		/// <summary>
		/// The document type.
		/// </summary>
		private String documentType;

		/// <summary>
		/// The version of the standard.
		/// </summary>
		private String version;

		/// <summary>
		/// The standard: 0 for X12, 1 for EDIFACT.
		/// </summary>
		private int standard;

		/// <summary>
		/// The root record definition of the structure.
		/// </summary>
		private WkA structure;

		/// <summary>
		/// The segment definitions keyed by segment tag.
		/// </summary>
		private Hashtable segments;

		internal static char[] r;

		/// <summary>
		/// Returns the document type.
		/// </summary>
		public String g() {
			return this.documentType;
		}

		/// <summary>
		/// Sets the document type.
		/// </summary>
		/// <param name="documentType">The document type.</param>
		public void F(String documentType) {
			this.documentType= documentType;
		}

		/// <summary>
		/// Returns the version.
		/// </summary>
		public String d() {
			return this.version;
		}

		/// <summary>
		/// Sets the version.
		/// </summary>
		/// <param name="version">The version.</param>
		public void h(String version) {
			this.version= version;
		}

		/// <summary>
		/// Returns the standard.
		/// </summary>
		public int k() {
			return this.standard;
		}

		/// <summary>
		/// Sets the standard.
		/// </summary>
		/// <param name="standard">0 for X12, 1 for EDIFACT.</param>
		public void P(int standard) {
			// ParseFileName sets 0 or 1. When the file name matches neither pattern, nothing is
			// set, and Wkn then labels the schema X12.
			this.standard= standard;
		}

		/// <summary>
		/// Returns the root record definition.
		/// </summary>
		public WkA F() {
			return this.structure;
		}

		/// <summary>
		/// Sets the root record definition.
		/// </summary>
		/// <param name="structure">The root record definition.</param>
		public void C(WkA structure) {
			this.structure= structure;
		}

		/// <summary>
		/// Sets the segment definitions.
		/// </summary>
		/// <param name="segments">The segment definitions keyed by segment tag.</param>
		public void v(Hashtable segments) {
			this.segments= segments;
		}

		/// <summary>
		/// Returns the segment definition for the given tag.
		/// </summary>
		/// <param name="segmentTag">The segment tag.</param>
		public Wks g(String segmentTag) {
			// Looks the tag up in the table loaded by v through IIL.Q. Wkn treats a null result as
			// a missing segment and stops with an error.
			return (Wks)IIL.Q(this.segments, segmentTag);
		}
	}
}
