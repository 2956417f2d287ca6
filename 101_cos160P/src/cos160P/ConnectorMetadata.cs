/*
 * Plain holder of connector description strings, each defaulting to empty rather than null, plus
 * an AttributeMap of extra properties.
 */
using System;

namespace cos160P {
internal sealed class ConnectorMetadata
{
	public String Version = "";
	public String Company = "";
	public String Copyright = "";
	public String Trademark = "";
	public String Title = "";
	public String Keywords = "";
	public String Description = "";
	public String Url = "";
	public String Notes = "";
	public String Remarks = "";
	public String Comments = "";
	public String Extra = "";
	public AttributeMap Properties = new AttributeMap();        
}
}
