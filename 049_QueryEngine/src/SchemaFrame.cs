/*
 * Pairs a schema keyword with the JsonDocumentState node opened for it. This lets JsonSchemaStream
 * keep an enclosing node on its stack while routing finished child nodes and keyword values into
 * that node; each Add or Set method writes to one member of Node.
 */
using System;
using System.Linq;

namespace QueryEngine
{
	internal sealed class SchemaFrame
	{
		internal JsonDocumentState Node;

		internal string Key = "";

		internal SchemaFrame(string key, JsonDocumentState node)
		{
			Key = key;
			Node = node;
		}

		public void AddChildNode(JsonDocumentState node)
		{
			Node.Children.Add(node);
		}

		public void AddItem(JsonDocumentState node)
		{
			Node.Siblings.Add(node);
		}

		public void AddNamedNode(string name, JsonDocumentState node)
		{
			Node.Lookup.Swap(name, node);
		}

		public void AddPrefixItem(JsonDocumentState node)
		{
			Node.Items.Add(node);
		}

		public void AddContains(JsonDocumentState node)
		{
			Node.Targets.Add(node);
		}

		public void AddDefinition(JsonDocumentState node)
		{
			Node.Sources.Add(node);
		}

		public void AddDependent(JsonDocumentState node)
		{
			Node.Groups.Add(node);
		}

		public void AddRequired(JsonDocumentState node)
		{
			Node.Ranges.Add(node);
		}

		public void AddAlternative(JsonDocumentState node)
		{
			Node.Outputs.Add(node);
		}

		/// <summary>
		/// Replaces Node.Index with the table gathered for a dependentRequired block rather than
		/// merging the two.
		/// </summary>
		public void SetArrayValues(SynchronizedTable<string, ValueList<string>> values)
		{
			Node.Index = values;
		}

		public void SetProperty(string name, string value)
		{
			Node.Attributes.Swap(name, value);
		}

		public void SetDependentValue(string name, string value)
		{
			Node.Mapping.Swap(name, value);
		}

		public string GetKey()
		{
			return Key;
		}

		public JsonDocumentState GetNode()
		{
			return Node;
		}
	}
}
