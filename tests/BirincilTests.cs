namespace Tests;

/// <summary>The desktop app's services (ws_birincil_* and their kin): licences, computer registration by licence key,
/// and the session-guarded queries and writes that the app composes.</summary>
public class BirincilTests
{
    const string Svc = "ws_birincil_allatro", Database = "dballatro";

    /// <summary>Admin 101 (y_id 1) on the registered computer b6-pc1, user 102 (y_id 2), regions 101..103.</summary>
    static void Seed(string database) => Db.Exec(database, @"delete from personeller where p_id between 100 and 199;
        delete from bilgisayarlar where yet_p_id between 100 and 199 or kul_p_id between 100 and 199 or bil_unq_id like 'b6-%';
        delete from log_session where p_id between 100 and 199; delete from cihaz_bolge where c_bolge_id between 100 and 199;
        insert into personeller(p_id,adi,soyadi,k_adi,pass,y_id) values(101,'B6','Admin','b6_adm','gizli',1);
        insert into personeller(p_id,adi,soyadi,k_adi,pass,y_id) values(102,'B6','User','b6_usr','gizli',2);
        insert into bilgisayarlar(yet_p_id,kay_tarih,kay_saat,bil_unq_id,durum) values(101,'01.12.2026','10:00:00','b6-pc1',1);
        insert into cihaz_bolge(c_bolge_id,c_bolge_adi) values(101,'bir'),(102,'iki'),(103,'uc')");

    /// <summary>
    /// Opens a session as the seeded admin on a computer, b6-pc1 unless another is given. The
    /// answer is the session key that later calls pass as session_key.
    /// </summary>
    static Task<string> Session(string service, string pc = "b6-pc1") =>
        Host.Call(service, "session_yeni", ("k_adi", "b6_adm"), ("pass", "gizli"), ("bil_id", pc));

    /// <summary>
    /// The defaults are the seeded admin's valid credentials, so each refusal test changes exactly
    /// one field.
    /// </summary>
    static (string, string)[] Admin(string code, string k_adi = "b6_adm", string pc = "b6-pc1", string pass = "gizli") =>
        [("k_adi", k_adi), ("pass", pass), ("bil_id", pc), ("code", code)];

    [Theory]
    [InlineData("ws_birincil_allatro", "dballatro", "123")]
    public async Task Lisans_yeni_issues_keys_with_the_class_code_and_lisans_listele_lists_the_unassigned(string service, string database, string code)
    {
        Seed(database);
        // A wrong class code is refused, and the listing then answers no rows at all.
        Assert.Equal("HATA", await Host.Call(service, "lisans_yeni", Admin("yanlis")));
        Assert.Empty(await Host.Table(service, "lisans_listele", Admin("yanlis")));

        var keys = new[] { await Host.Call(service, "lisans_yeni", Admin(code)), await Host.Call(service, "lisans_yeni", Admin(code)) };
        Assert.All(keys, k => Assert.True(Guid.TryParse(k, out _), k));
        // Other licences may already be listed, so only this admin's rows count. Only the listing
        // is lowered, so the keys must come back from lisans_yeni in lower case.
        var listed = (await Host.Table(service, "lisans_listele", Admin(code))).Where(r => r["YETKİLİ"] == "B6 Admin").Select(r => r["LİSANS"].ToLowerInvariant());
        Assert.Equal(keys.Order(), listed.Order());
        // Two unassigned rows (durum 0): one per key issued, none from the refused call.
        Assert.Equal("2", Db.Scalar(database, "select count(*) from bilgisayarlar where yet_p_id=101 and durum=0"));
    }

    [Fact]
    public async Task Lisans_yeni_refuses_a_non_admin_an_unregistered_computer_and_a_wrong_password()
    {
        Seed(Database);
        Assert.Equal("HATA", await Host.Call(Svc, "lisans_yeni", Admin("123", k_adi: "b6_usr")));
        Assert.Equal("HATA", await Host.Call(Svc, "lisans_yeni", Admin("123", pc: "b6-pc-yok")));
        Assert.Equal("HATA", await Host.Call(Svc, "lisans_yeni", Admin("123", pass: "yanlis")));
        // None of the three refusals left an unassigned licence row.
        Assert.Equal("0", Db.Scalar(Database, "select count(*) from bilgisayarlar where yet_p_id=101 and durum=0"));
    }

    [Fact]
    public async Task Bil_kayit_registers_a_computer_once_by_an_unused_licence_key()
    {
        Seed(Database);
        Db.Exec(Database, @"insert into bilgisayarlar(yet_p_id,kay_tarih,kay_saat,lisans_key,durum) values(101,'01.12.2026','10:00:00','B6-KEY-1',0);
            insert into bilgisayarlar(yet_p_id,kay_tarih,kay_saat,lisans_key,durum) values(101,'01.12.2026','10:00:00','B6-KEY-2',0)");
        (string, string)[] Kayit(string key, string pc) => [("k_adi", "b6_usr"), ("pass", "gizli"), ("lisans_key", key), ("bil_id", pc)];

        // The key row takes the computer id, the registering user 102 and durum 1.
        Assert.Equal("OK", await Host.Call(Svc, "bil_kayit", Kayit("B6-KEY-1", "b6-pc2")));
        Assert.Equal(["b6-pc2 102 1"], Db.Lines(Database, "select bil_unq_id,kul_p_id,durum from bilgisayarlar where lisans_key='B6-KEY-1'"));
        // A computer already registered can't take a second key, and that key stays unused (durum
        // 0).
        Assert.Equal("BU BILGISAYAR KAYDEDILMIS", await Host.Call(Svc, "bil_kayit", Kayit("B6-KEY-2", "b6-pc2")));
        // A used key can't register another computer, and an unknown key is refused the same way.
        Assert.Equal("HATA", await Host.Call(Svc, "bil_kayit", Kayit("B6-KEY-1", "b6-pc3")));
        Assert.Equal("HATA", await Host.Call(Svc, "bil_kayit", Kayit("B6-KEY-YOK", "b6-pc3")));
        Assert.Equal("0", Db.Scalar(Database, "select durum from bilgisayarlar where lisans_key='B6-KEY-2'"));
    }

    [Fact]
    public async Task Guarded_query_answers_rows_or_HATA_and_refuses_an_expired_or_superseded_session()
    {
        Seed(Database);
        var key = await Session(Svc);
        (string, string)[] Sorgu(string alan1, string k) =>
            [("alan1", alan1), ("alan2", "cihaz_bolge"), ("alan3", "c_bolge_id between 100 and 199 order by c_bolge_id"), ("session_key", k), ("p_id", "101"), ("kaynak", "b6"), ("vsk", "1")];

        // The guarded query selects alan1 from alan2 where alan3. p_id, kaynak and vsk go into the
        // log row.
        var rows = await Host.Table(Svc, "get_ws_sorgu2", Sorgu("c_bolge_adi", key));
        Assert.Equal(["bir", "iki", "uc"], rows.Select(r => r["c_bolge_adi"]));
        Assert.Equal("HATA", Assert.Single(await Host.Table(Svc, "get_ws_sorgu2", Sorgu("yok_kolon", key)))["SONUC"]);
        // [..4] keeps alan1..alan3 and session_key, the fields get_ws_sorgu takes. It answers HATA
        // too, but the next check shows it adds no log_win_webservis row.
        Assert.Equal("HATA", Assert.Single(await Host.Table(Svc, "get_ws_sorgu", Sorgu("yok_kolon", key)[..4]))["SONUC"]);
        // Exactly two log rows, both from get_ws_sorgu2: durum 1 for the answered query and 0 for
        // the failed one.
        Assert.Equal(["SORGU 101 b6 1", "SORGU 101 b6 0"], Db.Lines(Database, $"select query_tipi,p_id,query_kaynak,durum from log_win_webservis where session_key='{key}' order by id"));

        // a past date whose text sorts after today's: the check compares dates, not text
        Db.Exec(Database, $"update log_session set ses_bit_tarih='28.12.{DateTime.Now.Year - 1}' where session_key='{key}'");
        Assert.Equal("INVALID_SESSION", Assert.Single(await Host.Table(Svc, "get_ws_sorgu2", Sorgu("c_bolge_adi", key)))["SONUC"]);
        // The session row reads durum 1 after the refusal.
        Assert.Equal("1", Db.Scalar(Database, $"select durum from log_session where session_key='{key}'"));

        var first = await Session(Svc);
        // A newer session for the same user and computer makes the earlier key invalid.
        await Session(Svc);
        Assert.Equal("INVALID_SESSION", Assert.Single(await Host.Table(Svc, "get_ws_sorgu2", Sorgu("c_bolge_adi", first)))["SONUC"]);
    }

    [Fact]
    public async Task Conf_sorgu_and_the_api_key_query_answer_the_rows_of_a_select()
    {
        Seed("db_privanix");
        // conf_sorgu runs the given select as it stands and takes no session.
        var rows = await Host.Table("ws_birincil_privanix", "conf_sorgu", ("alan1", "select c_bolge_adi from cihaz_bolge where c_bolge_id between 100 and 199 order by 1"));
        Assert.Equal(["bir", "iki", "uc"], rows.Select(r => r["c_bolge_adi"]));
        Assert.Equal("HATA", Assert.Single(await Host.Table("ws_birincil_privanix", "conf_sorgu", ("alan1", "select yok_kolon from cihaz_bolge")))["SONUC"]);

        Seed("dbtemassiz");
        (string, string)[] Sorgu(string apikey) => [("sorgu_", "select c_bolge_adi from cihaz_bolge where c_bolge_id between 100 and 199 order by 1"), ("apikey", apikey)];
        Assert.Equal(["bir", "iki", "uc"], (await Host.Table("ws_birincil_temassiz", "sorgu_temassiz", Sorgu("{api_key}"))).Select(r => r["c_bolge_adi"]));
        // A wrong api key answers an empty table, not a HATA row.
        Assert.Empty(await Host.Table("ws_birincil_temassiz", "sorgu_temassiz", Sorgu("yanlis")));
    }

    [Theory]
    [InlineData("ws_birincil_arti", "dbartiotomat_yeni")]
    [InlineData("ws_birincil_ray", "dbrayotomat_yeni1")]
    public async Task Get_ws_grafik_hafta_answers_a_value_for_each_day_of_the_week(string service, string database)
    {
        Seed(database);
        var key = await Session(service);
        (string, string)[] Hafta(string k, string deger = "(select count(*) from cihaz_bolge where c_bolge_id between 100 and 199)") =>
            [("alan1", "09.12.2026"), ("alan2", "7"), ("alan3", deger), ("session_key", k), ("p_id", "101"), ("kaynak", "b6"), ("vsk", "1")];

        var rows = await Host.Table(service, "get_ws_grafik_hafta", Hafta(key));
        Assert.Equal(7, rows.Count);
        // Ordinal order makes the Turkish day names sort the same in any culture. The day sequence
        // itself is checked by the 7..13 query below.
        Assert.Equal(new[] { "PAZARTESİ", "SALI", "ÇARŞAMBA", "PERŞEMBE", "CUMA", "CUMARTESİ", "PAZAR" }.Order(StringComparer.Ordinal), rows.Select(r => r["Arg"]).Order(StringComparer.Ordinal));
        // alan3 is evaluated once per day; here it counts the three seeded regions 101..103.
        Assert.All(rows, r => Assert.Equal("3", r["value"]));
        // the week of Wednesday 09.12.2026 runs from Monday the 7th, whatever the day of the call
        Assert.Equal(["7", "8", "9", "10", "11", "12", "13"], (await Host.Table(service, "get_ws_grafik_hafta", Hafta(key, "day(daysoftheweek.gun)"))).Select(r => r["value"]));
        Assert.Equal("INVALID_SESSION", Assert.Single(await Host.Table(service, "get_ws_grafik_hafta", Hafta(Guid.NewGuid().ToString())))["SONUC"]);
        Assert.Equal("SORGU", Db.Scalar(database, $"select query_tipi from log_win_webservis where session_key='{key}'"));
    }

    [Theory]
    [InlineData("")]
    [InlineData("2")]
    public async Task Guarded_writes_change_the_rows_answer_OK_and_log_the_call(string suffix)
    {
        Seed(Database);
        var key = await Session(Svc);
        // A fresh marker per run lets the log rows be found by query_icerik. The always-true
        // '{marker}'<>'' in the where clauses only puts it into the statement text.
        var marker = $"b6-{Guid.NewGuid():N}";
        // Each write answers a table with one value per row. The "2" variants also take p_id,
        // kaynak and vsk.
        async Task<List<string>> Write(string method, params (string, string)[] fields) =>
            (await Host.Table(Svc, method + suffix, [.. fields, ("session_key", key), .. suffix == "2" ? [("p_id", "101"), ("kaynak", "b6"), ("vsk", "1")] : Array.Empty<(string, string)>()]))
                .Select(r => r.Values.Single()).ToList();

        Assert.Equal(["OK"], await Write("set_ws_insert", ("alan1", "cihaz_bolge"), ("alan2", $"110,'{marker}'")));
        // One OK per affected row, so two inserted rows give two.
        Assert.Equal(["OK", "OK"], await Write("set_ws_insert_paket", ("alan1", "cihaz_bolge(c_bolge_id,c_bolge_adi)"), ("alan2", $"values(111,'{marker}'),(112,'oniki')")));
        Assert.Equal(["OK", "OK"], await Write("set_ws_update", ("alan1", "cihaz_bolge"), ("alan2", "c_bolge_adi='yeni'"), ("alan3", $"c_bolge_id in (101,102) and '{marker}'<>''")));
        // alan3 is a case on c_bolge_id, so 101 becomes 'a' and 103 becomes 'c'.
        Assert.Equal(["OK", "OK"], await Write("set_ws_update_paket", ("alan1", "cihaz_bolge"), ("alan2", "c_bolge_adi"),
            ("alan3", "c_bolge_id when 101 then 'a' when 103 then 'c'"), ("alan4", $"c_bolge_id in (101,103) and '{marker}'<>''")));
        Assert.Equal(["OK", "OK"], await Write("set_ws_delete", ("alan1", "cihaz_bolge"), ("alan2", $"c_bolge_id in (102,112) and '{marker}'<>''")));
        // 101 and 102 were first renamed 'yeni', then 101 and 103 got 'a' and 'c'. 102 and 112
        // were deleted, which leaves 110 and 111 with the marker.
        Assert.Equal(["101 a", "103 c", $"110 {marker}", $"111 {marker}"], Db.Lines(Database, "select c_bolge_id,c_bolge_adi from cihaz_bolge where c_bolge_id between 100 and 199 order by c_bolge_id"));

        // Plain writes log to log_webservis with a "WİN " prefix; the "2" writes log to
        // log_win_webservis without it.
        Assert.Equal(suffix == "" ? ["WİN İNSERT", "WİN İNSERT PAKET", "WİN UPDATE", "WİN UPDATE PAKET", "WİN DELETE"] : ["İNSERT", "İNSERT PAKET", "UPDATE", "UPDATE PAKET", "DELETE"],
            Db.Lines(Database, $"select query_tipi from {(suffix == "" ? "log_webservis" : "log_win_webservis")} where query_icerik like '%{marker}%' order by id"));

        key = Guid.NewGuid().ToString();
        // An unknown session refuses the write and inserts nothing.
        Assert.Equal(["INVALID_SESSION"], await Write("set_ws_insert", ("alan1", "cihaz_bolge"), ("alan2", "113,'x'")));
        Assert.Equal("0", Db.Scalar(Database, "select count(*) from cihaz_bolge where c_bolge_id=113"));
    }

    [Fact]
    public async Task Set_ws_cardUpdate_runs_the_statement_under_the_session_and_logs_it()
    {
        Seed("dbtemassiz");
        var key = await Session("ws_birincil_temassiz");
        (string, string)[] Kart(string k, string ad) => [("alan1", $"update cihaz_bolge set c_bolge_adi='{ad}' output 'OK' where c_bolge_id in (101,103)"), ("alan2", ""),
            ("session_key", k), ("p_id", "101"), ("kaynak", "b6"), ("vsk", "1")];

        // The statement's output clause gives one row per updated region, 101 and 103.
        Assert.Equal(2, (await Host.Table("ws_birincil_temassiz", "set_ws_cardUpdate", Kart(key, "kart"))).Count);
        Assert.Equal("INVALID_SESSION", Assert.Single(await Host.Table("ws_birincil_temassiz", "set_ws_cardUpdate", Kart(Guid.NewGuid().ToString(), "yok")))["SONUC"]);
        // 102 keeps its name, and the refused call renamed nothing.
        Assert.Equal(["kart", "iki", "kart"], Db.Lines("dbtemassiz", "select c_bolge_adi from cihaz_bolge where c_bolge_id between 100 and 199 order by c_bolge_id"));
        // The call is logged with query_tipi İNSERT and durum 1, even though the statement is an
        // update.
        Assert.Equal("İNSERT", Db.Scalar("dbtemassiz", $"select query_tipi from log_win_webservis where session_key='{key}' and durum=1"));
    }
}
