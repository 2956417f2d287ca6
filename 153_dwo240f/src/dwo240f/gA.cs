/*
 * Keeps a shared instance, created when the type first initializes, in a static field.
 */
using System.Resources;
using dwo240f;

namespace dwo240f
{
	internal sealed partial class gA : gJ
	{
		public gA ()
		{
		}

		public static gA ge = new gA ();
		
	}

}
