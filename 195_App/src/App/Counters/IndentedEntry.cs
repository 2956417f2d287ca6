/*
 * Renders this Node as text by passing it and its Level to a Formatter.
 */
using System.Data.Common;
using System.Data.Odbc;
using System.Resources;

namespace App.Counters {
	internal class IndentedEntry : Node {
		/// <summary>
		/// Defaults to 1 and is read on each ToString call.
		/// </summary>
		internal int Level = 1;
		
		internal IndentedEntry() {}
		
		public override string ToString() {
			Formatter formatter = new Formatter(this, Level);
			string text = formatter.ToString();
			return text;
		}
	}
}
