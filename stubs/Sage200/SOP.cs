// Stand-in for Sage 200's sales order processing documents: lines compute their totals, and Post
// stores the document with its lines in the active company's data file (see ObjectStore.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sage.Accounting.Common;
using Sage.Accounting.Exceptions;
using Sage.Accounting.OrderProcessing;
using Sage.Accounting.PriceBook;
using Sage.Accounting.SalesLedger;
using Sage.Accounting.Stock;
using Sage.Accounting.TaxModule;
using Sage.Common.Data;
using Sage.ObjectStore;

namespace Sage.Accounting.OrderProcessing
{
    /// <summary>
    /// A document keeps its lines in SOPOrderReturnLines, which points each added line back at the
    /// document and skips a line it already holds. Post numbers a document that has no number or a
    /// temporary one by counting its table's stored rows plus one (four stored rows give 0000005).
    /// It copies the delivery address only when UseInvoiceAddress is false, sums the line totals
    /// into TotalNetValue, then stores the document before its lines. A line stores nothing until
    /// its document has a row, so lines posted earlier wait in the collection. A line's total is
    /// its quantity times its price less its unit discount, rounded: 3 × (10.00 − 1.50) = 25.50.
    /// </summary>
    public enum LineTypeEnum { EnumLineTypeStandard, EnumLineTypeFreeText, EnumLineTypeCharge, EnumLineTypeComment }
}

namespace Sage.Accounting.Common
{
    public static class TemporaryDocumentNumberManager
    {
        internal const string Prefix = "TMP";
        private static int _last;
        public static string GetNextTemporaryDocumentNumber() => Prefix + (++_last).ToString("D7", CultureInfo.InvariantCulture);
    }

    public class AnalysisCodeValue
    {
        public string Value { get; set; }
    }

    public class AnalysisCode
    {
        public List<AnalysisCodeValue> Values { get; } = new List<AnalysisCodeValue>();
        public bool AllowOvertype { get; set; }
    }

    public class AnalysisCodeMapping
    {
        public string FriendlyPropertyName { get; set; }
        public string PropertyName { get; set; }
        public AnalysisCode AnalysisCode { get; set; }
    }
}

namespace Sage.Accounting.Common.Extensions
{
    public static class AnalysisCodeExtensions
    {
        public static void SetAnalysisFieldValueByPropertyName(this PersistentObject document, string propertyName, string value) =>
            document.Fields[propertyName].Value = value;
    }
}

namespace Sage.Accounting.SOP
{
    public enum SOPOrderEntryTypeEnum { Standard, Independent, EntryOrderReturn }
    public enum SOPOrderFulfilmentMethodEnum { FromStock, NoFulfilment }
    public enum SOPConfirmationIntentEnum { None, ConfirmLater }
    public enum SOPOrderPaymentTypeEnum { CashCardPayment, FixedPercent }

    public class SOPAdditionalCharge : PersistentSOPAdditionalCharge { }

    public class SOPAdditionalCharges : PersistentObjectCollection<SOPAdditionalCharge> { }

    public class SOPSetting : PersistentObject
    {
        public bool AutoGenOrderReturnNos => Get<bool>();
        public bool AmendAnalysisCodes => Get<bool>();
        public bool RecordCancelledOrdLines => Get<bool>();
    }

    public class SOPLedger
    {
        public SOPSetting Setting { get; private set; }
        public static SOPLedger CreateNew()
        {
            var setting = new SOPSetting();
            return new SOPLedger { Setting = PersistentObject.Fetch(setting, "SOPSettingID", 1) ?? setting };
        }
    }

    /// <summary>The logged-on user's SOP permissions (the first row: there is one user here).</summary>
    public class SOPUserPermission : PersistentObject
    {
        public bool AdminAccess { get => Get<bool>(); set => Set(value); }
        public bool OverrideCreditHolds => Get<bool>();
        public bool OverridePricesDiscounts => Get<bool>();
        public bool OverrideFulfilmentMethod => Get<bool>();
        public bool OverrideConfirmationMethod => Get<bool>();

        internal static SOPUserPermission Current()
        {
            var permission = new SOPUserPermission();
            permission.Load(CompanyData.Current.Rows("SOPUserPermission").First());
            return permission;
        }
    }

