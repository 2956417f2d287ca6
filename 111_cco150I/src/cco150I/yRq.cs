/*
 * Wraps an inner object x, casting it to pc on every call, and exposes its members through virtual
 * forwarding methods that return the inner result unchanged. Derived code must assign x before any
 * method is used, since the constructor sets nothing. Forwarding names often differ from the
 * target names, so check each body before relying on a name.
 */
namespace cco150I
{
	internal class yRq
	{  
		public static string cif = "/";

		/// <summary>
		/// A pointer to the inner object.
		/// </summary>
		protected internal object x;

		private string[] xpaths = null;
		private bool initialized = false;
		private string namespaceUri = "http://www.w3.org/XML/melmetro/namespace/";

		protected internal yRq()
		{
		}

		public virtual int u()
		{
			int count = ((cco150I.pc)x).u();
			return count;
		}

		public virtual string F(int index)
		{
			string result = ((cco150I.pc)x).F(index);
			return result;
		}

		/// <summary>
		/// This forwards to pc.H, not pc.i; likewise y(int) calls i and S(int) calls j.
		/// </summary>
		public virtual string i(int index)
		{
			string result = ((cco150I.pc)x).H(index);
			return result;
		}

		public virtual string y(int index)
		{
			string result = ((cco150I.pc)x).i(index);
			return result;
		}

		public virtual string S(int index)
		{
			string result = ((cco150I.pc)x).j(index);
			return result;
		}

		public virtual int O()
		{
			int depth = ((cco150I.pc)x).F();
			return depth;
		}

		public virtual string W(int index)
		{
			string result = ((cco150I.pc)x).T(index);
			return result;
		}

		public virtual string g(int index)
		{
			string result = ((cco150I.pc)x).r(index);
			return result;
		}

		public virtual string d(int index)
		{
			string result = ((cco150I.pc)x).y(index);
			return result;
		}

		public virtual string K(int index)
		{
			string result = ((cco150I.pc)x).q(index);
			return result;
		}

		public virtual string K()
		{
			string result = ((cco150I.pc)x).H();
			return result;
		}

		public virtual string i()
		{
			string result = ((cco150I.pc)x).i();
			return result;
		}

		public virtual string y()
		{
			string result = ((cco150I.pc)x).j();
			return result;
		}

		public virtual string j()
		{
			string result = ((cco150I.pc)x).T();
			return result;
		}

		public virtual void M(string xpath)
		{
			((cco150I.pc)x).v(xpath);
		}

		public virtual bool X(string xpath)
		{
			// Queries the inner object with a text command built from HasXPath= and the path, then
			// converts the returned string to a bool through ynS.ee.
			bool result = ynS.ee(((cco150I.pc)x).n("HasXPath=" + xpath), false);
			return result;
		}

		public virtual string E()
		{
			string result = ((cco150I.pc)x).r();
			return result;
		}

		public virtual string W()
		{
			string result = ((cco150I.pc)x).y();
			return result;
		}

		public virtual string H()
		{
			string result = ((cco150I.pc)x).q();
			return result;
		}

		public virtual string q(int index)
		{
			string result = ((cco150I.pc)x).W(index);
			return result;
		}

		public virtual int S()
		{
			int result = ((cco150I.pc)x).W();
			return result;
		}

		/// <summary>
		/// FL forwards to pc.u(int), while u() is the parameterless count.
		/// </summary>
		public virtual string FL(int index)
		{
			string result = ((cco150I.pc)x).u(index);
			return result;
		}
	}

}
