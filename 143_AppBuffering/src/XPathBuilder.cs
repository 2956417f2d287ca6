/*
 * Builds a small XML tree from path and value pairs and serializes it. Each AddPath walks its path
 * from the top. The first segment picks or creates an entry in roots; each later segment picks the
 * n-th same-named child of current or creates it, padding with empty elements when [n] skips
 * positions. The last segment receives the value as text, or as an attribute when '@' is present.
 * current is a cursor for a single call and is reset afterwards, even on failure; arrayMode adds
 * handling for elements named Row.
 */
using System;

namespace App.Buffering
{
	internal class XPathBuilder
	{
		/// <summary>
		/// Top-level elements in insertion order; ToString writes every one, so several roots give
		/// several top-level elements.
		/// </summary>
		private ObjectList roots;
		private XmlNode current;
		private bool emitDeclaration = true;
		private bool arrayMode = false;
		public XPathBuilder()
		{
			this.roots = new ObjectList();
		}

		/// <summary>
		/// On an empty builder, AddPath("/a/b[1]", "x") makes root a with two b children, an empty
		/// filler followed by one holding x.
		/// </summary>
		public void AddPath(string path, string value)
		{
			try
			{
				string[] parts = ValueHelper.M(path, false, '/');
				for (int position = 0; position < parts.Length; position++)
				{
					string part = parts[position];
					bool by = !part.Equals("");
					if (!by)
					{
						continue;
					}
					string name = this.GetElementName(part);
					int index = 0;
					by = part.IndexOf('[') > -1;
					if (by)
					{
						index = this.GetIndex(part);
					}
					string attribute = this.GetAttributeName(part);
					by = this.current == null;
					// First segment: reuse the root with a matching name whose position equals the
					// index, or, in arrayMode, a root whose first child is Row.
					if (by)
					{
						int n;
						for (n = 0; n < this.roots.k(); n++)
						{
							XmlNode root = (XmlNode)this.roots.p(n);
							by = (!root.GetName().Equals(name) || index != n) && (!this.arrayMode || root.GetChildren().k() <= 0 || !root.GetChild(0).GetName().Equals("Row"));
							if (!by)
							{
								this.current = root;
								break;
							}
						}
						// Outside arrayMode, empty same-named roots are added until there are
						// index of them, so [2] places the new root third.
						while (!this.arrayMode && this.roots.k() < index)
						{
							this.roots.Add(new XmlNode(name, "", "", null));
						}
						by = this.current == null;
						if (by)
						{
							// A new root takes the value as well, even when the path continues;
							// WriteTo shows that text only if the root ends up with no children.
							this.current = new XmlNode(name, value, attribute, null);
							this.roots.Add(this.current);
						}
						else
						{
							by = ValueHelper.tq(attribute);
							// A reused root takes an attribute value, but its text is not set
							// here; in arrayMode with an index above 0, a new Row child becomes
							// current instead.
							if (!by)
							{
								this.current.AddAttribute(attribute, value);
							}
							else
							{
								by = !this.arrayMode || index <= 0 || this.current.GetChildren().k() <= 0
									|| !this.current.GetChild(0).GetName().Equals("Row");
								if (!by)
								{
									XmlNode row = new XmlNode("Row", value, attribute, null);
									this.current.AddChild(row);
									this.current = row;
								}
							}
						}
						continue;
					}
					bool found = false;
					int count = -1;
					int match = -1;
					int c;
					// count starts at -1 so that it becomes the 0-based position among same-named
					// children; the scan stops at position index, leaving match on that child.
					for (c = 0; count < index && c < this.current.GetChildren().k(); c++)
					{
						by = !this.current.GetChild(c).GetName().Equals(name);
						if (!by)
						{
							found = true;
							count++;
							match = c;
						}
					}
					by = found;
					if (!by)
					{
						by = !this.arrayMode;
						if (!by)
						{
							by = this.roots.k() != index || !name.Equals("Row");
							if (!by)
							{
								int w;
								for (w = 0; w < this.roots.k(); w++)
								{
									XmlNode root = (XmlNode)this.roots.p(w);
									by = !root.GetName().Equals(this.current.GetName());
									if (!by)
									{
										XmlNode row = new XmlNode("Row", root.GetText());
										((XmlNode)this.roots.p(0)).AddChild(row);
										count++;
									}
								}
								this.roots.h(1);
							}
						}
						// Fillers occupy positions up to index - 1: for b[2] with no b yet, two
						// empty b nodes come first and the new one is third.
						while (count < index - 1)
						{
							XmlNode filler = new XmlNode(name, "", "", null);
							this.current.AddChild(filler);
							count++;
						}
						// The new child holds the value as text when there is no attribute,
						// otherwise as that attribute with empty text, and it becomes current.
						XmlNode child = new XmlNode(name, ValueHelper.tq(attribute) ? value : "", null, null);
						child.AddAttribute(attribute, !ValueHelper.tq(attribute) ? value : "");
						this.current.AddChild(child);
						this.current = child;
					}
					else
					{
						by = !(count == index);
						if (!by)
						{
							by = !(position == parts.Length - 1);
							if (!by)
							{
								this.current = this.current.GetChild(match);
								by = ValueHelper.tq(attribute);
								if (!by)
								{
									this.current.AddAttribute(attribute, value);
								}
								else
								{
									this.current.SetText(value);
								}
							}
							else
							{
								this.current = this.current.GetChild(match);
							}
						}
						else
						{
							by = count >= index;
							if (!by)
							{
								by = !this.arrayMode || !name.Equals("Row");
								if (!by)
								{
									XmlNode child = new XmlNode(name, value, attribute, null);
									this.current.AddChild(child);
									by = position == parts.Length - 1;
									if (!by)
									{
										this.current = child;
									}
								}
								else
								{
									by = !this.arrayMode || index <= 0 || this.current.GetChild(0).GetChildren().k() <= 0 || !this.current.GetChild(0).GetChild(0).GetName().Equals("Row");
									if (!by)
									{
										this.current = this.current.GetChild(match);
										XmlNode row = new XmlNode("Row", value, attribute, null);
										this.current.AddChild(row);
										this.current = row;
									}
									else
									{
										while (count < index - 1)
										{
											XmlNode filler = new XmlNode(name, "", "", null);
											this.current.AddChild(filler);
											count++;
										}
										XmlNode child = new XmlNode(name, value, attribute, null);
										this.current.AddChild(child);
										this.current = child;
									}
								}
							}
							else
							{
								throw new RemotingException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
							}
						}
					}
				}
				this.current = null;
			}
			catch (RemotingException ex)
			{
				// Only RemotingException is wrapped as an XPathException; other exceptions pass
				// through unchanged.
				throw new XPathException("Error adding XPath: " + ex.C());
			}
			finally
			{
				// Also reset here so that a failed call does not leave the cursor inside the tree
				// for the next call.
				this.current = null;
			}
		}

