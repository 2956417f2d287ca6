/*
 * Sets up and drives per-request script contexts for an engine. Chh holds engine-wide state: the
 * connection string, the script location, and its scope, provider and manager objects. Its B
 * builds a ChJ for each request, copies proxy and logging settings from the connection string into
 * the context's bxw, and wraps the context in Cah. F and c then fill the "_input" item, apply "@"
 * format keys through ChJ.VF, and set the output link. ChJ keeps named items in a table and
 * separate input, output, meta and handler stacks around each run. Cho writes the finished bytes,
 * or an error text, to the response object.
 */
using System;
using EvdeFen.DynamicMelmeTroDriver;
using System.Threading;
using System.Reflection;
using System.Collections;
using System.Data.Common;

namespace dlo150p
{
 /// <summary>
 /// Handler that writes to the context's response object R. Ri and jd do nothing. jl writes the
 /// bytes in bxw.E, and RW writes the error text.
 /// </summary>
 internal sealed class Cho : CoJ, Coa
 {
  public void Ri(ChJ context, Cat item)
  {
  }

  public void jl(ChJ context)
  {
   byte[] data = context.bxw.E;
   try
   {
    // If there is no response object or no data, nothing is written and no error is raised.
    bool skip = context.R == null || data == null;
    if (!skip)
    {
     context.R.jE(data);
     context.R.bN();
    }
   }
   catch (System.IO.IOException ex)
   {
    // Only IOException is wrapped as "rsb:write_response"; any other exception propagates
    // unchanged.
    throw new CodedException("rsb:write_response", "The MelmeTro Engine failed to write to the response because of the following error. " + CxP.p(ex));
   }
  }

  public void RW(ChJ context, CodedException error)
  {
   try
   {
    bool skip = context.R == null || error == null;
    if (!skip)
    {
     // The error text gets an "ERROR:" prefix and is converted by CxS.p before it is written, so
     // the response carries plain text rather than structured output.
     context.R.jE(CxS.p("ERROR:" + CxP.p(error)));
     context.R.bN();
    }
   }
   catch (System.IO.IOException ex)
   {
    throw new CodedException("rsb:write_response", "The MelmeTro Engine failed to write to the response because of the following error. " + CxP.p(ex));
   }
  }

  public void jd(ChJ context)
  {
  }
 }
 /// <summary>
 /// Reads an info element's attributes into six string fields, then builds an rsb:info markup
 /// string from them and from the element's Cea children, and hands the markup to a Chf.
 /// </summary>
 internal sealed class Cha : Cot
 {
  private Cxe node;
  private string description = "";
  private Chf info = null;
  private string keywords = "";
  private string title = "";
  private string treatAs = "list";
  private string url = "";
  private string properties = "";

  public Cha(Cxe element)
  {
   node = element;
   int count = 0;
   ChG.S(node.t());
   ListEnumerator attributes = node.cpf.L();
   while (attributes.jW())
   {
    Cxh attribute = (Cxh)attributes.ji();
    string name = attribute.r();
    string value = attribute.X();
    // The desc, title and url checks are case-sensitive prefix tests, so "description" sets
    // description but "Title" fails every test and throws. The treatas and keywords checks compare
    // the lowercased name exactly, and prop is a lowercased prefix test.
    if (name.StartsWith("desc"))
    {
     description = value;
    }
    else if (name.StartsWith("title"))
    {
     title = value;
    }
    else if (name.StartsWith("url"))
    {
     url = value;
    }
    else if (name.ToLower().Equals("treatas"))
    {
     treatAs = value;
    }
    else if (name.ToLower().Equals("keywords"))
    {
     keywords = value;
    }
    else if (name.ToLower().StartsWith("prop"))
    {
     properties = value;
    }
    else
    {
     // Any attribute that none of the tests match aborts construction, and the node is attached to
     // the Cad.
     throw new Cad("rsb:info", "Attribute " + name + " is not recognized by Info keyword.", node);
    }

    count++;
   }

   try
   {
    // Attributes that were never given keep their initial values: "" for most, and "list" for
    // treatas.
    string markup = "<rsb:info description=\"" + description + "\" keywords=\"" + keywords + "\" title=\"" + title +
               "\" treatas=\"" + treatAs + "\" url=\"" + url + "\" properties=\"" + properties + "\">";
    ObjectList children = node.w();
    // The attributes enumerator variable is reused here to walk the child elements.
    attributes = children.L();
    while (attributes.jW())
    {
     Cxe child = (Cxe)attributes.ji();
     // Only children whose N is a Cea contribute. J is set to true on each before its Y(null) text
     // is appended.
     if (child.N is Cea)
     {
      Cea entry = (Cea)child.N;
      entry.J = true;
      markup = markup + entry.Y(null);
     }
    }

    markup = markup + "</rsb:info>";
    info = new Chf(Cff.B(node.cpk.cqh));
    info.S(markup);
   }
   catch (CodedException ex)
   {
    // A CodedException raised while building the markup or the Chf is reported as Cad with the
    // same message, tied to this node.
    throw new Cad("rsb:info", ex.m(), node);
   }
  }

