/*
 * Builds a tree of Jse nodes from XPath-like path/value pairs and renders it as indented XML text.
 * Each call to v walks its path one step at a time, starting at the list of roots. It moves
 * currentNode downward and creates missing elements, sibling padding and attributes as needed.
 * currentNode is reset after every call, so the next path starts again at the roots. Row mode
 * changes how roots are matched and adds "Row" children for repeated indices. ToString serializes
 * every root in order, preceded by an XML declaration unless x(false) was called.
 */
using System;
namespace bs160y
{
   internal class JsR
	{
		/// <summary>
		/// Top-level nodes in insertion order; more than one root is allowed and each is serialized
		/// in turn.
		/// </summary>
		private Jdm rootNodes;
		/// <summary>
		/// Position of the walk within the current v call; null means the next step is matched
		/// against the roots.
		/// </summary>
		private Jse currentNode;
		private bool writeDeclaration = true;
		private bool rowMode = false;

		public JsR()
		{
			this.rootNodes = new Jdm();
		}
		
		public void v(string xpath, string value)
		{
			try
			{
				string[] parts = JRu.j(xpath, false, '/');
				
				for (int partIndex = 0; partIndex < parts.Length; partIndex++)
				{
					string part = parts[partIndex];
					
					if (part.Equals(""))
						continue;
					
					string elementName = GetElementName(part);
					
					int index = 0;
					
					if (part.IndexOf('[') > -1)
					{
						index = GetIndex(part);
					}
					
					string attributeName = GetAttributeName(part);
					
					if (this.currentNode == null)
					{
						int nodeIndex;
						
						// A root is reused when its name matches and its position in the list
						// equals the index; in row mode any root whose first child is "Row" is
						// taken instead.
						for (nodeIndex = 0; nodeIndex < this.rootNodes.G(); nodeIndex++)
						{
							Jse root = (Jse)this.rootNodes.B(nodeIndex);
						
							if ((root.e().Equals(elementName) && index == nodeIndex) || (this.rowMode && root.a().G() > 0 && root.P(0).e().Equals("Row")))
							{
								this.currentNode = root;
								break;
							}
						}
						
						// Outside row mode, empty roots with the same name are added until the
						// list holds index entries.
						while (!this.rowMode && this.rootNodes.G() < index)
						{
							this.rootNodes.Add(new Jse(elementName, "", "", null));
						}
						
						if (this.currentNode == null)
						{
							this.currentNode = new Jse(elementName, value, attributeName, null);
							this.rootNodes.Add(this.currentNode);
						}
						else if (!JRu.QG(attributeName))
						{
							this.currentNode.n(attributeName, value);
						}
						else if (this.rowMode && index > 0 && this.currentNode.a().G() > 0
							&& this.currentNode.P(0).e().Equals("Row"))
						{
							Jse row = new Jse("Row", value, attributeName, null);
							this.currentNode.u(row);
							this.currentNode = row;
						}
					}
					else
					{
						bool found = false;
						int matchCount = -1;
						int matchIndex = -1;
						int childIndex;
					
						// Counts same-named children and stops once the index-th match is reached.
						// matchCount ends as the zero-based number of the last match, and
						// matchIndex as its child position. Example: index 2 over children a,b,a,a
						// gives matchCount 2 and matchIndex 3.
						for (childIndex = 0; matchCount < index && childIndex < this.currentNode.a().G(); childIndex++)
						{
							if (this.currentNode.P(childIndex).e().Equals(elementName))
							{
								found = true;
								matchCount++;
								matchIndex = childIndex;
							}
						}

						if (!found)
						{
							if (this.rowMode)
							{
								if ((this.rootNodes.G() == index && elementName.Equals("Row")))
								{
									for (int rootIndex = 0; rootIndex < this.rootNodes.G(); rootIndex++)
									{
										Jse root = (Jse)this.rootNodes.B(rootIndex);
										if (root.e().Equals(currentNode.e()))
										{
											Jse row = new Jse("Row", root.B());
											((Jse)this.rootNodes.B(0)).u(row);
											matchCount++;
										}
									}
									this.rootNodes.c(1);
								}
							}
						    
						    // Empty fillers make the new child land at the requested position:
						    // with no match (matchCount -1) and index 2, two fillers are added, so
						    // the new child is the third of its name.
						    for (; matchCount < index - 1; matchCount++)
						    {
								Jse filler = new Jse(elementName, "", "", null);
								this.currentNode.u(filler);
							}
							
							// The value goes to the element text when there is no attribute step,
							// otherwise to the attribute; n ignores the empty attribute name.
							Jse child = new Jse(elementName, JRu.QG(attributeName) ? value : "", null, null);
							child.n(attributeName, !JRu.QG(attributeName) ? value : "");
							this.currentNode.u(child);
							this.currentNode = child;
						}
						else if (matchCount == index)
						{
							// Only on the last step is the value written, replacing the text or
							// adding an attribute; earlier steps just descend.
							if (partIndex == parts.Length - 1)
						    {
								this.currentNode = this.currentNode.P(matchIndex);
								if (!JRu.QG(attributeName))
								{
									this.currentNode.n(attributeName, value);
								}
								else
								{
									currentNode.M(value);
								}
						    }
						    else
						    {
								this.currentNode = this.currentNode.P(matchIndex); // The index path continues on to the next part..
						    }
						}
						else if (matchCount < index)
						{
							// In row mode each "Row" step appends a fresh row, and descends into
							// it unless the path ends here.
							if (this.rowMode && elementName.Equals("Row"))
						   {
								Jse child = new Jse(elementName, value, attributeName, null);
								this.currentNode.u(child);
								if (partIndex != parts.Length - 1)
								{
									this.currentNode = child;
								}
						   }
						   else if (this.rowMode && index > 0 && this.currentNode.P(0).a().G() > 0 && this.currentNode.P(0).P(0).e().Equals("Row"))
						   {
							   this.currentNode = this.currentNode.P(matchIndex);
							   Jse row = new Jse("Row", value, attributeName, null);
							   this.currentNode.u(row);
							   this.currentNode = row;
						   }
						   else
						   {
							   // Same padding as above: one existing match (matchCount 0) and
							   // index 3 add two fillers, putting the new child at zero-based
							   // position 3.
							   for (; matchCount < index - 1; matchCount++)
							   {
								   Jse filler = new Jse(elementName, "", "", null);
								   this.currentNode.u(filler);
							   }
				
							   Jse child = new Jse(elementName, value, attributeName, null);
							   this.currentNode.u(child);
							   this.currentNode = child;
						   }
						}
						else
						{
						    throw new JFg("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
						}
					}
				}
				
				this.currentNode = null;
			}
			catch (JFg ex)
			{
				throw new JRg("Error adding XPath: " + ex.i());
			}
			finally
			{
				this.currentNode = null;
			}
		}
		
		private string GetAttributeName(string part)
		{
			int atIndex = part.IndexOf('@');
			
			string attributeName;
			
			if (atIndex == -1)
			{
				attributeName = "";
			}
			else
			{
				attributeName = Jxg.n(part, atIndex + 1);
			}
			
			return attributeName;
		}
		
		/// <summary>
		/// Reads the text between the first '[' and the first ']' and parses it with JRu.QX. With
		/// no closing bracket the index is 0. A predicate that does not parse, such as a condition
		/// instead of a number, raises JFg.
		/// </summary>
		private int GetIndex(string part)
		{
			int openIndex = part.IndexOf('[');
			int closeIndex = part.IndexOf(']');
			
			string indexText = "0";
			if (openIndex >= 0 && closeIndex >= 0)
			{	 
				indexText = Jxg.Y(part, openIndex + 1, closeIndex);
			}
			
			int index;
			
			try
			{
				index = JRu.QX(indexText);
			}
			catch (System.Exception)
			{
				throw new JFg("MIRORELXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + part);
			}

		   return index;
		}
		
		private string GetElementName(string part)
		{
			int bracketIndex = part.IndexOf('[');
			
			string elementName;
			
			if (bracketIndex >= 0)
			{
				elementName = Jxg.Y(part, 0, bracketIndex);
			}
			else if (part.IndexOf('@') >= 0)
			{
			   int atIndex = part.IndexOf('@');
			   elementName = Jxg.Y(part, 0, atIndex);
			}
			else
			{
				elementName = part;
			}

		return elementName;
		}
		
		public void x(bool enabled)
		{
			this.writeDeclaration = enabled;
		}
		
		public void O(bool enabled)
		{
			this.rowMode = enabled;
		}
		
		/// <summary>
		/// Each root's i call writes a line break before itself only when output already holds
		/// text, so the declaration and the roots end up on separate lines.
		/// </summary>
		public override string ToString()
		{
			Jxx output = new Jxx();
			if (this.writeDeclaration)
			{
				output.Ab("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			}
			for (int index = 0; index < this.rootNodes.G(); index++)
			{
				((Jse)this.rootNodes.B(index)).i("", output);
			}
			string result = output.ToString();
			return result;
		}
	}
}
