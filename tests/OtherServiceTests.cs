namespace Tests;

/// <summary>The services beside the three families: remoteService, uyelik, web1servis, ws_calrirel.</summary>
public class OtherServiceTests
{
    const string Projet = "dbprojetotomat", Temassiz = "dbtemassiz", Veldedex = "dbmacgalotomat", Calrirel = "dbcalrirel";

    [Fact]
    public async Task SendBalance_answers_OK_for_a_numeric_balance_and_device_and_refuses_the_rest()
    {
        Task<string> Send(string balance, string devID, string key) =>
            Host.Call("remoteService", "sendBalance", ("balance", balance), ("devID", devID), ("apiKey", key));
        Assert.Equal("OK", await Send("250", "500", "YOUR_API_KEY"));
        Assert.Equal("balance_err", await Send("2,5", "500", "YOUR_API_KEY"));
        Assert.Equal("devID_err", await Send("250", "o9_dev", "YOUR_API_KEY"));
        Assert.Equal("badSession", await Send("250", "500", "o9_key"));
    }

    [Fact]
    public async Task ProductSelection_writes_the_command_and_answers_what_the_machine_reported_while_it_waited()
    {
        Db.Exec(Projet, @"delete from telemetri_durum where cihaz_id in (500,501); delete from telemetri_ayar where cihaz_id in (500,501);
            insert into telemetri_durum(cihaz_id,mac_adres,komut) values(500,'o9_mac500','0'),(501,'o9_mac501','0');
            insert into telemetri_ayar(cihaz_id,mac_adres,satis_durum) values(500,'o9_mac500',0),(501,'o9_mac501',0)");
        Task<string> Select(string spiral, string devID, string key = "YOUR_API_KEY") =>
            Host.Call("remoteService", "productSelection", ("spiral", spiral), ("devID", devID), ("apiKey", key), ("balance", "1"));

        var given = Select("12", "500");
        var notGiven = Select("37", "501");
        await Task.Delay(4000);
        Assert.Equal(["91000,1051,200,0111111101111111,0111111110111111", "9950,1051,49,0111111111011111,1101111101111111"],
            Db.Rows(Projet, "select komut from telemetri_durum where cihaz_id in (500,501) order by cihaz_id").Select(r => r[0]));
        Assert.Equal("OK", await Host.Call("vend_sales_projet", "updateSatisDurum", ("mac_adres", "o9_mac500"), ("saleType", "1")));
        Assert.Equal("OK", await Host.Call("vend_sales_projet", "updateSatisDurum", ("mac_adres", "o9_mac501"), ("saleType", "2")));

        Assert.Equal("OK", await given);
        Assert.Equal("ÜRÜN VERİLMEDİ", await notGiven);
        Assert.Equal(["0", "0"], Db.Rows(Projet, "select satis_durum from telemetri_ayar where cihaz_id in (500,501)").Select(r => r[0]));
        Assert.Equal("badSession", await Select("12", "500", "o9_key"));
        Assert.Equal("badSession", await Host.Call("remoteService", "productSelection_auto", ("apiKey", "o9_key")));
        Assert.Equal("devID_err", await Select("12", "o9_dev"));
    }

    [Fact]
    public async Task SetBalanceQuateno_writes_the_balance_command_for_the_machine()
    {
        Db.Exec(Temassiz, @"delete from telemetri_durum where cihaz_id in (502,503);
            insert into telemetri_durum(cihaz_id,mac_adres,komut) values(502,'o9_mac502','0'),(503,'o9_mac503','0')");
        Task<string> Set(string key, string dev) =>
            Host.Call("remoteService", "setBalanceQuateno", ("apiKey", key), ("devId", dev), ("cardNum", "o9_5001"), ("balance", "2500"));
        Assert.Equal("OK", await Set("YOUR_BALANCE_API_KEY", "502"));
        Assert.Equal("badSession", await Set("YOUR_API_KEY", "503"));
        Assert.Equal(["1o9_5001,2500", "0"], Db.Rows(Temassiz, "select komut from telemetri_durum where cihaz_id in (502,503) order by cihaz_id").Select(r => r[0]));
    }

    [Fact]
    public async Task Uyelik_gives_a_member_adds_a_member_and_lists_the_staff()
    {
        Db.Exec(Veldedex, @"delete from personeller where p_id in (500,501); delete from Uyeler where AdiSoyadi like 'o9_%';
            insert into personeller(p_id,adi,soyadi,k_adi) values(500,'o9_Ayse','Kaya','o9_ayse'),(501,'o9_Ali','Demir','o9_ali')");

        Assert.Equal("[{\"AdiSoyadi\":\"o9_Ayse\",\"Eposta\":\"Kaya\"}]", await Host.Call("uyelik", "GetUyeler", ("p_id", "500")));
        Assert.Equal("[]", await Host.Call("uyelik", "GetUyeler", ("p_id", "o9_500")));

        Assert.Equal("", await Host.Call("uyelik", "UyeEkle", ("AdSoyad", "o9_Can O'Neil"), ("E_posta", "o9_can@posta")));
        Assert.Equal("o9_can@posta", Db.Scalar(Veldedex, "select Eposta from Uyeler where AdiSoyadi='o9_Can O''Neil'"));

        var staff = await Host.Table("uyelik", "sorgu_personeller");
        Assert.Equal(["o9_ayse", "o9_ali"], staff.Where(r => r["adi"].StartsWith("o9_")).Select(r => r["k_adi"]));
    }

    [Fact]
    public async Task Get_lis_refuses_a_made_up_key_and_a_lapsed_licence()
    {
        var lapsed = DateTime.Now.AddMinutes(-5);
        Db.Exec(Veldedex, $@"delete from android_lis where lis_key like 'o9_%'; delete from ws_liste where ws_adi like 'o9_%';
            insert into ws_liste(ws_adi) values('o9_ws_ikincil'),('o9_ws_birincil');
            insert into android_lis(lis_key,bit_tarih,bit_saat) values('o9_lapsed','{lapsed:dd.MM.yyyy}','{lapsed:HH:mm:ss}'),('o9_lapsed_old','31.12.2025','10:00:00')");
        Assert.Equal("[]", await Host.Call("web1servis", "get_lis", ("lis_key", "o9_lapsed")));
        Assert.Equal("[]", await Host.Call("web1servis", "get_lis", ("lis_key", "o9_lapsed_old")));
        Assert.Equal("[]", await Host.Call("web1servis", "get_lis", ("lis_key", "o9_made_up")));
    }

    [Fact]
    public async Task Get_sales_lists_the_sales_between_two_dates_for_a_registered_phone()
    {
        var host = System.Net.Dns.GetHostName();
        Db.Exec(Calrirel, $@"delete from otomat_satis where oto_id in (500,501); delete from cihazlar where cihaz_id in (500,501);
            delete from telefonlar where ph_bilgi like 'o9_%'; delete from firmalar where f_id=500; delete from urunler where u_id in (500,501);
            delete from cihaz_depo where cihaz_id=500; delete from urun_fiyat where f_id=500; delete from uyeler where uye_email like 'o9_%';
            delete from cihaz_bolge where c_bolge_id=500; delete from cihaz_model where c_model_id=500;
            insert into telefonlar(tel_adi,ph_bilgi) values('o9_tel','o9_phone');
            if not exists(select 1 from android_aktif_versiyon where versiyon_kodu='71') insert into android_aktif_versiyon(versiyon_kodu) values('71');
            if not exists(select 1 from log_yet_cihaz where device_name='{host}') insert into log_yet_cihaz(device_name) values('{host}');
            insert into cihazlar(cihaz_id,f_id,c_tip_id,c_model_id,c_bolge_id) values(500,500,0,500,500);
            insert into firmalar(f_id,f_adi) values(500,'o9_Firma'); insert into cihaz_bolge values(500,'o9_Bolge'); insert into cihaz_model values(500,'o9_Model');
            insert into urunler(u_id,u_adi) values(500,'o9_Su'),(501,'o9_Kek'); insert into cihaz_depo(cihaz_id,sira,u_id) values(500,12,501);
            insert into urun_fiyat(f_id,u_id,tl) values(500,500,5.00),(500,501,7.50)");
        var uye = Db.Scalar(Calrirel, "insert into uyeler(uye_email,kay_tarih,kay_saat) output inserted.uye_id values('o9_uye@posta','01.02.2011','09:00:00')");
        Db.Exec(Calrirel, $@"insert into otomat_satis(oto_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kart_id,u_id) values
            (500,'05.03.2011','10:00:00',11,5.00,3.00,'10.0.0.5',0,500),
            (500,'06.03.2011','11:30:00',12,8.00,4.00,'10.0.0.6',{uye},0),
            (500,'20.03.2011','09:00:00',11,5.00,3.00,'10.0.0.7',0,500)");
        (string, string)[] args = [("date1", "01.03.2011"), ("date2", "10.03.2011 23:59:59"), ("apiKey", "o9_phone")];

        var sales = System.Text.Json.JsonDocument.Parse(await Host.Call("ws_calrirel", "get_sales", args)).RootElement.EnumerateArray()
            .Where(s => s.GetProperty("veri1").GetString() == "500")
            .Select(s => string.Join("|", Enumerable.Range(1, 19).Where(i => i != 5).Select(i => s.GetProperty("veri" + i).GetString()))).Distinct();
        Assert.Equal("500|o9_Firma|o9_Bolge|o9_Model|o9_uye@posta|01.02.2011 09:00:00|12|o9_Kek|06.03.2011 11:30:00|EVET|10.0.0.6|4.00|8.00|7.50|HATA|||\n" +
                     "500|o9_Firma|o9_Bolge|o9_Model|||11|o9_Su|05.03.2011 10:00:00|HAYIR|10.0.0.5|3.00|5.00|5.00|OK|||", string.Join("\n", sales));

        var table = (await Host.Table("ws_calrirel", "get_sales_table", args)).Where(r => r["OT.NU"] == "500")
            .Select(r => r["SATIŞ ZAMANI"] + " " + r["ÜRÜN ADI"] + " " + r["FİYAT KONTROL"]).Distinct();
        Assert.Equal(["06.03.2011 11:30:00 o9_Kek HATA", "05.03.2011 10:00:00 o9_Su OK"], table);

        args[2] = ("apiKey", "o9_unknown_phone");
        Assert.Equal("[]", await Host.Call("ws_calrirel", "get_sales", args));
        Assert.Empty(await Host.Table("ws_calrirel", "get_sales_table", args));
    }
}
