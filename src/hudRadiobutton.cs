/*
 * Treats each direct child as one option whose first child renders only when that option is
 * selected. Start applies the selectedButton index, and click stores the index of the clicked
 * child.
 */
using UnityEngine;

public class hudRadiobutton : MonoBehaviour {
    public int selectedButton;

    private void Start() {
        int x = 0;

        foreach (Transform child in transform) {
            if (x == selectedButton) {
                child.GetChild(0).GetComponent<Renderer>().enabled = true;
            } else {
                print("turn off render on " + child.GetChild(0).name);
                child.GetChild(0).GetComponent<Renderer>().enabled = false;
            }

            x++;

            print("child of radios=" + child.name);
        }
    }


    public void click(GameObject btn) {
        print("click radio=" + btn.name);

        int x = 0;
        foreach (Transform child in transform) {
            print("looking for " + btn + " compare to " + child);

            // btn must be a direct child. If none matches, every indicator is hidden and
            // selectedButton keeps its old value.
            if (btn.transform == child ) {
                print("found btn...");
                child.GetChild(0).GetComponent<Renderer>().enabled = true;
                selectedButton = x;
            } else {
                print("not found btn...");
                child.GetChild(0).GetComponent<Renderer>().enabled = false;
            }

            x++;
        }
    }



}
