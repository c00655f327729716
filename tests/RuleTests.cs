/*
 * Checks the ribbon rules that decide which contextual-tab values get recomputed and what they
 * become. The rules covered are tab-id parsing, detaching handlers from hidden tabs, body-modifier
 * count labels, annotation-scale flags, edit-state button outcomes, empty selections, slab and
 * railing rules, the in-place-editor cache and the wrapper's refresh condition. xUnit builds a new
 * instance of the class for each test, and Dispose runs after each one. Most tests add objects,
 * select them and show or open tabs, then trigger an idle pass or a system-variable change. They
 * then assert on the resulting values or on the names collected through Raised.
 */
using System;
using System.Collections.Generic;
using Autodesk.Aec.ArchDACH.DatabaseServices;
using Autodesk.Aec.Arch.DatabaseServices;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.Structural.DatabaseServices;
using Autodesk.Aec.UI.Ribbon;
using Autodesk.Aec.UI.Ribbon.Data;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Windows;
using Xunit;
using static Host;
using AecUtility = Autodesk.Aec.DatabaseServices.Utility;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;
using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using ObjectIdCollection = Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection;
using Plugin = Autodesk.Aec.UI.Ribbon.ApplicationServices.Application;

/// <summary>The rules and branches the jobs rest on.</summary>
public class RuleTests : IDisposable
{
    /// <summary>
    /// Created again for each test, because xUnit constructs the class once per test.
    /// </summary>
    private readonly Host h = new Host();

    public void Dispose() { h.Dispose(); }

    [Fact]
    public void TabIds_OnlyALeadingGroupBeforeTheFirstDotIsRemoved()
    {
        // Collected before the tabs are shown, so any name raised by showing them is captured.
        List<string> raised = Raised(Common);

        // Stripping only the leading "A." from the second id leaves "B.AECID_Contextual_StairTab",
        // which is not the stair tab. The first id has nothing before its dot, and the test
        // expects that not to count as the stair tab either.
        h.Show(h.Tab(".AECID_Contextual_StairTab"), h.Tab("A.B.AECID_Contextual_StairTab"));

        Assert.DoesNotContain("IsEnabledStairEIP", raised);
    }

    [Fact]
    public void HiddenTabs_DetachDropDownAndActivatedHandlers()
    {
        RibbonTab wallTab = h.Tab("ACA.AECID_ContextualWallTab", Split(WallProps.WallSweepSplitBtnId, WallProps.WallSweepCountBtnId));
        RibbonTab roofTab = h.Tab("ACA.AECID_Contextual_RoofSlabTab", Split(CommonProperties.RoofSlabBodyModifierSplitBtnId, CommonProperties.RoofSlabBodyModifierCountBtnId));
        RibbonTab eipTab = h.Tab("ACA.AECID_IPE_SlabTab");
        // A wall with one sweep is selected, so an opened sweep drop-down would have a count to
        // write if its handler were still attached.
        h.Select(h.Add(new Wall { SweepCount = 1 }));
        h.Show(eipTab);
        h.Open(wallTab);
        h.Open(roofTab);
        // Taken only after the tabs are shown and opened, so only names raised by hiding them and
        // by the later actions are counted.
        List<string> raised = Raised(Plugin.UIBindings.EIPProps);

        // The tabs are hidden before they are activated and their drop-downs opened. Any handler
        // still attached would raise a name or set a label.
        h.Hide(wallTab, roofTab, eipTab);
        h.PaletteSet.RibbonControl.ActiveTab = eipTab;
        h.PaletteSet.RibbonControl.ActiveTab = wallTab;
        OpenDropDown(wallTab, WallProps.WallSweepSplitBtnId);
        h.PaletteSet.RibbonControl.ActiveTab = roofTab;
        OpenDropDown(roofTab, CommonProperties.RoofSlabBodyModifierSplitBtnId);

        Assert.Empty(raised);
        // A null label shows that no count text was ever written for the hidden tabs.
        Assert.Null(Text(wallTab, WallProps.WallSweepCountBtnId));
        Assert.Null(Text(roofTab, CommonProperties.RoofSlabBodyModifierCountBtnId));
    }

    [Fact]
    public void Counts_ObjectOfAnotherKindGivesStar_SingleItemCountsGiveZeroForSeveral()
    {
        // The wall is not a member, so the label shows "*" instead of a number, even though the
        // member has one body modifier.
        h.Select(h.Add(new Member { BodyModifierCount = 1 }), h.Add(new Wall()));
        RibbonTab memberTab = h.Open(h.Tab("ACA.AECID_Contextual_StructuralMemberTab",
            Split(CommonProperties.MemberBodyModifierSplitBtnId, CommonProperties.MemberBodyModifierCountBtnId)));
        OpenDropDown(memberTab, CommonProperties.MemberBodyModifierSplitBtnId);
        Assert.Equal("Member Body Modifiers (*)", Text(memberTab, CommonProperties.MemberBodyModifierCountBtnId));

        Stair stair = new Stair();
        stair.BodyModifiers.Add(h.Add(new DBObject()));
        // The first stair has one body modifier, yet with two items selected the single-item count
        // reads 0.
        h.Select(h.Add(stair), h.Add(new Stair()));
        RibbonTab stairTab = h.Open(h.Tab("ACA.AECID_Contextual_StairTab",
            Split(CommonProperties.StairBodyModifierSplitBtnId, CommonProperties.StairBodyModifierCountBtnId)));
        OpenDropDown(stairTab, CommonProperties.StairBodyModifierSplitBtnId);
        Assert.Equal("Body Modifiers (0)", Text(stairTab, CommonProperties.StairBodyModifierCountBtnId));
    }

