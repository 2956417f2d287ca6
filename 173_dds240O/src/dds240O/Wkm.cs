/*
 * Small factories for building the XML node objects (WtU attributes and Wtn elements) directly in
 * code, without parsing.
 */
using System;
using System.Xml.XPath;

namespace dds240O {
	/// <summary>
	/// Utility methods for working with the DOM node tree.
	/// </summary>
	internal sealed class Wkm {

		/// <summary>
		/// Creates an Attr instance with the given name and value.
		/// </summary>
		public static WtU Q(String name, String value) {
			WtU attr= new WtU(name, "", "", value);
			return attr;
		}

		/// <summary>
		/// Creates an Attr instance with the given name and value.
		/// </summary>
		public static WtU x(String name, int value) {
			// The int is turned into text by string concatenation, so 5 becomes "5".
			WtU attr= new WtU(name, "", "", value+"");
			return attr;
		}

		/// <summary>
		/// Creates an Element instance with the given name and text value.
		/// </summary>
		public static Wtn U(String tagName, dRs attributes, String value) {
			Wtn tag= new Wtn(null, "", tagName, "", tagName, attributes, new dRs(), 0, 0);
			tag.Pe(value);
			return tag;
		}
	}
}
