/*
 * Base node of a tree: each node keeps its parent and its previous and next siblings, while
 * container subclasses add the child list. Virtual members give each subclass its type code, its
 * two names and its wrapped ExG, and mbL matches a path step against either name. The M taking an
 * RIp evaluates one step, such as ".", "..", or a name with one bracketed predicate, and goes on
 * from the node it found; the parameterless M builds the node's indexed position path from its
 * ancestors.
 */
namespace cjo240E {
  using System;
  using cjo240E.tuJ;

  internal class Ext : tlx
  {
    private Ext parent=null;
    private Ext next=null;
    private Ext previous=null;

    public Ext r() { return parent; }
    public void w(Ext p) { parent=p; }


    public virtual int mbR() {
      return 0;
    }

    public virtual Ext mbE() {
      return null;
    }

    public virtual Ext mbS() {
      return null;
    }

    public virtual string mbI() {
      return "";
    }

    public virtual string mbZ() {
      return "";
    }

    public virtual int mvF() {
      return 0;
    }

    public Ext k() { return next; }
    /// <summary>
    /// q and M keep links symmetric: q(p) also points p back at this node and M(p) points p forward
    /// at it, so one call relinks both directions, while null clears only this node's side.
    /// </summary>
    public void q(Ext p) { next=p; if (p!=null) p.previous = this; }
    public void M(Ext p) { previous=p; if (p!=null) p.next = this; }
    public virtual void mbp(Ext e) {}
    public virtual void Qh(Ext e, int n) {}
    public virtual ExG mvm() { 
      return null;
    }

    public virtual ExG mvA() {
      return null;
    }

    /// <summary>
    /// True if the supplied text matches the value of the child EDI element.
    /// </summary>
    public bool w(string id, string s) {
      ExG element;
      EGN field;
      
      // Fails when there is no element or the element has no field id; otherwise s is tested
      // against the field value with RIc.YB.
      if ((element=mvA()) == null || (field = element.P(id)) == null) 
        return false;
      return RIc.YB(s, field.N());
    }

    public bool q(string id, string s) {
      ExG element;
      EGN field;

      if ((element=mvA()) == null || (field = element.P(id)) == null) 
        return false;
      // Unlike w, a null s accepts any field that is present.
      return s == null || RIc.YB(s, field.N());
    }

    public virtual bool mbL(string tag) {
      // A null, empty or "*" tag matches every node; ExR overrides this, so only "root" matches
      // it.
      if (tag==null || tag.Length==0 || tag.Equals("*"))
        return true;
      if (RIc.YB(tag, mbI()))
        return true;
      return RIc.YB(tag, mbZ());
    } 


