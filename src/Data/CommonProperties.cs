/*
 * Acts as the data-binding source for contextual ribbon tabs of architectural objects: it exposes
 * flags that enable, check or show ribbon controls for the current selection. The public methods
 * are event handlers. Each reads the current selection, opens the selected objects for read in
 * open-close transactions, and derives flags from every selected object or from the first one.
 * Stored flags are written through setters that raise PropertyChanged only on a real change.
 * Computed flags are re-read when a handler raises PropertyChanged for their names. Split-button
 * handlers write counts into button text through the shared UpdateCount helper.
 */
using System;
using System.ComponentModel;

using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.Windows;
using Autodesk.Internal.Windows;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.Aec.Arch.DatabaseServices;
using Autodesk.Aec.Arch.Geometry;
using Autodesk.Aec.Geometry;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.Project;
using Autodesk.Aec.Structural.DatabaseServices;

using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using ObjectIdCollection = Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection;


namespace Autodesk.Aec.UI.Ribbon.Data
{
    /// <summary>
    /// One instance carries the flags for every tab handled below. Each refresh handler re-reads
    /// the active document and current selection instead of keeping object ids between calls, so
    /// the flags reflect the selection at the moment the event fired.
    /// </summary>
    public class CommonProperties : INotifyPropertyChanged
    {
        /// <summary>
        /// The control ids for the ribbon's contextual tabs.
        /// </summary>
        public const string DimensionGroupContextualTabId = "AECID_Contextual_AECDimensionTab";
        public const string TagContextualTabId = "AECID_ContextualTagTab";
        public const string MVBlockContextualTabId = "AECID_ContextualMVBlockTab";
        public const string StairContextualTabId = "AECID_Contextual_StairTab";
        public const string RailingContextualTabId = "AECID_Contextual_RailingTab";
        public const string BldgSectionLineTabId = "AECID_Contextual_BldgSectionLine";
        public const string BldgElevationLineTabId = "AECID_Contextual_BldgElevationLine";
        public const string StructuralMemberTabId = "AECID_Contextual_StructuralMemberTab";
        public const string SpaceTabId = "AECID_Contextual_SpaceTab";
        public const string ZoneTabId = "AECID_Contextual_ZoneTab";
        public const string MassElementId = "AECID_Contextual_MassElementTab";
        public const string SlabTabId = "AECID_Contextual_SlabTab";
        public const string RoofSlabTabId = "AECID_Contextual_RoofSlabTab";
        /// <summary>
        /// Panel whose IsVisible is set from IsParametricPanelVisible each time the member tab is
        /// activated.
        /// </summary>
        public const string StructuralMemberParametricPanelId = "AECID_Contextual_StructureMemberMemberParametricPanel"; 
        /// <summary>
        /// Ids of ribbon items looked up with FindItem. A split-button id locates the drop-down,
        /// and the matching count-button id locates the item inside it whose Text UpdateCount
        /// rewrites.
        /// </summary>
        public const string SpaceZoneSplitBtnId = "AECID_Zone";
        public const string SpaceZoneDetachFromBtnId = "AECID_ZoneDetachFromBtn";
        public const string MemberBodyModifierSplitBtnId = "AECID_Contextual_StructureMemberBodyModifiers";
        public const string MemberBodyModifierCountBtnId = "AECID_MemberBodyModifiers";
        /// <summary>
        /// The CountStrResId constants are string-resource keys. Their text is a format template
        /// that UpdateCount fills with either the count or '*'.
        /// </summary>
        public const string MemberBodyModifierCountStrResId = "MemberBodyModifierCountString";
        public const string MemberInterferenceConditionSplitBtnId = "AECID_AecMemberInterferenceConditionSplitButton";
        public const string MemberInterferenceCountBtnId = "AECID_AecMemberInterferenceCondition";
        public const string MemberInterferenceCountStrResId = "MemberInterferenceConditionCountString";
        public const string MemberTrimPlanesBtnId = "AECID_MemberTrimPlanes";
        public const string MemberTrimPlanesCountStrResId = "MemberTrimPlanesCountString";
        public const string InterferenceCountStrResId = "InterferenceConditionCountString";
        public const string BodyModifierCountStrResId = "BodyModifierCountString";
        public const string SlabBodyModifierSplitBtnId = "AECID_SlabBodyModifier";
        public const string SlabBodyModifierCountBtnId = "AECID_SlabBodyModifiers";
        public const string SlabInterferenceConditionSplitBtnId = "AECID_SlabInterferenceCondition";
        public const string SlabInterferenceCountBtnId = "AECID_SlabInterferenceEdit";
        public const string RoofSlabBodyModifierSplitBtnId = "AECID_RoofSlabBodyModifier";
        public const string RoofSlabBodyModifierCountBtnId = "AECID_RoofSlabBodyModifiers";
        public const string RoofSlabInterferenceConditionSplitBtnId = "AECID_RoofSlabInterferenceCondition";
        public const string RoofSlabInterferenceCountBtnId = "AECID_RoofSlabInterferenceEdit";
        public const string StairBodyModifierSplitBtnId = "AECID_StairBodyModifier";
        public const string StairBodyModifierCountBtnId = "AECID_AecStairBodyModifiers";
        public const string StairInterferenceConditionSplitBtnId = "AECID_StairInterferenceCondition";
        public const string StairInterferenceCountBtnId = "AECID_AecStairInterferenceEdit";
        /// <summary>
        /// Button that DimensionGroupTab_HostEvent disables on every host event of the dimension
        /// tab.
        /// </summary>
        public const string DimensionGroupSyncScalePositionBtnId = "AECID_DimSyncScalePosition";

        /// <summary>
        /// Backing fields for the bindable properties below. Each is assigned only inside its
        /// property setter, so every change goes through the notification path.
        /// </summary>
        private bool m_EditViewBlockOffsetButtonEnabled;
        private bool m_EditAttributeButtonEnabled;
        private bool m_EditViewBlockOffsetButtonChecked;
        private bool m_EditAttributeButtonChecked;
        private bool m_IsEnabledTagRelease;

        private bool m_HasExtensionLine;
        private bool m_HasTextPosition;
        private bool m_HasComponent;
        private bool m_HasWeakWallComponentPoint;
        private bool m_IsEnabledDimensionGroupEIP;
        private bool m_IsEnabledDimensionGroupReverse;
        private bool m_IsEnabledDimensionGroupRemoveAllExtensionLines;
        private bool m_IsEnabledDimensionGroupRemoveAllTextPositions;
        private bool m_IsEnabledDimensionGroupRemoveAllComponents;

        private bool m_AnnotationScaling;
        private bool m_RemoveCurrentScale;
        private bool m_AddCurrentScale;
        private bool m_SyncMultiScale;

        private bool m_IsEnabledRailingEIP;
        private bool m_IsRailingAnchored;
        private bool m_IsEnabledRailingRelease;

        private bool m_IsEnabledBldgSectionLine;

        private bool m_IsSectionedBodyDisplayOn;
        private bool m_ShowEditBoundaries;
        private bool m_IsEnabledZone;
        private bool m_HasZoneOrSpaceAttached;

        private bool m_IsEnabledSlabBaseRemoveInterference;
        private bool m_IsEnabledSlabBaseBodyModifierRestore;
        private bool m_IsEnabledSlabBaseRemoveVertex;
        private bool m_IsSingleSlabBase;

        private bool m_IsEnabledMassElementProfileEIP;

        
        /// <summary>
        /// Event notifying that a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Annotation Scaling

        /// <summary>
        /// Recomputes the four annotation-scale flags whenever the panel's host event fires; sender
        /// and arguments are ignored.
        /// </summary>
        public void AnnotationScalingPanel_HostEvent(object sender, EventArgs e)
        {
            RefreshAnnotationScalingData();
        }

        /// <summary>
        /// The setter raises PropertyChanged only when the value really changes. The refresh
        /// methods reassign every flag on each event, so unchanged flags send no notification. The
        /// other stored-flag properties in this class follow the same pattern.
        /// </summary>
        public bool AnnotationScaling
        {
            get
            {
                return m_AnnotationScaling;
            }
            set
            {
                if (value != m_AnnotationScaling)
                {
                    m_AnnotationScaling = value;
                    NotifyPropertyChanged("AnnotationScaling");
                }
            }
        }

        public bool RemoveCurrentScale
        {
            get
            {
                return m_RemoveCurrentScale;
            }
            set
            {
                if (value != m_RemoveCurrentScale)
                {
                    m_RemoveCurrentScale = value;
                    NotifyPropertyChanged("RemoveCurrentScale");
                }
            }
        }

        public bool AddCurrentScale
        {
            get
            {
                return m_AddCurrentScale;
            }
            set
            {
                if (value != m_AddCurrentScale)
                {
                    m_AddCurrentScale = value;
                    NotifyPropertyChanged("AddCurrentScale");
                }
            }
        }

        public bool SyncMultiScale
        {
            get
            {
                return m_SyncMultiScale;
            }
            set
            {
                if (value != m_SyncMultiScale)
                {
                    m_SyncMultiScale = value;
                    NotifyPropertyChanged("SyncMultiScale");
                }
            }
        }

