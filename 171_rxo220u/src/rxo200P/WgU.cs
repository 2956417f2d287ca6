/*
 * Base for the package-part parsers. It registers itself with the WXe source and owns an HjV
 * parser fed through vC. It strips an "x:" prefix before passing element starts to EG and ends to
 * EE, and it buffers text into dis while diu is true. vN disposes the parser before calling
 * diq.vi.
 */
using System;
//custom using
using Microsoft.Win32;

namespace rxo200P
{
	abstract class WgU : es, WgR
	{
		protected WXe diq;
		protected HjV dir;
		protected iPT dis;
		protected object dit;
		protected bool diu;

		/// <summary>
		/// Stays null until an element name starting with "x:" is seen; g reports it.
		/// </summary>
		string namespacePrefix = null;

		protected WgU(WXe source, object context)
		{
			diq = source;
			diq.k(this);
			dit = context;
			dir = new HjV(this);
			dir.GY("CacheContent=false");
			dir.GY("CheckPendingException=false");
			dir.e(false);
			dir.k(false);
			dis = new iPT();
			diu = false;
		}

		public virtual void c()
		{
			diq.vO();
		}

		public virtual void vC(string text)
		{
			dir.Gk(text);
		}

		public virtual void EG(string name, bool flag) {}

		public virtual void EE(string name, bool flag)	{}

		public void HE(string value) {}
		
		public void Hq(string value) {}

		public void HH(int index, string value) {}
		
		public void Hw(string name, string[] values) {}

		public void HM(string value) {}

		public void HL(string value) {}

		public void Hy(string name, string value) {}

		public void Ha(string name, string value) {}

		public virtual void D(string uri, string name, string qname, bool flag)
		{
			//strip NAMESPACE
			if (name.StartsWith("x:")) {
				name = iPV.V(name, "x:".Length);
				if (null == namespacePrefix) {
					namespacePrefix = "x:";
				}
			}
			EG(name, flag);
		}

		public virtual void a(string uri, string name, string qname, bool flag)
		{
			//strip NAMESPACE
			if (name.StartsWith("x:")) {
				name = iPV.V(name, "x:".Length);
				namespacePrefix = "x:";
			}
			EE(name, flag);
		}

		public string g()
		{
			string result = namespacePrefix;
			return result;
		}

		public virtual void HG(string text)
		{
			// Subclasses switch diu on around the elements whose text they need, then read dis and
			// reset it.
			if (diu) {
				dis.bz(text);
			}
		}

		public virtual void HC(string text)
		{
			if (diu) {
				dis.bz(text);
			}
		}

		public virtual void vN()
		{
			dir.Dispose();
			diq.vi();
		}
	}
}
