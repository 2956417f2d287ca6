/*
 * Holds one contact event as a date string and an EventType, and renders it either as a
 * gContact:event XML element or as fields in a RequestContext2. The constructor tries to rewrite
 * the input as yyyy-MM-dd and keeps the raw text if that throws.
 */
using System;
using System.Security;
using QueryEngine;

namespace QueryEngine
{

	internal sealed class ContactEvent
	{
		private string date = "";
		private EventType eventType = EventType.Anniversary;
		public ContactEvent(string sDateTime, EventType oEventType)
		{
			try
			{
				date = DateTimeValue.L(sDateTime).rD("yyyy-MM-dd");
			}
			catch (Exception oException)
			{
				date = sDateTime;
			}
			eventType = oEventType;
		}
		public string ToXml()
		{
			string sEvent;

			if (!StringUtil.yv(date))
			{
				if (this.eventType.IsCustom())
				{
					// Custom types go out as a label attribute and built-in ones as rel, with both
					// values XML-escaped.
					sEvent = "<gContact:event label='" + SecurityElement.Escape(this.eventType.GetLabel()) + "'><gd:when startTime='" + SecurityElement.Escape(this.date) + "' /></gContact:event>";
				}
				else
				{
					sEvent = "<gContact:event rel='" + SecurityElement.Escape(this.eventType.GetName()) + "'><gd:when startTime='" + SecurityElement.Escape(this.date) + "' /></gContact:event>";
				}
			}
			else
			{
				sEvent = "";
			}

			return sEvent;
		}
		public EventType GetEventType()
		{
			return this.eventType;
		}
		public void WriteFields(RequestContext2 oCache)
		{
			if (this.eventType.IsCustom())
			{
				oCache.HA("event_customtype#", this.eventType.GetLabel());
				oCache.HA("event_custom#", this.date);
			}
			else
			{
				// Built-in types use a key derived from the lowercased label, such as
				// event_anniversary#.
				oCache.HA("event_" + this.eventType.GetLabel().ToLower() + "#", this.date);
			}
		}
	}
}
