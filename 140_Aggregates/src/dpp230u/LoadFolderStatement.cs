/*
 * Parses a LOADFOLDER statement: an optional INTO target and an optional WITH list of name = value
 * options. OnModified is limited to APPEND and UPSERT, the OnSuccess and OnError option families
 * are rejected, and a Projection option is parsed into column and alias nodes. SetProjection keeps
 * the projection list and the Projection option in step by replacing the option with one rebuilt
 * from the list.
 */
using System;

namespace dpp230u
{
  internal class LoadFolderStatement : GOU
  {
    private GOn<GOY> options = new GOn<GOY>();

    private GOn<GOT> projection = new GOn<GOT>();

    private GOn<GOX> extras = new GOn<GOX>();

    public LoadFolderStatement(Em u) : base(u)
    {
    }

    public LoadFolderStatement(GXl u, Em s) : base(s)
    {
      u.l();
      GXK token = null;
      token = u.l();
      // INTO is optional; when present, the token after the target is the one tested for WITH.
      bool flag = token.n("INTO");
      if (flag)
      {
        byu = Gsm.tO(u, s);
        byt = byu.F();
        token = u.l();
      }
      bool flag2 = token.n("WITH");
      if (flag2)
      {
        // One token after WITH is skipped before the first option name.
        u.l();
        this.ParseOptions(this.options, u);
      }
    }

    private void ParseOptions(GOn<GOY> u, GXl s)
    {
      string text = null;
      for (;;)
      {
        GXK name = s.l();
        s.F("=");
        GOF value = Gsm.k(s, this);
        bool flag = name.cbd.Equals("OnModified");
        if (flag)
        {
          // The value must be a literal whose oz().i() is a string, or this cast fails.
          text = (string)value.oz().i();
          bool flag2 = !text.Equals("APPEND") && !text.Equals("UPSERT");
          if (flag2)
          {
            throw s.Y("Wrong value for OnModified: '" + text + "'. Allowed values are UPSERT and APPEND");
          }
        }
        // The option is stored before the unsupported-name check below, but that check throws, so
        // such a statement is never built.
        GOY item = new GOY(name.cbd, value);
        u.Add(item);
        bool flag3 = name.cbd.Equals("Projection");
        if (flag3)
        {
          // Example: options A = 1, Projection = '...', B = 2 end as A, the rebuilt Projection, B,
          // since SetProjection removes the raw option and appends its replacement.
          this.SetProjection(this.ParseProjection((string)value.oz().i()));
        }
        bool flag4 = name.cbd.Equals("OnSuccess") || name.cbd.Equals("OnError") || name.cbd.Equals("OnSuccessFolder") || name.cbd.Equals("OnErrorFolder");
        if (flag4)
        {
          string source = "";
          string format = "Option " + name.cbd + " not supported yet.";
          object[] array = new object[1];
          array[0] = "";
          throw GmC.s(source, format, array);
        }
        GXK separator = s.Y();
        bool flag5 = !separator.n(",");
        if (!flag5)
        {
          s.l();
        }
        else
        {
          break;
        }
      }
    }

    public void SetProjection(GOn<GOT> u)
    {
      this.projection = u;
      // Only the first Projection option is removed; with a null or empty list none is added back.
      for (int i = 0; i < this.options.B(); i++)
      {
        GOY option = this.options.c(i);
        bool flag = YW.QK(option.c(), "Projection");
        if (flag)
        {
          this.options.Remove(option);
          break;
        }
      }
      bool flag2 = u != null && u.B() > 0;
      if (flag2)
      {
        GXs value = new GXs(GXC.String, GOr.s().LH(u));
        GOY option2 = new GOY("Projection", value);
        this.options.Add(option2);
      }
    }

    private GOn<GOT> ParseProjection(string u)
    {
      GXl reader = new GXl(u);
      GOn<GOT> list = new GOn<GOT>();
      GXK alias = null;
      for (;;)
      {
        // Each item takes three tokens, column, one unchecked middle token and alias; for example
        // col1 AS c1 becomes a Node named col1 with alias c1.
        GXK column = reader.l();
        reader.l();
        alias = reader.l();
        list.Add(new Node(column.cbd, alias.cbd));
        GXK separator = reader.Y();
        bool flag = !separator.n(",");
        if (!flag)
        {
          reader.l();
        }
        else
        {
          break;
        }
      }
      return list;
    }

    public GOn<GOY> Options()
    {
      GOn<GOY> result = this.options;
      return result;
    }

    public string Keyword()
    {
      string result = "LOADFOLDER";
      return result;
    }

    public override void yI(GEq u)
    {
    }

    public override object oN()
    {
      LoadFolderStatement copy = new LoadFolderStatement((Em)null);
      copy.Df(this);
      object result = copy;
      return result;
    }

    protected override void Df(GOU u)
    {
      base.Df(u);
      LoadFolderStatement other = (LoadFolderStatement)u;
      this.extras = ((other.extras == null) ? null : ((GOn<GOX>)other.extras.oN()));
      this.projection = ((other.projection == null) ? null : ((GOn<GOT>)other.projection.oN()));
      this.options = ((other.options == null) ? null : ((GOn<GOY>)other.options.oN()));
    }
  }
}
