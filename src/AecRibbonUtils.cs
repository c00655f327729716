using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Aec.DatabaseServices;

using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using ObjectIdCollection = Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection;

namespace Autodesk.Aec.UI.Ribbon
{
    /// <summary>
    /// Shared lookups for the ribbon handlers: the selection, the in-place editor in progress,
    /// paper space and display representations of the active drawing.
    /// </summary>
    public static class AecRibbonUtils
    {
        /// <summary>
        /// The in-place editors that have a contextual tab of their own.
        /// </summary>
        public enum EditorNameID
        {
            None,
            DoorWindowOpening,
            Slab,
            SlabEdgeProfile,
            WallRoofFloorLine
        }

        private static readonly Dictionary<string, EditorNameID> m_EditorNameIDDict = new Dictionary<string, EditorNameID>();
        private static EditorNameID m_CachedEditorNameID = EditorNameID.None;

        /// <summary>
        /// Runtime class name of an in-place editor object to its EditorNameID.
        /// </summary>
        public static Dictionary<string, EditorNameID> EditorNameIDDict
        {
            get
            {
                return m_EditorNameIDDict;
            }
        }

        /// <summary>
        /// The editor of the in-place edit in progress, cached when the edit starts.
        /// </summary>
        public static EditorNameID CachedEditorNameID
        {
            get
            {
                return m_CachedEditorNameID;
            }
            set
            {
                m_CachedEditorNameID = value;
            }
        }

        /// <summary>
        /// Fills the dictionary. Each registration calls it, so it only ever sets the same entries.
        /// </summary>
        public static void InitEditorNameIDDict()
        {
            m_EditorNameIDDict["AecDbInPlaceEditDoorWindowOpening"] = EditorNameID.DoorWindowOpening;
            m_EditorNameIDDict["AecDbInPlaceEditSlab"] = EditorNameID.Slab;
            m_EditorNameIDDict["AecDbInPlaceEditSlabEdgeProfile"] = EditorNameID.SlabEdgeProfile;
            m_EditorNameIDDict["AecDbInPlaceEditWallRoofFloorLine"] = EditorNameID.WallRoofFloorLine;
        }

        /// <summary>
        /// The active document's pick-first selection. Empty, never null, when there is no
        /// document or nothing is selected.
        /// </summary>
        public static ObjectIdCollection getCurrentSelectionSet()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return new ObjectIdCollection();

            PromptSelectionResult result = doc.Editor.SelectImplied();
            if (result.Status != PromptStatus.OK || result.Value == null)
                return new ObjectIdCollection();

            return new ObjectIdCollection(result.Value.GetObjectIds());
        }

        /// <summary>
        /// True when the drawing is in paper space: TILEMODE off and the paper space viewport
        /// (CVPORT 1) current.
        /// </summary>
        public static bool IsPaperSpace(Database db)
        {
            return !db.TileMode &&
                Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CVPORT")) == 1;
        }

        /// <summary>
        /// The active drawing's display representation of that runtime class; ObjectId.Null when
        /// there is no active drawing or it has none.
        /// </summary>
        public static ObjectId GetDispRepId(string className)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return ObjectId.Null;

            DisplayRepresentationManager dispMgr = new DisplayRepresentationManager(doc.Database);
            foreach (ObjectId id in dispMgr.DisplayRepresentationIds)
            {
                if (id.ObjectClass.Name == className)
                    return id;
            }
            return ObjectId.Null;
        }
    }
}
