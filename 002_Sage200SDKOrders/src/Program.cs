/*
 * Locates the Sage assemblies in the static constructor, before Main runs, then registers the
 * helper and the three document creators as singletons. If a command-line argument is given, only
 * that command runs and the process ends without a window. Otherwise the import window opens with
 * the same singleton helper.
 */
using System;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using Sage200_SDK_Orders;


namespace Sage200_SDK_Orders
{
    static class Program
    {

        static Program()
        {
            FindAssemblies.FindCore200();
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {

            var services = new ServiceCollection()
                .AddSingleton<IHelpers, Helpers>()
                .AddSingleton<ISalesOrder, SalesOrder>()
                .AddSingleton<IQuotation, Quotation>()
                .AddSingleton<ICreditNote, CreditNote>()
                .BuildServiceProvider();

            var helper = (IHelpers) services.GetService(typeof(IHelpers));

            string[] arguments = Environment.GetCommandLineArgs();


            // Element zero is the executable path, so a real argument starts at index one.
            if (arguments.Length > 1)
            {
                // Slashes are stripped and the text is lowered, so "/Orders" matches "orders".
                var arg = arguments[1].TrimStart(new[] {'/'}).ToLower();

                switch (arg)
                {
                    case "orders":
                        helper.ImportFiles(FileType.Order);
                        break;
                    case "listcompanies":
                        helper.ListCompanies();
                        break;
                    default:
                        helper.ShowHelp();
                        break;
                }

                return;
            }

            Application.SetCompatibleTextRenderingDefault(false);
            Application.EnableVisualStyles();
            Application.Run(new ImportWindow((IHelpers) services.GetService(typeof(IHelpers))));
        }
    }
}