  public void jO(ChJ context)
  {
   // D runs the context's C.A hook, if C is set, before node.B is stored in the context's y field.
   context.D();
   context.@is(node.B);
  }

  public Chf B()
  {
   Chf result = info;
   return result;
  }
 }
 /// <summary>
 /// Per-request execution context. It holds the named item table t and four stacks (input, output,
 /// meta, handler) that Run changes around each operation, plus the response settings object bxw.
 /// </summary>
 internal sealed class ChJ
 {
  private CuC handlerStack;
  private CuC inputStack;
  internal CyB t;
  internal Chq bxx;
  private CuC metaStack;
  private CuC outputStack;
  internal Cmy T;

  internal CuC bya;
  private Chh engine = null;
  internal CyB S = new CyB();
  internal CfJ C = null;
  internal string bxv = "\n";
  public Cfe bxw = new Cfe();
  /// <summary>
  /// W holds feeds keyed by Cff.w(feed.J). B(Coa, Col, Col) gives child contexts this same table.
  /// </summary>
  internal CyB W = new CyB();
  internal int y = 0;
  internal bool s = false;
  internal bool e = false;
  public Col R = null;
  public Chw j = null;
  internal string bxz = "";
  internal Col byb = null;
  internal CyS l = null;
  internal CyB byc = new CyB();

  public ChJ(Chh owner, Coa handler, Col response, Col request)
  {
   engine = owner;
   j = owner.D();
   bxx = owner.g();
   this.l = owner.p();
   T = new Cmy();
   ig(request);
   R = response;
   this.t = new CyB();
   inputStack = new CuC();
   outputStack = new CuC();
   this.metaStack = new CuC();
   handlerStack = new CuC();
   bya = new CuC();
   // bya starts with a null entry. g(string, …) reads bya.B() as the first argument to Cff.c, so
   // that argument can be null.
   bya.w(null);
   Cat inputItem = F("_input");
   K().r("_input", inputItem);
   Cat metaItem = F("_meta");
   Cat outputItem = F("_output");
   // _output is linked to _input through ja. It is then placed on both the input and the output
   // stacks, so scripts start with _output as their current input and output.
   outputItem.ja(inputItem);
   K().r("_output", outputItem);
   Vn(outputItem);
   iV(outputItem);
   iM(metaItem);
   // The handler given here is the first entry on the handler stack. p() and Vr(item) read index 0
   // of that stack.
   handlerStack.w(handler);
   Cat defaultItem = new Ceo(this);
   K().r("_", defaultItem);
   CJB session = Cmv.I();
   CJP systemItem;
   Cam aboutItem;
   CJn contextItem;
   CJC builtinItem;
   CJv engineItem;
   systemItem = new CJP(this);
   K().r(CJP.k, systemItem);
   aboutItem = new Cam(this);
   K().r("_about", aboutItem);
   contextItem = new CJn(this);
   K().r("_context", contextItem);
   builtinItem = new CJC(this);
   K().r(CJC.N, builtinItem);
   engineItem = new CJv(this);
   K().r("_rsb", engineItem);
   // Must run after bxx is set, because the writer chain is built from bxx and engine.K().
   InitializeWriter();
  }

