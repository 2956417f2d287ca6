/*
 * Stream writer that sets standard 1 when it is constructed.
 */
namespace ConnectionProperties
{
	sealed internal class InterchangeWriter : EdiStreamWriter
	{
		//CLASS_CONSTRUCTOR
		public InterchangeWriter(object component, object settings) : base(component, settings)
		{
			this.SetStandard(1);
		}
	}
}
