/*
 * Declares a provider type that adds no members; each constructor only forwards to its base.
 */
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Data.Odbc;

namespace dpp150W
{
	internal class DynamicsGPProvider : bjr
	{
		/// <summary>
		/// The parameterless form passes zero to the base constructor.
		/// </summary>
		public DynamicsGPProvider() : base(0)
		{

		}

		public DynamicsGPProvider(int id, string name) : base(id, name)
		{
		}

		public DynamicsGPProvider(string name) : base(name)
		{
		}
		
	}
}
