/*
 * Maps a call's name to the formula executor that handles it, covering mode, table type and column
 * or procedure-parameter metadata such as precision, scale, length and character set, and hands
 * any other name to the base FormulaFactory. Also defines event arguments that pair a numeric id
 * with a message text.
 */
namespace QueryRewriting {
	#region Using directives

using System;

	#endregion

	#region Function

internal sealed class FormulaSelector : FormulaFactory
{
	#region Methods
	protected internal override IQueryExecutor SelectFormula(AliasedColumn call)
			{
				string name = ((Expression2) call).F();
				IQueryExecutor formula;
				// Names are tested in a fixed order with StringUtil2.uQ, and the first match wins,
				// so each name picks at most one formula.
				if (StringUtil2.uQ(name, "MODEFORMULA"))
				{
					formula = new ModeFormula();
				}
				else if (StringUtil2.uQ(name, "TABLETYPEFORMULA"))
				{
					formula = new TableTypeFormula();
				}
				else if (StringUtil2.uQ(name, "METADATACOLUMNNUMERICPRECISION"))
				{
					formula = new NumericPrecisionFormula();
				}
				else if (StringUtil2.uQ(name, "METADATACOLUMNNUMERICSCALE"))
				{
					formula = new NumericScaleFormula();
				}
				else if (StringUtil2.uQ(name, "METADATACOLUMNDATETIMEPRECISION"))
				{
					formula = new DateTimePrecisionFormula();
				}
				else if (StringUtil2.uQ(name, "METADATAPROCEDUREPARAMETERNUMERICPRECISION"))
				{
					formula = new ProcedureNumericPrecisionFormula();
				}
				else if (StringUtil2.uQ(name, "METADATAPROCEDUREPARAMETERNUMERICSCALE"))
				{
					formula = new ProcedureNumericScaleFormula();
				}
				else if (StringUtil2.uQ(name, "METADATAPROCEDUREPARAMETERDATETIMEPRECISION"))
				{
					formula = new ProcedureDateTimePrecisionFormula();
				}
				else if (StringUtil2.uQ(name, "METADATACHARACTERMAXIMUMLENGTH"))
				{
					formula = new CharacterMaximumLengthFormula();
				}
				else if (StringUtil2.uQ(name, "METADATACHARACTERSETNAME"))
				{
					formula = new CharacterSetNameFormula();
				}
				else
				{
					// Names that match none of the tests above are resolved by the base
					// FormulaFactory.
					formula = base.SelectFormula(call);
				}
				return formula;
			}
	#endregion

	#region Constructors
	public FormulaSelector()
		: base() {}
	#endregion
}
	#endregion

	#region Class
/// <summary>
/// Holds a message with a numeric id; both fields are set only by the constructor, and the class
/// exposes neither.
/// </summary>
public class MessageEventArgs : EventArgs {
		
#region Field
    private int id;

    private string message;

#endregion

		
#region Constructor
    public MessageEventArgs(int id, string message)
		: 	base() {
        this.id = id;
        this.message = message;
    }

#endregion

}
	#endregion
	
}
