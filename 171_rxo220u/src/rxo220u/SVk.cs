/*
 * Renders baseUrl with the parameters appended as name=value pairs. Values pass through pO.YL when
 * encodeValues is set, and names are left as they are.
 */
using System;
using rxo220u;

namespace rxo220u
{
	internal class SVk
	{
		public override string ToString()
		{
			bool flag = this.parameters.w() == 0;
			string result;
			if (flag)
			{
				result = this.baseUrl;
			}
			else
			{
				ckS ckS = new ckS(this.baseUrl);
				cuV cuV = this.parameters.U();
				// The first pair is joined with & when the base already holds a ?, and with ?
				// otherwise. For example, base list?a=1 with b=2 gives list?a=1&b=2.
				ckS.Mg(this.baseUrl.Contains("?") ? "&" : "?");
				bool flag2 = true;
				while (cuV.Ft())
				{
					string text = (string)cuV.FB();
					string text2 = this.parameters.m(text);
					bool flag3 = flag2;
					if (flag3)
					{
						flag2 = false;
					}
					else
					{
						ckS.Mg("&");
					}
					ckS.Mg(text);
					ckS.Mg("=");
					ckS.Mg(this.encodeValues ? pO.YL(text2) : text2);
				}
				result = ckS.ToString();
			}
			return result;
		}

		private readonly string baseUrl;

		private bool encodeValues;

		private clp<string, string> parameters;
	}
}
