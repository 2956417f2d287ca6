using System;

namespace almera
{
	/// <summary> This class holds the information stored in the local event queue in the background event processor.</summary>
	internal sealed class BEd
	{
        public String ScriptPath;
        public BaL ScratchPad; // item scratchpad
		/// <summary>
		/// May be null. Callers check it before invoking.
		/// </summary>
		public BWN Callback;
		/// <summary>
		/// "log" marks an event whose failure is not logged again.
		/// </summary>
		public string EventType = "";
		public BEd(System.String script, System.String eventType, BaL item_scratchpad, BWN _callback)
		{
			ScriptPath = script;
			ScratchPad = item_scratchpad;
			EventType = eventType; 
			Callback = _callback;
		}
	}
}