    public class SOPPaymentMethod : PersistentObject
    {
        public string Name { get => Get<string>(); set => Set(value); }
    }

    public class SOPPaymentMethods : PersistentObjectCollection<SOPPaymentMethod>
    {
        public SOPPaymentMethods(bool online) { }
    }

    public class SOPPaymentDetails
    {
        public SOPPaymentMethod PaymentMethod { get; set; }
    }

    public class SOPDocDelAddress
    {
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string AddressLine4 { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string PostCode { get; set; }
        public string Contact { get; set; }
    }

    public class SOPInvoiceCreditLines : List<object>
    {
        public object First => this.FirstOrDefault();
    }

    public class SOPOrderReturnLines : IEnumerable
    {
        private readonly SOPOrderReturn _order;
        private readonly List<SOPOrderReturnLine> _lines = new List<SOPOrderReturnLine>();
        internal SOPOrderReturnLines(SOPOrderReturn order) { _order = order; }

        public int Count => _lines.Count;

        public void Add(SOPOrderReturnLine line)
        {
            line.SOPOrderReturn = _order;
            if (!_lines.Contains(line))
                _lines.Add(line);
        }

        public void Remove(SOPOrderReturnLine line)
        {
            _lines.Remove(line);
            line.Delete();
        }

        public void Update()
        {
            foreach (var line in _lines)
                line.Update();
        }

        public IEnumerator GetEnumerator() => _lines.ToList().GetEnumerator();
    }

    /// <summary>A sales document: an order, a quotation or a credit note.</summary>
    [PersistentObject(TableName = "SOPOrderReturn")]
    public class SOPOrderReturn : PersistentObject
    {
        private Customer _customer;
        private SOPUserPermission _permission;

        public SOPOrderReturn() { Lines = new SOPOrderReturnLines(this); }

        protected virtual string DocumentTypeName => "Sales order";

        public SOPOrderEntryTypeEnum EntryType { get => Get<SOPOrderEntryTypeEnum>(); set => Set(value); }

        public Customer Customer
        {
            get => _customer;
            set
            {
                _customer = value;
                Fields["CustomerID"].Value = value?.PrimaryKey.GetDbKey();
                Fields["CustomerReference"].Value = value?.Reference;
            }
        }

        public DbKey CustomerDbKey => Fields["CustomerID"].GetDbKey();
        public string DocumentNo { get => Get<string>(); set => Set(value); }
        public DateTime DocumentDate { get => Get<DateTime>(); set => Set(value); }
        public DateTime RequestedDeliveryDate { get => Get<DateTime>(); set => Set(value); }
        public DateTime PromisedDeliveryDate { get => Get<DateTime>(); set => Set(value); }
        public string CustomerDocumentNo { get => Get<string>(); set => Set(value); }
        public string ExternalReference { get => Get<string>(); set => Set(value); }
        public SOPOrderReturnLines Lines { get; }
        public SOPUserPermission SOPUserPermission => _permission ?? (_permission = SOPUserPermission.Current());
        public bool UseInvoiceAddress { get; set; } = true;
        public SOPDocDelAddress SOPDocDelAddress { get; } = new SOPDocDelAddress();
        public Warehouse Warehouse { get; set; }

        public string AnalysisCode1 { get => Get<string>(); set => Set(value); }
        public string AnalysisCode2 { get => Get<string>(); set => Set(value); }
        public string AnalysisCode3 { get => Get<string>(); set => Set(value); }
        public string AnalysisCode4 { get => Get<string>(); set => Set(value); }
        public string AnalysisCode5 { get => Get<string>(); set => Set(value); }
        public string AnalysisCode6 { get => Get<string>(); set => Set(value); }
        public string AnalysisCode7 { get => Get<string>(); set => Set(value); }
        public string AnalysisCode8 { get => Get<string>(); set => Set(value); }
        public string AnalysisCode9 { get => Get<string>(); set => Set(value); }
        public string AnalysisCode10 { get => Get<string>(); set => Set(value); }
        public string AnalysisCode11 { get => Get<string>(); set => Set(value); }
        public string AnalysisCode12 { get => Get<string>(); set => Set(value); }
        public List<AnalysisCodeMapping> AnalysisCodeMappings { get; } = new List<AnalysisCodeMapping>();

