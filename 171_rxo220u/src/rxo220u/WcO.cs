using System;

namespace rxo220u
{
	internal class WcO : Wh, WcB
	{
		private cup elements = new cup();

		private bool checkPendingException = true;

		protected internal bool f = false;

		protected internal AIf X = null;

		public virtual void G(WSe parser)
		{
			X = new AIf(this, new object());
			X.AV("CacheContent=false");
			X.A(false);
			X.AV("TreatEntityAsText=true");
			X.G(false);
			X.AV("PreserveWhitespace=true");

			if (checkPendingException)
			{
				X.AV("CheckPendingException=true");
			}
			else
			{
				X.AV("CheckPendingException=false");
			}

			parser.f(this);
			parser.Ps();
		}

		public void C(bool value)
		{
			checkPendingException = value;
		}

		public string d(string name)
		{
			string result = X.AQ(name);
			return result;
		}

		public string R()
		{
			string result;

			if (elements.O() > 0)
			{
				WSh element = (WSh)elements.C(elements.O() - 1);
				result = element.h();
			}
			else
			{
				result = "";
			}

			return result;
		}

		public string R(string name)
		{
			string result;

			if (elements.O() > 0)
			{
				WSh element = (WSh)elements.C(elements.O() - 1);
				result = element.O(name);
			}
			else
			{
				result = "";
			}

			return result;
		}

		public string q()
		{
			string result;

			if (elements.O() > 0)
			{
				WSh element = (WSh)elements.C(elements.O() - 1);
				result = element.Y();
			}
			else
			{
				result = "";
			}

			return result;
		}

		public AIf m()
		{
			AIf result = X;
			return result;
		}

		protected internal virtual void Wt(string namespaceUri, string name, string rawName, bool isEmpty)
		{
		}

		protected internal virtual void WP(string namespaceUri, string name, string rawName, bool isEmpty)
		{
		}

		public virtual void sa(string text)
		{
			T();
		}

		public void sN(string text)
		{
			T();
		}

		public void se(string text)
		{
			T();
		}

		public void ss(int code, string text)
		{
		}

		public void sW(string name, string[] values)
		{
			T();
		}

		public void so(string text)
		{
			if (f)
			{
				T();
			}
		}

		public void sr(string text)
		{
			T();
		}

		public void sv(string text)
		{
			T();
		}

		public void sD(string name, string value)
		{
			T();
		}

		public void sI(string name, string value)
		{
			T();
		}

		public void I(string namespaceUri, string name, string rawName, bool isEmpty)
		{
			bool inherited = false;
			int colon = name.IndexOf(":");

			if (colon >= 0)
			{
				name = cuZ.l(name, colon + 1);
			}

			if (elements.O() > 0)
			{
				WSh parent = (WSh)elements.C(elements.O() - 1);
				inherited = parent.q();
			}

			WSh element = new WSh(name);
			element.V(inherited);
			element.w(X);
			element.f(X.AV("RawText"));
			elements.Add(element);

			if (X.AQ("space").Equals("preserve"))
			{
				f = true;
			}

			Wt(namespaceUri, name, rawName, isEmpty);
		}

		public void D(string namespaceUri, string name, string rawName, bool isEmpty)
		{
			f = false;
			int colon = name.IndexOf(":");

			if (colon >= 0)
			{
				name = cuZ.l(name, colon + 1);
			}

			WSh element = (WSh)elements.C(elements.O() - 1);
			element.A(X.AV("RawText"));
			// WP runs before elements.T is called on the last index, so overrides still find the
			// closed entry at the end of elements.
			WP(namespaceUri, name, rawName, isEmpty);
			elements.T(elements.O() - 1);

			if (elements.O() > 0)
			{
				WSh parent = (WSh)elements.C(elements.O() - 1);

				if (parent.q())
				{
					parent.b(element.Y());
				}
			}
		}

		public void Y()
		{
			if (elements.O() > 0)
			{
				WSh element = (WSh)elements.C(elements.O() - 1);
				element.V(true);
			}
		}

		private void T()
		{
			// When elements is empty, X.AV("RawText") is still called, but its result is dropped.
			if (elements.O() == 0)
			{
				X.AV("RawText");
			}
			else
			{
				WSh element = (WSh)elements.C(elements.O() - 1);
				element.b(X.AV("RawText"));
			}
		}

		public void te(string text)
		{
			X.Ax(text);
		}
	}
}
