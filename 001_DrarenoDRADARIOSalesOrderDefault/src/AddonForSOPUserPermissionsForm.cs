/*
 * Adds a "Carriage charge remove permission" check box to the SOP user permissions form when the
 * add-on is enabled and the amendability licence is held. The box is placed below the lowest
 * control in the check box panel and bound to the AdminAccess field of the permission record
 * behind the existing AdminAccess check box. The order form add-on reads that field to let a user
 * decline carriage without the save being cancelled.
 */
using System.Drawing;
using System.Windows.Forms;
using Sage.Accounting.SOP;
using Sage.Common.Amendability;
using Sage.Common.Controls;
using Sage.Common.Data;
using Sage.Common.Syndication;
using Sage.ObjectStore;
using Sage.Services.Core.ServiceModel;


namespace Drareno.DRADARIO.SalesOrderDefaultCarriage
{
    public class AddonForSOPUserPermissionsForm
    {
        private readonly AmendableForm _form;
        private Sage.Common.Controls.CheckBox _checkBox;

        public AddonForSOPUserPermissionsForm(AmendableForm aForm)
        {
            _form = aForm;
            if (Drareno.ControlPanel.AddonHelper.IsEnabled(this.GetType().Namespace, ModuleType.SalesOrderProcessing))
                AddCheckBox();

        }

        void AddCheckBox()
        {
            // Without the SYSAMENDABILITY licence the form is left unchanged.
            if (Sage.Data.Common.Entity.Instance.IsLicensed("SYSAMENDABILITY"))
                AddLicensedCheckBox();
        }

        /// <summary>
        /// The part of AddCheckBox that runs behind the licence check.
        /// </summary>
        void AddLicensedCheckBox()
        {
                AmendableControl control = _form.FindControlByName("groupBox2");
                Sage.Common.Controls.CheckBox dbCheckBox = (Sage.Common.Controls.CheckBox)_form.FindControlByName("AdminAccessCheckBox").UnderlyingControl;
                AmendableControl ctlPanel = _form.FindControlByName("checkboxFlowLayoutPanel");
                // The permission record comes from the first data binding of the existing
                // AdminAccess check box, so the new box edits the same record.
                SOPUserPermission permission = (SOPUserPermission)dbCheckBox.DataBindings[0].DataSource;

                //calculate last control's bottom edge
                int controlBottom = 0;
                // Example: panel controls ending at 40 and 62 give 62, so the new box's top is set
                // to 68.
                foreach (AmendableControl c in ctlPanel.Controls)
                {
                    if (c.Bottom > controlBottom)
                        controlBottom = c.Bottom;
                }
                int checkBoxIndex = ctlPanel.Controls.Add("Carriage Charge Remove", typeof(Sage.Common.Controls.CheckBox).FullName);
                AmendableControl aControl = ctlPanel.Controls[checkBoxIndex];
                _checkBox = (Sage.Common.Controls.CheckBox)aControl.UnderlyingControl;

                _checkBox.Text = "Carriage charge remove permission";
                _checkBox.Left = 10;
                _checkBox.Top = controlBottom + 6;
                _checkBox.Size = new Size(225, 15);

                //set Form, group and flow control's sizes.
                _form.Height += 10;
                control.Height += 10;
                ctlPanel.Height += 10;

                _checkBox.DataBindings.Add("Checked", permission, "AdminAccess");
        }
    }
}