  public void g(Cfm feed)
  {
   W.r(Cff.w(feed.J), feed);
  }

  public void B(Cfm feed)
  {
   bool missing = W.D(Cff.w(feed.J)) == null;
   if (!missing)
   {
    W.K(Cff.w(feed.J));
   }
  }

  public void g(string script, Cat input, Coa handler, Cat output, Cat meta)
  {
   // Builds the operation from script text. B(km, …) builds it from a source object instead, and
   // both share Run.
   Cow operation = Cff.c(this, (string)bya.B(), script);
   Run(operation, input, handler, output, meta, script);
  }

  public void B(km source, Cat input, Coa handler, Cat output, Cat meta)
  {
   Cow operation = new ChB(source);
   Run(operation, input, handler, output, meta, Cff.e(source));    
  }


  /// <summary>
  /// Calls the stack methods only for the arguments that are not null, runs the operation, then
  /// makes the matching calls in finally for the same non-null arguments, whether Ra returns or
  /// throws. A null argument leaves that stack as it is.
  /// </summary>
  private void Run(Cow operation, Cat input, Coa handler, Cat output, Cat meta, string name)
  {
   bool isNull;
   try
   {
    isNull = input == null;
    if (!isNull)
    {
     Vn(input);
    }

    isNull = output == null;
    if (!isNull)
    {
     iV(output);
    }

    isNull = meta == null;
    if (!isNull)
    {
     iM(meta);
    }

    isNull = handler == null;
    if (!isNull)
    {
     VK(handler);
    }

    // bxw.J is set only while it is still null. The first run's name stays in place for any nested
    // runs.
    isNull = !(bxw.J == null);
    if (!isNull)
    {
     bxw.J = name;
    }

    operation.Ra(this, true);
   }
   finally
   {
    isNull = input == null;
    if (!isNull)
    {
     VQ();
    }

    isNull = output == null;
    if (!isNull)
    {
     Vn();
    }

    isNull = meta == null;
    if (!isNull)
    {
     VK();
    }   
    isNull = handler == null;
    if (!isNull)
    {
     Vp();
    }

   }
  }

  public Cat g()
  {
   Cat item = new Cat();
   return item;
  }

  private void InitializeWriter()
  {
   CeS baseWriter = new CeC(bxx, engine.K());
   CeS writer = new CeP(baseWriter, bxx);
   bxw.T = writer;
  }

  /// <summary>
  /// Keys that start with '_' are silently ignored, so internal items cannot be cleared this way. A
  /// CodedException from name normalization is swallowed.
  /// </summary>
  public void D(string name)
  {
   try
   {
    string key = Cff.cN(name);
    Cat item;
    bool notReserved = !(key[0]=='_');
    if (!notReserved)
    {
     return;
    }

    item = (Cat)K().D(key);
    bool missing = item == null;
    if (!missing)
    {
     K().K(key);
     item.x = "";
    }
   }
   catch (CodedException)
   {
   }
  }

  public void D()
  {
   bool missing = this.C == null;
   if (!missing)
   {
    this.C.A(this);
   }
  }

  public Coa p()
  {
   // Reads index 0 of the handler stack. r() uses the stack's B instead, and VF(item) and Vr(item)
   // pass the item to each handler respectively.
   Coa handler = (Coa)handlerStack.p(0);
   return handler;
  }

  public Cat Q()
  {
   Cat item = (Cat)this.metaStack.p(0);
   return item;
  }

  public CyB K()
  {
   CyB items = this.t;
   return items;
  }

  public Cfl p(string name)
  {
   Cfl result = T.m(name, this);
   return result;
  }

  public CCx Q(string name)
  {
   CCx result = T.t(name, this);
   return result;
  }

