/*
 * Web service for devices identified by a MAC address or a numeric device id. The devices fetch
 * settings strings and a binary image, post sales to otomat_satis, and register, look up and
 * charge RF cards. Most web methods pass each string argument through Tirnak, which doubles
 * quotes, or Sayi, which throws on anything that is not a number. They then fill {name} tokens in
 * a T-SQL batch template with String.Replace, add the caller's address and the server's date and
 * time, and run the batch through the db field. Most batches branch with IF EXISTS on a device,
 * telemetry or card row, write a log row, and select one status or data value, which the method
 * returns from the first cell of the result. Exceptions raised while checking input or running a
 * batch are caught and answered with HATA, the DENIED file's bytes, or an empty JSON list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using System.IO;
using System.Globalization;

namespace ws_otomat_uygulama
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class vend_sales_demo : System.Web.Services.WebService
    {
        /// <summary>
        /// One helper instance per service object, and ASMX creates the service class for each
        /// request, so nothing kept here outlives a call. The methods read the first cell of the
        /// DataTable that GetDataTable_demo returns. A batch must therefore yield at least one row,
        /// or Rows[0] throws and the method falls into its catch.
        /// </summary>
        private Fonksiyon db = new Fonksiyon();

        /// <summary>
        /// Makes a value fit inside a '...' SQL literal by doubling every single quote, so O'Neil
        /// becomes O''Neil and the quote cannot end the literal early.
        /// </summary>
        private static string Tirnak(string s)
        {
            // Null stays null. String.Replace with a null replacement deletes the token, so a
            // missing argument ends up as an empty literal such as mac_adres=''.
            return s == null ? null : s.Replace("'", "''");
        }

        /// <summary>
        /// Checks that a value used unquoted in a batch is a plain number, parsed with the
        /// invariant culture.
        /// </summary>
        private static string Sayi(string s)
        {
            decimal d;
            // Allowed: a leading sign, one decimal point and surrounding spaces. So "-12.5" and "
            // 250 " pass, while "12,5", "1e3", "1,000", an empty string or null throw
            // FormatException, which each caller turns into its error answer.
            if (!decimal.TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
                throw new FormatException();
            // Returns the caller's text unchanged, not the parsed decimal, so the SQL receives
            // exactly what was sent, including any spaces or a trailing point.
            return s;
        }

        /// <summary>
        /// Fixed reply that reads neither the request nor the database.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }
       
        /// <summary>
        /// Answers with raw bytes, not a status word. It sends the image file when the batch says
        /// UPDATE, the contents of a file named OK when it says OK, and the DENIED file for
        /// anything else or for any exception. The relative names OK and DENIED resolve against the
        /// process's current directory.
        /// </summary>
        [WebMethod]
        public byte[] DownloadFile(string mac, string pass, string vsk)
        {
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                // vsk is placed unquoted in a numeric comparison, so it gets the numeric check
                // instead of quote doubling; a non-numeric vsk therefore ends in the DENIED bytes.
                vsk = Sayi(vsk);

                // A device is accepted when a telemetri_ayar row has this mac and either the
                // matching tel_pass or gonder_update=1. The status select comes before the log
                // insert, so it is the first result of the batch. Its CASE gives UPDATE only when
                // the stored firmware_vsk is greater than vsk: 7 against 5 gives UPDATE, 7 against
                // 7 gives OK, and a NULL firmware_vsk also falls to OK. With no accepted row, the
                // batch logs UPDATE ERROR mac_vsk with tel_id 0 and selects HATA.
                string sql = "IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))" +
                    "\r\nBEGIN" +
                    "\r\n\r\n\r\nselect " +
                    "\r\n" +
                    "\r\n(case when (select top 1 firmware_vsk from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))>{vsk}" +
                    "\r\nthen " +
                    "\r\n'UPDATE'" +
                    "\r\nelse " +
                    "\r\n'OK'" +
                    "\r\nend)" +
                    "\r\n" +
                    "\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}'," +
                    "\r\n(case when (select top 1 firmware_vsk from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))>{vsk}" +
                    "\r\nthen " +
                    "\r\n'UPDATE'" +
                    "\r\nelse " +
                    "\r\n'OK'" +
                    "\r\nend)" +
                    "\r\n)" +
                    "\r\n\r\nEND" +
                    "\r\nELSE" +
                    "\r\nBEGIN" +
                    "\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}','UPDATE ERROR {mac}_{vsk}')" +
                    "\r\nselect 'HATA'" +
                    "\r\nEND";

                // String.Replace swaps every occurrence, so one call fills a token everywhere it
                // appears in the template. In these formats the dots are literal, while ':' takes
                // the current culture's time separator.
                sql = sql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                sql = sql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // The address the request reports for the caller, written into the ip_adres column
                // of the log row.
                sql = sql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                sql = sql.Replace("{mac}", mac);
                sql = sql.Replace("{pass}", pass);
                sql = sql.Replace("{vsk}", vsk);

                // Only the first cell is read, and it is one of UPDATE, OK or HATA. Anything other
                // than the first two, HATA included, takes the DENIED branch.
                string durum = db.GetDataTable_demo(sql).Rows[0][0].ToString();

                if (durum == "UPDATE")
                {

                    FileStream fs = null;

                    // Reads the whole file into one array sized from its length. Convert.ToInt32
                    // throws for a file longer than int.MaxValue bytes, which lands in the catch
                    // and returns the DENIED bytes instead.
                    fs = System.IO.File.Open("C:\\VELDEDEX\\AO_CASHLESS.ino.nodemcu.bin", System.IO.FileMode.Open, System.IO.FileAccess.Read);

                    byte[] btFile = new byte[fs.Length];
                    fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
                    fs.Close();

                    return btFile;

                }
                else if (durum == "OK")
                {
                    FileStream fs = null;

                    // Same read pattern as the UPDATE branch, but for a file named OK in the
                    // current directory, so the device receives that file's bytes and not the word
                    // OK.
                    fs = System.IO.File.Open("OK", System.IO.FileMode.Open, System.IO.FileAccess.Read);

                    byte[] btFile = new byte[fs.Length];
                    fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
                    fs.Close();

                    return btFile;
                }
                else
                {

                    FileStream fs = null;

                    // Reached for HATA and for any first cell other than UPDATE or OK.
                    fs = System.IO.File.Open("DENIED", System.IO.FileMode.Open, System.IO.FileAccess.Read);

                    byte[] btFile = new byte[fs.Length];
                    fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
                    fs.Close();

                    return btFile;

                }
            }
            catch (Exception Ex)
            {
                // Any failure in the try block ends here: a Sayi FormatException, a database
                // error, an empty result or a missing image file. If DENIED itself cannot be
                // opened, that exception leaves the method and reaches the caller as a SOAP error
                // response.
                FileStream fs = null;
                fs = System.IO.File.Open("DENIED", System.IO.FileMode.Open, System.IO.FileAccess.Read);

                byte[] btFile = new byte[fs.Length];
                fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
                fs.Close();

                return btFile;


            }


        }

      


        /// <summary>
        /// Inserts one sale row with satis_tipi and kart_id set to 0 and answers OK once the
        /// command runs; there is no device existence check. For the product column: a device whose
        /// c_tip_id is 0 gets the u_id stocked in slot sira in cihaz_depo. Any other device,
        /// including one missing from cihazlar, whose type ISNULL turns into 9, gets the ic_id of
        /// slot sira in its ic_grup_id group. Either lookup gives 0 when nothing matches.
        /// </summary>
        [WebMethod]
        public string record(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> liste_ws_getSorgu = new List<get_ws_login_model>();
            liste_ws_getSorgu.Clear();
            try
            {
                // dev_id and sira appear unquoted in subqueries as well as quoted in the values,
                // so both need the numeric check. tarih and saat only ever sit inside quotes.
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);
                // tl is converted to decimal(18,2) and divided by 100, so 250 is stored as 2.50.
                // The purchase cost follows the same device-type branch as the product column.
                // Type 0 uses the slot product's u_alis_fiyat. Other types sum the recipe of the
                // slot's ic_id: gr_tip 2 lines cost (u_alis_fiyat/gr_birim)*ihtiyac and other
                // lines cost u_alis_fiyat*ihtiyac, so u_alis_fiyat 10, gr_birim 1000 and ihtiyac
                // 20 cost 0.2 or 200. Missing rows give 0.
                string sql =
                    "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' " +
                    "\r\n" +
                    "\r\nvalues('" + dev_id + "'," + sales_id + ",0,0,(case when ISNULL((select c_tip_id from cihazlar where cihaz_id=" + dev_id + "),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira='" + sira + "'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id=" + dev_id + ") and sira=" + sira + "),0) end),'" + tarih + "','" + saat + "','" + sira + "',(convert(decimal(18,2)," + tl + ")/100),(case when ISNULL((select c_tip_id from cihazlar where cihaz_id =" + dev_id + "),9)= 0 then ISNULL((select u_alis_fiyat from urunler where urunler.u_id= (select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira = '" + sira + "')),0)else (ISNULL((select SUM(CASE WHEN gr_tip = 2 THEN((u_alis_fiyat / gr_birim) * ihtiyac) ELSE(u_alis_fiyat * ihtiyac) END) from icecek, icecek_recete, urunler where urunler.u_id = icecek_recete.u_id and icecek.ic_id = icecek_recete.ic_id and icecek.ic_id = ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id = (select ic_grup_id from cihazlar where cihaz_id =" + dev_id + ") and sira = " + sira + "),0)),0)) end),'" + HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";



                // The OUTPUT row is not read here, so the OK below only means the command did not
                // throw.
                db.cmd_veldedex(sql);
                return ("OK");
            }
            catch (Exception Ex)
            {
                // Bad numeric input and database errors both come back as the same HATA word.
                return "HATA";
            }
        }

        /// <summary>
        /// Stores a VALUES list built by the device, possibly holding several sale tuples, after
        /// Fonksiyon.satis_verisi has rewritten the raw payload. Two batches run in order: sql1
        /// logs the payload with no condition, then sql inserts the sales if dev_id is a known
        /// cihaz_id. The answer is OK from the sale insert's OUTPUT, BHATA for an unknown device,
        /// or HATA for any exception. An exception from the log batch stops the method before the
        /// sale batch runs.
        /// </summary>
        [WebMethod]
        public string addSaleP(string dev_id, string pass, string veri)
        {
            List<get_ws_login_model> liste_ws_getSorgu = new List<get_ws_login_model>();
            liste_ws_getSorgu.Clear();
            try
            {
                // satis_verisi runs before the device id check, and its result serves both as the
                // sale values ({veri}) and as the logged text ({veri1}).
                veri = Fonksiyon.satis_verisi(veri);
                dev_id = Sayi(dev_id);
                // Its OUTPUT clause makes the batch return a row, so reading Rows[0] below does
                // not throw after a successful insert.
                string sql1 = "insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')";

                // In the known-device branch the log insert has no OUTPUT, so the first result is
                // the sale insert's OUTPUT 'OK', one row per inserted tuple. In the other branch
                // the payload is logged with a HATA: prefix and BHATA is selected. A tuple ending
                // in {c1}250{c2} expands to (convert(decimal(18, 2), 250) /
                // 100),0,'ip','date','time','YOK'. That fills sat_u_fiyat with 2.50,
                // sat_u_alis_fiyat with 0 and the last four columns, so the part before {c1}
                // supplies the first eight columns.
                string sql =
                    "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})" +
                    "\r\nBEGIN" +
                    "\r\ninsert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')" +
                    "\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' VALUES {veri}" +
                    "\r\n" +
                    "\r\nEND" +
                    "\r\nELSE" +
                    "\r\nBEGIN" +
                    "\r\ninsert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')" +
                    "\r\nselect 'BHATA'" +
                    "\r\nEND";

                // The order matters. /ust markers in veri become quotes for the {veri} copy. The
                // first {c1}/{c2} pass then adds more /ust markers plus the {ip_adres},
                // {kay_tarih}, {kay_saat} and {mac_adres} tokens. So the /ust conversion must
                // follow that pass, and the address, date, time and mac replacements must come
                // after both passes.
                sql = sql.Replace("{cihaz_id}", dev_id);
                sql = sql.Replace("{pass}", pass);
                sql = sql.Replace("{dev_id}", dev_id);
                sql = sql.Replace("{veri}", veri.Replace("/ust", "'"));
                sql = sql.Replace("{c1}", "(convert(decimal(18, 2), ");
                sql = sql.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                sql = sql.Replace("/ust", "'");
                // No /ust conversion runs after this point. The {veri1} copy written inside the
                // log literal therefore keeps veri's /ust markers, and those from the second {c2}
                // pass, as plain text instead of quotes.
                sql = sql.Replace("{veri1}", veri);
                sql = sql.Replace("{c1}", "(convert(decimal(18, 2), ");
                sql = sql.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                sql = sql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                sql = sql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                sql = sql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                sql = sql.Replace("{mac_adres}", "YOK");

                // sql1 gets the same replacement sequence. Only {veri1} and the address, date and
                // time tokens occur in its template, so its log row holds the payload with
                // {c1}/{c2} expanded and /ust kept as text.
                sql1 = sql1.Replace("{cihaz_id}", dev_id);
                sql1 = sql1.Replace("{pass}", pass);
                sql1 = sql1.Replace("{dev_id}", dev_id);
                sql1 = sql1.Replace("{veri}", veri.Replace("/ust", "'"));
                sql1 = sql1.Replace("{c1}", "(convert(decimal(18, 2), ");
                sql1 = sql1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                sql1 = sql1.Replace("/ust", "'");
                sql1 = sql1.Replace("{veri1}", veri);
                sql1 = sql1.Replace("{c1}", "(convert(decimal(18, 2), ");
                sql1 = sql1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                sql1 = sql1.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                sql1 = sql1.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                sql1 = sql1.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                sql1 = sql1.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                sql1 = sql1.Replace("{mac_adres}", "YOK");


                // Runs the log batch first. If it throws, control goes to the catch and the sale
                // batch never runs.
                string o = db.GetDataTable_demo(sql1).Rows[0][0].ToString();


                // Returns the first cell of the sale batch: OK from the OUTPUT clause, or BHATA
                // for an unknown device.
                return (db.GetDataTable_demo(sql).Rows[0][0].ToString());
            }
            catch (Exception Ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same two-batch flow as addSaleP. The difference is that the caller's mac_adres, with
        /// quotes doubled, is written to both log rows and, through the {c2} expansion, to the
        /// mac_adres column of every sale tuple instead of YOK.
        /// </summary>
        [WebMethod]
        public string addSaleP_m(string mac_adres, string dev_id, string pass, string veri)
        {
            List<get_ws_login_model> liste_ws_getSorgu = new List<get_ws_login_model>();
            liste_ws_getSorgu.Clear();
            try
            {
                // The payload is rewritten before mac_adres and dev_id are checked, so a
                // non-numeric dev_id still ends in HATA after satis_verisi has run.
                veri = Fonksiyon.satis_verisi(veri);
                mac_adres = Tirnak(mac_adres);
                dev_id = Sayi(dev_id);
                string sql1 = "insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')";

                string sql =
                "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})" +
                "\r\nBEGIN" +
                "\r\ninsert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')" +
                "\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' VALUES {veri}" +
                "\r\n" +
                "\r\nEND" +
                "\r\nELSE" +
                "\r\nBEGIN" +
                "\r\ninsert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')" +
                "\r\nselect 'BHATA'" +
                "\r\nEND";

                sql = sql.Replace("{cihaz_id}", dev_id);
                sql = sql.Replace("{pass}", pass);
                sql = sql.Replace("{dev_id}", dev_id);
                sql = sql.Replace("{veri}", veri.Replace("/ust", "'"));
                sql = sql.Replace("{c1}", "(convert(decimal(18, 2), ");
                sql = sql.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                sql = sql.Replace("/ust", "'");
                sql = sql.Replace("{veri1}", veri);
                sql = sql.Replace("{c1}", "(convert(decimal(18, 2), ");
                sql = sql.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                sql = sql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                sql = sql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                sql = sql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // mac_adres is filled last because both {c2} expansions above add more {mac_adres}
                // tokens that must also receive it.
                sql = sql.Replace("{mac_adres}", mac_adres);

                sql1 = sql1.Replace("{cihaz_id}", dev_id);
                sql1 = sql1.Replace("{pass}", pass);
                sql1 = sql1.Replace("{dev_id}", dev_id);
                sql1 = sql1.Replace("{veri}", veri.Replace("/ust", "'"));
                sql1 = sql1.Replace("{c1}", "(convert(decimal(18, 2), ");
                sql1 = sql1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                sql1 = sql1.Replace("/ust", "'");
                sql1 = sql1.Replace("{veri1}", veri);
                sql1 = sql1.Replace("{c1}", "(convert(decimal(18, 2), ");
                sql1 = sql1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                sql1 = sql1.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                sql1 = sql1.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                sql1 = sql1.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                sql1 = sql1.Replace("{mac_adres}", mac_adres);


                string o = db.GetDataTable_demo(sql1).Rows[0][0].ToString();


                // First cell of the sale batch: OK for inserted tuples or BHATA for an unknown
                // dev_id. A failure in either batch answers HATA.
                return (db.GetDataTable_demo(sql).Rows[0][0].ToString());
            }
            catch (Exception Ex)
            {
                return "HATA";
            }
        }




        /// <summary>
        /// Records one sale sent as separate fields, with its card id and sale type, but only when
        /// dev_id is a known cihaz_id. The product and purchase-cost columns come from the same
        /// device-type lookup as record. The answer is OK from the insert's OUTPUT, BHATA for an
        /// unknown device, or HATA on any exception; mac_adres is stored as YOK.
        /// </summary>
        [WebMethod]
        public string addSale(string cardId, string saleType, string dev_id,string pass, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> liste_ws_getSorgu = new List<get_ws_login_model>();
            liste_ws_getSorgu.Clear();
            try
            {
                // Every value that appears unquoted in the batch goes through Sayi, so a
                // non-numeric cardId, saleType, sira or tl makes the whole call answer HATA.
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);
                // For an unknown device, the ELSE branch stores a text copy of the insert in
                // otomat_satis_log with /ust standing for each quote. Nothing in this method
                // converts /ust, so the markers stay in the log and the copy remains one string
                // literal. That copy uses only the slot product's u_alis_fiyat for the cost and
                // lists no mac_adres column.
                string sql =
                    "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})" +
                    "\r\nBEGIN" +
                    "\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},"+
                    "\r\n"


                    + "\r\n(case when "

                        + "\r\nISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 "

                        + "\r\nthen ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)"

                        + "\r\nelse (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))"

                    + "\r\nend)," +

                    "\r\n'{ip_adres}','{kay_tarih}','{kay_saat}','YOK')" +

                    "\r\nEND" +
                    "\r\nELSE" +
                    "\r\nBEGIN" +

                    "\r\ninsert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')"

                    + "\r\nselect 'BHATA'" +
                    "\r\nEND";

                // {cihaz_id} and {dev_id} both receive the device id: the first feeds the IF
                // EXISTS test, the second the values and every subquery.
                sql = sql.Replace("{cihaz_id}", dev_id);
                sql = sql.Replace("{pass}", pass);
                sql = sql.Replace("{dev_id}", dev_id);
                sql = sql.Replace("{sales_id}", sales_id);
                sql = sql.Replace("{saleType}", saleType);
                sql = sql.Replace("{cardId}", cardId);
                sql = sql.Replace("{sira}", sira);
                sql = sql.Replace("{tarih}", tarih);
                sql = sql.Replace("{saat}", saat);
                // tl is wrapped here, not in the template, so each {tl} in both branches becomes
                // (convert(decimal(18, 2), 250) / 100), that is 2.50 for 250.
                sql = sql.Replace("{tl}", "(convert(decimal(18, 2), "+tl+") / 100)");
                sql = sql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                sql = sql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                sql = sql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));

                // First cell: OK from the OUTPUT clause, or BHATA when the device is unknown.
                return (db.GetDataTable_demo(sql).Rows[0][0].ToString());
            }
            catch (Exception Ex)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Same as addSale, except that the caller's mac_adres, with quotes doubled, is stored in
        /// the sale row and in the unknown-device log row instead of YOK.
        /// </summary>
        [WebMethod]
        public string addSale_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> liste_ws_getSorgu = new List<get_ws_login_model>();
            liste_ws_getSorgu.Clear();
            try
            {
                // mac_adres only sits inside quotes, so quote doubling is enough for it, while the
                // id, type, slot and amount fields get the numeric check.
                mac_adres = Tirnak(mac_adres);
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);
                string sql =
                    "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})" +
                    "\r\nBEGIN" +
                    "\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl}," +
                    "\r\n"


                    + "\r\n(case when "

                        + "\r\nISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 "

                        + "\r\nthen ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)"

                        + "\r\nelse (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))"

                    + "\r\nend)," +

                    "\r\n'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')" +

                    "\r\nEND" +
                    "\r\nELSE" +
                    "\r\nBEGIN" +

                    "\r\ninsert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')"

                    + "\r\nselect 'BHATA'" +
                    "\r\nEND";

                sql = sql.Replace("{cihaz_id}", dev_id);
                sql = sql.Replace("{pass}", pass);
                sql = sql.Replace("{dev_id}", dev_id);
                sql = sql.Replace("{sales_id}", sales_id);
                sql = sql.Replace("{saleType}", saleType);
                sql = sql.Replace("{cardId}", cardId);
                sql = sql.Replace("{sira}", sira);
                sql = sql.Replace("{tarih}", tarih);
                sql = sql.Replace("{saat}", saat);
                sql = sql.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                sql = sql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                sql = sql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                sql = sql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                sql = sql.Replace("{mac_adres}", mac_adres);

                // First cell: OK from the OUTPUT clause, or BHATA for an unknown device.
                // Exceptions answer HATA.
                return (db.GetDataTable_demo(sql).Rows[0][0].ToString());
            }
            catch (Exception Ex)
            {
                return "HATA";
            }
        }




        /// <summary>
        /// Inserts a bare sale row and answers with JSON instead of a status word. The row has no
        /// device check and no product, type or cost columns. Unlike the other sale methods, dev_id
        /// and sira are only quote-doubled, so they need not be numeric, and tl is stored in
        /// sat_u_fiyat as sent, without the division by 100.
        /// </summary>
        [WebMethod]
        public string record_json(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_sorgu_model1> liste_ws_getSorgu = new List<get_ws_sorgu_model1>();
            liste_ws_getSorgu.Clear();
            try
            {
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                string sql =
                    "insert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' values('" + dev_id + "'," + sales_id + ",'" + tarih + "','" + saat + "','" + sira + "'," + tl + ",'" + HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";
                int durum = 0;
                // The OUTPUT clause yields one row per inserted row, so a successful insert adds
                // one item whose veri1 is OK and sets durum to 1.
                foreach (DataRow row in db.GetDataTable_demo(sql).Rows)
                {
                    liste_ws_getSorgu.Add(new get_ws_sorgu_model1
                    {
                        veri1 = row[0].ToString()
                    });
                    durum = 1;
                }

                // durum stays 0 only if the batch returned no rows. Either way a TAMAM or HATA
                // marker row is logged with mac YOK.
                if (durum == 1)
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('TAMAM', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                else
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
            }
            catch (Exception Ex)
            {
                // On any exception, including a Sayi failure, only the HATA log row is written and
                // the list stays empty. If this log command throws as well, the exception leaves
                // the method.
                db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");

            }

            string sonuc = String.Empty;

            // Reached on both paths; an empty list serialises to [], so [] is the error answer.
            return Newtonsoft.Json.JsonConvert.SerializeObject(liste_ws_getSorgu);


        }




        /// <summary>
        /// Returns a device's settings as one delimited string and logs the same string together
        /// with the sent vsk. A row is accepted when mac_adres equals mac and either tel_pass
        /// equals pass or gonder_update is 1. Otherwise a fixed default string is logged with
        /// tel_id 0 and returned: -1 in the tel_durum position, 1990-01-01 00:00:00 in the date and
        /// time fields, 0 as device id, firmware and password, and vend_sales_demo.asmx as service
        /// name.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> liste_ws_getSorgu = new List<get_ws_login_model>();
            liste_ws_getSorgu.Clear();
            try
            {
                // mac and pass only sit inside quotes; vsk is used unquoted in the firmware CASE,
                // so it is the one value that gets the numeric check.
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);


                // The tokens {01} to {17} are never replaced in C#, so they reach the device as
                // literal separators between eighteen fields, from tel_durum{01}bid{02} through
                // serviceName{17}tel_pass. Fields 9 to 14 hold the server's current year, month,
                // day, hour, minute and second, cut from GETDATE() formatted as dd.mm.yyyy (style
                // 104) and hh:mi:ss (style 8). The log insert stores the same concatenation that
                // is then selected.
                string veri11 =
                    "IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))" +
                    "\r\nBEGIN" +
                    "\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}'," +
                    "\r\n(SELECT " +
                    "\r\nconvert(nvarchar(20),tel_durum)+'{01}'+" +
                    "\r\nconvert(nvarchar(20),bid)+'{02}'+" +
                    "\r\nconvert(nvarchar(20),da)+'{03}'+" +
                    "\r\nconvert(nvarchar(20),mpmi)+'{04}'+" +
                    "\r\nservice_ip1+'{05}'+" +
                    "\r\nservice_ip2+'{06}'+" +
                    "\r\nconvert(nvarchar(20),card_durum)+'{07}'+" +
                    "\r\nconvert(nvarchar(20),ap_durum)+'{08}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+" +
                    "\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+" +
                    "\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+" +
                    "\r\nconvert(nvarchar(max),serviceName)+'{17}'+" +
                    "\r\nconvert(nvarchar(20),tel_pass)" +
                    "\r\n" +
                    "\r\nfrom telemetri_ayar where mac_adres='{mac}'),'{vsk}')" +
                    "\r\n" +
                    "\r\nSELECT " +
                    "\r\nconvert(nvarchar(20),tel_durum)+'{01}'+" +
                    "\r\nconvert(nvarchar(20),bid)+'{02}'+" +
                    "\r\nconvert(nvarchar(20),da)+'{03}'+" +
                    "\r\nconvert(nvarchar(20),mpmi)+'{04}'+" +
                    "\r\nservice_ip1+'{05}'+" +
                    "\r\nservice_ip2+'{06}'+" +
                    "\r\nconvert(nvarchar(20),card_durum)+'{07}'+" +
                    "\r\nconvert(nvarchar(20),ap_durum)+'{08}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+" +
                    "\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+" +
                    "\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+" +
                    "\r\nconvert(nvarchar(max),serviceName)+'{17}'+" +
                    "\r\nconvert(nvarchar(20),tel_pass)" +
                    "\r\n" +
                    "\r\nfrom telemetri_ayar where mac_adres='{mac}'" +
                    "\r\n" +
                    "\r\nEND" +
                    "\r\nELSE" +
                    "\r\nBEGIN" +
                    "\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}'," +
                    "\r\n(" +
                    "\r\nselect" +
                    "\r\n'-1{01}'+" +
                    "\r\n'1{02}'+" +
                    "\r\n'0{03}'+" +
                    "\r\n'0{04}'+" +
                    "\r\n'203.0.113.10{05}'+" +
                    "\r\n'203.0.113.10{06}'+" +
                    "\r\n'0{07}'+" +
                    "\r\n'0{08}'+" +
                    "\r\n'1990{09}'+" +
                    "\r\n'01{10}'+" +
                    "\r\n'01{11}'+" +
                    "\r\n'00{12}'+" +
                    "\r\n'00{13}'+" +
                    "\r\n'00{14}'+" +
                    "\r\n'0{15}'+" +
                    "\r\n'0{16}'+" +
                    "\r\n'vend_sales_demo.asmx{17}'+" +
                    "\r\n'0'" +
                    "\r\n),'{vsk}')" +
                    "\r\n" +
                    "\r\nselect" +
                    "\r\n'-1{01}'+" +
                    "\r\n'1{02}'+" +
                    "\r\n'0{03}'+" +
                    "\r\n'0{04}'+" +
                    "\r\n'203.0.113.10{05}'+" +
                    "\r\n'203.0.113.10{06}'+" +
                    "\r\n'0{07}'+" +
                    "\r\n'0{08}'+" +
                    "\r\n'1990{09}'+" +
                    "\r\n'01{10}'+" +
                    "\r\n'01{11}'+" +
                    "\r\n'00{12}'+" +
                    "\r\n'00{13}'+" +
                    "\r\n'00{14}'+" +
                    "\r\n'0{15}'+" +
                    "\r\n'0{16}'+" +
                    "\r\n'vend_sales_demo.asmx{17}'+" +
                    "\r\n'0'" +
                    "\r\n" +
                    "\r\n" +
                    "\r\nEND";

                veri11 = veri11.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                veri11 = veri11.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                veri11 = veri11.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                veri11 = veri11.Replace("{mac}", mac);
                veri11 = veri11.Replace("{pass}", pass);
                // vsk appears unquoted in the firmware CASE and quoted in the log's vsk column.
                // With a stored firmware_vsk of 12, vsk 10 makes field 16 read 12, and vsk 12
                // makes it 0.
                veri11 = veri11.Replace("{vsk}", vsk);

                // Returns the first cell of the final SELECT. If two telemetri_ayar rows share
                // this mac, the scalar subquery in the log insert raises an error and the answer
                // is HATA. Because the fields are joined with +, a NULL in any column makes the
                // whole value NULL under SQL Server's default concatenation setting, and
                // DBNull.ToString() turns that into an empty reply.
                return (db.GetDataTable_demo(veri11).Rows[0][0].ToString());
            }
            catch (Exception Ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Gives the same settings reply as chk_settings_yeni. The extra tel_mac argument, with
        /// quotes doubled, is stored only in the tel_mac_adres column of the log row.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni_m(string tel_mac, string mac, string pass, string vsk)
        {
            List<get_ws_login_model> liste_ws_getSorgu = new List<get_ws_login_model>();
            liste_ws_getSorgu.Clear();
            try
            {
                tel_mac = Tirnak(tel_mac);
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);


                // Identical to the chk_settings_yeni template except that both log inserts also
                // fill tel_mac_adres.
                string veri11 =
                    "IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))" +
                    "\r\nBEGIN" +
                    "\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk,tel_mac_adres) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}'," +
                    "\r\n(SELECT " +
                    "\r\nconvert(nvarchar(20),tel_durum)+'{01}'+" +
                    "\r\nconvert(nvarchar(20),bid)+'{02}'+" +
                    "\r\nconvert(nvarchar(20),da)+'{03}'+" +
                    "\r\nconvert(nvarchar(20),mpmi)+'{04}'+" +
                    "\r\nservice_ip1+'{05}'+" +
                    "\r\nservice_ip2+'{06}'+" +
                    "\r\nconvert(nvarchar(20),card_durum)+'{07}'+" +
                    "\r\nconvert(nvarchar(20),ap_durum)+'{08}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+" +
                    "\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+" +
                    "\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+" +
                    "\r\nconvert(nvarchar(max),serviceName)+'{17}'+" +
                    "\r\nconvert(nvarchar(20),tel_pass)" +
                    "\r\n" +
                    "\r\nfrom telemetri_ayar where mac_adres='{mac}'),'{vsk}','{tel_mac_adres}')" +
                    "\r\n" +
                    "\r\nSELECT " +
                    "\r\nconvert(nvarchar(20),tel_durum)+'{01}'+" +
                    "\r\nconvert(nvarchar(20),bid)+'{02}'+" +
                    "\r\nconvert(nvarchar(20),da)+'{03}'+" +
                    "\r\nconvert(nvarchar(20),mpmi)+'{04}'+" +
                    "\r\nservice_ip1+'{05}'+" +
                    "\r\nservice_ip2+'{06}'+" +
                    "\r\nconvert(nvarchar(20),card_durum)+'{07}'+" +
                    "\r\nconvert(nvarchar(20),ap_durum)+'{08}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+" +
                    "\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+" +
                    "\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+" +
                    "\r\nconvert(nvarchar(max),serviceName)+'{17}'+" +
                    "\r\nconvert(nvarchar(20),tel_pass)" +
                    "\r\n" +
                    "\r\nfrom telemetri_ayar where mac_adres='{mac}'" +
                    "\r\n" +
                    "\r\nEND" +
                    "\r\nELSE" +
                    "\r\nBEGIN" +
                    "\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk,tel_mac_adres) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}'," +
                    "\r\n(" +
                    "\r\nselect" +
                    "\r\n'-1{01}'+" +
                    "\r\n'1{02}'+" +
                    "\r\n'0{03}'+" +
                    "\r\n'0{04}'+" +
                    "\r\n'203.0.113.10{05}'+" +
                    "\r\n'203.0.113.10{06}'+" +
                    "\r\n'0{07}'+" +
                    "\r\n'0{08}'+" +
                    "\r\n'1990{09}'+" +
                    "\r\n'01{10}'+" +
                    "\r\n'01{11}'+" +
                    "\r\n'00{12}'+" +
                    "\r\n'00{13}'+" +
                    "\r\n'00{14}'+" +
                    "\r\n'0{15}'+" +
                    "\r\n'0{16}'+" +
                    "\r\n'vend_sales_demo.asmx{17}'+" +
                    "\r\n'0'" +
                    "\r\n),'{vsk}','{tel_mac_adres}')" +
                    "\r\n" +
                    "\r\nselect" +
                    "\r\n'-1{01}'+" +
                    "\r\n'1{02}'+" +
                    "\r\n'0{03}'+" +
                    "\r\n'0{04}'+" +
                    "\r\n'203.0.113.10{05}'+" +
                    "\r\n'203.0.113.10{06}'+" +
                    "\r\n'0{07}'+" +
                    "\r\n'0{08}'+" +
                    "\r\n'1990{09}'+" +
                    "\r\n'01{10}'+" +
                    "\r\n'01{11}'+" +
                    "\r\n'00{12}'+" +
                    "\r\n'00{13}'+" +
                    "\r\n'00{14}'+" +
                    "\r\n'0{15}'+" +
                    "\r\n'0{16}'+" +
                    "\r\n'vend_sales_demo.asmx{17}'+" +
                    "\r\n'0'" +
                    "\r\n" +
                    "\r\n" +
                    "\r\nEND";

                veri11 = veri11.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                veri11 = veri11.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                veri11 = veri11.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                // {tel_mac_adres} is filled before {mac}. Neither token is part of the other, so
                // this order does not change the result.
                veri11 = veri11.Replace("{tel_mac_adres}", tel_mac);
                veri11 = veri11.Replace("{mac}", mac);
                veri11 = veri11.Replace("{pass}", pass);
                veri11 = veri11.Replace("{vsk}", vsk);

                // Same reply as chk_settings_yeni: the first cell of the final SELECT, empty when
                // any concatenated column is NULL, and HATA on any error.
                return (db.GetDataTable_demo(veri11).Rows[0][0].ToString());
            }
            catch (Exception Ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same matching, logging and default behaviour as chk_settings_yeni, but without the
        /// serviceName field. The reply has separators {01} to {16}, tel_pass follows {16}
        /// directly, and the default string has no service name part.
        /// </summary>
        [WebMethod]
        public string chk_settings(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> liste_ws_getSorgu = new List<get_ws_login_model>();
            liste_ws_getSorgu.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);


                // Both the logged and the selected concatenation end at tel_pass after {16}; a
                // device reading this reply gets seventeen fields.
                string veri11 =
                    "IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))" +
                    "\r\nBEGIN" +
                    "\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}'," +
                    "\r\n(SELECT " +
                    "\r\nconvert(nvarchar(20),tel_durum)+'{01}'+" +
                    "\r\nconvert(nvarchar(20),bid)+'{02}'+" +
                    "\r\nconvert(nvarchar(20),da)+'{03}'+" +
                    "\r\nconvert(nvarchar(20),mpmi)+'{04}'+" +
                    "\r\nservice_ip1+'{05}'+" +
                    "\r\nservice_ip2+'{06}'+" +
                    "\r\nconvert(nvarchar(20),card_durum)+'{07}'+" +
                    "\r\nconvert(nvarchar(20),ap_durum)+'{08}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+" +
                    "\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+" +
                    "\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+" +
                    "\r\nconvert(nvarchar(20),tel_pass)" +
                    "\r\n" +
                    "\r\nfrom telemetri_ayar where mac_adres='{mac}'),'{vsk}')" +
                    "\r\n" +
                    "\r\nSELECT " +
                    "\r\nconvert(nvarchar(20),tel_durum)+'{01}'+" +
                    "\r\nconvert(nvarchar(20),bid)+'{02}'+" +
                    "\r\nconvert(nvarchar(20),da)+'{03}'+" +
                    "\r\nconvert(nvarchar(20),mpmi)+'{04}'+" +
                    "\r\nservice_ip1+'{05}'+" +
                    "\r\nservice_ip2+'{06}'+" +
                    "\r\nconvert(nvarchar(20),card_durum)+'{07}'+" +
                    "\r\nconvert(nvarchar(20),ap_durum)+'{08}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+" +
                    "\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+" +
                    "\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+" +
                    "\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+" +
                    "\r\nconvert(nvarchar(20),tel_pass)" +
                    "\r\n" +
                    "\r\nfrom telemetri_ayar where mac_adres='{mac}'" +
                    "\r\n" +
                    "\r\nEND" +
                    "\r\nELSE" +
                    "\r\nBEGIN" +
                    "\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}'," +
                    "\r\n(" +
                    "\r\nselect" +
                    "\r\n'-1{01}'+" +
                    "\r\n'1{02}'+" +
                    "\r\n'0{03}'+" +
                    "\r\n'0{04}'+" +
                    "\r\n'203.0.113.10{05}'+" +
                    "\r\n'203.0.113.10{06}'+" +
                    "\r\n'0{07}'+" +
                    "\r\n'0{08}'+" +
                    "\r\n'1990{09}'+" +
                    "\r\n'01{10}'+" +
                    "\r\n'01{11}'+" +
                    "\r\n'00{12}'+" +
                    "\r\n'00{13}'+" +
                    "\r\n'00{14}'+" +
                    "\r\n'0{15}'+" +
                    "\r\n'0{16}'+" +
                    "\r\n'0'" +
                    "\r\n),'{vsk}')" +
                    "\r\n" +
                    "\r\nselect" +
                    "\r\n'-1{01}'+" +
                    "\r\n'1{02}'+" +
                    "\r\n'0{03}'+" +
                    "\r\n'0{04}'+" +
                    "\r\n'203.0.113.10{05}'+" +
                    "\r\n'203.0.113.10{06}'+" +
                    "\r\n'0{07}'+" +
                    "\r\n'0{08}'+" +
                    "\r\n'1990{09}'+" +
                    "\r\n'01{10}'+" +
                    "\r\n'01{11}'+" +
                    "\r\n'00{12}'+" +
                    "\r\n'00{13}'+" +
                    "\r\n'00{14}'+" +
                    "\r\n'0{15}'+" +
                    "\r\n'0{16}'+" +
                    "\r\n'0'" +
                    "\r\n" +
                    "\r\n" +
                    "\r\nEND";

                veri11 = veri11.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                veri11 = veri11.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                veri11 = veri11.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                veri11 = veri11.Replace("{mac}", mac);
                veri11 = veri11.Replace("{pass}", pass);
                veri11 = veri11.Replace("{vsk}", vsk);

                // First cell of the final SELECT; a NULL in any concatenated column makes it
                // empty, and errors answer HATA.
                return (db.GetDataTable_demo(veri11).Rows[0][0].ToString());
            }
            catch (Exception Ex)
            {
                return "HATA";
            }
        }



        /// <summary>
        /// Looks up an RF card by kart_hex and answers bakiye, y_id and name joined with commas,
        /// using ISIMSIZ KART when adi_soyadi is NULL; bakiye 40 and y_id 3 give 40,3,ISIMSIZ KART.
        /// An unknown card is inserted with y_id 0, bakiye 500 and the name YENİ KART, and the
        /// answer is HATA, so the next call for that card returns its data.
        /// </summary>
        [WebMethod]
        public string q_rf_kart(string kart_hex, string kart_dec)
        {
            List<get_ws_login_model> liste_ws_getSorgu = new List<get_ws_login_model>();
            liste_ws_getSorgu.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);


                // kart_hex reaches the batch both through the {kart_hex} token and by direct
                // concatenation in the insert, and both use the quote-doubled value. A NULL bakiye
                // or y_id makes the whole reply NULL, which reads back as an empty string.
                string sorgu = "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')" +
                        "\r\nBEGIN" +
                        "\r\nSELECT CONVERT(NVARCHAR(20),bakiye)+','+convert(nvarchar(20),y_id)+','+ISNULL(adi_soyadi,'ISIMSIZ KART') from rf_kartlar where kart_hex='{kart_hex}'" +
                        "\r\nEND" +
                        "\r\nELSE" +
                        "\r\nBEGIN" +
                        "\r\ninsert into rf_kartlar(kart_hex,kart_dec,y_id,bakiye,adi_soyadi) values('"+kart_hex+"','"+kart_dec+"',0,500,'YENİ KART') SELECT 'HATA' END";

                sorgu = sorgu.Replace("{kart_hex}", kart_hex);
                // First cell: the card data or HATA. A database error answers HATA as well.
                return db.GetDataTable_demo(sorgu).Rows[0][0].ToString();

            }
            catch (Exception Ex)
            {
                return "HATA";
            }

        }


        /// <summary>
        /// Registers a card, answering KART TANIMLI when kart_hex already exists. Otherwise it
        /// inserts the card and answers OK through the OUTPUT clause.
        /// </summary>
        [WebMethod]
        public string record_rf_kart(string kart_hex, string kart_dec)
        {
            List<get_ws_login_model> liste_ws_getSorgu = new List<get_ws_login_model>();
            liste_ws_getSorgu.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // The insert names no columns, so its eight values (hex, dec, current date, time,
                // caller address, 0, 500, ISIMSIZ KART) must follow the column order of
                // rf_kartlar.
                string sorgu =
                    "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')" +
                    "\r\nBEGIN" +
                    "\r\nSELECT 'KART TANIMLI'" +
                    "\r\nEND" +
                    "\r\nELSE" +
                    "\r\nBEGIN" +
                    "\r\ninsert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART') END";

                sorgu = sorgu.Replace("{kart_hex}", kart_hex);
                // First cell: KART TANIMLI or OK. Any database error answers HATA.
                return db.GetDataTable_demo(sorgu).Rows[0][0].ToString();
       


            }
            catch (Exception Ex)
            {
                return "HATA";
            }

        }

        /// <summary>
        /// Charges a known card for a sale and answers its remaining balance, or HATA when kart_hex
        /// is unknown or anything throws. tl is subtracted from bakiye as sent but stored in
        /// sat_u_fiyat divided by 100, so tl 250 lowers bakiye by 250 and records 2.50. The update,
        /// the sale insert and the balance read run in that order in one batch, so the answer is
        /// the balance after the charge.
        /// </summary>
        [WebMethod]
        public string sale_rf_kart(string kart_hex,string dev_id,string sales_id,string tarih,string saat,string sira,string tl)
        {
            List<get_ws_login_model> liste_ws_getSorgu = new List<get_ws_login_model>();
            liste_ws_getSorgu.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                // dev_id, tarih, saat and sira all sit inside quotes in this batch, so quote
                // doubling is used for them. sales_id and tl appear unquoted and get the numeric
                // check.
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                // @kalan holds bakiye converted to nvarchar(20), so the reply is its text form.
                // The update and insert return no result set, which leaves select @kalan as the
                // first one.
                string sorgu = "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')" +
                               "\r\nBEGIN" +
                               "\r\ndeclare @kalan nvarchar(20) " +
                               "\r\nupdate rf_kartlar set bakiye=bakiye-{tl} where kart_hex='{kart_hex}'" +
                               "\r\ninsert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) values('{dev_id}',{sale_id},'{tarih}','{saat}','{sira}',convert(decimal(18,2),(convert(decimal(18,2),{tl})/100)),'{host_adres}','{kay_tarih}','{kay_saat}')" +
                               "\r\nselect @kalan=bakiye from rf_kartlar where kart_hex='{kart_hex}'" +
                               "\r\nselect @kalan" +
                               "\r\nEND" +
                               "\r\nELSE" +
                               "\r\nBEGIN" +
                               "\r\nSELECT 'HATA' END";



                sorgu = sorgu.Replace("{kart_hex}", kart_hex);
                // {tl} gets the bare number: the update subtracts it as is, while the template
                // wraps the insert's copy in the decimal conversion and division by 100.
                sorgu = sorgu.Replace("{tl}", tl);
                sorgu = sorgu.Replace("{dev_id}", dev_id);
                // The token in this template is spelled {sale_id}, and it receives sales_id.
                sorgu = sorgu.Replace("{sale_id}", sales_id);
                sorgu = sorgu.Replace("{tarih}", tarih);
                sorgu = sorgu.Replace("{saat}", saat);
                sorgu = sorgu.Replace("{sira}", sira);
                sorgu = sorgu.Replace("{host_adres}", HttpContext.Current.Request.UserHostAddress);
                sorgu = sorgu.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                sorgu = sorgu.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));

                // First cell: the remaining balance as text, or HATA for an unknown card.
                return db.GetDataTable_demo(sorgu).Rows[0][0].ToString();

            }
            catch (Exception Ex)
            {
                return "HATA";
            }

        }




        /// <summary>
        /// Inserts a card with the same positional values as record_rf_kart and answers with a JSON
        /// list instead of a status word. On success the list has one item whose veri1 is OK, and
        /// RF KART KAYDEDİLDİ is logged to otomat_satis_log. If the insert throws, RF KART HATA is
        /// logged and the list stays empty.
        /// </summary>
        [WebMethod]
        public string record_rf_kart_json(string kart_hex, string kart_dec)
        {
            List<get_ws_sorgu_model1> liste_ws_getSorgu = new List<get_ws_sorgu_model1>();
            liste_ws_getSorgu.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);



                // There is no IF EXISTS test here, unlike record_rf_kart. The OUTPUT clause
                // returns OK for the inserted row.
                string sorgu =
                    "insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART')";

                int durum = 0;
                foreach (DataRow row in db.GetDataTable_demo(sorgu).Rows)
                {
                    liste_ws_getSorgu.Add(new get_ws_sorgu_model1
                    {
                        veri1 = row[0].ToString()
                    });
                    durum = 1;
                }

                // durum is 1 once the OUTPUT row has been read, and it picks which marker text is
                // logged with mac YOK.
                if (durum == 1)
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('RF KART KAYDEDİLDİ', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                else
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
            }
            catch (Exception Ex)
            {
                // Any exception leaves the list empty, so [] is returned after the error row is
                // logged. If this log command throws as well, the exception leaves the method.
                db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");

            }

            string sonuc = String.Empty;

            // Serialises the list on every path: one OK item after a successful insert, or []
            // after a failure.
            return Newtonsoft.Json.JsonConvert.SerializeObject(liste_ws_getSorgu);

        }





    }
}
