/*
 * Keeps a static registry of open XML readers and writers under generated string handles, and runs
 * XPath reads and node writes on them. tp opens a handler through Open and registers it. rB and rC
 * either resolve a handle or open a fresh handler from the config uri, and uHx closes a writer and
 * drops its handle. All of these share lastHandle, handles and handleLock; the lock guards handle
 * generation, lookup and removal. rD and rl query a reader, and sH writes to a writer.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace dvo220Y {
    internal class YeF {
        /// <summary>
        /// Open runs before the lock is taken, so an open failure propagates unwrapped and no
        /// handle is allocated.
        /// </summary>
        public static string tp(int mode,string uri,string options,goQ config) {
            object handler=Open(config,mode,uri);
            lock (handleLock) {
                string handle=NextHandle();
                handles.K(handle,handler);
                return handle;
            }
        }
        public static void uHx(string handle) {
            // An unknown or null handle throws JQQ. A YeP handler has Nw called before it is
            // removed; any other handler is only removed.
            if (handle!=null&&handles.ContainsKey(handle)) {
                object handler=handles.T(handle);
                if (handler is YeP) {
                    YeP writer=(YeP)handler;
                    writer.Nw();
                }
                lock (handleLock) {
                    handles.Remove(handle);
                }
            } else {
                throw new JQQ("The handle '"+handle+"' is invalid.");
            }
        }
        public static YeJ rB(goQ config,string handle) {
            YeJ reader;
            // When a handle is given, the registered object must be a YeJ or JQQ is thrown.
            // Otherwise, as decided by Jve.Nj, a reader is opened from the config uri in mode 1.
            if (!Jve.Nj(handle)) {
                object handler=Lookup(handle);
                if (handler is YeJ) {
                    reader=(YeJ)handler;
                } else {
                    throw new JQQ("The mode is not matched. The handle is not a valid IXPathHandler handle.");
                }
            } else {
                reader=(YeJ)OpenFromUri(config,1);
            }
            return reader;
        }
        public static YeP rC(goQ config,string handle) {
            YeP writer;
            // Mirrors rB: a registered handler must be a YeP, otherwise a writer is opened from
            // the config uri in mode 2.
            if (!Jve.Nj(handle)) {
                object handler=Lookup(handle);
                if (handler is YeP) {
                    writer=(YeP)handler;
                } else {
                    throw new JQQ("The mode is not matched. The handle is not a valid MyXMLWriter handle.");
                }
            } else {
                writer=(YeP)OpenFromUri(config,2);
            }
            return writer;
        }
        private static object OpenFromUri(goQ config,int mode) {
            string uri=config.av("uri");
            object handler;
            if (!Jve.Nj(uri)) {
                try {
                    handler=Open(config,mode,uri);
                } catch (Jsn ex) {
                    throw ex;
                }
                catch (System.Exception ex) {
                    throw new JQQ("Opening the XML file failed. "+Jve.Sf(ex));
                }
            } else {
                throw new JQQ("The attribute handle or uri is required by the current operation.");
            }
            return handler;
        }
        private static object Open(goQ config,int mode,string uri) {
            Yeb reader;
            YeP writer;
            object handler;
            // Modes 1 and 3 both build a Yeb for the uri but call Ub or Ug respectively, and mode
            // 3 also calls Q. Mode 2 builds a YeP from Jve.W(config, uri, true), and any other
            // mode throws.
            if (mode==1) {
                (reader=new Yeb(uri)).Ub(uri);
                handler=reader;
            } else if (mode==2) {
                writer=new YeP();
                writer.U(Jve.W(config,uri,true));
                handler=writer;
            } else if (mode==3) {
                (reader=new Yeb(uri)).Ug(uri);
                reader.Q();
                handler=reader;
            } else {
                throw new JQQ("Unknown open mode");
            }
            return handler;
        }
        private static string NextHandle() {
            lock (handleLock) {
                string handle=null;
                // Handles are decimal strings of a counter that only grows, such as "1", "2", "3";
                // a value still present in handles is skipped and the counter moves on.
                do {
                    handle=""+(lastHandle=lastHandle+1);
                }
                while (handle==null||handles.ContainsKey(handle));
                return handle;
            }
        }
        private static object Lookup(string handle) {
            lock (handleLock) {
                if (handle!=null&&handles.ContainsKey(handle)) {
                    return handles.T(handle);
                }
                throw new JQQ("The handle '"+handle+"' is invalid.");
            }
        }
        public static string rD(YeJ reader,string xpath) {
            string value;
            if (reader==null) {
                throw new JQQ("Reader must be set");
            }
            if (Jve.Nj(xpath)) {
                throw new JQQ("Invalid XPath.");
            }
            value=YYJ.T(reader,xpath);
            return value;
        }
        public static egW<string> rl(YeJ reader,string xpath) {
            if (reader==null) {
                throw new JQQ("Reader must be set");
            }
            // Returns concrete indexed paths for the xpath, or an empty list when the xpath is
            // empty or YYJ.L finds no match.
            egW<string> paths=new egW<string>();
            if (!Jve.Nj(xpath)) {
                // The value from NJ is saved here and passed back to kO in the finally block,
                // whatever the search does.
                string saved=reader.NJ();
                try {
                    if (xpath.Length>1&&xpath.EndsWith("/*")) {
                        xpath=egR.e(xpath,0,xpath.Length-1);
                    }
                    if (YYJ.L(reader,xpath)) {
                        string current=reader.NJ();
                        char last=xpath[xpath.Length-1];
                        char currentLast=current[current.Length-1];
                        // When exactly one of the requested and found paths ends in a slash, the
                        // found path is changed to match by removing or adding a trailing slash.
                        if (last!=currentLast) {
                            if (currentLast=='/') {
                                current=egR.e(current,0,current.Length-1);
                            } else if (last=='/') {
                                current=current+'/';
                            }
                        }
                        // A path ending in "]" names a single node and is returned as it is.
                        // Otherwise indexes are probed upward until reader.kB rejects one. For
                        // example, "/root/item" adds "/root/item[1]" unchecked, then adds
                        // "/root/item[2]", "/root/item[3]" and so on while kB accepts them.
                        if (xpath.EndsWith("]")) {
                            paths.Add(current);
                        } else {
                            int index=1;
                            if (last!='/') {
                                paths.Add(current+"[1]");
                                index=2;
                            }
                            while (true) {
                                string candidate=current+"["+(index++)+"]";
                                if (reader.kB(candidate)) {
                                    paths.Add(candidate);
                                } else {
                                    break;
                                }
                            }
                        }
                    }
                } finally {
                    reader.kO(saved);
                }
            }
            return paths;
        }
        public static void sH(YeP writer,int nodeType,egW<string> names,egW<string> values,egW<string> namespaces) {
            if (writer==null) {
                throw new JQQ("Writer must be set");
            }
            // Values and namespaces may be shorter than names; for types 1 to 3 a missing entry
            // reads as null.
            if (!(names!=null&&values!=null&&namespaces!=null)) {
                throw new JQQ("names, values and namespaces should not be null");
            }
            // Type 1 calls tB when the value is missing and b otherwise. Type 3 calls G only for
            // non-null values. Type 2 calls Na once per name, or once when names is empty.
            if (nodeType==1||nodeType==2||nodeType==3) {
                for (int i=0; i<names.o(); i++) {
                    string name=names.Y(i);
                    string value=i<values.o()?values.Y(i):null;
                    string ns=i<namespaces.o()?namespaces.Y(i):null;
                    if (nodeType==1) {
                        if (value==null) {
                            writer.tB(name,ns);
                        } else {
                            writer.b(name,ns,value);
                        }
                    } else if (nodeType==3&&value!=null) {
                        writer.G(name,ns,value);
                    } else if (nodeType==2) {
                        writer.Na();
                    }
                }
                if (nodeType==2&&names.o()==0) {
                    writer.Na();
                }
            } else {
                // For types 4 to 7 each name position reads values.Y(i), so values needs at least
                // as many entries as names; other types write nothing.
                for (int i=0; i<names.o(); i++) {
                    string value=values.Y(i);
                    if (nodeType==4) {
                        writer.A(value);
                    } else if (nodeType==5) {
                        writer.j(value);
                    } else if (nodeType==6) {
                        writer.R(value);
                    } else if (nodeType==7) {
                        writer.i(value);
                    }
                }
            }
        }
        private static int lastHandle=0;
        private static egt handles=new egt();
        private static object handleLock=new object();
    }
}
