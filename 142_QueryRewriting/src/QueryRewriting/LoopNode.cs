/*
 * LoopNode is a schema node of kind 3 named "*". It reports the tag of its first child, following
 * nested loops down to the first non-loop child. It serializes as a "loop" definition that holds
 * its occurrence bounds and its children's definitions.
 */
namespace QueryRewriting
{
    internal sealed class LoopNode : SchemaNode3
    {
        public LoopNode()
        {
            Reset(3);
            SetName("*");
        }

        public override string GetTag()
        {
            string result;
            // For example, if the first child is a kind-3 loop whose own first child has tag "N1",
            // the recursion returns "N1". A loop with no children reports "".
            if (GetChildCount() > 0 && IsSegmentAt(0))
            {
                result = GetLoop(0).GetTag();
            }
            else
            {
                result = GetChildCount() > 0 ? GetChild(0).GetTag() : "";
            }
            return result;
        }

        public override string ToString()
        {
            var tag = GetTag();
            // With tag "N1", min 0 and max 5 this gives "{ N1[0,5] }".
            var str = "{ " + tag + "[" + GetMinOccurs() + "," + GetMaxOccurs() + "] }";
            return str;
        }

        public override EdiSegmentNode ToDefinition()
        {
            var attributes = new ObjectList {
                SchemaBuilder.S("name", GetName()),
                SchemaBuilder.w("minOccurs", GetMinOccurs()),
                SchemaBuilder.w("maxOccurs", GetMaxOccurs())
            };
            var definition = SchemaBuilder.O("loop", attributes, "");
            // Child definitions are appended after the attributes, in child order.
            CopyChildDefinitions(definition);
            return definition;
        }
    }
}
