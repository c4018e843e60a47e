/*
 * Reads a user's identity and a numeric MenuId from the incoming query string, stores a User
 * object in session under "NetNetUser", and redirects the browser to the page that MenuId selects,
 * with a query string rebuilt for that page. Page_Load does the reading, session setup and
 * routing. GetBackOfficeLink turns a report MenuId into the Link number that the back-office page
 * receives. For one payment menu, GetBankPageQueryString gathers the bank parameters and passes
 * them to GetEncryptedPGQueryString, whose encrypted result becomes the whole query string. Most
 * cases read nnUser, so the session user must be created before the switch runs.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net;
using System.IO;
using System.Text;
using System.Collections.Specialized;
using System.Web.SessionState;
using System.Security.Cryptography;
using FT.TradingBL;
using FT.GenericBL;
using FT.iNetNet;
namespace NetNetSL.Web
{
    /// <summary>
    /// Page that only routes requests; it renders nothing of its own, and IRequiresSessionState
    /// gives it session access so the User can be stored before redirecting.
    /// </summary>
    public class NetNetSLAllied : FT.BasePageUI, IRequiresSessionState
    {
        /// <summary>
        /// Everything runs inside one try, so a bad MenuId, a missing user or any failed call is
        /// logged by the outer catch, and the request then ends without a redirect.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // MenuId stays 0 when the parameter is absent, and 0 matches no case in the switch
                // below.
                int MenuId = 0;
                string sUserId = string.Empty;
                string sGroupId = string.Empty;
                string OCToken = string.Empty;
                string sManagerId = string.Empty;
                string sUserCode = string.Empty;
                string sGroupCode = string.Empty;
                string sProduct = string.Empty;
                string sSessionParams = string.Empty;
                string sContractCode = string.Empty;
                // Assigned only inside the block that requires all five identity parameters;
                // otherwise it stays null.
                User nnUser = null;

                if (Request.QueryString != null)
                {
                    if (Request.QueryString["MenuId"] != null)
                    {
                        // A MenuId that is not an integer makes Convert.ToInt32 throw a
                        // FormatException, which goes straight to the outer catch, so no session
                        // user is stored and no redirect is made.
                        MenuId = Convert.ToInt32(Request.QueryString["MenuId"].ToString());
                    }
                    if (Request.QueryString["UserID"] != null)
                    {
                        sUserId = Request.QueryString["UserID"].ToString();
                    }
                    if (Request.QueryString["GroupId"] != null)
                    {
                        // GroupId is trimmed once here, so every later use of sGroupId, including
                        // the User constructor, sees the trimmed value.
                        sGroupId = Request.QueryString["GroupId"].ToString().Trim();
                    }
                    if (Request.QueryString["OCToken"] != null)
                    {
                        OCToken = Request.QueryString["OCToken"].ToString();
                    }
                    if (Request.QueryString["ManagerId"] != null)
                    {
                        sManagerId = Request.QueryString["ManagerId"].ToString();
                    }
                    if (Request.QueryString["UserCode"] != null)
                    {
                        sUserCode = Request.QueryString["UserCode"].ToString();
                    }
                    if (Request.QueryString["GroupCode"] != null)
                    {
                        sGroupCode = Request.QueryString["GroupCode"].ToString();
                    }
                    if (Request.QueryString["Product"] != null)
                    {
                        sProduct = Request.QueryString["Product"].ToString();
                    }
                    if (Request.QueryString["params"] != null)
                    {
                        sSessionParams = Request.QueryString["params"].ToString();
                    }
                    if (Request.QueryString["ContractCode"] != null)
                    {
                        sContractCode = Request.QueryString["ContractCode"].ToString();
                    }
                    // The session user is created only when UserID, GroupId, UserCode, GroupCode
                    // and OCToken are all present. If any is missing, nnUser stays null, and a
                    // case below that reads nnUser.UserId throws; the outer catch logs this and no
                    // redirect happens.
                    if (Request.QueryString["UserID"] != null && Request.QueryString["GroupId"] != null && Request.QueryString["UserCode"] != null && Request.QueryString["GroupCode"] != null && Request.QueryString["OCToken"] != null)
                    {
                        // This set of MenuIds is the same set the Reports case handles (231, 241,
                        // 262 and 270 to 285). Only these menus honour the EncryptLogic parameter
                        // when deciding which user id to store.
                        if (MenuId == 231 || MenuId == 241 || MenuId == 262 || (MenuId >= 270 && MenuId <= 285))
                        {

                            string strEncryptLogic = "";
                            string strDecryptedUserId = "";

                            if (Request.QueryString["EncryptLogic"] != null)
                            {
                                strEncryptLogic = Request.QueryString["EncryptLogic"].ToString();
                            }

                            // Only the exact string "5" selects the decoding path. With any other
                            // value, or with no EncryptLogic, the raw UserID is stored unchanged.
                            if (strEncryptLogic == "5")
                            {
                                strDecryptedUserId = GenericMethods.DecodeToNextChar(Request.QueryString["UserID"].ToString());
                            }
                            else
                                strDecryptedUserId = sUserId;

                            // The decoded id goes only into the session User. The redirect query
                            // string further down still carries the raw sUserId.
                            nnUser = new User(strDecryptedUserId, sGroupId, sUserCode, sGroupCode, OCToken, "Net.Net+", false);
                            FT.SessionManager.AddSession("NetNetUser", nnUser);
                        }

                        else
                        {
                            // Same constructor call as the report branch, but it always uses the
                            // raw UserID.
                            nnUser = new User(sUserId, sGroupId, sUserCode, sGroupCode, OCToken, "Net.Net+", false);
                            FT.SessionManager.AddSession("NetNetUser", nnUser);
                        }
                        // When second-level authentication is configured "ON", the status is reset
                        // to false each time a user is stored, so the target page sees a session
                        // that has not yet passed that second step.
                        if (ConfigManager.CONST_SECONDLEVEL_AUTH_STATUS == "ON")
                        {
                            FT.Utility.SetAuthenticationStatus(false);
                        }
                    }

                    string sPageLink = string.Empty;
                    string sQueryString = string.Empty;

                    // Every case sets sPageLink, which ends in "?" or already holds a query, and
                    // appends to sQueryString. The two are joined after the switch. A MenuId that
                    // matches no case leaves both empty.
                    switch (MenuId)
                    {
                        case 231:
                        case 241:
                        case 262:
                        case 270:
                        case 271:
                        case 272:
                        case 273:
                        case 274:
                        case 275:
                        case 276:
                        case 277:
                        case 278:
                        case 279:
                        case 280:
                        case 281:
                        case 282:
                        case 283:
                        case 284:
                        case 285:
                            #region Reports

                            // For example, MenuId 275 gives Link=9, and 231 falls to the default
                            // and gives 1. See GetBackOfficeLink.
                            int nBackOfficeLink = GetBackOfficeLink(MenuId);
                            sPageLink = "~/BackOfficeforNetNet.aspx?";
                            sQueryString += ("UserID=" + sUserId);
                            sQueryString += ("&UserCode=" + sUserCode);
                            sQueryString += ("&GroupId=" + sGroupId.Trim());
                            sQueryString += ("&Product=" + sProduct);
                            // The Key is built from the session User's UserId and GroupId, not
                            // from the raw query values. This is one of the places that needs
                            // nnUser to be non-null.
                            sQueryString += ("&Key=" + CommonMethods.GetSessionId(nnUser.UserId, nnUser.GroupId, 0));
                            sQueryString += ("&OCTokenID=" + OCToken);
                            sQueryString += ("&DealerCode=" + sUserCode);
                            sQueryString += ("&GroupCode=" + sGroupCode);
                            sQueryString += ("&ManagerId=" + sManagerId);
                            sQueryString += ("&MenuId=" + MenuId);
                            sQueryString += ("&Link=" + nBackOfficeLink);
                            sQueryString += ("&FromSL=1");
                            break;

                        #endregion Reports

                        #region Trading

                        case 242:
                            sPageLink = "~/NetNetAllied.aspx?";
                            sQueryString += ("UserID=" + sUserId);
                            sQueryString += ("&UserCode=" + sUserCode);
                            sQueryString += ("&GroupId=" + sGroupId.Trim());
                            sQueryString += ("&Product=" + sProduct);
                            sQueryString += ("&Key=" + CommonMethods.GetSessionId(nnUser.UserId, nnUser.GroupId, 0));
                            sQueryString += ("&OCTokenID=" + OCToken);
                            sQueryString += ("&DealerCode=" + sUserCode);
                            sQueryString += ("&GroupCode=" + sGroupCode);
                            sQueryString += ("&ManagerId=" + sManagerId);
                            // These trading entries all send MenuId=5 to the same page and differ
                            // only in the fixed SubMenuId that follows, no matter which incoming
                            // MenuId chose them.
                            sQueryString += "&MenuId=5";
                            sQueryString += "&SubMenuId=MenuUC1_DivLvl2_38";
                            sQueryString += "&FromSL=1";
                            break;

                        case 243:
                            sPageLink = "~/NetNetAllied.aspx?";
                            sQueryString += ("UserID=" + sUserId);
                            sQueryString += ("&UserCode=" + sUserCode);
                            sQueryString += ("&GroupId=" + sGroupId.Trim());
                            sQueryString += ("&Product=" + sProduct);
                            sQueryString += ("&Key=" + CommonMethods.GetSessionId(nnUser.UserId, nnUser.GroupId, 0));
                            sQueryString += ("&OCTokenID=" + OCToken);
                            sQueryString += ("&DealerCode=" + sUserCode);
                            sQueryString += ("&GroupCode=" + sGroupCode);
                            sQueryString += ("&ManagerId=" + sManagerId);
                            sQueryString += "&MenuId=5";
                            sQueryString += "&SubMenuId=MenuUC1_DivLvl2_115";
                            sQueryString += "&FromSL=1";

                            break;

                        case 294:
                            sPageLink = "~/NetNetAllied.aspx?";
                            sQueryString += ("UserID=" + sUserId);
                            sQueryString += ("&UserCode=" + sUserCode);
                            sQueryString += ("&GroupId=" + sGroupId.Trim());
                            sQueryString += ("&Product=" + sProduct);
                            sQueryString += ("&Key=" + CommonMethods.GetSessionId(nnUser.UserId, nnUser.GroupId, 0));
                            sQueryString += ("&OCTokenID=" + OCToken);
                            sQueryString += ("&DealerCode=" + sUserCode);
                            sQueryString += ("&GroupCode=" + sGroupCode);
                            sQueryString += ("&ManagerId=" + sManagerId);
                            sQueryString += "&MenuId=5";
                            sQueryString += "&SubMenuId=MenuUC1_DivLvl2_539";
                            sQueryString += "&FromSL=1";

                            break;

                        #endregion Trading

                        #region Diet

                        // This target gets only user, group and product. No Key, token or user
                        // code is sent, so this case does not touch nnUser and works even when no
                        // session user was created.
                        case 13: //Holding Portfolio
                            sPageLink = "~/Reports/HoldingPortfolio.aspx?";
                            sQueryString += ("UserID=" + sUserId);
                            sQueryString += ("&GroupId=" + sGroupId.Trim());
                            sQueryString += ("&Product=" + sProduct);
                            sQueryString += "&FromSL=1";
                            break;

                        case 12:
                            // The link already carries its own "?MenuId=...", so the appended text
                            // starts with "&". The result is
                            // "~/HeckylNews.aspx?MenuId=561&FromSL=1". This case does not read
                            // nnUser.
                            sPageLink = "~/HeckylNews.aspx?MenuId=561";
                            sQueryString += "&FromSL=1";
                            break;

                        #endregion Diet

                        case 4:
                        case 1013:
                        case 1014:
                        case 1015:
                            #region Payment Gateway

                            // Menus 4, 1013, 1014 and 1015 share this target. The incoming MenuId
                            // is passed on so the target can tell them apart.
                            sPageLink = "~/PaymentGateway/SendData.aspx?";
                            sQueryString += ("UserID=" + sUserId);
                            sQueryString += ("&UserCode=" + sUserCode);
                            sQueryString += ("&GroupId=" + sGroupId.Trim());
                            sQueryString += ("&Product=" + sProduct);
                            sQueryString += ("&Key=" + CommonMethods.GetSessionId(nnUser.UserId, nnUser.GroupId, 0));
                            sQueryString += ("&OCTokenID=" + OCToken);
                            sQueryString += ("&DealerCode=" + sUserCode);
                            sQueryString += ("&GroupCode=" + sGroupCode);
                            sQueryString += ("&ManagerId=" + sManagerId);
                            sQueryString += ("&FromSL=1");
                            sQueryString += ("&MenuId=" + MenuId);
                            break;

                        #endregion Payment Gateway

                        case 14:
                            #region PG Pending

                            string sMappedBankId = string.Empty;
                            if (Request.QueryString["MappedBankId"] != null)
                            {
                                sMappedBankId = Request.QueryString["MappedBankId"].ToString();
                            }
                            // The comparison is case-insensitive, so "techview" and "TechView"
                            // both pick the first page. An absent MappedBankId stays empty and
                            // picks the second page.
                            if (sMappedBankId.ToUpper().Equals("TECHVIEW"))
                            {
                                sPageLink = "~/PaymentGateway/SendDataTechProcess.aspx?";
                            }
                            else
                            {
                                sPageLink = "~/PaymentGateway/ProcessSendData.aspx?";
                            }
                            // This replaces sQueryString instead of adding to it. The result is
                            // the encrypted string from GetEncryptedPGQueryString, which is empty
                            // if the encryption step threw. This path reads no nnUser fields
                            // directly.
                            sQueryString = GetBankPageQueryString(sUserId, sGroupId, sManagerId, Request.QueryString);

                            #endregion PG Pending

                            break;
                        case 9: // Dp View

                            #region DP Gateway

                            // This target gets the identity fields and Key but, unlike its
                            // neighbours, no FromSL flag.
                            sPageLink = "~/DPGateway/DPHoldingView.aspx?";
                            sQueryString += ("UserID=" + sUserId);
                            sQueryString += ("&UserCode=" + sUserCode);
                            sQueryString += ("&GroupId=" + sGroupId.Trim());
                            sQueryString += ("&Product=" + sProduct);
                            sQueryString += ("&Key=" + CommonMethods.GetSessionId(nnUser.UserId, nnUser.GroupId, 0));
                            sQueryString += ("&OCTokenID=" + OCToken);
                            sQueryString += ("&DealerCode=" + sUserCode);
                            sQueryString += ("&GroupCode=" + sGroupCode);
                            sQueryString += ("&ManagerId=" + sManagerId);
                            break;

                        #endregion DP Gateway

                        case 6:
                        case 802:// MF Gateway

                            #region MF Gateway

                            sPageLink = "~/MF/MFDiet.aspx?";
                            sQueryString += ("UserID=" + sUserId);
                            sQueryString += ("&UserCode=" + sUserCode);
                            sQueryString += ("&GroupId=" + sGroupId.Trim());
                            sQueryString += ("&Product=" + sProduct);
                            sQueryString += ("&Key=" + CommonMethods.GetSessionId(nnUser.UserId, nnUser.GroupId, 0));
                            sQueryString += ("&OCTokenID=" + OCToken);
                            sQueryString += ("&DealerCode=" + sUserCode);
                            sQueryString += ("&GroupCode=" + sGroupCode);
                            sQueryString += ("&ManagerId=" + sManagerId);
                            sQueryString += ("&FromSL=1");
                            break;

                        #endregion MF Gateway

                        case 7:
                        case 801:

                            #region IPO Gateway

                            sPageLink = "~/IPO/IPODiet.aspx?";
                            sQueryString += ("UserID=" + sUserId);
                            sQueryString += ("&UserCode=" + sUserCode);
                            sQueryString += ("&GroupId=" + sGroupId.Trim());
                            sQueryString += ("&Product=" + sProduct);
                            sQueryString += ("&Key=" + CommonMethods.GetSessionId(nnUser.UserId, nnUser.GroupId, 0));
                            sQueryString += ("&OCTokenID=" + OCToken);
                            sQueryString += ("&DealerCode=" + sUserCode);
                            sQueryString += ("&GroupCode=" + sGroupCode);
                            sQueryString += ("&ManagerId=" + sManagerId);
                            sQueryString += ("&FromSL=1");
                            break;

                        #endregion IPO Gateway

                        case 230:
                            #region eHastakshar
                            // This is the only identity-carrying case with no Key, so it does not
                            // read nnUser.
                            sPageLink = "~/eHastakshar.aspx?";
                            sQueryString += ("UserID=" + sUserId);
                            sQueryString += ("&UserCode=" + sUserCode);
                            sQueryString += ("&GroupId=" + sGroupId.Trim());
                            sQueryString += ("&Product=" + sProduct);
                            sQueryString += ("&OCTokenID=" + OCToken);
                            sQueryString += ("&DealerCode=" + sUserCode);
                            sQueryString += ("&GroupCode=" + sGroupCode);
                            sQueryString += ("&ManagerId=" + sManagerId);
                            sQueryString += ("&FromSL=1");
                            break;
                        #endregion
                        case 5555:

                            #region Chart

                            sPageLink = "~/Chart/HTMLChart.aspx?";
                            sQueryString += ("UserID=" + sUserId);
                            sQueryString += ("&UserCode=" + sUserCode);
                            sQueryString += ("&GroupId=" + sGroupId.Trim());
                            sQueryString += ("&Product=" + sProduct);
                            sQueryString += ("&Key=" + CommonMethods.GetSessionId(nnUser.UserId, nnUser.GroupId, 0));
                            sQueryString += ("&OCTokenID=" + OCToken);
                            sQueryString += ("&DealerCode=" + sUserCode);
                            sQueryString += ("&GroupCode=" + sGroupCode);
                            // Chart requests also pass on the incoming params and ContractCode
                            // values, which are empty strings when they were not supplied.
                            sQueryString += ("&params=" + sSessionParams);
                            sQueryString += ("&ContractCode=" + sContractCode);
                            sQueryString += ("&FromSL=1");

                            break;

                        #endregion Chart

                        case 2000:
                            #region Live Support

                            // Each lookup in this case is wrapped in its own empty catch, so a
                            // failed user lookup or a failed HTTP call falls back to the defaults
                            // and still reaches the redirect.
                            string sEmailId = "";
                            try
                            {
                                FT.UserBL.User oUserDetails = new FT.UserBL.User(sUserId, sGroupId);
                                // The address is passed through GenericMethods.UnCompress only
                                // when it is non-null and non-empty. Otherwise sEmailId stays "".
                                if (oUserDetails != null && oUserDetails.EMailId != null && Convert.ToString(oUserDetails.EMailId) != "")
                                {
                                    sEmailId = GenericMethods.UnCompress(oUserDetails.EMailId);
                                }
                            }
                            catch (Exception)
                            {
                            }

                            // Defaults to "2" so that, if the status request fails, the check
                            // below does not add the user details.
                            string sChatStatus = "2";
                            try
                            {
                                // The whole response body is read as the status, so any extra
                                // whitespace or text in the reply makes it not equal "0".
                                WebRequest statusRequest = WebRequest.Create(ConfigManager.LIVEZILLA_SUPPORT_URL + "/docs/ChatStatus.php");
                                using (HttpWebResponse statusResponse = (HttpWebResponse)statusRequest.GetResponse())
                                {
                                    Stream responseStream = statusResponse.GetResponseStream();
                                    StreamReader responseReader = new StreamReader(responseStream);
                                    sChatStatus = responseReader.ReadToEnd();
                                    if (responseStream != null)
                                    {
                                        responseStream.Close();
                                    }
                                    if (responseReader != null)
                                    {
                                        responseReader.Close();
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }

                            // This case sets an absolute URL and leaves sQueryString empty, so the
                            // final join adds nothing.
                            sPageLink = ConfigManager.LIVEZILLA_SUPPORT_URL + "/chat.php";
                            // The user's name and email are added, Base64-encoded, only when the
                            // status call returned exactly "0". nnUser must be set for this
                            // branch.
                            if (sChatStatus == "0")
                            {
                                FT.Base64Encoder encoder = new FT.Base64Encoder();
                                sPageLink = sPageLink + "?en=" + encoder.GetEncodedString(nnUser.UserName) + "&ee=" + encoder.GetEncodedString(sEmailId) + "&mp=1";
                            }

                            try
                            {
                                // The response to this request is closed without being read. A new
                                // random number is appended to each call, so each request URL
                                // differs.
                                WebRequest trackRequest = WebRequest.Create(ConfigManager.LIVEZILLA_SUPPORT_URL + "/server.php?request=track&output=jcrpt&nse=\"" + new Random().Next());
                                trackRequest.GetResponse().Close();
                            }
                            catch (Exception)
                            {
                            }
                            break;

                        #endregion Live Support

                        case 2001:
                            #region News
                            sPageLink = "~/Trading/NewsFeeder.aspx?";
                            sQueryString += ("UserID=" + sUserId);
                            sQueryString += ("&UserCode=" + sUserCode);
                            sQueryString += ("&GroupId=" + sGroupId.Trim());
                            // Product is fixed here instead of taken from the request.
                            sQueryString += ("&Product=" + "NetNet");
                            sQueryString += ("&Key=" + CommonMethods.GetSessionId(nnUser.UserId, nnUser.GroupId, 0));
                            sQueryString += ("&OCTokenID=" + OCToken);
                            sQueryString += ("&DealerCode=" + sUserCode);
                            sQueryString += ("&GroupCode=" + sGroupCode);
                            sQueryString += ("&ManagerId=" + sManagerId);
                            sQueryString += ("&MenuId=" + MenuId);
                            sQueryString += "&FromSL=1";

                            // Convert.ToString on a missing key gives an empty string instead of
                            // null, so the four segment and token fields below are always
                            // appended, empty when they were not supplied.
                            string part1 = Convert.ToString(Request.QueryString["1"]), part7 = Convert.ToString(Request.QueryString["7"]), ISIN = Convert.ToString(Request.QueryString["ISIN"]), MktSeg = Convert.ToString(Request.QueryString["MktSeg"]), Tkn = Convert.ToString(Request.QueryString["Tkn"]), AssTkn = Convert.ToString(Request.QueryString["AssTkn"]), SCRIP = Convert.ToString(Request.QueryString["SCRIP"]);

                            sQueryString += "&MktSeg=" + MktSeg;
                            sQueryString += "&Tkn=" + Tkn;
                            sQueryString += "&AssTkn=" + AssTkn;
                            sQueryString += "&SCRIP=" + SCRIP;
                            

                            // The "1", "7" and ISIN values are forwarded only when parameter "1"
                            // is present. Parameter "7" and ISIN are not checked on their own.
                            if (Request.QueryString["1"] != null)
                            {
                                sQueryString += "&1=" + part1;
                                sQueryString += "&7=" + part7;
                                sQueryString += "&ISIN=" + ISIN;
                            }
                            break;
                            #endregion
                    }

                    // For example, case 9 gives
                    // "~/DPGateway/DPHoldingView.aspx?UserID=...&UserCode=...". The "?" comes from
                    // sPageLink and the first key carries no "&".
                    sPageLink = sPageLink + sQueryString;
                    // Passing false lets the rest of the page lifecycle run instead of ending the
                    // response with a thread abort, so this redirect does not itself raise an
                    // exception into the catch below.
                    Response.Redirect(sPageLink, false);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. The user gets no redirect and the page renders nothing
                // of its own.
                ErrorLog.WriteLog("NetNetSLAllied.aspx", "Page_Load", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
        }

        /// <summary>
        /// Builds the plain parameter list for a payment page and returns it encrypted. The layout
        /// depends on whether the original MappedBankId is a "TECHVIEW" value. BankID and AgencyID
        /// are read from the queryString argument and the rest from Request.QueryString; Page_Load
        /// passes that same collection in.
        /// </summary>
        private string GetBankPageQueryString(string sUserId, string sGroupId, string sManagerId, NameValueCollection queryString)
        {
            string sQueryString = string.Empty;
            string sBankId = string.Empty;
            string sAgencyId = string.Empty;
            string sProductId = string.Empty;
            string sProductName = string.Empty;
            string sAmount = string.Empty;
            string sBankGroupId = string.Empty;
            string sInterfaceType = string.Empty;
            string sBank = string.Empty;
            string sProduct = string.Empty;
            string sBankAcctNo = string.Empty;
            string sBlockThirdParty = string.Empty;
            string sBankBrokerCode = string.Empty;
            string sS2SAccNoCustid = string.Empty;
            string sMappedBankId = string.Empty;
            string sIsHold = string.Empty;
            string sIsRelease = string.Empty;
            string sHoldReleaseFlag = string.Empty;
            string sBankName = string.Empty;
            string sExpiryDate = string.Empty;
            string sSelectedBank = string.Empty;

            if (queryString["BankID"] != null)
            {
                sBankId = queryString["BankID"].ToString();
            }
            if (queryString["AgencyID"] != null)
            {
                sAgencyId = queryString["AgencyID"].ToString();
            }
            // Every field left absent stays an empty string, and it is still written below as
            // "Name=", so the key reaches the target with an empty value.
            if (Request.QueryString["ProductId"] != null)
            {
                sProductId = Request.QueryString["ProductId"].ToString();
            }
            if (Request.QueryString["ProductName"] != null)
            {
                sProductName = Request.QueryString["ProductName"].ToString();
            }
            if (Request.QueryString["Amount"] != null)
            {
                sAmount = Request.QueryString["Amount"].ToString();
            }
            if (Request.QueryString["BankGroupId"] != null)
            {
                sBankGroupId = Request.QueryString["BankGroupId"].ToString();
            }
            if (Request.QueryString["Product"] != null)
            {
                sProduct = Request.QueryString["Product"].ToString();
            }
            if (Request.QueryString["BankAcctNo"] != null)
            {
                sBankAcctNo = Request.QueryString["BankAcctNo"].ToString();
            }
            if (Request.QueryString["BlockThirdParty"] != null)
            {
                sBlockThirdParty = Request.QueryString["BlockThirdParty"].ToString();
            }
            if (Request.QueryString["BankBrokerCode"] != null)
            {
                sBankBrokerCode = Request.QueryString["BankBrokerCode"].ToString();
            }
            if (Request.QueryString["S2SAccNoCustid"] != null)
            {
                sS2SAccNoCustid = Request.QueryString["S2SAccNoCustid"].ToString();
            }
            if (Request.QueryString["MappedBankId"] != null)
            {
                sMappedBankId = Request.QueryString["MappedBankId"].ToString();
            }
            // sBank keeps the MappedBankId exactly as received, before any hyphen split further
            // down, so the branch choice uses the full value.
            sBank = sMappedBankId;
            if (Request.QueryString["IsHold"] != null)
            {
                sIsHold = Request.QueryString["IsHold"].ToString();
            }
            if (Request.QueryString["IsRelease"] != null)
            {
                sIsRelease = Request.QueryString["IsRelease"].ToString();
            }
            if (Request.QueryString["BankName"] != null)
            {
                sBankName = Request.QueryString["BankName"].ToString();
            }
            if (Request.QueryString["ExpiryDate"] != null)
            {
                sExpiryDate = Request.QueryString["ExpiryDate"].ToString();
            }
            if (Request.QueryString["SelectedBank"] != null)
            {
                sSelectedBank = Request.QueryString["SelectedBank"].ToString();
            }

            // The first branch renames parameters for its page: SelectedBank is sent as BankId and
            // ProductId as Periodicity. It also adds a Key computed from the raw user and group
            // ids.
            if (sBank.ToUpper().Equals("TECHVIEW"))
            {
                sQueryString += ("BankId=" + sSelectedBank);
                sQueryString += ("&UserID=" + sUserId);
                sQueryString += ("&Product=" + sProduct);
                sQueryString += ("&GroupId=" + sGroupId.Trim());
                sQueryString += ("&Key=" + CommonMethods.GetSessionId(sUserId, sGroupId, 0));
                sQueryString += ("&ManagerId=" + sManagerId);
                sQueryString += ("&NavigatefromSendData=Y");
                sQueryString += ("&Periodicity=" + sProductId);
            }
            else
            {
                string[] arrMappedBankId;
                // The comparison is case-insensitive after trimming and uses the full value,
                // before the split below. Only that one value gets interface type S2S with TranId
                // 1; every other value gets EPI with TranId 0.
                if (sMappedBankId.ToUpper().Trim() == "HDFCS2S")
                {
                    sInterfaceType = "S2S";
                    sHoldReleaseFlag = "1";
                }
                else
                {
                    sInterfaceType = "EPI";
                    sHoldReleaseFlag = "0";
                }
                // Only the second hyphen-separated part is kept. "A-B" becomes "B", and "A-B-C"
                // also becomes "B". A value with no hyphen passes through unchanged.
                if (sMappedBankId.IndexOf("-") != -1)
                {
                    arrMappedBankId = sMappedBankId.Split('-');
                    sMappedBankId = arrMappedBankId[1];
                }
                sQueryString += ("BankID=" + sBankId);
                sQueryString += ("&AgencyID=" + sAgencyId);
                sQueryString += ("&ProductId=" + sProductId);
                sQueryString += ("&ProductName=" + sProductName);
                sQueryString += ("&Amount=" + sAmount);
                sQueryString += ("&BankGroupId=" + sBankGroupId);
                sQueryString += ("&InterfaceType=" + sInterfaceType);
                sQueryString += ("&UserID=" + sUserId);
                sQueryString += ("&UserGroupID=" + sGroupId.Trim());
                sQueryString += ("&TranId=" + sHoldReleaseFlag);
                sQueryString += ("&Product=" + sProduct);
                sQueryString += ("&ManagerId=" + sManagerId);
                sQueryString += ("&BankAcctNo=" + sBankAcctNo);
                sQueryString += ("&BlockThirdParty=" + sBlockThirdParty);
                sQueryString += ("&BankBrokerCode=" + sBankBrokerCode);
                sQueryString += ("&S2SAccNoCustid=" + sS2SAccNoCustid);
                sQueryString += ("&MappedBankId=" + sMappedBankId);

                string sFlag = string.Empty;
                // The comparison is case-sensitive, so only "True" selects RELEASE. "true", an
                // empty value or any other value gives HOLD.
                if (sIsRelease == "True")
                    sFlag = "RELEASE";
                else
                    sFlag = "HOLD";

                // Three BankIDs get their own hold/release parameters. CBIHOLD writes the generic
                // "&HoldRelease" key, which makes the check below add nothing more for it.
                switch (sBankId)
                {
                    case "PNBHOLD":
                        sQueryString += ("&PNBHoldRelease=" + sFlag);
                        break;
                    case "INGHOLD":
                        sQueryString += ("&INGHoldRelease=" + sFlag + "&ExpiryDate=" + sExpiryDate + "&BankName=" + sBankName);
                        break;
                    case "CBIHOLD":
                        sQueryString += ("&HoldRelease=" + sFlag);
                        break;
                }

                // For other banks a generic HoldRelease is added from IsHold or IsRelease. IsHold
                // is checked first, so when both are "True" the value is HOLD. When neither is
                // "True", nothing is added.
                if (sBankId != "INDIAN" && sBankId != "INGHOLD")
                {
                    if (sIsHold == "True")
                    {
                        // The search is for the exact text "&HoldRelease". "&PNBHoldRelease" does
                        // not contain it, because its "&" is followed by "P". So PNBHOLD with
                        // IsHold=True gets both "&PNBHoldRelease=HOLD" and "&HoldRelease=HOLD".
                        if (!sQueryString.Contains("&HoldRelease"))
                        {
                            sQueryString += "&HoldRelease=HOLD";
                        }
                    }
                    else if (sIsRelease == "True")
                    {
                        if (!sQueryString.Contains("&HoldRelease"))
                        {
                            sQueryString += "&HoldRelease=RELEASE";
                        }
                    }
                }
            }


            // Both branches end here. The caller receives only the encrypted form, or an empty
            // string if encryption failed.
            return GetEncryptedPGQueryString(sQueryString);
        }


        /// <summary>
        /// Builds the query strings as Name-Value collection and encrypts them
        /// </summary>
        /// <param name="strNormalPGURL">The plain query string</param>
        /// <returns>Returns the encrypted querystring as a string</returns>
        private string GetEncryptedPGQueryString(string strNormalPGURL)
        {
            // Stays empty if anything below throws, so on failure the caller gets an empty query
            // string instead of an exception.
            string encryptedGatewayQueryString = string.Empty;

            try
            {
                string[] arrQueryStrings;
                string[] arrQueryString;
                var normalGatewayQueryString = new NameValueCollection();

                // A leading "?" would stay attached to the first key, so the input is expected to
                // start directly with "Name=value", as GetBankPageQueryString builds it.
                arrQueryStrings = strNormalPGURL.Split('&');

                for (int iLoop = 0; iLoop < arrQueryStrings.Length; iLoop++)
                {
                    arrQueryString = null;
                    // Pieces that are empty, as from "&&", or that have no "=" are dropped. A
                    // piece like "BankID=" is kept with an empty value.
                    if (arrQueryStrings[iLoop] != string.Empty && arrQueryStrings[iLoop].Contains("="))
                    {
                        // The limit of 2 splits only at the first "=", so "Amount=a=b" keeps "a=b"
                        // as the value.
                        arrQueryString = arrQueryStrings[iLoop].Split(new char[] { '=' }, 2);
                        // Only values are URL-encoded, using the platform's default encoding, and
                        // keys are added as they are. NameValueCollection.Add keeps repeated keys
                        // under one name, and reading that name back gives the values joined by
                        // commas.
                        normalGatewayQueryString.Add(arrQueryString[0], HttpUtility.UrlEncode(arrQueryString[1], Encoding.Default));
                    }
                }
                // The whole collection is encrypted at once. The second argument is passed as the
                // literal text shown, and how it is resolved is left to EncryptQueryStrings.
                encryptedGatewayQueryString = CryptoQueryStringHandler.EncryptQueryStrings(normalGatewayQueryString, "QUERYSTRING_ENCRYPTION_KEY");
            }
            catch (Exception ex)
            {
                // The log entry is written under the "PG" category with the full exception text,
                // and the method then returns the empty default.
                FT.LogWriter.WriteLog("SendDataPG.aspx", "GetEncryptedPGQueryString", ex.ToString(), "PG");
            }
            return encryptedGatewayQueryString;
        }

        /// <summary>
        /// Maps a report MenuId to the Link number sent to the back-office page: 241 gives 2, 262
        /// gives 3, 270 to 285 give 4 to 19, and every other id gives 1.
        /// </summary>
        private int GetBackOfficeLink(int nMenuId)
        {
            switch (nMenuId)
            {
                case 241:
                    return 2;
                case 262:
                    return 3;
                default:
                    if (nMenuId >= 270 && nMenuId <= 285)
                    {
                        // The offset 266 makes the range continue after 3. 270 gives 4, 275 gives
                        // 9 and 285 gives 19.
                        return nMenuId - 266;
                    }
                    // Page_Load calls this only for report menus, so in practice only 231 reaches
                    // this default.
                    return 1;
            }
        }
    }
}
