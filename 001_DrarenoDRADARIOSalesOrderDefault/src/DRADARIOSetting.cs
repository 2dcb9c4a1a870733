using Sage.Common.Syndication;
using Sage.ObjectStore;
using Sage.ObjectStore.Builder;
using Sage.Services.Core.ServiceModel;
using Sage.Accounting.SOP;
using System.ComponentModel;

namespace Drareno.DRADARIO.SalesOrderDefaultCarriage
{
    /// <summary>
    /// The '<see cref="DRADARIOSetting"/>' object relates to the '<see cref="DRADARIOSettings"/>'
    /// collection.
    /// <para>
    /// For more details on object model inheritance please see the Sage 200 Extra Online help:
    /// '<b>Reference and Information / Add-ons / Developer's information / Object-oriented programming (C#) / Object Model inheritance</b>'.
    /// </para>
    /// </summary>
    public class DRADARIOSetting : PersistentDRADARIOSetting
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public DRADARIOSetting()
            : base()
        {
        }

        /// <summary>
        /// Intended for internal use only.
        /// </summary>
        /// <param name="connectionData">An open connection to Sage 200 data storage.</param>
        /// <param name="metaDataType">This is an internal implementation detail and should not be used in your code.</param>
        public DRADARIOSetting(Sage.ObjectStore.ConnectionData connectionData, System.Type metaDataType)
            : base(connectionData, metaDataType)
        {
        }

        /// <summary />
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new virtual Sage.Accounting.SOP.SOPAdditionalCharge CarriageCharge
        {
            // Loads the linked charge as the full SOP type on first read, then keeps it until
            // CarriageChargeDbKey changes.
            get
            {
                //Defer loading the object until it is requested
                if (_CarriageChargeObject.IsNull)
                    _CarriageChargeObject.ValueRaw = GetForeignObject(new Sage.Accounting.SOP.SOPAdditionalCharge(), _CarriageCharge.GetDbKey());
                return (Sage.Accounting.SOP.SOPAdditionalCharge)_CarriageChargeObject.Value;
            }
            // Setting goes through the base property, which also stores the key.
            set
            {
                base.CarriageCharge = value;
            }
        }


    }
}
