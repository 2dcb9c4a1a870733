using System;
using Sage.ObjectStore;
using Sage.Common.Data;
using System.Runtime.Serialization;
using System.Data;
using Sage.ObjectStore.Builder;
using Sage.Services.Core.ServiceModel;
using System.ComponentModel;

namespace Drareno.DRADARIO.SalesOrderDefaultCarriage
{
    /// <summary>
    /// A persistent object ('table') that provides a table to share settings among all users.
    /// </summary>
    [PersistentObjectAttribute(Name = "DRADARIOSetting", TableName = "DRADARIOSetting")]
    [DataContract(Namespace = "http://schemas.sage.com/sage200/2011/", IsReference = true), 
     ParentRelationship(InsertOperation = Sage.ObjectStore.Builder.InsertOperation.Cascade, DeleteOperation = Sage.ObjectStore.Builder.DeleteOperation.Cascade, ParentTable = "SOPAdditionalCharge", ParentObject = "Drareno.DRADARIO.SalesOrderDefaultCarriage.SOP.SOPAdditionalCharge", ParentKey = "SOPAdditionalChargeID", ChildKey = "CarriageCharge")]
    public class PersistentDRADARIOSetting : PersistentObject
    {
        /// <summary>Provides access to the field 'DRADARIOSetting'.</summary>
        public const string FIELD_DRADARIOSETTING = "DRADARIOSetting";
        /// <summary />
        protected Field _DRADARIOSetting;
        /// <summary>Provides access to the field 'ApplyCarriageCharge'.</summary>
        public const string FIELD_APPLYCARRIAGECHARGE = "ApplyCarriageCharge";
        /// <summary />
        protected Field _ApplyCarriageCharge;
        /// <summary>Provides access to the field 'MinimumOrderTotal'.</summary>
        public const string FIELD_MINIMUMORDERTOTAL = "MinimumOrderTotal";
        /// <summary />
        protected Field _MinimumOrderTotal;
        /// <summary />
        public const string FIELD_CARRIAGECHARGEDBKEY = "CarriageChargeDbKey";
        /// <summary />
        protected Field _CarriageCharge;
        /// <summary />
        public const string FIELD_CARRIAGECHARGEOBJECT = "CarriageCharge";
        /// <summary />
        protected Field _CarriageChargeObject;

        /// <summary>
        /// Initializes a new instance of the PersistentDRADARIOSetting class.
        /// </summary>
        public PersistentDRADARIOSetting()
            : base()
        {
        }

        /// <summary>
        /// Intended for internal use only.
        /// </summary>
        /// <param name="connectionData">An open connection to Sage 200 data storage.</param>
        /// <param name="metaDataType">This is an internal implementation detail and should not be used in your code.</param>
        public PersistentDRADARIOSetting(Sage.ObjectStore.ConnectionData connectionData, Type metaDataType)
            : base(connectionData, metaDataType)
        {
        }

        /// <summary>
        /// Database column name: 'DRADARIOSettingID'.
        /// Storage type: Int64 (Int64/Take).
        /// .Net type: Sage.Common.Data.DbKey
        /// <para>This property is mapped to a read-only database column.</para>
        /// <para>This property corresponds to a primary key ('table') column.</para>
        /// </summary>
        [MetaDataField(ColumnName="DRADARIOSettingID", IsPrimaryKey=true, AllowOverwrite=Sage.ObjectStore.Builder.AllowOverwriteType.AfterPropertyUpdate, IsReadOnly=true, IsIndexed=true, IsUnique=true, DbType=DbType.Int64, Precision=11), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Sage.Common.Data.DbKey DRADARIOSetting { get { return _DRADARIOSetting.GetDbKey(); } }

        /// <summary>
        /// Storage type: Boolean/Bit.
        /// <para />
        /// .Net type: bool
        /// </summary>
        [MetaDataField(DbType=DbType.Boolean), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ApplyCarriageCharge
        {
            get { return _ApplyCarriageCharge.GetBoolean(); }
            set { _ApplyCarriageCharge.Value = value; }
        }

        /// <summary>
        /// Storage type: Decimal (Decimal/VarNum).
        /// <para />
        /// .Net type: decimal
        /// </summary>
        [MetaDataField(DbType=DbType.Decimal, Precision=11), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual decimal MinimumOrderTotal
        {
            get { return _MinimumOrderTotal.GetDecimal(); }
            set { _MinimumOrderTotal.Value = value; }
        }

        /// <summary>
        /// Storage type: Int64 (Int64/Take).
        /// <para />
        /// .Net type: Sage.Common.Data.DbKey
        /// </summary>
        [MetaDataField(FieldPropertyName="_CarriageCharge", ColumnName="CarriageCharge", DbType=DbType.Int64, Precision=11, LinkedFieldName="CarriageCharge"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Sage.Common.Data.DbKey CarriageChargeDbKey
        {
            // Changing the key clears the cached object, so the next read of CarriageCharge loads
            // the new record.
            get { return _CarriageCharge.GetDbKey(); }
            set
            {
                if (value != _CarriageCharge.GetDbKey())
                    _CarriageChargeObject.Value = null;
                _CarriageCharge.Value = value;
            }
        }

        /// <summary>
        /// Storage type: Object (Binary Serialized Object).
        /// <para />
        /// .Net type: Sage.Accounting.PersistentSOPAdditionalCharge
        /// <para />
        /// Linked field: 'CarriageChargeDbKey'.
        /// </summary>
        [MetaDataField(FieldPropertyName="_CarriageChargeObject", DbType=DbType.Object, LinkedFieldName="CarriageChargeDbKey", IsNullable = true, IsTransient=true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Sage.Accounting.PersistentSOPAdditionalCharge CarriageCharge
        {
            get
            {
                //Defer loading the object until it is requested
                if (_CarriageChargeObject.IsNull)
                    _CarriageChargeObject.ValueRaw = GetForeignObject(new Sage.Accounting.PersistentSOPAdditionalCharge(), _CarriageCharge.GetDbKey());
                return (Sage.Accounting.PersistentSOPAdditionalCharge)_CarriageChargeObject.Value;
            }
            // Keeps the key and the cached object in step; null clears both.
            set
            {
                _CarriageChargeObject.Value = value;
                if (value == null)
                    _CarriageCharge.Value = null;
                else
                    _CarriageCharge.Value = CarriageCharge.PrimaryKey.Value;
            }
        }


    }
}