  /// <summary>
  /// Matches the method by parameter count. With an equal count, args is passed straight through.
  /// With one extra parameter, a Cah wrapping this context is put first: args {"a","b"} become
  /// {Cah, "a", "b"}. Any other count returns null. The target is null, so only static methods can
  /// be invoked.
  /// </summary>
  public object g(string className, string methodName, string[] args)
  {
   object result = null;

   try
   {
    MethodInfo method = T.k(className, methodName, args, this);
    ParameterInfo[] parameters = method.GetParameters();
    if (parameters.Length == args.Length)
    {
     result = method.Invoke(null, args);
    }
    else if (parameters.Length == args.Length + 1)
    {
     object[] callArgs = new object[parameters.Length];
     callArgs[0] = new Cah(this);
     SystemUtil.t(args, 0, callArgs, 1, args.Length);
     result = method.Invoke(null, callArgs);
    }

   }
   catch (System.Exception ex)
   {
    // Every exception is reported as "could not be found", including exceptions thrown by the
    // invoked method itself.
    throw new CodedException("rsb:invoke_function",
                  "The function '" + className + "." + methodName + "' could not be found. The error was: " + CxP.p(ex));
   }

   object value = result;
   return value;
  }

  public Cat K(string name)
  {
   Cat item = Vg(name);
   return item;
  }

  /// <summary>
  /// Get-or-create on the normalized name. An existing '_' item is returned, but a missing one
  /// cannot be created. F does the same with the raw name and no reserve check, which is how
  /// internal items such as "_input" are made.
  /// </summary>
  public Cat n(string name)
  {
   string key = Cff.cN(name);
   Cat item = (Cat)K().D(key);
   Cat result;
   bool exists = !(item == null);
   if (!exists)
   {
    exists = !(key[0]=='_');
    if (!exists)
    {
     throw new CodedException("rsb:create_item", "Item names starting with the character '_' are reserved for internal items." + "Such items cannot be created.");
    }

    item = new Cat();
    K().r(key, item);
    item.x = key;
   }

   result = item;
   return result;
  }

  public Cat F(string name)
  {
   Cat item = (Cat)K().D(name);
   Cat result;
   bool exists = !(item == null);
   if (!exists)
   {
    item = new Cat();
    K().r(name, item);
    item.x = name;
   }

   result = item;
   return result;
  }

  public CoS r(string name)
  {
   CoS result = T.e(name, this);
   return result;
  }

  /// <summary>
  /// Normalized lookup that returns null on a CodedException. VB looks up the raw name with no
  /// normalization.
  /// </summary>
  public Cat Vg(string name)
  {
   try
   {
    string key = Cff.cN(name);
    return (Cat)K().D(key);
   }
   catch (CodedException)
   {
    return null;
   }
  }

  public Cat VB(string name)
  {
   Cat item = (Cat)K().D(name);
   return item;
  }

  public CeS n()
  {
   CeS writer = bxw.T;
   return writer;
  }

  public km VD(string name)
  {
   km result = T.X(name, this);
   return result;
  }

  public Col F()
  {
   Col request = Vr();
   return request;
  }

  /// <summary>
  /// A null or empty prefix becomes "_default". Counting starts at 1, so with "row1" and "row2"
  /// present, the result for "row" is "row3". The name is not registered, so two calls with nothing
  /// created in between return the same name.
  /// </summary>
  public string Vp(string prefix)
  {
   string candidate;
   int counter;
   string result;
   bool hasPrefix = prefix != null && !prefix.Equals("");
   if (!hasPrefix)
   {
    prefix = "_default";
   }

   ChJ syncRoot;
   System.Threading.Monitor.Enter(syncRoot = this);
   try
   {
    counter = 1;
    do
    {
     candidate = prefix + counter++;
     hasPrefix = !(VB(candidate) == null);
    } while (hasPrefix);
    result = candidate;
   }
   finally
   {
    System.Threading.Monitor.Exit(syncRoot);
   }

   return result;
  }

