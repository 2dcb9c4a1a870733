// Stand-in for Sage 200's object store (Sage.ObjectStore, Sage.Common.Data): persistent objects are
// rows of fields kept in one plain XML file per company (see CompanyData below and README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Sage.Common.Data;

namespace Sage.Common.Data
{
    public struct DbKey : IEquatable<DbKey>
    {
        private readonly long? _value;
        public DbKey(long value) { _value = value; }
        public bool IsNull => !_value.HasValue;
        public static implicit operator DbKey(long value) => new DbKey(value);
        public static bool operator ==(DbKey a, DbKey b) => a._value == b._value;
        public static bool operator !=(DbKey a, DbKey b) => a._value != b._value;
        public bool Equals(DbKey other) => _value == other._value;
        public override bool Equals(object obj) => obj is DbKey k && Equals(k);
        public override int GetHashCode() => _value.GetHashCode();
        public override string ToString() => _value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
    }

    public enum FilterOperator { Equal, Equals }

    public enum LogicalOperator { And, Or }
}

namespace Sage.ObjectStore
{
    /// <summary>The active company's data: one XML file, each element a row named by its table.</summary>
    internal sealed class CompanyData
    {
        /// <summary>Company files are read from SAGE200_STUB_DATA, else from Companies beside this assembly.</summary>
        internal static string Folder => Environment.GetEnvironmentVariable("SAGE200_STUB_DATA")
            ?? Path.Combine(Path.GetDirectoryName(typeof(CompanyData).Assembly.Location), "Companies");

        internal static CompanyData Active;
        internal static int OpenTransactions;

        internal readonly string Path_;
        internal XDocument Document;

        internal CompanyData(string path)
        {
            Path_ = path;
            Document = XDocument.Load(path);
        }

        internal string Name => (string)Document.Root.Attribute("Name");

        internal static IEnumerable<CompanyData> All() =>
            Directory.GetFiles(Folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal).Select(f => new CompanyData(f));

        internal static CompanyData Current => Active ?? throw new InvalidOperationException("Not connected to a Sage 200 company.");

        internal IEnumerable<XElement> Rows(string table) => Document.Root.Elements(table);

        internal void Save()
        {
            if (OpenTransactions == 0)
                Document.Save(Path_);
        }

        internal void Reload() => Document = XDocument.Load(Path_);
    }

    public class ConnectionData { }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class PersistentObjectAttribute : Attribute
    {
        public string Name { get; set; }
        public string TableName { get; set; }
    }

    /// <summary>One column of a row. Values read from the file are strings; the Get methods convert.</summary>
    public class Field
    {
        public Field(string name) { Name = name; }
        public string Name { get; }
        public object Value { get; set; }
        public object ValueRaw { get => Value; set => Value = value; }
        public bool IsNull => Value == null || (Value is string s && s.Length == 0) || (Value is DbKey k && k.IsNull);

        public bool GetBoolean() => !IsNull && (Value is bool b ? b : Value is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(Value));
        public decimal GetDecimal() => IsNull ? 0M : Convert.ToDecimal(Value, CultureInfo.InvariantCulture);
        public string GetString() => IsNull ? string.Empty : Text(Value);
        public DateTime GetDateTime() => IsNull ? DateTime.MinValue : Value is DateTime d ? d : DateTime.Parse(Text(Value), CultureInfo.InvariantCulture);
        public DbKey GetDbKey() => IsNull ? new DbKey() : Value is DbKey k ? k : Value is PersistentObject p ? p.PrimaryKey.GetDbKey() : new DbKey(Convert.ToInt64(Value, CultureInfo.InvariantCulture));

        internal T Get<T>()
        {
            var type = typeof(T);
            object result;
            if (type == typeof(string)) result = GetString();
            else if (type == typeof(bool)) result = GetBoolean();
            else if (type == typeof(decimal)) result = GetDecimal();
            else if (type == typeof(DateTime)) result = GetDateTime();
            else if (type == typeof(DbKey)) result = GetDbKey();
            else if (type.IsEnum) result = IsNull ? Activator.CreateInstance(type) : Value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, Value);
            else result = Value;
            return (T)result;
        }

