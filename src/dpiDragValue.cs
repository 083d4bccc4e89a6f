/*
 * Sets panel momentum from the screen width in inches times 35 and mult, assuming 300 DPI when
 * none is reported, e.g. 1200/300*35 = 140.
 */
using UnityEngine;

public class dpiDragValue : MonoBehaviour {
public UIDraggablePanel uiDragPanel;
public float mult = 1;
float SDPI = 300;
// Use this for initialization
void Start () {
if(Screen.dpi > 10){
SDPI = Screen.dpi;
};
uiDragPanel.momentumAmount = Screen.width/SDPI*35f*mult;
Destroy(this);
}
}
