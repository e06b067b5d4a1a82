/*
 * Serves vending-machine requests that record card sales, adjust member balances in uyeler and
 * uyeler_karekod, and answer device status polls with a stored command. Each web method fills a
 * T-SQL batch template by replacing {name} placeholders. Numeric values pass through sqlSayi,
 * which rejects anything that is not a plain decimal number, and text values pass through
 * sqlMetin, which doubles single quotes. The filled batch goes to GetDataTable_temassiz, and the
 * first cell of the returned table is sent back as the reply. Any exception, including a rejected
 * number or an empty result table, is caught and turned into the reply "HATA".
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Services;
using System.Web.Services.Protocols;


namespace ws_otomat_uygulama
{
    public partial class vend_sales_temassiz : System.Web.Services.WebService
    {

        /// <summary>
        /// Records one sale in otomat_satis only when dev_id exists in cihazlar, with u_id and
        /// sat_u_alis_fiyat fixed at 0, and leaves member balances untouched. For an unknown device
        /// it writes a text copy of the insert to otomat_satis_log and replies 'BHATA'.
        /// </summary>
        public string addSale_m_elnonor(string mac_adres ,string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, String sira, String tl)
        {
            List<get_ws_login_model> get_ws_login_list = new List<get_ws_login_model>();
            get_ws_login_list.Clear();
            try
            {

                    // The logged text in the ELSE branch has /ust wherever the executed insert has
                    // a single quote, so the whole statement stays inside one SQL string literal.
                    // {pass} appears only in that logged text.
                    string check = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},0,'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')
END
ELSE
BEGIN
insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                    check = check.Replace("{cihaz_id}", sqlSayi(dev_id));
                // The caller's pass value is never placed in the batch; the log row always shows
                // *** instead.
                check = check.Replace("{pass}", "***");
                check = check.Replace("{dev_id}", sqlSayi(dev_id));
                    // sqlSayi throws FormatException for values such as "12a" or "", and the catch
                    // below then replies "HATA" before anything runs.
                    check = check.Replace("{sales_id}", sqlSayi(sales_id));
                    check = check.Replace("{saleType}", sqlSayi(saleType));
                    check = check.Replace("{cardId}", sqlSayi(cardId));
                    // sira is inserted as quoted text, so it is only quote-doubled and not checked
                    // as a number.
                    check = check.Replace("{sira}", sqlMetin(sira));
                    check = check.Replace("{tarih}", sqlMetin(tarih));
                    check = check.Replace("{saat}", sqlMetin(saat));
                    // tl arrives in hundredths and is divided in SQL: "250" becomes
                    // (convert(decimal(18, 2), 250) / 100), which is 2.50.
                    check = check.Replace("{tl}", "(convert(decimal(18, 2), " + sqlSayi(tl) + ") / 100)");
                    check = check.Replace("{ip_adres}", sqlMetin(System.Web.HttpContext.Current.Request.UserHostAddress));
                    // Every {kay_tarih} and {kay_saat} sits inside quotes, so '{kay_tarih}'
                    // becomes ''+convert(nvarchar(20),getdate(),104)+''. That is an empty literal
                    // joined to the server date in dd.mm.yyyy form. Style 108 gives hh:mi:ss, so
                    // the stored times come from the database server and not from the device.
                    check = check.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                check = check.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                check = check.Replace("{mac_adres}", sqlMetin(mac_adres));

                // The reply is 'OK' from the OUTPUT clause when the sale is stored, or 'BHATA' for
                // an unknown device.
                return db.GetDataTable_temassiz(check).Rows[0][0].ToString();
            }
            catch (Exception e)
            {
                // Every failure, whether a rejected input, a database error or an empty table at
                // Rows[0], collapses into this single reply.
                return "HATA";
            }

        }

        /// <summary>
        /// Polls the spiral status row keyed by the pair (cihaz_id, mac_adres). If the row exists,
        /// it returns the stored komut and then refreshes the device and server timestamps and the
        /// caller's address. The SELECT runs before the UPDATE, so the caller receives the value
        /// held before this call. The first call for a new pair inserts a row with komut 'OK' and
        /// replies 'OK'.
        /// </summary>
        [WebMethod]
        public string getspiralAuth(string mac_adres, string dev_id, string tarih, string saat)
        {
            List<get_ws_login_model> get_ws_login_list = new List<get_ws_login_model>();
            get_ws_login_list.Clear();
            try
            {

                string check = @"IF EXISTS(select 1 from telemetri_spiral_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}')
BEGIN
SELECT komut from telemetri_spiral_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
update telemetri_spiral_durum set kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END

ELSE BEGIN
SELECT 'OK'
insert into telemetri_spiral_durum values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','ip_adres','{kay_tarih}','{kay_saat}','OK')
END";
                
                // The same validated id fills every {cihaz_id}; a non-numeric dev_id ends the call
                // with "HATA".
                check = check.Replace("{cihaz_id}", sqlSayi(dev_id));
                check = check.Replace("{mac_adres}", sqlMetin(mac_adres));
                check = check.Replace("{tarih}", sqlMetin(tarih));
                check = check.Replace("{saat}", sqlMetin(saat));
                // UserHostAddress is the client address ASP.NET reports for this request; it is
                // quote-doubled like any other text.
                check = check.Replace("{ip_adres}", sqlMetin(System.Web.HttpContext.Current.Request.UserHostAddress));
                check = check.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                check = check.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");

                return db.GetDataTable_temassiz(check).Rows[0][0].ToString();
            }
            catch (Exception e)
            {
                return "HATA";
            }

        }

        /// <summary>
        /// Same poll as telemetri_durum_kaydet, but it also carries an mdbdurum value to store.
        /// Devices whose MAC is in the fixed list write mdbdurum on every poll. For other devices
        /// an existing row's mdbdurum is left unchanged, and only the insert of a new row stores
        /// it.
        /// </summary>
        [WebMethod]
        public string telemetri_durum_kaydet_MDB(string mac_adres, string dev_id, string tarih, string saat,string mdbdurum)
        {
            List<get_ws_login_model> get_ws_login_list = new List<get_ws_login_model>();
            get_ws_login_list.Clear();
            try
            {

                string check="";
                // C# string == is an ordinal, case-sensitive comparison, so a MAC must match one
                // of these entries character for character, including letter case and colons.
                if(mac_adres == "E8:DB:84:E5:FA:7B" || mac_adres == "C8:C9:A3:69:E8:AE" ||
                    mac_adres == "EC:FA:BC:63:28:CB" || mac_adres == "34:AB:95:24:89:DF" ||
                    mac_adres == "C8:C9:A3:69:CB:F4" || mac_adres == "E8:DB:84:E5:CA:EC" ||
                    mac_adres == "EC:FA:BC:63:1D:E1" || mac_adres == "C8:C9:A3:64:9B:BC" ||
                    mac_adres == "34:94:54:61:F2:9F" || mac_adres == "C8:C9:A3:69:E5:46" ||
                    mac_adres == "C8:C9:A3:69:CD:6F" || mac_adres == "C8:C9:A3:69:C7:9D" ||
                    mac_adres == "58:BF:25:DA:C0:28" || mac_adres == "EC:FA:BC:63:25:78" ||
                    mac_adres == "C8:C9:A3:64:9E:F7" || mac_adres == "2C:F4:32:3C:BF:32" ||
                    mac_adres == "34:94:54:61:F5:70" || mac_adres == "EC:FA:BC:63:27:A1" ||
                    mac_adres == "2C:F4:32:3C:C3:F9" || mac_adres == "DC:4F:22:7E:40:F3" ||
                    mac_adres == "E8:DB:84:E5:CA:4F" || mac_adres == "2C:F4:32:3C:BA:A3" ||
                    mac_adres == "2C:F4:32:3C:C1:21" || mac_adres == "E8:DB:84:A4:4D:88" ||
                    mac_adres == "84:F3:EB:C9:C0:82" || mac_adres == "2C:F4:32:3C:BC:A1" ||
                    mac_adres == "D8:F1:5B:02:17:DD" || mac_adres == "C8:C9:A3:69:C8:52" ||
                    mac_adres == "2C:F4:32:3C:BC:43" || mac_adres == "84:CC:A8:B1:58:DD" ||
                    mac_adres == "84:F3:EB:CA:3D:49" || mac_adres == "2C:F4:32:3C:C6:04")
                {
                    // For listed devices the stored komut flips on each poll. If the row holds OK,
                    // the caller gets OK and the row is set to RST. On the next poll the caller
                    // gets RST and the row goes back to OK. The reply therefore alternates OK,
                    // RST, OK, and so on after the first poll.
                    check = @"IF EXISTS(select 1 from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}')
BEGIN
SELECT komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'

IF EXISTS(select komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}' and komut='RST')
BEGIN
update telemetri_durum set mdbdurum='{mdbdurum}',komut='OK',kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END
ELSE BEGIN
update telemetri_durum set mdbdurum='{mdbdurum}',komut='RST',kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END


END

ELSE BEGIN
SELECT 'OK'
insert into telemetri_durum(mac_adres,cihaz_id,tarih,saat,ip_adres,kay_tarih,kay_saat,komut,mdbdurum) values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','ip_adres','{kay_tarih}','{kay_saat}','OK','{mdbdurum}')
END";
                }
                else
                {
                      // For unlisted devices the reply is whatever komut is stored, after which
                      // komut is reset to OK. A command written into the row elsewhere is
                      // therefore delivered once.
                      check = @"IF EXISTS(select 1 from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}')
BEGIN
SELECT komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
update telemetri_durum set komut='OK',kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END

ELSE BEGIN
SELECT 'OK'
insert into telemetri_durum(mac_adres,cihaz_id,tarih,saat,ip_adres,kay_tarih,kay_saat,komut,mdbdurum) values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','ip_adres','{kay_tarih}','{kay_saat}','OK','{mdbdurum}')
END";

                }

                
                check = check.Replace("{cihaz_id}", sqlSayi(dev_id));
                check = check.Replace("{mac_adres}", sqlMetin(mac_adres));
                check = check.Replace("{tarih}", sqlMetin(tarih));
                check = check.Replace("{saat}", sqlMetin(saat));
                // mdbdurum is stored as quoted text, so only quote doubling applies to it.
                check = check.Replace("{mdbdurum}", sqlMetin(mdbdurum));
                check = check.Replace("{ip_adres}", sqlMetin(System.Web.HttpContext.Current.Request.UserHostAddress));
                check = check.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                check = check.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");

                return db.GetDataTable_temassiz(check).Rows[0][0].ToString();
            }
            catch (Exception e)
            {
                return "HATA";
            }

        }

        /// <summary>
        /// Status poll on telemetri_durum keyed by (cihaz_id, mac_adres). It returns the stored
        /// komut and refreshes the timestamps and the caller's address, or inserts a row with komut
        /// OK on first contact. Devices whose MAC is in the fixed list get the alternating OK/RST
        /// reply instead of a reset to OK.
        /// </summary>
        [WebMethod]
        public string telemetri_durum_kaydet(string mac_adres, string dev_id, string tarih, string saat)
        {
            List<get_ws_login_model> get_ws_login_list = new List<get_ws_login_model>();
            get_ws_login_list.Clear();
            try
            {

                string check = "";
                // This list has the same entries as the one in telemetri_durum_kaydet_MDB, and it
                // is compared with the same ordinal, case-sensitive ==.
                if (mac_adres == "E8:DB:84:E5:FA:7B" || mac_adres == "C8:C9:A3:69:E8:AE" ||
                    mac_adres == "EC:FA:BC:63:28:CB" || mac_adres == "34:AB:95:24:89:DF" ||
                    mac_adres == "C8:C9:A3:69:CB:F4" || mac_adres == "E8:DB:84:E5:CA:EC" ||
                    mac_adres == "EC:FA:BC:63:1D:E1" || mac_adres == "C8:C9:A3:64:9B:BC" ||
                    mac_adres == "34:94:54:61:F2:9F" || mac_adres == "C8:C9:A3:69:E5:46" ||
                    mac_adres == "C8:C9:A3:69:CD:6F" || mac_adres == "C8:C9:A3:69:C7:9D" ||
                    mac_adres == "58:BF:25:DA:C0:28" || mac_adres == "EC:FA:BC:63:25:78" ||
                    mac_adres == "C8:C9:A3:64:9E:F7" || mac_adres == "2C:F4:32:3C:BF:32" ||
                    mac_adres == "34:94:54:61:F5:70" || mac_adres == "EC:FA:BC:63:27:A1" ||
                    mac_adres == "2C:F4:32:3C:C3:F9" || mac_adres == "DC:4F:22:7E:40:F3" ||
                    mac_adres == "E8:DB:84:E5:CA:4F" || mac_adres == "2C:F4:32:3C:BA:A3" ||
                    mac_adres == "2C:F4:32:3C:C1:21" || mac_adres == "E8:DB:84:A4:4D:88" ||
                    mac_adres == "84:F3:EB:C9:C0:82" || mac_adres == "2C:F4:32:3C:BC:A1" ||
                    mac_adres == "D8:F1:5B:02:17:DD" || mac_adres == "C8:C9:A3:69:C8:52" ||
                    mac_adres == "2C:F4:32:3C:BC:43" || mac_adres == "84:CC:A8:B1:58:DD" ||
                    mac_adres == "84:F3:EB:CA:3D:49" || mac_adres == "2C:F4:32:3C:C6:04")
                {
                    // Listed devices toggle komut: a stored RST becomes OK and anything else
                    // becomes RST. The SELECT above returns the value from before the toggle.
                    check = @"IF EXISTS(select 1 from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}')
BEGIN
SELECT komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'

IF EXISTS(select komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}' and komut='RST')
BEGIN
update telemetri_durum set komut='OK',kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END
ELSE BEGIN
update telemetri_durum set komut='RST',kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END


END

ELSE BEGIN
SELECT 'OK'
insert into telemetri_durum(mac_adres,cihaz_id,tarih,saat,ip_adres,kay_tarih,kay_saat,komut) values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','ip_adres','{kay_tarih}','{kay_saat}','OK')
END";

                }
                else { 

                    // For unlisted devices the stored komut is returned once and then overwritten
                    // with OK.
                    check = @"IF EXISTS(select 1 from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}')
BEGIN
SELECT komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
update telemetri_durum set komut='OK',kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END

ELSE BEGIN
SELECT 'OK'
insert into telemetri_durum(mac_adres,cihaz_id,tarih,saat,ip_adres,kay_tarih,kay_saat,komut) values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','ip_adres','{kay_tarih}','{kay_saat}','OK')
END";

                }



                check = check.Replace("{cihaz_id}", sqlSayi(dev_id));
                check = check.Replace("{mac_adres}", sqlMetin(mac_adres));
                check = check.Replace("{tarih}", sqlMetin(tarih));
                check = check.Replace("{saat}", sqlMetin(saat));
                check = check.Replace("{ip_adres}", sqlMetin(System.Web.HttpContext.Current.Request.UserHostAddress));
                check = check.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                check = check.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");

                return db.GetDataTable_temassiz(check).Rows[0][0].ToString();
            }
            catch (Exception e)
            {
                return "HATA";
            }

        }

        /// <summary>
        /// Same poll and toggle logic as telemetri_durum_kaydet, on the same telemetri_durum table.
        /// </summary>
        [WebMethod]
        public string telemetri_durum_kaydet_elnonor(string mac_adres, string dev_id, string tarih, string saat)
        {
            List<get_ws_login_model> get_ws_login_list = new List<get_ws_login_model>();
            get_ws_login_list.Clear();
            try
            {

                string check = "";
                // The list starts with one extra entry written in lower case. Because == is
                // case-sensitive, a device must send that MAC in lower case to match it, while the
                // other entries match only in upper case.
                if (mac_adres == "48:3f:da:05:44:e3" || mac_adres == "E8:DB:84:E5:FA:7B" || mac_adres == "C8:C9:A3:69:E8:AE" ||
                    mac_adres == "EC:FA:BC:63:28:CB" || mac_adres == "34:AB:95:24:89:DF" ||
                    mac_adres == "C8:C9:A3:69:CB:F4" || mac_adres == "E8:DB:84:E5:CA:EC" ||
                    mac_adres == "EC:FA:BC:63:1D:E1" || mac_adres == "C8:C9:A3:64:9B:BC" ||
                    mac_adres == "34:94:54:61:F2:9F" || mac_adres == "C8:C9:A3:69:E5:46" ||
                    mac_adres == "C8:C9:A3:69:CD:6F" || mac_adres == "C8:C9:A3:69:C7:9D" ||
                    mac_adres == "58:BF:25:DA:C0:28" || mac_adres == "EC:FA:BC:63:25:78" ||
                    mac_adres == "C8:C9:A3:64:9E:F7" || mac_adres == "2C:F4:32:3C:BF:32" ||
                    mac_adres == "34:94:54:61:F5:70" || mac_adres == "EC:FA:BC:63:27:A1" ||
                    mac_adres == "2C:F4:32:3C:C3:F9" || mac_adres == "DC:4F:22:7E:40:F3" ||
                    mac_adres == "E8:DB:84:E5:CA:4F" || mac_adres == "2C:F4:32:3C:BA:A3" ||
                    mac_adres == "2C:F4:32:3C:C1:21" || mac_adres == "E8:DB:84:A4:4D:88" ||
                    mac_adres == "84:F3:EB:C9:C0:82" || mac_adres == "2C:F4:32:3C:BC:A1" ||
                    mac_adres == "D8:F1:5B:02:17:DD" || mac_adres == "C8:C9:A3:69:C8:52" ||
                    mac_adres == "2C:F4:32:3C:BC:43" || mac_adres == "84:CC:A8:B1:58:DD" ||
                    mac_adres == "84:F3:EB:CA:3D:49" || mac_adres == "2C:F4:32:3C:C6:04")
                {
                    // Toggle for listed devices: RST becomes OK, anything else becomes RST, and
                    // the caller sees the value from before the change.
                    check = @"IF EXISTS(select 1 from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}')
BEGIN
SELECT komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'

IF EXISTS(select komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}' and komut='RST')
BEGIN
update telemetri_durum set komut='OK',kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END
ELSE BEGIN
update telemetri_durum set komut='RST',kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END

END

ELSE BEGIN
SELECT 'OK'
insert into telemetri_durum(mac_adres,cihaz_id,tarih,saat,ip_adres,kay_tarih,kay_saat,komut) values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','ip_adres','{kay_tarih}','{kay_saat}','OK')
END";

                }
                else
                {

                    // Unlisted devices receive their stored komut once, after which it is reset to
                    // OK.
                    check = @"IF EXISTS(select 1 from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}')
BEGIN
SELECT komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
update telemetri_durum set komut='OK',kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END

ELSE BEGIN
SELECT 'OK'
insert into telemetri_durum(mac_adres,cihaz_id,tarih,saat,ip_adres,kay_tarih,kay_saat,komut) values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','ip_adres','{kay_tarih}','{kay_saat}','OK')
END";
                }

                check = check.Replace("{cihaz_id}", sqlSayi(dev_id));
                check = check.Replace("{mac_adres}", sqlMetin(mac_adres));
                check = check.Replace("{tarih}", sqlMetin(tarih));
                check = check.Replace("{saat}", sqlMetin(saat));
                check = check.Replace("{ip_adres}", sqlMetin(System.Web.HttpContext.Current.Request.UserHostAddress));
                check = check.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                check = check.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");

                return db.GetDataTable_temassiz(check).Rows[0][0].ToString();
            }
            catch (Exception e)
            {
                return "HATA";
            }

        }

        /// <summary>
        /// Card sale that records the product and charges the member. The u_id comes from
        /// cihaz_depo for the slot when the device's c_tip_id is 0. Otherwise it comes from
        /// icecek_grup_tanim for the device's ic_grup_id and slot. A missing c_tip_id counts as 9,
        /// which takes the second path, and a missing product gives 0. After the insert,
        /// uyeler.bakiye of the member whose uye_id equals cardId is reduced by the price. An
        /// unknown device is logged and answered with 'BHATA' as in addSale_m_elnonor.
        /// </summary>
        [WebMethod]
        public string addSaleCard_m(string mac_adres,string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, String sira, String tl, String siraeksi)
        {
            List<get_ws_login_model> get_ws_login_list = new List<get_ws_login_model>();
            get_ws_login_list.Clear();
            try
            {
                // The charge equals tl, except on devices with c_tip_id 1 when tl is exactly 0.5.
                // Example: tl "50" gives 0.50, so such a device deducts 0.45 while any other
                // device deducts 0.50.
                string check = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\nBEGIN\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')\r\n\r\n\r\nupdate uyeler set bakiye=bakiye-(case when (select c_tip_id from cihazlar where cihaz_id={dev_id})=1 and {tl}=0.5 then 0.45 else {tl} end) where uye_id={cardId}\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')\r\nselect 'BHATA'\r\nEND";
                check = check.Replace("{cihaz_id}", sqlSayi(dev_id));
                check = check.Replace("{pass}", "***");
                check = check.Replace("{dev_id}", sqlSayi(dev_id));
                check = check.Replace("{sales_id}", sqlSayi(sales_id));
                check = check.Replace("{saleType}", sqlSayi(saleType));
                check = check.Replace("{cardId}", sqlSayi(cardId));
                // {cardId1} appears only in the logged text of the ELSE branch, so it gets the
                // same validated card number.
                check = check.Replace("{cardId1}", sqlSayi(cardId));
                // Only the exact text "1" shifts the slot number. Any other siraeksi, including
                // null, keeps sira as sent.
                if (siraeksi == "1")
                {
                    // Convert.ToInt32 turns "5" into 4, and a null sira gives -1 because
                    // Convert.ToInt32(null) is 0. A non-integer such as "5.0" throws and the call
                    // replies "HATA".
                    check = check.Replace("{sira}", (Convert.ToInt32(sira)-1).ToString());
                }
                else
                {
                    // Unlike the sale without a card, sira is validated as a number here, because
                    // the template also uses it unquoted in sira={sira}.
                    check = check.Replace("{sira}", sqlSayi(sira));
                }                
                check = check.Replace("{tarih}", sqlMetin(tarih));
                check = check.Replace("{saat}", sqlMetin(saat));
                // The same hundredths conversion feeds both the stored price and the balance
                // deduction: "120" becomes 1.20.
                check = check.Replace("{tl}", "(convert(decimal(18, 2), " + sqlSayi(tl) + ") / 100)");
                check = check.Replace("{ip_adres}", sqlMetin(System.Web.HttpContext.Current.Request.UserHostAddress));
                check = check.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                check = check.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                check = check.Replace("{mac_adres}", sqlMetin(mac_adres));

                return db.GetDataTable_temassiz(check).Rows[0][0].ToString();
            }
            catch (Exception e)
            {
                return "HATA";
            }

        }

        /// <summary>
        /// Records a QR-style card sale in otomat_satis_karekod, with the card stored as text in
        /// kart_no and the fixed text OK in the ip_adres column. It then sets bakiye to 0 in
        /// uyeler_karekod for rows whose cardhex equals cardId, except uye_id 84, 86, 87 and 88. No
        /// device existence check is made, so the reply is the 'OK' from OUTPUT or "HATA".
        /// </summary>
        [WebMethod]
        public string addSaleCard_karekod_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, String sira, String tl, String yukle ,String siraeksi)
        {
            List<get_ws_login_model> get_ws_login_list = new List<get_ws_login_model>();
            get_ws_login_list.Clear();
            try
            {
                    string check = "insert into otomat_satis_karekod(oto_id,kayit_id,satis_tipi,kart_no,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},'{cardId}',0,'{tarih}','{saat}','{sira}',{tl},0,'OK','{kay_tarih}','{kay_saat}','{mac_adres}')" +
                    "\r\nupdate uyeler_karekod set bakiye=0 where cardhex='{cardId}' and uye_id not in (84,86,87,88)";
                check = check.Replace("{cihaz_id}", dev_id);
                check = check.Replace("{pass}", pass);
                // dev_id is placed in quotes here, so it is only quote-doubled and not checked as
                // a number.
                check = check.Replace("{dev_id}", sqlMetin(dev_id));
                check = check.Replace("{sales_id}", sqlSayi(sales_id));
                check = check.Replace("{yuklenen}", yukle);
                check = check.Replace("{saleType}", sqlSayi(saleType));
                // cardId is quote-doubled text because it is compared with cardhex as a string,
                // for example a hex card code.
                check = check.Replace("{cardId}", sqlMetin(cardId));
                check = check.Replace("{cardId1}", cardId);                
                check = check.Replace("{sira}", sqlMetin(sira));
                check = check.Replace("{tarih}", sqlMetin(tarih));
                check = check.Replace("{saat}", sqlMetin(saat));
                // Only the exact pair dev_id "1081" and sira "74" ignores the sent tl and stores
                // 350 / 100, which is 3.50. For every other pair, tl is validated and divided by
                // 100.
                if (dev_id == "1081" && sira == "74")
                {
                    check = check.Replace("{tl}", "(convert(decimal(18, 2), " + 350 + ") / 100)");
                }
                else
                {
                    check = check.Replace("{tl}", "(convert(decimal(18, 2), " + sqlSayi(tl) + ") / 100)");
                }

                check = check.Replace("{ip_adres}", yukle);
                check = check.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                check = check.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                check = check.Replace("{mac_adres}", sqlMetin(mac_adres));
                return db.GetDataTable_temassiz(check).Rows[0][0].ToString();
            }
            catch (Exception e)
            {
                return "HATA";
            }

        }

        /// <summary>
        /// Sale with an optional top-up on a member card. The sale is inserted into otomat_satis,
        /// and uyeler.bakiye for uye_id = cardId is reduced by tl / 100. When yukle is not "0.00",
        /// the sale row's ip_adres is set to YUK. The top-up is also written to log_bakiye with
        /// yontem OTOMAT_YUKLEME and added to the balance before the price is taken. The reply is
        /// the 'OK' from OUTPUT or "HATA".
        /// </summary>
        [WebMethod]
        public string addSaleCard_yuklesat_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, String sira, String tl, String yukle, String siraeksi)
        {
            List<get_ws_login_model> get_ws_login_list = new List<get_ws_login_model>();
            get_ws_login_list.Clear();
            try
            {
                string check = "";
                // This is an exact string comparison, so "0", "0.0" or null also take the top-up
                // path. In that case the amount added is whatever {yuklenen} holds, and a null
                // yukle makes sqlSayi throw.
                if (yukle != "0.00")
                {
                    // Example: yukle "1000" and tl "250". SQL integer division gives 1000/100 =
                    // 10, which is logged and added. Then 2.50 is deducted, so the balance rises
                    // by 7.50. The logged amount and the credit both use {yuklenen}/100, so they
                    // stay equal.
                    check = "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},0,'{tarih}','{saat}','{sira}',{tl},0,'YUK','{kay_tarih}','{kay_saat}','{mac_adres}')" +
                                            "\r\ninsert into log_bakiye(uye_id,eklenen,tarih,saat,yontem) values({cardId},{yuklenen}/100,'{kay_tarih}','{kay_saat}','OTOMAT_YUKLEME')" +
                                            "\r\nUPDATE uyeler set bakiye=bakiye+{yuklenen}/100 where uye_id={cardId}" +
                                            "\r\nupdate uyeler set bakiye=bakiye-{tl} where uye_id={cardId}";
                }
                else
                {
                    // Without a top-up only the sale row and the deduction run, and the sale row's
                    // ip_adres holds the fixed text OK.
                    check = "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},0,'{tarih}','{saat}','{sira}',{tl},0,'OK','{kay_tarih}','{kay_saat}','{mac_adres}')" +
                                            "\r\nupdate uyeler set bakiye=bakiye-{tl} where uye_id={cardId}";
                }
                
                check = check.Replace("{cihaz_id}", dev_id);
                check = check.Replace("{pass}", pass);
                check = check.Replace("{dev_id}", sqlMetin(dev_id));
                check = check.Replace("{sales_id}", sqlSayi(sales_id));
                // yukle is validated as a number because {yuklenen} is used unquoted in
                // arithmetic. The else template has no {yuklenen}, yet a non-numeric yukle still
                // makes this line throw and the call reply "HATA".
                check = check.Replace("{yuklenen}", sqlSayi(yukle));
                check = check.Replace("{saleType}", sqlSayi(saleType));
                // cardId must be numeric here because it is matched against uye_id unquoted.
                check = check.Replace("{cardId}", sqlSayi(cardId));
                check = check.Replace("{cardId1}", cardId);
                check = check.Replace("{sira}", sqlMetin(sira));
                check = check.Replace("{tarih}", sqlMetin(tarih));
                check = check.Replace("{saat}", sqlMetin(saat));
                // Same fixed-price override as in addSaleCard_karekod_m: dev_id "1081" with sira
                // "74" stores and deducts 3.50 whatever tl says.
                if(dev_id=="1081" && sira == "74")
                {
                    check = check.Replace("{tl}", "(convert(decimal(18, 2), " + 350 + ") / 100)");
                }
                else
                {
                    check = check.Replace("{tl}", "(convert(decimal(18, 2), " + sqlSayi(tl) + ") / 100)");
                }
                
                // The templates here have no {ip_adres} placeholder; the sale row's ip_adres gets
                // the fixed text YUK or OK from the template.
                check = check.Replace("{ip_adres}", yukle);
                check = check.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                check = check.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                check = check.Replace("{mac_adres}", sqlMetin(mac_adres));
                return db.GetDataTable_temassiz(check).Rows[0][0].ToString();
            }
            catch (Exception e)
            {
                return "HATA";
            }

        }

        /// <summary>
        /// Prepares a value for use inside a single-quoted SQL literal. It does not check length or
        /// content.
        /// </summary>
        private static string sqlMetin(string deger)
        {
            // Doubling quotes turns O'Neil into O''Neil, which SQL reads back as O'Neil. A null
            // input returns null, and string.Replace with a null new value removes the
            // placeholder, leaving an empty literal ''.
            return deger == null ? null : deger.Replace("'", "''");
        }

        /// <summary>
        /// Returns the value unchanged when it is a plain decimal number and throws FormatException
        /// otherwise. Callers rely on that exception reaching their catch, which replies "HATA".
        /// </summary>
        private static string sqlSayi(string deger)
        {
            // Accepted values are an optional minus sign, at least one digit and an optional
            // fraction after a single dot. "-3", "12" and "1.50" pass, while "1e5", "+4", ".5",
            // "1,5", "" and null fail. \z anchors at the absolute end, so a trailing newline is
            // also rejected.
            if (deger == null || !Regex.IsMatch(deger, @"^-?[0-9]+(\.[0-9]+)?\z"))
                throw new FormatException();
            return deger;
        }
    }
}
