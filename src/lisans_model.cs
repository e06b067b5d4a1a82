using System.Web;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// Plain data holder with a single settable Ws_adi string.
    /// </summary>
    public class lisans_model
    {
        public string Ws_adi { get; set; }
    }
}
