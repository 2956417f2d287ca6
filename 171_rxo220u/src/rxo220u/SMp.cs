/*
 * Chooses an SMS for a source: SMW for reading and SMA for writing. R uses w with LOCALINSTREAM
 * when local, otherwise j with NET. j wraps a Stream in SMW only for NET. w wraps a Stream in SMA
 * only for LOCALINSTREAM and returns SMl for LOCALFILE. Every other combination, including a null
 * source, yields null. O and C open a path through SMW for reading (C also passes limit) or
 * through an appending SMA.
 */
using System.IO;					 
using CSBC;
using CXy;

namespace rxo220u {

	internal class SMp {										

		public static SMS R(object source, bool local, int limit) {						
			SMS result;
			if(local) {							
				result=w(source, SMd.LOCALINSTREAM);
			} else {
				result=j(source, SMd.NET, limit);											
			}
			return result;
		}

		public static SMS j(object source, SMd kind, int limit) {
			SMS result;
			if(source==null) {
				result=null;
			} else if(source is Stream) {				
				if(kind==SMd.NET) {
					result=new SMW((Stream)source);
				} else {
					result=null;
				}
			} else {
				result=null;
			}
			return result;
		}

		public static SMS w(object source, SMd kind) {
			SMS result;
			if(source!=null && source is Stream && kind==SMd.LOCALINSTREAM) {
				result=new SMA((Stream) source);
			} else if(kind==SMd.LOCALFILE) {									
				result=new SMl();
			} else {
				result=null;
			}
			return result;
		}

		public static SMS O(string path, bool write) {						
			SMS selected;
			if(!write) {						
				SMS reader=new SMW(path);
				selected=reader;						
			} else {
				selected=new SMA(path);
			}
			SMS result=selected;
			return result;
		}

		public static SMS C(string path, bool write, int limit) {
			SMS selected;
			if(!write) {							 
				SMS reader=new SMW(path, limit);																
				selected=reader;						
			} else {
				selected=new SMA(path);										 
			}
			SMS result=selected;
			return result;
		}
	}
}
