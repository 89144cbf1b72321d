using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using GGZYCryptLib;
using GGZYServer;
using Xunit;

namespace JalteNor.Tests
{
    /// <summary>
    /// The local certificate service (stubs/JalteNorService) answering UC_Yjjc's request.
    /// </summary>
    public class ServiceTests
    {
        private static Dictionary<string, object> Get(int port, string query)
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                string res = client.DownloadString("http://127.0.0.1:" + port + "/ggzy?" + query);
                return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(res);
            }
        }

        [Fact]
        public void AnswersTheDiagnosisRequestThroughCryptApi()
        {
            HttpServer server = new HttpServer();
            // A JalteNorService.exe that MainForm.StartRun started may hold the port already; it
            // answers the same way.
            bool own = true;
            try
            {
                server.Start();
            }
            catch (Exception)
            {
                own = false;
            }
            try
            {
                // UC_Yjjc.TestDriver's request: part is Base64 of {"method":"SOF_GetVersion"}
                var ok = Get(server.PORT, "sn=WHG78J1FWN6PMNXE&total=1&sort=0&part=eyJtZXRob2QiOiJTT0ZfR2V0VmVyc2lvbiJ9");
                Assert.Equal(0, ok["ErrorCode"]);
                Assert.Equal(new CryptApi().GGZY_GetVersion(), ok["Result"]);

                string unknown = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"method\":\"SOF_NoSuchMethod\"}"));
                Assert.NotEqual(0, Get(server.PORT, "sn=1&total=1&sort=0&part=" + unknown)["ErrorCode"]);
            }
            finally
            {
                if (own)
                {
                    server.Stop();
                }
            }
        }
    }
}
