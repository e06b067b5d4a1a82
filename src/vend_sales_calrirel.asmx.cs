/*
 * Records vending sales, returns device settings strings, hands out queued commands, serves a
 * firmware file and queries or debits card balances, all as ASMX web methods over one database.
 * Most methods follow the same path: they pass their string arguments through Tirnak (for values
 * that sit inside SQL quotes) or Sayi (for values pasted bare), fill named placeholders in a T-SQL
 * batch with chained string Replace calls, and run the batch through the shared Fonksiyon
 * instance. The reply is the first cell of the first returned row. Most batches use IF EXISTS so
 * that the existence check, the writes and the reply come from one round trip. Every method
 * catches Exception and returns a fixed value instead, usually HATA; DownloadFile sends a fallback
 * file instead.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.ComponentModel;
using System.IO;
using System.Globalization;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// Each public WebMethod below is its own endpoint, and each returns plain strings or bytes.
    /// Callers tell outcomes apart by comparing the reply against values such as OK, HATA, BHATA or
    /// 0.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class vend_sales_calrirel : System.Web.Services.WebService
    {
        /// <summary>
        /// Database helper through which every query in this class runs. ASMX creates a service
        /// object per request, so each call gets its own instance of this field.
        /// </summary>
        Fonksiyon db = new Fonksiyon();

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' literal in T-SQL, and
        /// passes null through unchanged. For example, O'Neil becomes O''Neil, which SQL Server
        /// reads back as O'Neil. Other characters are left as they are.
        /// </summary>
        private static string Tirnak(string s)
        {
            return s == null ? null : s.Replace("'", "''");
        }

        /// <summary>
        /// Validates that the text is a plain invariant-culture decimal and returns the original
        /// string rather than the parsed value. Callers use it for every value that the batches
        /// paste without quotes.
        /// </summary>
        private static string Sayi(string s)
        {
            decimal d;
            // The allowed forms are surrounding whitespace, a leading sign and one decimal point,
            // so " -12.5 " passes. Text such as "1,5", "1e3", an empty string or null fails, and
            // the FormatException is turned into the error reply by each caller's catch.
            if (!decimal.TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
                throw new FormatException();
            // Returning s keeps the caller's exact text, so 007 stays 007 and any surrounding
            // spaces reach the SQL unchanged.
            return s;
        }
        /// <summary>
        /// Returns a constant and touches neither the database nor any file.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }
        /// <summary>
        /// Decides from telemetri_ayar whether the device identified by mac and pass should get new
        /// firmware. vsk is the device's current version number, which is compared with
        /// firmware_vsk. The reply is the bytes of the firmware image for UPDATE, of a file named
        /// OK for OK, and of a file named DENIED otherwise.
        /// </summary>
        [WebMethod]
        public byte[] DownloadFile(string mac, string pass, string vsk)
        {
            try
            {
                // mac and pass are placed inside quotes, while vsk is pasted bare into a >
                // comparison; this is why the two go through different helpers.
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                // A device matches when mac_adres equals mac and either tel_pass equals pass or
                // gonder_update is 1, so with gonder_update set any pass is accepted. For a match
                // the batch selects UPDATE when the stored firmware_vsk is greater than vsk and OK
                // otherwise: a stored 12 with vsk 11 gives UPDATE, and vsk 12 gives OK. It then
                // logs the same verdict. An unknown device gets a log row with tel_id 0 and the
                // reply HATA.
                string query = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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

                // The dots in dd.MM.yyyy are literal, while the colons in HH:mm:ss are the current
                // culture's time separator. No replacement value here introduces another
                // placeholder, so the order of this chain does not change the result.
                query = query.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                query = query.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // UserHostAddress is the address of the client connection as ASP.NET sees it; it
                // is stored in the log row.
                query = query.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                query = query.Replace("{mac}", mac);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{vsk}", vsk);

                // Only the first cell of the first table is read. An empty result makes Rows[0]
                // throw, which leads to the catch and the DENIED file.
                string hata = db.GetDataTable_calrirel(query).Rows[0][0].ToString();

              

                // HATA and any other unexpected value fall through to the final branch.
                if (hata == "UPDATE")
                {
                    FileStream files = null;
                    // Reads the whole image into memory with a single Read call. The length is
                    // cast to int, so the file must stay under 2 GB for this code to work.
                    files = File.Open(@"C:\VELDEDEX\AO_CASHLESS.ino.nodemcu.bin", FileMode.Open, FileAccess.Read);
                    byte[] bytes = new byte[files.Length];
                    files.Read(bytes, 0, (int)files.Length);
                    files.Close();

                    return bytes;
                }
                else if (hata == "OK")
                {
                    FileStream files = null;
                    // This is a relative path, so File.Open resolves it against the process's
                    // current directory, not the application folder; the OK and DENIED files must
                    // exist there.
                    files = File.Open("OK", FileMode.Open, FileAccess.Read);
                    byte[] bytes = new byte[files.Length];
                    files.Read(bytes, 0, (int)files.Length);
                    files.Close();

                    return bytes;
                }
                else
                {
                    FileStream files = null;
                    files = File.Open("DENIED", FileMode.Open, FileAccess.Read);
                    byte[] bytes = new byte[files.Length];
                    files.Read(bytes, 0, (int)files.Length);
                    files.Close();

                    return bytes;
                }




            }
            catch (Exception)
            {

                // Any failure, including a bad vsk or a failed database call, sends the DENIED
                // bytes. If that file cannot be opened either, the exception leaves the method.
                FileStream files = null;
                files = File.Open("DENIED", FileMode.Open, FileAccess.Read);
                byte[] bytes = new byte[files.Length];
                files.Read(bytes, 0, (int)files.Length);
                files.Close();

                return bytes;

            }
           

        }
        /// <summary>
        /// Inserts one sale row with no existence check on the device. It returns OK as soon as the
        /// database command call completes without an exception; the OUTPUT 'OK' row is not read.
        /// </summary>
        [WebMethod]
        public string record(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
             


            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
            try
            {
                // dev_id, sales_id, sira and tl all appear unquoted somewhere in the statement, so
                // all four must pass Sayi. tarih and saat only appear inside quotes.
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);



                // The device's c_tip_id, or 9 when it is missing, picks the lookup. A value of 0
                // takes u_id and the purchase price from cihaz_depo/urunler by slot sira. Any
                // other value takes ic_id from icecek_grup_tanim through the device's ic_grup_id
                // and sums its recipe costs. A recipe line with gr_tip 2 costs
                // u_alis_fiyat/gr_birim*ihtiyac, for example 40/1000*25 = 1.00; other lines cost
                // u_alis_fiyat*ihtiyac. Missing lookups become 0. The sale price is tl/100, so tl
                // 250 stores 2.50.
                string query = @"insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' 

values('" + dev_id + "'," + sales_id + ",0,0,(case when ISNULL((select c_tip_id from cihazlar where cihaz_id=" + dev_id + "),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira='" + sira + "'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id=" + dev_id + ") and sira=" + sira + "),0) end),'" + tarih + "','" + saat + "','" + sira + "',(convert(decimal(18,2)," + tl + ")/100),(case when ISNULL((select c_tip_id from cihazlar where cihaz_id =" + dev_id + ")" +
",9)= 0 then ISNULL((select u_alis_fiyat from urunler where urunler.u_id= (select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira = '" + sira + "')),0)" +
"else (ISNULL((select SUM(CASE WHEN gr_tip = 2 THEN((u_alis_fiyat / gr_birim) * ihtiyac) ELSE(u_alis_fiyat * ihtiyac) END) from icecek, icecek_recete, urunler where urunler.u_id = icecek_recete.u_id and icecek.ic_id = icecek_recete.ic_id and icecek.ic_id = ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id = (select ic_grup_id from cihazlar where cihaz_id =" + dev_id + ") and sira = " + sira + "),0)),0)) end),'" + System.Web.HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";

                db.cmd_veldedex(query);

                // Reached only when the database command raised no exception.
                return "OK";

            }
            catch (Exception)
            {
                // Validation failures from Sayi and database errors both end up here.
                return "HATA";
            }


        }

        /// <summary>
        /// Bulk sale upload. veri carries the VALUES rows for otomat_satis in a compact form that
        /// Fonksiyon.satis_verisi converts first and the Replace chain below expands. The payload
        /// is logged first. The sale insert runs only when dev_id exists in cihazlar, and the reply
        /// is then the insert's OK; for an unknown device the reply is BHATA.
        /// </summary>
        [WebMethod]
        public string addSaleP(string dev_id,string pass, string veri)
        {



            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
            try
            {
                // satis_verisi runs before any other step, and anything it throws becomes HATA.
                veri = Fonksiyon.satis_verisi(veri);
                // dev_id is pasted bare into the IF EXISTS check, so it must be numeric.
                dev_id = Sayi(dev_id);


                // Standalone log insert. Its OUTPUT 'OK' gives the Rows[0] read below a row to
                // find. The fifth column holds YOK, where the _isg variant stores mac_adres.
                string query1 = @"insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')";

                // For a known device the batch logs the payload again and inserts the {veri}
                // VALUES list. OUTPUT 'OK' yields one row per inserted sale, and the first of
                // these is returned. For an unknown device it writes a HATA-prefixed log row and
                // selects BHATA.
                string query = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' VALUES {veri}


END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
select 'BHATA'
END";

                query = query.Replace("{cihaz_id}", dev_id);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{dev_id}", dev_id);
                // The order of this chain matters. {veri} receives the payload with its /ust
                // markers already turned into quotes. Each {c1}…{c2} in it then expands, so
                // {c1}250{c2} becomes a price of 2.50 followed by 0 and /ust-quoted ip, date and
                // time placeholders, and the /ust pass turns those markers into quotes. {veri1} is
                // filled only after that pass, so the logged copy keeps its /ust markers inside
                // the quoted log literal. The last three placeholders fill whatever the {c2}
                // expansions introduced.
                query = query.Replace("{veri}", veri.Replace("/ust","'"));
                query = query.Replace("{c1}", "(convert(decimal(18, 2), ");
                query = query.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                query = query.Replace("/ust", "'");
                query = query.Replace("{veri1}", veri);
                query = query.Replace("{c1}", "(convert(decimal(18, 2), ");
                query = query.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                query = query.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                query = query.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                query = query.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));



               
                // query1 goes through the same chain, so its logged payload has the same form as
                // the copy logged inside query.
                query1 = query1.Replace("{cihaz_id}", dev_id);
                query1 = query1.Replace("{pass}", pass);
                query1 = query1.Replace("{dev_id}", dev_id);
                query1 = query1.Replace("{veri}", veri.Replace("/ust", "'"));
                query1 = query1.Replace("{c1}", "(convert(decimal(18, 2), ");
                query1 = query1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                query1 = query1.Replace("/ust", "'");
                query1 = query1.Replace("{veri1}", veri);
                query1 = query1.Replace("{c1}", "(convert(decimal(18, 2), ");
                query1 = query1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");

                query1 = query1.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                query1 = query1.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                query1 = query1.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));



                // The log reply is not used beyond this read. If that reply had no row, Rows[0]
                // would throw and the sale batch below would never run.
                string okey1 = db.GetDataTable_calrirel(query1).Rows[0][0].ToString();

                // Returns the first OUTPUT row of the sale insert, or BHATA for an unknown device.
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();
                

            }
            catch (Exception)
            {
                return "HATA";
            }


        }
        /// <summary>
        /// Sends the fixed batch select 'OK', so no table is read or written. The reply is OK
        /// unless satis_verisi, the Replace chain or the database call throws, in which case it is
        /// HATA.
        /// </summary>
        [WebMethod]
        public string addSaleP_m(string mac_adres, string dev_id, string pass, string veri)
        {
           


            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
            try
            {
                // The payload is still converted, so a payload that satis_verisi rejects gives
                // HATA even though the batch itself never uses it.
                veri = Fonksiyon.satis_verisi(veri);


                string query = @"select 'OK'";
               
                query = query.Replace("{cihaz_id}", dev_id);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{dev_id}", dev_id);
                query = query.Replace("{veri}", veri.Replace("/ust", "'"));
                query = query.Replace("{c1}", "(convert(decimal(18, 2), ");
                query = query.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                query = query.Replace("/ust", "'");
                query = query.Replace("{veri1}", veri);
                query = query.Replace("{c1}", "(convert(decimal(18, 2), ");
                query = query.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");

                query = query.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                query = query.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                query = query.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                query = query.Replace("{mac_adres}", mac_adres);

                // Returns the single cell of the constant select.
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();


            }
            catch (Exception)
            {
                return "HATA";
            }



        }
        /// <summary>
        /// Works like addSaleP but stores mac_adres in both the log and the sale rows. After the
        /// insert it also changes satis_tipi on card sales. The reply is the insert's first OK,
        /// BHATA for an unknown device, or HATA on any exception.
        /// </summary>
        [WebMethod]
        public string addSaleP_m_isg(string mac_adres, string dev_id, string pass, string veri)
        {
            



            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
            try
            {
                veri = Fonksiyon.satis_verisi(veri);
                // mac_adres only appears inside quotes, while dev_id is pasted bare into the IF
                // EXISTS check.
                mac_adres = Tirnak(mac_adres);
                dev_id = Sayi(dev_id);


                string query1 = @"insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')";
                // After the insert, every otomat_satis row with satis_tipi 5 and a non-zero
                // kart_id is set to satis_tipi 1. That statement has no device or date filter, so
                // it also covers matching rows written by earlier calls and other devices.
                string query = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' VALUES {veri}

update otomat_satis set satis_tipi=1 where kart_id!=0 and satis_tipi=5

END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";

                query = query.Replace("{cihaz_id}", dev_id);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{dev_id}", dev_id);
                query = query.Replace("{veri}", veri.Replace("/ust", "'"));
                query = query.Replace("{c1}", "(convert(decimal(18, 2), ");
                // Here {c2} also appends a quoted {mac_adres}, giving each expanded row the extra
                // value that the mac_adres column in the insert list needs. {mac_adres} itself is
                // filled at the end, after the expansions have introduced it.
                query = query.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                query = query.Replace("/ust", "'");
                query = query.Replace("{veri1}", veri);
                query = query.Replace("{c1}", "(convert(decimal(18, 2), ");
                query = query.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                query = query.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                query = query.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                query = query.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                query = query.Replace("{mac_adres}", mac_adres);



                // query1 is expanded the same way, so both log copies carry the same payload and
                // the same MAC.
                query1 = query1.Replace("{cihaz_id}", dev_id);
                query1 = query1.Replace("{pass}", pass);
                query1 = query1.Replace("{dev_id}", dev_id);
                query1 = query1.Replace("{veri}", veri.Replace("/ust", "'"));
                query1 = query1.Replace("{c1}", "(convert(decimal(18, 2), ");
                query1 = query1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                query1 = query1.Replace("/ust", "'");
                query1 = query1.Replace("{veri1}", veri);
                query1 = query1.Replace("{c1}", "(convert(decimal(18, 2), ");
                query1 = query1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
              

                query1 = query1.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                query1 = query1.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                query1 = query1.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                query1 = query1.Replace("{mac_adres}", mac_adres);



                // The log reply is not used; an empty result would throw here before the sale
                // batch runs.
                string okey1 = db.GetDataTable_calrirel(query1).Rows[0][0].ToString();

                // Returns the first OUTPUT row of the sale insert, or BHATA for an unknown device.
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();
              

            }
            catch (Exception)
            {
                return "HATA";
            }
            

        }
        /// <summary>
        /// Records one sale with an explicit satis_tipi and kart_id when dev_id exists in cihazlar,
        /// replying with the insert's OK. The mac_adres column gets YOK. For an unknown device it
        /// stores a text copy of the insert in otomat_satis_log and replies BHATA.
        /// </summary>
        [WebMethod]
        public string addSale(string cardId, string saleType, string dev_id,string pass, string sales_id, string tarih, string saat, string sira, string tl)
        {
           

            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
            try
            {
                // cardId, saleType, dev_id, sales_id, sira and tl all appear unquoted in the
                // template, so each must pass Sayi; any failure becomes HATA.
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);


                // The u_id and cost lookups follow the same c_tip_id rule as record. The failure
                // branch writes its copy of the insert inside one quoted literal, which is why its
                // quotes are written as /ust. No Replace in this method turns /ust back into
                // quotes, so the stored text keeps the markers.
                string query = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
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

                // {cihaz_id} and {dev_id} both receive the validated dev_id. {tarih} does not
                // touch {kay_tarih} because the brace must come directly before the name, so the
                // two date placeholders stay separate.
                query = query.Replace("{cihaz_id}", dev_id);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{dev_id}", dev_id);
                query = query.Replace("{sales_id}", sales_id);
                query = query.Replace("{saleType}", saleType);
                query = query.Replace("{cardId}", cardId);
                query = query.Replace("{sira}", sira);
                query = query.Replace("{tarih}", tarih);
                query = query.Replace("{saat}", saat);
                // {tl} becomes a decimal expression divided by 100, so tl 199 is stored as 1.99.
                // The same expression text also lands in the failure log copy.
                query = query.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");


                query = query.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                query = query.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                query = query.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
               
                // Returns OK from the insert's OUTPUT, or BHATA for an unknown device.
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();
            }
            catch (Exception)
            {
                return "HATA";
            }
           

        }

        /// <summary>
        /// Same flow as addSale, but mac_adres replaces YOK in both the sale row and the failure
        /// log row.
        /// </summary>
        [WebMethod]
        public string addSale_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
        {
            

            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
            try
            {
                // mac_adres only appears inside quotes; the remaining numeric fields are checked
                // as in addSale.
                mac_adres = Tirnak(mac_adres);
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);

                
                string query = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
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

                query = query.Replace("{cihaz_id}", dev_id);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{dev_id}", dev_id);
                query = query.Replace("{sales_id}", sales_id);
                query = query.Replace("{saleType}", saleType);
                query = query.Replace("{cardId}", cardId);
                query = query.Replace("{sira}", sira);
                query = query.Replace("{tarih}", tarih);
                query = query.Replace("{saat}", saat);
                query = query.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");


                query = query.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                query = query.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                query = query.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // {mac_adres} is filled last. None of the earlier replacement values contains that
                // placeholder, so the position only matters if the template changes.
                query = query.Replace("{mac_adres}", mac_adres);

                // Returns OK from the insert's OUTPUT, BHATA for an unknown device, or HATA from
                // the catch.
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();

            }
            catch (Exception)
            {
                return "HATA";
            }


        }
        /// <summary>
        /// Member-card sale. It inserts the sale and, within the same branch, debits the member's
        /// balance and adds the same amount to their points. siraeksi 1 shifts the slot number down
        /// by one before it is used.
        /// </summary>
        [WebMethod]
        public string addSaleCard_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl,string siraeksi)
        {
           

            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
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


                // The update runs after the insert and uses the same {tl} expression and the same
                // {cardId} as the sale row. With tl 250, bakiye drops by 2.50 and puan rises by
                // 2.50.
                string query = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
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

                query = query.Replace("{cihaz_id}", dev_id);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{dev_id}", dev_id);
                query = query.Replace("{sales_id}", sales_id);
                query = query.Replace("{saleType}", saleType);
                // kart_id does not come from the caller. It is the p_id of the newest
                // log_webservis row, ordered by tarih plus saat, whose first three characters of
                // query_icerik equal the dev_id text and whose query_tipi matches the literal. For
                // a match, a dev_id must appear exactly as those three characters.
                query = query.Replace("{cardId}", "(select top 1 (p_id) from log_webservis where substring(query_icerik,1,3)='"+dev_id+"' and query_tipi='REMOTEME BAKIYE 1' order by convert(datetime,tarih+' '+saat) desc)");
                // The caller's cardId is only written into the failure log copy.
                query = query.Replace("{cardId1}", cardId);
                // Only the exact text "1" shifts the slot; any other value, including null, leaves
                // sira as it is. For example, sira 12 becomes 11. Convert.ToInt32 rejects decimals
                // that Sayi accepted, such as 12.5, and the exception becomes HATA.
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
                query = query.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                query = query.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                query = query.Replace("{mac_adres}", mac_adres);

                // Returns OK from the insert's OUTPUT or BHATA for an unknown device. The balance
                // update adds no row to the result.
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();

            }
            catch (Exception)
            {
                return "HATA";
            }
            

        }
        /// <summary>
        /// Sale against a member's per-category counters. It inserts the sale with the caller's
        /// cardId and then takes one unit from one of tip1 to tip9, chosen by slot number.
        /// </summary>
        [WebMethod]
        public string addSaleCard_m_isg(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
        {
          

            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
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


                // The IF chain stops at its first true test. Slots 1 to 39 decrement tip1 and 40
                // to 59 decrement tip2. The later tests map 60, 61/62, 63, 65, 66, 67 and 69 to
                // tip3 to tip9. Slots outside all of these, such as 64, 68, 70 or 0, change no
                // counter.
                string query = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},
(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

IF ({sira} BETWEEN 1 AND 39) BEGIN update uyeler set tip1-=1 where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 40 AND 59) BEGIN update uyeler set tip2-=1 where uye_id={cardId} END
ELSE IF ({sira}=6 or {sira}=60) BEGIN update uyeler set tip3-=1 where uye_id={cardId} END
ELSE IF ({sira}=61 or {sira}=62) BEGIN update uyeler set tip4-=1 where uye_id={cardId} END
ELSE IF ({sira}=63) BEGIN update uyeler set tip5-=1 where uye_id={cardId} END
ELSE IF ({sira}=65) BEGIN update uyeler set tip6-=1 where uye_id={cardId} END
ELSE IF ({sira}=66) BEGIN update uyeler set tip7-=1 where uye_id={cardId} END
ELSE IF ({sira}=67) BEGIN update uyeler set tip8-=1 where uye_id={cardId} END
ELSE IF ({sira}=69) BEGIN update uyeler set tip9-=1 where uye_id={cardId} END

END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";

                query = query.Replace("{cihaz_id}", dev_id);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{dev_id}", dev_id);
                query = query.Replace("{sales_id}", sales_id);
                query = query.Replace("{saleType}", saleType);
                // Both the sale row and the counter update use the caller's cardId directly.
                query = query.Replace("{cardId}", cardId);
                query = query.Replace("{cardId1}", cardId);
                // The shift happens before the range tests: sira 40 with siraeksi 1 becomes 39, so
                // tip1 is decremented instead of tip2.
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
                query = query.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                query = query.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                query = query.Replace("{mac_adres}", mac_adres);

                // Returns OK from the insert's OUTPUT or BHATA for an unknown device.
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();

            }
            catch (Exception)
            {
                return "HATA";
            }
           

        }
        /// <summary>
        /// Looks up a member by the end of their card code and returns which of the nine counters
        /// are still positive, followed by the member id. Every call, found or not, writes a
        /// log_bakiye_sorgu row with durum 2.
        /// </summary>
        [WebMethod]
        public string kart_sorgula_isg(string kartid, string mac)
        {
            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
            try
            {
                kartid = Tirnak(kartid);
                mac = Tirnak(mac);
                // cardhex LIKE '%…' matches any card code that ends with kartid. The reply is nine
                // 0/1 flags, then the literal {01} and uye_id: for example, only tip1 and tip3
                // positive with id 42 gives 101000000{01}42. The select comes before the insert,
                // so its row is the one returned. If several members match, the first row wins.
                string query = @"IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}')
BEGIN

SELECT 
(case when tip1>0 then '1' else '0' end)+(case when tip2>0 then '1' else '0' end)+(case when tip3>0 then '1' else '0' end)+(case when tip4>0 then '1' else '0' end)+(case when tip5>0 then '1' else '0' end)+(case when tip6>0 then '1' else '0' end)+(case when tip7>0 then '1' else '0' end)+(case when tip8>0 then '1' else '0' end)+(case when tip9>0 then '1' else '0' end)+'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0')
from uyeler where cardhex like '%{kartid}'
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 2)
END
ELSE
BEGIN
SELECT 'HATA'
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 2)

END";

                // {kartid} and {macadres} are both Tirnak-escaped and only appear inside quotes.
                // The log row's date and time come from GETDATE on the server.
                query = query.Replace("{kartid}", kartid);
                query = query.Replace("{macadres}", mac);
                query = query.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);



                // The reply is either the flag string or HATA from the SQL ELSE branch; HATA also
                // comes from the catch.
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();

            }
            catch (Exception)
            {
                return "HATA";
            }


        }
        /// <summary>
        /// Inserts a minimal sale row with no u_id or cost, and replies with the OUTPUT rows as a
        /// JSON array. It also writes a TAMAM or HATA line to otomat_satis_log depending on whether
        /// any row came back.
        /// </summary>
        [WebMethod]
        public string record_json(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
          

            List<get_ws_sorgu_model1> sorgula = new List<get_ws_sorgu_model1>();
            sorgula.Clear();
            try
            {
                // dev_id and sira only appear inside quotes here, so they go through Tirnak rather
                // than Sayi, while sales_id and tl are pasted bare.
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);


                // tl goes in unchanged as sat_u_fiyat.
                string query = @"insert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' values('" + dev_id + "'," + sales_id + ",'" + tarih + "','" + saat + "','" + sira + "'," + tl + ",'" + System.Web.HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";


                // okey becomes 1 if the insert returned at least one OUTPUT row; each row adds one
                // element to the JSON reply.
                int okey = 0;
                foreach (DataRow row in db.GetDataTable_calrirel(query).Rows)
                {
                    sorgula.Add(new get_ws_sorgu_model1() { veri1 = row[0].ToString() });

                    okey = 1;
                }


                if (okey == 1)
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('TAMAM', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                else
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                // A successful call serialises the one OK row as a one-element array.
                return JsonConvert.SerializeObject(sorgula);

            }
            catch (Exception)
            {
                // On any exception the method logs HATA and returns whatever was collected, which
                // is normally an empty array. If this log insert also fails, the exception leaves
                // the method.
                db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");

                return JsonConvert.SerializeObject(sorgula);
            }

        }

        /// <summary>
        /// Returns a device's settings as one delimited string and logs the same string with vsk. A
        /// device matches when mac equals mac_adres and either pass equals tel_pass or
        /// gonder_update is 1.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                // vsk is pasted bare into firmware_vsk>{vsk}, so it must be numeric.
                vsk = Sayi(vsk);
                
                // The literal markers {01} to {17} separate 18 fields: the stored settings, the
                // server date split by style 104 (characters 7–10 year, 4–5 month, 1–2 day), the
                // time split by style 8, cihaz_id, firmware_vsk when it is newer than vsk or else
                // 0, serviceName and tel_pass. No Replace targets the markers, so they reach the
                // device as they are. If several rows share the MAC, the log subquery returns more
                // than one value, SQL Server raises an error, and the reply is HATA.
                string query = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
'vend_sales_calrirel.asmx{17}'+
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
'vend_sales_calrirel.asmx{17}'+
'0'


END";


                // The same settings expression appears twice, once for the log and once for the
                // reply, so both copies must be edited together to keep them identical.
                query = query.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                query = query.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                query = query.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                query = query.Replace("{mac}", mac);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{vsk}", vsk);
                // The string concatenation yields NULL if any column is NULL, and DBNull's
                // ToString gives an empty string. An unknown device instead gets the fixed
                // fallback string, whose first field is -1.
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();

            }
            catch (Exception)
            {
                return "HATA";
            }


        }

        /// <summary>
        /// Hands out the oldest pending command for a device. The reply is komut, or 0 when nothing
        /// with durum 0 matches mac and pass.
        /// </summary>
        [WebMethod]
        public string getCommand(string mac, string pass)
        {
            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                // The select returns the lowest tel_kom_id pending for this mac and pass. The
                // update then marks the lowest pending command for the MAC whose komut is not '2'
                // as durum 1. Commands equal to '2' are never marked here; they stay at durum 0
                // until replyCommand updates them.
                string query = @"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0)
BEGIN
select top 1 komut from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 order by tel_kom_id asc
update telemetri_komut set durum=1,tam_tarih='port' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and durum=0 and komut!='2' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END";

                query = query.Replace("{mac}", mac);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                // The reply is the selected komut or 0; the update adds no row to the result.
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();

            }
            catch (Exception)
            {
                return "HATA";
            }


        }

        /// <summary>
        /// Acknowledges a pending command. The oldest row with durum 0 whose komut equals reply is
        /// set to durum 2, and the OUTPUT returns OK; the reply is 0 when no such row exists.
        /// </summary>
        [WebMethod]
        public string replyCommand(string mac, string pass, string reply)
        {
            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                reply = Tirnak(reply);
                // Matching is on mac, pass and the exact command text together, so a reply that
                // differs in any character leaves the command pending.
                string query = @"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}')
BEGIN
update telemetri_komut set durum=2,tam_tarih='armut' OUTPUT 'OK' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END";

                
                query = query.Replace("{reply}", reply);
                query = query.Replace("{mac}", mac);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                // The reply is OK from the update's OUTPUT, 0 from the ELSE branch, or HATA from
                // the catch.
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();

            }
            catch (Exception)
            {
                return "HATA";
            }


        }

        /// <summary>
        /// Same reply as chk_settings_yeni. In both branches it also stores the tel_mac argument in
        /// the log row's tel_mac_adres column.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni_m(string tel_mac, string mac, string pass, string vsk)
        {


            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
            try
            {
                // tel_mac, mac and pass only appear inside quotes; vsk is pasted bare and must
                // pass Sayi.
                tel_mac = Tirnak(tel_mac);
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                string query = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
'vend_sales_calrirel.asmx{17}'+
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
'vend_sales_calrirel.asmx{17}'+
'0'


END";


                query = query.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                query = query.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                query = query.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                // tel_mac only fills the log column; the settings lookup still uses mac.
                query = query.Replace("{tel_mac_adres}", tel_mac);
                query = query.Replace("{mac}", mac);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{vsk}", vsk);
                // The reply is the 18-field settings string, the fallback string or HATA.
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();

            }
            catch (Exception)
            {
                return "HATA";
            }

        }

        /// <summary>
        /// Same as chk_settings_yeni but without the serviceName field, so the string has 17 fields
        /// separated by {01} to {16}, and the fallback string is shorter to match.
        /// </summary>
        [WebMethod]
        public string chk_settings(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                // vsk must be numeric because the batch compares it bare against firmware_vsk.
                vsk = Sayi(vsk);
                string query = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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


                query = query.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                query = query.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                query = query.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                query = query.Replace("{mac}", mac);
                query = query.Replace("{pass}", pass);
                query = query.Replace("{vsk}", vsk);
                // The reply is the settings string, the fallback string or HATA.
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();

            }
            catch (Exception)
            {
                return "HATA";
            }


        }

        /// <summary>
        /// Returns the balance, y_id and holder name of an RF card as comma-separated text. An
        /// unknown card is created with y_id 0, a balance of 500 and the name YENİ KART, and the
        /// reply is HATA.
        /// </summary>
        [WebMethod]

        public string q_rf_kart(string kart_hex, string kart_dec)
        {


            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);


                // The ELSE branch concatenates the escaped kart_hex and kart_dec directly into the
                // string, while the existence check uses the {kart_hex} placeholder; both receive
                // the same Tirnak output. A null name is shown as ISIMSIZ KART.
                string query = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
SELECT CONVERT(NVARCHAR(20),bakiye)+','+convert(nvarchar(20),y_id)+','+ISNULL(adi_soyadi,'ISIMSIZ KART') from rf_kartlar where kart_hex='{kart_hex}'
END
ELSE
BEGIN
insert into rf_kartlar(kart_hex,kart_dec,y_id,bakiye,adi_soyadi) values('" + kart_hex + "','" + kart_dec + "',0,500,'YENİ KART') SELECT 'HATA' END";

                query = query.Replace("{kart_hex}", kart_hex);
                // The reply is balance,y_id,name for a known card, or HATA both after creating a
                // card and on any exception.
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();


            }
            catch (Exception)
            {
                return "HATA";
            }


        }
        /// <summary>
        /// Registers an RF card unless kart_hex is already present. The reply is KART TANIMLI for
        /// an existing card and OK for a new one.
        /// </summary>
        [WebMethod]
        public string record_rf_kart(string kart_hex, string kart_dec)
        {
            

            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);



                // The insert has no column list, so its eight values fill rf_kartlar in table
                // column order: hex, dec, date, time, client address, 0, 500 and the name.
                // Reordering or adding table columns changes where these values land.
                string query = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
SELECT 'KART TANIMLI'
END
ELSE
BEGIN
insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART') END";

                query = query.Replace("{kart_hex}", kart_hex);
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();


            }
            catch (Exception)
            {
                return "HATA";
            }

        }

        /// <summary>
        /// Charges an RF card for a sale. It subtracts tl from the card's balance, inserts a sale
        /// row and replies with the balance left afterwards, or with HATA for an unknown card.
        /// </summary>
        [WebMethod]
        public string sale_rf_kart(string kart_hex, string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {

           


            List<get_ws_login_model> sorgula = new List<get_ws_login_model>();
            sorgula.Clear();
            try
            {
                // dev_id and sira only appear inside quotes here, so Tirnak is enough; sales_id
                // and tl are pasted bare and must pass Sayi.
                kart_hex = Tirnak(kart_hex);
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);



                // The balance update runs before the sale insert, and the remaining balance is
                // read after both. The insert has no OUTPUT, so the only result row is the select
                // of @kalan. The sale price column stores tl divided by 100.
                string query = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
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

                query = query.Replace("{kart_hex}", kart_hex);
                query = query.Replace("{tl}", tl);
                query = query.Replace("{dev_id}", dev_id);
                // The template names this placeholder {sale_id}, not {sales_id}.
                query = query.Replace("{sale_id}", sales_id);
                query = query.Replace("{tarih}", tarih);
                query = query.Replace("{saat}", saat);
                query = query.Replace("{sira}", sira);
                query = query.Replace("{host_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                query = query.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                query = query.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // The reply is the new balance as text, HATA from the ELSE branch, or HATA from
                // the catch.
                return db.GetDataTable_calrirel(query).Rows[0][0].ToString();


            }
            catch (Exception)
            {
                return "HATA";
            }



        }
        /// <summary>
        /// Inserts an RF card without checking for an existing one and replies with the OUTPUT rows
        /// as a JSON array. It logs RF KART KAYDEDİLDİ when a row came back and RF KART HATA
        /// otherwise.
        /// </summary>
        [WebMethod]
        public string record_rf_kart_json(string kart_hex, string kart_dec)
        {
           

            List<get_ws_sorgu_model1> sorgula = new List<get_ws_sorgu_model1>();
            sorgula.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);



                // This is the same positional eight-value insert as record_rf_kart, so it depends
                // on the same column order in rf_kartlar.
                string query = @"insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART')";


                // okey turns 1 once any OUTPUT row arrives, and each row becomes one element of
                // the reply.
                int okey = 0;
                foreach (DataRow row in db.GetDataTable_calrirel(query).Rows)
                {
                    sorgula.Add(new get_ws_sorgu_model1() { veri1 = row[0].ToString() });

                    okey = 1;
                }


                if (okey == 1)
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('RF KART KAYDEDİLDİ', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                else
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                // A successful insert returns a one-element array holding OK.
                return JsonConvert.SerializeObject(sorgula);

            }
            catch (Exception)
            {
                // If the insert throws, the method logs RF KART HATA and returns the rows
                // collected so far, normally an empty array.
                db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");

                return JsonConvert.SerializeObject(sorgula);
            }

        }

    }
}
