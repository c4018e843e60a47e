namespace FT
{
    public static class Utility
    {
        /// <summary>
        /// Keeps the user's second-level authentication status in the session
        /// </summary>
        /// <param name="bStatus">True when the second level is passed</param>
        public static void SetAuthenticationStatus(bool bStatus)
        {
            SessionManager.AddSession("SecondLevelAuthStatus", bStatus);
        }
    }
}
