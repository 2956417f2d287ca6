/*
 * Receives arrays of string-list rows.
 */
namespace QueryRewriting {
	internal interface IRowConsumer
	{
		void Consume(IStringList[] rows);
	}
}
