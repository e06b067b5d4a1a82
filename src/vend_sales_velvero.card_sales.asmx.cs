/*
 * Records card sales from vending devices in the database, deducting the price from a member's
 * balance. When a top-up amount comes with the sale, some templates first credit it and log it in
 * log_bakiye. Each method picks a T-SQL template by comparing inputs as text, fills its {name}
 * placeholders with Replace through the Number and Quote helpers, and returns the first cell of
 * the result, normally the OK emitted by the sale insert's OUTPUT clause. The amounts tl and yukle
 * are divided by 100 inside SQL. The last method instead charges through the payment call in the
 * other file and reduces its reply to OK or HATA.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Net.Http;
using System.Data.SqlClient;
using Newtonsoft.Json;

namespace ws_otomat_uygulama
{
    //Satis kaydını dbye atan metot,mevcut bakiyeden satılan urun düşülür.
    public partial class vend_sales_velvero : System.Web.Services.WebService
    {
        /// <summary>
        /// Records a sale for a device that must exist in cihazlar. Device 121 updates the bakiye2
        /// column and every other device updates bakiye. Any yukle other than the exact text 0.00
        /// picks a template that also credits a top-up. A known device gets an otomat_satis row and
        /// OK; an unknown one gets a text trace in otomat_satis_log and BHATA.
        /// </summary>
        [WebMethod]
        public string addSaleCard_yuklesat_m_iptal(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string yukle, string siraeksi)
        {
            List<get_ws_login_model> ws_trans = new List<get_ws_login_model>();
            ws_trans.Clear();
            try
            {
                string cmdt;
                // Only dev_id 121, compared as text, takes the bakiye2 templates in this method.
                if (dev_id == "121")
                {
                    // The text is compared exactly: 0.00 skips the top-up, but 0 or 0.0 would
                    // still pick the top-up template.
                    if (yukle != "0.00")
                    {
                        // When the device's c_tip_id is 0, u_id comes from cihaz_depo for the
                        // slot; otherwise it comes from icecek_grup_tanim for the device's
                        // ic_grup_id and slot. A missing c_tip_id reads as 9, so it takes the
                        // second path. The purchase price is then the product's u_alis_fiyat, or
                        // for the second path the recipe sum of u_alis_fiyat/gr_birim times
                        // ihtiyac. The top-up is logged and added before tl is subtracted.
                        cmdt = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},

(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then 
ISNULL((select isnull((select u_alis_fiyat from urunler where urunler.u_id=cihaz_depo.u_id),0) from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else 
ISNULL((select (SELECT sum(d) FROM (select (CONVERT(decimal(18,8),((select u_alis_fiyat/gr_birim from urunler where urunler.u_id=icecek_recete.u_id)*ihtiyac))) as d from icecek_recete where icecek_recete.ic_grup_id=icecek_grup_tanim.ic_Grup_id and icecek_recete.sira=icecek_grup_tanim.sira) T) from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end)

,'{ip_adres}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{mac_adres}')

insert into log_bakiye(uye_id,eklenen,tarih,saat,yontem,cihaz_id) values({cardId},{yuklenen}/100,convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'OTOMAT_YUKLEME',{cihaz_id})

UPDATE uyeler set bakiye2=bakiye2+{yuklenen}/100 where uye_id={cardId}
update uyeler set bakiye2=bakiye2-{tl} where uye_id={cardId}
END
ELSE
BEGIN
insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                    }
                    else
                    {
                        // Same sale insert and existence check as above, without the top-up: only
                        // the sale row and the bakiye2 deduction.
                        cmdt = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},

(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then 
ISNULL((select isnull((select u_alis_fiyat from urunler where urunler.u_id=cihaz_depo.u_id),0) from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else 
ISNULL((select (SELECT sum(d) FROM (select (CONVERT(decimal(18,8),((select u_alis_fiyat/gr_birim from urunler where urunler.u_id=icecek_recete.u_id)*ihtiyac))) as d from icecek_recete where icecek_recete.ic_grup_id=icecek_grup_tanim.ic_Grup_id and icecek_recete.sira=icecek_grup_tanim.sira) T) from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end)

,'{ip_adres}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{mac_adres}')

update uyeler set bakiye2=bakiye2-{tl} where uye_id={cardId}
END
ELSE
BEGIN
insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                    }


                }
                else
                {
                    if (yukle != "0.00")
                    {
                        // Same top-up flow as for device 121, but against bakiye: the balance
                        // first gains yuklenen/100 and then loses tl.
                        cmdt = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},

(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then 
ISNULL((select isnull((select u_alis_fiyat from urunler where urunler.u_id=cihaz_depo.u_id),0) from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else 
ISNULL((select (SELECT sum(d) FROM (select (CONVERT(decimal(18,8),((select u_alis_fiyat/gr_birim from urunler where urunler.u_id=icecek_recete.u_id)*ihtiyac))) as d from icecek_recete where icecek_recete.ic_grup_id=icecek_grup_tanim.ic_Grup_id and icecek_recete.sira=icecek_grup_tanim.sira) T) from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end)

,'{ip_adres}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{mac_adres}')

insert into log_bakiye(uye_id,eklenen,tarih,saat,yontem,cihaz_id) values({cardId},{yuklenen}/100,convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'OTOMAT_YUKLEME',{cihaz_id})

UPDATE uyeler set bakiye=bakiye+{yuklenen}/100 where uye_id={cardId}
update uyeler set bakiye=bakiye-{tl} where uye_id={cardId}
END
ELSE
BEGIN
insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                    }
                    else
                    {
                        // Plain sale against bakiye, with no log_bakiye row.
                        cmdt = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},

(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then 
ISNULL((select isnull((select u_alis_fiyat from urunler where urunler.u_id=cihaz_depo.u_id),0) from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else 
ISNULL((select (SELECT sum(d) FROM (select (CONVERT(decimal(18,8),((select u_alis_fiyat/gr_birim from urunler where urunler.u_id=icecek_recete.u_id)*ihtiyac))) as d from icecek_recete where icecek_recete.ic_grup_id=icecek_grup_tanim.ic_Grup_id and icecek_recete.sira=icecek_grup_tanim.sira) T) from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end)

,'{ip_adres}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{mac_adres}')

update uyeler set bakiye=bakiye-{tl} where uye_id={cardId}
END
ELSE
BEGIN
insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                    }


                }

                // {cihaz_id} and {dev_id} both take the device id. {cardId} and {cardId1} don't
                // overlap as text, so replacing one leaves the other intact.
                cmdt = cmdt.Replace("{cihaz_id}", Number(dev_id));
                // pass only appears inside the otomat_satis_log trace text.
                cmdt = cmdt.Replace("{pass}", Quote(pass));
                cmdt = cmdt.Replace("{dev_id}", Number(dev_id));
                cmdt = cmdt.Replace("{sales_id}", Number(sales_id));
                // {yuklenen} is divided by 100 inside the top-up templates and is absent from the
                // others.
                cmdt = cmdt.Replace("{yuklenen}", Number(yukle));
                cmdt = cmdt.Replace("{saleType}", Number(saleType));
                cmdt = cmdt.Replace("{cardId}", Number(cardId));
                cmdt = cmdt.Replace("{cardId1}", Number(cardId));
                // With siraeksi 1, every {sira} is shifted down by one, so sira 5 is looked up and
                // stored as 4. A non-integer sira makes Convert.ToInt32 throw, and the catch
                // returns HATA.
                if (siraeksi == "1")
                {
                    cmdt = cmdt.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                else
                {
                    cmdt = cmdt.Replace("{sira}", Number(sira));
                }
                cmdt = cmdt.Replace("{tarih}", Quote(tarih));
                cmdt = cmdt.Replace("{saat}", Quote(saat));
                // The special-price test uses the raw sira, before any shift. For that device and
                // slot, 350 is used whatever tl says, which gives 3.50.
                if (dev_id == "1081"&&sira=="74")
                {
                    cmdt = cmdt.Replace("{tl}", "(convert(decimal(18, 2), 350) / 100)");
                }
                else
                {
                    // tl becomes a SQL expression, so 250 turns into convert(decimal(18, 2), 250)
                    // / 100, which is 2.50. The same value goes into sat_u_fiyat and into the
                    // balance deduction.
                    cmdt = cmdt.Replace("{tl}", "(convert(decimal(18, 2), "+Number(tl)+") / 100)");
                }
                // The client address is inserted as given, inside quotes in the template.
                cmdt = cmdt.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                // Web-server local time, used only in the otomat_satis_log trace; the sale row
                // takes SQL getdate() instead.
                cmdt = cmdt.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                cmdt = cmdt.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // The MAC appears in both the sale row and the trace.
                cmdt = cmdt.Replace("{mac_adres}", Quote(mac_adres));

                // The cell read is OK from the OUTPUT clause or BHATA from the ELSE branch; a SQL
                // error or an empty result is caught and returned as HATA.
                System.Data.DataTable dt3 = new System.Data.DataTable();
                dt3 = db.GetDataTable_velvero(cmdt);
                return dt3.Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Records a sale with no device-existence check and a purchase price of 0, storing the
        /// member's bakiye as text in the ip_adres column. With a top-up, the log_bakiye row stores
        /// the balance before the credit in amount and is stamped one second earlier than now. The
        /// credit is applied next, then the sale row stores the balance after the credit, and tl is
        /// deducted last.
        /// </summary>
        [WebMethod]
        public string addSaleCard_yuklesat_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string yukle, string siraeksi)
        {
            List<get_ws_login_model> ws_trans = new List<get_ws_login_model>();
            ws_trans.Clear();
            try
            {
                string cmdt;
                // Same exact-text test as above: only 0.00 skips the top-up.
                if (yukle != "0.00")
                {
                    // Worked case with bakiye 10.00, yuklenen 150 and tl 250: amount logs 10.00,
                    // the credit of 1.50 gives 11.50, the sale row stores 11.50, and the 2.50
                    // deduction leaves 9.00. The decimal conversions keep 150/100 at 1.50 instead
                    // of integer division.
                    cmdt = @"
insert into log_bakiye(uye_id,eklenen,amount,tarih,saat,yontem,cihaz_id) values({cardId},convert(decimal(18,2),convert(decimal(18,2),{yuklenen})/convert(decimal(18,2),100)),convert(nvarchar(20),(select bakiye from uyeler where uye_id={cardId})),convert(nvarchar(20),dateadd(second,-1,getdate()),104),convert(nvarchar(20),dateadd(second,-1,getdate()),108),'OTOMAT_YUKLEME',{dev_id})
UPDATE uyeler set bakiye=bakiye+convert(decimal(18,2),convert(decimal(18,2),{yuklenen})/convert(decimal(18,2),100)) where uye_id={cardId}
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,convert(nvarchar(20),(select bakiye from uyeler where uye_id={cardId})),convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{mac_adres}')
update uyeler set bakiye=bakiye-{tl} where uye_id={cardId}";
                }
                else {
                    // Without a top-up, only the sale insert and the deduction run, and kay_tarih
                    // and kay_saat stay as placeholders for the replacements further down.
                    cmdt = @"
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,convert(nvarchar(20),(select bakiye from uyeler where uye_id={cardId})),'{kay_tarih}','{kay_saat}','{mac_adres}')
update uyeler set bakiye=bakiye-{tl} where uye_id={cardId}";
                }

                cmdt = cmdt.Replace("{cihaz_id}", dev_id);
                cmdt = cmdt.Replace("{pass}", pass);
                // {dev_id} fills oto_id, the cihazlar and cihaz_depo lookups, and
                // log_bakiye.cihaz_id.
                cmdt = cmdt.Replace("{dev_id}", Number(dev_id));
                cmdt = cmdt.Replace("{sales_id}", Number(sales_id));
                cmdt = cmdt.Replace("{yuklenen}", Number(yukle));
                cmdt = cmdt.Replace("{saleType}", Number(saleType));
                cmdt = cmdt.Replace("{cardId}", Number(cardId));
                cmdt = cmdt.Replace("{cardId1}", cardId);
                cmdt = cmdt.Replace("{sira}", Number(sira));
                cmdt = cmdt.Replace("{tarih}", Quote(tarih));
                cmdt = cmdt.Replace("{saat}", Quote(saat));
                // The same fixed price of 350, giving 3.50, applies for this device and slot here.
                if (dev_id == "1081" && sira == "74")
                {
                    cmdt = cmdt.Replace("{tl}", "(convert(decimal(18, 2), 350) / 100)");
                }
                else
                {
                    // tl becomes convert(decimal(18, 2), tl) / 100, so 250 is charged and stored
                    // as 2.50.
                    cmdt = cmdt.Replace("{tl}", "(convert(decimal(18, 2), " + Number(tl) + ") / 100)");
                }
                cmdt = cmdt.Replace("{ip_adres}", yukle);
                // These values close and reopen the quoted literal, so '{kay_tarih}' becomes
                // ''+convert(nvarchar(20),getdate(),104)+'' and SQL concatenates the server date
                // into the column.
                cmdt = cmdt.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                cmdt = cmdt.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                cmdt = cmdt.Replace("{mac_adres}", Quote(mac_adres));

                // The first cell is the OK emitted by the sale insert's OUTPUT clause, because the
                // log insert and the updates return no rows. Any SQL error gives HATA.
                System.Data.DataTable dt3 = new System.Data.DataTable();
                dt3 = db.GetDataTable_velvero(cmdt);
                return dt3.Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Records a sale like the device-121 path of the first method: it checks that the device
        /// exists in cihazlar, inserts the sale with its purchase price, and deducts tl from
        /// bakiye2, answering OK or BHATA. Both templates run the same statements, and neither
        /// writes log_bakiye.
        /// </summary>
        [WebMethod]
        public string addSaleCard_yuklesat_m_cyvotec(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string yukle, string siraeksi)
        {
            List<get_ws_login_model> ws_trans = new List<get_ws_login_model>();
            ws_trans.Clear();
            try
            {
                string cmdt;

                if (yukle != "0.00")
                {
                    // Existence check, then the sale insert with the purchase price worked out as
                    // in the other templates, then the bakiye2 deduction; an unknown device gets a
                    // log trace and BHATA.
                    cmdt = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},

(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then 
ISNULL((select isnull((select u_alis_fiyat from urunler where urunler.u_id=cihaz_depo.u_id),0) from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else 
ISNULL((select (SELECT sum(d) FROM (select (CONVERT(decimal(18,8),((select u_alis_fiyat/gr_birim from urunler where urunler.u_id=icecek_recete.u_id)*ihtiyac))) as d from icecek_recete where icecek_recete.ic_grup_id=icecek_grup_tanim.ic_Grup_id and icecek_recete.sira=icecek_grup_tanim.sira) T) from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end)

,'{ip_adres}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{mac_adres}')

update uyeler set bakiye2=bakiye2-{tl} where uye_id={cardId}
END
ELSE
BEGIN
insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                else {
                    cmdt = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},

(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then 
ISNULL((select isnull((select u_alis_fiyat from urunler where urunler.u_id=cihaz_depo.u_id),0) from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else 
ISNULL((select (SELECT sum(d) FROM (select (CONVERT(decimal(18,8),((select u_alis_fiyat/gr_birim from urunler where urunler.u_id=icecek_recete.u_id)*ihtiyac))) as d from icecek_recete where icecek_recete.ic_grup_id=icecek_grup_tanim.ic_Grup_id and icecek_recete.sira=icecek_grup_tanim.sira) T) from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end)

,'{ip_adres}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{mac_adres}')

update uyeler set bakiye2=bakiye2-{tl} where uye_id={cardId}
END
ELSE
BEGIN
insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }

                cmdt = cmdt.Replace("{cihaz_id}", Number(dev_id));
                cmdt = cmdt.Replace("{pass}", Quote(pass));
                cmdt = cmdt.Replace("{dev_id}", Number(dev_id));
                cmdt = cmdt.Replace("{sales_id}", Number(sales_id));
                cmdt = cmdt.Replace("{yuklenen}", yukle);
                cmdt = cmdt.Replace("{saleType}", Number(saleType));
                cmdt = cmdt.Replace("{cardId}", Number(cardId));
                cmdt = cmdt.Replace("{cardId1}", Number(cardId));
                // The slot shift works as in the first method: with siraeksi 1, sira 1 becomes 0
                // everywhere it is used.
                if (siraeksi == "1")
                {
                    cmdt = cmdt.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());

                }
                else
                {
                    cmdt = cmdt.Replace("{sira}", Number(sira));

                }
                cmdt = cmdt.Replace("{tarih}", Quote(tarih));
                cmdt = cmdt.Replace("{saat}", Quote(saat));
                // The raw sira is compared, so the fixed price still applies when siraeksi shifts
                // the stored slot to 73.
                if (dev_id == "1081" && sira == "74")
                {
                    cmdt = cmdt.Replace("{tl}", "(convert(decimal(18, 2), 350) / 100)");
                }
                else
                {
                    // tl becomes convert(decimal(18, 2), tl) / 100, the same value used for
                    // sat_u_fiyat and the bakiye2 deduction.
                    cmdt = cmdt.Replace("{tl}", "(convert(decimal(18, 2), " + Number(tl) + ") / 100)");
                }
                // The client address and the web server's local date and time only feed the sale
                // row's ip_adres and the log trace.
                cmdt = cmdt.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                cmdt = cmdt.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                cmdt = cmdt.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                cmdt = cmdt.Replace("{mac_adres}", Quote(mac_adres));

                // The first cell is OK or BHATA; any exception is returned as HATA.
                System.Data.DataTable dt3 = new System.Data.DataTable();
                dt3 = db.GetDataTable_velvero(cmdt);
                return dt3.Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Charges the card through the payment call as a LAST-AUTH request, with dev_id as
        /// terminalNo and sira as slot, and writes no database row. It answers OK for any reply
        /// except the HATA that the call returns when it throws.
        /// </summary>
        [WebMethod]
        public string OBTETRA_addSaleCard_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl,string siraeksi,string devToken,string authToken)
        {
            List<get_ws_login_model> ws_trans = new List<get_ws_login_model>();
            ws_trans.Clear();
            try
            {
                // For the amount, dots in tl become commas and Convert.ToDecimal reads the result
                // with the current culture. Decimal.Round to 0 places then rounds halves to even.
                // Under a comma-decimal culture, 250.00 gives 250 and 12.50 gives 12.
                string sonuc=OBTETRA_Auth(devToken, authToken, "LAST-AUTH", "", cardId, dev_id, mac_adres, Decimal.Round(Convert.ToDecimal(tl.Replace(".", ",")), 0).ToString(), sira);
                string sonuc2 = "";

                if (sonuc != "HATA")
                {
                    return "OK";
                }
               
                    return "HATA";
            }
            catch (Exception ex)
            {
                // A failed conversion of tl, or any other exception, returns HATA.
                return "HATA";
            }
        }
    }
}