        public decimal SettlementDiscPercent { get; set; }
        public short SettlementDiscountDays { get; set; }
        public DiscountOrSurchargeTypeEnum DiscountOrSurchargeType { get; set; }
        public decimal DocumentDiscountPercentValue { get; set; }
        public bool PaymentWithOrder { get; set; }
        public bool InvoicePaymentImmediately { get; set; }
        public SOPOrderPaymentTypeEnum PaymentType { get; set; }
        public decimal PaymentValue { get; set; }
        public SOPPaymentMethod PaymentMethod { get; set; }
        public SOPPaymentDetails PaymentDetails { get; } = new SOPPaymentDetails();
        public SOPInvoiceCreditLines SOPInvoiceCreditLines { get; } = new SOPInvoiceCreditLines();

        public decimal TotalNetValue => Get<decimal>();

        public void CalculateValues() =>
            Fields["TotalNetValue"].Value = Lines.Cast<SOPOrderReturnLine>().Sum(l => l.LineTotalValue);

        /// <summary>Stores the document and its lines, numbering it when it has no number of its own.</summary>
        public virtual void Post(bool postProjectRevenueDoc)
        {
            if (string.IsNullOrEmpty(DocumentNo) || DocumentNo.StartsWith(TemporaryDocumentNumberManager.Prefix))
                DocumentNo = (CompanyData.Current.Rows(TableName).Count() + 1).ToString("D7", CultureInfo.InvariantCulture);
            Fields["DocumentType"].Value = DocumentTypeName;
            if (!UseInvoiceAddress)
            {
                Fields["DeliveryAddress"].Value = string.Join(", ", new[] { SOPDocDelAddress.AddressLine1, SOPDocDelAddress.AddressLine2,
                    SOPDocDelAddress.AddressLine3, SOPDocDelAddress.AddressLine4, SOPDocDelAddress.City, SOPDocDelAddress.County,
                    SOPDocDelAddress.PostCode }.Where(s => !string.IsNullOrEmpty(s)));
                Fields["DeliveryContact"].Value = SOPDocDelAddress.Contact;
            }
            CalculateValues();
            Update();
            Lines.Update();
        }

        protected void Confirm()
        {
            if (Customer != null && Customer.OnHold && !Application.AllowableWarnings.IsAllowed(this, typeof(Ex20301Exception)))
                throw new Ex20301Exception();
        }

