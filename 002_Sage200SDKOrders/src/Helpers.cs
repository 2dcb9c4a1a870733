/*
 * Reads settings from the running executable's config file, builds a folder layout under the
 * configured base directory, and runs batch imports of CSV files into Sage 200 through the
 * injected order, quote and credit-note creators. The constructor must succeed first: it checks
 * the base directory, derives every path and flag, and creates the success and failure folders
 * that ImportFiles later moves files into. ImportFiles picks a glob and a folder pair by file
 * type, and connects through ConnectToCompany only when a matching file exists. It hands each
 * matching file's reader to the right creator, then files the source with a results or error text
 * beside it. Each step logs through WriteToLog to the console, the log file and an optional
 * RichTextBox.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using DotNet.Globbing;

namespace Sage200_SDK_Orders
{
    public class Helpers : IHelpers
    {
        private readonly string _directoryLoc;
        private readonly string _companyName;
        private readonly string _logFileLocation;
        private readonly bool _allowZeroStock;
        private readonly bool _overrideCreditHolds;
        /// <summary>
        /// The constructor always sets this to false, and ImportFiles passes it to the order
        /// creator as it stands.
        /// </summary>
        private readonly bool _drarenoCustomDev;
        private readonly string _filesLocation;
        private readonly string _successfulOrderImportsDirectory;
        private readonly string _failedOrderImportsDirectory;
        private readonly string _successfulQuoteImportsDirectory;
        private readonly string _failedQuoteImportsDirectory;
        private readonly string _successfulCreditNoteImportsDirectory;
        private readonly string _failedCreditNoteImportsDirectory;
        /// <summary>
        /// One Sage application object is shared by ListCompanies, ConnectToCompany and
        /// ImportFiles, so the company chosen at connect time stays active until ImportFiles
        /// disconnects it.
        /// </summary>
        private readonly Sage.Accounting.Application _application;
        private readonly ISalesOrder _salesOrder;
        private readonly IQuotation _quotation;
        private readonly ICreditNote _creditNote;

        public Helpers(ISalesOrder salesOrder, IQuotation quotation, ICreditNote creditNote)
        {

            // The indexer returns null for a key that is absent, so reading .Value on a missing
            // setting throws NullReferenceException; the code below relies on that to fall back or
            // to fail.
            var appSettingsCollection = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings;
            _salesOrder = salesOrder;
            _quotation = quotation;
            _creditNote = creditNote;

            _directoryLoc = string.Empty;
            try
            {
                // A missing key or a path that does not exist both end the constructor here,
                // before any other path is built.
                _directoryLoc = appSettingsCollection["directoryLoc"].Value;
                if(!Directory.Exists(_directoryLoc))
                {
                    throw new DirectoryNotFoundException("The specified directory location does not exist.");
                }
            } catch (Exception e)
            {
                throw e;
            }

            // Each folder path ends in a backslash so file names can be appended directly, e.g.
            // the failed-order folder plus "Order1.csv" gives the full target path.
            _successfulOrderImportsDirectory = _directoryLoc + @"\Exports\SuccessfulOrderImports\";
            _failedOrderImportsDirectory = _directoryLoc + @"\Exports\FailedOrderImports\";
            _successfulQuoteImportsDirectory = _directoryLoc + @"\Exports\SuccessfulQuoteImports\";
            _failedQuoteImportsDirectory = _directoryLoc + @"\Exports\FailedQuoteImports\";
            _successfulCreditNoteImportsDirectory = _directoryLoc + @"\Exports\SuccessfulCreditNoteImports\";
            _failedCreditNoteImportsDirectory = _directoryLoc + @"\Exports\FailedCreditNoteImports\";
            _logFileLocation = _directoryLoc + @"\logging.txt";
            // The input folder has no trailing backslash because it is only handed to
            // Directory.GetFiles.
            _filesLocation = _directoryLoc + @"\Exports";
            _application = new Sage.Accounting.Application();
            // This read is outside any try, so a missing companyName key makes the constructor
            // throw.
            _companyName = appSettingsCollection["companyName"].Value;
            _overrideCreditHolds = false;
            _drarenoCustomDev = false;
            // Only "1" or "true" in any letter case turn the flag on; "yes" or "0" leave it false,
            // and a missing key throws inside the try and is caught as false.
            try
            {
                var overrideCreditSetting = appSettingsCollection["OverrideCreditHolds"].Value;
                if (overrideCreditSetting.Equals("1", StringComparison.OrdinalIgnoreCase) || overrideCreditSetting.Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    _overrideCreditHolds = true;
                }
            } catch
            {
                _overrideCreditHolds = false;
            }

            try
            {
                var allowZeroSetting = appSettingsCollection["allowZeroStock"].Value;
                if (allowZeroSetting.Equals("1", StringComparison.OrdinalIgnoreCase) || allowZeroSetting.Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    _allowZeroStock = true;
                }
            }
            catch
            {
                _allowZeroStock = false;
            }

            // CreateDirectory also creates the Exports parent if needed and leaves existing
            // folders untouched, so repeated runs do not fail here.
            Directory.CreateDirectory(_successfulOrderImportsDirectory);
            Directory.CreateDirectory(_failedOrderImportsDirectory);
            Directory.CreateDirectory(_successfulQuoteImportsDirectory);
            Directory.CreateDirectory(_failedQuoteImportsDirectory);
            Directory.CreateDirectory(_successfulCreditNoteImportsDirectory);
            Directory.CreateDirectory(_failedCreditNoteImportsDirectory);
        }

        /// <summary>
        /// Logs each company name in collection order between a start line and an end line; this
        /// method does not call Connect itself.
        /// </summary>
        public void ListCompanies(RichTextBox display = null)
        {

            WriteToLog("Listing Sage 200 Companies available to the current windows user:", display);
            for (int i = 0; i < _application.Companies.Count; i++)
                WriteToLog(_application.Companies[i].Name, display);

            WriteToLog("End of list.", display);
        }

        /// <summary>
        /// Each of the three writes reads DateTime.Now separately, so their timestamps can differ
        /// slightly; the log file is appended to, and created on the first write.
        /// </summary>
        public void WriteToLog(string message, RichTextBox display = null)
        {
            Console.WriteLine(string.Format("{0}: {1}\n", DateTime.Now, message));
            File.AppendAllText(_logFileLocation, string.Format("{0}: {1}\n", DateTime.Now,message));

            if (display != null)
            {
                // RichTextBox text gets "\r\n" while the console and file get "\n".
                display.AppendText(string.Format("{0}: {1}\r\n", DateTime.Now,message));
            }
        }

        /// <summary>
        /// Connects, then selects the first company whose name equals the configured name exactly,
        /// using a case-sensitive ordinal comparison.
        /// </summary>
        public void ConnectToCompany(RichTextBox display = null)
        {
            try
            {
                _application.Connect();
                WriteToLog("Connected Successfully", display);
                WriteToLog("Looking for " + _companyName, display);

                bool found = false;
                for (int i = 0; i < _application.Companies.Count; i++)
                {
                    if (_application.Companies[i].Name.Equals(_companyName))
                    {
                        _application.ActiveCompany = _application.Companies[i];
                        WriteToLog(_application.Companies[i].Name + " selected as Active Company", display);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    //if company name doesn't exist, throw exception
                    throw new ArgumentException("Could not find " + _companyName + " in company list", "Company Name");
                }

            }
            catch (Exception e)
            {
                // Any failure, including a company that is not found, is logged, the session is
                // disconnected and the exception is rethrown, so ImportFiles logs it again in its
                // own catch.
                WriteToLog(string.Format("Could not connect to Sage: {0}", e), display);

                //If possible, disconnect from Sage
                if (_application != null)
                {
                    _application.Disconnect();
                }
                throw e;

            }
        }

        /// <summary>
        /// The loop below assumes the constructor has created the target folders, because File.Move
        /// does not create them.
        /// </summary>
        public void ImportFiles(FileType filetype, RichTextBox display = null)
        {
            //Post Log
            WriteToLog(string.Format("Starting {0} Imports", filetype), display);

            //Set up dependent variables
            string fileNameFilter = string.Empty;
            string successLocation = string.Empty;
            string failLocation = string.Empty;
            switch (filetype)
            {
                case FileType.Order:
                    // A name such as "WebOrder_15.csv" matches only the order glob, but
                    // "OrderCredit.csv" matches both the order and credit globs, so whichever
                    // import runs first takes it.
                    fileNameFilter = "*rder*.csv";
                    successLocation = _successfulOrderImportsDirectory;
                    failLocation = _failedOrderImportsDirectory;
                    break;
                case FileType.Quote:
                    fileNameFilter = "*uote*.csv";
                    successLocation = _successfulQuoteImportsDirectory;
                    failLocation = _failedQuoteImportsDirectory;
                    break;
                case FileType.CreditNote:
                    fileNameFilter = "*redit*.csv";
                    successLocation = _successfulCreditNoteImportsDirectory;
                    failLocation = _failedCreditNoteImportsDirectory;
                    break;
            }


            try
            {
                // Without a SearchOption, GetFiles lists only files directly in Exports, so files
                // already moved into the subfolders are not picked up again.
                string[] inputFiles = Directory.GetFiles(_filesLocation);
                Glob glob = Glob.Parse(fileNameFilter);

                // This pre-scan only decides whether a connection is needed; the files are matched
                // again in the main loop.
                bool forThisProgram = false;
                foreach (var f in inputFiles)
                {
                    var filename = Path.GetFileName(f);
                    if (glob.IsMatch(filename))
                    {
                        forThisProgram = true;
                        break;
                    }
                }

                if (forThisProgram)
                {
                    ConnectToCompany(display);
                } else
                {
                    // Application.MessageLoop is true when a WinForms message loop runs on this
                    // thread; in that case the method carries on, the loop finds nothing, and the
                    // finally block still disconnects.
                    if (Application.MessageLoop) //Winforms
                    {
                        WriteToLog(string.Format("No {0}s to process.", filetype), display);
                    } else //Console application
                    {
                        WriteToLog(string.Format("No {0}s to process. Exiting application.", filetype), display);
                        // A console run with no matching files ends the process with exit code 1.
                        Environment.Exit(1);
                    }
                }

                // Files that do not match the glob fall through the try with no action.
                foreach (string file in inputFiles)
                {
                    // A reader is opened only for a matching file, inside the try, so a file that
                    // cannot be opened fails on its own and other files in the folder are left alone.
                    StreamReader sr = null;
                    var filename = Path.GetFileName(file);
                    try
                    {
                        if (glob.IsMatch(filename))
                        {
                            sr = new StreamReader(file);
                            WriteToLog(string.Format("Processing {0}: {1}", filetype, filename), display);
                            string response = string.Empty;

                            switch (filetype)
                            {
                                case FileType.Order:
                                    response = _salesOrder.Create(sr, _allowZeroStock, _drarenoCustomDev, _overrideCreditHolds);
                                    break;
                                case FileType.Quote:
                                    response = _quotation.Create(sr);
                                    break;
                                case FileType.CreditNote:
                                    response = _creditNote.Create(sr, _allowZeroStock);
                                    break;
                            }

                            // The reader is closed before the move so the source file is not held
                            // open.
                            sr.Close();

                            // The result name is the source name plus a suffix, e.g. "Order1.csv"
                            // gives "Order1.csvResults.txt", and WriteAllText overwrites any
                            // earlier one.
                            File.WriteAllText(successLocation + filename + "Results.txt", response);
                            // File.Move throws when the target already exists, so an older copy
                            // with the same name is deleted first.
                            if (File.Exists(successLocation + filename))
                            {
                                File.Delete(successLocation + filename);
                            }
                            File.Move(file, successLocation + filename);

                            // The same wording is logged for quotes and credit notes.
                            WriteToLog("Order successfully imported: " + response, display);
                        }

                    } catch (Exception e)
                    {
                        // sr is still null when the failure came before the reader was opened.
                        sr?.Close();
                        WriteToLog(filename + " failed to import: \n "+ e.ToString(), display);
                        File.WriteAllText(failLocation + filename + "Error.txt", e.ToString());
                        if (File.Exists(failLocation + filename))
                        {
                            File.Delete(failLocation + filename);
                        }
                        // If this move throws, the exception reaches the outer catch and the
                        // remaining files are not processed in this run.
                        File.Move(file, failLocation + filename);
                    }

                }

                WriteToLog(string.Format("{0} Imports completed.", filetype), display);

            } catch(Exception e)
            {
                // Covers failures outside the per-file handling, such as a failed connect; the
                // exception is rethrown after logging.
                WriteToLog(string.Format("An unexpected exception occured: {0}",e), display);
                throw e;
            }
            finally
            {
                //Close Connected Company
                if (_application != null)
                {
                    // Disconnect runs even when no connection was made, as in the WinForms case
                    // with no matching files.
                    _application.Disconnect();
                }
            }
        }

       

        /// <summary>
        /// Writes only to the console; nothing here goes to the log file or a RichTextBox.
        /// </summary>
        public void ShowHelp()
        {
            Console.WriteLine("List of commands to follow: \n");
            Console.WriteLine("/orders - post all orders in the Exports folder.\n");
            Console.WriteLine("/listCompanies - prints a list of Sage 200 companies available to the current windows user.\n");
        }
    }
}
