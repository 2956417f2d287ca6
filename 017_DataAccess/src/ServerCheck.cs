/*
 * Reports whether a numeric type code is supported, with two codes depending on whether the
 * current server identifies itself as the desktop server.
 */
using System;
using System.Web;

namespace DataAccess
{
	internal sealed class ServerCheck
	{
		internal static bool IsDesktopServer()
		{
			// A missing ServerContext counts as not desktop; otherwise the SERVER_SOFTWARE value
			// must start with the fixed desktop server name.
			ServerContext request = ConfigReader.m();
			bool isDesktop;
			if (request != null && request.D().g("SERVER_SOFTWARE").StartsWith("MelmeTro Desktop Server"))
			{
				isDesktop = true;
			}
			else 
			{
				isDesktop = false;
			}
			return isDesktop;
		}
		
		internal static bool IsSupportedType(int type)
		{
			bool supported = false;
			switch (type)
			{
				
				// Type 1 is supported only off the desktop server and type 9 only on it, so
				// exactly one of the two is available.
				case 1:  {
					if (IsDesktopServer())
					{
						supported = false;
					}
					else 
					{
						supported = true;
					}
					break;
				}
				
				case 2:  {
					supported = true;
					break;
				}
				
				case 8:  {
					supported = true;
					break;
				}
				
				case 3:  {
					supported = true;
					break;
				}
				
				case 4:  {
					supported = true;
					break;
				}
				
				case 5:  {
					supported = true;
					break;
				}
				
				case 7:  {
					supported = true;
					break;
				}
				
				
				case 10:  {
					supported = true;
					break;
				}
				
				case 12:  {
					supported = true;
					break;
				}
				
				case 9:  {
					if (IsDesktopServer())
					{
						supported = true;
					}
					else 
					{
						supported = false;
					}
					break;
				}
				
				// Unlisted codes such as 6 and 11 are unsupported.
				default: 
					supported = false;
					break;
				
			}
			bool result = supported;
			return result;
		}
	}
}
