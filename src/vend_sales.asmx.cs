/*
 * Exposes SOAP web methods that devices call to fetch a firmware file, read their settings, record
 * vending sales and look up, register or charge RF cards, all backed by SQL batches built as text.
 * Each method first passes its string arguments through Tirnak (quote doubling) or Sayi (numeric
 * check), then fills a query template by string replacement or concatenation, adding the server's
 * current date, time and the caller's IP address. The finished batch goes through the shared db
 * field, and the reply is usually the first cell of the first result row, such as OK, HATA or
 * BHATA, or else a byte array or a JSON list. Most methods catch every exception and return a
 * fixed reply instead, so a rejected argument and a failed query look the same to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Services;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Data;
using System.IO;
using System.Globalization;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// SOAP service class; each method is stateless apart from the db field and reads the caller's
    /// address from HttpContext.Current, so the methods only work inside an ASP.NET request.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class vend_sales : System.Web.Services.WebService
    {

        /// <summary>
        /// Shared query helper for every method: GetDataTable_veldedex is used where the batch
        /// returns rows (results are read from Rows), cmd_veldedex where the result is ignored.
        /// </summary>
        Fonksiyon db = new Fonksiyon();

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil; null stays null, and a null later given to String.Replace as the new
        /// value removes the placeholder, while concatenation turns it into empty text.
        /// </summary>
        private static string Tirnak(string s)
        {
            return s == null ? null : s.Replace("'", "''");
        }

        /// <summary>
        /// Accepts only plain decimal text in the invariant culture (optional sign, surrounding
        /// blanks and a dot), e.g. "250", "-3" or " 2.5 ", and rejects "1,5", "1e3" and null by
        /// throwing FormatException, which the callers' catch blocks turn into their error reply.
        /// The original string is returned unchanged, so surrounding blanks reach the SQL text as
        /// given.
        /// </summary>
        private static string Sayi(string s)
        {
            decimal d;
            if (!decimal.TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
                throw new FormatException();
            return s;
        }



        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }

        /// <summary>
        /// Returns bytes read from one of three local files, chosen by whether the device
        /// identified by mac and pass has a stored firmware_vsk greater than the vsk it reports.
        /// </summary>
        [WebMethod]
        public byte[] DownloadFile(string mac, string pass, string vsk)
        {
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                // If a telemetri_ayar row matches the MAC and either the password or
                // gonder_update=1, the batch selects UPDATE when that row's firmware_vsk is above
                // the reported vsk and OK otherwise, and logs the same word; with no match it logs
                // an UPDATE ERROR line with tel_id 0 and selects HATA. Example: stored
                // firmware_vsk 12 and vsk 11 gives UPDATE, vsk 12 gives OK.
                string sqlsorgu = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
                // Fixed values are filled in first, then the request values; each Replace swaps
                // every occurrence of its placeholder, including the ones inside the log insert.
                sqlsorgu = sqlsorgu.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                sqlsorgu = sqlsorgu.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                sqlsorgu = sqlsorgu.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                sqlsorgu = sqlsorgu.Replace("{mac}", mac);
                sqlsorgu = sqlsorgu.Replace("{pass}", pass);
                sqlsorgu = sqlsorgu.Replace("{vsk}", vsk);
                // Only the first column of the first row is read; an empty result throws and lands
                // in the catch, which returns the DENIED file.
                string veri = db.GetDataTable_veldedex(sqlsorgu).Rows[0][0].ToString();

                // The firmware image is read from a fixed absolute path into an array sized from
                // the stream length; the length is cast to int, so the file must stay under 2 GB.
                if (veri== "UPDATE")
                {
                    FileStream fs = null;
                    fs = File.Open("C:\\VELDEDEX\\AO_CASHLESS.ino.nodemcu.bin", FileMode.Open, FileAccess.Read);
                    byte[] btBytes = new byte[fs.Length];
                    fs.Read(btBytes, 0, (int)fs.Length);
                    fs.Close();
                    return btBytes;
                }
                else if (veri=="OK")
                {
                    // The files named OK and DENIED are opened by relative path, so they are
                    // resolved against the process's current directory, not the site folder.
                    FileStream fs2 = null;
                    fs2 = File.Open("OK", FileMode.Open, FileAccess.Read);
                    byte[] btBytes2 = new byte[fs2.Length];
                    fs2.Read(btBytes2, 0, (int)fs2.Length);
                    fs2.Close();
                    return btBytes2;
                }
                else
                {
                    FileStream fs = null;
                    fs = File.Open("DENIED", FileMode.Open, FileAccess.Read);
                    byte[] btBytes = new byte[fs.Length];
                    fs.Read(btBytes, 0, (int)fs.Length);
                    fs.Close();
                    return btBytes;
                }
                
            }
            catch (Exception)
            {
                // Any failure above, including Sayi rejecting vsk, ends here; if the DENIED file
                // itself cannot be opened, that exception is not caught and reaches the caller as
                // a SOAP fault.
                FileStream fs = null;
                fs = File.Open("DENIED", FileMode.Open, FileAccess.Read);
                byte[] btBytes = new byte[fs.Length];
                fs.Read(btBytes, 0, (int)fs.Length);
                fs.Close();
                return btBytes;
            }
        }


        /// <summary>
        /// Inserts one otomat_satis row for a sale and answers OK, or HATA if a check or the
        /// database call throws; it does not check that the device exists first.
        /// </summary>
        [WebMethod]
        public string record(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> getirilen = new List<get_ws_login_model>();
            getirilen.Clear();
            try
            {
                // dev_id, sales_id, sira and tl must be numeric because they are placed into the
                // SQL without quotes; tarih and saat are only quote-escaped.
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);

                // The product id and the purchase cost depend on the device's c_tip_id: 0 takes
                // u_id and u_alis_fiyat from cihaz_depo/urunler for that slot, anything else,
                // including a missing device (ISNULL gives 9), takes the drink id from
                // icecek_grup_tanim and sums its recipe cost. A recipe line with gr_tip 2 costs
                // u_alis_fiyat/gr_birim*ihtiyac, e.g. 10/1000*20 = 0.2, other lines
                // u_alis_fiyat*ihtiyac. The sale price is tl/100, so tl 250 stores 2.50.
                string sqlsorgu = @"insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' 

values('" + dev_id + "'," + sales_id + @",0,0,(case when ISNULL((select c_tip_id from cihazlar where cihaz_id=" + dev_id + @"),9)=0 
then 
ISNULL((select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira='" + sira + "'),0)" + @" 
else 
ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id=" + dev_id + ") and sira=" + sira + "),0)" + @" 
end),'" + tarih + "','" + saat + "','" + sira + "',(convert(decimal(18,2)," + tl + @")/100),(case when ISNULL((select c_tip_id from cihazlar where cihaz_id =" + dev_id + @"),9)= 0 
then 
ISNULL((select u_alis_fiyat from urunler where urunler.u_id= (select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira = '" + sira + "')),0)" + @"
else 
(ISNULL((select SUM(CASE WHEN gr_tip = 2 THEN((u_alis_fiyat / gr_birim) * ihtiyac) ELSE(u_alis_fiyat * ihtiyac) END) from icecek, icecek_recete, urunler where urunler.u_id = icecek_recete.u_id and icecek.ic_id = icecek_recete.ic_id and icecek.ic_id = ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id = (select ic_grup_id from cihazlar where cihaz_id =" + dev_id + ") and sira = " + sira + "),0)),0))" + @" 
end),'" + HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";

                // The OUTPUT row is not read here; OK is returned as soon as the call returns
                // without throwing.
                db.cmd_veldedex(sqlsorgu);

                return "OK";



            }
            catch (Exception errorr)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Stores a batch of sales sent as one pre-built VALUES list: veri is first passed through
        /// Fonksiyon.satis_verisi, then logged, then inserted if the device exists.
        /// </summary>
        [WebMethod]
        public string addSaleP(string dev_id, string pass, string veri)
        {
            List<get_ws_login_model> getirilen = new List<get_ws_login_model>();
            getirilen.Clear();
            try
            {
                veri = Fonksiyon.satis_verisi(veri);
                dev_id = Sayi(dev_id);
                // Log-only query run before the main batch; it writes veri to otomat_satis_log and
                // outputs OK, and its result is kept in a variable that is not used afterwards.
                string sqlsorgu0 = @"insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')";

                // With a known cihaz_id the batch logs veri and inserts every row in the VALUES
                // list, each one outputting OK, so the first cell is OK; with an unknown one it
                // logs the data with an HATA: prefix and returns BHATA. The {pass} placeholder
                // does not occur in either template, so pass has no effect on the result.
                string sqlsorgu = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' VALUES {veri}


END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
select 'BHATA'
END";

                // dev_id is replaced before veri is inserted, so {cihaz_id} or {dev_id} text
                // inside veri is not expanded, while {c1}, {c2}, {ip_adres}, {kay_tarih} and
                // {kay_saat} inside it are.
                sqlsorgu = sqlsorgu.Replace("{cihaz_id}", dev_id);
                sqlsorgu = sqlsorgu.Replace("{pass}", pass);
                sqlsorgu = sqlsorgu.Replace("{dev_id}", dev_id);
                // In the copy used for the VALUES list every /ust marker becomes a single quote. A
                // {c1}amount{c2} pair in veri then expands to the last five columns, e.g.
                // {c1}250{c2} becomes (convert(decimal(18, 2), 250) / 100),0,'ip','date','time',
                // giving price 2.50 and cost 0.
                sqlsorgu = sqlsorgu.Replace("{veri}", veri.Replace("/ust", "'"));
                sqlsorgu = sqlsorgu.Replace("{c1}", "(convert(decimal(18, 2), ");
                sqlsorgu = sqlsorgu.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                // Converts the /ust markers that the {c2} expansion just added; they must be
                // turned into quotes before {ip_adres}, {kay_tarih} and {kay_saat} are filled in
                // below.
                sqlsorgu = sqlsorgu.Replace("/ust", "'");
                // The log copy is inserted after the /ust pass, so its /ust markers stay as text
                // and cannot close the surrounding '...' literal; its {c1}/{c2} markers are
                // expanded by the two lines that follow, leaving /ust text around the filled-in
                // values.
                sqlsorgu = sqlsorgu.Replace("{veri1}", veri);
                sqlsorgu = sqlsorgu.Replace("{c1}", "(convert(decimal(18, 2), ");
                sqlsorgu = sqlsorgu.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                sqlsorgu = sqlsorgu.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                sqlsorgu = sqlsorgu.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                sqlsorgu = sqlsorgu.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));

                // Same replacement sequence applied to the log-only query so both batches log
                // identical text.
                sqlsorgu0 = sqlsorgu0.Replace("{cihaz_id}", dev_id);
                sqlsorgu0 = sqlsorgu0.Replace("{pass}", pass);
                sqlsorgu0 = sqlsorgu0.Replace("{dev_id}", dev_id);
                sqlsorgu0 = sqlsorgu0.Replace("{veri}", veri.Replace("/ust","'"));
                sqlsorgu0 = sqlsorgu0.Replace("{c1}", "(convert(decimal(18, 2), ");
                sqlsorgu0 = sqlsorgu0.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                sqlsorgu0 = sqlsorgu0.Replace("/ust", "'");
                sqlsorgu0 = sqlsorgu0.Replace("{veri1}", veri);
                sqlsorgu0 = sqlsorgu0.Replace("{c1}", "(convert(decimal(18, 2), ");
                sqlsorgu0 = sqlsorgu0.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                sqlsorgu0 = sqlsorgu0.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                sqlsorgu0 = sqlsorgu0.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                sqlsorgu0 = sqlsorgu0.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));


                // Runs the log query first; if it throws, the main batch is never sent and the
                // method returns HATA.
                string veri1 = db.GetDataTable_veldedex(sqlsorgu0).Rows[0][0].ToString();

                // Returns OK when the sales were inserted or BHATA for an unknown device; a
                // failure inside the VALUES list throws and gives HATA.
                return db.GetDataTable_veldedex(sqlsorgu).Rows[0][0].ToString();

            }
            catch (Exception errorr)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Records a single sale with its card id and sale type, but only for a device present in
        /// cihazlar, and returns OK, BHATA or HATA.
        /// </summary>
        [WebMethod]
        public string addSale(string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> getirilen = new List<get_ws_login_model>();
            getirilen.Clear();
            try
            {
                // All numeric arguments, including cardId and saleType, are checked because they
                // go into the SQL unquoted; pass is neither checked nor used by the template.
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);
                // The insert uses the same c_tip_id rule as record for the product id and cost.
                // For an unknown device the batch instead writes a text copy of an insert
                // statement to otomat_satis_log, with /ust markers in place of quotes because
                // nothing here converts them, and selects BHATA.
                string sqlsorgu = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},

(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}')
END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
select 'BHATA'
END";

                // {cihaz_id} and {dev_id} both receive the validated device id, used in the
                // existence check and the insert respectively.
                sqlsorgu = sqlsorgu.Replace("{cihaz_id}", dev_id);
                sqlsorgu = sqlsorgu.Replace("{pass}", pass);

                sqlsorgu = sqlsorgu.Replace("{dev_id}", dev_id);
                sqlsorgu = sqlsorgu.Replace("{sales_id}", sales_id);
                sqlsorgu = sqlsorgu.Replace("{saleType}", saleType);
                sqlsorgu = sqlsorgu.Replace("{cardId}", cardId);
                sqlsorgu = sqlsorgu.Replace("{sira}", sira);
                sqlsorgu = sqlsorgu.Replace("{tarih}", tarih);
                sqlsorgu = sqlsorgu.Replace("{saat}", saat);
                // tl is wrapped into a conversion that divides by 100, so tl 250 stores 2.50 here
                // as in record.
                sqlsorgu = sqlsorgu.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");

                sqlsorgu = sqlsorgu.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                sqlsorgu = sqlsorgu.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                sqlsorgu = sqlsorgu.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));

                // The first cell is the OK from the OUTPUT clause or BHATA; any exception gives
                // HATA.
                return db.GetDataTable_veldedex(sqlsorgu).Rows[0][0].ToString();

            }
            catch (Exception errorr)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Inserts a sale without product id or cost and returns a JSON list of the OUTPUT rows,
        /// with the outcome also written to otomat_satis_log.
        /// </summary>
        [WebMethod]
        public string record_json(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_sorgu_model1> getirilen = new List<get_ws_sorgu_model1>();
            getirilen.Clear();
            string sonuc;
            try
            {
                // Here dev_id and sira are only quote-escaped, not checked as numbers, and both
                // are written inside quotes.
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);

                // Unlike the other sale methods, tl is stored as given with no division by 100, so
                // tl 250 stores 250.
                string sqlsorgusatis = "insert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' values('" + dev_id + "'," + sales_id + ",'" + tarih + "','" + saat + "','" + sira + "'," + tl + ",'" + HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";
                int h = 0;

                // Each OUTPUT row adds one entry and sets h to 1, so h records whether at least
                // one row came back.
                foreach (DataRow datasatir3 in db.GetDataTable_veldedex(sqlsorgusatis).Rows)
                {
                    getirilen.Add(new get_ws_sorgu_model1() { veri1 = datasatir3[0].ToString() });
                    h = 1;
                }

                // Writes TAMAM to the log when a row was returned and HATA otherwise.
                if (h == 1)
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
                // The log insert in this catch is not guarded, so if the database is unreachable
                // that second exception reaches the caller.
                db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
            }

            sonuc = "";


            // A successful insert serializes a one-element list holding OK; any failure serializes
            // an empty list.
            return JsonConvert.SerializeObject(getirilen);



        }


        /// <summary>
        /// Returns the device's settings as one text line, or a fixed default line for an unknown
        /// MAC or wrong password, and logs the line together with the reported vsk.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> getirilen = new List<get_ws_login_model>();
            getirilen.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                // Fields are joined with the literal tokens {01} to {17}, which are not replaced
                // in C# and stay in the reply as separators. Date parts come from CONVERT styles
                // 104 (dd.mm.yyyy: year at 7 for 4, month at 4, day at 1) and 8 (hh:mi:ss: hours
                // at 1, minutes at 4, seconds at 7), e.g. 14:05:09 gives 14, 05 and 09. Field 16
                // is firmware_vsk only when it is greater than vsk, otherwise 0; a NULL in any
                // column makes the whole concatenation NULL.
                string sqlsorgu = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
'vend_sales.asmx{17}'+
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
'vend_sales.asmx{17}'+
'0'


END";

                // Each placeholder occurs in both the log insert and the returned select, and
                // Replace fills all of them.
                sqlsorgu = sqlsorgu.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                sqlsorgu = sqlsorgu.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                sqlsorgu = sqlsorgu.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                sqlsorgu = sqlsorgu.Replace("{mac}", mac);
                sqlsorgu = sqlsorgu.Replace("{pass}", pass);
                sqlsorgu = sqlsorgu.Replace("{vsk}", vsk);

                // A NULL concatenation comes back as DBNull, which ToString turns into an empty
                // reply; more than one telemetri_ayar row for the MAC makes the scalar subquery in
                // the log insert fail, giving HATA.
                return db.GetDataTable_veldedex(sqlsorgu).Rows[0][0].ToString();

            }
            catch (Exception errorr)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Same as chk_settings_yeni except that the reply has no serviceName field, so it ends at
        /// separator {16} followed by tel_pass.
        /// </summary>
        [WebMethod]
        public string chk_settings(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> getirilen = new List<get_ws_login_model>();
            getirilen.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                // Identical query to chk_settings_yeni minus the serviceName part, for both the
                // matched and the default line.
                string sqlsorgu = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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

                sqlsorgu = sqlsorgu.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                sqlsorgu = sqlsorgu.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                sqlsorgu = sqlsorgu.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                sqlsorgu = sqlsorgu.Replace("{mac}", mac);
                sqlsorgu = sqlsorgu.Replace("{pass}", pass);
                sqlsorgu = sqlsorgu.Replace("{vsk}", vsk);

                return db.GetDataTable_veldedex(sqlsorgu).Rows[0][0].ToString();

            }
            catch (Exception errorr)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Looks up an RF card by its hex id and returns balance, y_id and name joined by commas;
        /// an unknown card is inserted with a balance of 500 and the reply is HATA.
        /// </summary>
        [WebMethod]
        public string q_rf_kart(string kart_hex, string kart_dec)
        {
            List<get_ws_login_model> getirilen = new List<get_ws_login_model>();
            getirilen.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // kart_hex and kart_dec are concatenated straight into the insert, while
                // {kart_hex} in the lookups is filled by Replace below; both use the escaped
                // values. A card with NULL adi_soyadi is reported with the name ISIMSIZ KART.
                string sqlsorgu = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
SELECT CONVERT(NVARCHAR(20),bakiye)+','+convert(nvarchar(20),y_id)+','+ISNULL(adi_soyadi,'ISIMSIZ KART') from rf_kartlar where kart_hex='{kart_hex}'
END
ELSE
BEGIN
insert into rf_kartlar(kart_hex,kart_dec,y_id,bakiye,adi_soyadi) values('" + kart_hex + @"','" + kart_dec + @"',0,500,'YENİ KART') SELECT 'HATA' END";

                // Only {kart_hex} is a placeholder in this template.
                sqlsorgu = sqlsorgu.Replace("{kart_hex}", kart_hex);

                return db.GetDataTable_veldedex(sqlsorgu).Rows[0][0].ToString();

            }
            catch (Exception errorr)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Registers an RF card if its hex id is new and returns OK, KART TANIMLI when it already
        /// exists, or HATA on failure.
        /// </summary>
        [WebMethod]
        public string record_rf_kart(string kart_hex, string kart_dec)
        {
            List<get_ws_login_model> getirilen = new List<get_ws_login_model>();
            getirilen.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // The insert lists no columns, so the eight values (hex, dec, date, time, IP, 0,
                // 500, name) must match the table's column order.
                string sqlsorgu = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
SELECT 'KART TANIMLI'
END
ELSE
BEGIN
insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + @"','" + kart_dec + @"','" + DateTime.Now.ToString("dd.MM.yyyy") + @"','" + DateTime.Now.ToString("HH:mm:ss") + @"','" + HttpContext.Current.Request.UserHostAddress + @"',0,500,'ISIMSIZ KART') END";

                sqlsorgu = sqlsorgu.Replace("{kart_hex}", kart_hex);

                return db.GetDataTable_veldedex(sqlsorgu).Rows[0][0].ToString();

            }
            catch (Exception errorr)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Charges an RF card for a sale and records the sale, returning the remaining balance as
        /// text, HATA for an unknown card or on failure.
        /// </summary>
        [WebMethod]
        public string sale_rf_kart(string kart_hex, string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> getirilen = new List<get_ws_login_model>();
            getirilen.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                // The balance is reduced by the raw tl while the sale price is stored as tl/100:
                // with tl 250 a balance of 500 becomes 250 and sat_u_fiyat is 2.50. The update
                // runs whatever the current balance, so a charge larger than bakiye leaves it
                // negative.
                string sqlsorgu = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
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

                sqlsorgu = sqlsorgu.Replace("{kart_hex}", kart_hex);
                // {tl} is replaced before the other values, and each Replace fills every
                // occurrence, so the update and the insert get the same amount.
                sqlsorgu = sqlsorgu.Replace("{tl}", tl);

                sqlsorgu = sqlsorgu.Replace("{dev_id}", dev_id);
                sqlsorgu = sqlsorgu.Replace("{sale_id}", sales_id);
                sqlsorgu = sqlsorgu.Replace("{tarih}", tarih);
                sqlsorgu = sqlsorgu.Replace("{saat}", saat);
                sqlsorgu = sqlsorgu.Replace("{sira}", sira);
                sqlsorgu = sqlsorgu.Replace("{host_adres}", HttpContext.Current.Request.UserHostAddress);
                sqlsorgu = sqlsorgu.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                sqlsorgu = sqlsorgu.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));


                // The reply is @kalan, the balance after the update converted to nvarchar(20), or
                // HATA from the ELSE branch.
                return db.GetDataTable_veldedex(sqlsorgu).Rows[0][0].ToString();

            }
            catch (Exception errorr)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Inserts a new RF card with balance 500 without checking for an existing one and returns
        /// a JSON list of the OUTPUT rows, logging the outcome to otomat_satis_log.
        /// </summary>
        [WebMethod]
        public string record_rf_kart_json(string kart_hex, string kart_dec)
        {
            List<get_ws_sorgu_model1> getirilen = new List<get_ws_sorgu_model1>();
            getirilen.Clear();
            string sonuc;
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // Same positional eight-value insert as record_rf_kart, so it also depends on the
                // table's column order.
                string sqlsorgukayit = "insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART')";


                int h = 0;

                // Each OUTPUT row adds an entry and sets h, so h is 1 only if the insert returned
                // a row.
                foreach (DataRow datasatir3 in db.GetDataTable_veldedex(sqlsorgukayit).Rows)
                {
                    getirilen.Add(new get_ws_sorgu_model1() { veri1 = datasatir3[0].ToString() });
                    h = 1;
                }

                // Logs RF KART KAYDEDİLDİ when a row came back and RF KART HATA otherwise; the
                // catch below logs the same failure text without its own guard.
                if (h == 1)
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

            sonuc = "";


            // Returns a one-element list holding OK after a successful insert and an empty list
            // after any failure.
            return JsonConvert.SerializeObject(getirilen);



        }



    }
}
