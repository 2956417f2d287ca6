using System.Web;
namespace dlo150p {
  // break operator

  sealed class Cok : Cot {
    public
    Cok(Cxe bxq)
    // throws CodedException
    {
      element = bxq;
      if (bxq.cpf != null && bxq.cpf.t() > 0)
	{
	  // break should not have any attributes.
	  throw new Cad("rsb:break", "rsb:break should not have any attributes.", element);
	}
    }
    
    public
    void jO(ChJ context)
    // throws CodedException
    {
      context.D();
      
      context.@is(element.B);
      throw new Cax(element);
    }
    
    Cxe element;
  }
} // namespace dlo150p
