using System;
using System.Runtime.InteropServices;

namespace QuabeTix.PHM6000
{
    /// <summary>
    /// PHM6000结构体
    /// </summary>
    public struct PILOT2D_FUNC
    {
        /// <summary>
        /// Field order must match the native function table, since each field marshals as one
        /// function pointer in sequence. A null delegate field is passed as a null pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public SetImageSize_t SetImageSize;

        /// <summary>
        /// Like every delegate here, the instance stored in this field must stay alive as long as
        /// native code holds the table.
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public ClearAllPoints_t ClearAllPoints;

        /// <summary>
        /// The slot for RefreshPilot2D_t.
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public RefreshPilot2D_t RefreshPilot2D;

        /// <summary>
        /// The slot for AddIntensityData_t.
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public AddIntensityData_t AddIntensityData;

        /// <summary>
        /// The slot for AddDepthData_t.
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public AddDepthData_t AddDepthData;

        /// <summary>
        /// This is the last slot in the table; a native table with more entries would need matching
        /// fields appended here, never inserted.
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public AddBarycentreDataZA_t AddBarycentreDataZA;
    }

    #region RGBQUAD结构体
    /// <summary>
    /// 	颜色表定义了逻辑上唯一确定颜色的元素数组，此结构体为颜色表的元素
    /// </summary>
    public struct RGBQUAD
    {
        //颜色的蓝色分量
        public byte rgbBlue;

        //颜色的绿色分量     
        public byte rgbGreen;

        //颜色的红色分量     
        public byte rgbRed;

        //余留字节
        public byte rgbReserved;
    }
    #endregion


    #region BITMAPINFOHEADER结构体
    /// <summary>
    /// 位图结构的头部
    /// </summary>
    public struct BITMAPINFOHEADER
    {
        /// <summary>
        /// 位图信息头的大小
        /// </summary>
        public UInt32 biSize;

        //图像宽度
        /// <summary>
        /// 位图的宽度
        /// </summary>
        public int biWidth;

        //图像高度   
        /// <summary>
        /// 位图的高度
        /// </summary>
        public int biHeight;

        //目标设备的位面数，必需设置为1
        /// <summary>
        /// 目标设备的位面数
        /// </summary>
        public UInt16 biPlanes;

        //每个像素需要的位数（1、4、8或24）
        /// <summary>
        /// 每个像素所需要的位数
        /// </summary>
        public UInt16 biBitCount;

        //压缩说明
        /// <summary>
        /// 压缩类型
        /// </summary>
        public UInt32 biCompression;

        //位图数据图像大小，以字节为单位
        /// <summary>
        /// 位图大小
        /// </summary>
        public UInt32 biSizeImage;

        //所需的水平分辨率（像素/米）
        /// <summary>
        /// 位图的水平像素/米
        /// </summary>
        public int biXPelsPerMeter;

        //所需的垂直分辨率（像素/米）
        /// <summary>
        /// 位图的垂直像素/米
        /// </summary>
        public int biYPelsPerMeter;

        //所用的调色板颜色个数
        /// <summary>
        /// 位图使用的颜色数
        /// </summary>
        public UInt32 biClrUsed;

        //对图像显示有重要影响的颜色个数，如果为0，表示都重要
        /// <summary>
        /// 位图实际重要的颜色数
        /// </summary>
        public UInt32 biClrImportant;
    }
    #endregion


    #region BITMAPINFO结构体
    /// <summary>
    /// 位图结构
    /// </summary>
    public struct BITMAPINFO
    {
        //BITMAPINFO结构的的文件头
        public BITMAPINFOHEADER bmiHeader;

        //定义颜色表
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public RGBQUAD[] bmiColors;
    }
    #endregion


    #region LB3dFileHeadInfo结构体
    /// <summary>
    /// 保存的点云文件头的信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LB3dFileHeadInfo
    {
        /// <summary>
        /// 点云数据的长度
        /// </summary>
        public UInt32 nDataSize;

        /// <summary>
        /// 线的数量
        /// </summary>
        public UInt32 nLineCount;

        /// <summary>
        /// 编码值
        /// </summary>
        public UInt32 bUseCoder;

        /// <summary>
        /// 预留
        /// </summary>
        public UInt32 nReserve;
    }
    #endregion


    #region LB3dFileData结构体
    /// <summary>
    /// 文件保存的点云数据
    /// </summary>
    public struct LB3dFileData
    {
        /// <summary>
        /// 点云文件头的信息
        /// </summary>
        public LB3dFileHeadInfo info;

        /// <summary>
        /// ZA格式的点云数据
        /// </summary>
        public LBLineDataZA[] lines;
    }
    #endregion


    #region LBLineHeadInfo结构体
    /// <summary>
    /// 点云数据头的信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LBLineHeadInfo
    {
        /// <summary>
        /// 线的索引号
        /// </summary>
        public UInt32 nLineIndex;

        /// <summary>
        /// 编码器的值
        /// </summary>
        public UInt32 nCoderValue;

        /// <summary>
        /// 点的数量
        /// </summary>
        public UInt32 nPointCount;

        /// <summary>
        /// 点云数据的大小
        /// </summary>
        public UInt32 nDataSize;

        /// <summary>
        /// 一条线内两点的XYZ值变化的x值的可能值
        /// </summary>
        public float fPitchX;

        /// <summary>
        /// 一个点的XYZ值变化的x值大小
        /// </summary>
        public float fUnitX;

        /// <summary>
        /// 一条线内两点的XYZ值变化的y值的可能值
        /// </summary>
        public float fPitchY;

        /// <summary>
        /// 一个点的XYZ值变化的y值大小
        /// </summary>
        public float fUnitY;
    }
    #endregion


    #region LBPointBGRA结构体
    /// <summary>
    /// 彩色检测创建BGRA点数据
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LBPointBGRA
    {
        /// <summary>
        /// 蓝色
        /// </summary>
        public byte b;  ///< 蓝色

        /// <summary>
        /// 绿色
        /// </summary>
        public byte g;  ///< 绿色

        /// <summary>
        /// 红色
        /// </summary>
        public byte r;  ///< 红色

        /// <summary>
        /// A通道值，保留
        /// </summary>
        public byte alpha;  ///< A通道值，保留
    }
    #endregion
}
