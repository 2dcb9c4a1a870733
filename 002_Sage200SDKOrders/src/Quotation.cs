/*
 * Builds and posts a Sage 200 sales quotation from a CSV stream whose rows share one customer
 * header and each carry one item line. Create reads the stream twice: the first pass takes the
 * customer, document number, reference and date from the first data row. The stream is then
 * rewound, and a second reader turns every row into a standard item line, with the quote's
 * warehouse chosen from the first row's item. After that the quote is posted and the transaction
 * committed. AddNewQuote builds a quote from fixed codes, while the private project helpers chain
 * together: AddProjectAnalysisForLine gets a project from GetProject, then a revenue item and, for
 * cost-type lines, a cost item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Sage.Accounting.Exceptions;
using Sage.Accounting.ProjectCosting.Integration;
using Sage.Accounting.ProjectCosting.Views;
using Sage.Accounting.SalesLedger;
using Sage.Accounting.SOP;
using Sage.Accounting.Stock;
using Sage.Accounting.Stock.Views;
using Sage.Accounting.ProjectCosting;
using Sage.Common;
using Sage.Common.Data;
using Sage.ObjectStore;
using Sage.ObjectStore.ClientPortal;
using CsvHelper;


namespace Sage200_SDK_Orders
{
    class Quotation : IQuotation
    {
        /// <summary>
        /// This method will take in a 2 part csv 1. Customer Infromation, 2. Item Lines
        /// </summary>
        public string Create(StreamReader file)
        {
            // Header names are compared exactly, including case and spaces, and only when the
            // first data row is read.
            var mandatoryDeliveryAddressFields = new List<string>
                {"CustomerCode", "ID", "Reference", "Date", "ProductCode",
                "WarehouseID", "Unit name", "Quantity", "Unit price", "DiscountPercent", "DiscountValue"};

            var csv = new CsvReader(file, CultureInfo.CurrentCulture, false);
            // Read followed by ReadHeader consumes the first line as the header record.
            csv.Read();
            csv.ReadHeader();
            List<string> FileHeaders = csv.Context.Reader.HeaderRecord.ToList();

            // When this call returns true, Create returns the message before any quote is built or
            // any row is read.
            if (Portal.CheckAndCallMethod(this, "AddNewQuote", null))
            {
                return "Can't find AddNewQuote method.";
            }

            SOPQuote sOPQuote = new SOPQuote();
           
            // The counter limits header extraction to the first data row; later rows are read and
            // ignored, which leaves this reader at the end of the stream.
            var orderAsCreditHeaderRead = 0;
            while (csv.Read())
            {
                // With only a header row, neither loop body runs, and the quote is posted with no
                // customer, number or lines taken from the file.
                if (orderAsCreditHeaderRead == 0)
                {
                    foreach (var expectedHeader in mandatoryDeliveryAddressFields)
                    {
                        if (!FileHeaders.Exists(x => x == expectedHeader))
                        {
                            // A missing column throws before the customer is fetched.
                            throw new ArgumentException(string.Format("The expected field {0} was not present in input file. The following fields are required when adding a delivery address to the order: {1}", expectedHeader, string.Join(", ", mandatoryDeliveryAddressFields)));
                        }
                    }
                    var customerCode = csv.GetField<string>("CustomerCode");
                    // An ID of "1042" becomes the document number "SKY_1042".
                    var orderNum = "SKY_" + csv.GetField<string>("ID"); //Prepending to avoid duplicate order num issues
                    var customerRef = csv.GetField<string>("Reference");
                    var quoteDate = csv.GetField<string>("Date");
                    //set customer
                    var customer = CustomerFactory.Factory.Fetch(customerCode);
                    sOPQuote.Customer = customer;
                      
                    sOPQuote.DocumentNo = orderNum;
                    // The format is exact with invariant culture, so a day or month written
                    // without a leading zero, or a two-digit year, fails and throws.
                    if (DateTime.TryParseExact(quoteDate, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime _quoteDate))
                    {
                        sOPQuote.DocumentDate = _quoteDate;
                    }
                    else
                    {
                        // Handle the parsing failure
                        throw new ArgumentException("Date is not in the expected format dd/MM/yyyy", "date");
                    }
                    // A customer reference "C100" and a Reference column "PO55" give "C100 PO55".
                    sOPQuote.CustomerDocumentNo = $"{customer.Reference} " + customerRef;
                    orderAsCreditHeaderRead++;
                }
            }
            // Everything up to Commit runs in one transaction; the early return for a missing
            // warehouse leaves the block without calling Commit.
            using (var transaction = new PersistentObjectTransaction())
            {
                //Edit Extrenal Ref
                sOPQuote.ExternalReference = "Optional Ref";

                //Add additional lines from file
                file.DiscardBufferedData();
                // DiscardBufferedData is needed before the seek, otherwise the reader would keep
                // returning text already buffered from the old position.
                file.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);

                // A new reader reads the header again so fields can be fetched by name on each
                // row.
                CsvReader csvQuoteleLines = new CsvReader(file, CultureInfo.CurrentCulture);
                csvQuoteleLines.Read();
                csvQuoteleLines.ReadHeader();

                List<string> SecondFileHeaders = csvQuoteleLines.Context.Reader.HeaderRecord.ToList();
                int quoteLinesRead = 0;
                while (csvQuoteleLines.Read())
                {
                    Console.WriteLine(quoteLinesRead);

                    // The check runs on every row; the other columns are looked up by name and are
                    // not checked here.
                    if (!SecondFileHeaders.Exists(x => x == "ProductCode"))
                    {
                        throw new ArgumentException("Product Code field not present in input file.");
                    }
                    var productCode = csvQuoteleLines.GetField<string>("ProductCode");
                    Console.WriteLine(productCode);
                    var warehouseId = csvQuoteleLines.GetField<int>("WarehouseID");
                    var unitName = csvQuoteleLines.GetField<string>("Unit name");
                    // The decimal columns are parsed with the machine's current culture, so "1.5"
                    // and "1,5" can be read differently on different machines.
                    var quantity = csvQuoteleLines.GetField<decimal>("Quantity");
                    var price = csvQuoteleLines.GetField<decimal>("Unit price");
                    var discountPercent = csvQuoteleLines.GetField<decimal>("DiscountPercent");
                    var discountValue = csvQuoteleLines.GetField<decimal>("DiscountValue");
                    // A bad value in any of these columns throws. The warehouse and unit are set on
                    // the line where the item has them, and the price and discounts only with the
                    // OverridePricesDiscounts permission, as on orders.
                    StockItem stockItem = (new StockItems())[productCode];
                   
                    // Only the first row chooses the quote's warehouse: a stocked, sales-trading
                    // warehouse named "WAREHOUSE" that holds that row's item.
                    if (quoteLinesRead == 0)
                    {
                        quoteLinesRead++;
                        //get our warehouse
                        StockItemWarehouseViews warehousei = new StockItemWarehouseViews();
                        warehousei.Query.Filters.Add(new Filter("Item", stockItem));
                        warehousei.Query.Filters.Add(new Filter("WarehouseTypeDbKey", FilterOperator.Equal, WarehouseTypeEnum.Stocked));
                        warehousei.Query.Filters.Add(new Filter("UseForSalesTrading", true));
                        warehousei.Query.Filters.Add(new Filter("[Warehouse].Name", "WAREHOUSE"));
                        warehousei.Find();
                        //warehouse selected - throw error message if not
                        if (warehousei.IsEmpty)
                        {
                            // The message is returned as the result text instead of throwing, so
                            // ImportFiles treats the file as a success.
                            return "Stock Item " + stockItem.Name + " Cannot be located in any warehouse location";
                        }
                        sOPQuote.Warehouse = warehousei.First.WarehouseItem.Warehouse;
                    }
                    
                    // The line is added to the quote before its item, unit and quantity are set.
                    var quoteLine = new SOPStandardItemLine();
                    sOPQuote.Lines.Add(quoteLine);


                    

                    quoteLine.Item = stockItem;
                    // Looks up the holding of this item in the warehouse whose ID is in the
                    // WarehouseID column; with no match, the line keeps whatever warehouse item it
                    // already had.
                    WarehouseStockItemViews holdings = new WarehouseStockItemViews();
                    holdings.Query.Filters.Add(new Filter("Item", stockItem.Item));
                    holdings.Query.Filters.Add(new Filter("[Warehouse].[WarehouseID]", warehouseId));
                    holdings.Find();
                    if (holdings.First != null)
                    {
                        quoteLine.WarehouseItem = holdings.First.WarehouseItem;
                    }
                    // The unit is matched by name as on orders.
                    StockItemUnit unit = new SalesOrder().GetStockItemUnit(stockItem, unitName);
                    if (unit != null)
                    {
                        quoteLine.SellingUnit = unit;
                        quoteLine.PricingUnit = unit;
                    }
                    quoteLine.LineQuantity = quantity;
                    // Without this permission the CSV price and discounts are ignored and the line
                    // keeps the prices Sage supplies.
                    if (sOPQuote.SOPUserPermission.OverridePricesDiscounts == true)
                    {
                        quoteLine.UnitSellingPrice = price;
                        quoteLine.UnitDiscountPercent = discountPercent;
                        quoteLine.UnitDiscountValue = discountValue;
                    }

                    // Each line is posted as it is built, and the quote itself is posted once
                    // after the last row.
                    quoteLine.Post(postProjectRevenueDoc: true);

                }
                sOPQuote.Post(postProjectRevenueDoc: true);
                transaction.Commit();
                // The quote's ToString is what ImportFiles writes to the results file and the log.
                return sOPQuote.ToString();
            }
        }
        /// <summary>
        /// Runs only when the check call returns false; otherwise it returns the same message that
        /// Create uses.
        /// </summary>
        public string AddNewQuote()
        {
            if (!Portal.CheckAndCallMethod(this, "AddNewQuote", null))
            {

                SOPQuote sOPQuote;
                StockItem stockItem;
                Customer Customer;

                sOPQuote = new SOPQuote();
                // The stock item and customer codes are fixed here, not read from any input.
                stockItem = new StockItems()["AAA001"];
                sOPQuote.EntryType = SOPOrderEntryTypeEnum.Independent; //OPTIONAL
                sOPQuote.DocumentDate = Clock.Today; //OPTIONAL FIELD - CAN REMOVE LINE
                sOPQuote.PromisedDeliveryDate = Clock.Today.AddDays(7); // OPTIONAL FIELD - CAN REMOVE LINE
                sOPQuote.RequestedDeliveryDate = Clock.Today.AddDays(7); // OPTIONAL FIELD - CAN REMOVE LINE
                Customer = CustomerFactory.Factory.Fetch("ABE001");
                sOPQuote.Customer = Customer;
                sOPQuote.CustomerDocumentNo = $"{Customer.Reference} QUO001"; //CUSTOMER ORDER NUMBER IS MANDATORY!!
                StockItemWarehouseViews warehousei = new StockItemWarehouseViews();
                warehousei.Query.Filters.Add(new Filter("Item",stockItem));
                warehousei.Query.Filters.Add(new Filter("WarehouseTypeDbKey", FilterOperator.Equal, WarehouseTypeEnum.Stocked));
                warehousei.Query.Filters.Add(new Filter("UseForSalesTrading", true));
                warehousei.Query.Filters.Add(new Filter("[Warehouse].Name", "WAREHOUSE"));
                warehousei.Find();
                //warehouse selected - throw error message if not
                if (warehousei.IsEmpty)
                {
                    return "Stock Item " + stockItem.Name + " Cannot be located in any warehouse location";
                }

                // The warehouse is chosen with the same four filters that Create uses for its
                // first row.
                sOPQuote.Warehouse = warehousei.First.WarehouseItem.Warehouse;

                using(var transaction = new PersistentObjectTransaction())
                {
                    var quoteLine = new SOPStandardItemLine();
                    sOPQuote.Lines.Add(quoteLine);
                    sOPQuote.ExternalReference = "Optional ref";
                    quoteLine.Item = stockItem;
                    // The single line always has a quantity of 10.
                    quoteLine.LineQuantity = 10;

                    quoteLine.Post(postProjectRevenueDoc: true);
                    sOPQuote.Post(postProjectRevenueDoc: true);
                    transaction.Commit();
                    return sOPQuote.ToString(); 
                }
            }
            return "Can't find AddNewQuote method.";
        }

        /// <summary>
        /// Assigns the project and the revenue and cost items to the SOP order return line
        /// </summary>
        /// <param name="sopOrderReturn">SOP order return</param>
        /// <param name="sopOrderReturnLine">SOP order return line</param>
        private void AddProjectAnalysisForLine(SOPOrderReturn sopOrderReturn, SOPOrderReturnLine sopOrderReturnLine)
        {
            // The coordinator wraps the given line, and its Project must be set before the revenue
            // and cost items are looked up from it.
            SOPOrderReturnLineCoordinator sopOrderReturnLineCoordinator = SOPOrderReturnLineCoordinatorFactory.Factory.CreateNew(sopOrderReturnLine);
            sopOrderReturnLineCoordinator.Project = GetProject(sopOrderReturn);

            sopOrderReturnLineCoordinator.RevenueProjectCostItem = GetRevenueItem(sopOrderReturnLineCoordinator.Project);

            // A cost item is assigned only when the coordinator reports the line as a cost type;
            // revenue is always assigned.
            if (sopOrderReturnLineCoordinator.IsLineCostType)
            {
                sopOrderReturnLineCoordinator.CostProjectCostItem = GetCostItem(sopOrderReturnLineCoordinator.Project);
            }
        }

        /// <summary>
        /// Finds an active project that allows costs or revenue, limited to the order's customer if one is set.
        /// </summary>
        /// <param name="sopOrderReturn">SOP Order Return Transaction</param>
        /// <returns>PCProject</returns>
        private PCProject GetProject(SOPOrderReturn sopOrderReturn)
        {
            PCProjectStatusViews projectStatusViews = new PCProjectStatusViews();

            // Only projects whose archive status is Active are considered.
            projectStatusViews.Query.Filters.Add(new Filter("PCProjectArchiveStatusID", FilterOperator.Equal, PCProjectArchiveStatusEnum.Active));

            Filters filters = new Filters();

            filters.Add(new Filter("AllowCosts", true));
            filters.Add(new Filter("AllowRevenue", true));

            // The two flag filters are grouped with Or, so a project passes if it allows costs or
            // revenue, and that group is combined with the Active filter.
            filters.LogicalOperator = LogicalOperator.Or;

            projectStatusViews.Query.Filters.Add(filters);

            // When the order has a customer, projects are joined to contracts and limited to that
            // customer's contracts.
            if (!sopOrderReturn.CustomerDbKey.IsNull)
            {
                // added join of project and contract if customer exists
                Join customerContractJoin = new Join("PCProjectItem", "BLContract", "PCProjectItemID", "PCProjectItemID");

                customerContractJoin.Filters.Add(new Filter("SLCustomerID", sopOrderReturn.CustomerDbKey));
                projectStatusViews.Joins.Add(customerContractJoin);
            }

            projectStatusViews.Find();

            if (projectStatusViews.First == null)
            {
                // Both an empty search result and a failed fetch of the first project's ID raise
                // the same exception.
                throw new Ex40286Exception();
            }

            // get the project
            PCProject project = PCProjectFactory.Factory.Fetch(projectStatusViews.First.PCProjectItemID);

            // no project found then throw an exception
            if (project == null)
            {
                throw new Ex40286Exception();
            }

            return project;
        }

        /// <summary>
        /// Gets the revenue item related to the given project
        /// </summary>
        /// <param name="project">Project to get</param>
        /// <returns>Revenue Item</returns>
        private PCProjectCostItem GetRevenueItem(PCProject project)
        {
            // Only the first revenue item found under project costing integration is used.
            PCProjectCostAndGroupItemViews projectCostAndGroupItemViews = new PCProjectCostAndGroupItemViews(project, PCIntegrationOptionTypeEnum.ProjectCosting, CostRevenueTypeEnum.Revenue);
            if (projectCostAndGroupItemViews.First == null)
            {
                throw new MustSelectRevenueItemException();
            }
            return (PCProjectCostItem)projectCostAndGroupItemViews.First.ProjectItem;
        }
        /// <summary>
        /// Gets the cost item related to the given project
        /// </summary>
        /// <param name="project">Project to get</param>
        /// <returns>Cost Item</returns>
        private PCProjectCostItem GetCostItem(PCProject project)
        {
            // Cost items from both project costing and job costing are searched, and the first one
            // found is returned.
            var types = new List<PCIntegrationOptionTypeEnum>();
            types.Add(PCIntegrationOptionTypeEnum.ProjectCosting);
            types.Add(PCIntegrationOptionTypeEnum.JobCosting);
            PCProjectCostAndGroupItemViews projectCostAndGroupItemViews = new PCProjectCostAndGroupItemViews(project, types, CostRevenueTypeEnum.Cost);
            if (projectCostAndGroupItemViews.First == null)
            {
                throw new Ex40275Exception();
            }
            return (PCProjectCostItem)projectCostAndGroupItemViews.First.ProjectItem;

        }

        public void AddNonTraceableStandardItemLine(SOPOrderReturn sopQuote, SOPLedger sopLedger, string productCode, int warehouseID, string unitName, decimal quantity, decimal price, decimal discountPercent, decimal discountValue, bool allowZeroStock = false)
        {

            var stockitem2 = new StockItems()["ACS/BLENDER"];
        }
    }
}
