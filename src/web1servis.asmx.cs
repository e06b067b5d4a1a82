/*
 * Web service offering a HelloWorld check and get_lis, a license lookup that returns as JSON the
 * service names for a key whose expiry date and time have not passed. The connection and command
 * fields are created per service instance, while get_lis queries through the Fonksiyon helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// web1servis için özet açıklama
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class web1servis : System.Web.Services.WebService
    {

        /// <summary>
        /// ConfigurationManager returns null for a missing "baglanti" entry, so creating the
        /// service would then throw NullReferenceException.
        /// </summary>
        SqlConnection baglanti = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti"].ConnectionString);
        SqlCommand komut = new SqlCommand();
        Fonksiyon db = new Fonksiyon();

        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }




        [WebMethod]
        public string get_lis(string lis_key)
        {
            List<lisans_model1> getdata = new List<lisans_model1>();
            getdata.Clear();
            // bit_tarih and bit_saat are joined and compared with the current time formatted
            // dd.MM.yyyy HH:mm:ss and parsed as style 104; a null key becomes ''. No condition
            // links android_lis to ws_liste, so every ws_liste row is paired with each valid
            // license row.
            foreach (DataRow row_1 in db.GetDataTable("select * from android_lis,ws_liste where lis_key='" + (lis_key ?? string.Empty).Replace("'", "''") + "' and convert(datetime,bit_tarih+' '+bit_saat)>=convert(datetime,'" + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + "',104)").Rows)
            {
                getdata.Add(new lisans_model1()
                {
                    Ws_adi = row_1["ws_adi"].ToString()
                });
            }
            return JsonConvert.SerializeObject(getdata);
        }
    }

    /// <summary>
    /// Serialized as {"Ws_adi": ...}, one object per result row.
    /// </summary>
    public class lisans_model1
    {
        public string Ws_adi { get; set; }
    }
}
