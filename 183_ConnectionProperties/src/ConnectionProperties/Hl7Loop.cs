/*
 * Hl7Loop is an Hl7Node of kind 3 with tag "*". It takes its label from its first child and writes
 * itself as a "loop" XML element carrying its occurrence bounds, followed by its children's
 * elements.
 */
using System.Data.Common;


namespace ConnectionProperties {
sealed class Hl7Loop : Hl7Node
{
public Hl7Loop()
{
    this.Reset(3);
    this.SetTag("*");
}
public override string GetLabel()
{
    if(this.ChildCount() > 0 && this.IsAnyAt(0))
    {
        // A first child of kind 3 is cast to Hl7Loop, so the label is resolved through any depth
        // of nested loops.
        return GetLoop(0).GetLabel();
    }
    else if(this.ChildCount() > 0)
    {
        return GetChild(0).GetLabel();
    }
    else
    {
        return "";
    }
}
public override string ToString()
{
    return "{ " + GetLabel() + "[" +GetMinOccurs() + "," +  this.GetMaxOccurs() + "] }";
}
  public override XmlElement ToElement()
  {
      ObjectList attributes = new ObjectList();
      attributes.Add(XmlFactory.c("name", this.GetTag() ));
      attributes.Add(XmlFactory.K("minOccurs", GetMinOccurs()));
      attributes.Add(XmlFactory.K("maxOccurs", this.GetMaxOccurs()));
      XmlElement element = XmlFactory.M("loop",attributes, "");
      this.AddChildElements(element);
      XmlElement result = element;
      return result;
  }
}
}
