namespace dlo150H {

	/// <summary>
	/// Resource message loader.
	/// </summary>
	internal class ResourceMessages {
		/// <summary>English resource identifier.</summary>
		public static string English = "en";
		/// <summary>Japanese resource identifier.</summary>
		public static string Japanese = "jp";

		// Current loading languages.
		private static string language = English;

		/// <summary>
		/// Sets load language for resource file.<br/>
		/// Please call this method first at your initializing (typically static Constructor).
		/// </summary>
		/// <param name="newLanguage">
		/// Language identifier is "en" or "jp"
		/// </param>
		public static void SetLanguage(string newLanguage) {
			// The lock is on the string currently held in the field, and assignment swaps that
			// object, so two callers can lock different objects.
			lock(language) {
				language = newLanguage;
			}
		}

	    /// <summary>
	    /// Make message using format and parameters.
	    /// </summary>
	    /// <param name="format">Message format.</param>
	    /// <param name="parameters">Parameters object array.</param>
	    /// <returns>Formatted message.</returns>
		private static string Format(string format, object[] parameters) {
			string result = "";
			// An empty format yields an empty message rather than calling string.Format.
			if(!AsH.YY(format)) {
				result = string.Format(format,parameters);
			}
			return result;
		}

	    /// <summary>
	    /// Loads message string from resource bundle.
	    /// </summary>
	    /// <param name="resources">Resource handler.</param>
	    /// <param name="key">Message key.</param>
	    /// <param name="parameters">parameter array.</param>
	    /// <returns>Resolved message.</returns>
		public static string GetMessage(VF resources, string key, object[] parameters) {
			string message = key;
			// English is the key text itself, so it is looked up only for other languages or when
			// a resource handler is present.
			if(resources!=null && !language.Equals(English)) {
				message = resources.rf(language,message);
			}
			// Formatting is skipped when there are no parameters, so braces in a message without
			// parameters are left as written; a null array throws here.
			if(parameters.Length>0) {
				message = Format(message,parameters);
			}
			return message;
		}

	    /// <summary>
	    /// Make AqH object from resource.
	    /// </summary>
	    /// <param name="resources">resource handler</param>
	    /// <param name="module">module</param>
	    /// <param name="key">message key</param>
	    /// <param name="parameters">parameters</param>
	    /// <returns>AqH object</returns>
		public static AqH CreateException(VF resources, string module, string key, object[] parameters) {
			AqH result = CreateException(resources,module,key,null,parameters);
			return result;
		}

		/// <summary>
		/// Make AqH object described some causes.
		/// </summary>
		/// <param name="resources">resource handler</param>
		/// <param name="module">module type</param>
		/// <param name="key">message key</param>
		/// <param name="cause">cause exception (nullable)</param>
		/// <param name="parameters">
		/// 	message parameters (You can write in resource using '{0}' format.
		/// 	Those {0}, {n} will be replaced by n th of this array.
		/// </param>
		/// <returns>AqH object</returns>
		public static AqH CreateException(VF resources, string module, string key, System.Exception cause, object[] parameters) {
			string message = ResourceMessages.GetMessage(resources,key,parameters);

			AqH result = new AqH(module,message,cause);
			// Extra detail from the cause is attached only when a cause is given.
			if(cause!=null) {
				result.l(AsH.iO(cause));
			}
			return result;
		}

		public ResourceMessages() {
		}
	}
}
