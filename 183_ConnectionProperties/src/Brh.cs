/*
 * Declares two callback contracts without behavior: Brh takes button indexes, with a name in u,
 * and BrG takes strings, with an index in U.
 */
using System;using System.ComponentModel;using System.Data;using System.Data.Common;using System.Data.Odbc;using System.Xml;
using System.Globalization;using System.Collections.Generic;namespace eo160p{internal interface Brh{void u(int uButton,string uName);void d(int uButton);}internal interface BrG{void T(string tValue);
void K(string tValue);void U(int iIndex,string tValue);void X(string tValue);void l(string tName);}}
