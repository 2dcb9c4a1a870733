using System;
using System.Windows.Forms;
using Sage;
using Sage.Accounting.Common;
using Sage.Accounting.Financials;
using Sage.Accounting.PersistentObjects;
using Sage.Accounting.Stock;
using Sage.ObjectStore;
using System.Linq;
using Sage.Common.Data;

namespace Sage200_SDK_Orders
{
    public partial class ImportWindow : Form
    {
        /// <summary>
        /// This is the singleton registered in Program, shared with the command-line path.
        /// </summary>
        readonly IHelpers _helper;

        // Constructor
        public ImportWindow(IHelpers helper)
        {
            _helper = helper;
            InitializeComponent();
        }

        /// <summary>
        /// Same effect as MyResetForm: both only clear the output box.
        /// </summary>
        private void ResetForm()
        {
            display.Text = string.Empty;
        }

        public void MyResetForm()
        {
            display.Text = string.Empty;
        }

        /// <summary>
        /// Call into the Help routine to post sales orders.
        /// </summary>
        private void ButtonPostSales_Click(object sender, EventArgs e)
        {
            // The window passes its text box for output, while the command-line path in Program
            // calls ImportFiles without one.
            _helper.ImportFiles(FileType.Order, display);
        }

        /// <summary>
        /// Call Sage to get a list of companies
        /// </summary>
        private void ButtonListCompanies_Click(object sender, EventArgs e)
        {
            // The listing goes to the same box as the import results.
            _helper.ListCompanies(display);
        }

        /// <summary>
        /// Call into the Help routine to post quotes.
        /// </summary>
        private void ButtonPostQuotes_Click(object sender, EventArgs e)
        {
            _helper.ImportFiles(FileType.Quote, display);
        }

        /// <summary>
        /// Call into the Help routine to post credit notes.
        /// </summary>
        private void ButtonPostCredits_Click(object sender, EventArgs e)
        {
            _helper.ImportFiles(FileType.CreditNote, display);
        }
    }
}
