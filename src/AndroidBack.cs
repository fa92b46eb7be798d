/*
 * Clicks the Button on this GameObject when Escape, which Unity also reports for the Android back
 * key, is pressed, and keeps a static count of enabled instances.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AndroidBack : MonoBehaviour
{
    public static int ActiveBackButtons = 0;
    Button myButton;
    static bool called = false;
    private void OnEnable()
    {
        ActiveBackButtons += 1;
    }

    private void OnDisable()
    {
        ActiveBackButtons -= 1;
    }

    // Use this for initialization
    void Start()
    {
        myButton = this.GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Without a Button on this GameObject, the key press does nothing.
            if (myButton != null)
                myButton.onClick.Invoke();
        }
    }
}
