/*
 * Wraps the object in Reader and answers every query by casting it to tO and forwarding to one of
 * its members: the current node, indexed nodes and attributes, children and xpaths. Reader is null
 * until assigned, so it must hold a tO before any call, or the cast or the call fails.
 */
namespace dzo150j
{
	internal class XmlReaderBase
	{
		protected internal object Reader;

		private string[] nameParts = null;

		private bool loaded = false;

		private string namespaceUri = "http://www.w3.org/XML/melmetro/namespace/";

		public static string PathSeparator = "/";

		/// <summary>
		/// Only subclasses or code in the same assembly can construct it.
		/// </summary>
		protected internal XmlReaderBase()
		{
		}

		public virtual int GetNodeCount()
		{
			int a = ((tO)this.Reader).X();
			return a;
		}

		/// <summary>
		/// Indexed getters pass index to tO unchanged, with no range check here.
		/// </summary>
		public virtual string GetNodeName(int index)
		{
			string b = ((tO)this.Reader).s(index);
			return b;
		}

		public virtual string GetNodePrefix(int index)
		{
			string b = ((tO)this.Reader).G(index);
			return b;
		}

		public virtual string GetNodeNamespace(int index)
		{
			string b = ((tO)this.Reader).h(index);
			return b;
		}

		public virtual string GetNodeValue(int index)
		{
			string b = ((tO)this.Reader).U(index);
			return b;
		}

		public virtual int GetAttributeCount()
		{
			int a = ((tO)this.Reader).l();
			return a;
		}

		public virtual string GetAttributeName(int index)
		{
			string b = ((tO)this.Reader).j(index);
			return b;
		}

		public virtual string GetAttributePrefix(int index)
		{
			string b = ((tO)this.Reader).Z(index);
			return b;
		}

		public virtual string GetAttributeNamespace(int index)
		{
			string b = ((tO)this.Reader).dv(index);
			return b;
		}

		public virtual string GetAttributeValue(int index)
		{
			string b = ((tO)this.Reader).dd(index);
			return b;
		}

		public virtual string GetName()
		{
			string a = ((tO)this.Reader).y();
			return a;
		}

		public virtual string GetPrefix()
		{
			string a = ((tO)this.Reader).B();
			return a;
		}

		public virtual string GetNamespace()
		{
			string a = ((tO)this.Reader).N();
			return a;
		}

		public virtual string GetValue()
		{
			string a = ((tO)this.Reader).k();
			return a;
		}

		public virtual void SetXPath(string xpath)
		{
			((tO)this.Reader).dT(xpath);
		}

		/// <summary>
		/// The query goes to di as HasXPath= followed by xpath, and the reply is converted by GXS.t
		/// with false as its second argument.
		/// </summary>
		public virtual bool HasXPath(string xpath)
		{
			bool b = GXS.t(((tO)this.Reader).di("HasXPath=" + xpath), false);
			return b;
		}

		public virtual string GetXPath()
		{
			string a = ((tO)this.Reader).c();
			return a;
		}

		public virtual string GetParentXPath()
		{
			string a = ((tO)this.Reader).r();
			return a;
		}

		public virtual string GetText()
		{
			string a = ((tO)this.Reader).Z();
			return a;
		}

		public virtual string GetChildName(int index)
		{
			string b = ((tO)this.Reader).o(index);
			return b;
		}

		public virtual int GetChildCount()
		{
			int a = ((tO)this.Reader).W();
			return a;
		}

		public virtual string GetChildXPath(int index)
		{
			string b = ((tO)this.Reader).A(index);
			return b;
		}
	}
}
