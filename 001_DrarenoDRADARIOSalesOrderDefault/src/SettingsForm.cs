/*
 * A settings dialog for an add-on: it edits one stored settings record (the transport charge
 * override, amount and charge code) and controls which price bands are active. The constructor
 * builds the controls only when the add-on is enabled. It then loads or creates the settings
 * record, binds three controls to it, and fills the price band list with active bands. Save
 * persists the record and the customers object, then applies the queued price band changes. The
 * Add and Remove buttons write price band changes straight away rather than waiting for Save.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sage.Accounting.SalesLedger;
using Sage.ObjectStore;
using Sage.Accounting.PriceBook;
using Drareno.ControlPanel;

namespace Drareno.DRADARIO.SalesOrderDefaultCarriage
{
    public class SettingsForm : Sage.MMS.FinancialsDataForm
    {
        /// <summary>
        /// Either the first stored settings record or a new unsaved one when none exist. The bound
        /// controls write into it directly, and Save persists it.
        /// </summary>
        private DRADARIOSetting setting;
        private Customers customers;
        private PriceBands priceBands;
        /// <summary>
        /// Maps a price band code to the Active value that Save writes for that band.
        /// </summary>
        private Dictionary<string, bool> priceBandChanges;

        private System.ComponentModel.IContainer components;
        private Sage.Common.Controls.ButtonPanel formButtonPanel;
        private Sage.Common.Controls.Button saveButton;
        private Sage.Common.Controls.Button closeButton;
        private Sage.ObjectStore.Controls.GridColumn gridColumn1;
        private Sage.ObjectStore.Controls.GridColumn gridColumn2;
        private Sage.ObjectStore.Controls.GridColumn gridColumn4;
        private Sage.ObjectStore.Controls.GridColumn gridColumn3;
        private Sage.Common.Controls.TabControl tabControl;
        private Sage.MMS.Controls.MMSTabPage generalTabPage;
        private Sage.Common.Controls.GroupBox transportGroupBox;
        private Sage.MMS.Controls.ChargeCodesLookup chargeCodeLookup;
        private Sage.ObjectStore.Controls.NumberTextBox amountTextBox;
        private Sage.Common.Controls.Label chargeCodeLabel;
        private Sage.Common.Controls.Label amountLabel;
        private Sage.Common.Controls.CheckBox overrideCheckBox;
        private Sage.MMS.Controls.MMSTabPage priceBandsTabPage;
        private Sage.Common.Controls.GroupBox activePriceBandsGroupBox;
        private Sage.Common.Controls.List priceBandsList;
        private Sage.Common.Controls.ListColumn priceBandNameColumn;
        private Sage.Common.Controls.ListColumn priceBandDescriptionColumn;
        private Sage.Common.Controls.ButtonPanel priceBandsButtonPanel;
        private Sage.Common.Controls.Button removeButton;
        private Sage.Common.Controls.GroupBox addPriceBandGroupBox;
        private Sage.MMS.Controls.PriceBandLookup priceBandLookup;
        private Sage.Common.Controls.Button addButton;
        private Sage.Common.Controls.Label priceBandLabel;

        public SettingsForm()
        {
            // When the add-on is disabled, no controls are created and Close runs from inside the
            // constructor, so every field stays null.
            if (AddonHelper.IsEnabled(ModuleName2.DRADARIO01, ModuleType.Commercials))
            {
                InitializeComponent();

                // setupData must run before dataBindTheForm because the bindings need setting. If
                // setupData throws, setting may be null and the binding error is only shown in a
                // message box.
                setupData();

                dataBindTheForm();

                // The collection is filtered to active bands before it becomes the list's data
                // source. The Add, Remove and Save handlers re-query this same object.
                priceBands = new PriceBands();
                refreshPriceBands();
                priceBandsList.DataSource = priceBands;

                priceBandChanges = new Dictionary<string, bool>();
            }
            else
            {
                Close();
            }
        }

        private void setupData()
        {
            try
            {
                DRADARIOSettings settings = new DRADARIOSettings();

                // Only one settings record is used. With none stored, a new one is created and is
                // first written by Save.
                if (settings.IsEmpty)
                {
                    setting = new DRADARIOSetting();
                }
                else
                {
                    setting = settings.First;
                }

                customers = CustomersFactory.Factory.CreateNew();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Solution Desk Extension");
            }
        }

        private void dataBindTheForm()
        {
            try
            {
                // Binding Checked can change the check state, which raises
                // overrideCheckBox_CheckedChanged and enables or disables the other two inputs.
                overrideCheckBox.DataBindings.Add("Checked", setting, "ApplyCarriageCharge");
                amountTextBox.DataBindings.Add("Value", setting, "MinimumOrderTotal");
                chargeCodeLookup.DataBindings.Add("ChargeCode", setting, "CarriageCharge");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Solution Desk Extension");
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            try
            {
                setting.Update();
                customers.Update();

                // Each entry re-queries the shared collection by code and updates only the first
                // match. A code that matches nothing is skipped without a message.
                foreach (KeyValuePair<string, bool> pair in priceBandChanges)
                {
                    priceBands.Query.Filters.Clear();
                    priceBands.Query.Filters.Add(new Filter(Meta.Code, pair.Key));
                    priceBands.Find();

                    if (!priceBands.IsEmpty)
                    {
                        priceBands.First.Fields["Active"].Value = pair.Value;
                        priceBands.Update();
                    }
                }

                // The form closes only after every update succeeds. On an exception it stays open
                // and shows the message.
                MessageBox.Show("Settings have been updated.", "Settings have been updated.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Solution Desk Extension");
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Solution Desk Extension");
            }
        }

        private void overrideCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Both inputs start disabled in InitializeComponent, so this handler is what
                // enables them whenever Checked turns true.
                if (overrideCheckBox.Checked == true)
                {
                    amountTextBox.Enabled = true;
                    chargeCodeLookup.Enabled = true;
                }
                else
                {
                    amountTextBox.Enabled = false;
                    chargeCodeLookup.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Drareno.DRADARIO.SalesOrderDefaultCarriage");
            }
        }

        private void refreshPriceBands()
        {
            // The filters are cleared first because the Add and Save handlers leave a code filter
            // on the same collection, and the filters would otherwise combine.
            priceBands.Query.Filters.Clear();
            priceBands.Query.Filters.Add(new Filter("Active", true));
            priceBands.Find();
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            // An empty lookup does nothing. For an entered code the first matching band is set
            // active and saved at once.
            if (priceBandLookup.Text != string.Empty)
            {
                priceBands.Query.Filters.Clear();
                priceBands.Query.Filters.Add(new Filter(Meta.Code, priceBandLookup.Text));
                priceBands.Find();

                if (!(priceBands.IsEmpty))
                {
                    priceBands.First.Fields["Active"].Value = true;
                    priceBands.Update();
                    // The refresh is needed because the collection, which is also the list's data
                    // source, now holds only the looked-up band.
                    refreshPriceBands();
                }
                else
                {
                    MessageBox.Show("This price band could not be found, have you created it through the Price Bands setup?", "This price band could not be found.");
                    // Refreshing here restores the active list after the failed code query emptied
                    // the collection.
                    refreshPriceBands();
                }
            }
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            // With no focused row there is nothing to deactivate.
            if (priceBandsList.FocusedItem == null)
            {
                return;
            }

            // The band is deactivated and saved at once. Closing without Save does not undo this.
            PriceBand priceBand = (PriceBand)priceBandsList.FocusedItem.DataSource;
            priceBand.Fields["Active"].Value = false;
            priceBand.Update();

            refreshPriceBands();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the two tabs. The amount and charge code inputs start disabled, and the price
        /// band lookup lists inactive bands too, so they can be added.
        /// </summary>
        private void InitializeComponent()
        {
            this.formButtonPanel = new Sage.Common.Controls.ButtonPanel();
            this.saveButton = new Sage.Common.Controls.Button();
            this.closeButton = new Sage.Common.Controls.Button();
            this.gridColumn1 = new Sage.ObjectStore.Controls.GridColumn();
            this.gridColumn2 = new Sage.ObjectStore.Controls.GridColumn();
            this.gridColumn3 = new Sage.ObjectStore.Controls.GridColumn();
            this.gridColumn4 = new Sage.ObjectStore.Controls.GridColumn();
            this.generalTabPage = new Sage.MMS.Controls.MMSTabPage();
            this.transportGroupBox = new Sage.Common.Controls.GroupBox();
            this.chargeCodeLookup = new Sage.MMS.Controls.ChargeCodesLookup();
            this.amountTextBox = new Sage.ObjectStore.Controls.NumberTextBox();
            this.chargeCodeLabel = new Sage.Common.Controls.Label();
            this.amountLabel = new Sage.Common.Controls.Label();
            this.overrideCheckBox = new Sage.Common.Controls.CheckBox();
            this.tabControl = new Sage.Common.Controls.TabControl();
            this.priceBandsTabPage = new Sage.MMS.Controls.MMSTabPage();
            this.activePriceBandsGroupBox = new Sage.Common.Controls.GroupBox();
            this.priceBandsList = new Sage.Common.Controls.List();
            this.priceBandNameColumn = new Sage.Common.Controls.ListColumn();
            this.priceBandDescriptionColumn = new Sage.Common.Controls.ListColumn();
            this.priceBandsButtonPanel = new Sage.Common.Controls.ButtonPanel();
            this.removeButton = new Sage.Common.Controls.Button();
            this.addPriceBandGroupBox = new Sage.Common.Controls.GroupBox();
            this.priceBandLookup = new Sage.MMS.Controls.PriceBandLookup();
            this.addButton = new Sage.Common.Controls.Button();
            this.priceBandLabel = new Sage.Common.Controls.Label();
            ((System.ComponentModel.ISupportInitialize)(this.buttonPanel)).BeginInit();
            this.buttonPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.panelContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.formButtonPanel)).BeginInit();
            this.formButtonPanel.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            this.transportGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chargeCodeLookup)).BeginInit();
            this.tabControl.SuspendLayout();
            this.priceBandsTabPage.SuspendLayout();
            this.activePriceBandsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.priceBandsList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.priceBandsButtonPanel)).BeginInit();
            this.priceBandsButtonPanel.SuspendLayout();
            this.addPriceBandGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.priceBandLookup)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.formButtonPanel);
            this.buttonPanel.Location = new System.Drawing.Point(0, 415);
            this.buttonPanel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.buttonPanel.Padding = new System.Windows.Forms.Padding(13, 13, 13, 13);
            this.buttonPanel.Size = new System.Drawing.Size(663, 56);
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.tabControl);
            this.mainPanel.Location = new System.Drawing.Point(0, 13);
            this.mainPanel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.mainPanel.Padding = new System.Windows.Forms.Padding(13, 0, 13, 13);
            this.mainPanel.Size = new System.Drawing.Size(663, 401);
            // 
            // panelContent
            // 
            this.panelContent.Location = new System.Drawing.Point(5, 83);
            this.panelContent.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panelContent.Padding = new System.Windows.Forms.Padding(0, 13, 0, 0);
            this.panelContent.Size = new System.Drawing.Size(663, 471);
            // 
            // discoverabilityPanel
            // 
            this.discoverabilityPanel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.discoverabilityPanel.Padding = new System.Windows.Forms.Padding(0, 11, 13, 11);
            this.discoverabilityPanel.Size = new System.Drawing.Size(663, 48);
            // 
            // formButtonPanel
            // 
            this.formButtonPanel.Controls.Add(this.saveButton);
            this.formButtonPanel.Controls.Add(this.closeButton);
            this.formButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.formButtonPanel.Location = new System.Drawing.Point(13, 13);
            this.formButtonPanel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.formButtonPanel.Name = "formButtonPanel";
            this.formButtonPanel.Orientation = Sage.Common.Controls.ButtonPanelOrientation.Horizontal;
            this.formButtonPanel.Size = new System.Drawing.Size(637, 30);
            this.formButtonPanel.TabIndex = 0;
            // 
            // saveButton
            // 
            this.saveButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.saveButton.Location = new System.Drawing.Point(0, 0);
            this.saveButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 30);
            this.saveButton.TabIndex = 0;
            this.saveButton.Text = "Save";
            this.saveButton.ToolTipText = "Save the settings";
            this.saveButton.Type = Sage.Common.Controls.ButtonType.Save;
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Alignment = Sage.Common.Controls.ButtonAlignmentInContainer.Right;
            this.closeButton.ControlAlignment = Sage.Common.Controls.ControlAlignmentInContainer.Right;
            this.closeButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.closeButton.Location = new System.Drawing.Point(562, 0);
            this.closeButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 30);
            this.closeButton.TabIndex = 1;
            this.closeButton.Text = "Close";
            this.closeButton.ToolTipText = "Close the settings";
            this.closeButton.Type = Sage.Common.Controls.ButtonType.Close;
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // gridColumn1
            // 
            this.gridColumn1.Caption = "Account";
            this.gridColumn1.DisplayMember = "Reference";
            this.gridColumn1.IgnoreTotalTheming = false;
            this.gridColumn1.SavedMementoName = "Account";
            this.gridColumn1.TotalBackColor = System.Drawing.Color.FromArgb(207, 233, 207);
            this.gridColumn1.TotalForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.gridColumn1.Width = 80;
            // 
            // gridColumn2
            // 
            this.gridColumn2.AutoSize = true;
            this.gridColumn2.Caption = "Name";
            this.gridColumn2.DisplayMember = Meta.Code;
            this.gridColumn2.IgnoreTotalTheming = false;
            this.gridColumn2.SavedMementoName = Meta.Code;
            this.gridColumn2.TotalBackColor = System.Drawing.Color.FromArgb(207, 233, 207);
            this.gridColumn2.TotalForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.gridColumn2.Width = 200;
            // 
            // gridColumn3
            // 
            this.gridColumn3.Alignment = Sage.Common.Controls.CaptionAlignment.Center;
            this.gridColumn3.Caption = "Selected";
            this.gridColumn3.ContentAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.gridColumn3.ControlMember = "Checked";
            this.gridColumn3.DisplayMember = "IsSelected";
            this.gridColumn3.IgnoreTotalTheming = false;
            this.gridColumn3.SavedMementoName = "Selected";
            this.gridColumn3.TotalBackColor = System.Drawing.Color.FromArgb(207, 233, 207);
            this.gridColumn3.TotalForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.gridColumn3.Width = 65;
            // 
            // gridColumn4
            // 
            this.gridColumn4.Alignment = Sage.Common.Controls.CaptionAlignment.Center;
            this.gridColumn4.Caption = "Default";
            this.gridColumn4.ContentAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.gridColumn4.ControlMember = "Checked";
            this.gridColumn4.DisplayMember = "IsDefault";
            this.gridColumn4.IgnoreTotalTheming = false;
            this.gridColumn4.SavedMementoName = "Default";
            this.gridColumn4.TotalBackColor = System.Drawing.Color.FromArgb(207, 233, 207);
            this.gridColumn4.TotalForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.gridColumn4.Width = 65;
            // 
            // generalTabPage
            // 
            this.generalTabPage.BackColor = System.Drawing.SystemColors.Control;
            this.generalTabPage.Controls.Add(this.transportGroupBox);
            this.generalTabPage.Location = new System.Drawing.Point(4, 26);
            this.generalTabPage.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.generalTabPage.Name = "generalTabPage";
            this.generalTabPage.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.generalTabPage.Size = new System.Drawing.Size(629, 358);
            this.generalTabPage.TabIndex = 0;
            this.generalTabPage.Text = "General";
            // 
            // transportGroupBox
            // 
            this.transportGroupBox.Controls.Add(this.chargeCodeLookup);
            this.transportGroupBox.Controls.Add(this.amountTextBox);
            this.transportGroupBox.Controls.Add(this.chargeCodeLabel);
            this.transportGroupBox.Controls.Add(this.amountLabel);
            this.transportGroupBox.Controls.Add(this.overrideCheckBox);
            this.transportGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.transportGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.transportGroupBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.transportGroupBox.IgnoreTextFormatting = false;
            this.transportGroupBox.Location = new System.Drawing.Point(4, 3);
            this.transportGroupBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.transportGroupBox.Name = "transportGroupBox";
            this.transportGroupBox.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.transportGroupBox.Size = new System.Drawing.Size(621, 352);
            this.transportGroupBox.TabIndex = 1;
            this.transportGroupBox.TabStop = false;
            this.transportGroupBox.Text = "Transport Charge";
            // 
            // chargeCodeLookup
            // 
            this.chargeCodeLookup.AllowSinglePartialMatch = true;
            this.chargeCodeLookup.BackColor = System.Drawing.SystemColors.Window;
            this.chargeCodeLookup.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.chargeCodeLookup.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal;
            this.chargeCodeLookup.ChargeCodeSource = Sage.MMS.Controls.ChargeCodeSourceEnum.SOP;
            this.chargeCodeLookup.DisplayMember = "Name";
            this.chargeCodeLookup.Enabled = false;
            this.chargeCodeLookup.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chargeCodeLookup.Location = new System.Drawing.Point(307, 120);
            this.chargeCodeLookup.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.chargeCodeLookup.MaxLength = 32767;
            this.chargeCodeLookup.Name = "chargeCodeLookup";
            this.chargeCodeLookup.ReadOnly = true;
            this.chargeCodeLookup.ShowHeader = false;
            this.chargeCodeLookup.Size = new System.Drawing.Size(217, 24);
            this.chargeCodeLookup.TabIndex = 7;
            this.chargeCodeLookup.Tooltip = "";
            this.chargeCodeLookup.Value = null;
            // 
            // amountTextBox
            // 
            this.amountTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.amountTextBox.Enabled = false;
            this.amountTextBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.amountTextBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.amountTextBox.Location = new System.Drawing.Point(307, 76);
            this.amountTextBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.amountTextBox.Name = "amountTextBox";
            this.amountTextBox.Size = new System.Drawing.Size(104, 24);
            this.amountTextBox.TabIndex = 8;
            // 
            // chargeCodeLabel
            // 
            this.chargeCodeLabel.AssociatedHorizontalControl = this.chargeCodeLookup;
            this.chargeCodeLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chargeCodeLabel.IgnoreTextFormatting = false;
            this.chargeCodeLabel.Location = new System.Drawing.Point(40, 123);
            this.chargeCodeLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.chargeCodeLabel.Name = "chargeCodeLabel";
            this.chargeCodeLabel.Size = new System.Drawing.Size(147, 17);
            this.chargeCodeLabel.TabIndex = 6;
            this.chargeCodeLabel.Text = "Charge code:";
            this.chargeCodeLabel.ToolTip = "";
            // 
            // amountLabel
            // 
            this.amountLabel.AssociatedHorizontalControl = this.amountTextBox;
            this.amountLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.amountLabel.IgnoreTextFormatting = false;
            this.amountLabel.Location = new System.Drawing.Point(40, 79);
            this.amountLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.amountLabel.Name = "amountLabel";
            this.amountLabel.Size = new System.Drawing.Size(244, 17);
            this.amountLabel.TabIndex = 5;
            this.amountLabel.Text = "Transport charge amount:";
            this.amountLabel.ToolTip = "";
            // 
            // overrideCheckBox
            // 
            this.overrideCheckBox.AutoSize = true;
            this.overrideCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.overrideCheckBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.overrideCheckBox.Location = new System.Drawing.Point(44, 32);
            this.overrideCheckBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.overrideCheckBox.Name = "overrideCheckBox";
            this.overrideCheckBox.Size = new System.Drawing.Size(175, 22);
            this.overrideCheckBox.TabIndex = 4;
            this.overrideCheckBox.Text = "Override transport charge";
            this.overrideCheckBox.UseVisualStyleBackColor = true;
            this.overrideCheckBox.CheckedChanged += new System.EventHandler(this.overrideCheckBox_CheckedChanged);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.generalTabPage);
            this.tabControl.Controls.Add(this.priceBandsTabPage);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl.Location = new System.Drawing.Point(13, 0);
            this.tabControl.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(637, 388);
            this.tabControl.TabIndex = 2;
            // 
            // priceBandsTabPage
            // 
            this.priceBandsTabPage.BackColor = System.Drawing.SystemColors.Control;
            this.priceBandsTabPage.Controls.Add(this.activePriceBandsGroupBox);
            this.priceBandsTabPage.Controls.Add(this.addPriceBandGroupBox);
            this.priceBandsTabPage.Location = new System.Drawing.Point(4, 26);
            this.priceBandsTabPage.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.priceBandsTabPage.Name = "priceBandsTabPage";
            this.priceBandsTabPage.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.priceBandsTabPage.Size = new System.Drawing.Size(453, 170);
            this.priceBandsTabPage.TabIndex = 1;
            this.priceBandsTabPage.Text = "Price Bands";
            // 
            // activePriceBandsGroupBox
            // 
            this.activePriceBandsGroupBox.Controls.Add(this.priceBandsList);
            this.activePriceBandsGroupBox.Controls.Add(this.priceBandsButtonPanel);
            this.activePriceBandsGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.activePriceBandsGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.activePriceBandsGroupBox.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.activePriceBandsGroupBox.IgnoreTextFormatting = false;
            this.activePriceBandsGroupBox.Location = new System.Drawing.Point(4, 83);
            this.activePriceBandsGroupBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.activePriceBandsGroupBox.Name = "activePriceBandsGroupBox";
            this.activePriceBandsGroupBox.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.activePriceBandsGroupBox.Size = new System.Drawing.Size(445, 84);
            this.activePriceBandsGroupBox.TabIndex = 14;
            this.activePriceBandsGroupBox.TabStop = false;
            this.activePriceBandsGroupBox.Text = "Active Price Bands";
            // 
            // priceBandsList
            // 
            this.priceBandsList.AllowSort = true;
            this.priceBandsList.BackColor = System.Drawing.SystemColors.Window;
            this.priceBandsList.CardWidth = 300;
            this.priceBandsList.CheckedDisplayMember = null;
            this.priceBandsList.ChildMember = null;
            this.priceBandsList.Columns.AddRange(new Sage.Common.Controls.ListColumn[] {
                this.priceBandNameColumn,
                this.priceBandDescriptionColumn});
            this.priceBandsList.CustomContextMenu = null;
            this.priceBandsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.priceBandsList.FaintHighlightColor = System.Drawing.Color.FromArgb(207, 233, 207);
            this.priceBandsList.GroupMember = null;
            this.priceBandsList.ListPresenter = null;
            this.priceBandsList.Location = new System.Drawing.Point(4, 19);
            this.priceBandsList.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.priceBandsList.Name = "priceBandsList";
            this.priceBandsList.SelectedBackColor = System.Drawing.Color.FromArgb(64, 159, 139);
            this.priceBandsList.SelectedForeColor = System.Drawing.Color.Black;
            this.priceBandsList.Size = new System.Drawing.Size(437, 26);
            this.priceBandsList.TabIndex = 6;
            this.priceBandsList.TotalText = "Total";
            // 
            // priceBandNameColumn
            // 
            this.priceBandNameColumn.Caption = "Name";
            this.priceBandNameColumn.DisplayMember = Meta.Code;
            this.priceBandNameColumn.IgnoreTotalTheming = false;
            this.priceBandNameColumn.SavedMementoName = "Name";
            this.priceBandNameColumn.TotalBackColor = System.Drawing.Color.FromArgb(207, 233, 207);
            this.priceBandNameColumn.TotalForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            // 
            // priceBandDescriptionColumn
            // 
            this.priceBandDescriptionColumn.Caption = "Description";
            this.priceBandDescriptionColumn.DisplayMember = "Description";
            this.priceBandDescriptionColumn.IgnoreTotalTheming = false;
            this.priceBandDescriptionColumn.SavedMementoName = "Description";
            this.priceBandDescriptionColumn.TotalBackColor = System.Drawing.Color.FromArgb(207, 233, 207);
            this.priceBandDescriptionColumn.TotalForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            // 
            // priceBandsButtonPanel
            // 
            this.priceBandsButtonPanel.Controls.Add(this.removeButton);
            this.priceBandsButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.priceBandsButtonPanel.Location = new System.Drawing.Point(4, 45);
            this.priceBandsButtonPanel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.priceBandsButtonPanel.Name = "priceBandsButtonPanel";
            this.priceBandsButtonPanel.Orientation = Sage.Common.Controls.ButtonPanelOrientation.Horizontal;
            this.priceBandsButtonPanel.Padding = new System.Windows.Forms.Padding(7, 6, 7, 0);
            this.priceBandsButtonPanel.Size = new System.Drawing.Size(437, 36);
            this.priceBandsButtonPanel.TabIndex = 5;
            // 
            // removeButton
            // 
            this.removeButton.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.removeButton.Location = new System.Drawing.Point(7, 6);
            this.removeButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(75, 30);
            this.removeButton.TabIndex = 6;
            this.removeButton.Text = "Remove";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // addPriceBandGroupBox
            // 
            this.addPriceBandGroupBox.Controls.Add(this.priceBandLookup);
            this.addPriceBandGroupBox.Controls.Add(this.addButton);
            this.addPriceBandGroupBox.Controls.Add(this.priceBandLabel);
            this.addPriceBandGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.addPriceBandGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.addPriceBandGroupBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addPriceBandGroupBox.IgnoreTextFormatting = false;
            this.addPriceBandGroupBox.Location = new System.Drawing.Point(4, 3);
            this.addPriceBandGroupBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.addPriceBandGroupBox.Name = "addPriceBandGroupBox";
            this.addPriceBandGroupBox.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.addPriceBandGroupBox.Size = new System.Drawing.Size(445, 80);
            this.addPriceBandGroupBox.TabIndex = 1;
            this.addPriceBandGroupBox.TabStop = false;
            this.addPriceBandGroupBox.Text = "Add Price Band";
            // 
            // priceBandLookup
            // 
            this.priceBandLookup.AllowSinglePartialMatch = true;
            this.priceBandLookup.BackColor = System.Drawing.SystemColors.Window;
            this.priceBandLookup.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.priceBandLookup.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal;
            this.priceBandLookup.DisplayMember = Meta.Code;
            this.priceBandLookup.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceBandLookup.HideInactivePriceBands = false;
            this.priceBandLookup.HideLimitedPriceBands = false;
            this.priceBandLookup.HideUniversalPriceBands = false;
            this.priceBandLookup.Location = new System.Drawing.Point(113, 26);
            this.priceBandLookup.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.priceBandLookup.MaxLength = 64;
            this.priceBandLookup.Name = "priceBandLookup";
            this.priceBandLookup.Size = new System.Drawing.Size(216, 23);
            this.priceBandLookup.TabIndex = 3;
            this.priceBandLookup.Tooltip = "";
            this.priceBandLookup.Value = null;
            // 
            // addButton
            // 
            this.addButton.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addButton.Location = new System.Drawing.Point(357, 26);
            this.addButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(75, 26);
            this.addButton.TabIndex = 7;
            this.addButton.Text = "Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // priceBandLabel
            // 
            this.priceBandLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceBandLabel.IgnoreTextFormatting = false;
            this.priceBandLabel.Location = new System.Drawing.Point(24, 31);
            this.priceBandLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.priceBandLabel.Name = "priceBandLabel";
            this.priceBandLabel.Size = new System.Drawing.Size(77, 17);
            this.priceBandLabel.TabIndex = 6;
            this.priceBandLabel.Text = "Price band:";
            this.priceBandLabel.ToolTip = "";
            // 
            // SettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(673, 559);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(689, 364);
            this.Name = "SettingsForm";
            this.Text = "Settings";
            ((System.ComponentModel.ISupportInitialize)(this.buttonPanel)).EndInit();
            this.buttonPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.panelContent.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.formButtonPanel)).EndInit();
            this.formButtonPanel.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.transportGroupBox.ResumeLayout(false);
            this.transportGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chargeCodeLookup)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.priceBandsTabPage.ResumeLayout(false);
            this.activePriceBandsGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.priceBandsList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.priceBandsButtonPanel)).EndInit();
            this.priceBandsButtonPanel.ResumeLayout(false);
            this.addPriceBandGroupBox.ResumeLayout(false);
            this.addPriceBandGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.priceBandLookup)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