        /// <summary>
        /// Starts all four flags as true and lets each selected object clear the ones it cannot
        /// support, so a flag ends true only if every object allows it. Example: one object
        /// supports only the current scale, another supports the current scale plus one more. The
        /// first clears Remove and Sync (single scale) and Add (already present), so only
        /// AnnotationScaling stays true.
        /// </summary>
        private void RefreshAnnotationScalingData()
        {
            var ids = AecRibbonUtils.getCurrentSelectionSet();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var annoSelected = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ANNOSELECTED");
            // With an empty selection, no active document or no ANNOSELECTED value, the method
            // returns early and the flags keep their previous values instead of being reset.
            if (ids.Count < 1 || doc == null || annoSelected == null)
                return;

            // In paper space, or when ANNOSELECTED converts to zero or less, every scale action is
            // turned off together without opening any object.
            if (AecRibbonUtils.IsPaperSpace(doc.Database) || Convert.ToInt32(annoSelected) <= 0)
            {
                AnnotationScaling = AddCurrentScale = RemoveCurrentScale = SyncMultiScale = false;
                return;
            }

            bool isAnnotationScaling = true;
            bool isAddCurrentScale = true;
            bool isRemoveCurrentScale = true;
            bool isSyncMultiScale = true;

            foreach (ObjectId id in ids)
            {
                var supportedScales = Autodesk.Aec.DatabaseServices.Utility.GetCurrentSupportedAnnotationScales(id);
                // An object with no supported scales disables every action. The continue keeps
                // scanning, but a flag once cleared is never set back to true in this loop.
                if (supportedScales == null || supportedScales.Count < 1)
                {
                    isSyncMultiScale = isRemoveCurrentScale = isAddCurrentScale = isAnnotationScaling = false;
                    continue;
                }
                // With only one supported scale there is nothing to remove or synchronize, so both
                // of those flags are cleared.
                if (supportedScales.Count == 1)
                    isRemoveCurrentScale = isSyncMultiScale = false;

                // The current annotation scale comes from the object's own database and is
                // compared as an ObjectId built from the scale's unique identifier.
                Database db = id.Database;
                AnnotationScale currentScale = db.Cannoscale;
                ObjectId currentScaleId = new ObjectId(currentScale.UniqueIdentifier);
                // An object that already supports the current scale rules out adding it; an object
                // lacking it rules out removing it. Across a mixed selection both flags can
                // therefore end false.
                if (supportedScales.Contains(currentScaleId))
                    isAddCurrentScale = false;
                else
                    isRemoveCurrentScale = false;
            }

            // Assigned only after the loop, so bindings see one final value per flag rather than
            // intermediate states.
            AnnotationScaling = isAnnotationScaling;
            AddCurrentScale = isAddCurrentScale;
            RemoveCurrentScale = isRemoveCurrentScale;
            SyncMultiScale = isSyncMultiScale;
        }

        #endregion

        #region building Section/Elevation Lines properties

        public bool IsEnabledBldgSectionLine
        {
            get
            {
                return m_IsEnabledBldgSectionLine;
            }
            set
            {
                if (value != m_IsEnabledBldgSectionLine)
                {
                    m_IsEnabledBldgSectionLine = value;
                    NotifyPropertyChanged("IsEnabledBldgSectionLine");
                }
            }
        }

        public bool IsSectionedBodyDisplayOn
        {
            get
            {
                return m_IsSectionedBodyDisplayOn;
            }
            set
            {
                if (value != m_IsSectionedBodyDisplayOn)
                {
                    m_IsSectionedBodyDisplayOn = value;
                    NotifyPropertyChanged("IsSectionedBodyDisplayOn");
                }
            }
        }

        /// <summary>
        /// Enables the section-line command only when the selection is non-empty and the Utility
        /// reports live section as not enabled for it. The sectioned-body flag is read from the
        /// active database afterwards and is skipped when no document is active.
        /// </summary>
        public void BldgSELineTab_HostEvent(object sender, EventArgs e)
        {
            var ids = AecRibbonUtils.getCurrentSelectionSet();
            if (ids.Count != 0)
            {
                // Negated: a selection for which live section is already enabled disables the
                // command.
                IsEnabledBldgSectionLine = !Autodesk.Aec.Arch.DatabaseServices.Utility.IsLiveSectionEnabled(ids);
            }
            else
            {
                IsEnabledBldgSectionLine = false;
            }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            // Negated because the Utility reports the disabled state of sectioned-body display.
            IsSectionedBodyDisplayOn = !Autodesk.Aec.DatabaseServices.Utility.IsSectionedBodyDisplayDisabled(doc.Database);
        }

        #endregion

        #region Add dimension group extension line properties 
        /// <summary>
        /// Disables the sync-scale-position button on every host event, then recomputes the
        /// dimension-group flags. A sender that is not a RibbonTab only skips the button step.
        /// </summary>
        public void DimensionGroupTab_HostEvent(object sender, EventArgs e)
        {
            var tab = sender as RibbonTab;
            if (tab != null)
            {
                // Searched in the sending tab. If the item is missing or is not a
                // RibbonCommandButton, nothing is disabled.
                var gotoBtn = tab.FindItem(DimensionGroupSyncScalePositionBtnId) as RibbonCommandButton;
                if (gotoBtn != null)
                {
                    gotoBtn.IsEnabled = false;
                }
            }

            RefreshDimensionGroupData();
        }

        public bool HasExtensionLine
        {
            get
            {
                return m_HasExtensionLine;
            }
            set
            {
                if (value != m_HasExtensionLine)
                {
                    m_HasExtensionLine = value;
                    NotifyPropertyChanged("HasExtensionLine");
                }
            }
        }

        public bool HasTextPosition
        {
            get
            {
                return m_HasTextPosition;
            }
            set
            {
                if (value != m_HasTextPosition)
                {
                    m_HasTextPosition = value;
                    NotifyPropertyChanged("HasTextPosition");
                }
            }
        }

        public bool HasComponent
        {
            get
            {
                return m_HasComponent;
            }
            set
            {
                if (value != m_HasComponent)
                {
                    m_HasComponent = value;
                    NotifyPropertyChanged("HasComponent");
                }
            }
        }

        public bool HasWeakWallComponentPoint
        {
            get
            {
                return m_HasWeakWallComponentPoint;
            }
            set
            {
                if (value != m_HasWeakWallComponentPoint)
                {
                    m_HasWeakWallComponentPoint = value;
                    NotifyPropertyChanged("HasWeakWallComponentPoint");
                }
            }
        }

        public bool IsEnabledDimensionGroupEIP
        {
            get
            {
                return m_IsEnabledDimensionGroupEIP;
            }
            set
            {
                if (value != m_IsEnabledDimensionGroupEIP)
                {
                    m_IsEnabledDimensionGroupEIP = value;
                    NotifyPropertyChanged("IsEnabledDimensionGroupEIP");
                }
            }
        }

        public bool IsEnabledDimensionGroupReverse
        {
            get
            {
                return m_IsEnabledDimensionGroupReverse;
            }
            set
            {
                if (value != m_IsEnabledDimensionGroupReverse)
                {
                    m_IsEnabledDimensionGroupReverse = value;
                    NotifyPropertyChanged("IsEnabledDimensionGroupReverse");
                }
            }
        }

        public bool IsEnabledDimensionGroupRemoveAllExtensionLines
        {
            get
            {
                return m_IsEnabledDimensionGroupRemoveAllExtensionLines;
            }
            set
            {
                if (value != m_IsEnabledDimensionGroupRemoveAllExtensionLines)
                {
                    m_IsEnabledDimensionGroupRemoveAllExtensionLines = value;
                    NotifyPropertyChanged("IsEnabledDimensionGroupRemoveAllExtensionLines");
                }
            }
        }

        public bool IsEnabledDimensionGroupRemoveAllTextPositions
        {
            get
            {
                return m_IsEnabledDimensionGroupRemoveAllTextPositions;
            }
            set
            {
                if (value != m_IsEnabledDimensionGroupRemoveAllTextPositions)
                {
                    m_IsEnabledDimensionGroupRemoveAllTextPositions = value;
                    NotifyPropertyChanged("IsEnabledDimensionGroupRemoveAllTextPositions");
                }
            }
        }

        public bool IsEnabledDimensionGroupRemoveAllComponents
        {
            get
            {
                return m_IsEnabledDimensionGroupRemoveAllComponents;
            }
            set
            {
                if (value != m_IsEnabledDimensionGroupRemoveAllComponents)
                {
                    m_IsEnabledDimensionGroupRemoveAllComponents = value;
                    NotifyPropertyChanged("IsEnabledDimensionGroupRemoveAllComponents");
                }
            }
        }

        /// <summary>
        /// Each Remove All flag and the Reverse flag stays true only if every selected object
        /// passes the matching DimensionUtility check; one failing object turns it off. Example: of
        /// three selected dimensions, two carry text-position overrides, so
        /// IsEnabledDimensionGroupRemoveAllTextPositions ends false.
        /// </summary>
        private void RefreshDimensionGroupData()
        {
            ObjectIdCollection selectedIds = AecRibbonUtils.getCurrentSelectionSet();
            // A null or empty selection returns before any flag is assigned, leaving the previous
            // states in place.
            if (selectedIds == null || selectedIds.Count <= 0)
                return;

            bool isEnabledDimensionGroupReverse = true;
            bool isEnabledDimensionGroupRemoveAllExtensionLines = true;
            bool isEnabledDimensionGroupRemoveAllTextPositions = true;
            bool isEnabledDimensionGroupRemoveAllComponents = true;
            foreach (ObjectId id in selectedIds)
            {
                // Reverse is tied to weak wall component points, not to an override check like the
                // other three.
                if (!Autodesk.Aec.ArchDACH.DatabaseServices.DimensionUtility.HasWeakWallComponentPoints(id))
                    isEnabledDimensionGroupReverse = false;
                if (!Autodesk.Aec.ArchDACH.DatabaseServices.DimensionUtility.HasExtensionLineOverride(id))
                    isEnabledDimensionGroupRemoveAllExtensionLines = false;
                if (!Autodesk.Aec.ArchDACH.DatabaseServices.DimensionUtility.HasTextPositionOverride(id))
                    isEnabledDimensionGroupRemoveAllTextPositions = false;
                if (!Autodesk.Aec.ArchDACH.DatabaseServices.DimensionUtility.HasComponentsOverride(id))
                    isEnabledDimensionGroupRemoveAllComponents = false;
            }

            IsEnabledDimensionGroupReverse = isEnabledDimensionGroupReverse;
            IsEnabledDimensionGroupRemoveAllExtensionLines = isEnabledDimensionGroupRemoveAllExtensionLines;
            IsEnabledDimensionGroupRemoveAllTextPositions = isEnabledDimensionGroupRemoveAllTextPositions;
            IsEnabledDimensionGroupRemoveAllComponents = isEnabledDimensionGroupRemoveAllComponents;
            // Edit-in-place is decided by the first selected object alone: it must allow edit
            // overrides and must not already be in edit-override mode.
            IsEnabledDimensionGroupEIP = !Autodesk.Aec.ArchDACH.DatabaseServices.DimensionUtility.IsInEditOverrideMode(selectedIds[0]) &&
                Autodesk.Aec.ArchDACH.DatabaseServices.DimensionUtility.AllowEditOverrides(selectedIds[0]);
        }
        #endregion

