using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// Web service class whose methods run independently of one another: none reads in-memory state
    /// left by an earlier call, and calls relate to each other only through rows keyed by values
    /// the callers send again, such as mac, dev_id, cardId, kart_hex or uye_id. Replies are a
    /// status word, a composed string, a byte array or a JSON array.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class vend_sales_jalnozo : System.Web.Services.WebService
    {
        /// <summary>
        /// Gateway through which every query in this class runs. GetDataTable_mola is used when the
        /// first cell of the result is needed, and cmd_veldedex when only the side effect matters.
        /// Each method builds its whole batch before calling it, so an exception during building
        /// (for example from Sayi or Convert.ToInt32) means nothing is sent.
        /// </summary>
        Fonksiyon db = new Fonksiyon();

        /// <summary>
        /// Prepares a value for a quoted SQL literal by doubling each single quote, so a'b becomes
        /// a''b and still reads as one literal between the quotes the templates put around it. Only
        /// the quote character is changed; a null argument is returned as null.
        /// </summary>
        private static string Tirnak(string s)
        {
            return s == null ? null : s.Replace("'", "''");
        }

        /// <summary>
        /// Checks that a value is a plain decimal number and hands back the same text. It is
        /// applied to values the templates place without quotes, such as ids, sira numbers and
        /// amounts. On failure it throws FormatException, and the caller's catch turns that into
        /// its own error reply.
        /// </summary>
        private static string Sayi(string s)
        {
            decimal d;
            // Accepted shape: optional surrounding spaces, an optional leading sign, digits and at
            // most one point, read with the invariant culture so the point is the decimal
            // separator. For example " -12.50 " and "250" pass, while "1,5", "1e3", "" and null
            // fail because thousands separators and exponents are not allowed.
            if (!decimal.TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
                throw new FormatException();
            // The validated text, not the parsed decimal, is returned, so spaces, a sign and the
            // exact spelling ("2.50" versus "2.5") reach the SQL unchanged. The text comparisons
            // on yukle and sira later in this class depend on that.
            return s;
        }

        /// <summary>
        /// Returns a fixed string without touching the database or the request.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }

        /// <summary>
        /// Answers an update check with file contents: the .bin file when the stored firmware_vsk
        /// for this mac is higher than vsk, otherwise the bytes of a file named OK, or of one named
        /// DENIED when the mac and pass do not match or anything fails. Each completed batch also
        /// writes a telemetri_ayar_log row holding the decision. For example, with firmware_vsk 12
        /// stored, vsk "11" gets the .bin bytes and vsk "12" gets the OK file.
        /// </summary>
        [WebMethod]
        public byte[] DownloadFile(string mac, string pass, string vsk)
        {
            try
            {
                // mac and pass go inside quotes in the batch, so they are quote-doubled. vsk is
                // compared as a bare number, so it must pass Sayi or the catch answers with
                // DENIED.
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                // Access rule: a telemetri_ayar row must have this mac_adres and either the same
                // tel_pass or gonder_update = 1, so a row flagged gonder_update matches whatever
                // pass is sent. On a match the batch selects UPDATE or OK and then logs the same
                // word. On no match it logs tel_id 0 with UPDATE ERROR followed by mac_vsk and
                // selects HATA. The inserts have no OUTPUT, so the select is the only result.
                string queryy = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
                // The placeholder sits between quotes in the template, so '{kay_tarih}' becomes
                // ''+convert(nvarchar(20),getdate(),104)+'', which is two empty literals around a
                // SQL expression. The stored value is therefore the database server's date in
                // dd.mm.yyyy form (style 104), not the web server's clock; the next line does the
                // same for kay_saat with style 108, hh:mi:ss.
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                // The address is taken from the current HTTP request and lands in the log row's
                // ip_adres column.
                queryy = queryy.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                // {mac} occurs in the EXISTS test, both subqueries and the log rows; Replace fills
                // every occurrence in one call.
                queryy = queryy.Replace("{mac}", mac);
                queryy = queryy.Replace("{pass}", pass);
                queryy = queryy.Replace("{vsk}", vsk);
                // Reads the first cell of the first returned row; if the batch returns no rows,
                // Rows[0] throws and the catch answers with DENIED.
                string returnn = db.GetDataTable_mola(queryy).Rows[0][0].ToString();
                // Compares the exact word from the batch. HATA, or any other word than UPDATE and
                // OK, falls to the DENIED branch.
                if(returnn == "UPDATE")
                {
                    FileStream objfilestream = null;
                    // The .bin is read from one fixed absolute path on the web server, so every
                    // caller whose stored firmware_vsk exceeds its vsk receives the same file,
                    // whatever version number is stored.
                    objfilestream = File.Open("C:\\VELDEDEX\\AO_CASHLESS.ino.nodemcu.bin", FileMode.Open, FileAccess.Read);
                    // The whole file is loaded into memory and returned as the web method's byte
                    // array, which ASMX sends as base64 in the response.
                    byte[] bytes = new byte[objfilestream.Length];
                    objfilestream.Read(bytes, 0, (int)objfilestream.Length);
                    objfilestream.Close();
                    return bytes;
                } else if (returnn == "OK")
                {
                    FileStream objfilestream = null;
                    // OK and DENIED are relative names, so File.Open resolves them against the
                    // process's current working directory.
                    objfilestream = File.Open("OK", FileMode.Open, FileAccess.Read);
                    byte[] bytes = new byte[objfilestream.Length];
                    objfilestream.Read(bytes, 0, (int)objfilestream.Length);
                    objfilestream.Close();
                    return bytes;
                }
                else
                {
                    FileStream objfilestream = null;
                    // Reached for HATA from the batch and for any other unexpected word.
                    objfilestream = File.Open("DENIED", FileMode.Open, FileAccess.Read);
                    byte[] bytes = new byte[objfilestream.Length];
                    objfilestream.Read(bytes, 0, (int)objfilestream.Length);
                    objfilestream.Close();
                    return bytes;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the try block, including a failed Sayi check, a database error
                // or a missing .bin file, is answered with the DENIED bytes. This read has no
                // guard of its own, so if DENIED cannot be opened the exception leaves the web
                // method.
                FileStream objfilestream = null;
                objfilestream = File.Open("DENIED", FileMode.Open, FileAccess.Read);
                byte[] bytes = new byte[objfilestream.Length];
                objfilestream.Read(bytes, 0, (int)objfilestream.Length);
                objfilestream.Close();
                return bytes;
            }
        }

        /// <summary>
        /// Stores one sale for dev_id without checking cihazlar and answers OK once the batch has
        /// run, or HATA on any exception. satis_tipi and kart_id are 0, and u_id and
        /// sat_u_alis_fiyat are looked up in SQL from the cihazlar type and the sira. tl arrives in
        /// hundredths, so "250" is stored as sat_u_fiyat 2.50. kay_tarih and kay_saat come from the
        /// web server's clock here, in dd.MM.yyyy and HH:mm:ss form.
        /// </summary>
        [WebMethod]
        public string record(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                // dev_id, sales_id, sira and tl appear unquoted in at least one place, so they
                // must pass Sayi; tarih and saat sit only inside quotes and are quote-doubled.
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);
                // u_id: when ISNULL(c_tip_id, 9) is 0, u_id comes from cihaz_depo for this
                // cihaz_id and sira; any other type, including a missing cihazlar row read as 9,
                // takes ic_id from icecek_grup_tanim for the ic_grup_id and sira, and both fall
                // back to 0. sat_u_alis_fiyat: type 0 uses urunler.u_alis_fiyat; otherwise the
                // icecek_recete lines are summed, each as u_alis_fiyat*ihtiyac, or
                // (u_alis_fiyat/gr_birim)*ihtiyac when gr_tip is 2. With 40, 1000 and 10, that
                // line adds 0.40.
                string queryy = @"insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' 

values('" + dev_id + "'," + sales_id + @",0,0,(case when ISNULL((select c_tip_id from cihazlar where cihaz_id=" + dev_id + @"),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id=" + dev_id + @" and sira='" + sira + @"'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id=" + dev_id + @") and sira=" + sira + @"),0) end),'" + tarih + @"','" + saat + @"','" + sira + @"',(convert(decimal(18,2)," + tl + ")/100),(case when ISNULL((select c_tip_id from cihazlar where cihaz_id =" + dev_id + @"),9)= 0 then ISNULL((select u_alis_fiyat from urunler where urunler.u_id= (select u_id from cihaz_depo where cihaz_id=" + dev_id + @" and sira = '" + sira + @"')),0)else (ISNULL((select SUM(CASE WHEN gr_tip = 2 THEN((u_alis_fiyat / gr_birim) * ihtiyac) ELSE(u_alis_fiyat * ihtiyac) END) from icecek, icecek_recete, urunler where urunler.u_id = icecek_recete.u_id and icecek.ic_id = icecek_recete.ic_id and icecek.ic_id = ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id = (select ic_grup_id from cihazlar where cihaz_id =" + dev_id + @") and sira = " + sira + @"),0)),0)) end),'" + HttpContext.Current.Request.UserHostAddress + @"','" + DateTime.Now.ToString("dd.MM.yyyy") + @"','" + DateTime.Now.ToString("HH:mm:ss") + @"')";
                // The result of cmd_veldedex is not read, so the OK returned below means only that
                // building and running the batch raised no exception; the OUTPUT 'OK' row is not
                // used.
                db.cmd_veldedex(queryy);
                return "OK";
            }catch (Exception ex) {
                // Reached on a Sayi failure or any database error; nothing is logged on this path.
                return "HATA";
            }
            
        }

        /// <summary>
        /// Accepts a packed payload veri for dev_id and logs it in otomat_satis_log. When the
        /// cihazlar row exists, it inserts the payload's rows into otomat_satis through one VALUES
        /// clause. The reply is the first cell of the second batch: OK from the insert's OUTPUT,
        /// BHATA when the cihazlar row is missing, or HATA on any exception.
        /// </summary>
        [WebMethod]
        public string addSaleP(string dev_id, string pass, string veri)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                // Only dev_id goes through Sayi here; the payload is shaped by satis_verisi and
                // the marker replacements below.
                dev_id = Sayi(dev_id);
                // The payload is run through Fonksiyon.satis_verisi before any substitution.
                // Everything after treats the result as the body of a VALUES list that may carry
                // /ust quote markers and {c1}/{c2} amount markers.
                veri = Fonksiyon.satis_verisi(veri);
                // First batch: logs the payload with OUTPUT 'OK' and no cihazlar check, so the
                // text is kept even when the second batch rejects dev_id.
                string queryy = @"insert into otomat_satis_log OUTPUT 'OK' values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')";
                // Second batch: the EXISTS test on cihazlar guards the insert. On the accepted
                // path the payload is logged again before the insert. On the rejected path it is
                // logged with a HATA: prefix and a .replace suffix, and BHATA is selected.
                string queryy2 = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis_log values('{veri1}','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' VALUES {veri}


END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','YOK')
select 'BHATA'
END";
                // The order of these Replace calls matters. {veri} goes in first, so markers
                // carried inside the payload are expanded by the {c1}/{c2} and /ust steps that
                // follow. {veri1} goes in only after /ust has become a quote, so the logged copy
                // keeps its /ust markers as plain text and cannot close its surrounding literal
                // early.
                queryy2 = queryy2.Replace("{cihaz_id}", dev_id);
                queryy2 = queryy2.Replace("{pass}", pass);
                queryy2 = queryy2.Replace("{dev_id}", dev_id);
                // In the copy used as SQL, /ust becomes a real quote: a payload such as
                // (1,2,/ustA/ust) turns into (1,2,'A').
                queryy2 = queryy2.Replace("{veri}", veri.Replace("/ust","'"));
                // Expands an amount marker. {c1}250{c2} becomes (convert(decimal(18, 2), 250) /
                // 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust. That gives
                // sat_u_fiyat 2.50, sat_u_alis_fiyat 0 and three trailing values whose
                // placeholders are filled further down.
                queryy2 = queryy2.Replace("{c1}", "(convert(decimal(18, 2), ");
                queryy2 = queryy2.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                // Turns the /ust markers added by the {c2} expansion, and any still present in the
                // SQL copy of the payload, into quotes.
                queryy2 = queryy2.Replace("/ust", "'");
                // The payload text goes into the log literals with its /ust markers and any
                // {c1}/{c2} markers still in place.
                queryy2 = queryy2.Replace("{veri1}", veri);
                // Second pass for markers that arrived with {veri1}. The /ust markers it adds are
                // no longer converted, so the logged text shows markers where the SQL copy has
                // quotes.
                queryy2 = queryy2.Replace("{c1}", "(convert(decimal(18, 2), ");
                queryy2 = queryy2.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                // Fills the address both in the inserted rows and in the logged copy.
                queryy2 = queryy2.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                // The quoted date placeholders become getdate() expressions. In the logged copy,
                // /ust{kay_tarih}/ust turns into /ust'+convert(...)+'/ust, which breaks out of the
                // outer literal and concatenates, so the log text carries the server's date
                // between the markers.
                queryy2 = queryy2.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy2 = queryy2.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");

                // The first batch is built with the same steps, so its log row shows the payload
                // the same way as the second batch.
                queryy = queryy.Replace("{cihaz_id}", dev_id);
                queryy = queryy.Replace("{pass}", pass);
                queryy = queryy.Replace("{dev_id}", dev_id);
                queryy = queryy.Replace("{veri}", veri.Replace("/ust", "'"));
                queryy = queryy.Replace("{c1}", "(convert(decimal(18, 2), ");
                queryy = queryy.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                queryy = queryy.Replace("/ust", "'");
                queryy = queryy.Replace("{veri1}", veri);
                queryy = queryy.Replace("{c1}", "(convert(decimal(18, 2), ");
                queryy = queryy.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust");
                queryy = queryy.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                // Unlike the second batch, the first stamps its log row with the web server's
                // clock, in dd.MM.yyyy and HH:mm:ss form.
                queryy = queryy.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                queryy = queryy.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // The unconditional log batch runs first and its reply is not returned. If it
                // yields no rows, Rows[0] throws here and the sale batch is never sent.
                string prd = db.GetDataTable_mola(queryy).Rows[0][0].ToString();
                // OUTPUT gives one OK row per inserted row when the cihazlar row exists; the first
                // of them is the reply.
                return db.GetDataTable_mola(queryy2).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                // Reached on a Sayi failure, an empty result or any database error. If the failure
                // is in the second batch, the first batch has already run.
                return "HATA";
            }
        }

        /// <summary>
        /// Variant of addSaleP keyed also by mac_adres. The payload goes straight into otomat_satis
        /// with a fourteenth column, mac_adres, when the cihazlar row exists, without the separate
        /// log batch or a log row on that path. A missing cihazlar row is logged together with the
        /// mac and answered with BHATA.
        /// </summary>
        [WebMethod]
        public string addSaleP_m(string mac_adres, string dev_id, string pass, string veri)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                // mac_adres goes into quoted literals and is quote-doubled; dev_id is placed bare
                // in the EXISTS test and must pass Sayi.
                mac_adres = Tirnak(mac_adres);
                dev_id = Sayi(dev_id);
                veri = Fonksiyon.satis_verisi(veri);
                string queryy2 = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN

insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' VALUES {veri}

END
ELSE
BEGIN
insert into otomat_satis_log values('HATA:{veri1}.replace','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                queryy2 = queryy2.Replace("{cihaz_id}", dev_id);
                queryy2 = queryy2.Replace("{pass}", pass);
                queryy2 = queryy2.Replace("{dev_id}", dev_id);
                // The marker order is the same as in addSaleP: payload first, then amount markers,
                // then /ust to quotes, then the raw copy for the log.
                queryy2 = queryy2.Replace("{veri}", veri.Replace("/ust", "'"));
                queryy2 = queryy2.Replace("{c1}", "(convert(decimal(18, 2), ");
                // Here the {c2} expansion ends with a quoted {mac_adres}, matching the mac_adres
                // column at the end of the insert list. So {c1}250{c2} yields 2.50, 0, address,
                // date, time and mac.
                queryy2 = queryy2.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                queryy2 = queryy2.Replace("/ust", "'");
                queryy2 = queryy2.Replace("{veri1}", veri);
                queryy2 = queryy2.Replace("{c1}", "(convert(decimal(18, 2), ");
                queryy2 = queryy2.Replace("{c2}", ") / 100),0,/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust,/ust{mac_adres}/ust");
                queryy2 = queryy2.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                queryy2 = queryy2.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy2 = queryy2.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                // The mac is filled last, after every step that can add a {mac_adres} placeholder,
                // so every copy gets it.
                queryy2 = queryy2.Replace("{mac_adres}", mac_adres);
                // Returns OK from the insert's OUTPUT, BHATA when the cihazlar row is missing, or
                // HATA from the catch.
                return db.GetDataTable_mola(queryy2).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Records one sale with explicit cardId and saleType, provided dev_id exists in cihazlar,
        /// and stores mac_adres as YOK. u_id and sat_u_alis_fiyat follow the same type and sira
        /// rules as record. The reply is OK from the insert's OUTPUT, BHATA with a log row holding
        /// the statement text when the cihazlar row is missing, or HATA on any exception.
        /// </summary>
        [WebMethod]
        public string addSale(string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                // Values placed bare in the SQL must pass Sayi; tarih and saat sit inside quotes
                // and are quote-doubled.
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);
                // When the cihazlar row exists, one insert runs with sat_u_fiyat {tl}. Otherwise
                // the statement text is written into otomat_satis_log, with /ust standing for each
                // quote so the whole text fits inside one literal. This method does not replace
                // /ust, so the markers are stored as they are.
                string queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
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
                // {cihaz_id} and {dev_id} receive the same value: the first feeds the EXISTS test,
                // the second the stored oto_id and the lookups.
                queryy = queryy.Replace("{cihaz_id}", dev_id);
                queryy = queryy.Replace("{pass}", pass);
                queryy = queryy.Replace("{dev_id}", dev_id);
                queryy = queryy.Replace("{sales_id}", sales_id);
                queryy = queryy.Replace("{saleType}", saleType);
                queryy = queryy.Replace("{cardId}", cardId);
                queryy = queryy.Replace("{sira}", sira);
                queryy = queryy.Replace("{tarih}", tarih);
                queryy = queryy.Replace("{saat}", saat);
                // The amount is wrapped so SQL divides it by 100 at decimal(18,2): tl "150"
                // becomes (convert(decimal(18, 2), 150) / 100) and is stored as 1.50. The wrapper
                // contains no quotes, so it also fits inside the logged text.
                queryy = queryy.Replace("{tl}", "(convert(decimal(18, 2), "+ tl + ") / 100)");
                queryy = queryy.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                // On the insert path the getdate() substitution gives the server date. Inside the
                // logged text it breaks out of the outer literal, so the stored text carries the
                // date between /ust markers.
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                // Returns the first OUTPUT row on success, or BHATA from the else branch.
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same flow as addSale, but the caller's mac_adres is stored in the sale row and in the
        /// log row instead of YOK.
        /// </summary>
        [WebMethod]
        public string addSale_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                // mac_adres sits in quoted literals in both branches, so it is quote-doubled.
                mac_adres = Tirnak(mac_adres);
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                dev_id = Sayi(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Sayi(sira);
                tl = Sayi(tl);
                string queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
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
                queryy = queryy.Replace("{cihaz_id}", dev_id);
                queryy = queryy.Replace("{pass}", pass);
                queryy = queryy.Replace("{dev_id}", dev_id);
                queryy = queryy.Replace("{sales_id}", sales_id);
                queryy = queryy.Replace("{saleType}", saleType);
                queryy = queryy.Replace("{cardId}", cardId);
                queryy = queryy.Replace("{sira}", sira);
                queryy = queryy.Replace("{tarih}", tarih);
                queryy = queryy.Replace("{saat}", saat);
                queryy = queryy.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                queryy = queryy.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                // Filled last; {mac_adres} occurs as the last value of both the sale row and the
                // log row.
                queryy = queryy.Replace("{mac_adres}", mac_adres);
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        //telemetri durum
        [WebMethod]
        public string telemetri_durum_kaydet(string mac_adres, string dev_id, string tarih, string saat)
        {
            // Records a status report for a cihaz_id and mac_adres pair and returns the komut
            // stored for that pair before this call; on first contact it creates the row with
            // komut OK and returns OK. For the macs in the fixed list below, each call flips the
            // stored komut between OK and RST. For other macs it resets komut to OK, so a komut
            // set elsewhere is returned once and then cleared.
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                // tarih and saat are the caller's own values, kept as quoted text; dev_id is
                // placed bare and must pass Sayi.
                mac_adres = Tirnak(mac_adres);
                dev_id = Sayi(dev_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                string queryy = @"";
                // An exact, case-sensitive string comparison picks the toggling template, so a mac
                // in lower case or with other separators takes the other branch.
                if (mac_adres == "2C:F4:32:3C:C2:C8" || mac_adres == "3C:61:05:E4:62:3B" || mac_adres == "3C:61:05:E4:D1:71" || mac_adres == "3C:61:05:E4:DA:53" || mac_adres == "58:BF:25:DB:08:54" || mac_adres == "84:CC:A8:B1:5E:85" || mac_adres == "84:CC:A8:B1:77:9F" || mac_adres == "DC:4F:22:7E:3B:08" || mac_adres == "E8:DB:84:A4:4F:3B" || mac_adres == "E8:DB:84:E5:FF:28" || mac_adres == "E8:DB:84:E6:01:27" || mac_adres == "E8:DB:84:E6:02:0B")
                {
                    // Toggling template. komut is selected before the update, so the caller gets
                    // the old value: stored OK is returned and becomes RST, and the next call
                    // returns RST and sets OK again. Each update also refreshes tarih, saat,
                    // ip_adres and the server-side kay_tarih and kay_saat.
                    queryy = @"IF EXISTS(select 1 from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}')
BEGIN
SELECT komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'

IF EXISTS(select komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}' and komut='RST')
BEGIN
update telemetri_durum set komut='OK',kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END
ELSE BEGIN
update telemetri_durum set komut='RST',kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END


END

ELSE BEGIN
SELECT 'OK'
insert into telemetri_durum(mac_adres,cihaz_id,tarih,saat,ip_adres,kay_tarih,kay_saat,komut) values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','ip_adres','{kay_tarih}','{kay_saat}','OK')
END";
                }
                else
                {
                    // Non-list template: returns the stored komut, then sets it to OK together
                    // with the report's tarih, saat and address. The test and both statements
                    // match on cihaz_id and mac_adres together, so the same mac under another
                    // cihaz_id gets its own row.
                    queryy = @"IF EXISTS(select 1 from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}')
BEGIN
SELECT komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
update telemetri_durum set komut='OK',kay_tarih='{kay_tarih}',kay_saat='{kay_saat}',tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END

ELSE BEGIN
SELECT 'OK'
insert into telemetri_durum(mac_adres,cihaz_id,tarih,saat,ip_adres,kay_tarih,kay_saat,komut) values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','ip_adres','{kay_tarih}','{kay_saat}','OK')
END";
                }
                // The quoted kay_tarih and kay_saat placeholders below become getdate()
                // expressions, so those columns hold the database server's time.
                queryy = queryy.Replace("{cihaz_id}", dev_id);
                queryy = queryy.Replace("{mac_adres}", mac_adres);
                queryy = queryy.Replace("{tarih}", tarih);
                queryy = queryy.Replace("{saat}", saat);
                queryy = queryy.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                // In both templates the select comes before the update or insert, so the reply is
                // the komut as it was, or OK for a new row.
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Stores a sale and charges the card without cihazlar checks or lookups. The sale row gets
        /// u_id 0 and sat_u_alis_fiyat 0, and bakiye in uyeler for uye_id = cardId is lowered by
        /// the same amount. With tl "250", 2.50 is stored and 2.50 deducted. If no uyeler row has
        /// that id, the sale is still stored and OK is returned.
        /// </summary>
        [WebMethod]
        public string addSaleCard_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl,string siraeksi)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                mac_adres = Tirnak(mac_adres);
                cardId = Sayi(cardId);
                saleType = Sayi(saleType);
                // Here dev_id and sira are only quote-doubled, not checked as numbers; both appear
                // only inside quotes in this template.
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                // Two statements in one batch: the insert comes first and its OUTPUT row is the
                // reply, then the bakiye update. {tl} feeds both, so the stored sat_u_fiyat and
                // the deduction are always the same amount.
                string queryy = @"
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},0,'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')
update uyeler set bakiye=bakiye-{tl} where uye_id={cardId}";
                queryy = queryy.Replace("{cihaz_id}", dev_id);
                queryy = queryy.Replace("{pass}", pass);
                queryy = queryy.Replace("{dev_id}", dev_id);
                queryy = queryy.Replace("{sales_id}", sales_id);
                queryy = queryy.Replace("{saleType}", saleType);
                queryy = queryy.Replace("{cardId}", cardId);
                queryy = queryy.Replace("{cardId1}", cardId);
                queryy = queryy.Replace("{sira}", sira);
                queryy = queryy.Replace("{tarih}", tarih);
                queryy = queryy.Replace("{saat}", saat);
                // tl "250" becomes (convert(decimal(18, 2), 250) / 100) = 2.50 in both the sale
                // row and the bakiye deduction.
                queryy = queryy.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                queryy = queryy.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                queryy = queryy.Replace("{mac_adres}", mac_adres);
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Sale charged to uyeler.bakiye, optionally preceded by adding yukle hundredths to bakiye.
        /// With an addition, the batch logs it in log_bakiye, adds it, stores the sale and then
        /// deducts tl; without one, it stores the sale and deducts. There is no cihazlar check. The
        /// sale row's ip_adres column receives bakiye as text, taken after any addition and before
        /// the deduction.
        /// </summary>
        [WebMethod]
        public string addSaleCard_yuklesat_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl,string yukle,string siraeksi)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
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
                yukle = Sayi(yukle);
                string queryy;
                // This compares the text Sayi returned, so only exactly "0.00" picks the plain
                // branch; "0" or "0.0" takes the first branch and logs an addition of 0.00.
                if (yukle != "0.00")
                {
                    // Trace with yukle "1000", tl "250" and bakiye 5.00. The log_bakiye row gets
                    // eklenen 10.00 and amount 5.00 (read before the update), stamped one second
                    // before now. bakiye becomes 15.00, the sale row records 15.00 in ip_adres,
                    // and bakiye ends at 12.50.
                    queryy = @"
insert into log_bakiye(uye_id,eklenen,amount,tarih,saat,yontem,cihaz_id) values({cardId},convert(decimal(18,2),convert(decimal(18,2),{yuklenen})/convert(decimal(18,2),100)),convert(nvarchar(20),(select bakiye from uyeler where uye_id={cardId})),convert(nvarchar(20),dateadd(second,-1,getdate()),104),convert(nvarchar(20),dateadd(second,-1,getdate()),108),'OTOMAT_YUKLEME',{dev_id})
UPDATE uyeler set bakiye=bakiye+convert(decimal(18,2),convert(decimal(18,2),{yuklenen})/convert(decimal(18,2),100)) where uye_id={cardId}
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,convert(nvarchar(20),(select bakiye from uyeler where uye_id={cardId})),convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{mac_adres}')
update uyeler set bakiye=bakiye-{tl} where uye_id={cardId}";
                }
                else
                {
                    // Plain branch: kay_tarih and kay_saat come from the quoted placeholders,
                    // which become server-side getdate() values, and ip_adres holds bakiye before
                    // the deduction.
                    queryy = @"
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,convert(nvarchar(20),(select bakiye from uyeler where uye_id={cardId})),'{kay_tarih}','{kay_saat}','{mac_adres}')
update uyeler set bakiye=bakiye-{tl} where uye_id={cardId}";
                }
                queryy = queryy.Replace("{cihaz_id}", dev_id);
                queryy = queryy.Replace("{pass}", pass);
                queryy = queryy.Replace("{dev_id}", dev_id);
                queryy = queryy.Replace("{sales_id}", sales_id);
                // {yuklenen} occurs only in the addition branch; in the plain branch this Replace
                // changes nothing.
                queryy = queryy.Replace("{yuklenen}", yukle);
                queryy = queryy.Replace("{saleType}", saleType);
                queryy = queryy.Replace("{cardId}", cardId);
                queryy = queryy.Replace("{cardId1}", cardId);
                queryy = queryy.Replace("{sira}", sira);
                queryy = queryy.Replace("{tarih}", tarih);
                queryy = queryy.Replace("{saat}", saat);
                // For dev_id 1081 and sira 74, the amount is fixed at 350 hundredths (3.50)
                // whatever tl was sent. The comparison is on the validated text, so "74.0" or "
                // 74" does not match.
                if(dev_id=="1081" && sira == "74")
                {
                    queryy = queryy.Replace("{tl}", "(convert(decimal(18, 2), 350) / 100)");
                }
                else
                {
                    // Otherwise tl "250" becomes 2.50 in both the sale row and the deduction.
                    queryy = queryy.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                }
                queryy = queryy.Replace("{ip_adres}", yukle);
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                queryy = queryy.Replace("{mac_adres}", mac_adres);
                // The insert's OUTPUT row is the first result, so the reply is OK.
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Sale with an optional addition to bakiye that, unlike addSaleCard_yuklesat_m, first
        /// checks dev_id in cihazlar; a missing row is answered with BHATA and a logged statement
        /// text. On the accepted path it stores the sale, then with an addition logs it in
        /// log_bakiye and adds yukle/100 to bakiye, and finally deducts tl. siraeksi "1" lowers
        /// sira by one before it is used.
        /// </summary>
        [WebMethod]
        public string addSaleCard_yuklesat_m_iptal(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string yukle, string siraeksi)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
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
                yukle = Sayi(yukle);
                string queryy;
                // This is a text comparison with "0", so only that exact text skips the addition;
                // "0.00" takes the first branch and adds zero.
                if (yukle != "0")
                {
                    // The sale is inserted first, so its OUTPUT OK is the reply; the log_bakiye
                    // row and the two bakiye updates follow. The addition and the deduction are
                    // separate updates, so the net change is yukle/100 minus tl/100.
                    queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

insert into log_bakiye(uye_id,eklenen,tarih,saat,yontem) values({cardId},{yuklenen}/100,'{kay_tarih}','{kay_saat}','OTOMAT_YUKLEME')

UPDATE uyeler set bakiye=bakiye+{yuklenen}/100 where uye_id={cardId}
update uyeler set bakiye=bakiye-{tl} where uye_id={cardId}
END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                else
                {
                    // Plain branch: the sale insert followed by the deduction only.
                    queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

update uyeler set bakiye=bakiye-{tl} where uye_id={cardId}
END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                queryy = queryy.Replace("{cihaz_id}", dev_id);
                queryy = queryy.Replace("{pass}", pass);
                queryy = queryy.Replace("{dev_id}", dev_id);
                queryy = queryy.Replace("{sales_id}", sales_id);
                queryy = queryy.Replace("{yuklenen}", yukle);
                queryy = queryy.Replace("{saleType}", saleType);
                queryy = queryy.Replace("{cardId}", cardId);
                queryy = queryy.Replace("{cardId1}", cardId);
                // siraeksi "1" lowers sira by one everywhere it appears, including the logged
                // text, so sira "12" becomes 11. Convert.ToInt32 accepts only whole numbers, so a
                // sira such as "12.0" passes Sayi but throws here and ends in HATA.
                if(siraeksi=="1")
                {
                    queryy = queryy.Replace("{sira}", (Convert.ToInt32(sira)-1).ToString());
                }
                else
                {
                    queryy = queryy.Replace("{sira}", sira);
                }
                queryy = queryy.Replace("{tarih}", tarih);
                queryy = queryy.Replace("{saat}", saat);
                // tl "250" becomes 2.50 in the sale row and in the deduction.
                queryy = queryy.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                queryy = queryy.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                queryy = queryy.Replace("{mac_adres}", mac_adres);
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Sale with a cihazlar check. When the dev_id row exists, the sale is stored with u_id
        /// from the type and sira lookup and sat_u_alis_fiyat 0, and tl/100 is deducted from bakiye
        /// in uyeler for uye_id = cardId. Otherwise the statement text is logged and BHATA
        /// returned. siraeksi "1" lowers sira by one, as in addSaleCard_yuklesat_m_iptal.
        /// </summary>
        [WebMethod]
        public string addSaleCard_fenlato_m(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl,string siraeksi)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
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
                // Only the u_id lookup runs here; sat_u_alis_fiyat is stored as 0, unlike addSale.
                string queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},0,'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')


