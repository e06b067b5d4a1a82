/*
 * Serves SOAP web methods that let a client identified by a phone value (dogrulama) and a version
 * code (vsk) log in, read query results and run insert or update batches against one database.
 * Query results come back as JSON arrays built with Json.NET. Write methods take SQL fragments
 * from the caller, turn each /ust back into a quote, and place them in an IF EXISTS guarded batch.
 * That batch goes through Fonksiyon.telefon_kontrollu before db runs it. Most methods then write
 * an audit row to log_webservis or log_sorgu, storing quotes as /ust, and the shared sorgu field
 * carries a built batch from try into catch for that logging.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// Registers the class as an ASMX web service under the default namespace with a Basic Profile
    /// 1.1 binding. Each public method marked WebMethod becomes a SOAP operation whose string
    /// return value carries JSON text.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]

    public class ws_ikincil_elnonor : System.Web.Services.WebService
    {
        public ws_ikincil_elnonor()
        {
        }
        /// <summary>
        /// Database helper used by all data methods. GetDataTable_elnonor runs statements whose
        /// rows are read back, and cmd_elnonor runs log inserts and other statements whose result
        /// is not read.
        /// </summary>
        Fonksiyon db = new Fonksiyon();
        /// <summary>
        /// Holds the batch text built by methods that assign it without declaring a local of the
        /// same name, so their catch blocks can log the batch. It starts null. Methods that declare
        /// a local sorgu inside try see this field, not their local, in their catch block.
        /// </summary>
        string sorgu;

        #region GENEL'de🅿

        /// <summary>
        /// Returns fixed text without touching the database, so it can show that the service
        /// answers at all.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. a'b
        /// becomes a''b. A null value becomes an empty string instead of throwing.
        /// </summary>
        private static string Tirnak(string deger)
        {
            return deger == null ? "" : deger.Replace("'", "''");
        }

        /// <summary>
        /// Masks the password in a logged query by finding the exact fragment pass='...' that the
        /// login methods built with Tirnak(pass) and replacing it with pass='***'. Both sides use
        /// Tirnak, so a password x'y is matched as x''y. If the fragment is absent the query comes
        /// back unchanged. A null query yields an empty string, which the login catch blocks rely
        /// on when the field is still null.
        /// </summary>
        private static string SifresizSorgu(string sorgu, string pass)
        {
            return sorgu == null ? "" : sorgu.Replace("pass='" + Tirnak(pass) + "'", "pass='***'");
        }

        /// <summary>
        /// Row models: each veriN property receives column N-1 of a result row as text. A modelN
        /// therefore fits queries returning at least N columns; extra columns are ignored and too
        /// few make the row indexer throw. Json.NET writes the list as an array of objects keyed
        /// veri1 to veriN.
        /// </summary>
        public class get_ws_sorgu_model1
        {
            public string veri1 { get; set; }
        }
        public class get_ws_sorgu_model2
        {
            public string veri1 { get; set; }
            public string veri2 { get; set; }
        }
        public class get_ws_sorgu_model3
        {
            public string veri1 { get; set; }
            public string veri2 { get; set; }
            public string veri3 { get; set; }
        }
        /// <summary>
        /// Eight-column shape used by get_ws_login2, get_ws_sorgu8, al_ws_sorgu8 and
        /// get_ws_birlesmis_sorgu8, always filled positionally.
        /// </summary>
        public class get_ws_sorgu_model8
        {
            public string veri1 { get; set; }
            public string veri2 { get; set; }
            public string veri3 { get; set; }
            public string veri4 { get; set; }
            public string veri5 { get; set; }
            public string veri6 { get; set; }
            public string veri7 { get; set; }
            public string veri8 { get; set; }
        }
        /// <summary>
        /// Nineteen-column shape. get_ws_login3 and get_ws_login4 pad their select with empty
        /// string literals so that the column count reaches nineteen.
        /// </summary>
        public class get_ws_sorgu_model19
        {
            public string veri1 { get; set; }
            public string veri2 { get; set; }
            public string veri3 { get; set; }
            public string veri4 { get; set; }
            public string veri5 { get; set; }
            public string veri6 { get; set; }
            public string veri7 { get; set; }
            public string veri8 { get; set; }
            public string veri9 { get; set; }
            public string veri10 { get; set; }
            public string veri11 { get; set; }
            public string veri12 { get; set; }
            public string veri13 { get; set; }
            public string veri14 { get; set; }
            public string veri15 { get; set; }
            public string veri16 { get; set; }
            public string veri17 { get; set; }
            public string veri18 { get; set; }
            public string veri19 { get; set; }
        }
        #endregion


        #region FONKSİYON1🅿

        /// <summary>
        /// Named result of get_ws_login. Each property is filled from the selected column of the
        /// same name without the ws_ prefix.
        /// </summary>
        public class get_ws_login_model
        {
            public string ws_adi { get; set; }
            public string ws_soyadi { get; set; }
            public string ws_p_id { get; set; }
            public string ws_y_id { get; set; }
            public string ws_bilgi_adi { get; set; }
            public string ws_gonder_update { get; set; }
            public string ws_c_grup_id { get; set; }
        }

        /// <summary>
        /// Checks credentials for bilgi_id 4 and returns the matching user rows as JSON; an empty
        /// array means no match or an error. Every path writes a KULLANICI GİRİŞ row to
        /// log_webservis. The no-match and error paths first try to register the phone value in
        /// telefonlar and prune duplicate phone rows.
        /// </summary>
        [WebMethod]
        public string get_ws_login(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_login_model> models = new List<get_ws_login_model>();
            models.Clear();
            try
            {
                // Tables are listed with commas and only yetkiler is joined by a condition, so
                // each combination of rows passing the literal filters becomes a result row. The
                // device_name filter uses this server's own host name from Dns.GetHostName, so a
                // login matches only where log_yet_cihaz holds that machine's name. Caller values
                // go through Tirnak, which also lets SifresizSorgu find the password fragment
                // later.
                string sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,gonder_update,c_grup_id from " +
                    "personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz " +
                    "where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=4 and k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "' and ph_bilgi='" + Tirnak(dogrulama) + "' and android_aktif_versiyon.versiyon_kodu='" + Tirnak(vsk) + "' "+
                    "and device_name='"+System.Net.Dns.GetHostName()+"'";
                // bak turns 1 once any row has been read, and it decides which logging path runs
                // below.
                int bak = 0;
                foreach (DataRow row in db.GetDataTable_elnonor(sorgu).Rows)
                {
                    // ToString turns a DBNull column into an empty string, so missing values reach
                    // the client as "" rather than null.
                    models.Add(new get_ws_login_model { ws_adi = row["adi"].ToString(), ws_soyadi = row["soyadi"].ToString(), ws_p_id = row["p_id"].ToString(), ws_y_id = row["y_id"].ToString(), ws_bilgi_adi = row["bilgi_adi"].ToString(), ws_gonder_update = row["gonder_update"].ToString(), ws_c_grup_id = row["c_grup_id"].ToString() });
                    bak = 1;
                }
                if (bak == 1)
                {
                    // Before logging, the query text has its password masked and then every quote
                    // replaced by /ust so it fits inside the quoted literal. p_id is looked up
                    // again from k_adi and pass, falling back to 0. Date and time are server-clock
                    // strings in dd.MM.yyyy and HH:mm:ss form, and ip_adres is the caller's
                    // address.
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SifresizSorgu(sorgu, pass).Replace("'", "/ust") +
                        "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "'),0),'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                    db.cmd_elnonor(sorgu1);
                }
                else
                {
                    // Inserts k_adi + "_" + vsk together with the phone value into telefonlar, but
                    // only when the user name and password match a personeller row. For example,
                    // user u1 with vsk 42 gives u1_42. A wrong password inserts nothing.
                    db.cmd_elnonor("insert into telefonlar SELECT '" + Tirnak(k_adi) + "_" + Tirnak(vsk) + "','" + Tirnak(dogrulama) + "' WHERE EXISTS(select 1 from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "')");
                    // Then, across the whole telefonlar table, deletes the lowest tel_id of each
                    // ph_bilgi that appears more than once. With tel_id 3 and 9 sharing one value,
                    // 3 is deleted and 9 kept. Each call removes only one row per duplicated
                    // value, so three copies need two calls to leave one.
                    db.cmd_elnonor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    // In this method the no-match path also logs durum 1, the same value as a
                    // successful login.
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SifresizSorgu(sorgu, pass).Replace("'", "/ust") +
                        "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "'),0),'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                    db.cmd_elnonor(sorgu1);
                }
            }
            catch (Exception)
            {
                // The catch block repeats the registration and cleanup. The sorgu declared inside
                // try is out of scope here, so SifresizSorgu receives the instance field instead.
                // That field is null unless set earlier on this instance, which makes the logged
                // query empty.
                db.cmd_elnonor("insert into telefonlar SELECT '" + Tirnak(k_adi) + "_" + Tirnak(vsk) + "','" + Tirnak(dogrulama) + "' WHERE EXISTS(select 1 from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "')");
                db.cmd_elnonor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SifresizSorgu(sorgu, pass).Replace("'", "/ust") +
                        "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "'),0),'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_elnonor(sorgu1);
            }
            // Rows added before a failure are still returned; with no rows the result is [].
            return JsonConvert.SerializeObject(models);
        }

        /// <summary>
        /// Same fields as get_ws_login_model plus ws_ws_adi, which is filled from the ws_adi
        /// column.
        /// </summary>
        public class get_ws_login_model1
        {
            public string ws_adi { get; set; }
            public string ws_soyadi { get; set; }
            public string ws_p_id { get; set; }
            public string ws_y_id { get; set; }
            public string ws_bilgi_adi { get; set; }
            public string ws_gonder_update { get; set; }
            public string ws_c_grup_id { get; set; }
            public string ws_ws_adi { get; set; }
        }

        /// <summary>
        /// Same flow as get_ws_login but filtered on bilgi_id 5 and also returning ws_adi. Its
        /// no-match and error logs also carry durum 1.
        /// </summary>
        [WebMethod]
        public string get_ws_login1(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_login_model1> models = new List<get_ws_login_model1>();
            models.Clear();
            try
            {
                string sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,ws_adi,gonder_update,c_grup_id from " +
                    "personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz " +
                    "where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "' and ph_bilgi='" + Tirnak(dogrulama) + "' and android_aktif_versiyon.versiyon_kodu='" + Tirnak(vsk) + "' " +
                    "and device_name='" + System.Net.Dns.GetHostName() + "'";
                int bak = 0;
                foreach (DataRow row in db.GetDataTable_elnonor(sorgu).Rows)
                {
                    models.Add(new get_ws_login_model1 { ws_ws_adi = row["ws_adi"].ToString(), ws_adi = row["adi"].ToString(), ws_soyadi = row["soyadi"].ToString(), ws_p_id = row["p_id"].ToString(), ws_y_id = row["y_id"].ToString(), ws_bilgi_adi = row["bilgi_adi"].ToString(), ws_gonder_update = row["gonder_update"].ToString(), ws_c_grup_id = row["c_grup_id"].ToString() });
                    bak = 1;
                }
                if (bak == 1)
                {
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SifresizSorgu(sorgu, pass).Replace("'", "/ust") +
                        "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "'),0),'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                    db.cmd_elnonor(sorgu1);
                }
                else
                {
                    db.cmd_elnonor("insert into telefonlar SELECT '" + Tirnak(k_adi) + "_" + Tirnak(vsk) + "','" + Tirnak(dogrulama) + "' WHERE EXISTS(select 1 from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "')");
                    db.cmd_elnonor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SifresizSorgu(sorgu, pass).Replace("'", "/ust") +
                        "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "'),0),'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                    db.cmd_elnonor(sorgu1);
                }
            }
            catch (Exception)
            {
                db.cmd_elnonor("insert into telefonlar SELECT '" + Tirnak(k_adi) + "_" + Tirnak(vsk) + "','" + Tirnak(dogrulama) + "' WHERE EXISTS(select 1 from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "')");
                db.cmd_elnonor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SifresizSorgu(sorgu, pass).Replace("'", "/ust") +
                        "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "'),0),'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_elnonor(sorgu1);
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON2🅿

        /// <summary>
        /// Same login flow with bilgi_id 5, returned as positional get_ws_sorgu_model8 rows in
        /// which veri6 holds the order time window. Unlike the first two logins, its no-match and
        /// error paths log durum 0.
        /// </summary>
        [WebMethod]
        public string get_ws_login2(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model8> models = new List<get_ws_sorgu_model8>();
            models.Clear();
            try
            {
                // The subquery builds the window from cihaz_gruplari for the user's c_grup_id. SQL
                // Server's SUBSTRING with start 0 and length 6 yields the first five characters,
                // so 08:30:00 and 18:00:00 give 08:30 - 18:00. A missing group or a null time
                // gives NULL, which reaches the client as an empty string.
                string sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat',gonder_update,c_grup_id from " +
                    "personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz " +
                    "where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "' and ph_bilgi='" + Tirnak(dogrulama) + "' and android_aktif_versiyon.versiyon_kodu='" + Tirnak(vsk) + "' " +
                    "and device_name='" + System.Net.Dns.GetHostName() + "'";
                int bak = 0;
                foreach (DataRow row in db.GetDataTable_elnonor(sorgu).Rows)
                {
                    // Columns are read by alias here, so changing the order of the select list
                    // does not move values between veri fields.
                    models.Add(new get_ws_sorgu_model8 { veri1 = row["adi"].ToString(), veri2 = row["soyadi"].ToString(), veri3 = row["p_id"].ToString(), veri4 = row["y_id"].ToString(), veri5 = row["bilgi_adi"].ToString(), veri6 = row["sip_bas_bit_saat"].ToString(), veri7 = row["gonder_update"].ToString(), veri8 = row["c_grup_id"].ToString() });
                    bak = 1;
                }
                if (bak == 1)
                {
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SifresizSorgu(sorgu, pass).Replace("'", "/ust") +
                        "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "'),0),'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                    db.cmd_elnonor(sorgu1);
                }
                else
                {
                    db.cmd_elnonor("insert into telefonlar SELECT '" + Tirnak(k_adi) + "_" + Tirnak(vsk) + "','" + Tirnak(dogrulama) + "' WHERE EXISTS(select 1 from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "')");
                    db.cmd_elnonor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SifresizSorgu(sorgu, pass).Replace("'", "/ust") +
                        "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "'),0),'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                    db.cmd_elnonor(sorgu1);
                }
            }
            catch (Exception)
            {
                // As in the other logins, sorgu in this catch block is the instance field, not the
                // query declared inside try.
                db.cmd_elnonor("insert into telefonlar SELECT '" + Tirnak(k_adi) + "_" + Tirnak(vsk) + "','" + Tirnak(dogrulama) + "' WHERE EXISTS(select 1 from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "')");
                db.cmd_elnonor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SifresizSorgu(sorgu, pass).Replace("'", "/ust") +
                        "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "'),0),'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_elnonor(sorgu1);
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON3🅿

        /// <summary>
        /// Login returning nineteen positional fields. They are the eight of get_ws_login2, then
        /// tel_vt_gunc, yet_arac_id and depo_id, then eight empty strings.
        /// </summary>
        [WebMethod]
        public string get_ws_login3(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model19> models = new List<get_ws_sorgu_model19>();
            models.Clear();
            try
            {
                // This method assigns the instance field rather than a local, so its catch block
                // logs the real masked query. Eight '' literals pad the select to the nineteen
                // columns read below.
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat',gonder_update,c_grup_id" +
                    ",tel_vt_gunc,yet_arac_id,depo_id,'','','','','','','','' from " +
                    "personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz " +
                    "where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "' and ph_bilgi='" + Tirnak(dogrulama) + "' and android_aktif_versiyon.versiyon_kodu='" + Tirnak(vsk) + "' " +
                    "and device_name='" + System.Net.Dns.GetHostName() + "'";
                int bak = 0;
                foreach (DataRow row in db.GetDataTable_elnonor(sorgu).Rows)
                {
                    // Mapping is by position. Reordering or removing a selected column shifts
                    // every later veriN, and fewer than nineteen columns make row[18] throw,
                    // sending control to the catch block.
                    models.Add(new get_ws_sorgu_model19 { veri1 = row[0].ToString(), veri2 = row[1].ToString(), veri3 = row[2].ToString(), veri4 = row[3].ToString(), veri5 = row[4].ToString(), veri6 = row[5].ToString(), veri7 = row[6].ToString(), veri8 = row[7].ToString(), veri9 = row[8].ToString(), veri10 = row[9].ToString(), veri11 = row[10].ToString(), veri12 = row[11].ToString(), veri13 = row[12].ToString(), veri14 = row[13].ToString(), veri15 = row[14].ToString(), veri16 = row[15].ToString(), veri17 = row[16].ToString(), veri18 = row[17].ToString(), veri19 = row[18].ToString() });
                    bak = 1;
                }
                if (bak == 1)
                {
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SifresizSorgu(sorgu, pass).Replace("'", "/ust") +
                        "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "'),0),'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                    db.cmd_elnonor(sorgu1);
                }
                else
                {
                    db.cmd_elnonor("insert into telefonlar SELECT '" + Tirnak(k_adi) + "_" + Tirnak(vsk) + "','" + Tirnak(dogrulama) + "' WHERE EXISTS(select 1 from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "')");
                    db.cmd_elnonor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SifresizSorgu(sorgu, pass).Replace("'", "/ust") +
                        "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "'),0),'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                    db.cmd_elnonor(sorgu1);
                }
            }
            catch (Exception)
            {
                // Here the field was assigned in try, so the error log carries the login select
                // with the password masked.
                db.cmd_elnonor("insert into telefonlar SELECT '" + Tirnak(k_adi) + "_" + Tirnak(vsk) + "','" + Tirnak(dogrulama) + "' WHERE EXISTS(select 1 from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "')");
                db.cmd_elnonor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SifresizSorgu(sorgu, pass).Replace("'", "/ust") +
                        "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "'),0),'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_elnonor(sorgu1);
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON4🅿

        /// <summary>
        /// Same as get_ws_login3 except that hotspot_durum is the twelfth column, so veri12 carries
        /// it. Only seven empty literals remain as padding to reach nineteen.
        /// </summary>
        [WebMethod]
        public string get_ws_login4(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model19> models = new List<get_ws_sorgu_model19>();
            models.Clear();
            try
            {
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat',gonder_update,c_grup_id" +
                    ",tel_vt_gunc,yet_arac_id,depo_id,hotspot_durum,'','','','','','','' from " +
                    "personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz " +
                    "where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "' and ph_bilgi='" + Tirnak(dogrulama) + "' and android_aktif_versiyon.versiyon_kodu='" + Tirnak(vsk) + "' " +
                    "and device_name='" + System.Net.Dns.GetHostName() + "'";
                int bak = 0;
                foreach (DataRow row in db.GetDataTable_elnonor(sorgu).Rows)
                {
                    models.Add(new get_ws_sorgu_model19 { veri1 = row[0].ToString(), veri2 = row[1].ToString(), veri3 = row[2].ToString(), veri4 = row[3].ToString(), veri5 = row[4].ToString(), veri6 = row[5].ToString(), veri7 = row[6].ToString(), veri8 = row[7].ToString(), veri9 = row[8].ToString(), veri10 = row[9].ToString(), veri11 = row[10].ToString(), veri12 = row[11].ToString(), veri13 = row[12].ToString(), veri14 = row[13].ToString(), veri15 = row[14].ToString(), veri16 = row[15].ToString(), veri17 = row[16].ToString(), veri18 = row[17].ToString(), veri19 = row[18].ToString() });
                    bak = 1;
                }
                if (bak == 1)
                {
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SifresizSorgu(sorgu, pass).Replace("'", "/ust") +
                        "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "'),0),'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                    db.cmd_elnonor(sorgu1);
                }
                else
                {
                    db.cmd_elnonor("insert into telefonlar SELECT '" + Tirnak(k_adi) + "_" + Tirnak(vsk) + "','" + Tirnak(dogrulama) + "' WHERE EXISTS(select 1 from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "')");
                    db.cmd_elnonor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SifresizSorgu(sorgu, pass).Replace("'", "/ust") +
                        "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "'),0),'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                    db.cmd_elnonor(sorgu1);
                }
            }
            catch (Exception)
            {
                db.cmd_elnonor("insert into telefonlar SELECT '" + Tirnak(k_adi) + "_" + Tirnak(vsk) + "','" + Tirnak(dogrulama) + "' WHERE EXISTS(select 1 from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "')");
                db.cmd_elnonor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + SifresizSorgu(sorgu, pass).Replace("'", "/ust") +
                        "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + Tirnak(k_adi) + "' and pass='" + Tirnak(pass) + "'),0),'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_elnonor(sorgu1);
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON7🅿

        /// <summary>
        /// Generic one-column read. The caller supplies the select list, extra tables and where
        /// clause, and the method appends its phone and version filters. It returns the first
        /// column of each row. There is no try block, so any error leaves the method as an
        /// exception and nothing is logged.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu1(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model1> models = new List<get_ws_sorgu_model1>();
            models.Clear();
            // alan1, alan2, alan3, dogrulama and vsk are inserted as given, without Tirnak. alan3
            // must be a complete condition because the text continues with "and".
            string sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'";
            // Fonksiyon.telefon_kontrollu receives the phone value, the version code and the built
            // query, and db runs the string it returns.
            foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
            {
                models.Add(new get_ws_sorgu_model1 { veri1 = row[0].ToString() });
            }
            return JsonConvert.SerializeObject(models);
        }

        #region FONKSİYON7📍

        /// <summary>
        /// Records machine stock movements and adjusts the stock of the source chosen by nereden in
        /// one guarded batch, returning one OK per inserted movement row. It differs from
        /// set_ws_stok_hareket_ekle only by also inserting kay_tarih and kay_saat, so alan1 must
        /// supply fourteen values per row instead of twelve.
        /// </summary>
        [WebMethod]
        public string set_ws_stok_hareket_ekle_offline(string alan1, string alan2, string nereden, string cihaz_id, string dogrulama, string vsk, string p_id, string bugun, string busaat, string fiyat_degistimi)
        {
            List<get_ws_sorgu_model1> models = new List<get_ws_sorgu_model1>();
            models.Clear();
            try
            {
                // The batch runs only when three rows all exist: a telefonlar row with the phone
                // value, an android_aktif_versiyon row with the version code, and a log_yet_cihaz
                // row with the fixed device name. Otherwise nothing runs, no rows return and the
                // response is [] while the log still records durum 1. Inside the batch, alan1 is
                // the row source after the column list, and OUTPUT 'OK' emits one row per inserted
                // movement.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\n\r\n" +
                    "BEGIN \r\n" +
                        "INSERT INTO cihaz_stok_hareket(cihaz_id,u_id,adet,p_id,tarih,saat,ilkgiris,sira,nereden,bas_tarih,bas_saat,har_tip,kay_tarih,kay_saat) OUTPUT 'OK' {alan1} \r\n" +
                        "UPDATE cihaz_stok_hareket SET cihaz_stok_hareket.dol_u_satis_fiyat = (select tl from urun_fiyat,firmalar,cihazlar where firmalar.f_id=cihazlar.f_id and firmalar.f_id=urun_fiyat.f_id and cihazlar.cihaz_id=cihaz_stok_hareket.cihaz_id and urun_fiyat.u_id=cihaz_stok_hareket.u_id),cihaz_stok_hareket.dol_u_alis_fiyat = (select u_alis_fiyat from urunler where urunler.u_id=cihaz_stok_hareket.u_id) FROM cihaz_stok_hareket where dol_u_alis_fiyat is null  \r\n\r\n\r\n" +
                        "if      {nereden}=-1        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id=(select arac_id from cihazlar where cihaz_id={cihaz_id}) insert into log_cihaz_stok_hareket_cikisdepo values({cihaz_id},'{bugun}','{busaat}',{p_id},ISNULL((select arac_id from cihazlar where cihaz_id={cihaz_id}),0)) end\r\n" +
                        "else if {nereden}=0         begin update cihaz_dolap set adet= case {alan2}  ELSE adet end where cihaz_id={cihaz_id} end\r\n" +
                        "else if {nereden}=99999999  begin update personel_depo set adet= case {alan2}  ELSE adet end where p_id={p_id} end\r\n" +
                        "else                        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id={nereden} end\r\n\r\n" +
                        "if      {fiyat_degistimi}=1 begin update personel_urun_guncel_tanim set durum=1,p_id={p_id},tarih='{bugun}',saat='{busaat}' where cihaz_id={cihaz_id} and durum=0 end\r\n\r\n" +
                    "END";
                // Placeholders are replaced one after another over the whole batch. alan1 and
                // alan2 get each /ust turned back into a quote first, so any placeholder text
                // inside them is also substituted by the later replacements. alan2 must hold the
                // WHEN ... THEN ... arms of a CASE, because the batch wraps it as case {alan2}
                // ELSE adet end; rows matching no arm keep their current adet.
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                // nereden is parsed as a long, so 007 becomes 7, and a non-number or empty value
                // throws before anything runs. In the batch, -1 updates arac_depo for the vehicle
                // linked to the machine and writes a log_cihaz_stok_hareket_cikisdepo row. 0
                // updates the machine's cihaz_dolap, and 99999999 updates personel_depo of p_id.
                // Any other value is used as the arac_id whose arac_depo rows are updated.
                sorgu = sorgu.Replace("{nereden}", long.Parse(nereden).ToString());
                sorgu = sorgu.Replace("{cihaz_id}", long.Parse(cihaz_id).ToString());
                // bugun and busaat are escaped with Tirnak and land in quoted literals, used by
                // the exit-depot log and by the price-definition update.
                sorgu = sorgu.Replace("{bugun}", Tirnak(bugun));
                sorgu = sorgu.Replace("{busaat}", Tirnak(busaat));
                // When fiyat_degistimi parses to 1, the machine's personel_urun_guncel_tanim rows
                // still at durum 0 are set to durum 1 with p_id, date and time; any other number
                // leaves them alone.
                sorgu = sorgu.Replace("{fiyat_degistimi}", long.Parse(fiyat_degistimi).ToString());
                sorgu = sorgu.Replace("{dogrulama}", Tirnak(dogrulama));
                sorgu = sorgu.Replace("{vsk}", Tirnak(vsk));
                sorgu = sorgu.Replace("{p_id}", long.Parse(p_id).ToString());
                // Before the stock branch, the batch fills dol_u_satis_fiyat and dol_u_alis_fiyat
                // on every cihaz_stok_hareket row whose dol_u_alis_fiyat is null, not only on the
                // rows just inserted. The sale price comes from urun_fiyat for the machine's firm
                // and the purchase price from urunler. The first column of each returned row, the
                // OK text, becomes veri1.
                foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    models.Add(new get_ws_sorgu_model1 { veri1 = row[0].ToString() });
                }
                string sorgu1;
                if (p_id == "")
                {
                    p_id = "0";
                }
                // The logged text is the fully substituted batch with quotes stored as /ust, under
                // query_tipi OTOMAT DOLUM, with p_id written as a quoted literal.
                sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                    "','OTOMAT DOLUM','" + Tirnak(p_id) + "','" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_elnonor(sorgu1);
            }
            catch (Exception)
            {
                // The catch block logs the batch as far as substitution had got. For example, it
                // still holds {nereden} if that parse failed. It logs with durum 0 and returns
                // whatever OK rows were collected.
                if (p_id == "")
                {
                    p_id = "0";
                }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                        "','OTOMAT DOLUM','" + Tirnak(p_id) + "','" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_elnonor(sorgu1);
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON7📡

        /// <summary>
        /// Online form of the stock movement batch. It is identical to the offline method except
        /// that the insert column list ends at har_tip, so alan1 supplies twelve values per row.
        /// </summary>
        [WebMethod]
        public string set_ws_stok_hareket_ekle(string alan1, string alan2, string nereden, string cihaz_id, string dogrulama, string vsk, string p_id, string bugun, string busaat, string fiyat_degistimi)
        {
            List<get_ws_sorgu_model1> models = new List<get_ws_sorgu_model1>();
            models.Clear();
            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\n\r\n" +
                    "BEGIN \r\n" +
                        "INSERT INTO cihaz_stok_hareket(cihaz_id,u_id,adet,p_id,tarih,saat,ilkgiris,sira,nereden,bas_tarih,bas_saat,har_tip) OUTPUT 'OK' {alan1} \r\n" +
                        "UPDATE cihaz_stok_hareket SET cihaz_stok_hareket.dol_u_satis_fiyat = (select tl from urun_fiyat,firmalar,cihazlar where firmalar.f_id=cihazlar.f_id and firmalar.f_id=urun_fiyat.f_id and cihazlar.cihaz_id=cihaz_stok_hareket.cihaz_id and urun_fiyat.u_id=cihaz_stok_hareket.u_id),cihaz_stok_hareket.dol_u_alis_fiyat = (select u_alis_fiyat from urunler where urunler.u_id=cihaz_stok_hareket.u_id) FROM cihaz_stok_hareket where dol_u_alis_fiyat is null  \r\n\r\n\r\n" +
                        "if      {nereden}=-1        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id=(select arac_id from cihazlar where cihaz_id={cihaz_id}) insert into log_cihaz_stok_hareket_cikisdepo values({cihaz_id},'{bugun}','{busaat}',{p_id},ISNULL((select arac_id from cihazlar where cihaz_id={cihaz_id}),0)) end\r\n" +
                        "else if {nereden}=0         begin update cihaz_dolap set adet= case {alan2}  ELSE adet end where cihaz_id={cihaz_id} end\r\n" +
                        "else if {nereden}=99999999  begin update personel_depo set adet= case {alan2}  ELSE adet end where p_id={p_id} end\r\n" +
                        "else                        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id={nereden} end\r\n\r\n" +
                        "if      {fiyat_degistimi}=1 begin update personel_urun_guncel_tanim set durum=1,p_id={p_id},tarih='{bugun}',saat='{busaat}' where cihaz_id={cihaz_id} and durum=0 end\r\n\r\n" +
                    "END";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{nereden}", long.Parse(nereden).ToString());
                sorgu = sorgu.Replace("{cihaz_id}", long.Parse(cihaz_id).ToString());
                sorgu = sorgu.Replace("{bugun}", Tirnak(bugun));
                sorgu = sorgu.Replace("{busaat}", Tirnak(busaat));
                sorgu = sorgu.Replace("{fiyat_degistimi}", long.Parse(fiyat_degistimi).ToString());
                sorgu = sorgu.Replace("{dogrulama}", Tirnak(dogrulama));
                sorgu = sorgu.Replace("{vsk}", Tirnak(vsk));
                // p_id is parsed last, so an empty or non-numeric p_id throws only after every
                // other placeholder has been substituted, and that text is what the catch block
                // logs.
                sorgu = sorgu.Replace("{p_id}", long.Parse(p_id).ToString());
                foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    models.Add(new get_ws_sorgu_model1 { veri1 = row[0].ToString() });
                }
                string sorgu1;
                if (p_id == "")
                {
                    p_id = "0";
                }
                sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + 
                    "','OTOMAT DOLUM','" + Tirnak(p_id) + "','" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_elnonor(sorgu1);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                        "','OTOMAT DOLUM','" + Tirnak(p_id) + "','" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_elnonor(sorgu1);
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON8🅿

        /// <summary>
        /// Inserts caller-built rows: alan1 names the target table, optionally with a column list,
        /// and alan2 gives the comma-separated values, forming INSERT INTO alan1 OUTPUT 'OK' VALUES
        /// (alan2) inside the guard. The response holds one OK per inserted row, so [] means the
        /// guard did not pass or the insert did not complete.
        /// </summary>
        [WebMethod]
        public string set_ws_ekle(string alan1, string alan2, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> models = new List<get_ws_sorgu_model1>();
            models.Clear();
            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\n" +
                         "BEGIN \r\nINSERT INTO {alan1} OUTPUT 'OK' VALUES ({alan2}) \r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                // dogrulama and vsk are substituted as given, without Tirnak doubling.
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);
                foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    models.Add(new get_ws_sorgu_model1 { veri1 = row[0].ToString() });
                }
                string sorgu1;
                if (p_id == "")
                {
                    p_id = "0";
                }
                // p_id is written unquoted into the log, and an empty p_id is first replaced by 0
                // so the statement keeps a numeric value. The query_tipi is INSERT.
                sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                    "','INSERT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_elnonor(sorgu1);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                        "','INSERT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_elnonor(sorgu1);
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON9🅿

        /// <summary>
        /// Bulk insert in which alan2 is the whole row source after OUTPUT, such as a multi-row
        /// VALUES list or a SELECT. With VALUES (1,2),(3,4) the response is two objects whose veri1
        /// is OK. The log uses query_tipi INSERT_PAKET.
        /// </summary>
        [WebMethod]
        public string set_ws_ekle_paket(string alan1, string alan2, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> models = new List<get_ws_sorgu_model1>();
            models.Clear(); 
            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\nBEGIN \r\n" +
                    "INSERT INTO {alan1} OUTPUT 'OK' {alan2} \r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);
                foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    models.Add(new get_ws_sorgu_model1 { veri1 = row[0].ToString() });
                }
                string sorgu1;
                if (p_id == "")
                {
                    p_id = "0";
                }
                sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                    "','INSERT_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_elnonor(sorgu1);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                        "','INSERT_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_elnonor(sorgu1);
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON10🅿

        /// <summary>
        /// Runs up to five caller-supplied statements in one guarded batch, each with /ust decoded;
        /// an empty alan leaves only a blank line. The JSON holds the first column of each row db
        /// returns for the batch. The log row uses query_tipi ÇOKLU İŞLEM(5).
        /// </summary>
        [WebMethod]
        public string islem_ws_5(string alan1, string alan2, string alan3, string alan4, string alan5, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> models = new List<get_ws_sorgu_model1>();
            models.Clear();
            try
            {
                // Statements run in the order alan1 to alan5, so a later statement sees the
                // changes made by earlier ones in the same batch.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\nBEGIN \r\n" +
                    "{alan1}\r\n{alan2}\r\n{alan3}\r\n{alan4}\r\n{alan5}\r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan3}", alan3.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan4}", alan4.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan5}", alan5.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);
                foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    models.Add(new get_ws_sorgu_model1 { veri1 = row[0].ToString() });
                }
                string sorgu1;
                if (p_id == "")
                {
                    p_id = "0";
                }
                sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                    "','ÇOKLU İŞLEM(5)'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_elnonor(sorgu1);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                        "','ÇOKLU İŞLEM(5)'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_elnonor(sorgu1);
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON11🅿

        /// <summary>
        /// Builds update alan1 set alan2 OUTPUT 'OK' where alan3, so alan2 is the full assignment
        /// list and alan3 the condition. One OK returns per updated row, and the log uses
        /// query_tipi UPDATE.
        /// </summary>
        [WebMethod]
        public string set_ws_guncelle(string alan1, string alan2, string alan3, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> models = new List<get_ws_sorgu_model1>();
            models.Clear();
            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\nBEGIN \r\n" +
                    "update {alan1} set {alan2} OUTPUT 'OK' where {alan3} \r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan3}", alan3.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);
                foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    models.Add(new get_ws_sorgu_model1 { veri1 = row[0].ToString() });
                }
                string sorgu1;
                if (p_id == "")
                {
                    p_id = "0";
                }
                sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                    "','UPDATE'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_elnonor(sorgu1);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                        "','UPDATE'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_elnonor(sorgu1);
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON12🅿

        /// <summary>
        /// Sets one column from a CASE expression. alan2 names that column and appears twice, once
        /// as the target and once as the ELSE fallback. With alan1 t, alan2 adet, alan3 WHEN id=1
        /// THEN 5 WHEN id=2 THEN 7 and alan4 id IN (1,2), the batch becomes update t set adet= case
        /// ... ELSE adet end OUTPUT 'OK' where id IN (1,2). Two OK rows return.
        /// </summary>
        [WebMethod]
        public string set_ws_guncelle_paket(string alan1, string alan2, string alan3, string alan4, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> models = new List<get_ws_sorgu_model1>();
            models.Clear();
            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\n" +
                        "BEGIN \r\nupdate {alan1} set {alan2}= case {alan3} ELSE {alan2} end OUTPUT 'OK' where {alan4} \r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan3}", alan3.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan4}", alan4.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);
                foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    models.Add(new get_ws_sorgu_model1 { veri1 = row[0].ToString() });
                }
                string sorgu1;
                if (p_id == "")
                {
                    p_id = "0";
                }
                sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                    "','UPDATE_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_elnonor(sorgu1);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                        "','UPDATE_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_elnonor(sorgu1);
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON13🅿

        /// <summary>
        /// Two-column read that also requires a log_yet_cihaz row named after this server's host,
        /// and records each call in log_sorgu along with the calling thread id. Before the query
        /// runs, the literal token 11154125 in alan3 is replaced by PERSONELLER.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu2(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model2> models = new List<get_ws_sorgu_model2>();
            models.Clear();
            try
            {
                foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where " + alan3.Replace("11154125", " PERSONELLER ") + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "'")).Rows)
                {
                    models.Add(new get_ws_sorgu_model2 { veri1 = row[0].ToString(), veri2 = row[1].ToString() });
                }
                // The logged text is rebuilt from the inputs instead of copied from the executed
                // query. It omits log_yet_cihaz and the device filter, keeps alan3 without the
                // token replacement, and writes the quotes around the phone and version values as
                // /ust.
                db.cmd_elnonor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust"+dogrulama.Replace("'", "/ust")+ "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)");
            }
            catch (Exception)
            {
                // On any error, including a result with fewer than two columns, durum 0 is logged
                // and rows read before the failure are still returned.
                db.cmd_elnonor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON14🅿

        /// <summary>
        /// Three-column read with the same filters as get_ws_sorgu1: no device check, no try block
        /// and no log.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu3(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model3> models = new List<get_ws_sorgu_model3>();
            models.Clear();
            foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'")).Rows)
            {
                models.Add(new get_ws_sorgu_model3 { veri1 = row[0].ToString(), veri2 = row[1].ToString(), veri3 = row[2].ToString() });
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON15🅿

        /// <summary>
        /// Four-column variant of get_ws_sorgu3; fewer than four selected columns make row[3] throw
        /// out of the method.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu4(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model4> models = new List<get_ws_sorgu_model4>();
            models.Clear();
            foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'")).Rows)
            {
                models.Add(new get_ws_sorgu_model4 { veri1 = row[0].ToString(), veri2 = row[1].ToString(), veri3 = row[2].ToString(), veri4 = row[3].ToString()});
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON16🅿

        /// <summary>
        /// Five-column variant of get_ws_sorgu3, with the same filters and no logging.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu5(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model5> models = new List<get_ws_sorgu_model5>();
            models.Clear();
            foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'")).Rows)
            {
                models.Add(new get_ws_sorgu_model5 { veri1 = row[0].ToString(), veri2 = row[1].ToString(), veri3 = row[2].ToString(), veri4 = row[3].ToString(), veri5 = row[4].ToString() });
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON17🅿

        /// <summary>
        /// Six-column variant of get_ws_sorgu2, with the same host-name device filter, token
        /// replacement in alan3 and log_sorgu entries.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu6(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model6> models = new List<get_ws_sorgu_model6>();
            models.Clear();
            try
            {
                foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where " + alan3.Replace("11154125", " PERSONELLER ") + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "'")).Rows)
                {
                    models.Add(new get_ws_sorgu_model6 { veri1 = row[0].ToString(), veri2 = row[1].ToString(), veri3 = row[2].ToString(), veri4 = row[3].ToString(), veri5 = row[4].ToString(), veri6 = row[5].ToString() });
                }
                db.cmd_elnonor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)");
            }
            catch (Exception)
            {
                db.cmd_elnonor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON18🅿

        /// <summary>
        /// Queues a command for a machine and forwards it over HTTP: alan1 is the cihaz_id and
        /// alan2 the command text. The guarded insert into telemetri_komut returns OK, then a GET
        /// request goes out. A failed request logs a REMOTEME row with durum 0 but does not stop
        /// the method, which then logs the batch with durum 1.
        /// </summary>
        [WebMethod]
        public string set_ws_komut(string alan1, string alan2, string dogrulama, string vsk, string uye_id)
        {
            List<get_ws_sorgu_model1> models = new List<get_ws_sorgu_model1>();
            models.Clear(); 
            try
            {
                // vend_mac and tel_pass are looked up for the machine and fall back to HATA when
                // missing, and the command starts at durum 0. kay_tarih is the server date in
                // style 104 (dd.mm.yyyy), a space, and style 108 (hh:mi:ss). {cihaz_id} appears
                // three times and a single Replace fills all of them.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='ns1CAC6CC1EBD16') \r\n" +
                    "BEGIN \r\nINSERT INTO telemetri_komut(cihaz_id,uye_id,telemetri_mac,ph_bilgi,tel_pass,komut,durum,kay_tarih) OUTPUT 'OK' VALUES ({cihaz_id},{uye_id},ISNULL((select vend_mac from cihazlar where cihazlar.cihaz_id={cihaz_id}),'HATA'),'{dogrulama}',ISNULL((select tel_pass from telemetri_ayar where cihaz_id={cihaz_id}),'HATA'),'{komut}',0,(select convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108))) \r\nEND";
                sorgu = sorgu.Replace("{cihaz_id}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{komut}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                // uye_id goes into VALUES unquoted, as a number.
                sorgu = sorgu.Replace("{uye_id}", uye_id);
                foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    models.Add(new get_ws_sorgu_model1 { veri1 = row[0].ToString() });
                }
                try
                {
                    // The URL is the remoteme_url app setting, a fixed path, then alan1 and alan2
                    // as raw path segments, with no URL encoding or /ust decoding. The request is
                    // sent even when the guarded insert returned no row.
                    System.Net.WebRequest req = System.Net.WebRequest.Create(ConfigurationManager.AppSettings["remoteme_url"] + "/api/~REMOTEME_API_TOKEN/rest/v1/variable/set/variableValue/" + alan1 + "/TEXT/" + alan2 + "/");
                    req.Method = "GET";
                    System.Net.WebResponse webResponse = req.GetResponse();
                    // Only whether the request succeeds matters; the response is closed without
                    // being read.
                    webResponse.Close();
                }
                catch (Exception)
                {
                    if (uye_id == "")
                    {
                        uye_id = "0";
                    }
                    // This log row stores alan1 and alan2 joined by a space instead of the batch,
                    // with quotes written as /ust.
                    string sorguu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + alan1.Replace("'", "/ust") + " " + alan2.Replace("'", "/ust") +
                        "','REMOTEME'," + uye_id + ",'" + Tirnak(dogrulama) + "','" + Tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                    db.cmd_elnonor(sorguu);
                }
                string sorgu1;
                if (uye_id == "")
                {
                    uye_id = "0";
                }
                sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                    "','REMOTEME'," + uye_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_elnonor(sorgu1);
            }
            catch (Exception)
            {
                if (uye_id == "")
                {
                    uye_id = "0";
                }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                        "','REMOTEME'," + uye_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_elnonor(sorgu1);
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON19🅿

        /// <summary>
        /// Seven-column read in which alan3 is appended after the fixed phone, version and device
        /// filters rather than before them. It logs to log_sorgu like get_ws_sorgu2 but does not
        /// replace the 11154125 token.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu7(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model7> models = new List<get_ws_sorgu_model7>();
            models.Clear();
            try
            {
                foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "' and " + alan3)).Rows)
                {
                    models.Add(new get_ws_sorgu_model7 { veri1 = row[0].ToString(), veri2 = row[1].ToString(), veri3 = row[2].ToString(), veri4 = row[3].ToString(), veri5 = row[4].ToString(), veri6 = row[5].ToString(), veri7 = row[6].ToString() });
                }
                db.cmd_elnonor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)");
            }
            catch (Exception)
            {
                db.cmd_elnonor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON20🅿

        /// <summary>
        /// Eight-column form of get_ws_sorgu7 that also replaces the 11154125 token in alan3 before
        /// the query runs.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu8(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model8> models = new List<get_ws_sorgu_model8>();
            models.Clear();
            try
            {
                foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select "+alan1+" from "+alan2+",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='"+dogrulama+"' and android_aktif_versiyon.versiyon_kodu='"+vsk+"' and device_name='"+System.Net.Dns.GetHostName()+"' and "+alan3.Replace("11154125"," PERSONELLER "))).Rows)
                {
                    models.Add(new get_ws_sorgu_model8 { veri1 = row[0].ToString(), veri2 = row[1].ToString(), veri3 = row[2].ToString(), veri4 = row[3].ToString(), veri5 = row[4].ToString(), veri6 = row[5].ToString(), veri7 = row[6].ToString(), veri8 = row[7].ToString() });
                }
                db.cmd_elnonor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)");
            }
            catch (Exception)
            {
                db.cmd_elnonor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON21🅿

        /// <summary>
        /// Eight-column read logged to log_webservis as SELECT under p_id, storing the executed
        /// query text itself. The query is a local declared before try, so the catch block sees it
        /// too. That block logs durum 1, the same as the success path.
        /// </summary>
        [WebMethod]
        public string al_ws_sorgu8(string alan1, string alan2, string alan3, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model8> models = new List<get_ws_sorgu_model8>();
            models.Clear();
            // alan3 comes last, after the device filter, and its 11154125 token is replaced before
            // the query is both run and stored.
            string sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "' and " + alan3.Replace("11154125", " PERSONELLER ");
            try
            {
                foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    models.Add(new get_ws_sorgu_model8 { veri1 = row[0].ToString(), veri2 = row[1].ToString(), veri3 = row[2].ToString(), veri4 = row[3].ToString(), veri5 = row[4].ToString(), veri6 = row[5].ToString(), veri7 = row[6].ToString(), veri8 = row[7].ToString() });
                }
                string sorgu1;
                if (p_id == "")
                {
                    p_id = "0";
                }
                sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                    "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_elnonor(sorgu1);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                        "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_elnonor(sorgu1);
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON21.1🅿

        /// <summary>
        /// Nineteen-column counterpart of al_ws_sorgu8. The caller's select list must supply at
        /// least nineteen columns, padding with literals where fewer are real.
        /// </summary>
        [WebMethod]
        public string al_ws_sorgu19(string alan1, string alan2, string alan3, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model19> models = new List<get_ws_sorgu_model19>();
            models.Clear();
            string sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "' and " + alan3.Replace("11154125", " PERSONELLER ");
            try
            {
                foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    models.Add(new get_ws_sorgu_model19 { veri1 = row[0].ToString(), veri2 = row[1].ToString(), veri3 = row[2].ToString(), veri4 = row[3].ToString(), veri5 = row[4].ToString(), veri6 = row[5].ToString(), veri7 = row[6].ToString(), veri8 = row[7].ToString(), veri9 = row[8].ToString(), veri10 = row[9].ToString(), veri11 = row[10].ToString(), veri12 = row[11].ToString(), veri13 = row[12].ToString(), veri14 = row[13].ToString(), veri15 = row[14].ToString(), veri16 = row[15].ToString(), veri17 = row[16].ToString(), veri18 = row[17].ToString(), veri19 = row[18].ToString() });
                }
                string sorgu1;
                if (p_id == "")
                {
                    p_id = "0";
                }
                sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                    "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_elnonor(sorgu1);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                        "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_elnonor(sorgu1);
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #region FONKSİYON22🅿

        /// <summary>
        /// Runs alan1 UNION alan2 inside the guard, so both must be complete selects with matching
        /// column counts and compatible types, and UNION drops duplicate rows across them. The
        /// first eight columns of each combined row are returned. The log row uses query_tipi
        /// SELECT_BİRLEŞMİŞ.
        /// </summary>
        [WebMethod]
        public string get_ws_birlesmis_sorgu8(string alan1, string alan2, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model8> models = new List<get_ws_sorgu_model8>();
            models.Clear();
            try
            {
                // Unlike the other guarded batches, alan1 and alan2 are appended as given. /ust is
                // not turned back into quotes here, and only {dogrulama} and {vsk} are
                // substituted, including any occurrences inside the caller's selects.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar, android_aktif_versiyon, log_yet_cihaz WHERE ph_bilgi = '{dogrulama}' and android_aktif_versiyon.versiyon_kodu = '{vsk}' and device_name = 'ns1CAC6CC1EBD16') \r\n\r\n" +
                        "BEGIN\r\n" + alan1 + " UNION " + alan2 + " END";
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                foreach (DataRow row in db.GetDataTable_elnonor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    models.Add(new get_ws_sorgu_model8 { veri1 = row[0].ToString(), veri2 = row[1].ToString(), veri3 = row[2].ToString(), veri4 = row[3].ToString(), veri5 = row[4].ToString(), veri6 = row[5].ToString(), veri7 = row[6].ToString(), veri8 = row[7].ToString() });
                }
                string sorgu1;
                if (p_id == "")
                {
                    p_id = "0";
                }
                sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                    "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_elnonor(sorgu1);
            }
            catch (Exception)
            {
                if (p_id == "")
                {
                    p_id = "0";
                }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") +
                        "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_elnonor(sorgu1);
            }
            return JsonConvert.SerializeObject(models);
        }
        #endregion

        #endregion
    }
}
