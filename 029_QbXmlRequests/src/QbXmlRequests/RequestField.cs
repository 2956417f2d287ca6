namespace QbXmlRequests
{
	using System;

	/// <summary>
	/// This abstract class defines the base method declarations and implementations for
	/// the fields of a request.
	/// </summary>
	internal abstract class RequestField : FieldKind
	{
		private string xmlTag;
		protected internal string filterMode;
		protected internal string overrideName;
		protected internal string requestName;
		/// <summary>
		/// Include code used for add context 0 and for contexts 7 and 8 in ResolveRequirement.
		/// </summary>
		protected internal int valueCode; // min QBXML spec value
		/// <summary>
		/// Include code used for contexts other than 0, 2 and 5 to 8, including modify context 1.
		/// </summary>
		protected internal int alternateCode; // max QBXML spec value
		protected internal int category;		 // level in data hierarchy

		/// <summary>
		/// Drives IsSerializable: 0 never sends, 2 always sends, 1 sends only when a value or the
		/// default flag is present.
		/// </summary>
		protected internal int requirement; // state: 0 when the value came from the server, 1 when set by the caller, 2 when defaulted
		protected internal bool isDefaultSet;

		internal string minVersion;

		// Abstract methods

		// Abstract method to set the unescaped value of this element
		internal abstract void SetValue(string s);
		// Abstract method to return a string of the value of this element
		internal abstract string GetSafeXml();
		// Abstract method to determine if the element has a set value
		internal abstract bool HasAnyValue();
		// Abstract method to return an escaped string of the set value of this element
		internal abstract string BuildXml();

		/// <summary>
		/// Gets the owner of this field.
		/// </summary>
		/// <returns> the owner of this field</returns>
		public FieldTableBase GetOwner()
		{
			// Returns null when the field was built without a FieldTableBase owner.
			FieldTableBase or_Renamed = owner;
			return or_Renamed;
		}

		protected internal void SetOwner(object dataclient)
		{
			if (dataclient is FieldTableBase)
			{
				owner = (FieldTableBase) dataclient;
			}
		}

		public bool IsOwnerSerializable()
		{
			bool valbool;
			if (owner == null)
			{
				valbool = false;
			}
			else
			{
				valbool = owner.UsesOverrideNames();
			}

			return valbool;
		}

		public bool IsOwnerPresent()
		{
			bool valbool;
			if (owner == null)
			{
				valbool = false;
			}
			else
			{
				valbool = owner.IsQueryContext();
			}

			return valbool;
		}

		public bool IsOwnerFlagged()
		{
			bool valbool;
			if (owner == null)
			{
				valbool = false;
			}
			else
			{
				valbool = owner.IsFlagged();
			}

			return valbool;
		}

		/// <summary>
		/// With no owner this reports empty, unlike the other owner checks, which report false.
		/// </summary>
		public bool IsOwnerEmpty()
		{
			bool valbool;
			if (owner == null)
			{
				valbool = true;
			}
			else
			{
				valbool = owner.IsEmpty();
			}

			return valbool;
		}

		internal void SetValueCode(int paramInt)
		{
			valueCode = paramInt;
		}

		internal int GetValueCode()
		{
			int paramInt = valueCode;
			return paramInt;
		}

		internal int GetAlternateCode()
		{
			int paramInt = alternateCode;
			return paramInt;
		}

		private FieldTableBase owner = null; // reference to the owner of this field
		protected internal int currentContext = -1;
		internal string supportedVersion = "";
		internal string extraVersion = "";
		private bool validated = false;
		private bool dirtyFlag = false;
		private bool locked = false;

		/// <summary>
		/// Constructor for test
		/// </summary>
		internal RequestField()
		{
		}

		internal RequestField(object dataClient, string paramvarTag, string var_name, int param_min_spec_version, int param_max_spec_version, int elementLevel)
		{
			owner = null;

			if (dataClient is FieldTableBase)
			{
				owner = (FieldTableBase) dataClient;
			}

			this.requirement = 1;
			filterMode = "";
			overrideName = "";

			minVersion = "";
			this.supportedVersion = "";
			this.xmlTag = var_name;
			requestName = paramvarTag;
			valueCode = param_min_spec_version;
			alternateCode = param_max_spec_version;
			category = elementLevel;
			isDefaultSet = false;
		}

		/// <summary>
		/// Gets the field level.
		/// </summary>
		/// <returns> the level</returns>
		internal int GetCategory()
		{
			int level = category;
			return level;
		}

		/// <summary>
		/// Returns the state of the default-set flag of this datafield.
		/// </summary>
		/// <returns> true if the flag is set</returns>
		internal virtual bool IsEmpty()
		{
			bool dirty = isDefaultSet;
			return dirty;
		}

		/// <summary>
		/// Sets the default-set flag of this datafield.
		/// </summary>
		/// <param name="dirty"> - the new state of the flag</param>
		internal void SetDefaultSet(bool dirty)
		{
			isDefaultSet = dirty;
		}

		/// <summary>
		/// Sets the filter mode of this element.
		/// </summary>
		/// <param name="paramstring"> the filter mode</param>
		public void SetFilterMode(string paramstring)
		{
			filterMode = paramstring;
		}

		/// <summary>
		/// Sets the override name of this element.
		/// </summary>
		/// <param name="paramstring"> the override name</param>
		public void SetOverrideName(string paramstring)
		{
			overrideName = paramstring;
		}

		/// <summary>
		/// Marks this element as validated.
		/// </summary>
		public void MarkValidated()
		{
			validated = true;
		}

		/// <summary>
		/// Gets whether this element has been marked as validated.
		/// </summary>
		/// <returns> true if the element is marked as validated</returns>
		public bool IsValidated()
		{
			bool changed = validated;
			return changed;
		}

		/// <summary>
		/// Marks this element as dirty.
		/// </summary>
		public void MarkDirty()
		{
			dirtyFlag = true;
		}

		/// <summary>
		/// Gets whether this element has been marked as dirty.
		/// </summary>
		/// <returns> true if the element is marked as dirty</returns>
		public bool IsDirty()
		{
			bool returned = dirtyFlag;
			return returned;
		}

		/// <summary>
		/// Clears the dirty flag of this element.
		/// </summary>
		public void ClearDirty()
		{
			dirtyFlag = false;
		}

		/// <summary>
		/// Marks this element as locked.
		/// </summary>
		public void MarkLocked()
		{
			locked = true;
		}

		/// <summary>
		/// Gets whether this element has been marked as locked.
		/// </summary>
		/// <returns> true if the element is locked</returns>
		public bool IsLocked()
		{
			bool changed = locked;
			return changed;
		}

		/// <summary>
		/// Returns the default indicator attribute state for this element.
		/// </summary>
		/// <returns> 0 if the value is from QuickBooks, 1 if it is set by the caller, 2 if it represents a default value</returns>
		internal int GetRequirement()
		{
			int defaultState = this.requirement;
			return defaultState;
		}

		/// <summary>
		/// Sets the default indicator attribute for this element (value is serialized when appropriate).
		/// </summary>
		/// <param name="paramInt"> the value of the state: 0 -> value from server, 1 -> set by the caller, 2 -> default value</param>
		internal void SetRequirement(int paramInt)
		{
			this.requirement = paramInt;
		}

		/// <summary>
		/// Gets the include code depending on the current request context
		/// </summary>
		/// <param name="paramInt">the current request context</param>
		/// <returns>the include code; 2 means the element is left out</returns>
		internal virtual int ResolveRequirement(int paramInt)
		{
			int spec;

			if (filterMode.Equals("EXCLUDEALL") && IsOwnerPresent())
			{
				spec = 2; // ON for the Query but OFF all others
			}
			else if (filterMode.Equals("EXCLUDE") && IsOwnerPresent() && owner.IsVersionAtMost("6.0"))
			{
				spec = 2; // ON for the Query but OFF all others
			}
			else if (filterMode.Equals("EXCLUDEOLD") && IsOwnerPresent() && owner.IsVersionAtMost("6.0"))
			{
				spec = 2;
			}
			else if (filterMode.Equals("EXCLUDEUNIFIED") && IsOwnerPresent() && owner.IsVersionAtLeast("7.0"))
			{
				spec = 2;
			}
			else if ((paramInt == 7) || (paramInt == 8))
			{
				spec = valueCode;
			}
			else if ((paramInt == 5) || (paramInt == 6))
			{
				if (requestName.Equals("Id"))
				{
					spec = 0;
				}
				else
				{
					spec = 2;
				}
			}
			else if (paramInt == 2)
			{
				spec = 1;
			}
			else if (paramInt == 0)
			{
				spec = valueCode;
			}
			else
			{
				spec = alternateCode;
			}

			return spec;
		}

		/// <summary>
		/// Gets the serialization indicator depending on the current request context
		/// </summary>
		/// <param name="paramInt">the current request context</param>
		/// <returns>false if the field can't be serialized or if not required, otherwise true</returns>
		internal virtual bool IsSerializable(int paramInt)
		{
			bool var;

			try
			{
				if (owner != null)
				{
					if (!owner.IsVersionAtLeast(minVersion))
					{
						return false;
					}

					if (!owner.IsVersionAtMost(this.supportedVersion))
					{
						return false;
					}

					// The extra version applies only to modify context 1.
					if (paramInt == 1)
					{
						if (!extraVersion.Equals(""))
						{
							if (!owner.IsVersionAtLeast(extraVersion))
							{
								return false;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				return false;
			}

			// Server-sourced values are never echoed back, even when they hold data.
			if (this.requirement == 0)
			{
				var = false; // 0 => value came from server, skip all processing
			}
			else if (this.requirement == 2)
			{
				var = true; // 2 => value was defaulted, always send
			}
			else if (paramInt == 8)
			{
				var = HasAnyValue();
			}
			else if (paramInt == 7)
			{
				var = (HasAnyValue() || isDefaultSet);
			}
			else if (paramInt != 1)
			{
				var = HasAnyValue();
			}
			else
			{
				var = (HasAnyValue() || isDefaultSet);
			}

			return var;
		}

		/// <summary>
		/// Sets the minimum version on this element
		/// </summary>
		/// <param name="paramstring">the minimum version</param>
		internal void SetMinVersion(string paramstring)
		{
			this.minVersion = paramstring;
		}

		/// <summary>
		/// Sets the extra version on this element
		/// </summary>
		/// <param name="paramstring">the extra version</param>
		internal void SetExtraVersion(string paramstring)
		{
			this.extraVersion = paramstring;
		}

		/// <summary>
		/// Sets the supported version on this element
		/// </summary>
		/// <param name="paramstring">the supported version</param>
		internal void SetSupportedVersion(string paramstring)
		{
			this.supportedVersion = paramstring;
		}

		/// <summary>
		/// Gets the QBXML in escaped serialized format
		/// @Param necessity the current element necessity code
		/// </summary>
		internal string BuildValueFor(int paramInt)
		{
			// Context is set only for the BuildXml call, so nested groups read it, and it is reset
			// to -1 afterwards.
			currentContext = paramInt;
			string temp_string = BuildXml();
			currentContext = -1;
			return temp_string;
		}

		/// <summary>
		/// Gets the QBXML in escaped serialized format
		/// @Param necessity the current element necessity code
		/// </summary>
		internal string BuildRequiredValue(int paramInt)
		{
			int includeExclude = ResolveRequirement(paramInt);
			string temp_string;
			if (includeExclude == 2)
			{
				temp_string = "";
			}
			else if (IsSerializable(paramInt))
			{
				temp_string = BuildValueFor(paramInt);
			}
			else
			{
				temp_string = "";
			}

			return temp_string;
		}

		/// <summary>
		/// Gets the QBXML in escaped serialized format; throws an exception if the element is required
		/// in the given context and is not serializable.
		/// @Param necessity the current element necessity code
		/// </summary>
		internal string BuildCheckedValue(int paramInt, int minspec)
		{
			string temp_string;
			// A field that is required in this context (the context equals minspec) but cannot be
			// sent raises error 201 instead of being dropped.
			if ((paramInt == minspec) && (!IsSerializable(paramInt)))
			{
				throw new QbRequestException(201, "Required field " + GetRequestName() + " not specified.");
			}
			else
			{
				temp_string = BuildRequiredValue(paramInt);
			}

			return temp_string;
		}

		/// <summary>
		/// Gets the tag name used to serialize this element; should be overridden by aggregate classes.
		/// @Returns - the tag name of this element
		/// </summary>
		internal virtual string GetDisplayName()
		{
			string strVar;

			if (GetOwner() == null)
			{
				strVar = this.xmlTag;
			}
			else if (GetOwner().IsVersionAtLeast("7.0"))
			{
				strVar = this.xmlTag;
			}
			else if (IsOwnerSerializable() && (!overrideName.Equals("")))
			{
				strVar = overrideName;
			}
			else if (this.IsOwnerPresent())
			{
				if (!filterMode.Equals(""))
				{
					strVar = filterMode;
				}
				else
				{
					strVar = xmlTag;
				}
			}
			else
			{
				strVar = this.xmlTag;
			}

			return strVar;
		}

		/// <summary>
		/// Sets XML tag for data field; it serializes the tag to XML by including it inside angle brackets.
		/// </summary>
		internal void SetElementName(string paramstring)
		{
			this.xmlTag = paramstring;
		}

		/// <summary>
		/// Gets the name of the tag for this element
		/// </summary>
		/// <returns> the tag name (note: it is not xml-escaped)</returns>
		internal virtual string GetRequestName()
		{
			string paramString = requestName;
			return paramString;
		}
	}
}
