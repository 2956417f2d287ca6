/*
 * Holds one element definition: a name, a usage character, minimum and maximum lengths and a data
 * type. When the element is a composite, it also holds an ordered list of component elements.
 * Wke.x fills it in, Wks collects it, and Wkn turns it into a simple or composite schema field. A
 * composite is recognised by R(), which is true when it has components.
 */
using System;

namespace dds240O {
	/// <summary>
	/// Contains the definition of an element or composite.
	/// </summary>
	internal sealed class WkU : dOt {

		/// <summary>
		/// The element name.
		/// </summary>
		private String name;

		/// <summary>
		/// The element data type.
		/// </summary>
		private String dataType;

		/// <summary>
		/// The usage character of the element.
		/// </summary>
		private char usage= '\0';

		/// <summary>
		/// The minimum length.
		/// </summary>
		private int minLength= 1;

		/// <summary>
		/// The maximum length.
		/// </summary>
		private int maxLength= 1;

		/// <summary>
		/// The components of a composite.
		/// </summary>
		private dRs components= null;

		/// <summary>
		/// Returns the element name.
		/// </summary>
		public String F() {
			return this.name;
		}

		/// <summary>
		/// Sets the element name.
		/// </summary>
		/// <param name="name">The element name.</param>
		public void m(String name) {
			this.name= name;
		}

		/// <summary>
		/// Returns the usage character.
		/// </summary>
		public char a() {
			return this.usage;
		}

		/// <summary>
		/// Sets the usage character.
		/// </summary>
		/// <param name="usage">The usage character.</param>
		public void l(char usage) {
			this.usage= usage;
		}

		/// <summary>
		/// Returns the minimum length.
		/// </summary>
		public int n() {
			return this.minLength;
		}

		/// <summary>
		/// Sets the minimum length.
		/// </summary>
		/// <param name="minLength">The minimum length.</param>
		public void B(int minLength) {
			this.minLength= minLength;
		}

		/// <summary>
		/// Returns the maximum length.
		/// </summary>
		public int l() {
			return this.maxLength;
		}

		/// <summary>
		/// Sets the maximum length.
		/// </summary>
		/// <param name="maxLength">The maximum length.</param>
		public void v(int maxLength) {
			this.maxLength= maxLength;
		}

		/// <summary>
		/// Returns the element data type.
		/// </summary>
		public String k() {
			return this.dataType;
		}

		/// <summary>
		/// Sets the element data type.
		/// </summary>
		/// <param name="dataType">The element data type.</param>
		public void d(String dataType) {
			this.dataType= dataType;
		}

		/// <summary>
		/// Returns true if this element is a composite with components.
		/// </summary>
		public bool R() {
			// True only when at least one component has been added with w(). An element with no
			// components counts as simple, whatever its data type.
			return this.components != null && this.components.Count > 0;
		}

		/// <summary>
		/// Returns the components of this composite.
		/// </summary>
		public dRs x() {
			return this.components;
		}

		/// <summary>
		/// Adds a component to this composite and clears its data type.
		/// </summary>
		/// <param name="component">The component to add.</param>
		public void w(WkU component) {
			if (this.components == null) {
				this.components= new dRs();
			}
			this.components.Add(component);
			// A composite has no data type of its own, so adding any component blanks the type.
			// Wke.x never sets a type on the composite path, so the blank type stays.
			this.dataType= "";
		}
	}
}
