/// <summary>
/// The store tab. UI_Store.SwitchStoreState(int) casts the tab button's index to it, so the
/// values stay 0 and 1.
/// </summary>
public enum StoreState
{
    Characters = 0,
    Torches = 1
}
