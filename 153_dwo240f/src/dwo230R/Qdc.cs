/*
 * Opens an XML source and pushes its handle as the only output. The uri input is used before text.
 * Mode defaults to READ, is compared without regard to case, and becomes code 1 or 2 for Qds.g;
 * text always uses code 3.
 */
using System;
using MelmeTro;

namespace dwo230R
{
	internal class Qdc : RSBOperation
	{
		public string Info()
		{
			string info = "";
			return info;
		}
		
		public void Exec(RSBContext context)
		{
			string uri = context.GetInput("uri");
			string text = context.GetInput("text");
			string mode = KK.Rx(context.GetInput("mode"), "READ").ToUpper();
			if (!(mode.Equals("READ") || mode.Equals("WRITE")))
			{
				throw new RSBException("Open", "Open requires Mode to be READ or WRITE");
			}
			string handle = null;
			// This rejects the case where both inputs are missing, so one of the two branches
			// below always assigns handle.
			if (KK.aG(uri) && KK.aG(text))
			{
				throw new RSBException("Open", "URI or Text must be supplied.");
			}
			// create an XML object from the stream
			if (!KK.aG(uri)) 
			{
				int mod = mode.Equals("READ")?1:2;
				handle =  Qds.g(mod, context.GetInput("uri"), context.GetInput("schemafile"), context);
			} 
			else if (!KK.aG(text))
			{
				handle =  Qds.g(3, text, context.GetInput("schemafile"), context);
			}
			context.SetOutput("handle", handle);
			context.PushItem();
		}
	}
}
