/*
 * Holds a contact group's title, links, system flag and a list of extended properties, and turns
 * them into two outputs: ToXml builds an Atom entry string through XmlBuilder, and WriteFields
 * passes named values to a ContactWriter. Only the title and the extended properties reach the
 * XML, while WriteFields also carries both links and the system flag. The extended properties feed
 * both paths, in the order they were added.
 */
using System;

namespace CalendarEvents
{
	internal sealed class ContactGroup : ContactItemBase
	{
		private ItemList2 extendedProperties = new ItemList2();
		private string title = "";
		private string selfLink = "";
		private string editLink = "";
		private bool systemGroup = false;
		
		public ContactGroup()
		{
		}
		
		public void SetTitle(string value)
		{
			title = value;
		}
		
		public string GetTitle()
		{
			string result = title;
			return result;
		}

		public bool IsSystemGroup()
		{
			bool result = this.systemGroup;
			return result;
		}

		public void SetSystemGroup(bool value)
		{
			this.systemGroup = value;
		}

		public void AddExtendedProperty(string name, string value, ExtendedPropertyScope scope)
		{
			this.extendedProperties.Add(new ExtendedProperty(name, value, scope));
		}

		/// <summary>
		/// Names match case-insensitively because both sides are lowercased, and a null name throws
		/// on ToLower. Entries to keep are copied into a fresh list instead of being removed in
		/// place, so the forward index scan never skips the entry that follows a removal.
		/// </summary>
		public void RemoveExtendedPropertiesByName(string name)
		{
			ItemList2 kept = new ItemList2();
			for (int i = 0; i < extendedProperties.i(); ++i)
			{
				ExtendedProperty property = (ExtendedProperty) extendedProperties.j(i);
				if (!property.W().ToLower().Equals(name.ToLower()))
				{
					kept.Add(property);
				}
			}
			extendedProperties.Clear();
			extendedProperties.r(kept);
		}

		public string ToXml()
		{
			XmlBuilder atomFeed = new XmlBuilder();
			
			atomFeed.XG("<atom:entry xmlns:atom='http://www.w3.org/2005/Atom' xmlns:gd='http://schemas.google.com/g/2005'>");
			atomFeed.XG("<atom:category scheme='http://schemas.google.com/g/2005#kind' term='http://schemas.google.com/contact/2008#group'/>");
			atomFeed.XG("<atom:title type='text'>" + StringUtil2.LD(title) + "</atom:title>");
			for (int i = 0; i < extendedProperties.i(); i++)
			{
				atomFeed.XG(((ExtendedProperty) extendedProperties.j(i)).L());
			}
			atomFeed.XG("</atom:entry>");
			string result = atomFeed.ToString();
			return result;
		}

		public void SetSelfLink(string value)
		{
			this.selfLink = value;
		}
		
		public string GetSelfLink()
		{
			string result = this.selfLink;
			return result;
		}
		
		public void SetEditLink(string value)
		{
			this.editLink = value;
		}
		
		public string GetEditLink()
		{
			string result = this.editLink;
			return result;
		}
		
		public void WriteFields(ContactWriter paths)
		{
			paths.tD("group", GetTitle());
			paths.tD("selflink", GetSelfLink());
			paths.tD("editlink", this.GetEditLink());
			// Concatenating with "" turns the bool into the text "True" or "False".
			paths.tD("systemgroup", "" + IsSystemGroup());
			for (int i = 0; i < extendedProperties.i(); ++i)
			{
				((ExtendedProperty) extendedProperties.j(i)).i(paths);
			}
		}
	}
}
