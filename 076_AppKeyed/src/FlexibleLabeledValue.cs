/*
 * Offers three ways to construct a LabeledValueBase, each delegating straight to a base
 * constructor.
 */
namespace App.Keyed
{
internal class FlexibleLabeledValue : LabeledValueBase
{
	/// <summary>
	/// Supplies 0 as the only base argument.
	/// </summary>
	public FlexibleLabeledValue() : base(0){
	}
	
	public FlexibleLabeledValue(int
	value, string
	label) : base(value, label){
	}
	
	public FlexibleLabeledValue(string
	label) : base(label){
	}
}
}
