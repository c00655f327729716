/*
 * Runs the plug-in end to end through Host: each test gets a fresh ribbon and active drawing, adds
 * drawing objects and a selection, and adds tabs whose ids match the plug-in's contextual tabs. It
 * then acts as the host by showing or opening tabs, opening split-button drop-downs, raising Idle
 * or setting system variables. Finally it checks CommonProperties, EIPProps, UtilityWrapper or
 * ribbon item state. Tests run one at a time, because Host's assembly attribute turns off xunit
 * parallelism, and they share the plug-in instance that the first Host starts and static state
 * such as system variables.
 */
using System;
using System.Collections.Generic;
using Autodesk.Aec.ApplicationServices;
using Autodesk.Aec.ArchDACH.DatabaseServices;
using Autodesk.Aec.Arch.DatabaseServices;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.Project;
using Autodesk.Aec.Structural.DatabaseServices;
using Autodesk.Aec.UI.Ribbon;
using Autodesk.Aec.UI.Ribbon.Data;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Windows;
using Xunit;
using static Host;
using AecUtility = Autodesk.Aec.DatabaseServices.Utility;
using ArchUtility = Autodesk.Aec.Arch.DatabaseServices.Utility;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;
using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using ObjectIdCollection = Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection;
using Plugin = Autodesk.Aec.UI.Ribbon.ApplicationServices.Application;

