using System;
using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("MongoDB Integration plugin for EvdeFen ODBC Driver")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("MongoDB Integration plugin for EvdeFen ODBC Driver")]
[assembly: AssemblyCopyright("Copyright (c) 2024 EvdeFen Software, Inc. - All rights reserved.")]
[assembly: AssemblyTrademark("")]
[assembly: ComVisible(false)]
[assembly: Guid("e32e1d6e-5d15-48ec-9056-87bd518e30a6")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
// You can specify all the values or you can default the Revision and Build Numbers 
// by using the '*' as shown below:
[assembly: AssemblyVersion("24.0.0.40")]
[assembly: AssemblyFileVersion("24.0.0.8748")]
