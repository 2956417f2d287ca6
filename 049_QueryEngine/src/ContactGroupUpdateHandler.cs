/*
 * Delegates the whole group update to the inherited UpdateContact, the same call the contact
 * update handler makes.
 */
using QueryEngine;

namespace QueryEngine
{
	internal class ContactGroupUpdateHandler : ContactsFeedParser, ICommand
	{
		public void Process(RequestContext2 oCache)
		{
			if (StringUtil.a())
			{
				StringUtil.mZ(oCache, null);
			}
			this.UpdateContact(oCache);
		}
		public string GetContentType()
		{
			return "";
		}
	}
}
