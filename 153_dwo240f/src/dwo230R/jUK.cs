/*
 * Reads token values with a new jUG and pushes one output item carrying the access token, the
 * refresh token and expiresin.
 */
using System;
using System.Web;
using MelmeTro;
using System.Resources;
using dwo230R.DataTypes;

namespace dwo230R
{
	internal class jUK : RSBOperation
	{
		public void Exec(RSBContext context)
		{
			jUG tokenReader = new jUG();
			string attr = tokenReader.uf(context);
			context.GetOutputItem().SetAttr("oauthaccesstoken", attr);
			context.GetOutputItem().SetAttr("oauthrefreshtoken", tokenReader.J());
			string text = tokenReader.o();
			// When fixedExpiry is true, expiresin is "300" whatever jUG.o returned.
			bool flag = this.fixedExpiry;
			if (flag)
			{
				text = "300";
			}
			context.GetOutputItem().SetAttr("expiresin", text);
			context.PushItem();
		}

		public String Info()
		{
			String info = null;

			return info;
		}


        private readonly bool fixedExpiry;
        public jUK(Boolean fixedExpiry)
        {
            this.fixedExpiry = fixedExpiry;
        }
	}
}
