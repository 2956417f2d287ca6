/*
 * Builds an in-memory catalog of numbered metadata entries, each pairing a MetadataKey with an
 * AttributeKind and a value, and answers lookups by key. The constructor fills the catalog once.
 * Most values are literals or ProductSettings properties. The rest are integer bit masks from
 * private helpers, which test a list of names or operators and OR one bit into the result for each
 * name found. Those helper lists come from ProductSettings, OperationRegistry.OptionMap,
 * ProviderInfo or fixed literals. A second set of internal static helpers takes a DataConnection,
 * builds masks or a "Y"/"N" answer from the features it enables, and stores nothing in the
 * catalog.
 */
namespace QueryEngine
{
	internal sealed class MetadataCatalog
	{
		/// <summary>
		/// Entries in the order AddEntry appended them. The list is created by the first AddEntry
		/// call, and FindEntry scans it from the front.
		/// </summary>
		private System.Collections.Generic.List<AttributeValue> entries;

		/// <summary>
		/// Appends every entry in one fixed sequence. Each helper-derived mask is computed once,
		/// here, so later changes to the options or settings it reads do not reach an existing
		/// catalog. In the calls shown, kinds 1 and 2 carry strings and kinds 3 and 4 carry boxed
		/// numbers.
		/// </summary>
		public MetadataCatalog()
		{
			AddEntry((MetadataKey)18, (AttributeKind)1, ProductSettings.ProductVersion);
			AddEntry((MetadataKey)116, (AttributeKind)3, (object)0);
			AddEntry((MetadataKey)10021, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)120, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)121, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)135, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)76, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)5, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)6, (AttributeKind)1, ProductSettings.ProductDescription);
			AddEntry((MetadataKey)77, (AttributeKind)1, ProductSettings.ShortVersion);
			AddEntry((MetadataKey)7, (AttributeKind)1, ProductSettings.BuildVersion);
			AddEntry((MetadataKey)144, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)145, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)146, (AttributeKind)4, (object)1);
			AddEntry((MetadataKey)147, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)84, (AttributeKind)3, (object)0);
			AddEntry((MetadataKey)81, (AttributeKind)4, (object)15);
			AddEntry((MetadataKey)149, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)150, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)151, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)10022, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)1, (AttributeKind)3, (object)0);
			AddEntry((MetadataKey)0, (AttributeKind)3, (object)0);
			AddEntry((MetadataKey)152, (AttributeKind)4, (object)1);
			AddEntry((MetadataKey)10, (AttributeKind)1, ProductSettings.FileVersion);
			AddEntry((MetadataKey)153, (AttributeKind)4, (object)2);
			AddEntry((MetadataKey)154, (AttributeKind)4, (object)3);
			AddEntry((MetadataKey)11, (AttributeKind)1, "N");
			AddEntry((MetadataKey)14, (AttributeKind)1, "\\");
			AddEntry((MetadataKey)167, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)168, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)20, (AttributeKind)1, "N");
			AddEntry((MetadataKey)19, (AttributeKind)1, "N");
			AddEntry((MetadataKey)82, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)10004, (AttributeKind)1, "");
			AddEntry((MetadataKey)22, (AttributeKind)3, (object)0);
			AddEntry((MetadataKey)23, (AttributeKind)3, (object)2);
			AddEntry((MetadataKey)24, (AttributeKind)3, (object)2);
			AddEntry((MetadataKey)10001, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)10002, (AttributeKind)1, "N");
			AddEntry((MetadataKey)36, (AttributeKind)1, "N");
			AddEntry((MetadataKey)37, (AttributeKind)1, "N");
			AddEntry((MetadataKey)111, (AttributeKind)1, "N");
			AddEntry((MetadataKey)85, (AttributeKind)3, (object)4);
			AddEntry((MetadataKey)44, (AttributeKind)4, (object)1);
			AddEntry((MetadataKey)72, (AttributeKind)4, (object)15);
			AddEntry((MetadataKey)117, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)86, (AttributeKind)4, (object)39403);
			AddEntry((MetadataKey)114, (AttributeKind)3, (object)1);
			AddEntry((MetadataKey)41, (AttributeKind)1, ".");
			AddEntry((MetadataKey)87, (AttributeKind)2, "Y");
			AddEntry((MetadataKey)74, (AttributeKind)3, (object)2);
			AddEntry((MetadataKey)127, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)128, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)129, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)130, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)131, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)132, (AttributeKind)4, (object)1);
			AddEntry((MetadataKey)133, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)170, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)136, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)137, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)138, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)139, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)140, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)141, (AttributeKind)4, (object)1);
			AddEntry((MetadataKey)142, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)143, (AttributeKind)4, (object)1);
			AddEntry((MetadataKey)27, (AttributeKind)2, "N");
			AddEntry((MetadataKey)28, (AttributeKind)3, (object)4);
			AddEntry((MetadataKey)148, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)172, (AttributeKind)4, (object)7);
			AddEntry((MetadataKey)73, (AttributeKind)2, "N");
			AddEntry((MetadataKey)89, (AttributeKind)1, "");
			AddEntry((MetadataKey)113, (AttributeKind)2, "Y");
			AddEntry((MetadataKey)75, (AttributeKind)3, (object)1);
			AddEntry((MetadataKey)118, (AttributeKind)4, (object)1);
			// Unlike the other numeric entries, this value is boxed as a long (7L) rather than an
			// int, so code reading it must unbox it as long.
			AddEntry((MetadataKey)119, (AttributeKind)4, (object)7L);
			AddEntry((MetadataKey)90, (AttributeKind)2, "Y");
			AddEntry((MetadataKey)38, (AttributeKind)2, "Y");
			AddEntry((MetadataKey)21, (AttributeKind)2, "Y");
			AddEntry((MetadataKey)93, (AttributeKind)3, (object)4);
			AddEntry((MetadataKey)94, (AttributeKind)1, "$");
			// The first helper-derived value. Its mask depends on which
			// ProductSettings.IsReservedCommand checks pass at construction time.
			AddEntry((MetadataKey)96, (AttributeKind)4, (object)GetUnionFlags());
			AddEntry((MetadataKey)112, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)108, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)97, (AttributeKind)3, (object)0);
			AddEntry((MetadataKey)98, (AttributeKind)3, (object)0);
			AddEntry((MetadataKey)99, (AttributeKind)3, (object)0);
			AddEntry((MetadataKey)100, (AttributeKind)3, (object)0);
			AddEntry((MetadataKey)101, (AttributeKind)3, (object)0);
			AddEntry((MetadataKey)31, (AttributeKind)3, (object)0);
			AddEntry((MetadataKey)10005, (AttributeKind)3, (object)0);
			AddEntry((MetadataKey)102, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)33, (AttributeKind)3, (object)0);
			AddEntry((MetadataKey)104, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)103, (AttributeKind)1, "N");
			AddEntry((MetadataKey)105, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)106, (AttributeKind)3, (object)0);
			AddEntry((MetadataKey)107, (AttributeKind)3, (object)0);
			AddEntry((MetadataKey)48, (AttributeKind)4, (object)2);
			// These helpers read OperationRegistry.OptionMap when that map holds a non-empty
			// string for the option, and fall back to built-in name lists otherwise. Both entries
			// 109 and 110 get the same fixed mask.
			AddEntry((MetadataKey)49, (AttributeKind)4, (object)GetNumericFunctionFlags());
			AddEntry((MetadataKey)50, (AttributeKind)4, (object)GetStringFunctionFlags());
			AddEntry((MetadataKey)51, (AttributeKind)4, (object)GetSystemFunctionFlags());
			AddEntry((MetadataKey)109, (AttributeKind)4, (object)GetAllConversionFlags());
			AddEntry((MetadataKey)110, (AttributeKind)4, (object)GetAllConversionFlags());
			AddEntry((MetadataKey)52, (AttributeKind)4, (object)GetTimeDateFunctionFlags());
			AddEntry((MetadataKey)78, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)9, (AttributeKind)3, (object)1);
			AddEntry((MetadataKey)15, (AttributeKind)3, (object)1);
			AddEntry((MetadataKey)79, (AttributeKind)4, (object)1);
			AddEntry((MetadataKey)80, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)43, (AttributeKind)4, (object)1);
			AddEntry((MetadataKey)83, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)155, (AttributeKind)4, (object)GetDateTimeValueFunctionFlags());
			AddEntry((MetadataKey)156, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)157, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)158, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)159, (AttributeKind)4, (object)GetNumericValueFunctionFlags());
			AddEntry((MetadataKey)160, (AttributeKind)4, (object)GetPredicateFlags());
			AddEntry((MetadataKey)161, (AttributeKind)4, (object)858);
			AddEntry((MetadataKey)162, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)163, (AttributeKind)4, (object)0);
			AddEntry((MetadataKey)164, (AttributeKind)4, (object)GetStringValueFunctionFlags());
			AddEntry((MetadataKey)165, (AttributeKind)4, (object)GetValueExpressionFlags());
			AddEntry((MetadataKey)1750, (AttributeKind)4, (object)0);
		}

		/// <summary>
		/// Linear search that returns the first entry whose Eay() value equals the key's numeric
		/// value, or null when none matches. Because the search stops at the first hit, a key added
		/// twice would always resolve to its earlier entry.
		/// </summary>
		public AttributeValue FindEntry(MetadataKey key)
		{
			if (entries != null)
			{
				for (int i = 0; i < entries.Count; i++)
				{
					AttributeValue entry = entries[i];
					// AddEntry passes (int)key as the first constructor argument of each
					// AttributeValue, and the key is compared here in the same int form.
					if (entry.Eay() == (int)key)
					{
						return entry;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Appends one entry at the end of the list, preserving call order. Nothing checks for a
		/// key that is already present.
		/// </summary>
		private void AddEntry(MetadataKey key, AttributeKind kind, object value)
		{
			// Lazy creation, so the first call of any constructor sequence sets up the list.
			if (entries == null)
			{
				entries = new System.Collections.Generic.List<AttributeValue>();
			}
			entries.Add(new AttributeValue((int)key, kind, value));
		}

		/// <summary>
		/// Builds an aggregate mask from connection features. With "aggs", the six names AVG,
		/// COUNT, MAX, MIN, SUM and DISTINCT are tested for bits 1 to 0x20. Without it, the list is
		/// empty and no name can match.
		/// </summary>
		internal static int AggregateFlags(DataConnection connection)
		{
			string[] array = new string[0];
			if (connection.IsFeatureEnabled("aggs"))
			{
				string[] array2 = new string[6];
				array2[0] = "AVG";
				array2[1] = "COUNT";
				array2[2] = "MAX";
				array2[3] = "MIN";
				array2[4] = "SUM";
				array2[5] = "DISTINCT";
				array = array2;
			}
			int num = 0;
			if (ContainsName(array, "AVG"))
			{
				num |= 1;
			}
			if (ContainsName(array, "COUNT"))
			{
				num |= 2;
			}
			if (ContainsName(array, "MAX"))
			{
				num |= 4;
			}
			if (ContainsName(array, "MIN"))
			{
				num |= 8;
			}
			if (ContainsName(array, "SUM"))
			{
				num |= 0x10;
			}
			if (ContainsName(array, "DISTINCT"))
			{
				num |= 0x20;
			}
			// "aggsfull" sets all six bits plus 0x40 directly, without going through ContainsName.
			// So with this feature the result is 0x7F (127) whether or not "aggs" is also on.
			if (connection.IsFeatureEnabled("aggsfull"))
			{
				num |= 1;
				num |= 2;
				num |= 4;
				num |= 8;
				num |= 0x10;
				num |= 0x20;
				num |= 0x40;
			}
			return num;
		}

		/// <summary>
		/// Collects group-by capability names from connection features and maps them to bits. When
		/// "groupby" is off, the list stays empty and the result is 0.
		/// </summary>
		internal static int GroupByFlags(DataConnection connection)
		{
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
			if (connection.IsFeatureEnabled("groupby"))
			{
				// Exactly one of NO_RELATION or EQUALS_SELECT is added when group-by is enabled.
				// "groupbynorelation" decides which one.
				if (connection.IsFeatureEnabled("groupbynorelation"))
				{
					arrayList.Add("NO_RELATION");
				}
				else
				{
					arrayList.Add("EQUALS_SELECT");
				}
				if (connection.IsFeatureEnabled("groupbycollate"))
				{
					arrayList.Add("COLLATE");
				}
			}
			string[] array = (string[])arrayList.ToArray(typeof(string));
			int num = 0;
			if (ContainsName(array, "COLLATE"))
			{
				num |= 4;
			}
			if (ContainsName(array, "CONTAINS_SELECT"))
			{
				num |= 2;
			}
			if (ContainsName(array, "EQUALS_SELECT"))
			{
				num |= 1;
			}
			if (ContainsName(array, "NO_RELATION"))
			{
				// NO_RELATION ORs in 3, which sets the same two bits as EQUALS_SELECT (1) and
				// CONTAINS_SELECT (2). With NO_RELATION plus COLLATE, the mask becomes 3 | 4 = 7.
				num |= 3;
			}
			return num;
		}

		/// <summary>
		/// Maps join capability names to bits: LEFT 1, RIGHT 2, FULL 4, NESTED 8, NOT_ORDERED 0x10,
		/// INNER 0x20, ALL_COMPARISON_OPS 0x40. With neither feature enabled, the list is empty and
		/// the mask is 0.
		/// </summary>
		internal static int JoinFlags(DataConnection connection)
		{
			string[] array = new string[0];
			// "joins" is tested first, and "joinsfull" is only reached through the else branch.
			// When both features are on, the four-name list is used and the NOT_ORDERED and
			// ALL_COMPARISON_OPS names are not added.
			if (connection.IsFeatureEnabled("joins"))
			{
				string[] array2 = new string[4];
				array2[0] = "LEFT";
				array2[1] = "RIGHT";
				array2[2] = "FULL";
				array2[3] = "INNER";
				array = array2;
			}
			else if (connection.IsFeatureEnabled("joinsfull"))
			{
				string[] array2 = new string[6];
				array2[0] = "LEFT";
				array2[1] = "RIGHT";
				array2[2] = "FULL";
				array2[3] = "INNER";
				array2[4] = "NOT_ORDERED";
				array2[5] = "ALL_COMPARISON_OPS";
				array = array2;
			}
			int num = 0;
			if (ContainsName(array, "LEFT"))
			{
				num |= 1;
			}
			if (ContainsName(array, "RIGHT"))
			{
				num |= 2;
			}
			if (ContainsName(array, "FULL"))
			{
				num |= 4;
			}
			if (ContainsName(array, "INNER"))
			{
				num |= 0x20;
			}
			if (ContainsName(array, "NESTED"))
			{
				num |= 8;
			}
			if (ContainsName(array, "NOT_ORDERED"))
			{
				num |= 0x10;
			}
			if (ContainsName(array, "ALL_COMPARISON_OPS"))
			{
				num |= 0x40;
			}
			return num;
		}

		/// <summary>
		/// Maps subquery capability names to bits: COMPARISON 1, EXISTS 2, IN 4, QUANTIFIED 8,
		/// CORRELATED_SUBQUERIES 0x10. As in JoinFlags, "subqueries" takes precedence over
		/// "subqueriesfull" when both are enabled.
		/// </summary>
		internal static int SubqueryFlags(DataConnection connection)
		{
			string[] array = new string[0];
			if (connection.IsFeatureEnabled("subqueries"))
			{
				string[] array2 = new string[3];
				array2[0] = "COMPARISON";
				array2[1] = "EXISTS";
				array2[2] = "IN";
				array = array2;
			}
			else if (connection.IsFeatureEnabled("subqueriesfull"))
			{
				string[] array2 = new string[5];
				array2[0] = "COMPARISON";
				array2[1] = "EXISTS";
				array2[2] = "IN";
				array2[3] = "CORRELATED_SUBQUERIES";
				array2[4] = "QUANTIFIED";
				array = array2;
			}
			int num = 0;
			if (ContainsName(array, "CORRELATED_SUBQUERIES"))
			{
				num |= 0x10;
			}
			if (ContainsName(array, "COMPARISON"))
			{
				num |= 1;
			}
			if (ContainsName(array, "EXISTS"))
			{
				num |= 2;
			}
			if (ContainsName(array, "IN"))
			{
				num |= 4;
			}
			if (ContainsName(array, "QUANTIFIED"))
			{
				num |= 8;
			}
			return num;
		}

		/// <summary>
		/// The "unionall" check is nested under "union", so the possible results are 0 (no union),
		/// 1 (union only) or 3 (both). If "unionall" passes alone, the result is still 0.
		/// </summary>
		private static int GetUnionFlags()
		{
			int num = 0;
			// Both checks go to ProductSettings.IsReservedCommand rather than to any connection.
			// The mask is therefore fixed per catalog instance.
			if (ProductSettings.IsReservedCommand("union"))
			{
				num |= 1;
				if (ProductSettings.IsReservedCommand("unionall"))
				{
					num |= 2;
				}
			}
			else
			{
				num = 0;
			}
			return num;
		}

		/// <summary>
		/// Produces a string-function mask with one bit per recognised name, from CONCAT at 1 up to
		/// POSITION at 0x800000. The names come from connection option 132 when that option is set,
		/// or from the built-in list otherwise.
		/// </summary>
		private static int GetStringFunctionFlags()
		{
			string[] array;
			// Only a null or empty string selects the default list. Any non-empty value replaces
			// the defaults entirely, through StringUtil.wo with a comma separator.
			string text = OperationRegistry.OptionMap.d((ConnectionOption)132);
			if (!string.IsNullOrEmpty(text))
			{
				array = StringUtil.wo(text, ",");
			}
			else
			{
				// Built-in default of fourteen names. INSERT, LENGTH, REPEAT, DIFFERENCE, LOCATE_2
				// and the length and POSITION names are not in it, so their bits depend on option
				// 132 supplying matching text.
				string[] array2 = new string[14];
				array2[0] = "CONCAT";
				array2[1] = "LEFT";
				array2[2] = "LTRIM";
				array2[3] = "LOCATE";
				array2[4] = "LCASE";
				array2[5] = "REPLACE";
				array2[6] = "RIGHT";
				array2[7] = "RTRIM";
				array2[8] = "SUBSTRING";
				array2[9] = "UCASE";
				array2[10] = "ASCII";
				array2[11] = "CHAR";
				array2[12] = "SOUNDEX";
				array2[13] = "SPACE";
				array = array2;
			}
			// Each test below is independent and ORs its own distinct bit, so the order of names
			// in the array does not affect the result.
			int num = 0;
			if (ContainsName(array, "CONCAT"))
			{
				num |= 1;
			}
			if (ContainsName(array, "INSERT"))
			{
				num |= 2;
			}
			if (ContainsName(array, "LEFT"))
			{
				num |= 4;
			}
			if (ContainsName(array, "LTRIM"))
			{
				num |= 8;
			}
			if (ContainsName(array, "LENGTH"))
			{
				num |= 0x10;
			}
			if (ContainsName(array, "LOCATE"))
			{
				num |= 0x20;
			}
			if (ContainsName(array, "LCASE"))
			{
				num |= 0x40;
			}
			if (ContainsName(array, "REPEAT"))
			{
				num |= 0x80;
			}
			if (ContainsName(array, "REPLACE"))
			{
				num |= 0x100;
			}
			if (ContainsName(array, "RIGHT"))
			{
				num |= 0x200;
			}
			if (ContainsName(array, "RTRIM"))
			{
				num |= 0x400;
			}
			if (ContainsName(array, "SUBSTRING"))
			{
				num |= 0x800;
			}
			if (ContainsName(array, "UCASE"))
			{
				num |= 0x1000;
			}
			if (ContainsName(array, "ASCII"))
			{
				num |= 0x2000;
			}
			if (ContainsName(array, "CHAR"))
			{
				num |= 0x4000;
			}
			if (ContainsName(array, "DIFFERENCE"))
			{
				num |= 0x8000;
			}
			if (ContainsName(array, "LOCATE_2"))
			{
				num |= 0x10000;
			}
			if (ContainsName(array, "SOUNDEX"))
			{
				num |= 0x20000;
			}
			if (ContainsName(array, "SPACE"))
			{
				num |= 0x40000;
			}
			if (ContainsName(array, "BIT_LENGTH"))
			{
				num |= 0x80000;
			}
			if (ContainsName(array, "CHAR_LENGTH"))
			{
				num |= 0x100000;
			}
			if (ContainsName(array, "CHARACTER_LENGTH"))
			{
				num |= 0x200000;
			}
			if (ContainsName(array, "OCTET_LENGTH"))
			{
				num |= 0x400000;
			}
			if (ContainsName(array, "POSITION"))
			{
				num |= 0x800000;
			}
			return num;
		}

		/// <summary>
		/// Same pattern as the string helper, but driven by option 152 and covering USERNAME 1,
		/// DATABASE 2 and IFNULL 4.
		/// </summary>
		private static int GetSystemFunctionFlags()
		{
			string text = OperationRegistry.OptionMap.d((ConnectionOption)152);
			string[] array;
			if (!string.IsNullOrEmpty(text))
			{
				array = StringUtil.wo(text, ",");
			}
			else
			{
				// With no option text, the array is empty and ContainsName returns false for every
				// name, so the mask is 0.
				array = new string[0];
			}
			int num = 0;
			if (ContainsName(array, "USERNAME"))
			{
				num |= 1;
			}
			if (ContainsName(array, "DATABASE"))
			{
				num |= 2;
			}
			if (ContainsName(array, "IFNULL"))
			{
				num |= 4;
			}
			return num;
		}

		/// <summary>
		/// Numeric-function mask driven by option 74, with a 23-name default. Bits run from ABS at
		/// 1 up to TRUNCATE at 0x800000. TRUNCATE is absent from the default list, so its bit needs
		/// option text to match it.
		/// </summary>
		private static int GetNumericFunctionFlags()
		{
			string text = OperationRegistry.OptionMap.d((ConnectionOption)74);
			string[] array;
			if (!string.IsNullOrEmpty(text))
			{
				array = StringUtil.wo(text, ",");
			}
			else
			{
				string[] array2 = new string[23];
				array2[0] = "ABS";
				array2[1] = "ACOS";
				array2[2] = "ASIN";
				array2[3] = "ATAN";
				array2[4] = "ATAN2";
				array2[5] = "CEILING";
				array2[6] = "COS";
				array2[7] = "COT";
				array2[8] = "EXP";
				array2[9] = "FLOOR";
				array2[10] = "LOG";
				array2[11] = "MOD";
				array2[12] = "SIGN";
				array2[13] = "SIN";
				array2[14] = "SQRT";
				array2[15] = "TAN";
				array2[16] = "PI";
				array2[17] = "RAND";
				array2[18] = "DEGREES";
				array2[19] = "LOG10";
				array2[20] = "POWER";
				array2[21] = "RADIANS";
				array2[22] = "ROUND";
				array = array2;
			}
			int num = 0;
			if (ContainsName(array, "ABS"))
			{
				num |= 1;
			}
			if (ContainsName(array, "ACOS"))
			{
				num |= 2;
			}
			if (ContainsName(array, "ASIN"))
			{
				num |= 4;
			}
			if (ContainsName(array, "ATAN"))
			{
				num |= 8;
			}
			if (ContainsName(array, "ATAN2"))
			{
				num |= 0x10;
			}
			if (ContainsName(array, "CEILING"))
			{
				num |= 0x20;
			}
			if (ContainsName(array, "COS"))
			{
				num |= 0x40;
			}
			if (ContainsName(array, "COT"))
			{
				num |= 0x80;
			}
			if (ContainsName(array, "EXP"))
			{
				num |= 0x100;
			}
			if (ContainsName(array, "FLOOR"))
			{
				num |= 0x200;
			}
			if (ContainsName(array, "LOG"))
			{
				num |= 0x400;
			}
			if (ContainsName(array, "MOD"))
			{
				num |= 0x800;
			}
			if (ContainsName(array, "SIGN"))
			{
				num |= 0x1000;
			}
			if (ContainsName(array, "SIN"))
			{
				num |= 0x2000;
			}
			if (ContainsName(array, "SQRT"))
			{
				num |= 0x4000;
			}
			if (ContainsName(array, "TAN"))
			{
				num |= 0x8000;
			}
			if (ContainsName(array, "PI"))
			{
				num |= 0x10000;
			}
			if (ContainsName(array, "RAND"))
			{
				num |= 0x20000;
			}
			if (ContainsName(array, "DEGREES"))
			{
				num |= 0x40000;
			}
			if (ContainsName(array, "LOG10"))
			{
				num |= 0x80000;
			}
			if (ContainsName(array, "POWER"))
			{
				num |= 0x100000;
			}
			if (ContainsName(array, "RADIANS"))
			{
				num |= 0x200000;
			}
			if (ContainsName(array, "ROUND"))
			{
				num |= 0x400000;
			}
			if (ContainsName(array, "TRUNCATE"))
			{
				num |= 0x800000;
			}
			return num;
		}

		/// <summary>
		/// Time and date mask driven by option 154, with a twelve-name default. NOW, CURDATE,
		/// CURTIME, DAYNAME, MONTHNAME, CURRENT_DATE, CURRENT_TIME, CURRENT_TIMESTAMP and EXTRACT
		/// are not in the default, so their bits rely on option text.
		/// </summary>
		private static int GetTimeDateFunctionFlags()
		{
			int num = 0;
			string[] array;
			string text = OperationRegistry.OptionMap.d((ConnectionOption)154);
			if (!string.IsNullOrEmpty(text))
			{
				array = StringUtil.wo(text, ",");
			}
			else
			{
				string[] array2 = new string[12];
				array2[0] = "DAYOFMONTH";
				array2[1] = "DAYOFWEEK";
				array2[2] = "DAYOFYEAR";
				array2[3] = "MONTH";
				array2[4] = "QUARTER";
				array2[5] = "WEEK";
				array2[6] = "YEAR";
				array2[7] = "HOUR";
				array2[8] = "MINUTE";
				array2[9] = "SECOND";
				array2[10] = "TIMESTAMPADD";
				array2[11] = "TIMESTAMPDIFF";
				array = array2;
			}
			if (ContainsName(array, "NOW"))
			{
				num |= 1;
			}
			if (ContainsName(array, "CURDATE"))
			{
				num |= 2;
			}
			if (ContainsName(array, "DAYOFMONTH"))
			{
				num |= 4;
			}
			if (ContainsName(array, "DAYOFWEEK"))
			{
				num |= 8;
			}
			if (ContainsName(array, "DAYOFYEAR"))
			{
				num |= 0x10;
			}
			if (ContainsName(array, "MONTH"))
			{
				num |= 0x20;
			}
			if (ContainsName(array, "QUARTER"))
			{
				num |= 0x40;
			}
			if (ContainsName(array, "WEEK"))
			{
				num |= 0x80;
			}
			if (ContainsName(array, "YEAR"))
			{
				num |= 0x100;
			}
			if (ContainsName(array, "CURTIME"))
			{
				num |= 0x200;
			}
			if (ContainsName(array, "HOUR"))
			{
				num |= 0x400;
			}
			if (ContainsName(array, "MINUTE"))
			{
				num |= 0x800;
			}
			if (ContainsName(array, "SECOND"))
			{
				num |= 0x1000;
			}
			if (ContainsName(array, "TIMESTAMPADD"))
			{
				num |= 0x2000;
			}
			if (ContainsName(array, "TIMESTAMPDIFF"))
			{
				num |= 0x4000;
			}
			if (ContainsName(array, "DAYNAME"))
			{
				num |= 0x8000;
			}
			if (ContainsName(array, "MONTHNAME"))
			{
				num |= 0x10000;
			}
			if (ContainsName(array, "CURRENT_DATE"))
			{
				num |= 0x20000;
			}
			if (ContainsName(array, "CURRENT_TIME"))
			{
				num |= 0x40000;
			}
			if (ContainsName(array, "CURRENT_TIMESTAMP"))
			{
				num |= 0x80000;
			}
			if (ContainsName(array, "EXTRACT"))
			{
				num |= 0x100000;
			}
			return num;
		}

		/// <summary>
		/// Builds a predicate mask from ProviderInfo.GetSqlOperators. A null or empty operator
		/// array leaves the dictionary empty and yields 0.
		/// </summary>
		private static int GetPredicateFlags()
		{
			int num = 0;
			string[] array = ProviderInfo.GetSqlOperators();
			System.Collections.Generic.Dictionary<string, bool> dictionary = new System.Collections.Generic.Dictionary<string, bool>();
			if (array != null && array.Length > 0)
			{
				string[] array2 = array;
				foreach (string text in array2)
				{
					// Normalising with Trim and culture-sensitive ToUpper lets input such as "
					// like " match the "LIKE" key tested below.
					string text2 = text.Trim().ToUpper();
					// Without this check, a repeated operator (for example "=" and " = ") would
					// make Dictionary.Add throw on the duplicate key.
					if (!dictionary.ContainsKey(text2))
					{
						dictionary.Add(text2, value: true);
					}
				}
			}
			// Several spellings map to one bit. For example, operators "=" and "like" give 0x1000
			// | 0x200 = 0x1200 (4608), and any one of >, <, >= or <= alone sets 0x800.
			if (dictionary.ContainsKey(">") || dictionary.ContainsKey("<") || dictionary.ContainsKey(">=") || dictionary.ContainsKey("<="))
			{
				num |= 0x800;
			}
			if (dictionary.ContainsKey("<>") || dictionary.ContainsKey("!=") || dictionary.ContainsKey("="))
			{
				num |= 0x1000;
			}
			if (dictionary.ContainsKey("EXISTS") || dictionary.ContainsKey("NOT EXISTS"))
			{
				num |= 1;
			}
			if (dictionary.ContainsKey("IN") || dictionary.ContainsKey("NOT IN"))
			{
				num |= 0x400;
			}
			if (dictionary.ContainsKey("IS NOT NULL"))
			{
				num |= 2;
			}
			if (dictionary.ContainsKey("IS NULL"))
			{
				num |= 4;
			}
			if (dictionary.ContainsKey("LIKE") || dictionary.ContainsKey("NOT LIKE"))
			{
				num |= 0x200;
			}
			if (dictionary.ContainsKey("ANY") || dictionary.ContainsKey("ALL"))
			{
				num |= 0x2000;
			}
			return num;
		}

		/// <summary>
		/// Uses a fixed two-name list rather than any option, so only the CASE and CAST tests can
		/// find a listed name. COALESCE and NULLIF are tested against that same list.
		/// </summary>
		private static int GetValueExpressionFlags()
		{
			int num = 0;
			string[] array = new string[2];
			array[0] = "CASE";
			array[1] = "CAST";
			string[] array2 = array;
			if (ContainsName(array2, "CASE"))
			{
				num |= 1;
			}
			if (ContainsName(array2, "CAST"))
			{
				num |= 2;
			}
			if (ContainsName(array2, "COALESCE"))
			{
				num |= 4;
			}
			if (ContainsName(array2, "NULLIF"))
			{
				num |= 8;
			}
			return num;
		}

		/// <summary>
		/// Fixed list of LOWER and UPPER. TRIM and TRIM_BOTH both OR in 32, so either name produces
		/// the same bit.
		/// </summary>
		private static int GetStringValueFunctionFlags()
		{
			int num = 0;
			string[] array = new string[2];
			array[0] = "LOWER";
			array[1] = "UPPER";
			string[] array2 = array;
			if (ContainsName(array2, "CONVERT"))
			{
				num |= 1;
			}
			if (ContainsName(array2, "LOWER"))
			{
				num |= 2;
			}
			if (ContainsName(array2, "UPPER"))
			{
				num |= 4;
			}
			if (ContainsName(array2, "SUBSTRING"))
			{
				num |= 8;
			}
			if (ContainsName(array2, "TRANSLATE"))
			{
				num |= 16;
			}
			if (ContainsName(array2, "TRIM"))
			{
				num |= 32;
			}
			if (ContainsName(array2, "TRIM_BOTH"))
			{
				num |= 32;
			}
			if (ContainsName(array2, "TRIM_LEADING"))
			{
				num |= 64;
			}
			if (ContainsName(array2, "TRIM_TRAILING"))
			{
				num |= 128;
			}
			return num;
		}

		/// <summary>
		/// Fixed list of CURRENT_DATE and CURRENT_TIMESTAMP, tested for bits 1, 2 and 4. The result
		/// does not depend on any setting.
		/// </summary>
		private static int GetDateTimeValueFunctionFlags()
		{
			int num = 0;
			string[] array = new string[2];
			array[0] = "CURRENT_DATE";
			array[1] = "CURRENT_TIMESTAMP";
			string[] array2 = array;
			if (ContainsName(array2, "CURRENT_DATE"))
			{
				num |= 1;
			}
			if (ContainsName(array2, "CURRENT_TIME"))
			{
				num |= 2;
			}
			if (ContainsName(array2, "CURRENT_TIMESTAMP"))
			{
				num |= 4;
			}
			return num;
		}

		/// <summary>
		/// Fixed list of CHAR_LENGTH and OCTET_LENGTH, tested against six names for bits 1 through
		/// 32.
		/// </summary>
		private static int GetNumericValueFunctionFlags()
		{
			int num = 0;
			string[] array = new string[2];
			array[0] = "CHAR_LENGTH";
			array[1] = "OCTET_LENGTH";
			string[] array2 = array;
			if (ContainsName(array2, "BIT_LENGTH"))
			{
				num |= 1;
			}
			if (ContainsName(array2, "CHAR_LENGTH"))
			{
				num |= 2;
			}
			if (ContainsName(array2, "CHARACTER_LENGTH"))
			{
				num |= 4;
			}
			if (ContainsName(array2, "EXTRACT"))
			{
				num |= 8;
			}
			if (ContainsName(array2, "OCTET_LENGTH"))
			{
				num |= 16;
			}
			if (ContainsName(array2, "POSITION"))
			{
				num |= 32;
			}
			return num;
		}

		/// <summary>
		/// Unconditionally sets the nine low bits 1 through 0x100. The result is always 0x1FF
		/// (511).
		/// </summary>
		private static int GetAllConversionFlags()
		{
			int num = 0;
			num |= 1;
			num |= 2;
			num |= 4;
			num |= 8;
			num |= 0x10;
			num |= 0x20;
			num |= 0x40;
			num |= 0x80;
			return num | 0x100;
		}

		/// <summary>
		/// Returns "Y" when the connection enables either "limit" or "top", and "N" otherwise. The
		/// "Y"/"N" strings match the form of several catalog entries.
		/// </summary>
		internal static string SupportsLimit(DataConnection connection)
		{
			return (connection.IsFeatureEnabled("limit") || connection.IsFeatureEnabled("top")) ? "Y" : "N";
		}

		/// <summary>
		/// Returns true at the first element for which StringUtil.Ay(element, name) is true, and
		/// false when none is or the array is empty. Enumerating a null array with foreach throws
		/// NullReferenceException.
		/// </summary>
		private static bool ContainsName(string[] names, string name)
		{
			string[] array = names;
			foreach (string text in array)
			{
				if (StringUtil.Ay(text, name))
				{
					return true;
				}
			}
			return false;
		}
	}
}
