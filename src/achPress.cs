/*
 * On press down, zeroes the assigned tweener's duration; releasing does nothing.
 */
using UnityEngine;

public class achPress : MonoBehaviour {
public UITweener tweeny;

void OnPress (bool dn) {
if(dn) {
tweeny.duration = 0;
};
}



}
