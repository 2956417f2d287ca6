/*
 * Passes most calls unchanged to the member q. Only two methods add steps: tNQ runs the base
 * version before q's, and tfa may first clear a nonzero V before handing the target to q.
 */
using System;using i7Y;using WC;using SQLBinding;using System.Data.SqlTypes;using System.Transactions;using 幵223;using System.Management;using System.Xml;using System.Collections;using System.Collections.Generic;using System.Collections.Specialized;using System.ComponentModel;using System.Data;using System.Data.Common;using System.Diagnostics;using System.Drawing;using System.Drawing.Drawing2D;using System.Drawing.Design;using System.Drawing.Text;using System.Globalization;using System.IO;using System.Linq;using System.Net;using System.Reflection;using System.Runtime.CompilerServices;using System.Runtime.ConstrainedExecution;using System.Runtime.InteropServices;using System.Runtime.Serialization; using System.Security;using System.Security.Principal;using System.Security.Permissions;using System.Security.Cryptography;using System.Text;using System.Text.RegularExpressions;using System.Threading;using System.Threading.Tasks;using System.Web;using System.Web.Caching;using System.Web.Configuration;using System.Windows.Forms;namespace dmp230t{internal sealed class iNg:iNR,iNy{
public void tfY(bool value){q.tfY(value);}
public void tfo(bool value){q.tfo(value);}
public override void tNQ(){base.tNQ();q.tNQ();}
/// <summary>
/// If V is nonzero, it goes to kvz.g, h.q and q.tfG in that order, then q.s runs and V is reset to
/// 0. Only after that does q.tfa receive the target. When V is already 0, only q.tfa runs.
/// </summary>
public void tfa(iNW target){bool hasNoHandle=V==0L;if(!hasNoHandle){kvz.g(V);h.q(V);q.tfG(V);q.s();V=0L;}q.tfa(target);}
public void kN(byte[] buffer,int offset,int count){q.kN(buffer,offset,count);}
public void bX(int value){q.bX(value);}
public void tfX(int value){q.tfX(value);}
public void tfS(){q.tfS();}
public void tfJ(){q.tfJ();}
public void tfi(string text){q.tfi(text);}
/// <summary>
/// Forwards the handle unchanged. tfa also reaches q.tfG, passing V, while clearing.
/// </summary>
public void tfG(long handle){q.tfG(handle);}
}}
