/*
 * Wraps an execution context for scripts: it holds the input, result and output items plus an
 * output writer, exposes attribute getters and setters on them, and starts operations or feeds
 * through context.V and context.d. Hn sends the output item's attributes to the writer and then
 * clears them, so each call emits one record. RunCall builds an LfJ call, brackets it with
 * context.VO and context.ll when there is input, and returns every item after the first.
 */
namespace dxo150O;

internal sealed class LVk : LVW
{
  private LxN output = (LxN) null;
  private LOW context = (LOW) null;
  private LOE inputItem = (LOE) null;
  private LOE resultItem = (LOE) null;
  private LOE outputItem = (LOE) null;

  /// <summary>
  /// Items are made only for non-null attribute sets, the output and result items get O(true), and
  /// the writer comes from context.Q.
  /// </summary>
  public LVk(LOW context)
  {
    this.context = context;
    LVs attributes = context.Z();
    if (attributes != null)
    {
      this.outputItem = new LOE(attributes);
      this.outputItem.O(true);
    }
    attributes = context.g();
    if (attributes != null)
      this.inputItem = new LOE(attributes);
    attributes = context.V();
    if (attributes != null)
    {
      this.resultItem = new LOE(attributes);
      this.resultItem.O(true);
    }
    this.output = context.Q();
  }

  /// <summary>
  /// O(true) is called on outputItem and result unconditionally, so neither may be null here.
  /// </summary>
  public LVk(LOW context, LOE input, LOE outputItem, LOE result, LxN output)
  {
    this.context = context;
    this.outputItem = outputItem;
    this.outputItem.O(true);
    this.inputItem = input;
    this.resultItem = result;
    this.resultItem.O(true);
    this.output = output;
  }

  public void A(string operation)
  {
    // A null operation throws; otherwise it runs with every other argument null.
    if (operation == null)
      throw new CodedException("rsb:call", "The operation must be specified.");
    this.context.V(operation, (LVs) null, (LxN) null, (LVs) null, (LVs) null);
  }

  public void HW(UZ feed)
  {
    if (feed == null)
      throw new CodedException("rsb:call", "The operation must be specified.");
    this.context.d(feed, (LVs) null, (LxN) null, (LVs) null, (LVs) null);
  }

  public void vG(UZ feed, LOJ input) => this.h((string) null, feed, input);

  public void h(string operation, UZ feed, LOJ input)
  {
    LOE item = (LOE) null;
    // An operation name or a feed is required, and the name wins when both are given; a null input
    // becomes an empty LOE.
    if (operation == null && feed == null)
      throw new CodedException("rsb:call", "The operation must be specified.");
    if (input == null)
      input = (LOJ) new LOE(new LVs());
    if (input is LOE)
      item = (LOE) input;
    else
      throw new CodedException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
    if (operation != null)
      this.context.V(operation, item.E(), (LxN) null, (LVs) null, (LVs) null);
    else
      this.context.d(feed, item.E(), (LxN) null, (LVs) null, (LVs) null);
  }

  public void pX(UZ feed, LOJ input, BU handler) => this.N((string) null, feed, input, handler);

  public void N(string operation, UZ feed, LOJ input, BU handler)
  {
    LOE item = (LOE) null;
    LVx writer = (LVx) null;
    if (operation == null && feed == null)
      throw new CodedException("rsb:call", "The operation must be specified.");
    if (input == null)
      input = (LOJ) new LOE(new LVs());
    if (input is LOE)
      item = (LOE) input;
    else
      throw new CodedException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
    // Results go to an LVx around handler, not to this wrapper's own writer.
    writer = new LVx(handler);
    if (operation != null)
      this.context.V(operation, item.E(), (LxN) writer, (LVs) null, (LVs) null);
    else
      this.context.d(feed, item.E(), (LxN) writer, (LVs) null, (LVs) null);
  }

  public void X(UZ feed, LOJ input, BU handler, LOJ output) => this.r((string) null, feed, input, handler, output);

  public void r(string operation, UZ feed, LOJ input, BU handler, LOJ output)
  {
    LOE inItem = (LOE) null;
    LOE outItem = (LOE) null;
    if (operation == null && feed == null)
      throw new CodedException("rsb:call", "The operation must be specified.");
    if (input == null)
      input = (LOJ) new LOE(new LVs());
    // A missing output gets a fresh empty LOE, marked with O(true) like the other output items.
    if (output == null)
    {
      output = (LOJ) new LOE(new LVs());
      ((LOE) output).O(true);
    }
    if (input is LOE)
      inItem = (LOE) input;
    else
      throw new CodedException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
    if (output is LOE)
      outItem = (LOE) output;
    else
      throw new CodedException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
    // Output items whose N() is false are refused.
    if (!outItem.N())
      throw new CodedException("rsb:call", "Input item cannot be used as an output item for another operation.");
    LVx writer = new LVx(handler);
    if (operation != null)
      this.context.V(operation, inItem.E(), (LxN) writer, outItem.E(), (LVs) null);
    else
      this.context.d(feed, inItem.E(), (LxN) writer, outItem.E(), (LVs) null);
  }