  public ChJ B(Coa handler, Col response, Col request)
  {
   ChJ child = new ChJ(engine, handler, response, request);
   // The child gets fresh items and stacks but shares this context's W table by reference.
   child.W = W;
   ChJ result = child;
   return result;
  }

  /// <summary>
  /// Exact, case-sensitive match on four service names. Each call makes a new instance, and an
  /// unknown or null name gives null.
  /// </summary>
  public object VQ(string service)
  {
   object result;
   bool given = !(service == null);
   if (!given)
   {
    result = null;
   }
   else
   {
    given = !service.Equals("file.service");
    if (!given)
    {
     result = new Cfk(this);
    }
    else
    {
     given = !service.Equals("language.service");
     if (!given)
     {
      result = new Con(this);
     }
     else
     {
      given = !service.Equals("log.service");
      if (!given)
      {
       result = new Cof(this);
      }
      else
      {
       given = !service.Equals("event.service");
       if (!given)
       {
        result = new Cfd(this);
       }
       else
       {
        result = null;
       }
      }
     }
    }
   }

   return result;
  }

  public Coa r()
  {
   Coa handler = (Coa)handlerStack.B();
   return handler;
  }

  public Cat Vg()
  {
   Cat item = (Cat)inputStack.B();
   return item;
  }

  public Cat VB()
  {
   Cat item = (Cat)this.metaStack.B();
   return item;
  }

  public Cat VD()
  {
   Cat item = (Cat)outputStack.B();
   return item;
  }

  public Coa Vp()
  {
   Coa handler;
   try
   {
    // Any exception from the stack, such as an empty stack, yields null instead of propagating.
    // VQ, VK and Vn below follow the same pattern.
    handler = (Coa)handlerStack.I();
   }
   catch (System.Exception)
   {
    handler = null;
   }

   return handler;
  }

  public Cat VQ()
  {
   Cat item;
   try
   {
    item = (Cat)inputStack.I();
   }
   catch (System.Exception)
   {
    item = null;
   }

   return item;
  }

  public Cat VK()
  {
   Cat item;
   try
   {
    item = (Cat)this.metaStack.I();
   }
   catch (System.Exception)
   {
    item = null;
   }

   return item;
  }

  public Cat Vn()
  {
   Cat item;
   try
   {
    item = (Cat)outputStack.I();
   }
   catch (System.Exception)
   {
    item = null;
   }

   return item;
  }

