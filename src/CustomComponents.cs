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

    // The base click handler calls the base Show, not this class's, so a click comes here.
    public override void OnPointerClick(PointerEventData eventData)
    {
        Show();
    }

    public void Show()
    {
        // TryGetComponent keeps repeated Show calls from adding a second IgnorePointerEnter to the
        // same toggle. The toggles get it before base.Show copies the template into the list.
        foreach (Toggle tog in template.GetComponentsInChildren<Toggle>(true))
        {
            if (tog.TryGetComponent(out IgnorePointerEnter _) == false)
            {
                tog.gameObject.AddComponent<IgnorePointerEnter>();
            }
        }

        base.Show();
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
