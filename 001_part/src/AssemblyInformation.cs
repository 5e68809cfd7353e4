using System;
using System.Reflection;
using System.Runtime.InteropServices;

//
// 有关程序集的一般信息由以下
// 控制。更改这些特性值可修改
// 与程序集关联的信息。
//
[assembly: AssemblyTitle("Delphi2CS")]
[assembly: AssemblyDescription("Conver Delphi Win32 Project to C# Project")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("Delphi2CS")]
[assembly: AssemblyCopyright("Copyright @ Microsoft 2004")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

//
// 程序集的版本信息由下面四个值组成:
//
//      主版本
//      次版本 
//      生成号
//      修订号
//
// 可以指定所有这些值，也可以
// 使用“生成号”和“修订号”的默认值，
// 方法是按如下所示使用“*”:
//
[assembly: AssemblyVersion("4.0.1004.22")]
[assembly: Guid("17073C82-C7AF-42b0-A9E4-91573B64454C")]
[assembly: ComVisible(false)]
