/*
 * Exposes one DfZ panel through DuW: fM forwards saving to UpdateData, fu returns the panel
 * itself, fT and ff pass the context and deny message, fY gives "Remoting", and fJ gives empty
 * help.
 */
using System.Windows.Forms;
using dzo150j;

namespace dzo150j
{
	internal class DuG : DuW
	{
		DfZ m_Instance;

		public DuG()
		{
			m_Instance = new DfZ();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string fJ()
		{
			string helpStr = "";
			return helpStr;
		}
		public bool fM(Dui packageInfo)
		{
			bool bln = m_Instance.UpdateData(packageInfo);
			return bln;
		}
		public System.Windows.Forms.Control fu()
		{
			Control control = m_Instance;
			return control;
		}
		public string fY()
		{
			string str = "Remoting";
			return str;
		}
		public void fT(DuD context)
		{
			m_Instance.Initialize(context);
		}
		public void ff(string msg)
		{
			m_Instance.SetDenyMsg(msg);
		}
	}
}
