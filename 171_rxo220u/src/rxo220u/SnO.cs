/*
 * Collects an operation's inputs and builds its WebHDFS URL. d must run first: it records the
 * operation, resets the query list e, and copies each attribute and the two stream objects from
 * the context. Encoding comes from pO.Qf with "NONE" given. q then appends op and the supplied
 * pairs, and n joins baseUrl, path and e through G. Several names are overloaded: x() returns
 * BlockSize but x(string) sets the path, and f() returns Destination but f(string) sets the base
 * URL.
 */
using System;
using System.Text;								
using CUpd;
using CUpd.JSON;
using CSBC;
using CSPK;
using CXy;
using CASL;
using CSGQ;
using CSUt;
using CKpl;
using CIHt;

namespace rxo220u {
	internal class SnO {   

		internal OperationNames.WebHdfsOperation E;
		private cIZ stream;
		private cIZ fileStream;
		private string baseUrl;
		private string blockSize;
		private string content;
		private string createParent;
		private string destination;
		private string encoding;
		private string filePath;
		private string group;
		private string newLength;
		private string oldSnapshotName;
		private string overwrite;
		private string owner;
		private string path;
		private string permission;
		private string recursive;
		private string snapshotName;
		private string sources;
		private string user;
		private string writeToFile;

		public void d(cef context, OperationNames.WebHdfsOperation operation) {
			E=operation;
			// Resetting e makes a reused instance start with an empty query instead of repeating
			// op and old pairs.
			e=new JQl<pR>();
			this.baseUrl=context.kc("baseurl");
			blockSize=context.kc("BlockSize");
			content=context.kc("Content");
			createParent=context.kc("CreateParent");
			destination=context.kc("Destination");
			encoding=pO.Qf(context.kc("Encoding"), "NONE");
			filePath=context.kc("FilePath");
			fileStream=(cIZ)context.kX("stream:FileStream");
			group=context.kc("Group");
			newLength=context.kc("NewLength");
			oldSnapshotName=context.kc("OldSnapshotName");
			overwrite=context.kc("Overwrite");
			owner=context.kc("Owner");
			path=context.kc("Path");
			permission=context.kc("Permission");
			recursive=context.kc("Recursive");
			snapshotName=context.kc("SnapshotName");
			sources=context.kc("Sources");
			stream=(cIZ)context.kX("stream:Stream");
			user=context.kc("User");
			writeToFile=context.kc("WriteToFile");
		}
		  
		public string n() {
			string url=G(baseUrl, path, e);
			return url;
		}

		internal JQl<pR> e=new JQl<pR>();			

		/// <summary>
		/// The path gets exactly one leading and one trailing slash. If the pO.YC transform of the
		/// path yields a/b, base B becomes B/a/b/, and a/b/ or /a/b give the same. The query is
		/// added through IV.mm only when query is non-null and oc() is non-zero.
		/// </summary>
		public static string G(string url, string relativePath, JQl<pR> query) {			  
			string result=url;		  	
			if(!pO.YF(relativePath)) {									  
				relativePath=pO.YC(relativePath).Replace(pO.YC("/"), "/");											
				result=result+(relativePath.StartsWith("/") ? "" : "/")+relativePath+(relativePath.EndsWith("/") ? "" : "/");						 
			}
			if(query!=null && query.oc() != 0) {										 
								 
				result+=IV.mm(query, true);
			}
			string fullUrl=result;							
			return fullUrl;
		}

		/// <summary>
		/// A value that pO.YF rejects adds no pair, so an unset Permission or Owner is simply left
		/// out of the URL.
		/// </summary>
		public static void h(JQl<pR> list, string name, string value) {								
			if(!pO.YF(value)) {    			
				list.Add(new pR(name, value));  
			}
		}

		/// <summary>
		/// The arrays are parallel: a values array shorter than names throws
		/// IndexOutOfRangeException, and extra values are ignored. op always comes first after d,
		/// so calling q twice adds op twice.
		/// </summary>
		public void q(string[] names, string[] values) {
			h(e, "op", OperationNames.h(E));					  
			for(int index=0; index<names.Length; index++) {
				h(e, names[index], values[index]);
			}
		}

		public cIZ m() {
			cIZ result=stream;
			return result;
		}

		public cIZ q() {
			cIZ result=fileStream;
			return result;
		}

		public string x() {
			string result=blockSize;
			return result;
		}

		public string O() {
			string result=content;
			return result;
		}

		public string w() {
			string result=createParent;
			return result;
		}

		public string f() {
			string result=destination;
			return result;
		}

		public string b() {
			string result=encoding;
			return result;
		}

		public string V() {
			string result=filePath;
			return result;
		}

		public string l() {
			string result=group;
			return result;
		}

		public string h() {
			string result=newLength;
			return result;
		}

		public string S() {
			string result=oldSnapshotName;
			return result;
		}

		public string R() {
			string result=overwrite;
			return result;
		}

		public string A() {
			string result=owner;
			return result;
		}

		public void x(string value) {									 
			path=value;
		}

		public string G() {
			string result=permission;
			return result;
		}

		public string T() {
			string result=recursive;
			return result;
		}

		public string nu() {
			string result=snapshotName;
			return result;
		}

		public string nn() {
			string result=sources;
			return result;
		}								  		   

		public string nm() {
			string result=this.user;
			return result;
		}

		public void f(string value) {
			baseUrl=value;
		}

		public string nq() {
			string result=writeToFile;
			return result;
		}
	}

}
