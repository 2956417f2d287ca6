/*
 * Changes the attendee list of one calendar item by reading the current list, adding or editing
 * entries, and sending the whole list back. Wf checks the item id, email address and invitation
 * option, fills R, and calls LoadAttendees. LoadAttendees sends R through an AvW operation and
 * turns the reply's Mailbox nodes into Attendee objects. Depending on the statement type, Wf then
 * appends one attendee or edits the matching ones, writes every attendee to R and sends the update
 * through query.IH. Nf reports one affected row.
 */
using System;
using ceo;
using cs;

namespace belmelia
{
	internal class AUW : AUI, Yl, zY
	{
		private QQU query;
		private string itemId;
		private HBv<AUW.Attendee> attendees = new HBv<AUW.Attendee>();

		/// <summary>
		/// Keeps the email the attendee was loaded with, so matching still works after SetEmail
		/// changes the current email.
		/// </summary>
		private sealed class Attendee
		{
			private string name;
			private string email;
			private string originalEmail;

			public Attendee(string attendeeName, string attendeeEmail)
			{
				name = attendeeName;
				email = attendeeEmail;
				originalEmail = attendeeEmail;
			}

			public void SetName(string value)
			{
				name = value;
			}

			public void SetEmail(string value)
			{
				email = value;
			}

			public string GetName()
			{
				string result = name;
				return result;
			}

			public string GetEmail()
			{
				string result = email;
				return result;
			}

			public string GetOriginalEmail()
			{
				string result = originalEmail;
				return result;
			}
		}

		public string WI()
		{
			string result = null;
			return result;
		}

		public void Wf(QQU request)
		{
			query = request;
			L(query, true);
			K.i(new QTT(), eax.s().Pg());
			K.o();
			// Only vUl.aym statements apply their criteria to K before the item id and email are
			// read.
			bool skip = !(T == vUl.aym);
			if (! skip)
			{
				K.c(eax.s().PS());
			}
			// The item id comes from the statement's values when given there, otherwise from the
			// criteria.
			itemId = K.o().ContainsKey("ItemId") ? (string)K.o().w("ItemId") : (string)K.D().w("itemid");
			skip = K.o().ContainsKey("EmailAddress") || K.D().ContainsKey("emailaddress");
			if (! skip)
			{
				throw new OW("401", "The email address must be specified.");
			}
			skip = !rH.Le(itemId);
			if (! skip)
			{
				throw new OW("401", "ItemId must be specified.");
			}
			string invitations = (string)K.o().w("SendMeetingInvitations");
			skip = rH.Le(invitations);
			if (! skip)
			{
				invitations = invitations.ToLower();
				// The value is lower-cased first, so the check ignores case. "SendToNone" passes,
				// while any other value not skipped by rH.Le throws.
				skip = invitations.Equals("sendtonone") || invitations.Equals("sendonlytoall") || invitations.Equals("sendtoallandsavecopy") || invitations.Equals("sendonlytochanged");
				if (! skip)
				{
					throw new OW("ExchangeError", "SendMeetingInvitations must be one of 'SendToNone', 'SendOnlyToAll', 'SendToAllAndSaveCopy', 'SendOnlyToChanged'.");
				}
			}
			QdM parameters = query.mU();
			parameters.gx("query:table", eay);
			parameters.gx("connectionobject", eaw.aI("connectionobject"));
			// These entries must be in R before LoadAttendees runs, because it copies R into the
			// request parameters and sends it to read the current attendees.
			R.gx("url", query.OO("server"));
			R.gx("foldername", eay.ToLower());
			R.gx("itemid", itemId);
			R.gx("isAttendeesTable", "true");
			attendees = LoadAttendees();
			// A vUl.ayp statement appends a new attendee. Any other type edits existing attendees.
			skip = !(T == vUl.ayp);
			if (! skip)
			{
				attendees.Add(new AUW.Attendee((string)K.o().w("Name"), (string)K.o().w("EmailAddress")));
			}
			else
			{
				bool found = false;
				string newEmail = "";
				HpO<HYY> columns = eax.s().Pg().M();
				try
				{
					for (;;)
					{
						bool done = !columns.MoveNext();
						if (!done)
						{
							HYY column = columns.Current;
							done = !rH.Dm(column.c(), "emailaddress");
							if (! done)
							{
								// If several selected columns are named emailaddress, the last
								// one's value wins.
								newEmail = column.PQ().PE().F().ToString();
								continue;
							}
							continue;
						}
						break;
					}
				}
				finally
				{
					bool hasColumns = columns != null;
					if (hasColumns)
					{
						((IDisposable)columns).Dispose();
					}
				}
				QOp<AUW.Attendee> existing = attendees.r();
				try
				{
					for (;;)
					{
						bool done = !existing.MoveNext();
						if (!done)
						{
							AUW.Attendee attendee = existing.Current;
							string email = (string)K.D().w("emailaddress");
							// Matching uses the originally loaded email, and the loop does not
							// stop at the first match, so every attendee with that email is
							// updated. A name or email for which rH.Le holds leaves the old value.
							done = !rH.Dm(email, attendee.GetOriginalEmail());
							if (! done)
							{
								found = true;
								string name = (string)K.o().w("Name");
								done = rH.Le(name);
								if (! done)
								{
									attendee.SetName(name);
								}
								done = rH.Le(newEmail);
								if (! done)
								{
									attendee.SetEmail(newEmail);
								}
							}
							continue;
						}
						break;
					}
				}
				finally
				{
					bool hasAttendees = existing != null;
					if (hasAttendees)
					{
						((IDisposable)existing).Dispose();
					}
				}
				// Throws 404 when no loaded attendee had the email address given in the criteria.
				skip = found;
				if (! skip)
				{
					throw new OW("404", "The attendee with the specified email, does not exist.");
				}
			}
			// The full list, including unchanged attendees, is written with positional indexes
			// from 0 to count-1.
			R.gx("totalattendees", attendees.SW().ToString() ?? "");
			int index;
			for (index = 0; index < attendees.SW(); index++)
			{
				R.aT("name", attendees.gm(index).GetName(), index);
				R.aT("emailaddress", attendees.gm(index).GetEmail(), index);
			}
			u();
			query.IH(new Avx(), R, this);
		}

