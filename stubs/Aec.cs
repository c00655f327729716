// Stand-in of the building-design extension's object model and services (the host can't be had here): only what
// the plug-in calls. The values they read are set by the host on its objects or drawings (members marked "Host side").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.AutoCAD.Runtime;
using Db = Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Aec.DatabaseServices
{
    /// <summary>The extension's own id type, made from a base ObjectId.</summary>
    public struct ObjectId
    {
        public ObjectId(Db.ObjectId id) { BaseId = id; }

        internal Db.ObjectId BaseId { get; private set; }
    }

    public class ObjectIdCollection
    {
        private readonly List<ObjectId> m_Ids = new List<ObjectId>();

        public int Count { get { return m_Ids.Count; } }

        public void Add(ObjectId id) { m_Ids.Add(id); }
    }

    internal static class Objects
    {
        /// <summary>The object that the id names, if it is of type T; else null.</summary>
        internal static T Open<T>(Db.ObjectId id) where T : Db.DBObject
        {
            return id.Object as T;
        }

        /// <summary>The objects of type T in the drawing.</summary>
        internal static IEnumerable<T> OfType<T>(Db.Database db) where T : Db.DBObject
        {
            foreach (Db.DBObject obj in db.Objects)
                if (obj is T && !obj.IsErased)
                    yield return (T)obj;
        }
    }

    public static class Utility
    {
        private static readonly Dictionary<Db.ObjectId, Db.ObjectIdCollection> s_Scales = new Dictionary<Db.ObjectId, Db.ObjectIdCollection>();
        private static readonly HashSet<Db.Database> s_SectionedBodyDisplayDisabled = new HashSet<Db.Database>();

        /// <summary>The ids of the annotation scales the object supports; null when none were given.</summary>
        public static Db.ObjectIdCollection GetCurrentSupportedAnnotationScales(Db.ObjectId id)
        {
            Db.ObjectIdCollection scales;
            return s_Scales.TryGetValue(id, out scales) ? scales : null;
        }

        /// <summary>Host side.</summary>
        public static void SetSupportedAnnotationScales(Db.ObjectId id, Db.ObjectIdCollection scaleIds)
        {
            s_Scales[id] = scaleIds;
        }

        public static bool IsSectionedBodyDisplayDisabled(Db.Database db)
        {
            return s_SectionedBodyDisplayDisabled.Contains(db);
        }

        /// <summary>Host side.</summary>
        public static void SetSectionedBodyDisplayDisabled(Db.Database db, bool disabled)
        {
            if (disabled)
                s_SectionedBodyDisplayDisabled.Add(db);
            else
                s_SectionedBodyDisplayDisabled.Remove(db);
        }
    }

    /// <summary>A display representation; its runtime class name is given by the host, e.g. "AecDbDispRepWallGraph".</summary>
    public class DisplayRepresentation : Db.DBObject
    {
        public DisplayRepresentation(string className) : base(className) { }

        /// <summary>True when the current display set of the object's drawing holds a representation of that class.</summary>
        public static bool IsVisible(RXClass representationClass, Db.ObjectId objectId)
        {
            if (representationClass == null || objectId.Database == null)
                return false;
            DisplaySet set = Objects.Open<DisplaySet>(StreamVector.CurrentDisplaySetId(objectId.Database));
            if (set == null)
                return false;
            foreach (Db.ObjectId id in set.DisplayRepresentationIds)
                if (id.ObjectClass != null && id.ObjectClass.Name == representationClass.Name)
                    return true;
            return false;
        }
    }

    public class DisplayRepresentationIdCollection : IEnumerable
    {
        private readonly List<Db.ObjectId> m_Ids = new List<Db.ObjectId>();

        /// <summary>Host side.</summary>
        public void Add(Db.ObjectId id) { m_Ids.Add(id); }

        public IEnumerator GetEnumerator() { return m_Ids.GetEnumerator(); }
    }

    public class DisplaySet : Db.DBObject
    {
        private readonly DisplayRepresentationIdCollection m_Ids = new DisplayRepresentationIdCollection();

        public DisplayRepresentationIdCollection DisplayRepresentationIds { get { return m_Ids; } }
    }

    public class DisplayConfiguration : Db.DBObject
    {
        /// <summary>Host side: the display set that this configuration shows.</summary>
        public Db.ObjectId DisplaySetId { get; set; }
    }

    public class DisplayRepresentationManager
    {
        private readonly Db.Database m_Database;

        public DisplayRepresentationManager(Db.Database db) { m_Database = db; }

        /// <summary>The drawing's display configuration; Null when it has none.</summary>
        public Db.ObjectId DisplayConfigurationIdForCurrentViewport
        {
            get
            {
                foreach (DisplayConfiguration config in Objects.OfType<DisplayConfiguration>(m_Database))
                    return config.ObjectId;
                return Db.ObjectId.Null;
            }
        }

        /// <summary>The ids of the drawing's display representations.</summary>
        public Db.ObjectIdCollection DisplayRepresentationIds
        {
            get
            {
                Db.ObjectIdCollection ids = new Db.ObjectIdCollection();
                foreach (DisplayRepresentation rep in Objects.OfType<DisplayRepresentation>(m_Database))
                    ids.Add(rep.ObjectId);
                return ids;
            }
        }
    }

    /// <summary>The display parameters in force while drawing: pushed and popped around a drawing pass.</summary>
    public class StreamVector
    {
        private readonly Stack<Db.ObjectId> m_DisplaySets = new Stack<Db.ObjectId>();

        public StreamVector(Db.Database db) { }

        public Db.ObjectId DisplaySetId
        {
            get { return m_DisplaySets.Count == 0 ? Db.ObjectId.Null : m_DisplaySets.Peek(); }
        }

        public void PushDisplayParameters(Db.ObjectId displayConfigurationId, Db.Transaction trans)
        {
            DisplayConfiguration config = (DisplayConfiguration)trans.GetObject(displayConfigurationId, Db.OpenMode.ForRead);
            m_DisplaySets.Push(config.DisplaySetId);
        }

        public void PopDisplayParameters() { m_DisplaySets.Pop(); }

        internal static Db.ObjectId CurrentDisplaySetId(Db.Database db)
        {
            DisplayConfiguration config = Objects.Open<DisplayConfiguration>(new DisplayRepresentationManager(db).DisplayConfigurationIdForCurrentViewport);
            return config == null ? Db.ObjectId.Null : config.DisplaySetId;
        }
    }

    /// <summary>The drawing's setup variables object.</summary>
    public class DrawingSetupVariables : Db.DBObject
    {
        public static Db.ObjectId GetInstance(Db.Database db, bool createIfNotFound)
        {
            foreach (DrawingSetupVariables vars in Objects.OfType<DrawingSetupVariables>(db))
                return vars.ObjectId;
            return createIfNotFound ? db.Add(new DrawingSetupVariables()) : Db.ObjectId.Null;
        }
    }

    public enum ShapeType
    {
        Box,
        Extrusion,
        MassFamily,
        FreeForm
    }

    public class MassElement : Db.DBObject
    {
        public ShapeType ShapeType { get; set; }

        public Db.ObjectId ProfileId { get; set; }
    }

    public class MultiViewBlockReference : Db.DBObject
    {
        public bool IsAnchored { get; set; }
    }

    /// <summary>An edit state; its runtime class name says which, e.g. "AecEditStateGripEditViewBlock".</summary>
    public class EditState : RXObject
    {
        public EditState(string className) : base(className) { }
    }

    public static class EditStateManager
    {
        private static readonly Dictionary<Db.ObjectId, EditState> s_States = new Dictionary<Db.ObjectId, EditState>();

        /// <summary>Null when the object is in no edit state.</summary>
        public static EditState CurrentState(Db.ObjectId id)
        {
            EditState state;
            return s_States.TryGetValue(id, out state) ? state : null;
        }

        /// <summary>Host side: null ends the edit state.</summary>
        public static void SetCurrentState(Db.ObjectId id, EditState state)
        {
            s_States[id] = state;
        }
    }

    public static class InplaceEditorUtilities
    {
        private static readonly Dictionary<Db.Database, Db.ObjectId> s_Editors = new Dictionary<Db.Database, Db.ObjectId>();

        /// <summary>The in-place editor object of the drawing; Null when no in-place edit is in progress.</summary>
        public static Db.ObjectId InplaceEditorIdInInPlaceEditMode(Db.Database db)
        {
            Db.ObjectId id;
            return s_Editors.TryGetValue(db, out id) ? id : Db.ObjectId.Null;
        }

        /// <summary>Host side: an in-place edit starts with that editor object (or ends, with Null).</summary>
        public static void SetInplaceEditor(Db.Database db, Db.ObjectId editorId)
        {
            s_Editors[db] = editorId;
        }
    }
}

