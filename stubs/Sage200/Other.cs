// Stand-in for the rest of the Sage 200 surface that the code names: the licence check (always
// refused), logon, clock, warnings, and the project costing, card payment, tax and report members
// that only never-run code reaches, in their plainest form.
using System;
using System.Collections.Generic;
using Sage.Accounting.SOP;
using Sage.Common.Data;
using Sage.ObjectStore;

namespace Sage.Common
{
    /// <summary>
    /// Each static Factory property holds one shared instance, and the fetch methods look up a row
    /// through PersistentObject.Fetch by a property name and a value. Criteria.Add creates an empty
    /// criterion, appends it and returns it so the caller can fill in Name and Values. A
    /// coordinator marks its line as a cost type only when the line is an SOPStandardItemLine. Each
    /// namespace at the end holds only an empty internal class, so that its name can be imported.
    /// </summary>
    public static class Clock
    {
        public static DateTime Today => DateTime.Today;
    }
}

namespace Sage.Data.Common
{
    /// <summary>The licence check: no Sage licence exists here, so every feature is refused.</summary>
    public class Entity
    {
        public static Entity Instance { get; } = new Entity();
        public bool IsLicensed(string feature) => false;
    }
}

namespace Sage.Accounting.SageEnums
{
    public class LogonFlags
    {
        public bool UnattendedMode { get; set; }
    }
}

namespace Sage.MMS.SAA.Client
{
    public static class SAAClientAPI
    {
        /// <summary>
        /// Does nothing in this stub and opens no session, unlike the Sage 200 client, which logs
        /// the user on.
        /// </summary>
        public static void Logon(Sage.Accounting.SageEnums.LogonFlags flags) { }
    }
}

namespace Sage.Accounting.Exceptions
{
    public class Ex20301Exception : Exception { }
    public class Ex20579Exception : Exception { }
    public class Ex21190Exception : Exception { }
    public class Ex40275Exception : Exception { }
    public class Ex40286Exception : Exception { }
    public class MustSelectRevenueItemException : Exception { }
}

namespace Sage.Accounting.Exceptions.Commercials
{
    public class Ex20319Exception : Exception { }
    public class Ex20320Exception : Exception { }
}

namespace Sage.Accounting.Exceptions.Common
{
    public class PropertyIsMandatoryException : Exception { }
}

namespace Sage.Accounting.Common.Exceptions
{
    public class AnalysisCodeValueDoesNotExistException : Exception { }
}

namespace Sage.Accounting.TaxModule
{
    public class TaxCode : PersistentObject { }

    public class TaxCodeFactory
    {
        public static TaxCodeFactory Factory { get; } = new TaxCodeFactory();
        public TaxCode FetchExemptTaxCode() => PersistentObject.Fetch(new TaxCode(), "Exempt", true);
        public TaxCode FetchTaxCodeWithCode(int code) => PersistentObject.Fetch(new TaxCode(), "Code", code);
    }
}

namespace Sage.Accounting.Reporting
{
    public class Criterion
    {
        public string Name { get; set; }
        public object[] Values { get; set; }
    }

    public class Criteria : List<Criterion>
    {
        public Criterion Add()
        {
            var criterion = new Criterion();
            Add(criterion);
            return criterion;
        }
    }

    public class Report
    {
        public Criteria Criteria { get; } = new Criteria();
        public string FileName { get; set; }
        public void Run() => throw new NotSupportedException("There is no report engine here.");
    }

    public class ReportingService
    {
        public Report CreateReport() => new Report();
    }
}

namespace Sage.Accounting.CardProcessing
{
    public enum CardTypeEnum { Visa, MasterCard }
}

