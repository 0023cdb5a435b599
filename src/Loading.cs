/*
 * Spins loading_Tr 4 degrees clockwise about z every frame while enabled. A coroutine is started
 * in OnEnable and stopped in OnDisable, so the spin pauses whenever the object is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
    [SerializeField]
    private Transform loading_Tr;
    private Coroutine loading_Rotate;
    void OnEnable()
    {
        var transform = GetComponent<Image>().transform;
        loading_Rotate = StartCoroutine(LoadingAnim());
    }

    private void OnDisable()
    {
        StopCoroutine(loading_Rotate);
    }

    private IEnumerator LoadingAnim()
    {
        while(true)
        {
            yield return null;
            // The step is per frame rather than per second, so the spin speed depends on frame
            // rate.
            loading_Tr.Rotate(new Vector3(0, 0, -4));
        }
    }
}
