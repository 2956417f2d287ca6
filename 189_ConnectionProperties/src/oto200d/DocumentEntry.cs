/*
 * Holds a document name with a key, a parent and an id, joins parent and document into a full
 * path, and tests a name against the id, the document and that path.
 */
using System;
namespace oto200d
{
	internal sealed class DocumentEntry
	{
		public string Document;
		public string Key;
		public string Parent;
		public string Id;

		public DocumentEntry()
		{
			this.Document = string.Empty;
			this.Key = string.Empty;
			this.Parent = string.Empty;
			this.Id = string.Empty;
		}

		public DocumentEntry(string document)
		{
			this.Document = document;
			this.Key = string.Empty;
			this.Parent = string.Empty;
			// With only a document given, the id is the document name.
			this.Id = document;
		}

		public DocumentEntry(string key, string document, string parent, string id)
		{
			this.Document = document;
			this.Key = key;
			this.Parent = parent;
			this.Id = id;
		}

		public string GetFullPath()
		{
			string result = this.Document;
			// A slash is added only when needed: parent "a" or "a/" with document "b" both give
			// "a/b", and an empty parent gives "b".
			if (this.Parent.Length > 0 && !this.Parent.EndsWith("/"))
			{
				result = "/" + result;
			}
			result = this.Parent + result;
			return result;
		}

		public bool Matches(string name)
		{
			return (Ikt.x(this.Id, name) || Ikt.x(this.Document, name) || Ikt.x(name, this.GetFullPath()));
		}
	}
}
