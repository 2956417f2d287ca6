/*
 * Translator that sets component type 0 when built and again after every base ClearSettings call,
 * so clearing settings keeps that type.
 */
namespace ConnectionProperties
{
	sealed internal class ControlWriter : EdiTranslator
	{
		//CLASS_CONSTRUCTOR
		public ControlWriter(object component, object settings) : base(component, settings)
		{
			this.SetComponentType(0);
		}

		public override void ClearSettings()
		{
			base.ClearSettings();

			this.SetComponentType(0);
		}
	}
}
