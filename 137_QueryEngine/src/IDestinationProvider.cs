/*
 * Sets a Destination and returns the current destination target.
 */
namespace QueryEngine {
	internal interface IDestinationProvider {
		IDestinationTarget GetTarget();
		void SetDestination(Destination destination);
	}

}
