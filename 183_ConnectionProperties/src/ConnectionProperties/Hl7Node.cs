/*
 * Hl7Node is a tree node holding a tag, text, occurrence bounds, a mark flag, a position and an
 * integer kind, and AddChild links each child back to its parent. The typed getters cast a child
 * to ComplexElement, Hl7Group or Hl7Loop, and IsLoopAt and IsAnyAt test for kinds 2 and 3. The
 * reporting methods turn a missing node or a bad occurrence count into ErrorReporter.t calls whose
 * codes depend on the kind. ToElement and AddChildElements let subclasses render the tree as XML,
 * and the base ToElement yields null.
 */
using System.Data.Common;

using System.Collections;
using System.Collections.Generic;

namespace ConnectionProperties {
using System.Collections;
  using System.Collections.Generic;

class Hl7Node : AuthenticationBase2
{
public Hl7Node()
{
 this.kind = 1;
  this.parent = null;
    this.minOccurs = 1;
    this.maxOccurs = 1;
    this.marked = false;
    this.position=-1;
}
  IList<Hl7Node> children = new List<Hl7Node>();
  /// <summary>
  /// kind is 1 after construction and takes whatever value Reset is given, which is 3 for Hl7Loop.
  /// In the messages below, kind 2 is worded "loop" and any other kind "segment".
  /// </summary>
  int kind;
      /// <summary>
      /// Reset returns every field to its constructed default and drops all children without
      /// clearing their parent links. Hl7Loop's constructor calls it before setting its tag.
      /// </summary>
      public void Reset(int kind)
    {
      children.Clear();
           this.tag="";
       this.text="";
        this.parent=null;
        this.minOccurs=1;
        this.maxOccurs=1;
        this.marked=false;
        this.position=-1;
        this.kind=kind;
    }
  public int GetKind()
    {
        int result= kind;
        return result;
    }
  public virtual string GetLabel()
    {
        string result= "";
        return result;
    }
   string tag="";
  public string GetTag()
    {
        string result= tag;
        return result;
    }
  public void SetTag(string value)
    {
        tag=value;
    }
   int minOccurs=1;
  public int GetMinOccurs()
    {
        int result= minOccurs;
        return result;
    }
  public void SetMinOccurs(int value)
    {
        minOccurs=value;
    }
   int maxOccurs=1;
  public int GetMaxOccurs()
    {
        int result= maxOccurs;
        return result;
    }
  public void SetMaxOccurs(int value)
    {
        maxOccurs=value;
    }
  /// <summary>
  /// A minimum of zero or below means the node may be absent.
  /// </summary>
  public bool IsOptional()
    {
        bool result= GetMinOccurs()<=0;
        return result;
    }
   bool marked= false;
  public bool IsMarked()
    {
        bool result= marked;
        return result;
    }
  public void SetMarked(bool value)
    {
        marked=value;
    }
   int position=-1;
  public int GetPosition()
    {
        int result= this.position;
        return result;
    }
  public void SetPosition(int value)
    {
        this.position=value;
    }
   string text="";
  public string GetText()
    {
        string result= text;
        return result;
    }
  public void SetText(string value)
    {
        text=value;
    }
   Hl7Node parent=null;
  public Hl7Node GetParent()
    {
        Hl7Node result= parent;
        return result;
    }
  protected internal void SetParent(Hl7Node value)
    {
        parent=value;
    }
  public int ChildCount()
    {
        int result= children.Count;
        return result;
    }
  /// <summary>
  /// The parent link is set before the child is stored, so a null child throws before the list
  /// changes.
  /// </summary>
  public void AddChild(Hl7Node child)
    {
       child.SetParent(this);
        children.Add(child);
    }
  public Hl7Node GetChild(int index)
    {
        Hl7Node child= children[index];
        return child;
    }
  /// <summary>
  /// The cast goes through object, so a child of another type throws InvalidCastException at run
  /// time. An index outside the child list throws ArgumentOutOfRangeException from the list.
  /// </summary>
  public ComplexElement GetSegment(int index)
  {
      ComplexElement result = (ComplexElement)(object)this.GetChild(index);
      return result;
  }
  public Hl7Group GetGroup(int index)
  {
      Hl7Group result = (Hl7Group)(object)this.GetChild(index);
      return result;
  }
  public Hl7Loop GetLoop(int index)
  {
      Hl7Loop result = (Hl7Loop)(object)this.GetChild(index);
      return result;
  }
  public bool IsLoopAt(int index)
  {
      Hl7Node node = this.GetChild(index);
      bool result = node !=null && node.GetKind()==2;
      return result;
  }
  public bool IsAnyAt(int index)
  {
      Hl7Node node = this.GetChild(index);
      bool result = node != null && node.GetKind()==3;
      return result;
  }
    public void ReportMissing(ErrorReporter reporter, int index, string segment, int line, int offset)
    {
        bool ok= !(reporter == null);
        if(!ok)
        {
            return;
        }
        string message="The " + (this.GetKind()==2 ? "loop" : "segment") + " " + this.GetTag() + " with tag " + 
            GetLabel() 
        + " is required, but was not found.";
        // When EdiHelper.L returns false for the segment text, that text is appended to the
        // message.
        ok = EdiHelper.L(segment);
        if(!ok)
        {
         message +="(Error processing segment: " + segment + ")";
        }
        // Kind 1 is reported with code 30 and "3", and every other kind with code 31 and "I7".
        ok = this.GetKind()==1;
        if(ok)
        {
         reporter.t(30, message, index, segment, "000","3", "", 0, line, offset);
        }
        else
        {
          reporter.t(31, message, index, segment, "000","I7", "", 0, line, offset);
        }
    }
    public void ReportOccurrenceError(ErrorReporter reporter, int count, int index, string segment, int line, int offset)
    {
        bool ok= !(reporter == null);
        if(!ok)
        {
            return;
        }
        string message= (this.GetKind() == 2 ? "Loop" : "Segment")+ " " + this.GetTag();
        // The excess is reported only when count is exactly one past the maximum, so a caller
        // counting upward gets a single report. With maxOccurs 2, count 3 reports and count 4 does
        // not. A maxOccurs of 0 or less disables this check.
        ok = this.GetMaxOccurs() > 0 && count == this.GetMaxOccurs() + 1;
        if(ok)
        {
            message+=" has more occurences that allowed by schema (" + this.GetMaxOccurs()+ ")";
            reporter.t(32, message, index, segment, "000",  this.GetKind() == 2 ? "4" : "5", "", 0, line, offset);
        }
        else if(count < GetMinOccurs())
        {
            message+=" has fewer occurences that allowed by schema (" + GetMinOccurs() + ")";
            reporter.t(33, message, index, segment, "000",  this.GetKind() == 2 ? "I7" : "I8", "", 0, line, offset);
        }
    }
  public override string ToString()
    {
        string result= GetLabel() + "[" +GetMinOccurs() + "," +  this.GetMaxOccurs() + "]";
        return result;
    }
  public virtual XmlElement ToElement()
    {
        XmlElement result= null;
        return result;
    }
  /// <summary>
  /// Each child's ToElement result is passed to element.x in child order, and a child that does not
  /// override ToElement contributes null.
  /// </summary>
  protected internal void AddChildElements(XmlElement element)
  {
      int i = 0;
      while(i < this.ChildCount()){
          element.x(this.GetChild(i).ToElement());
          i++;
      }
  }
}
}
