/*
 * Rewrites this Text every frame to prompt for A when a controller is named, otherwise for Space.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckInputType : MonoBehaviour {

    Text text;
    // Use this for initialization
    void Start () {
        text = GetComponent<Text>();
    }
	
	// Update is called once per frame
	void Update () {
            if(Input.GetJoystickNames().Length > 0)
            {
                // An empty first joystick name counts as no controller, so keyboard wording is
                // shown.
                if (Input.GetJoystickNames()[0] == string.Empty)
                {
                    text.text = "PRESS SPACE";
                }
                else
                {
                    text.text = "PRESS A";
                }
            }
            else
            {
                text.text = "PRESS SPACE";
            }
    }
}
