/*
 * Gives script code access to the current execution: the feed, input and output records of an
 * ExecutionContext wrapped as EntityWrapper items, plus its response writer. The Call and Invoke
 * methods start another operation, named by a string or given as an IAction, through context.m or
 * context.H. They can pass an input item, a callback adapter and an output item. The Run methods
 * go through an OperationCall instead and return the extra records it yields. PublishFeed sends
 * the feed record to the writer and resets the feed scope.
 */
namespace ODataConnector {
  internal sealed class ScriptCaller : ActionContext {
    private IResponseWriter writer=null;
    private ExecutionContext context=null;
    private EntityWrapper input=null;
    private EntityWrapper output=null;
    private EntityWrapper feed=null;
    /// <summary>
    /// Each record is wrapped only when present, so feed, input or output can stay null. Feed and
    /// output get G(true); input does not.
    /// </summary>
    public ScriptCaller(ExecutionContext context) {
      this.context=context;
      DataRecord record=context.V();
      if (record!=null) {
        this.feed=new EntityWrapper(record);
        this.feed.G(true);
      }
      record=context.Y();
      if (record!=null) {
        this.input=new EntityWrapper(record);
      }
      record=context.S();
      if (record!=null) {
        this.output=new EntityWrapper(record);
        this.output.G(true);
      }
      this.writer=context.N();
    }
    /// <summary>
    /// Feed and output must be non-null, because G(true) is called on both here.
    /// </summary>
    public ScriptCaller(ExecutionContext context, EntityWrapper input, EntityWrapper feed, EntityWrapper output, IResponseWriter writer) {
      this.context=context;
      this.feed=feed;
      this.feed.G(true);
      this.input=input;
      this.output=output;
      this.output.G(true);
      this.writer=writer;
    }
    public void CallOperation(string operation) {
      if (operation==null) {
        throw new ScriptException("rsb:call","The operation must be specified.");
      }
      context.m(operation,(DataRecord)null,(IResponseWriter)null,(DataRecord)null,(DataRecord)null);
    }
    public void CallQualified(IAction action) {
      if (action==null) {
        throw new ScriptException("rsb:call","The operation must be specified.");
      }
      context.H(action,null,null,null,null);
    }
    public void CallQualifiedWithInput(IAction action, ConnectionInfo item) {
      InvokeOperation(null,action,item);
    }
    /// <summary>
    /// One of operation or action is required, and the name wins when both are given. A null item
    /// becomes an empty record, and any ConnectionInfo that is not an EntityWrapper is rejected
    /// before the call starts.
    /// </summary>
    public void InvokeOperation(string operation, IAction action, ConnectionInfo item) {
      EntityWrapper wrapper=null;
      if (operation==null && action==null) {
        throw new ScriptException("rsb:call","The operation must be specified.");
      }
      if (item==null) {
        item=new EntityWrapper(new DataRecord());
      }
      if (item is EntityWrapper) {
        wrapper=(EntityWrapper)item;
      }
      else  {
        throw new ScriptException("rsb:call","The input item used with the call is not a valid MelmeTro item.");
      }
      if (!(operation==null)) {
        context.m(operation,wrapper.t(),(IResponseWriter)null,(DataRecord)null,(DataRecord)null);
      }
      else {
        context.H(action,wrapper.t(),null,null,null);
      }
    }
    public void CallQualifiedWithCallback(IAction action, ConnectionInfo item, IConfigurable target) {
      this.InvokeOperationWithCallback(null,action,item,target);
    }
    /// <summary>
    /// Makes the same checks as InvokeOperation. target is wrapped in a CallbackAdapter and passed
    /// as the writer for the called operation.
    /// </summary>
    public void InvokeOperationWithCallback(string operation, IAction action, ConnectionInfo item, IConfigurable target) {
      EntityWrapper wrapper=null;
      CallbackAdapter callback=null;
      if (operation==null && action==null) {
        throw new ScriptException("rsb:call","The operation must be specified.");
      }
      if (item==null) {
        item=new EntityWrapper(new DataRecord());
      }
      if (item is EntityWrapper) {
        wrapper=(EntityWrapper)item;
      }
      else  {
        throw new ScriptException("rsb:call","The input item used with the call is not a valid MelmeTro item.");
      }
      callback=new CallbackAdapter(target);
      if (!(operation==null)) {
        context.m(operation,wrapper.t(),callback,(DataRecord)null,(DataRecord)null);
      }
      else {
        context.H(action,wrapper.t(),callback,null,null);
      }
    }
    public void CallQualifiedWithOutput(IAction action, ConnectionInfo item, IConfigurable target, ConnectionInfo outputItem) {
      this.InvokeOperationWithOutput(null,action,item,target,outputItem);
    }
    public void InvokeOperationWithOutput(string operation, IAction action, ConnectionInfo item, IConfigurable target, ConnectionInfo outputItem) {
      EntityWrapper inputWrapper=null;
      EntityWrapper outputWrapper=null;
      CallbackAdapter callback=null;
      if (operation==null && action==null) {
        throw new ScriptException("rsb:call","The operation must be specified.");
      }
      if (item==null) {
        item=new EntityWrapper(new DataRecord());
      }
      // A missing output item becomes a fresh empty wrapper with G(true), like those from
      // CreateEmptyItem.
      if (outputItem==null) {
        outputItem=new EntityWrapper(new DataRecord());
        ((EntityWrapper)(outputItem)).G(true);
      }
      if (item is EntityWrapper) {
        inputWrapper=(EntityWrapper)item;
      }
      else  {
        throw new ScriptException("rsb:call","The input item used with the call is not a valid MelmeTro item.");
      }
      if (outputItem is EntityWrapper) {
        outputWrapper=(EntityWrapper)outputItem;
      }
      else  {
        throw new ScriptException("rsb:call","The input item used with the call is not a valid MelmeTro item.");
      }
      // Output items whose l() is false are refused before any call is made.
      if (!(outputWrapper.l())) {
        throw new ScriptException("rsb:call","Input item cannot be used as an output item for another operation.");
      }
      callback=new CallbackAdapter(target);
      if (!(operation==null)) {
        context.m(operation,inputWrapper.t(),callback,outputWrapper.t(),(DataRecord)null);
      }
      else {
        context.H(action,inputWrapper.t(),callback,outputWrapper.t(),null);
      }
    }
    /// <summary>
    /// Requires feed to be set; the first constructor leaves it null when the context has no feed
    /// record.
    /// </summary>
    public void SetFeedScope(string scope) {
      this.feed.gb(scope);
    }
    public ConnectionInfo CreateEmptyItem() {
      DataRecord record=new DataRecord();
      EntityWrapper wrapper=new EntityWrapper(record);
      wrapper.G(true);
      ConnectionInfo item=wrapper;
      return item;
    }
    public ExecutionContext GetContext() {
      ExecutionContext current=this.context;
      return current;
    }
    /// <summary>
    /// The OperationCall is built from the string of context.bqr.q() and the operation name;
    /// RunCall does the rest.
    /// </summary>
    public ConnectionInfo[] RunOperation(string operation, ConnectionInfo item, ConnectionInfo outputItem) {
      OperationCall call=new OperationCall(this.context,(string)(this.context.bqr.q()),operation);
      ConnectionInfo[] results=RunCall(call,item,outputItem);
      return results;
    }
    public string GetItemText(string name) {
      string value=this.input.WZ(name);
      return value;
    }
    public string GetItemTextAt(string name, int index) {
      string value=this.input.kW(name,index);
      return value;
    }
    public int CountItemValues(string name) {
      int count=this.input.gx(name);
      return count;
    }
    public ConnectionInfo GetInputItem() {
      ConnectionInfo item=this.input;
      return item;
    }
    public ConnectionInfo GetOutputItem() {
      ConnectionInfo item=this.output;
      return item;
    }
    public ConnectionInfo GetFeedItem() {
      ConnectionInfo item=this.feed;
      return item;
    }
    /// <summary>
    /// Null passes straight through as null without calling TextHelper.d.
    /// </summary>
    public string ResolveExpression(string expression) {
      if (expression==null) {
        return null;
      }
      string value=TextHelper.d(this.context,expression);
      return value;
    }
    /// <summary>
    /// When bqh.n is set, the record from DataRecord.C(record,true) is written instead of the live
    /// feed record. The finally block resets the scope to "*" even if the writer throws, so a scope
    /// set for one publish is not kept for the next.
    /// </summary>
    public void PublishFeed() {
      try {
        DataRecord record=this.feed.t();
        if (this.context.bqh.n) {
          DataRecord copy=DataRecord.C(record,true);
          record=copy;
        }
        this.writer.WriteItem(this.context,record);
      }
      finally {
        SetFeedScope("*");
      }
    }
    public void PublishFeedWithTitle(string title, string description) {
      this.feed.kg("rss:title",title);
      this.feed.kg("rss:description",description);
      PublishFeed();
    }
    public void SetFeedField(string name, string value) {
      this.feed.kg(name,value);
    }
    public void SetFeedFieldIndexed(string name, string value, int index) {
      this.feed.nR(name,value,index);
    }
    public object GetContextValue(string name) {
      object value=this.context.G(name);
      return value;
    }
    public ConnectionInfo[] RunQualifiedWithInput(IAction action, ConnectionInfo item) {
      OperationCall call=new OperationCall(this.context,(string)(this.context.bqr.q()),action);
      ConnectionInfo[] results=RunCall(call,item,null);
      return results;
    }
    public ConnectionInfo[] RunQualifiedOperation(IAction action, ConnectionInfo item, ConnectionInfo outputItem) {
      OperationCall call=new OperationCall(this.context,(string)(this.context.bqr.q()),action);
      ConnectionInfo[] results=RunCall(call,item,outputItem);
      return results;
    }
    /// <summary>
    /// A given input item's record goes to context.II, and only in that case context.l runs in the
    /// finally block, so the two stay paired even when the call fails. Both items must be
    /// EntityWrapper instances, or the casts throw.
    /// </summary>
    private ConnectionInfo[] RunCall(OperationCall call, ConnectionInfo item, ConnectionInfo outputItem) {
      ConnectionInfo[] results=new ConnectionInfo[0];
      call.O=OperationCall.u;
      try {
        if (!(item==null)) {
          call.bpl=true;
          this.context.II(((EntityWrapper)(item)).t());
        }
        else  {
          call.bpl=false;
        }
        if (outputItem==null) {
          call.P(this.context);
        }
        else  {
          call.d(this.context,((EntityWrapper)(outputItem)).t());
        }
        // With more than one record, the record from records.B(0) goes to output.gM when no
        // explicit output item was given, and the records from index 1 on are returned. For
        // example, 4 records give an array of 3. With zero or one record the result is empty and
        // output is left alone.
        ObjectList records=call.o();
        if (!(records==null) && records.m()>1) {
          if (outputItem==null) {
            this.output.gM(new EntityWrapper((DataRecord)records.B(0)));
          }
          results=new ConnectionInfo [records.m()-1];
          for (int index=1; index < records.m(); ++index) {
            results[index-1]=new EntityWrapper((DataRecord)records.o(index));
          }
        }
      }
      finally {
        if (item!=null) {
          this.context.l();
        }
      }
      return results;
    }
  }
}