    /// <summary>
    /// Implements EDIPath predicate processing.
    /// </summary>
    public Ext M(RIp p, bool m) {
      int pos, end;
      string step, predicate;
      char quote;
      string attribute, attrValue, text, value;
      Ext found=null;

      if ((step=p.l()).Equals("."))
        found=this;
      else if (step.Equals(".."))
        found=parent;
      else {
        pos = 0; end = 0;
        predicate="";

        // parse predicate
        if ((pos=step.IndexOf("[", StringComparison.Ordinal)) > -1) {
          end = step.IndexOf("]", pos, StringComparison.Ordinal);
          predicate = RIc.i(step, pos+1, end).Trim();
          step = RIc.i(step, 0, pos).Trim();
        }

        // Optimization -- don't bother looking at the list
        // if the searched element doesn't match the predicated
        // type
        if (step.Length>0 && m && mbL(step)==false)
          return null;

        // if there was a predicate
        if (predicate.Length>0 && mbE()!=null) {
          if (IsNumber(predicate)) {
            // [2] -- return 2nd element of that type
            if ((pos=ToNumber(predicate))<1 || (pos)>mbR())
              return null;
            if (!(m)) {
              // child nodes only
              found=mbE();
              while (found!=null) {
                if (found.mbL(step)) {
                  --pos; if (pos==0) break;
                }
                found=found.next;
              }
            }
            else {
              // sibling nodes
              if (pos!=1)
                return null;
            }
          }
          else if (predicate.StartsWith("@", StringComparison.Ordinal)) {
            // [@PSAP='1234']
            attribute="";
            attrValue="";
            // For @PSAP='1234' the '=' is at 5, so pos starts at 6 and end at 11; the quote loops
            // move them to 7 and 10, which bound the digits.
            if (((pos=predicate.IndexOf("=", 1, StringComparison.Ordinal))>1)) {
              attribute = RIc.i(predicate, 1, pos).Trim();
              pos++;
              end=predicate.Length-1;
              quote=predicate[end];
              if (quote=='"'||quote=='\'') {
                // Leading quotes are skipped only when the predicate also ends with a quote
                // character.
                for (;pos<=end;++pos) if (predicate[pos]!=quote) break;
              }
              quote=predicate[end];
              if (quote=='"'||quote=='\'') {
                for (;end>=pos;--end) if (predicate[end]!=quote) break;
              }
              attrValue = RIc.i(predicate, pos, end+1).Trim();
            }
            else attribute = RIc.YU(predicate, 1).Trim();
            // [@PSAP='1234']
            if (!(m)) {
              found=mbE();
              while (found!=null) {
                if (found.mbL(step) && found.w(attribute, attrValue))
                  break;
                found=found.next;
              }
            }
            else if (w(attribute, attrValue) == false) 
              return null;
          }
          else if (predicate.StartsWith("last()", StringComparison.Ordinal)) {
            // [last()] or [last()-1] 
            end=0;
            if ((pos=predicate.IndexOf("-", StringComparison.Ordinal))>-1) {
              text = RIc.YU(predicate, pos+1).Trim();
              if (IsNumber(text))
                end = ToNumber(text);
              else
                return null;
            }

            found=mbS();
            while (found!=null) {
              if (found.mbL(step)) {
                if (end==0)
                  break;
                --end;
              }
              found=found.previous;
            }
          }
          else {
            text = value = "";

            // [CL01='PSAP']
            // [4006]
            // [@FX=*]
            if ((pos=predicate.IndexOf("=", StringComparison.Ordinal))>0) {
              text = RIc.i(predicate, 0, pos).Trim();
              pos++;
              end=predicate.Length-1;
              quote=predicate[end];
              if (quote=='"'||quote=='\'') {
                for (;;++pos) if (predicate[pos]!=quote) break;
              }
              quote=predicate[end];
              if (quote=='"'||quote=='\'') {
                for (;;--end) if (predicate[end]!=quote) break;
              }
              value = RIc.i(predicate, pos, end+1).Trim();
            }
            else {
              text = predicate.Trim();
              value = "";
            }

            if (!(m)) {
              found=mbE();
              while (found!=null) {
                if (found.mbL(step) && found.q(text, value)) 
                  break;
                found=found.next;
              }
            }
            else if (q(text, value)==false) {
              return null;
            }
          }
        }
        else if (!(m)) {
          found=mbE();
          while (found!=null) {
            if (found.mbL(step)) break;
            found=found.next;
          }
        }
      }

      // optimization: if we weren't predicated,
      // search this node, not child
      if (m)
        found=this;

      // When p.r() holds, the next step is evaluated from the found node with m false, so it
      // searches that node's children.
      if (p.r() && found!=null)
        return found.M(p,false);
      return found;
    }


    /// <summary>
    /// Builds a path such as /TX[1]/IX[2] by asking each parent for the child's position; a node
    /// without a parent yields an empty string.
    /// </summary>
    public virtual string M() 
    {
      if (parent!=null)
        return parent.r(this);
      return "";
    }


    /// <summary>
    /// n counts e and the earlier siblings whose mbI matches its tag, so the index is 1-based; if e
    /// is not among the children, only this node's own path is returned.
    /// </summary>
    protected internal string r(Ext e) 
    {
      string path=M();
      int n=0;
      string tag = e.mbI();
      Ext child = mbE();

      while (child!=null) {      
        if (RIc.YB(tag, child.mbI())) 
          ++n;
        if (child==e)
          return path+'/'+tag+"["+n+']';
        child = child.k();
      }
      return path;
    }


    /// <summary>
    /// An empty string counts as a number, and ToNumber then gives 0.
    /// </summary>
    static private bool IsNumber(string s)
    {
      int length=s.Length;
      for (int j=0;j<length; j++) {
        if (!char.IsDigit(s[j]))
          return false;
      }
      return true;
    } 


    /// <summary>
    /// Digits are accumulated left to right with no overflow check: "12" gives 1*10+2 = 12.
    /// </summary>
    static private int ToNumber(string s) {
      int ret=0;
      int length=s.Length;
      for (int j=0; j<length; j++)
        ret=ret*10+(s[j]-48);
      return ret;
    }
  }
}
