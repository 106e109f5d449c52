/*
 * Groups two ints, a float and ten TaskConnection fields, and each field initializer creates its
 * own instance. Field initializers run before the constructor body, so building one spec calls
 * ReaderProduct.FlushInitializer eleven times: ten times from the TaskConnection constructors,
 * then once here.
 */
using System.Windows.Forms;
using WeldaRex.Common;
using System.Runtime.Serialization.Formatters.Binary;

namespace WeldaRex.Specifications
{
    public class ComparatorWrapperSpec
    {
        #region Members
        /// <summary>
        /// Starts at 1, while the other numeric fields default to 0.
        /// </summary>
        public int                   m_VisitorConnection     = 1;
        public int                   m_InfoConnection  = 0;
        public float                pageConnection;
        public TaskConnection      _DecoratorConnection = new TaskConnection();
        public TaskConnection         _SetterConnection  = new TaskConnection();
        public TaskConnection      _ContextConnection          = new TaskConnection();
        public TaskConnection           _DicConnection       = new TaskConnection();
        public TaskConnection         eventConnection       = new TaskConnection();
        public TaskConnection        m_PolicyConnection   = new TaskConnection();
        public TaskConnection       _HelperConnection   = new TaskConnection();
        public TaskConnection        m_StrategyConnection       = new TaskConnection();
        public TaskConnection         m_TemplateConnection    = new TaskConnection();
        public TaskConnection         m_ProxyConnection    = new TaskConnection();
        #endregion

        #region Create/Destory
        public ComparatorWrapperSpec()
        {
            WeldaRex.Common.ReaderProduct.FlushInitializer();
        }
        #endregion
    }
}
