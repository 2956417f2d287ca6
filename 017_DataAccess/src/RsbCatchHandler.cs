using System;

namespace DataAccess {
/// This class defines the "rsb:catch" RSB Standard Element tag. 
internal sealed class RsbCatchHandler : Directive
{
  private EvalContext element;
  private bool caught;
  private SMS codeExpression;
  private string code;
  private string errorName = null;

  //variables that need to be an out...for recursive rsb:call..
  private AttributeItem errorNode;
  private ConversionException error;

  /// <summary>
  /// A catch handler may only sit inside call, try, render or script. Its only attribute is "code",
  /// which defaults to "*".
  /// </summary>
  public RsbCatchHandler(EvalContext c)
  {
    this.element = c;
    this.caught = false;
    NamespaceRegistry.L(element.r());
    if (!element.r().e().Equals("call") && !element.r().e().Equals("try") && !element.r().e().Equals("render") && !element.r().e().Equals("script"))
      throw new ScriptException("rsb:catch", "rsb:catch is not allowed as a child of " + element.r().m() + ".", element);

    //assignments
    codeExpression = new SMS("*", element);
    KeyEnumerator g = element.d.h();	
    while (g.vO())
    {
	    NameValuePair h = (NameValuePair)g.vn();
    	string k = h.T();
    	string l = h.U();
      if (k.Equals("code"))
         codeExpression = new SMS(l,element);
      else
        throw new ScriptException("rsb:catch", "Unknown attribute " + k + ".", element);
    }
  }

  public bool IsCaught() {
    return this.caught;
  }

  public void Execute(ScriptContext c) {
    //get the context..
    c.I();
    c.il(this.element.bwb);

    // Catch sets the error before each run, so with no error the handler does nothing.
    if(this.error == null)//incase of no error there won't be exceptions posted.
      return;

    //incorporeate the dynamic name resolution.
    if(codeExpression.IsDynamic() || code == null)
      code = codeExpression.Evaluate(c);

    // When the error code does not match, caught stays false and the caller tries the next
    // handler.
    if(!PathHelper.QV(this.error.T(), code))
      return;

    // The error counts as caught before the children run, so it stays caught even if a child
    // throws.
    this.caught = true;
    //incoporeate the caught errors into the feeds.
    string k = error.f();
    AttributeItem q = c.jq();

    //variables..
    ResultCollection h;
    KeyEnumerator ta;
    EvalContext d;
    Directive z;
    //_error..
    if(errorNode == null || errorName == null){
      errorName = c.im("_error");
      this.errorNode = c.W(errorName);
    }
    // The description and the message both take the same text from error.f().
    this.errorNode.kO("_description",k);
    this.errorNode.kO("_message",k);
    this.errorNode.kO("_code",this.error.T());
    this.errorNode.kO("_details",error.s());
    //create the feed..
    
    this.errorNode.vz(q);
    c.ie(this.errorNode);

    //place _error param into the template.
    try {
      //just process the children..
        //at the end of the loop result will be sent to the template....
    	h = element.V();
    	ta = h.h();
    	while(ta.vO()){
    		d = (EvalContext) ta.vn();
			  z = (Directive)  d.bwe;
    		if (z != null)
    			z.Execute(c);
    	}
    } finally {
      // The pop and clear run even if a child throws, so _error values never reach the next
      // handler or row.
      c.jO();//_error..RESULTS IN THE DATA SET..used by the template..
      this.errorNode.CG(null);//remove old results..
      this.errorNode.vX();
    }
  }

  public void Catch(ConversionException c) {
    // Resetting the flag here keeps an earlier catch from making a new error look handled.
    this.caught = false;//reset whatsoever..
    this.error = c;
  }
}
}
