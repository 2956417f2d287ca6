/*
 * Handles an rsb:catch child: CallOperation.HandleError gives it an error through SetError and
 * then calls Execute, which compares the error's V() value with the code pattern through
 * ValueUtils.ig and, on a match, fills an error bag with the details and runs the element's
 * children.
 */
namespace App.Buffering
{
  internal sealed class CatchHandler : ElementHandler
  {
    private bool Caught;
    private Expression CodeExpression;
    private string CodePattern;
    private DataBag ErrorData;
    private RemotingException Error;
    private ElementNode Element;
    private string ErrorName = null;

    public CatchHandler(ElementNode element)
    {
      this.Element = element;
      this.Caught = false;
      ElementCheck.C(this.Element.T());
      KeyEnumerator attributes;
      AttributeNode attribute;
      string name, value;
      // The parent element must be call, try, render or script; any other parent throws when the
      // handler is built.
      bool allowed = this.Element.T().C().Equals("call") || this.Element.T().C().Equals("try") || this.Element.T().C().Equals("render") || this.Element.T().C().Equals("script");
      if (!allowed)
      {
        throw new RsbException("rsb:catch", "rsb:catch is not allowed as a child of " + this.Element.T().I() + ".", this.Element);
      }
      // The code pattern defaults to *, and code is the only attribute accepted.
      this.CodeExpression = new Expression("*", this.Element);
      attributes = this.Element.cfe.e();
      while (attributes.cH())
      {
        attribute = (AttributeNode)attributes.cm();
        name = attribute.cB();
        value = attribute.cZ();
        if (name.Equals("code"))
        {
          this.CodeExpression = new Expression(value, this.Element);
        }
        else
        {
          throw new RsbException("rsb:catch", "Unknown attribute " + name + ".", this.Element);
        }
      }
    }

    public bool IsCaught()
    {
      return this.Caught;
    }

    public void Execute(RequestContext context)
    {
      context.N();
      context.GM(this.Element.M);
      string message;
      DataBag current;
      ObjectList children;
      KeyEnumerator enumerator;
      ElementNode child;
      ElementHandler handler;
      if (this.Error != null)
      {
        // The pattern is evaluated on the first Execute and reused afterwards, unless
        // CodeExpression.C() is true, in which case it is evaluated on every Execute.
        if (this.CodeExpression.C() || this.CodePattern == null)
        {
          this.CodePattern = this.CodeExpression.k(context);
        }
        if (ValueUtils.ig(this.Error.V(), this.CodePattern))
        {
          this.Caught = true;
          message = this.Error.X();
          current = context.I();
          // The error item name and bag come from context.Gd and context.I once per handler and
          // are reused for later errors; _description and _message both receive the X() text.
          if (this.ErrorData == null || this.ErrorName == null)
          {
            this.ErrorName = context.Gd("_error");
            this.ErrorData = context.I(this.ErrorName);
          }
          this.ErrorData.vn("_description", message);
          this.ErrorData.vn("_message", message);
          this.ErrorData.vn("_code", this.Error.V());
          this.ErrorData.vn("_details", this.Error.C());
          this.ErrorData.JD(current);
          context.GC(this.ErrorData);
          try
          {
            children = this.Element.j();
            enumerator = children.e();
            while (enumerator.cH())
            {
              child = (ElementNode)enumerator.cm();
              handler = (ElementHandler)child.cfl;
              if (handler != null)
              {
                handler.Execute(context);
              }
            }
          }
          finally
          {
            // Runs even when a child throws: context.jN follows the GC above, and ErrorData gets
            // JA(null) and JO before the bag is reused.
            context.jN();
            this.ErrorData.JA(null);
            this.ErrorData.JO();
          }
        }
      }
    }

    public void SetError(RemotingException error)
    {
      // Clears Caught so IsCaught reflects only the current error; Caught becomes true again only
      // when Execute finds a match.
      this.Caught = false;
      this.Error = error;
    }
  }
}
