using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using ws_otomat_uygulama;

namespace ws_otomat_uygulama
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class uyelik : System.Web.Services.WebService
    {
        SqlConnection baglanti = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_veldedex"].ConnectionString);

        SqlCommand komut = new SqlCommand();
        Fonksiyon db = new Fonksiyon();

        [WebMethod]
        public string HelloWorld()
        {

            return "Hello World";
        }

        [WebMethod]
        public string GetUyeler(string p_id)
        {
            List<UyeModel> lstdeger = new List<UyeModel>();

            int pid;
            // Non-numeric p_id returns "[]" without querying, so only the parsed integer reaches
            // the SQL text.
            if (!int.TryParse(p_id, out pid))
            {
                return JsonConvert.SerializeObject(lstdeger);
            }

            var sql = "select * from personeller where p_id=" + pid;

            DataTable dt = db.GetDataTable(sql);

            foreach (DataRow dr in dt.Rows)
            {
                lstdeger.Add(new UyeModel
                {
                    AdiSoyadi = dr["adi"].ToString(),
                    Eposta = dr["soyadi"].ToString()
                });
            }

            // One entry per matching row; no match serializes to "[]".
            return JsonConvert.SerializeObject(lstdeger);
        }

        [WebMethod]
        public void UyeEkle(string AdSoyad, string E_posta)
        {
            // Doubling single quotes keeps each value inside its SQL string literal; null is
            // stored as an empty string.
            var sql = "insert into Uyeler (AdiSoyadi,Eposta) values ('" + (AdSoyad ?? "").Replace("'", "''") + "','" + (E_posta ?? "").Replace("'", "''") + "')";

            db.cmd(sql);
        }
        [WebMethod]
        public DataTable sorgu_personeller()
        {
            komut.Connection = baglanti;
            komut.CommandText = "select * from personeller";
            baglanti.Open();
            SqlDataAdapter adap = new SqlDataAdapter(komut);
            DataTable dt = new DataTable();
            adap.Fill(dt);
            baglanti.Close();

            // A DataTable returned from a web method needs a TableName to be serialized as XML.
            dt.TableName = "personeller";
            return dt;
        }

    }
}
