namespace Tests;

/// <summary>Every WebService class is served: its WSDL lists the web methods that src/ declares, and HelloWorld answers.</summary>
public class HostTests
{
    public static IEnumerable<object[]> Services() =>
        Directory.GetFiles(Host.Src, "*.asmx").Select(f => new object[] { Path.GetFileNameWithoutExtension(f) });

    [Fact]
    public void Each_service_class_has_its_asmx()
    {
        var served = Services().Select(s => (string)s[0]).ToHashSet();
        // The number of .asmx files in src, so adding or removing one means changing this count.
        Assert.Equal(65, served.Count);
        // Every WebService class needs an .asmx of the same name. An .asmx with no matching class
        // fails the theory below instead, at the dictionary lookup.
        Assert.Empty(Host.WebMethods().Keys.Except(served));
    }

    [Theory]
    [MemberData(nameof(Services))]
    public async Task Wsdl_lists_the_web_methods_and_HelloWorld_answers(string service)
    {
        var (status, wsdl) = await Host.Get($"/{service}.asmx?WSDL");
        Assert.Equal(System.Net.HttpStatusCode.OK, status);
        foreach (var method in Host.WebMethods()[service])
            Assert.Contains($"<wsdl:operation name=\"{method}\"", wsdl);
        // Only services whose WSDL lists HelloWorld are called.
        if (wsdl.Contains("<wsdl:operation name=\"HelloWorld\""))
            Assert.Equal("Hello World", await Host.Call(service, "HelloWorld"));
    }
}
