/*
 * Returns sales rows from otomat_satis between two caller-given date-times, either as a JSON
 * string or as a DataTable. Both web methods build the same SQL text by joining a fixed column
 * list, the otomat_satis and cihazlar tables, and a list of where conditions. The dates and the
 * API key are quoted in through sql_metin. Rows come back only when the API key, a fixed version
 * code and this server's host name each match rows in telefonlar, android_aktif_versiyon and
 * log_yet_cihaz. After the query runs, get_sales writes a log_sorgu row with a success flag, and
 * get_sales_table writes a log_webservis row through log_ekle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Net;
using System.Net.NetworkInformation;
using System.Management;
using System.Threading;
using Newtonsoft.Json;
using System.Net.Sockets;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// ASMX service class. Its field initializers run for each service instance, so the connections
    /// and commands below are not shared between instances.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class ws_calrirel : System.Web.Services.WebService
    {
        /// <summary>
        /// Connection used by komut in get_sales_table and log_ekle. Each of them opens it just
        /// before use and closes it afterwards.
        /// </summary>
        SqlConnection baglanti = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_calrirel"].ConnectionString);
        /// <summary>
        /// Command shared by get_sales_table and log_ekle. Only get_sales_table assigns its
        /// Connection, and log_ekle overwrites its CommandText.
        /// </summary>
        SqlCommand komut = new SqlCommand();
        SqlConnection baglanti1 = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_calrirel"].ConnectionString);
        SqlCommand komut1 = new SqlCommand();
        string ara_code = "123";
        string sorgu;
        Fonksiyon db = new Fonksiyon();

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, so ab'c
        /// becomes ab''c. A null input returns null rather than throwing.
        /// </summary>
        private static string sql_metin(string deger)
        {
            return deger == null ? null : deger.Replace("'", "''");
        }

        /// <summary>
        /// Inserts one log_webservis row through komut and baglanti. It never sets
        /// komut.Connection, so it works only after get_sales_table has assigned it. It also
        /// replaces komut.CommandText, so callers must read any text they need before calling it.
        /// </summary>
        private void log_ekle(string ek_sorgu, string query_tipi, string p_id)
        {
            // Single quotes in the logged text are turned into the literal /ust rather than
            // doubled. query_tipi is inserted as given, and p_id is placed unquoted, so it must be
            // numeric SQL text.
            komut.CommandText = "insert into log_webservis(query_icerik,query_tipi,p_id) values('" + ek_sorgu.Replace("'", "/ust") + "','" + query_tipi + "'," + p_id + ")"; baglanti.Open(); komut.ExecuteNonQuery(); baglanti.Close();
        }
        [WebMethod]
        public string get_sales(string date1, string date2, string apiKey)
        {
            // Nineteen select expressions, read back by position as dr[0] to dr[18]. The three
            // trailing '' entries return empty text for the last three fields. ÜRÜN ADI first
            // looks up u_id in urunler when c_tip_id is 0, or in icecek otherwise. If that yields
            // null, it looks up the product by slot number (sira) through cihaz_depo or
            // icecek_grup_tanim, and if that is also null it returns TANIMSIZ. TANIMLI SATIŞ
            // FİYATI follows the same chain for price and defaults to 0. FİYAT KONTROL gives OK
            // only when sat_u_fiyat equals that price.
            string[] sorgulanan_alanlar = { "cihazlar.cihaz_id as 'OT.NU'", "(select f_adi from firmalar where firmalar.f_id=cihazlar.f_id) as 'FİRMA ADI'", "(select c_bolge_adi from cihaz_bolge where cihaz_bolge.c_bolge_id=cihazlar.c_bolge_id) as 'CİHAZ BÖLGE'", "(select c_model_adi from cihaz_model where cihaz_model.c_model_id=cihazlar.c_model_id) as 'CİHAZ MODEL'", "(select c_tip_adi from cihaz_tip where c_tip_id=cihazlar.c_tip_id) as 'TİPİ'", "isnull((select uye_email FROM uyeler where uyeler.uye_id=otomat_satis.kart_id),'') as 'ÜYE E-POSTA'", "isnull((select kay_tarih+' '+kay_saat FROM uyeler where uyeler.uye_id=otomat_satis.kart_id),'') as 'ÜYE KAYIT ZAMANI'", "otomat_satis.sira as 'SPİRAL NO'", "isnull(isnull((case when cihazlar.c_tip_id=0 then (select u_adi from urunler where urunler.u_id=otomat_satis.u_id) else (select ic_adi from icecek where icecek.ic_id=otomat_satis.u_id) end ),(case when cihazlar.c_tip_id=0 then (select u_adi from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_depo.cihaz_id=cihazlar.cihaz_id and cihaz_depo.sira=otomat_satis.sira)) else (select ic_adi from icecek where icecek.ic_id=(select ic_id from icecek_grup_tanim where icecek_grup_tanim.ic_grup_id=cihazlar.ic_grup_id and icecek_grup_tanim.sira=otomat_satis.sira)) end)),'TANIMSIZ') as 'ÜRÜN ADI'", "case when isdate(tarih)=1 then convert(nvarchar(50),convert(datetime,tarih),104)+' '+convert(nvarchar(50),convert(datetime,saat),108) end as 'SATIŞ ZAMANI'", "(case when kart_id != 0 THEN 'EVET' else 'HAYIR' END) as 'TEMASSIZ'", "otomat_satis.ip_adres as 'IP ADRESİ'", "sat_u_alis_fiyat as 'ALIŞ FİYATI'", "sat_u_fiyat as 'OTOMAT SATIŞ FİYATI'", "isnull(isnull((case when cihazlar.c_tip_id = 0 then(select convert(decimal(18, 2), tl) from urun_fiyat where urun_fiyat.f_id = cihazlar.f_id and urun_fiyat.u_id = otomat_satis.u_id) else (select convert(decimal(18, 2), tl) from icecek_fiyat where icecek_fiyat.f_id = cihazlar.f_id and icecek_fiyat.ic_id = otomat_satis.u_id)end),(case when cihazlar.c_tip_id = 0 then(select convert(decimal(18, 2), tl) from urun_fiyat where urun_fiyat.f_id = cihazlar.f_id and urun_fiyat.u_id = (select u_id from cihaz_depo where cihaz_depo.cihaz_id = cihazlar.cihaz_id and cihaz_depo.sira = otomat_satis.sira)) else (select convert(decimal(18, 2), tl) from icecek_fiyat where icecek_fiyat.f_id = cihazlar.f_id and icecek_fiyat.ic_id = (select ic_id from icecek_grup_tanim where icecek_grup_tanim.ic_grup_id = cihazlar.ic_grup_id and icecek_grup_tanim.sira = otomat_satis.sira))end)),0)  as 'TANIMLI SATIŞ FİYATI'", "CASE WHEN sat_u_fiyat = isnull(isnull((case when cihazlar.c_tip_id = 0 then(select convert(decimal(18, 2), tl) from urun_fiyat where urun_fiyat.f_id = cihazlar.f_id and urun_fiyat.u_id = otomat_satis.u_id) else (select convert(decimal(18, 2), tl) from icecek_fiyat where icecek_fiyat.f_id = cihazlar.f_id and icecek_fiyat.ic_id = otomat_satis.u_id)end),(case when cihazlar.c_tip_id = 0 then(select convert(decimal(18, 2), tl) from urun_fiyat where urun_fiyat.f_id = cihazlar.f_id and urun_fiyat.u_id = (select u_id from cihaz_depo where cihaz_depo.cihaz_id = cihazlar.cihaz_id and cihaz_depo.sira = otomat_satis.sira)) else (select convert(decimal(18, 2), tl) from icecek_fiyat where icecek_fiyat.f_id = cihazlar.f_id and icecek_fiyat.ic_id = (select ic_id from icecek_grup_tanim where icecek_grup_tanim.ic_grup_id = cihazlar.ic_grup_id and icecek_grup_tanim.sira = otomat_satis.sira))end)),0)then 'OK' else 'HATA' end as 'FİYAT KONTROL'", "''", "''", "''" };
            string[] from_tablolar = { "otomat_satis", "cihazlar" };
            // The last condition carries the ORDER BY, newest sale first. It must stay at the end,
            // because the conditions are joined with " and " and anything after it would follow
            // the ORDER BY.
            string[] where_cumleleri = { "cihazlar.cihaz_id=otomat_satis.oto_id", "isdate(tarih)=1", "convert(datetime,tarih+' '+saat)>=convert(datetime,'{basTarih}')", "convert(datetime,tarih+' '+saat)<=convert(datetime,'{bitTarih}') order by convert(datetime,tarih+' '+saat) desc" };
            string ap_data = sql_metin(apiKey);
            // Fixed value matched against android_aktif_versiyon.versiyon_kodu.
            string vsk = "71";

            // The dates are escaped and then substituted into the placeholders. SQL Server's
            // convert(datetime, …) parses them, so the text must be in a format it accepts.
            where_cumleleri[2] = where_cumleleri[2].Replace("{basTarih}", sql_metin(date1));
            where_cumleleri[3] = where_cumleleri[3].Replace("{bitTarih}", sql_metin(date2));




            List<get_ws_sorgu_model19> get_ws_sorgu_model19s = new List<get_ws_sorgu_model19>();

            get_ws_sorgu_model19s.Clear();


            try
            {
                // telefonlar, android_aktif_versiyon and log_yet_cihaz are listed without join
                // conditions on the sales rows. If any of them has no matching row, the result is
                // empty. If several rows match, each sale appears once per matching combination.
                foreach (DataRow dr in db.GetDataTable_calrirel("select " + String.Join(",", sorgulanan_alanlar) + " from " + String.Join(",", from_tablolar) + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + ap_data + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "' and " + String.Join(" and ", where_cumleleri).Replace("11154125", " PERSONELLER ")).Rows)
                {
                    // Copies the 19 columns by position into veri1 to veri19, using ToString so
                    // that DBNull values become empty strings.
                    get_ws_sorgu_model19s.Add(new get_ws_sorgu_model19 { veri1 = dr[0].ToString(), veri2 = dr[1].ToString(), veri3 = dr[2].ToString(), veri4 = dr[3].ToString(), veri5 = dr[4].ToString(), veri6 = dr[5].ToString(), veri7 = dr[6].ToString(), veri8 = dr[7].ToString(), veri9 = dr[8].ToString(), veri10 = dr[9].ToString(), veri11 = dr[10].ToString(), veri12 = dr[11].ToString(), veri13 = dr[12].ToString(), veri14 = dr[13].ToString(), veri15 = dr[14].ToString(), veri16 = dr[15].ToString(), veri17 = dr[16].ToString(), veri18 = dr[17].ToString(), veri19 = dr[18].ToString() });
                }

                // Logs the query text with durum 1 after the rows are read, with quotes replaced
                // by /ust. If this insert throws, the catch below still runs and logs durum 0.
                db.cmd_calrirel("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + String.Join(",", sorgulanan_alanlar).Replace("'", "/ust") + " from " + String.Join(",", from_tablolar).Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + String.Join(" and ", where_cumleleri).Replace("'", "/ust") + " and ph_bilgi=/ust" + ap_data.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + ap_data.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',1)");
            }
            catch (Exception)
            {
                // The exception is swallowed after logging durum 0. The method then returns
                // whatever rows were added before the failure, which may be an empty list.
                db.cmd_calrirel("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + String.Join(",", sorgulanan_alanlar).Replace("'", "/ust") + " from " + String.Join(",", from_tablolar).Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + String.Join(" and ", where_cumleleri).Replace("'", "/ust") + " and ph_bilgi=/ust" + ap_data.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + ap_data.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',0)");
            }

            // Serializes to a JSON array of objects with properties veri1 to veri19. When nothing
            // matched, the result is [].
            return JsonConvert.SerializeObject(get_ws_sorgu_model19s);


        }

        [WebMethod]
        public DataTable get_sales_table(string date1, string date2, string apiKey)
        {
            // Same columns as get_sales. Here the SQL aliases become the returned table's column
            // names instead of being read by position.
            string[] sorgulanan_alanlar = { "cihazlar.cihaz_id as 'OT.NU'", "(select f_adi from firmalar where firmalar.f_id=cihazlar.f_id) as 'FİRMA ADI'", "(select c_bolge_adi from cihaz_bolge where cihaz_bolge.c_bolge_id=cihazlar.c_bolge_id) as 'CİHAZ BÖLGE'", "(select c_model_adi from cihaz_model where cihaz_model.c_model_id=cihazlar.c_model_id) as 'CİHAZ MODEL'", "(select c_tip_adi from cihaz_tip where c_tip_id=cihazlar.c_tip_id) as 'TİPİ'", "isnull((select uye_email FROM uyeler where uyeler.uye_id=otomat_satis.kart_id),'') as 'ÜYE E-POSTA'", "isnull((select kay_tarih+' '+kay_saat FROM uyeler where uyeler.uye_id=otomat_satis.kart_id),'') as 'ÜYE KAYIT ZAMANI'", "otomat_satis.sira as 'SPİRAL NO'", "isnull(isnull((case when cihazlar.c_tip_id=0 then (select u_adi from urunler where urunler.u_id=otomat_satis.u_id) else (select ic_adi from icecek where icecek.ic_id=otomat_satis.u_id) end ),(case when cihazlar.c_tip_id=0 then (select u_adi from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_depo.cihaz_id=cihazlar.cihaz_id and cihaz_depo.sira=otomat_satis.sira)) else (select ic_adi from icecek where icecek.ic_id=(select ic_id from icecek_grup_tanim where icecek_grup_tanim.ic_grup_id=cihazlar.ic_grup_id and icecek_grup_tanim.sira=otomat_satis.sira)) end)),'TANIMSIZ') as 'ÜRÜN ADI'", "case when isdate(tarih)=1 then convert(nvarchar(50),convert(datetime,tarih),104)+' '+convert(nvarchar(50),convert(datetime,saat),108) end as 'SATIŞ ZAMANI'", "(case when kart_id != 0 THEN 'EVET' else 'HAYIR' END) as 'TEMASSIZ'", "otomat_satis.ip_adres as 'IP ADRESİ'", "sat_u_alis_fiyat as 'ALIŞ FİYATI'", "sat_u_fiyat as 'OTOMAT SATIŞ FİYATI'", "isnull(isnull((case when cihazlar.c_tip_id = 0 then(select convert(decimal(18, 2), tl) from urun_fiyat where urun_fiyat.f_id = cihazlar.f_id and urun_fiyat.u_id = otomat_satis.u_id) else (select convert(decimal(18, 2), tl) from icecek_fiyat where icecek_fiyat.f_id = cihazlar.f_id and icecek_fiyat.ic_id = otomat_satis.u_id)end),(case when cihazlar.c_tip_id = 0 then(select convert(decimal(18, 2), tl) from urun_fiyat where urun_fiyat.f_id = cihazlar.f_id and urun_fiyat.u_id = (select u_id from cihaz_depo where cihaz_depo.cihaz_id = cihazlar.cihaz_id and cihaz_depo.sira = otomat_satis.sira)) else (select convert(decimal(18, 2), tl) from icecek_fiyat where icecek_fiyat.f_id = cihazlar.f_id and icecek_fiyat.ic_id = (select ic_id from icecek_grup_tanim where icecek_grup_tanim.ic_grup_id = cihazlar.ic_grup_id and icecek_grup_tanim.sira = otomat_satis.sira))end)),0)  as 'TANIMLI SATIŞ FİYATI'", "CASE WHEN sat_u_fiyat = isnull(isnull((case when cihazlar.c_tip_id = 0 then(select convert(decimal(18, 2), tl) from urun_fiyat where urun_fiyat.f_id = cihazlar.f_id and urun_fiyat.u_id = otomat_satis.u_id) else (select convert(decimal(18, 2), tl) from icecek_fiyat where icecek_fiyat.f_id = cihazlar.f_id and icecek_fiyat.ic_id = otomat_satis.u_id)end),(case when cihazlar.c_tip_id = 0 then(select convert(decimal(18, 2), tl) from urun_fiyat where urun_fiyat.f_id = cihazlar.f_id and urun_fiyat.u_id = (select u_id from cihaz_depo where cihaz_depo.cihaz_id = cihazlar.cihaz_id and cihaz_depo.sira = otomat_satis.sira)) else (select convert(decimal(18, 2), tl) from icecek_fiyat where icecek_fiyat.f_id = cihazlar.f_id and icecek_fiyat.ic_id = (select ic_id from icecek_grup_tanim where icecek_grup_tanim.ic_grup_id = cihazlar.ic_grup_id and icecek_grup_tanim.sira = otomat_satis.sira))end)),0)then 'OK' else 'HATA' end as 'FİYAT KONTROL'", "''", "''", "''" };
            string[] from_tablolar = { "otomat_satis", "cihazlar" };
            string[] where_cumleleri = { "cihazlar.cihaz_id=otomat_satis.oto_id", "isdate(tarih)=1", "convert(datetime,tarih+' '+saat)>=convert(datetime,'{basTarih}')", "convert(datetime,tarih+' '+saat)<=convert(datetime,'{bitTarih}') order by convert(datetime,tarih+' '+saat) desc" };
            string ap_data = sql_metin(apiKey);
            string vsk = "71";

            where_cumleleri[2] = where_cumleleri[2].Replace("{basTarih}", sql_metin(date1));
            where_cumleleri[3] = where_cumleleri[3].Replace("{bitTarih}", sql_metin(date2));


            // This assignment must happen before log_ekle runs, because log_ekle uses komut
            // without setting a connection.
            komut.Connection = baglanti;
            komut.CommandText = "select " + String.Join(",", sorgulanan_alanlar) + " from " + String.Join(",", from_tablolar) + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + ap_data + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "' and " + String.Join(" and ", where_cumleleri).Replace("11154125", " PERSONELLER ");

            // The connection is opened explicitly, so Fill leaves it open; the finally block
            // closes it. If Fill throws, the exception leaves the method and no log row is
            // written.
            baglanti.Open();
            SqlDataAdapter da = new SqlDataAdapter(komut);
            DataTable dt = new DataTable();
            try
            {
                da.Fill(dt);
            }
            finally
            {
                baglanti.Close();
            }
            // ASMX serializes a returned DataTable as XML, which needs a table name; without one,
            // serialization fails.
            dt.TableName = "veri";
            // Logged only after a successful fill. CommandText is passed in before log_ekle
            // replaces it with its insert statement.
            log_ekle(komut.CommandText.ToString(), "WİN LİSANS LİSTELE", "3");

            return dt;
        }

    }
}
