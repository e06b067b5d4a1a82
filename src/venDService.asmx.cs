/*
 * An ASMX web service that vending devices and telemetry units call to check firmware, read their
 * settings, report sales and manage RF card balances. Each web method first cleans its string
 * inputs with Tirnak (which doubles single quotes) or Sayi (which rejects non-numeric text). It
 * then fills a T-SQL template by string replacement with those inputs, the caller's IP address and
 * the current server date and time, and runs the result through the shared Fonksiyon instance db.
 * Most methods reply with the first cell of the first result row and turn any exception into
 * "HATA". DownloadFile instead returns bytes read from disk, and the two _json methods return a
 * JSON list built from every row returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using Newtonsoft.Json;
using System.Globalization;


namespace ws_otomat_uygulama
{
    public class venDService : System.Web.Services.WebService
    {

        /// <summary>
        /// One Fonksiyon per service instance carries every query. GetDataTable_veldedex is used
        /// wherever a reply value is read back, and cmd_veldedex is used for writes whose result is
        /// not read.
        /// </summary>
        Fonksiyon db = new Fonksiyon();

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil. Null stays null, and a later string Replace with a null value removes
        /// the placeholder instead of filling it.
        /// </summary>
        private static string Tirnak(string s)
        {
            return s == null ? null : s.Replace("'", "''");
        }

        /// <summary>
        /// Accepts only text that parses as a decimal under the invariant culture, allowing
        /// surrounding whitespace, a leading sign and a decimal point. Thousands separators and
        /// exponents are rejected, so " -12.5" passes but "1,000" and "1e3" throw, and null also
        /// throws. The original string is returned, not the parsed number, so any surrounding
        /// whitespace stays. The FormatException is caught by each caller's catch block and becomes
        /// that method's error reply.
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
        /// Returns the firmware image when the stored firmware_vsk for this mac is greater than
        /// vsk. For example, a stored 5 with vsk "4" gives UPDATE and the image, while vsk "5"
        /// gives OK. A device matches when pass equals tel_pass or when its gonder_update is 1. In
        /// the second case the pass is not compared.
        /// </summary>
        [WebMethod]
        public byte[] DownloadFile(string mac,string pass,string vsk)
        {
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                // vsk goes into the SQL unquoted, in the comparison ">{vsk}", so it must be
                // numeric rather than quote-escaped.
                vsk = Sayi(vsk);
                // The IF branch selects UPDATE or OK and writes the same word to
                // telemetri_ayar_log. The ELSE branch logs "UPDATE ERROR" followed by the mac,
                // pass and vsk, with tel_id 0, then selects HATA. Either way, the first result set
                // holds the single verdict cell.
                string strsqlVeldeDex="IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))\r\nBEGIN\r\n\r\n\r\nselect \r\n\r\n(case when (select top 1 firmware_vsk from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))>{vsk}\r\nthen \r\n'UPDATE'\r\nelse \r\n'OK'\r\nend)\r\n\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',\r\n(case when (select top 1 firmware_vsk from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))>{vsk}\r\nthen \r\n'UPDATE'\r\nelse \r\n'OK'\r\nend)\r\n)\r\n\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}','UPDATE ERROR {mac}_{pass}_{vsk}')\r\nselect 'HATA'\r\nEND";
                strsqlVeldeDex = strsqlVeldeDex.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strsqlVeldeDex = strsqlVeldeDex.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                strsqlVeldeDex = strsqlVeldeDex.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                strsqlVeldeDex = strsqlVeldeDex.Replace("{mac}", mac);
                strsqlVeldeDex = strsqlVeldeDex.Replace("{pass}", pass);
                strsqlVeldeDex = strsqlVeldeDex.Replace("{vsk}", vsk);

                // Throws if no row comes back. The catch then returns the DENIED file contents.
                string verimac = db.GetDataTable_veldedex(strsqlVeldeDex).Rows[0][0].ToString();
                if (verimac == "UPDATE")
                {
                    System.IO.FileStream fs = null;

                    // The firmware image is read whole into memory from a fixed absolute path. Its
                    // length is converted to Int32 for the Read call.
                    fs = System.IO.File.Open(@"C:\VELDEDEX\AO_CASHLESS.ino.nodemcu.bin", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    byte[] btFile = new byte[fs.Length];
                    fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
                    fs.Close();
                    return btFile;
                }
                else if (verimac == "OK")
                {
                    System.IO.FileStream fs = null;
                    // "OK" here is a relative file path, resolved against the process's current
                    // directory. The reply body is that file's contents, not the text OK.
                    fs = System.IO.File.Open("OK", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    byte[] btFile = new byte[fs.Length];
                    fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
                    fs.Close();
                    return btFile;
                }
                else 
                {
                    // Any verdict other than UPDATE or OK, including HATA for an unknown device,
                    // returns the contents of the DENIED file.
                    System.IO.FileStream fs = null;
                    fs = System.IO.File.Open("DENIED", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    byte[] btFile = new byte[fs.Length];
                    fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
                    fs.Close();
                    return btFile;
                }

                
            }
            catch (Exception ex)
            {
                System.IO.FileStream fs = null;
                fs = System.IO.File.Open("DENIED", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                byte[] btFile = new byte[fs.Length];
                fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
                fs.Close();
                return btFile;

            }
        }

        /// <summary>
        /// Inserts one otomat_satis row without any device password check. It always sets
        /// satis_tipi and kart_id to 0 and always replies "OK" unless an exception occurs. The
        /// result of cmd_veldedex is not examined.
        /// </summary>
        [WebMethod]
        public string record(string dev_id,string sales_id,string tarih,string saat,string sira,string tl)
        {
            try
            {
                // dev_id and sira appear unquoted in subqueries such as cihaz_id= and sira=, so
                // they must be numeric.
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);
                // The price is tl divided by 100, so "250" is stored as 2.50. For a device whose
                // c_tip_id is 0, u_id comes from cihaz_depo for that slot and the cost comes from
                // the product's u_alis_fiyat. Otherwise u_id is the ic_id from the device's drink
                // group for that slot, and the cost is the recipe sum, where gr_tip 2 lines use
                // (u_alis_fiyat/gr_birim)*ihtiyac. ISNULL(...,9) sends a device missing from
                // cihazlar into the drink branch, which yields 0.
                string strsql = "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' " + "\r\n" + "\r\n" +
                        "values('" + dev_id + "'," + sales_id + ",0,0,(case when ISNULL((select c_tip_id from cihazlar where cihaz_id=" + dev_id + "),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira='" + sira + "'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id=" + dev_id + ") and sira=" + sira + "),0) end),'" + tarih + "','" + saat + "','" + sira + "',(convert(decimal(18,2)," + tl + ")/100),(case when ISNULL((select c_tip_id from cihazlar where cihaz_id =" + dev_id + ")," + "9" + ")=" + "0" + " then ISNULL((select u_alis_fiyat from urunler where urunler.u_id =" + "(select u_id from cihaz_depo where cihaz_id = " + dev_id + " and sira = '" + sira + "')),0)else " +
                        "(ISNULL((select SUM(CASE WHEN gr_tip = 2 THEN((u_alis_fiyat / gr_birim) * ihtiyac) ELSE(u_alis_fiyat * ihtiyac) END) " +
                        "from icecek, icecek_recete, urunler where urunler.u_id = icecek_recete.u_id and icecek.ic_id = icecek_recete.ic_id and icecek.ic_id = ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id =" +
                        "(select ic_grup_id from cihazlar where cihaz_id =" + dev_id + ") and sira = " + sira + "),0)),0)) end),'" + HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";
                
                db.cmd_veldedex(strsql);
                return "OK";
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Runs two batches in turn. The first writes veri to otomat_satis_log unconditionally,
        /// even when the password is wrong. The second checks vend_pass. On a match it logs and
        /// inserts the rows in veri. Otherwise it logs with a HATA: prefix and selects BHATA. Only
        /// the second batch's reply is returned: OK from its OUTPUT clause on success, or BHATA on
        /// a bad password.
        /// </summary>
        [WebMethod]
        public string addSaleP(string dev_id, string pass, string veri)
        {
            try
            {
                // veri is reshaped by Fonksiyon.satis_verisi before any placeholder is filled.
                veri = Fonksiyon.satis_verisi(veri);
                dev_id = Sayi(dev_id);
                pass = Tirnak(pass);
                string strsql = @"insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')";

                string strsql1 = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id} and vend_pass='{pass}')
BEGIN
insert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' VALUES {veri}
END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
select 'BHATA'
END";
                strsql1 = strsql1.Replace("{cihaz_id}", dev_id);
                strsql1 = strsql1.Replace("{dev_id}", dev_id);
                strsql1 = strsql1.Replace("{veri}", veri.Replace("/ust", "'"));
                strsql1 = strsql1.Replace("{c1}", "(convert(decimal(18, 2), ");
                strsql1 = strsql1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                // Turns the /ust markers added by the {c2} expansion into quotes within the VALUES
                // copy.
                strsql1 = strsql1.Replace("/ust", "'");
                strsql1 = strsql1.Replace("{pass}", pass);
                strsql1 = strsql1.Replace("{veri1}", veri);
                strsql1 = strsql1.Replace("{c1}", "(convert(decimal(18, 2), ");
                strsql1 = strsql1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                strsql1 = strsql1.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                strsql1 = strsql1.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strsql1 = strsql1.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));

                strsql = strsql.Replace("{cihaz_id}", dev_id);
                strsql = strsql.Replace("{pass}", pass);
                strsql = strsql.Replace("{dev_id}", dev_id);
                strsql = strsql.Replace("{veri}", veri.Replace("/ust", "'"));
                strsql = strsql.Replace("{c1}", "(convert(decimal(18, 2), ");
                strsql = strsql.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                strsql = strsql.Replace("/ust", "'");
                // Same order in the unconditional log batch: veri goes into {veri1}, then {c1} and
                // {c2} expand inside it, and the /ust markers stay as text.
                strsql = strsql.Replace("{veri1}", veri);
                strsql = strsql.Replace("{c1}", "(convert(decimal(18, 2), ");
                strsql = strsql.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                strsql = strsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                strsql = strsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strsql = strsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                string vericik = db.GetDataTable_veldedex(strsql).Rows[0][0].ToString();
                string veri11 = db.GetDataTable_veldedex(strsql1).Rows[0][0].ToString();
                return veri11;
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Inserts one sale for a device whose cihaz_id and vend_pass match. It uses the given
        /// saleType and cardId and derives u_id and cost as record does. On a mismatch, it writes
        /// the would-be insert statement as text to otomat_satis_log and selects BHATA. The reply
        /// is OK from the OUTPUT clause, BHATA, or HATA on an exception.
        /// </summary>
        [WebMethod]
        public string addSale(string cardId, string saleType, string dev_id, string pass,string sales_id,string tarih,string saat,string sira,string tl)
        {
            try
            {
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                pass = Tirnak(pass);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);
                // In the ELSE branch, /ust stands in for quotes inside the logged statement, so
                // the statement can sit inside one quoted log literal. The logged cost column uses
                // only the product-price lookup.
                string strsql = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id} and vend_pass='{pass}')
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
insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
select 'BHATA'
END";
                // {cihaz_id} fills the existence check, and {dev_id} fills the insert and the
                // logged text. Both receive the same numeric dev_id.
                strsql = strsql.Replace("{cihaz_id}", dev_id);
                strsql = strsql.Replace("{pass}", pass);
                    strsql = strsql.Replace("{dev_id}", dev_id);
                    strsql = strsql.Replace("{sales_id}", sales_id);
                    strsql = strsql.Replace("{saleType}", saleType);
                    strsql = strsql.Replace("{cardId}", cardId);
                    strsql = strsql.Replace("{sira}", sira);
                    strsql = strsql.Replace("{tarih}", tarih);
                    strsql = strsql.Replace("{saat}", saat);
                    // Converts the integer amount to currency: "150" becomes (convert(decimal(18,
                    // 2), 150) / 100), which is 1.50. The same expression also appears in the
                    // logged text on a password mismatch.
                    strsql = strsql.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                    strsql = strsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                    strsql = strsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                    strsql = strsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                string vericik = db.GetDataTable_veldedex(strsql).Rows[0][0].ToString();
                return vericik;
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Inserts a reduced sale row with no password check and no satis_tipi, kart_id, u_id or
        /// cost. Unlike record, tl is stored as given, not divided by 100. dev_id and sira are
        /// quote-escaped because they sit inside quoted literals here. The reply is a JSON array
        /// with one element per returned row, e.g. one element whose veri1 is OK.
        /// </summary>
        [WebMethod]
        public string record_json(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {

            List<get_ws_sorgu_model1> users = new List<get_ws_sorgu_model1>();

            users.Clear();


            
                try
                {
                    dev_id = Tirnak(dev_id);
                    sales_id = Sayi(sales_id);
                    tarih = Tirnak(tarih);
                    saat = Tirnak(saat);
                    sira = Tirnak(sira);
                    tl = Sayi(tl);
                    string strsql = "insert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' values('" + dev_id + "'," + sales_id + ",'" + tarih + "','" + saat + "','" + sira + "'," + tl + ",'" + HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";
                    int upr = 0;
                    // The OUTPUT clause returns one row per inserted row. upr records whether at
                    // least one came back, and that decides whether TAMAM or HATA is logged.
                    foreach (DataRow dr in db.GetDataTable_veldedex(strsql).Rows)
                    {
                        users.Add(new get_ws_sorgu_model1() { veri1 = dr[0].ToString() });
                        upr = 1;
                    }
                    if (upr == 1)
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
                    db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }

            return JsonConvert.SerializeObject(users);
        }

        /// <summary>
        /// Returns one settings string for the device, built from telemetri_ayar and the server
        /// clock. The same string is logged to telemetri_ayar_log. A device matches on mac, and on
        /// either tel_pass or gonder_update being 1. An unknown device gets a fixed fallback
        /// string, whose first field is -1, and is logged with tel_id 0.
        /// </summary>
        [WebMethod]
        public string chk_settings(string mac,string pass)
        {
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                // Fields are joined with the literal markers {01} to {15}, which no Replace
                // targets and which reach the caller as written. Style 104 gives dd.mm.yyyy, split
                // into year (7,4), month (4,2) and day (1,2). Style 8 gives hh:mi:ss, split into
                // hour, minute and second. If any concatenated column is NULL, the whole string is
                // NULL, and ToString on DBNull returns an empty reply.
                string strsql = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
BEGIN
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',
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
convert(nvarchar(20),tel_pass)

from telemetri_ayar where mac_adres='{mac}'))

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
convert(nvarchar(20),tel_pass)

from telemetri_ayar where mac_adres='{mac}'

END
ELSE
BEGIN
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',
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
'0'
))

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
'0'


END";


                strsql = strsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strsql = strsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                strsql = strsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                strsql = strsql.Replace("{mac}", mac);
                strsql = strsql.Replace("{pass}", pass);
                string vericik = db.GetDataTable_veldedex(strsql).Rows[0][0].ToString();

                return vericik;
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Looks up an RF card by kart_hex. A known card replies with bakiye, y_id and its name,
        /// comma-joined, or ISIMSIZ KART when the name is NULL. An unknown card is inserted with
        /// y_id 0, balance 500 and the name YENİ KART, and the reply is HATA.
        /// </summary>
        [WebMethod]
        public string q_rf_kart(string kart_hex, string kart_dec)
        {
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                string strsql = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
SELECT CONVERT(NVARCHAR(20),bakiye)+','+convert(nvarchar(20),y_id)+','+ISNULL(adi_soyadi,'ISIMSIZ KART') from rf_kartlar where kart_hex='{kart_hex}'
END
ELSE
BEGIN
insert into rf_kartlar(kart_hex,kart_dec,y_id,bakiye,adi_soyadi) values('"+kart_hex+"','"+kart_dec+"',0,500,'YENİ KART') SELECT 'HATA' END";
                strsql = strsql.Replace("{kart_hex}",kart_hex);
                string vericik = db.GetDataTable_veldedex(strsql).Rows[0][0].ToString();
                return vericik;
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Registers an RF card unless its kart_hex already exists, in which case the reply is KART
        /// TANIMLI. The insert is positional (hex, dec, date, time, ip, 0, 500, name), so it
        /// depends on rf_kartlar's column order. It replies OK from the OUTPUT clause.
        /// </summary>
        [WebMethod]
        public string record_rf_kart(string kart_hex, string kart_dec)
        {
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                string strsql = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
SELECT 'KART TANIMLI'
END
ELSE
BEGIN
insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','"+ DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART') END";
                strsql = strsql.Replace("{kart_hex}", kart_hex);
                string vericik = db.GetDataTable_veldedex(strsql).Rows[0][0].ToString();
                return vericik;
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Charges a known card and records the sale. The balance drops by the raw tl while the
        /// sale price stores tl/100. For example, tl "250" lowers bakiye by 250 and records 2.50.
        /// The reply is the new balance, read back after the update, or HATA when the card is
        /// unknown, in which case no sale is written.
        /// </summary>
        [WebMethod]
        public string sale_rf_kart(string kart_hex, string dev_id,string sales_id,string tarih,string saat, string sira,string tl)
        {
            try
            {
                kart_hex = Tirnak(kart_hex);
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                string strsql = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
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
                strsql = strsql.Replace("{kart_hex}", kart_hex);
                strsql = strsql.Replace("{tl}", tl);
                strsql = strsql.Replace("{dev_id}", dev_id);
                // The template's placeholder is {sale_id}, filled from the sales_id parameter.
                strsql = strsql.Replace("{sale_id}", sales_id);
                strsql = strsql.Replace("{tarih}", tarih);
                strsql = strsql.Replace("{saat}", saat);
                strsql = strsql.Replace("{sira}", sira);
                strsql = strsql.Replace("{host_adres}", HttpContext.Current.Request.UserHostAddress);
                strsql = strsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strsql = strsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                string vericik = db.GetDataTable_veldedex(strsql).Rows[0][0].ToString();
                return vericik;
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Inserts an RF card without checking whether kart_hex already exists. It logs RF KART
        /// KAYDEDİLDİ when the OUTPUT row comes back and RF KART HATA otherwise or on an exception.
        /// It replies with the serialized list, which is empty on failure.
        /// </summary>
        [WebMethod]
        public string record_rf_kart_json(string kart_hex, string kart_dec)
        {

            List<get_ws_sorgu_model1> users = new List<get_ws_sorgu_model1>();

            users.Clear();



            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                string strsql = @"insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART')";
                int upr = 0;
                foreach (DataRow dr in db.GetDataTable_veldedex(strsql).Rows)
                {
                    users.Add(new get_ws_sorgu_model1() { veri1 = dr[0].ToString() });
                    upr = 1;
                }
                if (upr == 1)
                {

                    db.cmd_veldedex("insert into otomat_satis_log values('RF KART KAYDEDİLDİ', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                else
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }

            }
            catch (Exception ex)
            {
                db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
            }

            return JsonConvert.SerializeObject(users);
        }
    }

}
