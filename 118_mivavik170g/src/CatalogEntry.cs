/*
 * Holds a catalog item's name, owner, folder and display name, and builds its folder-qualified
 * path for text matching.
 */
using System;
namespace mivavik170g
{
	internal sealed class CatalogEntry
	{
	    public string Name,Owner,Folder,DisplayName;
		public CatalogEntry() { Name = ""; Owner = ""; Folder=""; DisplayName = ""; }
		public CatalogEntry(string name) { Name = name; Owner = ""; Folder = ""; DisplayName = name; }
		public CatalogEntry(string owner, string name, string folder, string displayName) { Name=name; Owner=owner; Folder=folder; DisplayName=displayName; }
		public string FullPath()
		{
		    // Inserts a slash only when Folder is non-empty and lacks one: "docs" with "a" gives
		    // "docs/a", "docs/" gives "docs/a", and an empty Folder gives just "a".
		    var path = Name; if (Folder.Length>0 && !Folder.EndsWith("/")) path = "/"+path; path = Folder+path; return path;
		}
		/// <summary>
		/// Tries DisplayName, then Name, then the full path, stopping at the first true result.
		/// </summary>
		public bool Matches(string text) { return CSP.Y(DisplayName,text) || CSP.Y(Name,text) || CSP.Y(text,this.FullPath()); }
	}
}
