/*
 * Holds one element of a parsed XML response as a tree node, with its name, text, attributes,
 * children and a link back to its parent. Attributes and children are each kept in two TcS lists
 * that stay aligned by position. Every child also carries an occurrence number among its siblings
 * that share its name.
 */
using System;

namespace calneRen
{
   internal class ResponseNode
   {
      internal string Name = "";
      internal TcS AttributeNames;
      internal TcS AttributeValues;
      internal ResponseNode Parent = null;
      internal TcS Children = null;         //child
      /// <summary>
      /// Entry i is the number of earlier siblings that share child i's Name, so it stays aligned
      /// with Children.
      /// </summary>
      internal TcS ChildIndexes = null;
      internal string Text = "";

      public ResponseNode(string name)
      {
         this.Children = new TcS();
         this.ChildIndexes = new TcS();
         this.Name = name;
         this.AttributeNames = new TcS();
         this.AttributeValues = new TcS();
      }

      internal void SetText(string text)
      {
         this.Text = text;
      }
      internal void AddChild(ResponseNode child)
      {
         // Counts the existing children whose Name equals the new child's before appending it. For
         // children added as Line, Tax, Line the stored indexes are 0, 0 and 1.
         int sameNameCount = 0;
         int i = 0;
         while (i < this.Children.g())
         {
            ResponseNode existing = (ResponseNode)this.Children.K(i);
            if (existing.Name.Equals(child.Name))
            {
               sameNameCount++;
            }
            i++;
         }
         this.Children.Add(child);
         this.ChildIndexes.Add(sameNameCount);
      }
      internal ResponseNode GetChild(int index)
      {
         ResponseNode child = (ResponseNode)this.Children.K(index);
         return child;
      }
      internal TcS GetChildren()
      {
         TcS children = this.Children;
         return children;
      }
      internal void SetParent(ResponseNode parent)
      {
         this.Parent = parent;
      }
      internal ResponseNode GetParent()
      {
         ResponseNode parent = this.Parent;
         return parent;
      }
      internal void AddAttribute(string name, string value)
      {
         this.AttributeNames.Add(name);
         this.AttributeValues.Add(value);
      }
      internal TcS GetAttributeNames()
      {
         TcS names = this.AttributeNames;
         return names;
      }
      internal TcS GetAttributeValues()
      {
         TcS values = this.AttributeValues;
         return values;
      }
      internal int GetChildIndex(int index)
      {
         // The index was stored as a boxed int, so it is turned back into an int by parsing its
         // string form.
         int childIndex = int.Parse(this.ChildIndexes.K(index).ToString());
         return childIndex;
      }
   }
}
