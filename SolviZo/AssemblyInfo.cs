using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// 有关程序集的一般信息由以下
// 控制。更改这些特性值可修改
// 与程序集关联的信息。
[assembly: AssemblyTitle("SolviZo")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Microsoft")]
[assembly: AssemblyProduct("SolviZo")]
[assembly: AssemblyCopyright("Copyright © Microsoft 2007")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// 将 ComVisible 设置为 false 会使此程序集中的类型对
// COM 组件不可见。如果需要从 COM 访问此程序集中的某个类型，
// 请将此类型的 ComVisible 特性设置为 true。
[assembly: ComVisible(false)]

// 以下 GUID 用于一个 ID 显示在项目中的类型库(如果此项目向 COM 公开)
[assembly: Guid("502cbd76-e5b9-4630-afe3-aa35f0192ad2")]

// 程序集的版本信息由下列四个值组成: 
//
//      主版本
//      次版本
//      内部版本号
//      修订号
//
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
