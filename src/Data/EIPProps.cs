/*
 * Backs the in-place edit contextual tabs with properties that a binding observes through
 * INotifyPropertyChanged. IsSelected_HostEvent recomputes the stored IsSelected flag from
 * AecRibbonUtils.CachedEditorNameID and the current pick-first selection. The four editor flags
 * store nothing and read the cached editor on every get. Each tab event handler therefore raises
 * its flag's name so that a bound control re-reads it, and the cached editor must already be set
 * at that moment for the right flag to come out true.
 */
using System;
using System.ComponentModel;

namespace Autodesk.Aec.UI.Ribbon.Data
{
    /// <summary>
    /// Data source for the in-place edit contextual tabs. IsSelected is field-backed and raises
    /// PropertyChanged only on change; the per-editor properties are computed from the cached
    /// editor and re-read when their tab raises their name.
    /// </summary>
    public class EIPProps : INotifyPropertyChanged
    {
        /// <summary>
        /// Contain compares against exactly these four ids; a tab with any other id is not treated
        /// as an in-place edit tab.
        /// </summary>
        public const string DWOTabId = "AECID_IPE_DWOTab";
        public const string SlabTabId = "AECID_IPE_SlabTab";
        public const string SlabEdgeProfileTabId = "AECID_IPE_SlabEdgeProfileTab";
        public const string WallRoofFloorLineTabId = "AECID_IPE_WallRoofFloorLineTab";

        private bool m_IsSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True for the ids of the in-place edit tabs.
        /// </summary>
        public static bool Contain(string tabId)
        {
            return tabId == DWOTabId || tabId == SlabTabId ||
                tabId == SlabEdgeProfileTabId || tabId == WallRoofFloorLineTabId;
        }

        /// <summary>
        /// Selected means an in-place edit is in progress and something is selected.
        /// </summary>
        public void IsSelected_HostEvent(object sender, EventArgs e)
        {
            // Both conditions must hold: with no editor cached (None) the result is false even
            // when objects are selected, and with an editor cached but an empty selection it is
            // false too.
            IsSelected = AecRibbonUtils.CachedEditorNameID != AecRibbonUtils.EditorNameID.None &&
                AecRibbonUtils.getCurrentSelectionSet().Count > 0;
        }

        public bool IsSelected
        {
            get
            {
                return m_IsSelected;
            }
            set
            {
                // Skipping equal values means that repeated host events which leave the state
                // unchanged raise no PropertyChanged.
                if (value != m_IsSelected)
                {
                    m_IsSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// At most one of the four editor flags is true at a time, since each compares the single
        /// cached value with a different enum member; all four are false when the cache holds None.
        /// </summary>
        public bool IsDoorWindowOpeningEditor
        {
            get
            {
                return AecRibbonUtils.CachedEditorNameID == AecRibbonUtils.EditorNameID.DoorWindowOpening;
            }
        }

        public bool IsSlabEditor
        {
            get
            {
                return AecRibbonUtils.CachedEditorNameID == AecRibbonUtils.EditorNameID.Slab;
            }
        }

        public bool IsSlabEdgeProfileEditor
        {
            get
            {
                return AecRibbonUtils.CachedEditorNameID == AecRibbonUtils.EditorNameID.SlabEdgeProfile;
            }
        }

        public bool IsWallRoofFloorLineEditor
        {
            get
            {
                return AecRibbonUtils.CachedEditorNameID == AecRibbonUtils.EditorNameID.WallRoofFloorLine;
            }
        }

        /// <summary>
        /// Changes no state and only raises the name, so a binding re-reads
        /// IsDoorWindowOpeningEditor from the cache as it stands when the tab activates.
        /// </summary>
        public void DOW_EIPTab_ActivatedEvent(object sender, EventArgs e)
        {
            NotifyPropertyChanged("IsDoorWindowOpeningEditor");
        }

        public void Slab_EIPTab_ActivatedEvent(object sender, EventArgs e)
        {
            NotifyPropertyChanged("IsSlabEditor");
        }

        public void SlabEdgeProfile_EIPTab_ActivatedEvent(object sender, EventArgs e)
        {
            NotifyPropertyChanged("IsSlabEdgeProfileEditor");
        }

        public void WallRoofFloorLine_EIPTab_HostEvent(object sender, EventArgs e)
        {
            NotifyPropertyChanged("IsWallRoofFloorLineEditor");
        }

        /// <summary>
        /// With no subscribers the event is null, and the check turns the notification into a no-op
        /// instead of a NullReferenceException.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
