/*
 * Holds a contact group's title, links, system-group flag and custom fields, and renders it as an
 * Atom group entry or as keyed values. ToXml carries only the title and the custom fields, while
 * the links and the system flag reach only WriteProperties.
 */
using System;

namespace QueryEngine
{
	internal sealed class GroupEntry : EntryBase
	{
		private CellBatch customFields = new CellBatch();

		private string title = "";

		private string selfLink = "";

		private string editLink = "";

		private bool systemGroup = false;

		public void SetTitle(string value)
		{
			title = value;
		}

		public string GetTitle()
		{
			return title;
		}

		public bool IsSystemGroup()
		{
			return systemGroup;
		}

		public void SetSystemGroup(bool value)
		{
			systemGroup = value;
		}

		public void AddCustomField(string name, string value, ExtendedPropertyType type)
		{
			customFields.Add(new ExtendedProperty(name, value, type));
		}

		/// <summary>
		/// Matching is case-insensitive, and every custom field whose name matches is removed. The
		/// kept batch is built before customFields is cleared, so the list is not emptied while it
		/// is being read.
		/// </summary>
		public void RemoveCustomField(string name)
		{
			CellBatch kept = new CellBatch();
			for (int i = 0; i < customFields.u(); i++)
			{
				ExtendedProperty property = (ExtendedProperty)customFields.C(i);
				if (!property.GetName().ToLower().Equals(name.ToLower()))
				{
					kept.Add(property);
				}
			}
			customFields.Clear();
			customFields.q(kept);
		}

		/// <summary>
		/// Builds the root, a category marking the entry as a group, the title passed through
		/// StringUtil.yJ, one fragment per custom field, and the closing tag, in that order.
		/// </summary>
		public string ToXml()
		{
			TextBuilder builder = new TextBuilder();
			builder.NV("<atom:entry xmlns:atom='http://www.w3.org/2005/Atom' xmlns:gd='http://schemas.google.com/g/2005'>");
			builder.NV("<atom:category scheme='http://schemas.google.com/g/2005#kind' term='http://schemas.google.com/contact/2008#group'/>");
			builder.NV("<atom:title type='text'>" + StringUtil.yJ(title) + "</atom:title>");
			for (int i = 0; i < customFields.u(); i++)
			{
				builder.NV(((ExtendedProperty)customFields.C(i)).ToXml());
			}
			builder.NV("</atom:entry>");
			return builder.ToString();
		}

		public void SetSelfLink(string value)
		{
			selfLink = value;
		}

		public string GetSelfLink()
		{
			return selfLink;
		}

		public void SetEditLink(string value)
		{
			editLink = value;
		}

		public string GetEditLink()
		{
			return editLink;
		}

		public void WriteProperties(RequestContext2 context)
		{
			context.HA("group", GetTitle());
			context.HA("selflink", GetSelfLink());
			context.HA("editlink", GetEditLink());
			// Concatenating a bool with an empty string gives 'True' or 'False', with a capital
			// first letter.
			context.HA("systemgroup", this.IsSystemGroup() + "");
			for (int i = 0; i < customFields.u(); i++)
			{
				((ExtendedProperty)customFields.C(i)).WriteFields(context);
			}
		}
	}
}
