using Common;
using System;
using System.Windows.Forms;

namespace SimplePacking.Label
{
    /// <summary>
    /// Обзервер, который показывает данные о переменных из Project
    /// </summary>
    public partial class VariableObserver : UserControl
    {
        private VariableObserverImpl m_observer;

        public VariableObserver()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Атачит проект
        /// </summary>
        /// <param name="project"> Объект проекта</param>
        public void AttachProject(Project project)
        {
            // Each attach builds a new wrapper for the project, and the grid shows its properties.
            m_observer = new VariableObserverImpl(project);
            m_observer.Invalidate += ObserverOnInvalidate;
            propertyGrid.SelectedObject = m_observer;
        }

        private void ObserverOnInvalidate(object sender, EventArgs eventArgs)
        {
            // Clearing the grid first makes it rebuild from the wrapper's current properties
            // rather than keep the old listing.
            propertyGrid.SelectedObject = null;
            propertyGrid.SelectedObject = m_observer;
        }
    }
}
