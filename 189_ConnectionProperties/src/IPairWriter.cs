namespace ConnectionProperties
{
	interface IPairWriter
	{
		void Pair(PairContext context, BinaryExpression2 expression);
    }
}
