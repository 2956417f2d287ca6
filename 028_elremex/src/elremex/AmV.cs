/*
 * Exposes the headers object from Axh.L() as an item named "_httpheaders". Reads and name listings
 * go through headers.l() and writes through headers.W(), and a content-type write is also copied
 * to context.btl.bom.
 */
using System;
namespace elremex
{
	internal sealed class AmV : Amr
	{
		private Ari context = null;
		private ArG headers = null;
		/// <summary>
		/// This is a second name filter that every listed header must also pass; tp returns a fresh
		/// copy with it set.
		/// </summary>
		public new string L = "*";

		public AmV(Ari ci)
		{
			this.context = ci;
			Q = "_httpheaders";
			headers = Axh.L();
		}

		public override Amm tp(string attrregex, bool all)
		{
			AmV newattr = new AmV(context);
			newattr.L = attrregex;
			return newattr;
		}


		public override string tI(string attrname, bool all)
		{
			string value;
			if (headers != null)
			{
				value = headers.l().X(attrname);
			}
			else
			{
				value = null;
			}
			return value;
		}

		public override Abt tV(string regex, bool all)
		{
			// get all attribues in the Any object.
			Abt vars;
			if (regex == null)
			{
				regex = "*";
			}
            vars = new Abt();
			if (headers != null)
			{
				string[] names = headers.l().v();
				for (int x = 0; x < names.Length; x++)
				{
					string crtname = names[x];
					// A header is listed only if ALP.f accepts it against both the requested
					// pattern (null becomes "*") and L.
					if (ALP.f(crtname, regex) && ALP.f(crtname, this.L))
					{
						vars.Add(crtname);
					}
				}
			}
			return vars;
		}

		public override void tZ(string attrname, string attrvalue)
		{
            if (attrname.ToLower().Equals("content-type"))
			{
				context.btl.bom = attrvalue;
			}
			if (headers != null)
			{
				headers.W().p(attrname, attrvalue);
			}
		}
	}
}
