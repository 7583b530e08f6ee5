/*
 * Checks the AxHost entry points with xUnit. The static and dynamic enable calls must give a set
 * value for AXHOST_ALL and zero for AXHOST_DISABLE. Both create calls must give a COM object for a
 * ProgID or a braced CLSID, and null for an empty or malformed name.
 */
using System;
using System.Runtime.InteropServices;
using AxHostNET;
using Xunit;

public class AxHostTests
{
    [Fact]
    public void EnableGivesTheHookingInForce()
    {
        Assert.Equal(0x111u, AxHost.AxHostEnable(AxHost.AXHOST_ALL));
        Assert.Equal(0u, AxHost.AxHostEnable(AxHost.AXHOST_DISABLE));
    }

    [Fact]
    public void EnableDynamicGivesTheHooksAnswerAndDisableGivesZero()
    {
        Assert.Equal(AxHost.AXHOST_ALL, AxHost.AxHostEnableDynamic(AxHost.AXHOST_ALL));
        Assert.Equal(0u, AxHost.AxHostEnableDynamic(AxHost.AXHOST_DISABLE));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CreateObjectGivesComObjectForWellFormedNamesAndNullElse(bool dynamic)
    {
        // One delegate runs the same checks for each create path, so the static and dynamic
        // variants are held to identical expectations.
        Func<string, object> create = dynamic
            ? (Func<string, object>)(name => AxHost.AxHostCreateObjectDynamic(name))
            : name => AxHost.AxHostCreateObject(name);
        object o = create("Shell.Explorer.2");
        Assert.True(Marshal.IsComObject(o));
        // The wrapper holds the only reference left to the native object.
        Assert.Equal(1, Marshal.Release(Marshal.GetIUnknownForObject(o)));
        Assert.True(Marshal.IsComObject(create("{8856F961-340A-11D0-A96B-00C04FD705A2}")));
        // A failed creation must come back as null rather than as an exception, or these asserts
        // would not be reached.
        Assert.Null(create(""));
        Assert.Null(create("not a name"));
    }
}