		public void Nf(QdM response)
		{
			// One row is reported whatever the response holds.
			query.gC("@affectedrows", "1");
			query.mW();
		}

		private HBv<AUW.Attendee> LoadAttendees()
		{
			// Any table that rH.Dm does not match to Calendar_RequiredAttendees reads the optional
			// attendees.
			string attendeeType = rH.Dm(eay, "Calendar_RequiredAttendees") ? "RequiredAttendees" : "OptionalAttendees";
			HBv<AUW.Attendee> result = new HBv<AUW.Attendee>();
			QdM parameters = query.mU();
			rH.sr(R, parameters, false);
			QdM[] responses = query.gI(new AvW(), R);
			// Only the "response" value of the first response is parsed.
			string response = responses[0].BI("response");
			IH parser = new IH(query);
			parser.D(new QOF(), "/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage/Items/CalendarItem/" + attendeeType + "/Attendee/Mailbox", true);
			parser.i(response, "/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage/Items/CalendarItem/" + attendeeType + "/Attendee/Mailbox");
			// Results are taken from the parser before q is called.
			HBv<QdM> mailboxes = parser.u();
			parser.q();
			QOp<QdM> enumerator = mailboxes.r();
			try
			{
				for (;;)
				{
					bool done = !enumerator.MoveNext();
					if (done)
					{
						break;
					}
					QdM mailbox = enumerator.Current;
					result.Add(new AUW.Attendee(mailbox.BI("name"), mailbox.BI("emailaddress")));
				}
			}
			finally
			{
				bool hasEnumerator = enumerator != null;
				if (hasEnumerator)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}
	}

}
