/*
 * Wires the AEC contextual ribbon tabs to their property handlers and forwards host-application
 * activity to the ribbon. RegisterPaletteSetEventHandler waits for the ribbon palette set to be
 * created. RegisterContextualTabEventHandler then subscribes to tab display changes, system
 * variable changes and the application Idle event. When contextual tabs appear or disappear, the
 * tab-display handler strips each tab id's group prefix, attaches or detaches the matching per-tab
 * handlers, and raises a host event on the palette set. The throttled Idle handler raises the same
 * kind of host event, and a system variable change during in-place editing refreshes the cached
 * editor id kept in AecRibbonUtils.
 */
using System;
using System.ComponentModel;
using Autodesk.Aec.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using Autodesk.Internal.Windows;

using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;

namespace Autodesk.Aec.UI.Ribbon
{
    /// <summary>
    /// All members are static, so its event subscriptions and the stored Idle tick count are shared
    /// by every document in the session.
    /// </summary>
    public static class AecRibbonServices
    {
        /// <summary>
        /// Minimum gap in milliseconds between two Idle-driven host events, since
        /// Environment.TickCount counts milliseconds; with 200, Idle raises at most about five host
        /// events per second.
        /// </summary>
        private const int intervalCount = 200;
        /// <summary>
        /// Zero means no Idle call has been handled yet. Any other value is the TickCount of the
        /// last raised host event; the difference stays right when TickCount wraps to negative.
        /// </summary>
        private static int mnLastIdleTickCount = 0;
        /// <summary>
        /// Deferred setup: the handler runs when the palette set is created, so calling this before
        /// the ribbon exists still leads to RegisterContextualTabEventHandler finding a non-null
        /// palette set.
        /// </summary>
        public static void RegisterPaletteSetEventHandler()
        {
            RibbonServices.RibbonPaletteSetCreated += new EventHandler(RibbonServices_RibbonPaletteSetCreated);
        }

        /// <summary>
        /// Runs when the palette set is created, which is the precondition
        /// RegisterContextualTabEventHandler checks; a call to it made before creation would
        /// subscribe nothing.
        /// </summary>
        private static void RibbonServices_RibbonPaletteSetCreated(object sender, EventArgs e) 
        {
            RegisterContextualTabEventHandler();
        }

        /// <summary>
        /// Does nothing while no palette set exists; each call that passes the check adds the
        /// handlers again, because += does not look for an existing subscription.
        /// </summary>
        public static void RegisterContextualTabEventHandler()
        {
            if (RibbonServices.RibbonPaletteSet != null)
            {
                // Show and hide changes of contextual tabs go to
                // RibbonPaletteSet_ContextualTabDisplayed, which attaches and detaches the per-tab
                // handlers.
                RibbonServices.RibbonPaletteSet.ContextualTabDisplayed += new EventHandler<ContextualTabEventArgs>(RibbonPaletteSet_ContextualTabDisplayed);

                //caching editor id in In-Place edit mode so we don't have to compute it every time we update ribbon
                AecRibbonUtils.InitEditorNameIDDict();
                //for switch in and out of In-Place edit mode
                object sysTable = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables;
                (sysTable as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(OnSystemVariableChanged);


                // Idle is subscribed only here, inside the palette-set check, which is what lets
                // RaiseHostEvent read RibbonPaletteSet without a null check when called from
                // ACAApplication_Idle.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += new EventHandler(ACAApplication_Idle);

            }
        }

        /// <summary>
        /// Removing with a newly built delegate works because delegates built from the same static
        /// method compare equal; if the handler was never attached, -= leaves the event unchanged.
        /// </summary>
        public static void UnregisterContextualTabEventHandler()
        {
            if (RibbonServices.RibbonPaletteSet != null)
            {
                RibbonServices.RibbonPaletteSet.ContextualTabDisplayed -= new EventHandler<ContextualTabEventArgs>(RibbonPaletteSet_ContextualTabDisplayed);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= new EventHandler(ACAApplication_Idle);
            }
        }

        /// <summary>
        /// cache the edit id for switching in and out of Inplace edit mode.
        /// We need to cache it when we switch in edit mode since the viewfrom won't be the one we want for modifying
        /// </summary>
        private static void OnSystemVariableChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler receives every system variable change and does not look at
            // e.PropertyName; it acts only when AECEIPINPROGRESS exists and equals 1. The &&
            // short-circuit keeps the indexed read from running when the variable is not defined,
            // and the (short) cast unboxes, so it requires the value to be boxed as a short.
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.TryGetSystemVariable("AECEIPINPROGRESS") != null
                && (short)Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["AECEIPINPROGRESS"].Value == 1)
            {
                // Only the switch into in-place edit mode (value 1) refreshes the cache; any other
                // value leaves the cached id as it was.
                UpdateCachedEditorNameID();
            }
        }

