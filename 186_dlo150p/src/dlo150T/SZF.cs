using System;
using System.Security;

namespace dlo150T
{
	/// <summary>
	/// Represents a special date in a ExtendedContact.
	/// </summary>
	internal sealed class SZF
	{
		private string date = "";
		private ExtendedContactEventType eventType = ExtendedContactEventType.F;

		/// <summary>
		/// Constructs a new ExtendedContactEvent.
		/// </summary>
		/// <param name="when">The time that represents the event.</param>
		/// <param name="eventType">The label associated with the event.</param>
		public SZF(string when, ExtendedContactEventType eventType)
		{
			// If the value cannot be parsed and reformatted as yyyy-MM-dd, the raw input is kept
			// so the event is still sent rather than dropped.
			try
			{
				date = SKR.x(when).Z("yyyy-MM-dd");
			}
			catch (Exception)
			{
				date = when;
			}

			this.eventType = eventType;
		}

		/// <summary>
		/// Returns the ExtendedContactEvent in XML format.
		/// </summary>
		/// <returns></returns>
		public string l()
		{
			// An empty date produces no element at all, so an event without a value adds nothing
			// to the contact XML.
			if (!SKh.KO(date))
			{
				// Custom types go out as a free-text label; built-in types go out as a rel
				// attribute built from the type name.
				if (eventType.t())
				{
					return "<gContact:event label='" + SecurityElement.Escape(eventType.N()) + "'><gd:when startTime='" + SecurityElement.Escape(date) + "' /></gContact:event>";
				}
				else
				{
					return "<gContact:event rel='" + SecurityElement.Escape(eventType.R()) + "'><gd:when startTime='" + SecurityElement.Escape(date) + "' /></gContact:event>";
				}
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Returns the type of the event it represents.
		/// </summary>
		/// <returns></returns>
		public ExtendedContactEventType e()
		{
			return this.eventType;
		}

		/// <summary>
		/// Outputs typically would be rsOuput variables.
		/// </summary>
		/// <param name="output"></param>
		public void e(SaO output)
		{
			// Custom events share one pair of indexed outputs carrying both the label and the
			// date, while built-in types each get their own key, such as "event_anniversary#".
			if (eventType.t())
			{
				output.EA("event_customtype#", eventType.N());
				output.EA("event_custom#", date);
			}
			else
			{
				output.EA("event_" + eventType.N().ToLower() + "#", date);
			}
		}
	}
}
