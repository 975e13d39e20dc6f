using System;
using System.Runtime.InteropServices;

namespace QuabeTix.PHM6000
{
    #region ACTIVE_AREA_INFO结构体
    /// <summary>
    /// 传感器的有效区域参数
    /// </summary>
    public struct ACTIVE_AREA_INFO
    {
        /// <summary>
        /// 有效区域原点X方向的位置
        /// </summary>
        public float xOrigin;

        /// <summary>
        /// 有效区域原点Y方向的位置
        /// </summary>
        public float yOrigin;

        /// <summary>
        /// 有效区域原点距离探测范围中心的距离，即此数值等于SENSOR_INFO中的xFOV值
        /// </summary>
        public float xOffset;

        /// <summary>
        /// 有效区域宽度
        /// </summary>
        public float xFOV;

        /// <summary>
        /// 有效区域起始位置，用于存储从SDK从相机获取到的有效扫宽起始坐标
        /// </summary>
        public float xStart;
    }
    #endregion


    #region LBCalibrationData结构体
    /// <summary>
    /// 标定使用的点云数据
    /// </summary>
    public struct LBCalibrationData
    {
        /// <summary>
        /// 数据的数量
        /// </summary>
        public int nCount;

        /// <summary>
        /// XYZ形式的点云线数据
        /// </summary>
        public LBLineDataXYZ LineData;
    }
    #endregion


    #region LBCameraInfo结构体
    /// <summary>
    /// 设备连接时包含的相机信息
    /// </summary>
    public struct LBCameraInfo
    {
        /// <summary>
        /// 相机型号。
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szModuleType;

        /// <summary>
        /// 设备连接时连接设备的SN
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szSerialNumber;

        /// <summary>
        /// 设备连接时传入的ip地址
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string szIpAddress;

        /// <summary>
        /// 设备连接时传入的端口号
        /// </summary>
        public Int32 nPort;
    }
    #endregion


    #region LBColorMap结构体
    /// <summary>
    /// 彩色图结构体
    /// </summary>
    public struct LBColorMap
    {
        /// <summary>
        /// 彩色图的高度
        /// </summary>
        public int nHeight;

        /// <summary>
        /// 彩色图的宽度
        /// </summary>
        public Int32 nWidth;

        /// <summary>
        /// 彩色图的点数据
        /// </summary>
        public unsafe LBPointBGRA* pMap;
    }
    #endregion


    #region LBLineDataXYZ结构体
    /// <summary>
    /// XYZ形式的点云数据
    /// </summary>
    public struct LBLineDataXYZ
    {
        /// <summary>
        /// 点云数据的数量
        /// </summary>
        public UInt32 nPointCount;

        /// <summary>
        /// 点云数据
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public LBPointXYZ[] data;
    }
    #endregion


    #region LBLineDataXZ结构体
    /// <summary>
    /// XZ形式的点云数据
    /// </summary>
    public struct LBLineDataXZ
    {
        /// <summary>
        /// 点云数据的数量
        /// </summary>
        public UInt32 nPointCount;

        /// <summary>
        /// 点云数据
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public LBPointXZ[] data;
    }
    #endregion


    #region LBLineDataZA结构体
    /// <summary>
    /// 设备输出的点云一维数据
    /// </summary>
    public struct LBLineDataZA
    {
        /// <summary>
        /// 点云每条线的Z轴和编码器数据头信息
        /// </summary>
        public LBLineHeadInfo info;

        /// <summary>
        /// 点云数据
        /// </summary>
        public LBPointZA[] data;
    }
    #endregion


    #region LBPointCloudData结构体
    /// <summary>
    /// 系统的中三维点云数据
    /// </summary>
    public struct LBPointCloudData
    {
        /// <summary>
        /// 点云线的数量
        /// </summary>
        public int nLineCount;

        /// <summary>
        /// 点云线数据
        /// </summary>
        public LBLineDataXYZ[] data;
    }
    #endregion


    #region LBPointCloudDataXYZ结构体
    /// <summary>
    /// 系统组装后三维点云数据
    /// </summary>
    public struct LBPointCloudDataXYZ
    {
        /// <summary>
        /// 点云线的数量
        /// </summary>
        public int nPointCount;

        /// <summary>
        /// 点云线数据
        /// </summary>
        public IntPtr points;
    }
    #endregion


    #region LBPointXYZ结构体
    /// <summary>
    /// 点云点数据
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LBPointXYZ
    {
        /// <summary>
        /// X轴坐标
        /// </summary>
        public float x;

        /// <summary>
        /// Y轴坐标
        /// </summary>
        public float y;

        /// <summary>
        /// Z轴坐标
        /// </summary>
        public float z;
    }
    #endregion


