using System;
using System.Windows.Forms;
using Sage.Accounting.Common;
using Sage.Accounting.OrderProcessing;
using Sage.Accounting.PriceBook;
using Sage.Accounting.SOP;
using Sage.ObjectStore;
using Sage.Common;

namespace Drareno.DRADARIO.SalesOrderDefaultCarriage
{
    /// <summary>
    /// Every outcome, whether applied, skipped or failed, is reported through the message; the
    /// order is always returned.
    /// </summary>
    public static class CarriageChargeHelper
    {
        /// <summary>
        /// Assigns a Carriage charge if the net amount of the sales order is smaller than the one setup on the setting window 
        /// and if the customer's price band allows the the application of additional charges
        /// </summary>
        /// <param name="sopOrderIN">The sales order to apply to the charge to</param>
        /// <param name="message">And out message if something is worng</param>
        /// <returns></returns>
        public static SOPOrder CheckAndApplyCarriageCharge(SOPOrder sopOrderIN, out string message)
        {
            message = string.Empty;

            // The caller's order object is changed in place; the return value is the same
            // instance.
            SOPOrder sopOrderLocal = sopOrderIN;
            var totalLines = 0.00M;

            decimal minimumOrderTotal;

            //Get the parameters
            DRADARIOSettings settings = new DRADARIOSettings();
            DRADARIOSetting setting = null;
            
            // With no settings record there is no minimum or charge to apply, so the order comes
            // back unchanged.
            if (!settings.IsEmpty)
            {
                setting = settings.First;
            }
            else
            {
                message = LocalSystem.DefaultNotFound;
                return sopOrderLocal;
            }
            //Get the value from the settings
            minimumOrderTotal = setting.MinimumOrderTotal;
            //---------------------------------New Object--------------------------------------//
            //Create the new charge line
            SOPAdditionalChargeLine carriageChargeLine = new SOPAdditionalChargeLine();
            //assign the parent order
            carriageChargeLine.SOPOrderReturn = sopOrderLocal;

            //---------------------------------Find Carriage--------------------------------------//
            //Find the Carriage charge
            SOPAdditionalCharges allCharges = new SOPAdditionalCharges();
            allCharges.Query.Filters.Add(new Filter("Code", setting.CarriageCharge.Code));
            // The lookup only confirms that a charge with the configured code exists; the line
            // itself uses setting.CarriageCharge, not the record found here.
            if (allCharges.First == null)
            {
                message = LocalSystem.NoPriceBandFound;
                return sopOrderLocal;
            }
            //---------------------------------Price Band--------------------------------------//
            //Check if the cusotmer has additional charges not allowed through the price band
            if (new PriceBands()[sopOrderLocal.Customer.CustomerAccount.PriceBandID].Fields[LocalSystem
                    .PriceBandsNoCharges]
                .GetBoolean())
            {
                message = LocalSystem.NoChargesAllowed;
                return sopOrderLocal;
            }

            //---------------------------------Get total--------------------------------------//
            //calcualte the total
            foreach (SOPOrderReturnLine line in sopOrderLocal.Lines)
            {
                //Exlcude from the calculation the line if it of type Additional Charge
                if (line.LineType!=LineTypeEnum.EnumLineTypeCharge)
                {
                    // Charge lines are left out, so a carriage line already on the order does not
                    // count towards reaching the minimum.
                    totalLines += line.LineTotalValue;
                }
            }

            // Strict comparison: an order whose non-charge lines total exactly the minimum gets no
            // carriage. A minimum of 0 never adds a charge unless the goods total is negative.
            if (totalLines < minimumOrderTotal)
            {
                try
                {
                    //Assign to the Additional charge line the preconfigured Carriage additional charge
                    SOPAdditionalChargeLine(totalLines, sopOrderLocal, setting, out message);
                    // The helper reports Success only after the line is posted, added and updated;
                    // any other message is passed back without recalculating the order.
                    if (message == LocalSystem.Success)
                    {
                        // Values are recalculated only once the charge line is on the order, so
                        // the order totals include the new carriage.
                        sopOrderLocal.CalculateValues();
                    }
                    else
                    {
                        return sopOrderLocal;
                    }
                }
                catch (Exception ex)
                {
                    message = LocalSystem.CalcualteError + ex.Message;
                    return sopOrderLocal;
                }
            }
            else
            {
                message = LocalSystem.CarriageNotApplicable;
            }
            // Every branch above either sets a message or returns early, so this fallback holds
            // only if a LocalSystem message is itself empty.
            if (message==string.Empty)
            {
                message = LocalSystem.NoChargesApplied;
            }
            return sopOrderLocal;
        }

        /// <summary>
        /// Assign a line of type Additional Chargwe to the sales order object. It will be applied  if the totalOrder value is smaller than the minumunOrderTotal 
        /// </summary>
        /// <param name="totalOrder">The tottal of the order</param>
        /// <param name="order">The sales order object</param>
        /// <param name="setting">The setting object</param>
        /// <param name="message">A message out parameter if something is wrong</param>
        /// <returns></returns>
        private static SOPOrder SOPAdditionalChargeLine(decimal totalOrder, SOPOrder order ,DRADARIOSetting setting, out string message)
        {
            message = string.Empty;
            SOPAdditionalChargeLine newline = new SOPAdditionalChargeLine();
            try
            {
                // The threshold is checked again here against the same setting. If it fails, no
                // line is posted, yet the unposted line is still added and Success is still
                // returned.
                if (totalOrder < setting.MinimumOrderTotal)
                {
                    //assign the parent order
                    newline.SOPOrderReturn = order;
                    //Assign the settings carriage charge
                    newline.StoredCharge = setting.CarriageCharge;
                    //Post the carriage charge
                    newline.Post();
                }
                
            }
            catch (Exception e)
            {
                // A failed post removes the partly created line before the error text is returned,
                // so the order gets no half-built charge line.
                newline.Delete();
                message = LocalSystem.ErrorAssignCharge + e.Message;
                return order;
            }
            //Add the additional charge line to the Sales order
            order.Lines.Add(newline);
            newline.Update();
            message = LocalSystem.Success;
            return order;
        }
    }
}
