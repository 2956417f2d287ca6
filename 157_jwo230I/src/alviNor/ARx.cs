/*
 * Reads "@errors.error" from a response and returns if it is empty. If the error contains any
 * ARR.n string, it throws RWv; otherwise it throws a general error.
 */
using System;
using System.Net.Sockets;
using System.Resources;


namespace alviNor
{
	internal class ARx
	{
		//
		// Throws if the response carries an error string.
		//
		public static void o(WFQ response)
		{
			String error = response.Wy("@errors.error");
			if (sR.TV(error))
			{
				return;
			}

			String[] detectionStrings = ARR.n;
			for (int index = 0; index < detectionStrings.Length; index++)
			{
				String detection = detectionStrings[index];
				if (error.Contains(detection))
				{
					throw new RWv(error);
				}
			}
			throw WiL.n("Received error from Workday: {0}.", response.Wy("@errors.error"));
		}
	}
}
