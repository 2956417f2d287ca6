/*
 * Serves embedded script texts by name from stores built once in the static constructor.
 * GetResourceStore picks a store by its upper-cased name, GetResource looks up an entry inside it,
 * and HasResource and GetResourceNames build on that lookup. Only one store, holding one script,
 * is registered.
 */
using System;
using System.Collections.Generic;

namespace djo160V
{
	internal class ResourceStore
	{
		/// <summary>
		/// Store names and resource keys are saved in upper case so that the upper-casing lookups
		/// below match them.
		/// </summary>
		static ResourceStore()
		{
			s_stores=new Dictionary<string,Dictionary<string,string>>();
			
			Dictionary<string,string> p=new Dictionary<string,string>();
			s_stores.Add("JSON".ToUpper(),p);
			p.Add("NORTHWINDODATA.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2/"">  <rsb:info title=""NorthwindOData"" desc=""Parse a JSON document (NorthwindOdata.json) into rows."" >    <!-- Column definitions -->    <attr   name=""OrderID""         xs:type=""int""         readonly=""true""     key=""true""           />     <attr   name=""CustomerID""      xs:type=""string""      readonly=""true""     required=""false""     />    <attr   name=""EmployeeID""      xs:type=""int""         readonly=""true""     required=""false""     />    <attr   name=""OrderDate""       xs:type=""datetime""    readonly=""true""     required=""false""     />    <attr   name=""RequiredDate""    xs:type=""datetime""    readonly=""true""     required=""false""     />    <attr   name=""ShippedDate""     xs:type=""datetime""    readonly=""true""     required=""false""     />    <attr   name=""ShipVia""         xs:type=""int""         readonly=""true""     required=""false""     />    <attr   name=""Freight""         xs:type=""double""      readonly=""true""     required=""false""     />    <attr   name=""ShipName""        xs:type=""string""      readonly=""true""     required=""false""     />    <attr   name=""ShipAddress""     xs:type=""string""      readonly=""true""     required=""false""     />    <attr   name=""ShipCity""        xs:type=""string""      readonly=""true""     required=""false""     />    <attr   name=""ShipRegion""      xs:type=""string""      readonly=""true""     required=""false""     />    <attr   name=""ShipPostalCode""  xs:type=""string""      readonly=""true""     required=""false""     />    <attr   name=""ShipCountry""     xs:type=""string""      readonly=""true""     required=""false""     />  </rsb:info>  <!-- This example reads the NorthwindOData.json file within the same directory as this RSD file.  -->  <rsb:set  attr=""uri""                                value=""NorthwindOData.json"" />  <rsb:set  attr=""RepeatElement""                      value=""/json/value/"" />      <rsb:script method=""GET"" >    <rsb:call  op=""jsonproviderGet"" output=""toout"">      <rsb:push item=""toout"" />    </rsb:call>  </rsb:script>  </rsb:script>");
		}
			
		private static Dictionary<string, Dictionary<string, string>> s_stores;
		
		/// <summary>
		/// Starts empty, so a store made for an unknown name reports no resources instead of
		/// failing.
		/// </summary>
		private Dictionary<string, string> m_resources = new Dictionary<string, string>();
		
		/// <summary>
		/// Private, so instances come only from GetResourceStore.
		/// </summary>
		private ResourceStore() {}

		public string GetResource(string name) {
			string nr = null;
			
			// Null or empty names return null without a lookup.
			if(String.IsNullOrEmpty(name))
				return nr;
			
			// Upper-casing makes lookups case-insensitive: "NorthwindOData.rsd" becomes
			// "NORTHWINDODATA.RSD" and matches the stored key.
			string key = name.ToUpperInvariant();

			if(m_resources.ContainsKey(key)) 
				nr = m_resources[key];
				
			return nr;
		}
		
		public Boolean HasResource(string name) {
			return (GetResource(name)!=null);
		}

		/// <summary>
		/// Returns the stored keys, which are upper case, copied into a new array in dictionary
		/// order.
		/// </summary>
		public String[] GetResourceNames() {
			Dictionary<string, string>.KeyCollection keys = m_resources.Keys;
			String[] names = new string[m_resources.Count];
			int index = 0;
			
			foreach(string key in keys)
				names[index++] = key;
			
			return names;
		}
		
		public static ResourceStore GetDefaultStore() {
			return GetResourceStore("JSON");
		}
		
		public static ResourceStore GetResourceStore(String s) {
			// Upper-cases with the current culture; a null name throws.
			string ex = s.ToUpper();
			ResourceStore p = new ResourceStore();
			
			// A known name gets the static dictionary itself, not a copy, so every store made for
			// that name sees the same entries.
			if(s_stores.ContainsKey(ex))
				p.m_resources = s_stores[ex];
				
			return p;
		}
	}
}
