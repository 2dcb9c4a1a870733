/*
 * Logs on to the Sage client API in unattended mode, connects a Sage accounting application and
 * makes the first listed company active, building a success message. Exceptions reach the caller,
 * and the finally block disconnects whenever the application was created.
 */
using Sage.Accounting.SageEnums;
using Sage.MMS.SAA.Client;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Sage200_SDK_Orders
{
    class Connect
    {
        public static void Run()
        {
            // Declare account object
            Sage.Accounting.Application saAccount = null;

            // Any exception is passed on to the caller once the finally block has disconnected.
            try
            {
                var logonflags = new LogonFlags();

                logonflags.UnattendedMode = true;

                SAAClientAPI.Logon(logonflags);

                saAccount = new Sage.Accounting.Application();
                saAccount.Connect();
                // Index zero picks the first company in Sage's list.
                saAccount.ActiveCompany = saAccount.Companies[0];

                StringBuilder sb = new StringBuilder();

                sb.Append("Successfully logged on to " + saAccount.ActiveCompany.Name);
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                // Stays null if logon or construction fails, so there is nothing to disconnect.
                if (saAccount != null)
                {
                    // Clean up the object
                    saAccount.Disconnect();
                }
            }
        }
    }
}