namespace Autodesk.Aec.ApplicationServices
{
    /// <summary>The renovation (refurbishment) mode of each drawing.</summary>
    public static class RefurbishManager
    {
        private static readonly HashSet<Db.Database> s_Active = new HashSet<Db.Database>();

        public static bool IsRefurbishmentMode(Db.Database db) { return s_Active.Contains(db); }

        /// <summary>Host side.</summary>
        public static void SetRefurbishmentMode(Db.Database db, bool active)
        {
            if (active)
                s_Active.Add(db);
            else
                s_Active.Remove(db);
        }
    }
}

namespace Autodesk.Aec.Arch.DatabaseServices
{
    using Autodesk.Aec.DatabaseServices;
    using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
    using ObjectIdCollection = Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection;

    public class Utility
    {
        /// <summary>Host side: whether zones are displayed.</summary>
        public static bool AreZonesDisplayed { get; set; }

        /// <summary>True when any of the objects is a section or elevation line with live section on.</summary>
        public static bool IsLiveSectionEnabled(ObjectIdCollection ids)
        {
            foreach (ObjectId id in ids)
            {
                BuildingSectionLine line = Objects.Open<BuildingSectionLine>(id);
                if (line != null && line.IsLiveSectionEnabled)
                    return true;
            }
            return false;
        }

