/*
 * Runs an ASMX web service over one SQL Server database that issues license keys, binds them to
 * computers, opens sessions and then runs table reads and writes gated by a session key. A license
 * is created by lisans_yeni as an unbound bilgisayarlar row, bil_kayit binds it to a computer id,
 * and session_yeni returns a session GUID that the data methods check, extend by five hours and
 * then use to run a statement built from the caller's text through sp_executesql. All methods
 * share one connection and command pair: each sets CommandText and parameters, opens and closes
 * the connection itself, and then calls log_ekle, which reuses the same command. The variants
 * whose names end in 2 log through a second connection and command pair, because they log while
 * the main connection is still open. Results come back either as the first column of the first row
 * as a string, or as a DataTable named "veri" that holds a single SONUC = "HATA" row when an
 * exception occurs.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;
using System.Runtime.Serialization.Json;
using System.ComponentModel;
using System.Net.Http;
using System.ServiceModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Timers;
using System.Net.Mail;



namespace ws_otomat_uygulama
{
    /// <summary>
    /// Every web method works on the instance's connection and command fields, so a method must
    /// close baglanti before it calls log_ekle, which opens the same connection again.
    /// </summary>
    [System.Web.Services.WebService(Namespace = "http://tempuri.org/")]
    [System.Web.Services.WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class ws_birincil_brarator : System.Web.Services.WebService
    {
        /// <summary>
        /// Main connection used by every web method and by log_ekle. It is opened and closed
        /// explicitly around each statement, and opening it while it is already open throws an
        /// InvalidOperationException, so the order Open, execute, Close, log matters.
        /// </summary>
        SqlConnection baglanti = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_brarator"].ConnectionString);
        /// <summary>
        /// Shared command: each web method adds parameters to it with no Clear. log_ekle then
        /// overwrites CommandText with text that names none of those parameters, so the leftover
        /// parameters go unused there.
        /// </summary>
        SqlCommand komut = new SqlCommand();

        /// <summary>
        /// Second pair built from the same connection string and used only by log_ekle2. That
        /// method is called inside the try blocks while baglanti is still open, so it needs its own
        /// connection and command and leaves komut's text and parameters alone.
        /// </summary>
        SqlConnection baglanti1 = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_brarator"].ConnectionString);
        SqlCommand komut1 = new SqlCommand();

        /// <summary>
        /// Spliced into the license batches in place of the {ara_code} marker. lisans_yeni and
        /// lisans_listele pass their gate only when the caller's code equals this value.
        /// </summary>
        string ara_code = "123";

        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }

        /// <summary>
        /// Appends one row to log_webservis by building the statement text directly. Single quotes
        /// in ek_sorgu become "/ust", so "a='x'" is stored as "a=/ustx/ust". p_id is written
        /// without quotes, so it must be a numeric literal; every caller passes "3". The method
        /// depends on the caller having set komut.Connection to baglanti and closed it first, and
        /// because it replaces komut.CommandText it must be the caller's last use of komut.
        /// </summary>
        private void log_ekle(string ek_sorgu,  string query_tipi, string p_id)
        {
            komut.CommandText = "insert into log_webservis(query_icerik,query_tipi,p_id) values('" + ek_sorgu.Replace("'", "/ust") + "','" + query_tipi + "'," + p_id + ")";
            baglanti.Open();
            komut.ExecuteNonQuery();
            baglanti.Close();

        }
        /// <summary>
        /// Writes one row to log_win_webservis using named parameters, with every null argument
        /// stored as "" and single quotes in the query text turned into "/ust". Parameters are
        /// cleared first so repeated calls on the same komut1 don't pile them up. The finally block
        /// closes baglanti1 even when the insert fails, but the exception still reaches the caller.
        /// </summary>
        private void log_ekle2(string ek_sorgu, string query_kaynak, string query_tipi, string p_id, string session_key, string vsk, string tarih, string saat, string ip_adres, string host_name, string durum)
        {
            komut1.Connection = baglanti1;
            komut1.CommandText = "insert into log_win_webservis(query_icerik,query_kaynak,query_tipi,p_id,session_key,vsk,tarih,saat,ip_adres,host_name,durum) values(@query_icerik,@query_kaynak,@query_tipi,@p_id,@session_key,@vsk,@tarih,@saat,@ip_adres,@host_name,@durum)";
            komut1.Parameters.Clear();
            komut1.Parameters.AddWithValue("@query_icerik", ek_sorgu.Replace("'", "/ust"));
            komut1.Parameters.AddWithValue("@query_kaynak", query_kaynak ?? "");
            komut1.Parameters.AddWithValue("@query_tipi", query_tipi ?? "");
            komut1.Parameters.AddWithValue("@p_id", p_id ?? "");
            komut1.Parameters.AddWithValue("@session_key", session_key ?? "");
            komut1.Parameters.AddWithValue("@vsk", vsk ?? "");
            komut1.Parameters.AddWithValue("@tarih", tarih ?? "");
            komut1.Parameters.AddWithValue("@saat", saat ?? "");
            komut1.Parameters.AddWithValue("@ip_adres", ip_adres ?? "");
            komut1.Parameters.AddWithValue("@host_name", host_name ?? "");
            komut1.Parameters.AddWithValue("@durum", durum ?? "");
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

        private string ic_sorgu_ekle(string ic_sorgu)
        {
            komut.Parameters.AddWithValue("@ic_sorgu", ic_sorgu);
            return komut.CommandText.Replace("exec sp_executesql @ic_sorgu", ic_sorgu);
        }


        /// <summary>
        /// Issues a new license key as a GUID string. It returns "HATA" when the gate fails or when
        /// no row is read; there is no try block here, so database errors reach the caller.
        /// </summary>
        [WebMethod]
        public string lisans_yeni(string k_adi, string pass, string bil_id, string code)
        {

            // Stays "HATA" if the reader returns no row.
            string sonuc = "HATA";
            komut.Connection = baglanti;
            // The batch copies the parameters into locals. The gate needs a personeller row
            // matching name, password and y_id=1, a bilgisayarlar row for the calling computer
            // with durum=1, and @code equal to the spliced value. On success it inserts an unbound
            // license row owned by the caller (lisans_key = new GUID, durum=0, no bil_unq_id), and
            // its OUTPUT clause returns the GUID as the single result row.
            komut.CommandText = "declare @k_adi nvarchar(50)\r\n" +
            "declare @pass nvarchar(50)\r\n" +
            "declare @bil_unq_id nvarchar(50)\r\n" +
            "declare @code nvarchar(50)\r\n" +
            "set @k_adi=@k_adi_deger\r\n" +
            "set @pass=@pass_deger\r\n" +
            "set @bil_unq_id=@bil_unq_id_deger\r\n" +
            "set @code=@code_deger\r\n" +
            "IF EXISTS(select 1 from personeller,bilgisayarlar where '{ara_code}'=@code and bil_unq_id=@bil_unq_id and k_adi=@k_adi and pass=@pass and y_id=1 and durum=1)\r\n" +
            "BEGIN\r\n" +
            "declare @newid uniqueidentifier\r\n"+
            "set @newid=NEWID()\r\n"+
            "insert into bilgisayarlar(yet_p_id,kay_tarih,kay_saat,lisans_key,durum) OUTPUT @newid values((select p_id from personeller where k_adi=@k_adi and pass=@pass),FORMAT(GetDate(), 'dd.MM.yyyy'),FORMAT(GetDate(), 'HH:mm:ss'),@newid,0)\r\n" +
            "END\r\n" +
            "ELSE\r\n" +
            "BEGIN\r\n" +
                "SELECT 'HATA'\r\n" +
            "END\r\n";
            komut.Parameters.AddWithValue("@k_adi_deger", k_adi ?? "");
            komut.Parameters.AddWithValue("@pass_deger", pass ?? "");
            komut.Parameters.AddWithValue("@bil_unq_id_deger", bil_id ?? "");
            // The marker has to be replaced before execution because it sits inside a quoted SQL
            // literal, where a parameter would not be substituted.
            komut.CommandText = komut.CommandText.Replace("{ara_code}", ara_code);
            komut.Parameters.AddWithValue("@code_deger", code ?? "");

            baglanti.Open();
            // Only the first column of the first row is read: the new GUID, or the literal 'HATA'
            // from the ELSE branch.
            SqlDataReader dr = komut.ExecuteReader();
            if (dr.Read())
            {
                sonuc = dr[0].ToString();
            }
            // Closed before logging because log_ekle opens baglanti itself.
            baglanti.Close();

            // Logs the batch text with parameter names, not their values.
            log_ekle(komut.CommandText.ToString(), "WİN LİSANS YENİ", "3");
            return sonuc;
        }

        /// <summary>
        /// Lists every unbound license row (durum=0), not only the caller's, under the same gate as
        /// lisans_yeni.
        /// </summary>
        [WebMethod]
        public DataTable lisans_listele(string k_adi, string pass, string bil_id, string code)
        {
           
            komut.Connection = baglanti;
            // When the gate fails no SELECT runs, so Fill gets no result set and the returned
            // table has no columns and no rows. Callers tell failure apart by an empty schema
            // rather than by a HATA row.
            komut.CommandText = "declare @k_adi nvarchar(50)\r\n" +
            "declare @pass nvarchar(50)\r\n" +
            "declare @bil_unq_id nvarchar(50)\r\n" +
            "declare @code nvarchar(50)\r\n" +
            "declare @ara_code nvarchar(50)\r\n" +
            "set @k_adi=@k_adi_deger\r\n" +
            "set @pass=@pass_deger\r\n" +
            "set @bil_unq_id=@bil_unq_id_deger\r\n" +
            "set @code=@code_deger\r\n" +
            "set @ara_code='{ara_code}'\r\n" +
            "IF EXISTS(select 1 from personeller,bilgisayarlar where @code=@ara_code and bil_unq_id=@bil_unq_id and k_adi=@k_adi and pass=@pass and y_id=1 and durum=1)\r\n" +
            "BEGIN\r\n" +
            "select (select adi+' '+soyadi from personeller where p_id=yet_p_id) as 'YETKİLİ',kay_tarih+' '+kay_saat as 'LİSANS KAYIT',lisans_key as 'LİSANS' from bilgisayarlar where durum=0\r\n" +

            "END";
            komut.Parameters.AddWithValue("@k_adi_deger", k_adi ?? "");
            komut.Parameters.AddWithValue("@pass_deger", pass ?? "");
            komut.Parameters.AddWithValue("@bil_unq_id_deger", bil_id ?? "");
            komut.CommandText = komut.CommandText.Replace("{ara_code}", ara_code);
            komut.Parameters.AddWithValue("@code_deger", code ?? "");
            baglanti.Open();
            SqlDataAdapter da = new SqlDataAdapter(komut);
            DataTable dt = new DataTable();
            da.Fill(dt);
            baglanti.Close();
            // A DataTable returned from an ASMX method needs a TableName to serialize.
            dt.TableName = "veri";
            log_ekle(komut.CommandText.ToString(), "WİN LİSANS LİSTELE", "3");
            return dt;
        }
        /// <summary>
        /// Binds an unbound license to the calling computer. It returns "OK", "BU BILGISAYAR
        /// KAYDEDILMIS" when the computer already has an active row, or "HATA".
        /// </summary>
        [WebMethod]
        public string bil_kayit(string k_adi, string pass, string lisans_key, string bil_id)
        {
            string sonuc = "HATA";
            komut.Connection = baglanti;
            // The outer check needs the license key to match a durum=0 row together with the
            // caller's name and password. The inner check refuses a computer that already has a
            // durum=1 row. Otherwise the license row gets bil_unq_id, kul_p_id = caller's p_id and
            // durum=1, and OUTPUT 'OK' returns one row per updated row. If the update touches no
            // row, nothing is output and the method stays "HATA".
            komut.CommandText = "declare @k_adi nvarchar(50)\r\n" +
            "declare @pass nvarchar(50)\r\n" +
            "declare @bil_unq_id nvarchar(50)\r\n" +

            "declare @code nvarchar(50)\r\n" +
            "declare @lisans_key nvarchar(50)\r\n" +
            "set @k_adi=@k_adi_deger\r\n" +
            "set @pass=@pass_deger\r\n" +
            "set @bil_unq_id=@bil_unq_id_deger\r\n" +
            "set @lisans_key=@lisans_key_deger\r\n" +
            "IF EXISTS(select 1 from personeller,bilgisayarlar where convert(nvarchar(150),lisans_key)=@lisans_key and k_adi=@k_adi and pass=@pass and durum=0)\r\n" +
            "BEGIN\r\n\r\n" +

            "IF EXISTS(select 1 from bilgisayarlar where bil_unq_id=@bil_unq_id and durum=1)\r\n" +
            "BEGIN\r\n" +
                "SELECT 'BU BILGISAYAR KAYDEDILMIS'\r\n" +
            "END\r\n" +
            "ELSE\r\n" +
            "BEGIN\r\n" +
                "update bilgisayarlar set bil_unq_id=@bil_unq_id,kul_p_id=(select p_id from personeller where k_adi=@k_adi and pass=@pass),durum=1 OUTPUT 'OK' where lisans_key=@lisans_key\r\n" +
            "END\r\n\r\n" +

            "END\r\n" +
            "ELSE\r\n" +
            "BEGIN\r\n" +
                "SELECT 'HATA'\r\n" +
            "END\r\n";
            komut.Parameters.AddWithValue("@k_adi_deger", k_adi ?? "");
            komut.Parameters.AddWithValue("@pass_deger", pass ?? "");
            komut.Parameters.AddWithValue("@lisans_key_deger", lisans_key ?? "");
            komut.Parameters.AddWithValue("@bil_unq_id_deger", bil_id ?? "");
            baglanti.Open();
            // Execution errors, such as a failed type conversion in the batch, turn into "HATA";
            // Open sits outside the try, so a connection failure still throws.
            try
            {
                SqlDataReader dr = komut.ExecuteReader();
                if (dr.Read())
                {
                    sonuc = dr[0].ToString();
                }
            }
            catch (Exception)
            {
                sonuc = "HATA";
            }
            baglanti.Close();
            log_ekle(komut.CommandText.ToString(), "WİN BİLG KAYIT", "3");
            return sonuc;

        }

        /// <summary>
        /// Opens a session for a user on a computer and returns the session GUID or "HATA". Any
        /// user whose name and password match can call it; no y_id is checked.
        /// </summary>
        [WebMethod]
        public string session_yeni(string k_adi, string pass, string bil_id)
        {
            string sonuc = "HATA";
            komut.Connection = baglanti;
            // Both branches first end every earlier session of this computer (durum=1), so each
            // computer has at most one open session made here. An unregistered computer is added
            // to bilgisayarlar with durum=1 before the session row. The session ends five hours
            // after creation, with date and time stored as separate strings; for example, a start
            // at 31.12 22:00 gives an end of 01.01 03:00 because DATEADD carries over the day and
            // year.
            komut.CommandText = "declare @k_adi nvarchar(50)\r\n" +
            "declare @pass nvarchar(50)\r\n" +
            "declare @bil_unq_id nvarchar(50)\r\n" +
            "declare @newid uniqueidentifier\r\n" +
            "set @newid=NEWID()\r\n" +
            "set @k_adi=@k_adi_deger\r\n" +
            "set @pass=@pass_deger\r\n" +
            "set @bil_unq_id=@bil_unq_id_deger\r\n" +
            "IF EXISTS(select 1 from personeller where k_adi=@k_adi and pass=@pass)\r\n" +
            "BEGIN\r\n" +
                    "IF EXISTS(select 1 from bilgisayarlar where bil_unq_id=@bil_unq_id and durum=1)\r\n" +
                    "BEGIN\r\n" +
                        "update log_session set durum=1 where bil_unq_id=@bil_unq_id\r\n" +
                        "insert into log_session(session_key,p_id,bil_unq_id,ses_bas_tarih,ses_bas_saat,ses_bit_tarih,ses_bit_saat,durum) OUTPUT @newid values(@newid,(select p_id from personeller where k_adi=@k_adi and pass=@pass),@bil_unq_id,FORMAT(GetDate(), 'dd.MM.yyyy'),FORMAT(GetDate(), 'HH:mm:ss'),FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss'),0)\r\n" +
                    "END\r\n" +
                    "ELSE\r\n" +
                    "BEGIN\r\n" +
                        "update log_session set durum=1 where bil_unq_id=@bil_unq_id\r\n" +
                        "insert into bilgisayarlar(yet_p_id,kay_tarih,kay_saat,bil_unq_id,durum) values((select p_id from personeller where k_adi=@k_adi and pass=@pass),FORMAT(GetDate(), 'dd.MM.yyyy'),FORMAT(GetDate(), 'HH:mm:ss'),@bil_unq_id,1)\r\n" +
                        "insert into log_session(session_key,p_id,bil_unq_id,ses_bas_tarih,ses_bas_saat,ses_bit_tarih,ses_bit_saat,durum) OUTPUT @newid values(@newid,(select p_id from personeller where k_adi=@k_adi and pass=@pass),@bil_unq_id,FORMAT(GetDate(), 'dd.MM.yyyy'),FORMAT(GetDate(), 'HH:mm:ss'),FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss'),0)\r\n" +
                    "END\r\n" +

            "END\r\n" +
            "ELSE\r\n" +
            "BEGIN\r\n" +
                "SELECT 'HATA'\r\n" +
            "END";

            komut.Parameters.AddWithValue("@k_adi_deger", k_adi ?? "");
            komut.Parameters.AddWithValue("@pass_deger", pass ?? "");
            komut.Parameters.AddWithValue("@bil_unq_id_deger", bil_id ?? "");

            // The connection opens before the try, so only execution errors map to "HATA".
            baglanti.Open();
            try
            {
                SqlDataReader dr = komut.ExecuteReader();
                if (dr.Read())
                {
                    sonuc = dr[0].ToString();
                }
            }
            catch (Exception)
            {
                sonuc = "HATA";
            }
            baglanti.Close();
            log_ekle(komut.CommandText.ToString(), "WİN YENİ SESSİON", "3");
            return sonuc;
        }

        /// <summary>
        /// Runs a SELECT built from caller text under a valid session and returns its rows, a
        /// single INVALID_SESSION row, or a single HATA row.
        /// </summary>
        [WebMethod]
        public DataTable get_ws_sorgu(string alan1, string alan2, string alan3, string session_key)
        {
            komut.Connection = baglanti;
            // The session gate, repeated word for word in every data method: the key must have
            // durum=0 and its end date and time, joined and converted to datetime, must not be
            // before the current time. A valid call moves the end to now plus five hours before
            // running @ic_sorgu, so a session created at 10:00 and used at 14:30 now ends at
            // 19:30. An invalid or expired key marks the session ended and returns SONUC =
            // 'INVALID_SESSION'.
            komut.CommandText = "declare @session_key nvarchar(50)\r\n" +
            "set @session_key=@session_key_deger\r\n" +
            "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\n" +
                "BEGIN\r\n" +
                        "update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\n" +
                        "exec sp_executesql @ic_sorgu\r\n" +
                "END\r\n" +
            "ELSE\r\n" +
                "BEGIN\r\n" +
                    "update log_session set durum=1 where session_key=@session_key\r\n" +
                    "select 'INVALID_SESSION' AS 'SONUC'\r\n" +
                "END";

            // With alan1 "ad", alan2 "personeller" and alan3 "p_id=5", the statement is "select ad
            // from personeller where p_id=5". The WHERE is always appended, so an empty alan3
            // fails on execution and ends in the HATA table.
            string sorgu_metni = ic_sorgu_ekle("select " + alan1 + " from " + alan2 + " where " + alan3);
            komut.Parameters.AddWithValue("@session_key_deger", session_key ?? "");


            DataTable dt = new DataTable();
            baglanti.Open();



            try
            {
                // Fill keeps an already open connection open and loads only the first result set.
                // The gate's UPDATE returns none, so dt receives the inner statement's rows or the
                // INVALID_SESSION row.
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";

            }
            catch (Exception)
            {
                // Any failure replaces the result with a single SONUC column holding "HATA", the
                // third of the three shapes a caller can receive.
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] { "HATA" });
                dt.TableName = "veri";
            }
            baglanti.Close();

            // Logs the composed statement, not the gate batch.
            log_ekle(sorgu_metni, "WİN SORGU", "3");
            return dt;
        }



        /// <summary>
        /// Behaves like get_ws_sorgu, but logs through log_ekle2 with the caller's p_id, kaynak and
        /// vsk, the current date and time, the client address and the server host name. durum is
        /// "1" on success and "0" on failure.
        /// </summary>
        [WebMethod]
        public DataTable get_ws_sorgu2(string alan1, string alan2, string alan3, string session_key, string p_id, string kaynak, string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\n" +
            "set @session_key=@session_key_deger\r\n" +
            "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\n" +
                "BEGIN\r\n" +
                        "update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\n" +
                        "exec sp_executesql @ic_sorgu\r\n" +
                "END\r\n" +
            "ELSE\r\n" +
                "BEGIN\r\n" +
                    "update log_session set durum=1 where session_key=@session_key\r\n" +
                    "select 'INVALID_SESSION' AS 'SONUC'\r\n" +
                "END";

            string sorgu_metni = ic_sorgu_ekle("select " + alan1 + " from " + alan2 + " where " + alan3);
            komut.Parameters.AddWithValue("@session_key_deger", session_key ?? "");


            DataTable dt = new DataTable();
            baglanti.Open();



            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                // The success log runs inside the try, so if it throws, the catch runs and a
                // second log row with "0" is written.
                log_ekle2(sorgu_metni, kaynak, "SORGU", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] { "HATA" });
                dt.TableName = "veri";
                log_ekle2(sorgu_metni, kaynak, "SORGU", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();


            return dt;
        }

        /// <summary>
        /// Inserts one row set built from caller text under a valid session. The result has one
        /// 'OK' row per inserted row, or the INVALID_SESSION or HATA row.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_insert(string alan1, string alan2, string session_key)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\n" +
            "set @session_key=@session_key_deger\r\n" +
            "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\n" +
                "BEGIN\r\n" +
                        "update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\n" +
                        "exec sp_executesql @ic_sorgu\r\n" +
                "END\r\n" +
            "ELSE\r\n" +
                "BEGIN\r\n" +
                    "update log_session set durum=1 where session_key=@session_key\r\n" +
                    "select 'INVALID_SESSION' AS 'SONUC'\r\n" +
                "END";

            // With alan1 "t(a,b)" and alan2 "1,'x'", the statement is "INSERT INTO t(a,b) OUTPUT
            // 'OK' VALUES (1,'x') "; alan2 ends up inside VALUES, so several rows cannot be given
            // this way.
            string sorgu_metni = ic_sorgu_ekle("INSERT INTO " + alan1 + " OUTPUT 'OK' VALUES (" + alan2 + ") ");

            komut.Parameters.AddWithValue("@session_key_deger", session_key ?? "");

            DataTable dt = new DataTable();
            baglanti.Open();



            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";

            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] { "HATA" });
                dt.TableName = "veri";
            }
            baglanti.Close();

            log_ekle(sorgu_metni, "WİN İNSERT", "3");
            return dt;
        }

        /// <summary>
        /// Insert variant with log_ekle2 logging: success is logged with "1" inside the try and
        /// failure with "0" in the catch, both before baglanti closes.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_insert2(string alan1, string alan2, string session_key, string p_id, string kaynak, string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\n" +
            "set @session_key=@session_key_deger\r\n" +
            "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\n" +
                "BEGIN\r\n" +
                        "update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\n" +
                        "exec sp_executesql @ic_sorgu\r\n" +
                "END\r\n" +
            "ELSE\r\n" +
                "BEGIN\r\n" +
                    "update log_session set durum=1 where session_key=@session_key\r\n" +
                    "select 'INVALID_SESSION' AS 'SONUC'\r\n" +
                "END";

            string sorgu_metni = ic_sorgu_ekle("INSERT INTO " + alan1 + " OUTPUT 'OK' VALUES (" + alan2 + ") ");

            komut.Parameters.AddWithValue("@session_key_deger", session_key ?? "");

            DataTable dt = new DataTable();
            baglanti.Open();



            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                log_ekle2(sorgu_metni, kaynak, "İNSERT", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] { "HATA" });
                dt.TableName = "veri";
                log_ekle2(sorgu_metni, kaynak, "İNSERT", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();


            return dt;
        }

        /// <summary>
        /// Deletes rows chosen by a caller-built condition under a valid session and returns one
        /// 'OK' row per deleted row.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_delete(string alan1, string alan2, string session_key)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\n" +
            "set @session_key=@session_key_deger\r\n" +
            "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\n" +
                "BEGIN\r\n" +
                        "update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\n" +
                        "exec sp_executesql @ic_sorgu\r\n" +
                "END\r\n" +
            "ELSE\r\n" +
                "BEGIN\r\n" +
                    "update log_session set durum=1 where session_key=@session_key\r\n" +
                    "select 'INVALID_SESSION' AS 'SONUC'\r\n" +
                "END";

            // With alan1 "t" and alan2 "id=3", the statement is "DELETE FROM t OUTPUT 'OK' WHERE
            // id=3 ". The WHERE is always present, so alan2 must be a complete condition; deleting
            // nothing gives zero 'OK' rows rather than HATA.
            string sorgu_metni = ic_sorgu_ekle("DELETE FROM " + alan1 + " OUTPUT 'OK' WHERE " + alan2 + " ");


            komut.Parameters.AddWithValue("@session_key_deger", session_key ?? "");

        
            DataTable dt = new DataTable();
            baglanti.Open();



            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";

            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] { "HATA" });
                dt.TableName = "veri";
            }
            baglanti.Close();

            log_ekle(sorgu_metni, "WİN DELETE", "3");
            return dt;
        }
        /// <summary>
        /// Delete variant that logs through log_ekle2 with query type "DELETE" and the same success
        /// and failure status values.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_delete2(string alan1, string alan2, string session_key, string p_id, string kaynak, string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\n" +
            "set @session_key=@session_key_deger\r\n" +
            "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\n" +
                "BEGIN\r\n" +
                        "update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\n" +
                        "exec sp_executesql @ic_sorgu\r\n" +
                "END\r\n" +
            "ELSE\r\n" +
                "BEGIN\r\n" +
                    "update log_session set durum=1 where session_key=@session_key\r\n" +
                    "select 'INVALID_SESSION' AS 'SONUC'\r\n" +
                "END";

            string sorgu_metni = ic_sorgu_ekle("DELETE FROM " + alan1 + " OUTPUT 'OK' WHERE " + alan2 + " ");


            komut.Parameters.AddWithValue("@session_key_deger", session_key ?? "");
            
            DataTable dt = new DataTable();
            baglanti.Open();



            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                log_ekle2(sorgu_metni, kaynak, "DELETE", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] { "HATA" });
                dt.TableName = "veri";
                log_ekle2(sorgu_metni, kaynak, "DELETE", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();
            return dt;
        }
        /// <summary>
        /// Multi-row insert: alan2 is the whole row source that follows the OUTPUT clause rather
        /// than the inside of a VALUES list.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_insert_paket(string alan1, string alan2, string session_key)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\n" +
            "set @session_key=@session_key_deger\r\n" +
            "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\n" +
                "BEGIN\r\n" +
                        "update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\n" +
                        "exec sp_executesql @ic_sorgu\r\n" +
                "END\r\n" +
            "ELSE\r\n" +
                "BEGIN\r\n" +
                    "update log_session set durum=1 where session_key=@session_key\r\n" +
                    "select 'INVALID_SESSION' AS 'SONUC'\r\n" +
                "END";

            // With alan1 "t(a)" and alan2 "VALUES (1),(2)", the statement is "INSERT INTO t(a)
            // OUTPUT 'OK' VALUES (1),(2) ", which returns two 'OK' rows; a SELECT as alan2 works
            // the same way.
            string sorgu_metni = ic_sorgu_ekle("INSERT INTO " + alan1 + " OUTPUT 'OK' " + alan2 + " ");

            komut.Parameters.AddWithValue("@session_key_deger", session_key ?? "");

            DataTable dt = new DataTable();
            baglanti.Open();



            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";

            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] { "HATA" });
                dt.TableName = "veri";
            }
            baglanti.Close();

            log_ekle(sorgu_metni, "WİN İNSERT PAKET", "3");
            return dt;
        }

        /// <summary>
        /// Multi-row insert that logs through log_ekle2 under the type "İNSERT PAKET".
        /// </summary>
        [WebMethod]
        public DataTable set_ws_insert_paket2(string alan1, string alan2, string session_key, string p_id, string kaynak, string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\n" +
            "set @session_key=@session_key_deger\r\n" +
            "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\n" +
                "BEGIN\r\n" +
                        "update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\n" +
                        "exec sp_executesql @ic_sorgu\r\n" +
                "END\r\n" +
            "ELSE\r\n" +
                "BEGIN\r\n" +
                    "update log_session set durum=1 where session_key=@session_key\r\n" +
                    "select 'INVALID_SESSION' AS 'SONUC'\r\n" +
                "END";

            string sorgu_metni = ic_sorgu_ekle("INSERT INTO " + alan1 + " OUTPUT 'OK' " + alan2 + " ");

            komut.Parameters.AddWithValue("@session_key_deger", session_key ?? "");

            DataTable dt = new DataTable();
            baglanti.Open();



            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                log_ekle2(sorgu_metni, kaynak, "İNSERT PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] { "HATA" });
                dt.TableName = "veri";
                log_ekle2(sorgu_metni, kaynak, "İNSERT PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();


            return dt;
        }


        /// <summary>
        /// Updates rows under a valid session using a caller-built SET list and condition, and
        /// returns one 'OK' row per updated row.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_update(string alan1, string alan2, string alan3, string session_key)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\n" +
            "set @session_key=@session_key_deger\r\n" +
            "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\n" +
                "BEGIN\r\n" +
                        "update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\n" +
                        "exec sp_executesql @ic_sorgu\r\n" +
                "END\r\n" +
            "ELSE\r\n" +
                "BEGIN\r\n" +
                    "update log_session set durum=1 where session_key=@session_key\r\n" +
                    "select 'INVALID_SESSION' AS 'SONUC'\r\n" +
                "END";

            // With alan1 "t", alan2 "a=1" and alan3 "id=3", the statement is "update t set a=1
            // OUTPUT 'OK' where id=3 ". alan2 must come before OUTPUT because of where it is
            // placed in the text.
            string sorgu_metni = ic_sorgu_ekle("update " + alan1 + " set " + alan2 + " OUTPUT 'OK' where " + alan3 + " ");


            komut.Parameters.AddWithValue("@session_key_deger", session_key ?? "");

            
            DataTable dt = new DataTable();
            baglanti.Open();



            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";

            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] { "HATA" });
                dt.TableName = "veri";
            }
            baglanti.Close();

            log_ekle(sorgu_metni, "WİN UPDATE", "3");
            return dt;
        }

        /// <summary>
        /// Update variant that logs through log_ekle2 under the type "UPDATE".
        /// </summary>
        [WebMethod]
        public DataTable set_ws_update2(string alan1, string alan2, string alan3, string session_key, string p_id, string kaynak, string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\n" +
            "set @session_key=@session_key_deger\r\n" +
            "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\n" +
                "BEGIN\r\n" +
                        "update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\n" +
                        "exec sp_executesql @ic_sorgu\r\n" +
                "END\r\n" +
            "ELSE\r\n" +
                "BEGIN\r\n" +
                    "update log_session set durum=1 where session_key=@session_key\r\n" +
                    "select 'INVALID_SESSION' AS 'SONUC'\r\n" +
                "END";

            string sorgu_metni = ic_sorgu_ekle("update " + alan1 + " set " + alan2 + " OUTPUT 'OK' where " + alan3 + " ");


            komut.Parameters.AddWithValue("@session_key_deger", session_key ?? "");

            
            DataTable dt = new DataTable();
            baglanti.Open();



            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                log_ekle2(sorgu_metni, kaynak, "UPDATE", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] { "HATA" });
                dt.TableName = "veri";
                log_ekle2(sorgu_metni, kaynak, "UPDATE", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();


            return dt;
        }
        /// <summary>
        /// Sets one column to different values per row in a single UPDATE by wrapping alan3 in a
        /// CASE whose ELSE keeps the current value.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_update_paket(string alan1, string alan2, string alan3, string alan4, string session_key)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\n" +
            "set @session_key=@session_key_deger\r\n" +
            "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\n" +
                "BEGIN\r\n" +
                        "update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\n" +
                        "exec sp_executesql @ic_sorgu\r\n" +
                "END\r\n" +
            "ELSE\r\n" +
                "BEGIN\r\n" +
                    "update log_session set durum=1 where session_key=@session_key\r\n" +
                    "select 'INVALID_SESSION' AS 'SONUC'\r\n" +
                "END";

            // With alan1 "t", alan2 "a", alan3 "when id=1 then 5 when id=2 then 7" and alan4 "id
            // in (1,2)", the statement is "update t set a= case when id=1 then 5 when id=2 then 7
            // ELSE a end OUTPUT 'OK' where id in (1,2) ". Rows that no WHEN matches keep their
            // current value.
            string sorgu_metni = ic_sorgu_ekle("update " + alan1 + " set " + alan2 + "= case " + alan3 + " ELSE " + alan2 + " end OUTPUT 'OK' where " + alan4 + " ");

            komut.Parameters.AddWithValue("@session_key_deger", session_key ?? "");

           
            DataTable dt = new DataTable();
            baglanti.Open();



            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";

            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] { "HATA" });
                dt.TableName = "veri";
            }
            baglanti.Close();

            log_ekle(sorgu_metni, "WİN UPDATE PAKET", "3");
            return dt;
        }
        /// <summary>
        /// CASE-based update that logs through log_ekle2 under the type "UPDATE PAKET".
        /// </summary>
        [WebMethod]
        public DataTable set_ws_update_paket2(string alan1, string alan2, string alan3, string alan4, string session_key, string p_id, string kaynak, string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\n" +
            "set @session_key=@session_key_deger\r\n" +
            "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\n" +
                "BEGIN\r\n" +
                        "update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\n" +
                        "exec sp_executesql @ic_sorgu\r\n" +
                "END\r\n" +
            "ELSE\r\n" +
                "BEGIN\r\n" +
                    "update log_session set durum=1 where session_key=@session_key\r\n" +
                    "select 'INVALID_SESSION' AS 'SONUC'\r\n" +
                "END";

            // Built the same way as set_ws_update_paket: alan2 names the target column, alan3
            // supplies the WHEN branches and alan4 the row condition.
            string sorgu_metni = ic_sorgu_ekle("update " + alan1 + " set " + alan2 + "= case " + alan3 + " ELSE " + alan2 + " end OUTPUT 'OK' where " + alan4 + " ");

            komut.Parameters.AddWithValue("@session_key_deger", session_key ?? "");

            
            DataTable dt = new DataTable();
            baglanti.Open();



            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                log_ekle2(sorgu_metni, kaynak, "UPDATE PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] { "HATA" });
                dt.TableName = "veri";
                log_ekle2(sorgu_metni, kaynak, "UPDATE PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();


            return dt;
        }
    }
}
