/*
 * Exercises the native point-cloud viewer through PclEntry, and once through PHM6000Profiler, by
 * adding points in each layout and checking the bounding box the viewer reports. Each test
 * instance creates its own window in a field initializer and destroys it in Dispose, so each test
 * starts with its own cloud.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using QuabeTix;
using QuabeTix.PHM6000;
using Xunit;

public unsafe class ViewerTests : IDisposable
{
    readonly IntPtr w = PclEntry.CreatePCLWindow(IntPtr.Zero);

    public void Dispose() => PclEntry.DestroyPCLWindow(w);

    double[] Bound() => Bound(w);

    /// <summary>
    /// The native call writes three doubles from each ref start, so both arrays hold three. The
    /// result is min x, y, z, then max x, y, z.
    /// </summary>
    static double[] Bound(IntPtr window)
    {
        var min = new double[3]; var max = new double[3];
        Assert.Equal(0, PclEntry.GetPointCloudBound(window, ref min[0], ref max[0]));
        return new[] { min[0], min[1], min[2], max[0], max[1], max[2] };
    }

    [Fact] // V1
    public void WindowShowsResizesAndRendersItsPoints()
    {
        Assert.NotEqual(IntPtr.Zero, w);
        PclEntry.ShowPCLWindow(w);
        Assert.Equal(0, PclEntry.ResizePCLWindow(w, 640, 480));
        // fixed pins the array so the pointer stays valid for the native call. One point at index
        // 0 gives a zero-size box at z 4.
        fixed (float* z = new[] { 4f }) PclEntry.AddZPoints(w, (IntPtr)z, 1);
        PclEntry.RenderPCLWindow(w, 640, 480);
        PclEntry.HidePCLWindow(w);
        Assert.Equal(new double[] { 0, 0, 4, 0, 0, 4 }, Bound());
    }

    [Fact] // V2
    public void EachKindOfAddMovesTheBounds()
    {
        fixed (float* z = new[] { 1f, 2f, 3f }) PclEntry.AddZPoints(w, (IntPtr)z, 3);
        // Z-only points take their index as x, so three points span x 0 to 2.
        Assert.Equal(new double[] { 0, 0, 1, 2, 0, 3 }, Bound());
        fixed (float* xz = new[] { -5f, 0f, 1f, 7f }) PclEntry.AddXZPoints(w, (IntPtr)xz, 2);
        // The XZ pairs (-5,0) and (1,7) widen x and z, while max x stays 2 from the earlier
        // points.
        Assert.Equal(new double[] { -5, 0, 0, 2, 1, 7 }, Bound());
        IntPtr za = Util.ZA(new[] { 9f, 9f, 9f, 9f, 8f });
        Assert.Equal(0, PclEntry.AddZAPoints(w, za, 5, 2.5f, 10f, 2));
        Marshal.FreeHGlobal(za);
        // x reaches 10 as point 4 × 2.5, and z peaks at 9.
        Assert.Equal(new double[] { -5, 0, 0, 10, 20, 9 }, Bound()); // row 2 × 10; kept points 0, 2, 4
        fixed (float* xyz = new[] { 1f, 30f, -1f }) PclEntry.AddXYZPoints(w, (IntPtr)xyz, 1);
        var bgra = new LBPointXYZBGRA { x = 11, y = 1, z = 1, r = 255 };
        PclEntry.AddXYZBGRAPoints(w, (IntPtr)(&bgra), 1);
        // The XYZ point brings y 30 and z -1, and the BGRA point brings x 11.
        Assert.Equal(new double[] { -5, 0, -1, 11, 30, 9 }, Bound());
        Assert.Equal(0, PclEntry.UpdatePCLPointColors(w));
        fixed (double* lo = new double[] { -1, -2, -3 }) fixed (double* hi = new double[] { 1, 2, 3 })
            PclEntry.SetPointCloudBound(w, (IntPtr)lo, (IntPtr)hi);
        Assert.Equal(new double[] { -1, -2, -3, 1, 2, 3 }, Bound());
        // An explicit bound replaces the computed one. Clearing and then adding one point shows
        // the box is rebuilt from the new points alone.
        Assert.Equal(0, PclEntry.ClearPCLPoints(w));
        fixed (float* z = new[] { 6f }) PclEntry.AddZPoints(w, (IntPtr)z, 1);
        Assert.Equal(new double[] { 0, 0, 6, 0, 0, 6 }, Bound());
    }

    [Fact] // V3
    public void PointsSurviveAFileRoundTrip()
    {
        fixed (float* xyz = new[] { 1.5f, 2f, 3f, -4f, 5f, 6.25f }) PclEntry.AddXYZPoints(w, (IntPtr)xyz, 2);
        string file = Util.TempFile("cloud.txt");
        Assert.Equal(0, PclEntry.SavePointsToFile(w, Util.Z(file)));
        IntPtr other = PclEntry.CreatePCLWindow(IntPtr.Zero);
        // A second window shows the values came from the file. Its bound is read before that
        // window is destroyed.
        Assert.Equal(0, PclEntry.LoadPointsFromFile(other, Util.Z(file)));
        double[] bound = Bound(other);
        PclEntry.DestroyPCLWindow(other);
        Assert.Equal(new double[] { -4, 2, 3, 1.5, 5, 6.25 }, bound);
    }

    [Fact] // V4
    public void WidgetsReportTheirNames()
    {
        var got = new StringBuilder();
        // The callback gets a pointer and a byte count, and each reported name is followed by '|'.
        ShowParameterCallback cb = (p, n) => got.Append(Marshal.PtrToStringAnsi(p, n)).Append('|');
        PclEntry.RegisterShowParameter(w, cb);
        PclEntry.ShowCubeAxes(w); PclEntry.HideCubeAxes(w); PclEntry.ShowAxes(w); PclEntry.HideAxes(w);
        PclEntry.ShowLookUpTable(w); PclEntry.SetLookUpTableRange(w, 0, 1); PclEntry.HideLookUpTable(w);
        PclEntry.InsertBox(w); PclEntry.InsertSphere(w); PclEntry.InsertRule(w); PclEntry.InsertPlane(w);
        PclEntry.InsertText(w, "height 2.5");
        PclEntry.DeleteWidget(w);
        // Keeps the delegate reachable until every native call that may invoke it has returned.
        GC.KeepAlive(cb);
        // Only the four inserted widgets and the text report a name. The axes, look-up table and
        // delete calls add nothing.
        Assert.Equal("Box|Sphere|Rule|Plane|height 2.5|", got.ToString());
    }

    [Fact] // V5
    public void PostMessageNeedsAWindow()
    {
        Assert.False(PclEntry.PostMessage(IntPtr.Zero, 0x10, 1, 2));
        // A made-up nonzero handle is enough to get true.
        Assert.True(PclEntry.PostMessage(new IntPtr(0x1234), 0x10, 1, 2));
    }

    [Fact] // P10
    public void ProfilerDrivesTheViewerDirectly()
    {
        IntPtr za = Util.ZA(new[] { 2f, 4f, 3f });
        Assert.Equal(0, PHM6000Profiler.ClearPCLPoints(w));
        Assert.Equal(0, PHM6000Profiler.AddZAPoints(w, za, 3, 0.5f, 1f, 0));
        Assert.Equal(0, PHM6000Profiler.AddZAPoints(w, za, 3, 0.5f, 1f, 0));
        Marshal.FreeHGlobal(za);
        var min = new double[3]; var max = new double[3];
        Assert.Equal(0, PHM6000Profiler.GetPointCloudBound(w, ref min[0], ref max[0]));
        // The z range just read sets the look-up table range before colouring by z.
        PHM6000Profiler.SetLookUpTableRange(w, min[2], max[2]);
        Assert.Equal(0, PHM6000Profiler.UpdatePCLPointColors(w, "z"));
        PHM6000Profiler.ShowLookUpTable(w, 0.9, 0, 0.08, 0.35);
        PHM6000Profiler.ShowCubeAxes(w, 1);
        PHM6000Profiler.RenderPCLWindow(w, 100, 100);
        // Two adds of the same three points give y 0 and 1, and x ends at point 2 × 0.5.
        Assert.Equal(new double[] { 0, 0, 2, 1, 1, 4 }, new[] { min[0], min[1], min[2], max[0], max[1], max[2] });
    }

    [Fact]
    public void EmptyCloudsAndMissingFilesFail()
    {
        var min = new double[3]; var max = new double[3];
        // An empty window has no bound and returns -1, and so does loading from a directory that
        // does not exist.
        Assert.Equal(-1, PclEntry.GetPointCloudBound(w, ref min[0], ref max[0]));
        Assert.Equal(-1, PclEntry.LoadPointsFromFile(w, Util.Z(Path.Combine(Path.GetTempPath(), "no-such-dir", "none.txt"))));
    }
}
