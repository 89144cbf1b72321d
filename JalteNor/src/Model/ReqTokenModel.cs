/*
 * Token exchange shapes: ReqToken wraps one ReqSignInfo made of a hardware key, certificate,
 * signed data and signature, and ResToken returns a token, expireTime and message. All of these
 * are strings, and signInfo starts null.
 */
namespace JalteNor.Model
{
    public class ReqToken
    {
        public ReqSignInfo signInfo { get; set; }
    }
    public class ReqSignInfo
    {
        public string hardwareKey { get; set; }
        public string cert { get; set; }
        public string signData { get; set; }
        public string sign { get; set; }
    }
    public class ResToken
    {
        public string token { get; set; }
        public string expireTime { get; set; }
        public string message { get; set; }
    }
}