        /// <summary>The form a value takes in the company file, and in filter comparisons.</summary>
        internal static string Text(object value)
        {
            switch (value)
            {
                case null: return string.Empty;
                case PersistentObject p: return Text(p.PrimaryKey.Value);
                case bool b: return b ? "true" : "false";
                case DateTime d: return d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case Enum e: return e.ToString();
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }
    }

    public class FieldCollection
    {
        private readonly Dictionary<string, Field> _fields = new Dictionary<string, Field>(StringComparer.OrdinalIgnoreCase);

        public Field this[string name]
        {
            get
            {
                if (!_fields.TryGetValue(name, out var field))
                    _fields[name] = field = new Field(name);
                return field;
            }
        }

        internal void Add(Field field) => _fields[field.Name] = field;
        internal bool Contains(string name) => _fields.ContainsKey(name);
        internal IEnumerable<Field> All => _fields.Values;
    }

    /// <summary>
    /// A row of fields. Subclasses' protected Field members are created here from their MetaDataField
    /// attributes; other values live in Fields by column name.
    /// </summary>
    public class PersistentObject
    {
        private readonly FieldCollection _fields = new FieldCollection();
        private string _keyName;
        internal XElement Row;

        public PersistentObject()
        {
            for (var type = GetType(); type != typeof(PersistentObject); type = type.BaseType)
            {
                foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    var meta = property.GetCustomAttribute<Builder.MetaDataFieldAttribute>();
                    var member = meta == null ? null : type.GetField(meta.FieldPropertyName ?? "_" + property.Name, BindingFlags.NonPublic | BindingFlags.Instance);
                    if (member == null || member.FieldType != typeof(Field))
                        continue;
                    var field = new Field(meta.ColumnName ?? property.Name);
                    member.SetValue(this, field);
                    if (meta.IsPrimaryKey)
                        _keyName = field.Name;
                    if (!meta.IsTransient)
                        _fields.Add(field);
                }
            }
        }

        public PersistentObject(ConnectionData connectionData, Type metaDataType) : this() { }

        internal string TableName => GetType().GetCustomAttribute<PersistentObjectAttribute>(true)?.TableName ?? GetType().Name;
        internal string KeyName => _keyName ?? TableName + "ID";

        public FieldCollection Fields => _fields;
        public Field PrimaryKey => _fields[KeyName];

        protected T Get<T>([CallerMemberName] string name = null) => _fields[name].Get<T>();
        protected void Set(object value, [CallerMemberName] string name = null) => _fields[name].Value = value;

        /// <summary>Writes the fields to this object's row, adding the row with the next key when it is new.</summary>
        public virtual void Update()
        {
            // Writes go to the company's XML file, not to Sage 200's SQL Server database, and a
            // new row gets the table's largest key plus one.
            var data = CompanyData.Current;
            if (Row == null)
            {
                var keys = data.Rows(TableName).Select(r => (long?)r.Attribute(KeyName) ?? 0);
                PrimaryKey.Value = new DbKey(keys.DefaultIfEmpty(0).Max() + 1);
                Row = new XElement(TableName);
                data.Document.Root.Add(Row);
            }
            foreach (var field in _fields.All.Where(f => !(f.Value is PersistentObject)))
                Row.SetAttributeValue(field.Name, field.IsNull ? null : Field.Text(field.Value));
            data.Save();
        }

        public virtual void Delete()
        {
            if (Row == null)
                return;
            Row.Remove();
            Row = null;
            CompanyData.Current.Save();
        }

        internal void Load(XElement row)
        {
            Row = row;
            foreach (var attribute in row.Attributes())
                _fields[attribute.Name.LocalName].Value = attribute.Value;
        }

