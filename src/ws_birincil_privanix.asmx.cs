/*
 * Exposes a SOAP web service over a SQL Server database through which callers obtain license keys,
 * bind machines, open time-limited sessions and then run select, insert, update and delete
 * statements assembled from caller-supplied text. Each database method builds one T-SQL batch in
 * the shared komut command, opens baglanti, reads the first result, and closes and disposes the
 * connection before returning a string or a DataTable named veri. Licenses created by lisans_yeni
 * with durum=0 are claimed by bil_kayit, and the GUID returned by session_yeni is the key the data
 * methods check against log_session. Every data method except conf_sorgu first validates that key,
 * pushes the session end five hours forward and only then runs its statement through EXEC. Methods
 * whose names end in 2 also write an audit row through log_ekle2, which uses its own command and
 * connection.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Services;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// Every database method below works through the same instance fields, so each one sets
    /// komut.Connection and overwrites komut.CommandText before executing.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class ws_birincil_privanix : System.Web.Services.WebService
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside the N'...' literal handed to EXEC.
        /// For example, tirnak("a='x'") gives a=''x'', which the dynamic batch reads back as a='x'.
        /// A null stays null, and String.Replace with a null replacement removes the placeholder
        /// altogether.
        /// </summary>
        private string tirnak(string deger)
        {
            return deger == null ? null : deger.Replace("'", "''");
        }

        /// <summary>
        /// Main connection for every web method; each method opens it, runs komut on it, then
        /// closes and disposes it.
        /// </summary>
        SqlConnection baglanti = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_privanix"].ConnectionString);
        /// <summary>
        /// Shared command for the web methods; a CommandTimeout set by one method stays on this
        /// object for later use.
        /// </summary>
        SqlCommand komut = new SqlCommand();
        /// <summary>
        /// Second connection and command, used only by log_ekle2, so the audit insert can run while
        /// baglanti is still open and komut still holds the caller's batch and parameters.
        /// </summary>
        SqlConnection baglanti1 = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_privanix"].ConnectionString);
        SqlCommand komut1 = new SqlCommand();
        /// <summary>
        /// Pasted as text over the {ara_code} placeholder in lisans_yeni and lisans_listele; those
        /// batches go ahead only when the caller's code parameter equals it.
        /// </summary>
        string ara_code = "123";
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }
        /// <summary>
        /// AddWithValue infers the parameter type from the string. A null value is sent as an empty
        /// string rather than DBNull, so the SQL compares against '' and never against NULL.
        /// </summary>
        private static void parametre_ekle(SqlCommand k, string ad, string deger)
        {
            k.Parameters.AddWithValue(ad, (object)deger ?? "");
        }
        /// <summary>
        /// Writes one row to log_webservis through komut and baglanti. It does not set
        /// komut.Connection, so komut must already point at baglanti. It also replaces
        /// komut.CommandText, so it can only run after the caller's own batch has been executed.
        /// </summary>
        private void log_ekle(String ek_sorgu, String query_tipi, String p_id)
        {
            komut.CommandText = "insert into log_webservis(query_icerik,query_tipi,p_id) values(@query_icerik,@query_tipi,@p_id)";
            // Single quotes in the stored text are saved as /ust. ek_sorgu must not be null,
            // because Replace is called on it directly.
            parametre_ekle(komut, "@query_icerik", ek_sorgu.Replace("'", "/ust"));
            parametre_ekle(komut, "@query_tipi", query_tipi);
            parametre_ekle(komut, "@p_id", p_id);
            baglanti.Open();
            komut.ExecuteNonQuery();
            baglanti.Close();
            baglanti.Dispose();
        }
        /// <summary>
        /// Inserts one audit row into log_win_webservis through komut1 and baglanti1, leaving the
        /// caller's komut, its parameters and its already filled result untouched. Callers pass the
        /// final CommandText, the client address, the server host name, the local date and time
        /// strings, and durum "1" for success or "0" for failure.
        /// </summary>
        private void log_ekle2(String ek_sorgu, String query_kaynak, String query_tipi, String p_id, String session_key, String vsk, String tarih, String saat, String ip_adres, String host_name, String durum)
        {
            komut1.Connection = baglanti1;
            komut1.CommandText = "insert into log_win_webservis(query_icerik,query_kaynak,query_tipi,p_id,session_key,vsk,tarih,saat,ip_adres,host_name,durum) values(@query_icerik,@query_kaynak,@query_tipi,@p_id,@session_key,@vsk,@tarih,@saat,@ip_adres,@host_name,@durum)";
            // As in log_ekle, quotes become /ust, and a null ek_sorgu throws here before any
            // connection opens.
            parametre_ekle(komut1, "@query_icerik", ek_sorgu.Replace("'", "/ust"));
            parametre_ekle(komut1, "@query_kaynak", query_kaynak);
            parametre_ekle(komut1, "@query_tipi", query_tipi);
            parametre_ekle(komut1, "@p_id", p_id);
            parametre_ekle(komut1, "@session_key", session_key);
            parametre_ekle(komut1, "@vsk", vsk);
            parametre_ekle(komut1, "@tarih", tarih);
            parametre_ekle(komut1, "@saat", saat);
            parametre_ekle(komut1, "@ip_adres", ip_adres);
            parametre_ekle(komut1, "@host_name", host_name);
            parametre_ekle(komut1, "@durum", durum);
            // The finally block closes baglanti1 even when the insert fails, but the exception
            // still travels up to the calling web method.
            try
            {
                baglanti1.Open();
                komut1.ExecuteNonQuery();
            }
            finally
            {
                baglanti1.Close();
            }
            baglanti.Dispose();
        }


        /// <summary>
        /// Issues a new license key. The batch requires code to equal ara_code and the credentials
        /// to match a personeller row with y_id=1, joined with a bilgisayarlar row for this
        /// bil_unq_id with durum=1. It then inserts a bilgisayarlar row with the caller as
        /// yet_p_id, today's date and time as text, a fresh GUID as lisans_key and durum=0, and
        /// returns that GUID through OUTPUT. If the check fails, it returns 'HATA'.
        /// </summary>
        [WebMethod]
        public string lisans_yeni(string k_adi, string pass, string bil_id,string code)
        {
            // Allows 60 seconds instead of the SqlCommand default of 30.
            komut.CommandTimeout = 60;
            String donen = "HATA";
            komut.Connection = baglanti;
            komut.CommandText = @"IF EXISTS(select 1 from personeller,bilgisayarlar where '{ara_code}'=@code and bil_unq_id=@bil_unq_id and k_adi=@k_adi and pass=@pass and y_id=1 and durum=1)
BEGIN
declare @newid uniqueidentifier
set @newid=NEWID()
insert into bilgisayarlar(yet_p_id,kay_tarih,kay_saat,lisans_key,durum) OUTPUT @newid values((select p_id from personeller where k_adi=@k_adi and pass=@pass),FORMAT(GetDate(), 'dd.MM.yyyy'),FORMAT(GetDate(), 'HH:mm:ss'),@newid,0)
END
ELSE
BEGIN
SELECT 'HATA'
END
";
            parametre_ekle(komut, "@k_adi", k_adi);
            parametre_ekle(komut, "@pass", pass);
            parametre_ekle(komut, "@bil_unq_id", bil_id);
            // The placeholder becomes a string literal compared with @code. Because parameters are
            // matched by name, adding @code after this Replace has no effect on the result.
            komut.CommandText = komut.CommandText.Replace("{ara_code}", ara_code);
            parametre_ekle(komut, "@code", code);
            baglanti.Open();
            // The first column of the first row is either the new GUID in text form or 'HATA'. If
            // no row comes back, donen keeps its initial 'HATA'.
            SqlDataReader dr = komut.ExecuteReader();
            if (dr.Read())
            {
                donen = dr[0].ToString();
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }

        /// <summary>
        /// Lists unclaimed licenses (durum=0) with the issuer's full name, the registration date
        /// and time joined by a space, and the key, behind the same code and credential check as
        /// lisans_yeni. When the check fails, the batch yields no result set, so Fill leaves a
        /// table with no columns and no rows.
        /// </summary>
        [WebMethod]
        public DataTable lisans_listele(string k_adi, string pass, string bil_id, string code)
        {
            komut.Connection = baglanti;
            // The quoted Turkish aliases become the DataTable column names that clients receive.
            komut.CommandText = @"declare @ara_code nvarchar(50)
set @ara_code='{ara_code}'
IF EXISTS(select 1 from personeller,bilgisayarlar where @code=@ara_code and bil_unq_id=@bil_unq_id and k_adi=@k_adi and pass=@pass and y_id=1 and durum=1)
BEGIN
select (select adi+' '+soyadi from personeller where p_id=yet_p_id) as 'YETKİLİ',kay_tarih+' '+kay_saat as 'LİSANS KAYIT',lisans_key as 'LİSANS' from bilgisayarlar where durum=0
END";
            parametre_ekle(komut, "@k_adi", k_adi);
            parametre_ekle(komut, "@pass", pass);
            parametre_ekle(komut, "@bil_unq_id", bil_id);
            komut.CommandText = komut.CommandText.Replace("{ara_code}", ara_code);
            parametre_ekle(komut, "@code", code);
            baglanti.Open();
            SqlDataAdapter da = new SqlDataAdapter(komut);
            DataTable dt = new DataTable();
            da.Fill(dt);
            baglanti.Close();
            baglanti.Dispose();
            // Every DataTable returned here is named veri; an ASMX service needs a table name to
            // serialize a DataTable in its response.
            dt.TableName = "veri";
            return dt;
        }

        /// <summary>
        /// Binds a machine to an unclaimed license. If valid credentials and a durum=0 license with
        /// this key exist, the batch either reports that the machine already has a durum=1 row or
        /// sets the license's bil_unq_id, kul_p_id and durum=1 and returns 'OK' through OUTPUT.
        /// Otherwise it returns 'HATA'. After a successful call, the same key no longer passes the
        /// durum=0 check, so a repeat returns 'HATA'.
        /// </summary>
        [WebMethod]
        public string bil_kayit(string k_adi, string pass, string lisans_key, string bil_id)
        {
            String donen = "HATA";
            komut.Connection = baglanti;
            // The GUID column is converted to nvarchar before being compared with the string
            // parameter, so a malformed key simply fails the IF and yields 'HATA' instead of
            // raising a conversion error.
            komut.CommandText = @"declare @code nvarchar(50)
IF EXISTS(select 1 from personeller,bilgisayarlar where convert(nvarchar(150),lisans_key)=@lisans_key and k_adi=@k_adi and pass=@pass and durum=0)
BEGIN

IF EXISTS(select 1 from bilgisayarlar where bil_unq_id=@bil_unq_id and durum=1)
BEGIN
SELECT 'BU BILGISAYAR KAYDEDILMIS'
END
ELSE
BEGIN
update bilgisayarlar set bil_unq_id=@bil_unq_id,kul_p_id=(select p_id from personeller where k_adi=@k_adi and pass=@pass),durum=1 OUTPUT 'OK' where lisans_key=@lisans_key
END

END
ELSE
BEGIN
SELECT 'HATA'
END
";
            parametre_ekle(komut, "@k_adi", k_adi);
            parametre_ekle(komut, "@pass", pass);
            parametre_ekle(komut, "@lisans_key", lisans_key);
            parametre_ekle(komut, "@bil_unq_id", bil_id);
            baglanti.Open();
            try
            {
                SqlDataReader dr = komut.ExecuteReader();
                if (dr.Read())
                {
                    donen = dr[0].ToString();
                }
            }
            catch (Exception)
            {
                donen = "HATA";
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }


        /// <summary>
        /// Opens a session for valid credentials and returns its GUID, or 'HATA'. The machine's
        /// existing sessions are first set to durum=1, so only the newest one passes the session
        /// check. A machine without a durum=1 bilgisayarlar row is registered on the spot, with no
        /// license key. The end is five hours after the start, stored as separate dd.MM.yyyy and
        /// HH:mm:ss strings: a session started at 22:30:00 ends at 03:30:00 the next day.
        /// </summary>
        [WebMethod]
        public string session_yeni(string k_adi, string pass, string bil_id)
        {
            String donen = "HATA";
            komut.Connection = baglanti;
            komut.CommandText = "declare @newid uniqueidentifier\r\nset @newid=NEWID()\r\nIF EXISTS(select 1 from personeller where k_adi=@k_adi and pass=@pass)\r\nBEGIN\r\nIF EXISTS(select 1 from bilgisayarlar where bil_unq_id=@bil_unq_id and durum=1)\r\nBEGIN\r\nupdate log_session set durum=1 where bil_unq_id=@bil_unq_id\r\ninsert into log_session(session_key,p_id,bil_unq_id,ses_bas_tarih,ses_bas_saat,ses_bit_tarih,ses_bit_saat,durum) OUTPUT @newid values(@newid,(select p_id from personeller where k_adi=@k_adi and pass=@pass),@bil_unq_id,FORMAT(GetDate(), 'dd.MM.yyyy'),FORMAT(GetDate(), 'HH:mm:ss'),FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss'),0)\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where bil_unq_id=@bil_unq_id\r\ninsert into bilgisayarlar(yet_p_id,kay_tarih,kay_saat,bil_unq_id,durum) values((select p_id from personeller where k_adi=@k_adi and pass=@pass),FORMAT(GetDate(), 'dd.MM.yyyy'),FORMAT(GetDate(), 'HH:mm:ss'),@bil_unq_id,1)\r\ninsert into log_session(session_key,p_id,bil_unq_id,ses_bas_tarih,ses_bas_saat,ses_bit_tarih,ses_bit_saat,durum) OUTPUT @newid values(@newid,(select p_id from personeller where k_adi=@k_adi and pass=@pass),@bil_unq_id,FORMAT(GetDate(), 'dd.MM.yyyy'),FORMAT(GetDate(), 'HH:mm:ss'),FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss'),0)\r\nEND\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT 'HATA'\r\nEND";
            parametre_ekle(komut, "@k_adi", k_adi);
            parametre_ekle(komut, "@pass", pass);
            parametre_ekle(komut, "@bil_unq_id", bil_id);
            baglanti.Open();
            try
            {
                SqlDataReader dr = komut.ExecuteReader();
                if (dr.Read())
                {
                    donen = dr[0].ToString();
                }
            }
            catch (Exception)
            {
                donen = "HATA";
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }

        /// <summary>
        /// Runs select {alan1} from {alan2} where {alan3} for a live session. A session is live
        /// when its row has durum=0 and the current time is not past ses_bit_tarih plus
        /// ses_bit_saat; in that case the end moves to now plus five hours before the select runs.
        /// An unknown or expired key is marked durum=1, and a single SONUC column holding
        /// INVALID_SESSION is returned.
        /// </summary>
        [WebMethod]
        public DataTable get_ws_sorgu(string alan1, string alan2, string alan3, string session_key)
        {
            // Allows ten minutes for the caller's select, the longest timeout in this class.
            komut.CommandTimeout = 600;
            komut.Connection = baglanti;
            // Both sides are converted from dd.MM.yyyy text under the connection's DATEFORMAT, so
            // the check relies on a day-first setting; under a month-first one, 05.03 is read as
            // the fifth month.
            komut.CommandText = "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'select {alan1} from {alan2} where {alan3}')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            // Example: alan1 "ad", alan2 "tbl" and alan3 "kod='A'" become EXEC(N'select ad from
            // tbl where kod=''A'''), which runs select ad from tbl where kod='A'. A null value
            // removes its placeholder, leaving SQL that fails and ends in HATA.
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            parametre_ekle(komut, "@session_key", session_key);
            DataTable donen = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                // Fill reads the first result set: the EXEC rows for a live session, or the SONUC
                // row otherwise. The UPDATE statements produce no result set.
                da.Fill(donen);
                donen.TableName = "veri";
            }
            catch (Exception)
            {
                donen.Columns.Add("SONUC", typeof(String));
                donen.Rows.Add("HATA");
                donen.TableName = "veri";
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }

        /// <summary>
        /// Uses alan1 as the entire command text, with no session check and no quote doubling, and
        /// returns its first result set. A null or empty alan1 leaves CommandText empty, so Fill
        /// throws and the method returns HATA.
        /// </summary>
        [WebMethod]
        public DataTable conf_sorgu(string alan1)
        {
            komut.CommandTimeout = 300;
            komut.Connection = baglanti;
            komut.CommandText = "{alan1}";
            komut.CommandText = komut.CommandText.Replace("{alan1}", alan1);
            DataTable donen = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(donen);
                donen.TableName = "veri";
            }
            catch (Exception)
            {
                donen.Columns.Add("SONUC", typeof(String));
                donen.Rows.Add("HATA");
                donen.TableName = "veri";
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }

        /// <summary>
        /// Runs the same batch as get_ws_sorgu with a five-minute timeout and adds a log_ekle2 row:
        /// durum "1" after a successful Fill and "0" in the catch. An INVALID_SESSION answer is
        /// logged with "1", because the batch itself does not fail.
        /// </summary>
        [WebMethod]
        public DataTable get_ws_sorgu2(string alan1, string alan2, string alan3, string session_key,string p_id,string kaynak,string vsk)
        {
            komut.CommandTimeout = 300;
            komut.Connection = baglanti;
            komut.CommandText = "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'select {alan1} from {alan2} where {alan3}')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            parametre_ekle(komut, "@session_key", session_key);
            DataTable donen = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(donen);
                donen.TableName = "veri";
                // UserHostAddress is the client's address, while Dns.GetHostName returns this
                // server's own name. Date and time come from the web server clock rather than
                // GetDate() on SQL Server, and the logged text already has the alan values
                // substituted.
                log_ekle2(komut.CommandText.ToString(), kaynak, "SORGU", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "1");
            }
            catch (Exception)
            {
                donen.Columns.Add("SONUC", typeof(String));
                donen.Rows.Add("HATA");
                donen.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "SORGU", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }

        /// <summary>
        /// Produces one row per day for a chart, with the upper-case day name as Arg and the
        /// caller's expression alan3 as value. SET LANGUAGE Turkish makes DATENAME return Turkish
        /// names and also sets DATEFIRST and DATEFORMAT for the batch. Unlike the other session
        /// methods, the session end is extended after the EXEC, which does not change what Fill
        /// reads.
        /// </summary>
        [WebMethod]
        public DataTable get_ws_grafik_hafta(string alan1, string alan2, string alan3, string session_key, string p_id, string kaynak, string vsk)
        {
            komut.CommandTimeout = 300;
            komut.Connection = baglanti;
            // The CTE starts on the first day of the week containing date alan1, using
            // DATEADD(DAY, 1 - DATEPART(WEEKDAY, d), d): with Monday as first day, a Thursday has
            // weekday 4 and moves back 3 days. Rows are then added while cnt < alan2, so alan2=7
            // gives a full week. The default MAXRECURSION of 100 caps alan2 at 101.
            komut.CommandText = "SET LANGUAGE Turkish; \r\nIF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nEXEC(N'WITH DAYSOFTHEWEEK AS \r\n(\r\n  SELECT cast(DATEADD(DAY, 1 - DATEPART(WEEKDAY, convert(datetime,''{alan1}'')), CAST(convert(datetime,''{alan1}'') AS DATE)) as date)  gun, \r\n  1 as cnt\r\n  UNION ALL\r\n  SELECT dateadd(day,1,gun), cnt + 1  FROM DAYSOFTHEWEEK WHERE cnt < {alan2}\r\n) \r\nselect \r\nUPPER(DATENAME(weekday,convert(datetime,daysoftheweek.gun))) as ''Arg'',\r\n{alan3} as ''value''\r\nfrom daysoftheweek')\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            parametre_ekle(komut, "@session_key", session_key);
            DataTable donen = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(donen);
                donen.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "SORGU", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "1");
            }
            catch (Exception)
            {
                donen.Columns.Add("SONUC", typeof(String));
                donen.Rows.Add("HATA");
                donen.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "SORGU", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }

        /// <summary>
        /// Runs INSERT INTO {alan1} OUTPUT 'OK' VALUES ({alan2}) for a live session; alan1 may
        /// include a column list. Example: alan1 "tbl(a,b)" and alan2 "1,'x'" insert (1,'x') and
        /// return one OK row. Session and error handling follow get_ws_sorgu, and the timeout is
        /// whatever komut already carries.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_insert(string alan1, string alan2, string session_key)
        {
            komut.Connection = baglanti;
            komut.CommandText = "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'INSERT INTO {alan1} OUTPUT ''OK'' VALUES ({alan2}) ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            parametre_ekle(komut, "@session_key", session_key);
            DataTable donen = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(donen);
                donen.TableName = "veri";
            }
            catch (Exception)
            {
                donen.Columns.Add("SONUC", typeof(String));
                donen.Rows.Add("HATA");
                donen.TableName = "veri";
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }

        /// <summary>
        /// Does the same as set_ws_insert and also writes a log_ekle2 row with query_tipi İNSERT:
        /// "1" after a successful Fill, "0" in the catch.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_insert2(string alan1, string alan2, string session_key,string p_id,string kaynak,string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'INSERT INTO {alan1} OUTPUT ''OK'' VALUES ({alan2}) ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            parametre_ekle(komut, "@session_key", session_key);
            DataTable donen = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(donen);
                donen.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "İNSERT", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "1");
            }
            catch (Exception)
            {
                donen.Columns.Add("SONUC", typeof(String));
                donen.Rows.Add("HATA");
                donen.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "İNSERT", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }

        /// <summary>
        /// Deletes the rows of alan1 that match condition alan2. OUTPUT 'OK' returns one row per
        /// deleted row, so a condition that matches nothing returns a table with one column and no
        /// rows.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_delete(string alan1, string alan2, string session_key)
        {
            komut.Connection = baglanti;
            komut.CommandText = "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'DELETE FROM {alan1} OUTPUT ''OK'' WHERE {alan2} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            parametre_ekle(komut, "@session_key", session_key);
            DataTable donen = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(donen);
                donen.TableName = "veri";
            }
            catch (Exception)
            {
                donen.Columns.Add("SONUC", typeof(String));
                donen.Rows.Add("HATA");
                donen.TableName = "veri";
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }

        /// <summary>
        /// Does the same as set_ws_delete and also writes a log_ekle2 row with query_tipi DELETE
        /// and durum "1" or "0".
        /// </summary>
        [WebMethod]
        public DataTable set_ws_delete2(string alan1, string alan2, string session_key, string p_id, string kaynak, string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'DELETE FROM {alan1} OUTPUT ''OK'' WHERE {alan2} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            parametre_ekle(komut, "@session_key", session_key);
            DataTable donen = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(donen);
                donen.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "DELETE", p_id, session_key, vsk,DateTime.Now.ToString("dd.MM.yyyy"),DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "1");
            }
            catch (Exception)
            {
                donen.Columns.Add("SONUC", typeof(String));
                donen.Rows.Add("HATA");
                donen.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "DELETE", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }

        /// <summary>
        /// alan2 is the whole row source rather than a VALUES list, so several rows can be inserted
        /// at once. For example, alan2 "VALUES (1,'a'),(2,'b')" inserts two rows and returns two OK
        /// rows, and a SELECT works as a source too.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_insert_paket(string alan1, string alan2, string session_key)
        {
            komut.Connection = baglanti;
            komut.CommandText = "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'INSERT INTO {alan1} OUTPUT ''OK'' {alan2} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            parametre_ekle(komut, "@session_key", session_key);
            DataTable donen = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(donen);
                donen.TableName = "veri";
            }
            catch (Exception)
            {
                donen.Columns.Add("SONUC", typeof(String));
                donen.Rows.Add("HATA");
                donen.TableName = "veri";
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }

        /// <summary>
        /// Does the same as set_ws_insert_paket and also writes a log_ekle2 row with query_tipi
        /// İNSERT PAKET and durum "1" or "0".
        /// </summary>
        [WebMethod]
        public DataTable set_ws_insert_paket2(string alan1, string alan2, string session_key, string p_id, string kaynak, string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'INSERT INTO {alan1} OUTPUT ''OK'' {alan2} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            parametre_ekle(komut, "@session_key", session_key);
            DataTable donen = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(donen);
                donen.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "İNSERT PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "1");
            }
            catch (Exception)
            {
                donen.Columns.Add("SONUC", typeof(String));
                donen.Rows.Add("HATA");
                donen.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "İNSERT PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }

        /// <summary>
        /// Runs update {alan1} set {alan2} OUTPUT 'OK' where {alan3}, where alan2 is the full
        /// assignment list such as a=1, b='x'. Each updated row yields one OK row, and a
        /// live-session check precedes it as in get_ws_sorgu.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_update(string alan1, string alan2, string alan3, string session_key)
        {
            komut.Connection = baglanti;
            komut.CommandText = "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'update {alan1} set {alan2} OUTPUT ''OK'' where {alan3} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            parametre_ekle(komut, "@session_key", session_key);
            DataTable donen = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(donen);
                donen.TableName = "veri";
            }
            catch (Exception)
            {
                donen.Columns.Add("SONUC", typeof(String));
                donen.Rows.Add("HATA");
                donen.TableName = "veri";
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }

        /// <summary>
        /// Does the same as set_ws_update and also writes a log_ekle2 row with query_tipi UPDATE
        /// and durum "1" or "0".
        /// </summary>
        [WebMethod]
        public DataTable set_ws_update2(string alan1, string alan2, string alan3, string session_key, string p_id, string kaynak, string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'update {alan1} set {alan2} OUTPUT ''OK'' where {alan3} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            parametre_ekle(komut, "@session_key", session_key);
            DataTable donen = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(donen);
                donen.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "UPDATE", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "1");
            }
            catch (Exception)
            {
                donen.Columns.Add("SONUC", typeof(String));
                donen.Rows.Add("HATA");
                donen.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "UPDATE", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }

        /// <summary>
        /// Sets one column to per-row values in a single statement, of the form update t set c =
        /// case {alan3} ELSE c end where {alan4}. With alan2 "fiyat" and alan3 "id WHEN 1 THEN 10
        /// WHEN 2 THEN 20", row 1 gets 10, row 2 gets 20, and any other row matched by alan4 keeps
        /// its fiyat but still yields an OK row.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_update_paket(string alan1, string alan2, string alan3, string alan4, string session_key)
        {
            komut.Connection = baglanti;
            komut.CommandText = "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'update {alan1} set {alan2}= case {alan3} ELSE {alan2} end OUTPUT ''OK'' where {alan4} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            komut.CommandText = komut.CommandText.Replace("{alan4}", tirnak(alan4));
            parametre_ekle(komut, "@session_key", session_key);
            DataTable donen = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(donen);
                donen.TableName = "veri";
            }
            catch (Exception)
            {
                donen.Columns.Add("SONUC", typeof(String));
                donen.Rows.Add("HATA");
                donen.TableName = "veri";
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }

        /// <summary>
        /// Does the same as set_ws_update_paket and also writes a log_ekle2 row with query_tipi
        /// UPDATE PAKET and durum "1" or "0".
        /// </summary>
        [WebMethod]
        public DataTable set_ws_update_paket2(string alan1, string alan2, string alan3, string alan4, string session_key, string p_id, string kaynak, string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'update {alan1} set {alan2}= case {alan3} ELSE {alan2} end OUTPUT ''OK'' where {alan4} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            komut.CommandText = komut.CommandText.Replace("{alan4}", tirnak(alan4));
            parametre_ekle(komut, "@session_key", session_key);
            DataTable donen = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(donen);
                donen.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "UPDATE PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "1");
            }
            catch (Exception)
            {
                donen.Columns.Add("SONUC", typeof(String));
                donen.Rows.Add("HATA");
                donen.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "UPDATE PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();
            baglanti.Dispose();
            return donen;
        }
    }
}
