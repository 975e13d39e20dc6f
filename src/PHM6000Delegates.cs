using System;
using System.Runtime.InteropServices;

namespace QuabeTix
{
    /// <summary>
    /// PHM6000代理
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void ShowParameterCallback(IntPtr pData, Int32 nSize);
}
