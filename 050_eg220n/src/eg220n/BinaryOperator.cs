namespace eg220n
{
	/// <summary>
	/// Operator for binary expressions.
	/// </summary>
	internal enum BinaryOperator
	{
		/// <summary>
		/// Concatenation operator.
		/// </summary>
		CONCAT = 0,

		/// <summary>
		/// Sum operator.
		/// </summary>
		SUM, /// <summary>
		/// Subtraction operator.
		/// </summary>
		SUBTRACT, /// <summary>
		/// Multiplication operator.
		/// </summary>
		MULTIPLY, /// <summary>
		/// Division operator.
		/// </summary>
		DIVIDE, /// <summary>
		/// Modulo operator.
		/// </summary>
		MODULO, /// <summary>
		/// Bitwise AND operator.
		/// </summary>
		BITWISE_AND
	}

}
