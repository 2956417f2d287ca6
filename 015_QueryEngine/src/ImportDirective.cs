/*
 * Turns an import tag into a library import. The constructor reads lib, ns and prefix as
 * AttributeValue expressions and checks how they are combined. ApplyTo evaluates them against an
 * ExecutionContext and registers the result with that context's imports. A relative library path
 * is resolved at run time by probing the working directory, the home-resolved path and the
 * compiled file's directory, each with and without a .dll suffix. WriteTo only emits the tag name.
 */
using System;

///
/// Import statement implementation for Executing modes, mainly the runtime namespaces and imports
/// 

namespace QueryEngine
{
	
	internal sealed class ImportDirective:ScriptElement
	{
		private AttributeValue library;
		protected internal NavigatorNode context;
		private AttributeValue namespaceValue;
		private AttributeValue prefix;
		private string displayName = null;
		internal static KeywordDescriptor ImportKeywords = new KeywordDescriptor("import", "rsb:import", "api:import", "arc:import", new string[]{});
		/// <summary>
		/// Captured from the owning document at construction, so ApplyTo can probe next to the
		/// compiled file even when the working directory is elsewhere.
		/// </summary>
		private string baseDirectory = null;
		public ImportDirective(NavigatorNode node):base()
		{
			//Process attributes
			context = node;
			displayName = ImportDirective.ImportKeywords.ResolveName(node);
			baseDirectory = context.Owner.BaseDirectory;
			ElementFactory.Create(node.GetParent());
			IValueHolder attributes = context.Attributes.GetIterator();
			// The names lib, prefix and ns are matched and any other name throws. A repeated
			// attribute replaces the earlier value.
			while (attributes.HasNext())
			{
				QualifiedAttribute attribute = (QualifiedAttribute) attributes.Next();
				string name = attribute.GetLocalName();
				string value = attribute.GetValue();
				bool mismatch = !TextUtil.EqualsIgnoreCase(name, "lib");
				if (!mismatch)
				{
					library = new AttributeValue(value, context);
				}
				else
				{
					mismatch = !TextUtil.EqualsIgnoreCase(name, "prefix");
					if (!mismatch)
					{
						prefix = new AttributeValue(value, context);
					}
					else
					{
						mismatch = !TextUtil.EqualsIgnoreCase(name, "ns");
						if (!mismatch)
						{
							namespaceValue = new AttributeValue(value, context);
						}
						else
						{
							throw new RuleCompileException(this.GetDisplayName(), "Unknown attribute " + name + ".", context);
						}
					}
				}
			}
			
			//Make sure name was specified
			bool invalid = library == null;
			if (invalid)
			{
				throw new RuleCompileException(this.GetDisplayName(), "Attribute 'lib' must be specified for " + this.GetDisplayName() + ".", context);
			}
			
			//A ns needs to exist if prefix exists
			invalid = prefix != null && namespaceValue == null;
			if (invalid)
			{
				throw new RuleCompileException(this.GetDisplayName(), "Attribute 'ns' must be specified with the 'prefix' attribute in " + this.GetDisplayName() + ".", context);
			}
		}
		
		public void ApplyTo(ExecutionContext execution)
		{
			string path = library.Evaluate(execution);
			// Every branch ends in break, so this makes at most one pass. The first existing
			// candidate replaces path, and if none exists the relative path is passed on
			// unchanged. For example, lib="util" with no file named util in the working directory
			// but util.dll there yields the working directory combined with util.dll.
			while (!StringHelper.IsAbsolutePath(path))
			{
				string candidate = StringHelper.CombinePath(execution.Runtime.WorkingDirectory, path);
				bool missing = !StringHelper.FileExists(candidate);
				if (!missing)
				{
					path = candidate;
					break;
				}
				
				else
				{
					missing = !StringHelper.FileExists(candidate + ".dll");
					if (!missing)
					{
						path = candidate + ".dll";
						break;
					}
					else
					{
						// The home-directory probe is tried only when the path contains '~'. The
						// base-directory probe runs either way once the home candidates are
						// missing.
						missing = path.IndexOf('~') == - 1;
						if (!missing)
						{
							candidate = PathResolver.ResolveHome(execution, path);
							missing = !StringHelper.FileExists(candidate);
							if (!missing)
							{
								path = candidate;
								break;
							}
							else
							{
								missing = !StringHelper.FileExists(candidate + ".dll");
								if (!missing)
								{
									path = candidate + ".dll";
									break;
								}
							}
						}
						
						candidate = StringHelper.CombinePath(baseDirectory, path);
						missing = !StringHelper.FileExists(candidate);
						if (!missing)
						{
							path = candidate;
							break;
						}
						else
						{
							missing = !StringHelper.FileExists(candidate + ".dll");
							if (!missing)
							{
								path = candidate + ".dll";
								break;
							}
						}
					}
					break;
				}
			}
			
			// ns and prefix are optional, so their values are passed as null when the attributes
			// were not given.
			execution.GetImports().AddImport(path, namespaceValue != null?namespaceValue.Evaluate(execution):null, prefix != null?prefix.Evaluate(execution):null);
		}
		public string GetDisplayName()
		{
			string name = displayName;
			return name;
		}
		public void WriteTo(ICodeWriter writer)
		{
			writer.WriteTag(this.GetDisplayName());
		}
	}
}
