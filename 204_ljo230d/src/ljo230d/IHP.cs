/*
 * Once U(true) has been called, criteria whose g() is CEF.X or CEF.t become the skipcriteria
 * marker. Otherwise the base tt decides.
 */
using System.Data.CData;
using System.Data.CData.CSCore;

namespace ljo230d {
    class IHP : IDv {
	protected internal override string tt(Ctu criteria, IDv.Pn before, IDv.Pn after)
	{
		string result;
		if (this.skipCriteria && (criteria.g() == CEF.X || criteria.g() == CEF.t))
		{
			result = "skipcriteria";
		}
		else
		{
			result = base.tt(criteria, before, after);
		}
		return result;
	}
	public void U(bool value)
	{
		this.skipCriteria = value;
	}
	private bool skipCriteria = false;
    }
}
