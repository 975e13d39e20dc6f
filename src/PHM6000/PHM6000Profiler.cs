/*
 * Declares static bindings into the native PHM6000API library for a camera handle, and into
 * PointCloud3D for point-cloud rendering, plus helpers that move structures across the boundary.
 * The IntPtr returned by CreateCameraEntry is the pHandle that each other PHM6000API entry point
 * takes, and DestroyCameraEntry releases it. The PointCloud3D entries take a separate pInstance.
 * Three helpers carry an unmanaged address inside a double: StructureToDoublePtr allocates and
 * fills it, DoublePtrToStructure reads it back, and FreeDoublePtr releases it.
 * ConvertToLBLineDataZA copies a native line record, a header followed by its points, into managed
 * objects.
 */
using System;
using System.Runtime.InteropServices;

namespace QuabeTix.PHM6000
{
    public class PHM6000Profiler
    {
        /// <summary>
        /// Every PHM6000API import names the library without an extension, so the runtime resolves
        /// the platform's file name, and each uses StdCall so the stack layout matches the native
        /// exports.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CreateCameraEntry();

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern void DestroyCameraEntry(IntPtr pHandle);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int DiscoverCameras(IntPtr pHandle);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetCameraInfo(IntPtr pHandle, int nIndex, IntPtr pCameraInfo);

        /// <summary>
        /// The two byte arrays are passed as pointers to their contents, and the native side writes
        /// into them, so each must be allocated large enough for what it returns before the call.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetCameraInformation(IntPtr pHandle, int nlndex, byte[] szModuleType, byte[] szSerialNumber);

        /// <summary>
        /// szAddress is a caller-sized output buffer as above, and nPort is written back through
        /// the ref.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetCameraAddress(IntPtr pHandle, int nlndex, byte[] szAddress, ref int nPort);

        /// <summary>
        /// This overload shares its name with the buffer-filling overload above, but here the
        /// address is read back into a StringBuilder, whose capacity must hold it.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GetCameraAddress(IntPtr pHandle, int nlndex, System.Text.StringBuilder szAddress, ref int nPort);

        /// <summary>
        /// This overload takes the address as a pointer the caller has already placed in unmanaged
        /// memory, while the next one passes a byte array directly; the call resolves by argument
        /// type.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int ConnectToCamera(IntPtr pHandle, IntPtr szAddress, int nPort);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int ConnectToCamera(IntPtr pHandle, byte[] szAddress, int nPort);
        
        /// <summary>
        /// The string is marshalled as ANSI bytes because of CharSet.Ansi.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int DisconnectFromCamera(IntPtr pHandle, string szIpAddress);


        /// <summary>
        /// The native library keeps this delegate to call later, so the caller must hold a
        /// reference to it for as long as it stays registered, or the garbage collector can reclaim
        /// it and the native call into it fails.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int SetAcquisitionCallbackZA(IntPtr pHandle, AcquisitionCallbackZA callbackZA, IntPtr pInstance);

        // This points to a function pointer.
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int SetAcquisitionCallbackZA(IntPtr pHandle, IntPtr callbackZA, IntPtr pInstance);

        /// <summary>
        /// Both motor delegates are kept by the native side and must stay referenced for as long as
        /// they are registered, as with the acquisition callback.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int SetMotorCallbackFunction(IntPtr pHandle, StartMotorCallback startFunction, StopMotorCallback stopFunction);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int SetAcquisitionMode(IntPtr pHandle, int bScanMode, int bContinuedMode);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int StartAcquisition(IntPtr pHandle, int motor_direction, int move_steps, double move_speed);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int StopAcquisition(IntPtr pHandle);

        /// <summary>
        /// image, w and h are all written by the native call and hold nothing the caller supplied.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetRawImage(IntPtr pHandle, out IntPtr image, out int w, out int h);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetParameterGroupCount(IntPtr pHandle);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetParameterGroupName(IntPtr pHandle, int group_index, byte[] groupName);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetCurrentParameterGroup(IntPtr pHandle, byte[] groupName);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int SelectParameterGroup(IntPtr pHandle, byte[] groupName);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddParameterGroup(IntPtr pHandle, byte[] groupName);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int DeleteParameterGroup(IntPtr pHandle, byte[] groupName);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int RenameParameterGroup(IntPtr pHandle, byte[] newName);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int LoadParameters(IntPtr pHandle, byte[] szJSONFileName);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int SaveParameters(IntPtr pHandle, byte[] szJSONFileName);

