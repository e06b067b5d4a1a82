/*
 * Serves ASMX web methods that a client calls with a user name, password, device value and version
 * code. The two login methods check these against the personnel tables, and on no match they also
 * record the device. cihaz_kaydet records this server's host name in log_yet_cihaz, a row that the
 * login methods and get_ws_sorgu2, 6, 7 and 8 require through their device_name filter. The
 * get_ws_sorgu methods run a select whose column list, extra tables and condition come from the
 * caller. Each result set is copied by column position into a small class of string properties and
 * returned as a JSON array string. The login methods and get_ws_sorgu2, 6, 7 and 8 also write a
 * log_sorgu row whose last value, durum, is 1 or 0.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Services;
namespace ws_otomat_uygulama
{
    /// <summary>
    /// Every web method returns a plain string. List results go through
    /// JsonConvert.SerializeObject, so a query with no rows, or one that threw before any row was
    /// added, comes back as the text [] rather than null.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class ws_ikincil_demos : System.Web.Services.WebService
    {
        SqlConnection baglanti = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_demo"].ConnectionString);
        SqlCommand komut = new SqlCommand();
        /// <summary>
        /// Every query and log insert in the web methods goes through this object, either
        /// GetDataTable for selects read row by row or cmd for inserts and deletes. No connection
        /// handling appears in the methods themselves.
        /// </summary>
        Fonksiyon_demosunucu db = new Fonksiyon_demosunucu();

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal: a'b becomes
        /// a''b. A null argument returns null, and concatenating null into a string gives empty
        /// text, so a null value ends up as '' in the query.
        /// </summary>
        private static string sql_kacis(string deger)
        {
            return deger == null ? null : deger.Replace("'", "''");
        }

        /// <summary>
        /// Returns a fixed string and touches no database.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }

        /// <summary>
        /// Looks up the user matching all four arguments and returns the matches as JSON. On a
        /// match it logs durum 1. With no match it conditionally inserts the device into
        /// telefonlar, removes duplicate device rows and logs durum 0. If anything throws, it logs
        /// durum 0 and repeats the device insert without the duplicate cleanup.
        /// </summary>
        [WebMethod]
        public string get_ws_login(string k_adi, string pass, string dogrulama, string vsk)
        {
            // Filled only inside the row loop, so the no-match and exception paths both return an
            // empty array.
            List<get_ws_login_model_demo> liste = new List<get_ws_login_model_demo>();
            liste.Clear();
            try
            {
                // Becomes 1 once any row has been read; its only use is choosing the logging
                // branch below.
                int stop_int = 0;
                // Joins yetkiler to personeller on y_id and filters by bilgi_id 4, user name,
                // password, device value, version code and device_name. The device_name filter
                // compares against Dns.GetHostName(), which is this server's host name, not the
                // client's. The remaining tables are tied in only by these filters, so each extra
                // matching row in them repeats the user row in the result.
                foreach (DataRow dr in db.GetDataTable("select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=4 and k_adi='" + sql_kacis(k_adi) + "' and pass='" + sql_kacis(pass) + "' and ph_bilgi='" + sql_kacis(dogrulama) + "' and android_aktif_versiyon.versiyon_kodu='" + sql_kacis(vsk) + "' and device_name='" + System.Net.Dns.GetHostName() + "'").Rows)
                {
                    // Column values are copied as strings; a database NULL becomes an empty string
                    // because DBNull.ToString() returns "".
                    liste.Add(new get_ws_login_model_demo() { ws_adi = dr["adi"].ToString(), ws_soyadi = dr["soyadi"].ToString(), ws_p_id = dr["p_id"].ToString(), ws_y_id = dr["y_id"].ToString(), ws_bilgi_adi = dr["bilgi_adi"].ToString(), ws_gonder_update = dr["gonder_update"].ToString(), ws_c_grup_id = dr["c_grup_id"].ToString() });
                    stop_int = 1;
                }
                if (stop_int == 1)
                {
                    // The logged sorgu text is a fixed description of the query, not the executed
                    // string. The password is written as **** and every single quote inside the
                    // literal is replaced with /ust so the text fits in one quoted SQL value.
                    // dogrulama and vsk are handled the same way for their own columns.
                    db.cmd("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select adi,soyadi,personeller.p_id as /ustp_id/ust,yetkiler.y_id as /usty_id/ust,bilgi_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=3 and k_adi=/ust" + sql_kacis(k_adi) + "/ust and pass=/ust****/ust and ph_bilgi=/ust" + sql_kacis(dogrulama) + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + sql_kacis(vsk) + "/ust and device_name=/ust" + System.Net.Dns.GetHostName() + "','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)");
                }
                else
                {
                    // Inserts two values, the user name and version joined by an underscore and
                    // the device value, only when personeller has a row with this exact user name
                    // and password. With k_adi u1 and vsk 7 the first value is u1_7; with a wrong
                    // password nothing is inserted.
                    db.cmd("insert into telefonlar select '" + sql_kacis(k_adi) + "_" + sql_kacis(vsk) + "','" + sql_kacis(dogrulama) + "' where exists(select 1 from personeller where k_adi='" + sql_kacis(k_adi) + "' and pass='" + sql_kacis(pass) + "')");
                    // For each ph_bilgi that now occurs more than once, deletes the row with the
                    // lowest tel_id. With rows 5 and 9 for the same device value, 5 is removed and
                    // 9, the one just added, stays. With three rows, only the lowest one goes and
                    // two remain.
                    db.cmd("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    // Runs after the insert and cleanup, so a durum 0 row is written whether or
                    // not the device insert matched a user.
                    db.cmd("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select adi,soyadi,personeller.p_id as /ustp_id/ust,yetkiler.y_id as /usty_id/ust,bilgi_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=3 and k_adi=/ust" + sql_kacis(k_adi) + "/ust and pass=/ust****/ust and ph_bilgi=/ust" + sql_kacis(dogrulama) + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + sql_kacis(vsk) + "/ust and device_name=/ust" + System.Net.Dns.GetHostName() + "','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
                }
            }
            catch (Exception)
            {
                // The log insert runs first, then the device insert. No duplicate cleanup follows
                // on this path, so repeated failures can leave several telefonlar rows with the
                // same device value.
                db.cmd("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select adi,soyadi,personeller.p_id as /ustp_id/ust,yetkiler.y_id as /usty_id/ust,bilgi_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=3 and k_adi=/ust" + sql_kacis(k_adi) + "/ust and pass=/ust****/ust and ph_bilgi=/ust" + sql_kacis(dogrulama) + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + sql_kacis(vsk) + "/ust and device_name=/ust" + System.Net.Dns.GetHostName() + "','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
                db.cmd("insert into telefonlar select '" + sql_kacis(k_adi) + "_" + sql_kacis(vsk) + "','" + sql_kacis(dogrulama) + "' where exists(select 1 from personeller where k_adi='" + sql_kacis(k_adi) + "' and pass='" + sql_kacis(pass) + "')");
            }
            // Serializes whatever rows were collected before any exception, usually none on the
            // failure paths.
            return JsonConvert.SerializeObject(liste);
        }

        /// <summary>
        /// Same flow as get_ws_login, but the query filters on bilgi_id 5 and also reads ws_adi.
        /// The result uses get_ws_login_model_demo1, so the JSON objects carry one extra key.
        /// </summary>
        [WebMethod]
        public string get_ws_login1(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_login_model_demo1> liste = new List<get_ws_login_model_demo1>();
            liste.Clear();
            try
            {
                int stop_int = 0;
                // Identical joins and filters to get_ws_login apart from bilgi_id and the added
                // ws_adi column. This path also needs a log_yet_cihaz row named after this
                // server's host.
                foreach (DataRow dr in db.GetDataTable("select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,ws_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + sql_kacis(k_adi) + "' and pass='" + sql_kacis(pass) + "' and ph_bilgi='" + sql_kacis(dogrulama) + "' and android_aktif_versiyon.versiyon_kodu='" + sql_kacis(vsk) + "' and device_name='" + System.Net.Dns.GetHostName() + "'").Rows)
                {
                    // The ws_adi column goes to ws_ws_adi, while adi goes to ws_adi, matching the
                    // naming of the other login model.
                    liste.Add(new get_ws_login_model_demo1() { ws_ws_adi = dr["ws_adi"].ToString(), ws_adi = dr["adi"].ToString(), ws_soyadi = dr["soyadi"].ToString(), ws_p_id = dr["p_id"].ToString(), ws_y_id = dr["y_id"].ToString(), ws_bilgi_adi = dr["bilgi_adi"].ToString(), ws_gonder_update = dr["gonder_update"].ToString(), ws_c_grup_id = dr["c_grup_id"].ToString() });
                    stop_int = 1;
                }
                if (stop_int == 1)
                {
                    db.cmd("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select adi,soyadi,personeller.p_id as /ustp_id/ust,yetkiler.y_id as /usty_id/ust,bilgi_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=3 and k_adi=/ust" + sql_kacis(k_adi) + "/ust and pass=/ust****/ust and ph_bilgi=/ust" + sql_kacis(dogrulama) + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + sql_kacis(vsk) + "/ust and device_name=/ust" + System.Net.Dns.GetHostName() + "','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)");
                }
                else
                {
                    db.cmd("insert into telefonlar select '" + sql_kacis(k_adi) + "_" + sql_kacis(vsk) + "','" + sql_kacis(dogrulama) + "' where exists(select 1 from personeller where k_adi='" + sql_kacis(k_adi) + "' and pass='" + sql_kacis(pass) + "')");
                    // Same cleanup as in get_ws_login: for each duplicated device value, only the
                    // row with the smallest tel_id is deleted.
                    db.cmd("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    db.cmd("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select adi,soyadi,personeller.p_id as /ustp_id/ust,yetkiler.y_id as /usty_id/ust,bilgi_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=3 and k_adi=/ust" + sql_kacis(k_adi) + "/ust and pass=/ust****/ust and ph_bilgi=/ust" + sql_kacis(dogrulama) + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + sql_kacis(vsk) + "/ust and device_name=/ust" + System.Net.Dns.GetHostName() + "','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
                }
            }
            catch (Exception)
            {
                db.cmd("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select adi,soyadi,personeller.p_id as /ustp_id/ust,yetkiler.y_id as /usty_id/ust,bilgi_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=3 and k_adi=/ust" + sql_kacis(k_adi) + "/ust and pass=/ust****/ust and ph_bilgi=/ust" + sql_kacis(dogrulama) + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + sql_kacis(vsk) + "/ust and device_name=/ust" + System.Net.Dns.GetHostName() + "','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
                db.cmd("insert into telefonlar select '" + sql_kacis(k_adi) + "_" + sql_kacis(vsk) + "','" + sql_kacis(dogrulama) + "' where exists(select 1 from personeller where k_adi='" + sql_kacis(k_adi) + "' and pass='" + sql_kacis(pass) + "')");
            }
            return JsonConvert.SerializeObject(liste);
        }

        /// <summary>
        /// Adds one log_yet_cihaz row with the client's address, the managed id of the thread
        /// serving this request and this server's host name. Repeated calls add repeated rows, and
        /// each extra row with the same device_name repeats the rows returned by the queries that
        /// join log_yet_cihaz.
        /// </summary>
        [WebMethod]
        public string cihaz_kaydet()
        {
            db.cmd("insert into log_yet_cihaz(ip_adres,thread_id,device_name) VALUES('" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "')");
            return "islem tamam";
        }

        /// <summary>
        /// Builds a select from caller text: alan1 is the column list, alan2 is prepended to the
        /// fixed tables and alan3 opens the WHERE clause. Only the device value and version are
        /// quote-doubled. The string is passed through Fonksiyon.telefon_kontrollu together with
        /// dogrulama and vsk before GetDataTable runs it. There is no try block, so any exception
        /// leaves the method. An OR in alan3 is not parenthesized by the code: for x=1 or y=2, the
        /// fixed filters bind only to y=2.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu1(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model1_demo> liste = new List<get_ws_sorgu_model1_demo>();
            liste.Clear();
            foreach (DataRow dr in db.GetDataTable(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + sql_kacis(dogrulama) + "' and android_aktif_versiyon.versiyon_kodu='" + sql_kacis(vsk) + "'")).Rows)
            {
                // Only the first column of each row is kept; extra columns in alan1 are ignored.
                liste.Add(new get_ws_sorgu_model1_demo() { veri1 = dr[0].ToString() });
            }
            return JsonConvert.SerializeObject(liste);
        }

        /// <summary>
        /// Like get_ws_sorgu1, but also joins log_yet_cihaz and filters on this server's host name.
        /// Every occurrence of 11154125 in alan3 is replaced with PERSONELLER padded by spaces.
        /// Each row must have at least two columns: with only one, dr[1] throws on the first row,
        /// the catch logs durum 0 and the JSON is [].
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu2(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model2_demo> liste = new List<get_ws_sorgu_model2_demo>();
            liste.Clear();
            try
            {
                foreach (DataRow dr in db.GetDataTable(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where " + alan3.Replace("11154125", " PERSONELLER ") + " and ph_bilgi='" + sql_kacis(dogrulama) + "' and android_aktif_versiyon.versiyon_kodu='" + sql_kacis(vsk) + "' and device_name='" + System.Net.Dns.GetHostName() + "'")).Rows)
                {
                    liste.Add(new get_ws_sorgu_model2_demo() { veri1 = dr[0].ToString(), veri2 = dr[1].ToString() });
                }
                // Written only after the loop finishes without throwing, so durum 1 also covers a
                // query that returned no rows. The logged text is rebuilt from the raw arguments:
                // alan3 before the token replacement, and without log_yet_cihaz or the host
                // filter.
                db.cmd("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)");
            }
            catch (Exception)
            {
                // Any exception, from building the query, running it or reading columns, ends
                // here. The method still returns normally with whatever rows were added.
                db.cmd("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
            }
            return JsonConvert.SerializeObject(liste);
        }

        /// <summary>
        /// Same query shape and failure behaviour as get_ws_sorgu1, keeping the first three columns
        /// of each row. A result with fewer than three columns throws out of the method.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu3(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model3_demo> liste = new List<get_ws_sorgu_model3_demo>();
            liste.Clear();
            foreach (DataRow dr in db.GetDataTable(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + sql_kacis(dogrulama) + "' and android_aktif_versiyon.versiyon_kodu='" + sql_kacis(vsk) + "'")).Rows)
            {
                liste.Add(new get_ws_sorgu_model3_demo() { veri1 = dr[0].ToString(), veri2 = dr[1].ToString(), veri3 = dr[2].ToString() });
            }
            return JsonConvert.SerializeObject(liste);
        }

        /// <summary>
        /// Same as get_ws_sorgu1 but reads four columns by position; fewer columns make dr[3] throw
        /// and nothing is caught.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu4(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model4_demo> liste = new List<get_ws_sorgu_model4_demo>();
            liste.Clear();
            foreach (DataRow dr in db.GetDataTable(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + sql_kacis(dogrulama) + "' and android_aktif_versiyon.versiyon_kodu='" + sql_kacis(vsk) + "'")).Rows)
            {
                liste.Add(new get_ws_sorgu_model4_demo() { veri1 = dr[0].ToString(), veri2 = dr[1].ToString(), veri3 = dr[2].ToString(), veri4 = dr[3].ToString() });
            }
            return JsonConvert.SerializeObject(liste);
        }

        /// <summary>
        /// Same as get_ws_sorgu1 with five columns copied into veri1 to veri5 by position.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu5(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model5_demo> liste = new List<get_ws_sorgu_model5_demo>();
            liste.Clear();
            foreach (DataRow dr in db.GetDataTable(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + sql_kacis(dogrulama) + "' and android_aktif_versiyon.versiyon_kodu='" + sql_kacis(vsk) + "'")).Rows)
            {
                liste.Add(new get_ws_sorgu_model5_demo() { veri1 = dr[0].ToString(), veri2 = dr[1].ToString(), veri3 = dr[2].ToString(), veri4 = dr[3].ToString(), veri5 = dr[4].ToString() });
            }
            return JsonConvert.SerializeObject(liste);
        }

        /// <summary>
        /// Same filters, token replacement and logging as get_ws_sorgu2, but each row must supply
        /// six columns. Otherwise the catch logs durum 0 and returns the rows collected so far.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu6(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model6_demo> liste = new List<get_ws_sorgu_model6_demo>();
            liste.Clear();
            try
            {
                foreach (DataRow dr in db.GetDataTable(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where " + alan3.Replace("11154125", " PERSONELLER ") + " and ph_bilgi='" + sql_kacis(dogrulama) + "' and android_aktif_versiyon.versiyon_kodu='" + sql_kacis(vsk) + "' and device_name='" + System.Net.Dns.GetHostName() + "'")).Rows)
                {
                    liste.Add(new get_ws_sorgu_model6_demo() { veri1 = dr[0].ToString(), veri2 = dr[1].ToString(), veri3 = dr[2].ToString(), veri4 = dr[3].ToString(), veri5 = dr[4].ToString() , veri6 = dr[5].ToString() });
                }
                db.cmd("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)");
            }
            catch (Exception)
            {
                db.cmd("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
            }
            return JsonConvert.SerializeObject(liste);
        }
        /// <summary>
        /// Puts the fixed device, version and host filters first and appends "and " plus alan3 at
        /// the end, with no token replacement. Because alan3 comes last, an OR in it makes the
        /// fixed filters apply only to its left side: for x=1 or y=2, rows matching y=2 are
        /// returned without the device checks. Needs seven columns per row.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu7(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model7_demo> liste = new List<get_ws_sorgu_model7_demo>();
            liste.Clear();
            try
            {
                foreach (DataRow dr in db.GetDataTable(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + sql_kacis(dogrulama) + "' and android_aktif_versiyon.versiyon_kodu='" + sql_kacis(vsk) + "' and device_name='" + System.Net.Dns.GetHostName() + "' and " + alan3)).Rows)
                {
                    liste.Add(new get_ws_sorgu_model7_demo() { veri1 = dr[0].ToString(), veri2 = dr[1].ToString(), veri3 = dr[2].ToString(), veri4 = dr[3].ToString(), veri5 = dr[4].ToString(), veri6 = dr[5].ToString(), veri7 = dr[6].ToString() });
                }
                // The log text still places alan3 before the fixed filters, so it does not match
                // the order actually executed.
                db.cmd("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)");
            }
            catch (Exception)
            {
                db.cmd("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
            }
            return JsonConvert.SerializeObject(liste);
        }
        /// <summary>
        /// Same shape as get_ws_sorgu7, with alan3 last, but applies the 11154125 replacement to
        /// alan3 and reads eight columns. A shorter row throws at dr[7], and the catch logs durum
        /// 0.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu8(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model8_demo> liste = new List<get_ws_sorgu_model8_demo>();
            liste.Clear();
            try
            {
                foreach (DataRow dr in db.GetDataTable(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + sql_kacis(dogrulama) + "' and android_aktif_versiyon.versiyon_kodu='" + sql_kacis(vsk) + "' and device_name='" + System.Net.Dns.GetHostName() + "' and " + alan3.Replace("11154125", " PERSONELLER "))).Rows)
                {
                    liste.Add(new get_ws_sorgu_model8_demo() { veri1 = dr[0].ToString(), veri2 = dr[1].ToString(), veri3 = dr[2].ToString(), veri4 = dr[3].ToString(), veri5 = dr[4].ToString(), veri6 = dr[5].ToString(), veri7 = dr[6].ToString(), veri8 = dr[7].ToString() });
                }
                // As in the other logging queries, alan3 is logged without the token replacement,
                // and the log table list omits log_yet_cihaz.
                db.cmd("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)");
            }
            catch (Exception)
            {
                db.cmd("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
            }
            return JsonConvert.SerializeObject(liste);
        }

    }
    /// <summary>
    /// Row shape returned by get_ws_login. The property names become the JSON keys the client
    /// reads, so renaming one changes the response format. Every value is a string, even ids.
    /// </summary>
    public class get_ws_login_model_demo
    {
        public get_ws_login_model_demo() { }
        public string ws_adi { get; set; }
        public string ws_soyadi { get; set; }
        public string ws_p_id { get; set; }
        public string ws_y_id { get; set; }
        public string ws_bilgi_adi { get; set; }
        public string ws_gonder_update { get; set; }
        public string ws_c_grup_id { get; set; }
    }
    /// <summary>
    /// Row shape for get_ws_login1: the same keys as get_ws_login_model_demo plus ws_ws_adi, filled
    /// from the ws_adi column.
    /// </summary>
    public class get_ws_login_model_demo1
    {
        public get_ws_login_model_demo1() { }
        public string ws_ws_adi { get; set; }
        public string ws_adi { get; set; }
        public string ws_soyadi { get; set; }
        public string ws_p_id { get; set; }
        public string ws_y_id { get; set; }
        public string ws_bilgi_adi { get; set; }
        public string ws_gonder_update { get; set; }
        public string ws_c_grup_id { get; set; }
    }
    /// <summary>
    /// Row shape for get_ws_sorgu1; veri1 holds the first selected column as a string.
    /// </summary>
    public class get_ws_sorgu_model1_demo
    {
        public get_ws_sorgu_model1_demo() { }
        public string veri1 { get; set; }
    }
    /// <summary>
    /// Row shape for get_ws_sorgu2; veri1 and veri2 hold columns 0 and 1 of each row, in the order
    /// alan1 lists them.
    /// </summary>
    public class get_ws_sorgu_model2_demo
    {
        public get_ws_sorgu_model2_demo() { }
        public string veri1 { get; set; }
        public string veri2 { get; set; }
    }
    /// <summary>
    /// Row shape for get_ws_sorgu3; veriN holds column N-1 of the row by position.
    /// </summary>
    public class get_ws_sorgu_model3_demo
    {
        public get_ws_sorgu_model3_demo() { }
        public string veri1 { get; set; }
        public string veri2 { get; set; }
        public string veri3 { get; set; }
    }
    /// <summary>
    /// Row shape for get_ws_sorgu4; veri1 to veri4 hold the first four columns by position.
    /// </summary>
    public class get_ws_sorgu_model4_demo
    {
        public get_ws_sorgu_model4_demo() { }
        public string veri1 { get; set; }
        public string veri2 { get; set; }
        public string veri3 { get; set; }
        public string veri4 { get; set; }
    }
    /// <summary>
    /// Row shape for get_ws_sorgu5; five positional string columns.
    /// </summary>
    public class get_ws_sorgu_model5_demo
    {
        public get_ws_sorgu_model5_demo() { }
        public string veri1 { get; set; }
        public string veri2 { get; set; }
        public string veri3 { get; set; }
        public string veri4 { get; set; }
        public string veri5 { get; set; }
    }

    /// <summary>
    /// Row shape for get_ws_sorgu6; veri1 to veri6 hold columns 0 to 5 in alan1 order.
    /// </summary>
    public class get_ws_sorgu_model6_demo
    {
        public get_ws_sorgu_model6_demo() { }
        public string veri1 { get; set; }
        public string veri2 { get; set; }
        public string veri3 { get; set; }
        public string veri4 { get; set; }
        public string veri5 { get; set; }
        public string veri6 { get; set; }
    }
    /// <summary>
    /// Row shape for get_ws_sorgu7; seven positional columns, each a string with database NULL read
    /// as "".
    /// </summary>
    public class get_ws_sorgu_model7_demo
    {
        public get_ws_sorgu_model7_demo() { }
        public string veri1 { get; set; }
        public string veri2 { get; set; }
        public string veri3 { get; set; }
        public string veri4 { get; set; }
        public string veri5 { get; set; }
        public string veri6 { get; set; }
        public string veri7 { get; set; }
    }
    /// <summary>
    /// Row shape for get_ws_sorgu8; eight positional columns, and a select with fewer columns makes
    /// that method log durum 0.
    /// </summary>
    public class get_ws_sorgu_model8_demo
    {
        public get_ws_sorgu_model8_demo() { }
        public string veri1 { get; set; }
        public string veri2 { get; set; }
        public string veri3 { get; set; }
        public string veri4 { get; set; }
        public string veri5 { get; set; }
        public string veri6 { get; set; }
        public string veri7 { get; set; }
        public string veri8 { get; set; }
    }
    public class get_ws_sorgu_model9_demo
    {
        public get_ws_sorgu_model9_demo() { }
        public string veri1 { get; set; }
        public string veri2 { get; set; }
        public string veri3 { get; set; }
        public string veri4 { get; set; }
        public string veri5 { get; set; }
        public string veri6 { get; set; }
        public string veri7 { get; set; }
        public string veri8 { get; set; }
        public string veri9 { get; set; }
    }
}
