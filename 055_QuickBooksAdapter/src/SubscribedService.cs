using System;

namespace QuickBooksAdapter
{
	/// <summary>
	/// Plain value holder for one subscribed service. MemberwiseClone is a complete copy because
	/// every field is an immutable string.
	/// </summary>
	internal sealed class SubscribedService: System.ICloneable
	{
		private string name = "";

		private string domain = "";

		private string serviceStatus="";

		public object Clone() 
		{
			object vN1 = this.MemberwiseClone();
			return vN1;
		}	


		public string GetDomain()
		{
			string vN1 = this.domain;
			return vN1;
		}	


		public string GetServiceStatus()
		{
			string vN1 = this.serviceStatus;
			return vN1;
		}	


		public string GetName()
		{
			string vN1 = this.name;
			return vN1;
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
