/*
 * Defines two exception types derived from uFa; each constructor passes its arguments straight to
 * a uFa constructor, and the parameterless one passes 0.
 */
namespace dds220R {
	internal class DynamoDBArgumentException : uFa {
		public DynamoDBArgumentException(int a, string b) : base(a, b) { }
	}

	internal class DynamoDBException : uFa {
		public DynamoDBException() : base(0) { }
		public DynamoDBException(int a, string b) : base(a, b) { }
		public DynamoDBException(string a) : base(a) { }
	}
}
