/*
 * Holds an asset's name, category, folder and key, and tests a path string against the key, the
 * name, or the folder-joined path.
 */
namespace TwitterConnector
{
    internal sealed class AssetLocator
	{
		public AssetLocator()
		{
			this.Name = "";
			this.Category = "";
			this.Folder = "";
			this.Key = "";
		}

		/// <summary>
		/// The one string serves as both Name and Key, so Matches can succeed on either.
		/// </summary>
		public AssetLocator(string strItem)
		{
			this.Name = strItem;
			this.Category = "";
			this.Folder = "";
			this.Key = strItem;
		}

		public AssetLocator(string strType, string strName, string strPath, string strKey)
		{
			this.Name = strName;
			this.Category = strType;
			this.Folder = strPath;
			this.Key = strKey;
		}

		public string BuildPath()
		{
			string text = this.Name;
			// A slash is added only between a non-empty folder without one, e.g. "a" and "b" give
			// "a/b".
			if (this.Folder.Length > 0 && !this.Folder.EndsWith("/"))
			{
				text = "/" + text;
			}
            text = this.Folder + text;
			return text.ToString();
		}

		public bool Matches(string strPath)
		{
            // Checks stop at the first true result; the built path is passed as the second
            // argument, unlike the other two checks.
            return PathUtils.j(Key, strPath) || PathUtils.j(Name, strPath) || PathUtils.j(strPath, BuildPath());
		}

		public string Name;

		public string Category;

		public string Folder;

		public string Key;
	}
}
