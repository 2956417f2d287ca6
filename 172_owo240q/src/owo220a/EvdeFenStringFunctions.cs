/*
 * Holds query-translation pieces that work on parsed SQL. GLj and GLd are table sources built from
 * a GET statement or a bare name. GLF turns any GLp source into a GLT task. The XTh classes each
 * pair a JV test, which checks that an expression is a function call with a given name and
 * argument count, with a JE rewrite that builds a new XoV under another name. The rewrite keeps
 * the same arguments and also passes on h() when dG() is true.
 */
using System;
using System.Data.Common;


namespace owo220a {
  #region "GLj"

  /// <summary>
  /// Parses its text in the constructor, so the parallel, filePathKey, dataFile and source fields
  /// are all set before the object is used.
  /// </summary>
  internal class GLj : GLp {
        

    /// <summary>
    /// Only the two-argument constructor sets this to 10; the one-argument constructor leaves it at
    /// 0 unless WK copies a value in.
    /// </summary>
    private int parallel;
    private string filePathKey;

    private string dataFile;
    private string source;

    public GLj(pU context) : base (context) { }

    public GLj(pU context, string text) : base (context) {

      parallel = 10;
      this.source = text;

      VCE tokenizer = new VCE (text);

      string token;
      // The first "GET" token only records filePathKey. A later "GET" token makes the code parse
      // dataFile from the text after that key and leave the loop. The loop also stops once
      // tokenizer.EK() is false.
      while (true) {
        token=tokenizer.s();
        if (IF.Uj(token, "GET")) {
          // GET file
          if (IF.Uq(filePathKey)) { // length=0 
            filePathKey = I(token);
          } else {
            // IndexOf finds the first occurrence of filePathKey, so start points just past it;
            // with key "GET" and text "GET x", start is 0+3=3.
            int start = text.IndexOf(filePathKey)+filePathKey.Length;
            XjR parser = new XjR(VCm.t(text, start));
            this.dataFile = parser.t().q;
            break;
          }
        }
        if (tokenizer.EK()) continue;
        break; 
      }
      // Also reached when the tokens run out before a second matching token, so that input fails
      // here rather than later.
      if (IF.Uq(this.dataFile)) {
        throw new VRQ ("Unexpected GET statement.");
      }
      // Must follow the loop because it reads the tokens the loop left unread on the same
      // tokenizer.
      parseOptions (tokenizer); 
      return;
    }

    // 要提供direct local file path
    public string k () {
      if (IF.q (this.dataFile, "file://", true)) {
        return this.dataFile.Substring("file://".Length);
      } else {
        return this.dataFile;
      }
    }

    public int h  () { return parallel; }
    public override string uY () { return this.source; }
    public override void Jf (XLh c) { return; }
    public override object WK () {
        // The copy is built with the same context and copies only these four fields.
        GLj copy = new GLj (bqi);
        copy.filePathKey = filePathKey;
        copy.parallel = parallel;
        copy.dataFile = this.dataFile;
        copy.source = this.source;
        return copy;
      }
    public override string um () { return filePathKey; }
    

    // parse the "get" value and set up PARALLEL value
    private void parseOptions (VCE tokenizer) {
      // The rest of the tokens are read with "= ;" as separators and then treated as name/value
      // pairs at indexes 0,1 then 2,3 and so on.
      XEA<string> items = new XEA<string>();

      while (tokenizer.EK()) // get the item from the get value
        items.Add (tokenizer.v("= ;"));
      
      for (int index=0;index<items.WQ();index+=2) {
        string name = items.nu(index);

        string value;
        value = (index+1<items.WQ()) ? items.nu(index+1) : null;

        // A trailing name with no value ends option parsing; with items PARALLEL, 4, X only the
        // first pair is read.
        if (value==null) break;


        // Any exception while converting the PARALLEL value is swallowed, so parallel keeps the
        // value it had before.
        try {
          if (IF.Uj(name, "PARALLEL"))
            this.parallel = IF.z(IF.sY(value, ";"), 10); 
      } catch (Exception) {}
      }
    }

    

}
  #endregion
}

namespace owo220a {

  /// <summary>
  /// Carries only a name: uY returns that name, um returns null, and WK copies the name into a new
  /// instance.
  /// </summary>
  internal sealed class GLd : GLp {
    private string name;
    public GLd (pU context) : base(context) {}

    public GLd(string name, pU context) : base (context) {this.name=name;}
    public override void Jf (XLh c) { return; }
    public override object WK() {
      GLd copy = new GLd(bqi);
      copy.name = this.name;
      return copy;
    }
    public override string um() {return null;}

    public override string uY () { return this.name; }
  }
}

