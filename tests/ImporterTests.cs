/*
 * Runs the importer two ways: as a separate mono process given a command-line switch, and as its
 * ImportWindow driven inside a fresh application domain. Files holds the CSV header and rows
 * shared by every import test. Its rows share customer, number, reference, dates and warehouse, so
 * several rows make one document. The process is aimed at the scratch folder through environment
 * variables, and the window through a generated config file. Tests then read back the result
 * files, moved inputs and stored rows.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using Sage200_SDK_Orders;
using Xunit;

namespace Tests
{
    public static class Files
    {
        /// <summary>
        /// Cells in the rows below follow this column order, which tests rely on when they drop a
        /// column and its cell together.
        /// </summary>
        public const string Header = "CustomerCode,ID,Reference,Date,DeliveryDate,ProductCode,WarehouseID,Unit name,Quantity,Unit price,DiscountPercent,DiscountValue";
        /// <summary>
        /// Widgets 2 x 5.00 = 10.00 plus Gadget 1 x 10.00 = 10.00 gives the "2 lines, total 20.00"
        /// the tests expect.
        /// </summary>
        public const string Widgets = "ABE001,5001,PO-77,01/12/2026,20/12/2026,AAA001,1008,EACH,2,5.00,0,0";
        public const string Gadget = "ABE001,5001,PO-77,01/12/2026,20/12/2026,BBB002,1008,EACH,1,10.00,0,0";
        public const string Gizmos = "ABE001,5001,PO-77,01/12/2026,20/12/2026,CCC003,1008,EACH,4,2.50,0,0";
    }

    /// <summary>The importer's command line, started in a scratch folder as a user starts it.</summary>
    public class ImporterCommandLineTests
    {
        /// <summary>
        /// Called from libc to make a link whose target does not exist, so the file cannot be
        /// opened.
        /// </summary>
        [DllImport("libc")]
        static extern int symlink(string target, string path);

        /// <summary>
        /// Runs the built exe under mono in the scratch folder and returns its exit code with all
        /// of its standard output.
        /// </summary>
        static Tuple<int, string> Run(StandInCompany company, string argument)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(StandInCompany.Bin, "Sage200_SDK_Orders.exe") + "\" " + argument)
            {
                WorkingDirectory = company.Folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            // MONO_IOMAP=all lets mono resolve paths whatever their case or separator style.
            start.EnvironmentVariables["SAGE200_STUB_DATA"] = Path.Combine(company.Folder, "Companies");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                // Output is read to the end before waiting, so the child cannot stall on a full
                // pipe.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return Tuple.Create(process.ExitCode, output);
            }
        }

        [Fact]
        public void OrdersCommandPostsEachOrderFileAndMovesIt()
        {
            using (var company = new StandInCompany())
            {
                company.WriteFile("Exports/Order1.csv", Files.Header, Files.Widgets, Files.Gadget);
                // An unrelated file that cannot be opened is left alone.
                symlink(Path.Combine(company.Folder, "missing"), Path.Combine(company.Folder, "Exports/notes.txt"));
                var run = Run(company, "/orders");
                Assert.Equal(0, run.Item1);
                // Results go beside the moved file, named by appending Results.txt, and completion
                // is logged to logging.txt.
                var results = File.ReadAllText(Path.Combine(company.Folder, "Exports/SuccessfulOrderImports/Order1.csvResults.txt"));
                Assert.StartsWith("Sales order 5001 for ABE001 Abbey Retail Ltd: 2 lines, total 20.00", results);
                Assert.Contains("BBB002 Gadget: 1 EACH x 10.00", results);
                Assert.True(File.Exists(Path.Combine(company.Folder, "Exports/SuccessfulOrderImports/Order1.csv")));
                Assert.False(File.Exists(Path.Combine(company.Folder, "Exports/Order1.csv")));
                Assert.Contains("Order Imports completed.", File.ReadAllText(Path.Combine(company.Folder, "logging.txt")));
                Assert.Equal("5001", company.Rows("SOPOrderReturn").Single().Attribute("DocumentNo").Value);
            }
        }

        [Fact]
        public void OrdersCommandWithNoOrderFileSaysSoAndExitsWithOne()
        {
            using (var company = new StandInCompany())
            {
                company.WriteFile("Exports/Quote1.csv", Files.Header);
                // The switch is matched regardless of case; a quote file alone gives no order to
                // process and exit code 1.
                var run = Run(company, "/Orders");
                Assert.Equal(1, run.Item1);
                Assert.Contains("No Orders to process. Exiting application.", run.Item2);
            }
        }

        [Fact]
        public void ListCompaniesCommandPrintsTheCompanies()
        {
            using (var company = new StandInCompany())
            {
                var run = Run(company, "/listcompanies");
                Assert.Equal(0, run.Item1);
                Assert.Contains("Stand-in Demo Ltd", run.Item2);
                Assert.Contains("Stand-in Trading Ltd", run.Item2);
            }
        }

        [Fact]
        public void AnyOtherArgumentShowsHelp()
        {
            using (var company = new StandInCompany())
            {
                // An unknown switch prints help before any logging starts, so no logging.txt
                // appears.
                var run = Run(company, "/help");
                Assert.Contains("/orders - post all orders in the Exports folder.", run.Item2);
                Assert.False(File.Exists(Path.Combine(company.Folder, "logging.txt")));
            }
        }
    }

    /// <summary>Presses the import window's buttons in an application domain whose config points at a scratch folder.</summary>
    public class WindowDriver : MarshalByRefObject
    {
        /// <summary>
        /// Writes a config whose directoryLoc and companyName aim the importer at the scratch
        /// folder, loads it as the new domain's configuration, and unloads the domain even if Run
        /// throws.
        /// </summary>
        public static string Press(StandInCompany company, params string[] buttons)
        {
            var config = company.WriteFile("importer.config", "<configuration><appSettings>",
                "<add key=\"directoryLoc\" value=\"" + company.Folder + "\" />",
                "<add key=\"companyName\" value=\"Stand-in Trading Ltd\" />",
                "</appSettings></configuration>");
            var domain = AppDomain.CreateDomain("importer", null, new AppDomainSetup { ApplicationBase = StandInCompany.Bin, ConfigurationFile = config });
            try
            {
                // Being a MarshalByRefObject, the driver comes back as a proxy, so Run executes
                // inside the new domain under that config.
                var driver = (WindowDriver)domain.CreateInstanceAndUnwrap(typeof(WindowDriver).Assembly.FullName, typeof(WindowDriver).FullName);
                return driver.Run(buttons);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public string Run(string[] buttons)
        {
            // The services are joined as Program.Main joins them.
            var services = new ServiceCollection()
                .AddSingleton<IHelpers, Helpers>()
                .AddSingleton<ISalesOrder, SalesOrder>()
                .AddSingleton<IQuotation, Quotation>()
                .AddSingleton<ICreditNote, CreditNote>()
                .BuildServiceProvider();
            var window = new ImportWindow((IHelpers)services.GetService(typeof(IHelpers)));
            string text = null;
            // The buttons are pressed once the window's message loop runs, as a user presses them.
            window.Shown += (sender, e) => window.BeginInvoke(new Action(() =>
            {
                foreach (var button in buttons)
                    Ui.Click(window, button);
                // Read before Close, since closing a shown form disposes its controls.
                text = Ui.Find<RichTextBox>(window, "display").Text;
                window.Close();
            }));
            // Blocks until the queued action closes the window, so text is set when it returns.
            Application.Run(window);
            return text;
        }
    }

    public class ImporterWindowTests
    {
        [Fact]
        public void WindowButtonsImportOrdersQuotesAndCreditNotesAndListCompanies()
        {
            using (var company = new StandInCompany())
            {
                company.WriteFile("Exports/Order1.csv", Files.Header, Files.Widgets, Files.Gadget);
                // Numbers 5001, 7001 and 9001 keep the three imports apart, giving three stored
                // documents.
                company.WriteFile("Exports/Quote1.csv", Files.Header, Files.Widgets.Replace("5001", "7001"), Files.Gadget.Replace("5001", "7001"));
                company.WriteFile("Exports/Credit1.csv", Files.Header, Files.Widgets.Replace("5001", "9001"), Files.Gadget.Replace("5001", "9001"));
                var text = WindowDriver.Press(company, "buttonOrders", "buttonQuotes", "buttonCredits", "buttonListCompanies");

                Assert.StartsWith("Sales order 5001 for ABE001 Abbey Retail Ltd: 2 lines, total 20.00",
                    File.ReadAllText(Path.Combine(company.Folder, "Exports/SuccessfulOrderImports/Order1.csvResults.txt")));
                // The quote is numbered with an SKY_ prefix; the order and credit note keep the
                // file's number.
                Assert.StartsWith("Sales quotation SKY_7001 for ABE001 Abbey Retail Ltd: 2 lines, total 20.00",
                    File.ReadAllText(Path.Combine(company.Folder, "Exports/SuccessfulQuoteImports/Quote1.csvResults.txt")));
                Assert.StartsWith("Sales credit note 9001 for ABE001 Abbey Retail Ltd: 2 lines, total 20.00",
                    File.ReadAllText(Path.Combine(company.Folder, "Exports/SuccessfulCreditNoteImports/Credit1.csvResults.txt")));
                Assert.Contains("Stand-in Demo Ltd", text);
                Assert.Equal(3, company.Rows("SOPOrderReturn").Count());
            }
        }

        [Fact]
        public void WindowSaysWhenThereIsNothingToImport()
        {
            using (var company = new StandInCompany())
            {
                // An empty Exports folder makes the Orders button report that there is nothing to
                // process.
                Directory.CreateDirectory(Path.Combine(company.Folder, "Exports"));
                Assert.Contains("No Orders to process.", WindowDriver.Press(company, "buttonOrders"));
            }
        }
    }
}
