/*
 * Drives SettingsForm as a user would, through Ui.Type and Ui.Click on named controls, and checks
 * what reaches the stored DRADARIOSetting and PriceBand rows. Saving goes through SaveForm, which
 * expects exactly one confirmation box. One test removes the ControlPanelAddon elements to check
 * that the form opens without its tabs and that order saves show no prompt.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Drareno.DRADARIO.SalesOrderDefaultCarriage;
using Sage.Accounting.SOP;
using Xunit;

namespace Tests
{
    /// <summary>The settings form (A1) and its price bands tab (A2), as the host creates it.</summary>
    public class AddonSettingsTests
    {
        /// <summary>
        /// Clicks save and requires that the only box shown is the update confirmation, answered
        /// OK; any other or extra box fails the test.
        /// </summary>
        static void SaveForm(SettingsForm form) =>
            Assert.Equal(new[] { "Settings have been updated." }, Ui.Answer(() => Ui.Click(form, "saveButton"), "OK"));

        [Fact]
        public void SavedSettingsAreReadBack()
        {
            using (var company = new StandInCompany())
            {
                var form = new SettingsForm();
                form.Show();
                Ui.Type(form, "overrideCheckBox", c => ((CheckBox)c).Checked = true);
                Ui.Type(form, "amountTextBox", c => c.Text = "50.00");
                Ui.Type(form, "chargeCodeLookup", c => ((ComboBox)c).SelectedItem = ((ComboBox)c).Items.Cast<SOPAdditionalCharge>().Single(x => x.Code == "Carriage"));
                SaveForm(form);
                // A successful save closes and disposes the form.
                Assert.True(form.IsDisposed);

                var setting = new DRADARIOSettings().First;
                Assert.True(setting.ApplyCarriageCharge);
                Assert.Equal(50.00M, setting.MinimumOrderTotal);
                Assert.Equal("Carriage", setting.CarriageCharge.Code);
            }
        }

        [Fact]
        public void ReopenedFormShowsTheSavedRowAndEditsIt()
        {
            using (var company = new StandInCompany())
            {
                // The reopened form shows the stored values, the amount as 50.00; saving 60.00
                // updates that row, and Single confirms no second row was added.
                AddonOrderTests.SaveSettings();
                var form = new SettingsForm();
                form.Show();
                Assert.True(Ui.Find<CheckBox>(form, "overrideCheckBox").Checked);
                Assert.Equal("50.00", Ui.Find<TextBox>(form, "amountTextBox").Text);
                Assert.Equal("Carriage", Ui.Find<ComboBox>(form, "chargeCodeLookup").Text);
                Ui.Type(form, "amountTextBox", c => c.Text = "60.00");
                SaveForm(form);
                Assert.Equal("60.00", company.Rows("DRADARIOSetting").Single().Attribute("MinimumOrderTotal").Value);
            }
        }

        [Fact]
        public void DisabledAddonClosesTheFormAndLeavesSavesAlone()
        {
            using (var company = new StandInCompany())
            {
                AddonOrderTests.SaveSettings();
                // With every ControlPanelAddon element removed, the form builds no tabControl and
                // an order saves with no message.
                company.Edit(data => data.Root.Elements("ControlPanelAddon").Remove());
                var form = new SettingsForm();
                Assert.Empty(form.Controls.Find("tabControl", true));

                var order = Sage200Host.Host.BuildOrder("ABE001", "AAA001:1");
                bool saved = false;
                Assert.Empty(Ui.Answer(() => saved = Sage200Host.Host.Save(Sage200Host.Host.OrderForm("SOPOrderProcessingWizardForm", order), order)));
                Assert.True(saved);
            }
        }

        [Fact]
        public void PriceBandsAreAddedByCodeAndRemoved()
        {
            using (var company = new StandInCompany())
            {
                var form = new SettingsForm();
                form.Show();
                // Tab 1 holds the price band list, which starts with STANDARD alone.
                Ui.Find<TabControl>(form, "tabControl").SelectedIndex = 1;
                var list = Ui.Find<ListView>(form, "priceBandsList");
                string[] Listed() => list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                Assert.Equal(new[] { "STANDARD" }, Listed());

                Ui.Type(form, "priceBandLookup", c => c.Text = "WEB");
                Assert.Empty(Ui.Answer(() => Ui.Click(form, "addButton")));
                Assert.Equal(new[] { "STANDARD", "WEB" }, Listed());
                Assert.Equal("Web shop prices", list.Items[1].SubItems[1].Text);

                // Remove acts on the focused item, hence the focus calls; WEB stays stored with
                // Active false rather than being deleted.
                list.Focus();
                list.Items[1].Focused = true;
                Ui.Click(form, "removeButton");
                Assert.Equal(new[] { "STANDARD" }, Listed());
                Assert.Equal("false", company.Rows("PriceBand").Single(r => r.Attribute("Name").Value == "WEB").Attribute("Active").Value);

                // An unknown code is refused with one message and leaves the list unchanged; an
                // empty code is ignored silently.
                Ui.Type(form, "priceBandLookup", c => c.Text = "NOPE");
                Assert.Equal(new[] { "This price band could not be found, have you created it through the Price Bands setup?" },
                    Ui.Answer(() => Ui.Click(form, "addButton"), "OK"));
                Assert.Equal(new[] { "STANDARD" }, Listed());
                Ui.Type(form, "priceBandLookup", c => c.Text = "");
                Assert.Empty(Ui.Answer(() => Ui.Click(form, "addButton")));
                form.Close();
            }
        }
    }
}
