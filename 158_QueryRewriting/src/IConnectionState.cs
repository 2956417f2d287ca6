/*
 * Two parameterless switches, Activate and Deactivate, that return nothing.
 */
namespace QueryRewriting {
	internal interface IConnectionState
	{
		void Activate();

		void Deactivate();
	}
}