update uyeler set bakiye=bakiye-{tl} where uye_id={cardId}
END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                queryy = queryy.Replace("{cihaz_id}", dev_id);
                queryy = queryy.Replace("{pass}", pass);
                queryy = queryy.Replace("{dev_id}", dev_id);
                queryy = queryy.Replace("{sales_id}", sales_id);
                queryy = queryy.Replace("{saleType}", saleType);
                queryy = queryy.Replace("{cardId}", cardId);
                queryy = queryy.Replace("{cardId1}", cardId);
                // With siraeksi "1", sira "20" becomes 19 in both the u_id lookup and the stored
                // sira; a sira with a decimal point throws in Convert.ToInt32 and ends in HATA.
                if (siraeksi == "1")
                {
                    queryy = queryy.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                else
                {
                    queryy = queryy.Replace("{sira}", sira);
                }
                queryy = queryy.Replace("{tarih}", tarih);
                queryy = queryy.Replace("{saat}", saat);
                // tl "400" stores 4.00 and lowers bakiye by 4.00.
                queryy = queryy.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                queryy = queryy.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                queryy = queryy.Replace("{mac_adres}", mac_adres);
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Stores a minimal sale row, without satis_tipi, kart_id, u_id or sat_u_alis_fiyat, and
        /// answers with JSON instead of a status word. Each row the insert returns becomes one
        /// details entry with veri1 set, so success gives a one-element array with veri1 OK and
        /// failure gives []. A TAMAM or HATA row in otomat_satis_log records which case occurred.
        /// </summary>
        [WebMethod]
        public string record_json(string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            var details = new List<get_ws_sorgu_model1>();
            details.Clear();
            try
            {
                // dev_id and sira sit inside quotes in this insert, so they are only
                // quote-doubled; sales_id and tl are bare and must pass Sayi.
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                // sat_u_fiyat receives tl as sent, without the /100 the other sale methods apply,
                // and kay_tarih and kay_saat come from the web server's clock.
                string queryy = @"insert into otomat_satis(oto_id,kayit_id,tarih,saat,sira,sat_u_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT 'OK' values('" + dev_id + "'," + sales_id + ",'" + tarih + "','" + saat + "','" + sira + "'," + tl + ",'" + HttpContext.Current.Request.UserHostAddress + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "')";
                int sonuc = 0;
                // Iterates the OUTPUT rows; one inserted row gives one OK row and sets sonuc to 1.
                foreach (DataRow row in db.GetDataTable_mola(queryy).Rows)
                {
                    details.Add(new get_ws_sorgu_model1
                    {
                        veri1 = row[0].ToString()
                    });
                    sonuc = 1;
                }
                // sonuc stays 0 if the batch returned no rows; that case is logged as HATA and the
                // reply is the empty array.
                if (sonuc == 1)
                {
                    string queryy2 = @"insert into otomat_satis_log values('TAMAM', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')";
                    db.cmd_veldedex(queryy2);
                }
                else
                {
                    string queryy2 = @"insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')";
                    db.cmd_veldedex(queryy2);
                }
            }
            catch (Exception ex)
            {
                // Exceptions in the try block are logged as HATA. This logging call has no guard
                // of its own, so a database failure here leaves the method with the exception
                // instead of JSON.
                string queryy2 = @"insert into otomat_satis_log values('HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')";
                db.cmd_veldedex(queryy2);
            }
            string jsonObject = String.Empty;
            // An empty details list serializes to [], which is the reply on every failure path
            // that returns normally.
            jsonObject = JsonConvert.SerializeObject(details);
            return jsonObject;

        }

        /// <summary>
        /// Returns settings for a mac as one string: values from its telemetri_ayar row and the
        /// database server's current date and time, joined by the literal separators {01} to {17},
        /// which C# leaves untouched. Access follows the mac, pass and gonder_update rule of
        /// DownloadFile. Each completed batch logs the same string to telemetri_ayar_log along with
        /// the caller's vsk. An unknown mac gets, and has logged, a fixed string of default values
        /// beginning with -1.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni(string mac, string pass, string vsk)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                // Value order: tel_durum, bid, da, mpmi, service_ip1, service_ip2, card_durum,
                // ap_durum; then year, month and day cut from style 104's dd.mm.yyyy at positions
                // 7–10, 4–5 and 1–2; then hour, minute and second cut from style 8's hh:mi:ss;
                // then cihaz_id, firmware_vsk if above vsk or else 0, serviceName and tel_pass.
                // The string is built once as a scalar subquery for the log and once as the reply.
                string queryy = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
'ws.vendhost.example{05}'+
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
'vend_sales_jalnozo.asmx{17}'+
'0'
),'{vsk}')