		private string GetAttributeName(string part)
		{
			int index = part.IndexOf('@');
			string result;
			bool g = !(index == -1);
			if (!g)
			{
				result = "";
			}
			else
			{
				result = StringComparer.N(part, index + 1);
			}
			return result;
		}

		/// <summary>
		/// Without both brackets, the text given to ValueHelper.Gd stays "0"; anything Gd rejects
		/// becomes a RemotingException naming the part.
		/// </summary>
		private int GetIndex(string part)
		{
			int open = part.IndexOf('[');
			int close = part.IndexOf(']');
			string text = "0";
			int result;
			bool j = open < 0 || close < 0;
			if (!j)
			{
				text = StringComparer.b(part, open + 1, close);
			}
			try
			{
				result = ValueHelper.Gd(text);
			}
			catch (Exception)
			{
				throw new RemotingException("MIRORELXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + part);
			}
			return result;
		}

		private string GetElementName(string part)
		{
			int open = part.IndexOf('[');
			string result;
			bool h = open < 0;
			if (!h)
			{
				result = StringComparer.b(part, 0, open);
			}
			else
			{
				h = part.IndexOf('@') < 0;
				if (!h)
				{
					int at = part.IndexOf('@');
					result = StringComparer.b(part, 0, at);
				}
				else
				{
					result = part;
				}
			}
			return result;
		}

		/// <summary>
		/// MirorelXmlWriter turns this off so that captured fragments are stored without a
		/// declaration.
		/// </summary>
		public void SetEmitDeclaration(bool value)
		{
			this.emitDeclaration = value;
		}

		public void SetArrayMode(bool value)
		{
			this.arrayMode = value;
		}

		public override string ToString()
		{
			TextBuilder builder = new TextBuilder();
			bool g = !this.emitDeclaration;
			if (!g)
			{
				builder.ui("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			}
			int index;
			for (index = 0; index < this.roots.k(); index++)
			{
				((XmlNode)this.roots.p(index)).WriteTo("", builder);
			}
			string result = builder.ToString();
			return result;
		}
	}
}
