/*
 * Carries the reply to a session start: response code and text, the session ID in plain and
 * encoded forms, the web bank session, iframe and link URLs, and a local-run flag.
 */
namespace BelsaDex.Advam
{
    public class AdvamWebBankSessionInitResponse : ModelBase
    {
        public string ResponseCode { get; set; }
        public string ResponseText { get; set; }    
        public string SessionId { get; set; }
        public string WebBankSession { get; set; }
        public string EncodedSessionID { get; set; }
        public string RowIFrameUrlWithEncodedSessionID { get; set; }
        public string ADVAMLink { get; set; }
        public bool IsRunningLocal { get; set; } 
    }
}
