using System.Text.Json.Nodes;

namespace Tests;

/// <summary>Card jobs of the vending machines: balance query, card sale, top-up, and the outside card payment.</summary>
[Collection("payment")]
public class CardTests
{

    /// <summary>Members 401.. with card '8b0' + id and the given balances; old rows of these ids and cards go first.</summary>
    static void Members(string db, params (int Id, decimal Bakiye)[] members)
    {
        var ids = string.Join(",", members.Select(m => m.Id));
        // Machine ids 400..499 and their sales are cleared too, so each test sees only the
        // machines it inserts. Balances are written with the invariant culture, so 12.50 goes in
        // with a point.
        Db.Exec(db, $"delete from uyeler where uye_id in ({ids}); delete from log_bakiye where uye_id in ({ids}); delete from log_bakiye_sorgu where cardhex like '8b%';" +
            "delete from otomat_satis where oto_id between 400 and 499; delete from cihazlar where cihaz_id between 400 and 499; set identity_insert uyeler on;" +
            string.Concat(members.Select(m => $"insert into uyeler(uye_id,cardhex,uye_durum,bakiye,bakiye_adet) values({m.Id},'8b0{m.Id}',1,{m.Bakiye.ToString(System.Globalization.CultureInfo.InvariantCulture)},0);")) +
            "set identity_insert uyeler off");
    }

    /// <summary>
    /// The balance comes back as the column's text.
    /// </summary>
    static string? Bakiye(string db, int id) => Db.Scalar(db, $"select bakiye from uyeler where uye_id={id}");

    [Fact]
    public async Task KartSorgulaYeni_gives_balance_and_member_and_refuses_an_empty_or_unknown_card()
    {
        Members("dbjalnozoyeni", (401, 12.50m), (402, 0m));
        // 12.50 is answered in hundredths, 1250, followed by the member id. The asking machine is
        // stored on the member.
        Assert.Equal("1250,401", await Host.Call("vend_sales_jalnozo", "kart_sorgulaYeni", ("kartid", "8b0401"), ("cihaz_id", "401")));
        Assert.Equal("401", Db.Scalar("dbjalnozoyeni", "select sorgu_cihaz_id from uyeler where uye_id=401"));
        // A zero balance is refused the same way as an unknown card.
        Assert.Equal("HATA", await Host.Call("vend_sales_jalnozo", "kart_sorgulaYeni", ("kartid", "8b0402"), ("cihaz_id", "401")));
        Assert.Equal("HATA", await Host.Call("vend_sales_jalnozo", "kart_sorgulaYeni", ("kartid", "8b0499"), ("cihaz_id", "401")));
    }

    [Fact]
    public async Task KartSorgulaIsg_logs_the_query_and_answers_the_isg_flags()
    {
        Members("dbjalnozoyeni", (403, 1m), (404, 1m));
        Db.Exec("dbjalnozoyeni", "update uyeler set isg_limitsure=60, tip1=1, tip1_time='01.01.2026 08:00:00', tip4=1, tip4_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id=403");
        Assert.Equal("110001000{01}403", await Host.Call("vend_sales_jalnozo", "kart_sorgula_isg", ("kartid", "8b0403"), ("mac", "aa:bb:cc:0b:00:03")));
        // The query is logged with the machine's mac.
        Assert.Equal("aa:bb:cc:0b:00:03", Db.Scalar("dbjalnozoyeni", "select mac_adres from log_bakiye_sorgu where cardhex='8b0403'"));
        Assert.Equal("HATA", await Host.Call("vend_sales_jalnozo", "kart_sorgula_isg", ("kartid", "8b0498"), ("mac", "aa:bb:cc:0b:00:03")));
    }

