using System.Text.Json;

namespace Tests;

/// <summary>The Android app's back end (ws_ikincil_*): login by user, password, phone and app version; guarded queries as
/// veriN JSON; writes; stock movements; remote commands; device registration.</summary>
public class IkincilTests
{
    const string Phone = "i7_tel1", Vsk = "i7_v1";
    static readonly string HostName = System.Net.Dns.GetHostName();
    static readonly string[] Fixed = ["ns1CAC6CC1EBD16", "appserver.example", "host01.example", "sunucu.example", "sunucu01.example", "apphost01.example", "app-server.example", "vending-db-host.example"];
    const string S = "ws_ikincil_allatro", D = "dballatro";
    static readonly HttpClient Http = new();

    /// <summary>What the remote-variable stand-in holds for a machine ("" when nothing was set).</summary>
    static async Task<string> RemoteVariable(string name) =>
        await (await Http.GetAsync($"http://127.0.0.1:5082/_stand-in/variable/{name}")).Content.ReadAsStringAsync();

    /// <summary>Users 201 and 202, phone i7_tel1, version i7_v1, and the server's log_yet_cihaz rows (its host name and the
    /// fixed names the services' writes check).</summary>
    static void Seed(string db)
    {
        var devices = string.Concat(Fixed.Append(HostName).Select(n =>
            $"if not exists(select 1 from log_yet_cihaz where device_name='{n}') insert into log_yet_cihaz(ip_adres,thread_id,device_name) values('127.0.0.1','1','{n}');"));
        Db.Exec(db, $@"delete from personeller where p_id in (201,202); delete from yetkiler where y_id in (201,202);
            delete from telefonlar where ph_bilgi like 'i7%'; delete from android_aktif_versiyon where versiyon_kodu='{Vsk}';
            delete from log_webservis where ph_bilgi like 'i7%'; delete from cihaz_gruplari where c_grup_id=201;
            insert into personeller(p_id,adi,soyadi,k_adi,pass,y_id,c_grup_id,depo_id,yet_arac_id,gonder_update,tel_vt_gunc) values(201,'Ayse','Kaya','i7_ayse','gizli',201,201,203,204,1,1);
            insert into personeller(p_id,adi,soyadi,k_adi,pass,y_id,c_grup_id,gonder_update) values(202,'Ali','Demir','i7_ali','gizli2',202,201,0);
            insert into yetkiler(y_id) values(201); insert into yetkiler(y_id) values(202);
            insert into cihaz_gruplari(c_grup_id,sip_bas_saat,sip_bit_saat) values(201,'08:00:00','17:30:00');
            if not exists(select 1 from bilgi where bilgi_id=4) insert into bilgi(bilgi_id,bilgi_adi,ws_adi) values(4,'bilgi4','ws4');
            if not exists(select 1 from bilgi where bilgi_id=5) insert into bilgi(bilgi_id,bilgi_adi,ws_adi) values(5,'bilgi5','ws5');
            insert into telefonlar(tel_adi,ph_bilgi) values('i7','{Phone}'); insert into android_aktif_versiyon(versiyon_kodu) values('{Vsk}');
            {devices}");
    }

    /// <summary>The answer's rows, each once (the services cross-join log_yet_cihaz, so a name kept twice doubles the rows).</summary>
    static List<Dictionary<string, string>> Json(string text) =>
        JsonSerializer.Deserialize<List<Dictionary<string, JsonElement>>>(text)!
            .Select(r => r.ToDictionary(k => k.Key, k => k.Value.ToString())).DistinctBy(r => string.Join("|", r.Values)).ToList();

    [Fact]
    public async Task Login_answers_the_users_json_and_logs_it_and_a_new_phone_is_recorded_by_the_right_password_only()
    {
        Seed(D);
        var user = Assert.Single(Json(await Host.Call(S, "get_ws_login", ("k_adi", "i7_ayse"), ("pass", "gizli"), ("dogrulama", Phone), ("vsk", Vsk))));
        Assert.Equal(("Ayse", "Kaya", "201", "201", "bilgi4", "1", "201"), (user["ws_adi"], user["ws_soyadi"], user["ws_p_id"], user["ws_y_id"],
            user["ws_bilgi_adi"], user["ws_gonder_update"], user["ws_c_grup_id"]));
        var log = Assert.Single(Db.Rows(D, $"select p_id,query_tipi,durum,query_icerik from log_webservis where ph_bilgi='{Phone}'"));
        Assert.Equal(["201", "KULLANICI GİRİŞ", "1"], log[..3]);
        Assert.DoesNotContain("gizli", log[3]);

        // login3 adds the group's order hours, the phone-db update flag, the vehicle and the depot
        var v = Assert.Single(Json(await Host.Call(S, "get_ws_login3", ("k_adi", "i7_ayse"), ("pass", "gizli"), ("dogrulama", Phone), ("vsk", Vsk))));
        Assert.Equal(["Ayse", "Kaya", "201", "201", "bilgi5", "08:00 - 17:30", "1", "201", "1", "204", "203"], Enumerable.Range(1, 11).Select(i => v[$"veri{i}"]));

        Assert.Equal("[]", await Host.Call(S, "get_ws_login", ("k_adi", "i7_ayse"), ("pass", "yanlis"), ("dogrulama", "i7_yeni"), ("vsk", Vsk)));
        Assert.Empty(Db.Rows(D, "select tel_adi from telefonlar where ph_bilgi='i7_yeni'"));
        Assert.Equal("[]", await Host.Call(S, "get_ws_login", ("k_adi", "i7_ayse"), ("pass", "gizli"), ("dogrulama", "i7_yeni"), ("vsk", Vsk)));
        Assert.Equal(["i7_ayse_i7_v1"], Db.Rows(D, "select tel_adi from telefonlar where ph_bilgi='i7_yeni'").Select(r => r[0]));
        Assert.Equal("Ayse", Assert.Single(Json(await Host.Call(S, "get_ws_login", ("k_adi", "i7_ayse"), ("pass", "gizli"), ("dogrulama", "i7_yeni"), ("vsk", Vsk))))["ws_adi"]);
        Assert.Equal("[]", await Host.Call(S, "get_ws_login", ("k_adi", "i7_ayse"), ("pass", "gizli"), ("dogrulama", Phone), ("vsk", "i7_eski")));

        // a password with a quote in it logs in like any other
        Db.Exec(D, "update personeller set pass='gi''zli' where p_id=202");
        Assert.Equal("Ali", Assert.Single(Json(await Host.Call(S, "get_ws_login", ("k_adi", "i7_ali"), ("pass", "gi'zli"), ("dogrulama", Phone), ("vsk", Vsk))))["ws_adi"]);
    }

    [Fact]
    public async Task The_canteen_login_keeps_the_password_out_of_its_log()
    {
        const string d = "dbkantinotomat_yeni";
        Seed(d);
        Assert.Equal("Ayse", Assert.Single(Json(await Host.Call("ws_ikincil_kantin", "get_ws_login", ("k_adi", "i7_ayse"), ("pass", "gizli"), ("dogrulama", Phone), ("vsk", Vsk))))["ws_adi"]);
        Assert.DoesNotContain("gizli", Db.Scalar(d, $"select query_icerik from log_webservis where ph_bilgi='{Phone}'"));
    }

    [Fact]
    public async Task Queries_answer_the_selected_rows_as_veri_fields_for_a_known_phone_and_version_only()
    {
        Seed(D);
        Db.Exec(D, "delete from urunler where u_id in (201,202); insert into urunler(u_id,u_adi,u_alis_fiyat) values(201,'i7_su',2.50); insert into urunler(u_id,u_adi,u_alis_fiyat) values(202,'i7_cay',4.00)");
        (string, string)[] Q(string phone, string kosul = "urunler.u_id in (201,202)") => [("alan1", "urunler.u_id,u_adi,u_alis_fiyat"), ("alan2", "urunler"), ("alan3", kosul), ("dogrulama", phone), ("vsk", Vsk)];

        var rows = Json(await Host.Call(S, "get_ws_sorgu3", Q(Phone))).OrderBy(r => r["veri1"]).ToList();
        Assert.Equal(["201 i7_su 2.50", "202 i7_cay 4.00"], rows.Select(r => $"{r["veri1"]} {r["veri2"]} {r["veri3"]}"));
        Assert.Equal("[]", await Host.Call(S, "get_ws_sorgu3", Q("i7_yok")));
        Assert.Equal("[]", await Host.Call(S, "get_ws_sorgu3", Q("i7_yok", "urunler.u_id=201 or urunler.u_id=202")));

        var joined = Json(await Host.Call(S, "get_ws_birlesmis_sorgu8",
            ("alan1", "select u_id,u_adi,'a','b','c','d','e','f' from urunler where u_id=201"),
            ("alan2", "select u_id,u_adi,'a','b','c','d','e','f' from urunler where u_id=202"), ("dogrulama", Phone), ("vsk", Vsk), ("p_id", "201")));
        Assert.Equal(["i7_su", "i7_cay"], joined.OrderBy(r => r["veri1"]).Select(r => r["veri2"]));
        Assert.Equal("[]", await Host.Call(S, "get_ws_birlesmis_sorgu8", ("alan1", "select 1,2,3,4,5,6,7,8"), ("alan2", "select 1,2,3,4,5,6,7,8"),
            ("dogrulama", "i7_yok"), ("vsk", Vsk), ("p_id", "201")));
    }

    [Fact]
    public async Task The_remote_query_registers_a_new_phone_and_runs_for_a_known_version_only()
    {
        const string s = "ws_ikincil_privanix", d = "db_privanix";
        Seed(d);
        Db.Exec(d, "delete from urunler where u_id in (201,202); insert into urunler(u_id,u_adi) values(201,'i7_su'); insert into urunler(u_id,u_adi) values(202,'i7_cay')");
        (string, string)[] Q(string vsk, string kosul) =>
            [("alan1", "urunler.u_id,u_adi,1,2,3,4,5,6"), ("alan2", "urunler"), ("alan3", kosul), ("dogrulama", "i7_uzak"), ("vsk", vsk), ("p_id", "201")];

        Assert.Equal("i7_su", Assert.Single(Json(await Host.Call(s, "al_ws_sorgu8", Q(Vsk, "urunler.u_id=201"))))["veri2"]);
        Assert.Contains("remoteme", Db.Rows(d, "select tel_adi from telefonlar where ph_bilgi='i7_uzak'").Select(r => r[0]));
        Assert.Equal("[]", await Host.Call(s, "al_ws_sorgu8", Q("i7_eski", "urunler.u_id=201 or urunler.u_id=202")));
    }

    [Fact]
    public async Task Writes_change_the_rows_and_answer_OK_and_change_nothing_for_an_unknown_phone()
    {
        Seed(D);
        Db.Exec(D, "delete from urunler where u_id between 201 and 206");
        async Task<string> W(string method, string phone, params (string, string)[] f) =>
            await Host.Call(S, method, [.. f, ("dogrulama", phone), ("vsk", Vsk), ("p_id", "201")]);

        Assert.Equal("[{\"veri1\":\"OK\"}]", await W("set_ws_ekle", Phone, ("alan1", "urunler(u_id,u_adi)"), ("alan2", "201,/usti7_a/ust")));
        Assert.Equal("[]", await W("set_ws_ekle", "i7_yok", ("alan1", "urunler(u_id,u_adi)"), ("alan2", "206,/usti7_x/ust")));
        Assert.Contains("OK", await W("set_ws_ekle_paket", Phone, ("alan1", "urunler(u_id,u_adi)"), ("alan2", "values(202,/usti7_b/ust),(203,/usti7_c/ust)")));
        Assert.Contains("OK", await W("set_ws_guncelle", Phone, ("alan1", "urunler"), ("alan2", "u_alis_fiyat=1.25"), ("alan3", "u_id in (201,202)")));
        Assert.Contains("OK", await W("set_ws_guncelle_paket", Phone, ("alan1", "urunler"), ("alan2", "u_adi"),
            ("alan3", "when u_id=202 then /usti7_b2/ust when u_id=203 then /usti7_c2/ust"), ("alan4", "u_id in (202,203)")));
        await W("islem_ws_5", Phone, ("alan1", "insert into urunler(u_id,u_adi) values(204,/usti7_d/ust)"), ("alan2", "delete from urunler where u_id=203"),
            ("alan3", "update urunler set gr_tip=5 where u_id=204"), ("alan4", ""), ("alan5", ""));
        Assert.Equal("[]", await W("set_ws_guncelle", "i7_yok", ("alan1", "urunler"), ("alan2", "u_adi=/ustx/ust"), ("alan3", "u_id=201")));

        Assert.Equal(["201 i7_a 1.25 ", "202 i7_b2 1.25 ", "204 i7_d  5"],
            Db.Lines(D, "select u_id,u_adi,u_alis_fiyat,gr_tip from urunler where u_id between 201 and 206 order by u_id"));
    }

    [Fact]
    public async Task A_stock_movement_lands_with_its_prices_and_takes_the_stock_from_the_machines_vehicle()
    {
        Seed(D);
        Db.Exec(D, @"delete from cihaz_stok_hareket where cihaz_id=207; delete from cihazlar where cihaz_id=207; delete from firmalar where f_id=207;
            delete from urun_fiyat where f_id=207; delete from urunler where u_id in (201,202); delete from arac_depo where arac_id in (207,208);
            delete from log_cihaz_stok_hareket_cikisdepo where cihaz_id=207; delete from personel_urun_guncel_tanim where cihaz_id=207;
            insert into cihazlar(cihaz_id,f_id,arac_id) values(207,207,207); insert into firmalar(f_id,f_adi) values(207,'i7_firma');
            insert into urun_fiyat(f_id,u_id,tl) values(207,201,5.00); insert into urun_fiyat(f_id,u_id,tl) values(207,202,7.50);
            insert into urunler(u_id,u_adi,u_alis_fiyat) values(201,'i7_su',2.50); insert into urunler(u_id,u_adi,u_alis_fiyat) values(202,'i7_cay',4.00);
            insert into arac_depo(arac_id,adet) values(207,50); insert into arac_depo(arac_id,adet) values(208,50);
            insert into personel_urun_guncel_tanim(cihaz_id,p_id,durum) values(207,0,0)");
        async Task<string> Move(string method, string phone, string values) => await Host.Call(S, method, ("alan1", values),
            ("alan2", "when arac_id=207 then adet-5"), ("nereden", "-1"), ("cihaz_id", "207"), ("dogrulama", phone), ("vsk", Vsk), ("p_id", "201"),
            ("bugun", "13.12.2026"), ("busaat", "10:00:00"), ("fiyat_degistimi", "1"));

        Assert.Equal("[]", await Move("set_ws_stok_hareket_ekle", "i7_yok", "values(207,201,9,201,/ust13.12.2026/ust,/ust10:00:00/ust,0,1,-1,/ust13.12.2026/ust,/ust09:00:00/ust,1)"));
        Assert.Contains("OK", await Move("set_ws_stok_hareket_ekle", Phone,
            "values(207,201,3,201,/ust13.12.2026/ust,/ust10:00:00/ust,0,1,-1,/ust13.12.2026/ust,/ust09:00:00/ust,1),(207,202,2,201,/ust13.12.2026/ust,/ust10:00:00/ust,0,2,-1,/ust13.12.2026/ust,/ust09:00:00/ust,1)"));
        Assert.Contains("OK", await Move("set_ws_stok_hareket_ekle_offline", Phone,
            "values(207,202,1,201,/ust12.12.2026/ust,/ust18:00:00/ust,0,2,-1,/ust12.12.2026/ust,/ust17:00:00/ust,1,/ust13.12.2026/ust,/ust10:05:00/ust)"));

        Assert.Equal(["201 3 5.00 2.50 ", "202 2 7.50 4.00 ", "202 1 7.50 4.00 13.12.2026"],
            Db.Lines(D, "select u_id,adet,dol_u_satis_fiyat,dol_u_alis_fiyat,kay_tarih from cihaz_stok_hareket where cihaz_id=207 order by id"));
        Assert.Equal(["207 40", "208 50"], Db.Lines(D, "select arac_id,adet from arac_depo where arac_id in (207,208) order by arac_id"));
        Assert.Equal("2", Db.Scalar(D, "select count(*) from log_cihaz_stok_hareket_cikisdepo where cihaz_id=207 and arac_id=207 and p_id=201"));
        Assert.Equal(["1", "201", "13.12.2026"], Db.Rows(D, "select durum,p_id,tarih from personel_urun_guncel_tanim where cihaz_id=207").Single());
    }

    [Fact]
    public async Task A_remote_command_is_queued_for_the_machine_and_set_as_its_remote_variable()
    {
        Seed(D);
        Db.Exec(D, @"delete from telemetri_komut where cihaz_id=208; delete from cihazlar where cihaz_id=208; delete from telemetri_ayar where cihaz_id=208;
            insert into cihazlar(cihaz_id,vend_mac) values(208,'i7_mac208'); insert into telemetri_ayar(cihaz_id,tel_pass) values(208,'i7_pw')");
        Assert.Equal("[]", await Host.Call(S, "set_ws_komut", ("alan1", "208"), ("alan2", "i7_yok"), ("dogrulama", "i7_yok"), ("vsk", Vsk), ("uye_id", "201")));
        Assert.Contains("OK", await Host.Call(S, "set_ws_komut", ("alan1", "208"), ("alan2", "i7_reset"), ("dogrulama", Phone), ("vsk", Vsk), ("uye_id", "201")));

        Assert.Equal(["201", "i7_mac208", Phone, "i7_pw", "i7_reset", "0"],
            Db.Rows(D, "select uye_id,telemetri_mac,ph_bilgi,tel_pass,komut,durum from telemetri_komut where cihaz_id=208").Single());
        Assert.Contains("i7_reset", await RemoteVariable("208"));
    }

    [Fact]
    public async Task A_device_registration_records_the_servers_host_name()
    {
        const string demo = "dbmacgalotomat"; // Fonksiyon_demosunucu's connection (baglanti_veldedex)
        var before = int.Parse(Db.Scalar(demo, $"select count(*) from log_yet_cihaz where device_name='{HostName}'")!);
        Assert.Equal("islem tamam", await Host.Call("ws_ikincil_demos", "cihaz_kaydet"));
        Assert.Equal(before + 1, int.Parse(Db.Scalar(demo, $"select count(*) from log_yet_cihaz where device_name='{HostName}'")!));
    }

    [Fact]
    public async Task Login5_also_logs_the_android_version_and_the_fake_gps_flag()
    {
        const string s = "ws_ikincil_galretor", d = "dbzingirotomat";
        Seed(d);
        var v = Assert.Single(Json(await Host.Call(s, "get_ws_login5", ("k_adi", "i7_ayse"), ("pass", "gizli"), ("androidVsk", "i7_a14"), ("fakeGps", "0"),
            ("dogrulama", Phone), ("vsk", Vsk))));
        Assert.Equal(["Ayse", "201", "08:00 - 17:30"], new[] { v["veri1"], v["veri3"], v["veri6"] });
        Assert.Equal("KULLANICI GİRİŞ-AVSK=i7_a14-FGPS=0", Db.Scalar(d, $"select query_tipi from log_webservis where ph_bilgi='{Phone}'"));
        Assert.Equal("[]", await Host.Call(s, "get_ws_login5", ("k_adi", "i7_ali"), ("pass", "gizli"), ("androidVsk", "i7_a14"), ("fakeGps", "1"),
            ("dogrulama", Phone), ("vsk", Vsk)));
    }

    [Fact]
    public async Task The_maps_query_first_mends_sale_dates_that_are_not_dates_then_answers_the_apps_select()
    {
        const string s = "ws_ikincil_velvero", d = "dbbtc";
        Seed(d);
        Db.Exec(d, @"delete from otomat_satis where oto_id=209;
            insert into otomat_satis(oto_id,tarih,saat,kay_tarih,kay_saat,sat_u_fiyat) values(209,'i7','x','12.12.2026','10:00:00',5.00);
            insert into otomat_satis(oto_id,tarih,saat,kay_tarih,kay_saat,sat_u_fiyat) values(209,'11.12.2026','09:00:00','11.12.2026','09:00:01',7.50)");
        (string, string)[] Q(string phone) => [("alan1", "select oto_id,tarih,saat,sat_u_fiyat,1,2,3,4 from otomat_satis where oto_id=209 order by tarih"),
            ("dogrulama", phone), ("vsk", Vsk), ("p_id", "201")];

        Assert.Equal("[]", await Host.Call(s, "get_ws_birlesmis_sorgu8_maps", Q("i7_yok")));
        Assert.Equal("i7", Db.Scalar(d, "select min(tarih) from otomat_satis where oto_id=209 and saat='x'"));
        var rows = Json(await Host.Call(s, "get_ws_birlesmis_sorgu8_maps", Q(Phone)));
        Assert.Equal(["11.12.2026 09:00:00 7.50", "12.12.2026 10:00:00 5.00"], rows.Select(r => $"{r["veri2"]} {r["veri3"]} {r["veri4"]}"));
    }

    [Fact]
    public async Task A_balance_command_reaches_the_machine_only_for_a_member_in_credit()
    {
        const string s = "ws_ikincil_calrirel", d = "dbcalrirel";
        Seed(d);
        Db.Exec(d, @"delete from telemetri_komut where cihaz_id in (210,211); delete from uyeler where uye_id in (210,211);
            set identity_insert uyeler on; insert into uyeler(uye_id,uye_email,bakiye) values(210,'i7_a',12.50); insert into uyeler(uye_id,uye_email,bakiye) values(211,'i7_b',0);
            set identity_insert uyeler off");
        Assert.Contains("OK", await Host.Call(s, "set_ws_komut", ("alan1", "210"), ("alan2", "1210,3"), ("dogrulama", Phone), ("vsk", Vsk), ("uye_id", "210")));
        Assert.Contains("OK", await Host.Call(s, "set_ws_komut", ("alan1", "211"), ("alan2", "1211,3"), ("dogrulama", Phone), ("vsk", Vsk), ("uye_id", "211")));

        Assert.Equal(["1210,3", "1211,3"], Db.Rows(d, "select komut from telemetri_komut where cihaz_id in (210,211) order by cihaz_id").Select(r => r[0]));
        Assert.Contains("1210,3", await RemoteVariable("210"));
        Assert.DoesNotContain("1211", await RemoteVariable("211"));
        Assert.Equal("REMOTEME BAKIYE 3", Db.Scalar(d, "select query_tipi from log_webservis where p_id=211 and durum=0"));
    }

    [Theory]
    [InlineData("ws_ikincil_allatro", "dballatro", "get_ws_birlesmis_sorgu8", "SELECT_BİRLEŞMİŞ")]
    [InlineData("ws_ikincil_calrirel", "dbcalrirel", "set_ws_komut", "REMOTEME BAKIYE 6")]
    public async Task A_statement_that_fails_answers_empty_and_is_logged_as_failed(string s, string d, string method, string kind)
    {
        Seed(d);
        var answer = await Host.Call(s, method, ("alan1", "select i7_nope"), ("alan2", "select i7_nope"), ("dogrulama", Phone), ("vsk", Vsk),
            ("p_id", "201"), ("uye_id", "201"));
        Assert.Equal("[]", answer);
        Assert.Equal(kind, Db.Scalar(d, $"select query_tipi from log_webservis where ph_bilgi='{Phone}' and durum=0"));
    }

    [Fact]
    public async Task The_maps_detail_tells_how_long_ago_a_machine_was_filled_and_reported_through_the_databases_time_function()
    {
        const string s = "ws_ikincil_velvero", d = "dbbtc";
        var filled = DateTime.Now.AddDays(-1).AddHours(-2).AddMinutes(-5);
        var seen = DateTime.Now.AddMinutes(-10);
        Db.Exec(d, $@"delete from cihazlar where cihaz_id=212; delete from cihaz_stok_hareket where cihaz_id=212; delete from telemetri_durum_log where cihaz_id=212;
            delete from telemetri_durum where cihaz_id=212; insert into cihazlar(cihaz_id,c_nsiz_id) values(212,1);
            insert into cihaz_stok_hareket(cihaz_id,u_id,adet,tarih,saat) values(212,201,3,'{filled:dd.MM.yyyy}','{filled:HH:mm}:00');
            insert into telemetri_durum_log(cihaz_id,mdbdurum,kay_tarih,kay_saat) values(212,'MDB AKTIF','{seen:dd.MM.yyyy}','{seen:HH:mm:ss}')");
        var row = Json(await Host.Call(s, "get_ws_birlesmis_sorgu19_maps_detay_veri_new", ("alan1", "01.12.2026"), ("alan2", "31.12.2026"),
            ("alan3", "01.12.2026"), ("alan4", "31.12.2026"), ("dogrulama", Phone), ("vsk", Vsk), ("p_id", "201"))).Single(r => r["veri1"] == "212");
        Assert.Equal("OKUYUCU AKTİF", row["veri8"]);
        Assert.Matches("^1 gun 2 saat [56] dk$", row["veri9"]);
        Assert.Equal(("", "OK", $"{filled:dd.MM.yyyy HH:mm}:00"), (row["veri10"], row["veri11"], row["veri12"]));
    }
}
