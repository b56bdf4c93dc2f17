using System;
using System.Runtime.InteropServices;

namespace VirtualDesktop
{
	/// <summary>
	/// COM の IServiceProvider (servprov.h)。System.IServiceProvider を隠すためこの名前空間に置く。
	/// 戻り値は HRESULT のまま返す。
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
	internal interface IServiceProvider
	{
		[PreserveSig]
		int QueryService(ref Guid guidService, ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppvObject);
	}
}
