/*
 * Describes a contact event type: only Anniversary is built in, and Parse turns any other text
 * into a custom type. GetName and GetLabel both return the same stored text.
 */
using System;
using QueryEngine;

namespace QueryEngine
{

	internal sealed class EventType
	{
		public static readonly EventType Anniversary = new EventType("anniversary");

		private string type;
		private bool isCustom = false;

		private EventType(string sType)
		{
			this.type = sType;
		}
		private EventType(string sType, bool bIsCustomType)
		{
			this.type = sType;
			this.isCustom = bIsCustomType;
		}
		public string GetName()
		{
			return type;
		}
		public bool IsCustom()
		{
			return this.isCustom;
		}
		public string GetLabel()
		{
			return type;
		}
		public static EventType Parse(string sType)
		{
			string sComparison;
			EventType oType;

			sComparison = sType.ToLower();
			if (Anniversary.GetName().ToLower().Equals(sComparison) || Anniversary.GetLabel().ToLower().Equals(sComparison))
			{
				oType = Anniversary;
			}
			else
			{
				// Custom types keep the caller's original casing.
				oType = new EventType(sType, true);
			}

			return oType;
		}
	}
}
