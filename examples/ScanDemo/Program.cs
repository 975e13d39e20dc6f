/*
 * Runs one scan from start to finish: it finds and connects to the first camera, attaches a 3D
 * viewer and two 2D viewers, scans, prints what came back, then passes the saved scan to the
 * calibration library to fit a plane. The camera entry receives the viewer handles and two tables
 * of viewer functions, so during the scan it draws into the viewers itself. The static delegate
 * fields keep every callback reachable while the device holds it. Cleanup destroys the calibration
 * instance first, then the camera, then the viewers the camera was drawing into.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using QuabeTix;
using QuabeTix.PHM6000;

/// <summary>
/// Scans with the profiler, shows the scan in a 3D and two 2D viewers, and fits the scan's flat
/// base with the calibration library. Usage: ScanDemo [lines] (default 20).
/// </summary>
static class Program
{
    // The device keeps these function pointers: the delegates must live as long as it does.
    static VTK3D_FUNC vtk;
    static PILOT2D_FUNC pilot;
    static AcquisitionCallbackZA onPoints;
    static AcquisitionCompletedCallback onCompleted;
    static StartMotorCallback onStartMotor;
    static StopMotorCallback onStopMotor;
    static ShowDebugInfoCallback onDebug;

    /// <summary>
    /// Reads a zero-terminated ASCII string from a buffer the device filled. The buffer must
    /// contain a zero byte: otherwise IndexOf returns -1 and GetString throws.
    /// </summary>
    static string Text(byte[] b) => Encoding.ASCII.GetString(b, 0, Array.IndexOf(b, (byte)0));

    static void Main(string[] args)
    {
        // The optional first argument is the number of lines to scan. A non-numeric argument makes
        // int.Parse throw before any device is touched.
        int lines = args.Length > 0 ? int.Parse(args[0]) : 20;

        IntPtr cam = PHM6000Profiler.CreateCameraEntry();
        // The count is only printed. The calls below address camera index 0 whatever it is.
        Console.WriteLine($"cameras found: {PHM6000Profiler.DiscoverCameras(cam)}");
        // The 16-byte address buffer fits a dotted IPv4 address plus its terminating zero.
        byte[] type = new byte[260], serial = new byte[260], address = new byte[16];
        int port = 0;
        PHM6000Profiler.GetCameraInformation(cam, 0, type, serial);
        PHM6000Profiler.GetCameraAddress(cam, 0, address, ref port);
        Console.WriteLine($"camera: {Text(type)}, serial {Text(serial)}, at {Text(address)}:{port}");
        // The device passes a length with the message, so only that many characters are printed.
        onDebug = (message, length) => Console.WriteLine($"  device: {message.Substring(0, length)}");
        // This is registered before connecting, so the device's own connect message already
        // reaches the console.
        PHM6000Profiler.RegisterShowDebugInfoCallback(cam, onDebug);
        // Any nonzero return means failure. The tests' device returns -1 for an unknown address or
        // port.
        if (PHM6000Profiler.ConnectToCamera(cam, address, port) != 0)
            throw new InvalidOperationException("cannot connect to the camera");

        IntPtr view3d = PclEntry.CreatePCLWindow(IntPtr.Zero);
        IntPtr intensityView = Pilot2D.CreatePilot2DEntry(IntPtr.Zero);
        IntPtr depthView = Pilot2D.CreatePilot2DEntry(IntPtr.Zero);
        // The slots are the intensity, depth, barycentre and 3D targets, as the handles in the
        // profiler tests show. No barycentre view is given here.
        PHM6000Profiler.SetShowHandles(cam, intensityView, depthView, IntPtr.Zero, view3d);
        // During a scan the device calls these in this order: clear, one AddZAPoints per line,
        // read the bounds, set the colour range from the z bounds, recolour, show the colour table
        // and the axes, then render.
        vtk = new VTK3D_FUNC
        {
            ClearPCLPoints = PclEntry.ClearPCLPoints,
            AddZAPoints = PclEntry.AddZAPoints,
            RenderPCLWindow = PclEntry.RenderPCLWindow,
            UpdatePCLPointColors = PclEntry.UpdatePCLPointColors,
            ShowCubeAxes = PclEntry.ShowCubeAxes,
            ShowLookUpTable = PclEntry.ShowLookUpTable,
            GetPointCloudBound = PclEntry.GetPointCloudBound,
            SetLookUpTableRange = PclEntry.SetLookUpTableRange,
        };
        // For each 2D view the device sets the image size to points per line by lines, clears,
        // adds the intensity or depth data, then refreshes. Barycentre points go to the third
        // handle.
        pilot = new PILOT2D_FUNC
        {
            SetImageSize = Pilot2D.SetImageSize,
            ClearAllPoints = Pilot2D.ClearAllPoints,
            RefreshPilot2D = Pilot2D.RefreshPilot2D,
            AddIntensityData = Pilot2D.AddIntensityData,
            AddDepthData = Pilot2D.AddDepthData,
            AddBarycentreDataZA = Pilot2D.AddBarycentreDataZA,
        };
        // Only the function pointers in these tables reach the device, which is why vtk and pilot
        // are static fields rather than locals.
        PHM6000Profiler.SetVTK3dFunc(cam, vtk);
        PHM6000Profiler.SetPilot2dFunc(cam, pilot);

        int pointsReceived = 0;
        // The callback receives the point total for the scan, not a per-line count: in the tests,
        // five lines of 64 points arrive as one call with 320.
        onPoints = (instance, buffer, points) => pointsReceived = points;
        onCompleted = (instance, option) => Console.WriteLine($"  scan completed (option {option})");
        onStartMotor = (direction, steps, speed) => Console.WriteLine($"  motor start: direction {direction}, {steps} steps at {speed}");
        onStopMotor = () => Console.WriteLine("  motor stop");
        PHM6000Profiler.SetAcquisitionCallbackZA(cam, onPoints, IntPtr.Zero);
        PHM6000Profiler.RegisterAcquisitionCompletedCallback(cam, onCompleted, IntPtr.Zero);
        PHM6000Profiler.SetMotorCallbackFunction(cam, onStartMotor, onStopMotor);
        PHM6000Profiler.SetAcquisitionMode(cam, 1, 0);
        // The arguments are direction, line count and speed. The start-motor callback receives
        // them unchanged, and the speed becomes each line's y pitch. In the tests, all callbacks
        // fire before this call returns.
        PHM6000Profiler.StartAcquisition(cam, 0, lines, 0.1);
        PHM6000Profiler.StopAcquisition(cam);

        Console.WriteLine($"points received: {pointsReceived}");
        double[] min = new double[3], max = new double[3];
        // Each bound argument is the first element of a three-element array. The callee writes the
        // x, y and z values through that reference, as the fake in the profiler tests does at
        // index 2.
        PclEntry.GetPointCloudBound(view3d, ref min[0], ref max[0]);
        Console.WriteLine($"3D bounds: ({string.Join(", ", min)}) to ({string.Join(", ", max)})");
        int width = 0, height = 0;
        Pilot2D.GetImageSize(intensityView, ref width, ref height);
        Console.WriteLine($"intensity view: {width} x {height}");
        // GetLineDataByIndex returns zero past the last line. The conversion copies the 32-byte
        // header and the 8-byte points into managed arrays, so for a 64-point line Length / 2 is
        // point 32.
        LBLineDataZA first = PHM6000Profiler.ConvertToLBLineDataZA(PHM6000Profiler.GetLineDataByIndex(cam, 0u));
        Console.WriteLine($"line 0: encoder {first.info.nCoderValue}, {first.info.nPointCount} points, pitch {first.info.fPitchX} x {first.info.fPitchY}, " +
                          $"z {first.data[0].z} at the edge, {first.data[first.data.Length / 2].z} in the middle");

        // The process id keeps concurrent runs from writing the same temporary file.
        string file = Path.Combine(Path.GetTempPath(), $"scandemo-{Environment.ProcessId}.dat");
        // The path goes in as the bytes of a C string, so a zero is appended before encoding.
        PHM6000Profiler.SaveDataToFile(cam, Encoding.UTF8.GetBytes(file + "\0"));
        byte[] scan = File.ReadAllBytes(file);
        File.Delete(file);
        // AddLineDataArray takes a pointer, so the file bytes are copied into unmanaged memory
        // first.
        IntPtr block = Marshal.AllocHGlobal(scan.Length);
        Marshal.Copy(scan, 0, block, scan.Length);
        IntPtr cal = SysCalibration.CreateSysCalibrationEntry();
        SysCalibration.AddLineDataArray(cal, 0, block, false, 0);
        var cloud = Marshal.PtrToStructure<LBPointCloudDataXYZ>(SysCalibration.GetCloudDataXYZ(cal, 0, 0));
        Console.WriteLine($"calibration cloud: {cloud.nPointCount} points");
        // This runs before AlignmentFlatSurface, the same order the calibration tests use. Its
        // returned pointer is not used.
        SysCalibration.GetFlatDataXYZ(cal, 0, 0, 1.0f);
        double a = 0, b = 0, c = 0, d = 0;
        bool fitted = SysCalibration.AlignmentFlatSurface(cal, 0, 0);
        // The plane has the form a x + b y + c z = d. For points on z = 0.2 x - 0.1 y + 3 the
        // tests expect 0.2, -0.1, -1 and -3. With only two points the fit returns false.
        SysCalibration.GetFlatParameter(cal, 0, ref a, ref b, ref c, ref d);
        Console.WriteLine($"flat base fitted: {fitted}, plane {a}x + {b}y + {c}z = {d}");

        // This call takes no handle, because the calibration library holds a single instance.
        SysCalibration.DestroySysCalibrationEntry();
        Marshal.FreeHGlobal(block);
        // Disconnecting takes the address as a string, not the byte buffer used to connect.
        PHM6000Profiler.DisconnectFromCamera(cam, Text(address));
        // The camera entry holds the viewer handles and function tables, so it is destroyed before
        // the viewers it draws into.
        PHM6000Profiler.DestroyCameraEntry(cam);
        Pilot2D.DestroyPilot2DEntry(depthView);
        Pilot2D.DestroyPilot2DEntry(intensityView);
        PclEntry.DestroyPCLWindow(view3d);
    }
}
