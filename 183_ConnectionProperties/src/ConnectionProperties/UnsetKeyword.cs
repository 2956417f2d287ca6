namespace ConnectionProperties
{
	/// <summary>
	/// The unset verb.
	/// </summary>
	internal sealed class UnsetKeyword : ScriptKeyword
	{
		/// <summary>
		/// The verb token definitions.
		/// </summary>
		internal static KeywordDefinition Definition = new KeywordDefinition("unset", "rsb:unset", "api:unset", "arc:unset", new string[0]);

		/// <summary>
		/// The item name value.
		/// </summary>
		private ValueExpression itemSelector;

		/// <summary>
		/// The attribute name value.
		/// </summary>
		private ValueExpression attributeSelector;

		/// <summary>
		/// The namespace declaration value.
		/// </summary>
		private ValueExpression namespaceSelector;

		/// <summary>
		/// The parent code.
		/// </summary>
		private CommandContext commandContext;

		/// <summary>
		/// The keyword name.
		/// </summary>
		private string keywordName = null;

		/// <summary>
		/// Constructs a new Unset with the specified code.
		/// </summary>
		/// <param name="code"> Code.
		/// 
		/// </param>
		/// <exception cref="ScriptException"> </exception>
		public UnsetKeyword(CommandContext code)
		{
			// GetName returns this value, so every error raised by this keyword carries it.
			commandContext = code;
			keywordName = Definition.j(code);

			// Each attribute is read once. A repeated attribute replaces the earlier selector, and
			// any name other than item, attr or ns aborts construction.
			ChildIterator tokens = commandContext.dsc.T();
			while (tokens.Xm())
			{
				ScopedAttribute t = (ScopedAttribute)tokens.oz();
				string k = t.GetName();
				string v = t.GetValue();
				if (StringHelper.L(k, "item"))
				{
					itemSelector = new ValueExpression(v, commandContext);
				}
				else if (StringHelper.L(k, "attr"))
				{
					attributeSelector = new ValueExpression(v, commandContext);
				}
				else if (StringHelper.L(k, "ns"))
				{
					namespaceSelector = new ValueExpression(v, commandContext);
				}
				else
				{
					throw new ScriptException(GetName(), "Unknown attribute \"" + k + "\".", commandContext);
				}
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
			// NotifyLeave runs on both success and failure. Only a QueueException is reported
			// through NotifyFail before it is rethrown.
			context.SetStage(commandContext.dsh);
			context.NotifyEnter(this);
			try
			{
				ApplyUnset(this, context);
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
		/// Execute the unset operator.
		/// </summary>
		/// <param name="unset"> Unset object. </param>
		/// <param name="context"> The run-time context. </param>
		/// <exception cref="ScriptException"> Can be unset because it is not a namespace
		/// or symbol name. </exception>
		public static void ApplyUnset(UnsetKeyword unset, RequestContext context)
		{
			// The target is the named item when item is given, otherwise the current output item.
			AttributeItem ns = null;
			string nsName = null;
			//Process the item attribute
			if (unset.itemSelector != null)
			{
				ns = context.TryGetItem(unset.itemSelector.D(context));
			}
			else
			{
				ns = context.PeekOutput();
			}
			// Determine namespace and variable name
			if (unset.attributeSelector != null)
			{
				nsName = unset.attributeSelector.D(context);

				//Process qualified variable name
				int delim;
				// A dotted name splits at the first dot. For "user.name", item "user" replaces the
				// target and "name" becomes the attribute to clear.
				if ((delim = nsName.IndexOf('.')) != -1)
				{
					ns = context.TryGetItem(StringHelper.E(nsName, 0, delim));
					nsName = StringHelper.y(nsName, delim + 1);
				}
			}
			// Declare the namespace
			if (unset.namespaceSelector != null)
			{
				// Namespace removal runs before the attribute or item removal below, so one call
				// can do both.
				NamespaceDeclaration nsDeclaration = new NamespaceDeclaration(unset.namespaceSelector.D(context));
				if (nsDeclaration != null)
				{
					if (ns != null)
					{
						ns.RemoveSetting(nsDeclaration.U, nsDeclaration.y);
					}
				}
				else
				{
					throw new ScriptException(unset.GetName(), "Invalid namespace declaration: " + unset.namespaceSelector.D(context), unset.commandContext);
				}
			}

			// A null target removes nothing and raises no error.
			if (ns != null)
			{
				// When an attribute name is set, only that attribute is cleared and the item
				// itself stays.
				if (nsName != null)
				{
					// Unset the symbol
					ns.ClearAttribute(nsName);
				}
				else
				{
					// Unset the namespace
					if (unset.itemSelector != null)
					{
						// Items whose names start with "_" are refused. The item is removed only
						// when item is given and attr is not; with neither, nothing is removed.
						if (unset.itemSelector.D(context).StartsWith("_"))
						{
							throw new ScriptException(unset.GetName(), "You cannot delete an item whose name start with _ :" + unset.itemSelector.D(context), unset.commandContext);
						}
						else
						{
							context.RemoveItem(unset.itemSelector.D(context));
						}
					}
				}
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
		public void WriteOutput(ScriptOutput q)
		{
			// Only a ScriptWriter gets the full debug form; other outputs get just the keyword
			// name.
			if (q is ScriptWriter)
			{
				WriteDebug((ScriptWriter)q);
			}
			else
			{
				q.v(GetName());
			}
		}

		/// <summary>
		/// For debugging
		/// 
		/// </summary>
		private void WriteDebug(ScriptWriter q)
		{
			if (commandContext != null)
				q.K(commandContext).y();

			q.w("RSBUnsetKeyWord.Exec(");

			q.s("RSBUnsetKeyWord", GetName(), itemSelector, attributeSelector, namespaceSelector).w(", ");
			q.i().w(")").E();
		}
	}
}
