/*
 * Builds an XML tree from xpath and value pairs and prints it with ToString. Each AddXPath call
 * walks the xpath's segments from the roots with current as a cursor, reusing matching nodes and
 * creating missing ones, then resets current to null. Row mode changes how repeated Row elements
 * are grouped under a root.
 */
namespace dzo150j
{
	internal class XPathXmlWriter
	{
		private Gau roots;

		private XPathNode current;

		private bool writeDeclaration = true;

		private bool rowMode = false;

		public XPathXmlWriter()
		{
			roots = new Gau();
		}

		/// <exception cref="GXX">GXX</exception>
		public void AddXPath(string xpath, string value)
		{
			try
			{
				// Empty segments, such as the one before a leading slash, are skipped.
				string[] parts = GXS.s(xpath, false, '/');
				for (int d = 0; d < parts.Length; d++)
				{
					string part = parts[d];
					if (part.Equals(""))
					{
						continue;
					}
					// A segment like item[2]@id gives element item, index 2 and attribute id;
					// without brackets the index is 0.
					string elementName = this.GetElementName(part);
					int index = 0;
					if (part.IndexOf('[') > -1)
					{
						index = GetIndex(part);
					}
					string attributeName = this.GetAttributeName(part);
					if (current == null)
					{
						for (int k = 0; k < roots.B(); k++)
						{
							XPathNode node = (XPathNode)roots.m(k);
							// A root is reused when its name matches and its position equals
							// index, or, in row mode, when its first child is named Row.
							bool z = (!node.GetName().Equals(elementName) || index != k) && (!rowMode || node.GetChildren().B() <= 0 || !node.GetChild(0).GetName().Equals("Row"));
							if (!z)
							{
								current = node;
								break;
							}
						}
						// Outside row mode, empty placeholder roots named elementName are added
						// until their number reaches index.
						while (!rowMode && roots.B() < index)
						{
							roots.Add((object)new XPathNode(elementName, "", "", (Gau)null));
						}
						if (current == null)
						{
							// A new root gets value even on an intermediate segment, but WriteTo
							// prints text only for nodes without children.
							current = new XPathNode(elementName, value, attributeName, (Gau)null);
							roots.Add((object)current);
						}
						else if (!GXS.ue(attributeName))
						{
							current.AddAttribute(attributeName, value);
						}
						else if (rowMode && index > 0 && current.GetChildren().B() > 0
							&& current.GetChild(0).GetName().Equals("Row"))
						{
							XPathNode row = new XPathNode("Row", value, attributeName, (Gau)null);
							current.AddChild(row);
							current = row;
						}
					}
					else
					{
						bool found = false;
						int count = -1;
						int position = -1;
						// count is the zero-based position among same-named children and stops
						// rising once it reaches index; position keeps the last such child.
						for (int k = 0; count < index && k < current.GetChildren().B(); k++)
						{
							if (current.GetChild(k).GetName().Equals(elementName))
							{
								found = true;
								count++;
								position = k;
							}
						}
						if (!found)
						{
							// In row mode, the text of each root named like current becomes a Row
							// child of the first root before the new node is added.
							if (rowMode && roots.B() == index && elementName.Equals("Row"))
							{
								for (int s = 0; s < roots.B(); s++)
								{
									XPathNode root = (XPathNode)roots.m(s);
									if (root.GetName().Equals(current.GetName()))
									{
										XPathNode row = new XPathNode("Row", root.GetText());
										((XPathNode)roots.m(0)).AddChild(row);
										count++;
									}
								}
								roots.r(1);
							}
							// Fillers put the new node at position index: for index 2 with no
							// match, count goes -1, 0, 1, so two empty fillers come first.
							while (count < index - 1)
							{
								XPathNode filler = new XPathNode(elementName, "", "", (Gau)null);
								current.AddChild(filler);
								count++;
							}
							// GXS.ue(attributeName) decides whether value goes to text or to the
							// attribute; GetAttributeName returns an empty string for segments
							// without @.
							XPathNode w = new XPathNode(elementName, GXS.ue(attributeName) ? value : "", (string)null, (Gau)null);
							w.AddAttribute(attributeName, !GXS.ue(attributeName) ? value : "");
							current.AddChild(w);
							current = w;
						}
						else if (count == index)
						{
							// Only the last segment writes value into an existing node; on earlier
							// segments the node is just entered.
							if (d == parts.Length - 1)
							{
								current = current.GetChild(position);
								if (!GXS.ue(attributeName))
								{
									current.AddAttribute(attributeName, value);
								}
								else
								{
									current.SetText(value);
								}
							}
							else
							{
								current = current.GetChild(position);
							}
						}
						else if (count < index)
						{
							if (rowMode && elementName.Equals("Row"))
							{
								XPathNode w = new XPathNode(elementName, value, attributeName, (Gau)null);
								current.AddChild(w);
								if (d != parts.Length - 1)
								{
									current = w;
								}
							}
							else if (rowMode && index > 0 && current.GetChild(0).GetChildren().B() > 0 && current.GetChild(0).GetChild(0).GetName().Equals("Row"))
							{
								current = current.GetChild(position);
								XPathNode row = new XPathNode("Row", value, attributeName, (Gau)null);
								current.AddChild(row);
								current = row;
							}
							else
							{
								while (count < index - 1)
								{
									XPathNode filler = new XPathNode(elementName, "", "", (Gau)null);
									current.AddChild(filler);
									count++;
								}
								XPathNode w = new XPathNode(elementName, value, attributeName, (Gau)null);
								current.AddChild(w);
								current = w;
							}
						}
						else
						{
							throw new GpX("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
						}
					}
				}
				current = null;
			}
			catch (GpX x)
			{
				// GpX from index parsing or node names is rethrown as GXX with an
				// error-adding-XPath prefix.
				throw new GXX("Error adding XPath: " + x.m());
			}
			finally
			{
				current = null;
			}
		}

		private string GetAttributeName(string part)
		{
			int b = part.IndexOf('@');
			string c;
			if (b == -1)
			{
				c = "";
			}
			else
			{
				c = Gja.I(part, b + 1);
			}
			return c;
		}

		private int GetIndex(string part)
		{
			int b = part.IndexOf('[');
			int c = part.IndexOf(']');
			string d = "0";
			if (b >= 0 && c >= 0)
			{
				d = Gja.D(part, b + 1, c);
			}
			int g;
			try
			{
				// Any failure of GXS.up is rethrown as GpX naming the segment.
				g = GXS.up(d);
			}
			catch (System.Exception)
			{
				throw new GpX("MIRORELXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + part);
			}
			return g;
		}

		private string GetElementName(string part)
		{
			int b = part.IndexOf('[');
			string d;
			if (b >= 0)
			{
				d = Gja.D(part, 0, b);
			}
			else if (part.IndexOf('@') >= 0)
			{
				int c = part.IndexOf('@');
				d = Gja.D(part, 0, c);
			}
			else
			{
				d = part;
			}
			return d;
		}

		public void SetWriteDeclaration(bool value)
		{
			this.writeDeclaration = value;
		}

		public void SetRowMode(bool value)
		{
			rowMode = value;
		}

		public override string ToString()
		{
			GjX a = new GjX();
			// With the declaration written first, the first root is also preceded by CRLF, since
			// WriteTo adds one once builder.l() is positive.
			if (this.writeDeclaration)
			{
				a.dH("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			}
			for (int b = 0; b < roots.B(); b++)
			{
				((XPathNode)roots.m(b)).WriteTo("", a);
			}
			string c = a.ToString();
			return c;
		}
	}
}
