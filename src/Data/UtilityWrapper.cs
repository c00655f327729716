/*
 * Exposes state of the active drawing to ribbon bindings and raises PropertyChanged whenever that
 * state may have moved, so bound controls re-read the getters. The constructor attaches handlers
 * to ribbon contextual tabs, the document manager, the selection set, each open document's
 * commands and the COLORTHEME variable. The handlers only announce property names and store no
 * values. The getters compute fresh results from the MDI active document on every read, giving
 * false or null when there is none. Both image indexers are static and shared by every wrapper.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Collections.Specialized;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.ApplicationServices;
using Autodesk.Aec.Arch.DatabaseServices;

using Core = Autodesk.AutoCAD.ApplicationServices.Core;
using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using Utility = Autodesk.Aec.Arch.DatabaseServices.Utility;

namespace Autodesk.Aec.UI.Ribbon.Data
{
    /// <summary>
    /// Holds no drawing state of its own; its only fields are the two shared image indexers.
    /// </summary>
    public class UtilityWrapper : INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Raised when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        #endregion
        #region Event handlers

        /// <summary>
        /// Acts only when exactly one contextual tab is shown; when two or more appear together,
        /// nothing is announced. Tab ids are matched as exact strings.
        /// </summary>
        private void ribbonPaletteSet_ContextualTabDisplayed(object sender, ContextualTabEventArgs e)
        {
            if (e.DisplayedTabs.Count == 1 && (PropertyChanged != null))
            {
                switch (e.DisplayedTabs[0].Id)
                {
                    case ("ACA.AECID_ContextualWallTab"):
                    {
                        // Refreshes the wall endcap list and both justification properties. This
                        // is the only place IsWallJustificationOsnapEnabled is announced.
                        this.PropertyChanged(this, new PropertyChangedEventArgs("AvailableWallEndcapStyleNames"));
                        this.PropertyChanged(this, new PropertyChangedEventArgs("IsWallJustificationLineDisplayed"));
                        this.PropertyChanged(this, new PropertyChangedEventArgs("IsWallJustificationOsnapEnabled"));
                        break;
                    }
                    // All five opening-type tabs share one branch, which refreshes only the
                    // opening endcap list.
                    case ("ACA.AECID_ContextualOpeningTab"):
                    case ("ACA.AECID_ContextualDoorTab"):
                    case ("ACA.AECID_ContextualWindowTab"):
                    case ("ACA.AECID_Contextual_DoorWindowAssemblyTab"):
                    case ("ACA.AECID_Contextual_MultiDoorWindowAssemblyTab"):
                    {
                        this.PropertyChanged(this, new PropertyChangedEventArgs("AvailableOpeningEndcapStyleNames"));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Switching documents changes the database the getters read, so the two endcap lists, the
        /// justification display and the renovation mode are announced. A null document announces
        /// nothing.
        /// </summary>
        void docMan_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            if (e.Document == null)
                return;

            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("AvailableWallEndcapStyleNames"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("AvailableOpeningEndcapStyleNames"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("IsWallJustificationLineDisplayed"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("IsRenovActive"));
            }
        }

        /// <summary>
        /// Refreshes only the renovation mode, which is read from the current document's database.
        /// </summary>
        void docMan_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            if (e.Document == null)
                return;

            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("IsRenovActive"));
            }
        }

        /// <summary>
        /// Command handlers are attached per document. Documents created after construction get
        /// them here; the constructor attaches them to every document open at that time.
        /// </summary>
        void docMan_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            e.Document.CommandEnded+=new CommandEventHandler(doc_CommandEnded);
            e.Document.CommandWillStart+=new CommandEventHandler(doc_CommandWillStart);
        }

        /// <summary>
        /// Re-announces the renovation mode once a document is gone, since the active document the
        /// getter reads may now differ. The arguments are not inspected.
        /// </summary>
        void docMan_DocumentDestroyed(object sender, DocumentDestroyedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("IsRenovActive"));
            }
        }

        private void selectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The sender is the Selection collection this handler is attached to in the
            // constructor.
            Selection sel = (Selection)sender;
            // An emptied selection raises nothing, so clearing it leaves the bound lists as they
            // were.
            if (sel.Count == 0)
                return;

            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("AvailableWallEndcapStyleNames"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("AvailableOpeningEndcapStyleNames"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("IsWallJustificationLineDisplayed"));
            }
        }

        /// <summary>
        /// Only the four listed global command names refresh the renovation mode, and these names
        /// do not depend on the display language. Every other command is ignored.
        /// </summary>
        void doc_CommandEnded(object sender, CommandEventArgs e)
        {
            if (PropertyChanged != null)
            {
                switch (e.GlobalCommandName)
                {
                    case "RIBBON":
                    case "UNDO":
                    case "AECRENOVATION":
                    case "PREVIEW":
                        {
                            this.PropertyChanged(this, new PropertyChangedEventArgs("IsRenovActive"));
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// PREVIEW is announced both when it starts and when it ends, so the mode is re-read on
        /// entry and on return.
        /// </summary>
        void doc_CommandWillStart(object sender, CommandEventArgs e)
        {
            if (PropertyChanged != null)
            {
                switch (e.GlobalCommandName)
                {
                    case "PREVIEW":
                        {
                            this.PropertyChanged(this, new PropertyChangedEventArgs("IsRenovActive"));
                            break;
                        }
                }
            }
        }

        #endregion
        #region Utilities

        /// <summary>
        /// Lets callers force a list refresh by name. "WallEndcapStyle" or "OpeningEndcapStyle"
        /// refreshes one list, an empty string refreshes both, and any other value, including null,
        /// does nothing.
        /// </summary>
        public void updateComboBoxItems(string comboType)
        {

            if (PropertyChanged != null)
            {
                if(comboType == "WallEndcapStyle")
                    this.PropertyChanged(this, new PropertyChangedEventArgs("AvailableWallEndcapStyleNames"));
                else if(comboType == "OpeningEndcapStyle")
                    this.PropertyChanged(this, new PropertyChangedEventArgs("AvailableOpeningEndcapStyleNames"));
                else if(comboType == "")
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("AvailableWallEndcapStyleNames"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("AvailableOpeningEndcapStyleNames"));
                }
            }            
        }
        /// <summary>
        /// Its signature matches PropertyChangedEventHandler so it can be attached to COLORTHEME.
        /// Announcing Images and LImages makes bindings call the indexers again, and they read the
        /// current theme on each lookup, so the light or dark paths are rebuilt.
        /// </summary>
        public void NotifyColorThemeChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("Images"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("LImages"));
            }
        }
        /// <summary>
        /// Static, so one instance of each indexer is shared by all wrappers and outlives any
        /// single wrapper.
        /// </summary>
        static ThemedImageSource mThemedImageSource = null;
        static ThemedLImageSource mThemedLImageSource = null;
        #endregion
        #region Constructor/Destructor

        public UtilityWrapper()
        {
            
            // The palette set is used without a null check, so the ribbon must already exist when
            // a wrapper is built.
            RibbonPaletteSet ribPaletteSet = RibbonServices.RibbonPaletteSet;
            ribPaletteSet.ContextualTabDisplayed
                += new EventHandler<ContextualTabEventArgs>(ribbonPaletteSet_ContextualTabDisplayed);

            DocumentCollection docMan = Core.Application.DocumentManager;
            docMan.DocumentActivated
                += new DocumentCollectionEventHandler(docMan_DocumentActivated);
            docMan.DocumentBecameCurrent
                += new DocumentCollectionEventHandler(docMan_DocumentBecameCurrent);
            docMan.DocumentDestroyed
                += new DocumentDestroyedEventHandler(docMan_DocumentDestroyed);
            docMan.DocumentCreated
                += new DocumentCollectionEventHandler(docMan_DocumentCreated);

            // The selection collection may be absent; then selection changes never trigger
            // refreshes.
            Selection sel = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection;
            if (sel != null)
            {
                sel.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(selectionChanged);
            }

            foreach (Document doc in docMan)
            {
                doc.CommandEnded+=new CommandEventHandler(doc_CommandEnded);
                doc.CommandWillStart+=new CommandEventHandler(doc_CommandWillStart);
            }

            // Theme changes arrive through the COLORTHEME system variable's PropertyChanged. If
            // the variable is not found, a theme switch does not re-announce the image indexers.
            SystemVariable sysVar = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["COLORTHEME"];
            if (sysVar != null)
            {
                sysVar.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(NotifyColorThemeChanged);
            }
            
        }

        /// <summary>
        /// Detaches only the contextual-tab handler, after checking that a ribbon palette set still
        /// exists.
        /// </summary>
        ~UtilityWrapper()
        {
            RibbonPaletteSet ribPaletteSet = RibbonServices.RibbonPaletteSet;
            if (ribPaletteSet != null)
                ribPaletteSet.ContextualTabDisplayed -= (ribbonPaletteSet_ContextualTabDisplayed);
        }
        #endregion
        #region Properties

        /// <summary>
        /// Whether the wall justification line object snap is active.
        /// </summary>
        public bool IsWallJustificationOsnapEnabled
        {
            // The snap mode's name comes from the string resources by a fixed key, so get and set
            // act on the same named mode.
            get
            {
                string osnapName = StringResourceManager.GetString("WallJustificationLineOSnapString");
                return CustomObjectSnapMode.IsActive(osnapName);
            }
            set
            {
                string osnapName = StringResourceManager.GetString("WallJustificationLineOSnapString");
                if(value)
                    CustomObjectSnapMode.Activate(osnapName);
                else
                    CustomObjectSnapMode.Deactivate(osnapName);
            }
        }

        public bool IsWallJustificationLineDisplayed
        {
            // True when the display set in effect for the current viewport holds a representation
            // of class AecDbDispRepWallGraph. Any AutoCAD runtime exception along the way leaves
            // the result false; other exception types are not caught.
            get
            {
                bool retValue = false;
                try
                {
                    Document currentDoc = Core.Application.DocumentManager.MdiActiveDocument;
                    if (currentDoc == null)
                        return false;

                    Database db = Core.Application.DocumentManager.MdiActiveDocument.Database;
                    if (db == null)
                        return false;

                    DisplayRepresentationManager dispMgr = new DisplayRepresentationManager(db);
                    if (dispMgr == null)
                        return false;

                    Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;

                    // The document lock and an open-close transaction wrap every object read. The
                    // transaction is committed even though nothing is written.
                    using(DocumentLock docLock = currentDoc.LockDocument())
                    using(Transaction trans = tm.StartOpenCloseTransaction())
                    {
                        ObjectId drawingSetupVars = DrawingSetupVariables.GetInstance(db, false);  //Open for read
                        // Without drawing setup variables, or when they are erased, the answer is
                        // false.
                        if (drawingSetupVars == ObjectId.Null || drawingSetupVars.IsErased)
                            return false;

                        ObjectId dispConfigId = dispMgr.DisplayConfigurationIdForCurrentViewport;
                        if (dispConfigId.IsNull == false)
                        {
                            DisplayConfiguration dispConfig = trans.GetObject(dispConfigId, OpenMode.ForRead) as DisplayConfiguration;
                            
                            // Pushing the viewport's display configuration makes DisplaySetId
                            // report the set in effect for it. The matching pop afterwards
                            // restores the earlier parameters.
                            StreamVector sv = new StreamVector(db);
                            sv.PushDisplayParameters(dispConfigId, trans);

                            ObjectId activeSetId = sv.DisplaySetId;

                            Autodesk.Aec.DatabaseServices.DisplaySet ds = trans.GetObject(activeSetId, OpenMode.ForRead) as Autodesk.Aec.DatabaseServices.DisplaySet;

                            DisplayRepresentationIdCollection dispReps = ds.DisplayRepresentationIds;
                            // The scan stops at the first match, so a single wall graph
                            // representation is enough for true.
                            foreach (ObjectId dbObjItem in dispReps)
                            {
                                if (dbObjItem.ObjectClass.Name.Equals("AecDbDispRepWallGraph"))
                                {
                                    retValue = true;
                                    break;
                                }
                            }
                            sv.PopDisplayParameters();

                        }
                        trans.Commit();
                    }
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                }
                return retValue;
            }
            // The assigned value is not read. Each assignment sends the toggle command once, and
            // the new state shows only when the getter runs again.
            set
            {
                try
                {
                    Document doc = Core.Application.DocumentManager.MdiActiveDocument;
                    if (doc == null)
                        return;

                    // The flags activate the document, do not wrap up an inactive one, and echo
                    // the command. The trailing space acts as the Enter that runs it. The command
                    // is queued, so it runs after this setter returns.
                    doc.SendStringToExecute("_AecWallJustificationDisplayToggle ", true, false, true);
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                }
            }
        }

        /// <summary>
        /// The visible property of the contextual Endcap style.
        /// </summary>
        public StringCollection AvailableWallEndcapStyleNames
        {
            // Returns null rather than an empty collection when no document is active or an
            // AutoCAD runtime exception occurs. The list itself comes from Utility for the active
            // database.
            get
            {
                StringCollection retValue = null;
                try
                {
                    Document doc = Core.Application.DocumentManager.MdiActiveDocument;
                    if (doc == null)
                        return null;

                    Database db = Core.Application.DocumentManager.MdiActiveDocument.Database;
                    retValue = Utility.GetAvailableWallEndcapStyleNames(db);                        
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                }
                return retValue;
            }
        }
        public StringCollection AvailableOpeningEndcapStyleNames
        {
            // Same contract as the wall list, but the lookup runs while the document is locked.
            get
            {
                StringCollection retValue = null;
                try
                {
                    Document doc = Core.Application.DocumentManager.MdiActiveDocument;
                    if (doc == null)
                        return null;
                    using (DocumentLock dl = doc.LockDocument())
                    {
                        Database db = doc.Database;
                        retValue = Utility.GetAvailableOpeningEndcapStyleNames(db);
                    }
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                }
                return retValue;
            }
        }

        public bool IsRenovActive
        { 
            // Computed on every read from the active database's refurbishment mode; false without
            // an active document or database.
            get 
            {
                Document doc = Core.Application.DocumentManager.MdiActiveDocument;
                if (doc == null)
                    return false;

                Database db = Core.Application.DocumentManager.MdiActiveDocument.Database;
                if (db == null)
                    return false;

                return RefurbishManager.IsRefurbishmentMode(db);
            }
            // The value is discarded. The mode changes elsewhere, and the handlers above announce
            // IsRenovActive so bindings re-read it.
            set
            {
                return;
            } 
        }

        public ThemedImageSource Images
        {
            // Creates the shared indexer on the first read from any wrapper; later reads return
            // the same object.
            get
            {
                if(mThemedImageSource == null)
                {
                    mThemedImageSource = new ThemedImageSource();
                }
                return mThemedImageSource;
            }
        }

        public ThemedLImageSource LImages
        {
            // Same lazy, shared creation for the LImages indexer.
            get
            {
                if (mThemedLImageSource == null)
                {
                    mThemedLImageSource = new ThemedLImageSource();
                }
                return mThemedLImageSource;
            }
        }
        #endregion    
    }
}
