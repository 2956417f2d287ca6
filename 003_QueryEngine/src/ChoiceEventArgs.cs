/*
 * Event data with a property name and its named options; handlers set Accepted, which starts
 * false, and Message to report back. Message and PropertyName read as empty rather than null.
 */
using System;
using System.Collections.Generic;


namespace QueryEngine {
	internal class ChoiceEventArgs : EventArgs {
		private String propertyName;
		private Dictionary<String, String> options;
		private bool accepted;
		private String message;

		internal ChoiceEventArgs(String propertyName, Dictionary<String, String> options) {
			this.propertyName = propertyName;
			// The dictionary is stored as given, so later changes to it show through Options.
			this.options = options;
			this.accepted = false;
			this.message = "";
		}


		public bool Accepted {
			get {
				return this.accepted;
			}
			set {
				this.accepted = value;
			}
		}

		public String Message {
			get {
				return this.message == null ? "" : this.message;
			}
			set {
				this.message = value;
			}
		}



		public String PropertyName {
			get {
				return this.propertyName == null ? "" : this.propertyName;
			}
		}

		public Dictionary<String, String> Options {
			get {
				return options;
			}
		}
	}
}