        #region Railing Modify Panel related
        /// <summary>
        /// Recomputes the railing flags on every host event of the railing tab.
        /// </summary>
        public void RailingTab_HostEvent(object sender, EventArgs e)
        {
            RefreshRailingData();
        }

        public bool IsRailingAnchored
        {
            get
            {
                return m_IsRailingAnchored;
            }
            set
            {
                if (value != m_IsRailingAnchored)
                {
                    m_IsRailingAnchored = value;
                    NotifyPropertyChanged("IsRailingAnchored");
                }
            }
        }

        public bool IsEnabledRailingRelease
        {
            get
            {
                return m_IsEnabledRailingRelease;
            }
            set
            {
                if (value != m_IsEnabledRailingRelease)
                {
                    m_IsEnabledRailingRelease = value;
                    NotifyPropertyChanged("IsEnabledRailingRelease");
                }
            }
        }

        public bool IsEnabledRailingEIP
        {
            get
            {
                return m_IsEnabledRailingEIP;
            }
            set
            {
                if (value != m_IsEnabledRailingEIP)
                {
                    m_IsEnabledRailingEIP = value;
                    NotifyPropertyChanged("IsEnabledRailingEIP");
                }
            }
        }

        /// <summary>
        /// Reads every selected object for the release flag, then the first railing and its style
        /// for the anchored and edit-in-place flags, all in one read-only transaction. An exception
        /// anywhere aborts the transaction, and any flag not yet assigned at that point keeps its
        /// previous value.
        /// </summary>
        private void RefreshRailingData()
        {
            var ids = AecRibbonUtils.getCurrentSelectionSet();
            if (ids == null || ids.Count < 1)
                return;

            AutoCAD.ApplicationServices.Document doc = AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            AutoCAD.DatabaseServices.Database db = doc.Database;
            AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
            // An open-close transaction is used with every object opened ForRead. Each object is
            // disposed by its own using block.
            using (AutoCAD.DatabaseServices.Transaction ts = tm.StartOpenCloseTransaction())
            {
                try
                {
                    // Release stays enabled only while every selected object is a Railing with a
                    // non-null anchor id. The first non-railing or unanchored object clears it and
                    // ends the scan.
                    bool isEnabledRailingRelease = true;
                    foreach (ObjectId id in ids)
                    {
                        using (Railing railing = ts.GetObject(id, AutoCAD.DatabaseServices.OpenMode.ForRead) as Railing)
                        {
                            if (railing == null || railing.AnchorId == ObjectId.Null)
                            {
                                isEnabledRailingRelease = false;
                                break;
                            }
                        }
                    }
                    IsEnabledRailingRelease = isEnabledRailingRelease;

                    // Anchored and edit-in-place come from the first selected object only. If that
                    // object is not a Railing, the method returns and both flags keep their
                    // previous values.
                    using (Railing selectedRailing = ts.GetObject(ids[0], AutoCAD.DatabaseServices.OpenMode.ForRead) as Railing)
                    {
                        if (selectedRailing == null)
                            return;
                        
                        IsRailingAnchored = (selectedRailing.AnchorId != ObjectId.Null);
                        ObjectId railingStyleId = selectedRailing.StyleId;
                        // The trailing false arguments tell GetObject not to open erased objects
                        // and not to force-open objects on locked layers.
                        using (RailingStyle selectedRailingStyle = ts.GetObject(railingStyleId, AutoCAD.DatabaseServices.OpenMode.ForRead, false, false) as RailingStyle)
                        {
                            // The style's six templates are tried in a fixed order: post, dynamic
                            // post, baluster, handrail, guardrail, bottom rail. The first one
                            // whose shape type is Profile and whose profile id is non-null enables
                            // edit-in-place and returns at once.
                            RailingVerticalComponent verticalComponent = selectedRailingStyle.PostTemplate;
                            if (verticalComponent.ShapeType == RailingVerticalComponentShapeType.Profile)
                            {
                                ObjectId verticalProfileId = verticalComponent.Profile;
                                if (!verticalProfileId.IsNull)
                                {
                                    IsEnabledRailingEIP = true;
                                    return;
                                }
                            }

                            verticalComponent = selectedRailingStyle.DynamicPostTemplate;
                            if (verticalComponent.ShapeType == RailingVerticalComponentShapeType.Profile)
                            {
                                ObjectId dynamicProfileId = verticalComponent.Profile;
                                if (!dynamicProfileId.IsNull)
                                {
                                    IsEnabledRailingEIP = true;
                                    return;
                                }
                            }

                            verticalComponent = selectedRailingStyle.BalusterTemplate;
                            if (verticalComponent.ShapeType == RailingVerticalComponentShapeType.Profile)
                            {
                                ObjectId balusterProfileId = verticalComponent.Profile;
                                if (!balusterProfileId.IsNull)
                                {
                                    IsEnabledRailingEIP = true;
                                    return;
                                }
                            }

                            // Rail templates are RailingComponent values with their own shape-type
                            // enum, unlike the vertical components checked above.
                            RailingComponent railingComponent = selectedRailingStyle.HandrailTemplate;
                            if (railingComponent.ShapeType == RailingComponentShapeType.Profile)
                            {
                                ObjectId handrailProfileId = railingComponent.Profile;
                                if (!handrailProfileId.IsNull)
                                {
                                    IsEnabledRailingEIP = true;
                                    return;
                                }
                            }

                            railingComponent = selectedRailingStyle.GuardrailTemplate;
                            if (railingComponent.ShapeType == RailingComponentShapeType.Profile)
                            {
                                ObjectId guardrailProfileId = railingComponent.Profile;
                                if (!guardrailProfileId.IsNull)
                                {
                                    IsEnabledRailingEIP = true;
                                    return;
                                }
                            }

                            railingComponent = selectedRailingStyle.BottomrailTemplate;
                            if (railingComponent.ShapeType == RailingComponentShapeType.Profile)
                            {
                                ObjectId bottomrailProfileId = railingComponent.Profile;
                                if (!bottomrailProfileId.IsNull)
                                {
                                    IsEnabledRailingEIP = true;
                                    return;
                                }
                            }

                            // None of the six templates uses a profile, so edit-in-place is turned
                            // off.
                            IsEnabledRailingEIP = false;
                        }
                    }

                    ts.Commit();
                }
                catch
                {
                    if (ts != null)
                        ts.Abort();
                }
            }
        }
        #endregion

        #region Stair Modify Panel related
        /// <summary>
        /// Hooks the drop-down handlers of the body-modifier and interference split buttons so
        /// their count items are filled when opened. It then raises PropertyChanged for two
        /// computed properties so bindings re-evaluate them against the current selection.
        /// </summary>
        public void StairTab_ActivatedEvent(object sender, EventArgs e)
        {
            RibbonTab tab = sender as RibbonTab;
            if (tab != null)
            {
                RibbonSplitButton bodyModifierSplitBtn = tab.FindItem(StairBodyModifierSplitBtnId) as RibbonSplitButton;

                if (bodyModifierSplitBtn != null)
                {
                    // Removing before adding keeps exactly one subscription however often the tab
                    // is activated; removing a handler that is not attached has no effect. The
                    // other tabs below repeat this pattern.
                    bodyModifierSplitBtn.DropDownOpened -= new EventHandler<EventArgs>(StairBodyModifierSplitBtn_DropDownOpened);
                    bodyModifierSplitBtn.DropDownOpened += new EventHandler<EventArgs>(StairBodyModifierSplitBtn_DropDownOpened);
                }

                RibbonSplitButton interferenceConditionSplitBtn = tab.FindItem(StairInterferenceConditionSplitBtnId) as RibbonSplitButton;

                if (interferenceConditionSplitBtn != null)
                {
                    interferenceConditionSplitBtn.DropDownOpened -= new EventHandler<EventArgs>(StairInterferenceConditionSplitBtn_DropDownOpened);
                    interferenceConditionSplitBtn.DropDownOpened += new EventHandler<EventArgs>(StairInterferenceConditionSplitBtn_DropDownOpened);
                }
            }

            NotifyPropertyChanged("IsEnabledStairRemoveInterference");
            NotifyPropertyChanged("IsEnabledStairCreateTower");
        }

        /// <summary>
        /// Writes the selected stair's body-modifier count into the count item.
        /// StairBodyModifierCount yields 0 unless exactly one object is selected, so no '*' is ever
        /// shown here.
        /// </summary>
        public void StairBodyModifierSplitBtn_DropDownOpened(object sender, EventArgs e)
        {
            UpdateCount(StairBodyModifierSplitBtnId, StairBodyModifierCountBtnId, BodyModifierCountStrResId, StairBodyModifierCount);
        }

