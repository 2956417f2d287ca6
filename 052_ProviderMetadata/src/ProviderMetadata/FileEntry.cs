namespace ProviderMetadata
{
	/// <summary>
	/// A container for File Info
	/// </summary>
	internal class FileEntry {

		private string path;
		private string name;
		private string type;
		private string contentType;

		/// <summary>
		/// Constructor
		/// </summary>
		public FileEntry() {
		}

		public FileEntry(string path, string contentType) {
			this.path = path;
			this.contentType = contentType;
			this.name = "";
			this.type = "";
		}

		/// <returns> Returns the type. </returns>
		public string GetDisplayName() {
			return type;
		}
		/// <param name="type">
		///            The type to set. </param> 
		public void SetDisplayName(string type) {
			this.type = type;
		}

		/// <returns> Returns the name. </returns>
		public string GetFolder() {
			return name;
		}
		/// <param name="name">
		///            The name to set. </param> 
		public void SetFolder(string name) {
			this.name = name;
		}

		/// <param name="path">
		///            The path to set. </param> 
		public void SetPath(string path) {
			this.contentType = path;
		}

		/// <returns> Returns the path. </returns>
		public string GetName() {
			return path;
		}
		/// <param name="path">
		///            The path to set. </param> 
		public void SetName(string path) {
			this.path = path;
		}
	}
}
