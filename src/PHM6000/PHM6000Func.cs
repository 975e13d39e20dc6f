/*
 * Declares stdcall delegate types that match native function pointers. PILOT2D_FUNC stores six of
 * them as marshalled function-pointer fields, so the unmanaged side and these signatures must
 * agree exactly in argument order and types.
 */
using System;
using System.Runtime.InteropServices;

namespace QuabeTix.PHM6000
{
    /// <summary>
    /// PHM6000函数指针
    /// </summary>

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SetImageSize_t(IntPtr pHandle, Int32 nWidth, Int32 nHeight);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void ClearAllPoints_t(IntPtr pHandle);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RefreshPilot2D_t(IntPtr pHandle);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RenderPCLWindow_t(IntPtr pInstance, int nWidth, int nHeight);

    /// <summary>
    /// Both bounds are passed by reference so the callee can write them, and the int result is
    /// handed back unchanged.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int GetPointCloudBound_t(IntPtr pInstance, ref double pMin, ref double pMax);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int ClearPCLPoints_t(IntPtr pInstance);

    /// <summary>
    /// Points arrive as a raw pointer with an explicit count, so the caller must keep that buffer
    /// valid for the whole call.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int AddZAPoints_t(IntPtr pInstance, IntPtr points, int nCount, float fStepX, float fStepY, int nDownSample);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int AddIntensityData_t(IntPtr pHandle, IntPtr points, Int32 nCount);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int AddDepthData_t(IntPtr pHandle, IntPtr points, Int32 nCount, Int16 nMinDepth, Int16 nMaxDepth);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int AddBarycentreDataZA_t(IntPtr pHandle, IntPtr points, Int32 nCount, float fMinDistance, float fMaxDistance, float fStdDistance);
}
