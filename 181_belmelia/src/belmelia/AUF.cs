/*
 * KN requires EventId, raising AHS.t's 500 error when rH.Le holds for it. It points m at
 * events/{EventId}/dismissReminder below /users/{UserId} or below ebs. y stays unset, so AUe.Kg
 * skips client.r.
 */
using EvdeFen.Extensions;
using System.Security.Cryptography;

namespace belmelia {
internal class AUF : AUe {
public override void KN() {
string baseUrl = this.N.BI("url");
string eventId = this.N.BI("EventId");
string userId = this.N.BI("UserId");
if (rH.Le(eventId)) {
throw AHS.t("500", "Column {0} is required", new object[] { "EventId" });
}
if (!rH.Le(userId)) {
m = baseUrl + "/users/" + rH.Lp(userId) + "/events/" + eventId + "/dismissReminder";
} else {
m = baseUrl + ebs + "events/" + eventId + "/dismissReminder";
}
}
}
}