        private static void UpdateCachedEditorNameID()
        {
            // With no active document the method returns before the reset below, so the previously
            // cached id is kept.
            if (null == Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument)
            {
                return;
            }

            // Reset first so that a null editor id, or a class name missing from EditorNameIDDict,
            // leaves None rather than the id from an earlier edit session.
            AecRibbonUtils.CachedEditorNameID = AecRibbonUtils.EditorNameID.None;
            Database DB = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            ObjectId editorId = InplaceEditorUtilities.InplaceEditorIdInInPlaceEditMode(DB);
            // The lookup key is the runtime class name of the in-place editor object; ContainsKey
            // guards the indexer, which would throw KeyNotFoundException for a name not in the
            // dictionary.
            if (editorId != ObjectId.Null &&
                AecRibbonUtils.EditorNameIDDict.ContainsKey(editorId.ObjectClass.Name))
            {
                AecRibbonUtils.CachedEditorNameID = AecRibbonUtils.EditorNameIDDict[editorId.ObjectClass.Name];
            }
        }
  
        #region  ACA COM UI API

        /// <summary>
        /// Wraps a host-side event as a routed HostEvent targeted at the ribbon and dispatches it
        /// through the palette set. The original sender and args are carried along so ribbon
        /// handlers can inspect them. It reads RibbonServices.RibbonPaletteSet without a null
        /// check, so it relies on being called only after the palette set exists.
        /// </summary>
        private static void RaiseHostEvent(object sender, EventArgs e)
        {
            HostEventArgs hostEventArgs = new HostEventArgs();
            hostEventArgs.RoutedEvent = RibbonControl.HostEventEvent;
            hostEventArgs.Source = RibbonServices.RibbonPaletteSet;
            hostEventArgs.OriginalSender = sender;
            hostEventArgs.OriginalEventArgs = e;
            hostEventArgs.Target = RibbonHostEventTargets.Ribbon;
            // The palette set is both the Source in the args and the sender passed to OnHostEvent.
            RibbonServices.RibbonPaletteSet.OnHostEvent(RibbonServices.RibbonPaletteSet, hostEventArgs);
        }

