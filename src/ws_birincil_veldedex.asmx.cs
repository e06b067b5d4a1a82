/*
 * A SOAP web service in front of one SQL Server database. Clients create and list licences, bind a
 * computer to a licence and open a session, then run selects, inserts, deletes and updates whose
 * table names, column lists and conditions arrive as text. The login-style methods check a user
 * name and password against personeller, and session_yeni returns a GUID that every data method
 * then looks up in log_session before running its statement. A valid key has its expiry pushed to
 * five hours after the call; any other key is marked closed and answered with a one-row
 * INVALID_SESSION table. Methods without a 2 suffix write the executed text through log_ekle, and
 * the 2 variants write a richer row through log_ekle2.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.ServiceModel;
using System.Runtime.Serialization.Json;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// Otomat Birincil WS
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class ws_birincil_veldedex : System.Web.Services.WebService
    {

        /// <summary>
        /// Connection used by every web method and by log_ekle. Each method opens it just before
        /// executing and closes it afterwards, so it must be closed when a method starts; opening
        /// an already open SqlConnection throws.
        /// </summary>
        SqlConnection baglanti = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_veldedex"].ConnectionString);

        /// <summary>
        /// Command shared by all web methods and log_ekle. Each method overwrites CommandText and
        /// adds its own parameters. log_ekle never sets Connection itself, so it depends on the
        /// calling method having already pointed komut at baglanti.
        /// </summary>
        SqlCommand komut = new SqlCommand();

        /// <summary>
        /// Second connection, used only by log_ekle2. The 2 variants log while baglanti is still
        /// open inside their try block, so logging needs a connection of its own.
        /// </summary>
        SqlConnection baglanti1 = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_veldedex"].ConnectionString);

        /// <summary>
        /// Command for log_ekle2, kept apart from komut so that clearing and re-adding the log
        /// parameters does not touch the parameters of the running query.
        /// </summary>
        SqlCommand komut1 = new SqlCommand();

        /// <summary>
        /// Value written as a quoted literal into the SQL of lisans_yeni and lisans_listele, where
        /// it is compared with the caller's code parameter. Both methods require this match before
        /// they do anything.
        /// </summary>
        string ara_code = "123";

        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }

        /// <summary>
        /// Writes one row to log_webservis through komut and baglanti. The caller must close
        /// baglanti first, because this method opens it again. Callers read komut.CommandText into
        /// ek_sorgu before this method replaces it, so the logged text is the statement that just
        /// ran.
        /// </summary>
        private void log_ekle(string ek_sorgu, string query_tipi, string p_id)
        {
            // Quotes in the logged text become /ust so the text fits inside the single-quoted
            // literal. query_tipi goes in quoted and p_id unquoted, so p_id must be valid SQL on
            // its own; every caller passes "3".
            komut.CommandText = "insert into log_webservis(query_icerik,query_tipi,p_id) values('" + ek_sorgu.Replace("'", "/ust") + "','" + query_tipi + "'," + p_id + ")";

            // No try/finally here: if the insert fails, the exception reaches the calling web
            // method after its own work is done, and baglanti stays open.
            baglanti.Open();
            komut.ExecuteNonQuery();
            baglanti.Close();
        }

        /// <summary>
        /// Writes the detailed log row used by the 2 variants, with source, session key, vsk, date,
        /// time, client address, server host name and a status flag. Every value is bound as a
        /// parameter.
        /// </summary>
        private void log_ekle2(string ek_sorgu, string query_kaynak, string query_tipi, string p_id, string session_key, string vsk, string tarih, string saat, string ip_adres, string host_name, string durum)
        {
            // The connection is set on every call because komut1 is only created, never
            // configured, at field level.
            komut1.Connection = baglanti1;
            komut1.CommandText = "insert into log_win_webservis(query_icerik,query_kaynak,query_tipi,p_id,session_key,vsk,tarih,saat,ip_adres,host_name,durum) values(@query_icerik,@query_kaynak,@query_tipi,@p_id,@session_key,@vsk,@tarih,@saat,@ip_adres,@host_name,@durum)";
            // Clearing is required because komut1 lives as long as the instance. A second log in
            // the same instance, such as the success log followed by the failure log, would
            // otherwise add duplicate parameter names.
            komut1.Parameters.Clear();
            // The quote replacement matches log_ekle, so both log tables store the same form of
            // the query text.
            komut1.Parameters.AddWithValue("@query_icerik", ek_sorgu.Replace("'", "/ust"));
            // Null arguments become DBNull.Value; AddWithValue with a plain null would leave the
            // parameter without a value and the insert would fail.
            komut1.Parameters.AddWithValue("@query_kaynak", (object)query_kaynak ?? DBNull.Value);
            komut1.Parameters.AddWithValue("@query_tipi", (object)query_tipi ?? DBNull.Value);
            komut1.Parameters.AddWithValue("@p_id", (object)p_id ?? DBNull.Value);
            komut1.Parameters.AddWithValue("@session_key", (object)session_key ?? DBNull.Value);
            komut1.Parameters.AddWithValue("@vsk", (object)vsk ?? DBNull.Value);
            komut1.Parameters.AddWithValue("@tarih", (object)tarih ?? DBNull.Value);
            komut1.Parameters.AddWithValue("@saat", (object)saat ?? DBNull.Value);
            komut1.Parameters.AddWithValue("@ip_adres", (object)ip_adres ?? DBNull.Value);
            komut1.Parameters.AddWithValue("@host_name", (object)host_name ?? DBNull.Value);
            komut1.Parameters.AddWithValue("@durum", (object)durum ?? DBNull.Value);

            // finally closes baglanti1 even when the insert throws. The exception still propagates
            // to the caller.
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
        /// Doubles single quotes so caller text can be placed inside the N'...' literal that EXEC
        /// runs. For example, ad='x' becomes ad=''x''; EXEC then reads it back as ad='x'. Null
        /// passes through as null, and String.Replace treats a null replacement as an empty string,
        /// so the placeholder simply disappears.
        /// </summary>
        private string tirnak(string deger)
        {
            return deger == null ? null : deger.Replace("'", "''");
        }

        /// <summary>
        /// Issues a new, unbound licence. It requires the fixed code, a user with y_id=1 and a
        /// computer row for bil_id with durum=1. It then inserts a bilgisayarlar row with durum=0
        /// and a fresh GUID as lisans_key. The result is that GUID as text, or HATA.
        /// </summary>
        [WebMethod]
        public string lisans_yeni(string k_adi,string pass,string bil_id,string code)
        {
            // Sixty seconds for this batch. Because komut is shared, a later method in the same
            // instance that does not set a timeout keeps this value.
            komut.CommandTimeout = 60;
            string sonuc = "HATA";
            komut.Connection = baglanti;
            // personeller and bilgisayarlar are listed without a join condition. The EXISTS
            // therefore passes when any matching user and any matching active computer both exist,
            // and the two rows need not be related. OUTPUT @newid returns the new key as the
            // batch's single row.
            komut.CommandText = @"declare @k_adi nvarchar(50)
declare @pass nvarchar(50)
declare @bil_unq_id nvarchar(50)
declare @code nvarchar(50)
set @k_adi=@p_k_adi
set @pass=@p_pass
set @bil_unq_id=@p_bil_unq_id
set @code=@p_code
IF EXISTS(select 1 from personeller,bilgisayarlar where '{ara_code}'=@code and bil_unq_id=@bil_unq_id and k_adi=@k_adi and pass=@pass and y_id=1 and durum=1)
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
            komut.Parameters.AddWithValue("@p_k_adi", k_adi ?? "");
            komut.Parameters.AddWithValue("@p_pass", pass ?? "");
            komut.Parameters.AddWithValue("@p_bil_unq_id", bil_id ?? "");
            // The placeholder is replaced after the parameters are added. The order does not
            // matter because parameters bind by name, not by position in the text.
            komut.CommandText = komut.CommandText.Replace("{ara_code}", ara_code);
            komut.Parameters.AddWithValue("@p_code", code ?? "");
            baglanti.Open();
            // Only the first column of the first row is read: the GUID from OUTPUT or the literal
            // HATA. If there is no row, sonuc keeps its initial HATA.
            SqlDataReader oku = komut.ExecuteReader();
            if (oku.Read())
            {
                sonuc = oku[0].ToString();
            }
            // The reader is not closed explicitly; closing the connection ends it before log_ekle
            // reopens baglanti.
            baglanti.Close();
            // The logged text is the statement after substitution, so the fixed code appears in it
            // as a literal.
            log_ekle(komut.CommandText.ToString(), "WİN LİSANS YENİ", "3");
            return sonuc;
        }

        /// <summary>
        /// Lists licences that are not yet bound to a computer (durum=0), showing the issuing
        /// user's full name, the registration date and time joined with a space, and the key. The
        /// gate is the same as in lisans_yeni.
        /// </summary>
        [WebMethod]
        public DataTable lisans_listele(string k_adi,string pass,string bil_id,string code)
        {
            komut.Connection = baglanti;
            // Here the fixed code goes into a variable and is compared with @code inside SQL. When
            // the gate fails, the batch produces no result set, so Fill leaves dt with no columns
            // and no rows.
            komut.CommandText = @"declare @k_adi nvarchar(50)
declare @pass nvarchar(50)
declare @bil_unq_id nvarchar(50)
declare @code nvarchar(50)
declare @ara_code nvarchar(50)
set @k_adi=@p_k_adi
set @pass=@p_pass
set @bil_unq_id=@p_bil_unq_id
set @code=@p_code
set @ara_code='{ara_code}'
IF EXISTS(select 1 from personeller,bilgisayarlar where @code=@ara_code and bil_unq_id=@bil_unq_id and k_adi=@k_adi and pass=@pass and y_id=1 and durum=1)
BEGIN
select (select adi+' '+soyadi from personeller where p_id=yet_p_id) as 'YETKİLİ',kay_tarih+' '+kay_saat as 'LİSANS KAYIT',lisans_key as 'LİSANS' from bilgisayarlar where durum=0
END";

            komut.Parameters.AddWithValue("@p_k_adi", k_adi ?? "");
            komut.Parameters.AddWithValue("@p_pass", pass ?? "");
            komut.Parameters.AddWithValue("@p_bil_unq_id", bil_id ?? "");
            komut.CommandText = komut.CommandText.Replace("{ara_code}", ara_code);
            komut.Parameters.AddWithValue("@p_code", code ?? "");
            baglanti.Open();
            // Fill runs on the already open connection and leaves it open; baglanti.Close on the
            // next line releases it.
            SqlDataAdapter da = new SqlDataAdapter(komut);
            DataTable dt = new DataTable();
            da.Fill(dt);
            baglanti.Close();
            // A DataTable returned from a web method is serialized as XML, and that serialization
            // requires a non-empty TableName.
            dt.TableName = "veri";
            log_ekle(komut.CommandText.ToString(), "WİN LİSANS LİSTELE", "3");
            return dt;
        }

        /// <summary>
        /// Binds a computer to an unused licence. The licence must exist with durum=0 and the user
        /// name and password must match any personeller row. If bil_id is already active, the text
        /// BU BILGISAYAR KAYDEDILMIS is returned. Otherwise the licence row takes bil_id and the
        /// user's p_id, is set to durum=1 and returns OK.
        /// </summary>
        [WebMethod]
        public string bil_kayit(string k_adi,string pass,string lisans_key,string bil_id)
        {
            string sonuc = "HATA";
            komut.Connection = baglanti;
            // lisans_key is compared as nvarchar(150) in the check, so a key string that does not
            // parse as a GUID simply fails the check instead of raising a conversion error. @code
            // is declared but never set or used in this batch.
            komut.CommandText = @"declare @k_adi nvarchar(50)
declare @pass nvarchar(50)
declare @bil_unq_id nvarchar(50)
declare @code nvarchar(50)
declare @lisans_key nvarchar(50)
set @k_adi=@p_k_adi
set @pass=@p_pass
set @bil_unq_id=@p_bil_unq_id
set @lisans_key=@p_lisans_key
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
            // Null arguments become empty strings, which match no row, so they lead to HATA rather
            // than a parameter error.
            komut.Parameters.AddWithValue("@p_k_adi", k_adi ?? "");
            komut.Parameters.AddWithValue("@p_pass", pass ?? "");
            komut.Parameters.AddWithValue("@p_lisans_key", lisans_key ?? "");
            komut.Parameters.AddWithValue("@p_bil_unq_id", bil_id ?? "");
            baglanti.Open();
            try
            {
                SqlDataReader oku = komut.ExecuteReader();
                if (oku.Read())
                {
                    sonuc = oku[0].ToString();
                }
            }
            catch (Exception)
            {
                // Any database error is reported to the caller as HATA. The connection is still
                // closed below and the statement is still logged.
                sonuc = "HATA";
            }
            baglanti.Close();
            log_ekle(komut.CommandText.ToString(), "WİN BİLG KAYIT", "3");
            return sonuc;
        }

        /// <summary>
        /// Opens a session for a user on a computer. Every older session for that computer is set
        /// to durum=1, then a new log_session row is inserted. It starts now and ends five hours
        /// later, and it has a new GUID returned as the session key. A computer not yet in
        /// bilgisayarlar is first inserted as active, with the user as yet_p_id.
        /// </summary>
        [WebMethod]
        public string session_yeni(string k_adi, string pass, string bil_id) 
        {
            string sonuc = "HATA";
            komut.Connection = baglanti;
            // Start and end are stored as separate dd.MM.yyyy and HH:mm:ss strings. A session
            // opened at 22:30 on 01.03.2024 ends at 03:30 on 02.03.2024, because DATEADD moves the
            // date as well. Wrong credentials return HATA without closing any existing session.
            komut.CommandText = @"declare @k_adi nvarchar(50)
declare @pass nvarchar(50)
declare @bil_unq_id nvarchar(50)
declare @newid uniqueidentifier
set @newid=NEWID()
set @k_adi=@p_k_adi
set @pass=@p_pass
set @bil_unq_id=@p_bil_unq_id
IF EXISTS(select 1 from personeller where k_adi=@k_adi and pass=@pass)
BEGIN
IF EXISTS(select 1 from bilgisayarlar where bil_unq_id=@bil_unq_id and durum=1)
BEGIN
update log_session set durum=1 where bil_unq_id=@bil_unq_id
insert into log_session(session_key,p_id,bil_unq_id,ses_bas_tarih,ses_bas_saat,ses_bit_tarih,ses_bit_saat,durum) OUTPUT @newid values(@newid,(select p_id from personeller where k_adi=@k_adi and pass=@pass),@bil_unq_id,FORMAT(GetDate(), 'dd.MM.yyyy'),FORMAT(GetDate(), 'HH:mm:ss'),FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss'),0)
END
ELSE
BEGIN
update log_session set durum=1 where bil_unq_id=@bil_unq_id
insert into bilgisayarlar(yet_p_id,kay_tarih,kay_saat,bil_unq_id,durum) values((select p_id from personeller where k_adi=@k_adi and pass=@pass),FORMAT(GetDate(), 'dd.MM.yyyy'),FORMAT(GetDate(), 'HH:mm:ss'),@bil_unq_id,1)
insert into log_session(session_key,p_id,bil_unq_id,ses_bas_tarih,ses_bas_saat,ses_bit_tarih,ses_bit_saat,durum) OUTPUT @newid values(@newid,(select p_id from personeller where k_adi=@k_adi and pass=@pass),@bil_unq_id,FORMAT(GetDate(), 'dd.MM.yyyy'),FORMAT(GetDate(), 'HH:mm:ss'),FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss'),0)
END
END
ELSE
BEGIN
SELECT 'HATA'
END";
            komut.Parameters.AddWithValue("@p_k_adi", k_adi ?? "");
            komut.Parameters.AddWithValue("@p_pass", pass ?? "");
            komut.Parameters.AddWithValue("@p_bil_unq_id", bil_id ?? "");
            baglanti.Open();
            try
            {
                SqlDataReader oku = komut.ExecuteReader();
                if (oku.Read())
                {
                    sonuc = oku[0].ToString();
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
        /// Runs a caller-built select under a session check. alan1 is the column list, alan2 the
        /// FROM part and alan3 the WHERE condition, so the statement is select alan1 from alan2
        /// where alan3. The result is that select's rows, a one-row INVALID_SESSION table or a
        /// one-row HATA table, always named veri.
        /// </summary>
        [WebMethod]
        public DataTable get_ws_sorgu(string alan1, string alan2, string alan3, string session_key)
        {
            // Seventy-five seconds, longer than the default, because the statement is supplied by
            // the caller.
            komut.CommandTimeout = 75;
            komut.Connection = baglanti;
            // A session counts as valid while durum=0 and the current time, rebuilt as a
            // dd.MM.yyyy HH:mm:ss string, is not later than the stored end. If the end is 14:00, a
            // call at 13:30 passes and moves the end to 18:30. A call at 14:01 sets durum=1, so
            // the key stays invalid for good. The expiry update runs before EXEC and stays even if
            // EXEC fails.
            komut.CommandText = @"declare @session_key nvarchar(50)
set @session_key=@p_session_key
IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))
BEGIN
update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key
EXEC(N'select {alan1} from {alan2} where {alan3}')
END
ELSE
BEGIN
update log_session set durum=1 where session_key=@session_key
select 'INVALID_SESSION' AS 'SONUC'
END";
            // Each caller value is spliced into the EXEC string only after its quotes are doubled,
            // because it ends up inside the N'...' literal. No further checking is done on the
            // text.
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            komut.Parameters.AddWithValue("@p_session_key", session_key ?? "");
            DataTable dt = new DataTable();
            baglanti.Open();
            try
            {
                // When the session check fails, Fill gets the INVALID_SESSION row instead of query
                // data. Callers must look for a SONUC column to tell the cases apart.
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
            }
            catch (Exception)
            {
                // Only reached when Fill throws before adding any columns, so SONUC can be added
                // to the empty table.
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] {"HATA"});
                dt.TableName = "veri";
            }
            baglanti.Close();
            log_ekle(komut.CommandText.ToString(), "WİN SORGU", "3");
            return dt;
        }

        /// <summary>
        /// Same as get_ws_sorgu, but logging is done through log_ekle2, together with the caller's
        /// p_id, kaynak (stored as query_kaynak) and vsk. There is no log_ekle row.
        /// </summary>
        [WebMethod]
        public DataTable get_ws_sorgu2(string alan1 ,string alan2,string alan3,string session_key,string p_id,string kaynak,string vsk)
        {
            komut.CommandTimeout = 75;
            komut.Connection = baglanti;
            komut.CommandText = @"declare @session_key nvarchar(50)
set @session_key=@p_session_key
IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))
BEGIN
update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key
EXEC(N'select {alan1} from {alan2} where {alan3}')
END
ELSE
BEGIN
update log_session set durum=1 where session_key=@session_key
select 'INVALID_SESSION' AS 'SONUC'
END";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            komut.Parameters.AddWithValue("@p_session_key", session_key ?? "");
            DataTable dt = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                // The log is written inside the try while baglanti is still open, with status 1.
                // The date and time come from the web server's clock, the address is the calling
                // client's and the host name is the web server's.
                log_ekle2(komut.CommandText.ToString(), kaynak, "SORGU", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), System.Web.HttpContext.Current.Request.UserHostAddress,Dns.GetHostName(),"1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] {"HATA"});
                dt.TableName = "veri";
                // The failure log is the same row with status 0, so the log shows the exact text
                // that failed.
                log_ekle2(komut.CommandText.ToString(), kaynak, "SORGU", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), System.Web.HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();
            return dt;
        }


        // INSERT, UPDATE, DELETE İŞLEMLERİ İÇİN

        [WebMethod]
        public DataTable set_ws_insert(string alan1, string alan2, string session_key)
        {
            komut.Connection = baglanti;
            // Inserts one row built as INSERT INTO alan1 OUTPUT 'OK' VALUES (alan2), under the
            // same session check and sliding expiry as the select methods. With alan1 t and alan2
            // 1,'a', the quotes are doubled for the literal, and EXEC runs INSERT INTO t OUTPUT
            // 'OK' VALUES (1,'a'), which returns one row holding OK in an unnamed column. An error
            // gives the HATA table.
            komut.CommandText =@"declare @session_key nvarchar(50)
set @session_key=@p_session_key
IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))
BEGIN
update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key
EXEC(N'INSERT INTO {alan1} OUTPUT ''OK'' VALUES ({alan2}) ')
END
ELSE
BEGIN
update log_session set durum=1 where session_key=@session_key
select 'INVALID_SESSION' AS 'SONUC'
END";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.Parameters.AddWithValue("@p_session_key", session_key ?? "");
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
                dt.Rows.Add(new object[] {"HATA"});
                dt.TableName = "veri";
            }
            baglanti.Close();
            log_ekle(komut.CommandText.ToString(), "WİN İNSERT", "3");
            return dt;
        }

        [WebMethod]
        public DataTable set_ws_insert2(string alan1, string alan2, string session_key, string p_id,string kaynak,string vsk)
        {
            komut.Connection = baglanti;
            // Same insert as set_ws_insert, logged through log_ekle2 under the type İNSERT, with
            // status 1 or 0.
            komut.CommandText = @"declare @session_key nvarchar(50)
set @session_key=@p_session_key
IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))
BEGIN
update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key
EXEC(N'INSERT INTO {alan1} OUTPUT ''OK'' VALUES ({alan2}) ')
END
ELSE
BEGIN
update log_session set durum=1 where session_key=@session_key
select 'INVALID_SESSION' AS 'SONUC'
END";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.Parameters.AddWithValue("@p_session_key", session_key ?? "");
            DataTable dt = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "İNSERT", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), System.Web.HttpContext.Current.Request.UserHostAddress,Dns.GetHostName(),"1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] {"HATA"});
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "İNSERT", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), System.Web.HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();
            return dt;
        }

        [WebMethod]
        public DataTable set_ws_delete(string alan1, string alan2, string session_key)
        {
            komut.Connection = baglanti;
            // Deletes with DELETE FROM alan1 OUTPUT 'OK' WHERE alan2 after the session check.
            // OUTPUT returns one OK row for each deleted row. A condition that matches nothing
            // gives a result set with no rows, not an error, and an empty alan2 makes the
            // statement invalid, which leads to HATA.
            komut.CommandText = @"declare @session_key nvarchar(50)
set @session_key=@p_session_key
IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))
BEGIN
update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key
EXEC(N'DELETE FROM {alan1} OUTPUT ''OK'' WHERE {alan2} ')
END
ELSE
BEGIN
update log_session set durum=1 where session_key=@session_key
select 'INVALID_SESSION' AS 'SONUC'
END";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.Parameters.AddWithValue("@p_session_key", session_key ?? "");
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
                dt.Rows.Add(new object[] {"HATA"});
                dt.TableName = "veri";
            }
            baglanti.Close();
            log_ekle(komut.CommandText.ToString(), "WİN DELETE", "3");
            return dt;
        }

        [WebMethod]
        public DataTable set_ws_delete2(string alan1, string alan2, string session_key, string p_id,string kaynak,string vsk)
        {
            komut.Connection = baglanti;
            // Same delete as set_ws_delete, logged through log_ekle2 under the type DELETE, with
            // status 1 or 0.
            komut.CommandText = @"declare @session_key nvarchar(50)
set @session_key=@p_session_key
IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))
BEGIN
update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key
EXEC(N'DELETE FROM {alan1} OUTPUT ''OK'' WHERE {alan2} ')
END
ELSE
BEGIN
update log_session set durum=1 where session_key=@session_key
select 'INVALID_SESSION' AS 'SONUC'
END";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.Parameters.AddWithValue("@p_session_key", session_key ?? "");
            DataTable dt = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "DELETE", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), System.Web.HttpContext.Current.Request.UserHostAddress,Dns.GetHostName(),"1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] {"HATA"});
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "DELETE", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), System.Web.HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();
            return dt;
        }

        // alan1=tabloadi   alan2= 'INSERT' sonrası SECİM SELECT 'DEGER' DEGER GİBİ
        [WebMethod]
        public DataTable set_ws_insert_paket(string alan1, string alan2, string session_key)
        {
            komut.Connection = baglanti;
            // Like set_ws_insert, but alan2 is the complete row source that follows the table
            // name. It can be a VALUES list with several rows or a SELECT, such as SELECT 1,'a'
            // UNION ALL SELECT 2,'b', which inserts two rows and returns two OK rows.
            komut.CommandText = @"declare @session_key nvarchar(50)
set @session_key=@p_session_key
IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))
BEGIN
update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key
EXEC(N'INSERT INTO {alan1} OUTPUT ''OK'' {alan2} ')
END
ELSE
BEGIN
update log_session set durum=1 where session_key=@session_key
select 'INVALID_SESSION' AS 'SONUC'
END";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.Parameters.AddWithValue("@p_session_key", session_key ?? "");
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
                dt.Rows.Add(new object[] {"HATA"});
                dt.TableName = "veri";
            }
            baglanti.Close();
            log_ekle(komut.CommandText.ToString(), "WİN İNSERT PAKET", "3");
            return dt;
        }

        // alan1=tabloadi   alan2= 'INSERT' sonrası SECİM SELECT 'DEGER' DEGER GİBİ
        [WebMethod]
        public DataTable set_ws_insert_paket2(string alan1, string alan2, string session_key, string p_id, string kaynak, string vsk)
        {
            komut.Connection = baglanti;
            // Same multi-row insert as set_ws_insert_paket, logged through log_ekle2 under the
            // type İNSERT PAKET.
            komut.CommandText = @"declare @session_key nvarchar(50)
set @session_key=@p_session_key
IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))
BEGIN
update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key
EXEC(N'INSERT INTO {alan1} OUTPUT ''OK'' {alan2} ')
END
ELSE
BEGIN
update log_session set durum=1 where session_key=@session_key
select 'INVALID_SESSION' AS 'SONUC'
END";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.Parameters.AddWithValue("@p_session_key", session_key ?? "");
            DataTable dt = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "İNSERT PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), System.Web.HttpContext.Current.Request.UserHostAddress,Dns.GetHostName(),"1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] {"HATA"});
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "İNSERT PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), System.Web.HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();
            return dt;
        }

        [WebMethod]
        public DataTable set_ws_update(string alan1,string alan2,string alan3,string session_key)
        {
            komut.Connection = baglanti;
            // Updates with update alan1 set alan2 OUTPUT 'OK' where alan3, so alan2 holds the
            // complete assignment list, such as a=1, b=''x''. One OK row is returned for each
            // updated row.
            komut.CommandText = @"declare @session_key nvarchar(50)
set @session_key=@p_session_key
IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))
BEGIN
update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key
EXEC(N'update {alan1} set {alan2} OUTPUT ''OK'' where {alan3} ')
END
ELSE
BEGIN
update log_session set durum=1 where session_key=@session_key
select 'INVALID_SESSION' AS 'SONUC'
END";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            komut.Parameters.AddWithValue("@p_session_key", session_key ?? "");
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
                dt.Rows.Add(new object[] {"HATA"});
                dt.TableName = "veri";
            }
            baglanti.Close();
            log_ekle(komut.CommandText.ToString(), "WİN UPDATE", "3");
            return dt;
        }

        [WebMethod]
        public DataTable set_ws_update2(string alan1, string alan2, string alan3, string session_key, string p_id,string kaynak,string vsk)
        {
            komut.Connection = baglanti;
            // Same update as set_ws_update, logged through log_ekle2 under the type UPDATE, with
            // status 1 or 0.
            komut.CommandText = @"declare @session_key nvarchar(50)
set @session_key=@p_session_key
IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))
BEGIN
update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key
EXEC(N'update {alan1} set {alan2} OUTPUT ''OK'' where {alan3} ')
END
ELSE
BEGIN
update log_session set durum=1 where session_key=@session_key
select 'INVALID_SESSION' AS 'SONUC'
END";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            komut.Parameters.AddWithValue("@p_session_key", session_key ?? "");
            DataTable dt = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "UPDATE", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), System.Web.HttpContext.Current.Request.UserHostAddress,Dns.GetHostName(),"1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] {"HATA"});
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "UPDATE",p_id,session_key,vsk,DateTime.Now.ToString("dd.MM.yyyy"),DateTime.Now.ToString("HH:mm:ss"), System.Web.HttpContext.Current.Request.UserHostAddress,Dns.GetHostName(),"0");
            }
            baglanti.Close();
            return dt;
        }

        [WebMethod]
        public DataTable set_ws_update_paket(string alan1,string alan2,string alan3,string alan4,string session_key)
        {
            komut.Connection = baglanti;
            // Sets one column to different values per row with a CASE. alan2 is the column, alan3
            // the WHEN ... THEN branches and alan4 the WHERE condition. With alan2 fiyat, alan3
            // WHEN id=1 THEN 10 WHEN id=2 THEN 20 and alan4 id in (1,2,3), rows 1 and 2 get 10 and
            // 20. Row 3 falls to ELSE fiyat, keeps its value and still returns an OK row.
            komut.CommandText = @"declare @session_key nvarchar(50)
set @session_key=@p_session_key
IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))
BEGIN
update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key
EXEC(N'update {alan1} set {alan2}= case {alan3} ELSE {alan2} end OUTPUT ''OK'' where {alan4} ')
END
ELSE
BEGIN
update log_session set durum=1 where session_key=@session_key
select 'INVALID_SESSION' AS 'SONUC'
END";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            komut.CommandText = komut.CommandText.Replace("{alan4}", tirnak(alan4));
            komut.Parameters.AddWithValue("@p_session_key", session_key ?? "");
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
                dt.Rows.Add(new object[] {"HATA"});
                dt.TableName = "veri";
            }
            baglanti.Close();
            log_ekle(komut.CommandText.ToString(), "WİN UPDATE PAKET", "3");
            return dt;
        }

        [WebMethod]
        public DataTable set_ws_update_paket2(string alan1, string alan2, string alan3, string alan4, string session_key, string p_id, string kaynak, string vsk)
        {
            komut.Connection = baglanti;
            // Same CASE update as set_ws_update_paket, logged through log_ekle2 under the type
            // UPDATE PAKET, with status 1 or 0.
            komut.CommandText = @"declare @session_key nvarchar(50)
set @session_key=@p_session_key
IF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))
BEGIN
update log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key
EXEC(N'update {alan1} set {alan2}= case {alan3} ELSE {alan2} end OUTPUT ''OK'' where {alan4} ')
END
ELSE
BEGIN
update log_session set durum=1 where session_key=@session_key
select 'INVALID_SESSION' AS 'SONUC'
END";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            komut.CommandText = komut.CommandText.Replace("{alan4}", tirnak(alan4));
            komut.Parameters.AddWithValue("@p_session_key", session_key ?? "");
            DataTable dt = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "UPDATE PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), System.Web.HttpContext.Current.Request.UserHostAddress,Dns.GetHostName(),"1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add(new object[] {"HATA"});
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "UPDATE PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), System.Web.HttpContext.Current.Request.UserHostAddress, Dns.GetHostName(), "0");
            }
            baglanti.Close();
            return dt;
        }
    }
}
