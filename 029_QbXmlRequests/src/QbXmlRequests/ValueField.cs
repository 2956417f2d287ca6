namespace QbXmlRequests
{
	/// <summary>
	/// Group that can hold a raw XML value; that text replaces the generated XML unless a child has
	/// its default flag set.
	/// </summary>
	internal class ValueField : FieldGroup
	{
		protected internal string valueText = "";
		protected internal string fallbackText = "";

		internal ValueField(object dataClient, string varTag, string var_name, int param_min_spec_version, int param_max_spec_version, int elementLevel) : base (dataClient, varTag, var_name, param_min_spec_version, param_max_spec_version, elementLevel)
		{
			OnInitialize();
		}

		internal ValueField()
		{
			Configure("", 1, 1, 2);
		}

		public void Configure(string varTag, int param_min_spec_version, int param_max_spec_version, int elementLevel)
		{
			this.requirement = 1;

			filterMode = "";
			overrideName = "";

			minVersion = "";
			this.supportedVersion = "";
			this.SetElementName(varTag);
			requestName = varTag;
			valueCode = param_min_spec_version;
			alternateCode = param_max_spec_version;
			category = elementLevel;
			isDefaultSet = false;
			OnInitialize();
		}

		/// <summary>
		/// Gets XML-escaped string representation of the values contained in this data field (including all descendants)
		/// 
		/// @Returns - a string containing the XML-escaped string representation of the values contained in this data field (including all descendants)
		/// </summary>
		public virtual string BuildXmlWithSession(object dataclient)
		{
			// The owner is attached only for this build and always detached afterwards, so fields
			// keep no session between calls.
			SetOwner(dataclient);

			for (int i = 0; i < FieldCount; i++)
			{
				Fields[i].SetOwner(dataclient);
			}

			string cachedString = "";

			try
			{
				cachedString = BuildXml();
			}
			finally
			{
				for (int i = 0; i < FieldCount; i++)
				{
					Fields[i].SetOwner(null);
				}

				SetOwner(null);
			}

			return cachedString;
		}

		/// <summary>
		/// Initializes any list objects contained in the extended classes
		/// </summary>
		protected internal virtual void OnInitialize()
		{
		}

		/// <summary>
		/// Gets a status indicating whether any element in this aggregate has its default-set flag set
		/// @Returns status True if an element in this object has the flag set
		/// </summary>
		internal override bool IsEmpty()
		{
			int iCount = 0;
			while (iCount < FieldCount)
			{
				if (Fields[iCount].IsEmpty())
				{
					return true;
				}

				iCount++;
			}

			return false;
		}

		public string GetOwner()
		{
			string cachedString;
			// The stored text is used only while no child has its default flag set; otherwise the
			// XML is rebuilt.
			if (this.valueText.Length > 0 && !this.IsEmpty())
			{
				cachedString = this.valueText;
			}
			else if (fallbackText.Length > 0 && !this.IsEmpty())
			{
				cachedString = fallbackText;
			}
			else
			{
				// Context 7 is left set after this call.
				currentContext = 7; // indicates exists query request
				cachedString = this.BuildXml();
			}

			return cachedString;
		}

		public string GetValueWithSession(object dataclient)
		{
			string cachedString;
			if (this.valueText.Length > 0 && !this.IsEmpty())
			{
				cachedString = this.valueText;
			}
			else if (fallbackText.Length > 0 && !this.IsEmpty())
			{
				cachedString = fallbackText;
			}
			else
			{
				currentContext = 7; // indicates exists query request
				cachedString = this.BuildXmlWithSession(dataclient);
			}

			return cachedString;
		}

		/// <summary>
		/// Setting new text parses it into the children and drops any fallback text.
		/// </summary>
		public virtual void SetValueText(string pVal)
		{
			SetValue(pVal);
			this.valueText = pVal;
			fallbackText = "";
		}
	}
}
