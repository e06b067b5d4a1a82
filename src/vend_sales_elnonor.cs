/*
 * Provides SOAP web methods that vending machines and their telemetry boards call to report sales,
 * fetch settings, firmware and queued commands, and read or charge card balances. The web methods
 * share one pattern: escape or number-check the raw string arguments with Tirnak and Sayi, fill a
 * SQL batch template by plain string Replace of brace placeholders, run it through the shared db
 * helper, and return the first cell of the first row as a status or data string. SQL IF EXISTS
 * branches choose between the success result and fallback answers such as HATA, BHATA or 0, and
 * many branches also write a log row. Each web method except HelloWorld catches its exceptions and
 * maps them to HATA, DENIED or an empty JSON list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Globalization;
namespace ws_otomat_uygulama
{
[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
[System.ComponentModel.ToolboxItem(false)]
public class vend_sales_elnonor : System.Web.Services.WebService
{
    /// <summary>
    /// Database helper shared by every method. Batches whose answer is read go through
    /// GetDataTable_elnonor, and the caller takes Rows[0][0]. Statements whose result is not read,
    /// such as record's insert and the JSON variants' log rows, go through cmd_veldedex.
    /// </summary>
    Fonksiyon db = new Fonksiyon();
    /// <summary>
    /// Collects the rows returned by record_json and record_rf_kart_json. Each of those methods
    /// clears it first and serializes it as its return value, so an empty list means no row came
    /// back.
    /// </summary>
    List<get_ws_sorgu_model1> lst_sorgu1 = new List<get_ws_sorgu_model1>();
    List<get_ws_login_model> lst = new List<get_ws_login_model>();

    /// <summary>
    /// Prepares text for embedding between single quotes in SQL by doubling each quote, so O'Neil
    /// becomes O''Neil. Null passes through as null, which the later Replace or string
    /// concatenation turns into empty text.
    /// </summary>
    private static string Tirnak(string s)
    {
        return s == null ? null : s.Replace("'", "''");
    }

    /// <summary>
    /// Guards values that are spliced into SQL, some of them without quotes. The text must parse as
    /// a decimal in invariant culture, or a FormatException is thrown and the caller's catch
    /// returns its error string.
    /// </summary>
    private static string Sayi(string s)
    {
        decimal d;
        // Only surrounding whitespace, a leading sign and a decimal point are allowed. So "1,000"
        // or "1e3" fail while " -12.5 " passes, and null or empty text also fails TryParse.
        if (!decimal.TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
            throw new FormatException();
        // Returns the caller's original text, not the parsed number, so accepted whitespace or a
        // leading plus sign stays in the SQL; " +250" is spliced exactly as written.
        return s;
    }
    [WebMethod]
    public string HelloWorld()
    {
        return "Hello World";
    }
    #region telemetri yazılım güncelleme dosyası
    /// <summary>
    /// Firmware download for telemetry boards. The board sends its mac, password and current
    /// firmware number vsk, and gets back either the firmware image or the bytes of a small
    /// response file.
    /// </summary>
    [WebMethod]
    public byte[] DownloadFile(string mac, string pass, string vsk)
    {
        try
        {
            mac = Tirnak(mac);
            pass = Tirnak(pass);
            vsk = Sayi(vsk);
            // The board is accepted when a telemetri_ayar row has its mac and either the matching
            // tel_pass or gonder_update=1. It then selects UPDATE when the stored firmware_vsk is
            // greater than vsk, otherwise OK, and logs the same word; stored 12 with vsk 10 gives
            // UPDATE, vsk 12 gives OK. If no row matches, it logs UPDATE ERROR with tel_id 0 and
            // selects HATA.
            string CmdString = "IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))\r\nBEGIN\r\n\r\n\r\nselect \r\n\r\n" +
                               "(case when (select top 1 firmware_vsk from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))>{vsk}\r\nthen \r\n'UPDATE'\r\nelse \r\n'OK'\r\nend)\r\n\r\n" +
                               "insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n" +
                               "(case when (select top 1 firmware_vsk from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))>{vsk}\r\nthen \r\n'UPDATE'\r\nelse \r\n'OK'\r\nend)\r\n)\r\n\r\n" +
                               "END\r\nELSE\r\nBEGIN\r\n" +
                               "insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}','UPDATE ERROR {mac}_{vsk}')\r\n" +
                               "select 'HATA'\r\nEND";
            // Record date and time come from the web server clock as text. In the HH:mm:ss pattern
            // the colon is the current culture's time separator.
            CmdString = CmdString.Replace("{kay_tarih}", System.DateTime.Now.ToString("dd.MM.yyyy"));
            CmdString = CmdString.Replace("{kay_saat}", System.DateTime.Now.ToString("HH:mm:ss"));
            CmdString = CmdString.Replace("{ip_adres}", Context.Request.UserHostAddress);
            // Replace swaps every occurrence, so all copies of a placeholder in the batch receive
            // the same value. mac and pass were quote-escaped and vsk number-checked above.
            CmdString = CmdString.Replace("{mac}", mac);
            CmdString = CmdString.Replace("{pass}", pass);
            CmdString = CmdString.Replace("{vsk}", vsk);
            // The first cell is the word the batch selected: UPDATE, OK or HATA.
            string sonuc = db.GetDataTable_elnonor(CmdString).Rows[0][0].ToString();

            if (sonuc == "UPDATE")
            {
                // Absolute path of the firmware image on the server. If the file cannot be opened,
                // File.Open throws and the catch answers DENIED.
                return dosya_oku("C:\\VELDEDEX\\AO_CASHLESS.ino.nodemcu.bin");
            }
            if (sonuc == "OK")
            {
                // OK and DENIED are file names resolved against the process's current directory,
                // so the board receives their contents rather than the words themselves.
                return dosya_oku("OK");
            }
            // Reached for HATA and for any other value the batch might return.
            return dosya_oku("DENIED");

        }
        catch (Exception x)
        {
            // Any failure, including a FormatException from Sayi or a database error, ends in the
            // DENIED response file.
            return dosya_oku("DENIED");
        }
    }

    /// <summary>
    /// Reads a whole file into a byte array sized from the stream length. The path is used relative
    /// or absolute as passed, and the using block closes the stream before the array is returned.
    /// </summary>
    byte[] dosya_oku(string yol)
    {
        using (FileStream fs = File.Open(yol, FileMode.Open, FileAccess.Read))
        {
            byte[] icerik = new byte[fs.Length];
            fs.Read(icerik, 0, (int)fs.Length);
            return icerik;
        }
    }
    #endregion
    #region otomat satış sırasında yapılan bilgileri update yapar
    /// <summary>
    /// Records one sale row for a device and slot, working out the product id and cost in SQL from
    /// the device's configuration.
    /// </summary>
    [WebMethod]
    public string record(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
    {
        lst.Clear();
        try
        {
            // dev_id, sales_id, sira and tl each appear unquoted somewhere in the batch, so they
            // must pass Sayi; tarih and saat are only quote-escaped.
            dev_id = Sayi(dev_id);
            sales_id = Sayi(sales_id);
            tarih = Tirnak(tarih);
            saat = Tirnak(saat);
            sira = Sayi(sira);
            tl = Sayi(tl);
            // u_id depends on device type: c_tip_id 0 takes u_id from cihaz_depo for the slot, and
            // any other type (a missing device counts as 9) takes ic_id from the device's
            // icecek_grup_tanim group. The price is tl/100 as decimal(18,2), so 250 stores 2.50.
            // Cost is u_alis_fiyat for type 0; otherwise it is a recipe sum where gr_tip 2 rows
            // add (u_alis_fiyat/gr_birim)*ihtiyac, e.g. 40/1000*10 = 0.4, and other rows add
            // u_alis_fiyat*ihtiyac. ISNULL turns each missed lookup into 0.
            string CmdString = "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' " +
                " values('"+dev_id+"',"+sales_id + ",0,0,(case when ISNULL((select c_tip_id from cihazlar where cihaz_id="+dev_id+"),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id="+dev_id+" and sira='"+sira+"'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id="+dev_id+") and sira="+sira+"),0) end),'"+tarih+"','"+saat+"','"+sira + "',(convert(decimal(18,2)," + tl + ")/100),(case when ISNULL((select c_tip_id from cihazlar where cihaz_id ="+dev_id+")," +
                " 9)= 0 then ISNULL((select u_alis_fiyat from urunler where urunler.u_id= (select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira = '" + sira + "')),0)" +
                " else (ISNULL((select SUM(CASE WHEN gr_tip = 2 THEN((u_alis_fiyat / gr_birim) * ihtiyac) ELSE(u_alis_fiyat * ihtiyac) END) from icecek, icecek_recete, urunler where urunler.u_id = icecek_recete.u_id and icecek.ic_id = icecek_recete.ic_id and icecek.ic_id = ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id = (select ic_grup_id from cihazlar where cihaz_id =" + dev_id + ") and sira = " + sira + "),0)),0)) end),'"+Context.Request.UserHostAddress+"','"+System.DateTime.Now.ToString("dd.MM.yyyy")+"','"+System.DateTime.Now.ToString("HH:mm:ss")+"')";

            // Runs through cmd_veldedex; its OUTPUT rows are not read by this method.
            db.cmd_veldedex(CmdString);

            // Returned whenever the insert call does not throw, whatever rows it affected.
            return "OK";

        }
        catch (Exception x)
        {
            return "HATA";
        }
    }
    #endregion
    #region otomat satış sırasında yapılan bilgileri update yapar
    /// <summary>
    /// Batch sale upload. veri carries one or more VALUES tuples written with /ust in place of
    /// quotes and with {c1}/{c2} markers around the price. It is expanded into an otomat_satis
    /// insert for a known device.
    /// </summary>
    [WebMethod]
    public string addSaleP(string dev_id, string pass, string veri)
    {
        lst.Clear();
        try
        {
            dev_id = Sayi(dev_id);
            // veri is rewritten by Fonksiyon.satis_verisi before any placeholder work, and every
            // step below sees only that output.
            veri = Fonksiyon.satis_verisi(veri);
            // First batch: an unconditional log row holding veri as returned by satis_verisi, with
            // OUTPUT giving OK.
            string CmdString = "insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')";
            // Second batch: if the device exists, it logs veri again and inserts the tuples, with
            // OUTPUT giving OK for each inserted row. Otherwise it logs veri with a HATA: prefix
            // and selects BHATA. A successful call therefore leaves two log rows.
            string CmdString2 = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\n"+
                                "BEGIN\r\n"+
                                "insert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')\r\n" +
                                "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' VALUES {veri}\r\n\r\n\r\n" +
                                "END\r\n" +
                                "ELSE\r\n" +
                                "BEGIN\r\n" +
                                "insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')\r\n" +
                                "select 'BHATA'\r\n"+
                                "END";

            // dev_id is the only caller value placed unquoted into the IF EXISTS test, and it
            // passed Sayi above.
            CmdString2 = CmdString2.Replace("{cihaz_id}", dev_id);
            CmdString2 = CmdString2.Replace("{pass}", pass);
            CmdString2 = CmdString2.Replace("{dev_id}", dev_id);
            //ustu ' simgesiymiş bunu .start() ile gönderemiyoruz, replace ile değiştiriyoruz tekrar aşağıda
            CmdString2 = CmdString2.Replace("{veri}", veri.Replace("/ust", "'"));
            // {c1} and {c2} exist only once veri has been spliced in, so these Replaces must
            // follow the {veri} step. A tuple ending ",{c1}250{c2})" finally becomes
            // ",(convert(decimal(18, 2), 250) / 100),0,'<ip>','<date>','<time>')": a price of
            // 2.50, a cost of 0, then the server's view of the client IP, date and time.
            CmdString2 = CmdString2.Replace("{c1}", "(convert(decimal(18, 2), ");
            // The {c2} text brings its own /ust markers and the {ip_adres}, {kay_tarih} and
            // {kay_saat} placeholders, which is why the quote, IP and time Replaces come after it.
            CmdString2 = CmdString2.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
            // Turns every /ust, both from veri and from the {c2} expansion, into a real quote for
            // the insert tuples.
            CmdString2 = CmdString2.Replace("/ust", "'");
            // {veri1} is filled after the quote step, so the logged copy keeps its /ust markers
            // instead of quotes and stays inside the single-quoted log literal.
            CmdString2 = CmdString2.Replace("{veri1}", veri);
            // This second {c1}/{c2} pass expands the markers inside the logged copy. The /ust
            // marks it adds remain as text because the quote step has already run.
            CmdString2 = CmdString2.Replace("{c1}", "(convert(decimal(18, 2), ");
            CmdString2 = CmdString2.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
            // IP and time placeholders are filled last, so they cover both the {c2} expansions and
            // the template's own log columns.
            CmdString2 = CmdString2.Replace("{ip_adres}", Context.Request.UserHostAddress);
            CmdString2 = CmdString2.Replace("{kay_tarih}", System.DateTime.Now.ToString("dd.MM.yyyy"));
            CmdString2 = CmdString2.Replace("{kay_saat}", System.DateTime.Now.ToString("HH:mm:ss"));

            // The first batch goes through the same sequence. Its template holds only {veri1} and
            // the log columns, so the steps before {veri1} leave it unchanged, and the later
            // {c1}/{c2} pass expands the markers in its logged copy.
            CmdString = CmdString.Replace("{cihaz_id}", dev_id);
            CmdString = CmdString.Replace("{pass}", pass);
            CmdString = CmdString.Replace("{dev_id}", dev_id);
            //ustu ' simgesiymiş bunu .start() ile gönderemiyoruz, replace ile değiştiriyoruz tekrar aşağıda
            CmdString = CmdString.Replace("{veri}", veri.Replace("/ust", "'"));
            CmdString = CmdString.Replace("{c1}", "(convert(decimal(18, 2), ");
            CmdString = CmdString.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
            CmdString = CmdString.Replace("/ust", "'");
            CmdString = CmdString.Replace("{veri1}", veri);
            CmdString = CmdString.Replace("{c1}", "(convert(decimal(18, 2), ");
            CmdString = CmdString.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
            CmdString = CmdString.Replace("{ip_adres}", Context.Request.UserHostAddress);
            CmdString = CmdString.Replace("{kay_tarih}", System.DateTime.Now.ToString("dd.MM.yyyy"));
            CmdString = CmdString.Replace("{kay_saat}", System.DateTime.Now.ToString("HH:mm:ss"));

            // The log batch runs first; the reply comes from the second batch.
            string veri2 = db.GetDataTable_elnonor(CmdString).Rows[0][0].ToString();

            // Returns OK when the device exists and the tuples were inserted, BHATA when the
            // device does not exist, and HATA from the catch on any error, including a malformed
            // tuple.
            return db.GetDataTable_elnonor(CmdString2).Rows[0][0].ToString();

        }
        catch (Exception x)
        {
            return "HATA";
        }
    }
    #endregion
    #region otomat satış sırasında yapılan bilgileri update yapar mac adres dahil
    /// <summary>
    /// Same flow as addSaleP, with the board's mac address stored in the log rows and appended to
    /// every sale tuple.
    /// </summary>
    [WebMethod]
    public string addSaleP_m(string mac_adres,string dev_id, string pass, string veri)
    {
        lst.Clear();
        try
        {
            mac_adres = Tirnak(mac_adres);
            dev_id = Sayi(dev_id);
            // mac_adres is quote-escaped and dev_id number-checked. Neither helper is applied to
            // veri or pass.
            veri = Fonksiyon.satis_verisi(veri);
            string CmdString = "insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')";
            // Matches addSaleP's batch, except that the otomat_satis column list ends with
            // mac_adres and the log rows store mac_adres in their last column instead of YOK.
            string CmdString2 = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\nBEGIN\r\ninsert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' VALUES {veri}\r\n\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')\r\nselect 'BHATA'\r\nEND";
            CmdString2 = CmdString2.Replace("{cihaz_id}", dev_id);
            CmdString2 = CmdString2.Replace("{pass}", pass);
            CmdString2 = CmdString2.Replace("{dev_id}", dev_id);
            //ustu ' simgesiymiş bunu .start() ile gönderemiyoruz, replace ile değiştiriyoruz tekrar aşağıda
            CmdString2 = CmdString2.Replace("{veri}", veri.Replace("/ust", "'"));
            CmdString2 = CmdString2.Replace("{c1}", "(convert(decimal(18, 2), ");
            // {c2} now also emits a quoted {mac_adres} value, giving each tuple the extra column
            // the insert lists.
            CmdString2 = CmdString2.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
            CmdString2 = CmdString2.Replace("/ust", "'");
            CmdString2 = CmdString2.Replace("{veri1}", veri);
            CmdString2 = CmdString2.Replace("{c1}", "(convert(decimal(18, 2), ");
            CmdString2 = CmdString2.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
            CmdString2 = CmdString2.Replace("{ip_adres}", Context.Request.UserHostAddress);
            CmdString2 = CmdString2.Replace("{kay_tarih}", System.DateTime.Now.ToString("dd.MM.yyyy"));
            CmdString2 = CmdString2.Replace("{kay_saat}", System.DateTime.Now.ToString("HH:mm:ss"));
            // mac_adres is filled after the {c2} expansions, so it reaches both the template's log
            // columns and the ones {c2} adds.
            CmdString2 = CmdString2.Replace("{mac_adres}", mac_adres);

            CmdString = CmdString.Replace("{cihaz_id}", dev_id);
            CmdString = CmdString.Replace("{pass}", pass);
            CmdString = CmdString.Replace("{dev_id}", dev_id);
            //ustu ' simgesiymiş bunu .start() ile gönderemiyoruz, replace ile değiştiriyoruz tekrar aşağıda
            CmdString = CmdString.Replace("{veri}", veri.Replace("/ust", "'"));
            CmdString = CmdString.Replace("{c1}", "(convert(decimal(18, 2), ");
            CmdString = CmdString.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
            CmdString = CmdString.Replace("/ust", "'");
            CmdString = CmdString.Replace("{veri1}", veri);
            CmdString = CmdString.Replace("{c1}", "(convert(decimal(18, 2), ");
            CmdString = CmdString.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
            CmdString = CmdString.Replace("{ip_adres}", Context.Request.UserHostAddress);
            CmdString = CmdString.Replace("{kay_tarih}", System.DateTime.Now.ToString("dd.MM.yyyy"));
            CmdString = CmdString.Replace("{kay_saat}", System.DateTime.Now.ToString("HH:mm:ss"));
            CmdString = CmdString.Replace("{mac_adres}", mac_adres);

            string veri2 = db.GetDataTable_elnonor(CmdString).Rows[0][0].ToString();

            // Returns OK, BHATA, or HATA from the catch, as addSaleP does.
            return db.GetDataTable_elnonor(CmdString2).Rows[0][0].ToString();

        }
        catch (Exception x)
        {
            return "HATA";
        }
    }
    #endregion
    #region imecilerin telemetriden gönderdiği şifresiz satış
    /// <summary>
    /// Single sale from a board sent as separate fields, including a card id and sale type. It is
    /// inserted only when the device exists; otherwise the method logs a readable copy of the
    /// insert and returns BHATA.
    /// </summary>
    [WebMethod]
    public string addSale(string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
    {
        lst.Clear();
        try
        {
            // Every value that sits unquoted somewhere in the batch is number-checked; tarih and
            // saat are only quote-escaped.
            cardId = Sayi(cardId);
            saleType = Sayi(saleType);
            dev_id = Sayi(dev_id);
            sales_id = Sayi(sales_id);
            tarih = Tirnak(tarih);
            saat = Tirnak(saat);
            sira = Sayi(sira);
            tl = Sayi(tl);
            // The success branch works out u_id and cost exactly as record does and writes YOK
            // into mac_adres. The else branch writes the insert as text into otomat_satis_log,
            // with /ust where the real insert has quotes so the text fits inside one quoted
            // literal. No /ust is replaced in this method.
            string CmdString = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\nBEGIN\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},\r\n\r\n(case when \r\nISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 \r\nthen ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)\r\nelse (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))\r\nend),\r\n'{ip_adres}','{kay_tarih}','{kay_saat}','YOK')\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into otomat_satis_log values('pass=*** insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')\r\nselect 'BHATA'\r\nEND";
            CmdString = CmdString.Replace("{cihaz_id}", dev_id);
            CmdString = CmdString.Replace("{pass}", pass);
            CmdString = CmdString.Replace("{dev_id}", dev_id);
            CmdString = CmdString.Replace("{sales_id}", sales_id);
            CmdString = CmdString.Replace("{saleType}", saleType);
            CmdString = CmdString.Replace("{cardId}", cardId);
            CmdString = CmdString.Replace("{sira}", sira);
            // "{kay_tarih}" and "{kay_saat}" do not contain "{tarih}" or "{saat}", because the
            // brace is followed by "kay_". So these Replaces leave the record-time placeholders
            // intact for the steps below.
            CmdString = CmdString.Replace("{tarih}", tarih);
            CmdString = CmdString.Replace("{saat}", saat);

            // The price goes in as an expression: tl 250 becomes (convert(decimal(18, 2), 250) /
            // 100), which stores 2.50 and is copied as that text into the failure log.
            CmdString = CmdString.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
            CmdString = CmdString.Replace("{ip_adres}", Context.Request.UserHostAddress);
            CmdString = CmdString.Replace("{kay_tarih}", System.DateTime.Now.ToString("dd.MM.yyyy"));
            CmdString = CmdString.Replace("{kay_saat}", System.DateTime.Now.ToString("HH:mm:ss"));

            // The first cell is OK from the OUTPUT clause or BHATA from the else branch.
            return db.GetDataTable_elnonor(CmdString).Rows[0][0].ToString();

        }
        catch (Exception x)
        {
            return "HATA";
        }
    }
    #endregion
    #region imecilerin telemetriden gönderdiği şifresiz satış mac adres dahil
    /// <summary>
    /// addSale with the board's mac address stored in the sale row and in the failure log row.
    /// </summary>
    [WebMethod]
    public string addSale_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
    {
        lst.Clear();
        try
        {
            // mac_adres is only quote-escaped because every use of it in the batch is inside
            // quotes.
            mac_adres = Tirnak(mac_adres);
            cardId = Sayi(cardId);
            saleType = Sayi(saleType);
            dev_id = Sayi(dev_id);
            sales_id = Sayi(sales_id);
            tarih = Tirnak(tarih);
            saat = Tirnak(saat);
            sira = Sayi(sira);
            tl = Sayi(tl);
            // Identical to addSale's batch, except that mac_adres takes the place of the YOK text
            // in both the sale row and the failure log.
            string CmdString = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\nBEGIN\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},\r\n\r\n(case when \r\nISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 \r\nthen ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)\r\nelse (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))\r\nend),\r\n'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into otomat_satis_log values('pass=*** insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')\r\nselect 'BHATA'\r\nEND";
            CmdString = CmdString.Replace("{cihaz_id}", dev_id);
            CmdString = CmdString.Replace("{pass}", pass);
            CmdString = CmdString.Replace("{dev_id}", dev_id);
            CmdString = CmdString.Replace("{sales_id}", sales_id);
            CmdString = CmdString.Replace("{saleType}", saleType);
            CmdString = CmdString.Replace("{cardId}", cardId);
            CmdString = CmdString.Replace("{sira}", sira);
            CmdString = CmdString.Replace("{tarih}", tarih);
            CmdString = CmdString.Replace("{saat}", saat);

            CmdString = CmdString.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
            CmdString = CmdString.Replace("{ip_adres}", Context.Request.UserHostAddress);
            CmdString = CmdString.Replace("{kay_tarih}", System.DateTime.Now.ToString("dd.MM.yyyy"));
            CmdString = CmdString.Replace("{kay_saat}", System.DateTime.Now.ToString("HH:mm:ss"));
            // Filled last; only the two quoted mac columns use it.
            CmdString = CmdString.Replace("{mac_adres}", mac_adres);

            return db.GetDataTable_elnonor(CmdString).Rows[0][0].ToString();

        }
        catch (Exception x)
        {
            return "HATA";
        }
    }
    #endregion
    #region kart okuma sistemli imecilerin telemetriden gönderdiği şifresiz satış mac adres dahil
    /// <summary>
    /// Card-reader variant of addSale_m. Besides inserting the sale, it charges the member
    /// identified by cardId.
    /// </summary>
    [WebMethod]
    public string addSaleCard_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl,string siraeksi)
    {
        lst.Clear();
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
            // After the insert, the member whose uye_id equals cardId has bakiye lowered and puan
            // raised by the price; with tl 250 both change by 2.50. If no member matches, the
            // update changes nothing and the sale row still stays.
            string CmdString = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\nBEGIN\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},\r\n(case when \r\nISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 \r\nthen ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)\r\nelse (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))\r\nend),\r\n'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')\r\nupdate uyeler set bakiye=bakiye-{tl},puan=puan+{tl} where uye_id={cardId}\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into otomat_satis_log values('pass=*** insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')\r\nselect 'BHATA'\r\nEND";
            CmdString = CmdString.Replace("{cihaz_id}", dev_id);
            CmdString = CmdString.Replace("{pass}", pass);
            CmdString = CmdString.Replace("{dev_id}", dev_id);
            CmdString = CmdString.Replace("{sales_id}", sales_id);
            CmdString = CmdString.Replace("{saleType}", saleType);
            CmdString = CmdString.Replace("{cardId}", cardId);
            // Only the exact text 1 shifts the slot; any other siraeksi, including null or " 1",
            // leaves sira as sent.
            if(siraeksi == "1"){
                // The slot number is lowered by one everywhere it appears, so sira 5 is looked up
                // and stored as 4. A sira that passed Sayi but is not an integer, such as 5.5,
                // makes Convert.ToInt32 throw, and the method returns HATA.
                CmdString = CmdString.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                    else{
                CmdString = CmdString.Replace("{sira}", sira);
            }
            CmdString = CmdString.Replace("{tarih}", tarih);
            CmdString = CmdString.Replace("{saat}", saat);

            // One price expression feeds the sale row, the balance and points update, and the
            // failure log.
            CmdString = CmdString.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
            CmdString = CmdString.Replace("{ip_adres}", Context.Request.UserHostAddress);
            CmdString = CmdString.Replace("{kay_tarih}", System.DateTime.Now.ToString("dd.MM.yyyy"));
            CmdString = CmdString.Replace("{kay_saat}", System.DateTime.Now.ToString("HH:mm:ss"));
            CmdString = CmdString.Replace("{mac_adres}", mac_adres);

            return db.GetDataTable_elnonor(CmdString).Rows[0][0].ToString();

        }
        catch (Exception x)
        {
            return "HATA";
        }
    }
    #endregion
    #region otomat satış sırasında yapılan bilgileri update yapar
    /// <summary>
    /// JSON variant of record. It stores only the basic sale columns and reports the outcome both
    /// as a JSON list and as a log row.
    /// </summary>
    [WebMethod]
    public string record_json(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
    {
        lst_sorgu1.Clear();
        try
        {
            // dev_id and sira are only quote-escaped here because both are placed inside quotes in
            // this insert.
            dev_id = Tirnak(dev_id);
            sales_id = Sayi(sales_id);
            tarih = Tirnak(tarih);
            saat = Tirnak(saat);
            sira = Tirnak(sira);
            // Unlike the other sale methods, tl is stored as sent, with no division by 100, so 250
            // stays 250.
            tl = Sayi(tl);
            string CmdString = "insert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' values('"+dev_id+"',"+sales_id+",'"+tarih+"','"+saat+"','"+sira+"',"+tl+",'"+Context.Request.UserHostAddress+"','"+System.DateTime.Now.ToString("dd.MM.yyyy")+"','"+System.DateTime.Now.ToString("HH:mm:ss")+"')";
            int say = 0;
            // Each OUTPUT row becomes one list entry with veri1 set, and say records that at least
            // one row came back.
            foreach (DataRow dr in db.GetDataTable_elnonor(CmdString).Rows)
            {
                lst_sorgu1.Add(new get_ws_sorgu_model1() { veri1 = dr[0].ToString() });
                say = 1;
            }
            // The outcome is logged through cmd_veldedex: TAMAM when a row came back, HATA when
            // none did.
            if (say == 1)
            {
                db.cmd_veldedex("insert into otomat_satis_log values('TAMAM', '" + System.DateTime.Now.ToString("dd.MM.yyyy") + "', '" + System.DateTime.Now.ToString("HH:mm:ss") + "','" + Context.Request.UserHostAddress + "','YOK')");
            }
            else
            {
                db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + System.DateTime.Now.ToString("dd.MM.yyyy") + "', '" + System.DateTime.Now.ToString("HH:mm:ss") + "','" + Context.Request.UserHostAddress + "','YOK')");
            }
        }
        catch (Exception x)
        {
            // Exceptions are logged as HATA too. The list then holds only what was added before
            // the failure, normally nothing.
            db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + System.DateTime.Now.ToString("dd.MM.yyyy") + "', '" + System.DateTime.Now.ToString("HH:mm:ss") + "','" + Context.Request.UserHostAddress + "','YOK')");
        }

        // The result is a JSON array with one element per returned row, for example a single
        // element whose veri1 is OK, or an empty array.
        return JsonConvert.SerializeObject(lst_sorgu1);
    }
    #endregion
    #region ayar kupon kontrolü
    /// <summary>
    /// Settings request from a telemetry board. The answer is one delimited string, and the same
    /// string is logged.
    /// </summary>
    [WebMethod]
    public string chk_settings_yeni(string mac,string pass,string vsk)
    {
        lst.Clear();
        try
        {
            mac = Tirnak(mac);
            pass = Tirnak(pass);
            vsk = Sayi(vsk);
            // For a mac with matching tel_pass or gonder_update=1, the string joins telemetri_ayar
            // columns with the literal separators {01} to {17}, which stay in the text because no
            // Replace targets them. Date and time come from the database clock: style 104 is
            // dd.mm.yyyy, so substrings at 7,4, 4,2 and 1,2 give year, month and day, and style 8
            // (hh:mi:ss) gives hours, minutes and seconds. Otherwise a fixed literal string in the
            // same layout, starting with -1, is logged with tel_id 0 and returned.
            string CmdString = "IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))\r\nBEGIN\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n(SELECT \r\nconvert(nvarchar(20),tel_durum)+'{01}'+\r\nconvert(nvarchar(20),bid)+'{02}'+\r\nconvert(nvarchar(20),da)+'{03}'+\r\nconvert(nvarchar(20),mpmi)+'{04}'+\r\nservice_ip1+'{05}'+\r\nservice_ip2+'{06}'+\r\nconvert(nvarchar(20),card_durum)+'{07}'+\r\nconvert(nvarchar(20),ap_durum)+'{08}'+\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\nconvert(nvarchar(max),serviceName)+'{17}'+\r\nconvert(nvarchar(20),tel_pass)\r\n"+
                                "\r\nfrom telemetri_ayar where mac_adres='{mac}'),'{vsk}')\r\n\r\nSELECT \r\nconvert(nvarchar(20),tel_durum)+'{01}'+\r\nconvert(nvarchar(20),bid)+'{02}'+\r\nconvert(nvarchar(20),da)+'{03}'+\r\nconvert(nvarchar(20),mpmi)+'{04}'+\r\nservice_ip1+'{05}'+\r\nservice_ip2+'{06}'+\r\nconvert(nvarchar(20),card_durum)+'{07}'+\r\nconvert(nvarchar(20),ap_durum)+'{08}'+\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\nconvert(nvarchar(max),serviceName)+'{17}'+\r\n"+
                                "convert(nvarchar(20),tel_pass)\r\n\r\nfrom telemetri_ayar where mac_adres='{mac}'" +
                                "\r\n\r\nEND" +
                                "\r\nELSE" +
                                "\r\nBEGIN" +
                                "\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n" +
                                "(\r\nselect\r\n" +
                                "'-1{01}'+\r\n" +
                                "'1{02}'+\r\n" +
                                "'0{03}'+\r\n" +
                                "'0{04}'+\r\n" +
                                "'203.0.113.10{05}'+\r\n" +
                                "'203.0.113.10{06}'+\r\n" +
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
                                "'vend_sales_elnonor.asmx{17}'+\r\n" +
                                "'0'\r\n),'{vsk}')\r\n\r\nselect\r\n" +
                                "'-1{01}'+\r\n" +
                                "'1{02}'+\r\n" +
                                "'0{03}'+\r\n" +
                                "'0{04}'+\r\n" +
                                "'203.0.113.10{05}'+\r\n" +
                                "'203.0.113.10{06}'+\r\n" +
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
                                "'vend_sales_elnonor.asmx{17}'+\r\n" +
                                "'0'\r\n\r\n\r\nEND";
            CmdString = CmdString.Replace("{kay_tarih}", System.DateTime.Now.ToString("dd.MM.yyyy"));
            CmdString = CmdString.Replace("{kay_saat}", System.DateTime.Now.ToString("HH:mm:ss"));
            CmdString = CmdString.Replace("{ip_adres}", Context.Request.UserHostAddress);
            CmdString = CmdString.Replace("{mac}", mac);
            CmdString = CmdString.Replace("{pass}", pass);
            // vsk is used unquoted in the firmware comparison and quoted in the log's vsk column.
            // With firmware_vsk 12, vsk 10 puts 12 in the firmware field and vsk 12 puts 0.
            CmdString = CmdString.Replace("{vsk}", vsk);
            // If any concatenated column is NULL, the whole string is NULL under SQL Server's
            // default concatenation rules, and DBNull.ToString gives an empty reply.
            return db.GetDataTable_elnonor(CmdString).Rows[0][0].ToString();

        }
        catch (Exception x)
        {
            return "HATA";
        }
    }
    #endregion
    #region mac yoluyla servis komut okuma
    /// <summary>
    /// Hands the board the oldest pending command (durum=0) for its mac and password.
    /// </summary>
    [WebMethod]
    public string getCommand(string mac,string pass)
    {
        lst.Clear();
        try
        {
            mac = Tirnak(mac);
            pass = Tirnak(pass);
            // The select returns the oldest pending komut matching mac and pass. The update then
            // sets durum=1 on the oldest pending command for that mac whose komut is not 2. A
            // pending 2 is therefore returned on every poll until replyCommand closes it, and
            // while it is the oldest, a newer non-2 command is the one marked. With nothing
            // pending the reply is 0.
            string CmdString = "IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0)\r\nBEGIN\r\nselect top 1 komut from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 order by tel_kom_id asc\r\nupdate telemetri_komut set durum=1,tam_tarih='port' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and durum=0 and komut!='2' order by tel_kom_id asc)\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT '0'\r\nEND";
            CmdString = CmdString.Replace("{mac}", mac);
            CmdString = CmdString.Replace("{pass}", pass);
            CmdString = CmdString.Replace("{tarih}", System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
            // The first cell is the returned komut text or 0.
            return db.GetDataTable_elnonor(CmdString).Rows[0][0].ToString();

        }
        catch (Exception x)
        {
            return "HATA";
        }
    }
    #endregion
    #region mac yoluyla servis komut okuma
    /// <summary>
    /// Acknowledges a pending command: reply must equal the komut text of a durum=0 row for the mac
    /// and password.
    /// </summary>
    [WebMethod]
    public string replyCommand(string mac, string pass,string reply)
    {
        lst.Clear();
        try
        {
            mac = Tirnak(mac);
            pass = Tirnak(pass);
            reply = Tirnak(reply);
            // The oldest such row is set to durum=2 and OUTPUT yields OK; if none matches, the
            // reply is 0. getCommand already moves non-2 commands to durum=1, so only commands
            // still pending, such as 2, can be found here.
            string CmdString = "IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}')\r\nBEGIN\r\nupdate telemetri_komut set durum=2,tam_tarih='armut' OUTPUT 'OK' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}' order by tel_kom_id asc)\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT '0'\r\nEND";
            CmdString = CmdString.Replace("{reply}", reply);
            CmdString = CmdString.Replace("{mac}", mac);
            CmdString = CmdString.Replace("{pass}", pass);
            CmdString = CmdString.Replace("{tarih}", System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
            return db.GetDataTable_elnonor(CmdString).Rows[0][0].ToString();

        }
        catch (Exception x)
        {
            return "HATA";
        }
    }
    #endregion
    #region ayar kupon kontrolü mac adres dahil
    /// <summary>
    /// chk_settings_yeni with a second mac, tel_mac, stored in the log's tel_mac_adres column. The
    /// lookup and the reply use mac only.
    /// </summary>
    [WebMethod]
    public string chk_settings_yeni_m(string tel_mac,string mac, string pass, string vsk)
    {
        lst.Clear();
        try
        {
            tel_mac = Tirnak(tel_mac);
            mac = Tirnak(mac);
            pass = Tirnak(pass);
            vsk = Sayi(vsk);
            string CmdString = "IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))\r\nBEGIN\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk,tel_mac_adres) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n(SELECT \r\nconvert(nvarchar(20),tel_durum)+'{01}'+\r\nconvert(nvarchar(20),bid)+'{02}'+\r\nconvert(nvarchar(20),da)+'{03}'+\r\nconvert(nvarchar(20),mpmi)+'{04}'+\r\nservice_ip1+'{05}'+\r\nservice_ip2+'{06}'+\r\nconvert(nvarchar(20),card_durum)+'{07}'+\r\nconvert(nvarchar(20),ap_durum)+'{08}'+\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\nconvert(nvarchar(max),serviceName)+'{17}'+\r\nconvert(nvarchar(20),tel_pass)\r\n" +
                                "\r\nfrom telemetri_ayar where mac_adres='{mac}'),'{vsk}','{tel_mac_adres}')\r\n\r\nSELECT \r\nconvert(nvarchar(20),tel_durum)+'{01}'+\r\nconvert(nvarchar(20),bid)+'{02}'+\r\nconvert(nvarchar(20),da)+'{03}'+\r\nconvert(nvarchar(20),mpmi)+'{04}'+\r\nservice_ip1+'{05}'+\r\nservice_ip2+'{06}'+\r\nconvert(nvarchar(20),card_durum)+'{07}'+\r\nconvert(nvarchar(20),ap_durum)+'{08}'+\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\nconvert(nvarchar(max),serviceName)+'{17}'+\r\n" +
                                "convert(nvarchar(20),tel_pass)\r\n\r\nfrom telemetri_ayar where mac_adres='{mac}'" +
                                "\r\n\r\nEND" +
                                "\r\nELSE" +
                                "\r\nBEGIN" +
                                "\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk,tel_mac_adres) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n" +
                                "(\r\nselect\r\n" +
                                "'-1{01}'+\r\n" +
                                "'1{02}'+\r\n" +
                                "'0{03}'+\r\n" +
                                "'0{04}'+\r\n" +
                                "'203.0.113.10{05}'+\r\n" +
                                "'203.0.113.10{06}'+\r\n" +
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
                                "'vend_sales_elnonor.asmx{17}'+\r\n" +
                                "'0'\r\n),'{vsk}','{tel_mac_adres}')\r\n\r\nselect\r\n" +
                                "'-1{01}'+\r\n" +
                                "'1{02}'+\r\n" +
                                "'0{03}'+\r\n" +
                                "'0{04}'+\r\n" +
                                "'203.0.113.10{05}'+\r\n" +
                                "'203.0.113.10{06}'+\r\n" +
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
                                "'vend_sales_elnonor.asmx{17}'+\r\n" +
                                "'0'\r\n\r\n\r\nEND";

            CmdString = CmdString.Replace("{kay_tarih}", System.DateTime.Now.ToString("dd.MM.yyyy"));
            CmdString = CmdString.Replace("{kay_saat}", System.DateTime.Now.ToString("HH:mm:ss"));
            CmdString = CmdString.Replace("{ip_adres}", Context.Request.UserHostAddress);
            // {tel_mac_adres} is filled before {mac}. The two placeholders do not overlap, because
            // "{mac}" is not a substring of "{tel_mac_adres}".
            CmdString = CmdString.Replace("{tel_mac_adres}", tel_mac);
            CmdString = CmdString.Replace("{mac}", mac);
            CmdString = CmdString.Replace("{pass}", pass);
            CmdString = CmdString.Replace("{vsk}", vsk);
            return db.GetDataTable_elnonor(CmdString).Rows[0][0].ToString();

        }
        catch (Exception x)
        {
            return "HATA";
        }
    }
    #endregion
    #region ayar kupon kontrolü
    /// <summary>
    /// Older settings reply with the same layout as chk_settings_yeni but without serviceName. Its
    /// fields end with {16} followed by tel_pass, and its fallback string has no service name
    /// entry.
    /// </summary>
    [WebMethod]
    public string chk_settings(string mac, string pass, string vsk)
    {
        lst.Clear();
        try
        {
            mac = Tirnak(mac);
            pass = Tirnak(pass);
            vsk = Sayi(vsk);
            // Same acceptance, logging and fallback branches as chk_settings_yeni; only the field
            // list differs.
            string CmdString = "IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))\r\nBEGIN\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n(SELECT \r\nconvert(nvarchar(20),tel_durum)+'{01}'+\r\nconvert(nvarchar(20),bid)+'{02}'+\r\nconvert(nvarchar(20),da)+'{03}'+\r\nconvert(nvarchar(20),mpmi)+'{04}'+\r\nservice_ip1+'{05}'+\r\nservice_ip2+'{06}'+\r\nconvert(nvarchar(20),card_durum)+'{07}'+\r\nconvert(nvarchar(20),ap_durum)+'{08}'+\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\nconvert(nvarchar(20),tel_pass)\r\n" +
                                "\r\nfrom telemetri_ayar where mac_adres='{mac}'),'{vsk}')\r\n\r\nSELECT \r\nconvert(nvarchar(20),tel_durum)+'{01}'+\r\nconvert(nvarchar(20),bid)+'{02}'+\r\nconvert(nvarchar(20),da)+'{03}'+\r\nconvert(nvarchar(20),mpmi)+'{04}'+\r\nservice_ip1+'{05}'+\r\nservice_ip2+'{06}'+\r\nconvert(nvarchar(20),card_durum)+'{07}'+\r\nconvert(nvarchar(20),ap_durum)+'{08}'+\r\nSUBSTRING(convert(char,GETDATE(),104),7,4)+'{09}'+\r\nSUBSTRING(convert(char,GETDATE(),104),4,2)+'{10}'+\r\nSUBSTRING(convert(char,GETDATE(),104),1,2)+'{11}'+\r\nSUBSTRING(convert(char,GETDATE(),8),1,2)+'{12}'+\r\nSUBSTRING(convert(char,GETDATE(),8),4,2)+'{13}'+\r\nSUBSTRING(convert(char,GETDATE(),8),7,2)+'{14}'+\r\nconvert(nvarchar(20),cihaz_id)+'{15}'+\r\n(case when firmware_vsk>{vsk} then convert(nvarchar(20),firmware_vsk) else '0' end)+'{16}'+\r\nconvert(nvarchar(20),tel_pass)\r\n" +
                                "\r\nfrom telemetri_ayar where mac_adres='{mac}'" +
                                "\r\n\r\nEND" +
                                "\r\nELSE" +
                                "\r\nBEGIN" +
                                "\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n" +
                                "(\r\nselect\r\n" +
                                "'-1{01}'+\r\n" +
                                "'1{02}'+\r\n" +
                                "'0{03}'+\r\n" +
                                "'0{04}'+\r\n" +
                                "'203.0.113.10{05}'+\r\n" +
                                "'203.0.113.10{06}'+\r\n" +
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
                                "'0'\r\n),'{vsk}')\r\n\r\nselect\r\n" +
                                "'-1{01}'+\r\n" +
                                "'1{02}'+\r\n" +
                                "'0{03}'+\r\n" +
                                "'0{04}'+\r\n" +
                                "'203.0.113.10{05}'+\r\n" +
                                "'203.0.113.10{06}'+\r\n" +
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
                                "'0'\r\n\r\n\r\nEND";
            CmdString = CmdString.Replace("{kay_tarih}", System.DateTime.Now.ToString("dd.MM.yyyy"));
            CmdString = CmdString.Replace("{kay_saat}", System.DateTime.Now.ToString("HH:mm:ss"));
            CmdString = CmdString.Replace("{ip_adres}", Context.Request.UserHostAddress);
            CmdString = CmdString.Replace("{mac}", mac);
            CmdString = CmdString.Replace("{pass}", pass);
            CmdString = CmdString.Replace("{vsk}", vsk);
            // The first cell is the settings string, the fallback string, or empty text when a
            // concatenated column was NULL.
            return db.GetDataTable_elnonor(CmdString).Rows[0][0].ToString();

        }
        catch (Exception x)
        {
            return "HATA";
        }
    }
    #endregion

    #region rf kart sorguyla bakiye okuma
    /// <summary>
    /// Balance lookup for an RF card by its hex id, registering unknown cards the first time they
    /// are queried.
    /// </summary>
    [WebMethod]
    public string q_rf_kart(string kart_hex, string kart_dec)
    {
        lst.Clear();
        try
        {
            kart_hex = Tirnak(kart_hex);
            kart_dec = Tirnak(kart_dec);
            // A known card returns "bakiye,y_id,name", with ISIMSIZ KART when the name is NULL. An
            // unknown card is inserted with y_id 0, bakiye 500 and the name YENİ KART, and the
            // reply is HATA. The next query for the same card then answers with that balance, y_id
            // 0 and that name. Both the concatenated insert and the Replace checks use the escaped
            // values.
            string CmdString = "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')\r\nBEGIN\r\nSELECT CONVERT(NVARCHAR(20),bakiye)+','+convert(nvarchar(20),y_id)+','+ISNULL(adi_soyadi,'ISIMSIZ KART') from rf_kartlar where kart_hex='{kart_hex}'\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into rf_kartlar(kart_hex,kart_dec,y_id,bakiye,adi_soyadi) values('"+kart_hex+"','"+kart_dec+"',0,500,'YENİ KART') SELECT 'HATA' END";
            CmdString = CmdString.Replace("{kart_hex}", kart_hex);
            return db.GetDataTable_elnonor(CmdString).Rows[0][0].ToString();

        }
        catch (Exception x)
        {
            return "HATA";
        }
    }
    #endregion

    #region rf kart kaydetme
    /// <summary>
    /// Registers an RF card unless its hex id already exists.
    /// </summary>
    [WebMethod]
    public string record_rf_kart(string kart_hex, string kart_dec)
    {
        lst.Clear();
        try
        {
            kart_hex = Tirnak(kart_hex);
            kart_dec = Tirnak(kart_dec);
            // Existing cards get KART TANIMLI. New cards are inserted without a column list, as
            // hex, dec, date, time, client IP, 0, 500 and ISIMSIZ KART, so these values must
            // follow rf_kartlar's column order; OUTPUT gives OK.
            string CmdString = "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')\r\nBEGIN\r\nSELECT 'KART TANIMLI'\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into rf_kartlar OUTPUT 'OK' values('"+kart_hex+"','"+kart_dec+"','"+System.DateTime.Now.ToString("dd.MM.yyyy")+"','"+System.DateTime.Now.ToString("HH:mm:ss")+"','"+Context.Request.UserHostAddress+"',0,500,'ISIMSIZ KART') END";
            CmdString = CmdString.Replace("{kart_hex}", kart_hex);
            return db.GetDataTable_elnonor(CmdString).Rows[0][0].ToString();

        }
        catch (Exception x)
        {
            return "HATA";
        }
    }
    #endregion
    #region Rf kartla satış
    /// <summary>
    /// Charges an RF card for a sale and answers with the remaining balance.
    /// </summary>
    [WebMethod]
    public string sale_rf_kart(string kart_hex,string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
    {
        lst.Clear();
        try
        {
            // dev_id and sira are only quote-escaped because they sit inside quotes in the insert.
            // sales_id and tl appear unquoted, so they are number-checked.
            kart_hex = Tirnak(kart_hex);
            dev_id = Tirnak(dev_id);
            sales_id = Sayi(sales_id);
            tarih = Tirnak(tarih);
            saat = Tirnak(saat);
            sira = Tirnak(sira);
            tl = Sayi(tl);
            // For a known card, bakiye is reduced by tl as sent, while the sale row stores tl/100;
            // 250 takes 250 off bakiye and records 2.50. The new balance is read into @kalan and
            // selected. An unknown card answers HATA with no changes.
            string CmdString = "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')\r\nBEGIN\r\ndeclare @kalan nvarchar(20) \r\nupdate rf_kartlar set bakiye=bakiye-{tl} where kart_hex='{kart_hex}'\r\ninsert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) values('{dev_id}',{sale_id},'{tarih}','{saat}','{sira}',convert(decimal(18,2),(convert(decimal(18,2),{tl})/100)),'{host_adres}','{kay_tarih}','{kay_saat}')\r\nselect @kalan=bakiye from rf_kartlar where kart_hex='{kart_hex}'\r\nselect @kalan\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT 'HATA' END";

            CmdString = CmdString.Replace("{kart_hex}", kart_hex);
            // {tl} is filled with the bare number here, not with the conversion expression addSale
            // uses.
            CmdString = CmdString.Replace("{tl}", tl);
            CmdString = CmdString.Replace("{dev_id}", dev_id);
            // The template spells this placeholder {sale_id}, and it receives sales_id.
            CmdString = CmdString.Replace("{sale_id}", sales_id);
            CmdString = CmdString.Replace("{tarih}", tarih);
            CmdString = CmdString.Replace("{saat}", saat);
            CmdString = CmdString.Replace("{sira}", sira);
            CmdString = CmdString.Replace("{host_adres}", Context.Request.UserHostAddress);
            CmdString = CmdString.Replace("{kay_tarih}", System.DateTime.Now.ToString("dd.MM.yyyy"));
            CmdString = CmdString.Replace("{kay_saat}", System.DateTime.Now.ToString("HH:mm:ss"));
            
            // The first cell is the remaining balance as text, or HATA.
            return db.GetDataTable_elnonor(CmdString).Rows[0][0].ToString();

        }
        catch (Exception x)
        {
            return "HATA";
        }
    }
    #endregion
    #region kart sorgulama
    /// <summary>
    /// Looks up a member card by kartid and logs every lookup with a found flag.
    /// </summary>
    [WebMethod]
    public string kart_sorgula(string kartid)
    {
        lst.Clear();
        try
        {
            kartid = Tirnak(kartid);
            // A found card logs 1 and returns "balance*100,yetki_id,uye_id,email", with 0 for a
            // NULL uye_id or email. Bakiye 12.34 gives 1234, and the decimal(18,0) conversion
            // rounds the scaled balance, so no fraction is sent. An unknown card logs 0 and
            // returns HATA.
            string CmdString = "IF EXISTS(select 1 from uyeler where kartid='{kartid}')\r\nBEGIN\r\n\r\n\r\ninsert into log_kart_sorgu values('{kartid}','{tarih}','{saat}',1)\r\n\r\nSELECT CONVERT(NVARCHAR(20),convert(decimal(18,0),bakiye*100))+','+CONVERT(NVARCHAR(20),yetki_id)+','+ISNULL(convert(nvarchar(20),uye_id),'0')+','+ISNULL(convert(nvarchar(20),uye_email),'0') from uyeler where kartid='{kartid}'\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into log_kart_sorgu values('{kartid}','{tarih}','{saat}',0)\r\nSELECT 'HATA' END";
            CmdString = CmdString.Replace("{kartid}", kartid);
            CmdString = CmdString.Replace("{tarih}", System.DateTime.Now.ToString("dd.MM.yyyy"));
            CmdString = CmdString.Replace("{saat}",System.DateTime.Now.ToString("HH:mm:ss"));
            // The first cell is the comma-separated member data or HATA.
            return db.GetDataTable_elnonor(CmdString).Rows[0][0].ToString();

        }
        catch (Exception x)
        {
            return "HATA";
        }
    }
    #endregion
    #region rf kart kaydetme
    /// <summary>
    /// JSON variant of record_rf_kart. It inserts without an existence check and logs the outcome.
    /// </summary>
    [WebMethod]
    public string record_rf_kart_json(string kart_hex, string kart_dec)
    {
        lst_sorgu1.Clear();
        try
        {
            kart_hex = Tirnak(kart_hex);
            kart_dec = Tirnak(kart_dec);
            // Same positional insert and values as record_rf_kart, but with no IF EXISTS guard
            // around it.
            string CmdString = "insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + System.DateTime.Now.ToString("dd.MM.yyyy") + "','" + System.DateTime.Now.ToString("HH:mm:ss") + "','" + Context.Request.UserHostAddress + "',0,500,'ISIMSIZ KART')";

            int say = 0;
            // Each OUTPUT row becomes one list entry, and say records that at least one came back.
            foreach (DataRow dr in db.GetDataTable_elnonor(CmdString).Rows)
            {
                lst_sorgu1.Add(new get_ws_sorgu_model1() { veri1 = dr[0].ToString() });
                say = 1;
            }

            // The outcome goes to otomat_satis_log: RF KART KAYDEDİLDİ when a row came back, RF
            // KART HATA otherwise.
            if (say == 1)
            {
                db.cmd_veldedex("insert into otomat_satis_log values('RF KART KAYDEDİLDİ', '" + System.DateTime.Now.ToString("dd.MM.yyyy") + "', '" + System.DateTime.Now.ToString("HH:mm:ss") + "','" + Context.Request.UserHostAddress + "','YOK')");
            }
            else
            {
                db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + System.DateTime.Now.ToString("dd.MM.yyyy") + "', '" + System.DateTime.Now.ToString("HH:mm:ss") + "','" + Context.Request.UserHostAddress + "','YOK')");
            }
        }
        catch (Exception x)
        {
            // Errors are logged the same way as an empty result.
            db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + System.DateTime.Now.ToString("dd.MM.yyyy") + "', '" + System.DateTime.Now.ToString("HH:mm:ss") + "','" + Context.Request.UserHostAddress + "','YOK')");
        }

        // Returns a JSON array, normally one element with veri1 OK, or an empty array on failure.
        return JsonConvert.SerializeObject(lst_sorgu1);
    }
    #endregion
}
}
