/*
 * Builds ExcelException instances from error codes, messages and caught exceptions, and acts as
 * the translator instance that Q hands to pJ.G. A single shared instance is created by the static
 * constructor, and detailMessages is filled there. GetDetailMessage maps a fixed set of codes to
 * English text. H, A and v add message handling on top of that and all end in r. Both r and b walk
 * the inner-exception chain to take kind and SQL state from the first cBZ they find, and b always
 * uses code 500.
 */
using System;
using System.Resources;
using System.Security;

namespace rxo220u {
    internal class J : Y {
        /// <summary>
        /// This is the shared instance passed to pJ.G by Q, and it is created once by the static
        /// constructor.
        /// </summary>
        static J instance;

        static J() {
            instance = new J();
        }

        /// <summary>
        /// It is filled in the constructor and consulted by L, which looks up the English message
        /// texts listed there.
        /// </summary>
        clp<string,string> detailMessages = null;

        public J() {
            detailMessages = new clp<string,string>();
            detailMessages.HJ("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
            detailMessages.HJ("The command could not be executed within the specified timeout.", "TBD");
            detailMessages.HJ("The connection is already open.", "TBD");
            detailMessages.HJ("Cannot execute a command on a closed connection.", "TBD");
            detailMessages.HJ("You must specify a connection object before executing the command.", "TBD");
            detailMessages.HJ("Cannot read a closed data reader.", "TBD");
            detailMessages.HJ("Cannot access values on result set without calling Read() at least once.", "TBD");
            detailMessages.HJ("Cannot read past the last record in the result set.", "TBD");
            detailMessages.HJ("This method or property cannot be called on Null values.", "TBD");
            detailMessages.HJ("The specified command cannot be executed when offline.", "TBD");
            detailMessages.HJ(MsgDict.DETAIL_MSG_501, "TBD");
            detailMessages.HJ("A connection must be opened before it can be tested.", "TBD");
            detailMessages.HJ("Invalid attempt to call NextResult when reader is closed.", "TBD");
            detailMessages.HJ("The requested collection ({0}) is not defined.", "TBD");
            detailMessages.HJ("The provider does not support bytes type now.", "TBD");
            detailMessages.HJ("Invalid parameters.", "TBD");
        }

        /// <summary>
        /// Only codes 101, 200, 201, 240, 300, 301, 302, 401, 450 and 500 have text, and 500 takes
        /// its text from MsgDict. Every other code yields an empty string, so callers still build a
        /// message with nothing in front.
        /// </summary>
        static String GetDetailMessage(int code) {
            String message;
            
            int value = code;
            
            if ((value == 101)) {
                message = "The command could not be executed within the specified timeout.";
            }
            else {
                
                if ((value == 200)) {
                    message = "The connection is already open.";
                }
                else {
                    
                    if ((value == 201)) {
                        message = "Cannot execute a command on a closed connection.";
                    }
                    else {
                        
                        if ((value == 240)) {
                            message = "You must specify a connection object before executing the command.";
                        }
                        else {
                            if ((value == 300)) {
                                message = "Cannot read a closed data reader.";
                            }
                            else {
                                
                                if ((value == 301)) {
                                    message = "Cannot access values on result set without calling Read() at least once.";
                                }
                                else {
                                    
                                    if ((value == 302)) {
                                        message = "Cannot read past the last record in the result set.";
                                    }
                                    else {
                                        
                                        if ((value == 401)) {
                                            message = "This method or property cannot be called on Null values.";
                                        }
                                        else {
                                            
                                            if ((value == 450)) {
                                                message = "The specified command cannot be executed when offline.";
                                            }
                                            else {
                                                
                                                if ((value == 500)) {
                                                    message = MsgDict.DETAIL_MSG_500;
                                                }
                                                else {
                                                    message = "";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            return message;
        }

        /// <summary>
        /// Wraps any caught exception under code 500 and keeps its original message. The walk
        /// starts at the exception itself, so a cBZ passed in directly supplies its own kind and
        /// state. Without a cBZ in the chain, kind stays 0 and the state stays empty.
        /// </summary>
        public static System.Exception b(System.Exception exception) {
            
            int kind = 0;
            String sqlState = "";
            System.Exception current = exception;
            
            while (!(current == null)) {
                
                if ((current is cBZ)) {
                    cBZ inner = (cBZ)current;
                    kind = inner.j();
                    sqlState = inner.h();
                    break;
                }
                current = current.InnerException;
            };
            
            System.Exception result = new System.Data.CData.Excel.ExcelException(500, kind, sqlState, exception.Message, exception);
            return result;
        }

        /// <summary>
        /// Returns the text unchanged unless the category equals pJ.E and m gives a non-null result
        /// for it, in which case that result is returned instead.
        /// </summary>
        public String L(String category, String text) {
            
            String translated = text;
            
            if (category.Equals(pJ.E)) {
                
                String found = "";
                
                found = detailMessages.m(text);
                
                if (!(found == null)) {
                    translated = found;
                }
            }
            
            String result = translated;
            return result;
        }

        /// <summary>
        /// Delegates to pJ.G, passing the shared instance along with the format and arguments.
        /// </summary>
        public static String Q(String format, params Object[] args) {
            
            String result = pJ.G(instance, format, args);
            return result;
        }

        /// <summary>
        /// The message is the detail text, a double dash, then the caller's text. For example,
        /// H(201, "x") yields "[201] Cannot execute a command on a closed connection.--x". The args
        /// are not used for formatting: only a first argument that is an Exception becomes the
        /// inner exception, and otherwise the inner exception is null.
        /// </summary>
        public static System.Data.Common.DbException H(int code, String message, params Object[] args) {
            
            System.Data.Common.DbException result = r(code, ((GetDetailMessage(code) + "--") + message), (((args != null) 
                        && (args.Length > 0)) 
                        ? (args[0] as System.Exception) 
                        : (null)));
            
            return result;
        }

        /// <summary>
        /// Uses the detail text alone, so an unlisted code such as 999 gives just "[999] " as the
        /// message.
        /// </summary>
        public static System.Data.CData.Excel.ExcelException A(int code) {
            
            System.Data.CData.Excel.ExcelException result = r(code, GetDetailMessage(code), null);
            return result;
        }

        /// <summary>
        /// Uses the caller's text instead of the detail table. There is no inner exception, so kind
        /// is 0 and the state is empty.
        /// </summary>
        public static System.Data.CData.Excel.ExcelException v(int code, String message) {
            
            System.Data.CData.Excel.ExcelException result = r(code, message, null);
            return result;
        }

        /// <summary>
        /// The walk starts at innerException and stops at the first cBZ, skipping any outer
        /// wrappers until one is found. When innerException is null the loop never runs, and the
        /// defaults 0 and "" are used.
        /// </summary>
        public static System.Data.CData.Excel.ExcelException r(int code, String message, System.Exception innerException) {
            
            int kind = 0;
            String sqlState = "";
            System.Exception current = innerException;
            
            while (!(current == null)) {
                
                if ((current is cBZ)) {
                    cBZ inner = (cBZ)current;
                    kind = inner.j();
                    sqlState = inner.h();
                    break;
                }
                current = current.InnerException;
            };
            
            System.Data.CData.Excel.ExcelException result = new System.Data.CData.Excel.ExcelException(code, kind, sqlState, message, innerException);
            
            return result;
        }
    }
}
