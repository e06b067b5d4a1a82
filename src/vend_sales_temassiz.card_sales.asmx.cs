/*
 * Records card sales from vending devices in otomat_satis and changes the card balance in uyeler;
 * one further method records a sale without a card and answers in JSON. Most methods follow the
 * same path: numeric arguments go through SqlNumber, text arguments go through SqlText, and a
 * T-SQL batch template is chosen from the amount arguments. Its {placeholders} are then filled
 * with String.Replace, and the batch is passed to db.GetDataTable_temassiz, whose first cell of
 * the first row is returned. Where tl and yukle are applied, they are divided by 100 inside SQL.
 * In the sale methods any exception becomes the string HATA instead of reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Net.Mail;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Net.Http.Headers;
using System.Net.Http;
using System.ServiceModel;

namespace ws_otomat_uygulama
{
    public partial class vend_sales_temassiz : System.Web.Services.WebService
    {
        /// <summary>
        /// Records a card sale and can first credit the card with yukle/100. The price comes from
        /// telemetri_fiyat for this device and sira, and falls back to tl/100 when no price row
        /// exists. Returns the OUTPUT 'OK' of the sale insert, or HATA when any step throws.
        /// </summary>
        [WebMethod]
        public string addSaleCard_yuklesat_m_elnonor_tutar(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string yukle, string siraeksi)
        {
            List<get_ws_login_model> modelWs = new List<get_ws_login_model>();
            modelWs.Clear();
            try
            {
                // SqlNumber throws for any text decimal.Parse rejects, so a non-numeric argument
                // goes straight to the catch and HATA. Accepted values come back unchanged, not
                // reformatted.
                dev_id = SqlNumber(dev_id);
                sales_id = SqlNumber(sales_id);
                saleType = SqlNumber(saleType);
                cardId = SqlNumber(cardId);
                tl = SqlNumber(tl);
                yukle = SqlNumber(yukle);
                // sira is text here, so its quotes are doubled and it is compared as a quoted
                // string in the telemetri_fiyat lookup.
                sira = SqlText(sira);
                tarih = SqlText(tarih);
                saat = SqlText(saat);
                mac_adres = SqlText(mac_adres);
                string query;
                // The test compares text, so only the exact string 0.00 selects the sale-only
                // batch. Inputs such as 0 or 0.000 take the top-up branch and credit zero.
                if (yukle != "0.00")
                {
                    // Top-up batch: insert the sale row marked YUK in ip_adres, log the credit in
                    // log_bakiye, add yukle/100 to the balance, then subtract the price. For
                    // example, yukle 500.00 and tl 250 with no telemetri_fiyat row credit 5.00 and
                    // debit 2.50, a net change of +2.50. If the price subquery returns more than
                    // one row, SQL Server raises an error and the method returns HATA.
                    query = "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},0,'{tarih}','{saat}','{sira}',isnull((select telemetri_fiyat.tl from telemetri_fiyat where telemetri_fiyat.cihaz_id={dev_id} and telemetri_fiyat.sira='{sira}'),{tl}),0,'YUK','{kay_tarih}','{kay_saat}','{mac_adres}')" +
                          "\r\ninsert into log_bakiye(uye_id,eklenen,tarih,saat,yontem) values({cardId},{yuklenen}/100,'{kay_tarih}','{kay_saat}','OTOMAT_YUKLEME')" +
                          "\r\nUPDATE uyeler set bakiye=bakiye+{yuklenen}/100 where uye_id={cardId}" +
                          "\r\nupdate uyeler set bakiye=bakiye-isnull((select telemetri_fiyat.tl from telemetri_fiyat where telemetri_fiyat.cihaz_id={dev_id} and telemetri_fiyat.sira='{sira}'),{tl}) where uye_id={cardId}";
                }
                else
                {
                    // Sale-only batch: the same insert marked OK, followed by a single balance
                    // debit using the same looked-up or fallback price.
                    query = "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},0,'{tarih}','{saat}','{sira}',isnull((select telemetri_fiyat.tl from telemetri_fiyat where telemetri_fiyat.cihaz_id={dev_id} and telemetri_fiyat.sira='{sira}'),{tl}),0,'OK','{kay_tarih}','{kay_saat}','{mac_adres}')" +
                    "\r\nupdate uyeler set bakiye=bakiye-isnull((select telemetri_fiyat.tl from telemetri_fiyat where telemetri_fiyat.cihaz_id={dev_id} and telemetri_fiyat.sira='{sira}'),{tl}) where uye_id={cardId}";
                }
                query = query.Replace("{cihaz_id}", dev_id);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{dev_id}", dev_id);
                query = query.Replace("{sales_id}", sales_id);
                query = query.Replace("{yuklenen}", yukle);
                query = query.Replace("{saleType}", saleType);
                query = query.Replace("{cardId}", cardId);
                query = query.Replace("{cardId1}", cardId);
                query = query.Replace("{sira}", sira);
                query = query.Replace("{tarih}", tarih);
                query = query.Replace("{saat}", saat);
                // tl becomes a decimal(18,2) divided by 100 wherever {tl} appears, so tl 250
                // yields 2.50 both as the fallback sat_u_fiyat and as the fallback debit.
                query = query.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                query = query.Replace("{ip_adres}", yukle);
                // The placeholder sits inside quotes in the template, so this replacement closes
                // and reopens them. kay_tarih therefore becomes a T-SQL expression over the
                // database server's getdate() in style 104 (dd.mm.yyyy), not a constant from this
                // process.
                query = query.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                // Same quoting approach for kay_saat, using style 108 (hh:mi:ss).
                query = query.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                query = query.Replace("{mac_adres}", mac_adres);
                // The insert's OUTPUT clause gives OK as the first cell. If the table has no rows,
                // Rows[0] throws and the catch turns that into HATA.
                return db.GetDataTable_temassiz(query).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                // Parse errors, SQL errors and an empty result all come back as the same HATA
                // string.
                return "HATA";
            }
        }

        /// <summary>
        /// Same sale flow with an optional top-up as addSaleCard_yuklesat_m_elnonor_tutar, but the
        /// price is taken from the caller's tl/100 instead of telemetri_fiyat. The exception is one
        /// device and row whose price is fixed in code.
        /// </summary>
        [WebMethod]
        public string addSaleCard_yuklesat_m_elnonor(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string yukle, string siraeksi)
        {
            List<get_ws_login_model> modelWs = new List<get_ws_login_model>();
            modelWs.Clear();
            try
            {
                dev_id = SqlNumber(dev_id);
                sales_id = SqlNumber(sales_id);
                saleType = SqlNumber(saleType);
                cardId = SqlNumber(cardId);
                tl = SqlNumber(tl);
                yukle = SqlNumber(yukle);
                sira = SqlText(sira);
                tarih = SqlText(tarih);
                saat = SqlText(saat);
                mac_adres = SqlText(mac_adres);
                string query;
                // Same text comparison as the previous method: only 0.00 skips the credit.
                if (yukle != "0.00")
                {
                    // Top-up batch: a sale row marked YUK, a log_bakiye credit entry, a balance
                    // credit of yukle/100, then a debit by whatever value replaces {tl}.
                    query = "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},0,'{tarih}','{saat}','{sira}',{tl},0,'YUK','{kay_tarih}','{kay_saat}','{mac_adres}')" +
                          "\r\ninsert into log_bakiye(uye_id,eklenen,tarih,saat,yontem) values({cardId},{yuklenen}/100,'{kay_tarih}','{kay_saat}','OTOMAT_YUKLEME')" +
                          "\r\nUPDATE uyeler set bakiye=bakiye+{yuklenen}/100 where uye_id={cardId}" +
                          "\r\nupdate uyeler set bakiye=bakiye-{tl} where uye_id={cardId}";
                }
                else
                {
                    query = "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},0,'{tarih}','{saat}','{sira}',{tl},0,'OK','{kay_tarih}','{kay_saat}','{mac_adres}')" +
                    "\r\nupdate uyeler set bakiye=bakiye-{tl} where uye_id={cardId}";
                }
                query = query.Replace("{cihaz_id}", dev_id);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{dev_id}", dev_id);
                query = query.Replace("{sales_id}", sales_id);
                query = query.Replace("{yuklenen}", yukle);
                query = query.Replace("{saleType}", saleType);
                query = query.Replace("{cardId}", cardId);
                query = query.Replace("{cardId1}", cardId);
                query = query.Replace("{sira}", sira);
                query = query.Replace("{tarih}", tarih);
                query = query.Replace("{saat}", saat);
                // Both values are compared as the strings left by SqlNumber and SqlText, so they
                // must arrive exactly as 1081 and 74. A padded value or 1081.0 falls through to
                // the caller's tl.
                if (dev_id == "1081" && sira == "74")
                {
                    // 350/100 = 3.50 replaces the caller's tl for both the recorded price and the
                    // debit.
                    query = query.Replace("{tl}", "(convert(decimal(18, 2), 350) / 100)");
                }
                else
                {
                    // Otherwise tl 250 becomes (convert(decimal(18, 2), 250) / 100) = 2.50.
                    query = query.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                }
                query = query.Replace("{ip_adres}", yukle);
                query = query.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                query = query.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                query = query.Replace("{mac_adres}", mac_adres);
                return db.GetDataTable_temassiz(query).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Variant of the previous method that also handles a tl of zero: in that case the price is
        /// the latest nonzero sat_u_fiyat already recorded for the same device and sira. Each of
        /// its four batches writes a different marker (YUK1, OK1, YUK2, OK2) into ip_adres, which
        /// shows which branch recorded the sale.
        /// </summary>
        [WebMethod]
        public string addSaleCard_yuklesat_m_elnonor_SIFIRBAK(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string yukle, string siraeksi)
        {
            List<get_ws_login_model> modelWs = new List<get_ws_login_model>();
            modelWs.Clear();
            try
            {
                dev_id = SqlNumber(dev_id);
                sales_id = SqlNumber(sales_id);
                saleType = SqlNumber(saleType);
                cardId = SqlNumber(cardId);
                tl = SqlNumber(tl);
                yukle = SqlNumber(yukle);
                sira = SqlText(sira);
                tarih = SqlText(tarih);
                saat = SqlText(saat);
                mac_adres = SqlText(mac_adres);
                string query;
                // tl has already passed SqlNumber, so it parses here. Any spelling of zero, such
                // as 0 or 0.00, chooses the reuse-last-price branch, unlike the text comparison on
                // yukle.
                if (Convert.ToDouble(tl.Replace(',', '.')) != 0)
                {
                    if (yukle != "0.00")
                    {
                        query = "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},0,'{tarih}','{saat}','{sira}',{tl},0,'YUK1','{kay_tarih}','{kay_saat}','{mac_adres}')" +
                          "\r\ninsert into log_bakiye(uye_id,eklenen,tarih,saat,yontem) values({cardId},{yuklenen}/100,'{kay_tarih}','{kay_saat}','OTOMAT_YUKLEME')" +
                          "\r\nUPDATE uyeler set bakiye=bakiye+{yuklenen}/100 where uye_id={cardId}" +
                          "\r\nupdate uyeler set bakiye=bakiye-{tl} where uye_id={cardId}";
                    }
                    else
                    {
                        query = "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},0,'{tarih}','{saat}','{sira}',{tl},0,'OK1','{kay_tarih}','{kay_saat}','{mac_adres}')" +
                        "\r\nupdate uyeler set bakiye=bakiye-{tl} where uye_id={cardId}";
                    }
                }
                else
                {
                    // With a zero tl, yukle still decides between credit-plus-sale and sale only.
                    if (yukle != "0.00")
                    {
                        // @yenSat holds the sat_u_fiyat of the highest satis_id for this device
                        // and sira with a nonzero price. It becomes both the recorded price and
                        // the debit, applied after the yukle/100 credit. For example, if the last
                        // such sale was 2.50 and yukle is 500.00, the card gains 5.00 and loses
                        // 2.50.
                        query = @"

declare @yenSat decimal(18,2)
set @yenSat=(select top 1 OS1.sat_u_fiyat from otomat_satis OS1 where OS1.oto_id={dev_id} and OS1.sira='{sira}' and OS1.sat_u_fiyat!=0 order by OS1.satis_id desc)

insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},0,'{tarih}','{saat}','{sira}',@yenSat,0,'YUK2','{kay_tarih}','{kay_saat}','{mac_adres}')" +
                          "\r\ninsert into log_bakiye(uye_id,eklenen,tarih,saat,yontem) values({cardId},{yuklenen}/100,'{kay_tarih}','{kay_saat}','OTOMAT_YUKLEME')" +
                         "\r\nUPDATE uyeler set bakiye=bakiye+{yuklenen}/100 where uye_id={cardId}" +
                         "\r\nupdate uyeler set bakiye=bakiye-@yenSat where uye_id={cardId}";
                    }
                    else
                    {
                        // Sale-only form of the reuse-last-price batch: no log_bakiye row and no
                        // credit, only the insert and the @yenSat debit.
                        query = @"
declare @yenSat decimal(18,2)
set @yenSat=(select top 1 OS1.sat_u_fiyat from otomat_satis OS1 where OS1.oto_id={dev_id} and OS1.sira='{sira}' and OS1.sat_u_fiyat!=0 order by OS1.satis_id desc)


insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},0,'{tarih}','{saat}','{sira}',@yenSat,0,'OK2','{kay_tarih}','{kay_saat}','{mac_adres}')" +
                        "\r\nupdate uyeler set bakiye=bakiye-@yenSat where uye_id={cardId}";
                    }
                }

                query = query.Replace("{cihaz_id}", dev_id);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{dev_id}", dev_id);
                query = query.Replace("{sales_id}", sales_id);
                query = query.Replace("{yuklenen}", yukle);
                query = query.Replace("{saleType}", saleType);
                query = query.Replace("{cardId}", cardId);
                query = query.Replace("{cardId1}", cardId);
                query = query.Replace("{sira}", sira);
                query = query.Replace("{tarih}", tarih);
                query = query.Replace("{saat}", saat);
                // The fixed 350 price applies here too, but only in the batches that still contain
                // {tl}. The reuse-last-price batches take their price from @yenSat instead.
                if (dev_id == "1081" && sira == "74")
                {
                    query = query.Replace("{tl}", "(convert(decimal(18, 2), 350) / 100)");
                }
                else
                {
                    query = query.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                }
                query = query.Replace("{ip_adres}", yukle);
                query = query.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                query = query.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                query = query.Replace("{mac_adres}", mac_adres);
                return db.GetDataTable_temassiz(query).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Writes no SQL itself. It hands the card, device, MAC address, rounded price and sira to
        /// OBTETRA_Auth with the LAST-AUTH step, then reduces the reply to OK or HATA.
        /// </summary>
        [WebMethod]
        public string OBTETRA_addSaleCard_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi, string devToken, string authToken)
        {
            List<get_ws_login_model> modelWs = new List<get_ws_login_model>();
            modelWs.Clear();
            try
            {
                // The arguments are passed as received, without SqlNumber or SqlText. The price
                // has its dot swapped for a comma before Convert.ToDecimal, then decimal.Round
                // with 0 digits rounds it to a whole number, with midpoints going to the even
                // neighbour (2.5 becomes 2). A value Convert.ToDecimal cannot read throws and ends
                // as HATA.
                string result = OBTETRA_Auth(devToken, authToken, "LAST-AUTH", "", cardId, dev_id, mac_adres, decimal.Round(Convert.ToDecimal(tl.Replace(".", ",")), 0).ToString(), sira);
                // Only the exact reply HATA counts as failure; any other reply yields OK.
                if (result != "HATA")
                {
                    return "OK";
                }
                return "HATA";
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Records a card sale only when dev_id exists in cihazlar: the sale row gets a product id
        /// resolved from the device type and sira, and the card is debited tl/100. For an unknown
        /// device the batch instead writes a readable copy of the insert to otomat_satis_log, with
        /// pass masked, and returns BHATA.
        /// </summary>
        [WebMethod]
        public string addSaleCard_fenlato_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
        {
            List<get_ws_login_model> modelWs = new List<get_ws_login_model>();
            modelWs.Clear();
            try
            {
                dev_id = SqlNumber(dev_id);
                sales_id = SqlNumber(sales_id);
                saleType = SqlNumber(saleType);
                cardId = SqlNumber(cardId);
                // sira must be numeric here because it is compared unquoted against
                // icecek_grup_tanim.sira and may be decremented further down.
                sira = SqlNumber(sira);
                tl = SqlNumber(tl);
                tarih = SqlText(tarih);
                saat = SqlText(saat);
                mac_adres = SqlText(mac_adres);
                // The u_id value is a CASE. When the device's c_tip_id is 0, the product comes
                // from cihaz_depo for this device and sira; otherwise it is the ic_id with this
                // sira in the device's icecek_grup_tanim group. ISNULL maps a missing device type
                // to 9, which takes the second branch, and maps a missing product to 0. The ELSE
                // text writes /ust where the live insert has single quotes, so the copied
                // statement stays inside one string literal.
                string query = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})" +
                                 "\r\nBEGIN" +
                                 "\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')" +
                                 "\r\n\r\n\r\nupdate uyeler set bakiye=bakiye-{tl} where uye_id={cardId}" +
                                 "\r\nEND" +
                                 "\r\nELSE" +
                                 "\r\nBEGIN" +
                                 "\r\ninsert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')" +
                                 "\r\nselect 'BHATA'" +
                                 "\r\nEND";
                query = query.Replace("{cihaz_id}", dev_id);
                // The log text receives *** in place of the pass argument.
                query = query.Replace("{pass}", "***");
                query = query.Replace("{dev_id}", dev_id);
                query = query.Replace("{sales_id}", sales_id);
                query = query.Replace("{saleType}", saleType);
                query = query.Replace("{cardId}", cardId);
                query = query.Replace("{cardId1}", cardId);
                // When siraeksi is 1, the row number drops by one before it fills every {sira}, so
                // sira 12 is recorded and looked up as 11. Convert.ToInt32 rejects a fractional
                // sira such as 12.5, and the catch then returns HATA.
                if (siraeksi == "1")
                {
                    query = query.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                else
                {
                    query = query.Replace("{sira}", sira);
                }
                query = query.Replace("{tarih}", tarih);
                query = query.Replace("{saat}", saat);
                query = query.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                // ip_adres holds the address of the current HTTP request's caller, not a method
                // argument.
                query = query.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                query = query.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                query = query.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                query = query.Replace("{mac_adres}", mac_adres);
                // The first cell is OK from the OUTPUT clause when the device exists, and BHATA
                // from the final select otherwise.
                return db.GetDataTable_temassiz(query).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same device check, product lookup and unknown-device log as addSaleCard_fenlato_m. The
        /// difference is that the live insert records a price of 1 and reduces the balance by 1
        /// whatever tl holds; tl only reaches the logged text of the unknown-device branch.
        /// </summary>
        [WebMethod]
        public string addSaleCard_alnotec_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
        {
            List<get_ws_login_model> modelWs = new List<get_ws_login_model>();
            modelWs.Clear();
            try
            {
                dev_id = SqlNumber(dev_id);
                sales_id = SqlNumber(sales_id);
                saleType = SqlNumber(saleType);
                cardId = SqlNumber(cardId);
                sira = SqlNumber(sira);
                tl = SqlNumber(tl);
                tarih = SqlText(tarih);
                saat = SqlText(saat);
                mac_adres = SqlText(mac_adres);
                // The literal 1 is used as written, with no division by 100, unlike tl elsewhere.
                string query = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})" +
                                 "\r\nBEGIN" +
                                 "\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',1,0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')" +
                                 "\r\n\r\n\r\nupdate uyeler set bakiye=bakiye-1 where uye_id={cardId}" +
                                 "\r\nEND" +
                                 "\r\nELSE" +
                                 "\r\nBEGIN" +
                                 "\r\ninsert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')" +
                                 "\r\nselect 'BHATA'" +
                                 "\r\nEND";
                query = query.Replace("{cihaz_id}", dev_id);
                query = query.Replace("{pass}", "***");
                query = query.Replace("{dev_id}", dev_id);
                query = query.Replace("{sales_id}", sales_id);
                query = query.Replace("{saleType}", saleType);
                query = query.Replace("{cardId}", cardId);
                query = query.Replace("{cardId1}", cardId);
                if (siraeksi == "1")
                {
                    query = query.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                else
                {
                    query = query.Replace("{sira}", sira);
                }
                query = query.Replace("{tarih}", tarih);
                query = query.Replace("{saat}", saat);
                query = query.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                query = query.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                query = query.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                query = query.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                query = query.Replace("{mac_adres}", mac_adres);
                return db.GetDataTable_temassiz(query).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same flow as addSaleCard_alnotec_m with a recorded price of 1, but the known-device
        /// branch only inserts the sale row and changes no uyeler balance.
        /// </summary>
        [WebMethod]
        public string addSaleCard_calratro_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
        {
            List<get_ws_login_model> modelWs = new List<get_ws_login_model>();
            modelWs.Clear();
            try
            {
                dev_id = SqlNumber(dev_id);
                sales_id = SqlNumber(sales_id);
                saleType = SqlNumber(saleType);
                cardId = SqlNumber(cardId);
                sira = SqlNumber(sira);
                tl = SqlNumber(tl);
                tarih = SqlText(tarih);
                saat = SqlText(saat);
                mac_adres = SqlText(mac_adres);
                string query = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})" +
                                 "\r\nBEGIN" +
                                 "\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',1,0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')" +
                                 "\r\nEND" +
                                 "\r\nELSE" +
                                 "\r\nBEGIN" +
                                 "\r\ninsert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')" +
                                 "\r\nselect 'BHATA'" +
                                 "\r\nEND";
                query = query.Replace("{cihaz_id}", dev_id);
                query = query.Replace("{pass}", "***");
                query = query.Replace("{dev_id}", dev_id);
                query = query.Replace("{sales_id}", sales_id);
                query = query.Replace("{saleType}", saleType);
                query = query.Replace("{cardId}", cardId);
                query = query.Replace("{cardId1}", cardId);
                if (siraeksi == "1")
                {
                    query = query.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                else
                {
                    query = query.Replace("{sira}", sira);
                }
                query = query.Replace("{tarih}", tarih);
                query = query.Replace("{saat}", saat);
                query = query.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                query = query.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                query = query.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                query = query.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                query = query.Replace("{mac_adres}", mac_adres);
                return db.GetDataTable_temassiz(query).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Records a sale without a card and answers with JSON. Each row the insert's OUTPUT
        /// returns becomes a get_ws_sorgu_model1 with veri1 set from the row's first cell, and the
        /// outcome is logged to otomat_satis_log as TAMAM or HATA.
        /// </summary>
        [WebMethod]
        public string record_json(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_sorgu_model1> modelWs = new List<get_ws_sorgu_model1>();
            modelWs.Clear();
            string returnJson;
            try
            {
                // dev_id is treated as text here, so unlike in the sale methods a non-numeric
                // device id is accepted and stored quoted.
                dev_id = SqlText(dev_id);
                // sales_id and tl must be numeric. tl is stored as given, without the division by
                // 100 used in the sale methods.
                sales_id = SqlNumber(sales_id);
                tarih = SqlText(tarih);
                saat = SqlText(saat);
                sira = SqlText(sira);
                tl = SqlNumber(tl);
                // Values are joined into the statement directly instead of through placeholders.
                // kay_tarih and kay_saat come from this web server's clock as dd.MM.yyyy and
                // HH:mm:ss, not from the database's getdate().
                string query = "insert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' values('" + dev_id + "'," + sales_id + ",'" + tarih + "','" + saat + "','" + sira + "'," + tl + ",'" + System.Web.HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";
                // sonuc becomes 1 once any row is read; with OUTPUT 'OK', a successful single-row
                // insert yields one row.
                int sonuc = 0;
                foreach (DataRow row in db.GetDataTable_temassiz(query).Rows)
                {
                    modelWs.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = row[0].ToString(),
                    }
                            );
                    sonuc = 1;
                }
                // A table with no rows logs HATA; TAMAM is logged only after at least one returned
                // row.
                if (sonuc == 1)
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('TAMAM', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                else
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
            }


            catch (Exception ex)
            {
                // An exception from SqlNumber, the insert or the success log lands here and logs
                // HATA. The method still returns JSON rather than the HATA string.
                db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
            }
            returnJson = string.Empty;
            // When the insert yields no row or throws before a row is read, the list is empty and
            // serializes as [].
            return JsonConvert.SerializeObject(modelWs);
        }

        /// <summary>
        /// Checks that value is a plain decimal in invariant culture and returns the original
        /// string unchanged. Allowed are surrounding whitespace, a leading sign and a dot as
        /// decimal point; thousands separators and exponents are not. Rejected text throws
        /// FormatException, null throws ArgumentNullException, and values beyond decimal's range
        /// throw OverflowException; every caller sits inside a try. Example: " 12.50" passes and
        /// keeps its leading space, while "12,50" throws.
        /// </summary>
        private static string SqlNumber(string value)
        {
            decimal.Parse(value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
            return value;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a T-SQL string literal, for
        /// example a'b becomes a''b. A null comes back as null, and a later String.Replace with a
        /// null replacement removes that placeholder.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
