/*
 * Edits the project's descriptive fields bound to projectData, and states whether its data set is
 * consistent.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.TrovisView4Logic;
namespace IXRIRIO.View4 {
  public partial class CCustomerDataDlg : Window {
    public CCustomerDataDlg() {
      InitializeComponent();
      this.DataContext = CTV4ApplicationControlManager.applicationControlManager.projectData;
      CGUIResourceManager.resourceManager.translateControl(this);
      if(CTV4ApplicationControlManager.applicationControlManager.projectData.consistentDataSet) {
        m_ctrlConsistentTextBlock.Text = CGUIResourceManager.resourceManager.getString("strConsistentDataSet");
      }
      else {
        m_ctrlConsistentTextBlock.Text = CGUIResourceManager.resourceManager.getString("strInconsistentDataSet");
      }
    }

    private void COKButton_Click(object sender, RoutedEventArgs e) {
      // Pushes each text box's text to its bound property. The project is marked modified on every
      // OK, even when nothing changed.
      m_ctrlProjectNameTimeTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      m_ctrlLocationTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      m_ctrlAuthorTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      m_ctrlDescriptionTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      CTV4ApplicationControlManager.applicationControlManager.setModified();
    }
  }
}
