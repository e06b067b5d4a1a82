/*
 * Records vending machine sales and card balance changes in a SQL Server database, and answers
 * card balance queries, through web methods that return short strings. Most methods fill a SQL
 * batch template by replacing {name} tokens, passing numeric inputs through Number and text
 * through Quote, then run it through the shared db helper and return the first cell of the first
 * row. Most batches start with IF EXISTS, so when the device, member or card check fails the reply
 * is a marker such as 'HATA', 'BHATA' or 'KART TANIMLI' instead of the write. In most methods any
 * exception, including a FormatException from Number or an empty result, becomes the reply "HATA".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.Services;
using Microsoft.CSharp.RuntimeBinder;

namespace ws_otomat_uygulama
{
	public partial class vend_sales_velvero : WebService
	{
		/// <summary>
		/// Every web method here runs its SQL through this helper, and each service instance gets
		/// its own.
		/// </summary>
		private Fonksiyon db = new Fonksiyon();

		public vend_sales_velvero()
		{
		}

		/// <summary>
		/// Doubles single quotes so the text can sit inside a '...' SQL literal, so O'Neil becomes
		/// O''Neil. Null stays null, and string.Replace with a null replacement removes the token,
		/// which leaves an empty literal.
		/// </summary>
		private static string Quote(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Returns the input unchanged once it parses as an invariant-culture decimal with an
		/// optional leading sign and decimal point, and otherwise throws FormatException, which the
		/// callers' catch blocks turn into their error reply. "-12.50" passes, while "1,5", " 3",
		/// "" and null fail because thousands separators and whitespace are not allowed.
		/// </summary>
		private static string Number(string value)
		{
			decimal number;
			if (!decimal.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
			{
				throw new FormatException();
			}
			return value;
		}

		/// <summary>
		/// Inserts a card sale for a known device and debits the member's balance, or logs the
		/// rejected request and replies 'BHATA' when the device id is not in cihazlar. It uses a
		/// different query method of the helper than the other methods do. tl arrives in
		/// hundredths, so 250 becomes (convert(decimal(18, 2), 250) / 100), that is 2.50.
		/// </summary>
		[WebMethod]
		public string test16_addSaleCard_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
		{
			string str;
			try
			{
				// u_id comes from cihaz_depo by slot when the device's c_tip_id is 0 (a missing
				// type counts as 9), and otherwise from icecek_grup_tanim for the device's
				// ic_grup_id; either lookup falls back to 0. The debit is 0.45 instead of tl when
				// the device type is 1 and the price is exactly 0.50, as with tl 50. In the ELSE
				// branch this method never replaces the /ust markers, so they stay literal in the
				// logged text.
				string str1 = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\nBEGIN\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{mac_adres}')\r\n\r\n\r\nupdate uyeler set bakiye=bakiye-(case when (select c_tip_id from cihazlar where cihaz_id={dev_id})=1 and {tl}=0.5 then 0.45 else {tl} end) where uye_id={cardId}\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac_adres}')\r\nselect 'BHATA'\r\nEND";
				str1 = str1.Replace("{cihaz_id}", Number(dev_id));
				// The password value never reaches the SQL; the logged text gets *** in its place.
				str1 = str1.Replace("{pass}", "***");
				str1 = str1.Replace("{dev_id}", Number(dev_id));
				str1 = str1.Replace("{sales_id}", Number(sales_id));
				str1 = str1.Replace("{saleType}", Number(saleType));
				str1 = str1.Replace("{cardId}", Number(cardId));
				// {cardId1} needs its own replacement because "{cardId}" does not match inside
				// "{cardId1}".
				str1 = str1.Replace("{cardId1}", Number(cardId));
				// With siraeksi "1" the slot is shifted down by one, so sira "5" becomes "4".
				// Convert.ToInt32 skips Number here: a non-integer throws FormatException, and a
				// null sira becomes -1.
				if (siraeksi != "1")
				{
					str1 = str1.Replace("{sira}", Number(sira));
				}
				else
				{
					str1 = str1.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
				}
				str1 = str1.Replace("{tarih}", Quote(tarih));
				str1 = str1.Replace("{saat}", Quote(saat));
				str1 = str1.Replace("{tl}", string.Concat("(convert(decimal(18, 2), ", Number(tl), ") / 100)"));
				// The client address from the current request fills both the sale row and the
				// logged text.
				str1 = str1.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
				// These fill the {kay_tarih} and {kay_saat} tokens, which only the logged
				// ELSE-branch text contains; the sale row itself takes its dates from getdate().
				str1 = str1.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				str1 = str1.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				str1 = str1.Replace("{mac_adres}", Quote(mac_adres));
				// The first cell is expected to be 'OK' from the OUTPUT clause or 'BHATA' from the
				// ELSE branch. An empty result makes Rows[0] throw, and the reply becomes "HATA".
				str = this.db.GetDataTable_testdb(str1).Rows[0][0].ToString();
			}
			catch (Exception exception)
			{
				str = "HATA";
			}
			return str;
		}

		/// <summary>
		/// Looks up an active member by cardhex and replies with the balance in hundredths, a comma
		/// and the uye_id, showing a negative balance as 0. For example, bakiye 12.34 and uye_id 7
		/// give "1234,7". Device id "121" always gets "0" without a lookup, and an unknown or
		/// inactive card gets "HATA".
		/// </summary>
		[WebMethod]
		public string kart_sorgulaYeni_yukle(string kartid, string cihaz_id)
		{
			string str;
			try
			{
				string str1 = (cihaz_id == "121" ? "select '0'" : "IF EXISTS(select 1 from uyeler where cardhex like '{kartid}' and uye_durum=1)\r\nBEGIN\r\nSELECT CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye<0 then 0 else bakiye end) *100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where uye_durum=1 and cardhex like '{kartid}'\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT 'HATA' END");
				str1 = str1.Replace("{kartid}", Quote(kartid));
				str1 = str1.Replace("{cihaz_id}", Quote(cihaz_id));
				// When several active members share the card value, only the first returned row is
				// read.
				str = this.db.GetDataTable_velvero(str1).Rows[0][0].ToString();
			}
			catch (Exception exception)
			{
				str = "HATA";
			}
			return str;
		}

		/// <summary>
		/// Same lookup as kart_sorgulaYeni_yukle but on bakiye2. A balance that rounds to 0 in
		/// hundredths, and any negative balance, replies "HATA" instead of "0,id".
		/// </summary>
		[WebMethod]
		public string kart_sorgulaYeni_yukle_cyvotec(string kartid, string cihaz_id)
		{
			string str;
			try
			{
				string str1 = "IF EXISTS(select 1 from uyeler where cardhex like '{kartid}' and uye_durum=1)\r\nBEGIN\r\nSELECT \r\nCASE when\r\nCONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye2<0 then 0 else bakiye2 end) *100))>0\r\nthen\r\nCONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye2<0 then 0 else bakiye2 end) *100))+','+ISNULL(convert(nvarchar(20),uye_id),'0')\r\nelse 'HATA' END\r\nfrom uyeler where uye_durum=1 and cardhex like '{kartid}'\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT 'HATA' END";
				str1 = str1.Replace("{kartid}", Quote(kartid));
				str1 = str1.Replace("{cihaz_id}", Quote(cihaz_id));
				str = this.db.GetDataTable_velvero(str1).Rows[0][0].ToString();
			}
			catch (Exception exception)
			{
				str = "HATA";
			}
			return str;
		}

		/// <summary>
		/// Same reply format as kart_sorgulaYeni_yukle, without the device "121" shortcut.
		/// </summary>
		[WebMethod]
		public string kart_sorgulaYeni_yukle_elnelix(string kartid, string cihaz_id)
		{
			string str;
			try
			{
				string str1 = "IF EXISTS(select 1 from uyeler where uye_durum=1 and cardhex like '{kartid}')\r\nBEGIN\r\nSELECT CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye<0 then 0 else bakiye end) *100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where uye_durum=1 and cardhex like '{kartid}'\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT 'HATA' END";
				str1 = str1.Replace("{kartid}", Quote(kartid));
				str1 = str1.Replace("{cihaz_id}", Quote(cihaz_id));
				str = this.db.GetDataTable_velvero(str1).Rows[0][0].ToString();
			}
			catch (Exception exception)
			{
				str = "HATA";
			}
			return str;
		}

		/// <summary>
		/// Adds yuklenen hundredths to an existing member's balance and replies 'OK', so 500 adds
		/// 5. The log_bakiye row is written first, so its amount column holds the balance before
		/// the top-up. An unknown uye_id replies 'HATA'.
		/// </summary>
		[WebMethod]
		public string kart_yukle(string uyeid, string yuklenen, string cihaz_id)
		{
			string str;
			try
			{
				string str1 = "IF EXISTS(select 1 from uyeler where uye_id={uyeid})\r\nBEGIN\r\ninsert into log_bakiye(uye_id,eklenen,amount,tarih,saat,yontem,cihaz_id) values({uyeid},{yuklenen}/100,(select bakiye from uyeler where uye_id={uyeid}),convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'OTOMAT_YUKLEME_BUTON',{cihaz_id})\r\nUPDATE uyeler set bakiye=bakiye+{yuklenen}/100 OUTPUT 'OK' where uye_id={uyeid}\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT 'HATA' END";
				str1 = str1.Replace("{uyeid}", Number(uyeid));
				str1 = str1.Replace("{cihaz_id}", Number(cihaz_id));
				str1 = str1.Replace("{yuklenen}", Number(yuklenen));
				str1 = str1.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				str1 = str1.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				str = this.db.GetDataTable_velvero(str1).Rows[0][0].ToString();
			}
			catch (Exception exception)
			{
				str = "HATA";
			}
			return str;
		}

		/// <summary>
		/// Same top-up as kart_yukle, but the log_bakiye row records only member, amount, date,
		/// time and method, with no prior balance and no device.
		/// </summary>
		[WebMethod]
		public string kart_yukle_elnelix(string uyeid, string yuklenen, string cihaz_id)
		{
			string str;
			try
			{
				string str1 = "IF EXISTS(select 1 from uyeler where uye_id={uyeid})\r\nBEGIN\r\ninsert into log_bakiye(uye_id,eklenen,tarih,saat,yontem) values({uyeid},{yuklenen}/100,convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'OTOMAT_YUKLEME_BUTON')\r\nUPDATE uyeler set bakiye=bakiye+{yuklenen}/100 OUTPUT 'OK' where uye_id={uyeid}\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT 'HATA' END";
				str1 = str1.Replace("{uyeid}", Number(uyeid));
				str1 = str1.Replace("{yuklenen}", Number(yuklenen));
				str1 = str1.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				str1 = str1.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				str = this.db.GetDataTable_velvero(str1).Rows[0][0].ToString();
			}
			catch (Exception exception)
			{
				str = "HATA";
			}
			return str;
		}

		/// <summary>
		/// Registers an RF card once. It replies 'KART TANIMLI' if kart_hex is already in
		/// rf_kartlar, and otherwise inserts the card with the current date and time, the caller's
		/// address, 0, 500 and 'ISIMSIZ KART' and replies 'OK'. The insert values are joined in
		/// directly, while the existence check uses the {kart_hex} token.
		/// </summary>
		[WebMethod]
		public string record_rf_kart(string kart_hex, string kart_dec)
		{
			string str;
			try
			{
				string str1 = "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')\r\nBEGIN\r\nSELECT 'KART TANIMLI'\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into rf_kartlar OUTPUT 'OK' values('" + Quote(kart_hex) + "','" + Quote(kart_dec) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART') END";
				str1 = str1.Replace("{kart_hex}", Quote(kart_hex));
				str = this.db.GetDataTable_velvero(str1).Rows[0][0].ToString();
			}
			catch (Exception exception)
			{
				str = "HATA";
			}
			return str;
		}

		[WebMethod]
		public string sale_rf_kart(string kart_hex, string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
		{
			string str;
			try
			{
				string str1 = "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')\r\nBEGIN\r\ndeclare @kalan nvarchar(20) \r\nupdate rf_kartlar set bakiye=bakiye-{tl} where kart_hex='{kart_hex}'\r\ninsert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) values('{dev_id}',{sale_id},'{tarih}','{saat}','{sira}',convert(decimal(18,2),(convert(decimal(18,2),{tl})/100)),'{host_adres}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108))\r\nselect @kalan=bakiye from rf_kartlar where kart_hex='{kart_hex}'\r\nselect @kalan\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT 'HATA' END";
				str1 = str1.Replace("{kart_hex}", Quote(kart_hex));
				str1 = str1.Replace("{tl}", Number(tl));
				str1 = str1.Replace("{dev_id}", Quote(dev_id));
				str1 = str1.Replace("{sale_id}", Number(sales_id));
				str1 = str1.Replace("{tarih}", Quote(tarih));
				str1 = str1.Replace("{saat}", Quote(saat));
				str1 = str1.Replace("{sira}", Quote(sira));
				str1 = str1.Replace("{host_adres}", HttpContext.Current.Request.UserHostAddress);
				str1 = str1.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				str1 = str1.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				str = this.db.GetDataTable_velvero(str1).Rows[0][0].ToString();
			}
			catch (Exception exception)
			{
				str = "HATA";
			}
			return str;
		}

		/// <summary>
		/// Inserts a batch of sale rows, given in veri as a VALUES list, for a known device; for an
		/// unknown device it logs veri and replies 'BHATA'. Any exception is logged with its text
		/// into otomat_satis_log, and the reply is still "OK".
		/// </summary>
		[WebMethod]
		public string addSaleP_cms_m(string mac_adres, string dev_id, string pass, string veri)
		{
			string str;
			try
			{
				// veri is replaced by the result of Fonksiyon.satis_verisi; if that call throws,
				// the catch logs the raw value.
				veri = Fonksiyon.satis_verisi(veri);
				string str1 = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\nBEGIN\r\n\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,kart_no,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' VALUES {veri}\r\n\r\n\r\n\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into otomat_satis_log values('HATA:{veri1}.replace',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac_adres}')\r\nselect 'BHATA'\r\nEND";
				str1 = str1.Replace("{cihaz_id}", Number(dev_id));
				str1 = str1.Replace("{pass}", pass);
				str1 = str1.Replace("{dev_id}", Number(dev_id));
				// The order of these replacements matters. /ust markers in veri become quotes, and
				// each {c1}…{c2} pair expands into a price in hundredths plus the trailing
				// columns. For example, {c1}250{c2} ends up as (convert(decimal(18, 2), 250) /
				// 100),0,'9999','date','time','mac', which fills sat_u_fiyat through mac_adres.
				// The {ip_adres}, {kay_tarih}, {kay_saat} and {mac_adres} tokens that {c2} brings
				// in must be replaced after it.
				str1 = str1.Replace("{veri}", veri.Replace("/ust", "'"));
				str1 = str1.Replace("{c1}", "(convert(decimal(18, 2), ");
				str1 = str1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
				str1 = str1.Replace("/ust", "'");
				// {veri1} takes veri with its /ust markers intact, because the global /ust pass
				// has already run. The second {c1}/{c2} pass expands tokens in this logged copy,
				// and the /ust markers it adds stay literal.
				str1 = str1.Replace("{veri1}", Quote(veri));
				str1 = str1.Replace("{c1}", "(convert(decimal(18, 2), ");
				str1 = str1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
				// The stored ip_adres is the fixed text 9999 for every row.
				str1 = str1.Replace("{ip_adres}", "9999");
				str1 = str1.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
				str1 = str1.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
				str1 = str1.Replace("{mac_adres}", Quote(mac_adres));
				str = this.db.GetDataTable_velvero(str1).Rows[0][0].ToString();
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				// This error log runs outside any try, so if the insert fails the exception leaves
				// the method instead of producing a reply.
				string str2 = "insert into otomat_satis_log OUTPUT 'BHATA' values('{veri1}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'HATA:" + Quote(exception.ToString()) + "','{mac_adres}')";
				str2 = str2.Replace("{veri1}", Quote(veri));
				str2 = str2.Replace("{mac_adres}", Quote(mac_adres));
				this.db.GetDataTable_velvero(str2).Rows[0][0].ToString();
				str = "OK";
			}
			return str;
		}

		/// <summary>
		/// Inserts the RF card without an existence check and replies with a JSON array of
		/// get_ws_sorgu_model1, one entry per returned row, with veri1 holding that row's first
		/// cell. The array is empty when no row came back or the insert threw. Each outcome also
		/// writes a success or failure row to otomat_satis_log through the helper's command method.
		/// </summary>
		[WebMethod]
		public string record_rf_kart_json(string kart_hex, string kart_dec)
		{
			List<get_ws_sorgu_model1> get_ws_sorgu_model1 = new List<get_ws_sorgu_model1>();
			get_ws_sorgu_model1.Clear();
			try
			{
				int num = 0;
				DataTable dataTable = this.db.GetDataTable_velvero("insert into rf_kartlar OUTPUT 'OK' values('" + Quote(kart_hex) + "','" + Quote(kart_dec) + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART')");
				foreach (DataRow row in dataTable.Rows)
				{
					get_ws_sorgu_model1.Add(new get_ws_sorgu_model1()
					{
						veri1 = row[0].ToString()
					});
					// num only records that at least one row came back, which picks the success
					// log entry.
					num = 1;
				}
				if (num != 1)
				{
					this.db.cmd_veldedex(string.Concat("insert into otomat_satis_log values('RF KART HATA', '", DateTime.Now.ToString("dd.MM.yyyy"), "', '", DateTime.Now.ToString("HH:mm:ss"), "','", HttpContext.Current.Request.UserHostAddress, "','YOK')"));
				}
				else
				{
					this.db.cmd_veldedex(string.Concat("insert into otomat_satis_log values('RF KART KAYDEDİLDİ', '", DateTime.Now.ToString("dd.MM.yyyy"), "', '", DateTime.Now.ToString("HH:mm:ss"), "','", HttpContext.Current.Request.UserHostAddress, "','YOK')"));
				}
			}
			catch (Exception exception)
			{
				this.db.cmd_veldedex(string.Concat("insert into otomat_satis_log values('RF KART HATA', '", DateTime.Now.ToString("dd.MM.yyyy"), "', '", DateTime.Now.ToString("HH:mm:ss"), "','", HttpContext.Current.Request.UserHostAddress, "','YOK')"));
			}
			return JsonConvert.SerializeObject(get_ws_sorgu_model1);
		}

		/// <summary>
		/// Plain holder for a city, region and country, with no behaviour of its own.
		/// </summary>
		public class LocationInfo
		{
			public string City { get; set; }

			public string Region { get; set; }

			public string Country { get; set; }

			public LocationInfo()
			{
			}
		}
	}
}