        internal static T Fetch<T>(T prototype, string column, object value) where T : PersistentObject
        {
            var text = Field.Text(value);
            var row = CompanyData.Current.Rows(prototype.TableName).FirstOrDefault(r => string.Equals((string)r.Attribute(column), text, StringComparison.OrdinalIgnoreCase));
            if (row == null)
                return null;
            prototype.Load(row);
            return prototype;
        }

        /// <summary>Loads the row with this key into the prototype; the prototype stays empty when there is none.</summary>
        protected PersistentObject GetForeignObject(PersistentObject prototype, DbKey key)
        {
            if (!key.IsNull)
                Fetch(prototype, prototype.KeyName, key);
            return prototype;
        }

        /// <summary>A field, or a property path such as [Warehouse].[WarehouseID], for filters.</summary>
        internal object Resolve(string path)
        {
            object current = this;
            foreach (var part in path.Split('.').Select(p => p.Trim('[', ']')))
            {
                var property = current?.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                current = property != null ? property.GetValue(current) : (current as PersistentObject)?._fields[part].Value;
            }
            return current;
        }
    }

    public abstract class FilterBase
    {
        internal abstract bool Matches(PersistentObject item);
    }

    public class Filter : FilterBase
    {
        private readonly string _name;
        private readonly object _value;

        public Filter(string name, object value) : this(name, FilterOperator.Equal, value) { }

        public Filter(string name, FilterOperator filterOperator, object value)
        {
            // The operator is ignored, so every Filter tests for equality, unlike Sage 200, where
            // the operator is applied in the query.
            _name = name;
            _value = value;
        }

        internal override bool Matches(PersistentObject item)
        {
            string a = Field.Text(item.Resolve(_name)), b = Field.Text(_value);
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase)
                || (decimal.TryParse(a, NumberStyles.Any, CultureInfo.InvariantCulture, out var x)
                    && decimal.TryParse(b, NumberStyles.Any, CultureInfo.InvariantCulture, out var y) && x == y);
        }
    }

    public class Filters : FilterBase
    {
        private readonly List<FilterBase> _filters = new List<FilterBase>();
        public LogicalOperator LogicalOperator { get; set; }
        public void Add(FilterBase filter) => _filters.Add(filter);
        public void Clear() => _filters.Clear();

        internal override bool Matches(PersistentObject item) =>
            LogicalOperator == LogicalOperator.Or && _filters.Count > 0 ? _filters.Any(f => f.Matches(item)) : _filters.All(f => f.Matches(item));
    }

    public class Join
    {
        /// <summary>
        /// The arguments are ignored and Find never reads Joins, so no table is joined, unlike Sage
        /// 200, where a join links the queried table to another.
        /// </summary>
        public Join(string table, string joinedTable, string column, string joinedColumn) { }
        public Filters Filters { get; } = new Filters();
    }

    public class Joins : List<Join> { }

    public class Query
    {
        private readonly PersistentObjectCollection _collection;
        internal Query(PersistentObjectCollection collection) { _collection = collection; }
        public PersistentObject Owner { get; set; }
        public Filters Filters { get; } = new Filters();
        public void Find() => _collection.Find();
    }

    /// <summary>Rows of one table that pass Query.Filters, read on Find or on first use.</summary>
    public class PersistentObjectCollection : IEnumerable
    {
        private readonly List<PersistentObject> _items = new List<PersistentObject>();
        private bool _found;
        internal event EventHandler Found;

        public PersistentObjectCollection() { Query = new Query(this); }

        public Query Query { get; }
        public Joins Joins { get; } = new Joins();
        public virtual PersistentObject Owner => Query.Owner;

        public void Find()
        {
            _items.Clear();
            var owner = Owner;
            foreach (var row in CompanyData.Current.Rows(owner.TableName))
            {
                var item = (PersistentObject)Activator.CreateInstance(owner.GetType());
                item.Load(row);
                if (Query.Filters.Matches(item))
                    _items.Add(item);
            }
            _found = true;
            Found?.Invoke(this, EventArgs.Empty);
        }

        internal List<PersistentObject> Items
        {
            get
            {
                if (!_found)
                    Find();
                return _items;
            }
        }

        public PersistentObject this[int index] { get => Items[index]; set => Items[index] = value; }
        public PersistentObject First => Items.FirstOrDefault();
        public bool IsEmpty => Items.Count == 0;
        public int Count => Items.Count;

        public void Update()
        {
            foreach (var item in Items)
                item.Update();
        }

        /// <summary>The row whose column holds the value, or an ArgumentOutOfRangeException.</summary>
        protected PersistentObject ByColumn(string column, object value)
        {
            var owner = (PersistentObject)Activator.CreateInstance(Owner.GetType());
            return PersistentObject.Fetch(owner, column, value)
                ?? throw new ArgumentOutOfRangeException(column, "No " + owner.TableName + " has " + column + " " + Field.Text(value));
        }

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class PersistentObjectCollection<T> : PersistentObjectCollection where T : PersistentObject, new()
    {
        public override PersistentObject Owner => Query.Owner ?? (Query.Owner = new T());
        public new T this[int index] => (T)base[index];
        public new T First => (T)base.First;
        public T this[DbKey key] => (T)ByColumn(Owner.KeyName, key);
    }

    /// <summary>Keeps the company file unwritten until Commit; leaving without Commit drops the changes.</summary>
    public sealed class PersistentObjectTransaction : IDisposable
    {
        private bool _done;
        /// <summary>
        /// Opening a transaction here only increments a count, which makes CompanyData.Save skip
        /// writing, whereas Sage 200 begins a database transaction.
        /// </summary>
        public PersistentObjectTransaction() { CompanyData.OpenTransactions++; }

        public void Commit()
        {
            End();
            CompanyData.Current.Save();
        }

        public void Dispose()
        {
            if (_done)
                return;
            End();
            // Without Commit, the company file is read again in place of Sage 200's rollback, so
            // changes made since the file was last written are dropped.
            CompanyData.Active?.Reload();
        }

        private void End()
        {
            _done = true;
            CompanyData.OpenTransactions--;
        }
    }

    public sealed class ActiveLock : IDisposable
    {
        /// <summary>
        /// Releases nothing, since Application.Lock takes no lock, whereas in Sage 200 disposing
        /// the lock unlocks the object.
        /// </summary>
        public void Dispose() { }
    }
}

