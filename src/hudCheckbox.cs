/*
 * Shows one of two images for a checked state. click flips isChecked and swaps the images, except
 * on the first call from Start, which only applies the inspector value.
 */
using UnityEngine;

public class hudCheckbox : MonoBehaviour {
    public GameObject checkedImage;
    public GameObject unCheckedImage;
    public bool isChecked;

    private bool firstTime = true;


    private void Start() {
        click();
    }


    public void click() {
        if ( !firstTime ) {
            isChecked = !isChecked;
        } else {
            firstTime = false;
        }

        if ( isChecked == true ) {
            checkedImage.active = true;
            unCheckedImage.active = false;
        } else {
            checkedImage.active = false;
            unCheckedImage.active = true;
        }
    }

}
