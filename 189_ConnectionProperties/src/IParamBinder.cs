namespace ConnectionProperties
{
	interface IParamBinder
	{
		void Bind(EncoderPropId[] ids, object[] values);
    }
}
