/*
 * Keeps the BTA most recently given to QG in field a, and each call replaces the previous one.
 */
using AxZecdwB5SBUU7xITKJ.TmRYfNUfaSw7Z2gXjqD;
using ralriRen;
using EvdeFen.ODBC.DynamicsCRM.Remoting;
namespace ralriRen
{
	internal sealed class BSi : An
	{
		public BTA a;
		public void QG(BTA item)
		{
			this.a = item;
		}
	}
}
