/*
 * Exercises the calibration library through its single instance. Helpers write the native input
 * layouts by hand and read results back. Each test loads data, runs one stage and checks numbers
 * that can be traced from that data: line and plane fits, alignments, point transforms,
 * measurements, colour maps and degenerate input. Floating-point results are compared through Tol
 * to within 1e-4.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using QuabeTix.PHM6000;
using Xunit;

// The calibration library has one instance: these tests share it, so they stay in this one class,
// which xunit runs one test at a time.
public unsafe class SysCalibrationTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own handle h to the shared library instance.
    /// </summary>
    readonly IntPtr h = SysCalibration.CreateSysCalibrationEntry();

    /// <summary>
    /// Destroying takes no handle: it ends the single instance that this test used.
    /// </summary>
    public void Dispose() => SysCalibration.DestroySysCalibrationEntry();

    /// <summary>A scan block: LB3dFileHeadInfo, then one ZA line block a row of z (line index = coder = row).</summary>
    static IntPtr Block(float pitchX, float pitchY, params float[][] rows)
    {
        // Each line block is a 32-byte header plus 8 bytes per point. Rows {1} and {2, 3} give 40
        // + 48 = 88 bytes, and the 16-byte file header is allocated on top.
        int size = rows.Sum(r => 32 + 8 * r.Length);
        IntPtr p = Marshal.AllocHGlobal(16 + size);
        // nDataSize counts only the line blocks, not the file header.
        Marshal.StructureToPtr(new LB3dFileHeadInfo { nDataSize = (uint)size, nLineCount = (uint)rows.Length }, p, false);
        for (int i = 0, at = 16; i < rows.Length; at += 32 + 8 * rows[i].Length, i++)
            Util.Line((uint)i, (uint)i, pitchX, pitchY, rows[i], p + at);
        return p;
    }

    static IntPtr XZ(params float[] xz)
    {
        // The marshalled structure carries 4096 points, so the managed array is created at that
        // length even for short lines.
        var line = new LBLineDataXZ { nPointCount = (uint)(xz.Length / 2), data = new LBPointXZ[4096] };
        for (int i = 0; i < xz.Length / 2; i++) line.data[i] = new LBPointXZ { x = xz[2 * i], z = xz[2 * i + 1] };
        IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf<LBLineDataXZ>());
        Marshal.StructureToPtr(line, p, false);
        return p;
    }

    static float[] ReadXZ(IntPtr p)
    {
        var line = Marshal.PtrToStructure<LBLineDataXZ>(p);
        // Only the first nPointCount entries are valid. The rest of the 4096 are ignored.
        return line.data.Take((int)line.nPointCount).SelectMany(q => new[] { q.x, q.z }).ToArray();
    }

    static float[] ReadXYZ(IntPtr cloud)
    {
        var c = Marshal.PtrToStructure<LBPointCloudDataXYZ>(cloud);
        // points refers to nPointCount triples, read as 3 × n floats.
        var f = new float[3 * c.nPointCount];
        Marshal.Copy(c.points, f, 0, f.Length);
        return f;
    }

    static LB_ROI Roi(float l, float t, float r, float b) => new LB_ROI { left = l, top = t, right = r, bottom = b };

    void Cloud(params float[][] rows) => SysCalibration.AddLineDataArray(h, 0, Block(1, 1, rows), false, 0);

    [Fact] // C1
    public void SensorSettingsRoundTripAndTransInfoIsCalculated()
    {
        SysCalibration.SetSysSensors(h, 2);
        var info = new SENSOR_INFO { XMinFOV = -10, xMaxFOV = 10, stdDistance = 50, zStart = 2 };
        SysCalibration.SetSensorInfo(h, 1, info);
        var area = new ACTIVE_AREA_INFO { xOrigin = 1, xFOV = 20, xStart = -3 };
        SysCalibration.SetActiveAreaInfo(h, 1, area);
        var trans = new TRANS_INFO { x = 1, yAngle = 2 };
        SysCalibration.SetTransInfo(h, 0, trans);
        SENSOR_INFO info2 = default; ACTIVE_AREA_INFO area2 = default; TRANS_INFO trans2 = default;
        SysCalibration.GetSensorInfo(h, 1, ref info2);
        SysCalibration.GetActiveAreaInfo(h, 1, ref area2);
        SysCalibration.GetTransInfo(h, 0, ref trans2);
        Assert.Equal((info, area, trans), (info2, area2, trans2));
        var pos = new SENSOR_POSITION { IsOpposite = 1, fStdDistance = 50, x = 3, y = 4, z = 5, xAngle = 6, yAngle = 7, zAngle = 8 };
        SysCalibration.SetSensorPosition(h, 1, pos);
        SENSOR_POSITION pos2; TRANS_INFO calc;
        SysCalibration.GetSensorPosition(h, 1, (IntPtr)(&pos2));
        // CalcTransInfo derives each sensor's TRANS_INFO from its position. Here x, y, z and the
        // three angles carry over unchanged.
        SysCalibration.CalcTransInfo(h, 2);
        SysCalibration.GetTransInfoPtr(h, 1, (IntPtr)(&calc));
        Assert.Equal(pos, pos2);
        Assert.Equal(new TRANS_INFO { x = 3, y = 4, z = 5, xAngle = 6, yAngle = 7, zAngle = 8 }, calc);
        SysCalibration.SetRate(h, 1, 0.5f, 0.25f);
        // SetOffsetInfo returns 0 on success.
        Assert.Equal(0, SysCalibration.SetOffsetInfo(h, 1, new OFFSET_INFO { x = 1 }));
    }

    [Fact] // C2
    public void BoardTargetAndRoisShapeTheLine()
    {
        var board = new PARAM_BOARD();
        board.Initialize();
        Assert.Equal((73.76f, 218f, 20f, 98f, 60f, 213f), (board.Height, board.Width, board.HoleDiameter, board.HoleDistance, board.LocationHoleX2, board.LocationHoleY2));
        SysCalibration.SetBoardParameter(h, board);
        SysCalibration.SetTargetParameter(h, new TARGET_INFO { fWidth = 10, nPartitionX = 2 });
        SysCalibration.SetHoleROI(h, 0, 0, Roi(0, 0, 1, 1), true);
        SysCalibration.SetFlatROI(h, 0, Roi(0, 0, 1, 1), true);
        SysCalibration.SetTestROI(h, 0, Roi(0, 0, 1, 1), true);
        SysCalibration.RemovePointsRatio(h, 0, 2);
        // Eight z values go in at an x pitch of 0.5. The line read back keeps points 2 to 5, from
        // (1, 2) to (2.5, 9), so two points are dropped at each end.
        SysCalibration.AddLineData(h, 0, Util.Line(0, 0, 0.5f, 1, new[] { 9f, 1f, 2f, 3f, 4f, 9f, 9f, 9f }));
        Assert.Equal(new[] { 1f, 2f, 1.5f, 3f, 2f, 4f, 2.5f, 9f }, ReadXZ(SysCalibration.GetLineData(h, 0)));
        // The ROI x 1 to 2 holds (1, 2), (1.5, 3) and (2, 4), which lie on z = 2x, so k = 2 and b
        // = 0.
        SysCalibration.SetLineROI(h, 0, Roi(1, 0, 2, 5), true);
        double k = 0, b = 0;
        SysCalibration.GetLineParameter(h, ref k, ref b);
        Assert.Equal((2.0, 0.0), (k, b), new Tol());
        LB_ROI box;
        SysCalibration.GetLineROI(h, 0, (IntPtr)(&box));
        // The returned box spans the whole stored line, x 1 to 2.5 with top 9 and bottom 2, not
        // the ROI just set.
        Assert.Equal(Roi(1, 9, 2.5f, 2), box);
    }

    [Fact] // C3
    public void ZADataBecomesXZAndXYZ()
    {
        // SetLineDataArray replaces the data: only the last block, z 4 and 5 at pitch 2, is left,
        // as x 0 and 2.
        SysCalibration.SetLineDataArray(h, 0, Block(2, 1, new[] { 1f }, new[] { 2f, 3f }));
        SysCalibration.SetLineDataArray(h, 0, Block(2, 1, new[] { 4f, 5f }));
        Assert.Equal(new[] { 0f, 4f, 2f, 5f }, ReadXZ(SysCalibration.GetLineData(h, 0)));
        SysCalibration.SetRate(h, 0, 1, 0.5f);
        SysCalibration.AddLineDataArray(h, 0, Block(1, 3, new[] { 1f, 2f, 3f }), false, 0);
        // AddLineDataArray appends, so the cloud holds 1 + 2 = 3 lines.
        SysCalibration.AddLineDataArray(h, 0, Block(1, 3, new[] { 4f, 5f, 6f }, new[] { 7f, 8f, 9f }), true, 1);
        Assert.Equal(3u, Marshal.PtrToStructure<LB3dFileHeadInfo>(SysCalibration.GetCloudData(h, 0)).nLineCount);
        // Each 3-point line contributes only its points at x 0 and 2 here.
        Assert.Equal(new[] { 0f, 0, 1, 2, 0, 3, 0, 0, 4, 2, 0, 6, 0, -0.5f, 7, 2, -0.5f, 9 }, ReadXYZ(SysCalibration.GetCloudDataXYZ(h, 0, 2)));
        Assert.Equal(ReadXYZ(SysCalibration.GetCloudDataXYZ(h, 0, 2)), ReadXYZ(SysCalibration.GetSourceDataXYZ(h)));
        SysCalibration.SetTestROI(h, 0, Roi(0.5f, 0, 2, 0), true);
        Assert.Equal(new[] { 1f, 0, 2, 2, 0, 3, 1, 0, 5 }, ReadXYZ(SysCalibration.GetFlatDataXYZ(h, 0, 0, 5)));

        IntPtr line = Util.Line(4, 10, 1.5f, 2, new[] { 1f, 2f, 3f });
        IntPtr xyz = Marshal.AllocHGlobal(Marshal.SizeOf<LBLineDataXYZ>());
        SysCalibration.ConvertZA2XYZ(h, line, xyz, false, 0, 0);
        var conv = Marshal.PtrToStructure<LBLineDataXYZ>(xyz);
        // With false, the third point gets x = 2 × pitch 1.5 = 3 and y = line index 4 × pitch 2 =
        // 8.
        Assert.Equal((3u, 3f, 8f, 3f), (conv.nPointCount, conv.data[2].x, conv.data[2].y, conv.data[2].z));
        float[] x = new float[3], y = new float[3], z = new float[3];
        fixed (float* px = x, py = y, pz = z)
            Assert.Equal(3, SysCalibration.CvtZA2XYZ(h, line, (IntPtr)px, (IntPtr)py, (IntPtr)pz, true, 0, 0));
        // With true, y comes out as 5, matching encoder 10 × the 0.5 rate set above. x is still
        // index × 1.5.
        Assert.Equal((new[] { 0f, 1.5f, 3f }, 5f, 2f), (x, y[1], z[1]), new Tol());

        SysCalibration.ClearData(h, 0);
        // After ClearData the cloud pointer is zero and the line is empty.
        Assert.Equal(IntPtr.Zero, SysCalibration.GetCloudData(h, 0));
        Assert.Equal(0u, Marshal.PtrToStructure<LBLineDataXZ>(SysCalibration.GetLineData(h, 0)).nPointCount);
    }

    [Fact] // C4
    public void FitsAndAlignmentsFollowTheData()
    {
        SysCalibration.AddLineData(h, 0, Util.Line(0, 0, 1, 1, new[] { 1f, 1.5f, 2f, 2.5f, 40f }));
        // The ROI x 0 to 3 leaves out the point at x 4, z 40. The other four fit z = 0.5 x + 1 and
        // are the inliers.
        SysCalibration.SetLineROI(h, 0, Roi(0, 0, 3, 10), true);
        double k = 0, b = 0, c = 0, s = 0, rho = 0;
        SysCalibration.GetLineParam(h, ref k, ref b);
        Assert.Equal((0.5, 1.0), (k, b), new Tol());
        Assert.Equal(4u, Marshal.PtrToStructure<LBLineDataXZ>(SysCalibration.GetInlierDataXZ(h)).nPointCount);
        SysCalibration.GetLineModel(h, ref c, ref s, ref rho);
        // The normal form divides by √(1 + k²) = √1.25. So cos = -k / √1.25, and sin and rho are
        // both 1 / √1.25.
        Assert.Equal((-0.5 / Math.Sqrt(1.25), 1 / Math.Sqrt(1.25), 1 / Math.Sqrt(1.25)), (c, s, rho), new Tol());
        float theta = 0;
        Assert.Equal(1f, SysCalibration.CalcIntercept(h, 0, ref theta), 4);
        // The angle is atan 0.5 in degrees, about 26.565, and the intercept is b = 1.
        Assert.Equal(26.565f, theta, 2);
        IntPtr text = Marshal.AllocHGlobal(1024);
        SysCalibration.GetLineParamInfo(h, text);
        string[] fields = Marshal.PtrToStringAnsi(text).Split('\t');
        // The report has 21 tab-separated fields, with the angle in field 11.
        Assert.Equal((21, "1", "2.5", "26.5651"), (fields.Length, fields[0], fields[1], fields[11]));

        // z = 0.2 x - 0.1 y + 3 on a 4 × 3 grid
        Cloud(Enumerable.Range(0, 3).Select(r => Enumerable.Range(0, 4).Select(i => 0.2f * i - 0.1f * r + 3).ToArray()).ToArray());
        SysCalibration.GetFlatDataXYZ(h, 0, 0, 100);
        Assert.True(SysCalibration.AlignmentFlatSurface(h, 0, 0));
        Assert.True(SysCalibration.AlignmentMovingFlat(h, 0));
        double A = 0, B = 0, C = 0, D = 0;
        SysCalibration.GetFlatParameter(h, 0, ref A, ref B, ref C, ref D);
        // For z = 0.2 x - 0.1 y + 3, the plane a x + b y + c z = d comes out as 0.2, -0.1, -1, -3,
        // and all 12 grid points are inliers.
        Assert.Equal((0.2, -0.1, -1.0, -3.0), (A, B, C, D), new Tol());
        Assert.Equal(12, Marshal.PtrToStructure<LBPointCloudDataXYZ>(SysCalibration.GetInlierDataXYZ(h)).nPointCount);
        Assert.Equal(12, Marshal.PtrToStructure<LBPointCloudDataXYZ>(SysCalibration.GetSourceDataXYZ(h)).nPointCount);

        double x = 0, y = 0, r2 = 0;
        Assert.True(SysCalibration.AlignmentBar(h, 0, 0, new PARAM_BAR { HoleCount = 3, HoleDiameter = 4, HoleDistance = 10 }));
        SysCalibration.GetCircleParameter(h, 0, 2, ref x, ref y, ref r2);
        // The radius 2 is half the hole diameter of 4.
        Assert.Equal((11.5, 1.0, 2.0), (x, y, r2), new Tol());
        var corners = new[] { new PARAM_CORNER { x = 0, z = 0 }, new PARAM_CORNER { x = 6, z = 0 }, new PARAM_CORNER { x = 0, z = 6 }, new PARAM_CORNER { x = 6, z = 6 } };
        fixed (PARAM_CORNER* pc = corners)
            Assert.True(SysCalibration.AlignmentPolygon(h, 0, 0, new PARAM_POLYGON { nCorners = 4, pCornerInfo = pc }));
        SysCalibration.GetCircleParameter(h, 0, 0, ref x, ref y, ref r2);
        // The circle through the square's corners has centre (3, 3) and radius √(3² + 3²) = √18.
        Assert.Equal((3.0, 3.0, Math.Sqrt(18)), (x, y, r2), new Tol());

        SysCalibration.SetTransInfo(h, 0, new TRANS_INFO { x = 10, z = 1 });
        SysCalibration.SetOffsetInfo(h, 0, new OFFSET_INFO { y = 5, z = 1 });
        SysCalibration.CalibratePointCloud(h, 0);
        SysCalibration.SystemCalibration(h);
        // The first grid point (0, 0, 3) is moved by the transform x 10, z 1 and the offset y 5, z
        // 1, which gives (10, 5, 5).
        Assert.Equal(new[] { 10f, 5f, 5f }, ReadXYZ(SysCalibration.GetCloudDataXYZ(h, 0, 0)).Take(3));
    }

    [Fact] // C5
    public void PointTransformsRotateAndMove()
    {
        SysCalibration.SetTransInfo(h, 0, new TRANS_INFO { x = 1, y = 5, z = 2, yAngle = 90 });
        IntPtr input = XZ(1, 0, 0, 1), output = XZ(), back = XZ();
        Assert.True(SysCalibration.PointsRotationAndTranslation2D(h, 0, input, output));
        // With yAngle 90, (x, z) turns into (-z, x) and then moves by x 1, z 2. So (1, 0) becomes
        // (1, 3) and (0, 1) becomes (0, 2). The y of 5 plays no part in 2D.
        Assert.Equal(new[] { 1f, 3f, 0f, 2f }, ReadXZ(output), new Tol());
        Assert.True(SysCalibration.PointsTranslationAndRotation2D(h, 0, output, back));
        // The reverse call undoes both steps.
        Assert.Equal(new[] { 1f, 0f, 0f, 1f }, ReadXZ(back), new Tol());
        Assert.Equal(2, SysCalibration.PointsRotateAndTrans2D(h, 0, input, output, 0));
        Assert.Equal(new[] { 1f, 3f, 0f, 2f }, ReadXZ(output), new Tol());
        var pts = new[] { new LBPointXZ { x = 0, z = 1 } };
        var moved = new LBPointXZ[1];
        fixed (LBPointXZ* pi = pts, po = moved)
            Assert.Equal(1, SysCalibration.PointsRotateAndMove2D(h, 0, (IntPtr)pi, (IntPtr)po, 1, 0));
        // The same rotation and move takes (0, 1) to (0, 2).
        Assert.Equal((0f, 2f), (moved[0].x, moved[0].z), new Tol());
        IntPtr two = XZ(2, 1);
        var pt = new LBPointXZ { x = 1, z = 1 };
        Assert.Equal(1, SysCalibration.PointsRotateAroundPt2D(h, two, output, pt, 90, 0));
        // Rotating (2, 1) around (1, 1) by 90 turns the offset (1, 0) into (0, 1), giving (1, 2).
        // The last argument 1 turns the other way and gives (1, 0).
        Assert.Equal(new[] { 1f, 2f }, ReadXZ(output), new Tol());
        SysCalibration.PointsRotateAroundPt2D(h, two, output, pt, 90, 1);
        Assert.Equal(new[] { 1f, 0f }, ReadXZ(output), new Tol());
        Assert.Equal(1, SysCalibration.PointsMove2D(h, two, output, 0.5f, -1));
        // The move adds 0.5 to x and -1 to z, so (2, 1) becomes (2.5, 0).
        Assert.Equal(new[] { 2.5f, 0f }, ReadXZ(output));
        var merged = new LBPointXZ[3];
        fixed (LBPointXZ* a = new[] { new LBPointXZ { x = 1 } }, b = new[] { new LBPointXZ { x = 2 }, new LBPointXZ { x = 3 } }, m = merged)
            Assert.Equal(3, SysCalibration.PointsMerge(h, (IntPtr)a, 1, (IntPtr)b, 2, (IntPtr)m, 3));
        // The merge keeps the first array's points ahead of the second's.
        Assert.Equal(new[] { 1f, 2f, 3f }, merged.Select(q => q.x));
        var line = new LBLineDataXYZ { nPointCount = 4, data = new LBPointXYZ[4096] };
        line.data[0] = new LBPointXYZ { x = 1, y = 4 };
        line.data[1] = new LBPointXYZ { x = 0.5f, y = 2, z = 4 };
        line.data[2] = new LBPointXYZ { x = 1.5f };
        line.data[3] = new LBPointXYZ { x = 0.2f };
        var xyz = new LBLineDataXYZ { data = new LBPointXYZ[4096] };
        Assert.True(SysCalibration.PointsRotationAndTranslation(h, 0, line, ref xyz));
        // In 3D the same rotation and move take (1, 4, 0) to (0 + 1, 4 + 5, 1 + 2) = (1, 9, 3),
        // because y now takes the y translation.
        Assert.Equal((4u, 1f, 9f, 3f), (xyz.nPointCount, xyz.data[0].x, xyz.data[0].y, xyz.data[0].z), new Tol());
        SysCalibration.SetRate(h, 0, 1, 0);
        line.data[0].x = 0.9f;
        var cal = new LBCalibrationData { LineData = xyz };
        Assert.True(SysCalibration.PointsResampling(h, new LBCalibrationData { LineData = line }, ref cal));
        Assert.Equal((3, 3u, 0.7f, 3f, 2f, 0.2f), (cal.nCount, cal.LineData.nPointCount, cal.LineData.data[0].x,
            cal.LineData.data[0].y, cal.LineData.data[0].z, cal.LineData.data[2].x), new Tol());
    }

    [Fact] // C6
    public void MeasuresComeFromTheStoredData()
    {
        SysCalibration.AddLineData(h, 0, Util.Line(0, 0, 1, 1, new[] { 0f, 0f, 2f, 0f, 0f }));
        // 2 is the highest z minus the lowest.
        Assert.Equal(2f, SysCalibration.MeasureDistance(h));
        Assert.Equal(1.6f, SysCalibration.MeasureMaxDistance(h), 4); // line z = 0.4, the bump 1.6 above it
        SysCalibration.SetLineROI(h, 0, Roi(1, 0, 2, 0), true);
        // Over the ROI x 1 to 2, the z values 0 and 2 average to 1.
        Assert.Equal(1f, SysCalibration.MeasureLineHigh(h, 0));
        Cloud(new[] { 1f, 1f, 1f }, new[] { 1f, 0.25f, 1f }, new[] { 1f, 1f, 1f });
        SysCalibration.GetFlatDataXYZ(h, 0, 0, 10);
        Assert.Equal(2f / 3, SysCalibration.ComputeConcavity(h, 0), 4); // plane z = 8.25 / 9
        // In the ROI x 0.5 to 1.5 only the x = 1 column counts, and its z values 1, 0.25 and 1
        // average to 0.75.
        Assert.Equal(0.75f, SysCalibration.MeasureFlatHigh(h, 0, Roi(0.5f, 0, 1.5f, 0)), 4);
        SysCalibration.SetTestROI(h, 0, Roi(2, 0, 3, 0), true);
        // The x = 2 column is all 1.
        Assert.Equal(1f, SysCalibration.MeasureTargetHigh(h, 0));
        SysCalibration.SetHoleROI(h, 0, 1, Roi(0.5f, 0, 1.5f, 0), true);
        // Hole ROI 1 covers the same x = 1 column, so it also gives 0.75.
        Assert.Equal(0.75f, SysCalibration.MeasureRoiHigh(h, 0, 1), 4);
        SysCalibration.EdgeDetection(h, 0);
    }

    [Fact] // C7
    public void MapsShowTheCloudByLines()
    {
        Cloud(new[] { 0f, 1f, 4f }, new[] { 2f, 3f, 3f });
        LBColorMap depth = Marshal.PtrToStructure<LBColorMap>(SysCalibration.GetDepthMap(h, 0, 0));
        LBColorMap binary = Marshal.PtrToStructure<LBColorMap>(SysCalibration.GetBinaryMap(h, 0, 0));
        LBColorMap result = Marshal.PtrToStructure<LBColorMap>(SysCalibration.GetResultMap(h, 0, 0));
        Assert.Equal((2, 3), (depth.nHeight, depth.nWidth));
        // Depth maps z 0 to 4 onto 0 to 255 in green: 1 gives 64, 2 gives 128 and 3 gives 191.
        Assert.Equal(new byte[] { 0, 64, 255, 128, 191, 191 }, Enumerable.Range(0, 6).Select(i => depth.pMap[i].g));
        // Here z 3 and 4 map to 255 in red, and z up to 2 maps to 0.
        Assert.Equal(new byte[] { 0, 0, 255, 0, 255, 255 }, Enumerable.Range(0, 6).Select(i => binary.pMap[i].r));
        // The lowest point shows blue and the highest red.
        Assert.Equal((255, 0, 0, 255), (result.pMap[0].b, result.pMap[0].r, result.pMap[2].b, result.pMap[2].r));
    }

    [Fact]
    public void TooFewPointsOverfullMergesAndNaNPointsAreHandled()
    {
        SysCalibration.AddLineData(h, 0, Util.Line(0, 0, 1, 1, new[] { 1f }));
        double k = 0, b = 0;
        SysCalibration.GetLineParameter(h, ref k, ref b);
        // One point cannot fix a line, so both parameters are NaN.
        Assert.True(double.IsNaN(k) && double.IsNaN(b));
        Cloud(new[] { 1f, 2f });
        SysCalibration.GetFlatDataXYZ(h, 0, 0, 10);
        // Two points cannot fix a plane, and two corners cannot form a polygon.
        Assert.False(SysCalibration.AlignmentFlatSurface(h, 0, 0));
        Assert.False(SysCalibration.AlignmentPolygon(h, 0, 0, new PARAM_POLYGON { nCorners = 2 }));
        var pts = new LBPointXZ[2];
        fixed (LBPointXZ* p = pts)
            Assert.Equal(-1, SysCalibration.PointsMerge(h, (IntPtr)p, 2, (IntPtr)p, 1, (IntPtr)p, 2));
        IntPtr output = XZ();
        // The NaN point is dropped, so one point comes out.
        Assert.Equal(1, SysCalibration.PointsRotateAndTrans2D(h, 0, XZ(1, float.NaN, 2, 3), output, 1));
        Assert.Equal(new[] { 2f, 3f }, ReadXZ(output));
        var xyz = new LBLineDataXYZ { nPointCount = 7, data = new LBPointXYZ[4096] };
        // Sensor index 8 fails and leaves the output's count at 7.
        Assert.False(SysCalibration.PointsRotationAndTranslation(h, 8, new LBLineDataXYZ { data = new LBPointXYZ[4096] }, ref xyz));
        Assert.Equal(7u, xyz.nPointCount);
    }

    /// <summary>Compares numbers, tuples of numbers and number lists to 1e-4.</summary>
    class Tol : System.Collections.Generic.IEqualityComparer<object>
    {
        /// <summary>
        /// Tuples compare item by item and sequences element by element through this same comparer,
        /// so nested values work too. Anything else is converted to double and must differ by less
        /// than 1e-4.
        /// </summary>
        public new bool Equals(object a, object b) => a switch
        {
            System.Runtime.CompilerServices.ITuple t => Enumerable.Range(0, t.Length).All(i => Equals(t[i], ((System.Runtime.CompilerServices.ITuple)b)[i])),
            System.Collections.IEnumerable e => e.Cast<object>().SequenceEqual(((System.Collections.IEnumerable)b).Cast<object>(), this),
            _ => Math.Abs(Convert.ToDouble(a) - Convert.ToDouble(b)) < 1e-4,
        };
        /// <summary>
        /// A constant hash sends every pair to Equals.
        /// </summary>
        public int GetHashCode(object o) => 0;
    }
}
