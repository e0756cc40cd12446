/*
 * Tracks one named child of a UI grid as the current sub-tab and scrolls the grid's enclosing
 * UIPanel so that child sits at the panel's origin. The constructor finds the parent panel first,
 * because UpdateSubTabObject needs it to select and scroll to the initial tab.
 */
using UnityEngine;

public class BuildPanelSubTab
{
    public string SubTabName;
    public GameObject SubTabObject;
    private UIGrid SubGrid;
    private UIPanel GridPanel;

    public BuildPanelSubTab(string initialTabName,UIGrid subGrid)
    {
        SubTabName = initialTabName;
        SubGrid = subGrid;
        GridPanel = subGrid.GetComponentInParent<UIPanel>();
        UpdateSubTabObject(SubTabName);
    }

    public void UpdateSubTabObject(string subTabName = null)
    {
        if (subTabName!=null)
        {
            SubTabName = subTabName;
            // When several children share the name, the last one found in the loop wins.
            foreach (var child in SubGrid.transform)
            {
                if (((Transform)child).gameObject.name.Equals(SubTabName))
                {
                    SubTabObject = ((Transform)child).gameObject;
                }
            }
        }
        // Negating the child's local position moves the child to the panel origin. The spring is
        // skipped when the panel is already there.
        if (GridPanel.transform.localPosition != -SubTabObject.transform.localPosition)
        {
            SpringPanel.Begin(GridPanel.gameObject, -SubTabObject.transform.localPosition, 10f);
        }
    }
}
