/*
 * Sends a delete for one event under a calendar and reports the result as a success output. Yr
 * checks the calendarid input and builds the path UUz.d/calendar/events/event, with each id passed
 * through oaa.EK. It then appends a query string built from an oiQ holding calendarId, eventId and
 * an optional sendNotifications value, and calls K with UUp.O. YG declares the inputs and the
 * success output.
 */
using System;
using rsb.bsp.common;
using rsb.hrac.common;
using rsb.tun.common;
using rsb.ves.common;

namespace rgo150X
{
	internal class UGt : UUz, QU
    {
		public void Yr(oti c)
		{
			((opQ)this).R = c;
			string calendarId;
			string eventId;
			oiQ parameters;
			string authToken;
			oyD query;
			oiC keys;
			string key;
			string paramValue;
			string Output;
            bool condition = oaa.Q();
			if (condition)
			{
				oaa.XJ(c, null);
			}
			calendarId = c.ND("calendarid");
			eventId = c.ND("id");
            condition = oaa.EP(calendarId);
			if (condition)
			{
				throw UGS.p("EventDeleteException", "The Id and CalendarId must be specified.", new object[0]);
			}
			authToken = base.U(c, UUz.v);
			string path = string.Concat(new string[]
			{
				UUz.d,
				"/",
				oaa.EK(calendarId),
				"/events/",
				oaa.EK(eventId)
			});
			parameters = new oiQ();
			parameters.K("calendarId", calendarId);
			parameters.K("eventId", eventId);
			string value = c.ND("sendnotifications");
			condition = !oaa.EP(value);
			if (condition)
			{
				// sendNotifications is added only when the input is given. The text passes through
				// oaa.A with false, then oaa.Ev, and is lower-cased, so the query carries the
				// converted text rather than the raw input.
				parameters.K("sendNotifications", oaa.Ev(oaa.A(value, false)).ToLower());
			}
			query = new oyD();
			keys = parameters.d();
			while (keys.Nm())
			{
				key = (string)keys.NP();
				paramValue = (string)parameters.K(key);
				// query.T() returning 0 selects "?", and any other value selects "&". Two entries
				// therefore give "?calendarId=abc&eventId=x1" when the enumeration yields them in
				// that order.
				condition = (query.T() == 0);
				if (condition)
				{
					query.fS("?");
				}
				else
				{
					query.fS("&");
				}
				query.fS(key).fS("=").fS(paramValue);
			}
			// The query is appended directly to the path, so K receives both in one string.
			path += query.ToString();
			Output = "";
			try
			{
				Output = this.K(UUp.O, null, authToken, path);
			}
			catch (ota ex)
			{
				condition = oaa.EP(Output);
                if (condition)
                {
                    this.B(ex);
                }
                else
                {
                    throw new oai(Output);
                }
			}
            
			// success is "true" exactly when oaa.EP reports true for Output.
			condition = oaa.EP(Output);
			if (condition)
			{
				c.lG("success", "true");
			}
			else
			{
				c.lG("success", "false");
			}
			c.lV("Delete event " + eventId, null);
		}
		public string YG()
		{
			oyD info = new oyD();
			info.fS("<rsb:info desc='Deletes an event rule of a calendar.'>");
			info.fS(UUp.W);
			info.fS(UUp.x);
			info.fS(UUp.czm);
			info.fS(UUp.l);
			info.fS(UUp.F);
			info.fS(UUp.Y);
			info.fS(UUp.j);
			info.fS("<input name=calendarid         desc='The calendar identifier.' required=true />");
			info.fS("<input name=id                 desc='The event identifier.' required=true />");
			info.fS("<input name=sendnotifications  desc='Whether to send notifications about the change of the event&apos;s organizer. The default is False.'/>");
			info.fS("<output name=success           desc='Delete the event success or not.'/>");
			info.fS("</rsb:info>");
			return info.ToString();
		}
	}
}
