/*
 * Base node of a navigable tree over EDI loops. Each node links to an optional parent and to its
 * siblings. Containers override the child accessors, and subclasses supply name, value, type code
 * and item. EvaluateStep walks an XPath-like path one step at a time: it matches names with
 * MatchesName and filters with [n], [last()-n], [@attr=value] or [attr=value] predicates, then
 * continues from the node it found. GetIsDirectory goes the other way, building a /name[index]
 * path through the parents' BuildPath.
 */
#pragma warning disable CS0626

using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Management;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider{
internal class PathNode:BaseComponent
{
  public PathNode GetParent()
  {
    PathNode result=parent;
    return result;
  }
  public void SetParent(PathNode node)
  {
    parent=node;
  }
  private PathNode parent=null;
  public virtual int GetChildCount()
  {
    int result=0;
    return result;
  }
  public virtual PathNode GetFirstChild()
  {
    PathNode result=null;
    return result;
  }
  public virtual PathNode GetLastChild()
  {
    PathNode result=null;
    return result;
  }
  private PathNode nextSibling=null;
  public PathNode GetNextSibling()
  {
    PathNode result=this.nextSibling;
    return result;
  }
  /// <summary>
  /// Setting a next sibling also points that node's previous link back here, so one call keeps both
  /// directions consistent. A null argument clears only this side.
  /// </summary>
  public void SetNextSibling(PathNode node)
  {
    this.nextSibling=node;
    bool isNull=node==null;
    if(!isNull)
    {
      node.previousSibling=this;
    }
  }
  private PathNode previousSibling=null;
  /// <summary>
  /// Mirrors SetNextSibling by pointing the given node's next link back at this node.
  /// </summary>
  public void SetPreviousSibling(PathNode node)
  {
    previousSibling=node;
    bool isNull=node==null;
    if(!isNull)
    {
      node.nextSibling=this;
    }
  }
  public virtual void AddChild(PathNode child)
  {
  }
  public virtual void InsertChild(PathNode child,int position)
  {
  }
  public virtual EdiLoop GetSourceItem()
  {
    EdiLoop result=null;
    return result;
  }
  public virtual EdiLoop GetItem()
  {
    EdiLoop result=null;
    return result;
  }
  public virtual string GetNodeName()
  {
    string result="";
    return result;
  }
  public virtual string GetNodeValue()
  {
    string result="";
    return result;
  }
  /// <summary>
  /// Looks the attribute up as a segment of this node's item. A missing item or segment gives
  /// false; otherwise the result is StringHelper.sj on the expected value and the segment's current
  /// value.
  /// </summary>
  public bool AttributeEquals(string attributeName,string attributeValue)
  {
    EdiLoop item=GetItem();
    RepeatingFieldState field;
    bool result;
    if(item==null)
    {
      result=false;
    }
    else
    {
      field=item.FindSegment(attributeName);
      if(field==null)
      {
        result=false;
      }
      else
      {
        result=StringHelper.sj(attributeValue,field.CurrentValue());
      }
    }
    return result;
  }
  public bool AttributeMatchesOrAny(string attributeName,string attributeValue)
  {
    EdiLoop item=GetItem();
    RepeatingFieldState field;
    bool result;
    if(item==null)
    {
      result=false;
    }
    else
    {
      field=item.FindSegment(attributeName);
      if(field==null)
      {
        result=false;
      }
      else
      {
        // A null expected value accepts any segment that exists, so only a missing item or segment
        // fails.
        result=attributeValue==null || StringHelper.sj(attributeValue,field.CurrentValue());
      }
    }
    return result;
  }
  public virtual bool MatchesName(string name)
  {
    bool result;
    // Null, empty and "*" match every node. Any other step is checked with StringHelper.sj against
    // GetNodeName first and GetNodeValue second.
    bool isWildcard=name==null || name.Length==0 || name.Equals("*");
    if(isWildcard)
    {
      result=true;
    }
    else if(StringHelper.sj(name,GetNodeName()))
    {
      result=true;
    }
    else
    {
      result=StringHelper.sj(name,GetNodeValue());
    }
    return result;
  }
  public virtual int GetNodeType()
  {
    int result=0;
    return result;
  }
  /// <summary>
  /// With matchSelf true, this node itself is tested against the step and predicate and returned,
  /// or null comes back when a test fails. With matchSelf false, this node's children are searched.
  /// In both cases any remaining tokens are then evaluated from the chosen node with matchSelf
  /// false.
  /// </summary>
  public PathNode EvaluateStep(Tokenizer tokenizer,bool matchSelf)
  {
    PathNode node=null;
    string step=tokenizer.ReadToken();
    if(step.Equals("."))
    {
      node=this;
    }
    else if(step.Equals(".."))
    {
      // With matchSelf false, ".." at a node without a parent gives null and stops the walk.
      node=parent;
    }
    else
    {
      int start=0;
      int end=0;
      string predicate="";
      // For "name[pred]", both the predicate and the step name are cut with StringHelper.yN at the
      // '[' and the first ']' after it, then trimmed.
      if((start=step.IndexOf("[",StringComparison.Ordinal))>-1)
      {
        end=step.IndexOf("]",start,StringComparison.Ordinal);
        predicate=StringHelper.yN(step,start+1,end).Trim();
        step=StringHelper.yN(step,0,start).Trim();
      }
      // A named step with matchSelf must match this node, or the whole evaluation fails at once.
      if(step.Length>0 && matchSelf && !MatchesName(step))
      {
        return null;
      }
      if(predicate.Length>0 && GetFirstChild()!=null)
      {
        if(IsAllDigits(predicate))
        {
          start=ParseDigits(predicate);
          // The bound uses the total child count, not the number of matching children. If fewer
          // children match, the loop below simply ends with node null.
          if(start<1 || start>GetChildCount())
          {
            return null;
          }
          if(!matchSelf)
          {
            node=GetFirstChild();
            while(node!=null)
            {
              // Only matching children count down. For children A, B, A and step "A[2]", the first
              // A takes start to 1 and the second A takes it to 0, so the second A is chosen.
              if(node.MatchesName(step))
              {
                start--;
              }
              if(start==0)
              {
                break;
              }
              node=node.nextSibling;
            }
          }
          else if(start!=1)
          {
            // When testing the node itself, only position 1 passes.
            return null;
          }
        }
        else if(predicate.StartsWith("@",StringComparison.Ordinal))
        {
          // Does attribute exist?
          string attributeName="";
          string attributeValue="";
          // The '=' must come after at least one name character. For @ID='7', '=' is at index 3,
          // so start becomes 4. The trailing quote lets start skip to 5 and end drop to 5, and
          // indexes 5 and 6 go to StringHelper.yN.
          if((start=predicate.IndexOf("=",1,StringComparison.Ordinal))>1)
          {
            attributeName=StringHelper.yN(predicate,1,start).Trim();
            start++;
            end=predicate.Length-1;
            char quote=predicate[end];
            if(quote=='"' || quote=='\'')
            {
              while(start<=end && predicate[start]==quote)
              {
                start++;
              }
            }
            quote=predicate[end];
            if(quote=='"' || quote=='\'')
            {
              while(end>=start && predicate[end]==quote)
              {
                end--;
              }
            }
            attributeValue=StringHelper.yN(predicate,start,end+1).Trim();
          }
          else
          {
            // With no '=' the value stays empty, so AttributeEquals is asked about the empty
            // string.
            attributeName=StringHelper.ss(predicate,1).Trim();
          }
          if(!matchSelf)
          {
            node=GetFirstChild();
            while(node!=null)
            {
              if(node.MatchesName(step) && node.AttributeEquals(attributeName,attributeValue))
              {
                break;
              }
              node=node.nextSibling;
            }
          }
          else if(!AttributeEquals(attributeName,attributeValue))
          {
            return null;
          }
        }
        else if(predicate.StartsWith("last()",StringComparison.Ordinal))
        {
          // Does child exist by position?
          end=0;
          if((start=predicate.IndexOf("-",StringComparison.Ordinal))>-1)
          {
            string offset=StringHelper.ss(predicate,start+1).Trim();
            // An empty offset counts as all digits, so "last()-" behaves like plain last().
            if(IsAllDigits(offset))
            {
              end=ParseDigits(offset);
            }
            else
            {
              return null;
            }
          }
          node=GetLastChild();
          while(node!=null)
          {
            // The walk runs backwards from the last child. For children A, B, A and "A[last()-1]",
            // the last A takes end from 1 to 0, B is skipped, and the first A is chosen.
            if(node.MatchesName(step))
            {
              if(end==0)
              {
                break;
              }
              end--;
            }
            node=node.previousSibling;
          }
        }
        else
        {
          // Does child exist with this attribute?
          string attributeName="";
          string attributeValue="";
          // This branch takes [name=value] or a bare [name] without '@'. Unlike the '@' form, it
          // tests with AttributeMatchesOrAny.
          if((start=predicate.IndexOf("=",StringComparison.Ordinal))>0)
          {
            attributeName=StringHelper.yN(predicate,0,start).Trim();
            start++;
            end=predicate.Length-1;
            char quote=predicate[end];
            if(quote=='"' || quote=='\'')
            {
              while(predicate[start]==quote)
              {
                start++;
              }
            }
            quote=predicate[end];
            if(quote=='"' || quote=='\'')
            {
              while(predicate[end]==quote)
              {
                end--;
              }
            }
            attributeValue=StringHelper.yN(predicate,start,end+1).Trim();
          }
          else
          {
            attributeName=predicate.Trim();
            attributeValue="";
          }
          if(!matchSelf)
          {
            // walk siblings to see if one has the attribute
            node=GetFirstChild();
            while(node!=null)
            {
              if(node.MatchesName(step) && node.AttributeMatchesOrAny(attributeName,attributeValue))
              {
                break;
              }
              node=node.nextSibling;
            }
          }
          else if(!this.AttributeMatchesOrAny(attributeName,attributeValue))
          {
            return null;
          }
        }
      }
      else if(!matchSelf)
      {
        // Without a predicate, the first child that matches the step is chosen.
        node=GetFirstChild();
        while(node!=null)
        {
          if(node.MatchesName(step))
          {
            break;
          }
          node=node.nextSibling;
        }
      }
    }
    // For matchSelf the result is always this node, so the predicate checks above act only by
    // returning null early.
    if(matchSelf)
    {
      node=this;
    }
    // For any but the last item in the path we always select 
    // the first one found and go from there.
    if(tokenizer.HasMoreTokens() && node!=null)
    {
      node=node.EvaluateStep(tokenizer,false);
    }
    return node;
  }
  /// <summary>
  /// A node without a parent yields "". Any other node has its parent append this node's segment to
  /// the parent's own path, recursing up to the root.
  /// </summary>
  public virtual string GetIsDirectory()
  {
    string result;
    if(parent!=null)
    {
      result=parent.BuildPath(this);
    }
    else
    {
      result="";
    }
    return result;
  }
  /// <summary>
  /// index counts children, up to and including target, for which StringHelper.sj on the two names
  /// holds. If that holds for both IX children of a root with IX, FG, IX, the third child gives
  /// "/IX[2]". When target is not a child, the bare path is returned.
  /// </summary>
  protected internal string BuildPath(PathNode target)
  {
    string path=this.GetIsDirectory();
    int index=0;
    string name=target.GetNodeName();
    PathNode child=GetFirstChild();
    while(child!=null)
    {
      if(StringHelper.sj(name,child.GetNodeName()))
      {
        ++index;
      }
      if((object)child==(object)target)
      {
        return path+"/"+name+"["+index+"]";
      }
      child=child.GetNextSibling();
    }
    return path;
  }
  private static bool IsAllDigits(string text)
  {
    int length=text.Length;
    int i=0;
    while(i<length)
    {
      if(!char.IsDigit(text[i]))
      {
        return false;
      }
      ++i;
    }
    return true;
  }
  private static int ParseDigits(string text)
  {
    int value=0;
    int length=text.Length;
    int i=0;
    while(i<length)
    {
      // Digits are folded left to right: "12" gives 0*10+1 = 1, then 1*10+2 = 12.
      value=value*10+(text[i]-48);
      i++;
    }
    return value;
  }
}
}
