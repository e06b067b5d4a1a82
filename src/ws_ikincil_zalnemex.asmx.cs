/*
 * Exposes an ASMX SOAP service whose methods take text from a mobile client, splice it into T-SQL,
 * run it against the database named by the baglanti_zalnemex connection string, and return the
 * rows as a JSON array of models filled column by column. The login methods check user, phone
 * identity (dogrulama), app version code (vsk) and the serving machine's host name in one select.
 * The set_, islem_ and birlesmis methods wrap caller SQL in an IF EXISTS guard on the same phone
 * and version, while the plain select methods add those values as WHERE filters. Quotes travel as
 * the token /ust: it becomes a quote before execution, and quotes become /ust when a query is
 * copied into log_webservis or log_sorgu. Most methods write such a log row, with durum 1 or 0
 * marking the path taken.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Net.Http;

using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Net;
using System.Net.NetworkInformation;
using System.IO;
using System.Threading;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// The fields hold a connection, a command, a helper and the current query text. The three
    /// *_new report methods open baglanti themselves through komut, while all other database work
    /// goes through db. Every web method returns JsonConvert output of a List whose model fields
    /// get each column's ToString() by position, so the column order in the SQL decides which field
    /// receives which value, and a DBNull column arrives as an empty string.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class ws_ikincil_zalnemex : System.Web.Services.WebService
    {
        /// <summary>
        /// Built when the service object is created, from the baglanti_zalnemex entry of the
        /// connection-strings configuration; a missing entry makes the indexer return null and the
        /// .ConnectionString access throw before any method runs. Only the *_new methods open and
        /// close it, and their catch blocks call Close so a failed Fill does not leave it open.
        /// </summary>
        SqlConnection baglanti = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_zalnemex"].ConnectionString);
        /// <summary>
        /// Shared by the three *_new methods, each of which overwrites Connection, CommandText and
        /// CommandTimeout before use, so nothing set by one call carries meaning into the next.
        /// </summary>
        SqlCommand komut = new SqlCommand();
        /// <summary>
        /// Every read outside the *_new methods goes through GetDataTable_zalnemex, whose result is
        /// walked by its Rows, and every log write and side statement goes through cmd_zalnemex,
        /// whose result is never read.
        /// </summary>
        Fonksiyon db = new Fonksiyon();
        /// <summary>
        /// Query text of the current call, kept as a field so a catch block can log whatever text
        /// had been built when the exception hit, including a template whose brace tokens were only
        /// partly filled. al_ws_sorgu8 and al_ws_sorgu19 declare a local of the same name instead,
        /// and the plain get_ws_sorgu methods build their text inline without it.
        /// </summary>
        private string sorgu;

        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted T-SQL literal,
        /// e.g. a'b becomes a''b, and turns null into an empty string so later concatenation and
        /// Replace calls never meet a null. The login methods pass all four arguments through it;
        /// the other methods apply it to some arguments, or only inside their log rows.
        /// </summary>
        private static string SqlMetin(string deger)
        {
            return (deger ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Returns a constant without touching the database, though the field initialisers above
        /// still run when the service object is created.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }


        /// <summary>
        /// Returns one element per row of the login select, or [] when nothing matches or anything
        /// throws. When no row comes back, it registers the phone for the user (only if user name
        /// and password match personeller), removes duplicate phone rows and then logs. The success
        /// path, the no-row path and the catch path all write a log_webservis row with durum 1.
        /// </summary>
        [WebMethod]
        public string get_ws_login(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_login_model> item = new List<get_ws_login_model>();
            item.Clear();

            // All four arguments are quote-doubled before splicing, so sorgu contains the escaped
            // password; the masking Replace in the log rows searches for that same escaped form
            // and therefore still finds it, e.g. ab'c is matched as pass='ab''c'.
            k_adi = SqlMetin(k_adi);
            pass = SqlMetin(pass);
            dogrulama = SqlMetin(dogrulama);
            vsk = SqlMetin(vsk);

            try
            {
                // Only yetkiler and personeller are joined by a condition; the other tables are
                // narrowed by value alone (bilgi_id 4, phone, version, device_name equal to this
                // server's host name), so a match also needs a log_yet_cihaz row named after the
                // machine serving the request. Because the rest is a cross join, two matching
                // telefonlar or log_yet_cihaz rows return the same user twice and give two array
                // elements.
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=4 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'";
                // Acts as a flag: set to 1 by the first row read and then used to choose between
                // the plain log and the phone-registration path.
                int let = 0;
                // Columns are read by index, so the select list order fixes the mapping: column 0
                // adi goes to ws_adi and column 6 c_grup_id to ws_c_grup_id; adding a column in
                // the middle shifts every later field.
                foreach (DataRow row in db.GetDataTable_zalnemex(sorgu).Rows)
                {
                    item.Add(new get_ws_login_model()
                    {
                        ws_adi = row[0].ToString(),
                        ws_soyadi = row[1].ToString(),
                        ws_p_id = row[2].ToString(),
                        ws_y_id = row[3].ToString(),
                        ws_bilgi_adi = row[4].ToString(),
                        ws_gonder_update = row[5].ToString(),
                        ws_c_grup_id = row[6].ToString()
                    });
                    let = 1;
                }

                if (let == 1)
                {
                    // The stored text is sorgu with the password fragment masked, e.g. pass='abc'
                    // becomes pass='***', and then every quote turned into /ust so the whole query
                    // fits in one literal. p_id comes from a subquery on k_adi and pass and falls
                    // back to 0 when no user matches; date and time come from the server clock as
                    // dd.MM.yyyy and HH:mm:ss.
                    string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_zalnemex(kaydet);
                }
                else
                {
                    // Adds the phone as k_adi and vsk joined by an underscore (user1 with version
                    // 12 gives user1_12) together with the dogrulama value, but the WHERE EXISTS
                    // makes the insert add nothing unless k_adi and pass match a personeller row.
                    // With no column list, the two values fill telefonlar's insertable columns in
                    // table order.
                    db.cmd_zalnemex("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    // For every ph_bilgi now present more than once, deletes the row with the
                    // lowest tel_id, so a phone registered again keeps its newer row. The
                    // statement covers the whole table, not only this phone, and removes one row
                    // per value per run: three rows sharing a ph_bilgi become two.
                    db.cmd_zalnemex("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                    // Written with durum 1 like the success row; the p_id subquery still tells a
                    // known user with an unregistered phone (their id) from an unknown user (0).
                    string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_zalnemex(kaydet);
                }
            }
            catch (Exception exc)
            {
                // Any exception from the select, the row mapping or the log writes in the try
                // lands here and repeats registration, cleanup and logging; an exception raised
                // inside these three statements leaves the method, and the caller receives a SOAP
                // fault instead of JSON.
                db.cmd_zalnemex("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_zalnemex("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }

            // An empty list serialises as [], so the client sees the same empty array for no match
            // and for a caught failure.
            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Same flow as get_ws_login, but for the bilgi row with id 5 and with an extra ws_adi
        /// column from the joined tables; all three log paths still write durum 1.
        /// </summary>
        [WebMethod]
        public string get_ws_login1(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_login_model1> item = new List<get_ws_login_model1>();
            item.Clear();

            k_adi = SqlMetin(k_adi);
            pass = SqlMetin(pass);
            dogrulama = SqlMetin(dogrulama);
            vsk = SqlMetin(vsk);

            try
            {
                // ws_adi is unqualified, so exactly one of the six joined tables may hold a column
                // of that name; its position at index 5 moves gonder_update and c_grup_id to
                // indexes 6 and 7.
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,ws_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'";
                int let = 0;
                foreach (DataRow row in db.GetDataTable_zalnemex(sorgu).Rows)
                {
                    // ws_ws_adi takes column 5, the selected ws_adi, while ws_adi takes column 0,
                    // adi, so model field names do not follow the select order.
                    item.Add(new get_ws_login_model1()
                    {
                        ws_ws_adi = row[5].ToString(),
                        ws_adi = row[0].ToString(),
                        ws_soyadi = row[1].ToString(),
                        ws_p_id = row[2].ToString(),
                        ws_y_id = row[3].ToString(),
                        ws_bilgi_adi = row[4].ToString(),
                        ws_gonder_update = row[6].ToString(),
                        ws_c_grup_id = row[7].ToString()
                    });
                    let = 1;
                }

                if (let == 1)
                {
                    string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_zalnemex(kaydet);
                }
                else
                {
                    db.cmd_zalnemex("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    db.cmd_zalnemex("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                    string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_zalnemex(kaydet);
                }
            }
            catch (Exception exc)
            {
                db.cmd_zalnemex("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_zalnemex("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Same login flow, returning get_ws_sorgu_model8 with positional veri1 to veri8 and a
        /// shift window column. Unlike the two methods above, the no-row and catch paths log durum
        /// 0, leaving durum 1 for logins that returned rows.
        /// </summary>
        [WebMethod]
        public string get_ws_login2(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model8> item = new List<get_ws_sorgu_model8>();
            item.Clear();

            k_adi = SqlMetin(k_adi);
            pass = SqlMetin(pass);
            dogrulama = SqlMetin(dogrulama);
            vsk = SqlMetin(vsk);

            try
            {
                // SUBSTRING with start 0 and length 6 spans positions 0 to 5, and T-SQL keeps only
                // positions 1 to 5, so '08:30:00' gives '08:30' and the column reads e.g. '08:30 -
                // 18:00'. The correlated subquery must return at most one cihaz_gruplari row per
                // c_grup_id, and a null start or end time makes the whole value null, which
                // ToString turns into an empty veri6.
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat',gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'";
                int let = 0;
                foreach (DataRow row in db.GetDataTable_zalnemex(sorgu).Rows)
                {
                    // veri6 carries the shift window and veri7 and veri8 gonder_update and
                    // c_grup_id; the client reads them by position, not by name.
                    item.Add(new get_ws_sorgu_model8()
                    {
                        veri1 = row[0].ToString(),
                        veri2 = row[1].ToString(),
                        veri3 = row[2].ToString(),
                        veri4 = row[3].ToString(),
                        veri5 = row[4].ToString(),
                        veri6 = row[5].ToString(),
                        veri7 = row[6].ToString(),
                        veri8 = row[7].ToString(),
                    });
                    let = 1;
                }

                if (let == 1)
                {
                    string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_zalnemex(kaydet);
                }
                else
                {
                    db.cmd_zalnemex("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    db.cmd_zalnemex("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                    // durum 0 marks the no-row path here; registration and duplicate cleanup still
                    // ran before it.
                    string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                    db.cmd_zalnemex(kaydet);
                }
            }
            catch (Exception exc)
            {
                // In this catch the log row also carries durum 0, so for this method durum 1 only
                // ever follows a select that returned rows.
                db.cmd_zalnemex("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_zalnemex("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Extends get_ws_login2 with tel_vt_gunc, yet_arac_id and depo_id and pads the row to 19
        /// columns so it fits get_ws_sorgu_model19; durum is 1 only when rows came back.
        /// </summary>
        [WebMethod]
        public string get_ws_login3(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model19> item = new List<get_ws_sorgu_model19>();
            item.Clear();

            k_adi = SqlMetin(k_adi);
            pass = SqlMetin(pass);
            dogrulama = SqlMetin(dogrulama);
            vsk = SqlMetin(vsk);

            try
            {
                // Eleven real columns plus eight empty literals make the 19 that the mapping below
                // reads. With one literal fewer, row[18] would throw on the first row, the catch
                // would log durum 0, and the client would get [].
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat',gonder_update,c_grup_id,tel_vt_gunc,yet_arac_id,depo_id,'','','','','','','','' from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'";
                int let = 0;
                foreach (DataRow row in db.GetDataTable_zalnemex(sorgu).Rows)
                {
                    item.Add(new get_ws_sorgu_model19()
                    {
                        veri1 = row[0].ToString(),
                        veri2 = row[1].ToString(),
                        veri3 = row[2].ToString(),
                        veri4 = row[3].ToString(),
                        veri5 = row[4].ToString(),
                        veri6 = row[5].ToString(),
                        veri7 = row[6].ToString(),
                        veri8 = row[7].ToString(),
                        veri9 = row[8].ToString(),
                        veri10 = row[9].ToString(),
                        veri11 = row[10].ToString(),
                        veri12 = row[11].ToString(),
                        veri13 = row[12].ToString(),
                        veri14 = row[13].ToString(),
                        veri15 = row[14].ToString(),
                        veri16 = row[15].ToString(),
                        veri17 = row[16].ToString(),
                        veri18 = row[17].ToString(),
                        veri19 = row[18].ToString(),
                    });
                    // The flag is never reset, so once one row has been read the success log is
                    // written even if later rows exist in any number.
                    let = 1;
                }

                if (let == 1)
                {
                    string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_zalnemex(kaydet);
                }
                else
                {
                    db.cmd_zalnemex("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    db.cmd_zalnemex("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                    string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                    db.cmd_zalnemex(kaydet);
                }
            }
            catch (Exception exc)
            {
                db.cmd_zalnemex("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_zalnemex("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Same as get_ws_login3 with hotspot_durum added, so one fewer empty literal keeps the
        /// column count at 19.
        /// </summary>
        [WebMethod]
        public string get_ws_login4(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model19> item = new List<get_ws_sorgu_model19>();
            item.Clear();

            k_adi = SqlMetin(k_adi);
            pass = SqlMetin(pass);
            dogrulama = SqlMetin(dogrulama);
            vsk = SqlMetin(vsk);

            try
            {
                // Column layout: the eleven columns of get_ws_login3, then hotspot_durum at index
                // 11 (veri12), then seven '' pads at indexes 12 to 18.
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat',gonder_update,c_grup_id,tel_vt_gunc,yet_arac_id,depo_id,hotspot_durum,'','','','','','','' from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'";
                int let = 0;
                foreach (DataRow row in db.GetDataTable_zalnemex(sorgu).Rows)
                {
                    item.Add(new get_ws_sorgu_model19()
                    {
                        veri1 = row[0].ToString(),
                        veri2 = row[1].ToString(),
                        veri3 = row[2].ToString(),
                        veri4 = row[3].ToString(),
                        veri5 = row[4].ToString(),
                        veri6 = row[5].ToString(),
                        veri7 = row[6].ToString(),
                        veri8 = row[7].ToString(),
                        veri9 = row[8].ToString(),
                        veri10 = row[9].ToString(),
                        veri11 = row[10].ToString(),
                        veri12 = row[11].ToString(),
                        veri13 = row[12].ToString(),
                        veri14 = row[13].ToString(),
                        veri15 = row[14].ToString(),
                        veri16 = row[15].ToString(),
                        veri17 = row[16].ToString(),
                        veri18 = row[17].ToString(),
                        veri19 = row[18].ToString(),
                    });
                    let = 1;
                }

                if (let == 1)
                {
                    string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_zalnemex(kaydet);
                }
                else
                {
                    db.cmd_zalnemex("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    db.cmd_zalnemex("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                    string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                    db.cmd_zalnemex(kaydet);
                }
            }
            catch (Exception exc)
            {
                db.cmd_zalnemex("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_zalnemex("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Runs a select assembled from caller parts: alan1 is the column list, alan2 extra tables
        /// placed before telefonlar and android_aktif_versiyon, and alan3 a condition combined with
        /// AND with the phone and version filters. Only the first column reaches the client. There
        /// is no try block and no log row, so any failure surfaces as a SOAP fault.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu1(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model1> item = new List<get_ws_sorgu_model1>();
            item.Clear();

            // The text goes through Fonksiyon.telefon_kontrollu together with dogrulama and vsk,
            // and its return value is what GetDataTable_zalnemex receives. alan3 comes first in
            // the WHERE clause, so an OR inside it must be bracketed by the caller: a or b and
            // ph_bilgi=... groups as a or (b and ph_bilgi=...).
            foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'")).Rows)
            {
                item.Add(new get_ws_sorgu_model1()
                {
                    veri1 = row[0].ToString(),
                });
            }


            return JsonConvert.SerializeObject(item);
        }


        /// <summary>
        /// Records a stock fill for one device in a single T-SQL batch and returns one 'OK' element
        /// per inserted cihaz_stok_hareket row, or [] when the guard fails or anything throws.
        /// alan1 supplies the row source of the insert, alan2 the WHEN branches of the stock CASE,
        /// nereden the stock table to adjust, and fiyat_degistimi 1 also closes the device's
        /// pending price definitions.
        /// </summary>
        [WebMethod]
        public string set_ws_stok_hareket_ekle(string alan1, string alan2, string nereden, string cihaz_id, string dogrulama, string vsk, string p_id, string bugun, string busaat, string fiyat_degistimi)
        {
            List<get_ws_sorgu_model1> item = new List<get_ws_sorgu_model1>();
            item.Clear();

            try
            {
                // Brace tokens are filled below by plain string Replace. The guard lets the block
                // run only when telefonlar holds this phone, android_aktif_versiyon this version,
                // and log_yet_cihaz a row with the device name in the literal. Inside, OUTPUT 'OK'
                // emits one row per inserted row, the price update fills sale and purchase prices
                // on rows still lacking a purchase price (0 when no price row exists), and
                // son_dol_zaman gets the database time as dd.mm.yyyy hh:mi:ss from styles 104 and
                // 108.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\n\r\nBEGIN \r\nINSERT INTO cihaz_stok_hareket(cihaz_id,u_id,adet,p_id,tarih,saat,ilkgiris,sira,nereden,bas_tarih,bas_saat,har_tip) OUTPUT 'OK' {alan1} \r\nUPDATE cihaz_stok_hareket SET cihaz_stok_hareket.dol_u_satis_fiyat = isnull((select tl from urun_fiyat,firmalar,cihazlar where firmalar.f_id=cihazlar.f_id and firmalar.f_id=urun_fiyat.f_id and cihazlar.cihaz_id=cihaz_stok_hareket.cihaz_id and urun_fiyat.u_id=cihaz_stok_hareket.u_id),0),cihaz_stok_hareket.dol_u_alis_fiyat = isnull((select u_alis_fiyat from urunler where urunler.u_id=cihaz_stok_hareket.u_id),0) FROM cihaz_stok_hareket where dol_u_alis_fiyat is null  or dol_u_alis_fiyat is null\r\nupdate cihazlar set son_dol_zaman=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where cihaz_id={cihaz_id}\r\n\r\nif      {nereden}=-1        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id=(select arac_id from cihazlar where cihaz_id={cihaz_id}) insert into log_cihaz_stok_hareket_cikisdepo values({cihaz_id},'{bugun}','{busaat}',{p_id},ISNULL((select arac_id from cihazlar where cihaz_id={cihaz_id}),0)) end\r\nelse if {nereden}=0         begin update cihaz_dolap set adet= case {alan2}  ELSE adet end where cihaz_id={cihaz_id} end\r\nelse if {nereden}=99999999  begin update personel_depo set adet= case {alan2}  ELSE adet end where p_id={p_id} end\r\nelse                        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id={nereden} end\r\n\r\nif      {fiyat_degistimi}=1 begin update personel_urun_guncel_tanim set durum=1,p_id={p_id},tarih='{bugun}',saat='{busaat}' where cihaz_id={cihaz_id} and durum=0 end\r\n\r\nEND";
                // alan1 and alan2 arrive with /ust for each quote and get real quotes back before
                // splicing. alan1 must match the twelve-column insert list, as VALUES(...) or a
                // SELECT. alan2 is a run of WHEN ... THEN ... branches: when u_id=3 then adet-2
                // yields case when u_id=3 then adet-2 ELSE adet end, so rows not listed keep their
                // adet.
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                // nereden picks the store adjusted by the CASE: -1 is the depot of the device's
                // vehicle and also writes a log_cihaz_stok_hareket_cikisdepo row (vehicle 0 when
                // the device has none), 0 is the device's cihaz_dolap, 99999999 the depot of
                // personnel p_id, and any other value is used as an arac_id. long.Parse rejects
                // non-numeric text, e.g. x throws FormatException and the catch logs the
                // half-filled template with durum 0.
                sorgu = sorgu.Replace("{nereden}", long.Parse(nereden).ToString());
                sorgu = sorgu.Replace("{cihaz_id}", long.Parse(cihaz_id).ToString());
                // bugun and busaat sit inside quotes in the template, so they are quote-doubled
                // rather than parsed; they feed the cikisdepo row and the price-definition update.
                sorgu = sorgu.Replace("{bugun}", SqlMetin(bugun));
                sorgu = sorgu.Replace("{busaat}", SqlMetin(busaat));
                // Only the value 1 runs the personel_urun_guncel_tanim update, which turns the
                // device's durum 0 rows to 1 and stamps p_id, date and time; any other number
                // parses and skips it.
                sorgu = sorgu.Replace("{fiyat_degistimi}", long.Parse(fiyat_degistimi).ToString());
                // Replace runs in this order over the text that already holds alan1 and alan2, so
                // a brace token written literally inside those fragments, such as {cihaz_id}, is
                // filled by the later calls as well.
                sorgu = sorgu.Replace("{dogrulama}", SqlMetin(dogrulama));
                sorgu = sorgu.Replace("{vsk}", SqlMetin(vsk));
                sorgu = sorgu.Replace("{p_id}", long.Parse(p_id).ToString());

                // When the guard is false the batch yields no rows and the list stays empty, yet
                // the log below still records durum 1.
                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    item.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = row[0].ToString(),
                    });
                }

                // On this path p_id has already passed long.Parse, which throws on an empty
                // string, so it is numeric here; the empty-to-0 rule takes effect in the catch,
                // where SqlMetin also wraps p_id in quotes for the log.
                if (p_id == "") { p_id = "0"; }
                // The stored text is the fully substituted batch with quotes turned into /ust,
                // logged under the type OTOMAT DOLUM.
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + SqlMetin(p_id) + "','" + SqlMetin(dogrulama) + "','" + SqlMetin(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }
            catch (Exception exc)
            {
                if (p_id == "") { p_id = "0"; }
                // Logged with durum 0 and sorgu as it stood when the throw happened; if alan1 was
                // null, the Replace on it threw first and sorgu still holds the template with
                // every brace token unfilled.
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + SqlMetin(p_id) + "','" + SqlMetin(dogrulama) + "','" + SqlMetin(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }


        /// <summary>
        /// Same batch as set_ws_stok_hareket_ekle except that the insert list also names kay_tarih
        /// and kay_saat, so alan1 must supply fourteen values per row instead of twelve. Guard,
        /// stock CASE, nereden branches, price update and logging, including the OTOMAT DOLUM type,
        /// are the same.
        /// </summary>
        [WebMethod]
        public string set_ws_stok_hareket_ekle_offline(string alan1, string alan2, string nereden, string cihaz_id, string dogrulama, string vsk, string p_id, string bugun, string busaat, string fiyat_degistimi)
        {
            List<get_ws_sorgu_model1> item = new List<get_ws_sorgu_model1>();
            item.Clear();

            try
            {
                // kay_tarih and kay_saat come only from alan1, while son_dol_zaman is still set
                // from the database clock inside the batch.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\n\r\nBEGIN \r\nINSERT INTO cihaz_stok_hareket(cihaz_id,u_id,adet,p_id,tarih,saat,ilkgiris,sira,nereden,bas_tarih,bas_saat,har_tip,kay_tarih,kay_saat) OUTPUT 'OK' {alan1} \r\nUPDATE cihaz_stok_hareket SET cihaz_stok_hareket.dol_u_satis_fiyat = isnull((select tl from urun_fiyat,firmalar,cihazlar where firmalar.f_id=cihazlar.f_id and firmalar.f_id=urun_fiyat.f_id and cihazlar.cihaz_id=cihaz_stok_hareket.cihaz_id and urun_fiyat.u_id=cihaz_stok_hareket.u_id),0),cihaz_stok_hareket.dol_u_alis_fiyat = isnull((select u_alis_fiyat from urunler where urunler.u_id=cihaz_stok_hareket.u_id),0) FROM cihaz_stok_hareket where dol_u_alis_fiyat is null  or dol_u_alis_fiyat is null\r\nupdate cihazlar set son_dol_zaman=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where cihaz_id={cihaz_id}\r\n\r\nif      {nereden}=-1        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id=(select arac_id from cihazlar where cihaz_id={cihaz_id}) insert into log_cihaz_stok_hareket_cikisdepo values({cihaz_id},'{bugun}','{busaat}',{p_id},ISNULL((select arac_id from cihazlar where cihaz_id={cihaz_id}),0)) end\r\nelse if {nereden}=0         begin update cihaz_dolap set adet= case {alan2}  ELSE adet end where cihaz_id={cihaz_id} end\r\nelse if {nereden}=99999999  begin update personel_depo set adet= case {alan2}  ELSE adet end where p_id={p_id} end\r\nelse                        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id={nereden} end\r\n\r\nif      {fiyat_degistimi}=1 begin update personel_urun_guncel_tanim set durum=1,p_id={p_id},tarih='{bugun}',saat='{busaat}' where cihaz_id={cihaz_id} and durum=0 end\r\n\r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{nereden}", long.Parse(nereden).ToString());
                sorgu = sorgu.Replace("{cihaz_id}", long.Parse(cihaz_id).ToString());
                sorgu = sorgu.Replace("{bugun}", SqlMetin(bugun));
                sorgu = sorgu.Replace("{busaat}", SqlMetin(busaat));
                sorgu = sorgu.Replace("{fiyat_degistimi}", long.Parse(fiyat_degistimi).ToString());
                sorgu = sorgu.Replace("{dogrulama}", SqlMetin(dogrulama));
                sorgu = sorgu.Replace("{vsk}", SqlMetin(vsk));
                sorgu = sorgu.Replace("{p_id}", long.Parse(p_id).ToString());

                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    item.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = row[0].ToString(),
                    });
                }

                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + SqlMetin(p_id) + "','" + SqlMetin(dogrulama) + "','" + SqlMetin(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }
            catch (Exception exc)
            {
                // If the success log itself throws, this catch writes a second attempt with durum
                // 0, and the 'OK' rows already collected are still returned.
                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + SqlMetin(p_id) + "','" + SqlMetin(dogrulama) + "','" + SqlMetin(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }


        /// <summary>
        /// Inserts caller-defined values into a caller-named table inside the phone and version
        /// guard: alan1 is the table, optionally with a column list, and alan2 the comma-separated
        /// values of one row. One 'OK' element means the row went in; [] means the guard failed or
        /// the statement threw.
        /// </summary>
        [WebMethod]
        public string set_ws_ekle(string alan1, string alan2, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> item = new List<get_ws_sorgu_model1>();
            item.Clear();

            try
            {
                // OUTPUT 'OK' sits between alan1 and VALUES, so alan1 may hold only a table name
                // and column list; alan1 urunler(u_adi) with alan2 /ustx/ust gives INSERT INTO
                // urunler(u_adi) OUTPUT 'OK' VALUES ('x').
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\nBEGIN \r\nINSERT INTO {alan1} OUTPUT 'OK' VALUES ({alan2}) \r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);

                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    item.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = row[0].ToString(),
                    });
                }

                // p_id goes unquoted into the log's p_id column, so an empty value is first mapped
                // to 0; any other non-numeric text makes the log insert fail and sends control to
                // the catch, whose insert uses the same p_id.
                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }
            catch (Exception exc)
            {
                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Multi-row form of set_ws_ekle: alan2 is the whole row source placed after OUTPUT 'OK',
        /// such as VALUES (1,2),(3,4) or a SELECT, so two inserted rows give a two-element array.
        /// The log type is INSERT_PAKET.
        /// </summary>
        [WebMethod]
        public string set_ws_ekle_paket(string alan1, string alan2, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> item = new List<get_ws_sorgu_model1>();
            item.Clear();

            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\nBEGIN \r\nINSERT INTO {alan1} OUTPUT 'OK' {alan2} \r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);

                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    item.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = row[0].ToString(),
                    });
                }

                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }
            catch (Exception exc)
            {
                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Runs five caller-written statements, alan1 to alan5 in that order, inside one guarded
        /// block and returns the first column of the rows the batch yields. Calling Replace on a
        /// null alanN throws, so the catch logs the template with only the earlier fields filled;
        /// an empty string just leaves a blank line in the block. The log type is ÇOKLU İŞLEM(5).
        /// </summary>
        [WebMethod]
        public string islem_ws_5(string alan1, string alan2, string alan3, string alan4, string alan5, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> item = new List<get_ws_sorgu_model1>();
            item.Clear();

            try
            {
                // All five statements sit between the one BEGIN and END, so the guard decides for
                // all of them at once.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\nBEGIN \r\n{alan1}\r\n{alan2}\r\n{alan3}\r\n{alan4}\r\n{alan5}\r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan3}", alan3.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan4}", alan4.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan5}", alan5.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);

                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    item.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = row[0].ToString(),
                    });
                }

                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','ÇOKLU İŞLEM(5)'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }
            catch (Exception exc)
            {
                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','ÇOKLU İŞLEM(5)'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }


        /// <summary>
        /// Runs update alan1 set alan2 where alan3 inside the guard and returns one 'OK' per
        /// updated row: a WHERE matching three rows yields three elements, matching none yields [].
        /// The log type is UPDATE.
        /// </summary>
        [WebMethod]
        public string set_ws_guncelle(string alan1, string alan2, string alan3, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> item = new List<get_ws_sorgu_model1>();
            item.Clear();

            try
            {
                // T-SQL places OUTPUT after SET and before WHERE in an UPDATE, so alan2 must hold
                // only the assignment list and alan3 only the condition.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\nBEGIN \r\nupdate {alan1} set {alan2} OUTPUT 'OK' where {alan3} \r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan3}", alan3.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);

                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    item.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = row[0].ToString(),
                    });
                }

                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }
            catch (Exception exc)
            {
                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Updates one column from a CASE: alan2 names the column, used as both target and ELSE
        /// default, alan3 holds the WHEN branches and alan4 the WHERE. With adet and when u_id=3
        /// then 10 when u_id=4 then 0, matched rows with u_id 3 get 10 and u_id 4 get 0, while the
        /// rest keep adet yet still count as updated and add an 'OK'. The log type is UPDATE_PAKET.
        /// </summary>
        [WebMethod]
        public string set_ws_guncelle_paket(string alan1, string alan2, string alan3, string alan4, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> item = new List<get_ws_sorgu_model1>();
            item.Clear();

            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\nBEGIN \r\nupdate {alan1} set {alan2}= case {alan3} ELSE {alan2} end OUTPUT 'OK' where {alan4} \r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan3}", alan3.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan4}", alan4.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);

                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    item.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = row[0].ToString(),
                    });
                }

                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }
            catch (Exception exc)
            {
                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Two-column form of the assembled select that also joins log_yet_cihaz, requires
        /// device_name to equal this server's host name, and replaces the token 11154125 in alan3
        /// with PERSONELLER before running. Success and failure are both written to log_sorgu with
        /// the managed thread id and durum 1 or 0.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu2(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model2> item = new List<get_ws_sorgu_model2>();
            item.Clear();

            try
            {
                // Every occurrence of 11154125 in alan3 is replaced, including one inside a longer
                // number or a string literal; alan3 again comes first in the WHERE, so an OR in it
                // needs brackets.
                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where " + alan3.Replace("11154125", " PERSONELLER ") + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='"+ Dns.GetHostName() + "'")).Rows)
                {
                    item.Add(new get_ws_sorgu_model2()
                    {
                        veri1 = row[0].ToString(),
                        veri2 = row[1].ToString(),
                    });
                }

                // The logged text is rebuilt from the raw arguments rather than from the executed
                // query: it names neither log_yet_cihaz nor the device_name filter and keeps alan3
                // as sent, with each quote turned into /ust.
                db.cmd_zalnemex("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',1)");
            }
            catch (Exception exc)
            {
                // A null alan1, alan2, alan3, dogrulama or vsk throws on Replace here too, so such
                // a call leaves this catch and reaches the caller as a fault.
                db.cmd_zalnemex("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',0)");
            }


            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Three-column form of get_ws_sorgu1 with the same filters, no try block and no log; a
        /// select with fewer than three columns makes row[2] throw and the caller gets a fault.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu3(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model3> item = new List<get_ws_sorgu_model3>();
            item.Clear();

            foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'")).Rows)
            {
                item.Add(new get_ws_sorgu_model3()
                {
                    veri1 = row[0].ToString(),
                    veri2 = row[1].ToString(),
                    veri3 = row[2].ToString(),
                });
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Four-column form of the same assembled query; extra columns are ignored and missing ones
        /// throw out of the method.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu4(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {

            List<get_ws_sorgu_model4> item = new List<get_ws_sorgu_model4>();
            item.Clear();

            foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'")).Rows)
            {
                item.Add(new get_ws_sorgu_model4()
                {
                    veri1 = row[0].ToString(),
                    veri2 = row[1].ToString(),
                    veri3 = row[2].ToString(),
                    veri4 = row[3].ToString(),
                });
            }

            return JsonConvert.SerializeObject(item);
        }


        /// <summary>
        /// Five-column form of the same assembled query, again without a try block or log row.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu5(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {

            List<get_ws_sorgu_model5> item = new List<get_ws_sorgu_model5>();
            item.Clear();

            foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'")).Rows)
            {
                item.Add(new get_ws_sorgu_model5()
                {
                    veri1 = row[0].ToString(),
                    veri2 = row[1].ToString(),
                    veri3 = row[2].ToString(),
                    veri4 = row[3].ToString(),
                    veri5 = row[4].ToString(),
                });
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Six-column form of get_ws_sorgu2, with the same host-name filter, 11154125 replacement
        /// and log_sorgu rows.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu6(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model6> item = new List<get_ws_sorgu_model6>();
            item.Clear();
            try
            {
                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where " + alan3.Replace("11154125", " PERSONELLER ") + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'")).Rows)
                {
                    item.Add(new get_ws_sorgu_model6()
                    {
                        veri1 = row[0].ToString(),
                        veri2 = row[1].ToString(),
                        veri3 = row[2].ToString(),
                        veri4 = row[3].ToString(),
                        veri5 = row[4].ToString(),
                        veri6 = row[5].ToString(),
                    });
                }
                // If this log insert fails, the catch writes a durum 0 row and the rows already
                // read are still returned.
                db.cmd_zalnemex("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',1)");
            }
            catch (Exception exc)
            {
                db.cmd_zalnemex("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',0)");
            }
            return JsonConvert.SerializeObject(item);
        }


        /// <summary>
        /// Queues a command for a device and forwards it over HTTP. alan1 is the cihaz_id and alan2
        /// the command text; the row stores the device's vend_mac and telemetri_ayar tel_pass, each
        /// 'HATA' when missing, plus the database time as dd.mm.yyyy hh:mi:ss. The HTTP call runs
        /// after the guarded insert whatever the guard decided, and its failure is logged
        /// separately without changing the returned elements.
        /// </summary>
        [WebMethod]
        public string set_ws_komut(string alan1, string alan2, string dogrulama, string vsk, string uye_id)
        {
            List<get_ws_sorgu_model1> item = new List<get_ws_sorgu_model1>();
            item.Clear();

            try
            {
                // cihaz_id appears three times and uye_id once, both unquoted, so each must be
                // numeric SQL text; komut sits inside quotes and the new row starts with durum 0.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\nBEGIN \r\nINSERT INTO telemetri_komut(cihaz_id,uye_id,telemetri_mac,ph_bilgi,tel_pass,komut,durum,kay_tarih) OUTPUT 'OK' VALUES ({cihaz_id},{uye_id},ISNULL((select vend_mac from cihazlar where cihazlar.cihaz_id={cihaz_id}),'HATA'),'{dogrulama}',ISNULL((select tel_pass from telemetri_ayar where cihaz_id={cihaz_id}),'HATA'),'{komut}',0,(select convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108))) \r\nEND";
                sorgu = sorgu.Replace("{cihaz_id}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{komut}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{uye_id}", uye_id);

                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    item.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = row[0].ToString(),
                    });
                }

                try
                {
                    // The GET URL is the remoteme_url app setting followed by a fixed path with
                    // alan1 and alan2 as sent, without the /ust conversion used for SQL; the
                    // response body is never read, only closed. A missing app setting leaves just
                    // the path, which WebRequest.Create rejects as a relative URI, landing in the
                    // inner catch.
                    WebRequest request = WebRequest.Create(ConfigurationManager.AppSettings["remoteme_url"] + "/api/~<api-token>/rest/v1/variable/set/variableValue/" + alan1 + "/TEXT/" + alan2 + "/");
                    request.Method = "GET";
                    WebResponse response = request.GetResponse();
                    response.Close();
                }
                catch (Exception exc)
                {
                    // Records the HTTP failure as REMOTEME with durum 0, with alan1 and alan2
                    // joined by a space as the text, and lets the method carry on, so one call can
                    // leave two rows: this one and the durum 1 row below.
                    if (uye_id == "") { uye_id = "0"; }
                    string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SqlMetin(alan1 + " " + alan2) + "','REMOTEME','" + SqlMetin(uye_id) + "','" + SqlMetin(dogrulama) + "','" + SqlMetin(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                    db.cmd_zalnemex(kaydet);
                }

                if (uye_id == "") { uye_id = "0"; }
                // uye_id is written unquoted into the p_id column, so an empty value is first
                // turned into 0.
                string kaydet2 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','REMOTEME'," + uye_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet2);
            }
            catch (Exception exc)
            {
                if (uye_id == "") { uye_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','REMOTEME'," + uye_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Seven-column assembled select with the host-name filter; alan3 comes last in the WHERE,
        /// after the phone, version and host filters, so an unbracketed OR in it lets its right
        /// side match without those three. No 11154125 replacement happens here, and results are
        /// logged to log_sorgu.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu7(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {

            List<get_ws_sorgu_model7> item = new List<get_ws_sorgu_model7>();
            item.Clear();

            try
            {
                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "' and " + alan3)).Rows)
                {
                    item.Add(new get_ws_sorgu_model7()
                    {
                        veri1 = row[0].ToString(),
                        veri2 = row[1].ToString(),
                        veri3 = row[2].ToString(),
                        veri4 = row[3].ToString(),
                        veri5 = row[4].ToString(),
                        veri6 = row[5].ToString(),
                        veri7 = row[6].ToString(),
                    });
                }
                db.cmd_zalnemex("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',1)");
            }
            catch (Exception exc)
            {
                db.cmd_zalnemex("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',0)");
            }
            return JsonConvert.SerializeObject(item);
        }


        /// <summary>
        /// Eight-column form of get_ws_sorgu7 that also replaces 11154125 in alan3; the log_sorgu
        /// text keeps alan3 unreplaced and places it before the phone filter, the reverse of the
        /// executed order.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu8(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {

            List<get_ws_sorgu_model8> item = new List<get_ws_sorgu_model8>();
            item.Clear();

            try
            {
                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "' and " + alan3.Replace("11154125", " PERSONELLER "))).Rows)
                {
                    item.Add(new get_ws_sorgu_model8()
                    {
                        veri1 = row[0].ToString(),
                        veri2 = row[1].ToString(),
                        veri3 = row[2].ToString(),
                        veri4 = row[3].ToString(),
                        veri5 = row[4].ToString(),
                        veri6 = row[5].ToString(),
                        veri7 = row[6].ToString(),
                        veri8 = row[7].ToString(),
                    });
                }
                db.cmd_zalnemex("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',1)");
            }
            catch (Exception exc)
            {
                db.cmd_zalnemex("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',0)");
            }

            return JsonConvert.SerializeObject(item);
        }


        /// <summary>
        /// Runs the same query as get_ws_sorgu8 but logs to log_webservis as SELECT with the
        /// caller's p_id. The text goes into a local sorgu built before the try, so a null alan3
        /// throws there and reaches the caller as a fault instead of being logged. Both the success
        /// and catch paths write durum 1.
        /// </summary>
        [WebMethod]
        public string al_ws_sorgu8(string alan1, string alan2, string alan3, string dogrulama, string vsk, string p_id)
        {

            List<get_ws_sorgu_model8> item = new List<get_ws_sorgu_model8>();
            item.Clear();

            string sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "' and " + alan3.Replace("11154125", " PERSONELLER ");
            try
            {
                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    item.Add(new get_ws_sorgu_model8()
                    {
                        veri1 = row[0].ToString(),
                        veri2 = row[1].ToString(),
                        veri3 = row[2].ToString(),
                        veri4 = row[3].ToString(),
                        veri5 = row[4].ToString(),
                        veri6 = row[5].ToString(),
                        veri7 = row[6].ToString(),
                        veri8 = row[7].ToString(),
                    });
                }

                if (p_id == "") { p_id = "0"; }
                // p_id is unquoted; a non-numeric value such as abc makes this insert fail, and
                // the identical insert in the catch then fails too and leaves the method as a
                // fault.
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }
            catch (Exception exc)
            {
                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Nineteen-column form of al_ws_sorgu8 with the same local query, 11154125 replacement and
        /// SELECT logging; the select must return at least 19 columns.
        /// </summary>
        [WebMethod]
        public string al_ws_sorgu19(string alan1, string alan2, string alan3, string dogrulama, string vsk, string p_id)
        {

            List<get_ws_sorgu_model19> item = new List<get_ws_sorgu_model19>();
            item.Clear();

            string sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "' and " + alan3.Replace("11154125", " PERSONELLER ");
            try
            {
                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    item.Add(new get_ws_sorgu_model19()
                    {
                        veri1 = row[0].ToString(),
                        veri2 = row[1].ToString(),
                        veri3 = row[2].ToString(),
                        veri4 = row[3].ToString(),
                        veri5 = row[4].ToString(),
                        veri6 = row[5].ToString(),
                        veri7 = row[6].ToString(),
                        veri8 = row[7].ToString(),
                        veri9 = row[8].ToString(),
                        veri10 = row[9].ToString(),
                        veri11 = row[10].ToString(),
                        veri12 = row[11].ToString(),
                        veri13 = row[12].ToString(),
                        veri14 = row[13].ToString(),
                        veri15 = row[14].ToString(),
                        veri16 = row[15].ToString(),
                        veri17 = row[16].ToString(),
                        veri18 = row[17].ToString(),
                        veri19 = row[18].ToString(),
                    });
                }

                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }
            catch (Exception exc)
            {
                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }


        /// <summary>
        /// Runs alan1 UNION alan2 inside the guard; both must be selects with the same column
        /// count, and UNION drops duplicate rows across the two, so two identical rows become one
        /// element. alan1 and alan2 are used as sent, with no /ust conversion, and only the first
        /// eight columns are read. The log type is SELECT_BİRLEŞMİŞ.
        /// </summary>
        [WebMethod]
        public string get_ws_birlesmis_sorgu8(string alan1, string alan2, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model8> item = new List<get_ws_sorgu_model8>();
            item.Clear();

            try
            {
                // The parts are concatenated before the {dogrulama} and {vsk} replaces, so those
                // tokens written inside alan1 or alan2 are filled too; an ORDER BY at the end of
                // alan2 applies to the whole UNION.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar, android_aktif_versiyon, log_yet_cihaz WHERE ph_bilgi = '{dogrulama}' and android_aktif_versiyon.versiyon_kodu = '{vsk}' and device_name = 'ns1CAC6CC1EBD16') \r\n\r\nBEGIN\r\n" + alan1 + " UNION " + alan2 + " END";
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);


                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    item.Add(new get_ws_sorgu_model8()
                    {
                        veri1 = row[0].ToString(),
                        veri2 = row[1].ToString(),
                        veri3 = row[2].ToString(),
                        veri4 = row[3].ToString(),
                        veri5 = row[4].ToString(),
                        veri6 = row[5].ToString(),
                        veri7 = row[6].ToString(),
                        veri8 = row[7].ToString(),
                    });
                }

                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }
            catch (Exception exc)
            {
                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Runs the caller's alan1 inside the guard after a fixed update that copies kay_tarih and
        /// kay_saat into tarih and saat for every otomat_Satis row whose tarih ISDATE rejects. This
        /// write happens on every call before alan1 runs, so alan1 already sees the replaced dates;
        /// eight columns of its result are returned.
        /// </summary>
        [WebMethod]
        public string get_ws_birlesmis_sorgu8_maps(string alan1, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model8> item = new List<get_ws_sorgu_model8>();
            item.Clear();

            try
            {
                // ISDATE judges tarih under the session's language and date-format settings, so
                // whether a given text counts as a date, and is overwritten, depends on those
                // settings.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar, android_aktif_versiyon, log_yet_cihaz WHERE ph_bilgi = '{dogrulama}' and android_aktif_versiyon.versiyon_kodu = '{vsk}' and device_name = 'ns1CAC6CC1EBD16') \r\n\r\nBEGIN\r\n\r\nupdate otomat_Satis set tarih=kay_tarih,saat=kay_Saat where isdate(tarih)=0\r\n\r\n" + alan1 + " END";
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);


                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    item.Add(new get_ws_sorgu_model8()
                    {
                        veri1 = row[0].ToString(),
                        veri2 = row[1].ToString(),
                        veri3 = row[2].ToString(),
                        veri4 = row[3].ToString(),
                        veri5 = row[4].ToString(),
                        veri6 = row[5].ToString(),
                        veri7 = row[6].ToString(),
                        veri8 = row[7].ToString(),
                    });
                }

                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }
            catch (Exception exc)
            {
                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }


        /// <summary>
        /// Same date update and caller select as get_ws_birlesmis_sorgu8_maps, read into 19
        /// columns, so alan1 must return at least that many.
        /// </summary>
        [WebMethod]
        public string get_ws_birlesmis_sorgu19_maps(string alan1, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model19> item = new List<get_ws_sorgu_model19>();
            item.Clear();

            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar, android_aktif_versiyon, log_yet_cihaz WHERE ph_bilgi = '{dogrulama}' and android_aktif_versiyon.versiyon_kodu = '{vsk}' and device_name = 'ns1CAC6CC1EBD16') \r\n\r\nBEGIN\r\n\r\nupdate otomat_Satis set tarih=kay_tarih,saat=kay_Saat where isdate(tarih)=0\r\n\r\n" + alan1 + " END";
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);


                foreach (DataRow row in db.GetDataTable_zalnemex(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    item.Add(new get_ws_sorgu_model19()
                    {
                        veri1 = row[0].ToString(),
                        veri2 = row[1].ToString(),
                        veri3 = row[2].ToString(),
                        veri4 = row[3].ToString(),
                        veri5 = row[4].ToString(),
                        veri6 = row[5].ToString(),
                        veri7 = row[6].ToString(),
                        veri8 = row[7].ToString(),
                        veri9 = row[8].ToString(),
                        veri10 = row[9].ToString(),
                        veri11 = row[10].ToString(),
                        veri12 = row[11].ToString(),
                        veri13 = row[12].ToString(),
                        veri14 = row[13].ToString(),
                        veri15 = row[14].ToString(),
                        veri16 = row[15].ToString(),
                        veri17 = row[16].ToString(),
                        veri18 = row[17].ToString(),
                        veri19 = row[18].ToString(),
                    });
                }

                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }
            catch (Exception exc)
            {
                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Builds a fixed map report: one row per device with c_nsiz_id 1 and c_gizlimi 0, carrying
        /// firm, region, model and type names, a stock percentage, the 'KALAN BARDAK' count, the
        /// number of distinct sale hours over two weeks, coordinates, today's sales count, a reader
        /// status, and minutes since the last telemetry and the last sale. It runs on the shared
        /// komut and baglanti instead of db, then logs the whole batch to log_webservis.
        /// </summary>
        [WebMethod]
        public string get_ws_birlesmis_sorgu19_maps_new(string alan1, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model19> item = new List<get_ws_sorgu_model19>();
            item.Clear();

            try
            {
                // #veri sums otomat_Satis_stok_recete adet per device and product since the
                // device's son_dol_zaman, #veri_satis counts otomat_Satis rows per device and
                // product since then, and #veri_sure holds minutes since each device's latest
                // sale; all three cover c_nsiz_id 1 devices and are dropped at the end. The text
                // dates are compared through convert(datetime, ...), so a row whose text does not
                // convert stops the whole batch.
                sorgu = @"CREATE TABLE #veri (oto_id int,u_id int,adet int)
INSERT INTO #veri (oto_id,u_id,adet)
SELECT
    os.oto_id,
    os.u_id,
	sum(os.adet)
FROM
    otomat_Satis_stok_recete os
JOIN
    cihazlar c ON os.oto_id = c.cihaz_id
WHERE
    convert(datetime,CONCAT(os.tarih, ' ', os.saat)) > convert(datetime,c.son_dol_zaman) and c.c_nsiz_id=1
	group by os.oto_id,os.u_id


CREATE TABLE #veri_satis (oto_id int,u_id int,adet int)
INSERT INTO #veri_satis (oto_id,u_id,adet)
SELECT
    os.oto_id,
    os.u_id,
	count(os.oto_id)
FROM
    otomat_Satis os
JOIN
    cihazlar c ON os.oto_id = c.cihaz_id
WHERE
    convert(datetime,CONCAT(os.kay_tarih, ' ', os.kay_saat)) > convert(datetime,c.son_dol_zaman) and c.c_nsiz_id=1
	group by os.oto_id,os.u_id



CREATE TABLE #veri_sure (oto_id int,sure nvarchar(20))
INSERT INTO #veri_sure (oto_id,sure)
SELECT
    os.oto_id,
    datediff(minute,max(convert(datetime,os.kay_tarih+' '+os.kay_saat)),getdate())
FROM
    otomat_Satis os
JOIN
    cihazlar c ON os.oto_id = c.cihaz_id
WHERE
    c.c_nsiz_id=1
	group by os.oto_id


declare @ilk_tarih nvarchar(20) 
   set @ilk_tarih=convert(nvarchar(20),dateadd(week,-2,getdate()),104)

select 
C1.cihaz_id as 'OT.NUM',
(select f_Adi from firmalar,cihazlar where firmalar.f_id=cihazlar.f_id and cihazlar.cihaz_id=C1.cihaz_id) as 'FİRMA ADI',
c_bolge_ad AS 'BÖLGE ADI',
(select c_model_adi from cihaz_model where cihaz_model.c_model_id=C1.c_model_id) as 'MODEL ADI',
(select c_tip_adi from cihaz_tip where cihaz_tip.c_tip_id=C1.c_tip_id) as 'CİHAZ TİP',

(case when C1.c_nsiz_id=1 then 
(case when C1.c_tip_id=1 then
(isnull(convert(decimal(18,2),(convert(decimal(18,4),isnull((select sum(spiral_tip) from cihaz_depo where cihaz_depo.cihaz_id=C1.cihaz_id and cihaz_depo.u_id=7),0))-convert(decimal(18,4),isnull((select sum(adet) from #veri_satis where #veri_satis.oto_id=C1.cihaz_id),0)))/nullif(convert(decimal(18,4),nullif((select sum(spiral_tip) from cihaz_depo where cihaz_depo.cihaz_id=C1.cihaz_id and cihaz_depo.u_id=7),1)),0)*100),0))
else
(isnull(convert(decimal(18,2),(convert(decimal(18,4),isnull((select sum(spiral_tip) from cihaz_depo where cihaz_depo.cihaz_id=C1.cihaz_id),0))-convert(decimal(18,4),isnull((select sum(adet) from #veri_satis where #veri_satis.oto_id=C1.cihaz_id),0)))/nullif(convert(decimal(18,4),nullif((select sum(spiral_tip) from cihaz_depo where cihaz_depo.cihaz_id=C1.cihaz_id),1)),0)*100),0))
end)
else
0
end)
as 'STOK',

(isnull((select sum(spiral_tip) from cihaz_depo where cihaz_depo.u_id=7 and cihaz_depo.cihaz_id=C1.cihaz_id),0)-isnull((select sum(adet) from #veri where #veri.u_id=7 and #veri.oto_id=C1.cihaz_id),0)) AS 'KALAN BARDAK',

'0' as 'GÜN SONU TAHMİNİ SATIŞ (AD)',

(select count(adet) from
(select oto_id,CAST(SUBSTRING(convert(nvarchar(20),convert(datetime,kay_saat),108), 1, 2) AS nvarchar(20))+':00' as 'saat' ,
count(oto_id) as 'adet'
from otomat_satis where 
oto_id=C1.cihaz_id and convert(datetime,kay_tarih)>convert(datetime,@ilk_tarih) 
group by oto_id,CAST(SUBSTRING(convert(nvarchar(20),convert(datetime,kay_saat),108), 1, 2) AS nvarchar(20))) d) as 'Ç.SAATİ SAYISI',

'10' AS 'KALAN SÜRE(GÜN)',

SUBSTRING(C1.cihaz_konum, 1, CHARINDEX(',', C1.cihaz_konum) - 1) AS 'lat',
SUBSTRING(C1.cihaz_konum, CHARINDEX(',', C1.cihaz_konum) + 1, LEN(C1.cihaz_konum)) AS 'lng',

(select count(oto_id) from otomat_satis O2 where O2.oto_id=C1.cihaz_id and convert(nvarchar(20),convert(datetime,O2.kay_tarih),104)=convert(nvarchar(20),getdate(),104)) as 'bugunadet',

CASE WHEN (case when C1.c_nsiz_id=1 then
(case when (select top 1 T2.kay_tarih+' '+T2.kay_saat from telemetri_durum T2 where T2.cihaz_id=C1.cihaz_id order by convert(datetime,kay_tarih+' '+kay_saat) desc) is null
THEN '' ELSE
convert(nvarchar(20),DATEDIFF(minute,(select top 1 T2.kay_tarih+' '+T2.kay_saat from telemetri_durum T2 where T2.cihaz_id=C1.cihaz_id order by convert(datetime,kay_tarih+' '+kay_saat) desc),getdate())) END)
else '' end)<45 THEN 
(case when C1.c_nsiz_id=1 then (case when REPLACE((select top 1 T2.mdbdurum from telemetri_durum T2 where T2.cihaz_id=C1.cihaz_id order by convert(datetime,kay_tarih+' '+kay_saat) desc),'İ','I') like '%AKTIF%'
then '(03) AKTIF'
ELSE
(case when REPLACE((select top 1 T2.mdbdurum from telemetri_durum T2 where T2.cihaz_id=C1.cihaz_id order by convert(datetime,kay_tarih+' '+kay_saat) desc),'İ','I') like '%PASIF%'
then '(02) PASIF' ELSE '(04) TANIMSIZ' end ) end) else '(04) TANIMSIZ' end )
ELSE
'(01) BAĞLANTI YOK' END AS 'MDBDURUM',
case when C1.c_nsiz_id=1 then
(case when (select top 1 T2.kay_tarih+' '+T2.kay_saat from telemetri_durum T2 where T2.cihaz_id=C1.cihaz_id order by convert(datetime,kay_tarih+' '+kay_saat) desc) is null
THEN '' ELSE
convert(nvarchar(20),DATEDIFF(minute,(select top 1 T2.kay_tarih+' '+T2.kay_saat from telemetri_durum T2 where T2.cihaz_id=C1.cihaz_id order by convert(datetime,kay_tarih+' '+kay_saat) desc),getdate()))+' dk' END)
else '' end as 'BAGLANTI',
(select sure+' dk' from #veri_sure where #veri_sure.oto_id=C1.cihaz_id) as 'SATIŞ',
'','',''
from 
cihazlar C1
where 
c_nsiz_id=1 and C1.c_gizlimi=0 group by C1.son_dol_zaman,c_nsiz_id,cihaz_id,c_model_id,c_tip_id,cihaz_konum,c_bolge_ad

order by 'MDBDURUM' asc

drop table #veri
drop table #veri_satis
drop table #veri_sure";
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);

                // The temp tables live in this connection's session, so the whole batch goes in
                // one command for the report select to see them.
                komut.Connection = baglanti;
                komut.CommandText = sorgu;
                // CommandTimeout counts seconds, so 600000 allows about 6.9 days (600000 / 86400)
                // before the client library gives up.
                komut.CommandTimeout = 600000;
                baglanti.Open();
                SqlDataAdapter da = new SqlDataAdapter(komut);
                DataTable dt = new DataTable();
                da.Fill(dt);
                baglanti.Close();



                // veri6 (STOK) is capacity minus sales since the last fill, over capacity, times
                // 100, with capacity the summed cihaz_depo spiral_tip of u_id 7 when c_tip_id is 1
                // and of all products otherwise: capacity 200 with 50 sales gives 75.00. veri7 is
                // u_id 7 capacity minus its #veri usage. veri9 counts distinct hours of day with
                // sales since @ilk_tarih, two weeks back, so sales at 09:10 and 09:50 on different
                // days count once and the value tops out at 24.
                foreach (DataRow row in dt.Rows)
                {
                    // veri11 and veri12 split cihaz_konum at its first comma, so 41.0,29.0 gives
                    // 41.0 and 29.0; a value with no comma makes SUBSTRING's length -1 and fails
                    // the batch. veri14 is (03) AKTIF or (02) PASIF by the latest telemetri_durum
                    // mdbdurum text (İ read as I) when that row is under 45 minutes old, else (04)
                    // TANIMSIZ, and (01) BAĞLANTI YOK at 45 or more. No telemetry gives '' for the
                    // age, converted to 0 for the < 45 test, so such a device shows (04) TANIMSIZ.
                    item.Add(new get_ws_sorgu_model19()
                    {
                        veri1 = row[0].ToString(),
                        veri2 = row[1].ToString(),
                        veri3 = row[2].ToString(),
                        veri4 = row[3].ToString(),
                        veri5 = row[4].ToString(),
                        veri6 = row[5].ToString(),
                        veri7 = row[6].ToString(),
                        veri8 = row[7].ToString(),
                        veri9 = row[8].ToString(),
                        veri10 = row[9].ToString(),
                        veri11 = row[10].ToString(),
                        veri12 = row[11].ToString(),
                        veri13 = row[12].ToString(),
                        veri14 = row[13].ToString(),
                        veri15 = row[14].ToString(),
                        veri16 = row[15].ToString(),
                        veri17 = row[16].ToString(),
                        veri18 = row[17].ToString(),
                        veri19 = row[18].ToString(),
                    });
                }

                if (p_id == "") { p_id = "0"; }
                // The whole report batch is stored with quotes as /ust, so every call adds a long
                // row; durum 1 marks a Fill that completed.
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }
            catch (Exception exc)
            {
                // Close runs before logging so a failed Open or Fill still frees the shared
                // connection; Close on a connection that never opened does nothing.
                baglanti.Close();
                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Returns one row per product of a device's icecek_grup_tanim group: name, unit, last fill
        /// time, remaining stock, a daily sales estimate, today's usage and a fill percentage.
        /// alan1 is the device id and passes through long.Parse, so non-numeric text throws into
        /// the catch; the query runs on the shared komut and baglanti like the map report.
        /// </summary>
        [WebMethod]
        public string get_ws_birlesmis_sorgu19_maps_detay_new(string alan1, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model8> item = new List<get_ws_sorgu_model8>();
            item.Clear();

            try
            {
                // Products come from icecek_recete rows whose ic_grup_id and sira match an
                // icecek_grup_tanim row of the device's ic_grup_id, and grouping by son_dol_zaman,
                // cihaz_id and u_id leaves one row per product even when several positions use it.
                // KALANSTOK is the product's summed spiral_tip minus otomat_satis_stok_recete adet
                // between son_dol_zaman and now: 40 and 10 give 30.
                sorgu = "select \r\n(select u_adi from urunler where urunler.u_id=icecek_recete.u_id) as 'ÜRÜN ADI',\r\n(select u_birim_tip_adi from urunler,urun_birim_tip where urun_birim_tip.u_birim_tip_id=urunler.gr_tip and urunler.u_id=icecek_recete.u_id) as 'BİRİM',\r\nC1.son_dol_zaman as 'FULLEME ZAMANI',\r\n\r\n(isnull((select sum(spiral_tip) from cihaz_depo where cihaz_depo.u_id=icecek_recete.u_id and cihaz_depo.cihaz_id=C1.cihaz_id),0)-isnull((select sum(adet) from otomat_satis_stok_recete where otomat_satis_stok_recete.u_id=icecek_recete.u_id and otomat_satis_stok_recete.oto_id=C1.cihaz_id and convert(datetime,otomat_satis_stok_recete.tarih+' '+otomat_satis_stok_recete.saat) between convert(datetime,C1.son_dol_zaman) and getdate()),0)) AS 'KALANSTOK',\r\n\r\nisnull(convert(decimal(18,2),((select convert(decimal(18,2),sum(adet)) as '1 GÜNLÜK ADET' from\r\n(select \r\noto_id,\r\nCAST(SUBSTRING(convert(nvarchar(20),convert(datetime,saat),108), 1, 2) AS nvarchar(20))+':00' as 'saat' ,\r\ncount(oto_id) as 'adet'\r\nfrom otomat_satis_stok_recete where otomat_satis_stok_recete.u_id=icecek_recete.u_id and \r\noto_id=C1.cihaz_id and convert(datetime,tarih) between convert(nvarchar(20),dateadd(week,-2,getdate()),104) and dateadd(day,-1,getdate())\r\ngroup by oto_id,CAST(SUBSTRING(convert(nvarchar(20),convert(datetime,saat),108), 1, 2) AS nvarchar(20))) veri)\r\n/\r\n(select top 1 ROW_NUMBER() OVER(ORDER BY tarih ASC) AS rowNum from otomat_satis O2 where O2.oto_id=C1.cihaz_id and convert(datetime,O2.tarih) between convert(nvarchar(20),dateadd(week,-2,getdate()),104) and getdate() group by O2.tarih order by rowNum desc))),0) as 'GÜN SONU TAHMİNİ SATIŞ (AD)',\r\n\r\nisnull((select sum(adet) from otomat_satis_stok_recete where otomat_satis_stok_recete.oto_id=C1.cihaz_id and otomat_satis_stok_recete.u_id=icecek_recete.u_id and convert(datetime,otomat_satis_stok_recete.tarih)=convert(datetime,convert(nvarchar(20),getdate(),104))),0) as 'SATILAN',\r\n\r\nisnull(convert(decimal(18,2),(((isnull((select spiral_tip from cihaz_depo where cihaz_depo.cihaz_id=C1.cihaz_id and cihaz_depo.u_id=icecek_recete.u_id),0))\r\n-\r\nisnull((select sum(adet) from otomat_satis_stok_recete where otomat_satis_stok_recete.oto_id=C1.cihaz_id and otomat_satis_stok_recete.u_id=icecek_recete.u_id and convert(datetime,otomat_satis_stok_recete.tarih+' '+otomat_satis_stok_recete.saat) between convert(datetime,C1.son_dol_zaman) and getdate()),0))\r\n/\r\nnullif((select spiral_tip from cihaz_depo where cihaz_depo.cihaz_id=C1.cihaz_id and cihaz_depo.u_id=icecek_recete.u_id),0))*100),0) as 'doluluk',\r\n''\r\nfrom \r\ncihazlar C1,icecek_grup_tanim,icecek_recete\r\nwhere \r\nicecek_grup_tanim.ic_grup_id=icecek_recete.ic_grup_id and \r\nicecek_grup_tanim.sira=icecek_recete.sira and\r\nC1.ic_grup_id=icecek_grup_tanim.ic_grup_id and C1.cihaz_id=" + long.Parse(alan1)+" group by C1.son_dol_zaman,cihaz_id,icecek_recete.u_id order by 'ÜRÜN ADI' asc";
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);

                komut.Connection = baglanti;
                komut.CommandText = sorgu;
                komut.CommandTimeout = 600000;
                baglanti.Open();
                SqlDataAdapter da = new SqlDataAdapter(komut);
                DataTable dt = new DataTable();
                da.Fill(dt);
                baglanti.Close();

                // veri5 counts usage rows from two weeks ago up to yesterday, grouped per hour and
                // summed, divided by the number of distinct otomat_satis dates in the window up to
                // now: 140 rows over 14 sale days gives 10.00, and no sale days leave a null
                // divisor and 0. veri6 is today's adet sum, and veri7 is remaining over spiral_tip
                // times 100, so 30 of 40 gives 75.00; those spiral_tip reads are not summed, so a
                // second cihaz_depo row for the same device and product fails the query.
                foreach (DataRow row in dt.Rows)
                {
                    item.Add(new get_ws_sorgu_model8()
                    {
                        veri1 = row[0].ToString(),
                        veri2 = row[1].ToString(),
                        veri3 = row[2].ToString(),
                        veri4 = row[3].ToString(),
                        veri5 = row[4].ToString(),
                        veri6 = row[5].ToString(),
                        veri7 = row[6].ToString(),
                        veri8 = row[7].ToString(),
                    });
                }

                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }
            catch (Exception exc)
            {
                // Closing before the durum 0 log row frees the shared connection even when
                // long.Parse or Fill threw.
                baglanti.Close();
                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }

        /// <summary>
        /// Rebuilds telemetri_durum_zaman_log for every c_nsiz_id 1 device and returns one
        /// 19-column row per device with status and elapsed-time fields, the count and amount
        /// columns fixed at '0'. The rebuild and the report select run as one command, so the
        /// select reads the rows just written.
        /// </summary>
        [WebMethod]
        public string get_ws_birlesmis_sorgu19_maps_detay_veri_new(string alan1,string alan2, string alan3, string alan4, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model19> item = new List<get_ws_sorgu_model19>();
            item.Clear();

            try
            {
                // The batch empties telemetri_durum_zaman_log and refills it with each device's
                // latest fill time (cihaz_stok_hareket), latest sale time (otomat_satis) and
                // latest status time, taken from telemetri_durum_log or, when that has none, from
                // telemetri_durum, each as dd.mm.yyyy hh:mi:ss. The table is shared, so between
                // calls it holds the snapshot of the most recent one.
                sorgu = "declare @bastarih nvarchar(20)\r\ndeclare @bittarih nvarchar(20)\r\ndeclare @bastarih2 nvarchar(20)\r\ndeclare @bittarih2 nvarchar(20)\r\n\r\nset @bastarih='{bastarih}'\r\nset @bittarih='{bittarih}'\r\nset @bastarih2='{bastarih2}'\r\nset @bittarih2='{bittarih2}'\r\n\r\ndelete from telemetri_durum_zaman_log\r\ninsert into telemetri_durum_zaman_log\r\nselect \r\ncihaz_id,\r\n(select convert(nvarchar(20),max(convert(datetime,c2.tarih+' '+c2.saat)),104)+' '+convert(nvarchar(20),max(convert(datetime,c2.tarih+' '+c2.saat)),108) from cihaz_stok_hareket c2 where C2.cihaz_id=cihazlar.cihaz_id) AS 'sondolzaman',\r\n(select convert(nvarchar(20),max(convert(datetime,otomat_satis.kay_tarih+' '+otomat_satis.kay_saat)),104)+' '+convert(nvarchar(20),max(convert(datetime,otomat_satis.kay_tarih+' '+otomat_satis.kay_saat)),108) from otomat_satis where otomat_satis.oto_id=cihazlar.cihaz_id)\tas 'sonsatzaman',\t\r\n(case when (select convert(nvarchar(20),max(convert(datetime,kay_tarih+' '+kay_saat)),104)+' '+convert(nvarchar(20),max(convert(datetime,kay_tarih+' '+kay_saat)),108) from telemetri_durum_log where telemetri_durum_log.cihaz_id=cihazlar.cihaz_id) is null then\r\n(select convert(nvarchar(20),max(convert(datetime,kay_tarih+' '+kay_saat)),104)+' '+convert(nvarchar(20),max(convert(datetime,kay_tarih+' '+kay_saat)),108) from telemetri_durum where telemetri_durum.cihaz_id=cihazlar.cihaz_id) else (select convert(nvarchar(20),max(convert(datetime,kay_tarih+' '+kay_saat)),104)+' '+convert(nvarchar(20),max(convert(datetime,kay_tarih+' '+kay_saat)),108) from telemetri_durum_log where telemetri_durum_log.cihaz_id=cihazlar.cihaz_id) end) as 'sondurumzaman'\r\n\r\nfrom cihazlar\r\nwhere cihazlar.cihaz_id in (select cihaz_id from cihazlar where cihazlar.c_nsiz_id=1) group by cihaz_id\r\n\r\nselect \r\ncihazlar.cihaz_id,\r\n\r\n\r\n'0' as 'rootadet',\r\n'0' as 'rootmaliyet',\r\n'0' as 'rootciro',\r\n'0' as 'satadet',\r\n'0' as 'satmaliyet',\r\n'0' as 'satciro',\r\nisnull ((select TOP 1 (case when mdbdurum like '%AKTİF%' or mdbdurum like '%AKTIF%' then 'OKUYUCU AKTİF' else 'OKUYUCU PASİF' end) from telemetri_durum_log where telemetri_durum_log.cihaz_id=cihazlar.cihaz_id and mdbdurum!='KONTROL' order by tel_durum_id desc),'VERİ YOK') as 'otomat_durum',\t\t\r\ndbo.CalculateTimeDifference(sondolzaman, getdate()) as 'dolgecsure',\r\ndbo.CalculateTimeDifference(sonsatzaman, getdate()) as 'satgecsure',\r\n(case when sondurumzaman is not null and datediff(minute,sondurumzaman, getdate())<45 then 'OK' else dbo.CalculateTimeDifference(sondurumzaman, getdate()) end) as 'durumgecsure',\r\nisnull(sondolzaman,'-') as 'sondolzaman',\r\nisnull(sondurumzaman,'-') as 'sondurumzaman',\r\n'0' as 'rootadet2',\r\n'0' as 'rootmaliyet2',\r\n'0' as 'rootciro2',\r\n'0' as 'satadet2',\r\n'0' as 'satmaliyet2',\r\n'0' as 'satciro2'\r\n\r\nfrom cihazlar,telemetri_durum_zaman_log\r\nwhere \r\ncihazlar.cihaz_id=telemetri_durum_zaman_log.cihaz_id and cihazlar.cihaz_id in (select cihaz_id from cihazlar where cihazlar.c_nsiz_id=1) \r\ngroup by cihazlar.cihaz_id,sondolzaman,sonsatzaman,sondurumzaman";
                // Each value is quote-doubled because it lands inside a quoted set @variable =
                // '...' line at the top of the batch.
                sorgu = sorgu.Replace("{bastarih}", SqlMetin(alan1));
                sorgu = sorgu.Replace("{bittarih}", SqlMetin(alan2));
                sorgu = sorgu.Replace("{bastarih2}", SqlMetin(alan3));
                sorgu = sorgu.Replace("{bittarih2}", SqlMetin(alan4));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);

                komut.Connection = baglanti;
                komut.CommandText = sorgu;
                komut.CommandTimeout = 600000;
                baglanti.Open();
                SqlDataAdapter da = new SqlDataAdapter(komut);
                DataTable dt = new DataTable();
                da.Fill(dt);
                baglanti.Close();

                // veri1 is cihaz_id; veri2 to veri7 and veri14 to veri19 are '0'. veri8 is OKUYUCU
                // AKTİF or OKUYUCU PASİF from the newest non-KONTROL telemetri_durum_log row by
                // tel_durum_id, or VERİ YOK when none exists. veri9 to veri11 apply
                // dbo.CalculateTimeDifference to the fill, sale and status times against now,
                // veri11 becoming OK when the status time is under 45 minutes old; veri12 and
                // veri13 show the fill and status times, '-' when null.
                foreach (DataRow row in dt.Rows)
                {
                    item.Add(new get_ws_sorgu_model19()
                    {
                        veri1 = row[0].ToString(),
                        veri2 = row[1].ToString(),
                        veri3 = row[2].ToString(),
                        veri4 = row[3].ToString(),
                        veri5 = row[4].ToString(),
                        veri6 = row[5].ToString(),
                        veri7 = row[6].ToString(),
                        veri8 = row[7].ToString(),
                        veri9 = row[8].ToString(),
                        veri10 = row[9].ToString(),
                        veri11 = row[10].ToString(),
                        veri12 = row[11].ToString(),
                        veri13 = row[12].ToString(),
                        veri14 = row[13].ToString(),
                        veri15 = row[14].ToString(),
                        veri16 = row[15].ToString(),
                        veri17 = row[16].ToString(),
                        veri18 = row[17].ToString(),
                        veri19 = row[18].ToString(),
                    });
                }

                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_zalnemex(kaydet);
            }
            catch (Exception exc)
            {
                baglanti.Close();
                if (p_id == "") { p_id = "0"; }
                string kaydet = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_zalnemex(kaydet);
            }

            return JsonConvert.SerializeObject(item);
        }

    }
}
