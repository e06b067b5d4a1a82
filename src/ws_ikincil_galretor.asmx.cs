using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

namespace ws_otomat_uygulama
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class ws_ikincil_galretor : System.Web.Services.WebService
    {
        Fonksiyon db = new Fonksiyon();
        String sorgu;

        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }

        

        [WebMethod]
        public string get_ws_login(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_login_model> ws_get_veri_login = new List<get_ws_login_model>();
            ws_get_veri_login.Clear();

            k_adi = (k_adi ?? "").Replace("'", "''");
            pass = (pass ?? "").Replace("'", "''");
            dogrulama = (dogrulama ?? "").Replace("'", "''");
            vsk = (vsk ?? "").Replace("'", "''");

            try
            {
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=4 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='"+System.Net.Dns.GetHostName()+"'";
                int sorgu_kontrol = 0;

                foreach (DataRow getrow in db.GetDataTable_galretor(sorgu).Rows)
                {
                    
                    ws_get_veri_login.Add(new get_ws_login_model
                    {
                        ws_adi = getrow["adi"].ToString(),
                        ws_soyadi = getrow["soyadi"].ToString(),
                        ws_p_id = getrow["p_id"].ToString(),
                        ws_y_id = getrow["y_id"].ToString(),
                        ws_bilgi_adi = getrow["bilgi_adi"].ToString(),
                        ws_gonder_update = getrow["gonder_update"].ToString(),
                        ws_c_grup_id = getrow["c_grup_id"].ToString()
                    });
                    sorgu_kontrol = 1;
                }
                if (sorgu_kontrol == 1)
                {
                    string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                    db.cmd_galretor(log_sorgu);
                }
                else
                {
                    db.cmd_galretor("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    db.cmd_galretor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                    db.cmd_galretor(log_sorgu);
                }
                
            }
            catch (Exception)
            {
                db.cmd_galretor("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_galretor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_galretor(log_sorgu);
            }



            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri_login);
        }


        

        [WebMethod]
        public string get_ws_login1(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_login_model1> ws_get_veri_login = new List<get_ws_login_model1>();
            ws_get_veri_login.Clear();

            k_adi = (k_adi ?? "").Replace("'", "''");
            pass = (pass ?? "").Replace("'", "''");
            dogrulama = (dogrulama ?? "").Replace("'", "''");
            vsk = (vsk ?? "").Replace("'", "''");

            try
            {
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,ws_adi,gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "'";
                int sorgu_kontrol = 0;

                foreach (DataRow getrow in db.GetDataTable_galretor(sorgu).Rows)
                {

                    ws_get_veri_login.Add(new get_ws_login_model1
                    {
                        ws_ws_adi = getrow["ws_adi"].ToString(),
                        ws_adi = getrow["adi"].ToString(),
                        ws_soyadi = getrow["soyadi"].ToString(),
                        ws_p_id = getrow["p_id"].ToString(),
                        ws_y_id = getrow["y_id"].ToString(),
                        ws_bilgi_adi = getrow["bilgi_adi"].ToString(),
                        ws_gonder_update = getrow["gonder_update"].ToString(),
                        ws_c_grup_id = getrow["c_grup_id"].ToString()
                    });
                    sorgu_kontrol = 1;
                }
                if (sorgu_kontrol == 1)
                {
                    string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                    db.cmd_galretor(log_sorgu);
                }
                else
                {
                    db.cmd_galretor("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    db.cmd_galretor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                    db.cmd_galretor(log_sorgu);
                }

            }
            catch (Exception)
            {
                db.cmd_galretor("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_galretor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_galretor(log_sorgu);
            }



            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri_login);
        }



        [WebMethod]
        public string get_ws_login2(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model8> ws_get_veri_login = new List<get_ws_sorgu_model8>();
            ws_get_veri_login.Clear();

            k_adi = (k_adi ?? "").Replace("'", "''");
            pass = (pass ?? "").Replace("'", "''");
            dogrulama = (dogrulama ?? "").Replace("'", "''");
            vsk = (vsk ?? "").Replace("'", "''");

            try
            {
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat',gonder_update,c_grup_id from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "'";
                int sorgu_kontrol = 0;

                foreach (DataRow getrow in db.GetDataTable_galretor(sorgu).Rows)
                {

                    ws_get_veri_login.Add(new get_ws_sorgu_model8
                    {
                        veri1 = getrow[0].ToString(),
                        veri2 = getrow[1].ToString(),
                        veri3 = getrow[2].ToString(),
                        veri4 = getrow[3].ToString(),
                        veri5 = getrow[4].ToString(),
                        veri6 = getrow[5].ToString(),
                        veri7 = getrow[6].ToString(),
                        veri8 = getrow[7].ToString()
                    });
                    sorgu_kontrol = 1;
                }
                if (sorgu_kontrol == 1)
                {
                    string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                    db.cmd_galretor(log_sorgu);
                }
                else
                {
                    db.cmd_galretor("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    db.cmd_galretor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                    db.cmd_galretor(log_sorgu);
                }

            }
            catch (Exception)
            {
                db.cmd_galretor("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_galretor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_galretor(log_sorgu);
            }



            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri_login);
        }

        
        
        [WebMethod]
        public string get_ws_login3(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model19> ws_get_veri_login = new List<get_ws_sorgu_model19>();
            ws_get_veri_login.Clear();

            k_adi = (k_adi ?? "").Replace("'", "''");
            pass = (pass ?? "").Replace("'", "''");
            dogrulama = (dogrulama ?? "").Replace("'", "''");
            vsk = (vsk ?? "").Replace("'", "''");

            try
            {
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat',gonder_update,c_grup_id,tel_vt_gunc,yet_arac_id,depo_id,'','','','','','','','' from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "'";
                int sorgu_kontrol = 0;

                foreach (DataRow getrow in db.GetDataTable_galretor(sorgu).Rows)
                {

                    ws_get_veri_login.Add(new get_ws_sorgu_model19
                    {
                        veri1 = getrow[0].ToString(),
                        veri2 = getrow[1].ToString(),
                        veri3 = getrow[2].ToString(),
                        veri4 = getrow[3].ToString(),
                        veri5 = getrow[4].ToString(),
                        veri6 = getrow[5].ToString(),
                        veri7 = getrow[6].ToString(),
                        veri8 = getrow[7].ToString(),
                        veri9 = getrow[8].ToString(),
                        veri10 = getrow[9].ToString(),
                        veri11 = getrow[10].ToString(),
                        veri12 = getrow[11].ToString(),
                        veri13 = getrow[12].ToString(),
                        veri14 = getrow[13].ToString(),
                        veri15 = getrow[14].ToString(),
                        veri16 = getrow[15].ToString(),
                        veri17 = getrow[16].ToString(),
                        veri18 = getrow[17].ToString(),
                        veri19 = getrow[18].ToString()
                    });
                    sorgu_kontrol = 1;
                }
                if (sorgu_kontrol == 1)
                {
                    string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                    db.cmd_galretor(log_sorgu);
                }
                else
                {
                    db.cmd_galretor("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    db.cmd_galretor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                    db.cmd_galretor(log_sorgu);
                }

            }
            catch (Exception)
            {
                db.cmd_galretor("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_galretor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_galretor(log_sorgu);
            }



            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri_login);
        }



        [WebMethod]
        public string get_ws_login4(string k_adi, string pass, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model19> ws_get_veri_login = new List<get_ws_sorgu_model19>();
            ws_get_veri_login.Clear();

            k_adi = (k_adi ?? "").Replace("'", "''");
            pass = (pass ?? "").Replace("'", "''");
            dogrulama = (dogrulama ?? "").Replace("'", "''");
            vsk = (vsk ?? "").Replace("'", "''");

            try
            {
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat',gonder_update,c_grup_id,tel_vt_gunc,yet_arac_id,depo_id,hotspot_durum,'','','','','','','' from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "'";
                int sorgu_kontrol = 0;

                foreach (DataRow getrow in db.GetDataTable_galretor(sorgu).Rows)
                {

                    ws_get_veri_login.Add(new get_ws_sorgu_model19
                    {
                        veri1 = getrow[0].ToString(),
                        veri2 = getrow[1].ToString(),
                        veri3 = getrow[2].ToString(),
                        veri4 = getrow[3].ToString(),
                        veri5 = getrow[4].ToString(),
                        veri6 = getrow[5].ToString(),
                        veri7 = getrow[6].ToString(),
                        veri8 = getrow[7].ToString(),
                        veri9 = getrow[8].ToString(),
                        veri10 = getrow[9].ToString(),
                        veri11 = getrow[10].ToString(),
                        veri12 = getrow[11].ToString(),
                        veri13 = getrow[12].ToString(),
                        veri14 = getrow[13].ToString(),
                        veri15 = getrow[14].ToString(),
                        veri16 = getrow[15].ToString(),
                        veri17 = getrow[16].ToString(),
                        veri18 = getrow[17].ToString(),
                        veri19 = getrow[18].ToString()
                    });
                    sorgu_kontrol = 1;
                }
                if (sorgu_kontrol == 1)
                {
                    string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                    db.cmd_galretor(log_sorgu);
                }
                else
                {
                    db.cmd_galretor("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    db.cmd_galretor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                    db.cmd_galretor(log_sorgu);
                }

            }
            catch (Exception)
            {
                db.cmd_galretor("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_galretor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_galretor(log_sorgu);
            }



            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri_login);
        }



        [WebMethod]
        public string get_ws_login5(string k_adi, string pass, string androidVsk, string fakeGps, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model19> ws_get_veri_login = new List<get_ws_sorgu_model19>();
            ws_get_veri_login.Clear();

            k_adi = (k_adi ?? "").Replace("'", "''");
            pass = (pass ?? "").Replace("'", "''");
            androidVsk = (androidVsk ?? "").Replace("'", "''");
            fakeGps = (fakeGps ?? "").Replace("'", "''");
            dogrulama = (dogrulama ?? "").Replace("'", "''");
            vsk = (vsk ?? "").Replace("'", "''");

            try
            {
                sorgu = "select adi,soyadi,personeller.p_id as 'p_id',yetkiler.y_id as 'y_id',bilgi_adi,(select SUBSTRING(sip_bas_saat,0,6)+' - '+SUBSTRING(sip_bit_saat,0,6) from cihaz_gruplari where cihaz_gruplari.c_grup_id=personeller.c_grup_id) as 'sip_bas_bit_saat',gonder_update,c_grup_id,tel_vt_gunc,yet_arac_id,depo_id,hotspot_durum,'','','','','','','' from personeller,telefonlar,android_aktif_versiyon,bilgi,yetkiler,log_yet_cihaz where yetkiler.y_id=personeller.y_id and bilgi.bilgi_id=5 and k_adi='" + k_adi + "' and pass='" + pass + "' and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "'";
                int sorgu_kontrol = 0;

                foreach (DataRow getrow in db.GetDataTable_galretor(sorgu).Rows)
                {

                    ws_get_veri_login.Add(new get_ws_sorgu_model19
                    {
                        veri1 = getrow[0].ToString(),
                        veri2 = getrow[1].ToString(),
                        veri3 = getrow[2].ToString(),
                        veri4 = getrow[3].ToString(),
                        veri5 = getrow[4].ToString(),
                        veri6 = getrow[5].ToString(),
                        veri7 = getrow[6].ToString(),
                        veri8 = getrow[7].ToString(),
                        veri9 = getrow[8].ToString(),
                        veri10 = getrow[9].ToString(),
                        veri11 = getrow[10].ToString(),
                        veri12 = getrow[11].ToString(),
                        veri13 = getrow[12].ToString(),
                        veri14 = getrow[13].ToString(),
                        veri15 = getrow[14].ToString(),
                        veri16 = getrow[15].ToString(),
                        veri17 = getrow[16].ToString(),
                        veri18 = getrow[17].ToString(),
                        veri19 = getrow[18].ToString()
                    });
                    sorgu_kontrol = 1;
                }
                if (sorgu_kontrol == 1)
                {
                    string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ-AVSK=" + androidVsk + "-FGPS=" + fakeGps + "',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                    db.cmd_galretor(log_sorgu);
                }
                else
                {
                    db.cmd_galretor("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                    db.cmd_galretor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                    string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ-AVSK=" + androidVsk + "-FGPS=" + fakeGps + "',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                    db.cmd_galretor(log_sorgu);
                }

            }
            catch (Exception)
            {
                db.cmd_galretor("insert into telefonlar select '" + k_adi + "_" + vsk + "','" + dogrulama + "' where exists(select 1 from personeller where k_adi='" + k_adi + "' and pass='" + pass + "')");
                db.cmd_galretor("DELETE FROM telefonlar WHERE tel_id IN ( SELECT MIN(tel_id) as tel_id FROM telefonlar GROUP BY ph_bilgi HAVING COUNT(*) > 1)");
                string log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("pass='" + pass + "'", "pass='***'").Replace("'", "/ust") + "','KULLANICI GİRİŞ-AVSK=" + androidVsk + "-FGPS=" + fakeGps + "',ISNULL((select p_id from personeller where k_adi='" + k_adi + "' and pass='" + pass + "'),0),'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_galretor(log_sorgu);
            }



            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri_login);
        }



        [WebMethod]
        public string get_ws_sorgu1(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model1> ws_get_veri = new List<get_ws_sorgu_model1>();
            ws_get_veri.Clear();


            string sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'";

            foreach(DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
            {
                ws_get_veri.Add(new get_ws_sorgu_model1
                {
                    veri1 = getrow[0].ToString()
                });
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }


        

        [WebMethod]
        public string set_ws_stok_hareket_ekle(string alan1,string alan2,string nereden,string cihaz_id,string dogrulama,string vsk,string p_id,string bugun,string busaat,string fiyat_degistimi)
        {
            List<get_ws_sorgu_model1> ws_get_veri = new List<get_ws_sorgu_model1>();
            ws_get_veri.Clear();

            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='host01.example') \r\n\r\nBEGIN \r\nINSERT INTO cihaz_stok_hareket(cihaz_id,u_id,adet,p_id,tarih,saat,ilkgiris,sira,nereden,bas_tarih,bas_saat,har_tip) OUTPUT 'OK' {alan1} \r\nUPDATE cihaz_stok_hareket SET cihaz_stok_hareket.dol_u_satis_fiyat = isnull((select top 1 tl from urun_fiyat,firmalar,cihazlar where firmalar.f_id=cihazlar.f_id and firmalar.f_id=urun_fiyat.f_id and cihazlar.cihaz_id=cihaz_stok_hareket.cihaz_id and urun_fiyat.u_id=cihaz_stok_hareket.u_id),0),cihaz_stok_hareket.dol_u_alis_fiyat = isnull((select u_alis_fiyat from urunler where urunler.u_id=cihaz_stok_hareket.u_id),0) FROM cihaz_stok_hareket where dol_u_alis_fiyat is null  \r\n\r\n\r\nif      {nereden}=-1        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id=(select arac_id from cihazlar where cihaz_id={cihaz_id}) insert into log_cihaz_stok_hareket_cikisdepo values({cihaz_id},'{bugun}','{busaat}',{p_id},ISNULL((select arac_id from cihazlar where cihaz_id={cihaz_id}),0)) end\r\nelse if {nereden}=0         begin update cihaz_dolap set adet= case {alan2}  ELSE adet end where cihaz_id={cihaz_id} end\r\nelse if {nereden}=99999999  begin update personel_depo set adet= case {alan2}  ELSE adet end where p_id={p_id} end\r\nelse                        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id={nereden} end\r\n\r\nif      {fiyat_degistimi}=1 begin update personel_urun_guncel_tanim set durum=1,p_id={p_id},tarih='{bugun}',saat='{busaat}' where cihaz_id={cihaz_id} and durum=0 end\r\n\r\nEND";

                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{nereden}", long.Parse(nereden).ToString());
                sorgu = sorgu.Replace("{cihaz_id}", long.Parse(cihaz_id).ToString());
                sorgu = sorgu.Replace("{bugun}", (bugun ?? "").Replace("'", "''"));
                sorgu = sorgu.Replace("{busaat}", (busaat ?? "").Replace("'", "''"));
                sorgu = sorgu.Replace("{fiyat_degistimi}", long.Parse(fiyat_degistimi).ToString());
                sorgu = sorgu.Replace("{dogrulama}", (dogrulama ?? "").Replace("'", "''"));
                sorgu = sorgu.Replace("{vsk}", (vsk ?? "").Replace("'", "''"));
                sorgu = sorgu.Replace("{p_id}", long.Parse(p_id).ToString());

                foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    ws_get_veri.Add(new get_ws_sorgu_model1
                    {
                        veri1 = getrow[0].ToString()
                    });
                }

                if (p_id == "") { p_id = "0"; }

                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + (p_id ?? "").Replace("'", "''") + "','" + (dogrulama ?? "").Replace("'", "''") + "','" + (vsk ?? "").Replace("'", "''") + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_galretor(log_sorgu);
            }
            catch (Exception)
            {
                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + (p_id ?? "").Replace("'", "''") + "','" + (dogrulama ?? "").Replace("'", "''") + "','" + (vsk ?? "").Replace("'", "''") + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_galretor(log_sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }




        [WebMethod]
        public string set_ws_stok_hareket_ekle_offline(string alan1, string alan2, string nereden, string cihaz_id, string dogrulama, string vsk, string p_id, string bugun, string busaat,string fiyat_degistimi)
        {
            List<get_ws_sorgu_model1> ws_get_veri = new List<get_ws_sorgu_model1>();
            ws_get_veri.Clear();

            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='host01.example') \r\n\r\nBEGIN \r\nINSERT INTO cihaz_stok_hareket(cihaz_id,u_id,adet,p_id,tarih,saat,ilkgiris,sira,nereden,bas_tarih,bas_saat,har_tip,kay_tarih,kay_saat) OUTPUT 'OK' {alan1} \r\nUPDATE cihaz_stok_hareket SET cihaz_stok_hareket.dol_u_satis_fiyat = isnull((select top 1 tl from urun_fiyat,firmalar,cihazlar where firmalar.f_id=cihazlar.f_id and firmalar.f_id=urun_fiyat.f_id and cihazlar.cihaz_id=cihaz_stok_hareket.cihaz_id and urun_fiyat.u_id=cihaz_stok_hareket.u_id),0),cihaz_stok_hareket.dol_u_alis_fiyat = isnull((select u_alis_fiyat from urunler where urunler.u_id=cihaz_stok_hareket.u_id),0) FROM cihaz_stok_hareket where dol_u_alis_fiyat is null  \r\n\r\n\r\nif      {nereden}=-1        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id=(select arac_id from cihazlar where cihaz_id={cihaz_id}) insert into log_cihaz_stok_hareket_cikisdepo values({cihaz_id},'{bugun}','{busaat}',{p_id},ISNULL((select arac_id from cihazlar where cihaz_id={cihaz_id}),0)) end\r\nelse if {nereden}=0         begin update cihaz_dolap set adet= case {alan2}  ELSE adet end where cihaz_id={cihaz_id} end\r\nelse if {nereden}=99999999  begin update personel_depo set adet= case {alan2}  ELSE adet end where p_id={p_id} end\r\nelse                        begin update arac_depo set adet= case {alan2}  ELSE adet end where arac_id={nereden} end\r\n\r\nif      {fiyat_degistimi}=1 begin update personel_urun_guncel_tanim set durum=1,p_id={p_id},tarih='{bugun}',saat='{busaat}' where cihaz_id={cihaz_id} and durum=0 end\r\n\r\nEND";


                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{nereden}", long.Parse(nereden).ToString());
                sorgu = sorgu.Replace("{cihaz_id}", long.Parse(cihaz_id).ToString());
                sorgu = sorgu.Replace("{bugun}", (bugun ?? "").Replace("'", "''"));
                sorgu = sorgu.Replace("{busaat}", (busaat ?? "").Replace("'", "''"));
                sorgu = sorgu.Replace("{fiyat_degistimi}", long.Parse(fiyat_degistimi).ToString());
                sorgu = sorgu.Replace("{dogrulama}", (dogrulama ?? "").Replace("'", "''"));
                sorgu = sorgu.Replace("{vsk}", (vsk ?? "").Replace("'", "''"));
                sorgu = sorgu.Replace("{p_id}", long.Parse(p_id).ToString());

                foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    ws_get_veri.Add(new get_ws_sorgu_model1
                    {
                        veri1 = getrow[0].ToString()
                    });
                }

                if (p_id == "") { p_id = "0"; }

                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + (p_id ?? "").Replace("'", "''") + "','" + (dogrulama ?? "").Replace("'", "''") + "','" + (vsk ?? "").Replace("'", "''") + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_galretor(log_sorgu);
            }
            catch (Exception)
            {
                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','OTOMAT DOLUM','" + (p_id ?? "").Replace("'", "''") + "','" + (dogrulama ?? "").Replace("'", "''") + "','" + (vsk ?? "").Replace("'", "''") + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_galretor(log_sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }

        
        [WebMethod]
        public string set_ws_ekle(string alan1, string alan2, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> ws_get_veri = new List<get_ws_sorgu_model1>();
            ws_get_veri.Clear();

            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='host01.example') \r\nBEGIN \r\nINSERT INTO {alan1} OUTPUT 'OK' VALUES ({alan2}) \r\nEND";

                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);


                foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    ws_get_veri.Add(new get_ws_sorgu_model1
                    {
                        veri1 = getrow[0].ToString()
                    });
                }

                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_galretor(log_sorgu);
            }
            catch (Exception)
            {
                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_galretor(log_sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }


        [WebMethod]
        public string set_ws_ekle_paket(string alan1, string alan2, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> ws_get_veri = new List<get_ws_sorgu_model1>();
            ws_get_veri.Clear();

            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='host01.example') \r\nBEGIN \r\nINSERT INTO {alan1} OUTPUT 'OK' {alan2} \r\nEND";

                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);


                foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    ws_get_veri.Add(new get_ws_sorgu_model1
                    {
                        veri1 = getrow[0].ToString()
                    });
                }

                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_galretor(log_sorgu);
            }
            catch (Exception)
            {
                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','INSERT_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_galretor(log_sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }


        [WebMethod]
        public string islem_ws_5(string alan1, string alan2,string alan3, string alan4,string alan5, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> ws_get_veri = new List<get_ws_sorgu_model1>();
            ws_get_veri.Clear();

            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='host01.example') \r\nBEGIN \r\n{alan1}\r\n{alan2}\r\n{alan3}\r\n{alan4}\r\n{alan5}\r\nEND";

                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan3}", alan3.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan4}", alan4.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan5}", alan5.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);


                foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    ws_get_veri.Add(new get_ws_sorgu_model1
                    {
                        veri1 = getrow[0].ToString()
                    });
                }

                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','ÇOKLU İŞLEM(5)'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_galretor(log_sorgu);
            }
            catch (Exception)
            {
                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','ÇOKLU İŞLEM(5)'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_galretor(log_sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }


        [WebMethod]
        public string set_ws_guncelle(string alan1, string alan2, string alan3, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> ws_get_veri = new List<get_ws_sorgu_model1>();
            ws_get_veri.Clear();

            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='host01.example') \r\nBEGIN \r\nupdate {alan1} set {alan2} OUTPUT 'OK' where {alan3} \r\nEND";

                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan3}", alan3.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);

                foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    ws_get_veri.Add(new get_ws_sorgu_model1
                    {
                        veri1 = getrow[0].ToString()
                    });
                }

                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_galretor(log_sorgu);
            }
            catch (Exception)
            {
                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_galretor(log_sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }


        [WebMethod]
        public string set_ws_guncelle_paket(string alan1, string alan2, string alan3, string alan4, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model1> ws_get_veri = new List<get_ws_sorgu_model1>();
            ws_get_veri.Clear();

            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon,log_yet_cihaz WHERE ph_bilgi='{dogrulama}' and android_aktif_versiyon.versiyon_kodu='{vsk}' and device_name='host01.example') \r\nBEGIN \r\nupdate {alan1} set {alan2}= case {alan3} ELSE {alan2} end OUTPUT 'OK' where {alan4} \r\nEND";

                sorgu = sorgu.Replace("{alan1}", alan1.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan2}", alan2.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan3}", alan3.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{alan4}", alan4.Replace("/ust", "'"));
                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);
                sorgu = sorgu.Replace("{p_id}", p_id);

                foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    ws_get_veri.Add(new get_ws_sorgu_model1
                    {
                        veri1 = getrow[0].ToString()
                    });
                }

                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_galretor(log_sorgu);
            }
            catch (Exception)
            {
                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','UPDATE_PAKET'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_galretor(log_sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }





        [WebMethod]
        public string get_ws_sorgu2(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model2> ws_get_veri = new List<get_ws_sorgu_model2>();
            ws_get_veri.Clear();

            try
            {
                String sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where " + alan3.Replace("11154125", " PERSONELLER ") + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "'";


                foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    ws_get_veri.Add(new get_ws_sorgu_model2
                    {
                        veri1 = getrow[0].ToString(),
                        veri2 = getrow[1].ToString()
                    });
                }


                db.cmd_galretor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)");
            }
            catch (Exception)
            {
                db.cmd_galretor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }


        
        [WebMethod]
        public string get_ws_sorgu3(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model3> ws_get_veri = new List<get_ws_sorgu_model3>();
            ws_get_veri.Clear();


            string sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'";

            foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
            {
                ws_get_veri.Add(new get_ws_sorgu_model3
                {
                    veri1 = getrow[0].ToString(),
                    veri2 = getrow[1].ToString(),
                    veri3 = getrow[2].ToString()
                });
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }




        [WebMethod]
        public string get_ws_sorgu4(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model4> ws_get_veri = new List<get_ws_sorgu_model4>();
            ws_get_veri.Clear();


            string sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'";

            foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
            {
                ws_get_veri.Add(new get_ws_sorgu_model4
                {
                    veri1 = getrow[0].ToString(),
                    veri2 = getrow[1].ToString(),
                    veri3 = getrow[2].ToString(),
                    veri4 = getrow[3].ToString()
                });
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }


       

        [WebMethod]
        public string get_ws_sorgu5(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model5> ws_get_veri = new List<get_ws_sorgu_model5>();
            ws_get_veri.Clear();


            string sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon where " + alan3 + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "'";

            foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
            {
                ws_get_veri.Add(new get_ws_sorgu_model5
                {
                    veri1 = getrow[0].ToString(),
                    veri2 = getrow[1].ToString(),
                    veri3 = getrow[2].ToString(),
                    veri4 = getrow[3].ToString(),
                    veri5 = getrow[4].ToString()
                });
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }




        [WebMethod]
        public string get_ws_sorgu6(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model6> ws_get_veri = new List<get_ws_sorgu_model6>();
            ws_get_veri.Clear();


            try
            {
                string sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where " + alan3.Replace("11154125", " PERSONELLER ") + " and ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "'";
                
                foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    ws_get_veri.Add(new get_ws_sorgu_model6
                    {
                        veri1 = getrow[0].ToString(),
                        veri2 = getrow[1].ToString(),
                        veri3 = getrow[2].ToString(),
                        veri4 = getrow[3].ToString(),
                        veri5 = getrow[4].ToString(),
                        veri6 = getrow[5].ToString()
                    });
                }


                db.cmd_galretor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)");
            }
            catch (Exception)
            {
                db.cmd_galretor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }




        [WebMethod]
        public string get_ws_sorgu7(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model7> ws_get_veri = new List<get_ws_sorgu_model7>();
            ws_get_veri.Clear();


            try
            {
                string sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "' and " + alan3;

                foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    ws_get_veri.Add(new get_ws_sorgu_model7
                    {
                        veri1 = getrow[0].ToString(),
                        veri2 = getrow[1].ToString(),
                        veri3 = getrow[2].ToString(),
                        veri4 = getrow[3].ToString(),
                        veri5 = getrow[4].ToString(),
                        veri6 = getrow[5].ToString(),
                        veri7 = getrow[6].ToString()
                    });
                }


                db.cmd_galretor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)");
            }
            catch (Exception)
            {
                db.cmd_galretor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }




        [WebMethod]
        public string get_ws_sorgu8(string alan1, string alan2, string alan3, string dogrulama, string vsk)
        {
            List<get_ws_sorgu_model8> ws_get_veri = new List<get_ws_sorgu_model8>();
            ws_get_veri.Clear();


            try
            {
                string sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "' and " + alan3.Replace("11154125"," PERSONELLER ");

                foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    ws_get_veri.Add(new get_ws_sorgu_model8
                    {
                        veri1 = getrow[0].ToString(),
                        veri2 = getrow[1].ToString(),
                        veri3 = getrow[2].ToString(),
                        veri4 = getrow[3].ToString(),
                        veri5 = getrow[4].ToString(),
                        veri6 = getrow[5].ToString(),
                        veri7 = getrow[6].ToString(),
                        veri8 = getrow[7].ToString()
                    });
                }


                db.cmd_galretor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)");
            }
            catch (Exception)
            {
                db.cmd_galretor("insert into log_sorgu(sorgu,ph_bilgi,vsk,ip_adres,thread_id,host_name,durum) VALUES('select " + alan1.Replace("'", "/ust") + " from " + alan2.Replace("'", "/ust") + ",telefonlar,android_aktif_versiyon where " + alan3.Replace("'", "/ust") + " and ph_bilgi=/ust" + dogrulama.Replace("'", "/ust") + "/ust and android_aktif_versiyon.versiyon_kodu=/ust" + vsk.Replace("'", "/ust") + "/ust','" + dogrulama.Replace("'", "/ust") + "','" + vsk.Replace("'", "/ust") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + Thread.CurrentThread.ManagedThreadId.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)");
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }



        [WebMethod]
        public string al_ws_sorgu8(string alan1, string alan2, string alan3, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model8> ws_get_veri = new List<get_ws_sorgu_model8>();
            ws_get_veri.Clear();

            string sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "' and " + alan3.Replace("11154125", " PERSONELLER ");

            try
            {

                foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    ws_get_veri.Add(new get_ws_sorgu_model8
                    {
                        veri1 = getrow[0].ToString(),
                        veri2 = getrow[1].ToString(),
                        veri3 = getrow[2].ToString(),
                        veri4 = getrow[3].ToString(),
                        veri5 = getrow[4].ToString(),
                        veri6 = getrow[5].ToString(),
                        veri7 = getrow[6].ToString(),
                        veri8 = getrow[7].ToString()
                    });
                }

                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_galretor(log_sorgu);
            }
            catch (Exception)
            {

                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_galretor(log_sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }




        [WebMethod]
        public string al_ws_sorgu19(string alan1, string alan2, string alan3, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model19> ws_get_veri = new List<get_ws_sorgu_model19>();
            ws_get_veri.Clear();

            string sorgu = "select " + alan1 + " from " + alan2 + ",telefonlar,android_aktif_versiyon,log_yet_cihaz where ph_bilgi='" + dogrulama + "' and android_aktif_versiyon.versiyon_kodu='" + vsk + "' and device_name='" + System.Net.Dns.GetHostName() + "' and " + alan3.Replace("11154125", " PERSONELLER ");

            try
            {

                foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    ws_get_veri.Add(new get_ws_sorgu_model19
                    {
                        veri1 = getrow[0].ToString(),
                        veri2 = getrow[1].ToString(),
                        veri3 = getrow[2].ToString(),
                        veri4 = getrow[3].ToString(),
                        veri5 = getrow[4].ToString(),
                        veri6 = getrow[5].ToString(),
                        veri7 = getrow[6].ToString(),
                        veri8 = getrow[7].ToString(),
                        veri9 = getrow[8].ToString(),
                        veri10 = getrow[9].ToString(),
                        veri11 = getrow[10].ToString(),
                        veri12 = getrow[11].ToString(),
                        veri13 = getrow[12].ToString(),
                        veri14 = getrow[13].ToString(),
                        veri15 = getrow[14].ToString(),
                        veri16 = getrow[15].ToString(),
                        veri17 = getrow[16].ToString(),
                        veri18 = getrow[17].ToString(),
                        veri19 = getrow[18].ToString()
                    });
                }

                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_galretor(log_sorgu);
            }
            catch (Exception)
            {

                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_galretor(log_sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }



        [WebMethod]
        public string get_ws_birlesmis_sorgu8(string alan1, string alan2, string dogrulama, string vsk, string p_id)
        {
            List<get_ws_sorgu_model8> ws_get_veri = new List<get_ws_sorgu_model8>();
            ws_get_veri.Clear();


            try
            {
                sorgu = "IF EXISTS(SELECT 1 FROM telefonlar, android_aktif_versiyon, log_yet_cihaz WHERE ph_bilgi = '{dogrulama}' and android_aktif_versiyon.versiyon_kodu = '{vsk}' and device_name = 'host01.example') \r\n\r\nBEGIN\r\n" + alan1 + " UNION " + alan2 + " END";

                sorgu = sorgu.Replace("{dogrulama}", dogrulama);
                sorgu = sorgu.Replace("{vsk}", vsk);

                foreach (DataRow getrow in db.GetDataTable_galretor(Fonksiyon.telefon_kontrollu(dogrulama, vsk, sorgu)).Rows)
                {
                    ws_get_veri.Add(new get_ws_sorgu_model8
                    {
                        veri1 = getrow[0].ToString(),
                        veri2 = getrow[1].ToString(),
                        veri3 = getrow[2].ToString(),
                        veri4 = getrow[3].ToString(),
                        veri5 = getrow[4].ToString(),
                        veri6 = getrow[5].ToString(),
                        veri7 = getrow[6].ToString(),
                        veri8 = getrow[7].ToString()
                    });
                }

                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',1)";
                db.cmd_galretor(log_sorgu);
            }
            catch (Exception)
            {
                if (p_id == "") { p_id = "0"; }
                String log_sorgu = "insert into log_webservis(query_icerik,query_tipi,p_id,ph_bilgi,vsk,tarih,saat,ip_adres,host_name,durum) VALUES('" + sorgu.Replace("'", "/ust") + "','SELECT_BİRLEŞMİŞ'," + p_id + ",'" + dogrulama + "','" + vsk + "','" + DateTime.Now.ToString("dd.MM.yyyy") + "','" + DateTime.Now.ToString("HH:mm:ss") + "','" + HttpContext.Current.Request.UserHostAddress.ToString() + "','" + System.Net.Dns.GetHostName() + "',0)";
                db.cmd_galretor(log_sorgu);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(ws_get_veri);
        }

    }
}
