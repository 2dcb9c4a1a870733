using System.Linq;
using System.Windows.Forms;
using Drareno.DRADARIO.SalesOrderDefaultCarriage;
using Sage.Accounting.SOP;
using Xunit;

namespace Tests
{
    public class AddonSettingsTests
    {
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
                var seen = Ui.Answer(() => Ui.Click(form, "saveButton"), "OK");
                Assert.Equal(new[] { "Settings have been updated." }, seen);
                var setting = new DRADARIOSettings().First;
                Assert.True(setting.ApplyCarriageCharge);
                Assert.Equal(50.00M, setting.MinimumOrderTotal);
                Assert.Equal("Carriage", setting.CarriageCharge.Code);
            }
        }
    }
}
