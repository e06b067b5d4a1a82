using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Services;
using System.Web.UI;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// ASMX service class; its fields are instance state that the web methods read or overwrite
    /// while a call runs, so a method must not expect sorgu or komut to keep a value from an
    /// earlier step it did not set itself.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class ws_ikincil_cyvelio : System.Web.Services.WebService
    {
        /// <summary>
        /// Connection built from the baglanti_jalnozo connection string. Only the three *_new
        /// report methods open it, through komut; every other database step in this class goes
        /// through db.
        /// </summary>
        SqlConnection baglanti = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_jalnozo"].ConnectionString);
        /// <summary>
        /// Command object reused by the *_new methods: each one assigns this connection, its batch
        /// text and the timeout before filling a DataTable through an SqlDataAdapter.
        /// </summary>
        SqlCommand komut = new SqlCommand();

        /// <summary>
        /// The methods map the rows returned by its GetDataTable_mola into models and pass each
        /// audit insert to its cmd_mola.
        /// </summary>
        Fonksiyon db = new Fonksiyon();

        /// <summary>
        /// Working text for the current call: a method assigns its statement here, reads the rows,
        /// then overwrites it with the log insert. Catch blocks read it back, so the logged text is
        /// the finished statement, a partly substituted template, or a log insert, depending on
        /// which step threw.
        /// </summary>
        string sorgu;

        /// <summary>
        /// Doubles each single quote so the value can sit inside a T-SQL string literal, for
        /// example O'Neil becomes O''Neil. A null argument comes back as null, so a parameter the
        /// client leaves out does not throw here.
        /// </summary>
        string tirnak(string deger)
        {
            return deger == null ? deger : deger.Replace("'", "''");
        }

        /// <summary>
        /// Touches no database or field and returns the same text on every call.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }
        
        /*******************************************GİRİŞ YAPMA SORGULARI ÖZEL**********************************/
        [WebMethod]
        public string get_ws_login(string k_adi, string pass, string dogrulama, string vsk)
        {
            // Checks user name, password, dogrulama (compared with telefonlar.ph_bilgi) and vsk
            // (compared with android_aktif_versiyon.versiyon_kodu) and returns the matching user
            // rows as get_ws_login_model objects; an empty array means no match. A match only
            // writes a log row. A miss or an exception first tries to register dogrulama for this
            // user in telefonlar, so a later attempt from the same client can satisfy the
            // telefonlar condition, and then logs.
            List<get_ws_login_model> lm1 = new List<get_ws_login_model>();
            lm1.Clear();
            // All four inputs are quote-escaped before any SQL is built. The password mask in the
            // log step depends on this order, because it searches sorgu for exactly the escaped
            // pass text that was spliced into the select.
            k_adi = tirnak(k_adi);
            pass = tirnak(pass);
            dogrulama = tirnak(dogrulama);
            vsk = tirnak(vsk);
            try
            {
                // A row comes back only when k_adi and pass match personeller, some telefonlar row
                // has ph_bilgi equal to dogrulama, some android_aktif_versiyon row has
                // versiyon_kodu equal to vsk, and log_yet_cihaz lists Dns.GetHostName(), the name
                // of the machine running this service, as device_name. Those tables are joined
                // only through these filters, so every combination of matching rows yields one
                // result row. bilgi_adi is taken from the bilgi row with id 4.
                string dildeger = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz " + 
                        "where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=4 and k_adi='" + k_adi + "' and pass='" + pass + "' " +
                        "and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'";

                sorgu = dildeger;
                // V becomes 1 as soon as any row is read. It alone picks the logging branch below,
                // no matter how many rows came back.
                int V = 0;
                // Each row becomes one model whose string properties are serialized under their
                // own names; a NULL column becomes an empty string, because DBNull.ToString
                // returns String.Empty.
                foreach (DataRow dr in db.GetDataTable_mola(sorgu).Rows)
                {
                    lm1.Add(new get_ws_login_model()
                    {
                        ws_adi = dr["adi"].ToString(),
                        ws_soyadi = dr["soyadi"].ToString(),
                        ws_p_id = dr["p_id"].ToString(),
                        ws_y_id = dr["y_id"].ToString(),
                        ws_bilgi_adi = dr["bilgi_adi"].ToString(),
                        ws_gonder_update = dr["gonder_update"].ToString(),
                        ws_c_grup_id = dr["c_grup_id"].ToString()
                    });

                    V = 1;
                }

                if(V==1)
                {
                    sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) " +
                        "VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ'," +
                        "ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0)," +
                        "'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," +
                        "'" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_mola(sorgu);

                }
                else
                {
                    // Registers the client for this user. The INSERT ... SELECT adds one
                    // telefonlar row holding k_adi and vsk joined by an underscore, plus
                    // dogrulama, but only if the credentials exist in personeller. It names no
                    // columns, so telefonlar must have exactly these two insertable columns, in
                    // this order.
                    db.cmd_mola("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");

                    // Deletes the lowest tel_id of every ph_bilgi that now appears more than once,
                    // so the row just inserted survives. With tel_ids 3 and 9 for one ph_bilgi, 3
                    // is deleted; with 3, 7 and 9 only 3 goes and two rows remain, since one pass
                    // removes one row per group. Running this after the insert is what lets the
                    // newest registration replace an older one.
                    db.cmd_mola("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                    // Logs the unmatched attempt with durum 1; the masked text is the select that
                    // found no rows.
                    sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) " +
                       "VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ'," +
                    "ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0)," +
                       "'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," +
                       "'" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_mola(sorgu);
                }
            }
            catch (Exception)
            {
                // Any exception from the read or the logging above lands here and repeats the
                // registration, duplicate removal and log steps. sorgu holds whichever statement
                // was assigned last, so a failure inside the success log records that insert
                // rather than the select. An exception thrown inside this block is not caught and
                // leaves the web method.
                db.cmd_mola("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");

                db.cmd_mola("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) " +
                        "VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ'," +
                        "ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0)," +
                        "'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," +
                        "'" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(sorgu);
            }

            // Serializes the collected models; a miss, or a failure before the first row was
            // added, returns the empty JSON array [].
            return Newtonsoft.Json.JsonConvert.SerializeObject(lm1);
        }

        /*******************************************GİRİŞ YAPMA SORGULARI ÖZEL 1 / WSADIANALIZ**********************************/
        [WebMethod]
        public string get_ws_login1(string k_adi, string pass, string dogrulama, string vsk)
        {
            // Same flow as get_ws_login, but each row also carries the ws_adi column, bilgi_adi
            // comes from the bilgi row with id 5, and every path logs with durum 1.
            List<get_ws_login_model1> lm1 = new List<get_ws_login_model1>();
            lm1.Clear();
            k_adi = tirnak(k_adi);
            pass = tirnak(pass);
            dogrulama = tirnak(dogrulama);
            vsk = tirnak(vsk);
            try
            {
                // Same filters as get_ws_login, so the same user, ph_bilgi, versiyon_kodu and
                // host-name conditions decide whether any row comes back.
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,ws_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'";
                int V = 0;
                foreach (DataRow dr in db.GetDataTable_mola(sorgu).Rows)
                {
                    // Property names differ from column names here: ws_ws_adi carries the ws_adi
                    // column while ws_adi carries adi, and the client reads them under these JSON
                    // names.
                    lm1.Add(new get_ws_login_model1()
                    {
                        ws_ws_adi = dr["ws_adi"].ToString(),
                        ws_adi = dr["adi"].ToString(),
                        ws_soyadi = dr["soyadi"].ToString(),
                        ws_p_id = dr["p_id"].ToString(),
                        ws_y_id = dr["y_id"].ToString(),
                        ws_bilgi_adi = dr["bilgi_adi"].ToString(),
                        ws_gonder_update = dr["gonder_update"].ToString(),
                        ws_c_grup_id = dr["c_grup_id"].ToString()
                    });

                    V = 1;
                }

                if (V == 1)
                {
                    sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) " +
                        "VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ'," +
                        "ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0)," +
                        "'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," +
                        "'" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_mola(sorgu);
                }
                else
                {
                    // Miss path: registration of dogrulama and removal of the older duplicate, in
                    // the same order and for the same reason as in get_ws_login.
                    db.cmd_mola("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");

                    db.cmd_mola("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                    sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) " +
                       "VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ'," +
                    "ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0)," +
                       "'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," +
                       "'" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_mola(sorgu);
                }
            }
            catch (Exception)
            {
                // Exception path, identical to get_ws_login: it registers, removes duplicates and
                // logs whatever statement sorgu held.
                db.cmd_mola("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");

                db.cmd_mola("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) " +
                        "VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ'," +
                        "ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0)," +
                        "'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," +
                        "'" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lm1);
        }

        /*******************************************GİRİŞ YAPMA SORGULARI ÖZEL 2 / SİP SAAT EKLENDİ**********************************/
        [WebMethod]
        public string get_ws_login2(string k_adi, string pass, string dogrulama, string vsk)
        {
            // Login that returns positional fields veri1 to veri8 in get_ws_sorgu_model8, adding
            // the start and end times of the user's machine group. Unlike the two logins above, a
            // miss or an exception is logged with durum 0.
            List<get_ws_sorgu_model8> lsm8 = new List<get_ws_sorgu_model8>();
            lsm8.Clear();
            k_adi = tirnak(k_adi);
            pass = tirnak(pass);
            dogrulama = tirnak(dogrulama);
            vsk = tirnak(vsk);
            try
            {
                // sip_bas_bit_saat joins the first five characters of each time: SQL Server's
                // SUBSTRING from position 0 with length 6 yields characters 1 to 5, so 08:30:00
                // and 17:45:00 give 08:30 - 17:45. If no cihaz_gruplari row matches, the subquery
                // yields NULL and the client receives an empty string.
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi," +
                        "(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat'" +
                        ",gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'";
                int V = 0;
                foreach (DataRow dr in db.GetDataTable_mola(sorgu).Rows)
                {
                    // Mapping is by position, so veri1 to veri8 follow the select order: adi,
                    // soyadi, p_id, y_id, bilgi_adi, sip_bas_bit_saat, gonder_update, c_grup_id.
                    // Reordering the select changes what each veri field means to the client.
                    lsm8.Add(new get_ws_sorgu_model8()
                    {
                        veri1 = dr[0].ToString(),
                        veri2 = dr[1].ToString(),
                        veri3 = dr[2].ToString(),
                        veri4 = dr[3].ToString(),
                        veri5 = dr[4].ToString(),
                        veri6 = dr[5].ToString(),
                        veri7 = dr[6].ToString(),
                        veri8 = dr[7].ToString()
                    });

                    V = 1;
                }

                if (V == 1)
                {
                    sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) " +
                        "VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ'," +
                        "ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0)," +
                        "'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," +
                        "'" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_mola(sorgu);
                }
                else
                {
                    // Miss path registers dogrulama for the user and removes the older duplicate
                    // before the durum 0 log.
                    db.cmd_mola("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");

                    db.cmd_mola("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                    sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) " +
                       "VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ'," +
                    "ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0)," +
                       "'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," +
                       "'" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                    db.cmd_mola(sorgu);
                }
            }
            catch (Exception)
            {
                // Exception path: same registration and duplicate removal, then a durum 0 log of
                // whatever sorgu held.
                db.cmd_mola("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");

                db.cmd_mola("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) " +
                        "VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ'," +
                        "ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0)," +
                        "'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," +
                        "'" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm8);
        }

        /*******************************************GİRİŞ YAPMA SORGULARI ÖZEL 3**********************************/
        [WebMethod]
        public string get_ws_login3(string k_adi, string pass, string dogrulama, string vsk)
        {
            // Login that returns 19 positional fields in get_ws_sorgu_model19: the first eight
            // match get_ws_login2, and positions 9 to 11 add tel_vt_gunc, yet_arac_id and depo_id.
            List<get_ws_sorgu_model19> lsm19 = new List<get_ws_sorgu_model19>();
            lsm19.Clear();
            k_adi = tirnak(k_adi);
            pass = tirnak(pass);
            dogrulama = tirnak(dogrulama);
            vsk = tirnak(vsk);
            try
            {
                // The eight empty string literals pad the row to the 19 columns that the mapping
                // reads, so veri12 to veri19 are empty strings here. The mapping reads dr[0] to
                // dr[18], and fewer columns would make the indexer throw.
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi," +
                       "(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat',gonder_update,c_grup_id," +
                       "tel_vt_gunc,yet_arac_id,depo_id,'','','','','','','','' from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'";
                int V = 0;
                foreach (DataRow dr in db.GetDataTable_mola(sorgu).Rows)
                {
                    lsm19.Add(new get_ws_sorgu_model19()
                    {
                        veri1 = dr[0].ToString(),
                        veri2 = dr[1].ToString(),
                        veri3 = dr[2].ToString(),
                        veri4 = dr[3].ToString(),
                        veri5 = dr[4].ToString(),
                        veri6 = dr[5].ToString(),
                        veri7 = dr[6].ToString(),
                        veri8 = dr[7].ToString(),
                        veri9 = dr[8].ToString(),
                        veri10 = dr[9].ToString(),
                        veri11 = dr[10].ToString(),
                        veri12 = dr[11].ToString(),
                        veri13 = dr[12].ToString(),
                        veri14 = dr[13].ToString(),
                        veri15 = dr[14].ToString(),
                        veri16 = dr[15].ToString(),
                        veri17 = dr[16].ToString(),
                        veri18 = dr[17].ToString(),
                        veri19 = dr[18].ToString()
                    });

                    V = 1;
                }

                if (V == 1)
                {
                    sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) " +
                        "VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ'," +
                        "ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0)," +
                        "'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," +
                        "'" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_mola(sorgu);
                }
                else
                {
                    db.cmd_mola("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");

                    db.cmd_mola("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                    sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) " +
                       "VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ'," +
                    "ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0)," +
                       "'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," +
                       "'" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                    db.cmd_mola(sorgu);
                }
            }
            catch (Exception)
            {
                db.cmd_mola("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");

                db.cmd_mola("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) " +
                        "VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ'," +
                        "ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0)," +
                        "'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," +
                        "'" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm19);
        }

        /*******************************************GİRİŞ YAPMA SORGULARI ÖZEL 4 / OTOMAT HOTSPOT EKLENDİ**********************************/
        [WebMethod]
        public string get_ws_login4(string k_adi, string pass, string dogrulama, string vsk)
        {
            // Same as get_ws_login3, with hotspot_durum in position 12 (veri12) and seven empty
            // literals so the row still has 19 columns.
            List<get_ws_sorgu_model19> lsm19 = new List<get_ws_sorgu_model19>();
            lsm19.Clear();
            k_adi = tirnak(k_adi);
            pass = tirnak(pass);
            dogrulama = tirnak(dogrulama);
            vsk = tirnak(vsk);
            try
            {
                // Adding a column here means removing one padding literal, because the mapping
                // reads dr[0] to dr[18] and extra columns are ignored.
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi," +
                        "(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat',gonder_update,c_grup_id," +
                        "tel_vt_gunc,yet_arac_id,depo_id,hotspot_durum,'','','','','','','' from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'";
                int V = 0;
                foreach (DataRow dr in db.GetDataTable_mola(sorgu).Rows)
                {
                    lsm19.Add(new get_ws_sorgu_model19()
                    {
                        veri1 = dr[0].ToString(),
                        veri2 = dr[1].ToString(),
                        veri3 = dr[2].ToString(),
                        veri4 = dr[3].ToString(),
                        veri5 = dr[4].ToString(),
                        veri6 = dr[5].ToString(),
                        veri7 = dr[6].ToString(),
                        veri8 = dr[7].ToString(),
                        veri9 = dr[8].ToString(),
                        veri10 = dr[9].ToString(),
                        veri11 = dr[10].ToString(),
                        veri12 = dr[11].ToString(),
                        veri13 = dr[12].ToString(),
                        veri14 = dr[13].ToString(),
                        veri15 = dr[14].ToString(),
                        veri16 = dr[15].ToString(),
                        veri17 = dr[16].ToString(),
                        veri18 = dr[17].ToString(),
                        veri19 = dr[18].ToString()
                    });

                    V = 1;
                }

                if (V == 1)
                {
                    sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) " +
                        "VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ'," +
                        "ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0)," +
                        "'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," +
                        "'" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_mola(sorgu);
                }
                else
                {
                    db.cmd_mola("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");

                    db.cmd_mola("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                    sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) " +
                       "VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ'," +
                    "ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0)," +
                       "'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," +
                       "'" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                    db.cmd_mola(sorgu);
                }
            }
            catch (Exception)
            {
                db.cmd_mola("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");

                db.cmd_mola("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) " +
                        "VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ'," +
                        "ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0)," +
                        "'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," +
                        "'" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm19);
        }        

        /***************************************UTF-8 GÖNDER******************************************************/
        [WebMethod]
        public string get_ws_sorgu1(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            // Returns the first column of a query assembled from three client fragments: alan1 is
            // the select list, alan2 the extra FROM tables and alan3 a WHERE condition, combined
            // with the telefonlar and android_aktif_versiyon filters. There is no try block and no
            // log, so an exception propagates out of the web method as a SOAP fault.
            List<get_ws_sorgu_model1> lsm1 = new List<get_ws_sorgu_model1>();
            lsm1.Clear();

            // Example: alan1 u_adi, alan2 urunler and alan3 u_id=5 give select u_adi from
            // urunler,telefonlar,android_aktif_versiyon where u_id=5 and ph_bilgi= followed by the
            // quoted filters. alan3 must be a complete condition, because and follows it directly.
            sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'";
            foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
            {
                lsm1.Add(new get_ws_sorgu_model1()
                {
                    veri1 = dr[0].ToString()
                });
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm1);
        }


        [WebMethod]
        public string set_ws_stok_hareket_ekle(string alan1, string alan2, string nereden, string cihaz_id, string dogrulama, string vsk, string p_id, string bugun, string busaat, string fiyat_degistimi)
        {
            // Records a stock movement for machine cihaz_id in one guarded batch: it inserts
            // cihaz_stok_hareket rows, fills missing prices, stamps the machine's last fill time,
            // debits the stock chosen by nereden and, when fiyat_degistimi is 1, closes pending
            // price rows. The JSON holds one element per OK row emitted by the insert, and an
            // OTOMAT DOLUM audit row is written on both paths.
            List<get_ws_sorgu_model1> lsm1 = new List<get_ws_sorgu_model1>();
            lsm1.Clear();

            try
            {
                // The batch runs only if the IF EXISTS finds a telefonlar row for dogrulama, an
                // android_aktif_versiyon row for vsk and a log_yet_cihaz row with the fixed
                // device_name literal; otherwise it produces no result rows and the array is
                // empty. alan1 supplies the row source after OUTPUT 'OK', for example a VALUES
                // list or a SELECT giving the twelve listed columns, and each inserted row emits
                // one OK.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\n\r\n" +
                        "BEGIN \r\n" +
                            "INSERT INTO cihaz_stok_hareket(cihaz_id,u_id,adet,p_id,tarih,saat,ilkgiris,sira,nereden,bas_tarih,bas_saat,har_tip) OUTPUT 'OK' {alan1} \r\n" +
                            "UPDATE cihaz_stok_hareket SET cihaz_stok_hareket.dol_u_satis_fiyat = isnull((select tl from urun_fiyat,firmalar,cihazlar where firmalar.f_id=cihazlar.f_id and firmalar.f_id=urun_fiyat.f_id and cihazlar.cihaz_id=cihaz_stok_hareket.cihaz_id and urun_fiyat.u_id=cihaz_stok_hareket.u_id),0),cihaz_stok_hareket.dol_u_alis_fiyat = isnull((select u_alis_fiyat from urunler where urunler.u_id=cihaz_stok_hareket.u_id),0) FROM cihaz_stok_hareket where dol_u_alis_fiyat is null  or dol_u_alis_fiyat is null\r\n" +
                            "update cihazlar set son_dol_zaman=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where cihaz_id={cihaz_id}\r\n\r\n" +
                            "if      {nereden}=-1        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id=(select arac_id from cihazlar where cihaz_id={cihaz_id}) insert into log_cihaz_stok_hareket_cikisdepo values({cihaz_id},'{bugun}','{busaat}',{p_id},ISNULL((select arac_id from cihazlar where cihaz_id={cihaz_id}),0)) end\r\n" +
                            "else if {nereden}=0         begin update cihaz_dolap set adet= case {alan2}  ELSE adet end where cihaz_id={cihaz_id} end\r\n" +
                            "else if {nereden}=99999999  begin update personel_depo set adet= case {alan2}  ELSE adet end where p_id={p_id} end\r\n" +
                            "else                        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id={nereden} end\r\n\r\n" +
                            "if      {fiyat_degistimi}=1 begin update personel_urun_guncel_tanim set durum=1,p_id={p_id},tarih='{bugun}',saat='{busaat}' where cihaz_id={cihaz_id} and durum=0 end\r\n\r\n" +
                        "END";

                // /ust tokens in the two fragments become real quotes before substitution. The
                // fragments go in first, so any placeholder text inside them is also replaced by
                // the later steps. alan2 is the WHEN list of the CASE that sets adet: when u_id=7
                // then adet-3 when u_id=9 then adet-1 gives set adet= case when u_id=7 then adet-3
                // when u_id=9 then adet-1 ELSE adet end, so products that are not listed keep
                // their count.
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                // nereden picks which stock is debited: -1 updates arac_depo for the vehicle
                // linked to the machine and writes a log_cihaz_stok_hareket_cikisdepo row (vehicle
                // 0 when none is linked), 0 updates the machine's cihaz_dolap, 99999999 updates
                // personel_depo for p_id, and any other value is used as an arac_id. long.Parse
                // throws on empty or non-numeric text, which sends control to the catch block.
                sorgu = sorgu.Replace("{nereden}", long.Parse(nereden).ToString());
                // cihaz_id also selects the machine whose son_dol_zaman is stamped with server
                // time in styles 104 and 108, that is day.month.year followed by hh:mi:ss. The map
                // report compares sale times against this stamp.
                sorgu = sorgu.Replace("{cihaz_id}", long.Parse(cihaz_id).ToString());
                // bugun and busaat go inside quoted literals, so they are only quote-escaped, not
                // parsed, and are stored exactly as sent.
                sorgu = sorgu.Replace("{bugun}", tirnak(bugun));
                sorgu = sorgu.Replace("{busaat}", tirnak(busaat));
                // Only the value 1 runs the personel_urun_guncel_tanim update, which moves this
                // machine's rows still at durum 0 to durum 1 and stamps them with p_id, bugun and
                // busaat.
                sorgu = sorgu.Replace("{fiyat_degistimi}", long.Parse(fiyat_degistimi).ToString());
                // Escaped copies of dogrulama and vsk fill the guard literals, while
                // telefon_kontrollu receives the values as they were passed in.
                sorgu = sorgu.Replace("{dogrulama}", tirnak(dogrulama));
                sorgu = sorgu.Replace("{vsk}", tirnak(vsk));
                // p_id is parsed like the other ids. Because this happens before the empty check
                // further down, an empty p_id ends in the catch block, where it is replaced by 0
                // for the log.
                sorgu = sorgu.Replace("{p_id}", long.Parse(p_id).ToString());

                // When the guard passes, the batch inserts first and then sets dol_u_satis_fiyat
                // from urun_fiyat (for the machine's firm and the product) and dol_u_alis_fiyat
                // from urunler, each falling back to 0. This applies to every cihaz_stok_hareket
                // row whose dol_u_alis_fiyat is still NULL, not only to the rows just inserted.
                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    lsm1.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = dr[0].ToString()
                    });
                }

                if (p_id == "")
                {
                    p_id = "0";
                }
                // Success log of type OTOMAT DOLUM with durum 1: sorgu still holds the fully
                // substituted batch, and every quote in it becomes /ust so it fits inside one
                // literal.
                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + tirnak(p_id) + "','" + tirnak(dogrulama) + "','" + tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(sorgu);
            }
            catch (Exception)
            {
                // Catch path with durum 0. sorgu holds the template as far as substitution got, so
                // placeholders left in the logged text show where it stopped; if the success log
                // call itself threw, sorgu is that log insert instead.
                if (p_id == "")
                {
                    p_id = "0";
                }
                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + tirnak(p_id) + "','" + tirnak(dogrulama) + "','" + tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm1);

        }

        [WebMethod]
        public string set_ws_stok_hareket_ekle_offline(string alan1, string alan2, string nereden, string cihaz_id, string dogrulama, string vsk, string p_id, string bugun, string busaat, string fiyat_degistimi)
        {
            // Same stock-movement batch as set_ws_stok_hareket_ekle, except that the insert also
            // takes kay_tarih and kay_saat, so alan1 must supply fourteen columns in the listed
            // order instead of twelve.
            List<get_ws_sorgu_model1> lsm1 = new List<get_ws_sorgu_model1>();
            lsm1.Clear();

            try
            {
                // Apart from the two extra insert columns, the guard, price fill, time stamp,
                // nereden branches and fiyat_degistimi step are the same as in
                // set_ws_stok_hareket_ekle.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\n\r\n" +
                        "BEGIN \r\n" +
                            "INSERT INTO cihaz_stok_hareket(cihaz_id,u_id,adet,p_id,tarih,saat,ilkgiris,sira,nereden,bas_tarih,bas_saat,har_tip,kay_tarih,kay_saat) OUTPUT 'OK' {alan1} \r\n" +
                            "UPDATE cihaz_stok_hareket SET cihaz_stok_hareket.dol_u_satis_fiyat = isnull((select tl from urun_fiyat,firmalar,cihazlar where firmalar.f_id=cihazlar.f_id and firmalar.f_id=urun_fiyat.f_id and cihazlar.cihaz_id=cihaz_stok_hareket.cihaz_id and urun_fiyat.u_id=cihaz_stok_hareket.u_id),0),cihaz_stok_hareket.dol_u_alis_fiyat = isnull((select u_alis_fiyat from urunler where urunler.u_id=cihaz_stok_hareket.u_id),0) FROM cihaz_stok_hareket where dol_u_alis_fiyat is null  or dol_u_alis_fiyat is null\r\n" +
                            "update cihazlar set son_dol_zaman=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where cihaz_id={cihaz_id}\r\n\r\n" +
                            "if      {nereden}=-1        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id=(select arac_id from cihazlar where cihaz_id={cihaz_id}) insert into log_cihaz_stok_hareket_cikisdepo values({cihaz_id},'{bugun}','{busaat}',{p_id},ISNULL((select arac_id from cihazlar where cihaz_id={cihaz_id}),0)) end\r\n" +
                            "else if {nereden}=0         begin update cihaz_dolap set adet= case {alan2}  ELSE adet end where cihaz_id={cihaz_id} end\r\n" +
                            "else if {nereden}=99999999  begin update personel_depo set adet= case {alan2}  ELSE adet end where p_id={p_id} end\r\n" +
                            "else                        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id={nereden} end\r\n\r\n" +
                            "if      {fiyat_degistimi}=1 begin update personel_urun_guncel_tanim set durum=1,p_id={p_id},tarih='{bugun}',saat='{busaat}' where cihaz_id={cihaz_id} and durum=0 end\r\n\r\n" +
                        "END";

                // Substitution order and parsing rules match the online method: the fragments go
                // in first with /ust decoded, then the ids through long.Parse, so the same empty
                // or non-numeric inputs lead to the catch block.
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{nereden}", long.Parse(nereden).ToString());
                sorgu = sorgu.Replace("{cihaz_id}", long.Parse(cihaz_id).ToString());
                sorgu = sorgu.Replace("{bugun}", tirnak(bugun));
                sorgu = sorgu.Replace("{busaat}", tirnak(busaat));
                sorgu = sorgu.Replace("{fiyat_degistimi}", long.Parse(fiyat_degistimi).ToString());
                sorgu = sorgu.Replace("{dogrulama}", tirnak(dogrulama));
                sorgu = sorgu.Replace("{vsk}", tirnak(vsk));
                sorgu = sorgu.Replace("{p_id}", long.Parse(p_id).ToString());

                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    lsm1.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = dr[0].ToString()
                    });
                }

                if (p_id == "")
                {
                    p_id = "0";
                }
                // The audit type is the same OTOMAT DOLUM as the online method, so log_webservis
                // does not tell the two calls apart.
                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + tirnak(p_id) + "','" + tirnak(dogrulama) + "','" + tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(sorgu);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }
                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + tirnak(p_id) + "','" + tirnak(dogrulama) + "','" + tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm1);
        }



        [WebMethod]
        public string set_ws_ekle(string alan1, string alan2, string dogrulama, string vsk, string p_id)
        {
            // Inserts rows into a client-named table under the same IF EXISTS guard and returns
            // one OK element per inserted row, then logs an INSERT audit row with durum 1, or 0 on
            // failure.
            List<get_ws_sorgu_model1> lsm1 = new List<get_ws_sorgu_model1>();
            lsm1.Clear();

            try
            {
                // alan1 is the target, optionally with a column list, and alan2 the values placed
                // inside VALUES ( ); for example alan1 t(a,b) and alan2 /ustx/ust,5 produce INSERT
                // INTO t(a,b) OUTPUT 'OK' VALUES ('x',5) once the tokens are decoded.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\n" +
                        "BEGIN \r\nINSERT INTO {alan1} OUTPUT 'OK' VALUES ({alan2}) \r\nEND";

                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);

                // When the guard fails the batch produces no result rows, so the client sees []
                // both when the filters do not match and when nothing is inserted.
                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    lsm1.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = dr[0].ToString()
                    });
                }

                if (p_id == "")
                {
                    p_id = "0";
                }
                // p_id is spliced into the log without quotes, so it must be numeric text; an
                // empty value is mapped to 0 first so the VALUES list stays well formed.
                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(sorgu);
            }
            catch (Exception)
            {
                // Failure path with durum 0: sorgu holds the substituted template, or the log
                // insert if the logging call itself threw.
                if (p_id == "")
                {
                    p_id = "0";
                }

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm1);
        }

        /***************************************UTF-8 GÖNDER PAKET******************************************************/
        [WebMethod]
        public string set_ws_ekle_paket(string alan1, string alan2, string dogrulama, string vsk, string p_id)
        {
            // Bulk form of set_ws_ekle: alan2 is a whole row source rather than one value list, so
            // one call can insert several rows and each emits one OK. For instance alan2 VALUES
            // (1,/ustA/ust),(2,/ustB/ust) inserts two rows and returns a two-element array; the
            // audit type is INSERT_PAKET.
            List<get_ws_sorgu_model1> lsm1 = new List<get_ws_sorgu_model1>();
            lsm1.Clear();

            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\n" +
                        "BEGIN \r\nINSERT INTO {alan1} OUTPUT 'OK' {alan2} \r\nEND";
                
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);

                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    lsm1.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = dr[0].ToString()
                    });
                }

                if (p_id == "")
                {
                    p_id = "0";
                }
                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(sorgu);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm1);
        }

        /***************************************UTF-8 GÖNDER ÖZEL 5 TANE**************************************************/
        [WebMethod]
        public string islem_ws_5(string alan1, string alan2, string alan3, string alan4, string alan5, string dogrulama, string vsk, string p_id)
        {
            // Runs five client statements one after another inside one guarded BEGIN ... END,
            // keeps the first column of whatever rows come back, and logs the batch under the type
            // ÇOKLU İŞLEM(5).
            List<get_ws_sorgu_model1> lsm1 = new List<get_ws_sorgu_model1>();
            lsm1.Clear();

            try
            {
                // Each fragment lands on its own line, so an empty string just leaves a blank line
                // and a client can send fewer than five statements.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\n" +
                        "BEGIN \r\n{alan1}\r\n{alan2}\r\n{alan3}\r\n{alan4}\r\n{alan5}\r\nEND";

                // A null fragment throws on Replace before anything runs, sending control to the
                // catch block with sorgu holding the template as substituted so far.
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan3}", alan3.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan4}", alan4.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan5}", alan5.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);

                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    lsm1.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = dr[0].ToString()
                    });
                }

                if (p_id == "")
                {
                    p_id = "0";
                }
                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','ÇOKLU İŞLEM(5)'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(sorgu);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','ÇOKLU İŞLEM(5)'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm1);
        }
        

        /***************************************UTF-8 GÖNDER GUNCELLE******************************************************/
        [WebMethod]
        public string set_ws_guncelle(string alan1, string alan2, string alan3, string dogrulama, string vsk, string p_id)
        {
            // Updates rows of a client-named table: alan1 is the table, alan2 the SET list and
            // alan3 the WHERE condition. OUTPUT 'OK' emits one row per updated row, so three
            // matching rows return a three-element array and no match returns []; the audit type
            // is UPDATE.
            List<get_ws_sorgu_model1> lsm1 = new List<get_ws_sorgu_model1>();
            lsm1.Clear();

            try
            {
                // Example: alan1 cihazlar, alan2 c_gizlimi=1 and alan3 cihaz_id=12 give update
                // cihazlar set c_gizlimi=1 OUTPUT 'OK' where cihaz_id=12 inside the guard.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\n" +
                        "BEGIN \r\nupdate {alan1} set {alan2} OUTPUT 'OK' where {alan3} \r\nEND";

                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan3}", alan3.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);

                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    lsm1.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = dr[0].ToString()
                    });
                }

                if (p_id=="")
                {
                    p_id = "0";
                }
                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(sorgu);
            }
            catch (Exception)
            {
                if (p_id=="")
                {
                    p_id = "0";
                }

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm1);
        }

        /************************UTF-8 GÖNDER GUNCELLE PAKET***************************/
        [WebMethod]
        public string set_ws_guncelle_paket(string alan1, string alan2, string alan3, string alan4, string dogrulama, string vsk, string p_id)
        {
            // Sets one column per row through a CASE: alan2 names the column, alan3 holds WHEN
            // branches and alan4 the WHERE filter. Rows matched by alan4 but by no WHEN keep their
            // value through ELSE alan2; the audit type is UPDATE_PAKET.
            List<get_ws_sorgu_model1> lsm1 = new List<get_ws_sorgu_model1>();
            lsm1.Clear();

            try
            {
                // Example: alan1 cihaz_dolap, alan2 adet, alan3 when u_id=3 then 10 when u_id=4
                // then 6 and alan4 cihaz_id=12 give update cihaz_dolap set adet= case when u_id=3
                // then 10 when u_id=4 then 6 ELSE adet end OUTPUT 'OK' where cihaz_id=12. Every
                // row matched by alan4 emits OK, including rows left unchanged.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\n" +
                        "BEGIN \r\nupdate {alan1} set {alan2}= case {alan3} ELSE {alan2} end OUTPUT 'OK' where {alan4} \r\nEND";

                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan3}", alan3.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan4}", alan4.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);

                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    lsm1.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = dr[0].ToString()
                    });
                }

                if (p_id == "")
                {
                    p_id = "0";
                }
                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(sorgu);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm1);
        }

        /***************************************UTF-8 ÇEK******************************************************/
        [WebMethod]
        public string get_ws_sorgu2(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            // Reads two columns from a client-built query with the ph_bilgi, versiyon_kodu and
            // host-name filters, then writes a log_sorgu row with the client address and the
            // managed thread id, durum 1 on success and 0 on failure.
            List<get_ws_sorgu_model2> lsm2 = new List<get_ws_sorgu_model2>();
            lsm2.Clear();

            try
            {
                // The token 11154125 in alan3 is replaced by PERSONELLER with a space on each side
                // before the query runs. alan3 sits before the fixed filters, so it must be a
                // condition that and can follow.
                sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where " + alan3.Replace("11154125", " PERSONELLER ") + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'";
                // Each row needs at least two columns: dr[1] throws on a one-column result, the
                // catch logs durum 0 and the client gets [], since the failing row is never added
                // and every row has the same shape.
                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    lsm2.Add(new get_ws_sorgu_model2()
                    {
                        veri1 = dr[0].ToString(),
                        veri2 = dr[1].ToString()
                    });
                }

                // The logged text is rebuilt from the raw inputs rather than copied from sorgu: it
                // leaves out log_yet_cihaz and the device_name filter, keeps alan3 as it was
                // before the token replacement and writes each quote as /ust, so it differs from
                // the statement that ran.
                sorgu = "insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) " +
                    "VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust'," +
                    "'" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "'," +
                    "'" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(sorgu);
            }
            catch (Exception)
            {
                // If any input is null, the Replace calls here throw as well, and that exception
                // leaves the web method.
                sorgu = "insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) " +
                    "VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust'," +
                    "'" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "'," +
                    "'" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm2);

        }

        //veri 1 3 turkce
        [WebMethod]
        public string get_ws_sorgu3(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            // Three-column form of get_ws_sorgu1: the same query shape without log_yet_cihaz, host
            // filter or token replacement, with no try block and no log. A result with fewer than
            // three columns throws out of the method.
            List<get_ws_sorgu_model3> lsm3 = new List<get_ws_sorgu_model3>();
            lsm3.Clear();

            sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'";
            foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
            {
                lsm3.Add(new get_ws_sorgu_model3()
                {
                    veri1 = dr[0].ToString(),
                    veri2 = dr[1].ToString(),
                    veri3 = dr[2].ToString()
                });
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm3);
        }

        //veri 1 4 turkce
        [WebMethod]
        public string get_ws_sorgu4(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            // Four-column variant with the same query shape and the same failure behaviour as
            // get_ws_sorgu3.
            List<get_ws_sorgu_model4> lsm4 = new List<get_ws_sorgu_model4>();
            lsm4.Clear();

            sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'";
            foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
            {
                lsm4.Add(new get_ws_sorgu_model4()
                {
                    veri1 = dr[0].ToString(),
                    veri2 = dr[1].ToString(),
                    veri3 = dr[2].ToString(),
                    veri4 = dr[3].ToString()
                });
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm4);
        }

        //veri 1 5 turkce
        [WebMethod]
        public string get_ws_sorgu5(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            // Five-column variant; dr[4] needs at least five columns, and any exception leaves the
            // method unlogged.
            List<get_ws_sorgu_model5> lsm5 = new List<get_ws_sorgu_model5>();
            lsm5.Clear();

            sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'";
            foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
            {
                lsm5.Add(new get_ws_sorgu_model5()
                {
                    veri1 = dr[0].ToString(),
                    veri2 = dr[1].ToString(),
                    veri3 = dr[2].ToString(),
                    veri4 = dr[3].ToString(),
                    veri5 = dr[4].ToString()
                });
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm5);
        }

        //veri 1 6 turkce
        [WebMethod]
        public string get_ws_sorgu6(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            // Six-column reader built like get_ws_sorgu2: token replacement in alan3, host-name
            // filter, and a log_sorgu row with durum 1 or 0.
            List<get_ws_sorgu_model6> lsm6 = new List<get_ws_sorgu_model6>();
            lsm6.Clear();

            try
            {
                sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where " + alan3.Replace("11154125", " PERSONELLER ") + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'";
                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    lsm6.Add(new get_ws_sorgu_model6()
                    {
                        veri1 = dr[0].ToString(),
                        veri2 = dr[1].ToString(),
                        veri3 = dr[2].ToString(),
                        veri4 = dr[3].ToString(),
                        veri5 = dr[4].ToString(),
                        veri6 = dr[5].ToString()
                    });
                }

                // Same rebuilt log text as in get_ws_sorgu2, so the log shows neither the host
                // filter nor the token replacement.
                sorgu = "insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) " +
                    "VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust'," +
                    "'" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "'," +
                    "'" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(sorgu);
            }
            catch (Exception)
            {
                sorgu = "insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) " +
                    "VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust'," +
                    "'" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "'," +
                    "'" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm6);
        }

        /***************************************UTF-8 TELEMETRİ EKLE******************************************************/
        [WebMethod]
        public string set_ws_komut(string alan1, string alan2, string dogrulama, string vsk, string uye_id)
        {
            // Queues a telemetry command, text alan2, for machine alan1. It inserts a
            // telemetri_komut row under the guard, sends the same pair to an HTTP endpoint whose
            // base comes from the remoteme_url app setting, and writes REMOTEME log rows. The
            // array holds one OK element when the insert ran.
            List<get_ws_sorgu_model1> lsm1 = new List<get_ws_sorgu_model1>();
            lsm1.Clear();

            try
            {
                // The new row takes telemetri_mac from cihazlar.vend_mac and tel_pass from
                // telemetri_ayar for the machine, each falling back to the text HATA when no row
                // exists. It starts at durum 0, and kay_tarih is stamped with server time in style
                // 104 followed by 108.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\nBEGIN \r\nINSERT INTO telemetri_komut(cihaz_id,uye_id,telemetri_mac,ph_bilgi,tel_pass,komut,durum,kay_tarih) OUTPUT 'OK' VALUES ({cihaz_id},{uye_id},ISNULL((select vend_mac from cihazlar where cihazlar.cihaz_id={cihaz_id}),'HATA'),'{dogrulama}',ISNULL((select tel_pass from telemetri_ayar where cihaz_id={cihaz_id}),'HATA'),'{komut}',0,(select convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108))) \r\nEND";

                // alan1 is substituted bare, as the numeric cihaz_id, in three places, and alan2
                // goes inside quotes as the command. uye_id is also bare, so both ids must be
                // numeric text for the batch to parse.
                sorgu = sorgu.Replace("{cihaz_id}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{komut}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{uye_id}", uye_id);

                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    lsm1.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = dr[0].ToString()
                    });
                }

                // The HTTP call has its own try, so a network failure does not skip the success
                // log. Instead it writes an extra REMOTEME row with durum 0 that holds alan1 and
                // alan2, then falls through.
                try//EĞER İNTERNET DURUMUNDA HATA OLUŞURSA BU TRY YAPISI KULLANILIYOR
                {
                    // The URL ends with alan1, the literal TEXT and alan2 as path segments, so
                    // alan2 must be usable as a single path segment for the endpoint to receive it
                    // whole.
                    WebRequest webRequest1 = WebRequest.Create(ConfigurationManager.AppSettings["remoteme_url"] + "/api/REMOTEME_API_TOKEN/rest/v1/variable/set/variableValue/" + alan1 + "/TEXT/" + alan2 + "/");
                    webRequest1.Method = "GET";
                    // GetResponse throws WebException for connection errors and for error status
                    // codes alike. The body is never read; the response is only closed to release
                    // the connection.
                    WebResponse webResponse1 = webRequest1.GetResponse();
                    webResponse1.Close();
                }
                catch (Exception)
                {
                    if (uye_id == "")
                    {
                        uye_id = "0";
                    }

                    sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + alan1.Replace("'", "/ust") + " " + alan2.Replace("'", "/ust") + "','REMOTEME','" + tirnak(uye_id) + "','" + tirnak(dogrulama) + "','" + tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                    db.cmd_mola(sorgu);
                }

                if (uye_id == "")
                {
                    uye_id = "0";
                }
                // Success log with durum 1. After an HTTP failure sorgu already holds the inner
                // log insert, so this row records that statement rather than the telemetry batch.
                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','REMOTEME'," + uye_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(sorgu);
            }
            catch (Exception)
            {
                // Reached when the guarded insert, either log call, or a null input to Replace
                // throws; it writes a REMOTEME row with durum 0.
                if (uye_id == "")
                {
                    uye_id = "0";
                }

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','REMOTEME'," + uye_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm1);
        }

        /***************************************UTF-8 ÇEK 7 TANE***********************************/
        [WebMethod]
        public string get_ws_sorgu7(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            // Seven-column reader that places the ph_bilgi, versiyon_kodu and host-name filters
            // before alan3. alan3 is appended last after and, so it needs no trailing and, and no
            // token replacement is applied.
            List<get_ws_sorgu_model7> lsm7 = new List<get_ws_sorgu_model7>();
            lsm7.Clear();

            try
            {
                sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "' and " + alan3;
                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    lsm7.Add(new get_ws_sorgu_model7()
                    {
                        veri1 = dr[0].ToString(),
                        veri2 = dr[1].ToString(),
                        veri3 = dr[2].ToString(),
                        veri4 = dr[3].ToString(),
                        veri5 = dr[4].ToString(),
                        veri6 = dr[5].ToString(),
                        veri7 = dr[6].ToString()
                    });
                }

                // The logged text puts alan3 before the fixed filters, the reverse of the order
                // that was executed, and leaves out the host-name filter.
                sorgu = "insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) " +
                    "VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust'," +
                    "'" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "'," +
                    "'" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(sorgu);
            }
            catch (Exception)
            {
                sorgu = "insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) " +
                    "VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust'," +
                    "'" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "'," +
                    "'" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm7);

        }

        /***************************************UTF-8 ÇEK 8 TANE***********************************/
        [WebMethod]
        public string get_ws_sorgu8(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            // Eight-column reader shaped like get_ws_sorgu7 (alan3 last), but with the 11154125
            // token replaced in alan3, and a log_sorgu row on both paths.
            List<get_ws_sorgu_model8> lsm8 = new List<get_ws_sorgu_model8>();
            lsm8.Clear();

            try
            {
                sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "' and " + alan3.Replace("11154125", " PERSONELLER ");
                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    lsm8.Add(new get_ws_sorgu_model8()
                    {
                        veri1 = dr[0].ToString(),
                        veri2 = dr[1].ToString(),
                        veri3 = dr[2].ToString(),
                        veri4 = dr[3].ToString(),
                        veri5 = dr[4].ToString(),
                        veri6 = dr[5].ToString(),
                        veri7 = dr[6].ToString(),
                        veri8 = dr[7].ToString()
                    });
                }

                sorgu = "insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) " +
                    "VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust'," +
                    "'" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "'," +
                    "'" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(sorgu);
            }
            catch (Exception)
            {
                sorgu = "insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) " +
                    "VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust'," +
                    "'" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "'," +
                    "'" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm8);

        }

        /***************************************ÖZEL ÇEK SELECT 8 TANE************************************/
        [WebMethod]
        public string al_ws_sorgu8(string alan1, string alan2, string alan3, string dogrulama, string vsk, string p_id)
        {
            // Eight-column reader like get_ws_sorgu8, but it keeps the statement in the local
            // komutlar instead of the sorgu field and logs to log_webservis with type SELECT and
            // the caller's p_id.
            List<get_ws_sorgu_model8> lsm8 = new List<get_ws_sorgu_model8>();
            lsm8.Clear();

            // Built before the try, so the catch block can log the exact statement. An exception
            // here, such as a null alan3, is not caught and leaves the method.
            string komutlar = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "' and " + alan3.Replace("11154125", " PERSONELLER ");

            try
            {
                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, komutlar)).Rows)
                {
                    lsm8.Add(new get_ws_sorgu_model8()
                    {
                        veri1 = dr[0].ToString(),
                        veri2 = dr[1].ToString(),
                        veri3 = dr[2].ToString(),
                        veri4 = dr[3].ToString(),
                        veri5 = dr[4].ToString(),
                        veri6 = dr[5].ToString(),
                        veri7 = dr[6].ToString(),
                        veri8 = dr[7].ToString()
                    });
                }

                if (p_id == "")
                {
                    p_id = "0";
                }
                // p_id goes into the log as a bare number, so it must be numeric text; an empty
                // value becomes 0 just above.
                komutlar = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(komutlar);
            }
            catch (Exception)
            {
                // Both this path and the success path write durum 1, so for this method durum does
                // not tell a failed read from a successful one.
                if (p_id == "")
                {
                    p_id = "0";
                }

                komutlar = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(komutlar);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm8);
        }

        /***************************************ÇEK SELECT 19 TANE*************************************************/
        [WebMethod]
        public string al_ws_sorgu19(string alan1, string alan2, string alan3, string dogrulama, string vsk, string p_id)
        {
            // Nineteen-column form of al_ws_sorgu8, with the same statement shape, local komutlar,
            // SELECT logging and durum 1 on both paths.
            List<get_ws_sorgu_model19> lsm19 = new List<get_ws_sorgu_model19>();
            lsm19.Clear();

            // A result with fewer than 19 columns makes dr[18] throw inside the loop, so the
            // client gets [] and the catch logs the statement.
            string komutlar = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "' and " + alan3.Replace("11154125", " PERSONELLER ");

            try
            {
                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, komutlar)).Rows)
                {
                    lsm19.Add(new get_ws_sorgu_model19()
                    {
                        veri1 = dr[0].ToString(),
                        veri2 = dr[1].ToString(),
                        veri3 = dr[2].ToString(),
                        veri4 = dr[3].ToString(),
                        veri5 = dr[4].ToString(),
                        veri6 = dr[5].ToString(),
                        veri7 = dr[6].ToString(),
                        veri8 = dr[7].ToString(),
                        veri9 = dr[8].ToString(),
                        veri10 = dr[9].ToString(),
                        veri11 = dr[10].ToString(),
                        veri12 = dr[11].ToString(),
                        veri13 = dr[12].ToString(),
                        veri14 = dr[13].ToString(),
                        veri15 = dr[14].ToString(),
                        veri16 = dr[15].ToString(),
                        veri17 = dr[16].ToString(),
                        veri18 = dr[17].ToString(),
                        veri19 = dr[18].ToString()
                    });
                }

                if (p_id == "")
                {
                    p_id = "0";
                }
                komutlar = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(komutlar);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }

                komutlar = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(komutlar);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm19);
        }

        /***************************************ÖZEL ÇEK BİRLEŞMİŞ 8 TANE************************************/
        [WebMethod]
        public string get_ws_birlesmis_sorgu8(string alan1, string alan2, string dogrulama, string vsk, string p_id)
        {
            // Returns the UNION of two complete client SELECTs, alan1 and alan2, inside the guard,
            // mapped to eight positional fields, and logs the type SELECT_BİRLEŞMİŞ.
            List<get_ws_sorgu_model8> lsm8 = new List<get_ws_sorgu_model8>();
            lsm8.Clear();

            string komutlar = "";
            try
            {
                // UNION requires both selects to produce the same number of columns and removes
                // duplicate rows across them; each must give at least eight columns for the
                // mapping. Only {dogrulama} and {vsk} are replaced, so other braces in the selects
                // pass through unchanged.
                komutlar = "IF EXISTS(SELECT 1 FROM telefonlar, android_aktif_versiyon, log_yet_cihaz WHERE ph_bilgi = '{dogrulama}' and android_aktif_versiyon.versiyon_kodu = '{vsk}' and device_name = 'ns1CAC6CC1EBD16') \r\n\r\n" +
                                "BEGIN\r\n" +
                                    alan1 + " UNION " + alan2 +
                                " END";
                
                komutlar = komutlar.Replace("{dogrulama}", dogrulama);
                komutlar = komutlar.Replace("{vsk}", vsk);

                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, komutlar)).Rows)
                {
                    lsm8.Add(new get_ws_sorgu_model8()
                    {
                        veri1 = dr[0].ToString(),
                        veri2 = dr[1].ToString(),
                        veri3 = dr[2].ToString(),
                        veri4 = dr[3].ToString(),
                        veri5 = dr[4].ToString(),
                        veri6 = dr[5].ToString(),
                        veri7 = dr[6].ToString(),
                        veri8 = dr[7].ToString()
                    });
                }
                if (p_id == "")
                {
                    p_id = "0";
                }
                komutlar = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(komutlar);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }

                // The failure log is stored in sorgu, while its text comes from komutlar, which
                // still holds the guarded union, or its initial value if building the union threw.
                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm8);
        }

        /**********************MAPS***********************************/
        [WebMethod]
        public string get_ws_birlesmis_sorgu8_maps(string alan1, string dogrulama, string vsk, string p_id)
        {
            // Runs one client SELECT, but first rewrites otomat_Satis: every row whose tarih fails
            // isdate gets tarih and saat copied from kay_tarih and kay_Saat. This write happens on
            // every call that passes the guard, before alan1 runs.
            List<get_ws_sorgu_model8> lsm8 = new List<get_ws_sorgu_model8>();
            lsm8.Clear();

            string komutlar = "";
            try
            {
                // After the update, a later convert(datetime, tarih) in alan1 reads kay_tarih on
                // the rewritten rows instead of the text that isdate rejected.
                komutlar = "IF EXISTS(SELECT 1 FROM telefonlar, android_aktif_versiyon, log_yet_cihaz WHERE ph_bilgi = '{dogrulama}' and android_aktif_versiyon.versiyon_kodu = '{vsk}' and device_name = 'ns1CAC6CC1EBD16') \r\n\r\n" +
                                "BEGIN\r\n\r\n" +
                                    "update otomat_Satis set tarih=kay_tarih,saat=kay_Saat where isdate(tarih)=0\r\n\r\n" +
                                    alan1 +
                                " END";

                komutlar = komutlar.Replace("{dogrulama}", dogrulama);
                komutlar = komutlar.Replace("{vsk}", vsk);

                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, komutlar)).Rows)
                {
                    lsm8.Add(new get_ws_sorgu_model8()
                    {
                        veri1 = dr[0].ToString(),
                        veri2 = dr[1].ToString(),
                        veri3 = dr[2].ToString(),
                        veri4 = dr[3].ToString(),
                        veri5 = dr[4].ToString(),
                        veri6 = dr[5].ToString(),
                        veri7 = dr[6].ToString(),
                        veri8 = dr[7].ToString()
                    });
                }
                if (p_id == "")
                {
                    p_id = "0";
                }
                komutlar = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(komutlar);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm8);
        }

        [WebMethod]
        public string get_ws_birlesmis_sorgu19_maps(string alan1, string dogrulama, string vsk, string p_id)
        {
            // Nineteen-column form of get_ws_birlesmis_sorgu8_maps, including the same
            // otomat_Satis date rewrite before alan1.
            List<get_ws_sorgu_model19> lsm19 = new List<get_ws_sorgu_model19>();
            lsm19.Clear();

            string komutlar = "";
            try
            {
                komutlar = "IF EXISTS(SELECT 1 FROM telefonlar, android_aktif_versiyon, log_yet_cihaz WHERE ph_bilgi = '{dogrulama}' and android_aktif_versiyon.versiyon_kodu = '{vsk}' and device_name = 'ns1CAC6CC1EBD16') \r\n\r\n" +
                                "BEGIN\r\n\r\n" +
                                    "update otomat_Satis set tarih=kay_tarih,saat=kay_Saat where isdate(tarih)=0\r\n\r\n" +
                                    alan1 +
                                " END";

                komutlar = komutlar.Replace("{dogrulama}", dogrulama);
                komutlar = komutlar.Replace("{vsk}", vsk);

                foreach (DataRow dr in db.GetDataTable_mola(Fonksiyon.telefon_kontrollu(dogrulama, vsk, komutlar)).Rows)
                {
                    lsm19.Add(new get_ws_sorgu_model19()
                    {
                        veri1 = dr[0].ToString(),
                        veri2 = dr[1].ToString(),
                        veri3 = dr[2].ToString(),
                        veri4 = dr[3].ToString(),
                        veri5 = dr[4].ToString(),
                        veri6 = dr[5].ToString(),
                        veri7 = dr[6].ToString(),
                        veri8 = dr[7].ToString(),
                        veri9 = dr[8].ToString(),
                        veri10 = dr[9].ToString(),
                        veri11 = dr[10].ToString(),
                        veri12 = dr[11].ToString(),
                        veri13 = dr[12].ToString(),
                        veri14 = dr[13].ToString(),
                        veri15 = dr[14].ToString(),
                        veri16 = dr[15].ToString(),
                        veri17 = dr[16].ToString(),
                        veri18 = dr[17].ToString(),
                        veri19 = dr[18].ToString()
                    });
                }
                if (p_id == "")
                {
                    p_id = "0";
                }
                komutlar = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(komutlar);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm19);
        }

        [WebMethod]
        public string get_ws_birlesmis_sorgu19_maps_new(string alan1, string dogrulama, string vsk, string p_id)
        {
            // Builds a machine status report with 19 columns for each visible machine of a visible
            // firm, ordered by firm name. The batch is fixed text; it runs directly on baglanti
            // through komut, and the result is logged as SELECT_BİRLEŞMİŞ.
            List<get_ws_sorgu_model19> lsm19 = new List<get_ws_sorgu_model19>();
            lsm19.Clear();

            string komutlar = "";
            try
            {
                // #veri counts sales per machine and product made after the machine's
                // son_dol_zaman, for machines with c_nsiz_id 1, by comparing kay_tarih and
                // kay_saat as one datetime. #veri_satis holds the minutes since each such
                // machine's latest sale in a text column, so sure + ' dk' in the report
                // concatenates instead of adding.
                komutlar = "declare @ilk_tarih nvarchar(20) \r\n   set @ilk_tarih=convert(nvarchar(20),dateadd(week,-2,getdate()),104)\r\n\r\n" +
            "CREATE TABLE #veri (oto_id int,u_id int,adet int)\r\n" +
            "INSERT INTO #veri (oto_id,u_id,adet)\r\n" +
            "SELECT\r\n    os.oto_id,\r\n    os.u_id,\r\n\tcount(os.oto_id)\r\n" +
            "FROM\r\n    otomat_Satis os\r\n" +
            "JOIN\r\n    cihazlar c ON os.oto_id = c.cihaz_id\r\n" +
            "WHERE\r\n    convert(datetime,CONCAT(os.kay_tarih, ' ', os.kay_saat)) > convert(datetime,c.son_dol_zaman) and c.c_nsiz_id=1\r\n" +
            "\tgroup by os.oto_id,os.u_id\r\n\r\n" +
            "CREATE TABLE #veri_satis (oto_id int,sure nvarchar(20))\r\n" +
            "INSERT INTO #veri_satis (oto_id,sure)\r\n" +
            "SELECT\r\n    os.oto_id,\r\n    datediff(minute,max(convert(datetime,os.kay_tarih+' '+os.kay_saat)),getdate())\r\n" +
            "FROM\r\n    otomat_Satis os\r\n" +
            "JOIN\r\n    cihazlar c ON os.oto_id = c.cihaz_id\r\n" +
            "WHERE\r\n    c.c_nsiz_id=1\r\n" +
            "\tgroup by os.oto_id\r\n\r\n\r\n";
        // STOK is the percentage left since the last fill. Capacity is the sum of spiral_tip in
        // cihaz_depo (only u_id 7 when c_tip_id is 1) and sold is the #veri count, so capacity 200
        // with 50 sold gives (200-50)/200*100 = 75.00. A capacity of 0 or 1 becomes NULL through
        // the two nullif calls, the division yields NULL and isnull reports 0; machines without
        // c_nsiz_id 1 get 0.
        komutlar += "select \r\n\r\n" +
        "cihazlar.cihaz_id as 'OT.NUM',\r\n" +
        "f_adi as 'FİRMA ADI',\r\n" +
        "c_bolge_ad as 'BÖLGE ADI',\r\n" +
        "(select c_model_adi from cihaz_model where cihaz_model.c_model_id=cihazlar.c_model_id) as 'MODEL ADI',\r\n" +
        "(select c_tip_adi from cihaz_tip where cihaz_tip.c_tip_id=cihazlar.c_tip_id) as 'CİHAZ TİP',\r\n" +

        "(case when cihazlar.c_nsiz_id=1 then \r\n" +
        "(case when cihazlar.c_tip_id=1 then\r\n" +
        "(isnull(convert(decimal(18,2),(convert(decimal(18,4),isnull((select sum(spiral_tip) from cihaz_depo where cihaz_depo.cihaz_id=cihazlar.cihaz_id and cihaz_depo.u_id=7),0))-convert(decimal(18,4),isnull((select sum(adet) from #veri where #veri.oto_id=cihazlar.cihaz_id),0)))/nullif(convert(decimal(18,4),nullif((select sum(spiral_tip) from cihaz_depo where cihaz_depo.cihaz_id=cihazlar.cihaz_id and cihaz_depo.u_id=7),1)),0)*100),0))\r\n" +
        "else\r\n" +
        "(isnull(convert(decimal(18,2),(convert(decimal(18,4),isnull((select sum(spiral_tip) from cihaz_depo where cihaz_depo.cihaz_id=cihazlar.cihaz_id),0))-convert(decimal(18,4),isnull((select sum(adet) from #veri where #veri.oto_id=cihazlar.cihaz_id),0)))/nullif(convert(decimal(18,4),nullif((select sum(spiral_tip) from cihaz_depo where cihaz_depo.cihaz_id=cihazlar.cihaz_id),1)),0)*100),0))\r\n" +
        "end)\r\n" +
        "else\r\n" +
        "0\r\n" +
        "end)\r\n" +
        "as 'STOK',\r\n" +
        "0 as 'KALAN BARDAK',\r\n" +
        "0 as 'GÜN SONU TAHMİNİ SATIŞ (AD)',\r\n" +
        "0 as 'Ç.SAATİ SAYISI',\r\n" +
        "'10' AS 'KALAN SÜRE(GÜN)',\r\n" +
        "SUBSTRING(cihazlar.cihaz_konum, 1, CHARINDEX(',', cihazlar.cihaz_konum) - 1) AS 'lat',\r\n" +
        "SUBSTRING(cihazlar.cihaz_konum, CHARINDEX(',', cihazlar.cihaz_konum) + 1, LEN(cihazlar.cihaz_konum)) AS 'lng',\r\n" +
        "0 as 'bugunadet',\r\n" +

        "CASE WHEN (case when cihazlar.c_nsiz_id=1 then\r\n(case when (select top 1 T2.kay_tarih+' '+T2.kay_saat from telemetri_durum T2 where T2.cihaz_id=cihazlar.cihaz_id order by convert(datetime,kay_tarih+' '+kay_saat) desc) is null\r\n" +
        "THEN '' ELSE\r\n" +
        "convert(nvarchar(20),DATEDIFF(minute,(select top 1 T2.kay_tarih+' '+T2.kay_saat from telemetri_durum T2 where T2.cihaz_id=cihazlar.cihaz_id order by convert(datetime,kay_tarih+' '+kay_saat) desc),getdate())) END)\r\nelse '' end)<45 THEN \r\n" +
        "(case when cihazlar.c_nsiz_id=1 then (case when REPLACE((select top 1 T2.mdbdurum from telemetri_durum T2 where T2.cihaz_id=cihazlar.cihaz_id order by convert(datetime,kay_tarih+' '+kay_saat) desc),'İ','I') like '%AKTIF%'\r\n" +
        "then '(03) AKTIF'\r\n" +
        "ELSE\r\n" +

        "(case when REPLACE((select top 1 T2.mdbdurum from telemetri_durum T2 where T2.cihaz_id=cihazlar.cihaz_id order by convert(datetime,kay_tarih+' '+kay_saat) desc),'İ','I') like '%PASIF%'\r\n" +
        "then '(02) PASIF' ELSE '(04) TANIMSIZ' end ) end) else '(04) TANIMSIZ' end )\r\n" +
        
        "ELSE\r\n" +
        "'(01) BAĞLANTI YOK' END AS 'MDBDURUM',\r\n" +
        
        "case when cihazlar.c_nsiz_id=1 then\r\n(case when (select top 1 T2.kay_tarih+' '+T2.kay_saat from telemetri_durum T2 where T2.cihaz_id=cihazlar.cihaz_id order by convert(datetime,kay_tarih+' '+kay_saat) desc) is null\r\n" +
        "THEN '' ELSE\r\n" +
        "convert(nvarchar(20),DATEDIFF(minute,(select top 1 T2.kay_tarih+' '+T2.kay_saat from telemetri_durum T2 where T2.cihaz_id=cihazlar.cihaz_id order by convert(datetime,kay_tarih+' '+kay_saat) desc),getdate()))+' dk' END)\r\nelse '' end as 'BAGLANTI',\r\n" +

        "(select sure+' dk' from #veri_satis where #veri_satis.oto_id=cihazlar.cihaz_id) as 'SATIŞ'\r\n" +
            ",'','',''\r\n" +
        "from\r\n" +
        "firmalar,cihazlar\r\n" +
        "where\r\n" +
        "firmalar.f_id=cihazlar.f_id and firmalar.f_gizlimi=0 and cihazlar.c_gizlimi=0 ORDER BY f_adi ASC\r\n\r\n" +
        "drop table #veri\r\ndrop table #veri_satis";


                komutlar = komutlar.Replace("{dogrulama}", dogrulama);
                komutlar = komutlar.Replace("{vsk}", vsk);

                // Uses the class's own connection and command. The connection is opened
                // explicitly, and SqlDataAdapter.Fill leaves a connection it did not open still
                // open, which is why Close follows here and again in the catch block.
                komut.Connection = baglanti;
                komut.CommandText = komutlar;
                // CommandTimeout counts seconds, so 600000 lets the batch run for about 6.9 days
                // (600000 / 86400) before it is cancelled.
                komut.CommandTimeout = 600000;
                baglanti.Open();
                SqlDataAdapter da = new SqlDataAdapter(komut);
                DataTable dt = new DataTable();
                // Only the final select returns a result set; the temporary tables live in this
                // connection's session and are dropped at the end. A cihaz_konum without a comma
                // gives SUBSTRING a length of -1, which SQL Server rejects, so one such machine
                // makes Fill throw and the method return [].
                da.Fill(dt);
                baglanti.Close();

                // Positions: veri1 machine id, veri2 firm, veri3 region, veri4 model, veri5 type,
                // veri6 STOK, veri7 to veri10 constants, veri11 and veri12 the text before and
                // after the first comma of cihaz_konum, veri13 0, veri14 MDBDURUM, veri15 minutes
                // since the last telemetry plus dk, veri16 minutes since the last sale plus dk,
                // veri17 to veri19 empty.
                foreach (DataRow dr in dt.Rows)
                {
                    lsm19.Add(new get_ws_sorgu_model19()
                    {
                        veri1 = dr[0].ToString(),
                        veri2 = dr[1].ToString(),
                        veri3 = dr[2].ToString(),
                        veri4 = dr[3].ToString(),
                        veri5 = dr[4].ToString(),
                        veri6 = dr[5].ToString(),
                        veri7 = dr[6].ToString(),
                        veri8 = dr[7].ToString(),
                        veri9 = dr[8].ToString(),
                        veri10 = dr[9].ToString(),
                        veri11 = dr[10].ToString(),
                        veri12 = dr[11].ToString(),
                        veri13 = dr[12].ToString(),
                        veri14 = dr[13].ToString(),
                        veri15 = dr[14].ToString(),
                        veri16 = dr[15].ToString(),
                        veri17 = dr[16].ToString(),
                        veri18 = dr[17].ToString(),
                        veri19 = dr[18].ToString()
                    });
                }

                if (p_id == "")
                {
                    p_id = "0";
                }
                komutlar = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(komutlar);
            }
            catch (Exception)
            {
                // Closes the connection whether Open, Fill or a later step threw; calling Close on
                // an already closed SqlConnection has no effect.
                baglanti.Close();
                if (p_id == "")
                {
                    p_id = "0";
                }

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm19);
        }


        [WebMethod]
        public string get_ws_birlesmis_sorgu19_maps_detay_new(string alan1, string dogrulama, string vsk, string p_id)
        {
            // Per-product detail for one machine: alan1 is parsed as its cihaz_id, and the query
            // lists each product in the machine's drink recipe group with remaining stock, a daily
            // sales forecast, today's sales and fill percentage, as eight positional fields.
            List<get_ws_sorgu_model8> lsm8 = new List<get_ws_sorgu_model8>();
            lsm8.Clear();

            string komutlar = "";
            try
            {
                // Columns: product name, unit, last fill time, remaining stock (capacity from
                // cihaz_depo minus recipe sales since son_dol_zaman), forecast, sold today,
                // doluluk and one empty padding field. Grouping by product merges recipe entries
                // for the same product into one row. long.Parse(alan1) runs while the text is
                // built, so non-numeric input throws before komutlar is assigned, and the failure
                // log records its initial value.
                komutlar = "select \r\n" +
        "(select u_adi from urunler where urunler.u_id=icecek_recete.u_id) as 'ÜRÜN ADI',\r\n" +
        "(select u_birim_tip_adi from urunler,urun_birim_tip where urun_birim_tip.u_birim_tip_id=urunler.gr_tip and urunler.u_id=icecek_recete.u_id) as 'BİRİM',\r\n" +
        "C1.son_dol_zaman as 'FULLEME ZAMANI',\r\n\r\n" +
        "(isnull((select sum(spiral_tip) from cihaz_depo where cihaz_depo.u_id=icecek_recete.u_id and cihaz_depo.cihaz_id=C1.cihaz_id),0)-isnull((select sum(adet) from otomat_satis_stok_recete where otomat_satis_stok_recete.u_id=icecek_recete.u_id and otomat_satis_stok_recete.oto_id=C1.cihaz_id and convert(datetime,otomat_satis_stok_recete.tarih+' '+otomat_satis_stok_recete.saat) between convert(datetime,C1.son_dol_zaman) and getdate()),0)) AS 'KALANSTOK',\r\n\r\n" +
        "isnull(convert(decimal(18,2),((select convert(decimal(18,2),sum(adet)) as '1 GÜNLÜK ADET' from\r\n(select \r\noto_id,\r\nCAST(SUBSTRING(convert(nvarchar(20),convert(datetime,saat),108), 1, 2) AS nvarchar(20))+':00' as 'saat' ,\r\ncount(oto_id) as 'adet'\r\nfrom otomat_satis_stok_recete where otomat_satis_stok_recete.u_id=icecek_recete.u_id and \r\noto_id=C1.cihaz_id and convert(datetime,tarih) between convert(nvarchar(20),dateadd(week,-2,getdate()),104) and dateadd(day,-1,getdate())\r\ngroup by oto_id,CAST(SUBSTRING(convert(nvarchar(20),convert(datetime,saat),108), 1, 2) AS nvarchar(20))) veri)\r\n/\r\n(select top 1 ROW_NUMBER() OVER(ORDER BY tarih ASC) AS rowNum from otomat_satis O2 where O2.oto_id=C1.cihaz_id and convert(datetime,O2.tarih) between convert(nvarchar(20),dateadd(week,-2,getdate()),104) and getdate() group by O2.tarih order by rowNum desc))),0) as 'GÜN SONU TAHMİNİ SATIŞ (AD)',\r\n\r\n" +
        "isnull((select sum(adet) from otomat_satis_stok_recete where otomat_satis_stok_recete.oto_id=C1.cihaz_id and otomat_satis_stok_recete.u_id=icecek_recete.u_id and convert(datetime,otomat_satis_stok_recete.tarih)=convert(datetime,convert(nvarchar(20),getdate(),104))),0) as 'SATILAN',\r\n\r\n" +
        "isnull(convert(decimal(18,2),(((isnull((select spiral_tip from cihaz_depo where cihaz_depo.cihaz_id=C1.cihaz_id and cihaz_depo.u_id=icecek_recete.u_id),0))\r\n" +
        "-\r\n" +
        "isnull((select sum(adet) from otomat_satis_stok_recete where otomat_satis_stok_recete.oto_id=C1.cihaz_id and otomat_satis_stok_recete.u_id=icecek_recete.u_id and convert(datetime,otomat_satis_stok_recete.tarih+' '+otomat_satis_stok_recete.saat) between convert(datetime,C1.son_dol_zaman) and getdate()),0))\r\n" +
        "/\r\n" +
        "nullif((select spiral_tip from cihaz_depo where cihaz_depo.cihaz_id=C1.cihaz_id and cihaz_depo.u_id=icecek_recete.u_id),0))*100),0) as 'doluluk',\r\n" +
        "''\r\n" +
        "from \r\n" +
        "cihazlar C1,icecek_grup_tanim,icecek_recete\r\n" +
        "where \r\n" +
        "icecek_grup_tanim.ic_grup_id=icecek_recete.ic_grup_id and \r\n" +
        "icecek_grup_tanim.sira=icecek_recete.sira and\r\n" +
        "C1.ic_grup_id=icecek_grup_tanim.ic_grup_id and C1.cihaz_id=" + long.Parse(alan1) + " group by C1.son_dol_zaman,cihaz_id,icecek_recete.u_id order by 'ÜRÜN ADI' asc";
            
                komutlar = komutlar.Replace("{dogrulama}", dogrulama);
                komutlar = komutlar.Replace("{vsk}", vsk);

                // Runs on baglanti directly, with the same 600000-second timeout and the same
                // explicit Open and Close as the status report.
                komut.Connection = baglanti;
                komut.CommandText = komutlar;
                komut.CommandTimeout = 600000;
                baglanti.Open();
                SqlDataAdapter da = new SqlDataAdapter(komut);
                DataTable dt = new DataTable();
                da.Fill(dt);
                baglanti.Close();

                // veri5 is the product's recipe sales over the two weeks up to yesterday, divided
                // by the number of distinct sale dates the machine has in otomat_satis over two
                // weeks, found as the largest ROW_NUMBER over grouped dates: 140 sales across 14
                // dates give 10.00. With no dates the divisor is NULL and isnull yields 0. veri7
                // is (capacity - sold since fill) / capacity * 100, and 0 when capacity is 0.
                foreach (DataRow dr in dt.Rows)
                {
                    lsm8.Add(new get_ws_sorgu_model8()
                    {
                        veri1 = dr[0].ToString(),
                        veri2 = dr[1].ToString(),
                        veri3 = dr[2].ToString(),
                        veri4 = dr[3].ToString(),
                        veri5 = dr[4].ToString(),
                        veri6 = dr[5].ToString(),
                        veri7 = dr[6].ToString(),
                        veri8 = dr[7].ToString()
                    });
                }

                if (p_id == "")
                {
                    p_id = "0";
                }
                komutlar = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(komutlar);
            }
            catch (Exception)
            {
                // Closes the connection on any failure before the durum 0 log is written through
                // db.
                baglanti.Close();
                if (p_id == "")
                {
                    p_id = "0";
                }

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm8);
        }

        //maps göster
        [WebMethod]
        public string get_ws_birlesmis_sorgu19_maps_detay_veri_new(string alan1, string alan2, string alan3, string alan4, string dogrulama, string vsk, string p_id)
        {
            // Rebuilds telemetri_durum_zaman_log and returns one 19-column row per machine with
            // c_nsiz_id 1: reader state, elapsed times since the last fill, sale and status
            // message, and the last fill and status times, with the text 0 in the remaining
            // positions.
            List<get_ws_sorgu_model19> lsm19 = new List<get_ws_sorgu_model19>();
            lsm19.Clear();

            string komutlar = "";
            try
            {
                // The log table is shared database state: every call deletes all its rows and
                // refills it with one row per machine holding the last stock movement, last sale
                // and last status time. The status time comes from telemetri_durum_log when it has
                // rows for the machine, otherwise from telemetri_durum, all formatted as style 104
                // plus 108. The final select joins against this snapshot, so overlapping calls act
                // on the same rows.
                komutlar = "declare @bastarih nvarchar(20)\r\ndeclare @bittarih nvarchar(20)\r\ndeclare @bastarih2 nvarchar(20)\r\ndeclare @bittarih2 nvarchar(20)\r\n\r\nset @bastarih='{bastarih}'\r\nset @bittarih='{bittarih}'\r\nset @bastarih2='{bastarih2}'\r\nset @bittarih2='{bittarih2}'\r\n\r\ndelete from telemetri_durum_zaman_log\r\ninsert into telemetri_durum_zaman_log\r\nselect \r\n" +
                                "cihaz_id,\r\n" +
                                "(select convert(nvarchar(20),max(convert(datetime,c2.tarih+' '+c2.saat)),104)+' '+convert(nvarchar(20),max(convert(datetime,c2.tarih+' '+c2.saat)),108) from cihaz_stok_hareket c2 where C2.cihaz_id=cihazlar.cihaz_id) AS 'sondolzaman',\r\n" +
                                "(select convert(nvarchar(20),max(convert(datetime,otomat_satis.kay_tarih+' '+otomat_satis.kay_saat)),104)+' '+convert(nvarchar(20),max(convert(datetime,otomat_satis.kay_tarih+' '+otomat_satis.kay_saat)),108) from otomat_satis where otomat_satis.oto_id=cihazlar.cihaz_id)\tas 'sonsatzaman',\t\r\n" +
                                "(case when (select convert(nvarchar(20),max(convert(datetime,kay_tarih+' '+kay_saat)),104)+' '+convert(nvarchar(20),max(convert(datetime,kay_tarih+' '+kay_saat)),108) from telemetri_durum_log where telemetri_durum_log.cihaz_id=cihazlar.cihaz_id) is null then\r\n" +
                                "(select convert(nvarchar(20),max(convert(datetime,kay_tarih+' '+kay_saat)),104)+' '+convert(nvarchar(20),max(convert(datetime,kay_tarih+' '+kay_saat)),108) from telemetri_durum where telemetri_durum.cihaz_id=cihazlar.cihaz_id) else (select convert(nvarchar(20),max(convert(datetime,kay_tarih+' '+kay_saat)),104)+' '+convert(nvarchar(20),max(convert(datetime,kay_tarih+' '+kay_saat)),108) from telemetri_durum_log where telemetri_durum_log.cihaz_id=cihazlar.cihaz_id) end) as 'sondurumzaman'\r\n\r\n"+
                                "from cihazlar\r\nwhere cihazlar.cihaz_id in (select cihaz_id from cihazlar where cihazlar.c_nsiz_id=1)  group by cihaz_id\r\n\r\n" +

                                "select \r\n" +
                                "cihazlar.cihaz_id,\r\n\r\n\r\n" +

                                "'0' as 'rootadet',\r\n" +
                                "'0' as 'rootmaliyet',\r\n" +
                                "'0' as 'rootciro',\r\n" +
                                "'0' as 'satadet',\r\n" +
                                "'0' as 'satmaliyet',\r\n" +
                                "'0' as 'satciro',\r\n" +

                                "isnull ((select TOP 1 (case when mdbdurum like '%AKTİF%' or mdbdurum like '%AKTIF%' then 'OKUYUCU AKTİF' else 'OKUYUCU PASİF' end) from telemetri_durum_log where telemetri_durum_log.cihaz_id=cihazlar.cihaz_id and mdbdurum!='KONTROL' order by tel_durum_id desc),'VERİ YOK') as 'otomat_durum',\t\t\r\n" +
                                "dbo.CalculateTimeDifference(sondolzaman, getdate()) as 'dolgecsure',\r\n" +
                                "dbo.CalculateTimeDifference(sonsatzaman, getdate()) as 'satgecsure',\r\n" +
                                "(case when sondurumzaman is not null and datediff(minute,sondurumzaman, getdate())<45 then 'OK' else dbo.CalculateTimeDifference(sondurumzaman, getdate()) end) as 'durumgecsure',\r\n" +
                                "isnull(sondolzaman,'-') as 'sondolzaman',\r\n" +
                                "isnull(sondurumzaman,'-') as 'sondurumzaman',\r\n" +
                                "'0' as 'rootadet2',\r\n" +
                                "'0' as 'rootmaliyet2',\r\n" +
                                "'0' as 'rootciro2',\r\n" +
                                "'0' as 'satadet2',\r\n" +
                                "'0' as 'satmaliyet2',\r\n" +
                                "'0' as 'satciro2'\r\n\r\n" +

                                "from cihazlar,telemetri_durum_zaman_log\r\n" +
                                "where \r\n" +
                                "cihazlar.cihaz_id=telemetri_durum_zaman_log.cihaz_id and cihazlar.cihaz_id in (select cihaz_id from cihazlar where cihazlar.c_nsiz_id=1) \r\n" +
                                "group by cihazlar.cihaz_id,sondolzaman,sonsatzaman,sondurumzaman";

                // alan1 to alan4 are quote-escaped into the four date variables declared at the
                // top of the batch, since they sit inside quoted literals.
                komutlar = komutlar.Replace("{bastarih}", tirnak(alan1));
                komutlar = komutlar.Replace("{bittarih}", tirnak(alan2));
                komutlar = komutlar.Replace("{bastarih2}", tirnak(alan3));
                komutlar = komutlar.Replace("{bittarih2}", tirnak(alan4));
                komutlar = komutlar.Replace("{dogrulama}", dogrulama);
                komutlar = komutlar.Replace("{vsk}", vsk);

                // Same direct execution as the other *_new methods: the class connection, a
                // 600000-second timeout, and an explicit Open before Fill and Close after it.
                komut.Connection = baglanti;
                komut.CommandText = komutlar;
                komut.CommandTimeout = 600000;
                baglanti.Open();
                SqlDataAdapter da = new SqlDataAdapter(komut);
                DataTable dt = new DataTable();
                da.Fill(dt);
                baglanti.Close();

                // Positions: veri1 cihaz_id, veri2 to veri7 and veri14 to veri19 the text 0, veri8
                // reader state, veri9 to veri11 dbo.CalculateTimeDifference results for the fill,
                // sale and status times, veri12 and veri13 the last fill and status times, or -
                // when missing.
                foreach (DataRow dr in dt.Rows)
                {
                    // veri8 comes from the latest telemetri_durum_log row by tel_durum_id whose
                    // mdbdurum is not KONTROL: text containing AKTİF or AKTIF gives OKUYUCU AKTİF,
                    // any other text OKUYUCU PASİF, and no row VERİ YOK. veri11 is OK when the
                    // last status time is under 45 minutes old, otherwise the elapsed value.
                    lsm19.Add(new get_ws_sorgu_model19()
                    {
                        veri1 = dr[0].ToString(),
                        veri2 = dr[1].ToString(),
                        veri3 = dr[2].ToString(),
                        veri4 = dr[3].ToString(),
                        veri5 = dr[4].ToString(),
                        veri6 = dr[5].ToString(),
                        veri7 = dr[6].ToString(),
                        veri8 = dr[7].ToString(),
                        veri9 = dr[8].ToString(),
                        veri10 = dr[9].ToString(),
                        veri11 = dr[10].ToString(),
                        veri12 = dr[11].ToString(),
                        veri13 = dr[12].ToString(),
                        veri14 = dr[13].ToString(),
                        veri15 = dr[14].ToString(),
                        veri16 = dr[15].ToString(),
                        veri17 = dr[16].ToString(),
                        veri18 = dr[17].ToString(),
                        veri19 = dr[18].ToString()
                    });
                }

                if (p_id == "")
                {
                    p_id = "0";
                }
                komutlar = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_mola(komutlar);
            }
            catch (Exception)
            {
                // Closes the connection on any failure, including one from the delete and refill
                // of telemetri_durum_zaman_log.
                baglanti.Close();
                if (p_id == "")
                {
                    p_id = "0";
                }

                sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + komutlar.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_mola(sorgu);
            }

            // An empty array covers both a failed batch and a database with no c_nsiz_id 1
            // machines.
            return Newtonsoft.Json.JsonConvert.SerializeObject(lsm19);
        }
    }
}
