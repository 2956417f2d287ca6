/*
 * VBT extends VVV to record response headers and cookies, passing each call on to the base class,
 * and can forward Content-Type to a WT. VBf counts the characters it receives and, once 4096 are
 * reached, calls Q on its VBC owner.
 */
using System;


using MelmeTro;
namespace dwo240f
{
	internal sealed class VBT : VVV
	{
		private readonly WT contentTypeTarget;
		private bool ignoreContentType;

		/// <summary>
		///     cached cookies </summary>
		private readonly DPL<string, string> cookies = new DPL<string, string>();
		/// <summary>
		///     captured headers </summary>
		private readonly DPL<string, string> headers = new DPL<string, string>();

		public VBT(VVO method, WT initB) : base(method)
		{
			this.contentTypeTarget = initB;
		}

		public void c(bool newV)
		{
			this.ignoreContentType = newV;
		}


		public override void gJ(string header, string newV)
		{
			base.gJ(header, newV);

			// Set-Cookie is kept out of headers; other names are lowercased and repeated values
			// are joined with commas, e.g. Accept a then b stores a,b.
			if(!LA.NL(header, "Set-Cookie"))
			{
				if(headers.ContainsKey(header.ToLower()))
				{
					newV = headers.S(header.ToLower()) + "," + newV;
				}
				headers.e(header.ToLower(), newV);
			}
			

			// Content-Type is still stored in headers; ignoreContentType suppresses only this
			// forwarding.
			if(contentTypeTarget != null && !this.ignoreContentType && LA.NL(header, "Content-Type"))
			{
				contentTypeTarget.U(newV);
			}
		}

		public override void D(string name, string newV, string domain, string newWhen, string path, bool secured)
		{
			base.D(name, newV, domain, newWhen, path, secured);
			cookies.e(name, newV);
		}

		public DPL<string, string> c()
		{
			return cookies;
		}

		public DPL<string, string> l()
		{
			return headers;
		}

	}

	internal sealed class VBf : WM
	{
		private VBC owner;
		private bool stopped = false;
		private int remaining = 4096;
		internal VBf(VBC reader)
		{
			this.owner = reader;
		}

		public void Ds(char[] values)
		{
			if(this.stopped)
				return;
			// The budget counts characters across calls: 3000 then 1200 calls Q on the second
			// call, and gD() restores 4096.
			this.remaining -= values.Length;
			if(this.remaining <= 0)
				this.owner.Q();
		}

		public void gD(char[] data, int index, int count)
		{
			if(this.stopped)
				return;
			this.remaining -= count;
			if(this.remaining <= 0)
				this.owner.Q();
		}

		public void gD()
		{
			this.stopped = false;
			this.remaining = 4096;
		}
		
		public void gJ()
		{
			//do nothing
		}
		
	}

}
