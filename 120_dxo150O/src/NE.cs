/*
 * Holds string-keyed data: two static tables shared by every instance, one of nested string maps
 * and one of string-array lists, plus a per-instance map and list.
 */
using System; using ProviderSettings; using System.Text; using System.Collections.Generic; using System.Reflection; namespace ProviderSettings { internal partial class OrganisationSchema {
private static LookupTable<string, LookupTable<string, string>> configByGroup;
private LookupTable<string, string> labelMap = new LookupTable<string, string>();
private static LookupTable<string, List<string[]>> rowsByKey;
private List<string[]> entryList = new ItemList<string[]>();
/// <summary>
/// Private, so only code within this class can create instances.
/// </summary>
private OrganisationSchema(){}
}}
