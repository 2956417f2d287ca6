/*
 * Models a schema tree. SchemaNode carries the name, tag, value and occurrence bounds common to
 * every node, and SchemaGroup is the composite kind (GetKind 2), holding ordered children and
 * RuleDescriptor checks. Groups recurse into their children to count leaves and test equivalence,
 * export themselves as a "cde" XML element, and name generated children after their own name and
 * position.
 */
namespace NetSuiteConnector {
    using System;

    internal abstract class SchemaNode : SchemaReaderBase {

      private String name = "";
      private String tag = "";
      private String value = "";
      private int minOccurs;
      private int maxOccurs;

      /// <summary>
      /// Every node starts required and single, the same state Reset restores.
      /// </summary>
      public SchemaNode() {
        minOccurs = 1;
        maxOccurs = 1;
      }

      public virtual void Reset() {
        minOccurs = 1;
        maxOccurs = 1;
        value = "";
        name = "";
        tag = "";
      }

      public int GetMaxOccurs() {
        int result = maxOccurs;
        return result;
      }

      public void SetMaxOccurs(int count) {
        maxOccurs = count;
      }

      public int GetMinOccurs() {
        int result = minOccurs;
        return result;
      }

      public void SetMinOccurs(int count) {
        minOccurs = count;
      }

      public String GetName() {
        String result = name;
        return result;
      }

      public void SetName(String text) {
        name = text;
      }

      public String GetTag() {
        String result = tag;
        return result;
      }

      public void SetTag(String text) {
        tag = text;
      }

      public String GetValue() {
        String result = value;
        return result;
      }

      public void SetValue(String text) {
        value = text;
      }

      public Boolean IsOptional() {
        bool result = (GetMinOccurs() <= 0);
        return result;
      }

      /// <summary>
      /// Compares only the five scalar fields. SchemaGroup adds a kind check and a child-by-child
      /// comparison.
      /// </summary>
      public virtual Boolean IsEquivalentTo(SchemaNode other) {
        bool result = name.Equals(other.name) && tag.Equals(other.tag) && minOccurs == other.minOccurs && maxOccurs == other.maxOccurs && value.Equals(other.value);
        return result;
      }

      public Boolean IsComplex() {
        bool result = (GetKind() == 2);
        return result;
      }

      public abstract int GetKind();

      public abstract int CountLeaves();

      public virtual XmlNode ToXmlNode() {
        XmlNode result = null;
        return result;
      }

      /// <summary>
      /// Copies the scalar fields after the base copy. SchemaGroup's CopyFrom takes a SchemaGroup
      /// and is an overload, so a call through a SchemaNode reference copies only these fields.
      /// </summary>
      public virtual void CopyFrom(SchemaNode source) {
        base.CopyFrom(source);
        name = source.name;
        tag = source.tag;
        value = source.value;
        minOccurs = source.GetMinOccurs();
        maxOccurs = source.GetMaxOccurs();
      }
    }

    internal sealed class SchemaGroup : SchemaNode {

      private ObjectList children = new ObjectList();
      private ObjectList attributes = new ObjectList();

      public SchemaGroup() {
      }

      /// <summary>
      /// Sums leaf counts recursively, so an empty group gives 0.
      /// </summary>
      public override int CountLeaves() {
        int total = 0;
        int index = 0;
        while (index < children.Count) {
          SchemaNode child = (SchemaNode) children[index];
          total += child.CountLeaves();
          index++;
        }

        int result = total;
        return result;
      }

      public override int GetKind() {
        int result = 2;
        return result;
      }

      /// <summary>
      /// Hides the base method: on a SchemaGroup reference it returns the child count. Through a
      /// SchemaNode reference, in IsEquivalentTo, and via base.GetMaxOccurs, the stored maxOccurs
      /// is used instead.
      /// </summary>
      public new int GetMaxOccurs() {
        int result = children.Count;
        return result;
      }

      public SchemaNode GetChild(int index) {
        SchemaNode result = (index < children.Count) ? (SchemaNode) children[index] : null;
        return result;
      }

      public void AddChild(SchemaNode child) {
        children.Add(child);
      }

      public void AddElement(int dataType, int minLength, int maxLength, Boolean optional) {
        AddNamedElement(dataType, minLength, maxLength, optional, "");
      }

