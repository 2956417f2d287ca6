namespace ConnectionProperties
{
	interface IAttributeSink
	{
		int GetCount();

		void SetCount(int count);

		void AddElement(IElementNode element);

		ElementList<IElementNode> GetElements();
	}
}
