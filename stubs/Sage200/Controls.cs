// Stand-in for Sage 200's WinForms controls, its data form base and the amendability layer through
// which the desktop client hands its forms to add-ons. The controls derive from the WinForms
// controls that Mono runs and carry only the members the code sets or reads.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Sage.Accounting.SOP;
using Sage.ObjectStore;

namespace Sage.Common.Controls
{
    public enum ButtonType { Normal, Save, Close }
    public enum ButtonAlignmentInContainer { Left, Right }
    public enum ControlAlignmentInContainer { Left, Right }
    public enum ButtonPanelOrientation { Horizontal, Vertical }
    public enum CaptionAlignment { Left, Center, Right }

    public class Button : System.Windows.Forms.Button
    {
        public ButtonType Type { get; set; }
        public string ToolTipText { get; set; }
        public ButtonAlignmentInContainer Alignment { get; set; }
        public ControlAlignmentInContainer ControlAlignment { get; set; }
    }

    public class ButtonPanel : Panel, ISupportInitialize
    {
        public ButtonPanelOrientation Orientation { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class CheckBox : System.Windows.Forms.CheckBox { }

    public class GroupBox : System.Windows.Forms.GroupBox
    {
        public bool IgnoreTextFormatting { get; set; }
    }

    public class Label : System.Windows.Forms.Label
    {
        public Control AssociatedHorizontalControl { get; set; }
        public bool IgnoreTextFormatting { get; set; }
        public string ToolTip { get; set; }
    }

    public class TabControl : System.Windows.Forms.TabControl { }

    public class ListColumn : ColumnHeader
    {
        public string Caption { get => Text; set => Text = value; }
        public string DisplayMember { get; set; }
        public bool IgnoreTotalTheming { get; set; }
        public string SavedMementoName { get; set; }
        public Color TotalBackColor { get; set; }
        public Color TotalForeColor { get; set; }
    }

    public class ListItem : ListViewItem
    {
        public ListItem(object dataSource, string[] texts) : base(texts) { DataSource = dataSource; }
        public object DataSource { get; }
    }

    /// <summary>A list showing one row per item of its data source, refilled whenever a collection is found again.</summary>
    public class List : ListView, ISupportInitialize
    {
        private object _dataSource;

        public List()
        {
            View = View.Details;
            FullRowSelect = true;
        }

        public bool AllowSort { get; set; }
        public int CardWidth { get; set; }
        public string CheckedDisplayMember { get; set; }
        public string ChildMember { get; set; }
        public object CustomContextMenu { get; set; }
        public Color FaintHighlightColor { get; set; }
        public string GroupMember { get; set; }
        public object ListPresenter { get; set; }
        public Color SelectedBackColor { get; set; }
        public Color SelectedForeColor { get; set; }
        public string TotalText { get; set; }

        public object DataSource
        {
            get => _dataSource;
            set
            {
                if (_dataSource is PersistentObjectCollection old)
                    old.Found -= Refill;
                _dataSource = value;
                if (value is PersistentObjectCollection collection)
                    collection.Found += Refill;
                Refill(this, EventArgs.Empty);
            }
        }

        public new ListItem FocusedItem => (ListItem)base.FocusedItem;

        private void Refill(object sender, EventArgs e)
        {
            Items.Clear();
            foreach (var item in (_dataSource as IEnumerable ?? new object[0]))
            {
                var texts = Columns.OfType<ListColumn>().Select(c => Field.Text((item as PersistentObject)?.Resolve(c.DisplayMember))).ToArray();
                Items.Add(new ListItem(item, texts));
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace Sage.ObjectStore.Controls
{
    public class GridColumn : Sage.Common.Controls.ListColumn
    {
        public bool AutoSize { get; set; }
        public Sage.Common.Controls.CaptionAlignment Alignment { get; set; }
        public ContentAlignment ContentAlignment { get; set; }
        public string ControlMember { get; set; }
    }

    /// <summary>A text box whose Value is the decimal it holds.</summary>
    public class NumberTextBox : TextBox
    {
        public event EventHandler ValueChanged;

        public decimal Value
        {
            get => decimal.TryParse(Text, out var value) ? value : 0M;
            set => Text = value.ToString("0.00");
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            ValueChanged?.Invoke(this, e);
        }
    }
}

namespace Sage.MMS.Controls
{
    public enum ChargeCodeSourceEnum { SOP, POP }

    public class MMSTabPage : TabPage { }

    /// <summary>Chooses one of the company's SOP additional charges; ChargeCode is the chosen charge.</summary>
    public class ChargeCodesLookup : ComboBox, ISupportInitialize
    {
        public event EventHandler ChargeCodeChanged;

        public bool AllowSinglePartialMatch { get; set; }
        public BorderStyle BorderStyle { get; set; }
        public CharacterCasing CharacterCasing { get; set; }
        /// <summary>
        /// ChargeCodeSource is only stored: LoadCharges always fills the list with SOP additional
        /// charges, whereas in Sage 200 the source chooses between SOP and POP charge codes.
        /// </summary>
        public ChargeCodeSourceEnum ChargeCodeSource { get; set; }
        public bool ShowHeader { get; set; }
        public string Tooltip { get; set; }
        public object Value { get; set; }

        public bool ReadOnly
        {
            get => DropDownStyle == ComboBoxStyle.DropDownList;
            set => DropDownStyle = value ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
        }

        public SOPAdditionalCharge ChargeCode
        {
            get => SelectedItem as SOPAdditionalCharge;
            set
            {
                LoadCharges();
                SelectedItem = Items.OfType<SOPAdditionalCharge>().FirstOrDefault(c => value != null && c.PrimaryKey.GetDbKey() == value.PrimaryKey.GetDbKey());
            }
        }

        private void LoadCharges()
        {
            if (Items.Count == 0)
                Items.AddRange(new SOPAdditionalCharges().Cast<object>().ToArray());
        }

        protected override void OnCreateControl()
        {
            LoadCharges();
            base.OnCreateControl();
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            ChargeCodeChanged?.Invoke(this, e);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A box for a price band's code.</summary>
    public class PriceBandLookup : TextBox, ISupportInitialize
    {
        /// <summary>
        /// This lookup is a plain text box that offers no list of price bands, and DisplayMember,
        /// Value and the Hide settings are only stored, unlike Sage 200's lookup, which lists the
        /// company's price bands.
        /// </summary>
        public bool AllowSinglePartialMatch { get; set; }
        public string DisplayMember { get; set; }
        public bool HideInactivePriceBands { get; set; }
        public bool HideLimitedPriceBands { get; set; }
        public bool HideUniversalPriceBands { get; set; }
        public string Tooltip { get; set; }
        public object Value { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace Sage.MMS
{
    /// <summary>The base of Sage 200's data forms: content with a discoverability strip, a main panel and a button panel.</summary>
    public class FinancialsDataForm : Form
    {
        protected Panel panelContent = new Panel { Dock = DockStyle.Fill };
        protected Panel discoverabilityPanel = new Panel { Dock = DockStyle.Top };
        protected Panel mainPanel = new Panel { Dock = DockStyle.Fill };
        protected Sage.Common.Controls.ButtonPanel buttonPanel = new Sage.Common.Controls.ButtonPanel { Dock = DockStyle.Bottom };

        public FinancialsDataForm()
        {
            panelContent.Controls.Add(mainPanel);
            panelContent.Controls.Add(discoverabilityPanel);
            panelContent.Controls.Add(buttonPanel);
            Controls.Add(panelContent);
        }
    }
}

namespace Sage.Common.Amendability
{
    public delegate void EndSaveEventHandler(bool saved);

    /// <summary>A control of a host form, as the host hands it to add-ons.</summary>
    public class AmendableControl
    {
        public AmendableControl(Control control) { UnderlyingControl = control; }
        public Control UnderlyingControl { get; }
        public int Bottom => UnderlyingControl.Bottom;
        public int Height { get => UnderlyingControl.Height; set => UnderlyingControl.Height = value; }
        public AmendableControlCollection Controls => new AmendableControlCollection(UnderlyingControl);
    }

    public class AmendableControlCollection : IEnumerable
    {
        private readonly Control _parent;
        internal AmendableControlCollection(Control parent) { _parent = parent; }

        public AmendableControl this[int index] => new AmendableControl(_parent.Controls[index]);

        /// <summary>Creates a control of the named type, adds it and returns its index.</summary>
        public int Add(string name, string typeName)
        {
            var control = (Control)Activator.CreateInstance(typeof(AmendableControl).Assembly.GetType(typeName) ?? Type.GetType(typeName, true));
            control.Name = name;
            _parent.Controls.Add(control);
            return _parent.Controls.IndexOf(control);
        }

        public IEnumerator GetEnumerator() => _parent.Controls.Cast<Control>().Select(c => new AmendableControl(c)).GetEnumerator();
    }

    /// <summary>A host form as Sage hands it to an add-on; the host raises BeginSave and EndSave around a save.</summary>
    public class AmendableForm : AmendableControl
    {
        public AmendableForm(Form form, params object[] boundObjects) : base(form) { BoundObjects = boundObjects; }

        public event CancelEventHandler BeginSave;
        public event EndSaveEventHandler EndSave;

        public string Name => UnderlyingControl.Name;
        public object[] BoundObjects { get; }

        public AmendableControl FindControlByName(string name)
        {
            var control = UnderlyingControl.Controls.Find(name, true).FirstOrDefault();
            return control == null ? null : new AmendableControl(control);
        }

        /// <summary>Raises BeginSave and tells whether the save may go on.</summary>
        public bool OnBeginSave()
        {
            var args = new CancelEventArgs();
            BeginSave?.Invoke(this, args);
            return !args.Cancel;
        }

        public void OnEndSave(bool saved) => EndSave?.Invoke(saved);
    }
}
