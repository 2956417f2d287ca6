/*
 * Splits a parsed statement's attribute name/value pairs into two flat lists: a shape holding the
 * values of the configured schema entries, and the remaining attributes as extra information.
 * Override replacements, keyed by normalised name, take precedence over statement values and can
 * also add attributes the statement lacks. When caching is on, shapes are pooled in
 * InternedStrings so a later call can return a stored list instead of a new one, and an optional
 * ExtraInfoBuilder receives every list for metrics. AttributeCountCache carries the size of the
 * last non-empty extra list into the next call's capacity hint.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Transactions;
using System.Diagnostics;

namespace QueryRewriting
{
	sealed class AttributeResolver
	{
		/// <summary>
		/// Normalised names whose attributes are never emitted. It is an empty set rather than null
		/// when no overrides are given, so Contains can be called unconditionally.
		/// </summary>
		readonly HashSet<string> ExcludeKeywords;
		readonly Options immutableSchema;
		/// <summary>
		/// The schema entries as a name set; BuildPlan puts these names in the shape, so the extra
		/// list skips them.
		/// </summary>
		readonly HashSet<string> schemaTimestamps;
		readonly ExtraInfoBuilder diagnostics;
		/// <summary>
		/// Pool of shape lists, filled only by BuildPlan when caching is on; its size is what
		/// ReportInterning passes on.
		/// </summary>
		readonly ColumnEncodings InternedStrings = new ColumnEncodings();
		/// <summary>
		/// -1 means no non-empty extra list has been produced yet, so AttributeCountHint computes
		/// an estimate instead.
		/// </summary>
		int AttributeCountCache = -1;

		public AttributeResolver(Options immutableSchema, string[] overrideExcludeKeywords, IMetricsSink profiler)
		{
			this.immutableSchema = immutableSchema;
			var excluded = StringUtil.CreateNameSet(overrideExcludeKeywords, true);
			this.ExcludeKeywords = excluded != null ? excluded : new HashSet<string>();
			this.schemaTimestamps = StringUtil.ToNameSet(immutableSchema.GetEntries());
			// Diagnostics exist only when caching is on and either the schema is read-only or a
			// profiler was supplied; every use below checks for null.
			this.diagnostics = immutableSchema.GetUseCache() && (immutableSchema.IsReadOnly() || profiler != null) ? new ExtraInfoBuilder(immutableSchema.IsTrace(), this.schemaTimestamps, profiler) : null;
		}

		public AttributeResolver(Options immutableSchema, string[] overrideExcludeKeywords)
			: this(immutableSchema, overrideExcludeKeywords, null)
		{
		}

		public AttributeResolver()
			: this(Options.Default, null)
		{
		}

		/// <summary>
		/// Calculates the extra information, given that the schema will be constant, based on the current AST tree
		/// </summary>
		public NameValueSet Plan(IStringList statement)
		{
			NameValueSet result = this.BuildPlan(statement, null);
			return result;
		}

		/// <summary>
		/// Calculates the extra information, given that the schema will be constant, based on the current AST tree
		/// </summary>
		public NameValueSet BuildPlan(IStringList statement, LookupTable<string, string> attributeMatchesReplacement)
		{
			ValueList<string> extraInfo;
			// Without caching there is no shape: the result holds a null shape and one list that
			// also keeps schema-entry names, because the five-argument JumpAddAttribute does not
			// filter them.
			if (!this.immutableSchema.GetUseCache())
			{
				extraInfo = this.CollectPairsWithMap(statement, attributeMatchesReplacement);
				return NameValueSet.Create(null, extraInfo);
			}

			var overrideReplacements = NormaliseExactMatchKeys(attributeMatchesReplacement);

			var pairs = this.immutableSchema.GetEntries();

			ValueList<string> shape = null;
			// Each schema entry with a non-empty value, from an override or the statement, adds
			// its name then its value. If none match, the shape stays null rather than empty.
			foreach (var name in pairs)
			{
				// Process all the names as attribute or column names
				string match = GetReplacement(statement, name, overrideReplacements);
				if (!StringUtil.IsNullOrEmpty(match))
				{
					if (shape == null) shape = new ValueList<string>(pairs.GetCount() * 2);
					shape.Add(name);
					shape.Add(match);
				}
			}

			int shapeSize = (shape == null) ? 0 : shape.GetCount();
			var extraInfo2 = new ValueList<string>(this.AttributeCountHint(statement, shapeSize));

			// Attribute-map keys are used when the statement has a map; otherwise its plain name
			// list is walked.
			if (statement.HasAttributeMap())
			{
				var functions = statement.GetAttributeMap();
				foreach (string schemaFunctionNodeType in functions.Keys)
				{
					JumpAddAttribute(extraInfo2, statement, schemaFunctionNodeType, this.ExcludeKeywords, this.schemaTimestamps, overrideReplacements);
				}
			}
			else
			{
			    string[] columns = statement.GetNames();
				foreach (string s in columns)
				{
					JumpAddAttribute(extraInfo2, statement, s, this.ExcludeKeywords, this.schemaTimestamps, overrideReplacements);
				}
			}

			// Override keys for which the statement has no value at index 0 are added here, so an
			// override can introduce an attribute the statement never had.
			if (overrideReplacements != null)
			{
				var keys = attributeMatchesReplacement.GetKeys();
				while (keys.MoveNext())
				{
					var key = (string)keys.GetCurrent();
					if (statement.GetValue(key, 0) == null)
						JumpAddAttribute(extraInfo2, statement, key, this.ExcludeKeywords, this.schemaTimestamps, overrideReplacements);
				}
			}

			// Metrics see the lists before an empty extra list is collapsed to null; Intern
			// ignores a null shape.
			if (this.diagnostics != null)
			{
				this.diagnostics.Intern(shape);
				this.diagnostics.Intern(extraInfo2);
			}

			var extraInfo3 = extraInfo2.IsEmpty() ? null : extraInfo2;

			ValueList<string> shapeToIntern;
			NameValueSet result;

			if (shape == null)
			{
				shapeToIntern = null;
				if (this.diagnostics != null) this.diagnostics.RecordEmpty();
			}
			else
			{
				// When the pool returns a stored list for this shape, that list is returned
				// instead, so equal results can share one instance; otherwise this shape becomes
				// the stored entry.
				var previouslyInternedShape = (ValueList<string>)this.InternedStrings.Get(shape);
				if (previouslyInternedShape != null)
				{
					if (this.diagnostics != null) this.diagnostics.RecordReuse();
					shapeToIntern = previouslyInternedShape;
				}
				else
				{
					if (this.diagnostics != null) this.diagnostics.RecordItem();
					this.InternedStrings.Put(shape, shape);
					shapeToIntern = shape;
				}
			}

			// Only a non-empty list updates the cache, so an empty result leaves the previous size
			// hint in place.
			if (extraInfo3 != null)
			{
				this.AttributeCountCache = extraInfo3.GetCount();
			}

			result = NameValueSet.Create(shapeToIntern, extraInfo3);

			return result;
		}

		/// <summary>
		/// Calculates the extra information, based on the current AST tree
		/// </summary>
		public ValueList<string> CollectPairs(IStringList statement)
		{
			ValueList<string> result = this.CollectPairsWithMap(statement, null);
			return result;
		}

		/// <summary>
		/// Calculates the extra information, based on the current AST tree
		/// </summary>
		public ValueList<string> CollectPairsWithMap(IStringList statement, LookupTable<string, string> attributeMatchesReplacement)
		{
			var extraInfo = new ValueList<string>(30);

			var overrideReplacements = NormaliseExactMatchKeys(attributeMatchesReplacement);

			if (statement.HasAttributeMap())
			{
				var functions = statement.GetAttributeMap();
				foreach (string functionNodeType in functions.Keys)
				{
					JumpAddAttribute(extraInfo, statement, functionNodeType, this.ExcludeKeywords, overrideReplacements);
				}
			}
			else
			{
			    string[] columns = statement.GetNames();
				foreach (string s in columns)
				{
					JumpAddAttribute(extraInfo, statement, s, this.ExcludeKeywords, overrideReplacements);
				}
			}

			if (overrideReplacements != null)
			{
				var keys = attributeMatchesReplacement.GetKeys();
				while (keys.MoveNext())
				{
					var key = (string)keys.GetCurrent();
					if (statement.GetValue(key, 0) == null)
						JumpAddAttribute(extraInfo, statement, key, this.ExcludeKeywords, overrideReplacements);
				}
			}

			var result = extraInfo.IsEmpty() ? null : extraInfo;

			return result;
		}

		/// <summary>
		/// Returns a copy of the replacements keyed by normalised attribute name, or null if there are none.
		/// </summary>
		static LookupTable<string, string> NormaliseExactMatchKeys(LookupTable<string, string> attributeMatchesReplacement)
		{
			// Null and empty tables both give null, which GetReplacement and the callers treat as
			// having no overrides.
			bool cae = attributeMatchesReplacement == null || attributeMatchesReplacement.IsEmpty();
		    if (cae) return null;
		    var normalised = new LookupTable<string, string>();
		    var qsa = attributeMatchesReplacement.GetKeys();
		    while (qsa.MoveNext())
		    {
		        var key = (string)qsa.GetCurrent();
		        // Each value is stored under the normalised form of its key, so lookups in
		        // GetReplacement must normalise too.
		        normalised.Put(StringUtil.Normalize(key), attributeMatchesReplacement.Get(key));
		    }
		    return normalised;
		}

		/// <summary>
		/// Provides a predicted capacity for the extra information list.
		/// </summary>
		int AttributeCountHint(IStringList statement, int shapeSize)
		{
			int result;
			if (this.AttributeCountCache >= 0)
			    result = this.AttributeCountCache;
			else
			{
			    var keywordsExcluded = this.ExcludeKeywords.Count;
			    var statementLength = statement.GetNames().Length;
			    // Two slots per remaining name, at least 10. With 12 names, 2 excluded keywords
			    // and a shape of 4 the hint is (12 - 2 - 4) * 2 = 12; with 3 names the product is
			    // negative, so 10 is used.
			    result = Math.Max((statementLength - keywordsExcluded - shapeSize) * 2, 10);
			}
			return result;
		}

		/// <summary>
		/// Reports the interning metrics to the diagnostics, if enabled
		/// </summary>
		public void ReportInterning()
		{
			if (this.diagnostics == null) return;
			// Console metrics are written only for a read-only schema; totals go to the profiler
			// whenever diagnostics exist.
			if (this.immutableSchema.IsReadOnly()) this.diagnostics.WriteMetrics(this.InternedStrings.GetCount());
			this.diagnostics.ReportTotals(this.InternedStrings.GetCount());
		}

		/// <summary>
		/// Adds the attribute and its value unless it is empty, excluded or a schema entry.
		/// </summary>
		static void JumpAddAttribute(ValueList<string> extraInfo, IStringList statement, string s, HashSet<string> ExcludeKeywords, HashSet<string> schemaTimestamps, LookupTable<string, string> overrideReplacements)
		{
			if (StringUtil.IsNullOrEmpty(s))
			    return;
			var key = StringUtil.Normalize(s);
			// Schema entries are skipped because BuildPlan has already placed them in the shape,
			// so one name never appears in both lists.
			if (ExcludeKeywords.Contains(key) || schemaTimestamps.Contains(key)) return;
		    // The value is looked up by the original name; only the override lookup uses the
		    // normalised form.
		    string match = GetReplacement(statement, s, overrideReplacements);
		    if (StringUtil.IsNullOrEmpty(match))
				return;
			extraInfo.Add(s);
			extraInfo.Add(match);
		}

		/// <summary>
		/// Adds the attribute and its value unless it is empty or excluded.
		/// </summary>
		static void JumpAddAttribute(ValueList<string> extraInfo, IStringList statement, string s, HashSet<string> ExcludeKeywords, LookupTable<string, string> overrideReplacements)
		{
			if (StringUtil.IsNullOrEmpty(s) || ExcludeKeywords.Contains(StringUtil.Normalize(s)))
			    return;
		    string match = GetReplacement(statement, s, overrideReplacements);
		    if (StringUtil.IsNullOrEmpty(match))
				return;
			extraInfo.Add(s);
			extraInfo.Add(match);
		}

		/// <summary>
		/// Return the override value for the given attribute if there is one, otherwise its value in the statement
		/// </summary>
		static string GetReplacement(IStringList statement, string s, LookupTable<string, string> overrideReplacements)
		{
			if (overrideReplacements != null)
			{
				// An override wins even when the statement holds a value; without one, the
				// statement's first value is returned.
				string short1 = StringUtil.Normalize(s);
				string match = overrideReplacements.Get(short1);
				if (match != null)
				{
				    return match;
				}
			}
			return statement.GetValue(s, 0);
		}
	}
}
