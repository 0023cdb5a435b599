/*
 * Processes only mouse events, skipping keyboard navigation and touch handling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OnlyMouseInputModule : StandaloneInputModule
{
    public override void Process()
    {
        ProcessMouseEvent();
    }
}