/// <summary>One test for each job of the plug-in.</summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// xunit builds a new JobTests for every test, so every test gets a new palette set and a newly
    /// activated drawing. Only the first Host calls Initialize on the plug-in.
    /// </summary>
    private readonly Host h = new Host();

    /// <summary>
    /// Runs after every test and calls Terminate on the one plug-in instance that all tests share.
    /// </summary>
    public void Dispose() { h.Dispose(); }

    [Fact]
    public void Start_HooksTheRibbonOnce_AndTerminateUnhooks()
    {
        RibbonTab tab = h.Tab("ACA.AECID_Contextual_ZoneTab");
        int hostEvents = 0;
        tab.HostEvent += (s, e) => hostEvents++;

        // Showing the tab and then one Idle are expected to reach the tab's HostEvent exactly
        // twice in total. The assertion relies on the ribbon being hooked only once.
        h.Show(tab);
        Idle();
        Assert.Equal(2, hostEvents);

        // After Terminate, the same show-and-idle steps must leave the count at 2, so nothing
        // reaches the ribbon any more.
        Host.Application.Terminate();
        h.Show(tab);
        Idle();
        Assert.Equal(2, hostEvents);
    }

    [Fact]
    public void TabRouting_AttachesOnDisplay_DetachesOnHide()
    {
        // Raised subscribes now, so only notifications from the steps below are recorded.
        List<string> raised = Raised(Common);
        // One stair tab id has the ACA. prefix and one does not. The expected count of 2 for
        // IsEnabledStairEIP means both forms are handled on display.
        RibbonTab prefixed = h.Tab("ACA.AECID_Contextual_StairTab");
        RibbonTab plain = h.Tab("AECID_Contextual_StairTab");

        h.Show(prefixed, plain);
        Assert.Equal(2, raised.FindAll(n => n == "IsEnabledStairEIP").Count);

        h.Hide(prefixed, plain);
        // Cleared after hiding, so the list holds only what the Idle raises. The stair property
        // must be absent once both tabs are hidden.
        raised.Clear();
        Idle();
        Assert.DoesNotContain("IsEnabledStairEIP", raised);
    }

    [Fact]
    public void Idle_ReachesTheRibbon_AtMostOncePer200ms()
    {
        // Any id will do here, because the count is taken on the tab's own HostEvent, which the
        // stub's OnHostEvent raises for every tab in the ribbon.
        RibbonTab tab = h.Tab("ACA.AnyTab");
        int hostEvents = 0;
        tab.HostEvent += (s, e) => hostEvents++;

        // Idle sleeps 210 ms, past the 200 ms gap, before raising. The two direct RaiseIdle calls
        // come within the gap, so the count stays at 1.
        Idle();
        Core.Application.RaiseIdle();
        Core.Application.RaiseIdle();
        Assert.Equal(1, hostEvents);

        // Another 210 ms wait lets this Idle through as well, giving 2.
        Idle();
        Assert.Equal(2, hostEvents);
    }

    [Fact]
    public void InPlaceEdit_CachesTheEditorInProgress()
    {
        // The cache is static and would otherwise carry a value from an earlier test into this
        // assertion, so it is reset to None first.
        AecRibbonUtils.CachedEditorNameID = AecRibbonUtils.EditorNameID.None;
        // The runtime class name given here is the only thing marking this editor as the slab kind
        // that the assertion expects.
        ObjectId editor = h.Add(new DBObject("AecDbInPlaceEditSlab"));
        InplaceEditorUtilities.SetInplaceEditor(h.Db, editor);

        // Only the system variable change happens here, with no tab shown and no Idle, so the
        // cache must be filled by this change alone.
        Core.Application.SetSystemVariable("AECEIPINPROGRESS", (short)1);

        Assert.Equal(AecRibbonUtils.EditorNameID.Slab, AecRibbonUtils.CachedEditorNameID);
    }

    [Fact]
    public void AnnotationScaling_AllSelectedObjectsDecide()
    {
        // Two scales: a newly added one and the drawing's current annotation scale.
        ObjectId scale50 = h.Add(new AnnotationScale());
        ObjectId scale100 = h.Db.Cannoscale.ObjectId;
        ObjectId a = h.Add(new MultiViewBlockReference());
        ObjectId b = h.Add(new MultiViewBlockReference());
        // a supports both scales and b only the current one. Both objects already hold the current
        // scale, but their scale lists differ, and for this mix all three scale buttons are
        // expected off.
        AecUtility.SetSupportedAnnotationScales(a, new ObjectIdCollection(new[] { scale50, scale100 }));
        AecUtility.SetSupportedAnnotationScales(b, new ObjectIdCollection(new[] { scale100 }));
        // ANNOSELECTED is set to 1 before the selection is made.
        Core.Application.SetSystemVariable("ANNOSELECTED", (short)1);
        h.Select(a, b);

        // Showing the tag tab is the only trigger; the properties are read straight after, with no
        // Idle.
        h.Show(h.Tab("ACA.AECID_ContextualTagTab"));

        Assert.True(Common.AnnotationScaling);
        Assert.False(Common.AddCurrentScale);
        Assert.False(Common.RemoveCurrentScale);
        Assert.False(Common.SyncMultiScale);
    }

    [Fact]
    public void BuildingSectionLine_ReleaseAndSectionedBody()
    {
        // Live sectioning is off on the selected line, and sectioned body display is disabled for
        // the drawing; these are the two inputs behind the two assertions.
        h.Select(h.Add(new BuildingSectionLine { IsLiveSectionEnabled = false }));
        AecUtility.SetSectionedBodyDisplayDisabled(h.Db, true);

        h.Show(h.Tab("ACA.AECID_Contextual_BldgElevationLine"));

        Assert.True(Common.IsEnabledBldgSectionLine);
        Assert.False(Common.IsSectionedBodyDisplayOn);
    }

    [Fact]
    public void DimensionGroup_ButtonStates()
    {
        // The two dimensions share extension-line overrides and weak wall points. Only the first
        // has a text-position override and allows edit overrides, and only the second is in
        // edit-override mode. The expected states are: remove all extension lines on, remove all
        // text positions off, remove all components off, reverse and EIP on.
        ObjectId first = h.Add(new Dimension { HasExtensionLineOverride = true, HasTextPositionOverride = true, HasWeakWallComponentPoints = true, AllowEditOverrides = true });
        ObjectId second = h.Add(new Dimension { HasExtensionLineOverride = true, HasWeakWallComponentPoints = true, IsInEditOverrideMode = true });
        h.Select(first, second);
        // The sync button is placed in the tab so its IsEnabled can be read directly after the
        // show.
        RibbonTab tab = h.Tab("ACA.AECID_Contextual_AECDimensionTab", Button(CommonProperties.DimensionGroupSyncScalePositionBtnId));

        h.Show(tab);

        Assert.False(tab.FindItem(CommonProperties.DimensionGroupSyncScalePositionBtnId).IsEnabled);
        Assert.True(Common.IsEnabledDimensionGroupReverse);
        Assert.True(Common.IsEnabledDimensionGroupRemoveAllExtensionLines);
        Assert.False(Common.IsEnabledDimensionGroupRemoveAllTextPositions);
        Assert.False(Common.IsEnabledDimensionGroupRemoveAllComponents);
        Assert.True(Common.IsEnabledDimensionGroupEIP);
    }

    [Fact]
    public void Railing_AnchoredWithProfiledStyle()
    {
        // A guardrail template of Profile shape with a profile id, plus a railing anchored to a
        // stair, feed the three expected true values.
        RailingStyle style = new RailingStyle();
        style.GuardrailTemplate.ShapeType = RailingComponentShapeType.Profile;
        style.GuardrailTemplate.Profile = h.Add(new DBObject());
        h.Select(h.Add(new Railing { AnchorId = h.Add(new Stair()), StyleId = h.Add(style) }));

        h.Show(h.Tab("ACA.AECID_Contextual_RailingTab"));

        Assert.True(Common.IsEnabledRailingRelease);
        Assert.True(Common.IsRailingAnchored);
        Assert.True(Common.IsEnabledRailingEIP);
    }

    [Fact]
    public void Stair_CountsAndButtons()
    {
        // One body modifier and two interferences give the numbers in the expected texts "(1)" and
        // "(2)".
        Stair stair = new Stair { InterferencesCount = 2 };
        stair.BodyModifiers.Add(h.Add(new DBObject()));
        // The drawing is put in a project made current. The project is cleared at the end of the
        // test so later tests start without one.
        Project project = new Project("house.apj");
        project.AddFile(h.Db);
        ProjectBaseServices.Service.ProjectManager.SetCurrentProject(project);
        h.Select(h.Add(stair));
        List<string> raised = Raised(Common);
        // Each split button holds one count button. The assertions read its Text after the
        // drop-down has been opened.
        RibbonTab tab = h.Tab("ACA.AECID_Contextual_StairTab",
            Split(CommonProperties.StairBodyModifierSplitBtnId, CommonProperties.StairBodyModifierCountBtnId),
            Split(CommonProperties.StairInterferenceConditionSplitBtnId, CommonProperties.StairInterferenceCountBtnId));

        // Open shows the tab and sets it active, which raises Activated, before the drop-downs are
        // opened.
        h.Open(tab);
        OpenDropDown(tab, CommonProperties.StairBodyModifierSplitBtnId);
        OpenDropDown(tab, CommonProperties.StairInterferenceConditionSplitBtnId);

        Assert.Equal("Body Modifiers (1)", Text(tab, CommonProperties.StairBodyModifierCountBtnId));
        Assert.Equal("Interference Conditions (2)", Text(tab, CommonProperties.StairInterferenceCountBtnId));
        Assert.Contains("IsEnabledStairEIP", raised);
        Assert.Contains("IsEnabledStairCreateTower", raised);
        Assert.True(Common.IsEnabledStairEIP && Common.IsEnabledStairRestore && Common.IsEnabledStairRemoveInterference);
        Assert.True(Common.IsEnabledStairCreateTower);
        // Changing the shape to Custom after the refresh makes the next read of
        // IsEnabledStairCreateTower false with no further ribbon event in between.
        stair.Creator.ShapeType = StairShapeType.Custom;
        Assert.False(Common.IsEnabledStairCreateTower);
        ProjectBaseServices.Service.ProjectManager.SetCurrentProject(null);
    }

    [Fact]
    public void Tag_ReleaseAndEditButtons()
    {
        // An anchored multi-view block reference is selected; release is expected enabled.
        h.Select(h.Add(new MultiViewBlockReference { IsAnchored = true }));

        h.Show(h.Tab("ACA.AECID_ContextualMVBlockTab"));

        Assert.True(Common.IsEnabledTagRelease);
        Assert.True(Common.IsEditViewBlockOffsetButtonEnabled && Common.IsEditAttributeButtonEnabled);
        // Both edit buttons are expected enabled but not checked.
        Assert.False(Common.IsEditViewBlockOffsetButtonChecked || Common.IsEditAttributeButtonChecked);
    }

    [Fact]
    public void StructuralMember_PanelAndCounts()
    {
        // Beam and column agree on body modifiers (2) and trim planes (4) but differ in
        // interferences (1 against 3). The expected texts show the shared number, or * where the
        // selected members differ.
        ObjectId beam = h.Add(new Member { MemberType = MemberType.Beam, BodyModifierCount = 2, InterferencesCount = 1, TrimPlaneCount = 4 });
        ObjectId column = h.Add(new Member { MemberType = MemberType.Column, BodyModifierCount = 2, InterferencesCount = 3, TrimPlaneCount = 4 });
        h.Select(beam, column);
        RibbonTab tab = h.Tab("ACA.AECID_Contextual_StructuralMemberTab",
            Split(CommonProperties.MemberBodyModifierSplitBtnId, CommonProperties.MemberBodyModifierCountBtnId),
            Split(CommonProperties.MemberInterferenceConditionSplitBtnId, CommonProperties.MemberInterferenceCountBtnId),
            Button(CommonProperties.MemberTrimPlanesBtnId));
        // An empty panel with the parametric panel id is added so its IsVisible can be read; it is
        // expected to be hidden for this beam-and-column selection.
        tab.Panels.Add(new RibbonPanel { Id = CommonProperties.StructuralMemberParametricPanelId });

        h.Open(tab);
        OpenDropDown(tab, CommonProperties.MemberBodyModifierSplitBtnId);
        OpenDropDown(tab, CommonProperties.MemberInterferenceConditionSplitBtnId);
        // The trim planes item is a plain button, not in a drop-down; its text is checked after
        // this Idle.
        Idle();

        Assert.False(tab.FindPanel(CommonProperties.StructuralMemberParametricPanelId).IsVisible);
        Assert.Equal("Member Body Modifiers (2)", Text(tab, CommonProperties.MemberBodyModifierCountBtnId));
        Assert.Equal("Member Interference Conditions (*)", Text(tab, CommonProperties.MemberInterferenceCountBtnId));
        Assert.Equal("Trim Planes (4)", Text(tab, CommonProperties.MemberTrimPlanesBtnId));
    }

    [Fact]
    public void Space_ZoneBoundariesSurfacesAndDetach()
    {
        // A display configuration whose set holds the space plan representation, and a zone
        // holding the selected space, make up the setup for the zone and boundary checks.
        DisplaySet set = new DisplaySet();
        set.DisplayRepresentationIds.Add(h.Add(new DisplayRepresentation("AecDbDispRepSpacePlan")));
        h.Add(new DisplayConfiguration { DisplaySetId = h.Add(set) });
        ObjectId space = h.Add(new Space { BoundaryOffsetType = SpaceBoundaryOffsetType.Custom, IsInEditSurfacesMode = true });
        Zone zone = new Zone();
        zone.SpaceIds.Add(space);
        h.Add(zone);
        ArchUtility.AreZonesDisplayed = true;
        h.Select(space);
        List<string> raised = Raised(Common);
        // The detach button starts disabled. Opening the drop-down is expected to enable it,
        // because the selected space belongs to a zone.
        RibbonSplitButton zoneBtn = Split(CommonProperties.SpaceZoneSplitBtnId, CommonProperties.SpaceZoneDetachFromBtnId);
        zoneBtn.Items[0].IsEnabled = false;
        h.Open(h.Tab("ACA.AECID_Contextual_SpaceTab", zoneBtn));

        zoneBtn.OpenDropDown();

        Assert.True(Common.IsEnabledZone);
        Assert.True(Common.ShowEditBoundaries);
        Assert.Contains("IsInEditSurfacesMode", raised);
        Assert.True(Common.IsInEditSurfacesMode);
        Assert.True(zoneBtn.Items[0].IsEnabled);
    }

    [Fact]
    public void Zone_HasZoneOrSpaceAttached()
    {
        // A zone that holds only another zone, with no spaces, is expected to be enough for
        // HasZoneOrSpaceAttached.
        Zone zone = new Zone();
        zone.ZoneIds.Add(h.Add(new Zone()));
        h.Select(h.Add(zone));

        h.Show(h.Tab("ACA.AECID_Contextual_ZoneTab"));

        Assert.True(Common.HasZoneOrSpaceAttached);
    }

    [Fact]
    public void SlabAndRoofSlab_CountsAndButtons()
    {
        // One slab with 3 custom bodies, 1 interference and a 4-segment loop is selected for both
        // tabs, and both tabs are expected to show the same counts.
        SlabBase slab = new SlabBase { CustomGeometryBodyCount = 3, InterferencesCount = 1 };
        slab.Face.Loops.Add(new SlabLoop { SegmentCount = 4 });
        h.Select(h.Add(slab));
        RibbonTab slabTab = h.Tab("ACA.AECID_Contextual_SlabTab",
            Split(CommonProperties.SlabBodyModifierSplitBtnId, CommonProperties.SlabBodyModifierCountBtnId),
            Split(CommonProperties.SlabInterferenceConditionSplitBtnId, CommonProperties.SlabInterferenceCountBtnId));
        RibbonTab roofTab = h.Tab("ACA.AECID_Contextual_RoofSlabTab",
            Split(CommonProperties.RoofSlabBodyModifierSplitBtnId, CommonProperties.RoofSlabBodyModifierCountBtnId),
            Split(CommonProperties.RoofSlabInterferenceConditionSplitBtnId, CommonProperties.RoofSlabInterferenceCountBtnId));

        h.Open(slabTab);
        OpenDropDown(slabTab, CommonProperties.SlabBodyModifierSplitBtnId);
        OpenDropDown(slabTab, CommonProperties.SlabInterferenceConditionSplitBtnId);
        // Opening roofTab switches the active tab away from slabTab. The slab texts are read
        // afterwards and must keep what they were given while that tab was active.
        h.Open(roofTab);
        OpenDropDown(roofTab, CommonProperties.RoofSlabBodyModifierSplitBtnId);
        OpenDropDown(roofTab, CommonProperties.RoofSlabInterferenceConditionSplitBtnId);

        Assert.Equal("Body Modifiers (3)", Text(slabTab, CommonProperties.SlabBodyModifierCountBtnId));
        Assert.Equal("Interference Conditions (1)", Text(slabTab, CommonProperties.SlabInterferenceCountBtnId));
        Assert.Equal("Body Modifiers (3)", Text(roofTab, CommonProperties.RoofSlabBodyModifierCountBtnId));
        Assert.Equal("Interference Conditions (1)", Text(roofTab, CommonProperties.RoofSlabInterferenceCountBtnId));
        Assert.True(Common.IsEnabledSlabBaseRemoveInterference && Common.IsEnabledSlabBaseBodyModifierRestore);
        Assert.True(Common.IsEnabledSlabBaseRemoveVertex && Common.IsSingleSlabBase);
    }

    [Fact]
    public void MassElement_ProfileEditInPlace()
    {
        // An extrusion with a profile id is expected to enable profile edit in place.
        h.Select(h.Add(new MassElement { ShapeType = ShapeType.Extrusion, ProfileId = h.Add(new DBObject()) }));

        h.Show(h.Tab("ACA.AECID_Contextual_MassElementTab"));

        Assert.True(Common.IsEnabledMassElementProfileEIP);
    }

    [Fact]
    public void Wall_FiveCounts()
    {
        // Counts 1 to 4 match across both walls, but cleanup overrides differ (5 against 6), so
        // only the cleanup text is expected to show "(*)".
        ObjectId w1 = h.Add(new Wall { SweepCount = 1, PlanModifierCount = 2, BodyModifierCount = 3, InterferencesCount = 4, CleanupOverrideCount = 5 });
        ObjectId w2 = h.Add(new Wall { SweepCount = 1, PlanModifierCount = 2, BodyModifierCount = 3, InterferencesCount = 4, CleanupOverrideCount = 6 });
        h.Select(w1, w2);
        RibbonTab tab = h.Tab("ACA.AECID_ContextualWallTab",
            Split(WallProps.WallSweepSplitBtnId, WallProps.WallSweepCountBtnId),
            Split(WallProps.WallPlanModifierSplitBtnId, WallProps.WallPlanModifierCountBtnId),
            Split(WallProps.WallBodyModifierSplitBtnId, WallProps.WallBodyModifierCountBtnId),
            Split(WallProps.WallInterferenceConditionSplitBtnId, WallProps.WallInterferenceCountBtnId),
            Split(WallProps.WallCleanUpEIPSplitBtnId, WallProps.WallCleanUpEIPCountBtnId));

        h.Open(tab);
        // Every item in the single panel that Host.Tab creates is a split button here, so the cast
        // holds.
        foreach (RibbonItem item in tab.Panels[0].Items)
            ((RibbonSplitButton)item).OpenDropDown();

        Assert.Equal("Sweeps (1)", Text(tab, WallProps.WallSweepCountBtnId));
        Assert.Equal("Plan Modifiers (2)", Text(tab, WallProps.WallPlanModifierCountBtnId));
        Assert.Equal("Body Modifiers (3)", Text(tab, WallProps.WallBodyModifierCountBtnId));
        Assert.Equal("Interference Conditions (4)", Text(tab, WallProps.WallInterferenceCountBtnId));
        Assert.Equal("Cleanup Overrides (*)", Text(tab, WallProps.WallCleanUpEIPCountBtnId));
    }

    [Fact]
    public void InPlaceEditTabs_SelectionAndEditor()
    {
        EIPProps eip = Plugin.UIBindings.EIPProps;
        // The door, window and opening editor is set and marked in progress; a plain DBObject in
        // the selection is expected to make IsSelected true.
        InplaceEditorUtilities.SetInplaceEditor(h.Db, h.Add(new DBObject("AecDbInPlaceEditDoorWindowOpening")));
        Core.Application.SetSystemVariable("AECEIPINPROGRESS", (short)1);
        h.Select(h.Add(new DBObject()));
        List<string> raised = Raised(eip);

        h.Open(h.Tab("ACA.AECID_IPE_DWOTab"));

        Assert.True(eip.IsSelected);
        Assert.Contains("IsDoorWindowOpeningEditor", raised);
        Assert.True(eip.IsDoorWindowOpeningEditor);
        Assert.False(eip.IsSlabEditor);
    }

    [Fact]
    public void JoinFacesAndSlabEdgeButtons()
    {
        ObjectId freeForm = h.Add(new MassElement { ShapeType = ShapeType.FreeForm });
        ObjectId slab = h.Add(new SlabBase());
        // Each tab holds one command button. A free-form mass element enables join faces only;
        // after the slab is selected, one Idle is expected to flip both buttons.
        RibbonTab massTab = h.Tab("ACA.AECID_Contextual_MassElementTab", Button(JoinFacesProps.JoinFacesCmdBtnId));
        RibbonTab slabTab = h.Tab("ACA.AECID_Contextual_SlabTab", Button(SlabEdgeEditProfileInPlace.SlabEdgeEditProfileInPlaceCmdBtnId));

        h.Select(freeForm);
        h.Show(massTab, slabTab);
        Assert.True(massTab.FindItem(JoinFacesProps.JoinFacesCmdBtnId).IsEnabled);
        Assert.False(slabTab.FindItem(SlabEdgeEditProfileInPlace.SlabEdgeEditProfileInPlaceCmdBtnId).IsEnabled);

        h.Select(slab);
        // The Idle waits past the 200 ms gap, so this refresh is not throttled by the one after
        // the show.
        Idle();
        Assert.False(massTab.FindItem(JoinFacesProps.JoinFacesCmdBtnId).IsEnabled);
        Assert.True(slabTab.FindItem(SlabEdgeEditProfileInPlace.SlabEdgeEditProfileInPlaceCmdBtnId).IsEnabled);
    }

    [Fact]
    public void WallJustificationOsnap_GetAndSet()
    {
        // The wrapper is created directly here, not taken from the plug-in's bindings.
        UtilityWrapper wrapper = new UtilityWrapper();

        wrapper.IsWallJustificationOsnapEnabled = true;
        // Turning the property on is expected to activate the custom object snap mode with this
        // name, and the getter reads it back.
        Assert.True(CustomObjectSnapMode.IsActive("Wall Justification Line"));
        Assert.True(wrapper.IsWallJustificationOsnapEnabled);

        wrapper.IsWallJustificationOsnapEnabled = false;
        Assert.False(wrapper.IsWallJustificationOsnapEnabled);
    }

    [Fact]
    public void WallJustificationLine_ReadFromDisplaySet_SetSendsToggle()
    {
        UtilityWrapper wrapper = new UtilityWrapper();
        DrawingSetupVariables.GetInstance(h.Db, true);
        DisplaySet set = new DisplaySet();
        set.DisplayRepresentationIds.Add(h.Add(new DisplayRepresentation("AecDbDispRepWallPlan")));
        h.Add(new DisplayConfiguration { DisplaySetId = h.Add(set) });
        // With only the wall plan representation in the set, the line reads as not displayed.
        Assert.False(wrapper.IsWallJustificationLineDisplayed);

        // Adding the wall graph representation to the same set, without touching the wrapper,
        // makes the line read as displayed, so the getter looks at the set on every read.
        set.DisplayRepresentationIds.Add(h.Add(new DisplayRepresentation("AecDbDispRepWallGraph")));
        Assert.True(wrapper.IsWallJustificationLineDisplayed);

        // The setter is expected to send one toggle command string, with a trailing space, to the
        // document.
        wrapper.IsWallJustificationLineDisplayed = false;
        Assert.Equal(new[] { "_AecWallJustificationDisplayToggle " }, h.Doc.SentStrings);
    }

    [Fact]
    public void EndcapStyleLists_AndComboRefresh()
    {
        UtilityWrapper wrapper = new UtilityWrapper();
        h.Add(new WallEndcapStyle { Name = "Standard" });
        h.Add(new OpeningEndcapStyle { Name = "Sill" });
        List<string> raised = Raised(wrapper);

        // Per the expected order, the wall style name refreshes only the wall list, and an empty
        // name refreshes both lists, wall first.
        wrapper.updateComboBoxItems("WallEndcapStyle");
        wrapper.updateComboBoxItems("");

        Assert.Equal(new[] { "Standard" }, Names(wrapper.AvailableWallEndcapStyleNames));
        Assert.Equal(new[] { "Sill" }, Names(wrapper.AvailableOpeningEndcapStyleNames));
        Assert.Equal(new[] { "AvailableWallEndcapStyleNames", "AvailableWallEndcapStyleNames", "AvailableOpeningEndcapStyleNames" }, raised);
    }

    [Fact]
    public void Renovation_StateAndCommands()
    {
        UtilityWrapper wrapper = new UtilityWrapper();
        List<string> raised = Raised(wrapper);

        // With refurbishment mode on, the renovation command is expected to raise IsRenovActive
        // once, and the LINE command nothing.
        RefurbishManager.SetRefurbishmentMode(h.Db, true);
        h.Doc.SendStringToExecute("_AECRENOVATION ", true, false, false);
        h.Doc.SendStringToExecute("_LINE ", true, false, false);

        Assert.True(wrapper.IsRenovActive);
        Assert.Equal(new[] { "IsRenovActive" }, raised);
    }

    [Fact]
    public void UtilityWrapper_RefreshNotifications()
    {
        UtilityWrapper wrapper = new UtilityWrapper();
        List<string> raised = Raised(wrapper);

        h.Show(h.Tab("ACA.AECID_ContextualDoorTab"));
        // Showing the door tab raises only the opening endcap list.
        Assert.Equal(new[] { "AvailableOpeningEndcapStyleNames" }, raised);

        raised.Clear();
        h.Select(h.Add(new Wall()));
        // Selecting a wall raises both endcap lists and then the justification line, in that
        // order.
        Assert.Equal(new[] { "AvailableWallEndcapStyleNames", "AvailableOpeningEndcapStyleNames", "IsWallJustificationLineDisplayed" }, raised);

        raised.Clear();
        var second = Core.Application.DocumentManager.Add();
        Core.Application.DocumentManager.Activate(second);
        Core.Application.DocumentManager.Close(second);
        // Adding, activating and closing a second drawing together give the three refreshes once,
        // plus IsRenovActive three times, in this order.
        Assert.Equal(new[] { "AvailableWallEndcapStyleNames", "AvailableOpeningEndcapStyleNames", "IsWallJustificationLineDisplayed", "IsRenovActive", "IsRenovActive", "IsRenovActive" }, raised);

        raised.Clear();
        second.SendStringToExecute("UNDO ", true, false, false);
        Core.Application.SetSystemVariable("COLORTHEME", (short)1);
        // UNDO on the second drawing raises IsRenovActive. COLORTHEME 1, the light theme for
        // ActiveThemeColor, raises Images and then LImages.
        Assert.Equal(new[] { "IsRenovActive", "Images", "LImages" }, raised);
    }

    /// <summary>
    /// Copies the StringCollection into an array so Assert.Equal can compare it in order with an
    /// expected array.
    /// </summary>
    private static string[] Names(System.Collections.Specialized.StringCollection names)
    {
        string[] result = new string[names.Count];
        names.CopyTo(result, 0);
        return result;
    }
}