        public static StringCollection GetAvailableWallEndcapStyleNames(Db.Database db)
        {
            return Names<WallEndcapStyle>(db);
        }

        public static StringCollection GetAvailableOpeningEndcapStyleNames(Db.Database db)
        {
            return Names<OpeningEndcapStyle>(db);
        }

        private static StringCollection Names<T>(Db.Database db) where T : EndcapStyle
        {
            StringCollection names = new StringCollection();
            foreach (T style in Objects.OfType<T>(db))
                names.Add(style.Name);
            return names;
        }
    }

    public abstract class EndcapStyle : Db.DBObject
    {
        public string Name { get; set; }
    }

    public class WallEndcapStyle : EndcapStyle { }

    public class OpeningEndcapStyle : EndcapStyle { }

    public class BuildingSectionLine : Db.DBObject
    {
        public bool IsLiveSectionEnabled { get; set; }
    }

    public class Wall : Db.DBObject
    {
        public int SweepCount { get; set; }

        public int PlanModifierCount { get; set; }

        public int BodyModifierCount { get; set; }

        public int InterferencesCount { get; set; }

        public int CleanupOverrideCount { get; set; }
    }

    public enum RailingVerticalComponentShapeType
    {
        Rectangular,
        Round,
        Profile
    }

    public enum RailingComponentShapeType
    {
        Rectangular,
        Round,
        Profile
    }

    public class RailingVerticalComponent
    {
        public RailingVerticalComponentShapeType ShapeType { get; set; }

