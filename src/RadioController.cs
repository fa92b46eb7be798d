using UnityEngine;

public class RadioController : MonoBehaviour
{ //Simple class for switching ui screens.
    [SerializeField]
    private RectTransform screenContainer; //all radio buttons must be in this rect transform to be found
    [SerializeField]
    private int defaultIndex;
    private RadioMenu[] menus;
    private int numMenus;
    private int currentIndex;
    private bool initalized;

    public int CurrentIndex()
    {
        return currentIndex;
    }

    void Awake()
    {
        RefreshRadios();
    }

    private void Initialize()
    { //called the first time the function RefreshRadios(); is called.
        // -1 means no menu is selected yet.
        currentIndex = -1;
        return;
    }

    private void RefreshRadios()
    { //don't use if you don't have to.
        if (!initalized)
        {
            Initialize();
        }
        // Inactive menus are included. A menu's index is its order under screenContainer.
        menus = screenContainer.GetComponentsInChildren<RadioMenu>(true);
        numMenus = menus.Length;
        for (int i = 0; i < numMenus; i++)
        {
            menus[i].Initialize(i == defaultIndex);
        }
        currentIndex = defaultIndex;
    }

    public void NextScreen()
    {
        SetScreen(currentIndex + 1);
    }

    public void PreviousScreen()
    {
        SetScreen(currentIndex - 1);
    }

    /// <summary>
    /// Re-selecting the current index, or an index clamped to it, does nothing. Indices that pass
    /// the check are clamped to the first or last menu.
    /// </summary>
    public void SetScreen(int _index)
    {
        if (currentIndex == Mathf.Clamp(_index, 0, numMenus - 1) || _index > numMenus)
        {
            return;
        }
        // Skipped until a menu has been selected.
        if (currentIndex > -1)
        {
            menus[currentIndex].DeselectRadioMenu();
        }
        currentIndex = Mathf.Clamp(_index, 0, numMenus - 1);
        menus[currentIndex].SelectRadioMenu();
    }
}
