/*
 * Adds or edits an attendee of a calendar item in the required- or optional-attendee table. EY
 * validates the row values and fetches the item's current attendees through a GetItem request and
 * an XML parse. It then either appends the new attendee (kind JcI.F) or rewrites those whose
 * original email matches the criteria. The full list is sent as indexed name/emailaddress
 * parameters through service.ro with this as the callback, and SJ then reports one affected row.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Net.Security;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;

using EvdeFen.ODBCm.Core;

namespace ceo230G {
internal class lIJ : lOO, Sw, JJq {
	private dSv service; //provider service
	private string itemId = "";
	private sealed class Attendee {
		private string name;
		private string email;
		/// <summary>
		/// Keeps the address as loaded, so matching in EY still works after SetEmail has changed
		/// email.
		/// </summary>
		private string originalEmail;
		public Attendee(string name, string email) {
			this.name = name;
			this.email = email;
			this.originalEmail = email;
		}
		public void SetName(string value) {
			this.name = value;
		}
		public void SetEmail(string value) {
			this.email = value;
		}
		public string GetName() {
			string result = this.name;
			return result;
		}
		public string GetEmail() {
			string result = this.email;
			return result;
		}
		public string GetOriginalEmail() {
			string result = this.originalEmail;
			return result;
		}
	}
	private Jbq<Attendee> attendees = new Jbq<Attendee>();
	public string SU() {
		string result = null;
		return result;
	}
	public void EY(dSv provider) {
		service = provider;
		base.y(service,true);
		etj.w(new lYJ(),eth.l().dY()); // filter the outputname and clause columns
		etj.u();
		if(etq == JcI.w)
			etj.j((JGb)eth.l().dq());
		// The item id comes from the new values if given, otherwise from the criteria.
		itemId = etj.u().ContainsKey("ItemId") ? (string) etj.u().v("ItemId") : (string) etj.I().v("itemid");

		if(!etj.u().ContainsKey("EmailAddress") && !etj.I().ContainsKey("emailaddress"))
			throw new kU("401","The email address must be specified.");
		if(lle.Ft(itemId))
			throw new kU("401","ItemId must be specified.");
		// validate SendMeetingInvitations
		string invitations = (string) etj.u().v("SendMeetingInvitations");
		if(!lle.Ft(invitations)) {
			// Checked case-insensitively; an empty or missing value skips validation.
			invitations = invitations.ToLower();
			if(!(invitations.Equals("sendtonone") ||
				invitations.Equals("sendonlytoall") ||
				invitations.Equals("sendtoallandsavecopy") ||
				invitations.Equals("sendonlytochanged")))
				throw new kU("ExchangeError","SendMeetingInvitations must be one of 'SendToNone', 'SendOnlyToAll', 'SendToAllAndSaveCopy', 'SendOnlyToChanged'.");
		}

		lJY context = service.Jg();
		context.gg("query:table",t);
		context.gg("connectionobject",etg.rE("connectionobject"));
		base.g.gg("url",service.oJ("server"));
		base.g.gg("foldername",t.ToLower());
		base.g.gg("itemid",itemId);
		// LoadAttendees sends base.g with its GetItem request, so the URL, folder and item id must
		// be set first.
		base.g.gg("isAttendeesTable","true");
		attendees = LoadAttendees();
		if(etq == JcI.F) {
			attendees.Add(new Attendee((string) etj.u().v("Name"),(string) etj.u().v("EmailAddress")));
		} else {
			bool found = false;
			string newEmail = "";
			foreach(JGf column in eth.l().dY()) {
				if(lle.yx(column.K(),"emailaddress")) {
					// The new address is the value of the emailaddress column being assigned; if
					// several columns match, the last one wins.
					newEmail = column.Vk().VC().A().ToString(); 
				}
			}
			foreach(Attendee attendee in attendees) {
				// Matching compares the criteria email with each attendee's original address, and
				// every match is updated, not just the first.
				string email = (string) etj.I().v("emailaddress");
				if(lle.yx(email,attendee.GetOriginalEmail())) {
					found = true;
					string name = (string) etj.u().v("Name");
					if(!lle.Ft(name))
						attendee.SetName(name);
					if(!lle.Ft(newEmail))
						attendee.SetEmail(newEmail);
				}
			}
			if(!found)
				throw new kU("404","The attendee with the specified email, does not exist.");
		}
		// build the attendee list
		base.g.gg("totalattendees",attendees.dW() + "");
		for(int index = 0; index < attendees.dW(); index++) {
			base.g.rN("name",attendees.gY(index).GetName(),index);
			base.g.rN("emailaddress",attendees.gY(index).GetEmail(),index);
		}
		base.l();
		service.ro(new lSP(),base.g,this);
	}
	
	public void SJ(lJY row) {
		service.PV("@affectedrows","1");
		service.Ji();
	}
	private Jbq<Attendee> LoadAttendees() {

		// filter the return list with the type: Required or Optional
		string attendeeType = lle.yx(this.t,"Calendar_RequiredAttendees") ? "RequiredAttendees" : "OptionalAttendees";
		Jbq<Attendee> result = new Jbq<Attendee>();

		lJY context = service.Jg();
		qd.FE(base.g,context,false);
		lJY[] responses = service.Po(new lSU(),base.g);
		// Only the first response is parsed.
		string response = responses[0].Fb("response");

		Pm parser = new Pm(service);
		parser.aL(new llb(),"/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage/Items/CalendarItem/" + attendeeType + "/Attendee/Mailbox",true);
		parser.w(response,"/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage/Items/CalendarItem/" + attendeeType + "/Attendee/Mailbox");
		Jbq<lJY> rows = parser.l();
		parser.y();

		foreach(lJY row in rows)
			result.Add(new Attendee(row.Fb("name"),row.Fb("emailaddress")));
		return (Jbq<Attendee>) result;
	}
}
} // end
