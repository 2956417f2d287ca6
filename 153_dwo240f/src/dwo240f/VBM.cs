/*
 * Searches a JSON document with a JSONPath and pushes one item per match with its path, name and
 * type. With a handle it searches that document and leaves it open. Otherwise it reuses the
 * context's _json object when it matches the given uri or text, or loads one through VBB.j and
 * releases it afterwards. While items are pushed, _json is set to the document and its current
 * path moved to each match, and both are restored afterwards.
 */
using System;
using MelmeTro;

namespace dwo240f
{
	internal class VBM : RSBOperation
	{
		public string Info()
		{
			string info = "";
			return info;
		}
		public void Exec(RSBContext context)
		{
			string handle = context.GetInput("handle");
			string jsonPath = context.GetInput("jsonpath");
			JAM<VBr> results;
			VBr result;
			if (LA.Gh(jsonPath))
			{
				throw new RSBException("DOMSearch", "JSONPath required by DOMSearch");
			}
			if (!LA.Gh(handle))
			{
				results = VBB.Q(VBB.U(context, handle), jsonPath);
				for (int index = 0; index < results.TA(); index++)
				{
					result = results.Pk(index);
					if (result != null)
					{
						context.SetOutput("jsonpath", result.Q());
						context.SetOutput("name", result.l());
						context.SetOutput("type", result.c());
						context.PushItem();
					}
				}
				return;
			}
			handle = null;
			object previous = context.GetObject("_json");
			VuV json = (VuV)previous;
			string uri = context.GetInput("uri");
			string text = context.GetInput("text");
			if (!LA.Gh(uri))
			{
				// A cached document matching the uri is reused; otherwise a new handle is opened
				// and released in the outer finally.
				if (!(json != null && json.Ig(uri)))
				{
					handle = VBB.j(context, 1, uri);
					json = (VuV)VBB.U(context, handle);
				}
			}
			else if (!LA.Gh(text))
			{
				if (!(json != null && json.Ig(text)))
				{
					handle = VBB.j(context, 2, text);
					json = (VuV)VBB.U(context, handle);
				}
			}
			else if (json == null)
			{
				throw new RSBException("DOMSearch", "Unable to find Json object, make sure the file has been loaded.");
			}
			try
			{
				// Only a reused document keeps a current path, so relative paths resolve against
				// it; a freshly loaded one is searched with jsonPath alone.
				string currentPath = handle == null ? json.C() : null;
				results = VBB.Q((Dr)json, this.CombinePath(currentPath, jsonPath));
				context.SetObject("_json", json);
				try
				{
					for (int index = 0; index < results.TA(); index++)
					{
						result = results.Pk(index);
						if (result != null)
						{
							json.C(result.Q());
							context.SetOutput("jsonpath", result.Q());
							context.SetOutput("name", result.l());
							context.SetOutput("type", result.c());
							context.PushItem();
							if (currentPath != null)
							{
								json.C(currentPath);
							}
						}
					}
				}
				finally
				{
					if (currentPath != null)
					{
						json.C(currentPath);
					}
					context.SetObject("_json", previous);
				}
			}
			finally
			{
				// A handle loaded here is always released afterwards; a caller-supplied
				// handle returned earlier and stays open.
				if (handle != null)
				{
					VBB.U(handle);
				}
			}
		}
		/// <summary>
		/// ("/a", "b") and ("/a/", "b") both give "/a/b"; an empty currentPath or an absolute path
		/// returns path, and an empty path returns currentPath.
		/// </summary>
		private string CombinePath(string currentPath, string path)
		{
			if (LA.Gh(currentPath))
			{
				return path;
			}
			if (LA.Gh(path))
			{
				return currentPath;
			}
			if (path.StartsWith("/"))
			{
				return path;
			}
			if (currentPath.EndsWith("/"))
			{
				return currentPath + path;
			}
			return currentPath + "/" + path;
		}
	}
}