namespace owo220a {

  internal sealed class GLF : FU {
    /// <summary>
    /// Always returns null.
    /// </summary>
    public TI YP (dG context, int index, string name) { TI task;  task = null; return task;}

    /// <summary>
    /// Builds a GLT task only when table.a() is a GLp, so GLj and GLd sources qualify; any other
    /// source gives null.
    /// </summary>
    public TI YH (dG context, XjI table) {
      XLm source = table.a();

      if (source is GLp) {
        TI task = new GLT ();
        task.U (context);
        task.cG (table);
        return task;
      }
      return null;
    }
  }

}

namespace owo220a {

  internal sealed class GLT : TI {
    public override void PR() {}

    /// <summary>
    /// Stores the result of Yu in the bbx field before passing it to mX, so the field holds the
    /// spec-derived value after the call.
    /// </summary>
    protected internal override BT PQ () {
        YA provider = k();
        XsB spec = new XsB(l, bca, null, null);
        bbx = Yu (provider, spec);
        BT result = provider.mX(bbx, J, bbz);
        return result;
    }
  }
}

namespace owo220a {

 internal sealed class GLQ : XTh {
    public XpI JE (XpY expr) {
      
      
      // CURDATE = CURRENT_DATE
      XoV func = (XoV) (object)expr;
      if (func.dG ())  return new XoV("CURRENT_DATE",func.h(), func.y());
      return  new XoV("CURRENT_DATE", func.y());
    }

    public bool JV (XpY expr) {
      if (!(expr is XoV))
        return  false;
      var func = (XoV) expr;
      // Only a CURDATE call with exactly zero arguments matches.
      return IF.Uj ("CURDATE", func.k()) && 0==func.y().o();
    }
  }

}

namespace owo220a {

  internal sealed class GLm : XTh {
    public XpI JE (XpY expr) {
      
      
      
      // NOW = CURRENT_TIMESTAMP
      XoV func = (XoV) (object)expr;
      // Same rewrite pattern as CURDATE: NOW() becomes CURRENT_TIMESTAMP with the argument list
      // unchanged.
      if (func.dG())  return new XoV("CURRENT_TIMESTAMP", func.h(), func.y());
      return  new XoV("CURRENT_TIMESTAMP", func.y());

    }

    public bool JV (XpY expr) {
      if (!(expr is XoV)) 
        return false;
      var func = (XoV) expr;
      return IF.Uj ("NOW", func.k()) && 0==func.y().o();
    }
  }

}

namespace owo220a {

  internal sealed class GLW : XTh {
    public XpI JE (XpY expr) {
      
      
      // CURTIME = CURRENT_TIME
      XoV func = (XoV) (object)expr;
      // CURTIME() with no arguments becomes CURRENT_TIME.
      if (func.dG())  return new XoV("CURRENT_TIME", func.h(), func.y());
      return  new XoV("CURRENT_TIME", func.y());

    }

    public bool JV (XpY expr) {
      if (!(expr is XoV)) 
        return false;
      var func = (XoV) expr;
      return IF.Uj ("CURTIME", func.k()) && 0==func.y().o();
    }
  }

}

namespace owo220a {

  internal sealed class GLs : XTh {
    public XpI JE (XpY expr) {
      
      XoV func = (XoV) (object)expr;
      if (func.dG()) return new XoV("LENGTH", func.h(), func.y());
      return  new XoV("LENGTH", func.y());
    }

    public bool JV (XpY expr) {
      if (!(expr is XoV)) 
        return  false;
      var func = (XoV) expr;
      // Both spellings match, but only with exactly one argument; CHAR_LENGTH(a, b) is left alone.
      return (IF.Uj ("CHAR_LENGTH", func.k()) || IF.Uj ("CHARACTER_LENGTH", func.k())) && 1==func.y().o();
    }
   }
  

}

namespace owo220a {

  internal sealed class GLC : XTh {
    public XpI JE (XpY expr) {
      XoV func = (XoV) (object)expr;
      if (func.dG()) {
        return new XoV("LOWER", func.h(), func.y());
      }
      return  new XoV("LOWER", func.y());
    }

    public bool JV (XpY expr) {
      if (!(expr is XoV)) 
        return  false;
      var func = (XoV) expr;
      // LCASE(x) becomes LOWER(x); calls with zero or two arguments do not match.
      return IF.Uj ("LCASE", func.k()) && 1==func.y().o();
    }
  }

}

namespace owo220a {

  internal sealed class GLR : XTh {
    private static  string sourceName= "UCASE";

    public XpI JE (XpY expr) {
      XoV func = (XoV) (object)expr;
      if (func.dG()) {
        return new XoV("UPPER", func.h(), func.y());
      }
      return  new XoV("UPPER", func.y());
    }

