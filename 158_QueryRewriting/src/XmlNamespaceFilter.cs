using System;
using System.Security;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace QueryRewriting
{
  internal class XmlNamespaceFilter : XmlStreamProcessor
  {
    private int matchMode;
    private AssertionList frames = new AssertionList();
    private AssertionList matchers = new AssertionList();
    private TextBuffer matchedName = new TextBuffer();

    public XmlNamespaceFilter(object y, object ab)
      : base(y, ab)
    {
      try
      {
        this.Reset();
      }
      catch (As4Exception ex)
      {
      }
    }

    public void SetMatchers(string y)
    {
      StringList parts = new StringList();
      this.N(y, ",", parts);
      this.matchers.Clear();
      for (int index = 0; index < parts.k(); ++index)
      {
        NamespaceMatcher matcher = new NamespaceMatcher();
        matcher.VQT(parts.E(index));
        this.matchers.Add((object) matcher);
      }
    }

    public void SetMatchMode(int y) => this.matchMode = y;

    public int GetInputFile() => this.frames.Count;

    public string LookupNamespace(string y)
    {
      this.hvt.v();
      if (this.frames.Count > 0)
        this.GetInputXml().t(y, this.hvt);
      return this.hvt.L();
    }

    public string GetOutputFile()
    {
      this.hvt.v();
      for (int index = 0; index < this.GetInputFile(); ++index)
      {
        XmlElementFrame frame = this.GetNodeAt(index);
        this.hvt.B("/");
        this.hvt.B(frame.u());
      }
      return this.hvt.L();
    }

    public string FindPrefix(string y, bool ab)
    {
      this.hvt.v();
      for (int index = ab ? this.frames.Count - 1 : this.frames.Count - 2; index >= 0; --index)
      {
        if (((XmlElementFrame) this.frames[index]).P(y, this.hvt))
          return this.hvt.L();
      }
      return this.hvt.L();
    }

    public string LookupNamespaceAt(string y, int ab)
    {
      this.hvt.v();
      for (int index = ab; index >= 0; --index)
      {
        if (((XmlElementFrame) this.frames[index]).P(y, this.hvt))
          return this.hvt.L();
      }
      return this.hvt.L();
    }

    public void AddNamespacesToNodes(StringList y)
    {
      for (int index = this.frames.Count - 2; index >= 0; --index)
        ((XmlElementFrame) this.frames[index]).s(y, true);
    }

    public XmlElementFrame GetInputXml()
    {
      return this.frames.Count == 0 ? (XmlElementFrame) null : (XmlElementFrame) CollectionHelper.G(this.frames);
    }

    public XmlElementFrame GetNodeAt(int y)
    {
      return this.frames.Count == 0 ? (XmlElementFrame) null : (XmlElementFrame) this.frames[y];
    }

    public bool IsPathMatch(string y, string ab, string ad)
    {
      TextBuffer qualifier = new TextBuffer();
      TextBuffer localName = new TextBuffer();
      TextBuffer prefix = new TextBuffer();
      this.i(y, prefix, localName);
      if (prefix.q() > 0)
      {
        qualifier.k("");
        qualifier.B(prefix.L());
      }
      else
        qualifier.k("");
      return localName.z(ab) && this.OG(this.FindPrefix(qualifier.L(), true), ad);
    }

    public override void Reset()
    {
      base.Reset();
      this.matchMode = 0;
    }

    private void CollectAttributes(StringList y, StringList ab)
    {
      int num = this.hhk.Count;
      for (int index = 0; index < num; ++index)
      {
        TextBuffer name = new TextBuffer();
        ClaimEntry attribute = (ClaimEntry) this.hhk[index];
        string str1 = attribute.N();
        string str2 = attribute.L();
        string str3 = attribute.t();
        name.k(str1);
        if (name.q() > 0)
          name.B(":");
        name.B(str2);
        y.j(name.L());
        ab.j(str3);
      }
    }

    private void InitializeFrame(XmlElementFrame y, string ab)
    {
      StringList names = new StringList();
      StringList values = new StringList();
      y.N(ab);
      this.CollectAttributes(names, values);
      for (int index = 0; index < names.k(); ++index)
      {
        string str1 = names.E(index);
        string str2 = values.E(index);
        if (this.Oi(str1, "xmlns"))
          y.h(str1, str2);
        else
          y.B(str1, str2);
      }
    }

    private bool MatchesFrame(XmlElementFrame y)
    {
      for (int index = 0; index < this.matchers.Count; ++index)
      {
        XmlElementFrame parent = this.frames.Count < 2 ? (XmlElementFrame) null : (XmlElementFrame) this.frames[this.frames.Count - 2];
        ((NamespaceMatcher) this.matchers[index]).N(parent, y);
      }
      if (this.matchedName.q() > 0)
        return false;
      for (int index = 0; index < this.matchers.Count; ++index)
      {
        NamespaceMatcher matcher = (NamespaceMatcher) this.matchers[index];
        if (matcher.VQV(y))
        {
          this.matchedName.k(matcher.k());
          return true;
        }
      }
      return false;
    }

    private bool IsSuppressed()
    {
      if (this.matchers.Count > 0)
      {
        switch (this.matchMode)
        {
          case 0:
            return this.matchedName.q() == 0;
          case 1:
            return this.matchedName.q() > 0;
          case 2:
            return false;
        }
      }
      return false;
    }

    protected internal override void RaiseEvent(int y, string ab, string ad, string ah, string ak)
    {
      if (y == 1)
      {
        XmlElementFrame newFrame = new XmlElementFrame();
        this.frames.Add((object) newFrame);
        XmlElementFrame frame = this.GetInputXml();
        this.InitializeFrame(frame, ah);
        if (this.MatchesFrame(frame))
          frame.B(true);
        if (this.IsSuppressed())
          return;
        this.HandleEvent(y, ab, ad, ah, ak);
      }
      else if (y == 2)
      {
        if (!this.IsSuppressed())
          this.HandleEvent(y, ab, ad, ah, ak);
        XmlElementFrame frame = this.GetInputXml();
        if (frame.C())
          this.matchedName.v();
        this.frames.RemoveAt(this.frames.Count - 1);
      }
      else
      {
        if (this.IsSuppressed())
          return;
        this.HandleEvent(y, ab, ad, ah, ak);
      }
    }
  }
}
