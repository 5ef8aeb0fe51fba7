/*
 * Edits a combo parameter by choosing one row of its linked table. Loading fills the combo box
 * from the table's names and preselects the row whose value equals the parameter's current value.
 * OK writes the chosen row's value back to the parameter, and is enabled only while an item is
 * selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;

namespace IXRIRIO.View4 {
  public partial class CEditComboDlg : Window {
    private CComboParameter m_parameter;
    public CEditComboDlg(CComboParameter a_parameter) {
      InitializeComponent();
      CGUIResourceManager.resourceManager.translateControl(this);
      m_parameter = a_parameter;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e) {
      m_ctrlNameTextBox.Text = m_parameter.name;
      m_ctrlUnitTextBlock.Text = m_parameter.unit;
      // The unit label is hidden when there is no unit text.
      if(String.IsNullOrEmpty(m_ctrlUnitTextBlock.Text)) {
        m_ctrlUnitTextBlock.Visibility = System.Windows.Visibility.Collapsed;
      }
      initializeComboBox();
    }

    private void initializeComboBox() {
      IBaseUserTable table = m_parameter.getLinkedTable();
      int id = m_parameter.id;
      String nameColumn = m_parameter.getNameColumn();
      String valColumn = m_parameter.getValueColumn();
      String[] names = table.getCurrentNameColumn(id, valColumn, nameColumn, m_parameter.rangeString); 
      int[] icons = table.getAllIcons(id);
      int index = -1;
      for(int i = 0; i < names.Length; i++) {
        if(!String.IsNullOrEmpty(names[i])) {
          CComboboxItem item = new CComboboxItem();
          item.name = names[i];
          // The table row index is kept because empty names are skipped. For names A, empty, C,
          // the items sit at positions 0 and 1 with indexes 0 and 2, so choosing C writes row 2's
          // value.
          item.index = i;
          // The icons array runs parallel to names, and a negative entry means the row has no
          // icon.
          if(icons != null && icons[i] >= 0) {
            var iconPath = CProgramm.database.currentMainTable.getIconFilename(icons[i]);
            item.image = CTV4IconManager.getImage(iconPath, true);
          }
          m_ctrlValueComboBox.Items.Add(item);
          // This compares doubles exactly. If several rows match, the last one is selected; if
          // none matches, the index stays -1, nothing is selected and OK stays disabled.
          if(m_parameter.getLinkedTable().getValueForIndex(m_parameter.id, valColumn, i) == m_parameter.doubleValue) {
            index = m_ctrlValueComboBox.Items.Count - 1;
          }
        }
      }
      m_ctrlValueComboBox.SelectedIndex = index;
      m_ctrlOKButton.IsEnabled = (m_ctrlValueComboBox.SelectedIndex >= 0);
    }

    private void COKButton_Click(object sender, RoutedEventArgs e) {
      CComboboxItem selectedItem = m_ctrlValueComboBox.SelectedItem as CComboboxItem;
      // The selected item is present here because OK is enabled only while SelectedIndex is 0 or
      // more.
      m_parameter.doubleValue = m_parameter.getLinkedTable().getValueForIndex(m_parameter.id, m_parameter.getValueColumn(), selectedItem.index);
    }

    private void m_ctrlValueComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      m_ctrlOKButton.IsEnabled = (m_ctrlValueComboBox.SelectedIndex >= 0);
    }
  }
}
