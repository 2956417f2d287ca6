/*
 * Holds nine WMi slots and one integer as a cloneable group. Clear resets the whole group in one
 * pass, each getter reads one slot through its c() call, and Clone duplicates the group.
 */
using myldz;using System;using System.Collections.Generic;using System.Data;using System.Data.Common;using System.Diagnostics;using System.Drawing;using System.Collections;using System.Collections.Specialized;using System.Configuration;using System.Globalization;using System.IO;using System.Linq;using System.Net;using System.Net.Mail;using System.Reflection;using System.Runtime.InteropServices;using System.Security.Cryptography;using System.Text.RegularExpressions;using System.Security.Policy;namespace dto230v {  internal sealed class ValueGroup: ICloneable {
/// <summary>
/// Calls f() on every WMi slot and sets the integer to 0, in field order.
/// </summary>
public void Clear() {
text1.f();text2.f();text3.f();text4.f();number=0;text5.f();text6.f();text7.f();text8.f();text9.f();}
/// <summary>
/// Each text getter returns the result of c() on its own slot; GetNumber returns the stored
/// integer, which is 0 after Clear.
/// </summary>
public string GetText1() {string value=text1.c();return value;}public string GetText2() {string value=text2.c();return value;}public string GetText3() {string value=text3.c();return value;}public string GetText4() {string value=text4.c();return value;}public int GetNumber() {int value=number;return value;}public string GetText5() {string value=text5.c();return value;}public string GetText6() {string value=text6.c();return value;}public string GetText7() {string value=text7.c();return value;}public string GetText8() {string value=text8.c();return value;}public string GetText9() {string value=text9.c();return value;}
/// <summary>
/// MemberwiseClone copies field values directly, so if WMi is a reference type the clone and the
/// original share the same slot objects.
/// </summary>
public object Clone() {object copy=MemberwiseClone();return copy;}
 /// <summary>
 /// Every slot starts as a new WMi, so the getters and Clear never meet a null slot unless one is
 /// replaced.
 /// </summary>
 private int number;private WMi text1=new WMi();private WMi text2=new WMi();private WMi text3=new WMi();private WMi text4=new WMi();private WMi text5=new WMi();private WMi text6=new WMi();private WMi text7=new WMi();private WMi text8=new WMi();private WMi text9=new WMi();
}}
