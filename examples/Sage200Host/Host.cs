// Example host for the carriage add-on: it does what the Sage 200 desktop client does for it, and
// holds no add-on logic. It connects to a stand-in company, builds the forms that Sage would show
// (with the control names the add-on looks up), creates the add-on classes on them and raises the
// save events.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Drareno.DRADARIO.SalesOrderDefaultCarriage;
using Sage.Accounting.SalesLedger;
using Sage.Accounting.SOP;
using Sage.Accounting.Stock;
using Sage.Common.Amendability;
using Sage.ObjectStore;

namespace Sage200Host
{
    public static class Host
    {
        public const string CompanyName = "Stand-in Trading Ltd";

        public static void Connect()
        {
            var application = new Sage.Accounting.Application();
            application.Connect();
            for (int i = 0; i < application.Companies.Count; i++)
                if (application.Companies[i].Name == CompanyName)
                    application.ActiveCompany = application.Companies[i];
        }

        /// <summary>
        /// An order for the customer with one line per ITEM:QUANTITY, and one charge line per CODE=VALUE
        /// for the SOP additional charge with that code, as a user enters them on the order form.
        /// </summary>
        public static SOPOrder BuildOrder(string customer, params string[] lines)
        {
            var order = new SOPOrder { Customer = CustomerFactory.Factory.Fetch(customer) };
            foreach (var line in lines)
            {
                var parts = line.Split(':', '=');
                if (line.Contains("="))
                {
                    var charges = new SOPAdditionalCharges();
                    charges.Query.Filters.Add(new Filter("Code", parts[0]));
                    new SOPAdditionalChargeLine { SOPOrderReturn = order, StoredCharge = charges.First, ChargeValue = decimal.Parse(parts[1]) }.Post();
                }
                else
                    new SOPStandardItemLine { SOPOrderReturn = order, Item = new StockItems()[parts[0]], LineQuantity = decimal.Parse(parts[1]) }.Post();
            }
            return order;
        }

        /// <summary>The order form as Sage names it, with the order at BoundObjects[1] and the add-on created on it.</summary>
        public static AmendableForm OrderForm(string formName, SOPOrder order)
        {
            var form = new Form { Name = formName, Text = formName, Size = new Size(600, 300) };
            var lines = new TextBox { Name = "linesTextBox", Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, Text = order.ToString() };
            var save = new Button { Name = "saveButton", Text = "Save", Dock = DockStyle.Bottom };
            form.Controls.Add(lines);
            form.Controls.Add(save);
            var amendable = new AmendableForm(form, order.Customer, order);
            new AddonForSOPOrderForm(amendable);
            save.Click += (sender, e) =>
            {
                Console.WriteLine(Save(amendable, order) ? "Saved." : "Not saved.");
                Console.WriteLine(lines.Text = order.ToString());
            };
            return amendable;
        }

        /// <summary>Raises BeginSave, posts the order unless the save was cancelled, and raises EndSave with the outcome.</summary>
        public static bool Save(AmendableForm form, SOPOrder order)
        {
            bool saved = form.OnBeginSave();
            if (saved)
            {
                order.Confirm(true, true, true);
                order.Post(true, true);
            }
            form.OnEndSave(saved);
            return saved;
        }

        /// <summary>The user permissions form with the current user's AdminAccess box, and the add-on created on it.</summary>
        public static AmendableForm PermissionsForm()
        {
            var permission = new SOPOrder().SOPUserPermission;
            var form = new Form { Name = "SOPUserPermissionsForm", Text = "User permissions", Size = new Size(300, 200) };
            var group = new GroupBox { Name = "groupBox2", Text = "Permissions", Location = new Point(10, 10), Size = new Size(260, 80) };
            var panel = new Panel { Name = "checkboxFlowLayoutPanel", Location = new Point(5, 15), Size = new Size(250, 55) };
            var adminAccess = new Sage.Common.Controls.CheckBox { Name = "AdminAccessCheckBox", Text = "Admin access", Location = new Point(10, 5), Size = new Size(225, 15) };
            adminAccess.DataBindings.Add("Checked", permission, "AdminAccess");
            var save = new Button { Name = "saveButton", Text = "Save", Dock = DockStyle.Bottom };
            save.Click += (sender, e) =>
            {
                form.ValidateChildren();
                permission.Update();
                Console.WriteLine("AdminAccess: " + permission.AdminAccess);
            };
            panel.Controls.Add(adminAccess);
            group.Controls.Add(panel);
            form.Controls.Add(group);
            form.Controls.Add(save);
            var amendable = new AmendableForm(form, permission);
            new AddonForSOPUserPermissionsForm(amendable);
            return amendable;
        }

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: Sage200Host settings | permissions | order FORMNAME CUSTOMER ITEM:QTY|CODE=VALUE... | helper CUSTOMER ITEM:QTY|CODE=VALUE...");
                return 2;
            }
            Connect();
            switch (args[0])
            {
                case "settings":
                    var settingsForm = new SettingsForm();
                    if (settingsForm.IsDisposed || settingsForm.Controls.Count == 0)
                    {
                        Console.WriteLine("The add-on is not enabled: the settings form closed.");
                        return 1;
                    }
                    Application.Run(settingsForm);
                    return 0;
                case "permissions":
                    Application.Run((Form)PermissionsForm().UnderlyingControl);
                    return 0;
                case "order":
                    Application.Run((Form)OrderForm(args[1], BuildOrder(args[2], args.Skip(3).ToArray())).UnderlyingControl);
                    return 0;
                case "helper":
                    var order = CarriageChargeHelper.CheckAndApplyCarriageCharge(BuildOrder(args[1], args.Skip(2).ToArray()), out string message);
                    Console.WriteLine(message);
                    Console.WriteLine(order.ToString());
                    return 0;
                default:
                    Console.WriteLine("Unknown command " + args[0]);
                    return 2;
            }
        }
    }
}
