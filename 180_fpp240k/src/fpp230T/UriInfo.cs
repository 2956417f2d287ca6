namespace fpp230T {
	/// <summary> 
	/// UriInfo contains the components of a URI. 
	/// </summary> 
	internal sealed class UriInfo { 
		public string Relative; 
		/// <summary> 
		/// The scheme of the URI. 
		/// </summary> 
		public string Scheme; 
		/// <summary> 
		/// The authority of the URI. 
		/// </summary> 
		public string Authority; 
		/// <summary> 
		/// The path of the URI. 
		/// </summary> 
		public string Path;  
		public UriInfo() { 
			Relative = "";

			Scheme = ""; 
			Authority = ""; 
			Path = ""; 
		} 

		/// <summary>
		/// Single-argument form uses the same string as both Relative and Path.
		/// </summary>
		public UriInfo(string b) { 
			Relative = b;
			Scheme = ""; 
			Authority = ""; 
			Path = b;
		} 

		public UriInfo(string b, string dg, string eY, string gH) { 
			Relative = dg;
			 Scheme = b; 
			Authority = eY; 
			Path = gH; 
		}

		/// <summary>
		/// Inserts a slash only when Authority is non-empty and lacks a trailing one, e.g. "a.b" +
		/// "x" gives "a.b/x"; with an empty Authority the result is just Relative.
		/// </summary>
		public string GetFullPath() { 
			string gu = Relative;
			if (Authority.Length > 0 && !Authority.EndsWith("/")) { 
				gu = "/" + gu;
			} 
			gu = Authority + gu;
			return gu; 
		} 

		public bool Matches(string A) { 
			// The full path is passed as the second argument, while Path and Relative are passed
			// first.
			return eeF.N(Path, A) || eeF.N(Relative, A) || eeF.N(A, GetFullPath());
		} 
	} 
} 