select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vendhost.example{05}'+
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
'vend_sales_jalnozo.asmx{17}'+
'0'


END";
                // The quoted placeholders become getdate() expressions, so the log row's kay_tarih
                // and kay_saat are server-side values.
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                queryy = queryy.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                // {mac} occurs in the EXISTS test, the log row and both string selects; one
                // Replace fills them all.
                queryy = queryy.Replace("{mac}", mac);
                queryy = queryy.Replace("{pass}", pass);
                // vsk is compared bare with firmware_vsk. With 12 stored, vsk 11 puts 12 before
                // {16} and vsk 12 puts 0 there.
                queryy = queryy.Replace("{vsk}", vsk);
                // If more than one telemetri_ayar row has this mac_adres, the scalar subquery in
                // the log insert raises an error and the reply is HATA. A NULL column makes the
                // whole concatenated string NULL under SQL Server's default concatenation rule,
                // and DBNull.ToString() then gives an empty reply.
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Returns the oldest pending command (durum 0) for this mac and pass by tel_kom_id, or 0
        /// when none is pending. The same batch marks the oldest pending row whose komut is not 2
        /// as durum 1 with tam_tarih port, matched by mac only. A pending 2 stays at 0 and is
        /// returned again until replyCommand confirms it. With pending rows 5 (komut 2) and 6
        /// (komut A), the reply is 2 and row 6 is marked.
        /// </summary>
        [WebMethod]
        public string getCommand(string mac, string pass)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                string queryy = @"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0)
