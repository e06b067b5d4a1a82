/*
 * Exposes SOAP web methods that run T-SQL batches against the database named by the
 * baglanti_calrirel connection string. Four methods check a user name and password: they issue a
 * licence GUID, list unused licences, bind a licence to a machine id, or open a session whose key
 * is a new GUID valid for five hours. The data methods take that session key instead. Each valid
 * call pushes the session's expiry five hours forward and then EXECs a select, insert, delete or
 * update built from caller-supplied text. Every database method fills a template by replacing
 * {name} placeholders with quote-doubled argument text, opens the shared connection, runs the
 * batch, closes the connection and logs. The 2 variants log through log_ekle2 with caller address,
 * host name and a success flag; the other database methods log through log_ekle with p_id 3.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Data.SqlClient;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// The web methods share the connection and command fields below. Each method sets
    /// komut.Connection and komut.CommandText itself before opening, so no method depends on the
    /// text an earlier call left in komut.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class ws_birincil_calrirel : System.Web.Services.WebService

    {
        /// <summary>
        /// Main connection used by every web method and by log_ekle. log_ekle never assigns
        /// komut.Connection, so it relies on the calling method having already pointed komut at
        /// baglanti. It runs after baglanti.Close, so its own Open succeeds.
        /// </summary>
        SqlConnection baglanti = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_calrirel"].ConnectionString);
        SqlCommand komut = new SqlCommand();

        /// <summary>
        /// Second connection and command pair used only by log_ekle2. It can write a log row while
        /// baglanti is still open inside a try block, and it leaves komut.CommandText intact for
        /// the second log call in the catch branch.
        /// </summary>
        SqlConnection baglanti1 = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_calrirel"].ConnectionString);
        SqlCommand komut1 = new SqlCommand();

        /// <summary>
        /// Compared with the caller's code argument in lisans_yeni and lisans_listele. It is
        /// substituted into the SQL text as is, without passing through tirnak.
        /// </summary>
        string ara_code = "123";

        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }
        //ANALİZ----------------------------------------------------------------------------------

        private string tirnak(string deger)
        {
            // Doubles each single quote so the value fits inside a '...' literal in the templates.
            // For example, O'Brien becomes O''Brien. Inside the EXEC(N'...') templates, that
            // doubling is read back once by EXEC, so adi='Ali' reaches the inner statement
            // unchanged. A null stays null, and String.Replace with a null replacement removes the
            // placeholder, leaving an empty literal ''.
            return deger == null ? null : deger.Replace("'", "''");
        }

        private string log_sifresiz(string sorgu, string pass)
        {
            // Masks the password in the logged batch by matching the exact text the template
            // produced. With pass x'y, the set line reads @pass='x''y', so the match string is
            // built through tirnak as well. That text becomes @pass='***'. A null pass builds
            // @pass='', which matches the empty literal left by the substitution.
            return sorgu.Replace("@pass='" + tirnak(pass) + "'", "@pass='***'");
        }

        private void log_ekle(string ek_sorgu,string query_tipi,string p_id)
        {
            // Writes one row to log_webservis through the shared komut, overwriting its
            // CommandText. Callers pass komut.CommandText.ToString() as an argument, so the text
            // is read before it is replaced here. Quotes in the logged batch are stored as /ust so
            // the batch fits in a single literal. query_tipi goes in as a quoted string, and p_id
            // goes in unquoted as a numeric literal.
            komut.CommandText = "insert into log_webservis(query_icerik,query_tipi,p_id) values('" + ek_sorgu.Replace("'", "/ust") + "','"+ query_tipi + "'," +p_id+")";
            baglanti.Open();
            komut.ExecuteNonQuery();
            baglanti.Close();
        }

        /// <summary>
        /// Parameterized insert into log_win_webservis. The 2 variants call it from inside their
        /// try block with durum 1 and from their catch block with durum 0. If the success-path call
        /// throws, control enters that catch. The catch then appends the SONUC/HATA row to the
        /// already-filled table and logs again with durum 0.
        /// </summary>
        private void log_ekle2(string ek_sorgu, string query_kaynak, string query_tipi, string p_id, string session_key, string vsk, string tarih, string saat, string ip_adres, string host_name,string durum)
        {
            komut1.Connection = baglanti1;
            komut1.CommandText = "insert into log_win_webservis(query_icerik,query_kaynak,query_tipi,p_id,session_key,vsk,tarih,saat,ip_adres,host_name,durum) values(@query_icerik,@query_kaynak,@query_tipi,@p_id,@session_key,@vsk,@tarih,@saat,@ip_adres,@host_name,@durum)";
            // komut1 is reused on every call, so old parameters must be cleared or AddWithValue
            // would add the same names twice.
            komut1.Parameters.Clear();
            // Quotes are turned into /ust even though the value is a parameter, so stored text has
            // the same form as the log_ekle rows.
            komut1.Parameters.AddWithValue("@query_icerik", ek_sorgu.Replace("'", "/ust"));
            // Null text arguments are stored as empty strings; only p_id falls back to DBNull.
            komut1.Parameters.AddWithValue("@query_kaynak", query_kaynak ?? "");
            komut1.Parameters.AddWithValue("@query_tipi", query_tipi ?? "");
            komut1.Parameters.AddWithValue("@p_id", (object)p_id ?? DBNull.Value);
            komut1.Parameters.AddWithValue("@session_key", session_key ?? "");
            komut1.Parameters.AddWithValue("@vsk", vsk ?? "");
            komut1.Parameters.AddWithValue("@tarih", tarih ?? "");
            komut1.Parameters.AddWithValue("@saat", saat ?? "");
            komut1.Parameters.AddWithValue("@ip_adres", ip_adres ?? "");
            komut1.Parameters.AddWithValue("@host_name", host_name ?? "");
            // durum has no null fallback; every caller passes "1" or "0".
            komut1.Parameters.AddWithValue("@durum", durum);
            // The finally block closes baglanti1 even when the insert fails. The exception still
            // propagates to the web method.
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

        //---------------------------------------------------------------------------------------
        //LİSANS-----------------------------------------------------------------------------------------------
        [WebMethod]
        public string lisans_yeni(string k_adi,string pass,string bil_id,string code)
        {
            // The timeout is set on the shared komut, so it remains 60 seconds for later methods
            // of this instance that do not set their own timeout. SqlCommand otherwise defaults to
            // 30 seconds.
            komut.CommandTimeout = 60;
            // Returned unchanged when the batch yields no row.
            string sonuc = "HATA";
            komut.Connection = baglanti;
            // The gate requires the given code to equal ara_code, a personeller row matching the
            // user name and password with y_id=1, and a bilgisayarlar row with this machine id and
            // durum=1. On success, the batch inserts a licence row with a fresh GUID as lisans_key
            // and durum 0, and the row's creator is recorded in yet_p_id. The date and time are
            // stored as dd.MM.yyyy and HH:mm:ss strings. OUTPUT @newid returns the GUID as the
            // single value. Otherwise the batch selects 'HATA'.
            komut.CommandText = "declare @k_adi nvarchar(50)\r\ndeclare @pass nvarchar(50)\r\ndeclare @bil_unq_id nvarchar(50)\r\ndeclare @code nvarchar(50)\r\nset @k_adi='{k_adi}'\r\nset @pass='{pass}'\r\nset @bil_unq_id='{bil_unq_id}'\r\nset @code='{code}'\r\nIF EXISTS(select 1 from personeller,bilgisayarlar where '{ara_code}'=@code and bil_unq_id=@bil_unq_id and k_adi=@k_adi and pass=@pass and y_id=1 and durum=1)\r\nBEGIN\r\ndeclare @newid uniqueidentifier\r\nset @newid=NEWID()\r\ninsert into bilgisayarlar(yet_p_id,kay_tarih,kay_saat,lisans_key,durum) OUTPUT @newid values((select p_id from personeller where k_adi=@k_adi and pass=@pass),FORMAT(GetDate(), 'dd.MM.yyyy'),FORMAT(GetDate(), 'HH:mm:ss'),@newid,0)\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT 'HATA'\r\nEND\r\n";
            komut.CommandText = komut.CommandText.Replace("{k_adi}", tirnak(k_adi));
            komut.CommandText = komut.CommandText.Replace("{pass}", tirnak(pass));
            komut.CommandText = komut.CommandText.Replace("{bil_unq_id}", tirnak(bil_id));
            komut.CommandText = komut.CommandText.Replace("{ara_code}", ara_code);
            komut.CommandText = komut.CommandText.Replace("{code}", tirnak(code));
            baglanti.Open();
            // Only the first column of the first row is read: either the new GUID text or HATA.
            // Closing baglanti below also ends this reader.
            SqlDataReader oku = komut.ExecuteReader();
            if (oku.Read())
            {
                sonuc = oku[0].ToString();
            }
            baglanti.Close();
            // The batch is logged with the password masked, after the connection is closed.
            log_ekle(log_sifresiz(komut.CommandText.ToString(), pass), "WİN LİSANS YENİ", "3");
            return sonuc;
        }

        /// <summary>
        /// Uses the same credential gate as lisans_yeni, but compares code with ara_code inside
        /// SQL. It returns every licence still at durum 0, meaning issued but not yet bound to a
        /// machine. Each row shows the issuer's name, the registration date and time joined by a
        /// space, and the key. When the gate fails, the batch produces no result set, and the
        /// returned table has no columns or rows.
        /// </summary>
        [WebMethod]
        public DataTable lisans_listele(string k_adi, string pass, string bil_id, string code)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @k_adi nvarchar(50)\r\ndeclare @pass nvarchar(50)\r\ndeclare @bil_unq_id nvarchar(50)\r\ndeclare @code nvarchar(50)\r\ndeclare @ara_code nvarchar(50)\r\nset @k_adi='{k_adi}'\r\nset @pass='{pass}'\r\nset @bil_unq_id='{bil_unq_id}'\r\nset @code='{code}'\r\nset @ara_code='{ara_code}'\r\nIF EXISTS(select 1 from personeller,bilgisayarlar where @code=@ara_code and bil_unq_id=@bil_unq_id and k_adi=@k_adi and pass=@pass and y_id=1 and durum=1)\r\nBEGIN\r\nselect (select adi+' '+soyadi from personeller where p_id=yet_p_id) as 'YETKİLİ',kay_tarih+' '+kay_saat as 'LİSANS KAYIT',lisans_key as 'LİSANS' from bilgisayarlar where durum=0\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{k_adi}", tirnak(k_adi));
            komut.CommandText = komut.CommandText.Replace("{pass}", tirnak(pass));
            komut.CommandText = komut.CommandText.Replace("{bil_unq_id}", tirnak(bil_id));
            komut.CommandText = komut.CommandText.Replace("{ara_code}", ara_code);
            komut.CommandText = komut.CommandText.Replace("{code}", tirnak(code));
            baglanti.Open();
            // Fill on a connection that is already open leaves it open, so the explicit Close
            // below is still needed.
            SqlDataAdapter da = new SqlDataAdapter(komut);
            DataTable dt = new DataTable();
            da.Fill(dt);
            baglanti.Close();
            // A DataTable returned from a web method needs a TableName to be serialized as XML.
            dt.TableName = "veri";
            log_ekle(log_sifresiz(komut.CommandText.ToString(), pass), "WİN LİSANS LİSTELE", "3");
            return dt;
        }

        /// <summary>
        /// Binds an unused licence to a machine. The key must exist at durum 0, compared as
        /// nvarchar, and the user name and password must match. If the machine id already has an
        /// active row, the method returns the BU BILGISAYAR KAYDEDILMIS message. Otherwise the
        /// update stores the machine id and the user's p_id in kul_p_id, sets durum=1, and OUTPUT
        /// returns OK. An update matching no row returns an empty result, so the method returns
        /// HATA.
        /// </summary>
        [WebMethod]
        public string bil_kayit(string k_adi, string pass, string lisans_key, string bil_id)
        {
            string sonuc = "HATA";
            komut.Connection = baglanti;
            komut.CommandText = "declare @k_adi nvarchar(50)\r\ndeclare @pass nvarchar(50)\r\ndeclare @bil_unq_id nvarchar(50)\r\ndeclare @code nvarchar(50)\r\ndeclare @lisans_key nvarchar(50)\r\nset @k_adi='{k_adi}'\r\nset @pass='{pass}'\r\nset @bil_unq_id='{bil_unq_id}'\r\nset @lisans_key='{lisans_key}'\r\nIF EXISTS(select 1 from personeller,bilgisayarlar where convert(nvarchar(150),lisans_key)=@lisans_key and k_adi=@k_adi and pass=@pass and durum=0)\r\nBEGIN\r\n\r\nIF EXISTS(select 1 from bilgisayarlar where bil_unq_id=@bil_unq_id and durum=1)\r\nBEGIN\r\nSELECT 'BU BILGISAYAR KAYDEDILMIS'\r\nEND\r\nELSE\r\nBEGIN\r\nupdate bilgisayarlar set bil_unq_id=@bil_unq_id,kul_p_id=(select p_id from personeller where k_adi=@k_adi and pass=@pass),durum=1 OUTPUT 'OK' where lisans_key=@lisans_key\r\nEND\r\n\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT 'HATA'\r\nEND\r\n";
            komut.CommandText = komut.CommandText.Replace("{k_adi}", tirnak(k_adi));
            komut.CommandText = komut.CommandText.Replace("{pass}", tirnak(pass));
            komut.CommandText = komut.CommandText.Replace("{lisans_key}", tirnak(lisans_key));
            komut.CommandText = komut.CommandText.Replace("{bil_unq_id}", tirnak(bil_id));
            baglanti.Open();
            // Any SQL error is reported as HATA. The connection is opened before this block and
            // closed after it.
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
            log_ekle(log_sifresiz(komut.CommandText.ToString(), pass), "WİN BİLG KAYIT", "3");
            return sonuc;
        }

        /// <summary>
        /// Opens a session after checking only the user name and password. Any earlier sessions for
        /// this machine id are first set to durum 1, which ends them. A machine id without an
        /// active bilgisayarlar row is registered on the spot with durum 1. Either path then
        /// inserts a log_session row with a new GUID key, a start of now and an end of now plus
        /// five hours, and OUTPUT returns the key. A start at 22:30 gives an end of 03:30 on the
        /// next date, because DATEADD runs before FORMAT.
        /// </summary>
        [WebMethod]
        public string session_yeni(string k_adi, string pass, string bil_id)
        {
            string sonuc = "HATA";
            komut.Connection = baglanti;
            komut.CommandText = "declare @k_adi nvarchar(50)\r\n declare @pass nvarchar(50)\r\n declare @bil_unq_id nvarchar(50)\r\n declare @newid uniqueidentifier\r\n set @newid=NEWID()\r\n set @k_adi='{k_adi}'\r\n set @pass='{pass}'\r\n set @bil_unq_id='{bil_unq_id}'\r\n IF EXISTS(select 1 from personeller where k_adi=@k_adi and pass=@pass)\r\n BEGIN\r\n IF EXISTS(select 1 from bilgisayarlar where bil_unq_id=@bil_unq_id and durum=1)\r\n BEGIN\r\n update log_session set durum=1 where bil_unq_id=@bil_unq_id\r\n insert into log_session(session_key,p_id,bil_unq_id,ses_bas_tarih,ses_bas_saat,ses_bit_tarih,ses_bit_saat,durum) OUTPUT @newid values(@newid,(select p_id from personeller where k_adi=@k_adi and pass=@pass),@bil_unq_id,FORMAT(GetDate(), 'dd.MM.yyyy'),FORMAT(GetDate(), 'HH:mm:ss'),FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss'),0)\r\n END\r\n ELSE\r\n BEGIN\r\n update log_session set durum=1 where bil_unq_id=@bil_unq_id\r\n insert into bilgisayarlar(yet_p_id,kay_tarih,kay_saat,bil_unq_id,durum) values((select p_id from personeller where k_adi=@k_adi and pass=@pass),FORMAT(GetDate(), 'dd.MM.yyyy'),FORMAT(GetDate(), 'HH:mm:ss'),@bil_unq_id,1)\r\n insert into log_session(session_key,p_id,bil_unq_id,ses_bas_tarih,ses_bas_saat,ses_bit_tarih,ses_bit_saat,durum) OUTPUT @newid values(@newid,(select p_id from personeller where k_adi=@k_adi and pass=@pass),@bil_unq_id,FORMAT(GetDate(), 'dd.MM.yyyy'),FORMAT(GetDate(), 'HH:mm:ss'),FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss'),0)\r\n END\r\n END\r\n ELSE\r\n BEGIN\r\n SELECT 'HATA'\r\n END";
            komut.CommandText = komut.CommandText.Replace("{k_adi}", tirnak(k_adi));
            komut.CommandText = komut.CommandText.Replace("{pass}", tirnak(pass));
            komut.CommandText = komut.CommandText.Replace("{bil_unq_id}", tirnak(bil_id));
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
                // Any SQL failure, including unknown credentials that select HATA, ends with the
                // caller receiving HATA.
                sonuc = "HATA";
            }
            baglanti.Close();
            log_ekle(log_sifresiz(komut.CommandText.ToString(), pass), "WİN YENİ SESSİON", "3");
            return sonuc;
        }


        /// <summary>
        /// Session-gated select. A valid session needs a key with durum 0 whose stored end date and
        /// time, joined and converted to datetime, is not before now. A valid call moves the end to
        /// now plus five hours and runs the composed select. For example, alan1 adi, alan2
        /// personeller and alan3 p_id=5 run select adi from personeller where p_id=5. An expired or
        /// unknown key is set to durum 1, so it cannot become valid again, and the call returns one
        /// row with SONUC = INVALID_SESSION.
        /// </summary>
        [WebMethod]
        public DataTable get_ws_sorgu(string alan1, string alan2, string alan3, string session_key)
        {
            // A 75-second timeout for the composed query. Like the others, it stays on the shared
            // komut.
            komut.CommandTimeout = 75;
            komut.Connection = baglanti;
            // Both sides of the expiry test are converted with convert(datetime) without a style,
            // so the dd.MM.yyyy text is read under the connection's date format setting. The
            // UPDATE statements produce no result set, so Fill receives only the EXEC result or
            // the INVALID_SESSION row.
            komut.CommandText = "declare @session_key nvarchar(50)\r\nset @session_key='{session_key}'\r\nIF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'select {alan1} from {alan2} where {alan3}')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            komut.CommandText = komut.CommandText.Replace("{session_key}", tirnak(session_key));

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
                // The error result has the same single-column SONUC shape as INVALID_SESSION, so
                // clients can test one column for both cases.
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add("HATA");
                dt.TableName = "veri";
            }
            baglanti.Close();

            // Logged without masking: these templates hold no password, only the session key and
            // the composed statement.
            log_ekle(komut.CommandText.ToString(), "WİN SORGU", "3");
            return dt;
        }


        /// <summary>
        /// Same batch and session rules as get_ws_sorgu. The differences are that it logs through
        /// log_ekle2 with the caller's p_id, kaynak and vsk, and that it does not set or reset any
        /// other logging. INVALID_SESSION is a normal result rather than an exception, so it is
        /// logged with durum 1.
        /// </summary>
        [WebMethod]
        public DataTable get_ws_sorgu2(string alan1, string alan2, string alan3, string session_key,string p_id,string kaynak,string vsk)
        {
            komut.CommandTimeout = 75;
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\nset @session_key='{session_key}'\r\nIF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'select {alan1} from {alan2} where {alan3}')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            komut.CommandText = komut.CommandText.Replace("{session_key}", tirnak(session_key));

            DataTable dt = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                // The date and time strings use the same dd.MM.yyyy and HH:mm:ss formats as the
                // database columns. UserHostAddress is the requesting client's address, and
                // GetHostName is the name of the server running this service.
                log_ekle2(komut.CommandText.ToString(),kaynak, "SORGU", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, System.Net.Dns.GetHostName(),"1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add("HATA");
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "SORGU", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, System.Net.Dns.GetHostName(),"0");
            }
            baglanti.Close();

            return dt;
        }


        /// <summary>
        /// Session-gated insert. alan1 is the target, optionally with a column list, and alan2 is
        /// the VALUES content. For example, alan1 t(a,b) and alan2 1,'x' run INSERT INTO t(a,b)
        /// OUTPUT 'OK' VALUES (1,'x'). The OUTPUT column has no name, so the adapter names it
        /// Column1, and one OK row is returned per inserted row. No timeout is set here, so the
        /// value last left on komut applies.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_insert(string alan1,string alan2, string session_key)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\nset @session_key='{session_key}'\r\nIF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'INSERT INTO {alan1} OUTPUT ''OK'' VALUES ({alan2}) ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{session_key}", tirnak(session_key));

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
                dt.Rows.Add("HATA");
                dt.TableName = "veri";
            }
            baglanti.Close();

            log_ekle(komut.CommandText.ToString(), "WİN İNSERT", "3");
            return dt;
        }


        /// <summary>
        /// Insert with the same batch as set_ws_insert, logged per call through log_ekle2 with type
        /// İNSERT and durum 1 on success or 0 after an exception.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_insert2(string alan1, string alan2, string session_key,string p_id,string kaynak,string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\nset @session_key='{session_key}'\r\nIF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'INSERT INTO {alan1} OUTPUT ''OK'' VALUES ({alan2}) ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{session_key}", tirnak(session_key));

            DataTable dt = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "İNSERT", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, System.Net.Dns.GetHostName(),"1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add("HATA");
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "İNSERT", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, System.Net.Dns.GetHostName(), "0");
            }
            baglanti.Close();

            return dt;
        }


        /// <summary>
        /// Session-gated delete: DELETE FROM alan1 OUTPUT 'OK' WHERE alan2. The result holds one OK
        /// row per deleted row. For example, three matches give three rows, and no match gives a
        /// table with the column but no rows.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_delete(string alan1, string alan2, string session_key)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\nset @session_key='{session_key}'\r\nIF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'DELETE FROM {alan1} OUTPUT ''OK'' WHERE {alan2} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{session_key}", tirnak(session_key));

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
                dt.Rows.Add("HATA");
                dt.TableName = "veri";
            }
            baglanti.Close();

            log_ekle(komut.CommandText.ToString(), "WİN DELETE", "3");
            return dt;
        }


        /// <summary>
        /// Delete with the same batch as set_ws_delete, logged through log_ekle2 with type DELETE
        /// and a 1 or 0 status.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_delete2(string alan1, string alan2, string session_key,string p_id, string kaynak, string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\nset @session_key='{session_key}'\r\nIF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'DELETE FROM {alan1} OUTPUT ''OK'' WHERE {alan2} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{session_key}", tirnak(session_key));

            DataTable dt = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "DELETE", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, System.Net.Dns.GetHostName(),"1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add("HATA");
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "DELETE", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, System.Net.Dns.GetHostName(), "0");
            }
            baglanti.Close();

            return dt;
        }


        /// <summary>
        /// Insert where alan2 supplies the whole row source after OUTPUT 'OK'. This lets one call
        /// insert several rows. For example, alan2 VALUES (1,'a'),(2,'b') inserts two rows and
        /// returns two OK rows. A SELECT ... source works in the same place.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_insert_paket(string alan1, string alan2, string session_key)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\nset @session_key='{session_key}'\r\nIF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'INSERT INTO {alan1} OUTPUT ''OK'' {alan2} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{session_key}", tirnak(session_key));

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
                dt.Rows.Add("HATA");
                dt.TableName = "veri";
            }
            baglanti.Close();

            log_ekle(komut.CommandText.ToString(), "WİN İNSERT PAKET", "3");
            return dt;
        }


        /// <summary>
        /// Multi-row insert with the same batch as set_ws_insert_paket, logged through log_ekle2
        /// with type İNSERT PAKET.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_insert_paket2(string alan1, string alan2, string session_key, string p_id, string kaynak, string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\nset @session_key='{session_key}'\r\nIF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'INSERT INTO {alan1} OUTPUT ''OK'' {alan2} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{session_key}", tirnak(session_key));

            DataTable dt = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "İNSERT PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, System.Net.Dns.GetHostName(),"1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add("HATA");
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "İNSERT PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, System.Net.Dns.GetHostName(), "0");
            }
            baglanti.Close();

            return dt;
        }


        /// <summary>
        /// Session-gated update: update alan1 set alan2 OUTPUT 'OK' where alan3. alan2 is the full
        /// set list, for example a=1,b='x'. The result holds one OK row per updated row.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_update(string alan1, string alan2, string alan3, string session_key)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\nset @session_key='{session_key}'\r\nIF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'update {alan1} set {alan2} OUTPUT ''OK'' where {alan3} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            komut.CommandText = komut.CommandText.Replace("{session_key}", tirnak(session_key));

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
                dt.Rows.Add("HATA");
                dt.TableName = "veri";
            }
            baglanti.Close();

            log_ekle(komut.CommandText.ToString(), "WİN UPDATE", "3");
            return dt;
        }


        /// <summary>
        /// Update with the same batch as set_ws_update, logged through log_ekle2 with type UPDATE
        /// and a 1 or 0 status.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_update2(string alan1, string alan2, string alan3, string session_key,string p_id,string kaynak,string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\nset @session_key='{session_key}'\r\nIF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'update {alan1} set {alan2} OUTPUT ''OK'' where {alan3} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            komut.CommandText = komut.CommandText.Replace("{session_key}", tirnak(session_key));

            DataTable dt = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "UPDATE", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, System.Net.Dns.GetHostName(),"1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add("HATA");
                dt.TableName = "veri";
                log_ekle2(komut.CommandText.ToString(), kaynak, "UPDATE", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, System.Net.Dns.GetHostName(), "0");
            }
            baglanti.Close();

            return dt;
        }


        /// <summary>
        /// Sets a single column, alan2, through a CASE expression whose WHEN branches come from
        /// alan3. ELSE alan2 keeps the current value for rows no branch matches. For example, alan1
        /// urunler, alan2 fiyat, alan3 WHEN id=1 THEN 10 WHEN id=2 THEN 20, and alan4 id in (1,2)
        /// update two rows and return two OK rows.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_update_paket(string alan1, string alan2, string alan3, string alan4, string session_key)
        {
            komut.Connection = baglanti;
            // alan2 appears twice in the text, as the target column and as the ELSE value, so it
            // must be a plain column name.
            komut.CommandText = "declare @session_key nvarchar(50)\r\nset @session_key='{session_key}'\r\nIF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'update {alan1} set {alan2}= case {alan3} ELSE {alan2} end OUTPUT ''OK'' where {alan4} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            komut.CommandText = komut.CommandText.Replace("{alan4}", tirnak(alan4));
            komut.CommandText = komut.CommandText.Replace("{session_key}", tirnak(session_key));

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
                dt.Rows.Add("HATA");
                dt.TableName = "veri";
            }
            baglanti.Close();

            log_ekle(komut.CommandText.ToString(), "WİN UPDATE PAKET", "3");
            return dt;
        }


        /// <summary>
        /// CASE-based update with the same batch as set_ws_update_paket, logged through log_ekle2
        /// with type UPDATE PAKET.
        /// </summary>
        [WebMethod]
        public DataTable set_ws_update_paket2(string alan1, string alan2, string alan3, string alan4, string session_key,string p_id,string kaynak,string vsk)
        {
            komut.Connection = baglanti;
            komut.CommandText = "declare @session_key nvarchar(50)\r\nset @session_key='{session_key}'\r\nIF EXISTS(select 1 from log_session where session_key=@session_key and durum=0 and convert(datetime,FORMAT(GetDate(), 'dd.MM.yyyy HH:mm:ss'))<=convert(datetime,ses_bit_tarih+' '+ses_bit_saat))\r\nBEGIN\r\nupdate log_session set ses_bit_tarih=FORMAT(DATEADD(hour,5,GetDate()), 'dd.MM.yyyy'),ses_bit_saat=FORMAT(DATEADD(hour,5,GetDate()), 'HH:mm:ss') where session_key=@session_key\r\nEXEC(N'update {alan1} set {alan2}= case {alan3} ELSE {alan2} end OUTPUT ''OK'' where {alan4} ')\r\nEND\r\nELSE\r\nBEGIN\r\nupdate log_session set durum=1 where session_key=@session_key\r\nselect 'INVALID_SESSION' AS 'SONUC'\r\nEND";
            komut.CommandText = komut.CommandText.Replace("{alan1}", tirnak(alan1));
            komut.CommandText = komut.CommandText.Replace("{alan2}", tirnak(alan2));
            komut.CommandText = komut.CommandText.Replace("{alan3}", tirnak(alan3));
            komut.CommandText = komut.CommandText.Replace("{alan4}", tirnak(alan4));
            komut.CommandText = komut.CommandText.Replace("{session_key}", tirnak(session_key));

            DataTable dt = new DataTable();
            baglanti.Open();
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(komut);
                da.Fill(dt);
                dt.TableName = "veri";
                // On success the status is 1 even when the session was invalid, because
                // INVALID_SESSION is returned as data rather than thrown.
                log_ekle2(komut.CommandText.ToString(), kaynak, "UPDATE PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, System.Net.Dns.GetHostName(),"1");
            }
            catch (Exception)
            {
                dt.Columns.Add("SONUC", typeof(string));
                dt.Rows.Add("HATA");
                dt.TableName = "veri";
                // Logged with status 0 after any exception from Fill or from the success-path log
                // call.
                log_ekle2(komut.CommandText.ToString(), kaynak, "UPDATE PAKET", p_id, session_key, vsk, DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm:ss"), HttpContext.Current.Request.UserHostAddress, System.Net.Dns.GetHostName(), "0");
            }
            baglanti.Close();

            return dt;
        }
    }


}
