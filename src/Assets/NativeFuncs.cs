using System;
using System.Runtime.InteropServices;

// the C runtime calls the simulation uses, over .NET's native memory
public static unsafe class NativeFuncs
{
    public static void* malloc(int size) => NativeMemory.Alloc((nuint)size);

    public static void* realloc(IntPtr ptr, int size) => NativeMemory.Realloc((void*)ptr, (nuint)size);

    public static void free(IntPtr ptr) => NativeMemory.Free((void*)ptr);

    public static void memset(IntPtr ptr, int value, UIntPtr count) => NativeMemory.Fill((void*)ptr, (nuint)count, (byte)value);

    public static void memcpy(IntPtr dest, IntPtr src, int count) => NativeMemory.Copy((void*)src, (void*)dest, (nuint)count);

    // a placeholder handle meaning "this process"
    public static IntPtr GetCurrentProcess() => new IntPtr(-1);

    // ends this process with the code (only this process can be ended)
    public static bool TerminateProcess(IntPtr process, uint exitCode)
    {
        SUtil.ReleaseAssert(process == GetCurrentProcess());
        Console.Out.Flush();
        Console.Error.Flush();
        Environment.Exit((int)exitCode);
        return true;
    }
}
