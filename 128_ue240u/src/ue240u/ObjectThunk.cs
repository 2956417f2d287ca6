/*
 * Holds an object value; each xQc call wraps this in a new kjI.
 */
namespace ue240u {
	internal sealed class ObjectThunk : ogb {
		public ObjectThunk (object value) : base (null, value) {
		}
		protected internal override ouN xQc ()
		{
			ouN result = new kjI (false, (ogb)this);
			return result;
		}
	}
}
