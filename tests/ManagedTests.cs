/*
 * Checks two managed helpers without a device: packing a structure into native memory addressed by
 * a double and reading it back, and converting a line block laid out by hand.
 */
using System;
using System.Runtime.InteropServices;
using QuabeTix.PHM6000;
using Xunit;

public class ManagedTests
{
    [Fact] // P11
    public void StructuresRoundTripThroughDoubles()
    {
        var t = new TRANS_INFO { x = 1, y = 2, z = 3, xAngle = 4, yAngle = 5, zAngle = 6 };
        // The structure is copied into native memory whose address comes back as a double.
        // FreeDoublePtr releases that memory at the end.
        double p = PHM6000Profiler.StructureToDoublePtr(ref t);
        Assert.Equal(t, PHM6000Profiler.DoublePtrToStructure<TRANS_INFO>(p));
        // Casting the double to long gives the block's address, so the structure can be read from
        // it directly.
        Assert.Equal(5f, Marshal.PtrToStructure<TRANS_INFO>(new IntPtr((long)p)).yAngle);
        Assert.Equal(p, PHM6000Profiler.StructurePtrToDouble(new IntPtr((long)p)));
        PHM6000Profiler.FreeDoublePtr(p);
    }

    [Fact] // P5, managed part
    public void ConvertToLBLineDataZAReadsHeaderAndPoints()
    {
        var head = new LBLineHeadInfo { nLineIndex = 7, nCoderValue = 9, nPointCount = 3, fPitchX = 0.5f };
        // A line block is a 32-byte header followed by 8-byte points. Three points need 56 bytes,
        // which the allocation covers.
        IntPtr block = Marshal.AllocHGlobal(16 * 3 + 32);
        Marshal.StructureToPtr(head, block, false);
        for (int i = 0; i < 3; i++)
            Marshal.StructureToPtr(new LBPointZA { z = i + 0.25f, alpha = (byte)(10 * i) }, block + 32 + 8 * i, false);
        LBLineDataZA line = PHM6000Profiler.ConvertToLBLineDataZA(block);
        // The block is freed before the asserts, because the conversion has copied the header and
        // points into managed memory.
        Marshal.FreeHGlobal(block);
        Assert.Equal(head, line.info);
        Assert.Equal(new[] { 0.25f, 1.25f, 2.25f }, Array.ConvertAll(line.data, p => p.z));
        Assert.Equal(new byte[] { 0, 10, 20 }, Array.ConvertAll(line.data, p => p.alpha));
    }
}