BEGIN
select top 1 komut from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 order by tel_kom_id asc
update telemetri_komut set durum=1,tam_tarih='port' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and durum=0 and komut!='2' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END";
                queryy = queryy.Replace("{mac}", mac);
                queryy = queryy.Replace("{pass}", pass);
                queryy = queryy.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                // The select runs before the update, so the reply shows the command as it was
                // before marking. A row marked 1 no longer matches replyCommand, which looks only
                // at durum 0.
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Confirms a command. When a pending row for this mac and pass has komut equal to reply,
        /// the oldest such row is set to durum 2 with tam_tarih armut, and the update's OUTPUT
        /// returns OK; otherwise the reply is 0. The caller must echo the exact komut text it
        /// received from getCommand.
        /// </summary>
        [WebMethod]
        public string replyCommand(string mac, string pass, string reply)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                // reply is compared inside quotes with komut, so it is quote-doubled like mac and
                // pass.
                reply = Tirnak(reply);
                string queryy = @"IF EXISTS(select 1 from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}')
BEGIN
update telemetri_komut set durum=2,tam_tarih='armut' OUTPUT 'OK' where tel_kom_id=(select top 1 tel_kom_id from telemetri_komut where telemetri_mac='{mac}' and tel_pass='{pass}' and durum=0 and komut='{reply}' order by tel_kom_id asc)
END
ELSE
BEGIN
SELECT '0'
END";
                queryy = queryy.Replace("{reply}", reply);
                queryy = queryy.Replace("{mac}", mac);
                queryy = queryy.Replace("{pass}", pass);
                queryy = queryy.Replace("{tarih}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same settings string, access rule and logging as chk_settings_yeni; in addition, tel_mac
        /// is stored in the log row's tel_mac_adres column in both branches.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni_m(string tel_mac, string mac, string pass, string vsk)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                tel_mac = Tirnak(tel_mac);
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                string queryy = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
'ws.vendhost.example{05}'+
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
'vend_sales_jalnozo.asmx{17}'+
'0'
),'{vsk}','{tel_mac_adres}')

select
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vendhost.example{05}'+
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
'vend_sales_jalnozo.asmx{17}'+
'0'


END";
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                queryy = queryy.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                // tel_mac is quote-doubled above and lands inside quotes in the log insert of
                // either branch.
                queryy = queryy.Replace("{tel_mac_adres}", tel_mac);
                queryy = queryy.Replace("{mac}", mac);
                queryy = queryy.Replace("{pass}", pass);
                queryy = queryy.Replace("{vsk}", vsk);
                // Returns the settings string, the default string for an unknown mac, or HATA from
                // the catch.
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Shorter form of the settings string. Access rule and logging are the same as
        /// chk_settings_yeni, but serviceName is left out, so the values end with the
        /// firmware_vsk-or-0 value, then {16}, then tel_pass, and the default string likewise stops
        /// at {16}.
        /// </summary>
        [WebMethod]
        public string chk_settings(string mac, string pass,string vsk)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                // Seventeen values in all, so a caller reading this reply sees {16} before
                // tel_pass where chk_settings_yeni has {17}.
                string queryy = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
'ws.vendhost.example{05}'+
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
'ws.vendhost.example{05}'+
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


END";
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                queryy = queryy.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                queryy = queryy.Replace("{mac}", mac);
                queryy = queryy.Replace("{pass}", pass);
                queryy = queryy.Replace("{vsk}", vsk);
                // Returns the settings string, the default string for an unknown mac, or HATA from
                // the catch.
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Looks up kart_hex in rf_kartlar and returns bakiye, y_id and adi_soyadi joined by
        /// commas, with ISIMSIZ KART when adi_soyadi is NULL. An unknown kart_hex is inserted with
        /// y_id 0, bakiye 500 and adi_soyadi YENİ KART, and that first lookup answers HATA; the
        /// next lookup for the same kart_hex finds the row and returns its values.
        /// </summary>
        [WebMethod]
        public string q_rf_kart(string kart_hex, string kart_dec)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // kart_hex and kart_dec are joined into the insert directly after quote doubling,
                // while {kart_hex} in the test and the select is filled by Replace below; both
                // routes place the same doubled value.
                string queryy = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
SELECT CONVERT(NVARCHAR(20),bakiye)+','+convert(nvarchar(20),y_id)+','+ISNULL(adi_soyadi,'ISIMSIZ KART') from rf_kartlar where kart_hex='{kart_hex}'
END
ELSE
BEGIN
insert into rf_kartlar(kart_hex,kart_dec,y_id,bakiye,adi_soyadi) values('" + kart_hex + "','" + kart_dec + "',0,500,'YENİ KART') SELECT 'HATA' END";
                queryy = queryy.Replace("{kart_hex}",kart_hex);
                // Several rows with the same kart_hex would give several result rows; the first is
                // returned.
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same as chk_settings_yeni_m, except that the reply and the logged string begin with the
        /// fixed prefix 7858{WELDAREX}, for a known mac and for the default string alike.
        /// </summary>
        [WebMethod]
        public string chk_settings_yeni_m_weldarex(string tel_mac, string mac, string pass, string vsk)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                tel_mac = Tirnak(tel_mac);
                mac = Tirnak(mac);
                pass = Tirnak(pass);
                vsk = Sayi(vsk);
                string queryy = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
BEGIN
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log,vsk,tel_mac_adres) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),'{kay_tarih}','{kay_saat}','{ip_adres}','{mac}',
(SELECT 
'7858{WELDAREX}'+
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
'7858{WELDAREX}'+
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
'7858{WELDAREX}'+
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vendhost.example{05}'+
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
'vend_sales_jalnozo.asmx{17}'+
'0'
),'{vsk}','{tel_mac_adres}')

select
'7858{WELDAREX}'+
'-1{01}'+
'1{02}'+
'0{03}'+
'0{04}'+
'ws.vendhost.example{05}'+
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
'vend_sales_jalnozo.asmx{17}'+
'0'


END";
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                queryy = queryy.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                queryy = queryy.Replace("{tel_mac_adres}", tel_mac);
                queryy = queryy.Replace("{mac}", mac);
                queryy = queryy.Replace("{pass}", pass);
                queryy = queryy.Replace("{vsk}", vsk);
                // Returns the prefixed settings string, the prefixed default string, or HATA from
                // the catch.
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Status report carrying an extra mdbdurum value, stored with the report; the reply is the
        /// komut held before this call, or OK on first contact. Macs in the fixed list get the same
        /// OK/RST toggle as telemetri_durum_kaydet. For other macs with an existing row, each
        /// report also adds a telemetri_durum_log row and komut is reset to OK. kay_tarih and
        /// kay_saat come from getdate() written directly into these templates.
        /// </summary>
        [WebMethod]
        public string telemetri_durum_kaydet_MDB(string mac_adres, string dev_id, string tarih, string saat, string mdbdurum)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                mac_adres = Tirnak(mac_adres);
                dev_id = Sayi(dev_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                mdbdurum = Tirnak(mdbdurum);
                string queryy = @"";
                //MDB
                if (mac_adres == "BC:DD:C2:B5:3A:F3" || mac_adres == "C8:C9:A3:69:E8:AE" || mac_adres == "EC:FA:BC:63:28:CB" || mac_adres == "34:AB:95:24:89:DF" || mac_adres == "C8:C9:A3:69:CB:F4" || mac_adres == "E8:DB:84:E5:CA:EC" || mac_adres == "C8:C9:A3:64:9B:BC" || mac_adres == "34:94:54:61:F2:9F" || mac_adres == "C8:C9:A3:69:E5:46" || mac_adres == "C8:C9:A3:69:CD:6F" || mac_adres == "C8:C9:A3:69:C7:9D" || mac_adres == "58:BF:25:DA:C0:28" || mac_adres == "EC:FA:BC:63:25:78" || mac_adres == "C8:C9:A3:64:9E:F7" || mac_adres == "2C:F4:32:3C:BF:32" || mac_adres == "34:94:54:61:F5:70" || mac_adres == "EC:FA:BC:63:27:A1" || mac_adres == "2C:F4:32:3C:C3:F9" || mac_adres == "DC:4F:22:7E:40:F3" || mac_adres == "E8:DB:84:E5:CA:4F" || mac_adres == "2C:F4:32:3C:BA:A3" || mac_adres == "2C:F4:32:3C:C1:21" || mac_adres == "DC:4F:22:7E:33:29" || mac_adres == "E8:DB:84:A4:4D:88" || mac_adres == "84:F3:EB:C9:C0:82" || mac_adres == "2C:F4:32:3C:BC:A1" || mac_adres == "D8:F1:5B:02:17:DD" || mac_adres == "C8:C9:A3:69:C8:52" || mac_adres == "2C:F4:32:3C:BC:43" || mac_adres == "84:CC:A8:B1:58:DD" || mac_adres == "84:F3:EB:CA:3D:49" || mac_adres == "2C:F4:32:3C:C6:04")
                {
                    // Toggling template. A stored RST is returned and becomes OK, any other value
                    // is returned and becomes RST, and mdbdurum, tarih, saat and ip_adres are
                    // refreshed either way.
                    queryy = @"IF EXISTS(select 1 from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}')
BEGIN
SELECT komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'

IF EXISTS(select komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}' and komut='RST')
BEGIN
update telemetri_durum set mdbdurum='{mdbdurum}',komut='OK',kay_tarih=convert(nvarchar(20),getdate(),104),kay_saat=convert(nvarchar(20),getdate(),108),tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END
ELSE BEGIN
update telemetri_durum set mdbdurum='{mdbdurum}',komut='RST',kay_tarih=convert(nvarchar(20),getdate(),104),kay_saat=convert(nvarchar(20),getdate(),108),tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END


END

ELSE BEGIN
SELECT 'OK'
insert into telemetri_durum(mac_adres,cihaz_id,tarih,saat,ip_adres,kay_tarih,kay_saat,komut,mdbdurum) values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','ip_adres',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'OK','{mdbdurum}')
END";
                }
                else
                {
                    // The log row is written before the update, so telemetri_durum_log keeps each
                    // report while telemetri_durum holds only the latest one.
                    queryy = @"IF EXISTS(select 1 from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}')
BEGIN
SELECT komut from telemetri_durum where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
insert into telemetri_durum_log(mac_adres,cihaz_id,tarih,saat,ip_adres,kay_tarih,kay_saat,mdbdurum) values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','ip_adres',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{mdbdurum}')
update telemetri_durum set mdbdurum='{mdbdurum}',komut='OK',kay_tarih=convert(nvarchar(20),getdate(),104),kay_saat=convert(nvarchar(20),getdate(),108),tarih='{tarih}',saat='{saat}',ip_adres='{ip_adres}' where cihaz_id={cihaz_id} and mac_adres='{mac_adres}'
END

ELSE BEGIN
SELECT 'OK'
insert into telemetri_durum(mac_adres,cihaz_id,tarih,saat,ip_adres,kay_tarih,kay_saat,komut,mdbdurum) values('{mac_adres}',{cihaz_id},'{tarih}','{saat}','ip_adres',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'OK','{mdbdurum}')
END";
                }
                queryy = queryy.Replace("{cihaz_id}", dev_id);
                queryy = queryy.Replace("{mac_adres}", mac_adres);
                queryy = queryy.Replace("{tarih}", tarih);
                queryy = queryy.Replace("{saat}", saat);
                // mdbdurum is quote-doubled above and stored as text in both the status row and
                // the log row.
                queryy = queryy.Replace("{mdbdurum}", mdbdurum);
                queryy = queryy.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }
        
        /// <summary>
        /// Finds uyeler rows whose cardhex ends with kartid and returns bakiye in hundredths, then
        /// {01}, then uye_id, or HATA when nothing matches. A bakiye of zero or below reports 0,
        /// and 12.34 reports 1234. A third decimal is rounded by the conversion to decimal(18,0),
        /// so 12.345 reports 1235. Several matches give several rows, of which the first is
        /// returned.
        /// </summary>
        [WebMethod]
        public string kart_sorgula(string kartid,string mac)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                kartid = Tirnak(kartid);
                // kartid is a LIKE suffix, so % or _ inside it act as wildcards, and a short value
                // can match several rows.
                string queryy = @"IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}')
