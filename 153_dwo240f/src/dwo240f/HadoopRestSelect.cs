/*
 * Declares HadoopRestSelect as a JXD subclass that adds only a parameterless constructor.
 */
using dwo240f;

namespace dwo240f
{
internal class HadoopRestSelect : JXD
{
	/* Construction */
	public HadoopRestSelect() : base ()
	{
	}
}
}
