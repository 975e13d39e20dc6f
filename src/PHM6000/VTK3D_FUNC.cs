/*
 * Holds a table of function pointers, each marshaled into a delegate, through which managed code
 * calls into native 3D point-cloud rendering. The signatures shown here all take a native instance
 * pointer first.
 */
using System.Runtime.InteropServices;

namespace QuabeTix.PHM6000
{
    public struct VTK3D_FUNC
    {
        /// <summary>
        /// Layout is sequential, so each field maps to the native pointer slot in the same
        /// position.
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public ClearPCLPoints_t ClearPCLPoints;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public AddZAPoints_t AddZAPoints;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public RenderPCLWindow_t RenderPCLWindow;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public UpdatePCLPointColors_t UpdatePCLPointColors;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public ShowCubeAxes_t ShowCubeAxes;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public ShowLookUpTable_t ShowLookUpTable;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public GetPointCloudBound_t GetPointCloudBound;

        [MarshalAs(UnmanagedType.FunctionPtr)]
        public SetLookUpTableRange_t SetLookUpTableRange;
    }
}
