/*
 * Carries the properties of one SharePoint list as strings, from the moment ListsOperation builds
 * it in OnListRow until WriteList copies each property to an output.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;

namespace SharePointProvider
{
	internal sealed class ListInfo 
	{
		
		/// <summary>
		/// Every property is a string, including counts, dates and true/false flags, and each
		/// starts empty, so a property that is never set is written as an empty output.
		/// </summary>
		public string Title = "";
		
		public string Version = "";
		
		public string Url = "";
		
		public string Description = "";
		
		public string EmailAlias = "";
		
		public string Id = "";
		
		public string ImageUrl = "";
		
		/// <summary>
		/// Holds the item count already formatted as decimal text, for example "42".
		/// </summary>
		public string ItemCount = "";
		
		public string ItemDeleted = "";
		
		public string ItemModified = "";
		
		public string SendToUrl = "";
		
		/// <summary>
		/// When ListsOperation fills this, it holds the template name, not the template number.
		/// </summary>
		public string BaseTemplate = "";
		
		public string Created = "";
		
		public string AllowDeletion = "";
		
		public string AllowMultiResponses = "";
		
		public string Direction = "";
		
		public string EnableAssignedToEmail = "";
		
		public string EnableAttachments = "";
		
		public string EnableModeration = "";
		
		public string EnableVersioning = "";
		
		public string Hidden = "";
		
		public string MultipleDataList = "";
		
		public string Ordered = "";
		
		public string ShowUser = "";
		
		public string DefaultViewUrl = "";
		
		/// <summary>
		/// Leaves every property at its empty default.
		/// </summary>
		internal ListInfo() 
		{
		}
		
		/// <summary>
		/// Parameters are assigned by position in field order, so a caller must pass the values in
		/// exactly this order; ListsOperation passes the DefaultViewUrl attribute for both url and
		/// defaultViewUrl.
		/// </summary>
		internal ListInfo(string title, string version, string url, string description, string emailAlias, string id, string imageUrl, string itemCount, string itemDeleted, string itemModified, string sendToUrl, string baseTemplate, string created, string allowDeletion, string allowMultiResponses, string direction, string enableAssignedToEmail, string enableAttachments, string enableModeration, string enableVersioning, string hidden, string multipleDataList, string ordered, string showUser, string defaultViewUrl) 
		{
			Title = title;
			Version = version;
			Url = url;
			Description = description;
			EmailAlias = emailAlias;
			this.Id = id;
			ImageUrl = imageUrl;
			ItemCount = itemCount;
			ItemDeleted = itemDeleted;
			ItemModified = itemModified;
			this.SendToUrl = sendToUrl;
			BaseTemplate = baseTemplate;
			this.Created = created;
			this.AllowDeletion = allowDeletion;
			AllowMultiResponses = allowMultiResponses;
			Direction = direction;
			EnableAssignedToEmail = enableAssignedToEmail;
			this.EnableAttachments = enableAttachments;
			EnableModeration = enableModeration;
			EnableVersioning = enableVersioning;
			Hidden = hidden;
			MultipleDataList = multipleDataList;
			Ordered = ordered;
			this.ShowUser = showUser;
			DefaultViewUrl = defaultViewUrl;
		}
	}
}