    [Fact]
    public async Task KartSorgula_allatro_answers_the_same_machine_again_and_gives_another_machine_zero()
    {
        Members("dballatro", (405, 7.25m), (406, 0m));
        Task<string> Ask(string card, string mac) => Host.Call("vend_sales_allatro", "kart_sorgula", ("kartid", card), ("mac", mac));
        // The text before {01} is the balance in hundredths (7.25 as 725), and the member id
        // follows it.
        Assert.Equal("725{01}405", await Ask("8b0405", "aa:bb:cc:0b:00:05"));
        Assert.Equal("725{01}405", await Ask("8b0405", "aa:bb:cc:0b:00:05"));   // open query of this machine: the ELSE IF branch
        // Another machine asking for the same card gets a bare 0, and no log row is written.
        Assert.Equal("0", await Ask("8b0405", "aa:bb:cc:0b:00:06"));
        // Unlike kart_sorgulaYeni, a zero balance here answers 0 with the member id instead of
        // HATA.
        Assert.Equal("0{01}406", await Ask("8b0406", "aa:bb:cc:0b:00:05"));
        // Only the three answered queries are logged: both of 405's with durum 3, and 406's with
        // durum 2.
        Assert.Equal([["8b0405", "3"], ["8b0405", "3"], ["8b0406", "2"]], Db.Rows("dballatro", "select cardhex,durum from log_bakiye_sorgu where cardhex like '8b%' order by id"));
        Assert.Equal("HATA", await Ask("8b0497", "aa:bb:cc:0b:00:05"));
    }

    [Fact]
    public async Task QRfKart_and_SaleRfKart_read_and_take_off_the_rf_card_balance()
    {
        Db.Exec("dbmacgalotomat", "delete from rf_kartlar where kart_hex like '8b%'; delete from otomat_satis where oto_id between 400 and 499;" +
            "insert into rf_kartlar(kart_hex,kart_dec,y_id,bakiye,adi_soyadi) values('8b0410','410',4,500,'Ayse Kart'),('8b0411','411',4,300,null)");
        // A missing name is answered as ISIMSIZ KART.
        Assert.Equal("500.00,4,Ayse Kart", await Host.Call("vend_sales", "q_rf_kart", ("kart_hex", "8b0410"), ("kart_dec", "410")));
        Assert.Equal("300.00,4,ISIMSIZ KART", await Host.Call("vend_sales", "q_rf_kart", ("kart_hex", "8b0411"), ("kart_dec", "411")));
        Assert.Equal("HATA", await Host.Call("vend_sales", "q_rf_kart", ("kart_hex", "8b0412"), ("kart_dec", "412")));
        // The unknown card is refused, yet it is registered with balance 500.00.
        Assert.Equal("500.00", Db.Scalar("dbmacgalotomat", "select bakiye from rf_kartlar where kart_hex='8b0412'"));   // unknown card is registered

        // A balance of 500 less tl 150 leaves 350.00, while the sale row stores the unit price as
        // tl/100, 1.50.
        Assert.Equal("350.00", await Host.Call("vend_sales", "sale_rf_kart", ("kart_hex", "8b0410"), ("dev_id", "410"), ("sales_id", "7"),
            ("tarih", "13.12.2026"), ("saat", "10:00:00"), ("sira", "11"), ("tl", "150")));
        Assert.Equal("1.50", Db.Scalar("dbmacgalotomat", "select sat_u_fiyat from otomat_satis where oto_id=410 and kayit_id=7"));
        Assert.Equal("HATA", await Host.Call("vend_sales", "sale_rf_kart", ("kart_hex", "8b0496"), ("dev_id", "410"), ("sales_id", "8"),
            ("tarih", "13.12.2026"), ("saat", "10:00:00"), ("sira", "11"), ("tl", "150")));
    }

    /// <summary>
    /// tl is in hundredths: 150 stands for 1.50 off the member balance.
    /// </summary>
    static (string, string)[] Sale(string mac, int dev, int card, int salesId, int sira, int tl) =>
        [("mac_adres", mac), ("cardId", card.ToString()), ("saleType", "1"), ("dev_id", dev.ToString()), ("pass", "x"), ("sales_id", salesId.ToString()),
         ("tarih", "13.12.2026"), ("saat", "11:00:00"), ("sira", sira.ToString()), ("tl", tl.ToString()), ("siraeksi", "0")];

