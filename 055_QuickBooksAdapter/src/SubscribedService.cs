/*
 * Holds one subscribed service's name, domain and status, filled by
 * SubscribedServiceList.ParseResponse and never changed afterwards. Fields start as empty strings;
 * Clone is a shallow copy that shares only immutable strings.
 */
using System;

namespace QuickBooksAdapter
{
	internal sealed class SubscribedService: System.ICloneable
	{
		private string name = "";

		private string domain = "";

		private string serviceStatus="";

		public object Clone() 
		{
			return this.MemberwiseClone();
		}	


		public string GetDomain()
		{
			return this.domain;
		}	


		public string GetServiceStatus()
		{
			return this.serviceStatus;
		}	


		public string GetName()
		{
			return this.name;
		}	


		public SubscribedService()
			{
				name = "";
				this.domain = "";
				this.serviceStatus = "";
			}


		public SubscribedService(string sName, string sDomain, string sServiceStatus)
		{
			name = sName;
			this.domain = sDomain;
			this.serviceStatus = sServiceStatus;
		}
	}
}
