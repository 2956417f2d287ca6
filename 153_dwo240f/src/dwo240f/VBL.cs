/*
 * Reads values from a loaded document by handle: each map:* input names an output and a path,
 * evaluated under every repeatelement match. In ITEM mode each match becomes its own item holding
 * only non-null values; otherwise values go into indexed slots of one item, nulls as empty
 * strings, and that single item is pushed at the end.
 */
using System;
using MelmeTro;

namespace dwo240f
{
	internal class VBL : RSBOperation
	{
		public string Info()
		{
			string info = "";
			return info;
		}
		public void Exec(RSBContext context)
		{
			Dr document = VBB.U(context, context.GetInput("handle"));
			JAC maps = LA.TN(context.GetInputItem(), "map:*");
			if (maps.Q() == 0)
			{
				throw new RSBException("DOMGet", "At least one entry for map:* required by DOMGet operation");
			}
			JAM<VBr> elements = new JAM<VBr>();
			if (context.GetInputCount("repeatelement") > 0)
			{
				for (int index = 0; index < context.GetInputCount("repeatelement"); index++)
				{
					// An empty repeatelement adds one entry with an empty path, so maps are read
					// as given from the document root.
					string repeatElement = LA.LU(context.GetInput("repeatelement", index), "");
					if (LA.Gh(repeatElement))
					{
						elements.Add(new VBr("", ""));
					}
					else
					{
						elements.PN(VBB.Q(document, repeatElement));
					}
				}
			}
			else
			{
				elements.Add(new VBr("", ""));
			}
			bool itemMode = LA.NL(LA.LU(context.GetInput("repeatmode"), "ITEM"), "ITEM");
			for (int row = 0; row < elements.TA(); row++)
			{
				VBr element = elements.Pk(row);
				string basePath = element.Q();
				// A slash is appended only to a non-empty base, so "/a" and map "b" give "/a/b".
				if (!(LA.Gh(basePath) || basePath.EndsWith("/")))
				{
					basePath += "/";
				}
				JAN names = maps.H();
				while (names.Tq())
				{
					string name = (string)names.TA();
					string map = (string)maps.S(name);
					string value = VBB.e(document, basePath + map);
					if (itemMode)
					{
						if (value != null)
						{
							context.SetOutput(name, value);
						}
					}
					else
					{
						context.SetOutput(name, value == null ? "" : value, row);
					}
				}
				if (itemMode)
				{
					context.PushItem();
				}
			}
			if (!itemMode)
			{
				context.PushItem();
			}
		}
	}
}
