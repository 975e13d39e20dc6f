using System;
using System.Runtime.InteropServices;

namespace QuabeTix
{
    /// <summary>
    /// PHM6000事件
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void PCLPointPickCallback(double x, double y, double z);
}

namespace QuabeTix.PHM6000
{
    /// <summary>
    /// 点云数据采集完成回调函数,nOption：采集模式选择，如0采集点模式，1采集全部模式
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void AcquisitionCompletedCallback(IntPtr pInstance, Int32 nOption);

    /// <summary>
    /// 扫描完成回调函数，IP连接模式下需网口连接获取数据
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void AcquisitionCallbackZA(IntPtr pInstance, IntPtr buffer, Int32 points);

    /// <summary>
    /// 连接的传感器的SN返回回调函数
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void AcquisitionConnectCompletedCallback(string strSN);
}
