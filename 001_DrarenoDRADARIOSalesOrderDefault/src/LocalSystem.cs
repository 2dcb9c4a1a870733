/*
 * Constants only, with no logic: one price band field name and eight user messages, of which
 * CalcualteError and ErrorAssignCharge end with a colon and a space so that further text can be
 * joined on.
 */
namespace Drareno.DRADARIO.SalesOrderDefaultCarriage
{
    /// <summary>
    /// The messages that CarriageChargeHelper reports, and the price band field that marks bands
    /// without carriage.
    /// </summary>
    public static class LocalSystem
    {
        public const string PriceBandsNoCharges = "NoCarriage";
        public const string DefaultNotFound = "No carriage settings were found. Save them in the settings form first.";
        public const string NoPriceBandFound = "The carriage charge in the settings could not be found.";
        public const string NoChargesAllowed = "The customer's price band does not allow carriage charges.";
        public const string Success = "The carriage charge has been added to the order.";
        public const string CalcualteError = "The order totals could not be calculated: ";
        /// <summary>
        /// Gives the reason that no carriage applies, whereas NoChargesApplied states the outcome
        /// without a reason.
        /// </summary>
        public const string CarriageNotApplicable = "The order total meets the minimum order total, so no carriage charge applies.";
        public const string NoChargesApplied = "No carriage charge has been applied.";
        public const string ErrorAssignCharge = "The carriage charge could not be added: ";
    }
}
