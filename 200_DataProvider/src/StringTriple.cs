/*
 * Holds three strings set by a constructor, and the second constructor argument, addrType_a, is
 * stored in port.
 */
namespace DataProvider  
		{
			internal sealed class StringTriple : BaseComponent
			{
				private string basedn;
				private string bind;
				private string port;

				public StringTriple() 
				{
					bind = "";
					port = "";
					basedn = "";
				}
				public StringTriple(string bind_a, string addrType_a, string basedn_a) 												 
				{
					bind	= bind_a;
					port	= addrType_a;
					basedn	= basedn_a;
				}


				public override object Clone()
				{
					object t = this.MemberwiseClone();
					return t;
				}
			}
		}
