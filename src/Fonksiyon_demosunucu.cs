using System;
using System.Data;
using System.Data.SqlClient;

namespace ws_otomat_uygulama
{
    public class Fonksiyon_demosunucu
    {
        public Fonksiyon_demosunucu()
        {

        }
        public SqlConnection baglan()
        {
            SqlConnection baglanti = new SqlConnection
            ("Server=203.0.113.10;Database=dbmacgalotomat;User Id=sa;Password=YOUR_DB_PASSWORD;");
            baglanti.Open();
            return baglanti;
        }

        public int cmd(string sqlcumle)
        {
            SqlConnection baglanti = baglan();

            SqlCommand komut =
            new SqlCommand(sqlcumle, baglanti);

            int dondur = 0;
            try
            {
                dondur = komut.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new Exception(ex.Message + " (" + sqlcumle + ")");
            }
            komut.Dispose();
            baglanti.Close();
            baglanti.Dispose();

            return dondur;
        }

        public DataTable GetDataTable(string sql)
        {
            SqlConnection baglanti = baglan();

            SqlDataAdapter da = new SqlDataAdapter(sql, baglanti);

            DataTable dt = new DataTable();

            try
            {
                da.Fill(dt);
            }
            catch (SqlException ex)
            {
                throw new Exception(ex.Message + " (" + sql + ")");
            }
            da.Dispose();

            baglanti.Close();
            baglanti.Dispose();

            return dt;
        }
    }
}
