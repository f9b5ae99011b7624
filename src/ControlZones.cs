/*
 * Reports the pointer entering one zone: while ControlManager is reading, it adds ID unless it
 * matches the last entry; otherwise it only sets the starting zone.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ControlZones : MonoBehaviour, IPointerEnterHandler {

    public ControlManager controlMaster;
    public int ID;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (controlMaster.reading)
        {
            if (controlMaster.chain[controlMaster.chain.Count - 1] != ID)
            {
                controlMaster.chain.Add(ID);
            }
        }
        else
        {
            controlMaster.currentArea = ID;
        }
    }
}
