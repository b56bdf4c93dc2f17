/*
 * Declares the shell's COM object array, whose members give the element count and fetch an element
 * as a requested interface.
 */
using System;
using System.Runtime.InteropServices;

namespace VirtualDesktop
{
	/// <summary>
	/// シェルが返すオブジェクト配列 (shobjidl_core.h)。GetAt には取り出す型の IID を渡す。
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("92CA9DCD-5622-4BBA-A805-5E9F541BD8C9")]
	internal interface IObjectArray
	{
		void GetCount(out int count);

		void GetAt(int index, ref Guid iid, [MarshalAs(UnmanagedType.Interface)] out object obj);
	}
}
