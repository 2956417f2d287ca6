using System;

namespace dlo150T
{
	/// <summary>
	/// Represents the type of an <see cref="SZF"/> event.
	/// </summary>
	internal sealed class ExtendedContactEventType
	{
		/// <summary>
		/// Anniversary is the only built-in event type; every other event type is custom.
		/// </summary>
		public static readonly ExtendedContactEventType F = new ExtendedContactEventType("anniversary");

		private string typeName;
		private bool isCustom = false;

		private ExtendedContactEventType(string typeName)
		{
			this.typeName = typeName;
		}

		private ExtendedContactEventType(string typeName, bool isCustom)
		{
			this.typeName = typeName;
			this.isCustom = isCustom;
		}

		/// <summary>
		/// Returns the type of this event.
		/// </summary>
		/// <returns></returns>
		public string R()
		{
			return this.typeName;
		}

		/// <summary>
		/// Evaluates if this event is custom.
		/// </summary>
		/// <returns></returns>
		public bool t()
		{
			return this.isCustom;
		}

		/// <summary>
		/// Returns the type name.
		/// </summary>
		/// <returns></returns>
		public string N()
		{
			return this.typeName;
		}

		/// <summary>
		/// Converts a string into a ExtendedContactEventType.
		/// </summary>
		/// <param name="eventType"></param>
		/// <returns></returns>
		public static ExtendedContactEventType a(string eventType)
		{
			// Only "anniversary" in any case matches. Any other text becomes a custom event type
			// that keeps its original casing.
			String lowerType = eventType.ToLower();

			if (F.R().ToLower().Equals(lowerType) || F.N().ToLower().Equals(lowerType))
			{
				return F;
			}
			else
			{
				return new ExtendedContactEventType(eventType, true);
			}
		}
	}
}
