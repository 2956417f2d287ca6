/*
 * X509Name subclass that adds nothing and gives the responder's name its own type.
 */
namespace QueryRewriting
{
	internal sealed class ResponderX509Name : X509Name
	{
		public ResponderX509Name()
			: base()
		{
		}
	}
}