  public void HT(string name) => this.outputItem.ClearAttrs(name);

  public LOJ HH()
  {
    LVs attributes = new LVs();
    LOE item = new LOE(attributes);
    item.O(true);
    LOJ result = (LOJ) item;
    return result;
  }

  public LOW A() => this.context;

  public LOJ[] py(string operation, LOJ input, LOJ output)
  {
    LfJ call = new LfJ(this.context, (string) this.context.K.c(), operation);
    return this.RunCall(call, input, output);
  }

  public string HS(string name)
  {
    string attr = this.inputItem.GetAttr(name);
    return attr;
  }

  public string vH(string name, int index)
  {
    string attr = this.inputItem.GetAttr(name, index);
    return attr;
  }

  public int Hj(string name)
  {
    int attrCount = this.inputItem.GetAttrCount(name);
    return attrCount;
  }

  public LOJ Hv()
  {
    LOJ item = (LOJ) this.inputItem;
    return item;
  }

  public LOJ Hm()
  {
    LOJ item = (LOJ) this.resultItem;
    return item;
  }

  public LOJ HI()
  {
    LOJ item = (LOJ) this.outputItem;
    return item;
  }

  /// <summary>
  /// Null text stays null and is not passed to LDC.U.
  /// </summary>
  public string HB(string text)
  {
    return text == null ? (string) null : LDC.U(this.context, text);
  }

  public void Hn()
  {
    try
    {
      LVs attributes = this.outputItem.E();
      // When context.I.h is set, the writer gets the LVs.F(attributes, true) result instead of the
      // item's own attributes.
      if (this.context.I.h)
      {
        LVs copy = LVs.F(attributes, true);
        attributes = copy;
      }
      this.output.Kz(this.context, attributes);
    }
    finally
    {
      // Every output attribute ("*") is cleared even when the writer throws, so the next record
      // starts empty.
      this.HT("*");
    }
  }

  /// <summary>
  /// Sets rss:title and rss:description, then emits the record at once.
  /// </summary>
  public void va(string title, string description)
  {
    this.outputItem.SetAttr("rss:title", title);
    this.outputItem.SetAttr("rss:description", description);
    this.Hn();
  }

  public void vn(string name, string value) => this.outputItem.SetAttr(name, value);

  public void pD(string name, string value, int index) => this.outputItem.SetAttr(name, value, index);

  public object Hr(string name)
  {
    object value = this.context.E(name);
    return value;
  }

  public LOJ[] vf(UZ feed, LOJ input)
  {
    LfJ call = new LfJ(this.context, (string) this.context.K.c(), feed);
    return this.RunCall(call, input, (LOJ) null);
  }

  public LOJ[] py(UZ feed, LOJ input, LOJ output)
  {
    LfJ call = new LfJ(this.context, (string) this.context.K.c(), feed);
    return this.RunCall(call, input, output);
  }

  private LOJ[] RunCall(LfJ call, LOJ input, LOJ output)
  {
    LOJ[] results = new LOJ[0];
    call.B = LfJ.J;
    try
    {
      // context.VO here and context.ll in the finally run only when input is non-null, so they
      // always come as a pair, even when the call throws.
      if (input != null)
      {
        call.biy = true;
        this.context.VO(((LOE) input).E());
      }
      else
        call.biy = false;
      if (output == null)
      {
        call.R(this.context);
      }
      else
      {
        call.U(this.context, ((LOE) output).E());
      }
      LGY items = call.E();
      // The first item is the call's own result: it fills resultItem only when no output was
      // given, and the rest are returned; e.g. 3 items give an array of 2, while one item or none
      // gives an empty array.
      if (items != null && items.R() > 1)
      {
        if (output == null)
          this.resultItem.CopyFrom(new LOE((LVs) items.i(0)));
        results = new LOJ[items.R() - 1];
        for (int index = 1; index < items.R(); ++index)
          results[index - 1] = new LOE((LVs) items.c(index));
      }
    }
    finally
    {
      if (input != null)
        this.context.ll();
    }
    return results;
  }
}