        /// <summary>
        /// Same as the body-modifier drop-down, using the interference count and its own button and
        /// resource ids.
        /// </summary>
        public void StairInterferenceConditionSplitBtn_DropDownOpened(object sender, EventArgs e)
        {
            UpdateCount(StairInterferenceConditionSplitBtnId, StairInterferenceCountBtnId, InterferenceCountStrResId, StairInterferenceCount);
        }

        /// <summary>
        /// IsEnabledStairEIP and IsEnabledStairRestore have no stored value; naming them in
        /// PropertyChanged is what makes bound controls call their getters again.
        /// </summary>
        public void StairTab_HostEvent(object sender, EventArgs e)
        {
            NotifyPropertyChanged("IsEnabledStairEIP");
            NotifyPropertyChanged("IsEnabledStairRestore");
        }

        /// <summary>
        /// True only when exactly one object is selected and it is a stair with at least one body
        /// modifier. An exception inside the transaction, such as one raised for a selected object
        /// that is not a stair, is caught and the result stays false.
        /// </summary>
        private bool HasBodyModifier
        {
            get
            {
                bool bHasBodyModifier = false;
                ObjectIdCollection selectedIds = AecRibbonUtils.getCurrentSelectionSet();
                // Zero or several selected objects skip the transaction entirely and give false.
                if (selectedIds != null && selectedIds.Count == 1)
                {
                    Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    if (doc == null)
                        return false;

                    Database db = doc.Database;
                    TransactionManager tm = db.TransactionManager;
                    using (Transaction ts = tm.StartOpenCloseTransaction())
                    {
                        try
                        {
                            using (Autodesk.Aec.Arch.DatabaseServices.Stair stair = ts.GetObject(selectedIds[0], OpenMode.ForRead) as Autodesk.Aec.Arch.DatabaseServices.Stair)
                            {
                                bHasBodyModifier = stair.BodyModifiers.Count > 0;
                            }
                            ts.Commit();
                        }
                        catch
                        {
                            if (ts != null)
                                ts.Abort();
                        }
                    }
                 }

                return bHasBodyModifier;
            }
        }

        /// <summary>
        /// True only when every selected object is a stair with at least one interference. The flag
        /// is set true after the non-empty check; the first object that is not a stair or has no
        /// interference clears it and stops the loop.
        /// </summary>
        private bool StairHasInterference
        {
            get
            {
                bool bHasInterference = false;
                ObjectIdCollection ids = AecRibbonUtils.getCurrentSelectionSet();
                if (ids == null || ids.Count < 1)
                    return false;

                bHasInterference = true;
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (doc == null)
                    return false;

                Database db = doc.Database;
                TransactionManager tm = db.TransactionManager;
                using (Transaction ts = tm.StartOpenCloseTransaction())
                {
                    try
                    {
                        foreach (ObjectId id in ids)
                        {
                            using (Autodesk.Aec.Arch.DatabaseServices.Stair stair =
                                ts.GetObject(id, OpenMode.ForRead, false) as Autodesk.Aec.Arch.DatabaseServices.Stair)
                            {
                                if (stair == null || stair.InterferencesCount < 1)
                                {
                                    bHasInterference = false;
                                    break;
                                }
                            }
                        }
                        ts.Commit();
                    }
                    catch
                    {
                        if (ts != null)
                            ts.Abort();
                    }
                }

                return bHasInterference;
            }
        }


        /// <summary>
        /// Asks the project manager for the current project, opens it for read and checks whether
        /// the active drawing's database belongs to it. Returns false when there is no active
        /// document or no current project.
        /// </summary>
        private bool IsCurrentDWGBelongToCurrentProject
        {
            get
            {
                AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (doc == null)
                    return false;

                AutoCAD.DatabaseServices.Database db = doc.Database;
                ProjectBaseManager pbm = ProjectBaseServices.Service.ProjectManager;
                bool isDWGBelongCurrProject = false;

                if (pbm.HasCurrentProject)
                {
                    ProjectFileName pfn = pbm.CurrentProjectFileName;
                    // The project file is opened by path on every read of this property.
                    Autodesk.Aec.Project.Project proj = pbm.OpenProject(OpenMode.ForRead, pfn.Path);
                    isDWGBelongCurrProject = proj.FileBelongToProject(db);
                }
                return isDWGBelongCurrProject;
            }
        }


        /// <summary>
        /// Compares the creator shape type of the single selected stair with Custom. Any selection
        /// count other than one, or an exception inside the transaction, gives false.
        /// </summary>
        private bool IsCustomStair
        {
            get
            {
                bool isCustomStair = false;
                ObjectIdCollection ids = AecRibbonUtils.getCurrentSelectionSet();
                if (ids != null && ids.Count == 1)
                {
                    var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    if (doc == null)
                        return false;

                    var db = doc.Database;
                    TransactionManager tm = db.TransactionManager;
                    using (Transaction ts = tm.StartOpenCloseTransaction())
                    {
                        try
                        {
                            using (Autodesk.Aec.Arch.DatabaseServices.Stair stair = ts.GetObject(ids[0], OpenMode.ForRead) as Autodesk.Aec.Arch.DatabaseServices.Stair)
                            {
                                isCustomStair = stair.Creator.ShapeType == StairShapeType.Custom;
                            }
                            ts.Commit();
                        }
                        catch
                        {
                            if (ts != null)
                                ts.Abort();
                        }
                    }
                }

                return isCustomStair;
            }
        }


        /// <summary>
        /// Takes the selection from the UI-binding collection rather than AecRibbonUtils and
        /// requires exactly one item. Returns 0 when the item is missing, is not a stair or cannot
        /// be read, and UpdateCount then shows 0 rather than '*'.
        /// </summary>
        private int StairBodyModifierCount
        {
            get
            {
                int nCount = 0;
                // Items in this collection are expected to implement IDataItem, which provides the
                // ObjectId opened below.
                Selection sel = AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection;

                if (sel == null || sel.Count != 1)
                    return nCount;

                IDataItem item = sel[0] as IDataItem;

                if (item != null)
                {
                    ObjectId id = item.ObjectId;

                    // The transaction manager comes from the object's own database, not from the
                    // active document.
                    Database db = id.Database;
                    if (db == null)
                        return nCount;

                    TransactionManager tm = db.TransactionManager;
                    using (Transaction ts = tm.StartOpenCloseTransaction())
                    {
                        try
                        {
                            using (Autodesk.Aec.Arch.DatabaseServices.Stair stair = ts.GetObject(id, OpenMode.ForRead, false) as Autodesk.Aec.Arch.DatabaseServices.Stair)
                            {
                                if (stair != null)
                                {
                                    nCount = stair.BodyModifiers.Count;
                                }
                            }
                            ts.Commit();
                        }
                        catch
                        {
                            if (ts != null)
                                ts.Abort();
                        }
                    }
                }
                
                return nCount;
            }
        }

        /// <summary>
        /// Same lookup as StairBodyModifierCount, returning the stair's interference count, or 0 in
        /// the same failure cases.
        /// </summary>
        private int StairInterferenceCount
        {
            get
            {
                int nCount = 0;
                Selection sel = AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection;

                if (sel == null || sel.Count != 1)
                    return nCount;

                IDataItem item = sel[0] as IDataItem;
                if (item != null)
                {
                    ObjectId id = item.ObjectId;

                    Database db = id.Database;
                    if (db == null)
                        return nCount;

                    TransactionManager tm = db.TransactionManager;
                    using (Transaction ts = tm.StartOpenCloseTransaction())
                    {
                        try
                        {
                            using (Autodesk.Aec.Arch.DatabaseServices.Stair stair =
                                ts.GetObject(id, OpenMode.ForRead, false) as Autodesk.Aec.Arch.DatabaseServices.Stair)
                            {
                                if (stair != null)
                                {
                                    nCount = stair.InterferencesCount;
                                }
                            }
                            ts.Commit();
                        }
                        catch
                        {
                            if (ts != null)
                                ts.Abort();
                        }
                    }
                }

                return nCount;
            }
        }

        /// <summary>
        /// Recomputed from the current selection on every read. StairTab_HostEvent raises its
        /// notification so bindings pick up the new value.
        /// </summary>
        public bool IsEnabledStairEIP
        {
            get
            {
                return HasBodyModifier;
            }
        }

        public bool IsEnabledStairRestore
        {
            get
            {
                return HasBodyModifier;
            }      
        }

        /// <summary>
        /// Computed on read; StairTab_ActivatedEvent raises its notification.
        /// </summary>
        public bool IsEnabledStairRemoveInterference
        {
            get
            {
                return StairHasInterference;
            }
        }

        /// <summary>
        /// Enable/disable stair create tower only happens when the stair is not a custom stair
        /// and the current DWG belongs to the current project
        /// </summary>
        public bool IsEnabledStairCreateTower
        {
            // The && short-circuits, so the custom-stair transaction runs only when the drawing
            // belongs to the current project.
            get
            {
                return IsCurrentDWGBelongToCurrentProject && !IsCustomStair;
            }
        }
        #endregion

        #region TAG (anchored MVBlocks) specific button states

        /// <summary>
        /// Recomputes the tag release flag and the MV block edit-button states on every host event.
        /// </summary>
        public void MVBlockTab_HostEvent(object sender, EventArgs e)
        {
            RefreshMVBlockModifyPanelData();
        }

        public bool IsEnabledTagRelease
        {
            get
            {   
                return m_IsEnabledTagRelease;
            }
            set
            {
                if (value != m_IsEnabledTagRelease)
                {
                    m_IsEnabledTagRelease = value;
                    NotifyPropertyChanged("IsEnabledTagRelease");
                }
            }
        }

