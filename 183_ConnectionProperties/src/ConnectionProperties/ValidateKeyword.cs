namespace ConnectionProperties
{
	/// <summary>
	/// The validate verb.
	/// </summary>
	internal sealed class ValidateKeyword : ScriptKeyword
	{
		/// <summary>
		/// The verb token definitions.
		/// </summary>
		internal static KeywordDefinition definition = new KeywordDefinition("validate", "rsb:validate", "api:validate", "arc:validate", new string[] { "assert" });

		/// <summary>
		/// The parent code.
		/// </summary>
		protected internal CommandContext commandContext;

		/// <summary>
		/// The keyword name.
		/// </summary>
		private string keywordName = null;

		/// <summary>
		/// The item name value.
		/// </summary>
		protected internal ValueExpression itemSelector = null;

		/// <summary>
		/// The attribute name value.
		/// </summary>
		protected internal ValueExpression attributeSelector = null;

		/// <summary>
		/// The error code.
		/// </summary>
		protected internal ValueExpression codeSelector = null;

		/// <summary>
		/// The description
		/// </summary>
		protected internal ValueExpression descriptionSelector = null;

		/// <summary>
		/// Constructs a new Validate with the specified code.
		/// </summary>
		/// <param name="code"> Code.
		/// 
		/// </param>
		/// <exception cref="ScriptException"> </exception>
		public ValidateKeyword(CommandContext code)
		{
			commandContext = code;
			keywordName = definition.j(code);

			ChildIterator tokens = commandContext.dsc.T();
			while (tokens.Xm())
			{
				ScopedAttribute t = (ScopedAttribute)tokens.oz();
				string k = t.GetName();
				string v = t.GetValue();
				// Names are lower-cased, so matching ignores case. Any name starting with "attr"
				// counts as attr, and any name starting with "desc" or "mes" counts as the
				// message.
				k = k.ToLower();
				if (k.Equals("item"))
				{
					itemSelector = new ValueExpression(v, commandContext);
				}
				else if (k.StartsWith("attr"))
				{
					attributeSelector = new ValueExpression(v, commandContext);
				}
				else if (k.Equals("code"))
				{
					codeSelector = new ValueExpression(v, commandContext);
				}
				else if (k.StartsWith("desc") || k.StartsWith("mes"))
				{
					descriptionSelector = new ValueExpression(v, commandContext);
				}
				else
				{
					throw new ScriptException(GetName(), "Unknown attribute " + k + ".", commandContext);
				}
			}

			// At least one of item or attr is required, and this is checked when the script is
			// parsed rather than when it runs.
			if (attributeSelector == null && itemSelector == null)
			{
				throw new ScriptException(GetName(), "Attribute 'item' or 'attr' must be specified for " + GetName() + ".", commandContext);
			}
		}

		/// <summary>
		/// Execute the code.
		/// </summary>
		/// <param name="context"> Context.
		/// 
		/// </param>
		/// <exception cref="ScriptException"> </exception>
		public void Process(RequestContext context)
		{
			context.SetStage(commandContext.dsh);
			context.NotifyEnter(this);
			try
			{
				ApplyValidation(this, context);
			}
			catch (QueueException e)
			{
				context.NotifyFail(this, e);
				throw;
			}
			finally
			{
				context.NotifyLeave(this);
			}
		}

		/// <summary>
		/// Execute the code.
		/// </summary>
		/// <param name="validate"> object. </param>
		/// <param name="context"> The run-time context. </param>
		/// <exception cref="ScriptException"> Validation fails. </exception>
		public static void ApplyValidation(ValidateKeyword validate, RequestContext context)
		{
			// An empty attrName means only the item's existence is checked.
			bool isValid = true;
			string attrName = "";
			string name = "";
			AttributeItem item = null;

			//Process the item attribute
			if (validate.itemSelector != null)
			{
				name = validate.itemSelector.D(context);
				item = context.TryGetItem(name);
			}
			//Process the attr attribute
			if (validate.attributeSelector != null)
			{
				attrName = validate.attributeSelector.D(context);
				//Process qualified variable name
				int delim;
				// A dotted name such as "conn.user" checks attribute "user" on item "conn",
				// overriding any item attribute. Without a dot and without item, the current item
				// from PeekItem is checked.
				if ((delim = attrName.IndexOf('.')) >= 0)
				{
					name = StringHelper.E(attrName, 0, delim);
					item = context.TryGetItem(name);
					attrName = StringHelper.y(attrName, delim + 1);
				}
				else if (validate.itemSelector == null)
				{
					item = context.PeekItem();
				}
			}
			// A missing item always fails validation.
			if (item == null)
			{
				isValid = false;
			}

			// The attribute check runs only when AttributeNames.g rejects attrName. The result
			// then depends on AttributeNames.g applied to the stored value.
			if (isValid && !AttributeNames.g(attrName))
			{
				if (item.GetAttrCount(attrName) == 0)
				{
					isValid = false;
				}
				else
				{
					//the parent object has the attribute.
					isValid = !AttributeNames.g(item.GetAttr(attrName));
				}
			}
			if (!isValid)
			{
				// The error code defaults to the keyword name; a code attribute replaces it.
				string err = validate.GetName();
				if (validate.codeSelector != null)
				{
					err = validate.codeSelector.D(context);
				}
				// With attr "user" the default text is "The user setting is required."; without an
				// attribute name it names the item instead. A description replaces the whole text.
				string msg = "The ";
				if (AttributeNames.g(attrName))
				{
					msg += name;
				}
				else
				{
					msg += attrName;
				}
				msg += " setting is required.";
				if (validate.descriptionSelector != null)
				{
					msg = validate.descriptionSelector.D(context);
				}
				throw new ScriptException(err, msg, validate.commandContext);
			}

		}

		/// <summary>
		/// Returns code string of this element or lower-cased token key if the
		/// element is an operator.
		/// </summary>
		/// <returns> String. </returns>
		public string GetName()
		{
			return keywordName;
		}

		/// <summary>
		/// For debugging
		/// 
		/// </summary>
		public void WriteOutput(ScriptOutput r)
		{
			if (r is ScriptWriter)
			{
				WriteDebug((ScriptWriter)r);
			}
			else
			{
				r.v(GetName());
			}
		}

		/// <summary>
		/// For debugging
		/// 
		/// </summary>
		private void WriteDebug(ScriptWriter r)
		{
			if (commandContext != null)
				r.K(commandContext).y();

			r.w("RSBValidateKeyWord.Exec(");

			r.s("RSBValidateKeyWord", GetName(), itemSelector, attributeSelector, codeSelector, descriptionSelector).w(", ");
			r.i().w(")").E();
		}
	}
}
