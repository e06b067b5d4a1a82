/*
 * Exposes one SOAP operation through ASP.NET's ASMX hosting, returning a constant greeting.
 */
using System.Web;
using System.Web.Services;

namespace ws_otomat_uygulama
{
    /// <summary>
    /// WebService1 için özet açıklama
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class WebService1 : System.Web.Services.WebService
    {

        /// <summary>
        /// Only attributed methods become callable operations; removing this hides HelloWorld from
        /// clients.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }
    }
}
