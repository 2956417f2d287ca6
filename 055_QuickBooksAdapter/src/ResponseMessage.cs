/*
 * Pairs an object name with a response XML string. Only the XML has a getter, and Clone makes a
 * shallow copy.
 */
using System;

namespace QuickBooksAdapter
{
	internal sealed class ResponseMessage : ICloneable
	{
		public object Clone()
		{
			return base.MemberwiseClone();
		}

		public ResponseMessage() : this("", "")
		{
		}

		private string responseXml = "";

		private string objectName = "";

		public ResponseMessage(string name, string xml)
		{
			this.responseXml = xml;
			this.objectName = name;
		}

		public string GetResponseXml()
		{
			return this.responseXml;
		}
	}
}
