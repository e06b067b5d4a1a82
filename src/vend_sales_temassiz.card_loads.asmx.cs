/*
 * Web methods that serve vending devices with contactless card work: balance lookups, balance
 * top-ups, sale recording and RF card registration. Each method builds a T-SQL batch from a
 * template by replacing {name} placeholders, passing text through Metin and numbers through Sayi.
 * It runs the batch through the shared db helper and returns the first cell of the first row. Most
 * methods turn any exception into "HATA", so a missing row, a bad number or a SQL error all look
 * the same to the caller. Balances go out as whole hundredths and amounts come in as hundredths.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Services;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// vend_sales_temassiz için özet açıklama
    /// </summary>
    public partial class vend_sales_temassiz : System.Web.Services.WebService
    {
        /// <summary>
        /// Shared by every web method on this instance; each method chooses which of its query
        /// methods (GetDataTable_testdb, GetDataTable_temassiz, cmd_veldedex) runs the batch.
        /// </summary>
        Fonksiyon db = new Fonksiyon();

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. "A'B"
        /// becomes "A''B"; null stays null, and string.Replace with a null replacement deletes the
        /// placeholder, leaving an empty literal such as cardhex=''.
        /// </summary>
        private static string Metin(string deger)
        {
            return deger == null ? null : deger.Replace("'", "''");
        }

        /// <summary>
        /// Checks that the text is a plain invariant-culture number (optional leading sign,
        /// optional dot, no spaces, separators or exponent) and returns the original string, not
        /// the parsed value, for unquoted use in SQL; "-12.50" passes, "12,50" or " 5" throw
        /// FormatException, which callers turn into "HATA", and null passes through unchecked.
        /// </summary>
        private static string Sayi(string deger)
        {
            decimal sayi;
            if (deger != null && !decimal.TryParse(deger, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out sayi))
            {
                throw new FormatException();
            }
            return deger;
        }


        /// <summary>
        /// Balance lookup in the test database for a card with a positive balance; the answer is
        /// "balance×100,member id", or "HATA".
        /// </summary>
        [WebMethod]
        public string test16_kart_sorgulaYeni(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> getdata = new List<get_ws_login_model>();
            getdata.Clear();
            try
            {
                // The balance is rounded to hundredths as a whole number, e.g. bakiye 12.34 and
                // uye_id 57 give "1234,57"; a zero or negative balance takes the ELSE branch.
                string sorgu = @"IF EXISTS(select 1 from uyeler where cardhex='{kartid}' and bakiye>0)
BEGIN
SELECT CONVERT(NVARCHAR(20),convert(decimal(18,0),bakiye*100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where cardhex='{kartid}'
END
ELSE
BEGIN
SELECT 'HATA' END";

                sorgu = sorgu.Replace("{kartid}", Metin(kartid));
                // Both branches always yield one row, so Rows[0] only throws when the batch itself
                // fails; if several members share the card, only the first row is returned.
                string sonuc = db.GetDataTable_testdb(sorgu).Rows[0][0].ToString();
                return sonuc;


            }
            catch (Exception)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Records one card sale: when the device exists it inserts the sale and lowers the
        /// member's balance, returning "OK" from the OUTPUT clause; otherwise it stores the
        /// would-be insert as text in otomat_satis_log and returns "BHATA".
        /// </summary>
        [WebMethod]
        public string test16_addSaleCard_m(string mac_adres,string cardId, string saleType, string dev_id,string pass,string sales_id,string tarih,string saat,string sira,string tl,string siraeksi)
        {
            List<get_ws_login_model> getdata = new List<get_ws_login_model>();
            getdata.Clear();
            try
            {
                // The product id comes from cihaz_depo by slot when the device's c_tip_id is 0,
                // else from the device's drink group in icecek_grup_tanim; an unknown device type
                // defaults to 9 and so takes the second path. In the ELSE branch the insert is
                // kept inside one string literal, with /ust marking where quotes would go; this
                // method never replaces /ust, so the logged text keeps the markers.
                string sorgu = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')


update uyeler set bakiye=bakiye-(case when (select c_tip_id from cihazlar where cihaz_id={dev_id})=1 and {tl}=0.5 then 0.45 else {tl} end) where uye_id={cardId}
END
ELSE
BEGIN
insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";

                // The device check uses dev_id as well; there is no separate device parameter.
                sorgu = sorgu.Replace("{cihaz_id}", Sayi(dev_id));
                sorgu = sorgu.Replace("{pass}",  Metin(pass));
                sorgu = sorgu.Replace("{dev_id}", Sayi(dev_id));
                sorgu = sorgu.Replace("{sales_id}",  Sayi(sales_id) );
                sorgu = sorgu.Replace("{saleType}", Sayi(saleType));
                // "{cardId}" is not a substring of "{cardId1}", so the order of these two
                // replacements does not matter; cardId is used both as kart_id and as the uye_id
                // whose balance drops.
                sorgu = sorgu.Replace("{cardId}", Sayi(cardId));
                sorgu = sorgu.Replace("{cardId1}", Sayi(cardId));
                // With siraeksi "1" the slot is shifted down by one, e.g. "5" becomes "4"; a
                // non-integer throws and yields "HATA", while a null sira becomes "-1".
                if (siraeksi=="1")
                {
                    sorgu = sorgu.Replace("{sira}", (Convert.ToInt32(sira)-1).ToString());
                }
                else
                {
                    sorgu = sorgu.Replace("{sira}", Sayi(sira));
                }
                
                sorgu = sorgu.Replace("{tarih}", Metin(tarih));
                sorgu = sorgu.Replace("{saat}", Metin(saat));
                // tl arrives in hundredths and is expanded inline wherever it appears, including
                // the comparison in the balance update, e.g. "250" becomes (convert(decimal(18,
                // 2), 250) / 100) = 2.50.
                sorgu = sorgu.Replace("{tl}", "(convert(decimal(18, 2), " + Sayi(tl) + ") / 100)");
                sorgu = sorgu.Replace("{ip_adres}",  HttpContext.Current.Request.UserHostAddress);
                // The template wraps this placeholder in quotes, so the result
                // ''+convert(nvarchar(20),getdate(),104)+'' closes the literal, appends the server
                // date as dd.mm.yyyy and reopens an empty literal; style 108 below gives hh:mi:ss
                // the same way.
                sorgu = sorgu.Replace("{kay_tarih}", "'" + @"+convert(nvarchar(20),getdate(),104)+" + "'");
                sorgu = sorgu.Replace("{kay_saat}", "'" + @"+convert(nvarchar(20),getdate(),108)+" + "'");
                sorgu = sorgu.Replace("{mac_adres}", Metin(mac_adres));

                // The first cell is "OK" from the insert's OUTPUT or "BHATA" from the ELSE branch.
                string sonuc = db.GetDataTable_testdb(sorgu).Rows[0][0].ToString();
                return sonuc;


            }
            catch (Exception)
            {
                return "HATA";
            }
        }



        /// <summary>
        /// QR-code card lookup in uyeler_karekod: every call, found or not, writes a row to
        /// log_bakiye_sorgu_karekod (member id 0 when unknown) before answering "balance×100,member
        /// id" for an active card or "HATA".
        /// </summary>
        [WebMethod]
        public string kart_sorgulaYeni_karekod(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> getdata = new List<get_ws_login_model>();
            getdata.Clear();
            try
            {
                // Negative balances are reported as 0, so -3.00 gives "0,57" rather than a
                // negative amount.
                string sorgu = @"IF EXISTS(select 1 from uyeler_karekod where uye_durum=1 and cardhex='{kartid}')
BEGIN
insert into log_bakiye_sorgu_karekod(uye_id,kart_id,kayit_tarih,kayit_saat,oto_id) values(isnull((select uye_id from uyeler_karekod where cardhex='{kartid}'),0),'{kartid}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),{cihaz_id})
SELECT CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye<0 then 0 else bakiye end) *100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler_karekod where uye_durum=1 and cardhex='{kartid}'
END
ELSE
BEGIN
insert into log_bakiye_sorgu_karekod(uye_id,kart_id,kayit_tarih,kayit_saat,oto_id) values(isnull((select uye_id from uyeler_karekod where cardhex='{kartid}'),0),'{kartid}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),{cihaz_id})
SELECT 
'HATA' END";

                sorgu = sorgu.Replace("{kartid}", Metin(kartid));
                // cihaz_id is written unquoted into both log inserts, so it must pass Sayi; a null
                // leaves "...,)" in the batch, which fails and returns "HATA".
                sorgu = sorgu.Replace("{cihaz_id}", Sayi(cihaz_id));
                string sonuc = db.GetDataTable_temassiz(sorgu).Rows[0][0].ToString();
                return sonuc;


            }
            catch (Exception)
            {
                return "HATA";
            }
        }




        /// <summary>
        /// Like kart_sorgulaYeni_yukle, but the balance is returned only while the member's summed
        /// sat_u_fiyat in otomat_satis for the fixed kay_tarih in the query stays below 125;
        /// otherwise, or when no active card matches, the answer is "HATA".
        /// </summary>
        [WebMethod]
        public string kart_sorgulaYeni_yukle_limit(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> getdata = new List<get_ws_login_model>();
            getdata.Clear();
            try
            {
                // otomat_satis.kart_id is matched against uyeler.uye_id, the same value
                // test16_addSaleCard_m writes as kart_id.
                string sorgu = @"select 
ISNULL((SELECT top 1 case when isnull((select sum(sat_u_fiyat) from otomat_satis where convert(datetime, kay_tarih) = convert(datetime, '01.02.2024') and otomat_satis.kart_id = uyeler.uye_id), 0) < 125 then
CONVERT(NVARCHAR(20), convert(decimal(18, 0), (case when bakiye < 0 then 0 else bakiye end) *100))+',' + ISNULL(convert(nvarchar(20), uye_id), '0') else
                    'HATA' END
                    from uyeler where cardhex = '{kartid}' and uye_durum = 1),'HATA')";

                sorgu = sorgu.Replace("{kartid}", Metin(kartid));
                sorgu = sorgu.Replace("{cihaz_id}", Metin(cihaz_id));
                string sonuc = db.GetDataTable_temassiz(sorgu).Rows[0][0].ToString();
                return sonuc;


            }
            catch (Exception)
            {
                return "HATA";
            }
        }



        /// <summary>
        /// Balance lookup for an active card by exact hex; ISNULL around the TOP 1 subquery
        /// guarantees one row, so an unknown card gives "HATA" rather than an empty table.
        /// </summary>
        [WebMethod]
        public string kart_sorgulaYeni_yukle(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> getdata = new List<get_ws_login_model>();
            getdata.Clear();
            try
            {
                string sorgu = @"select ISNULL((SELECT top 1 CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye<0 then 0 else bakiye end) *100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where cardhex='{kartid}' and uye_durum=1),'HATA')";

                sorgu = sorgu.Replace("{kartid}", Metin(kartid));
                sorgu = sorgu.Replace("{cihaz_id}", Metin(cihaz_id));
                string sonuc = db.GetDataTable_temassiz(sorgu).Rows[0][0].ToString();
                return sonuc;


            }
            catch (Exception)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same lookup, but the stored hex only has to end with kartid, e.g. "A1B2" matches
        /// "00A1B2"; an empty kartid matches every active card and TOP 1 returns one of them.
        /// </summary>
        [WebMethod]
        public string kart_sorgulaYeni_yukle_elnonor(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> getdata = new List<get_ws_login_model>();
            getdata.Clear();
            try
            {
                string sorgu = @"select ISNULL((SELECT top 1 CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye<0 then 0 else bakiye end) *100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where cardhex like '%{kartid}' and uye_durum=1),'HATA')";

                sorgu = sorgu.Replace("{kartid}", Metin(kartid));
                sorgu = sorgu.Replace("{cihaz_id}", Metin(cihaz_id));
                string sonuc = db.GetDataTable_temassiz(sorgu).Rows[0][0].ToString();
                return sonuc;


            }
            catch (Exception)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Looks up a suffix-matched active card in uyeler_elnonor and returns its balance; an
        /// unknown card is inserted with balance 1 and the answer "TANIMLANDI" instead of a
        /// balance.
        /// </summary>
        [WebMethod]
        public string kart_sorgulaYeni_yukle_elnonor_tanim(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> getdata = new List<get_ws_login_model>();
            getdata.Clear();
            try
            {
                // The new row stores kartid as given, while later lookups only need the stored hex
                // to end with it.
                string sorgu = @"IF EXISTS(select 1 from uyeler_elnonor where uye_durum=1 and cardhex like '%{kartid}')
BEGIN
SELECT CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye<0 then 0 else bakiye end) *100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler_elnonor where uye_durum=1 and cardhex like '%{kartid}'
END
ELSE
BEGIN
insert into uyeler_elnonor(uye_email,cardhex,uye_durum,kay_tarih,kay_saat,bakiye) OUTPUT 'TANIMLANDI' values('MAVİ YAKA ELNONOR','{kartid}',1,convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),1) END";

                sorgu = sorgu.Replace("{kartid}", Metin(kartid));
                sorgu = sorgu.Replace("{cihaz_id}", Metin(cihaz_id));
                string sonuc = db.GetDataTable_temassiz(sorgu).Rows[0][0].ToString();
                return sonuc;


            }
            catch (Exception)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Same query and result format as kart_sorgulaYeni_yukle against uyeler.
        /// </summary>
        [WebMethod]
        public string kart_sorgulaYeni_yukle_elnelix(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> getdata = new List<get_ws_login_model>();
            getdata.Clear();
            try
            {
                string sorgu = @"select ISNULL((SELECT top 1 CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye<0 then 0 else bakiye end) *100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where cardhex='{kartid}' and uye_durum=1),'HATA')";

                sorgu = sorgu.Replace("{kartid}", Metin(kartid));
                sorgu = sorgu.Replace("{cihaz_id}", Metin(cihaz_id));
                string sonuc = db.GetDataTable_temassiz(sorgu).Rows[0][0].ToString();
                return sonuc;


            }
            catch (Exception)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Top-up: yuklenen is in hundredths and is divided by 100 in SQL; a log_bakiye row tagged
        /// OTOMAT_YUKLEME_BUTON is written before the balance update, whose OUTPUT returns "OK"; an
        /// unknown member gives "HATA".
        /// </summary>
        [WebMethod]
        public string kart_yukle(string uyeid, string yuklenen, string cihaz_id)
        {
            List<get_ws_login_model> getdata = new List<get_ws_login_model>();
            getdata.Clear();
            try
            {
                // Both statements run in one batch, and the log insert comes first, so its row is
                // written before the balance changes.
                string sorgu = @"IF EXISTS(select 1 from uyeler where uye_id={uyeid})
BEGIN
insert into log_bakiye(uye_id,eklenen,tarih,saat,yontem) values({uyeid},{yuklenen}/100,'{kay_tarih}','{kay_saat}','OTOMAT_YUKLEME_BUTON')
UPDATE uyeler set bakiye=bakiye+{yuklenen}/100 OUTPUT 'OK' where uye_id={uyeid}
END
ELSE
BEGIN
SELECT 'HATA' END";

                sorgu = sorgu.Replace("{uyeid}", Sayi(uyeid));
                sorgu = sorgu.Replace("{yuklenen}", Sayi(yuklenen));
                sorgu = sorgu.Replace("{kay_tarih}", "'" + @"+convert(nvarchar(20),getdate(),104)+" + "'");
                sorgu = sorgu.Replace("{kay_saat}", "'" + @"+convert(nvarchar(20),getdate(),108)+" + "'");

                string sonuc = db.GetDataTable_temassiz(sorgu).Rows[0][0].ToString();
                return sonuc;


            }
            catch (Exception)
            {
                return "HATA";
            }
        }



        /// <summary>
        /// Same template and tables as kart_yukle.
        /// </summary>
        [WebMethod]
        public string kart_yukle_elnonor(string uyeid, string yuklenen, string cihaz_id)
        {
            List<get_ws_login_model> getdata = new List<get_ws_login_model>();
            getdata.Clear();
            try
            {
                string sorgu = @"IF EXISTS(select 1 from uyeler where uye_id={uyeid})
BEGIN
insert into log_bakiye(uye_id,eklenen,tarih,saat,yontem) values({uyeid},{yuklenen}/100,'{kay_tarih}','{kay_saat}','OTOMAT_YUKLEME_BUTON')
UPDATE uyeler set bakiye=bakiye+{yuklenen}/100 OUTPUT 'OK' where uye_id={uyeid}
END
ELSE
BEGIN
SELECT 'HATA' END";

                sorgu = sorgu.Replace("{uyeid}", Sayi(uyeid));
                sorgu = sorgu.Replace("{yuklenen}", Sayi(yuklenen));
                sorgu = sorgu.Replace("{kay_tarih}", "'" + @"+convert(nvarchar(20),getdate(),104)+" + "'");
                sorgu = sorgu.Replace("{kay_saat}", "'" + @"+convert(nvarchar(20),getdate(),108)+" + "'");

                string sonuc = db.GetDataTable_temassiz(sorgu).Rows[0][0].ToString();
                return sonuc;


            }
            catch (Exception)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Same template and tables as kart_yukle.
        /// </summary>
        [WebMethod]
        public string kart_yukle_elnelix(string uyeid, string yuklenen, string cihaz_id)
        {
            List<get_ws_login_model> getdata = new List<get_ws_login_model>();
            getdata.Clear();
            try
            {
                string sorgu = @"IF EXISTS(select 1 from uyeler where uye_id={uyeid})
BEGIN
insert into log_bakiye(uye_id,eklenen,tarih,saat,yontem) values({uyeid},{yuklenen}/100,'{kay_tarih}','{kay_saat}','OTOMAT_YUKLEME_BUTON')
UPDATE uyeler set bakiye=bakiye+{yuklenen}/100 OUTPUT 'OK' where uye_id={uyeid}
END
ELSE
BEGIN
SELECT 'HATA' END";

                sorgu = sorgu.Replace("{uyeid}", Sayi(uyeid));
                sorgu = sorgu.Replace("{yuklenen}", Sayi(yuklenen));
                sorgu = sorgu.Replace("{kay_tarih}", "'" + @"+convert(nvarchar(20),getdate(),104)+" + "'");
                sorgu = sorgu.Replace("{kay_saat}", "'" + @"+convert(nvarchar(20),getdate(),108)+" + "'");

                string sonuc = db.GetDataTable_temassiz(sorgu).Rows[0][0].ToString();
                return sonuc;


            }
            catch (Exception)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Registers an RF card once: an existing hex returns "KART TANIMLI", otherwise a row is
        /// inserted and "OK" comes back from OUTPUT.
        /// </summary>
        [WebMethod]
        public string record_rf_kart(string kart_hex, string kart_dec)
        {
            List<get_ws_login_model> getdata = new List<get_ws_login_model>();
            getdata.Clear();
            try
            {
                // The insert is positional, so its values must follow rf_kartlar's column order:
                // hex, decimal id, server-side date dd.MM.yyyy and time HH:mm:ss, client address,
                // then the fixed 0, 500 and 'ISIMSIZ KART'.
                string sorgu = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
SELECT 'KART TANIMLI'
END
ELSE
BEGIN
insert into rf_kartlar OUTPUT 'OK' values('" + Metin(kart_hex) + "','" + Metin(kart_dec)
            + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress
            + "',0,500,'ISIMSIZ KART') END";


                sorgu = sorgu.Replace("{kart_hex}", Metin(kart_hex));

                return db.GetDataTable_temassiz(sorgu).Rows[0][0].ToString();


            }
            catch (Exception)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// RF card sale: for a known hex it lowers rf_kartlar.bakiye by tl, inserts the sale and
        /// returns the remaining balance as text; an unknown hex returns "HATA".
        /// </summary>
        [WebMethod]
        public string sale_rf_kart(string kart_hex, string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> getdata = new List<get_ws_login_model>();
            getdata.Clear();
            try
            {
                // The order is update, insert, read, so @kalan holds the balance after the
                // deduction; the sale row stores tl/100, e.g. "250" as 2.50.
                string sorgu = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
declare @kalan nvarchar(20) 
update rf_kartlar set bakiye=bakiye-{tl} where kart_hex='{kart_hex}'
insert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) values('{dev_id}',{sale_id},'{tarih}','{saat}','{sira}',convert(decimal(18,2),(convert(decimal(18,2),{tl})/100)),'{host_adres}','{kay_tarih}','{kay_saat}')
select @kalan=bakiye from rf_kartlar where kart_hex='{kart_hex}'
select @kalan
END
ELSE
BEGIN
SELECT 'HATA' END";


                sorgu = sorgu.Replace("{kart_hex}", Metin(kart_hex));
                sorgu = sorgu.Replace("{tl}", Sayi(tl));
                sorgu = sorgu.Replace("{dev_id}", Metin(dev_id));
                // The template's placeholder is {sale_id} while the parameter is sales_id.
                sorgu = sorgu.Replace("{sale_id}", Sayi(sales_id));
                sorgu = sorgu.Replace("{tarih}", Metin(tarih));
                sorgu = sorgu.Replace("{saat}", Metin(saat));
                sorgu = sorgu.Replace("{sira}", Metin(sira));
                sorgu = sorgu.Replace("{host_adres}", HttpContext.Current.Request.UserHostAddress);
                sorgu = sorgu.Replace("{kay_tarih}", "'" + @"+convert(nvarchar(20),getdate(),104)+" + "'");
                sorgu = sorgu.Replace("{kay_saat}", "'" + @"+convert(nvarchar(20),getdate(),108)+" + "'");

                return db.GetDataTable_temassiz(sorgu).Rows[0][0].ToString();


            }
            catch (Exception)
            {
                return "HATA";
            }
        }



        /// <summary>
        /// Batch sale upload: veri holds one or more VALUES tuples after Fonksiyon.satis_verisi,
        /// with /ust marking quotes and {c1}/{c2} wrapping each price; a known device gets them
        /// inserted into otomat_satis, an unknown one gets veri logged and "BHATA".
        /// </summary>
        [WebMethod]
        public string addSaleP_cms_m(string mac_adres, string dev_id, string pass, string veri)
        {
            List<get_ws_login_model> getdata = new List<get_ws_login_model>();
            getdata.Clear();
            try
            {
                veri = Fonksiyon.satis_verisi(veri);
                string sorgu = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN

insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,kart_no,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' VALUES {veri}



END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";

                sorgu = sorgu.Replace("{cihaz_id}", Sayi(dev_id));
                sorgu = sorgu.Replace("{pass}", pass);
                sorgu = sorgu.Replace("{dev_id}", dev_id);
                // veri itself is not changed here, since Replace returns a new string; only the
                // {veri} copy has its /ust markers turned into quotes.
                sorgu = sorgu.Replace("{veri}", veri.Replace("/ust", "'"));
                // {c1}price{c2} expands to the price in hundredths plus the trailing columns, e.g.
                // "250" gives (convert(decimal(18, 2), 250) /
                // 100),0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}' once the /ust
                // markers become quotes.
                sorgu = sorgu.Replace("{c1}", @"(convert(decimal(18, 2), ");
                sorgu = sorgu.Replace("{c2}", @") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                // This must run after the {c1}/{c2} expansion, because that expansion adds the
                // /ust markers; the placeholders it brings in are filled further down.
                sorgu = sorgu.Replace("/ust", "'");

                // {veri1} gets the unchanged veri, so the second {c1}/{c2} pass expands markers
                // inside the log literal; the /ust markers it adds stay as text because the quote
                // conversion already ran.
                sorgu = sorgu.Replace("{veri1}", Metin(veri));
                sorgu = sorgu.Replace("{c1}", @"(convert(decimal(18, 2), ");
                sorgu = sorgu.Replace("{c2}", @") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                // The address column is filled with the constant "9999", not the request's
                // address.
                sorgu = sorgu.Replace("{ip_adres}", "9999");
                sorgu = sorgu.Replace("{kay_tarih}", "'" + @"+convert(nvarchar(20),getdate(),104)+" + "'");
                sorgu = sorgu.Replace("{kay_saat}", "'" + @"+convert(nvarchar(20),getdate(),108)+" + "'");
                sorgu = sorgu.Replace("{mac_adres}", Metin(mac_adres));
                string sonuc = db.GetDataTable_temassiz(sorgu).Rows[0][0].ToString();
                return sonuc;


            }
            catch (Exception ex)
            {
                // The failure is logged with {veri1}, {kay_tarih}, {kay_saat} and {mac_adres} left
                // as literal text and the exception text escaped; if this insert also throws, the
                // exception leaves the method, and otherwise the caller gets "OK".
                string sonuc = "insert into otomat_satis_log OUTPUT 'BHATA' values('{veri1}','{kay_tarih}','{kay_saat}','HATA:" + Metin(ex.ToString()) + "','{mac_adres}')";
                db.GetDataTable_temassiz(sonuc).Rows[0][0].ToString();

                return "OK";
            }
        }

        /// <summary>
        /// Inserts an RF card row without an existence check, logs the outcome to otomat_satis_log
        /// through cmd_veldedex and returns the OUTPUT rows as a JSON array: one element on
        /// success, [] when the insert throws.
        /// </summary>
        [WebMethod]
        public string record_rf_kart_json(string kart_hex, string kart_dec)
        {
            List<get_ws_sorgu_model1> getdata = new List<get_ws_sorgu_model1>();
            getdata.Clear();
            try
            {
                string sorgu = "insert into rf_kartlar OUTPUT 'OK' values('" + Metin(kart_hex) + "','" + Metin(kart_dec)
            + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART')";
                // Set to 1 once any OUTPUT row arrives; it picks which log text is written below.
                int sonuc10 = 0;
                foreach (DataRow row_1 in db.GetDataTable_temassiz(sorgu).Rows)
                {
                    getdata.Add(new get_ws_sorgu_model1()
                    {
                        veri1 =  row_1[0].ToString()
                });
                    sonuc10 = 1;


                }
                if (sonuc10 == 1)
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('RF KART KAYDEDİLDİ', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                else
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
            }

            catch (Exception)
            {
                // If this log call throws too, the exception leaves the method and no JSON is
                // returned.
                db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
            }

            return JsonConvert.SerializeObject(getdata);
        }



    }
}
