using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>Hosts a module view built by a view function of the compiled database.</summary>
    public class CBaseViewContentPresenter : ContentControl
    {
        private FrameworkElement m_content;

        /// <summary>The database the view functions belong to; null shows no content.</summary>
        protected CTV4BaseDatabase database { get; private set; }

        /// <summary>Sets the database the view functions belong to.</summary>
        public void setDatabase(CTV4BaseDatabase a_database)
        {
            database = a_database;
        }

        /// <summary>Runs the parameterless view method on a_target and keeps its element; a null method (or no database) gives no content.</summary>
        public void executeViewFunction(MethodInfo a_method, object a_target)
        {
            m_content = null;
            if (a_method == null || database == null)
            {
                return;
            }
            try
            {
                m_content = a_method.Invoke(a_target, null) as FrameworkElement;
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>The element the last view function built, or null.</summary>
        public FrameworkElement getContent()
        {
            return m_content;
        }
    }
}
