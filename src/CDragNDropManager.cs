/*
 * Acts as a single shared helper that turns a root element into a drop target that refuses drops
 * by default. It also moves an adorner showing the dragged visual with the mouse. init must run
 * before addDragNDropVisualObject, because the adorner layer and positions come from the root.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Collections.Generic;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4 {
  internal class CDragNDropManager {
    private static CDragNDropManager m_sigelton = new CDragNDropManager();
    private CDragAndDropAdorner m_dragAndDropAdorner;
    private UIElement m_mainVisual;

    private CDragNDropManager() { 
    }

    public static CDragNDropManager dragNDropManager {
      get { return m_sigelton; }
    }

    public void init(UIElement a_mainVisual) {
      m_mainVisual = a_mainVisual;
      m_mainVisual.AllowDrop = true;
      m_mainVisual.PreviewDragOver += m_mainVisual_PreviewDragOver;
      m_mainVisual.DragOver += m_mainVisual_DragOver;
      m_mainVisual.DragEnter += m_mainVisual_DragOver;
    }

    private void m_mainVisual_DragOver(object sender, DragEventArgs e) {
      // As a plain bubbling handler this only sees events no child has handled, so drops are
      // refused except over children that accept them themselves.
      e.Effects = DragDropEffects.None;
      e.Handled = true;
    }

    private void m_mainVisual_PreviewDragOver(object sender, DragEventArgs e) {
      // The tunnelling preview event runs before any child handles the drag, so the adorner
      // follows the mouse everywhere.
      if(m_dragAndDropAdorner != null) {
        m_dragAndDropAdorner.position = e.GetPosition(m_mainVisual);
      }
    }

    public void addDragNDropVisualObject(UIElement a_visual) {

      m_dragAndDropAdorner = new CDragAndDropAdorner(a_visual, m_mainVisual);
      AdornerLayer layer = AdornerLayer.GetAdornerLayer(m_mainVisual);
      layer.Add(m_dragAndDropAdorner);
    }


    public void removeDragNDropVisualObject() {
      if(m_dragAndDropAdorner != null) {
        AdornerLayer layer = AdornerLayer.GetAdornerLayer(m_mainVisual);
        layer.Remove(m_dragAndDropAdorner);
        m_dragAndDropAdorner = null;
      }
    }
  }
}
