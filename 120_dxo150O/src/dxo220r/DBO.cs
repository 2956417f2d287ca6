/*
 * Exception type carrying only a message, with an empty first argument passed to BL.
 */
namespace dxo220r
{
    class DBO : BL
    {

	  public DBO(string message) : base("", message)
	  {

	  }

    }
}