        public bool IsEditViewBlockOffsetButtonEnabled
        {
            get
            {
                return m_EditViewBlockOffsetButtonEnabled;
            }
            set
            {
                if (value != m_EditViewBlockOffsetButtonEnabled)
                {
                    m_EditViewBlockOffsetButtonEnabled = value;
                    NotifyPropertyChanged("IsEditViewBlockOffsetButtonEnabled");
                }
            }
        }

        public bool IsEditAttributeButtonEnabled
        {
            get
            {
                return m_EditAttributeButtonEnabled;
            }
            set
            {
                if (value != m_EditAttributeButtonEnabled)
                {
                    m_EditAttributeButtonEnabled = value;
                    NotifyPropertyChanged("IsEditAttributeButtonEnabled");
                }
            }
        }

        public bool IsEditViewBlockOffsetButtonChecked
        {
            get
            {
                return m_EditViewBlockOffsetButtonChecked;
            }
            set
            {
                if (value != m_EditViewBlockOffsetButtonChecked)
                {
                    m_EditViewBlockOffsetButtonChecked = value;
                    NotifyPropertyChanged("IsEditViewBlockOffsetButtonChecked");
                }
            }
        }

        public bool IsEditAttributeButtonChecked
        {
            get
            {
                return m_EditAttributeButtonChecked;
            }
            set
            {
                if (value != m_EditAttributeButtonChecked)
                {
                    m_EditAttributeButtonChecked = value;
                    NotifyPropertyChanged("IsEditAttributeButtonChecked");
                }
            }
        }

        /// <summary>
        /// Sets the tag release flag from all selected items, then sets the enabled and checked
        /// states of the view-block offset and attribute edit buttons from the first selected
        /// item's edit state. Nothing changes when no document is active or the selection is empty.
        /// </summary>
        private void RefreshMVBlockModifyPanelData()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == doc)
            {
                return;
            }

