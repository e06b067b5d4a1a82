/*
 * Takes SOAP calls from devices and turns each into a single T-SQL batch, run through the db
 * field, returning the first cell of the result. The batches record sales rows with price and
 * cost, change member and RF card balances, return device settings or a firmware image, and hand
 * out queued commands. Each method first passes its inputs through Tirnak (quote doubling) or Sayi
 * (numeric check). It then fills brace placeholders in a SQL template with string Replace calls.
 * Any exception is caught and turned into "HATA", the DENIED file bytes or a JSON list, so callers
 * see a failure value rather than a SOAP fault in most paths.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.Services;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// Holds no state between calls apart from the db field, so every method is independent. The
    /// order in which a device calls them is enforced only by the rows each batch reads and writes.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class vend_sales_norlano : System.Web.Services.WebService
    {
        /// <summary>
        /// Every web method sends its SQL through this object. It uses GetDataTable_norlano when
        /// the rows of the answer are needed, and cmd_veldedex when only the statement's side
        /// effects matter.
        /// </summary>
        Fonksiyon db = new Fonksiyon();

        /// <summary>
        /// Doubles every single quote, so a value spliced between '...' in a SQL template stays one
        /// string literal: O'Neil becomes O''Neil. Null passes through as null, and a later
        /// string.Replace with a null value then removes the placeholder.
        /// </summary>
        private static string Tirnak(string s)
        {
            return s == null ? null : s.Replace("'", "''");
        }

        /// <summary>
        /// Checks that the text parses as a plain decimal number and throws FormatException
        /// otherwise. The caller's catch block then turns that into its failure value. The text
        /// itself is returned, not the parsed number.
        /// </summary>
        private static string Sayi(string s)
        {
            decimal d;
            // Allowed forms are surrounding spaces, a leading sign and a '.' decimal point, read
            // with the invariant culture. " -12.5 " passes, while "1,000", "1e3" and "" all fail
            // because thousands separators and exponents are not allowed.
            if (!decimal.TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
                throw new FormatException();
            // Returning the original string keeps any surrounding spaces and the exact digits the
            // device sent, so "0250" is spliced into the SQL as "0250".
            return s;
        }

        /// <summary>
        /// Returns a fixed string and touches neither the database nor the request.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }

        /// <summary>
        /// Returns a firmware image, an OK file or a DENIED file as raw bytes. The choice depends
        /// on whether the device's stored firmware_vsk is greater than the vsk it reports. Every
        /// answer, including the failure one, is read from disk.
        /// </summary>
        [WebMethod]
        public byte[] DownloadFile(string mac, string pass, string vsk)
        {
            try
            {
                // mac and pass are quote-doubled because they go inside '...'. vsk must be numeric
                // because it is compared unquoted with firmware_vsk.
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);

                // A device passes the EXISTS test when a telemetri_ayar row has its mac and either
                // the same tel_pass or gonder_update = 1; with gonder_update = 1 any pass is
                // accepted. On a match the batch first selects UPDATE or OK, then logs that same
                // word. Otherwise it logs "UPDATE ERROR mac_vsk" under tel_id 0 and selects HATA.
                // For example, firmware_vsk 12 with vsk "11" gives UPDATE, and vsk "12" gives OK.
                string q_crr = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
BEGIN


select 

(case when (select top 1 firmware_vsk from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))>{vsk}
then 
'UPDATE'
else 
'OK'
end)

insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',
(case when (select top 1 firmware_vsk from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))>{vsk}
then 
'UPDATE'
else 
'OK'
end)
)

END
ELSE
BEGIN
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}','UPDATE ERROR {mac}_{vsk}')
select 'HATA'
END";

                // Date and time are server-local DateTime.Now text, and the request's remote
                // address fills the log's ip_adres. Each placeholder is replaced everywhere it
                // appears in the template.
                q_crr = q_crr.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                q_crr = q_crr.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                q_crr = q_crr.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                q_crr = q_crr.Replace("{mac}", mac);
                q_crr = q_crr.Replace("{pass}", pass);
                q_crr = q_crr.Replace("{vsk}", vsk);


                // Only the first cell of the first returned row is used. That cell is the
                // UPDATE/OK/HATA word selected before the log insert.
                string crr_response = db.GetDataTable_norlano(q_crr).Rows[0][0].ToString();



                // On UPDATE the fixed firmware image is read whole into memory and returned, sized
                // by the file length.
                if (crr_response == "UPDATE")
                {
                    System.IO.FileStream fs = null;
                    // The file is opened read-only and its full length is requested in a single
                    // Read call. It is closed before returning, but only on this success path.
                    fs = System.IO.File.Open(@"C:\VELDEDEX\AO_CASHLESS.ino.nodemcu.bin", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    byte[] btFile = new byte[fs.Length];
                    fs.Read(btFile, 0, (int)fs.Length);
                    fs.Close();
                    return btFile;
                }
                else if (crr_response == "OK")
                {
                    // "OK" is a relative path, so the file is looked up in the process's current
                    // directory, not next to the service.
                    System.IO.FileStream fs = null;
                    fs = System.IO.File.Open(@"OK", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    byte[] btFile = new byte[fs.Length];
                    fs.Read(btFile, 0, (int)fs.Length);
                    fs.Close();
                    return btFile;
                }
                else
                {
                    // Any other answer, including HATA from an unknown device or bad password,
                    // gets the DENIED file's bytes.
                    System.IO.FileStream fs = null;
                    fs = System.IO.File.Open(@"DENIED", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    byte[] btFile = new byte[fs.Length];
                    fs.Read(btFile, 0, (int)fs.Length);
                    fs.Close();
                    return btFile;
                }



            }
            catch (Exception)
            {
                // A failed Sayi check, a database error or a missing OK file all land here and
                // return DENIED. If DENIED itself cannot be opened, that exception leaves the
                // method as a SOAP fault.
                System.IO.FileStream fs = null;
                fs = System.IO.File.Open(@"DENIED", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                byte[] btFile = new byte[fs.Length];
                fs.Read(btFile, 0, (int)fs.Length);
                fs.Close();
                return btFile;
            }

        }
        
        
        
                /// <summary>
                /// Inserts one sale row with satis_tipi 0 and kart_id 0. It returns "OK" once the
                /// statement runs, or "HATA" on any exception.
                /// </summary>
                [WebMethod]
        public string record(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> DataList = new List<get_ws_login_model>();
            DataList.Clear();

            try
            {
                // dev_id, sales_id, sira and tl must be numeric because they appear unquoted in
                // subqueries and arithmetic. tarih and saat are stored as quoted text.
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);
                // u_id depends on the device's c_tip_id, and a missing device or NULL type becomes
                // 9 via ISNULL. Type 0 takes u_id from cihaz_depo for the slot sira; anything else
                // takes ic_id from the device's drink group. Cost mirrors this: type 0 uses the
                // product's u_alis_fiyat, others sum the recipe, dividing by gr_birim when gr_tip
                // = 2. For example, 40/1000*18 + 0.5*2 = 1.72. The price is tl/100, so "250" is
                // stored as 2.50.
                var q_qcr1 = "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' \r\n\r\nvalues('" + dev_id + "'," + sales_id + ",0,0,(case when ISNULL((select c_tip_id from cihazlar where cihaz_id=" + dev_id + "),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira='" + sira + "'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id=" + dev_id + ") and sira=" + sira + "),0) end),'" + tarih + "','" + saat + "','" + sira + "',(convert(decimal(18,2)," + tl + ")/100),(case when ISNULL((select c_tip_id from cihazlar where cihaz_id =" + dev_id + ")," + "9" + ")= 0 then ISNULL((select u_alis_fiyat from urunler where urunler.u_id= " + "(select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira = '" + sira + "')),0)" + "else (ISNULL((select SUM(CASE WHEN gr_tip = 2 THEN((u_alis_fiyat / gr_birim) * ihtiyac) ELSE(u_alis_fiyat * ihtiyac) END) from icecek, icecek_recete, urunler where urunler.u_id = icecek_recete.u_id and icecek.ic_id = icecek_recete.ic_id and icecek.ic_id = ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id = (select ic_grup_id from cihazlar where cihaz_id =" + dev_id + ") and sira = " + sira + "),0)),0)) end),'" + HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";

                // cmd_veldedex returns no rows here, so "OK" only means no exception was thrown,
                // not that a row was checked.
                db.cmd_veldedex(q_qcr1);

                return "OK";
            }
            catch (Exception)
            {
                return "HATA";
            }

        }




        /// <summary>
        /// Stores a batch of sales sent in one veri string. It runs two statements: a log-only
        /// insert, then a device-checked insert of every sale row. The return value is the second
        /// statement's first cell, normally 'OK' or 'BHATA'.
        /// </summary>
        [WebMethod]
        public string addSaleP(string dev_id, string pass, string veri)
        {





            List<get_ws_login_model> DataList = new List<get_ws_login_model>();
            DataList.Clear();





            try
            {
                dev_id = Sayi(dev_id);
                // veri is reworked by Fonksiyon.satis_verisi before any substitution. Everything
                // below assumes its result holds VALUES tuples using the /ust, {c1} and {c2}
                // markers.
                veri = Fonksiyon.satis_verisi(veri);
                // This statement writes veri as text to otomat_satis_log with 'YOK' in the last
                // column, whether or not the device exists.
                var q_qcr = "insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')";


                // If the device exists, the batch logs veri and bulk-inserts the tuples, whose
                // OUTPUT yields one 'OK' row per sale. Otherwise it logs the text with a HATA:
                // prefix and selects 'BHATA'.
                string q_qcr1 = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id}) 
BEGIN
insert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' VALUES {veri}


END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
select 'BHATA'
END";
                // This is the only place the device id enters the EXISTS test. It is unquoted,
                // which is why dev_id went through Sayi.
                q_qcr1 = q_qcr1.Replace("{cihaz_id}", dev_id);
                q_qcr1 = q_qcr1.Replace("{pass}", pass);
                q_qcr1 = q_qcr1.Replace("{dev_id}", dev_id);
                // In the copy spliced into the VALUES list, each /ust marker becomes a real single
                // quote, so marked values become SQL string literals.
                q_qcr1 = q_qcr1.Replace("{veri}", veri.Replace("/ust", "'"));
                // The {c1} and {c2} markers inside the spliced tuples expand to SQL. For example,
                // "{c1}250{c2}" becomes "(convert(decimal(18, 2), 250) /
                // 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust", which fills
                // sat_u_fiyat with 2.50, sat_u_alis_fiyat with 0, and then ip_adres, kay_tarih and
                // kay_saat.
                q_qcr1 = q_qcr1.Replace("{c1}", @"(convert(decimal(18, 2), ");
                q_qcr1 = q_qcr1.Replace("{c2}", @") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                // This pass must follow the {c2} expansion, because that expansion adds new /ust
                // markers that also need to become quotes. It must come before {veri1} is
                // inserted, so the logged copy keeps /ust and cannot close its '...' literal
                // early.
                q_qcr1 = q_qcr1.Replace("/ust", "'");
                // The logged copy is the raw veri, still carrying /ust and the {c1} and {c2}
                // markers.
                q_qcr1 = q_qcr1.Replace("{veri1}", veri);
                // This second expansion reaches the markers inside the logged copy. Its new /ust
                // markers stay as literal text because the quote pass has already run.
                q_qcr1 = q_qcr1.Replace("{c1}", @"(convert(decimal(18, 2), ");
                q_qcr1 = q_qcr1.Replace("{c2}", @") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");

                // These three run last because the {c2} expansions above introduce {ip_adres},
                // {kay_tarih} and {kay_saat}. Run earlier, those placeholders would be left in the
                // SQL.
                q_qcr1 = q_qcr1.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                q_qcr1 = q_qcr1.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                q_qcr1 = q_qcr1.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));


                // The log-only statement goes through the same substitution chain. Only {veri1},
                // {kay_tarih}, {kay_saat} and {ip_adres} occur in its template, so the others have
                // no effect on it.
                q_qcr = q_qcr.Replace("{cihaz_id}", dev_id);
                q_qcr = q_qcr.Replace("{pass}", pass);
                q_qcr = q_qcr.Replace("{dev_id}", dev_id);
                q_qcr = q_qcr.Replace("{veri}", veri.Replace("/ust", "'"));
                q_qcr = q_qcr.Replace("{c1}", @"(convert(decimal(18, 2), ");
                q_qcr = q_qcr.Replace("{c2}", @") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                q_qcr = q_qcr.Replace("/ust", "'");
                q_qcr = q_qcr.Replace("{veri1}", veri);
                q_qcr = q_qcr.Replace("{c1}", @"(convert(decimal(18, 2), ");
                q_qcr = q_qcr.Replace("{c2}", @") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");

                q_qcr = q_qcr.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                q_qcr = q_qcr.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                q_qcr = q_qcr.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));



                // The log-only insert runs first as its own batch, so a log row exists even when
                // the device check below fails or throws.
                string response1 = db.GetDataTable_norlano(q_qcr).Rows[0][0].ToString();

                // Returns 'OK' from the first OUTPUT row when the device exists, or 'BHATA' when
                // it does not. A SQL error in either batch becomes "HATA".
                return db.GetDataTable_norlano(q_qcr1).Rows[0][0].ToString();


            }
            catch (Exception)
            {
                return "HATA";
            }

        }



                /// <summary>
                /// Works like addSaleP but also stores the device's mac_adres with each log row and
                /// sale. After inserting, it settles card sales against member balances.
                /// </summary>
                [WebMethod]
        public string addSaleP_m(string mac_adres, string dev_id, string pass, string veri)
        {





            List<get_ws_login_model> DataList = new List<get_ws_login_model>();
            DataList.Clear();





            try
            {
                // mac_adres is only ever placed inside '...', so quote doubling is all it gets.
                mac_adres = Tirnak(mac_adres);
                dev_id = Sayi(dev_id);
                veri = Fonksiyon.satis_verisi(veri);
                var q_qcr = "insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')";


                
                
                // After the insert, every otomat_satis row with kart_id not 0 and satis_tipi 0 is
                // summed per kart_id, across all devices. That sum is subtracted from
                // uyeler.bakiye and added to puan. For example, pending rows of 2.50 and 1.00 for
                // card 7 take 3.50 off its balance. The rows are then set to satis_tipi 1, which
                // must come after the UPDATE so the same sales are not charged again.
                string q_qcr1 = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id}) 
BEGIN
insert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' VALUES {veri}

UPDATE uyeler 
SET bakiye = bakiye-Osatis.sat_u_fiyat, 
    puan = puan+Osatis.sat_u_fiyat
FROM (
    SELECT sum(sat_u_fiyat) as sat_u_fiyat,kart_id
    FROM otomat_satis where kart_id!=0 and satis_tipi=0 group by kart_id) AS Osatis
WHERE 
    uyeler.uye_id= Osatis.kart_id

	update otomat_satis set satis_tipi=1 where kart_id!=0 and satis_tipi=0

END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                q_qcr1 = q_qcr1.Replace("{cihaz_id}", dev_id);
                q_qcr1 = q_qcr1.Replace("{pass}", pass);
                q_qcr1 = q_qcr1.Replace("{dev_id}", dev_id);
                q_qcr1 = q_qcr1.Replace("{veri}", veri.Replace("/ust", "'"));
                q_qcr1 = q_qcr1.Replace("{c1}", @"(convert(decimal(18, 2), ");
                // {c2} here also emits a quoted {mac_adres}, matching the extra mac_adres column
                // in this insert list.
                q_qcr1 = q_qcr1.Replace("{c2}", @") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                q_qcr1 = q_qcr1.Replace("/ust", "'");
                q_qcr1 = q_qcr1.Replace("{veri1}", veri);
                q_qcr1 = q_qcr1.Replace("{c1}", @"(convert(decimal(18, 2), ");
                q_qcr1 = q_qcr1.Replace("{c2}", @") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");

                q_qcr1 = q_qcr1.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                q_qcr1 = q_qcr1.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                q_qcr1 = q_qcr1.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // mac_adres is substituted after both {c2} expansions, because those expansions
                // create {mac_adres} placeholders.
                q_qcr1 = q_qcr1.Replace("{mac_adres}", mac_adres);

                q_qcr = q_qcr.Replace("{cihaz_id}", dev_id);
                q_qcr = q_qcr.Replace("{pass}", pass);
                q_qcr = q_qcr.Replace("{dev_id}", dev_id);
                q_qcr = q_qcr.Replace("{veri}", veri.Replace("/ust", "'"));
                q_qcr = q_qcr.Replace("{c1}", @"(convert(decimal(18, 2), ");
                q_qcr = q_qcr.Replace("{c2}", @") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                q_qcr = q_qcr.Replace("/ust", "'");
                q_qcr = q_qcr.Replace("{veri1}", veri);
                q_qcr = q_qcr.Replace("{c1}", @"(convert(decimal(18, 2), ");
                q_qcr = q_qcr.Replace("{c2}", @") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");

                q_qcr = q_qcr.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                q_qcr = q_qcr.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                q_qcr = q_qcr.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // The log-only statement takes the same chain so its last column holds the
                // caller's mac_adres instead of 'YOK'.
                q_qcr = q_qcr.Replace("{mac_adres}", mac_adres);



                string response1 = db.GetDataTable_norlano(q_qcr).Rows[0][0].ToString();

                // Returns the first 'OK' of the sale insert's OUTPUT, 'BHATA' for an unknown
                // device, or "HATA" if either batch throws.
                return db.GetDataTable_norlano(q_qcr1).Rows[0][0].ToString();


            }
            catch (Exception)
            {
                return "HATA";
            }

        }







                /// <summary>
                /// Inserts a single sale whose type and card come from the caller. It returns 'OK'
                /// from the insert's OUTPUT, 'BHATA' when the device is unknown, or "HATA" on any
                /// exception.
                /// </summary>
                [WebMethod]
        public string addSale(string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
        {





            List<get_ws_login_model> DataList = new List<get_ws_login_model>();
            DataList.Clear();





            try
            {
                // Every numeric field is checked before substitution because cardId, saleType,
                // sales_id and tl appear unquoted in the batch.
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);

                // The cost branch matches record: a type 0 device uses the product cost, anything
                // else sums its recipe. mac_adres is stored as 'YOK'. For an unknown device, the
                // batch logs the text of an insert statement whose quotes are written as /ust.
                // This method never replaces /ust, so the marker stays in the logged text.
                string q_qcr = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},

(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','YOK')
END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
select 'BHATA'
END";

                // Each Replace changes all occurrences. {cihaz_id} and {dev_id} both get the
                // device id, so the EXISTS test and the insert refer to the same device.
                q_qcr = q_qcr.Replace("{cihaz_id}", dev_id);
                q_qcr = q_qcr.Replace("{pass}", pass);
                q_qcr = q_qcr.Replace("{dev_id}", dev_id);
                q_qcr = q_qcr.Replace("{sales_id}", sales_id);
                q_qcr = q_qcr.Replace("{saleType}", saleType);
                q_qcr = q_qcr.Replace("{cardId}", cardId);
                q_qcr = q_qcr.Replace("{sira}", sira);
                q_qcr = q_qcr.Replace("{tarih}", tarih);
                q_qcr = q_qcr.Replace("{saat}", saat);
                // The price is scaled in SQL as tl/100 with two decimals: "250" becomes 2.50, and
                // "-100" becomes -1.00 because Sayi allows a sign.
                q_qcr = q_qcr.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                q_qcr = q_qcr.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                q_qcr = q_qcr.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                q_qcr = q_qcr.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));




                // Only the first cell is read. That cell is the OUTPUT 'OK' or the 'BHATA' select,
                // since the log insert in the else branch produces no rows.
                return db.GetDataTable_norlano(q_qcr).Rows[0][0].ToString();

            }
            catch (Exception)
            {
                return "HATA";
            }

        }





                /// <summary>
                /// Same single-sale insert as addSale, but the caller's mac_adres replaces 'YOK'
                /// both in the sale row and in the failure log.
                /// </summary>
                [WebMethod]
        public string addSale_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
        {





            List<get_ws_login_model> DataList = new List<get_ws_login_model>();
            DataList.Clear();





            try
            {
                mac_adres = Tirnak(mac_adres);
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);

                // This template differs from addSale's only in the {mac_adres} placeholders, so
                // the two must be kept in step when the column list changes.
                string q_qcr = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},

(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')
END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";

                q_qcr = q_qcr.Replace("{cihaz_id}", dev_id);
                q_qcr = q_qcr.Replace("{pass}", pass);
                q_qcr = q_qcr.Replace("{dev_id}", dev_id);
                q_qcr = q_qcr.Replace("{sales_id}", sales_id);
                q_qcr = q_qcr.Replace("{saleType}", saleType);
                q_qcr = q_qcr.Replace("{cardId}", cardId);
                q_qcr = q_qcr.Replace("{sira}", sira);
                q_qcr = q_qcr.Replace("{tarih}", tarih);
                q_qcr = q_qcr.Replace("{saat}", saat);
                q_qcr = q_qcr.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                q_qcr = q_qcr.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                q_qcr = q_qcr.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                q_qcr = q_qcr.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // mac_adres goes in last. No earlier substitution produces a {mac_adres}
                // placeholder here, so the order is only a convention.
                q_qcr = q_qcr.Replace("{mac_adres}", mac_adres);




                return db.GetDataTable_norlano(q_qcr).Rows[0][0].ToString();

            }
            catch (Exception)
            {
                return "HATA";
            }

        }






                        /// <summary>
                        /// Inserts one sale and, in the same batch, charges its price to a member.
                        /// The member comes from the newest matching log_webservis row rather than
                        /// from the cardId argument. siraeksi "1" shifts the slot down by one.
                        /// </summary>
                        [WebMethod]
        public string addSaleCard_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
        {





            List<get_ws_login_model> DataList = new List<get_ws_login_model>();
            DataList.Clear();





            try
            {
                mac_adres = Tirnak(mac_adres);
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);

                // The extra UPDATE subtracts tl/100 from bakiye and adds it to puan for the member
                // whose uye_id matches. It runs only when the device exists, right after the sale
                // insert.
                string q_qcr = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},
(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')
update uyeler set bakiye=bakiye-{tl},puan=puan+{tl} where uye_id={cardId}
END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";

                q_qcr = q_qcr.Replace("{cihaz_id}", dev_id);
                q_qcr = q_qcr.Replace("{pass}", pass);
                q_qcr = q_qcr.Replace("{dev_id}", dev_id);
                q_qcr = q_qcr.Replace("{sales_id}", sales_id);
                q_qcr = q_qcr.Replace("{saleType}", saleType);
                // kart_id and the UPDATE's uye_id both become a subquery. It picks p_id from the
                // newest log_webservis row whose query_icerik starts with this dev_id in its first
                // three characters and whose query_tipi is 'REMOTEME BAKIYE 1'. When no row
                // matches, the subquery yields NULL and the UPDATE matches no member.
                q_qcr = q_qcr.Replace("{cardId}", "(select top 1 (p_id) from log_webservis where substring(query_icerik,1,3)='" + dev_id  + "' and query_tipi='REMOTEME BAKIYE 1' order by convert(datetime,tarih+' '+saat) desc)");
                // "{cardId}" is not a substring of "{cardId1}", so the previous Replace leaves
                // this placeholder intact. The caller's cardId appears only in the failure log
                // text.
                q_qcr = q_qcr.Replace("{cardId1}", cardId);
                // With siraeksi "1", slot 5 becomes 4 in every {sira} use: the u_id lookup, the
                // cost lookup and the stored sira. Convert.ToInt32 rejects "5.0", which Sayi
                // accepted, and that returns "HATA".
                if (siraeksi == "1")
                {
                  q_qcr = q_qcr.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());  
                }else
                {

                q_qcr = q_qcr.Replace("{sira}", sira);    
                }


                
                q_qcr = q_qcr.Replace("{tarih}", tarih);
                q_qcr = q_qcr.Replace("{saat}", saat);
                // {tl} also appears in the UPDATE, so the member is charged the same scaled amount
                // stored as sat_u_fiyat: "250" gives 2.50.
                q_qcr = q_qcr.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                q_qcr = q_qcr.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                q_qcr = q_qcr.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                q_qcr = q_qcr.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                q_qcr = q_qcr.Replace("{mac_adres}", mac_adres);




                // Returns the OUTPUT 'OK', 'BHATA' for an unknown device, or "HATA". The UPDATE
                // adds no result rows.
                return db.GetDataTable_norlano(q_qcr).Rows[0][0].ToString();

            }
            catch (Exception)
            {
                return "HATA";
            }

        }






        /// <summary>
        /// Inserts a sale row and returns a JSON array holding one element per returned row, each
        /// carrying the returned value in veri1. It then logs TAMAM or HATA in otomat_satis_log
        /// depending on whether any row came back.
        /// </summary>
        [WebMethod]
        public string record_json(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            var DataList1 = new List<get_ws_sorgu_model1>();
            DataList1.Clear();

            string q_rsp_login;

            try
            {
                // dev_id and sira are only quoted here, not checked as numbers, because they are
                // used only inside '...' in this insert.
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                // tl is stored as sat_u_fiyat exactly as sent, with no /100 scaling, and no type,
                // card, product or cost columns are filled.
                var q_qcr1 = "insert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' values('" + dev_id + "'," + sales_id + ",'" + tarih + "','" + saat + "','" + sira + "'," + tl + ",'" + HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";

                int satir_var = 0;
                // The insert's OUTPUT 'OK' gives one row per inserted row, and each becomes a
                // veri1 entry. satir_var records whether any row arrived.
                foreach (DataRow drIslem1 in db.GetDataTable_norlano(q_qcr1).Rows)
                {
                    DataList1.Add(new get_ws_sorgu_model1()
                    {

                        veri1 = drIslem1[0].ToString(),


                    });
                    satir_var = 1;
                }

                // The success or failure log row is written with cmd_veldedex after the insert, in
                // a separate batch.
                if (satir_var == 1)
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('TAMAM', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                else
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }


            }
            catch (Exception)
            {
                // A failed check or SQL error is logged as HATA, and the list stays empty so the
                // JSON is an empty array. If this log insert also throws, the exception leaves the
                // method.
                db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
            }

            q_rsp_login = string.Empty;
            // The list is serialized whether or not the insert succeeded, so callers tell success
            // from failure by whether the array has an entry.
            return JsonConvert.SerializeObject(DataList1);
        }



        /// <summary>
        /// Returns a device's settings as one string whose fields are joined by the literal markers
        /// {01} to {17}. None of those markers is replaced in C#, so they reach the device as
        /// separators. The same string is logged in telemetri_ayar_log with the vsk the device
        /// sent.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> DataList = new List<get_ws_login_model>();
            DataList.Clear();

            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);

                // The date and time fields cut parts out of GETDATE text. Style 104 is dd.mm.yyyy,
                // so positions 7 to 10 give the year, 4 to 5 the month and 1 to 2 the day. Style 8
                // is hh:mi:ss, giving hour, minute and second. The firmware field is firmware_vsk
                // only when it exceeds vsk, else '0'. An unknown device gets a fixed default
                // string whose first field is -1.
                string q_crr = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
'203.0.113.10{05}'+
'203.0.113.10{06}'+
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
'vend_sales_norlano.asmx{17}'+
'0'
),'{vsk}')

select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'203.0.113.10{05}'+
'203.0.113.10{06}'+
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
'vend_sales_norlano.asmx{17}'+
'0'


END";

                // Only these six placeholders are filled. The {01} to {17} separators are left as
                // written.
                q_crr = q_crr.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                q_crr = q_crr.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                q_crr = q_crr.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                q_crr = q_crr.Replace("{mac}", mac);
                q_crr = q_crr.Replace("{pass}", pass);
                q_crr = q_crr.Replace("{vsk}", vsk);


                // Returns the settings string from the final SELECT, since the log insert returns
                // no rows. If two telemetri_ayar rows share the mac, the scalar subquery in the
                // insert fails and the method returns "HATA".
                return db.GetDataTable_norlano(q_crr).Rows[0][0].ToString();



            }
            catch (Exception)
            {
                return "HATA";
            }

        }


        /// <summary>
        /// Hands out the oldest pending command (durum 0) for a device whose mac and pass match a
        /// telemetri_komut row, or '0' when there is none.
        /// </summary>
        [WebMethod]
        public string getCommand(string mac, string pass)
        {
            List<get_ws_login_model> DataList = new List<get_ws_login_model>();
            DataList.Clear();

            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);

                // The SELECT returns the oldest pending komut. The UPDATE then sets durum 1 on the
                // oldest pending row for the mac whose komut is not '2', so a '2' command stays
                // pending. For example, with pending ids 10 ('2') and 11 ('5'), this call returns
                // '2' and marks 11, and the next call returns '2' again.
                string q_getcommand = @"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0)
BEGIN
select top 1 komut from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 order by tel_kom_id asc
update telemetri_komut set durum=1,tam_tarih='port' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and durum=0 and komut!='2' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END";



                q_getcommand = q_getcommand.Replace("{mac}", mac);
                q_getcommand = q_getcommand.Replace("{pass}", pass);
                q_getcommand = q_getcommand.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));


                // The first cell is the komut text or '0'.
                return db.GetDataTable_norlano(q_getcommand).Rows[0][0].ToString();



            }
            catch (Exception)
            {
                return "HATA";
            }

        }
        /// <summary>
        /// Confirms a command by its text. It sets durum 2 on the oldest pending row whose komut
        /// equals reply, returning 'OK', or '0' when there is no such pending row.
        /// </summary>
        [WebMethod]
        public string replyCommand(string mac, string pass, string reply)
        {
            List<get_ws_login_model> DataList = new List<get_ws_login_model>();
            DataList.Clear();

            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                reply = Tirnak(reply);

                // Only durum 0 rows can be confirmed. A '2' command, which getCommand leaves
                // pending, can be confirmed here, while one getCommand has already set to durum 1
                // returns '0'.
                string q_getcommand = @"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}')
BEGIN
update telemetri_komut set durum=2,tam_tarih='armut' OUTPUT 'OK' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END";


                q_getcommand = q_getcommand.Replace("{reply}", reply);
                q_getcommand = q_getcommand.Replace("{mac}", mac);
                q_getcommand = q_getcommand.Replace("{pass}", pass);
                q_getcommand = q_getcommand.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));


                return db.GetDataTable_norlano(q_getcommand).Rows[0][0].ToString();



            }
            catch (Exception)
            {
                return "HATA";
            }

        }




        /// <summary>
        /// Works like chk_settings_yeni but also stores the caller's tel_mac in the log row's
        /// tel_mac_adres column. The returned settings string has the same field layout.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni_m(string tel_mac, string mac, string pass, string vsk)
        {
            List<get_ws_login_model> DataList = new List<get_ws_login_model>();
            DataList.Clear();

            try
            {
                tel_mac = Tirnak(tel_mac);
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);

                string q_crr = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
'203.0.113.10{05}'+
'203.0.113.10{06}'+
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
'vend_sales_norlano.asmx{17}'+
'0'
),'{vsk}','{tel_mac_adres}')

select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'203.0.113.10{05}'+
'203.0.113.10{06}'+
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
'vend_sales_norlano.asmx{17}'+
'0'


END";

                q_crr = q_crr.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                q_crr = q_crr.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                q_crr = q_crr.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                // tel_mac is quote-doubled and stored only in the log rows. It plays no part in
                // the EXISTS test.
                q_crr = q_crr.Replace("{tel_mac_adres}", tel_mac);
                q_crr = q_crr.Replace("{mac}", mac);
                q_crr = q_crr.Replace("{pass}", pass);
                q_crr = q_crr.Replace("{vsk}", vsk);


                return db.GetDataTable_norlano(q_crr).Rows[0][0].ToString();

            }


            catch (Exception)
            {
                return "HATA";
            }

        }


        /// <summary>
        /// Gives the same settings lookup and logging as chk_settings_yeni, but the string has no
        /// serviceName field. The {16} separator is followed directly by tel_pass, so the device
        /// must parse one field fewer.
        /// </summary>
        [WebMethod]
        public string chk_settings(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> DataList = new List<get_ws_login_model>();
            DataList.Clear();

            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);

                // The layout matches chk_settings_yeni up to {16}, and the unknown-device default
                // string is also one field shorter.
                string q_crr = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
'203.0.113.10{05}'+
'203.0.113.10{06}'+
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
'0'
),'{vsk}')

select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'203.0.113.10{05}'+
'203.0.113.10{06}'+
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
'0'


END";

                q_crr = q_crr.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                q_crr = q_crr.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                q_crr = q_crr.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                q_crr = q_crr.Replace("{mac}", mac);
                q_crr = q_crr.Replace("{pass}", pass);
                q_crr = q_crr.Replace("{vsk}", vsk);


                return db.GetDataTable_norlano(q_crr).Rows[0][0].ToString();



            }


            catch (Exception)
            {
                return "HATA";
            }

        }


        /// <summary>
        /// Looks up an RF card by kart_hex and returns "bakiye,y_id,name", with 'ISIMSIZ KART' when
        /// the name is NULL. An unknown card is created with y_id 0 and bakiye 500, and the call
        /// returns 'HATA'.
        /// </summary>
        [WebMethod]
        public string q_rf_kart(string kart_hex, string kart_dec)
        {
            List<get_ws_login_model> DataList = new List<get_ws_login_model>();
            DataList.Clear();


            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // In the else branch, kart_hex and kart_dec are concatenated straight into the
                // template after quote doubling, rather than substituted by the Replace below.
                string q_qcr = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
SELECT CONVERT(NVARCHAR(20),bakiye)+','+convert(nvarchar(20),y_id)+','+ISNULL(adi_soyadi,'ISIMSIZ KART') from rf_kartlar where kart_hex='{kart_hex}'
END
ELSE
BEGIN
insert into rf_kartlar(kart_hex,kart_dec,y_id,bakiye,adi_soyadi) values('" + kart_hex + "','" + kart_dec + "',0,500,'YENİ KART') SELECT 'HATA' END";


                q_qcr = q_qcr.Replace("{kart_hex}", kart_hex);

                // For a known card, the answer is a comma-separated string, such as a balance, a
                // y_id and a name. For a card just created, it is 'HATA'.
                return db.GetDataTable_norlano(q_qcr).Rows[0][0].ToString();
            }
            catch (Exception)
            {
                return "HATA";
            }

        }




        /// <summary>
        /// Registers a new RF card. It returns 'OK' from the insert's OUTPUT, or 'KART TANIMLI' if
        /// the kart_hex already exists.
        /// </summary>
        [WebMethod]
        public string record_rf_kart(string kart_hex, string kart_dec)
        {
            List<get_ws_login_model> DataList = new List<get_ws_login_model>();
            DataList.Clear();

            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // The insert has no column list, so its eight values must follow the table's
                // column order: hex, dec, date, time, request address, 0, 500 and name.
                string q_qcr = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
SELECT 'KART TANIMLI'
END
ELSE
BEGIN
insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART') END";


                q_qcr = q_qcr.Replace("{kart_hex}", kart_hex);


                return db.GetDataTable_norlano(q_qcr).Rows[0][0].ToString();
            }
            catch (Exception)
            {
                return "HATA";
            }

        }



        /// <summary>
        /// Charges an RF card for a sale, records the sale row and returns the card's remaining
        /// bakiye as text. It returns 'HATA' for an unknown card or any exception.
        /// </summary>
        [WebMethod]
        public string sale_rf_kart(string kart_hex, string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> DataList = new List<get_ws_login_model>();
            DataList.Clear();

            try
            {
                kart_hex = Tirnak(kart_hex);
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                // bakiye is reduced by tl as sent, while the sale row stores tl/100: for "250",
                // the card drops by 250 and sat_u_fiyat becomes 2.50. Only the last select returns
                // rows. The update, the insert and the assignment to @kalan return none.
                string q_qcr = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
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


                q_qcr = q_qcr.Replace("{kart_hex}", kart_hex);
                // tl was checked by Sayi because it appears unquoted in both the balance update
                // and the price conversion.
                q_qcr = q_qcr.Replace("{tl}", tl);
                q_qcr = q_qcr.Replace("{dev_id}", dev_id);
                // The template's placeholder is {sale_id}, so the sales_id argument fills it.
                q_qcr = q_qcr.Replace("{sale_id}", sales_id);
                q_qcr = q_qcr.Replace("{tarih}", tarih);
                q_qcr = q_qcr.Replace("{saat}", saat);
                q_qcr = q_qcr.Replace("{sira}", sira);
                q_qcr = q_qcr.Replace("{host_adres}", HttpContext.Current.Request.UserHostAddress);

                q_qcr = q_qcr.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                q_qcr = q_qcr.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));

                // Returns the remaining balance converted to nvarchar(20), or 'HATA' when the card
                // is not found.
                return db.GetDataTable_norlano(q_qcr).Rows[0][0].ToString();
            }
            catch (Exception)
            {
                return "HATA";
            }

        }







        /// <summary>
        /// Registers an RF card with a plain positional insert and no existence check. It returns a
        /// JSON array with one veri1 entry per OUTPUT row, and logs the outcome in
        /// otomat_satis_log.
        /// </summary>
        [WebMethod]
        public string record_rf_kart_json(string kart_hex, string kart_dec)
        {
            var DataList1 = new List<get_ws_sorgu_model1>();
            DataList1.Clear();

            string q_rsp_login;

            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // Uses the same eight-value positional insert as record_rf_kart, so it depends on
                // the same table column order.
                var q_qcr1 = "insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART')";

                int satir_var = 0;
                foreach (DataRow drIslem1 in db.GetDataTable_norlano(q_qcr1).Rows)
                {
                    DataList1.Add(new get_ws_sorgu_model1()
                    {

                        veri1 = drIslem1[0].ToString(),


                    });
                    satir_var = 1;
                }

                // The log text records whether any OUTPUT row came back. An insert that throws,
                // such as one for a duplicate key, is logged by the catch block instead.
                if (satir_var == 1)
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
                db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
            }

            q_rsp_login = string.Empty;
            // Success gives an array with one veri1 entry, and failure gives an empty array.
            return JsonConvert.SerializeObject(DataList1);
        }



    }
}
