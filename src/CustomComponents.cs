using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// A dropdown that consumes navigation and submit events, so arrow keys and submit never change its
/// selection.
/// </summary>
public class CustomDropdown : Dropdown
{
    public override void OnMove(AxisEventData eventData)
    {
        eventData.Use();
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        eventData.Use();
    }

    public void Show()
    {
        base.Show();

        // TryGetComponent keeps repeated Show calls from adding a second IgnorePointerEnter to the
        // same toggle.
        foreach (Toggle tog in template.GetComponentsInChildren<Toggle>(true))
        {
            if (tog.TryGetComponent(out IgnorePointerEnter _) == false)
            {
                tog.gameObject.AddComponent<IgnorePointerEnter>();
            }
        }
    }
}

public class IgnorePointerEnter : MonoBehaviour, IPointerEnterHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        eventData.Use();
    }
}

public class IgnoreMove : MonoBehaviour, IMoveHandler
{
    public void OnMove(AxisEventData eventData)
    {
        eventData.Use();
    }
}
