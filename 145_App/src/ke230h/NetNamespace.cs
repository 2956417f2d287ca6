/*
 * Holds a namespace uri and prefix pair, exposes both through getters, matches string arguments
 * against the uri, and renders the pair as attribute-style text of the form :prefix="uri".
 */
namespace ke230h {
	
	internal sealed class NetNamespace : aVD {
	
		private string uri;
		private string prefix;
	
		public NetNamespace() : this("", "") {
		}
	
		public NetNamespace(string uri, string prefix) {
			this.uri = uri;
			this.prefix = prefix;
		}
	
		public string GetUri() {
			string retVal = uri;
	 		
	 		return retVal;
	 		
		}
	
		public string GetPrefix() {
			string retVal = prefix;
	 		
	 		return retVal;
	 		
		}
	
		public override bool Equals(object other) {
			string otherText;
			bool retVal;
	 		
			// A non-string argument falls back to the base comparison. For a string, both branches
			// match exactly when the text equals uri, since the colon branch adds the same prefix
			// to each side.
			if (!(other is string))
				retVal = base.Equals(other);
	 		else {
				otherText = (string) other;
				if (otherText.IndexOf(':') > 0)
	 				retVal = (prefix + ":" + otherText).Equals(prefix + ":" + uri);
	 			else
	 				retVal = otherText.Equals(uri);
	 		}
	 		
	 		return retVal;
	 		
		}
	
		public override int GetHashCode() {
			int retVal = base.GetHashCode();
	 		
	 		return retVal;
	 		
		}
	
		public override string ToString() {
			aVa stringBuilder = new aVa();
			string retVal;
	 		
			stringBuilder.FR("");
			// With prefix "x" and uri "u", the pieces passed are ":x" then "=\"u\""; prefix
			// "xmlns" omits the ":x" piece.
			if (!prefix.Equals("xmlns"))
				stringBuilder.FR(":" + prefix);
			stringBuilder.FR("=\"" + uri + "\"");
			retVal = stringBuilder.ToString();
	 		
	 		return retVal;
	 		
		}
	
		public override object Clone() {
			// The shallow copy shares the same two strings with the source.
			object retVal = MemberwiseClone();
	 		
	 		return retVal;
	 		
		}
	
	}
	
	
}