    [Fact]
    public async Task AddSaleCard_m_records_the_sale_and_takes_it_off_the_balance_on_a_known_machine_only()
    {
        Members("dbtemassiz", (420, 10m), (421, 3m));
        // Only machine 420 exists, so machine 421 is unknown to addSaleCard_m.
        Db.Exec("dbtemassiz", "delete from otomat_satis_log where mac_adres like 'aa:bb:cc:0b:%'; insert into cihazlar(cihaz_id,c_tip_id) values(420,0)");
        Assert.Equal("OK", await Host.Call("vend_sales_temassiz", "addSaleCard_m", Sale("aa:bb:cc:0b:00:20", 420, 420, 1, 11, 150)));
        Assert.Equal("OK", await Host.Call("vend_sales_temassiz", "addSaleCard_m", Sale("aa:bb:cc:0b:00:20", 420, 421, 2, 12, 200)));
        // 10 − 1.50 = 8.50 and 3 − 2.00 = 1.00.
        Assert.Equal("8.50", Bakiye("dbtemassiz", 420));
        Assert.Equal("1.00", Bakiye("dbtemassiz", 421));
        Assert.Equal([["420", "1.50", "aa:bb:cc:0b:00:20"], ["421", "2.00", "aa:bb:cc:0b:00:20"]],
            Db.Rows("dbtemassiz", "select kart_id,sat_u_fiyat,mac_adres from otomat_satis where oto_id=420 order by kayit_id"));

        // A sale on an unknown machine answers BHATA and leaves the balance alone, yet it is still
        // kept in otomat_satis_log.
        Assert.Equal("BHATA", await Host.Call("vend_sales_temassiz", "addSaleCard_m", Sale("aa:bb:cc:0b:00:21", 421, 420, 3, 11, 150)));
        Assert.Equal("8.50", Bakiye("dbtemassiz", 420));
        Assert.Equal("1", Db.Scalar("dbtemassiz", "select count(*) from otomat_satis_log where mac_adres='aa:bb:cc:0b:00:21'"));
    }

