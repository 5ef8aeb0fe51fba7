/*
 * Picks a list row's template from the tree item type of its CListViewEntry: directories and
 * separators get their own templates, and everything else gets the parameter template.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;
namespace IXRIRIO.View4 {
  internal class CDirectoryParameterTemplateSelector : DataTemplateSelector {
    internal DataTemplate directoryTemplate { get; set; }
    internal DataTemplate parameterTemplate { get; set; }
    internal DataTemplate separatorTemplate { get; set; }

    public CDirectoryParameterTemplateSelector() {
      // Separators get an empty template, so they render nothing unless the creator replaces it.
      separatorTemplate = new DataTemplate();
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container) {
      CListViewEntry entry = item as CListViewEntry;

      if(entry.treeNode.treeItemType == TTreeItemTypes.TTI_DIRECTORY) {
        return directoryTemplate;
      }

      if(entry.treeNode.treeItemType == TTreeItemTypes.TTI_SEPARATOR) {
        return separatorTemplate;
      }
      return parameterTemplate;
    }
  }
}
