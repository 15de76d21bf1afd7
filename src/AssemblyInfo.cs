using System;
using System.Reflection;
using System.Runtime.CompilerServices;
//
// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
//
[assembly: AssemblyTitle("imTwister v1.1 rC9")]
[assembly: AssemblyDescription("imTwister v1.1 rC9 (April 11, 2004)")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Sample Vendor Inc.")]
[assembly: AssemblyProduct("imTwister")]
[assembly: AssemblyCopyright("Sample Vendor Inc.")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]		
//
// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersion("1.1.*")]
[assembly: AssemblyDelaySign(false)]
[assembly: AssemblyKeyFile("")]
#if KEY_CONTAINER_SIGNING // key-container signing is Windows-only (CS7028 here)
[assembly: AssemblyKeyName("cctKey")]
#endif
