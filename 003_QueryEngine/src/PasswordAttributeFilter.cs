/*
 * Swaps any PasswordPropertyTextAttribute for its Yes or No instance according to showPassword, so
 * a property grid masks or reveals the value; other attributes pass through unchanged.
 */
using System;
using System.ComponentModel;

using System.Windows.Forms;

namespace QueryEngine {
	internal sealed class PasswordAttributeFilter : IAttributeFilter {
		public bool showPassword = false;
		public PasswordAttributeFilter() {
			this.showPassword = false;
		}
		public Attribute ReplaceAttribute(Attribute attribute) {
			if (attribute is PasswordPropertyTextAttribute) {
				if (this.showPassword)
					return PasswordPropertyTextAttribute.No;
				else
					return PasswordPropertyTextAttribute.Yes;
			}
			return attribute;
		}
	}
}
