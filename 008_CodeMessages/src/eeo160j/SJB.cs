/*
 * Single-method contract passing an SuF item together with an Skw context.
 */
namespace eeo160j
{
	internal interface SJB
	{
		void jD(SuF item, Skw context);
	}
}
