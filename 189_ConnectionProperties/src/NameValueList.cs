/*
 * Keeps names and values as two parallel lists, where pair i is names[i] and values[i], plus a
 * namespace URI. AddPair, RemoveAt and Clear change both lists so they stay aligned; the indexed
 * getters and setters tolerate bad indexes.
 */
using System;

namespace ConnectionProperties
{
	sealed class NameValueList : CertificateItemBase
	{
		private NodeList names = new NodeList();
		private NodeList values = new NodeList();
		private System.String namespaceUri = "";


		public NameValueList()
		{
		}
		/// <summary>
		/// The URI is a fixed ebMS v3 core namespace prefix ending in "initiator" or "responder",
		/// chosen by role. The parameterless constructor leaves it empty.
		/// </summary>
		public NameValueList(bool isInitiator)
		{
			namespaceUri = "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/";
			namespaceUri += (isInitiator ? "initiator" : "responder");
		}

		public string GetFirstName()
		{
			string result;
			if (names.Count > 0)
			{
				result = (string) names[0];
			}
			else
			{
				result = "";
			}
			return result;
		}

		public void AddPair(string codeName, string value)
		{
			names.Add(codeName);
			values.Add(value);
		}

		public string GetFirstValue()
		{
			string result;
			if (values.Count > 0)
			{
				result = (string) values[0];
			}
			else
			{
				result = "";
			}
			return result;
		}

		public string GetNamespaceUri()
		{
			string result = namespaceUri;
			return result;
		}

		public void SetNamespaceUri(string value)
		{
			namespaceUri = value;
		}

		/// <summary>
		/// Counts names only; the two lists match as long as changes go through AddPair, RemoveAt
		/// and Clear.
		/// </summary>
		public int GetCount()
		{
			int result = names.Count;
			return result;
		}

		public void RemoveAt(int count)
		{
			names.Truncate(count);
			values.Truncate(count);
		}

		/// <summary>
		/// Out-of-range indexes return "" rather than throwing; SetName and SetValue silently
		/// ignore them.
		/// </summary>
		public string GetName(int index)
		{
			string result;
			if (index >= 0 && index < names.Count)
			{
				result = (string) names[index];
			}
			else
			{
				result = "";
			}
			return result;
		}

		public void SetName(int index, string value)
		{
			if (index >= 0 && index < names.Count)
			{
				names.SetItem(value, index);
			}
		}

		public string GetValue(int index)
		{
			string result;
			if (index >= 0 && index < values.Count)
			{
				result = (string) values[index];
			}
			else
			{
				result = "";
			}
			return result;
		}

		public void SetValue(int index, string value)
		{
			if (index >= 0 && index < values.Count)
			{
				values.SetItem(value, index);
			}
		}
		
		/// <summary>
		/// Also resets the namespace URI to "", which RemoveAt does not do.
		/// </summary>
		public void Clear()
		{
			names.Clear();
			values.Clear();
			namespaceUri = "";
		}
	}
}