    public bool JV (XpY expr) {
      if (!(expr is XoV)) 
        return  false;
      var func = (XoV) expr;
      // UCASE(x) becomes UPPER(x) through the same one-argument test.
      return IF.Uj (GLR.sourceName, func.k())  && 1==func.y().o();
    }
  }

}

namespace owo220a {



  internal sealed class GLZ : XTh {
    internal static char[] vn;
    public XpI JE (XpY expr) {
      
      // 在某种程度上 position(`find_str` in `tring`)  = locate (`substring` ,`string` , `start_idx`)
      XoV func = (XoV) (object)expr;
      // The arguments are passed on in the order LOCATE received them.
      if (func.dG()) return  new XoV("POSITION", func.h(), func.y());
      return  new XoV("POSITION", func.y());
    }

    public bool JV (XpY expr) {
      if (!(expr is XoV)) 
        return  false;

      var func = (XoV) expr;
      // Two or three arguments match, so LOCATE(a, b, 1) is renamed as well as LOCATE(a, b).
      return IF.Uj ("LOCATE", func.k()) && (2==func.y().o() || 3==func.y().o());
    }
   }
  

}

namespace owo220a {

  internal sealed class Gpk : XTh {
    private static  string sourceName= "CEILING";

    public XpI JE (XpY expr) {
      XoV func = (XoV) (object)expr;
      if (func.dG()) {
        return new XoV("CEIL", func.h(), func.y());
      }
      return  new XoV("CEIL", func.y());
    }

    public bool JV (XpY expr) {
      if (!(expr is XoV)) 
        return  false;
      var func = (XoV) expr;
      // CEILING(x) with one argument becomes CEIL(x).
      return IF.Uj (Gpk.sourceName, func.k())  && 1==func.y().o();
    }
  }

}

namespace owo220a {

  internal sealed class GpX : XTh {  // ln
    private static  string sourceName= "LOG";

    public XpI JE (XpY expr) {
      XoV func = (XoV) (object)expr;
      if (func.dG()) {
        return new XoV("LN", func.h(), func.y());
      }
      return  new XoV("LN", func.y());
    }

    public bool JV (XpY expr) {
      if (!(expr is XoV)) 
        return  false;
      var func = (XoV) expr;
      // Only one-argument LOG calls match, so LOG(2, x) is not turned into LN.
      return IF.Uj (GpX.sourceName, func.k())  && 1==func.y().o();
    }
  }

}

namespace owo220a {


  internal sealed class GpV : XTh {
    private static  string sourceName= "LOG10";

    // log10 == log(10, expr)
    public XpI JE (XpY expr) {
      XoV func = (XoV) (object)expr;
      XpG <XpI> args = new XpG <XpI>();
      // A literal "10" goes first and the original single argument second, so LOG10(x) becomes
      // LOG(10, x); JV guarantees index 0 exists.
      args.Add(new XdY((XdB) 4, "10"));
      args.Add(func.y().b(0));
      if (func.dG()) {
        return new XoV("LOG", func.h(), args);
      }
      return  new XoV("LOG", args);
    }

    public bool JV (XpY expr) {
      if (!(expr is XoV)) 
        return  false;
      var func = (XoV) expr;
      return IF.Uj (sourceName, func.k())  && 1==func.y().o();
    }
  }

}

namespace owo220a {

  internal sealed class GpG : XTh {
    private static  string sourceName= "RAND";

    public XpI JE (XpY expr) {
      XoV func = (XoV) (object)expr;
      if (func.dG()) {
        return new XoV("RANDOM", func.h(), func.y());
      }
      return  new XoV("RANDOM", func.y());
    }

    public bool JV (XpY expr) {
      if (!(expr is XoV)) 
        return  false;
      var func = (XoV) expr;
      // Only RAND with exactly one argument is renamed to RANDOM.
      return IF.Uj (GpG.sourceName, func.k())  && 1==func.y().o();
    }
  }

}

namespace owo220a {

  /// <summary>
  /// Its JE returns the expression unchanged, and its JV matches an XoV whose k() compares equal,
  /// by IF.Uj, to the name set through k(name); until k is called, functionName is null.
  /// </summary>
  internal abstract class Gph : XTh {
    private string functionName;

    // 缺省的, function 名称和原来Query的一样
    public virtual XpI JE (XpY expr) {
      XpI result = expr;
      return result;
    }

    public virtual bool JV (XpY expr) {
      if ((expr is XoV))
        return IF.Uj (expr.k(), this.functionName);
      return false;
    }

    public void k (string name) {
      this.functionName = name;
    }
  }
}

