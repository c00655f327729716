// Does the host program's part through the host stand-in (stubs/): loads the plug-in, builds a ribbon and a
// drawing, drives them, and prints what the plug-in computed.
using System;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Aec.Arch.DatabaseServices;
using Autodesk.Windows;
using Autodesk.Aec.UI.Ribbon.Data;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;

static class Program
{
    static void Main()
    {
        // Load the plug-in as the host does: its extension application class, named by the assembly attribute.
        Assembly plugIn = Assembly.Load("AecRibbon");
        var start = (ExtensionApplicationAttribute)plugIn.GetCustomAttribute(typeof(ExtensionApplicationAttribute));
        var application = (IExtensionApplication)Activator.CreateInstance(start.Type);
        application.Initialize();

        // The ribbon: a wall tab and a slab tab, each with its split buttons and count buttons.
        RibbonPaletteSet paletteSet = RibbonServices.CreateRibbonPaletteSet();
        RibbonTab wallTab = Tab("ACA.AECID_ContextualWallTab",
            SplitButton(WallProps.WallSweepSplitBtnId, WallProps.WallSweepCountBtnId),
            SplitButton(WallProps.WallBodyModifierSplitBtnId, WallProps.WallBodyModifierCountBtnId));
        RibbonTab slabTab = Tab("ACA.AECID_Contextual_SlabTab",
            SplitButton(CommonProperties.SlabBodyModifierSplitBtnId, CommonProperties.SlabBodyModifierCountBtnId));
        paletteSet.RibbonControl.Tabs.Add(wallTab);
        paletteSet.RibbonControl.Tabs.Add(slabTab);

        // The drawing: two walls, a slab, and the wall end-cap styles.
        Document doc = Core.Application.DocumentManager.Add();
        Core.Application.DocumentManager.Activate(doc);
        Database db = doc.Database;
        db.Add(new WallEndcapStyle { Name = "Standard" });
        db.Add(new WallEndcapStyle { Name = "Brick Return" });
        ObjectId wall1 = db.Add(new Wall { SweepCount = 1, BodyModifierCount = 2 });
        ObjectId wall2 = db.Add(new Wall { SweepCount = 3, BodyModifierCount = 2 });
        SlabBase slab = new SlabBase { CustomGeometryBodyCount = 1, InterferencesCount = 0 };
        slab.Face.Loops.Add(new SlabLoop { SegmentCount = 5 });
        ObjectId slabId = db.Add(slab);

        UtilityWrapper utility = Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.UtilityWrapper;
        CommonProperties common = Autodesk.Aec.UI.Ribbon.ApplicationServices.Application.UIBindings.CommonProperties;

        // Select the walls, show and activate their tab, let the host idle, open the drop-downs.
        doc.Editor.SetImpliedSelection(new[] { wall1, wall2 });
        paletteSet.ShowContextualTabs(new[] { wallTab }, new RibbonTab[0]);
        paletteSet.RibbonControl.ActiveTab = wallTab;
        Core.Application.RaiseIdle();
        foreach (RibbonItem item in wallTab.Panels[0].Items)
            ((RibbonSplitButton)item).OpenDropDown();
        Console.WriteLine("Wall end-cap styles: " + string.Join(", ", Names(utility.AvailableWallEndcapStyleNames)));
        Console.WriteLine("Wall sweep count button: " + wallTab.FindItem(WallProps.WallSweepCountBtnId).Text);
        Console.WriteLine("Wall body modifier count button: " + wallTab.FindItem(WallProps.WallBodyModifierCountBtnId).Text);

        // Select the slab and swap the tabs.
        doc.Editor.SetImpliedSelection(new[] { slabId });
        paletteSet.ShowContextualTabs(new[] { slabTab }, new[] { wallTab });
        paletteSet.RibbonControl.ActiveTab = slabTab;
        ((RibbonSplitButton)slabTab.FindItem(CommonProperties.SlabBodyModifierSplitBtnId)).OpenDropDown();
        Console.WriteLine("Slab body modifier count button: " + slabTab.FindItem(CommonProperties.SlabBodyModifierCountBtnId).Text);
        Console.WriteLine("IsSingleSlabBase: " + common.IsSingleSlabBase);
        Console.WriteLine("IsEnabledSlabBaseRemoveVertex: " + common.IsEnabledSlabBaseRemoveVertex);
        Console.WriteLine("IsEnabledSlabBaseRemoveInterference: " + common.IsEnabledSlabBaseRemoveInterference);

        application.Terminate();
    }

    static RibbonTab Tab(string id, params RibbonItem[] items)
    {
        RibbonPanel panel = new RibbonPanel { Id = id + "Panel" };
        foreach (RibbonItem item in items)
            panel.Items.Add(item);
        RibbonTab tab = new RibbonTab { Id = id };
        tab.Panels.Add(panel);
        return tab;
    }

    static RibbonSplitButton SplitButton(string id, string countButtonId)
    {
        RibbonSplitButton button = new RibbonSplitButton { Id = id };
        button.Items.Add(new RibbonCommandButton { Id = countButtonId });
        return button;
    }

    static string[] Names(System.Collections.Specialized.StringCollection names)
    {
        string[] result = new string[names.Count];
        names.CopyTo(result, 0);
        return result;
    }
}