        /// <summary>
        /// Throttle example: with a stored tick of 10,000, an Idle at 10,150 gives 150 &lt; 200 and
        /// returns, and one at 10,250 gives 250 and raises. Across the wrap, a stored int.MaxValue
        /// - 50 and a current int.MinValue + 100 subtract to 151 in unchecked arithmetic, so the
        /// gap is still measured correctly.
        /// </summary>
        static void ACAApplication_Idle(object sender, EventArgs e)
        {
            //Idle event is dispatched very frequently and frequent update is unnecessary and could cause performance issue.
            //check the tick count to ensure that it is raised at a reasonable frequency.
            if (mnLastIdleTickCount != 0 &&
               System.Environment.TickCount - mnLastIdleTickCount < intervalCount)
                return;

            // The tick is stored before raising, so the interval counts from the start of this
            // dispatch; if the host event itself takes longer than 200 ms, the very next Idle
            // raises again.
            mnLastIdleTickCount = System.Environment.TickCount;
            RaiseHostEvent(sender, e);
        }

       
        /// <summary>
        /// Attaches handlers to newly displayed tabs and detaches the same handlers from hidden
        /// ones, so the two loops must stay in step. If the same tab object is displayed again, a
        /// handler added in the first loop without a matching removal in the second would end up
        /// attached twice and run twice.
        /// </summary>
        private static void RibbonPaletteSet_ContextualTabDisplayed(object sender, ContextualTabEventArgs e)
        {
            foreach (RibbonTab displayedTab in e.DisplayedTabs)
            {
                // Tab ids may carry a RibbonGroup prefix before the first '.', and all comparisons
                // use the stripped id; for example, "Grp.AECID_Contextual_ZoneTab" matches the
                // zone branch.
                string displayId = removeGroupId(displayedTab.Id);           
                // The else-if chain picks at most one branch per tab. The EIPProps membership test
                // comes before the dimension, tag, railing and later ids, so an id contained in
                // EIPProps is handled only by the EIP branch.
                if (displayId == "AECID_ContextualWallTab")
                {
                    displayedTab.Activated +=
                        new EventHandler(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.WallProps.WallTab_ActivatedEvent);
                }
                else if (displayId == "AECID_Contextual_SpaceTab")
                {
                    displayedTab.Activated +=
                        new EventHandler(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.SpaceTab_ActivatedEvent);
                    displayedTab.HostEvent +=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.SpaceTab_HostEvent);
                }
                else if (displayId == "AECID_Contextual_StructuralMemberTab")
                {
                    displayedTab.Activated +=
                       new EventHandler(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.MemberTab_ActivatedEvent);
                }
                else if (Autodesk.Aec.UI.Ribbon.Data.EIPProps.Contain(displayId))
                {
                    //EIP Property modifier being handled separately
                    displayedTab.HostEvent +=
                       new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.EIPProps.IsSelected_HostEvent);
                    // Every EIP tab has already received IsSelected_HostEvent above; this inner
                    // chain adds at most one tab-specific handler, and an EIP id matching none of
                    // the four names gets only IsSelected_HostEvent.
                    if (displayId == "AECID_IPE_DWOTab")
                    {
                        displayedTab.Activated +=
                            new EventHandler(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.EIPProps.DOW_EIPTab_ActivatedEvent);
                    }
                    else if (displayId == "AECID_IPE_SlabTab")
                    {
                        displayedTab.Activated +=
                            new EventHandler(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.EIPProps.Slab_EIPTab_ActivatedEvent);
                    }
                    else if (displayId == "AECID_IPE_SlabEdgeProfileTab")
                    {
                        displayedTab.Activated +=
                            new EventHandler(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.EIPProps.SlabEdgeProfile_EIPTab_ActivatedEvent);
                    }
                    else if (displayId == "AECID_IPE_WallRoofFloorLineTab")
                    {
                        // Among the four named EIP tabs, this is the only one whose specific
                        // handler goes on HostEvent rather than Activated.
                        displayedTab.HostEvent +=
                            new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.EIPProps.WallRoofFloorLine_EIPTab_HostEvent);
                    }
                }
                else if (displayId == "AECID_Contextual_AECDimensionTab")
                {
                    // The dimension tab carries two HostEvent handlers, the group handler and the
                    // shared annotation scaling handler; a multicast event invokes them in
                    // subscription order.
                    displayedTab.HostEvent +=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.DimensionGroupTab_HostEvent);
                    displayedTab.HostEvent +=
                       new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.AnnotationScalingPanel_HostEvent);
                }
                else if (displayId == "AECID_ContextualTagTab" || displayId == "AECID_ContextualMVBlockTab")
                {
                    // Tag and MVBlock tabs share MVBlockTab_HostEvent; only the tag tab also gets
                    // the annotation scaling handler, the same one the dimension tab uses.
                    displayedTab.HostEvent +=
                       new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.MVBlockTab_HostEvent);
                    //hook annotation panel for Tag
                    if (displayId == "AECID_ContextualTagTab")
                    {
                        displayedTab.HostEvent +=
                          new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.AnnotationScalingPanel_HostEvent);
                    }
                }
                else if (displayId == "AECID_Contextual_RailingTab")
                {
                    displayedTab.HostEvent +=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.RailingTab_HostEvent);
                }
                else if (displayId == "AECID_Contextual_StairTab")
                {
                    displayedTab.Activated +=
                        new EventHandler(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.StairTab_ActivatedEvent);
                    displayedTab.HostEvent +=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.StairTab_HostEvent);
                }
                else if (displayId == "AECID_Contextual_BldgSectionLine" || displayId == "AECID_Contextual_BldgElevationLine")
                {
                    displayedTab.HostEvent +=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.BldgSELineTab_HostEvent);
                }
                else if (displayId == "AECID_Contextual_ZoneTab")
                {
                    displayedTab.HostEvent +=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.ZoneTab_HostEvent);
                }
                else if (displayId == "AECID_Contextual_SlabTab")
                {
                    displayedTab.HostEvent +=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.SlabTab_HostEvent);
                }
                else if (displayId == "AECID_Contextual_RoofSlabTab")
                {
                    displayedTab.HostEvent +=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.RoofSlabTab_HostEvent);
                }
                else if (displayId == "AECID_Contextual_MassElementTab")
                {
                    displayedTab.HostEvent +=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.MassElementTab_HostEvent);
                }
                // These two checks sit outside the else-if chain, so a tab already handled above
                // can also receive the join faces and slab edge profile handlers.
                if (JoinFacesProps.Contain(displayId))
                {
                    displayedTab.HostEvent +=
                        new EventHandler<HostEventArgs>
                        (JoinFacesProps.JoinFacesCmdBtn_HostEvent);
                }
                if (SlabEdgeEditProfileInPlace.Contain(displayId))
                {
                    displayedTab.HostEvent +=
                        new EventHandler<HostEventArgs>
                        (SlabEdgeEditProfileInPlace.SlabBaseEditProfileInPlaceCmdBtn_HostEvent);
                }

            }
            // Mirrors the first loop with -=; removing a delegate that is not attached leaves the
            // event unchanged, so hiding a tab whose handlers were never added is a no-op.
            foreach (RibbonTab hiddenTab in e.HiddenTabs)
            {
                string hiddenId = removeGroupId(hiddenTab.Id);
                // For the wall tab, the DropDownOpened handlers of five split buttons are removed,
                // although this method attaches none of them. FindItem combined with as yields
                // null when the item is absent or is not a RibbonSplitButton, which is why each
                // removal is null-checked.
                if (hiddenId == "AECID_ContextualWallTab")
                {
                    // This DropDownOpened portion is a work around to refresh the ui of the sweep 
                    // texts while RapidRBN doesn't support this yet.
                    RibbonSplitButton wsb = hiddenTab.FindItem("AECID_AecWallSweepSplitButton")
                        as RibbonSplitButton;
                    if (wsb != null)
                        wsb.DropDownOpened -= new EventHandler<EventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.WallProps.WallSweepSplitBtn_DropDownOpened);
                    RibbonSplitButton wpm = hiddenTab.FindItem("AECID_AecWallPlanModifierSplitButton")
                        as RibbonSplitButton;
                    if (wpm != null)
                        wpm.DropDownOpened -= new EventHandler<EventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.WallProps.WallPlanModifierSplitBtn_DropDownOpened);
                    RibbonSplitButton wbm = hiddenTab.FindItem("AECID_AecWallBodyModifierSplitButton")
                        as RibbonSplitButton;
                    if (wbm != null)
                        wbm.DropDownOpened -= new EventHandler<EventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.WallProps.WallBodyModifierSplitBtn_DropDownOpened);
                    RibbonSplitButton wic = hiddenTab.FindItem("AECID_AecWallInterferenceConditionSplitButton")
                        as RibbonSplitButton;
                    if (wic != null)
                        wic.DropDownOpened -= new EventHandler<EventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.WallProps.WallInterferenceConditionSplitBtn_DropDownOpened);
                    RibbonSplitButton eip = hiddenTab.FindItem("AECID_AecRibbonCleanUpEIPSplitButton")
                        as RibbonSplitButton;
                    if (eip != null)
                        eip.DropDownOpened -= new EventHandler<EventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.WallProps.WallCleanUpEIPSplitBtn_DropDownOpened);
                    hiddenTab.Activated -=
                        new EventHandler(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.WallProps.WallTab_ActivatedEvent);
                }
                else if (hiddenId == "AECID_Contextual_SpaceTab")
                {
                    // The zone split button's DropDownOpened handler is removed along with the
                    // Activated and HostEvent handlers that the first loop added to the space tab.
                    RibbonSplitButton zsp = hiddenTab.FindItem("AECID_Zone")
                        as RibbonSplitButton;
                    if (zsp != null)
                        zsp.DropDownOpened -= new EventHandler<EventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.zoneSplitBtn_DropDownOpened);
                    hiddenTab.Activated -=
                        new EventHandler(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.SpaceTab_ActivatedEvent);
                    hiddenTab.HostEvent -=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.SpaceTab_HostEvent);
                }
                else if (hiddenId == "AECID_Contextual_StructuralMemberTab")
                {
                    RibbonSplitButton smb = hiddenTab.FindItem("AECID_Contextual_StructureMemberBodyModifiers")
                        as RibbonSplitButton;
                    if (smb != null)
                        smb.DropDownOpened -= new EventHandler<EventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.MemberBodyModifierSplitBtn_DropDownOpened);

                    RibbonSplitButton smp = hiddenTab.FindItem("AECID_AecMemberInterferenceConditionSplitButton")
                        as RibbonSplitButton;
                    if (smp != null)
                        smp.DropDownOpened -= new EventHandler<EventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.MemberInterferenceConditionSplitBtn_DropDownOpened);
                    // This item is cast to RibbonCommandButton, and its HostEvent handler is
                    // removed from the button itself, not from the tab.
                    RibbonCommandButton mtb = hiddenTab.FindItem("AECID_MemberTrimPlanes")
                        as RibbonCommandButton;
                    if (mtb != null)
                        mtb.HostEvent -= new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.MemberTrimPlanesBtn_HostEvent);

                    hiddenTab.Activated -=
                        new EventHandler(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.MemberTab_ActivatedEvent);
                }
                else if (Autodesk.Aec.UI.Ribbon.Data.EIPProps.Contain(hiddenId))
                {
                    // IsSelected_HostEvent is removed for every EIP tab, then the tab's own handler.
                    hiddenTab.HostEvent -=
                       new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.EIPProps.IsSelected_HostEvent);
                    // These separate ifs play the role of the else-if chain in the first loop; the
                    // ids are distinct strings, so at most one of them matches.
                    if (hiddenId == "AECID_IPE_DWOTab")
                    {
                        hiddenTab.Activated -=
                            new EventHandler(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.EIPProps.DOW_EIPTab_ActivatedEvent);
                    }
                    if (hiddenId == "AECID_IPE_SlabTab")
                    {
                        hiddenTab.Activated -=
                            new EventHandler(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.EIPProps.Slab_EIPTab_ActivatedEvent);
                    }
                    if (hiddenId == "AECID_IPE_SlabEdgeProfileTab")
                    {
                        hiddenTab.Activated -=
                            new EventHandler(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.EIPProps.SlabEdgeProfile_EIPTab_ActivatedEvent);
                    }
                    if (hiddenId == "AECID_IPE_WallRoofFloorLineTab")
                    {
                        hiddenTab.HostEvent -=
                           new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.EIPProps.WallRoofFloorLine_EIPTab_HostEvent);
                    }
                }
                else if (hiddenId == "AECID_Contextual_AECDimensionTab")
                {
                    // Both handlers added to the dimension tab are removed, keeping the pair in
                    // step with the displayed branch.
                    hiddenTab.HostEvent -=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.DimensionGroupTab_HostEvent);
                    hiddenTab.HostEvent -=
                      new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.AnnotationScalingPanel_HostEvent);
                }
                else if (hiddenId == "AECID_ContextualTagTab" || hiddenId == "AECID_ContextualMVBlockTab")
                {
                    hiddenTab.HostEvent -=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.MVBlockTab_HostEvent);
                    if (hiddenId == "AECID_ContextualTagTab")
                    {
                        hiddenTab.HostEvent -=
                          new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.AnnotationScalingPanel_HostEvent);
                    }
                }
                else if (hiddenId == "AECID_Contextual_RailingTab")
                {
                    hiddenTab.HostEvent -=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.RailingTab_HostEvent);
                }
                else if (hiddenId == "AECID_Contextual_StairTab")
                {
                    // This DropDownOpened portion is a work around to refresh the ui of the stair modifiers 
                    // texts while RapidRBN doesn't support this yet.
                    RibbonSplitButton stb = hiddenTab.FindItem("AECID_StairBodyModifier")
                        as RibbonSplitButton;
                    if (stb != null)
                        stb.DropDownOpened -= new EventHandler<EventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.StairBodyModifierSplitBtn_DropDownOpened);
                    RibbonSplitButton sic = hiddenTab.FindItem("AECID_StairInterferenceCondition")
                        as RibbonSplitButton;
                    if (sic != null)
                        sic.DropDownOpened -= new EventHandler<EventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.StairInterferenceConditionSplitBtn_DropDownOpened);
                    // The stair tab loses both the Activated and the HostEvent handlers added in
                    // the first loop, plus the two split-button dropdown handlers above.
                    hiddenTab.Activated -=
                        new EventHandler(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.StairTab_ActivatedEvent);
                    hiddenTab.HostEvent -=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.StairTab_HostEvent);
                }
                else if (hiddenId == "AECID_Contextual_BldgSectionLine" || hiddenId == "AECID_Contextual_BldgElevationLine")
                {
                    hiddenTab.HostEvent -=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.BldgSELineTab_HostEvent);
                }
                else if (hiddenId == "AECID_Contextual_ZoneTab")
                {
                    hiddenTab.HostEvent -=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.ZoneTab_HostEvent);
                }
                else if (hiddenId == "AECID_Contextual_SlabTab")
                {
                    // This DropDownOpened portion is a work around to refresh the ui of the slab modifiers 
                    // texts while RapidRBN doesn't support this yet.
                    RibbonSplitButton slb = hiddenTab.FindItem("AECID_SlabBodyModifier")
                        as RibbonSplitButton;
                    if (slb != null)
                        slb.DropDownOpened -= new EventHandler<EventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.SlabBodyModifierSplitBtn_DropDownOpened);
                    RibbonSplitButton slm = hiddenTab.FindItem("AECID_SlabInterferenceCondition")
                        as RibbonSplitButton;
                    if (slm != null)
                        slm.DropDownOpened -= new EventHandler<EventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.SlabInterferenceConditionSplitBtn_DropDownOpened);
                    hiddenTab.HostEvent -=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.SlabTab_HostEvent);
                }
                else if (hiddenId == "AECID_Contextual_RoofSlabTab")
                {
                    // This DropDownOpened portion is a work around to refresh the ui of the slab modifiers 
                    // texts while RapidRBN doesn't support this yet.
                    RibbonSplitButton rsb = hiddenTab.FindItem("AECID_RoofSlabBodyModifier")
                        as RibbonSplitButton;
                    if (rsb != null)
                        rsb.DropDownOpened -= new EventHandler<EventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.RoofSlabBodyModifierSplitBtn_DropDownOpened);
                    RibbonSplitButton rsm = hiddenTab.FindItem("AECID_RoofSlabInterferenceCondition")
                        as RibbonSplitButton;
                    if (rsm != null)
                        rsm.DropDownOpened -= new EventHandler<EventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.RoofSlabInterferenceConditionSplitBtn_DropDownOpened);

                    hiddenTab.HostEvent -=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.RoofSlabTab_HostEvent);
                }
                else if (hiddenId == "AECID_Contextual_MassElementTab")
                {
                    hiddenTab.HostEvent -=
                        new EventHandler<HostEventArgs>(Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties.MassElementTab_HostEvent);
                }
                // Like the first loop, these checks are independent of the chain, so they also run
                // for tabs already matched above.
                if (JoinFacesProps.Contain(hiddenId))
                {
                    hiddenTab.HostEvent -=
                        new EventHandler<HostEventArgs>
                        (JoinFacesProps.JoinFacesCmdBtn_HostEvent);
                }
                if (SlabEdgeEditProfileInPlace.Contain(hiddenId))
                {
                    hiddenTab.HostEvent -=
                        new EventHandler<HostEventArgs>
                        (SlabEdgeEditProfileInPlace.SlabBaseEditProfileInPlaceCmdBtn_HostEvent);
                }
            }
            // Runs after both loops and forwards the contextual tab event itself to the ribbon as
            // a host event, the same way ACAApplication_Idle forwards Idle.
            RaiseHostEvent(sender, e);
        }

        #endregion

        #region private functions
        /// <summary>
        /// Get tab Id without the RibbonGroup ID prefix if existed
        /// </summary>
        /// <param name="tabSetId"></param>
        /// <returns></returns>
        internal static string removeGroupId(string tabSetId)
        {
            // Only the first '.' counts: "Grp.AECID_ContextualWallTab" gives
            // "AECID_ContextualWallTab", and "A.B.C" gives "B.C". A null id makes IndexOf throw.
            string strId = tabSetId;
            //get tab Id without the RibbonGroup ID
            int idindex = tabSetId.IndexOf('.');
            // Requiring idindex > 0 leaves an id without a dot, or one starting with '.',
            // unchanged; "Grp." yields an empty string.
            if (idindex > 0)
            {
                strId = tabSetId.Substring(idindex + 1);
            }
            return strId;
        }
        #endregion
    }
}