        /// <summary>
        /// The three ref values are written back, so callers pass initialised locals and read
        /// whichever one applies to the parameter named by nNameId.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GetProfilerParameter(IntPtr pHandle, int nNameId, ref int intvalue, ref double floatValue, ref int enumValue);

        /// <summary>
        /// This overload takes floatValue as a raw pointer in place of a ref double, so the caller
        /// supplies and manages that memory.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GetProfilerParameter(IntPtr pHandle, int nNameId, ref int intvalue, IntPtr floatValue, ref int enumValue);

        [DllImport("PHM6000API", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int SetProfilerParameter(IntPtr pHandle, int nNameId, int intvalue, double floatValue, int enumValue);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetParameterNameCount(IntPtr pHandle);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetParameterName(IntPtr pHandle, int param_index, byte[] paramName);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int ResetAllParametersToDefault(IntPtr pHandle);
  
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int SaveAllParametersToDevice(IntPtr pHandle);

        /// <summary>
        /// GPIOLine is passed as its underlying integer value.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int SetOutputGPIO(IntPtr pHandle, GPIOLine LineIndex, int Level);

        /// <summary>
        /// The same delegate lifetime rule applies to both callbacks registered here and on the
        /// next import.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int RegisterShowDebugInfoCallback(IntPtr pHandle, ShowDebugInfoCallback callback);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int RegisterAcquisitionCompletedCallback(IntPtr pHandle, AcquisitionCompletedCallback callback, IntPtr pInstance);

        [DllImport("PHM6000API", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int LoadDataFromFile(IntPtr pHandle, byte[] szFileName);

        [DllImport("PHM6000API", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int SaveDataToFile(IntPtr pHandle, byte[] szFileName);

        /// <summary>
        /// pChartHandle is optional, and the compiler inserts IntPtr.Zero at call sites that omit
        /// it.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetShowHandles(IntPtr pHandle, IntPtr pIntensityHandle, IntPtr pDepthHandle, IntPtr pRawHandle, IntPtr pVTK3dHandle, IntPtr pChartHandle = default);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetPilot2dFunc(IntPtr pHandle, PILOT2D_FUNC func);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetVTK3dFunc(IntPtr pHandle, VTK3D_FUNC func);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetIntensityData(IntPtr pHandle, ref int nWidth, ref int nHeight);

        /// <summary>
        /// fMinValue and fMaxValue default to IntPtr.Zero when omitted; a caller that passes real
        /// pointers supplies memory it owns.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetDepthData(IntPtr pHandle, ref int nWidth, ref int nHeight, IntPtr fMinValue = default, IntPtr fMaxValue = default);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetDepthDataInRectangle(IntPtr pHandle, int nLeft, int nTop, ref int nWidth, ref int nHeight);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetDepthDataInCircle(IntPtr pHandle, ref int nWidth, ref int nHeight, int nXPos, int nYPos, int nRadius);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetDepthDataInAnnulus(IntPtr pHandle, ref int nWidth, ref int nHeight, int nXPos, int nYPos, int nRadius, float fRadiusRatio);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetDepthDataInPolygon(IntPtr pHandle, ref int nWidth, ref int nHeight, IntPtr points, int nCount);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int InsertionSort(IntPtr pHandle, IntPtr pData, int nWidth, int nHeight);

        /// <summary>
        /// Both range ends come back through out parameters as unsigned values.
        /// </summary>
        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetEncoderValueRange(IntPtr pHandle, int nBeginLine, int nEndLine, out uint nBeginValue, out uint nEndValue);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetLineDataByEncoder(IntPtr pHandle, uint nEncoderValue);

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetLineDataByIndex(IntPtr pHandle, uint nIndex);

        /// <summary>
        /// This ulong overload and the uint overload above resolve by argument type, so a uint
        /// argument chooses the first one. The native index is 32-bit, so a larger index finds no
        /// line.
        /// </summary>
        public static IntPtr GetLineDataByIndex(IntPtr pHandle, ulong nIndex)
        {
            // For example, 4294967296 exceeds uint.MaxValue (4294967295), so IntPtr.Zero is
            // returned without calling the native function, while 5 is narrowed to (uint)5 and
            // forwarded.
            return nIndex > uint.MaxValue ? IntPtr.Zero : GetLineDataByIndex(pHandle, (uint)nIndex);
        }

        [DllImport("PHM6000API", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetTransformParameter(IntPtr pHandle, float fAngle, int xOffset, int yOffset, int hMirror, int vMirror, int KeepImageSize = 0);

        /// <summary>
        /// These PointCloud3D imports take the pInstance of a point-cloud window rather than the
        /// camera handle.
        /// </summary>
        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddZAPoints(IntPtr pInstance, IntPtr points, int nCount, float fStepX, float fStepY, int nDownSample);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern int ClearPCLPoints(IntPtr pInstance);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetPointCloudBound(IntPtr pInstance, ref double pMin, ref double pMax);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void RenderPCLWindow(IntPtr pInstance, int nWidth, int nHeight);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetLookUpTableRange(IntPtr pInstance, double fMin, double fMax);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowCubeAxes(IntPtr pInstance, int bInit);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowLookUpTable(IntPtr pInstance, double x, double y, double xWide, double yWide);

        [DllImport("PointCloud3D", CallingConvention = CallingConvention.StdCall)]
        public static extern int UpdatePCLPointColors(IntPtr pInstance, string szColoring);

        /// <summary>
        /// Returns the pointer's numeric address as a double, without allocating or reading any
        /// memory.
        /// </summary>
        public static double StructurePtrToDouble(IntPtr structurePtr)
        {
            long ptrValue = structurePtr.ToInt64();
            return ptrValue;
        }

        /// <summary>
        /// Allocates unmanaged memory the size of T, copies the structure into it and returns the
        /// address as a double. Each value returned must later go to FreeDoublePtr once.
        /// </summary>
        public static double StructureToDoublePtr<T>(ref T structure)
        {
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
            // fDeleteOld is false because the freshly allocated block holds no earlier structure
            // whose fields could be released.
            Marshal.StructureToPtr(structure, ptr, false);
            long ptrValue = ptr.ToInt64();
            return ptrValue;
        }


        /// <summary>
        /// Reads a T from an address produced by StructureToDoublePtr, which must not yet have been
        /// passed to FreeDoublePtr.
        /// </summary>
        public static T DoublePtrToStructure<T>(double doublePtr)
        {
            // The cast to long drops any fractional part before the value becomes a pointer.
            long ptrValue = (long)doublePtr;
            IntPtr ptr = new IntPtr(ptrValue);
            return (T)Marshal.PtrToStructure(ptr, typeof(T));
        }

        /// <summary>
        /// Releases the block allocated by StructureToDoublePtr. After this, the same double must
        /// not be read with DoublePtrToStructure or freed again.
        /// </summary>
        public static void FreeDoublePtr(double doublePtr)
        {
            long ptrValue = (long)doublePtr;
            IntPtr ptr = new IntPtr(ptrValue);
            Marshal.FreeHGlobal(ptr);
        }

        /// <summary>
        /// Copies a native line record into managed memory. The header comes first, and nPointCount
        /// points follow it back to back, so point i lies at ptr plus the header size plus i times
        /// the point size. With a point size of 8, point 2 is read 16 bytes past the end of the
        /// header.
        /// </summary>
        public static LBLineDataZA ConvertToLBLineDataZA(IntPtr ptr)
        {
            // Marshal the LBLineHeadInfo structure
            LBLineHeadInfo info = Marshal.PtrToStructure<LBLineHeadInfo>(ptr);

            // Calculate the pointer to the LBPointZA array
            IntPtr dataPtr = ptr + Marshal.SizeOf<LBLineHeadInfo>();

            // Get the number of points
            uint count = info.nPointCount;
            // A header count of zero gives an empty array, and the loop below then reads nothing.
            LBPointZA[] pointArray = new LBPointZA[count];

            // Marshal each LBPointZA structure
            int stride = Marshal.SizeOf<LBPointZA>();
            // The index is a long, so i * stride is computed in 64-bit arithmetic before it is
            // narrowed for the pointer offset.
            for (long i = 0; i < count; i++)
            {
                pointArray[i] = Marshal.PtrToStructure<LBPointZA>(dataPtr + (int)(i * stride));
            }

            // The returned object holds managed copies, so it stays valid after the native memory
            // behind ptr changes.
            return new LBLineDataZA
            {
                info = info,
                data = pointArray
            };
        }

   }

}
