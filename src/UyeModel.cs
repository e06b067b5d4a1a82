using System.Web;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// Summary description for uyemodel
    /// </summary>
    public class UyeModel
    {
        /// <summary>
        /// GetUyeler fills this from the adi column.
        /// </summary>
        public string AdiSoyadi { get; set; }
        /// <summary>
        /// GetUyeler fills this from the soyadi column.
        /// </summary>
        public string Eposta { get; set; }

    }
}
