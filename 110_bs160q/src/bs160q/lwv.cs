/*
 * Collects the text of elements whose path matches a pattern in paths, grouping the values by path
 * in valuesByPath. v appends "/name" to A and sets N when Lja.w accepts any pattern for the new
 * path. While N holds, text from Lo and decoded bytes from ih build up in cke. d stores cke under
 * A's current path and cuts A back.
 */
using bs160q;
using System;
using System.Collections;

namespace bs160q
{
    internal class Lwv : HU
	{
		protected internal Lme A = new Lme();

		protected internal Lme cke = new Lme();

		protected internal bool N = false;

		protected internal Lme O = new Lme();

		private LSa<string> paths = new LSa<string>();

		private Ljv<string, LSa<string>> valuesByPath = new Ljv<string, LSa<string>>();

		private string encoding = "utf-8";

		public virtual void v(string namespaceUri, string elementName, string elementPrefix, bool isEmpty)
		{
			elementName = this.B(elementName);
			this.A.GW("/").GW(elementName);
			string value = this.A.ToString();
			IEnumerator enumerator = this.paths.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					string pattern = (string)enumerator.Current;
					if (Lja.w(pattern, value))
					{
						this.N = true;
						break;
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		public virtual void d(string namespaceUri, string elementName, string elementPrefix, bool isEmpty)
		{
			elementName = this.B(elementName);
			if (this.N)
			{
				try
				{
					string text = this.A.ToString();
					// Repeated ends at one path add to its existing list, so duplicates are kept
					// in order. N and cke are reset at the first element end after a match,
					// whichever element that end belongs to.
					if (this.valuesByPath.ContainsKey(text))
					{
						this.valuesByPath.O(text).Add(this.cke.ToString());
					}
					else
					{
						LSa<string> lSa = new LSa<string>();
						lSa.Add(this.cke.ToString());
						this.valuesByPath.S(text, lSa);
					}
				}
				finally
				{
					this.N = false;
					this.cke = new Lme();
				}
			}
			// B strips the prefix in both v and d, so the length removed here matches what v
			// appended.
			int num = this.A.X() - (elementName.Length + 1);
			this.A.R(num);
		}

		public void ih(byte[] bytes)
		{
			if (this.N)
			{
				try
				{
					// Bytes are decoded as utf-8 and passed through LBL.BL; an Lpa is not
					// rethrown, and its message is added to O.
					this.cke.GW(LBL.BL(LBL.xA(bytes, this.encoding)));
				}
				catch (Lpa ex)
				{
					this.O.GW(LBL.gM(ex));
				}
			}
		}

		public void iE(string text)
		{
		}

		public void iy(string text)
		{
		}

		public void Ln(int value, string text)
		{
		}

		public void Lx(string name, string[] values)
		{
		}

		public void iZ(string data)
		{
		}

		public void fM(string data)
		{
		}

		public void fL(string text)
		{
		}

		public void Lo(string name, string text)
		{
			if (this.N)
			{
				this.cke.GW(text);
			}
		}

		public void Lr(string name, string text)
		{
		}

		/// <summary>
		/// Returns the part after the first ':', or the name unchanged when there is none.
		/// </summary>
		protected internal string B(string qname)
		{
			int num = qname.IndexOf(':');
			string result;
			if (num > -1)
			{
				result = Lja.O(qname, num + 1);
			}
			else
			{
				result = qname;
			}
			return result;
		}
	}
}
