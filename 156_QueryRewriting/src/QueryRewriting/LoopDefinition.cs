/*
 * Builds a schema node of kind 3 named "*" whose tag is taken from its first child and whose text
 * and XML forms show its occurrence bounds, with the XML form also including its children.
 */
namespace QueryRewriting
{
    /// <summary>
    /// This is the used to represent a variable length loop.
    /// </summary>
    internal sealed class LoopDefinition : SchemaNode
    {
        public LoopDefinition() :
            base()
        {
            // Initialize clears the name along with every other field, so SetName has to come
            // after it; kind 3 is the value IsSegmentAt tests for.
            this.Initialize(3);
            this.SetName("*");
        }

        public override string GetTag()
        {
            // A first child of kind 3 is cast to LoopDefinition, so the tag resolves down the
            // chain of first children; with no children the tag is empty.
            if (this.GetChildCount() > 0 && this.IsSegmentAt(0))
            {
                return this.GetElementAt(0).GetTag();
            }
            else if (this.GetChildCount() > 0)
            {
                return GetChild(0).GetTag();
            }
            else
            {
                return "";
            }
        }

        public override string ToString()
        {
            // Tag ABC with bounds 0 and 5 prints "{ ABC[0,5] }".
            return "{ " + GetTag() + "[" + GetMinOccurs() + "," + GetMaxOccurs() + "] }";
        }

        public override XmlElement ToXml()
        {
            ObjectList2 k6 = new ObjectList2();
            k6.Add((object)XmlBuilder.S("name", this.GetName()));
            k6.Add((object)XmlBuilder.c("minOccurs", GetMinOccurs()));
            k6.Add((object)XmlBuilder.c("maxOccurs", GetMaxOccurs()));
            XmlElement k5 = XmlBuilder.S("loop", k6, "");
            // Child XML is appended after the loop element is built, in child order.
            this.AddChildrenXml(k5);
            return k5;
        }
    }
}
