/*
 * Expression node for a function call that holds its argument list, an optional context and an
 * alias. When no alias is given, BuildAlias derives one from the function name and the alias parts
 * of its arguments, with AliasPart recursing through nested functions, columns and two-sided nodes
 * and Normalize adjusting column names. The hasAlias flag, returned by PC, records whether the
 * alias was supplied rather than derived.
 */
using System;

namespace dpp230u
{
  public sealed class FunctionExpression : GOT, GEI
  {
    /// <summary>
    /// Literal arguments contribute to a derived alias only for functions whose name matches one of
    /// these, tested with YW.QK.
    /// </summary>
    private static string[] literalAliasFunctions = new string[]{"EXPR", "FORMAT"};

    private readonly GOn<GOF> arguments;
    private readonly bool hasAlias;
    private readonly GTX context;

    /// <summary>
    /// The derived-alias constructors pass false for hasAlias; the ones taking an alias string pass
    /// true.
    /// </summary>
    public FunctionExpression(string b, GOn<GOF> e) : this(b, BuildAlias(b, e), e, false, null)
    {
    }

    public FunctionExpression(string b, GOn<GOF> e, GTX f) : this(b, BuildAlias(b, e), e, false, f)
    {
    }

    public FunctionExpression(string b, string e, GOn<GOF> f) : this(b, e, f, true, null)
    {
    }

    public FunctionExpression(string b, string e, GOn<GOF> f, GTX g) : this(b, e, f, true, g)
    {
    }

    public FunctionExpression(string b, string e, GOn<GOF> f, bool g, GTX j) : base(b, e)
    {
      arguments = f;
      hasAlias = g;
      this.context = j;
    }

    public override bool Equals(string b)
    {
      bool result;
      // An empty argument per YW.AW never matches; otherwise Bdz.l compares it with i().
      bool flag = !YW.AW(b);
      if (flag)
      {
        result = Bdz.l(b, i());
      }
      else
      {
        result = false;
      }
      return result;
    }

    public GOn<GOF> Arguments()
    {
      GOn<GOF> b = arguments;
      return b;
    }

    public GTX Context()
    {
      GTX result = this.context;
      return result;
    }

    public override bool ox()
    {
      bool result = false;
      return result;
    }

    public override GXh oz()
    {
      GXh result = null;
      return result;
    }

    /// <summary>
    /// The clone shares the same argument list reference and context, keeps the current alias and
    /// hasAlias, then copies base state through DQ.
    /// </summary>
    public override object oN()
    {
      FunctionExpression copy = new FunctionExpression(i(), W(), Arguments(), PC(), this.context);
      copy.DQ(this);
      object result = copy;
      return result;
    }

    public override bool PC()
    {
      bool result = hasAlias;
      return result;
    }

    public string Qualifier()
    {
      string text = i();
      bool flag = !YW.AW(text);
      string result;
      if (flag)
      {
        // Example: for i() equal to a.b.f the last dot is at index 3, so Bdz.X gets 0 and 3; with
        // no dot or an empty name the result is null.
        int num = text.LastIndexOf(".");
        bool flag2 = num > -1;
        if (flag2)
        {
          result = Bdz.X(text, 0, num);
          return result;
        }
      }
      result = null;
      return result;
    }

    public bool IsEscapedFunction()
    {
      string text = i();
      bool result = text.StartsWith("fn ");
      return result;
    }

    private static string BuildAlias(string b, GOn<GOF> e)
    {
      BBB builder = new BBB();
      // A null name yields an empty alias, and the arguments are then not inspected.
      bool flag = b != null;
      if (flag)
      {
        builder.Mj(YW.FE(b, ".", "_"));
        using (GOE<GOF> enumerator = e.T())
        {
          while (enumerator.MoveNext())
          {
            GOF current = enumerator.Current;
            bool flag2 = false;
            // Non-literal arguments always count; a literal counts only when the function name is
            // in literalAliasFunctions.
            bool flag3 = current is GXs;
            if (flag3)
            {
              string[] array = literalAliasFunctions;
              foreach (string a in array)
              {
                bool flag4 = YW.QK(a, b);
                if (flag4)
                {
                  flag2 = true;
                  break;
                }
              }
            }
            else
            {
              flag2 = true;
            }
            bool flag5 = !flag2;
            if (!flag5)
            {
              string text = AliasPart(current);
              // Parts that come back null or empty add nothing, so no separator is written for
              // them.
              bool flag6 = text != null && text.Length > 0;
              if (flag6)
              {
                builder.Mj("_").Mj(text);
              }
            }
          }
        }
      }
      string result = builder.ToString();
      return result;
    }

    private static string AliasPart(GOF b)
    {
      // Nested functions contribute their own alias, so a derived alias repeats the inner
      // function's derived name.
      bool flag = b is FunctionExpression;
      string result;
      if (flag)
      {
        FunctionExpression function = (FunctionExpression)b;
        result = function.W();
      }
      else
      {
        bool flag2 = b is GOT;
        if (flag2)
        {
          string text = null;
          // A column with a source is prefixed by that source's E() text run through BuildAlias
          // with no arguments, joined by an underscore.
          bool flag3 = ((GOT)b).Pb() != null;
          if (flag3)
          {
            text = BuildAlias(((GOT)b).Pb().E(), new GOn<GOF>());
          }
          bool flag4 = text != null && text.Length > 0;
          if (flag4)
          {
            result = text + "_" + Normalize(((GOT)b).i());
          }
          else
          {
            result = Normalize(((GOT)b).i());
          }
        }
        else
        {
          // Two-sided nodes join the parts of both sides with underscores, and the GFG and GOz
          // forms also put their A() text between them.
          bool flag5 = b is GTE;
          if (flag5)
          {
            GTE gte = (GTE)b;
            GOF f = gte.d();
            GOF e = gte.E();
            BBB builder = new BBB();
            builder.Mj(AliasPart(f)).Mj("_").Mj(AliasPart(e));
            result = builder.ToString();
          }
          else
          {
            bool flag6 = b is GFG;
            if (flag6)
            {
              GFG gfg = (GFG)b;
              GOF f2 = gfg.q();
              GOF w = gfg.W();
              BBB builder2 = new BBB();
              builder2.Mj(AliasPart(f2)).Mj("_").Mj(gfg.A()).Mj("_").Mj(AliasPart(w));
              result = builder2.ToString();
            }
            else
            {
              bool flag7 = b is GOz;
              if (flag7)
              {
                GOz goz = (GOz)b;
                GOF f3 = goz.U();
                GOF t = goz.H();
                BBB builder3 = new BBB();
                builder3.Mj(AliasPart(f3)).Mj("_").Mj(goz.A()).Mj("_").Mj(AliasPart(t));
                result = builder3.ToString();
              }
              else
              {
                bool flag8 = b is GXs;
                if (flag8)
                {
                  // A literal contributes its value through oz().H only when ox is true; any other
                  // node yields an empty part.
                  bool flag9 = b.ox();
                  if (flag9)
                  {
                    result = b.oz().H((string)GXh.Y().i());
                    return result;
                  }
                }
                result = "";
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Each character is appended either through YW.Al or unchanged; YW.Al applies only when YW.Ab
    /// is false for that character and YW.qG is false for the text built so far.
    /// </summary>
    private static string Normalize(string b)
    {
      string text = "";
      for (int i = 0; i < b.Length; i++)
      {
        bool flag = !YW.Ab(b[i]) && !YW.qG(text);
        if (flag)
        {
          text += YW.Al(b[i]);
        }
        else
        {
          text = text + b[i];
        }
      }
      return text;
    }
  }
}
