/*
 * Creates operations, formatters, item formatters and feed formatters by name from entries
 * returned by context.N().Dm for a numeric kind. Resolve tries a fixed series of name forms, and
 * CreateInstance builds an object from each entry found. GetKind rejects objects of the wrong
 * kind, so the next name is tried. Each Load method throws an Ovu when all attempts fail, and
 * otherwise casts the result.
 */
using System;
using System.Reflection;
using dko150S;

namespace dko150S
{
	internal sealed class ExtensionLoader
	{
		private const int OperationKind = 1;

		private const int FormatterKind = 2;

		private const int ItemFormatterKind = 3;

		private const int FeedFormatterKind = 4;

		public Ex LoadOperation(string name, OgA context)
		{
			object instance = Resolve(name, OperationKind, context);
			if (instance == null)
			{
				throw new Ovu("rsb:load_operation", "The operation '" + name + "' could not be found.");
			}
			return (Ex)instance;
		}

		public pK LoadFormatter(string name, OgA context)
		{
			object instance = Resolve(name, FormatterKind, context);
			if (instance == null)
			{
				throw new Ovu("rsb:load_formatter", "The formatter '" + name + "' could not be found.");
			}
			return (pK)instance;
		}

		public ORR LoadItemFormatter(string name, OgA context)
		{
			object instance = Resolve(name, ItemFormatterKind, context);
			if (instance == null)
			{
				throw new Ovu("rsb:load_formatter", "The formatter '" + name + "' could not be found.");
			}
			return (ORR)instance;
		}

		public ORx LoadFeedFormatter(string name, OgA context)
		{
			object instance = Resolve(name, FeedFormatterKind, context);
			if (instance == null)
			{
				throw new Ovu("rsb:load_formatter", "The formatter '" + name + "' could not be found.");
			}
			return (ORx)instance;
		}

		/// <summary>
		/// Looks up the type under OperationKind without instantiating it, then asks the entry's q
		/// for the method matching the name and arguments. An entry with a null h counts as not
		/// found.
		/// </summary>
		public MethodInfo LoadFunction(string typeName, string functionName, string[] arguments, OgA context)
		{
			OBg entry = context.N().Dm(typeName, OperationKind);
			if (entry == null || entry.h == null)
			{
				throw new Ovu("rsb:load_function", "The function type '" + typeName + "' could not be found.");
			}
			MethodInfo method = entry.q(functionName, arguments);
			if (method == null)
			{
				throw new Ovu("rsb:load_function", "The function '" + functionName + "' could not be found.");
			}
			return method;
		}

		private object Resolve(string name, int kind, OgA context)
		{
			OBR registry = context.N();
			// OQm.F may give a different type name. When it returns null the input is used as
			// given, and the original name is still used for the last lower-cased attempt.
			string typeName = OQm.F(name);
			if (typeName == null)
			{
				typeName = name;
			}
			// Lookup order: the plain name, then under the MelmeTro prefix, then the plain name
			// again, then formatter namespaces in exact, lower-cased type and lower-cased original
			// name forms.
			OBg entry = registry.Dm(typeName, kind);
			object instance = CreateInstance(entry, kind);
			if (instance == null)
			{
				entry = registry.Dm("MelmeTro." + typeName, kind);
				instance = CreateInstance(entry, kind);
				if (instance == null)
				{
					entry = registry.Dm(typeName, kind);
					instance = CreateInstance(entry, kind);
					if (instance == null && (kind == FormatterKind || kind == ItemFormatterKind || kind == FeedFormatterKind))
					{
						instance = CreateInstance(registry.Dm("MelmeTro.Formatters." + typeName, kind), kind);
						if (instance == null)
						{
							instance = CreateInstance(registry.Dm("MelmeTro.Formatters." + typeName.ToLowerInvariant(), kind), kind);
						}
						if (instance == null)
						{
							instance = CreateInstance(registry.Dm("MelmeTro.Formatters." + name.ToLowerInvariant(), kind), kind);
						}
						// Item and feed formatters are first tried in the Formatters namespace,
						// then in their own ItemFormatters or FeedFormatters namespace with the
						// same three name forms. For the name Json with no mapping, an item
						// formatter search ends at MelmeTro.ItemFormatters.json.
						if (instance == null && kind == ItemFormatterKind)
						{
							instance = CreateInstance(registry.Dm("MelmeTro.ItemFormatters." + typeName, kind), kind);
							if (instance == null)
							{
								instance = CreateInstance(registry.Dm("MelmeTro.ItemFormatters." + typeName.ToLowerInvariant(), kind), kind);
							}
							if (instance == null)
							{
								instance = CreateInstance(registry.Dm("MelmeTro.ItemFormatters." + name.ToLowerInvariant(), kind), kind);
							}
						}
						else if (instance == null && kind == FeedFormatterKind)
						{
							instance = CreateInstance(registry.Dm("MelmeTro.FeedFormatters." + typeName, kind), kind);
							if (instance == null)
							{
								instance = CreateInstance(registry.Dm("MelmeTro.FeedFormatters." + typeName.ToLowerInvariant(), kind), kind);
							}
							if (instance == null)
							{
								instance = CreateInstance(registry.Dm("MelmeTro.FeedFormatters." + name.ToLowerInvariant(), kind), kind);
							}
						}
					}
				}
			}
			return instance;
		}

		/// <summary>
		/// An entry with a type h is created through its parameterless constructor. Otherwise an
		/// entry with both B and K is wrapped in an OmB. A result whose kind differs from the one
		/// requested is discarded, and null is returned.
		/// </summary>
		private object CreateInstance(OBg entry, int kind)
		{
			if (entry == null)
			{
				return null;
			}
			object instance = null;
			if (entry.h != null)
			{
				instance = Activator.CreateInstance(entry.h);
			}
			else if (entry.B != null && entry.K != null)
			{
				instance = new OmB(entry.B, entry.K);
			}
			if (instance != null && GetKind(instance) == kind)
			{
				return instance;
			}
			return null;
		}

		/// <summary>
		/// The checks run in order, so an object that is both pK and ORx or ORR counts as a
		/// formatter and is rejected when an item or feed formatter is requested; -1 matches no
		/// kind.
		/// </summary>
		private int GetKind(object instance)
		{
			if (instance is Ex)
			{
				return OperationKind;
			}
			if (instance is pK)
			{
				return FormatterKind;
			}
			if (instance is ORx)
			{
				return FeedFormatterKind;
			}
			if (instance is ORR)
			{
				return ItemFormatterKind;
			}
			return -1;
		}
	}
}
