using System;
using System.IO;
using System.Runtime.InteropServices;

// Native memory and strings for the tests, laid out as the library's code reads them.
internal static unsafe class Memory
{
    // Zeroed native memory, filled with fill where a test checks what a constructor clears.
    public static byte* Block(int size, byte fill = 0)
    {
        var block = (byte*)Marshal.AllocHGlobal(size);
        for (int i = 0; i < size; i++)
            block[i] = fill;
        return block;
    }

    // A native copy of text that the native half may free.
    public static sbyte* Text(string text)
    {
        IntPtr ansi = Marshal.StringToHGlobalAnsi(text);
        sbyte* copy = Module1.oo_strdup((sbyte*)ansi);
        Marshal.FreeHGlobal(ansi);
        return copy;
    }

    public static string Read(sbyte* text) => Marshal.PtrToStringAnsi((IntPtr)text);

    public static string TempFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "amsDLL-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }
}
