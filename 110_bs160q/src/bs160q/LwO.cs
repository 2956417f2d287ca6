/*
 * Builds an element tree from path strings and prints it as indented XML. Each call to l walks one
 * path such as "a/b[1]@id", reusing or creating LwQ nodes. Where a bracket index asks for a later
 * position, it first adds empty same-named siblings so the new node lands there. current holds the
 * node reached so far and is cleared after every call. Repeated-element mode, switched by H, adds
 * special handling for children named "Row". ToString writes an optional XML declaration and then
 * each root in order.
 */
using bs160q;
using System;

namespace bs160q
{
    internal class LwO
	{
		private LSw roots;

		private LwQ current;

		internal static char[] iV;

		private bool addHeader = true;

		private bool repeatedElementMode = false;

		public LwO()
		{
			this.roots = new LSw();
		}

		/// <summary>
		/// Each segment is split into an element name, a zero-based position (0 when there is no
		/// bracket) and an optional attribute named after '@'. An Lva raised on the way is rethrown
		/// as Lpa with its message appended.
		/// </summary>
		public void l(string useXPath, string elementValue)
		{
			try
			{
				string[] array = LBL.R(useXPath, false, '/');
				int step = 0;
				while (step < array.Length)
				{
					string text = array[step];
					// Empty segments, such as the one before a leading slash, are skipped.
					if (!text.Equals(""))
					{
						string elementName = this.GetElementName(text);
						int position = 0;
						if (text.IndexOf('[') > -1)
						{
							position = this.GetIndex(text);
						}
						string attributeName = this.GetAttributeName(text);
						// The first segment is resolved against the roots and every later one
						// against the children of current.
						if (this.current == null)
						{
							int index = 0;
							while (index < this.roots.C())
							{
								LwQ node = (LwQ)this.roots.F(index);
								// A root is reused only when the root at index position has this
								// name. In repeated-element mode, any root whose first child is
								// named Row is taken instead.
								if ((node.F().Equals(elementName) && position == index) || (this.repeatedElementMode && node.Y().C() > 0 && node.R(0).F().Equals("Row")))
								{
									this.current = node;
									break;
								}
								index++;
							}
							// Outside repeated-element mode, empty roots are added until the new
							// root will sit at index position: for "a[2]" with no roots, two empty
							// "a" roots come first.
							while (!this.repeatedElementMode && this.roots.C() < position)
							{
								this.roots.Add(new LwQ(elementName, "", "", null));
							}
							if (this.current == null)
							{
								this.current = new LwQ(elementName, elementValue, attributeName, null);
								this.roots.Add(this.current);
							}
							else if (!LBL.BH(attributeName))
							{
								this.current.K(attributeName, elementValue);
							}
							else if (this.repeatedElementMode && position > 0 && this.current.Y().C() > 0
								&& this.current.R(0).F().Equals("Row"))
							{
								LwQ row = new LwQ("Row", elementValue, attributeName, null);
								this.current.K(row);
								this.current = row;
							}
						}
						else
						{
							bool found = false;
							int matches = -1;
							int matchIndex = -1;
							int index = 0;
							// matches counts same-named children from -1 and stops once it reaches
							// position, so afterwards it is at most position, and matchIndex is
							// the child holding the last match.
							while (matches < position && index < this.current.Y().C())
							{
								if (this.current.R(index).F().Equals(elementName))
								{
									found = true;
									matches++;
									matchIndex = index;
								}
								index++;
							}
							if (!found)
							{
								if (this.repeatedElementMode && this.roots.C() == position && elementName.Equals("Row"))
								{
									int rootIndex = 0;
									while (rootIndex < this.roots.C())
									{
										LwQ root = (LwQ)this.roots.F(rootIndex);
										if (root.F().Equals(this.current.F()))
										{
											LwQ row = new LwQ("Row", root.V());
											((LwQ)this.roots.F(0)).K(row);
											matches++;
										}
										rootIndex++;
									}
									this.roots.B(1);
								}
								// Fillers bring the same-named children up to position, so the new
								// child lands at that index: for "b[2]" with no "b" children, two
								// empty "b" elements are added first.
								while (matches < position - 1)
								{
									LwQ filler = new LwQ(elementName, "", "", null);
									this.current.K(filler);
									matches++;
								}
								// The value becomes the element text when no attribute is named,
								// and the attribute value otherwise; K ignores a blank attribute
								// name.
								LwQ child = new LwQ(elementName, LBL.BH(attributeName) ? elementValue : "", null, null);
								child.K(attributeName, !LBL.BH(attributeName) ? elementValue : "");
								this.current.K(child);
								this.current = child;
							}
							else if (matches == position)
							{
								// On the last segment an existing node is updated in place: the
								// attribute is added, or the text is replaced.
								if (step == array.Length - 1)
								{
									this.current = this.current.R(matchIndex);
									if (!LBL.BH(attributeName))
									{
										this.current.K(attributeName, elementValue);
									}
									else
									{
										this.current.Y(elementValue);
									}
								}
								else
								{
									this.current = this.current.R(matchIndex);
								}
							}
							else if (matches < position)
							{
								if (this.repeatedElementMode && elementName.Equals("Row"))
								{
									LwQ child = new LwQ(elementName, elementValue, attributeName, null);
									this.current.K(child);
									if (step != array.Length - 1)
									{
										this.current = child;
									}
								}
								else if (this.repeatedElementMode && position > 0 && this.current.R(0).Y().C() > 0 && this.current.R(0).R(0).F().Equals("Row"))
								{
									this.current = this.current.R(matchIndex);
									LwQ row = new LwQ("Row", elementValue, attributeName, null);
									this.current.K(row);
									this.current = row;
								}
								else
								{
									// Same padding, counted on from the existing matches: with one
									// "b" present and "b[3]", two fillers are added and the new
									// node becomes the fourth "b".
									while (matches < position - 1)
									{
										LwQ filler = new LwQ(elementName, "", "", null);
										this.current.K(filler);
										matches++;
									}
									LwQ child = new LwQ(elementName, elementValue, attributeName, null);
									this.current.K(child);
									this.current = child;
								}
							}
							else
							{
								throw new Lva("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
							}
						}
					}
					step++;
				}
				this.current = null;
			}
			catch (Lva ex)
			{
				throw new Lpa("Error adding XPath: " + ex.D());
			}
			finally
			{
				// Clearing current here lets the next call start again from the roots, even after
				// an error.
				this.current = null;
			}
		}

		private string GetAttributeName(string useXPath)
		{
			int num = useXPath.IndexOf('@');
			string result;
			if (num == -1)
			{
				result = "";
			}
			else
			{
				result = Lja.O(useXPath, num + 1);
			}
			return result;
		}

		/// <summary>
		/// Reads the text between '[' and ']' as the index, and keeps "0" when either bracket is
		/// missing. Text that LBL.BI cannot convert raises Lva.
		/// </summary>
		private int GetIndex(string useXPath)
		{
			int num = useXPath.IndexOf('[');
			int num2 = useXPath.IndexOf(']');
			string text = "0";
			if (num >= 0 && num2 >= 0)
			{
				text = Lja.O(useXPath, num + 1, num2);
			}
			int result;
			try
			{
				result = LBL.BI(text);
			}
			catch (Exception)
			{
				throw new Lva("RSBXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + useXPath);
			}
			return result;
		}

		/// <summary>
		/// The name ends at '[' if there is one, otherwise at '@', otherwise it is the whole
		/// segment.
		/// </summary>
		private string GetElementName(string trueXPath)
		{
			int pos = trueXPath.IndexOf('[');
			string elementName;
			if (pos >= 0)
			{
				elementName = Lja.O(trueXPath, 0, pos);
			}
			else if (trueXPath.IndexOf('@') >= 0)
			{
				pos = trueXPath.IndexOf('@');
				elementName = Lja.O(trueXPath, 0, pos);
			}
			else
			{
				elementName = trueXPath;
			}
			return elementName;
		}

		public void A(bool addXMLHeader)
		{
			this.addHeader = addXMLHeader;
		}

		public void H(bool repeatedElementMode)
		{
			this.repeatedElementMode = repeatedElementMode;
		}

		/// <summary>
		/// Roots are printed in order with an empty indent; p puts the line breaks between
		/// elements.
		/// </summary>
		public override string ToString()
		{
			Lme output = new Lme();
			if (this.addHeader)
			{
				output.GW("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			}
			int num = 0;
			while (num < this.roots.C())
			{
				((LwQ)this.roots.F(num)).p("", output);
				num++;
			}
			return output.ToString();
		}
	}
}