  /// <summary>
  /// Scans every "_input" key and uses the first value of each. Only keys starting with "@" change
  /// anything, mostly the output format W and the mode u on bxw.
  /// </summary>
  public void VF()
  {
   Cat input = F("_input");
   Cat meta = VB();
   ObjectList keys = input.K("*");
   bool formatGiven = false;
   for (int index = 0; index < keys.t(); index++)
   {
    string key = (string)keys.u(index);
    string value = (string)input.OV(key, true).u(0);
    if (key.StartsWith("@"))
    {
     // "@format=json" is rewritten to "@json" and handled by that branch. An unknown value such as
     // "@format=abc" reaches the formatGiven branch and sets W to "abc". formatGiven stays true
     // for the rest of the loop.
     if (key.Equals("@format"))
     {
      formatGiven = true;
      key = "@" + value;
     }

     if (key.Equals("@html"))
     {
      bxw.W = "html";
     }
     else if (key.Equals("@html-x"))
     {
      bxw.W = "html";
      Cff.w("ex_non_rss", bxw);
     }
     else if (key.Equals("@info"))
     {
      bxw.u = "info";
     }
     else if (key.Equals("@x-http-method"))
     {
      // The override applies only when the meta lookup is null or matches "post" or "get". The new
      // method is stored in lowercase under data:httpmethod.
      string method = meta.OR("", false);
      if (method == null || Cuo.S(method, "post") || Cuo.S(method, "get"))
      {
       meta.Oj("data:httpmethod", value.ToLower());
      }

     }
     else if (key.Equals("@odata"))
     {
      bxw.W = "odata";
     }
     else if (key.Equals("@odataj"))
     {
      bxw.W = "odata_json";
     }
     else if (key.Equals("@infoxml"))
     {
      bxw.W = "infoxml";
      bxw.u = "info";
     }
     else if (key.Equals("@json"))
     {
      bxw.W = "json";
     }
     else if (key.Equals("@json-x"))
     {
      bxw.W = "json";
      Cff.w("ex_non_rss", bxw);
     }
     else if (key.Equals("@jsonp") || key.Equals("@callback"))
     {
      bxw.W = "jsonp";
      // The callback name falls back in order: the key's own value, then the "callback" input,
      // then the "jsonp" input, and finally "jsonpResponse".
      if (!Cff.r(value))
      {
       ObjectList callbackValues = input.OV("callback", true);
       if (callbackValues != null)
       {
        value = (string)callbackValues.u(0);
       }
      }

      if (!Cff.r(value))
      {
       ObjectList callbackValues = input.OV("jsonp", true);
       if (callbackValues != null)
       {
        value = (string)callbackValues.u(0);
       }
      }

      if (!Cff.r(value))
      {
       value = "jsonpResponse";
      }

      bxw.g = value;
     }
     else if (key.Equals("@rss"))
     {
      bxw.W = "rss";
     }
     else if (key.Equals("@csv"))
     {
      bxw.W = "csv";
     }
     else if (key.Equals("@console"))
     {
      bxw.W = "console";
     }
     else if (key.Equals("@csv-x"))
     {
      bxw.W = "csv";
      Cff.w("ex_non_rss", bxw);
     }
     else if (key.Equals("@tsv"))
     {
      bxw.W = "tsv";
     }
     else if (key.Equals("@tsv-x"))
     {
      bxw.W = "tsv";
      Cff.w("ex_non_rss", bxw);
     }
     else if (key.Equals("@ctable"))
     {
      bxw.M = true;
     }
     else if (key.Equals("@infocon"))
     {
      bxw.u = "info";
      bxw.W = "infocon";
     }
     else if (key.Equals("@igoogle"))
     {
      if (value.Equals("info"))
      {
       bxw.u = "info";
       bxw.W = "googlegadgetinfo";
      }
      else
      {
       bxw.bsx = true;
      }
     }
     else if (key.Equals("@xls"))
     {
      bxw.W = "iqy";
      bxw.u = "info";
     }
     else if (key.Equals("@xls-x"))
     {
      bxw.W = "iqy";
      bxw.u = "info";
      Cff.w("ex_non_rss", bxw);
     }
     else if (key.Equals("@atom"))
     {
      bxw.W = "atom";
     }
     else if (key.Equals("@csize"))
     {
      bxw.bsy = value;
     }
     else if (key.Equals("@soap"))
     {
      bxw.W = "soap";
     }
     else if (key.Equals("@fmtoptions"))
     {
      Cff.w(value, bxw);
     }
     else if (key.Equals("@wsdl"))
     {
      bxw.u = "info";
      bxw.W = "wsdl";
     }
     else if (key.StartsWith("@odata"))
     {
      bxw.W = "odata";
     }
     else if (key.StartsWith("@dsdefault"))
     {
      bxw.W = "dsdefault";
     }
     else if (key.Equals("@phone"))
     {
      bxw.W = "phone";
     }
     else if (key.Equals("@phoneinfo"))
     {
      bxw.W = "phoneinfo";
      bxw.u = "info";
     }
     else if (key.Equals("@" + Cfv.v))
     {
      bxw.A = value;
     }
     else if (formatGiven)
     {
      bxw.W = value;
     }
     else if (key.StartsWith("@ns:"))
     {
      Cfo ns = new Cfo();
      ns.m("xml" + Cuo.c(key, 1) + "=" + value);
      // Cfo output is added to the input only when its S is not null.
      if (ns.S != null)
      {
       input.OM(ns.S, ns.t);
      }
     }
     else if (key.StartsWith("@xmlns:"))
     {
      Cfo ns = new Cfo();
      ns.m(Cuo.c(key, 1) + "=" + value);
      if (ns.S != null)
      {
       input.OM(ns.S, ns.t);
      }
     }
     else
     {
      // Any other "@" key is written back to the input with a null list.
      input.Oj(key, (ObjectList)null);
     }

    }
   }
  }