            Selection selectSet = AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection;
            if (selectSet.Count != 0)
            {
                bool isTagRelease = true;

                Database db = doc.Database;
                TransactionManager tm = db.TransactionManager;
                using (Transaction ts = tm.StartOpenCloseTransaction())
                {
                    try
                    {
                        // Release stays enabled only if every item opens as an anchored
                        // MultiViewBlockReference; the first failure ends the scan.
                        foreach (IDataItem item in selectSet)
                        {
                            // A null item or a null object id disables release without opening
                            // anything.
                            if (item == null || item.ObjectId == ObjectId.Null)
                            {
                                isTagRelease = false;
                                break;
                            }

                            using (Autodesk.Aec.DatabaseServices.MultiViewBlockReference multiViewBlkRef =
                                ts.GetObject(item.ObjectId, OpenMode.ForRead, false) as Autodesk.Aec.DatabaseServices.MultiViewBlockReference)
                            {
                                // Objects that are not MV block references and MV blocks that are
                                // not anchored both disable release.
                                if (multiViewBlkRef == null || !multiViewBlkRef.IsAnchored)
                                {
                                    isTagRelease = false;
                                    break;
                                }
                            }
                        }
                        //update the release TAG ribbon button state 
                        IsEnabledTagRelease = isTagRelease;

                        ts.Commit();
                    }
                    catch
                    {
                        if (ts != null)
                            ts.Abort();
                    }
                }

                // Button states depend on the first selected item only, regardless of how many are
                // selected.
                IDataItem selectedItem = selectSet[0] as IDataItem;
                if (selectedItem != null)
                {
                    ObjectId objId = selectedItem.ObjectId;
                    if (!objId.IsNull)
                    {
                        // A null edit state means the object is in no grip edit. Otherwise the
                        // name of the state's runtime class identifies the active grip edit.
                        EditState editState = EditStateManager.CurrentState(objId);
                        bool bNonGripEditMode = false;
                        bool bEditViewBlockOffsetMode = false;
                        bool bEditAttributeMode = false;

                        if (editState != null)
                        {
                            string grip = editState.GetRXClass().Name;

                            if (grip == "AecEditStateGripEditViewBlock")
                            {
                                bEditViewBlockOffsetMode = true;
                            }
                            if (grip == "AecEditStateGripEditAttribute" ||
                                grip == "AecEditStateGripEditAttributeJustification")
                            {
                                bEditAttributeMode = true;
                            }
                        }
                        else
                        {
                            bNonGripEditMode = true;
                        }

                        // Traced mapping. No edit state leaves both buttons enabled and unchecked.
                        // An AecEditStateGripEditViewBlock state enables and checks the offset
                        // button and disables the attribute button. Either attribute grip state
                        // enables and checks the attribute button and disables the offset button.
                        // An edit state of any other class falls through to the default below.
                        if (bNonGripEditMode && !bEditViewBlockOffsetMode && !bEditAttributeMode)
                        {
                            IsEditViewBlockOffsetButtonEnabled = true;
                            IsEditAttributeButtonEnabled = true;
                            IsEditViewBlockOffsetButtonChecked = false;

                            IsEditAttributeButtonChecked = false;

                            return;
                        }

                        if (bNonGripEditMode && !bEditViewBlockOffsetMode && bEditAttributeMode)
                        {
                            IsEditViewBlockOffsetButtonEnabled = false;
                            IsEditAttributeButtonEnabled = true;
                            IsEditViewBlockOffsetButtonChecked = false;

                            IsEditAttributeButtonChecked = false;

                            return;
                        }

                        if (!bNonGripEditMode && !bEditViewBlockOffsetMode && bEditAttributeMode)
                        {
                            IsEditViewBlockOffsetButtonEnabled = false;
                            IsEditAttributeButtonEnabled = true;
                            IsEditViewBlockOffsetButtonChecked = false;
                            IsEditAttributeButtonChecked = true;

                            return;
                        }

                        if (bNonGripEditMode && !bEditAttributeMode && bEditViewBlockOffsetMode)
                        {
                            IsEditViewBlockOffsetButtonEnabled = true;
                            IsEditAttributeButtonEnabled = false;
                            IsEditViewBlockOffsetButtonChecked = false;
                            IsEditAttributeButtonChecked = false;

                            return;
                        }

                        if (!bNonGripEditMode && !bEditAttributeMode && bEditViewBlockOffsetMode)
                        {
                            IsEditViewBlockOffsetButtonEnabled = true;
                            IsEditAttributeButtonEnabled = false;
                            IsEditViewBlockOffsetButtonChecked = true;

                            IsEditAttributeButtonChecked = false;

                            return;
                        }
                        //default
                        IsEditViewBlockOffsetButtonEnabled = false;
                        IsEditAttributeButtonEnabled = false;
                        // In the default case both buttons end disabled, yet both are marked
                        // checked.
                        IsEditViewBlockOffsetButtonChecked = true;

                        IsEditAttributeButtonChecked = true;
                    }
                }
            }
        }
        #endregion

        #region Member Modify Panel relate
        /// <summary>
        /// Wires the body-modifier and interference drop-down handlers and the trim-planes
        /// host-event handler using remove-then-add. It then sets the parametric panel's visibility
        /// from the current selection, and does all of this only when the sender is a RibbonTab.
        /// </summary>
        public void MemberTab_ActivatedEvent(object sender, EventArgs e)
        {
            RibbonTab tab = sender as RibbonTab;
            if (tab != null)
            {
                RibbonSplitButton bodyModifierSplitBtn = tab.FindItem(MemberBodyModifierSplitBtnId) as RibbonSplitButton;

                if (bodyModifierSplitBtn != null)
                {
                    bodyModifierSplitBtn.DropDownOpened -= new EventHandler<EventArgs>(MemberBodyModifierSplitBtn_DropDownOpened);
                    bodyModifierSplitBtn.DropDownOpened += new EventHandler<EventArgs>(MemberBodyModifierSplitBtn_DropDownOpened);
                }

                RibbonSplitButton interferenceConditionSplitBtn = tab.FindItem(MemberInterferenceConditionSplitBtnId) as RibbonSplitButton;

                if (interferenceConditionSplitBtn != null)
                {
                    interferenceConditionSplitBtn.DropDownOpened -= new EventHandler<EventArgs>(MemberInterferenceConditionSplitBtn_DropDownOpened);
                    interferenceConditionSplitBtn.DropDownOpened += new EventHandler<EventArgs>(MemberInterferenceConditionSplitBtn_DropDownOpened);
                }

                RibbonCommandButton trimPlanesBtn = tab.FindItem(MemberTrimPlanesBtnId) as RibbonCommandButton;
                
                if (trimPlanesBtn != null)
                {
                    // The trim-planes button has no drop-down, so its count is refreshed on its
                    // host event. The handler's EventArgs parameter is accepted for an
                    // EventHandler<HostEventArgs> through delegate parameter contravariance.
                    trimPlanesBtn.HostEvent -= new EventHandler<HostEventArgs>(MemberTrimPlanesBtn_HostEvent);
                    trimPlanesBtn.HostEvent += new EventHandler<HostEventArgs>(MemberTrimPlanesBtn_HostEvent);
                }

                RibbonPanel parametricPanel = tab.FindPanel(StructuralMemberParametricPanelId);

                if (parametricPanel != null)
                {
                    // IsParametricPanelVisible opens the selected objects each time this line
                    // runs.
                    parametricPanel.IsVisible = IsParametricPanelVisible;
                }
            }
        }

        /// <summary>
        /// Visible by default and hidden as soon as any selected object is a structural Member of
        /// type Beam. Non-members are ignored, and a missing document or empty selection leaves the
        /// panel visible.
        /// </summary>
        private bool IsParametricPanelVisible
        {
            get
            {
                bool isVisible = true;

                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (doc == null)
                    return isVisible;

                ObjectIdCollection ids = Autodesk.Aec.UI.Ribbon.AecRibbonUtils.getCurrentSelectionSet();
                if (ids == null || ids.Count < 1)
                    return isVisible;

                Database db = doc.Database;
                TransactionManager tm = db.TransactionManager;
                using (Transaction ts = tm.StartOpenCloseTransaction())
                {
                    try
                    {
                        foreach (ObjectId id in ids)
                        {
                            using (Autodesk.Aec.Structural.DatabaseServices.Member member =
                                ts.GetObject(id, OpenMode.ForRead, false) as
                                Autodesk.Aec.Structural.DatabaseServices.Member)
                            {
                                if (member != null &&
                                    member.MemberType == Autodesk.Aec.Structural.DatabaseServices.MemberType.Beam)
                                {
                                    isVisible = false;
                                    break;
                                }
                            }
                        }
                        ts.Commit();
                    }
                    catch
                    {
                        if (ts != null)
                            ts.Abort();
                    }
                }
                
                return isVisible;
            }
        }

        /// <summary>
        /// Shows one body-modifier count for the whole selection when every selected object is a
        /// Member with the same count, otherwise '*'. Example: counts 2, 2, 2 show 2; counts 2 then
        /// 3 reset to -1 at the second member, which UpdateCount shows as '*'.
        /// </summary>
        public void MemberBodyModifierSplitBtn_DropDownOpened(object sender, EventArgs e)
        {
            ObjectIdCollection selectedIds = AecRibbonUtils.getCurrentSelectionSet();
            if (selectedIds == null || selectedIds.Count < 1)
                return;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            // -1 means both 'no count taken yet' and 'mixed counts or a non-member found';
            // UpdateCount prints it as '*'.
            int bodyModCount = -1;

            Database db = doc.Database;
            TransactionManager tm = db.TransactionManager;
            foreach (ObjectId id in selectedIds)
            {
                // Each object gets its own transaction. If reading one member throws, that
                // transaction is aborted and the loop goes on with the count found so far.
                using (Transaction ts = tm.StartOpenCloseTransaction())
                {
                    try
                    {
                        using (Autodesk.Aec.Structural.DatabaseServices.Member member =
                            ts.GetObject(id, OpenMode.ForRead, false, false) as
                            Autodesk.Aec.Structural.DatabaseServices.Member)
                        {
                            // The first member sets the count; any later member with a different
                            // count, or any object that is not a Member, forces -1 and breaks out
                            // of the loop.
                            if (member == null || (bodyModCount != -1 && bodyModCount != member.BodyModifierCount))
                            {
                                bodyModCount = -1;
                                break;
                            }
                            else
                                bodyModCount = member.BodyModifierCount;
                        }
                        ts.Commit();
                    }
                    catch
                    {
                        if (ts != null)
                            ts.Abort();
                    }
                }
            }

            UpdateCount(MemberBodyModifierSplitBtnId, MemberBodyModifierCountBtnId, MemberBodyModifierCountStrResId, bodyModCount);
        }

        /// <summary>
        /// Applies the same agreement rule as the body-modifier handler to InterferencesCount,
        /// showing the shared value or '*'.
        /// </summary>
        public void MemberInterferenceConditionSplitBtn_DropDownOpened(object sender, EventArgs e)
        {
            ObjectIdCollection selectedIds = Autodesk.Aec.UI.Ribbon.AecRibbonUtils.getCurrentSelectionSet();
            if (selectedIds == null || selectedIds.Count < 1)
                return;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            int intCount = -1;

            Database db = doc.Database;
            TransactionManager tm = db.TransactionManager;
            foreach (ObjectId id in selectedIds)
            {
                using (Transaction ts = tm.StartOpenCloseTransaction())
                {
                    try
                    {
                        using (Autodesk.Aec.Structural.DatabaseServices.Member member =
                            ts.GetObject(id, OpenMode.ForRead, false, false) as
                            Autodesk.Aec.Structural.DatabaseServices.Member)
                        {
                            if (member == null || (intCount != -1 && intCount != member.InterferencesCount))
                            {
                                intCount = -1;
                                break;
                            }
                            else
                                intCount = member.InterferencesCount;
                        }
                        ts.Commit();
                    }
                    catch
                    {
                        if (ts != null)
                            ts.Abort();
                    }
                }
            }

            UpdateCount(MemberInterferenceConditionSplitBtnId, MemberInterferenceCountBtnId, MemberInterferenceCountStrResId, intCount);
        }

        /// <summary>
        /// Applies the same agreement rule to TrimPlaneCount, run from the button's host event
        /// rather than from a drop-down.
        /// </summary>
        public void MemberTrimPlanesBtn_HostEvent(object sender, EventArgs e)
        {
            ObjectIdCollection selectedIds = Autodesk.Aec.UI.Ribbon.AecRibbonUtils.getCurrentSelectionSet();
            if (selectedIds == null || selectedIds.Count < 1)
                return;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            int intCount = -1;

            Database db = doc.Database;
            TransactionManager tm = db.TransactionManager;
            foreach (ObjectId id in selectedIds)
            {
                using (Transaction ts = tm.StartOpenCloseTransaction())
                {
                    try
                    {
                        using (Autodesk.Aec.Structural.DatabaseServices.Member member =
                            ts.GetObject(id, OpenMode.ForRead, false, false) as
                            Autodesk.Aec.Structural.DatabaseServices.Member)
                        {
                            if (member == null || (intCount != -1 && intCount != member.TrimPlaneCount))
                            {
                                intCount = -1;
                                break;
                            }
                            else
                                intCount = member.TrimPlaneCount;
                        }
                        ts.Commit();
                    }
                    catch
                    {
                        if (ts != null)
                            ts.Abort();
                    }
                }
            }

            // Passes an empty split-button id; when no split button is found under it, UpdateCount
            // looks the count button up directly on the active tab.
            UpdateCount("", MemberTrimPlanesBtnId, MemberTrimPlanesCountStrResId, intCount);
        }

        /// <summary>
        /// Finds the count button on the ribbon's active tab, inside the named split button's items
        /// or, when no split button is found, directly on the tab. It then sets the button's Text
        /// by formatting the resource template with one argument: the count as text, or '*' when
        /// the count is -1. Example: a count of 3 formats the template with "3".
        /// </summary>
        internal static void UpdateCount(string splitBtnId, string countBtnId, string resourceId, int count)
        {
            RibbonPaletteSet rps = RibbonServices.RibbonPaletteSet;
            RibbonControl rc = rps.RibbonControl;
            RibbonTab rt = rc.ActiveTab;
            // The search uses the ribbon's active tab, so only buttons on the tab that is
            // currently active can be updated.
            RibbonSplitButton rsb = rt.FindItem(splitBtnId) as RibbonSplitButton;
            Autodesk.AutoCAD.Ribbon.RibbonCommandButton countRcb = null;
            if (rsb != null)
            {
                // Only the split button's direct items are searched; if the split button exists
                // but holds no item with the count id, the text is left unchanged.
                foreach (RibbonItem tempItem in rsb.Items)
                {
                    if (tempItem.Id == countBtnId)
                    {
                        countRcb = tempItem as Autodesk.AutoCAD.Ribbon.RibbonCommandButton;
                        break;
                    }

                }
            }
            else
                countRcb = rt.FindItem(countBtnId) as Autodesk.AutoCAD.Ribbon.RibbonCommandButton;

            if (countRcb != null)
            {
                string template = StringResourceManager.GetString(resourceId);
                string strCount = "*";
                // -1 is the 'no single value' sentinel produced by the member handlers; every
                // other value, including 0, is printed as a number.
                if (count != -1)
                    strCount = count.ToString();
                countRcb.Text = string.Format(template, strCount);
            }
        }
        #endregion

        #region Space and Zone related

        /// <summary>
        /// Attaches the zone split button's drop-down handler with the same remove-then-add
        /// pattern, so repeated activations leave one subscription.
        /// </summary>
        public void SpaceTab_ActivatedEvent(object sender, EventArgs e)
        {
            RibbonTab tab = sender as RibbonTab;
            if (tab != null)
            {
                RibbonSplitButton zoneSplitBtn = tab.FindItem(SpaceZoneSplitBtnId) as RibbonSplitButton;
                if (zoneSplitBtn != null)
                {
                    zoneSplitBtn.DropDownOpened -= new EventHandler<EventArgs>(zoneSplitBtn_DropDownOpened);
                    zoneSplitBtn.DropDownOpened += new EventHandler<EventArgs>(zoneSplitBtn_DropDownOpened);
                }
            }
        }

        public void zoneSplitBtn_DropDownOpened(object sender, EventArgs e)
        {
            // Update the 'Detach from zone' button based on whether the space belongs to a zone
            ObjectIdCollection ids = AecRibbonUtils.getCurrentSelectionSet();
            if (ids == null || ids.Count == 0)
                return;

            Aec.DatabaseServices.ObjectIdCollection localZoneObjectIds = new Aec.DatabaseServices.ObjectIdCollection();
            AutoCAD.DatabaseServices.ObjectIdCollection zoneObjectIds = new AutoCAD.DatabaseServices.ObjectIdCollection();
            foreach (ObjectId spaceId in ids)
            {
                localZoneObjectIds = Zone.FindZonesStyledWithSpace(zoneObjectIds, new Aec.DatabaseServices.ObjectId(spaceId));
            }

            // The split button is looked up on the active tab instead of through the sender.
            RibbonTab tab = RibbonServices.RibbonPaletteSet.RibbonControl.ActiveTab;
            RibbonSplitButton zoneSplitBtn = tab.FindItem(SpaceZoneSplitBtnId) as RibbonSplitButton;
            if (zoneSplitBtn != null)
            {
                foreach (RibbonItem item in zoneSplitBtn.Items)
                {
                    if (item.Id == SpaceZoneDetachFromBtnId)
                    {
                        RibbonCommandButton zoneDetachFromBtn = item as RibbonCommandButton;
                        // Enabled when the collection returned by the zone lookup holds at least
                        // one zone.
                        zoneDetachFromBtn.IsEnabled = localZoneObjectIds.Count > 0;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the zone flag from the drawing-wide zone display setting and the edit-boundaries
        /// flag from the selected spaces. It then asks bindings to re-read the computed
        /// IsInEditSurfacesMode.
        /// </summary>
        public void SpaceTab_HostEvent(object sender, EventArgs e)
        {
            if (null == Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument)
            {
                return;
            }

            ObjectIdCollection ids = AecRibbonUtils.getCurrentSelectionSet();
            if (ids == null || ids.Count < 1)
                return;

            // Zone display is read before any selected object is opened, so it is set even if the
            // transaction below fails.
            IsEnabledZone = Autodesk.Aec.Arch.DatabaseServices.Utility.AreZonesDisplayed;

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = db.TransactionManager;
            using (Transaction ts = tm.StartOpenCloseTransaction())
            {
                try
                {
                    // Update ShowEditBoundaries Button State
                    bool isInShowBoundariesMode = false;
                    // Any single space with a custom boundary offset and a visible plan display
                    // representation turns the flag on. The loop has no break, and non-space
                    // objects are skipped.
                    foreach (ObjectId id in ids)
                    {
                        using (Autodesk.Aec.Arch.DatabaseServices.Space space =
                            ts.GetObject(id, OpenMode.ForRead, false) as Autodesk.Aec.Arch.DatabaseServices.Space)
                        {
                            if (space != null && space.BoundaryOffsetType == SpaceBoundaryOffsetType.Custom)
                            {
                                // GetDispRepId resolves the named plan display representation, and
                                // its ObjectClass is passed to DisplayRepresentation.IsVisible
                                // together with this object's id.
                                if (Autodesk.Aec.DatabaseServices.DisplayRepresentation.IsVisible(
                                        AecRibbonUtils.GetDispRepId("AecDbDispRepSpacePlan").ObjectClass, id))
                                    isInShowBoundariesMode = true;
                            }
                        }
                    }
                    ShowEditBoundaries = isInShowBoundariesMode;

                    ts.Commit();
                }
                catch
                {
                    if (ts != null)
                        ts.Abort();
                }
            }

            // IsInEditSurfacesMode has no stored value, so this notification is what refreshes its
            // bound controls.
            NotifyPropertyChanged("IsInEditSurfacesMode");
        }

        public bool ShowEditBoundaries
        {
            get
            {
                return m_ShowEditBoundaries;
            }
            set
            {
                if (value != m_ShowEditBoundaries)
                {
                    m_ShowEditBoundaries = value;
                    NotifyPropertyChanged("ShowEditBoundaries");
                }
            }
        }

        public bool IsEnabledZone
        {
            get
            {
                return m_IsEnabledZone;
            }
            set
            {
                if (value != m_IsEnabledZone)
                {
                    m_IsEnabledZone = value;
                    NotifyPropertyChanged("IsEnabledZone");
                }
            }
        }

        /// <summary>
        /// Reports whether the first item of the UI-binding selection is a space in edit-surfaces
        /// mode. Returns false for an empty selection, no active document, a non-space object or a
        /// failed read.
        /// </summary>
        public bool IsInEditSurfacesMode
        {
            get
            {
                bool bIsInEditSurfacesMode = false;
                Selection sel = AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection;

                // Several selected items are allowed, but only the first is examined.
                if (sel == null || sel.Count < 1)
                    return bIsInEditSurfacesMode;

                IDataItem item = sel[0] as IDataItem;
                ObjectId id = item.ObjectId;

                var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (doc == null)
                    return false;

                var db = doc.Database;
                TransactionManager tm = db.TransactionManager;
                using (Transaction ts = tm.StartOpenCloseTransaction())
                {
                    try
                    {
                        using (Autodesk.Aec.Arch.DatabaseServices.Space space = ts.GetObject(id, OpenMode.ForRead, false) as Autodesk.Aec.Arch.DatabaseServices.Space)
                        {
                            if (space != null)
                            {
                                bIsInEditSurfacesMode = space.IsInEditSurfacesMode;
                            }
                        }
                        ts.Commit();
                    }
                    catch
                    {
                        if (ts != null)
                            ts.Abort();
                    }
                }

                return bIsInEditSurfacesMode;
            }
            set
            {            
            }
        }
        #endregion

        #region Zone related
        public void ZoneTab_HostEvent(object sender, EventArgs e)
        {
            RefreshZoneData();
        }

        /// <summary>
        /// HasZoneOrSpaceAttached stays true only if every selected object is a Zone holding at
        /// least one space or at least one nested zone. Example: one zone with 3 spaces and another
        /// with no spaces and no zones give false, and the scan stops at the second.
        /// </summary>
        private void RefreshZoneData()
        {
            var selectedId = AecRibbonUtils.getCurrentSelectionSet();
            if (selectedId == null || selectedId.Count < 1)
                return;

            var activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (activeDoc == null)
                return;

            var db = activeDoc.Database;
            var tm = db.TransactionManager;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction ts = tm.StartOpenCloseTransaction())
            {
                try
                {
                    bool bEnabled = true;
                    foreach (AutoCAD.DatabaseServices.ObjectId id in selectedId)
                    {
                        using (Autodesk.Aec.Arch.DatabaseServices.Zone zone =
                            ts.GetObject(id, OpenMode.ForRead, false) as
                            Autodesk.Aec.Arch.DatabaseServices.Zone)
                        {
                            if (zone == null || (zone.SpaceCount < 1 && zone.ZoneCount < 1))                            
                            {
                                bEnabled = false;
                                break;
                            }
                        }
                    }
                    HasZoneOrSpaceAttached = bEnabled;

                    ts.Commit();
                }
                catch
                {
                    if (ts != null)
                        ts.Abort();
                }
            }
        }

        public bool HasZoneOrSpaceAttached
        {
            get
            {
                return m_HasZoneOrSpaceAttached;
            }
            set
            {
                if (value != m_HasZoneOrSpaceAttached)
                {
                    m_HasZoneOrSpaceAttached = value;
                    NotifyPropertyChanged("HasZoneOrSpaceAttached");
                }
            }
        }
        #endregion

        #region SlabBase (Roof+Slab) Modify Panel relate
        /// <summary>
        /// Interference count of the single selected slab or roof slab, read from the UI-binding
        /// selection. Returns 0 for no or several selected items, an object that is not a SlabBase,
        /// or a failed read.
        /// </summary>
        private int SlabBaseInterferenceCount
        {
            get
            {
                int nCount = 0;
                Selection sel = AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection;

                // Several selected items give 0 rather than a combined count.
                if (sel == null || sel.Count != 1)
                    return nCount;

                IDataItem item = sel[0] as IDataItem;
                if (item != null)
                {
                    ObjectId id = item.ObjectId;

                    Database db = id.Database;
                    if (db == null)
                        return nCount;

                    TransactionManager tm = db.TransactionManager;
                    using (Transaction ts = tm.StartOpenCloseTransaction())
                    {
                        try
                        {
                            using (Autodesk.Aec.Arch.DatabaseServices.SlabBase slabBase =
                                ts.GetObject(id, OpenMode.ForRead, false) as Autodesk.Aec.Arch.DatabaseServices.SlabBase)
                            {
                                if (slabBase != null)
                                {
                                    nCount = slabBase.InterferencesCount;
                                }
                            }
                            ts.Commit();
                        }
                        catch
                        {
                            if (ts != null)
                                ts.Abort();
                        }
                    }
                }

                return nCount;
            }
        }

        /// <summary>
        /// Same lookup as SlabBaseInterferenceCount, returning CustomGeometryBodyCount, which the
        /// slab and roof-slab drop-downs show as their body-modifier count.
        /// </summary>
        private int SlabBaseBodyModifierCount
        {
            get
            {
                int nCount = 0;
                Selection sel = AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection;

                if (sel == null || sel.Count != 1)
                    return nCount;

                IDataItem item = sel[0] as IDataItem;

                if (item != null)
                {
                    ObjectId id = item.ObjectId;

                    Database db = id.Database;
                    if (db == null)
                        return nCount;

                    TransactionManager tm = db.TransactionManager;
                    using (Transaction ts = tm.StartOpenCloseTransaction())
                    {
                        try
                        {
                            using (Autodesk.Aec.Arch.DatabaseServices.SlabBase slabBase =
                                ts.GetObject(id, OpenMode.ForRead, false) as Autodesk.Aec.Arch.DatabaseServices.SlabBase)
                            {
                                if (slabBase != null)
                                {
                                    nCount = slabBase.CustomGeometryBodyCount;
                                }
                            }
                            ts.Commit();
                        }
                        catch
                        {
                            if (ts != null)
                                ts.Abort();
                        }
                    }
                }

                return nCount;
            }
        }

        /// <summary>
        /// Unlike the checks elsewhere in this class, where every object must pass, each slab
        /// action here is enabled as soon as any selected SlabBase qualifies, and other objects are
        /// skipped. Example: a slab with 2 interferences plus a roof slab with none enables
        /// remove-interference, and IsSingleSlabBase ends false because two SlabBase objects were
        /// counted.
        /// </summary>
        private void RefreshSlabBaseData()
        {
            var activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (activeDoc == null)
                return;

            var selectedIds = AecRibbonUtils.getCurrentSelectionSet();
            if (selectedIds == null || selectedIds.Count < 1)
                return;

            var db = activeDoc.Database;
            var tm = db.TransactionManager;
            using (Transaction ts = tm.StartOpenCloseTransaction())
            {
                try
                {
                    bool hasInterferenceCond = false;
                    bool hasBodyModifier = false;
                    bool hasVertex = false;
                    int nBaseSlabCount = 0;

                    foreach (ObjectId id in selectedIds)
                    {
                        using (Autodesk.Aec.Arch.DatabaseServices.SlabBase slabBase =
                               ts.GetObject(id, OpenMode.ForRead, false) as Autodesk.Aec.Arch.DatabaseServices.SlabBase)
                        {
                            if (slabBase != null)
                            {
                                // Only SlabBase objects are counted, so one slab selected together
                                // with other objects still counts as a single slab base.
                                nBaseSlabCount++;
                                // Check whether there is any body modifier
                                if (slabBase.CustomGeometryBodyCount > 0)
                                    hasBodyModifier = true;

                                // Check whether there is any interference condition
                                if (slabBase.InterferencesCount > 0)
                                    hasInterferenceCond = true;

                                // Check whether there is vertex 
                                SlabLoopCollection loops = slabBase.Face.Loops;
                                // A loop with more than three segments enables vertex removal: a
                                // four-segment loop qualifies, a three-segment loop does not. The
                                // break leaves only this object's loops; later objects are still
                                // examined.
                                foreach (SlabLoop loop in loops)
                                {
                                    if (loop.SegmentCount > 3)
                                    {
                                        hasVertex = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    IsEnabledSlabBaseRemoveInterference = hasInterferenceCond;
                    IsEnabledSlabBaseBodyModifierRestore = hasBodyModifier;
                    IsEnabledSlabBaseRemoveVertex = hasVertex;

                    IsSingleSlabBase = (nBaseSlabCount == 1);

                    ts.Commit();
                }
                catch
                {
                    if (ts != null)
                        ts.Abort();
                }
            }
        }

        #region public properties, return Boolean or Int to UI

        public bool IsEnabledSlabBaseRemoveInterference
        {
            get
            {
                return m_IsEnabledSlabBaseRemoveInterference;
            }
            set
            {
                if (value != m_IsEnabledSlabBaseRemoveInterference)
                {
                    m_IsEnabledSlabBaseRemoveInterference = value;
                    NotifyPropertyChanged("IsEnabledSlabBaseRemoveInterference");
                }
            }
        }

        public bool IsEnabledSlabBaseBodyModifierRestore
        {
            get
            {
                return m_IsEnabledSlabBaseBodyModifierRestore;
            }
            set
            {
                if (value != m_IsEnabledSlabBaseBodyModifierRestore)
                {
                    m_IsEnabledSlabBaseBodyModifierRestore = value;
                    NotifyPropertyChanged("IsEnabledSlabBaseBodyModifierRestore");
                }
            }
        }

        public bool IsEnabledSlabBaseRemoveVertex
        {
            get
            {
                return m_IsEnabledSlabBaseRemoveVertex;
            }
            set
            {
                if (value != m_IsEnabledSlabBaseRemoveVertex)
                {
                    m_IsEnabledSlabBaseRemoveVertex = value;
                    NotifyPropertyChanged("IsEnabledSlabBaseRemoveVertex");
                }
            }
        }

        public bool IsSingleSlabBase
        {
            get
            {
                return m_IsSingleSlabBase;
            }
            set
            {
                if (value != m_IsSingleSlabBase)
                {
                    m_IsSingleSlabBase = value;
                    NotifyPropertyChanged("IsSingleSlabBase");
                }
            }
        }
        #endregion
        #endregion

        #region Slab Modify Panel relate
        /// <summary>
        /// Runs on every host event. It re-attaches the two drop-down handlers with
        /// remove-then-add, then recomputes the SlabBase flags; the flags are refreshed even when
        /// the sender is not a RibbonTab.
        /// </summary>
        public void SlabTab_HostEvent(object sender, EventArgs e)
        {
            RibbonTab tab = sender as RibbonTab;
            if (tab != null)
            {
                RibbonSplitButton bodyModifierSplitBtn = tab.FindItem(SlabBodyModifierSplitBtnId) as RibbonSplitButton;

                if (bodyModifierSplitBtn != null)
                {
                    bodyModifierSplitBtn.DropDownOpened -= new EventHandler<EventArgs>(SlabBodyModifierSplitBtn_DropDownOpened);
                    bodyModifierSplitBtn.DropDownOpened += new EventHandler<EventArgs>(SlabBodyModifierSplitBtn_DropDownOpened);
                }

                RibbonSplitButton interferenceConditionSplitBtn = tab.FindItem(SlabInterferenceConditionSplitBtnId) as RibbonSplitButton;

                if (interferenceConditionSplitBtn != null)
                {
                    interferenceConditionSplitBtn.DropDownOpened -= new EventHandler<EventArgs>(SlabInterferenceConditionSplitBtn_DropDownOpened);
                    interferenceConditionSplitBtn.DropDownOpened += new EventHandler<EventArgs>(SlabInterferenceConditionSplitBtn_DropDownOpened);
                }
            }
            RefreshSlabBaseData();
        }

        /// <summary>
        /// Fills the slab body-modifier count item from the single selected slab, showing 0 for any
        /// other selection.
        /// </summary>
        public void SlabBodyModifierSplitBtn_DropDownOpened(object sender, EventArgs e)
        {
            UpdateCount(SlabBodyModifierSplitBtnId, SlabBodyModifierCountBtnId, BodyModifierCountStrResId, SlabBaseBodyModifierCount);
        }

        public void SlabInterferenceConditionSplitBtn_DropDownOpened(object sender, EventArgs e)
        {
            UpdateCount(SlabInterferenceConditionSplitBtnId, SlabInterferenceCountBtnId, InterferenceCountStrResId, SlabBaseInterferenceCount);
        }
        #endregion

        #region Roof Slab Modify Panel relate
        /// <summary>
        /// Mirrors the slab handler with the roof-slab button ids. Both tabs share
        /// RefreshSlabBaseData and the same count properties, since roofs and slabs are both read
        /// as SlabBase.
        /// </summary>
        public void RoofSlabTab_HostEvent(object sender, EventArgs e)
        {
            RibbonTab tab = sender as RibbonTab;
            if (tab != null)
            {
                RibbonSplitButton bodyModifierSplitBtn = tab.FindItem(RoofSlabBodyModifierSplitBtnId) as RibbonSplitButton;

                if (bodyModifierSplitBtn != null)
                {
                    bodyModifierSplitBtn.DropDownOpened -= new EventHandler<EventArgs>(RoofSlabBodyModifierSplitBtn_DropDownOpened);
                    bodyModifierSplitBtn.DropDownOpened += new EventHandler<EventArgs>(RoofSlabBodyModifierSplitBtn_DropDownOpened);
                }

                RibbonSplitButton interferenceConditionSplitBtn = tab.FindItem(RoofSlabInterferenceConditionSplitBtnId) as RibbonSplitButton;

                if (interferenceConditionSplitBtn != null)
                {
                    interferenceConditionSplitBtn.DropDownOpened -= new EventHandler<EventArgs>(RoofSlabInterferenceConditionSplitBtn_DropDownOpened);
                    interferenceConditionSplitBtn.DropDownOpened += new EventHandler<EventArgs>(RoofSlabInterferenceConditionSplitBtn_DropDownOpened);
                }
            }
            RefreshSlabBaseData();
        }

        public void RoofSlabBodyModifierSplitBtn_DropDownOpened(object sender, EventArgs e)
        {
            UpdateCount(RoofSlabBodyModifierSplitBtnId, RoofSlabBodyModifierCountBtnId, BodyModifierCountStrResId, SlabBaseBodyModifierCount);
        }

        public void RoofSlabInterferenceConditionSplitBtn_DropDownOpened(object sender, EventArgs e)
        {
            UpdateCount(RoofSlabInterferenceConditionSplitBtnId, RoofSlabInterferenceCountBtnId, InterferenceCountStrResId, SlabBaseInterferenceCount);
        }
        #endregion

        #region MassElement Ribbon tab related
        /// <summary>
        /// Enables profile edit-in-place only when every selected object is a MassElement that
        /// qualifies. The loop has no break, so every object is opened, but once cleared the flag
        /// stays false.
        /// </summary>
        public void MassElementTab_HostEvent(object sender, EventArgs e)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection ids = AecRibbonUtils.getCurrentSelectionSet();
            if (ids == null || ids.Count < 1)
                return;

            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction ts = tm.StartOpenCloseTransaction())
            {
                try
                {
                    bool bEnabled = true;
                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in ids)
                    {
                        using (Autodesk.Aec.DatabaseServices.MassElement massEle =
                            ts.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false) as
                            Autodesk.Aec.DatabaseServices.MassElement)
                        {
                            // A MassElement qualifies only with shape type Extrusion or MassFamily
                            // and a non-null ProfileId. Any other shape type, a missing profile,
                            // or an object that is not a MassElement clears the flag.
                            if (massEle == null || ((massEle.ShapeType != ShapeType.Extrusion && massEle.ShapeType != ShapeType.MassFamily) || massEle.ProfileId.IsNull))
                            {
                                bEnabled = false;
                            }
                        }
                    }
                    IsEnabledMassElementProfileEIP = bEnabled;

                    ts.Commit();
                }
                catch
                {
                    if (ts != null)
                        ts.Abort();
                }
            }
        }

        public bool IsEnabledMassElementProfileEIP
        {
            get
            {
                return m_IsEnabledMassElementProfileEIP;
            }
            set
            {
                if (value != m_IsEnabledMassElementProfileEIP)
                {
                    m_IsEnabledMassElementProfileEIP = value;
                    NotifyPropertyChanged("IsEnabledMassElementProfileEIP");
                }
            }
        }
        #endregion

        /// <summary>
        /// Notify that a property has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that has
        /// changed.</param>
        private void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null, so raising is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
