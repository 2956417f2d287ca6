/*
 * Implements a multi-assignment command. The element's text holds lines of the form name = value,
 * and each line is applied as an LCB setter with the element's item and ns. LCB.V then writes the
 * value to attribute name on that item, or on the default item when item is absent. Line endings
 * are normalised to CRLF before splitting. Lines accepted by LmJ.jW are skipped. A line without
 * '=', or starting with '=', throws.
 */
using System;
using dxo110O;
namespace dxo150O
{
	internal sealed class LCs : Lxs
	{
		private string itemName;

		private string nsName;

		private string code;

		private Lkm node;

		public LCs(Lkm source)
		{
			node = source;
			string item = null;
			string text = node.x();
			string ns = null;
			LGU enumerator = node.cbb.b();
			while (enumerator.He())
			{
				Lkk attribute = (Lkk)enumerator.HX();
				string name = attribute.O();
				string value = attribute.g();
				if (name.Equals("item"))
				{
					item = value;
				}
				else
				{
					if (name.Equals("ns"))
					{
						ns = value;
					}
					else
					{
						throw new LVE("rsb:setm", "Unknown attribute \"" + name + "\".", node);
					}
				}
			}
			this.Init(item, text, ns);
		}

		private void Init(string item, string text, string ns)
		{
			itemName = item;
			code = text;
			this.nsName = ns;
		}

		public void Hl(LOW context)
		{
			context.i();
			context.Va(node.cbd);
			LCs.M(this, context);
		}

		public static void M(LCs setter, LOW context)
		{
			string newLine = "\r\n";
			// Bare LF and CRLF both end up as CRLF, so splitting on newLine handles either style.
			string body = setter.code == null ? null : setter.code.Replace("\r\n", "\n").Replace("\n", newLine);
			string[] lines = LmJ.ME(body, newLine);
			if (lines != null)
			{
				for (int index = 0; index < lines.Length; index++)
				{
					string line = lines[index];
					if (LmJ.jW(line))
					{
						continue;
					}
					int eq = line.IndexOf('=');
					if (eq <= 0)
					{
						throw new LVE("rsb:setm", "Invalid set code: \"" + line + "\".", setter.node);
					}
					string name = LNG.M(line, 0, eq).Trim();
					string value = LNG.F(line, eq + 1).Trim();
					// A value opening with ''' continues across lines until one ends with '''.
					// Index advances past the joined lines so they are not parsed again. For
					// example, "a = '''x" followed by "y'''" gives a = "x\r\ny".
					if (value.StartsWith("'''"))
					{
						value = LNG.F(value, 3);
						while (!value.EndsWith("'''") && index < lines.Length - 1)
						{
							value = value + newLine + lines[index = index + 1];
						}
						if (value.EndsWith("'''"))
						{
							value = LNG.M(value, 0, value.Length - 3);
						}
					}
					else
					{
						// One leading double quote is dropped, and one trailing quote only when
						// present.
						if (value.StartsWith("\""))
						{
							value = LNG.F(value, 1);
							if (value.EndsWith("\""))
							{
								value = LNG.M(value, 0, value.Length - 1);
							}
						}
					}
					try
					{
						// Errors from the setter are rethrown as rsb:setm errors quoting the
						// offending line.
						LCB.V(new LCB(setter.itemName, name, value, setter.nsName, null), context);
					}
					catch (CodedException error)
					{
						throw new LVE("rsb:setm", "Failed to execute set code: \"" + line + "\". Error: " + LmJ.KZ(error), setter.node);
					}
				}
			}
		}
	}
}
