/*
 * Wraps a path string and, when one can be built, a FileInfo for it, so callers can query, create,
 * delete, move and list files or directories. An empty path, or one that FileInfo rejects, leaves
 * the FileInfo null. Most queries then return "", false, 0 or null, while F() throws a
 * FileNotFoundException that is built in the constructor. Directory and file cases are handled
 * through the same object: p() and v() check c() to tell which one the path is.
 */
using System;

namespace dlo150p
{
	internal class Cye
	{
		/// <summary>
		/// str keeps the raw path so that B() can still return it when no FileInfo exists.
		/// </summary>
		internal Cye(string s)
		{
			str = s;

			// A null s throws here. An empty s skips FileInfo creation altogether.
			if(s.Equals(""))
				file = null;
			else 
			{
				try
				{
					file = new System.IO.FileInfo(s);
				}
				catch (System.Exception)
				{
					file = null;
				}
			}

			fnsfe = new System.IO.FileNotFoundException(("File " + s) + " not found.");
		}

		internal Cye(string d, string f) : this(Cye.getPath(d, f))
		{
		}

		/// <summary>
		/// Returns "" only when both parts are empty; otherwise the parts are joined with
		/// Path.Combine, so ("", "a.txt") gives "a.txt".
		/// </summary>
		private static string getPath(string d, string f)
		{
			string ret;

			if( d.Equals("") && f.Equals("") )
			{
				ret = "";
			}
			else 
			{
				ret = System.IO.Path.Combine(d, f);
			}

			return ret;
		}


		internal string Q()
		{
			string ret = file == null ? "" : file.DirectoryName;
			return ret;
		}

		internal string e()
		{
			string ret = file == null ? "" : file.Name;
			return ret;
		}

		/// <summary>
		/// FileInfo.Exists is false for a directory, so c() is needed to report existing
		/// directories as well.
		/// </summary>
		internal bool p()
		{
			bool ret;

			if(file == null)
				ret = false;
			else
				ret = file.Exists || c();

			return ret;
		}

		/// <summary>
		/// A directory is removed with the non-recursive Directory.Delete, so a non-empty directory
		/// fails. That failure, a null file or any other error returns false.
		/// </summary>
		internal bool v()
		{
			bool ret;

			try 
			{
				if( c() )
				{
					System.IO.Directory.Delete(file.FullName);
				}
				else 
				{
					file.Delete();
				}

				ret = true;
			}
			catch(System.Exception) 
			{	
				ret = false;
			}

			return ret;
		}

		/// <summary>
		/// With a null file, the NullReferenceException is caught and 0 is returned.
		/// </summary>
		internal long o()
		{
			try 
			{
				return ( file.Exists )? file.Length : 0;
			}
			catch(System.Exception) 
			{	
				return 0;
			}
		}

		/// <summary>
		/// Returns the last write time as milliseconds since 1970 in UTC, through Cyh.t. A null
		/// file throws here.
		/// </summary>
		internal long n()
		{
			long ret = Cyh.t( file.LastWriteTime.Ticks );
			return ret;
		}

		public static string h()
		{
			string ret = System.IO.Path.DirectorySeparatorChar + "";
			return ret;
		}

		/// <summary>
		/// Creates an empty file and returns true, or returns false if one already exists.
		/// CreateNew fails when another writer creates the file between the check and the open. The
		/// refresh then turns that case into false and rethrows any other IOException.
		/// </summary>
		internal bool t()
		{
			bool ret;

			if( file.Exists )
			{
				ret = false;
			}
			else 
			{
				try 
				{
					(new System.IO.FileStream(file.FullName, System.IO.FileMode.CreateNew)).Close();
					ret = true;
				}
				catch(System.IO.IOException e2)
				{
					//Threading time lag between file.exists and openWrite
					file.Refresh();
				
					if( file.Exists )
					{
						ret = false;
					}
					else 
					{
						throw e2;
					}
				}
			}

			return ret;
		}

			
		/// <summary>
		/// Moves to sp's full path. If sp has no FileInfo, sp.F() throws, and that exception, like
		/// any move failure, gives false.
		/// </summary>
		internal bool t(Cye sp)
		{
			try 
			{
				file.MoveTo(sp.F());
			} 
			catch(System.Exception)
			{
				return false;
			}

			return true;
		}


		internal string F()
		{
			string ret;

			if( file == null )
			{
				throw fnsfe;
			}

			ret = file.FullName;
			return ret;
		}

		internal string B()
		{
			string ret = file != null ? file.FullName : str;
			return ret;
		}

		internal bool c()
		{
			bool ret = file == null ? false : System.IO.Directory.Exists(file.FullName);
			return ret;
		}

		internal bool J()
		{
			bool ret = file == null ? false : System.IO.File.Exists(file.FullName);
			return ret;
		}

		/// <summary>
		/// Directory.CreateDirectory also succeeds when the directory already exists, so true means
		/// the directory is present afterwards.
		/// </summary>
		internal bool lQ()
		{
			try 
			{
				string test = file.FullName;
				System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(file.FullName));
			}
			catch (System.Exception)
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// Returns only the final name of each entry by cutting after the last '/' and then after
		/// the last '\\'. Any failure, such as a missing directory or a null file, gives null
		/// instead of an array.
		/// </summary>
		internal string[] ll()
		{
			string[] t, t2;
			
			try 
			{
				t = System.IO.Directory.GetFileSystemEntries(file.FullName);
				t2 = new string[t.Length];

				for( int i = 0; i<t2.Length; i++ )	
				{
					t2[i] = Cuo.t(t[i]);
					int lidx = t2[i].LastIndexOf('/');
					t2[i] = t2[i].Substring(lidx+1);

					// If the file does not exist and we are on windows,
					// Path.GetFileSystemEntries will return instances of \
					// instead of /, so just strip off the front.
					int lidx2 = t2[i].LastIndexOf('\\');
					t2[i] = t2[i].Substring(lidx2+1);
				}
			}
			catch(System.Exception)
			{
				t2 = null;
			}

			return t2;
		}
		

		/// <summary>
		/// Same listing as ll(), but a name is kept only when g.Rd(this, name) returns true. Kept
		/// names stay in directory order.
		/// </summary>
		internal string[] c(Cfr g)
		{
			string[] t2;

			try 
			{
				string[] t1 = System.IO.Directory.GetFileSystemEntries(file.FullName);

				System.Collections.ArrayList v = new System.Collections.ArrayList();

				for( int i = 0; i<t1.Length; i++ )
				{
					string t2outer = Cuo.t(t1[i]);
					int lidx = t2outer.LastIndexOf('/');
					t2outer = t2outer.Substring(lidx+1);

					// If the file does not exist and we are on windows,
					// Path.GetFileSystemEntries will return instances of \
					// instead of /, so just strip off the front.
					int lidx2 = t2outer.LastIndexOf('\\');
					t2outer = t2outer.Substring(lidx2+1);

					if( g.Rd(this, t2outer) )
					{
						v.Add(t2outer);
					}	
				}

				t2 = new string[v.Count];

				for( int i = 0; i<t2.Length; i++ ) 
				{
					t2[i] = (string)(v[i]);
				}
				
			}
			catch(System.Exception)
			{
				t2 = null;
			}
			
			return t2;
		}

		internal static System.IO.Stream h(string r, System.IO.FileMode o, System.IO.FileAccess a, System.IO.FileShare s)
		{
			System.IO.Stream ret = new System.IO.FileStream(r,o,a,s);
			return ret;
		}

		private System.IO.FileInfo file = null;
		private string str;
		private System.IO.FileNotFoundException fnsfe = null;
	}
}
