/*
 * Tile button handler: stores the item's Name as the chosen theme, raises OnSelect with that name,
 * then returns to the title screen.
 */
using UnityEngine;

public class StoreItemController : MonoBehaviour {

    public delegate void StoreItemEvent(string name);

    public static event StoreItemEvent OnSelect;
    public StoreItem Item;

    public void ButtonUse()
    {
        PersistenceEngine.Instance.ChosenTheme = Item.Name;
        if (OnSelect != null)
            OnSelect(Item.Name);
        CanvasController.Instance.TransitionToTitleScreen();
    }

}