  public void VK(Coa handler)
  {
   handlerStack.w(handler);
  }

  public void Vn(Cat item)
  {
   inputStack.w(item);
  }

  public void VF(Cat item)
  {
   Coa handler = r();
   handler.Ri(this, item);
  }

  public void Vr(Cat item)
  {
   Coa handler = (Coa)handlerStack.p(0);
   handler.Ri(this, item);
  }

  public void iM(Cat item)
  {
   this.metaStack.w(item);
  }

  public void iV(Cat item)
  {
   outputStack.w(item);
  }

  public void ii(Coa handler)
  {
   // Unlike VK(handler), this places the handler at index 0, the slot read by p() and Vr(item).
   handlerStack.e(handler, 0);
  }

  public void @is(int value)
  {
   y = value;
  }

  public void ig(Col request)
  {
   byb = request;
  }

  public Col Vr()
  {
   Col request = byb;
   return request;
  }


  public Cfe iM()
  {
   Cfe response = bxw;
   return response;
  }

 }
 /// <summary>
 /// Engine object that owns the connection string, script location, scope, provider and manager,
 /// and creates a request context for each request through B.
 /// </summary>
 internal sealed class Chh
 {
  private static void SetOutputLink(ChJ context)
  {
   Cat input = context.Vg();
   string text = Cff.L(input);
   Cat meta = context.F("_meta");
   meta.Oj("rss:link", Cff.D() + "?@html");
   context.bxw.x = text;
  }

  private string connectionString = null;
  private string location = null;
  private Chw provider = null;
  private CyS scope = null;
  private string serialNumber = "INVALID_UNDEFINED_SNO";
  private int state = 0;
  private Chq manager = null;
  private qS settings = null;
  private static ObjectList operationTypes = new ObjectList();
  private static ObjectList operationHandlers = new ObjectList();
  /// <summary>
  /// Compares runtime types and does not stop at the first match, so the last matching position
  /// wins. If nothing matches, the result is -1.
  /// </summary>
  public static int r(km operation)
  {
   int index = -1;
   for (int position = 0; position < operationTypes.t(); position++)
   {
    km known = (km)operationTypes.e(position);
    if (operation.GetType() == known.GetType())
    {
     index = position;
    }
   }

   int result = index;
   return result;
  }

  /// <summary>
  /// An index of -1 gives null, while a null entry at a valid index gives an empty array.
  /// </summary>
  public static Chu[] F(int index)
  {
   Chu[] handlers = null;
   Chu[] result;
   bool none = index == -1;
   if (!none)
   {
    handlers = (Chu[])operationHandlers.e(index);
    none = !(handlers == null);
    if (!none)
    {
     handlers = new Chu[0];
    }
   }

   result = handlers;
   return result;
  }

  public static void p(Chu handler, int index)
  {
   registeredHandlers.o(index, handler);
  }

  private static ObjectList registeredHandlers = new ObjectList();

  public Chh(string connection, string scriptLocation)
  {
   // A null connection string is stored as "", so Cmo in B always receives a string.
   bool given = !(connection == null);
   if (!given)
   {
    connectionString = "";
   }
   else
   {
    connectionString = connection;
   }

   location = scriptLocation;
   // Order matters, because the provider is built from the scope and the manager from the
   // provider.
   scope = new CyS(this);
   provider = new Chw(scope);
   this.manager = new CmS(location, provider);
  }

  public Chq g()
  {
   Chq result = this.manager;
   return result;
  }

  public string B()
  {
   string result = connectionString;
   return result;
  }

  public Chw D()
  {
   Chw result = provider;
   return result;
  }

  public CyS p()
  {
   CyS result = scope;
   return result;
  }

