/*
 * Serves vending devices over ASMX. DownloadFile checks a device's MAC address and password
 * against telemetri_ayar and logs each request, then returns either a firmware image or the bytes
 * of an OK or DENIED file. The three OBTETRA methods forward JSON POSTs to a payment API whose
 * base address comes from the odeme_url app setting. They form a chain: register yields a device
 * token, login takes it and yields an auth token, and charge sends both as headers. They share the
 * httpWebRequest, streamWriter and jsonWS fields, reassign them on every call, and turn any
 * exception into the string HATA.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Services;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// Summary description for vend_sales_temassiz
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public partial class vend_sales_temassiz : System.Web.Services.WebService
    {

        /// <summary>
        /// Each OBTETRA call overwrites these fields with its own request, writer and body, so they
        /// hold only the latest call's objects.
        /// </summary>
        public HttpWebRequest httpWebRequest;
        public StreamWriter streamWriter;
        string jsonWS;


        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }


        [WebMethod]
        public byte[] DownloadFile(string mac, string pass, string vsk)
        {

            try
            {

                decimal vskNum;
                // Only a sign and a decimal point are allowed, with the invariant culture. Input
                // like 1.5 or -2 passes, while 1,5, 1e3, surrounding spaces or empty text throw
                // into the catch, which returns DENIED.
                if (!decimal.TryParse(vsk, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out vskNum))
                {
                    throw new FormatException();
                }

                // If a row matches the MAC and either the password or the gonder_update flag, the
                // batch selects UPDATE when the stored firmware_vsk exceeds vsk, else OK, and logs
                // the same word. Otherwise it logs UPDATE ERROR with tel_id 0 and selects HATA.
                // For example, stored 3 with vsk 2 gives UPDATE, and with vsk 3 gives OK.
                string strsvn = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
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
                // These placeholders sit inside quoted literals. The replacement closes the
                // literal, concatenates getdate() in style 104 (dd.mm.yyyy) or 108 (hh:mi:ss), and
                // reopens it, giving ''+convert(...)+''.
                strsvn = strsvn.Replace("{kay_tarih}", @"'+convert(nvarchar(20),getdate(),104)+'");
                strsvn = strsvn.Replace("{kay_saat}", @"'+convert(nvarchar(20),getdate(),108)+'");
                // Quotes are doubled so the text stays inside its SQL string literal, and null
                // becomes empty.
                strsvn = strsvn.Replace("{ip_adres}", (HttpContext.Current.Request.UserHostAddress ?? "").Replace("'", "''"));
                strsvn = strsvn.Replace("{mac}", (mac ?? "").Replace("'", "''"));
                strsvn = strsvn.Replace("{pass}", (pass ?? "").Replace("'", "''"));
                // vsk goes in unquoted so the comparison with firmware_vsk is numeric. After the
                // parse above it holds only digits, an optional leading sign and a point.
                strsvn = strsvn.Replace("{vsk}", vsk);


                // The first cell of the first result set is UPDATE, OK or HATA. If there are no
                // rows or the query throws, the catch sends DENIED.
                string logdown = db.GetDataTable_temassiz(strsvn).Rows[0][0].ToString();

                if (logdown == "UPDATE")
                {
                    FileStream fs = null;
                    // The firmware file is read into a buffer sized from its length and sent whole
                    // as the reply.
                    fs = System.IO.File.Open(@"C:\VELDEDEX\AO_CASHLESS.ino.nodemcu.bin", FileMode.Open, FileAccess.Read);
                    Byte[] btFile = new Byte[fs.Length];
                    fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
                    fs.Close();
                    return btFile;
                }
                else if (logdown == "OK")
                {
                    FileStream fs = null;
                    // OK and DENIED are relative paths, resolved against the process's current
                    // directory.
                    fs = System.IO.File.Open(@"OK", FileMode.Open, FileAccess.Read);
                    Byte[] btFile = new Byte[fs.Length];
                    fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
                    fs.Close();
                    return btFile;
                }
                else
                {
                    FileStream fs = null;
                    fs = System.IO.File.Open(@"DENIED", FileMode.Open, FileAccess.Read);
                    Byte[] btFile = new Byte[fs.Length];
                    fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
                    fs.Close();
                    return btFile;
                }
            }
            catch (Exception)
            {
                FileStream fs = null;
                // Every failure ends here with the DENIED bytes, whether from a bad vsk, the
                // database or a missing firmware file. If DENIED itself cannot be opened, the
                // exception escapes the web method.
                fs = System.IO.File.Open(@"DENIED", FileMode.Open, FileAccess.Read);
                Byte[] btFile = new Byte[fs.Length];
                fs.Read(btFile, 0, Convert.ToInt32(fs.Length));
                fs.Close();
                return btFile;

            }

        }


        /// <summary>
        /// Registers the MAC address as serial and returns the deviceToken that the login and
        /// charge calls send as a header. It returns HATA when success is not "true" or when
        /// anything throws, including non-success HTTP statuses, because GetResponse raises
        /// WebException for those.
        /// </summary>
        [WebMethod]
        public string OBTETRA_recordDev(string mac_adres)
        {
            List<get_ws_login_model> jsonAR = new List<get_ws_login_model>();
            jsonAR.Clear();
            try
            {
                string URI = ConfigurationManager.AppSettings["odeme_url"] + "/api/v1/vending/register";
                httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(URI);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("client: YOUR_CLIENT_ID");
                httpWebRequest.Method = "POST";
                jsonWS = "";
                streamWriter = new StreamWriter(httpWebRequest.GetRequestStream());
                // Building the body with JObject JSON-escapes the values, so quotes in the MAC
                // cannot break the payload.
                jsonWS = new JObject
                {
                    { "serial", mac_adres ?? "" },
                    { "token", "YOUR_REGISTER_TOKEN" }
                }.ToString(Formatting.None);
                streamWriter.Write(jsonWS);
                streamWriter.Flush();
                streamWriter.Close();

                HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                var streamReader = new StreamReader(httpResponse.GetResponseStream());
                string responseBody = streamReader.ReadToEnd();

                dynamic response = JsonConvert.DeserializeObject(responseBody);

                if (response.success == "true")
                {
                    return response.data.deviceToken;
                }
                else
                {
                    return "HATA";
                }

            }
            catch (Exception)
            {

                return "HATA";
            }
        }


        /// <summary>
        /// Logs a user in under a device token, sending vsk as version, and returns the authToken.
        /// Unlike registration, a reply without success "true" returns the raw response body so the
        /// caller sees the API's message. Exceptions still give HATA.
        /// </summary>
        [WebMethod]
        public string OBTETRA_recordAuth(string deviceToken, string vsk, string k_adi, string pass)
        {
            List<get_ws_login_model> jsonAR = new List<get_ws_login_model>();
            jsonAR.Clear();
            try
            {
                string URI = ConfigurationManager.AppSettings["odeme_url"] + "/api/v1/vending/login";
                httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(URI);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("client: YOUR_CLIENT_ID");
                httpWebRequest.Headers.Add("deviceToken: " + deviceToken);
                httpWebRequest.Method = "POST";
                jsonWS = "";
                streamWriter = new StreamWriter(httpWebRequest.GetRequestStream());
                jsonWS = new JObject
                {
                    { "userName", k_adi ?? "" },
                    { "password", pass ?? "" },
                    { "version", vsk ?? "" }
                }.ToString(Formatting.None);
                streamWriter.Write(jsonWS);
                streamWriter.Flush();
                streamWriter.Close();

                HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                var streamReader = new StreamReader(httpResponse.GetResponseStream());
                string responseBody = streamReader.ReadToEnd();

                dynamic response = JsonConvert.DeserializeObject(responseBody);

                if (response.success == "true")
                {
                    return response.data.authToken;
                }
                else
                {
                    return responseBody;
                }

            }
            catch (Exception)
            {

                return "HATA";
            }
        }


        /// <summary>
        /// Charges with both tokens in headers. Both branches return responseStr, so the result is
        /// the API's text whether or not responseCode is "1". HATA means the request or the parsing
        /// failed.
        /// </summary>
        [WebMethod]
        public string OBTETRA_Auth(string deviceToken, string authToken, string requestType, string transactionNum, string cardNum, string terminalNo, string macAdr, string amount, string productCode)
        {
            List<get_ws_login_model> jsonAR = new List<get_ws_login_model>();
            jsonAR.Clear();
            try
            {
                string URI = ConfigurationManager.AppSettings["odeme_url"] + "/api/v1/vending/charge";
                httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(URI);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("client: YOUR_CLIENT_ID");
                httpWebRequest.Headers.Add("deviceToken: " + deviceToken);
                httpWebRequest.Headers.Add("authToken: " + authToken);
                httpWebRequest.Method = "POST";
                jsonWS = "";
                streamWriter = new StreamWriter(httpWebRequest.GetRequestStream());
                // Every field goes out as a JSON string exactly as received, amount included.
                // productCode is sent under the key slot, and detail1 is an empty object.
                jsonWS = new JObject
                {
                    { "requestType", requestType ?? "" },
                    { "transactionNum", transactionNum ?? "" },
                    { "cardNum", cardNum ?? "" },
                    { "terminalNo", terminalNo ?? "" },
                    { "macAdr", macAdr ?? "" },
                    { "amount", amount ?? "" },
                    { "slot", productCode ?? "" },
                    { "detail1", new JObject() }
                }.ToString(Formatting.None);
                streamWriter.Write(jsonWS);
                streamWriter.Flush();
                streamWriter.Close();

                HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                var streamReader = new StreamReader(httpResponse.GetResponseStream());
                string responseBody = streamReader.ReadToEnd();

                dynamic response = JsonConvert.DeserializeObject(responseBody);

                if (response.responseCode == "1")
                {
                    return response.responseStr;
                }
                else
                {
                    return response.responseStr;
                }

            }
            catch (Exception)
            {


                return "HATA";
            }
        }

    }
}
