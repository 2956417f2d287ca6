/*
 * Adds nothing of its own; every behavior comes from UpdateStatusOperation.
 */
namespace TwitterConnector
{
    class SimpleStatusUpdateOperation : UpdateStatusOperation
    {
    }
}