    [Fact]
    public async Task AddSaleCard_m_ind_gives_the_discount_of_the_machine_type_and_the_slot()
    {
        Members("dballatro", (430, 10m), (431, 10m), (432, 10m));
        // Machine 430 has type 1 and 431 has type 0; the discount depends on both the type and the
        // slot.
        Db.Exec("dballatro", "insert into cihazlar(cihaz_id,c_tip_id) values(430,1),(431,0)");
        Assert.Equal("OK", await Host.Call("vend_sales_allatro", "addSaleCard_m_ind", Sale("aa:bb:cc:0b:00:30", 430, 430, 1, 11, 100)));
        Assert.Equal("OK", await Host.Call("vend_sales_allatro", "addSaleCard_m_ind", Sale("aa:bb:cc:0b:00:31", 431, 431, 1, 45, 100)));
        Assert.Equal("OK", await Host.Call("vend_sales_allatro", "addSaleCard_m_ind", Sale("aa:bb:cc:0b:00:31", 431, 432, 2, 12, 100)));
        // Each sale is 1.00. Type 1 on slot 11 takes 0.90, type 0 on slot 45 takes 0.80, and type
        // 0 on slot 12 takes the full 1.00.
        Assert.Equal(["9.10", "9.20", "9.00"], new[] { 430, 431, 432 }.Select(id => decimal.Parse(Bakiye("dballatro", id)!, System.Globalization.CultureInfo.InvariantCulture).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
        // Machine 439 is not in cihazlar.
        Assert.Equal("BHATA", await Host.Call("vend_sales_allatro", "addSaleCard_m_ind", Sale("aa:bb:cc:0b:00:32", 439, 432, 3, 12, 100)));
    }

    [Fact]
    public async Task KartYukle_raises_the_balance_and_logs_it_and_the_cancel_takes_it_back()
    {
        Members("dbjalnozoyeni", (440, 5m), (441, 2m));
        Assert.Equal("OK", await Host.Call("vend_sales_jalnozo", "kart_yukle", ("uyeid", "440"), ("yuklenen", "500"), ("cihaz_id", "440")));
        Assert.Equal("OK", await Host.Call("vend_sales_jalnozo", "kart_yukle", ("uyeid", "441"), ("yuklenen", "1000"), ("cihaz_id", "440")));
        // yuklenen is in hundredths. 500 adds 5.00 (5 → 10.00), and 1000 adds 10.00 (2 → 12.00).
        Assert.Equal(["10.00", "12.00"], new[] { Bakiye("dbjalnozoyeni", 440), Bakiye("dbjalnozoyeni", 441) });
        Assert.Equal([["440", "5.00", "5.00", "OTOMAT_YUKLEME_BUTON", "440"]],
            Db.Rows("dbjalnozoyeni", "select uye_id,eklenen,amount,yontem,cihaz_id from log_bakiye where uye_id=440"));

        // A negative amount takes the 5.00 back. The cancel's log row has eklenen below 0 and
        // today's date as dd.MM.yyyy.
        Assert.Equal("OK", await Host.Call("vend_sales_jalnozo", "kart_yukle_iptal", ("uyeid", "440"), ("yuklenen", "-500"), ("cihaz_id", "440")));
        Assert.Equal("5.00", Bakiye("dbjalnozoyeni", 440));
        Assert.Equal(DateTime.Now.ToString("dd.MM.yyyy"), Db.Scalar("dbjalnozoyeni", "select tarih from log_bakiye where uye_id=440 and eklenen<0"));
        Assert.Equal("HATA", await Host.Call("vend_sales_jalnozo", "kart_yukle", ("uyeid", "495"), ("yuklenen", "500"), ("cihaz_id", "440")));
    }

    /// <summary>
    /// A device token is made from the mac, then an auth token from the device token. Both go with
    /// every OBTETRA call.
    /// </summary>
    static async Task<(string Dev, string Auth)> Tokens(string service, string mac)
    {
        var dev = await Host.Call(service, "OBTETRA_recordDev", ("mac_adres", mac));
        return (dev, await Host.Call(service, "OBTETRA_recordAuth", ("deviceToken", dev), ("vsk", "1"), ("k_adi", "kart4"), ("pass", "x")));
    }

    [Theory]
    [InlineData("vend_sales_temassiz")]
    [InlineData("vend_sales_velvero")]
    public async Task Outside_card_balance_and_sale_go_through_the_payment_service(string service)
    {
        var mac = service == "vend_sales_temassiz" ? "aa:bb:cc:0b:00:50" : "aa:bb:cc:0b:00:51";
        var (dev, auth) = await Tokens(service, mac);
        (string, string)[] sale = [.. Sale(mac, 450, 450, 1, 12, 150), ("devToken", dev), ("authToken", auth)];
        // The payment service is set to approve with balance 2750. finally restores its defaults
        // so the other tests of the "payment" collection start from them.
        await PaymentTests.Control("approve?on=true&balance=2750");
        try
        {
            // The balance comes from the payment service, not from uyeler.
            Assert.Equal("2750,1", await Host.Call(service, "OBTETRA_kart_sorgulaYeni", ("kartid", "8b0450"), ("cihaz_id", "450"), ("macadres", mac), ("devToken", dev), ("authToken", auth)));
            Assert.Equal("OK", await Host.Call(service, "OBTETRA_addSaleCard_m", sale));
        }
        finally { await PaymentTests.Control("approve?on=false&balance=100"); }
        // Only this mac's charges are checked, since other runs leave theirs behind.
        var charges = JsonNode.Parse(await PaymentTests.Http.GetStringAsync($"{PaymentTests.Payment}/_stand-in/charges"))!.AsArray().Where(c => (string?)c!["macAdr"] == mac).ToList();
        // The sale is a pre-auth of 100 on the card, then a last-auth of the sold amount, 150, on
        // slot 12.
        Assert.Contains(charges, c => (string?)c!["requestType"] == "PRE-AUTH" && (string?)c["cardNum"] == "8b0450" && (string?)c["amount"] == "100");
        Assert.Contains(charges, c => (string?)c!["requestType"] == "LAST-AUTH" && (string?)c["amount"] == "150" && (string?)c["slot"] == "12" && (bool)c["approved"]!);

        // With the payment service down, both calls answer HATA; finally brings it back up.
        await PaymentTests.Control("down?on=true");
        try
        {
            Assert.Equal("HATA", await Host.Call(service, "OBTETRA_kart_sorgulaYeni", ("kartid", "8b0450"), ("cihaz_id", "450"), ("macadres", mac), ("devToken", dev), ("authToken", auth)));
            Assert.Equal("HATA", await Host.Call(service, "OBTETRA_addSaleCard_m", sale));
        }
        finally { await PaymentTests.Control("down?on=false"); }
    }
}
