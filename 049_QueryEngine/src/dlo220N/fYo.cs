/*
 * Maps a table name and a statement type code to Gmail path templates under users/me. Codes 1, 4
 * and 3 match the types fNd dispatches to fNc/fYT, fYQ and fNR.
 */
using dlo220N;

namespace dlo220N
{
	internal class fYo
	{
		public static string[] W(xRo type, string table)
		{
		    string[] array = null;
			if (oLz.Tv(table, "users")) {
				if (type == (xRo)1) {
					array = new string[] { "users/me/profile" };
				}
			} else if (oLz.Tv(table, "labels")) {
				if (type == (xRo)1) {
					array = new string[] { "users/me/labels", "users/me/labels/{id}"};
				} else if (type == (xRo)4) {
					array = new string[] { "users/me/labels" };
				} else if (type == (xRo)3) {
					array = new string[] { "users/me/labels/{id}" };
				}
			} else if (oLz.Tv(table, "filters")) {
				if (type == (xRo)1) {
					array = new string[] { "users/me/settings/filters", "users/me/settings/filters/{id}"};
				} else if (type == (xRo)4) {
					// Filter inserts post to the filters collection, like the other tables.
					array = new string[] { "users/me/settings/filters"};
				} else if (type == (xRo)3) {
					array = new string[] { "users/me/settings/filters/{id}" };
				}
			} else if (oLz.Tv(table, "messages")) {
				if (type == (xRo)1) {
					array = new string[] { "users/me/messages", "users/me/messages/{id}", "users/me/threads/{threadId}" };
				} else if (type == (xRo)4) {
					array = new string[] { "users/me/messages/send" };
				} else if (type == (xRo)3) {
					array = new string[] { "users/me/messages/{id}" };
				}
			} else if (oLz.Tv(table, "threads")) {
				if (type == (xRo)1) {
					array = new string[] { "users/me/threads", "users/me/threads/{id}" };
				} else if (type == (xRo)3) {
					array = new string[] { "users/me/threads/{id}/trash" };
				}
			} else if (oLz.Tv(table, "history")) {
				if (type == (xRo)1) {
					array = new string[] { "users/me/history" };
				}
			} else if (oLz.Tv(table, "attachments")) {
				if (type == (xRo)1) {
				    array = new string[] { "users/me/messages/{messageId}", "users/me/messages/{messageId}/attachments/{id}" };
				}
			}
			// Any unlisted table, such as a label view from fYU, falls back to the messages
			// templates. So does a listed table with no entry for the type, for example users or
			// threads with type 4. Any other type returns null.
			if (array == null) {
				if (type == (xRo)1) {
					array = new string[] { "users/me/messages", "users/me/messages/{id}", "users/me/threads/{threadId}" };
				} else if (type == (xRo)4) {
					array = new string[] { "users/me/messages/send" };
				} else if (type == (xRo)3) {
					array = new string[] { "users/me/messages/{id}" };
				} else {
					array = null;
				}
			}
			return array;
		}
	}
}
