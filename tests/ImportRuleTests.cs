/*
 * Feeds CSV text straight to the Create methods of SalesOrder, Quotation and CreditNote through
 * Reader. Each test starts from the Files constants and changes one cell or column with string
 * Replace. It then asserts on Create's result text, the exception thrown, or the rows stored.
 * SalesOrder and CreditNote take a second flag that, as the stock test shows, lets lines with no
 * free stock through; Quotation takes only the reader.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Sage.Accounting.Exceptions;
using Sage200_SDK_Orders;
using Xunit;

namespace Tests
{
    /// <summary>The rules each import rests on, through the document classes the importer calls.</summary>
    public class ImportRuleTests
    {
        /// <summary>
        /// Joins the lines with \n, adds a final newline, and wraps the UTF-8 bytes as a stream.
        /// </summary>
        static StreamReader Reader(params string[] lines) => new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(string.Join("\n", lines) + "\n")));

        [Fact]
        public void MissingRequiredColumnsAreNamed()
        {
            using (new StandInCompany())
            {
                // The row loses its 2 along with the header's Quantity, so only the missing column
                // is at fault.
                var noQuantity = Assert.Throws<ArgumentException>(() => new SalesOrder().Create(Reader(Files.Header.Replace(",Quantity", ""), Files.Widgets.Replace(",2,5.00", ",5.00")), false));
                Assert.Contains("The expected field Quantity was not present", noQuantity.Message);
                // One address column brings a requirement for AddressLine2 as well.
                var noAddress = Assert.Throws<ArgumentException>(() => new SalesOrder().Create(Reader(Files.Header + ",AddressLine1", Files.Widgets + ",1 High St"), false));
                Assert.Contains("The expected field AddressLine2 was not present", noAddress.Message);
                var quote = Assert.Throws<ArgumentException>(() => new Quotation().Create(Reader(Files.Header.Replace("Reference,", ""), Files.Widgets.Replace("PO-77,", ""))));
                Assert.Contains("The expected field Reference was not present", quote.Message);
                Assert.Throws<ArgumentException>(() => new CreditNote().Create(Reader(Files.Header.Replace("CustomerCode,", ""), Files.Widgets.Replace("ABE001,", "")), false));
            }
        }

        [Fact]
        public void DeliveryAddressAndCommentAreTakenWhenTheirColumnsArePresent()
        {
            using (var company = new StandInCompany())
            {
                // Empty address cells are skipped when the address is joined: "1 High St, Unit 2,
                // , , Leeds" is stored as "1 High St, Unit 2, Leeds, Yorks, LS1 1AA" for the order
                // and the credit note alike.
                var header = Files.Header + ",AddressLine1,AddressLine2,AddressLine3,AddressLine4,City,County,PostCode,Sage200 Delivery Contact,CommentAsLineItem";
                var row = Files.Widgets + ",1 High St,Unit 2,,,Leeds,Yorks,LS1 1AA,Ann,Fragile";
                Assert.Contains("Comment: Fragile", new SalesOrder().Create(Reader(header, row), false));
                new CreditNote().Create(Reader(header, row), false);
                foreach (var document in company.Rows("SOPOrderReturn"))
                {
                    Assert.Equal("1 High St, Unit 2, Leeds, Yorks, LS1 1AA", document.Attribute("DeliveryAddress").Value);
                    Assert.Equal("Ann", document.Attribute("DeliveryContact").Value);
                }
            }
        }

        [Fact]
        public void BadCellsAndUnknownCodesFailTheDocument()
        {
            using (new StandInCompany())
            {
                // An unknown customer throws ArgumentNullException, an unknown product
                // ArgumentOutOfRangeException naming it, and a bad quantity ArgumentException with
                // ParamName Quantity.
                Assert.Throws<ArgumentNullException>(() => new SalesOrder().Create(Reader(Files.Header, Files.Widgets.Replace("ABE001", "ZZZ999")), false));
                var product = Assert.Throws<ArgumentOutOfRangeException>(() => new SalesOrder().Create(Reader(Files.Header, Files.Widgets.Replace("AAA001", "NOPE01")), false));
                Assert.Contains("NOPE01", product.Message);
                var quantity = Assert.Throws<ArgumentException>(() => new SalesOrder().Create(Reader(Files.Header, Files.Widgets.Replace(",2,5.00", ",two,5.00")), false));
                Assert.Equal("Quantity", quantity.ParamName);
            }
        }

        [Fact]
        public void HoldingWithNoFreeStockAddsALineOnlyWithAllowZeroStock()
        {
            using (new StandInCompany())
            {
                // Widgets is 2 x 5.00 = 10.00 and Gizmos 4 x 2.50 = 10.00; with the flag false
                // only Widgets remains, and with it true both make 20.00.
                Assert.Contains(": 1 lines, total 10.00", new SalesOrder().Create(Reader(Files.Header, Files.Widgets, Files.Gizmos), false));
                Assert.Contains(": 2 lines, total 20.00", new SalesOrder().Create(Reader(Files.Header, Files.Widgets, Files.Gizmos), true));
                Assert.Contains(": 1 lines, total 10.00", new CreditNote().Create(Reader(Files.Header, Files.Widgets, Files.Gizmos), false));
                Assert.Contains(": 2 lines, total 20.00", new CreditNote().Create(Reader(Files.Header, Files.Widgets, Files.Gizmos), true));
            }
        }

        [Fact]
        public void EachDocumentReadsItsDatesItsOwnWay()
        {
            using (var company = new StandInCompany())
            {
                // The order rejects an ISO date and the quote a day without its leading zero. A
                // past delivery date becomes today, the order reads 01/12/2026 day first, and the
                // credit note reads 03/07/2026 month first as 2026-03-07.
                Assert.Throws<ArgumentException>(() => new SalesOrder().Create(Reader(Files.Header, Files.Widgets.Replace("01/12/2026", "2026-12-01")), false));
                Assert.Throws<ArgumentException>(() => new Quotation().Create(Reader(Files.Header, Files.Widgets.Replace("01/12/2026", "1/12/2026"))));
                new SalesOrder().Create(Reader(Files.Header, Files.Widgets.Replace("20/12/2026", "01/01/2020")), false);
                new CreditNote().Create(Reader(Files.Header, Files.Widgets.Replace("01/12/2026", "03/07/2026")), false);
                var documents = company.Rows("SOPOrderReturn").ToList();
                Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), documents[0].Attribute("RequestedDeliveryDate").Value);
                Assert.Equal("2026-12-01", documents[0].Attribute("DocumentDate").Value);
                Assert.Equal("2026-03-07", documents[1].Attribute("DocumentDate").Value);
            }
        }

        [Fact]
        public void QuoteLinesTakeTheFilesWarehouseUnitPriceAndDiscounts()
        {
            using (var company = new StandInCompany())
            {
                // Warehouse 2001, unit BOX, price 4.00 and discount value 0.50 give 2 x 4.00 -
                // 0.50 = 7.00; with OverridePricesDiscounts false the list 5.00 and no discount
                // apply.
                var row = Files.Widgets.Replace("1008,EACH,2,5.00,0,0", "2001,BOX,2,4.00,0,0.50");
                Assert.Contains("AAA001 Widget: 2 BOX x 4.00 less 0.50 = 7.00", new Quotation().Create(Reader(Files.Header, row)));
                Assert.Equal("2001", company.Rows("SOPOrderReturnLine").Single().Attribute("WarehouseID").Value);
                company.Edit(data => data.Root.Element("SOPUserPermission").SetAttributeValue("OverridePricesDiscounts", "false"));
                Assert.Contains("2 BOX x 5.00 less 0.00 = 10.00", new Quotation().Create(Reader(Files.Header, row)));
            }
        }

        [Fact]
        public void ConnectRunSelectsTheFirstCompanyAndPassesFailuresOn()
        {
            using (var company = new StandInCompany())
            {
                // Pointing SAGE200_STUB_DATA at the folder itself rather than its Companies
                // subfolder must let an ArgumentOutOfRangeException reach the caller.
                Connect.Run();
                Environment.SetEnvironmentVariable("SAGE200_STUB_DATA", company.Folder);
                Assert.Throws<ArgumentOutOfRangeException>(() => Connect.Run());
            }
        }

        [Fact]
        public void UnitIsMatchedByName()
        {
            using (new StandInCompany())
            {
                // BOX matches a unit; CRATE matches none, so the unit is left empty, hence the two
                // spaces in "1  x 10.00".
                var result = new SalesOrder().Create(Reader(Files.Header, Files.Widgets.Replace("EACH", "BOX"), Files.Gadget.Replace("EACH", "CRATE")), false);
                Assert.Contains("AAA001 Widget: 2 BOX x 5.00", result);
                Assert.Contains("BBB002 Gadget: 1  x 10.00", result);
            }
        }

        [Fact]
        public void FilePricesAndDiscountsApplyOnlyWithThePermission()
        {
            using (var company = new StandInCompany())
            {
                var row = Files.Widgets.Replace(",2,5.00,0,0", ",2,4.00,0,0.50");
                Assert.Contains("2 EACH x 4.00 less 0.50 = 7.00", new SalesOrder().Create(Reader(Files.Header, row), false));
                company.Edit(data => data.Root.Element("SOPUserPermission").SetAttributeValue("OverridePricesDiscounts", "false"));
                Assert.Contains("2 EACH x 5.00 less 0.00 = 10.00", new SalesOrder().Create(Reader(Files.Header, row), false));
            }
        }

        [Fact]
        public void CustomerOnCreditHoldIsPostedOnlyWhenHoldsAreOverridden()
        {
            using (new StandInCompany())
            {
                // A plain import of HOL001 throws Ex20301Exception; overrideCreditHolds set to
                // true lets the same file post.
                var held = Files.Widgets.Replace("ABE001", "HOL001");
                Assert.Throws<Ex20301Exception>(() => new SalesOrder().Create(Reader(Files.Header, held), false));
                Assert.Contains("Sales order 5001 for HOL001", new SalesOrder().Create(Reader(Files.Header, held), false, overrideCreditHolds: true));
            }
        }
    }
}