BEGIN
SELECT (case when bakiye<0 or bakiye=0 then '0' else (CONVERT(NVARCHAR(20),convert(decimal(18,0),bakiye*100))) end)+'{01}'+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where cardhex like '%{kartid}'
END
ELSE
BEGIN
SELECT 'HATA' END";
                queryy = queryy.Replace("{kartid}", kartid);
                queryy = queryy.Replace("{macadres}", mac);
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        [WebMethod]
        public string addSaleP_m_isg(string mac_adres, string dev_id, string pass, string veri)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                return "OK";
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Sale for dev_id 1061 to 1073, each with its own map from sira ranges to a tipN counter
        /// in uyeler. After the sale row is stored, with u_id and sat_u_alis_fiyat looked up as in
        /// addSale, the counter for the sira's range is lowered by one and a _time column is
        /// stamped with the server's dd.mm.yyyy hh:mi:ss; kart_sorgula_isg reads these later. A
        /// sira outside every range stores the sale without touching a counter. A missing cihazlar
        /// row is logged and answered with BHATA.
        /// </summary>
        [WebMethod]
        public string addSaleCard_m_isg(string mac_adres, string cardId, string saleType, string dev_id, string pass, string sales_id, string tarih, string saat, string sira, string tl, string siraeksi)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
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
                string queryy = @"";
                // A dev_id outside 1061–1073 leaves queryy empty, so no sale is written for it.
                if(dev_id=="1061")
                {
                    // Mapping for 1061: 10–47 lowers tip7, 50–57 lowers tip5, 60–67 lowers tip4.
                    // BETWEEN includes both ends, so 47 and 50 count; 48 and 49 fall in no range.
                    queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},
(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

IF ({sira} BETWEEN 10 AND 47) BEGIN update uyeler set tip7-=1,tip7_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 50 AND 57) BEGIN update uyeler set tip5-=1,tip5_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 60 AND 67) BEGIN update uyeler set tip4-=1,tip4_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END



END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                else if (dev_id == "1062")
                {
                    // Mapping for 1062: 10–37 and 60–67 lower tip1, 40–57 lowers tip3.
                    queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},
(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

IF ({sira} BETWEEN 10 AND 37) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 40 AND 57) BEGIN update uyeler set tip3-=1,tip3_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 60 AND 67) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END




END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                else if (dev_id == "1063")
                {
                    // Mapping for 1063: 10–37 tip7, 40–47 tip1, 50–57 tip3, 60–63 tip4, 64–67
                    // tip5; for example, sira 62 lowers tip4 by one.
                    queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},
(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')


IF ({sira} BETWEEN 10 AND 37) BEGIN update uyeler set tip7-=1,tip7_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 40 AND 47) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 50 AND 57) BEGIN update uyeler set tip3-=1,tip3_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 60 AND 63) BEGIN update uyeler set tip4-=1,tip4_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 64 AND 67) BEGIN update uyeler set tip5-=1,tip5_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END



END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                else if (dev_id == "1064")
                {
                    // Mapping for 1064: the same ranges and counters as 1063.
                    queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},
(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

IF ({sira} BETWEEN 10 AND 37) BEGIN update uyeler set tip7-=1,tip7_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 40 AND 47) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 50 AND 57) BEGIN update uyeler set tip3-=1,tip3_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 60 AND 63) BEGIN update uyeler set tip4-=1,tip4_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 64 AND 67) BEGIN update uyeler set tip5-=1,tip5_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END




END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                else if (dev_id == "1065")
                {
                    // Mapping for 1065: 10–17 tip5, 20–47 tip1, 50–67 tip3.
                    queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},
(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')


IF ({sira} BETWEEN 10 AND 17) BEGIN update uyeler set tip5-=1,tip5_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 20 AND 47) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 50 AND 67) BEGIN update uyeler set tip3-=1,tip3_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END



END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                else if (dev_id == "1066")
                {
                    // Mapping for 1066: 10–57 tip7, 60–63 tip4, 64–67 tip5.
                    queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},
(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')


IF ({sira} BETWEEN 10 AND 57) BEGIN update uyeler set tip7-=1,tip7_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 60 AND 63) BEGIN update uyeler set tip4-=1,tip4_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 64 AND 67) BEGIN update uyeler set tip5-=1,tip5_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END



END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                else if (dev_id == "1067")
                {
                    // Mapping for 1067: 10–37 tip7, 40–53 tip1, 54–57 tip3, 60–63 tip4, 64–67
                    // tip5.
                    queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},
(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

IF ({sira} BETWEEN 10 AND 37) BEGIN update uyeler set tip7-=1,tip7_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 40 AND 53) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 54 AND 57) BEGIN update uyeler set tip3-=1,tip3_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 60 AND 63) BEGIN update uyeler set tip4-=1,tip4_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 64 AND 67) BEGIN update uyeler set tip5-=1,tip5_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END

END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                else if (dev_id == "1068")
                {
                    // Mapping for 1068: 10–47 tip1, 50–57 tip8, 60–63 tip4, 64–67 tip5.
                    queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},
(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

IF ({sira} BETWEEN 10 AND 47) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 50 AND 57) BEGIN update uyeler set tip8-=1,tip7_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 60 AND 63) BEGIN update uyeler set tip4-=1,tip4_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 64 AND 67) BEGIN update uyeler set tip5-=1,tip5_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END



END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                else if (dev_id == "1069")
                {
                    // Mapping for 1069: 10–47 tip1, 50–67 tip3.
                    queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},
(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

IF ({sira} BETWEEN 10 AND 47) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 50 AND 67) BEGIN update uyeler set tip3-=1,tip3_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END


END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                else if (dev_id == "1070")
                {
                    // Mapping for 1070: 10–17 tip5, 20–23 tip1, 24–27 tip4, 30–47 tip1, 50–67
                    // tip7. Sira 28 and 29 fall between ranges and change no counter.
                    queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},
(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

IF ({sira} BETWEEN 10 AND 17) BEGIN update uyeler set tip5-=1,tip5_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 20 AND 23) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 24 AND 27) BEGIN update uyeler set tip4-=1,tip4_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 30 AND 47) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 50 AND 67) BEGIN update uyeler set tip7-=1,tip7_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END



END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                else if (dev_id == "1071")
                {
                    // Mapping for 1071: 10–17 tip7, 20–47 tip1, 50–57 tip3, 60–63 tip4, 64–67
                    // tip5.
                    queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},
