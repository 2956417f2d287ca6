/*
 * Looks up each map:* path under every repeat element gathered from the repeatelement values, in
 * the reader behind op's handle. In ITEM repeat mode, found values go to op.HF with one op.gH per
 * element. In any other mode, each value ("" when missing) goes to op.sd with the element index,
 * followed by a single op.gH.
 */
using System;
using ProviderMetadata;

namespace ProviderMetadata {
internal class DomGetOperation : ActionBase
{

	public string GetDescription()
	{
		string description = "";
		return description;
	}

	public void Execute(ActionContext op)
	{
		xyv pParentHandle = ReaderRegistry.GetHandle(op, op.uO("handle"));
		NameValueMap mappings = StringUtil.ro(op.gs(), "map:*");
		if (mappings.P() == 0)
		{
			throw new ConnectorException("DOMGet", "At least one entry for map:* required by DOMGet operation");
		}
		IndexedList<FileEntry> eleIndex = new IndexedList<FileEntry>();
		// Repeatelement values flagged by StringUtil.Jf, or having no repeatelement values at all,
		// add an entry with empty names so the map paths are still looked up.
		if (op.uH("repeatelement") > 0)
		{
			for (int i = 0; i < op.uH("repeatelement"); i++)
			{
				string ie = StringUtil.fd(op.HE("repeatelement", i), "");
				if (StringUtil.Jf(ie))
				{
					eleIndex.Add(new FileEntry("", ""));
				}
				else
				{
					eleIndex.y(ReaderRegistry.GetEntries(pParentHandle, ie));
				}
			}
		}
		else
		{
			eleIndex.Add(new FileEntry("", ""));
		}
		bool item = StringUtil.fB(StringUtil.fd(op.uO("repeatmode"), "ITEM"), "ITEM");
		for (int j = 0; j < eleIndex.P(); j++)
		{
			FileEntry ew = eleIndex.S(j);
			string ei = ew.GetDisplayName();
			// A trailing slash is added so that an element "rows/0" and a map path "id" join as
			// "rows/0/id".
			if (!StringUtil.Jf(ei) && !(ei.EndsWith("/")))
			{
				ei = ei + "/";
			}
			PathEnumerator e = mappings.Q();
			while (e.Zk())
			{
				string ms = (string)(e.Zc());
				string cn = (string)mappings.a(ms);
				string col = ReaderRegistry.GetCurrentName(pParentHandle, ei + cn);
				if (item)
				{
					if (col != null)
					{
						op.HF(ms, col);
					}
				}
				else
				{
					op.sd(ms, (col == null) ? "" : col, j);
				}
			}
			if (item)
				op.gH();
		}
		if (!item)
			op.gH();
	}

}
}
