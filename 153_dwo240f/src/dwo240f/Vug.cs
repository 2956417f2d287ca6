/*
 * Runs a DOM search that pushes an xpath and xname item for each node matching the xpath input.
 * The source is the uri input, else the text input, else the "_xml" object already in the context.
 * An object built from the same input is reused. Otherwise a streaming VuO search is tried, and
 * failing that a new object is loaded with VuE.l and VuE.b and then removed with VuE.Q.
 */
using System;
using MelmeTro;
namespace dwo240f
{
	internal class Vug : MelmeTro.RSBOperation
	{
		public string Info()
		{
			string x = "";
			return x;
		}

		public void Exec(MelmeTro.RSBContext r)
		{
			string xpath = r.GetInput("xpath");
			if (LA.Gh(xpath))
				throw new RSBException("DOMSearch", "XPath required by DOMSearch operation");

			string newFilename = null;

			// recurse the nodes
			bool recurse = LA.LH(r.GetInput("recursenodes"), false);

			object obj = r.GetObject("_xml");
			VuV objXml = (VuV)obj;

			string file = r.GetInput("uri");
			string txt = r.GetInput("text");

			if (!LA.Gh(file))
			{
				if (!(objXml != null && objXml.Ig(file)))
				{
					VuO vuXmlSd = CreateStreamingSearch(r, file);
					if (vuXmlSd != null)
					{
						vuXmlSd.p(r, obj, recurse, true);
						return;
					}

					// Create a new xml if file is different.
					newFilename = VuE.l(1, file, r.GetInput("schemafile"), r);
					objXml = VuE.b(r, newFilename);
				}
			}
			else if (!LA.Gh(txt))
			{
				if (!(objXml != null && objXml.Ig(txt)))
				{
					VuO vuXmlSd = CreateStreamingSearch(r, txt);
					if (vuXmlSd != null)
					{
						vuXmlSd.p(r, obj, recurse, false);
						return;
					}

					// Create a new xml if file is different.
					newFilename = VuE.l(3, txt, r.GetInput("schemafile"), r);
					objXml = VuE.b(r, newFilename);
				}
			}
			else
			{
				// No input, and no object available.
				if (objXml == null)
					throw new RSBException("DOMSearch", "Unable to find XML object, make sure the file has been loaded.");
			}

			try
			{
				// For a reused object its current position is saved and restored after each item;
				// a new object starts at "/".
				string position = newFilename == null ? objXml.C() : "/";
				JAM<string> xpaths = VNA.Wr(objXml, xpath, recurse /* recurse nodes */);
				r.SetObject("_xml", objXml);

				try
				{
					// The object is moved to each match before the push so the item's handler
					// works on that node.
					for ( int i = 0; i < xpaths.TA(); i++ )
					{
						objXml.C(xpaths.Pk(i));
						r.SetOutput("xpath", xpaths.Pk(i));
						r.SetOutput("xname", objXml.P () );
						r.PushItem ();
						
						if (position != null)
							objXml.C(position);
					}
				}
				finally
				{
					if (position != null)
						objXml.C(position);
					// Puts back whatever "_xml" object was there before the search.
					r.SetObject("_xml", obj);
				}
			}
			finally
			{
				if (newFilename != null)
					VuE.Q(newFilename);
			}
		}

		static VuO CreateStreamingSearch(MelmeTro.RSBContext rSBContext, string uri)
		{
			string xpath = rSBContext.GetInput("xpath");
			// Streaming applies only to a path that starts with '/', has a later '/' past index 1,
			// and has no '[' or '@'. "/a/b" qualifies; "/a", "//a" and "/a/b[1]" do not.
			if (!LA.Gh(xpath) && xpath[0] == '/' && xpath.LastIndexOf('/') > 1)
			{
				if (xpath.IndexOf('[') < 0 && xpath.IndexOf('@') < 0)
				{
					string[] arr = LA.oq(JqD.H(xpath, 1), true, '/');
					if (arr != null && arr.Length > 1)
						return new VuO(uri, LA.LH(rSBContext.GetInput("preservewhitespace"), false), arr);
				}
			}
			return null;
		}
	}
}
