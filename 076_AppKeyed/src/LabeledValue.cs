/*
 * Subclass of LabeledValueBase whose only constructor requires both a value and a label.
 */
namespace App.Keyed
{
internal class LabeledValue : LabeledValueBase
{
	public LabeledValue(int
	value, string
	label) : base(value, label){
	}
}
}
