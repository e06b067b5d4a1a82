/*
 * Serves card-reader and telemetry devices through SOAP web methods: settings lookup, card balance
 * and quota queries, and recording card sales. Most methods fill `{name}` tokens in a T-SQL
 * template, pass the batch to db.GetDataTable_temassiz, and return the first cell of the first row
 * as the device's reply. Text values go through SqlMetin and numeric values through SqlSayi before
 * they are substituted. The methods share the uyeler table: the query methods read balances, tipN
 * counters and query stamps, and addSaleCard_m_isg decrements those counters and stamps the
 * tipN_time values that kart_sorgula_isg_vera later checks. Failures come back as the string HATA;
 * addSaleCard_m_isg also appends the exception text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data.Common;
using System.Web.Configuration;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ws_otomat_uygulama
{
    public partial class vend_sales_temassiz : System.Web.Services.WebService
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted T-SQL literal, for
        /// example a'b becomes a''b. A null input stays null, and string.Replace with a null
        /// replacement removes the token altogether.
        /// </summary>
        private static string SqlMetin(string deger)
        {
            return deger == null ? null : deger.Replace("'", "''");
        }

        /// <summary>
        /// Lets through only an optional minus sign, digits and an optional fraction with at least
        /// one digit after the point, allowing spaces on either side, and returns the input
        /// unchanged with those spaces. For example " 42 " and "-3.5" pass, while "1e5", ".5", ""
        /// and null throw FormatException. Each caller's catch block turns that exception into its
        /// HATA reply.
        /// </summary>
        private static string SqlSayi(string deger)
        {
            if (deger == null || !Regex.IsMatch(deger, @"^\s*-?\d+(\.\d+)?\s*$"))
            {
                throw new FormatException("Geçersiz sayısal değer");
            }
            return deger;
        }

        /// <summary>
        /// Returns a device's settings string, looked up by MAC address, and writes the same string
        /// to telemetri_ayar_log. The reply holds 17 fields: the stored settings, the server's
        /// current year, month, day, hour, minute and second, cihaz_id, a firmware number, and
        /// tel_pass as the last field.
        /// </summary>
        [WebMethod]
        public string chk_settings(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> liste = new List<get_ws_login_model>();
            liste.Clear();
            try
            {
                // The first branch runs when a telemetri_ayar row has this MAC and either the
                // password matches or gonder_update is 1, so a pending update lets a device
                // through without its password. The firmware field is firmware_vsk only when it is
                // greater than the vsk the device sent, otherwise '0'. For example, with stored
                // 12: a device sending 11 gets 12 and one sending 12 gets 0. An unknown MAC logs
                // tel_id 0 and gets a fixed default string whose first field is -1. The log insert
                // has no OUTPUT, so the final SELECT supplies the result row.
                string sql =
"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))\r\n" +
"BEGIN\r\n" +
"insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n" +
"(SELECT \r\n" +
"convert(nvarchar(20),tel_durum)+'{01}'+\r\n" +
"convert(nvarchar(20),bid)+'{02}'+\r\n" +
"convert(nvarchar(20),da)+'{03}'+\r\n" +
"convert(nvarchar(20),mpmi)+'{04}'+\r\n" +
"service_ip1+'{05}'+\r\n" +
"service_ip2+'{06}'+\r\n" +
"convert(nvarchar(20),card_durum)+'{07}'+\r\n" +
"convert(nvarchar(20),ap_durum)+'{08}'+\r\n" +
"SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\n" +
"SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\n" +
"SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\n" +
"SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\n" +
"SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\n" +
"SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\n" +
"convert(nvarchar(20),cihaz_id)+'{15}'+\r\n" +
"(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\n" +
"convert(nvarchar(20),tel_pass)\r\n" +
"\r\n" +
"from telemetri_ayar where mac_adres='{mac}'),'{vsk}')\r\n" +
"\r\n" +
"SELECT \r\n" +
"convert(nvarchar(20),tel_durum)+'{01}'+\r\n" +
"convert(nvarchar(20),bid)+'{02}'+\r\n" +
"convert(nvarchar(20),da)+'{03}'+\r\n" +
"convert(nvarchar(20),mpmi)+'{04}'+\r\n" +
"service_ip1+'{05}'+\r\n" +
"service_ip2+'{06}'+\r\n" +
"convert(nvarchar(20),card_durum)+'{07}'+\r\n" +
"convert(nvarchar(20),ap_durum)+'{08}'+\r\n" +
"SUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\n" +
"SUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\n" +
"SUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\n" +
"SUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\n" +
"SUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\n" +
"SUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\n" +
"convert(nvarchar(20),cihaz_id)+'{15}'+\r\n" +
"(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\n" +
"convert(nvarchar(20),tel_pass)\r\n" +
"\r\n" +
"from telemetri_ayar where mac_adres='{mac}'\r\n" +
"\r\n" +
"END\r\n" +
"ELSE\r\n" +
"BEGIN\r\n" +
"insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n" +
"(\r\n" +
"select\r\n" +
"'-1{01}'+\r\n" +
"'1{02}'+\r\n" +
"'0{03}'+\r\n" +
"'0{04}'+\r\n" +
"'ws.telemetry.example{05}'+\r\n" +
"'2{06}'+\r\n" +
"'0{07}'+\r\n" +
"'0{08}'+\r\n" +
"'1990{09}'+\r\n" +
"'01{10}'+\r\n" +
"'01{11}'+\r\n" +
"'00{12}'+\r\n" +
"'00{13}'+\r\n" +
"'00{14}'+\r\n" +
"'0{15}'+\r\n" +
"'0{16}'+\r\n" +
"'0'\r\n" +
"),'{vsk}')\r\n" +
"\r\n" +
"select\r\n" +
"'-1{01}'+\r\n" +
"'1{02}'+\r\n" +
"'0{03}'+\r\n" +
"'0{04}'+\r\n" +
"'ws.telemetry.example{05}'+\r\n" +
"'2{06}'+\r\n" +
"'0{07}'+\r\n" +
"'0{08}'+\r\n" +
"'1990{09}'+\r\n" +
"'01{10}'+\r\n" +
"'01{11}'+\r\n" +
"'00{12}'+\r\n" +
"'00{13}'+\r\n" +
"'00{14}'+\r\n" +
"'0{15}'+\r\n" +
"'0{16}'+\r\n" +
"'0'\r\n" +
"\r\n" +
"\r\n" +
"END";
                // The token sits inside quotes, so '{kay_tarih}' becomes ''+convert(...,104)+''.
                // This joins two empty literals with the server date as dd.mm.yyyy; the {kay_saat}
                // token gives hh:mi:ss through style 108 in the same way.
                sql = sql.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                sql = sql.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                sql = sql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                // mac and pass are substituted only inside quoted literals, which is why they are
                // escaped as text.
                sql = sql.Replace("{mac}", SqlMetin(mac));
                sql = sql.Replace("{pass}", SqlMetin(pass));
                // vsk also appears unquoted in the firmware_vsk comparison, so it must pass the
                // numeric check.
                sql = sql.Replace("{vsk}", SqlSayi(vsk));
                // The '{01}' to '{16}' separators are not replaced in this method and reach
                // db.GetDataTable_temassiz as written. If the result has no first row or cell, the
                // exception becomes HATA.
                return db.GetDataTable_temassiz(sql).Rows[0][0].ToString();
            }
            catch (Exception)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Looks up an RF card by hex id in rf_kartlar. A known card replies "balance,y_id,name",
        /// using ISIMSIZ KART when the name is null. An unknown card is inserted with y_id 0,
        /// balance 500 and the name YENİ KART, and the reply is still HATA, so the card is found
        /// only from the next call on.
        /// </summary>
        [WebMethod]
        public string q_rf_kart(string kart_hex, string kart_dec)
        {
            List<get_ws_login_model> liste = new List<get_ws_login_model>();
            liste.Clear();
            try
            {
                // The ELSE branch concatenates the escaped kart_hex and kart_dec directly, while
                // the IF part receives kart_hex through the {kart_hex} token below.
                string sql = "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')\r\n" +
"BEGIN\r\n" +
"SELECT CONVERT(NVARCHAR(20),bakiye)+','+convert(nvarchar(20),y_id)+','+ISNULL(adi_soyadi,'ISIMSIZ KART') from rf_kartlar where kart_hex='{kart_hex}'\r\n" +

"END\r\n" +
"ELSE\r\n" +
"BEGIN\r\n" +
"insert into rf_kartlar(kart_hex,kart_dec,y_id,bakiye,adi_soyadi) values('" + SqlMetin(kart_hex) + "','" + SqlMetin(kart_dec) + "',0,500,'YENİ KART') SELECT 'HATA' END";
                sql = sql.Replace("{kart_hex}", SqlMetin(kart_hex));
                return db.GetDataTable_temassiz(sql).Rows[0][0].ToString();
            }
            catch (Exception)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Checks an active member card (uye_durum = 1) for a device and claims it for that device.
        /// The reply is "OK,balance×100,uye_id,tip1,tip2", or GECHATA when another device queried
        /// the card 3 seconds ago or less, or HATA when no active member has this card. Every call
        /// is logged to log_bakiye_sorgu with uye_id 0.
        /// </summary>
        [WebMethod]
        public string kart_sorgulaYeni_calratro(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> liste = new List<get_ws_login_model>();
            liste.Clear();
            try
            {
                // The OK text is produced only if the last query came from this device, or if more
                // than 3 seconds have passed since sorgu_tarih; a null sorgu_tarih counts as a
                // fixed old date. A negative balance is reported as 0, and 12.34 becomes 1234.
                // @sonuc is nvarchar(20), so any longer text is cut to 20 characters. On success,
                // the UPDATE stamps the time and device, and its OUTPUT clause returns @sonuc once
                // for each updated row. Other outcomes are returned by the plain SELECT.
                string sql = @"declare @cihazid nvarchar(20)
declare @kartno nvarchar(20)
declare @sonuc nvarchar(20)

set @cihazid='{cihazid}'
set @kartno='{kartid}'
set @sonuc=''
insert into log_bakiye_sorgu(uye_id,kart_id,kayit_tarih,kayit_saat,oto_id) values(0,'{kartid}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),{cihazid})

SELECT @sonuc=isnull((select 'OK,'+CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye<=0 then 0 else bakiye end)*100))+','+ISNULL(convert(nvarchar(20),uye_id),'0')+','+convert(nvarchar(20),isnull(tip1,0))+','+convert(nvarchar(20),isnull(tip2,0)) from uyeler where uye_durum=1 and cardhex=@kartno and
(sorgu_cihaz_id=@cihazid or datediff(second,convert(datetime,isnull(sorgu_tarih,'01.05.2022')),convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108))>3)),isnull((select 'GECHATA' from uyeler where uye_durum=1 and cardhex=@kartno),'HATA'))

if @sonuc!='HATA' and @sonuc!='GECHATA'
begin
update uyeler set sorgu_tarih=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108),sorgu_cihaz_id=@cihazid output @sonuc where uye_durum=1 and cardhex=@kartno
end
else
begin
select @sonuc
end";
                // cihazid is also used unquoted as oto_id in the log insert, so it goes through
                // the numeric check.
                sql = sql.Replace("{cihazid}", SqlSayi(cihaz_id));
                sql = sql.Replace("{kartid}", SqlMetin(kartid));
                // When the UPDATE outputs several rows because of a duplicate cardhex, only the
                // first row is read here.
                string result = db.GetDataTable_temassiz(sql).Rows[0][0].ToString();
                return result;
            }
            catch (Exception)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same claim-and-reply protocol as kart_sorgulaYeni_calratro, but the balance is
        /// multiplied by 9999 instead of 100, so a balance of 2 is reported as 19998. The
        /// same-device lock lasts 40 seconds instead of 3.
        /// </summary>
        [WebMethod]
        public string kart_sorgulaYeni_alnotec(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> liste = new List<get_ws_login_model>();
            liste.Clear();
            try
            {
                // Here the log insert takes oto_id from the @cihazid variable rather than from the
                // bare token, so cihaz_id only ever appears inside quotes.
                string sql = @"declare @cihazid nvarchar(20)
 declare @kartno nvarchar(20)
 declare @sonuc nvarchar(20)

 set @cihazid = '{cihazid}'
 set @kartno = '{kartid}'
 set @sonuc = ''
 insert into log_bakiye_sorgu(uye_id, kart_id, kayit_tarih, kayit_saat, oto_id) values(0, @kartno, convert(nvarchar(20), getdate(), 104), convert(nvarchar(20), getdate(), 108), @cihazid)

 SELECT @sonuc = isnull((select 'OK,' + CONVERT(NVARCHAR(20), convert(decimal(18, 0), (case when bakiye <= 0 then 0 else bakiye end)*9999))+',' + ISNULL(convert(nvarchar(20), uye_id), '0') + ',' + convert(nvarchar(20), isnull(tip1, 0)) + ',' + convert(nvarchar(20), isnull(tip2, 0)) from uyeler where uye_durum = 1 and cardhex = @kartno and
                              (sorgu_cihaz_id = @cihazid or datediff(second, convert(datetime, isnull(sorgu_tarih, '01.05.2022')), convert(nvarchar(20), getdate(), 104) + ' ' + convert(nvarchar(20), getdate(), 108)) > 40)),isnull((select 'GECHATA' from uyeler where uye_durum = 1 and cardhex = @kartno),'HATA'))

 if @sonuc != 'HATA' and @sonuc!= 'GECHATA'
 begin
 update uyeler set sorgu_tarih = convert(nvarchar(20), getdate(), 104) + ' ' + convert(nvarchar(20), getdate(), 108),sorgu_cihaz_id = @cihazid output @sonuc where uye_durum = 1 and cardhex = @kartno
 end
 else
                    begin
                    select @sonuc
                    end";
                // cihaz_id is escaped as text rather than checked as a number, because in this
                // batch it appears only inside a quoted literal.
                sql = sql.Replace("{cihazid}", SqlMetin(cihaz_id));
                sql = sql.Replace("{kartid}", SqlMetin(kartid));
                string result = db.GetDataTable_temassiz(sql).Rows[0][0].ToString();
                return result;
            }
            catch (Exception)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Replies with the balance in hundredths followed by the literal {01} and the uye_id, or
        /// HATA for an unknown card. Unlike the other balance queries, it does not filter on
        /// uye_durum.
        /// </summary>
        [WebMethod]
        public string kart_sorgula(string kartid, string mac)
        {
            List<get_ws_login_model> liste = new List<get_ws_login_model>();
            liste.Clear();
            try
            {
                // A balance of zero or less is reported as '0'. When the device behind this MAC
                // has c_tip_id 1 and the balance is exactly 0.45, the reply is '50' instead of
                // '45'. If no device matches the MAC, the subquery is NULL and the plain ×100
                // value is used.
                string sql = "IF EXISTS(select 1 from uyeler where cardhex='{kartid}')\r\n" +
"BEGIN\r\n" +
"SELECT(case when bakiye < 0 or bakiye = 0 then '0' else \r\n" +
"(case when(select c_tip_id from telemetri_ayar, cihazlar where cihazlar.cihaz_id = telemetri_ayar.cihaz_id and telemetri_ayar.mac_adres = '{macadres}') = 1 and bakiye = 0.45 then '50' else (CONVERT(NVARCHAR(20), convert(decimal(18, 0), bakiye * 100))) end)\r\n" +
"end)+'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0') from uyeler where cardhex='{kartid}'\r\n" +
"END\r\n" +
"ELSE\r\n" +
"BEGIN\r\n" +
"SELECT 'HATA' END";
                // SQL Server rounds while converting to decimal(18,0), so fractions of a hundredth
                // in the balance vanish from the reply.
                sql = sql.Replace("{kartid}", SqlMetin(kartid));
                sql = sql.Replace("{macadres}", SqlMetin(mac));
                return db.GetDataTable_temassiz(sql).Rows[0][0].ToString();
            }
            catch (Exception)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Replies with six flag characters, one each for tip1 to tip6, where '1' means that
        /// counter is above zero. For example, tip1 = 2, tip3 = 1 and the rest 0 gives 101000. An
        /// unknown card gives HATA.
        /// </summary>
        [WebMethod]
        public string kart_sorgula_isg(string kartid, string mac)
        {
            List<get_ws_login_model> liste = new List<get_ws_login_model>();
            liste.Clear();
            try
            {
                string sql = "IF EXISTS(select 1 from uyeler where cardhex='{kartid}')\r\n" +
"BEGIN\r\n" +
"SELECT \r\n" +
"(case when tip1>0 then '1' else '0' end)+(case when tip2>0 then '1' else '0' end)+(case when tip3>0 then '1' else '0' end)+(case when tip4>0 then '1' else '0' end)+(case when tip5>0 then '1' else '0' end)+(case when tip6>0 then '1' else '0' end)\r\n" +
"from uyeler where cardhex='{kartid}'\r\n" +
"END\r\n" +
"ELSE\r\n" +
"BEGIN\r\n" +
"SELECT 'HATA' END";
                sql = sql.Replace("{kartid}", SqlMetin(kartid));
                sql = sql.Replace("{macadres}", SqlMetin(mac));
                return db.GetDataTable_temassiz(sql).Rows[0][0].ToString();
            }
            catch (Exception)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Records a card sale in otomat_satis and then decrements one of the member's tipN
        /// counters, chosen by the slot number sira, stamping tipN_time with the current server
        /// time. When the device id is not in cihazlar, the sale is only written as text to
        /// otomat_satis_log and the reply is BHATA. A successful insert replies OK through its
        /// OUTPUT clause.
        /// </summary>
        [WebMethod]
        public string addSaleCard_m_isg(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
        {
            List<get_ws_login_model> liste = new List<get_ws_login_model>();
            liste.Clear();
            try
            {
                string sql = "";
                // This is an exact string comparison made before any numeric check, so " 1468"
                // passes SqlSayi but still takes the second template.
                if (dev_id == "1468")
                {
                    // The u_id depends on c_tip_id, which counts as 9 when the device has no
                    // value. When c_tip_id is 0, u_id is the product in cihaz_depo for this slot;
                    // otherwise it is the drink in icecek_grup_tanim for the device's group. The
                    // purchase cost follows the same split: the product's u_alis_fiyat, or the sum
                    // over the drink's recipe of cost × ihtiyac, with the cost divided first by
                    // gr_birim when gr_tip is 2 (100/1000×15 = 1.5). Here counters change only
                    // when tl > 0: slots 10–39 use tip1, 40–59 tip2, 6 or 60 tip3, 61–62 tip4, 63
                    // tip5, 65 tip6, 66 tip7, 67 tip8 and 69 tip9. Other slots leave every counter
                    // alone.
                    sql = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\n" +
"BEGIN\r\n" +
"insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},\r\n" +
"(case when \r\n" +
"ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 \r\n" +
"then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)\r\n" +
"else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))\r\n" +
"end),\r\n" +
"'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')\r\n" +
"\r\n" +
"if {tl1}>0\r\n" +
"BEGIN\r\n" +
"IF ({sira} BETWEEN 10 AND 39) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 40 AND 59) BEGIN update uyeler set tip2-=1,tip2_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira}=6 or {sira}=60) BEGIN update uyeler set tip3-=1,tip3_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 61 AND 62) BEGIN update uyeler set tip4-=1,tip4_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 63 AND 63) BEGIN update uyeler set tip5-=1,tip5_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 65 AND 65) BEGIN update uyeler set tip6-=1,tip6_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 66 AND 66) BEGIN update uyeler set tip7-=1,tip7_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 67 AND 67) BEGIN update uyeler set tip8-=1,tip8_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 69 AND 69) BEGIN update uyeler set tip9-=1,tip9_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"END\r\n" +
"END\r\n" +
"ELSE\r\n" +
"BEGIN\r\n" +
"insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')\r\n" +
"select 'BHATA'\r\n" +
"END";
                }
                else
                {
                    // The insert matches the first template, but the counter update does not
                    // depend on tl. The slot ranges map to tip1 through tip13 and do not overlap,
                    // so at most one counter changes, and slots outside every range change none.
                    // In the log branch, /ust is written where the live statement has quote marks,
                    // so the whole statement fits inside one quoted literal.
                    sql = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\n" +
"BEGIN\r\n" +
"insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},\r\n" +
"(case when \r\n" +
"ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 \r\n" +
"then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)\r\n" +
"else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))\r\n" +
"end),\r\n" +
"'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')\r\n" +
"\r\n" +
"IF ({sira} BETWEEN 14 AND 17) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 25 AND 30) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 61 AND 66) BEGIN update uyeler set tip2-=1,tip2_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 31 AND 40) BEGIN update uyeler set tip3-=1,tip3_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 41 AND 50) BEGIN update uyeler set tip4-=1,tip4_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 11 AND 13) BEGIN update uyeler set tip5-=1,tip5_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 54 AND 60) BEGIN update uyeler set tip6-=1,tip6_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 77 AND 78) BEGIN update uyeler set tip7-=1,tip7_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 67 AND 70) BEGIN update uyeler set tip8-=1,tip8_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 21 AND 23) BEGIN update uyeler set tip9-=1,tip9_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 79 AND 80) BEGIN update uyeler set tip10-=1,tip10_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 24 AND 24) BEGIN update uyeler set tip11-=1,tip11_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 51 AND 53) BEGIN update uyeler set tip12-=1,tip12_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"ELSE IF ({sira} BETWEEN 71 AND 71) BEGIN update uyeler set tip13-=1,tip13_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END\r\n" +
"\r\n" +
"END\r\n" +
"ELSE\r\n" +
"BEGIN\r\n" +
"insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')\r\n" +
"select 'BHATA'\r\n" +
"END";
                }
                // {cihaz_id} and {dev_id} both take the checked dev_id. {cardId} cannot match
                // inside {cardId1} and {tl} cannot match inside {tl1}, so the order of these
                // replacements does not matter.
                sql = sql.Replace("{cihaz_id}", SqlSayi(dev_id));
                // The pass argument never reaches the SQL; the log text always shows *** in its
                // place.
                sql = sql.Replace("{pass}", "***");
                sql = sql.Replace("{dev_id}", SqlSayi(dev_id));
                sql = sql.Replace("{sales_id}", SqlSayi(sales_id));
                sql = sql.Replace("{saleType}", SqlSayi(saleType));
                sql = sql.Replace("{cardId}", SqlSayi(cardId));
                sql = sql.Replace("{cardId1}", SqlSayi(cardId));
                sql = sql.Replace("{sira}", SqlSayi(sira));
                sql = sql.Replace("{tarih}", SqlMetin(tarih));
                sql = sql.Replace("{saat}", SqlMetin(saat));
                sql = sql.Replace("{tl1}", SqlSayi(tl));
                // tl arrives in hundredths: 250 becomes (convert(decimal(18, 2), 250) / 100) =
                // 2.50 as the sale price. {tl1} keeps the raw 250 for the tl > 0 test.
                sql = sql.Replace("{tl}", "(convert(decimal(18, 2), " + SqlSayi(tl) + ") / 100)");
                sql = sql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                // In the log branch, these tokens also occur inside the quoted log text, so the
                // current date and time are spliced into that text as well as into their own
                // columns.
                sql = sql.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                sql = sql.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                sql = sql.Replace("{mac_adres}", SqlMetin(mac_adres));
                // When the device exists, the first result row is OK from the OUTPUT clause, since
                // the later UPDATE returns no rows; otherwise it is BHATA.
                return db.GetDataTable_temassiz(sql).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                // Unlike the other methods, the reply carries the exception's full text, so a
                // failed numeric check shows the FormatException and its message.
                return "HATA " + ex;
            }
        }
        /// <summary>
        /// Replies with 13 flag characters for tip1 to tip13, then the literal {01} and the uye_id.
        /// A flag is '1' only when the counter is above zero and at least isg_limitsure seconds
        /// have passed since the matching tipN_time that addSaleCard_m_isg stamps.
        /// </summary>
        [WebMethod]
        public string kart_sorgula_isg_vera(string kartid, string mac)
        {
            List<get_ws_login_model> liste = new List<get_ws_login_model>();
            liste.Clear();
            try
            {
                // With isg_limitsure 3600, a tip1 of 1 that was last used 30 minutes ago gives '0'
                // until the hour is up. A null tipN_time makes DATEDIFF null, so the comparison
                // fails and that flag is '0'.
                string sql = "IF EXISTS(select 1 from uyeler where cardhex='{kartid}')\r\n" +
"BEGIN\r\n" +
"\r\n" +
"\r\n" +
"SELECT \r\n" +
"\r\n" +
"(case when tip1>0 and DATEDIFF(second, tip1_time, getdate())>=isg_limitsure then '1' else '0' end)+\r\n" +
"(case when tip2>0 and DATEDIFF(second, tip2_time, getdate())>=isg_limitsure then '1' else '0' end)+\r\n" +
"(case when tip3>0 and DATEDIFF(second, tip3_time, getdate())>=isg_limitsure then '1' else '0' end)+\r\n" +
"(case when tip4>0 and DATEDIFF(second, tip4_time, getdate())>=isg_limitsure then '1' else '0' end)+\r\n" +
"(case when tip5>0 and DATEDIFF(second, tip5_time, getdate())>=isg_limitsure then '1' else '0' end)+\r\n" +
"(case when tip6>0 and DATEDIFF(second, tip6_time, getdate())>=isg_limitsure then '1' else '0' end)+\r\n" +
"(case when tip7>0 and DATEDIFF(second, tip7_time, getdate())>=isg_limitsure then '1' else '0' end)+\r\n" +
"(case when tip8>0 and DATEDIFF(second, tip8_time, getdate())>=isg_limitsure then '1' else '0' end)+\r\n" +
"(case when tip9>0 and DATEDIFF(second, tip9_time, getdate())>=isg_limitsure then '1' else '0' end)+\r\n" +
"(case when tip10>0 and DATEDIFF(second, tip10_time, getdate())>=isg_limitsure then '1' else '0' end)+\r\n" +
"(case when tip11>0 and DATEDIFF(second, tip11_time, getdate())>=isg_limitsure then '1' else '0' end)+\r\n" +
"(case when tip12>0 and DATEDIFF(second, tip12_time, getdate())>=isg_limitsure then '1' else '0' end)+\r\n" +
"(case when tip13>0 and DATEDIFF(second, tip13_time, getdate())>=isg_limitsure then '1' else '0' end)+\r\n" +
"'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0')\r\n" +
"\r\n" +
"from uyeler where cardhex='{kartid}'\r\n" +
"END\r\n" +
"ELSE\r\n" +
"BEGIN\r\n" +
"SELECT 'HATA'\r\n" +
"\r\n" +
"\r\n" +
"END";
                sql = sql.Replace("{kartid}", SqlMetin(kartid));
                sql = sql.Replace("{macadres}", SqlMetin(mac));
                return db.GetDataTable_temassiz(sql).Rows[0][0].ToString();
            }
            catch (Exception)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Passes the card, device and MAC to the helper call below with fixed arguments. If the
        /// helper's reply is not exactly HATA, that reply is returned with ",1" appended; otherwise
        /// HATA is returned as it came.
        /// </summary>
        [WebMethod]
        public string OBTETRA_kart_sorgulaYeni(string kartid, string cihaz_id, string macadres, string devToken, string authToken)
        {
            List<get_ws_login_model> liste = new List<get_ws_login_model>();
            liste.Clear();
            try
            {
                string result_OBTETRA = OBTETRA_Auth(devToken, authToken, "PRE-AUTH", "", kartid, cihaz_id, macadres, "100", "3");
                string result = "";
                if(result_OBTETRA != "HATA")
                {
                    // The helper's reply is escaped and embedded as a literal, so the database
                    // returns it unchanged, followed by ",1". For example, 750 becomes "750,1".
                    result = "SELECT '{tkibakiye}'+','+'1'";
                    result = result.Replace("{tkibakiye}", SqlMetin(result_OBTETRA));
                    string result_fin = db.GetDataTable_temassiz(result).Rows[0][0].ToString();
                    return result_fin;
                }
                else
                {
                    // Only the exact string HATA takes this path; any other reply from the helper,
                    // empty text included, is wrapped above.
                    return result_OBTETRA;
                }
            }
            catch (Exception)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Replies "balance×100,uye_id" only for a card whose balance is above zero. A zero or
        /// negative balance and an unknown card both reply HATA, so the device cannot tell the two
        /// apart.
        /// </summary>
        [WebMethod]
        public string kart_sorgulaYeni(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> liste = new List<get_ws_login_model>();
            liste.Clear();
            try
            {
                // When several rows share this cardhex and any of them has a positive balance, the
                // SELECT returns them all, including any with zero balance. Only the first row is
                // read.
                string sql = "IF EXISTS(select 1 from uyeler where cardhex='{kartid}' and bakiye>0)\r\n" +
"BEGIN\r\n" +
"SELECT CONVERT(NVARCHAR(20),convert(decimal(18,0),bakiye*100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where cardhex='{kartid}'\r\n" +
"END\r\n" +
"ELSE\r\n" +
"BEGIN\r\n" +
"SELECT 'HATA' END";
                sql = sql.Replace("{kartid}", SqlMetin(kartid));
                string result = db.GetDataTable_temassiz(sql).Rows[0][0].ToString();
                return result;
            }
            catch (Exception)
            {
                return "HATA";
            }
        }
    }
}