        public ObjectId Profile { get; set; }
    }

    public class RailingComponent
    {
        public RailingComponentShapeType ShapeType { get; set; }

        public ObjectId Profile { get; set; }
    }

    public class RailingStyle : Db.DBObject
    {
        public RailingStyle()
        {
            PostTemplate = new RailingVerticalComponent();
            DynamicPostTemplate = new RailingVerticalComponent();
            BalusterTemplate = new RailingVerticalComponent();
            HandrailTemplate = new RailingComponent();
            GuardrailTemplate = new RailingComponent();
            BottomrailTemplate = new RailingComponent();
        }

        public RailingVerticalComponent PostTemplate { get; private set; }

        public RailingVerticalComponent DynamicPostTemplate { get; private set; }

        public RailingVerticalComponent BalusterTemplate { get; private set; }

        public RailingComponent HandrailTemplate { get; private set; }

        public RailingComponent GuardrailTemplate { get; private set; }

        public RailingComponent BottomrailTemplate { get; private set; }
    }

    public class Railing : Db.DBObject
    {
        /// <summary>The object the railing is anchored to; Null when free.</summary>
        public ObjectId AnchorId { get; set; }

        public ObjectId StyleId { get; set; }
    }

    public enum StairShapeType
    {
        Straight,
        Spiral,
        Custom
    }

    public class StairCreator
    {
        public StairShapeType ShapeType { get; set; }
    }

    public class Stair : Db.DBObject
    {
        public Stair()
        {
            BodyModifiers = new ObjectIdCollection();
            Creator = new StairCreator();
        }

        public ObjectIdCollection BodyModifiers { get; private set; }

        public int InterferencesCount { get; set; }

        public StairCreator Creator { get; private set; }
    }

    public enum SpaceBoundaryOffsetType
    {
        Standard,
        Custom
    }

    public class Space : Db.DBObject
    {
        public SpaceBoundaryOffsetType BoundaryOffsetType { get; set; }

        public bool IsInEditSurfacesMode { get; set; }
    }

    public class Zone : Db.DBObject
    {
        public Zone()
        {
            SpaceIds = new ObjectIdCollection();
            ZoneIds = new ObjectIdCollection();
        }

        /// <summary>Host side: the spaces attached to this zone.</summary>
        public ObjectIdCollection SpaceIds { get; private set; }

        /// <summary>Host side: the zones attached to this zone.</summary>
        public ObjectIdCollection ZoneIds { get; private set; }

        public int SpaceCount { get { return SpaceIds.Count; } }

        public int ZoneCount { get { return ZoneIds.Count; } }

        /// <summary>The zones of the space's drawing that the space is attached to; each is added to zoneIds too.</summary>
        public static Autodesk.Aec.DatabaseServices.ObjectIdCollection FindZonesStyledWithSpace(ObjectIdCollection zoneIds, Autodesk.Aec.DatabaseServices.ObjectId spaceId)
        {
            Autodesk.Aec.DatabaseServices.ObjectIdCollection found = new Autodesk.Aec.DatabaseServices.ObjectIdCollection();
            Db.Database db = spaceId.BaseId.Database;
            if (db == null)
                return found;
            foreach (Zone zone in Objects.OfType<Zone>(db))
            {
                if (zone.SpaceIds.Contains(spaceId.BaseId))
                {
                    zoneIds.Add(zone.ObjectId);
                    found.Add(new Autodesk.Aec.DatabaseServices.ObjectId(zone.ObjectId));
                }
            }
            return found;
        }
    }

    public class SlabLoop
    {
        public int SegmentCount { get; set; }
    }

    public class SlabLoopCollection : List<SlabLoop> { }

    public class SlabFace
    {
        public SlabFace() { Loops = new SlabLoopCollection(); }

        public SlabLoopCollection Loops { get; private set; }
    }

    /// <summary>Base of slabs and roof slabs.</summary>
    public class SlabBase : Db.DBObject
    {
        public SlabBase() { Face = new SlabFace(); }

