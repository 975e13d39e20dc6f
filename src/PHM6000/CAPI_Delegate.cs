/*
 * Declares the stdcall delegate signatures through which native and managed code call each other,
 * along with two plain structs and a value-kind enum. Each delegate carries
 * UnmanagedFunctionPointer, so a function pointer made from it or turned into it uses stdcall. Any
 * delegate instance handed to native code must stay referenced on the managed side while native
 * code may still call it, or the garbage collector can reclaim it.
 */
using System;
using System.Runtime.InteropServices;

namespace QuabeTix.PHM6000
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void ShowInfo(IntPtr pData, int nSize);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void StartMotorCallback(int direction,
    int move_steps, double move_speed);


    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void StopMotorCallback();

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void ShowRectInfo(int left, int top, int right, int bottom);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void ShowObjectInfo(int nType, IntPtr pObjectInfo, int nCount);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void ShowDebugInfoCallback(
    string szMessage,
    int nLength);

    /// <summary>
    /// CharSet.Ansi makes szColoring cross as a null-terminated ANSI string.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    public delegate int UpdatePCLPointColors_t(IntPtr pInstance,
      string szColoring);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void ShowCubeAxes_t(IntPtr pInstance, int bInit);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void ShowLookUpTable_t(IntPtr pInstance,
        double x, double y, double xWide, double yWide);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SetLookUpTableRange_t(IntPtr pInstance,
        double fMin, double fMax);

    /// <summary>
    /// With no StructLayout attribute a C# struct lays out sequentially, so field order and the
    /// float and int sizes must match the native struct it mirrors.
    /// </summary>
    public struct TARGET_INFO
    {
        public float fWidth;
        public float fHeight;
        public float fDepth;

        public float fMarginX;
        public float fMarginRangeX;
        public float fMarginY;
        public float fMarginRangeY;

        public int nPartitionX;
        public int nPartitionY;
    }



    public struct TRANS_INFO
    {
        public float x;
        public float y;
        public float z;

        public float xAngle;
        public float yAngle;
        public float zAngle;
    }

    /// <summary>
    /// Explicit values keep each member's number fixed even if members are reordered or inserted.
    /// </summary>
    internal enum ValueType
    {
        _Int = 0,
        _Float = 1,
        _Bool = 2,
        _Enum = 3,
        _Roi = 4,
        _Range = 5,
        _FloatArray = 6
    }
}
