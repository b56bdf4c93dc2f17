using System;

namespace VirtualDesktop
{
	/// <summary>
	/// シェルのクラスID・サービスID（全ビルド共通）
	/// </summary>
	internal static class CLSID
	{
		/// <summary>
		/// CLSID_ImmersiveShell。作成して IServiceProvider として使う。
		/// </summary>
		internal static readonly Guid ImmersiveShell = new Guid("C2F03A33-21F5-47FA-B4BB-156362A2F239");

		/// <summary>
		/// IVirtualDesktopPinnedApps のサービスID (1607 以降)
		/// </summary>
		internal static readonly Guid VirtualDesktopPinnedApps = new Guid("B5A399E7-1C87-46B8-88E9-FC5747B171BD");
	}
}
