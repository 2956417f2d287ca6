/*
 * Includes another script. It either compiles and runs the script at run time or, when language is
 * set, keeps it only for its source text. The constructor parses file, resolvelocal and language,
 * and with resolvelocal="true" loads the script at compile time and stores its result on the
 * parent node. ApplyTo calls IncludeScript, which loads the script through LoadScript, limits
 * include depth with the runtime include stack and runs it. LoadScript and ReadContent share a
 * per-instance cache, so repeated executions of the same directive reuse what was already loaded
 * or read.
 */
using System;

///
/// Include file statement tag representation.

namespace QueryEngine
{
	internal sealed class IncludeDirective:ScriptElement
	{
		
		internal static KeywordDescriptor IncludeKeywords = new KeywordDescriptor("include", "rsb:include", "api:include", "arc:include", new string[]{});
		
		// <include>	// executing tag, non recursive
		
		// ATTRIBUTES
		//	file		NORMAL{0,1}
		//		destination file to be inlined and included
		//		file paths paths follows the settings: it can be relative to the current working
		//		directory or the compiled file directory
		//	resolvelocal	NORMAL{0,1}, when true the file is loaded while the tag is compiled
		//	language	NORMAL{0,1}, when set the tag is not executed
		
		// TAG CONTENTS
		// empty
		
		
		private NavigatorNode node;
		
		private AttributeValue file;
		
		private string displayName = null;
		
		/// <summary>
		/// Holds loaded CompiledScript objects keyed by the unresolved path, and file text keyed by
		/// the resolved path.
		/// </summary>
		private ConnectionParams cache = new ConnectionParams();
		
		private string language = null;
		
		private string baseDirectory = null;
		public IncludeDirective(NavigatorNode tag):base()
		{
			//Process attributes
			node = tag;
			displayName = IncludeDirective.IncludeKeywords.ResolveName(tag);
			baseDirectory = node.Owner.BaseDirectory;
			IValueHolder attributes = node.Attributes.GetIterator();
			bool resolveLocal = false;
			while (attributes.HasNext())
			{
				QualifiedAttribute attribute = (QualifiedAttribute) attributes.Next();
				string name = attribute.GetLocalName();
				string value = attribute.GetValue();
				// file and document are matched as case-insensitive prefixes, while resolvelocal
				// and language are matched as case-sensitive prefixes. Any other name throws.
				bool mismatch = !name.ToLower().StartsWith("file") && !name.ToLower().StartsWith("document");
				if (!mismatch)
				{
					file = new AttributeValue(value, node);
				}
				else
				{
					mismatch = !name.StartsWith("resolvelocal");
					if (!mismatch)
					{
						// Only the value true, in any letter case, turns resolvelocal on; other
						// values are ignored rather than rejected.
						mismatch = !value.ToLower().Equals("true");
						if (!mismatch)
						{
							resolveLocal = true;
						}
					}
					else
					{
						mismatch = !name.StartsWith("language");
						if (!mismatch)
						{
							language = value;
						}
						else
						{
							throw new RuleCompileException(this.GetDisplayName(), "Unknown attribute " + name + ".", node);
						}
					}
				}
			}
			
			//language attribute needs a file attribute
			bool flag = language != null && (file == null || file.ToString().Equals(""));
			if (flag)
			{
				throw new RuleCompileException(this.GetDisplayName(), "The file to be included must be specified when language is set.", node);
			}
			
			// Compile-time loading happens only when resolvelocal is on, language is unset and a
			// file is given. It runs without an execution context and uses the compiled file's
			// directory as the script's source directory.
			flag = !resolveLocal || language != null || file == null;
			if (!flag)
			{
				CompiledScript script = this.LoadScript(null, file.ToString(), true);
				flag = script != null;
				if (!flag)
				{
				}
				else
				{
					node.GetParent().UserData = script.GetResult();
				}
			}
		}
		
		public void ApplyTo(ExecutionContext execution)
		{
			//Checking if file has to be included as program file or as scripting
			//code to be interpreted
			
			bool hasLanguage = language != null;
			// A directive with language set is skipped at run time; its file is reached only
			// through ReadContent.
			if (hasLanguage)
			{
				return ;
			}
			
			execution.SetPosition(node.Ordinal);
			execution.Enter(this);
			try
			{
				IncludeDirective.IncludeScript(this, execution);
			}
			catch (ConnectionException ex)
			{
				execution.ReportError(this, ex);
				throw;
			}
			finally
			{
				execution.Leave(this);
			}
		}
		
