using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using ws_otomat_uygulama;
using System.Net.Http;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// Summary description for remoteService
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class remoteService : System.Web.Services.WebService
    {
        int butonn = 0;
        SqlConnection baglanti = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_projet"].ConnectionString);
        SqlCommand komut = new SqlCommand();
        Fonksiyon db = new Fonksiyon();


        [WebMethod]
        public string sendBalance(string balance, string devID, string apiKey)
        {
            try
            {
                if (apiKey == "YOUR_API_KEY")
                {
                    int bakiyeciftipi = 0;
                    bool bakbool = Int32.TryParse(balance, out bakiyeciftipi);


                    if (bakbool)
                    {
                        bool cihazbool = Int32.TryParse(devID, out bakiyeciftipi);
                        if (cihazbool)
                        {
                            return "OK";

                        }
                        else { return "devID_err"; }

                    }
                    else { return "balance_err"; }
                }
                else { return "badSession"; }
            }
            catch (Exception)
            {
                return "HATA";
            }
        }

        [WebMethod]
        public string productSelection_auto(string apiKey) {

            if (apiKey != "YOUR_API_KEY") { return "badSession"; }
            string devID = "1020";
            Random rnd = new Random();

            int artir = 1;
            int basla = 1;

            for (int i = 0; i < 10; i++)
            {
                for (int satir1 = basla; satir1 <= 60; )
                {
                    butonn = rnd.Next(1, 60);
                    if (satir1 < 10)
                    {
                        productSelection_("0" + satir1, devID, apiKey, 1);
                        satir1 = satir1 + artir;
                    }

                    else
                    {
                        productSelection_(satir1.ToString(), devID, apiKey, 1);
                        if (satir1 > 59)
                        {
                            break;
                        }
                        else
                        {
                            satir1 = satir1 + artir;
                        }
                    }
                    System.Threading.Thread.Sleep(12000);



                }
            }
            return "OK";

        }
        String productSelection_(string spiral, string devID, string apiKey, decimal balance)
         {
            try
            {
            if (apiKey == "YOUR_API_KEY") { 
                int bakiyeciftipi = 0;
                bool bakbool = Int32.TryParse(spiral, out bakiyeciftipi);
                bakbool = Int32.TryParse(devID, out bakiyeciftipi);


                if (bakbool)
                {
                    try
                    {
                               
                        string deger1 = "";
                        string deger1b = "";
                        string deger2 = "";
                        string deger2b = "";
                        string secilen = "";


                        if (spiral.Substring(0, 1) == "0")
                        {
                            deger1 = "1110111110111111";
                            deger2 = "1000";
                        }
                        else if (spiral.Substring(0, 1) == "1")
                        {
                            deger1 = "0111111101111111";
                            deger2 = "1000";
                        }
                        else if (spiral.Substring(0, 1) == "2")
                        {
                            deger1 = "0111111110111111";
                            deger2 = "1000";
                        }
                        else if (spiral.Substring(0, 1) == "3")
                        {
                            deger1 = "0111111111011111";
                            deger2 = "950";
                        }
                        else if (spiral.Substring(0, 1) == "4")
                        {
                            deger1 = "1011111101111111";
                            deger2 = "1000";
                        }
                        else if (spiral.Substring(0, 1) == "5")
                        {
                            deger1 = "1011111110111111";
                            deger2 = "1000";
                        }
                        else if (spiral.Substring(0, 1) == "6")
                        {
                            deger1 = "1011111111011111";
                            deger2 = "950";
                        }
                        else if (spiral.Substring(0, 1) == "7")
                        {
                            deger1 = "1101111101111111";
                            deger2 = "1000";
                        }
                        else if (spiral.Substring(0, 1) == "8")
                        {
                            deger1 = "1101111110111111";
                            deger2 = "1000";
                        }
                        else if (spiral.Substring(0, 1) == "9")
                        {
                            deger1 = "1101111111011111";
                            deger2 = "1000";
                        }

                        if (spiral.Substring(1, 1) == "0")
                        {
                            deger1b = "1110111110111111";
                            deger2b = "1051";
                        }
                        else if (spiral.Substring(1, 1) == "1")
                        {
                            deger1b = "0111111101111111";
                            deger2b = "1051";
                        }
                        else if (spiral.Substring(1, 1) == "2")
                        {
                            deger1b = "0111111110111111";
                            deger2b = "1051";
                        }
                        else if (spiral.Substring(1, 1) == "3")
                        {
                            deger1b = "0111111111011111";
                            deger2b = "1051";
                        }
                        else if (spiral.Substring(1, 1) == "4")
                        {
                            deger1b = "1011111101111111";
                            deger2b = "1051";
                        }
                        else if (spiral.Substring(1, 1) == "5")
                        {
                            deger1b = "1011111110111111";
                            deger2b = "1051";
                        }
                        else if (spiral.Substring(1, 1) == "6")
                        {
                            deger1b = "1011111111011111";
                            deger2b = "1051";
                        }
                        else if (spiral.Substring(1, 1) == "7")
                        {
                            deger1b = "1101111101111111";
                            deger2b = "1051";
                        }
                        else if (spiral.Substring(1, 1) == "8")
                        {
                            deger1b = "1101111110111111";
                            deger2b = "1051";
                        }
                        else if (spiral.Substring(1, 1) == "9")
                        {
                            deger1b = "1101111111011111";
                            deger2b = "1051";
                        }
                        else if (spiral.Substring(1, 1) == "e")
                        {
                            deger1b = "1110111111101111";
                            deger2b = "1051";
                        }

                        if (spiral == "01") { secilen = "250"; }
                        else if (spiral == "02") { secilen = "250"; }
                        else if (spiral == "03") { secilen = "300"; }
                        else if (spiral == "04") { secilen = "250"; }
                        else if (spiral == "05") { secilen = "250"; }
                        else if (spiral == "06") { secilen = "250"; }
                        else if (spiral == "07") { secilen = "250"; }
                        else if (spiral == "08") { secilen = "250"; }
                        else if (spiral == "09") { secilen = "250"; }
                        else if (spiral == "10") { secilen = "200"; }
                        else if (spiral == "11") { secilen = "200"; }
                        else if (spiral == "12") { secilen = "200"; }
                        else if (spiral == "13") { secilen = "300"; }
                        else if (spiral == "14") { secilen = "200"; }
                        else if (spiral == "15") { secilen = "200"; }
                        else if (spiral == "16") { secilen = "250"; }
                        else if (spiral == "17") { secilen = "200"; }
                        else if (spiral == "18") { secilen = "200"; }
                        else if (spiral == "19") { secilen = "200"; }
                        else if (spiral == "20") { secilen = "200"; }
                        else if (spiral == "21") { secilen = "200"; }
                        else if (spiral == "22") { secilen = "200"; }
                        else if (spiral == "23") { secilen = "200"; }
                        else if (spiral == "24") { secilen = "200"; }
                        else if (spiral == "25") { secilen = "200"; }
                        else if (spiral == "26") { secilen = "200"; }
                        else if (spiral == "27") { secilen = "200"; }
                        else if (spiral == "28") { secilen = "200"; }
                        else if (spiral == "29") { secilen = "200"; }
                        else if (spiral == "30") { secilen = "150"; }
                        else if (spiral == "31") { secilen = "150"; }
                        else if (spiral == "32") { secilen = "150"; }
                        else if (spiral == "33") { secilen = "150"; }
                        else if (spiral == "34") { secilen = "150"; }
                        else if (spiral == "35") { secilen = "150"; }
                        else if (spiral == "36") { secilen = "100"; }
                        else if (spiral == "37") { secilen = "49"; }
                        else if (spiral == "38") { secilen = "150"; }
                        else if (spiral == "39") { secilen = "150"; }
                        else if (spiral == "40") { secilen = "49"; }
                        else if (spiral == "41") { secilen = "49"; }
                        else if (spiral == "42") { secilen = "49"; }
                        else if (spiral == "43") { secilen = "300"; }
                        else if (spiral == "44") { secilen = "200"; }
                        else if (spiral == "45") { secilen = "49"; }
                        else if (spiral == "46") { secilen = "200"; }
                        else if (spiral == "47") { secilen = "49"; }
                        else if (spiral == "48") { secilen = "49"; }
                        else if (spiral == "49") { secilen = "49"; }
                        else if (spiral == "50") { secilen = "200"; }
                        else if (spiral == "51") { secilen = "200"; }
                        else if (spiral == "52") { secilen = "200"; }
                        else if (spiral == "53") { secilen = "300"; }
                        else if (spiral == "54") { secilen = "200"; }
                        else if (spiral == "55") { secilen = "200"; }
                        else if (spiral == "56") { secilen = "200"; }
                        else if (spiral == "57") { secilen = "200"; }
                        else if (spiral == "58") { secilen = "200"; }
                        else if (spiral == "59") { secilen = "200"; }
                        else if (spiral == "60") { secilen = "250"; }
                        else if (spiral == "61") { secilen = "49"; }
                        else if (spiral == "62") { secilen = "49"; }
                        else if (spiral == "63") { secilen = "300"; }
                        else if (spiral == "64") { secilen = "49"; }
                        else if (spiral == "65") { secilen = "49"; }
                        else if (spiral == "66") { secilen = "300"; }
                        else if (spiral == "67") { secilen = "49"; }
                        else if (spiral == "68") { secilen = "49"; }
                        else if (spiral == "69") { secilen = "49"; }
                        else if (spiral == "70") { secilen = "49"; }
                        else if (spiral == "71") { secilen = "49"; }
                        else if (spiral == "72") { secilen = "49"; }
                        else if (spiral == "73") { secilen = "300"; }
                        else if (spiral == "74") { secilen = "49"; }
                        else if (spiral == "75") { secilen = "49"; }
                        else if (spiral == "76") { secilen = "300"; }
                        else if (spiral == "77") { secilen = "49"; }
                        else if (spiral == "78") { secilen = "49"; }
                        else if (spiral == "79") { secilen = "49"; }
                        else if (spiral == "80") { secilen = "49"; }
                        else if (spiral == "81") { secilen = "49"; }
                        else if (spiral == "82") { secilen = "49"; }
                        else if (spiral == "83") { secilen = "300"; }
                        else if (spiral == "84") { secilen = "49"; }
                        else if (spiral == "85") { secilen = "49"; }
                        else if (spiral == "86") { secilen = "300"; }
                        else if (spiral == "87") { secilen = "49"; }
                        else if (spiral == "88") { secilen = "49"; }
                        else if (spiral == "89") { secilen = "49"; }
                        else if (spiral == "90") { secilen = "49"; }
                        else if (spiral == "91") { secilen = "49"; }
                        else if (spiral == "92") { secilen = "49"; }
                        else if (spiral == "93") { secilen = "300"; }
                        else if (spiral == "94") { secilen = "49"; }
                        else if (spiral == "95") { secilen = "49"; }
                        else if (spiral == "96") { secilen = "300"; }
                        else if (spiral == "97") { secilen = "49"; }
                        else if (spiral == "98") { secilen = "49"; }
                        else if (spiral == "99") { secilen = "49"; }

                        string sql = "update telemetri_durum set komut='9" + deger2 + "," + deger2b + "," + secilen + "," + deger1 + "," + deger1b + "',kay_tarih='" + DateTime.Now.ToString("dd.MM.yyyy") + "',kay_saat='" + DateTime.Now.ToString("HH:mm:ss") + "' where cihaz_id=" + devID;                       
                        db.cmd_projet(sql);

                        System.Threading.Thread.Sleep(13000);

                        komut.Connection = baglanti;
                        komut.CommandText = "select satis_durum from telemetri_ayar where cihaz_id=" + devID + " update telemetri_ayar set satis_durum=0 where cihaz_id=" + devID;
                        baglanti.Open();
                   
                        SqlDataReader oku = komut.ExecuteReader();
                        if (oku.Read())
                        {
                            if (oku[0].ToString() == "1")
                            {
                                return "OK";

                            }
                            else if (oku[0].ToString() == "2")
                            {

                                return "ÜRÜN VERİLMEDİ";
                            }
                            else return "SONUC HATA";
                        }
                        else return "SORGU HATA";
                    }
                    catch (Exception ex)
                    {
                        return "HATA:" + ex.ToString();

                    }
                    finally
                    {
                        baglanti.Close();
                    }


                }
                else return "devID_err";
            }
            else { return "badSession"; }
            }
            catch (Exception)
            {
                return "HATA";
            }
        }
        [WebMethod]

        public string productSelection(string spiral, string devID, string apiKey, decimal balance)
        {
            return productSelection_(spiral, devID, apiKey, balance);
        }
        [WebMethod]
        public string setBalanceQuateno(string apiKey, string devId, string cardNum, string balance)
        {
            
            List<get_ws_login_model> list_ws_login = new List<get_ws_login_model>();
            list_ws_login.Clear();
            try
            {
                if (apiKey == "YOUR_BALANCE_API_KEY")
                {
                    int cihazId;
                    if (!int.TryParse(devId, out cihazId))
                    {
                        return "HATA";
                    }

                    string sqlcumle2 = "update telemetri_durum set komut='1" + (cardNum ?? "").Replace("'", "''") + "," + (balance ?? "").Replace("'", "''") + "' OUTPUT 'OK' where cihaz_id=" + cihazId;
                    string dt = db.GetDataTable_temassiz(sqlcumle2).Rows[0][0].ToString();
                    return dt;
                  
                   
                }
                else { return "badSession"; }
            }
            catch (Exception)
            {
                return "HATA";
            }
        }
    }

}
