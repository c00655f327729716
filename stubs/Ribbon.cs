// Stand-in of the host CAD program's ribbon framework and colour theme (the host can't be had here): tabs hold
// panels, panels hold items, split buttons hold items. The members marked "Host side" are what the host itself does.
using System;
using System.Collections.Generic;
using Autodesk.Internal.Windows;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows
{
    public enum RibbonHostEventTargets
    {
        Ribbon
    }

    public class HostEventArgs : EventArgs
    {
        public object RoutedEvent { get; set; }

        public object Source { get; set; }

        public object OriginalSender { get; set; }

        public EventArgs OriginalEventArgs { get; set; }

        public RibbonHostEventTargets Target { get; set; }
    }
}

namespace Autodesk.Windows
{
    public class RibbonItem
    {
        public RibbonItem()
        {
            IsEnabled = true;
            IsVisible = true;
        }

        public event EventHandler<HostEventArgs> HostEvent;

        public string Id { get; set; }

        public string Text { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsVisible { get; set; }

        internal virtual void RaiseHostEvent(HostEventArgs e)
        {
            if (HostEvent != null)
                HostEvent(this, e);
        }

        internal virtual RibbonItem Find(string id)
        {
            return Id == id ? this : null;
        }
    }

    public class RibbonSplitButton : RibbonItem
    {
        private readonly List<RibbonItem> m_Items = new List<RibbonItem>();

        public event EventHandler<EventArgs> DropDownOpened;

        public IList<RibbonItem> Items { get { return m_Items; } }

        /// <summary>Host side: the user opens the drop-down.</summary>
        public void OpenDropDown()
        {
            if (DropDownOpened != null)
                DropDownOpened(this, EventArgs.Empty);
        }

        internal override void RaiseHostEvent(HostEventArgs e)
        {
            base.RaiseHostEvent(e);
            foreach (RibbonItem item in m_Items)
                item.RaiseHostEvent(e);
        }

        internal override RibbonItem Find(string id)
        {
            RibbonItem found = base.Find(id);
            for (int i = 0; found == null && i < m_Items.Count; i++)
                found = m_Items[i].Find(id);
            return found;
        }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> m_Items = new List<RibbonItem>();

        public RibbonPanel() { IsVisible = true; }

        public string Id { get; set; }

        public bool IsVisible { get; set; }

        public IList<RibbonItem> Items { get { return m_Items; } }
    }

    public class RibbonTab
    {
        private readonly List<RibbonPanel> m_Panels = new List<RibbonPanel>();

        public event EventHandler Activated;

        public event EventHandler<HostEventArgs> HostEvent;

        public string Id { get; set; }

        public IList<RibbonPanel> Panels { get { return m_Panels; } }

        /// <summary>The first item with that id in any panel, split buttons included; null if none.</summary>
        public RibbonItem FindItem(string id)
        {
            foreach (RibbonPanel panel in m_Panels)
                foreach (RibbonItem item in panel.Items)
                {
                    RibbonItem found = item.Find(id);
                    if (found != null)
                        return found;
                }
            return null;
        }

        public RibbonPanel FindPanel(string id)
        {
            foreach (RibbonPanel panel in m_Panels)
                if (panel.Id == id)
                    return panel;
            return null;
        }

        internal void RaiseActivated()
        {
            if (Activated != null)
                Activated(this, EventArgs.Empty);
        }

        internal void RaiseHostEvent(HostEventArgs e)
        {
            if (HostEvent != null)
                HostEvent(this, e);
            foreach (RibbonPanel panel in m_Panels)
                foreach (RibbonItem item in panel.Items)
                    item.RaiseHostEvent(e);
        }
    }

    public class RibbonControl
    {
        public static readonly object HostEventEvent = "HostEvent";

        private readonly List<RibbonTab> m_Tabs = new List<RibbonTab>();
        private RibbonTab m_ActiveTab;

        public IList<RibbonTab> Tabs { get { return m_Tabs; } }

        /// <summary>Setting it activates the tab and raises its Activated.</summary>
        public RibbonTab ActiveTab
        {
            get { return m_ActiveTab; }
            set
            {
                m_ActiveTab = value;
                if (value != null)
                    value.RaiseActivated();
            }
        }
    }
}

namespace Autodesk.AutoCAD.Ribbon
{
    public class RibbonCommandButton : RibbonItem { }

    public class ContextualTabEventArgs : EventArgs
    {
        public ContextualTabEventArgs(IList<RibbonTab> displayedTabs, IList<RibbonTab> hiddenTabs)
        {
            DisplayedTabs = displayedTabs;
            HiddenTabs = hiddenTabs;
        }

        public IList<RibbonTab> DisplayedTabs { get; private set; }

        public IList<RibbonTab> HiddenTabs { get; private set; }
    }

    public class RibbonPaletteSet
    {
        private readonly RibbonControl m_RibbonControl = new RibbonControl();

        public event EventHandler<ContextualTabEventArgs> ContextualTabDisplayed;

        public RibbonControl RibbonControl { get { return m_RibbonControl; } }

        /// <summary>Raises HostEvent on each tab of the ribbon and on each item in it.</summary>
        public void OnHostEvent(object sender, HostEventArgs e)
        {
            foreach (RibbonTab tab in new List<RibbonTab>(m_RibbonControl.Tabs))
                tab.RaiseHostEvent(e);
        }

        /// <summary>Host side: contextual tabs are shown and hidden.</summary>
        public void ShowContextualTabs(IList<RibbonTab> displayedTabs, IList<RibbonTab> hiddenTabs)
        {
            if (ContextualTabDisplayed != null)
                ContextualTabDisplayed(this, new ContextualTabEventArgs(displayedTabs, hiddenTabs));
        }
    }

    public static class RibbonServices
    {
        public static event EventHandler RibbonPaletteSetCreated;

        public static RibbonPaletteSet RibbonPaletteSet { get; private set; }

        /// <summary>Host side: creates the ribbon, a new one each call, and raises RibbonPaletteSetCreated.</summary>
        public static RibbonPaletteSet CreateRibbonPaletteSet()
        {
            RibbonPaletteSet = new RibbonPaletteSet();
            if (RibbonPaletteSetCreated != null)
                RibbonPaletteSetCreated(null, EventArgs.Empty);
            return RibbonPaletteSet;
        }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    public enum ColorThemeEnum
    {
        Dark,
        Light
    }

    public static class ActiveThemeColor
    {
        /// <summary>COLORTHEME 1 is the light theme.</summary>
        public static ColorThemeEnum CurrentTheme
        {
            get
            {
                object value = Autodesk.AutoCAD.ApplicationServices.Core.Application.TryGetSystemVariable("COLORTHEME");
                return Convert.ToInt32(value) == 1 ? ColorThemeEnum.Light : ColorThemeEnum.Dark;
            }
        }
    }
}
