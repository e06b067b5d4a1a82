using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.IO;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Globalization;

namespace ws_otomat_uygulama
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class vend_sales_efe : System.Web.Services.WebService
    {
        /// <summary>
        /// Helper that every web method below uses to run its assembled SQL. The GetDataTable_efe,
        /// GetDataTable_efe_ and GetDataTable_efe2 calls are read as tables whose Rows[0][0] is the
        /// reply. The return value of cmd_veldedex is not read anywhere here.
        /// </summary>
        Fonksiyon db = new Fonksiyon();

        /// <summary>
        /// Doubles every single quote so that a value placed between two quotes in the SQL text
        /// stays inside that one literal, for example O'Neil becomes O''Neil. A null input returns
        /// null. When null is later passed to string.Replace as the new value, the placeholder is
        /// removed rather than filled.
        /// </summary>
        private static string Tirnak(string s)
        {
            return s == null ? null : s.Replace("'", "''");
        }

        /// <summary>
        /// Checks that the text parses as an invariant-culture decimal, allowing surrounding
        /// spaces, a sign and a dot, and throws FormatException otherwise. On success it returns
        /// the original string unchanged, spaces included. For example, " -3 " and "12.5" pass,
        /// while "1,000", "1e3", an empty string and null all throw. Callers rely on the throw
        /// reaching their own catch, which turns a bad number into the method's error reply before
        /// any SQL runs.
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
        /// Returns a firmware image, or a small status file, to a telemetry module that reports its
        /// MAC, password and current firmware number vsk. The database decides which reply applies.
        /// The file chosen is read whole and returned as the byte[] result.
        /// </summary>
        [WebMethod]
        public byte[] DownloadFile(string mac, string pass, string vsk)
        {
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                string strCommands = "";
                DataSet dt;
                // When a telemetri_ayar row matches the MAC and either the password or
                // gonder_update=1, the batch selects UPDATE if the stored firmware_vsk is greater
                // than vsk and OK otherwise, then logs the same word. For example, a stored value
                // of 12 against vsk 11 gives UPDATE, and against 12 gives OK. With no matching row
                // it logs an UPDATE ERROR entry and selects HATA. In both branches the select that
                // yields the reply is the only result set the batch produces.
                strCommands = (@"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
END");
                // The date placeholders sit inside quotes in the template, so '{kay_tarih}'
                // becomes ''+convert(nvarchar(20),getdate(),104)+''. That concatenates two empty
                // strings around the database server's current date in dd.mm.yyyy form; style 108
                // gives hh:mi:ss in the same way. These must be replaced before the user values
                // are inserted.
                strCommands = strCommands.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands = strCommands.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                // The caller's address from the current HTTP request is written into the log rows
                // as it is reported.
                strCommands = strCommands.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strCommands = strCommands.Replace("{mac}", mac);
                strCommands = strCommands.Replace("{pass}", pass);
                strCommands = strCommands.Replace("{vsk}", vsk);
                // An empty result makes Rows[0] throw, which sends control to the catch and the
                // DENIED file. Any reply other than UPDATE or OK, HATA included, falls to the
                // final else.
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                if (resp == "UPDATE")
                {
                    FileStream fs1 = null;
                    // Allocates a buffer the size of the file and fills it with a single Read
                    // call. The (int) cast limits the length that fits in one array.
                    fs1 = File.Open(@"C:\VELDEDEX\AO_CASHLESS.ino.nodemcu.bin", FileMode.Open, FileAccess.Read);
                    byte[] bytes = new byte[fs1.Length];
                    int numBytesToRead32 = (int)fs1.Length;
                    fs1.Read(bytes, 0, numBytesToRead32);
                    fs1.Close();
                    return bytes;
                }
                else if (resp == "OK")
                {
                    FileStream fs1 = null;
                    // The file names OK and DENIED are relative paths, so File.Open resolves them
                    // against the process's current directory rather than the site folder.
                    fs1 = File.Open(@"OK", FileMode.Open, FileAccess.Read);
                    byte[] bytes = new byte[fs1.Length];
                    int numBytesToRead32 = (int)fs1.Length;
                    fs1.Read(bytes, 0, numBytesToRead32);
                    fs1.Close();
                    return bytes;
                }
                else
                {
                    FileStream fs1 = null;
                    fs1 = File.Open(@"DENIED", FileMode.Open, FileAccess.Read);
                    byte[] bytes = new byte[fs1.Length];
                    int numBytesToRead32 = (int)fs1.Length;
                    fs1.Read(bytes, 0, numBytesToRead32);
                    fs1.Close();
                    return bytes;
                }
            }
            catch (Exception x)
            {
                // If DENIED cannot be opened here, the exception is not caught again and leaves
                // the web method.
                FileStream fs1 = null;
                fs1 = File.Open(@"DENIED", FileMode.Open, FileAccess.Read);
                byte[] bytes = new byte[fs1.Length];
                int numBytesToRead32 = (int)fs1.Length;
                fs1.Read(bytes, 0, numBytesToRead32);
                fs1.Close();
                return bytes;
            }
        }
        /// <summary>
        /// Records a single sale row for device dev_id and slot sira with price tl in hundredths.
        /// It returns OK when the insert runs without an exception and HATA otherwise, for example
        /// when dev_id, sales_id, sira or tl is not numeric.
        /// </summary>
        [WebMethod]
        public String record(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
           List<get_ws_login_model> list = new List<get_ws_login_model>();
            list.Clear();
            try
            {
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);

                // u_id is chosen by device type. If cihazlar.c_tip_id for the device is 0, it is
                // the cihaz_depo product in that slot; otherwise it is the drink in the device's
                // ic_grup_id group for that slot, and a missing device counts as type 9. The cost
                // column follows the same split: the product's u_alis_fiyat for type 0, otherwise
                // the sum over the drink's recipe lines. A recipe line with gr_tip 2 costs
                // u_alis_fiyat/gr_birim*ihtiyac, so 40/1000*12 = 0.48; any other line costs
                // u_alis_fiyat*ihtiyac. The price is tl/100, so 250 becomes 2.50, and the kay
                // dates come from the web server clock.
                string strCommands = "insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' \r\n\r\nvalues('" + dev_id + "'," + sales_id + ",0,0,(case when ISNULL((select c_tip_id from cihazlar where cihaz_id=" + dev_id + "),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira='" + sira + "'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id=" + dev_id + ") and sira=" + sira + "),0) end),'" + tarih + "','" + saat + "','" + sira + "',(convert(decimal(18,2)," + tl + ")/100),(case when ISNULL((select c_tip_id from cihazlar where cihaz_id =" + dev_id + "),9)= 0 then ISNULL((select u_alis_fiyat from urunler where urunler.u_id= (select u_id from cihaz_depo where cihaz_id=" + dev_id + " and sira = '" + sira + "')),0)else (ISNULL((select SUM(CASE WHEN gr_tip = 2 THEN((u_alis_fiyat / gr_birim) * ihtiyac) ELSE(u_alis_fiyat * ihtiyac) END) from icecek, icecek_recete, urunler where urunler.u_id = icecek_recete.u_id and icecek.ic_id = icecek_recete.ic_id and icecek.ic_id = ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id = (select ic_grup_id from cihazlar where cihaz_id =" + dev_id + ") and sira = " + sira + "),0)),0)) end),'" + System.Web.HttpContext.Current.Request.UserHostAddress + "'" + ",'" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'" + ")";

                // The reply is built here rather than read from the database, so OK means only
                // that cmd_veldedex did not throw.
                db.cmd_veldedex(strCommands);
                return "OK";
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Records a batch of sales sent as a ready VALUES list in veri for device dev_id. It first
        /// writes a raw log copy of veri, then runs a batch that inserts the sales only if the
        /// device exists. The reply is OK, BHATA for an unknown device, or HATA on any exception.
        /// </summary>
        [WebMethod]
        public String addSaleP(string dev_id, string pass, string veri)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
            try
            {
                dev_id = Sayi(dev_id);
                // veri is replaced by the result of Fonksiyon.satis_verisi before any placeholder
                // work. Everything below operates on that returned text.
                veri = Fonksiyon.satis_verisi(veri);
                // The standalone log insert stores the text through its OUTPUT 'OK' clause, and
                // the fifth column is the fixed value YOK.
                string strCommands = "insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')";
                // If the device row exists, the batch logs veri and inserts the VALUES list with
                // OUTPUT 'OK'. Otherwise it logs the text prefixed with HATA: and selects BHATA.
                // Either way the first result set is that one status word.
                string strCommands1 = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' VALUES {veri}


END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
select 'BHATA'
END";
                strCommands1 = strCommands1.Replace("{cihaz_id}", dev_id);
                strCommands1 = strCommands1.Replace("{pass}", pass);
                strCommands1 = strCommands1.Replace("{dev_id}", dev_id);
                // Inside veri, /ust marks a single quote, so it is converted before the text
                // becomes the VALUES list. Doing the conversion on the copy keeps veri itself
                // unchanged for the {veri1} log copy below.
                strCommands1 = strCommands1.Replace("{veri}", veri.Replace("/ust", "'"));
                // {c1} and {c2} inside the inserted VALUES text wrap a price. For example,
                // {c1}250{c2} becomes (convert(decimal(18, 2), 250) /
                // 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust, which appends
                // a zero cost plus the address and date columns.
                strCommands1 = strCommands1.Replace("{c1}", "(convert(decimal(18, 2), ");
                strCommands1 = strCommands1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                // This pass turns the /ust markers added by {c2} into quotes, so the address and
                // dates become quoted literals whose placeholders are filled further down. The
                // order matters: had {c2} been expanded after this line, its markers would stay as
                // /ust text in the SQL.
                strCommands1 = strCommands1.Replace("/ust", "'");
                // The raw veri, still holding /ust, {c1} and {c2}, goes into the quoted log
                // literals. Because no quote characters are added here, the surrounding literal
                // stays closed where it should.
                strCommands1 = strCommands1.Replace("{veri1}", veri);
                // This second expansion only affects the {c1}/{c2} markers in the log copy. The
                // /ust markers it adds are never turned into quotes, so the logged text keeps them
                // as plain characters.
                strCommands1 = strCommands1.Replace("{c1}", "(convert(decimal(18, 2), ");
                strCommands1 = strCommands1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                strCommands1 = strCommands1.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                // As in the other methods, the quoted date placeholders turn into
                // ''+convert(...)+'' expressions, so the inserted sale and log rows take the
                // database server's date and time.
                strCommands1 = strCommands1.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands1 = strCommands1.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");

                // The same sequence is applied to the standalone log command, but this template
                // contains only {veri1} and the address and date placeholders, so only those
                // change it.
                strCommands = strCommands.Replace("{cihaz_id}", dev_id);
                strCommands = strCommands.Replace("{pass}", pass);
                strCommands = strCommands.Replace("{dev_id}", dev_id);
                strCommands = strCommands.Replace("{veri}", veri.Replace("/ust", "'"));
                strCommands = strCommands.Replace("{c1}", "(convert(decimal(18, 2), ");
                strCommands = strCommands.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                strCommands = strCommands.Replace("/ust", "'");
                strCommands = strCommands.Replace("{veri1}", veri);
                strCommands = strCommands.Replace("{c1}", "(convert(decimal(18, 2), ");
                strCommands = strCommands.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                strCommands = strCommands.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                // Unlike the batch above, the standalone log row gets the web server's date and
                // time as fixed text in dd.MM.yyyy and HH:mm:ss form.
                strCommands = strCommands.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                strCommands = strCommands.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // The log command runs first and its own reply is not returned. The method's reply
                // is the first cell of the conditional batch.
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return db.GetDataTable_efe(strCommands1).Rows[0][0].ToString();
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Returns an active member card's balance and member id for a device, and reserves the
        /// card for that device for a short time. The reply is either balance,id or HATA. kartid
        /// and cihaz_id are quote-doubled only, not checked as numbers.
        /// </summary>
        [WebMethod]
        public String kart_sorgulaYeni_cms_yeni(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
            try
            {
                kartid = Tirnak(kartid);
                cihaz_id = Tirnak(cihaz_id);
                string strCommands = "";
                // @sonuc takes balance*100 rounded to a whole number, with zero for a non-positive
                // balance, followed by a comma and uye_id. For example, a bakiye of 12.345 with
                // member 42 gives 1235,42. A row qualifies only if its last query came from the
                // same device or more than 40 seconds ago; a null sorgu_tarih falls back to a
                // fixed old date, so a card never queried before passes. For example, a card
                // queried on device 7 and then on device 9 after 30 seconds yields HATA, while
                // after 41 seconds device 9 gets it. If more than one row matches, the scalar
                // subquery raises an error and the reply is HATA.
                strCommands = (@"declare @cihazid nvarchar(20)
declare @kartno nvarchar(20)
declare @sonuc nvarchar(20)

set @cihazid='{cihazid}'
set @kartno='{kartid}'
set @sonuc=''

SELECT @sonuc=isnull((select CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye<=0 then 0 else bakiye end)*100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where uye_durum=1 and cardhex like @kartno and
(sorgu_cihaz_id=@cihazid or datediff(second,convert(datetime,isnull(sorgu_tarih,'01.05.2022')),convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108))>40)),isnull((select 'HATA' from uyeler where uye_durum=1 and cardhex like @kartno),'HATA'))

if @sonuc!='HATA'
begin
update uyeler set sorgu_tarih=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108),sorgu_cihaz_id=@cihazid output @sonuc where uye_durum=1 and cardhex like @kartno
end
else
begin
select @sonuc
end");

                // Because kartid and cihaz_id are substituted into quoted SET statements, a value
                // longer than 20 characters is cut to fit the nvarchar(20) variables. The same
                // limit applies to the balance,id text held in @sonuc.
                strCommands = strCommands.Replace("{cihazid}", cihaz_id);
                strCommands = strCommands.Replace("{kartid}", kartid);
                // In the success branch the reply comes from the UPDATE's OUTPUT @sonuc, which
                // also stamps sorgu_tarih and sorgu_cihaz_id. That stamp is what starts the
                // 40-second hold for other devices.
                string resp = db.GetDataTable_efe_(strCommands).Rows[0][0].ToString();

                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Works like kart_sorgulaYeni_cms_yeni, but the first subquery also requires bakiye&gt;0.
        /// A card with zero or negative balance therefore gets HATA instead of a 0 balance.
        /// </summary>
        [WebMethod]
        public String kart_sorgulaYeni_cms(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
            try
            {
                kartid = Tirnak(kartid);
                cihaz_id = Tirnak(cihaz_id);
                string strCommands = "";
                // Because of the added bakiye>0 filter, the case that maps a non-positive balance
                // to 0 never takes effect here. The 40-second device hold and the reply format are
                // unchanged.
                strCommands = (@"declare @cihazid nvarchar(20)
declare @kartno nvarchar(20)
declare @sonuc nvarchar(20)

set @cihazid='{cihazid}'
set @kartno='{kartid}'
set @sonuc=''

SELECT @sonuc=isnull((select CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye<=0 then 0 else bakiye end)*100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where bakiye>0 and uye_durum=1 and cardhex like @kartno and
(sorgu_cihaz_id=@cihazid or datediff(second,convert(datetime,isnull(sorgu_tarih,'01.05.2022')),convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108))>40)),isnull((select 'HATA' from uyeler where uye_durum=1 and cardhex like @kartno),'HATA'))

if @sonuc!='HATA'
begin
update uyeler set sorgu_tarih=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108),sorgu_cihaz_id=@cihazid output @sonuc where uye_durum=1 and cardhex like @kartno
end
else
begin
select @sonuc
end");

                strCommands = strCommands.Replace("{cihazid}", cihaz_id);
                strCommands = strCommands.Replace("{kartid}", kartid);
                string resp = db.GetDataTable_efe_(strCommands).Rows[0][0].ToString();

                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Works like kart_sorgulaYeni_cms_yeni, but it drops every uye_durum=1 condition, so
        /// inactive member rows are also looked up and stamped. It runs through GetDataTable_efe
        /// rather than GetDataTable_efe_.
        /// </summary>
        [WebMethod]
        public String kart_sorgulaYeni_cms_1433(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
            try
            {
                kartid = Tirnak(kartid);
                cihaz_id = Tirnak(cihaz_id);
                string strCommands = "";
                // With the status filter gone, any row whose cardhex matches counts, both for the
                // balance reply and for the device stamp in the UPDATE.
                strCommands = (@"declare @cihazid nvarchar(20)
declare @kartno nvarchar(20)
declare @sonuc nvarchar(20)

set @cihazid='{cihazid}'
set @kartno='{kartid}'
set @sonuc=''

SELECT @sonuc=isnull((select CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye<=0 then 0 else bakiye end)*100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where cardhex like @kartno and
(sorgu_cihaz_id=@cihazid or datediff(second,convert(datetime,isnull(sorgu_tarih,'01.05.2022')),convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108))>40)),isnull((select 'HATA' from uyeler where cardhex like @kartno),'HATA'))

if @sonuc!='HATA'
begin
update uyeler set sorgu_tarih=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108),sorgu_cihaz_id=@cihazid output @sonuc where cardhex like @kartno
end
else
begin
select @sonuc
end");

                strCommands = strCommands.Replace("{cihazid}", cihaz_id);
                strCommands = strCommands.Replace("{kartid}", kartid);
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();

                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// A variant of the card lookup that strips leading zeros from the card number, reports a
        /// non-positive balance as 1 (100 after scaling) and limits one group of members by
        /// balance. On an exception it returns the exception text instead of HATA.
        /// </summary>
        [WebMethod]
        public String kart_sorgulaYeni(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
            try
            {
                kartid = Tirnak(kartid);
                cihaz_id = Tirnak(cihaz_id);
                // Up to four leading zeros are removed, one per line, so 000A1F becomes A1F and
                // 00000 becomes 0. An input of 0 becomes empty after one strip, and the next
                // Substring(0, 1) then throws. An empty or null kartid throws at once, so the
                // caller receives the exception text.
                if (kartid.Substring(0, 1) == "0") { kartid = kartid.Substring(1, kartid.Length - 1); }
                if (kartid.Substring(0, 1) == "0") { kartid = kartid.Substring(1, kartid.Length - 1); }
                if (kartid.Substring(0, 1) == "0") { kartid = kartid.Substring(1, kartid.Length - 1); }
                if (kartid.Substring(0, 1) == "0") { kartid = kartid.Substring(1, kartid.Length - 1); }
                string strCommands = "";
                // Members whose uye_email starts with 1500 qualify only while bakiye is below 51;
                // all other active members qualify at any balance. The 40-second device hold, the
                // UPDATE stamp and the HATA fallback work as in kart_sorgulaYeni_cms_yeni.
                strCommands = (@"declare @cihazid nvarchar(20)
declare @kartno nvarchar(20)
declare @sonuc nvarchar(20)

set @cihazid='{cihazid}'
set @kartno='{kartid}'
set @sonuc=''

SELECT @sonuc=isnull((select CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye<=0 then 1 else bakiye end)*100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where ((uye_email not like '1500%') or (uye_email like '1500%' and bakiye<51)) and uye_durum=1 and cardhex like @kartno and
(sorgu_cihaz_id=@cihazid or datediff(second,convert(datetime,isnull(sorgu_tarih,'01.05.2022')),convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108))>40)),isnull((select 'HATA' from uyeler where uye_durum=1 and cardhex like @kartno),'HATA'))

if @sonuc!='HATA'
begin
update uyeler set sorgu_tarih=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108),sorgu_cihaz_id=@cihazid output @sonuc where uye_durum=1 and cardhex like @kartno
end
else
begin
select @sonuc
end");

                // The order of these two replacements makes no difference, since neither
                // placeholder text appears in the other's value.
                strCommands = strCommands.Replace("{kartid}", kartid);
                strCommands = strCommands.Replace("{cihazid}", cihaz_id);
                string resp = db.GetDataTable_efe_(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                // Returns the full exception text, stack trace included, as the reply string.
                return x.ToString();
            }
        }
        /// <summary>
        /// A simpler card lookup without the device hold, the status filter or any update. It
        /// replies balance*100,uye_id for a matching cardhex, with a zero balance reported as 100,
        /// and HATA otherwise. The query runs through GetDataTable_efe2.
        /// </summary>
        [WebMethod]
        public String kart_sorgulaYeni_test2(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
            try
            {
                kartid = Tirnak(kartid);
                string strCommands = "";
                // If several rows match the pattern, the SELECT returns them all and only the
                // first row's value becomes the reply. A negative balance is not changed by the
                // case expression and is scaled as it is.
                strCommands = (@"IF EXISTS(select 1 from uyeler where cardhex like '{kartid}')
BEGIN
SELECT CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye=0 then 1 else bakiye end)*100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where cardhex like '{kartid}'
END
ELSE
BEGIN
SELECT 'HATA' END");
                strCommands = strCommands.Replace("{kartid}", kartid);
                string resp = db.GetDataTable_efe2(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Runs the same lookup and reply format as kart_sorgulaYeni_test2, but through
        /// GetDataTable_efe.
        /// </summary>
        [WebMethod]
        public String kart_sorgulaYeni_test(string kartid, string cihaz_id)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
            try
            {
                kartid = Tirnak(kartid);
                string strCommands = "";
                strCommands = (@"IF EXISTS(select 1 from uyeler where cardhex like '{kartid}')
BEGIN
SELECT CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye=0 then 1 else bakiye end)*100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where cardhex like '{kartid}'
END
ELSE
BEGIN
SELECT 'HATA' END");
                strCommands = strCommands.Replace("{kartid}", kartid);
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Accepts the same arguments as addSaleP_m and replies with the first cell of the fixed
        /// batch select 'OK', which is OK whenever the helper runs it. Its inputs are not passed
        /// through Tirnak or Sayi.
        /// </summary>
        [WebMethod]
        public String addSaleP_cms_m(string mac_adres, string dev_id, string pass, string veri)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
            try
            {
                // The template contains none of the placeholders replaced below, so the batch text
                // stays as written through every Replace call.
                string strCommands1 = @"select 'OK'";
                strCommands1 = strCommands1.Replace("{cihaz_id}", dev_id);
                strCommands1 = strCommands1.Replace("{pass}", pass);
                strCommands1 = strCommands1.Replace("{dev_id}", dev_id);
                strCommands1 = strCommands1.Replace("{veri}", veri.Replace("/ust", "'"));
                strCommands1 = strCommands1.Replace("{c1}", "(convert(decimal(18, 2), ");
                strCommands1 = strCommands1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                strCommands1 = strCommands1.Replace("/ust", "'");
                strCommands1 = strCommands1.Replace("{veri1}", veri);
                strCommands1 = strCommands1.Replace("{c1}", "(convert(decimal(18, 2), ");
                strCommands1 = strCommands1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                strCommands1 = strCommands1.Replace("{ip_adres}", "9999");
                strCommands1 = strCommands1.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands1 = strCommands1.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                strCommands1 = strCommands1.Replace("{mac_adres}", mac_adres);

                return db.GetDataTable_efe(strCommands1).Rows[0][0].ToString();
            }
            catch (Exception x)
            {
                // Any exception, such as a null veri making veri.Replace throw, writes a log row
                // whose fourth column holds HATA: followed by the exception text, then returns
                // HATA. An exception thrown by this log insert itself is not caught and leaves the
                // web method.
                string strCommands = "insert into otomat_satis_log OUTPUT 'BHATA' values('{veri1}','{kay_tarih}','{kay_saat}','HATA:" + x.ToString() + "','{mac_adres}')";
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return "HATA";
            }
        }
        /// <summary>
        /// Records a batch of sales from veri for device dev_id, as addSaleP does, but the insert
        /// also fills kart_no and mac_adres and no separate log row is written first. The reply is
        /// OK, BHATA for an unknown device, or HATA on an exception.
        /// </summary>
        [WebMethod]
        public String addSaleP_m(string mac_adres, string dev_id, string pass, string veri)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
            try
            {
                mac_adres = Tirnak(mac_adres);
                dev_id = Sayi(dev_id);
                veri = Fonksiyon.satis_verisi(veri);
                string strCommands = "";
                // The column list has fifteen entries, kart_no and mac_adres included. Each tuple
                // in veri must line up with it once {c2} has appended the zero cost, address, two
                // dates and MAC.
                string strCommands1 = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN

insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,kart_no,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' VALUES {veri}


END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                strCommands1 = strCommands1.Replace("{cihaz_id}", dev_id);
                strCommands1 = strCommands1.Replace("{pass}", pass);
                strCommands1 = strCommands1.Replace("{dev_id}", dev_id);
                strCommands1 = strCommands1.Replace("{veri}", veri.Replace("/ust", "'"));
                strCommands1 = strCommands1.Replace("{c1}", "(convert(decimal(18, 2), ");
                // This {c2} differs from the one in addSaleP by a trailing /ust{mac_adres}/ust, so
                // each expanded price also supplies the mac_adres column. For example, {c1}250{c2}
                // ends with ,'<the given mac>' after the later replacements.
                strCommands1 = strCommands1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                strCommands1 = strCommands1.Replace("/ust", "'");
                // The log copy keeps raw veri. Its /ust and expanded {c2} markers are not
                // converted, so the quoted log literal is not closed early.
                strCommands1 = strCommands1.Replace("{veri1}", veri);
                strCommands1 = strCommands1.Replace("{c1}", "(convert(decimal(18, 2), ");
                strCommands1 = strCommands1.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                strCommands1 = strCommands1.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strCommands1 = strCommands1.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands1 = strCommands1.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                // {mac_adres} is replaced last because the {c2} expansions above add new
                // {mac_adres} placeholders that must also be filled.
                strCommands1 = strCommands1.Replace("{mac_adres}", mac_adres);

                return db.GetDataTable_efe(strCommands1).Rows[0][0].ToString();
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Stores a telemetry heartbeat for a device and MAC and hands back any command queued for
        /// that pair. The reply is the stored komut, OK for a first-time pair, or HATA on error.
        /// </summary>
        [WebMethod]
        public String telemetri_durum_kaydet(string mac_adres, string dev_id, string tarih, string saat)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
            try
            {
                mac_adres = Tirnak(mac_adres);
                dev_id = Sayi(dev_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                // For a known pair, the SELECT reads komut before the UPDATE resets it to OK, so
                // the queued command is returned exactly once and later calls get OK until komut
                // is changed again. The same UPDATE refreshes the device's tarih, saat, address
                // and kay dates. A new pair replies OK and inserts a row whose komut is already
                // OK.
                string strCommands = (@"IF EXISTS(select 1 from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}')
BEGIN
SELECT komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
update telemetri_durum set komut='OK',kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END

ELSE BEGIN
SELECT 'OK'
insert into telemetri_durum(mac_adres,cihaz_id,tarih,saat,ip_adres,kay_tarih,kay_saat,komut) values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','ip_adres','{kay_tarih}','{kay_saat}','OK')
END");
                strCommands = strCommands.Replace("{cihaz_id}", dev_id);
                strCommands = strCommands.Replace("{mac_adres}", mac_adres);
                strCommands = strCommands.Replace("{tarih}", tarih);
                strCommands = strCommands.Replace("{saat}", saat);
                strCommands = strCommands.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                // The kay dates become ''+convert(...)+'' expressions as elsewhere, so both the
                // update and the insert store the database server's date and time.
                strCommands = strCommands.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands = strCommands.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Records a single sale when the device row exists and replies with OK from the insert's
        /// OUTPUT clause. An unknown device logs the attempted insert text and replies BHATA. HATA
        /// is returned when a numeric argument fails Sayi or the batch throws.
        /// </summary>
        [WebMethod]
        public String addSale(string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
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
                // The IF branch inserts one sale: u_id and cost are chosen by device type as in
                // record, card id and sale type come from cardId and saleType, and mac_adres is
                // the fixed text YOK. The ELSE branch stores a text copy of a similar insert, with
                // /ust where quotes would be, so the copy fits inside one quoted log literal. That
                // copy's cost is always the slot product's price. The result of the ELSE branch's
                // first statement is not a result set, so BHATA is the only reply it yields.
                string strCommands = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\nBEGIN\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},\r\n\r\n(case when \r\nISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 \r\nthen ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)\r\nelse (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))\r\nend),\r\n'{ip_adres}','{kay_tarih}','{kay_saat}','YOK')\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')\r\nselect 'BHATA'\r\nEND";
                // {cihaz_id} and {dev_id} both take the validated dev_id: the first is used in the
                // existence test, the second in the inserted values.
                strCommands = strCommands.Replace("{cihaz_id}", dev_id);
                strCommands = strCommands.Replace("{pass}", pass);
                strCommands = strCommands.Replace("{dev_id}", dev_id);
                strCommands = strCommands.Replace("{sales_id}", sales_id);
                strCommands = strCommands.Replace("{saleType}", saleType);
                strCommands = strCommands.Replace("{cardId}", cardId);
                strCommands = strCommands.Replace("{sira}", sira);
                strCommands = strCommands.Replace("{tarih}", tarih);
                strCommands = strCommands.Replace("{saat}", saat);
                // tl arrives in hundredths and is wrapped so that SQL divides it, for example 250
                // becomes (convert(decimal(18, 2), 250) / 100), which is 2.50. The same expression
                // is also written into the ELSE log text.
                strCommands = strCommands.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                strCommands = strCommands.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strCommands = strCommands.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands = strCommands.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                // The reply is the first cell: OK from the insert's OUTPUT, or BHATA from the
                // unknown-device branch.
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// The same as addSale, except that the MAC supplied by the caller goes into the mac_adres
        /// column and into the fifth log column instead of YOK.
        /// </summary>
        [WebMethod]
        public String addSale_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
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
                // The ELSE branch log text lists thirteen columns and leaves out mac_adres; the
                // MAC is recorded only in the log row's own fifth column.
                string strCommands = "IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})\r\nBEGIN\r\ninsert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},\r\n\r\n(case when \r\nISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 \r\nthen ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)\r\nelse (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))\r\nend),\r\n'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into otomat_satis_log values('pass={pass} insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')\r\nselect 'BHATA'\r\nEND";
                strCommands = strCommands.Replace("{cihaz_id}", dev_id);
                strCommands = strCommands.Replace("{pass}", pass);
                strCommands = strCommands.Replace("{dev_id}", dev_id);
                strCommands = strCommands.Replace("{sales_id}", sales_id);
                strCommands = strCommands.Replace("{saleType}", saleType);
                strCommands = strCommands.Replace("{cardId}", cardId);
                strCommands = strCommands.Replace("{sira}", sira);
                strCommands = strCommands.Replace("{tarih}", tarih);
                strCommands = strCommands.Replace("{saat}", saat);
                strCommands = strCommands.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                strCommands = strCommands.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strCommands = strCommands.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands = strCommands.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                strCommands = strCommands.Replace("{mac_adres}", mac_adres);
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Records a card sale for member cardId unless the device already has a sale with the same
        /// tarih and saat. A new sale also deducts the price from the member's balance and adds it
        /// to the member's puan. The reply is OK whenever the batch runs, whichever branch it took,
        /// and HATA on an exception.
        /// </summary>
        [WebMethod]
        public String addSaleCard_cms_m_(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl,string siraeksi)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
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
                // The duplicate test joins the stored tarih and saat with one space and compares
                // the result to the incoming pair for this device. For a new sale, the row is
                // inserted with zero cost, then bakiye falls and puan rises by tl/100; for
                // example, tl 250 moves 2.50. A repeat is written to otomat_satis_test2 and
                // selects BHATA, and the member's balance is left unchanged.
                string strCommands = @"IF NOT EXISTS(select 1 from otomat_satis where otomat_satis.tarih+' '+otomat_satis.saat='{tarih} {saat}' and otomat_satis.oto_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')
update uyeler set bakiye=bakiye-{tl},puan=puan+{tl} where uye_id={cardId}
END
ELSE
BEGIN
insert into otomat_satis_test2(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')
select 'BHATA'
END";
                strCommands = strCommands.Replace("{cihaz_id}", dev_id);
                strCommands = strCommands.Replace("{pass}", pass);
                strCommands = strCommands.Replace("{dev_id}", dev_id);
                strCommands = strCommands.Replace("{sales_id}", sales_id);
                strCommands = strCommands.Replace("{saleType}", saleType);
                strCommands = strCommands.Replace("{cardId}", cardId);
                // When siraeksi is exactly 1, the slot number is shifted down by one, so sira 5 is
                // stored and looked up as 4. Convert.ToInt32 throws for text such as 5.5 that
                // passed Sayi, which makes the reply HATA.
                if(siraeksi=="1")
                {
                    strCommands = strCommands.Replace("{sira}", (Convert.ToInt32(sira)-1).ToString());
                }
                else
                {
                    strCommands = strCommands.Replace("{sira}", sira);
                }
                strCommands = strCommands.Replace("{tarih}", tarih);
                strCommands = strCommands.Replace("{saat}", saat);
                strCommands = strCommands.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                strCommands = strCommands.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strCommands = strCommands.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands = strCommands.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                strCommands = strCommands.Replace("{mac_adres}", mac_adres);
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                // The batch's first cell is read, so an empty result still throws and yields HATA.
                // Its value is not checked, and a BHATA from the repeat branch also returns OK.
                return "OK";
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Records a card sale and then deducts the price from the member's balance. cardId 1
        /// selects a lookup by card number kart_no among active members, while any other value
        /// targets the member with that uye_id. Every path returns OK, the catch included.
        /// </summary>
        [WebMethod]
        public String addSaleCard_cms_m_yeni2(string mac_adres, string cardId, string kart_no, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
            try
            {
                mac_adres = Tirnak(mac_adres);
                cardId = Sayi(cardId);
                kart_no = Sayi(kart_no);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                string strCommands = "";
                string strCommands1 = "";
                // The test compares the string as validated by Sayi, so " 1" or 01 is not equal to
                // 1 and takes the uye_id branch.
                if (cardId != "1")
                {
                    strCommands = @"update uyeler set bakiye=bakiye-{tl} output 'OK' where uye_id={cardId}";
                    // u_id is the slot's product, matched on cihaz_depo.sira_1, only when the
                    // device's c_tip_id is 0; otherwise, or for an unknown device, it is 0. The
                    // cost column is stored as 0.
                    strCommands1 = @"insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,kart_no,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values({dev_id},{sales_id},{saleType},{cardId},{kart_no},(case when (select c_tip_id from cihazlar where cihazlar.cihaz_id={dev_id})=0 then isnull((select u_id from cihaz_depo where cihaz_depo.cihaz_id={dev_id} and cihaz_depo.sira_1='{sira}'),0) else 0 end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')";
                }
                else
                {
                    strCommands = @"update uyeler set bakiye=bakiye-{tl} output 'OK' where uye_durum=1 and cardhex='{kart_no}'";
                    // When cardId is 1, kart_id is the active member whose cardhex equals kart_no,
                    // falling back to 1 when there is none; the balance update matches the same
                    // rows. Because kart_no passed Sayi, only numeric card numbers reach here.
                    strCommands1 = @"insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,kart_no,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values({dev_id},{sales_id},{saleType},isnull((select uye_id from uyeler where cardhex='{kart_no}' and uye_durum=1),1),{kart_no},(case when (select c_tip_id from cihazlar where cihazlar.cihaz_id={dev_id})=0 then isnull((select u_id from cihaz_depo where cihaz_depo.cihaz_id={dev_id} and cihaz_depo.sira_1='{sira}'),0) else 0 end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')";
                }
                strCommands1 = strCommands1.Replace("{cihaz_id}", dev_id);
                strCommands1 = strCommands1.Replace("{pass}", pass);
                strCommands1 = strCommands1.Replace("{dev_id}", dev_id);
                strCommands1 = strCommands1.Replace("{sales_id}", sales_id);
                strCommands1 = strCommands1.Replace("{saleType}", saleType);
                strCommands1 = strCommands1.Replace("{cardId}", cardId);
                strCommands1 = strCommands1.Replace("{kart_no}", kart_no);
                // The siraeksi shift works as in addSaleCard_cms_m_. Here sira was only
                // quote-doubled, so any non-integer text makes Convert.ToInt32 throw and the reply
                // is still OK from the catch.
                if (siraeksi == "1")
                {
                    strCommands1 = strCommands1.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                else
                {
                    strCommands1 = strCommands1.Replace("{sira}", sira);
                }
                strCommands1 = strCommands1.Replace("{tarih}", tarih);
                strCommands1 = strCommands1.Replace("{saat}", saat);
                strCommands1 = strCommands1.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                strCommands1 = strCommands1.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands1 = strCommands1.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                strCommands1 = strCommands1.Replace("{mac_adres}", mac_adres);
                // The balance update takes only the scaled tl and the member key. With tl 250,
                // bakiye drops by 2.50.
                strCommands = strCommands.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                strCommands = strCommands.Replace("{cardId}", cardId);
                strCommands = strCommands.Replace("{kart_no}", kart_no);
                // The sale row is inserted first, and the balance is changed only after the insert
                // reports OK. A failed or empty insert leaves the balance as it was, but the reply
                // is OK either way.
                string resp1 = db.GetDataTable_efe(strCommands1).Rows[0][0].ToString();
                if(resp1=="OK")
                {
                    string resp = db.GetDataTable_efe_(strCommands).Rows[0][0].ToString();
                    return "OK";
                }
                else
                {
                    return "OK";
                }
            }
            catch (Exception x)
            {
                return "OK";
            }
        }
        /// <summary>
        /// Has the same body as addSaleCard_cms_m_yeni2: insert the sale with kart_no, then deduct
        /// tl/100 from the member chosen by uye_id, or by cardhex when cardId is 1, and reply OK on
        /// every path.
        /// </summary>
        [WebMethod]
        public String addSaleCard_cms_m_yeni(string mac_adres, string cardId, string kart_no,string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
            try
            {
                mac_adres = Tirnak(mac_adres);
                cardId = Sayi(cardId);
                kart_no = Sayi(kart_no);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                string strCommands = "";
                string strCommands1 = "";
                if (cardId != "1")
                {
                    strCommands = @"update uyeler set bakiye=bakiye-{tl} output 'OK' where uye_id={cardId}";
                    strCommands1 = @"insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,kart_no,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values({dev_id},{sales_id},{saleType},{cardId},{kart_no},(case when (select c_tip_id from cihazlar where cihazlar.cihaz_id={dev_id})=0 then isnull((select u_id from cihaz_depo where cihaz_depo.cihaz_id={dev_id} and cihaz_depo.sira_1='{sira}'),0) else 0 end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')";
                }
                else
                {
                    strCommands = @"update uyeler set bakiye=bakiye-{tl} output 'OK' where uye_durum=1 and cardhex='{kart_no}'";
                    strCommands1 = @"insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,kart_no,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values({dev_id},{sales_id},{saleType},isnull((select uye_id from uyeler where cardhex='{kart_no}' and uye_durum=1),1),{kart_no},(case when (select c_tip_id from cihazlar where cihazlar.cihaz_id={dev_id})=0 then isnull((select u_id from cihaz_depo where cihaz_depo.cihaz_id={dev_id} and cihaz_depo.sira_1='{sira}'),0) else 0 end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')";
                }
                strCommands1 = strCommands1.Replace("{cihaz_id}", dev_id);
                strCommands1 = strCommands1.Replace("{pass}", pass);
                strCommands1 = strCommands1.Replace("{dev_id}", dev_id);
                strCommands1 = strCommands1.Replace("{sales_id}", sales_id);
                strCommands1 = strCommands1.Replace("{saleType}", saleType);
                strCommands1 = strCommands1.Replace("{cardId}", cardId);
                strCommands1 = strCommands1.Replace("{kart_no}", kart_no);
                if (siraeksi == "1")
                {
                    strCommands1 = strCommands1.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                else
                {
                    strCommands1 = strCommands1.Replace("{sira}", sira);
                }
                strCommands1 = strCommands1.Replace("{tarih}", tarih);
                strCommands1 = strCommands1.Replace("{saat}", saat);
                strCommands1 = strCommands1.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                strCommands1 = strCommands1.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands1 = strCommands1.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                strCommands1 = strCommands1.Replace("{mac_adres}", mac_adres);
                strCommands = strCommands.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                strCommands = strCommands.Replace("{cardId}", cardId);
                strCommands = strCommands.Replace("{kart_no}", kart_no);
                string resp1 = db.GetDataTable_efe(strCommands1).Rows[0][0].ToString();
                if (resp1 == "OK")
                {
                    string resp = db.GetDataTable_efe_(strCommands).Rows[0][0].ToString();
                    return "OK";
                }
                else
                {
                    return "OK";
                }
            }
            catch (Exception x)
            {
                return "OK";
            }
        }
        /// <summary>
        /// Records a card sale without kart_no for member cardId and, once the insert reports OK,
        /// deducts tl/100 from bakiye and adds it to puan. Every path replies OK, exceptions
        /// included.
        /// </summary>
        [WebMethod]
        public String addSaleCard_cms_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl,string siraeksi)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
            try
            {
                mac_adres = Tirnak(mac_adres);
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                // Both columns use the same scaled amount, so tl 250 lowers bakiye by 2.50 and
                // raises puan by 2.50.
                string strCommands = @"update uyeler set bakiye=bakiye-{tl},puan=puan+{tl} output 'OK' where uye_id={cardId}";
                string strCommands1 = @"insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values({dev_id},{sales_id},{saleType},{cardId},(case when (select c_tip_id from cihazlar where cihazlar.cihaz_id={dev_id})=0 then isnull((select u_id from cihaz_depo where cihaz_depo.cihaz_id={dev_id} and cihaz_depo.sira_1='{sira}'),0) else 0 end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')";
                strCommands1 = strCommands1.Replace("{cihaz_id}", dev_id);
                strCommands1 = strCommands1.Replace("{pass}", pass);
                strCommands1 = strCommands1.Replace("{dev_id}", dev_id);
                strCommands1 = strCommands1.Replace("{sales_id}", sales_id);
                strCommands1 = strCommands1.Replace("{saleType}", saleType);
                strCommands1 = strCommands1.Replace("{cardId}", cardId);
                if (siraeksi == "1")
                {
                    strCommands1 = strCommands1.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                else
                {
                    strCommands1 = strCommands1.Replace("{sira}", sira);
                }
                strCommands1 = strCommands1.Replace("{tarih}", tarih);
                strCommands1 = strCommands1.Replace("{saat}", saat);
                strCommands1 = strCommands1.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                strCommands1 = strCommands1.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands1 = strCommands1.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                strCommands1 = strCommands1.Replace("{mac_adres}", mac_adres);
                strCommands = strCommands.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                strCommands = strCommands.Replace("{cardId}", cardId);
                // As in the _yeni variants, the balance change runs only after the insert's OUTPUT
                // reports OK, and it goes through GetDataTable_efe_.
                string resp1 = db.GetDataTable_efe(strCommands1).Rows[0][0].ToString();
                if (resp1 == "OK")
                {
                    string resp = db.GetDataTable_efe_(strCommands).Rows[0][0].ToString();
                    return "OK";
                }
                else
                {
                    return "OK";
                }
            }
            catch (Exception x)
            {
                return "OK";
            }
        }
        /// <summary>
        /// Works like addSaleCard_cms_m_, with the same duplicate test on tarih and saat and the
        /// same balance and puan change, but u_id is always 0. The reply is the batch's first cell
        /// rather than a fixed OK.
        /// </summary>
        [WebMethod]
        public String addSaleCard_cms_m_1433(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
            try
            {
                mac_adres = Tirnak(mac_adres);
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                // In the new-sale branch, the insert's OUTPUT 'OK' comes before the balance
                // update, which produces no result set. In the repeat branch, the
                // otomat_satis_test2 insert also outputs OK before the select BHATA.
                string strCommands = @"IF NOT EXISTS(select 1 from otomat_satis where otomat_satis.tarih+' '+otomat_satis.saat='{tarih} {saat}' and otomat_satis.oto_id={cihaz_id})
 BEGIN
 insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},0,'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')
 update uyeler set bakiye=bakiye-{tl},puan=puan+{tl} where uye_id={cardId}
 END
 ELSE
 BEGIN
 insert into otomat_satis_test2(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},0,'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')
 select 'BHATA'
 END";
                strCommands = strCommands.Replace("{cihaz_id}", dev_id);
                strCommands = strCommands.Replace("{pass}", pass);
                strCommands = strCommands.Replace("{dev_id}", dev_id);
                strCommands = strCommands.Replace("{sales_id}", sales_id);
                strCommands = strCommands.Replace("{saleType}", saleType);
                strCommands = strCommands.Replace("{cardId}", cardId);
                if (siraeksi == "1")
                {
                    strCommands = strCommands.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                else
                {
                    strCommands = strCommands.Replace("{sira}", sira);
                }
                strCommands = strCommands.Replace("{tarih}", tarih);
                strCommands = strCommands.Replace("{saat}", saat);
                strCommands = strCommands.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                strCommands = strCommands.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strCommands = strCommands.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands = strCommands.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                strCommands = strCommands.Replace("{mac_adres}", mac_adres);
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Records a card sale with device-type cost as addSale_m does. When the insert reports OK,
        /// it then adds tl/100 to the member's bakiye and puan. The reply is OK for both a recorded
        /// sale and an unknown device, and HATA on exceptions.
        /// </summary>
        [WebMethod]
        public String addSaleCard_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();

            list.Clear();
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
                string strCommands = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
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
                // This update adds to bakiye rather than subtracting, so tl 250 raises both bakiye
                // and puan by 2.50.
                string strCommands1 = @"update uyeler set bakiye=bakiye+{tl},puan=puan+{tl} output 'OK' where uye_id={cardId}";
                strCommands = strCommands.Replace("{cihaz_id}", dev_id);
                strCommands = strCommands.Replace("{pass}", pass);
                strCommands = strCommands.Replace("{dev_id}", dev_id);
                strCommands = strCommands.Replace("{sales_id}", sales_id);
                strCommands = strCommands.Replace("{saleType}", saleType);
                strCommands = strCommands.Replace("{cardId}", cardId);
                if (siraeksi == "1")
                {
                    strCommands = strCommands.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                else
                {
                    strCommands = strCommands.Replace("{sira}", sira);
                }
                strCommands = strCommands.Replace("{tarih}", tarih);
                strCommands = strCommands.Replace("{saat}", saat);
                strCommands = strCommands.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                strCommands = strCommands.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strCommands = strCommands.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands = strCommands.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                strCommands = strCommands.Replace("{mac_adres}", mac_adres);
                strCommands1 = strCommands1.Replace("{cardId}", cardId);
                strCommands1 = strCommands1.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                // The balance change runs only when the first cell is OK. An unknown device gives
                // BHATA, skips the change and still returns OK.
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                if (resp == "OK")
                {
                    string resp1 = db.GetDataTable_efe_(strCommands1).Rows[0][0].ToString();
                    return "OK";
                }
                else
                {
                    return "OK";
                }
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Inserts a minimal sale row and replies with a JSON array of the rows the insert output.
        /// A log row of TAMAM or HATA is written as well. tl is stored as sent, without the /100
        /// scaling used elsewhere.
        /// </summary>
        [WebMethod]
        public String record_json(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_sorgu_model1> data = new List<get_ws_sorgu_model1>();
            data.Clear();
            try
            {
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                // dev_id and sira are only quote-doubled, so non-numeric values are accepted here.
                // sales_id and tl must pass Sayi.
                string strCommands = "insert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' values('" + dev_id + "'," + sales_id + ",'" + tarih + "','" + saat + "','" + sira + "'," + tl + ",'" + System.Web.HttpContext.Current.Request.UserHostAddress + "'" + ",'" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "'" + ")";
                int b = 0;
                // Each OUTPUT row becomes one object whose veri1 is that row's text. b records
                // whether at least one row came back.
                foreach (DataRow dr in db.GetDataTable_efe(strCommands).Rows)
                {
                    data.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = dr[0].ToString(),

                    });
                    b = 1;
                }
                if (b == 1)
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('TAMAM', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                else
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
            }
            catch (Exception x)
            {
                // The catch logs HATA and falls through to serialization, so a failed call still
                // returns the list, which may be empty. An exception thrown by this log insert is
                // not caught.
                db.cmd_veldedex("insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
            }
            // Json.NET serializes the list; with no rows it produces [].
            string Svalue = string.Empty;
            Svalue = JsonConvert.SerializeObject(data);

            return Svalue;
        }

        /// <summary>
        /// Returns a telemetry module's settings as one delimited string and logs the same string
        /// with vsk. The reply is the stored settings for a known MAC with a valid password or
        /// gonder_update=1, a fixed fallback string otherwise, and HATA on errors.
        /// </summary>
        [WebMethod]
        public String chk_settings_yeni(string mac, string pass, string vsk)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();
            list.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                string strCommands = "";
                // The settings string joins tel_durum, bid, da, mpmi, two service_ip columns,
                // card_durum, ap_durum, six date and time parts, cihaz_id, the newer firmware_vsk
                // or 0, serviceName and tel_pass. The {01} to {17} markers are never replaced, so
                // they reach the device literally as separators. The date parts come from the
                // database clock, cut from style 104 dd.mm.yyyy and style 8 hh:mi:ss; at 14:05:09
                // the time part reads 14{12}05{13}09{14}. A NULL column makes the whole +
                // concatenation NULL, and DBNull.ToString() then replies with an empty string.
                strCommands = (@"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
'ws.telemetry-host.example{05}'+
'2{06}'+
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
'vend_sales_efe.asmx{17}'+
'0'
),'{vsk}')

select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.telemetry-host.example{05}'+
'2{06}'+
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
'vend_sales_efe.asmx{17}'+
'0'


END");
                // Placeholder order is irrelevant here, because the substituted values contain no
                // placeholder text. The separator markers {01} to {17} are left untouched.
                strCommands = strCommands.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands = strCommands.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                strCommands = strCommands.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strCommands = strCommands.Replace("{mac}", mac);
                strCommands = strCommands.Replace("{pass}", pass);
                strCommands = strCommands.Replace("{vsk}", vsk);
                // If several telemetri_ayar rows share the MAC, the scalar subquery inside the log
                // insert raises an error and the reply is HATA, even though the later SELECT would
                // return several rows.
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Hands a telemetry module the oldest pending command queued for its MAC and password. It
        /// replies 0 when nothing is pending and HATA on errors.
        /// </summary>
        [WebMethod]
        public String getCommand(string mac, string pass)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();
            list.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                string strCommands = "";
                // The SELECT returns the oldest command with durum 0. The UPDATE then marks the
                // oldest pending command other than 2 as durum 1, choosing the row by MAC and
                // state only. A command 2 therefore stays at 0 and is returned on every call until
                // replyCommand marks it 2. Commands moved to 1 are no longer returned by this
                // method or matched by replyCommand.
                strCommands = (@"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0)
BEGIN
select top 1 komut from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 order by tel_kom_id asc
update telemetri_komut set durum=1,tam_tarih='port' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and durum=0 and komut!='2' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END");
                strCommands = strCommands.Replace("{mac}", mac);
                strCommands = strCommands.Replace("{pass}", pass);
                strCommands = strCommands.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Confirms a pending command. The oldest command with durum 0 whose text equals reply, for
        /// this MAC and password, is set to durum 2, and OK is returned. Without a match the reply
        /// is 0, and HATA on errors.
        /// </summary>
        [WebMethod]
        public String replyCommand(string mac, string pass, string reply)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();
            list.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                reply = Tirnak(reply);
                string strCommands = "";
                // Matching is on the command text itself, so after getCommand returns 2 the device
                // replies with 2 to clear it. If several identical pending commands exist, each
                // call clears one, oldest first.
                strCommands = (@"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}')
BEGIN
update telemetri_komut set durum=2,tam_tarih='armut' OUTPUT 'OK' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END");
                strCommands = strCommands.Replace("{reply}", reply);
                strCommands = strCommands.Replace("{mac}", mac);
                strCommands = strCommands.Replace("{pass}", pass);
                strCommands = strCommands.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Behaves like chk_settings_yeni_m but waits 45 seconds before touching the database.
        /// </summary>
        [WebMethod]
        public String chk_settings_yeni_m_test(string tel_mac,string mac, string pass, string vsk)
        {
            List <get_ws_login_model> list = new List<get_ws_login_model>();
            list.Clear();
            try
            {
                tel_mac = Tirnak(tel_mac);
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                // Blocks the request thread for 45000 ms on every call, including calls whose
                // settings lookup later fails.
                System.Threading.Thread.Sleep(45000);

                string strCommands = "";
                // The same settings string and fallback as chk_settings_yeni, with the caller's
                // tel_mac stored in the log's tel_mac_adres column.
                strCommands = (@"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
'ws.telemetry-host.example{05}'+
'2{06}'+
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
'vend_sales_efe.asmx{17}'+
'0'
),'{vsk}','{tel_mac_adres}')

select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.telemetry-host.example{05}'+
'2{06}'+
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
'vend_sales_efe.asmx{17}'+
'0'


END");
                strCommands = strCommands.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands = strCommands.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                strCommands = strCommands.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                // {tel_mac_adres} does not contain {mac}, so it would be filled correctly in any
                // order relative to the {mac} replacement.
                strCommands = strCommands.Replace("{tel_mac_adres}", tel_mac);
                strCommands = strCommands.Replace("{mac}", mac);
                strCommands = strCommands.Replace("{pass}", pass);
                strCommands = strCommands.Replace("{vsk}", vsk);
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Returns the same delimited settings string as chk_settings_yeni. It also records the
        /// module's own tel_mac in each log row, for both the found and the fallback branch.
        /// </summary>
        [WebMethod]
        public String chk_settings_yeni_m(string tel_mac, string mac, string pass, string vsk)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();
            list.Clear();
            try
            {
                tel_mac = Tirnak(tel_mac);
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                string strCommands = "";
                strCommands = (@"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
'ws.telemetry-host.example{05}'+
'2{06}'+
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
'vend_sales_efe.asmx{17}'+
'0'
),'{vsk}','{tel_mac_adres}')

select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.telemetry-host.example{05}'+
'2{06}'+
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
'vend_sales_efe.asmx{17}'+
'0'


END");
                strCommands = strCommands.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands = strCommands.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                strCommands = strCommands.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strCommands = strCommands.Replace("{tel_mac_adres}", tel_mac);
                strCommands = strCommands.Replace("{mac}", mac);
                strCommands = strCommands.Replace("{pass}", pass);
                strCommands = strCommands.Replace("{vsk}", vsk);
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Returns the shorter settings string that has no serviceName field: sixteen separators,
        /// {01} to {16}, with tel_pass last. The fallback string, the logging and the HATA handling
        /// work as in chk_settings_yeni.
        /// </summary>
        [WebMethod]
        public String chk_settings(string mac, string pass, string vsk)
        {
             List<get_ws_login_model> list = new List<get_ws_login_model>();
            list.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                string strCommands = "";
                // Lookup, logging and the NULL-to-empty behaviour match chk_settings_yeni. Only
                // the field list and the fallback string are one field shorter.
                strCommands = (@"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
'ws.telemetry-host.example{05}'+
'2{06}'+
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
'ws.telemetry-host.example{05}'+
'2{06}'+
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


END");
                strCommands = strCommands.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands = strCommands.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                strCommands = strCommands.Replace("{ip_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strCommands = strCommands.Replace("{mac}", mac);
                strCommands = strCommands.Replace("{pass}", pass);
                strCommands = strCommands.Replace("{vsk}", vsk);
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Looks up an RF card by its hex id and replies bakiye,y_id,name, using ISIMSIZ KART for a
        /// missing name. An unknown card is created with y_id 0, bakiye 500 and the name YENİ KART,
        /// and the first reply is HATA. A second query of the same card then replies 500,0,YENİ
        /// KART.
        /// </summary>
        [WebMethod]
        public String q_rf_kart(string kart_hex, string kart_dec)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();
            list.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // kart_hex and kart_dec are placed into the insert by concatenation, while the IF
                // test uses the {kart_hex} placeholder filled below; both carry the same
                // quote-doubled text.
                string strCommands = "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')\r\nBEGIN\r\nSELECT CONVERT(NVARCHAR(20),bakiye)+','+convert(nvarchar(20),y_id)+','+ISNULL(adi_soyadi,'ISIMSIZ KART') from rf_kartlar where kart_hex='{kart_hex}'\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into rf_kartlar(kart_hex,kart_dec,y_id,bakiye,adi_soyadi) values('"+kart_hex+"','"+kart_dec+"',0,500,'YENİ KART') SELECT 'HATA' END";
                strCommands = strCommands.Replace("{kart_hex}", kart_hex);
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Registers an RF card if its hex id is new and replies OK from the insert's OUTPUT
        /// clause. A known card replies KART TANIMLI, and errors reply HATA.
        /// </summary>
        [WebMethod]
        public String record_rf_kart(string kart_hex, string kart_dec)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();
            list.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // The insert has no column list, so the eight values rely on the table's column
                // order: hex, decimal id, web-server date and time, caller address, 0, 500 and
                // ISIMSIZ KART.
                string strCommands = "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')\r\nBEGIN\r\nSELECT 'KART TANIMLI'\r\nEND\r\nELSE\r\nBEGIN\r\ninsert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART') END";
                strCommands = strCommands.Replace("{kart_hex}", kart_hex);
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Charges an RF card for a sale and replies with the card's remaining balance. An unknown
        /// card replies HATA, as do invalid sales_id or tl values and database errors.
        /// </summary>
        [WebMethod]
        public String sale_rf_kart(string kart_hex, string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            List<get_ws_login_model> list = new List<get_ws_login_model>();
            list.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                // For a known card the batch lowers bakiye by tl as sent, inserts a sale row whose
                // price is tl/100 (250 becomes 2.50), then selects the new balance through @kalan.
                // The update, the insert and the assignment produce no result sets, so the final
                // select @kalan is the reply.
                string strCommands = "IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')\r\nBEGIN\r\ndeclare @kalan nvarchar(20) \r\nupdate rf_kartlar set bakiye=bakiye-{tl} where kart_hex='{kart_hex}'\r\ninsert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) values('{dev_id}',{sale_id},'{tarih}','{saat}','{sira}',convert(decimal(18,2),(convert(decimal(18,2),{tl})/100)),'{host_adres}','{kay_tarih}','{kay_saat}')\r\nselect @kalan=bakiye from rf_kartlar where kart_hex='{kart_hex}'\r\nselect @kalan\r\nEND\r\nELSE\r\nBEGIN\r\nSELECT 'HATA' END";
                strCommands = strCommands.Replace("{kart_hex}", kart_hex);
                strCommands = strCommands.Replace("{tl}", tl);
                strCommands = strCommands.Replace("{dev_id}", dev_id);
                strCommands = strCommands.Replace("{sale_id}", sales_id);
                strCommands = strCommands.Replace("{tarih}", tarih);
                strCommands = strCommands.Replace("{saat}", saat);
                strCommands = strCommands.Replace("{sira}", sira);
                // This template names its address placeholder {host_adres} rather than {ip_adres}.
                // The kay dates become server-side getdate() expressions as elsewhere.
                strCommands = strCommands.Replace("{host_adres}", System.Web.HttpContext.Current.Request.UserHostAddress);
                strCommands = strCommands.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                strCommands = strCommands.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                string resp = db.GetDataTable_efe(strCommands).Rows[0][0].ToString();
                return resp;
            }
            catch (Exception x)
            {
                return "HATA";
            }
        }
        /// <summary>
        /// Inserts an RF card with no existence check and replies with a JSON array of the OUTPUT
        /// rows. A log row reading RF KART KAYDEDİLDİ or RF KART HATA is written as well.
        /// </summary>
        [WebMethod]
        public String record_rf_kart_json(string kart_hex, string kart_dec)
        {
            List<get_ws_sorgu_model1> data = new List<get_ws_sorgu_model1>();
            data.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // Values are positional, as in record_rf_kart: web-server date and time, caller
                // address, 0, 500 and ISIMSIZ KART.
                string strCommands = "insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART')";
                int b = 0;
                foreach (DataRow dr in db.GetDataTable_efe(strCommands).Rows)
                {
                    data.Add(new get_ws_sorgu_model1()
                    {
                        veri1 = dr[0].ToString(),

                    });
                    b = 1;
                }
                // b is 1 only if the insert returned at least one row. An empty result logs RF
                // KART HATA and the method still returns the serialized, empty list.
                if (b == 1)
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('RF KART KAYDEDİLDİ', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
                else
                {
                    db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
                }
            }
            catch (Exception x)
            {
                db.cmd_veldedex("insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + System.Web.HttpContext.Current.Request.UserHostAddress + "','YOK')");
            }
            string Svalue = string.Empty;
            Svalue = JsonConvert.SerializeObject(data);

            return Svalue;
        }
    }
}
