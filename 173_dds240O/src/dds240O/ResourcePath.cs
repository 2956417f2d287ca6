namespace dds240O {
	internal sealed class ResourcePath {
		public string Name, Id, Folder, Alias;

		public ResourcePath() { Name = Id = Folder = Alias = ""; }

		public ResourcePath(string name) { Name = name; Id = Folder = ""; Alias = name; }

		public ResourcePath(string id, string name, string folder, string alias) {
			Name = name; Id = id; Folder = folder; Alias = alias;
		}

		/// <summary>
		/// Joins Folder and Name with one slash unless Folder is empty or already ends in "/"; for
		/// example, Folder "img" and Name "a.png" give "img/a.png".
		/// </summary>
		public string GetFullPath() {
			var path = Name;

			if (Folder.Length > 0 && !Folder.EndsWith("/"))
				path = "/" + path;

			path = Folder + path;

			string result = path;

			return result;
		}

		public bool Matches(string value) {
			// The full-path check passes value first, the reverse of the argument order used for
			// Alias and Name.
			bool result = OFI.v(Alias, value) || OFI.v(Name, value) || OFI.v(value, GetFullPath());
			return result;
		}
	}
}
