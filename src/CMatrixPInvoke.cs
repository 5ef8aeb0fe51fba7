/*
 * Wraps four entry points of the matrix native API, each declared against both matrix32.dll and
 * matrix64.dll. Every wrapper sends its call to the library that matches the bitness of the
 * running process. Callers use only the internal wrappers, which pass their arguments through
 * unchanged and return the native short result.
 */
using System;
using System.Runtime.InteropServices;


namespace IXRIRIO.View4
{
	internal static class CMatrixPInvoke
	{
		[DllImport("matrix32.dll", EntryPoint = "Init_MatrixAPI")]
		static extern short Init_MatrixAPI32();

		[DllImport("matrix32.dll", EntryPoint = "Release_MatrixAPI")]
		static extern short Release_MatrixAPI32();

		[DllImport("matrix32.dll", EntryPoint = "Dongle_Count")]
		static extern short Dongle_Count32(short a_nPort);

		/// <summary>
		/// [In,Out] marshals the array both ways, so values the native call writes into a_nData are
		/// copied back to the caller's array.
		/// </summary>
		[DllImport("matrix32.dll", EntryPoint = "Dongle_ReadData")]
		static extern short Dongle_ReadData32(Int32 a_nUserCode,[In,Out] Int32[] a_nData, short a_nCount, short a_nDongleNr, short a_nPortNr);


		[DllImport("matrix64.dll", EntryPoint = "Init_MatrixAPI")]
		static extern short Init_MatrixAPI64();

		[DllImport("matrix64.dll", EntryPoint = "Release_MatrixAPI")]
		static extern short Release_MatrixAPI64();

		[DllImport("matrix64.dll", EntryPoint = "Dongle_Count")]
		static extern short Dongle_Count64(short a_nPort);

		[DllImport("matrix64.dll", EntryPoint = "Dongle_ReadData")]
		static extern short Dongle_ReadData64(Int32 a_nUserCode, [In, Out] Int32[] a_nData, short a_nCount, short a_nDongleNr, short a_nPortNr);



		internal static short Init_MatrixAPI()
		{
			// IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one. P/Invoke loads a library
			// on its first call, so the DLL for the other bitness is never loaded.
			if (IntPtr.Size == 4)
			{	//32 Bit
				return Init_MatrixAPI32();
			}
			else
			{	//64 Bit
				return Init_MatrixAPI64();
			}
		}


		internal static short Release_MatrixAPI()
		{
			if (IntPtr.Size == 4)
			{	//32 Bit
				return Release_MatrixAPI32();
			}
			else
			{	//64 Bit
				return Release_MatrixAPI64();
			}
		}


		internal static short Dongle_Count(short a_nPort)
		{
			if (IntPtr.Size == 4)
			{	//32 Bit
				return Dongle_Count32(a_nPort);
			}
			else
			{	//64 Bit
				return Dongle_Count64(a_nPort);
			}
		}


		internal static short Dongle_ReadData(Int32 a_nUserCode, Int32[] a_nData, short a_nCount, short a_nDongleNr, short a_nPortNr)
		{
			if (IntPtr.Size == 4)
			{	//32 Bit
				return Dongle_ReadData32(a_nUserCode, a_nData, a_nCount, a_nDongleNr, a_nPortNr);
			}
			else
			{	//64 Bit
				return Dongle_ReadData64(a_nUserCode, a_nData, a_nCount, a_nDongleNr, a_nPortNr);
			}
		}
	}
}