        public int CustomGeometryBodyCount { get; set; }

        public int InterferencesCount { get; set; }

        public SlabFace Face { get; private set; }
    }
}

namespace Autodesk.Aec.ArchDACH.DatabaseServices
{
    /// <summary>A dimension group and its overrides.</summary>
    public class Dimension : Db.DBObject
    {
        public bool HasWeakWallComponentPoints { get; set; }

        public bool HasExtensionLineOverride { get; set; }

        public bool HasTextPositionOverride { get; set; }

        public bool HasComponentsOverride { get; set; }

        public bool IsInEditOverrideMode { get; set; }

        public bool AllowEditOverrides { get; set; }
    }

    /// <summary>Each answer is false for an object that is not a dimension.</summary>
    public static class DimensionUtility
    {
        private static bool Is(Db.ObjectId id, Func<Dimension, bool> test)
        {
            Dimension dimension = Autodesk.Aec.DatabaseServices.Objects.Open<Dimension>(id);
            return dimension != null && test(dimension);
        }

        public static bool HasWeakWallComponentPoints(Db.ObjectId id) { return Is(id, d => d.HasWeakWallComponentPoints); }

        public static bool HasExtensionLineOverride(Db.ObjectId id) { return Is(id, d => d.HasExtensionLineOverride); }

        public static bool HasTextPositionOverride(Db.ObjectId id) { return Is(id, d => d.HasTextPositionOverride); }

        public static bool HasComponentsOverride(Db.ObjectId id) { return Is(id, d => d.HasComponentsOverride); }

        public static bool IsInEditOverrideMode(Db.ObjectId id) { return Is(id, d => d.IsInEditOverrideMode); }

        public static bool AllowEditOverrides(Db.ObjectId id) { return Is(id, d => d.AllowEditOverrides); }
    }
}

namespace Autodesk.Aec.Structural.DatabaseServices
{
    public enum MemberType
    {
        Beam,
        Brace,
        Column
    }

    public class Member : Db.DBObject
    {
        public MemberType MemberType { get; set; }

        public int BodyModifierCount { get; set; }

        public int InterferencesCount { get; set; }

        public int TrimPlaneCount { get; set; }
    }
}

namespace Autodesk.Aec.Project
{
    public class ProjectFileName
    {
        public ProjectFileName(string path) { Path = path; }

        public string Path { get; private set; }
    }

    /// <summary>A project and the drawings that belong to it.</summary>
    public class Project
    {
        private readonly HashSet<Db.Database> m_Files = new HashSet<Db.Database>();

        public Project(string path) { Path = path; }

        public string Path { get; private set; }

        /// <summary>Host side.</summary>
        public void AddFile(Db.Database db) { m_Files.Add(db); }

        public bool FileBelongToProject(Db.Database db) { return m_Files.Contains(db); }
    }

    public class ProjectBaseManager
    {
        private Project m_Current;

        public bool HasCurrentProject { get { return m_Current != null; } }

        public ProjectFileName CurrentProjectFileName
        {
            get { return m_Current == null ? null : new ProjectFileName(m_Current.Path); }
        }

        /// <summary>Host side: null closes the current project.</summary>
        public void SetCurrentProject(Project project) { m_Current = project; }

        public Project OpenProject(Db.OpenMode mode, string path)
        {
            if (m_Current == null || m_Current.Path != path)
                throw new Autodesk.AutoCAD.Runtime.Exception("eFileNotFound: " + path);
            return m_Current;
        }
    }

    public class ProjectBaseServices
    {
        private static readonly ProjectBaseServices s_Service = new ProjectBaseServices();
        private readonly ProjectBaseManager m_Manager = new ProjectBaseManager();

        public static ProjectBaseServices Service { get { return s_Service; } }

        public ProjectBaseManager ProjectManager { get { return m_Manager; } }
    }
}
