/*
 * Loads a service's WSDL and the schemas it imports into the ImportState named by Iz(), doing so
 * once per name. LoadAll either reads cached .xsd files from the XY() folder, or downloads the
 * WSDL and fetches each of its http and https schema imports. It caches each fetched schema when
 * XL() allows and feeds it to a SchemaImporter. It then marks the state loaded and links
 * QueryNodes to their referenced types through ResolveTypes. A static lock serializes every call,
 * and download failures go to EF before being rethrown as ConnectorException.
 */
using System;

namespace NetSuiteConnector
{
	internal class WsdlDownloader 
	{
		public void LoadAll(ErrorLogger logger, IMetadataGenerator generator, ImportStateRegistry registry, bool loadWsdl) 
		{
			// The loaded check sits inside the lock, so a second caller for the same name waits
			// and then skips the work.
			lock(SyncRoot)
			{
				ImportState state = registry.GetState(generator.Iz());
				int i;
				WsdlParser parser;
				SchemaImporter importer;

				SafeFileOps.EnsureDirectory(logger, generator.XL(), generator.XY());
				string[] files = SafeFileOps.ListFiles(logger, generator.XY(), "*.xsd");

				if(! state.IsLoaded())
				{
					// Example: with IU() returning 5, exactly five cached files are used, while
					// three trigger a fresh download. An IU() of 0 accepts any non-empty set.
					bool useCachedFiles = (files.Length > 0) && (generator.IU() == 0 || files.Length == generator.IU());

					if(useCachedFiles)
					{
						// This branch reads no import list, so the WSDL is parsed only when
						// loadWsdl asks for it.
						if(loadWsdl)
						{
							LoadWsdl(logger, generator, registry);
						}

						for(i = 0;i < files.Length;i++)
						{
							string content = SafeFileOps.ReadFile(logger, files[i]);
							importer = new SchemaImporter(logger, generator, registry);
							importer.LoadDocument(content, files[i]);
						}
					}
					else
					{
						parser = LoadWsdl(logger, generator, registry);
						ItemList2<string> urls = new ItemList2<string>();
						LookupTable<string, string> imports = parser.GetSchemaImports();
						ConnectionStringCursor importKeys = imports.J();

						while(importKeys.Ea())
						{
							string importNamespace = (string) importKeys.EL();
							string location = imports.w(importNamespace);

							// Relative locations and other schemes are dropped and never fetched.
							if(location.StartsWith("http://") || location.StartsWith("https://"))
							{
								urls.Add(location);
							}
						}

						for(i = 0;i < urls.N();i++)
						{
							ServiceProxy proxy = generator.XW();
							ResourceStream stream = null;
							try
							{
								string url = urls.C(i);

								if(! url.EndsWith(".xsd"))
								{
									string source = "Core";
									string message = "The URL {0} could not be parsed. The URL must end with .xsd.";
									object[] args = { url };
									// Thrown inside the try, so the catch below reports it to EF
									// and rewraps it like any download failure.
									throw ErrorMessages.CreateException(source, message, args);
								}

								proxy.mF(url);
								stream = new ResourceStream(proxy);
								string content = new JsonReader().e(stream);

								if(generator.XL() && ! StringUtil.Ot(generator.XY()))
								{
									string fileName = generator.En(url);
									string folder = StringUtil.hl(generator.XY());

									if(! folder.EndsWith(PathHelper.G()))
									{
										folder = folder + PathHelper.G();
									}

									string[] existing = SafeFileOps.ListFiles(logger, folder, fileName);

									// An existing cached file with that name is left untouched.
									if(existing.Length == 0)
									{
										fileName = folder + fileName;
										SafeFileOps.TryWriteFile(logger, content, fileName);
									}
								}
								
								importer = new SchemaImporter(logger, generator, registry);
								importer.LoadDocument(content, url);
							}
							catch(Exception ex)
							{
								generator.EF(ex);
								throw new ConnectorException(StringUtil.kl(ex));
							}
							finally
							{
								if(stream != null)
								{
									stream.l();
								}
							}
						}
					}
					state.MarkLoaded();
					LookupTable<string, QueryNode> types = state.GetTypes();

					ConnectionStringCursor typeKeys = types.J();

					while(typeKeys.Ea())
					{
						string typeKey = (string) typeKeys.EL();
						ResolveTypes(types, types.w(typeKey));
					}
				}
			}
		}

		private WsdlParser LoadWsdl(ErrorLogger logger, IMetadataGenerator generator, ImportStateRegistry registry) 
		{
			string fileName = generator.Xk();
			string content = "";

			// A cached WSDL is used only when the name has a '/' after its first character and
			// exactly one file in the folder matches the narrowed name; otherwise content stays
			// empty and the URL is fetched.
			if(! StringUtil.Ot(generator.XY()) && fileName.IndexOf('/') > 0)
			{
				fileName = TextSlicer.cD(fileName, fileName.LastIndexOf('/') + 1);
				string[] files = SafeFileOps.ListFiles(logger, generator.XY(), fileName);

				if(files != null && files.Length == 1)
				{
					content = StringUtil.hU(files[0]);
				}
			}

			string url = generator.Xk();

			if(StringUtil.Ot(content))
			{
				ServiceProxy proxy = generator.XW();
				ResourceStream stream = null;
				try
				{
					proxy.mF(url);
					stream = new ResourceStream(proxy);
					content = new JsonReader().e(stream);

					// An HTML page or a body containing Not Found is treated as a bad version URL.
					// The exception is caught below, reported to EF and rewrapped.
					if(content.Trim().StartsWith("<html>") || content.Contains("Not Found"))
					{
						throw new ConnectorException(string.Format("The url {0} was not valid. Please check the specified Version to make sure it is a valid NetSuite version. If the version was recently released, it may not be available for usage in the Web API yet.", url));
					}
				}
				catch(Exception ex)
				{
					generator.EF(ex);
					throw new ConnectorException(StringUtil.kl(ex));
				}
				finally
				{
					if(stream != null)
					{
						stream.l();
					}
				}
			}

			WsdlParser parser = new WsdlParser(logger, generator, registry);
			parser.SetLocation(url);
			parser.ParseText(content);
			// Stores the parsed message and port-type lists on the same named state that LoadAll
			// uses.
			registry.GetState(generator.Iz()).SetLists(parser.GetMessages(), parser.GetPortTypes());

			return parser;
		}

		protected internal void ResolveTypes(LookupTable<string, QueryNode> types, QueryNode node)
		{
			// Only nodes with no Child and a non-empty Catalog are looked up, under the key
			// Column:Catalog, which matches ImportState's prefix:name form. A missing type aborts
			// the load with an exception naming Catalog and Prefix.
			if(node.Child == null && ! node.Catalog.Equals(""))
			{
				if(types.ContainsKey(node.Column + ":" + node.Catalog))
				{
					node.Child = types.w(node.Column + ":" + node.Catalog);
				}
				else
				{
					string source = "DescribeNativeLists";
					string message = "The type {0} for element {1} was not recognized.";
					object[] args = { node.Catalog, node.Prefix };
					throw ErrorMessages.CreateException(source, message, args);
				}
			}

			// Branch nodes recurse into every argument, so a whole tree resolves from its root.
			if(node is BranchNode)
			{
				BranchNode branch = (BranchNode) node;

				for(int i = 0;i < branch.Arguments.N();i++)
				{
					QueryNode argument = branch.Arguments.C(i);
					ResolveTypes(types, argument);
				}
			}
		}

		private static object SyncRoot = new object();
	}
}
