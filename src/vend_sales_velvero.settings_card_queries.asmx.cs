/*
 * Serves ASMX web methods to devices: settings replies looked up by MAC address and password, and
 * card balance or flag queries looked up by a card identifier. Each method fills a T-SQL template
 * by string replacement. Every caller value first passes through one of three private escapers:
 * quoted text, bare number or LIKE pattern. The batch then runs through GetDataTable_velvero (one
 * method uses GetDataTable_testdb), and the method returns the first cell of the first row as a
 * plain string. Settings methods insert a log row of the reply before selecting it, and the newer
 * card queries stamp the member row with the querying device. Exceptions are caught and reported
 * as "HATA", with the exception text in one variant.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Http.Formatting;
using Newtonsoft.Json.Linq;
using System.Net.Security;
using System.ServiceModel.Channels;

namespace ws_otomat_uygulama
{
    public partial class vend_sales_velvero : System.Web.Services.WebService
    {
        /// <summary>
        /// Prepares a value for a single-quoted T-SQL literal by doubling each apostrophe, so
        /// O'Neil becomes O''Neil. A null input returns null, and string.Replace with a null
        /// replacement removes the placeholder, so a missing argument ends up as an empty literal
        /// ''.
        /// </summary>
        private static string sql_metin(string deger)
        {
            return deger == null ? null : deger.Replace("'", "''");
        }

        /// <summary>
        /// Returns the caller's own text, trimmed, when it parses as a decimal under invariant
        /// culture with NumberStyles.Float (sign, decimal point, exponent, surrounding spaces), and
        /// the bare keyword NULL otherwise. The original text is kept rather than the parsed
        /// number, so " 1e3 " becomes 1e3, while "1,5", "abc", empty and null all become NULL. It
        /// is used only for placeholders that sit unquoted in the SQL.
        /// </summary>
        private static string sql_sayi(string deger)
        {
            decimal sayi;
            return decimal.TryParse(deger, NumberStyles.Float, CultureInfo.InvariantCulture, out sayi) ? deger.Trim() : "NULL";
        }

        /// <summary>
        /// Escapes a value for use inside a LIKE pattern and then inside a quoted literal. The
        /// opening bracket is wrapped first so the brackets added later for % and _ are not escaped
        /// a second time: a_b%[ becomes a[_]b[%][[] before its apostrophes are doubled. After this
        /// only wildcards written into a template itself act as wildcards.
        /// </summary>
        private static string sql_like(string deger)
        {
            return deger == null ? null : sql_metin(deger.Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]"));
        }

        /// <summary>
        /// Records a location for the device, then returns the settings reply for the given MAC.
        /// The location update runs as its own database call before the settings batch. If it
        /// throws, the catch returns "HATA", and neither the settings log row nor the reply is
        /// produced. From there on the flow matches chk_settings_yeni_m, except that errors return
        /// plain "HATA".
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni_m_loc(string tel_mac, string mac, string pass, string vsk)
        {
            List<get_ws_login_model> m_ws = new List<get_ws_login_model>();
            m_ws.Clear();
            try
            {
                // Sets cihaz_konum on the cihazlar row whose cihaz_id comes from the newest
                // telemetri_durum row for this MAC, where newest means the latest kay_tarih and
                // kay_Saat joined and converted to datetime. When no telemetri_durum row matches,
                // the subquery yields NULL and no row is updated. The GetLocationInfo result is
                // quote-escaped like caller text.
                string settings = db.GetDataTable_velvero("update cihazlar set cihaz_konum='" + sql_metin(GetLocationInfo()) + "' where cihazlar.cihaz_id=(select top 1 telemetri_durum.cihaz_id from telemetri_durum where mac_adres='" + sql_metin(mac) + "' order by convert(datetime,kay_tarih+' '+kay_Saat) desc)").ToString();

                // A telemetri_ayar row for the MAC counts as matched when its tel_pass equals pass
                // or its gonder_update is 1. Matched: a log row carrying that row's tel_id is
                // inserted, then the same reply string is selected. Not matched: a log row with
                // tel_id 0 and a fixed default reply beginning with -1 is inserted, and that fixed
                // reply is selected. Fields are joined by the literal markers {01} to {17}; no
                // Replace call targets them, so they stay in the text as written.
                string strsql = "IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))\r\n"
                                + "BEGIN\r\n"
                                + "insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk,tel_mac_adres) values("
                                + "(select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac}',\r\n"
                                + "(SELECT \r\n"
                                + "convert(nvarchar(20),tel_durum)+'{01}'+\r\n"
                                + "convert(nvarchar(20),bid)+'{02}'+\r\n"
                                + "convert(nvarchar(20),da)+'{03}'+\r\n"
                                + "convert(nvarchar(20),mpmi)+'{04}'+\r\n"
                                + "service_ip1+'{05}'+\r\n"
                                + "service_ip2+'{06}'+\r\n"
                                + "convert(nvarchar(20),card_durum)+'{07}'+\r\n"
                                + "convert(nvarchar(20),ap_durum)+'{08}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\n"
                                + "convert(nvarchar(20),cihaz_id)+'{15}'+\r\n"
                                + "(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\n"
                                + "convert(nvarchar(max),serviceName)+'{17}'+\r\n"
                                + "convert(nvarchar(20),tel_pass)\r\n"
                                + "\r\n"
                                + "from telemetri_ayar where mac_adres='{mac}'),'{vsk}','{tel_mac_adres}')\r\n"
                                + "\r\n"
                                + "SELECT \r\n"
                                + "convert(nvarchar(20),tel_durum)+'{01}'+\r\n"
                                + "convert(nvarchar(20),bid)+'{02}'+\r\n"
                                + "convert(nvarchar(20),da)+'{03}'+\r\n"
                                + "convert(nvarchar(20),mpmi)+'{04}'+\r\n"
                                + "service_ip1+'{05}'+\r\n"
                                + "service_ip2+'{06}'+\r\n"
                                + "convert(nvarchar(20),card_durum)+'{07}'+\r\n"
                                + "convert(nvarchar(20),ap_durum)+'{08}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\n"
                                + "convert(nvarchar(20),cihaz_id)+'{15}'+\r\n"
                                + "(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\n"
                                + "convert(nvarchar(max),serviceName)+'{17}'+\r\n"
                                + "convert(nvarchar(20),tel_pass)\r\n"
                                + "\r\n"
                                + "from telemetri_ayar where mac_adres='{mac}'\r\n"
                                + "\r\n"
                                + "END\r\n"
                                + "ELSE\r\n"
                                + "BEGIN\r\n"
                                + "insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk,tel_mac_adres) values"
                                + "(0,convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac}',\r\n"
                                + "(\r\n"
                                + "select\r\n"
                                + "'-1{01}'+\r\n"
                                + "'1{02}'+\r\n"
                                + "'0{03}'+\r\n"
                                + "'0{04}'+\r\n"
                                + "'ws.vending.example{05}'+\r\n"
                                + "'2{06}'+\r\n"
                                + "'0{07}'+\r\n"
                                + "'0{08}'+\r\n"
                                + "'1990{09}'+\r\n"
                                + "'01{10}'+\r\n"
                                + "'01{11}'+\r\n"
                                + "'00{12}'+\r\n"
                                + "'00{13}'+\r\n"
                                + "'00{14}'+\r\n"
                                + "'0{15}'+\r\n"
                                + "'0{16}'+\r\n"
                                + "'vend_sales_velvero.asmx{17}'+\r\n"
                                + "'0'\r\n"
                                + "),'{vsk}','{tel_mac_adres}')\r\n"
                                + "\r\n"
                                + "select\r\n"
                                + "'-1{01}'+\r\n"
                                + "'1{02}'+\r\n"
                                + "'0{03}'+\r\n"
                                + "'0{04}'+\r\n"
                                + "'ws.vending.example{05}'+\r\n"
                                + "'2{06}'+\r\n"
                                + "'0{07}'+\r\n"
                                + "'0{08}'+\r\n"
                                + "'1990{09}'+\r\n"
                                + "'01{10}'+\r\n"
                                + "'01{11}'+\r\n"
                                + "'00{12}'+\r\n"
                                + "'00{13}'+\r\n"
                                + "'00{14}'+\r\n"
                                + "'0{15}'+\r\n"
                                + "'0{16}'+\r\n"
                                + "'vend_sales_velvero.asmx{17}'+\r\n"
                                + "'0'\r\n"
                                + "\r\n"
                                + "\r\n"
                                + "END";

                strsql = strsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strsql = strsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // The client address comes from the current HTTP request, so this needs
                // HttpContext.Current to be set; outside a request the resulting null reference
                // ends in the catch.
                strsql = strsql.Replace("{ip_adres}", sql_metin(HttpContext.Current.Request.UserHostAddress));
                strsql = strsql.Replace("{tel_mac_adres}", sql_metin(tel_mac));
                // {mac} occurs many times in the template and Replace substitutes every one, so
                // the existence check, the tel_id lookup, the logged MAC and the reply query all
                // use the same escaped value.
                strsql = strsql.Replace("{mac}", sql_metin(mac));
                strsql = strsql.Replace("{pass}", sql_metin(pass));
                // Order matters here: the quoted '{vsk}' that fills the log's vsk column is
                // replaced first with the escaped text, and only then are the bare {vsk} tokens
                // given the numeric form. Swapping the two lines would let the generic Replace
                // fill the quoted slot too, logging 'NULL' for a non-numeric version.
                strsql = strsql.Replace("'{vsk}'", "'" + sql_metin(vsk) + "'");
                // The bare {vsk} sits in firmware_vsk>{vsk}, so the stored firmware_vsk is
                // returned only when it is greater than the caller's version, otherwise 0. With
                // firmware_vsk 14, vsk "12" gives 14 and vsk "14" gives 0. A non-numeric vsk
                // becomes NULL, the comparison is not true, and the field is 0.
                strsql = strsql.Replace("{vsk}", sql_sayi(vsk));
                // Only the first column of the first returned row is used; an empty table makes
                // Rows[0] throw, which the catch turns into "HATA".
                string sonuc = db.GetDataTable_velvero(strsql).Rows[0][0].ToString();
                return sonuc;
            }
            catch (Exception e)
            {
                // Failures from the location update, the SQL text or the database call all
                // collapse into this one reply, with no detail.
                return "HATA";
            }
        }
        /// <summary>
        /// Same matching, logging and reply as chk_settings_yeni_m_loc, without the location
        /// update. tel_mac is written only into the log's tel_mac_adres column and does not affect
        /// which row matches or what is returned.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni_m(string tel_mac, string mac, string pass, string vsk)
        {
            List<get_ws_login_model> m_ws = new List<get_ws_login_model>();
            m_ws.Clear();
            try
            {
                // Reply fields in order: tel_durum, bid, da, mpmi, service_ip1, service_ip2,
                // card_durum, ap_durum, six date and time parts, cihaz_id, the firmware field,
                // serviceName and tel_pass, eighteen in all. The date parts cut GETDATE() text in
                // style 104 (dd.mm.yyyy) at characters 7–10, 4–5 and 1–2 for year, month and day.
                // They cut style 8 (hh:mi:ss) at 1–2, 4–5 and 7–8 for hour, minute and second.
                string strsql = "IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))\r\n"
                                + "BEGIN\r\n"
                                + "insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk,tel_mac_adres) values("
                                + "(select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac}',\r\n"
                                + "(SELECT \r\n"
                                + "convert(nvarchar(20),tel_durum)+'{01}'+\r\n"
                                + "convert(nvarchar(20),bid)+'{02}'+\r\n"
                                + "convert(nvarchar(20),da)+'{03}'+\r\n"
                                + "convert(nvarchar(20),mpmi)+'{04}'+\r\n"
                                + "service_ip1+'{05}'+\r\n"
                                + "service_ip2+'{06}'+\r\n"
                                + "convert(nvarchar(20),card_durum)+'{07}'+\r\n"
                                + "convert(nvarchar(20),ap_durum)+'{08}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\n"
                                + "convert(nvarchar(20),cihaz_id)+'{15}'+\r\n"
                                + "(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\n"
                                + "convert(nvarchar(max),serviceName)+'{17}'+\r\n"
                                + "convert(nvarchar(20),tel_pass)\r\n"
                                + "\r\n"
                                + "from telemetri_ayar where mac_adres='{mac}'),'{vsk}','{tel_mac_adres}')\r\n"
                                + "\r\n"
                                + "SELECT \r\n"
                                + "convert(nvarchar(20),tel_durum)+'{01}'+\r\n"
                                + "convert(nvarchar(20),bid)+'{02}'+\r\n"
                                + "convert(nvarchar(20),da)+'{03}'+\r\n"
                                + "convert(nvarchar(20),mpmi)+'{04}'+\r\n"
                                + "service_ip1+'{05}'+\r\n"
                                + "service_ip2+'{06}'+\r\n"
                                + "convert(nvarchar(20),card_durum)+'{07}'+\r\n"
                                + "convert(nvarchar(20),ap_durum)+'{08}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\n"
                                + "convert(nvarchar(20),cihaz_id)+'{15}'+\r\n"
                                + "(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\n"
                                + "convert(nvarchar(max),serviceName)+'{17}'+\r\n"
                                + "convert(nvarchar(20),tel_pass)\r\n"
                                + "\r\n"
                                + "from telemetri_ayar where mac_adres='{mac}'\r\n"
                                + "\r\n"
                                + "END\r\n"
                                + "ELSE\r\n"
                                + "BEGIN\r\n"
                                + "insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk,tel_mac_adres) values"
                                + "(0,convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac}',\r\n"
                                + "(\r\n"
                                + "select\r\n"
                                + "'-1{01}'+\r\n"
                                + "'1{02}'+\r\n"
                                + "'0{03}'+\r\n"
                                + "'0{04}'+\r\n"
                                + "'ws.vending.example{05}'+\r\n"
                                + "'2{06}'+\r\n"
                                + "'0{07}'+\r\n"
                                + "'0{08}'+\r\n"
                                + "'1990{09}'+\r\n"
                                + "'01{10}'+\r\n"
                                + "'01{11}'+\r\n"
                                + "'00{12}'+\r\n"
                                + "'00{13}'+\r\n"
                                + "'00{14}'+\r\n"
                                + "'0{15}'+\r\n"
                                + "'0{16}'+\r\n"
                                + "'vend_sales_velvero.asmx{17}'+\r\n"
                                + "'0'\r\n"
                                + "),'{vsk}','{tel_mac_adres}')\r\n"
                                + "\r\n"
                                + "select\r\n"
                                + "'-1{01}'+\r\n"
                                + "'1{02}'+\r\n"
                                + "'0{03}'+\r\n"
                                + "'0{04}'+\r\n"
                                + "'ws.vending.example{05}'+\r\n"
                                + "'2{06}'+\r\n"
                                + "'0{07}'+\r\n"
                                + "'0{08}'+\r\n"
                                + "'1990{09}'+\r\n"
                                + "'01{10}'+\r\n"
                                + "'01{11}'+\r\n"
                                + "'00{12}'+\r\n"
                                + "'00{13}'+\r\n"
                                + "'00{14}'+\r\n"
                                + "'0{15}'+\r\n"
                                + "'0{16}'+\r\n"
                                + "'vend_sales_velvero.asmx{17}'+\r\n"
                                + "'0'\r\n"
                                + "\r\n"
                                + "\r\n"
                                + "END";

                strsql = strsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strsql = strsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                strsql = strsql.Replace("{ip_adres}", sql_metin(HttpContext.Current.Request.UserHostAddress));
                strsql = strsql.Replace("{tel_mac_adres}", sql_metin(tel_mac));
                strsql = strsql.Replace("{mac}", sql_metin(mac));
                // pass takes part only in the existence check. When gonder_update is 1 the row
                // matches whatever password is sent, and the reply then carries the stored
                // tel_pass as its last field.
                strsql = strsql.Replace("{pass}", sql_metin(pass));
                // As in the _loc variant, the quoted vsk slot is filled before the bare ones so
                // the log column keeps the caller's text.
                strsql = strsql.Replace("'{vsk}'", "'" + sql_metin(vsk) + "'");
                strsql = strsql.Replace("{vsk}", sql_sayi(vsk));
                // The log insert and the reply SELECT read the same telemetri_ayar columns in one
                // batch, so the logged ayar_log text matches the returned string. The exception is
                // the time parts, which GETDATE() evaluates per statement.
                string sonuc = db.GetDataTable_velvero(strsql).Rows[0][0].ToString();
                return sonuc;
            }
            catch (Exception e)
            {
                // The caller receives "HATA " followed by the exception's ToString, which includes
                // its type, message and stack trace.
                return "HATA "+e;
            }
        }

        /// <summary>
        /// Older form of the settings reply. It takes no tel_mac and writes no tel_mac_adres log
        /// column. It stops at marker {16}, so serviceName is absent and tel_pass follows the
        /// firmware field directly, seventeen fields in all. Matching, logging and the default
        /// reply otherwise work as in the newer variants.
        /// </summary>
        [WebMethod]
        public string chk_settings(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> m_ws = new List<get_ws_login_model>();
            m_ws.Clear();
            try
            {
                string strsql = "IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))\r\n"
                                + "BEGIN\r\n"
                                + "insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values("
                                + "(select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac}',\r\n"
                                + "(SELECT \r\n"
                                + "convert(nvarchar(20),tel_durum)+'{01}'+\r\n"
                                + "convert(nvarchar(20),bid)+'{02}'+\r\n"
                                + "convert(nvarchar(20),da)+'{03}'+\r\n"
                                + "convert(nvarchar(20),mpmi)+'{04}'+\r\n"
                                + "service_ip1+'{05}'+\r\n"
                                + "service_ip2+'{06}'+\r\n"
                                + "convert(nvarchar(20),card_durum)+'{07}'+\r\n"
                                + "convert(nvarchar(20),ap_durum)+'{08}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\n"
                                + "convert(nvarchar(20),cihaz_id)+'{15}'+\r\n"
                                + "(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\n"
                                + "convert(nvarchar(20),tel_pass)\r\n"
                                + "\r\n"
                                + "from telemetri_ayar where mac_adres='{mac}'),'{vsk}')\r\n"
                                + "\r\n"
                                + "SELECT \r\n"
                                + "convert(nvarchar(20),tel_durum)+'{01}'+\r\n"
                                + "convert(nvarchar(20),bid)+'{02}'+\r\n"
                                + "convert(nvarchar(20),da)+'{03}'+\r\n"
                                + "convert(nvarchar(20),mpmi)+'{04}'+\r\n"
                                + "service_ip1+'{05}'+\r\n"
                                + "service_ip2+'{06}'+\r\n"
                                + "convert(nvarchar(20),card_durum)+'{07}'+\r\n"
                                + "convert(nvarchar(20),ap_durum)+'{08}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\n"
                                + "SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\n"
                                + "convert(nvarchar(20),cihaz_id)+'{15}'+\r\n"
                                + "(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\n"
                                + "convert(nvarchar(20),tel_pass)\r\n"
                                + "\r\n"
                                + "from telemetri_ayar where mac_adres='{mac}'\r\n"
                                + "\r\n"
                                + "END\r\n"
                                + "ELSE\r\n"
                                + "BEGIN\r\n"
                                + "insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values"
                                + "(0,convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac}',\r\n"
                                + "(\r\n"
                                + "select\r\n"
                                + "'-1{01}'+\r\n"
                                + "'1{02}'+\r\n"
                                + "'0{03}'+\r\n"
                                + "'0{04}'+\r\n"
                                + "'ws.vending.example{05}'+\r\n"
                                + "'2{06}'+\r\n"
                                + "'0{07}'+\r\n"
                                + "'0{08}'+\r\n"
                                + "'1990{09}'+\r\n"
                                + "'01{10}'+\r\n"
                                + "'01{11}'+\r\n"
                                + "'00{12}'+\r\n"
                                + "'00{13}'+\r\n"
                                + "'00{14}'+\r\n"
                                + "'0{15}'+\r\n"
                                + "'0{16}'+\r\n"
                                + "'0'\r\n"
                                + "),'{vsk}')\r\n"
                                + "\r\n"
                                + "select\r\n"
                                + "'-1{01}'+\r\n"
                                + "'1{02}'+\r\n"
                                + "'0{03}'+\r\n"
                                + "'0{04}'+\r\n"
                                + "'ws.vending.example{05}'+\r\n"
                                + "'2{06}'+\r\n"
                                + "'0{07}'+\r\n"
                                + "'0{08}'+\r\n"
                                + "'1990{09}'+\r\n"
                                + "'01{10}'+\r\n"
                                + "'01{11}'+\r\n"
                                + "'00{12}'+\r\n"
                                + "'00{13}'+\r\n"
                                + "'00{14}'+\r\n"
                                + "'0{15}'+\r\n"
                                + "'0{16}'+\r\n"
                                + "'0'\r\n"
                                + "\r\n"
                                + "\r\n"
                                + "END";

                strsql = strsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strsql = strsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                strsql = strsql.Replace("{ip_adres}", sql_metin(HttpContext.Current.Request.UserHostAddress));
                strsql = strsql.Replace("{mac}", sql_metin(mac));
                strsql = strsql.Replace("{pass}", sql_metin(pass));
                // The quoted vsk slot is filled before the bare firmware comparison for the same
                // reason as in the newer variants.
                strsql = strsql.Replace("'{vsk}'", "'" + sql_metin(vsk) + "'");
                strsql = strsql.Replace("{vsk}", sql_sayi(vsk));
                // The reply is the first cell of the first row; an empty result throws and becomes
                // "HATA".
                string sonuc = db.GetDataTable_velvero(strsql).Rows[0][0].ToString();
                return sonuc;
            }
            catch (Exception e)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Looks up an RF card by its hex id in rf_kartlar. A known card returns balance, y_id and
        /// name separated by commas, with ISIMSIZ KART standing in for a null name. An unknown card
        /// is inserted with y_id 0, balance 500 and name YENİ KART, and that call returns "HATA".
        /// The next call with the same hex finds the new row and returns its balance.
        /// </summary>
        [WebMethod]
        public string q_rf_kart(string kart_hex, string kart_dec)
        {
            List<get_ws_login_model> m_ws = new List<get_ws_login_model>();
            m_ws.Clear();
            try
            {
                // kart_hex and kart_dec are escaped and concatenated straight into the insert
                // while the template is built; the {kart_hex} placeholders in the check and the
                // lookup are filled afterwards.
                string strsql = "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')\r\n"
                                + "BEGIN\r\n"
                                + "SELECT CONVERT(NVARCHAR(20),bakiye)+','+convert(nvarchar(20),y_id)+','+ISNULL(adi_soyadi,'ISIMSIZ KART') from rf_kartlar where kart_hex='{kart_hex}'\r\n"
                                + "END\r\n"
                                + "ELSE\r\n"
                                + "BEGIN\r\n"
                                + "insert into rf_kartlar(kart_hex,kart_dec,y_id,bakiye,adi_soyadi) values('" + sql_metin(kart_hex) + "','" + sql_metin(kart_dec) + "',0,500,'YENİ KART') SELECT 'HATA' END";

                strsql = strsql.Replace("{kart_hex}", sql_metin(kart_hex));

                // In the insert branch the batch ends with SELECT 'HATA', so the first cell is
                // that text rather than card data.
                string sonuc = db.GetDataTable_velvero(strsql).Rows[0][0].ToString();
                return sonuc;
            }
            catch (Exception e)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Card balance query tied to one device. Every call first inserts a log_bakiye_sorgu row.
        /// An active member whose cardhex matches then gets "OK,balance,uye_id,tip1,tip2", provided
        /// the member was last queried by this same device or more than 3 seconds ago. A match held
        /// by another device within that window gives "GECHATA", and no active match gives "HATA".
        /// A successful reply stamps the member with the current time and this device, which is
        /// what holds it against other devices.
        /// </summary>
        [WebMethod]
        public string kart_sorgulaYeni_calratro(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> m_ws = new List<get_ws_login_model>();
            m_ws.Clear();
            try
            {
                // The balance is clamped at 0, multiplied by 100 and converted to decimal(18,0),
                // which rounds; bakiye 12.5 gives OK,1250,… @sonuc is nvarchar(20), so a longer
                // reply is cut to 20 characters. @kartno is nvarchar(20) as well, so an escaped
                // card id longer than that is truncated before the LIKE. A null sorgu_tarih is
                // replaced by a fixed past date, so a card that was never queried passes the time
                // check.
                string strsql = "declare @cihazid nvarchar(20)\r\n"
                                + "declare @kartno nvarchar(20)\r\n"
                                + "declare @sonuc nvarchar(20)\r\n"
                                + "\r\n"
                                + "set @cihazid='{cihazid}'\r\n"
                                + "set @kartno='{kartid}'\r\n"
                                + "set @sonuc=''\r\n"
                                + "insert into log_bakiye_sorgu(uye_id,kart_id,kayit_tarih,kayit_saat,oto_id) values(0,'{kartid}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),{cihazid})\r\n"
                                + "\r\n"
                                + "SELECT @sonuc=isnull((select 'OK,'+CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye<=0 then 0 else bakiye end)*100))+','+ISNULL(convert(nvarchar(20),uye_id),'0')+','+convert(nvarchar(20),isnull(tip1,0))+','+convert(nvarchar(20),isnull(tip2,0)) from uyeler where uye_durum=1 and cardhex like @kartno and\r\n"
                                + "(sorgu_cihaz_id=@cihazid or datediff(second,convert(datetime,isnull(sorgu_tarih,'01.05.2022')),convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108))>3)),isnull((select 'GECHATA' from uyeler where uye_durum=1 and cardhex like @kartno),'HATA'))\r\n"
                                + "\r\n"
                                + "if @sonuc!='HATA' and @sonuc!='GECHATA'\r\n"
                                + "begin\r\n"
                                + "update uyeler set sorgu_tarih=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108),sorgu_cihaz_id=@cihazid output @sonuc where uye_durum=1 and cardhex like @kartno\r\n"
                                + "end\r\n"
                                + "else\r\n"
                                + "begin\r\n"
                                + "select @sonuc\r\n"
                                + "end";

                // The quoted '{cihazid}' that sets @cihazid is filled first with escaped text. The
                // bare {cihazid} left in the log's oto_id slot then gets the numeric form, so a
                // non-numeric cihaz_id logs NULL there while @cihazid still holds the text.
                strsql = strsql.Replace("'{cihazid}'", "'" + sql_metin(cihaz_id) + "'");
                strsql = strsql.Replace("{cihazid}", sql_sayi(cihaz_id));
                // The @kartno assignment is replaced first so it receives the LIKE-escaped id. The
                // remaining '{kartid}' in the log insert then receives the plain escaped id.
                // Reversing the two lines would let the generic Replace fill the @kartno slot
                // without LIKE escaping.
                strsql = strsql.Replace("@kartno='{kartid}'", "@kartno='" + sql_like(kartid) + "'");
                strsql = strsql.Replace("{kartid}", sql_metin(kartid));

                // On success the reply comes back through the UPDATE's OUTPUT clause, one row per
                // updated member; otherwise the final SELECT returns GECHATA or HATA. If more than
                // one active member matches, the scalar subquery raises an error that reaches the
                // catch and becomes "HATA".
                string sonuc = db.GetDataTable_velvero(strsql).Rows[0][0].ToString();
                return sonuc;
            }
            catch (Exception e)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same flow as kart_sorgulaYeni_calratro with two differences. The balance is multiplied
        /// by 9999 instead of 100, so bakiye 2 gives OK,19998,… Another device's hold lasts 90
        /// seconds instead of 3.
        /// </summary>
        [WebMethod]
        public string kart_sorgulaYeni_alnotec(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> m_ws = new List<get_ws_login_model>();
            m_ws.Clear();
            try
            {
                string strsql = "declare @cihazid nvarchar(20)\r\n"
                                + "declare @kartno nvarchar(20)\r\n"
                                + "declare @sonuc nvarchar(20)\r\n"
                                + "\r\n"
                                + "set @cihazid='{cihazid}'\r\n"
                                + "set @kartno='{kartid}'\r\n"
                                + "set @sonuc=''\r\n"
                                + "insert into log_bakiye_sorgu(uye_id,kart_id,kayit_tarih,kayit_saat,oto_id) values(0,'{kartid}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),{cihazid})\r\n"
                                + "\r\n"
                                + "SELECT @sonuc=isnull((select 'OK,'+CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye<=0 then 0 else bakiye end)*9999))+','+ISNULL(convert(nvarchar(20),uye_id),'0')+','+convert(nvarchar(20),isnull(tip1,0))+','+convert(nvarchar(20),isnull(tip2,0)) from uyeler where uye_durum=1 and cardhex like @kartno and\r\n"
                                + "(sorgu_cihaz_id=@cihazid or datediff(second,convert(datetime,isnull(sorgu_tarih,'01.05.2022')),convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108))>90)),isnull((select 'GECHATA' from uyeler where uye_durum=1 and cardhex like @kartno),'HATA'))\r\n"
                                + "\r\n"
                                + "if @sonuc!='HATA' and @sonuc!='GECHATA'\r\n"
                                + "begin\r\n"
                                + "update uyeler set sorgu_tarih=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108),sorgu_cihaz_id=@cihazid output @sonuc where uye_durum=1 and cardhex like @kartno\r\n"
                                + "end\r\n"
                                + "else\r\n"
                                + "begin\r\n"
                                + "select @sonuc\r\n"
                                + "end";

                // Same replacement order as the other device-bound query: quoted slots are filled
                // before bare ones, and the LIKE-escaped @kartno before the plain logged id.
                strsql = strsql.Replace("'{cihazid}'", "'" + sql_metin(cihaz_id) + "'");
                strsql = strsql.Replace("{cihazid}", sql_sayi(cihaz_id));
                strsql = strsql.Replace("@kartno='{kartid}'", "@kartno='" + sql_like(kartid) + "'");
                strsql = strsql.Replace("{kartid}", sql_metin(kartid));

                string sonuc = db.GetDataTable_velvero(strsql).Rows[0][0].ToString();
                return sonuc;
            }
            catch (Exception e)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Looks up a card by suffix: the id is LIKE-escaped and placed after a leading %, so A1B2
        /// matches any cardhex ending in A1B2, and only that leading % acts as a wildcard. With an
        /// active match it returns the balance field, the literal marker {01}, then uye_id;
        /// otherwise it returns "HATA". The balance field is '0' for a balance of zero or below. It
        /// is '50' when the device registered for the MAC has c_tip_id 1 and the balance is exactly
        /// 0.45, where the general rule would give 45. Otherwise it is the balance times 100,
        /// rounded.
        /// </summary>
        [WebMethod]
        public string kart_sorgula(string kartid, string mac)
        {
            List<get_ws_login_model> m_ws = new List<get_ws_login_model>();
            m_ws.Clear();
            try
            {
                string strsql = "IF EXISTS(select 1 from uyeler where uye_durum=1 and cardhex like '%{kartid}')\r\n"
                                + "BEGIN\r\n"
                                + "SELECT(case when bakiye < 0 or bakiye = 0 then '0' else \r\n"
                                + "(case when(select c_tip_id from telemetri_ayar, cihazlar where cihazlar.cihaz_id = telemetri_ayar.cihaz_id and telemetri_ayar.mac_adres = '{macadres}') = 1 and bakiye = 0.45 then '50' else (CONVERT(NVARCHAR(20), convert(decimal(18, 0), bakiye * 100))) end)\r\n"
                                + "end)+'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0') from uyeler where cardhex like '%{kartid}'\r\n"
                                + "END\r\n"
                                + "ELSE\r\n"
                                + "BEGIN\r\n"
                                + "SELECT 'HATA' END";


                strsql = strsql.Replace("{kartid}", sql_like(kartid));
                // The MAC joins telemetri_ayar to cihazlar to find c_tip_id, which is consulted
                // only for the 0.45 case.
                strsql = strsql.Replace("{macadres}", sql_metin(mac));
                // Several matching cards give several rows, and only the first row's cell is
                // returned.
                string sonuc = db.GetDataTable_velvero(strsql).Rows[0][0].ToString();
                return sonuc;
            }
            catch (Exception e)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Returns six flag characters for a card found by the same suffix match as kart_sorgula,
        /// one per column from tip1 to tip6. Each flag is 1 when the value is above zero and 0
        /// otherwise, so tip1 2, tip3 1 and the rest 0 give 101000. A null tip is not above zero
        /// and gives 0. A card with no active match returns "HATA".
        /// </summary>
        [WebMethod]
        public string kart_sorgula_isg(string kartid, string mac)
        {
            List<get_ws_login_model> m_ws = new List<get_ws_login_model>();
            m_ws.Clear();
            try
            {
                string strsql = "IF EXISTS(select 1 from uyeler where uye_durum=1 and cardhex like '%{kartid}')\r\n"
                                + "BEGIN\r\n"
                                + "SELECT \r\n"
                                + "(case when tip1>0 then '1' else '0' end)+(case when tip2>0 then '1' else '0' end)+(case when tip3>0 then '1' else '0' end)+(case when tip4>0 then '1' else '0' end)+(case when tip5>0 then '1' else '0' end)+(case when tip6>0 then '1' else '0' end)\r\n"
                                + "from uyeler where cardhex like '%{kartid}'\r\n"
                                + "END\r\n"
                                + "ELSE\r\n"
                                + "BEGIN\r\n"
                                + "SELECT 'HATA' END";


                strsql = strsql.Replace("{kartid}", sql_like(kartid));
                strsql = strsql.Replace("{macadres}", sql_metin(mac));
                string sonuc = db.GetDataTable_velvero(strsql).Rows[0][0].ToString();
                return sonuc;
            }
            catch (Exception e)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Calls OBTETRA_Auth with the PRE-AUTH mode, an empty string, the card, device and MAC,
        /// the fixed arguments "100" and "3", and passes the two tokens through. Any result other
        /// than "HATA" is returned with ",1" appended, so a result of 250 gives 250,1.
        /// </summary>
        [WebMethod]
        public string OBTETRA_kart_sorgulaYeni(string kartid, string cihaz_id, string macadres, string devToken, string authToken)
        {
            List<get_ws_login_model> m_ws = new List<get_ws_login_model>();
            m_ws.Clear();
            try
            {
                string TKIbakiye = OBTETRA_Auth(devToken, authToken, "PRE-AUTH", "", kartid, cihaz_id, macadres, "100", "3");
                string strsql = "";
                if (TKIbakiye != "HATA")
                {

                    // The append is done by a one-row SELECT on the database. The auth result is
                    // quote-escaped first so an apostrophe in it is doubled and stays inside the
                    // literal, and a failing database call still ends in "HATA".
                    strsql = "SELECT '{tkibakiye}'+','+'1'";
                    strsql = strsql.Replace("{tkibakiye}", sql_metin(TKIbakiye));
                    string sqlsonuc = db.GetDataTable_velvero(strsql).Rows[0][0].ToString();
                    return sqlsonuc;
                }
                else
                {
                    // "HATA" from OBTETRA_Auth is passed on unchanged, so callers cannot tell it
                    // apart from a failure caught below.
                    return TKIbakiye;
                }
                
            }
            catch (Exception e)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Exact card match: the LIKE-escaped id gets no added wildcards, so only cardhex values
        /// spelled the same match. An active member with a positive balance gets
        /// "balance×100,uye_id"; bakiye 7.25 gives 725 followed by the uye_id. Zero or negative
        /// balances and unknown cards return "HATA".
        /// </summary>
        [WebMethod]
        public string kart_sorgulaYeni(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> m_ws = new List<get_ws_login_model>();
            m_ws.Clear();
            try
            {
                string strsql = "IF EXISTS(select 1 from uyeler where uye_durum=1 and cardhex like '{kartid}' and bakiye>0)\r\n"
                                + "BEGIN\r\n"
                                + "SELECT CONVERT(NVARCHAR(20),convert(decimal(18,0),bakiye*100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where uye_durum=1 and cardhex like '{kartid}'\r\n"
                                + "END\r\n"
                                + "ELSE\r\n"
                                + "BEGIN\r\n"
                                + "SELECT 'HATA' END";


                strsql = strsql.Replace("{kartid}", sql_like(kartid));

                // If several active members share the card id, the reply comes from whichever row
                // is first.
                string sonuc = db.GetDataTable_velvero(strsql).Rows[0][0].ToString();
                return sonuc;
            }
            catch (Exception e)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same query and reply format as kart_sorgulaYeni, but executed through
        /// GetDataTable_testdb instead of GetDataTable_velvero, so it reads whatever data that
        /// method connects to.
        /// </summary>
        [WebMethod]
        public string test16_kart_sorgulaYeni(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> m_ws = new List<get_ws_login_model>();
            m_ws.Clear();
            try
            {
                string strsql = "IF EXISTS(select 1 from uyeler where uye_durum=1 and cardhex like '{kartid}' and bakiye>0)\r\n"
                                + "BEGIN\r\n"
                                + "SELECT CONVERT(NVARCHAR(20),convert(decimal(18,0),bakiye*100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where uye_durum=1 and cardhex like '{kartid}'\r\n"
                                + "END\r\n"
                                + "ELSE\r\n"
                                + "BEGIN\r\n"
                                + "SELECT 'HATA' END";


                strsql = strsql.Replace("{kartid}", sql_like(kartid));

                string sonuc = db.GetDataTable_testdb(strsql).Rows[0][0].ToString();
                return sonuc;
            }
            catch (Exception e)
            {
                return "HATA";
            }
        }
    }

}
