/*
 * A Button that plays the "click" effect before running the normal click handling.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SoundButton : Button 
{
    public override  void OnPointerClick(PointerEventData eventData)
    {
        SfxControl.Play("click");
        base.OnPointerClick(eventData);
    }
}