    [Fact]
    public void AnnotationScaling_PaperSpaceNoScalesOneScaleAndEmptySelection()
    {
        ObjectId other = h.Add(new AnnotationScale());
        ObjectId oneScale = h.Add(new MultiViewBlockReference());
        ObjectId noScales = h.Add(new MultiViewBlockReference());
        // oneScale gets exactly one supported scale, and noScales keeps none.
        AecUtility.SetSupportedAnnotationScales(oneScale, new ObjectIdCollection(new[] { other }));
        Core.Application.SetSystemVariable("ANNOSELECTED", (short)1);
        RibbonTab tab = h.Tab("ACA.AECID_Contextual_AECDimensionTab");

        h.Select(oneScale);
        h.Show(tab);
        // In order: annotation scaling and add-current-scale are on, while remove and sync stay
        // off for an item with a single scale.
        Assert.Equal(new[] { true, true, false, false }, Flags());

        // Adding an item with no scales turns all four flags off.
        h.Select(oneScale, noScales);
        Idle();
        Assert.Equal(new[] { false, false, false, false }, Flags());

        h.Select(oneScale);
        // With TILEMODE 0 and CVPORT 1, the paper-space viewport is current, and the idle pass
        // leaves every flag off. Switching CVPORT to 2 afterwards, with no idle pass in between,
        // still leaves them off.
        h.Db.TileMode = false;
        Core.Application.SetSystemVariable("CVPORT", (short)1);
        Idle();
        Core.Application.SetSystemVariable("CVPORT", (short)2);
        Assert.Equal(new[] { false, false, false, false }, Flags());

        h.Db.TileMode = true;
        // Unlike the tab values in EmptySelection_LeavesTheTabValuesUnchanged, these four flags
        // are expected off after an empty selection.
        h.Select();
        Idle();
        Assert.Equal(new[] { false, false, false, false }, Flags());
    }

    /// <summary>
    /// The order matches the expected arrays in
    /// AnnotationScaling_PaperSpaceNoScalesOneScaleAndEmptySelection.
    /// </summary>
    private static bool[] Flags()
    {
        return new[] { Common.AnnotationScaling, Common.AddCurrentScale, Common.RemoveCurrentScale, Common.SyncMultiScale };
    }

    [Fact]
    public void MVBlock_EditStateOutcomes_AndReleaseNeedsEveryItemAnchored()
    {
        ObjectId tag = h.Add(new MultiViewBlockReference { IsAnchored = true });
        ObjectId free = h.Add(new MultiViewBlockReference());
        RibbonTab tab = h.Tab("ACA.AECID_ContextualTagTab");
        h.Select(tag, free);
        h.Show(tab);
        // Release needs every item anchored, so the unanchored second block keeps it off.
        Assert.False(Common.IsEnabledTagRelease);

        // Each array reads: offset enabled, attribute enabled, offset checked, attribute checked.
        // Under any other grip state, both buttons are disabled but both are checked.
        var outcomes = new Dictionary<string, bool[]>
        {
            { "AecEditStateGripEditViewBlock", new[] { true, false, true, false } },
            { "AecEditStateGripEditAttributeJustification", new[] { false, true, false, true } },
            { "AecEditStateGripEditOther", new[] { false, false, true, true } },
        };
        foreach (var outcome in outcomes)
        {
            // The state is set on the anchored tag, and the idle pass then recomputes the four
            // button values.
            EditStateManager.SetCurrentState(tag, new EditState(outcome.Key));
            Idle();
            Assert.Equal(outcome.Value, new[] { Common.IsEditViewBlockOffsetButtonEnabled, Common.IsEditAttributeButtonEnabled,
                Common.IsEditViewBlockOffsetButtonChecked, Common.IsEditAttributeButtonChecked });
        }
    }

