/*
 * Opens an XML source and outputs its handle. Mode must be READ or WRITE, and a URI or text must
 * be given. A URI takes precedence and gets code 1 for read or 2 for write; text gets code 3
 * whatever the mode. VuE.l creates the handle, and one item carrying it is pushed.
 */
using System;
using MelmeTro;
namespace dwo240f
{
	internal class Vus : MelmeTro.RSBOperation
	{
		public string Info()
		{
			string x = "";
			return x;
		}

		public void Exec(MelmeTro.RSBContext r)
		{
			string uri = r.GetInput("uri");
			string text = r.GetInput("text");
			string handle = null;

			string mode = LA.LU(r.GetInput("mode"), "READ").ToUpper();
			if (!mode.Equals("READ") && !mode.Equals("WRITE"))
				throw new RSBException("Open", "Open requires Mode to be READ or WRITE");
			if (LA.Gh(uri) && LA.Gh(text))
				throw new RSBException("Open", "URI or Text must be supplied.");

			if (!LA.Gh(uri))
			{
				int modeVal = mode.Equals("READ") ? 1 : 2;
				handle = VuE.l(modeVal, r.GetInput("uri"), r.GetInput("schemafile"), r);
			}
			else if (!LA.Gh(text))
				handle = VuE.l(3, text, r.GetInput("schemafile"), r);

			r.SetOutput("handle", handle);
			r.PushItem();
		}
	}
}
