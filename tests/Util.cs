/*
 * Helpers that put test values into the forms the native viewer calls take. They build
 * zero-terminated ASCII byte strings and read them back, make a path inside a fresh temporary
 * directory, and write ZA points or line blocks into unmanaged memory.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using QuabeTix.PHM6000;

static class Util
{
    public static byte[] Z(string s) => Encoding.ASCII.GetBytes(s + "\0");

    public static string Str(byte[] b) => Encoding.ASCII.GetString(b, 0, Array.IndexOf(b, (byte)0));

    public static string TempFile(string name) => Path.Combine(Directory.CreateTempSubdirectory().FullName, name);

    /// <summary>ZA points with the given z and alpha, laid out in unmanaged memory.</summary>
    public static IntPtr ZA(float[] z, byte alpha = 0, IntPtr at = default)
    {
        // Each point takes 8 bytes. A given at is written into as is; otherwise the caller must
        // free the returned block with FreeHGlobal.
        IntPtr p = at == IntPtr.Zero ? Marshal.AllocHGlobal(8 * z.Length) : at;
        for (int i = 0; i < z.Length; i++)
            Marshal.StructureToPtr(new LBPointZA { z = z[i], alpha = alpha }, p + 8 * i, false);
        return p;
    }

    /// <summary>A ZA line block: LBLineHeadInfo, then its points.</summary>
    public static IntPtr Line(uint index, uint coder, float pitchX, float pitchY, float[] z, IntPtr at = default)
    {
        // The points start 32 bytes in, right after the header.
        IntPtr p = at == IntPtr.Zero ? Marshal.AllocHGlobal(32 + 8 * z.Length) : at;
        Marshal.StructureToPtr(new LBLineHeadInfo { nLineIndex = index, nCoderValue = coder, nPointCount = (uint)z.Length,
            nDataSize = (uint)(8 * z.Length), fPitchX = pitchX, fPitchY = pitchY }, p, false);
        ZA(z, 0, p + 32);
        return p;
    }
}
