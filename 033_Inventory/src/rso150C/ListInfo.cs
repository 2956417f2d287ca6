/*
 * Holds the properties of one SharePoint list as strings; JtJ.t builds it and JtJ.WriteList writes
 * it field by field.
 */
namespace rso150C
{
	using System;
	
	using System.Xml.Serialization;
	using System.Security.Cryptography;

	internal sealed class ListInfo
	{
		public string Title = "";

		public string Version = "";

		/// <summary>
		/// JtJ fills this from the same DefaultViewUrl property as DefaultViewUrl, and WriteList
		/// writes it both as url and as rss:link.
		/// </summary>
		public string Url = "";

		public string Description = "";

		public string EmailAlias = "";

		public string Id = "";

		public string ImageUrl = "";

		/// <summary>
		/// Stored as text; JtJ converts the integer count with string.Concat.
		/// </summary>
		public string ItemCount = "";

		/// <summary>
		/// Filled from the LastDeleted property after JiL.O.
		/// </summary>
		public string ItemDeleted = "";

		public string ItemModified = "";

		public string SendToUrl = "";

		/// <summary>
		/// Can be null when listtype is ALL, since JtJ.t rejects a null template only when
		/// filtering by type.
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
		/// Leaves every field as an empty string.
		/// </summary>
		internal ListInfo()
		{
		}

		/// <summary>
		/// Takes all 25 values positionally in field order; because every one is a string, two
		/// swapped arguments at a call site still compile and land in the wrong fields.
		/// </summary>
		internal ListInfo(string title, string version, string url, string description, string emailAlias, string id, string imageUrl, string itemCount, string itemDeleted, string itemModified, string sendToUrl, string baseTemplate, string created, string allowDeletion, string allowMultiResponses, string direction, string enableAssignedToEmail, string enableAttachments, string enableModeration, string enableVersioning, string hidden, string multipleDataList, string ordered, string showUser, string defaultViewUrl)
		{
			this.Title = title;
			this.Version = version;
			this.Url = url;
			this.Description = description;
			this.EmailAlias = emailAlias;
			this.Id = id;
			this.ImageUrl = imageUrl;
			this.ItemCount = itemCount;
			this.ItemDeleted = itemDeleted;
			this.ItemModified = itemModified;
			this.SendToUrl = sendToUrl;
			this.BaseTemplate = baseTemplate;
			this.Created = created;
			this.AllowDeletion = allowDeletion;
			this.AllowMultiResponses = allowMultiResponses;
			this.Direction = direction;
			this.EnableAssignedToEmail = enableAssignedToEmail;
			this.EnableAttachments = enableAttachments;
			this.EnableModeration = enableModeration;
			this.EnableVersioning = enableVersioning;
			this.Hidden = hidden;
			this.MultipleDataList = multipleDataList;
			this.Ordered = ordered;
			this.ShowUser = showUser;
			this.DefaultViewUrl = defaultViewUrl;
		}
	}
}
