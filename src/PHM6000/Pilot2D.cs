/*
 * Declares P/Invoke bindings into the native Pilot2D.dll, all using the stdcall convention.
 * CreatePilot2DEntry takes a window handle and returns an opaque handle that every other call
 * receives as pHandle, so it must come first. DestroyPilot2DEntry must come last, and the handle
 * must not be reused after it. In between, callers feed intensity, depth, barycentre or raw image
 * buffers, set up drawing tools and shapes, register callbacks and request image transforms.
 * Buffers cross only as raw pointers, so their allocation and lifetime stay with the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace QuabeTix.PHM6000
{
    /// <summary>
    /// Holds no state of its own. Each method forwards straight to a native export, so the managed
    /// side checks no arguments.
    /// </summary>
    public class Pilot2D
    {
        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CreatePilot2DEntry(IntPtr hWnd);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void DestroyPilot2DEntry(IntPtr pHandle);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetImageSize(IntPtr pHandle, int nWidth, int nHeight);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetImageSize(IntPtr pHandle, ref int nWidth, ref int nHeight);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetImageRotated(IntPtr pHandle, int nIsRotated);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ResizePilot2D(IntPtr pHandle, int nWidth, int nHeight);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ResizePilot2D(IntPtr pHandle);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void RefreshPilot2D(IntPtr pHandle);

        /// <summary>
        /// points must address memory that stays valid and unmoved for the whole call, such as an
        /// unmanaged allocation or a pinned array. nCount is the only way the native side learns
        /// how many elements to read, since no length travels with the pointer.
        /// </summary>
        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddIntensityData(IntPtr pHandle, IntPtr points, int nCount);

        /// <summary>
        /// nMinDepth and nMaxDepth are 16-bit shorts, so depth bounds outside −32768 to 32767
        /// cannot be passed.
        /// </summary>
        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddDepthData(IntPtr pHandle, IntPtr points, int nCount, short nMinDepth, short nMaxDepth);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddIntensityArray(IntPtr pHandle, IntPtr points, int nCount);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddDepthArray(IntPtr pHandle, IntPtr points, int nCount, short nMinDepth, short nMaxDepth);        

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddRawImagePoints(IntPtr pHandle, IntPtr points, int nCount, short nMinDepth, short nMaxDepth);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetImageData(IntPtr pHandle, IntPtr points, int nWidth, int nHeight);

        /// <summary>
        /// The caller supplies the destination buffer and must size it for what the native side
        /// writes for nWidth by nHeight. Nothing is allocated on the managed side.
        /// </summary>
        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetImageData(IntPtr pHandle, IntPtr points, int nWidth, int nHeight);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddBarycentreDataZA(IntPtr pHandle, IntPtr points, int nCount, float fMinDistance, float fMaxDistance, float fStdDistance);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddBarycentreArray(IntPtr pHandle, IntPtr points, int nCount);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ClearBarycentreArray(IntPtr pHandle);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetBarycentreColor(IntPtr pHandle, int r, int g, int b);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ClearAllPoints(IntPtr pHandle);

        /// <summary>
        /// The file name is marshaled as a pointer to the array's bytes with no string conversion.
        /// Its encoding, and any terminating zero byte the native side expects, are up to the
        /// caller.
        /// </summary>
        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LoadPicture(IntPtr pHandle, byte[] szFileName);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int SavePicture(IntPtr pHandle, byte[] szFileName);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void BeginDrawTool(IntPtr pHandle);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void EndDrawTool(IntPtr pHandle);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetDrawRect(IntPtr pHandle);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetDrawPolygon(IntPtr pHandle);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetDrawCircle(IntPtr pHandle);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetDrawAnnulus(IntPtr pHandle);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetDrawSelection(IntPtr pHandle);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetRectColor(IntPtr pHandle, int r, int g, int b);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void AddRect(IntPtr pHandle, int left, int top, int right, int bottom);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void AddCircle(IntPtr pHandle, int x, int y, int radius);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void AddAnnulus(IntPtr pHandle, int x, int y, int radius, float fRadiusRatio);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void AddPolygon(IntPtr pHandle, IntPtr points, int nCount);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void DeleteRect(IntPtr pHandle);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void DeleteROI(IntPtr pHandle);

        /// <summary>
        /// The delegate is handed to native code as a function pointer. The managed side must keep
        /// a reference to it for as long as native code may call it, or the garbage collector can
        /// reclaim it.
        /// </summary>
        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void RegisterShowRectInfoCallback(IntPtr pHandle, ShowRectInfo callback);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void RegisterShowInfoCallback(IntPtr pHandle, ShowInfo callback);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void RegisterShowObjectInfoCallback(IntPtr pHandle, ShowObjectInfo callback);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern BITMAPINFO GetImageBITMAPINFO(IntPtr pHandle);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetImageBufferPtr(IntPtr pHandle);

        /// <summary>
        /// The default for keepImageSize is filled in by the C# compiler at each call site, so
        /// leaving it out sends 0. destWidth and destHeight are passed by reference so the native
        /// side can write the resulting size back.
        /// </summary>
        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr RotateImage(IntPtr pHandle, ref int destWidth, ref int destHeight, double angle, int keepImageSize = 0);

        /// <summary>
        /// Overload choice matters here. RotateImage(h, ref w, ref ht, 30, 1) binds to this
        /// overload as dx = 30, dy = 1, because two int arguments match it exactly, while the angle
        /// overload needs an int-to-double conversion. To rotate by 30 with keepImageSize 1, pass
        /// 30.0 and 1 instead.
        /// </summary>
        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr RotateImage(IntPtr pHandle, ref int destWidth, ref int destHeight, int dx, int dy, int keepImageSize = 0);

        /// <summary>
        /// Takes offset and angle in one call. The by-reference size and compile-time keepImageSize
        /// default work as in RotateImage.
        /// </summary>
        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr TransformImage(IntPtr pHandle, ref int destWidth, ref int destHeight, int dx, int dy, double angle, int keepImageSize = 0);

        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr MirrorImage(IntPtr pHandle, ref int destWidth, ref int destHeight, int hMiiror, int vMirror);

        /// <summary>
        /// All six arguments are by reference so the native side can fill them. C# requires each to
        /// be assigned before the call.
        /// </summary>
        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetTransformParameter(IntPtr pHandle, ref float fAngle, ref int xOffset, ref int yOffset, ref int hMirror, ref int vMirror, ref int KeepImageSize);

        /// <summary>
        /// fRoiHeight is a raw pointer to caller-owned data. nRow and nCol supply its shape, since
        /// the pointer carries no dimensions.
        /// </summary>
        [DllImport("Pilot2D.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowRoiHeight(IntPtr pHandle, IntPtr fRoiHeight, int nRow, int nCol);
    }
}