      /// <summary>
      /// Names the element after this group and its 1-based position: a group G that already has 2
      /// children names the new one G.3. An optional element gets minOccurs 0.
      /// </summary>
      public void AddNamedElement(int dataType, int minLength, int maxLength, Boolean optional, String text) {
        EdiCompositeField element = new EdiCompositeField();
        element.SetName(GetName() + '.' + (GetMaxOccurs() + 1));
        element.SetDataType(dataType);
        element.SetMinLength(minLength);
        element.SetMaxLength(maxLength);
        element.SetValue(text);
        if (optional) {
          element.SetMinOccurs(0);
        }

        AddChild(element);
      }

      public void AddAttribute(RuleDescriptor attribute) {
        attributes.Add(attribute);
      }

      public void SetAttributes(ObjectList list) {
        attributes = list;
      }

      /// <summary>
      /// Applies every rule in insertion order with identical arguments.
      /// </summary>
      public void ValidateAttributes(ValidationContext context, int position, String text, int line, int column, int length, IEdiWriter writer) {
        int index = 0;
        while (index < attributes.Count) {
          RuleDescriptor rule = (RuleDescriptor) attributes[index];
          rule.Validate(context, position, text, line, column, length, writer);
          index++;
        }
      }

      /// <summary>
      /// Checks in this order: kind, scalar fields, child count, then each child pair by position,
      /// recursing. Attribute rules are not compared.
      /// </summary>
      public override Boolean IsEquivalentTo(SchemaNode other) {
        bool same = other.GetKind() == 2;
        if (!same) {
          return false;
        }

        same = base.IsEquivalentTo(other);
        if (!same) {
          return false;
        }

        SchemaGroup otherGroup = (SchemaGroup) other;
        ObjectList ownChildren = this.children;
        ObjectList otherChildren = otherGroup.children;
        same = ownChildren == null;
        if (same) {
          ownChildren = new ObjectList();
        }

        same = otherChildren == null;
        if (same) {
          otherChildren = new ObjectList();
        }

        same = ownChildren.Count == otherChildren.Count;
        if (!same) {
          return false;
        }

        int index = 0;
        while (index < ownChildren.Count) {
          SchemaNode ownChild = (SchemaNode) ownChildren[index];
          SchemaNode otherChild = (SchemaNode) otherChildren[index];
          same = ownChild.GetKind() == otherChild.GetKind() && ownChild.IsEquivalentTo(otherChild);
          if (!same) {
            return false;
          }

          index++;
        }

        return true;
      }

      /// <summary>
      /// Sets name, minOccurs and the stored maxOccurs as attributes, then appends each child's
      /// node in order, followed by each rule's node.
      /// </summary>
      public override XmlNode ToXmlNode() {
        ObjectList nodeAttributes = new ObjectList();
        nodeAttributes.Add(XmlFactory.CreateAttribute("name", this.GetName()));
        nodeAttributes.Add(XmlFactory.CreateAttribute("minOccurs", this.GetMinOccurs()));
        nodeAttributes.Add(XmlFactory.CreateAttribute("maxOccurs", base.GetMaxOccurs()));
        XmlNode node = XmlFactory.CreateElement("cde", nodeAttributes, "");
        int index = 0;
        while (index < GetMaxOccurs()) {
          SchemaNode child = GetChild(index);
          node.AppendChild(child.ToXmlNode());
          index++;
        }

        index = 0;
        while (index < attributes.Count) {
          RuleDescriptor rule = (RuleDescriptor) attributes[index];
          node.AppendChild(rule.ToXmlNode());
          index++;
        }

        XmlNode result = node;
        return result;
      }

      /// <summary>
      /// Rebuilds both lists from the source, so later additions to either group do not affect the
      /// other. The child and rule objects themselves are the source's own.
      /// </summary>
      public void CopyFrom(SchemaGroup source) {
        base.CopyFrom(source);
        children.Clear();
        attributes.Clear();
        int index = 0;
        while (index < source.children.Count) {
          children.Add(source.children[index]);
          index++;
        }

        index = 0;
        while (index < source.attributes.Count) {
          attributes.Add(source.attributes[index]);
          index++;
        }
      }
    }
}
