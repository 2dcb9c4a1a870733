/*
 * Enforces a carriage charge when a sales order is saved, as long as the add-on is enabled and a
 * settings row exists. The constructor loads the first settings row and only then hooks the form's
 * BeginSave and EndSave. On BeginSave, AddCarriageCharge checks the order's charge lines against
 * the configured charge value and may offer to raise them. When the order has no charge lines and
 * its other lines total under the minimum, it offers to add a carriage line through
 * AddCarriageToOrder, and it cancels the save for users without AdminAccess who decline. On
 * EndSave, RemoveCarriageCharge takes the added line off again if the save did not complete, using
 * _order and _carriageLine kept from BeginSave.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sage.Accounting.SOP;
using Sage.Common.Amendability;
using Sage.Common.Data;
using Sage.Common.Syndication;
using Sage.ObjectStore;
using Sage.Services.Core.ServiceModel;

namespace Drareno.DRADARIO.SalesOrderDefaultCarriage
{
    public class AddonForSOPOrderForm
    {
        private readonly AmendableForm _form;
        /// <summary>
        /// First settings row, loaded once in the constructor; when no row exists the handlers are
        /// never attached, so the handlers do not read it as null.
        /// </summary>
        private DRADARIOSetting _setting;
        /// <summary>
        /// Order bound to the form, captured at each BeginSave and reused by RemoveCarriageCharge
        /// at the matching EndSave.
        /// </summary>
        private SOPOrderReturn _order;
        /// <summary>
        /// Line added by AddCarriageToOrder during the current save; cleared at the end of every
        /// EndSave.
        /// </summary>
        private SOPAdditionalChargeLine _carriageLine;
        /// <summary>
        /// Minimum order total, copied from the settings at each BeginSave and shown in the
        /// confirmation messages.
        /// </summary>
        private decimal _min = 0;

        public AddonForSOPOrderForm(AmendableForm aForm)
        {
            _form = aForm;
            // The add-on is switched on per namespace and module; when it is off, no settings are
            // read and no handlers are hooked, so saves go through untouched.
            if (Drareno.ControlPanel.AddonHelper.IsEnabled(this.GetType().Namespace, ModuleType.SalesOrderProcessing))
            {
                // The handlers read _setting, so they are attached only when a settings row was
                // loaded.
                if (LoadSettings())
                    SetHandlers();
            }
        }

        void SetHandlers()
        {
            try
            {
                // BeginSave passes the cancel arguments so AddCarriageCharge can stop the save,
                // and EndSave reports whether the save finished.
                _form.BeginSave += (fSender, fCancelArgs) => this.AddCarriageCharge(fCancelArgs);
                _form.EndSave += fSaved => this.RemoveCarriageCharge(fSaved);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "SetHandlers()");
            }
        }

        /// <summary>
        /// Runs after a save attempt. Only when the save did not complete is the carriage line that
        /// this save added stripped again, on the maintenance and quotation forms only, so a
        /// retried save starts without it.
        /// </summary>
        void RemoveCarriageCharge(bool fSaved)
        {
            // _carriageLine is set only when AddCarriageToOrder added a line in this save's
            // BeginSave, so _order is set whenever it is.
            if (_setting.ApplyCarriageCharge && !fSaved && _carriageLine != null)
            {
                if (_form.Name.Equals("SOPOrderReturnMaintenanceForm")
                    || _form.Name.Equals("SOPQuotationMaintenanceForm"))
                {
                    List<SOPOrderReturnLine> toRemove = new List<SOPOrderReturnLine>();
                    foreach (SOPOrderReturnLine line in _order.Lines)
                    {
                        // Only the line this add-on added is removed; charge lines the user
                        // entered stay.
                        if (line == _carriageLine)
                            toRemove.Add(line);
                    }
                    for (int i = 0; i < toRemove.Count; i++)
                    {
                        _order.Lines.Remove(toRemove[i]);
                        _order.Lines.Update();
                    }
                }
            }
            // Cleared whether or not the save succeeded, so a later failed save only ever removes
            // the line its own BeginSave added.
            _carriageLine = null;
        }

        bool LoadSettings()
        {
            //Attempt to load the settings object for this add-on.
            bool retVal = false;
            try
            {
                var settings = new DRADARIOSettings();
                // An empty settings table leaves retVal false, which keeps the add-on inactive on
                // this form; an exception is shown and also yields false.
                if (!settings.IsEmpty)
                {
                    _setting = settings.First;
                    retVal = true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "LoadSettings()");
            }
            return retVal;
        }

        void AddCarriageCharge(System.ComponentModel.CancelEventArgs fCancelArgs)
        {
            // Skipped when another BeginSave handler has already cancelled the save.
            if (_setting.ApplyCarriageCharge && !fCancelArgs.Cancel)
            {
                int hasCarriage = 0;
                decimal itemsTotal = 0;
                decimal carriageTotal = 0;
                bool priorAccess = false;
                _min = _setting.MinimumOrderTotal;
                // Index 1 of the bound objects is taken as the order being edited;
                // AddCarriageToOrder uses the same index.
                _order = (SOPOrderReturn)_form.BoundObjects[1];
                // Users with AdminAccess may decline the minimum and the added carriage without
                // their save being cancelled.
                if (_order.SOPUserPermission.Fields["AdminAccess"].GetBoolean())
                {
                    priorAccess = true;
                }

                // Scratch line tied to the order but never added to it; it is only used to read
                // the ChargeValue of the configured charge.
                SOPAdditionalChargeLine carriageLine = new SOPAdditionalChargeLine();
                carriageLine.SOPOrderReturn = _order;
                SOPAdditionalCharges carriages = new SOPAdditionalCharges();
                // Looks the configured charge up by its code, whereas AddCarriageToOrder uses the
                // setting's CarriageCharge object directly.
                carriages.Query.Filters.Add(new Filter("Code", _setting.CarriageCharge.Code));
                SOPAdditionalCharge carriage = carriages.First;
                // Only these four form names are handled; on any other form the save proceeds with
                // no checks.
                if (_form.Name.Equals("SOPOrderProcessingWizardForm") || _form.Name.Equals("SOPOrderReturnMaintenanceForm")
                    || _form.Name.Equals("SOPQuotationMaintenanceForm") || _form.Name.Equals("SOPBackOrderForm"))
                {
                    Sage.Accounting.PriceBook.PriceBand band = new Sage.Accounting.PriceBook.PriceBands()[_order.Customer.CustomerAccount.PriceBandID];
                    // Customers whose price band is flagged NoCarriage are exempt: the method
                    // returns and the save is not cancelled.
                    if (band.Fields["NoCarriage"].GetBoolean())
                        return;
                    // The first pass totals every charge line, so the second pass can compare the
                    // combined charge value with the carriage charge, not just each line.
                    foreach (SOPOrderReturnLine line in _order.Lines)
                    {
                        if (line.LineType == Sage.Accounting.OrderProcessing.LineTypeEnum.EnumLineTypeCharge)
                            itemsTotal += line.LineTotalValue;
                    }
                    foreach (SOPOrderReturnLine line in _order.Lines)
                    {
                        if (line.LineType == Sage.Accounting.OrderProcessing.LineTypeEnum.EnumLineTypeCharge)
                        {
                            carriageLine.StoredCharge = carriage;
                            string carriageAmount = string.Format("{0:c}", carriageLine.ChargeValue);
                            if (line.LineTotalValue < carriageLine.ChargeValue && itemsTotal < carriageLine.ChargeValue)
                            {
                                if (MessageBox.Show("The carriage charge applied to an order must be a minimum of " + carriageAmount + ".", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                {
                                    decimal diff = carriageLine.ChargeValue - itemsTotal;
                                    line.LineTotalValue += diff;
                                    itemsTotal += diff;
                                    line.UnitSellingPrice = line.LineTotalValue;
                                    line.Update();
                                    line.Post();
                                    // Recalculates the order totals; suspending and then resuming
                                    // the binding makes the form's controls re-read the order so
                                    // the new values show.
                                    _order.CalculateValues();
                                    _form.UnderlyingControl.BindingContext[_order].SuspendBinding();
                                    _form.UnderlyingControl.BindingContext[_order].ResumeBinding();
                                }
                                else
                                {
                                    // Declining without AdminAccess cancels the save; with
                                    // AdminAccess the line is left as it is.
                                    if (!priorAccess)
                                    {
                                        MessageBox.Show("Please consider getting the carriage charge minimum applied before saving the order: "
                                        + carriageAmount);

                                        fCancelArgs.Cancel = true;
                                    }
                                }
                            }
                            // Counts charge lines, adjusted or not; any charge line stops a new
                            // carriage line from being added below.
                            hasCarriage++;
                        }
                        else
                        {
                            // carriageTotal sums only the non-charge lines, and that sum is what
                            // is compared with the minimum.
                            carriageTotal += line.LineTotalValue;
                        }
                    }
                    string messageQuest = "";
                    // Admins and other users see different wording, but both answer the same
                    // Yes/No question.
                    if (priorAccess)
                    {
                        messageQuest = "Do you want to apply carriage for this order? " + "\r\n" +
                            "If selected - the use of this function may not survive application updates. " + "\r\n" +
                            "Minimum carriage charges should usually be applied and not usually removed." + "\r\n" +
                            "This order is between £0 - £" + _min + ".";
                    }
                    else
                    {
                        messageQuest = "Do you want to apply carriage for this order? " + "\r\n" +
                            "Items not including carriage between £0 - £" + _min +
                            ", used with this function, will not survive application updates.";
                    }
                    //Only add carriage if there isn't one already, and the order total is below the minimum set.
                    if ((hasCarriage < 1 && carriageTotal < _min))
                    {
                        if (MessageBox.Show(messageQuest, "",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
                        {
                            // A user without AdminAccess who answers No has the save cancelled; an
                            // admin's No lets the save proceed without carriage.
                            if (!priorAccess)
                            {
                                fCancelArgs.Cancel = true;
                                return;
                            }
                        }
                        else
                        {
                            try
                            {
                                // If no charge matched the configured code, nothing is added and
                                // the save proceeds.
                                if (carriage != null)
                                {
                                    //Add the carriage charge.
                                    AddCarriageToOrder(carriageTotal);
                                    _order.CalculateValues();
                                    _form.UnderlyingControl.BindingContext[_order].SuspendBinding();
                                    _form.UnderlyingControl.BindingContext[_order].ResumeBinding();
                                }
                            }
                            catch (Exception e)
                            {
                                // Errors while adding are only shown; the save is not cancelled.
                                MessageBox.Show(e.Message, "AddCarriageCharge()");
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Adds the configured carriage line to the form's order when the given non-charge total is
        /// under the minimum, and records it in _carriageLine for RemoveCarriageCharge.
        /// AddCarriageCharge calls it only after checking the same total against the same minimum.
        /// </summary>
        void AddCarriageToOrder(decimal orderLinesTotal)
        {
            if (_setting.ApplyCarriageCharge)
            {
                try
                {
                    bool isCarriageLine = false;
                    SOPOrderReturn order = (SOPOrderReturn)_form.BoundObjects[1];

                    //Determine whether the order total < the minimum order total.
                    if (orderLinesTotal < _setting.MinimumOrderTotal)
                    {
                        if (!isCarriageLine)
                        {
                            //Create and save the new carriage charge.
                            SOPAdditionalChargeLine carriageLine = new SOPAdditionalChargeLine();
                            ((Sage.Accounting.SOP.SOPOrderReturnLine)(carriageLine)).SOPOrderReturn = order;
                            order.Lines.Add(carriageLine);
                            carriageLine.StoredCharge = _setting.CarriageCharge;
                            ((Sage.Accounting.SOP.SOPOrderReturnLine)(carriageLine)).Post();
                            // Recorded only once Post has returned, so EndSave can match this
                            // exact line object in the order's lines.
                            _carriageLine = carriageLine;
                        }
                    }
                    else
                    {
                        if (isCarriageLine == true)
                        {
                            MessageBox.Show("The order total meets\\exceeds the minimum order value." +
                                "\r\n" + "The carriage charge will be removed!",
                            "Carriage Policy",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "AddCarriageToOrder()");
                }
            }
        }
    }
}
