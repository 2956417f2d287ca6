/*
 * Two thin subclasses of ShapeBase whose constructors just forward their arguments to ShapeBase's
 * constructors.
 */
namespace App.Records
{
	internal class Shape : ShapeBase {
		public Shape(int code, string text) : base(code, text) {}
	}

	internal class DefaultShape : ShapeBase
	{
		/// <summary>
		/// Passes zero to the one-argument base constructor.
		/// </summary>
		public DefaultShape() : base(0) {}

		public DefaultShape(int code, string text) : base(code, text) {}

		public DefaultShape(string text) : base(text) {}
	}
}