    #region LBPointXYZBGR结构体
    /// <summary>
    /// 彩色检测创建点云数据（保留）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LBPointXYZBGR
    {
        // XYZ坐标
        public float x;  ///< X轴坐标
        /// <summary>
        /// With Pack = 1 there is no padding, so x, y and z sit at byte offsets 0, 4 and 8.
        /// </summary>
        public float y;  ///< Y轴坐标
        /// <summary>
        /// z ends at byte 12, and the colour bytes follow directly.
        /// </summary>
        public float z;  ///< Z轴坐标

        // BGR颜色
        public byte b;  ///< 蓝色
        /// <summary>
        /// The colour bytes run in b, g, r order at offsets 12, 13 and 14, matching the native
        /// layout rather than RGB.
        /// </summary>
        public byte g;  ///< 绿色
        /// <summary>
        /// The struct totals 15 bytes. Any per-point stride computed in managed code must use 15,
        /// not an aligned 16.
        /// </summary>
        public byte r;  ///< 红色
    }
    #endregion


    #region LBPointXYZBGRA结构体
    /// <summary>
    /// 彩色检测创建点云数据（保留）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LBPointXYZBGRA
    {
        /// <summary>
        /// X轴坐标
        /// </summary>
        public float x;

        /// <summary>
        /// Y轴坐标
        /// </summary>
        public float y;

        /// <summary>
        /// Z轴坐标
        /// </summary>
        public float z;

        /// <summary>
        /// 蓝通道的颜色
        /// </summary>
        public byte b;

        /// <summary>
        /// 绿通道的颜色
        /// </summary>
        public byte g;

        /// <summary>
        /// 红通道的颜色
        /// </summary>
        public byte r;
        /// <summary>
        /// This fourth byte brings the struct to exactly 16 bytes with Pack = 1. Removing it
        /// changes the stride of every array of these points.
        /// </summary>
        public byte alpha;    /// A通道值，保留
    }
    #endregion



    #region LBPointXZ结构体
    /// <summary>
    /// XZ格式点云数据
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LBPointXZ
    {
        /// <summary>
        /// X轴坐标
        /// </summary>
        public float x;

        /// <summary>
        /// Z轴坐标
        /// </summary>
        public float z;
    }
    #endregion


    #region LBPointZ结构体
    /// <summary>
    /// Z格式点云数据
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LBPointZ
    {
        /// <summary>
        /// Z轴坐标
        /// </summary>
        public float z;
    }
    #endregion


    #region LBPointZA结构体
    /// <summary>
    /// ZA格式点云数据
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LBPointZA
    {
        /// <summary>
        /// Z轴坐标
        /// </summary>
        public float z;

        /// <summary>
        /// Z方向和X方向标定点数，保留
        /// </summary>
        public byte reserve1;

        /// <summary>
        /// 预留
        /// </summary>
        public byte reserve2;

        /// <summary>
        /// 预留
        /// </summary>
        public byte reserve3;

        /// <summary>
        /// 编码器的读数
        /// </summary>
        public byte alpha;
    }
    #endregion


    #region LB_ROI结构体
    /// <summary>
    /// ROI类型 采用内部坐标系单位，Ｘ实际坐标
    /// </summary>
    public struct LB_ROI
    {
        /// <summary>
        /// 矩形ROI的左边，ROI最左端坐标
        /// </summary>
        public float left;

        /// <summary>
        /// 矩形ROI的上边，ROI最高端坐标
        /// </summary>
        public float top;

        /// <summary>
        /// 矩形ROI的右边，ROI最右端坐标
        /// </summary>
        public float right;

        /// <summary>
        /// 矩形ROI的下边，ROI最低端坐标
        /// </summary>
        public float bottom;
    }
    #endregion


    #region LB_ROI_INTEGER结构体
    /// <summary>
    /// 被测物ROI类型，给界面提供此数据类型，使用像素作为单位
    /// </summary>
    public struct LB_ROI_INTEGER
    {
        /// <summary>
        /// 矩形ROI的左边
        /// </summary>
        public float left;

        /// <summary>
        /// 矩形ROI的上边
        /// </summary>
        public float top;

        /// <summary>
        /// 矩形ROI的右边
        /// </summary>
        public float right;

        /// <summary>
        /// 矩形ROI的下边
        /// </summary>
        public float bottom;
    }
    #endregion


    /**
     * \struct SENSOR_INFO
     * 传感器的参数，用于描述传感传感器的重要参数：进行距离检测时需
     * 输出的距离范围、物体与传感器距离、探测区域范围等等
     */
    [StructLayout(LayoutKind.Sequential)]
    public struct SENSOR_INFO
    {
        /// <summary>
        /// Sequential layout means field order and types must mirror the native struct exactly.
        /// Renaming fields is harmless, but reordering them shifts every value the native side
        /// reads.
        /// </summary>
        public float XMinFOV;
        /// <summary>
        /// The x-direction field-of-view upper bound, paired with XMinFOV above.
        /// </summary>
        public float xMaxFOV;

