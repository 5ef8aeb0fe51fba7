/*
 * Holds a combo box entry's display name, its row index in the source list, and an optional image.
 */
using System;
using System.Windows.Media;
namespace IXRIRIO.View4 {
  public class CComboboxItem {
    public String name { get; set; }
    public int index { get; set; }
    public ImageSource image { get; set; }

    public bool hasImage {
      get { return image != null;}
    }
  }
}
