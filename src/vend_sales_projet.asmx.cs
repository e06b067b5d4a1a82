/*
 * Serves ASMX web methods that vending machines and their telemetry boards call to read settings
 * and firmware, fetch and confirm queued commands, look up card balances and record sales. Each
 * method cleans its string parameters with Tirnak, for values that sit inside SQL quotes, or Sayi,
 * for values pasted bare as numbers. It then fills named placeholders in a T-SQL template by
 * string replacement, adds the caller's host address and the server's current date (dd.MM.yyyy)
 * and time (HH:mm:ss), and runs the batch through the db field. Most methods return the first cell
 * of the resulting table as text and turn an exception into a reply starting with HATA;
 * DownloadFile returns file bytes and the two _json methods return a serialized list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.IO;
using System.Net.Sockets;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// ASMX creates a new instance of this class for each request, so the db field below belongs to
    /// a single call.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class vend_sales_projet : System.Web.Services.WebService
    {
        /// <summary>
        /// Each method hands its finished SQL text to this field and, where a reply is needed,
        /// reads the first cell of the DataTable it gets back.
        /// </summary>
        Fonksiyon db = new Fonksiyon();

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal; for example,
        /// O'Neil becomes O''Neil. Null stays null, and a null value passed to the later
        /// String.Replace calls removes the placeholder, so the query gets ''.
        /// </summary>
        private static string Tirnak(string s)
        {
            return s == null ? null : s.Replace("'", "''");
        }

        /// <summary>
        /// Checks that the text is a plain decimal number before it is pasted unquoted into SQL,
        /// and throws FormatException otherwise; each caller's catch turns that into its error
        /// reply.
        /// </summary>
        private static string Sayi(string s)
        {
            decimal d;
            // Allowed are surrounding spaces, one leading sign and a '.' decimal point under the
            // invariant culture. So ' -12.50 ' passes, while '1,200', '1e3', '12,5', an empty
            // string and null all fail.
            if (!decimal.TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
                throw new FormatException();
            // Returns the caller's text, not the parsed value, so surrounding spaces and the
            // original spelling (such as 007) reach the query unchanged.
            return s;
        }

        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }


        /// <summary>
        /// Returns the firmware image to a device whose stored firmware_vsk is higher than the
        /// version vsk it reports. An up-to-date device gets the contents of a file named OK. A
        /// device that matches no telemetri_ayar row, or any call in which something throws, gets
        /// the contents of a file named DENIED. The SQL batch makes the decision, and each file is
        /// read whole into a byte array.
        /// </summary>
        [WebMethod]
        public byte[] DownloadFile(string mac, string pass, string vsk)
		{
			try
			{
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                // The batch matches on mac_adres plus either tel_pass or gonder_update=1, so a row
                // with gonder_update=1 answers for its mac with any pass. The first SELECT yields
                // UPDATE or OK (stored 14 against vsk 13 gives UPDATE; against 14 it gives OK),
                // and the same verdict is logged. An unmatched device gets a log row with tel_id 0
                // and the text UPDATE ERROR plus mac, pass and vsk, and the batch yields HATA.
                string qry = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}','UPDATE ERROR {mac}_{pass}_{vsk}')
select 'HATA'
END";
                // Each Replace swaps every occurrence of its placeholder, so all copies of {mac}
                // and {vsk} in both branches and in the log text get the same value.
                qry = qry.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				qry = qry.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				qry = qry.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				qry = qry.Replace("{mac}", mac);
                qry = qry.Replace("{pass}", pass);
                qry = qry.Replace("{vsk}", vsk);
                // devm holds the first cell of the returned table: UPDATE, OK or HATA. Any value
                // other than UPDATE or OK, HATA included, falls to the DENIED branch.
                string devm = db.GetDataTable_projet(qry).Rows[0][0].ToString();
				
                if (devm == "UPDATE")
				{
					
					FileStream param_fl = null;
					// The firmware image comes from a fixed absolute path; a buffer of the whole
					// file length is allocated and filled in one Read call.
					param_fl = System.IO.File.Open("C:\\VELDEDEX\\AO_CASHLESS.ino.nodemcu.bin", FileMode.Open, FileAccess.Read);
		           
		            byte[] buffer = new byte[param_fl.Length];
		            param_fl.Read(buffer, 0, (int)param_fl.Length);
					param_fl.Close();
					return buffer;
				}
				else if (devm == "OK")
				{
					FileStream fl2 = null;
					// OK and DENIED are relative paths, so they resolve against the process's
					// current directory rather than the site folder.
					fl2 = System.IO.File.Open("OK", FileMode.Open, FileAccess.Read);
		           
		            byte[] buffer2 = new byte[fl2.Length];
		            fl2.Read(buffer2, 0, (int)fl2.Length);
					fl2.Close();
					return buffer2;
				}
				else
				{
					FileStream fl = null;
					fl = System.IO.File.Open("DENIED", FileMode.Open, FileAccess.Read);

					byte[] buffer = new byte[fl.Length];
					fl.Read(buffer, 0, (int)fl.Length);
					fl.Close();
					return buffer;
				}
			}
			catch (Exception ex)
			{
				// The catch reads the same DENIED file. An error while opening it is not caught
				// again and reaches the caller of the web method.
				FileStream fl = null;
				fl = System.IO.File.Open("DENIED", FileMode.Open, FileAccess.Read);

                byte[] buffer = new byte[fl.Length];
                fl.Read(buffer, 0, (int)fl.Length);
                fl.Close();
				return buffer;
			}
		}

        /// <summary>
        /// Records one sale without card data. satis_tipi and kart_id are fixed at 0, and the price
        /// tl arrives in hundredths and is divided by 100 (250 becomes 2.50). The product id and
        /// unit cost are worked out in SQL from the machine's slot or drink group. Returns OK once
        /// the insert command returns without throwing, and HATA otherwise.
        /// </summary>
        [WebMethod]
        public string record(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
            ws_lsit.Clear();
            try
            {
                // dev_id, sales_id, sira and tl appear unquoted in at least one place in the
                // statement, so they must pass Sayi; tarih and saat appear only inside quotes.
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);
                // For u_id, a machine whose cihazlar.c_tip_id is 0 takes the product stocked in
                // slot sira in cihaz_depo. Any other type, a missing machine included through
                // ISNULL(...,9), takes the drink assigned to sira in its icecek_grup_tanim group,
                // or 0 when nothing matches. sat_u_alis_fiyat follows the same split: the
                // product's u_alis_fiyat, or a recipe sum in which gr_tip 2 lines cost
                // u_alis_fiyat/gr_birim*ihtiyac (40/1000*10 = 0.4) and other lines
                // u_alis_fiyat*ihtiyac (40*10 = 400).
                string qry = "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' " +
                    "\r\n\r\n" +
                    "values('" + dev_id + "'," + sales_id + ",0,0,(case when ISNULL((select c_tip_id from cihazlar where cihaz_id=" + dev_id + "),9" +
                    ")=0 then ISNULL((select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira='" + sira + "'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id=" + dev_id + ") and sira=" + sira + "),0) end),'" + tarih + "','" + saat + "','" + sira + "',(convert(decimal(18,2)," + tl + ")/100),(case when ISNULL((select c_tip_id from cihazlar where cihaz_id =" + dev_id +
                    "),9" +
                    ")= 0 then ISNULL((select u_alis_fiyat from urunler where urunler.u_id= (select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira = '" + sira + "')),0)" +
                    "else (ISNULL((select SUM(CASE WHEN gr_tip = 2 THEN((u_alis_fiyat / gr_birim) * ihtiyac) ELSE(u_alis_fiyat * ihtiyac) END) from icecek, icecek_recete, urunler where urunler.u_id = icecek_recete.u_id and icecek.ic_id = icecek_recete.ic_id and icecek.ic_id = ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id = (select ic_grup_id from cihazlar where cihaz_id =" + dev_id + ") and sira = " + sira + "),0)),0)) end" +
                    "),'" + HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";
                // The OK returned here only reflects that the call did not throw; the statement's
                // OUTPUT 'OK' is not read back.
                db.cmd_veldedex(qry);
                return "OK";
            }
            catch (Exception ex)
            {
                return "HATA";
            }
            
        }
        /// <summary>
        /// Logs and records a set of sales sent as one veri string. veri first passes through
        /// Fonksiyon.satis_verisi; then its /ust markers become single quotes, and its {c1} and
        /// {c2} markers expand into the price conversion plus the host address, date and time
        /// columns. Returns the first cell of the second batch: OK from the insert's OUTPUT when
        /// the device exists, BHATA when it does not, and HATA when anything throws.
        /// </summary>
        [WebMethod]
        public string addSaleP(string dev_id,string pass, string veri)
        {
            List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
            ws_lsit.Clear();
            try
            {
                dev_id = Sayi(dev_id);
                veri = Fonksiyon.satis_verisi(veri);
                // qry writes one log row with OUTPUT 'OK' on every call, whatever the device.
                string qry = "insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')";
                // For a known cihaz_id, the batch logs the processed veri and inserts the rows of
                // {veri} into otomat_satis with OUTPUT 'OK'. Otherwise it logs the text prefixed
                // with HATA: and selects BHATA. {veri} is pasted as the whole VALUES list, so by
                // this point it has to hold complete parenthesised rows in the listed column
                // order.
                string qry2 = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' VALUES {veri}


END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
select 'BHATA'
END";

                qry2 = qry2.Replace("{cihaz_id}", dev_id);
                qry2 = qry2.Replace("{pass}", pass);
                qry2 = qry2.Replace("{dev_id}", dev_id);
                // Step order matters here. {veri} is filled with quotes restored, and then {c1}
                // and {c2} expand. {c2} itself brings /ust markers and {ip_adres}, {kay_tarih} and
                // {kay_saat} placeholders, which the /ust step and the last three replacements
                // then fill. A veri fragment {c1}250{c2} therefore ends as (convert(decimal(18,
                // 2), 250) / 100),0,'host','date','time'.
                qry2 = qry2.Replace("{veri}", veri.Replace("/ust", "'"));
                qry2 = qry2.Replace("{c1}", "(convert(decimal(18, 2), ");
                qry2 = qry2.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                qry2 = qry2.Replace("/ust", "'");
                // {veri1} is filled after the /ust step, so the logged copy keeps its /ust markers
                // and puts no extra quotes inside the '{veri1}' literal. The repeated {c1} and
                // {c2} replacements then expand markers inside that logged copy, and their /ust
                // markers also stay as text.
                qry2 = qry2.Replace("{veri1}", veri);
                qry2 = qry2.Replace("{c1}", "(convert(decimal(18, 2), ");
                qry2 = qry2.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                qry2 = qry2.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                qry2 = qry2.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                qry2 = qry2.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                qry = qry.Replace("{cihaz_id}", dev_id);
                qry = qry.Replace("{pass}", pass);
                qry = qry.Replace("{dev_id}", dev_id);
                qry = qry.Replace("{veri}", veri.Replace("/ust", "'"));
                qry = qry.Replace("{c1}", "(convert(decimal(18, 2), ");
                qry = qry.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                qry = qry.Replace("/ust", "'");
                qry = qry.Replace("{veri1}", veri);
                qry = qry.Replace("{c1}", "(convert(decimal(18, 2), ");
                qry = qry.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                qry = qry.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                qry = qry.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                qry = qry.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));

                // qry runs first, so its log row exists even when qry2 then fails. as1 keeps qry's
                // cell, and only qry2's first cell is returned; a known device therefore gets two
                // log rows per call.
                string as1 = db.GetDataTable_projet(qry).Rows[0][0].ToString();
                return db.GetDataTable_projet(qry2).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }

        }


        /// <summary>
        /// Records a telemetry board's check-in for a device and mac pair and hands back the
        /// command stored for it. Returns the stored komut for an existing pair, or OK for a new
        /// one.
        /// </summary>
        [WebMethod]
        public string telemetri_durum_kaydet(string mac_adres, string dev_id, string tarih, string saat)
        {
            List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
            ws_lsit.Clear();
            try
            {
                mac_adres = Tirnak(mac_adres);
                // dev_id fills the unquoted {cihaz_id}, so it must pass Sayi; the other three
                // values appear only inside quotes.
                dev_id = Sayi(dev_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                // The SELECT runs before the update, so the caller receives the command that was
                // pending. The update then resets komut to OK, so the same command is not handed
                // out on the next call. A first check-in inserts the row with komut OK and returns
                // OK.
                string qry = @"IF EXISTS(select 1 from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}')
BEGIN
SELECT komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
update telemetri_durum set komut='OK',kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END

ELSE BEGIN
SELECT 'OK'
insert into telemetri_durum(mac_adres,cihaz_id,tarih,saat,ip_adres,kay_tarih,kay_saat,komut) values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','{ip_adres}','{kay_tarih}','{kay_saat}','OK')
END";
                qry = qry.Replace("{cihaz_id}", dev_id);
                qry = qry.Replace("{mac_adres}", mac_adres);
                qry = qry.Replace("{tarih}", tarih);
                qry = qry.Replace("{saat}", saat);
                qry = qry.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                qry = qry.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                qry = qry.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                return db.GetDataTable_projet(qry).Rows[0][0].ToString();
            }
        
            catch (Exception ex)
            {
                // Error replies here carry the full exception text after HATA:, unlike the plain
                // HATA of most methods.
                return "HATA:" + ex;
            }

        }

        /// <summary>
        /// Takes the same veri as addSaleP plus a mac_adres, but its batch is a bare select 'OK'.
        /// It returns OK whenever Fonksiyon.satis_verisi and the query do not throw, and HATA
        /// otherwise; this batch inserts nothing.
        /// </summary>
        [WebMethod]
        public string addSaleP_m(string mac_adres,string dev_id, string pass, string veri)
        {
            List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
            ws_lsit.Clear();
            try
            {
				veri = Fonksiyon.satis_verisi(veri);
				string qry2 = @"select 'OK'";

                 qry2 = qry2.Replace("{cihaz_id}", dev_id);
                qry2 = qry2.Replace("{pass}", pass);
                qry2 = qry2.Replace("{dev_id}", dev_id);
                qry2 = qry2.Replace("{veri}", veri.Replace("/ust", "'"));
                qry2 = qry2.Replace("{c1}", "(convert(decimal(18, 2), ");
                qry2 = qry2.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                qry2 = qry2.Replace("/ust", "'");
                qry2 = qry2.Replace("{veri1}", veri);
                qry2 = qry2.Replace("{c1}", "(convert(decimal(18, 2), ");
                qry2 = qry2.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                qry2 = qry2.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                qry2 = qry2.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                qry2 = qry2.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                qry2 = qry2.Replace("{mac_adres}", mac_adres);
				return db.GetDataTable_projet(qry2).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }

        }

        /// <summary>
        /// Records one sale with card and sale type for a device that exists in cihazlar, returning
        /// OK from the insert's OUTPUT. For an unknown device, it writes the would-be insert
        /// statement as text into otomat_satis_log and returns BHATA. HATA comes back when a Sayi
        /// check fails or anything else throws.
        /// </summary>
        [WebMethod]
        public string addSale(string cardId, string saleType,string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
            ws_lsit.Clear();
            try
            {
				// cardId, saleType, dev_id, sales_id, sira and tl are placed bare in the batch, so
				// each must pass Sayi; pass, tarih and saat appear only inside quotes.
				cardId = Sayi(cardId);
				saleType = Sayi(saleType);
				dev_id = Sayi(dev_id);
				pass = Tirnak(pass);
				sales_id = Sayi(sales_id);
				tarih = Tirnak(tarih);
				saat = Tirnak(saat);
				sira = Sayi(sira);
				tl = Sayi(tl);

				// Product id and unit cost use the same c_tip_id split as record. mac_adres is
				// stored as YOK here, whereas addSale_m stores the caller's mac. In the log
				// branch, this method never turns /ust into quotes, so the logged statement text
				// keeps those markers literally.
				string qry2 = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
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
insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
select 'BHATA'
END";

                qry2 = qry2.Replace("{cihaz_id}", dev_id);
                qry2 = qry2.Replace("{pass}", pass);
                qry2 = qry2.Replace("{dev_id}", dev_id);
				qry2 = qry2.Replace("{sales_id}", sales_id);
				qry2 = qry2.Replace("{saleType}", saleType);
				qry2 = qry2.Replace("{cardId}", cardId);
				qry2 = qry2.Replace("{sira}", sira);
				qry2 = qry2.Replace("{tarih}", tarih);
                qry2 = qry2.Replace("{saat}", saat);
                // tl is pasted as an expression that divides by 100, so tl 1250 is stored as
                // 12.50.
                qry2 = qry2.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                
                qry2 = qry2.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                qry2 = qry2.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                qry2 = qry2.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));

                return db.GetDataTable_projet(qry2).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }

        }
		/// <summary>
		/// Works the same as addSale, but stores the caller's mac_adres with the sale and in the
		/// log row for an unknown device.
		/// </summary>
		[WebMethod]
		public string addSale_m(string mac_adres,string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
		{
			List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
			ws_lsit.Clear();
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

				string qry2 = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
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
insert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";

				qry2 = qry2.Replace("{cihaz_id}", dev_id);
				qry2 = qry2.Replace("{pass}", pass);
				qry2 = qry2.Replace("{dev_id}", dev_id);
				qry2 = qry2.Replace("{sales_id}", sales_id);
				qry2 = qry2.Replace("{saleType}", saleType);
				qry2 = qry2.Replace("{cardId}", cardId);
				qry2 = qry2.Replace("{sira}", sira);
				qry2 = qry2.Replace("{tarih}", tarih);
				qry2 = qry2.Replace("{saat}", saat);
				qry2 = qry2.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");

				qry2 = qry2.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				qry2 = qry2.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				qry2 = qry2.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				// {mac_adres} appears only inside quotes, so Tirnak is enough for it.
				qry2 = qry2.Replace("{mac_adres}", mac_adres);
				return db.GetDataTable_projet(qry2).Rows[0][0].ToString();
			}
			catch (Exception ex)
			{
				return "HATA";
			}

		}
		/// <summary>
		/// Sets satis_durum on the telemetri_ayar row for mac_adres. OUTPUT 'OK' yields a row only
		/// for each updated row, so an unknown mac leaves no first row to read. Errors return HATA
		/// followed by the exception text.
		/// </summary>
		[WebMethod]
		public string updateSatisDurum(string mac_adres, string saleType)
		{
			List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
			ws_lsit.Clear();
			try
			{
				mac_adres = Tirnak(mac_adres);
				saleType = Sayi(saleType);

				// saleType is concatenated directly as a bare number, which is why it must pass
				// Sayi; only mac_adres goes through a placeholder.
				string qry2 = @"update telemetri_ayar set satis_durum=" + saleType + " OUTPUT 'OK' where mac_adres='{mac_adres}'";
				qry2 = qry2.Replace("{mac_adres}", mac_adres);

				return db.GetDataTable_projet(qry2).Rows[0][0].ToString();
			}
			catch (Exception ex)
			{
				return "HATA" + ex.ToString();
			}

		}

		/// <summary>
		/// Records a card sale against a member in uyeler and lowers that member's bakiye by the
		/// same amount. The unit cost column is fixed at 0 here. Returns OK from the update's
		/// OUTPUT when a member with uye_id equal to cardId exists.
		/// </summary>
		[WebMethod]
		public string addSaleCard_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
		{
			List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
			ws_lsit.Clear();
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

				// The batch holds two statements. The insert has no OUTPUT, so the OK read back
				// comes from the balance update. {tl} is used in both, so tl 150 stores a price of
				// 1.50 and subtracts 1.50 from bakiye.
				string qry2 = @"
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

update uyeler set bakiye=bakiye-{tl} output 'OK' where uye_id={cardId}";



				qry2 = qry2.Replace("{cihaz_id}", dev_id);
				qry2 = qry2.Replace("{pass}", pass);
				qry2 = qry2.Replace("{dev_id}", dev_id);
				qry2 = qry2.Replace("{sales_id}", sales_id);
				qry2 = qry2.Replace("{saleType}", saleType);
                qry2 = qry2.Replace("{cardId}", cardId);
                qry2 = qry2.Replace("{cardId1}", cardId);
                // A siraeksi of exactly "1" shifts the slot down by one, so sira 5 is recorded and
                // looked up as 4. Convert.ToInt32 needs an integer string: a sira such as 5.0
                // passes Sayi but throws here, giving HATA. Any other siraeksi, null included,
                // keeps sira as sent.
                if(siraeksi == "1")
                {
                    qry2 = qry2.Replace("{sira}", (Convert.ToInt32(sira)-1).ToString());
                }
                else
                {
                    qry2 = qry2.Replace("{sira}", sira);
                }

                qry2 = qry2.Replace("{tarih}", tarih);
				qry2 = qry2.Replace("{saat}", saat);
				qry2 = qry2.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");

				qry2 = qry2.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				qry2 = qry2.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				qry2 = qry2.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				qry2 = qry2.Replace("{mac_adres}", mac_adres);
				return db.GetDataTable_projet(qry2).Rows[0][0].ToString();
			}
			catch (Exception ex)
			{
				return "HATA";
			}

		}
		/// <summary>
		/// Inserts a bare sale with no product, cost, type or card columns, storing tl as sent
		/// without division by 100. The outcome is reported both as a TAMAM or HATA row in
		/// otomat_satis_log and as the JSON returned to the caller.
		/// </summary>
		[WebMethod]
        public string record_json(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_sorgu_model1> ws_lsit = new List<get_ws_sorgu_model1>();
            ws_lsit.Clear();
            try
            {
                // dev_id and sira appear only inside quotes in this statement, so Tirnak is used
                // for them; sales_id and tl are bare and need Sayi.
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                string qry = "insert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' values('" + dev_id + "'," + sales_id + ",'" + tarih + "','" + saat + "','" + sira +
                   "'," + tl + ",'" + HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") +
                   "','" + DateTime.Now.ToString("HH:mm:ss") + "')";
                // i becomes 1 when the insert's OUTPUT returned at least one row, and it decides
                // which log text is written.
                int i = 0;
                foreach (DataRow row in db.GetDataTable_projet(qry).Rows)
                {
                    ws_lsit.Add(new get_ws_sorgu_model1
                    {
                        veri1 = row[0].ToString()
                    });
                    i = 1;
                }

                if (i == 1)
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('TAMAM', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','"
        + HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                else
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','"
	+ HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
            }
            catch (Exception ex)
            {
                // A failed check or insert still leaves a HATA row in the log.
                db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','"
+ HttpContext.Current.Request.UserHostAddress + "','YOK')");
            }

            string qrym = string.Empty;
            // Serializes one entry per row collected from the OUTPUT. After a failure the list is
            // empty and the result is [].
            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_lsit);
        }
        /// <summary>
        /// Builds the configuration string for the board registered under mac and logs the same
        /// string to telemetri_ayar_log. The string holds settings columns, the server's current
        /// date and time, cihaz_id, a firmware version to fetch or 0, serviceName and tel_pass.
        /// These are joined by the literal markers {01} to {17}, which are never replaced in C# and
        /// so stay in the text. An unmatched mac or pass gets a fixed default string whose first
        /// field is -1 and whose cihaz_id is 0, logged with tel_id 0.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni(string mac,string pass,string vsk)
        {
            List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
            ws_lsit.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                // Date and time parts come from GETDATE() in SQL, not from the web server. Style
                // 104 is dd.mm.yyyy, so characters 7-10 give the year, 4-5 the month and 1-2 the
                // day; style 8 is hh:mi:ss, giving hour, minute and second. Field 16 carries
                // firmware_vsk only when it is above vsk (stored 14, sent 12 gives 14), and 0
                // otherwise. Under SQL Server's default null-concatenation setting, a NULL in any
                // concatenated column makes the whole value NULL.
                string qry = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
'vend_sales_projet.asmx{17}'+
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
'vend_sales_projet.asmx{17}'+
'0'


END";
                qry = qry.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                qry = qry.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                qry = qry.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                qry = qry.Replace("{mac}", mac);
                qry = qry.Replace("{pass}", pass);
                qry = qry.Replace("{vsk}", vsk);
                return db.GetDataTable_projet(qry).Rows[0][0].ToString();
            }
        
            catch (Exception ex)
            {
                return "HATA";
            }

        }

        
        /// <summary>
        /// Hands a device the oldest pending command (durum 0) queued for its mac and pass in
        /// telemetri_komut, or '0' when there is none.
        /// </summary>
        [WebMethod]
        public string getCommand( string mac, string pass)
        {
            List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
            ws_lsit.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                // After the SELECT, the update sets durum 1 on the oldest pending command for the
                // mac whose komut is not '2'; it does not filter on tel_pass. A '2' command is
                // therefore returned again on each call while it stays the oldest pending one,
                // until replyCommand moves it to durum 2.
                string qry = @"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0)
BEGIN
select top 1 komut from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 order by tel_kom_id asc
update telemetri_komut set durum=1,tam_tarih='port' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and durum=0 and komut!='2' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END";
                
                qry = qry.Replace("{mac}", mac);              
                qry = qry.Replace("{pass}", pass);
                qry = qry.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));

                return db.GetDataTable_projet(qry).Rows[0][0].ToString();
            }

            catch (Exception ex)
            {
                return "HATA";
            }

        }

        /// <summary>
        /// Confirms a command. When a pending (durum 0) command for mac and pass has exactly the
        /// text reply, the oldest such row is set to durum 2 and the batch yields OK; otherwise it
        /// yields '0'. getCommand only selects durum 0 rows, so this step stops a '2' command from
        /// being handed out again.
        /// </summary>
        [WebMethod]
        public string replyCommand(string mac, string pass, string reply)
        {
            List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
            ws_lsit.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                reply = Tirnak(reply);
                string qry = @"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}')
BEGIN
update telemetri_komut set durum=2,tam_tarih='armut' OUTPUT 'OK' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END";


                qry = qry.Replace("{reply}", reply);
                qry = qry.Replace("{mac}", mac);
                qry = qry.Replace("{pass}", pass);
                qry = qry.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                return db.GetDataTable_projet(qry).Rows[0][0].ToString();
            }

            catch (Exception ex)
            {
                return "HATA";
            }

        }


        /// <summary>
        /// Returns the same settings string as chk_settings_yeni, but the log row also stores
        /// tel_mac, and vsk may be empty.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni_m(string tel_mac,string mac, string pass, string vsk)
        {
            List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
            ws_lsit.Clear();
            try
            {
                tel_mac = Tirnak(tel_mac);
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                // An empty vsk skips Sayi and is replaced by 99 before use, so field 16 then
                // carries firmware_vsk only when it exceeds 99. A null vsk is not equal to "", so
                // it reaches Sayi, which throws and gives HATA.
                if (vsk != "")
                {
                    vsk = Sayi(vsk);
                }
                string qry = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
'vend_sales_projet.asmx{17}'+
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
'vend_sales_projet.asmx{17}'+
'0'


END";
                qry = qry.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                qry = qry.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                qry = qry.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                qry = qry.Replace("{tel_mac_adres}", tel_mac);
                qry = qry.Replace("{mac}", mac);
                qry = qry.Replace("{pass}", pass);
                if(vsk == "")
                {
                    vsk = "99";
                }
                qry = qry.Replace("{vsk}", vsk);
                return db.GetDataTable_projet(qry).Rows[0][0].ToString();
            }

            catch (Exception ex)
            {
                return "HATA";
            }

        }


        /// <summary>
        /// Returns the same reply as chk_settings_yeni without the serviceName field. The values
        /// are joined by {01} to {16}, so tel_pass follows {16} directly and the string has 17
        /// values instead of 18.
        /// </summary>
        [WebMethod]
        public string chk_settings(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
            ws_lsit.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                string qry = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
                qry = qry.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                qry = qry.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                qry = qry.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                qry = qry.Replace("{mac}", mac);
                qry = qry.Replace("{pass}", pass);
                qry = qry.Replace("{vsk}", vsk);
                return db.GetDataTable_projet(qry).Rows[0][0].ToString();
            }

            catch (Exception ex)
            {
                return "HATA";
            }

        }



        /// <summary>
        /// Looks up an RF card by kart_hex and returns bakiye, y_id and the holder name, comma
        /// separated; the name is ISIMSIZ KART when adi_soyadi is NULL. An unknown card is inserted
        /// with y_id 0, bakiye 500 and name YENİ KART, and the call still returns HATA.
        /// </summary>
        [WebMethod]
        public string q_rf_kart(string kart_hex, string kart_dec)
        {
            List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
            ws_lsit.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // kart_hex and kart_dec are concatenated straight into the insert values after
                // Tirnak; only the lookup uses the {kart_hex} placeholder.
                string qry = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
SELECT CONVERT(NVARCHAR(20),bakiye)+','+convert(nvarchar(20),y_id)+','+ISNULL(adi_soyadi,'ISIMSIZ KART') from rf_kartlar where kart_hex='{kart_hex}'
END
ELSE
BEGIN
insert into rf_kartlar(kart_hex,kart_dec,y_id,bakiye,adi_soyadi) values('" + kart_hex + "','" + kart_dec + "',0,500,'YENİ KART') SELECT 'HATA' END";
                qry = qry.Replace("{kart_hex}", kart_hex);
                return db.GetDataTable_projet(qry).Rows[0][0].ToString();
            }

            catch (Exception ex)
            {
                return "HATA";
            }

        }
		/// <summary>
		/// Looks up a member card whose cardhex ends with kartid. Because the match is LIKE
		/// '%kartid', any % and _ in kartid act as wildcards. Returns the balance in hundredths,
		/// the literal {01} and uye_id. When several members match, the first row returned is used;
		/// no match gives HATA.
		/// </summary>
		[WebMethod]
		public string kart_sorgula(string kartid, string mac)
		{
			List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
			ws_lsit.Clear();
			try
			{
				kartid = Tirnak(kartid);
				mac = Tirnak(mac);
				// A bakiye of 0 or less gives '0'. A machine of c_tip_id 1, found through the
				// board's mac, with bakiye exactly 0.45 gives '50'. Otherwise the result is
				// bakiye*100 as a whole number, so 12.34 gives 1234{01} followed by uye_id.
				string qry = @"IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}')
BEGIN
SELECT(case when bakiye < 0 or bakiye = 0 then '0' else 
(case when(select c_tip_id from telemetri_ayar, cihazlar where cihazlar.cihaz_id = telemetri_ayar.cihaz_id and telemetri_ayar.mac_adres = '{macadres}') = 1 and bakiye = 0.45 then '50' else (CONVERT(NVARCHAR(20), convert(decimal(18, 0), bakiye * 100))) end)
end)+'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0') from uyeler where cardhex like '%{kartid}'
END
ELSE
BEGIN
SELECT 'HATA' END";
				qry = qry.Replace("{kartid}", kartid);
				qry = qry.Replace("{macadres}", mac);
				return db.GetDataTable_projet(qry).Rows[0][0].ToString();
			}

			catch (Exception ex)
			{
				return "HATA";
			}

		}
		/// <summary>
		/// Registers an RF card if kart_hex is not yet in rf_kartlar, returning OK from the
		/// insert's OUTPUT; an existing card returns KART TANIMLI.
		/// </summary>
		[WebMethod]
        public string record_rf_kart(string kart_hex, string kart_dec)
        {
            List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
            ws_lsit.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // The insert names no columns, so its eight values must follow rf_kartlar's column
                // order: kart_hex, kart_dec, date, time, host address, 0, 500 and ISIMSIZ KART.
                // q_rf_kart inserts into named columns instead.
                string qry = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
SELECT 'KART TANIMLI'
END
ELSE
BEGIN
insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','"
                    + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" +
                    HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART') END";
                qry = qry.Replace("{kart_hex}", kart_hex);
                return db.GetDataTable_projet(qry).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }

        }


        /// <summary>
        /// Charges an RF card and records the sale. bakiye drops by tl as sent, while the sale row
        /// stores tl/100, so tl 250 lowers the balance by 250 and records 2.50. Returns the
        /// remaining balance as text, or HATA for an unknown card or any exception.
        /// </summary>
        [WebMethod]
        public string sale_rf_kart(string kart_hex, string dev_id,string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> ws_lsit = new List<get_ws_login_model>();
            ws_lsit.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                // dev_id and sira appear only inside quotes in this batch, so Tirnak is used for
                // them, while tl and sales_id are bare and need Sayi.
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                // The balance is read into @kalan after the update, so the returned value already
                // includes this charge.
                string qry = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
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
                qry = qry.Replace("{kart_hex}", kart_hex);
                qry = qry.Replace("{tl}", tl);
                qry = qry.Replace("{dev_id}", dev_id);
                // The template's placeholder is {sale_id}, and it is filled from sales_id.
                qry = qry.Replace("{sale_id}", sales_id);
                qry = qry.Replace("{tarih}", tarih);
                qry = qry.Replace("{saat}", saat);
                qry = qry.Replace("{sira}", sira);

                qry = qry.Replace("{host_adres}", HttpContext.Current.Request.UserHostAddress);
                qry = qry.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                qry = qry.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                return db.GetDataTable_projet(qry).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }

        }

        /// <summary>
        /// Inserts an RF card without first checking for an existing one, using the same positional
        /// values as record_rf_kart. It logs RF KART KAYDEDİLDİ or RF KART HATA depending on
        /// whether the OUTPUT returned a row, and returns the OUTPUT rows as JSON, or [] after a
        /// failure.
        /// </summary>
        [WebMethod]
        public string record_rf_kart_json(string kart_hex, string kart_dec)
        {
            List<get_ws_sorgu_model1> ws_lsit = new List<get_ws_sorgu_model1>();
            ws_lsit.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                string qry = "insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','"
                    + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART')";
                int i = 0;
                foreach (DataRow row in db.GetDataTable_projet(qry).Rows)
                {
                    ws_lsit.Add(new get_ws_sorgu_model1
                    {
                        veri1 = row[0].ToString()
                    });
                    i = 1;
                }

                if (i == 1)
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('RF KART KAYDEDİLDİ', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','"
        + HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                else
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','"
	+ HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
            }
            catch (Exception ex)
            {
                db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','"
+ HttpContext.Current.Request.UserHostAddress + "','YOK')");
            }

            string qrym = string.Empty;
            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_lsit);
        }
    }
}
