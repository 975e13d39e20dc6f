/*
 * Declares static bindings into the native PointCloud3D library, which draws a point cloud inside
 * a host window, and into user32 for posting window messages. CreatePCLWindow takes the host
 * window handle and returns the pInstance that the other PointCloud3D calls here take, and
 * DestroyPCLWindow releases it. Point data goes in through the Add*Points functions as a raw
 * pointer and a count, and the view is then updated through the colouring, bound, axis,
 * lookup-table and widget calls. Several imports repeat entries in PHM6000Profiler with the same
 * native names, and some of them here add default arguments.
 */
using System;
using System.Runtime.InteropServices;

namespace QuabeTix
{
    public class PclEntry
    {
        /// <summary>
        /// PostMessage queues the message on the window's thread and returns without waiting for it
        /// to be handled; its bool result is marshalled from the Win32 BOOL.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CreatePCLWindow(IntPtr hWnd);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void DestroyPCLWindow(IntPtr pInstance);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowPCLWindow(IntPtr pInstance);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void HidePCLWindow(IntPtr pInstance);

        /// <summary>
        /// The file name is passed as bytes the caller encodes itself, unlike the string parameters
        /// elsewhere that rely on ANSI marshalling.
        /// </summary>
        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern int LoadPointsFromFile(IntPtr pInstance, byte[] szFilename);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern int SavePointsToFile(IntPtr pInstance, byte[] szFilename);

        /// <summary>
        /// Each Add*Points import takes an unmanaged pointer and an element count, so the caller
        /// must keep that memory allocated or pinned for the duration of the call.
        /// </summary>
        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddZPoints(IntPtr pInstance, IntPtr points, int nCount);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddXZPoints(IntPtr pInstance, IntPtr points, int nCount);

        /// <summary>
        /// Its signature matches the AddZAPoints import in PHM6000Profiler, so either class can be
        /// used with the same arguments.
        /// </summary>
        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddZAPoints(IntPtr pInstance, IntPtr points, int nCount, float fStepX, float fStepY, int nDownSample);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddXYZPoints(IntPtr pInstance, IntPtr points, int nCount);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddXYZBGRAPoints(IntPtr pInstance, IntPtr points, int nCount);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern int ClearPCLPoints(IntPtr pInstance);

        /// <summary>
        /// When the argument is omitted, the compiler inserts "z" at the call site.
        /// </summary>
        [DllImport("PointCloud3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int UpdatePCLPointColors(IntPtr pInstance, string szColoring = "z");

        /// <summary>
        /// Both bounds come back through ref doubles that the native side writes.
        /// </summary>
        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetPointCloudBound(IntPtr pInstance, ref double pMin, ref double pMax);

        /// <summary>
        /// Unlike GetPointCloudBound, this takes raw pointers, so the caller supplies unmanaged
        /// memory holding the bound values.
        /// </summary>
        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern int SetPointCloudBound(IntPtr pInstance, IntPtr pMin, IntPtr pMax);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern int ResizePCLWindow(IntPtr pInstance, int nWidth, int nHeight);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void RenderPCLWindow(IntPtr pInstance, int nWidth, int nHeight);

        /// <summary>
        /// bInit defaults to 0 here, whereas the PHM6000Profiler import of the same function
        /// requires it.
        /// </summary>
        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowCubeAxes(IntPtr pInstance, int bInit = 0);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void HideCubeAxes(IntPtr pInstance);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowAxes(IntPtr pInstance);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void HideAxes(IntPtr pInstance);

        /// <summary>
        /// All four layout values are optional and are filled in by the compiler at the call site
        /// when left out.
        /// </summary>
        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowLookUpTable(IntPtr pInstance, double x = 0.9, double y = 0, double xWide = 0.08, double yWide = 0.35);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void HideLookUpTable(IntPtr pInstance);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetLookUpTableRange(IntPtr pInstance, double fMin, double fMax);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void InsertBox(IntPtr pInstance);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void InsertSphere(IntPtr pInstance);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void InsertRule(IntPtr pInstance);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void InsertPlane(IntPtr pInstance);

        [DllImport("PointCloud3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void InsertText(IntPtr pInstance, string szText);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void DeleteWidget(IntPtr pInstance);

        /// <summary>
        /// The native library keeps this delegate, so the caller must hold a reference to it while
        /// it is registered, or the garbage collector can reclaim it.
        /// </summary>
        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void RegisterShowParameter(IntPtr pInstance, ShowParameterCallback callback);
    }
}
