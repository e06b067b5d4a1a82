/*
 * Exposes an ASMX web service whose methods assemble T-SQL text from caller-supplied fragments and
 * parameters, run it through the db helper (often after Fonksiyon.telefon_kontrollu), and return
 * the rows as a JSON array of string-valued objects, or as a DataTable in one method. The login
 * methods join personeller, telefonlar, android_aktif_versiyon, bilgi, yetkiler and log_yet_cihaz,
 * and add a telefonlar row when nothing matches. The query methods read a fixed number of columns
 * by position. The write methods wrap their statements in an IF EXISTS guard and count results
 * through OUTPUT 'OK' rows. Most methods then append a row to log_webservis or log_sorgu, storing
 * the SQL with each quote turned into /ust; callers use the same /ust convention in the other
 * direction. The sorgu field and two connection/command pairs are state shared across the methods
 * of one instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.IO;
using System.Web.Hosting;
using System.Web.Services.Protocols;
using System.Timers;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// The attributes publish the class as a SOAP endpoint under WS-I Basic Profile 1.1. Each
    /// public method marked [WebMethod] is callable remotely, and the string-returning ones hand
    /// their JSON back as the SOAP string result.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class ws_ikincil_privanix : System.Web.Services.WebService
    {
        /// <summary>
        /// Every statement goes through this object's GetDataTable_privanix or cmd_privanix, except
        /// those in get_ws_sorgudatatble and log_ekle2.
        /// </summary>
        Fonksiyon db = new Fonksiyon();
        /// <summary>
        /// Connection built from the baglanti_privanix connection string. Together with komut it is
        /// used only by get_ws_sorgudatatble, which opens and closes it around a single fill.
        /// </summary>
        SqlConnection baglanti = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_privanix"].ConnectionString);
        /// <summary>
        /// Command reused on this instance; get_ws_sorgudatatble overwrites its timeout, connection
        /// and text on every call.
        /// </summary>
        SqlCommand komut = new SqlCommand();

        /// <summary>
        /// Second connection on the same connection string, paired with komut1 and used only by
        /// log_ekle2, so that method's logging never touches the baglanti/komut pair.
        /// </summary>
        SqlConnection baglanti1 = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_privanix"].ConnectionString);
        /// <summary>
        /// Command paired with baglanti1; log_ekle2 replaces its text on each call.
        /// </summary>
        SqlCommand komut1 = new SqlCommand();

        /// <summary>
        /// Holds the last SQL text a method built. The catch blocks read it back, so a failure logs
        /// the text as far as it had been assembled when the exception happened.
        /// </summary>
        private string sorgu;

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' T-SQL literal, and returns
        /// null for null. Example: O'Neil becomes O''Neil, which SQL Server reads back as O'Neil.
        /// </summary>
        private static string tirnak(string s)
        {
            return s == null ? null : s.Replace("'", "''");
        }

        /// <summary>
        /// Returns a constant string without touching the database or any log table.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }
        /// <summary>
        /// Looks for a personeller row matching k_adi and pass, together with a telefonlar row
        /// whose ph_bilgi equals dogrulama, an android_aktif_versiyon row whose versiyon_kodu
        /// equals vsk, a log_yet_cihaz row named after this server's host, and bilgi_id 4. Matches
        /// come back as named JSON fields. If nothing matches or the query throws, a telefonlar row
        /// carrying dogrulama is added, so a later call with the same dogrulama can meet the
        /// ph_bilgi condition.
        /// </summary>
        [WebMethod]
        public string get_ws_login(string k_adi, string pass,string dogrulama, string vsk)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();
            list.Clear();
            // Null inputs become empty strings, and quotes are doubled before any concatenation,
            // so every later string in this method embeds the escaped form, the telefonlar insert
            // and the log row included. Example: pass a'b is held from here on as a''b.
            k_adi = (k_adi ?? "").Replace("'", "''");
            pass = (pass ?? "").Replace("'", "''");
            dogrulama = (dogrulama ?? "").Replace("'", "''");
            vsk = (vsk ?? "").Replace("'", "''");
            try
            {
                // The only join condition is yetkiler.y_id=personeller.y_id; the other tables are
                // filtered by comparisons with literals. One matching person is therefore repeated
                // once for each combination of qualifying rows in those tables, and the list can
                // contain identical entries. device_name is compared with Dns.GetHostName() of the
                // server, not with anything the caller sends.
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=4 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='"+Dns.GetHostName()+"'";
                
                // counter only records whether at least one row came back; it is set to 1 and
                // never counted up.
                int counter = 0;
                // An exception from the query jumps to the catch with counter still 0 and the list
                // still empty.
                foreach (DataRow item in db.GetDataTable_privanix(sorgu).Rows)
                {
                   

                    // Columns are read by name, which is why the select aliases p_id and y_id. A
                    // renamed column makes the DataRow indexer throw ArgumentException inside the
                    // try, which leads to the catch path.
                    list.Add(new get_ws_login_model
                    {
                        ws_adi = item["adi"].ToString(),
                        ws_soyadi = item["soyadi"].ToString(),
                        ws_p_id = item["p_id"].ToString(),
                        ws_y_id = item["y_id"].ToString(),
                        ws_bilgi_adi = item["bilgi_adi"].ToString(),
                        ws_gonder_update = item["gonder_update"].ToString(),
                        ws_c_grup_id = item["c_grup_id"].ToString()

                    });
                    counter = 1;
                }
                // On success only the log row is written; telefonlar is left alone.
                if (counter == 1)
                {                   
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','"+DateTime.Now.ToString("dd.MM.yyyy")+"','" + DateTime.Now.ToString("HH:mm:ss") + "','"+ HttpContext.Current.Request.UserHostAddress + "','"+Dns.GetHostName()+"',1)";
                    db.cmd_privanix(sorgu1);
                }
                else
                {
                    // Inserts k_adi_vsk as the first value and dogrulama as the second, but only
                    // when k_adi and pass identify an existing personeller row; wrong credentials
                    // insert nothing. Example: k_adi u1 and vsk 12 give the first value u1_12.
                    db.cmd_privanix("insert into telefonlar select '" + k_adi+"_"+vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    // For every ph_bilgi that now occurs more than once, deletes the row with the
                    // lowest tel_id. With tel_id 5 and 9 under one ph_bilgi, 5 goes and 9 stays;
                    // with three such rows, one call removes only one. Running it right after the
                    // insert keeps the newer entry of a repeated pair.
                    db.cmd_privanix("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    // This branch writes durum 1 like the success path; what differs for the
                    // caller is the empty list returned.
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_privanix(sorgu1);
                }
                
            }
            catch (Exception ex)
            {
                // Any exception above lands here, whether from the select, the row mapping or a
                // log insert. This repeats the telefonlar insert, the duplicate removal and the
                // log row. An exception thrown by these statements is not caught and reaches the
                // caller as a SOAP fault.
                db.cmd_privanix("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_privanix("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_privanix(sorgu1);
            }

            // Serializes whatever rows were added before any failure; with no match the reply is
            // [].
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Same flow as get_ws_login, but with bilgi_id 5 instead of 4 and one more selected
        /// column, ws_adi.
        /// </summary>
        [WebMethod]
        public string get_ws_login1(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_login_model1> list = new List<get_ws_login_model1>();
            list.Clear();
            k_adi = (k_adi ?? "").Replace("'", "''");
            pass = (pass ?? "").Replace("'", "''");
            dogrulama = (dogrulama ?? "").Replace("'", "''");
            vsk = (vsk ?? "").Replace("'", "''");
            try
            {
                // Apart from bilgi.bilgi_id=5 and the added ws_adi column, this is the same
                // statement as in get_ws_login, so the same repetition of rows applies.
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,ws_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='"+Dns.GetHostName()+"'";

                int counter = 0;
                foreach (DataRow item in db.GetDataTable_privanix(sorgu).Rows)
                {
                   

                    // JSON field names come from the model members: the selected ws_adi column
                    // lands in ws_ws_adi, while adi still fills ws_adi. Swapping these assignments
                    // changes what a client reads under each name.
                    list.Add(new get_ws_login_model1
                    {
                        ws_ws_adi = item["ws_adi"].ToString(),
                        ws_adi = item["adi"].ToString(),
                        ws_soyadi = item["soyadi"].ToString(),
                        ws_p_id = item["p_id"].ToString(),
                        ws_y_id = item["y_id"].ToString(),
                        ws_bilgi_adi = item["bilgi_adi"].ToString(),
                        ws_gonder_update = item["gonder_update"].ToString(),
                        ws_c_grup_id = item["c_grup_id"].ToString()

                    });
                    counter = 1;
                }
                if (counter == 1)
                {
                   
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','"+DateTime.Now.ToString("dd.MM.yyyy")+"','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_privanix(sorgu1);
                }
                else
                {
                    db.cmd_privanix("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    db.cmd_privanix("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_privanix(sorgu1);
                }
                
            }
            catch (Exception ex)
            {
                // The catch path repeats the else branch, including durum 1 in the log row.
                db.cmd_privanix("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_privanix("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_privanix(sorgu1);
            }

            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Performs the login check with bilgi_id 5 and returns positional fields veri1 to veri8
        /// instead of named ones. Unlike the two methods above, both the no-match branch and the
        /// catch path log durum 0.
        /// </summary>
        [WebMethod]
        public string get_ws_login2(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model8> list = new List<get_ws_sorgu_model8>();
            list.Clear();
            k_adi = (k_adi ?? "").Replace("'", "''");
            pass = (pass ?? "").Replace("'", "''");
            dogrulama = (dogrulama ?? "").Replace("'", "''");
            vsk = (vsk ?? "").Replace("'", "''");
            try
            {
                // The subselect builds a time-window text from the device group's sip_bas_saat and
                // sip_bit_saat. T-SQL SUBSTRING with start 0 and length 6 yields only the first
                // five characters, because position 0 lies before the string: 08:30:00 and
                // 17:00:00 give 08:30 - 17:00. With no cihaz_gruplari row the column is NULL and
                // arrives as an empty string.
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat',gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='"+Dns.GetHostName()+"'";
                int counter = 0;
                foreach (DataRow item in db.GetDataTable_privanix(sorgu).Rows)
                {
                    // Positions follow the select list: veri1 adi, veri2 soyadi, veri3 p_id, veri4
                    // y_id, veri5 bilgi_adi, veri6 the time window, veri7 gonder_update and veri8
                    // c_grup_id. Reordering the select reorders the values clients get.
                    list.Add(new get_ws_sorgu_model8
                    {
                        veri1 = item[0].ToString(),
                        veri2 = item[1].ToString(),
                        veri3 = item[2].ToString(),
                        veri4 = item[3].ToString(),
                        veri5 = item[4].ToString(),
                        veri6 = item[5].ToString(),
                        veri7 = item[6].ToString(),
                        veri8 = item[7].ToString()
                    });
                    counter = 1;
                }
                if (counter == 1)
                {
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','"+DateTime.Now.ToString("dd.MM.yyyy")+"','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_privanix(sorgu1);
                }
                else
                {
                    db.cmd_privanix("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    db.cmd_privanix("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                    db.cmd_privanix(sorgu1);
                }
            }
            catch (Exception ex)
            {
                db.cmd_privanix("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_privanix("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_privanix(sorgu1);
            }

            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Login check that returns 19 positional fields: the eight of get_ws_login2 plus
        /// tel_vt_gunc, yet_arac_id and depo_id, then eight empty literals. That shape fits
        /// get_ws_sorgu_model19.
        /// </summary>
        [WebMethod]
        public string get_ws_login3(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model19> list = new List<get_ws_sorgu_model19>();
            list.Clear();
            k_adi = (k_adi ?? "").Replace("'", "''");
            pass = (pass ?? "").Replace("'", "''");
            dogrulama = (dogrulama ?? "").Replace("'", "''");
            vsk = (vsk ?? "").Replace("'", "''");
            try
            {
                // The eight '' literals pad the row to 19 columns, 11 + 8 = 19. Dropping one makes
                // item[18] throw IndexOutOfRangeException, which sends the call through the
                // catch's telefonlar insert and log and returns [].
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat',gonder_update,c_grup_id,tel_vt_gunc,yet_arac_id,depo_id,'','','','','','','','' from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'";
                int counter = 0;
                foreach (DataRow item in db.GetDataTable_privanix(sorgu).Rows)
                {
                    list.Add(new get_ws_sorgu_model19
                    {
                        veri1 = item[0].ToString(),
                        veri2 = item[1].ToString(),
                        veri3 = item[2].ToString(),
                        veri4 = item[3].ToString(),
                        veri5 = item[4].ToString(),
                        veri6 = item[5].ToString(),
                        veri7 = item[6].ToString(),
                        veri8 = item[7].ToString(),
                        veri9 = item[8].ToString(),
                        veri10 = item[9].ToString(),
                        veri11 = item[10].ToString(),
                        veri12 = item[11].ToString(),
                        veri13 = item[12].ToString(),
                        veri14 = item[13].ToString(),
                        veri15 = item[14].ToString(),
                        veri16 = item[15].ToString(),
                        veri17 = item[16].ToString(),
                        veri18 = item[17].ToString(),
                        veri19 = item[18].ToString(),
                    });
                    counter = 1;
                }
                if (counter == 1)
                {
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_privanix(sorgu1);
                }
                else
                {
                    db.cmd_privanix("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    db.cmd_privanix("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                    db.cmd_privanix(sorgu1);
                }
            }
            catch (Exception ex)
            {
                db.cmd_privanix("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_privanix("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_privanix(sorgu1);
            }

            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Same as get_ws_login3 but with hotspot_durum as a twelfth real column and seven padding
        /// literals, 12 + 7 = 19.
        /// </summary>
        [WebMethod]
        public string get_ws_login4(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model19> list = new List<get_ws_sorgu_model19>();
            list.Clear();
            k_adi = (k_adi ?? "").Replace("'", "''");
            pass = (pass ?? "").Replace("'", "''");
            dogrulama = (dogrulama ?? "").Replace("'", "''");
            vsk = (vsk ?? "").Replace("'", "''");
            try
            {
                // hotspot_durum lands in veri12, and veri13 to veri19 are always empty strings.
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat',gonder_update,c_grup_id,tel_vt_gunc,yet_arac_id,depo_id,hotspot_durum,'','','','','','','' from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'";
                int counter = 0;
                foreach (DataRow item in db.GetDataTable_privanix(sorgu).Rows)
                {
                    list.Add(new get_ws_sorgu_model19
                    {
                        veri1 = item[0].ToString(),
                        veri2 = item[1].ToString(),
                        veri3 = item[2].ToString(),
                        veri4 = item[3].ToString(),
                        veri5 = item[4].ToString(),
                        veri6 = item[5].ToString(),
                        veri7 = item[6].ToString(),
                        veri8 = item[7].ToString(),
                        veri9 = item[8].ToString(),
                        veri10 = item[9].ToString(),
                        veri11 = item[10].ToString(),
                        veri12 = item[11].ToString(),
                        veri13 = item[12].ToString(),
                        veri14 = item[13].ToString(),
                        veri15 = item[14].ToString(),
                        veri16 = item[15].ToString(),
                        veri17 = item[16].ToString(),
                        veri18 = item[17].ToString(),
                        veri19 = item[18].ToString(),
                    });
                    counter = 1;
                }
                if (counter == 1)
                {
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                    db.cmd_privanix(sorgu1);
                }
                else
                {
                    db.cmd_privanix("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    db.cmd_privanix("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                    db.cmd_privanix(sorgu1);
                }
            }
            catch (Exception ex)
            {
                db.cmd_privanix("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_privanix("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_privanix(sorgu1);
            }

            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Runs select alan1 from alan2, joined with telefonlar and android_aktif_versiyon, with
        /// alan3 as the leading WHERE condition, and returns column 0 of each row. There is no try
        /// block and no log row, so any SQL or conversion error reaches the caller as a SOAP fault.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu1(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model1> list = new List<get_ws_sorgu_model1>();
            list.Clear();
            // alan1, alan2 and alan3 go in verbatim with no /ust decoding, so alan2 may be a list:
            // cihazlar,firmalar yields from cihazlar,firmalar,telefonlar,... . AND binds tighter
            // than OR, so an OR in alan3 applies to the whole WHERE unless alan3 is parenthesized.
            DataTable dt = db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'"));
            foreach (DataRow item in dt.Rows)
            {
                list.Add(new get_ws_sorgu_model1
                {
                    veri1 = item[0].ToString()
                });
            }
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Records stock movements for one device and adjusts the matching stock table in one T-SQL
        /// batch. The batch runs only when an IF EXISTS guard finds the caller's dogrulama and vsk
        /// along with a fixed host-name literal in log_yet_cihaz. The reply has one veri1 OK entry
        /// per movement inserted; [] means the guard failed or nothing was inserted.
        /// </summary>
        [WebMethod]
        public string set_ws_stok_hareket_ekle(string alan1, string alan2, string nereden, string cihaz_id, string dogrulama, string vsk, string p_id, string bugun, string busaat, string fiyat_degistimi)
        {
            List<get_ws_sorgu_model1> list = new List<get_ws_sorgu_model1>();
            list.Clear();
            try
            {
                 // alan1 follows OUTPUT 'OK' and must be the row source for the twelve listed
                 // columns, either a VALUES list or a SELECT. The UPDATE then prices every
                 // cihaz_stok_hareket row whose dol_u_alis_fiyat is still null, not only the new
                 // ones. nereden selects the stock table: -1 uses arac_depo of the vehicle linked
                 // to cihaz_id plus a log_cihaz_stok_hareket_cikisdepo row, 0 uses cihaz_dolap,
                 // 99999999 uses personel_depo of p_id, and any other value uses arac_depo with
                 // that arac_id.
                 sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='appserver.example') \r\n\r\nBEGIN \r\nINSERT INTO cihaz_stok_hareket(cihaz_id,u_id,adet,p_id,tarih,saat,ilkgiris,sira,nereden,bas_tarih,bas_saat,har_tip) OUTPUT 'OK' {alan1} \r\nUPDATE cihaz_stok_hareket SET cihaz_stok_hareket.dol_u_satis_fiyat = (select tl from urun_fiyat,firmalar,cihazlar where firmalar.f_id=cihazlar.f_id and firmalar.f_id=urun_fiyat.f_id and cihazlar.cihaz_id=cihaz_stok_hareket.cihaz_id and urun_fiyat.u_id=cihaz_stok_hareket.u_id),cihaz_stok_hareket.dol_u_alis_fiyat = (select u_alis_fiyat from urunler where urunler.u_id=cihaz_stok_hareket.u_id) FROM cihaz_stok_hareket where dol_u_alis_fiyat is null  \r\n\r\n\r\nif      {nereden}=-1        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id=(select arac_id from cihazlar where cihaz_id={cihaz_id}) insert into log_cihaz_stok_hareket_cikisdepo values({cihaz_id},'{bugun}','{busaat}',{p_id},ISNULL((select arac_id from cihazlar where cihaz_id={cihaz_id}),0)) end\r\nelse if {nereden}=0         begin update cihaz_dolap set adet= case {alan2}  ELSE adet end where cihaz_id={cihaz_id} end\r\nelse if {nereden}=99999999  begin update personel_depo set adet= case {alan2}  ELSE adet end where p_id={p_id} end\r\nelse                        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id={nereden} end\r\n\r\nif      {fiyat_degistimi}=1 begin update personel_urun_guncel_tanim set durum=1,p_id={p_id},tarih='{bugun}',saat='{busaat}' where cihaz_id={cihaz_id} and durum=0 end\r\n\r\nEND";
                // alan1 and alan2 arrive with /ust in place of quotes and are decoded here. They
                // are substituted first, so any {cihaz_id} or {p_id} text inside them is filled by
                // the later Replace calls. alan2 must consist of WHEN ... THEN ... clauses: when
                // u_id=3 then adet-2 becomes case when u_id=3 then adet-2 ELSE adet end, so
                // products without a clause keep their count.
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                // long.Parse validates and normalizes each numeric placeholder: 007 becomes 7. An
                // empty or non-numeric value throws FormatException, and a value beyond the long
                // range throws OverflowException; either way control goes to the catch before any
                // SQL runs.
                sorgu = sorgu.Replace("{nereden}", long.Parse(nereden).ToString());
                sorgu = sorgu.Replace("{cihaz_id}", long.Parse(cihaz_id).ToString());
                // Text placeholders are quote-doubled through tirnak because the template wraps
                // them in '...'. tirnak(null) returns null, and String.Replace with a null
                // replacement removes the placeholder.
                sorgu = sorgu.Replace("{bugun}", tirnak(bugun));
                sorgu = sorgu.Replace("{busaat}", tirnak(busaat));
                sorgu = sorgu.Replace("{fiyat_degistimi}", long.Parse(fiyat_degistimi).ToString());
                sorgu = sorgu.Replace("{dogrulama}", tirnak(dogrulama));
                sorgu = sorgu.Replace("{vsk}", tirnak(vsk));
                // p_id is parsed last, so an invalid p_id still leaves every other placeholder
                // filled in the text the catch logs.
                sorgu = sorgu.Replace("{p_id}", long.Parse(p_id).ToString());
                // The completed batch passes through Fonksiyon.telefon_kontrollu before execution,
                // and each returned row contributes only its first column, the OK produced by
                // OUTPUT.
                foreach (DataRow item in db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    list.Add(new get_ws_sorgu_model1
                    {
                        veri1 = item[0].ToString()
                    });
                }
                if (p_id == "") { p_id = "0"; }
                
                 // Logs the fully substituted batch, quotes encoded as /ust, under query_tipi
                 // OTOMAT DOLUM with durum 1. p_id, dogrulama and vsk are quoted through tirnak.
                 string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + tirnak(p_id) + "','" + tirnak(dogrulama) + "','" + tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_privanix(sorgu1);
            }
            catch (Exception ex)
            {
                // Reached for parse failures, SQL errors and failures of the success log itself.
                // An empty p_id is logged as 0, and the text is whatever sorgu held when the
                // exception occurred.
                if (p_id == "") { p_id = "0"; }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + tirnak(p_id) + "','" + tirnak(dogrulama) + "','" + tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_privanix(sorgu1);
            }

            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Same batch as set_ws_stok_hareket_ekle, except that the INSERT column list adds
        /// kay_tarih and kay_saat. alan1 must therefore supply fourteen values per row instead of
        /// twelve. Placeholders, stock branches, reply and logging are the same.
        /// </summary>
        [WebMethod]
        public string set_ws_stok_hareket_ekle_offline(string alan1, string alan2, string nereden, string cihaz_id, string dogrulama, string vsk, string p_id, string bugun, string busaat, string fiyat_degistimi)
        {
            List<get_ws_sorgu_model1> list = new List<get_ws_sorgu_model1>();
            list.Clear();
            try
            {
                // Only the INSERT column list differs from the template in
                // set_ws_stok_hareket_ekle.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='appserver.example') \r\n\r\nBEGIN \r\nINSERT INTO cihaz_stok_hareket(cihaz_id,u_id,adet,p_id,tarih,saat,ilkgiris,sira,nereden,bas_tarih,bas_saat,har_tip,kay_tarih,kay_saat) OUTPUT 'OK' {alan1} \r\nUPDATE cihaz_stok_hareket SET cihaz_stok_hareket.dol_u_satis_fiyat = (select tl from urun_fiyat,firmalar,cihazlar where firmalar.f_id=cihazlar.f_id and firmalar.f_id=urun_fiyat.f_id and cihazlar.cihaz_id=cihaz_stok_hareket.cihaz_id and urun_fiyat.u_id=cihaz_stok_hareket.u_id),cihaz_stok_hareket.dol_u_alis_fiyat = (select u_alis_fiyat from urunler where urunler.u_id=cihaz_stok_hareket.u_id) FROM cihaz_stok_hareket where dol_u_alis_fiyat is null  \r\n\r\n\r\nif      {nereden}=-1        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id=(select arac_id from cihazlar where cihaz_id={cihaz_id}) insert into log_cihaz_stok_hareket_cikisdepo values({cihaz_id},'{bugun}','{busaat}',{p_id},ISNULL((select arac_id from cihazlar where cihaz_id={cihaz_id}),0)) end\r\nelse if {nereden}=0         begin update cihaz_dolap set adet= case {alan2}  ELSE adet end where cihaz_id={cihaz_id} end\r\nelse if {nereden}=99999999  begin update personel_depo set adet= case {alan2}  ELSE adet end where p_id={p_id} end\r\nelse                        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id={nereden} end\r\n\r\nif      {fiyat_degistimi}=1 begin update personel_urun_guncel_tanim set durum=1,p_id={p_id},tarih='{bugun}',saat='{busaat}' where cihaz_id={cihaz_id} and durum=0 end\r\n\r\nEND";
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
                foreach (DataRow item in db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    list.Add(new get_ws_sorgu_model1
                    {
                        veri1 = item[0].ToString()
                    });
                }
                if (p_id == "") { p_id = "0"; }
                
                 string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + tirnak(p_id) + "','" + tirnak(dogrulama) + "','" + tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_privanix(sorgu1);
            }
            catch (Exception ex)
            {
                if (p_id == "") { p_id = "0"; }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + tirnak(p_id) + "','" + tirnak(dogrulama) + "','" + tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_privanix(sorgu1);
            }

            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Sends alan2 over HTTP as a text variable named by alan1, then queues the same command in
        /// telemetri_komut for device alan1. A failed HTTP call is logged with durum 0 and does not
        /// stop the database step; the reply has one OK per queued row.
        /// </summary>
        [WebMethod]
        public string set_ws_komut(string alan1, string alan2, string dogrulama, string vsk,string p_id)
        {
            List<get_ws_sorgu_model1> list = new List<get_ws_sorgu_model1>();
            list.Clear();
            try
            {
                // This inner try keeps an HTTP failure from reaching the outer catch, so the
                // database insert below runs whether or not the request worked.
                try
                {
                    // The URL is the remoteme_url app setting, then a fixed REST path, then alan1,
                    // /TEXT/, alan2 and a closing slash. Neither value is URL-encoded, so a / or ?
                    // inside them changes the path. An absent setting leaves a relative URI, and
                    // WebRequest.Create then throws into the inner catch.
                    WebRequest request = WebRequest.Create(ConfigurationManager.AppSettings["remoteme_url"] + "/api/YOUR_API_TOKEN/rest/v1/variable/set/variableValue/" + alan1 + "/TEXT/"+alan2+"/");
                    request.Method = "GET";
                    // GetResponse sends the GET, and the response is closed unread, so only
                    // whether the call throws matters. A non-success HTTP status also raises
                    // WebException and lands in the inner catch.
                    WebResponse yanit = request.GetResponse();
                    yanit.Close();
                }
                catch (Exception)
                {
                    if (p_id == "") { p_id = "0"; }
                    // Logs alan1 and alan2 joined by a space and quote-doubled, under REMOTEME
                    // with durum 0, then falls through to the database step.
                    string sorgu2 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + tirnak(alan1 + " " + alan2) + "','REMOTEME','" + tirnak(p_id) + "','" + tirnak(dogrulama) + "','" + tirnak(vsk) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                    db.cmd_privanix(sorgu2);
                }
                
                // The insert stores alan1 as cihaz_id, the device's vend_mac and the
                // telemetri_ayar tel_pass (each replaced by HATA when the lookup finds nothing),
                // dogrulama, the command text and durum 0. kay_tarih joins CONVERT styles 104 and
                // 108 into dd.mm.yyyy hh:mi:ss.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='appserver.example') \r\nBEGIN \r\nINSERT INTO telemetri_komut(cihaz_id,telemetri_mac,ph_bilgi,tel_pass,komut,durum,kay_tarih) OUTPUT 'OK' VALUES ({cihaz_id},ISNULL((select vend_mac from cihazlar where cihazlar.cihaz_id={cihaz_id}),'HATA'),'{dogrulama}',ISNULL((select tel_pass from telemetri_ayar where cihaz_id={cihaz_id}),'HATA'),'{komut}',0,(select convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108))) \r\nEND";
                // {cihaz_id} occurs three times, and each occurrence takes the decoded alan1.
                // dogrulama and vsk go in as received, without tirnak.
                sorgu = sorgu.Replace("{cihaz_id}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{komut}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);
                foreach (DataRow item in db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    list.Add(new get_ws_sorgu_model1
                    {
                        veri1 = item[0].ToString()
                    });
                }
                if (p_id == "") { p_id = "0"; }

                // p_id goes into the log without quotes, so it must read as a SQL number. If this
                // insert throws, the outer catch writes the same text again with durum 0.
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','REMOTEME'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_privanix(sorgu1);
            }
            catch (Exception ex)
            {
                if (p_id == "") { p_id = "0"; }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','REMOTEME'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_privanix(sorgu1);
            }
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Runs INSERT INTO alan1 OUTPUT 'OK' VALUES (alan2) inside the guard and returns one OK
        /// per inserted row. Example: alan1 t(a,b) and alan2 1,/ustx/ust execute INSERT INTO t(a,b)
        /// OUTPUT 'OK' VALUES (1,'x').
        /// </summary>
        [WebMethod]
        public string set_ws_ekle(string alan1, string alan2, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> list = new List<get_ws_sorgu_model1>();
            list.Clear();
            try
            {
                 // The guard and the insert share one batch, so when the guard finds no row
                 // nothing is inserted and the reply is [].
                 sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='appserver.example') \r\nBEGIN \r\nINSERT INTO {alan1} OUTPUT 'OK' VALUES ({alan2}) \r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);
                foreach (DataRow item in db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    list.Add(new get_ws_sorgu_model1
                    {
                        veri1 = item[0].ToString()
                    });
                }
                if (p_id == "") { p_id = "0"; }
                
                 // Logged under INSERT. As in set_ws_komut, p_id is unquoted, and an empty p_id is
                 // written as 0.
                 string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_privanix(sorgu1);
            }
            catch (Exception ex)
            {
                if (p_id == "") { p_id = "0"; }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_privanix(sorgu1);
            }
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Like set_ws_ekle, but alan2 supplies the whole row source after OUTPUT 'OK', so several
        /// rows can go in at once: alan2 VALUES (1),(2) returns two OK entries.
        /// </summary>
        [WebMethod]
        public string set_ws_ekle_paket(string alan1, string alan2, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> list = new List<get_ws_sorgu_model1>();
            list.Clear();
            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='appserver.example') \r\nBEGIN \r\nINSERT INTO {alan1} OUTPUT 'OK' {alan2} \r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);
                foreach (DataRow item in db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    list.Add(new get_ws_sorgu_model1
                    {
                        veri1 = item[0].ToString()
                    });
                }
                if (p_id == "") { p_id = "0"; }
                
                 string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_privanix(sorgu1);
            }
            catch (Exception ex)
            {
                if (p_id == "") { p_id = "0"; }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_privanix(sorgu1);
            }
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Runs five caller-supplied statements only when the guard holds. Each is decoded from
        /// /ust and placed on its own line between BEGIN and END. An unused slot can be an empty
        /// string. A null slot throws NullReferenceException at its Replace and is logged by the
        /// catch with the partly filled text.
        /// </summary>
        [WebMethod]
        public string islem_ws_5(string alan1, string alan2,string alan3, string alan4,string alan5,string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> list = new List<get_ws_sorgu_model1>();
            list.Clear();
            try
            {
                // The slots are filled in order, so placeholder text such as {alan3} inside alan1
                // is itself replaced by the later Replace for alan3.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='appserver.example') \r\nBEGIN \r\n{alan1}\r\n{alan2}\r\n{alan3}\r\n{alan4}\r\n{alan5}\r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan3}", alan3.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan4}", alan4.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan5}", alan5.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);
                // Only the first column of each returned row is kept; statements without OUTPUT or
                // SELECT produce no rows.
                foreach (DataRow item in db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    list.Add(new get_ws_sorgu_model1
                    {
                        veri1 = item[0].ToString()
                    });
                }
                if (p_id == "") { p_id = "0"; }
                
                 // query_tipi is the fixed label ÇOKLU İŞLEM(5); durum is 1 here and 0 in the
                 // catch.
                 string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','ÇOKLU İŞLEM(5)'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_privanix(sorgu1);
            }
            catch (Exception ex)
            {
                if (p_id == "") { p_id = "0"; }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','ÇOKLU İŞLEM(5)'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_privanix(sorgu1);
            }
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Runs update alan1 set alan2 OUTPUT 'OK' where alan3 inside the guard. There is one OK
        /// per updated row, so a WHERE that matches nothing returns [].
        /// </summary>
        [WebMethod]
        public string set_ws_guncelle(string alan1, string alan2, string alan3, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> list = new List<get_ws_sorgu_model1>();
            list.Clear();
            try
            {
                 // T-SQL requires the OUTPUT clause of an UPDATE between SET and WHERE, which is
                 // why it sits in the middle of the template.
                 sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='appserver.example') \r\nBEGIN \r\nupdate {alan1} set {alan2} OUTPUT 'OK' where {alan3} \r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan3}", alan3.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);
                foreach (DataRow item in db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    list.Add(new get_ws_sorgu_model1
                    {
                        veri1 = item[0].ToString()
                    });
                }
                if (p_id == "") { p_id = "0"; }
                
                 string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_privanix(sorgu1);
            }
            catch (Exception ex)
            {
                if (p_id == "") { p_id = "0"; }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_privanix(sorgu1);
            }
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Updates one column of table alan1 through a CASE. alan2 names the column and is used
        /// twice, alan3 holds WHEN ... THEN ... clauses, and alan4 is the WHERE condition. Example:
        /// alan2 adet and alan3 when u_id=7 then 4 give set adet= case when u_id=7 then 4 ELSE adet
        /// end, so rows without a matching WHEN keep their value.
        /// </summary>
        [WebMethod]
        public string set_ws_guncelle_paket(string alan1, string alan2, string alan3, string alan4, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> list = new List<get_ws_sorgu_model1>();
            list.Clear();
            try
            {
               sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='appserver.example') \r\nBEGIN \r\nupdate {alan1} set {alan2}= case {alan3} ELSE {alan2} end OUTPUT 'OK' where {alan4} \r\nEND";
                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan3}", alan3.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan4}", alan4.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);
                foreach (DataRow item in db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    list.Add(new get_ws_sorgu_model1
                    {
                        veri1 = item[0].ToString()
                    });
                }
                if (p_id == "") { p_id = "0"; }
                
                 string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_privanix(sorgu1);
            }
            catch (Exception ex)
            {
                if (p_id == "") { p_id = "0"; }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_privanix(sorgu1);
            }
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Select that returns two columns per row, with the phone, version and host tests joined
        /// into the WHERE. Any text 11154125 in alan3 is replaced by PERSONELLER, padded with
        /// spaces, before execution.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu2(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model2> list = new List<get_ws_sorgu_model2>();
            list.Clear();
            try
            {                
                // alan3 opens the WHERE and is ANDed with the ph_bilgi, versiyon_kodu and
                // device_name tests; device_name is compared with Dns.GetHostName() of the server.
                // A one-column result makes item[1] throw, and the catch logs durum 0.
                DataTable dt = db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where "+alan3.Replace("11154125"," PERSONELLER ")+" and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'"));
                foreach (DataRow item in dt.Rows)
                {
                    list.Add(new get_ws_sorgu_model2
                    {
                        veri1 = item[0].ToString(),
                        veri2 = item[1].ToString()
                    });
                }
                // The log_sorgu text is rebuilt rather than copied. It uses alan3 before the
                // 11154125 substitution and leaves out log_yet_cihaz and the device_name test, so
                // it differs from the SQL that ran. Quotes become /ust, and the managed thread id
                // is stored with it.
                db.cmd_privanix("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',1)");
            }
            catch (Exception ex)
            {
                db.cmd_privanix("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',0)");
            }
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Three-column form of get_ws_sorgu1 with the same WHERE layout. There is no try and no
        /// log, so errors reach the caller as a SOAP fault, including a result with fewer than
        /// three columns.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu3(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model3> list = new List<get_ws_sorgu_model3>();
            list.Clear();
            // alan3 leads the WHERE. This form has no log_yet_cihaz table and no device_name test.
            DataTable dt = db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'"));
            foreach (DataRow item in dt.Rows)
            {
                list.Add(new get_ws_sorgu_model3
                {
                    veri1 = item[0].ToString(),
                    veri2 = item[1].ToString(),
                    veri3 = item[2].ToString()
                });
            }
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Four-column form with the same statement and error handling as get_ws_sorgu3.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu4(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model4> list = new List<get_ws_sorgu_model4>();
            list.Clear();
            DataTable dt = db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'"));
            foreach (DataRow item in dt.Rows)
            {
                list.Add(new get_ws_sorgu_model4
                {
                    veri1 = item[0].ToString(),
                    veri2 = item[1].ToString(),
                    veri3 = item[2].ToString(),
                    veri4 = item[3].ToString()
                });
            }
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Five-column form with the same statement and error handling as get_ws_sorgu3.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu5(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model5> list = new List<get_ws_sorgu_model5>();
            list.Clear();
            DataTable dt = db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'"));
            foreach (DataRow item in dt.Rows)
            {
                list.Add(new get_ws_sorgu_model5
                {
                    veri1 = item[0].ToString(),
                    veri2 = item[1].ToString(),
                    veri3 = item[2].ToString(),
                    veri4 = item[3].ToString(),
                    veri5 = item[4].ToString()
                });
            }
            return JsonConvert.SerializeObject(list);
        }
        /// <summary>
        /// Six-column form of get_ws_sorgu2, with the same 11154125 substitution, device_name test
        /// and log_sorgu entry. A result narrower than six columns throws on the first row, so the
        /// catch logs durum 0 and the reply is [].
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu6(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model6> list = new List<get_ws_sorgu_model6>();
            list.Clear();
            try
            {
                DataTable dt = db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where " + alan3.Replace("11154125", " PERSONELLER ") + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "'"));
                foreach (DataRow item in dt.Rows)
                {
                    list.Add(new get_ws_sorgu_model6
                    {
                        veri1 = item[0].ToString(),
                        veri2 = item[1].ToString(),
                        veri3 = item[2].ToString(),
                        veri4 = item[3].ToString(),
                        veri5 = item[4].ToString(),
                        veri6 = item[5].ToString()
                    });
                }
                db.cmd_privanix("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',1)");
            }
            catch (Exception ex)
            {
                db.cmd_privanix("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',0)");
            }
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Seven columns. Here the fixed ph_bilgi, versiyon_kodu and device_name tests come first
        /// and alan3 is appended last, without the 11154125 substitution.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu7(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model7> list = new List<get_ws_sorgu_model7>();
            list.Clear();
            try
            {
                // Because alan3 comes after and ph_bilgi=..., it must start with a condition, not
                // with a connective: c_grup_id=2 ends the statement as ... and c_grup_id=2.
                DataTable dt = db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "' and " + alan3));
                foreach (DataRow item in dt.Rows)
                {
                    list.Add(new get_ws_sorgu_model7
                    {
                        veri1 = item[0].ToString(),
                        veri2 = item[1].ToString(),
                        veri3 = item[2].ToString(),
                        veri4 = item[3].ToString(),
                        veri5 = item[4].ToString(),
                        veri6 = item[5].ToString(),
                        veri7 = item[6].ToString()
                    });
                }
                db.cmd_privanix("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',1)");
            }
            catch (Exception ex)
            {
                db.cmd_privanix("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',0)");
            }
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Eight columns, with alan3 placed last as in get_ws_sorgu7 but with 11154125 replaced by
        /// PERSONELLER as in get_ws_sorgu2.
        /// </summary>
        [WebMethod]
        public string get_ws_sorgu8(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model8> list = new List<get_ws_sorgu_model8>();
            list.Clear();
            try
            {
                DataTable dt = db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "' and " + alan3.Replace("11154125", " PERSONELLER ")));
                foreach (DataRow item in dt.Rows)
                {
                    list.Add(new get_ws_sorgu_model8
                    {
                        veri1 = item[0].ToString(),
                        veri2 = item[1].ToString(),
                        veri3 = item[2].ToString(),
                        veri4 = item[3].ToString(),
                        veri5 = item[4].ToString(),
                        veri6 = item[5].ToString(),
                        veri7 = item[6].ToString(),
                        veri8 = item[7].ToString()
                    });
                }
                db.cmd_privanix("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',1)");
            }
            catch (Exception ex)
            {
                db.cmd_privanix("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "','" + Dns.GetHostName() + "',0)");
            }
            return JsonConvert.SerializeObject(list);
        }
        /// <summary>
        /// Writes one log_win_webservis row through baglanti1. Only ek_sorgu gets the /ust
        /// encoding. The other text values go inside '...' as given, while p_id and durum are
        /// inserted unquoted and must read as SQL numbers. finally closes baglanti1 whether or not
        /// the insert works, and the exception still reaches the caller.
        /// </summary>
        private void log_ekle2(string ek_sorgu,string query_kaynak,string query_tipi, string p_id, string session_key, string vsk, string tarih, string saat, string ip_adres, string host_name, string durum)
        {
            komut1.Connection = baglanti1;
            komut1.CommandText = "insert into log_win_webservis(query_icerik,query_kaynak,query_tipi,p_id,session_key,vsk,tarih,saat,ip_adres,host_name,durum) values('" + ek_sorgu.Replace("'", "/ust") + "','"+ query_kaynak + "','"+ query_tipi + "'," + p_id + ",'" + session_key + "','" + vsk + "','" + tarih + "','" + saat + "','" + ip_adres + "','" + host_name + "'," + durum + ")";
            try
            {
                baglanti1.Open();
                komut1.ExecuteNonQuery();
            }
            finally
            {
                baglanti1.Close();
            }
        }

        /// <summary>
        /// Returns the rows as an ADO.NET DataTable instead of JSON, using the baglanti/komut pair.
        /// Errors during the fill are swallowed, so an empty table comes back; a failure to open
        /// the connection lies outside the try and propagates.
        /// </summary>
        [WebMethod]
        public DataTable get_ws_sorgudatatble(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            // 75 seconds replaces the SqlCommand default of 30.
            komut.CommandTimeout = 75;
            komut.Connection = baglanti;
            // Same WHERE layout as get_ws_sorgu8: the phone, version and host tests come first,
            // and alan3 comes last with 11154125 replaced.
            komut.CommandText = Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "' and " + alan3.Replace("11154125", " PERSONELLER "));

            DataTable dt = new DataTable();
            // The connection is opened before the try, so an open failure is not swallowed and the
            // Close below never runs for it.
            baglanti.Open();
            try
            {
                // Fill leaves an already open connection open, which is why baglanti is closed
                // explicitly after the try.
                SqlDataAdapter adap = new SqlDataAdapter(komut);
                adap.Fill(dt);
                // ASMX returns a DataTable as XML, and that serialization requires a table name;
                // veri is the name in the response.
                dt.TableName = "veri";
            }
            catch (Exception ex)
            {
            }

            // Runs after success and after a swallowed fill error alike, so the connection is
            // released before returning in both cases.
            baglanti.Close();
            return dt;
        }

        /// <summary>
        /// One batch in two parts. First, if no row meets the guard, a telefonlar row is added with
        /// a fixed first value and dogrulama. Then the eight-column select runs. Because the insert
        /// comes first in the same batch, the select can already match the new telefonlar row. Both
        /// log paths write durum 1.
        /// </summary>
        [WebMethod]
        public string al_ws_sorgu8(string alan1, string alan2, string alan3, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model8> list = new List<get_ws_sorgu_model8>();
            list.Clear();
            // The local sorgu hides the field, so this method leaves the shared field untouched.
            // The {dogrulama} and {vsk} replacements below run over the whole batch, including the
            // part returned by Fonksiyon.telefon_kontrollu.
            string sorgu = "IF not EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='appserver.example') \r\nBEGIN \r\ninsert into telefonlar values('remoteme','{dogrulama}')\r\nEND\r\n\r\n" + Fonksiyon.telefon_kontrollu(dogrulama, vsk, "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "' and " + alan3.Replace("11154125", " PERSONELLER "));
            sorgu = sorgu.Replace("{dogrulama}", tirnak(dogrulama));
            sorgu = sorgu.Replace("{vsk}", tirnak(vsk));
            try
            {
                // The batch runs as built; Fonksiyon.telefon_kontrollu was applied only to the
                // select part when sorgu was assembled.
                foreach (DataRow item in db.GetDataTable_privanix(sorgu).Rows)
                {
                    list.Add(new get_ws_sorgu_model8
                    {
                        veri1 = item[0].ToString(),
                        veri2 = item[1].ToString(),
                        veri3 = item[2].ToString(),
                        veri4 = item[3].ToString(),
                        veri5 = item[4].ToString(),
                        veri6 = item[5].ToString(),
                        veri7 = item[6].ToString(),
                        veri8 = item[7].ToString()
                    });
                }
                if (p_id == "") { p_id = "0"; }
                
                // The logged text is the whole batch, conditional insert included, under
                // query_tipi SELECT.
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_privanix(sorgu1);
            }
            catch (Exception ex)
            {
                if(p_id == "") { p_id = "0"; }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_privanix(sorgu1);
            }

            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Nineteen-column select in the layout of get_ws_sorgu8, logged to log_webservis. The log
        /// stores the select as it was before Fonksiyon.telefon_kontrollu, and both log paths write
        /// durum 1.
        /// </summary>
        [WebMethod]
        public string al_ws_sorgu19(string alan1, string alan2, string alan3, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model19> list = new List<get_ws_sorgu_model19>();
            list.Clear();
            // A result with fewer than 19 columns throws at the first out-of-range item[n], and
            // the method returns [] after logging.
            string sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + Dns.GetHostName() + "' and " + alan3.Replace("11154125", " PERSONELLER ");
            try
            {
                // Fonksiyon.telefon_kontrollu is applied only when executing, so the local sorgu
                // keeps the bare select for the log.
                foreach (DataRow item in db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    list.Add(new get_ws_sorgu_model19
                    {
                        veri1 = item[0].ToString(),
                        veri2 = item[1].ToString(),
                        veri3 = item[2].ToString(),
                        veri4 = item[3].ToString(),
                        veri5 = item[4].ToString(),
                        veri6 = item[5].ToString(),
                        veri7 = item[6].ToString(),
                        veri8 = item[7].ToString(),
                        veri9 = item[8].ToString(),
                        veri10 = item[9].ToString(),
                        veri11 = item[10].ToString(),
                        veri12 = item[11].ToString(),
                        veri13 = item[12].ToString(),
                        veri14 = item[13].ToString(),
                        veri15 = item[14].ToString(),
                        veri16 = item[15].ToString(),
                        veri17 = item[16].ToString(),
                        veri18 = item[17].ToString(),
                        veri19 = item[18].ToString(),
                    });
                }
                if (p_id == "") { p_id = "0"; }
                
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_privanix(sorgu1);
            }
            catch (Exception ex)
            {
                if (p_id == "") { p_id = "0"; }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_privanix(sorgu1);
            }

            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Runs alan1 UNION alan2 inside the guard and returns the first eight columns of each row.
        /// UNION drops rows that are identical across both parts. Both selects must have the same
        /// number of columns, and at least eight for the reads below to work.
        /// </summary>
        [WebMethod]
        public string get_ws_birlesmis_sorgu8(string alan1, string alan2, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model8> list = new List<get_ws_sorgu_model8>();
            list.Clear();
            try
            {
                // alan1 and alan2 are neither /ust-decoded nor quote-escaped. The {dogrulama} and
                // {vsk} replacements run after the concatenation, so such placeholders inside the
                // two selects are filled too. Example: a clause ph_bilgi='{dogrulama}' inside
                // alan1 receives the caller's dogrulama.
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar, android_aktif_versiyon, log_yet_cihaz WHERE ph_bilgi = '{dogrulama}' and android_aktif_versiyon.versiyon_kodu = '{vsk}' and device_name = 'appserver.example') \r\n\r\nBEGIN\r\n" + alan1 + " UNION " + alan2 + " END";
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);

                // A result narrower than eight columns throws at item[7] on the first row and
                // leads to the catch with an empty list.
                foreach (DataRow item in db.GetDataTable_privanix(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    list.Add(new get_ws_sorgu_model8
                    {
                        veri1 = item[0].ToString(),
                        veri2 = item[1].ToString(),
                        veri3 = item[2].ToString(),
                        veri4 = item[3].ToString(),
                        veri5 = item[4].ToString(),
                        veri6 = item[5].ToString(),
                        veri7 = item[6].ToString(),
                        veri8 = item[7].ToString()
                    });
                }
                if (p_id == "") { p_id = "0"; }

                // Logged as SELECT_BİRLEŞMİŞ with the guard text included; durum is 1 here and 0
                // in the catch.
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',1)";
                db.cmd_privanix(sorgu1);
            }
            catch (Exception ex)
            {
                if (p_id == "") { p_id = "0"; }
                string sorgu1 = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','" + Dns.GetHostName() + "',0)";
                db.cmd_privanix(sorgu1);
            }

            return JsonConvert.SerializeObject(list);
        }
    }
}
