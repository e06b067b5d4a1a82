/*
 * ASMX web methods for vending devices: card and plain sales recording, telemetry settings lines,
 * and a queue of commands that devices fetch and confirm. Each method fills placeholders in a
 * T-SQL template with request values, escaping text with sqlMetin and inserting numeric values
 * bare only after sayiMi accepts them. It then runs the batch through db.GetDataTable_velvero and
 * returns the first cell of the first row. Sales and settings requests also write log rows inside
 * the same batch. Failures come back as the plain string "HATA", except in record_json, which
 * returns a JSON list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;

using Newtonsoft.Json;


namespace ws_otomat_uygulama
{
    public partial class vend_sales_velvero : System.Web.Services.WebService
    {
        /// <summary>
        /// Doubles every single quote so the text can sit between quotes in a T-SQL literal: O'Neil
        /// becomes O''Neil. Null passes through unchanged, and string.Replace given a null
        /// replacement removes the placeholder instead of filling it.
        /// </summary>
        private static string sqlMetin(string deger)
        {
            return deger == null ? null : deger.Replace("'", "''");
        }

        /// <summary>
        /// Returns true only when every argument parses as a decimal under invariant culture with
        /// NumberStyles.Float. That style allows surrounding whitespace, a leading sign, a decimal
        /// point and an exponent, but no thousands separator: "12", "-3.5" and "1e2" pass, while
        /// "1,5", "" and null fail. With no arguments it returns true. Callers rely on this check
        /// before putting values into SQL without quotes.
        /// </summary>
        private static bool sayiMi(params string[] degerler)
        {
            foreach (string deger in degerler)
            {
                decimal sonuc;
                if (!decimal.TryParse(deger, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sonuc))
                {
                    // Stops at the first value that fails to parse.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Records a card sale for a device and charges the member's balance. The first cell is
        /// "OK" from the insert's OUTPUT when the device exists in cihazlar. Otherwise it is
        /// "BHATA", and only a text row goes to otomat_satis_log. Rejected input and any exception
        /// return "HATA".
        /// </summary>
        [WebMethod]
        public String addSaleCard_fenlato_m(string mac_adres,string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string  siraeksi)
        {
            try
            {
                // These six values enter the SQL unquoted or as bare numbers, so they must be
                // numeric; mac_adres, pass, tarih and saat are escaped with sqlMetin instead.
                if (!sayiMi(dev_id, sales_id, saleType, cardId, sira, tl))
                {
                    // Rejected input gets the same "HATA" as an exception, and nothing is written
                    // to the database.
                    return "HATA";
                }

                // The IF EXISTS branch inserts the sale and subtracts the price from uyeler.bakiye
                // for the card's member. The u_id column depends on the device type. When c_tip_id
                // is 0, the product comes from cihaz_depo for that slot. Otherwise, including a
                // missing device whose ISNULL default is 9, it comes from the drink group linked
                // to the device. No match gives 0. The ELSE branch stores the would-be insert as
                // text, with /ust where the executed statement has quotes, so the whole text stays
                // one literal.
                string uyari_goster = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{mac_adres}')


update uyeler set bakiye=bakiye-{tl} where uye_id={cardId}
END
ELSE
BEGIN
insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac_adres}')
select 'BHATA'
END";


                // {cihaz_id} and {dev_id} both receive the validated device id; it is quoted for
                // oto_id but compared unquoted with cihaz_id.
                uyari_goster = uyari_goster.Replace("{cihaz_id}", dev_id);
                // pass appears only in the logged text of the ELSE branch.
                uyari_goster = uyari_goster.Replace("{pass}", sqlMetin(pass));
                uyari_goster = uyari_goster.Replace("{dev_id}", dev_id);
                uyari_goster = uyari_goster.Replace("{sales_id}", sales_id);
                uyari_goster = uyari_goster.Replace("{saleType}", saleType);
                uyari_goster = uyari_goster.Replace("{cardId}", cardId);
                // {cardId1} occurs only in the logged text; replacing {cardId} first leaves it
                // intact because the closing brace does not follow "cardId" there.
                uyari_goster = uyari_goster.Replace("{cardId1}", cardId);

                // With siraeksi equal to "1", the slot number is shifted down by one, e.g. sira
                // "5" becomes "4"; any other value, null included, keeps sira as sent.
                // Convert.ToInt32 throws on a value such as "5.5" that sayiMi accepted, which ends
                // in the catch and "HATA".
                if (siraeksi == "1")
                {
                    uyari_goster = uyari_goster.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                else
                {
                    uyari_goster = uyari_goster.Replace("{sira}", sira);
                }

                // tarih and saat are stored as the device sent them, as quoted text after
                // escaping.
                uyari_goster = uyari_goster.Replace("{tarih}", sqlMetin(tarih));
                uyari_goster = uyari_goster.Replace("{saat}", sqlMetin(saat));
                // tl arrives in hundredths and is divided in SQL: tl "250" becomes
                // (convert(decimal(18, 2), 250) / 100), i.e. 2.50. That amount is both the sale
                // price and the sum taken from the balance.
                uyari_goster = uyari_goster.Replace("{tl}", "(convert(decimal(18, 2), "+tl+") / 100)");
                // The caller's address comes from the current request, so HttpContext.Current must
                // exist when this runs.
                uyari_goster = uyari_goster.Replace("{ip_adres}", sqlMetin(HttpContext.Current.Request.UserHostAddress));
                // kay_tarih and kay_saat feed only the logged text; the executed insert takes its
                // record time from getdate() with styles 104 (dd.mm.yyyy) and 108 (hh:mi:ss),
                // which these formats mirror.
                uyari_goster = uyari_goster.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                uyari_goster = uyari_goster.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // mac_adres is stored in the sale's mac_adres column, and in the log branch as the
                // last value of the log row.
                uyari_goster = uyari_goster.Replace("{mac_adres}", sqlMetin(mac_adres));

                // An empty result makes Rows[0] throw, which also ends in "HATA".
                return db.GetDataTable_velvero(uyari_goster).Rows[0][0].ToString();
            }
            catch (Exception)
            {
                // Every failure, database errors included, reaches the device as the plain string
                // "HATA".
                return "HATA";
            }
        }







        /// <summary>
        /// Same flow and replies as addSaleCard_fenlato_m, but the inserted sale price is a fixed 1
        /// and the balance drops by exactly 1 whatever tl says. tl is still validated and appears
        /// only in the logged text of the ELSE branch.
        /// </summary>
        [WebMethod]
        public String addSaleCard_alnotec_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
        {
            try
            {
                // tl must be numeric even though the executed insert does not use it.
                if (!sayiMi(dev_id, sales_id, saleType, cardId, sira, tl))
                {
                    return "HATA";
                }

                // Differs from the fenlato template only in the literal 1 used for sat_u_fiyat and
                // for the bakiye deduction.
                string uyari_goster = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',1,0,'{ip_adres}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{mac_adres}')


update uyeler set bakiye=bakiye-1 where uye_id={cardId}
END
ELSE
BEGIN
insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac_adres}')
select 'BHATA'
END";


                uyari_goster = uyari_goster.Replace("{cihaz_id}", dev_id);
                uyari_goster = uyari_goster.Replace("{pass}", sqlMetin(pass));
                uyari_goster = uyari_goster.Replace("{dev_id}", dev_id);
                uyari_goster = uyari_goster.Replace("{sales_id}", sales_id);
                uyari_goster = uyari_goster.Replace("{saleType}", saleType);
                uyari_goster = uyari_goster.Replace("{cardId}", cardId);
                uyari_goster = uyari_goster.Replace("{cardId1}", cardId);

                if (siraeksi == "1")
                {
                    // Example: sira "1" with siraeksi "1" becomes "0".
                    uyari_goster = uyari_goster.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                else
                {
                    uyari_goster = uyari_goster.Replace("{sira}", sira);
                }

                uyari_goster = uyari_goster.Replace("{tarih}", sqlMetin(tarih));
                uyari_goster = uyari_goster.Replace("{saat}", sqlMetin(saat));
                // Only the ELSE branch contains {tl} in this template, so this affects just the
                // log text.
                uyari_goster = uyari_goster.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                uyari_goster = uyari_goster.Replace("{ip_adres}", sqlMetin(HttpContext.Current.Request.UserHostAddress));
                uyari_goster = uyari_goster.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                uyari_goster = uyari_goster.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                uyari_goster = uyari_goster.Replace("{mac_adres}", sqlMetin(mac_adres));

                // Replies "OK" or "BHATA" as in the fenlato method.
                return db.GetDataTable_velvero(uyari_goster).Rows[0][0].ToString();
            }
            catch (Exception)
            {
                return "HATA";
            }
        }





        /// <summary>
        /// Records a card sale with a fixed price of 1 like addSaleCard_alnotec_m, but its IF
        /// EXISTS branch has no update of uyeler, so no member balance changes.
        /// </summary>
        [WebMethod]
        public String addSaleCard_calratro_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
        {
            try
            {
                if (!sayiMi(dev_id, sales_id, saleType, cardId, sira, tl))
                {
                    return "HATA";
                }

                // Same insert and log text as the other card-sale templates, without the balance
                // update.
                string uyari_goster = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',1,0,'{ip_adres}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{mac_adres}')
END
ELSE
BEGIN
insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac_adres}')
select 'BHATA'
END";


                uyari_goster = uyari_goster.Replace("{cihaz_id}", dev_id);
                uyari_goster = uyari_goster.Replace("{pass}", sqlMetin(pass));
                uyari_goster = uyari_goster.Replace("{dev_id}", dev_id);
                uyari_goster = uyari_goster.Replace("{sales_id}", sales_id);
                uyari_goster = uyari_goster.Replace("{saleType}", saleType);
                uyari_goster = uyari_goster.Replace("{cardId}", cardId);
                uyari_goster = uyari_goster.Replace("{cardId1}", cardId);

                if (siraeksi == "1")
                {
                    uyari_goster = uyari_goster.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                else
                {
                    uyari_goster = uyari_goster.Replace("{sira}", sira);
                }

                uyari_goster = uyari_goster.Replace("{tarih}", sqlMetin(tarih));
                uyari_goster = uyari_goster.Replace("{saat}", sqlMetin(saat));
                // As in the alnotec method, {tl} reaches only the log text.
                uyari_goster = uyari_goster.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                uyari_goster = uyari_goster.Replace("{ip_adres}", sqlMetin(HttpContext.Current.Request.UserHostAddress));
                uyari_goster = uyari_goster.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                uyari_goster = uyari_goster.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                uyari_goster = uyari_goster.Replace("{mac_adres}", sqlMetin(mac_adres));

                // Returns "OK" or "BHATA", or "HATA" through the catch.
                return db.GetDataTable_velvero(uyari_goster).Rows[0][0].ToString();
            }
            catch (Exception)
            {
                return "HATA";
            }
        }








        /// <summary>
        /// Records a plain sale with no card or sale type and returns the insert's OUTPUT as JSON.
        /// Each returned row becomes a get_ws_sorgu_model1 with veri1 set, so success gives a
        /// one-item list carrying "OK". An empty list serializes as []. An outcome row, TAMAM or
        /// HATA, is written to otomat_satis_log through db.cmd_veldedex.
        /// </summary>
        [WebMethod]
        public string record_json(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_sorgu_model1> obj_veri = new List<get_ws_sorgu_model1>();
            obj_veri.Clear();

            try
            {
                // Text values are escaped and quoted, while sales_id and tl go in bare, which is
                // why the statement only runs after sayiMi accepts those two. dev_id is stored as
                // text here and is not checked against cihazlar.
                string uyari_goster = "insert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' values('" + sqlMetin(dev_id) + "'," + sales_id + ",'" + sqlMetin(tarih) + "','" + sqlMetin(saat) + "','" + sqlMetin(sira) + "'," + tl + ",'" + sqlMetin(HttpContext.Current.Request.UserHostAddress) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";
                // Becomes 1 once the insert returns a row; stays 0 when validation fails or
                // nothing comes back.
                int var_kontrol = 0;
                if (sayiMi(sales_id, tl))
                {
                    foreach (DataRow rows in db.GetDataTable_velvero(uyari_goster).Rows)
                    {
                        obj_veri.Add(new get_ws_sorgu_model1
                        {
                            veri1 = rows[0].ToString()
                        });
                        var_kontrol = 1;
                    }
                }

                // The log row carries only the outcome, date, time and caller address, not the
                // sale values.
                if (var_kontrol == 1)
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('TAMAM', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + sqlMetin(HttpContext.Current.Request.UserHostAddress) + "','YOK')");
                }
                else
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + sqlMetin(HttpContext.Current.Request.UserHostAddress) + "','YOK')");
                }
            }
            catch (Exception g)
            {
                // Exceptions are logged as HATA and the method still returns the list, which holds
                // the OK row only if the failure came after that row was read.
                db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + sqlMetin(HttpContext.Current.Request.UserHostAddress) + "','YOK')");
            }

            // Returns "[]" when nothing was recorded.
            return JsonConvert.SerializeObject(obj_veri);
        }







        /// <summary>
        /// Gives a telemetry device its settings as one delimited line, like chk_settings_yeni,
        /// with two more fields: a device token from OBTETRA_recordDev and an auth token from
        /// OBTETRA_recordAuth. Both tokens are fetched before the database checks the MAC and
        /// password, so the token calls run on every request that gets this far. Each reply is also
        /// stored in telemetri_ayar_log together with vsk.
        /// </summary>
        [WebMethod]
        public string OBTETRA_chk_settings(string mac,string pass, string vsk)
        {
            try
            {
                // The token is derived from the MAC alone and is escaped with sqlMetin before it
                // goes into the reply.
                string devToken = OBTETRA_recordDev(mac);

                string authToken = "";
                // Only the four listed MAC addresses get an auth token, each with its own account
                // name; any other MAC gets "HATA" in that field.
                if (mac == "40:91:51:50:33:DC")
                {
                    authToken = OBTETRA_recordAuth(devToken, vsk, "kahve1", "PASSWORD_PLACEHOLDER");
                }
                else if (mac == "C8:C9:A3:64:AA:31")
                {
                    authToken = OBTETRA_recordAuth(devToken, vsk, "kahve2" , "PASSWORD_PLACEHOLDER");
                }
                else if (mac == "2C:F4:32:3C:BF:B6")
                {
                    authToken = OBTETRA_recordAuth(devToken, vsk, "yiyecek1" , "PASSWORD_PLACEHOLDER");
                }
                else if (mac == "58:BF:25:DA:CB:53")
                {
                    authToken = OBTETRA_recordAuth(devToken, vsk, "yiyecek2", "PASSWORD_PLACEHOLDER");
                }
                else
                {
                    authToken = "HATA";
                }

                

                // When a telemetri_ayar row matches the MAC and either the password or
                // gonder_update=1, the settings line is logged and then selected. Otherwise a
                // fixed default line, starting with -1 and with HATA for both tokens, is logged
                // and selected. The markers '{01}' to '{19}' are never replaced in C#, so they
                // reach the device as literal separators. Date fields are cut from getdate(): in
                // style 104 (dd.mm.yyyy) positions 7-10 give the year, 4-5 the month and 1-2 the
                // day; style 8 (hh:mi:ss) gives hour, minute and second.
                string uyari_goster = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
BEGIN
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac}',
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
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values(0,convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac}',
(
select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vendingsvc.example{05}'+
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
'vend_sales_velvero.asmx{17}'+
'0'+'{18}'+
'HATA'+'{19}'+
'HATA'
),'{vsk}')

select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vendingsvc.example{05}'+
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
'vend_sales_velvero.asmx{17}'+
'0'+'{18}'+
'HATA'+'{19}'+
'HATA'


END";
                



                uyari_goster = uyari_goster.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                uyari_goster = uyari_goster.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                uyari_goster = uyari_goster.Replace("{ip_adres}", sqlMetin(HttpContext.Current.Request.UserHostAddress));
                uyari_goster = uyari_goster.Replace("{mac}", sqlMetin(mac));
                uyari_goster = uyari_goster.Replace("{pass}", sqlMetin(pass));
                // vsk goes in unquoted for the firmware test, so firmware_vsk is sent only when
                // greater: firmware_vsk 12 with vsk 10 yields "12", and with vsk 12 yields "0".
                // vsk is also stored as text in the log row.
                uyari_goster = uyari_goster.Replace("{vsk}", vsk);
                uyari_goster = uyari_goster.Replace("{devToken}", sqlMetin(devToken));
                uyari_goster = uyari_goster.Replace("{authToken}", sqlMetin(authToken));

                // The numeric check runs after the template is filled but before anything is sent
                // to the database, so a bad vsk yields "HATA" with no log row.
                if (!sayiMi(vsk))
                {
                    return "HATA";
                }

                // The first cell is the stored settings line for a known device, or the default
                // line.
                return db.GetDataTable_velvero(uyari_goster).Rows[0][0].ToString();
            }
            catch (Exception g)
            {
                // Any exception, including one from the token calls, yields "HATA".
                return "HATA";
            }
        }















        /// <summary>
        /// Same check and logging as OBTETRA_chk_settings without the token fields and without
        /// calling any token method. The line ends with tel_pass after the '{17}' marker, and the
        /// default line ends with '0'.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni(string mac,string pass, string vsk)
        {
            try
            {
                // Field order is tel_durum, bid, da, mpmi, service_ip1, service_ip2, card_durum,
                // ap_durum, year, month, day, hour, minute, second, cihaz_id, then the newer
                // firmware version or 0, serviceName and tel_pass. The fields are joined by the
                // literal markers '{01}' to '{17}'.
                string uyari_goster = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
BEGIN
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac}',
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
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values(0,convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac}',
(
select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vendingsvc.example{05}'+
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
'vend_sales_velvero.asmx{17}'+
'0'
),'{vsk}')

select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vendingsvc.example{05}'+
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
'vend_sales_velvero.asmx{17}'+
'0'


END";






                uyari_goster = uyari_goster.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                uyari_goster = uyari_goster.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                uyari_goster = uyari_goster.Replace("{ip_adres}", sqlMetin(HttpContext.Current.Request.UserHostAddress));
                uyari_goster = uyari_goster.Replace("{mac}", sqlMetin(mac));
                uyari_goster = uyari_goster.Replace("{pass}", sqlMetin(pass));
                // vsk is checked as numeric only afterwards, before the query runs, because it
                // enters the firmware comparison unquoted.
                uyari_goster = uyari_goster.Replace("{vsk}", vsk);

                if (!sayiMi(vsk))
                {
                    return "HATA";
                }

                // Returns the stored settings line or the default line.
                return db.GetDataTable_velvero(uyari_goster).Rows[0][0].ToString();
            }
            catch (Exception g)
            {
                return "HATA";
            }
        }









        /// <summary>
        /// Hands a telemetry device its next pending command. If any telemetri_komut row for the
        /// MAC and password has durum 0, the komut of the oldest one by tel_kom_id is returned;
        /// otherwise the reply is "0".
        /// </summary>
        [WebMethod]
        public string getCommand(string mac, string pass)
        {
            try
            {
                // The select and the update pick rows differently: the update ignores tel_pass and
                // skips komut '2'. A '2' command is therefore returned but stays at durum 0 until
                // replyCommand confirms it. Any other command is marked durum 1 with tam_tarih
                // 'port' when fetched. Example: pending ids 4 (komut '2') and 5 (komut '7') return
                // '2' and mark id 5, and the next call returns '2' again.
                string uyari_goster = @"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0)
BEGIN
select top 1 komut from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 order by tel_kom_id asc
update telemetri_komut set durum=1,tam_tarih='port' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and durum=0 and komut!='2' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END";


                uyari_goster = uyari_goster.Replace("{mac}", sqlMetin(mac));
                uyari_goster = uyari_goster.Replace("{pass}", sqlMetin(pass));
                uyari_goster = uyari_goster.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));

                // Returns the command text, or "0" when nothing is pending for that MAC and
                // password.
                return db.GetDataTable_velvero(uyari_goster).Rows[0][0].ToString();
            }
            catch (Exception)
            {
                return "HATA";
            }
        }






        /// <summary>
        /// Confirms a command the device has carried out: reply must equal the komut text of a
        /// durum 0 row for the MAC and password. The oldest such row is set to durum 2 with
        /// tam_tarih 'armut', and "OK" is returned; otherwise "0". Commands already moved to durum
        /// 1 by getCommand no longer match.
        /// </summary>
        [WebMethod]
        public string replyCommand(string mac, string pass, string reply)
        {
            try
            {
                string uyari_goster = @"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}')
BEGIN
update telemetri_komut set durum=2,tam_tarih='armut' OUTPUT 'OK' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END";


                // All three inputs are escaped and quoted; komut is compared as text, so reply "2"
                // matches komut '2'.
                uyari_goster = uyari_goster.Replace("{reply}", sqlMetin(reply));
                uyari_goster = uyari_goster.Replace("{mac}", sqlMetin(mac));
                uyari_goster = uyari_goster.Replace("{pass}", sqlMetin(pass));
                uyari_goster = uyari_goster.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));

                return db.GetDataTable_velvero(uyari_goster).Rows[0][0].ToString();
            }
            catch (Exception)
            {
                // Database or other errors return "HATA", distinct from "0" for no matching
                // command.
                return "HATA";
            }
        }
    }
}
