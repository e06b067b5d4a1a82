namespace Tests;

/// <summary>The payment, remote-variable and IP-location services, reached through the code's own calls.</summary>
[Collection("payment")]
public class PaymentTests
{
    internal static readonly string Payment = Environment.GetEnvironmentVariable("PAYMENT_URL") ?? "http://127.0.0.1:5081";
    /// <summary>
    /// One client is shared by all control calls.
    /// </summary>
    internal static readonly HttpClient Http = new();

    /// <summary>A test's own call to the payment stand-in: approve?on=.., down?on=...</summary>
    internal static Task Control(string what) => Http.PostAsync($"{Payment}/_stand-in/{what}", null);

    [Fact]
    public async Task RecordDev_gives_the_device_token_and_HATA_when_the_service_is_down()
    {
        // A second call with the same MAC returns the same token; a different MAC through another
        // service gets a different one.
        var token = await Host.Call("vend_sales_temassiz", "OBTETRA_recordDev", ("mac_adres", "aa:bb:cc:00:00:01"));
        Assert.StartsWith("dev-", token);
        Assert.Equal(token, await Host.Call("vend_sales_temassiz", "OBTETRA_recordDev", ("mac_adres", "aa:bb:cc:00:00:01")));
        Assert.NotEqual(token, await Host.Call("vend_sales_velvero", "OBTETRA_recordDev", ("mac_adres", "aa:bb:cc:00:00:02")));

        // The switch is turned back in finally so later tests see the service up; the "payment"
        // collection keeps these tests from running in parallel with each other.
        await Control("down?on=true");
        try { Assert.Equal("HATA", await Host.Call("vend_sales_temassiz", "OBTETRA_recordDev", ("mac_adres", "aa:bb:cc:00:00:01"))); }
        finally { await Control("down?on=false"); }
    }

    [Fact]
    public async Task Auth_is_declined_unless_approved()
    {
        var dev = await Host.Call("vend_sales_temassiz", "OBTETRA_recordDev", ("mac_adres", "aa:bb:cc:00:00:03"));
        var auth = await Host.Call("vend_sales_temassiz", "OBTETRA_recordAuth", ("deviceToken", dev), ("vsk", "1"), ("k_adi", "kahve1"), ("pass", "x"));
        Assert.StartsWith("auth-", auth);
        // An unknown device token gives an answer containing "success", not an auth token.
        Assert.Contains("success", await Host.Call("vend_sales_temassiz", "OBTETRA_recordAuth", ("deviceToken", "unknown"), ("vsk", "1"), ("k_adi", "kahve1"), ("pass", "x")));

        (string, string)[] charge = [("deviceToken", dev), ("authToken", auth), ("requestType", "SALE"), ("transactionNum", "1"),
            ("cardNum", "1234"), ("terminalNo", "1"), ("macAdr", "aa:bb:cc:00:00:03"), ("amount", "150"), ("productCode", "11")];
        Assert.Equal("DECLINED", await Host.Call("vend_sales_temassiz", "OBTETRA_Auth", charge));
        await Control("approve?on=true");
        try { Assert.Equal("APPROVED", await Host.Call("vend_sales_temassiz", "OBTETRA_Auth", charge)); }
        finally { await Control("approve?on=false"); }
    }
}
