/*
 * Builds and posts sales orders through the Sage 200 SOP objects, most notably from a CSV stream
 * where the first data row supplies the customer, dates, optional delivery address and analysis
 * codes, and every data row adds one stock item line. Create reads the header, checks required
 * columns, and passes each piece of the order to the helper methods on a second SalesOrder
 * instance, which set fields on the shared SOPOrder and post each line as it is added. The order
 * is confirmed and posted only after all rows are read and the comment line is added.
 * AllowableWarnings registrations are made before the assignments that could raise those warnings
 * and are removed afterwards. The remaining helpers set fixed values for free text lines, carriage
 * charges, discounts, payments, invoice printing and project costing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sage.Accounting.CardProcessing;
using Sage.Accounting.CardProcessing.Client;
using Sage.Accounting.Common;
using Sage.Accounting.Common.Exceptions;
using Sage.Accounting.Common.Extensions;
using Sage.Accounting.Exceptions;
using Sage.Accounting.Exceptions.Commercials;
using Sage.Accounting.Exceptions.Common;
using Sage.Accounting.Exceptions.ProjectCosting;
using Sage.Accounting.Financials;
using Sage.Accounting.FinancialsSetup;
using Sage.Accounting.PriceBook;
using Sage.Accounting.ProjectCosting;
using Sage.Accounting.ProjectCosting.Integration;
using Sage.Accounting.ProjectCosting.Views;
using Sage.Accounting.PurchaseLedger;
using Sage.Accounting.Reporting;
using Sage.Accounting.PersistentObjects;
using Sage.Accounting.SalesLedger;
using Sage.Accounting.SOP;
using Sage.Accounting.SOP.Factories;
using Sage.Accounting.Stock;
using Sage.Accounting.Stock.Views;
using Sage.Accounting.TaxModule;
using Sage.Common;
using Sage.Common.Data;
using Sage.ObjectStore;
using System.Linq;
using Sage.Accounting.Exceptions.SalesLedger;
using CsvHelper;
using System.Globalization;
using Sage.Accounting.SOP.Exceptions;
using Sage.Accounting.Stock.Exceptions;
using Sage200_SDK_Orders;

namespace Sage200_SDK_Orders
{
    /// <summary>
    /// Holds no fields, so each method works only on the order, ledger and stock objects passed to
    /// it or fetched inside it.
    /// </summary>
    class SalesOrder : ISalesOrder
    {
        /// <summary>
        /// Creates a fixed sample order for one customer and one stock line, holding a lock on the
        /// order while it is edited, confirmed and posted.
        /// </summary>
        public void CreateSalesOrderTest()
        {
            // These three flags are passed unchanged to both Confirm and Post, so lines are
            // confirmed, stock is reserved and fulfilment is automatic.
            bool confirmLines = true;
            bool applyReserve = true;
            bool autoFulfil = true;

            ActiveLock activeLock = null;

            // Created outside the try so the finally block can use the lock taken on it even after
            // an exception.
            SOPOrder sOPOrder = new SOPOrder();
            try
            {
                SOPLedger sopLedger = SOPLedger.CreateNew();
                sOPOrder.EntryType = SOPOrderEntryTypeEnum.Standard;
                // Blank document number, customer reference and dates make SelectCustomer use
                // today's date for the document date.
                SelectCustomer(sOPOrder, sopLedger, "ABE001", "", "", "", "");
                // The header is saved with Update before Application.Lock is called on it, so the
                // lock is taken on the stored order.
                sOPOrder.Update();

                activeLock = Sage.Accounting.Application.Lock(sOPOrder);

                // Ex21190Exception is allowed only while lines, address, discount and analysis
                // codes are edited, and is removed again before Confirm.
                Sage.Accounting.Application.AllowableWarnings.Add(sOPOrder, typeof(Ex21190Exception));

                // The credit hold warning is allowed only when the current user's SOP permissions
                // say credit holds may be overridden, and this registration is left in place
                // through Confirm and Post.
                if (sOPOrder.SOPUserPermission.OverrideCreditHolds == true)
                {
                    Sage.Accounting.Application.AllowableWarnings.Add(sOPOrder, typeof(Ex20301Exception));
                }

                // Warehouse 1008, unit EACH, quantity 1, price 3 and no discount; allowZeroStock
                // takes its default of false, so the line is added only when that warehouse has
                // free stock above zero.
                AddNonTraceableStandardItemLine(sOPOrder, sopLedger, "AAA001", 1008, "EACH", 1M, 3, 0, 0);
                // Every address field is passed as an empty string, so the delivery address is
                // switched away from the invoice address and its fields are set to blank.
                AmendDeliveryAddress(sOPOrder, "", "", "", "", "", "", "", "");
                ApplyDiscount(sOPOrder);

                // Analysis codes are changed only when the ledger setting permits amending them.
                if (sopLedger.Setting.AmendAnalysisCodes == true)
                {
                    SetAnalysisCodes(sOPOrder);
                }

                // The warning is removed here so that Confirm and Post below no longer treat
                // Ex21190Exception as allowed.
                Sage.Accounting.Application.AllowableWarnings.Delete(sOPOrder, typeof(Ex21190Exception));

                // Confirm runs before Post, and both use the same confirm and reserve flags.
                sOPOrder.Confirm(confirmLines, applyReserve, autoFulfil);
                sOPOrder.Post(confirmLines, applyReserve);

                return;
            }

            catch (Ex20579Exception)
            {
                // An Ex20579Exception thrown anywhere in the try ends the method silently, and the
                // finally block still releases the lock.
                return;
  
            }
            finally
            {
                // activeLock stays null if the failure happened before Lock returned, so nothing
                // is disposed in that case.
                if (activeLock != null)
                {
                    activeLock.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads one order from CSV and returns the posted order's ToString text; allowZeroStock is
        /// passed to every line, and overrideCreditHolds decides whether the credit hold warning is
        /// allowed.
        /// </summary>
        public string Create(StreamReader file, bool allowZeroStock, bool drarenoCustomDev = false, bool overrideCreditHolds = false)
        {
            try
            {
                // These columns must appear in the header row; a missing one throws
                // ArgumentException on the first data row, before the customer is selected.
                List<string> requiredHeaders = new List<string> { "CustomerCode", "ID", "Reference", "Date", "DeliveryDate", "ProductCode", "WarehouseID", "Unit name", "Quantity", "Unit price", "DiscountPercent", "DiscountValue"};
                var reader = new CsvReader(file, CultureInfo.CurrentCulture, false);
                // The first Read plus ReadHeader consume the header row, so the loop below starts
                // at the first data row.
                reader.Read();
                reader.ReadHeader();
                // Header names are matched exactly and with case, for example "Quantity" matches
                // but "quantity" does not.
                var headers = reader.Context.Reader.HeaderRecord.ToList();
                SalesOrder sales = new SalesOrder();
                SOPOrder sOPOrder = new SOPOrder();
                SOPLedger sopLedger = SOPLedger.CreateNew();
                sOPOrder.EntryType = SOPOrderEntryTypeEnum.Standard;
                SOPStandardItemLine sopOrderStandardItemLine = new SOPStandardItemLine();

                // i counts only whether the first data row has been handled; it goes from 0 to 1
                // and never changes again.
                int i = 0;
                string documentComment = "";
                // With a header row but no data rows the loop body never runs, so no header check,
                // customer selection or stock line happens before the comment and posting steps.
                while (reader.Read())
                {
                    // Customer, dates, address and analysis codes come only from the first data
                    // row; those columns on later rows are read as lines only or ignored.
                    if (i == 0)
                    {
                        // first line so check for required headers
                        foreach (string expectedHeader in requiredHeaders)
                        {
                            // Exists stops at the first header equal to the expected name, so
                            // duplicate header names still pass this check.
                            var found = headers.Exists(x => x == expectedHeader);
                            if (!found) { throw new ArgumentException($"The expected field {expectedHeader} was not present in input file. The following fields are required when adding a delivery address to the order: {string.Join(", ", requiredHeaders)}"); }
                        }

                        // Set Customer details:
                        string customerCode = reader.GetField<string>("CustomerCode");
                        string documentNo = reader.GetField<string>("ID");
                        string CustomerDocumentNo = reader.GetField<string>("Reference");
                        string date = reader.GetField<string>("Date");
                        string deliveryDate = reader.GetField<string>("DeliveryDate");
                        // SelectCustomer also decides the document number from the ledger setting
                        // and validates both dates in dd/MM/yyyy format.
                        sales.SelectCustomer(sOPOrder, sopLedger, customerCode, documentNo, CustomerDocumentNo, date, deliveryDate);

                        // Unlike the sample order, this path allows credit hold warnings from the
                        // caller's flag rather than from the user's SOP permission.
                        if (overrideCreditHolds == true)
                        {
                            Sage.Accounting.Application.AllowableWarnings.Add(sOPOrder, typeof(Ex20301Exception));
                        }

                        // The address block is optional, but once AddressLine1 is present, all
                        // eight address columns must exist or ArgumentException is thrown.
                        if (headers.Exists(x => x == "AddressLine1"))
                        {
                            List<string> requiredAddressHeaders = new List<string> { "AddressLine1", "AddressLine2", "AddressLine3", "AddressLine4", "City", "County", "PostCode", "Sage200 Delivery Contact" };
                            foreach (string expectedAddressHeader in requiredAddressHeaders)
                            {
                                var found = headers.Exists(x => x == expectedAddressHeader);
                                if (!found) { throw new ArgumentException($"The expected field {expectedAddressHeader} was not present in input file. Remove 'AddressLine1' if you do not want to add a delivery address to the order." +
                                   $"The following fields are required when adding a delivery address to the order: {string.Join(", ", requiredAddressHeaders)}"); }
                            }

                            string addressLine1 = reader.GetField<string>("AddressLine1");
                            string addressLine2 = reader.GetField<string>("AddressLine2");
                            string addressLine3 = reader.GetField<string>("AddressLine3");
                            string addressLine4 = reader.GetField<string>("AddressLine4");
                            string city = reader.GetField<string>("City");
                            string county = reader.GetField<string>("County");
                            string postCode = reader.GetField<string>("PostCode");
                            string contact = reader.GetField<string>("Sage200 Delivery Contact");
                            sales.AmendDeliveryAddress(sOPOrder, addressLine1, addressLine2, addressLine3, addressLine4, city, county, postCode, contact);
                        }

                        // Any header containing "AnalysisCode" is read and passed on; for example
                        // "AnalysisCode3" sets the third code, while "AnalysisCode13" reaches
                        // AddAnalysisCodes but is ignored there.
                        foreach (var analysisCodeTag in headers)
                        {
                            if (analysisCodeTag.ToString().Contains("AnalysisCode"))
                            {
                                var acValue = reader.GetField<string>(analysisCodeTag.ToString());
                                sales.AddAnalysisCodes(sOPOrder, analysisCodeTag.ToString(), acValue);
                            }
                        }

                        // Incrementing here keeps every later row on the line-only path below.
                        i++;
                    }

                    // Sales Order Line Information

                    string productCode = reader.GetField<string>("ProductCode");
                    // Numeric fields start at zero and are then read separately, so a read failure
                    // can name the column that failed.
                    int warehouseId = 0;
                    string unitName = reader.GetField<string>("Unit name");
                    decimal quantity = 0;
                    decimal price = 0;
                    decimal discountPercent = 0;
                    decimal discountValue = 0;

                    // Any failure reading or converting a field is rethrown as ArgumentException
                    // naming the column, with the original exception text in the message.
                    try { warehouseId = reader.GetField<int>("WarehouseID"); }
                    catch (Exception e) { throw new ArgumentException($"WarehouseID is not in the expected integer format: {e}", "WarehouseID"); }
                    try { quantity = reader.GetField<decimal>("Quantity"); }
                    catch (Exception e) { throw new ArgumentException($"Quantity is not in the expected decimal format: {e}", "Quantity"); }
                    try { price = reader.GetField<decimal>("Unit price"); }
                    catch (Exception e) { throw new ArgumentException($"Unit price is not in the expected decimal format: {e}", "Unit price"); }
                    try { discountPercent = reader.GetField<decimal>("DiscountPercent"); }
                    catch (Exception e) { throw new ArgumentException($"DiscountPercent is not in the expected decimal format: {e}", "DiscountPercent"); }
                    try { discountValue = reader.GetField<decimal>("DiscountValue"); }
                    catch (Exception e) { throw new ArgumentException($"DiscountValue is not in the expected decimal format: {e}", "DiscountValue"); }

                    // Each row, including the first, adds one line; a row whose product has no
                    // matching warehouse record, or no free stock when allowZeroStock is false,
                    // adds no line and raises no error.
                    sales.AddNonTraceableStandardItemLine(sOPOrder, sopLedger, productCode, warehouseId, unitName, quantity, price, discountPercent, discountValue,
                        allowZeroStock);

                    // documentComment is overwritten on every row, so with comments "a" then "b"
                    // on two rows only "b" is used.
                    if (headers.Exists(x => x == "CommentAsLineItem"))
                    {
                        documentComment = reader.GetField<string>("CommentAsLineItem");
                    }
                }

                // Runs once after all rows; a blank or missing comment makes AddCommentLine return
                // without posting anything.
                sales.AddCommentLine(sOPOrder, sopLedger, documentComment);
 
                string projectAnalysisCode = "";
                // Confirm must follow all line additions, because lines are posted one by one as
                // they are added above.
                sOPOrder.Confirm(true, true, true);

                sOPOrder.Post(true, true);
                // With drarenoCustomDev, a newline and projectAnalysisCode follow the order text.
                if (drarenoCustomDev == true)
                {
                    return sOPOrder.ToString()+"\n"+ projectAnalysisCode ;
                }
                // The caller receives the order's ToString text, not the order object.
                return sOPOrder.ToString();

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Attaches the customer and sets the document number, document date, delivery dates and
        /// customer reference; a customer code that finds no customer throws ArgumentNullException.
        /// </summary>
        public void SelectCustomer(SOPOrderReturn sopOrder, SOPLedger sopLedger, string customerCode, string documentNo, string customerDocumentNo, string date, string DeliveryDate)
        {
            try
            {
            // CustomerFactory looks the customer up by code; a null result leads to the else
            // branch at the end of this method.
            Customer customer = CustomerFactory.Factory.Fetch(customerCode);
            if (customer != null)
            {
                sopOrder.Customer = customer;
                Console.WriteLine(customer.Name);


                // The supplied document number is used only when the ledger does not generate
                // numbers itself; otherwise a temporary number is taken and the CSV ID column is
                // ignored.
                if (sopLedger.Setting.AutoGenOrderReturnNos == false)
                {
                    sopOrder.DocumentNo = documentNo;
                }
                else { sopOrder.DocumentNo = Sage.Accounting.Common.TemporaryDocumentNumberManager.GetNextTemporaryDocumentNumber(); }

                // A blank date means today, and in that case the delivery date branch below is
                // skipped, so RequestedDeliveryDate and PromisedDeliveryDate are not set here.
                if (String.IsNullOrWhiteSpace(date) == true) { sopOrder.DocumentDate = Clock.Today; }
                else
                {
                    DateTime orderDate;
                    if (DateTime.TryParseExact(date, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out orderDate)) 
                    {
                        sopOrder.DocumentDate = orderDate;
                    }
                    else { throw new ArgumentException("Date is not in the expected format dd/MM/yyyy", "date"); }

                    // A blank delivery date sets only RequestedDeliveryDate to today and leaves
                    // PromisedDeliveryDate unset here.
                    if (String.IsNullOrWhiteSpace(DeliveryDate) == true) { sopOrder.RequestedDeliveryDate = Clock.Today; }
                    else
                    {
                        DateTime reqDelDate;
                        if (DateTime.TryParseExact(DeliveryDate, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out reqDelDate))
                        {
                            // Delivery dates not later than today are raised to today, so a past
                            // date and today's date both give today, and the promised date always
                            // copies the requested one.
                            if (reqDelDate > Clock.Today)
                            {
                                sopOrder.RequestedDeliveryDate = reqDelDate;
                                sopOrder.PromisedDeliveryDate = sopOrder.RequestedDeliveryDate;
                            }
                            else
                            {
                                sopOrder.RequestedDeliveryDate = Clock.Today;
                                sopOrder.PromisedDeliveryDate = sopOrder.RequestedDeliveryDate;
                            }

                        }
                        else { throw new ArgumentException("Delivery Date is not in the expected format dd/MM/yyyy", "DeliveryDate"); }
                    }
                    
                }
                
                // The customer's own reference is copied as given, including an empty string.
                sopOrder.CustomerDocumentNo = customerDocumentNo;
            }
            else { throw new ArgumentNullException("customer", "Could not find customer with the CustomerCode " + customerCode); }
            }
            catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Adds one stock item line from the first warehouse record for the item and warehouse ID,
        /// and posts it; prices and discounts are applied only when the user may override them.
        /// </summary>
        public void AddNonTraceableStandardItemLine(SOPOrderReturn sopOrder, SOPLedger sopLedger, string productCode,  int warehouseID,
            string unitName, decimal quantity, decimal price, decimal discountPercent, decimal discountValue, bool allowZeroStock = false)
        {
            StockItems stockItems = new StockItems();
            StockItem stockItem = null;

            // The StockItems indexer throws ArgumentOutOfRangeException for an unknown code, which
            // is rethrown with the product code appended to the message.
            try
            { stockItem = stockItems[productCode]; }
            catch(System.ArgumentOutOfRangeException e) { throw new System.ArgumentOutOfRangeException("Item", e.Message + ": " + productCode); }

            StockItemTypeEnum stockType = stockItem.ItemType;
            if (stockItem != null)
            {
                WarehouseStockItemViews warehouseStockItemViews = new WarehouseStockItemViews();
                WarehouseStockItemView warehouseStockItemView = null;
                // The two filters narrow the view to this item in the warehouse whose WarehouseID
                // matches.
                warehouseStockItemViews.Query.Filters.Add(new Filter("Item", stockItem.Item));
                warehouseStockItemViews.Query.Filters.Add(new Filter("[Warehouse].[WarehouseID]", warehouseID));
                warehouseStockItemViews.Query.Find();
                // With allowZeroStock the first record is taken whatever its stock; otherwise the
                // first record with FreeStockAvailable above zero is taken, so zero or negative
                // free stock is skipped.
                foreach (WarehouseStockItemView item in warehouseStockItemViews)
                {
                    if (allowZeroStock == true) { warehouseStockItemView = item; break; }
                    else
                    {
                        if (item.FreeStockAvailable > 0) { warehouseStockItemView = item; break; }
                    }
                }

                // When no record qualifies, the method returns without adding a line or throwing.
                if (warehouseStockItemView != null)
                {
                    SOPStandardItemLine sOPOrderStandardItemLine = new SOPStandardItemLine();
                    sOPOrderStandardItemLine.SOPOrderReturn = sopOrder;

                    try
                    {
                        sOPOrderStandardItemLine.Item = stockItem;
                        sOPOrderStandardItemLine.WarehouseItem = warehouseStockItemView.WarehouseItem;
                        // The fulfilment method is forced to NoFulfilment only for users allowed
                        // to override it; otherwise it keeps whatever the line was given when the
                        // item was set.
                        if (sopOrder.SOPUserPermission.OverrideFulfilmentMethod == true)
                        {
                            sOPOrderStandardItemLine.FulfilmentMethod = SOPOrderFulfilmentMethodEnum.NoFulfilment;
                        }

                        // A unit name with no matching selling or pricing unit returns null, and
                        // both units are then left as they were after Item was set.
                        StockItemUnit unit = GetStockItemUnit(stockItem, unitName);
                        if (unit != null) {
                            sOPOrderStandardItemLine.SellingUnit = unit;
                            sOPOrderStandardItemLine.PricingUnit = unit;
                        }

                        // Registered before LineQuantity is set, so an insufficient holding
                        // warning raised by that assignment is accepted.
                        Sage.Accounting.Application.AllowableWarnings.Add(sOPOrderStandardItemLine, typeof(StockItemHoldingInsufficientException));

                        sOPOrderStandardItemLine.LineQuantity = quantity;
                        // Without this permission the price and both discount arguments are
                        // ignored and the line keeps the values it already has.
                        if (sopOrder.SOPUserPermission.OverridePricesDiscounts == true)
                        {

                            // Each warning is allowed just before the assignment that can raise
                            // it: Ex20319Exception before the price, Ex20320Exception before the
                            // discounts.
                            Sage.Accounting.Application.AllowableWarnings.Add(sOPOrderStandardItemLine, typeof(Ex20319Exception));

                            sOPOrderStandardItemLine.UnitSellingPrice = price;

                            Sage.Accounting.Application.AllowableWarnings.Add(sOPOrderStandardItemLine, typeof(Ex20320Exception));

                            sOPOrderStandardItemLine.UnitDiscountPercent = discountPercent;
                            sOPOrderStandardItemLine.UnitDiscountValue = discountValue;

                        }



                        // The line is attached to the order's Lines before posting;
                        // RecordCancelledOrdLines from the ledger settings is passed to Post.
                        sopOrder.Lines.Add(sOPOrderStandardItemLine);
                        sOPOrderStandardItemLine.Post(sopLedger.Setting.RecordCancelledOrdLines);
                    }
                    finally
                    {
                        // The finally block removes the two price and discount warnings whether
                        // posting succeeded or threw, checking first because they are registered
                        // only under the override permission.
                        if (Sage.Accounting.Application.AllowableWarnings.IsAllowed(sOPOrderStandardItemLine, typeof(Ex20319Exception)))
                        {
                            Sage.Accounting.Application.AllowableWarnings.Delete(sOPOrderStandardItemLine, typeof(Ex20319Exception));
                        }
                        if (Sage.Accounting.Application.AllowableWarnings.IsAllowed(sOPOrderStandardItemLine, typeof(Ex20320Exception)))
                        {
                            Sage.Accounting.Application.AllowableWarnings.Delete(sOPOrderStandardItemLine, typeof(Ex20320Exception));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the item's selling or pricing unit with the given name and returns the first
        /// match, or null if none.
        /// </summary>
        internal StockItemUnit GetStockItemUnit(StockItem stockItem, string stockItemUnitName)
        {
            StockItemUnit StockItemUnit = null;

            StockItemUnitViews stockItemUnitView = new StockItemUnitViews();
            stockItemUnitView.Query.Filters.Add(new Filter("ItemID", stockItem.Item));
            // Only units of the selling and pricing type are searched, so a name that exists only
            // as another unit type returns null.
            stockItemUnitView.Query.Filters.Add(new Filter("UnitOfMeasureTypeID", UnitTypeEnum.SellingPricing));
            stockItemUnitView.Query.Filters.Add(new Filter("Name", stockItemUnitName));
            stockItemUnitView.Find();

            // First is read twice; a null first result leaves the return value null.
            if (stockItemUnitView.First != null)
            {
                StockItemUnit = stockItemUnitView.First.StockItemUnit;
            }

            return StockItemUnit;
        }

        /// <summary>
        /// Adds and posts one free text line with a fixed description, quantity 1 and price 1.99.
        /// </summary>
        private void AddFreeTextLine(SOPOrderReturn sopOrder, SOPLedger sopLedger)
        {
            SOPFreeTextLine freeText = new SOPFreeTextLine();
            freeText.SOPOrderReturn = sopOrder;
            sopOrder.Lines.Add(freeText);

            // These fields are set after the line has already been added to the order's Lines.
            freeText.ItemDescription = "Plastic container";
            freeText.LineQuantity = 1M;
            freeText.UnitSellingPrice = 1.99M;

            // The exempt tax code is applied only if one is found; otherwise the line keeps its
            // default tax code.
            TaxCode exemptTaxCode = TaxCodeFactory.Factory.FetchExemptTaxCode();
            if (exemptTaxCode != null)
            {
                freeText.TaxCode = exemptTaxCode;
            }

            // Confirmation intent is set to None only for users allowed to override the
            // confirmation method.
            if (sopOrder.SOPUserPermission.OverrideConfirmationMethod == true)
            {
                freeText.ConfirmationIntentType = SOPConfirmationIntentEnum.None;
            }

            // Posted with the ledger's setting for recording cancelled order lines, as the stock
            // lines are.
            freeText.Post(sopLedger.Setting.RecordCancelledOrdLines);
        }

        /// <summary>
        /// Builds a free text line with fixed description, quantity 1 and unit price 5, then adds
        /// it to the order and posts it.
        /// </summary>
        private void AddNegativeFreeTextLine(SOPOrderReturn sopOrder, SOPLedger sopLedger)
        {
            SOPFreeTextLine freeText = new SOPFreeTextLine();
            freeText.SOPOrderReturn = sopOrder;
          
            freeText.ItemDescription = "Discount for Part Exchange";
            freeText.LineQuantity = 1M;
            freeText.UnitSellingPrice = 5M;

            // The tax code is fetched by the number 1 and applied only when that fetch returns a
            // code.
            TaxCode exemptTaxCode = TaxCodeFactory.Factory.FetchTaxCodeWithCode(1);
            if (exemptTaxCode != null)
            {
                freeText.TaxCode = exemptTaxCode;
            }

            if (sopOrder.SOPUserPermission.OverrideConfirmationMethod == true)
            {
                freeText.ConfirmationIntentType = SOPConfirmationIntentEnum.None;
            }

            // Unlike AddFreeTextLine, the line is added to the order only after all its fields are
            // set.
            sopOrder.Lines.Add(freeText);
            freeText.Post(sopLedger.Setting.RecordCancelledOrdLines);

        }

        /// <summary>
        /// Adds a carriage charge line at a fixed value, or does nothing when no charge has the
        /// code "Carriage".
        /// </summary>
        private void AddAdditionalChargeLine(SOPOrderReturn sopOrder, SOPLedger sopLedger)
        {
            SOPAdditionalChargeLine additionalChargeLine = new SOPAdditionalChargeLine();
            additionalChargeLine.SOPOrderReturn = sopOrder;

            SOPAdditionalCharges charges = new SOPAdditionalCharges();
            // First takes the first charge matching the code filter; a null result skips adding
            // the line.
            charges.Query.Filters.Add(new Filter("Code", "Carriage"));
            SOPAdditionalCharge carriageCharge = charges.First;
            if (carriageCharge != null)
            {
                // The stored charge is assigned first so that the ChargeValue set afterwards
                // replaces the value it brings.
                additionalChargeLine.StoredCharge = carriageCharge;

                //Override the charge that has been applied
                additionalChargeLine.ChargeValue = 4.99M;

                sopOrder.Lines.Add(additionalChargeLine);
                additionalChargeLine.Post();
            }
        }

        /// <summary>
        /// Posts a comment line whose text appears on customer documents and the despatch note;
        /// blank or whitespace-only text posts nothing.
        /// </summary>
        public void AddCommentLine(SOPOrderReturn sopOrder, SOPLedger sopLedger, string comment)
        {
            SOPCommentLine commentLine = new SOPCommentLine();
            commentLine.SOPOrderReturn = sopOrder;

            // The early return leaves the comment line unposted, so an empty CommentAsLineItem
            // column adds nothing to the order.
            if (String.IsNullOrWhiteSpace(comment) == true)
            {
                comment = "none";
                return;
            }
            
            // The same text is used for the line description and the despatch note comment.
            commentLine.DespatchNoteComment = comment;
            commentLine.ItemDescription = comment;
            commentLine.ShowOnCustomerDocs = true;
            commentLine.ShowOnDespatchNote = true;

            commentLine.Post();
            
        }

        /// <summary>
        /// Copies one comment into both the despatch note and picking list comments of the given
        /// line; the order argument is not read.
        /// </summary>
        public void AddDocumentComments(SOPStandardItemLine sopStandardItemLine, SOPOrderReturn sopOrder, string comment)
        {   
            sopStandardItemLine.DespatchNoteComment = comment;
            sopStandardItemLine.PickingListComment = comment;
         
        }

        /// <summary>
        /// Replaces the order's delivery address with the given fields, including empty strings,
        /// and stops the order from using the invoice address.
        /// </summary>
        public void AmendDeliveryAddress(SOPOrder sopOrder, string addressLine1, string addressLine2, string addressLine3, string addressLine4, string city, string county, string postcode, string contact)
        {
            //Change the Delivery Address
            {
                // UseInvoiceAddress is cleared before the fields are written so the separate
                // delivery address applies.
                sopOrder.UseInvoiceAddress = false;
                sopOrder.SOPDocDelAddress.AddressLine1 = addressLine1;
                sopOrder.SOPDocDelAddress.AddressLine2 = addressLine2;
                sopOrder.SOPDocDelAddress.AddressLine3 = addressLine3;
                sopOrder.SOPDocDelAddress.AddressLine4 = addressLine4;
                sopOrder.SOPDocDelAddress.City = city;
                sopOrder.SOPDocDelAddress.County = county;
                sopOrder.SOPDocDelAddress.PostCode = postcode;
                sopOrder.SOPDocDelAddress.Contact = contact;
            }
        }

        /// <summary>
        /// Maps an exact field name from AnalysisCode1 to AnalysisCode12 onto the matching order
        /// property.
        /// </summary>
        public void AddAnalysisCodes(SOPOrder sopOrder, string fieldName, string value)
        {
            switch (fieldName)
            {
                case "AnalysisCode1":
                    sopOrder.AnalysisCode1 = value;
                    break;
                case "AnalysisCode2":
                    sopOrder.AnalysisCode2 = value;
                    break;
                case "AnalysisCode3":
                    sopOrder.AnalysisCode3 = value;
                    break;
                case "AnalysisCode4":
                    sopOrder.AnalysisCode4 = value;
                    break;
                case "AnalysisCode5":
                    sopOrder.AnalysisCode5 = value;
                    break;
                case "AnalysisCode6":
                    sopOrder.AnalysisCode6 = value;
                    break;
                case "AnalysisCode7":
                    sopOrder.AnalysisCode7 = value;
                    break;
                case "AnalysisCode8":
                    sopOrder.AnalysisCode8 = value;
                    break;
                case "AnalysisCode9":
                    sopOrder.AnalysisCode9 = value;
                    break;
                case "AnalysisCode10":
                    sopOrder.AnalysisCode10 = value;
                    break;
                case "AnalysisCode11":
                    sopOrder.AnalysisCode11 = value;
                    break;
                case "AnalysisCode12":
                    sopOrder.AnalysisCode12 = value;
                    break;
                // Names outside the twelve cases, such as "analysiscode1" in lower case, are
                // ignored without error.
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets fixed discount terms on the order header.
        /// </summary>
        private void ApplyDiscount(SOPOrder sopOrder)
        {
            // Settlement discount of 5 percent with 7 settlement days, plus a 2 percent document
            // discount marked as a discount rather than a surcharge.
            sopOrder.SettlementDiscPercent = 5M;
            sopOrder.SettlementDiscountDays = Convert.ToInt16(7);
            sopOrder.DiscountOrSurchargeType = DiscountOrSurchargeTypeEnum.Discount;
            sopOrder.DocumentDiscountPercentValue = 2M;
        }

        /// <summary>
        /// Sets "Sales Area" to "North" when that value exists in its list, and "Sales Person" to
        /// "Bill" when the code allows free typing, regardless of any value already set; it then
        /// tries to clear AnalysisCode3.
        /// </summary>
        private void SetAnalysisCodes(SOPOrder sopOrder)
        {
            //Set any Analysis Code that have been configured, where possible for the individual order depending
            //on what value (if any) has already been assigned to that Analysis Code field.
            foreach (AnalysisCodeMapping mapping in sopOrder.AnalysisCodeMappings)
            {
                //Assign particular value if no value already specified
                if (mapping.FriendlyPropertyName == "Sales Area")
                {
                    // The loop stops at the first allowed value equal to "North"; if none matches,
                    // the field is left unchanged.
                    foreach (AnalysisCodeValue value in mapping.AnalysisCode.Values)
                    {
                        if (value.Value == "North")
                        {
                            sopOrder.SetAnalysisFieldValueByPropertyName(mapping.PropertyName, value.Value);
                            break;
                        }
                    }
                }

                // Free text is written only when AllowOvertype is true, since such a value need
                // not be in the code's list.
                if ((mapping.FriendlyPropertyName == "Sales Person") && (mapping.AnalysisCode.AllowOvertype == true))
                {
                    sopOrder.SetAnalysisFieldValueByPropertyName(mapping.PropertyName, "Bill");
                }
            }
            // If AnalysisCode3 is mandatory or an empty value is not allowed, the exception is
            // swallowed and the field keeps its previous value.
            try
            {
                sopOrder.AnalysisCode3 = "";
            }
            catch (PropertyIsMandatoryException)
            {
            }
            catch (AnalysisCodeValueDoesNotExistException)
            {
            }
        }

        /// <summary>
        /// Marks the order as paid with the order by cash or card for a fixed 50, to be invoiced
        /// immediately, using the first payment method found.
        /// </summary>
        private void SetPaymentWithOrder(SOPOrder sopOrder)
        {
            //We are paying for the order so we can leave the Despatch OK until we receive the payment
            sopOrder.PaymentWithOrder = true;
            sopOrder.InvoicePaymentImmediately = true;
            sopOrder.PaymentType = SOPOrderPaymentTypeEnum.CashCardPayment;
            sopOrder.PaymentValue = 50M;
            // The first method from the list built with false is used, and it may be null if the
            // list is empty.
            SOPPaymentMethods paymentMethods = new SOPPaymentMethods(false);
            sopOrder.PaymentMethod = paymentMethods.First;
        }

        /// <summary>
        /// Runs the "#SOPInvoice" report with the alternative layout for the order's first invoice
        /// or credit line.
        /// </summary>
        private void PrintPaymentInvoice(SOPOrder sopOrder)
        {
            Report report = Sage.Accounting.Application.ReportingService.CreateReport();

            //Use the alternative form layout
            report.Criteria.Add().Name = "UseAlternativeLayout";

            // The key criterion passes the first invoice or credit line object as its only value.
            Criterion criterion = report.Criteria.Add();
            criterion.Name = "Key_SOPInvoiceCredits_SOPInvoiceCreditID";
            criterion.Values = new object[] { sopOrder.SOPInvoiceCreditLines.First };
            report.FileName = "#SOPInvoice";
            report.Run();
        }

        /// <summary>
        /// Links one order line to a project through a coordinator, always setting a revenue item
        /// and setting a cost item only for cost-type lines.
        /// </summary>
        private void AddProjectAnalysisForLine(SOPOrderReturn sopOrderReturn, SOPOrderReturnLine sopOrderReturnLine)
        {
            SOPOrderReturnLineCoordinator coordinator = SOPOrderReturnLineCoordinatorFactory.Factory.CreateNew(sopOrderReturnLine); 
            coordinator.Project = this.GetProject(sopOrderReturn);
            coordinator.RevenueProjectCostItem = GetRevenueItem(coordinator.Project);

            // The cost item lookup runs only when the coordinator reports the line as a cost type,
            // so its exception can arise only for such lines.
            if (coordinator.IsLineCostType)
            {
                coordinator.CostProjectCostItem = GetCostItem(coordinator.Project);
            }
        }

        /// <summary>
        /// Returns the first active project that allows costs or revenue, limited to the order's
        /// customer when the order has one.
        /// </summary>
        private PCProject GetProject(SOPOrderReturn sopOrderReturn)
        {
            PCProjectStatusViews projects = new PCProjectStatusViews();
            // Only projects whose archive status is Active are searched.
            projects.Query.Filters.Add(new Sage.ObjectStore.Filter("PCProjectArchiveStatusID", FilterOperator.Equal, PCProjectArchiveStatusEnum.Active));
            Filters costOrRevenueFilters = new Filters();
            costOrRevenueFilters.Add(new Filter("AllowCosts", true));
            costOrRevenueFilters.Add(new Filter("AllowRevenue", true));
            costOrRevenueFilters.LogicalOperator = LogicalOperator.Or;
            projects.Query.Filters.Add(costOrRevenueFilters); 
            // Without a customer key the join is skipped, so any active project may match.
            if(sopOrderReturn.CustomerDbKey.IsNull == false)
            {
                //join only applies if Customer is set
                var join = new Join("PCProjectItem", "BLContract", "PCProjectItemID", "PCProjectItemID");
                join.Filters.Add(new Filter("SLCustomerID", sopOrderReturn.CustomerDbKey));
                projects.Joins.Add(join);
            }
            projects.Find();
            PCProjectStatusView view = projects.First;
            // The first match is used. Ex40286Exception is thrown when no project matches or that
            // project cannot be fetched.
            PCProject project = view == null ? null : PCProjectFactory.Factory.Fetch(view.PCProjectItemID);
            if (project == null)
            {
                throw new Ex40286Exception();
            }

            return project;
        }

        /// <summary>
        /// Returns the first standard revenue cost item of the project, or throws
        /// MustSelectRevenueItemException when there is none.
        /// </summary>
        private PCProjectCostItem GetRevenueItem(PCProject project)
        {
            PCProjectCostAndGroupItemViews projectItems = new PCProjectCostAndGroupItemViews(project, PCIntegrationOptionTypeEnum.RevenueAmount, CostRevenueTypeEnum.StandardRevenue);
            // Group items are excluded by keeping only rows whose item type is CostItem.
            projectItems.Query.Filters.Add(new Filter("PCProjectItemTypeID", PCProjectItemTypeEnum.CostItem));
            if (projectItems.First == null)
            {
                throw new MustSelectRevenueItemException();
            }
            return projectItems.First.ProjectItem;
        }

        /// <summary>
        /// Returns the first standard cost item of the project under either integration option, or
        /// throws Ex40275Exception when there is none.
        /// </summary>
        private PCProjectCostItem GetCostItem(PCProject project)
        {
            // Both revenue amount and cost value integration options are accepted, which is wider
            // than the single option used for the revenue item.
            List<PCIntegrationOptionTypeEnum> integrationOptionTypes = new List<PCIntegrationOptionTypeEnum>();
            integrationOptionTypes.Add(PCIntegrationOptionTypeEnum.RevenueAmount);
            integrationOptionTypes.Add(PCIntegrationOptionTypeEnum.CostValue);
            PCProjectCostAndGroupItemViews projectItems = new PCProjectCostAndGroupItemViews(project, integrationOptionTypes, CostRevenueTypeEnum.StandardCost);
            projectItems.Query.Filters.Add(new Filter("PCProjectItemTypeID", PCProjectItemTypeEnum.CostItem));
            if (projectItems.First == null)
            {
                throw new Ex40275Exception();
            }

            return projectItems.First.ProjectItem;
        }

        /// <summary>
        /// Sets a fixed payment of 20 with the order, pre-posts the order and then takes the
        /// payment through the card processing adaptor.
        /// </summary>
        private void AddOnlineCardPayment(SOPOrder sopOrder)
        {
            //Pay for the order so we can leave the Despatch OK until we receive the payment
            sopOrder.PaymentWithOrder = true;
            sopOrder.PaymentType = SOPOrderPaymentTypeEnum.CashCardPayment;
            sopOrder.PaymentValue = 20M;
            // The payment method is looked up by the name "Online Card Payment" and the first
            // match is used.
            var methods = new SOPPaymentMethods(true);
            methods.Query.Filters.Add(new Filter("Name", "Online Card Payment"));
            SOPPaymentMethod paymentMethod = methods.First;

            sopOrder.PaymentDetails.PaymentMethod = paymentMethod;

            //Post the payment and create the SOP Invoice/Credit header record in order to support card processing
            sopOrder.OnlinePrePost(confirmLines: true, applyReserve: true, autoFulfil: true);

            // Created only after OnlinePrePost, so the adaptor is built from an order that already
            // has its invoice or credit header.
            SOPCardProcessingAdaptor adaptor = SOPCardProcessingAdaptorFactory.Factory.CreateNew(sopOrder);

            adaptor.CardType = CardTypeEnum.MasterCard;
            adaptor.CardNumber = "4929000000006"; //Test value that will always return successful
            adaptor.CardHolderName = "John Doe";
            adaptor.CV2 = "123"; //Test value that will always return successful
            adaptor.StartDate = DateTime.MinValue;
            adaptor.ExpiryDate = Clock.Today.AddYears(5);
            adaptor.BillingSurname = "Doe";
            adaptor.BillingFirstnames = "John";
            adaptor.BillingAddressLine1 = "88 Test Road";
            adaptor.BillingAddressLine2 = "Test Town";
            adaptor.BillingAddressLine3 = "Test City";
            adaptor.BillingPostCode = "NE412SA";

            // CreatePayment uses all the card and billing details set on the adaptor above, so any
            // of them must be set before this call.
            adaptor.CreatePayment();
        }
    }
}
