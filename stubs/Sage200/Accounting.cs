// Stand-in for the Sage 200 application object, its company list, sales ledger, price bands and
// stock: lookups read the active company's data file (see ObjectStore.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.Accounting.Stock;
using Sage.Common.Data;
using Sage.ObjectStore;

namespace Sage.Accounting
{
    public class Company
    {
        internal readonly string File;
        internal Company(string file, string name) { File = file; Name = name; }
        public string Name { get; }
    }

    public class Companies
    {
        private readonly List<Company> _companies = CompanyData.All().Select(c => new Company(c.Path_, c.Name)).ToList();
        public int Count => _companies.Count;
        public Company this[int index] => _companies[index];
    }

    /// <summary>The logged-on Sage 200 session: the company list and the active company.</summary>
    public class Application
    {
        private Company _activeCompany;

        public Companies Companies { get; } = new Companies();

        public Company ActiveCompany
        {
            get => _activeCompany;
            set
            {
                _activeCompany = value;
                // Choosing a company here loads its XML data file into CompanyData.Active, whereas
                // Sage 200 opens the company's SQL Server database.
                CompanyData.Active = value == null ? null : new CompanyData(value.File);
            }
        }

        /// <summary>
        /// Connect does nothing in this stub, unlike Sage 200, where it connects to the Sage 200
        /// system.
        /// </summary>
        public void Connect() { }

        public void Disconnect() => ActiveCompany = null;

        public static AllowableWarnings AllowableWarnings { get; } = new AllowableWarnings();

        /// <summary>
        /// Returns a lock that ignores the object and locks nothing, unlike Sage 200, where the
        /// object stays locked against other users until the lock is disposed.
        /// </summary>
        public static ActiveLock Lock(PersistentObject persistentObject) => new ActiveLock();

        public static Reporting.ReportingService ReportingService { get; } = new Reporting.ReportingService();
    }

    /// <summary>Warnings that an object may pass through, by exception type.</summary>
    public class AllowableWarnings
    {
        private readonly HashSet<Tuple<object, Type>> _allowed = new HashSet<Tuple<object, Type>>();
        public void Add(object owner, Type warning) => _allowed.Add(Tuple.Create(owner, warning));
        public void Delete(object owner, Type warning) => _allowed.Remove(Tuple.Create(owner, warning));
        public bool IsAllowed(object owner, Type warning) => _allowed.Contains(Tuple.Create(owner, warning));
    }

    [PersistentObject(TableName = "SOPAdditionalCharge")]
    public class PersistentSOPAdditionalCharge : PersistentObject
    {
        public string Code { get => Get<string>(); set => Set(value); }
        public string Name { get => Get<string>(); set => Set(value); }
        /// <summary>The standard charge.</summary>
        public decimal ChargeValue { get => Get<decimal>(); set => Set(value); }
        public override string ToString() => Name;
    }
}

namespace Sage.Accounting.SalesLedger
{
    [PersistentObject(TableName = "SLCustomerAccount")]
    public class Customer : PersistentObject
    {
        public string Reference { get => Get<string>(); set => Set(value); }
        public string Name { get => Get<string>(); set => Set(value); }
        public DbKey PriceBandID { get => Get<DbKey>(); set => Set(value); }
        public bool OnHold { get => Get<bool>(); set => Set(value); }
        public Customer CustomerAccount => this;
    }

    public class Customers : PersistentObjectCollection<Customer> { }

    public class CustomerFactory
    {
        public static CustomerFactory Factory { get; } = new CustomerFactory();
        public Customer Fetch(string reference) => PersistentObject.Fetch(new Customer(), "Reference", reference);
    }

    public class CustomersFactory
    {
        public static CustomersFactory Factory { get; } = new CustomersFactory();
        public Customers CreateNew() => new Customers();
    }
}

namespace Sage.Accounting.PriceBook
{
    public class PriceBand : PersistentObject
    {
        public string Name { get => Get<string>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
    }

    public class PriceBands : PersistentObjectCollection<PriceBand> { }

    public enum DiscountOrSurchargeTypeEnum { Discount, Surcharge }
}

namespace Sage.Accounting.Stock
{
    public enum StockItemTypeEnum { EnumStockItemTypeStock, EnumStockItemTypeService, EnumStockItemTypeMisc }
    public enum UnitTypeEnum { Stocking, Selling, Pricing, SellingPricing }
    public enum WarehouseTypeEnum { Stocked, Unstocked }

    public class StockItem : PersistentObject
    {
        public DbKey Item => PrimaryKey.GetDbKey();
        public string Code { get => Get<string>(); set => Set(value); }
        public string Name { get => Get<string>(); set => Set(value); }
        public StockItemTypeEnum ItemType { get => Get<StockItemTypeEnum>(); set => Set(value); }
        /// <summary>The standard selling price that a line takes when the price is not overridden.</summary>
        public decimal SellingPrice { get => Get<decimal>(); set => Set(value); }
    }

    /// <summary>Stock items, and the item with a code: an unknown code throws ArgumentOutOfRangeException.</summary>
    public class StockItems : PersistentObjectCollection<StockItem>
    {
        public StockItem this[string code] => (StockItem)ByColumn("Code", code);
    }

    public class Warehouse : PersistentObject
    {
        public DbKey WarehouseID => PrimaryKey.GetDbKey();
        public string Name { get => Get<string>(); set => Set(value); }
        public WarehouseTypeEnum WarehouseType { get => Get<WarehouseTypeEnum>(); set => Set(value); }
        public bool UseForSalesTrading { get => Get<bool>(); set => Set(value); }
    }

    /// <summary>A stock item's holding in one warehouse.</summary>
    [PersistentObject(TableName = "WarehouseItem")]
    public class WarehouseItem : PersistentObject
    {
        public DbKey Item => Fields["ItemID"].GetDbKey();
        public Warehouse Warehouse => PersistentObject.Fetch(new Warehouse(), "WarehouseID", Fields["WarehouseID"].GetDbKey());
        public decimal FreeStockAvailable { get => Get<decimal>(); set => Set(value); }
        public WarehouseTypeEnum WarehouseTypeDbKey => Warehouse?.WarehouseType ?? WarehouseTypeEnum.Unstocked;
        public bool UseForSalesTrading => Warehouse?.UseForSalesTrading ?? false;
    }

    public class StockItemUnit : PersistentObject
    {
        public string Name { get => Get<string>(); set => Set(value); }
        public DbKey ItemID => Fields["ItemID"].GetDbKey();
        public UnitTypeEnum UnitOfMeasureTypeID => Get<UnitTypeEnum>();
    }

    public class StockItemHoldingInsufficientException : Exception { }
}

namespace Sage.Accounting.Stock.Views
{
    public class WarehouseStockItemView : WarehouseItem
    {
        public WarehouseItem WarehouseItem => this;
    }

    public class WarehouseStockItemViews : PersistentObjectCollection<WarehouseStockItemView> { }

    public class StockItemWarehouseView : WarehouseItem
    {
        public WarehouseItem WarehouseItem => this;
    }

    public class StockItemWarehouseViews : PersistentObjectCollection<StockItemWarehouseView> { }

    [PersistentObject(TableName = "StockItemUnit")]
    public class StockItemUnitView : StockItemUnit
    {
        public StockItemUnit StockItemUnit => this;
    }

    public class StockItemUnitViews : PersistentObjectCollection<StockItemUnitView> { }
}
