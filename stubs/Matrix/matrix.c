/* Plain stand-in for the dongle driver library (matrix32.dll / matrix64.dll) that
   src/CMatrixPInvoke.cs calls. It reports that no dongle is attached, so the program
   accepts only user level passwords without a dongle salt. Build: see README.md. */

short __stdcall Init_MatrixAPI(void)
{
    return 0;
}

short __stdcall Release_MatrixAPI(void)
{
    return 0;
}

/* The number of dongles at the port: none. */
short __stdcall Dongle_Count(short a_nPort)
{
    return 0;
}

/* Reads the data of a dongle: there is none, so nothing is read. */
short __stdcall Dongle_ReadData(int a_nUserCode, int *a_nData, short a_nCount, short a_nDongleNr, short a_nPortNr)
{
    return -1;
}
