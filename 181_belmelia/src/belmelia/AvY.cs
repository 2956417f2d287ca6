/*
 * Keeps one shared instance, H. Its C method returns the localizedMessages entry for a message
 * when the language equals BQ.H and rH.Le is false for that entry, and returns the message itself
 * otherwise. M builds an OW through BQ.y with H.
 */
using System;

namespace belmelia
{
	internal class AvY : U
	{
		protected internal AvY()
		{
			localizedMessages = new vJd<string,string>();
		}
		public string C(string language, string message)
		{
			String retval = message;
			if(language.Equals(BQ.H))
			{
				string localizedMessage = localizedMessages.b(message);
				if(!rH.Le(localizedMessage))
				{
					retval = localizedMessage;
				}
			}			
			return retval;
		}
		public static OW M(string code, string format, params object[] args)
		{
			OW retval = BQ.y(H, code, format, args);			
			return retval;
		}
		private vJd<string, string> localizedMessages = null;
		public static AvY H = new AvY();
	}
}
