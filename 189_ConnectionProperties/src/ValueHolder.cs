/*
 * A holder that keeps its constructor value so that ApplyValue can set it back, and copies carry
 * both that initial value and the current value.
 */
namespace ConnectionProperties
{
	// value holder that can restore its initial value
	internal class ValueHolder: UHU {

		public ValueHolder( object initialValue ) : base( initialValue ) { this.initialValue = initialValue; }

		protected override UHU CreateCopy() {
			ValueHolder copy = new ValueHolder( initialValue );
			copy.SetValue( Value() );
			UHU result = copy;
			return result;
		}


		protected override void ApplyValue() { SetValue( initialValue ); }

		private object initialValue;
	}
}
