/*
 * Carries a user ID and password as plain read-write properties; ProfViewHost creates an empty
 * one, lets GetAuthSvrCreds handlers fill it, then hands both values to the viewer.
 */
namespace FendeVel.Unity.ProfView
{
    public class ProfViewAuthSvrInfo
    {
        private string userID;

        public string UserID
        {
            set
            {
                userID = value;
            }
            get
            {
                return userID;
            }
        }


        private string password;

        public string Password
        {
            set
            {
                password = value;
            }
            get
            {
                return password;
            }
        }
    }
}
