using System;
using System.Runtime.InteropServices;

namespace QuabeTix.PHM6000
{
    public class SysCalibration
    {
        /// <summary>
        /// 创建SysCalibration实例
        /// </summary>
        /// <returns>实例句柄</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "CreateSysCalibrationEntry", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CreateSysCalibrationEntry();

        /// <summary>
        /// 销毁SysCalibration实例
        /// </summary>
        [DllImport("SysCalibration.dll", EntryPoint = "DestroySysCalibrationEntry", CallingConvention = CallingConvention.StdCall)]
        public static extern void DestroySysCalibrationEntry();

        /// <summary>
        /// 设置传感器的参数
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="stInfo">传感器参数</param>
        [DllImport("SysCalibration.dll", EntryPoint = "SetSensorInfo", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetSensorInfo(IntPtr pHandle, Int32 nSensorIndex, SENSOR_INFO stInfo);

        /// <summary>
        /// 获取传感器参数
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="stInfo">传感器参数</param>
        [DllImport("SysCalibration.dll", EntryPoint = "GetSensorInfo", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetSensorInfo(IntPtr pHandle, Int32 nSensorIndex, ref SENSOR_INFO stInfo);

        /// <summary>
        /// 设置传感器的有效区域参数
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="stInfo">传感器的有效区域参数</param>
        [DllImport("SysCalibration.dll", EntryPoint = "SetActiveAreaInfo", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetActiveAreaInfo(IntPtr pHandle, Int32 nSensorIndex, ACTIVE_AREA_INFO stInfo);

        /// <summary>
        /// 获取传感器的有效区域参数
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="stInfo">传感器的有效区域参数</param>
        [DllImport("SysCalibration.dll", EntryPoint = "GetActiveAreaInfo", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetActiveAreaInfo(IntPtr pHandle, Int32 nSensorIndex, ref ACTIVE_AREA_INFO stInfo);

        /// <summary>
        /// 设置传感器的输出偏差数据
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="stInfo">传感器的输出偏差数据</param>
        [DllImport("SysCalibration.dll", EntryPoint = "SetTransInfo", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetTransInfo(IntPtr pHandle, Int32 nSensorIndex, TRANS_INFO stInfo);

        /// <summary>
        /// 获取传感器的输出偏差数据
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="stInfo">传感器的输出偏差数据</param>
        [DllImport("SysCalibration.dll", EntryPoint = "GetTransInfo", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetTransInfo(IntPtr pHandle, Int32 nSensorIndex, ref TRANS_INFO stInfo);

        /// <summary>
        /// 设置传感器的安装偏差
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="stPosition">传感器的安装偏差参数，使用时先调用SensorPositionInit初始化stPosition，再调用此接口设置</param>
        [DllImport("SysCalibration.dll", EntryPoint = "SetSensorPosition", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetSensorPosition(IntPtr pHandle, Int32 nSensorIndex, SENSOR_POSITION stPosition);

        /// <summary>
        /// 获取传感器的安装偏差
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="stPosition">传感器的安装偏差参数</param>
        [DllImport("SysCalibration.dll", EntryPoint = "GetSensorPosition", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetSensorPosition(IntPtr pHandle, Int32 nSensorIndex, IntPtr stPosition);

        /// <summary>
        /// 计算传感器的输出偏差数据，在调用SetSensorInfo和SetSensorPosition接口后调用
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nTotal">传感器的总数量</param>
        [DllImport("SysCalibration.dll", EntryPoint = "CalcTransInfo", CallingConvention = CallingConvention.StdCall)]
        public static extern void CalcTransInfo(IntPtr pHandle, Int32 nTotal);

        /// <summary>
        /// 获取传感器的输出偏差数据，在调用CalcTransInfo接口后调用
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="stInfo">传感器的输出偏差数据</param>
        [DllImport("SysCalibration.dll", EntryPoint = "GetTransInfoPtr", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetTransInfoPtr(IntPtr pHandle, Int32 nSensorIndex, IntPtr stInfo);

        /// <summary>
        /// 设置标定板参数
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="stBoardParam">标定板参数</param>
        [DllImport("SysCalibration.dll", EntryPoint = "SetBoardParameter", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetBoardParameter(IntPtr pHandle, PARAM_BOARD stBoardParam);

        /// <summary>
        /// 设置标定块信息
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="stTargetInfo">标定块信息，结构体内使用|分隔标定块信息</param>
        [DllImport("SysCalibration.dll", EntryPoint = "SetTargetParameter", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetTargetParameter(IntPtr pHandle, TARGET_INFO stTargetInfo);

        /// <summary>
        /// 设置vt与拍照频率的比值
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="xRate">x.pitch与vt的比值</param>
        /// <param name="yRate">y.pitch与vt的比值</param>
        [DllImport("SysCalibration.dll", EntryPoint = "SetRate", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetRate(IntPtr pHandle, Int32 nSensorIndex, float xRate, float yRate);

        /// <summary>
        /// 设置孔ROI
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="nIndex">孔的索引号，从0开始</param>
        /// <param name="stRoi">孔ROI</param>
        /// <param name="IsFloatValue">坐标是否浮点数</param>
        [DllImport("SysCalibration.dll", EntryPoint = "SetHoleROI", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetHoleROI(IntPtr pHandle, Int32 nSensorIndex, Int32 nIndex, LB_ROI stRoi, bool IsFloatValue);

        /// <summary>
        /// 设置平面ROI
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="stRoi">平面ROI</param>
        /// <param name="IsFloatValue">坐标是否浮点数</param>
        [DllImport("SysCalibration.dll", EntryPoint = "SetFlatROI", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetFlatROI(IntPtr pHandle, Int32 nSensorIndex, LB_ROI stRoi, bool IsFloatValue);

        /// <summary>
        /// 设置LineROI
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="stRoi">LineROI</param>
        /// <param name="IsFloatValue">坐标是否浮点数</param>
        [DllImport("SysCalibration.dll", EntryPoint = "SetLineROI", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetLineROI(IntPtr pHandle, Int32 nSensorIndex, LB_ROI stRoi, bool IsFloatValue);

        /// <summary>
        /// 设置被测物的ROI
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="stRoi">被测物的ROI</param>
        /// <param name="IsFloatValue">坐标是否浮点数</param>
        [DllImport("SysCalibration.dll", EntryPoint = "SetTestROI", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetTestROI(IntPtr pHandle, Int32 nSensorIndex, LB_ROI stRoi, bool IsFloatValue);

        /// <summary>
        /// 去除标定线的两侧点
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="fRatio">1/fRatio个点会被保留，如标定线上有100个点，当fRatio=2时有50个点被保留</param>
        [DllImport("SysCalibration.dll", EntryPoint = "RemovePointsRatio", CallingConvention = CallingConvention.StdCall)]
        public static extern void RemovePointsRatio(IntPtr pHandle, Int32 nSensorIndex, float fRatio);

        /// <summary>
        /// 获取标定线边缘点
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="stRoi">标定块边缘框</param>
        [DllImport("SysCalibration.dll", EntryPoint = "GetLineROI", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetLineROI(IntPtr pHandle, Int32 nSensorIndex, IntPtr stRoi);

        /// <summary>
        /// 设置传感器的数量
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nCount">传感器数量</param>
        [DllImport("SysCalibration.dll", EntryPoint = "SetSysSensors", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetSysSensors(IntPtr pHandle, int nCount);

        /// <summary>
        /// 设置传感器从设备读取到的偏差数据
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="pData">传感器从设备读取到的偏差数据</param>
        [DllImport("SysCalibration.dll", EntryPoint = "SetSysSensors", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetSysSensors(IntPtr pHandle, Int32 nSensorIndex, IntPtr pData);

        /// <summary>
        /// 添加标定线的点云数据
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="pData">点云数据</param>
        [DllImport("SysCalibration.dll", EntryPoint = "AddLineData", CallingConvention = CallingConvention.StdCall)]
        public static extern void AddLineData(IntPtr pHandle, Int32 nSensorIndex, IntPtr pData);

        /// <summary>
        /// 清空所有传感器参数，日志以及已加载的标定线和点云数据
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        [DllImport("SysCalibration.dll", EntryPoint = "ClearData", CallingConvention = CallingConvention.StdCall)]
        public static extern void ClearData(IntPtr pHandle, Int32 nSensorIndex);

        /// <summary>
        /// 清空离线的标定线点云数据并加载新数据
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="pData">离线的标定线点云数据,格式为ZA</param>
        [DllImport("SysCalibration.dll", EntryPoint = "SetLineDataArray", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetLineDataArray(IntPtr pHandle, Int32 nSensorIndex, IntPtr pData);

        /// <summary>
        /// 添加离线的点云数据
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="pData">离线的标定线点云数据,格式为ZA</param>
        /// <param name="bUseEncoder">是否使用编码器读数，0：不使用，1：使用</param>
        /// <param name="nCountingMode">编码器计数模式，0：上升沿计数；1：下降沿计数；</param>
        [DllImport("SysCalibration.dll", EntryPoint = "AddLineDataArray", CallingConvention = CallingConvention.StdCall)]
        public static extern void AddLineDataArray(IntPtr pHandle, Int32 nSensorIndex, IntPtr pData, bool bUseEncoder, Int32 nCountingMode);

        /// <summary>
        /// 从设备获取标定线的点云数据，调用SetSensorInfo，SetSensorPosition，SetTransInfo，SetBoardParameter，SetTargetParameter接口设置数据正确之后再调用
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <returns>标定线的点云数据</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "GetLineData", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetLineData(IntPtr pHandle, Int32 nSensorIndex);

        /// <summary>
        /// 从设备获取ZA格式被测物的点云数据，调用SetSensorInfo，SetSensorPosition，SetTransInfo接口设置数据正确之后再调用
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <returns>被测物的点云数据，格式为ZA</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "GetCloudData", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetCloudData(IntPtr pHandle, Int32 nSensorIndex);

        /// <summary>
        /// 从设备获取XYZ格式被测物的点云数据，调用SetSensorInfo，SetSensorPosition，SetTransInfo接口设置数据正确之后再调用
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="nDownsample">是否下采样，0：不采样，正整数：每nDownsample的倍数的采样</param>
        /// <returns>被测物的点云数据，格式为XYZ</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "GetCloudDataXYZ", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetCloudDataXYZ(IntPtr pHandle, Int32 nSensorIndex, int nDownsample);

        /// <summary>
        /// 从从设备获取XYZ格式的被测物平面，调用SetSensorInfo，SetSensorPosition，SetTransInfo，CalibratePointCloud接口设置数据正确之后再调用
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="nDownsample">是否下采样，0：不采样，正整数：每nDownsample的倍数的采样</param>
        /// <param name="fThreshold">Z轴阈值，超过此阈值的点不会被平面拟合时使用</param>
        /// <returns>被测物的点云数据，格式为XYZ</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "GetFlatDataXYZ", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetFlatDataXYZ(IntPtr pHandle, Int32 nSensorIndex, int nDownsample, float fThreshold);

        /// <summary>
        /// 校准平面运动，适用于未使用编码器的情况下，调用SetTestROI，GetFlatDataXYZ接口并且拿到的平面XYZ数据正确之后再调用
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <returns>TRUE：调用成功，FALSE：调用失败</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "AlignmentMovingFlat", CallingConvention = CallingConvention.StdCall)]
        public static extern bool AlignmentMovingFlat(IntPtr pHandle, Int32 nSensorIndex);

        /// <summary>
        /// 根据评估类型计算平面拟合的模型矢量，调用SetTestROI，GetFlatDataXYZ之后再调用
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="nType">评估类型，0：法向量，1：Z方向</param>
        /// <returns>bool</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "AlignmentFlatSurface", CallingConvention = CallingConvention.StdCall)]
        public static extern bool AlignmentFlatSurface(IntPtr pHandle, Int32 nSensorIndex, Int32 nType);

        /// <summary>
        /// 直线孔位定位，调用SetTestROI，SetTargetParameter，GetFlatDataXYZ之后再调用
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="nType">定位坐标类型，ALIGNTYPE_JIHECENTER：几何中心，ALIGNTYPE_CENTERSURFACE：内轮廓</param>
        /// <param name="stBarInfo">直线孔位信息</param>
        /// <returns>bool</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "AlignmentBar", CallingConvention = CallingConvention.StdCall)]
        public static extern bool AlignmentBar(IntPtr pHandle, Int32 nSensorIndex, Int32 nType, PARAM_BAR stBarInfo);

        /// <summary>
        /// 矩形、多边形定位，调用SetTestROI，SetTargetParameter，GetFlatDataXYZ之后再调用
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="nType">定位坐标类型，ALIGNTYPE_JIHECENTER：几何中心，ALIGNTYPE_CENTERSURFACE：内轮廓</param>
        /// <param name="stInfo">矩形、多边形的角点信息</param>
        /// <returns>bool</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "AlignmentPolygon", CallingConvention = CallingConvention.StdCall)]
        public static extern bool AlignmentPolygon(IntPtr pHandle, Int32 nSensorIndex, Int32 nType, PARAM_POLYGON stInfo);

        /// <summary>
        /// 将输入的XYZ点转换，使之与传感器的位置对应
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="Input">输入的传感器范围内的点数据</param>
        /// <param name="Output">转换后的点</param>
        /// <returns>TRUE：转换成功，FALSE：转换失败</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "PointsRotationAndTranslation", CallingConvention = CallingConvention.StdCall)]
        public static extern bool PointsRotationAndTranslation(IntPtr pHandle, Int32 nSensorIndex, LBLineDataXYZ Input, ref LBLineDataXYZ Output);

        /// <summary>
        /// XZ根据分辨率来desample重采样
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="Input">输入点云数据</param>
        /// <param name="Output">输出的desample之后的点云数据</param>
        [DllImport("SysCalibration.dll", EntryPoint = "PointsResampling", CallingConvention = CallingConvention.StdCall)]
        public static extern bool PointsResampling(IntPtr pHandle, LBCalibrationData Input, ref LBCalibrationData Output);

        /// <summary>
        /// 以传感器安装位置为原点，将点转换使之与传感器的安装角度对应
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="pInput">输入的传感器范围内的点数据</param>
        /// <param name="pOutput">转换后的点</param>
        /// <returns>TRUE：转换成功，FALSE：转换失败</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "PointsRotationAndTranslation2D", CallingConvention = CallingConvention.StdCall)]
        public static extern bool PointsRotationAndTranslation2D(IntPtr pHandle, Int32 nSensorIndex, IntPtr pInput, IntPtr pOutput);

        /// <summary>
        /// 反向转换，将点转换回传感器安装的位置
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="pInput">输入的传感器范围内的点数据</param>
        /// <param name="pOutput">转换后的点数据</param>
        /// <returns>TRUE：转换成功，FALSE：转换失败</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "PointsTranslationAndRotation2D", CallingConvention = CallingConvention.StdCall)]
        public static extern bool PointsTranslationAndRotation2D(IntPtr pHandle, Int32 nSensorIndex, IntPtr pInput, IntPtr pOutput);

        /// <summary>
        /// 获取内点的XZ数据
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <returns>内点的XZ数据</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "GetInlierDataXZ", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetInlierDataXZ(IntPtr pHandle);

        /// <summary>
        /// 获取内点的XYZ数据
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <returns>内点的XYZ数据</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "GetInlierDataXYZ", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetInlierDataXYZ(IntPtr pHandle);

        /// <summary>
        /// 获取源始模型的XYZ数据
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <returns>源始模型的XYZ数据</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "GetSourceDataXYZ", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetSourceDataXYZ(IntPtr pHandle);

        /// <summary>
        /// 获取直线拟合的参数，调用SetLineROI之后再调用
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="k">直线的斜率</param>
        /// <param name="b">直线的截距</param>
        [DllImport("SysCalibration.dll", EntryPoint = "GetLineParameter", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetLineParameter(IntPtr pHandle, ref double k, ref double b);

        /// <summary>
        /// 获取拟合后的平面参数，调用SetTestROI之后再调用
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="A">Ax+By+Cz=D</param>
        /// <param name="B">详见A</param>
        /// <param name="C">详见A</param>
        /// <param name="D">详见A</param>
        [DllImport("SysCalibration.dll", EntryPoint = "GetFlatParameter", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetFlatParameter(IntPtr pHandle, Int32 nSensorIndex, ref double A, ref double B, ref double C, ref double D);

        /// <summary>
        /// 获取标定块上圆拟合的参数
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="nIndex">标定块上圆的索引（从小到大）</param>
        /// <param name="x">圆心x坐标</param>
        /// <param name="y">圆心y坐标</param>
        /// <param name="r">圆的半径</param>
        [DllImport("SysCalibration.dll", EntryPoint = "GetCircleParameter", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetCircleParameter(IntPtr pHandle, Int32 nSensorIndex, Int32 nIndex, ref double x, ref double y, ref double r);

        /// <summary>
        /// 获取直线拟合的参数
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="k">直线的斜率</param>
        /// <param name="b">直线的截距</param>
        [DllImport("SysCalibration.dll", EntryPoint = "GetLineParam", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetLineParam(IntPtr pHandle, ref double k, ref double b);

        /** 
        * 用于返回直线拟合的参数，返回结果为字符串，顺序如下：
        * minZ,maxZ,regionLeft,regionTop,regionRight,regionBottom,dataMinZ,dataMaxZ
        * modelCoig,maxModelAngle,minModelAngle,centerAngle,maxCenterAngle,minCenterAngle
        * maxAngle,minAngle,distance,maxDistance,angle1,angle2,surface
        * 字符串中每个字段以\t隔开
        * 
        * @param pHandle 实例句柄
        * @param szParamInfo 输出参数，存储直线拟合参数的字符串
        */
        [DllImport("SysCalibration.dll", EntryPoint = "GetLineParamInfo", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetLineParamInfo(IntPtr pHandle, IntPtr szParamInfo);

        /// <summary>
        /// 获取直线模型数据
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="cos_theta">直线单位法向量x坐标</param>
        /// <param name="sin_theta">直线单位法向量y坐标</param>
        /// <param name="rho">原点到直线的距离</param>
        [DllImport("SysCalibration.dll", EntryPoint = "GetLineModel", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetLineModel(IntPtr pHandle, ref double cos_theta, ref double sin_theta, ref double rho);

        /// <summary>
        /// Z轴和编码器值转换成XYZ坐标
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="Input">输入的Z轴和编码器值</param>
        /// <param name="Output">输出的转换后的XYZ坐标点云</param>
        /// <param name="bUseEncoder">是否使用编码器读数，0：不使用，1：使用</param>
        /// <param name="nCountingMode">编码器计数模式，0：上升沿计数；1：下降沿计数；</param>
        /// <param name="nDownSample">是否下采样，0：不采样，正整数：每nDownsample的倍数的采样</param>
        [DllImport("SysCalibration.dll", EntryPoint = "ConvertZA2XYZ", CallingConvention = CallingConvention.StdCall)]
        public static extern void ConvertZA2XYZ(IntPtr pHandle, IntPtr Input, IntPtr Output, bool bUseEncoder, int nCountingMode, int nDownSample);

        /// <summary>
        /// Z轴和编码器值转换成x，y，z坐标
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="Input">输入的Z轴和编码器值</param>
        /// <param name="x">输出的转换后的X坐标</param>
        /// <param name="y">输出的转换后的Y坐标</param>
        /// <param name="z">输出的转换后的Z坐标</param>
        /// <param name="bUseEncoder">是否使用编码器读数，0：不使用，1：使用</param>
        /// <param name="nCountingMode">编码器计数模式，0：上升沿计数；1：下降沿计数；</param>
        /// <param name="nDownSample">是否下采样，0：不采样，正整数：每nDownsample的倍数的采样</param>
        /// <returns>int</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "CvtZA2XYZ", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 CvtZA2XYZ(IntPtr pHandle, IntPtr Input, IntPtr x, IntPtr y, IntPtr z, bool bUseEncoder, int nCountingMode, int nDownSample);

        /// <summary>
        /// 设置偏移量，比如编码器传感器在滑轨上的初始位置：设置pHandle测量实例的仪器位置偏移量，一般用于多个测量结果的融合；同时通过SetOffsetInfo设置相应的偏移量，之后通过调用CalibratePointCloud在测量实例内部进行修正，得到修正结果；多个测量实例都相应调用，修正实现内部校准；之后将多个测量实例的结果进行融合，使之更符合机台物理空间的结果．
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="stInfo">偏移量信息</param>
        /// <returns>SYSCALIBRATE_S_OK：调用成功，SYSCALIBRATE_E_FAIL：调用失败</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "SetOffsetInfo", CallingConvention = CallingConvention.StdCall)]
        public static extern int SetOffsetInfo(IntPtr pHandle, Int32 nSensorIndex, OFFSET_INFO stInfo);

        /// <summary>
        /// 将二维点云数据(XZ形式存储)进行两种模式的转换(根据vecTrans2D中的位置信息),PS:使用此函数的前提条件是调用接口SetSensorPosition和CalcTransInfo函数设置传感器的偏差以及计算偏差；GetTransInfoPtr获取结果
        /// </summary>
        /// <param name="pHandle">输入当前实例的句柄</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="pInput">获取的点云数据一般从GetLineData函数得到，返回XZ格式的数据</param>
        /// <param name="pOutput">输出转换后的XZ类型的数据</param>
        /// <param name="RemoveNAN">1:PointsRotateAndTrans2D函数执行过程中进行过滤掉非数值(NAN)的点数据；0:不进行过滤</param>
        [DllImport("SysCalibration.dll", EntryPoint = "PointsRotateAndTrans2D", CallingConvention = CallingConvention.StdCall)]
        public static extern int PointsRotateAndTrans2D(IntPtr pHandle, Int32 nSensorIndex, IntPtr pInput, IntPtr pOutput, int RemoveNAN);

        /// <summary>
        /// 将二维点云数据进行平移和旋转（根据结构体vecTrans2D中存储的传感器的偏差信息）
        /// </summary>
        /// <param name="pHandle">输入的实例句柄</param>
        /// <param name="pInput">输入的点云数据，一般有GetLineData函数得到</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        /// <param name="pOutput">输出的点云数据</param>
        /// <param name="nInputSize">输入的点云的数量</param>
        /// <param name="RemoveNAN">1:PointsRotateAndMove2D函数执行过程中进行过滤掉非数值(NAN)的点数据；0:不进行过滤，保留所有点</param>
        [DllImport("SysCalibration.dll", EntryPoint = "PointsRotateAndMove2D", CallingConvention = CallingConvention.StdCall)]
        public static extern int PointsRotateAndMove2D(IntPtr pHandle, Int32 nSensorIndex, IntPtr pInput, IntPtr pOutput, Int32 nInputSize, int RemoveNAN);

        /// <summary>
        /// 将一组2D平面坐标点沿这指定点旋转指定角度
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="pInput">输入的2D平面坐标点集（XZ形式存储）</param>
        /// <param name="pOutput">输出的2D平面点结果</param>
        /// <param name="pt">所指定的旋转点XZ坐标，即原点</param>
        /// <param name="theta">旋转的角度</param>
        [DllImport("SysCalibration.dll", EntryPoint = "PointsRotateAroundPt2D", CallingConvention = CallingConvention.StdCall)]
        public static extern int PointsRotateAroundPt2D(IntPtr pHandle, IntPtr pInput, IntPtr pOutput, LBPointXZ pt, float theta, int IsOpposite);

        /// <summary>
        /// 将一组2D平面点向X方向和Z方向上平移指定距离
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="pInput">输入的XZ二维点集</param>
        /// <param name="pOutput">输出的X方向和Z方向上平移指定距离的XZ点集，一般输出格式为XZAV</param>
        /// <param name="fDeltaX">平移的距离（沿X的正方向），可以为0</param>
        /// <param name="fDeltaZ">平移的距离（沿Z的正方向），可以为0</param>
        [DllImport("SysCalibration.dll", EntryPoint = "PointsMove2D", CallingConvention = CallingConvention.StdCall)]
        public static extern int PointsMove2D(IntPtr pHandle, IntPtr pInput, IntPtr pOutput, float fDeltaX, float fDeltaZ);

        /// <summary>
        /// 将一组XZAV的点数据进行增加，拼接
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        /// <param name="pInput1">输入进行拼接的点数据</param>
        /// <param name="nCount1">对应输入数据的数量</param>
        /// <param name="pInput2">输入进行拼接的点数据</param>
        /// <param name="nCount2">对应输入数据的数量</param>
        /// <param name="pOutput">拼接后的点数据</param>
        /// <param name="nSize">输出的点云数据的大小</param>
        [DllImport("SysCalibration.dll", EntryPoint = "PointsMerge", CallingConvention = CallingConvention.StdCall)]
        public static extern int PointsMerge(IntPtr pHandle, IntPtr pInput1, int nCount1, IntPtr pInput2, int nCount2, IntPtr pOutput, int nSize);

        /// <summary>
        /// 在实例内部计算传感器安装偏差（在adjustScanningAngle中通过调用可以使得到的点数据位于所求测量坐标系内）
        /// </summary>
        /// <param name="pHandle">实例句柄，在使用当前函数前，必须要确保已经调用SetTransInfo函数设置当前实例内部的偏差情况</param>
        /// <param name="nSensorIndex">传感器的索引号，从0开始</param>
        [DllImport("SysCalibration.dll", EntryPoint = "CalibratePointCloud", CallingConvention = CallingConvention.StdCall)]
        public static extern void CalibratePointCloud(IntPtr pHandle, Int32 nSensorIndex);

        /// <summary>
        /// 执行系统抠点后面的点云后处理
        /// </summary>
        /// <param name="pHandle">实例句柄</param>
        [DllImport("SysCalibration.dll", EntryPoint = "SystemCalibration", CallingConvention = CallingConvention.StdCall)]
        public static extern void SystemCalibration(IntPtr pHandle);

        /// <summary>
        /// 寻找直线平面的距离
        /// </summary>
        [DllImport("SysCalibration.dll", EntryPoint = "MeasureDistance", CallingConvention = CallingConvention.StdCall)]
        public static extern float MeasureDistance(IntPtr pHandle);

        /// <summary>
        /// 寻找最远距离
        /// </summary>
        [DllImport("SysCalibration.dll", EntryPoint = "MeasureMaxDistance", CallingConvention = CallingConvention.StdCall)]
        public static extern float MeasureMaxDistance(IntPtr pHandle);

        /// <summary>
        /// 计算凹陷度
        /// </summary>
        [DllImport("SysCalibration.dll", EntryPoint = "ComputeConcavity", CallingConvention = CallingConvention.StdCall)]
        public static extern float ComputeConcavity(IntPtr pHandle, Int32 nSensorIndex);

        /// <summary>
        /// 测量平台的高度
        /// </summary>
        [DllImport("SysCalibration.dll", EntryPoint = "MeasureFlatHigh", CallingConvention = CallingConvention.StdCall)]
        public static extern float MeasureFlatHigh(IntPtr pHandle, Int32 nSensorIndex, LB_ROI stRoi);

        /// <summary>
        /// 测量高度
        /// </summary>
        [DllImport("SysCalibration.dll", EntryPoint = "MeasureTargetHigh", CallingConvention = CallingConvention.StdCall)]
        public static extern float MeasureTargetHigh(IntPtr pHandle, Int32 nSensorIndex);

        /// <summary>
        /// 测量平面的高度
        /// </summary>
        [DllImport("SysCalibration.dll", EntryPoint = "MeasureRoiHigh", CallingConvention = CallingConvention.StdCall)]
        public static extern float MeasureRoiHigh(IntPtr pHandle, Int32 nSensorIndex, Int32 nRoiIndex);

        /// <summary>
        /// 测量线的高度
        /// </summary>
        [DllImport("SysCalibration.dll", EntryPoint = "MeasureLineHigh", CallingConvention = CallingConvention.StdCall)]
        public static extern float MeasureLineHigh(IntPtr pHandle, Int32 nSensorIndex);

        /// <summary>
        /// 测量2D边缘上的最大凹陷
        /// </summary>
        [DllImport("SysCalibration.dll", EntryPoint = "EdgeDetection", CallingConvention = CallingConvention.StdCall)]
        public static extern void EdgeDetection(IntPtr pHandle, Int32 nSensorIndex);

        /// <summary>
        /// 查找直线截距 
        /// </summary>
        /// <param name="theta">传感器移动方向和直线的夹角，锐角</param>
        /// <returns>返回值为移动方向和直线的交叉点Z轴（深度）截距</returns>
        [DllImport("SysCalibration.dll", EntryPoint = "CalcIntercept", CallingConvention = CallingConvention.StdCall)]
        public static extern float CalcIntercept(IntPtr pHandle, Int32 nSensorIndex, ref float theta);

        /// <summary>
        /// 获取深度图
        /// </summary>
        [DllImport("SysCalibration.dll", EntryPoint = "GetDepthMap", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetDepthMap(IntPtr pHandle, Int32 nSensorIndex, Int32 nOption);

        /// <summary>
        /// 获取二值图
        /// </summary>
        [DllImport("SysCalibration.dll", EntryPoint = "GetBinaryMap", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetBinaryMap(IntPtr pHandle, Int32 nSensorIndex, Int32 nOption);

        /// <summary>
        /// 获取伪色彩图
        /// </summary>
        [DllImport("SysCalibration.dll", EntryPoint = "GetResultMap", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetResultMap(IntPtr pHandle, Int32 nSensorIndex, Int32 nOption);


    }
}