namespace Sage.Accounting.CardProcessing.Client
{
    /// <summary>There is no card payment provider here: CreatePayment is refused.</summary>
    public class SOPCardProcessingAdaptor
    {
        public CardProcessing.CardTypeEnum CardType { get; set; }
        public string CardNumber { get; set; }
        public string CardHolderName { get; set; }
        public string CV2 { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public string BillingSurname { get; set; }
        public string BillingFirstnames { get; set; }
        public string BillingAddressLine1 { get; set; }
        public string BillingAddressLine2 { get; set; }
        public string BillingAddressLine3 { get; set; }
        public string BillingPostCode { get; set; }
        public void CreatePayment() => throw new NotSupportedException("There is no card payment provider here.");
    }
}

namespace Sage.Accounting.SOP.Factories
{
    public class SOPCardProcessingAdaptorFactory
    {
        public static SOPCardProcessingAdaptorFactory Factory { get; } = new SOPCardProcessingAdaptorFactory();
        public CardProcessing.Client.SOPCardProcessingAdaptor CreateNew(SOPOrder order) => new CardProcessing.Client.SOPCardProcessingAdaptor();
    }
}

namespace Sage.Accounting.ProjectCosting
{
    public enum PCProjectArchiveStatusEnum { Active, Current, Archived }
    public enum PCProjectItemTypeEnum { CostItem, GroupItem }
    public enum PCIntegrationOptionTypeEnum { RevenueAmount, CostValue, ProjectCosting, JobCosting, UseSelectedCostItem, UseLineCode }
    public enum CostRevenueTypeEnum { StandardCost, StandardRevenue, Cost, Revenue }

    public class PCProject : PersistentObject { }
    public class PCProjectCostItem : PersistentObject { }

    public class PCProjectFactory
    {
        public static PCProjectFactory Factory { get; } = new PCProjectFactory();
        public PCProject Fetch(DbKey key) => PersistentObject.Fetch(new PCProject(), "PCProjectID", key);
    }
}

namespace Sage.Accounting.ProjectCosting.Views
{
    public class PCProjectStatusView : PersistentObject
    {
        public const string PCProjectArchiveStatusIDPropertyName = "PCProjectArchiveStatusID";
        public const string AllowCostsPropertyName = "AllowCosts";
        public const string AllowRevenuePropertyName = "AllowRevenue";
        public DbKey PCProjectItemID => Get<DbKey>();
    }

    public class PCProjectStatusViews : PersistentObjectCollection<PCProjectStatusView> { }

    public class PCProjectCostAndGroupItemView : PersistentObject
    {
        public const string PCProjectItemTypeIDPropertyName = "PCProjectItemTypeID";
        public PCProjectCostItem ProjectItem => PersistentObject.Fetch(new PCProjectCostItem(), "PCProjectCostItemID", Fields["PCProjectItemID"].GetDbKey());
    }

    public class PCProjectCostAndGroupItemViews : PersistentObjectCollection<PCProjectCostAndGroupItemView>
    {
        public PCProjectCostAndGroupItemViews(PCProject project, PCIntegrationOptionTypeEnum option, CostRevenueTypeEnum type) { }
        public PCProjectCostAndGroupItemViews(PCProject project, List<PCIntegrationOptionTypeEnum> options, CostRevenueTypeEnum type) { }
    }
}

namespace Sage.Accounting.ProjectCosting.Integration
{
    public class SOPOrderReturnLineCoordinator
    {
        public SOPOrderReturnLineCoordinator(SOPOrderReturnLine line) { IsLineCostType = line is SOPStandardItemLine; }
        public PCProject Project { get; set; }
        public PCProjectCostItem RevenueProjectCostItem { get; set; }
        public PCProjectCostItem CostProjectCostItem { get; set; }
        public bool IsLineCostType { get; }
    }

    public class SOPOrderReturnLineCoordinatorFactory
    {
        public static SOPOrderReturnLineCoordinatorFactory Factory { get; } = new SOPOrderReturnLineCoordinatorFactory();
        public SOPOrderReturnLineCoordinator CreateNew(SOPOrderReturnLine line) => new SOPOrderReturnLineCoordinator(line);
    }
}

// Namespaces that the code imports but takes no member from.
namespace Sage.Accounting.Exceptions.ProjectCosting { internal static class Namespace { } }
namespace Sage.Accounting.Exceptions.SalesLedger { internal static class Namespace { } }
namespace Sage.Accounting.SOP.Exceptions { internal static class Namespace { } }
namespace Sage.Accounting.Stock.Exceptions { internal static class Namespace { } }
namespace Sage.Accounting.Financials { internal static class Namespace { } }
namespace Sage.Accounting.FinancialsSetup { internal static class Namespace { } }
namespace Sage.Accounting.PurchaseLedger { internal static class Namespace { } }
namespace Sage.Accounting.PersistentObjects { internal static class Namespace { } }
namespace Sage.Services.Core.ServiceModel { internal static class Namespace { } }
namespace Sage.Common.Syndication { internal static class Namespace { } }