namespace owo220a {


  internal sealed class GpA : Gph {
    /// <summary>
    /// The table is static and filled by each instance constructor, so all GpA instances share the
    /// same seven entries.
    /// </summary>
    private static VCN mappings = new VCN();

    public GpA() {
      mappings.t ("STDEV", "STDDEV");
      mappings.t ("STDEVP", "STDDEV_POP");
      mappings.t ("VAR", "VAR_SAMP");
      mappings.t ("VARP", "VAR_POP");
      mappings.t ("SPLIT", "SPLIT_PART");
      mappings.t ("DATEPART", "DATE_PART");
      mappings.t ("STRTODATE", "TO_TIMESTAMP_NTZ");
    }

    public override XpI JE (XpY expr) {
      if (JV (expr)) {
        // Lookup uses the upper-cased name, so stdev(x) and STDEV(x) both become STDDEV(x) with
        // the same arguments.
        if (expr.dG()) return new XoV(mappings.o(expr.k().ToUpper()) as string, expr.h(), (expr as XoV).y());

        return new XoV(mappings.o(expr.k().ToUpper()) as string, (expr as XoV).y());
      }
      return base.JE (expr);
    }

    public override bool JV (XpY expr) {
      if ((expr is XoV)) {
        return mappings.ContainsKey(expr.k().ToUpper());
      }
      return false;
    }
  }
}

namespace owo220a {

  internal sealed class GpU : Gph {
    private static VCN  mappings = new VCN();

    public GpU() {
      // DATEADD and DATEDIFF map to themselves, so only their weekday or dayofyear first argument
      // changes; DATE_TRUNC2 is also renamed to DATE_TRUNC.
      mappings.t ("DATEADD", "DATEADD");
      mappings.t ("DATEDIFF", "DATEDIFF");
      mappings.t ("DATE_TRUNC2", "DATE_TRUNC");
    }

    public override XpI JE(XpY expr) {
      if (JV (expr)) {
        var args = ((XoV) expr).y();
        // Only calls with two or three arguments whose first argument is an XdY literal are
        // rewritten; all others go to the base JE unchanged.
        if (args.o() == 3 || args.o() == 2) {
          if (args.b(0) is XdY) {
            var literal = (XdY) args.b(0);
            // The part text stays empty when the literal passes neither dP nor I, and then no
            // replacement happens.
            var part = "";
            if (literal.dP())
              part = literal.dT().h("");
            else if (literal.I()) {
              part = literal.L();
            }
            if (IF.Uj(part, "weekday") || IF.Uj(part, "dayofyear")) {
              var replacement = new XdY(new XdI((XdB) 2, "day"));
              // Replaces the first argument in place in the call's own argument list, so
              // DATEADD(weekday, n, d) is passed on as DATEADD(day, n, d).
              args.D(0, replacement);
            }
            if (expr.dG()) return new XoV((mappings.o(expr.k().ToUpper()) as string), expr.h(), args);
            return new XoV((mappings.o(expr.k().ToUpper()) as string), args);
          }
        }
      }
       
      return base.JE (expr);
    }
  
    public override bool JV (XpY expr) {
      if ((expr is XoV)) { return mappings.ContainsKey(expr.k().ToUpper());}
      return false;
    }
  }
}

namespace owo220a {

  internal sealed class GpI : Gph {
    public GpI() {
      // Sets the name the inherited JV compares against, so only DATENAME calls match.
      this.k ("DATENAME");
    }

    public override XpI JE(XpY expr) {
      if (JV (expr)) {
        var args = ((XoV) expr).y();
        if (args.o() == 2)
        {
          if (args.b(0) is XdY) {
            var literal = (XdY)(object)args.b(0);
            var part = "";
            if (literal.dP())
              part = literal.dT().h("");
            else if (literal.I()) {
              part = literal.L();
            }
            if (IF.Uj(part, "day")) {
              // Removes the part argument from the original argument list, so DATENAME(day, d)
              // becomes DAYNAME(d).
              args.RemoveAt(0);

              if (expr.dG()) return new XoV("DAYNAME", expr.h(), args);
              else return new XoV("DAYNAME", args);
            }
            if (IF.Uj(part, "month")) {
              args.RemoveAt(0);
              if (expr.dG()) return new XoV("MONTHNAME", expr.h(), args);
              else return new XoV("MONTHNAME", args);
            }
            // Any other part keeps both arguments, so DATENAME(year, d) becomes DATE_PART(year,
            // d).
            if (expr.dG()) return new XoV("DATE_PART", expr.h(), args);
            return new XoV("DATE_PART", args);
          }
        }
      }
     
      return base.JE (expr);
    }
  }
}
