/*
 * Prepares a snooze-reminder request for a calendar event. KN reads the url, EventId, dateTime,
 * timeZone and UserId values from N and rejects input that lacks the event or the time values. It
 * re-renders dateTime through OK, then writes the target URL to m and a hand-built JSON body to y.
 * The URL addresses the event under users/{UserId} when UserId is given, and otherwise under url
 * plus ebs.
 */
using System;

namespace belmelia
{
    internal class AHG : AUe
    {
        public AHG()
        {
        }

        public override void KN()
        {
            string url = this.N.BI("url");
            string eventId = this.N.BI("EventId");
            string dateTime = this.N.BI("dateTime");
            string timeZone = this.N.BI("timeZone");
            string userId = this.N.BI("UserId");

            // EventId is checked before the time fields, so input that fails both checks reports
            // only the EventId error.
            if (rH.Le(eventId))
            {
                throw AHS.t("500", "Column {0} is required", "EventId");
            }

            if (rH.Le(dateTime) || rH.Le(timeZone))
            {
                throw AHS.t("500", "Columns {0} are required", "DateTime and TimeZone");
            }

            // The body carries the Jv("") rendering of the parsed value, not the raw dateTime
            // input.
            OK reminder = OK.i(dateTime);
            dateTime = reminder.Jv("");

            string body = "{ \n \"newReminderTime\": { \n \"dateTime\": \" " + JsonEscape(dateTime) + "\", \n \"timeZone\": \"" + JsonEscape(timeZone) + "\" \n }\n}";

            // Both ids pass through rH.Lp before they go into the path, e.g.
            // url/users/{UserId}/events/{EventId}/snoozeReminder.
            if (!rH.Le(userId))
            {
                this.m = url + "/users/" + rH.Lp(userId) + "/events/" + rH.Lp(eventId) + "/snoozeReminder";
            }
            else
            {
                this.m = url + ebs + "events/" + rH.Lp(eventId) + "/snoozeReminder";
            }

            this.y = body;
        }

        private static string JsonEscape(string value)
        {
            if (value == null)
            {
                return "";
            }

            System.Text.StringBuilder builder = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }

            return builder.ToString();
        }
    }
}