(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')


IF ({sira} BETWEEN 10 AND 17) BEGIN update uyeler set tip7-=1,tip7_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 20 AND 47) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 50 AND 57) BEGIN update uyeler set tip3-=1,tip3_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 60 AND 63) BEGIN update uyeler set tip4-=1,tip4_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 64 AND 67) BEGIN update uyeler set tip5-=1,tip5_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END



END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                else if (dev_id == "1072")
                {
                    // Mapping for 1072: 10–27 tip7, 30–47 tip1, 50–53 tip4, 54–57 tip5, 60–67
                    // tip3.
                    queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},
(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

IF ({sira} BETWEEN 10 AND 27) BEGIN update uyeler set tip7-=1,tip7_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 30 AND 47) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 50 AND 53) BEGIN update uyeler set tip4-=1,tip4_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 54 AND 57) BEGIN update uyeler set tip5-=1,tip5_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 60 AND 67) BEGIN update uyeler set tip3-=1,tip3_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END


END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                else if (dev_id == "1073")
                {
                    // Mapping for 1073: 10–37 and 60–67 tip1, 40–57 tip3, the same as 1062.
                    queryy = @"IF EXISTS(select 1 from cihazlar where cihaz_id={cihaz_id})
BEGIN
insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat,mac_adres) OUTPUT 'OK' values('{dev_id}',{sales_id},{saleType},{cardId},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}'),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),'{tarih}','{saat}','{sira}',{tl},
(case when 
ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 
then ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira='{sira}')),0)
else (ISNULL((select SUM(CASE WHEN gr_tip=2 THEN ((u_alis_fiyat/gr_birim)*ihtiyac) ELSE (u_alis_fiyat*ihtiyac) END) from icecek,icecek_recete,urunler where urunler.u_id=icecek_recete.u_id and icecek.ic_id=icecek_recete.ic_id and icecek.ic_id=ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0)),0))
end),
'{ip_adres}','{kay_tarih}','{kay_saat}','{mac_adres}')

IF ({sira} BETWEEN 10 AND 37) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 40 AND 57) BEGIN update uyeler set tip3-=1,tip3_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END
ELSE IF ({sira} BETWEEN 60 AND 67) BEGIN update uyeler set tip1-=1,tip1_time=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108) where uye_id={cardId} END


