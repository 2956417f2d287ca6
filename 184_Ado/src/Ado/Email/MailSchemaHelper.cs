/*
 * Declares an internal class that has no members.
 */
namespace Ado.Email {
	internal class MailSchemaHelper {
	}

}
