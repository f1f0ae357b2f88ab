/*
 * Supplies an iframe page with its Source and SessionId; the init-response property is private, so
 * callers can set only those two.
 */
namespace BelsaDex.Advam
{
    public class AdvamIFramePageViewModel
    {
        private AdvamWebBankSessionInitResponse AdvamWebBankSessionInitResponse { get; set;}

        public string Source {get;set;}
        public string SessionId { get; set; }  
    }
}
