/*
 * Builds and posts sales order returns (credit notes) from a CSV stream, reading header values
 * from the first data row and one standard stock item line from every row. Create drives the flow.
 * SelectCustomer sets the customer, document number and date, AmendDeliveryAddress and
 * AddAnalysisCodes fill optional header columns, and AddNonTraceableStandardItemLine looks up the
 * item, its warehouse holding and selling unit before posting each line. The return is confirmed
 * and posted only after all rows are read. CreatCreditTest runs similar steps with fixed values
 * under an application lock, and the private helpers build other line types, discounts, payments,
 * reports and project analysis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Sage.Accounting;
using Sage.Accounting.SalesLedger;
using Sage.Accounting.Stock;
using Sage.Accounting.Stock.Views;
using Sage.Accounting.TaxModule;
using Sage.Accounting.SOP;
using Sage.Accounting.Reporting;
using Sage.ObjectStore;
using Sage.Accounting.Common;
using Sage.Accounting.Common.Extensions;
using Sage.Accounting.ProjectCosting;
using Sage.Accounting.ProjectCosting.Integration;
using Sage.Accounting.ProjectCosting.Views;
using Sage.Accounting.Exceptions;
using Sage.Accounting.Exceptions.Commercials;
using Sage.Accounting.Exceptions.Common;
using CsvHelper;
using CsvHelper.Configuration;

namespace Sage200_SDK_Orders
{

    /// <summary>
    /// Implements ICreditNote and declares no fields, so every method works only on the return,
    /// ledger and values passed to it.
    /// </summary>
    class CreditNote : ICreditNote
    {
        /// <summary>
        /// Reads the whole stream and returns the string form of the posted return. allowZeroStock
        /// is passed to every line so a holding with no free stock can still be used. Throws
        /// ArgumentException when the CustomerCode or ProductCode column is missing. A file with a
        /// header but no data rows skips the loop and reaches Confirm and Post with no customer or
        /// lines set.
        /// </summary>
        public string Create(StreamReader file, bool allowZeroStock)
        {
            // Parsing uses the current culture, so decimal cells such as Unit price must follow
            // the machine's number format.
            var csv = new CsvReader(file, System.Globalization.CultureInfo.CurrentCulture);

            // Create a credit Order Return
            csv.Read();
            // The first Read plus ReadHeader consume the header row, so later GetField calls can
            // look values up by column name.
            csv.ReadHeader();
            // Column names are kept in a list so optional columns such as AddressLine1 or the
            // AnalysisCode ones can be tested for before they are read.
            List<string> strings = csv.Context.Reader.HeaderRecord.ToList<string>();
            // The helpers are called on this separate instance; the class has no fields, so no
            // state passes between the two instances.
            CreditNote creditNote = new CreditNote();
            SOPCreditNoteReturn sopCredit = new SOPCreditNoteReturn();
            // The ledger supplies SOP settings such as AutoGenOrderReturnNos and
            // RecordCancelledOrdLines, which the helpers read.
            SOPLedger sopLedger = SOPLedger.CreateNew();

            // Credit Notes must always have an entry type of Credit 
            sopCredit.EntryType = SOPOrderEntryTypeEnum.EntryOrderReturn;
            // Raised to 1 after the first data row, so customer, address and analysis values are
            // read from that row only.
            int headerLine = 0;

            // Each pass handles one data row; the first row supplies both the header values and
            // the first line.
            while (csv.Read())
            {
                if (headerLine == 0)
                {

                    // This header check sits inside the loop, so it runs only when at least one
                    // data row exists.
                    if (!strings.Exists(x => x == "CustomerCode"))
                    {
                        throw new ArgumentException("Customer Code field not present in input file.");
                    }

                    // ID, Reference and Date are read without a presence check; with CsvHelper's
                    // default settings a missing column makes GetField throw.
                    String customerCode = csv.GetField<string>("CustomerCode");

                    // Order header information should only be read once from the file
                    String documentNo = csv.GetField<string>("ID");
                    String customerDocumentNo = csv.GetField<string>("Reference");
                    String date = csv.GetField<string>("Date");

                    // SelectCustomer sets nothing on the return when no customer with this code is
                    // found.
                    creditNote.SelectCustomer(sopCredit, sopLedger, customerCode, documentNo, customerDocumentNo, date);

                    // We want to be able to allow overriding of credit holds on the customer account.
                    if (sopCredit.SOPUserPermission.OverrideCreditHolds == true)
                    {
                        // Registering the exception type as allowable on this return lets the
                        // later Confirm and Post continue past that warning.
                        Sage.Accounting.Application.AllowableWarnings.Add(sopCredit, typeof(Ex20301Exception));
                    }

                    // Override delivery address
                    if (strings.Exists(x => x == "AddressLine1"))
                    {
                        // When AddressLine1 is present, the other address columns and Sage200
                        // Delivery Contact are read too, so the file needs all of them together.
                        String AddressLine1 = csv.GetField<string>("AddressLine1");
                        String AddressLine2 = csv.GetField<string>("AddressLine2");
                        String AddressLine3 = csv.GetField<string>("AddressLine3");
                        String AddressLine4 = csv.GetField<string>("AddressLine4");
                        String City = csv.GetField<string>("City");
                        String County = csv.GetField<string>("County");
                        String Postcode = csv.GetField<string>("PostCode");
                        String Contact = csv.GetField<string>("Sage200 Delivery Contact");

                        creditNote.AmendDeliveryAddress(sopCredit, AddressLine1, AddressLine2, AddressLine3, AddressLine4, City, County, Postcode, Contact);
                    }

                    // Every column whose name contains AnalysisCode is passed on. AddAnalysisCodes
                    // stores only AnalysisCode1 to AnalysisCode12, so AnalysisCode13 is read but
                    // ignored.
                    foreach (String column in strings)
                    {
                        if (column.ToString().Contains("AnalysisCode"))
                        {
                            String value = csv.GetField<string>(column.ToString());
                            creditNote.AddAnalysisCodes(sopCredit, column.ToString(), value);
                        }
                    }

                    headerLine++;
                }

                // Values that will be required when generating the Orderline
                if (!strings.Exists(x => x == "ProductCode"))
                {
                    // The header list never changes, so this check, repeated for every row, can
                    // only fail on the first row.
                    throw new ArgumentException("Product Code field not present in input file.");
                }
                String Code = csv.GetField<string>("ProductCode");

                // WarehouseID, Quantity and the price and discount cells are typed reads, so an
                // empty or non-numeric cell makes CsvHelper throw and stops the import at that
                // row, before Confirm and Post run for the return.
                int WarehouseID = csv.GetField<int>("WarehouseID");

                // When Unit name matches no selling unit of the item, this code leaves the line's
                // SellingUnit unset.
                String UnitName = csv.GetField<string>("Unit name");

                Decimal Quantity = csv.GetField<decimal>("Quantity");

                decimal price = csv.GetField<decimal>("Unit price");

                decimal DiscountPercent = csv.GetField<decimal>("DiscountPercent");

                decimal DiscountValue = csv.GetField<decimal>("DiscountValue");



                // A row whose product code or warehouse holding is not found adds no line and
                // raises no error.
                creditNote.AddNonTraceableStandardItemLine(sopCredit, sopLedger, Code, WarehouseID, UnitName, Quantity, price, DiscountPercent, DiscountValue, allowZeroStock);
            }


            // Confirm and Post run once, after every row; true is the same flag that
            // CreatCreditTest names continueOnLineCheckingOnly.
            sopCredit.Confirm(true);
            sopCredit.Post(true);

            // Returns the return object's ToString value rather than a document number property.
            return sopCredit.ToString();
        }

        /// <summary>
        /// Creates and posts a return with fixed values: customer ABE001, one EACH of item AAA001
        /// from warehouse 1008 at price 3, a blank delivery address, the terms from ApplyDiscount
        /// and, when the ledger allows amending them, the analysis codes from SetAnalysisCodes.
        /// </summary>
        public void CreatCreditTest()
        {

            // Passed to both Confirm and Post below.
            bool continueOnLineCheckingOnly = true;
            // Declared outside the try so the finally block can release the lock on every path out
            // of the method.
            ActiveLock sopCredactiveLock = null;

            try
            {
                SOPCreditNoteReturn sopCredit = new SOPCreditNoteReturn();
                SOPLedger sopLedger = SOPLedger.CreateNew();

                // Credit Notes must always have an entry type of Credit 
                sopCredit.EntryType = SOPOrderEntryTypeEnum.EntryOrderReturn;

                // Empty number, reference and date: SelectCustomer dates the return today, and the
                // document number stays empty unless auto numbering supplies a temporary one.
                SelectCustomer(sopCredit, sopLedger, "ABE001", "", "", "");
                sopCredit.Update();

                sopCredactiveLock = Sage.Accounting.Application.Lock(sopCredit);

                // Added before the line and header edits and deleted just before Confirm, so this
                // allowance covers only those edits.
                Sage.Accounting.Application.AllowableWarnings.Add(sopCredit, typeof(Ex21190Exception));

                // We want to be able to allow overriding of credit holds on the customer account.
                if (sopCredit.SOPUserPermission.OverrideCreditHolds == true)
                {
                    Sage.Accounting.Application.AllowableWarnings.Add(sopCredit, typeof(Ex20301Exception));
                }

                // Quantity 1, price 3, zero discounts; allowZeroStock keeps its default false, so
                // the line is added only if warehouse 1008 has free stock above zero.
                AddNonTraceableStandardItemLine(sopCredit, sopLedger, "AAA001", 1008, "EACH", 
                    1, 3, 0, 0);

                // Blank strings still switch the return off the invoice address and leave every
                // delivery field empty.
                AmendDeliveryAddress(sopCredit, "", "", "", "", "", "", "", "");

                ApplyDiscount(sopCredit);

                if (sopLedger.Setting.AmendAnalysisCodes)
                {
                    SetAnalysisCodes(sopCredit);
                }

                Sage.Accounting.Application.AllowableWarnings.Delete(sopCredit, typeof(Ex21190Exception));

                sopCredit.Confirm(continueOnLineCheckingOnly);
                sopCredit.Post(continueOnLineCheckingOnly);
            }
            catch (Ex20579Exception)
            {
                // An Ex20579Exception ends the method without rethrowing; any other exception
                // propagates, and in both cases the finally block releases the lock first.
                return;
            }
            finally
            {
                if (sopCredactiveLock != null)
                {
                    sopCredactiveLock.Dispose();
                }
            }

        }

        /// <summary>
        /// Sets customer, document number, date and customer reference on the return, all inside
        /// the customer null check.
        /// </summary>
        public void SelectCustomer(SOPCreditNoteReturn sopCredit, SOPLedger sopLedger, string customerCode, string documentNo, string customerDocumentNo, string date)
        {
            Customer customer = CustomerFactory.Factory.Fetch(customerCode);
            if (customer != null)
            {
                sopCredit.Customer = customer;
                //Check if automatic document numbering is switched off, if true then set document no 
                if (sopLedger.Setting.AutoGenOrderReturnNos == false)
                {
                    sopCredit.DocumentNo = documentNo;
                }
                else
                {
                    sopCredit.DocumentNo = TemporaryDocumentNumberManager.GetNextTemporaryDocumentNumber();
                }

                if (string.IsNullOrWhiteSpace(date))
                {
                    // Blank or whitespace-only dates fall back to the library clock's current day.
                    sopCredit.DocumentDate = Sage.Common.Clock.Today;
                }
                else
                {
                    string[] dateArray = date.Split('/');
                    // A value a/b/c becomes year c, month a, day b. Fewer than three parts throws
                    // IndexOutOfRangeException, non-numeric parts throw FormatException and an
                    // impossible month or day throws ArgumentOutOfRangeException.
                    DateTime dateObject = new DateTime(Int32.Parse(dateArray[2]), Int32.Parse(dateArray[0]), Int32.Parse(dateArray[1]));

                    sopCredit.DocumentDate = dateObject; 
                }

                sopCredit.CustomerDocumentNo = customerDocumentNo;
            }
        }

        /// <summary>
        /// Adds one standard stock item line to the return and posts it. It needs the stock item
        /// with that code and a holding of it in the given warehouse; with allowZeroStock false
        /// that holding must have FreeStockAvailable above zero. If either lookup fails the method
        /// returns without adding anything. Price, discount percent and discount value are set only
        /// when the user may override prices and discounts.
        /// </summary>
        public void AddNonTraceableStandardItemLine(SOPOrderReturn sopCredit, SOPLedger sopLedger, string productCode, int warehouseID, string unitName, decimal quantity, decimal price, decimal discountPercent, decimal discountValue, bool allowZeroStock = false)
        {
            StockItems stockItems = new StockItems();
            // The null check below covers a code that has no stock item.
            StockItem nonTraceableStockItem = stockItems[productCode];

            //Non-Traceable stock item exist then add order line
            if (nonTraceableStockItem != null)
            {
                StockItemTypeEnum type = nonTraceableStockItem.ItemType;

                // Writes the item type to the console for every product code that is found.
                Console.WriteLine("Product Type is " + type.ToString());

                WarehouseStockItemViews warehouseStockItems = new WarehouseStockItemViews();
                WarehouseStockItemView warehouseStockItemView = null;

                // Filtering on both item and warehouse ID limits the view to this item's holdings
                // in the one warehouse.
                warehouseStockItems.Query.Filters.Add(new Filter("Item", nonTraceableStockItem.Item));
                warehouseStockItems.Query.Filters.Add(new Filter("[Warehouse].[WarehouseID]", warehouseID));
                warehouseStockItems.Query.Find();

                //get the first non-zero warehouse stock
                foreach (WarehouseStockItemView wssView in warehouseStockItems)
                {
                    // With allowZeroStock the first holding is taken whatever its stock; otherwise
                    // a holding with free stock 0 is skipped and one with 2 is taken.
                    if (allowZeroStock == true)
                    {
                        warehouseStockItemView = wssView;
                        break;
                    }
                    else if (wssView.FreeStockAvailable > 0)
                    {
                        warehouseStockItemView = wssView;
                        break;
                    }
                }

                if (warehouseStockItemView != null)
                {
                    //Add standard item line
                    SOPStandardItemLine sopOrderLine = new SOPStandardItemLine();
                    sopOrderLine.SOPOrderReturn = sopCredit;

                    //Set values
                    try
                    {
                        sopOrderLine.Item = nonTraceableStockItem;
                        sopOrderLine.WarehouseItem = warehouseStockItemView.WarehouseItem;

                        //FulfilmentMethod is default
                        if (sopCredit.SOPUserPermission.OverrideFulfilmentMethod == true)
                        {
                            // FromStock is set only when the user may override the fulfilment
                            // method; otherwise the line keeps its default.
                            sopOrderLine.FulfilmentMethod = SOPOrderFulfilmentMethodEnum.FromStock;
                        }

                        StockItemUnit stockItemUnit = GetStockItemUnit(nonTraceableStockItem, unitName);

                        //set the SellingUnit
                        if (stockItemUnit != null)
                        {
                            sopOrderLine.SellingUnit = stockItemUnit;
                        }

                        // Allowed before LineQuantity is set, so a quantity larger than the
                        // holding can carry is accepted as a warning rather than failing.
                        Sage.Accounting.Application.AllowableWarnings.Add(sopOrderLine, typeof(StockItemHoldingInsufficientException));

                        sopOrderLine.LineQuantity = quantity;

                        //allow override of prices and discounts if required
                        if (sopCredit.SOPUserPermission.OverridePricesDiscounts == true)
                        {
                            // Each warning is allowed just before the property it guards; the
                            // finally block removes both again, so they do not stay attached to
                            // the line.
                            Sage.Accounting.Application.AllowableWarnings.Add(sopOrderLine, typeof(Ex20319Exception));
                            sopOrderLine.UnitSellingPrice = price;
                            Sage.Accounting.Application.AllowableWarnings.Add(sopOrderLine, typeof(Ex20320Exception));
                            sopOrderLine.UnitDiscountPercent = discountPercent;
                            sopOrderLine.UnitDiscountValue = discountValue;
                        }

                        //finally... assign Standard Item Line to SOP Order Return
                        sopCredit.Lines.Add(sopOrderLine);
                        // Posting takes the ledger's RecordCancelledOrdLines setting as its
                        // argument.
                        sopOrderLine.Post(sopLedger.Setting.RecordCancelledOrdLines);
                    }
                    finally
                    {
                        // The IsAllowed checks are needed because these two warnings are added
                        // only when price and discount overrides are permitted, or when an
                        // exception came before they were added.
                        if (Sage.Accounting.Application.AllowableWarnings.IsAllowed(sopOrderLine, typeof(Ex20319Exception)))
                        {
                            Sage.Accounting.Application.AllowableWarnings.Delete(sopOrderLine, typeof(Ex20319Exception));
                        }
                        if (Sage.Accounting.Application.AllowableWarnings.IsAllowed(sopOrderLine, typeof(Ex20320Exception)))
                        {
                            Sage.Accounting.Application.AllowableWarnings.Delete(sopOrderLine, typeof(Ex20320Exception));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the item's selling unit with the given name through a filtered view and returns
        /// its StockItemUnit, or null when no row matches; the caller then leaves SellingUnit
        /// alone.
        /// </summary>
        private StockItemUnit GetStockItemUnit(StockItem stockItem, string stockItemUnitName)
        {
            StockItemUnit retVal = null;

            //Get Stock Item Unit via a hyper view.
            StockItemUnitViews stockItemUnitViews = new StockItemUnitViews();
            stockItemUnitViews.Query.Filters.Add(new Filter("ItemID", stockItem.Item));
            stockItemUnitViews.Query.Filters.Add(new Filter("UnitOfMeasureTypeID", UnitTypeEnum.Selling));
            stockItemUnitViews.Query.Filters.Add(new Filter("Name", stockItemUnitName));
            stockItemUnitViews.Find();
            if (stockItemUnitViews.First != null)
            {
                retVal = stockItemUnitViews.First.StockItemUnit;
            }

            return retVal;
        }

        /// <summary>
        /// Adds a fixed free text line: one Plastic container at 1.99, with the exempt tax code
        /// when one is found. Unlike the other line helpers, it adds the line to the return before
        /// setting its fields.
        /// </summary>
        private void AddFreeTextLine(SOPOrderReturn sopCredit, SOPLedger sopLedger)
        {
            //Add free text line
            SOPFreeTextLine sopOrderLine = new SOPFreeTextLine();
            sopOrderLine.SOPOrderReturn = sopCredit;
            sopCredit.Lines.Add(sopOrderLine);

            sopOrderLine.ItemDescription = "Plastic container";
            sopOrderLine.LineQuantity = 1;
            sopOrderLine.UnitSellingPrice = 1.99m;

            TaxCode exemptTax = TaxCodeFactory.Factory.FetchExemptTaxCode();
            if (exemptTax != null)
            {
                sopOrderLine.TaxCode = exemptTax;
            }

            //must confirm or link the order line
            if (sopCredit.SOPUserPermission.OverrideConfirmationMethod == true)
            {
                // ConfirmLater is chosen only when the user may override the confirmation method.
                sopOrderLine.ConfirmationIntentType = SOPConfirmationIntentEnum.ConfirmLater;
            }

            sopOrderLine.Post(sopLedger.Setting.RecordCancelledOrdLines);
        }

        /// <summary>
        /// Adds a free text line of quantity 1 and unit price 5 described as a part exchange
        /// discount, using the tax code fetched with FetchTaxCodeWithCode(1) when it exists.
        /// </summary>
        private void AddNegativeFreeTextLine(SOPOrderReturn sopCredit, SOPLedger sopLedger)
        {
            //Add free text line
            SOPFreeTextLine sopOrderLine = new SOPFreeTextLine();
            sopOrderLine.SOPOrderReturn = sopCredit;

            sopOrderLine.ItemDescription = "Discount for Part Exchange";
            sopOrderLine.LineQuantity = 1;
            sopOrderLine.UnitSellingPrice = 5;

            TaxCode newCode = TaxCodeFactory.Factory.FetchTaxCodeWithCode(1);

            if (newCode != null)
            {
                sopOrderLine.TaxCode = newCode;
            }

            //must confirm or link the order line
            if (sopCredit.SOPUserPermission.OverrideConfirmationMethod == true)
            {
                sopOrderLine.ConfirmationIntentType = SOPConfirmationIntentEnum.ConfirmLater;
            }

            //assign tothe Sales Order:
            sopCredit.Lines.Add(sopOrderLine);
            sopOrderLine.Post(sopLedger.Setting.RecordCancelledOrdLines);
        }

        /// <summary>
        /// Adds a 4.99 charge line based on the first stored additional charge with Code Carriage;
        /// with no such charge nothing is added. Post takes no argument here, unlike the stock and
        /// free text lines.
        /// </summary>
        private void AddAdditionalChargeLine(SOPOrderReturn sopCredit, SOPLedger sopLedger)
        {
            //Add additional charge line
            SOPAdditionalChargeLine sopOrderLine = new SOPAdditionalChargeLine();
            sopOrderLine.SOPOrderReturn = sopCredit;

            //Take 1st Carriage additional charge if found
            SOPAdditionalCharges sopAddChargesList = new SOPAdditionalCharges();
            sopAddChargesList.Query.Filters.Add(new Filter("Code", "Carriage"));

            SOPAdditionalCharge sopAdditionalCharge = sopAddChargesList.First;
            if (sopAdditionalCharge != null)
            {
                sopOrderLine.StoredCharge = sopAdditionalCharge;
                sopOrderLine.ChargeValue = 4.99m;

                //assign to Order
                sopCredit.Lines.Add(sopOrderLine);
                sopOrderLine.Post();
            }
        }

        /// <summary>
        /// Adds a comment line marked to show on customer documents and posts it straight away.
        /// </summary>
        private void AddCommentLine(SOPOrderReturn sopCredit, SOPLedger sopLedger)
        {
            //Add comment line
            SOPCommentLine sopOrderLine = new SOPCommentLine();
            sopOrderLine.SOPOrderReturn = sopCredit;

            sopOrderLine.ItemDescription = "Thank you for your order";
            sopOrderLine.ShowOnCustomerDocs = true;

            //assign tothe Sales Order:
            sopCredit.Lines.Add(sopOrderLine);
            sopOrderLine.Post();
        }

        /// <summary>
        /// Sets fixed picking list and despatch note comments on the given line; it changes
        /// properties only and does not post.
        /// </summary>
        private void AddDocumentComments(SOPStandardItemLine sopStandardItemLine)
        {
            sopStandardItemLine.PickingListComment = "Include additional filter";
            sopStandardItemLine.DespatchNoteComment = "Additional filter packed separately";
        }

        /// <summary>
        /// Writes all eight delivery fields, so a blank argument clears that field rather than
        /// keeping its previous value.
        /// </summary>
        public void AmendDeliveryAddress(SOPCreditNoteReturn sopCredit, string addressLine1, string addressLine2,
            string addressLine3, string addressLine4, string city, string county, string postcode, string contact)
        {
            // Setting UseInvoiceAddress to false makes the return use the delivery address fields
            // below instead of the invoice address.
            sopCredit.UseInvoiceAddress = false;
            sopCredit.SOPDocDelAddress.AddressLine1 = addressLine1;
            sopCredit.SOPDocDelAddress.AddressLine2 = addressLine2;
            sopCredit.SOPDocDelAddress.AddressLine3 = addressLine3;
            sopCredit.SOPDocDelAddress.AddressLine4 = addressLine4;
            sopCredit.SOPDocDelAddress.City = city;
            sopCredit.SOPDocDelAddress.County = county;
            sopCredit.SOPDocDelAddress.PostCode = postcode;
            sopCredit.SOPDocDelAddress.Contact = contact;

        }

        /// <summary>
        /// Maps a column name to one of the twelve analysis code properties. Any other name,
        /// including one that differs only in letter case, falls through the switch and changes
        /// nothing.
        /// </summary>
        public void AddAnalysisCodes(SOPCreditNoteReturn sopCredit, String fieldName, String value)
        {
            switch (fieldName)
            {
                case "AnalysisCode1": sopCredit.AnalysisCode1 = value; break;
                case "AnalysisCode2": sopCredit.AnalysisCode2 = value; break;
                case "AnalysisCode3": sopCredit.AnalysisCode3 = value; break;
                case "AnalysisCode4": sopCredit.AnalysisCode4 = value; break;
                case "AnalysisCode5": sopCredit.AnalysisCode5 = value; break;
                case "AnalysisCode6": sopCredit.AnalysisCode6 = value; break;
                case "AnalysisCode7": sopCredit.AnalysisCode7 = value; break;
                case "AnalysisCode8": sopCredit.AnalysisCode8 = value; break;
                case "AnalysisCode9": sopCredit.AnalysisCode9 = value; break;
                case "AnalysisCode10": sopCredit.AnalysisCode10 = value; break;
                case "AnalysisCode11": sopCredit.AnalysisCode11 = value; break;
                case "AnalysisCode12": sopCredit.AnalysisCode12 = value; break;                
            }
        }

        /// <summary>
        /// Sets fixed terms: a 5 percent settlement discount within 7 days and a 2 percent document
        /// discount.
        /// </summary>
        private void ApplyDiscount(SOPCreditNoteReturn sopCredit)
        {
            sopCredit.SettlementDiscPercent = 5;
            sopCredit.SettlementDiscountDays = Convert.ToInt16(7);
            sopCredit.DiscountOrSurchargeType = Sage.Accounting.PriceBook.DiscountOrSurchargeTypeEnum.Discount;
            sopCredit.DocumentDiscountPercentValue = 2;
        }

        /// <summary>
        /// Walks the return's analysis code mappings. For Sales Area it sets North only if that
        /// value is in the code's list; for Sales Person it writes Bill only when the code allows
        /// overtyping. Other mappings are left as they are.
        /// </summary>
        private void SetAnalysisCodes(SOPCreditNoteReturn sopCredit)
        {
            foreach (AnalysisCodeMapping analysisCodeMapping in sopCredit.AnalysisCodeMappings)
            {
                if (analysisCodeMapping.FriendlyPropertyName == "Sales Area")
                {
                    //We need to set the Sales Area analysis code mapping to North:
                    foreach (AnalysisCodeValue analysisCodeValue in analysisCodeMapping.AnalysisCode.Values)
                    {
                        if (analysisCodeValue.Value == "North")
                        {
                            sopCredit.SetAnalysisFieldValueByPropertyName(analysisCodeMapping.PropertyName, analysisCodeValue.Value);
                            break;
                        }
                    }
                }
                if (analysisCodeMapping.FriendlyPropertyName == "Sales Person" && analysisCodeMapping.AnalysisCode.AllowOvertype)
                {
                    //We need to set the Sales Person analysis code mapping to Bill:
                    sopCredit.SetAnalysisFieldValueByPropertyName(analysisCodeMapping.PropertyName, "Bill");
                }
            }

            // Blanking AnalysisCode3 can throw when the field is mandatory or the empty value is
            // not in its list; both exception types are caught, so the method still returns
            // normally.
            try
            {
                //We should set the AC3 Analysis field to a empty value. This illistrate how you can set a analysis field value 
                //to a nil value.
                sopCredit.AnalysisCode3 = "";
            }
            catch (PropertyIsMandatoryException)
            {
                //The Analysis code isn't mandatory so we can ignore this type of exception.
            }
            catch (Sage.Accounting.Common.Exceptions.AnalysisCodeValueDoesNotExistException)
            {
            }
        }
        /// <summary>
        /// Marks the return as paid with order: a fixed percent payment of 50 with immediate
        /// invoicing, using the first entry of the payment method list.
        /// </summary>
        private void SetPaymentWithOrder(SOPCreditNoteReturn sopCredit)
        {
            sopCredit.PaymentWithOrder = true;
            sopCredit.InvoicePaymentImmediately = true;
            sopCredit.PaymentType = SOPOrderPaymentTypeEnum.FixedPercent;
            sopCredit.PaymentValue = 50m;

            SOPPaymentMethods paymentMethods = new SOPPaymentMethods(false);
            sopCredit.PaymentMethod = paymentMethods.First;
        }

        /// <summary>
        /// Builds a report on file #SOPInvoice with two criteria, UseAlternativeLayout with no
        /// values and the invoice/credit key taken from the first of the return's invoice credit
        /// lines, then runs it.
        /// </summary>
        private void PrintPaymentInvoice(SOPCreditNoteReturn sopCredit)
        {
            Report report = Sage.Accounting.Application.ReportingService.CreateReport();

            Criterion criterion = report.Criteria.Add();
            criterion.Name = "UseAlternativeLayout";

            criterion = report.Criteria.Add();
            criterion.Name = "Key_SOPInvoiceCredits_SOPInvoiceCreditID";
            criterion.Values = new object[] { sopCredit.SOPInvoiceCreditLines.First };
            report.FileName = "#SOPInvoice";
            report.Run();
        }

        /// <summary>
        /// Links a return line to a project: a project for the return's customer, its first revenue
        /// cost item, and a cost item when the line is of cost type. The getters throw when nothing
        /// fits, so a failure stops before the later items are set.
        /// </summary>
        private void AddProjectAnalysisForLine(SOPOrderReturn sopCreditReturn, SOPOrderReturnLine sopCreditReturnLine)
        {
            SOPOrderReturnLineCoordinator sopInvoiceCreditLineCoordinator = SOPOrderReturnLineCoordinatorFactory.Factory.CreateNew(sopCreditReturnLine);
            sopInvoiceCreditLineCoordinator.Project = GetProject(sopCreditReturn);
            sopInvoiceCreditLineCoordinator.RevenueProjectCostItem = GetRevenueItem(sopInvoiceCreditLineCoordinator.Project);

            if (sopInvoiceCreditLineCoordinator.IsLineCostType)
            {
                sopInvoiceCreditLineCoordinator.CostProjectCostItem = GetCostItem(sopInvoiceCreditLineCoordinator.Project);
            }
        }

        private PCProject GetProject(SOPOrderReturn sopCreditReturn)
        {
            PCProjectStatusViews projectStatusForCostsAndRevenue = new PCProjectStatusViews();
            // Only projects whose archive status is Current are searched.
            projectStatusForCostsAndRevenue.Query.Filters.Add(new Filter(PCProjectStatusView.PCProjectArchiveStatusIDPropertyName, Sage.Common.Data.FilterOperator.Equals, PCProjectArchiveStatusEnum.Current));

            // These filter enable us to return projects that can record costs and revenue(time) - also means we don't return fully archived project either due to one of these filters
            Filters filters = new Filters();
            filters.Add(new Filter(PCProjectStatusView.AllowCostsPropertyName, true));
            filters.Add(new Filter(PCProjectStatusView.AllowRevenuePropertyName, true));
            // Both allow flags must be true; the And operator joins the two filters inside this
            // group.
            filters.LogicalOperator = Sage.Common.Data.LogicalOperator.And;
            projectStatusForCostsAndRevenue.Query.Filters.Add(filters);

            // With no customer key the join is skipped, so any current project that allows costs
            // and revenue can match.
            if (!sopCreditReturn.CustomerDbKey.IsNull)
            {
                // Inner join between the Project and Contact Entity
                Join joinToContract = new Join("PCProjectItem", "BLContract", "PCProjectItemID", "PCProjectItemID");

                // Return records where the customer link matches
                joinToContract.Filters.Add(new Filter("SLCustomerID", sopCreditReturn.CustomerDbKey));
                projectStatusForCostsAndRevenue.Joins.Add(joinToContract);
            }

            projectStatusForCostsAndRevenue.Find();

            // Only the first matching row is used; its project item ID is fetched as a full
            // project object.
            PCProject project = projectStatusForCostsAndRevenue.First == null ? null : PCProjectFactory.Factory.Fetch(projectStatusForCostsAndRevenue.First.PCProjectItemID);
            if (project == null)
            {
                // We didn't find any projects with the search criteria, throw exception
                throw new Sage.Accounting.Exceptions.Ex40286Exception();
            }
            return project;
        }

        private PCProjectCostItem GetRevenueItem(PCProject project)
        {
            PCProjectCostAndGroupItemViews revenueItems = new PCProjectCostAndGroupItemViews(project, PCIntegrationOptionTypeEnum.UseSelectedCostItem, CostRevenueTypeEnum.Revenue);
            // Restricted to rows of item type CostItem, so group items in the same view are not
            // returned.
            revenueItems.Query.Filters.Add(new Filter(PCProjectCostAndGroupItemView.PCProjectItemTypeIDPropertyName, PCProjectItemTypeEnum.CostItem));

            if (revenueItems.First == null)
            {
                throw new MustSelectRevenueItemException();
            }

            return revenueItems.First.ProjectItem;
        }

        private PCProjectCostItem GetCostItem(PCProject project)
        {
            // Cost items are searched with both UseSelectedCostItem and UseLineCode, while revenue
            // items use only UseSelectedCostItem.
            List<PCIntegrationOptionTypeEnum> integrationOptions = new List<PCIntegrationOptionTypeEnum>();
            integrationOptions.Add(PCIntegrationOptionTypeEnum.UseSelectedCostItem);
            integrationOptions.Add(PCIntegrationOptionTypeEnum.UseLineCode);

            //Find a valid cost project item
            PCProjectCostAndGroupItemViews costItemView = new PCProjectCostAndGroupItemViews(project, integrationOptions, CostRevenueTypeEnum.Cost);
            costItemView.Query.Filters.Add(new Filter(PCProjectCostAndGroupItemView.PCProjectItemTypeIDPropertyName, PCProjectItemTypeEnum.CostItem));

            if (costItemView.First == null)
            {
                throw new Ex40275Exception();
            }

            return costItemView.First.ProjectItem;
        }
    }

}
