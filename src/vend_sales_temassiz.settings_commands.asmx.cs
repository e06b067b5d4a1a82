/*
 * Serves SOAP web methods through which a device, identified by its MAC text and a password,
 * fetches a settings string and works through a queue of pending commands. Each settings method
 * first rejects a version value that is not plain decimal text. It then fills placeholders in one
 * SQL batch, runs it, and returns the first cell of the result. The batch also stores the same
 * string in telemetri_ayar_log. The command pair works in order: getCommand hands out the oldest
 * pending command, and replyCommand marks a matching one done. Any exception in a web method
 * becomes "HATA".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Services;
using Newtonsoft.Json;

namespace ws_otomat_uygulama
{
    public partial class vend_sales_temassiz : System.Web.Services.WebService
    {

        /// <summary>
        /// Doubles each single quote so a caller value can sit inside a '...' SQL literal, e.g. a'b
        /// becomes a''b. Null stays null, and string.Replace with a null replacement removes the
        /// placeholder, so a null argument ends up compared against an empty literal.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Accepts only digits with an optional leading sign and one decimal point, in invariant
        /// culture. For example, "12" and "-1.5" pass, while "1,000", " 12", "1e3", an empty string
        /// and null fail.
        /// </summary>
        private static bool IsSqlNumber(string value)
        {
            decimal number;
            return decimal.TryParse(value, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number);
        }

        /// <summary>
        /// Returns the settings string with two extra trailing fields: a device token from
        /// OBTETRA_recordDev and an auth token chosen by MAC.
        /// </summary>
        [WebMethod]
        public string TKI_chk_settings(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> GetInfoList = new List<get_ws_login_model>();
            GetInfoList.Clear();
            try
            {
                // Runs before the vsk check, so this call is made even for requests that later
                // return "HATA".
                string devToken = OBTETRA_recordDev(mac);
                string authToken = "";
                // Each of the four fixed MAC values maps to its own account name for
                // OBTETRA_recordAuth; vsk reaches that call before any validation.
                if (mac == "84:cc:a8:af:d5:00")
                {
                    authToken = OBTETRA_recordAuth(devToken, vsk, "kahve1", "PASSWORD_PLACEHOLDER");
                }
                else if (mac == "cc:50:e3:c6:cd:03")
                {
                    authToken = OBTETRA_recordAuth(devToken, vsk, "kahve2", "PASSWORD_PLACEHOLDER");
                }
                else if (mac == "2c:f4:32:3c:bf:b6")
                {
                    authToken = OBTETRA_recordAuth(devToken, vsk, "yiyecek1", "PASSWORD_PLACEHOLDER");
                }
                else if (mac == "5c:cf:7f:ac:c9:6a")
                {
                    authToken = OBTETRA_recordAuth(devToken, vsk, "yiyecek2", "PASSWORD_PLACEHOLDER");
                }
                else
                {
                    // Any other MAC gets "HATA" as its auth token, and that text is placed after
                    // the {19} separator in the returned string.
                    authToken = "HATA";
                }

                // The check must pass before vsk is put into the SQL text, where it also appears
                // unquoted in firmware_vsk>{vsk}.
                if (!IsSqlNumber(vsk))
                {
                    return "HATA";
                }
                
                // The batch branches on whether a row exists for the MAC with either a matching
                // tel_pass or gonder_update set to 1, so gonder_update=1 admits any password. Each
                // branch inserts a string into the log and then selects the same string. The
                // tokens {01} to {19} are never replaced in C#, so they reach the client literally
                // as field separators. When no row matches, both token fields are the literal
                // HATA, whatever the token calls produced.
                string SQLCode = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
BEGIN
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',
(SELECT 
convert(nvarchar(20),tel_durum)+'{01}'+
convert(nvarchar(20),bid)+'{02}'+
convert(nvarchar(20),da)+'{03}'+
convert(nvarchar(20),mpmi)+'{04}'+
service_ip1+'{05}'+
service_ip2+'{06}'+
convert(nvarchar(20),card_durum)+'{07}'+
convert(nvarchar(20),ap_durum)+'{08}'+
SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+
SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+
SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+
SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+
SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+
SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+
convert(nvarchar(20),cihaz_id)+'{15}'+
(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+
convert(nvarchar(max),serviceName)+'{17}'+
convert(nvarchar(20),tel_pass)+'{18}'+
'{devToken}'+'{19}'+
'{authToken}'

from telemetri_ayar where mac_adres='{mac}'),'{vsk}')

SELECT 
convert(nvarchar(20),tel_durum)+'{01}'+
convert(nvarchar(20),bid)+'{02}'+
convert(nvarchar(20),da)+'{03}'+
convert(nvarchar(20),mpmi)+'{04}'+
service_ip1+'{05}'+
service_ip2+'{06}'+
convert(nvarchar(20),card_durum)+'{07}'+
convert(nvarchar(20),ap_durum)+'{08}'+
SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+
SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+
SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+
SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+
SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+
SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+
convert(nvarchar(20),cihaz_id)+'{15}'+
(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+
convert(nvarchar(max),serviceName)+'{17}'+
convert(nvarchar(20),tel_pass)+'{18}'+
'{devToken}'+'{19}'+
'{authToken}'

from telemetri_ayar where mac_adres='{mac}'

END
ELSE
BEGIN
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',
(
select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vending-service.example{05}'+
'2{06}'+
'0{07}'+
'0{08}'+
'1990{09}'+
'01{10}'+
'01{11}'+
'00{12}'+
'00{13}'+
'00{14}'+
'0{15}'+
'0{16}'+
'vend_sales_temassiz.asmx{17}'+
'0'+'{18}'+
'HATA'+'{19}'+
'HATA'
),'{vsk}')

select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vending-service.example{05}'+
'2{06}'+
'0{07}'+
'0{08}'+
'1990{09}'+
'01{10}'+
'01{11}'+
'00{12}'+
'00{13}'+
'00{14}'+
'0{15}'+
'0{16}'+
'vend_sales_temassiz.asmx{17}'+
'0'+'{18}'+
'HATA'+'{19}'+
'HATA'


END";
                // The placeholder sits inside quotes, so '{kay_tarih}' becomes
                // ''+convert(nvarchar(20),getdate(),104)+''. That wraps the server's current date,
                // in dd.mm.yyyy form, in two empty strings. {kay_saat} works the same way with
                // style 108, which gives hh:mi:ss.
                SQLCode = SQLCode.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                SQLCode = SQLCode.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                SQLCode = SQLCode.Replace("{ip_adres}", SqlQuote(HttpContext.Current.Request.UserHostAddress));
                SQLCode = SQLCode.Replace("{mac}", SqlQuote(mac));
                SQLCode = SQLCode.Replace("{pass}", SqlQuote(pass));
                // vsk is not quoted here; only the IsSqlNumber check above limits it to number
                // text. It is used both bare in the comparison and quoted in the log row.
                SQLCode = SQLCode.Replace("{vsk}", vsk);
                // Both tokens sit inside '...' literals in the batch, so they are quoted like the
                // other caller values.
                SQLCode = SQLCode.Replace("{devToken}", SqlQuote(devToken));
                SQLCode = SQLCode.Replace("{authToken}", SqlQuote(authToken));
                // Takes the first cell of the first row of the returned table. An empty table
                // throws, and the catch turns that into "HATA".
                return db.GetDataTable_temassiz(SQLCode).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                // All failures give the same "HATA" text, whether from the token calls, the
                // database or the row indexing, so callers cannot tell the causes apart.
                return "HATA";
            }
        }


        /// <summary>
        /// Same settings exchange as TKI_chk_settings but without the token fields. The string ends
        /// with tel_pass after {17}, and the fallback string ends with '0'.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> GetInfoList = new List<get_ws_login_model>();
            GetInfoList.Clear();
            try
            {
                // The check runs before any SQL is built, so an invalid vsk returns "HATA" without
                // writing a log row.
                if (!IsSqlNumber(vsk))
                {
                    return "HATA";
                }

                // Date fields come from style 104 (dd.mm.yyyy: SUBSTRING 7,4 is the year, 4,2 the
                // month, 1,2 the day). Time fields come from style 8 (hh:mi:ss: 1,2 is the hour,
                // 4,2 the minute, 7,2 the second). The firmware field reports firmware_vsk only
                // when it exceeds the caller's vsk: vsk 12 with firmware_vsk 15 gives 15, while
                // firmware_vsk 12 gives 0. When no row matches, the fallback string starts with -1
                // and the log row gets tel_id 0.
                string SQLCode = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
BEGIN
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',
(SELECT 
convert(nvarchar(20),tel_durum)+'{01}'+
convert(nvarchar(20),bid)+'{02}'+
convert(nvarchar(20),da)+'{03}'+
convert(nvarchar(20),mpmi)+'{04}'+
service_ip1+'{05}'+
service_ip2+'{06}'+
convert(nvarchar(20),card_durum)+'{07}'+
convert(nvarchar(20),ap_durum)+'{08}'+
SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+
SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+
SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+
SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+
SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+
SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+
convert(nvarchar(20),cihaz_id)+'{15}'+
(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+
convert(nvarchar(max),serviceName)+'{17}'+
convert(nvarchar(20),tel_pass)

from telemetri_ayar where mac_adres='{mac}'),'{vsk}')

SELECT 
convert(nvarchar(20),tel_durum)+'{01}'+
convert(nvarchar(20),bid)+'{02}'+
convert(nvarchar(20),da)+'{03}'+
convert(nvarchar(20),mpmi)+'{04}'+
service_ip1+'{05}'+
service_ip2+'{06}'+
convert(nvarchar(20),card_durum)+'{07}'+
convert(nvarchar(20),ap_durum)+'{08}'+
SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+
SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+
SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+
SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+
SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+
SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+
convert(nvarchar(20),cihaz_id)+'{15}'+
(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+
convert(nvarchar(max),serviceName)+'{17}'+
convert(nvarchar(20),tel_pass)

from telemetri_ayar where mac_adres='{mac}'

END
ELSE
BEGIN
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',
(
select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vending-service.example{05}'+
'2{06}'+
'0{07}'+
'0{08}'+
'1990{09}'+
'01{10}'+
'01{11}'+
'00{12}'+
'00{13}'+
'00{14}'+
'0{15}'+
'0{16}'+
'vend_sales_temassiz.asmx{17}'+
'0'
),'{vsk}')

select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vending-service.example{05}'+
'2{06}'+
'0{07}'+
'0{08}'+
'1990{09}'+
'01{10}'+
'01{11}'+
'00{12}'+
'00{13}'+
'00{14}'+
'0{15}'+
'0{16}'+
'vend_sales_temassiz.asmx{17}'+
'0'


END";
                SQLCode = SQLCode.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                SQLCode = SQLCode.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                SQLCode = SQLCode.Replace("{ip_adres}", SqlQuote(HttpContext.Current.Request.UserHostAddress));
                SQLCode = SQLCode.Replace("{mac}", SqlQuote(mac));
                SQLCode = SQLCode.Replace("{pass}", SqlQuote(pass));
                SQLCode = SQLCode.Replace("{vsk}", vsk);
                // Under SQL Server's default null concatenation, a NULL in any concatenated column
                // makes the whole string NULL. That cell converts through ToString to an empty
                // string, which differs from both a settings string and "HATA".
                return db.GetDataTable_temassiz(SQLCode).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }
        


        /// <summary>
        /// Returns the oldest pending command (durum=0) for the MAC and password, or '0' when none
        /// is pending.
        /// </summary>
        [WebMethod]
        public string getCommand(string mac, string pass)
        {
            List<get_ws_login_model> GetInfoList = new List<get_ws_login_model>();
            GetInfoList.Clear();
            try
            {

                // The select and the update pick rows separately. The update skips commands equal
                // to '2' and does not filter by password. So a '2' command stays at durum=0 and is
                // returned again on every call until replyCommand sets it to 2. Other commands
                // move to durum=1 here, so the next call returns the following one.
                string SQLCode = @"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0)
BEGIN
select top 1 komut from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 order by tel_kom_id asc
update telemetri_komut set durum=1,tam_tarih='port' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and durum=0 and komut!='2' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END";
                SQLCode = SQLCode.Replace("{mac}", SqlQuote(mac));
                SQLCode = SQLCode.Replace("{pass}", SqlQuote(pass));
                SQLCode = SQLCode.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                // Both branches yield a single text cell, so the caller receives either a command
                // text or '0'.
                return db.GetDataTable_temassiz(SQLCode).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Closes the oldest pending command whose text equals reply by setting durum=2, returning
        /// 'OK'; if no pending command matches, it returns '0'.
        /// </summary>
        [WebMethod]
        public string replyCommand(string mac, string pass, string reply)
        {
            
            List<get_ws_login_model> GetInfoList = new List<get_ws_login_model>();
            GetInfoList.Clear();
            try
            {

                // OUTPUT 'OK' makes the update itself yield a one-cell row, so success and the '0'
                // branch have the same shape. Only durum=0 rows match, so replying to a command
                // that getCommand has already moved to durum=1 returns '0'.
                string SQLCode =@"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}')
BEGIN
update telemetri_komut set durum=2,tam_tarih='armut' OUTPUT 'OK' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END";
                SQLCode = SQLCode.Replace("{reply}", SqlQuote(reply));
                SQLCode = SQLCode.Replace("{mac}", SqlQuote(mac));
                SQLCode = SQLCode.Replace("{pass}", SqlQuote(pass));
                SQLCode = SQLCode.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                return db.GetDataTable_temassiz(SQLCode).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same exchange as chk_settings_yeni_m, except that the found and fallback strings both
        /// start with the fixed text 7858 followed by the unreplaced {DATAAKL} token.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni_m_drabetix(string tel_mac,string mac, string pass, string vsk)
        {
            List<get_ws_login_model> GetInfoList = new List<get_ws_login_model>();
            GetInfoList.Clear();
            try
            {
                if (!IsSqlNumber(vsk))
                {
                    return "HATA";
                }

                // mac selects the settings row, while tel_mac is only stored in the log's
                // tel_mac_adres column.
                string SQLCode = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
BEGIN
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk,tel_mac_adres) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',
(SELECT 
'7858{DATAAKL}'+
convert(nvarchar(20),tel_durum)+'{01}'+
convert(nvarchar(20),bid)+'{02}'+
convert(nvarchar(20),da)+'{03}'+
convert(nvarchar(20),mpmi)+'{04}'+
service_ip1+'{05}'+
service_ip2+'{06}'+
convert(nvarchar(20),card_durum)+'{07}'+
convert(nvarchar(20),ap_durum)+'{08}'+
SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+
SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+
SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+
SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+
SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+
SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+
convert(nvarchar(20),cihaz_id)+'{15}'+
(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+
convert(nvarchar(max),serviceName)+'{17}'+
convert(nvarchar(20),tel_pass)

from telemetri_ayar where mac_adres='{mac}'),'{vsk}','{tel_mac_adres}')

SELECT 
'7858{DATAAKL}'+
convert(nvarchar(20),tel_durum)+'{01}'+
convert(nvarchar(20),bid)+'{02}'+
convert(nvarchar(20),da)+'{03}'+
convert(nvarchar(20),mpmi)+'{04}'+
service_ip1+'{05}'+
service_ip2+'{06}'+
convert(nvarchar(20),card_durum)+'{07}'+
convert(nvarchar(20),ap_durum)+'{08}'+
SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+
SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+
SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+
SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+
SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+
SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+
convert(nvarchar(20),cihaz_id)+'{15}'+
(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+
convert(nvarchar(max),serviceName)+'{17}'+
convert(nvarchar(20),tel_pass)

from telemetri_ayar where mac_adres='{mac}'

END
ELSE
BEGIN
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk,tel_mac_adres) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',
(
select
'7858{DATAAKL}'+
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vending-service.example{05}'+
'2{06}'+
'0{07}'+
'0{08}'+
'1990{09}'+
'01{10}'+
'01{11}'+
'00{12}'+
'00{13}'+
'00{14}'+
'0{15}'+
'0{16}'+
'vend_sales_temassiz.asmx{17}'+
'0'
),'{vsk}','{tel_mac_adres}')

select
'7858{DATAAKL}'+
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vending-service.example{05}'+
'2{06}'+
'0{07}'+
'0{08}'+
'1990{09}'+
'01{10}'+
'01{11}'+
'00{12}'+
'00{13}'+
'00{14}'+
'0{15}'+
'0{16}'+
'vend_sales_temassiz.asmx{17}'+
'0'


END";
                SQLCode = SQLCode.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                SQLCode = SQLCode.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                SQLCode = SQLCode.Replace("{ip_adres}", SqlQuote(HttpContext.Current.Request.UserHostAddress));
                // tel_mac lands inside a quoted literal in the insert, so it gets the same quoting
                // as mac and pass.
                SQLCode = SQLCode.Replace("{tel_mac_adres}", SqlQuote(tel_mac)); 
                SQLCode = SQLCode.Replace("{mac}", SqlQuote(mac));
                SQLCode = SQLCode.Replace("{pass}", SqlQuote(pass));
                SQLCode = SQLCode.Replace("{vsk}", vsk);
                // As in the other settings methods, an empty result table throws, and the catch
                // turns that into "HATA".
                return db.GetDataTable_temassiz(SQLCode).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Works like chk_settings_yeni, and also records the caller's tel_mac in each log row; the
        /// returned string has the same fields.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni_m(string tel_mac,string mac, string pass, string vsk)
        {
            List<get_ws_login_model> GetInfoList = new List<get_ws_login_model>();
            GetInfoList.Clear();
            try
            {
                if (!IsSqlNumber(vsk))
                {
                    return "HATA";
                }

                // The subquery inside VALUES may return only one row. If two telemetri_ayar rows
                // share the MAC, SQL Server raises an error, and the catch turns it into "HATA".
                string SQLCode = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
BEGIN
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk,tel_mac_adres) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',
(SELECT 
convert(nvarchar(20),tel_durum)+'{01}'+
convert(nvarchar(20),bid)+'{02}'+
convert(nvarchar(20),da)+'{03}'+
convert(nvarchar(20),mpmi)+'{04}'+
service_ip1+'{05}'+
service_ip2+'{06}'+
convert(nvarchar(20),card_durum)+'{07}'+
convert(nvarchar(20),ap_durum)+'{08}'+
SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+
SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+
SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+
SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+
SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+
SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+
convert(nvarchar(20),cihaz_id)+'{15}'+
(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+
convert(nvarchar(max),serviceName)+'{17}'+
convert(nvarchar(20),tel_pass)

from telemetri_ayar where mac_adres='{mac}'),'{vsk}','{tel_mac_adres}')

SELECT 
convert(nvarchar(20),tel_durum)+'{01}'+
convert(nvarchar(20),bid)+'{02}'+
convert(nvarchar(20),da)+'{03}'+
convert(nvarchar(20),mpmi)+'{04}'+
service_ip1+'{05}'+
service_ip2+'{06}'+
convert(nvarchar(20),card_durum)+'{07}'+
convert(nvarchar(20),ap_durum)+'{08}'+
SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+
SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+
SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+
SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+
SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+
SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+
convert(nvarchar(20),cihaz_id)+'{15}'+
(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+
convert(nvarchar(max),serviceName)+'{17}'+
convert(nvarchar(20),tel_pass)

from telemetri_ayar where mac_adres='{mac}'

END
ELSE
BEGIN
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk,tel_mac_adres) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',
(
select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vending-service.example{05}'+
'2{06}'+
'0{07}'+
'0{08}'+
'1990{09}'+
'01{10}'+
'01{11}'+
'00{12}'+
'00{13}'+
'00{14}'+
'0{15}'+
'0{16}'+
'vend_sales_temassiz.asmx{17}'+
'0'
),'{vsk}','{tel_mac_adres}')

select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vending-service.example{05}'+
'2{06}'+
'0{07}'+
'0{08}'+
'1990{09}'+
'01{10}'+
'01{11}'+
'00{12}'+
'00{13}'+
'00{14}'+
'0{15}'+
'0{16}'+
'vend_sales_temassiz.asmx{17}'+
'0'


END";
                SQLCode = SQLCode.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                SQLCode = SQLCode.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                SQLCode = SQLCode.Replace("{ip_adres}", SqlQuote(HttpContext.Current.Request.UserHostAddress));
                SQLCode = SQLCode.Replace("{tel_mac_adres}", SqlQuote(tel_mac));
                SQLCode = SQLCode.Replace("{mac}", SqlQuote(mac));
                SQLCode = SQLCode.Replace("{pass}", SqlQuote(pass));
                SQLCode = SQLCode.Replace("{vsk}", vsk);
                // The string is returned exactly as the database produced it, with the literal
                // {01} to {17} separators still in place for the device to split on.
                return db.GetDataTable_temassiz(SQLCode).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }



    }

    
}
