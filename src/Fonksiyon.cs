using System;
using System.Configuration;
using System.Web;
using System.Data.SqlClient;
using System.Data;

namespace ws_otomat_uygulama
{
    public class Fonksiyon
    {
        public Fonksiyon()
        {

        }

        public SqlConnection baglan()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_veldedex"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_veldedex()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_veldedex"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_pelletra()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_pelletra"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_veldedex_yeni()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_veldedex"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_projet()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_projet"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_brarator()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_brarator"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_temassiz()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_temassiz"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_velvero()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_velvero"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_zalnemex()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_zalnemex"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_testdb()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_testdb"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_allatro()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_allatro"].ConnectionString);
            cn.Open();
            return cn;
        }
        public SqlConnection baglan_galretor()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_galretor"].ConnectionString);
            cn.Open();
            return cn;
        }
        public SqlConnection baglan_zalvera()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_zalvera"].ConnectionString);
            cn.Open();
            return cn;
        }
        public SqlConnection baglan_demo()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_demootomat"].ConnectionString);
            cn.Open();
            return cn;

        }


        public SqlConnection baglan_mola()
        {
            SqlConnection cn = new
                 SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_jalnozo"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_esc()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_esc"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_bk()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_bk"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_privanix()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_privanix"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_ray()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_ray"].ConnectionString);
            cn.Open();
            return cn;
        }
        public SqlConnection baglan_efe()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_efe"].ConnectionString);
            cn.Open();
            return cn;
        }


        public SqlConnection baglan_soldatro()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_soldatro"].ConnectionString);
            cn.Open();
            return cn;
        }


        public SqlConnection baglan_zenvabexotomat()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_zenvabexotomat"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_efe_()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_efe"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_calrirel()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_calrirel"].ConnectionString);
            cn.Open();
            return cn;
        }
        public SqlConnection baglan_jalviro()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_jalviro"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_norlano()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_norlano"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_elnonor()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_elnonor"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_ness()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_ness"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_kantin()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_kantin"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_arti()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_arti"].ConnectionString);
            cn.Open();
            return cn;
        }

        public SqlConnection baglan_arti_eski()
        {
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["baglanti_arti_eski"].ConnectionString);
            cn.Open();
            return cn;
        }

        public int cmd_veldedex(string sqlcumle)
        {
            SqlConnection baglanti = baglan_veldedex();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_veldedex(string sql)
        {
            SqlConnection bgl = baglan_veldedex();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }

        public int cmd_pelletra(string sqlcumle)
        {
            SqlConnection baglanti = baglan_pelletra();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_pelletra(string sql)
        {
            SqlConnection bgl = baglan_pelletra();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }

        public int cmd_veldedex_yeni(string sqlcumle)
        {
            SqlConnection baglanti = baglan_veldedex_yeni();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_veldedex_yeni(string sql)
        {
            SqlConnection bgl = baglan_veldedex_yeni();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }

        public int cmd_privanix(string sqlcumle)
        {
            SqlConnection baglanti = baglan_privanix();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            veri_komut.CommandTimeout = 120;
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_privanix(string sql)
        {
            SqlConnection bgl = baglan_privanix();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }

        public int cmd_ray(string sqlcumle)
        {
            SqlConnection baglanti = baglan_ray();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_ray(string sql)
        {
            SqlConnection bgl = baglan_ray();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }


        public int cmd_zenvabexotomat(string sqlcumle)
        {
            SqlConnection baglanti = baglan_zenvabexotomat();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_zenvabexotomat(string sql)
        {
            SqlConnection bgl = baglan_zenvabexotomat();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }

        public int cmd_soldatro(string sqlcumle)
        {
            SqlConnection baglanti = baglan_soldatro();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_soldatro(string sql)
        {
            SqlConnection bgl = baglan_soldatro();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }

        public int cmd_efe(string sqlcumle)
        {
            SqlConnection baglanti = baglan_efe();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_efe(string sql)
        {
            SqlConnection bgl = baglan_efe();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;
        }

        public DataTable GetDataTable_efe_(string sql)
        {
            SqlConnection bgl = baglan_efe_();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;
        }


        public DataTable GetDataTable_efe2(string sql)
        {
            SqlConnection bgl = baglan_efe();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            adtr.SelectCommand.CommandTimeout = 5;
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }

        public int cmd_calrirel(string sqlcumle)
        {
            SqlConnection baglanti = baglan_calrirel();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_calrirel(string sql)
        {
            SqlConnection bgl = baglan_calrirel();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;
        }

        public int cmd_jalviro(string sqlcumle)
        {
            SqlConnection baglanti = baglan_jalviro();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }
        public DataTable GetDataTable_jalviro(string sql)
        {
            SqlConnection bgl = baglan_jalviro();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;
        }

        public int cmd_norlano(string sqlcumle)
        {
            SqlConnection baglanti = baglan_norlano();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }
        public DataTable GetDataTable_norlano(string sql)
        {
            SqlConnection bgl = baglan_norlano();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;
        }

        public int cmd_elnonor(string sqlcumle)
        {
            SqlConnection baglanti = baglan_elnonor();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }
        public DataTable GetDataTable_elnonor(string sql)
        {
            SqlConnection bgl = baglan_elnonor();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;
        }

        public int cmd_ness(string sqlcumle)
        {
            SqlConnection baglanti = baglan_ness();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }
        public DataTable GetDataTable_ness(string sql)
        {
            SqlConnection bgl = baglan_ness();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;
        }

        public int cmd_kantin(string sqlcumle)
        {
            SqlConnection baglanti = baglan_kantin();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_kantin(string sql)
        {
            SqlConnection bgl = baglan_kantin();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }

        public int cmd_allatro(string sqlcumle)
        {
            SqlConnection baglanti = baglan_allatro();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_allatro(string sql)
        {
            SqlConnection bgl = baglan_allatro();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }

        public int cmd_galretor(string sqlcumle)
        {
            SqlConnection baglanti = baglan_galretor();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_galretor(string sql)
        {
            SqlConnection bgl = baglan_galretor();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }

        public int cmd_zalvera(string sqlcumle)
        {
            SqlConnection baglanti = baglan_zalvera();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_zalvera(string sql)
        {
            SqlConnection bgl = baglan_zalvera();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }


        public int cmd_projet(string sqlcumle)
        {
            SqlConnection baglanti = baglan_projet();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_projet(string sql)
        {
            SqlConnection bgl = baglan_projet();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }

        public int cmd_brarator(string sqlcumle)
        {
            SqlConnection baglanti = baglan_brarator();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_brarator(string sql)
        {
            SqlConnection bgl = baglan_brarator();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;
        }


        public int cmd_temassiz(string sqlcumle)
        {
            SqlConnection baglanti = baglan_temassiz();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_temassiz(string sql)
        {
            SqlConnection bgl = baglan_temassiz();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }


        public int cmd_velvero(string sqlcumle)
        {
            SqlConnection baglanti = baglan_velvero();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_velvero(string sql)
        {
            SqlConnection bgl = baglan_velvero();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }
        public int cmd_zalnemex(string sqlcumle)
        {
            SqlConnection baglanti = baglan_zalnemex();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_zalnemex(string sql)
        {
            SqlConnection bgl = baglan_zalnemex();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }

        public int cmd_testdb(string sqlcumle)
        {
            SqlConnection baglanti = baglan_testdb();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_testdb(string sql)
        {
            SqlConnection bgl = baglan_testdb();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }



        public int cmd(string sqlcumle)
        {
            SqlConnection baglanti = baglan();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }
        public DataTable GetDataTable(string sql)
        {
            SqlConnection bgl = baglan();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }


        public int cmd_demo(string sqlcumle)
        {
            SqlConnection baglanti = baglan_demo();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_demo(string sql)
        {
            SqlConnection bgl = baglan_demo();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;
        }

        public int cmd_mola(String sqlcumle)
        {
            SqlConnection baglanti = baglan_mola();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_mola(string sql)
        {
            SqlConnection bgl = baglan_mola();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;

        }

        public int cmd_esc(string sqlcumle)
        {
            SqlConnection baglanti = baglan_esc();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_esc(string sql)
        {
            SqlConnection bgl = baglan_esc();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;
        }

        public int cmd_bk(string sqlcumle)
        {
            SqlConnection baglanti = baglan_bk();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_bk(string sql)
        {
            SqlConnection bgl = baglan_bk();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;
        }


        public int cmd_arti(string sqlcumle)
        {
            SqlConnection baglanti = baglan_arti();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_arti(string sql)
        {
            SqlConnection bgl = baglan_arti();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;
        }

        public int cmd_arti_eski(string sqlcumle)
        {
            SqlConnection baglanti = baglan_arti_eski();
            SqlCommand veri_komut = new SqlCommand(sqlcumle, baglanti);
            int etkilenenkayitsayisi = 0;
            try
            {
                etkilenenkayitsayisi = veri_komut.ExecuteNonQuery();
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sqlcumle + ")"));
            }
            finally
            {
                veri_komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }
            return etkilenenkayitsayisi;
        }

        public DataTable GetDataTable_arti_eski(string sql)
        {
            SqlConnection bgl = baglan_arti_eski();
            SqlDataAdapter adtr = new SqlDataAdapter(sql, bgl);
            DataTable dt = new DataTable();
            try
            {
                adtr.Fill(dt);
            }
            catch (SqlException hata)
            {
                throw (new Exception(hata.Message + " (" + sql + ")"));
            }
            finally
            {
                adtr.Dispose();
                bgl.Close();
                bgl.Dispose();
            }
            return dt;
        }

        // the Android app's statement runs only for a known phone and the active app version: the statement goes inside EXEC with its quotes doubled, so no part of it runs outside the check
        public static string telefon_kontrollu(string dogrulama, string vsk, string sorgu)
        {
            return "IF EXISTS(SELECT 1 FROM telefonlar,android_aktif_versiyon WHERE ph_bilgi='" + (dogrulama ?? "").Replace("'", "''") + "' and android_aktif_versiyon.versiyon_kodu='" + (vsk ?? "").Replace("'", "''") + "')\r\nEXEC(N'" + sorgu.Replace("'", "''") + "')";
        }

        // a machine's sales payload: rows of numbers, /ust-quoted texts and {c1}price{c2}; any other text is refused before it reaches the VALUES clause
        public static string satis_verisi(string veri)
        {
            string[] parca = veri.Split(new[] { "/ust" }, StringSplitOptions.None);
            for (int i = 0; i < parca.Length; i++)
            {
                if (!System.Text.RegularExpressions.Regex.IsMatch(i % 2 == 0 ? parca[i].Replace("{c1}", "").Replace("{c2}", "") : parca[i], i % 2 == 0 ? @"^(?![\s\S]*--)[0-9\s.,()+-]*$" : "^[^'{}]*$"))
                    throw new FormatException();
            }
            if (parca.Length % 2 == 0)
                throw new FormatException();
            return veri;
        }
    }
}
