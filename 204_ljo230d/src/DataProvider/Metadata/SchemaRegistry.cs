/*
 * Holds a fixed, in-memory catalog of script texts keyed by upper-case file name, grouped into
 * named sets, plus a list of view rows for each set. The static constructor builds everything
 * once. It registers the view-row list for the single set, then fills one OrderedDictionary of
 * file name to script text and stores it under the same upper-cased set key. OpenSet and
 * GetDefault hand out fresh instances whose fields point at those shared static collections, so
 * every instance opened for a set reads the same dictionary and list. GetFile, HasFile and
 * GetFileNames answer lookups against that one dictionary, and GetViewRows returns the shared row
 * list.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
namespace DataProvider.Metadata
{
	
		/// <summary>
		/// Each instance holds just two references: a file dictionary and a view-row list. Both
		/// start as empty collections, and OpenSet swaps them for the shared ones when the
		/// requested set exists. An instance for an unknown set therefore behaves as an empty
		/// registry rather than failing.
		/// </summary>
		internal class SchemaRegistry
		{
			/// <summary>
			/// Private, so instances come only from OpenSet or GetDefault. Each instance runs its
			/// field initializers first, which is why an unknown set still yields non-null, empty
			/// collections.
			/// </summary>
			private SchemaRegistry()
			{
			}
			/// <summary>
			/// Looks up a script text by file name, ignoring case: the name is upper-cased and
			/// matched against keys stored in upper case with their extension. For example,
			/// "sys_tables.rsd" becomes "SYS_TABLES.RSD" and finds the tables script, while
			/// "sys_tables" without the extension finds nothing and returns null. HasFile is built
			/// on this method, so any change to its matching rules changes HasFile too.
			/// </summary>
			public string GetFile(string name)
			{
				// Null is the result on every path that does not find the key, including null or
				// empty input.
				string result = null;
				
				
				
				// A null or empty name returns null before the key is built, so ToUpperInvariant
				// is never called on null and no lookup runs for an empty string.
				bool check = !string.IsNullOrEmpty(name);
				if(!check)
				{
					return result;
				}
			
				// The stored keys are plain ASCII upper case; invariant upper-casing matches them
				// even under a culture with a dotted or dotless i.
				string key = name.ToUpperInvariant();
				
				
				
				// check is true when the key is absent. The branch below runs only when check is
				// false, that is, when the key is present.
				check = !files.Contains(key);
				if(!check)
				{
					// The indexer returns object. Every value the static constructor stores is a
					// string, so the cast holds for the built-in set.
					result = (string) files[key];
				}
			
				// Either the script text or null; null is the not-found signal that HasFile relies
				// on.
				return result;
			}
			/// <summary>
			/// Returns the list itself, not a copy. For a registered set it is the same List held
			/// in AllViewRows, so adding or removing rows through it changes what every other
			/// instance for that set sees. For an unknown set it is the instance's own empty list.
			/// </summary>
			public List<string[]> GetViewRows()
			{
				return viewRows;
			}
			/// <summary>
			/// True exactly when GetFile finds a script. Because every stored value is a non-null
			/// string, this amounts to the upper-cased name being a key. A null or empty name gives
			/// false.
			/// </summary>
			public bool HasFile(string name)
			{
				// Comparing the result to null keeps HasFile and GetFile in step: any name GetFile
				// accepts or rejects, HasFile reports the same way.
				return !(GetFile(name) == null);
			}
			/// <summary>
			/// Copies the dictionary's keys into a new array in insertion order, which
			/// OrderedDictionary preserves. For the built-in set that is 26 names in the order the
			/// static constructor adds them, starting with MULTISELECTPICKLISTATTRIBUTEMETADATA.RSD
			/// and ending with SYS_EXTENSIONCOLUMNS.RSD. An unknown set yields an empty array.
			/// </summary>
			public string[] GetFileNames()
			{
				IEnumerator keys = files.Keys.GetEnumerator();
				
				// The array is sized from Count before the keys are walked. The loop therefore
				// fills each slot exactly once, provided the dictionary is not changed while it
				// runs.
				string[] names = new string[files.Count];
				int index = 0;
				// The non-generic enumerator yields object, hence the cast to string below; every
				// key the static constructor adds is a string.
				while(keys.MoveNext())
				{
					names[index++] = (string) keys.Current;
				}
				
				// A new array is built on each call, so callers can change it without touching the
				// registry.
				return names;
			}
			/// <summary>
			/// Maps an upper-cased set name to that set's OrderedDictionary, which maps upper-cased
			/// file names to script texts. Static field initializers run before the static
			/// constructor body, so this map exists when the constructor adds to it.
			/// </summary>
			private static OrderedDictionary AllFiles = new OrderedDictionary();
			/// <summary>
			/// Maps file names to script texts for this instance. It starts empty and OpenSet
			/// replaces it with the shared dictionary when the set is known.
			/// </summary>
			private OrderedDictionary files = new OrderedDictionary();
			/// <summary>
			/// Maps the same upper-cased set names to their view-row lists. OpenSet reads it with
			/// the key it found in AllFiles, so both maps must carry the same keys.
			/// OrderedDictionary returns null for a missing key, which would leave viewRows null.
			/// </summary>
			private static OrderedDictionary AllViewRows = new OrderedDictionary();
			/// <summary>
			/// View rows for this instance: an empty list unless OpenSet points it at the shared
			/// list.
			/// </summary>
			private List<string[]> viewRows = new List<string[]>();
			
				/// <summary>
				/// Opens the one set the static constructor registers, using the same literal the
				/// constructor uses for the key. OpenSet upper-cases it, so the lookup matches the
				/// stored key.
				/// </summary>
				public static SchemaRegistry GetDefault()
				{
					return OpenSet("Dynamics365");
				}
				
				/// <summary>
				/// Reports whether a set name has a file dictionary. It checks AllFiles and does
				/// not look at AllViewRows.
				/// </summary>
				public static bool IsRegistered(string name)
				{
					// Set keys are stored upper-cased, so the name is upper-cased to match. A null
					// name throws NullReferenceException here, as no null check comes first.
					string key = name.ToUpper();
					
					return AllFiles.Contains(key);
				}
				
				/// <summary>
				/// Returns a new instance on every call, never a cached one. When the upper-cased
				/// name is a registered set, the instance's fields are pointed at the shared
				/// dictionary and row list. Otherwise they keep their empty initial collections,
				/// and the instance reports no files and no rows. A null name throws at ToUpper.
				/// </summary>
				public static SchemaRegistry OpenSet(string name)
				{
					string key = name.ToUpper();
					
					// Constructing the instance first gives it empty collections, and those are
					// what an unknown set returns.
					SchemaRegistry registry = new SchemaRegistry();
					bool missing = !AllFiles.Contains(key);
					// missing is false when the key is found, so this branch is the found case.
					if(!missing)
					{
						// Assigns the reference held in AllFiles, not a copy, so all instances
						// opened for this set share one dictionary.
						registry.files = (OrderedDictionary) AllFiles[key];
						// Reads AllViewRows with the same key. This relies on the static
						// constructor storing a row list under every key it stores a file
						// dictionary under.
						registry.viewRows = (List<string[]>) AllViewRows[key];
					}
					
					return registry;
				}
			
			/// <summary>
			/// Runs once, before the first use of any static member or the first instance, and
			/// builds the whole catalog. If it throws, the runtime reports a
			/// TypeInitializationException on every later access, and the type cannot be used for
			/// the rest of the process. It registers view rows first, then the file dictionary, and
			/// fills the dictionary after storing it. Because the map holds a reference, entries
			/// added afterwards are visible through AllFiles.
			/// </summary>
			static	SchemaRegistry()
			{
				// Populates AllViewRows under the same upper-cased key as the file set added
				// below, which OpenSet depends on.
				InitializeViewRows();
				// A new dictionary for the one set this constructor builds. Its insertion order
				// becomes the order GetFileNames reports.
				OrderedDictionary providerFiles = new OrderedDictionary();
				
				// Storing the empty dictionary before filling it works because only the reference
				// is kept. Every assignment below lands in the dictionary that AllFiles already
				// holds.
				AllFiles["Dynamics365".ToUpper()] = providerFiles;
				
				// Each long script gets its own builder. The variable is reassigned to a new
				// StringBuilder before the next script starts, and ToString copies the finished
				// text into the dictionary before that reassignment.
				StringBuilder script = null;
				script = new StringBuilder();
				// Defines a read-only view over multi-select option-set attribute metadata. Its
				// rsb:info lists each column as an attr with a name, an xs:type and a readonly
				// flag. Each column also carries either other:internalname, a dotted property
				// path, or other:aggregate, a slash path, and ColumnName is marked key="true". The
				// GET block calls one search operation and pushes its output; the same op name
				// appears in all four view scripts.
				script.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"MultiSelectPickListAttributeMetaData\" desc=\"Stores metadata for attributes with a MultiSelect OptionSet type. This metadata is only available when Edition is set to CustomerService, FieldService, Marketing, ProjectOperations, or Sales.\" other:supportschangetracking=\"false\"><attr name=\"ColumnName\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The name of the column representing the attribute within the table.\" readonly=\"true\" key=\"true\" other:internalname=\"LogicalName\" /><attr name=\"MetadataId\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The unique identifier for the metadata of the attribute.\" readonly=\"true\" other:internalname=\"MetadataId\" /><attr name=\"OptionSet_Description_LocalizedLabels\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Localized labels providing descriptions for the option set in various languages.\" readonly=\"true\" other:aggregate=\"/json/value/OptionSet/Description/LocalizedLabels\" /><attr name=\"OptionSet_Description_UserLocalizedLabel_HasChanged\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Indicates if the user-defined localized label for the description has been modified.\" readonly=\"true\" other:internalname=\"OptionSet.Description.UserLocalizedLabel.HasChanged\" /><attr name=\"OptionSet_Description_UserLocalizedLabel_IsManaged\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Specifies whether the user-defined localized label for the description is managed.\" readonly=\"true\" other:internalname=\"OptionSet.Description.UserLocalizedLabel.IsManaged\" /><attr name=\"OptionSet_Description_UserLocalizedLabel_Label\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The actual text of the user-defined localized label for the description.\" readonly=\"true\" other:internalname=\"OptionSet.Description.UserLocalizedLabel.Label\" /><attr name=\"OptionSet_Description_UserLocalize");
				// The Append pieces are cut at arbitrary points, even inside names and attribute
				// values. Only their concatenation is meaningful, so editing one piece on its own
				// can break the markup across the boundary.
				script.Append("dLabel_LanguageCode\" other:supportsfilter=\"false\" xs:type=\"integer\" desc=\"The language code associated with the user-defined localized label for the description.\" readonly=\"true\" other:internalname=\"OptionSet.Description.UserLocalizedLabel.LanguageCode\" /><attr name=\"OptionSet_Description_UserLocalizedLabel_MetadataId\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The unique identifier for the metadata of the user-defined localized label for the description.\" readonly=\"true\" other:internalname=\"OptionSet.Description.UserLocalizedLabel.MetadataId\" /><attr name=\"OptionSet_DisplayName_LocalizedLabels\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Localized labels providing display names for the option set in various languages.\" readonly=\"true\" other:aggregate=\"/json/value/OptionSet/DisplayName/LocalizedLabels\" /><attr name=\"OptionSet_DisplayName_UserLocalizedLabel_HasChanged\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Indicates if the user-defined localized label for the display name has been modified.\" readonly=\"true\" other:internalname=\"OptionSet.DisplayName.UserLocalizedLabel.HasChanged\" /><attr name=\"OptionSet_DisplayName_UserLocalizedLabel_IsManaged\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Specifies whether the user-defined localized label for the display name is managed.\" readonly=\"true\" other:internalname=\"OptionSet.DisplayName.UserLocalizedLabel.IsManaged\" /><attr name=\"OptionSet_DisplayName_UserLocalizedLabel_Label\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The actual text of the user-defined localized label for the display name.\" readonly=\"true\" other:internalname=\"OptionSet.DisplayName.UserLocalizedLabel.Label\" /><attr name=\"OptionSet_DisplayName_UserLocalizedLabel_LanguageCode\" other:supportsfilter=\"false\" xs:type=\"integer\" desc=\"The language code associated with the user-defined localized label for the display name.\" readonly=\"true\" ");
				script.Append("other:internalname=\"OptionSet.DisplayName.UserLocalizedLabel.LanguageCode\" /><attr name=\"OptionSet_DisplayName_UserLocalizedLabel_MetadataId\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The unique identifier for the metadata of the user-defined localized label for the display name.\" readonly=\"true\" other:internalname=\"OptionSet.DisplayName.UserLocalizedLabel.MetadataId\" /><attr name=\"OptionSet_ExternalTypeName\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The external type name associated with the option set, if applicable.\" readonly=\"true\" other:internalname=\"OptionSet.ExternalTypeName\" /><attr name=\"OptionSet_HasChanged\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Indicates whether the option set has been modified since its creation.\" readonly=\"true\" other:internalname=\"OptionSet.HasChanged\" /><attr name=\"OptionSet_IntroducedVersion\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The version of the system in which the option set was introduced.\" readonly=\"true\" other:internalname=\"OptionSet.IntroducedVersion\" /><attr name=\"OptionSet_IsCustomizable_CanBeChanged\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Indicates whether the option set can be customized by the user.\" readonly=\"true\" other:internalname=\"OptionSet.IsCustomizable.CanBeChanged\" /><attr name=\"OptionSet_IsCustomizable_ManagedPropertyLogicalName\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The logical name of the managed property that defines whether the option set is customizable.\" readonly=\"true\" other:internalname=\"OptionSet.IsCustomizable.ManagedPropertyLogicalName\" /><attr name=\"OptionSet_IsCustomizable_Value\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Specifies if the option set is marked as customizable.\" readonly=\"true\" other:internalname=\"OptionSet.IsCustomizable.Value\" /><attr name=\"OptionSet_IsCustomOptionSet\" other:supportsfilter=\"false\" xs:type=\"b");
				script.Append("oolean\" desc=\"Specifies if the option set is custom or predefined.\" readonly=\"true\" other:internalname=\"OptionSet.IsCustomOptionSet\" /><attr name=\"OptionSet_IsGlobal\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Indicates whether the option set is global (shared across entities) or local to a specific entity.\" readonly=\"true\" other:internalname=\"OptionSet.IsGlobal\" /><attr name=\"OptionSet_IsManaged\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Specifies if the option set is part of a managed solution.\" readonly=\"true\" other:internalname=\"OptionSet.IsManaged\" /><attr name=\"OptionSet_MetadataId\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The unique identifier for the metadata of the option set.\" readonly=\"true\" other:internalname=\"OptionSet.MetadataId\" /><attr name=\"OptionSet_Name\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The name of the option set.\" readonly=\"true\" other:internalname=\"OptionSet.Name\" /><attr name=\"OptionSet_OptionSetType\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The type of the option set, defining its structure and usage.\" readonly=\"true\" other:internalname=\"OptionSet.OptionSetType\" /><attr name=\"OptionSet_ParentOptionSetName\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The name of the parent option set if the current option set is part of a hierarchical structure.\" readonly=\"true\" other:internalname=\"OptionSet.ParentOptionSetName\" /><attr name=\"TableName\" xs:type=\"string\" desc=\"The name of the table containing the attribute represented by the option set.\" readonly=\"true\" /></rsb:info><rsb:script method=\"GET\"><rsb:call op=\"picklistadoExecuteSearch\"><rsb:push /></rsb:call></rsb:script></rsb:script>");
				// Keys are upper case with their .RSD or .RSB extension, the form GetFile builds
				// from the caller's name. A key added in lower or mixed case could never be found
				// through GetFile.
				providerFiles["MULTISELECTPICKLISTATTRIBUTEMETADATA.RSD"] = script.ToString();
				script = new StringBuilder();
				// Defines the companion view that lists individual options. Its ColumnName carries
				// references="MultiSelectPickListAttributeMetaData.ColumnName", which ties each
				// option row to the key column of the view above. It has no key attribute of its
				// own. Label and description each appear as a slash-path aggregate column plus
				// separate UserLocalizedLabel columns.
				script.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"MultiSelectPickListOptions\" desc=\"Contains the values (options) for MultiSelect Picklist metadata attributes. Only available when Edition is set to CustomerService, FieldService, Marketing, ProjectOperations, or Sales.\" other:supportschangetracking=\"false\"><attr name=\"ColumnName\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The name of the column representing the multi-select picklist attribute.\" readonly=\"true\" references=\"MultiSelectPickListAttributeMetaData.ColumnName\" other:internalname=\"LogicalName\" /><attr name=\"Color\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The color associated with the picklist option, typically used for UI representation.\" readonly=\"true\" other:internalname=\"Color\" /><attr name=\"ExternalValue\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The external value associated with the picklist option, used for integration or mapping purposes.\" readonly=\"true\" other:internalname=\"ExternalValue\" /><attr name=\"HasChanged\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Indicates whether the picklist option has been modified since its creation.\" readonly=\"true\" other:internalname=\"HasChanged\" /><attr name=\"IsManaged\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Specifies whether the picklist option is part of a managed solution.\" readonly=\"true\" other:internalname=\"IsManaged\" /><attr name=\"Label_LocalizedLabels\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Localized labels providing display names for the picklist option in various languages.\" readonly=\"true\" other:aggregate=\"/json/value/OptionSet/Options/Label/LocalizedLabels\" /><attr name=\"Label_UserLocalizedLabel_HasChanged\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Indicates if the user-defined localized label for the picklist option's label has been modified.\" readonly=\"true\" ot");
				script.Append("her:internalname=\"Label.UserLocalizedLabel.HasChanged\" /><attr name=\"Label_UserLocalizedLabel_IsManaged\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Specifies whether the user-defined localized label for the picklist option's label is managed.\" readonly=\"true\" other:internalname=\"Label.UserLocalizedLabel.IsManaged\" /><attr name=\"Label_UserLocalizedLabel_Label\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The actual text of the user-defined localized label for the picklist option's label.\" readonly=\"true\" other:internalname=\"Label.UserLocalizedLabel.Label\" /><attr name=\"Label_UserLocalizedLabel_LanguageCode\" other:supportsfilter=\"false\" xs:type=\"integer\" desc=\"The language code associated with the user-defined localized label for the picklist option's label.\" readonly=\"true\" other:internalname=\"Label.UserLocalizedLabel.LanguageCode\" /><attr name=\"Label_UserLocalizedLabel_MetadataId\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The unique identifier for the metadata of the user-defined localized label for the picklist option's label.\" readonly=\"true\" other:internalname=\"Label.UserLocalizedLabel.MetadataId\" /><attr name=\"Description_LocalizedLabels\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Localized labels providing descriptions for the picklist option in various languages.\" readonly=\"true\" other:aggregate=\"/json/value/OptionSet/Options/Description/LocalizedLabels\" /><attr name=\"Description_UserLocalizedLabel_HasChanged\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Indicates if the user-defined localized label for the picklist option's description has been modified.\" readonly=\"true\" other:internalname=\"Description.UserLocalizedLabel.HasChanged\" /><attr name=\"Description_UserLocalizedLabel_IsManaged\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Specifies whether the user-defined localized label for the picklist option's description is managed");
				script.Append(".\" readonly=\"true\" other:internalname=\"Description.UserLocalizedLabel.IsManaged\" /><attr name=\"Description_UserLocalizedLabel_Label\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The actual text of the user-defined localized label for the picklist option's description.\" readonly=\"true\" other:internalname=\"Description.UserLocalizedLabel.Label\" /><attr name=\"Description_UserLocalizedLabel_LanguageCode\" other:supportsfilter=\"false\" xs:type=\"integer\" desc=\"The language code associated with the user-defined localized label for the picklist option's description.\" readonly=\"true\" other:internalname=\"Description.UserLocalizedLabel.LanguageCode\" /><attr name=\"Description_UserLocalizedLabel_MetadataId\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The unique identifier for the metadata of the user-defined localized label for the picklist option's description.\" readonly=\"true\" other:internalname=\"Description.UserLocalizedLabel.MetadataId\" /><attr name=\"MetadataId\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The unique identifier for the metadata of the picklist option.\" readonly=\"true\" other:internalname=\"MetadataId\" /><attr name=\"ParentValues\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The parent values associated with the picklist option, used when the option is part of a hierarchical structure.\" readonly=\"true\" other:internalname=\"ParentValues\" /><attr name=\"Value\" other:supportsfilter=\"false\" xs:type=\"integer\" desc=\"The numeric value assigned to the picklist option.\" readonly=\"true\" other:internalname=\"Value\" /><attr name=\"TableName\" xs:type=\"string\" desc=\"The name of the table containing the multi-select picklist attribute.\" readonly=\"true\" /></rsb:info><rsb:script method=\"GET\"><rsb:call op=\"picklistadoExecuteSearch\"><rsb:push /></rsb:call></rsb:script></rsb:script>");
				providerFiles["MULTISELECTPICKLISTOPTIONS.RSD"] = script.ToString();
				script = new StringBuilder();
				// Has the same column list and GET operation as the multi-select attribute view,
				// with its own title, description and TableName text.
				script.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"PickListAttributeMetaData\" desc=\"Holds metadata for attributes of the Picklist type, detailing their options and configuration. Only available when Edition is set to CustomerService, FieldService, Marketing, ProjectOperations, or Sales.\" other:supportschangetracking=\"false\"><attr name=\"ColumnName\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The name of the column representing the picklist attribute within the table.\" readonly=\"true\" key=\"true\" other:internalname=\"LogicalName\" /><attr name=\"MetadataId\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The unique identifier for the metadata of the picklist attribute.\" readonly=\"true\" other:internalname=\"MetadataId\" /><attr name=\"OptionSet_Description_LocalizedLabels\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Localized labels providing descriptions for the option set in various languages.\" readonly=\"true\" other:aggregate=\"/json/value/OptionSet/Description/LocalizedLabels\" /><attr name=\"OptionSet_Description_UserLocalizedLabel_HasChanged\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Indicates if the user-defined localized label for the description has been modified.\" readonly=\"true\" other:internalname=\"OptionSet.Description.UserLocalizedLabel.HasChanged\" /><attr name=\"OptionSet_Description_UserLocalizedLabel_IsManaged\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Specifies whether the user-defined localized label for the description is managed.\" readonly=\"true\" other:internalname=\"OptionSet.Description.UserLocalizedLabel.IsManaged\" /><attr name=\"OptionSet_Description_UserLocalizedLabel_Label\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The actual text of the user-defined localized label for the description.\" readonly=\"true\" other:internalname=\"OptionSet.Description.UserLocalizedLabel.Label\" /><attr name=\"OptionSet_Descr");
				script.Append("iption_UserLocalizedLabel_LanguageCode\" other:supportsfilter=\"false\" xs:type=\"integer\" desc=\"The language code associated with the user-defined localized label for the description.\" readonly=\"true\" other:internalname=\"OptionSet.Description.UserLocalizedLabel.LanguageCode\" /><attr name=\"OptionSet_Description_UserLocalizedLabel_MetadataId\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The unique identifier for the metadata of the user-defined localized label for the description.\" readonly=\"true\" other:internalname=\"OptionSet.Description.UserLocalizedLabel.MetadataId\" /><attr name=\"OptionSet_DisplayName_LocalizedLabels\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Localized labels providing display names for the option set in various languages.\" readonly=\"true\" other:aggregate=\"/json/value/OptionSet/DisplayName/LocalizedLabels\" /><attr name=\"OptionSet_DisplayName_UserLocalizedLabel_HasChanged\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Indicates if the user-defined localized label for the display name has been modified.\" readonly=\"true\" other:internalname=\"OptionSet.DisplayName.UserLocalizedLabel.HasChanged\" /><attr name=\"OptionSet_DisplayName_UserLocalizedLabel_IsManaged\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Specifies whether the user-defined localized label for the display name is managed.\" readonly=\"true\" other:internalname=\"OptionSet.DisplayName.UserLocalizedLabel.IsManaged\" /><attr name=\"OptionSet_DisplayName_UserLocalizedLabel_Label\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The actual text of the user-defined localized label for the display name.\" readonly=\"true\" other:internalname=\"OptionSet.DisplayName.UserLocalizedLabel.Label\" /><attr name=\"OptionSet_DisplayName_UserLocalizedLabel_LanguageCode\" other:supportsfilter=\"false\" xs:type=\"integer\" desc=\"The language code associated with the user-defined localized label for the display name.\"");
				script.Append(" readonly=\"true\" other:internalname=\"OptionSet.DisplayName.UserLocalizedLabel.LanguageCode\" /><attr name=\"OptionSet_DisplayName_UserLocalizedLabel_MetadataId\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The unique identifier for the metadata of the user-defined localized label for the display name.\" readonly=\"true\" other:internalname=\"OptionSet.DisplayName.UserLocalizedLabel.MetadataId\" /><attr name=\"OptionSet_ExternalTypeName\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The external type name associated with the option set, if applicable.\" readonly=\"true\" other:internalname=\"OptionSet.ExternalTypeName\" /><attr name=\"OptionSet_HasChanged\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Indicates whether the option set has been modified since its creation.\" readonly=\"true\" other:internalname=\"OptionSet.HasChanged\" /><attr name=\"OptionSet_IntroducedVersion\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The version of the system in which the option set was introduced.\" readonly=\"true\" other:internalname=\"OptionSet.IntroducedVersion\" /><attr name=\"OptionSet_IsCustomizable_CanBeChanged\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Indicates whether the option set can be customized by the user.\" readonly=\"true\" other:internalname=\"OptionSet.IsCustomizable.CanBeChanged\" /><attr name=\"OptionSet_IsCustomizable_ManagedPropertyLogicalName\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The logical name of the managed property that defines whether the option set is customizable.\" readonly=\"true\" other:internalname=\"OptionSet.IsCustomizable.ManagedPropertyLogicalName\" /><attr name=\"OptionSet_IsCustomizable_Value\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Specifies if the option set is marked as customizable.\" readonly=\"true\" other:internalname=\"OptionSet.IsCustomizable.Value\" /><attr name=\"OptionSet_IsCustomOptionSet\" other:supportsfilter=\"");
				script.Append("false\" xs:type=\"boolean\" desc=\"Specifies if the option set is custom or predefined.\" readonly=\"true\" other:internalname=\"OptionSet.IsCustomOptionSet\" /><attr name=\"OptionSet_IsGlobal\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Indicates whether the option set is global (shared across entities) or local to a specific entity.\" readonly=\"true\" other:internalname=\"OptionSet.IsGlobal\" /><attr name=\"OptionSet_IsManaged\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Specifies if the option set is part of a managed solution.\" readonly=\"true\" other:internalname=\"OptionSet.IsManaged\" /><attr name=\"OptionSet_MetadataId\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The unique identifier for the metadata of the option set.\" readonly=\"true\" other:internalname=\"OptionSet.MetadataId\" /><attr name=\"OptionSet_Name\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The name of the option set.\" readonly=\"true\" other:internalname=\"OptionSet.Name\" /><attr name=\"OptionSet_OptionSetType\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The type of the option set, defining its structure and usage.\" readonly=\"true\" other:internalname=\"OptionSet.OptionSetType\" /><attr name=\"OptionSet_ParentOptionSetName\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The name of the parent option set if the current option set is part of a hierarchical structure.\" readonly=\"true\" other:internalname=\"OptionSet.ParentOptionSetName\" /><attr name=\"TableName\" xs:type=\"string\" desc=\"The name of the table containing the picklist attribute.\" readonly=\"true\" /></rsb:info><rsb:script method=\"GET\"><rsb:call op=\"picklistadoExecuteSearch\"><rsb:push /></rsb:call></rsb:script></rsb:script>");
				// Each of the four view keys is the script's title upper-cased with .RSD added;
				// for example, PickListAttributeMetaData becomes PICKLISTATTRIBUTEMETADATA.RSD.
				providerFiles["PICKLISTATTRIBUTEMETADATA.RSD"] = script.ToString();
				script = new StringBuilder();
				// Option view for plain picklists. Unlike the multi-select option view, it exposes
				// the description's user label as one aggregate column,
				// Description_UserLocalizedLabel. The multi-select view uses separate HasChanged,
				// IsManaged, Label, LanguageCode and MetadataId columns instead, so the two option
				// views do not share a column list.
				script.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"PickListOptions\" desc=\"Stores option values for Picklist metadata attributes, providing details for enumerated selections. Only available when Edition is set to CustomerService, FieldService, Marketing, ProjectOperations, or Sales.\" other:supportschangetracking=\"false\"><attr name=\"ColumnName\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The name of the column representing the picklist attribute.\" readonly=\"true\" references=\"PickListAttributeMetaData.ColumnName\" other:internalname=\"LogicalName\" /><attr name=\"Color\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The color associated with the picklist option, typically used for visual representation in the UI.\" readonly=\"true\" other:internalname=\"Color\" /><attr name=\"ExternalValue\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"An external value associated with the picklist option, useful for integration or mapping purposes.\" readonly=\"true\" other:internalname=\"ExternalValue\" /><attr name=\"HasChanged\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Indicates whether the picklist option has been modified since its creation.\" readonly=\"true\" other:internalname=\"HasChanged\" /><attr name=\"IsManaged\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Specifies whether the picklist option is part of a managed solution.\" readonly=\"true\" other:internalname=\"IsManaged\" /><attr name=\"Label_LocalizedLabels\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Localized labels providing display names for the picklist option in various languages.\" readonly=\"true\" other:aggregate=\"/json/value/OptionSet/Options/Label/LocalizedLabels\" /><attr name=\"Label_UserLocalizedLabel_HasChanged\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Indicates whether the user-defined localized label for the picklist option has been modified.\" readonly=\"true\" o");
				script.Append("ther:internalname=\"Label.UserLocalizedLabel.HasChanged\" /><attr name=\"Label_UserLocalizedLabel_IsManaged\" other:supportsfilter=\"false\" xs:type=\"boolean\" desc=\"Specifies whether the user-defined localized label for the picklist option is managed.\" readonly=\"true\" other:internalname=\"Label.UserLocalizedLabel.IsManaged\" /><attr name=\"Label_UserLocalizedLabel_Label\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The actual text of the user-defined localized label for the picklist option.\" readonly=\"true\" other:internalname=\"Label.UserLocalizedLabel.Label\" /><attr name=\"Label_UserLocalizedLabel_LanguageCode\" other:supportsfilter=\"false\" xs:type=\"integer\" desc=\"The language code associated with the user-defined localized label for the picklist option.\" readonly=\"true\" other:internalname=\"Label.UserLocalizedLabel.LanguageCode\" /><attr name=\"Label_UserLocalizedLabel_MetadataId\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The unique identifier for the metadata of the user-defined localized label for the picklist option.\" readonly=\"true\" other:internalname=\"Label.UserLocalizedLabel.MetadataId\" /><attr name=\"Description_LocalizedLabels\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"Localized labels providing descriptions for the picklist option in various languages.\" readonly=\"true\" other:aggregate=\"/json/value/OptionSet/Options/Description/LocalizedLabels\" /><attr name=\"Description_UserLocalizedLabel\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The user-defined localized label for the description of the picklist option.\" readonly=\"true\" other:aggregate=\"/json/value/OptionSet/Options/Description/UserLocalizedLabel\" /><attr name=\"MetadataId\" other:supportsfilter=\"false\" xs:type=\"string\" desc=\"The unique identifier for the metadata of the picklist option.\" readonly=\"true\" other:internalname=\"MetadataId\" /><attr name=\"ParentValues\" other:supportsfilter=\"false\" xs:t");
				script.Append("ype=\"string\" desc=\"The parent values associated with the picklist option, used when the option is part of a hierarchical structure.\" readonly=\"true\" other:internalname=\"ParentValues\" /><attr name=\"Value\" other:supportsfilter=\"false\" xs:type=\"integer\" desc=\"The numeric value assigned to the picklist option.\" readonly=\"true\" other:internalname=\"Value\" /><attr name=\"TableName\" xs:type=\"string\" desc=\"The name of the table containing the picklist attribute.\" readonly=\"true\" /></rsb:info><rsb:script method=\"GET\"><rsb:call op=\"picklistadoExecuteSearch\"><rsb:push /></rsb:call></rsb:script></rsb:script>");
				providerFiles["PICKLISTOPTIONS.RSD"] = script.ToString();
				// From here on, each script fits in one literal. The SYS_ .RSD entries are system
				// tables: each names its inputs and outputs in rsb:info and hands the work to one
				// operation through rsb:push or rsb:call. This one takes any input and any output,
				// marked with the * name.
				providerFiles["SYS_CALL.RSD"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_call\" description=\"This is a system table which allows you to call a stored procedure. Normally you do not need to use this table directly.\"><input name=* description=\"The query we want to execute.\" /><output name=* description=\"The query result.\" /></rsb:info><rsb:push op=\"dynamics365adoExecProcedure\" /></rsb:script>";
				// Sets _input.prefix before the call and passes _input through the in attribute,
				// so the operation receives that prefix along with the caller's input.
				providerFiles["SYS_CONNECT.RSD"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Connect\" description=\"This is a system table that you can use to test a connection.\"></rsb:info><rsb:set attr=\"_input.prefix\" value=\"odata\" /><rsb:call op=\"dynamics365adoTestConnection\" in=\"_input\"></rsb:call></rsb:script>";
				// One file serves four methods. GET, MERGE, POST and DELETE each have their own
				// rsb:script block that calls a different operation, so the requested method
				// selects the read, update, insert or delete path. Table is the only required
				// input.
				providerFiles["SYS_DATA.RSD"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified OData service. Normally you do not use this table directly. It is used when you access data from Dynamics NAV.\"><input name=\"*\" desc=\"Input varies depending on the table.\" /><input name=\"Table\" desc=\"The name of the table.\" required=\"true\" /></rsb:info><rsb:script method=\"GET\"><rsb:call op=\"dynamics365adoExecuteSearch\" in=\"_input\"><rsb:push /></rsb:call></rsb:script><rsb:script method=\"MERGE\"><rsb:call op=\"dynamics365adoExecuteUpdate\" input=\"_input\"><rsb:push /></rsb:call></rsb:script><rsb:script method=\"POST\"><rsb:call op=\"dynamics365adoExecuteInsert\" input=\"_input\"><rsb:push /></rsb:call></rsb:script><rsb:script method=\"DELETE\"><rsb:call op=\"dynamics365adoExecuteDelete\" input=\"_input\"><rsb:push /></rsb:call></rsb:script></rsb:script>";
				// Lists index columns for a table by pushing a core operation rather than a
				// provider-named one. The attr list fixes the output columns, with IsUnique and
				// IsPrimary typed as boolean.
				providerFiles["SYS_INDEXES.RSD"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\"><attr name=\"IndexName\" desc=\"The name of the index.\" /><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"IsUnique\" xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\" /><attr name=\"IsPrimary\" xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\" /><attr name=\"Type\" desc=\"The type of the column.\" /><attr name=\"SortOrder\" desc=\"The order used in the collation of the index.\" /><input name=\"TableName\" desc=\"The name of the table to list indexes for.\" /></rsb:info><rsb:push op=\"coreListIndexes\" /></rsb:script>";
				// Lists the parameters of a procedure. The next entry lists the procedures
				// themselves, and together with sys_call these make up the procedure side of the
				// system tables.
				providerFiles["SYS_SPPARAMS.RSD"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_ProcedureParameters\" description=\"This is a system table that provides a list of available parameters for a specified procedure.\"></rsb:info><rsb:call op=\"dynamics365adoListProcedureParams\"><rsb:push /></rsb:call></rsb:script>";
				providerFiles["SYS_SPS.RSD"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_sps\" description=\"This lists the available procedures.\"><input name=\"procedureName\" description=\"The name of procedures\" /><output name=* description=\"The parameter of procedures.\" /></rsb:info><rsb:push op=\"dynamics365adoListProcedures\" /></rsb:script>";
				// ColumnType's description enumerates the column kinds the listing reports. IsKey
				// and IsReadOnly are the only columns typed as boolean.
				providerFiles["SYS_TABLECOLUMNS.RSD"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tablecolumns\" description=\"This script lists the table columns.\"><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" /><attr name=\"SystemDataType\" desc=\"The data type of the column.\" /><attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" /><attr name=\"Description\" desc=\"The description of the column.\" /><attr name=\"ColumnType\" desc=\"The type of column. SYSTEM for base entity columns, LINKEDCOLUMN for linked columns, NAVIGATIONKEY, foreign keys on navigation views, REFERENCECOLUMN for reference columns, NAVIGATIONPARENTCOLUMN for navigation columns\" /><input name=\"TableName\" desc=\"The name of the table to describe.\" /></rsb:info><rsb:call op=\"dynamics365adoListColumns\"><rsb:push /></rsb:call></rsb:script>";
				// The GET block pushes two operations in order, tables then views, so a single
				// query returns both.
				providerFiles["SYS_TABLES.RSD"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tables\" description=\"This lists the available tables.\"><attr name=\"Id\" /><attr name=\"SchemaName\" /><attr name=\"CatalogName\" /><attr name=\"TableType#\" /><attr name=\"TableName\" desc=\"The name of the table.\" /></rsb:info><rsb:script method=\"GET\"><rsb:push op=\"dynamics365adoListTables\" /><rsb:push op=\"dynamics365adoListViews\" /></rsb:script></rsb:script>";
				// The .RSB entries are procedures rather than tables: they declare input and
				// output parameters instead of attr columns. This one requires FromTable and
				// ToNavigationProperty, while the source and target are each given either by Id or
				// by full URL.
				providerFiles["CREATEASSOCIATION.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"CreateAssociation\" description=\"Creates an association between two entities using the specified navigation property. This procedure is essential for linking related entities dynamically and requires the IncludeNavigationProperties connection property to be enabled.\"><input name=\"FromId\" description=\"The unique identifier of the entity for which you are creating an association. This is essential to link the source entity to the target.\" /><input name=\"UrlId\" description=\"The full URL of the source resource for creating the association. This is required when the navigation property is abstract or when specifying a child type in cases where the navigation property entity type serves as a base type.\" /><input name=\"FromTable\" description=\"The name of the table containing the source entity. For example, if the FromId corresponds to an entity in the Customers table, set this parameter to 'Customers'.\" required=\"true\" /><input name=\"ToNavigationProperty\" description=\"The name of the navigation property on which the association is being created. This value can be retrieved from the ListNavigationProperties function.\" required=\"true\" /><input name=\"ToId\" description=\"The unique identifier of the target navigation entity. This ID should come from the table associated with the specified navigation property.\" /><input name=\"ToUrlId\" description=\"The full URL of the target resource to be associated. This is required when the navigation property is abstract or when specifying a child type in cases where the navigation property entity type serves as a base type.\" /><output name=\"Success\" description=\"Indicates whether the operation was successful. Returns true if the association was created successfully; otherwise, returns false.\" xs:type=\"boolean\" /></rsb:info><rsb:call op=\"dynamics365adoCreateAssociations\"><rsb:push /></rsb:call></rsb:script>";
				// Sets four _input values to the same operation names that SYS_DATA.RSD uses for
				// GET, MERGE, POST and DELETE, then pushes a core schema operation. These four
				// strings are separate copies of the names in SYS_DATA.RSD, so a change to one
				// place leaves the other unchanged.
				providerFiles["CREATESCHEMA.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"CreateSchema\" desc=\"Generates a schema file for a specified table or view, providing a structural blueprint for data organization.\"><input name=\"TableName\" desc=\"The name of the table or view for which the schema is being created. This parameter determines the structure to be exported.\" required=\"True\" /><input name=\"FileName\" desc=\"The complete file path and name where the schema file will be saved. For example, 'C:\\\\Users\\\\User\\\\Desktop\\\\D365\\\\Contents.rsd'.\" /><input name=\"FileStream\" desc=\"An output stream instance to which the schema file data is written. This is used only if the FileName parameter is not specified.\" streamoutput=\"true\" /><output name=\"FileData\" desc=\"The schema file data, encoded in Base64, if neither FileName nor FileStream inputs are provided. This allows the schema to be retrieved directly as a Base64-encoded string.\" /><output name=\"Result\" desc=\"Indicates whether the schema was successfully generated and downloaded. Returns true for success and false otherwise.\" /></rsb:info><rsb:set attr=\"_input.getop\" value=\"dynamics365adoExecuteSearch\" /><rsb:set attr=\"_input.mergeop\" value=\"dynamics365adoExecuteUpdate\" /><rsb:set attr=\"_input.postop\" value=\"dynamics365adoExecuteInsert\" /><rsb:set attr=\"_input.deleteop\" value=\"dynamics365adoExecuteDelete\" /><rsb:push op=\"coreCreateSchema\" /></rsb:script>";
				// TableName is the single required input; the outputs are a success flag and a
				// message.
				providerFiles["ENABLECHANGETRACKING.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"EnableChangeTracking\" description=\"Enables change tracking on an entity, allowing incremental updates and efficient data synchronization. Note: This feature is irreversible once activated.\"><input name=\"TableName\" description=\"The name of the table for which change tracking should be enabled. This must be a valid table within the database.\" xs:type=\"string\" required=\"true\" /><output name=\"Success\" description=\"Indicates whether the operation to enable change tracking was successful. Returns true if successful; otherwise, false.\" xs:type=\"bool\" /><output name=\"Message\" description=\"Provides details about any errors encountered during the operation. If no errors occurred, this is empty.\" xs:type=\"string\" /></rsb:info><rsb:call op=\"dynamics365adoEnableChangeTracking\"><rsb:push /></rsb:call></rsb:script>";
				providerFiles["GETADMINCONSENTURL.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetAdminConsentURL\" description=\"Retrieves the admin consent URL required for granting domain-wide access to the application by an administrator. Necessary when using custom OAuth credentials.\"><input name=\"CallbackUrl\" description=\"The URL to which the user is redirected after authorizing your application. This must match the Reply URL configured in the Azure Active Directory application settings.\" /><input name=\"State\" description=\"A value used to maintain state between the request and the callback. This should match the value you sent when requesting the authorization code to ensure security.\" /><output name=\"URL\" desc=\"The generated authorization URL that the user must visit in a web browser to grant consent and obtain the verifier token for your application.\" /></rsb:info><rsb:push op=\"dynamics365adoGetAdminConsentURL\" /></rsb:script>";
				// AuthMode defaults to APP here. REFRESHOAUTHACCESSTOKEN.RSB below calls this same
				// operation.
				providerFiles["GETOAUTHACCESSTOKEN.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAccessToken\" description=\"Fetches the OAuth Access Token, which is used to authenticate and authorize API calls made to Dynamics 365.\"><input name=\"AuthMode\" description=\"Specifies the type of authentication being used. Use 'App' for Windows applications or 'Web' for web-based applications.\" default=\"APP\" /><input name=\"Verifier\" description=\"The verifier token returned by the service, required to obtain the access token. This is needed only when using the 'Web' authentication mode and is obtained by navigating to the URL provided by the GetOAuthAuthorizationUrl function.\" /><input name=\"CallbackUrl\" description=\"The URL to which the user is redirected after authorizing your application. This must match the Reply URL configured in the application's Azure AD settings.\" /><input name=\"State\" description=\"A value used to maintain application state between the authorization request and response. This value is echoed back by the Dynamics authorization server and can be used for purposes such as resource redirection, nonce generation, and cross-site request forgery mitigation.\" /><input name=\"Prompt\" description=\"Determines the behavior of the authentication prompt. Defaults to 'select_account' to prompt the user to select an account. Use 'None' for no prompt, 'login' to force credential entry, or 'consent' to trigger the OAuth consent dialog for granting permissions.\" /><output name=\"OAuthAccessToken\" description=\"The OAuth Access Token issued upon successful authentication. This token is used to access protected resources.\" /><output name=\"OAuthRefreshToken\" description=\"An OAuth Refresh Token that can be used to obtain a new access token without requiring the user to reauthenticate.\" /><output name=\"ExpiresIn\" description=\"The duration, in seconds, for which the access token is valid before it expires.\" /></rsb:info><rsb:call op=\"dynamics365adoGetOAuthAccessToken\"><rsb:push /></rsb:call></rsb:script>";
				providerFiles["GETOAUTHAUTHORIZATIONURL.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAuthorizationUrl\" description=\"Retrieves the OAuth Authorization URL, allowing the client to direct the user's browser to the authorization server and initiate the OAuth process.\"><input name=\"CallbackURL\" description=\"The URL to which the user is redirected after authorizing your application. This must match the Reply URL configured in the Azure Active Directory application settings.\" /><input name=\"State\" description=\"A value used to maintain application state between the authorization request and response. This value is echoed back by the Dynamics authorization server and can be used for purposes such as redirecting the user to the correct resource, nonce generation, and mitigating cross-site request forgery attacks.\" /><input name=\"Prompt\" description=\"Determines the behavior of the authentication prompt. Defaults to 'select_account', which prompts the user to select an account. Use 'None' for no prompt, 'login' to force credential entry, or 'consent' to trigger the OAuth consent dialog for granting app permissions.\" /><output name=\"Url\" description=\"The generated authorization URL that the user must open to grant permission and authorize your application.\" /></rsb:info><rsb:call op=\"dynamics365adoGetOAuthAuthorizationURL\"><rsb:push /></rsb:call></rsb:script>";
				providerFiles["LISTASSOCIATIONS.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"ListAssociations\" description=\"Lists all associations for a specified table and its related navigation properties. Requires the IncludeNavigationProperties connection property to be enabled.\"><input name=\"FromId\" description=\"The unique identifier of the entity for which you want to list associations. This helps specify the source entity.\" /><input name=\"UrlId\" description=\"An alternative to using FromId, representing the full URL of the resource for which associations are being listed. This is required when the navigation property is abstract or when specifying child types of a base-type navigation property entity.\" /><input name=\"FromTable\" description=\"The name of the table containing the source entity. For example, if the FromId corresponds to an entity in the 'Customers' table, set this parameter to 'Customers'.\" required=\"true\" /><input name=\"NavigationProperty\" description=\"The navigation property associated with the entity for which you want to list associations. This can be obtained using the ListNavigationProperties function.\" required=\"true\" /><output name=\"uri\" description=\"The URL of the associated resource, providing a direct link to the related entity.\" /></rsb:info><rsb:call op=\"dynamics365adoListAssociations\"><rsb:push /></rsb:call></rsb:script>";
				// Both this procedure and LISTASSOCIATIONS.RSB require their table input. The
				// navigation property names this one returns are the values CreateAssociation,
				// ListAssociations and RemoveAssociation take.
				providerFiles["LISTNAVIGATIONPROPERTIES.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"ListNavigationProperties\" description=\"Displays the navigation properties for a specified table, showing their relationships with associated tables. Useful for defining entity associations and dependencies.\"><input name=\"TableName\" description=\"The name of the table for which you want to list navigation properties. This table must exist in the database.\" required=\"true\" /><output name=\"Name\" description=\"The name of the navigation property associated with the specified table. Navigation properties define relationships to other entities.\" /><output name=\"AssociatedTable\" description=\"The name of the table that is related to the specified table through the navigation property.\" /></rsb:info><rsb:call op=\"dynamics365adoListNavigations\"><rsb:push /></rsb:call></rsb:script>";
				// Reuses the access-token operation from GETOAUTHACCESSTOKEN.RSB, but first sets
				// _input.GrantType to REFRESH and authMode to WEB. These two preset values and the
				// required refresh-token input are what set it apart from that procedure.
				providerFiles["REFRESHOAUTHACCESSTOKEN.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"RefreshOAuthAccessToken\" description=\"Refreshes an expired OAuth Access Token to maintain continuous authenticated access to Dynamics 365 resources without requiring reauthorization from the user.\"><input name=\"OAuthRefreshToken\" desc=\"The OAuth Refresh Token obtained from the original authorization code exchange. This token is used to request a new access token without requiring user reauthentication.\" required=true /><output name=\"OAuthAccessToken\" desc=\"The new OAuth Access Token issued by the service, used to authenticate and access protected resources.\" /><output name=\"OAuthRefreshToken\" desc=\"A new OAuth Refresh Token that can be used to obtain additional access tokens as needed.\" /><output name=\"ExpiresIn\" desc=\"The duration, in seconds, for which the new access token remains valid before expiring.\" /></rsb:info><rsb:set attr=\"_input.GrantType\" value=\"REFRESH\" /><rsb:set attr=\"authMode\" value=\"WEB\" /><rsb:call op=\"dynamics365adoGetOAuthAccessToken\"><rsb:push /></rsb:call></rsb:script>";
				// Mirrors CREATEASSOCIATION.RSB with the same inputs and the same two required
				// ones, but calls the removal operation.
				providerFiles["REMOVEASSOCIATION.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"RemoveAssociation\" description=\"Deletes an association between two entities based on a specified navigation property. This requires the IncludeNavigationProperties connection property to be enabled.\"><input name=\"FromId\" description=\"The unique identifier of the source entity for which you are removing an association. This helps specify the source entity involved in the relationship.\" /><input name=\"UrlId\" description=\"An alternative to specifying the FromId. This is the full URL of the resource for which the association is being removed. It is required when the navigation property is abstract or when specifying child types for base-type navigation properties.\" /><input name=\"FromTable\" description=\"The name of the table containing the source entity for which you are removing an association. For example, if the FromId corresponds to an entity in the 'Customers' table, set this parameter to 'Customers'.\" required=\"true\" /><input name=\"ToNavigationProperty\" description=\"The name of the navigation property for which the association is being removed. This value can be retrieved using the ListNavigationProperties function.\" required=\"true\" /><input name=\"ToId\" description=\"The unique identifier of the target entity in the association. This ID should come from the table related to the specified navigation property.\" /><input name=\"ToUrlId\" description=\"An alternative to specifying the ToId. This is the full URL of the target resource in the association. It is required when the navigation property is abstract or when specifying child types for base-type navigation properties.\" /><output name=\"Success\" description=\"Indicates whether the operation to remove the association was successful. Returns true if successful; otherwise, returns false.\" xs:type=\"boolean\" /></rsb:info><rsb:call op=\"dynamics365adoRemoveAssociations\"><rsb:push /></rsb:call></rsb:script>";
				// The three SYS_ procedures here carry other:ishidden="true" and an empty
				// description. This one and SYS_INSTALLTRIALLICENSE.RSB push the same core license
				// operation and differ only in their inputs: a product key here, a name and email
				// there, with FileLocation required in both.
				providerFiles["SYS_ACTIVATELICENSE.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>";
				// CacheType lists its allowed values in the values attribute, and Name narrows the
				// clear to one table or procedure.
				providerFiles["SYS_CLEARMETADATACACHE.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>";
				providerFiles["SYS_INSTALLTRIALLICENSE.RSB"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>";
				// The last entry, marked other:isinternal="true", has rsb:info only and no
				// operation. It declares one NextPageToken column of size 255, tagged
				// other:extension="api_call".
				providerFiles["SYS_EXTENSIONCOLUMNS.RSD"] = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>";
			}
			/// <summary>
			/// Creates the view-row list, stores it in AllViewRows under the same upper-cased set
			/// key the static constructor uses for files, then fills it. The static constructor
			/// calls this first; AllViewRows already exists at that point because of its field
			/// initializer.
			/// </summary>
			private static void InitializeViewRows()
			{
				List<string[]> rows = new List<string[]>();
				
				// The list is stored before it is filled. The map keeps the reference, so the rows
				// added next are the ones OpenSet later hands out.
				AllViewRows["Dynamics365".ToUpper()] = rows;
				
				AddViewRows(rows);
			}
			/// <summary>
			/// Adds one row per view script, four in all, in the order the static constructor adds
			/// those scripts. All four local list names refer to the list passed in, so every row
			/// lands in that one list at indexes 0 to 3.
			/// </summary>
			private static void AddViewRows(List<string[]> rows)
			{
				List<string[]> attributeRows = rows;
				// Each row has seven slots: slot 0 holds the kind, VIEW, and slots 1 to 6 hold
				// three name and value pairs. Here title pairs with
				// MultiSelectPickListAttributeMetaData, desc with the view's description, and
				// other:supportschangetracking with false. These are the same three attributes the
				// matching script's rsb:info carries.
				string[] row = new string[7];
				row[0] = "VIEW";
				row[1] = "title";
				row[2] = "MultiSelectPickListAttributeMetaData";
				row[3] = "desc";
				// This description is a separate copy of the desc text inside the script, so the
				// two stay equal only if both are edited.
				row[4] = "Stores metadata for attributes with a MultiSelect OptionSet type. This metadata is only available when Edition is set to CustomerService, FieldService, Marketing, ProjectOperations, or Sales.";
				row[5] = "other:supportschangetracking";
				row[6] = "false";
				attributeRows.Add(row);
				List<string[]> optionRows = rows;
				// A fresh array is needed before each row. The list holds references, so refilling
				// the previous array would overwrite the row already added.
				row = new string[7];
				row[0] = "VIEW";
				row[1] = "title";
				row[2] = "MultiSelectPickListOptions";
				row[3] = "desc";
				// Matches the desc of the MultiSelectPickListOptions script; as in every row, the
				// view's title sits at slot 2.
				row[4] = "Contains the values (options) for MultiSelect Picklist metadata attributes. Only available when Edition is set to CustomerService, FieldService, Marketing, ProjectOperations, or Sales.";
				row[5] = "other:supportschangetracking";
				row[6] = "false";
				optionRows.Add(row);
				List<string[]> picklistRows = rows;
				row = new string[7];
				row[0] = "VIEW";
				row[1] = "title";
				// Same layout as the rows above; title and desc repeat the
				// PickListAttributeMetaData script's rsb:info.
				row[2] = "PickListAttributeMetaData";
				row[3] = "desc";
				row[4] = "Holds metadata for attributes of the Picklist type, detailing their options and configuration. Only available when Edition is set to CustomerService, FieldService, Marketing, ProjectOperations, or Sales.";
				row[5] = "other:supportschangetracking";
				row[6] = "false";
				picklistRows.Add(row);
				List<string[]> picklistOptionRows = rows;
				row = new string[7];
				row[0] = "VIEW";
				row[1] = "title";
				// The last of the four rows, for PickListOptions, leaves the list with rows at
				// indexes 0 to 3 in script order.
				row[2] = "PickListOptions";
				row[3] = "desc";
				row[4] = "Stores option values for Picklist metadata attributes, providing details for enumerated selections. Only available when Edition is set to CustomerService, FieldService, Marketing, ProjectOperations, or Sales.";
				row[5] = "other:supportschangetracking";
				row[6] = "false";
				picklistOptionRows.Add(row);
			}
		}
	
}
