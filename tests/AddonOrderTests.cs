/*
 * Tests the carriage add-on against a StandInCompany. Most tests store settings through
 * SaveSettings, build an order with Host.BuildOrder and save it through an order form. They then
 * check the prompts shown, the charge lines on the order and the rows left stored. Save wraps
 * Host.Save in Ui.Answer, so message boxes are answered from a scripted list and their texts come
 * back for checking. The second class drives the permissions form and calls CarriageChargeHelper
 * directly, reusing SaveSettings from the first class.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Drareno.DRADARIO.SalesOrderDefaultCarriage;
using Sage.Accounting.OrderProcessing;
using Sage.Accounting.SOP;
using Sage.Common.Amendability;
using Sage.ObjectStore;
using Sage200Host;
using Xunit;

namespace Tests
{
    /// <summary>The carriage check on save (A3, A4), through the order forms as the example host builds them.</summary>
    public class AddonOrderTests
    {
        /// <summary>
        /// Filters the additional charges on Code "Carriage" and returns the query's First item,
        /// which SaveSettings stores as the charge to apply.
        /// </summary>
        public static SOPAdditionalCharge Carriage()
        {
            var charges = new SOPAdditionalCharges();
            charges.Query.Filters.Add(new Filter("Code", "Carriage"));
            return charges.First;
        }

        /// <summary>
        /// Persists one setting with carriage switched on, the given minimum order total (50 unless
        /// stated) and the Carriage charge; any test that expects a prompt or a charge line calls
        /// this first.
        /// </summary>
        public static void SaveSettings(decimal minimum = 50M) =>
            new DRADARIOSetting { ApplyCarriageCharge = true, MinimumOrderTotal = minimum, CarriageCharge = Carriage() }.Update();

        static SOPAdditionalChargeLine[] ChargeLines(SOPOrderReturn order) => order.Lines.OfType<SOPAdditionalChargeLine>().ToArray();

        /// <summary>
        /// Ui.Answer answers each box with the next entry in answers, and seen receives every box's
        /// text in order; the lambda writes to the local saved because an out parameter cannot be
        /// captured inside a lambda.
        /// </summary>
        static bool Save(AmendableForm form, SOPOrder order, out string[] seen, params string[] answers)
        {
            bool saved = false;
            seen = Ui.Answer(() => saved = Host.Save(form, order), answers).ToArray();
            return saved;
        }

        [Fact]
        public void YesAddsTheCarriageLineToAnOrderUnderTheMinimum()
        {
            using (var company = new StandInCompany())
            {
                SaveSettings();
                // Two products under the 50 minimum: Yes adds a 7.50 line, so the stored 27.50
                // leaves 20.00 for goods, and three lines are stored, two products plus the
                // charge.
                var order = Host.BuildOrder("ABE001", "AAA001:2", "BBB002:1");
                Assert.True(Save(Host.OrderForm("SOPOrderProcessingWizardForm", order), order, out var seen, "Yes"));
                Assert.StartsWith("Do you want to apply carriage for this order?", seen.Single());
                Assert.Equal(7.50M, ChargeLines(order).Single().LineTotalValue);
                Assert.Equal("27.50", company.Rows("SOPOrderReturn").Single().Attribute("TotalNetValue").Value);
                Assert.Equal(3, company.Rows("SOPOrderReturnLine").Count());
            }
        }

        [Fact]
        public void NoBlocksTheSaveUnlessTheUserHasAdminAccess()
        {
            using (var company = new StandInCompany())
            {
                SaveSettings();
                var order = Host.BuildOrder("ABE001", "AAA001:2");
                Assert.False(Save(Host.OrderForm("SOPBackOrderForm", order), order, out _, "No"));
                Assert.Empty(company.Rows("SOPOrderReturn"));

                // Without admin access, No made Save return false and stored nothing; with
                // AdminAccess granted, the same answer saves with a warning and no charge line.
                company.Edit(data => data.Root.Element("SOPUserPermission").SetAttributeValue("AdminAccess", "true"));
                order = Host.BuildOrder("ABE001", "AAA001:2");
                Assert.True(Save(Host.OrderForm("SOPBackOrderForm", order), order, out var seen, "No"));
                Assert.Contains("If selected - the use of this function may not survive application updates.", seen.Single());
                Assert.Empty(ChargeLines(order));
            }
        }

        [Fact]
        public void PriceBandWithNoCarriageAndOtherFormsAreLeftAlone()
        {
            using (var company = new StandInCompany())
            {
                SaveSettings();
                // TRA001's price band takes no carriage, and the invoice/credit form is not acted
                // on, so neither save shows a prompt.
                var order = Host.BuildOrder("TRA001", "AAA001:1");
                Assert.True(Save(Host.OrderForm("SOPQuotationMaintenanceForm", order), order, out var seen));
                Assert.Empty(seen);
                order = Host.BuildOrder("ABE001", "AAA001:1");
                Assert.True(Save(Host.OrderForm("SOPInvoiceCreditForm", order), order, out seen));
                Assert.Empty(seen);
                Assert.Empty(ChargeLines(order));
            }
        }

        [Fact]
        public void ChargeLineBelowTheStandardChargeIsRaisedOnYes()
        {
            using (new StandInCompany())
            {
                SaveSettings();
                // "Carriage=5" enters a charge line below the standard 7.50; Yes raises that line
                // rather than adding a second, as Single confirms.
                var order = Host.BuildOrder("ABE001", "AAA001:2", "Carriage=5");
                Assert.True(Save(Host.OrderForm("SOPOrderReturnMaintenanceForm", order), order, out var seen, "Yes"));
                Assert.StartsWith("The carriage charge applied to an order must be a minimum of", seen.Single());
                Assert.Equal(7.50M, ChargeLines(order).Single().LineTotalValue);
            }
        }

        [Fact]
        public void AddedCarriageLineIsStrippedAfterASaveThatDidNotCompleteOnMaintenanceForms()
        {
            using (new StandInCompany())
            {
                SaveSettings();
                // The cancelling handler is subscribed after Host.OrderForm returns, so the add-on
                // still adds the line; once the save fails the maintenance form strips it while
                // the wizard keeps it.
                foreach (var formName in new[] { "SOPOrderReturnMaintenanceForm", "SOPOrderProcessingWizardForm" })
                {
                    var order = Host.BuildOrder("ABE001", "AAA001:2");
                    var form = Host.OrderForm(formName, order);
                    form.BeginSave += (sender, e) => e.Cancel = true;
                    Assert.False(Save(form, order, out _, "Yes"));
                    Assert.Equal(formName == "SOPOrderReturnMaintenanceForm" ? 0 : 1, ChargeLines(order).Length);
                }

                var entered = Host.BuildOrder("ABE001", "AAA001:2", "Carriage=5");
                // With the entered 5 answered No then OK, the second box asks for the minimum, the
                // save fails without admin access, and the line stays at 5.
                Assert.False(Save(Host.OrderForm("SOPOrderReturnMaintenanceForm", entered), entered, out var seen, "No", "OK"));
                Assert.StartsWith("Please consider getting the carriage charge minimum applied", seen[1]);
                Assert.Equal(5M, ChargeLines(entered).Single().LineTotalValue);
            }
        }

        [Fact]
        public void SaveCancelledBeforeTheAddonIsLeftAlone()
        {
            using (var company = new StandInCompany())
            {
                SaveSettings();
                var order = Host.BuildOrder("ABE001", "AAA001:2");
                // Built by hand so the cancelling handler is subscribed before the add-on;
                // handlers run in subscription order, so the add-on meets an already cancelled
                // save and must show nothing and add nothing.
                var form = new AmendableForm(new Form { Name = "SOPOrderReturnMaintenanceForm" }, order.Customer, order);
                form.BeginSave += (sender, e) => e.Cancel = true;
                new AddonForSOPOrderForm(form);
                Assert.False(Save(form, order, out var seen));
                Assert.Empty(seen);
                Assert.Empty(ChargeLines(order));
            }
        }
    }

    /// <summary>The remove-permission box (A5) and the helper (A6).</summary>
    public class AddonPermissionAndHelperTests
    {
        [Fact]
        public void PermissionBoxIsAddedOnlyBehindTheLicenceCheckAndSetsAdminAccess()
        {
            using (var company = new StandInCompany())
            {
                // The box is absent when the form is built and appears only once the private
                // AddLicensedCheckBox runs, invoked here by reflection.
                var form = Host.PermissionsForm();
                var window = (Form)form.UnderlyingControl;
                var panel = Ui.Find<Panel>(window, "checkboxFlowLayoutPanel");
                Assert.Empty(window.Controls.Find("Carriage Charge Remove", true));

                // Sizes before the box is added: the window, groupBox2 and the panel must each
                // grow by 10, and the box must sit 6 below the lowest existing control.
                int formHeight = window.Height, groupHeight = Ui.Find<GroupBox>(window, "groupBox2").Height, panelHeight = panel.Height;
                int lowest = panel.Controls.Cast<Control>().Max(c => c.Bottom);
                typeof(AddonForSOPUserPermissionsForm).GetMethod("AddLicensedCheckBox", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(new AddonForSOPUserPermissionsForm(form), null);
                var box = Ui.Find<CheckBox>(window, "Carriage Charge Remove");
                Assert.Equal("Carriage charge remove permission", box.Text);
                Assert.Equal(lowest + 6, box.Top);
                Assert.Equal(new[] { formHeight + 10, groupHeight + 10, panelHeight + 10 },
                    new[] { window.Height, Ui.Find<GroupBox>(window, "groupBox2").Height, panel.Height });

                // Shown so the helpers act on live controls; ticking the box and saving must store
                // AdminAccess as true.
                window.Show();
                Ui.Type(window, "Carriage Charge Remove", c => ((CheckBox)c).Checked = true);
                Ui.Click(window, "saveButton");
                Assert.Equal("true", company.Rows("SOPUserPermission").Single().Attribute("AdminAccess").Value);
                window.Close();
            }
        }

        [Fact]
        public void HelperAddsTheCarriageLineUnderTheMinimum()
        {
            using (new StandInCompany())
            {
                AddonOrderTests.SaveSettings();
                // The same order as the Yes test, with no prompt: the helper adds the 7.50 line,
                // the net total becomes 27.50 and message is Success.
                var order = CarriageChargeHelper.CheckAndApplyCarriageCharge(Host.BuildOrder("ABE001", "AAA001:2", "BBB002:1"), out var message);
                Assert.Equal(LocalSystem.Success, message);
                Assert.Equal(7.50M, order.Lines.OfType<SOPAdditionalChargeLine>().Single().LineTotalValue);
                Assert.Equal(27.50M, order.TotalNetValue);
            }
        }

        [Fact]
        public void HelperSaysWhyItAddsNoCarriage()
        {
            using (var company = new StandInCompany())
            {
                // One cause at a time: no stored settings gives DefaultNotFound, TRA001 gives
                // NoChargesAllowed, and ten of AAA001 gives CarriageNotApplicable with no line.
                CarriageChargeHelper.CheckAndApplyCarriageCharge(Host.BuildOrder("ABE001", "AAA001:1"), out var message);
                Assert.Equal(LocalSystem.DefaultNotFound, message);

                AddonOrderTests.SaveSettings();
                CarriageChargeHelper.CheckAndApplyCarriageCharge(Host.BuildOrder("TRA001", "AAA001:1"), out message);
                Assert.Equal(LocalSystem.NoChargesAllowed, message);
                var order = CarriageChargeHelper.CheckAndApplyCarriageCharge(Host.BuildOrder("ABE001", "AAA001:10"), out message);
                Assert.Equal(LocalSystem.CarriageNotApplicable, message);
                Assert.Empty(order.Lines.OfType<SOPAdditionalChargeLine>());

                // With the stored CarriageChargeDbKey rewritten to 99, an order of one AAA001
                // reports NoPriceBandFound.
                var setting = new DRADARIOSettings().First;
                setting.CarriageChargeDbKey = 99;
                setting.Update();
                CarriageChargeHelper.CheckAndApplyCarriageCharge(Host.BuildOrder("ABE001", "AAA001:1"), out message);
                Assert.Equal(LocalSystem.NoPriceBandFound, message);
            }
        }
    }
}
