/*
 * Represents an RSS "item" element whose title, description and link are stored as child values
 * through SetValueByPath, plus an optional extra text written after the children. RenderText
 * writes the element through WriteElement into a TextBuilder2 and keeps the result in cachedText
 * while IsDirty is set.
 */
using System;
using System.Security.Cryptography;

namespace DataProvider
{
	internal sealed class FeedItem : RssElement
	{
		private string cachedText = "";
		private string extraText = "";
		private bool renderPending = true;

		public FeedItem():
			this("", "", "")
		{
		}

		public FeedItem(string title, string description, string link):
			base("item", "")
		{
			IsDirty = true;
			SetElementValue(title);
			// CountChildrenNamed stores the description and GetValueByPath stores the link, each
			// through SetValueByPath.
			CountChildrenNamed(description);
			GetValueByPath(link);
		}

		public string RenderText()
		{
			TextBuilder2 builder;
			string result;
			if (IsDirty)
			{
				builder = new TextBuilder2();
				WriteElement(builder);
				cachedText = builder.d();
			}
			result = cachedText;
			return (result);
		}

		public void CountChildrenNamed(string value)
		{
			SetValueByPath("description", value);
		}

		public void GetValueByPath(string value)
		{
			SetValueByPath("link", value);
		}

		public void SetElementValue(string value)
		{
			SetValueByPath("title", value);
		}

		public void GetAttribute(string value)
		{
			extraText = value;
			IsDirty = true;
		}

		public override object Clone()
		{
			FeedItem clone = new FeedItem();
			int i;

			for (i=0; i<GetCount(); i++)
			{
       			// Children that are ICloneable are cloned. Any other child is added as the same
       			// reference, so the two items share it.
       			if (this.GetAt(i) is ICloneable)
					clone.Add(((RssElement)this.GetAt(i)).Clone());
				else
					clone.Add(this.GetAt(i));
			}
			clone.GetAttribute(extraText);
			return (clone);
		}

		public override void WriteChildren(TextBuilder2 output)
		{
			base.WriteChildren(output);
			if (extraText.Length > 0)
			{
				output.byu(extraText + "\r\n");
			}
		}
	}
}
