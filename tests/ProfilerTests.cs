using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using QuabeTix.PHM6000;
using Xunit;

public unsafe class ProfilerTests : IDisposable
{
    readonly IntPtr cam = PHM6000Profiler.CreateCameraEntry();
    readonly List<string> calls = new();
    // Delegates handed to the device stay referenced here for the whole test.
    readonly List<Delegate> keep = new();

    public void Dispose() => PHM6000Profiler.DestroyCameraEntry(cam);

    /// <summary>
    /// Returns its argument, so a delegate can be kept inline where it is passed.
    /// </summary>
    T Keep<T>(T d) where T : Delegate { keep.Add(d); return d; }

    /// <summary>
    /// Scanning needs a connection first: without one, StartAcquisition returns -1.
    /// </summary>
    void Scan(int direction, int lines, double speed)
    {
        Assert.Equal(0, PHM6000Profiler.ConnectToCamera(cam, Util.Z("127.0.0.1"), 5020));
        Assert.Equal(0, PHM6000Profiler.StartAcquisition(cam, direction, lines, speed));
    }

    /// <summary>
    /// Copies n floats from native memory. n must not exceed what the pointer covers.
    /// </summary>
    float[] Floats(IntPtr p, int n) { var f = new float[n]; Marshal.Copy(p, f, 0, n); return f; }

