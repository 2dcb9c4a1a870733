using Sage.ObjectStore;
using System.Runtime.Serialization;
using Sage.ObjectStore.Builder;
using Sage.Services.Core.ServiceModel;
using System.ComponentModel;

namespace Drareno.DRADARIO.SalesOrderDefaultCarriage
{
    /// <summary />
    [DataContract(Namespace = "http://schemas.sage.com/sage200/2011/", IsReference = true)]
    public class DRADARIOSettings : PersistentDRADARIOSettings
    {
        /// <summary />
        public DRADARIOSettings() : base() { }

        /// <summary />
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Sage.ObjectStore.PersistentObject Owner
        {
            // The prototype object tells the query which type to load, so rows come back as
            // DRADARIOSetting. It is created once on first access.
            get
            {
                if (Query.Owner == null)
                    Query.Owner = new DRADARIOSetting();
                return Query.Owner;
            }
        }

        /// <summary>
        /// Element indexer.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new virtual DRADARIOSetting this[int index]
        {
            get { return (DRADARIOSetting)base[index]; }
            set { base[index] = value; }
        }

		/// <summary>
		/// First element.
		/// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new virtual DRADARIOSetting First { get { return (DRADARIOSetting)base.First; } }
    }
}
