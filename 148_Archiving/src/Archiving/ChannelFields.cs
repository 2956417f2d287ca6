using System;

using System.IO.Compression;

namespace Archiving
{
	internal sealed class ChannelFields : ICloneable
	{
		/// <summary>
		/// Each buffer is created with the object and never reassigned, so every setter writes into
		/// the same TextBuffer for the object's whole life and the matching getter reads from it.
		/// </summary>
		private TextBuffer	category = new TextBuffer();
		private TextBuffer	categoryDomain = new TextBuffer();
		private TextBuffer	copyright = new TextBuffer();
		private TextBuffer	description = new TextBuffer();
		private TextBuffer	docs = new TextBuffer();

		public ChannelFields()
		{
			
		}

		public string Category()
		{
			string result = this.category.y();
			return result;
		}
			
		public void SetCategory(string value)
		{
			this.category.dRo(value);
		}

		public string CategoryDomain()
		{
			string result = this.categoryDomain.y();
			return result;
		}
			
		public void SetCategoryDomain(string value)
		{
			this.categoryDomain.dRo(value);
		}

		public string Copyright()
		{
			string result = copyright.y();
			return result;
		}
			
		public void SetCopyright(string value)
		{
			copyright.dRo(value);
		}

		public string Description()
		{
			string result = this.description.y();
			return result;
		}
			
		public void SetDescription(string value)
		{
			this.description.dRo(value);
		}

		public string Docs()
		{
			string result = this.docs.y();
			return result;
		}
			
		public void SetDocs(string value)
		{
			this.docs.dRo(value);
		}
		public object Clone()
		{
			// Each TextBuffer field is copied into a new buffer, so the clone shares none
			// of them with the original.
			ChannelFields copy = new ChannelFields();
			copy.SetCategory(this.Category());
			copy.SetCategoryDomain(this.CategoryDomain());
			copy.SetCopyright(this.Copyright());
			copy.SetDescription(this.Description());
			copy.SetDocs(this.Docs());
 			return copy;
		}
	}
}
