/*
 * Exercises one 2D viewer, created with no parent window and destroyed in Dispose. xunit builds a
 * new class instance for each test, so each test gets a fresh viewer. The image is 8-bit and
 * row-major, one byte per pixel. Image and Set read and replace it through buffers pinned with
 * fixed for the native call. The tests check how the add calls fill pixels, barycentre overlays,
 * file round trips, draw-tool callbacks and transforms.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using QuabeTix.PHM6000;
using Xunit;

public unsafe class Pilot2DTests : IDisposable
{
    readonly IntPtr v = Pilot2D.CreatePilot2DEntry(IntPtr.Zero);

    public void Dispose() => Pilot2D.DestroyPilot2DEntry(v);

    /// <summary>
    /// The size is read first so the buffer is exactly w × h bytes.
    /// </summary>
    byte[] Image()
    {
        int w = 0, h = 0;
        Pilot2D.GetImageSize(v, ref w, ref h);
        var img = new byte[w * h];
        fixed (byte* p = img) Pilot2D.GetImageData(v, (IntPtr)p, w, h);
        return img;
    }

    void Set(int w, int h, params byte[] img)
    {
        fixed (byte* p = img) Pilot2D.SetImageData(v, (IntPtr)p, w, h);
    }

    [Fact] // D1
    public void ViewKeepsItsSize()
    {
        Pilot2D.SetImageSize(v, 64, 32);
        Pilot2D.SetImageRotated(v, 1);
        // Rotation and window resizes change only the display: GetImageSize still reports the 64 ×
        // 32 set above.
        Pilot2D.ResizePilot2D(v, 200, 100);
        Pilot2D.ResizePilot2D(v);
        Pilot2D.RefreshPilot2D(v);
        int w = 0, h = 0;
        Pilot2D.GetImageSize(v, ref w, ref h);
        Assert.Equal((64, 32), (w, h));
    }

    [Fact] // D2
    public void EachKindOfAddWritesThePixels()
    {
        Pilot2D.SetImageSize(v, 3, 3);
        BITMAPINFO bmi = Pilot2D.GetImageBITMAPINFO(v);
        // 40 is the size of a BITMAPINFOHEADER. One plane at 8 bits matches the one-byte pixels.
        Assert.Equal((40u, 3, 3, (ushort)1, (ushort)8), (bmi.bmiHeader.biSize, bmi.bmiHeader.biWidth, bmi.bmiHeader.biHeight, bmi.bmiHeader.biPlanes, bmi.bmiHeader.biBitCount));
        IntPtr za = Util.ZA(new[] { 0f, 10f }, 77);
        // Each add continues in row-major order where the last one stopped. This intensity add
        // fills pixel 0, the depth add fills pixels 1 and 2, the byte arrays fill 3 and 4, and the
        // depth array fills 5 to 7, leaving pixel 8 at 0.
        Pilot2D.AddIntensityData(v, za, 1);
        // Depth maps linearly from the given range onto 0 to 255. z 10 in the range 0 to 20 gives
        // 128. In the depth array below, -1, 1 and 3 in the range -1 to 3 give 0, 128 and 255.
        Pilot2D.AddDepthData(v, za, 2, 0, 20);
        Marshal.FreeHGlobal(za);
        fixed (byte* b = new byte[] { 5, 6 }) { Pilot2D.AddIntensityArray(v, (IntPtr)b, 1); Pilot2D.AddRawImagePoints(v, (IntPtr)b + 1, 1, 0, 0); }
        fixed (float* f = new[] { -1f, 1f, 3f }) Pilot2D.AddDepthArray(v, (IntPtr)f, 3, -1, 3);
        Assert.Equal(new byte[] { 77, 0, 128, 5, 6, 0, 128, 255, 0 }, Image());
        // The buffer pointer reads the same pixels, so pixel 7 is the 255 from the depth array.
        Assert.Equal(255, Marshal.ReadByte(Pilot2D.GetImageBufferPtr(v), 7));
        Set(2, 2, 9, 8, 7, 6);
        Assert.Equal(new byte[] { 9, 8, 7, 6 }, Image());
        // Clearing restarts the adds at pixel 0 and zeroes the other pixels, while the 2 × 2 size
        // from Set stays.
        Pilot2D.ClearAllPoints(v);
        fixed (byte* b = new byte[] { 1 }) Pilot2D.AddIntensityArray(v, (IntPtr)b, 1);
        Assert.Equal(new byte[] { 1, 0, 0, 0 }, Image());
    }

    [Fact] // D3
    public void BarycentrePointsShowInTheImage()
    {
        Pilot2D.SetImageSize(v, 3, 5);
        IntPtr za = Util.ZA(new[] { 1f, 2f, float.NaN });
        // The NaN point draws nothing. The other two mark pixels 0 and 7 of the 3-wide image.
        Pilot2D.AddBarycentreDataZA(v, za, 3, 1, 3, 2);
        Marshal.FreeHGlobal(za);
        // The colour set here also applies to the points added before it, so every barycentre
        // pixel reads 100.
        Pilot2D.SetBarycentreColor(v, 100, 100, 100);
        // The array point (2, 4) lands at row 4, column 2, which is index 4 × 3 + 2 = 14.
        fixed (float* xy = new[] { 2f, 4f }) Pilot2D.AddBarycentreArray(v, (IntPtr)xy, 1);
        byte[] img = Image();
        Assert.Equal(new[] { 0, 7, 14 }, Enumerable.Range(0, img.Length).Where(i => img[i] == 100));
        Pilot2D.ClearBarycentreArray(v);
        // Barycentres are an overlay: once they are cleared, the image is all zeros again.
        Assert.All(Image(), b => Assert.Equal(0, b));
    }

    [Fact] // D4
    public void PicturesSurviveAFileRoundTrip()
    {
        Set(3, 2, 1, 2, 3, 4, 5, 250);
        string file = Util.TempFile("view.pgm");
        Assert.Equal(0, Pilot2D.SavePicture(v, Util.Z(file)));
        // Loading into a 1 × 1 image shows that the file restores both the size and the pixels.
        Set(1, 1, 0);
        Assert.Equal(0, Pilot2D.LoadPicture(v, Util.Z(file)));
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 250 }, Image());
        Assert.Equal(-1, Pilot2D.LoadPicture(v, Util.Z(file + ".missing")));
    }

    [Fact] // D5
    public void DrawnShapesReportTheirValues()
    {
        string got = "";
        ShowRectInfo rect = (l, t, r, b) => got += $"rect {l} {t} {r} {b};";
        ShowObjectInfo obj = (type, p, n) =>
        {
            var f = new float[n]; Marshal.Copy(p, f, 0, n);
            got += $"{type}: {string.Join(' ', f)};";
        };
        ShowInfo info = (p, n) => { var f = new float[n]; Marshal.Copy(p, f, 0, n); got += $"roi {string.Join(' ', f)};"; };
        Pilot2D.RegisterShowRectInfoCallback(v, rect);
        Pilot2D.RegisterShowObjectInfoCallback(v, obj);
        Pilot2D.RegisterShowInfoCallback(v, info);
        // Each shape add reports through a callback. Rectangles report their corners. Circles,
        // annuli and polygons go to the object callback as kinds 1, 2 and 3 with their values. ROI
        // heights go to the info callback. The delete and end calls add nothing.
        Pilot2D.BeginDrawTool(v);
        Pilot2D.SetDrawRect(v); Pilot2D.SetDrawCircle(v); Pilot2D.SetDrawAnnulus(v); Pilot2D.SetDrawPolygon(v); Pilot2D.SetDrawSelection(v);
        Pilot2D.SetRectColor(v, 255, 0, 0);
        Pilot2D.AddRect(v, 1, 2, 30, 40);
        Pilot2D.AddCircle(v, 5, 6, 7);
        Pilot2D.AddAnnulus(v, 5, 6, 7, 0.5f);
        fixed (int* pts = new[] { 0, 0, 4, 0, 4, 3 }) Pilot2D.AddPolygon(v, (IntPtr)pts, 3);
        fixed (float* h = new[] { 1.5f, 2f, 2.5f, 3f }) Pilot2D.ShowRoiHeight(v, (IntPtr)h, 2, 2);
        Pilot2D.DeleteRect(v); Pilot2D.DeleteROI(v); Pilot2D.EndDrawTool(v);
        // These keep the delegates alive until the native side has finished calling them.
        GC.KeepAlive(rect); GC.KeepAlive(obj); GC.KeepAlive(info);
        Assert.Equal("rect 1 2 30 40;1: 5 6 7;2: 5 6 7 0.5;3: 0 0 4 0 4 3;roi 1.5 2 2.5 3;", got);
    }

    [Fact] // D6
    public void TransformsReturnNewImages()
    {
        Set(3, 2, 1, 2, 3, 4, 5, 6);
        int w = 0, h = 0;
        byte[] Out(IntPtr p) { var b = new byte[w * h]; Marshal.Copy(p, b, 0, b.Length); return b; }
        // Transforms return new buffers and set w and h to their size. Rotating the 3 × 2 image by
        // 90 degrees gives 2 × 3 with rows 4 1, 5 2 and 6 3.
        IntPtr r = Pilot2D.RotateImage(v, ref w, ref h, 90.0);
        Assert.Equal((2, 3), (w, h));
        Assert.Equal(new byte[] { 4, 1, 5, 2, 6, 3 }, Out(r));
        // Each transform starts from the stored image, not the rotated result. A shift of dx = 1
        // moves rows 1 2 3 and 4 5 6 right by one and fills with 0.
        Assert.Equal(new byte[] { 0, 1, 2, 0, 4, 5 }, Out(Pilot2D.TransformImage(v, ref w, ref h, 1, 0, 0.0)));
        float angle = 0; int dx = 0, dy = 0, hm = 0, vm = 0, keep = 0;
        Pilot2D.GetTransformParameter(v, ref angle, ref dx, ref dy, ref hm, ref vm, ref keep);
        // The reported parameters are those of the last transform call: angle 0 and dx 1.
        Assert.Equal((0f, 1, 0, 0, 0), (angle, dx, dy, hm, vm));
        Assert.Equal(new byte[] { 6, 5, 4, 3, 2, 1 }, Out(Pilot2D.MirrorImage(v, ref w, ref h, 1, 1)));
        Pilot2D.GetTransformParameter(v, ref angle, ref dx, ref dy, ref hm, ref vm, ref keep);
        Assert.Equal((1, 1), (hm, vm));
        // None of the transforms changed the stored image.
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, Image());
    }
}
