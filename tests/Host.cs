using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Aec.UI.Ribbon.Data;
using Autodesk.Windows;
using Xunit;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;
using Plugin = Autodesk.Aec.UI.Ribbon.ApplicationServices.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Does the host's part for one test: the plug-in is started once, as the host loads it, with a palette set present;
/// each test then gets a ribbon created afresh (registered through RibbonPaletteSetCreated) and a new active drawing.
/// </summary>
public class Host : IDisposable
{
    private static IExtensionApplication s_Application;

    public readonly RibbonPaletteSet PaletteSet;
    public readonly Document Doc;

    public Host()
    {
        PaletteSet = RibbonServices.CreateRibbonPaletteSet();
        if (s_Application == null)
        {
            Assembly plugIn = typeof(CommonProperties).Assembly;
            var start = (ExtensionApplicationAttribute)plugIn.GetCustomAttribute(typeof(ExtensionApplicationAttribute));
            s_Application = (IExtensionApplication)Activator.CreateInstance(start.Type);
            s_Application.Initialize();
        }
        Doc = Core.Application.DocumentManager.Add();
        Core.Application.DocumentManager.Activate(Doc);
        Select();
    }

    public static IExtensionApplication Application { get { return s_Application; } }

    public static CommonProperties Common { get { return Plugin.UIBindings.CommonProperties; } }

    public Database Db { get { return Doc.Database; } }

    public ObjectId Add(DBObject obj) { return Db.Add(obj); }

    public void Select(params ObjectId[] ids) { Doc.Editor.SetImpliedSelection(ids); }

    /// <summary>A tab with one panel holding the items, added to the ribbon.</summary>
    public RibbonTab Tab(string id, params RibbonItem[] items)
    {
        RibbonPanel panel = new RibbonPanel { Id = id + "Panel" };
        foreach (RibbonItem item in items)
            panel.Items.Add(item);
        RibbonTab tab = new RibbonTab { Id = id };
        tab.Panels.Add(panel);
        PaletteSet.RibbonControl.Tabs.Add(tab);
        return tab;
    }

    public static RibbonSplitButton Split(string id, string countButtonId)
    {
        RibbonSplitButton button = new RibbonSplitButton { Id = id };
        button.Items.Add(Button(countButtonId));
        return button;
    }

    public static RibbonCommandButton Button(string id) { return new RibbonCommandButton { Id = id }; }

    public void Show(params RibbonTab[] tabs) { PaletteSet.ShowContextualTabs(tabs, new RibbonTab[0]); }

    public void Hide(params RibbonTab[] tabs) { PaletteSet.ShowContextualTabs(new RibbonTab[0], tabs); }

    /// <summary>Shows the tab and makes it the active one.</summary>
    public RibbonTab Open(RibbonTab tab)
    {
        Show(tab);
        PaletteSet.RibbonControl.ActiveTab = tab;
        return tab;
    }

    /// <summary>Raises Idle once the 200 ms since the last refresh have passed.</summary>
    public static void Idle()
    {
        Thread.Sleep(210);
        Core.Application.RaiseIdle();
    }

    public static string Text(RibbonTab tab, string id) { return tab.FindItem(id).Text; }

    public static void OpenDropDown(RibbonTab tab, string id) { ((RibbonSplitButton)tab.FindItem(id)).OpenDropDown(); }

    /// <summary>The names of the PropertyChanged events the source raises from now on.</summary>
    public static List<string> Raised(INotifyPropertyChanged source)
    {
        List<string> names = new List<string>();
        source.PropertyChanged += (s, e) => names.Add(e.PropertyName);
        return names;
    }

    public void Dispose()
    {
        s_Application.Terminate();
    }
}