END
ELSE
BEGIN
insert into otomat_satis_log values('insert into otomat_satis(oto_id,kayit_id,satis_tipi,kart_id,u_id,tarih,saat,sira,sat_u_fiyat,sat_u_alis_fiyat,ip_adres,kay_tarih,kay_saat) OUTPUT /ustOK/ust values(/ust{dev_id}/ust,{sales_id},{saleType},{cardId1},(case when ISNULL((select c_tip_id from cihazlar where cihaz_id={dev_id}),9)=0 then ISNULL((select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust),0) else ISNULL((select ic_id from icecek_grup_tanim where ic_grup_id=(select ic_grup_id from cihazlar where cihaz_id={dev_id}) and sira={sira}),0) end),/ust{tarih}/ust,/ust{saat}/ust,/ust{sira}/ust,{tl},ISNULL((select u_alis_fiyat from urunler where urunler.u_id=(select u_id from cihaz_depo where cihaz_id={dev_id} and sira=/ust{sira}/ust)),0),/ust{ip_adres}/ust,/ust{kay_tarih}/ust,/ust{kay_saat}/ust)','{kay_tarih}','{kay_saat}','{ip_adres}','{mac_adres}')
select 'BHATA'
END";
                }
                queryy = queryy.Replace("{cihaz_id}", dev_id);
                queryy = queryy.Replace("{pass}", pass);
                queryy = queryy.Replace("{dev_id}", dev_id);
                queryy = queryy.Replace("{sales_id}", sales_id);
                queryy = queryy.Replace("{saleType}", saleType);
                queryy = queryy.Replace("{cardId}", cardId);
                queryy = queryy.Replace("{cardId1}", cardId);
                // The range tests use the shifted value too. With siraeksi "1" on 1061, sira 48
                // becomes 47 and lowers tip7, whereas unshifted 48 changes nothing.
                if (siraeksi == "1")
                {
                    queryy = queryy.Replace("{sira}", (Convert.ToInt32(sira) - 1).ToString());
                }
                else
                {
                    queryy = queryy.Replace("{sira}", sira);
                }
                queryy = queryy.Replace("{tarih}", tarih);
                queryy = queryy.Replace("{saat}", saat);
                // tl "300" stores 3.00 as sat_u_fiyat; this method changes no bakiye.
                queryy = queryy.Replace("{tl}", "(convert(decimal(18, 2), " + tl + ") / 100)");
                queryy = queryy.Replace("{ip_adres}", HttpContext.Current.Request.UserHostAddress);
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                queryy = queryy.Replace("{mac_adres}", mac_adres);
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Logs the lookup in log_bakiye_sorgu and returns nine 0/1 flags, then {01} and uye_id, or
        /// HATA when no cardhex ends with kartid. A flag is 1 when its tipN is above 0 and at least
        /// isg_limitsure seconds have passed since its _time value. Example: tip4 2, tip4_time 90
        /// seconds ago, isg_limitsure 60 gives 1 in the fourth place. With tip4 0 that place is 0
        /// whatever the time. Places one, two and six read tip1 in both variants.
        /// </summary>
        [WebMethod]
        public string kart_sorgula_isg(string kartid, string mac)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                kartid = Tirnak(kartid);
                mac = Tirnak(mac);
                string queryy = @"";
                // Exact, case-sensitive comparison of the quote-doubled mac with one fixed value;
                // that variant reads tip3 in the seventh place where the other reads tip7.
                if (mac == "C8:C9:A3:69:E9:35")
                {
                    // The insert comes before the select, so the log row is written whether or not
                    // any flag is set, and the select is the only result.
                    queryy = @"IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}')
BEGIN

insert into log_bakiye_sorgu(mac_adres,cardhex,tarih,saat) values('{macadres}','{kartid}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108))

SELECT 

(case when tip1>0 and DATEDIFF(second, tip1_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip1>0 and DATEDIFF(second, tip1_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip3>0 and DATEDIFF(second, tip3_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip4>0 and DATEDIFF(second, tip4_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip5>0 and DATEDIFF(second, tip5_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip1>0 and DATEDIFF(second, tip1_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip3>0 and DATEDIFF(second, tip3_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip8>0 and DATEDIFF(second, tip8_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip9>0 and DATEDIFF(second, tip9_time, getdate())>=isg_limitsure then '1' else '0' end)+
'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0')

from uyeler where cardhex like '%{kartid}'
END
ELSE
BEGIN
SELECT 'HATA'


END";
                }
                else
                {
                    queryy = @"IF EXISTS(select 1 from uyeler where cardhex like '%{kartid}')
BEGIN

insert into log_bakiye_sorgu(mac_adres,cardhex,tarih,saat) values('{macadres}','{kartid}',convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108))

SELECT 

(case when tip1>0 and DATEDIFF(second, tip1_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip1>0 and DATEDIFF(second, tip1_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip3>0 and DATEDIFF(second, tip3_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip4>0 and DATEDIFF(second, tip4_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip5>0 and DATEDIFF(second, tip5_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip1>0 and DATEDIFF(second, tip1_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip7>0 and DATEDIFF(second, tip7_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip8>0 and DATEDIFF(second, tip8_time, getdate())>=isg_limitsure then '1' else '0' end)+
(case when tip9>0 and DATEDIFF(second, tip9_time, getdate())>=isg_limitsure then '1' else '0' end)+
'{01}' + ISNULL(convert(nvarchar(20), uye_id), '0')

from uyeler where cardhex like '%{kartid}'
END
ELSE
BEGIN
SELECT 'HATA'


END";
                }
                queryy = queryy.Replace("{kartid}", kartid);
                // {macadres} fills the mac_adres column of the log row.
                queryy = queryy.Replace("{macadres}", mac);
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }


        /// <summary>
        /// Short claim on a card. It succeeds only for a uye_durum 1 row with bakiye above 0 whose
        /// cardhex matches kartid, and only if sorgu_cihaz_id equals this cihaz_id or more than 40
        /// seconds have passed since sorgu_tarih. On success it writes this cihaz_id and the server
        /// time into sorgu_cihaz_id and sorgu_tarih and returns bakiye in hundredths and uye_id, so
        /// 15.50 gives 1550 followed by a comma and the uye_id. Otherwise the reply is HATA.
        /// </summary>
        [WebMethod]
        public string kart_sorgulaYeni(string kartid, string cihaz_id)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                kartid = Tirnak(kartid);
                cihaz_id = Tirnak(cihaz_id);
                // Example: cihaz 7 queried a card 10 seconds ago. Cihaz 9 now gets HATA, because
                // 10 is not above 40 and sorgu_cihaz_id is 7, while cihaz 7 succeeds and refreshes
                // the time. A NULL sorgu_tarih is replaced by a fixed old date, so a card never
                // queried passes the time test. @kartno carries no wildcard of its own, so LIKE
                // matches the whole cardhex unless kartid contains % or _.
                string queryy = @"declare @cihazid nvarchar(20)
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
end";
                // {kartid} and {cihazid} each occur once, in the SET lines, and reach the rest of
                // the batch through the variables.
                queryy = queryy.Replace("{kartid}", kartid);
                queryy = queryy.Replace("{cihazid}", cihaz_id);
                // On success the reply is the update's OUTPUT @sonuc, one row per matching uyeler
                // row; on HATA it comes from select @sonuc.
                string der = db.GetDataTable_mola(queryy).Rows[0][0].ToString();
                return der;
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Same claim and 40-second rule as kart_sorgulaYeni, but without the bakiye above 0
        /// condition. A bakiye of zero or below is reported as 0.1 × 100 = 10, so such a card
        /// returns 10 followed by a comma and the uye_id instead of HATA.
        /// </summary>
        [WebMethod]
        public string kart_sorgulaYeni_yukle(string kartid, string cihaz_id)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                kartid = Tirnak(kartid);
                cihaz_id = Tirnak(cihaz_id);
                // This template uses {cihaz_id} for the device value, matched by the Replace
                // below.
                string queryy = @"declare @cihazid nvarchar(20)
declare @kartno nvarchar(20)
declare @sonuc nvarchar(20)

set @cihazid='{cihaz_id}'
set @kartno='{kartid}'
set @sonuc=''

SELECT @sonuc=isnull((select CONVERT(NVARCHAR(20),convert(decimal(18,0),(case when bakiye<=0 then 0.1 else bakiye end)*100))+','+ISNULL(convert(nvarchar(20),uye_id),'0') from uyeler where uye_durum=1 and cardhex like @kartno and
(sorgu_cihaz_id=@cihazid or datediff(second,convert(datetime,isnull(sorgu_tarih,'01.05.2022')),convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108))>40)),isnull((select 'HATA' from uyeler where uye_durum=1 and cardhex like @kartno),'HATA'))

if @sonuc!='HATA'
begin
update uyeler set sorgu_tarih=convert(nvarchar(20),getdate(),104)+' '+convert(nvarchar(20),getdate(),108),sorgu_cihaz_id=@cihazid output @sonuc where uye_durum=1 and cardhex like @kartno
end
else
begin
select @sonuc
end";
                queryy = queryy.Replace("{kartid}", kartid);
                queryy = queryy.Replace("{cihaz_id}", cihaz_id);
                // Several rows matching @kartno make the scalar subquery fail, which ends in HATA.
                string der = db.GetDataTable_mola(queryy).Rows[0][0].ToString();
                return der;
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Adds yuklenen/100 to bakiye for uye_id and returns OK from the update's OUTPUT, or HATA
        /// when no such uyeler row exists. Before the update, a log_bakiye row records eklenen,
        /// amount (bakiye before the change), the server date and time, the tag
        /// OTOMAT_YUKLEME_BUTON and cihaz_id.
        /// </summary>
        [WebMethod]
        public string kart_yukle(string uyeid, string yuklenen, string cihaz_id)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                uyeid = Sayi(uyeid);
                yuklenen = Sayi(yuklenen);
                cihaz_id = Sayi(cihaz_id);
                // The log insert runs before the update, so amount holds bakiye without this
                // addition; all three inputs are placed bare and passed Sayi.
                string queryy = @"IF EXISTS(select 1 from uyeler where uye_id={uyeid})
BEGIN
insert into log_bakiye(uye_id,eklenen,amount,tarih,saat,yontem,cihaz_id) values({uyeid},{yuklenen}/100,(select bakiye from uyeler where uye_id={uyeid}),convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'OTOMAT_YUKLEME_BUTON',{cihaz_id})
UPDATE uyeler set bakiye=bakiye+{yuklenen}/100 OUTPUT 'OK' where uye_id={uyeid}
END
ELSE
BEGIN
SELECT 'HATA' END";
                queryy = queryy.Replace("{uyeid}", uyeid);
                queryy = queryy.Replace("{cihaz_id}", cihaz_id);
                queryy = queryy.Replace("{yuklenen}", yuklenen);
                queryy = queryy.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                queryy = queryy.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                // OK from OUTPUT, one row per matching uye_id, of which the first is returned.
                string der = db.GetDataTable_mola(queryy).Rows[0][0].ToString();
                return der;
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Adds yuklenen/100 to bakiye like kart_yukle, but the log_bakiye row has no amount or
        /// cihaz_id. Its tarih and saat come from the getdate() substitution into the quoted
        /// placeholders.
        /// </summary>
        [WebMethod]
        public string kart_yukle_iptal(string uyeid, string yuklenen, string cihaz_id)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                uyeid = Sayi(uyeid);
                yuklenen = Sayi(yuklenen);
                string queryy = @"IF EXISTS(select 1 from uyeler where uye_id={uyeid})
BEGIN
insert into log_bakiye(uye_id,eklenen,tarih,saat,yontem) values({uyeid},{yuklenen}/100,'{kay_tarih}','{kay_saat}','OTOMAT_YUKLEME_BUTON')
UPDATE uyeler set bakiye=bakiye+{yuklenen}/100 OUTPUT 'OK' where uye_id={uyeid}
END
ELSE
BEGIN
SELECT 'HATA' END";
                queryy = queryy.Replace("{uyeid}", uyeid);
                queryy = queryy.Replace("{yuklenen}", yuklenen);
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                // Returns OK from the update's OUTPUT, HATA for an unknown uye_id, or HATA from
                // the catch.
                string der = db.GetDataTable_mola(queryy).Rows[0][0].ToString();
                return der;
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Registers kart_hex once. An existing kart_hex answers KART TANIMLI. A new one is
        /// inserted with kart_dec, the web server's date and time, the caller's address, 0, 500 and
        /// ISIMSIZ KART, and answers OK from the OUTPUT row.
        /// </summary>
        [WebMethod]
        public string record_rf_kart(string kart_hex, string kart_dec)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // The insert names no columns, so its eight values must follow rf_kartlar's column
                // order; q_rf_kart inserts into the same table with named columns.
                string queryy = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
BEGIN
SELECT 'KART TANIMLI'
END
ELSE
BEGIN
insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART') END";
                queryy = queryy.Replace("{kart_hex}", kart_hex);
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Charges an rf_kartlar row. When kart_hex exists, bakiye is lowered by tl as sent, the
        /// sale is stored with sat_u_fiyat tl/100, and the new bakiye is returned; an unknown
        /// kart_hex gives HATA. With tl "250", bakiye drops by 250 and the sale row holds 2.50.
        /// </summary>
        [WebMethod]
        public string sale_rf_kart(string kart_hex, string dev_id, string sales_id, string tarih, string saat, string sira, string tl)
        {
            var details = new List<get_ws_login_model>();
            details.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                dev_id = Tirnak(dev_id);
                sales_id = Sayi(sales_id);
                tarih = Tirnak(tarih);
                saat = Tirnak(saat);
                sira = Tirnak(sira);
                tl = Sayi(tl);
                // Only the last select produces a result: the update and insert return none, and
                // select @kalan=... assigns without returning, so the reply is the new bakiye as
                // text.
                string queryy = @"IF EXISTS(select 1 from rf_kartlar where kart_hex='{kart_hex}')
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
                queryy = queryy.Replace("{kart_hex}", kart_hex);
                queryy = queryy.Replace("{tl}", tl);
                queryy = queryy.Replace("{dev_id}", dev_id);
                // The template names this placeholder {sale_id}; it is filled from sales_id.
                queryy = queryy.Replace("{sale_id}", sales_id);
                queryy = queryy.Replace("{tarih}", tarih);
                queryy = queryy.Replace("{saat}", saat);
                queryy = queryy.Replace("{sira}", sira);
                // The address placeholder is called {host_adres} in this template.
                queryy = queryy.Replace("{host_adres}", HttpContext.Current.Request.UserHostAddress);
                queryy = queryy.Replace("{kay_tarih}", "'+convert(nvarchar(20),getdate(),104)+'");
                queryy = queryy.Replace("{kay_saat}", "'+convert(nvarchar(20),getdate(),108)+'");
                
                return db.GetDataTable_mola(queryy).Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Inserts a kart_hex without the existence check of record_rf_kart and answers with JSON
        /// like record_json: a one-element array with veri1 OK when the insert returned its OUTPUT
        /// row, [] otherwise. RF KART KAYDEDİLDİ or RF KART HATA is written to otomat_satis_log.
        /// </summary>
        [WebMethod]
        public string record_rf_kart_json(string kart_hex, string kart_dec)
        {
            var details = new List<get_ws_sorgu_model1>();
            details.Clear();
            try
            {
                kart_hex = Tirnak(kart_hex);
                kart_dec = Tirnak(kart_dec);
                // Uses the same positional values as record_rf_kart. Whether a repeated kart_hex
                // is inserted again or rejected depends on rf_kartlar's constraints; a rejection
                // ends in the catch.
                string queryy = @"insert into rf_kartlar OUTPUT 'OK' values('" + kart_hex + "','" + kart_dec + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','"+ HttpContext.Current.Request.UserHostAddress + "',0,500,'ISIMSIZ KART')";
                int sonuc = 0;
                foreach (DataRow row in db.GetDataTable_mola(queryy).Rows)
                {
                    details.Add(new get_ws_sorgu_model1
                    {
                        veri1 = row[0].ToString()
                    });
                    sonuc = 1;
                }
                if (sonuc == 1)
                {
                    string queryy2 = @"insert into otomat_satis_log values('RF KART KAYDEDİLDİ', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')";
                    db.cmd_veldedex(queryy2);
                }
                else
                {
                    string queryy2 = @"insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')";
                    db.cmd_veldedex(queryy2);
                }
            }
            catch (Exception ex)
            {
                // As in record_json, this logging call has no guard of its own, so a failure here
                // leaves the method with the exception.
                string queryy2 = @"insert into otomat_satis_log values('RF KART HATA', '" + DateTime.Now.ToString("dd.MM.yyyy") + "', '" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress + "','YOK')";
                db.cmd_veldedex(queryy2);
            }
            string jsonObject = String.Empty;
            // details is empty on every failure path that returns normally, giving [].
            jsonObject = JsonConvert.SerializeObject(details);
            return jsonObject;

        }
    }
}