        public override string ToString()
        {
            var lines = Lines.Cast<SOPOrderReturnLine>().ToList();
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} for {2} {3}: {4} lines, total {5:0.00}", DocumentTypeName, DocumentNo,
                Customer?.Reference, Customer?.Name, lines.Count, lines.Sum(l => l.LineTotalValue))
                + string.Concat(lines.Select(l => Environment.NewLine + "  " + l));
        }
    }

    public class SOPOrder : SOPOrderReturn
    {
        public void Confirm(bool confirmLines, bool applyReserve, bool autoFulfil) => Confirm();
        public void Post(bool confirmLines, bool applyReserve) => Post(false);
        public void OnlinePrePost(bool confirmLines, bool applyReserve, bool autoFulfil) => Confirm();
    }

    public class SOPQuote : SOPOrderReturn
    {
        protected override string DocumentTypeName => "Sales quotation";
    }

    public class SOPCreditNoteReturn : SOPOrderReturn
    {
        protected override string DocumentTypeName => "Sales credit note";
        public void Confirm(bool continueOnLineCheckingOnly) => Confirm();
    }

    /// <summary>A line: its total is the quantity times the price less the unit discount.</summary>
    [PersistentObject(TableName = "SOPOrderReturnLine")]
    public class SOPOrderReturnLine : PersistentObject
    {
        public SOPOrderReturn SOPOrderReturn { get; set; }
        public virtual LineTypeEnum LineType => LineTypeEnum.EnumLineTypeStandard;
        public string ItemCode { get => Get<string>(); set => Set(value); }
        public string ItemDescription { get => Get<string>(); set => Set(value); }
        public string UnitName { get => Get<string>(); set => Set(value); }
        public decimal LineQuantity { get => Get<decimal>(); set => Set(value); }
        public virtual decimal UnitSellingPrice { get => Get<decimal>(); set => Set(value); }
        public decimal UnitDiscountValue { get => Get<decimal>(); set => Set(value); }

        public decimal UnitDiscountPercent
        {
            get => UnitSellingPrice == 0 ? 0 : Math.Round(UnitDiscountValue * 100 / UnitSellingPrice, 2);
            set => UnitDiscountValue = Math.Round(UnitSellingPrice * value / 100, 2);
        }

        public virtual decimal LineTotalValue
        {
            get => Math.Round(LineQuantity * (UnitSellingPrice - UnitDiscountValue), 2);
            set => UnitSellingPrice = (LineQuantity == 0 ? value : value / LineQuantity) + UnitDiscountValue;
        }

        public TaxCode TaxCode { get; set; }
        public SOPConfirmationIntentEnum ConfirmationIntentType { get; set; }
        public string DespatchNoteComment { get; set; }

        /// <summary>Adds the line to its order; it is stored with the order, or at once when the order is stored.</summary>
        public virtual void Post(bool postProjectRevenueDoc = false)
        {
            SOPOrderReturn?.Lines.Add(this);
            Update();
        }

        public override void Update()
        {
            if (SOPOrderReturn?.Row == null)
                return;
            Fields["SOPOrderReturnID"].Value = SOPOrderReturn.PrimaryKey.GetDbKey();
            Fields["LineType"].Value = LineType;
            Fields["LineTotalValue"].Value = LineTotalValue;
            base.Update();
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} {1}: {2:0.##} {3} x {4:0.00} less {5:0.00} = {6:0.00}",
            ItemCode, ItemDescription, LineQuantity, UnitName, UnitSellingPrice, UnitDiscountValue, LineTotalValue);
    }

    public class SOPStandardItemLine : SOPOrderReturnLine
    {
        private StockItem _item;
        private StockItemUnit _sellingUnit;

        public StockItem Item
        {
            get => _item;
            set
            {
                _item = value;
                ItemCode = value.Code;
                ItemDescription = value.Name;
                UnitSellingPrice = value.SellingPrice;
            }
        }

        public WarehouseItem WarehouseItem
        {
            get => null;
            set => Fields["WarehouseID"].Value = value.Warehouse.WarehouseID;
        }

        public SOPOrderFulfilmentMethodEnum FulfilmentMethod { get; set; }

        public StockItemUnit SellingUnit
        {
            get => _sellingUnit;
            set
            {
                _sellingUnit = value;
                UnitName = value.Name;
            }
        }

        public StockItemUnit PricingUnit { get; set; }
        public string PickingListComment { get; set; }
    }

    public class SOPFreeTextLine : SOPOrderReturnLine
    {
        public override LineTypeEnum LineType => LineTypeEnum.EnumLineTypeFreeText;
    }

    public class SOPCommentLine : SOPOrderReturnLine
    {
        public override LineTypeEnum LineType => LineTypeEnum.EnumLineTypeComment;
        public bool ShowOnCustomerDocs { get; set; }
        public bool ShowOnDespatchNote { get; set; }
        public override string ToString() => "Comment: " + ItemDescription;
    }

    /// <summary>A charge line: its value comes from its stored charge unless it is set.</summary>
    public class SOPAdditionalChargeLine : SOPOrderReturnLine
    {
        private SOPAdditionalCharge _storedCharge;

        public override LineTypeEnum LineType => LineTypeEnum.EnumLineTypeCharge;

        public SOPAdditionalCharge StoredCharge
        {
            get => _storedCharge;
            set
            {
                _storedCharge = value;
                ItemCode = value?.Code;
                ItemDescription = value?.Name;
                ChargeValue = value?.ChargeValue ?? 0;
            }
        }

        public decimal ChargeValue { get => Get<decimal>(); set => Set(value); }
        public override decimal UnitSellingPrice { get => ChargeValue; set => ChargeValue = value; }
        public override decimal LineTotalValue { get => ChargeValue; set => ChargeValue = value; }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} {1}: charge = {2:0.00}", ItemCode, ItemDescription, ChargeValue);
    }
}
