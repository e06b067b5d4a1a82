using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace ws_otomat_uygulama
{
    public class Fonksiyon_demosunucu
    {
        public Fonksiyon_demosunucu()
        {

        }
        /// <summary>
        /// Opens the connection from the "baglanti_demo" connection string and returns it already
        /// open; the caller must close and dispose it.
        /// </summary>
        public SqlConnection baglan()
        {
            SqlConnection baglanti = new SqlConnection
            (ConfigurationManager.ConnectionStrings["baglanti_demo"].ConnectionString);
            baglanti.Open();
            return baglanti;
        }

        /// <summary>
        /// Returns the row count from ExecuteNonQuery; the connection is closed and disposed
        /// whether or not the statement succeeds.
        /// </summary>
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
                // Only SqlException is rewrapped, with the failing SQL appended to the message;
                // other exceptions pass through unchanged.
                throw new Exception(ex.Message + " (" + sqlcumle + ")");
            }
            finally
            {
                komut.Dispose();
                baglanti.Close();
                baglanti.Dispose();
            }

            return dondur;
        }

        public DataTable GetDataTable(string sql)
        {
            SqlConnection baglanti = baglan();

            SqlDataAdapter da = new SqlDataAdapter(sql, baglanti);

            DataTable dt = new DataTable();

            try
            {
                // Fill leaves an already open connection open, so the finally block closes it.
                da.Fill(dt);
            }
            catch (SqlException ex)
            {
                throw new Exception(ex.Message + " (" + sql + ")");
            }
            finally
            {
                da.Dispose();

                baglanti.Close();
                baglanti.Dispose();
            }

            return dt;
        }
    }
}
