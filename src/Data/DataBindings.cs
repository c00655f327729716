/*
 * Gives binding code one holder object through which it reaches six helper objects. Each helper is
 * created on its first read and then cached in a field, so every later read on the same
 * DataBindings returns the same instance. Nothing is built in the constructor, so a helper's
 * construction cost and side effects wait until its property is first read. For UtilityWrapper,
 * that first read subscribes to ribbon, document, selection and color-theme events.
 */
using Autodesk.AutoCAD.Windows;
using Autodesk.Aec.Arch.UI;
using Autodesk.Aec.Interop.DocStandardTypes;
using Autodesk.Aec.PropertyData.Constants;
using Autodesk.Aec.PropertyData.DatabaseServices;

namespace Autodesk.Aec.UI.Ribbon.Data
{
    public class DataBindings
    {
        Autodesk.Aec.Arch.DatabaseServices.Utility m_Utility = null;
        DataItemCollections m_Collections = null;
        WallProps m_WallProperties = null;
        EIPProps m_EIPProps = null;
        CommonProperties m_CommonProps = null;
        UtilityWrapper m_UtilityWrapper = null;

        /// <summary>
        /// Internal, so only code in this assembly can create the holder; every field starts null.
        /// </summary>
        internal DataBindings() { }

        /// <summary>
        /// Clears the cached references when the holder is finalized and does nothing else with
        /// them.
        /// </summary>
        ~DataBindings()
        {
            m_Collections = null;
            m_WallProperties = null;
            m_EIPProps = null;
            m_CommonProps = null;
            m_Utility = null;
            m_UtilityWrapper = null;
        }

        public DataItemCollections Collections
        {
            get
            {
                if (m_Collections == null)
                {
                    m_Collections = new DataItemCollections();
                }
                return m_Collections;
            }
        }

        public WallProps WallProps
        {
            get
            {
                if (m_WallProperties == null)
                {
                    m_WallProperties = new WallProps();
                }
                return m_WallProperties;
            }
        }
        public EIPProps EIPProps
        {
            get
            {
                if (m_EIPProps == null)
                {
                    m_EIPProps = new EIPProps();
                }
                return m_EIPProps;
            }
        }


        public CommonProperties CommonProperties
        {
            get
            {
                if (m_CommonProps == null)
                {
                    m_CommonProps = new CommonProperties();
                }
                return m_CommonProps;
            }
        }

        public Autodesk.Aec.Arch.DatabaseServices.Utility Utility
        {
            get
            {
                if (m_Utility == null)
                {
                    m_Utility = new Autodesk.Aec.Arch.DatabaseServices.Utility();
                }
                return m_Utility;
            }
        }

        /// <summary>
        /// The first read runs the wrapper's constructor, which attaches its event handlers. Later
        /// reads reuse that one object, so the handlers are attached once per holder.
        /// </summary>
        public UtilityWrapper UtilityWrapper
        {
            get
            {
                if (m_UtilityWrapper == null)
                {
                    m_UtilityWrapper = new UtilityWrapper();
                }
                return m_UtilityWrapper;
            }
        }
    }
}