		public static void IncludeScript(IncludeDirective directive, ExecutionContext execution)
		{
			bool flag = directive.language != null;
			if (flag)
			{
				return ;
			}
			
			if (directive.file == null)
			{
				throw new RuleCompileException(directive.GetDisplayName(), "The file to be included must be specified.",
					directive.node);
			}
			CompiledScript script = directive.LoadScript(execution, directive.file.Evaluate(execution), false);
			flag = script != null;
			if (flag)
			{
				//circular reference control
				flag = execution.Runtime.IncludeStack.Size() > 200;
				if (flag)
				{
					throw new RuleCompileException(directive.GetDisplayName(), "Unable to include file because scripts circular references.", directive.node);
				}
				
				// Popped in finally so the stack stays balanced even when the script fails,
				// keeping the depth count correct for later includes.
				execution.Runtime.IncludeStack.Push(script.GetResult());
				try
				{
					script.Run(execution);
				}
				finally
				{
					execution.Runtime.IncludeStack.Pop();
				}
			}
		}
		public string GetLanguage()
		{
			string value = language;
			return value;
		}
		public string ReadContent()
		{
			// Resolved without an execution context, relative to the compiled file's directory.
			// The text is cached under that resolved path so later calls skip the read.
			string path = PathResolver.ResolveRelative((ExecutionContext) null, baseDirectory, file.ToString());
			bool missing = !cache.ContainsKey(path);
			if (!missing)
			{
				string cached = (string) cache.Get(path);
				return cached;
			}
			
			string content = null;
			try
			{
				content = PathResolver.ReadText((IDocumentNode) null, path);
			}
			catch (ConnectionException ex)
			{
				throw new RuleCompileException(this.GetDisplayName(), "Unable to read the file specified in include." + CryptoException.Describe(ex), node);
			}
			
			cache.Set(path, content);
			return content;
		}
		
		private CompiledScript LoadScript(ExecutionContext execution, string path, bool useBaseDirectory)
		{
			try
			{
				string resolved = path;
				string key = path;
				// The cache lookup uses the path exactly as passed, before prefix stripping or
				// resolution.
				bool flag = !cache.ContainsKey(key);
				if (!flag)
				{
					CompiledScript cached = (CompiledScript) cache.Get(key);
					return cached;
				}
				
				// A null or empty path skips loading and the method returns null, which
				// IncludeScript treats as nothing to run.
				flag = path == null || path.Equals("");
				if (!flag)
				{
					string directory = baseDirectory;
					flag = !path.StartsWith("compiled://");
					if (!flag)
					{
						path = TextUtil.Substring(path, "compiled://".Length);
					}
					
					flag = path.IndexOf('~') == - 1;
					if (!flag)
					{
						// resolved is updated only for home paths; for relative paths it keeps the
						// text as passed, and that is what LoadCompiled receives.
						resolved = path = PathResolver.ResolveHome(execution, path);
					}
					else
					{
						flag = directory != null;
						if (!flag)
						{
						}
						else
						{
							path = PathResolver.ResolveRelative(execution, directory, path);
						}
					}
					
					string source = path;
					string sourceDirectory = PathResolver.GetDirectory(path);
					// At compile time the script's source directory is the compiled file's
					// directory; at run time it is the directory of the resolved path.
					flag = useBaseDirectory;
					if (!flag)
					{
					}
					else
					{
						sourceDirectory = directory;
					}
					
					CompiledScript script = null;
					// Lookup order: when feature 1 is off, a cached script is tried first. Then
					// LoadCompiled is tried, then the cache again. Only if all of these yield null
					// is the source parsed with RsbScriptParser.
					flag = FeatureFlags.IsEnabled(1);
					if (!flag)
					{
						script = PathResolver.GetCached(execution, source, sourceDirectory);
					}
					
					flag = script != null;
					if (!flag)
					{
						script = PathResolver.LoadCompiled(execution, path, baseDirectory, resolved);
					}
					
					flag = script != null;
					if (!flag)
					{
						script = PathResolver.GetCached(execution, source, sourceDirectory);
					}
					
					flag = script != null;
					if (!flag)
					{
						RsbScriptParser parser = new RsbScriptParser(source, sourceDirectory);
						parser.Load();
						script = parser;
					}
					
					// A freshly parsed script's root is attached under this node, linking the
					// included tree into the including document.
					flag = script is RsbScriptParser;
					if (!flag)
					{
					}
					else
					{
						//SET INCLUDE
						flag = node != null;
						if (!flag)
						{
						}
						else
						{
							NavigatorNode root = ((RsbScriptParser) script).RootNode;
							node.AppendChild(root);
							root.SetParent(node);
						}
					}
					
					cache.Set(key, script);
					return script;
				}
			}
			catch (System.Exception ex)
			{
				// Any failure, including one from the steps above, is rewrapped with the path as
				// it stood when the failure occurred.
				throw new RuleCompileException(this.GetDisplayName(), "Could not include file " + path + ". " + CryptoException.Describe(ex), node);
			}
			
			return null;
		}
		
		
		public string GetDisplayName()
		{
			string name = displayName;
			return name;
		}
		
		public void WriteTo(ICodeWriter writer)
		{
			bool plain = !(writer is CodeWriter);
			if (!plain)
			{
				this.WriteCode((CodeWriter) writer);
			}
			else
			{
				writer.WriteTag(this.GetDisplayName());
			}
		}
		
		private void WriteCode(CodeWriter writer)
		{
			bool hasNode = node != null;
			if (hasNode)
			{
				writer.MarkSource(node).EndLine();
			}
			
			// The generated call passes the keyword name, the display name, the file expression,
			// the language and the working-directory call, then the context.
			writer.Write("RSBIncludeKeyWord").Write(".Exec(");
			writer.WriteArguments("RSBIncludeKeyWord", this.GetDisplayName(), file, language, "getWorkingDirectory()").Write(", ");
			writer.WriteContext().Write(")").Write();
		}
	}
}
