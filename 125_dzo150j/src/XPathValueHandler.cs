/*
 * Receives parse events through tX and collects the text of elements whose path matches a
 * configured xpath. Y extends the path and may start capturing, qz and aR add content while
 * capturing, and u files the captured text under the path and then shortens it. Start and end
 * events must arrive in nested pairs with the same name, since u cuts the path by the closing
 * name's length.
 */
namespace dzo150j
{
	internal class XPathValueHandler : tX
	{
		protected internal GjX path = new GjX();

		protected internal GjX text = new GjX();

		protected internal bool capturing = false;

		protected internal GjX errors = new GjX();

		private GaX<string> xpaths = new GaX<string>();

		/// <summary>
		/// Each path maps to a list, so repeated matching elements keep every text in document
		/// order.
		/// </summary>
		private GaC<string, GaX<string>> values = new GaC<string, GaX<string>>();

		private string encoding = "utf-8";

		public XPathValueHandler()
		{
		}

		public virtual void Y(string namespaceUri, string elementName, string qualifiedName, bool empty)
		{
			elementName = StripPrefix(elementName);
			path.dH("/").dH(elementName);
			string e = path.ToString();
			foreach (string f in this.xpaths)
			{
				if (Gja.r(f, e))
				{
					capturing = true;
					break;
				}
			}
		}

		public virtual void u(string namespaceUri, string elementName, string qualifiedName, bool empty)
		{
			elementName = StripPrefix(elementName);
			if (capturing)
			{
				try
				{
					string e = path.ToString();
					if (values.ContainsKey((object)e))
					{
						values.V(e).Add((object)text.ToString());
					}
					else
					{
						GaX<string> f = new GaX<string>();
						f.Add((object)text.ToString());
						values.P(e, f);
					}
				}
				finally
				{
					// This reset runs even if filing the text fails, so capture does not carry
					// into the next element.
					capturing = false;
					text = new GjX();
				}
			}
			// For path /a/b closing b, g is 4 - 2 = 2, the length of /a.
			int g = path.l() - (elementName.Length + 1);
			path.F(g);
		}

		public void qz(byte[] data)
		{
			if (capturing)
			{
				try
				{
					text.dH(GXS.uM(GXS.Gb(data, encoding)));
				}
				catch (GXX b)
				{
					errors.dH(GXS.sX(b));
				}
			}
		}

		public void ig(string value)
		{
		}

		public void ia(string value)
		{
		}

		public void ab(int code, string message)
		{
		}

		public void an(string name, string[] values)
		{
		}

		public void iC(string value)
		{
		}

		public void ip(string value)
		{
		}

		public void iq(string value)
		{
		}

		public void aR(string name, string value)
		{
			if (capturing)
			{
				text.dH(value);
			}
		}

		public void ax(string name, string value)
		{
		}

		protected internal string StripPrefix(string name)
		{
			int b = name.IndexOf(':');
			string c;
			bool d = b <= -1;
			if (!d)
			{
				c = Gja.I(name, b + 1);
			}
			else
			{
				c = name;
			}
			return c;
		}
	}
}
