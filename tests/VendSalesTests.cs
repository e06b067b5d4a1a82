namespace Tests;

/// <summary>What the vending machines call (vend_sales* family): firmware, sales, card registration, settings, telemetry, commands.</summary>
public class VendSalesTests
{
    const string Mac = "aa:bb:cc:08:00:";
    static readonly string Today = DateTime.Now.ToString("dd.MM.yyyy");

    /// <summary>Machine 300 (spiral: product from cihaz_depo, cost from urunler) and 301 (drinks: product from icecek_grup_tanim, cost from the recipe).</summary>
    static void Machines(string db, string oto = "300,301,399") => Db.Exec(db, $@"
        delete from cihazlar where cihaz_id in (300,301); delete from cihaz_depo where cihaz_id=300; delete from urunler where u_id in (300,301);
        delete from icecek_grup_tanim where ic_grup_id=300; delete from icecek where ic_id=301; delete from icecek_recete where ic_id=301;
        delete from otomat_satis where oto_id in ({oto});
        insert into cihazlar(cihaz_id,f_id,c_tip_id,ic_grup_id) values(300,1,0,0); insert into cihazlar(cihaz_id,f_id,c_tip_id,ic_grup_id) values(301,1,1,300);
        insert into cihaz_depo(cihaz_id,sira,u_id) values(300,11,300); insert into urunler(u_id,u_adi,u_alis_fiyat,gr_tip,gr_birim) values(300,'Su',2.50,1,1);
        insert into icecek_grup_tanim(ic_grup_id,sira,ic_id) values(300,12,301); insert into icecek(ic_id,ic_adi) values(301,'Cay');
        insert into icecek_recete(ic_id,u_id,ihtiyac) values(301,301,2); insert into urunler(u_id,u_adi,u_alis_fiyat,gr_tip,gr_birim) values(301,'Seker',0.75,1,1)");

    static List<string?[]> Sales(string db, string oto) =>
        Db.Rows(db, $"select oto_id,kayit_id,u_id,sira,sat_u_fiyat,sat_u_alis_fiyat,mac_adres from otomat_satis where oto_id in ({oto}) order by kayit_id");

    /// <summary>A telemetri_ayar row for a machine (MAC suffix n, tel_id/cihaz_id 300+n).</summary>
    static void Telemetri(string db, int n, int firmware = 7) => Db.Exec(db, $@"
        delete from telemetri_ayar where tel_id={300 + n} or mac_adres='{Mac}{n:00}'; delete from telemetri_ayar_log where mac_adres in ('{Mac}{n:00}','{Mac}99');
        insert into telemetri_ayar(tel_id,cihaz_id,mac_adres,tel_pass,firmware_vsk,gonder_update,tel_durum,bid,da,mpmi,card_durum,ap_durum,service_ip1,service_ip2,serviceName)
        values({300 + n},{300 + n},'{Mac}{n:00}','p{300 + n}',{firmware},0,1,2,3,4,1,0,'127.0.0.1','127.0.0.2','svc{n}')");

    [Fact]
    public async Task DownloadFile_answers_the_firmware_when_newer_OK_when_current_DENIED_otherwise()
    {
        Telemetri("dbmacgalotomat", 1);
        var dir = Path.Combine(Host.Src, "C:", "VELDEDEX");   // where Mono (MONO_IOMAP=all) opens C:\VELDEDEX\... from src/
        var firmware = Path.Combine(dir, "AO_CASHLESS.ino.nodemcu.bin");
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(firmware, [1, 2, 3, 250]);
        try
        {
            async Task<byte[]> Download(string pass, string vsk) => Convert.FromBase64String(
                await Host.Call("vend_sales", "DownloadFile", ("mac", Mac + "01"), ("pass", pass), ("vsk", vsk)));
            Assert.Equal(new byte[] { 1, 2, 3, 250 }, await Download("p301", "5"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(Host.Src, "OK")), await Download("p301", "7"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(Host.Src, "DENIED")), await Download("yanlis", "5"));
        }
        finally { File.Delete(firmware); Directory.Delete(Path.Combine(Host.Src, "C:"), true); }
        Assert.Equal(["301 UPDATE", "301 OK", "0 UPDATE ERROR aa:bb:cc:08:00:01_5"],
            Db.Rows("dbmacgalotomat", $"select tel_id,ayar_log from telemetri_ayar_log where mac_adres='{Mac}01' order by id").Select(r => r[0] + " " + r[1]));
    }

    [Fact]
    public async Task Sales_are_recorded_with_the_product_and_cost_the_machine_type_gives()
    {
        Machines("dbmacgalotomat");
        Db.Exec("dbmacgalotomat", "delete from otomat_satis_log where veri like '(300,3,%'");
        (string, string)[] Sale(string dev, string id, string sira, string tl) =>
            [("dev_id", dev), ("sales_id", id), ("tarih", Today), ("saat", "12:30:00"), ("sira", sira), ("tl", tl)];
        Assert.Equal("OK", await Host.Call("vend_sales", "addSale", [("cardId", "0"), ("saleType", "0"), ("pass", "x"), .. Sale("300", "1", "11", "150")]));
        Assert.Equal("OK", await Host.Call("vend_sales", "record", Sale("301", "2", "12", "200")));
        var veri = $"(300,3,0,0,300,/ust{Today}/ust,/ust12:31:00/ust,/ust11/ust,{{c1}}250{{c2}}),(300,4,0,0,300,/ust{Today}/ust,/ust12:32:00/ust,/ust11/ust,{{c1}}100{{c2}})";
        Assert.Equal("OK", await Host.Call("vend_sales", "addSaleP", ("dev_id", "300"), ("pass", "x"), ("veri", veri)));
        Assert.Equal("[{\"veri1\":\"OK\"}]", await Host.Call("vend_sales", "record_json", Sale("300", "5", "11", "3.00")));
        Assert.Equal("BHATA", await Host.Call("vend_sales", "addSale", [("cardId", "0"), ("saleType", "0"), ("pass", "x"), .. Sale("399", "6", "11", "150")]));
        Db.Exec("dbmacgalotomat", "update cihazlar set vend_pass='p''300' where cihaz_id=300");
        Assert.Equal("OK", await Host.Call("venDService", "addSaleP", ("dev_id", "300"), ("pass", "p'300"), ("veri", $"(300,6,0,0,300,/ust{Today}/ust,/ust12:33:00/ust,/ust11/ust,{{c1}}120{{c2}})")));

        Assert.Equal(["300 1 300 11 1.50 2.50", "301 2 301 12 2.00 1.50", "300 3 300 11 2.50 0.00", "300 4 300 11 1.00 0.00", "300 5  11 3.00 ", "300 6 300 11 1.20 0.00"],
            Sales("dbmacgalotomat", "300,301,399").Select(r => string.Join(" ", r.Take(6))));
        Assert.Equal("2", Db.Scalar("dbmacgalotomat", "select count(*) from otomat_satis_log where veri like '(300,3,%' and mac_adres='YOK'"));
    }

    [Fact]
    public async Task Sales_with_the_mac_address_store_it_with_the_sale_and_its_log()
    {
        Machines("dballatro");
        Db.Exec("dballatro", $"delete from otomat_satis_log where mac_adres='{Mac}02'");
        var veri = $"(300,1,0,0,300,/ust{Today}/ust,/ust12:31:00/ust,/ust11/ust,{{c1}}250{{c2}})";
        Assert.Equal("OK", await Host.Call("vend_sales_allatro", "addSaleP_m", ("mac_adres", Mac + "02"), ("dev_id", "300"), ("pass", "x"), ("veri", veri)));
        Assert.Equal("OK", await Host.Call("vend_sales_allatro", "addSale_m", ("mac_adres", Mac + "02"), ("cardId", "0"), ("saleType", "0"), ("dev_id", "301"),
            ("pass", "x"), ("sales_id", "2"), ("tarih", Today), ("saat", "12:32:00"), ("sira", "12"), ("tl", "200")));
        Assert.Equal("BHATA", await Host.Call("vend_sales_allatro", "addSaleP_m", ("mac_adres", Mac + "02"), ("dev_id", "399"), ("pass", "x"), ("veri", veri.Replace("(300,", "(399,"))));

        Assert.Equal(["300 1 300 11 2.50 0.00 aa:bb:cc:08:00:02", "301 2 301 12 2.00 1.50 aa:bb:cc:08:00:02"],
            Sales("dballatro", "300,301,399").Select(r => string.Join(" ", r)));
        Assert.Equal("4", Db.Scalar("dballatro", $"select count(*) from otomat_satis_log where mac_adres='{Mac}02'"));   // addSaleP_m logs twice
    }

    [Fact]
    public async Task UpdateSatisDurum_sets_the_machines_sale_state()
    {
        Telemetri("dbprojetotomat", 3);
        Assert.Equal("OK", await Host.Call("vend_sales_projet", "updateSatisDurum", ("mac_adres", Mac + "03"), ("saleType", "2")));
        Assert.Equal("2", Db.Scalar("dbprojetotomat", $"select satis_durum from telemetri_ayar where mac_adres='{Mac}03'"));
        Assert.StartsWith("HATA", await Host.Call("vend_sales_projet", "updateSatisDurum", ("mac_adres", Mac + "98"), ("saleType", "2")));
    }

    [Fact]
    public async Task Card_registration_adds_a_new_card_with_the_opening_balance()
    {
        Db.Exec("dbmacgalotomat", "delete from rf_kartlar where kart_hex like 'VS08%'");
        Assert.Equal("OK", await Host.Call("vend_sales", "record_rf_kart", ("kart_hex", "VS0801"), ("kart_dec", "80801")));
        Assert.Equal("KART TANIMLI", await Host.Call("vend_sales", "record_rf_kart", ("kart_hex", "VS0801"), ("kart_dec", "80801")));
        Assert.Equal("[{\"veri1\":\"OK\"}]", await Host.Call("vend_sales", "record_rf_kart_json", ("kart_hex", "VS0802"), ("kart_dec", "80802")));
        Assert.Equal(["VS0801 80801 0 500.00 ISIMSIZ KART", "VS0802 80802 0 500.00 ISIMSIZ KART"],
            Db.Lines("dbmacgalotomat", "select kart_hex,kart_dec,y_id,bakiye,adi_soyadi from rf_kartlar where kart_hex like 'VS08%' order by kart_hex"));
    }

    [Fact]
    public async Task Settings_are_built_from_telemetri_ayar_and_logged_the_default_for_an_unknown_mac()
    {
        Telemetri("dbmacgalotomat", 4);
        var now = DateTime.Now;
        var s = await Host.Call("vend_sales", "chk_settings_yeni", ("mac", Mac + "04"), ("pass", "p304"), ("vsk", "5"));
        Assert.Matches(@"^1\{01\}2\{02\}3\{03\}4\{04\}127\.0\.0\.1\{05\}127\.0\.0\.2\{06\}1\{07\}0\{08\}\d{4}\{09\}\d\d\{10\}\d\d\{11\}\d\d\{12\}\d\d\{13\}\d\d\{14\}304\{15\}7\{16\}svc4\{17\}p304$", s);
        Assert.StartsWith($"{now:yyyy}{{09}}{now:MM}{{10}}{now:dd}{{11}}", s[s.IndexOf("{08}")..][4..]);
        Assert.EndsWith("304{15}0{16}p304", await Host.Call("vend_sales", "chk_settings", ("mac", Mac + "04"), ("pass", "p304"), ("vsk", "7")));
        var unknown = await Host.Call("vend_sales", "chk_settings_yeni", ("mac", Mac + "99"), ("pass", "p304"), ("vsk", "5"));
        Assert.Equal("-1{01}1{02}0{03}0{04}203.0.113.10{05}203.0.113.10{06}0{07}0{08}1990{09}01{10}01{11}00{12}00{13}00{14}0{15}0{16}vend_sales.asmx{17}0", unknown);
        Assert.Equal([$"304 {s} 5", "304  7", $"0 {unknown} 5"],
            Db.Rows("dbmacgalotomat", $"select tel_id,ayar_log,vsk from telemetri_ayar_log where mac_adres in ('{Mac}04','{Mac}99') order by id")
                .Select((r, i) => i == 1 ? r[0] + "  " + r[2] : string.Join(" ", r)));
    }

    [Fact]
    public async Task Settings_with_the_telemetry_mac_log_it_and_the_loc_variant_stores_the_ip_location()
    {
        Telemetri("dbbtc", 5);
        Db.Exec("dbbtc", $@"delete from cihazlar where cihaz_id=305; delete from telemetri_durum where mac_adres='{Mac}05';
            insert into cihazlar(cihaz_id,f_id,c_tip_id) values(305,1,0);
            insert into telemetri_durum(mac_adres,cihaz_id,kay_tarih,kay_saat,komut) values('{Mac}05',305,'{Today}','10:00:00','OK')");
        var s = await Host.Call("vend_sales_velvero", "chk_settings_yeni_m_loc", ("tel_mac", "tt:08:05"), ("mac", Mac + "05"), ("pass", "p305"), ("vsk", "5"));
        Assert.EndsWith("305{15}7{16}svc5{17}p305", s);
        Assert.Equal("41.0082,28.9784", Db.Scalar("dbbtc", "select cihaz_konum from cihazlar where cihaz_id=305"));
        Assert.EndsWith("305{15}0{16}svc5{17}p305", await Host.Call("vend_sales_velvero", "chk_settings_yeni_m", ("tel_mac", "tt:08:05"), ("mac", Mac + "05"), ("pass", "p305"), ("vsk", "9")));
        Assert.StartsWith("-1{01}", await Host.Call("vend_sales_velvero", "chk_settings_yeni_m", ("tel_mac", "tt:08:05"), ("mac", Mac + "99"), ("pass", "p305"), ("vsk", "9")));
        Assert.Equal(["305 tt:08:05", "305 tt:08:05", "0 tt:08:05"],
            Db.Lines("dbbtc", $"select tel_id,tel_mac_adres from telemetri_ayar_log where mac_adres in ('{Mac}05','{Mac}99') order by id"));
    }

    [Fact]
    public async Task Telemetry_state_answers_the_pending_command_and_stores_the_report()
    {
        Db.Exec("dbtemassiz", $"delete from telemetri_durum where mac_adres like '{Mac}%'; delete from telemetri_spiral_durum where mac_adres like '{Mac}%'");
        Assert.Equal("OK", await Host.Call("vend_sales_temassiz", "telemetri_durum_kaydet", ("mac_adres", Mac + "06"), ("dev_id", "306"), ("tarih", Today), ("saat", "11:00:00")));
        Db.Exec("dbtemassiz", $"update telemetri_durum set komut='RST' where mac_adres='{Mac}06'");
        Assert.Equal("RST", await Host.Call("vend_sales_temassiz", "telemetri_durum_kaydet", ("mac_adres", Mac + "06"), ("dev_id", "306"), ("tarih", Today), ("saat", "11:05:00")));
        Assert.Equal("OK", await Host.Call("vend_sales_temassiz", "telemetri_durum_kaydet_MDB", ("mac_adres", Mac + "07"), ("dev_id", "307"), ("tarih", Today), ("saat", "11:06:00"), ("mdbdurum", "3")));
        Assert.Equal("OK", await Host.Call("vend_sales_temassiz", "telemetri_durum_kaydet_MDB", ("mac_adres", Mac + "07"), ("dev_id", "307"), ("tarih", Today), ("saat", "11:07:00"), ("mdbdurum", "4")));
        Assert.Equal("OK", await Host.Call("vend_sales_temassiz", "telemetri_durum_kaydet_elnonor", ("mac_adres", Mac + "08"), ("dev_id", "308"), ("tarih", Today), ("saat", "11:08:00")));
        Assert.Equal("OK", await Host.Call("vend_sales_temassiz", "getspiralAuth", ("mac_adres", Mac + "09"), ("dev_id", "309"), ("tarih", Today), ("saat", "11:09:00")));
        Assert.Equal("OK", await Host.Call("vend_sales_temassiz", "getspiralAuth", ("mac_adres", Mac + "09"), ("dev_id", "309"), ("tarih", Today), ("saat", "11:10:00")));
        Assert.Equal(["306 11:05:00 OK ", "307 11:07:00 OK 3", "308 11:08:00 OK "],
            Db.Lines("dbtemassiz", $"select cihaz_id,saat,komut,mdbdurum from telemetri_durum where mac_adres like '{Mac}%' order by cihaz_id"));
        Assert.Equal("11:10:00", Db.Scalar("dbtemassiz", $"select saat from telemetri_spiral_durum where mac_adres='{Mac}09'"));
    }

    [Fact]
    public async Task Machine_state_and_gps_reports_are_stored()
    {
        Db.Exec("dballatro", $"delete from otomat_durum where mac_adres='{Mac}10'; delete from telemetri_durum where mac_adres='{Mac}10'");
        Db.Exec("dbjalviro", $"delete from cihaz_konumlari where mac_adres='{Mac}10'");
        Assert.Equal("OK", await Host.Call("vend_sales_allatro", "addState", ("mac_adres", Mac + "10"), ("dev_id", "310"), ("pass", "p"), ("tarihSaat", Today + " 11:00"), ("durumTipi", "2"), ("durum", "1")));
        Assert.Equal("OK", await Host.Call("vend_sales_allatro", "telemetri_durum_kaydet", ("mac_adres", Mac + "10"), ("dev_id", "310"), ("mdbDurum", "5"), ("tarih", Today), ("saat", "11:01:00")));
        Assert.Equal("OK", await Host.Call("vend_sales_allatro", "telemetri_durum_kaydet", ("mac_adres", Mac + "10"), ("dev_id", "310"), ("mdbDurum", "6"), ("tarih", Today), ("saat", "11:02:00")));
        Assert.Equal("OK", await Host.Call("vend_sales_jalviro", "recordGPS", ("dev_id", "310"), ("gLat", "41.1"), ("gLng", "29.1"), ("gdogruluk", "5"),
            ("ggLat", "41.2"), ("ggLng", "29.2"), ("ggdogruluk", "9"), ("tarih", Today), ("saat", "11:03:00"), ("mac", Mac + "10")));
        Assert.Equal("310 2 1", string.Join(" ", Db.Rows("dballatro", $"select cihaz_id,durumTipi,durum from otomat_durum where mac_adres='{Mac}10'").Single()));
        Assert.Equal("11:02:00 6", string.Join(" ", Db.Rows("dballatro", $"select saat,mdbDurum from telemetri_durum where mac_adres='{Mac}10'").Single()));
        Assert.Equal("41.1 29.1 41.2 29.2 11:03:00", string.Join(" ", Db.Rows("dbjalviro", $"select glat,glng,gglat,gglng,saat from cihaz_konumlari where mac_adres='{Mac}10'").Single()));
    }

    [Fact]
    public async Task GetCommand_hands_out_pending_commands_in_order_and_replyCommand_stores_the_reply()
    {
        Db.Exec("dballatro", $@"delete from telemetri_komut where telemetri_mac='{Mac}11';
            insert into telemetri_komut(cihaz_id,telemetri_mac,tel_pass,komut,durum) values(311,'{Mac}11','p311','A1',0);
            insert into telemetri_komut(cihaz_id,telemetri_mac,tel_pass,komut,durum) values(311,'{Mac}11','p311','B2',0);
            insert into telemetri_komut(cihaz_id,telemetri_mac,tel_pass,komut,durum) values(311,'{Mac}11','p311','2',0)");
        async Task<string> Get(string pass) => await Host.Call("vend_sales_allatro", "getCommand", ("mac", Mac + "11"), ("pass", pass));
        Assert.Equal("0", await Get("yanlis"));
        Assert.Equal("A1", await Get("p311"));
        Assert.Equal("B2", await Get("p311"));
        Assert.Equal("2", await Get("p311"));
        Assert.Equal("0", await Host.Call("vend_sales_allatro", "replyCommand", ("mac", Mac + "11"), ("pass", "p311"), ("reply", "A1")));
        Assert.Equal("OK", await Host.Call("vend_sales_allatro", "replyCommand", ("mac", Mac + "11"), ("pass", "p311"), ("reply", "2")));
        Assert.Equal(["A1 1", "B2 1", "2 2"],
            Db.Lines("dballatro", $"select komut,durum from telemetri_komut where telemetri_mac='{Mac}11' order by tel_kom_id"));
    }
}

/// <summary>Settings that also register the machine at the payment service (its stand-in), so they run in the payment collection.</summary>
[Collection("payment")]
public class VendSalesPaymentTests
{
    [Theory]
    [InlineData("vend_sales_temassiz", "TKI_chk_settings", "dbtemassiz", "84:cc:a8:af:d5:00")]
    [InlineData("vend_sales_velvero", "OBTETRA_chk_settings", "dbbtc", "40:91:51:50:33:DC")]
    public async Task Payment_settings_append_the_device_token_to_the_settings_of_the_right_password_only(string service, string method, string db, string loginMac)
    {
        Db.Exec(db, @"delete from telemetri_ayar where tel_id=312; delete from telemetri_ayar_log where mac_adres in ('aa:bb:cc:08:00:12','aa:bb:cc:08:00:97');
            insert into telemetri_ayar(tel_id,cihaz_id,mac_adres,tel_pass,firmware_vsk,gonder_update,tel_durum,bid,da,mpmi,card_durum,ap_durum,service_ip1,service_ip2,serviceName)
            values(312,312,'aa:bb:cc:08:00:12','p312',7,0,1,2,3,4,1,0,'127.0.0.1','127.0.0.2','svc12')");
        var s = await Host.Call(service, method, ("mac", "aa:bb:cc:08:00:12"), ("pass", "p312"), ("vsk", "5"));
        Assert.Matches(@"^1\{01\}2\{02\}.*312\{15\}7\{16\}svc12\{17\}p312\{18\}dev-[^{]+\{19\}HATA$", s);
        Assert.StartsWith("-1{01}", await Host.Call(service, method, ("mac", "aa:bb:cc:08:00:97"), ("pass", "p312"), ("vsk", "5")));
        Assert.EndsWith("{17}0{18}HATA{19}HATA", await Host.Call(service, method, ("mac", loginMac), ("pass", "yanlis"), ("vsk", "5")));
        Assert.Equal(["312", "0"], Db.Rows(db, "select tel_id from telemetri_ayar_log where mac_adres in ('aa:bb:cc:08:00:12','aa:bb:cc:08:00:97') order by id").Select(r => r[0]));
    }
}
