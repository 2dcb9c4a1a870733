using System.Runtime.Serialization;
using Sage.ObjectStore;
using System;
using System.ComponentModel;

namespace Drareno.DRADARIO.SalesOrderDefaultCarriage
{
    /// <summary>
    /// Stores the shared settings for the MMS DSL 001 Setting add-on.
    /// <para>
    /// For more details on object model inheritance please see the Sage 200 Extra Online help:
    /// '<b>Reference and Information / Add-ons / Developer's information / Object-oriented programming (C#) / Object Model inheritance</b>'.
    /// </para>
    /// </summary>
    [DataContract(Namespace = "http://schemas.sage.com/sage200/2011/", IsReference = true)]
    public class PersistentDRADARIOSettings : PersistentObjectCollection
    {
        /// <summary />
        public PersistentDRADARIOSettings() : base() { }

        /// <summary />
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Sage.ObjectStore.PersistentObject Owner
        {
            // Supplies the prototype that the base collection uses to type and query the rows.
            get
            {
                if (Query.Owner == null)
                    Query.Owner = new PersistentDRADARIOSetting();
                return Query.Owner;
            }
        }

        /// <summary>
        /// The element at the specified index.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual new PersistentDRADARIOSetting this[int index]
        {
            get { return (PersistentDRADARIOSetting)base[index]; }
            set { base[index] = value; }
        }

        /// <summary>
        /// First element.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new virtual PersistentDRADARIOSetting First { get { return (PersistentDRADARIOSetting)base.First; } }
    }
}