        /// <summary>
        /// 传感器取样的最近距离
        /// </summary>
        public float minMRange;

        /// <summary>
        /// 传感器的最远距离
        /// </summary>
        public float maxMRange;

        /**
         * 传感器理论安装距离，用于描述产品研发过程中，
         * 传感器初始安装时距离被测物之间的距离：
         * 建议此数值ｘStart>0,zStart>0
         */
        public float stdDistance;

        /// <summary>
        /// 探测视场（FOV）的大小
        /// </summary>
        public float stdFOV;

        /**
         * 传感器的理论安装偏差，用于描述传感器实际安装位置与理论安装位置之间的误差值
         */
        public float xStart;

        /**
         * 传感器的理论安装偏差，用于描述传感器实际安装位置与理论安装位置之间的误差值
         */
        public float zStart;
    }


    #region SENSOR_POSITION结构体
    /// <summary>
    /// 传感器安装位置和偏差矩阵
    /// </summary>
    public struct SENSOR_POSITION
    {
        /// <summary>
        /// 翻转选择：0：正常安装不翻转，1：传感器安装反向翻转
        /// </summary>
        public Int32 IsReverse;

        /// <summary>
        /// 0：使用传感器实际位置计算，1：使用反向位置计算
        /// </summary>
        public Int32 IsOpposite;

        /// <summary>
        /// 传感器理论安装距离
        /// </summary>
        public float fStdDistance;

        /// <summary>
        /// 传感器理论安装的X坐标理论偏差值
        /// </summary>
        public float fXCenter;

        /// <summary>
        /// 传感器的X方向偏移距离
        /// </summary>
        public float x;

        /// <summary>
        /// 传感器的Y方向偏移距离，由于高精度3D光谱共聚焦传感器暂时用不到，所以为保留字段，即不适用，下同
        /// </summary>
        public float y;

        /// <summary>
        /// 传感器的Z方向偏移距离
        /// </summary>
        public float z;

        /// <summary>
        /// 传感器的X轴方向的旋转角度
        /// </summary>
        public float xAngle;

        /// <summary>
        /// 传感器的Y轴方向的旋转角度
        /// </summary>
        public float yAngle;

        /// <summary>
        /// 传感器的Z轴方向的旋转角度
        /// </summary>
        public float zAngle;
    }
    #endregion


    #region OFFSET_INFO结构体
    /// <summary>
    /// 系统偏移数据
    /// </summary>
    public struct OFFSET_INFO
    {
        /// <summary>
        /// 偏移的X轴位置
        /// </summary>
        public float x;

        /// <summary>
        /// 偏移的Y轴位置
        /// </summary>
        public float y;

        /// <summary>
        /// 偏移的Z轴位置
        /// </summary>
        public float z;

        /// <summary>
        /// 传感器X轴方向的旋转角
        /// </summary>
        public float xAngle;

        /// <summary>
        /// 传感器Y轴方向的旋转角
        /// </summary>
        public float yAngle;

        /// <summary>
        /// 传感器Z轴方向的旋转角
        /// </summary>
        public float zAngle;
    }
    #endregion


    /**
     * \struct PARAM_BAR
     * 使用此结构体存储线参数变量
     * 待校准的线
     */
    public struct PARAM_BAR
    {
        /// <summary>
        /// 高度
        /// </summary>
        public float Height;

        /// <summary>
        /// 宽度
        /// </summary>
        public float Width;

        /// <summary>
        /// 孔数
        /// </summary>
        public Int32 HoleCount;

        /// <summary>
        /// 孔直径
        /// </summary>
        public float HoleDiameter;

        /// <summary>
        /// 孔距
        /// </summary>
        public float HoleDistance;

        /// <summary>
        /// 自由度
        /// </summary>
        public Int32 DOF;
    }

    /**
     * \struct PARAM_CORNER
     * 只保存x,z值
     */
    public struct PARAM_CORNER
    {
        /// <summary>
        /// Default sequential layout makes this 8 bytes per corner. PARAM_POLYGON.pCornerInfo
        /// strides through an array of these.
        /// </summary>
        public float x;
        /// <summary>
        /// The corner array behind pCornerInfo must hold nCorners entries and stay fixed in memory
        /// for the whole AlignmentPolygon call.
        /// </summary>
        public float z;
    }

    /**
     * \struct PARAM_POLYGON
     * |  左     |    孔2   |     |
     * |——————|——————|———|
     * |  孔3   |   孔1    |  右 |
     * |——————|——————|———|
     * 任意放一点，可吸附离该点最近的轮廓线
     * 根据此方法，自动识别孔的位置
     */
    public struct PARAM_POLYGON
    {
        /// <summary>
        /// 多边形角点的数量
        /// </summary>
        public Int32 nCorners;

        /// <summary>
        /// 多边形角点集合
        /// </summary>
        public unsafe PARAM_CORNER* pCornerInfo;
    }
}