    [Fact] // P1
    public void FindsTheCamera()
    {
        // Discovery finds the single camera, which is then addressed as index 0.
        Assert.Equal(1, PHM6000Profiler.DiscoverCameras(cam));
        IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf<LBCameraInfo>());
        Assert.Equal(0, PHM6000Profiler.GetCameraInfo(cam, 0, p));
        var info = Marshal.PtrToStructure<LBCameraInfo>(p);
        Marshal.FreeHGlobal(p);
        byte[] type = new byte[260], sn = new byte[260], addr = new byte[16];
        int port = 0;
        Assert.Equal(0, PHM6000Profiler.GetCameraInformation(cam, 0, type, sn));
        Assert.Equal(0, PHM6000Profiler.GetCameraAddress(cam, 0, addr, ref port));
        // The structure from GetCameraInfo and the separate getters must agree field by field.
        Assert.Equal((info.szModuleType, info.szSerialNumber, info.szIpAddress, info.nPort), (Util.Str(type), Util.Str(sn), Util.Str(addr), port));
        Assert.Equal(("127.0.0.1", 5020), (info.szIpAddress, info.nPort));
        // The StringBuilder overload returns the address as text. A capacity of 16 fits a dotted
        // IPv4 address.
        var text = new System.Text.StringBuilder(16);
        port = 0;
        Assert.Equal(0, PHM6000Profiler.GetCameraAddress(cam, 0, text, ref port));
        Assert.Equal(("127.0.0.1", 5020), (text.ToString(), port));
    }

    [Fact] // P2
    public void ConnectsByBytesAndByPointer()
    {
        Assert.Equal(0, PHM6000Profiler.ConnectToCamera(cam, Util.Z("127.0.0.1"), 5020));
        Assert.Equal(0, PHM6000Profiler.DisconnectFromCamera(cam, "127.0.0.1"));
        // A second disconnect fails because the camera is no longer connected.
        Assert.Equal(-1, PHM6000Profiler.DisconnectFromCamera(cam, "127.0.0.1"));
        // The pointer overload takes an ANSI string in unmanaged memory, freed once the call has
        // returned.
        IntPtr a = Marshal.StringToHGlobalAnsi("127.0.0.1");
        Assert.Equal(0, PHM6000Profiler.ConnectToCamera(cam, a, 5020));
        Marshal.FreeHGlobal(a);
        Assert.Equal(0, PHM6000Profiler.DisconnectFromCamera(cam, "127.0.0.1"));
    }

    [Fact] // P3
    public void ScanRunsMotorsAndCallbacks()
    {
        PHM6000Profiler.SetAcquisitionMode(cam, 1, 0);
        var inst = new IntPtr(42);
        PHM6000Profiler.SetMotorCallbackFunction(cam, Keep<StartMotorCallback>((d, n, v) => calls.Add($"start {d} {n} {v}")), Keep<StopMotorCallback>(() => calls.Add("stop")));
        // buf + 8 × 32 is point 32 of the first line, whose z is 5. Instance 42 comes back
        // unchanged as i.
        PHM6000Profiler.SetAcquisitionCallbackZA(cam, Keep<AcquisitionCallbackZA>((i, buf, n) => calls.Add($"za {i} {n} {Marshal.PtrToStructure<LBPointZA>(buf + 8 * 32).z}")), inst);
        PHM6000Profiler.RegisterAcquisitionCompletedCallback(cam, Keep<AcquisitionCompletedCallback>((i, o) => calls.Add($"done {i} {o}")), inst);
        Scan(0, 5, 0.5);
        // The expected order is motor start with the scan's direction, lines and speed, then motor
        // stop, then one points call with 5 × 64 = 320, then completed with option 1.
        Assert.Equal(new[] { "start 0 5 0.5", "stop", "za 42 320 5", "done 42 1" }, calls);
        calls.Clear();
        IntPtr fp = Marshal.GetFunctionPointerForDelegate(Keep<AcquisitionCallbackZA>((i, buf, n) => calls.Add($"ptr {i} {n}")));
        // The pointer overload replaces only the points callback and its instance, so completed
        // still reports 42.
        PHM6000Profiler.SetAcquisitionCallbackZA(cam, fp, new IntPtr(7));
        Assert.Equal(0, PHM6000Profiler.StartAcquisition(cam, 1, 2, 1.0));
        // Stopping after a finished scan still returns 0.
        Assert.Equal(0, PHM6000Profiler.StopAcquisition(cam));
        Assert.Equal(new[] { "start 1 2 1", "stop", "ptr 7 128", "done 42 1" }, calls);
    }

    [Fact] // P4
    public void ScanDrivesTheViewersThroughTheTables()
    {
        // Fakes record each call. The bound fake writes the z slots, index 2, of the min and max
        // arrays through pointers.
        var vtk = new VTK3D_FUNC
        {
            ClearPCLPoints = Keep<ClearPCLPoints_t>(h => { calls.Add($"clear {h}"); return 0; }),
            AddZAPoints = Keep<AddZAPoints_t>((h, p, n, sx, sy, d) => { calls.Add($"addZA {h} {n} {sx * 63} {sy}"); return 0; }),
            GetPointCloudBound = Keep<GetPointCloudBound_t>((IntPtr h, ref double min, ref double max) =>
            {
                fixed (double* a = &min, b = &max) { a[2] = -1; b[2] = 5; }
                calls.Add($"bound {h}"); return 0;
            }),
            SetLookUpTableRange = Keep<SetLookUpTableRange_t>((h, a, b) => calls.Add($"range {h} {a} {b}")),
            UpdatePCLPointColors = Keep<UpdatePCLPointColors_t>((h, s) => { calls.Add($"colors {h} {s}"); return 0; }),
            ShowLookUpTable = Keep<ShowLookUpTable_t>((h, x, y, w, ht) => calls.Add($"lut {h}")),
            ShowCubeAxes = Keep<ShowCubeAxes_t>((h, i) => calls.Add($"axes {h}")),
            RenderPCLWindow = Keep<RenderPCLWindow_t>((h, w, ht) => calls.Add($"render {h}")),
        };
        var pilot = new PILOT2D_FUNC
        {
            SetImageSize = Keep<SetImageSize_t>((h, w, ht) => calls.Add($"size {h} {w} {ht}")),
            ClearAllPoints = Keep<ClearAllPoints_t>(h => calls.Add($"clear {h}")),
            RefreshPilot2D = Keep<RefreshPilot2D_t>(h => calls.Add($"refresh {h}")),
            AddIntensityData = Keep<AddIntensityData_t>((h, p, n) => { calls.Add($"intensity {h} {n} {Marshal.ReadByte(p, 8 * 32 + 7)}"); return 0; }),
            AddDepthData = Keep<AddDepthData_t>((h, p, n, a, b) => { calls.Add($"depth {h} {n} {a} {b}"); return 0; }),
            AddBarycentreDataZA = Keep<AddBarycentreDataZA_t>((h, p, n, a, b, s) => { calls.Add($"barycentre {h} {n} {a} {b}"); return 0; }),
        };
        // In the expected log, handles 1 to 4 identify the intensity, depth, barycentre and 3D
        // targets.
        PHM6000Profiler.SetShowHandles(cam, new IntPtr(1), new IntPtr(2), new IntPtr(3), new IntPtr(4));
        PHM6000Profiler.SetVTK3dFunc(cam, vtk);
        PHM6000Profiler.SetPilot2dFunc(cam, pilot);
        PHM6000Profiler.SetTransformParameter(cam, 90, 1, 2, 0, 1);
        Scan(0, 2, 0.25);
        // The 3D view comes first: one addZA per line with 64 points, an x pitch of 20 / 63
        // (logged multiplied by 63 as 20) and a y pitch of 0.25, then a colour range from the
        // fake's z bounds -1 and 5. Intensity and depth then each get size 64 × 2, clear, 128
        // points and refresh. 200 is the byte at offset 7 of point 32.
        Assert.Equal(new[] { "clear 4", "addZA 4 64 20 0.25", "addZA 4 64 20 0.25", "bound 4", "range 4 -1 5", "colors 4 z", "lut 4", "axes 4", "render 4",
            "size 1 64 2", "clear 1", "intensity 1 128 200", "refresh 1", "size 2 64 2", "clear 2", "depth 2 128 0 5", "refresh 2", "barycentre 3 64 0 10" }, calls);
    }

    [Fact] // P5
    public void ScanDataReadsBack()
    {
        Scan(1, 6, 0.5);
        int w = 0, h = 0;
        IntPtr intensity = PHM6000Profiler.GetIntensityData(cam, ref w, ref h);
        // The intensity image is 64 points wide by 6 lines. Row 5 holds 100 at column 0 and 200 at
        // column 32.
        Assert.Equal((64, 6, 100, 200), (w, h, (int)Marshal.ReadByte(intensity, 64 * 5), (int)Marshal.ReadByte(intensity, 64 * 5 + 32)));
        float min, max;
        // Min and max come back through pointers to the locals. z spans 0 to 5, and row 1 holds 0
        // at column 20 and 5 at column 21.
        float[] depth = Floats(PHM6000Profiler.GetDepthData(cam, ref w, ref h, (IntPtr)(&min), (IntPtr)(&max)), w * h);
        Assert.Equal((0f, 5f, 5f, 0f), (min, max, depth[64 + 21], depth[64 + 20]));
        w = h = 10;
        // A 10 × 10 request at column 60, row 4 is clipped to the 4 × 2 that fits in 64 × 6, and w
        // and h are updated to match.
        float[] rect = Floats(PHM6000Profiler.GetDepthDataInRectangle(cam, 60, 4, ref w, ref h), 8);
        Assert.Equal((4, 2), (w, h));
        Assert.All(rect, z => Assert.Equal(0f, z));
        // The circle at (32, 2) with radius 1 comes back as its 3 × 3 bounding box, with NaN in
        // the corners that lie outside the circle.
        float[] circle = Floats(PHM6000Profiler.GetDepthDataInCircle(cam, ref w, ref h, 32, 2, 1), 9);
        Assert.Equal((3, 3), (w, h));
        Assert.Equal(new[] { float.NaN, 5, float.NaN, 5, 5, 5, float.NaN, 5, float.NaN }, circle);
        // The annulus at (32, 2) gives a 5 × 5 box with NaN at the centre, inside the hole, and 5
        // one column to its left.
        float[] ring = Floats(PHM6000Profiler.GetDepthDataInAnnulus(cam, ref w, ref h, 32, 2, 2, 0.5f), 25);
        Assert.Equal((5, 5, float.NaN, 5f), (w, h, ring[12], ring[11]));
        fixed (int* tri = new[] { 0, 0, 4, 0, 0, 4 })
        {
            // The triangle (0, 0), (4, 0), (0, 4) gives a 5 × 5 box. Index 5, at (0, 1), lies
            // inside with z 0. Index 24, the corner (4, 4), lies outside and is NaN.
            float[] poly = Floats(PHM6000Profiler.GetDepthDataInPolygon(cam, ref w, ref h, (IntPtr)tri, 3), 25);
            Assert.Equal((5, 5, 0f, float.NaN), (w, h, poly[5], poly[4 * 5 + 4]));
        }
        fixed (float* d = new[] { 3f, -1f, 2f, 0f })
        {
            // All 2 × 2 values are sorted as one sequence.
            PHM6000Profiler.InsertionSort(cam, (IntPtr)d, 2, 2);
            Assert.Equal(new[] { -1f, 0f, 2f, 3f }, Floats((IntPtr)d, 4));
        }
        Assert.Equal(0, PHM6000Profiler.GetEncoderValueRange(cam, 0, 5, out uint first, out uint last));
        Assert.Equal((5u, 0u), (first, last));
        LBLineDataZA line = PHM6000Profiler.ConvertToLBLineDataZA(PHM6000Profiler.GetLineDataByIndex(cam, 2u));
        Assert.Equal((2u, 3u, 64u, 20f / 63, 0.5f), (line.info.nLineIndex, line.info.nCoderValue, line.info.nPointCount, line.info.fPitchX, line.info.fPitchY));
        Assert.Equal((0f, 100, 5f, 200), (line.data[20].z, line.data[20].alpha, line.data[21].z, line.data[21].alpha));
        Assert.Equal(0u, PHM6000Profiler.ConvertToLBLineDataZA(PHM6000Profiler.GetLineDataByEncoder(cam, 5)).info.nLineIndex);
        Assert.Equal(IntPtr.Zero, PHM6000Profiler.GetLineDataByIndex(cam, 6u));
        Assert.Equal(IntPtr.Zero, PHM6000Profiler.GetLineDataByIndex(cam, (1UL << 32) + 2));
        Assert.Equal(0, PHM6000Profiler.GetRawImage(cam, out IntPtr raw, out w, out h));
        // The raw image is 64 × 256. Byte 0 and the middle of row 128 are 255, and column 32 of
        // row 0 is 0.
        Assert.Equal((64, 256, 255, 255, 0), (w, h, (int)Marshal.ReadByte(raw, 0), (int)Marshal.ReadByte(raw, 128 * 64 + 32), (int)Marshal.ReadByte(raw, 32)));
    }

    [Fact] // P6
    public void ScanFilesRoundTrip()
    {
        Scan(1, 3, 2.0);
        string file = Util.TempFile("scan.dat");
        Assert.Equal(0, PHM6000Profiler.SaveDataToFile(cam, Util.Z(file)));
        IntPtr other = PHM6000Profiler.CreateCameraEntry();
        // The file is loaded into a fresh entry that never scanned, so matching sizes and depths
        // show that the file carries the whole scan.
        Assert.Equal(0, PHM6000Profiler.LoadDataFromFile(other, Util.Z(file)));
        int w = 0, h = 0, w2 = 0, h2 = 0;
        float[] a = Floats(PHM6000Profiler.GetDepthData(cam, ref w, ref h), 64 * 3), b = Floats(PHM6000Profiler.GetDepthData(other, ref w2, ref h2), w2 * h2);
        PHM6000Profiler.GetEncoderValueRange(other, 0, 2, out uint first, out uint last);
        LBLineDataZA line = PHM6000Profiler.ConvertToLBLineDataZA(PHM6000Profiler.GetLineDataByIndex(other, 1u));
        PHM6000Profiler.DestroyCameraEntry(other);
        Assert.Equal((w, h), (w2, h2));
        Assert.Equal(a, b);
        // Three lines in direction 1 give encoders 2 down to 0, and the scan speed 2.0 comes back
        // as the y pitch.
        Assert.Equal((2u, 0u, 2f), (first, last, line.info.fPitchY));
        Assert.Equal(-1, PHM6000Profiler.LoadDataFromFile(cam, Util.Z(file + ".missing")));
    }

    [Fact] // P7
    public void ParametersSetResetSaveAndLoad()
    {
        var names = new List<string>();
        // Each name is read by index into a 64-byte buffer. Its position in the list is the index
        // the get and set calls take.
        for (int i = 0; i < PHM6000Profiler.GetParameterNameCount(cam); i++)
        {
            var b = new byte[64];
            PHM6000Profiler.GetParameterName(cam, i, b);
            names.Add(Util.Str(b));
        }
        int width = names.IndexOf("width"), other = names.FindIndex(n => n != "width" && n != "height" && n != "xAxisCenter");
        int iv = -1, ev = -1; double fv = 0;
        // iv and ev start at -1 so the test can see which outputs were written. width is a float
        // parameter with default 20, and the other two stay -1.
        Assert.Equal(0, PHM6000Profiler.GetProfilerParameter(cam, width, ref iv, ref fv, ref ev));
        Assert.Equal((20.0, -1, -1), (fv, iv, ev));
        Assert.Equal(0, PHM6000Profiler.SetProfilerParameter(cam, width, 0, 32.5, 0));
        Assert.Equal(0, PHM6000Profiler.SetProfilerParameter(cam, other, 7, 0, 7));
        // IntPtr.Zero skips the float output. Math.Max picks whichever of the integer and
        // enumeration outputs holds the 7.
        Assert.Equal(0, PHM6000Profiler.GetProfilerParameter(cam, other, ref iv, IntPtr.Zero, ref ev));
        Assert.Equal(7, Math.Max(iv, ev));
        string file = Util.TempFile("params.json");
        Assert.Equal(0, PHM6000Profiler.SaveParameters(cam, Util.Z(file)));
        // After the reset width is back to 20, and loading the saved file brings 32.5 back.
        Assert.Equal(0, PHM6000Profiler.ResetAllParametersToDefault(cam));
        PHM6000Profiler.GetProfilerParameter(cam, width, ref iv, ref fv, ref ev);
        Assert.Equal(20.0, fv);
        Assert.Equal(0, PHM6000Profiler.LoadParameters(cam, Util.Z(file)));
        PHM6000Profiler.GetProfilerParameter(cam, width, ref iv, ref fv, ref ev);
        Assert.Equal(32.5, fv);
        // Saving to the device returns -1 until the camera is connected.
        Assert.Equal(-1, PHM6000Profiler.SaveAllParametersToDevice(cam));
        PHM6000Profiler.ConnectToCamera(cam, Util.Z("127.0.0.1"), 5020);
        Assert.Equal(0, PHM6000Profiler.SaveAllParametersToDevice(cam));
    }

    [Fact] // P8
    public void ParameterGroupsHoldTheirOwnValues()
    {
        var name = new byte[64];
        int iv = 0, ev = 0; double fv = 0;
        Assert.Equal(0, PHM6000Profiler.AddParameterGroup(cam, Util.Z("Fine")));
        // A new entry starts with the group Default only, so adding Fine makes two groups and puts
        // it at index 1.
        Assert.Equal(2, PHM6000Profiler.GetParameterGroupCount(cam));
        PHM6000Profiler.GetParameterGroupName(cam, 1, name);
        Assert.Equal("Fine", Util.Str(name));
        Assert.Equal(0, PHM6000Profiler.SelectParameterGroup(cam, Util.Z("Fine")));
        PHM6000Profiler.SetProfilerParameter(cam, 4, 0, 3.0, 0);
        // Renaming acts on the current group, so Fine becomes Coarse and keeps its 3.0 for
        // parameter 4.
        Assert.Equal(0, PHM6000Profiler.RenameParameterGroup(cam, Util.Z("Coarse")));
        PHM6000Profiler.GetCurrentParameterGroup(cam, name);
        Assert.Equal("Coarse", Util.Str(name));
        PHM6000Profiler.SelectParameterGroup(cam, Util.Z("Default"));
        PHM6000Profiler.GetProfilerParameter(cam, 4, ref iv, ref fv, ref ev);
        // Default kept its own 10.0: each group holds separate values.
        Assert.Equal(10.0, fv);
        // Default can be deleted while it is not current. The current group stays Coarse, and the
        // count drops to 1.
        Assert.Equal(0, PHM6000Profiler.DeleteParameterGroup(cam, Util.Z("Default")));
        PHM6000Profiler.GetCurrentParameterGroup(cam, name);
        PHM6000Profiler.GetProfilerParameter(cam, 4, ref iv, ref fv, ref ev);
        Assert.Equal(("Coarse", 3.0, 1), (Util.Str(name), fv, PHM6000Profiler.GetParameterGroupCount(cam)));
    }

    [Fact] // P9
    public void DeviceReportsConnectionsGpioAndAcquisition()
    {
        PHM6000Profiler.RegisterShowDebugInfoCallback(cam, Keep<ShowDebugInfoCallback>((m, n) => calls.Add(m.Substring(0, n))));
        Scan(0, 1, 1);
        Assert.Equal(0, PHM6000Profiler.SetOutputGPIO(cam, GPIOLine.Line23, 1));
        PHM6000Profiler.StopAcquisition(cam);
        PHM6000Profiler.DisconnectFromCamera(cam, "127.0.0.1");
        // Debug messages arrive in call order, including the connect inside Scan.
        Assert.Equal(new[] { "connected to 127.0.0.1", "acquisition started", "GPIO line 2 set to 1", "acquisition stopped", "disconnected from 127.0.0.1" }, calls);
        // Once the camera is disconnected, setting a GPIO line fails.
        Assert.Equal(-1, PHM6000Profiler.SetOutputGPIO(cam, GPIOLine.Line21, 1));
    }

    [Fact]
    public void BadIndexesAddressesAndStatesFail()
    {
        byte[] addr = new byte[16], name = new byte[64];
        int port = 0, iv = 0, ev = 0; double fv = 0;
        // Index 1 is past the single camera.
        Assert.Equal(-1, PHM6000Profiler.GetCameraAddress(cam, 1, addr, ref port));
        Assert.Equal(-1, PHM6000Profiler.GetCameraInfo(cam, 1, IntPtr.Zero));
        // Starting and stopping fail before any connection.
        Assert.Equal(-1, PHM6000Profiler.StartAcquisition(cam, 0, 3, 1));
        Assert.Equal(-1, PHM6000Profiler.StopAcquisition(cam));
        Assert.Equal(-1, PHM6000Profiler.ConnectToCamera(cam, Util.Z("127.0.0.2"), 5020));
        Assert.Equal(-1, PHM6000Profiler.ConnectToCamera(cam, Util.Z("127.0.0.1"), 5021));
        Assert.Equal(-1, PHM6000Profiler.GetProfilerParameter(cam, 99, ref iv, ref fv, ref ev));
        Assert.Equal(-1, PHM6000Profiler.SetProfilerParameter(cam, -1, 0, 0, 0));
        Assert.Equal(-1, PHM6000Profiler.GetParameterName(cam, 99, name));
        Assert.Equal(-1, PHM6000Profiler.SelectParameterGroup(cam, Util.Z("none")));
        Assert.Equal(-1, PHM6000Profiler.DeleteParameterGroup(cam, Util.Z("none")));
        // Default cannot be deleted while it is the only and current group, and it cannot be added
        // a second time.
        Assert.Equal(-1, PHM6000Profiler.DeleteParameterGroup(cam, Util.Z("Default")));
        Assert.Equal(-1, PHM6000Profiler.AddParameterGroup(cam, Util.Z("Default")));
        PHM6000Profiler.ConnectToCamera(cam, Util.Z("127.0.0.1"), 5020);
        // GPIO value 8 fails even while connected.
        Assert.Equal(-1, PHM6000Profiler.SetOutputGPIO(cam, (GPIOLine)8, 1));
    }
}
