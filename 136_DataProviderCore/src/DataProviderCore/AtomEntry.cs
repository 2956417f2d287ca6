/*
 * Holds one Atom entry's text fields, each starting empty, plus content and links, which stay null
 * unless given.
 */
namespace DataProviderCore {
	internal class AtomEntry
	{
		public string Id = "";
		public string Title = "";
		public string Updated = "";
		public string Name = "";
		public AssociationInfo Content = null;
		public LinkCollection Links = null;
		public string Author = "";
		public string Category = "";
		public AtomEntry()
		{
		}
		public AtomEntry(AssociationInfo content) {
			Content = content;
		}
	}
}
