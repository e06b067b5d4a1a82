/*
 * Serves vending devices and their telemetry units as ASMX web methods. Most methods pass each
 * string parameter through SqlText (quoted text) or SqlNumber (unquoted numbers), build one T-SQL
 * batch, mostly by filling {name} placeholders with string Replace, hand it to the shared db
 * object, and reply with the first cell of the returned table, or with "HATA" when anything
 * throws. Sale methods write otomat_satis rows, and some of them also settle card sales against
 * member balances in uyeler. The kart_sorgula methods answer balance queries and open
 * log_bakiye_sorgu rows, which the card-sale methods later close by setting durum to 1. The
 * settings, command and firmware methods look units up in telemetri_ayar and telemetri_komut by
 * MAC and password, and most of them log each request stamped with server local time and the
 * caller's UserHostAddress.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using ws_otomat_uygulama;
using System.Net.Http;


namespace ws_otomat_uygulama
{
	/// <summary>
	/// Apart from db, the class keeps no state. ASMX creates an instance for each request, so the
	/// methods share nothing in memory and work together only through tables such as otomat_satis,
	/// log_bakiye_sorgu, telemetri_durum and telemetri_komut.
	/// </summary>
	[WebService(Namespace = "http://tempuri.org/")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[System.ComponentModel.ToolboxItem(false)]
	public class vend_sales_allatro : System.Web.Services.WebService
	{
		/// <summary>
		/// Every method uses this for database access. GetDataTable_allatro is called where the
		/// first cell of the returned table becomes the reply, and cmd_veldedex where no result is
		/// read.
		/// </summary>
		Fonksiyon db = new Fonksiyon();

		/// <summary>
		/// Doubles each single quote so the value can sit inside a '...' literal of the built
		/// batch; for example, ab'c becomes ab''c. Null is returned as null, and string.Replace
		/// with a null replacement removes the placeholder instead of filling it.
		/// </summary>
		private static string SqlText(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Guards values that are spliced into the SQL without quotes. It only checks the text and
		/// returns the original string unchanged, so "1e3" passes and enters the batch as 1e3.
		/// </summary>
		private static string SqlNumber(string value)
		{
			// Null or empty passes through. In an unquoted slot this leaves nothing between the
			// commas or after an operator, which is not valid T-SQL at that position.
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			decimal number;
			// NumberStyles.Float allows a sign, a decimal point, an exponent and surrounding white
			// space, but no thousands separator. Under the invariant culture, "12.5" passes and
			// "12,5" fails.
			if (!decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				// The web method's own catch turns this exception into its error reply, so a bad
				// number stops the request before any SQL is built.
				throw new FormatException("Sayısal değer bekleniyor");
			}
			return value;
		}

		[WebMethod]
		public string HelloWorld()
		{
			return "Hello World";
		}
		/// <summary>
		/// Returns firmware bytes to a telemetry unit. The batch yields 'UPDATE', 'OK' or 'HATA',
		/// and the method answers with the firmware image, the file named OK or the file named
		/// DENIED. OK and DENIED are opened by relative path, so they resolve against the process's
		/// current directory.
		/// </summary>
		[WebMethod]
		public Byte[] DownloadFile(string mac,string pass,string vsk)
		{
			try
			{
				mac = SqlText(mac);
				pass = SqlText(pass);
				// mac and pass go into the batch as quoted text, while vsk is compared unquoted
				// with firmware_vsk, which is why vsk needs the numeric check.
				vsk = SqlNumber(vsk);

				// A unit is accepted when telemetri_ayar has its MAC together with either the
				// stored tel_pass or gonder_update=1. For an accepted unit, firmware_vsk is
				// compared with the sent vsk: stored 12 against sent 10 gives 'UPDATE', while sent
				// 12 or 13 gives 'OK', and the same verdict is logged under the unit's tel_id. A
				// rejected unit gets a log row with tel_id 0 whose text holds the MAC and vsk
				// around a *** marker, and 'HATA' is selected.
				string lsql = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values(0,'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}','UPDATE ERROR {mac}_***_{vsk}')
select 'HATA'
END";

				// Placeholders are filled only after escaping. The date and time come from the web
				// server's clock in dd.MM.yyyy and HH:mm:ss, the text format every method here
				// stores in kay_tarih and kay_saat.
				lsql = lsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql = lsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql = lsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql = lsql.Replace("{mac}", mac);
				lsql = lsql.Replace("{pass}", pass);
				lsql = lsql.Replace("{vsk}", vsk);

				// Only the first cell of the first row is read. An empty table makes Rows[0]
				// throw, and the catch below answers with DENIED.
				string label = db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

				// The image is read into one array sized from the stream length, and then the
				// stream is closed.
				if (label == "UPDATE")
				{
					FileStream fs = null;
					fs = System.IO.File.Open("C:\\VELDEDEX\\AO_CASHLESS.ino.nodemcu.bin", FileMode.Open, FileAccess.Read);
					Byte[] btFile = new Byte[fs.Length];
					fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
					fs.Close();
					return btFile;
				}
				else if (label == "OK")
				{
					FileStream fs = null;
					fs = System.IO.File.Open("OK", FileMode.Open, FileAccess.Read);
					Byte[] btFile = new Byte[fs.Length];
					fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
					fs.Close();
					return btFile;
				}
				else
				{
					// 'HATA' and any other verdict both fall through to the DENIED content.
					FileStream fs = null;
					fs = System.IO.File.Open("DENIED", FileMode.Open, FileAccess.Read);
					Byte[] btFile = new Byte[fs.Length];
					fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
					fs.Close();
					return btFile;
				} 
			}
			catch (Exception)
			{

				// Any exception, including a vsk rejected by SqlNumber, ends here. If DENIED
				// itself cannot be opened, the exception leaves the method as a service fault.
				FileStream fs = null;
				fs = System.IO.File.Open("DENIED", FileMode.Open, FileAccess.Read);
				Byte[] btFile = new Byte[fs.Length];
				fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
				fs.Close();
				return btFile;

			}
			
			
		}
		/// <summary>
		/// Stores one plain sale with satis_tipi 0 and kart_id 0, and replies "OK" once
		/// cmd_veldedex returns, or "HATA" if checking or the call throws. The price arrives in
		/// hundredths: tl "250" is stored as convert(decimal(18,2),250)/100 = 2.50.
		/// </summary>
		[WebMethod]
		public string record(string dev_id,string sales_id,string tarih,string saat,string sira,string tl)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				// All inputs are checked before the SQL is built, so a non-numeric dev_id,
				// sales_id, sira or tl ends in "HATA" with nothing written.
				dev_id = SqlNumber(dev_id);
				sales_id = SqlNumber(sales_id);
				tarih = SqlText(tarih);
				saat = SqlText(saat);
				sira = SqlNumber(sira);
				tl = SqlNumber(tl);

				// u_id and the cost sat_u_alis_fiyat depend on the device type. For c_tip_id 0,
				// the slot sira is looked up in cihaz_depo, and that product's u_alis_fiyat is the
				// cost. For any other type, or an unknown device (ISNULL to 9), the slot's drink
				// in the device's icecek_grup_tanim group is used, and its recipe is summed: a
				// gr_tip 2 ingredient costs u_alis_fiyat/gr_birim*ihtiyac (40/1000*8 = 0.32), any
				// other costs u_alis_fiyat*ihtiyac (2*3 = 6). Lookups that find nothing fall back
				// to 0.
				string lsql = "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' \r\n\r\n" +
					"values('"+ dev_id +"',"+ sales_id + ",0,0,(case when ISNULL((select c_tip_id from cihazlar where cihaz_id="+ dev_id + "),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id="+ dev_id + " and sira='"+ sira + "'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id="+ dev_id + ") and sira="+ sira + "),0) end),'"+ tarih + "','"+ saat + "','"+ sira + "',(convert(decimal(18,2),"+ tl + ")/100),(case when ISNULL((select c_tip_id from cihazlar where cihaz_id =" + dev_id + ")," +
					"9) = 0 then ISNULL((select u_alis_fiyat from urunler where urunler.u_id = (select u_id from cihaz_depo where cihaz_id="+ dev_id + " and sira = '"+ sira + "'))," +
					"0) else (ISNULL((select SUM(CASE WHEN gr_tip = 2 THEN((u_alis_fiyat / gr_birim) * ihtiyac) ELSE(u_alis_fiyat * ihtiyac) END) " +
					"from icecek, icecek_recete, urunler where urunler.u_id = icecek_recete.u_id and icecek.ic_id = icecek_recete.ic_id and icecek.ic_id = ISNULL((select ic_id from icecek_grup_tanim " +
					"where ic_grup_id = (select ic_grup_id from cihazlar where cihaz_id ="+ dev_id + ") and sira = "+ sira + "), 0)),0)) end),'"+ HttpContext.Current.Request.UserHostAddress +"','"+ DateTime.Now.ToString("dd.MM.yyyy") +"'," +
					"'"+ DateTime.Now.ToString("HH:mm:ss") +"')";

				db.cmd_veldedex(lsql);
				return "OK";

			}
			catch (Exception)
			{

				
				return "HATA";
			}		
		}
		/// <summary>
		/// Records one status report from a device. OUTPUT 'OK' on the insert makes the reply 'OK'
		/// when the row is added; any exception, or an empty table, gives 'HATA'.
		/// </summary>
		[WebMethod]
		public string addState(string mac_adres,string dev_id,string pass,string tarihSaat,string durumTipi,string durum)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				mac_adres = SqlText(mac_adres);
				dev_id = SqlNumber(dev_id);
				pass = SqlText(pass);
				tarihSaat = SqlText(tarihSaat);
				durumTipi = SqlNumber(durumTipi);
				durum = SqlNumber(durum);

				// dev_id, durumTipi and durum are written unquoted, so they must pass SqlNumber.
				// mac_adres, pass and tarihSaat are stored as sent, with their quotes doubled.
				// kay_tarih and kay_saat record the server's receive time beside the device's own
				// tarihSaat.
				string lsql = "insert into otomat_durum(mac_adres,cihaz_id,pass,tarihSaat,kay_tarih,kay_saat,durumTipi,durum) output 'OK' values('" + mac_adres + "'," + dev_id + ",'" + pass + "','" + tarihSaat + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'," + durumTipi + "," + durum + ")";

				

				return db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}
		/// <summary>
		/// Records a batch of sales sent as one payload, veri, which is first reshaped by
		/// Fonksiyon.satis_verisi. Two batches are built from it: lsql only logs the payload, and
		/// lsql3 logs it again and inserts the sales if the device exists. The reply is the first
		/// cell of lsql3: 'OK' from the OUTPUT on the sale insert, 'BHATA' for an unknown device,
		/// or 'HATA' on any exception.
		/// </summary>
		[WebMethod]
		public string addSaleP(string dev_id, string pass,string veri)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				veri = Fonksiyon.satis_verisi(veri);
				dev_id = SqlNumber(dev_id);
				pass = SqlText(pass);

				// OUTPUT 'OK' gives this log-only insert a result row to read.
				string lsql = @"insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')";

				// The VALUES list is the payload itself, so after expansion veri must be one or
				// more parenthesised tuples in the 13-column order listed. When cihaz_id is not in
				// cihazlar, the payload is logged with a HATA: prefix, nothing is inserted, and
				// 'BHATA' is selected.
				string lsql3 = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' VALUES {veri}


END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
select 'BHATA'
END";

				lsql3 = lsql3.Replace("{cihaz_id}", dev_id);
				lsql3 = lsql3.Replace("{pass}", pass);
				lsql3 = lsql3.Replace("{dev_id}", dev_id);
				// In the payload, /ust marks a single quote. Only this {veri} copy, which becomes
				// the VALUES list, has the markers turned into real quotes.
				lsql3 = lsql3.Replace("{veri}", veri.Replace("/ust","'"));
				// The tail of a tuple from sat_u_fiyat on can be sent as {c1}amount{c2}. For
				// example, {c1}250{c2} expands to (convert(decimal(18, 2), 250) /
				// 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust, which fills
				// the price as 2.50, the cost with 0, and the last three columns with placeholders
				// that are filled further down.
				lsql3 = lsql3.Replace("{c1}","(convert(decimal(18, 2), ");
				lsql3 = lsql3.Replace("{c2}",") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
				// This runs after the {c2} expansion, so the /ust markers that {c2} introduces
				// also become quotes. It runs before {veri1} is filled, so the logged copy keeps
				// the payload's markers as text.
				lsql3 = lsql3.Replace("/ust", "'");




				// The log copy is the raw payload with its quotes doubled, so the whole payload
				// sits inside one string literal of the log insert.
				lsql3 = lsql3.Replace("{veri1}", SqlText(veri));
				
				lsql3 = lsql3.Replace("{c1}","(convert(decimal(18, 2), ");
				lsql3 = lsql3.Replace("{c2}",") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
				// These are filled last, so they also cover the {ip_adres}, {kay_tarih} and
				// {kay_saat} placeholders that each {c2} expansion produced.
				lsql3 = lsql3.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql3 = lsql3.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql3 = lsql3.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				


				// lsql goes through the same steps in the same order, so its {veri1} log text
				// matches the one in lsql3.
				lsql = lsql.Replace("{cihaz_id}", dev_id);
				lsql = lsql.Replace("{pass}", pass);
				lsql = lsql.Replace("{dev_id}", dev_id);
				lsql = lsql.Replace("{veri}", veri.Replace("/ust", "'"));
				lsql = lsql.Replace("{c1}", "(convert(decimal(18, 2), ");
				lsql = lsql.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
				lsql = lsql.Replace("/ust", "'");




				lsql = lsql.Replace("{veri1}", SqlText(veri));
				

				lsql = lsql.Replace("{c1}", "(convert(decimal(18, 2), ");
				lsql = lsql.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
				lsql = lsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql = lsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql = lsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));



				// The log-only batch runs first, so the payload is already in otomat_satis_log if
				// the guarded batch then throws.
				string lsq3 = db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

				// The sale insert is the first statement in lsql3 that returns rows, which is why
				// 'OK' is what is read back on success.
				return db.GetDataTable_allatro(lsql3).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}
		/// <summary>
		/// Handles the payload the same way as addSaleP, but adds the caller's MAC to both log rows
		/// and, through {c2}, as a 14th mac_adres column in every sale tuple. After inserting, the
		/// batch removes duplicates and settles pending card sales against each member's
		/// bakiye_adet counter.
		/// </summary>
		[WebMethod]
		public string addSaleP_limit_m(string mac_adres, string dev_id,string pass,string veri)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				veri = Fonksiyon.satis_verisi(veri);
				mac_adres = SqlText(mac_adres);
				dev_id = SqlNumber(dev_id);
				pass = SqlText(pass);

				string lsql = @"insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')";

					// The order of statements matters. The delete removes only the highest
					// satis_id from each group sharing oto_id, kart_id, tarih, saat and sira, so
					// three identical rows drop to two per run. Then every pending card sale in
					// the table (kart_id not 0, satis_tipi 0), not just this payload, is summed
					// per card: bakiye_adet falls and puan rises by the sum, so pending 1.50 and
					// 2.00 take 10 to 6.50. The card's log_bakiye_sorgu rows get durum 1. Only
					// then are the sales marked satis_tipi 1, so a later call cannot charge them
					// again, and counters below zero are reset to 0.
					string lsql3 = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' VALUES {veri}


delete from otomat_satis where satis_id in (
Select MAX(satis_id) as ID
From otomat_satis
Group By oto_id,kart_id,tarih,saat,sira Having Count (oto_id) > 1
)


UPDATE uyeler 
SET bakiye_adet = bakiye_adet-Osatis.sat_u_fiyat, 
    puan = puan+Osatis.sat_u_fiyat
FROM (
    SELECT sum(sat_u_fiyat) as sat_u_fiyat,kart_id
    FROM otomat_satis where kart_id!=0 and satis_tipi=0 group by kart_id) AS Osatis
WHERE 
    uyeler.uye_id= Osatis.kart_id

UPDATE log_bakiye_sorgu 
SET durum = 1    
FROM (
    SELECT kart_id
    FROM otomat_satis where kart_id!=0 and satis_tipi=0 group by kart_id) AS Osatis
WHERE 
    log_bakiye_sorgu.cardhex=(select cardhex from uyeler where uyeler.uye_id=Osatis.kart_id) 

	update otomat_satis set satis_tipi=1 where kart_id!=0 and satis_tipi=0


update uyeler set bakiye_adet=0 where bakiye_adet<0

END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";

				lsql3 = lsql3.Replace("{cihaz_id}", dev_id);
				lsql3 = lsql3.Replace("{pass}", pass);
				lsql3 = lsql3.Replace("{dev_id}", dev_id);
				lsql3 = lsql3.Replace("{veri}", veri.Replace("/ust", "'"));
				lsql3 = lsql3.Replace("{c1}", "(convert(decimal(18, 2), ");
				// The {c2} expansion here ends with a quoted {mac_adres}, which supplies the 14th
				// column.
				lsql3 = lsql3.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
				lsql3 = lsql3.Replace("/ust", "'");
				lsql3 = lsql3.Replace("{veri1}", SqlText(veri));
				lsql3 = lsql3.Replace("{c1}", "(convert(decimal(18, 2), ");
				lsql3 = lsql3.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
				lsql3 = lsql3.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql3 = lsql3.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql3 = lsql3.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				// {mac_adres} is filled after {c2}, so the MAC placeholder that {c2} adds to each
				// tuple is replaced as well.
				lsql3 = lsql3.Replace("{mac_adres}", mac_adres);


				lsql = lsql.Replace("{cihaz_id}", dev_id);
				lsql = lsql.Replace("{pass}", pass);
				lsql = lsql.Replace("{dev_id}", dev_id);
				lsql = lsql.Replace("{veri}", veri.Replace("/ust", "'"));
				lsql = lsql.Replace("{c1}", "(convert(decimal(18, 2), ");
				lsql = lsql.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
				lsql = lsql.Replace("/ust", "'");
				lsql = lsql.Replace("{veri1}", SqlText(veri));
				lsql = lsql.Replace("{c1}", "(convert(decimal(18, 2), ");
				lsql = lsql.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
				lsql = lsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql = lsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql = lsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql = lsql.Replace("{mac_adres}", mac_adres);



				string lsq3 = db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

				return db.GetDataTable_allatro(lsql3).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}
		/// <summary>
		/// Heartbeat from a telemetry unit that also delivers one pending command. If
		/// telemetri_durum has a row for the device id and MAC, the stored komut is selected first
		/// and then reset to 'OK' along with the new status and times, so a command is handed out
		/// on one call only. A first call selects 'OK' and creates the row. Both paths append a
		/// telemetri_durum_log row, and the reply is the first selected cell.
		/// </summary>
		[WebMethod]
		public string telemetri_durum_kaydet(string mac_adres, string dev_id, string mdbDurum, string tarih, string saat)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				mac_adres = SqlText(mac_adres);
				dev_id = SqlNumber(dev_id);
				mdbDurum = SqlNumber(mdbDurum);
				tarih = SqlText(tarih);
				saat = SqlText(saat);

				// mdbDurum is quoted in the update but unquoted in the inserts, hence SqlNumber.
				// Both inserts are positional, with komut 'OK' placed just before mdbDurum.
				string lsql = "IF EXISTS(select 1 from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}')\r\nBEGIN\r\nSELECT komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'\r\nupdate telemetri_durum set komut='OK',kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}',mdbDurum='{mdbDurum}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'\r\ninsert into telemetri_durum_log values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','{ip_adres}','{kay_tarih}','{kay_saat}','OK',{mdbDurum})\r\nEND\r\n\r\nELSE BEGIN\r\nSELECT 'OK'\r\ninsert into telemetri_durum_log values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','{ip_adres}','{kay_tarih}','{kay_saat}','OK',{mdbDurum})\r\ninsert into telemetri_durum values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','{ip_adres}','{kay_tarih}','{kay_saat}','OK',{mdbDurum})\r\nEND";


				lsql = lsql.Replace("{cihaz_id}", dev_id);
				lsql = lsql.Replace("{mac_adres}", mac_adres);
				lsql = lsql.Replace("{mdbDurum}", mdbDurum);
				
				lsql = lsql.Replace("{tarih}", tarih);
				lsql = lsql.Replace("{saat}", saat);
				lsql = lsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql = lsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql = lsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));

				return db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

			}
			catch (Exception ex)
			{


				// Unlike the other methods, the error reply carries the exception text after
				// 'HATA:'.
				return "HATA:"+ex;
			}
		}


		/// <summary>
		/// Handles payload sales with a MAC as addSaleP_limit_m does, but settles against the
		/// member's money balance, bakiye, instead of bakiye_adet, and has no duplicate delete.
		/// Before settling, it rewrites the prices of some rows that were already settled.
		/// </summary>
		[WebMethod]
		public string addSaleP_m(string mac_adres, string dev_id, string pass, string veri)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				veri = Fonksiyon.satis_verisi(veri);
				mac_adres = SqlText(mac_adres);
				dev_id = SqlNumber(dev_id);
				pass = SqlText(pass);

				string lsql = @"insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')";

				// The two rewrites touch only rows already marked satis_tipi 1 on devices with
				// c_tip_id 1 and f_id 282, 284 or 285: 0.50 becomes 0.35 and 1 becomes 0.85.
				// Pending card rows are then summed at their stored price, deducted from bakiye
				// and added to puan. Their cards' log rows get durum 1, the rows are marked
				// satis_tipi 1, and negative balances are reset to 0. A row marked in this run is
				// therefore rewritten only on a later call that reaches this batch.
				string lsql3 = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' VALUES {veri}



update otomat_satis set sat_u_fiyat=0.35 where  oto_id in (select cihaz_id from cihazlar where c_tip_id=1 and f_id in (282,285,284)) and sat_u_fiyat=0.50 and satis_tipi=1
update otomat_satis set sat_u_fiyat=0.85 where  oto_id in (select cihaz_id from cihazlar where c_tip_id=1 and f_id in (282,285,284)) and sat_u_fiyat=1 and satis_tipi=1

UPDATE uyeler 
SET bakiye = bakiye-Osatis.sat_u_fiyat, 
    puan = puan+Osatis.sat_u_fiyat
FROM (
    SELECT sum(sat_u_fiyat) as sat_u_fiyat,kart_id
    FROM otomat_satis where kart_id!=0 and satis_tipi=0 group by kart_id) AS Osatis
WHERE 
    uyeler.uye_id= Osatis.kart_id

UPDATE log_bakiye_sorgu 
SET durum = 1    
FROM (
    SELECT kart_id
    FROM otomat_satis where kart_id!=0 and satis_tipi=0 group by kart_id) AS Osatis
WHERE 
    log_bakiye_sorgu.cardhex=(select cardhex from uyeler where uyeler.uye_id=Osatis.kart_id) 

	update otomat_satis set satis_tipi=1 where kart_id!=0 and satis_tipi=0


update uyeler set bakiye=0 where bakiye<0

END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";

				lsql3 = lsql3.Replace("{cihaz_id}", dev_id);
				lsql3 = lsql3.Replace("{pass}", pass);
				lsql3 = lsql3.Replace("{dev_id}", dev_id);
				lsql3 = lsql3.Replace("{veri}", veri.Replace("/ust", "'"));
				lsql3 = lsql3.Replace("{c1}", "(convert(decimal(18, 2), ");
				lsql3 = lsql3.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
				lsql3 = lsql3.Replace("/ust", "'");
				lsql3 = lsql3.Replace("{veri1}", SqlText(veri));
				lsql3 = lsql3.Replace("{c1}", "(convert(decimal(18, 2), ");
				lsql3 = lsql3.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
				lsql3 = lsql3.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql3 = lsql3.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql3 = lsql3.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql3 = lsql3.Replace("{mac_adres}", mac_adres);


				lsql = lsql.Replace("{cihaz_id}", dev_id);
				lsql = lsql.Replace("{pass}", pass);
				lsql = lsql.Replace("{dev_id}", dev_id);
				lsql = lsql.Replace("{veri}", veri.Replace("/ust", "'"));
				lsql = lsql.Replace("{c1}", "(convert(decimal(18, 2), ");
				lsql = lsql.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
				lsql = lsql.Replace("/ust", "'");
				lsql = lsql.Replace("{veri1}", SqlText(veri));
				lsql = lsql.Replace("{c1}", "(convert(decimal(18, 2), ");
				lsql = lsql.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
				lsql = lsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql = lsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql = lsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql = lsql.Replace("{mac_adres}", mac_adres);



				string lsq3 = db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

				return db.GetDataTable_allatro(lsql3).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}

		/// <summary>
		/// Handles payload sales with a MAC and a duplicate delete, settling against bakiye.
		/// Pending card sales on f_id 269 devices are discounted before they are summed.
		/// </summary>
		[WebMethod]
		public string addSaleP_m_ind(string mac_adres, string dev_id, string pass, string veri)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				veri = Fonksiyon.satis_verisi(veri);
				mac_adres = SqlText(mac_adres);
				dev_id = SqlNumber(dev_id);
				pass = SqlText(pass);

				string lsql = @"insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')";

				// The discounts run after the insert and before the sum, so they change what the
				// card is charged. On c_tip_id 1 devices of f_id 269, a pending card sale loses 10
				// percent (2.50 becomes 2.25). On c_tip_id 0 devices of f_id 269, slots 40 to 49
				// lose 20 percent (2.50 becomes 2.00). Because the rows are then marked satis_tipi
				// 1, each row is discounted once. Settlement is otherwise the same as in
				// addSaleP_m.
				string lsql3 = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' VALUES {veri}


delete from otomat_satis where satis_id in (
Select MAX(satis_id) as ID
From otomat_satis
Group By oto_id,kart_id,tarih,saat,sira Having Count (oto_id) > 1
)

update otomat_satis set sat_u_fiyat=sat_u_fiyat-(sat_u_fiyat*0.1) where  oto_id in (select cihaz_id from cihazlar where c_tip_id=1 and f_id=269) and kart_id!=0 and satis_tipi=0
update otomat_satis set sat_u_fiyat=sat_u_fiyat-(sat_u_fiyat*0.2) where sira>39 and sira<50 and oto_id in (select cihaz_id from cihazlar where c_tip_id=0 and f_id=269) and kart_id!=0 and satis_tipi=0


UPDATE uyeler 
SET bakiye = bakiye-Osatis.sat_u_fiyat, 
    puan = puan+Osatis.sat_u_fiyat
FROM (
    SELECT sum(sat_u_fiyat) as sat_u_fiyat,kart_id
    FROM otomat_satis where kart_id!=0 and satis_tipi=0 group by kart_id) AS Osatis
WHERE 
    uyeler.uye_id= Osatis.kart_id

UPDATE log_bakiye_sorgu 
SET durum = 1    
FROM (
    SELECT kart_id
    FROM otomat_satis where kart_id!=0 and satis_tipi=0 group by kart_id) AS Osatis
WHERE 
    log_bakiye_sorgu.cardhex=(select cardhex from uyeler where uyeler.uye_id=Osatis.kart_id) 

	update otomat_satis set satis_tipi=1 where kart_id!=0 and satis_tipi=0


update uyeler set bakiye=0 where bakiye<0

END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";

				lsql3 = lsql3.Replace("{cihaz_id}", dev_id);
				lsql3 = lsql3.Replace("{pass}", pass);
				lsql3 = lsql3.Replace("{dev_id}", dev_id);
				lsql3 = lsql3.Replace("{veri}", veri.Replace("/ust", "'"));
				lsql3 = lsql3.Replace("{c1}", "(convert(decimal(18, 2), ");
				lsql3 = lsql3.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
				lsql3 = lsql3.Replace("/ust", "'");
				lsql3 = lsql3.Replace("{veri1}", SqlText(veri));
				lsql3 = lsql3.Replace("{c1}", "(convert(decimal(18, 2), ");
				lsql3 = lsql3.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
				lsql3 = lsql3.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql3 = lsql3.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql3 = lsql3.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql3 = lsql3.Replace("{mac_adres}", mac_adres);


				lsql = lsql.Replace("{cihaz_id}", dev_id);
				lsql = lsql.Replace("{pass}", pass);
				lsql = lsql.Replace("{dev_id}", dev_id);
				lsql = lsql.Replace("{veri}", veri.Replace("/ust", "'"));
				lsql = lsql.Replace("{c1}", "(convert(decimal(18, 2), ");
				lsql = lsql.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
				lsql = lsql.Replace("/ust", "'");
				lsql = lsql.Replace("{veri1}", SqlText(veri));
				lsql = lsql.Replace("{c1}", "(convert(decimal(18, 2), ");
				lsql = lsql.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
				lsql = lsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql = lsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql = lsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql = lsql.Replace("{mac_adres}", mac_adres);



				string lsq3 = db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

				return db.GetDataTable_allatro(lsql3).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}
		/// <summary>
		/// Records one sale with an explicit card id and sale type, in a single batch guarded by
		/// the device's existence; mac_adres is stored as 'YOK'. The reply is 'OK' from the OUTPUT
		/// clause, 'BHATA' for an unknown device after its attempted statement is logged, or 'HATA'
		/// on any exception. No balance changes here.
		/// </summary>
		[WebMethod]
		public string addSale(string cardId,string saleType,string dev_id,string pass,string sales_id,string tarih, string saat, string sira, string tl)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			
			try
			{
				cardId = SqlNumber(cardId);
				saleType = SqlNumber(saleType);
				dev_id = SqlNumber(dev_id);
				sales_id = SqlNumber(sales_id);
				tarih = SqlText(tarih);
				saat = SqlText(saat);
				sira = SqlNumber(sira);
				tl = SqlNumber(tl);

				// u_id and the cost follow the same device-type rules as in record. The ELSE
				// branch logs a text copy of the insert with the password shown as ***. Quotes in
				// that copy are written as /ust and never converted in this method, so the copy
				// stays inside one string literal.
				string lsql3 = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})" +
					@"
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
insert into otomat_satis_log values('pass=*** insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
select 'BHATA'
END";


				// cardId, saleType, sales_id and sira are spliced unquoted in the sale insert,
				// which is why each went through SqlNumber.
				lsql3 = lsql3.Replace("{cihaz_id}", dev_id);
				lsql3 = lsql3.Replace("{pass}", pass);
				lsql3 = lsql3.Replace("{dev_id}", dev_id);
				lsql3 = lsql3.Replace("{sales_id}", sales_id);
				lsql3 = lsql3.Replace("{saleType}", saleType);
				lsql3 = lsql3.Replace("{cardId}", cardId);
				lsql3 = lsql3.Replace("{sira}", sira);
				lsql3 = lsql3.Replace("{tarih}", tarih);
				lsql3 = lsql3.Replace("{saat}", saat);
				// Every {tl} becomes a division by 100, so tl "75" enters the batch as 0.75
				// wherever it appears.
				lsql3 = lsql3.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
				lsql3 = lsql3.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql3 = lsql3.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql3 = lsql3.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));				


				return db.GetDataTable_allatro(lsql3).Rows[0][0].ToString();

			}
			catch (Exception)
			{
				return "HATA";
			}
		}
		/// <summary>
		/// Same as addSale, except that the caller's MAC fills mac_adres on the sale and on the
		/// failure log row.
		/// </summary>
		[WebMethod]
		public string addSale_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();


			try
			{
				mac_adres = SqlText(mac_adres);
				cardId = SqlNumber(cardId);
				saleType = SqlNumber(saleType);
				dev_id = SqlNumber(dev_id);
				sales_id = SqlNumber(sales_id);
				tarih = SqlText(tarih);
				saat = SqlText(saat);
				sira = SqlNumber(sira);
				tl = SqlNumber(tl);

				string lsql3 = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})" +
					@"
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
insert into otomat_satis_log values('pass=*** insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";


				lsql3 = lsql3.Replace("{cihaz_id}", dev_id);
				lsql3 = lsql3.Replace("{pass}", pass);
				lsql3 = lsql3.Replace("{dev_id}", dev_id);
				lsql3 = lsql3.Replace("{sales_id}", sales_id);
				lsql3 = lsql3.Replace("{saleType}", saleType);
				lsql3 = lsql3.Replace("{cardId}", cardId);
				lsql3 = lsql3.Replace("{sira}", sira);
				lsql3 = lsql3.Replace("{tarih}", tarih);
				lsql3 = lsql3.Replace("{saat}", saat);
				lsql3 = lsql3.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
				lsql3 = lsql3.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql3 = lsql3.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql3 = lsql3.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql3 = lsql3.Replace("{mac_adres}", mac_adres);


				return db.GetDataTable_allatro(lsql3).Rows[0][0].ToString();

			}
			catch (Exception)
			{
				return "HATA";
			}
		}

		/// <summary>
		/// Records one card sale and charges it at once against the member's bakiye_adet counter,
		/// instead of leaving it for payload settlement. The cost column is stored as 0, and the
		/// row keeps the saleType that was sent.
		/// </summary>
		[WebMethod]
		public string addSaleCard_limit_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl,string siraeksi)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();
			try
			{
				mac_adres = SqlText(mac_adres);
				cardId = SqlNumber(cardId);
				saleType = SqlNumber(saleType);
				dev_id = SqlNumber(dev_id);
				sales_id = SqlNumber(sales_id);
				tarih = SqlText(tarih);
				saat = SqlText(saat);
				sira = SqlNumber(sira);
				tl = SqlNumber(tl);

				// After the insert, duplicate card rows (same oto_id, kart_id, tarih, saat and
				// sira) lose their highest satis_id. The card's log_bakiye_sorgu rows are set to
				// durum 1, which closes the balance query opened by kart_sorgula_limit.
				// bakiye_adet then drops by tl/100; for example, tl "150" takes 1.50.
				string lsql3 = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})" +
					@"
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

delete from otomat_satis where satis_id in (
Select MAX(satis_id) as ID
From otomat_satis where kart_id!=0
Group By oto_id,kart_id,tarih,saat,sira Having Count (oto_id) > 1
)


update log_bakiye_sorgu set durum=1 where log_bakiye_sorgu.cardhex=(select cardhex from uyeler where uyeler.uye_id={cardId}) 

update uyeler set bakiye_adet=bakiye_adet-{tl} where uye_id={cardId}

update uyeler set bakiye=0 where bakiye<0

END
ELSE
BEGIN
insert into otomat_satis_log values('pass=*** insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";


				lsql3 = lsql3.Replace("{cihaz_id}", dev_id);
				lsql3 = lsql3.Replace("{pass}", pass);
				lsql3 = lsql3.Replace("{dev_id}", dev_id);
				lsql3 = lsql3.Replace("{sales_id}", sales_id);
				lsql3 = lsql3.Replace("{saleType}", saleType);
				lsql3 = lsql3.Replace("{cardId}", cardId);
				lsql3 = lsql3.Replace("{cardId1}", cardId);
				// When siraeksi is "1", every {sira}, including the stored slot and the lookups,
				// uses the slot number minus one, so sira "12" becomes 11. Convert.ToInt32 rejects
				// a value such as "1.5", which ends in 'HATA'.
				if (siraeksi=="1")
				{
					lsql3 = lsql3.Replace("{sira}", (Convert.ToInt32(sira)-1).ToString());
				}
				else
				{
					lsql3 = lsql3.Replace("{sira}", sira);
				}
				
				lsql3 = lsql3.Replace("{tarih}", tarih);
				lsql3 = lsql3.Replace("{saat}", saat);
				// tl reaches the deduction as the same division by 100 used for the stored price.
				lsql3 = lsql3.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
				lsql3 = lsql3.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql3 = lsql3.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql3 = lsql3.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql3 = lsql3.Replace("{mac_adres}", mac_adres);
				return db.GetDataTable_allatro(lsql3).Rows[0][0].ToString();

			}
			catch (Exception)
			{
				return "HATA";
			}
		}

		/// <summary>
		/// Records a card sale and charges it against bakiye at once, with lower prices on c_tip_id
		/// 1 devices: a 0.50 sale costs the card 0.35 and a 1.00 sale costs 0.85.
		/// </summary>
		[WebMethod]
		public string addSaleCard_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();
			try
			{
				mac_adres = SqlText(mac_adres);
				cardId = SqlNumber(cardId);
				saleType = SqlNumber(saleType);
				dev_id = SqlNumber(dev_id);
				sales_id = SqlNumber(sales_id);
				tarih = SqlText(tarih);
				saat = SqlText(saat);
				sira = SqlNumber(sira);
				tl = SqlNumber(tl);

				// The deduction rechecks the device type. On a type 1 device, tl "50" (0.50)
				// deducts 0.35 and tl "100" deducts 0.85; any other amount or device deducts
				// tl/100. Separately, the stored sat_u_fiyat of settled rows (satis_tipi 1) on
				// every type 1 device is rewritten from 0.50 to 0.35 and from 1 to 0.85, which
				// includes the new row when saleType is 1. kart_sorgula reports balances of 0.35
				// to 0.45 and 0.85 to 0.95 on such devices as 50 and 100, to match these prices.
				string lsql3 = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})" +
					@"
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

delete from otomat_satis where satis_id in (
Select MAX(satis_id) as ID
From otomat_satis where kart_id!=0
Group By oto_id,kart_id,tarih,saat,sira Having Count (oto_id) > 1
)

update otomat_satis set sat_u_fiyat=0.35 where  oto_id in (select cihaz_id from cihazlar where c_tip_id=1) and sat_u_fiyat=0.50 and satis_tipi=1

update otomat_satis set sat_u_fiyat=0.85 where  oto_id in (select cihaz_id from cihazlar where c_tip_id=1) and sat_u_fiyat=1 and satis_tipi=1

update log_bakiye_sorgu set durum=1 where log_bakiye_sorgu.cardhex=(select cardhex from uyeler where uyeler.uye_id={cardId}) 

update uyeler set bakiye=bakiye-(case when (select c_tip_id from cihazlar where cihaz_id={dev_id})=1 and {tl}=0.5 then 0.35 else (case when (select c_tip_id from cihazlar where cihaz_id={dev_id})=1 and {tl}=1 then 0.85 else {tl} end) end) where uye_id={cardId}

update uyeler set bakiye=0 where bakiye<0

END
ELSE
BEGIN
insert into otomat_satis_log values('pass=*** insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";


				lsql3 = lsql3.Replace("{cihaz_id}", dev_id);
				lsql3 = lsql3.Replace("{pass}", pass);
				lsql3 = lsql3.Replace("{dev_id}", dev_id);
				lsql3 = lsql3.Replace("{sales_id}", sales_id);
				lsql3 = lsql3.Replace("{saleType}", saleType);
				lsql3 = lsql3.Replace("{cardId}", cardId);
				lsql3 = lsql3.Replace("{cardId1}", cardId);
				if (siraeksi == "1")
				{
					lsql3 = lsql3.Replace("{sira}", (Convert.ToInt32(sira)-1).ToString());
				}
				else
				{
					lsql3 = lsql3.Replace("{sira}", sira);
				}
				lsql3 = lsql3.Replace("{tarih}", tarih);
				lsql3 = lsql3.Replace("{saat}", saat);
				lsql3 = lsql3.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
				lsql3 = lsql3.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql3 = lsql3.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql3 = lsql3.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql3 = lsql3.Replace("{mac_adres}", mac_adres);


				return db.GetDataTable_allatro(lsql3).Rows[0][0].ToString();

			}
			catch (Exception)
			{
				return "HATA";
			}
		}

		/// <summary>
		/// Records a card sale and charges it against bakiye at once, with percentage discounts
		/// that depend on the device type and the slot.
		/// </summary>
		[WebMethod]
		public string addSaleCard_m_ind(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();
			try
			{
				mac_adres = SqlText(mac_adres);
				cardId = SqlNumber(cardId);
				saleType = SqlNumber(saleType);
				dev_id = SqlNumber(dev_id);
				sales_id = SqlNumber(sales_id);
				tarih = SqlText(tarih);
				saat = SqlText(saat);
				sira = SqlNumber(sira);
				tl = SqlNumber(tl);

				// The deduction is tl/100 less 10 percent on a c_tip_id 1 device (tl "200" takes
				// 1.80). On other devices, slots 40 to 49 take 20 percent off (1.60), and any
				// other slot pays the full 2.00. The slot tested is {sira} after any siraeksi
				// shift. The stored price of the new row stays at the undiscounted tl/100, and the
				// type 1 rewrite from 0.50 to 0.35 on settled rows still runs.
				string lsql3 = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})" +
					@"
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

delete from otomat_satis where satis_id in (
Select MAX(satis_id) as ID
From otomat_satis where kart_id!=0
Group By oto_id,kart_id,tarih,saat,sira Having Count (oto_id) > 1
)

update otomat_satis set sat_u_fiyat=0.35 where  oto_id in (select cihaz_id from cihazlar where c_tip_id=1) and sat_u_fiyat=0.50 and satis_tipi=1

update log_bakiye_sorgu set durum=1 where log_bakiye_sorgu.cardhex=(select cardhex from uyeler where uyeler.uye_id={cardId}) 

update uyeler set bakiye=bakiye-(case when (select c_tip_id from cihazlar where cihaz_id={dev_id})=1 then {tl}-({tl}*0.1) else (case when {sira}>39 and {sira}<50 then {tl}-({tl}*0.2) else {tl} end) end) where uye_id={cardId}

update uyeler set bakiye=0 where bakiye<0

END
ELSE
BEGIN
insert into otomat_satis_log values('pass=*** insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";


				lsql3 = lsql3.Replace("{cihaz_id}", dev_id);
				lsql3 = lsql3.Replace("{pass}", pass);
				lsql3 = lsql3.Replace("{dev_id}", dev_id);
				lsql3 = lsql3.Replace("{sales_id}", sales_id);
				lsql3 = lsql3.Replace("{saleType}", saleType);
				lsql3 = lsql3.Replace("{cardId}", cardId);
				lsql3 = lsql3.Replace("{cardId1}", cardId);
				if (siraeksi == "1")
				{
					lsql3 = lsql3.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
				}
				else
				{
					lsql3 = lsql3.Replace("{sira}", sira);
				}
				lsql3 = lsql3.Replace("{tarih}", tarih);
				lsql3 = lsql3.Replace("{saat}", saat);
				lsql3 = lsql3.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
				lsql3 = lsql3.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql3 = lsql3.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql3 = lsql3.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql3 = lsql3.Replace("{mac_adres}", mac_adres);


				return db.GetDataTable_allatro(lsql3).Rows[0][0].ToString();

			}
			catch (Exception)
			{
				return "HATA";
			}
		}
        /// <summary>
        /// Stores a minimal sale and replies with a JSON array built from what the OUTPUT clause
        /// returned: one element per row, with veri1 holding the cell. A failed insert leaves the
        /// array empty. Unlike record, tl is stored as sent without division by 100, and dev_id and
        /// sira are stored as quoted text.
        /// </summary>
        [WebMethod]
        public string record_json(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_sorgu_model1> get_ws_sorgu_model1 = new List<get_ws_sorgu_model1>();
            get_ws_sorgu_model1.Clear();
            try
            {
				dev_id = SqlText(dev_id);
				sales_id = SqlNumber(sales_id);
				tarih = SqlText(tarih);
				saat = SqlText(saat);
				sira = SqlText(sira);
				tl = SqlNumber(tl);

				string lsql = "insert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' values('" + dev_id + "'," + sales_id + ",'" + tarih + "','" + saat + "','" + sira + "'," + tl + ",'" + HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";
				int a = 0;
                // The loop both fills the list and detects success, because a becomes 1 only when
                // at least one row came back.
                foreach (DataRow dr in db.GetDataTable_allatro(lsql).Rows)
                {
                    get_ws_sorgu_model1.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = dr[0].ToString()
                    });
					a = 1;
                }
				// The outcome is logged in otomat_satis_log as TAMAM or HATA, with mac_adres
				// 'YOK'.
				if (a==1)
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
				// An exception still leads to a reply: a HATA log row is written and the list,
				// possibly empty, is serialized below. If this log write also throws, the
				// exception leaves the method.
				db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')");
            }
            string jsonString = string.Empty;
            jsonString = JsonConvert.SerializeObject(get_ws_sorgu_model1);
            return jsonString;
        }
		/// <summary>
		/// Returns a telemetry unit's settings as one delimited string, and logs the same string
		/// with the sent vsk in telemetri_ayar_log.
		/// </summary>
		[WebMethod]
		public string chk_settings_yeni(string mac,string pass,string vsk)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				mac = SqlText(mac);
				pass = SqlText(pass);
				vsk = SqlNumber(vsk);

				// For an accepted unit (MAC plus tel_pass, or gonder_update=1), the settings
				// string is built twice: once into the log and once as the reply. Fields are
				// joined by the literal markers {01} to {17}, which no Replace here touches, so
				// they reach the unit as separators. The server date and time are cut from style
				// 104 (dd.mm.yyyy: year from position 7 for 4 characters, month from 4, day from
				// 1) and style 8 (hh:mi:ss). The firmware field is firmware_vsk when it is above
				// the sent vsk, otherwise '0'; stored 12 against sent 10 gives 12. An unknown unit
				// gets a fixed default string beginning with -1.
				string lsql = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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

from telemetri_ayar where mac_adres='{mac}'),
'{vsk}')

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
'vend_sales_allatro.asmx{17}'+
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
'vend_sales_allatro.asmx{17}'+
'0'


END";
				

				lsql = lsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql = lsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql = lsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql = lsql.Replace("{mac}", mac);
				lsql = lsql.Replace("{pass}", pass);
				// vsk is spliced unquoted into the firmware comparison, so only text that passed
				// SqlNumber reaches it.
				lsql = lsql.Replace("{vsk}", vsk);

				return db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}

		/// <summary>
		/// Hands out queued commands for a unit, one per poll.
		/// </summary>
		[WebMethod]
		public string getCommand(string mac,string pass)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();
			try
			{
				mac = SqlText(mac);
				pass = SqlText(pass);

				// When a pending command (durum 0) exists for the MAC and password, the oldest
				// komut is returned, and then the oldest pending command whose komut is not '2' is
				// marked durum 1. A command '2' therefore stays pending after it is handed out,
				// until replyCommand echoes it back. With nothing pending, the reply is '0'.
				string lsql = @"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0)
BEGIN
select top 1 komut from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 order by tel_kom_id asc
update telemetri_komut set durum=1,tam_tarih='port' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and durum=0 and komut!='2' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END";


				lsql = lsql.Replace("{mac}", mac);
				lsql = lsql.Replace("{pass}", pass);
				lsql = lsql.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
				
				return db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}

		/// <summary>
		/// Acknowledges a command. The oldest pending entry whose komut equals reply is marked
		/// durum 2, and its OUTPUT clause returns 'OK'; if no entry matches, the reply is '0'.
		/// </summary>
		[WebMethod]
		public string replyCommand(string mac, string pass, string reply)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();
			try
			{
				mac = SqlText(mac);
				pass = SqlText(pass);
				reply = SqlText(reply);

				// The match requires MAC, password and durum 0, so a reply for a command already
				// acknowledged gets '0'.
				string lsql = @"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}')
BEGIN
update telemetri_komut set durum=2,tam_tarih='armut' OUTPUT 'OK' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END";

				lsql = lsql.Replace("{reply}", reply);
				lsql = lsql.Replace("{mac}", mac);
				lsql = lsql.Replace("{pass}", pass);
				lsql = lsql.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));

				return db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}

		/// <summary>
		/// Gives the same settings reply as chk_settings_yeni. mac selects the telemetri_ayar row,
		/// and tel_mac is only stored, in the log row's tel_mac_adres column.
		/// </summary>
		[WebMethod]
		public string chk_settings_yeni_m(string tel_mac,string mac, string pass, string vsk)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				tel_mac = SqlText(tel_mac);
				mac = SqlText(mac);
				pass = SqlText(pass);
				vsk = SqlNumber(vsk);

				string lsql = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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

from telemetri_ayar where mac_adres='{mac}'),
'{vsk}','{tel_mac_adres}')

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
'vend_sales_allatro.asmx{17}'+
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
'vend_sales_allatro.asmx{17}'+
'0'


END";


				lsql = lsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql = lsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql = lsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				// tel_mac fills its own placeholder, whose text does not contain {mac}, so the two
				// replacements cannot interfere.
				lsql = lsql.Replace("{tel_mac_adres}", tel_mac);
				lsql = lsql.Replace("{mac}", mac);
				lsql = lsql.Replace("{pass}", pass);
				lsql = lsql.Replace("{vsk}", vsk);

				return db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}

		/// <summary>
		/// An older form of the settings reply: the same fields and markers up to {16}, then
		/// tel_pass, without serviceName. The default string for unknown units has the same shorter
		/// layout.
		/// </summary>
		[WebMethod]
		public string chk_settings(string mac, string pass, string vsk)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				mac = SqlText(mac);
				pass = SqlText(pass);
				vsk = SqlNumber(vsk);

				string lsql = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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

from telemetri_ayar where mac_adres='{mac}'),
'{vsk}')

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


				lsql = lsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql = lsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql = lsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql = lsql.Replace("{mac}", mac);
				lsql = lsql.Replace("{pass}", pass);
				lsql = lsql.Replace("{vsk}", vsk);

				return db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}
		/// <summary>
		/// Looks up an RF card by its hex id and creates it on first sight.
		/// </summary>
		[WebMethod]
		public string q_rf_kart(string kart_hex, string kart_dec)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				kart_hex = SqlText(kart_hex);
				kart_dec = SqlText(kart_dec);

				// An existing card returns bakiye, y_id and name joined by commas, with the name
				// defaulting to 'ISIMSIZ KART', as in 500,0,ISIMSIZ KART. An unknown card is
				// created with y_id 0, bakiye 500 and name 'YENİ KART', and the reply is 'HATA',
				// so the next query for that card finds it. kart_hex and kart_dec are concatenated
				// into the insert when the string is built; only the IF and the SELECT use the
				// {kart_hex} placeholder.
				string lsql = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
SELECT CONVERT(NVARCHAR(20),bakiye)+','+convert(nvarchar(20),y_id)+','+ISNULL(adi_soyadi,'ISIMSIZ KART') from rf_kartlar where kart_hex='{kart_hex}'
END
ELSE
BEGIN
insert into rf_kartlar(kart_hex,kart_dec,y_id,bakiye,adi_soyadi) values('" + kart_hex + "','" + kart_dec + "',0,500,'YENİ KART') SELECT 'HATA' END";

				lsql = lsql.Replace("{kart_hex}", kart_hex);


				return db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}

		/// <summary>
		/// Answers a member card's balance before a card sale, and opens a query record that later
		/// card-sale methods close.
		/// </summary>
		[WebMethod]
		public string kart_sorgula_standart(string kartid, string mac)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				kartid = SqlText(kartid);
				mac = SqlText(mac);

				// The card is matched by suffix, cardhex like '%kartid', so kartid A1B2 matches a
				// stored 00A1B2. If the card has no open query (durum 0), or its open query came
				// from this same MAC, the reply is bakiye in hundredths, then {01}, then uye_id:
				// bakiye 2.50 with uye_id 17 gives 250{01}17, and a balance of zero or less gives
				// 0. A new log row is added with durum 0 when bakiye is positive, otherwise with
				// durum 2, and an unknown member gives 'HATA'. An open query from another MAC
				// gives '0' and sets durum 3 on every log row of the last five minutes.
				string lsql = @"IF NOT EXISTS(select 1 from log_bakiye_sorgu where cardhex like '%{kartid}' and durum = 0)
BEGIN

IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}')
BEGIN
SELECT(case when bakiye < 0 or bakiye = 0 then '0' else 
(CONVERT(NVARCHAR(20), convert(decimal(18, 0), bakiye * 100)))
end)+'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0') from uyeler where cardhex like '%{kartid}'

IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}' and bakiye> 0)
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 0)
END
ELSE
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 2)
END

END
ELSE
BEGIN
SELECT 'HATA' END

END

ELSE IF EXISTS(select 1 from log_bakiye_sorgu where cardhex like '%{kartid}' and durum = 0 and mac_adres = '{macadres}')
BEGIN

IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}')
BEGIN
SELECT(case when bakiye < 0 or bakiye = 0 then '0' else 
(CONVERT(NVARCHAR(20), convert(decimal(18, 0), bakiye * 100)))
end)+'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0') from uyeler where cardhex like '%{kartid}'

IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}' and bakiye> 0)
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 0)
END
ELSE
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 2)
END

END
ELSE
BEGIN
SELECT 'HATA' END

END
ELSE

BEGIN

SELECT '0'
update log_bakiye_sorgu set durum=3 where convert(datetime,tarih+' '+saat)>DATEADD(minute,-5,GETDATE())

END";


				// kartid is both the suffix searched and the cardhex stored in new log rows, so
				// later '%kartid' checks find those rows.
				lsql = lsql.Replace("{kartid}", kartid);
				lsql = lsql.Replace("{macadres}", mac);
				lsql = lsql.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql = lsql.Replace("{saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql = lsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);

				return db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}
		/// <summary>
		/// Follows the same flow as kart_sorgula_standart, but reads and tests bakiye_adet, the
		/// counter that addSaleCard_limit_m and addSaleP_limit_m reduce.
		/// </summary>
		[WebMethod]
		public string kart_sorgula_limit(string kartid, string mac)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				kartid = SqlText(kartid);
				mac = SqlText(mac);

				string lsql = @"IF NOT EXISTS(select 1 from log_bakiye_sorgu where cardhex like '%{kartid}' and durum = 0)
BEGIN

IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}')
BEGIN
SELECT(case when bakiye_adet < 0 or bakiye_adet = 0 then '0' else 
(CONVERT(NVARCHAR(20), convert(decimal(18, 0), bakiye_adet * 100)))
end)+'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0') from uyeler where cardhex like '%{kartid}'

IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}' and bakiye_adet> 0)
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 0)
END
ELSE
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 2)
END

END
ELSE
BEGIN
SELECT 'HATA' END

END

ELSE IF EXISTS(select 1 from log_bakiye_sorgu where cardhex like '%{kartid}' and durum = 0 and mac_adres = '{macadres}')
BEGIN

IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}')
BEGIN
SELECT(case when bakiye_adet < 0 or bakiye_adet = 0 then '0' else 
(CONVERT(NVARCHAR(20), convert(decimal(18, 0), bakiye_adet * 100)))
end)+'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0') from uyeler where cardhex like '%{kartid}'

IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}' and bakiye_adet> 0)
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 0)
END
ELSE
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 2)
END

END
ELSE
BEGIN
SELECT 'HATA' END

END
ELSE

BEGIN

SELECT '0'
update log_bakiye_sorgu set durum=3 where convert(datetime,tarih+' '+saat)>DATEADD(minute,-5,GETDATE())

END";


				lsql = lsql.Replace("{kartid}", kartid);
				lsql = lsql.Replace("{macadres}", mac);
				lsql = lsql.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql = lsql.Replace("{saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql = lsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);

				return db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}
		/// <summary>
		/// Follows the same flow as kart_sorgula_standart, with a balance answer that depends on
		/// the device type.
		/// </summary>
		[WebMethod]
		public string kart_sorgula(string kartid,string mac)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				kartid = SqlText(kartid);
				mac = SqlText(mac);

				// The device type comes from telemetri_ayar joined to cihazlar through the
				// caller's MAC. On a c_tip_id 1 device, a balance between 0.35 and 0.45 is
				// answered as 50 and one between 0.85 and 0.95 as 100; for example, 0.40 gives
				// 50{01}uye_id. The unit then offers the 0.50 and 1.00 items that addSaleCard_m
				// charges at 0.35 and 0.85. Other balances and devices get bakiye times 100.
				string lsql = @"IF NOT EXISTS(select 1 from log_bakiye_sorgu where cardhex like '%{kartid}' and durum = 0)
BEGIN

IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}')
BEGIN
SELECT(case when bakiye < 0 or bakiye = 0 then '0' else 
(case when(select c_tip_id from telemetri_ayar, cihazlar where cihazlar.cihaz_id = telemetri_ayar.cihaz_id and telemetri_ayar.mac_adres = '{macadres}') = 1 and bakiye between 0.35 and 0.45 then '50' else (case when (select c_tip_id from telemetri_ayar, cihazlar where cihazlar.cihaz_id = telemetri_ayar.cihaz_id and telemetri_ayar.mac_adres = '{macadres}') = 1 and bakiye between 0.85 and 0.95 then '100' else (CONVERT(NVARCHAR(20), convert(decimal(18, 0), bakiye * 100))) end)  end)
end)+'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0') from uyeler where cardhex like '%{kartid}'

IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}' and bakiye> 0)
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 0)
END
ELSE
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 2)
END

END
ELSE
BEGIN
SELECT 'HATA' END

END

ELSE IF EXISTS(select 1 from log_bakiye_sorgu where cardhex like '%{kartid}' and durum = 0 and mac_adres = '{macadres}')
BEGIN

IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}')
BEGIN
SELECT(case when bakiye < 0 or bakiye = 0 then '0' else 
(case when(select c_tip_id from telemetri_ayar, cihazlar where cihazlar.cihaz_id = telemetri_ayar.cihaz_id and telemetri_ayar.mac_adres = '{macadres}') = 1 and bakiye between 0.35 and 0.45 then '50' else (case when (select c_tip_id from telemetri_ayar, cihazlar where cihazlar.cihaz_id = telemetri_ayar.cihaz_id and telemetri_ayar.mac_adres = '{macadres}') = 1 and bakiye between 0.85 and 0.95 then '100' else (CONVERT(NVARCHAR(20), convert(decimal(18, 0), bakiye * 100))) end)  end)
end)+'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0') from uyeler where cardhex like '%{kartid}'

IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}' and bakiye> 0)
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 0)
END
ELSE
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 2)
END

END
ELSE
BEGIN
SELECT 'HATA' END

END
ELSE

BEGIN

SELECT '0'
update log_bakiye_sorgu set durum=3 where convert(datetime,tarih+' '+saat)>DATEADD(minute,-5,GETDATE())

END";


				lsql = lsql.Replace("{kartid}", kartid);
				lsql = lsql.Replace("{macadres}", mac);
				lsql = lsql.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql = lsql.Replace("{saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql = lsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);

				return db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}

		/// <summary>
		/// A variant of kart_sorgula that matches the whole cardhex (LIKE without a leading %). On
		/// a c_tip_id 1 device it maps only a balance of exactly 0.35 to 50.
		/// </summary>
		[WebMethod]
		public string kart_sorgulayeni(string kartid, string mac)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				kartid = SqlText(kartid);
				mac = SqlText(mac);

				string lsql = @"IF NOT EXISTS(select 1 from log_bakiye_sorgu where cardhex like '{kartid}' and durum = 0)
BEGIN

IF EXISTS(select 1 from uyeler where cardhex like '{kartid}')
BEGIN
SELECT(case when bakiye < 0 or bakiye = 0 then '0' else 
(case when(select c_tip_id from telemetri_ayar, cihazlar where cihazlar.cihaz_id = telemetri_ayar.cihaz_id and telemetri_ayar.mac_adres = '{macadres}') = 1 and bakiye = 0.35 then '50' else (CONVERT(NVARCHAR(20), convert(decimal(18, 0), bakiye * 100))) end)
end)+'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0') from uyeler where cardhex like '{kartid}'

IF EXISTS(select 1 from uyeler where cardhex like '{kartid}' and bakiye> 0)
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 0)
END
ELSE
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 2)
END

END
ELSE
BEGIN
SELECT 'HATA' END

END

ELSE IF EXISTS(select 1 from log_bakiye_sorgu where cardhex like '{kartid}' and durum = 0 and mac_adres = '{macadres}')
BEGIN

IF EXISTS(select 1 from uyeler where cardhex like '{kartid}')
BEGIN
SELECT(case when bakiye < 0 or bakiye = 0 then '0' else 
(case when(select c_tip_id from telemetri_ayar, cihazlar where cihazlar.cihaz_id = telemetri_ayar.cihaz_id and telemetri_ayar.mac_adres = '{macadres}') = 1 and bakiye = 0.35 then '50' else (CONVERT(NVARCHAR(20), convert(decimal(18, 0), bakiye * 100))) end)
end)+'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0') from uyeler where cardhex like '{kartid}'

IF EXISTS(select 1 from uyeler where cardhex like '{kartid}' and bakiye> 0)
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 0)
END
ELSE
BEGIN
insert into log_bakiye_sorgu(cardhex, mac_adres, tarih, saat, ip_adres, durum) values('{kartid}', '{macadres}', (convert(nvarchar(20),GETDATE(),104)), (select convert(nvarchar(20),GETDATE(),108)), '{ip_adres}', 2)
END

END
ELSE
BEGIN
SELECT 'HATA' END

END
ELSE

BEGIN

SELECT '0'
update log_bakiye_sorgu set durum=3 where convert(datetime,tarih+' '+saat)>DATEADD(minute,-5,GETDATE())

END";

				lsql = lsql.Replace("{kartid}", kartid);
				lsql = lsql.Replace("{macadres}", mac);
				lsql = lsql.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql = lsql.Replace("{saat}", DateTime.Now.ToString("HH:mm:ss"));
				lsql = lsql.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);

				return db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

			}
			catch (Exception)
			{
				return "HATA";
			}
		}
		/// <summary>
		/// Registers an RF card once. An existing kart_hex answers 'KART TANIMLI'. A new one is
		/// inserted by position as hex, decimal id, date, time, caller address, 0, 500 and 'ISIMSIZ
		/// KART', and the OUTPUT clause answers 'OK'; that positional insert depends on the column
		/// order of rf_kartlar.
		/// </summary>
		[WebMethod]
		public string record_rf_kart(string kart_hex, string kart_dec)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				kart_hex = SqlText(kart_hex);
				kart_dec = SqlText(kart_dec);

				string lsql = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
SELECT 'KART TANIMLI'
END
ELSE
BEGIN
insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART') END";

					
					lsql = lsql.Replace("{kart_hex}", kart_hex);

				return db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}
		/// <summary>
		/// Charges an RF card for one sale and replies with the remaining balance, 'HATA' for an
		/// unknown card, or 'HATA' on any exception.
		/// </summary>
		[WebMethod]
		public string sale_rf_kart(string kart_hex,string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
		{
			List<get_ws_login_model> get_ws_login_model = new List<get_ws_login_model>();
			get_ws_login_model.Clear();

			try
			{
				kart_hex = SqlText(kart_hex);
				dev_id = SqlText(dev_id);
				sales_id = SqlNumber(sales_id);
				tarih = SqlText(tarih);
				saat = SqlText(saat);
				sira = SqlText(sira);
				tl = SqlNumber(tl);

				// The balance and the sale use tl differently. bakiye drops by tl as sent, so 500
				// less tl "150" leaves 350, while the sale row stores 150/100 = 1.50. The balance
				// is read into @kalan after the update and selected as the reply. dev_id and sira
				// are quoted text here.
				string lsql = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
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

					// Each placeholder occurs only in its own slots, so the order of these
					// replacements does not change the batch.
					lsql = lsql.Replace("{kart_hex}", kart_hex);
					lsql = lsql.Replace("{tl}", tl);

				lsql = lsql.Replace("{dev_id}", dev_id);
				lsql = lsql.Replace("{sale_id}", sales_id);
				lsql = lsql.Replace("{tarih}", tarih);
				lsql = lsql.Replace("{saat}", saat);
				lsql = lsql.Replace("{sira}", sira);
				
				
				lsql = lsql.Replace("{host_adres}", HttpContext.Current.Request.UserHostAddress);
				lsql = lsql.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				lsql = lsql.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));

				

				return db.GetDataTable_allatro(lsql).Rows[0][0].ToString();

			}
			catch (Exception)
			{


				return "HATA";
			}
		}

        /// <summary>
        /// Inserts an RF card without checking for an existing one, and replies with a JSON array
        /// of the OUTPUT rows. A success or failure line goes to otomat_satis_log in the same way
        /// as in record_json.
        /// </summary>
        [WebMethod]
        public string record_rf_kart_json(string kart_hex, string kart_dec)
        {
            List<get_ws_sorgu_model1> get_ws_sorgu_model1 = new List<get_ws_sorgu_model1>();
            get_ws_sorgu_model1.Clear();
            try
            {
				kart_hex = SqlText(kart_hex);
				kart_dec = SqlText(kart_dec);

				string lsql = "insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART')";
				int a = 0;
				// As in record_json, a becomes 1 only when the insert returned a row, and that
				// chooses which log line is written.
				foreach (DataRow dr in db.GetDataTable_allatro(lsql).Rows)
				{
					get_ws_sorgu_model1.Add(new get_ws_sorgu_model1()
					{
						veri1 = dr[0].ToString()
					});
					a = 1;
				}
				if (a == 1)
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
            string jsonString = string.Empty;
            jsonString = JsonConvert.SerializeObject(get_ws_sorgu_model1);
            return jsonString;
        }

		
	}
}