  /// <summary>
  /// Calls jT("*") on _input, then adds the parameters. Keys for which Cff.cc returns null are
  /// renamed through Cru.qO. Strings are added once, and string sequences add each element under
  /// the name plus "#". Other value types are skipped. VF must run after the input is filled.
  /// </summary>
  public void F(CaJ request, System.Collections.Hashtable parameters)
  {
   ChJ context = ((Cah)request).o();
   Cat input = context.F("_input");
   input.jT("*");
   if (parameters != null)
   {
    System.Collections.IEnumerator keys = parameters.Keys.GetEnumerator();
    try
    {
     while (keys.MoveNext())
     {
      string key = (string)keys.Current;
      string name = key;
      if (Cff.cc(key) == null)
      {
       name = Cru.qO(key);
      }

      object value = parameters[key];
      if (value is string)
      {
       input.Ob(name, (string)value);
      }
      else if (value is System.Collections.Generic.IEnumerable<string>)
      {
       System.Collections.Generic.IEnumerable<string> values = (System.Collections.Generic.IEnumerable<string>)value;
       foreach (string entry in values)
       {
        input.Ob(name + "#", entry);
       }
      }
     }
    }
    finally
    {
     System.IDisposable disposable = keys as System.IDisposable;
     if (disposable != null)
     {
      disposable.Dispose();
     }
    }

   }

   context.VF();
   SetOutputLink(context);
  }

  /// <summary>
  /// Same flow as F, but the input comes from the handler's J() items, merged with Rz.
  /// </summary>
  public void c(CaJ request, Chu handler)
  {
   ChJ context = ((Cah)request).o();
   Cat input = context.F("_input");
   input.jT("*");
   Cat items = ((Chd)handler).J();
   input.Rz(items, false);
   context.VF();
   SetOutputLink(context);
  }

  public CaJ B(Cey handler, Col response, Col request)
  {
   ChJ context = null;
   context = new ChJ(this, handler, response, request);
   CJB session = Cmv.I();
   if (session != null)
   {
    session.w();
   }

   context.bxw.D = location;

   // Each setting is copied into bxw only when the connection string contains it, so missing keys
   // leave bxw's defaults in place.
   Cmo config = new Cmo(connectionString);
   string value;
   bool missing;
   value = config.S("proxy_server");
   missing = value == null;
   if (!missing)
   {
    context.bxw.bta = value;
   }

   value = config.S("proxy_port");
   missing = value == null;
   if (!missing)
   {
    context.bxw.f = value;
   }

   value = config.S("proxy_user");
   missing = value == null;
   if (!missing)
   {
    context.bxw.btb = value;
   }

   value = config.S("proxy_password");
   missing = value == null;
   if (!missing)
   {
    context.bxw.K = value;
   }

   value = config.S("proxy_ssl");
   missing = value == null;
   if (!missing)
   {
    context.bxw.btc = value;
   }

   value = config.S("");
   missing = value == null;
   if (!missing)
   {
    context.bxw.P = value;
   }

   value = config.S("proxy_auto");
   missing = value == null;
   if (!missing)
   {
    context.bxw.V = value;
   }

   value = config.S("logoperation");
   missing = value == null;
   if (!missing)
   {
    context.bxw.t = value;
   }

   context.bxw.O = connectionString;
   context.bxw.N = serialNumber;
   CaJ result = new Cah(context);
   return result;
  }

  /// <summary>
  /// After the first call scope is null, so repeated calls, including the one from the finalizer,
  /// skip scope.A().
  /// </summary>
  public void Q()
  {
   bool missing = scope == null;
   if (!missing)
   {
    scope.A();
   }

   scope = null;
   provider = null;
  }

  ~Chh()
  {
   try
   {
    // Any exception during finalization is swallowed.
    Q();
   }
   catch
   {
   }
  }

  /// <summary>
  /// ChJ reads this in InitializeWriter, so a value set by D is seen only by contexts created after
  /// the call.
  /// </summary>
  public qS K()
  {
   qS result = settings;
   return result;
  }

  public void D(qS value)
  {
   settings = value;
  }

  public static bool byd = false;
  public static string l = ".NET";
 }
}
