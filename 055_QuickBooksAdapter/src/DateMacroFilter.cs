/*
 * Wraps a DateMacroType in a TagElement whose tag name the caller supplies, and writes the macro's
 * name as the body.
 */
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
namespace QuickBooksAdapter;

internal sealed class DateMacroFilter : TagElement
{
	internal DateMacroType DateMacro;

	public DateMacroFilter(DateMacroType dateMacro, string tagName)
		: base(tagName)
	{
		DateMacro = dateMacro;
	}

	public void SetDateMacro(DateMacroType dateMacro)
	{
		DateMacro = dateMacro;
	}

	public DateMacroType GetDateMacro()
	{
		DateMacroType result = DateMacro;
		return result;
	}

	/// <summary>
	/// A null DateMacro throws here, as GetName is called on it.
	/// </summary>
	protected override void WriteBody(QbXmlBuffer writer)
	{
		writer.wX(GetDateMacro().GetName());
	}
}
