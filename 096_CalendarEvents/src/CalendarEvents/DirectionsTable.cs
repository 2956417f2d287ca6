/*
 * Turns a directions query into request attributes and renames the columns of the rows that come
 * back. Execute copies the incoming attributes and connection settings and rewrites the query. For
 * the "Get" action only, it sets origin, destination, mode and waypoints_optimize from the table's
 * column names, then passes the attributes and this instance to hC. MapResultRow reads the Context
 * and Attributes that Execute stored, so Execute must run first.
 */
using System;

namespace CalendarEvents {
internal class DirectionsTable : ICommand, IOperation {
	/// <summary>
	/// Null until Execute assigns them; MapResultRow reads both.
	/// </summary>
	protected internal ContactWriter Context;
	protected internal AttributeItemBase Attributes;
	public string GetDescription(){
		XmlBuilder builder = new XmlBuilder();
		builder.XG("<rsb:info                     desc='Returns Google directions for a specified origin and destination.'>");
		builder.XG("<input name='*'               desc='Inputs may vary for various operations.' />");

		builder.XG("<output name='id'             desc='Id of the returned entity.' />");
		builder.XG("<output name='*'              desc='Entities may be returned with many values.' />");

		builder.XG("</rsb:info>");
		string description = builder.ToString();
		return description;
	}
	public void Execute(ContactWriter request){
		Context = request;
		Attributes = request.kS();
		Attributes.CopyFrom(request.kh());
		ConnectionSettingsCopier.CopyConnectionSettings(request, Attributes);
		QueryRewriter.Rewrite(request, Attributes, "Directions", new string[] {"maxitems"});
		/* Find the action type */
		string action = request.kJ("action");
		// The comparison is exact and case-sensitive, so "get" or any other value reaches the
		// throw below.
		if (action.Equals("Get")) {
			// Throws only when LC is true for both names; otherwise one of them becomes origin.
			if (StringUtil2.LC(Attributes.GetAttr("StartAddress")) && StringUtil2.LC(Attributes.GetAttr("StartLocation"))){
				throw ErrorFactory2.A("DirectionsException", "You must specify either a StartAddress or a StartLocation.");
			}
			// The location wins over the address: with both given, StartLocation is used as
			// origin.
			if (!StringUtil2.LC(Attributes.GetAttr("StartLocation"))){
				Attributes.SetAttr("origin", Attributes.GetAttr("StartLocation"));
			}else {
				Attributes.SetAttr("origin", Attributes.GetAttr("StartAddress"));
			}
			if (StringUtil2.LC(Attributes.GetAttr("EndAddress")) && StringUtil2.LC(Attributes.GetAttr("EndLocation"))){
				throw ErrorFactory2.A("DirectionsException", "You must specify either an EndAddress or EndLocation.");
			}
			if (!StringUtil2.LC(Attributes.GetAttr("EndLocation"))){
				Attributes.SetAttr("destination", Attributes.GetAttr("EndLocation"));
			}else {
				Attributes.SetAttr("destination", Attributes.GetAttr("EndAddress"));
			}
			if (!StringUtil2.LC(Attributes.GetAttr("TravelMode"))){
				// ToUpper uses the current culture, so for example "driving" becomes "DRIVING".
				Attributes.SetAttr("mode", Attributes.GetAttr("TravelMode").ToUpper());
			}
			if (!StringUtil2.LC(Attributes.GetAttr("OptimizeWaypoints"))){
				Attributes.SetAttr("waypoints_optimize", Attributes.GetAttr("OptimizeWaypoints").ToUpper());
			}
		}else {
			throw ErrorFactory2.A("DirectionsException", "This action is not supported. This table supports only SELECT statements.");
		}
		request.hC( new ResultHandler(), Attributes, /* input feedback */  this);
	}
	/// <summary>
	/// Counts rows across calls on this instance and is not reset by the code here.
	/// </summary>
	protected internal int ItemCount = 0;
	public void MapResultRow(AttributeItemBase row){
		/* 
		* limit local output to the requested number of records 
		*/
		int maxItems = StringUtil2.Nv(Attributes.GetAttr("maxItems"), 0);
		if (maxItems > 0 && ItemCount >= maxItems) return;
		ItemCount++;
		/* Process one data element of the result set. */
		if (!StringUtil2.LC(row.GetAttr("start_address"))){
			row.SetAttr("StartAddress", row.GetAttr("start_address"));
		}
		if (!StringUtil2.LC(row.GetAttr("end_address"))){
			row.SetAttr("EndAddress", row.GetAttr("end_address"));
		}
		if (!StringUtil2.LC(row.GetAttr("start_location"))){
			row.SetAttr("StartLocation", row.GetAttr("start_location"));
		}
		if (!StringUtil2.LC(row.GetAttr("end_location"))){
			row.SetAttr("EndLocation", row.GetAttr("end_location"));
		}
		if (!StringUtil2.LC(row.GetAttr("step_html_instructions"))){
			row.SetAttr("StepHTMLInstructions", row.GetAttr("step_html_instructions"));
		}
		if (!StringUtil2.LC(row.GetAttr("step_distance"))){
			row.SetAttr("StepDistance", row.GetAttr("step_distance"));
		}
		if (!StringUtil2.LC(row.GetAttr("step_duration"))){
			row.SetAttr("StepDuration", row.GetAttr("step_duration"));
		}
		if (!StringUtil2.LC(row.GetAttr("step_start_location"))){
			row.SetAttr("StepStartLocation", row.GetAttr("step_start_location"));
		}
		if (!StringUtil2.LC(row.GetAttr("step_end_location"))){
			row.SetAttr("StepEndLocation", row.GetAttr("step_end_location"));
		}
		if (!StringUtil2.LC(row.GetAttr("travel_mode"))){
			row.SetAttr("TravelMode", row.GetAttr("travel_mode"));
		}

		// Only rows inside the limit get here; rows past it return early.
		Context.ka();
	}
}
}
