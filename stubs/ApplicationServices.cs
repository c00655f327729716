// Stand-in of the host CAD program's application, document, editor and UI-binding API (the host can't be
// had here). The members marked "Host side" are what the host itself does; the example and the tests call them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    /// <summary>
    /// Imitates the host's application services. Static Application members reach one shared
    /// UIBindings, whose SystemVariableCollection stores variables by case-insensitive name and
    /// raises PropertyChanged when one is set. A DocumentCollection opens, activates and closes
    /// Documents and raises the matching events. Each Editor keeps its pick-first set in step with
    /// the UI-bound Selection. The Host side members drive the events that the plug-in listens to.
    /// </summary>
    public static class Application
    {
        private static readonly DocumentCollection s_DocumentManager = new DocumentCollection();

        public static event EventHandler Idle;

        public static DocumentCollection DocumentManager { get { return s_DocumentManager; } }

        /// <summary>Host side: the host is idle.</summary>
        public static void RaiseIdle()
        {
            if (Idle != null)
                Idle(null, EventArgs.Empty);
        }

        /// <summary>Throws for a variable that is not defined.</summary>
        public static object GetSystemVariable(string name)
        {
            SystemVariable variable = ApplicationServices.Application.UIBindings.SystemVariables[name];
            if (variable == null)
                throw new Autodesk.AutoCAD.Runtime.Exception("eInvalidInput: " + name);
            return variable.Value;
        }

        /// <summary>Null for a variable that is not defined.</summary>
        public static object TryGetSystemVariable(string name)
        {
            SystemVariable variable = ApplicationServices.Application.UIBindings.SystemVariables[name];
            return variable == null ? null : variable.Value;
        }

        /// <summary>Sets (or, host side, defines) a variable and raises PropertyChanged.</summary>
        public static void SetSystemVariable(string name, object value)
        {
            ApplicationServices.Application.UIBindings.SystemVariables.Set(name, value);
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        private static readonly UIBindings s_UIBindings = new UIBindings();

        public static UIBindings UIBindings { get { return s_UIBindings; } }
    }

    public class SystemVariable : INotifyPropertyChanged
    {
        private object m_Value;

        internal SystemVariable(object value)
        {
            m_Value = value;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object Value
        {
            get { return m_Value; }
            internal set
            {
                m_Value = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }
        }
    }

    /// <summary>The system variables by name; COLORTHEME 1 is the light theme, CVPORT 1 the paper space viewport.</summary>
    public class SystemVariableCollection : INotifyPropertyChanged
    {
        private readonly Dictionary<string, SystemVariable> m_Variables = new Dictionary<string, SystemVariable>(StringComparer.OrdinalIgnoreCase);

        internal SystemVariableCollection()
        {
            foreach (string name in new[] { "COLORTHEME", "CVPORT", "ANNOSELECTED" })
                m_Variables[name] = new SystemVariable((short)0);
            m_Variables["CVPORT"].Value = (short)2;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Null for a name that is not defined.</summary>
        public SystemVariable this[string name]
        {
            get
            {
                SystemVariable variable;
                return m_Variables.TryGetValue(name, out variable) ? variable : null;
            }
        }

        internal void Set(string name, object value)
        {
            SystemVariable variable = this[name];
            if (variable == null)
                m_Variables[name] = variable = new SystemVariable(value);
            else
                variable.Value = value;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    public class DocumentLock : IDisposable
    {
        /// <summary>
        /// Nothing is released here because LockDocument takes no lock in this stub, whereas in
        /// AutoCAD the document stays locked until its DocumentLock is disposed.
        /// </summary>
        public void Dispose() { }
    }

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }

        public string GlobalCommandName { get; private set; }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class Document
    {
        private readonly List<string> m_SentStrings = new List<string>();

        internal Document(Database database)
        {
            Database = database;
            Editor = new Editor();
        }

        public event CommandEventHandler CommandWillStart;

        public event CommandEventHandler CommandEnded;

        public Database Database { get; private set; }

        public Editor Editor { get; private set; }

        /// <summary>Host side: every string sent to the command line, in order.</summary>
        public IList<string> SentStrings { get { return m_SentStrings; } }

        public DocumentLock LockDocument() { return new DocumentLock(); }

        /// <summary>Runs the string as a command: CommandWillStart, then CommandEnded, with its global name.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // Both events fire at once, before this call returns, and the string is only recorded,
            // never run, whereas in AutoCAD the string is queued and runs after control returns to
            // the host, and the activate, wrapUpInactiveDoc and echoCommand arguments, which are
            // ignored here, take effect.
            m_SentStrings.Add(command);
            CommandEventArgs e = new CommandEventArgs(command.Trim().TrimStart('_').ToUpperInvariant());
            if (CommandWillStart != null)
                CommandWillStart(this, e);
            if (CommandEnded != null)
                CommandEnded(this, e);
        }
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }

        public Document Document { get; private set; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    /// <summary>
    /// These event args carry nothing in this stub, unlike AutoCAD's, which give the FileName of
    /// the closed drawing.
    /// </summary>
    public class DocumentDestroyedEventArgs : EventArgs { }

    public delegate void DocumentDestroyedEventHandler(object sender, DocumentDestroyedEventArgs e);

    /// <summary>The open drawings, in the order they were opened.</summary>
    public class DocumentCollection : System.Collections.IEnumerable
    {
        private readonly List<Document> m_Documents = new List<Document>();

        public event DocumentCollectionEventHandler DocumentCreated;

        public event DocumentCollectionEventHandler DocumentActivated;

        public event DocumentCollectionEventHandler DocumentBecameCurrent;

        public event DocumentDestroyedEventHandler DocumentDestroyed;

        public Document MdiActiveDocument { get; private set; }

        /// <summary>Host side: opens a new drawing.</summary>
        public Document Add()
        {
            Document document = new Document(new Database());
            m_Documents.Add(document);
            if (DocumentCreated != null)
                DocumentCreated(this, new DocumentCollectionEventArgs(document));
            return document;
        }

        /// <summary>Host side: makes the drawing the active one.</summary>
        public void Activate(Document document)
        {
            MdiActiveDocument = document;
            DocumentCollectionEventArgs e = new DocumentCollectionEventArgs(document);
            if (DocumentActivated != null)
                DocumentActivated(this, e);
            if (DocumentBecameCurrent != null)
                DocumentBecameCurrent(this, e);
        }

        /// <summary>Host side: closes the drawing; no drawing is active after closing the active one.</summary>
        public void Close(Document document)
        {
            m_Documents.Remove(document);
            if (MdiActiveDocument == document)
                MdiActiveDocument = null;
            if (DocumentDestroyed != null)
                DocumentDestroyed(this, new DocumentDestroyedEventArgs());
        }

        public System.Collections.IEnumerator GetEnumerator() { return m_Documents.GetEnumerator(); }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        OK,
        Error
    }

    public class SelectionSet
    {
        private readonly ObjectId[] m_Ids;

        internal SelectionSet(ObjectId[] ids) { m_Ids = ids; }

        public ObjectId[] GetObjectIds() { return (ObjectId[])m_Ids.Clone(); }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; private set; }

        public SelectionSet Value { get; private set; }
    }

    public class Editor
    {
        private ObjectId[] m_Implied = new ObjectId[0];

        /// <summary>The pick-first selection: Error with no value when nothing is selected.</summary>
        public PromptSelectionResult SelectImplied()
        {
            if (m_Implied.Length == 0)
                return new PromptSelectionResult(PromptStatus.Error, null);
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(m_Implied));
        }

        /// <summary>Selects the objects: the pick-first set and the UI-bound Selection, one item per id.</summary>
        public void SetImpliedSelection(ObjectId[] ids)
        {
            m_Implied = (ObjectId[])ids.Clone();
            Selection selection = ApplicationServices.Application.UIBindings.Collections.Selection;
            selection.Clear();
            foreach (ObjectId id in ids)
                selection.Add(new DataItem(id));
        }
    }
}

namespace Autodesk.AutoCAD.Windows.Data
{
    public interface IDataItem
    {
        ObjectId ObjectId { get; }
    }

    internal class DataItem : IDataItem
    {
        public DataItem(ObjectId id) { ObjectId = id; }

        public ObjectId ObjectId { get; private set; }
    }

    /// <summary>The selected objects as the UI sees them; raises CollectionChanged.</summary>
    public class Selection : ObservableCollection<IDataItem> { }

    public class DataCollections
    {
        private readonly Selection m_Selection = new Selection();

        public Selection Selection { get { return m_Selection; } }
    }

    /// <summary>The data the host's UI binds to.</summary>
    public class UIBindings
    {
        private readonly ApplicationServices.SystemVariableCollection m_SystemVariables = new ApplicationServices.SystemVariableCollection();
        private readonly DataCollections m_Collections = new DataCollections();

        public ApplicationServices.SystemVariableCollection SystemVariables { get { return m_SystemVariables; } }

        public DataCollections Collections { get { return m_Collections; } }
    }
}