    [Fact]
    public void EmptySelection_LeavesTheTabValuesUnchanged()
    {
        Zone zone = new Zone();
        zone.ZoneIds.Add(h.Add(new Zone()));
        ObjectId dimension = h.Add(new Dimension { HasComponentsOverride = true });
        ObjectId mass = h.Add(new MassElement { ShapeType = ShapeType.MassFamily, ProfileId = h.Add(new DBObject()) });
        // Each object here matches one of the four tabs shown below.
        h.Select(h.Add(zone), dimension, mass, h.Add(new SlabBase { InterferencesCount = 1 }));
        h.Show(h.Tab("ACA.AECID_Contextual_ZoneTab"), h.Tab("ACA.AECID_Contextual_AECDimensionTab"),
            h.Tab("ACA.AECID_Contextual_MassElementTab"), h.Tab("ACA.AECID_Contextual_SlabTab"));

        // The four values asserted below are the ones this test expects to survive the empty
        // selection followed by an idle pass.
        h.Select();
        Idle();

        Assert.False(Common.HasZoneOrSpaceAttached);
        Assert.False(Common.IsEnabledDimensionGroupRemoveAllComponents);
        Assert.False(Common.IsEnabledMassElementProfileEIP);
        Assert.True(Common.IsEnabledSlabBaseRemoveInterference);
    }

    [Fact]
    public void SlabBase_OneMatchEnables_SingleCountsOnlySlabs_VertexNeedsFourSegments()
    {
        SlabBase triangle = new SlabBase();
        // Three segments are fewer than the four that vertex removal needs.
        triangle.Face.Loops.Add(new SlabLoop { SegmentCount = 3 });
        ObjectId triangleId = h.Add(triangle);
        SlabBase square = new SlabBase { CustomGeometryBodyCount = 1 };
        square.Face.Loops.Add(new SlabLoop { SegmentCount = 4 });
        RibbonTab tab = h.Tab("ACA.AECID_Contextual_SlabTab");

        h.Select(triangleId, h.Add(new Wall()));
        h.Show(tab);
        // Only slabs are counted, so one slab plus a wall still counts as a single slab base.
        Assert.True(Common.IsSingleSlabBase);
        Assert.False(Common.IsEnabledSlabBaseRemoveVertex);

        h.Select(triangleId, h.Add(square));
        Idle();
        Assert.False(Common.IsSingleSlabBase);
        // One matching slab is enough: the square has four segments and one custom body, which
        // enables both vertex removal and body-modifier restore.
        Assert.True(Common.IsEnabledSlabBaseRemoveVertex && Common.IsEnabledSlabBaseBodyModifierRestore);
    }

    [Fact]
    public void Railing_FirstItemDecidesAnchorAndEditInPlace_AnyOtherItemBlocksRelease()
    {
        RailingStyle plain = new RailingStyle();
        // The post template uses a profile shape, and with this style edit-in-place is expected to
        // stay disabled.
        plain.PostTemplate.ShapeType = RailingVerticalComponentShapeType.Profile;
        ObjectId anchored = h.Add(new Railing { AnchorId = h.Add(new Stair()), StyleId = h.Add(plain) });
        RibbonTab tab = h.Tab("ACA.AECID_Contextual_RailingTab");

        h.Select(anchored);
        h.Show(tab);
        Assert.True(Common.IsRailingAnchored);
        Assert.False(Common.IsEnabledRailingEIP);

        h.Select(h.Add(new Wall()), anchored);
        Idle();
        // The wall is not an anchored railing, so release is blocked. The anchored flag still
        // stays on with the wall listed first.
        Assert.False(Common.IsEnabledRailingRelease);
        Assert.True(Common.IsRailingAnchored);
    }

    [Fact]
    public void InPlaceEdit_UnknownEditorClearsTheCache_LeavingEditKeepsIt()
    {
        InplaceEditorUtilities.SetInplaceEditor(h.Db, h.Add(new DBObject("AecDbInPlaceEditWallRoofFloorLine")));
        // Entering and then leaving the edit caches the editor kind. Setting the variable back to
        // 0 keeps the cached kind.
        Core.Application.SetSystemVariable("AECEIPINPROGRESS", (short)1);
        Core.Application.SetSystemVariable("AECEIPINPROGRESS", (short)0);
        Assert.Equal(AecRibbonUtils.EditorNameID.WallRoofFloorLine, AecRibbonUtils.CachedEditorNameID);

        // An editor name with no known kind clears the cache to None as soon as the edit starts.
        InplaceEditorUtilities.SetInplaceEditor(h.Db, h.Add(new DBObject("AecDbSomeOtherEditor")));
        Core.Application.SetSystemVariable("AECEIPINPROGRESS", (short)1);
        Assert.Equal(AecRibbonUtils.EditorNameID.None, AecRibbonUtils.CachedEditorNameID);
    }

    [Fact]
    public void UtilityWrapper_TabRefreshOnlyForASingleTab()
    {
        UtilityWrapper wrapper = new UtilityWrapper();
        List<string> raised = Raised(wrapper);
        RibbonTab wallTab = h.Tab("ACA.AECID_ContextualWallTab");

        // Showing two tabs at once raises nothing from the wrapper.
        h.Show(wallTab, h.Tab("ACA.AECID_ContextualDoorTab"));
        Assert.Empty(raised);

        h.Show(wallTab);
        // Showing the wall tab alone raises exactly these three names, in this order.
        Assert.Equal(new[] { "AvailableWallEndcapStyleNames", "IsWallJustificationLineDisplayed", "IsWallJustificationOsnapEnabled" }, raised);
    }
}
