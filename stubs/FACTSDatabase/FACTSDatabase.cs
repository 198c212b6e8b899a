// Stand-in for the FACTS database COM server (interop assembly FACTSDatabase) that EVOware
// hosts: an in-memory object store with the members 003 EvoInstrument calls. Every System
// object opens the same process-wide database, as every client of the COM server does.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FACTSDatabase
{
    public enum ItemType
    {
        DataIn = 0,
        DataOut = 1,
        DataIO = 2
    }

    public enum DBLogMessageType
    {
        DB_LOGGING_INFO = 0,
        DB_LOGGING_WARNING = 1,
        DB_LOGGING_ERROR = 2
    }

    public class Cookie
    {
        internal readonly int UserID;
        internal Cookie(int userId) { UserID = userId; }
    }

    public class User
    {
        public int ID { get; internal set; }
        public string Name { get; internal set; }
    }

    /// <summary>Named database item; classes and datatypes are the types parameters refer to.</summary>
    public class DataItem
    {
        public string Name { get; internal set; }
    }

    public class Datatype : DataItem
    {
    }

    /// <summary>Lock, save and unlock as the COM objects do: changes need the lock of the caller's cookie.</summary>
    public class DbObject : DataItem
    {
        Cookie _lock;
        public bool Locked { get { return _lock != null; } }
        public bool Saved { get; private set; }

        public void LockObject(Cookie cookie)
        {
            if (_lock != null && _lock != cookie) throw new COMException(Name + " is locked by another user.");
            _lock = cookie;
        }
        public void UnlockObject(Cookie cookie)
        {
            CheckLock(cookie);
            _lock = null;
        }
        public void Save(Cookie cookie)
        {
            CheckLock(cookie);
            Saved = true;
        }
        internal void CheckLock(Cookie cookie)
        {
            if (_lock == null || _lock != cookie) throw new COMException(Name + " is not locked by this user.");
        }
    }

    public class Slot
    {
        public string Name { get; internal set; }
        public string Type { get; internal set; }
        public string Value { get; private set; }
        internal DbObject Owner;
        public void SetValue(Cookie cookie, string value)
        {
            Owner.CheckLock(cookie);
            Value = value;
        }
    }

    public class SlotHolder : DbObject
    {
        internal readonly List<Slot> Slots = new List<Slot>();
        internal System Db;
        public string ParentClassName { get; internal set; }
        public int SlotCount { get { return Slots.Count; } }
        public Slot get_Slot(int index) { return Slots[index]; }

        /// <summary>True when this item's class or one of its base classes has the given name.</summary>
        public bool IsOfClass(string className)
        {
            string name = this is Class ? Name : ParentClassName;
            while (!string.IsNullOrEmpty(name))
            {
                if (string.Compare(name, className, true) == 0) return true;
                Class c;
                if (!Db.Store.Classes.TryGetValue(name, out c)) break;
                name = c.ParentClassName;
            }
            return false;
        }
    }

    public class Class : SlotHolder
    {
        public Slot AddSlot(Cookie cookie, string name, string type)
        {
            CheckLock(cookie);
            Slot slot = new Slot { Name = name, Type = type, Owner = this };
            Slots.Add(slot);
            return slot;
        }
    }

    public class Instance : SlotHolder
    {
    }

    public class Module : DbObject
    {
    }

    public class Parameter
    {
        public string Name { get; internal set; }
        public ItemType ParameterType { get; internal set; }
        public DataItem Type { get; internal set; }
    }

    public class Macro : DbObject
    {
        internal readonly List<Parameter> Parameters = new List<Parameter>();
        internal System Db;
        public int Duration { get; internal set; }
        public Module Module { get; internal set; }
        public int ParameterCount { get { return Parameters.Count; } }
        public Parameter get_Parameter(int index) { return Parameters[index]; }

        public void AddParameter(Cookie cookie, string name, string type, int index)
        {
            CheckLock(cookie);
            Parameter p = new Parameter { Name = name, ParameterType = ItemType.DataIO, Type = Db.FindType(type) };
            Parameters.Insert(global::System.Math.Min(index, Parameters.Count), p);
        }
        // No scripts are stored here, so no macro is in use.
        public bool CanDelete() { return true; }
        public void Delete(Cookie cookie)
        {
            CheckLock(cookie);
            Db.Store.Macros.Remove(Name);
        }
    }

    /// <summary>Enumerable view of one kind of item, with Add as the COM collections have it.</summary>
    public class ItemCollection<T> : IEnumerable where T : DataItem
    {
        internal readonly System Db;
        readonly IEnumerable<T> _items;
        internal ItemCollection(System db, IEnumerable<T> items) { Db = db; _items = items; }
        public IEnumerator GetEnumerator() { return new List<T>(_items).GetEnumerator(); }
    }

    public class Classes : ItemCollection<Class>
    {
        internal Classes(System db) : base(db, db.Store.Classes.Values) { }
        public Class Add(Cookie cookie, string name, string parentClassName)
        {
            if (Db.Store.Classes.ContainsKey(name)) throw new COMException("Class " + name + " exists.");
            if (!string.IsNullOrEmpty(parentClassName) && !Db.Store.Classes.ContainsKey(parentClassName)) throw new COMException("Unknown base class " + parentClassName);
            Class c = new Class { Name = name, ParentClassName = parentClassName, Db = Db };
            Db.Store.Classes[name] = c;
            return c;
        }
    }

    public class Instances : ItemCollection<Instance>
    {
        internal Instances(System db) : base(db, db.Store.Instances.Values) { }
        public Instance Add(Cookie cookie, string name, string type)
        {
            if (Db.Store.Instances.ContainsKey(name)) throw new COMException("Variable " + name + " exists.");
            Instance i = new Instance { Name = name, ParentClassName = type, Db = Db };
            Class c;
            if (Db.Store.Classes.TryGetValue(type, out c))
            {
                foreach (Slot s in c.Slots) i.Slots.Add(new Slot { Name = s.Name, Type = s.Type, Owner = i });
            }
            Db.Store.Instances[name] = i;
            return i;
        }
    }

    public class Macros : ItemCollection<Macro>
    {
        internal Macros(System db, IEnumerable<Macro> macros) : base(db, macros) { }
        public Macro Add(Cookie cookie, string name, int duration, string moduleName)
        {
            if (Db.Store.Macros.ContainsKey(name)) throw new COMException("Macro " + name + " exists.");
            Module m;
            if (!Db.Store.Modules.TryGetValue(moduleName, out m)) throw new COMException("Unknown module " + moduleName);
            Macro macro = new Macro { Name = name, Duration = duration, Module = m, Db = Db };
            Db.Store.Macros[name] = macro;
            return macro;
        }
    }

    public class Modules : ItemCollection<Module>
    {
        internal Modules(System db) : base(db, db.Store.Modules.Values) { }
        public Module Add(Cookie cookie, string name)
        {
            if (Db.Store.Modules.ContainsKey(name)) throw new COMException("Module " + name + " exists.");
            Module m = new Module { Name = name };
            Db.Store.Modules[name] = m;
            return m;
        }
    }

    public class Datatypes : ItemCollection<Datatype>
    {
        internal Datatypes(System db) : base(db, db.Store.Datatypes.Values) { }
    }

    internal class DataStore
    {
        internal readonly Dictionary<string, Class> Classes = new Dictionary<string, Class>();
        internal readonly Dictionary<string, Instance> Instances = new Dictionary<string, Instance>();
        internal readonly Dictionary<string, Macro> Macros = new Dictionary<string, Macro>();
        internal readonly Dictionary<string, Module> Modules = new Dictionary<string, Module>();
        internal readonly Dictionary<string, Datatype> Datatypes = new Dictionary<string, Datatype>();
        internal readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        internal readonly List<KeyValuePair<DBLogMessageType, string>> Log = new List<KeyValuePair<DBLogMessageType, string>>();

        internal DataStore()
        {
            foreach (string t in new string[] { "int", "long", "double", "string", "bool" })
                Datatypes[t] = new Datatype { Name = t };
            Users["System"] = new User { ID = 1, Name = "System" };
        }
    }

    public class System
    {
        static readonly DataStore _shared = new DataStore();
        internal readonly DataStore Store = _shared;

        /// <summary>Log entries written by AddLogEntry, oldest first.</summary>
        public IList<KeyValuePair<DBLogMessageType, string>> LogEntries { get { return Store.Log; } }

        public Class get_Class(string name) { return Find(Store.Classes, name, "Class"); }
        public Classes get_Classes(string filter, int flags) { return new Classes(this); }
        public Instance get_Instance(string name) { return Find(Store.Instances, name, "Variable"); }
        public Instances get_Instances(string filter, int flags, object reserved) { return new Instances(this); }
        public Macro get_Macro(string name) { return Find(Store.Macros, name, "Macro"); }

        /// <summary>All macros, or those of one module when a module name is given.</summary>
        public Macros get_Macros(string moduleName)
        {
            List<Macro> list = new List<Macro>();
            foreach (Macro m in Store.Macros.Values)
                if (string.IsNullOrEmpty(moduleName) || m.Module.Name == moduleName) list.Add(m);
            return new Macros(this, list);
        }
        public Modules Modules { get { return new Modules(this); } }
        public Datatypes Datatypes { get { return new Datatypes(this); } }

        public User Logon(string name, string password, int flags) { return Find(Store.Users, name, "User"); }
        public Cookie GetLockCookie(int userId) { return new Cookie(userId); }
        public void AddLogEntry(string text, int type)
        {
            lock (Store.Log) Store.Log.Add(new KeyValuePair<DBLogMessageType, string>((DBLogMessageType)type, text));
        }

        internal DataItem FindType(string name)
        {
            Class c;
            if (Store.Classes.TryGetValue(name, out c)) return c;
            Datatype d;
            if (!Store.Datatypes.TryGetValue(name, out d)) throw new COMException("Unknown type " + name);
            return d;
        }

        static T Find<T>(Dictionary<string, T> items, string name, string kind)
        {
            T item;
            if (name == null || !items.TryGetValue(name, out item)) throw new COMException(kind + " " + name + " not found.");
            return item;
        }
    }
}
