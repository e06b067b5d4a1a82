/*
 * Provides an ASMX SOAP service through which vending machines and telemetry modules report sales,
 * GPS positions and card activity, fetch settings or firmware, and poll for queued commands. The
 * data-handling web methods follow one path. String arguments pass through Tirnak (text bound for
 * quoted SQL literals) or Sayi (values used unquoted), are spliced into a T-SQL batch by
 * concatenation or placeholder Replace calls, and the batch runs through the shared db instance.
 * IF EXISTS tests on device, MAC/password or card rows inside each batch choose between the real
 * work, usually with logging, and a fallback that logs and returns a marker such as BHATA or HATA.
 * Most methods return the first cell of the batch's first result set as their answer and turn any
 * exception into HATA.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Globalization;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// Summary description for Service1
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class vend_sales_jalviro : System.Web.Services.WebService
    {
        /// <summary>
        /// Every web method below runs its SQL through this one instance, via GetDataTable_jalviro
        /// when it needs the result rows and cmd_jalviro or cmd_veldedex when it does not.
        /// </summary>
        Fonksiyon db = new Fonksiyon();

        /// <summary>
        /// Prepares text that is spliced between single quotes in SQL: each ' becomes '' so the
        /// value stays a single literal, e.g. O'Neil becomes O''Neil. A null argument comes back as
        /// null; string concatenation treats it as empty, and string.Replace with a null new value
        /// removes the placeholder.
        /// </summary>
        private static string Tirnak(string s)
        {
            return s == null ? null : s.Replace("'", "''");
        }

        /// <summary>
        /// Guards values that are placed unquoted in SQL. With the invariant culture it accepts
        /// optional surrounding whitespace, a leading sign and a decimal point, e.g. " -12.5 " or
        /// "250". It rejects thousands separators, exponents, currency symbols, empty text and
        /// null, so "1,5", "1e3", "" and null all throw FormatException. Every caller's catch turns
        /// that exception into its own failure answer.
        /// </summary>
        private static string Sayi(string s)
        {
            decimal d;
            if (!decimal.TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
                throw new FormatException();
            // Returns the caller's original text rather than the parsed decimal, so the SQL
            // receives exactly what was sent. For example "007" stays "007" instead of becoming
            // "7", which matters where the value is also compared as quoted text.
            return s;
        }

        /// <summary>
        /// Fixed reply with no database access, usable to check that the service answers at all.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }

        /// <summary>
        /// Firmware check and download for a telemetry module identified by MAC address. The module
        /// sends its password and current firmware number vsk, and receives as raw bytes either the
        /// firmware image or the content of the relative files OK or DENIED.
        /// </summary>
        [WebMethod]
        public byte[] DownloadFile(string mac, string pass, string vsk)
        {
            try
            {
                // mac and pass end up inside quoted literals. vsk is compared unquoted against
                // firmware_vsk, so it must pass Sayi or the call ends in the DENIED branch.
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                // The module is authorised when a telemetri_ayar row has its MAC and either the
                // matching tel_pass or gonder_update=1. The batch then selects UPDATE when the
                // stored firmware_vsk exceeds vsk and OK otherwise: stored 12 against sent 11
                // gives UPDATE, 12 against 12 gives OK. It logs the same word. An unauthorised
                // module gets a log row with tel_id 0 and the submitted values, then the batch
                // selects HATA.
                string strQuery = "IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))\r\nBEGIN\r\n\r\n\r\nselect \r\n\r\n(case when (select top 1 firmware_vsk from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))>{vsk}\r\nthen \r\n'UPDATE'\r\nelse \r\n'OK'\r\nend)\r\n\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n(case when (select top 1 firmware_vsk from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))>{vsk}\r\nthen \r\n'UPDATE'\r\nelse \r\n'OK'\r\nend)\r\n)\r\n\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}','UPDATE ERROR {mac}_{pass}_{vsk}')\r\nselect 'HATA'\r\nEND";
                // The log columns take the server's date (dd.MM.yyyy), time (HH:mm:ss) and the
                // caller's address, not anything the module reports.
                strQuery = strQuery.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strQuery = strQuery.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                strQuery = strQuery.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                // {mac} occurs several times in the batch, and string.Replace substitutes every
                // occurrence.
                strQuery = strQuery.Replace("{mac}", mac);
                strQuery = strQuery.Replace("{pass}", pass);
                strQuery = strQuery.Replace("{vsk}", vsk);
                // The inserts produce no result sets, so row 0, column 0 holds the UPDATE/OK/HATA
                // decision. An empty result or a database error throws and is answered with the
                // DENIED file.
                string chkVal = db.GetDataTable_jalviro(strQuery).Rows[0][0].ToString();
                // The decision word picks which file's bytes are returned.
                if (chkVal == "UPDATE")
                {
                    FileStream files = null;
                    // The whole firmware image is read into one array sized from the file length,
                    // so the reply carries the complete file.
                    files = System.IO.File.Open(@"C:\VELDEDEX\AO_CASHLESS.ino.nodemcu.bin", FileMode.Open, FileAccess.Read);
                    byte[] data = new byte[files.Length];
                    files.Read(data, 0, (Int32)files.Length);
                    files.Close();
                    return data;
                }
                else if (chkVal == "OK")
                {
                    FileStream files = null;
                    // This relative path resolves against the process's current working directory,
                    // and the file's content is what the module receives as the OK answer.
                    files = System.IO.File.Open(@"OK", FileMode.Open, FileAccess.Read);
                    byte[] data = new byte[files.Length];
                    files.Read(data, 0, (Int32)files.Length);
                    files.Close();
                    return data;
                }
                else
                {
                    FileStream files = null;
                    // HATA, or any other first value, is answered with the bytes of the relative
                    // file DENIED.
                    files = System.IO.File.Open(@"DENIED", FileMode.Open, FileAccess.Read);
                    byte[] data = new byte[files.Length];
                    files.Read(data, 0, (Int32)files.Length);
                    files.Close();
                    return data;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the try, including a FormatException from Sayi, is answered
                // with the DENIED file. If opening that file fails as well, the exception is not
                // caught here and reaches the SOAP caller.
                FileStream files = null;
                files = System.IO.File.Open(@"DENIED", FileMode.Open, FileAccess.Read);
                byte[] data = new byte[files.Length];
                files.Read(data, 0, (Int32)files.Length);
                files.Close();
                return data;
            }
        }

        /// <summary>
        /// Records one cash sale for device dev_id at slot sira, with the price tl sent in
        /// hundredths (250 is stored as 2.50). There is no check that the device exists, and the
        /// answer is OK unless an exception occurs.
        /// </summary>
        [WebMethod]
        public string record(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                // dev_id, sales_id, sira and tl are used unquoted in SQL expressions, so they go
                // through Sayi. tarih and saat are the device's own date and time, stored as
                // quoted text.
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);
                // u_id depends on the device type read from cihazlar. c_tip_id 0 takes the product
                // stocked at slot sira in cihaz_depo. Any other value takes the drink ic_id mapped
                // to that slot in the device's ic_grup_id. An unknown device becomes 9 through
                // ISNULL and so takes the second branch, and a missing match stores 0.
                string strQuery = "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' \r\n\r\nvalues('" + dev_id + "'," + sales_id + ",0,0,(case when ISNULL((select c_tip_id from cihazlar where cihaz_id=" + dev_id + "),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira='" + sira + "'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id=" + dev_id + ") and sira=" + sira + "),0) end),'" + tarih + "','" + saat + "','" + sira + "',(convert(decimal(18,2)," + tl + ")/100),(case when ISNULL((select c_tip_id from cihazlar where cihaz_id =" + dev_id + "),9)= 0 then ISNULL((select u_alis_fiyat from urunler where urunler.u_id= (select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira = '" + sira + "')),0)else (ISNULL((select SUM(CASE WHEN gr_tip = 2 THEN((u_alis_fiyat / gr_birim) * ihtiyac) ELSE(u_alis_fiyat * ihtiyac) END) from icecek, icecek_recete, urunler where urunler.u_id = icecek_recete.u_id and icecek.ic_id = icecek_recete.ic_id and icecek.ic_id = ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id = (select ic_grup_id from cihazlar where cihaz_id =" + dev_id + ") and sira = " + sira + "),0)),0)) end),'" + System.Web.HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";
                // sat_u_alis_fiyat is the purchase cost. For type 0 it is the product's
                // u_alis_fiyat. Otherwise it is the recipe total, where gr_tip 2 ingredients cost
                // (u_alis_fiyat/gr_birim)*ihtiyac and others cost u_alis_fiyat*ihtiyac; e.g.
                // 10/1000*18 = 0.18 plus 0.05*2 = 0.10 gives 0.28. The OUTPUT row is not read:
                // success means cmd_jalviro returned without throwing.
                db.cmd_jalviro(strQuery);
                return "OK";
            }
            catch (Exception ex)
            {
                // Any failure, from Sayi's FormatException to a database error, is answered with
                // HATA.
                return "HATA";
            }
        }

        /// <summary>
        /// Stores one position report per call for device dev_id. It holds two coordinate sets
        /// (gLat/gLng/gdogruluk and ggLat/ggLng/ggdogruluk), the device's own date, time and MAC,
        /// and the server's date, time and caller address.
        /// </summary>
        [WebMethod]
        public string recordGPS(string dev_id, string gLat, string gLng, string gdogruluk, string ggLat, string ggLng, string ggdogruluk, string tarih, string saat, string mac)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                // Only dev_id appears unquoted and must be numeric. The coordinates and accuracies
                // go into quoted columns exactly as sent, so no number format is imposed on them.
                dev_id = Sayi(dev_id);
                gLat = Tirnak(gLat);
                gLng = Tirnak(gLng);
                gdogruluk = Tirnak(gdogruluk);
                ggLat = Tirnak(ggLat);
                ggLng = Tirnak(ggLng);
                ggdogruluk = Tirnak(ggdogruluk);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                mac = Tirnak(mac);
                string strQuery = "insert into cihaz_konumlari(cihaz_id,mac_adres,glat,glng,gdogruluk,gglat,gglng,ggdogruluk,tarih,saat,srvTarih,srvSaat,ipadres) OUTPUT 'OK' \r\n\r\nvalues(" + dev_id + ",'" + mac + "','" + gLat + "','" + gLng + "','" + gdogruluk + "','" + ggLat + "','" + ggLng + "','" + ggdogruluk + "','" + tarih + "','" + saat + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "')";
                // The answer is OK whenever the insert runs without an exception; the OUTPUT row
                // is not read.
                db.cmd_jalviro(strQuery);
                return "OK";
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Bulk sale upload. veri carries one or more VALUES tuples for otomat_satis, written with
        /// /ust in place of single quotes and with {c1}/{c2} markers around each price, which this
        /// method expands. A separate batch first logs the payload. The main batch then inserts the
        /// tuples only if device dev_id exists in cihazlar.
        /// </summary>
        [WebMethod]
        public string addSaleP(string dev_id, string pass, string veri)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                dev_id = Sayi(dev_id);
                // The payload goes through Fonksiyon.satis_verisi before any marker is expanded,
                // and all substitutions below work on its result.
                veri = Fonksiyon.satis_verisi(veri);
                // Log-only batch. Its OUTPUT 'OK' gives it a result row, and its last value is
                // 'YOK' where addSaleP_m stores the caller's MAC.
                string strQuery1 = "insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')";
                // For a known device the main batch logs the payload and inserts the tuples; the
                // insert's OUTPUT yields one 'OK' row per tuple. Otherwise it logs the payload
                // prefixed with HATA: and selects BHATA. The log inserts have no OUTPUT, so the
                // first result set comes from the sale insert or from the BHATA select.
                string strQuery = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\nBEGIN\r\ninsert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' VALUES {veri}\r\n\r\n\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')\r\nselect 'BHATA'\r\nEND";
                strQuery = strQuery.Replace("{cihaz_id}", dev_id);
                strQuery = strQuery.Replace("{pass}", pass);
                strQuery = strQuery.Replace("{dev_id}", dev_id);
                // The order matters here. {veri} is filled with /ust already turned into quotes,
                // then the {c1}/{c2} markers inside it are expanded, then the /ust markers that
                // {c2} brings in become quotes. {ip_adres}, {kay_tarih} and {kay_saat} are filled
                // later. A price written as {c1}250{c2} ends as (convert(decimal(18, 2), 250) /
                // 100),0,'<address>','<date>','<time>': price 2.50, purchase cost 0, then the
                // caller address and server date and time.
                strQuery = strQuery.Replace("{veri}", veri.Replace("/ust", "'"));
                strQuery = strQuery.Replace("{c1}", "(convert(decimal(18, 2), ");
                strQuery = strQuery.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                strQuery = strQuery.Replace("/ust", "'");
                strQuery1 = strQuery1.Replace("{cihaz_id}", dev_id);
                strQuery1 = strQuery1.Replace("{pass}", pass);
                strQuery1 = strQuery1.Replace("{dev_id}", dev_id);
                strQuery1 = strQuery1.Replace("{veri}", veri.Replace("/ust", "'"));
                strQuery1 = strQuery1.Replace("{c1}", "(convert(decimal(18, 2), ");
                strQuery1 = strQuery1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                strQuery1 = strQuery1.Replace("/ust", "'");

                // The {veri1} copy is inserted after the /ust pass, so its /ust markers stay as
                // literal text inside the quoted log value. The {c1}/{c2} expansion that follows
                // also applies to this copy, and the /ust text that {c2} adds is left as it is.
                strQuery = strQuery.Replace("{veri1}", veri);
                strQuery = strQuery.Replace("{c1}", "(convert(decimal(18, 2), ");
                strQuery = strQuery.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                // The caller address and the server date and time are filled last, because the
                // {c2} expansions above introduce these placeholders.
                strQuery = strQuery.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strQuery = strQuery.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strQuery = strQuery.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // The log batch is completed the same way. Its /ust pass ran before {veri1} was
                // inserted, so its copy of the payload also keeps /ust as text.
                strQuery1 = strQuery1.Replace("{veri1}", veri);
                strQuery1 = strQuery1.Replace("{c1}", "(convert(decimal(18, 2), ");
                strQuery1 = strQuery1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                strQuery1 = strQuery1.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strQuery1 = strQuery1.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strQuery1 = strQuery1.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));

                // The log batch runs first and separately, so the payload is recorded even when
                // the main batch then fails; its returned value is not used.
                string chkVal = db.GetDataTable_jalviro(strQuery1).Rows[0][0].ToString();

                // The answer is OK when the tuples were inserted and BHATA for an unknown device.
                // The catch returns HATA when the payload or the SQL fails.
                return db.GetDataTable_jalviro(strQuery).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same upload path as addSaleP, except that the caller's MAC is stored on each log row
        /// and, through {c2}, on each sale tuple. After inserting, the main batch also settles card
        /// sales against member balances.
        /// </summary>
        [WebMethod]
        public string addSaleP_m(string mac_adres, string dev_id, string pass, string veri)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                // mac_adres is quoted text and reaches the sale tuples only through the
                // {mac_adres} placeholder that {c2} appends.
                mac_adres = Tirnak(mac_adres);
                dev_id = Sayi(dev_id);
                veri = Fonksiyon.satis_verisi(veri);
                string strQuery1 = "insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')";
                // After the insert the batch does four things in order. It deletes the newest row
                // (MAX satis_id) of each group of card sales sharing oto_id, kart_id, tarih, saat
                // and sira, which removes one extra row per group per call. It rewrites
                // sat_u_fiyat 0.50 to 0.45 on all sales of devices with c_tip_id 1. It charges
                // each card the sum of its satis_tipi 0 sales, lowering uyeler.bakiye and raising
                // puan by that sum. Finally it sets those sales to satis_tipi 1 so a later call
                // does not charge them again.
                string strQuery = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\nBEGIN\r\ninsert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' VALUES {veri}\r\n\r\n\r\ndelete from otomat_satis where satis_id in (\r\nSelect MAX(satis_id) as ID\r\nFrom otomat_satis where kart_id!=0\r\nGroup By oto_id,kart_id,tarih,saat,sira Having Count (oto_id) > 1\r\n)\r\n\r\nupdate otomat_satis set sat_u_fiyat=0.45 where  oto_id in (select cihaz_id from cihazlar where c_tip_id=1) and sat_u_fiyat=0.50\r\n\r\nUPDATE uyeler \r\nSET bakiye = bakiye-Osatis.sat_u_fiyat, \r\n    puan = puan+Osatis.sat_u_fiyat\r\nFROM (\r\n    SELECT sum(sat_u_fiyat) as sat_u_fiyat,kart_id\r\n    FROM otomat_satis where kart_id!=0 and satis_tipi=0 group by kart_id) AS Osatis\r\nWHERE \r\n    uyeler.uye_id= Osatis.kart_id\r\n\r\n\tupdate otomat_satis set satis_tipi=1 where kart_id!=0 and satis_tipi=0\r\n\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')\r\nselect 'BHATA'\r\nEND";
                // Settlement example: card 7 with unsettled sales of 0.45 and 1.00 loses 1.45 of
                // bakiye, gains 1.45 of puan, and both rows become satis_tipi 1. Deduplication and
                // the 0.50 rewrite run before the charge, so a deleted duplicate is never charged
                // and a 0.50 sale on a type 1 device is charged 0.45.
                strQuery = strQuery.Replace("{cihaz_id}", dev_id);
                strQuery = strQuery.Replace("{pass}", pass);
                strQuery = strQuery.Replace("{dev_id}", dev_id);
                // The expansion order is the same as in addSaleP: {veri} with quotes, then
                // {c1}/{c2}, then /ust. The placeholders that {c2} brings in are filled further
                // down.
                strQuery = strQuery.Replace("{veri}", veri.Replace("/ust", "'"));
                strQuery = strQuery.Replace("{c1}", "(convert(decimal(18, 2), ");
                // Here {c2} appends a fourth quoted value for the extra mac_adres column of this
                // method's insert, so {c1}250{c2} ends in ,'<address>','<date>','<time>','<mac>'.
                strQuery = strQuery.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                strQuery = strQuery.Replace("/ust", "'");
                // The log batch is finished before the main one. It never gets a /ust pass, so
                // /ust text stays in its logged payload.
                strQuery1 = strQuery1.Replace("{veri1}", veri);
                strQuery1 = strQuery1.Replace("{c1}", "(convert(decimal(18, 2), ");
                strQuery1 = strQuery1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                strQuery1 = strQuery1.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strQuery1 = strQuery1.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strQuery1 = strQuery1.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                strQuery1 = strQuery1.Replace("{mac_adres}", mac_adres);
                // As in addSaleP, the {veri1} copy is inserted after the /ust pass and keeps /ust
                // as literal text inside the quoted log value.
                strQuery = strQuery.Replace("{veri1}", veri);
                strQuery = strQuery.Replace("{c1}", "(convert(decimal(18, 2), ");
                strQuery = strQuery.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                strQuery = strQuery.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strQuery = strQuery.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strQuery = strQuery.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // {mac_adres} is replaced last, after every {c2} expansion that introduces it.
                strQuery = strQuery.Replace("{mac_adres}", mac_adres);
                // The log batch runs first and separately; its result is not used.
                string chkVal = db.GetDataTable_jalviro(strQuery1).Rows[0][0].ToString();

                // The answer is OK, BHATA for an unknown device, or HATA from the catch.
                return db.GetDataTable_jalviro(strQuery).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Records one sale, cash or card, for device dev_id when it exists in cihazlar, storing
        /// 'YOK' as the MAC. The answer is OK from the insert's OUTPUT, BHATA for an unknown
        /// device, or HATA on any exception. Unlike addSaleCard_m, it does not change member
        /// balances.
        /// </summary>
        [WebMethod]
        public string addSale(string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                // Every value that appears unquoted in the SQL goes through Sayi. pass, tarih and
                // saat are quoted text, and pass is only written into the failure log.
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                pass = Tirnak(pass);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);
                // For a known device the insert derives u_id and the purchase cost from device
                // type and slot as record does, and takes kart_id and satis_tipi from cardId and
                // saleType. For an unknown device it logs, prefixed with pass=, the text of the
                // insert it would have run. That text uses /ust in place of quotes so it fits
                // inside one quoted log value, and the /ust markers are never replaced here.
                string strQuery = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\nBEGIN\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},\r\n\r\n(case when \r\nISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 \r\nthen ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)\r\nelse (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))\r\nend),\r\n'{ip_adres}','{kay_tarih}','{kay_saat}','YOK')\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')\r\nselect 'BHATA'\r\nEND";
                strQuery = strQuery.Replace("{cihaz_id}", dev_id);
                strQuery = strQuery.Replace("{pass}", pass);
                // {cihaz_id} and {dev_id} both receive dev_id; {cihaz_id} appears only in the IF
                // EXISTS test.
                strQuery = strQuery.Replace("{dev_id}", dev_id);
                strQuery = strQuery.Replace("{sales_id}", sales_id);
                strQuery = strQuery.Replace("{saleType}", saleType);
                strQuery = strQuery.Replace("{cardId}", cardId);
                // sira is placed both quoted (cihaz_depo.sira and the stored sira column) and
                // unquoted (icecek_grup_tanim.sira), which is why it must pass Sayi. Sayi keeps
                // the text as sent, so 07 is compared as '07' in the quoted places.
                strQuery = strQuery.Replace("{sira}", sira);
                strQuery = strQuery.Replace("{tarih}", tarih);
                strQuery = strQuery.Replace("{saat}", saat);
                // tl arrives in hundredths and becomes the expression (convert(decimal(18, 2), tl)
                // / 100), e.g. 250 gives 2.50. The replacement contains no {tl}, and the failure
                // log text receives the same expression.
                strQuery = strQuery.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                // The caller address and the server's date and time are used for the record
                // columns, separate from the device's own tarih and saat.
                strQuery = strQuery.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strQuery = strQuery.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strQuery = strQuery.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));


                // First cell of the first result set: the insert's OUTPUT 'OK' or the BHATA
                // select.
                return db.GetDataTable_jalviro(strQuery).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same single-sale insert as addSale, with the caller's MAC stored in the sale's mac_adres
        /// column and in the failure log row instead of 'YOK'.
        /// </summary>
        [WebMethod]
        public string addSale_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                // mac_adres is free text that goes only into quoted literals, so Tirnak is enough.
                mac_adres = Tirnak(mac_adres);
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                pass = Tirnak(pass);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);
                // This template differs from addSale's only in the '{mac_adres}' values of the
                // insert and of the failure log.
                string strQuery = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\nBEGIN\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},\r\n\r\n(case when \r\nISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 \r\nthen ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)\r\nelse (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))\r\nend),\r\n'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')\r\nselect 'BHATA'\r\nEND";
                strQuery = strQuery.Replace("{cihaz_id}", dev_id);
                strQuery = strQuery.Replace("{pass}", pass);
                strQuery = strQuery.Replace("{dev_id}", dev_id);
                strQuery = strQuery.Replace("{sales_id}", sales_id);
                strQuery = strQuery.Replace("{saleType}", saleType);
                strQuery = strQuery.Replace("{cardId}", cardId);
                strQuery = strQuery.Replace("{sira}", sira);
                strQuery = strQuery.Replace("{tarih}", tarih);
                strQuery = strQuery.Replace("{saat}", saat);
                // As in addSale, tl in hundredths is converted in SQL; 125 becomes 1.25.
                strQuery = strQuery.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                strQuery = strQuery.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strQuery = strQuery.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strQuery = strQuery.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // {mac_adres} is substituted last; the template contains no other placeholder that
                // the MAC text could affect.
                strQuery = strQuery.Replace("{mac_adres}", mac_adres);


                // The answer is OK, BHATA for an unknown device, or HATA from the catch.
                return db.GetDataTable_jalviro(strQuery).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Records a card sale and debits the member directly. It inserts the sale with purchase
        /// cost 0, removes duplicate card sales, then lowers uyeler.bakiye of member cardId by the
        /// price. siraeksi equal to "1" shifts the slot number down by one before the batch uses it
        /// anywhere.
        /// </summary>
        [WebMethod]
        public string addSaleCard_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                mac_adres = Tirnak(mac_adres);
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                pass = Tirnak(pass);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);
                // The member debit uses the converted price, with one exception: on a device with
                // c_tip_id 1, a price of exactly 0.5 is charged as 0.45. So tl 50 on such a device
                // charges 0.45, tl 100 charges 1.00, and tl 50 on any other device charges 0.50.
                // The duplicate cleanup before the debit is the same as in addSaleP_m. The failure
                // branch logs the intended insert with /ust instead of quotes.
                string strQuery = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\nBEGIN\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')\r\n\r\ndelete from otomat_satis where satis_id in (\r\nSelect MAX(satis_id) as ID\r\nFrom otomat_satis where kart_id!=0\r\nGroup By oto_id,kart_id,tarih,saat,sira Having Count (oto_id) > 1\r\n)\r\n\r\nupdate uyeler set bakiye=bakiye-(case when (select c_tip_id from cihazlar where cihaz_id={dev_id})=1 and {tl}=0.5 then 0.45 else {tl} end) where uye_id={cardId}\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')\r\nselect 'BHATA'\r\nEND";
                strQuery = strQuery.Replace("{cihaz_id}", dev_id);
                strQuery = strQuery.Replace("{pass}", pass);
                strQuery = strQuery.Replace("{dev_id}", dev_id);
                strQuery = strQuery.Replace("{sales_id}", sales_id);
                strQuery = strQuery.Replace("{saleType}", saleType);
                strQuery = strQuery.Replace("{cardId}", cardId);
                // {cardId1} appears only in the failure log text and receives the same card
                // number.
                strQuery = strQuery.Replace("{cardId1}", cardId);
                // Only the exact string "1" triggers the shift, e.g. sira 5 becomes 4; null or any
                // other value leaves sira as sent. Convert.ToInt32 needs a whole number, so a
                // value such as 5.0 that passed Sayi throws here and the method answers HATA.
                if (siraeksi == "1")
                {
                    strQuery = strQuery.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                else
                {
                    strQuery = strQuery.Replace("{sira}", sira);
                }
                strQuery = strQuery.Replace("{tarih}", tarih);
                strQuery = strQuery.Replace("{saat}", saat);
                // tl becomes tl/100 as decimal(18,2), and the same expression is used both as the
                // sale price and in the debit comparison with 0.5.
                strQuery = strQuery.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                strQuery = strQuery.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strQuery = strQuery.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strQuery = strQuery.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                strQuery = strQuery.Replace("{mac_adres}", mac_adres);


                // The first result set is the insert's OUTPUT 'OK', because the delete and the
                // update return no rows. An unknown device gives BHATA, and an exception gives
                // HATA.
                return db.GetDataTable_jalviro(strQuery).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// JSON-returning cash-sale insert with no device lookup. dev_id and sira are stored as
        /// quoted text, and tl is stored as sent, without the division by 100 used elsewhere. The
        /// outcome is logged to otomat_satis_log as TAMAM or HATA through cmd_veldedex.
        /// </summary>
        [WebMethod]
        public string record_json(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_sorgu_model1> table = new List<get_ws_sorgu_model1>();
            table.Clear();
            try
            {
                // dev_id and sira only go into quoted columns here, so Tirnak is enough. sales_id
                // and tl are unquoted and go through Sayi.
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                // OUTPUT 'OK' returns one row per inserted row, and the loop below turns each row
                // into an entry of the JSON list.
                string strQuery = "insert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' values('" + dev_id + "'," + sales_id + ",'" + tarih + "','" + saat + "','" + sira + "'," + tl + ",'" + System.Web.HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";

                // chkState becomes 1 when at least one OUTPUT row came back, which selects the
                // TAMAM log text.
                int chkState = 0;
                foreach (DataRow Row in db.GetDataTable_jalviro(strQuery).Rows)
                {
                    table.Add(new get_ws_sorgu_model1() { veri1 = Row[0].ToString() });
                    chkState = 1;
                }
                if (chkState == 1)
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('TAMAM', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                else
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
            }
            catch (Exception ex)
            {
                // On any exception a HATA row is logged and the list, possibly empty, is still
                // serialized. An exception raised by this logging call itself is not caught.
                db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
            }
            string strResult = string.Empty;
            // A successful insert serializes to an array with one object whose veri1 is OK; a
            // failed one gives an empty array.
            return JsonConvert.SerializeObject(table);
        }

        /// <summary>
        /// Gives a telemetry module its settings as one delimited string. It also logs that string
        /// together with the firmware number vsk that the module reports.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                // vsk is compared unquoted with firmware_vsk and also stored, so it must be
                // numeric.
                vsk = Sayi(vsk);

                // Authorised modules (known MAC, and matching password or gonder_update 1) get a
                // string of tel_durum, bid, da, mpmi, service_ip1, service_ip2, card_durum and
                // ap_durum. Then come the server's year, month, day, hour, minute and second,
                // cihaz_id, firmware_vsk if newer than vsk or else 0, serviceName and tel_pass.
                // The fields are separated by the literal texts {01} to {17}, which C# never
                // replaces. Style 104 gives dd.mm.yyyy, so offsets 7, 4 and 1 pick year, month and
                // day; style 8 gives hh:mi:ss. Others get a fixed default string starting with -1,
                // logged with tel_id 0.
                string strQuery = "IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))\r\nBEGIN\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n(SELECT \r\nconvert(nvarchar(20),tel_durum)+'{01}'+\r\nconvert(nvarchar(20),bid)+'{02}'+\r\nconvert(nvarchar(20),da)+'{03}'+\r\nconvert(nvarchar(20),mpmi)+'{04}'+\r\nservice_ip1+'{05}'+\r\nservice_ip2+'{06}'+\r\nconvert(nvarchar(20),card_durum)+'{07}'+\r\nconvert(nvarchar(20),ap_durum)+'{08}'+\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\nconvert(nvarchar(max),serviceName)+'{17}'+\r\nconvert(nvarchar(20),tel_pass)\r\n\r\nfrom telemetri_ayar where mac_adres='{mac}'),'{vsk}')\r\n\r\nSELECT \r\nconvert(nvarchar(20),tel_durum)+'{01}'+\r\nconvert(nvarchar(20),bid)+'{02}'+\r\nconvert(nvarchar(20),da)+'{03}'+\r\nconvert(nvarchar(20),mpmi)+'{04}'+\r\nservice_ip1+'{05}'+\r\nservice_ip2+'{06}'+\r\nconvert(nvarchar(20),card_durum)+'{07}'+\r\nconvert(nvarchar(20),ap_durum)+'{08}'+\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\nconvert(nvarchar(max),serviceName)+'{17}'+\r\nconvert(nvarchar(20),tel_pass)\r\n\r\nfrom telemetri_ayar where mac_adres='{mac}'\r\n\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n(\r\nselect\r\n'-1{01}'+\r\n'1{02}'+\r\n'0{03}'+\r\n'0{04}'+\r\n'203.0.113.10{05}'+\r\n'203.0.113.10{06}'+\r\n'0{07}'+\r\n'0{08}'+\r\n'1990{09}'+\r\n'01{10}'+\r\n'01{11}'+\r\n'00{12}'+\r\n'00{13}'+\r\n'00{14}'+\r\n'0{15}'+\r\n'0{16}'+\r\n'vend_sales_jalviro.asmx{17}'+\r\n'0'\r\n),'{vsk}')\r\n\r\nselect\r\n'-1{01}'+\r\n'1{02}'+\r\n'0{03}'+\r\n'0{04}'+\r\n'203.0.113.10{05}'+\r\n'203.0.113.10{06}'+\r\n'0{07}'+\r\n'0{08}'+\r\n'1990{09}'+\r\n'01{10}'+\r\n'01{11}'+\r\n'00{12}'+\r\n'00{13}'+\r\n'00{14}'+\r\n'0{15}'+\r\n'0{16}'+\r\n'vend_sales_jalviro.asmx{17}'+\r\n'0'\r\n\r\n\r\nEND";
                // Server date, time and caller address fill only the log columns; the date and
                // time inside the answer come from GETDATE on the database server.
                strQuery = strQuery.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strQuery = strQuery.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                strQuery = strQuery.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strQuery = strQuery.Replace("{mac}", mac);
                strQuery = strQuery.Replace("{pass}", pass);
                strQuery = strQuery.Replace("{vsk}", vsk);

                // The SELECT after the log insert is the first result set. Under SQL Server's
                // default null handling, a NULL in any concatenated column makes the whole string
                // NULL, which ToString returns as an empty string. Several rows for one MAC make
                // the log subquery fail, which ends in HATA.
                return db.GetDataTable_jalviro(strQuery).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                // Sayi rejecting vsk, or any database error, gives HATA.
                return "HATA";
            }
        }

        /// <summary>
        /// Polling endpoint: returns the oldest pending (durum 0) command for this MAC and
        /// password, or '0' when none is pending.
        /// </summary>
        [WebMethod]
        public string getCommand(string mac, string pass)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                // The SELECT comes before the update, so the returned command is the first result
                // set. The update marks the oldest pending command for the MAC whose komut is not
                // '2' as durum 1, with tam_tarih 'port'. A command '2' therefore stays at durum 0
                // and is returned on every poll until replyCommand marks it.
                string strQuery = "IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0)\r\nBEGIN\r\nselect top 1 komut from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 order by tel_kom_id asc\r\nupdate telemetri_komut set durum=1,tam_tarih='port' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and durum=0 and komut!='2' order by tel_kom_id asc)\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT '0'\r\nEND";
                strQuery = strQuery.Replace("{mac}", mac);
                strQuery = strQuery.Replace("{pass}", pass);
                strQuery = strQuery.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));

                // The answer is the command text, '0', or HATA from the catch.
                return db.GetDataTable_jalviro(strQuery).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Acknowledges a command. reply must equal the komut text of a pending command for this
        /// MAC and password. The oldest such row is set to durum 2 with tam_tarih 'armut' and OK is
        /// returned; otherwise the answer is '0'.
        /// </summary>
        [WebMethod]
        public string replyCommand(string mac, string pass, string reply)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                reply = Tirnak(reply);
                // The update's OUTPUT supplies the OK row. Its subquery uses the same conditions
                // as the IF EXISTS test, so it finds a row whenever the test passed.
                string strQuery = "IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}')\r\nBEGIN\r\nupdate telemetri_komut set durum=2,tam_tarih='armut' OUTPUT 'OK' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}' order by tel_kom_id asc)\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT '0'\r\nEND";
                // {reply} is quote-doubled text and fills both the existence test and the row
                // selection.
                strQuery = strQuery.Replace("{reply}", reply);
                strQuery = strQuery.Replace("{mac}", mac);
                strQuery = strQuery.Replace("{pass}", pass);
                strQuery = strQuery.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));

                // The answer is OK, '0', or HATA from the catch.
                return db.GetDataTable_jalviro(strQuery).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same settings lookup and answer as chk_settings_yeni, but on both branches the log also
        /// stores tel_mac in its tel_mac_adres column.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni_m(string tel_mac, string mac, string pass, string vsk)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                tel_mac = Tirnak(tel_mac);
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);

                string strQuery = "IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))\r\nBEGIN\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk,tel_mac_adres) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n(SELECT \r\nconvert(nvarchar(20),tel_durum)+'{01}'+\r\nconvert(nvarchar(20),bid)+'{02}'+\r\nconvert(nvarchar(20),da)+'{03}'+\r\nconvert(nvarchar(20),mpmi)+'{04}'+\r\nservice_ip1+'{05}'+\r\nservice_ip2+'{06}'+\r\nconvert(nvarchar(20),card_durum)+'{07}'+\r\nconvert(nvarchar(20),ap_durum)+'{08}'+\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\nconvert(nvarchar(max),serviceName)+'{17}'+\r\nconvert(nvarchar(20),tel_pass)\r\n\r\nfrom telemetri_ayar where mac_adres='{mac}'),'{vsk}','{tel_mac_adres}')\r\n\r\nSELECT \r\nconvert(nvarchar(20),tel_durum)+'{01}'+\r\nconvert(nvarchar(20),bid)+'{02}'+\r\nconvert(nvarchar(20),da)+'{03}'+\r\nconvert(nvarchar(20),mpmi)+'{04}'+\r\nservice_ip1+'{05}'+\r\nservice_ip2+'{06}'+\r\nconvert(nvarchar(20),card_durum)+'{07}'+\r\nconvert(nvarchar(20),ap_durum)+'{08}'+\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\nconvert(nvarchar(max),serviceName)+'{17}'+\r\nconvert(nvarchar(20),tel_pass)\r\n\r\nfrom telemetri_ayar where mac_adres='{mac}'\r\n\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk,tel_mac_adres) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n(\r\nselect\r\n'-1{01}'+\r\n'1{02}'+\r\n'0{03}'+\r\n'0{04}'+\r\n'203.0.113.10{05}'+\r\n'203.0.113.10{06}'+\r\n'0{07}'+\r\n'0{08}'+\r\n'1990{09}'+\r\n'01{10}'+\r\n'01{11}'+\r\n'00{12}'+\r\n'00{13}'+\r\n'00{14}'+\r\n'0{15}'+\r\n'0{16}'+\r\n'vend_sales_jalviro.asmx{17}'+\r\n'0'\r\n),'{vsk}','{tel_mac_adres}')\r\n\r\nselect\r\n'-1{01}'+\r\n'1{02}'+\r\n'0{03}'+\r\n'0{04}'+\r\n'203.0.113.10{05}'+\r\n'203.0.113.10{06}'+\r\n'0{07}'+\r\n'0{08}'+\r\n'1990{09}'+\r\n'01{10}'+\r\n'01{11}'+\r\n'00{12}'+\r\n'00{13}'+\r\n'00{14}'+\r\n'0{15}'+\r\n'0{16}'+\r\n'vend_sales_jalviro.asmx{17}'+\r\n'0'\r\n\r\n\r\nEND";
                strQuery = strQuery.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strQuery = strQuery.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                strQuery = strQuery.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                // {tel_mac_adres} and {mac} are distinct tokens, so filling one leaves the other
                // untouched.
                strQuery = strQuery.Replace("{tel_mac_adres}", tel_mac);
                strQuery = strQuery.Replace("{mac}", mac);
                strQuery = strQuery.Replace("{pass}", pass);
                strQuery = strQuery.Replace("{vsk}", vsk);

                // As in chk_settings_yeni: the settings string or default string, an empty string
                // when a concatenated column is NULL, or HATA.
                return db.GetDataTable_jalviro(strQuery).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Settings lookup in the older layout. The fields are the same as chk_settings_yeni's up
        /// to {16}, but tel_pass follows {16} directly and there is no serviceName. The default
        /// string likewise ends with 0{16}0.
        /// </summary>
        [WebMethod]
        public string chk_settings(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                // Authorisation, logging and result order mirror chk_settings_yeni. The SELECT is
                // the first result set, a NULL column empties the answer, and duplicate MAC rows
                // lead to HATA.
                string strQuery = "IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))\r\nBEGIN\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n(SELECT \r\nconvert(nvarchar(20),tel_durum)+'{01}'+\r\nconvert(nvarchar(20),bid)+'{02}'+\r\nconvert(nvarchar(20),da)+'{03}'+\r\nconvert(nvarchar(20),mpmi)+'{04}'+\r\nservice_ip1+'{05}'+\r\nservice_ip2+'{06}'+\r\nconvert(nvarchar(20),card_durum)+'{07}'+\r\nconvert(nvarchar(20),ap_durum)+'{08}'+\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\nconvert(nvarchar(20),tel_pass)\r\n\r\nfrom telemetri_ayar where mac_adres='{mac}'),'{vsk}')\r\n\r\nSELECT \r\nconvert(nvarchar(20),tel_durum)+'{01}'+\r\nconvert(nvarchar(20),bid)+'{02}'+\r\nconvert(nvarchar(20),da)+'{03}'+\r\nconvert(nvarchar(20),mpmi)+'{04}'+\r\nservice_ip1+'{05}'+\r\nservice_ip2+'{06}'+\r\nconvert(nvarchar(20),card_durum)+'{07}'+\r\nconvert(nvarchar(20),ap_durum)+'{08}'+\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\nconvert(nvarchar(20),tel_pass)\r\n\r\nfrom telemetri_ayar where mac_adres='{mac}'\r\n\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n(\r\nselect\r\n'-1{01}'+\r\n'1{02}'+\r\n'0{03}'+\r\n'0{04}'+\r\n'203.0.113.10{05}'+\r\n'203.0.113.10{06}'+\r\n'0{07}'+\r\n'0{08}'+\r\n'1990{09}'+\r\n'01{10}'+\r\n'01{11}'+\r\n'00{12}'+\r\n'00{13}'+\r\n'00{14}'+\r\n'0{15}'+\r\n'0{16}'+\r\n'0'\r\n),'{vsk}')\r\n\r\nselect\r\n'-1{01}'+\r\n'1{02}'+\r\n'0{03}'+\r\n'0{04}'+\r\n'203.0.113.10{05}'+\r\n'203.0.113.10{06}'+\r\n'0{07}'+\r\n'0{08}'+\r\n'1990{09}'+\r\n'01{10}'+\r\n'01{11}'+\r\n'00{12}'+\r\n'00{13}'+\r\n'00{14}'+\r\n'0{15}'+\r\n'0{16}'+\r\n'0'\r\n\r\n\r\nEND";
                strQuery = strQuery.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strQuery = strQuery.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                strQuery = strQuery.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strQuery = strQuery.Replace("{mac}", mac);
                strQuery = strQuery.Replace("{pass}", pass);
                strQuery = strQuery.Replace("{vsk}", vsk);

                // The answer is the settings string, the default string, or HATA.
                return db.GetDataTable_jalviro(strQuery).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        // ----------------------------------------------------   RF Kart Sorgulama ------------------------------------------


        [WebMethod]
        public string q_rf_kart(string kart_hex, string kart_dec)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                // Looks up an RF card by kart_hex. A known card answers bakiye,y_id,name, with
                // ISIMSIZ KART standing in for a missing name. An unknown card is inserted with
                // y_id 0, bakiye 500 and the name YENİ KART, and the call answers HATA, so a later
                // query for that card finds it.
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // kart_hex enters the batch twice: by concatenation in the insert and through
                // {kart_hex} elsewhere. Tirnak has already doubled the quotes in both copies. The
                // three answer fields are comma-separated, and a NULL bakiye or y_id makes the
                // whole answer NULL, returned as an empty string.
                string strQuery = "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')\r\nBEGIN\r\nSELECT CONVERT(NVARCHAR(20),bakiye)+','+convert(nvarchar(20),y_id)+','+ISNULL(adi_soyadi,'ISIMSIZ KART') from rf_kartlar where kart_hex='{kart_hex}'\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into rf_kartlar(kart_hex,kart_dec,y_id,bakiye,adi_soyadi) values('" + kart_hex + "','" + kart_dec + "',0,500,'YENİ KART') SELECT 'HATA' END";
                strQuery = strQuery.Replace("{kart_hex}", kart_hex);

                return db.GetDataTable_jalviro(strQuery).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Balance lookup for a member card, matched on the end of its cardhex, for the device
        /// whose telemetry MAC is mac. It answers balance{01}uye_id, or HATA.
        /// </summary>
        [WebMethod]
        public string kart_sorgula(string kartid,string mac)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                kartid = Tirnak(kartid);
                mac = Tirnak(mac);
                // cardhex LIKE '%kartid' matches any stored value that ends in kartid, so A1B2
                // matches 00A1B2; with several matches only the first row is read. The balance
                // goes out in hundredths as a whole number. Zero or less gives 0, and 0.45 on a
                // device with c_tip_id 1 gives 50. Otherwise bakiye*100 is converted to
                // decimal(18,0), so 12.34 gives 1234 and a full answer looks like 1234{01}17.
                string strQuery = "IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}')\r\nBEGIN\r\nSELECT(case when bakiye < 0 or bakiye = 0 then '0' else \r\n(case when(select c_tip_id from telemetri_ayar, cihazlar where cihazlar.cihaz_id = telemetri_ayar.cihaz_id and telemetri_ayar.mac_adres = '{macadres}') = 1 and bakiye = 0.45 then '50' else (CONVERT(NVARCHAR(20), convert(decimal(18, 0), bakiye * 100))) end)\r\nend)+'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0') from uyeler where cardhex like '%{kartid}'\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT 'HATA' END";
                strQuery = strQuery.Replace("{kartid}", kartid);
                // The MAC only selects the device type for the 0.45 rule. A MAC with no matching
                // device makes that comparison unknown, so the plain bakiye*100 value is used.
                strQuery = strQuery.Replace("{macadres}", mac);

                // The answer is the balance string, HATA when no card matches, or HATA from the
                // catch.
                return db.GetDataTable_jalviro(strQuery).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        [WebMethod]
        public string record_rf_kart(string kart_hex, string kart_dec)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                // Registers an RF card unless kart_hex already exists. A known card answers KART
                // TANIMLI; a newly inserted card answers OK.
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // The insert names no columns, so its eight values map to the table's columns by
                // position: kart_hex, kart_dec, server date, server time, caller address, 0, 500
                // and ISIMSIZ KART. If the database rejects that shape, the method answers HATA.
                string strQuery = "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')\r\nBEGIN\r\nSELECT 'KART TANIMLI'\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART') END";
                strQuery = strQuery.Replace("{kart_hex}", kart_hex);

                return db.GetDataTable_jalviro(strQuery).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        [WebMethod]
        public string sale_rf_kart(string kart_hex, string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> table = new List<get_ws_login_model>();
            table.Clear();
            try
            {
                // Charges an RF card and records the sale. The answer is the remaining balance as
                // text, or HATA for an unknown card or any failure.
                kart_hex = Tirnak(kart_hex);
                // dev_id and sira are stored only in quoted columns here, so Tirnak is enough.
                // sales_id and tl appear unquoted and go through Sayi.
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                // For a known card the batch first lowers bakiye by tl as sent, then inserts the
                // sale with sat_u_fiyat tl/100, then reads the new balance into @kalan and selects
                // it. With balance 500 and tl 150, the sale price is 1.50 and the answer is the
                // new balance, 350, in the column's text form. The update and the insert return no
                // rows, so the selected balance is the first cell.
                string strQuery = "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')\r\nBEGIN\r\ndeclare @kalan nvarchar(20) \r\nupdate rf_kartlar set bakiye=bakiye-{tl} where kart_hex='{kart_hex}'\r\ninsert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) values('{dev_id}',{sale_id},'{tarih}','{saat}','{sira}',convert(decimal(18,2),(convert(decimal(18,2),{tl})/100)),'{host_adres}','{kay_tarih}','{kay_saat}')\r\nselect @kalan=bakiye from rf_kartlar where kart_hex='{kart_hex}'\r\nselect @kalan\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT 'HATA' END";
                strQuery = strQuery.Replace("{kart_hex}", kart_hex);
                // Some placeholder names differ from the parameter names: {sale_id} takes
                // sales_id, and {host_adres} takes the caller address further down.
                strQuery = strQuery.Replace("{tl}", tl);
                strQuery = strQuery.Replace("{dev_id}", dev_id);
                strQuery = strQuery.Replace("{sale_id}", sales_id);
                strQuery = strQuery.Replace("{tarih}", tarih);
                strQuery = strQuery.Replace("{saat}", saat);
                strQuery = strQuery.Replace("{sira}", sira);

                strQuery = strQuery.Replace("{host_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strQuery = strQuery.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strQuery = strQuery.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));

                // The answer is the remaining balance, HATA for an unknown card, or HATA from the
                // catch.
                return db.GetDataTable_jalviro(strQuery).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        [WebMethod]
        public string record_rf_kart_json(string kart_hex, string kart_dec)
        {
            List<get_ws_sorgu_model1> table = new List<get_ws_sorgu_model1>();
            table.Clear();
            try
            {
                // Inserts an RF card without checking for an existing one and returns the OUTPUT
                // rows as JSON. The outcome is logged as RF KART KAYDEDİLDİ or RF KART HATA
                // through cmd_veldedex.
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // Same positional eight-value insert as record_rf_kart. If the database rejects
                // it, the catch logs RF KART HATA and the JSON is an empty array.
                string strQuery = "insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART')";

                // chkState becomes 1 when at least one OUTPUT row came back, which selects the
                // success log text.
                int chkState = 0;
                foreach (DataRow Row in db.GetDataTable_jalviro(strQuery).Rows)
                {
                    table.Add(new get_ws_sorgu_model1() { veri1 = Row[0].ToString() });
                    chkState = 1;
                }
                if (chkState == 1)
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('RF KART KAYDEDİLDİ', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                else
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
            }
            catch (Exception ex)
            {
                // An exception from this logging call itself is not caught and reaches the SOAP
                // caller.
                db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
            }
            string strResult = string.Empty;
            // A successful insert serializes to an array with one object whose veri1 is OK; a
            // failed one gives an empty array.
            return JsonConvert.SerializeObject(table);
        }
    }
}
