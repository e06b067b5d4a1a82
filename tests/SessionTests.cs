namespace Tests;

/// <summary>Desktop app sessions over the SQL Server stand-in: session_yeni, then get_ws_sorgu guarded by the session key.</summary>
public class SessionTests
{
    /// <summary>
    /// The same flow runs against two services, each with its own database.
    /// </summary>
    [Theory]
    [InlineData("ws_birincil_allatro", "dballatro")]
    [InlineData("ws_birincil_temassiz", "dbtemassiz")]
    public async Task A_session_key_opens_the_guarded_query(string service, string database)
    {
        // Login names and computer ids carry the service name so the two cases never share rows;
        // only staff 71 has a registered computer.
        Db.Exec(database, $@"delete from personeller where p_id in (71,72); delete from bilgisayarlar where bil_unq_id='pc-{service}';
            insert into personeller(p_id,adi,soyadi,k_adi,pass,y_id) values(71,'Ayse','Kaya','ses_{service}','gizli',1);
            insert into personeller(p_id,adi,soyadi,k_adi,pass,y_id) values(72,'Ali','Demir','ses2_{service}','gizli',2);
            insert into bilgisayarlar(yet_p_id,kay_tarih,kay_saat,bil_unq_id,durum) values(71,'01.12.2026','10:00:00','pc-{service}',1)");

        // A wrong password gives HATA instead of a session key.
        Assert.Equal("HATA", await Host.Call(service, "session_yeni", ("k_adi", $"ses_{service}"), ("pass", "yanlis"), ("bil_id", $"pc-{service}")));
        var key = await Host.Call(service, "session_yeni", ("k_adi", $"ses_{service}"), ("pass", "gizli"), ("bil_id", $"pc-{service}"));
        Assert.True(Guid.TryParse(key, out _), key);

        // alan1, alan2 and alan3 become the column list, the table and the where clause of the
        // query.
        var rows = await Host.Table(service, "get_ws_sorgu", ("alan1", "adi,soyadi"), ("alan2", "personeller"),
            ("alan3", "p_id in (71,72) order by p_id"), ("session_key", key));
        Assert.Equal(["Ayse Kaya", "Ali Demir"], rows.Select(r => r["adi"] + " " + r["soyadi"]));

        // A fresh random GUID is not a known session; the refusal comes back as a single row with
        // SONUC, not as a call error.
        var refused = await Host.Table(service, "get_ws_sorgu", ("alan1", "adi"), ("alan2", "personeller"), ("alan3", "1=1"),
            ("session_key", Guid.NewGuid().ToString()));
        Assert.Equal("INVALID_SESSION", Assert.Single(refused)["SONUC"]);
    }
}
