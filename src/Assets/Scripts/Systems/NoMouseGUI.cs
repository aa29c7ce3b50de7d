/*
 * Keeps a UI element selected at all times for keyboard or gamepad navigation, restoring the last
 * selection whenever it becomes null.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NoMouseGUI : MonoBehaviour
{
    public GameObject first_selected;

    private GameObject selectedObj;

    void Start()
    {
        // Sets this object's EventSystem as the current one.
        EventSystem.current = this.GetComponent<EventSystem>();
        selectedObj = first_selected;
    }

    void Update()
    {
        // Check if we unselected the button by clicking it
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            // ButtonSound is turned off while the selection is restored and turned back on
            // afterwards. Every object that can end up selected needs a ButtonSound component for
            // these calls.
            selectedObj.GetComponent<ButtonSound>().enabled = false;
            EventSystem.current.SetSelectedGameObject(selectedObj);
            selectedObj.GetComponent<ButtonSound>().enabled = true;
        }
        // Save the refreshed selected button
        selectedObj = EventSystem.current.currentSelectedGameObject;
    }
}
