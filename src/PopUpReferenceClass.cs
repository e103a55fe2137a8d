/*
 * Holds one Inspector-assigned close button on a pop-up object for other code to read.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpReferenceClass : MonoBehaviour {
  public Button buttonClose;
}
