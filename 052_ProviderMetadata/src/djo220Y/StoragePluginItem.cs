/*
 * Defines an internal, sealed subclass of buq whose only member is a constructor that hands two
 * strings straight to the base class, so all state and behavior come from buq.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

using Microsoft.VisualBasic;
using System.Web;

using AppDomain = System.AppDomain;
using SecurityTransparentAttribute = System.Security.SecurityTransparentAttribute;
using SecuritySafeCriticalAttribute = System.Security.SecuritySafeCriticalAttribute;
using SuppressUnmanagedCodeSecurityAttribute = System.Security.SuppressUnmanagedCodeSecurityAttribute;
using ComVisibleAttribute = System.Runtime.InteropServices.ComVisibleAttribute;
using NonSerializedAttribute = System.NonSerializedAttribute;
using EditorBrowsableAttribute = System.ComponentModel.EditorBrowsableAttribute;
using Console = System.Console;
using AttributeUsageAttribute = System.AttributeUsageAttribute;
using OptionalAttribute = System.Runtime.InteropServices.OptionalAttribute;
using CallerMemberNameAttribute = System.Runtime.CompilerServices.CallerMemberNameAttribute;
using OutAttribute = System.Runtime.InteropServices.OutAttribute;
using DllImportAttribute = System.Runtime.InteropServices.DllImportAttribute;
using MarshalAsAttribute = System.Runtime.InteropServices.MarshalAsAttribute;
using NativeCallingConvention = System.Runtime.InteropServices.CallingConvention;
using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using PreserveSigAttribute = System.Runtime.InteropServices.PreserveSigAttribute;
using ComInterfaceType = System.Runtime.InteropServices.ComInterfaceType;
using DispId = System.Runtime.InteropServices.DispIdAttribute;
using DispIdAttribute = System.Runtime.InteropServices.DispIdAttribute;
using ComUnregisterFunctionAttribute = System.Runtime.InteropServices.ComUnregisterFunctionAttribute;
using ComRegisterFunctionAttribute = System.Runtime.InteropServices.ComRegisterFunctionAttribute;
using InAttribute = System.Runtime.InteropServices.InAttribute;

using NetworkCredential = System.Net.NetworkCredential;

namespace djo220Y
{
  /// <summary>
  /// Being sealed, no other type can derive from it, and being internal, only code in the same
  /// assembly can reference it; it adds no fields, properties or overrides of its own.
  /// </summary>
  internal sealed class StoragePluginItem : buq
  {
    /// <summary>
    /// Passes first and second to the base constructor unchanged and in the same order; any
    /// handling of null or empty strings, and what the two values mean, is left to buq, since this
    /// constructor has no body.
    /// </summary>
    public StoragePluginItem(string first, string second) : base(first, second) { }
  }
}
