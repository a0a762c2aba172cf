/*
 * Theme preview window that opens itself on Start and hands an item id to its "preview" child.
 */
using UnityEngine;

public class UIThemePreview : IUI {
    // Use this for initialization
    protected void Start()
    {
        Open();
    }

    public override bool OnCheckOpen()
    {
		return true;
    }

    public override void OnClose()
    {
        // Closing marks the parent object for destruction.
        closeDestroy = true;
        destroyObject = transform.parent.gameObject;
    }

    public override void OnOpen()
    {
    }

    public void Setup(int item_id) {
		Transform parent = transform.Find("preview");
		ThemePreview theme_preview = parent.GetComponent<ThemePreview>();
		theme_preview.SetTheme(item_id);
	}
}
