namespace VirtualDesktop
{
	/// <summary>
	/// Windows 10 1709 (16299)。IID・並びとも 1607 (Build14393) と同じなので、そのまま使う。
	/// IApplicationView の派生（GetAppUserModelId の位置）はこのビルドでは未確認。
	/// </summary>
	internal class Build16299 : Build14393
	{
	}
}
