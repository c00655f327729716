// Stand-in of the host CAD program's database API (the host can't be had here): objects live in their
// Database and a Transaction hands them out by ObjectId.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    /// <summary>Names one object of a Database. Every object of every drawing has its own value.</summary>
    public struct ObjectId : IEquatable<ObjectId>
    {
        private static readonly Dictionary<IntPtr, DBObject> s_Objects = new Dictionary<IntPtr, DBObject>();
        private static long s_LastValue = 0;
        private readonly IntPtr m_Value;

        public static readonly ObjectId Null = new ObjectId(IntPtr.Zero);

        public ObjectId(IntPtr value) { m_Value = value; }

        internal static ObjectId Register(DBObject obj)
        {
            ObjectId id = new ObjectId(new IntPtr(++s_LastValue));
            s_Objects[id.m_Value] = obj;
            return id;
        }

        internal DBObject Object
        {
            get
            {
                DBObject obj;
                return s_Objects.TryGetValue(m_Value, out obj) ? obj : null;
            }
        }

        internal IntPtr Value { get { return m_Value; } }

        public bool IsNull { get { return m_Value == IntPtr.Zero; } }

        public bool IsErased { get { return Object != null && Object.IsErased; } }

        public Database Database { get { return Object == null ? null : Object.Database; } }

        /// <summary>The runtime class of the object; null for an id that names no object.</summary>
        public RXClass ObjectClass { get { return Object == null ? null : Object.GetRXClass(); } }

        public bool Equals(ObjectId other) { return m_Value == other.m_Value; }

        public override bool Equals(object obj) { return obj is ObjectId && Equals((ObjectId)obj); }

        public override int GetHashCode() { return m_Value.GetHashCode(); }

        public static bool operator ==(ObjectId a, ObjectId b) { return a.Equals(b); }

        public static bool operator !=(ObjectId a, ObjectId b) { return !a.Equals(b); }
    }

    public class ObjectIdCollection : IEnumerable
    {
        private readonly List<ObjectId> m_Ids = new List<ObjectId>();

        public ObjectIdCollection() { }

        public ObjectIdCollection(ObjectId[] ids) { m_Ids.AddRange(ids); }

        public int Count { get { return m_Ids.Count; } }

        public ObjectId this[int index] { get { return m_Ids[index]; } }

        public int Add(ObjectId id)
        {
            m_Ids.Add(id);
            return m_Ids.Count - 1;
        }

        public bool Contains(ObjectId id) { return m_Ids.Contains(id); }

        public IEnumerator GetEnumerator() { return m_Ids.GetEnumerator(); }
    }

    /// <summary>An object stored in a Database.</summary>
    public class DBObject : RXObject
    {
        public DBObject() { }

        /// <summary>An object whose runtime class the host names, e.g. a display representation.</summary>
        public DBObject(string className) : base(className) { }

        public ObjectId ObjectId { get; internal set; }

        public Database Database { get; internal set; }

        public bool IsErased { get; private set; }

        public void Erase() { IsErased = true; }
    }

    /// <summary>One drawing's objects.</summary>
    public class Database
    {
        private readonly List<DBObject> m_Objects = new List<DBObject>();

        public Database()
        {
            TransactionManager = new TransactionManager();
            TileMode = true;
            Cannoscale = new AnnotationScale();
            Add(Cannoscale);
        }

        public TransactionManager TransactionManager { get; private set; }

        /// <summary>The current annotation scale: at first the drawing's own one; the host side can set another.</summary>
        public AnnotationScale Cannoscale { get; set; }

        /// <summary>True while the drawing shows model space in tiled viewports.</summary>
        public bool TileMode { get; set; }

        /// <summary>Host side: stores the object in this drawing and gives its id.</summary>
        public ObjectId Add(DBObject obj)
        {
            obj.Database = this;
            obj.ObjectId = ObjectId.Register(obj);
            m_Objects.Add(obj);
            return obj.ObjectId;
        }

        internal IEnumerable<DBObject> Objects { get { return m_Objects; } }
    }

    public class TransactionManager
    {
        public Transaction StartOpenCloseTransaction() { return new Transaction(); }
    }

    /// <summary>Opens the objects of a drawing by id.</summary>
    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return GetObject(id, mode, false, false);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            return GetObject(id, mode, openErased, false);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            DBObject obj = id.Object;
            if (obj == null)
                throw new Autodesk.AutoCAD.Runtime.Exception("eNullObjectId");
            if (obj.IsErased && !openErased)
                throw new Autodesk.AutoCAD.Runtime.Exception("eWasErased");
            return obj;
        }

        public void Commit() { }

        public void Abort() { }

        public void Dispose() { }
    }

    /// <summary>An annotation scale; its UniqueIdentifier is the value of its ObjectId.</summary>
    public class AnnotationScale : DBObject
    {
        public IntPtr UniqueIdentifier { get { return ObjectId.Value; } }
    }

    /// <summary>Custom object snap modes, turned on and off by name.</summary>
    public static class CustomObjectSnapMode
    {
        private static readonly HashSet<string> s_Active = new HashSet<string>();

        public static bool IsActive(string name) { return s_Active.Contains(name); }

        public static void Activate(string name) { s_Active.Add(name); }

        public static void Deactivate(string name) { s_Active.Remove(name); }
    }
}
