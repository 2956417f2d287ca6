/*
 * Holds a resource description as six values that the constructors set and the getters read back,
 * keeps three paging values written through setters, and gives a shallow copy through Clone.
 */
namespace QueryRewriting
{


	internal sealed class ResourceInfo : Asn1Base
	{
		private int miRowCount = 0;
		private int miStartPageNumber = 0;
		/// <summary>
		/// The end index and the selected page id start at -1, while the start index starts at 0.
		/// </summary>
		private int miEndPageNumber = -1;
		private int miSelectedPageId = -1;
		private string msQueryName = "";
		private string msResultClass = "";
		private string msDescHref = "";
		/// <summary>
		/// These six fields are protected internal, so other code in the assembly can read or
		/// change them directly as well as through the getters.
		/// </summary>
		protected internal string name;
		protected internal string href;
		protected internal bool isFolder;
		protected internal bool isHidden;
		protected internal long size;
		protected internal string contentType;

		/// <summary>
		/// Values are stored by position: name takes descHREF, href takes handleName, isFolder
		/// metaNoCacheDefined, isHidden metaWasLoaded, size metaCacheDate and contentType
		/// metaCacheHost.
		/// </summary>
		public ResourceInfo(string descHREF, string handleName, bool metaNoCacheDefined, bool metaWasLoaded, long metaCacheDate, string metaCacheHost)
		{
			name = descHREF;
			href = handleName;
			isFolder = metaNoCacheDefined;
			isHidden = metaWasLoaded;
			size = metaCacheDate;
			contentType = metaCacheHost;
		}

		/// <summary>
		/// Empty strings, false and zero mean no getter returns null on a default instance.
		/// </summary>
		public ResourceInfo()
		{
			name = "";
			href = "";
			isFolder = false;
			isHidden = false;
			size = 0;
			contentType = "";
		}
		/// <summary>
		/// getter
		/// </summary>
		/// <returns></returns>
		public string GetName()
		{
			return this.name;
		}

		/// <summary>
		/// setter
		/// </summary>
		/// <param name="startPageNumber"></param>
		public void SetStartIndex(int startPageNumber)
		{
			this.miStartPageNumber = startPageNumber;
		}

		/// <summary>
		/// setter
		/// </summary>
		/// <param name="endPageNumber"></param>
		public void SetEndIndex(int endPageNumber)
		{
			this.miEndPageNumber = endPageNumber;
		}

		/// <summary>
		/// setter
		/// </summary>
		/// <param name="selectedPageId"></param>
		public void SetCount(int selectedPageId)
		{
			// SetCount stores its argument in miSelectedPageId, replacing the starting value of
			// -1.
			this.miSelectedPageId = selectedPageId;
		}
		/// <summary>
		/// getter
		/// </summary>
		/// <returns></returns>
		public string GetHref()
		{
			return this.href;
		}
		/// <summary>
		/// getter
		/// </summary>
		/// <returns></returns>
		public bool IsFolder()
		{
			return this.isFolder;
		}
		/// <summary>
		/// getter
		/// </summary>
		/// <returns></returns>
		public bool IsHidden()
		{
			return this.isHidden;
		}
		/// <summary>
		/// getter
		/// </summary>
		/// <returns></returns>
		public long GetSize()
		{
			return this.size;
		}
		/// <summary>
		/// getter
		/// </summary>
		/// <returns></returns>
		public string GetContentType()
		{
			return this.contentType;
		}

		/// <summary>
		/// MemberwiseClone copies every field value, so the copy shares the same string instances,
		/// but later writes to one object's fields do not change the other.
		/// </summary>
		public override object Clone()
		{
			return MemberwiseClone();
		}
	}

}
