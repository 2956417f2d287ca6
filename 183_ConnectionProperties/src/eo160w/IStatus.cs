/*
 * Contract that sets a status string and returns an IStatus, and sets an error with an integer
 * fatal flag that yields a dZw.
 */
namespace eo160w
{
	internal interface IStatus
	{
		IStatus SetStatus(string status);

		dZw SetError(string exception, int isFatal);
	}
}
