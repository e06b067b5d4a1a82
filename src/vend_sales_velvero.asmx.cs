/*
 * Serves device-facing web methods for vending telemetry and card payments. A firmware check fills
 * a T-SQL template, reads the verdict from the first cell of the returned table, and answers with
 * the bytes of a file. Three outbound calls POST JSON to paths under the odeme_url app setting:
 * register returns a deviceToken, login sends that token as a header and returns an authToken, and
 * charge sends both. These calls share the httpWebRequest, streamWriter and jsonWS fields, and
 * each call overwrites them. Every web method turns an exception into a fixed fallback reply
 * instead of a fault.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ws_otomat_uygulama
{
     [WebService(Namespace = "http://tempuri.org/")]
     [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
     [System.ComponentModel.ToolboxItem(false)]
     public partial class vend_sales_velvero : System.Web.Services.WebService
     {
          /// <summary>
          /// Request object shared by the outbound methods; each call replaces it with a fresh
          /// request, so between calls it only holds the last one made.
          /// </summary>
          public HttpWebRequest httpWebRequest;
          /// <summary>
          /// Writer over the current request body; it is closed right after the JSON is written,
          /// because HttpWebRequest can't return a response while the request stream is still open.
          /// </summary>
          public StreamWriter streamWriter;
          /// <summary>
          /// JSON text of the last outbound body; each call resets it to empty and then rebuilds
          /// it.
          /// </summary>
          private string jsonWS;


          /// <summary>
          /// Looks up the caller's IP address through the service at the ipinfo_url setting and
          /// returns the loc field of the JSON reply, or null if the reply has no loc.
          /// DownloadString and JObject.Parse can throw on network, HTTP or parse errors, and
          /// nothing here catches them.
          /// </summary>
          public string GetLocationInfo()
          {
               var url = ConfigurationManager.AppSettings["ipinfo_url"] + "/" + HttpContext.Current.Request.UserHostAddress.ToString() + "/json";
               using (WebClient client = new WebClient())
               {
                    var json = client.DownloadString(url);
                    JObject obj = JObject.Parse(json);
                    var info = (string)obj["loc"];
                    return info;
               }
          }

          /// <summary>
          /// Escapes text for a single-quoted T-SQL literal by doubling each quote, so a'b becomes
          /// a''b. A null value stays null, and string.Replace then removes the placeholder instead
          /// of filling it.
          /// </summary>
          private static string SqlText(string value)
          {
               return value == null ? null : value.Replace("'", "''");
          }

          /// <summary>
          /// Fixed reply with no side effects.
          /// </summary>
          [WebMethod]
          public string HelloWorld()
          {
               return "Hello World";
          }

          /// <summary>
          /// Returns file bytes as its answer: the firmware image when the stored version is
          /// greater than vsk, the file named OK when it is not, and the file named DENIED when the
          /// device isn't matched, the verdict is unknown, or anything throws.
          /// </summary>
          [WebMethod]
          public byte[] DownloadFile(string mac, string pass, string vsk)
          {
               try
               {
                         // The IF branch matches a telemetri_ayar row by MAC, together with either
                         // the password or gonder_update=1. It selects UPDATE when firmware_vsk
                         // exceeds vsk (stored 12 against 11 gives UPDATE, 12 against 12 gives OK)
                         // and logs the same word. Otherwise it logs a row with tel_id 0 and
                         // selects HATA. The SELECT is the only statement that returns a result
                         // set; the INSERTs return none.
                         String sqlStrg_info = @"IF EXISTS(select 1 from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))
BEGIN


select 

(case when (select top 1 firmware_vsk from telemetri_ayar where mac_adres='{mac}' and (tel_pass='{pass}' or gonder_update=1))>{vsk}
then 
'UPDATE'
else 
'OK'
end)

insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values((select top 1 tel_id from telemetri_ayar where mac_adres='{mac}'),convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac}',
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
insert into telemetri_ayar_log(tel_id,kay_tarih,kay_saat,ip_adres,mac_adres,ayar_log) values(0,convert(nvarchar(20),getdate(),104),convert(nvarchar(20),getdate(),108),'{ip_adres}','{mac}','UPDATE ERROR {mac}_{vsk}')
select 'HATA'
END";
                    // vsk must parse as an invariant-culture decimal with an optional sign and
                    // point, such as 1.5 or -2. Text such as 1,5 or null fails, throws
                    // FormatException, and ends in the DENIED bytes.
                    decimal vsk_num;
                    if (!decimal.TryParse(vsk, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out vsk_num))
                         throw new FormatException("vsk");

                    sqlStrg_info = sqlStrg_info.Replace("{kay_tarih}", DateTime.Now.ToString("dd.MM.yyyy"));
                    sqlStrg_info = sqlStrg_info.Replace("{kay_saat}", DateTime.Now.ToString("HH:mm:ss"));
                    // Text values pass through SqlText because the template wraps them in single
                    // quotes. vsk goes in unquoted, as a number, only after the parse above has
                    // accepted it.
                    sqlStrg_info = sqlStrg_info.Replace("{ip_adres}", SqlText(HttpContext.Current.Request.UserHostAddress));
                    sqlStrg_info = sqlStrg_info.Replace("{mac}", SqlText(mac));
                    sqlStrg_info = sqlStrg_info.Replace("{pass}", SqlText(pass));
                    sqlStrg_info = sqlStrg_info.Replace("{vsk}", vsk);


                    // Only the first column of the first row is read; an empty result throws, and
                    // the catch below turns that into DENIED.
                    string fonk_durum = db.GetDataTable_velvero(sqlStrg_info).Rows[0][0].ToString();

                    // The verdict must match the SQL words exactly; HATA or any other value falls
                    // to the DENIED branch.
                    if (fonk_durum == "UPDATE")
                    {
                         System.IO.FileStream file;
                         Byte[] bytes;

                         // The whole image is read into one array sized to the file length, so the
                         // int cast limits it to files under 2 GB.
                         file = File.Open(@"C:\VELDEDEX\AO_CASHLESS.ino.nodemcu.bin", FileMode.Open, FileAccess.Read);
                         bytes = new byte[file.Length];
                         file.Read(bytes, 0, (int)file.Length);
                         file.Close();
                         return bytes;
                    }
                    else if(fonk_durum == "OK")
                    {
                         System.IO.FileStream file;
                         Byte[] bytes;

                         // A relative name, so File.Open resolves it against the process's current
                         // directory.
                         file = File.Open("OK", FileMode.Open, FileAccess.Read);
                         bytes = new byte[file.Length];
                         file.Read(bytes, 0, (int)file.Length);
                         file.Close();
                         return bytes;
                    }
                    else
                    {
                         System.IO.FileStream file;
                         Byte[] bytes;

                         file = File.Open("DENIED", FileMode.Open, FileAccess.Read);
                         bytes = new byte[file.Length];
                         file.Read(bytes, 0, (int)file.Length);
                         file.Close();
                         return bytes;
                    }


                    

               }
               catch (Exception e)
               {
                    // Any failure, including a missing verdict file, ends here. If DENIED itself
                    // can't be opened, the exception leaves the method.
                    System.IO.FileStream file;
                    Byte[] bytes;

                    file = File.Open("DENIED", FileMode.Open, FileAccess.Read);
                    bytes = new byte[file.Length];
                    file.Read(bytes, 0, (int)file.Length);
                    file.Close();
                    return bytes;
               }
          }

        /// <summary>
        /// Registers a device serial with the payment service and returns data.data.deviceToken. It
        /// returns HATA when success isn't "true", or when the request or the parsing fails.
        /// </summary>
        [WebMethod]
        public string OBTETRA_recordDev(string mac_adres)
        {
            List<get_ws_login_model> customer_data_info_list = new List<get_ws_login_model>();
            customer_data_info_list.Clear();
            
            try
            {
                string url = ConfigurationManager.AppSettings["odeme_url"] + "/api/v1/vending/register";

                // Content type, headers and method are all set before GetRequestStream, because
                // HttpWebRequest rejects those changes once the body stream has been obtained.
                httpWebRequest = (HttpWebRequest)WebRequest.Create(url);


                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("client: tkiotomat");

                httpWebRequest.Method = "POST";
                jsonWS = "";
                streamWriter = new StreamWriter(httpWebRequest.GetRequestStream());
                // The serial is spliced into fixed JSON text by replacing {mac_adres}; the token
                // value never changes.
                jsonWS = "{\"serial\": \"{mac_adres}\", \"token\": \"obtetra\"}";
                jsonWS = jsonWS.Replace("{mac_adres}", mac_adres);
                streamWriter.Write(jsonWS);
                streamWriter.Flush();
                streamWriter.Close();

                // A non-success HTTP status makes GetResponse throw WebException, which the catch
                // turns into HATA.
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                var streamReader = new StreamReader(httpResponse.GetResponseStream());

                var result = streamReader.ReadToEnd();
                // The reply is parsed into a dynamic JToken tree, so a missing success compares
                // unequal. A missing data object throws on the next member access and ends as
                // HATA.
                dynamic data = JsonConvert.DeserializeObject(result);

                if (data.success == "true")
                {
                    return data.data.deviceToken;
                }

                else
                    return "HATA";
            }
            catch (Exception e)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Logs the registered device in with user name, password and version, sending deviceToken
        /// as a header, and returns authToken on success. A reply without success "true" is
        /// returned as the raw response body, so only exceptions give HATA.
        /// </summary>
        [WebMethod]
        public string OBTETRA_recordAuth(string deviceToken, string vsk, string k_adi, string pass)
        {
            List<get_ws_login_model> customer_data_info_list = new List<get_ws_login_model>();
            customer_data_info_list.Clear();

            try
            {
                string url = ConfigurationManager.AppSettings["odeme_url"] + "/api/v1/vending/login";

                httpWebRequest = (HttpWebRequest)WebRequest.Create(url);


                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("client: tkiotomat");
                httpWebRequest.Headers.Add("deviceToken: "+ deviceToken);

                httpWebRequest.Method = "POST";
                jsonWS = "";
                streamWriter = new StreamWriter(httpWebRequest.GetRequestStream());
                // The fields are joined into JSON by concatenation and placed between quotes
                // exactly as given.
                jsonWS = "{\"userName\": \"" + k_adi + "\", \"password\": \"" + pass + "\", \"version\": \""+ vsk +"\"}";
                streamWriter.Write(jsonWS);
                streamWriter.Flush();
                streamWriter.Close();

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                var streamReader = new StreamReader(httpResponse.GetResponseStream());

                var result = streamReader.ReadToEnd();
                dynamic data = JsonConvert.DeserializeObject(result);

                if (data.success == "true")
                {
                    return data.data.authToken;
                }

                else
                    return result;
            }
            catch (Exception e)
            {
                return "HATA";
            }
        }

        /// <summary>
        /// Sends a charge with both tokens as headers and returns the server's responseStr.
        /// productCode is sent as slot, and detail1 is an empty object.
        /// </summary>
        [WebMethod]
        public string OBTETRA_Auth(string deviceToken, string authToken, string requestType, string transactionNum, string cardNum, string terminalNo, string macAdr, string amount, string productCode)
        {
            List<get_ws_login_model> customer_data_info_list = new List<get_ws_login_model>();
            customer_data_info_list.Clear();
            
            try
            {
                string url = ConfigurationManager.AppSettings["odeme_url"] + "/api/v1/vending/charge";

                httpWebRequest = (HttpWebRequest)WebRequest.Create(url);


                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("client: tkiotomat");
                httpWebRequest.Headers.Add("deviceToken: "+deviceToken);
                httpWebRequest.Headers.Add("authToken: "+authToken);

                httpWebRequest.Method = "POST";
                jsonWS = "";
                streamWriter = new StreamWriter(httpWebRequest.GetRequestStream());
                jsonWS = "{\"requestType\": \"" + requestType + "\", \"transactionNum\": \"" + transactionNum + "\", \"cardNum\": \"" + cardNum + "\", \"terminalNo\": \"" + terminalNo + "\", \"macAdr\": \"" + macAdr + "\", \"amount\": \"" + amount + "\", \"slot\": \"" + productCode + "\", \"detail1\": { }}";
                streamWriter.Write(jsonWS);
                streamWriter.Flush();
                streamWriter.Close();

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                var streamReader = new StreamReader(httpResponse.GetResponseStream());

                var result = streamReader.ReadToEnd();
                dynamic data = JsonConvert.DeserializeObject(result);
                
                // responseStr is returned whatever responseCode comes back; only an exception,
                // including one from a non-success HTTP status, gives HATA.
                if(data.responseCode == "1")
                {
                    return data.responseStr;
                }
                else
                {
                    return data.responseStr;
                }
            }
            catch (Exception e)
            {
                return "HATA";
            }
        }
    }
}
