/*
 * Generic sink that takes a batch number and a ValueList of items.
 */
namespace QueryRewriting {
	internal interface ICollector<T>
	{
		void Collect(int batch, ValueList<T> items);
	}
}
