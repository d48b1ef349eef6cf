/*
 * Holds one application's file name and shortcut list, and keeps a default collection view over
 * that list which is replaced whenever a different list object is assigned.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;

namespace branolix.FrontFace.Default
{
  public class ACMApplication
  {
    private List<ACMShortcut> m_shortcuts;
    private string m_fileName;
    private ICollectionView m_shortcutsFiltered;

    public ACMApplication()
    {
      Shortcuts = new List<ACMShortcut>();
    }

    public string File
    {
      get { return m_fileName; }
      set { m_fileName = value; }
    }

    public List<ACMShortcut> Shortcuts
    {
      get { return m_shortcuts; }
      set { 
        // Reassigning the same list keeps the existing view, so any filter already set on it stays
        // in place.
        if (value != m_shortcuts)
        {
          m_shortcuts = value;
          ShortcutsFiltered = CollectionViewSource.GetDefaultView(m_shortcuts);
        }
      }
    }

    public ICollectionView ShortcutsFiltered
    {
      get { return m_shortcutsFiltered; }
      set { m_shortcutsFiltered = value; }
    }
  }
}
