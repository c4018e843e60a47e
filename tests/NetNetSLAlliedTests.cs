/*
 * Drives NetNetSLAllied.aspx on the running site through Site and checks the redirect it answers
 * for each menu: the status, the target path and the query parameters. Each Site keeps its own
 * cookies, and so its own ASP.NET session, which decides whether two Keys must match. Payment
 * targets are decrypted with the Web.config key, the live-support tests steer ChatStatus.txt, and
 * the error tests read only newly appended log text.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Xunit;

namespace NetNetSL.Tests
{
    public class NetNetSLAlliedTests
    {
        [Fact]
        public void SignOnKeysOneUserInOneSession()
        {
            Site oSite = new Site();
            // Key is the uppercase hex of a SHA-256 hash over the user, group, index and session
            // ID, which gives 64 characters.
            string sKey = oSite.Redirected("MenuId=231&" + Site.Login, "Key");

            Assert.Matches("^[0-9A-F]{64}$", sKey);
            Assert.Equal(sKey, oSite.Redirected("MenuId=9&" + Site.Login, "Key"));
            // Only the user id changes, so the hash input and the Key differ.
            Assert.NotEqual(sKey, oSite.Redirected("MenuId=9&" + Site.Login.Replace("USR1", "USR2"), "Key"));
            // A new Site starts with empty cookies, so the site sees a new session ID.
            Assert.NotEqual(sKey, new Site().Redirected("MenuId=231&" + Site.Login, "Key"));
        }

        /// <summary>
        /// sStart and sEnd bracket the part that varies, such as the per-session Key, so only fixed
        /// text is compared.
        /// </summary>
        [Theory]
        [InlineData("MenuId=241", "/BackOfficeforNetNet.aspx?UserID=USR1&UserCode=DLR1&GroupId=G01&Product=NN&Key=", "&OCTokenID=TKN1&DealerCode=DLR1&GroupCode=GRP1&ManagerId=M1&MenuId=241&Link=2&FromSL=1")]
        [InlineData("MenuId=242", "/NetNetAllied.aspx?UserID=USR1&", "&ManagerId=M1&MenuId=5&SubMenuId=MenuUC1_DivLvl2_38&FromSL=1")]
        [InlineData("MenuId=243", "/NetNetAllied.aspx?UserID=USR1&", "&ManagerId=M1&MenuId=5&SubMenuId=MenuUC1_DivLvl2_115&FromSL=1")]
        [InlineData("MenuId=294", "/NetNetAllied.aspx?UserID=USR1&", "&ManagerId=M1&MenuId=5&SubMenuId=MenuUC1_DivLvl2_539&FromSL=1")]
        [InlineData("MenuId=13", "/Reports/HoldingPortfolio.aspx?UserID=USR1&GroupId=G01&Product=NN&FromSL=1", "")]
        [InlineData("MenuId=12", "/HeckylNews.aspx?MenuId=561&FromSL=1", "")]
        [InlineData("MenuId=1014", "/PaymentGateway/SendData.aspx?UserID=USR1&", "&ManagerId=M1&FromSL=1&MenuId=1014")]
        [InlineData("MenuId=9", "/DPGateway/DPHoldingView.aspx?UserID=USR1&", "&GroupCode=GRP1&ManagerId=M1")]
        [InlineData("MenuId=802", "/MF/MFDiet.aspx?UserID=USR1&", "&ManagerId=M1&FromSL=1")]
        [InlineData("MenuId=801", "/IPO/IPODiet.aspx?UserID=USR1&", "&ManagerId=M1&FromSL=1")]
        [InlineData("MenuId=230", "/eHastakshar.aspx?UserID=USR1&UserCode=DLR1&GroupId=G01&Product=NN&OCTokenID=TKN1&DealerCode=DLR1&GroupCode=GRP1&ManagerId=M1&FromSL=1", "")]
        [InlineData("MenuId=5555&params=P1&ContractCode=C1", "/Chart/HTMLChart.aspx?UserID=USR1&", "&GroupCode=GRP1&params=P1&ContractCode=C1&FromSL=1")]
        [InlineData("MenuId=2001&MktSeg=1&Tkn=22&AssTkn=0&SCRIP=ABC&1=X&7=Y&ISIN=IN01", "/Trading/NewsFeeder.aspx?UserID=USR1&UserCode=DLR1&GroupId=G01&Product=NetNet&Key=", "&MenuId=2001&FromSL=1&MktSeg=1&Tkn=22&AssTkn=0&SCRIP=ABC&1=X&7=Y&ISIN=IN01")]
        public void MenuRedirectsToItsPage(string sMenu, string sStart, string sEnd)
        {
            (HttpStatusCode nStatus, string sLocation) = new Site().Get(sMenu + "&" + Site.Login);

            // Found is status 302, and the Location is site-relative.
            Assert.Equal(HttpStatusCode.Found, nStatus);
            Assert.StartsWith(sStart, sLocation);
            Assert.EndsWith(sEnd, sLocation);
        }

        [Fact]
        public void BackOfficeLinkFollowsTheMenu()
        {
            Site oSite = new Site();
            Assert.Equal("1", oSite.Redirected("MenuId=231&" + Site.Login, "Link"));
            Assert.Equal("3", oSite.Redirected("MenuId=262&" + Site.Login, "Link"));
            for (int nMenuId = 270; nMenuId <= 285; nMenuId++)
            {
                // Menus 270 to 285 give a Link equal to the menu minus 266, so 270 gives 4 and 285
                // gives 19.
                Assert.Equal((nMenuId - 266).ToString(), oSite.Redirected("MenuId=" + nMenuId + "&" + Site.Login, "Link"));
            }
        }

        [Fact]
        public void EncodedUserIdGivesThePlainUserKey()
        {
            Site oSite = new Site();
            // With EncryptLogic=5 each character is raised by one, so TRQ0 decodes to USR1.
            string sKey = oSite.Redirected("MenuId=231&EncryptLogic=5&" + Site.Login.Replace("USR1", "TRQ0"), "Key");

            // Both requests share one session, so the decoded login gives the plain login's Key.
            Assert.Equal(oSite.Redirected("MenuId=231&" + Site.Login, "Key"), sKey);
        }

        [Theory]
        [InlineData("MappedBankId=techview&SelectedBank=B7&ProductId=M", "/PaymentGateway/SendDataTechProcess.aspx?", "BankId=B7&UserID=USR1&Product=NN&GroupId=G01&Key=*&ManagerId=M1&NavigatefromSendData=Y&Periodicity=M")]
        [InlineData("MappedBankId=HDFCS2S&BankID=HDFC&Amount=10", "/PaymentGateway/ProcessSendData.aspx?", "BankID=HDFC&AgencyID=&ProductId=&ProductName=&Amount=10&BankGroupId=&InterfaceType=S2S&UserID=USR1&UserGroupID=G01&TranId=1&Product=NN&ManagerId=M1&BankAcctNo=&BlockThirdParty=&BankBrokerCode=&S2SAccNoCustid=&MappedBankId=HDFCS2S")]
        [InlineData("MappedBankId=NB-ICICI&BankID=ICICI&IsHold=True", "/PaymentGateway/ProcessSendData.aspx?", "*&InterfaceType=EPI&*&TranId=0&*&MappedBankId=ICICI&HoldRelease=HOLD")]
        [InlineData("MappedBankId=PNB&BankID=PNBHOLD&IsRelease=True", "/PaymentGateway/ProcessSendData.aspx?", "*&MappedBankId=PNB&PNBHoldRelease=RELEASE&HoldRelease=RELEASE")]
        [InlineData("MappedBankId=ING&BankID=INGHOLD&IsHold=True&ExpiryDate=0127&BankName=ING", "/PaymentGateway/ProcessSendData.aspx?", "*&MappedBankId=ING&INGHoldRelease=HOLD&ExpiryDate=0127&BankName=ING")]
        [InlineData("MappedBankId=CBI&BankID=CBIHOLD&IsHold=True", "/PaymentGateway/ProcessSendData.aspx?", "*&MappedBankId=CBI&HoldRelease=HOLD")]
        [InlineData("MappedBankId=IB&BankID=INDIAN&IsHold=True", "/PaymentGateway/ProcessSendData.aspx?", "*&MappedBankId=IB")]
        public void PendingPaymentHandsOnTheEncryptedBankQuery(string sBank, string sStart, string sPattern)
        {
            string sLocation = new Site().Get("MenuId=14&" + sBank + "&" + Site.Login).Item2;

            Assert.StartsWith(sStart + "request=", sLocation);
            // Substring leaves request=..., which ParseQueryString URL-decodes back to base64.
            // Decrypt then takes the first 16 bytes as the IV and decrypts the rest with the
            // SHA-256 of the key setting.
            string sPlain = Site.Decrypt(HttpUtility.ParseQueryString(sLocation.Substring(sStart.Length))["request"]);
            // Each * widens to .*, and the anchors make the whole decrypted text match in order.
            Assert.Matches("^" + sPattern.Replace("*", ".*") + "$", sPlain);
        }

        [Fact]
        public void LiveSupportHandsTheUserToTheChatWhenAnOperatorIsOnline()
        {
            string sChatUrl = Site.Setting("LIVEZILLA_SUPPORT_URL") + "/chat.php";
            // Each of the three requests runs on a fresh session.
            for (int nRequest = 0; nRequest < 3; nRequest++)
            {
                string sLocation = new Site().Get("MenuId=2000&" + Site.Login).Item2;

                Assert.StartsWith(sChatUrl + "?", sLocation);
                var oQuery = HttpUtility.ParseQueryString(new Uri(sLocation).Query);
                // en and ee are base64 of UTF-8 text: the login's user code and the e-mail kept
                // for USR1, both expected in plain form.
                Assert.Equal("DLR1", Encoding.UTF8.GetString(Convert.FromBase64String(oQuery["en"])));
                Assert.Equal("usr1@example.com", Encoding.UTF8.GetString(Convert.FromBase64String(oQuery["ee"])));
            }
        }

        [Fact]
        public void LiveSupportOpensTheBareChatWhenNoOperatorIsOnline()
        {
            string sStatusPath = Path.Combine(Site.Root, "stubs", "ChatStatus.txt");
            // The chat server reads this file on each request and treats 0 as an operator online;
            // this test expects 2 to mean that no operator is online.
            File.WriteAllText(sStatusPath, "2");
            try
            {
                // With no operator online, the target is the bare chat page without a query.
                Assert.Equal(Site.Setting("LIVEZILLA_SUPPORT_URL") + "/chat.php", new Site().Get("MenuId=2000&" + Site.Login).Item2);
            }
            finally
            {
                // Restores the online status for the other test; the newline does no harm because
                // the server trims the file.
                File.WriteAllText(sStatusPath, "0\n");
            }
        }

        /// <summary>
        /// A non-numeric MenuId should log a FormatException, and a request without the login
        /// fields should log a NullReferenceException.
        /// </summary>
        [Theory]
        [InlineData("MenuId=abc&" + Site.Login, "System.FormatException")]
        [InlineData("MenuId=231", "System.NullReferenceException")]
        public void ErrorIsLoggedWithoutRedirect(string sQuery, string sException)
        {
            string sLogPath = Path.Combine(Site.Root, "src", "App_Data", "NetNetSL.log");
            // The log's size before the request, or 0 when there is no file, so that only newly
            // appended lines are searched.
            long nLength = File.Exists(sLogPath) ? new FileInfo(sLogPath).Length : 0;

            (HttpStatusCode nStatus, string sLocation) = new Site().Get(sQuery);

            // On error the page answers 200 with no Location header, which Get returns as null.
            Assert.Equal(HttpStatusCode.OK, nStatus);
            Assert.Null(sLocation);
            // Log lines are tab-separated date, category, page, method and message. The exception
            // type followed by a colon opens ex.ToString(), which ErrorLog writes only when
            // EXCEPTION_STACKTRACE_STATUS is ON.
            Assert.Contains("\tError\tNetNetSLAllied.aspx\tPage_Load\t" + sException + ":", File.ReadAllText(sLogPath).Substring((int)nLength));
        }
    }
}
