/*
 * Captures the text of elements whose path matches one of the watched paths. X appends each
 * element name to the path in chb. On a match tested by Jxg.T, it starts capturing and remembers
 * the first matched path. Text from rN and Lp then gathers in H until w sees that same path close,
 * when H is added to the list kept for that path in capturedValues.
 */
using System;
using System.Collections;
namespace bs160y
{
   internal class Jsw: Qu
	{
		protected internal Jxx chb = new Jxx();
		protected internal Jxx H = new Jxx();
		protected internal bool J = false;
		protected internal Jxx I = new Jxx();
		
		private Jdg<string> watchedPaths = new Jdg<string>();
		private Jdw<string, Jdg<string>> capturedValues = new Jdw<string, Jdg<string>>();
		private string encoding = "utf-8";
		private string matchedPath;

		public virtual void X(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			localName = P(localName);
			
			chb.Ab("/").Ab(localName);
			string path = chb.ToString();

			System.Collections.IEnumerator enumerator = this.watchedPaths.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					string watchedPath = (string) enumerator.Current;

					if (Jxg.T(watchedPath, path))
					{
						this.J = true;
						if (this.matchedPath == null)
						{
							this.matchedPath = path;
						}
						break;
					}

				}
			}
			finally
			{
				System.IDisposable disposable = enumerator as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Text of descendants is included, since capture stops only when the matched element
		/// itself ends. The path is then cut back by the name plus its slash.
		/// </summary>
		public virtual void w(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			localName = P(localName);
			if (this.J && chb.ToString() == this.matchedPath)
			{
				try
				{
					string path = chb.ToString();
					if (this.capturedValues.ContainsKey(path))
					{
						this.capturedValues.c(path).Add(this.H.ToString());
					}
					else
					{
						Jdg<string> values = new Jdg<string>();
						values.Add(this.H.ToString());
						this.capturedValues.O(path, values);
					}
				}
				finally
				{
					this.J = false;
					this.H = new Jxx();
					this.matchedPath = null;
			
				}
			}
			int length = chb.G() - (localName.Length + 1);
			chb.G(length);
		}

		public void rN(byte[] data)
		{
			if (this.J)
			{
				try
				{
					this.H.Ab(JRu.Qi(JRu.fQ(data, this.encoding)));
				}
				catch (JRg ex)
				{
					this.I.Ab(JRu.Km(ex));
				}
			}
		}

		public void rH(string text)
		{
		}

		public void rg(string text)
		{
		}

		public void LJ(int code, string text)
		{
		}

		public void Lt(string name, string[] values)
		{
		}

		public void rZ(string text)
		{
		}

		public void oE(string text)
		{
		}

		public void oL(string text)
		{
		}

		public void Lp(string name, string text)
		{
			if (this.J)
			{
				this.H.Ab(text);
			}
		}

		public void Lm(string name, string text)
		{
		}

		/// <summary>
		/// Drops any prefix: "ns:item" becomes "item".
		/// </summary>
		protected internal string P(string name)
		{
			int colonIndex = name.IndexOf(':');
			string localName;
			if (colonIndex > -1)
			{
				localName = Jxg.n(name, colonIndex + 1);
			}
			else
			{
				localName = name;
			}
			return localName;
		}
	}
}
