/*
 * Copies a file's raw contents into the execution output as text at run time. The constructor only
 * records the file expression and the compiled file's directory. ApplyTo marks the position,
 * enters the context and calls Include, which resolves the path, streams the file in chunks and
 * writes each chunk to the output. WriteTo emits generated code calling RSBIncludecKeyWord.Exec,
 * or just the tag name for any other kind of writer.
 */
using System;

///
/// Include file statement tag representation. This code handles text includes

namespace QueryEngine
{
	
	internal sealed class IncludeCDirective:ScriptElement
	{
		
		internal static KeywordDescriptor IncludeCKeywords = new KeywordDescriptor("includec", "rsb:includec", "api:includec", "arc:includec", new string[]{});
		
		// <includec>	// executing tag, non recursive
		
		// ATTRIBUTES
		//	file		NORMAL
		//		destination file to be inlined, its contents are written to the output
		//		file paths paths follows the settings: it can be relative to the current working
		//		directory or the compiled file directory
		
		// TAG CONTENTS
		// empty
		
		
		private NavigatorNode node;
		
		private AttributeValue file;
		
		private string displayName = null;
		
		private string baseDirectory = null;
		public IncludeCDirective(NavigatorNode tag):base()
		{
			//Process attributes
			this.node = tag;
			displayName = IncludeCDirective.IncludeCKeywords.ResolveName(tag);
			baseDirectory = this.node.Owner.BaseDirectory;
			IValueHolder attributes = this.node.Attributes.GetIterator();
			while (attributes.HasNext())
			{
				QualifiedAttribute attribute = (QualifiedAttribute) attributes.Next();
				string name = attribute.GetLocalName();
				string value = attribute.GetValue();
				// The match is a lower-case prefix test, so names such as File, filename or
				// Document all set the file expression. The last matching attribute wins, and any
				// other name throws.
				bool mismatch = !name.ToLower().StartsWith("file") && !name.ToLower().StartsWith("document");
				if (!mismatch)
				{
					file = new AttributeValue(value, this.node);
				}
				else
				{
					throw new RuleCompileException(this.GetDisplayName(), "Unknown attribute " + name + ".", this.node);
				}
			}
		}
		
		public void ApplyTo(ExecutionContext execution)
		{
			// Enter and Leave bracket the include so the context tracks the running element. Leave
			// sits in finally so it runs even when Include throws. A ConnectionException is
			// reported through the context and then rethrown.
			execution.SetPosition(this.node.Ordinal);
			execution.Enter(this);
			try
			{
				IncludeCDirective.Include(this, execution);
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
		
		public static void Include(IncludeCDirective directive, ExecutionContext execution)
		{
			// With no output stream there is nowhere to write, so the method returns before it
			// even checks for a file attribute.
			ByteStreamBase output = execution.GetOutput();
			bool flag = output == null;
			if (flag)
			{
				return;
			}
			
			if (directive.file == null)
			{
				throw new RuleCompileException(directive.GetDisplayName(), "Missing file attribute.", directive.node);
			}
			string path = directive.file.Evaluate(execution);
			try
			{
				// A null or empty evaluated path writes nothing.
				flag = path == null || path.Equals("");
				if (!flag)
				{
					string directory = directive.baseDirectory;
					// A path containing '~' is resolved against the home directory. Otherwise it
					// is resolved relative to the compiled file's directory when that is known,
					// and used as given when it is null.
					flag = path.IndexOf('~') == - 1;
					if (!flag)
					{
						path = PathResolver.ResolveHome(execution, path);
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
					
					ByteStreamBase input = null;
					try
					{
						IStreamStore store = new FileOpener(execution);
						input = (ByteStreamBase)store.Open(path, "r", false);
						// Reads up to 10240 bytes at a time until Read returns 0, converting each
						// chunk to text before writing it.
						byte[] buffer = new byte[10240];
						int count;
						while ((count = input.Read(buffer, 0, 10240)) > 0)
						{
							output.Write(ByteConverter.ToText(buffer, 0, count));
						}
					}
					finally
					{
						// Errors from Close are swallowed so they cannot replace an exception
						// thrown by the read loop.
						try
						{
							flag = input != null;
							if (flag)
							{
								input.Close();
							}
						}
						catch (System.Exception)
						{
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				// Any failure while resolving, opening or copying is rewrapped as a
				// RuleCompileException that names the evaluated path.
				throw new RuleCompileException(directive.GetDisplayName(), "Could not include file " + path + ". " + CryptoException.Describe(ex), directive.node);
			}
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
			bool hasNode = this.node != null;
			if (hasNode)
			{
				writer.MarkSource(this.node).EndLine();
			}
			
			
			// The generated call passes the keyword name, the display name, the file expression
			// and the working-directory call, followed by the context.
			writer.Write("RSBIncludecKeyWord").Write(".Exec(");
			writer.WriteArguments("RSBIncludecKeyWord", this.GetDisplayName(), file, "getWorkingDirectory()").Write(", ");
			writer.WriteContext().Write(")").Write();
		}
	}
}