namespace Sage.ObjectStore.Builder
{
    public enum InsertOperation { None, Cascade }
    public enum DeleteOperation { None, Cascade }
    public enum AllowOverwriteType { Never, AfterPropertyUpdate }

    [AttributeUsage(AttributeTargets.Property)]
    public class MetaDataFieldAttribute : Attribute
    {
        public string FieldPropertyName { get; set; }
        public string ColumnName { get; set; }
        public string LinkedFieldName { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsIndexed { get; set; }
        public bool IsUnique { get; set; }
        public bool IsNullable { get; set; }
        public bool IsTransient { get; set; }
        public AllowOverwriteType AllowOverwrite { get; set; }
        public System.Data.DbType DbType { get; set; }
        public int Precision { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ParentRelationshipAttribute : Attribute
    {
        public InsertOperation InsertOperation { get; set; }
        public DeleteOperation DeleteOperation { get; set; }
        public string ParentTable { get; set; }
        public string ParentObject { get; set; }
        public string ParentKey { get; set; }
        public string ChildKey { get; set; }
    }
}

namespace Sage.ObjectStore.ClientPortal
{
    /// <summary>There is no client portal here, so no method is ever called through it.</summary>
    public static class Portal
    {
        public static bool CheckAndCallMethod(object target, string methodName, object[] arguments) => false;
    }
}
