/*
 * Holds the shared numeric limits and code values for the PHM6000 code, a board-geometry struct
 * whose defaults come only from an explicit Initialize call, and a profile region-of-interest
 * struct whose properties carry reflection metadata.
 */
using System;
using System.ComponentModel;


namespace QuabeTix.PHM6000
{
    /// <summary>
    /// Every member is a const, so the values are compiled into the code that uses them, and
    /// changing one means rebuilding that code.
    /// </summary>
    public class Constants
    {
        public const Int32 SYS_SENSORS_MAX = 8;

        /// <summary>
        /// Multiplied with MAX_LINES_PER_CLOUD, 4096 × 50000 gives 204,800,000 points as the
        /// largest count these two limits allow together.
        /// </summary>
        public const int MAX_POINTS_PER_LINE = 4096;
        public const int MAX_LINES_PER_CLOUD = 50000;

        public const int TYPE_STATIONARY = 0;
        public const int TYPE_MOVING = 1;

        /// <summary>
        /// Target codes run without gaps from 0 to 5, unlike the degree-of-freedom codes below,
        /// which start at 1.
        /// </summary>
        public const int TARGET_FLAT_SURFACE = 0;
        public const int TARGET_BAR = 1;
        public const int TARGET_POLYGON = 2;
        public const int TARGET_DISK = 3;
        public const int TARGET_PYRAMID = 4;
        public const int TARGET_DUAL_PYRAMIDS = 5;

        // Degrees of freedom
        public const int DOF_XZ_YA = 1;
        public const int DOF_XYZ_YA = 2;
        public const int DOF_XYZ_YZA = 3;
    }

    public struct PARAM_BOARD
    {
        public float Height ;             // 高度
        public float Width ;              // 长度

        public float HoleDiameter;          // 孔直径
        public float HoleDistance;          // 孔距离


        public float LocationHoleX1 ;       // 第一个孔的X坐标
        public float LocationHoleY1 ;       // 第一个孔的Y坐标


        public float LocationHoleX2;
        public float LocationHoleY2;
        /// <summary>
        /// A new PARAM_BOARD has every field at zero. Only this call fills in the default geometry,
        /// so callers must invoke it before reading any field.
        /// </summary>
        public void Initialize()
        {
            Height = 73.76f;
            Width = 218.0f; ;

            HoleDiameter = 20.0f;

            HoleDistance =  98.0f             ;


            LocationHoleX1 = 60.0f ;
            LocationHoleY1 = 73.0f;


            LocationHoleX2 = 60f;
            LocationHoleY2 = 213f;
        }
    }

    public struct LBProfileROI
    {
        // 添加DisplayName属性 会导致deal的反射的到结构体成员的名字是DisplayName的值；Category是分类 Description是参数备注
        // DisplayName与属性名字相同，为了反射快速设置roi和设置参数
        [DisplayName("xAxisCenter")]
        [Category("LBProfileROI")]
        [Description("兴趣区X向中心位置 (单位：mm)")]
        public double xAxisCenter { get; set; }
        [DisplayName("width")]
        [Category("LBProfileROI")]
        [Description("兴趣区X向宽度 (单位：mm)")]
        public double width { get; set; }
        [DisplayName("height")]
        [Category("LBProfileROI")]
        [Description("兴趣区Z向高度 (单位：mm)")]
        public double height { get; set; }
    }
}
