using System;
using AxHostNET;

// Turns hooking on, creates each ProgID or CLSID given on the command line, then turns hooking off.
static class Example
{
    static string Show(object o) => o == null ? "null" : o.GetType().FullName;

    static void Main(string[] names)
    {
        Console.WriteLine("AxHostEnable(AXHOST_ALL) = 0x{0:X}", AxHost.AxHostEnable(AxHost.AXHOST_ALL));
        Console.WriteLine("AxHostEnableDynamic(AXHOST_ALL) = 0x{0:X}", AxHost.AxHostEnableDynamic(AxHost.AXHOST_ALL));
        foreach (string name in names)
        {
            Console.WriteLine("{0}: AxHostCreateObject {1}, AxHostCreateObjectDynamic {2}", name,
                Show(AxHost.AxHostCreateObject(name)), Show(AxHost.AxHostCreateObjectDynamic(name)));
        }
        Console.WriteLine("AxHostEnableDynamic(AXHOST_DISABLE) = {0}", AxHost.AxHostEnableDynamic(AxHost.AXHOST_DISABLE));
    }
}
